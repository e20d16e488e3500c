/*
 * Runs a hub station where the local player spends a saved currency to raise the level of the
 * character they are currently playing. Each frame, Update either claims the shared
 * MainNetwork.DoCustomize slot for a nearby locally owned player or, once claimed, pulls that
 * player into orbit, reads menu input and rebuilds a rich-text menu in the TextMesh. When the
 * station is not active it shows only the currency count. Currency and per-character levels are
 * read from and written to ES3 with MainNetwork._ES3Settings, and float timers keep feedback
 * messages on screen for a few seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;

public class Hub_Upgrade : MonoBehaviour {

	PhotonView _PhotonView;
	Transform _Transform;
	public Transform IconPivot;
	public Renderer Icon_Renderer;
	Hub_Icon IconScript;
	public TextMesh _TextMesh;

	/// <summary>
	/// Menu cursor: 0 is Upgrade Character and 1 is Close; pushing down raises it, and a value of 2
	/// also closes the menu.
	/// </summary>
	int Select;
	/// <summary>
	/// While true, the stick must return to neutral before it can move the cursor again, so one
	/// push moves it one step.
	/// </summary>
	bool ResetDir;

	/// <summary>
	/// Start of a 1 second cooldown that stops the menu from reopening right after it closes or
	/// while a player is porting.
	/// </summary>
	float LastTimeUsed;
	/// <summary>
	/// These timers hold remaining display seconds; Update counts them down, and a value above zero
	/// shows the matching message.
	/// </summary>
	float NotEnoughCoinsMsg;
	float CharUpgradedMsg;
	float MaxLevelMsg;
	float NibbleCantBeUpgraded;

	int MaxLevel = 3;

	public int UpgradeCurrency;
	/// <summary>
	/// Cached name of the active character; setting it to empty forces its level and cost to be
	/// reloaded on the next frame.
	/// </summary>
	string CharName = string.Empty;
	int CharLevel;
	int CoinsNeeded;

	void Start () {

		_PhotonView = GetComponent<PhotonView> ();
		_Transform = transform;
		IconScript = IconPivot.GetComponent<Hub_Icon> ();

		// The name is set because DoCustomizeWhat is compared against gameObject.name to tell
		// whether this station owns the menu.
		LevelMaster.LevelObjects.Add (gameObject);
		gameObject.name = "Hub_Upgrade";
        UpgradeCurrency = ES3.Load<int>("UpgradeCurrency", 0, MainNetwork._ES3Settings);
    }

	void Update () {

		if (Portal_Boss.PlayerIsPorting) {
			LastTimeUsed = Time.time;
		}

		Icon_Renderer.material.color = Icon_Renderer.material.color;

		if (MainNetwork.DoCustomize == null && Time.time - LastTimeUsed > 1) {
			
			foreach (MyFunctions.PlayerComponents P in MainNetwork.PlayersComponents) {
				// The first player that is locally owned, within 5 units on z and within 2 units
				// in x/y claims the menu; the Vector2 conversion drops z from the distance.
				if (Mathf.Abs (P._Transform.position.z - _Transform.position.z) < 5 && P._PhotonView.isMine && Vector2.Distance (_Transform.position, P._Transform.position) < 2) {
					MainNetwork.DoCustomize = P._Transform;
					MainNetwork.DoCustomizeWhat = gameObject.name;
					ResetDir = true;
					break;
				}
			}
		}

		if (NotEnoughCoinsMsg > 0) {
			NotEnoughCoinsMsg -= Time.deltaTime;
		}

		if (CharUpgradedMsg > 0) {
			CharUpgradedMsg -= Time.deltaTime;
		}

		if (MaxLevelMsg > 0) {
			MaxLevelMsg -= Time.deltaTime;
		}

		if (NibbleCantBeUpgraded > 0) {
			NibbleCantBeUpgraded -= Time.deltaTime;
		}

		if (MainNetwork.DoCustomize != null && MainNetwork.DoCustomizeWhat == gameObject.name) {
			
			// Orbits the player at radius 1.4 around the station, with the target angle turning
			// half a revolution per second and the position easing toward it at rate 8.
			MainNetwork.DoCustomize.position = Vector3.Lerp (MainNetwork.DoCustomize.position, _Transform.position + Quaternion.Euler (0, 0, 360 * Mathf.Repeat (Time.time * 0.5f, 1f)) * Vector3.right * 1.4f, 8 * Time.deltaTime);
			IconScript.SpeedLerp = Mathf.Lerp (IconScript.SpeedLerp, 1, 15*Time.deltaTime);
			Player _Player = MainNetwork.DoCustomize.GetComponent<Player> ();

			if (ResetDir) {
				if (MyInputManager.Input_MoveDir [_Player.LocalPlayer] == Vector2.zero) {
					ResetDir = false;
				}
			} else {
				// Down adds one with no upper clamp, and up clamps at 0.
				if (MyInputManager.Input_MoveDir [_Player.LocalPlayer].y < 0) {
					Select += 1;
					ResetDir = true;
				}
				if (MyInputManager.Input_MoveDir [_Player.LocalPlayer].y > 0) {
					Select -= 1;
					if (Select <= 0) {
						Select = 0;
					}
					ResetDir = true;
				}
			}

			string _string = string.Empty;

			_string += "<size=18>Your acquired\nMalbytes:</size>";
			_string += "\n";
			_string += "<size=30><color=#794FFFFF>\u00A0</color> x " + UpgradeCurrency.ToString () + "</size>";
			_string += "\n";
			_string += "<size=10>\n</size>";
			_string += "<size=30><color=#" + ColorUtility.ToHtmlStringRGB (_Player._Color) + ">" + _Player.gameObject.name + "</color></size>";
			_string += "<size=38>\n</size>";


			_string += "<size=25>";
			if (Select == 0) {
				_string += "<color=#F9F9F9FF>[ ";
			}
			_string += "Upgrade Character";
			if (Select == 0) {
				_string += " ]</color>";
			}
			_string += "</size>";

			// Recomputes only when the character changes or after an upgrade clears CharName.
			// Levels 0, 1 and 2 cost 10, 30 and 60, and any other level gives -1. "Nibble" is
			// forced to level 99, so its cost is -1.
			if (CharName != _Player._Animation_Pivot.GetChild (_Player._Character).gameObject.name) {
				CharName = _Player._Animation_Pivot.GetChild (_Player._Character).gameObject.name;
                CharLevel = ES3.Load<int>(CharName + "Level_V2", 0, MainNetwork._ES3Settings);

                if (CharName == "Nibble") {
					CharLevel = 99;
				}

				CoinsNeeded = -1;

				if (CharLevel == 0) {
					CoinsNeeded = 10;
				}
				if (CharLevel == 1) {
					CoinsNeeded = 30;
				}
				if (CharLevel == 2) {
					CoinsNeeded = 60;
				}
			}

			if (Select == 0 && InputAccept(_Player.LocalPlayer)) {
				// A new purchase is refused while a not-enough or upgraded message is still
				// showing, so repeated presses in that window do not buy again.
				if (CoinsNeeded > 0 && NotEnoughCoinsMsg <= 0 && CharUpgradedMsg <= 0 && CharName != "Nibble") {

					// For example, at level 1 with 25 currency, 25 < 30 shows the not-enough
					// message. With 40 currency, the saved value becomes 10 and the level becomes
					// 2.
					if (CharLevel >= MaxLevel) {
						MaxLevelMsg = 3;
					} else if (UpgradeCurrency < CoinsNeeded) {
						NotEnoughCoinsMsg = 3;
					} else {
						CharUpgradedMsg = 4;

                        // Currency and level are reloaded from the save just before they are
                        // changed, so the written values build on what is stored.
                        UpgradeCurrency = ES3.Load<int>("UpgradeCurrency", 0, MainNetwork._ES3Settings);
                        UpgradeCurrency -= CoinsNeeded;
						ES3.Save<int> ("UpgradeCurrency", UpgradeCurrency, MainNetwork._ES3Settings);

                        CharLevel = ES3.Load<int>(CharName + "Level_V2", 0, MainNetwork._ES3Settings);
                        CharLevel += 1;
                        ES3.Save<int>(CharName + "Level_V2", CharLevel, MainNetwork._ES3Settings);

                        _Player.DoSetStats (true);
						// Clearing the cache makes the next frame reload the new level and its
						// next cost.
						CharName = string.Empty;
					}
				}

				if (CharName == "Nibble") {
					NibbleCantBeUpgraded = 3;
				}
			}

			_string += "<size=18>";
			_string += "<color=#9E9E9ED4>";
			if (CharName != string.Empty) {

				// Only one message is shown, in this priority; otherwise the current level is
				// shown, with either the next cost or the max-level notice.
				if (NibbleCantBeUpgraded > 0) {
					_string += "\n<size=25><color=#" + ColorUtility.ToHtmlStringRGBA (Color.Lerp (Color.grey, Color.white * 0.8f, Mathf.PingPong (Time.time * 2, 1))) + ">Nibble Can't be Upgraded!</color></size>";
					_string += "\n<size=4> </size>";
				} else if (MaxLevelMsg > 0) {
					_string += "\n<size=25><color=#" + ColorUtility.ToHtmlStringRGBA (Color.Lerp (Color.grey, Color.white * 0.8f, Mathf.PingPong (Time.time * 2, 1))) + ">Max Level reached!</color></size>";
					_string += "\n<size=4> </size>";
				} else if (NotEnoughCoinsMsg > 0) {
					_string += "\n<size=25><color=#" + ColorUtility.ToHtmlStringRGBA (Color.Lerp (Color.grey, Color.red, Mathf.PingPong (Time.time * 2, 1))) + ">You need more Malbytes!</color></size>";
					_string += "\n<size=4> </size>";
				} else if (CharUpgradedMsg > 0) {
					_string += "\n<size=29><color=#" + ColorUtility.ToHtmlStringRGBA (Color.Lerp (Color.green, Color.white, Mathf.PingPong (Time.time * 2, 1))) + ">" + CharName + " Upgraded to Level " + CharLevel.ToString () + "!</color></size>";
					_string += "\n<size=4> </size>";
				} else if (CharLevel < MaxLevel) {
					_string += "\n<size=22>'" + CharName + "' Level: " + CharLevel.ToString () + "</size>";
					_string += "\n<size=25>Next level: <color=#794FFFFF>\u00A0</color> x " + CoinsNeeded.ToString () + "</size>";

				} else {
					_string += "\n<size=22>'" + CharName + "' Level: " + CharLevel.ToString () + "</size>";
					_string += "\n<size=25><color=#" + ColorUtility.ToHtmlStringRGBA (Color.Lerp (Color.white*0.7f, Color.white*0.8f, Mathf.PingPong (Time.time * 2, 1))) + ">Max level reached!</color></size>";
				}
			}
			_string += "</color>";
			_string += "</size>";

			_string += "\n";
			_string += "<size=8>\n</size>";

			_string += "<size=30>";
			if (Select == 1) {
				_string += "<color=#F9F9F9FF>[ ";
			}
			_string += "Close";
			if (Select == 1) {
				_string += " ]</color>";
			}
			_string += "</size>";

			// Because && binds tighter than ||, Select == 2 closes the menu without any accept
			// press.
			if (InputAccept(_Player.LocalPlayer) && Select == 1 || Select == 2) {
				LastTimeUsed = Time.time;
				MainNetwork.DoCustomize = null;
			}

			_string += "\n";
			_string += "<size=8>\n</size>";
			_string += "<size=20><color=#333333CA>--------</color></size>";
			_string += "\n";
			_string += "<size=20><color=#E1E1E1FF>Upgrade</color></size>";

			// A base font size of 1 means every visible size comes from the size tags in the
			// string.
			_TextMesh.fontSize = 1;
			_TextMesh.text = _string;


		} else {
			_TextMesh.fontSize = 1;
			string _string = string.Empty;
			_string = "<size=30><color=#794FFFFF>\u00A0</color> x " + UpgradeCurrency.ToString () + "</size>";
			_string += "\n";
			_string += "<size=10>\n</size>";
			_string += "\n<size=20>Upgrade</size>";

		
            _TextMesh.text = _string;
			IconScript.SpeedLerp = Mathf.Lerp (IconScript.SpeedLerp, 0, 4 * Time.deltaTime);

			// Resets the cursor so the menu always opens on Upgrade Character.
			Select = 0;
		}

	}
		

	/// <summary>
	/// Accepts a confirm press, the Return key, or a jump press from a player whose input type is
	/// Controler.
	/// </summary>
	bool InputAccept (int LocalPlayer)
	{
		bool b = true;
		return MyInputManager.Input_ConfirmDown [LocalPlayer] || Input.GetKeyDown (KeyCode.Return) || MyInputManager.PlayerInputType [LocalPlayer] == (int)MyInputManager.PlayerInputTypes.Controler && MyInputManager.Input_JumpDown [LocalPlayer]==b;
	}

}
