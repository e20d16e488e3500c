using UnityEngine;

/// <summary>
/// A dropped coin flying onto a coin stack; it goes when it arrives.
/// </summary>
public class MultCoins_DropAnim : MonoBehaviour
{
	public Vector3 Target;

	private Transform _Transform;

	void Start()
	{
		_Transform = transform;
		Destroy(gameObject, 2f);
	}

	void Update()
	{
		_Transform.position = Vector3.MoveTowards(_Transform.position, Target, 20f * Time.deltaTime);
		if(_Transform.position == Target)
		{
			Destroy(gameObject);
		}
	}
}
