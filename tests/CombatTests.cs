/*
 * Reaches rooms the way a player does: Combat.Run drives the menu and run portal by key input, and
 * Combat.Enter then teleports every local player by RPC. Enemies and effect objects are found by
 * polling with Combat.Until, which steps one frame at a time until its getter returns something
 * that is neither null nor false. Items come from writing the player's ItemList room property.
 * Stake, poison and split tests call Run, give the items and only then Enter with run false,
 * because Enter with run true boots again and so resets them. Timed effects are measured by
 * stepping single frames and recording each HP change through HpDrops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Enemy HP labels, the snake, shots, stakes, poison, paint, the stacking popup, the split challenge.</summary>
public class CombatTests
{
	[Fact]
	public void EnemyHpLabelShowsTheHpAboveTheHitboxAndPulses()
	{
		LevelSettings room = Combat.Enter("Room_Split");
		EnemyVars dog = Combat.Enemy(room, "dog");
		EnemyHP label = dog.GetComponentsInChildren<EnemyHP>()[0];
		Harness.Frames(1);
		// Before the dog is active, its label has zero scale.
		Assert.Equal(Vector3.zero, label.transform.localScale);
		Combat.Until(() => dog.IsActive, 300);
		Harness.Frames(60);
		// The leading newline sits where additional text goes, as the glitch test shows with
		// "Big\n".
		Assert.Equal("\n4", label._TextMesh.text);
		Assert.True(label.transform.localScale.x > 0.9f);
		// The label sits 0.7 above the top of the first hitbox's collider, compared to 3 decimals.
		Assert.Equal(dog.HitBox_List[0].GetComponent<Collider>().bounds.max.y + 0.7f, label.transform.position.y, 3);
		Vector3 size = label._TextMesh.transform.localScale;
		dog.DealDamage(1.25f);
		Harness.Frames(1);
		// 4 − 1.25 = 2.75 is shown as "2", then ",75" in size 30.
		Assert.Equal("\n2<size=30>,75</size>", label._TextMesh.text);
		// A hit pulses the text past 1.5 times its size; by 240 frames later it is back.
		Assert.True(label._TextMesh.transform.localScale.x > size.x * 1.5f);
		Harness.Frames(240);
		Assert.Equal(size.x, label._TextMesh.transform.localScale.x, 2);
		dog.IsBoss = true;
		Harness.Frames(1);
		// Making the enemy a boss removes the label within one frame.
		Assert.True(label == null);
	}

	[Fact]
	public void EnemyHpLabelShowsDotsAndGlitchTextAndGoesWithoutEnemyVars()
	{
		LevelSettings room = Combat.Enter("Room_Split");
		EnemyVars dog = Combat.Enemy(room, "dog");
		EnemyHP label = dog.GetComponentsInChildren<EnemyHP>()[0];
		Harness.Frames(1);
		dog.HP = 0f;
		Harness.Frames(1);
		// Zero HP shows one to three dots, so any of these is accepted.
		Assert.Contains(label._TextMesh.text, new[] { "\n. . .", "\n. .", "\n." });
		label.DoGlitchHP = true;
		label._AdditionalText = "Big";
		Harness.Frames(1);
		// Substring(4) skips "Big\n" and leaves the glitch text.
		Assert.Contains(label._TextMesh.text.Substring(4), new[] { "???", "????", "(/&R", "?)=(/%", "§$HZ", "8&$G&", ":)", "1337", "=?=/&", "!85/&", ")(/(/&$%" });
		Assert.StartsWith("Big\n", label._TextMesh.text);
		// Only the EnemyVars component is destroyed, not the object, and the label goes with it.
		UnityEngine.Object.Destroy(dog);
		Harness.Frames(2);
		Assert.True(label == null);
	}

	[Fact]
	public void SnakeCrawlsItsRoomsGridAndDiesAt15Damage()
	{
		LevelSettings room = Combat.Enter("Room_Lava");
		foreach (string name in new[] { "jumpy", "fly" })
			Combat.Enemy(room, name).DealDamage(100f);
		EnemyVars snake = Combat.Enemy(room, "snake");
		Harness.Frames(1);
		Assert.Equal(15f, snake.HP);
		// After its base 15 HP is checked, HP is raised so the snake survives the crawl.
		snake.HP = 1000f;
		// The grid is stored per room under "1_" plus Zpos, and the cell of every enemy spawn
		// point must be in it.
		HashSet<Vector3> grid = (HashSet<Vector3>)Snake.SavedTravelPoints["1_" + room.Zpos];
		foreach (Vector2 point in room.EnemySpawnPoints)
			Assert.Contains(Combat.Cell(point, room.Zpos), grid);
		Vector3 last = snake.transform.position;
		Harness.Frames(150);
		// Over these 150 frames the snake does not move.
		Assert.Equal(last, snake.transform.position);
		Combat.Until(() => snake.IsActive, 60);
		HashSet<Vector3> dirs = new HashSet<Vector3>();
		for (int i = 0; i < 400; i++)
		{
			Harness.Frames(1);
			Vector3 pos = snake.transform.position, step = pos - last;
			last = pos;
			Assert.Contains(Combat.Cell(pos, room.Zpos), grid);
			if (step == Vector3.zero)
				continue;
			// Each moving frame covers 10/60 of a unit.
			Assert.Equal(10f / 60f, step.magnitude, 3);
			// Scaling by 6 turns a step of 10/60 into a unit direction, e.g. a rightward step
			// gives (1,0,0).
			dirs.Add(new Vector3(Mathf.Round(step.x * 6f), Mathf.Round(step.y * 6f), 0f));
		}
		Assert.True(dirs.Count >= 2, "it turns");
		int count = room.EnemyCount;
		// Damage equal to its HP removes it within a frame and lowers EnemyCount by one.
		snake.DealDamage(snake.HP);
		Harness.Frames(1);
		Assert.True(snake == null);
		Assert.Equal(count - 1, room.EnemyCount);
	}

	[Fact]
	public void AutoFiredShotLowersTheEnemysHpByThePlayersDamage()
	{
		LevelSettings room = Combat.Enter("Room_Split");
		EnemyVars dog = Combat.Enemy(room, "dog");
		Player player = MainNetwork.MyPlayerScript;
		Combat.Teleport(player, new Vector3(20f, 1f, room.Zpos));
		Missile shot = Combat.Until(() => UnityEngine.Object.FindObjectsOfType<Missile>().FirstOrDefault(), 60);
		float hp = dog.HP, damage = shot.Damage;
		// A crit multiplies the player's damage by 1.5.
		Assert.Equal(player._PlayerStats.Damage * (shot.DoCrit ? 1.5f : 1f), damage, 3);
		Combat.Until(() => shot == null, 20);
		Assert.True(shot == null);
		Assert.Equal(hp - damage, dog.HP, 3);
	}

	[Fact]
	public void PiercingShotFliesThroughUntilItsRangeIsSpentAndElectricShotSparks()
	{
		LevelSettings room = Combat.Enter("Room_Split");
		EnemyVars dog = Combat.Enemy(room, "dog");
		Player player = MainNetwork.MyPlayerScript;
		Combat.Give(player, "PiercingShots", "ElectricShots");
		Combat.Teleport(player, new Vector3(20f, 1f, room.Zpos));
		// With this much HP, the dog outlives the piercing shot.
		dog.HP = 100f;
		Missile shot = Combat.Until(() => UnityEngine.Object.FindObjectsOfType<Missile>().FirstOrDefault(), 60);
		Vector3 start = shot.transform.position, end = start;
		float hp = dog.HP, damage = shot.Damage;
		Assert.True(shot.PiercingShots);
		bool spark = false;
		for (int i = 0; i < 60 && shot != null; i++)
		{
			// The position is taken before each frame, so end holds the shot's last position
			// before it went.
			end = shot.transform.position;
			Harness.Frames(1);
			spark |= UnityEngine.Object.FindObjectsOfType<ElectricShots>().FirstOrDefault() != null;
		}
		Assert.True(shot == null);
		// The shot's range is about 30 units.
		Assert.InRange(Vector3.Distance(start, end), 29f, 30.01f);
		// The shot ends more than 10 units beyond the dog on the lower-x side.
		Assert.True(end.x < dog.transform.position.x - 10f);
		Assert.True(dog.HP <= hp - damage + 0.001f);
		Assert.True(spark);
	}

	[Fact]
	public void StakeHitsItsEnemyThreeTimesOnceASecondForHalfTheDamage()
	{
		Combat.Run();
		Combat.Give(MainNetwork.MyPlayerScript, "StakeLauncher");
		LevelSettings room = Combat.Enter("Room_Split", false);
		StakeLauncher stake = Combat.FirstHit<StakeLauncher>(room, out EnemyVars dog);
		Assert.Same(dog.transform, stake._Parent);
		dog.HP = 10f;
		List<float> hits = Combat.HpDrops(dog, 300);
		// Three half-damage hits; Values rounds them to 3 decimals, e.g. damage 2 gives 9, 8, 7.
		Assert.Equal(new[] { 10f - stake.Damage * 0.5f, 10f - stake.Damage, 10f - stake.Damage * 1.5f }, Combat.Values(hits));
		Assert.True(stake == null);
	}

	[Fact]
	public void StakeWaitsWhilePausedAndGoesWithItsEnemy()
	{
		Combat.Run();
		Combat.Give(MainNetwork.MyPlayerScript, "StakeLauncher");
		LevelSettings room = Combat.Enter("Room_Split", false);
		StakeLauncher stake = Combat.FirstHit<StakeLauncher>(room, out EnemyVars dog);
		dog.HP = 10f;
		Harness.Press(KeyCode.Escape);
		Assert.True(MainNetwork.GamePaused);
		// While paused, 180 frames pass and no hit lands.
		Harness.Frames(180);
		Assert.Equal(10f, dog.HP);
		Harness.Press(KeyCode.Escape);
		// Sixty-two frames, just over a second at 60 frames, bring the first half-damage hit.
		Harness.Frames(62);
		Assert.Equal(10f - stake.Damage * 0.5f, dog.HP, 3);
		dog.DealDamage(100f);
		Harness.Frames(1);
		Assert.True(stake == null);
	}

	[Fact]
	public void PoisonCloudDriftsHurtsEveryQuarterSecondAndFades()
	{
		Combat.Run();
		Combat.Give(MainNetwork.MyPlayerScript, "PoisonShots");
		LevelSettings room = Combat.Enter("Room_Split", false);
		PoisonShots cloud = Combat.FirstHit<PoisonShots>(room, out EnemyVars dog);
		dog.HP = 100f;
		Vector3 start = cloud.transform.position;
		List<float> drops = Combat.HpDrops(dog, 235);
		// The cloud drifts one unit per second along Dir, 235/60 ≈ 3.92 units over 235 frames.
		Assert.Equal(0f, Vector3.Distance(cloud.Dir.normalized * (235f / 60f), cloud.transform.position - start), 3);
		// A quarter second is 15 frames, so 235 frames hold 15 or 16 ticks, and 14 to 16 allows
		// for when the first tick falls.
		Assert.InRange(drops.Count, 14, 16);
		for (int i = 1; i < drops.Count; i++)
			Assert.Equal(0.8f, drops[i - 1] - drops[i], 3);
		// The particles are still playing at frame 235 and stopped 10 frames later; the object
		// goes within 60 more.
		Assert.True(cloud.Particles.isPlaying);
		Harness.Frames(10);
		Assert.False(cloud.Particles.isPlaying);
		Combat.Until(() => cloud == null, 60);
	}

	[Fact]
	public void PaintDropsOfAHurtPlayerStainTheFloorWithOneSharedMaterial()
	{
		LevelSettings room = Combat.Enter("Room_Split");
		EnemyVars dog = Combat.Enemy(room, "dog");
		// The dog gets enough HP to survive while the player stands on it.
		dog.HP = 1000f;
		Player player = MainNetwork.MyPlayerScript;
		Combat.Teleport(player, dog.transform.position);
		Combat.Until(() => UnityEngine.Object.FindObjectsOfType<SplashDecal>().FirstOrDefault(), 200);
		Assert.Equal(5, (int)Play.Mine("Health"));
		// One hurt takes Health to 5 and throws six drops.
		Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<SplashDecal>().Length);
		Combat.Until(() => UnityEngine.Object.FindObjectsOfType<SplashDecal>().FirstOrDefault() == null, 600);
		List<Renderer> stains = Combat.Stains();
		Assert.NotEmpty(stains);
		Assert.NotNull(room.WorldAlphaTex);
		foreach (Renderer stain in stains)
		{
			Assert.True(Combat.OnBlock(Combat.Child(room, "Floor"), stain.transform.position));
			// Stains lie 0.05 in front of the room's plane.
			Assert.Equal(room.Zpos + 0.05f, stain.transform.position.z, 3);
			Assert.Same(room.WorldAlphaTex, stain.sharedMaterial.GetTexture("_WorldAlphaTex"));
			// Materials are cached by "1", the Zpos and the color's text, so all stains of one
			// color in a room share one instance.
			Assert.Same(SplashDecal.SharedMaterials["1" + room.Zpos + stain.sharedMaterial.color], stain.sharedMaterial);
			foreach (Renderer other in stains)
				Assert.True(other.sharedMaterial.color != stain.sharedMaterial.color || other.sharedMaterial == stain.sharedMaterial);
		}
	}

	[Fact]
	public void PaintDropInLavaLeavesNoStainButOnTheFloorItDoes()
	{
		LevelSettings room = Combat.Enter("Room_Lava");
		Transform lava = Combat.Child(room, "Lava_Blocks");
		// One drop falls onto lava, the other onto the floor at x 40; only the floor one leaves a
		// stain.
		SplashDecal inLava = Combat.Drop(lava.position + Vector3.up * 3f);
		SplashDecal onFloor = Combat.Drop(new Vector3(40f, 3f, room.Zpos));
		Combat.Until(() => inLava == null && onFloor == null, 120);
		List<Renderer> stains = Combat.Stains();
		Assert.Single(stains);
		Assert.InRange(stains[0].transform.position.x, 39f, 41f);
		Assert.True(Combat.OnBlock(Combat.Child(room, "Floor"), stains[0].transform.position));
	}

	[Fact]
	public void PickingUpAHeldItemPopsItsIconWithTheStackCount()
	{
		Player player = Play.StartInHub();
		Combat.Give(player, "DamageUp");
		int id = ItemList.ItemNameToID("DamageUp");
		PhotonNetwork.InstantiateSceneObject("ItemNew", player.transform.position, Quaternion.identity, 0, new object[] { "ItemID:" + id });
		StackingItemEff popup = player._PlayerItems.StackingItemEff.GetComponent<StackingItemEff>();
		Combat.Until(() => popup.gameObject.activeInHierarchy, 10);
		// The pre-given DamageUp plus the picked one make two entries, shown as "x2".
		Assert.Equal(new short[] { (short)id, (short)id }, (short[])Play.Mine("ItemList"));
		Assert.Equal("x2", popup._Text.text);
		// The text color is (174,190,203)/255 scaled by 0.9.
		Assert.Equal(new Color(174f / 255f, 190f / 255f, 203f / 255f) * 0.9f, popup._Text.color);
		Assert.Same(ItemList.Items[id]["IconTex"], popup.Icon.GetComponent<Renderer>().material.mainTexture);
		Assert.True(popup.transform.position.y > player.transform.position.y);
		float max = 0f;
		// The loop header steps a frame after each sample; the peak scale lies between 1.25 and
		// 1.3.
		for (int i = 0; i < 60; i++, Harness.Frames(1))
			max = Mathf.Max(max, popup.transform.localScale.x);
		Assert.InRange(max, 1.25f, 1.3f);
		Assert.Equal(1f, popup.transform.localScale.x, 2);
		Harness.Frames(62);
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void SplitChallengeCagesTheTopItemHolderUntilTheRoomIsCleared()
	{
		Combat.Run(true);
		Player first = MainNetwork.MyPlayerScript, second = Combat.Local(1);
		// With these lists, the second player is expected to be caged.
		Combat.Give(first, "Malbyte", "Malbyte", "Malbyte");
		Combat.Give(second, "DamageUp");
		LevelSettings room = Combat.Enter("Room_Split", false);
		SplitChallenge challenge = UnityEngine.Object.FindObjectsOfType<SplitChallenge>().FirstOrDefault();
		Harness.Frames(5);
		Assert.Equal(second.GetComponent<PhotonView>().viewID, challenge.PlayerID);
		Harness.Frames(360);
		// The caged player is held 1.7 units from a point 4 above the challenge.
		Assert.Equal(1.7f, Vector3.Distance(second.transform.position, challenge.transform.position + Vector3.up * 4f), 2);
		Assert.True(challenge.Particles.isPlaying);
		// All enemies are killed every 30 frames while waves remain or enemies are alive.
		for (int i = 0; i < 20 && room.EnemyWave < room.EnemyList.Count || room.EnemyCount > 0; i++)
		{
			// The loop walks a copy, so changes to LevelObjects during it cannot break the
			// enumeration.
			foreach (GameObject obj in LevelMaster.LevelObjects.ToArray())
				if (obj != null && obj.GetComponent<EnemyVars>() != null)
					obj.GetComponent<EnemyVars>().DealDamage(1000f);
			Harness.Frames(30);
		}
		Harness.Frames(30);
		// Clearing the room puts the caged player at (40,1) in the room's plane and stops the
		// particles.
		Assert.Equal(new Vector3(40f, 1f, room.Zpos), second.transform.position);
		Assert.False(challenge.Particles.isPlaying);
	}

	[Fact]
	public void SplitChallengeCagedPlayerDiesWithTheLastOtherAndAloneNoneIsCaged()
	{
		Combat.Run(true);
		Player first = MainNetwork.MyPlayerScript, second = Combat.Local(1);
		Combat.Give(second, "DamageUp");
		LevelSettings room = Combat.Enter("Room_Split", false);
		SplitChallenge challenge = UnityEngine.Object.FindObjectsOfType<SplitChallenge>().FirstOrDefault();
		Harness.Frames(30);
		Assert.Equal(second.GetComponent<PhotonView>().viewID, challenge.PlayerID);
		// When the only other player dies, the caged player's Health follows to 0 within two
		// frames.
		Combat.SetRoom(first.GetComponent<PhotonView>().viewID + "Health", 0);
		Harness.Frames(2);
		Assert.Equal(0, (int)Play.Room(second.GetComponent<PhotonView>().viewID + "Health"));

		// Entering again reboots without co-op, and with one player no one is caged (PlayerID −1).
		Combat.Enter("Room_Split");
		Harness.Frames(60);
		Assert.Equal(-1, UnityEngine.Object.FindObjectsOfType<SplitChallenge>().FirstOrDefault().PlayerID);
	}

	[Fact]
	public void SplitNpcFleesPlayersLaughsTauntsAndFliesOffWhenCleared()
	{
		LevelSettings room = Combat.Enter("Room_Split");
		SplitNpc npc = UnityEngine.Object.FindObjectsOfType<SplitNpc>().FirstOrDefault();
		Vector3 start = npc.transform.position;
		Harness.Frames(70);
		Assert.Contains("Your friend wont be able to help you here!! >:D", Harness.Screen());
		// The player lands 3 left of and 5 below the npc's start, and the npc moves away laughing.
		Combat.Teleport(MainNetwork.MyPlayerScript, start + new Vector3(-3f, -5f, 0f));
		Harness.Frames(10);
		Assert.True(Vector3.Distance(npc.transform.position, start) > 1f);
		Assert.True(npc._Animation.IsPlaying("laugh"));
		string[] lines = { "You're are all alone!", "Always share some items!", "Can yo do it!?", "Clear the room and i'll release your friend!" };
		// This allows up to 31 seconds at 60 frames for one of the taunts.
		Assert.True(Combat.Until(() => Array.Exists(lines, l => Harness.Screen().Contains(l)), 1860));
		Combat.Until(() => room.EnemyCount > 0 && room.EnemyWave >= 0, 60);
		float y = npc.transform.position.y;
		foreach (GameObject obj in LevelMaster.LevelObjects.ToArray())
			if (obj != null && obj.GetComponent<EnemyVars>() != null)
				obj.GetComponent<EnemyVars>().DealDamage(1000f);
		Harness.Frames(60);
		// After the clear, the npc rises more than 40 units.
		Assert.True(npc.transform.position.y > y + 40f);
	}
}

/// <summary>Ways into a run room as a player gets there, and looks at what the game made.</summary>
static class Combat
{
	/// <summary>From the boot: the hub (local player 2 switched on in the menu for co-op), then the run portal.</summary>
	public static void Run(bool coop = false)
	{
		Play.StartInHub();
		if (coop)
		{
			foreach (KeyCode key in new[] { KeyCode.Escape, KeyCode.DownArrow, KeyCode.Return, KeyCode.Escape })
			{
				Harness.Press(key);
				Harness.Frames(3);
			}
			Harness.Frames(30);
		}
		// Right is held one frame at a time until the run's first level loads, for at most 600
		// frames.
		Until(() => { Harness.Hold(KeyCode.RightArrow, 1); return LevelMaster.LevelIndex == 1; }, 600);
		Harness.Frames(30);
	}

	/// <summary>Every local player goes to the start of the named room of the run.</summary>
	public static LevelSettings Enter(string name, bool run = true)
	{
		if (run)
			Run();
		LevelSettings room = null;
		// The last match wins; with no match, room stays null and the teleport below throws.
		foreach (LevelSettings settings in LevelMaster._LevelSettings_Hash.Values)
			if (settings.name == name)
				room = settings;
		foreach (MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents)
			Teleport(p._Player, room.StartPoint.position + Vector3.right * 2f * p._Player.LocalPlayer);
		return room;
	}

	public static void Teleport(Player player, Vector3 pos)
	{
		player.GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, pos);
		// One frame lets the RPC take effect.
		Harness.Frames(1);
	}

	public static Player Local(int n)
	{
		foreach (MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents)
			if (p._Player.LocalPlayer == n)
				return p._Player;
		return null;
	}

	public static void Give(Player player, params string[] icons)
	{
		// This replaces the whole ItemList with these IDs rather than appending.
		short[] items = Array.ConvertAll(icons, i => (short)ItemList.ItemNameToID(i));
		SetRoom(player.GetComponent<PhotonView>().viewID + "ItemList", items);
	}

	public static void SetRoom(string key, object value)
	{
		ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
		h.Add(key, value);
		PhotonNetwork.room.SetCustomProperties(h);
	}

	public static T Until<T>(Func<T> found, int frames)
	{
		T value = found();
		// The loop stops on a non-null, non-false value, so it serves object getters and bool
		// conditions alike; on timeout the last value is returned for the caller to assert.
		for (int i = 0; i < frames && (value == null || value.Equals(false)); i++)
		{
			Harness.Frames(1);
			value = found();
		}
		return value;
	}

	/// <summary>The enemy of that prefab the game spawned in the room (waits for its wave).</summary>
	public static EnemyVars Enemy(LevelSettings room, string prefab)
	{
		return Until(() =>
		{
			foreach (GameObject obj in LevelMaster.LevelObjects)
				if (obj != null && obj.name.StartsWith(prefab) && obj.GetComponent<EnemyVars>() != null && Mathf.RoundToInt(obj.transform.position.z) == room.Zpos)
					return obj.GetComponent<EnemyVars>();
			return null;
		}, 300);
	}

	/// <summary>The player walks up to the dog; its first shot makes a T; the player then goes back out of reach.</summary>
	public static T FirstHit<T>(LevelSettings room, out EnemyVars dog) where T : Component
	{
		dog = Enemy(room, "dog");
		Teleport(MainNetwork.MyPlayerScript, new Vector3(20f, 1f, room.Zpos));
		T made = Until(() => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(), 60);
		Teleport(MainNetwork.MyPlayerScript, room.StartPoint.position);
		return made;
	}

	/// <summary>The HP after each drop within the frames.</summary>
	public static List<float> HpDrops(EnemyVars enemy, int frames)
	{
		List<float> drops = new List<float>();
		float hp = enemy.HP;
		for (int i = 0; i < frames && enemy != null; i++)
		{
			Harness.Frames(1);
			if (enemy != null && enemy.HP != hp)
				drops.Add(hp = enemy.HP);
		}
		return drops;
	}

	/// <summary>The snake's 3-unit grid cell of a point.</summary>
	public static Vector3 Cell(Vector2 p, float z)
	{
		// E.g. (4.4, 7.6) gives (3, 9).
		return new Vector3(Mathf.Round(p.x / 3f) * 3f, Mathf.Round(p.y / 3f) * 3f, z);
	}

	public static float[] Values(List<float> list)
	{
		// Rounding to 3 decimals lets float results compare exactly.
		return Array.ConvertAll(list.ToArray(), v => Mathf.Round(v * 1000f) / 1000f);
	}

	public static Transform Child(LevelSettings room, string name)
	{
		foreach (Transform child in room.transform)
			if (child.name == name)
				return child;
		return null;
	}

	/// <summary>A paint drop as DoSplashEffect throws it, here straight down and without its skip.</summary>
	public static SplashDecal Drop(Vector3 pos)
	{
		SplashDecal drop = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("SplashDecal"), pos, Quaternion.identity)).GetComponent<SplashDecal>();
		drop._Color = Color.red;
		drop.Dir = Vector3.down;
		drop.Speed = 30f;
		drop.GravitySpeed = -50f;
		Harness.Frames(1);
		// IgnoreOnce is cleared after the first frame, so that frame runs as spawned.
		typeof(SplashDecal).GetField("IgnoreOnce", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(drop, false);
		return drop;
	}

	/// <summary>A stain lies where the drop was when its ray back found the block: within a frame's flight and the 1 it is moved.</summary>
	public static bool OnBlock(Transform block, Vector3 stain)
	{
		Bounds bounds = block.GetComponent<Collider>().bounds;
		// Expand grows the size by 4, i.e. 2 on each side.
		bounds.Expand(4f);
		// The stain's z is replaced by the block's centre z, so only x and y are compared.
		return bounds.Contains(new Vector3(stain.x, stain.y, bounds.center.z));
	}

	/// <summary>The stains left in the level.</summary>
	public static List<Renderer> Stains()
	{
		List<Renderer> stains = new List<Renderer>();
		foreach (GameObject obj in LevelMaster.LocalLevelObjects)
			if (obj != null && obj.name == "Decal")
				stains.Add(obj.GetComponent<Renderer>());
		return stains;
	}
}
