using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unlocks earned during the run and waiting to be shown, e.g. ["UnlockRandomSkin"]. Each frame it
/// takes the unlocks it has a rule for; the others stay in the list.
/// </summary>
public class UnlockManager : MonoBehaviour
{
	public static List<object[]> NewUnlocks = new List<object[]>();

	void Update() {
		for(int i = NewUnlocks.Count - 1; i >= 0; i--) {
			if(Equals(NewUnlocks[i][0], "UnlockRandomSkin")) {
				NewUnlocks.RemoveAt(i);
				UnlockRandomSkin();
			}
		}
	}

	/// <summary>
	/// Adds one skin of Resources "Materials/PlayerSkins" (not a "Level" one) that the save does not
	/// hold yet to UnlockedSkins, and names it at player 0.
	/// </summary>
	void UnlockRandomSkin() {
		List<string> unlockedSkins = ES3.Load<List<string>>("UnlockedSkins", MainNetwork._ES3Settings);
		List<string> lockedSkins = new List<string>();
		foreach(Object skin in Resources.LoadAll("Materials/PlayerSkins", typeof(Material))) {
			if(!skin.name.Contains("Level") && !unlockedSkins.Contains(skin.name)) {
				lockedSkins.Add(skin.name);
			}
		}
		string newSkin = lockedSkins[Random.Range(0, lockedSkins.Count)];
		unlockedSkins.Add(newSkin);
		ES3.Save<List<string>>("UnlockedSkins", unlockedSkins, MainNetwork._ES3Settings);
		MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, MainNetwork.MyPlayerPhotonView.viewID, "New skin unlocked: " + newSkin + "!", 5f, false);
	}
}
