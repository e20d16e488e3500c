// Stand-in for the network library (Photon PUN classic): small types (attribute, enums, options, lobby, auth, message info).
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
	AllBufferedViaServer
}

public enum ClientState
{
	Uninitialized,
	PeerCreated,
	Queued,
	Authenticated,
	JoinedLobby,
	DisconnectingFromMasterserver,
	ConnectingToGameserver,
	ConnectedToGameserver,
	Joining,
	Joined,
	Leaving,
	DisconnectingFromGameserver,
	ConnectingToMasterserver,
	QueuedComingFromGameserver,
	Disconnecting,
	Disconnected,
	ConnectedToMaster,
	ConnectingToNameServer,
	ConnectedToNameServer,
	DisconnectingFromNameServer,
	Authenticating
}

public class RoomOptions
{
	public byte MaxPlayers;
	public int PlayerTtl;
	public int EmptyRoomTtl;
	public bool IsVisible = true;
	public bool IsOpen = true;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public class AuthenticationValues
{
	public string UserId;

	public AuthenticationValues() { }

	public AuthenticationValues(string userId)
	{
		UserId = userId;
	}
}

public struct PhotonMessageInfo
{
	public PhotonPlayer sender;
	public double timestamp;
}
