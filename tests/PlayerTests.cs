/*
 * Checks player 0's movement, lava, death, teleports, character setup, looks and network copies,
 * and holds P4, the helper set the item tests use as well. P4 walks from the hub through the
 * portal into the run, teleports with the DoTeleportTo RPC and then waits 45 frames, writes the
 * player's values as room properties named by its view ID plus the value name, and measures motion
 * one frame at a time. The positions checked are room coordinates, such as the left wall at x =
 * −49 and the floor right of x = −30 beside the Room_Lava pit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PlayerTests
{
	[Fact]
	public void RunReachesMoveSpeedADiveStompsAndAWallStops()
	{
		Player p = P4.Run("Room_ItemMachine");
		EngineHost.SetKey(KeyCode.RightArrow, true);
		Harness.Frames(30);
		float x = p.transform.position.x;
		Harness.Frames(1);
		EngineHost.SetKey(KeyCode.RightArrow, false);
		// Thirty frames reach full speed; one frame's move times 60 frames per second must equal
		// MoveSpeed to one decimal.
		Assert.Equal(p._PlayerStats.MoveSpeed, (p.transform.position.x - x) * 60f, 1);

		P4.To(p, p.transform.position + Vector3.up * 9f);
		// The enemy stands on the floor straight below the player, now 9 units up, so the dive
		// lands on it.
		EnemyVars enemy = P4.Enemy(new Vector3(p.transform.position.x, 1f, p.transform.position.z));
		EngineHost.SetKey(KeyCode.DownArrow, true);
		float y = 99f;
		// y starts at 99 so the first pass runs; the loop stops at the first frame in which the
		// player rises, which is the bounce, or after 60 frames.
		for (int i = 0; i < 60 && p.transform.position.y <= y; i++)
		{
			y = p.transform.position.y;
			P4.Frames(1);
		}
		EngineHost.SetKey(KeyCode.DownArrow, false);
		Assert.True(p.transform.position.y > y && y > 2f, "the dive bounces off the enemy");
		// The stomp is expected to take exactly the player's Damage from the 100 HP that P4.Enemy
		// gives.
		Assert.Equal(100f - p._PlayerStats.Damage, enemy.HP, 3);

		// Two hundred frames to the left end against the wall at x = −49.
		Harness.Hold(KeyCode.LeftArrow, 200);
		Assert.Equal(-49f, p.transform.position.x, 1);
	}

	[Fact]
	public void JumpsHoldForHeightAndExtraJumpAddsOneInTheAir()
	{
		Player p = P4.Run("Room_ItemMachine");
		float ground = p.transform.position.y;
		// A tap released at once is measured against the key held to the apex; P4.Apex also waits
		// 120 frames, so the player is on the ground again before the next jump.
		Harness.Press(KeyCode.Space);
		float tap = P4.Apex(p) - ground;
		EngineHost.SetKey(KeyCode.Space, true);
		float hold = P4.Apex(p) - ground;
		EngineHost.SetKey(KeyCode.Space, false);
		Assert.True(hold > tap + 3f, "holding the key jumps higher");
		// P4.Jump counts only a rise of more than 0.5 units, and with no landing between the calls
		// every jump after the first starts in the air.
		Assert.True(P4.Jump(p, 20) && P4.Jump(p, 20) && !P4.Jump(p, 20), "a jump and one air jump");

		P4.Items("ExtraJump");
		// A hundred and twenty frames land the player before the three jumps that ExtraJump
		// allows.
		Harness.Frames(120);
		Assert.True(P4.Jump(p, 20) && P4.Jump(p, 20) && P4.Jump(p, 20) && !P4.Jump(p, 20));
	}

	[Fact]
	public void FallsAreCappedWallsSlowThemAndWallJumpsPushAway()
	{
		Player p = P4.Run("Room_ItemMachine");
		// From 40 units up, 45 frames of falling reach the cap of 35 units a second, so one frame
		// moves 35/60 down.
		P4.To(p, -30f, 40f);
		Harness.Frames(45);
		Assert.Equal(-35f / 60f, P4.Step(p).y, 3);

		// x = −48.5 is just inside the left wall; pressing into it slows the slide to 8 units a
		// second.
		P4.To(p, -48.5f, 30f);
		EngineHost.SetKey(KeyCode.LeftArrow, true);
		Harness.Frames(30);
		Assert.Equal(-8f / 60f, P4.Step(p).y, 3);
		EngineHost.SetKey(KeyCode.LeftArrow, false);
		// Jumping off the wall with no arrow held must push the player right and up within 5
		// frames.
		EngineHost.SetKey(KeyCode.Space, true);
		Harness.Frames(5);
		Vector3 v = P4.Step(p);
		EngineHost.SetKey(KeyCode.Space, false);
		Assert.True(v.x > 0.3f && v.y > 0f, "pushed up and away from the wall");
	}

	[Fact]
	public void LavaInARunRoomCostsAHeartWithPaintAndHearts()
	{
		Player p = P4.Run("Room_Lava");
		P4.To(p, -40f, 20f);
		// Waits up to 200 frames for the first lost heart; one hit is expected, together with 6
		// splash decals and the hearts effect.
		for (int i = 0; i < 200 && P4.Health == 6; i++)
			Harness.Frames(1);
		Assert.Equal(5, P4.Health);
		Assert.Equal(6, P4.All<SplashDecal>().Length);
		Assert.True(p.HeartsEffect.activeSelf);
	}

	[Fact]
	public void APlayerWalkingOutOfTheLavaPitEndsOnTheFloorNeverBelowIt()
	{
		Player p = P4.Run("Room_Lava");
		P4.Set("Health", 12);
		// High enough that the teleport's lava grace is over before the player reaches the pit.
		P4.To(p, -32f, 60f);
		// First the fall below y = 0, into the pit, in up to 300 frames.
		for (int i = 0; i < 300 && p.transform.position.y > 0f; i++)
			Harness.Frames(1);
		EngineHost.SetKey(KeyCode.RightArrow, true);
		// On the walk out of the pit, the player must not be under the floor in any frame once
		// right of x = −30.
		for (int i = 0; i < 300 && p.transform.position.x < -20f; i++)
		{
			Harness.Frames(1);
			Assert.False(p.transform.position.x > -30f && p.transform.position.y < 0f, "under the floor at " + p.transform.position);
		}
		EngineHost.SetKey(KeyCode.RightArrow, false);
		Harness.Frames(60);
		// Once settled, the player stands at y = 1, the floor height the Room_Lava teleports use.
		Assert.InRange(p.transform.position.x, -20f, -10f);
		Assert.Equal(1f, p.transform.position.y, 1);
	}

	[Fact]
	public void LavaBootsCountDownThreeFreeBouncesBeforeLavaHurts()
	{
		Player p = P4.Run("Room_Lava");
		P4.Items("LavaBoots");
		P4.To(p, -40f, 20f);
		// A ChatMsg lives for several frames, so the set lets each message count once; only
		// one-character texts, the countdown digits, are kept.
		HashSet<ChatMsg> seen = new HashSet<ChatMsg>();
		string said = "";
		for (int i = 0; i < 900 && P4.Health == 6; i++)
		{
			Harness.Frames(1);
			foreach (ChatMsg m in P4.All<ChatMsg>())
				if (seen.Add(m) && m.GetComponent<TextMesh>().text.Length == 1)
					said += m.GetComponent<TextMesh>().text;
		}
		// EndsWith allows other one-character messages before the countdown; after 3, 2, 1 the
		// next lava touch costs a heart.
		Assert.EndsWith("321", said);
		Assert.Equal(5, P4.Health);
	}

	[Fact]
	public void InTheHubEnemiesSplashAndBombsFlyButNeitherCosts()
	{
		Player p = Play.StartInHub();
		// A hundred and twenty frames let the hub settle before an enemy is put on the player.
		Harness.Frames(120);
		P4.Enemy(p.transform.position);
		Harness.Frames(5);
		// In the hub the contact leaves splash paint but keeps Health at 6.
		Assert.Equal(6, P4.Health);
		Assert.NotEmpty(P4.All<SplashDecal>());
		Harness.Press(KeyCode.E);
		Harness.Frames(1);
		Harness.Press(KeyCode.E);
		// Two bombs thrown one frame apart both appear and Bombs stays 1, whereas in a run room
		// one throw takes it to 0.
		Assert.Equal(2, P4.All<Bomb>().Length);
		Assert.Equal(1, (int)Play.Mine("Bombs"));
	}

	[Fact]
	public void SinkingInLavaReturnsToTheLastStablePosition()
	{
		Player p = P4.Run("Room_Lava");
		// y = 1 is the floor; walking right from x = 30 is expected to reach the lava within 120
		// frames.
		P4.To(p, 30f, 1f);
		EngineHost.SetKey(KeyCode.RightArrow, true);
		for (int i = 0; i < 120 && !p.IsInLava; i++)
			Harness.Frames(1);
		EngineHost.SetKey(KeyCode.RightArrow, false);
		Assert.True(p.IsInLava);
		// LastStablePos is read as the player sinks; 120 frames later the player must be back
		// exactly there, one heart down.
		Vector3 stable = p.LastStablePos;
		Harness.Frames(120);
		Assert.False(p.IsInLava);
		Assert.Equal(stable, p.transform.position);
		Assert.Equal(5, P4.Health);
	}

	[Fact]
	public void DeathInLavaLeavesAGhostAndRevivalBringsThePlayerBack()
	{
		Player p = P4.Run("Room_Lava");
		// An enemy stands on the floor at x = 30; with Health 1 the walk left ends in death within
		// 200 frames.
		P4.Enemy(new Vector3(30f, 1f, p.transform.position.z));
		P4.Set("Health", 1);
		EngineHost.SetKey(KeyCode.LeftArrow, true);
		for (int i = 0; i < 200 && !p.isDead; i++)
			Harness.Frames(1);
		EngineHost.SetKey(KeyCode.LeftArrow, false);
		Harness.Frames(1);
		Assert.Single(P4.All<PlayerDeathEffect>());
		// The dead player is moved to y = −10000 while its ghost stays in play.
		Assert.NotNull(p.GhostPlayer);
		Assert.Equal(-10000f, p.transform.position.y);
		// Raising Health above 0 revives the player within 5 frames at its last stable position,
		// on the floor right of the pit.
		P4.Set("Health", 2);
		Harness.Frames(5);
		Assert.False(p.isDead);
		Assert.Equal(p.LastStablePos, p.transform.position);
		Assert.True(p.LastStablePos.x > -30f, "on the floor beside the pit");
		// Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
		// see.
		Assert.True(p.GhostPlayer == null);
	}

	[Fact]
	public void TeleportEntersTheRoomAndTheHubResetsStats()
	{
		Player p = Play.StartInHub();
		P4.Set("Coins", 9);
		// Teleporting in place in the hub resets the stats, so the 9 coins are expected back at 0.
		P4.To(p, p.transform.position);
		Assert.Equal(0, (int)Play.Mine("Coins"));

		// null walks into the run without a teleport, so the item list is set before the first
		// room teleport.
		P4.Into(null);
		P4.Items("TutorialDash", "DamageUp");
		LevelSettings room = P4.Room("Room_ItemMachine");
		P4.To(p, room.StartPoint.position);
		// x comes from the room's start point and z from its Zpos, compared as an int.
		Assert.Equal((room.StartPoint.position.x, room.Zpos), (p.transform.position.x, (int)p.transform.position.z));
		Assert.Same(room, p.Current_LevelSettings);
		Assert.Equal(room.Level_Pos, (Vector2)Play.Mine("CurrentLevel"));
		Assert.Contains(room.Level_Pos, IngameGui.LevelArray_Visited_Hash);
		// TutorialDash is expected to be dropped on entering the room, leaving DamageUp alone.
		Assert.Equal(new[] { (short)ItemList.ItemNameToID("DamageUp") }, (short[])Play.Mine("ItemList"));
	}

	[Fact]
	public void CharacterModelAndBaseStatsFollowTheCharacterAndLevel()
	{
		Player p = Play.StartInHub();
		float chapSpeed = (float)Play.Mine("MoveSpeed");
		p._PhotonView.RPC("DoSetChar", PhotonTargets.All, "Croc", 0);
		// The checks follow a teleport, after which the new model is shown and MoveSpeed differs
		// from Chap's.
		P4.To(p, p.transform.position);
		Assert.True(p._Animation_Pivot.Find("Croc").gameObject.activeSelf);
		Assert.False(p._Animation_Pivot.Find("Chap").gameObject.activeSelf);
		Assert.Equal(2.8f, p.PlayerNameY);
		Assert.Equal("Croc", PlayerPrefs.GetString("PlayerChar"));
		Assert.NotEqual(chapSpeed, (float)Play.Mine("MoveSpeed"));
		float level0 = (float)Play.Mine("Damage");
		// A CrocLevel_V2 of 2 in the save raises Damage by 0.5 once the next teleport rebuilds the
		// stats.
		ES3.Save<int>("CrocLevel_V2", 2, MainNetwork._ES3Settings);
		P4.To(p, p.transform.position);
		Assert.Equal(level0 + 0.5f, (float)Play.Mine("Damage"), 3);

		// With NibbleAlive at 1, switching to Nibble is expected to build a random body of at
		// least two parts, set NibbleRnd and leave one item ID in ItemList, though none was added
		// in this test.
		PlayerPrefs.SetInt("NibbleAlive", 1);
		p._PhotonView.RPC("DoSetChar", PhotonTargets.All, "Nibble", 0);
		P4.To(p, p.transform.position);
		Assert.True(p._Animation_Pivot.Find("Nibble/BodypartsFolder").childCount >= 2, "a random body");
		Assert.NotNull(Play.Mine("NibbleRnd"));
		Assert.Single((short[])Play.Mine("ItemList"));
	}

	[Fact]
	public void ContinuedRunRestoresItsSavedValues()
	{
		Harness.BootToScene();
		// A local helper so every key goes into the save with the game's ES3 settings.
		void Save<T>(string key, T value) => ES3.Save<T>(key, value, MainNetwork._ES3Settings);
		// Continue2 at 1 goes with the other Continue_ keys; SaveTests expects it back at 0 after
		// a death.
		Save("Continue2", 1);
		Save("Continue_LevelIndex", 1);
		Save("Continue_Health", 3);
		Save("Continue_HealthMax", 8);
		Save("Continue_Coins", 12);
		Save("Continue_Bombs", 4);
		Save("Continue_ItemList", new[] { (short)ItemList.ItemNameToID("DamageUp") });
		// The menu reads the save as it opens.
		GameObject menu = Object.FindObjectsOfType<MainMenu>().FirstOrDefault().gameObject;
		menu.SetActive(false);
		menu.SetActive(true);
		// Down then Return picks the continue entry of the menu.
		Harness.Press(KeyCode.DownArrow);
		Harness.Press(KeyCode.Return);
		Harness.Frames(120);
		// Each saved value comes back as player 0's room value, and the one DamageUp gives Damage
		// 2.
		Assert.Equal(new object[] { 3, 8, 12, 4 }, new[] { "Health", "HealthMax", "Coins", "Bombs" }.Select(Play.Mine));
		Assert.Equal(2f, MainNetwork.MyPlayerScript._PlayerStats.Damage);
		// The continue values are not left behind as room properties once the run is restored.
		Assert.False(PhotonNetwork.room.CustomProperties.ContainsKey("Continue_Health"));
	}

	[Fact]
	public void ColorAndSkinTintTheModelAndAreSaved()
	{
		Player p = Play.StartInHub();
		p._PhotonView.RPC("DoSetColor", PhotonTargets.All, 0.5f);
		// Hue 0.5 at full saturation and value, blended 35% toward white, is the expected player
		// colour.
		Color c = Color.Lerp(Color.HSVToRGB(0.5f, 1f, 1f), Color.white, 0.35f);
		// Taking 0.89 off an alpha of 1 leaves the name text at alpha 0.11.
		Assert.Equal(c - new Color(0f, 0f, 0f, 0.89f), p.PlayerName.color);
		Assert.Equal(c.r, p.PlayerTrail.material.color.r, 3);
		Assert.Equal((c, 0.5f), (p.DiveParticles.startColor, PlayerPrefs.GetFloat("PlayerColor")));

		p._PhotonView.RPC("DoSetSkin", PhotonTargets.All, "Dots", 0.3f, 0.7f);
		Material m = p._Animation_Renderer.materials[0];
		// The skin hue is used unblended; the 0.7 passed after it is not checked here.
		Assert.Equal(Color.HSVToRGB(0.3f, 1f, 1f), m.GetColor("_SkinColor"));
		Assert.Equal("Dots", PlayerPrefs.GetString("PlayerSkin"));
		// An unknown skin name falls back to a material without _SkinColor, yet the name itself is
		// still saved.
		p._PhotonView.RPC("DoSetSkin", PhotonTargets.All, "Nothing", 0f, 0f);
		Assert.False(p._Animation_Renderer.materials[0].HasProperty("_SkinColor"), "falls back to Default");
		Assert.Equal("Nothing", PlayerPrefs.GetString("PlayerSkin"));
	}

	[Fact]
	public void AnimSettingsMirrorClipsAndTheButtonGuideShowsTheKey()
	{
		Player p = P4.Run("Room_ItemMachine");
		// Clip speeds and the mirrored right-hand clips are expected to be set up as soon as the
		// player spawns.
		Assert.Equal(0.8f, p._Animation["idle"].speed);
		Assert.Equal(1.2f, p._Animation["jumpUp"].speed);
		Assert.NotNull(p._Animation["runRight"]);
		Assert.NotNull(p._Animation["wallRight"]);
		Material[] mats = p._Animation_Renderer.sharedMaterials;
		// Five shared materials, the fourth of which carries a black outline colour.
		Assert.Equal(5, mats.Length);
		Assert.Equal(Color.black, mats[3].GetColor("_ASEOutlineColor"));

		// At x = −3 the button guide shows; at x = −30 it is hidden.
		P4.To(p, -3f, 1f);
		Harness.Frames(1);
		Assert.True(p._PlayerItems.PlayerButtonGuide_GameObject.activeSelf);
		Assert.Contains("(Return)", Harness.Screen());
		// One gamepad button press switches the prompt from the key name to the pad label.
		Harness.Press(KeyCode.Joystick1Button4);
		Assert.Contains("(<size=150>[X]</size>)", Harness.Screen());
		P4.To(p, -30f, 1f);
		Assert.False(p._PlayerItems.PlayerButtonGuide_GameObject.activeSelf);
	}

	[Fact]
	public void APlayerWhoLeavesLosesItsCopy()
	{
		P4.Run("Room_ItemMachine");
		Player copy = PhotonNetwork.Instantiate("Player", Vector3.zero, Quaternion.identity, 0, new object[] { 0.2f, "P2", 1 }).GetComponent<Player>();
		copy.OwnerID = 99;
		// After the disconnect message and one frame, the copy is expected destroyed and
		// PlayersComponents back to a single entry.
		copy.SendMessage("OnPhotonPlayerDisconnected", PhotonNetwork.player);
		Harness.Frames(1);
		Assert.True(copy == null);
		Assert.Single(MainNetwork.PlayersComponents);
	}
}

/// <summary>Gets player 0 into a run room, sets its room values and reads its motion.</summary>
static class P4
{
	/// <summary>Walks from the hub into the run, then teleports to the named room's start.</summary>
	public static Player Run(string room)
	{
		Play.StartInHub();
		return Into(room);
	}

	/// <summary>From the hub, walks through the portal into the run.</summary>
	public static Player Into(string room)
	{
		Player p = MainNetwork.MyPlayerScript;
		// A hundred and fifty frames of walking right carry player 0 from the hub into the portal;
		// up to 300 more wait for LevelIndex 1, then 45 for the arrival.
		Harness.Hold(KeyCode.RightArrow, 150);
		for (int i = 0; i < 300 && LevelMaster.LevelIndex != 1; i++)
			Harness.Frames(1);
		Harness.Frames(45);
		// With a null room the player stays wherever the portal put it.
		if (room != null)
			To(p, Room(room).StartPoint.position);
		return p;
	}

	public static LevelSettings Room(string name)
	{
		// The hashtable's values are plain objects, hence the Cast; First throws when no room of
		// that name exists, which fails the test at once.
		return LevelMaster._LevelSettings_Hash.Values.Cast<LevelSettings>().First(l => l.name == name);
	}

	/// <summary>Teleports and waits out the portal pop-in.</summary>
	public static void To(Player p, Vector3 pos)
	{
		// Sent to all clients, so the local copy moves in the same call.
		p._PhotonView.RPC("DoTeleportTo", PhotonTargets.All, pos);
		Harness.Frames(45);
	}

	/// <summary>Teleports within the player's room.</summary>
	public static void To(Player p, float x, float y)
	{
		To(p, new Vector3(x, y, p.transform.position.z));
	}

	public static T[] All<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>();
	}

	public static int Health { get { return (int)Play.Mine("Health"); } }

	public static void Set(string key, object value)
	{
		// One player's values are room properties named by its view ID plus the key, so for view
		// ID 1001 Health is stored as "1001Health".
		PhotonNetwork.room.SetCustomProperties(new Hashtable { { MainNetwork.MyPlayerPhotonView.viewID + key, value } });
	}

	public static void Items(params string[] icons)
	{
		// The list is replaced rather than added to; each name becomes the short ID that ItemList
		// is stored as.
		Set("ItemList", icons.Select(i => (short)ItemList.ItemNameToID(i)).ToArray());
	}

	public static EnemyVars Enemy(Vector3 pos)
	{
		// A scene-owned jumpy enemy; HP is set to 100 so that damage checks subtract from a known
		// start.
		EnemyVars e = PhotonNetwork.InstantiateSceneObject("jumpy", pos, Quaternion.identity, 0, null).GetComponent<EnemyVars>();
		e.HP = 100f;
		return e;
	}

	/// <summary>Frames without the player's shots, so that only the tested damage counts.</summary>
	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Harness.Frames(1);
			// DestroyImmediate removes the shots in the same frame, before they can hit anything
			// in the next.
			foreach (Missile m in All<Missile>())
				Object.DestroyImmediate(m.gameObject);
		}
	}

	/// <summary>The move of the next frame.</summary>
	public static Vector3 Step(Player p)
	{
		Vector3 a = p.transform.position;
		Harness.Frames(1);
		return p.transform.position - a;
	}

	/// <summary>Highest point of the jump under way.</summary>
	public static float Apex(Player p)
	{
		float top = p.transform.position.y;
		// Stops at the first downward step or after 120 frames; top then holds the height after
		// the last step that did not go down.
		for (int i = 0; i < 120 && Step(p).y >= 0f; i++)
			top = p.transform.position.y;
		// The extra 120 frames let the player land before anything else is measured.
		Harness.Frames(120);
		return top;
	}

	/// <summary>Holds jump for some frames: did the player go up?</summary>
	public static bool Jump(Player p, int frames)
	{
		// One frame between calls separates this press from the previous one.
		Harness.Frames(1);
		float y = p.transform.position.y;
		Harness.Hold(KeyCode.Space, frames);
		return p.transform.position.y > y + 0.5f;
	}
}
