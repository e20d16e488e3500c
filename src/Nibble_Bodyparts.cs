using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Nibble's randomly built body: the parts' animations, joints, renderers, positions and turns.
/// </summary>
public class Nibble_Bodyparts : MonoBehaviour
{
	public Player _Player;
	public List<Animation> Nibble_Animations = new List<Animation>();
	public List<Transform> Nibble_BodypartsJoints = new List<Transform>();
	public List<Renderer> Nibble_BodypartsRenderers = new List<Renderer>();
	public List<Vector3> Nibble_BodypartsPos = new List<Vector3>();
	public List<float> Nibble_BodypartsRot = new List<float>();
}
