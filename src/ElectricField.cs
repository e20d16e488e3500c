using UnityEngine;

/// <summary>
/// The electric field around a player; ScaleRef's scale gives its reach. Player.Update sets Size (the
/// radius, growing with stacks) and Alpha; the field takes them on as its scale and its colour's alpha.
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

	void Update()
	{
		transform.localScale = Vector3.one * Size * 2f;
		Color _Tint = _Material.color;
		_Tint.a = Alpha;
		_Material.color = _Tint;
	}
}
