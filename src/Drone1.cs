using UnityEngine;

/// <summary>
/// A drone that follows its player at RelPos (the faster the higher speed) and every FireInterval
/// fires a Missile at the nearest enemy within Range, as the player's auto-shot does; the owner's
/// copy deals the damage. Upgraded (the owner's DroneUpgrade), it fires faster and harder.
/// </summary>
public class Drone1 : MonoBehaviour
{
	public Transform ToFollow;
	public bool isMine;
	public Color _Color;
	public Vector3 RelPos;
	public float speed;
	public Player _PlayerScript;

	// Seconds between shots, reach (MagicStick's), share of the player's damage, and how much
	// DroneUpgrade multiplies the rate and the damage.
	const float FireInterval = 1f;
	protected const float Range = 15f;
	const float DamageShare = 0.5f;
	const float UpgradeFactor = 1.5f;

	float AttackTimer = FireInterval;

	protected virtual void Start()
	{
		if (ToFollow != null)
			_PlayerScript = ToFollow.GetComponent<Player>();
	}

	protected virtual void Update()
	{
		Follow();
		Shoot();
	}

	protected void Follow()
	{
		if (ToFollow != null)
			transform.position = Vector3.Lerp(transform.position, ToFollow.position + RelPos, speed * 5f * Time.deltaTime);
	}

	protected virtual bool Upgraded
	{
		get { return _PlayerScript._PlayerStats.DroneUpgrade; }
	}

	protected void Shoot()
	{
		if (MainNetwork.GamePaused || _PlayerScript == null)
			return;
		AttackTimer -= Time.deltaTime;
		Transform _Target = AttackTimer <= 0f ? MyFunctions.MyFunctions.GetEnemyHitboxInRange(transform.position, Range, true, false) : null;
		if (_Target == null)
			return;
		float _Factor = Upgraded ? UpgradeFactor : 1f;
		AttackTimer = FireInterval / _Factor;
		Missile _Missile = (Instantiate(Resources.Load("Missile"), transform.position, Quaternion.identity) as GameObject).GetComponent<Missile>();
		_Missile.PlayerID = _PlayerScript._PhotonView.viewID;
		_Missile.isMine = isMine;
		_Missile._Color = _Color;
		_Missile.TargetDir = _Target.position - transform.position;
		_Missile.DefaultSize = new Vector3(0.65f, 0.65f, 1f) * _Factor;
		_Missile.ShotSpeed = _PlayerScript._PlayerStats.ShotSpeed;
		_Missile.Damage = _PlayerScript._PlayerStats.Damage * DamageShare * _Factor;
	}
}
