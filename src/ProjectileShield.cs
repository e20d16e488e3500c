/*
 * A component that only carries a public array of renderers; it has no behaviour.
 */
using UnityEngine;

public class ProjectileShield : MonoBehaviour
{
	public Renderer[] Renderers;
}
