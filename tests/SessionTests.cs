/*
 * Checks MainNetwork's session work: settings from PlayerPrefs, the ES3 save defaults, volume in
 * decibels, the pause menu and the fullscreen toggle, local co-op, chat messages, coin dropping,
 * run statistics, room activation and the RPC services that spawn objects. Most tests send
 * MainNetwork's RPCs to PhotonTargets.All and check the local result straight after. Ss finds a
 * local player by its index and restarts the program on the same data folder, so saved keys can be
 * read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>MainNetwork's session jobs: settings and save, menu and screen, co-op, messages and RPC services, coins, statistics, room bookkeeping.</summary>
public class SessionTests
{
	[Fact]
	public void SettingsReachTheirTargetsAndTheSaveKeepsItsKeys()
	{
		Harness.Boot();
		// The settings are written before the scene reads them; 30 frames later each has reached
		// its target.
		PlayerPrefs.SetFloat("CameraZoom5", 20f);
		PlayerPrefs.SetFloat("GuiScale", 1.5f);
		PlayerPrefs.SetInt("MaxFps2", 60);
		PlayerPrefs.SetInt("ShowFps", 1);
		PlayerPrefs.SetInt("ExtraPlayerOutline", 1);
		PlayerPrefs.SetInt("Antialiasing", 0);
		PlayerPrefs.SetFloat("GlobalVolume_v4", 0.25f);
		Harness.Frames(30);
		Assert.Equal(20f, Cam.minOrthographicSize);
		Assert.Equal(1.5f, IngameGui.GuiScale);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.True(IngameGui.ShowFps && MainNetwork.ExtraPlayerOutline);
		Assert.Contains("FPS: 60", Harness.Screen());
		Assert.False(GameObject.Find("MainCamera").GetComponent<Camera>().allowMSAA);
		float db;
		MainNetwork._AudioMixer.GetFloat("Master", out db);
		// Volume 0.25 becomes (1 − √0.25) × −80 = −40 dB on the mixer, and GetVolume turns that
		// back into 0.25.
		Assert.Equal(-40f, db);
		Assert.Equal(0.25f, MainNetwork.GetVolume("Master"));
		Assert.Equal(1f, MainNetwork.GetVolume("Music"));

		// A fresh save is expected to hold these defaults.
		Assert.Equal(new List<string> { "Default" }, ES3.Load<List<string>>("UnlockedSkins", MainNetwork._ES3Settings));
		Assert.Equal(0, ES3.Load<int>("UnlockedMaxDifficulty", MainNetwork._ES3Settings));
		Assert.False(ES3.Load<bool>("WinStreak_CurrentlyInGame", MainNetwork._ES3Settings));
		ES3.Save<int>("Progress", 3, MainNetwork._ES3Settings);
		ES3.Save<List<string>>("UnlockedChars_V2", new List<string> { "Chap", "Bob" }, MainNetwork._ES3Settings);
		// Progress and the unlocked characters outlast the restart, as does the camera zoom kept
		// in PlayerPrefs.
		Ss.Restart();
		Assert.Equal(3, ES3.Load<int>("Progress", MainNetwork._ES3Settings));
		Assert.Equal(new List<string> { "Chap", "Bob" }, ES3.Load<List<string>>("UnlockedChars_V2", MainNetwork._ES3Settings));
		Assert.Equal(20f, Cam.minOrthographicSize);
	}

	[Fact]
	public void VolumeGoesToDecibelsAndBack()
	{
		Harness.BootToScene();
		float db;
		foreach (float v in new[] { 0f, 0.09f, 0.5f, 1f })
		{
			MainNetwork.SetVolume("Sound", v);
			MainNetwork._AudioMixer.GetFloat("Sound", out db);
			// For v = 0.09, √v = 0.3 and (1 − 0.3) × −80 = −56 dB; v = 0 gives −80 dB and v = 1
			// gives 0 dB, and each must come back as the same v.
			Assert.Equal((1f - Mathf.Sqrt(v)) * -80f, db, 3);
			Assert.Equal(v, MainNetwork.GetVolume("Sound"));
		}
	}

	[Fact]
	public void EscapeOpensThePausingMenuWithTheCursorAndAltEnterSwitchesTheScreen()
	{
		Player player = Play.StartInHub();
		GameObject cursor = MainNetwork._MouseCursor;
		Assert.False(cursor.activeSelf);
		Harness.Press(KeyCode.Escape);
		Harness.Frames(1);
		Assert.True(MainMenu.Open && MainNetwork.GamePaused && cursor.activeSelf);
		float x = player.transform.position.x;
		Harness.Hold(KeyCode.RightArrow, 20);
		// While paused, holding right for 20 frames must not move the player.
		Assert.Equal(x, player.transform.position.x);
		Harness.Press(KeyCode.Escape);
		Harness.Frames(1);
		Assert.False(MainMenu.Open || MainNetwork.GamePaused || cursor.activeSelf);
		Harness.Frames(10);
		// Ten frames after closing, the pad's menu button opens the menu without the cursor; a
		// keyboard arrow then brings the cursor back.
		Harness.Press(KeyCode.Joystick1Button7);
		Harness.Frames(1);
		Assert.True(MainMenu.Open && !cursor.activeSelf, "the gamepad's menu button opens it, no cursor");
		Harness.Press(KeyCode.LeftArrow);
		Harness.Frames(10);
		Assert.True(cursor.activeSelf);
		Harness.Press(KeyCode.Escape);

		// The previous Escape closed the menu; with PlayerIsPorting set, a later Escape must leave
		// it shut.
		Portal.PlayerIsPorting = true;
		Harness.Frames(10);
		Harness.Press(KeyCode.Escape);
		Assert.False(MainMenu.Open);

		// Left Alt with Return toggles between 960×540 windowed and 1920×1080 fullscreen; the
		// frame between the presses separates the two toggles.
		EngineHost.SetKey(KeyCode.LeftAlt, true);
		Harness.Press(KeyCode.Return);
		Assert.Equal(new object[] { 960, 540, false }, new object[] { Screen.width, Screen.height, Screen.fullScreen });
		Harness.Frames(1);
		Harness.Press(KeyCode.Return);
		Assert.Equal(new object[] { 1920, 1080, true }, new object[] { Screen.width, Screen.height, Screen.fullScreen });
	}

	[Fact]
	public void APlayerSwitchedOnInTheMenuJoinsBesidePlayerOneAndLeavesWhenSwitchedOff()
	{
		Harness.BootToScene();
		PlayerPrefs.SetFloat("PlayerColor", 0.9f);
		Play.FromMenu();
		Player p1 = MainNetwork.MyPlayerScript;
		// Escape, Down and Return switch player 2 on from the menu, and 30 frames let it spawn.
		Harness.Press(KeyCode.Escape);
		Harness.Press(KeyCode.DownArrow);
		Harness.Press(KeyCode.Return);
		Harness.Frames(30);
		Player p2 = Ss.Local(1);
		Assert.Equal("P2", p2.name);
		// With player one's PlayerColor at 0.9, player 2 is expected at an _HSV_Value of 0.15.
		Assert.Equal(0.15f, p2._HSV_Value, 4);
		// Player 2 spawns within 3 units of player one and at the same depth.
		Assert.InRange(p2.transform.position.x - p1.transform.position.x, -3f, 3f);
		Assert.Equal(p1.transform.position.z, p2.transform.position.z);
		Assert.Equal(2, MainNetwork.PlayersComponents.Length);

		// The menu is still on the same entry, so Return switches player 2 off; the == null check
		// uses Unity's test for a destroyed object.
		Harness.Press(KeyCode.Return);
		Harness.Frames(2);
		Assert.True(p2 == null);
		Assert.Single(MainNetwork.PlayersComponents);
	}

	[Fact]
	public void MessagesShowAtThePlayerInItsColourAndTheFullChatFades()
	{
		Player player = Play.StartInHub();
		int vid = MainNetwork.MyPlayerPhotonView.viewID;
		// The last flag decides the full chat line: "hello" sent with true shows as "P1: hello",
		// while "red one" sent with false never reaches FullChat.
		MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, vid, "hello", 1f, true);
		MainNetwork._PhotonView.RPC("SendMsgColor", PhotonTargets.All, vid, "red one", Color.red, 0f, false);
		MainNetwork._PhotonView.RPC("SendMsgAtPos", PhotonTargets.All, new Vector3(5f, 9f, 0f), vid, "over there");
		TextMesh[] msgs = Object.FindObjectsOfType<ChatMsg>().Select(m => m.GetComponent<TextMesh>()).ToArray();
		TextMesh hello = msgs.Single(m => m.text == "hello"), red = msgs.Single(m => m.text == "red one"), there = msgs.Single(m => m.text == "over there");
		// Without a colour, a message takes the sender's _Color and stands at the sender;
		// SendMsgAtPos keeps the sender's colour at the given point.
		Assert.Equal(player._Color, hello.color);
		Assert.Equal(1f, hello.GetComponent<ChatMsg>().PushUp);
		Assert.Equal(player.transform.position, hello.transform.position);
		Assert.Equal(Color.red, red.color);
		Assert.Equal(new Vector3(5f, 9f, 0f), there.transform.position);
		Assert.Equal(player._Color, there.color);
		Harness.Frames(1);
		Assert.Contains("hello", Harness.Screen());
		Assert.Contains("P1: hello", Harness.Screen());
		Assert.DoesNotContain("P1: red one", IngameGui.FullChat);
		// Eight seconds of frames are enough for the full chat line to fade.
		Harness.Frames(8 * 60);
		Assert.DoesNotContain("P1: hello", Harness.Screen());
	}

	[Fact]
	public void TheDropKeyPutsCoinsDownOntoOneStackUntilThereAreNone()
	{
		Play.StartInHub();
		string coins = MainNetwork.MyPlayerPhotonView.viewID + "Coins";
		PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { coins, 2 } });
		// The first C drops one of the 2 coins onto a new stack marked with the dropper's view ID.
		Harness.Press(KeyCode.C);
		Harness.Frames(2);
		MultCoins stack = Object.FindObjectsOfType<MultCoins>().Single();
		Assert.Equal(MainNetwork.MyPlayerPhotonView.viewID, stack.DroppedByPlayerID);
		Assert.Equal(1, stack.CoinCount);
		Assert.Equal(1, (int)Play.Room(coins));
		// A second drop joins the same stack instead of making another, leaving 0 coins.
		Harness.Press(KeyCode.C);
		Harness.Frames(2);
		Assert.Same(stack, Object.FindObjectsOfType<MultCoins>().Single());
		Assert.Equal(2, stack.CoinCount);
		Assert.Equal(0, (int)Play.Room(coins));
		// With no coins left, the key only shows a message.
		Harness.Press(KeyCode.C);
		Harness.Frames(2);
		Assert.Contains("no coins!", Harness.Screen());
	}

	[Fact]
	public void NoCoinIsDroppedWhileMoving()
	{
		Play.StartInHub();
		string coins = MainNetwork.MyPlayerPhotonView.viewID + "Coins";
		PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { coins, 2 } });
		// Holding right while pressing C must leave both the scene and the coin count unchanged.
		EngineHost.SetKey(KeyCode.RightArrow, true);
		Harness.Press(KeyCode.C);
		Harness.Frames(2);
		Assert.Empty(Object.FindObjectsOfType<MultCoins>());
		Assert.Equal(2, (int)Play.Room(coins));
	}

	[Fact]
	public void RunStatisticsCountResetAndASuddenDisconnectIsReadBack()
	{
		Play.StartInHub();
		MainNetwork.ResetGameOverStats();
		// The default of −1 tells an unset key apart from a reset to 0.
		Assert.Equal(0, PlayerPrefs.GetInt("Jumps", -1));
		// The month's int is joined without a format, so the expected stamp has it unpadded.
		Assert.StartsWith(DateTime.Now.Year + "," + DateTime.Now.Month + ",", PlayerPrefs.GetString("StartTime"));
		Harness.Press(KeyCode.Space);
		Harness.Frames(60);
		Harness.Press(KeyCode.Space);
		Harness.Frames(60);
		Assert.Equal(2, PlayerPrefs.GetInt("Jumps"));

		// A plain quit with the room count as it stands leaves SuddenRoomDisconnect empty.
		EngineHost.Quit();
		Assert.Equal("", PlayerPrefs.GetString("SuddenRoomDisconnect"));
		// A room of two players (another machine) left at once by quitting.
		MainNetwork.SuddenRoomDisconnect_PlayerCount = 2;
		DateTime before = DateTime.Now;
		// The quit time is stored and read back after the restart, expected between one second
		// before the quit and the end of the restart.
		EngineHost.Quit();
		Ss.Restart();
		Assert.InRange(MainNetwork.SuddenRoomDisconnect, before.AddSeconds(-1), DateTime.Now);
	}

	[Fact]
	public void JoiningCountsTheLocalPlayersAndOnlyThePlayersRoomStaysActive()
	{
		Harness.BootToScene();
		// These menu presses switch on a second local player before Play.FromMenu starts the game.
		Harness.Press(KeyCode.DownArrow);
		Harness.Press(KeyCode.Return);
		Harness.Press(KeyCode.UpArrow);
		Play.FromMenu();
		// Both the per-machine count, keyed by the Photon player's ID, and the room's PlayerCount
		// are expected at 2.
		Assert.Equal(2, (int)Play.Room(PhotonNetwork.player.ID + "LocalPlayerCount"));
		Assert.Equal(2, (int)Play.Room("PlayerCount"));
		Assert.Equal("Off", PlayerPrefs.GetString("ConnectedRoom"));
		Assert.NotNull(Ss.Local(1));

		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		// Teleports player 0 to the start of the room stored under key 200 in the level table.
		MainNetwork.MyPlayerPhotonView.RPC("DoTeleportTo", PhotonTargets.All, ((LevelSettings)LevelMaster._LevelSettings_Hash[200]).StartPoint.position);
		Harness.Frames(2);
		// After that teleport only the rooms at Zpos 200 stay active; every other room is switched
		// off.
		foreach (LevelSettings room in LevelMaster._LevelSettings_Hash.Values)
			Assert.Equal(room.Zpos == 200, room.gameObject.activeSelf);
	}

	[Fact]
	public void RpcServicesMakeTheirObjectsWithTheValuesGiven()
	{
		Player player = Play.StartInHub();
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(5);
		LevelSettings lava = Lv.Enter("Room_Lava");
		Harness.Frames(5);
		PhotonView mn = MainNetwork._PhotonView;
		int vid = MainNetwork.MyPlayerPhotonView.viewID;
		Vector3 at = player.transform.position;
		// Each service is checked right after its RPC, with no frame between, because a
		// PhotonTargets.All RPC runs its method on the local client at once.
		mn.RPC("DropItem", PhotonTargets.All, vid, 0, "DamageBoost");
		Assert.Equal(ItemList.ItemNameToID("DamageBoost"), Object.FindObjectsOfType<ItemNew>().FirstOrDefault().ItemID);
		mn.RPC("DropCoins", PhotonTargets.All, at + Vector3.right * 8f, 3);
		Assert.Equal(3, Object.FindObjectsOfType<MultCoins>().FirstOrDefault().CoinCount);
		mn.RPC("DoTNT", PhotonTargets.All, vid, Vector3.left);
		// The TNT receives the direction and the owner's view ID as its instantiation data.
		Assert.Equal(new object[] { Vector3.left, vid }, GameObject.Find("TNT(Clone)").GetComponent<PhotonView>().instantiationData);
		mn.RPC("DoPoisonShots", PhotonTargets.All, at, Vector3.left, vid);
		Assert.Equal(Vector3.left, Object.FindObjectsOfType<PoisonShots>().FirstOrDefault().Dir);
		EnemyVars jumpy = Lv.Enemies(lava).Single(e => e.name.StartsWith("jumpy"));
		int jumpyID = jumpy.GetComponent<PhotonView>().viewID;
		// The electric shots receive the hue 0.3, the target enemy's view ID and local ownership.
		mn.RPC("DoElectricShots", PhotonTargets.All, at, 0.3f, vid, jumpyID);
		ElectricShots shots = Object.FindObjectsOfType<ElectricShots>().FirstOrDefault();
		Assert.True(shots.EnemyID == jumpyID && shots.HSV == 0.3f && shots.isMine);
		mn.RPC("PlayMusicTrack", PhotonTargets.All, 3);
		Assert.Equal(3, Music.PlayTrack);
		mn.RPC("DoUnlockChallenge", PhotonTargets.All, "Speedy");
		Assert.Equal("Speedy", UnlockManager.NewUnlocks.Last()[0]);
		// A named object for DoDestroyObject to find and remove by its name.
		new GameObject("Doomed");
		mn.RPC("DoDestroyObject", PhotonTargets.All, "Doomed");
		Assert.Null(GameObject.Find("Doomed"));

		// The jumpy has taken 1.5 damage when DoMagicStick replaces it; the JumpyMagicStick in its
		// place is expected at 2.5 HP, and the room is expected to count 2 enemies.
		jumpy.DealDamage(1.5f);
		mn.RPC("DoMagicStick", PhotonTargets.All, jumpyID, vid);
		Harness.Frames(2);
		Assert.True(jumpy == null);
		Assert.Equal(2.5f, Lv.Enemies(lava).Single(e => e.name.StartsWith("JumpyMagicStick")).HP);
		Assert.Equal(2, lava.EnemyCount);
	}

	[Fact]
	public void ExplosionsTakeTheirOptionsAndTheOwnersItems()
	{
		Player player = Play.StartInHub();
		PhotonView mn = MainNetwork._PhotonView;
		int vid = MainNetwork.MyPlayerPhotonView.viewID;
		Vector3 at = player.transform.position + Vector3.right * 10f;
		// Explosion options are read after Harness.CommaDecimals(), and "AudioPitch:0.7" is still
		// expected as 0.7.
		Harness.CommaDecimals();
		mn.RPC("ExplodeOnKill", PhotonTargets.All, at, 0.25f, vid);
		// ExplodeOnKill shows nothing for 40 frames; by 50 frames, 9 explosions of damage 6 in the
		// colour of hue 0.25 are out, one of them of size 3.5, and 61 more frames let them clear.
		Harness.Frames(40);
		Assert.Empty(Object.FindObjectsOfType<Explosion>());
		Harness.Frames(10);
		Assert.Equal(9, Object.FindObjectsOfType<Explosion>().Count(e => e.Dmg == 6f && e._Color == Color.HSVToRGB(0.25f, 1f, 1f)));
		Assert.Contains(Object.FindObjectsOfType<Explosion>(), e => e.Size == 3.5f);
		Harness.Frames(61);

		// Options are name:value strings; Color takes r:g:b, so 0:1:0 is green, and DontPlaySound
		// turns PlaySound off.
		mn.RPC("DoExplodeNew", PhotonTargets.All, vid, at, new[] { "Size:3", "Dmg:2", "Color:0:1:0", "DontPlaySound", "AudioPitch:0.7" });
		Explosion plain = Object.FindObjectsOfType<Explosion>().FirstOrDefault();
		Assert.Equal(new object[] { 3f, 2f, Color.green, false, 0.7f, true }, new object[] { plain.Size, plain.Dmg, plain._Color, plain.PlaySound, plain.AudioPitch, plain.isMine });
		Harness.Frames(61);

		// Two items dropped for the owner only; 3 frames let them take effect on the owner's
		// explosions.
		mn.RPC("DropItemForPlayerOnly", PhotonTargets.All, vid, 0, "ExplosiveLove");
		mn.RPC("DropItemForPlayerOnly", PhotonTargets.All, vid, 0, "ClusterBombs");
		Harness.Frames(3);
		mn.RPC("DoExplodeNew", PhotonTargets.All, vid, at, new[] { "Dmg:2", "DontDoClusterBombs" });
		// ExplosiveLove raises the damage of 2 to 3, and DontDoClusterBombs keeps cluster bombs
		// from spawning.
		Assert.Equal(3f, Object.FindObjectsOfType<Explosion>().FirstOrDefault().Dmg);
		Assert.Empty(Object.FindObjectsOfType<ClusterBomb>());
		mn.RPC("DoExplodeNew", PhotonTargets.All, vid, at, new string[0]);
		// With no options, ClusterBombs adds between 1 and 3 bombs.
		Assert.InRange(Object.FindObjectsOfType<ClusterBomb>().Length, 1, 3);
	}
}

static class Ss
{
	public static Player Local(int i)
	{
		// SingleOrDefault returns null when no player has index i and throws when two do.
		return MainNetwork.PlayersComponents.Select(c => c._Player).SingleOrDefault(p => p.LocalPlayer == i);
	}

	/// <summary>Starts the program again on the same data folder (save file and PlayerPrefs), up to the main menu.</summary>
	public static void Restart()
	{
		// The data path is read before the reset, so that the same folder can be registered again
		// afterwards.
		string data = Harness.DataPath;
		EngineHost.Reset();
		// ResetStatics is a private static method of Harness reached by reflection; if GetMethod
		// finds nothing it returns null and the Invoke call throws.
		typeof(Harness).GetMethod("ResetStatics", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		Scenes.Register(data);
		EngineHost.LoadScene("Startup");
		// After the Startup scene loads, 30 frames bring the program up to the main menu.
		Harness.Frames(30);
	}
}
