using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A player shot, spawned locally on every client. It flies along TargetDir (turning toward
/// Target with HomingShots) until Range is spent. On the first enemy hitbox it meets, the owner's
/// copy deals Damage; every copy shows the hit and is removed, unless it pierces. Default geometry
/// removes it too.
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

	Transform _Transform;
	HashSet<Transform> EnemiesHit;

	void Awake()
	{
		_Transform = transform;
		EnemiesHit = new HashSet<Transform>();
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
		_Transform.position += TargetDir.normalized * _Step;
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
				Destroy(gameObject);
				return;
			}
		}

		if (Range <= 0f || Physics.CheckSphere(_Transform.position, 0.2f, LayerMask.GetMask("Default")))
			Destroy(gameObject);
	}

	void HitEnemy(Transform _Enemy)
	{
		EnemyVars _EnemyVars = _Enemy.GetComponent<EnemyVars>();
		if (isMine)
		{
			_EnemyVars.DealDamage(Damage);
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
		}
	}
}
