/*
 * Drops removes, every frame, each Missile that has a _PlayerScript and records the HP lost per
 * change, so the losses it reports come from the item objects under test. Each test gives a set of
 * items, puts an enemy at an offset from the player, and compares each loss with the player's
 * damage, a fixed value or a first measured hit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The objects that followers, orbiters and drones spawn hurt enemies without the player's own shots.</summary>
public class FollowerTests
{
	[Fact]
	public void FollowersOrbitersFieldAndFlamesHurtEnemiesInReach()
	{
		Player p = P4.Run("Room_ItemMachine");
		Vector3 at = p.transform.position;
		float dmg = p._PlayerStats.Damage;

		P4.Items("KamikazeBomb");
		Harness.Frames(1);
		MeleeDrone bomb = P4.All<MeleeDrone>().Single();
		EnemyVars e = P4.Enemy(at + new Vector3(6f, 0f, 0f));
		// The bomb hits once for 5, goes, and a new MeleeDrone takes its place.
		Assert.Equal(new[] { 5f }, Drops(e, 100));
		Assert.True(bomb == null, "it blew up and went");
		Assert.NotSame(bomb, P4.All<MeleeDrone>().Single());

		P4.Items("MeleeDrone");
		Harness.Frames(1);
		MeleeDrone drone = P4.All<MeleeDrone>().Single();
		Assert.False(drone.Explodes);
		Assert.Equal(new[] { dmg }, Drops(e, 100));
		// After hitting for the player's damage, the drone returns to RelPos near the player.
		Assert.True(Vector3.Distance(p.transform.position + drone.RelPos, drone.transform.position) < 1f, "it flew back");
		Assert.Equal(new[] { dmg }, Drops(e, 60));

		Object.Destroy(e.gameObject);
		e = P4.Enemy(at + new Vector3(3f, 0f, 0f));
		P4.Items("SpinningMace");
		List<float> drops = Drops(e, 130);
		// The mace circles 3 units from the player.
		Assert.Equal(3f, Vector3.Distance(p._PlayerItems.SpinningMace_GameObject.transform.position, p.transform.position), 3);
		Assert.NotEmpty(drops);
		Assert.All(drops, d => Assert.Equal(dmg, d, 3));

		P4.Items("WhimsicalStar");
		Harness.Frames(2);
		Assert.False(p._PlayerItems.SpinningMace_GameObject.activeSelf);
		WhimsicalStar[] stars = p._PlayerItems.WhimsicalStar_List.Select(s => s.GetComponent<WhimsicalStar>()).ToArray();
		float[] angles = stars.Select(s => Mathf.Atan2(s.transform.position.y - p.transform.position.y, s.transform.position.x - p.transform.position.x) * Mathf.Rad2Deg).ToArray();
		for (int i = 1; i < 4; i++)
			Assert.Equal(90f * i, Mathf.Repeat(angles[i] - angles[0], 360f), 1);
		drops = Drops(e, 130);
		Assert.True(drops.Count >= 2);
		// Several stars can hit in one frame, so each loss is a whole multiple of the damage.
		Assert.All(drops, d => Assert.Equal(0f, d % dmg, 3));

		Object.Destroy(e.gameObject);
		e = P4.Enemy(at + new Vector3(4f, 0f, 0f));
		P4.Items("ElectricField");
		// One field does not reach 4 units; four fields do, and their scale is 6.4.
		Assert.Empty(Drops(e, 30));
		P4.Items("ElectricField", "ElectricField", "ElectricField");
		Assert.NotEmpty(Drops(e, 30));
		Assert.Equal(6.4f, p._PlayerItems.ElectricField_GameObject.transform.localScale.x, 3);

		Object.Destroy(e.gameObject);
		P4.Items("FireFeet");
		Harness.Hold(KeyCode.RightArrow, 40);
		FireFeet flame = P4.All<FireFeet>().OrderBy(f => f.transform.position.x).First();
		// The enemy is placed 1.3 above the leftmost flame.
		e = P4.Enemy(flame.transform.position + Vector3.up * 1.3f);
		drops = Drops(e, 60);
		Assert.NotEmpty(drops);
		Assert.All(drops, d => Assert.Equal(flame.Dmg, d, 3));
		Combat.Until(() => flame == null, 240);
		Assert.True(flame == null, "the flame went out");
	}

	[Fact]
	public void DronesShootTheNearestEnemyHarderWhenUpgradedAndDrone101WhereDropped()
	{
		Player p = P4.Run("Room_ItemMachine");
		EnemyVars e = P4.Enemy(p.transform.position + new Vector3(6f, 0f, 0f));
		float hit = 0f;
		foreach (string drone in new[] { "Drone_001", "Drone_113", "Drone_303" })
		{
			P4.Items(drone);
			List<float> drops = Drops(e, 90);
			Assert.NotEmpty(drops);
			// Each drone's first hit is the reference for that drone; the last one, Drone_303's,
			// is kept for the upgrade check.
			hit = drops[0];
			Assert.All(drops, d => Assert.Equal(hit, d, 3));
		}
		Assert.True(hit > 0f);

		P4.Items("Drone_001", "DroneUpgrade");
		Assert.True(P4.All<Drone1>().Single()._PlayerScript._PlayerStats.DroneUpgrade);
		// The upgrade makes each hit 1.5 times the last reference.
		Assert.All(Drops(e, 90), d => Assert.Equal(hit * 1.5f, d, 3));

		P4.Items();
		Vector3 spot = e.transform.position + new Vector3(-4f, 3f, 0f);
		p._PhotonView.RPC("DoDrone_101", PhotonTargets.All, spot);
		Drone_101 dropped = P4.All<Drone_101>().Single();
		Assert.NotEmpty(Drops(e, 120));
		Assert.Equal(spot, dropped.transform.position);
		Combat.Until(() => dropped == null, 600);
		Assert.True(dropped == null, "it left");
	}

	/// <summary>Frames without the player's own shots (those carry their player as _PlayerScript); the HP lost at each drop.</summary>
	static List<float> Drops(EnemyVars e, int frames)
	{
		List<float> drops = new List<float>();
		float hp = e.HP;
		for (int i = 0; i < frames; i++)
		{
			Harness.Frames(1);
			foreach (Missile m in P4.All<Missile>())
				if (m._PlayerScript != null)
					Object.DestroyImmediate(m.gameObject);
			if (e != null && e.HP != hp)
				drops.Add(hp - (hp = e.HP));
		}
		return drops;
	}
}
