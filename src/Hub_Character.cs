/*
 * Runs a hub station where the local player picks a character. When an owned player comes within
 * reach and no station holds the shared MainNetwork.DoCustomize slot, this station claims it,
 * pulls that player into orbit, and rebuilds a rich-text menu in _TextMesh every frame. Stick
 * presses move Select between rows, and left or right on the top row cycles through UnlockedChars,
 * announcing each choice to every client through the DoSetChar and DoSetSkin RPCs. Unlock data is
 * loaded from ES3 and PlayerPrefs in Start, while saved levels and upgrade currency are read from
 * ES3 as the menu runs. While the slot is held elsewhere or empty, it shows a compact label and
 * resets its selection state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Hub_Character : MonoBehaviour
{
	//Networking
	PhotonView _PhotonView;
	//	Cached Components
	private Transform _Transform;
	//Refs
	public Transform IconPivot;
	public Renderer Icon_Renderer;
	Hub_Icon IconScript;
	public TextMesh _TextMesh;

	/// <summary>
	/// Names loaded from the ES3 save; Select_Character walks through positions in this list.
	/// </summary>
	List<string> UnlockedChars = new List<string>();
	/// <summary>
	/// Subset of UnlockedChars whose NewUnlockedChar PlayerPrefs flag is 1, listed in green until
	/// the menu has been shown once.
	/// </summary>
	List<string> RecentlyUnlockedChars = new List<string>();
	/// <summary>
	/// Menu row: 0 is the character picker, then Generate for Nibble, then Close; Up clamps at 0,
	/// but Down has no upper clamp.
	/// </summary>
	int Select = 0;
	/// <summary>
	/// Edge latch for stick input: while true, no row or character change happens until the stick
	/// returns to zero.
	/// </summary>
	bool ResetDir;

	string CharName = string.Empty;
	int CharLevel = 0;

	/// <summary>
	/// -1 means not yet synced to the player's current character; it is recalculated on the first
	/// frame the menu is open.
	/// </summary>
	int Select_Character = -1;

	bool ClearRecentUnlocks;

	/// <summary>
	/// Time of the last close or porting; auto-claiming waits a full second after it.
	/// </summary>
	float LastTimeUsed;

	int Progress;

	void Start() {
		_PhotonView = GetComponent<PhotonView>();
		_Transform = transform;
		IconScript = IconPivot.GetComponent<Hub_Icon>();
		LevelMaster.LevelObjects.Add(gameObject);
		name = "Hub_Character";

		UnlockedChars = ES3.Load<List<string>>("UnlockedChars_V2", MainNetwork._ES3Settings);
		foreach (var item in UnlockedChars) {
			if(PlayerPrefs.GetInt("NewUnlockedChar" + item) == 1) {
				RecentlyUnlockedChars.Add(item);
			}
		}
		// Percent of characters unlocked, counting the Player prefab's _Animation_Pivot children
		// and subtracting one from both sides; e.g. 4 unlocked of 13 children gives 100*3/12 = 25.
		Progress = Mathf.RoundToInt(100f * (UnlockedChars.Count - 1) / (((GameObject)Resources.Load("Player")).GetComponent<Player>()._Animation_Pivot.transform.childCount-1));
	}

	void Update() {
		// During porting the timer keeps refreshing, so the menu cannot be claimed while it lasts.
		if(Portal_Boss.PlayerIsPorting) {
			LastTimeUsed = Time.time;
		}

		//	Always Run
		Icon_Renderer.material.color = Icon_Renderer.material.color;
		// Claims the slot only for a player owned here, within 5 units on z and within 2 units in
		// x/y (Vector2.Distance drops z); ResetDir starts latched so the stick held while
		// approaching does not scroll.
		if(MainNetwork.DoCustomize == null && Time.time - LastTimeUsed > 1f) {
			for (int i = 0; i < MainNetwork.PlayersComponents.Length; i++) {
				if(Mathf.Abs(MainNetwork.PlayersComponents[i]._Transform.position.z - _Transform.position.z) < 5f && MainNetwork.PlayersComponents[i]._PhotonView.isMine && Vector2.Distance(_Transform.position, MainNetwork.PlayersComponents[i]._Transform.position) < 2f) {
					MainNetwork.DoCustomize = MainNetwork.PlayersComponents[i]._Transform;
					MainNetwork.DoCustomizeWhat = gameObject.name;
					ResetDir = true;
					break;
				}
			}
		}

		//	If this is the character being customized...
		if(MainNetwork.DoCustomize != null && MainNetwork.DoCustomizeWhat == gameObject.name) {
			//	Move Character
			MainNetwork.DoCustomize.position = Vector3.Lerp(MainNetwork.DoCustomize.position, _Transform.position + Quaternion.Euler(0f, 0f, 360f * (Mathf.Repeat(Time.time * 0.5f, 1f))) * Vector3.right * 1.4f, 8f * Time.deltaTime);
			IconScript.SpeedLerp = Mathf.Lerp(IconScript.SpeedLerp, 1f, 15f * Time.deltaTime);
			Player pPlayer = MainNetwork.DoCustomize.GetComponent<Player>();

			// Releasing the stick to zero unlatches, so each push moves exactly one step.
			if(ResetDir && MyInputManager.Input_MoveDir[pPlayer.LocalPlayer] == Vector2.zero) {
				ResetDir = false;
			}
			if(!ResetDir) {
				//	Down
				if(MyInputManager.Input_MoveDir[pPlayer.LocalPlayer].y < 0) {
					// Rows beyond Close are not clamped here; the close check below catches them.
					Select = Select + 1;
					ResetDir = true;
				}
				//	Up
				if(MyInputManager.Input_MoveDir[pPlayer.LocalPlayer].y > 0) {
					Select = Select - 1;
					if(Select <= 0) { Select = 0; }
					ResetDir = true;
				}
			}

			string text = string.Empty;
			//	Unlocks
			ClearRecentUnlocks = true;
			text += "<size=18><color=#20FF46FF>";
			foreach (var item in RecentlyUnlockedChars) {
				text += "+ '" + item + "'";
				text += "\n";
			}
			text += "</color></size>";
			//	padding
			text += "\n";
			text += "<size=4>\n</size>";
			//	Player
			text += "<size=30><color=#" + ColorUtility.ToHtmlStringRGB(pPlayer._Color) + ">" + pPlayer.gameObject.name + "</color></size>";
			text += "<size=38>\n</size>";
			//	Character
			if(Select_Character == -1) {
				Select_Character = pPlayer._Character;
				for (int i = 0; i < UnlockedChars.Count; i++) {
					if(pPlayer._CharacterName == UnlockedChars[i]) {
						Select_Character = i;
						i = 9999;
					}
				}
			}
			//	Character Select
			if(Select == 0 && !ResetDir) {
				// Left wraps from 0 to the last entry, e.g. with 3 unlocked 0 becomes 2; the name
				// and its saved level go to all clients, stats are recomputed, and the skin is
				// re-sent after the character change.
				if(MyInputManager.Input_MoveDir[pPlayer.LocalPlayer].x < 0) {
					Select_Character = Select_Character - 1;
					if(Select_Character <= -1) { Select_Character = UnlockedChars.Count-1; }
					CharName = UnlockedChars[Select_Character];
					int gettedLevel = ES3.Load<int>(CharName + "Level_V2", 0, MainNetwork._ES3Settings);
					//	RPC
					pPlayer.GetComponent<PhotonView>().RPC("DoSetChar", PhotonTargets.All, CharName, gettedLevel);
					pPlayer.DoSetStats(true);
					pPlayer.GetComponent<PhotonView>().RPC("DoSetSkin", PhotonTargets.All, pPlayer.__Skin, pPlayer.__SkinColor, pPlayer.__SkinIntensity);
					ResetDir = true;
					// Cleared so the refresh below reloads the name and level from the player.
					CharName = string.Empty;
				}
				// Right wraps past the last entry back to 0.
				if(MyInputManager.Input_MoveDir[pPlayer.LocalPlayer].x > 0) {
					Select_Character = Select_Character + 1;
					if(Select_Character >= UnlockedChars.Count) { Select_Character = 0; }
					CharName = UnlockedChars[Select_Character];
					int gettedLevel = ES3.Load<int>(CharName + "Level_V2", 0, MainNetwork._ES3Settings);
					//	RPC
					pPlayer.GetComponent<PhotonView>().RPC("DoSetChar", PhotonTargets.All, CharName, gettedLevel);
					pPlayer.DoSetStats(true);
					pPlayer.GetComponent<PhotonView>().RPC("DoSetSkin", PhotonTargets.All, pPlayer.__Skin, pPlayer.__SkinColor, pPlayer.__SkinIntensity);
					ResetDir = true;
					CharName = string.Empty;
				}
			}
			//	Update Char/Lvl
			if(CharName != pPlayer._Animation_Pivot.GetChild(pPlayer._Character).gameObject.name) {
				CharName = pPlayer._Animation_Pivot.GetChild(pPlayer._Character).gameObject.name;
				CharLevel = ES3.Load<int>(CharName + "Level_V2", 0, MainNetwork._ES3Settings);
			}
			text += "<size=25>";
			if(Select == 0) {
				text += "<color=#F9F9F9FF>[ ";
			}
			text += "< Character: " + CharName + " >";
			if(Select == 0) {
				text += " ]</color>";
			}
			text += "</size>";

			text += "<size=18>";
			text += "<color=#9E9E9ED4>";
			//	Descriptions
			if(CharName == "Chap") { text += "\nThe average dude,"; text += "\nwith average stats."; }
			if(CharName == "Baby") { text += "\nGets more Health drops!"; text += "\nbut he is pretty weak."; }
			if(CharName == "Quick") { text += "\nStarts with the 'Dash'!"; text += "\nAnd he runs very fast."; }
			if(CharName == "Croc") { text += "\nA very strong guy!"; }
			if(CharName == "Squib") { text += "\nDamage increased"; text += "\nAnd more jumps!"; }
			if(CharName == "Dully") { text += "\nLow Health => Higher Firerate!"; }
			if(CharName == "Spider") { text += "\nSticks to walls"; text += "\nand has great air control!"; }
			if(CharName == "Igor") { text += "\nHe is Furious!"; text += "\nKills add up stacking damage!"; }
			if(CharName == "Faily") { text += "\nHe makes some great tunes!"; }
			if(CharName == "Bob") { text += "\nA little goofball."; text += "\nBlocks projectiles when stomping!"; }
			if(CharName == "GlitchPixel") { text += "\nJust a little Pixel."; }
			if(CharName == "Luna") { text += "\nShe wields sparkling stars!"; }
			if(CharName == "Nibble") { text += "\nRandomized starting stats and Item!"; text += "\nNeeds to be re-generated after death."; }
			//	Level
			if(CharName != "Nibble") {
				text += "\nLevel: " + CharLevel;
			}
			text += "</color>";
			text += "</size>";
			//	padding
			text += "\n";
			text += "<size=8>\n</size>";
			//	Nibble Generate
			int wAddition = 0;
			if(CharName == "Nibble") {
				wAddition = 1;
				text += "<size=25>";
				if(Select == 1) {
					text += "<color=#F9F9F9FF>[ ";
				}
				text += "Generate: ";
				text += "<size=30><color=#794FFFFF>" + "\u00A0" + "</color> x 20" + "</size>";
				if(Select == 1) {
					text += " ]</color>";
				}
				text += "</size>";
				//	Use Input
				if(InputAccept(pPlayer.LocalPlayer) && Select == 1 && ES3.Load<int>("UpgradeCurrency", 0, MainNetwork._ES3Settings) >= 20) {
					ES3.Save<int>("UpgradeCurrency", ES3.Load<int>("UpgradeCurrency", 0, MainNetwork._ES3Settings) - 20, MainNetwork._ES3Settings);
					PlayerPrefs.SetInt("NibbleAlive", 1);
					PlayerPrefs.SetInt("NibbleInit", 0);
					PlayerPrefs.Save();
					pPlayer.DoSetStats(true);
					pPlayer.GetComponent<PhotonView>().RPC("DoSetChar", PhotonTargets.All, "Nibble", 0);
					//	Update UpgradeCurrencys
					foreach (var item in LevelMaster.LevelObjects) {
						if(item != null && item.name.Contains("Hub_Upgrade")) {
							item.GetComponent<Hub_Upgrade>().UpgradeCurrency = ES3.Load<int>("UpgradeCurrency", 0, MainNetwork._ES3Settings);
							break;
						}
					}
				}
			}
			//	padding
			text += "\n";
			text += "<size=8>\n</size>";
			//	Close
			text += "<size=30>";
			if(Select == 1 + wAddition) {
				text += "<color=#F9F9F9FF>[ ";
			}
			text += "Close";
			if(Select == 1 + wAddition) {
				text += " ]</color>";
			}
			text += "</size>";
			//	Confirm Close
			if(InputAccept(pPlayer.LocalPlayer) && Select == 1 + wAddition || Select == 2 + wAddition) {
				LastTimeUsed = Time.time;
				for (int i = 0; i < MainNetwork.PlayersComponents.Length; i++) {
					// Shows stats for the owned player whose LocalPlayer is 0, using its index in
					// PlayersComponents.
					if(MainNetwork.PlayersComponents[i]._PhotonView.isMine && MainNetwork.PlayersComponents[i]._Player.LocalPlayer == 0) {
						IngameGui.PlayerStats_Rect.width = -1f;
						MainNetwork.PlayersComponents[i]._Player._PlayerStats.SetStats(false);
						IngameGui.PlayerStatsToShow = Array.IndexOf(MainNetwork.PlayersComponents, MainNetwork.PlayersComponents[i]);
						break;
					}
				}
				// Freeing the slot lets any station claim a player again.
				MainNetwork.DoCustomize = null;
			}
			//	padding
			text += "\n";
			text += "<size=8>\n</size>";

			//	Headr
			text += "<size=20><color=#333333CA>--------</color></size>";
			text += "\n";
			text += "<size=20><color=#E1E1E1FF>Character</color></size>";
			//Change Size
			_TextMesh.fontSize = 1;
			//Set Text
			_TextMesh.text = text;
		}
		//	This character not being customized
		else {
			string text = string.Empty;
			//Change Size
			_TextMesh.fontSize = 1;
			if(RecentlyUnlockedChars.Count > 0) {
				// The lerp factor swings between 0.3 and 1.0, so the label pulses from pale to
				// full green over 2 seconds.
				text += "<size=18><color=#" + ColorUtility.ToHtmlStringRGB(Color.Lerp(Color.white, Color.green, 0.3f + (Mathf.PingPong(Time.time, 1f) * 0.7f))) + ">";
				text += "New Unlocks!";
				text += "</color></size>";
				text += "\n";
				text += "<size=8>\n</size>";
			}
			else {
				text += "<size=20><color=#00FF0C74>" + Progress.ToString() + "%</color></size>";
				text += "\n";
				text += "<size=5>\n</size>";
			}

			text += "\n<size=20>Character</size>";
			//Set Text
			_TextMesh.text = text;

			// Eases the icon back to its idle pulse.
			IconScript.SpeedLerp = Mathf.Lerp(IconScript.SpeedLerp, 0f, 4f * Time.deltaTime);

			// Resetting here makes the next opening re-sync to the player's character.
			Select_Character = -1;
			// Flags are cleared only after the menu has been shown, so "New Unlocks!" stays until
			// then.
			if(ClearRecentUnlocks) {
				ClearRecentUnlocks = false;
				foreach (var item in RecentlyUnlockedChars) {
					PlayerPrefs.SetInt("NewUnlockedChar" + item, 0);
				}
				RecentlyUnlockedChars.Clear();
			}

			// Latched so the next opening needs the stick released first; the row returns to the
			// picker.
			ResetDir = true;
			CharName = string.Empty;
			Select = 0;
		}
	}
	/// <summary>
	/// True on the confirm button, the Return key, or, when PlayerInputType is 1, the jump press;
	/// comparing with pbool, which is true, just tests the jump flag.
	/// </summary>
	bool InputAccept(int LocalPlayer) {
		bool pbool = true;
		return MyInputManager.Input_ConfirmDown[LocalPlayer] || Input.GetKeyDown(KeyCode.Return) || (MyInputManager.PlayerInputType[LocalPlayer] == 1 && MyInputManager.Input_JumpDown[LocalPlayer] == pbool);
	}
}
