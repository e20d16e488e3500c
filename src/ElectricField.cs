using UnityEngine;

/// <summary>
/// The electric field around a player; ScaleRef's scale gives its reach.
/// </summary>
public class ElectricField : MonoBehaviour
{
	public float Size;
	public float Alpha;
	public float AttackTimer;
	public Transform ScaleRef;

	public Material _Material
	{
		get { return GetComponent<Renderer>().material; }
	}
}
