// Stand-in for the network library (Photon PUN classic): the stream OnPhotonSerializeView writes and reads (offline: never serialized).
public class PhotonStream
{
	public bool isWriting
	{
		get { return false; }
	}

	public void SendNext(object obj)
	{
	}

	public object ReceiveNext()
	{
		return null;
	}
}
