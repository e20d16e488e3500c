using UnityEngine;

/// <summary>
/// A ball an item shoots (network prefabs SpikedBall: data [Vector3 dir, float speed, float dmg,
/// float hsv, (bool barrage)]; PlasmaGunEff: data [Vector3 dir], its prefab's Speed and the owner's
/// Damage). It flies along dir (falling by its prefab's Gravity), hurts each enemy it touches once
/// and goes after its LifeTime.
/// </summary>
public class ItemBall : ItemObject
{
	protected override void Start()
	{
		base.Start();
		object[] _Data = _PhotonView.instantiationData;
		if(_Data.Length > 1)
		{
			Speed = (float)_Data[1];
			Damage = (float)_Data[2];
			_Color = Color.HSVToRGB((float)_Data[3], 1f, 1f);
		}
		else if(_Player != null)
		{
			Damage = _Player._PlayerStats.Damage;
		}
		Velocity = ((Vector3)_Data[0]).normalized * Speed;
	}
}
