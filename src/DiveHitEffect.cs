/*
 * Holds only a colour, _Color, and has no behaviour of its own.
 */
using UnityEngine;

public class DiveHitEffect : MonoBehaviour
{
	public Color _Color;
}
