/*
 * Pulses the scale between 0.94 and 1.06 and tilts up to 9 degrees either way, blending from a
 * slow idle pulse at SpeedLerp 0 to a four-times-faster pulse with wobble at 1; the hub stations
 * ease SpeedLerp every frame.
 */
using UnityEngine;

public class Hub_Icon : MonoBehaviour
{
	//	Cached Components
	private Transform _Transform;

	public float SpeedLerp;

	private void Awake() {
		_Transform = transform;
	}

	/// <summary>
	/// World x shifts the phase, so neighbouring icons pulse out of step.
	/// </summary>
	private void Update() {
		_Transform.localScale = Vector3.Lerp(
			Vector3.Lerp(
			Vector3.one * 0.94f,
			Vector3.one * 1.06f,
			Mathf.SmoothStep(0f, 1f, Mathf.PingPong((Time.time * 1f) + _Transform.position.x * 0.04f, 1f))),
			Vector3.Lerp(
			Vector3.one * 0.94f,
			Vector3.one * 1.06f,
			Mathf.SmoothStep(0f, 1f, Mathf.PingPong((Time.time * 4f) + _Transform.position.x * 0.04f, 1f))),
			SpeedLerp);
		_Transform.localEulerAngles = new Vector3(0f, 0f, Mathf.LerpAngle(0f, Mathf.LerpAngle(-9f, 9f, Mathf.SmoothStep(0f, 1f, Mathf.PingPong((Time.time * 3f) + 0f, 1f))), SpeedLerp));
	}
}
