using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps the run's challenge counters and flags in ChallState and hands unlocked challenges to the
/// UnlockManager.
/// </summary>
public class ChallengesManager : MonoBehaviour
{
	public static Hashtable ChallState = new Hashtable();

	/// <summary>An int value adds to the counter, any other value sets the state.</summary>
	public static void AddState(string _Name, object _Value) {
		if(_Value is int && ChallState.ContainsKey(_Name) && ChallState[_Name] is int) {
			ChallState[_Name] = (int)ChallState[_Name] + (int)_Value;
		}
		else {
			ChallState[_Name] = _Value;
		}
	}

	public static void SetState(string _Name, int _Value) {
		ChallState[_Name] = _Value;
	}

	public static void SetStompChallenge() {
		AddState("Stomps", 1);
	}

	public static void SetDie50TimesChallenge() {
		AddState("Deaths", 1);
	}

	public void DoUnlock(string _ChallengeName) {
		UnlockManager.NewUnlocks.Add(new object[] { _ChallengeName });
	}
}
