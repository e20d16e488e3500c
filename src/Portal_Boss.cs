using UnityEngine;

/// <summary>
/// The boss room's portal mark. Only its porting flag is shared: a player moving through it is frozen
/// until its teleport lands.
/// </summary>
public class Portal_Boss : MonoBehaviour
{
	public static bool PlayerIsPorting = false;
}
