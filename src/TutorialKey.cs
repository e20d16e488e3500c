/*
 * Shows the keyboard key for jump, bomb or confirm, chosen by _Type, only while player 0 uses the
 * keyboard (PlayerInputType[0] == 0); otherwise it shrinks to zero scale. The text pulses between
 * white and 70% white.
 */
using UnityEngine;

public class TutorialKey : MonoBehaviour 
{
	private TextMesh _TextMesh;
	private MyInputManager _MyInputManager;

	public string _Type = string.Empty;
	
	private Vector3 StartScale = Vector3.zero;
	
	void Start () 
	{
		_TextMesh = GetComponent<TextMesh>();
		StartScale = transform.localScale;

		_MyInputManager = GameObject.Find("MainNetwork/InputManager").GetComponent<MyInputManager>();
	}

	void Update () 
	{	
		if(MyInputManager.PlayerInputType[0] == 0)
		{
			transform.localScale = StartScale;
		}
		else
		{
			transform.localScale = Vector3.zero;
		}

		_TextMesh.color = Color.Lerp(Color.white, Color.white * 0.7f, Mathf.PingPong(Time.time, 1));

		// Any other _Type leaves the text unchanged.
		if(_Type == "jump")
		{
			_TextMesh.text =  "(" + MyInputManager.Input_Keyboard_Jump[0] + ")";
		}
		if(_Type == "bomb")
		{
			_TextMesh.text =  "(" + MyInputManager.Input_Keyboard_Bomb[0]+ ")";
		}
		if(_Type == "confirm")
		{
			_TextMesh.text =  "(" + MyInputManager.Input_Keyboard_Confirm[0] + ")";
		}
	}
}
