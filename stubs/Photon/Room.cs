// Stand-in for the network library (Photon PUN classic): the room joined (offline: the local room).
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Room
{
	public string Name;
	public bool IsVisible = true;
	public Hashtable CustomProperties = new Hashtable();

	public Room(string name)
	{
		Name = name;
	}

	public int PlayerCount
	{
		get { return PhotonNetwork.playerList.Length; }
	}

	// Merges at once (a null value removes the key), then tells every MonoBehaviour.
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null)
			return;
		foreach (System.Collections.Generic.KeyValuePair<object, object> pair in propertiesToSet)
		{
			if (pair.Value == null)
				CustomProperties.Remove(pair.Key);
			else
				CustomProperties[pair.Key] = pair.Value;
		}
		PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}
}
