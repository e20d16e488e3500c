using UnityEngine;

public class Cacophony : MonoBehaviour
{
	public bool isMine;
	public Vector3 Dir;
	public Color _Color;
}
