/*
 * Each frame Update goes through the four local player slots. For each slot it first checks
 * whether any of that gamepad's buttons 0 to 7 went down. Only slot 0 may then switch between
 * keyboard (0) and gamepad (1). Every per-player array is then filled from the device the slot now
 * has. The arrays are static and rewritten every frame, so a Down flag that a reader sets to false
 * stays false only until the next Update.
 */
using UnityEngine;

/// <summary>
/// Turns keys and gamepads into the input arrays of the four local players, every frame. Player 0
/// plays on the keyboard (arrows or WASD, keys named in Input_Keyboard_*) until a button of the
/// first gamepad is pressed; players 1 to 3 use gamepads 2 to 4. The "Down" flags are true only in
/// the frame the key went down; their readers write false to use them up.
/// </summary>
public class MyInputManager : MonoBehaviour
{
	/// <summary>
	/// PlayerInputType stores these as ints (0 Keyboard, 1 Controler), and the shown code compares
	/// against the numbers, not the enum.
	/// </summary>
	public enum PlayerInputTypes { Keyboard, Controler }

	/// <summary>
	/// Slot 0 starts on the keyboard and slots 1 to 3 on gamepads; Update only ever changes slot 0.
	/// </summary>
	public static int[] PlayerInputType = new int[] { 0, 1, 1, 1 };

	public static Vector2[] Input_MoveDir = new Vector2[4];
	public static bool[] Input_Jump = new bool[4];
	public static bool[] Input_JumpDown = new bool[4];
	public static bool[] Input_JumpUp = new bool[4];
	public static bool[] Input_BombDown = new bool[4];
	public static bool[] Input_ConfirmDown = new bool[4];
	public static bool[] Input_ActiveItemDown = new bool[4];
	public static bool[] Input_ShowStatsDown = new bool[4];
	public static bool[] Input_DropCoinsDown = new bool[4];
	/// <summary>
	/// All slots share this flag. It is cleared at the start of every Update and set only by button
	/// 7 of a gamepad slot, so the keyboard never raises it.
	/// </summary>
	public static bool Input_Menu = false;

	//	Key names (KeyCode names) per player
	public static string[] Input_Keyboard_Jump = new string[] { "Space", "Space", "Space", "Space" };
	public static string[] Input_Keyboard_Bomb = new string[] { "E", "E", "E", "E" };
	public static string[] Input_Keyboard_Confirm = new string[] { "Return", "Return", "Return", "Return" };
	public static string[] Input_Keyboard_ActiveItem = new string[] { "Q", "Q", "Q", "Q" };
	public static string[] Input_Keyboard_ShowStats = new string[] { "Tab", "Tab", "Tab", "Tab" };
	public static string[] Input_Keyboard_DropCoins = new string[] { "C", "C", "C", "C" };

	//	Gamepad button labels per player
	public static string[] Input_Gamepad_Jump = new string[] { "A", "A", "A", "A" };
	public static string[] Input_Gamepad_Bomb = new string[] { "B", "B", "B", "B" };
	public static string[] Input_Gamepad_Confirm = new string[] { "X", "X", "X", "X" };
	public static string[] Input_Gamepad_ActiveItem = new string[] { "Y", "Y", "Y", "Y" };
	public static string[] Input_Gamepad_ShowStats = new string[] { "Back", "Back", "Back", "Back" };
	public static string[] Input_Gamepad_DropCoins = new string[] { "RB", "RB", "RB", "RB" };

	void Update() {
		Input_Menu = false;
		for(int i = 0; i < 4; i++) {
			// Gamepad i+1: button 0 jump, 1 bomb, 2 confirm, 3 active item, 5 drop coins, 6 stats, 7 menu.
			string pad = "Joystick" + (i + 1) + "Button";
			bool padUsed = false;
			// Keeps checking after a hit, so padUsed is true if any of buttons 0 to 7 went down
			// this frame.
			for(int b = 0; b < 8; b++) {
				if(Input.GetKeyDown(Key(pad + b))) {
					padUsed = true;
				}
			}
			// A gamepad press wins over a keyboard press in the same frame; with neither, slot 0
			// keeps its current device.
			if(i == 0) {
				if(padUsed) {
					PlayerInputType[0] = 1;
				}
				else if(KeyboardUsed()) {
					PlayerInputType[0] = 0;
				}
			}

			if(PlayerInputType[i] == 0) {
				// Opposite keys cancel, so Left plus Right gives x 0. Diagonals give (±1, ±1) and
				// are not normalized. Every keyboard slot reads these same arrow and WASD keys.
				Vector2 dir = Vector2.zero;
				if(Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) { dir.x -= 1f; }
				if(Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) { dir.x += 1f; }
				if(Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) { dir.y += 1f; }
				if(Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) { dir.y -= 1f; }
				Input_MoveDir[i] = dir;
				Input_Jump[i] = Input.GetKey(Key(Input_Keyboard_Jump[i]));
				Input_JumpDown[i] = Input.GetKeyDown(Key(Input_Keyboard_Jump[i]));
				Input_JumpUp[i] = Input.GetKeyUp(Key(Input_Keyboard_Jump[i]));
				Input_BombDown[i] = Input.GetKeyDown(Key(Input_Keyboard_Bomb[i]));
				Input_ConfirmDown[i] = Input.GetKeyDown(Key(Input_Keyboard_Confirm[i]));
				Input_ActiveItemDown[i] = Input.GetKeyDown(Key(Input_Keyboard_ActiveItem[i]));
				Input_ShowStatsDown[i] = Input.GetKeyDown(Key(Input_Keyboard_ShowStats[i]));
				Input_DropCoinsDown[i] = Input.GetKeyDown(Key(Input_Keyboard_DropCoins[i]));
			}
			else {
				// The axes Joy1X to Joy4Y must exist in Unity's input settings, or GetAxis throws
				// an ArgumentException.
				Input_MoveDir[i] = new Vector2(Input.GetAxis("Joy" + (i + 1) + "X"), Input.GetAxis("Joy" + (i + 1) + "Y"));
				Input_Jump[i] = Input.GetKey(Key(pad + 0));
				Input_JumpDown[i] = Input.GetKeyDown(Key(pad + 0));
				Input_JumpUp[i] = Input.GetKeyUp(Key(pad + 0));
				Input_BombDown[i] = Input.GetKeyDown(Key(pad + 1));
				Input_ConfirmDown[i] = Input.GetKeyDown(Key(pad + 2));
				Input_ActiveItemDown[i] = Input.GetKeyDown(Key(pad + 3));
				Input_DropCoinsDown[i] = Input.GetKeyDown(Key(pad + 5));
				Input_ShowStatsDown[i] = Input.GetKeyDown(Key(pad + 6));
				if(Input.GetKeyDown(Key(pad + 7))) {
					Input_Menu = true;
				}
			}
		}
	}

	static bool KeyboardUsed() {
		KeyCode[] keys = { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.S };
		foreach(KeyCode k in keys) {
			if(Input.GetKeyDown(k)) {
				return true;
			}
		}
		// Only index 0 of each table is checked, since only slot 0 switches devices.
		string[][] named = { Input_Keyboard_Jump, Input_Keyboard_Bomb, Input_Keyboard_Confirm, Input_Keyboard_ActiveItem, Input_Keyboard_ShowStats, Input_Keyboard_DropCoins };
		foreach(string[] n in named) {
			if(Input.GetKeyDown(Key(n[0]))) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Enum.Parse here is case-sensitive and throws ArgumentException for any name that is not a
	/// KeyCode, for example a typo in a key table.
	/// </summary>
	static KeyCode Key(string name) {
		return (KeyCode)System.Enum.Parse(typeof(KeyCode), name);
	}
}
