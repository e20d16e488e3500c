using UnityEngine;

/// <summary>
/// Room headline. Local player 0 raises ChangedRoom whenever it enters a room; the room's Level_Name, when it
/// has one (the boss room), then shows for 3 s.
/// </summary>
public class LevelHeadline : MonoBehaviour
{
	public static bool ChangedRoom = false;

	string Headline = string.Empty;
	float Timer;

	void Update()
	{
		if(ChangedRoom)
		{
			ChangedRoom = false;
			Headline = LevelMaster._LevelSettings.Level_Name;
			Timer = 3f;
		}
		Timer -= Time.deltaTime;
	}

	void OnGUI()
	{
		if(Timer > 0f && Headline != string.Empty)
		{
			GUI.Label(new Rect(Screen.width * 0.5f - 150f, Screen.height * 0.2f, 300f, 40f), Headline);
		}
	}
}
