/*
 * Builds each player's starting stats and writes them into the shared Photon room properties.
 * Every key is prefixed with the player's PhotonView ID, so several players can share one table.
 * DoSetStats picks a stat block from the name of the shown character model and the level saved for
 * it. For one character it instead rolls a seeded random loadout. When the room carries a Continue
 * record, it swaps in the carried-over items, health, coins and bombs. It then records the current
 * level position, runs the start handler of each rarity 10 item, and sends everything in one
 * SetCustomProperties call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using Photon;
using UnityEngine.UI;
using UnityEngine.PostProcessing;
using System.Linq;
using UMA;

public partial class Player : UnityEngine.MonoBehaviour {

	/// <summary>
	/// Writes the player's starting stats into the room properties. Without _override it does
	/// nothing once this view's Health key exists, so repeated calls keep the current stats.
	/// Passing true rebuilds them from scratch and replaces every key it writes.
	/// </summary>
	public void DoSetStats(bool _override) {
		// Looked up lazily so the method still works when called before the cached PhotonView has
		// been set.
		if(_PhotonView == null) {
			_PhotonView = GetComponent<PhotonView>();
		}
		// Health serves as the marker that stats were already written for this view ID. Keys are
		// the numeric view ID followed by the stat name, e.g. view 1001 gives "1001Health".
		if(!PhotonNetwork.room.CustomProperties.ContainsKey(_PhotonView.viewID + "Health") || _override) {
			// All new values are gathered here and sent together at the end. Photon removes a room
			// key whose value is sent as null, and the Continue block relies on that.
			ExitGames.Client.Photon.Hashtable _CustomProperties = new ExitGames.Client.Photon.Hashtable {};
			// The character is identified by the name of the child object at index _Character
			// under _Animation_Pivot. The branches below compare exact names, so renaming that
			// object changes which block runs.
			string _CharacterName = _Animation_Pivot.GetChild(_Character).gameObject.name;
			// Level saved by Easy Save under the character name plus "Level_V2", or 0 when nothing
			// was saved. Most formulas below scale linearly with it and are not clamped, while
			// item unlocks stop at level 3.
			int _CharacterLevel = ES3.Load<int>(_CharacterName + "Level_V2", 0, MainNetwork._ES3Settings);
			// Only one branch can match because the names differ. Each branch must add an ItemList
			// entry, since the Continue block and the item loop at the end read it as a short
			// array.
			if(_CharacterName == "Chap") {
				// Health and HealthMax start equal in every branch, so each character begins at
				// full health.
				_CustomProperties.Add(_PhotonView.viewID + "Health",            6);
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         6);
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             1);
				// Example at level 2: Damage is 1.5 + 0.3 = 1.8 and FireRate is 1 + 0.3 = 1.3.
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            1.5f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          1f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1f);
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         22f);
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  1f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1f);
				// Starting items are stored as an array of short IDs, resolved from item names
				// through ItemList.ItemNameToID.
				List<short> _ItemList = new List<short>();
				if(_CharacterLevel >= 3) {
					_ItemList.Add( (short)ItemList.ItemNameToID("ItemReroll") );
				}
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "Baby") {
				// The health bonus is capped at 2 levels: level 0 gives 7, level 1 gives 8, and
				// level 2 or higher gives 9.
				_CustomProperties.Add(_PhotonView.viewID + "Health",            7 + Mathf.RoundToInt(Mathf.Clamp(_CharacterLevel, 0, 2)));
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         7 + Mathf.RoundToInt(Mathf.Clamp(_CharacterLevel, 0, 2)));
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            1.35f + (0.15f * _CharacterLevel));
				// FireRate has no level term here, so it stays 1 at every level.
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          1f);
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1f);
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         18f);
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        1.25f);
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  1f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1f);
				List<short> _ItemList = new List<short>();
				_ItemList.Add( (short)ItemList.ItemNameToID("ExtraHearts") );
				if(_CharacterLevel >= 3) {
					// Adding the same ID again gives a second copy, because the list allows
					// duplicates.
					_ItemList.Add( (short)ItemList.ItemNameToID("ExtraHearts") );
				}
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "Quick") {
				_CustomProperties.Add(_PhotonView.viewID + "Health",            5);
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         5);
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            1.25f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          1f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1f + (0.2f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         26f);
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        1f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  1f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1f);
				if(_CharacterLevel >= 3) {
					// Overridden through the indexer because the key was already added above; a
					// second Add with the same key would throw.
					_CustomProperties[_PhotonView.viewID + "FireRateMultiplier"] = 1.35f;
				}
				List<short> _ItemList = new List<short>(); 
				_ItemList.Add( (short)ItemList.ItemNameToID("Dash") );
				// The checks are independent, so at level 2 or above the list holds both Dash and
				// FireFeet.
				if(_CharacterLevel >= 2) {
					_ItemList.Add( (short)ItemList.ItemNameToID("FireFeet") );
				}
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "Croc") {
				_CustomProperties.Add(_PhotonView.viewID + "Health",            4);
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         4);
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             0);
				// Example at level 3: Damage is 4.25 + 0.75 = 5.0, but DamageMultiplier starts at
				// 0.5 here instead of the usual 1.
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            4.25f + (0.25f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          1.25f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1f);
				// Crit chance starts at 10 here, against 1 for most fixed blocks.
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        10f);
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         21f);
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  0.5f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1f);
				List<short> _ItemList = new List<short>(); 
				// Each threshold adds one more BuffedShots copy, so level 1 has one, level 2 has
				// two and level 3 has three.
				if(_CharacterLevel >= 1) {
					_ItemList.Add( (short)ItemList.ItemNameToID("BuffedShots") );
				}
				if(_CharacterLevel >= 2) {
					_ItemList.Add( (short)ItemList.ItemNameToID("BuffedShots") );
				}
				if(_CharacterLevel >= 3) {
					_ItemList.Add( (short)ItemList.ItemNameToID("BuffedShots") );
				}
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "Squib") {
				_CustomProperties.Add(_PhotonView.viewID + "Health",            6);
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         6);
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            1f + (0.1f * _CharacterLevel));
				// FireRate grows faster here than elsewhere: level 0 gives 0.7, and level 3 gives
				// 0.7 + 1.2 = 1.9.
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          0.7f + (0.4f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1.5f);
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         22f);
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        0.75f);
				// This multiplier also scales with level, e.g. 1.2 at level 0 and 1.5 at level 3.
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  1.2f + (0.1f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1f);
				List<short> _ItemList = new List<short>(); 
				_ItemList.Add( (short)ItemList.ItemNameToID("ExtraJump") );
				if(_CharacterLevel >= 3) {
					_ItemList.Add( (short)ItemList.ItemNameToID("HeavyHammer") );
				}
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "Dully") {
				_CustomProperties.Add(_PhotonView.viewID + "Health",            6);
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         6);
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            1.25f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          1.1f + (0.1f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1f);
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        1f);
				// MoveSpeed rises by one unit per level, e.g. 23 at level 3.
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         20f + (1f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  1f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1f);
				List<short> _ItemList = new List<short>();
				_ItemList.Add( (short)ItemList.ItemNameToID("Masochism") );
				if(_CharacterLevel >= 2) {
					_ItemList.Add( (short)ItemList.ItemNameToID("RandomShots") );
				}
				if(_CharacterLevel >= 3) {
					_ItemList.Add( (short)ItemList.ItemNameToID("HomingShots") );
				}
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "Spider") {
				_CustomProperties.Add(_PhotonView.viewID + "Health",            5);
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         5);
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            1.25f + (0.15f * _CharacterLevel));
				// FireRate is fixed at 1.5, while ShotSpeed and Damage carry the level terms.
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          1.5f);
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1f + (0.15f * _CharacterLevel));
				// Crit chance is purely level times 5, so it is 0 at level 0 and 15 at level 3.
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        5f * _CharacterLevel);
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         23f);
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        1.75f);
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  1f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1f);
				List<short> _ItemList = new List<short>();
				// Level 1 and level 3 each add one ElectricField, so level 2 still has one and
				// level 3 has two.
				if(_CharacterLevel >= 1) {
					_ItemList.Add( (short)ItemList.ItemNameToID("ElectricField") );
				}
				if(_CharacterLevel >= 3) {
					_ItemList.Add( (short)ItemList.ItemNameToID("ElectricField") );
				}
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "Igor") {
				_CustomProperties.Add(_PhotonView.viewID + "Health",            5);
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         5);
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            1.2f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          1.3f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1f);
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         22f);
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",   1f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier", 1f);
				List<short> _ItemList = new List<short>();
				_ItemList.Add( (short)ItemList.ItemNameToID("Furious") );
				if(_CharacterLevel >= 3) {
					_ItemList.Add( (short)ItemList.ItemNameToID("DamageBoost") );
				}
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "Faily") {
				_CustomProperties.Add(_PhotonView.viewID + "Health",            5);
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         5);
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             1);
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            1.5f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          1f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1f);
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         22f);
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",   1f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier", 1f);
				List<short> _ItemList = new List<short>();
				_ItemList.Add( (short)ItemList.ItemNameToID("Cacophony") );
				if(_CharacterLevel >= 3) {
					_ItemList.Add( (short)ItemList.ItemNameToID("Map") );
				}
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "Bob") {
				_CustomProperties.Add(_PhotonView.viewID + "Health",            6);
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         6);
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            1.35f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          1f + (0.15f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1.4f);
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         22f + (1f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  1f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1f);
				List<short> _ItemList = new List<short>();
				_ItemList.Add( (short)ItemList.ItemNameToID("SafetyDuck") );
				if(_CharacterLevel >= 3) {
					_ItemList.Add( (short)ItemList.ItemNameToID("SafetyBubble") );
				}
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "GlitchPixel") {
				// No stat here uses the level, so these values are fixed; only the HealthShield
				// item depends on it.
				_CustomProperties.Add(_PhotonView.viewID + "Health",            1);
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         1);
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             1);
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            1.5f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          1f);
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1.5f);
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        25f);
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         22f);
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        1.5f);
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  1.5f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1.5f);
				List<short> _ItemList = new List<short>();
				if(_CharacterLevel >= 3) {
					_ItemList.Add( (short)ItemList.ItemNameToID("HealthShield") );
				}
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "Luna") {
				_CustomProperties.Add(_PhotonView.viewID + "Health",            6);
				_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         6);
				_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
				_CustomProperties.Add(_PhotonView.viewID + "Bombs",             1);
				_CustomProperties.Add(_PhotonView.viewID + "Damage",            1.2f + (0.1f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "FireRate",          1f + (0.1f * _CharacterLevel));
				_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         1f);
				_CustomProperties.Add(_PhotonView.viewID + "CritChance",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         21f);
				_CustomProperties.Add(_PhotonView.viewID + "AirControl",        1f);
				_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  1f);
				_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1f);
				if(_CharacterLevel >= 3) {
					// Replaced through the indexer because Bombs was already added, so level 3
					// starts with 2 bombs instead of 1.
					_CustomProperties[_PhotonView.viewID + "Bombs"] = 2;
				}
				List<short> _ItemList = new List<short>();
				_ItemList.Add( (short)ItemList.ItemNameToID("WhimsicalStar") );
				_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
			}
			if(_CharacterName == "Nibble") {
				// Random stats for this character come from a seed kept in PlayerPrefs, so the
				// same stored seed gives the same stats each time this branch runs.
				int _NibbleInit = 0;
				if(PlayerPrefs.GetInt("NibbleInit", 0) > 0) {
					_NibbleInit = PlayerPrefs.GetInt("NibbleInit", 0);
				} else {
					// On first use the seed is milliseconds since startup plus 1. The plus 1 keeps
					// it above 0, so later runs pass the check above and reuse it. Example: 2.5
					// seconds after start gives 2501.
					_NibbleInit = 1 + Mathf.RoundToInt(Time.realtimeSinceStartup * 1000);
					PlayerPrefs.SetInt("NibbleInit", _NibbleInit);
					PlayerPrefs.Save();
				}
				// Seeds Unity's global generator. Every Random call below draws from this sequence
				// in order. Adding, removing or reordering any draw, including the 50% item rolls,
				// changes the results for a seed that is already saved.
				Random.InitState(_NibbleInit);
				// Any NibbleAlive value other than 1 takes the else branch, which has minimal
				// stats and no items.
				if(PlayerPrefs.GetInt("NibbleAlive", 0) == 1) {
					// Integer Random.Range excludes its top value, so base health is 3 to 6. One
					// more roll may replace it: up to 0.05 gives 4 to 10, above 0.05 up to 0.1
					// gives 3 to 8, and anything higher keeps the base.
					_CustomProperties.Add(_PhotonView.viewID + "Health",            Random.Range(3, 7));
					float _NibbleRandom = Random.value;
					if(_NibbleRandom <= 0.05f) {
						_CustomProperties[_PhotonView.viewID + "Health"] = Random.Range(4, 11);
					} else if(_NibbleRandom <= 0.1f) {
						_CustomProperties[_PhotonView.viewID + "Health"] = Random.Range(3, 9);
					}
					// HealthMax copies whatever Health ended up as after the override roll.
					_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         _CustomProperties[_PhotonView.viewID + "Health"] );
					_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
					_CustomProperties.Add(_PhotonView.viewID + "Bombs",             0);
					_NibbleRandom = Random.value;
					// Bombs come from one roll: up to 0.04 gives 3, up to 0.15 gives 2, up to 0.3
					// gives 1, otherwise the 0 added above stays.
					if(_NibbleRandom <= 0.04f) {
						_CustomProperties[_PhotonView.viewID + "Bombs"] = 3;
					} else if(_NibbleRandom <= 0.15f) {
						_CustomProperties[_PhotonView.viewID + "Bombs"] = 2;
					} else if(_NibbleRandom <= 0.3f) {
						_CustomProperties[_PhotonView.viewID + "Bombs"] = 1;
					}
					// Float Random.Range includes both ends. Multiplying by 10, rounding and
					// dividing by 10 keeps one decimal, e.g. 1.37 becomes 13.7, then 14, then 1.4.
					_CustomProperties.Add(_PhotonView.viewID + "Damage",            (Mathf.Round(Random.Range(0.8f, 2.0f) * 10)) / 10);
					_NibbleRandom = Random.value;
					// A roll up to 0.05 gives 2.4 to 3.0 and one up to 0.1 gives 1.5 to 2.5. These
					// ranges overlap the base range, so an override is not always higher.
					if(_NibbleRandom <= 0.05f) {
						_CustomProperties[_PhotonView.viewID + "Damage"] = (Mathf.Round(Random.Range(2.4f, 3.0f) * 10)) / 10;
					} else if(_NibbleRandom <= 0.1f) {
						_CustomProperties[_PhotonView.viewID + "Damage"] = (Mathf.Round(Random.Range(1.5f, 2.5f) * 10)) / 10;
					}
					_CustomProperties.Add(_PhotonView.viewID + "FireRate",          (Mathf.Round(Random.Range(0.8f, 1.6f) * 10)) / 10);
					_NibbleRandom = Random.value;
					// The first band, up to 0.1, gives 1.0 to 1.7. The second band, above 0.1 up
					// to 0.2, gives 1.5 to 2.0.
					if(_NibbleRandom <= 0.1f) {
						_CustomProperties[_PhotonView.viewID + "FireRate"] = (Mathf.Round(Random.Range(1.0f, 1.7f) * 10)) / 10;
					} else if(_NibbleRandom <= 0.2f) {
						_CustomProperties[_PhotonView.viewID + "FireRate"] = (Mathf.Round(Random.Range(1.5f, 2.0f) * 10)) / 10;
					}
					_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         (Mathf.Round(Random.Range(0.8f, 2.0f) * 10)) / 10);
					// Stored as a float like the other characters' CritChance. The base is 1 to
					// 30, then a roll up to 0.1 gives 1 to 80 and up to 0.3 gives 10 to 40.
					_CustomProperties.Add(_PhotonView.viewID + "CritChance",        (float)Random.Range(1, 31));
					_NibbleRandom = Random.value;
					if(_NibbleRandom <= 0.1f) {
						_CustomProperties[_PhotonView.viewID + "CritChance"] = (float)Random.Range(1, 81);
					} else if(_NibbleRandom <= 0.3f) {
						_CustomProperties[_PhotonView.viewID + "CritChance"] = (float)Random.Range(10, 41);
					}
					// MoveSpeed and AirControl get a single rounded roll each, with no override
					// roll.
					_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         (Mathf.Round(Random.Range(18f, 25.0f) * 10)) / 10);
					_CustomProperties.Add(_PhotonView.viewID + "AirControl",        (Mathf.Round(Random.Range(0.5f, 2.0f) * 10)) / 10);
					// Both multipliers start at 1 and are changed by separate rolls: up to 0.05
					// gives 1.2 to 1.4, and up to 0.3 gives 1.0 to 1.3.
					_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  1f);
					_NibbleRandom = Random.value;
					if(_NibbleRandom <= 0.05f) {
						_CustomProperties[_PhotonView.viewID + "DamageMultiplier"] = (Mathf.Round(Random.Range(1.2f, 1.4f) * 10)) / 10;
					} else if(_NibbleRandom <= 0.3f) {
						_CustomProperties[_PhotonView.viewID + "DamageMultiplier"] = (Mathf.Round(Random.Range(1.0f, 1.3f) * 10)) / 10;
					}
					_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1f);
					_NibbleRandom = Random.value;
					if(_NibbleRandom <= 0.05f) {
						_CustomProperties[_PhotonView.viewID + "FireRateMultiplier"] = (Mathf.Round(Random.Range(1.2f, 1.4f) * 10)) / 10;
					} else if(_NibbleRandom <= 0.3f) {
						_CustomProperties[_PhotonView.viewID + "FireRateMultiplier"] = (Mathf.Round(Random.Range(1.0f, 1.3f) * 10)) / 10;
					}
					// Pool of possible starting items. Thirty-four are always added and six only
					// on a 50% roll each, so the pool holds 34 to 40 entries and the optional ones
					// are less likely to be picked.
					List<short> _ItemListAll = new List<short>();
					_ItemListAll.Add( (short)ItemList.ItemNameToID("HomingShots") );
					if(Random.value < 0.5f) {
						_ItemListAll.Add( (short)ItemList.ItemNameToID("PiercingShots") );
					}
					_ItemListAll.Add( (short)ItemList.ItemNameToID("SplitShots") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("FireFeet") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("Drone_303") );
					if(Random.value < 0.5f) {
						_ItemListAll.Add( (short)ItemList.ItemNameToID("DoubleShots") );
					}
					_ItemListAll.Add( (short)ItemList.ItemNameToID("SpinningMace") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("HoverPack") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("BurstShots") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("JumpShots") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("ExplodingShots") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("SuperBombs") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("GatlingGun") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("Map") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("DarkMissiles") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("BabyMissiles") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("StoreSale") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("StakeLauncher") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("SpikedBall") );
					if(Random.value < 0.5f) {
						_ItemListAll.Add( (short)ItemList.ItemNameToID("DamageBoost") );
					}
					_ItemListAll.Add( (short)ItemList.ItemNameToID("MissileBarrage") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("ItemReroll") );
					if(Random.value < 0.5f) {
						_ItemListAll.Add( (short)ItemList.ItemNameToID("SawMassacre") );
					}
					_ItemListAll.Add( (short)ItemList.ItemNameToID("FastShots") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("PlopShots") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("LavaBoots") );
					if(Random.value < 0.5f) {
						_ItemListAll.Add( (short)ItemList.ItemNameToID("Dash") );
					}
					_ItemListAll.Add( (short)ItemList.ItemNameToID("HeadPlant") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("GlitchChests") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("TNT") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("Furious") );
					if(Random.value < 0.5f) {
						_ItemListAll.Add( (short)ItemList.ItemNameToID("ElectricShots") );
					}
					_ItemListAll.Add( (short)ItemList.ItemNameToID("PoisonShots") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("MasterKey") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("SafetyDuck") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("MissileBoots") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("HeavyHammer") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("ExplosivePooper") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("SomersaultShots") );
					_ItemListAll.Add( (short)ItemList.ItemNameToID("ElectricGun") );
					List<short> _ItemList = new List<short>();
					// Exactly one item is drawn. The integer Range upper bound is exclusive, so
					// the index runs from 0 to Count - 1.
					_ItemList.Add( _ItemListAll[Random.Range(0, _ItemListAll.Count)] );
					_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
				} else {
					// Fallback stat block for when NibbleAlive is not 1, with an empty item list.
					_CustomProperties.Add(_PhotonView.viewID + "Health",            1);
					_CustomProperties.Add(_PhotonView.viewID + "HealthMax",         1);
					_CustomProperties.Add(_PhotonView.viewID + "Coins",             0);
					_CustomProperties.Add(_PhotonView.viewID + "Bombs",             0);
					_CustomProperties.Add(_PhotonView.viewID + "Damage",            0.1f);
					_CustomProperties.Add(_PhotonView.viewID + "FireRate",          0.1f);
					_CustomProperties.Add(_PhotonView.viewID + "ShotSpeed",         0.1f);
					_CustomProperties.Add(_PhotonView.viewID + "CritChance",        0f);
					_CustomProperties.Add(_PhotonView.viewID + "MoveSpeed",         15f);
					_CustomProperties.Add(_PhotonView.viewID + "AirControl",        0.1f);
					_CustomProperties.Add(_PhotonView.viewID + "DamageMultiplier",  1f);
					_CustomProperties.Add(_PhotonView.viewID + "FireRateMultiplier",1f);
					List<short> _ItemList = new List<short>(); 
					_CustomProperties.Add(_PhotonView.viewID + "ItemList",  _ItemList.ToArray());
				}
				// Reseeds from the clock so that random calls made elsewhere after this point are
				// not tied to the saved seed.
				Random.InitState( Mathf.RoundToInt(Time.realtimeSinceStartup * 1000) );
			}
			// When the room holds a Continue record, carried-over values replace the character
			// defaults. Only the item list, health, max health, coins and bombs are taken over;
			// the other stats keep the values set above.
			if(PhotonNetwork.room.CustomProperties.ContainsKey("Continue")) {
				// Each Continue key is added with a null value so the final SetCustomProperties
				// call removes it from the room. The room keeps the real values until then, which
				// is why they can still be read after this point.
				_CustomProperties.Add("Continue", null);
				// Replaces the character's starting items outright. The room value must be a short
				// array for this cast to succeed.
				_CustomProperties[_PhotonView.viewID + "ItemList"]          = (short[])PhotonNetwork.room.CustomProperties["Continue_ItemList"];
				_CustomProperties.Add("Continue_ItemList", null);
				// Separate table for spawn flags derived from the carried items; it is sent on its
				// own before the main update.
				ExitGames.Client.Photon.Hashtable _Continue_CustomProperties = new ExitGames.Client.Photon.Hashtable {};
				foreach(short ItemID in (short[])_CustomProperties[_PhotonView.viewID + "ItemList"]) {
					// Every item with rarity above 0 gets an ItemSpawned entry of 0 for its ID.
					// The ContainsKey check stops a repeated ID in the list from making Add throw.
					if((int)ItemList.Items[ItemID]["Rarity"] > 0 && !_Continue_CustomProperties.ContainsKey("ItemSpawned" + ItemID)) {
						_Continue_CustomProperties.Add("ItemSpawned" + ItemID, 0);
					}
					// Rarity 20 items mark a synergy as spawned, under a key joining the view ID,
					// the text "SynergySpawned" and the item's Icon string.
					if((int)ItemList.Items[ItemID]["Rarity"] == 20) {
						if(!_Continue_CustomProperties.ContainsKey(_PhotonView.viewID + "SynergySpawned" + ItemList.Items[ItemID]["Icon"])) {
							_Continue_CustomProperties.Add(_PhotonView.viewID + "SynergySpawned" + ItemList.Items[ItemID]["Icon"], true);
						}
					}
					// Icon substrings set room-wide flags. Each flag is added once, however many
					// matching items the list holds.
					if(((string)ItemList.Items[ItemID]["Icon"]).Contains("MimicsCurse")) {
						if(!_Continue_CustomProperties.ContainsKey("MimicsCurse")) {
							_Continue_CustomProperties.Add("MimicsCurse", 1);
						}
					}
					if(((string)ItemList.Items[ItemID]["Icon"]).Contains("GlitchChests")) {
						if(!_Continue_CustomProperties.ContainsKey("GlitchChests")) {
							_Continue_CustomProperties.Add("GlitchChests", true);
						}
					}
					if(((string)ItemList.Items[ItemID]["Icon"]).Contains("ExplosiveLove")) {
						if(!_Continue_CustomProperties.ContainsKey("ExplosiveLove")) {
							_Continue_CustomProperties.Add("ExplosiveLove", true);
						}
					}
					if(((string)ItemList.Items[ItemID]["Icon"]).Contains("UltimateCorruption")) {
						if(!_Continue_CustomProperties.ContainsKey("UltimateCorruption")) {
							_Continue_CustomProperties.Add("UltimateCorruption", true);
							// Unlike the other flags, this one also sends an RPC to all clients
							// through MainNetwork's PhotonView with argument 1. The ContainsKey
							// guard limits it to once per call.
							MainNetwork._PhotonView.RPC("DoUltimateCorruption", PhotonTargets.All, 1);
						}
					}
				}
				// Sent before the main table, so these flags reach the room even though the
				// Continue keys are only removed later.
				PhotonNetwork.room.SetCustomProperties( _Continue_CustomProperties, null, false);
				// These are unboxing casts, so each carried value must be stored in the room as an
				// int.
				_CustomProperties[_PhotonView.viewID + "Health"]            = (int)PhotonNetwork.room.CustomProperties["Continue_Health"];
				_CustomProperties.Add("Continue_Health", null);
				_CustomProperties[_PhotonView.viewID + "HealthMax"]         = (int)PhotonNetwork.room.CustomProperties["Continue_HealthMax"];
				_CustomProperties.Add("Continue_HealthMax", null);
				_CustomProperties[_PhotonView.viewID + "Coins"]             = (int)PhotonNetwork.room.CustomProperties["Continue_Coins"];
				_CustomProperties.Add("Continue_Coins", null);
				_CustomProperties[_PhotonView.viewID + "Bombs"]             = (int)PhotonNetwork.room.CustomProperties["Continue_Bombs"];
				_CustomProperties.Add("Continue_Bombs", null);
				// One CorruptPickup scene object is created at the player's position for each ID
				// in the carried list, with the position and ID passed as instantiation data.
				foreach(string CorruptID in (string[])PhotonNetwork.room.CustomProperties["Continue_CorruptPickupList"]) {
					GameObject g = PhotonNetwork.InstantiateSceneObject("CorruptPickup", _Transform.position, Quaternion.identity, 0, new object[]{ _Transform.position, CorruptID });
				}
				_CustomProperties.Add("Continue_CorruptPickupList", null);
			}
			// CurrentLevel holds the level position, or (-9999, -9999) when there are no current
			// level settings.
			if(Current_LevelSettings != null) {
				_CustomProperties.Add(_PhotonView.viewID + "CurrentLevel",      Current_LevelSettings.Level_Pos);
			} else {
				_CustomProperties.Add(_PhotonView.viewID + "CurrentLevel",      new Vector2(-9999,-9999));
			}
			// Items of rarity 10 run their handler at start: the method named "Do" plus the item's
			// Icon string is called through SendMessage on this GameObject.
			foreach(short ItemID in (short[])_CustomProperties[_PhotonView.viewID + "ItemList"]) {
				if((int)ItemList.Items[ItemID]["Rarity"] == 10) {
					// Set before the message, so it is already true while the handler runs.
					SetInitialItemCD = true;
					SendMessage("Do" + ItemList.Items[ItemID]["Icon"]);
					// Assigned after the handler, so the cooldown starts at its maximum whatever
					// the handler did to it.
					ActiveItemCooldown = ActiveItemCooldownMax;
				}
			}
			// ItemsAssigned is written as 0 for this view together with the stats.
			_CustomProperties.Add(_PhotonView.viewID + "ItemsAssigned", 0);
			// Stats, removals of Continue keys and the level position all go out in this single
			// call.
			PhotonNetwork.room.SetCustomProperties(_CustomProperties, null, false);
		}
	}
}
