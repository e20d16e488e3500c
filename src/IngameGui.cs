using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game overlay: the frame rate (while ShowFps), the local player's stats panel, the chat
/// while it fades, the world timer and the game over line. Also keeps the rooms visited and those
/// whose secret is taken.
/// </summary>
public class IngameGui : MonoBehaviour
{
	public static Rect PlayerStats_Rect = new Rect(20f, 20f, -1f, 0f);
	public static int PlayerStatsToShow = 0;
	public static bool ShowBossHP = false;
	public static HashSet<Vector2> LevelArray_Visited_Hash = new HashSet<Vector2>();
	public static HashSet<Vector2> LevelArray_SomeSecretTaken_Hash = new HashSet<Vector2>();
	public static float VillainOverrideGui = 0f;
	public static float GuiScale = 1f;
	public static bool ShowFps = false;
	public static float GameOverFade = 0f;
	public static string FullChat = string.Empty;
	public static float ChatFade = 0f;

	/// <summary>Called after a room is added to LevelArray_Visited_Hash; the set is all it keeps.</summary>
	public static void SetVisitedLevels() {
	}

	void Update() {
		ChatFade = Mathf.Max(ChatFade - Time.deltaTime, 0f);
		if(MainNetwork.AllPlayersDead) {
			GameOverFade += Time.deltaTime;
		}
		else {
			GameOverFade = 0f;
		}
	}

	void OnGUI() {
		if(ShowFps) {
			GUI.Label(new Rect(Screen.width - 100f, 0f, 100f, 30f), "FPS: " + Mathf.RoundToInt(1f / Time.unscaledDeltaTime));
		}
		if(LevelMaster.Level_ID == -1) {
			return;
		}
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		if(MainNetwork.MyPlayerScript != null && MainNetwork.MyPlayerScript._PlayerStats != null) {
			PlayerStats s = MainNetwork.MyPlayerScript._PlayerStats;
			// The changes stay highlighted for the 5.5 s that PlayerStats keeps its snapshot.
			string stats = Time.time - s.ShowNewStatsTime < 5.5f ? s.FullPlayerStats_New : s.FullPlayerStats;
			if(PlayerStats_Rect.width == -1f) {
				Vector2 size = GUI.skin.label.CalcSize(new GUIContent(stats));
				PlayerStats_Rect = new Rect(20f, 20f, size.x, size.y);
			}
			GUI.Label(PlayerStats_Rect, stats);
		}
		if(MainNetwork.WorldTimer != string.Empty) {
			GUI.Label(new Rect(Screen.width * 0.5f - 50f, 20f, 100f, 30f), MainNetwork.WorldTimer);
		}
		if(ChatFade > 0f && FullChat != string.Empty) {
			GUI.Label(new Rect(20f, Screen.height - 260f, 600f, 240f), FullChat);
		}
		if(MainNetwork.AllPlayersDead) {
			GUI.Label(new Rect(Screen.width * 0.5f - 100f, Screen.height * 0.5f, 200f, 40f), GameOverFade > 2f ? "Game Over - press Confirm" : "Game Over");
		}
	}
}
