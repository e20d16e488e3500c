using UnityEngine;

/// <summary>
/// A player's bomb (Player.DoBomb). After its fuse (LifeTime) it explodes: every copy shows an
/// Explosion of Size and AudioPitch and hits each enemy within Size; an enemy with BombsInstakill
/// dies outright, a boss and the others take Damage (dealt by the owner's copy). Then it goes.
/// </summary>
public class Bomb : ItemObject
{
	public float AudioPitch;

	protected override float DamageTo(EnemyVars _EnemyVars)
	{
		return _EnemyVars.BombsInstakill && !_EnemyVars.IsBoss ? _EnemyVars.HP : Damage;
	}

	protected override void End()
	{
		Explosion _Explosion = ((GameObject)Instantiate(Resources.Load("Explosion"), _Transform.position, Quaternion.identity)).GetComponent<Explosion>();
		_Explosion.Size = Size;
		_Explosion.AudioPitch = AudioPitch;
		TouchAll(Physics.OverlapSphere(_Transform.position, Size, LayerMask.GetMask("EnemyHitBox")));
		base.End();
	}
}
