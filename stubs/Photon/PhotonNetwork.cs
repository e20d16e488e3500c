// Stand-in for the network library (Photon PUN classic): PhotonNetwork in offline mode, one machine, no server.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the network library's part on one machine with no server, keeping the room, the local
/// player and the view id counters in static fields. Unlike PUN, turning offlineMode on sends no
/// OnConnectedToMaster, and CreateRoom works only offline and sends no OnCreatedRoom.
/// </summary>
public static class PhotonNetwork
{
	public static int sendRateOnSerialize = 10;
	public static bool autoCleanUpPlayerObjects = true;
	public static AuthenticationValues AuthValues;
	public static ClientState connectionStateDetailed { get; private set; } = ClientState.PeerCreated;
	public static Room room { get; private set; }
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(1);

	private static bool isOfflineMode;
	private static int lastPlayerViewSubId;
	private static int lastSceneViewId;

	public static bool offlineMode
	{
		get { return isOfflineMode; }
		set
		{
			if (value == isOfflineMode)
				return;
			isOfflineMode = value;
			room = null;
			connectionStateDetailed = value ? ClientState.ConnectedToMaster : ClientState.PeerCreated;
		}
	}

	public static bool inRoom
	{
		get { return room != null; }
	}

	public static bool isMasterClient
	{
		get { return isOfflineMode; }
	}

	public static PhotonPlayer masterClient
	{
		get { return inRoom ? player : null; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return inRoom ? new PhotonPlayer[] { player } : new PhotonPlayer[0]; }
	}

	// Game time, like the offline library.
	public static double time
	{
		get { return Time.time; }
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!isOfflineMode || room != null)
		{
			Debug.LogError("CreateRoom failed: not offline or already in a room.");
			return false;
		}
		// Unlike PUN, the room options and the lobby are ignored.
		room = new Room(roomName);
		connectionStateDetailed = ClientState.Joined;
		SendMonoMessage("OnJoinedRoom", null);
		return true;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return Instantiate(prefabName, position, rotation, group, null);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (!inRoom)
		{
			Debug.LogError("Instantiate of " + prefabName + " failed: not in a room.");
			return null;
		}
		return DoInstantiate(prefabName, position, rotation, AllocateViewID(player.ID), player, data);
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (!inRoom || !isMasterClient)
		{
			Debug.LogError("InstantiateSceneObject of " + prefabName + " failed: not the master in a room.");
			return null;
		}
		return DoInstantiate(prefabName, position, rotation, AllocateViewID(0), null, data);
	}

	// The template's PhotonView carries the id, owner and data into the copy, so that the copy's Awake sees them.
	private static GameObject DoInstantiate(string prefabName, Vector3 position, Quaternion rotation, int viewID, PhotonPlayer owner, object[] data)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Instantiate failed: no prefab " + prefabName + " in Resources.");
			return null;
		}
		PhotonView template = prefab.GetComponent<PhotonView>();
		if (template == null)
			template = prefab.AddComponent<PhotonView>();
		int oldViewID = template.viewIdField;
		PhotonPlayer oldOwner = template.ownerField;
		object[] oldData = template.instantiationData;
		template.viewIdField = viewID;
		template.ownerField = owner;
		template.instantiationData = data;
		GameObject go;
		try
		{
			go = (GameObject)Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			template.viewIdField = oldViewID;
			template.ownerField = oldOwner;
			template.instantiationData = oldData;
		}
		PhotonView view = go.GetComponent<PhotonView>();
		view.viewID = view.viewIdField;
		return go;
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null)
		{
			Debug.LogError("PhotonNetwork.Destroy: no object.");
			return;
		}
		Object.Destroy(targetGo);
	}

	public static void Destroy(PhotonView targetView)
	{
		if (targetView == null)
		{
			Debug.LogError("PhotonNetwork.Destroy: no PhotonView.");
			return;
		}
		Object.Destroy(targetView.gameObject);
	}

	// Player objects get ownerID * 1000 + n; scene objects 1..999. Ids of live views are skipped.
	internal static int AllocateViewID(int ownerID)
	{
		for (int i = 0; i < 999; i++)
		{
			int id;
			if (ownerID == 0)
			{
				lastSceneViewId = lastSceneViewId % 999 + 1;
				id = lastSceneViewId;
			}
			else
			{
				lastPlayerViewSubId = lastPlayerViewSubId % 999 + 1;
				id = ownerID * 1000 + lastPlayerViewSubId;
			}
			if (PhotonView.Find(id) == null)
				return id;
		}
		Debug.LogError("No free view id left for owner " + ownerID + ".");
		return 0;
	}

	// Callbacks go by name to every MonoBehaviour (once per GameObject: SendMessage reaches all its scripts).
	internal static void SendMonoMessage(string methodName, object parameter)
	{
		HashSet<GameObject> objects = new HashSet<GameObject>();
		foreach (MonoBehaviour mono in Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (mono != null)
				objects.Add(mono.gameObject);
		}
		foreach (GameObject go in objects)
		{
			if (go == null)
				continue;
			if (parameter == null)
				go.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
			else
				go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}
	}
}
