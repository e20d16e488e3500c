/*
 * Shows a floating prompt with the local player's confirm key at ShowAtPos. Other code activates
 * it and sets IsShown as a frame countdown, and it hides itself when that reaches zero.
 */
using UnityEngine;
 
public class PlayerButtonGuide : MonoBehaviour {
	public int LocalPlayer;
	private Transform _Transform;
	private MyInputManager _MyInputManager;
	public Transform Key;
 	private TextMesh Key_TextMesh;
 	/// <summary>
 	/// -99 means idle. Set to 3, the prompt stays visible for three LateUpdates and is deactivated
 	/// on the fourth.
 	/// </summary>
 	public int IsShown = -99;
 	public Vector3 ShowAtPos = Vector3.zero;
 	private Vector3 StartScale = Vector3.zero;

	void Start () {
		_Transform = transform;
		StartScale = _Transform.localScale;
		_MyInputManager = GameObject.Find("MainNetwork/InputManager").GetComponent<MyInputManager>();
		Key_TextMesh = Key.GetComponent<TextMesh>();
		
		// References are cached and the object is then hidden immediately.
		gameObject.SetActive(false);
	}

	void LateUpdate () {
		_Transform.position = ShowAtPos;

		Key_TextMesh.color = Color.Lerp(Color.white, Color.white * 0.7f, Mathf.PingPong(Time.time, 1));
		// Gamepad players see an enlarged button icon; everyone else sees the keyboard key name.
		if(MyInputManager.PlayerInputType[LocalPlayer] == (int)MyInputManagerType.Gamepad){
			Key_TextMesh.text = "(<size=150>" + MainMenu.GamepadInputToIcon(MyInputManager.Input_Gamepad_Confirm[LocalPlayer]) + "</size>)";
		}else{
			Key_TextMesh.text = "(" + MyInputManager.Input_Keyboard_Confirm[LocalPlayer] + ")";
		}

		if(IsShown <= 0){
			IsShown = -99;
			gameObject.SetActive(false);
		}
		IsShown -= 1;
	}

	void OnEnable(){
		// OnEnable can run before Start has cached the TextMesh, hence the null check. Clearing
		// the text avoids showing an old key before the next LateUpdate.
		if(Key_TextMesh != null)
			Key_TextMesh.text = string.Empty;
	}
}
