using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main menu on the "MainMenu" object; it is open while the object is active (MainNetwork
/// activates it). Up/down pick an entry, Confirm or Return takes it, Escape closes it while a game
/// runs. Before a game: Play, Continue (a saved run) and the local players 2-4; once a game runs:
/// Close and the local players. While it is open with one player the game is paused.
/// </summary>
public class MainMenu : MonoBehaviour
{
	public static bool Open = false;
	public static float EnableAgainDelay = 0f;

	int Select;
	float LastMoveY;
	/// <summary>Play was chosen: the menu closes once the level is there.</summary>
	bool CloseWhenLevelRuns;
	/// <summary>A saved run can be continued (save key Continue2 is 1).</summary>
	bool CanContinue;

	void OnEnable() {
		Open = true;
		Select = 0;
		MainNetwork.GamePaused = true;
		CanContinue = ES3.Load<int>("Continue2", 0, MainNetwork._ES3Settings) == 1;
	}

	void OnDisable() {
		Open = false;
	}

	/// <summary>The chat channel of the chat-vote mode, from the command line's "Twitch=channel".</summary>
	public static string TwitchChannel = null;

	void Start() {
		foreach(string arg in Environment.GetCommandLineArgs()) {
			if(arg.StartsWith("Twitch=")) {
				TwitchChannel = arg.Substring("Twitch=".Length);
			}
		}
		if(Twitch.IsActive && TwitchChannel != null) {
			Twitch.Connect(TwitchChannel);
		}
	}

	void Update() {
		if(CloseWhenLevelRuns && LevelMaster.Level_ID != -1) {
			CloseWhenLevelRuns = false;
			Close();
			return;
		}

		List<string> entries = Entries();
		float moveY = MyInputManager.Input_MoveDir[0].y;
		if(moveY > 0f && LastMoveY <= 0f) {
			Select = Mathf.Max(Select - 1, 0);
		}
		if(moveY < 0f && LastMoveY >= 0f) {
			Select = Mathf.Min(Select + 1, entries.Count - 1);
		}
		LastMoveY = moveY;
		Select = Mathf.Clamp(Select, 0, entries.Count - 1);

		if(MyInputManager.Input_ConfirmDown[0] || Input.GetKeyDown(KeyCode.Return)) {
			MyInputManager.Input_ConfirmDown[0] = false;
			Choose(entries[Select]);
		}
		else if((Input.GetKeyDown(KeyCode.Escape) || MyInputManager.Input_Menu) && LevelMaster.Level_ID != -1 && EnableAgainDelay < Time.time) {
			Close();
		}
	}

	List<string> Entries() {
		List<string> entries = new List<string>();
		if(!PhotonNetwork.offlineMode) {
			entries.Add("Play");
			if(CanContinue) {
				entries.Add("Continue");
			}
		}
		else {
			entries.Add("Close");
		}
		for(int i = 1; i < 4; i++) {
			entries.Add("Player " + (i + 1) + ": " + (MainNetwork.LocalPlayersEnabled[i] ? "On" : "Off"));
		}
		return entries;
	}

	void Choose(string entry) {
		if(entry == "Continue") {
			MainNetwork.DoContinue = true;
		}
		if(entry == "Play") {
			MainNetwork.ResetGameOverStats();
		}
		if(entry == "Play" || entry == "Continue") {
			PhotonNetwork.offlineMode = true;
			CloseWhenLevelRuns = true;
		}
		if(entry == "Close") {
			Close();
		}
		if(entry.StartsWith("Player ")) {
			int i = int.Parse(entry.Substring(7, 1)) - 1;
			MainNetwork.LocalPlayersEnabled[i] = !MainNetwork.LocalPlayersEnabled[i];
		}
	}

	void Close() {
		// Keeps the key that closed the menu from opening it again at once.
		EnableAgainDelay = Time.time + 0.1f;
		gameObject.SetActive(false);
	}

	void OnGUI() {
		List<string> entries = Entries();
		for(int i = 0; i < entries.Count; i++) {
			GUI.Label(new Rect(100f, 200f + 40f * i, 400f, 40f), (i == Select ? "> " : "  ") + entries[i]);
		}
	}

	/// <summary>The glyph shown for a gamepad button label, e.g. "A" gives "[A]".</summary>
	public static string GamepadInputToIcon(string input) {
		return "[" + input + "]";
	}
}
