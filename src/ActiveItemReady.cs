using UnityEngine;

/// <summary>
/// The "active item ready" popup over a player (Player.DoShowActiveItemReady shows it at scale 0): it grows to
/// full size in a sixth of a second, stays, and shrinks away and hides after 2 s, as StackingItemEff does.
/// </summary>
public class ActiveItemReady : MonoBehaviour
{
	public Player _Player;
	public Texture IconTex;

	float Timer;
	float TimerB;

	void OnEnable()
	{
		Timer = 0f;
		TimerB = 2f;
	}

	void Update()
	{
		Timer = Mathf.Min(Timer + 6f * Time.deltaTime, 1f);
		TimerB -= Time.deltaTime;
		transform.localScale = Vector3.one * Timer * Mathf.Clamp01(TimerB * 7f);
		if(TimerB <= 0f)
		{
			gameObject.SetActive(false);
		}
	}
}
