using UnityEngine;

public class Grenade : MonoBehaviour
{
	public int PlayerID;
	public bool isMine;
	public float Speed;
	public float Gravity;
	public Vector3 Dir;
	public float HSV_Value;
	public float Size;
	public float Damage;
}
