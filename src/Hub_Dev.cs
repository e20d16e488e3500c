/*
 * Shows the room's zone progress at a hub station. Start reads UnlockedMaxWorld from the Photon
 * room properties, keeps only the matching child icon under IconPivot, computes a percentage out
 * of 6 zones and picks up a one-shot unlock notice from PlayerPrefs. Update then rebuilds the rich
 * text every frame: the notice, win streak, percentage and master client's name, plus a Progress
 * label that flickers between misspelled variants once zone 5 is reached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Hub_Dev : MonoBehaviour
{
	//Networking
	PhotonView _PhotonView;
	//	Cached Components
	private Transform _Transform;
	//Refs
	public Transform IconPivot;
	Renderer Icon_Renderer;
	Hub_Icon IconScript;
	public TextMesh _TextMesh;

	int UnlockedMaxWorld;
	int RecentlyUnlockedZone = -1;

	float GlitchTextTimer;
	string GlitchText = string.Empty;
	List<string> GlitchTextList = new List<string>();

	int Progress;

	void Start() {
		_PhotonView = GetComponent<PhotonView>();
		_Transform = transform;
		IconScript = IconPivot.GetComponent<Hub_Icon>();
		LevelMaster.LevelObjects.Add(gameObject);
		name = "Hub_Dev";

		// Zone numbers count from 1, so child index UnlockedMaxWorld-1 is kept, centred on the
		// pivot and used for the renderer; every other child is disabled.
		UnlockedMaxWorld = (int)PhotonNetwork.room.CustomProperties["UnlockedMaxWorld"];
		for (int i = 0; i < IconPivot.childCount; i++) {
			if(i == UnlockedMaxWorld-1) {
				Icon_Renderer = IconPivot.GetChild(i).GetComponent<Renderer>();
				IconPivot.GetChild(i).localPosition = Vector3.zero;
			}
			else {
				IconPivot.GetChild(i).gameObject.SetActive(false);
			}
		}

		// Zone 1 maps to 0% and zone 6 to 100%, e.g. zone 3 gives 100*2/5 = 40; results below 0
		// are clamped to 0.
		Progress = Mathf.RoundToInt(100f * (UnlockedMaxWorld - 1) / (6f - 1));
		if(Progress < 0) { Progress = 0; }

		//	glitch sentences
		GlitchTextList.Add("Prog1ess:");
		GlitchTextList.Add("Progre?s:");
		GlitchTextList.Add("Progress:");
		GlitchTextList.Add("Progresß:");
		GlitchTextList.Add("P4og*ass:");
		GlitchTextList.Add("Progress:");
		GlitchTextList.Add("Pro2ress:");
		GlitchTextList.Add("Progr;ss:");

		// Read once and reset at once, so the unlock banner shows only in this hub instance.
		if(PlayerPrefs.GetInt("RecentlyUnlockedZone") > 0) {
			RecentlyUnlockedZone = PlayerPrefs.GetInt("RecentlyUnlockedZone");
		}
		PlayerPrefs.SetInt("RecentlyUnlockedZone", 0);
	}

	void Update() {
		Icon_Renderer.material.color = Icon_Renderer.material.color;

		//Change Size
		_TextMesh.fontSize = 1;

		string text = string.Empty;

		//	Recently unlocked zone
		if(RecentlyUnlockedZone > 0) {
			text += "<size=22><color=#20FF46FF>";
			text += "Zone " + RecentlyUnlockedZone + " Unlocked!";
			text += "</color></size>";
			text += "\n";
		}

		//	Winstreak
		if(LevelMaster.WinStreak > 0) {
			// Hue cycles through the full colour wheel once per second.
			text += "<size=20><color=#" + ColorUtility.ToHtmlStringRGB(Color.HSVToRGB(Mathf.Repeat(Time.time, 1f), 1f, 1f)) + ">" + "Win Streak: " + LevelMaster.WinStreak + "</color></size>";
			text += "\n";
		}

		//	Progress
		text += "<size=20><color=#00FF0C74>" + Progress.ToString() + "%</color></size>";
		text += "\n";
		text += "<size=3>\n</size>";
		//	Player
		if(MainNetwork.MasterClientPlayer != null) {
			text += "<size=20><color=#" + ColorUtility.ToHtmlStringRGB(MainNetwork.MasterClientPlayerScript._Color) + ">" + MainNetwork.MasterClientPlayer.gameObject.name + "'s</color></size>";
			text += "\n";
		}
		//	Update Glitch
		GlitchTextTimer -= Time.deltaTime;
		// Every 0.1 to 0.34 seconds a new label is chosen: at zone 5 it stays plain 90% of the
		// time, at zone 6 only 20%, so zone 6 flickers more.
		if(GlitchTextTimer <= 0) {
			GlitchTextTimer = UnityEngine.Random.Range(0.1f, 0.34f);
			if((UnlockedMaxWorld == 5 && UnityEngine.Random.value <= 0.9f) || (UnlockedMaxWorld == 6 && UnityEngine.Random.value <= 0.2f)) {
				GlitchText = "Progress:";
			}
			else {
				GlitchText = GlitchTextList[UnityEngine.Random.Range(0, GlitchTextList.Count)];
			}
		}
		// Below zone 5 the label is always plain.
		text += "\n<size=20>" + ((UnlockedMaxWorld >= 5) ? GlitchText : "Progress:") + "</size>";

		text += "\n<size=24>Zone " + UnlockedMaxWorld + "/6</size>";
		//Set Text
		_TextMesh.text = text;

		IconScript.SpeedLerp = Mathf.Lerp(IconScript.SpeedLerp, 0f, 4f * Time.deltaTime);
	}
}
