/*
 * Tests the tutorial room: text that shows only inside it, key and gamepad prompts that follow the
 * active input and its bindings, the throttled "Well Done!" message, and the tutorial item that
 * respawns. TutorialPlay supplies the shared steps. Enter must run from the hub before the other
 * helpers mean anything, and Find and Text look objects up under the LevelSettings stored at key
 * 100 in the hash.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tutorial room, reached by jumping player 0 into its portal above the hub.</summary>
public class TutorialTests
{
	[Fact]
	public void TutorialTextShowsOnlyInItsRoom()
	{
		Play.StartInHub();
		GameObject text = TutorialPlay.Find("MoveText");
		Assert.False(text.activeInHierarchy);
		Assert.DoesNotContain("Move left and right", Harness.Screen());
		TutorialPlay.Enter();
		// Entering registers the text among the level's local objects.
		Assert.Contains(text, LevelMaster.LocalLevelObjects);
		Assert.True(text.activeInHierarchy);
		Assert.Contains("Move left and right", Harness.Screen());
		TutorialPlay.Teleport(new Vector3(0f, 2f, 0f));
		// activeSelf shows that the text itself was turned off, not just its parent.
		Assert.False(text.activeSelf);
		Assert.DoesNotContain("Move left and right", Harness.Screen());
	}

	[Fact]
	public void ReachSaysWellDoneAboveTheMarkerAtMostOnceASecond()
	{
		Play.StartInHub();
		TutorialPlay.Enter();
		// Within 15 of the marker but below it.
		TutorialPlay.Teleport(new Vector3(0f, 2f, 100f));
		Harness.Frames(60);
		Assert.DoesNotContain("Well Done!", Harness.Screen());
		TutorialPlay.Teleport(new Vector3(8f, 7f, 100f));
		Assert.Equal(1, TutorialPlay.Count("Well Done!"));
		Harness.Frames(30);
		// Thirty frames after the first message, no second one has appeared.
		Assert.Equal(1, TutorialPlay.Count("Well Done!"));
		Harness.Frames(35);
		// At 65 frames the message repeats.
		Assert.Equal(2, TutorialPlay.Count("Well Done!"));
	}

	[Fact]
	public void KeyShowsTheKeyboardKeyOfItsType()
	{
		Play.StartInHub();
		TutorialPlay.Enter();
		Assert.Equal("(Space)", TutorialPlay.Text("JumpKey"));
		Assert.Equal("(E)", TutorialPlay.Text("BombKey"));
		Assert.Equal("(Return)", TutorialPlay.Text("ConfirmKey"));
		MyInputManager.Input_Keyboard_Jump[0] = "W";
		Harness.Frames(1);
		// The prompt picks up a changed binding on the next frame.
		Assert.Equal("(W)", TutorialPlay.Text("JumpKey"));
	}

	[Fact]
	public void PadShowsWithAGamepadAndItsHighlightsPulse()
	{
		Play.StartInHub();
		TutorialPlay.Enter();
		Transform pad = TutorialPlay.Find("Pad").transform;
		// A zero scale hides the pad while the keyboard is in use.
		Assert.Equal(Vector3.zero, pad.localScale);
		Harness.Press(KeyCode.Joystick1Button3);
		Harness.Frames(1);
		Assert.Equal(Vector3.one, pad.localScale);
		Renderer light = pad.GetComponent<TutorialPad>().Highlights[1];
		float a = light.material.color.a;
		Harness.Frames(20);
		Assert.NotEqual(a, light.material.color.a);
		// The highlight alpha changes over 20 frames and stays within 0.5 to 1.
		Assert.InRange(light.material.color.a, 0.5f, 1f);
	}

	[Fact]
	public void ButtonGuideShowsTheKeyOrGamepadIconItNames()
	{
		Play.StartInHub();
		TutorialPlay.Enter();
		Assert.Equal("(Space)", TutorialPlay.Text("JumpGuide"));
		Assert.Equal("(E)", TutorialPlay.Text("BombGuide"));
		Harness.Press(KeyCode.Joystick1Button3);
		Harness.Frames(1);
		// Gamepad prompts wrap the button name in a size 150 rich text tag.
		Assert.Equal("(<size=150>[X]</size>)", TutorialPlay.Text("ConfirmGuide"));
		MyInputManager.Input_Gamepad_Confirm[0] = "Y";
		Harness.Frames(1);
		Assert.Equal("(<size=150>[Y]</size>)", TutorialPlay.Text("ConfirmGuide"));
	}

	[Fact]
	public void SwitchingInputFlipsThePrompts()
	{
		Play.StartInHub();
		TutorialPlay.Enter();
		// Keyboard mode shows "(Space)" in two places.
		Assert.Equal(2, TutorialPlay.Count("(Space)"));
		Assert.Equal(0, TutorialPlay.Count("[A]"));
		Harness.Press(KeyCode.Joystick1Button0);
		Harness.Frames(1);
		Assert.Equal(0, TutorialPlay.Count("(Space)"));
		Assert.Equal(1, TutorialPlay.Count("[A]"));
		Assert.Equal(Vector3.one, TutorialPlay.Find("Pad").transform.localScale);
		// Any keyboard press switches the prompts back and hides the pad again.
		Harness.Press(KeyCode.RightArrow);
		Harness.Frames(1);
		Assert.Equal(2, TutorialPlay.Count("(Space)"));
		Assert.Equal(Vector3.zero, TutorialPlay.Find("Pad").transform.localScale);
	}

	[Fact]
	public void TutorialItemComesBackSixSecondsAfterItIsTakenAndStaysInTheTutorial()
	{
		Play.StartInHub();
		TutorialPlay.Enter();
		int dash = ItemList.ItemNameToID("TutorialDash");
		Assert.Single(TutorialPlay.Items(dash));
		// Walking right from the start takes the dash lying on the way.
		Harness.Hold(KeyCode.RightArrow, 60);
		Assert.Contains((short)dash, (short[])Play.Mine("ItemList"));
		Assert.Empty(TutorialPlay.Items(dash));
		// The item is still gone after 300 frames and is back by frame 360, at its original spot.
		Harness.Frames(300);
		Assert.Empty(TutorialPlay.Items(dash));
		Harness.Frames(60);
		ItemNew item = Assert.Single(TutorialPlay.Items(dash));
		Assert.Equal(new Vector3(-20f, 1.5f, 100f), item.transform.position);

		// Out through the room's portal: the tutorial items are dropped.
		Harness.Hold(KeyCode.RightArrow, 200);
		Assert.Equal("Hub", LevelMaster._LevelSettings.Event);
		// Leaving through the portal strips every item whose icon name contains "Tutorial".
		Assert.DoesNotContain((short[])Play.Mine("ItemList"), id => ((string)ItemList.Items[id]["Icon"]).Contains("Tutorial"));
	}
}

public static class TutorialPlay
{
	/// <summary>From the hub: runs right and jumps into the tutorial portal, then waits out the arrival.</summary>
	public static void Enter()
	{
		// Between x 17 and 18.5 the player both runs and jumps, and past 18.5 only jumps. The loop
		// stops at 300 frames or once the tutorial loads.
		for (int i = 0; i < 300 && LevelMaster._LevelSettings.Event != "Tutorial"; i++)
		{
			EngineHost.SetKey(KeyCode.RightArrow, MainNetwork.MyPlayer.position.x < 18.5f);
			EngineHost.SetKey(KeyCode.Space, MainNetwork.MyPlayer.position.x > 17f);
			Harness.Frames(1);
		}
		// Releases both keys so later steps do not inherit them.
		EngineHost.SetKey(KeyCode.RightArrow, false);
		EngineHost.SetKey(KeyCode.Space, false);
		Assert.Equal("Tutorial", LevelMaster._LevelSettings.Event);
		// Waits 50 frames for the arrival to settle.
		Harness.Frames(50);
	}

	public static void Teleport(Vector3 pos)
	{
		MainNetwork.MyPlayerPhotonView.RPC("DoTeleportTo", PhotonTargets.All, pos);
		// Two frames let the RPC apply the move.
		Harness.Frames(2);
	}

	public static GameObject Find(string name)
	{
		// transform.Find returns null for an unknown name, so the .gameObject access then throws.
		return ((LevelSettings)LevelMaster._LevelSettings_Hash[100]).transform.Find(name).gameObject;
	}

	public static string Text(string name)
	{
		return Find(name).GetComponent<TextMesh>().text;
	}

	public static int Count(string text)
	{
		return EngineHost.ScreenTexts().Count(t => t.Contains(text));
	}

	public static ItemNew[] Items(int id)
	{
		// Keeps only items within 5 of z = 100, so one at z = 103 counts and one at z = 106 does
		// not.
		return Object.FindObjectsOfType<ItemNew>().Where(i => i.ItemID == id && Mathf.Abs(i.transform.position.z - 100f) < 5f).ToArray();
	}
}
