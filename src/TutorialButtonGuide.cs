/*
 * Shows the first binding of the action named by Key for player 0. It searches MyInputManager's
 * public fields by reflection for Input_Keyboard_<Key> when PlayerInputType[0] is 0, or
 * Input_Gamepad_<Key> when it is 1. Gamepad bindings are shown as icons through
 * MainMenu.GamepadInputToIcon, and the text pulses between white and grey.
 */
using UnityEngine;
using System.Reflection;

public class TutorialButtonGuide : MonoBehaviour 
{
	private MyInputManager _MyInputManager;
	private Transform _Transform;
	private TextMesh _TextMesh;

	public string Key = string.Empty;
	/// <summary>
	/// Subtracted from full alpha as 1 - ColorAlpha, so 0.3 leaves the text at alpha 0.3.
	/// </summary>
	public float ColorAlpha = 1;

	void Start () 
	{
		_MyInputManager = GameObject.Find("MainNetwork/InputManager").GetComponent<MyInputManager>();
		_Transform = transform;

		_TextMesh = GetComponent<TextMesh>();
	}

	void Update () 
	{
		_TextMesh.color = Color.Lerp(Color.white, new Color(0.7f, 0.7f, 0.7f, 1), Mathf.PingPong(Time.time, 1)) - new Color(0, 0, 0, 1 - ColorAlpha);

		// The lookup runs every frame, so a rebinding shows up at once.
		FieldInfo[] Infos = _MyInputManager.GetComponent<MyInputManager>().GetType().GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
		
		string save = string.Empty;
		foreach(FieldInfo _FieldInfo in Infos)
		{
			if(MyInputManager.PlayerInputType[0] == 0 && _FieldInfo.Name == "Input_Keyboard_" + Key)
			{
				save = ((string[])_FieldInfo.GetValue(_MyInputManager.GetComponent<MyInputManager>()))[0];
				break;
			}
			else if(MyInputManager.PlayerInputType[0] == 1 && _FieldInfo.Name == "Input_Gamepad_" + Key)
			{
				save = ((string[])_FieldInfo.GetValue(_MyInputManager.GetComponent<MyInputManager>()))[0];
				break;
			}
		}

		// If no field matches, the text keeps its previous value.
		if(save != string.Empty)
		{
			if(MyInputManager.PlayerInputType[0] == 1)
			{
				_TextMesh.text = "(<size=150>" + MainMenu.GamepadInputToIcon(save) + "</size>)";
			}
			else
			{
				_TextMesh.text = "(" + save + ")";
			}
		}
	}
}
