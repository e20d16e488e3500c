/*
 * Runs the player's networked item effects through Photon. Each frame the owner writes its
 * movement and animation state into the serialize stream and remote copies read it back in the
 * same order. Item actions arrive as RPCs: DoActiveItem forwards an item name to the matching
 * Do-method by SendMessage, then publishes the cooldown as room properties. Most active-item
 * handlers first record their cooldown type and maximum, and when SetInitialItemCD is set they
 * clear it and stop there. Effects with random spread reseed Random from an RPC-supplied seed, so
 * every client builds the same volley.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MyFunctions;
using System.Globalization;

public partial class Player : MonoBehaviour
{
	private void OnDestroy()
	{
		// Works on a copy of the shared array, removes this player's entry, then writes the
		// shorter array back so MainNetwork stops listing a destroyed player. The loop breaks
		// right after the removal, so the list is never iterated after it changes.
		List<PlayerComponents> List = new List<PlayerComponents>(MainNetwork.PlayersComponents);
		foreach (PlayerComponents Element in List)
		{
			if (Element._Transform == transform)
			{
				List.RemoveAt(List.IndexOf(Element));
				break;
			}
		}
		MainNetwork.PlayersComponents = List.ToArray();
	}

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (_Transform != null)
		{
			// Reset on every serialize call, whether writing or reading.
			IsSendingData = 0f;
			if (stream.isWriting)
			{
				// Every value written here must be read back below in the same order and with the
				// same type, or each later ReceiveNext cast reads the wrong field.
				stream.SendNext(_Transform.position);

				stream.SendNext(AnimState);
				stream.SendNext(Input_MoveDir);

				stream.SendNext(Hit);
				stream.SendNext(LandingSqueezeTime);
				stream.SendNext(IsInLava);

				stream.SendNext(DoDoubleJump);
				stream.SendNext(DoDive);
				stream.SendNext(DoHover);
				stream.SendNext(DashVal);
				// Sent from the static Portal flag, but stored on the receiver in
				// Remote_PlayerIsPorting instead.
				stream.SendNext(Portal.PlayerIsPorting);
				stream.SendNext(IsTyping);
				stream.SendNext(DoSlow);
				stream.SendNext(GlitchHSVTimer);
				stream.SendNext(SpiderStickToCeilingAnim);
				stream.SendNext(Do_Audio);
				// Cleared right after sending, so a sound cue such as the 1 set by the jump-boot
				// handlers goes out in one packet only.
				Do_Audio = 0;
			}
			else
			{
				_Transform.position = (Vector3)stream.ReceiveNext();
				AnimState = (int)stream.ReceiveNext();
				Input_MoveDir = (float)stream.ReceiveNext();
				Hit = (float)stream.ReceiveNext();
				LandingSqueezeTime = (float)stream.ReceiveNext();
				IsInLava = (bool)stream.ReceiveNext();
				DoDoubleJump = (int)stream.ReceiveNext();
				DoDive = (bool)stream.ReceiveNext();
				DoHover = (bool)stream.ReceiveNext();
				DashVal = (float)stream.ReceiveNext();
				Remote_PlayerIsPorting = (bool)stream.ReceiveNext();
				IsTyping = (bool)stream.ReceiveNext();
				DoSlow = (float)stream.ReceiveNext();
				GlitchHSVTimer = (float)stream.ReceiveNext();
				SpiderStickToCeilingAnim = (bool)stream.ReceiveNext();
				// Receivers take the absolute value, so a negative cue is treated like its
				// positive counterpart.
				Do_Audio = Mathf.Abs((int)stream.ReceiveNext());
			}
		}
	}

	[PunRPC]
	private void DoActiveItem(string _func)
	{
		// Reset here because DoDash raises the pitch to 1.4 for its own use.
		Audio_ActiveItem.pitch = 1f;
		// The cooldown is zeroed before the handler runs, so a handler that finds nothing to do
		// can set it back to ActiveItemCooldownMax, and the hash below then publishes that value.
		ActiveItemCooldown = 0;
		ActiveItemCooldownTimer = 1f;
		// The RPC argument is a name without the prefix, e.g. "JumpBoots" calls DoJumpBoots on
		// this GameObject.
		SendMessage("Do" + _func);
		if (_PhotonView.isMine)
		{
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
			hash.Add("ActiveItemCD" + _PlayerStats.CurrentActiveItemID, ActiveItemCooldown);
			hash.Add("ActiveItemCDMax" + _PlayerStats.CurrentActiveItemID, ActiveItemCooldownMax);
			PhotonNetwork.room.SetCustomProperties(hash);
		}

		if (_PhotonView.isMine)
		{
			Audio_ActiveItem.Play();
		}
		_Animation_Pivot.localScale = Vector3.one * 1.5f;
	}

	private void DoShowActiveItemReady()
	{
		Audio_ActiveItemReady.Play();
		// Sets up the shared ready marker, then shows it one unit below PlayerNameY, starting at
		// zero scale.
		_PlayerItems.ActiveItemReady.GetComponent<ActiveItemReady>()._Player = this;
		_PlayerItems.ActiveItemReady.GetComponent<ActiveItemReady>().IconTex = _PlayerStats.ActiveItemTex;
		_PlayerItems.ActiveItemReady.transform.localScale = Vector3.zero;
		_PlayerItems.ActiveItemReady.transform.localPosition = Vector3.up * PlayerNameY - Vector3.up;
		_PlayerItems.ActiveItemReady.SetActive(true);
	}

	public void DoShowStackingItemEff(int _ItemID, int _Stacks)
	{
		_PlayerItems.StackingItemEff.GetComponent<StackingItemEff>().ItemID = _ItemID;
		_PlayerItems.StackingItemEff.GetComponent<StackingItemEff>().Stacks = _Stacks;
		_PlayerItems.StackingItemEff.transform.localScale = Vector3.zero;
		_PlayerItems.StackingItemEff.transform.localPosition = Vector3.up * PlayerNameY - Vector3.up;
		// Turning it off before on makes the object go through its disable and enable callbacks
		// again even if it is already showing, so a new stack count restarts the display.
		_PlayerItems.StackingItemEff.SetActive(false);
		_PlayerItems.StackingItemEff.SetActive(true);
	}

	[PunRPC]
	private void DoBomb(Vector3 _pos, float _size, float _pitch)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("BombEffect"), _pos, Quaternion.identity);
		Bomb _Bomb = obj.GetComponent<Bomb>();
		_Bomb.isMine = _PhotonView.isMine;
		_Bomb.Size = _size;
		_Bomb.AudioPitch = _pitch;
		// Set on every client that gets the RPC, not just the owner.
		BombShake = 1f;
	}

	[PunRPC]
	private void DoHomingMissile1(int EnemyID, string MissileID)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("HomingMissile1"), _Transform.position, Quaternion.identity);
		// The object name carries MissileID so HomingMissile_NewTarget can find this missile on
		// every client.
		obj.name = MissileID;
		PlayerItems.HomingMissile_List.Add(obj);
		if (PhotonView.Find(EnemyID) != null)
		{
			// The target is one randomly chosen hitbox from the enemy's HitBox_List, found by its
			// PhotonView id.
			obj.GetComponent<HomingMissile1>().Target = PhotonView.Find(EnemyID).transform.GetComponent<EnemyVars>().HitBox_List[Random.Range(0, PhotonView.Find(EnemyID).transform.GetComponent<EnemyVars>().HitBox_List.Count)];
		}
		// Hue is shifted by 0.75 and wrapped into 0..1, e.g. a player hue of 0.5 gives 0.25.
		obj.GetComponent<HomingMissile1>()._Color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value + 0.75f, 1f), 1f, 1f);
		obj.GetComponent<HomingMissile1>().isMine = _PhotonView.isMine;
	}

	[PunRPC]
	private void HomingMissile_NewTarget(int EnemyID, string MissileID)
	{
		// Only the first missile with a matching name is changed; if the enemy view no longer
		// exists the old target is kept.
		foreach (GameObject Element in PlayerItems.HomingMissile_List)
		{
			if (Element.name == MissileID)
			{
				if (PhotonView.Find(EnemyID) != null)
				{
					Element.GetComponent<HomingMissile1>().Target = PhotonView.Find(EnemyID).transform.GetComponent<EnemyVars>().HitBox_List[Random.Range(0, PhotonView.Find(EnemyID).transform.GetComponent<EnemyVars>().HitBox_List.Count)];
				}
				break;
			}
		}
	}

	[PunRPC]
	private void DoDrone_101(Vector3 _pos)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Drone_101"), _pos, Quaternion.identity);
		Drone_101 Obj_Script = obj.GetComponent<Drone_101>();
		Obj_Script.isMine = _PhotonView.isMine;
		Obj_Script._Color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value + 0.2f, 1f), 1f, 1f);
		Obj_Script.DroneUpgrade = _PlayerStats.DroneUpgrade;
		Obj_Script._PlayerScript = this;
	}

	[PunRPC]
	private void DoKillsHeal(Vector3 _pos)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("KillsHeal"), _pos, Quaternion.identity);
	}

	[PunRPC]
	private void DoExtraHearts(Vector3 _pos)
	{
		// Spawned 10 units lower on z than the given point and destroyed after 5 seconds.
		GameObject obj = (GameObject)Instantiate(Resources.Load("ExtraHearts"), _pos - Vector3.forward * 10f, Quaternion.identity);
		Destroy(obj, 5f);
	}

	[PunRPC]
	private void DoExtraBombs(Vector3 _pos)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("ExtraBombs"), _pos - Vector3.forward * 10f, Quaternion.identity);
		Destroy(obj, 5f);
	}

	[PunRPC]
	private void DoMoneyOnHit(Vector3 _pos, int _coins)
	{
		// One particle object per coin; zero or negative coin counts spawn nothing.
		for (; _coins > 0; _coins--)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("MoneyOnHitParticles"), _pos - Vector3.forward * 10f, Quaternion.identity);
			Destroy(obj, 5f);
		}
	}

	[PunRPC]
	private void DoBurstShots(Vector3 _pos, Vector3 _dir, int _rnd)
	{
		// Seeding from the RPC argument makes every client draw the same random numbers, so all
		// six missiles match across the network.
		Random.InitState(_rnd);
		for (int i = 6; i > 0; i--)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Missile"), _pos, Quaternion.identity);
			Missile missile = obj.GetComponent<Missile>();
			missile.isMine = _PhotonView.isMine;
			missile._Color = _Color * 1.4f;
			// Each shot is turned up to 10 degrees either way from the given direction.
			missile.TargetDir = Quaternion.Euler(0f, 0f, Random.Range(-10f, 10f)) * _dir;
			missile.DefaultSize = new Vector3(1.3f, 1.3f, 1f);
			missile.ShotSpeed = Random.Range(0.5f, 1f) * 2f;
			missile.Damage = _PlayerStats.Damage;
			missile.Range = 35f;
			missile.Gravity = Random.Range(2f, 25f);
			// About one shot in five gets a much stronger gravity of 30 to 35 in place of the 2 to
			// 25 drawn above.
			if (Random.value <= 0.2f)
			{
				missile.Gravity = Random.Range(30f, 35f);
			}
			missile.GravitySpeed = -Random.Range(50f, 90f);
		}
		// Reseeds from the clock so later Random use is not tied to the shared seed; 12.34 seconds
		// since startup gives seed 123.
		Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
	}

	[PunRPC]
	private void DoJumpShots(Vector3 _pos, int _rnd)
	{
		Random.InitState(_rnd);
		for (int i = 4; i > 0; i--)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Missile"), _pos, Quaternion.identity);
			Missile missile = obj.GetComponent<Missile>();
			missile.isMine = _PhotonView.isMine;
			missile._Color = _Color * 0.75f;
			missile.TargetDir = new Vector3(Random.Range(-1.3f, 1.3f), -1.4f, 0f);
			missile.DefaultSize = new Vector3(1.1f, 1.1f, 1f);
			missile.ShotSpeed = Random.Range(0.5f, 1f);
			missile.Damage = _PlayerStats.Damage;
			missile.Range = 15f;
			missile.Gravity = -Random.Range(10f, 15f);
			// Only the last of the four shots (i == 1) plays the shoot sound, so the volley makes
			// one sound.
			if (i > 1)
			{
				missile.DoPlayShootSound = false;
			}
			if (_PlayerStats.SpikyJumpShots)
			{
				missile.PiercingShots = true;
				missile.DoPlayShootSound = false;
				missile._Color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value + 0.341f, 1f), 1f, 0.6f);
			}
		}
		Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
	}

	[PunRPC]
	private void DoSnowFlakes(Vector3 _pos)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("SnowFlakes"), _pos, Quaternion.identity);
	}

	[PunRPC]
	private void DoGatlingGun()
	{
		_PlayerItems.GatlingGun_ToAttackDir = Vector3.zero;
		_PlayerItems.GatlingGun_ShootTimer = 3.5f;
	}

	[PunRPC]
	private void DoEmitSpikes(Vector3 _pos, Vector3 _dir, int _rnd)
	{
		Random.InitState(_rnd);
		for (int i = 4; i > 0; i--)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Missile"), _pos, Quaternion.identity);
			Missile missile = obj.GetComponent<Missile>();
			missile.isMine = _PhotonView.isMine;
			missile._Color = _Color * 0.75f;
			// Adding the rotated copy to the original direction halves the spread: with _dir (1,0)
			// and an 80 degree turn the sum is about (1.17, 0.98), pointing near 40 degrees.
			missile.TargetDir = _dir + Quaternion.Euler(0f, 0f, Random.Range(-80f, 80f)) * _dir;
			missile.DefaultSize = new Vector3(1.7f, 1.1f, 1f);
			missile.ShotSpeed = Random.Range(0.5f, 1f);
			missile.Damage = _PlayerStats.Damage;
			missile.Range = 40f;
			missile.Gravity = Random.Range(10f, 15f);
			missile.GravitySpeed = -30f;
			missile.PiercingShots = true;
			if (_PlayerStats.SpikyJumpShots)
			{
				missile._Color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value + 0.341f, 1f), 1f, 0.6f);
				missile.Range = 50f;
			}
			if (i > 1)
			{
				missile.DoPlayShootSound = false;
			}
		}
		Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
	}

	[PunRPC]
	private void DoGrenade(Vector3 _pos, Vector3 _dir, float _size, float _dmg, int _rnd)
	{
		Random.InitState(_rnd);
		GameObject obj = (GameObject)Instantiate(Resources.Load("Grenade"), _pos, Quaternion.identity);
		// The seed goes into the name, which gives this grenade the same name on every client.
		obj.name = "Grenade" + _rnd;
		Grenade grenade = obj.GetComponent<Grenade>();
		grenade.PlayerID = _PhotonView.viewID;
		grenade.isMine = _PhotonView.isMine;
		grenade.Speed = 14f + Random.Range(-1f, 1f);
		grenade.Gravity = 6f + Random.Range(-1f, 1f);
		grenade.Dir = _dir.normalized;
		grenade.HSV_Value = _HSV_Value;
		grenade.Size = _size;
		grenade.Damage = _dmg;
		Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
	}

	[PunRPC]
	private void DoBoostedJumps()
	{
		UnityEngine.ParticleSystem.MainModule sj = _PlayerItems.SuperJumpBoots.main;
		sj.duration = 0.4f;
		_PlayerItems.SuperJumpBoots.startColor = _Color;
		_PlayerItems.SuperJumpBoots.Play();
		// Picked up by the next serialize write so remote players hear the jump sound too.
		Do_Audio = 1;
	}

	[PunRPC]
	private void DoJumpBoots()
	{
		ActiveItemCooldownType = "Time";
		ActiveItemCooldownMax = 3;
		// When the flag is set this call only records the 3-second time cooldown, with no jump.
		if (SetInitialItemCD)
		{
			SetInitialItemCD = false;
			return;
		}
		UnityEngine.ParticleSystem.MainModule sj = _PlayerItems.SuperJumpBoots.main;
		sj.duration = 0.6f;
		_PlayerItems.SuperJumpBoots.startColor = _Color;
		_PlayerItems.SuperJumpBoots.Play();
		DoDoubleJump = 1;
		DoJump = 1;
		DoJumpStop = 1f;
		jumpspeed = 100f;
		// The jump setup below clears any dive in progress and zeroes falling speed so the boosted
		// jump starts from rest.
		DoDive_PressedDown = -1;
		DidDive = false;
		fallspeed = 0f;
		Do_Audio = 1;
	}

	[PunRPC]
	private void DoDamageBoost()
	{
		ActiveItemCooldownType = "Rooms";
		ActiveItemCooldownMax = 2;
		if (SetInitialItemCD)
		{
			SetInitialItemCD = false;
			return;
		}
		// Blends 80 percent toward the color's complement: a red (1,0,0) becomes (0.2,0.8,0.8).
		// Alpha is then forced to 1 because subtracting from white also flips alpha.
		Color a = Color.Lerp(_Color, Color.white - _Color, 0.8f);
		a.a = 1f;
		_PlayerItems.DamageBoost.startColor = a;
		_PlayerItems.DamageBoost.Play();
		DoDmgBoost = 6f;
	}

	[PunRPC]
	private void DoTutorialActiveItem()
	{
		DoMissileBarrage();
	}

	[PunRPC]
	private void DoTutorialDash()
	{
		DoDash();
	}

	[PunRPC]
	private void DoMissileBarrage()
	{
		ActiveItemCooldownType = "Rooms";
		ActiveItemCooldownMax = 2;
		if (SetInitialItemCD)
		{
			SetInitialItemCD = false;
			return;
		}
		if (_PhotonView.isMine)
		{
			// Only the owner spawns the missiles; they are network-instantiated, so other clients
			// get them through Photon instead.
			StartCoroutine(DoMissileBarrageB());
		}
	}

	private IEnumerator DoMissileBarrageB()
	{
		int numb_Missiles = 15;
		while (numb_Missiles > 0)
		{
			// Finds enemy hitboxes within 30 units, then drops those whose Enemy is this player's
			// own transform.
			List<Collider> hit_Enemys = new List<Collider>(Physics.OverlapSphere(_Transform.position, 30f, LayerMask.GetMask("EnemyHitBox")));
			int numb_Check = 0;
			while (numb_Check < hit_Enemys.Count)
			{
				if (hit_Enemys[numb_Check].transform.GetComponent<HitBox>().Enemy == _Transform)
				{
					hit_Enemys.RemoveAt(numb_Check);
					// Stepping back after RemoveAt cancels the increment, so the element that
					// moved into this index is checked too.
					numb_Check--;
				}
				numb_Check++;
			}
			int TargetID = -1;
			if (hit_Enemys.Count > 0)
			{
				TargetID = hit_Enemys[Random.Range(0, hit_Enemys.Count)].transform.GetComponent<HitBox>().Enemy.GetComponent<PhotonView>().viewID;
			}
			List<object> _Options = new List<object>();
			// Invariant culture keeps the decimal point as "." in the option string whatever the
			// local number format.
			_Options.Add("Color:" + Mathf.Repeat(_HSV_Value + 0.1552f, 1f).ToString(CultureInfo.InvariantCulture));
			_Options.Add("PlayerID:" + _PhotonView.viewID);
			// Fires 15 missiles 0.1 seconds apart, each tilted up to 20 degrees from straight up.
			PhotonNetwork.Instantiate("MissileBarrage", _Animation_Transform.position, Quaternion.Euler(0f, 0f, 90f + Random.Range(-20f, 20f)), 0, _Options.ToArray());
			yield return new WaitForSeconds(0.1f);
			numb_Missiles--;
		}
	}

	[PunRPC]
	private void DoItemReroll()
	{
		ActiveItemCooldownType = "Rooms";
		ActiveItemCooldownMax = 6;
		if (SetInitialItemCD)
		{
			SetInitialItemCD = false;
			return;
		}
		if (_PhotonView.isMine)
		{
			// Only the owner searches for an item; items on the ItemPushColl layer within 12 units
			// are candidates.
			Collider[] Item_List = Physics.OverlapSphere(_Transform.position, 12f, LayerMask.GetMask("ItemPushColl"));
			if (Item_List.Length == 0)
			{
				ActiveItemCooldown = ActiveItemCooldownMax;
				Audio_ActiveItemError.PlayDelayed(0.2f);
			}
			else
			{
				Transform Test_ItemRerollClosest = null;
				foreach (Collider Element in Item_List)
				{
					// A candidate must be a free ItemNew, not a Tutorial or Malbyte icon, not
					// under a Twitch vote, not locked, and of rarity other than 999 and 20.
					if (Element.gameObject.name.Contains("ItemNew") && Element.transform.GetComponent<ItemNew>().Cost <= 0 && !((string)ItemList.Items[Element.transform.GetComponent<ItemNew>().ItemID]["Icon"]).Contains("Tutorial")
						&& !((string)ItemList.Items[Element.transform.GetComponent<ItemNew>().ItemID]["Icon"]).Contains("Malbyte") && !Element.GetComponent<ItemNew>().TwitchVote && Element.GetComponent<ItemNew>().LockedTimer <= 0f && (int)ItemList.Items[Element.transform.GetComponent<ItemNew>().ItemID]["Rarity"] != 999 && (int)ItemList.Items[Element.transform.GetComponent<ItemNew>().ItemID]["Rarity"] != 20)
					{
						// The first valid item seeds the search; later ones replace it only when
						// strictly closer on x and y, with z ignored.
						if (Test_ItemRerollClosest == null)
						{
							Test_ItemRerollClosest = Element.transform;
						}
						if (Vector2.Distance(_Transform.position, Element.transform.position) < Vector2.Distance(_Transform.position, Test_ItemRerollClosest.position))
						{
							Test_ItemRerollClosest = Element.transform;
						}
					}
				}
				if (Test_ItemRerollClosest != null)
				{
					// The reroll itself runs only on the master client, which owns scene objects.
					_PhotonView.RPC("DoItemRerollMaster", PhotonTargets.MasterClient, Test_ItemRerollClosest.GetComponent<PhotonView>().viewID, _PhotonView.viewID);
				}
				else
				{
					// Nothing could be rerolled, so the cooldown is refunded and an error sound
					// plays after 0.2 seconds.
					ActiveItemCooldown = ActiveItemCooldownMax;
					Audio_ActiveItemError.PlayDelayed(0.2f);
				}
			}
		}
	}

	[PunRPC]
	private IEnumerator DoItemRerollMaster(int ItemViewID, int PlayerID)
	{
		PhotonView _Item = PhotonView.Find(ItemViewID);
		ItemNew _ItemNew = null;
		if (_Item != null)
		{
			_ItemNew = _Item.GetComponent<ItemNew>();
		}

		// Start Reroll Item ---------------------------------------
		if (_Item != null && _ItemNew.state == 1 && _ItemNew.Cost <= 0)
		{
			// Items reserved for one player (OnlyForPlayerID not -1) can be rerolled only by that
			// player's view id.
			if (_ItemNew.OnlyForPlayerID == -1 || _ItemNew.OnlyForPlayerID == PlayerID)
			{
				if (_ItemNew.ItemID != 0)
				{
					Vector3 _ItemPos = _Item.transform.position;
					// Read before the item is destroyed because it decides which pool the
					// replacement is drawn from.
					int _Rarity = _ItemNew.Rarity;
					if (_ItemNew.DestroyOtherItems)
					{
						foreach (GameObject Element in LevelMaster.LevelObjects)
						{
							if (Element != null && Element.name.Contains("ItemNew"))
							{
								// Other ItemNew objects are removed only when their z is within 5
								// of this player's z.
								if (Mathf.Abs(Element.transform.position.z - _Transform.position.z) < 5f && Element != _Item.gameObject)
								{
									PhotonNetwork.Destroy(Element);
								}
							}
						}
					}
					PhotonNetwork.Destroy(_Item.gameObject);
					GameObject _ItemRerollAnim = PhotonNetwork.InstantiateSceneObject("ItemReroll", _ItemPos, Quaternion.identity, 0, null);
					yield return new WaitForSeconds(1.1f);

					int ActualItem = -1;
					// Rarity 10 draws from the active-item pool; the helper takes the rarity by
					// ref and may change it.
					if (_Rarity == 10)
					{
						ActualItem = MyFunctions.MyFunctions.GetRandomItem_Active(ref _Rarity);
					}
					else
					{
						ActualItem = MyFunctions.MyFunctions.GetRandomItem(ref _Rarity);
					}

					List<object> _Options = new List<object>();
					_Options.Add("ItemID:" + ActualItem);
					if (_ItemNew.OnlyForPlayerID != -1)
					{
						// A reserved item stays reserved for the same player after reroll.
						_Options.Add("OnlyForPlayerID:" + _ItemNew.OnlyForPlayerID);
					}
					GameObject _ItemReroll = PhotonNetwork.InstantiateSceneObject("ItemNew", _ItemPos, Quaternion.identity, 0, _Options.ToArray());
					ExitGames.Client.Photon.Hashtable _ItemSpawned = new ExitGames.Client.Photon.Hashtable();
					// Marks the new item id as spawned in the room properties shared by all
					// clients.
					_ItemSpawned.Add("ItemSpawned" + ActualItem, 0);
					PhotonNetwork.room.SetCustomProperties(_ItemSpawned);
				}
			}
		}
		yield return new WaitForEndOfFrame();
	}

	[PunRPC]
	private void DoSawMassacre()
	{
		ActiveItemCooldownType = "Rooms";
		ActiveItemCooldownMax = 2;
		if (SetInitialItemCD)
		{
			SetInitialItemCD = false;
			return;
		}
		// Six seconds of saw mode; the coroutine counts this down every frame.
		Do_SawMassacre = 6f;
		SawMassacreDir = Vector2.up * 30f;
		SawMassacreDirLerp = Vector2.zero;
		Audio_SawMassacre.Play();
		StartCoroutine(DoSawMassacreB());
	}

	IEnumerator DoSawMassacreB()
	{
		HashSet<Transform> EnemiesAround = new HashSet<Transform>();
		float AttackTimer = 0f;
		int AudioTimer = 3;
		while (Do_SawMassacre > 0f)
		{
			// Clamped so it stops at 0 and ends the loop rather than going negative.
			Do_SawMassacre = Mathf.Clamp(Do_SawMassacre - Time.deltaTime, 0f, 99f);
			// Set again every frame, so the player stays invincible for the whole attack.
			Invincible = 1f;
			if (_PhotonView.isMine)
			{
				if (MyInputManager.Input_MoveDir[LocalPlayer] != Vector2.zero)
				{
					SawMassacreDir = MyInputManager.Input_MoveDir[LocalPlayer];
					// Horizontal input is snapped to full left or right before normalizing: input
					// (0.3, 0.5) becomes (1, 0.5), then about (35.8, 17.9) at length 40.
					if (SawMassacreDir.x > 0f)
						SawMassacreDir.x = 1f;
					if (SawMassacreDir.x < 0f)
						SawMassacreDir.x = -1f;
					SawMassacreDir = SawMassacreDir.normalized * 40f;
				}
				SawMassacreDirLerp = Vector2.Lerp(SawMassacreDirLerp, SawMassacreDir, 10f * Time.deltaTime);
				if (!_Animation_Renderer.isVisible)
				{
					// When the sprite is off screen, the direction is aimed straight at the camera
					// position at speed 20, with no smoothing.
					SawMassacreDir = (Cam._Transform.position - _Transform.position).normalized * 20f;
					SawMassacreDirLerp = SawMassacreDir;
				}
				// Jump and fall values are zeroed each frame so normal jumping and gravity don't
				// act during the attack.
				DoJump = 0;
				DoJumpStop = 1f;
				jumpspeed = 0f;
				JumpIncrease = 0f;
				JumpIncreaseTime = 0f;
				fallspeed = 0f;

				// AudioTimer steps from 3 down to 0, so each tick at 2, 1 and 0 seconds left plays
				// once, each higher in pitch.
				if (Do_SawMassacre <= 2f && AudioTimer == 3)
				{
					AudioTimer = 2;
					Audio_SawMassacreTimer.pitch = 1f;
					Audio_SawMassacreTimer.Play();
				}
				if (Do_SawMassacre <= 1f && AudioTimer == 2)
				{
					AudioTimer = 1;
					Audio_SawMassacreTimer.pitch = 1.1f;
					Audio_SawMassacreTimer.Play();
				}
				if (Do_SawMassacre <= 0f && AudioTimer == 1)
				{
					AudioTimer = 0;
					Audio_SawMassacreTimer.pitch = 1.3f;
					Audio_SawMassacreTimer.Play();
				}
			}

			AttackTimer -= Time.deltaTime;
			if (AttackTimer <= 0f)
			{
				// Hits are checked every 0.1 seconds within a 4-unit radius, so an enemy in range
				// takes up to about 60 hits over the six seconds.
				AttackTimer = 0.1f;
				EnemyVars _EnemyVars;
				Collider[] Enemy_List = Physics.OverlapSphere(_Transform.position, 4f, LayerMask.GetMask("EnemyHitBox"));
				EnemiesAround.Clear();
				foreach (Collider Element in Enemy_List)
				{
					// The set keeps an enemy with several hitboxes from being hit more than once
					// per check.
					if (!EnemiesAround.Contains(Element.transform.GetComponent<HitBox>().Enemy))
					{
						EnemiesAround.Add(Element.transform.GetComponent<HitBox>().Enemy);
						_EnemyVars = Element.transform.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
						if (_PhotonView.isMine)
						{
							// Only the owner deals damage, but every client plays the hit effect.
							_EnemyVars.DealDamage(10f, _PhotonView.viewID);
						}
						_EnemyVars.DoHitEffect();
					}
				}
			}

			yield return new WaitForEndOfFrame();
		}
	}

	[PunRPC]
	private void DoSpikedBallBarrage()
	{
		ActiveItemCooldownType = "Rooms";
		ActiveItemCooldownMax = 2;
		if (SetInitialItemCD)
		{
			SetInitialItemCD = false;
			return;
		}
		if (_PhotonView.isMine)
		{
			StartCoroutine(DoSpikedBallBarrageB());
		}
	}

	IEnumerator DoSpikedBallBarrageB()
	{
		int numb_Balls = 22;
		while (numb_Balls > 0)
		{
			// Spawns 22 balls 0.03 seconds apart. The data array holds a direction within 60
			// degrees of up, a speed of 23 to 43, double the player's damage, a shifted hue and
			// true.
			PhotonNetwork.Instantiate("SpikedBall", _Transform.position + Vector3.up * 1.5f, Quaternion.identity, 0, new object[] { Quaternion.Euler(0f, 0f, Random.Range(-60f, 60f)) * Vector3.up, Random.Range(23f, 43f), _PlayerStats.Damage * 2f, Mathf.Repeat(_HSV_Value + 0.552f, 1f), true });
			yield return new WaitForSeconds(0.03f);
			numb_Balls--;
		}
	}

	[PunRPC]
	private void DoDash()
	{
		ActiveItemCooldownType = "Time";
		ActiveItemCooldownMax = 2;
		if (SetInitialItemCD)
		{
			SetInitialItemCD = false;
			return;
		}
		Audio_ActiveItem.pitch = 1.4f;
		if (_PhotonView.isMine)
		{
			// A dash needs a move direction; with no input the cooldown is refunded and nothing
			// else happens.
			if (MyInputManager.Input_MoveDir[LocalPlayer] != Vector2.zero)
			{
				DashVal = 1f;
				DashDir = MyInputManager.Input_MoveDir[LocalPlayer];
				DashDir = DashDir.normalized;
				// Invincibility starts at the dash value, 1.
				Invincible = DashVal;
			}
			else
			{
				ActiveItemCooldown = ActiveItemCooldownMax;
			}
		}
	}
}
