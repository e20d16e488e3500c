using UnityEngine;

/// <summary>
/// A message popping up above a player (its TextMesh text is set by the caller); PushUp lifts it
/// higher. It rises and goes after a few seconds.
/// </summary>
public class ChatMsg : MonoBehaviour
{
	public float PushUp;

	private Transform _Transform;
	private float Timer = 2.5f;

	void Start()
	{
		_Transform = transform;
		_Transform.position += Vector3.up * (2.5f + PushUp) - Vector3.forward * 5f;
	}

	void Update()
	{
		_Transform.position += Vector3.up * Time.deltaTime;

		Timer -= Time.deltaTime;
		if(Timer <= 0f)
		{
			Destroy(gameObject);
		}
	}
}
