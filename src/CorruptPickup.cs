using UnityEngine;

/// <summary>
/// Corrupt data pickup. IsCloseTime is the time a local player was last close to one; chests wait
/// half a second after it before offering to open.
/// </summary>
public class CorruptPickup : MonoBehaviour
{
	public static float IsCloseTime = -99f;
}
