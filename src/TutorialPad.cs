/*
 * Gamepad counterpart of TutorialKey: it is visible only when PlayerInputType[0] is 1, and each
 * highlight pulses its alpha between 1 and 0.5 every 2 seconds.
 */
using UnityEngine;

public class TutorialPad : MonoBehaviour 
{
	public Renderer[] Highlights;
	
	private Vector3 StartScale = Vector3.zero;
	
	void Start () 
	{
		StartScale = transform.localScale;
	}
	
	void Update () 
	{
		if(MyInputManager.PlayerInputType[0] == 1)
		{
			transform.localScale = StartScale;
		}
		else
		{
			transform.localScale = Vector3.zero;
		}
		
		foreach(Renderer _Renderer in Highlights)
		{
			_Renderer.material.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0.5f), Mathf.PingPong(Time.time, 1));
		}
	}
}
