using UnityEngine;

public class HomingMissile1 : MonoBehaviour
{
	public Transform Target;
	public Color _Color;
	public bool isMine;
}
