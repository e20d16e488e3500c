/*
 * Drives player 0 through a run room and checks what its items do, using the P4 helpers from
 * tests/PlayerTests.cs to enter rooms, write per-player room values and spawn enemies. Each test
 * presses keys or sets the item list, advances frames, then reads the player's components, room
 * values, PlayerPrefs or the text on screen. Frame counts are read at 60 frames per second, as the
 * three-second popup and the timer checks show.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerItemTests
{
	[Fact]
	public void BombKeyThrowsABombAndCountsItDown()
	{
		Player p = P4.Run("Room_ItemMachine");
		Harness.Press(KeyCode.E);
		Bomb bomb = P4.All<Bomb>().Single();
		// A thrown bomb is expected at size 2 and pitch 1 and owned locally; the run starts with
		// one bomb, so one throw leaves 0 both in the room value and on screen.
		Assert.Equal((2f, 1f, true), (bomb.Size, bomb.AudioPitch, bomb.isMine));
		Assert.Equal(0, (int)Play.Mine("Bombs"));
		Assert.Contains("Bombs left: 0", Harness.Screen());
		// With no bombs left, a second press 20 frames later must not add a second bomb.
		Harness.Frames(20);
		Harness.Press(KeyCode.E);
		Assert.Single(P4.All<Bomb>());
	}

	[Fact]
	public void ActiveItemKeyRunsTheChargedItemAndRestartsItsCooldown()
	{
		Player p = P4.Run("Room_ItemMachine");
		// Items replaces the whole list, so DamageBoost becomes the only item and the active one.
		P4.Items("DamageBoost");
		Harness.Press(KeyCode.Q);
		int id = ItemList.ItemNameToID("DamageBoost");
		Assert.True(p._PlayerItems.DamageBoost.isPlaying);
		// Using the item empties its charge to 0 out of a maximum of 2; both are room values named
		// ActiveItemCD or ActiveItemCDMax plus the item ID.
		Assert.Equal(new object[] { 0, 2 }, new[] { Play.Room("ActiveItemCD" + id), Play.Room("ActiveItemCDMax" + id) });
		// Stopping the effect by hand lets the next press show whether an uncharged item can start
		// again.
		p._PlayerItems.DamageBoost.Stop();
		Harness.Frames(1);
		Harness.Press(KeyCode.Q);
		Assert.False(p._PlayerItems.DamageBoost.isPlaying, "not charged: nothing runs");

		P4.Items("MissileBarrage");
		// Setting the cooldown to its maximum of 2 charges MissileBarrage without waiting.
		p.ActiveItemCooldown = 2;
		Harness.Frames(1);
		Harness.Press(KeyCode.Q);
		Harness.Frames(100);
		// Over 100 frames the barrage is expected to make 15 networked objects whose names start
		// with MissileBarrage, and to spend the charge again.
		Assert.Equal(15, P4.All<PhotonView>().Count(v => v.name.StartsWith("MissileBarrage")));
		Assert.Equal(0, p.ActiveItemCooldown);
	}

	[Fact]
	public void DashThrowsThePlayerAlongTheStickAndItsTimeCooldownRefills()
	{
		Player p = P4.Run("Room_ItemMachine");
		P4.Items("Dash");
		EngineHost.SetKey(KeyCode.RightArrow, true);
		float x = p.transform.position.x;
		Harness.Press(KeyCode.Q);
		Harness.Frames(5);
		EngineHost.SetKey(KeyCode.RightArrow, false);
		// The press frame plus the five after it make the six frames; with the arrow held, the
		// dash carries the player over 8 units.
		Assert.True(p.transform.position.x - x > 8f, "six frames of dash go far beyond MoveSpeed");
		Assert.Equal(0, p.ActiveItemCooldown);
		// The charge refills by time: 1 after 60 frames, 2 after 125 in total, and only the full
		// charge shows the ready marker.
		Harness.Frames(60);
		Assert.Equal(1, p.ActiveItemCooldown);
		Assert.False(p._PlayerItems.ActiveItemReady.activeSelf);
		Harness.Frames(65);
		Assert.Equal(2, p.ActiveItemCooldown);
		Assert.True(p._PlayerItems.ActiveItemReady.activeSelf);
		Harness.Frames(15);
		// Fifteen frames after showing, the marker's scale has settled at one; 120 frames later
		// the marker hides again.
		Assert.Equal(Vector3.one, p._PlayerItems.ActiveItemReady.transform.localScale);
		Harness.Frames(120);
		Assert.False(p._PlayerItems.ActiveItemReady.activeSelf);
	}

	[Fact]
	public void AutoFireShootsAtAVisibleEnemyInRange()
	{
		Player p = P4.Run("Room_ItemMachine");
		// No item is given: an enemy 10 units to the right already draws a shot in the first
		// frame.
		EnemyVars enemy = P4.Enemy(p.transform.position + new Vector3(10f, 0f, 0f));
		Harness.Frames(1);
		Missile m = P4.All<Missile>().Single();
		Assert.Equal((p._PhotonView.viewID, p._PlayerStats.Damage, p._PlayerStats.ShotSpeed), (m.PlayerID, m.Damage, m.ShotSpeed));
		Assert.True(m.TargetDir.x > 9f, "aimed at the enemy");
		// ShotsFired is a PlayerPrefs counter; 90 frames at the base fire rate add 5 shots.
		int shots = PlayerPrefs.GetInt("ShotsFired");
		Harness.Frames(90);
		Assert.Equal(shots + 5, PlayerPrefs.GetInt("ShotsFired"));

		// A 1×10×10 box halfway to the enemy blocks the view, and no shot is expected in the next
		// 60 frames.
		GameObject wall = new GameObject("Wall");
		wall.transform.position = p.transform.position + new Vector3(5f, 0f, 0f);
		wall.AddComponent<BoxCollider>().size = new Vector3(1f, 10f, 10f);
		shots = PlayerPrefs.GetInt("ShotsFired");
		Harness.Frames(60);
		Assert.Equal(shots, PlayerPrefs.GetInt("ShotsFired"));
	}

	[Fact]
	public void ShotAbilitiesAddMissilesAndHoming()
	{
		Player p = P4.Run("Room_ItemMachine");
		P4.Items("DoubleShots", "TripleShots", "HomingShots");
		EnemyVars enemy = P4.Enemy(p.transform.position + new Vector3(10f, 0f, 0f));
		Harness.Frames(1);
		Missile[] shots = P4.All<Missile>();
		// One base shot plus the two shot abilities make 4 missiles, and HomingShots gives each of
		// them the enemy's first hitbox as its Target.
		Assert.Equal(4, shots.Length);
		Assert.All(shots, m => Assert.Same(enemy.HitBox_List[0], m.Target));
	}

	[Fact]
	public void ElectricFieldFireFeetAndDroneActForTheirHolder()
	{
		Player p = P4.Run("Room_ItemMachine");
		P4.Items("ElectricField", "FireFeet", "Drone_001");
		EnemyVars enemy = P4.Enemy(p.transform.position + new Vector3(3f, 0f, 0f));
		// P4.Frames deletes the player's missiles every frame, so the enemy's loss from 100 to
		// 99.4 HP over 13 frames comes from the field and the feet alone.
		P4.Frames(13);
		Assert.True(p._PlayerItems.ElectricField_GameObject.activeSelf);
		Assert.Equal(99.4f, enemy.HP, 3);
		Drone1 drone = P4.All<Drone1>().Single();
		Assert.Same(p.transform, drone.ToFollow);

		// Removing the enemy keeps further damage and shots out of the walking and following
		// checks.
		Object.Destroy(enemy.gameObject);
		Harness.Hold(KeyCode.LeftArrow, 30);
		Assert.True(P4.All<FireFeet>().Length > 5);
		Harness.Frames(60);
		// RelPos is the drone's offset from the player it follows; after 60 still frames the drone
		// must sit within 0.1 of that point.
		Assert.True(Vector3.Distance(p.transform.position + drone.RelPos, drone.transform.position) < 0.1f, "the drone follows");
	}

	[Fact]
	public void TimedStacksExpireAndTheStatsAreRebuilt()
	{
		Player p = P4.Run("Room_ItemMachine");
		P4.Items("Furious", "ToughCoins", "CritRing");
		Harness.Frames(1);
		float damage = p._PlayerStats.Damage, fireRate = p._PlayerStats.FireRate;
		(p.FuriousStacks, p.ToughCoinsStacks, p.CritRing_FireRateScale) = (2, 1, 0.5f);
		p.FuriousTimer = p.ToughCoinsTimer = p.CritRing_Timer = 0.5f;
		// SetStats rebuilds the stats from these values: 2 Furious stacks and 1 ToughCoins stack
		// together add 0.75 damage, and a CritRing scale of 0.5 adds 0.5 fire rate.
		p._PlayerStats.SetStats(false);
		Assert.Equal(damage + 0.75f, p._PlayerStats.Damage, 3);
		Assert.Equal(fireRate + 0.5f, p._PlayerStats.FireRate, 3);
		// All three timers are 0.5 s; 35 frames pass them, after which the stacks are 0 and the
		// stats are back at their starting values.
		Harness.Frames(35);
		Assert.Equal(0, p.FuriousStacks + p.ToughCoinsStacks);
		Assert.Equal(damage, p._PlayerStats.Damage, 3);
		Assert.Equal(fireRate, p._PlayerStats.FireRate, 3);
	}

	[Fact]
	public void ShowStatsKeyFillsThePopupWhichGoesAfter3Seconds()
	{
		Player p = Play.StartInHub();
		P4.Items("Malbyte", "DamageUp");
		Harness.Press(KeyCode.Tab);
		Assert.True(p._PlayerItems.ShowStats.activeSelf);
		// Items: 1 is expected although two IDs were set; the SetStats test below also counts one
		// item fewer than it lists.
		Assert.Equal("Player Name: P1\nItems: 1\nCoins: 0\nBombs: 1\nHealth: ®®®®®®\n\n", p._PlayerItems.ShowStats.GetComponent<TextMesh>().text);
		// The popup goes around the 3 s mark of 180 frames: it is still shown at 170 frames and
		// gone at 185, and Tab brings it back at once.
		Harness.Frames(170);
		Assert.Contains("Player Name: P1", Harness.Screen());
		Harness.Frames(15);
		Assert.DoesNotContain("Player Name: P1", Harness.Screen());
		Harness.Press(KeyCode.Tab);
		Assert.Contains("Player Name: P1", Harness.Screen());
	}

	[Fact]
	public void SetStatsAddsMultipliesAndCountsItemsAndIngameGuiShowsIt()
	{
		Player p = P4.Run("Room_ItemMachine");
		// Health 9 and MoveSpeed 0 are written before the items; once the items are set, Health is
		// expected as 6 and MoveSpeed as 0.25.
		P4.Set("Health", 9);
		P4.Set("MoveSpeed", 0f);
		P4.Items("DamageUp", "DamageUp", "DamageMultiplierUp", "ExtraJump", "ExtraJump", "DamageBoost", "Malbyte");
		PlayerStats s = p._PlayerStats;
		// 3.125 is 2.5 × 1.25 with the x1.25 multiplier the screen shows; the +1.625 there is the
		// gain over a base of 3.125 − 1.625 = 1.5.
		Assert.Equal(3.125f, s.Damage, 4);
		Assert.Equal(0.25f, s.MoveSpeed);
		// Two ExtraJump IDs count 2 in AbilitiesCount, DamageBoost becomes the active item with
		// its icon texture set, and the seven IDs give an ItemsCount of 6.
		Assert.Equal((true, 2, "DamageBoost", 6, 6), (s.ExtraJump, s.AbilitiesCount["ExtraJump"], s.CurrentActiveItem, s.ItemsCount, s.Health));
		Assert.NotNull(s.ActiveItemTex);
		Harness.Frames(1);
		// The in-game GUI needs one frame to draw the damage line with its multiplier and its
		// green gain.
		Assert.Contains("Damage: 3.125 (x1.25)<color=#00CC00FF> +1.625</color>", Harness.Screen());
	}
}
