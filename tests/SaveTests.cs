/*
 * Checks what outlasts a quit and restart through the ES3 save and PlayerPrefs: the run to
 * continue, zone progress after a new zone's boss, and run statistics that a new game clears.
 * DieAndRestart sets player 0's health to 0 and confirms the game over, so that a test starts
 * again from the hub.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>What the save keeps from a run: the run to continue, the zones unlocked; and the run statistics a new game starts again.</summary>
public class SaveTests
{
	[Fact]
	public void ARunLevelIsSavedAndContinueBringsItBackAfterARestart()
	{
		Play.StartInHub();
		short item = (short)ItemList.ItemNameToID("DamageUp");
		ChestSteps.Set(MainNetwork.MyPlayerScript, "Coins", 7);
		ChestSteps.Set(MainNetwork.MyPlayerScript, "ItemList", new short[] { item });
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(10);
		int level = LevelMaster.Level_ID, seed = (int)Play.Room("Seed");
		// Quitting mid-run must leave the level ID, seed, coins and items in the save for
		// Continue.
		EngineHost.Quit();

		Ss.Restart();
		Assert.Contains("Continue", Harness.Screen());
		Harness.Press(KeyCode.DownArrow);
		Harness.Press(KeyCode.Return);
		Harness.Frames(60);
		Assert.Equal(new[] { 1, level, seed }, new[] { LevelMaster.LevelIndex, LevelMaster.Level_ID, (int)Play.Room("Seed") });
		// Continuing must return to run level 1 with the same level ID and seed and put the player
		// at z = 0.
		Assert.Equal(0f, MainNetwork.MyPlayer.position.z);
		Assert.Equal(7, (int)Play.Mine("Coins"));
		Assert.Equal(new short[] { item }, (short[])Play.Mine("ItemList"));
	}

	[Fact]
	public void TheBossOfANewZoneGivesNoChestButUnlocksTheNextZoneOnTheHubBoard()
	{
		Play.StartInHub();
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		LevelSettings boss = Lv.Enter("Room_Boss");
		Harness.Frames(10);
		Lv.KillAll(boss);
		// Killing every enemy in the boss room of a new zone leaves no chest and no rewards.
		Assert.Empty(Object.FindObjectsOfType<TreasureChest>());
		Assert.False(boss.RewardsSpawned);
		Lv.Walk(KeyCode.RightArrow, boss.Portal.position.x);
		Harness.Frames(5);
		Assert.Equal(2, LevelMaster.LevelIndex);
		DieAndRestart();
		string screen = Harness.Screen();
		Assert.Contains("Zone 2 Unlocked!", screen);
		Assert.Contains("Zone 2/6", screen);
		// Progress 1 records the unlocked zone, and the run to continue is cleared by the death.
		Assert.Equal(1, ES3.Load<int>("Progress", MainNetwork._ES3Settings));
		Assert.Equal(0, ES3.Load<int>("Continue2", MainNetwork._ES3Settings));
	}

	[Fact]
	public void ANewGameStartsTheRunStatisticsFromZero()
	{
		Harness.BootToScene();
		PlayerPrefs.SetInt("Jumps", 5);
		PlayerPrefs.SetInt("EnemiesDefeated", 3);
		Play.FromMenu();
		Assert.Equal(new[] { 0, 0 }, new[] { PlayerPrefs.GetInt("Jumps"), PlayerPrefs.GetInt("EnemiesDefeated") });
		Harness.Press(KeyCode.Space);
		Harness.Frames(60);
		Assert.Equal(1, PlayerPrefs.GetInt("Jumps"));
		DieAndRestart();
		Assert.Equal(0, PlayerPrefs.GetInt("Jumps"));
		// After the restart Jumps is 0 again, and the death stamp is expected to match the start
		// stamp.
		Assert.Equal(PlayerPrefs.GetString("StartTime"), PlayerPrefs.GetString("DeathTime"));
	}

	/// <summary>Player 0's health goes to 0; once the game over asks for it, Confirm restarts from the hub.</summary>
	static void DieAndRestart()
	{
		ChestSteps.Set(MainNetwork.MyPlayerScript, "Health", 0);
		Harness.Frames(150);
		Harness.Press(KeyCode.Return);
		Harness.Frames(60);
	}
}
