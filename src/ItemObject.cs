using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// An object that an item spawns (bombs, missiles, thrown balls, waves, bolts). It moves by Velocity,
/// falling by Gravity, and lands where it meets Default geometry, which leaves it at most Fuse to go.
/// Each enemy within TouchRadius is touched once: every copy shows the hit, the owner's copy deals
/// the damage for PlayerID (by default the nearest local player, who spawned it). When LifeTime is
/// spent it ends and goes, a network object through its owner.
/// </summary>
public class ItemObject : MonoBehaviour
{
	/// <summary>The fuse of bombs, TNT and poops, and what is left to a thrown object once it lands.</summary>
	public const float Fuse = 1f;

	public bool isMine;
	public int PlayerID = -1;
	public Color _Color = Color.white;
	public float Speed;
	public float Gravity;
	public float Damage = 1f;
	public float Size = 1f;
	public float TouchRadius;
	public float LifeTime = Fuse;

	protected Transform _Transform;
	protected PhotonView _PhotonView;
	// The nearest local player, found when no PlayerID is given.
	protected Player _Player;
	protected Vector3 Velocity;
	protected bool Landed;
	HashSet<EnemyVars> EnemiesHit = new HashSet<EnemyVars>();

	protected virtual void Awake()
	{
		_Transform = transform;
		_PhotonView = GetComponent<PhotonView>();
		if(_PhotonView != null)
		{
			isMine = _PhotonView.isMine;
		}
	}

	protected virtual void Start()
	{
		float _Nearest = float.MaxValue;
		foreach(MyFunctions.PlayerComponents _Components in MainNetwork.PlayersComponents)
		{
			float _Dist = Vector3.Distance(_Components._Transform.position, _Transform.position);
			if(PlayerID == -1 && _Components._PhotonView.isMine && _Dist < _Nearest)
			{
				_Nearest = _Dist;
				_Player = _Components._Player;
			}
		}
		if(_Player != null)
		{
			PlayerID = _Player._PhotonView.viewID;
		}
	}

	protected virtual void Update()
	{
		Velocity += Vector3.down * Gravity * Time.deltaTime;
		Vector3 _Step = Landed ? Vector3.zero : Velocity * Time.deltaTime;
		RaycastHit _Hit;
		if(Physics.Raycast(_Transform.position, _Step, out _Hit, _Step.magnitude, LayerMask.GetMask("Default")))
		{
			_Transform.position = _Hit.point;
			Landed = true;
			Land();
		}
		else
		{
			_Transform.position += _Step;
		}

		if(TouchRadius > 0f)
		{
			TouchAll(Physics.OverlapSphere(_Transform.position, TouchRadius, LayerMask.GetMask("EnemyHitBox")));
		}

		LifeTime -= Time.deltaTime;
		if(LifeTime <= 0f)
		{
			enabled = false;
			End();
		}
	}

	/// <summary>Touches each enemy of these hitboxes that this object has not touched yet.</summary>
	protected void TouchAll(Collider[] _HitBoxes)
	{
		foreach(Collider _HitBox in _HitBoxes)
		{
			EnemyVars _EnemyVars = _HitBox.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
			if(_EnemyVars != null && EnemiesHit.Add(_EnemyVars))
			{
				Touch(_EnemyVars);
			}
		}
	}

	protected virtual void Touch(EnemyVars _EnemyVars)
	{
		_EnemyVars.DoHitEffect();
		if(isMine)
		{
			_EnemyVars.DealDamage(DamageTo(_EnemyVars), PlayerID);
		}
	}

	protected virtual float DamageTo(EnemyVars _EnemyVars)
	{
		return Damage;
	}

	protected virtual void Land()
	{
		LifeTime = Mathf.Min(LifeTime, Fuse);
	}

	/// <summary>The owner's copy sets off an explosion of Size and Damage in _Color on every client.</summary>
	protected void Explode()
	{
		if(isMine)
		{
			MainNetwork._PhotonView.RPC("DoExplodeNew", PhotonTargets.All, PlayerID, _Transform.position, new string[] { "Size:" + Size.ToString(CultureInfo.InvariantCulture), "Dmg:" + Damage.ToString(CultureInfo.InvariantCulture), "Color:" + _Color.r.ToString(CultureInfo.InvariantCulture) + ":" + _Color.g.ToString(CultureInfo.InvariantCulture) + ":" + _Color.b.ToString(CultureInfo.InvariantCulture) });
		}
	}

	protected virtual void End()
	{
		if(_PhotonView == null)
		{
			Destroy(gameObject);
		}
		else if(isMine)
		{
			PhotonNetwork.Destroy(gameObject);
		}
	}
}
