/*
 * A component that only carries one public colour and has no behaviour of its own.
 */
using UnityEngine;

public class SafetyDuck : MonoBehaviour
{
	public Color _Color;
}
