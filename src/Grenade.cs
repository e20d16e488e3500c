using UnityEngine;

/// <summary>
/// A grenade (Player.DoGrenade, on every client): it flies and falls as a ClusterBomb and explodes
/// on the ground, on an enemy or at the end of its life, coloured by HSV_Value.
/// </summary>
public class Grenade : ClusterBomb
{
	public float HSV_Value;

	protected override int HitMask { get { return LayerMask.GetMask("Default", "EnemyHitBox"); } }

	protected override Color ExplosionColor(Player _Player)
	{
		return Color.HSVToRGB(HSV_Value, 1f, 1f);
	}
}
