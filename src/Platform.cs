/*
 * Holds only a Cube transform, for other scripts to read.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
	public Transform Cube;
}
