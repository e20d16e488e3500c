/*
 * Runs reward-chest scenarios from a real boot: ChestSteps.EnterRun boots the game, walks through
 * the hub's run portal and teleports the player into a room. Each test then spawns or reveals a
 * chest, sets coins and other player state as room custom properties keyed by the player's view
 * ID, walks by holding arrow keys, and checks screen text, room properties and scene objects.
 * EnterRun must come first in every test, because it boots and returns the local player. Spawn
 * always uses Room_SlotMachine's plane, so tests that spawn a chest use that room's x coordinates.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ChestTests
{
	[Fact]
	public void RewardChestAppearsAndOpensForItsCost()
	{
		Player p = ChestSteps.EnterRun("Room_Lava");
		// Debug is switched on before Delete is pressed; three frames later the test expects the
		// room's chest to be playing its spawn clip.
		MainNetwork.Debug = true;
		Harness.Press(KeyCode.Delete);
		Harness.Frames(3);
		TreasureChest chest = Object.FindObjectsOfType<TreasureChest>().FirstOrDefault();
		// Instantiated objects carry a "(Clone)" suffix, so the clip name is rebuilt from the
		// prefab name, e.g. "ChestMedium(Clone)" gives "ChestMedium_spawn".
		Assert.True(chest.GetComponent<Animation>().IsPlaying(chest.name.Replace("(Clone)", "") + "_spawn"));
		ChestSteps.Set(p, "Coins", 50);
		// The player stops about 2 units left of the chest, since WalkTo allows 0.5 either way.
		ChestSteps.WalkTo(p, chest.transform.position.x - 2f);
		// Coins the clear gave may lie on the way.
		int coins = (int)Play.Mine("Coins");
		// When the player can afford the chest, the prompt shows its cost in grey; the
		// short-of-coins test expects the red line and no prompt.
		Assert.Contains("Press 'Confirm' to open</size></color>\n<color=#ACACACFF><size=34>Coins x" + chest.Cost, Harness.Screen());
		// The light's alpha is read before opening so the dimming can be checked afterwards.
		float light = chest.TreasureChestLight_Renderer.material.color.a;

		Harness.Press(KeyCode.Return);
		Harness.Frames(60);
		// Exactly the cost is taken, e.g. 50 coins and cost 25 leave 25.
		Assert.Equal(coins - chest.Cost, (int)Play.Mine("Coins"));
		ChestSteps.WalkTo(p, Object.FindObjectsOfType<ItemNew>().FirstOrDefault().transform.position.x);
		// Single also asserts that walking onto the dropped item added exactly one entry.
		short item = ((short[])Play.Mine("ItemList")).Single();
		Assert.True(PhotonNetwork.room.CustomProperties.ContainsKey("ItemSpawned" + item));
		Assert.Contains(PhotonNetwork.room.CustomProperties.Keys, k => k.ToString().StartsWith("ChestOpened" + LevelMaster.Level_ID + "_"));
		Assert.True(chest.TreasureChestLight_Renderer.material.color.a < light);
		Assert.DoesNotContain("Coins x", Harness.Screen());
	}

	[Fact]
	public void ChestRefusesAPlayerShortOfCoins()
	{
		Player p = ChestSteps.EnterRun("Room_SlotMachine");
		// The cost arrives as instantiation data "Cost:25", one more than the 24 coins set next.
		TreasureChest chest = ChestSteps.Spawn("ChestMedium", 20f, "Cost:25");
		ChestSteps.Set(p, "Coins", 24);
		ChestSteps.WalkTo(p, 17f);
		string screen = Harness.Screen();
		Assert.Contains("<color=#BF0000FF><size=34>Coins x25", screen);
		Assert.DoesNotContain("Press 'Confirm' to open", screen);
		Harness.Press(KeyCode.Return);
		Harness.Frames(60);
		Assert.Contains("Not enough Coins to open this chest!", Harness.Screen());
		// A refused chest takes no coins and drops no item.
		Assert.Equal(24, (int)Play.Mine("Coins"));
		Assert.Empty((short[])Play.Mine("ItemList"));
	}

	[Fact]
	public void MasterKeyOpensTheNearestChestForFree()
	{
		Player p = ChestSteps.EnterRun("Room_SlotMachine");
		// The player walks to 17, so the near chest at 18 is 1 unit away and the far one at 22 is
		// 5 units away.
		TreasureChest near = ChestSteps.Spawn("ChestSmall", 18f, "Cost:20");
		TreasureChest far = ChestSteps.Spawn("ChestSmall", 22f, "Cost:20");
		// The key is spawned at the player's feet, so it is picked up within the 10 frames and
		// becomes the active item that Q uses.
		PhotonNetwork.InstantiateSceneObject("ItemNew", p.transform.position, Quaternion.identity, 0, new object[] { "ItemID:" + ItemList.ItemNameToID("MasterKey") });
		Harness.Frames(10);
		Assert.Equal("MasterKey", p._PlayerStats.CurrentActiveItem);
		ChestSteps.WalkTo(p, 17f);
		Harness.Press(KeyCode.Q);
		Harness.Frames(60);
		ChestSteps.WalkTo(p, Object.FindObjectsOfType<ItemNew>().FirstOrDefault().transform.position.x);
		// Coins were never set here, so 0 shows the key opened the chest without charging.
		Assert.Equal(0, (int)Play.Mine("Coins"));
		Assert.Equal(2, ((short[])Play.Mine("ItemList")).Length);
		// Only the opened chest's label collapses to zero scale.
		Assert.Equal(0f, near.Text_Transform.localScale.x);
		Assert.NotEqual(0f, far.Text_Transform.localScale.x);
	}

	[Fact]
	public void GlitchChestShowsPlanesAndGivesTwoItems()
	{
		Player p = ChestSteps.EnterRun("Room_SlotMachine");
		ChestSteps.Spawn("ChestSmall", 20f, "Cost:15", "GlitchChests");
		Harness.Frames(60);
		Assert.Equal(8, Object.FindObjectsOfType<GlitchPlane>().Length);
		ChestSteps.Set(p, "Coins", 15);
		ChestSteps.WalkTo(p, 17f);
		Harness.Press(KeyCode.Return);
		Harness.Frames(60);
		Assert.Empty(Object.FindObjectsOfType<GlitchPlane>());
		ItemNew[] items = Object.FindObjectsOfType<ItemNew>();
		Assert.Equal(2, items.Length);
		// Both items share one ID and can only be picked up by this player.
		Assert.Equal(items[0].ItemID, items[1].ItemID);
		Assert.All(items, i => Assert.Equal(p.GetComponent<PhotonView>().viewID, i.OnlyForPlayerID));
	}

	[Fact]
	public void BalancedChestGivesTheItemToThePlayerWithFewerItems()
	{
		Player p = ChestSteps.EnterRun("Room_SlotMachine", 2);
		// The view ID of the second local player, enabled by passing 2 to EnterRun.
		int other = MainNetwork.PlayersComponents.Single(c => c._Player != p)._PhotonView.viewID;
		// This player already has one assigned item, so the chest gives its item to the other
		// player, whose count becomes 1.
		ChestSteps.Set(p, "ItemsAssigned", 1);
		ChestSteps.Spawn("ChestSmall", 20f, "BalanceItemsToPlayers");
		ChestSteps.WalkTo(p, 17f);
		Harness.Press(KeyCode.Return);
		Harness.Frames(60);
		Assert.Equal(other, Object.FindObjectsOfType<ItemNew>().FirstOrDefault().OnlyForPlayerID);
		Assert.Equal(1, (int)Play.Room(other + "ItemsAssigned"));
	}

	[Fact]
	public void SecretChestMarksItsRoomWhenAPlayerEnters()
	{
		Player p = ChestSteps.EnterRun("Room_Lava");
		LevelSettings room = ChestSteps.Room("Room_SlotMachine");
		TreasureChest chest = ChestSteps.Spawn("ChestSmall", 20f, "IsSecret");
		Harness.Frames(30);
		// A secret chest does not play its spawn clip until a player is in its room.
		Assert.False(chest.GetComponent<Animation>().IsPlaying("ChestSmall_spawn"));
		Assert.DoesNotContain(room.Level_Pos, IngameGui.LevelArray_SomeSecretTaken_Hash);
		p.GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, room.StartPoint.position);
		Harness.Frames(10);
		Assert.True(chest.GetComponent<Animation>().IsPlaying("ChestSmall_spawn"));
		Assert.Contains(room.Level_Pos, IngameGui.LevelArray_SomeSecretTaken_Hash);
	}
}

/// <summary>Steps of the chest and machine tests: into a run room from the hub, coins, chests, walking.</summary>
static class ChestSteps
{
	/// <summary>From the boot through the hub's run portal into the run, then to the start of the named room.</summary>
	public static Player EnterRun(string room, int players = 1)
	{
		Player p = Play.StartInHub();
		// Player 2 is enabled or disabled before the run starts.
		MainNetwork.LocalPlayersEnabled[1] = players > 1;
		// (36,2,0) is the start point for walking right through the run portal; 60 frames of
		// holding plus 60 more let the run load.
		p.GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, new Vector3(36, 2, 0));
		Harness.Frames(5);
		Harness.Hold(KeyCode.RightArrow, 60);
		Harness.Frames(60);
		p.GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, Room(room).StartPoint.position);
		Harness.Frames(60);
		return p;
	}

	public static LevelSettings Room(string name)
	{
		// Single throws if no room, or more than one, has that name.
		return LevelMaster._LevelSettings_Hash.Values.Cast<LevelSettings>().Single(s => s.name == name);
	}

	/// <summary>A chest as MainNetwork's rewards place one, on the floor of Room_SlotMachine at x.</summary>
	public static TreasureChest Spawn(string prefab, float x, params object[] data)
	{
		// z is that room's Zpos, so the chest shares the plane of a player teleported there.
		Vector3 pos = new Vector3(x, 1.5f, Room("Room_SlotMachine").Zpos);
		return PhotonNetwork.InstantiateSceneObject(prefab, pos, Quaternion.identity, 0, data).GetComponent<TreasureChest>();
	}

	public static void Set(Player p, string key, object value)
	{
		ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
		// The key is the view ID followed by the name, e.g. view 1001 and "Coins" give
		// "1001Coins".
		h.Add(p.GetComponent<PhotonView>().viewID + key, value);
		PhotonNetwork.room.SetCustomProperties(h);
	}

	/// <summary>Holds the arrow key towards x until the player stands there.</summary>
	public static void WalkTo(Player p, float x)
	{
		// The direction is chosen once; an overshoot is not walked back.
		KeyCode key = x > p.transform.position.x ? KeyCode.RightArrow : KeyCode.LeftArrow;
		// At most 600 frames; the player counts as there within 0.5 units.
		for (int f = 0; f < 600 && Mathf.Abs(x - p.transform.position.x) > 0.5f; f++)
			Harness.Hold(key, 1);
		Harness.Frames(20);
	}
}
