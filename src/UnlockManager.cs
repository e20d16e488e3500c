using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unlocks earned during the run and waiting to be shown, e.g. ["UnlockRandomSkin"].
/// </summary>
public class UnlockManager : MonoBehaviour
{
	public static List<object[]> NewUnlocks = new List<object[]>();
}
