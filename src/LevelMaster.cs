using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Builds the level the room's properties name: the hub (with the tutorial room beside it) at
/// LevelIndex 0, and from LevelIndex 1 on a run of rooms from Resources "Levels", shuffled with the
/// room's Level as seed and ended by the boss room. Room k stands at z = 100·k and is found in
/// _LevelSettings_Hash under that z. Spawns the local player 0 once and moves the local players to
/// the start of each new level. Saves a run level for the menu's Continue once player 0 stands in it,
/// and unlocks the next zone when the boss room of a level not beaten before is cleared.
/// </summary>
public class LevelMaster : MonoBehaviour
{
	public static List<GameObject> LocalLevelObjects = new List<GameObject>();
	public static List<GameObject> LevelObjects = new List<GameObject>();
	public static Hashtable _LevelSettings_Hash = new Hashtable();
	public static LevelSettings _LevelSettings = null;
	public static int WinStreak = 0;
	public static int Level_ID = -1;
	public static int LevelIndex = -1;
	public static bool IsCurrentlyLoadingLevel = false;
	public static Transform _Transform = null;

	/// <summary>
	/// Frames to wait before a freshly spawned player is moved to the level start, so that its own
	/// start has run first.
	/// </summary>
	int MovePlayersDelay;
	/// <summary>The boss room of the run level, until it is cleared.</summary>
	LevelSettings BossRoom;

	void Awake() {
		_Transform = transform;
	}

	void Update() {
		if(MovePlayersDelay > 0) {
			MovePlayersDelay--;
			if(MovePlayersDelay == 0) {
				MovePlayers();
			}
		}
		if(BossRoom != null && BossRoom.EnemyWave >= BossRoom.EnemyList.Count && BossRoom.EnemyCount <= 0) {
			BossRoom = null;
			// The room's UnlockedMaxWorld follows at the next level, so this boss gives no reward.
			if(PhotonNetwork.isMasterClient && LevelIndex < 6 && LevelIndex >= (int)PhotonNetwork.room.CustomProperties["UnlockedMaxWorld"]) {
				ES3.Save<int>("Progress", LevelIndex, MainNetwork._ES3Settings);
				PlayerPrefs.SetInt("RecentlyUnlockedZone", LevelIndex + 1);
			}
		}
	}

	void OnPhotonCustomRoomPropertiesChanged() {
		ExitGames.Client.Photon.Hashtable props = PhotonNetwork.room.CustomProperties;
		if(!props.ContainsKey("Level")) {
			return;
		}
		int level = (int)props["Level"];
		if(level == -1) {
			// A reset while every player is dead is the restart after a game over: a new game.
			if(MainNetwork.AllPlayersDead) {
				MainNetwork.ResetGameOverStats();
			}
			// No level: the next GenerateLevel starts at the hub again.
			if(Level_ID != -1) {
				ClearLevel();
				Level_ID = -1;
				LevelIndex = -1;
			}
			if(props.ContainsKey("LevelIndex") && PhotonNetwork.isMasterClient) {
				ExitGames.Client.Photon.Hashtable remove = new ExitGames.Client.Photon.Hashtable();
				remove.Add("LevelIndex", null);
				PhotonNetwork.room.SetCustomProperties(remove);
			}
			return;
		}
		int index = props.ContainsKey("LevelIndex") ? (int)props["LevelIndex"] : 0;
		if(level != Level_ID || index != LevelIndex) {
			BuildLevel(level, index);
		}
	}

	void BuildLevel(int level, int index) {
		IsCurrentlyLoadingLevel = true;
		ClearLevel();
		Level_ID = level;
		LevelIndex = index;
		ExitGames.Client.Photon.Hashtable props = PhotonNetwork.room.CustomProperties;
		WinStreak = props.ContainsKey("WinStreak") ? (int)props["WinStreak"] : 0;
		Snake.SavedTravelPoints = null;

		// Hub_Dev reads the unlocked zone when the hub's objects start.
		int unlockedMaxWorld = ES3.Load<int>("Progress", 0, MainNetwork._ES3Settings) + 1;
		if(!Equals(props["UnlockedMaxWorld"], unlockedMaxWorld) && PhotonNetwork.isMasterClient) {
			ExitGames.Client.Photon.Hashtable unlocked = new ExitGames.Client.Photon.Hashtable();
			unlocked.Add("UnlockedMaxWorld", unlockedMaxWorld);
			PhotonNetwork.room.SetCustomProperties(unlocked);
		}

		List<GameObject> rooms = new List<GameObject>();
		if(index == 0) {
			rooms.Add((GameObject)Resources.Load("Levels/Hub"));
			rooms.Add((GameObject)Resources.Load("Levels/Tutorial"));
		}
		else {
			List<GameObject> runRooms = new List<GameObject>();
			GameObject bossRoom = null;
			foreach(Object obj in Resources.LoadAll("Levels")) {
				GameObject prefab = obj as GameObject;
				if(prefab == null) {
					continue;
				}
				string roomEvent = prefab.GetComponent<LevelSettings>().Event;
				if(roomEvent == "Boss") {
					bossRoom = prefab;
				}
				else if(roomEvent != "Hub" && roomEvent != "Tutorial") {
					runRooms.Add(prefab);
				}
			}
			runRooms.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
			Random.InitState(level);
			for(int i = runRooms.Count - 1; i > 0; i--) {
				int j = Random.Range(0, i + 1);
				GameObject swap = runRooms[i];
				runRooms[i] = runRooms[j];
				runRooms[j] = swap;
			}
			Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000f));
			rooms.AddRange(runRooms);
			rooms.Add(bossRoom);
		}
		for(int k = 0; k < rooms.Count; k++) {
			BuildRoom(rooms[k], k);
		}
		BossRoom = index == 0 ? null : (LevelSettings)_LevelSettings_Hash[100 * (rooms.Count - 1)];

		if(MainNetwork.MyPlayer == null) {
			Vector3 start = ((LevelSettings)_LevelSettings_Hash[0]).StartPoint.position;
			PhotonNetwork.Instantiate("Player", start, Quaternion.identity, 0, new object[] {
				PlayerPrefs.GetFloat("PlayerColor", MainNetwork.PlayerColor),
				"P1",
				0
			});
			MovePlayersDelay = 2;
		}
		else {
			MovePlayers();
		}
	}

	void BuildRoom(GameObject prefab, int k) {
		int z = 100 * k;
		GameObject room = (GameObject)Instantiate(prefab, new Vector3(0f, 0f, z), Quaternion.identity);
		room.name = prefab.name;
		room.transform.parent = _Transform;
		LevelSettings settings = room.GetComponent<LevelSettings>();
		settings.Zpos = z;
		settings.Level_Pos = new Vector2(k, LevelIndex);

		// Marker objects: waves of enemies named after their prefabs, rewards, spawn points and
		// props named after their prefabs. They are read, then removed.
		List<GameObject> markers = new List<GameObject>();
		List<Transform> props = new List<Transform>();
		int enemyID = 0;
		foreach(Transform child in room.transform) {
			string childName = child.gameObject.name;
			if(childName == "Portal") {
				settings.Portal = child;
			}
			if(childName == "Portal_Boss") {
				settings.Portal_Boss = child;
			}
			if(childName == "Start") {
				settings.StartPoint = child;
			}
			if(childName.StartsWith("Wave")) {
				List<Hashtable> wave = new List<Hashtable>();
				foreach(Transform marker in child) {
					Hashtable enemy = new Hashtable();
					enemy.Add("Name", marker.gameObject.name);
					enemy.Add("Pos", marker.position);
					enemy.Add("EnemyID", enemyID++);
					enemy.Add("GameObject", null);
					wave.Add(enemy);
					settings.EnemySpawnPoints.Add(marker.position);
				}
				settings.EnemyList.Add(wave);
				markers.Add(child.gameObject);
			}
			if(childName == "Rewards") {
				foreach(Transform marker in child) {
					Hashtable reward = new Hashtable();
					reward.Add(marker.gameObject.name, marker.position);
					settings.RewardsList.Add(reward);
				}
				markers.Add(child.gameObject);
			}
			if(childName == "SpawnPoints") {
				foreach(Transform marker in child) {
					settings.EnemySpawnPoints.Add(marker.position);
				}
				markers.Add(child.gameObject);
			}
			if(childName == "Props") {
				foreach(Transform marker in child) {
					props.Add(marker);
				}
				markers.Add(child.gameObject);
			}
		}
		_LevelSettings_Hash[z] = settings;
		foreach(Transform marker in props) {
			GameObject prop = (GameObject)Instantiate(Resources.Load(marker.gameObject.name), marker.position, Quaternion.identity);
			prop.transform.parent = room.transform;
		}
		foreach(GameObject marker in markers) {
			DestroyImmediate(marker);
		}
		foreach(TutorialItem item in room.GetComponentsInChildren<TutorialItem>(true)) {
			item.ItemID = ItemList.ItemNameToID(item.gameObject.name);
		}

		// A room without waves counts as cleared from the start.
		if(settings.EnemyList.Count == 0) {
			settings.EnemyWave = 0;
			settings.RewardsSpawned = true;
		}
		settings.LevelBounds = new Bounds(room.transform.position, Vector3.zero);
		foreach(Collider col in room.GetComponentsInChildren<Collider>(true)) {
			settings.LevelBounds.Encapsulate(col.bounds);
		}

		LevelObjects.Add(room);
		LocalLevelObjects.Add(room);
	}

	void ClearLevel() {
		foreach(GameObject obj in LevelObjects) {
			if(obj != null) {
				Destroy(obj);
			}
		}
		List<Transform> rooms = new List<Transform>();
		foreach(Transform room in _Transform) {
			rooms.Add(room);
		}
		foreach(Transform room in rooms) {
			room.parent = null;
			Destroy(room.gameObject);
		}
		LevelObjects.Clear();
		LocalLevelObjects.Clear();
		_LevelSettings_Hash.Clear();
		_LevelSettings = null;
	}

	/// <summary>
	/// Moves every local player to the start of the level's first room, side by side.
	/// </summary>
	void MovePlayers() {
		LevelSettings first = (LevelSettings)_LevelSettings_Hash[0];
		if(first != null) {
			foreach(MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents) {
				if(p._PhotonView.isMine) {
					p._PhotonView.RPC("DoTeleportTo", PhotonTargets.All, first.StartPoint.position + Vector3.right * 2f * p._Player.LocalPlayer);
				}
			}
		}
		IsCurrentlyLoadingLevel = false;
		if(LevelIndex >= 1 && PhotonNetwork.isMasterClient) {
			SaveRun();
		}
	}

	/// <summary>
	/// Saves the run for the menu's Continue (MainNetwork.GenerateLevel reads it back): the room's
	/// level and modes, player 0's health, coins, bombs and items and the time played since StartTime.
	/// </summary>
	void SaveRun() {
		ExitGames.Client.Photon.Hashtable props = PhotonNetwork.room.CustomProperties;
		string vid = MainNetwork.MyPlayerPhotonView.viewID.ToString();
		ES3Settings settings = MainNetwork._ES3Settings;
		ES3.Save<int>("Continue_LevelIndex", LevelIndex, settings);
		ES3.Save<int>("Continue_Level", Level_ID, settings);
		ES3.Save<int>("Continue_Seed", (int)props["Seed"], settings);
		ES3.Save<int>("Continue_WinStreak", WinStreak, settings);
		ES3.Save<bool>("Continue_RandomEnemies2", props.ContainsKey("RandomEnemies"), settings);
		ES3.Save<bool>("Continue_GlitchesOnly2", props.ContainsKey("GlitchesOnly"), settings);
		ES3.Save<bool>("Continue_YourFavoriteEnemy2", props.ContainsKey("YourFavoriteEnemy"), settings);
		ES3.Save<short[]>("Continue_ItemList", (short[])props[vid + "ItemList"], settings);
		for(int n = 1; n <= 3; n++) {
			ES3.Save<int>("Continue_CorruptData_" + n, props.ContainsKey("CorruptData_" + n) ? (int)props["CorruptData_" + n] : -1, settings);
		}
		foreach(string stat in new string[] { "Health", "HealthMax", "Coins", "Bombs" }) {
			ES3.Save<int>("Continue_" + stat, (int)props[vid + stat], settings);
		}
		// No corrupt pickup is carried from one level to the next.
		ES3.Save<string[]>("Continue_CorruptPickupList", new string[0], settings);
		DateTime start;
		if(!DateTime.TryParseExact(PlayerPrefs.GetString("StartTime"), "yyyy,M,d,H,m,s", CultureInfo.InvariantCulture, DateTimeStyles.None, out start)) {
			start = DateTime.Now;
		}
		TimeSpan played = DateTime.Now - start;
		ES3.Save<int>("Continue_TimeInterval_Days", played.Days, settings);
		ES3.Save<int>("Continue_TimeInterval_Hours", played.Hours, settings);
		ES3.Save<int>("Continue_TimeInterval_Minutes", played.Minutes, settings);
		ES3.Save<int>("Continue_TimeInterval_Seconds", played.Seconds, settings);
		ES3.Save<int>("Continue2", 1, settings);
	}
}
