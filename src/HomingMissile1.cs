using UnityEngine;
using System.Globalization;

/// <summary>
/// A homing missile (network prefabs NewHomingMissile, SuperMissile, MissileBoots, MissileBarrage;
/// instantiation data "EnemyID:n", "Color:hsv", "PlayerID:n", "MissileMadness"). It flies up along
/// its spawn rotation, then steers to its Target, the enemy's first hitbox, or the nearest enemy
/// when it has none or it is gone. On an enemy, on Default geometry or at the end of its life the
/// owner's copy explodes it (Size, Damage) and destroys it. With MissileMadness it splits into
/// small homing Missiles as it explodes.
/// </summary>
public class HomingMissile1 : ItemObject
{
	const float ClimbTime = 0.3f;
	const float TurnSpeed = 10f;
	const float SeekRange = 60f;
	const int MadnessMissiles = 3;

	public Transform Target;
	public bool MissileMadness;

	float Climb = ClimbTime;

	protected override void Awake()
	{
		base.Awake();
		if(_PhotonView == null)
		{
			return;
		}
		foreach(object _Data in _PhotonView.instantiationData)
		{
			string[] _Option = ((string)_Data).Split(':');
			if(_Option[0] == "EnemyID" && PhotonView.Find(int.Parse(_Option[1])) != null)
			{
				Target = PhotonView.Find(int.Parse(_Option[1])).GetComponent<EnemyVars>().HitBox_List[0];
			}
			if(_Option[0] == "Color")
			{
				_Color = Color.HSVToRGB(float.Parse(_Option[1], CultureInfo.InvariantCulture), 1f, 1f);
			}
			if(_Option[0] == "PlayerID")
			{
				PlayerID = int.Parse(_Option[1]);
			}
			MissileMadness |= _Option[0] == "MissileMadness";
		}
	}

	protected override void Start()
	{
		base.Start();
		Velocity = _Transform.rotation * Vector3.right * Speed;
	}

	protected override void Update()
	{
		if(Target == null)
		{
			Target = MyFunctions.MyFunctions.GetEnemyHitboxInRange(_Transform.position, SeekRange, false, false);
		}
		Climb -= Time.deltaTime;
		if(Target != null && Climb <= 0f)
		{
			Velocity = Vector3.Lerp(Velocity.normalized, (Target.position - _Transform.position).normalized, TurnSpeed * Time.deltaTime).normalized * Speed;
		}
		base.Update();
	}

	protected override void Touch(EnemyVars _EnemyVars)
	{
		LifeTime = 0f;
	}

	protected override void Land()
	{
		LifeTime = 0f;
	}

	protected override void End()
	{
		Explode();
		for(int i = MissileMadness ? MadnessMissiles : 0; i > 0; i--)
		{
			Missile _Missile = ((GameObject)Instantiate(Resources.Load("Missile"), _Transform.position, Quaternion.identity)).GetComponent<Missile>();
			_Missile.isMine = isMine;
			_Missile.PlayerID = PlayerID;
			_Missile._Color = _Color;
			_Missile.DefaultSize = new Vector3(0.9f, 0.6f, 1f);
			_Missile.ShotSpeed = 0.6f;
			_Missile.Range = SeekRange;
			_Missile.TargetDir = Quaternion.Euler(0f, 0f, Random.Range(-50f, 50f)) * Vector3.up;
			_Missile.Target = MyFunctions.MyFunctions.GetEnemyHitboxInRange(_Transform.position, SeekRange, false, false);
			_Missile.HomingShots = true;
			_Missile.HomingShots_Delayed = Random.Range(0.4f, 1f);
		}
		base.End();
	}
}
