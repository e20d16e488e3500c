/*
 * Runs a networked treasure chest. Start reads string flags from the Photon instantiation data,
 * registers the chest with its level section, and sets up its animations, shared material and cost
 * label. Update waits until any player's CurrentLevel room property matches that section, then
 * plays the spawn clip and cycles idle clips. It also lets a local player within 5 units press
 * Confirm, which sends DoOpen to the master client. The master checks coins, picks items, writes a
 * ChestOpened room key and the coin deduction together, and starts DoSpawnItem; every client then
 * sees that key and plays the opened state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreasureChest : MonoBehaviour 
{
	/// <summary>
	/// Compared against MyFunctions.ItemRarity values; the idle timing in Update also uses raw
	/// ints, with values below 2 on one cycle and 2 on another.
	/// </summary>
	public int Rarity;
	public bool IsSecret;
	/// <summary>
	/// Coins needed to open, checked against the opener's "&lt;viewID&gt;Coins" room property; 0
	/// means free, and then no coin line is shown.
	/// </summary>
	public int Cost;
	public bool SpawnForEveryPlayer;
	public bool BalanceItemsToPlayers;
	public bool GlitchChests;
	
	private PhotonView _PhotonView;
	private Transform _Transform;
	private Animation _Animation;
	private LevelSettings _LevelSettings;
	/// <summary>
	/// Latched true once any player reaches this chest's level section and never reset, so the
	/// spawn clip starts once.
	/// </summary>
	private bool AnyPlayerNearby;
	/// <summary>
	/// Ensures the level's TreasureChestsCount is decremented only once, although the opened branch
	/// runs every frame.
	/// </summary>
	private bool RemoveTreasureChestsCount = true;
	/// <summary>
	/// -1 means unset; it is set when the spawn clip ends and is the zero point of the idle cycle.
	/// </summary>
	private float AnimStartTime = -1;
	
	public Renderer[] _Renderer;
	
	public Transform ItemSpawnPoint;
	
	public Transform Text_Transform;
	private Renderer Text_Renderer;
	/// <summary>
	/// True while the label shows a nearby local player's prompt, so the text is rebuilt only when
	/// a player arrives or leaves.
	/// </summary>
	private bool SetText;

	public Transform TreasureChestLight;
	public Renderer TreasureChestLight_Renderer;

	private List<GameObject> GlitchPlanes = new List<GameObject>();
	
	private float bla = 1.3f;
	
	private Material _Material;
	private Color _Color;
	private AnimationState SpawnAnimState;
	
	void Start () 
	{
		_PhotonView = GetComponent<PhotonView>();
		
		// Each string is tested with Contains, so one string can set several flags; "Cost" must
		// look like "Cost:15" (giving 15), because the text after the first colon goes to
		// int.Parse, which throws on a non-integer.
		if(_PhotonView.instantiationData != null && _PhotonView.instantiationData.Length > 0)
		{
			foreach(object obj in _PhotonView.instantiationData)
			{
				if(obj.GetType().ToString() == "System.String")
				{
					if(((string)obj).Contains("IsSecret"))
					{
						IsSecret = true;
					}
					if(((string)obj).Contains("Cost"))
					{
						Cost = int.Parse(((string)obj).Split(':')[1]);
					}
					if(((string)obj).Contains("SpawnForEveryPlayer"))
					{
						SpawnForEveryPlayer = true;
					}
					if(((string)obj).Contains("BalanceItemsToPlayers"))
					{
						BalanceItemsToPlayers = true;
					}
					if(((string)obj).Contains("GlitchChests"))
					{
						GlitchChests = true;
					}
				}	
			}
		}
		
		_Transform = transform;
		_Animation = GetComponent<Animation>();
		
		_Transform.position -= Vector3.up * 0.5f;

		ItemSpawnPoint.GetComponent<Renderer>().enabled = false;
		LevelMaster.LevelObjects.Add(gameObject);

		Text_Renderer = Text_Transform.GetComponent<Renderer>();
		Text_Transform.localScale = Vector3.one * 0.135f;
		Text_Transform.position -= Vector3.forward * 3;
		Text_Transform.GetComponent<TextMesh>().text = string.Empty;

		if(Cost > 0)
		{
			Text_Transform.GetComponent<TextMesh>().text += "\n<color=#ACACACFF><size=30>Coins x" + Cost.ToString() + "</size></color>";
		}

		Text_Transform.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.8f);
		// The label starts hidden at zero scale; Update grows it once the chest is idle and
		// unopened.
		Text_Transform.localScale = Vector3.zero;

		// Section key is z rounded to the nearest 100: z = 347 gives 3.47, which rounds to 3 and
		// then becomes 300. The count raised here drops once the chest is seen opened.
		_LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[(Mathf.RoundToInt(transform.position.z / 100) * 100)];
		_LevelSettings.TreasureChestsCount ++;
		
		// Rarity must be one of these three values, since Update plays and checks SpawnAnimState
		// by name.
		if(Rarity == (int)MyFunctions.ItemRarity.Common)
		{
			_Animation["open"].speed = 1.4f;
			_Animation["idle"].speed = 6;
			_Animation["idle2"].speed = 2.7f;

			_Animation["ChestSmall_spawn"].speed = 2f;
			SpawnAnimState = _Animation["ChestSmall_spawn"];
		}
		if(Rarity == (int)MyFunctions.ItemRarity.Rare)
		{
			_Animation["idle"].speed = 6;
			_Animation["idle2"].speed = 3f;
			_Animation["open"].speed = 2f;
			
			_Animation["ChestMedium_spawn"].speed = 2f;
			SpawnAnimState = _Animation["ChestMedium_spawn"];
		}
		if(Rarity == (int)MyFunctions.ItemRarity.Legendary)
		{
			_Animation["idle"].speed = 6;
			_Animation["idle2"].speed = 4f;
			_Animation["open"].speed = 2f;
			
			_Animation["ChestLarge_spawn"].speed = 1.7f;
			SpawnAnimState = _Animation["ChestLarge_spawn"];
		}
		
		// Nothing plays until a player reaches the section.
		_Animation.Stop();

		// Each renderer gets outlines from its own color and then shares the first renderer's
		// material, so the color changes in Update tint every part at once.
		_Material = _Renderer[0].material;
		foreach(Renderer _Rend in _Renderer)
		{
			MyFunctions.MyFunctions.AddOutlines(_Rend, _Rend.material.color, 0.5f);
			_Rend.material = _Material;
		}
		_Color = _Material.color;

		Vector3 pos = TreasureChestLight.transform.position;
		// The light sits 25 units before the section start: section 300 puts it at z = 275.
		pos.z = Mathf.RoundToInt(transform.position.z / 100) * 100 - 25;
		TreasureChestLight.transform.position = pos;
		TreasureChestLight_Renderer = TreasureChestLight.GetComponent<Renderer>();
	}

	void Update () 
	{
		if(!_Animation.IsPlaying("open"))
		{
			// PingPong(Time.time, 1) runs 0 to 1 and back every 2 seconds, so the chest pulses
			// between its base color and 70% of it.
			_Material.color = Color.Lerp(_Color, _Color * 0.7f, Mathf.PingPong(Time.time, 1));
		}
		if(!AnyPlayerNearby)
		{
			foreach(MyFunctions.PlayerComponents _Comp in MainNetwork.PlayersComponents)
			{ 
				if(_LevelSettings.Level_Pos == ((Vector2)PhotonNetwork.room.CustomProperties[_Comp._PhotonView.viewID + "CurrentLevel"]))
				{
					AnyPlayerNearby = true;
					_Animation.Play(SpawnAnimState.name);

					if(PhotonNetwork.isMasterClient && IsSecret)
					{
						// Buffered so players who join later also receive it; only the master
						// sends it, once, keyed by the chest's rounded z.
						MainNetwork._PhotonView.RPC("Set_SomeSecretTaken", PhotonTargets.AllBuffered, new object[]{Mathf.RoundToInt(_Transform.position.z)});
					}

					break;
				}
			}
		}
		if(AnyPlayerNearby)
		{
			// Idle, prompt and opening logic wait until the spawn clip has finished.
			if(!_Animation.IsPlaying(SpawnAnimState.name))
			{
				if(AnimStartTime < 0f)
				{
					AnimStartTime = Time.time;
				}

				// Key is "ChestOpened<Level_ID>_" plus round(x*1000 + y + z); position (2.5, 1,
				// 300) gives 2500 + 1 + 300 = 2801. DoOpen builds the same string, so both must
				// stay identical.
				if(!PhotonNetwork.room.CustomProperties.ContainsKey("ChestOpened" + LevelMaster.Level_ID.ToString() + "_" + Mathf.RoundToInt(_Transform.position.x * 1000 + _Transform.position.y + _Transform.position.z).ToString()))
				{
					// Rarity below 2 uses a 10 s cycle with 8 s of idle and 2 s of idle2; rarity 2
					// uses a 5 s cycle with 4.25 s of idle and 0.75 s of idle2.
					if((Rarity < 2 && Mathf.Repeat((Time.time - AnimStartTime) * 0.1f, 1f) < 0.8f)
					   || (Rarity == 2 && Mathf.Repeat((Time.time - AnimStartTime) * 0.2f, 1f) < 0.85f))
					{
						_Animation.CrossFade("idle", 0.2f);
					}
					else
					{
						_Animation.CrossFade("idle2", 0.2f);
					}

					// The target scale is divided by the chest's x scale so the label's world size
					// stays constant: a chest of scale 2 aims for 0.3.
					Text_Transform.localScale = Vector3.Lerp(Text_Transform.localScale, 1f / _Transform.localScale.x * Vector3.one * 0.6f, Time.deltaTime * 3f);

					MyFunctions.PlayerComponents _Player = null;
					foreach(MyFunctions.PlayerComponents _Comp in MainNetwork.PlayersComponents)
					{
						// Only players owned by this client count, within 5 units, with no Twitch
						// item vote running and at least 0.5 s after CorruptPickup.IsCloseTime.
						if(_Comp._PhotonView.isMine && Vector3.Distance(_Comp._Transform.position, _Transform.position) < 5f && !Twitch.ItemVote && Time.time - CorruptPickup.IsCloseTime >= 0.50f)
						{ 
							_Player = _Comp;

							if(MyInputManager.Input_ConfirmDown[_Comp._Player.LocalPlayer]) 
							{
								// This coin check only decides whether to ask; DoOpen on the
								// master checks again before charging. The break stops further
								// requests from the same press.
								if(Cost <= (int)PhotonNetwork.room.CustomProperties[_Comp._PhotonView.viewID + "Coins"])
								{
									_PhotonView.RPC("DoOpen", PhotonTargets.MasterClient, new object[]{_Comp._PhotonView.viewID, false});
									break;
								}
								else
								{
									// The "not enough coins" message lasts 3 s for Common, 0 for
									// Rare and 1 for Legendary.
									float Dur = 0f;
									
									if(Rarity == (int)MyFunctions.ItemRarity.Common)
									{
										Dur = 3f;
									}
									if(Rarity == (int)MyFunctions.ItemRarity.Rare)
									{
										Dur = 0f;
									}
									if(Rarity == (int)MyFunctions.ItemRarity.Legendary)
									{
										Dur = 1f;
									}

									MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, new object[]{_Comp._PhotonView.viewID, "Not enough Coins to open this chest!", Dur, false});
								}
							}
						}
					}
					if(_Player != null)
					{
						if(!SetText)
						{
							SetText = true;
							
							Text_Transform.GetComponent<TextMesh>().text = string.Empty;

							// The open prompt appears only if the player can afford it; the cost
							// line is grey when affordable and red otherwise.
							if((int)PhotonNetwork.room.CustomProperties[_Player._PhotonView.viewID + "Coins"] >= Cost)
							{
								Text_Transform.GetComponent<TextMesh>().text = "<color=#ACACACFF><size=30>Press 'Confirm' to open</size></color>";
							}

							if(Cost > 0)
							{
								if((int)PhotonNetwork.room.CustomProperties[_Player._PhotonView.viewID + "Coins"] >= Cost)
								{
									Text_Transform.GetComponent<TextMesh>().text += "\n<color=#ACACACFF><size=34>Coins x" + Cost.ToString() + "</size></color>";
								}
								else
								{
									Text_Transform.GetComponent<TextMesh>().text += "\n<color=#BF0000FF><size=34>Coins x" + Cost.ToString() + "</size></color>";
								}
							}
						}
						
						_Player._Player._PlayerItems.PlayerButtonGuide_Script.IsShown = 1;
						// Places the button guide 1 unit above the top of the label's bounds.
						_Player._Player._PlayerItems.PlayerButtonGuide_Script.ShowAtPos = Text_Renderer.bounds.center + Vector3.up * Text_Renderer.bounds.extents.y + Vector3.up * 1f;
						_Player._Player._PlayerItems.PlayerButtonGuide_GameObject.SetActive(true);
					}
					else if(SetText)
					{
						// When no local player is near, the label goes back to the cost-only text
						// that Start built.
						SetText = false;

						Text_Transform.GetComponent<TextMesh>().text = string.Empty;
						
						if(Cost > 0)
						{
							Text_Transform.GetComponent<TextMesh>().text += "\n<color=#ACACACFF><size=30>Coins x" + Cost.ToString() + "</size></color>";
						}
					}

					if(GlitchChests)
					{
						if(GlitchPlanes.Count == 0 && TreasureChestLight != null)
						{
							// Eight planes are created once per chest, each aimed at the chest
							// light.
							for(int i = 8; i > 0; i--)
							{
								GameObject _GlitchPlane = (GameObject)Instantiate(Resources.Load("GlitchChest_GlitchPlane"), _Transform.position, Quaternion.identity);
								_GlitchPlane.GetComponent<GlitchPlane>().Target = TreasureChestLight;
								GlitchPlanes.Add(_GlitchPlane);
							}	
						}
					}
				}
				else if(PhotonNetwork.room.CustomProperties.ContainsKey("ChestOpened" + LevelMaster.Level_ID.ToString() + "_" + Mathf.RoundToInt(_Transform.position.x * 1000 + _Transform.position.y + _Transform.position.z).ToString()))
				{
					// Every client runs this branch each frame once the ChestOpened key exists,
					// whoever opened the chest.
					_Animation.CrossFade("open", 0.2f);
					_Material.color = Color.Lerp(_Material.color, _Color * 0.5f, 0.5f * Time.deltaTime);

					if(Rarity == (int)MyFunctions.ItemRarity.Legendary)
					{
						// Legendary chests hide their second renderer after the open clip
						// completes.
						if(_Animation["open"].normalizedTime >= 1)
						{
							_Renderer[1].enabled = false;
						}
					}

					Text_Transform.localScale = Vector3.zero;

					// Each frame moves part of the way toward the current alpha minus 0.3, so the
					// light keeps fading.
					TreasureChestLight_Renderer.material.color = Color.Lerp(TreasureChestLight_Renderer.material.color, TreasureChestLight_Renderer.material.color - new Color(0, 0, 0, .3f), 0.5f * Time.deltaTime);

					
					while(GlitchPlanes.Count > 0)
					{
						DestroyImmediate(GlitchPlanes[0]);
						GlitchPlanes.RemoveAt(0);
					}

					if(RemoveTreasureChestsCount)
					{
						RemoveTreasureChestsCount = false;
						_LevelSettings.TreasureChestsCount --;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Started on the master by DoOpen. It waits 0.8 s, or 1.4 s for Legendary, then creates a
	/// scene item for the chosen player.
	/// </summary>
	private IEnumerator DoSpawnItem(int _PlayerID, int _ActualItem, int _Rarity)
	{
		if(Rarity < (int)MyFunctions.ItemRarity.Legendary)
		{ 
			yield return new WaitForSeconds(0.8f);
		}
		if(Rarity == (int)MyFunctions.ItemRarity.Legendary)
		{ 
			yield return new WaitForSeconds(1.4f);
		}

		// Players strictly below the highest ItemsAssigned count are candidates. If any exist and
		// the opener is not one, a random candidate gets the item: with counts A=2, B=1, C=1,
		// opener A's item goes to B or C. With equal counts, the opener keeps it.
		if(BalanceItemsToPlayers)
		{
			int MostItems = -1;

			foreach(MyFunctions.PlayerComponents _Comp in MainNetwork.PlayersComponents)
			{
				if(MostItems <= (int)PhotonNetwork.room.CustomProperties[_Comp._PhotonView.viewID + "ItemsAssigned"])
				{
					MostItems = (int)PhotonNetwork.room.CustomProperties[_Comp._PhotonView.viewID + "ItemsAssigned"];
				}
			}

			List<int> Pl = new List<int>();
			foreach(MyFunctions.PlayerComponents _Comp in MainNetwork.PlayersComponents)
			{
				if(MostItems > (int)PhotonNetwork.room.CustomProperties[_Comp._PhotonView.viewID + "ItemsAssigned"])
				{
					Pl.Add(_Comp._PhotonView.viewID);
				}
			}

			if(Pl.Count > 0 && !Pl.Contains(_PlayerID))
			{
				_PlayerID = Pl[Random.Range(0, Pl.Count)];
			}

			ExitGames.Client.Photon.Hashtable _Hashtable = new ExitGames.Client.Photon.Hashtable();
			_Hashtable.Add(_PlayerID + "ItemsAssigned", (int)PhotonNetwork.room.CustomProperties[_PlayerID + "ItemsAssigned"] + 1);
			PhotonNetwork.room.SetCustomProperties(_Hashtable);
		}

		List<object> _Options = new List<object>();
		// Passed as instantiation data to the ItemNew object, in the same "Name:value" form that
		// this chest reads in Start.
		_Options.Add("ItemID:" + _ActualItem.ToString());
		_Options.Add("OnlyForPlayerID:" + _PlayerID.ToString());
		_Options.Add("LockedTimer:6");
		
		if(Twitch.IsActive)
		{
			_Options.Add("TwitchVote");
		}

		// Random x offset in the range -1 to 1 around the spawn point.
		GameObject _Item = PhotonNetwork.InstantiateSceneObject("ItemNew", ItemSpawnPoint.position + Vector3.right * (-1f + Random.value * 2f), Quaternion.identity, 0, _Options.ToArray());
		
		if(Twitch.IsActive)
		{
			Twitch.ItemVote_GameObjectList.Add(_Item);
			Twitch.ItemVote_VoteResultList.Add(0);
			// Vote items line up 4 units apart, starting 4 units left: list positions 0, 1 and 2
			// sit at -4, 0 and +4.
			_Item.transform.position = _Item.transform.position - Vector3.right * 4 + Vector3.right * 4f * (Twitch.ItemVote_GameObjectList.Count - 1);
		}

		if(GlitchChests && !Twitch.IsActive)
		{ 
			// Glitch chests outside Twitch mode create a second item with the same options.
			GameObject _GlitchItem = PhotonNetwork.InstantiateSceneObject("ItemNew", ItemSpawnPoint.position + Vector3.right * (-1f + Random.value * 2f), Quaternion.identity, 0, _Options.ToArray());
		}

		_PhotonView.RPC("DoSound", PhotonTargets.All, new object[]{1});
	}

	[PunRPC]
	private void DoSound(int type)
	{
		// Type 0 sets a rarity-based pitch for the donk clip, and Legendary keeps the prefab's
		// pitch; type 1 is the open clip; type 2 is the unlock clip. Each sound object is
		// destroyed after 10 s.
		if(type == 0)
		{
			GameObject _Obj = (GameObject)Instantiate(Resources.Load("Audio/Audio_TreasureChestDonk"), _Transform.position, Quaternion.identity);

			if(Rarity == (int)MyFunctions.ItemRarity.Common)
			{
				_Obj.GetComponent<AudioSource>().pitch = Random.Range(2f, 2.5f); 
			}
			if(Rarity == (int)MyFunctions.ItemRarity.Rare)
			{
				_Obj.GetComponent<AudioSource>().pitch = Random.Range(1f, 1.3f);
			}

			_Obj.GetComponent<AudioSource>().Play();
			
			Destroy(_Obj, 10);
		}
		if(type == 1)
		{
			GameObject _Obj = (GameObject)Instantiate(Resources.Load("Audio/Audio_TreasureChestOpen"), _Transform.position, Quaternion.identity);
			
			_Obj.GetComponent<AudioSource>().Play();
			
			Destroy(_Obj, 10);
		}
		if(type == 2)
		{
			GameObject _Obj = (GameObject)Instantiate(Resources.Load("Audio/Audio_TreasureChestUnlock"), _Transform.position, Quaternion.identity);
			
			if(Rarity == (int)MyFunctions.ItemRarity.Rare)
			{
				_Obj.GetComponent<AudioSource>().pitch = 0.7f; 
			}

			_Obj.GetComponent<AudioSource>().Play();
			
			Destroy(_Obj, 10);
		}
	}

	[PunRPC]
	private void DoOpen(int PlayerID, bool MasterKey)
	{
		// Non-master clients ignore this call. The ChestOpened check stops a second request from
		// opening the chest again.
		if(PhotonNetwork.isMasterClient)
		{
			if(!PhotonNetwork.room.CustomProperties.ContainsKey("ChestOpened" + LevelMaster.Level_ID.ToString() + "_" + Mathf.RoundToInt(_Transform.position.x * 1000 + _Transform.position.y + _Transform.position.z).ToString()))
			{
				if(MasterKey)
				{
					// A master key makes the open free by zeroing Cost on the master's copy of the
					// chest.
					Cost = 0;
				}

				if(Cost <= (int)PhotonNetwork.room.CustomProperties[PlayerID.ToString() + "Coins"])
				{
					int actRarity = Rarity;

					if(!Twitch.IsActive)
					{
						Random.InitState((int)PhotonNetwork.room.CustomProperties["Seed"] + Mathf.RoundToInt(_Transform.position.x + _Transform.position.y + _Transform.position.z));

						int _RandomItem = -1;

						// Legendary always uses GetRandomItem, while Common and Rare use it 95% of
						// the time and otherwise GetRandomItem_Active. actRarity is passed by ref
						// and handed on to DoSpawnItem.
						if(actRarity == (int)MyFunctions.ItemRarity.Legendary || (actRarity <= (int)MyFunctions.ItemRarity.Rare && Random.value <= 0.95f))
						{
							_RandomItem = MyFunctions.MyFunctions.GetRandomItem(ref actRarity);
						}
						else
						{
							_RandomItem = MyFunctions.MyFunctions.GetRandomItem_Active(ref actRarity);
						}

						StartCoroutine(DoSpawnItem(PlayerID, _RandomItem, actRarity));
						
						ExitGames.Client.Photon.Hashtable _Hashtable = new ExitGames.Client.Photon.Hashtable();
						_Hashtable.Add("ItemSpawned" + _RandomItem.ToString(), 0);
						_Hashtable.Add("ChestOpened" + LevelMaster.Level_ID.ToString() + "_" + Mathf.RoundToInt(_Transform.position.x * 1000 + _Transform.position.y + _Transform.position.z).ToString(), 0);
						if(Cost > 0)
						{
							// The coin deduction goes out in the same SetCustomProperties call as
							// the opened key.
							_Hashtable.Add(PlayerID.ToString() + "Coins", (int)PhotonNetwork.room.CustomProperties[PlayerID.ToString() + "Coins"] - Cost);
						}
						PhotonNetwork.room.SetCustomProperties(_Hashtable);

						Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000));
					}
					else
					{
						// Twitch mode starts a vote with three unseeded item picks, each spawned
						// by its own coroutine, and records no ItemSpawned keys.
						Twitch.StartItemVote();
						Twitch.GlitchChests = GlitchChests;

						for(int i = 3; i > 0; i --)
						{
							int _RandomItem = -1;
							
							if(actRarity == (int)MyFunctions.ItemRarity.Legendary || (actRarity <= (int)MyFunctions.ItemRarity.Rare && Random.value <= 0.95f))
							{
								_RandomItem = MyFunctions.MyFunctions.GetRandomItem(ref actRarity);
							}
							else
							{
								_RandomItem = MyFunctions.MyFunctions.GetRandomItem_Active(ref actRarity);
							}
							StartCoroutine(DoSpawnItem(PlayerID, _RandomItem, actRarity));
						}
						
						ExitGames.Client.Photon.Hashtable _Hashtable = new ExitGames.Client.Photon.Hashtable();
						_Hashtable.Add("ChestOpened" + LevelMaster.Level_ID.ToString() + "_" + Mathf.RoundToInt(_Transform.position.x * 1000 + _Transform.position.y + _Transform.position.z).ToString(), 0);
						if(Cost > 0)
						{
							_Hashtable.Add(PlayerID.ToString() + "Coins", (int)PhotonNetwork.room.CustomProperties[PlayerID.ToString() + "Coins"] - Cost);
						}
						PhotonNetwork.room.SetCustomProperties(_Hashtable);
					}

					if(Cost > 0)
					{
						MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, new object[]{PlayerID, "-" + Cost.ToString() + " Coins", 0f, false});
					}

					_PhotonView.RPC("DoSound", PhotonTargets.All, new object[]{2});
				}
			}
		}
	}
}
