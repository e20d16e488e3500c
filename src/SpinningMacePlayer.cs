using UnityEngine;

public class SpinningMacePlayer : MonoBehaviour
{
	public Color _Color;
	public bool isMine;
}
