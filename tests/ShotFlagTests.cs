/*
 * Checks what item effects do when a shot kills, a player stomps, a coin is used, a crit lands or
 * a shot misses: stack counters, stat changes, spawned missiles, healing and bombs. It also checks
 * that shots arc and that shot flags change damage, split and explode. Until drives the frame loop
 * in every test that waits for a result, and the last test uses Small and Angle to inspect split
 * fragments.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What a kill, a coin, a crit and a miss set off, and the flags a shot is handed.</summary>
public class ShotFlagTests
{
	/// <summary>
	/// Split fragments are told apart from full-size shots by a DefaultSize.x below 1.
	/// </summary>
	static Missile[] Small()
	{
		return P4.All<Missile>().Where(m => m.DefaultSize.x < 1f).ToArray();
	}

	/// <summary>
	/// Gives the angle in degrees from the arccosine of the normalized dot product, so (1,0,0) and
	/// (0,1,0) give acos(0) = 90.
	/// </summary>
	static double Angle(Vector3 a, Vector3 b)
	{
		return System.Math.Acos((a.x * b.x + a.y * b.y + a.z * b.z) / (a.magnitude * b.magnitude)) * 180.0 / System.Math.PI;
	}

	/// <summary>
	/// Advances one frame at a time, for at most frames frames, stopping early once done holds. The
	/// final assert fails the test if the limit runs out first.
	/// </summary>
	static void Until(System.Func<bool> done, int frames)
	{
		for (int i = 0; i < frames && !done(); i++)
			Harness.Frames(1);
		Assert.True(done());
	}

	[Fact]
	public void AKillSetsOffTheKillersItems()
	{
		Player p = P4.Run("Room_ItemMachine");
		P4.Items("Furious", "ExplodeOnKill", "DarkMissiles");
		float damage = p._PlayerStats.Damage;
		EnemyVars shot = P4.Enemy(p.transform.position + new Vector3(10f, 0f, 0f));
		EnemyVars near = P4.Enemy(p.transform.position + new Vector3(12f, 3f, 0f));
		shot.HP = 0.1f;
		// Unity's overloaded == is true for a destroyed object, so this waits for the kill.
		Until(() => shot == null, 60);
		Assert.Equal((1, damage + 0.25f), (p.FuriousStacks, p._PlayerStats.Damage));
		Missile[] dark = P4.All<Missile>().Where(m => m._Color == new Color(0.5f, 0f, 0.5f)).ToArray();
		Assert.Equal(3, dark.Length);
		Assert.Contains(dark, m => m.Target == near.HitBox_List[0]);
		P4.Frames(60);
		// Enemies start at 100 HP, so this needs at least 6 damage from the blast.
		Assert.True(near.HP <= 94f, "the kill explodes on the enemy next to it");
		P4.Frames(150);
		// After 210 frames both the stack and the damage bonus have expired.
		Assert.Equal((0, damage), (p.FuriousStacks, p._PlayerStats.Damage));

		P4.Items("ExtraBombs", "KillsHeal", "ExtraHearts", "Drone_101");
		P4.Set("Health", 1);
		Vector3 far = p.transform.position + new Vector3(0f, 0f, 50f);
		int bombs = (int)Play.Mine("Bombs"), rises = 0;
		// Without the player's view ID the kill is not credited to the player, so health stays at
		// 1 and bombs do not change.
		P4.Enemy(far).DealDamage(1000f);
		Assert.Equal((1, bombs), (P4.Health, (int)Play.Mine("Bombs")));
		for (int i = 0; i < 40; i++)
		{
			P4.Enemy(far).DealDamage(1000f, p._PhotonView.viewID);
			// Adds each rise, so a single kill that gives two bombs counts as 2.
			rises += (int)Play.Mine("Bombs") - bombs;
			bombs = (int)Play.Mine("Bombs");
		}
		Assert.InRange(rises, 2, 30);
		Assert.Equal(Play.Mine("HealthMax"), P4.Health);
		Assert.NotEmpty(P4.All<Drone_101>());
	}

	[Fact]
	public void AStompKillRaisesTheStompersFuriousStacks()
	{
		Player p = P4.Run("Room_ItemMachine");
		P4.Items("Furious");
		// The player starts 9 units above an enemy at y = 1, and holding down makes the landing
		// kill it.
		P4.To(p, p.transform.position + Vector3.up * 9f);
		EnemyVars enemy = P4.Enemy(new Vector3(p.transform.position.x, 1f, p.transform.position.z));
		enemy.HP = 1f;
		EngineHost.SetKey(KeyCode.DownArrow, true);
		Until(() => enemy == null, 60);
		EngineHost.SetKey(KeyCode.DownArrow, false);
		Assert.Equal(1, p.FuriousStacks);
	}

	[Fact]
	public void ACoinACritAndAMissStartTheirTimedStacks()
	{
		Player p = P4.Run("Room_ItemMachine");
		P4.Items("ToughCoins", "CritRing", "DeterminedShots");
		P4.Set("Coins", 1);
		float damage = p._PlayerStats.Damage, fireRate = p._PlayerStats.FireRate;
		Harness.Press(KeyCode.C);
		Until(() => p.ToughCoinsStacks == 1, 200);
		// The coin count is still 1, and damage has risen by 0.25.
		Assert.Equal((1, damage + 0.25f), ((int)Play.Mine("Coins"), p._PlayerStats.Damage));

		EnemyVars enemy = P4.Enemy(p.transform.position + new Vector3(10f, 0f, 0f));
		Harness.Frames(1);
		// Destroying the target right after the shot is fired turns that shot into a miss.
		Object.DestroyImmediate(enemy.gameObject);
		Assert.Equal(0, p.DoDeterminedShots);
		Until(() => p.DoDeterminedShots == 2, 60);
		Assert.Equal(0f, p.CritRing_Timer);
		enemy = P4.Enemy(p.transform.position + new Vector3(10f, 0f, 0f));
		Until(() => p.CritRing_Timer > 0f, 30);
		Assert.Equal(fireRate + 0.5f, p._PlayerStats.FireRate, 3);
		// The determined shots left fell below 2, so the crit consumed one of them.
		Assert.True(p.DoDeterminedShots < 2, "the crit was a determined shot");
	}

	[Fact]
	public void ShotsArcAndTheirFlagsHitHarderExplodeSplitAndPop()
	{
		Player p = P4.Run("Room_ItemMachine");
		// With crits off, the hit deals exactly the base damage.
		P4.Set("CritChance", 0f);
		float damage = p._PlayerStats.Damage;
		EnemyVars shot = P4.Enemy(p.transform.position + new Vector3(10f, 0f, 0f));
		EnemyVars behind = P4.Enemy(p.transform.position + new Vector3(12.5f, 0f, 0f));
		Harness.Frames(1);
		Missile m = P4.All<Missile>().Single();
		Vector3 a = m.transform.position;
		Harness.Frames(1);
		Vector3 b = m.transform.position;
		Harness.Frames(1);
		// The vertical step shrinks by more than 0.01 per frame, which shows downward
		// acceleration.
		Assert.True((b - a).y - (m.transform.position - b).y > 0.01f, "the shot arcs down");
		Until(() => shot.HP < 100f, 30);
		Assert.Equal(100f - damage, shot.HP, 3);

		P4.Items("ShortRangePowerShots");
		float hp = shot.HP;
		Until(() => shot.HP < hp, 30);
		Assert.InRange(hp - shot.HP, damage * 1.5f, damage * 2f);

		P4.Items("SplitShots", "PlopShots", "ExplodingShots");
		// Waits 20 frames first, so the measured hit comes from a shot fired with the new flags.
		P4.Frames(20);
		hp = shot.HP;
		Until(() => shot.HP < hp, 30);
		Assert.Equal(6, Small().Length);
		// At least two fragments must leave 40 degrees apart, within 0.01.
		Assert.Contains(Small(), x => Small().Any(y => System.Math.Abs(Angle(x.TargetDir, y.TargetDir) - 40.0) < 0.01));
		Harness.Frames(1);
		// The enemy behind stands 2.5 units past the one hit, so one frame is enough for the blast
		// to reach it.
		Assert.True(behind.HP < 100f, "the explosion reaches the enemy behind");
	}
}
