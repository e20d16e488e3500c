using UnityEngine;

/// <summary>
/// The spark of a magic stick hit, flying from the changed enemy to the player (_To); it goes when it arrives.
/// </summary>
public class MagicStickEffect : MonoBehaviour
{
	public Vector3 _To;

	private Transform _Transform;

	void Start()
	{
		_Transform = transform;
		Destroy(gameObject, 3f);
	}

	void Update()
	{
		_Transform.position = Vector3.MoveTowards(_Transform.position, _To, 30f * Time.deltaTime);
		if(_Transform.position == _To)
		{
			Destroy(gameObject);
		}
	}
}
