// Stand-in for the network library (Photon PUN classic): the stream OnPhotonSerializeView writes and reads.
using System.Collections.Generic;

public class PhotonStream
{
	private bool write;
	private Queue<object> data = new Queue<object>();

	public PhotonStream(bool write, object[] incomingData = null)
	{
		this.write = write;
		if (incomingData != null)
		{
			foreach (object item in incomingData)
				data.Enqueue(item);
		}
	}

	public bool isWriting
	{
		get { return write; }
	}

	public bool isReading
	{
		get { return !write; }
	}

	public void SendNext(object obj)
	{
		if (write)
			data.Enqueue(obj);
	}

	public object ReceiveNext()
	{
		if (write || data.Count == 0)
			return null;
		return data.Dequeue();
	}

	public object[] ToArray()
	{
		return data.ToArray();
	}
}
