using UnityEngine;

/// <summary>
/// A poop dropped by a jump in the air (ExplosivePooper, no data; its player is the nearest local
/// one). It falls, lands and explodes after its fuse, or at once on an enemy.
/// </summary>
public class ExplosivePooper : ItemObject
{
	protected override void Start()
	{
		base.Start();
		if(_Player != null)
		{
			_Color = _Player._Color;
		}
	}

	protected override void Touch(EnemyVars _EnemyVars)
	{
		LifeTime = 0f;
	}

	protected override void End()
	{
		Explode();
		base.End();
	}
}
