using UnityEngine;

/// <summary>
/// The stats popup over a player (Player.DoShowStats fills and shows it): it stays for TimerB seconds,
/// then shrinks away in a seventh of a second and hides, as StackingItemEff does.
/// </summary>
public class ShowStats : MonoBehaviour
{
	public int State;
	public float Timer;
	public float TimerB;
	public Vector3 DefaultScale = Vector3.one;

	void Update()
	{
		TimerB -= Time.deltaTime;
		transform.localScale = DefaultScale * Timer * Mathf.Clamp01(TimerB * 7f);
		if(TimerB <= 0f)
		{
			gameObject.SetActive(false);
		}
	}
}
