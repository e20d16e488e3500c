using UnityEngine;

/// <summary>
/// TNT (MainNetwork.DoTNT, on the master; instantiation data [Vector3 dir, int PlayerID]): thrown
/// along dir, it falls, lands and after its fuse the owner (the master) sets off MainNetwork's
/// DoTNTExplosion once and takes it away.
/// </summary>
public class TNT : ItemObject
{
	protected override void Awake()
	{
		base.Awake();
		Velocity = ((Vector3)_PhotonView.instantiationData[0]).normalized * Speed;
		PlayerID = (int)_PhotonView.instantiationData[1];
	}

	protected override void End()
	{
		if(isMine)
		{
			MainNetwork._PhotonView.RPC("DoTNTExplosion", PhotonTargets.MasterClient, _Transform.position, PlayerID);
		}
		base.End();
	}
}
