// Stand-in for the network library (Photon PUN classic): a player of the room.
public class PhotonPlayer
{
	private int actorID;
	private bool isLocal;

	public PhotonPlayer(bool isLocal, int actorID, string nickName)
	{
		this.isLocal = isLocal;
		this.actorID = actorID;
		NickName = nickName;
	}

	public bool IsLocal
	{
		get { return isLocal; }
	}

	public int ID
	{
		get { return actorID; }
	}

	public string NickName { get; set; }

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
