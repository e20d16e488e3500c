using UnityEngine;
using System.Globalization;

/// <summary>
/// MeleeDrone and KamikazeBomb (network objects, data [owner view id]): they follow their player as
/// Drone1 does and every DashWait dash at the nearest enemy within Range. Arrived, a melee drone hurts
/// the enemies it touches by the player's Damage (the owner's copy deals it) and flies back; one that
/// Explodes blows up through DoExplodeNew on the owner's copy and is destroyed (Player.Update makes the
/// next).
/// </summary>
public class MeleeDrone : Drone1
{
	public bool Explodes;

	// Seconds between looks for a target (within the drones' Range), dash speed, reach of the hit,
	// and the blast.
	const float DashWait = 1f;
	const float DashSpeed = 30f;
	const float HitReach = 1f;
	const string ExplosionSize = "Size:4";
	const string ExplosionDmg = "Dmg:5";

	Transform Target;
	float DashTimer = DashWait;

	protected override void Start()
	{
		PhotonView _PhotonView = GetComponent<PhotonView>();
		isMine = _PhotonView.isMine;
		ToFollow = PhotonView.Find((int)_PhotonView.instantiationData[0]).transform;
		base.Start();
	}

	protected override void Update()
	{
		if (Target == null)
		{
			Follow();
			DashTimer -= Time.deltaTime;
			if (DashTimer <= 0f && !MainNetwork.GamePaused)
			{
				DashTimer = DashWait;
				Target = MyFunctions.MyFunctions.GetEnemyHitboxInRange(transform.position, Range, true, false);
			}
			return;
		}
		transform.position = Vector3.MoveTowards(transform.position, Target.position, DashSpeed * Time.deltaTime);
		if (Vector3.Distance(transform.position, Target.position) > HitReach)
			return;
		Target = null;
		if (!Explodes)
		{
			MyFunctions.MyFunctions.HitEnemiesInRange(transform.position, HitReach, _PlayerScript._PlayerStats.Damage, isMine, _PlayerScript._PhotonView.viewID);
		}
		else if (isMine)
		{
			MainNetwork._PhotonView.RPC("DoExplodeNew", PhotonTargets.All, _PlayerScript._PhotonView.viewID, transform.position, new string[] { ExplosionSize, ExplosionDmg, "Color:" + _PlayerScript._HSV_Value.ToString(CultureInfo.InvariantCulture) });
			PhotonNetwork.Destroy(gameObject);
		}
	}
}
