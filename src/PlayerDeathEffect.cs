/*
 * A component that only carries one public colour; it has no behaviour.
 */
using UnityEngine;

public class PlayerDeathEffect : MonoBehaviour
{
	public Color _Color;
}
