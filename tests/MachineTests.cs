/*
 * Checks the item machine and the slot machine in a run from ChestSteps.EnterRun. Each test sets
 * items or coins with ChestSteps.Set, walks player 0 to 3 units left of the machine and presses
 * Return. The item machine takes the lowest item, drops it and later spawns the shown item for
 * that player, and its Used count falls per trade until it stops. The slot machine takes 20 coins
 * and unlocks a skin after shaking. It refuses when coins are short or every skin is unlocked, and
 * on a later use it breaks into a bomb.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MachineTests
{
	[Fact]
	public void ItemMachineTradesTheLowestItemForTheShownItem()
	{
		Player p = ChestSteps.EnterRun("Room_ItemMachine");
		ItemMachine m = Object.FindObjectsOfType<ItemMachine>().FirstOrDefault();
		string icon = m.Item_Renderer.materials[1].GetTexture("_MainTex").name;
		short shown = (short)ItemList.ItemNameToID(icon), best = (short)ItemList.ItemNameToID("DamageMultiplierUp");
		// The low item differs from the shown one so the trade can be seen, and DamageMultiplierUp
		// is kept as the best.
		short low = (short)ItemList.ItemNameToID(icon == "DamageUp" ? "FireRateUp" : "DamageUp");
		ChestSteps.Set(p, "ItemList", new short[] { best, low });
		int used = m.Used;
		ChestSteps.WalkTo(p, m.transform.position.x - 3f);
		Assert.StartsWith("Press 'Confirm' to activate!", m._TextMesh.text);
		Assert.Contains("-1 random item", m._TextMesh.text);
		Assert.True(Vector2.Distance(m._TextMesh.transform.position, p.transform.position) < 5f);

		Harness.Press(KeyCode.Return);
		Harness.Frames(2);
		// The lowest item leaves the list and drops as a Drop_Item, and Used falls by one.
		Assert.Equal(new short[] { best }, (short[])Play.Mine("ItemList"));
		Assert.Equal(low, Object.FindObjectsOfType<Drop_Item>().FirstOrDefault().ItemID);
		Assert.Equal(used - 1, m.Used);
		// 420 frames later the shown item waits as an ItemNew only player 0 may take, and walking
		// onto it adds it to the list.
		Harness.Frames(420);
		ItemNew item = Object.FindObjectsOfType<ItemNew>().FirstOrDefault();
		Assert.Equal(p.GetComponent<PhotonView>().viewID, item.OnlyForPlayerID);
		ChestSteps.WalkTo(p, item.transform.position.x);
		Assert.Equal(new short[] { best, shown }, (short[])Play.Mine("ItemList"));
	}

	[Fact]
	public void ItemMachineWantsAnItemAndStopsWhenUsedUp()
	{
		Player p = ChestSteps.EnterRun("Room_ItemMachine");
		ItemMachine m = Object.FindObjectsOfType<ItemMachine>().FirstOrDefault();
		// Rarity 0 with one use left. Holding only a Malbyte, the trade takes nothing and Used
		// stays 1.
		m.GetComponent<PhotonView>().RPC("SetRarity", PhotonTargets.All, 0);
		m.GetComponent<PhotonView>().RPC("SetUsed", PhotonTargets.All, 1);
		short malbyte = (short)ItemList.ItemNameToID("Malbyte"), low = (short)ItemList.ItemNameToID("DamageUp");
		ChestSteps.Set(p, "ItemList", new short[] { malbyte });
		ChestSteps.WalkTo(p, m.transform.position.x - 3f);
		Harness.Press(KeyCode.Return);
		Harness.Frames(2);
		Assert.Equal(1, m.Used);

		ChestSteps.Set(p, "ItemList", new short[] { malbyte, low });
		Harness.Frames(2);
		Harness.Press(KeyCode.Return);
		// With DamageUp to trade, the last use brings Used to 0 and the machine stops. A later
		// Return leaves both items.
		Harness.Frames(600);
		Assert.Equal(0, m.Used);
		Assert.Equal("The machine stopped working...", m._TextMesh.text);
		ChestSteps.Set(p, "ItemList", new short[] { malbyte, low });
		Harness.Press(KeyCode.Return);
		Harness.Frames(2);
		Assert.Equal(2, ((short[])Play.Mine("ItemList")).Length);
	}

	[Fact]
	public void SlotMachineTakesTwentyCoinsAndUnlocksASkinUntilAllAreUnlocked()
	{
		Player p = ChestSteps.EnterRun("Room_SlotMachine");
		SlotMachine m = Object.FindObjectsOfType<SlotMachine>().FirstOrDefault();
		// Three skins are saved already, and the unlock must add Stripes next.
		ES3.Save<List<string>>("UnlockedSkins", new List<string> { "Default", "Dots", "Glitch 2" }, MainNetwork._ES3Settings);
		ChestSteps.Set(p, "Coins", 25);
		ChestSteps.WalkTo(p, m.transform.position.x - 3f);
		// The price tag's colour differs between 25 coins here and 19 in the refusal test.
		Assert.Contains("<color=#ACACACFF><size=34>Coins x20", Harness.Screen());
		Harness.Press(KeyCode.Return);
		// The 20 coins go at once and the machine shakes, while the unlock comes later.
		// UnlockManager.NewUnlocks stays empty throughout.
		Harness.Frames(60);
		Assert.Equal(5, (int)Play.Mine("Coins"));
		Assert.True(m._Animation.IsPlaying("shaking"));
		Assert.Empty(UnlockManager.NewUnlocks);
		Harness.Frames(120);
		Assert.Contains("New skin unlocked: Stripes!", Harness.Screen());
		Assert.Equal(new List<string> { "Default", "Dots", "Glitch 2", "Stripes" }, ES3.Load<List<string>>("UnlockedSkins", MainNetwork._ES3Settings));
		Assert.Empty(UnlockManager.NewUnlocks);
		// With every skin unlocked, even 40 coins give 'It's not working!' and are kept.
		ChestSteps.Set(p, "Coins", 40);
		Harness.Frames(120);
		Harness.Press(KeyCode.Return);
		Harness.Frames(5);
		Assert.Contains("It's not working!", Harness.Screen());
		Assert.Equal(40, (int)Play.Mine("Coins"));
	}

	[Fact]
	public void SlotMachineRefusesWithoutCoins()
	{
		Player p = ChestSteps.EnterRun("Room_SlotMachine");
		SlotMachine m = Object.FindObjectsOfType<SlotMachine>().FirstOrDefault();
		ChestSteps.Set(p, "Coins", 19);
		ChestSteps.WalkTo(p, m.transform.position.x - 3f);
		Assert.Contains("<color=#BF0000FF><size=34>Coins x20", Harness.Screen());
		Harness.Press(KeyCode.Return);
		Harness.Frames(5);
		Assert.Contains("Not enough Coins!", Harness.Screen());
	}

	[Fact]
	public void SlotMachineBreaksOnALaterUseAndExplodes()
	{
		Player p = ChestSteps.EnterRun("Room_SlotMachine");
		SlotMachine m = Object.FindObjectsOfType<SlotMachine>().FirstOrDefault();
		ChestSteps.Set(p, "Coins", 200);
		ChestSteps.WalkTo(p, m.transform.position.x - 3f);
		int uses = 0;
		// Each pass resets the skins to Default so a skin remains to unlock. Up to 10 uses run
		// until the Broken object shows, expected on use 2 to 9.
		for (; uses < 10 && !m.Broken.gameObject.activeSelf; uses++)
		{
			ES3.Save<List<string>>("UnlockedSkins", new List<string> { "Default" }, MainNetwork._ES3Settings);
			Harness.Press(KeyCode.Return);
			// The break's bomb explodes after its fuse, so the frames stop at the break.
			Combat.Until(() => m.Broken.gameObject.activeSelf, 240);
		}
		Assert.InRange(uses, 2, 9);
		// The breaking use unlocks nothing, so only Default is saved.
		Assert.Single(ES3.Load<List<string>>("UnlockedSkins", MainNetwork._ES3Settings));
		Bomb bomb = Object.FindObjectsOfType<Bomb>().FirstOrDefault();
		// The bomb is player 0's own and sits at the centre of ExplodePoint's bounds.
		Assert.Equal(m.ExplodePoint.bounds.center, bomb.transform.position);
		Assert.True(bomb.isMine);
		Assert.DoesNotContain("Coins x20", Harness.Screen());
		Harness.Press(KeyCode.Return);
		Harness.Frames(5);
		// Each use, the breaking one included, cost 20 coins, and the broken machine takes no
		// more.
		Assert.Equal(200 - 20 * uses, (int)Play.Mine("Coins"));
	}
}
