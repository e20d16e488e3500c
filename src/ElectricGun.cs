using UnityEngine;

public class ElectricGun : MonoBehaviour
{
	public int _rnd;
	public float _Rot;
	public float _HSV_Value;
	public bool isMine;
	public float Dmg;
}
