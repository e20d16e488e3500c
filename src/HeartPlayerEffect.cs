using UnityEngine;

/// <summary>
/// One heart of the hearts row over a player: AnimType 1 is a full heart, 0 an empty one.
/// </summary>
public class HeartPlayerEffect : MonoBehaviour
{
	public int AnimType;
	public int HeartNumb;

	public void DoPlay()
	{
		if (AnimType == 1)
			GetComponent<Renderer>().material.color = Color.red;
		else GetComponent<Renderer>().material.color = Color.black;
	}
}
