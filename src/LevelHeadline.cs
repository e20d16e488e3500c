using UnityEngine;

/// <summary>
/// Room headline. Local player 0 raises ChangedRoom whenever it enters a room.
/// </summary>
public class LevelHeadline : MonoBehaviour
{
	public static bool ChangedRoom = false;
}
