/*
 * Exercises MainNetwork's level flow through room properties and LevelMaster: generating the next
 * level or resetting to the hub, enemy waves and their reward, cleared-room counting with timers
 * and item cooldowns, death, revival at the portal, the debug clear key and glitch rooms. Most
 * tests start in the hub, call GenerateLevel(true, false) and wait five frames before using
 * LevelMaster's rooms. Lv finds rooms by name, teleports player 0 to a room's start, treats
 * enemies within 5 of a room's Zpos as its own and kills them with DealDamage.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>MainNetwork's level jobs: generation, waves and rewards, cleared rooms, death and restart, the portal, debug.</summary>
public class LevelTests
{
	[Fact]
	public void GenerateLevelGoesOnFromTheHubChangesSeedAndResetsToTheHub()
	{
		Play.StartInHub();
		int seed = (int)Play.Room("Seed");
		// In the hub LevelIndex is 0, one player is counted and Level equals Seed.
		Assert.Equal(new object[] { 0, 1, seed }, new[] { Play.Room("LevelIndex"), Play.Room("PlayerCount"), Play.Room("Level") });

		// (true, false) moves on: LevelIndex becomes 1 and Level becomes seed + 1, matched in
		// LevelMaster, with player 0 on z 0.
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		Assert.Equal(new object[] { 1, seed + 1 }, new[] { Play.Room("LevelIndex"), Play.Room("Level") });
		Assert.Equal(new[] { 1, seed + 1 }, new[] { LevelMaster.LevelIndex, LevelMaster.Level_ID });
		Assert.Equal(0f, MainNetwork.MyPlayer.position.z);

		// ChangeSeed(77) returns to the hub with Seed and Level both 77, and the LevelSettings at
		// key 0 is the hub.
		MainNetwork.ChangeSeed(77);
		Harness.Frames(5);
		Assert.Equal(new object[] { 0, 77, 77 }, new[] { Play.Room("LevelIndex"), Play.Room("Seed"), Play.Room("Level") });
		Assert.Equal("Hub", ((LevelSettings)LevelMaster._LevelSettings_Hash[0]).Event);

		// (false, true) resets. At once Level and Level_ID are -1 and LevelIndex is removed from
		// the room properties, and five frames later LevelIndex is 0 with player 0 in the hub.
		MainNetwork.GenerateLevel(false, true);
		Assert.Equal(-1, (int)Play.Room("Level"));
		Assert.False(PhotonNetwork.room.CustomProperties.ContainsKey("LevelIndex"));
		Assert.Equal(-1, LevelMaster.Level_ID);
		Harness.Frames(5);
		Assert.Equal(0, (int)Play.Room("LevelIndex"));
		Assert.Equal("Hub", MainNetwork.MyPlayerScript.Current_LevelSettings.Event);
	}

	[Fact]
	public void WavesSpawnOneAfterTheOtherThenTheRewardChest()
	{
		Player player = Play.StartInHub();
		Harness.CommaDecimals();
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		LevelSettings room = Lv.Enter("Room_Lava");
		Harness.Frames(2);
		// Wave 0 of Room_Lava holds a fly and a jumpy, each tracked in EnemyList[0] by a
		// GameObject entry.
		Assert.Equal(new[] { 0, 2 }, new[] { room.EnemyWave, room.EnemyCount });
		List<EnemyVars> wave0 = Lv.Enemies(room);
		Assert.Equal(new[] { "fly", "jumpy" }, wave0.Select(e => e.name.Replace("(Clone)", "")).OrderBy(n => n));
		Assert.All(room.EnemyList[0], e => Assert.NotNull(e["GameObject"]));
		// Inactive after 120 frames and active after 130, which brackets the 2.1 s spawn delay.
		Harness.Frames(120);
		Assert.False(wave0[0].IsActive);
		Harness.Frames(10);
		Assert.True(wave0[0].IsActive, "active after the 2.1 s spawn delay");

		// The enemy's entry is found first so its GameObject slot can be seen going null after the
		// kill.
		System.Collections.Hashtable entry = room.EnemyList[0].First(e => (Object)e["GameObject"] == wave0[0].gameObject);
		wave0[0].DealDamage(100f);
		Harness.Frames(5);
		Assert.Equal(new[] { 0, 1 }, new[] { room.EnemyWave, room.EnemyCount });
		Assert.Null(entry["GameObject"]);
		// Killing the last wave-0 enemy starts wave 1 with two enemies. Killing those sets
		// EnemyWave to 2, past the last wave, and spawns the rewards.
		Lv.KillAll(room);
		Assert.Equal(new[] { 1, 2 }, new[] { room.EnemyWave, Lv.Enemies(room).Count });

		Lv.KillAll(room);
		Assert.True(room.EnemyWave == 2 && room.RewardsSpawned);
		TreasureChest chest = Object.FindObjectsOfType<TreasureChest>().Single();
		// The chest sits at x 32 on the room's z, and its cost picks the prefab: 40 large, 25
		// medium, 15 or 20 small.
		Assert.Equal(new Vector2(32f, room.Zpos), new Vector2(chest.transform.position.x, chest.transform.position.z));
		Assert.Contains(chest.Cost, new[] { 15, 20, 25, 40 });
		Assert.Equal(chest.Cost == 40 ? "ChestLarge" : chest.Cost == 25 ? "ChestMedium" : "ChestSmall", chest.name.Replace("(Clone)", ""));
		Assert.Contains(room.Level_Pos, IngameGui.LevelArray_SomeSecretTaken_Hash);
	}

	[Fact]
	public void AWaveLeftOutBesideThePlayerEndsAndTheRoomStillClears()
	{
		Play.StartInHub();
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		LevelSettings lava = Lv.Enter("Room_Lava");
		Harness.Frames(5);
		// Wave 1 (snake at x 30, spitter at x 28) would appear within 15 of a player at x 25.
		MainNetwork.MyPlayerPhotonView.RPC("DoTeleportTo", PhotonTargets.All, new Vector3(25f, 1f, lava.Zpos));
		Harness.Frames(5);
		// A single KillAll must leave no enemies, EnemyWave 2 and the rewards spawned, so the wave
		// beside the player does not stay pending.
		Lv.KillAll(lava);
		Harness.Frames(3);
		Assert.Empty(Lv.Enemies(lava));
		Assert.Equal(2, lava.EnemyWave);
		Assert.True(lava.RewardsSpawned);
	}

	[Fact]
	public void ClearedRoomsCountOnceChargeRoomsItemsAndSumTheWorldTimer()
	{
		Player player = Play.StartInHub();
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		int vid = MainNetwork.MyPlayerPhotonView.viewID, boost = ItemList.ItemNameToID("DamageBoost");
		// DamageBoost goes to player 0 alone, its cooldown counts in rooms, and using it with Q
		// sets the cooldown to 0.
		MainNetwork._PhotonView.RPC("DropItemForPlayerOnly", PhotonTargets.All, vid, 0, "DamageBoost");
		Harness.Frames(3);
		Assert.Equal("Rooms", player.ActiveItemCooldownType);
		Harness.Press(KeyCode.Q);
		Harness.Frames(2);
		Assert.Equal(0, player.ActiveItemCooldown);

		LevelSettings lava = Lv.Enter("Room_Lava");
		// The wait before the kills is what the room timer measures: 3.3 to 3.6 s, which
		// WorldTimer shows as 00:03.
		Harness.Frames(200);
		Lv.KillAll(lava);
		Lv.KillAll(lava);
		Harness.Frames(60);
		Assert.Equal(1, MainNetwork.RoomsCleared);
		// One cleared room adds one to the cooldown, out of a maximum of 2, both on the player and
		// in the room properties keyed by the item's ID.
		Assert.Equal(1, player.ActiveItemCooldown);
		Assert.Equal(1, (int)Play.Room("ActiveItemCD" + boost));
		Assert.Equal(2, (int)Play.Room("ActiveItemCDMax" + boost));
		Assert.True(lava.EndTimeSet);
		float lavaTime = lava.RoomTimer;
		Assert.InRange(lavaTime, 3.3f, 3.6f);
		Assert.Equal("00:03", MainNetwork.WorldTimer);

		LevelSettings split = Lv.Enter("Room_Split");
		Harness.Frames(200);
		Lv.KillAll(split);
		Harness.Frames(200);
		Lv.KillAll(split);
		Harness.Frames(60);
		Assert.Equal(2, MainNetwork.RoomsCleared);
		Assert.Equal(2, player.ActiveItemCooldown);
		// Lava's timer stays frozen once EndTimeSet. WorldTimerAll sums each room's whole seconds:
		// 3 plus the floor of the split room's time.
		Assert.Equal(lavaTime, lava.RoomTimer);
		Assert.Equal(3 + Mathf.FloorToInt(split.RoomTimer), MainNetwork.WorldTimerAll);
		// The expected text is 00: followed by the two-digit total.
		Assert.Equal("00:" + MainNetwork.WorldTimerAll.ToString("00"), MainNetwork.WorldTimer);
		Assert.Contains(MainNetwork.WorldTimer, Harness.Screen());
	}

	[Fact]
	public void ABossRoomClearedFastGivesTheLargeChestAndSaysTheTime()
	{
		Harness.BootToScene();
		// Progress 1 is written between the boot and Play, before the level holding Room_Boss is
		// generated.
		ES3.Save<int>("Progress", 1, MainNetwork._ES3Settings);
		Play.FromMenu();
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		LevelSettings boss = Lv.Enter("Room_Boss");
		Harness.Frames(300);
		Lv.KillAll(boss);
		// Clearing the boss room in about 5 s yields the large chest, and the screen gives the
		// clear time in whole seconds.
		Assert.Equal("ChestLarge(Clone)", Object.FindObjectsOfType<TreasureChest>().Single().name);
		Assert.InRange(boss.RoomTimer, 4.9f, 5.1f);
		Assert.Contains("total clear time: " + Mathf.FloorToInt(boss.RoomTimer) + " seconds!", Harness.Screen());
	}

	[Fact]
	public void OnlyPlayersWhoTookNoDamageGetTheirCoins()
	{
		Player player = Play.StartInHub();
		// Enabling local player 1 adds a second player, found by its LocalPlayer index.
		MainNetwork.LocalPlayersEnabled[1] = true;
		Harness.Frames(5);
		Player p2 = MainNetwork.PlayersComponents.Single(c => c._Player.LocalPlayer == 1)._Player;
		// A seed whose level gives Room_Lava's coins to unhurt players only (no lucky roll).
		for (int seed = 1; ; seed++)
		{
			MainNetwork.ChangeSeed(seed);
			MainNetwork.GenerateLevel(true, false);
			Harness.Frames(5);
			LevelSettings r = Lv.Room("Room_Lava");
			// The roll is seeded from Level_ID plus the rounded sum of Level_Pos x, y and Zpos.
			// The first draw must be at least 0.15 and the second at most 0.2, and seeds are tried
			// upward from 1 with no limit.
			Random.InitState(LevelMaster.Level_ID + Mathf.RoundToInt(r.Level_Pos.x + r.Level_Pos.y + r.Zpos));
			if (Random.value >= 0.15f && Random.value <= 0.2f)
				break;
		}
		LevelSettings lava = Lv.Enter("Room_Lava");
		p2.GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, lava.StartPoint.position + Vector3.right * 2f);
		Harness.Frames(150);
		// Only p2 is hurt, so the coins go to player 0 alone: OnlyForPlayerID is its view ID, with
		// 2 to 7 coins at x 30 on the room's z.
		p2.TakeDmg();
		Lv.KillAll(lava);
		Lv.KillAll(lava);
		MultCoins coins = Object.FindObjectsOfType<MultCoins>().Single();
		Assert.Equal(player.GetComponent<PhotonView>().viewID, coins.OnlyForPlayerID);
		Assert.InRange(coins.CoinCount, 2, 7);
		Assert.Equal(new Vector2(30f, lava.Zpos), new Vector2(coins.transform.position.x, coins.transform.position.z));
	}

	[Fact]
	public void WhenAllAreDeadTheTimeIsKeptAndConfirmRestartsFromTheHub()
	{
		Play.StartInHub();
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		// After the reset, DeathTime holds a marker that must stay x while anyone lives.
		MainNetwork.ResetGameOverStats();
		PlayerPrefs.SetString("DeathTime", "x");
		Harness.Frames(60);
		Assert.False(MainNetwork.AllPlayersDead);
		Assert.Equal("x", PlayerPrefs.GetString("DeathTime"));
		// A Health room property of 0 kills the only player. Within two frames AllPlayersDead is
		// set and DeathTime is written, its first 8 characters matching StartTime.
		PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { MainNetwork.MyPlayerPhotonView.viewID + "Health", 0 } });
		Harness.Frames(2);
		Assert.True(MainNetwork.AllPlayersDead);
		Assert.Equal(PlayerPrefs.GetString("StartTime").Substring(0, 8), PlayerPrefs.GetString("DeathTime").Substring(0, 8));
		Harness.Frames(60);
		// A Return soon after death leaves LevelIndex at 1. Once Game Over asks for Confirm,
		// Return restarts from the hub and clears AllPlayersDead.
		Harness.Press(KeyCode.Return);
		Assert.Equal(1, LevelMaster.LevelIndex);
		Harness.Frames(90);
		Assert.Contains("Game Over - press Confirm", Harness.Screen());
		Harness.Press(KeyCode.Return);
		Harness.Frames(60);
		Assert.Equal(0, LevelMaster.LevelIndex);
		Assert.Equal("Hub", MainNetwork.MyPlayerScript.Current_LevelSettings.Event);
		Assert.False(MainNetwork.AllPlayersDead);
	}

	[Fact]
	public void ADeadPlayerIsRevivedAtThePortalOnceTheRoomIsCleared()
	{
		Play.StartInHub();
		MainNetwork.LocalPlayersEnabled[1] = true;
		Harness.Frames(5);
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		Player p2 = MainNetwork.PlayersComponents.Single(c => c._Player.LocalPlayer == 1)._Player;
		LevelSettings lava = Lv.Enter("Room_Lava");
		p2.GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, lava.StartPoint.position + Vector3.right * 2f);
		Harness.Frames(150);
		// Health is a room property named by the view ID. Setting it to 0 kills p2 while player 0
		// lives, so the game goes on.
		string health = p2.GetComponent<PhotonView>().viewID + "Health";
		PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { health, 0 } });
		Harness.Frames(30);
		Assert.True(p2.isDead);
		Assert.False(MainNetwork.AllPlayersDead);
		Lv.KillAll(lava);
		// After the first wave p2 is still dead. Clearing the room sets its Health to 1 and puts
		// it at the portal.
		Assert.Equal(0, (int)Play.Room(health));
		Lv.KillAll(lava);
		Harness.Frames(60);
		Assert.Equal(1, (int)Play.Room(health));
		Assert.False(p2.isDead);
		Assert.Equal(lava.Portal.position, p2.transform.position);
	}

	[Fact]
	public void DebugDeleteClearsTheMastersRoom()
	{
		Play.StartInHub();
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		LevelSettings lava = Lv.Enter("Room_Lava");
		Harness.Frames(10);
		// Delete does nothing while MainNetwork.Debug is off. With it on, it clears every wave and
		// spawns the rewards.
		Harness.Press(KeyCode.Delete);
		Harness.Frames(3);
		Assert.Equal(2, Lv.Enemies(lava).Count);
		MainNetwork.Debug = true;
		Harness.Press(KeyCode.Delete);
		Harness.Frames(3);
		Assert.Empty(Lv.Enemies(lava));
		Assert.Equal(2, lava.EnemyWave);
		Assert.True(lava.RewardsSpawned);
	}

	[Fact]
	public void GlitchRoomsGiveTheirEnemiesTheGlitchOptions()
	{
		Play.StartInHub();
		// With GlitchesOnly set, up to four levels are generated until both a StrongerEnemy and a
		// PloppingEnemy have been seen.
		PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "GlitchesOnly", true } });
		List<EnemyVars> seen = new List<EnemyVars>();
		bool particles = false;
		for (int level = 0; level < 4 && !(seen.Any(e => e.StrongerEnemy) && seen.Any(e => e.PloppingEnemy)); level++)
		{
			MainNetwork.GenerateLevel(true, false);
			Harness.Frames(5);
			// Special rooms and rooms with no enemies are skipped. Each wave is recorded before it
			// is killed, leaving out enemies with 9999 HP or more.
			foreach (LevelSettings room in LevelMaster._LevelSettings_Hash.Values.Cast<LevelSettings>().Where(r => r.EnemyList.Count > 0 && !r.IsSpecialRoom).ToList())
			{
				Lv.Enter(room.name);
				Harness.Frames(2);
				while (room.EnemyWave < room.EnemyList.Count)
				{
					// Glitch wave particles are looked for before each kill, while the wave is
					// present.
					particles |= Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith("EnemyWaveGlitchParticles"));
					seen.AddRange(Lv.Enemies(room).Where(e => e.HP < 9999f));
					Harness.Frames(1);
					Lv.KillAll(room);
				}
			}
		}
		Assert.Contains(seen, e => e.StrongerEnemy);
		Assert.Contains(seen, e => e.PloppingEnemy);
		Assert.Contains(seen, e => !e.StrongerEnemy);
		Assert.True(particles, "the extra wave of Room_Split comes with its glitch particles");
	}

	[Fact]
	public void ThePortalTakesPlayersOnOnlyFromAClearedRoom()
	{
		Player player = Play.StartInHub();
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		LevelSettings lava = Lv.Room("Room_Lava");
		MainNetwork.MyPlayerPhotonView.RPC("DoTeleportTo", PhotonTargets.All, lava.Portal.position - Vector3.right * 6f);
		Harness.Frames(2);
		// Walking into the portal of an uncleared room keeps player 0 in Lava with its two
		// enemies.
		Lv.Walk(KeyCode.RightArrow, lava.Portal.position.x);
		Assert.Equal(2, lava.EnemyCount);
		Assert.Equal(lava.Zpos, player.transform.position.z);
		Lv.KillAll(lava);
		Lv.KillAll(lava);
		// After the clear, player 0 steps back to x 34 and walks in again, and the portal takes
		// them to the room at Zpos + 100.
		Lv.Walk(KeyCode.LeftArrow, 34f);
		Lv.Walk(KeyCode.RightArrow, lava.Portal.position.x);
		Harness.Frames(5);
		Assert.Equal(LevelMaster._LevelSettings_Hash[lava.Zpos + 100], player.Current_LevelSettings);

		// The boss room's portal ends the level: LevelIndex becomes 2 and player 0 is back at z 0.
		LevelSettings boss = Lv.Enter("Room_Boss");
		Harness.Frames(2);
		Lv.KillAll(boss);
		Lv.Walk(KeyCode.RightArrow, boss.Portal.position.x);
		Harness.Frames(5);
		Assert.Equal(2, LevelMaster.LevelIndex);
		Assert.Equal(0f, player.transform.position.z);
	}
}

/// <summary>
/// Level helpers acting on local player 0 and LevelMaster's rooms.
/// </summary>
static class Lv
{
	public static LevelSettings Room(string name)
	{
		// The hash is indexed by z elsewhere in these tests, so a name lookup scans the values,
		// and First throws if no room has the name.
		return LevelMaster._LevelSettings_Hash.Values.Cast<LevelSettings>().First(s => s.name == name);
	}

	/// <summary>Teleports local player 0 to the start of the named room of the level.</summary>
	public static LevelSettings Enter(string name)
	{
		LevelSettings room = Room(name);
		MainNetwork.MyPlayerPhotonView.RPC("DoTeleportTo", PhotonTargets.All, room.StartPoint.position);
		return room;
	}

	public static List<EnemyVars> Enemies(LevelSettings room)
	{
		// An enemy belongs to a room when it is within 5 of the room's Zpos, so rooms are told
		// apart by z alone.
		return Object.FindObjectsOfType<EnemyVars>().Where(e => Mathf.Abs(e.transform.position.z - room.Zpos) < 5f).ToList();
	}

	/// <summary>Holds the arrow until local player 0 has passed x or left the room (or 5 s have gone).</summary>
	public static void Walk(KeyCode arrow, float x)
	{
		EngineHost.SetKey(arrow, true);
		float z = MainNetwork.MyPlayer.position.z;
		// Runs while player 0 is short of x in the arrow's direction and still on the same z,
		// since a change of z means a portal moved them. For example, right toward 40 from 34
		// keeps going while x is under 40.
		for (int i = 0; i < 300 && (arrow == KeyCode.RightArrow) == (MainNetwork.MyPlayer.position.x < x) && MainNetwork.MyPlayer.position.z == z; i++)
			Harness.Frames(1);
		EngineHost.SetKey(arrow, false);
		Harness.Frames(2);
	}

	/// <summary>Kills every enemy of the room by its own DealDamage, then lets the master react.</summary>
	public static void KillAll(LevelSettings room)
	{
		foreach (EnemyVars enemy in Enemies(room))
			enemy.DealDamage(9999f);
		// Three frames let the master handle the deaths, such as starting the next wave.
		Harness.Frames(3);
	}
}
