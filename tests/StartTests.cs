/*
 * Boots to the menu and checks the save defaults of a fresh profile. It then starts play, checks
 * the offline hub and that the player can walk and jump, and checks that Escape pauses the game.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void MenuPlayStartsTheHubWithAPlayablePlayer()
	{
		Harness.BootToScene();
		Assert.Contains("Play", Harness.Screen());
		Assert.True(ES3.KeyExists("UnlockedChars_V2", MainNetwork._ES3Settings));
		Assert.Equal(new List<string> { "Chap" }, ES3.Load<List<string>>("UnlockedChars_V2", MainNetwork._ES3Settings));
		// The default of 5 would come back if the key were missing, so 0 must be stored.
		Assert.Equal(0, ES3.Load<int>("Progress", 5, MainNetwork._ES3Settings));
		Assert.NotEqual("", PlayerPrefs.GetString("UserID", ""));

		Play.FromMenu();
		Assert.Equal("Off", PhotonNetwork.room.Name);
		Assert.Equal(0, (int)Play.Room("LevelIndex"));
		Assert.Equal("Hub", LevelMaster._LevelSettings.Event);
		Player player = MainNetwork.MyPlayerScript;
		Assert.NotNull(player);
		Assert.True((int)Play.Mine("Health") > 0);
		Assert.NotNull(Play.Mine("Coins"));

		float y = player.transform.position.y, x = player.transform.position.x;
		Harness.Hold(KeyCode.RightArrow, 30);
		Assert.True(player.transform.position.x > x + 1f);
		Harness.Press(KeyCode.Space);
		Harness.Frames(10);
		Assert.True(player.transform.position.y > y + 0.5f);
		Harness.Frames(120);
		// After 130 frames the player lands back at the starting height, to one decimal place.
		Assert.Equal(y, player.transform.position.y, 1);

		Harness.Press(KeyCode.Escape);
		Harness.Frames(2);
		Assert.True(MainMenu.Open);
		Assert.True(MainNetwork.GamePaused);
	}
}
