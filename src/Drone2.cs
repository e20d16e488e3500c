using UnityEngine;

public class Drone2 : MonoBehaviour
{
	public Transform ToFollow;
	public bool isMine;
	public Color _Color;
	public Vector3 RelPos;
	public float speed;
}
