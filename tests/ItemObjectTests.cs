/*
 * Checks that the bomb and the objects items spawn hurt enemies and then go, in the
 * Room_ItemMachine run that P4 starts. The player's own Missile shots are destroyed after each
 * press and each frame Until steps, so HP lost comes from the item objects. Hurts gives one item,
 * waits for its object, takes the item away, waits for the object to go and then compares HP. Gone
 * counts distinct homing missiles of one prefab until none remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The bomb and the objects that items spawn act on an enemy (the player's own shots removed) and go.</summary>
public class ItemObjectTests
{
	[Fact]
	public void BombKillsBombsInstakillEnemiesAndHurtsABossAfterItsFuse()
	{
		Player p = P4.Run("Room_ItemMachine");
		// E drops the bomb. The jumpy enemy 2 to the right and the boss 2 to the left are in
		// reach, and the one 6 away must stay untouched.
		Press(KeyCode.E);
		Bomb bomb = P4.All<Bomb>().Single();
		EnemyVars jumpy = P4.Enemy(p.transform.position + new Vector3(2f, 0f, 0f));
		EnemyVars boss = P4.Enemy(p.transform.position + new Vector3(-2f, 0f, 0f));
		EnemyVars far = P4.Enemy(p.transform.position + new Vector3(6f, 0f, 0f));
		boss.IsBoss = true;
		float damage = bomb.Damage;
		// At 50 frames the fuse still burns. By 62 the bomb is gone, the plain enemy is killed
		// outright and the boss is down by exactly the bomb's Damage.
		P4.Frames(50);
		Assert.Equal(100f, jumpy.HP);
		P4.Frames(12);
		// Unity's overloaded == makes a destroyed object equal null.
		Assert.True(jumpy == null && bomb == null);
		Assert.Equal(100f - damage, boss.HP);
		Assert.Equal(100f, far.HP);
	}

	[Fact]
	public void HomingMissilesClimbSteerToTheEnemyExplodeAndGo()
	{
		Player p = P4.Run("Room_ItemMachine");
		P4.Items("HomingMissile", "SuperMissile", "MissileMadness");
		EnemyVars enemy = P4.Enemy(p.transform.position + new Vector3(8f, 0f, 0f));
		HomingMissile1 missile = Until(() => Find("NewHomingMissile"), 120);
		HomingMissile1 super = Until(() => Find("SuperMissile"), 120);
		Assert.Same(enemy.HitBox_List[0], missile.Target);
		Assert.True(super.Size > missile.Size && super.transform.localScale.x > missile.transform.localScale.x);
		float damage = missile.Damage + super.Damage, y = missile.transform.position.y;
		P4.Frames(10);
		Assert.True(missile.transform.position.y > y + 2f, "it climbs first");
		int small = 0;
		// Until reads each frame's shots with HomingShots set before NoShots destroys them, so
		// each small missile is counted once, six in all.
		Until(() => { small += P4.All<Missile>().Count(m => m.HomingShots); return missile == null && super == null; }, 300);
		// Clearing the items stops new missiles before HP is compared.
		P4.Items();
		P4.Frames(2);
		Assert.Equal(100f - damage, enemy.HP);
		Assert.Equal(6, small);

		P4.Items("MissileBarrage");
		p.ActiveItemCooldown = 2;
		P4.Frames(1);
		float hp = enemy.HP;
		Press(KeyCode.Q);
		Assert.Equal(15, Gone("MissileBarrage"));
		// Each of the 15 barrage missiles takes 2 HP.
		Assert.Equal(hp - 15 * 2f, enemy.HP);

		UnityEngine.Object.Destroy(enemy.gameObject);
		P4.Items("MissileBoots");
		// Player 0 is lifted 9 units over the enemy and holds Down. By the time the boots missile
		// appears, the enemy has lost exactly the player's Damage, and each boots missile then
		// takes 2 more.
		P4.To(p, p.transform.position + Vector3.up * 9f);
		enemy = P4.Enemy(new Vector3(p.transform.position.x, 1f, p.transform.position.z));
		EngineHost.SetKey(KeyCode.DownArrow, true);
		Until(() => Find("MissileBoots"), 60);
		EngineHost.SetKey(KeyCode.DownArrow, false);
		hp = enemy.HP;
		Assert.Equal(100f - p._PlayerStats.Damage, hp, 3);
		int boots = Gone("MissileBoots");
		Assert.InRange(boots, 2, 3);
		Assert.Equal(hp - boots * 2f, enemy.HP, 3);
	}

	[Fact]
	public void ThrownAndFlyingObjectsHurtTheEnemyAndGo()
	{
		Player p = P4.Run("Room_ItemMachine");
		// Above the player: a grenade is only thrown with no Default within 2 of the point 4 ahead.
		EnemyVars enemy = P4.Enemy(p.transform.position + new Vector3(6f, 4f, 0f));
		Hurts<TNT>("TNT", enemy);
		Hurts<Grenade>("Grenade", enemy);
		Hurts<ItemBall>("SpikedBall", enemy);
		Hurts<ItemBall>("PlasmaGun", enemy);
		Hurts<Cacophony>("Cacophony", enemy);
		Hurts<ElectricGun>("ElectricGun", enemy);

		UnityEngine.Object.Destroy(enemy.gameObject);
		enemy = P4.Enemy(p.transform.position + new Vector3(2.5f, 0f, 0f));
		// The act jumps twice, 8 frames apart, for ExplosivePooper, with the enemy moved to 2.5
		// ahead on the ground.
		Hurts<ExplosivePooper>("ExplosivePooper", enemy, () => { Press(KeyCode.Space); P4.Frames(8); Press(KeyCode.Space); });
	}

	/// <summary>With only the item held, its object comes, lowers the enemy's HP and goes.</summary>
	static void Hurts<T>(string item, EnemyVars enemy, Action act = null) where T : Component
	{
		P4.Items(item);
		float hp = enemy.HP;
		act?.Invoke();
		// Each wait is bounded by 600 frames, and the item name is the failure message.
		Assert.True(Until(() => P4.All<T>().Length > 0, 600), item);
		P4.Items();
		Assert.True(Until(() => P4.All<T>().Length == 0, 600), item + " goes");
		// 40 frames let damage from the departing object land before HP is compared.
		P4.Frames(40);
		Assert.True(enemy.HP < hp, item + " hurts");
	}

	static HomingMissile1 Find(string prefab)
	{
		return P4.All<HomingMissile1>().FirstOrDefault(m => m.name.StartsWith(prefab));
	}

	/// <summary>Frames until no missile of that prefab is left, and two more; how many there were.</summary>
	static int Gone(string prefab)
	{
		HashSet<HomingMissile1> seen = new HashSet<HomingMissile1>();
		// The set keeps missiles that already exploded in the count. Requiring one seen stops the
		// wait from ending before the first spawns.
		Until(() => { seen.UnionWith(P4.All<HomingMissile1>().Where(m => m.name.StartsWith(prefab))); return seen.Count > 0 && Find(prefab) == null; }, 600);
		P4.Frames(2);
		return seen.Count;
	}

	static void Press(KeyCode key)
	{
		Harness.Press(key);
		NoShots();
	}

	/// <summary>Frames until found; the player's shots are removed after each (found sees them first).</summary>
	static T Until<T>(Func<T> found, int frames)
	{
		T value = found();
		// Stops on the first value that is neither null nor false, so one helper serves bool
		// conditions and lookups. After the limit the last value is returned for the caller to
		// assert.
		for (int i = 0; i < frames && (value == null || value.Equals(false)); i++)
		{
			Harness.Frames(1);
			value = found();
			NoShots();
		}
		return value;
	}

	static void NoShots()
	{
		foreach (Missile m in P4.All<Missile>())
			UnityEngine.Object.DestroyImmediate(m.gameObject);
	}
}
