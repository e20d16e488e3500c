using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A player shot, spawned locally on every client. It flies along TargetDir (turning toward
/// Target with HomingShots), rising by Gravity as GravitySpeed changes it, until Range is spent.
/// On the first enemy hitbox it meets, the owner's copy deals Damage (more the less Range is spent
/// with ShortRangePowerShots) and explodes with ExplodingShots or ExplosiveSplashes; every copy
/// shows the hit, splits off two smaller shots with SplitShots and is removed, unless it pierces.
/// Default geometry removes it too. A shot that ends pops into small shots with PlopShots.
/// </summary>
public class Missile : MonoBehaviour
{
	public int PlayerID;
	public bool isMine;
	public Color _Color;
	public Vector3 TargetDir = Vector3.up;
	public Vector3 DefaultSize = Vector3.one;
	public float ShotSpeed = 1f;
	public float Damage = 1f;
	public float _HSV_Value;
	public float Gravity;
	public float GravitySpeed;
	public float Range = 30f;
	public float HomingShots_Delayed;
	public float MoneyPower_Amount;
	public LevelSettings _LevelSettings;
	public Transform _Player;
	public Player _PlayerScript;
	public Transform Target;

	public bool DoCrit;
	public bool PiercingShots;
	public bool SplitShots;
	public bool ShortRangePowerShots;
	public bool ShieldedShots;
	public bool StakeLauncher;
	public bool FastShots;
	public bool PlopShots;
	public bool ExplodingShots;
	public bool ElectricShots;
	public bool PoisonShots;
	public bool CritRing;
	public bool HomingShots;
	public bool MoneyPower;
	public bool DoPlayShootSound = true;
	public bool ExplosiveSplashes;
	public bool SomersaultShots;

	// Units per second at ShotSpeed 1.
	const float Speed = 50f;
	// Shots split off or popped out: angle of a split, how many pop, their size, damage and range.
	const float SplitAngle = 20f;
	const int PlopCount = 4;
	const float SpawnSize = 0.65f;
	const float SpawnDamage = 0.5f;
	const float SpawnRange = 15f;
	// ExplodingShots and ExplosiveSplashes: the explosion's size, and its damage as a share of the shot's.
	const float ExplosionSize = 3f;
	const float ExplosionDamage = 0.5f;
	// ShortRangePowerShots: extra damage (as a share) at point blank, none when the Range is spent.
	const float ShortRangePower = 1f;
	// CritRing: how long a crit speeds up the fire rate, and by how much.
	const float CritRingTime = 3f;
	const float CritRingFireRate = 0.5f;
	// DeterminedShots: how many shots crit after a miss.
	const int DeterminedShotsCount = 2;

	Transform _Transform;
	HashSet<Transform> EnemiesHit;
	float StartRange;

	void Awake()
	{
		_Transform = transform;
		EnemiesHit = new HashSet<Transform>();
	}

	void Start()
	{
		StartRange = Range;
	}

	void Update()
	{
		if (HomingShots && Target != null)
		{
			HomingShots_Delayed -= Time.deltaTime;
			if (HomingShots_Delayed <= 0f)
				TargetDir = Vector3.Lerp(TargetDir.normalized, (Target.position - _Transform.position).normalized, 10f * Time.deltaTime);
		}
		TargetDir.z = 0f;

		float _Step = Speed * ShotSpeed * Time.deltaTime;
		Gravity += GravitySpeed * Time.deltaTime;
		_Transform.position += TargetDir.normalized * _Step + Vector3.up * (Gravity * Time.deltaTime);
		Range -= _Step;

		float _Radius = Mathf.Max(DefaultSize.x, DefaultSize.y) * 0.5f;
		Collider[] _HitBoxes = Physics.OverlapCapsule(_Transform.position - Vector3.forward * 30f, _Transform.position + Vector3.forward * 5.5f, _Radius, LayerMask.GetMask("EnemyHitBox"));
		foreach (Collider _HitBox in _HitBoxes)
		{
			Transform _Enemy = _HitBox.GetComponent<HitBox>().Enemy;
			if (EnemiesHit.Contains(_Enemy))
				continue;
			EnemiesHit.Add(_Enemy);
			HitEnemy(_Enemy);
			if (!PiercingShots)
			{
				End(_Enemy);
				return;
			}
		}

		if (Range <= 0f || Physics.CheckSphere(_Transform.position, 0.2f, LayerMask.GetMask("Default")))
			End(null);
	}

	/// <summary>The shot is over (_Enemy: the one it hit last, or null): it pops with PlopShots, and an owner's shot that hit nothing readies DeterminedShots.</summary>
	void End(Transform _Enemy)
	{
		if (PlopShots)
			for (int i = 0; i < PlopCount; i++)
				Spawn(Quaternion.Euler(0f, 0f, Random.value * 360f) * Vector3.up, _Enemy);
		if (isMine && EnemiesHit.Count == 0 && _PlayerScript != null && _PlayerScript._PlayerStats.DeterminedShots)
			_PlayerScript.DoDeterminedShots = DeterminedShotsCount;
		Destroy(gameObject);
	}

	/// <summary>A smaller copy of this shot flying along _Dir that neither splits nor pops nor homes, and leaves _Enemy alone.</summary>
	void Spawn(Vector3 _Dir, Transform _Enemy)
	{
		Missile _Missile = ((GameObject)Instantiate(gameObject, _Transform.position, Quaternion.identity)).GetComponent<Missile>();
		_Missile.TargetDir = _Dir;
		_Missile.DefaultSize *= SpawnSize;
		_Missile.Damage *= SpawnDamage;
		_Missile.Range = SpawnRange;
		_Missile.SplitShots = _Missile.PlopShots = _Missile.HomingShots = false;
		if (_Enemy != null)
			_Missile.EnemiesHit.Add(_Enemy);
	}

	/// <summary>The owner's explosion where the shot hits: through the network for a known player, else a local one.</summary>
	void Explode()
	{
		if (PhotonView.Find(PlayerID) != null)
		{
			MainNetwork._PhotonView.RPC("DoExplodeNew", PhotonTargets.All, PlayerID, _Transform.position, new string[] { "Size:" + ExplosionSize.ToString(CultureInfo.InvariantCulture), "Dmg:" + (Damage * ExplosionDamage).ToString(CultureInfo.InvariantCulture), "Color:" + _HSV_Value.ToString(CultureInfo.InvariantCulture) });
			return;
		}
		Explosion _Explosion = ((GameObject)Instantiate(Resources.Load("Explosion"), _Transform.position, Quaternion.identity)).GetComponent<Explosion>();
		_Explosion.Size = ExplosionSize;
		_Explosion.Dmg = Damage * ExplosionDamage;
		_Explosion._Color = _Color;
		_Explosion.isMine = true;
	}

	void HitEnemy(Transform _Enemy)
	{
		EnemyVars _EnemyVars = _Enemy.GetComponent<EnemyVars>();
		if (isMine)
		{
			float _Damage = Damage;
			if (ShortRangePowerShots && StartRange > 0f)
				_Damage *= 1f + ShortRangePower * Mathf.Clamp01(Range / StartRange);
			_EnemyVars.DealDamage(_Damage, PlayerID);
			if (ExplodingShots || ExplosiveSplashes)
				Explode();
			if (DoCrit && CritRing && _PlayerScript != null)
			{
				_PlayerScript.CritRing_Timer = CritRingTime;
				_PlayerScript.CritRing_FireRateScale = CritRingFireRate;
				_PlayerScript._PlayerStats.SetStats(false);
			}
			if (PoisonShots)
				MainNetwork._PhotonView.RPC("DoPoisonShots", PhotonTargets.All, _Transform.position, TargetDir.normalized, PlayerID);
			if (ElectricShots)
				MainNetwork._PhotonView.RPC("DoElectricShots", PhotonTargets.All, _Transform.position, _HSV_Value, PlayerID, _Enemy.GetComponent<PhotonView>().viewID);
		}
		_EnemyVars.DoHitEffect();

		if (StakeLauncher)
		{
			GameObject _Stake = new GameObject("StakeLauncher");
			_Stake.transform.position = _Transform.position;
			_Stake.transform.parent = _Enemy;
			StakeLauncher _StakeLauncher = _Stake.AddComponent<StakeLauncher>();
			_StakeLauncher._Parent = _Enemy;
			_StakeLauncher.isMine = isMine;
			_StakeLauncher._EnemyVars = _EnemyVars;
			_StakeLauncher.Damage = Damage;
			_StakeLauncher.PlayerID = PlayerID;
		}

		if (SplitShots)
		{
			Spawn(Quaternion.Euler(0f, 0f, SplitAngle) * TargetDir, _Enemy);
			Spawn(Quaternion.Euler(0f, 0f, -SplitAngle) * TargetDir, _Enemy);
		}
	}
}
