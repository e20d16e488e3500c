using UnityEngine;

/// <summary>
/// A glitch plane of a glitched chest, flickering between the chest and its Target (the chest's light).
/// </summary>
public class GlitchPlane : MonoBehaviour
{
	public Transform Target;

	private Transform _Transform;
	private Vector3 StartPos;
	private float Timer;

	void Start()
	{
		_Transform = transform;
		StartPos = _Transform.position;
	}

	void Update()
	{
		Timer -= Time.deltaTime;
		if(Timer <= 0f && Target != null)
		{
			Timer = Random.Range(0.05f, 0.3f);
			_Transform.position = Vector3.Lerp(StartPos, Target.position, Random.value);
		}
	}
}
