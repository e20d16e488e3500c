/*
 * Holds one renderer reference, Head_Renderer, and does nothing else.
 */
using UnityEngine;

public class HeadPlantParent : MonoBehaviour
{
	public Renderer Head_Renderer;
}
