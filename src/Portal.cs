using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The way out of a room. Once the room is cleared (every wave done and no enemy left, or a room
/// without waves), a local player who steps onto it takes the local players on: to the room named
/// by Target, else to the next room of the level, else (from the hub or the last room) the master
/// generates the next level.
/// </summary>
public class Portal : MonoBehaviour
{
	public static bool PlayerIsPorting = false;
	public static bool PlayerIsPorting_Fade = false;

	/// <summary>Event of the room this portal leads to ("Tutorial", "Hub"); empty for the usual way on.</summary>
	public string Target = string.Empty;

	Transform _Transform;
	/// <summary>
	/// Where each local player stood last frame: only a player who walks onto the portal uses it,
	/// not one teleported onto it (a revived player, a released cage).
	/// </summary>
	Dictionary<Transform, Vector3> LastPos = new Dictionary<Transform, Vector3>();

	void Awake() {
		_Transform = transform;
	}

	void Update() {
		LevelSettings room = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(_Transform.position.z / 100f) * 100];
		if(room == null) {
			return;
		}
		bool cleared = room.EnemyWave >= room.EnemyList.Count && room.EnemyCount <= 0;
		foreach(MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents) {
			if(!p._PhotonView.isMine) {
				continue;
			}
			Vector3 pos = p._Transform.position;
			Vector3 last;
			bool walkedOn = OnPortal(pos) && LastPos.TryGetValue(p._Transform, out last) && !OnPortal(last) && Vector3.Distance(last, pos) < 5f;
			LastPos[p._Transform] = pos;
			if(walkedOn && cleared && !PlayerIsPorting) {
				GoOn(room);
				return;
			}
		}
	}

	bool OnPortal(Vector3 pos) {
		return Mathf.Abs(pos.z - _Transform.position.z) < 5f && Vector2.Distance(pos, _Transform.position) < 2.5f;
	}

	void GoOn(LevelSettings room) {
		LevelSettings next = null;
		if(Target != string.Empty) {
			foreach(LevelSettings settings in LevelMaster._LevelSettings_Hash.Values) {
				if(settings.Event == Target) {
					next = settings;
				}
			}
		}
		else if(LevelMaster.LevelIndex >= 1) {
			next = (LevelSettings)LevelMaster._LevelSettings_Hash[room.Zpos + 100];
		}
		if(next != null) {
			PlayerIsPorting = true;
			foreach(MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents) {
				if(p._PhotonView.isMine) {
					p._PhotonView.RPC("DoTeleportTo", PhotonTargets.All, next.StartPoint.position + Vector3.right * 2f * p._Player.LocalPlayer);
				}
			}
		}
		else if(PhotonNetwork.isMasterClient) {
			PlayerIsPorting = true;
			MainNetwork.GenerateLevel(true, false);
		}
	}
}
