using UnityEngine;

public class Bomb : MonoBehaviour
{
	public bool isMine;
	public float Size;
	public float AudioPitch;
}
