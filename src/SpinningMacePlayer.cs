using UnityEngine;

/// <summary>
/// The mace that spins around its player (a child of the player): it circles at Radius, in step on
/// every client by the network time, and every Tick hurts the enemies it touches by the player's
/// Damage (the owner's copy deals it; every copy shows the hit). WhimsicalStar orbits the same way.
/// </summary>
public class SpinningMacePlayer : MonoBehaviour
{
	public Color _Color;
	public bool isMine;

	// Orbit radius, turns a second, reach of a hit and seconds between hits.
	const float Radius = 3f;
	const float TurnsPerSecond = 0.5f;
	const float HitReach = 1f;
	const float Tick = 0.5f;

	protected Player _PlayerScript;
	protected float StartAngle;
	float AttackTimer;

	protected virtual void Start()
	{
		_PlayerScript = GetComponentInParent<Player>();
	}

	void Update()
	{
		if (MainNetwork.GamePaused || _PlayerScript == null)
			return;
		transform.position = _PlayerScript._Transform.position + Quaternion.Euler(0f, 0f, StartAngle + 360f * MyFunctions.MyFunctions.NetworkTime01(TurnsPerSecond)) * Vector3.up * Radius;
		AttackTimer -= Time.deltaTime;
		if (AttackTimer <= 0f)
		{
			AttackTimer = Tick;
			MyFunctions.MyFunctions.HitEnemiesInRange(transform.position, HitReach, _PlayerScript._PlayerStats.Damage, isMine, _PlayerScript._PhotonView.viewID);
		}
	}
}
