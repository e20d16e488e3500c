using UnityEngine;

public class ShowStats : MonoBehaviour
{
	public int State;
	public float Timer;
	public float TimerB;
	public Vector3 DefaultScale = Vector3.one;
}
