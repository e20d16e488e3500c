using UnityEngine;

public class Drone_101 : MonoBehaviour
{
	public bool isMine;
	public Color _Color;
	public bool DroneUpgrade;
}
