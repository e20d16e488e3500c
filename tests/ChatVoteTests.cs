/*
 * Tests the chat-vote mode end to end against a local line server. ChatServer boots the game with
 * the mode on, points the client at a TcpListener on a free loopback port, accepts its connection,
 * feeds it lines and runs frames until the game reacts. Each test then checks the handshake,
 * reconnection, chat display, item and enemy votes, bits gifts or logging through the game's
 * static state and the drawn screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>A line server on 127.0.0.1 standing in for the chat server (one client at a time), and the start in chat-vote mode.</summary>
public sealed class ChatServer : IDisposable
{
	/// <summary>
	/// Port 0 lets the system pick a free port; Boot reads it back from LocalEndpoint and hands it
	/// to the client.
	/// </summary>
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	TcpClient client;
	StreamReader reader;
	StreamWriter writer;

	/// <summary>Boots with the mode on and the menu's channel set (as "Twitch=channel" on the command line does), the client pointed here.</summary>
	public static ChatServer Boot(string channel = "somechannel")
	{
		Harness.Boot();
		Twitch.IsActive = true;
		MainMenu.TwitchChannel = channel;
		ChatServer server = new ChatServer();
		server.listener.Start();
		TwitchIrc.Port = ((IPEndPoint)server.listener.LocalEndpoint).Port;
		// The listener is already started, so a connection made during these frames waits in its
		// queue until Accept takes it.
		Harness.Frames(30);
		return server;
	}

	/// <summary>Takes the client's next connection; returns the lines it sent up to its JOIN.</summary>
	public List<string> Accept()
	{
		Assert.True(Until(() => listener.Pending()), "no connection");
		client = listener.AcceptTcpClient();
		// Five seconds, so a ReadLine that gets no data fails instead of hanging the test.
		client.ReceiveTimeout = 5000;
		reader = new StreamReader(client.GetStream());
		writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true };
		List<string> lines = new List<string>();
		// Checking Count first keeps the empty list from being indexed; every line up to and
		// including the JOIN is kept.
		while (lines.Count == 0 || !lines[lines.Count - 1].StartsWith("JOIN"))
			lines.Add(reader.ReadLine());
		return lines;
	}

	public string ReadLine() { return reader.ReadLine(); }

	public void Send(string line) { writer.WriteLine(line); }

	public void Stop() { listener.Stop(); }

	public bool Pending() { return listener.Pending(); }

	/// <summary>Sends a viewer's channel message (with tags) and runs frames until the game has it.</summary>
	public void Say(string from, string text, string tags = "color=#FF0000")
	{
		string chat = Twitch._Twitch.FullChatBlack;
		writer.WriteLine((tags == null ? "" : "@" + tags + " ") + ":" + from + "!" + from + "@" + from + ".tmi.twitch.tv PRIVMSG #" + MainMenu.TwitchChannel + " :" + text);
		Assert.True(Until(() => Twitch._Twitch.FullChatBlack != chat), "message not received");
	}

	public void Drop()
	{
		client.Close();
		// In a level the client may already be back (a new connection waits) when the frame ends.
		Assert.True(Until(() => TwitchIrc.State != "Connected" || listener.Pending()));
	}

	/// <summary>Runs frames (real time passing, for the client's thread) until the condition holds, at most 5 s.</summary>
	public static bool Until(Func<bool> condition)
	{
		// The 5 ms sleep lets real time pass between frames for the client's thread; once the 5 s
		// are up, the condition gets one last check.
		for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end; Thread.Sleep(5))
		{
			if (condition())
				return true;
			Harness.Frames(1);
		}
		return condition();
	}


	/// <summary>From the hub, walks into the run portal until level 1 is built.</summary>
	public static void WalkIntoRun(Player player)
	{
		player.GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, new Vector3(36f, 2f, 0f));
		Harness.Frames(10);
		// The right arrow is held for up to 120 tries, stopping as soon as LevelIndex reaches 1;
		// the 60 frames after that run before the check.
		for (int i = 0; i < 120 && LevelMaster.LevelIndex < 1; i++)
			Harness.Hold(KeyCode.RightArrow, 1);
		Harness.Frames(60);
		Assert.Equal(1, LevelMaster.LevelIndex);
	}

	/// <summary>Teleports the player into the first room from z on that has waves of enemies.</summary>
	public static LevelSettings EnterRoomWithWaves(Player player, int z)
	{
		// Takes the nearest room with waves at or past z: with such rooms at Zpos 0, 100 and 200,
		// z = 100 gives the one at 100. First throws if there is none.
		LevelSettings room = LevelMaster._LevelSettings_Hash.Values.Cast<LevelSettings>().Where(l => l.Zpos >= z && l.EnemyList.Count > 0).OrderBy(l => l.Zpos).First();
		player.GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, room.StartPoint.position);
		Harness.Frames(60);
		return room;
	}

	/// <summary>Runs the action with the engine's log (standard error) caught; returns the log.</summary>
	public static string Log(Action<StringWriter> action)
	{
		TextWriter stderr = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		// The action gets the writer so it can check the log so far; the finally block puts
		// standard error back even when an assertion inside throws.
		try
		{
			action(log);
			return log.ToString();
		}
		finally
		{
			Console.SetError(stderr);
		}
	}

	public void Dispose()
	{
		client?.Close();
		listener.Stop();
	}
}

public class ChatVoteTests
{
	[Fact]
	public void JoinsTheChannelReconnectsInALevelAndSendsTheDiscordMessageOnce()
	{
		using ChatServer server = ChatServer.Boot("SomeChannel");
		// The channel, given as "SomeChannel", is joined as "#somechannel", while the Discord line
		// checked at the end keeps its case.
		Assert.Equal(new[] { "CAP REQ :twitch.tv/tags twitch.tv/commands", "PASS oauth:YOUR_OAUTH_TOKEN", "NICK samplechannelhelper", "JOIN #somechannel" }, server.Accept());
		Assert.Equal("Connected", TwitchIrc.State);
		Player player = Play.FromMenu();
		// A drop after entering play must bring a new connection that ends with the same JOIN.
		server.Drop();
		Assert.Equal("JOIN #somechannel", server.Accept().Last());
		Assert.Equal("Connected", TwitchIrc.State);

		string log = ChatServer.Log(err =>
		{
			ChatServer.WalkIntoRun(player);
			LevelSettings room = ChatServer.EnterRoomWithWaves(player, 0);
			// 2460 frames pass with the room's waves still alive, and no Discord message may be
			// logged yet.
			Harness.Frames(41 * 60);
			Assert.DoesNotContain("Discord", err.ToString());
			// Up to 20 rounds of killing every enemy, with 60 frames after each, until all waves
			// have come and no enemy is left.
			for (int i = 0; i < 20 && (room.EnemyWave < room.EnemyList.Count || room.EnemyCount > 0); i++)
			{
				foreach (EnemyVars enemy in UnityEngine.Object.FindObjectsOfType<EnemyVars>())
					enemy.DealDamage(999f);
				Harness.Frames(60);
			}
			Assert.True(MainNetwork.WorldTimerAll >= 40);
			Assert.Contains("Discord", err.ToString());
			// A further level is built after the message; the single log line checked after Log
			// returns shows the message is not sent again.
			MainNetwork.GenerateLevel(true, false);
			Harness.Frames(120);
			Assert.Equal(2, LevelMaster.LevelIndex);
		});
		Assert.Single(log.Split('\n'), l => l.Contains("Discord: Twitch mod message for channel SomeChannel"));
	}

	[Fact]
	public void ViewerMessagesShowInTheMenuChatWhichIsClearedWhileNotConnected()
	{
		using ChatServer server = ChatServer.Boot();
		server.Accept();
		server.Say("alice", "hello streamer");
		Assert.Contains("alice: hello streamer", Harness.Screen());
		server.Drop();
		// Once the client is off, the screen chat loses the message and FullChat is emptied.
		Assert.True(ChatServer.Until(() => !Harness.Screen().Contains("alice")));
		Assert.Equal("", Twitch._Twitch.FullChat);

		Play.FromMenu();
		server.Accept();
		server.Say("bob", "go left");
		// In play the menu is closed, so the chat is not drawn until Escape opens it.
		Assert.False(MainMenu.Open);
		Assert.DoesNotContain("bob: go left", Harness.Screen());
		Harness.Press(KeyCode.Escape);
		Harness.Frames(1);
		Assert.Contains("bob: go left", Harness.Screen());
	}

	[Fact]
	public void AChestPutsThreeItemsToTheVoteAndTheMostVotedStaysAsAPlainItemWhileNoOtherIsTaken()
	{
		using ChatServer server = ChatServer.Boot();
		server.Accept();
		Player player = Play.FromMenu();
		ChatServer.WalkIntoRun(player);
		PhotonNetwork.InstantiateSceneObject("ChestSmall", player.transform.position + Vector3.right * 8f, Quaternion.identity, 0, new object[] { "Cost:0" });
		// The player ends 3 units short of the chest, which was placed 8 units to its right,
		// before Return is pressed.
		player.GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, player.transform.position + Vector3.right * 5f);
		Harness.Frames(120);
		Harness.Press(KeyCode.Return);
		Harness.Frames(60);
		Assert.True(Twitch.ItemVote);
		Assert.Equal(3, Twitch.ItemVote_GameObjectList.Count);
		server.Say("alice", "2");
		server.Say("bob", "2!");
		server.Say("alice", "3");
		server.Say("carol", "3");
		// One vote per viewer, the first one kept: alice's 2 and bob's "2!" count for option 2 and
		// carol's 3 for option 3, while alice's later 3 is ignored, which gives {0, 2, 1}.
		Assert.Equal(new List<int> { 0, 2, 1 }, Twitch.ItemVote_VoteResultList);
		ItemNew second = Twitch.ItemVote_GameObjectList[1].GetComponent<ItemNew>();
		Harness.Frames(1);
		string screen = Harness.Screen();
		Assert.Contains("Item Voting!", screen);
		// Option 2 has 2 of the 3 votes, 66.7 %, shown rounded as 67%.
		Assert.Contains("#2\n67%", screen);
		Assert.Contains((string)ItemList.Items[second.ItemID]["Name"], screen);
		Assert.Contains((string)ItemList.Items[second.ItemID]["Description"], screen);

		// The player waits by a losing item, which it may take neither during the vote nor in the frame it ends.
		int loser = Twitch.ItemVote_GameObjectList[0].GetComponent<ItemNew>().ItemID;
		player.GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, Twitch.ItemVote_GameObjectList[0].transform.position);
		Harness.Frames(20 * 60);
		Assert.False(Twitch.ItemVote);
		ItemNew[] items = UnityEngine.Object.FindObjectsOfType<ItemNew>();
		Assert.Single(items);
		Assert.Equal(second.ItemID, items[0].ItemID);
		Assert.False(items[0].TwitchVote);
		// Only the winner is left, no longer marked as a vote item, and the losing item's id never
		// reached the player's item list.
		Assert.DoesNotContain((short)loser, (short[])Play.Mine("ItemList"));
	}

	[Fact]
	public void TheEnemyVoteWinnerJoinsTheNextRoomsFirstWave()
	{
		using ChatServer server = ChatServer.Boot();
		server.Accept();
		Player player = Play.FromMenu();
		ChatServer.WalkIntoRun(player);
		Assert.InRange(Twitch.EnemyVote_EnemyList.Count, 3, 4);
		Assert.All(Twitch.EnemyVote_EnemyList, name => Assert.Contains(Twitch.EnemyList, pool => pool.Contains(name)));
		Assert.Contains("Enemy Voting!", Harness.Screen());
		Assert.Contains("#2\n0%", Harness.Screen());
		server.Say("alice", "2");
		server.Say("alice", "1");
		// alice's later vote for 1 is ignored: only her vote for 2 counts.
		Assert.Equal(new[] { 0, 1 }, Twitch.EnemyVote_VoteResultList.Take(2));
		Harness.Frames(1);
		Assert.Contains("#2\n100%", Harness.Screen());
		string winner = Twitch.EnemyVote_EnemyList[1];

		LevelSettings next = ChatServer.EnterRoomWithWaves(player, 100);
		EnemyVars[] added = UnityEngine.Object.FindObjectsOfType<EnemyVars>().Where(e => e.TwitchEnemy).ToArray();
		Assert.All(added, e => Assert.Equal(next.Zpos, e.Zpos));
		Assert.All(added, e => Assert.StartsWith(winner, e.name));
		// How many join depends on the winner: 1 for bugspawnerbig, 3 for MaceDude, LavaBeast or
		// bugspawner, and 5 for any other.
		Assert.Equal(winner == "bugspawnerbig" ? 1 : new[] { "MaceDude", "LavaBeast", "bugspawner" }.Contains(winner) ? 3 : 5, added.Length);
	}

	[Fact]
	public void EveryTenBitsOfAViewerGiveATwitchBitsItemNearThePlayer()
	{
		using ChatServer server = ChatServer.Boot();
		server.Accept();
		Player player = Play.FromMenu();
		server.Say("bob", "cheer25 go", "badge-info=;bits=25;color=#00FF00");
		Harness.Frames(60);
		// The 25 bits give two gifts of 10 and leave 5 with bob.
		Assert.Equal(5, (int)Twitch.ViewerBits["bob"]);
		server.Say("bob", "cheer5", "bits=5");
		server.Say("eve", "hi", "bits=9");
		Harness.Frames(60);
		int id = ItemList.ItemNameToID("TwitchBits");
		ItemNew[] gifts = UnityEngine.Object.FindObjectsOfType<ItemNew>().Where(i => i.ItemID == id).ToArray();
		short[] taken = (short[])Play.Mine("ItemList") ?? new short[0];
		// bob's 5 more bring his rest to 10 for a third gift, while eve's 9 stay below 10; gifts
		// the player has already picked up count too.
		Assert.Equal(3, gifts.Length + taken.Count(i => i == id));
		Assert.All(gifts, i => Assert.InRange(i.transform.position.x - player.transform.position.x, -5f, 5f));
		Assert.All(gifts, i => Assert.Equal("bob", i._TextMesh.text));
		Assert.Equal(0, (int)Twitch.ViewerBits["bob"]);
		Assert.Equal(9, (int)Twitch.ViewerBits["eve"]);
	}

	[Fact]
	public void TheClientAnswersPingLogsServerLinesReconnectsOnlyInALevelAndReportsErrors()
	{
		using ChatServer server = ChatServer.Boot();
		server.Accept();
		string log = ChatServer.Log(err =>
		{
			server.Send("PING :tmi.twitch.tv");
			Assert.Equal("PONG :tmi.twitch.tv", server.ReadLine());
			server.Send(":tmi.twitch.tv 001 samplechannelhelper :Welcome");
			server.Say("dan", "3 :) ok", null);
			// With no tags, the text keeps its inner ":)" after the colon that starts it.
			Assert.EndsWith("dan: 3 :) ok\n", Twitch._Twitch.FullChatBlack);
			server.Drop();
			Harness.Frames(60);
			Assert.False(server.Pending());
			Assert.Equal("Disconnected", TwitchIrc.State);
			server.Stop();
			Play.FromMenu();
			// With the listener stopped, entering play makes the client's new connection fail: the
			// state turns to Error and a SocketException is logged.
			Assert.Equal("Error", TwitchIrc.State);
		});
		Assert.Contains(":tmi.twitch.tv 001 samplechannelhelper :Welcome", log);
		Assert.Contains("SocketException", log);
	}

	[Fact]
	public void OnlyOneDigitWithinTheOptionsVotesAndTheNextRoundOffersOtherEnemiesToEveryone()
	{
		using ChatServer server = ChatServer.Boot();
		server.Accept();
		Player player = Play.FromMenu();
		ChatServer.WalkIntoRun(player);
		foreach (string text in new[] { "0", "12", "hey", "9" })
			server.Say("bob", text);
		Assert.Equal(0, Twitch.EnemyVote_VoteResultList.Sum());
		server.Say("bob", "1");
		List<string> first = new List<string>(Twitch.EnemyVote_EnemyList);
		ChatServer.EnterRoomWithWaves(player, 100);
		// After the next room, the new options share no enemy with the first round, and bob's vote
		// counts again.
		Assert.Empty(Twitch.EnemyVote_EnemyList.Intersect(first));
		server.Say("bob", "1");
		Assert.Equal(1, Twitch.EnemyVote_VoteResultList[0]);
	}

	[Fact]
	public void BitsTagsWithoutAPositiveNumberGiveNothing()
	{
		using ChatServer server = ChatServer.Boot();
		server.Accept();
		Play.FromMenu();
		foreach (string tags in new[] { "bits=0;color=#00FF00", "badges=bits/100;bits=ten", "bits=-20" })
			server.Say("eve", "hi", tags);
		Harness.Frames(60);
		// Zero, non-numeric and negative bits= values leave no ViewerBits entry; a badges tag that
		// names bits does not count either.
		Assert.False(Twitch.ViewerBits.ContainsKey("eve"));
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ItemNew>(), i => i.ItemID == ItemList.ItemNameToID("TwitchBits"));
	}
}
