/*
 * Checks three things a player sees in a generated run: the boss room's name headline, the wave-1
 * snake of Room_Lava, and a second local player moved by its own stick.
 */
using UnityEngine;
using Xunit;

/// <summary>The room headline, Room_Lava's snake as a player meets it, a second local player's stick.</summary>
public class PopupTests
{
	[Fact]
	public void TheBossRoomsNameShowsForAFewSecondsOnEnteringIt()
	{
		Play.StartInHub();
		MainNetwork.GenerateLevel(true, false);
		Harness.Frames(60);
		// The name is hidden before entering, shown 2 frames after, and gone 180 frames later.
		Assert.DoesNotContain("BuffDude", Harness.Screen());
		Lv.Enter("Room_Boss");
		Harness.Frames(2);
		Assert.Contains("BuffDude", Harness.Screen());
		Harness.Frames(180);
		Assert.DoesNotContain("BuffDude", Harness.Screen());
	}

	[Fact]
	public void InRoomLavaTheSnakeOfWave1SpawnsWithItsHpLabelMovesAndDiesToShots()
	{
		LevelSettings room = Combat.Enter("Room_Lava");
		Lv.Walk(KeyCode.RightArrow, 5f);
		// Waits up to 600 frames for wave 1 and its snake, then up to 200 for the snake to become
		// active.
		EnemyVars snake = Combat.Until(() => room.EnemyWave == 1 ? Combat.Enemy(room, "snake") : null, 600);
		Assert.NotNull(snake);
		Combat.Until(() => snake.IsActive, 200);
		Harness.Frames(1);
		// The HP label is expected as a newline followed by 15.
		Assert.Equal("\n15", snake.GetComponentsInChildren<EnemyHP>()[0]._TextMesh.text);
		Vector3 pos = snake.transform.position;
		Harness.Frames(30);
		Assert.NotEqual(pos, snake.transform.position);
		Lv.Walk(KeyCode.RightArrow, 20f);
		Assert.True(Combat.Until(() => snake == null, 600));
	}

	[Fact]
	public void LocalPlayer2WalksByItsStick()
	{
		Combat.Run(true);
		Player second = Combat.Local(1);
		Harness.Frames(60);
		float x = second.transform.position.x;
		EngineHost.SetAxis("Joy2X", 1f);
		Harness.Frames(30);
		// Joy2X is the second stick's axis; 30 frames of it push player 2 more than 5 units right.
		Assert.True(second.transform.position.x > x + 5f);
	}
}
