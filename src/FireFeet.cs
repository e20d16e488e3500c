using UnityEngine;

/// <summary>
/// A flame left by FireFeet: every Tick it hurts the enemies touching it by Dmg (the copy of the
/// player PlayerID whose flame it is deals the damage), and it goes out after LifeTime seconds.
/// </summary>
public class FireFeet : MonoBehaviour
{
	public ParticleSystem _ParticleSystem;
	public float Dmg;
	public int PlayerID;

	// Seconds between hits, seconds it burns, and the reach of the flame above its foot.
	const float Tick = 0.5f;
	const float LifeTime = 4f;
	const float Reach = 1f;

	float AttackTimer;
	float LifeTimer;

	void Update()
	{
		if (MainNetwork.GamePaused)
			return;
		LifeTimer += Time.deltaTime;
		if (LifeTimer >= LifeTime)
			Destroy(gameObject);
		AttackTimer -= Time.deltaTime;
		if (AttackTimer <= 0f)
		{
			AttackTimer = Tick;
			PhotonView _Owner = PhotonView.Find(PlayerID);
			MyFunctions.MyFunctions.HitEnemiesInRange(transform.position + Vector3.up * Reach, Reach, Dmg, _Owner != null && _Owner.isMine, PlayerID);
		}
	}
}
