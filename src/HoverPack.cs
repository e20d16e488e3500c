/*
 * Keeps a transform, two trail particle systems and this object's renderer material within reach.
 */
using UnityEngine;

public class HoverPack : MonoBehaviour
{
	public Transform _Transform;
	public ParticleSystem Trail1;
	public ParticleSystem Trail2;

	public Material _Material
	{
		get { return GetComponent<Renderer>().material; }
	}
}
