using UnityEngine;

/// <summary>
/// Shared state of a talk with a non-player character: the player being talked to is held near it.
/// </summary>
public class Npc : MonoBehaviour
{
	public static Transform PlayerIsTalkingTo = null;
	public static Vector3 ClosePosToNpc = Vector3.zero;
	public static bool PlayerCloseToNpc = false;
}
