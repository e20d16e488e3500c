/*
 * Survives the scene change while it loads "scene" asynchronously and draws a centred loading
 * icon. When loading finishes, it fades out a black full-screen overlay and destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Startup : MonoBehaviour {

	public Texture whitePixel;
	bool DoStartupFade;
	/// <summary>
	/// Values above 1 still draw fully black. The first Clamp01 step drops it to at most 1, so the
	/// visible fade lasts about one second.
	/// </summary>
	float StartupFade = 1.5f;
	
	public Texture LoadingIcon;
	
	float LoadProgress;
	
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
		StartCoroutine(LoadScene());
	}
	
	IEnumerator LoadScene() {
		// Two frames pass, showing the overlay and icon, before loading starts.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("scene");
		
		while(!asyncLoad.isDone) {
			LoadProgress = asyncLoad.progress;
			yield return new WaitForEndOfFrame();
		}
		
		DoStartupFade = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(DoStartupFade) {	
			if(StartupFade > 0) {
				StartupFade = Mathf.Clamp01(StartupFade - Time.deltaTime);
			}
			else {
				DestroyImmediate(gameObject);
			}
		}
	}
	
	void OnGUI() {
		
		// A very low depth draws this GUI above other OnGUI layers.
		GUI.depth = -99999;
		
		if(StartupFade > 0f) {
			GUI.color = new Color(0f, 0f, 0f, StartupFade);
			GUI.DrawTexture (new Rect(0f, 0f, Screen.width, Screen.height), whitePixel, ScaleMode.StretchToFill);
		}
		
		if(!DoStartupFade) {
			GUI.color = new Color(1f, 1f, 1f, 1f);
			GUI.DrawTexture (new Rect(Screen.width * 0.5f - LoadingIcon.width * 0.5f, Screen.height * 0.5f - LoadingIcon.height * 0.5f, LoadingIcon.width, LoadingIcon.height), LoadingIcon, ScaleMode.StretchToFill);
		}
	}
}
