// Stand-in for the network library (Photon PUN classic): a player of the room.
public class PhotonPlayer
{
	private int actorID;

	public PhotonPlayer(int actorID)
	{
		this.actorID = actorID;
	}

	public int ID
	{
		get { return actorID; }
	}

	public bool IsMasterClient
	{
		get { return PhotonNetwork.masterClient == this; }
	}

	// One machine: nobody is ever away.
	public bool IsInactive
	{
		get { return false; }
	}
}
