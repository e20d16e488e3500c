using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings and state of one room of the loaded level. The room data sets the look and the kind of
/// room; LevelMaster fills the position, the waves, the rewards and the spawn points when it builds
/// the room, and MainNetwork keeps the wave, enemy and timer state.
/// </summary>
public class LevelSettings : MonoBehaviour
{
	//	Kind of room
	public string Event = string.Empty;
	public string Glitch = string.Empty;
	public string Level_Name = string.Empty;
	public bool IsSpecialRoom;
	public bool IsTutorial;

	//	Look
	public Color Cam_Color = Color.white;
	public Color Lava_Blocks_Color = Color.red;
	public Texture WorldAlphaTex;
	public Vector4 AlphaScale = new Vector4(1f, 1f, 1f, 1f);
	public Vector4 AlphaDisplace = new Vector4(0f, 0f, 0f, 0f);

	//	Set by LevelMaster
	public int Zpos;
	public Vector2 Level_Pos;
	public Bounds LevelBounds;
	public Transform Portal;
	public Transform Portal_Boss;
	public Transform StartPoint;
	public List<List<Hashtable>> EnemyList = new List<List<Hashtable>>();
	public List<Hashtable> RewardsList = new List<Hashtable>();
	public List<Vector2> EnemySpawnPoints = new List<Vector2>();

	//	Waves, enemies and rewards
	/// <summary>A new wave makes the master look at the rooms again: a wave whose enemies were all
	/// left out (too near the player) is over at once.</summary>
	public int EnemyWave { get { return _EnemyWave; } set { _EnemyWave = value; MainNetwork.Do_SpawnLevelEnemys = true; } }
	int _EnemyWave = -1;
	public int EnemyCount;
	public int DoSpawnNextWave;
	public bool DontAutoSpawnEnemies;
	public bool RewardsSpawned;
	public int TreasureChestsCount;

	//	Room timer
	public bool StartTimeSet;
	public bool EndTimeSet;
	public float RoomTimer;
}
