/*
 * Drives the hub scene with player 0's keys and checks what each station does. The character
 * station browses unlocked characters, regenerates Nibble and closes, the upgrade station spends
 * currency on levels, and the progress board and station icons show their state. Each test begins
 * with HubPlay.Start. Its callback writes save keys and PlayerPrefs after the boot and before Play
 * is picked from the menu, so the hub reads them on entry. WalkTo and JumpTo hold keys until a
 * station takes the player or the target x is near, and Tap waits three frames after its press so
 * the station reacts before the next assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The hub stations, reached by walking player 0 to them with the keys.</summary>
public class HubTests
{
	[Fact]
	public void CharacterStationHoldsThePlayerAndBrowsesUnlockedCharacters()
	{
		// Saves three unlocked characters, Baby at level 2 and a skin before the hub loads. Chap
		// comes first in the list and is the one shown on arrival.
		Player p = HubPlay.Start(() => {
			HubPlay.Save("UnlockedChars_V2", new List<string> { "Chap", "Baby", "Quick" });
			HubPlay.Save("BabyLevel_V2", 2);
			PlayerPrefs.SetString("PlayerSkin", "Dots");
		});
		// WalkTo stops as soon as the station takes the player. The position is checked 120 frames
		// later, when the player must rest between 1 and 1.8 units from (-14, 1.5).
		HubPlay.WalkTo(KeyCode.LeftArrow, -14f);
		Assert.Equal("Hub_Character", MainNetwork.DoCustomizeWhat);
		Harness.Frames(120);
		Assert.InRange(Vector2.Distance(p.transform.position, new Vector2(-14f, 1.5f)), 1f, 1.8f);
		Assert.Contains("Character: Chap", Harness.Screen());
		Assert.Contains("The average dude,", Harness.Screen());
		Assert.Contains("Level: 0", Harness.Screen());

		// One tap right moves to Baby. The player must take Baby's saved level 2, a HealthMax
		// property of 9 and the Dots skin as its first material.
		HubPlay.Tap(KeyCode.RightArrow);
		Assert.Equal("Baby", p._CharacterName);
		Assert.Equal(2, p._CharLevel);
		Assert.Equal(9, (int)Play.Mine("HealthMax"));
		Assert.Equal("Dots", p._Animation_Renderer.materials[0].name);
		Assert.Contains("Gets more Health drops!", Harness.Screen());
		Assert.Contains("Level: 2", Harness.Screen());
		// Left wraps from the first to the last unlocked character.
		HubPlay.Tap(KeyCode.LeftArrow);
		// From Baby, the first left goes to Chap and this second one wraps to Quick.
		HubPlay.Tap(KeyCode.LeftArrow);
		Assert.Equal("Quick", p._CharacterName);
		Assert.Contains("Starts with the 'Dash'!", Harness.Screen());
	}

	[Fact]
	public void NibbleRegeneratesOnlyForTwentyMalbytes()
	{
		// 25 Malbytes pay for one 20-cost regeneration but not for two, which the second Return
		// below relies on.
		Player p = HubPlay.Start(() => {
			HubPlay.Save("UnlockedChars_V2", new List<string> { "Chap", "Nibble" });
			HubPlay.Save("UpgradeCurrency", 25);
		});
		HubPlay.WalkTo(KeyCode.LeftArrow, -14f);
		HubPlay.Tap(KeyCode.RightArrow);
		Assert.Equal("Nibble", p._CharacterName);
		Assert.Contains("Generate:", Harness.Screen());
		// The seed is read before regenerating so the new one can be told apart from it.
		int oldSeed = PlayerPrefs.GetInt("NibbleInit");
		// Down selects Generate and Return confirms it. That leaves 25 - 20 = 5 in the save, in
		// the Hub_Upgrade display and on screen.
		HubPlay.Tap(KeyCode.DownArrow);
		HubPlay.Tap(KeyCode.Return);
		Assert.Equal(5, ES3.Load<int>("UpgradeCurrency", MainNetwork._ES3Settings));
		Assert.Equal(1, PlayerPrefs.GetInt("NibbleAlive"));
		int seed = PlayerPrefs.GetInt("NibbleInit");
		Assert.True(seed > 0 && seed != oldSeed, "new stats are rolled from a new seed");
		Assert.Equal("Nibble", p._CharacterName);
		Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<Hub_Upgrade>().FirstOrDefault().UpgradeCurrency);
		Assert.Contains("x 5</size>", Harness.Screen());

		// With 5 left, a second Return must change nothing: currency, seed and HealthMax stay put
		// and the station still holds the player.
		object health = Play.Mine("HealthMax");
		HubPlay.Tap(KeyCode.Return);
		Assert.Equal(5, ES3.Load<int>("UpgradeCurrency", MainNetwork._ES3Settings));
		Assert.Equal(seed, PlayerPrefs.GetInt("NibbleInit"));
		Assert.Equal(health, Play.Mine("HealthMax"));
		Assert.Equal("Hub_Character", MainNetwork.DoCustomizeWhat);
	}

	[Fact]
	public void CharacterStationClosesOnConfirmOrDownPastClose()
	{
		// A null callback skips the save step, so the hub starts on default data.
		Player p = HubPlay.Start(null);
		HubPlay.WalkTo(KeyCode.LeftArrow, -14f);
		// The health readout is hidden while the station holds the player and shows again once it
		// lets go.
		Assert.DoesNotContain("Health:", Harness.Screen());
		// One Down reaches Close, which Return confirms.
		HubPlay.Tap(KeyCode.DownArrow);
		Assert.Contains("[ Close ]", Harness.Screen());
		HubPlay.Tap(KeyCode.Return);
		Assert.Null(MainNetwork.DoCustomize);
		Assert.Contains("Health:", Harness.Screen());
		// Still within reach, the station takes the player back after its one-second pause.
		Harness.Frames(70);
		Assert.Equal("Hub_Character", MainNetwork.DoCustomizeWhat);
		// Two Downs from the top move past Close and release the player with no Return.
		HubPlay.Tap(KeyCode.DownArrow);
		HubPlay.Tap(KeyCode.DownArrow);
		Assert.Null(MainNetwork.DoCustomize);
		// Holding right for 20 frames must carry the player past x -8 without the station taking
		// them back.
		Harness.Hold(KeyCode.RightArrow, 20);
		Assert.True(p.transform.position.x > -8f, "the released player walks away");
		Assert.Null(MainNetwork.DoCustomize);
	}

	[Fact]
	public void CharacterStationShowsNewUnlocksOrTheShareUnlocked()
	{
		HubPlay.Start(() => HubPlay.Save("UnlockedChars_V2", new List<string> { "Chap", "Baby", "Quick" }));
		// 3 of the 13 characters: 100 * 2 / 12.
		Assert.Contains("<color=#00FF0C74>17%</color></size>\n<size=5>", Harness.Screen());

		// A fresh start with Baby flagged as new in PlayerPrefs puts the New Unlocks notice on the
		// hub.
		HubPlay.Start(() => {
			HubPlay.Save("UnlockedChars_V2", new List<string> { "Chap", "Baby" });
			PlayerPrefs.SetInt("NewUnlockedCharBaby", 1);
		});
		Assert.Contains("New Unlocks!", Harness.Screen());
		HubPlay.WalkTo(KeyCode.LeftArrow, -14f);
		Assert.Contains("+ 'Baby'", Harness.Screen());
		// Reaching the station keeps the flag at 1, and scrolling down twice sets it to 0.
		Assert.Equal(1, PlayerPrefs.GetInt("NewUnlockedCharBaby"));
		HubPlay.Tap(KeyCode.DownArrow);
		HubPlay.Tap(KeyCode.DownArrow);
		Assert.Equal(0, PlayerPrefs.GetInt("NewUnlockedCharBaby"));
	}

	[Fact]
	public void UpgradeStationRaisesTheLevelForTenThirtySixty()
	{
		// 120 Malbytes pay for levels costing 10, 30 and 60, leaving 110, 80 and 20 in turn, the
		// values in the left array.
		HubPlay.Start(() => HubPlay.Save("UpgradeCurrency", 120));
		Assert.Contains("x 120", Harness.Screen());
		// Jumping carries the player over the character station at -14, so the one at -26 is the
		// station that takes them.
		HubPlay.JumpTo(-26f);
		Assert.Equal("Hub_Upgrade", MainNetwork.DoCustomizeWhat);
		Assert.Contains("'Chap' Level: 0", Harness.Screen());
		int[] left = { 110, 80, 20 };
		// Each pass buys one level: after level n the save holds left[n - 1] Malbytes and
		// ChapLevel_V2 equals n.
		for (int level = 1; level <= 3; level++)
		{
			HubPlay.Tap(KeyCode.Return);
			Assert.Equal(left[level - 1], ES3.Load<int>("UpgradeCurrency", MainNetwork._ES3Settings));
			Assert.Equal(level, ES3.Load<int>("ChapLevel_V2", MainNetwork._ES3Settings));
			Assert.Contains("Chap Upgraded to Level " + level + "!", Harness.Screen());
			Harness.Frames(245);
		}
		// Chap's damage is 1.5 + 0.15 a level.
		Assert.Equal(1.95f, (float)Play.Mine("Damage"), 3);
		Assert.Contains("x 20", Harness.Screen());
		Assert.Contains("Max level reached!", Harness.Screen());
		// At the maximum, Return keeps the 20 Malbytes and level 3.
		HubPlay.Tap(KeyCode.Return);
		Assert.Equal(20, ES3.Load<int>("UpgradeCurrency", MainNetwork._ES3Settings));
		Assert.Equal(3, ES3.Load<int>("ChapLevel_V2", MainNetwork._ES3Settings));
	}

	[Fact]
	public void UpgradeStationRefusesShortCurrencyAndNibble()
	{
		// 9 Malbytes are one short of the 10 the first level costs.
		HubPlay.Start(() => HubPlay.Save("UpgradeCurrency", 9));
		HubPlay.JumpTo(-26f);
		HubPlay.Tap(KeyCode.Return);
		Assert.Contains("You need more Malbytes!", Harness.Screen());
		Assert.Equal(9, ES3.Load<int>("UpgradeCurrency", MainNetwork._ES3Settings));
		// The overload with a default of 0 reads the level even when no key was ever saved.
		Assert.Equal(0, ES3.Load<int>("ChapLevel_V2", 0, MainNetwork._ES3Settings));

		HubPlay.Start(() => {
			HubPlay.Save("UpgradeCurrency", 100);
			PlayerPrefs.SetString("PlayerChar", "Nibble");
		});
		// Nibble can't jump the character station: it starts past it.
		MainNetwork.MyPlayerPhotonView.RPC("DoTeleportTo", PhotonTargets.All, new Vector3(-20f, 2f, 0f));
		Harness.Frames(60);
		HubPlay.WalkTo(KeyCode.LeftArrow, -26f);
		Assert.Contains("x 100", Harness.Screen());
		HubPlay.Tap(KeyCode.Return);
		Assert.Contains("Nibble Can't be Upgraded!", Harness.Screen());
		Assert.Equal(100, ES3.Load<int>("UpgradeCurrency", MainNetwork._ES3Settings));
		// The refusal must not create Nibble's level key at all.
		Assert.False(ES3.KeyExists("NibbleLevel_V2", MainNetwork._ES3Settings));
	}

	[Fact]
	public void ProgressBoardShowsTheSavedZoneStreakAndNewZoneOnce()
	{
		// Progress 2 and a recently unlocked zone 3 are written before the hub loads, and the room
		// property UnlockedMaxWorld must then be 3.
		HubPlay.Start(() => {
			HubPlay.Save("Progress", 2);
			PlayerPrefs.SetInt("RecentlyUnlockedZone", 3);
		});
		Assert.Equal(3, (int)Play.Room("UnlockedMaxWorld"));
		string screen = Harness.Screen();
		Assert.Contains("Zone 3 Unlocked!", screen);
		Assert.Contains("40%", screen);
		Assert.Contains("Zone 3/6", screen);
		// The zone notice is shown once, because the flag is back to 0 right after it appears.
		Assert.Equal(0, PlayerPrefs.GetInt("RecentlyUnlockedZone"));
		Hub_Dev board = UnityEngine.Object.FindObjectsOfType<Hub_Dev>().FirstOrDefault();
		Transform icons = board.IconPivot;
		// Of the first six children of IconPivot, only the one named Zone3 may be active.
		Assert.Equal(new[] { "Zone3" }, Enumerable.Range(0, 6).Select(i => icons.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.name));
		Assert.DoesNotContain("Win Streak", screen);
		// The Win Streak line is absent at start and appears one frame after LevelMaster.WinStreak
		// is set.
		LevelMaster.WinStreak = 4;
		Harness.Frames(1);
		Assert.Contains("Win Streak: 4", Harness.Screen());
	}

	[Fact]
	public void StationIconPulsesFasterWhileInUseAndIsOutlined()
	{
		HubPlay.Start(null);
		Hub_Icon character = GameObject.Find("Hub_Character").GetComponent<Hub_Character>().IconPivot.GetComponent<Hub_Icon>();
		Hub_Icon upgrade = GameObject.Find("Hub_Upgrade").GetComponent<Hub_Upgrade>().IconPivot.GetComponent<Hub_Icon>();
		// SpeedLerp starts at 0 and reaches 1 within 30 frames of the station taking the player,
		// while the other station's icon stays at 0.
		Assert.Equal(0f, character.SpeedLerp, 3);
		HubPlay.WalkTo(KeyCode.LeftArrow, -14f);
		Harness.Frames(30);
		Assert.Equal(1f, character.SpeedLerp, 2);
		Assert.Equal(0f, upgrade.SpeedLerp, 3);
		HubPlay.Tap(KeyCode.DownArrow);
		HubPlay.Tap(KeyCode.DownArrow);
		// After closing with two Downs and walking away, 60 frames bring SpeedLerp back under
		// 0.05.
		Harness.Hold(KeyCode.RightArrow, 20);
		Harness.Frames(60);
		Assert.True(character.SpeedLerp < 0.05f, "back to the slow pulse once closed");

		Renderer icon = GameObject.Find("Hub_Character").GetComponent<Hub_Character>().Icon_Renderer;
		// The icon's second material must use the 2DOutline shader.
		Assert.Equal("2DOutline", icon.materials[1].shader.name);
		Assert.NotNull(UnityEngine.Object.FindObjectsOfType<Hub_Difficulty>().FirstOrDefault());
	}
}

/// <summary>
/// Helpers that move player 0 through the hub with simulated keys.
/// </summary>
public static class HubPlay
{
	/// <summary>Boots, lets <paramref name="save"/> write the save file and PlayerPrefs, then Play into the hub.</summary>
	public static Player Start(Action save)
	{
		Harness.BootToScene();
		// With no callback the save stays as the boot left it.
		if (save != null)
			save();
		return Play.FromMenu();
	}

	public static void Save<T>(string key, T value)
	{
		// Writes with MainNetwork._ES3Settings, the settings the tests read back with ES3.Load.
		ES3.Save<T>(key, value, MainNetwork._ES3Settings);
	}

	/// <summary>Walks until a station takes the player or x is passed, then lets the keys go.</summary>
	public static void WalkTo(KeyCode dir, float x, bool jump = false)
	{
		Transform t = MainNetwork.MyPlayerScript.transform;
		// The loop ends when 300 frames pass, a station sets MainNetwork.DoCustomize, or the
		// player is within 0.5 of x. For example, heading to -14 from x 0 stops by x -13.5 at the
		// latest.
		for (int i = 0; i < 300 && MainNetwork.DoCustomize == null && Mathf.Abs(t.position.x - x) > 0.5f; i++)
		{
			EngineHost.SetKey(dir, true);
			// Space is held only while more than 4 units remain, so the last 4 are walked without
			// jumping.
			EngineHost.SetKey(KeyCode.Space, jump && Mathf.Abs(t.position.x - x) > 4f);
			Harness.Frames(1);
		}
		// Both keys are released on every exit, and five frames let the player settle.
		EngineHost.SetKey(dir, false);
		EngineHost.SetKey(KeyCode.Space, false);
		Harness.Frames(5);
	}

	/// <summary>Jumps left over the character station to the upgrade station.</summary>
	public static void JumpTo(float x)
	{
		WalkTo(KeyCode.LeftArrow, x, true);
	}

	public static void Tap(KeyCode key)
	{
		Harness.Press(key);
		// Three frames let the station handle the press before the caller checks the screen.
		Harness.Frames(3);
	}
}
