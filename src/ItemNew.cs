/*
 * Runs a pickup item in the level whose network instantiation data, as "Key:value" strings, sets
 * its item, owner, lock time and vote or bits label. Awake reads these, plus the item's rarity and
 * icon from ItemList. Each frame, Update counts down the lock and checks nearby local players
 * against MayTake. TakeItem then writes the player's coins, item list and any room flags in a
 * single room-property update, runs the item's side effects and destroys the object through the
 * network.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An item lying in the level. A local player who touches it and may take it gets it into the room's
/// "<viewID>ItemList"; then it is removed.
/// </summary>
public class ItemNew : MonoBehaviour
{
	public int ItemID;
	/// <summary>
	/// 1 means it can be taken. TakeItem sets 2, so later frames cannot take it again before the
	/// network destroy arrives.
	/// </summary>
	public int state;
	/// <summary>
	/// -1 lets anyone take it; any other value is compared with a player's view ID in MayTake.
	/// </summary>
	public int OnlyForPlayerID = -1;
	public int Rarity;
	public int Cost;
	/// <summary>
	/// This only frees the item for other players when the "LockedTimer:" option set LockRunsOut.
	/// </summary>
	public float LockedTimer;
	public bool TwitchVote;
	public string TwitchCurrentVotes = string.Empty;
	public bool DestroyOtherItems;
	public bool CorruptItem_ResetStats = true;

	public Renderer Icon_Renderer;
	public TextMesh _TextMesh;

	private PhotonView _PhotonView;
	private Transform _Transform;
	private bool LockRunsOut;
	private string TwitchBitsName = string.Empty;

	void Awake()
	{
		_PhotonView = GetComponent<PhotonView>();
		_Transform = transform;

		if(_PhotonView.instantiationData != null)
		{
			foreach(object obj in _PhotonView.instantiationData)
			{
				string _Option = obj as string;
				if(_Option == null)
				{
					continue;
				}
				if(_Option.StartsWith("ItemID:"))
				{
					// Split(':')[1] takes the text after the first colon, so "ItemID:12" gives 12.
					ItemID = int.Parse(_Option.Split(':')[1]);
				}
				if(_Option.StartsWith("OnlyForPlayerID:"))
				{
					OnlyForPlayerID = int.Parse(_Option.Split(':')[1]);
				}
				if(_Option.StartsWith("LockedTimer:"))
				{
					LockedTimer = float.Parse(_Option.Split(':')[1]);
					LockRunsOut = true;
				}
				if(_Option == "TwitchVote")
				{
					TwitchVote = true;
				}
				if(_Option.StartsWith("TwitchBits:"))
				{
					// Substring keeps everything after the prefix, including any further colons.
					TwitchBitsName = _Option.Substring("TwitchBits:".Length);
				}
			}
		}

		Rarity = (int)ItemList.Items[ItemID]["Rarity"];
		Icon_Renderer.material.mainTexture = (Texture)ItemList.Items[ItemID]["IconTex"];
		state = 1;

		// Registering it in LevelObjects lets ClearLevel destroy it and lets DestroyOtherItems
		// find it.
		LevelMaster.LevelObjects.Add(gameObject);
	}

	void Update()
	{
		if(LockedTimer > 0f)
		{
			LockedTimer = Mathf.Clamp(LockedTimer - Time.deltaTime, 0f, 999f);
		}

		// Once vote counts exist, they replace the bits name on the label.
		_TextMesh.text = string.IsNullOrEmpty(TwitchCurrentVotes) ? TwitchBitsName : TwitchCurrentVotes;

		if(state != 1)
		{
			return;
		}

		foreach(MyFunctions.PlayerComponents _Comp in MainNetwork.PlayersComponents)
		{
			// Vector2.Distance ignores z, so the reach is 1.5 in x and y, while the z test keeps
			// out items in rooms 100 apart.
			if(_Comp._PhotonView.isMine && Vector2.Distance(_Comp._Transform.position, _Transform.position) < 1.5f && Mathf.Abs(_Comp._Transform.position.z - _Transform.position.z) < 5f && MayTake(_Comp._PhotonView.viewID))
			{
				TakeItem(_Comp);
				// Only one local player can take the item in a frame.
				break;
			}
		}
	}

	private bool MayTake(int _ViewID)
	{
		// An item for one player stays theirs; with a LockedTimer, others may take it once it ran out.
		if(OnlyForPlayerID != -1 && OnlyForPlayerID != _ViewID && !(LockRunsOut && LockedTimer <= 0f))
		{
			return false;
		}
		// An item put out for a vote is never taken: the vote's winner comes back as a plain item.
		if(TwitchVote)
		{
			return false;
		}
		if(Cost > 0 && (int)PhotonNetwork.room.CustomProperties[_ViewID + "Coins"] < Cost)
		{
			return false;
		}
		return true;
	}

	private void TakeItem(MyFunctions.PlayerComponents _Comp)
	{
		state = 2;

		int _ViewID = _Comp._PhotonView.viewID;
		string _Icon = (string)ItemList.Items[ItemID]["Icon"];
		ExitGames.Client.Photon.Hashtable _Hashtable = new ExitGames.Client.Photon.Hashtable();

		if(Cost > 0)
		{
			// The cost is subtracted from the coin value read now, so 15 coins with a Cost of 10
			// leaves 5.
			_Hashtable.Add(_ViewID + "Coins", (int)PhotonNetwork.room.CustomProperties[_ViewID + "Coins"] - Cost);
		}

		List<short> _ItemList = new List<short>();
		if(PhotonNetwork.room.CustomProperties.ContainsKey(_ViewID + "ItemList"))
		{
			_ItemList = new List<short>((short[])PhotonNetwork.room.CustomProperties[_ViewID + "ItemList"]);
		}

		// A new active item replaces the held one.
		if(Rarity == 10)
		{
			for(int i = _ItemList.Count - 1; i >= 0; i--)
			{
				if((int)ItemList.Items[_ItemList[i]]["Rarity"] == 10)
				{
					_ItemList.RemoveAt(i);
				}
			}
		}

		// Copies are counted after held active items are removed, so the list [3,5,3] with ItemID
		// 3 gives _Stacks 3.
		int _Stacks = 1;
		foreach(short _Item in _ItemList)
		{
			if(_Item == ItemID)
			{
				_Stacks++;
			}
		}
		_ItemList.Add((short)ItemID);
		_Hashtable.Add(_ViewID + "ItemList", _ItemList.ToArray());

		// The room flags that these items imply (as rebuilt for a continued run in Player.DoSetStats).
		if(_Icon.Contains("MimicsCurse") && !PhotonNetwork.room.CustomProperties.ContainsKey("MimicsCurse"))
		{
			_Hashtable.Add("MimicsCurse", 1);
		}
		if(_Icon.Contains("GlitchChests") && !PhotonNetwork.room.CustomProperties.ContainsKey("GlitchChests"))
		{
			_Hashtable.Add("GlitchChests", true);
		}
		if(_Icon.Contains("ExplosiveLove") && !PhotonNetwork.room.CustomProperties.ContainsKey("ExplosiveLove"))
		{
			_Hashtable.Add("ExplosiveLove", true);
		}
		bool _UltimateCorruption = _Icon.Contains("UltimateCorruption") && !PhotonNetwork.room.CustomProperties.ContainsKey("UltimateCorruption");
		if(_UltimateCorruption)
		{
			_Hashtable.Add("UltimateCorruption", true);
		}
		// Coins, the item list and the flags all change in one update.
		PhotonNetwork.room.SetCustomProperties(_Hashtable);

		if(_UltimateCorruption)
		{
			// The RPC is sent only by the client whose update added the flag.
			MainNetwork._PhotonView.RPC("DoUltimateCorruption", PhotonTargets.All, 0);
		}

		// The new active item starts charged, as the active items of a new stat set do.
		if(Rarity == 10)
		{
			_Comp._Player.SetInitialItemCD = true;
			_Comp._Player.SendMessage("Do" + _Icon);
			_Comp._Player.ActiveItemCooldown = _Comp._Player.ActiveItemCooldownMax;
		}

		if(_Icon == "Malbyte")
		{
			ES3.Save<int>("UpgradeCurrency", ES3.Load<int>("UpgradeCurrency", 0, MainNetwork._ES3Settings) + 1, MainNetwork._ES3Settings);
		}

		MainNetwork.GameOverStats("ItemsAquired", 1);

		if(_Stacks > 1)
		{
			_Comp._Player.DoShowStackingItemEff(ItemID, _Stacks);
		}

		if(DestroyOtherItems)
		{
			foreach(GameObject _Obj in LevelMaster.LevelObjects)
			{
				// Only other ItemNew objects within 5 in z, the same room, are destroyed.
				if(_Obj != null && _Obj != gameObject && _Obj.name.Contains("ItemNew") && Mathf.Abs(_Obj.transform.position.z - _Transform.position.z) < 5f)
				{
					PhotonNetwork.Destroy(_Obj);
				}
			}
		}

		PhotonNetwork.Destroy(gameObject);
	}
}
