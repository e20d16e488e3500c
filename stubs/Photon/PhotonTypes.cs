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
	OthersBuffered
}

public enum ClientState
{
	PeerCreated,
	Joined,
	ConnectedToMaster
}

public class RoomOptions
{
	public byte MaxPlayers;
	public int PlayerTtl;
	public int EmptyRoomTtl;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public class AuthenticationValues
{
	public AuthenticationValues(string userId)
	{
	}
}

public struct PhotonMessageInfo
{
}
