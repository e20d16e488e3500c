using UnityEngine;

public class FireFeet : MonoBehaviour
{
	public ParticleSystem _ParticleSystem;
	public float Dmg;
}
