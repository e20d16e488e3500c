using UnityEngine;

/// <summary>
/// One of a player's four stars (network object, data [owner view id, hsv, index]): it orbits its
/// player and hurts what it touches as the SpinningMace does, index times 90 degrees apart.
/// </summary>
public class WhimsicalStar : SpinningMacePlayer
{
	protected override void Start()
	{
		PhotonView _PhotonView = GetComponent<PhotonView>();
		object[] _Data = _PhotonView.instantiationData;
		_PlayerScript = PhotonView.Find((int)_Data[0]).GetComponent<Player>();
		_Color = Color.HSVToRGB((float)_Data[1], 1f, 1f);
		StartAngle = 90f * (int)_Data[2];
		isMine = _PhotonView.isMine;
	}
}
