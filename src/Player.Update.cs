/*
 * Runs the per-frame logic for one networked player character in a side-on platformer built on
 * Unity and Photon. On the client that owns the character, Update reads input and checks hazards:
 * lava, enemy contact and glitch zones. It then resolves ground and wall contact, jumps, dives,
 * dashes and horizontal acceleration into moveDirection, and finally moves the CharacterController
 * and clamps the result. Remote copies only mirror the master's portal state and ride moving
 * platforms. After that, every copy handles death and revival, picks the nearest visible enemy hit
 * box as ToAttack, fires missiles, drives each equipped item, and sets animation, colour, shader
 * and audio values. Much state is shared through static fields on MainNetwork, Portal, Npc and
 * MyInputManager, and effects seen by everyone are sent as RPCs to all clients.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using System.Globalization;

public partial class Player : MonoBehaviour {

	/// <summary>
	/// Unity calls this once per frame. The body runs in a fixed order: owner movement, then death,
	/// targeting, shooting, items and presentation. Later steps read flags that earlier steps set
	/// in the same frame, such as isGrounded, walltouch, DoDive and ToAttack.
	/// </summary>
	private void Update() {
		// A pause stops only the copy this client owns. Remote copies keep updating so their items
		// and visuals still follow network data.
		if (MainNetwork.GamePaused && _PhotonView.isMine) { return; }
		// Every frame, each instance owned by the master client with LocalPlayer 0 writes itself
		// into MainNetwork's static fields. The reference therefore follows a master-client
		// switch.
		if (_PhotonView.owner.IsMasterClient && LocalPlayer == 0) {
			MainNetwork.MasterClientPlayer = _Transform;
			MainNetwork.MasterClientPlayerScript = this;
		}
		// Everything in this branch runs only on the owning client: input, collision, jumping and
		// the actual move. Remote copies take the else branch further down.
		if (_PhotonView.isMine) {
			// The stick is clamped to [-1, 1]. Later steps set it to 0 while a menu, chat, item
			// drop, dialogue or portal animation blocks movement.
			Input_MoveDir = Mathf.Clamp(MyInputManager.Input_MoveDir[LocalPlayer].x, -1f, 1f);
			if (MainMenu.Open) {
				Input_MoveDir = 0f;
			}

			// IsTyping is recomputed each frame, and only local player 0 can be marked as typing.
			// The flag later toggles the ShowIsTyping object.
			IsTyping = false;
			if (MainNetwork.DoChat > 0 && LocalPlayer == 0) {
				IsTyping = true;
			}
			// Dropping an item, chatting or a full party wipe clears horizontal input and the
			// pending jump press. It also releases a Spider's ceiling grip. Setting
			// SpiderStickToCeilingDelay to the current time blocks a new grip for the next 0.2 s.
			if (MainNetwork.DoDropItem > 0 || MainNetwork.DoChat > 0 || MainNetwork.AllPlayersDead) {
				Input_MoveDir = 0f;
				MyInputManager.Input_JumpDown[LocalPlayer] = false;
				SpiderStickToCeiling = Vector3.zero;
				SpiderStickToCeilingDelay = Time.time;
				SpiderStickToCeilingAnim = false;
			}
			// While talking to an NPC, the first local player is pulled toward Npc.ClosePosToNpc
			// at a lerp rate of 9 per second. Any enemy hit box within 20 units ends the
			// conversation.
			if (Npc.PlayerIsTalkingTo != null && LocalPlayer == 0) {
				Input_MoveDir = 0f;
				_Transform.position = Vector3.Lerp(_Transform.position, Npc.ClosePosToNpc, 9f * Time.deltaTime);
				if (Physics.OverlapSphere(_Transform.position, 20f, LayerMask.GetMask("EnemyHitBox")).Length > 0) {
					Npc.PlayerIsTalkingTo = null;
				}
			}
			// Porting, customizing or a party wipe zero every jump, fall and move speed and grant
			// 1 s of invincibility. While customizing, invincibility is forced back to 0.
			if (Portal.PlayerIsPorting || Portal_Boss.PlayerIsPorting || MainNetwork.DoCustomize == _Transform || MainNetwork.AllPlayersDead) {
				DoJump = 0;
				DoJumpStop = 1f;
				jumpspeed = 0f;
				JumpIncrease = 0f;
				JumpIncreaseTime = 0f;
				fallspeed = 0f;
				moveDirection.x = 0f;
				moveDirection.y = 0f;
				Invincible = 1f;
				if (MainNetwork.DoCustomize == _Transform) {
					Invincible = 0f;
				}
				SpiderStickToCeiling = Vector3.zero;
				SpiderStickToCeilingDelay = Time.time;
				SpiderStickToCeilingAnim = false;
			}
			// ShowStats_Timer is a 0.3 s debounce. Holding or mashing the button sends at most one
			// DoShowStats/DoSqueeze pair per 0.3 s.
			ShowStats_Timer -= Time.deltaTime;
			if (MyInputManager.Input_ShowStatsDown[LocalPlayer] && ShowStats_Timer <= 0f) {
				ShowStats_Timer = 0.3f;
				_PhotonView.RPC("DoShowStats", PhotonTargets.All);
				_PhotonView.RPC("DoSqueeze", PhotonTargets.All, 1.5f);
			}
			// With the "Time" cooldown type, the active item regains one charge per second up to
			// ActiveItemCooldownMax. For example, with a max of 5 and a cooldown reset to 0, the
			// item is ready again after about 5 s.
			if (ActiveItemCooldownType == "Time") {
				ActiveItemCooldownTimer -= Time.deltaTime;
				if (ActiveItemCooldownTimer <= 0f) {
					ActiveItemCooldownTimer = 1f;
					ActiveItemCooldown++;
					if (ActiveItemCooldown > ActiveItemCooldownMax) {
						ActiveItemCooldown = ActiveItemCooldownMax;
					}
				}
			}
			// ShowActiveItemReady works as an edge detector. It is armed while the item charges,
			// and on the first frame the charge reaches the max it calls DoShowActiveItemReady
			// once, if an item is equipped.
			if (ActiveItemCooldown < ActiveItemCooldownMax) {
				ShowActiveItemReady = true;
			} else if (ShowActiveItemReady) {
				ShowActiveItemReady = false;
				if (_PlayerStats.CurrentActiveItem != string.Empty) {
					DoShowActiveItemReady();
				}
			}
			// Hazards are checked in order: lava straight below, lava overlapping the body, then
			// enemy hit boxes or projectiles. At most one case applies per frame. All are skipped
			// while already sinking in lava, while DisableLava is set, while porting, or during
			// the ending scene.
			if (!IsInLava && DisableLava <= 0f && !Portal.PlayerIsPorting && !MainNetwork.IsEndingSceneAlsoPlayersDownTakeDmg) {
				// A 1.1-unit downward ray that hits the Lava layer bounces the player with
				// jumpspeed 70 and a random sideways push of up to 30 either way.
				if (Physics.Raycast(_Transform.position, Vector3.down, out hit, 1.1f, LayerMask.GetMask("Lava"))) {
					// Lava boots absorb three lava hits between ground or wall touches, where
					// LavaBootsNumb is reset. Each absorbed hit shows how many remain: 3 - 0 = 3
					// on the first, then 2, then 1. The fourth hit deals damage.
					if (_PlayerStats.LavaBoots && LavaBootsNumb < 3) {
						MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, _PhotonView.viewID, (3 - LavaBootsNumb).ToString(), 0f, false);
					} else {
						Hit = 2f;
						Invincible = 3f;
						TakeDmg();
						Do_Audio = 3;
					}
					DoJump = 1;
					DoJumpStop = 1f;
					jumpspeed = 70f;
					fallspeed = 0f;
					moveDirection.x = 30f * UnityEngine.Random.Range(-1f, 1f);
					DoDiveDelay = 0.5f;
					DoDive = false;
					DoDoubleJump = 0;
					Do_SawMassacre = 0f;
					DashVal = 0f;
					JumpIncrease = 0f;
					// A hit absorbed by the boots replaces the jumpspeed 70 bounce with a softer
					// 40 and clears IsInLava.
					if (_PlayerStats.LavaBoots && LavaBootsNumb < 3) {
						IsInLava = false;
						DoJump = 1;
						DoJumpStop = 1f;
						jumpspeed = 40f;
						fallspeed = 0f;
						DoDiveDelay = 0.5f;
						DoDive = false;
						DoDoubleJump = 0;
					}
					// With boots equipped, the counter also increases on the damaging hit, so it
					// stays at 3 or more until ground or a wall resets it.
					if (_PlayerStats.LavaBoots) {
						LavaBootsNumb++;
					}
					MainNetwork.GameOverStats("LavaBaths", 1);
				} else if (Physics.CheckSphere(_Transform.position, 1f, LayerMask.GetMask("Lava")) && Invincible <= 0f && !Portal.PlayerIsPorting) {
					if (!_PlayerStats.LavaBoots) {
						Hit = 2f;
						Invincible = 3f;
						TakeDmg();
						Do_Audio = 3;
					}
					DoJump = 1;
					DoJumpStop = 1f;
					jumpspeed = 20f * UnityEngine.Random.Range(1f, 1.4f);
					fallspeed = 0f;
					// If lava also overlaps one unit to the right, the push goes left at 30.
					// Otherwise it goes right at 30.
					if (Physics.CheckSphere(_Transform.position + Vector3.right, 1f, LayerMask.GetMask("Lava"))) {
						moveDirection.x = -30f;
					} else {
						moveDirection.x = 30f;
					}
					Do_SawMassacre = 0f;
					JumpIncrease = 0f;
					MainNetwork.GameOverStats("LavaBaths", 1);
					DashVal = 0f;
				} else if (Physics.SphereCast(_Transform.position - new Vector3(0f, 0f, 30f), 0.5f, Vector3.forward, out hit, 35.5f, LayerMask.GetMask("EnemyHitBox", "EnemyProjectile")) && Invincible <= 0f && !Portal.PlayerIsPorting && Hit == 0f && hit.collider.transform.gameObject.name != "VirusBossHitBox") {
					Hit = 2f;
					Invincible = 3f;
					TakeDmg();
					DoMoneyOnHit();
					Do_Audio = 3;
					DoJump = 1;
					DoJumpStop = 1f;
					jumpspeed = 50f;
					fallspeed = 0f;
					// Knockback points away from the contact point, with a random strength of 0 to
					// 40.
					if (hit.point.x < _Transform.position.x) {
						moveDirection.x = 20f * UnityEngine.Random.Range(0f, 2f);
					} else {
						moveDirection.x = -20f * UnityEngine.Random.Range(0f, 2f);
					}
					JumpIncrease = 0f;
					DoDiveDelay = 0.5f;
					DoDive = false;
					// Taking a hit also releases a Spider's ceiling grip and restarts its re-grip
					// delay.
					if (SpiderStickToCeiling != Vector3.zero) {
						SpiderStickToCeilingDelay = Time.time;
						SpiderStickToCeiling = Vector3.zero;
					}
				}
			}
			string alteredFloorName = string.Empty;
			if (Physics.Raycast(_Transform.position - Vector3.up - Vector3.forward, Vector3.forward, out hit, 2f, LayerMask.GetMask("AlteredFloor"))) {
				alteredFloorName = hit.collider.gameObject.name;
			}
			// Hit counts down to 0 after damage sets it to 2. The camera RGB split follows it: Hit
			// 2 gives Rnd_amount 0.8 and visibility 1.5, and Rnd_amount reaches 0 once Hit drops
			// to 1.2. Any hit ends an NPC conversation.
			if (Hit > 0f) {
				Hit -= Time.deltaTime;
				if (Hit <= 0f) {
					Hit = 0f;
				}
				if (!IsInLava) {
					Cam._MyRgbSplit.Rnd_amount = Mathf.Clamp(Hit - 1.2f, 0f, 1.5f);
					Cam._MyRgbSplit.visibility = Mathf.Clamp(Hit, 1f, 1.5f);
				}
				Npc.PlayerIsTalkingTo = null;
			}
			// DisableLava is kept within [0, 1], so it can suppress the hazard checks above for at
			// most one second.
			DisableLava = Mathf.Clamp01(DisableLava - Time.deltaTime);
			if (!isDead) {
				// The bomb press is consumed at once, so one press fires at most one throw. Bomb
				// counts are shared through Photon room custom properties under the key viewID +
				// "Bombs".
				if (!Portal.PlayerIsPorting && !Portal_Boss.PlayerIsPorting && MainNetwork.DoCustomize != _Transform && MyInputManager.Input_BombDown[LocalPlayer]) {
					MyInputManager.Input_BombDown[LocalPlayer] = false;
					if ((int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID + "Bombs"] > 0 || Current_LevelSettings.IsTutorial || CrazyBombs) {
						// The main bomb runs on every client. SuperBombs adds eight more,
						// scattered up to 30 units in x and y, with random sizes from 0.8 to 1.8.
						_PhotonView.RPC("DoBomb", PhotonTargets.All, _Transform.position, 2f, 1f);
						if (_PlayerStats.AbilitiesCount["SuperBombs"] > 0) {
							for (int i = 8; i > 0; i--) {
								_PhotonView.RPC("DoBomb", PhotonTargets.All, _Transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f) * 30f, UnityEngine.Random.Range(0.8f, 1.8f), 1f);
							}
						}
						// The count drops by one only in normal levels. Tutorial, Hub and
						// CrazyBombs leave it unchanged. The new value is computed from this
						// client's copy of the room property.
						if (!Current_LevelSettings.IsTutorial && Current_LevelSettings.Event != "Hub" && !CrazyBombs) {
							Hashtable bombCountProps = new Hashtable();
							bombCountProps.Add(_PhotonView.viewID + "Bombs", (int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID + "Bombs"] - 1);
							PhotonNetwork.room.SetCustomProperties(bombCountProps, null, false);
							MainNetwork.GameOverStats("BombsUsed", 1);
						}
						if (!CrazyBombs) {
							// In CrazyBombs mode no "Bombs left" message is shown, because the
							// count is not tracked there.
							MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, _PhotonView.viewID, "Bombs left: " + PhotonNetwork.room.CustomProperties[_PhotonView.viewID + "Bombs"].ToString(), 0f, false);
						}
					}
				}
				// An active item fires only with a full cooldown and an equipped item. The
				// cooldown restarts at 0, and DoActiveItem runs on all clients.
				if (!Portal.PlayerIsPorting && !Portal_Boss.PlayerIsPorting && MainNetwork.DoCustomize != _Transform && MyInputManager.Input_ActiveItemDown[LocalPlayer]) {
					MyInputManager.Input_ActiveItemDown[LocalPlayer] = false;
					if (ActiveItemCooldown >= ActiveItemCooldownMax && _PlayerStats.CurrentActiveItem != string.Empty) {
						ActiveItemCooldown = 0;
						_PhotonView.RPC("DoActiveItem", PhotonTargets.All, _PlayerStats.CurrentActiveItem);
					}
				}
			}
			// The ground test is a box 1.96 wide and 1.04 tall, centred half a unit below the
			// player, on layer mask 1 (Default). The first grounded frame starts the landing
			// squeeze, opens the 0.2 s JumpIncreaseTime window and queues landing sound 2.
			if (Physics.CheckBox(_Transform.position - new Vector3(0f, 0.5f, 0f), new Vector3(0.98f, 0.52f, 0.2f), Quaternion.identity, 1)) {
				if (!isGrounded) {
					LandingSqueezeTime = 0.2f;
					JumpIncreaseTime = 0.2f;
					Do_Audio = 2;
				}
				isGrounded = true;
				fallspeed = 0f;
				moveDirection.y = 0f;
				// LastStablePos is where the player returns after sinking in lava. It is refreshed
				// at most once per second, and only when ground lies below both one unit left and
				// one unit right, so the saved point is never on a ledge edge.
				if (!Portal.PlayerIsPorting) {
					LastStablePos_Timer -= Time.deltaTime;
					if (!IsInLava && LastStablePos_Timer <= 0f && Physics.Raycast(_Transform.position + Vector3.left, Vector3.down, out hit, 1.1f, 1) && Physics.Raycast(_Transform.position + Vector3.right, Vector3.down, out hit, 1.1f, 1)) {
						LastStablePos_Timer = 1f;
						LastStablePos = _Transform.position;
					}
				}
				IsStandingOnPlatform_ID = -1;
			} else {
				isGrounded = false;
				LastStablePos_Timer = 0f;
				IsStandingOnPlatform_ID = -1;
			}
			// While airborne, either upward ray at x ±0.49 hitting a ceiling cancels the jump. A
			// Spider grips the ceiling 1.2 units below the hit point if the stick is within ±0.5
			// and its last release was over 0.2 s ago.
			if (!isGrounded && (Physics.Raycast(_Transform.position - new Vector3(0.49f, 0f, 0f), Vector3.up, out hit, 1.1f, 1) || Physics.Raycast(_Transform.position + new Vector3(0.49f, 0f, 0f), Vector3.up, out hit, 1.1f, 1))) {
				DoJump = 0;
				if (_CharacterName == "Spider" && Time.time >= SpiderStickToCeilingDelay + 0.2f && Input_MoveDir > -0.5f && Input_MoveDir < 0.5f && Physics.Raycast(_Transform.position, Vector3.up, out hit, 1.1f, 1)) {
					SpiderStickToCeiling = hit.point - Vector3.up * 1.2f;
				}
			}
			// Wall boxes sit half a unit to each side. walltouch (-1 left, 1 right) is set only in
			// the air and drives wall slides and wall jumps, while walltouch_forAnim is also set
			// on the ground for animation. Grabbing a wall in the air stops horizontal speed and
			// starts a 0.2 s wallreleaseDelay.
			walltouch_forAnim = 0;
			if (Physics.CheckBox(_Transform.position + new Vector3(-0.5f, 0f, 0f), new Vector3(0.54f, 0.7f, 0.2f), Quaternion.identity, 1)) {
				if (!isGrounded) {
					moveDirection.x = 0f;
					if (walltouch == 0) {
						wallreleaseDelay = 0.2f;
					}
					walltouch = -1;
				}
				walltouch_forAnim = -1;
			} else if (Physics.CheckBox(_Transform.position + new Vector3(0.5f, 0f, 0f), new Vector3(0.54f, 0.7f, 0.2f), Quaternion.identity, 1)) {
				if (!isGrounded) {
					moveDirection.x = 0f;
					if (walltouch == 0) {
						wallreleaseDelay = 0.2f;
					}
					walltouch = 1;
				}
				walltouch_forAnim = 1;
			} else {
				walltouch = 0;
			}

			// Any ground or wall contact records LastTouchY and restores the lava boots' three
			// protected hits.
			if (isGrounded || walltouch != 0) {
				LastTouchY = _Transform.position.y;
				LavaBootsNumb = 0;
			}
			// wallreleaseDelay keeps horizontal speed at 0 for up to 0.2 s after grabbing a wall,
			// so a brief press away does not detach the player. It is cleared as soon as the wall
			// is no longer touched.
			wallreleaseDelay -= Time.deltaTime;
			if (wallreleaseDelay <= 0f || walltouch == 0) {
				wallreleaseDelay = 0f;
			}
			if (wallreleaseDelay > 0f) {
				moveDirection.x = 0f;
			}
			// When the 0.2 s window after landing expires, JumpIncrease is reset as well.
			if (JumpIncreaseTime > 0f) {
				JumpIncreaseTime -= Time.deltaTime;
				if (JumpIncreaseTime <= 0f) {
					JumpIncreaseTime = 0f;
					JumpIncrease = 0f;
				}
			}
			// Landing or clinging to a wall refills the air jumps. Landing also clears walltouch,
			// so a grounded player is never treated as wall-sliding.
			if (isGrounded) {
				DoDoubleJump = 0;
				walltouch = 0;
			}
			if (walltouch != 0) {
				DoDoubleJump = 0;
			}
			// Boosted jumps charge while no jump is rising and jump is held. BoostedJumps_Val
			// grows 1.2 per second, so it is full after about 0.83 s. The ramp renderer shows the
			// charge through its alpha cutoff (1 - charge) and flashes once full. Releasing jump
			// on a full charge launches at jumpspeed 95, and BoostedJumps_Active stops the release
			// from cutting the jump short.
			if (_PlayerStats.BoostedJumps) {
				_PlayerItems.BoostedJumpsRamp_Renderer.enabled = false;
				if (DoJump == 0) {
					BoostedJumps_Active = false;
				}
				if (DoJump == 0 && MyInputManager.Input_Jump[LocalPlayer]) {
					BoostedJumps_Val += 1.2f * Time.deltaTime;
					_PlayerItems.BoostedJumpsRamp_Renderer.enabled = true;
					_PlayerItems.BoostedJumpsRamp_Renderer.material.SetFloat("_Cutoff", 1f - BoostedJumps_Val);
					_PlayerItems.BoostedJumpsRamp_Renderer.material.color = Color.Lerp(_Color, Color.white, 0.5f);
					if (BoostedJumps_Val >= 1f) {
						_PlayerItems.BoostedJumpsRamp_Renderer.material.color = Color.Lerp(_Color, Color.white, 0.3f + Mathf.PingPong(Time.time * 12f, 1f) * 0.5f);
					}
				} else if (BoostedJumps_Val >= 1f && MyInputManager.Input_JumpUp[LocalPlayer]) {
					BoostedJumps_Active = true;
					_PhotonView.RPC("DoBoostedJumps", PhotonTargets.All);
					DoJump = 1;
					DoJumpStop = 1f;
					jumpspeed = 95f;
					DoDive_PressedDown = -1;
					DidDive = false;
					fallspeed = 0f;
					Do_Audio = 1;
				}
				// The charge is cleared during any jump and whenever jump is not held. These
				// checks come after the launch test, so the release frame can still use a full
				// charge.
				if (DoJump >= 1) {
					BoostedJumps_Val = 0f;
				}
				if (!MyInputManager.Input_Jump[LocalPlayer]) {
					BoostedJumps_Val = 0f;
				}
			} else {
				_PlayerItems.BoostedJumpsRamp_Renderer.enabled = false;
			}

			// EmitSpikes_Timer is a one-second cooldown shared by ground-jump and wall-jump
			// spikes.
			_PlayerItems.EmitSpikes_Timer = Mathf.Clamp01(_PlayerItems.EmitSpikes_Timer - Time.deltaTime);
			// Jumps are blocked while porting, customizing, near or talking to an NPC, during a
			// saw massacre, and while a Spider clings to the ceiling.
			if (!Portal.PlayerIsPorting && !Portal_Boss.PlayerIsPorting && MainNetwork.DoCustomize != _Transform && !Npc.PlayerCloseToNpc && Npc.PlayerIsTalkingTo == null && Do_SawMassacre <= 0f && SpiderStickToCeiling == Vector3.zero) {
				if (MyInputManager.Input_JumpDown[LocalPlayer] && !IsInLava && walltouch == 0) {
					// DoDoubleJump counts jumps since the last landing or wall contact. Without
					// ExtraJump, a jump is allowed while it is 0 or 1, giving one ground jump and
					// one air jump. Each ExtraJump stack adds one more: two stacks allow counter
					// values 0 to 3, which is four jumps.
					if ((!_PlayerStats.ExtraJump && DoDoubleJump <= 1) || (_PlayerStats.ExtraJump && DoDoubleJump <= 1 + _PlayerStats.AbilitiesCount["ExtraJump"])) {
						MyInputManager.Input_JumpDown[LocalPlayer] = false;
						DoDoubleJump++;
						DoJump = 1;
						DoJumpStop = 1f;
						// Jump speed is raised to at least 60, and the first jump to at least 65.
						// A higher speed already in place, such as a lava bounce, is kept.
						if (jumpspeed <= 60f) {
							jumpspeed = 60f;
						}
						if (DoDoubleJump == 1 && jumpspeed <= 65f) {
							jumpspeed = 65f;
						}
						DoDive_PressedDown = -1;
						DidDive = false;
						fallspeed = 0f;
						Do_Audio = 1;
						// Air jumps (counter above 1) queue sound 4, a higher-pitched jump sound.
						if (DoDoubleJump > 1) {
							Do_Audio = 4;
						}
						BoostedJumps_Active = false;
						// Jump shots fire only when no ground is within 2 units below, which means
						// air jumps or jumps made while hanging above a drop.
						if (_PlayerStats.JumpShots || _PlayerStats.SpikyJumpShots) {
							if (!Physics.Raycast(_Transform.position, Vector3.down, out hit, 2f, 1)) {
								_PhotonView.RPC("DoJumpShots", PhotonTargets.All, _Transform.position, Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
							}
						}
						// SpikyJumpShots emits upward spikes on every jump with no cooldown. Plain
						// EmitSpikes fires from the feet only on grounded jumps, at most once per
						// second.
						if (!_PlayerStats.SpikyJumpShots) {
							if (_PlayerStats.EmitSpikes && isGrounded && _PlayerItems.EmitSpikes_Timer <= 0f) {
								_PlayerItems.EmitSpikes_Timer = 1f;
								_PhotonView.RPC("DoEmitSpikes", PhotonTargets.All, _Transform.position - Vector3.up * 0.9f, Vector3.up, Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
							}
						} else {
							_PhotonView.RPC("DoEmitSpikes", PhotonTargets.All, _Transform.position + Vector3.up * 0.4f, Vector3.up, Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
						}
						// Any jump detaches the hook rope on all clients.
						if (Rope_Pos != Vector3.zero) {
							_PhotonView.RPC("DoHookRopeEnd", PhotonTargets.All);
						}
						// ExplosivePooper spawns only when no Default or Lava collider lies within
						// 2.77 units.
						if (_PlayerStats.ExplosivePooper && !Physics.CheckSphere(_Transform.position, 2.77f, LayerMask.GetMask("Default", "Lava"))) {
							PhotonNetwork.Instantiate("ExplosivePooper", _Transform.position, Quaternion.identity, 0);
						}
						if (_PlayerStats.SomersaultShots) {
							DoSomersaultShots();
						}
						MainNetwork.GameOverStats("Jumps", 1);
					}
				}
				// A wall jump needs the air, no rising jump and wall contact; the jump block above
				// requires walltouch == 0, so the two cannot both fire. The kick goes away from
				// the wall at 35 (walltouch -1 gives +35) with jumpspeed 60. DoDoubleJump is set
				// to 1, which leaves one air jump without ExtraJump.
				if (MyInputManager.Input_JumpDown[LocalPlayer] && !isGrounded && DoJump == 0 && walltouch != 0) {
					MyInputManager.Input_JumpDown[LocalPlayer] = false;
					DoJump = 1;
					DoJumpStop = 1f;
					jumpspeed = 60f;
					fallspeed = 0f;
					moveDirection.x = 35f * (walltouch * -1);
					JumpIncrease = 0f;
					Do_Audio = 1;
					DoDoubleJump = 1;
					DoDive_PressedDown = -1;
					DidDive = false;
					BoostedJumps_Active = false;
					// Wall-jump spikes start 0.9 units toward the wall and fly away from it,
					// sharing the one-second cooldown.
					if (_PlayerStats.EmitSpikes && _PlayerItems.EmitSpikes_Timer <= 0f) {
						_PlayerItems.EmitSpikes_Timer = 1f;
						_PhotonView.RPC("DoEmitSpikes", PhotonTargets.All, _Transform.position - Vector3.right * 0.9f * walltouch, Vector3.right * walltouch * -1f, Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
					}
					if (Rope_Pos != Vector3.zero) {
						_PhotonView.RPC("DoHookRopeEnd", PhotonTargets.All);
					}
					MainNetwork.GameOverStats("Jumps", 1);
				}
			}
			// Variable jump height: DoJumpStop multiplies the upward braking. It stays 1 while
			// jump is held. Releasing jump sets it just above 1, and from then on it grows by 60
			// per second, so an early release brakes harder each frame. Boosted jumps ignore the
			// release.
			if (DoJumpStop > 1f && DoJump == 1) {
				DoJumpStop += 60f * Time.deltaTime;
			} else if (MyInputManager.Input_JumpUp[LocalPlayer] && DoJump == 1 && !BoostedJumps_Active) {
				DoJumpStop = 1f + 60f * Time.deltaTime;
			}
			// jumpspeed falls by 200 * DoJumpStop per second, so a held jump of 60 rises for 0.3
			// s. When it reaches 0, DoJump ends and gravity takes over below.
			if (DoJump == 1) {
				jumpspeed -= 200f * DoJumpStop * Time.deltaTime;
				if (jumpspeed <= 0f) {
					jumpspeed = 0f;
					DoJump = 0;
				}
				moveDirection.y = jumpspeed;
			}
			// makeMovementSteady scales horizontal acceleration: AirControl in the air, a fixed
			// 2.5 on the ground.
			makeMovementSteady = 1f * _PlayerStats.AirControl;
			if (isGrounded) {
				makeMovementSteady = 2.5f;
			}
			// Rightward input moves speed toward MoveSpeed * Input_MoveDir at 140 *
			// makeMovementSteady per second. From above the target it decelerates and snaps to it,
			// and it is always capped at MoveSpeed. For example, with MoveSpeed 22 and full stick
			// on the ground, speed grows 350 per second and reaches 22 in about 0.06 s.
			float moveSpeed = _PlayerStats.MoveSpeed;
			if (Input_MoveDir > 0f && wallreleaseDelay == 0f && !IsInLava) {
				if (moveDirection.x >= moveSpeed * Input_MoveDir) {
					moveDirection.x -= 140f * makeMovementSteady * Time.deltaTime;
					if (moveDirection.x <= moveSpeed * Input_MoveDir) {
						moveDirection.x = moveSpeed * Input_MoveDir;
					}
				} else {
					moveDirection.x += 140f * makeMovementSteady * Time.deltaTime;
				}
				if (moveDirection.x >= moveSpeed) {
					moveDirection.x = moveSpeed;
				}
			}
			// Mirror of the rightward case, with the cap at -MoveSpeed.
			if (Input_MoveDir < 0f && wallreleaseDelay == 0f && !IsInLava) {
				if (moveDirection.x <= moveSpeed * Input_MoveDir) {
					moveDirection.x += 140f * makeMovementSteady * Time.deltaTime;
					if (moveDirection.x >= moveSpeed * Input_MoveDir) {
						moveDirection.x = moveSpeed * Input_MoveDir;
					}
				} else {
					moveDirection.x -= 140f * makeMovementSteady * Time.deltaTime;
				}
				if (moveDirection.x <= -moveSpeed) {
					moveDirection.x = -moveSpeed;
				}
			}
			// With no input, ground friction slows the player by 120 * 2.5 = 300 per second. Air
			// drag below is a flat 60 per second. Both stop exactly at 0 without crossing it.
			if (Input_MoveDir == 0f && wallreleaseDelay == 0f && isGrounded) {
				if (moveDirection.x > 0f) {
					moveDirection.x -= 120f * makeMovementSteady * Time.deltaTime;
					if (moveDirection.x <= 0f) {
						moveDirection.x = 0f;
					}
				}
				if (moveDirection.x < 0f) {
					moveDirection.x += 120f * makeMovementSteady * Time.deltaTime;
					if (moveDirection.x >= 0f) {
						moveDirection.x = 0f;
					}
				}
			}
			if (Input_MoveDir == 0f && wallreleaseDelay == 0f && !isGrounded) {
				if (moveDirection.x > 0f) {
					moveDirection.x -= 60f * Time.deltaTime;
					if (moveDirection.x <= 0f) {
						moveDirection.x = 0f;
					}
				}
				if (moveDirection.x < 0f) {
					moveDirection.x += 60f * Time.deltaTime;
					if (moveDirection.x >= 0f) {
						moveDirection.x = 0f;
					}
				}
			}
			// Gravity applies only after the upward phase ends (DoJump 0). fallspeed grows by 50
			// per second and is capped at 35. A HoverPack held on jump caps it at 3.5, a taut hook
			// rope while pulling away from its anchor at 7, and a wall slide at 8. A Spider on a
			// wall does not fall at all.
			DoHover = false;
			if (!isGrounded && DoJump == 0 && !IsInLava) {
				fallspeed -= 50f * Time.deltaTime;
				if (_PlayerStats.HoverPack && MyInputManager.Input_Jump[LocalPlayer]) {
					DoHover = true;
					if (fallspeed <= -3.5f) {
						fallspeed = -3.5f;
					}
				}
				if (_PlayerStats.HookRope && Rope_Pos != Vector3.zero && Rope_Anim >= 1f) {
					if (Input_MoveDir < 0f && _Transform.position.x < Rope_Pos.x) {
						if (fallspeed <= -7f) {
							fallspeed = -7f;
						}
					} else if (Input_MoveDir > 0f && _Transform.position.x > Rope_Pos.x) {
						if (fallspeed <= -7f) {
							fallspeed = -7f;
						}
					} else if (fallspeed <= -35f) {
						fallspeed = -35f;
					}
				} else if (fallspeed <= -35f) {
					fallspeed = -35f;
				}
				if (walltouch != 0) {
					if (fallspeed <= -8f) {
						fallspeed = -8f;
					}
					if (_CharacterName == "Spider") {
						fallspeed = 0f;
					}
				}
				moveDirection.y = fallspeed;
			}
			// DoDive_PressedDown has three states: 0 while down is not held, 1 on a fresh down
			// press, and -1 after a jump, which also cancels the dive. Holding down through a jump
			// cannot start a dive until down is released and pressed again.
			if (MyInputManager.Input_MoveDir[LocalPlayer].y >= 0f) {
				DoDive_PressedDown = 0;
			}
			if (MyInputManager.Input_MoveDir[LocalPlayer].y < 0f && DoDive_PressedDown == 0) {
				DoDive_PressedDown = 1;
			}
			if (DoDive_PressedDown == -1) {
				DoDive = false;
				DidDive = false;
			}
			// DoDiveDelay is a cooldown of up to 1 s. Stomps and lava or enemy bounces set it to
			// 0.5.
			DoDiveDelay = Mathf.Clamp01(DoDiveDelay - Time.deltaTime);
			// A dive starts in the air on a fresh down press, once the cooldown has passed, and
			// allows at most three stomps per airtime. Letting go of down ends the dive unless an
			// enemy hit box is in the capsule 6.5 units below, in which case the dive carries on
			// into it. A released dive leaves the player falling at 30.
			if (!isGrounded && !IsInLava) {
				if (MyInputManager.Input_MoveDir[LocalPlayer].y < 0f) {
					if (!DoDive && DoDiveDelay <= 0f && DiveBounces < 3 && DoDive_PressedDown == 1) {
						DoDive = true;
						DidDive = true;
					}
				} else {
					if (DoDive && !Physics.CapsuleCast(_Transform.position - new Vector3(0f, 0f, 30f), _Transform.position - Vector3.up * 6.5f - new Vector3(0f, 0f, 30f), 1.1f, Vector3.forward, 35.5f, LayerMask.GetMask("EnemyHitBox"))) {
						DoDive = false;
						if (DidDive) {
							DidDive = false;
							fallspeed = -30f;
							moveDirection.y = fallspeed;
						}
					}
				}
			}
			// Landing, porting, the portal arrival animation, a saw massacre or customizing cancel
			// the dive and reset the stomp chain.
			if (isGrounded || Portal.PlayerIsPorting || Portal_Boss.PlayerIsPorting || WentThroughPortalAnim || Do_SawMassacre > 0f || MainNetwork.DoCustomize == _Transform) {
				DoDive = false;
				DidDive = false;
				DiveBounces = 0;
			}
			if (walltouch != 0) {
				DidDive = false;
				DiveBounces = 0;
			}
			// While diving, the player falls at a fixed 42.5 with no rise. The dive drops the hook
			// rope and any ceiling grip.
			if (DoDive) {
				fallspeed = 0f;
				jumpspeed = 0f;
				if (SpiderStickToCeiling != Vector3.zero) {
					SpiderStickToCeilingDelay = Time.time;
					SpiderStickToCeiling = Vector3.zero;
				}
				moveDirection.y = -42.5f;
				if (Rope_Pos != Vector3.zero) {
					_PhotonView.RPC("DoHookRopeEnd", PhotonTargets.All);
				}
				// An enemy up to 6.5 units below grants 0.5 s of invincibility, so the coming
				// stomp is not also treated as contact damage by the hazard check.
				if (Physics.CapsuleCast(_Transform.position - new Vector3(0f, 0f, 30f), _Transform.position - Vector3.up * 6.5f - new Vector3(0f, 0f, 30f), 1.1f, Vector3.forward, 35.5f, LayerMask.GetMask("EnemyHitBox"))) {
					Invincible = 0.5f;
				}
				// A stomp is a sphere cast half a unit below the player, swept along z. Each stomp
				// in a chain bounces higher: jumpspeed 50, 55, then 60. The effect size is 1.0,
				// then 1.1, then 1.4 for the third. DoDoubleJump is reset, so air jumps are
				// refilled.
				if (Physics.SphereCast(_Transform.position - Vector3.up * 0.5f - new Vector3(0f, 0f, 30f), 1.1f, Vector3.forward, out hit, 35.5f, LayerMask.GetMask("EnemyHitBox"))) {
					ChallengesManager.SetStompChallenge();
					DiveBounces++;
					DoDive = false;
					DoJump = 1;
					DoJumpStop = 1f;
					jumpspeed = 50f + 5f * (DiveBounces - 1);
					Invincible = 0.2f;
					DoDiveDelay = 0.5f;
					DidDive = false;
					DoDoubleJump = 0;
					// The HitBox component names the enemy root, and that root must carry
					// EnemyVars to take the damage.
					Transform enemy = hit.collider.transform.GetComponent<HitBox>().Enemy;
					EnemyVars enemyVars = enemy.GetComponent<EnemyVars>();
					enemyVars.DealDamage(_PlayerStats.Damage * 1f, _PhotonView.viewID);
					enemyVars.DoHitEffect();
					float effectSize = 1f + 0.1f * (DiveBounces - 1);
					if (DiveBounces == 3) {
						effectSize = 1.4f;
					}
					_PhotonView.RPC("DiveHitEffect", PhotonTargets.All, hit.point, effectSize);
					// BlastingBoots add an explosion 3 units below with size 7 and damage 5.
					// Options travel as "Key:Value" strings, and the hue uses the invariant
					// culture so its decimal separator does not depend on the client's locale.
					if (_PlayerStats.BlastingBoots) {
						List<string> vals = new List<string>();
						vals.Add("Size:7");
						vals.Add("Dmg:5");
						vals.Add("Color:" + _HSV_Value.ToString(CultureInfo.InvariantCulture));
						MainNetwork._PhotonView.RPC("DoExplodeNew", PhotonTargets.All, _PhotonView.viewID, _Transform.position - Vector3.up * 3f, vals.ToArray());
					}
					if (_PlayerStats.SplashStomps || _PlayerStats.ExplosiveSplashes) {
						_PhotonView.RPC("DoSplashStomps", PhotonTargets.All, _Transform.position, Mathf.RoundToInt(Time.realtimeSinceStartup * 100f));
					}
					if (_PlayerStats.SafetyDuck) {
						_PhotonView.RPC("DoSafetyDuck", PhotonTargets.All, _Transform.position);
					}
					// MissileBoots spawn two or three networked missiles, because the integer
					// Random.Range excludes its upper bound. They aim upward within ±20 degrees,
					// with a hue offset from the player's.
					if (_PlayerStats.MissileBoots) {
						for (int i = UnityEngine.Random.Range(2, 4); i > 0; i--) {
							List<object> bootsMissileOptions = new List<object>();
							bootsMissileOptions.Add("Color:" + Mathf.Repeat(_HSV_Value + 0.3435f, 1f).ToString(CultureInfo.InvariantCulture));
							bootsMissileOptions.Add("PlayerID:" + _PhotonView.viewID.ToString());
							if (_PlayerStats.MissileMadness) {
								bootsMissileOptions.Add("MissileMadness");
							}
							PhotonNetwork.Instantiate("MissileBoots", _Animation_Transform.position + Vector3.up, Quaternion.Euler(0f, 0f, 90f + UnityEngine.Random.Range(-20f, 20f)), 0, bootsMissileOptions.ToArray());
						}
					}
				}
			}
			// While DashVal is positive it falls 4.5 per second, and the player moves along
			// DashDir at 120 * clamp(DashVal, 0.25, 1) with invincibility DashVal + 0.3. A DashVal
			// of 1 lasts about 0.22 s. Afterwards it keeps falling at 0.75 per second down to -1.
			if (DashVal > 0f) {
				jumpspeed = 0f;
				fallspeed = 0f;
				DoDive = false;
				DashVal -= 4.5f * Time.deltaTime;
				if (DashVal <= 0f) {
					DashVal = 0f;
				}
				Invincible = DashVal + 0.3f;
				moveDirection = DashDir * Mathf.Clamp(DashVal, 0.25f, 1f) * 120f;
			} else if (DashVal > -1f) {
				DashVal -= 0.75f * Time.deltaTime;
				if (DashVal <= -1f) {
					DashVal = -1f;
				}
			}
			// When no ceiling is directly above, a wall at head height on one side sets horizontal
			// speed to 1 away from it, if the player is moving toward that wall.
			if (!Physics.Raycast(_Transform.position, Vector3.up, out hit, 1.1f, 1)) {
				if (Physics.Raycast(_Transform.position + Vector3.up, Vector3.left, out hit, 1f, 1) && moveDirection.x <= 0f) {
					moveDirection.x = 1f;
				}
				if (Physics.Raycast(_Transform.position + Vector3.up, Vector3.right, out hit, 1f, 1) && moveDirection.x >= 0f) {
					moveDirection.x = -1f;
				}
			}
			// A saw massacre replaces all computed movement with SawMassacreDirLerp.
			if (Do_SawMassacre > 0f) {
				moveDirection = SawMassacreDirLerp;
			}
			// DoSlow runs from 1 down to 0 over a second and scales the applied move by 1 - 0.5 *
			// DoSlow, so a full slow halves speed.
			DoSlow = Mathf.Clamp01(DoSlow - Time.deltaTime);
			// A clinging Spider is pinned to the grip point with no velocity. A stick value of 0.5
			// or more either way lets go and starts the 0.2 s re-grip delay.
			if (_CharacterName == "Spider" && SpiderStickToCeiling != Vector3.zero) {
				_Transform.position = SpiderStickToCeiling;
				moveDirection = Vector3.zero;
				DoJump = 0;
				DoDoubleJump = 0;
				if (Input_MoveDir <= -0.5f || Input_MoveDir >= 0.5f) {
					if (SpiderStickToCeiling != Vector3.zero) {
						SpiderStickToCeilingDelay = Time.time;
						SpiderStickToCeiling = Vector3.zero;
					}
				}
			}
			SpiderStickToCeilingAnim = false;
			if (_CharacterName == "Spider" && SpiderStickToCeiling != Vector3.zero) {
				SpiderStickToCeilingAnim = true;
			}
			// This is the only CharacterController.Move call; everything above only builds
			// moveDirection.
			_CharacterController.Move((moveDirection - moveDirection * 0.5f * DoSlow) * Time.deltaTime);
			// The player is kept at most 80 units beyond the level's horizontal bounds and always
			// at depth ZPos.
			if (_Transform.position.x <= Current_LevelSettings.LevelBounds.center.x - Current_LevelSettings.LevelBounds.extents.x - 80f) {
				_Transform.position = new Vector3(Current_LevelSettings.LevelBounds.center.x - Current_LevelSettings.LevelBounds.extents.x - 80f, _Transform.position.y, ZPos);
			}
			if (_Transform.position.x >= Current_LevelSettings.LevelBounds.center.x + Current_LevelSettings.LevelBounds.extents.x + 80f) {
				_Transform.position = new Vector3(Current_LevelSettings.LevelBounds.center.x + Current_LevelSettings.LevelBounds.extents.x + 80f, _Transform.position.y, ZPos);
			}
			_Transform.position = new Vector3(_Transform.position.x, _Transform.position.y, ZPos);
			// Sinking in lava moves the player down 0.6 units per second until IsInLava_Timer runs
			// out. The player then takes damage and is teleported on all clients to LastStablePos,
			// where a spawn effect in the player's colour is created locally.
			if (IsInLava) {
				IsInLava_Pos += Vector3.down * 0.6f * Time.deltaTime;
				_Transform.position = IsInLava_Pos;
				IsInLava_Timer -= Time.deltaTime;
				if (IsInLava_Timer <= 0f) {
					IsInLava = false;
					Hit = 2f;
					Invincible = 3f;
					_PhotonView.RPC("DoTeleportTo", PhotonTargets.All, LastStablePos);
					TakeDmg();
					Do_Audio = 3;
					GameObject spawnEffect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Portal_SpawnEffect"), LastStablePos, Quaternion.identity) as GameObject;
					spawnEffect.GetComponent<Renderer>().material.color = _Color;
				}
			}
			// A ray from last frame's position (2 units back on z) to the current one guards
			// against passing through walls. If it crosses Default geometry, the move is undone.
			if (!IsInLava && Physics.Raycast(LastPos - Vector3.forward * 2f, _Transform.position - (LastPos - Vector3.forward * 2f), out hit, Vector3.Distance(_Transform.position, LastPos - Vector3.forward * 2f), LayerMask.GetMask("Default"))) {
				_Transform.position = LastPos;
			}
			LastPos = _Transform.position;
			// Glitch damage zones apply in HSVLevelGlitch levels or rooms with the GlitchesOnly
			// property. GlitchHSVTimer fills at 0.5 per second inside a zone, so damage follows 2
			// s of unbroken contact. Outside a zone it drains three times as fast.
			if (Current_LevelSettings.Glitch == "HSVLevelGlitch" || PhotonNetwork.room.CustomProperties.ContainsKey("GlitchesOnly")) {
				if (Physics.CheckCapsule(_Transform.position - Vector3.forward * 30f, _Transform.position + Vector3.forward * 10f, 1.3f, LayerMask.GetMask("GlitchHSV")) && Invincible <= 0f) {
					GlitchHSVTimer += 0.5f * Time.deltaTime;
					if (GlitchHSVTimer >= 1f) {
						GlitchHSVTimer = 0f;
						Hit = 2f;
						Invincible = 3f;
						TakeDmg();
						DoMoneyOnHit();
						Do_Audio = 3;
						DoJump = 1;
						DoJumpStop = 1f;
						jumpspeed = 50f;
						fallspeed = 0f;
						moveDirection.x = 20f * UnityEngine.Random.Range(0f, 2f);
						JumpIncrease = 0f;
					}
				} else {
					GlitchHSVTimer = Mathf.Clamp01(GlitchHSVTimer - 1.5f * Time.deltaTime);
				}
			} else {
				GlitchHSVTimer = 0f;
			}
			// Nibble's body parts turn 90 degrees while touching a wall.
			if (_CharacterName == "Nibble") {
				Nibble_BodypartsFolder.localEulerAngles = new Vector3(0f, 0f, 0f);
				if (walltouch_forAnim != 0) {
					Nibble_BodypartsFolder.localEulerAngles = new Vector3(0f, 0f, 90f);
				}
			}
			// AnimState codes: 1 run, 2 idle, 11 rising, 12 falling, 21/22 left/right wall, -10
			// boss portal. Later checks override earlier ones, so a grounded player pushing into a
			// wall shows idle.
			if (isGrounded && Input_MoveDir != 0f) {
				AnimState = 1;
			}
			if (isGrounded && (Input_MoveDir == 0f || walltouch_forAnim != 0)) {
				AnimState = 2;
			}
			if (!isGrounded) {
				if (DoJump != 0 && walltouch == 0) {
					AnimState = 11;
				}
				if (DoJump == 0 && walltouch == 0) {
					AnimState = 12;
				}
				if (walltouch == -1) {
					AnimState = 21;
				}
				if (walltouch == 1) {
					AnimState = 22;
				}
			}
			if (Portal_Boss.PlayerIsPorting) {
				AnimState = -10;
			}
		} else {
			// On a non-master client, the master's porting flag is copied into the static
			// Portal.PlayerIsPorting, except in free roam, so portal transitions follow the
			// master.
			if (!MainNetwork.FreeRoam && !PhotonNetwork.isMasterClient && _PhotonView.owner.IsMasterClient) {
				Portal.PlayerIsPorting = Remote_PlayerIsPorting;
			}
			// A remote player on a moving platform is placed at the platform's Cube plus the
			// received x-y offset. The platform is looked up by view ID only when the ID changes.
			if (IsStandingOnPlatform_ID != -1) {
				if (IsStandingOnPlatform_oldID != IsStandingOnPlatform_ID) {
					IsStandingOnPlatform_oldID = IsStandingOnPlatform_ID;
					IsStandingOnPlatform_Transform = PhotonView.Find(IsStandingOnPlatform_ID).transform.GetComponent<Platform>().Cube;
				}
				if (IsStandingOnPlatform_Transform != null) {
					_Transform.position = IsStandingOnPlatform_Transform.position + new Vector3(IsStandingOnPlatform_RelPos.x, IsStandingOnPlatform_RelPos.y, 0f);
				}
			}
		}
		// Revival runs on every copy. Positive health clears isDead once and counts a revive. The
		// owner teleports back to LastStablePos if it was parked below -9000, and any remaining
		// ghost is destroyed.
		if (_PlayerStats.Health > 0) {
			if (isDead) {
				isDead = false;
				MainNetwork.GameOverStats("TimesRevived", 1);
				if (_PhotonView.isMine && _Transform.position.y < -9000f) {
					_PhotonView.RPC("DoTeleportTo", PhotonTargets.All, LastStablePos);
				}
			}
			if (GhostPlayer != null) {
				PhotonNetwork.Destroy(GhostPlayer.gameObject);
			}
		}
		// Death is detected once, when health falls to 0 or below. The owner shows the death
		// effect everywhere and spawns a networked ghost only if the level section still has
		// enemies. The section key is z rounded to the nearest 100, so z = 249 gives 200.
		if (!isDead && _PlayerStats.Health <= 0) {
			isDead = true;
			if (_PhotonView.isMine) {
				_PhotonView.RPC("DoDeathEffect", PhotonTargets.All, _Transform.position);
				Hit = 1.5f;
				if (((LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(_Transform.position.z / 100f) * 100]).EnemyCount > 0) {
					GameObject ghost = PhotonNetwork.Instantiate("PlayerGhost", _Transform.position, Quaternion.identity, 0, new object[] { _HSV_Value, base.gameObject.name, LocalPlayer, _PhotonView.viewID });
					GhostPlayer = ghost.transform;
				}
				ChallengesManager.SetDie50TimesChallenge();
			}
		}
		// Dead players are parked at (-10000, -10000) every frame, keeping their z.
		if (isDead) {
			_Transform.position = new Vector3(-10000f, -10000f, _Transform.position.z);
		}

		// Targeting runs on every copy. Hit boxes within 12.5 units, or 25 during a damage boost,
		// are collected. Those hidden behind Default geometry are removed, and the one whose
		// bounds are closest in x-y becomes ToAttack.
		float range = 12.5f;
		if (DoDmgBoost > 0f) {
			range *= 2;
		}
		Collider[] hitBoxesInRange = Physics.OverlapSphere(_Transform.position, range, LayerMask.GetMask("EnemyHitBox"));
		ToAttack = null;
		for (int i = 0; i < hitBoxesInRange.Length; i++) {
			// Hidden entries are nulled rather than removed, so every later loop over this array
			// must skip nulls.
			if (Physics.Raycast(_Transform.position, hitBoxesInRange[i].transform.position - _Transform.position, out hit, Vector3.Distance(_Transform.position, hitBoxesInRange[i].transform.position), 1)) {
				hitBoxesInRange[i] = null;
			}
		}
		// The first valid hit box seeds the search, so it wins ties. Later ones replace it only
		// when strictly closer.
		float closestDistance = 9999f;
		for (int j = 0; j < hitBoxesInRange.Length; j++) {
			if (hitBoxesInRange[j] != null) {
				if (ToAttack == null) {
					ToAttack = hitBoxesInRange[j].transform;
					closestDistance = Vector2.Distance(_Transform.position, hitBoxesInRange[j].bounds.ClosestPoint(_Transform.position));
				}
				if (Vector2.Distance(_Transform.position, hitBoxesInRange[j].bounds.ClosestPoint(_Transform.position)) < closestDistance) {
					ToAttack = hitBoxesInRange[j].transform;
					closestDistance = Vector2.Distance(_Transform.position, hitBoxesInRange[j].bounds.ClosestPoint(_Transform.position));
				}
			}
		}
		// DoDmgBoost counts down in seconds within [0, 99].
		DoDmgBoost = Mathf.Clamp(DoDmgBoost - Time.deltaTime, 0f, 99f);

		// Automatic fire waits 0.3 / FireRate seconds between shots: FireRate 1.5 gives 0.2 s, or
		// 0.12 s during a damage boost. Missiles are local objects created on every client, and
		// only the owner's copies have isMine set.
		AttackTimer -= Time.deltaTime;
		if (AttackTimer <= 0f && ToAttack != null) {
			AttackTimer = 0.3f / _PlayerStats.FireRate;

			if (DoDmgBoost > 0f) {
				AttackTimer *= 0.6f;
			}
			// The scale pop on the animation pivot is eased back toward 1 by the pivot code near
			// the end of Update.
			_Animation_Pivot.localScale = Vector3.one * 1.4f;
			MainNetwork.GameOverStats("ShotsFired", 1);
			GameObject mainMissileObject = UnityEngine.Object.Instantiate(Resources.Load("Missile"), _Transform.position, Quaternion.identity) as GameObject;
			Missile mainMissile = mainMissileObject.GetComponent<Missile>();
			mainMissile.PlayerID = _PhotonView.viewID;
			mainMissile.isMine = _PhotonView.isMine;
			mainMissile._Color = _Color;
			// TargetDir holds the raw offset to the target. Code that rotates it works on a
			// normalized copy.
			mainMissile.TargetDir = ToAttack.position - _Transform.position;
			mainMissile.DefaultSize = new Vector3(0.65f, 0.65f, 1f) * 2f;
			mainMissile.ShotSpeed = _PlayerStats.ShotSpeed;
			mainMissile.Damage = _PlayerStats.Damage;
			mainMissile._HSV_Value = _HSV_Value;
			mainMissile.Gravity = 10f;
			mainMissile.GravitySpeed = -40f;
			mainMissile.Range = 30f;
			mainMissile._LevelSettings = Current_LevelSettings;
			mainMissile._Player = _Transform;
			mainMissile._PlayerScript = this;

			// ElectricGun fires on 15% of the owner's shots. The angle is sent in degrees
			// (57.29578 converts from radians) together with a random integer.
			if (_PlayerStats.ElectricGun && _PhotonView.isMine && UnityEngine.Random.value <= 0.15f) {
				_PhotonView.RPC("DoElectricGun", PhotonTargets.All, _Transform.position, Mathf.Atan2(ToAttack.position.y - _Transform.position.y, ToAttack.position.x - _Transform.position.x) * 57.29578f, UnityEngine.Random.Range(0, 99999));
			}

			// Modifiers apply in order, so later multipliers scale earlier bonuses. DemonicScepter
			// followed by BigShots gives 1.3 * 1.8 * 2.5 = 5.85 per axis. StakeLauncher replaces
			// the size and discards the bonuses before it.
			if (_PlayerStats.DemonicScepter) {
				mainMissile._Color = _Color * 0.5f;
				mainMissile.DefaultSize *= 1.8f;
			} 

			// HeavyHammer boosts shots fired standing still on the ground, using the same box as
			// the ground test.
			if (_PlayerStats.HeavyHammer && Input_MoveDir == 0f && Physics.CheckBox(_Transform.position - new Vector3(0f, 0.5f, 0f), new Vector3(0.98f, 0.52f, 0.2f), Quaternion.identity, 1)) {
				mainMissile.DefaultSize *= 1.7f;
				mainMissile.Damage *= 1.35f;
			}
			// Furious adds 0.15 to each axis per stack, and ToughCoins adds 0.2 per stack.
			if (_PlayerStats.Furious) {
				mainMissile.DefaultSize += Vector3.one * 0.15f * FuriousStacks;
			}

			if (_PlayerStats.ToughCoins && ToughCoinsStacks > 0) {
				mainMissile.DefaultSize += Vector3.one * 0.2f * ToughCoinsStacks;
			}

			// SpikedPendant replaces the colour, overriding the DemonicScepter darkening.
			if (_PlayerStats.SpikedPendant) {
				mainMissile._Color = Color.Lerp(Color.HSVToRGB(Mathf.Repeat(_HSV_Value + 0.15f, 1f), 1f, 1f), Color.white, 0.1f);
			}

			// While CritRing is active, the shot colour lightens by half of
			// CritRing_FireRateScale.
			if (_PlayerStats.CritRing && CritRing_Timer > 0f) {
				mainMissile._Color = Color.Lerp(mainMissile._Color, Color.white, CritRing_FireRateScale * 0.5f);
			}

			if (_PlayerStats.StakeLauncher) {
				mainMissile.DefaultSize = new Vector3(2.1f, 0.5f, 1f);
			}

			if (_PlayerStats.BigShots) {
				mainMissile.DefaultSize *= 2.5f;
			}

			if (_PlayerStats.MoneyPower) {
				mainMissile.MoneyPower = true;
				// MoneyPower scales with coins up to 100: 40 coins give 0.4, and 150 coins give 1.
				mainMissile.MoneyPower_Amount = Mathf.Clamp01(_PlayerStats.Coins / 100f);
			}

			// A damage boost pushes the colour 80% toward its complement.
			if (DoDmgBoost > 0f) {
				mainMissile._Color = Color.Lerp(mainMissile._Color, Color.white - mainMissile._Color, 0.8f);
			}

			if (DoDmgBoost > 0f) {
				// Adding the unit aim to a copy rotated by up to ±20 degrees gives a vector
				// halfway between, so the real spread is at most ±10 degrees.
				mainMissile.TargetDir = mainMissile.TargetDir.normalized + Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-20f, 20f)) * mainMissile.TargetDir.normalized;
			}
			// The boost also doubles shot speed and raises range from 30 to 60.
			if (DoDmgBoost > 0f) {
				mainMissile.ShotSpeed = _PlayerStats.ShotSpeed * 2f;
			}
			if (DoDmgBoost > 0f) {
				mainMissile.Range = 60f;
			}

			// CritChance is a percentage, so 25 gives a roll threshold of 0.25. DoDeterminedShots
			// forces crits and uses up one per shot. Crits deal 1.5x damage, or 2x with
			// InfinitySword.
			if (UnityEngine.Random.value <= _PlayerStats.CritChance / 100f || DoDeterminedShots > 0) {
				if (_PlayerStats.InfinitySword) {
					mainMissile.Damage *= 2f;
				} else {
					mainMissile.Damage *= 1.5f;
				}
				mainMissile.DoCrit = true;
				if (DoDeterminedShots > 0) {
					DoDeterminedShots--;
				}
			}

			// Shot flags are copied from the stats first, so RainbowShots below can only add a
			// flag, never remove one.
			mainMissile.PiercingShots = _PlayerStats.PiercingShots;
			mainMissile.SplitShots = _PlayerStats.SplitShots;
			mainMissile.ShortRangePowerShots = _PlayerStats.ShortRangePowerShots;
			mainMissile.ShieldedShots = _PlayerStats.ShieldedShots;
			mainMissile.StakeLauncher = _PlayerStats.StakeLauncher;
			mainMissile.FastShots = _PlayerStats.FastShots;
			mainMissile.PlopShots = _PlayerStats.PlopShots;
			mainMissile.ExplodingShots = _PlayerStats.ExplodingShots;
			mainMissile.ElectricShots = _PlayerStats.ElectricShots;
			mainMissile.PoisonShots = _PlayerStats.PoisonShots;
			mainMissile.CritRing = _PlayerStats.CritRing;
			// RainbowShots affects 80% of shots. It picks a random hue and one of seven effects in
			// equal bands of 1/7. A roll of 0.3 lands in the third band, giving
			// ShortRangePowerShots with doubled speed.
			if (_PlayerStats.RainbowShots && UnityEngine.Random.value < 0.8f) {
				mainMissile._Color = Color.HSVToRGB(UnityEngine.Random.value, 1f, 1f);
				float rainbowRoll = UnityEngine.Random.value;
				float bandWidth = 0.14285715f;
				if (rainbowRoll <= bandWidth * 1f) {
					mainMissile.PiercingShots = true;
				} else if (rainbowRoll <= bandWidth * 2f) {
					mainMissile.SplitShots = true;
				} else if (rainbowRoll <= bandWidth * 3f) {
					mainMissile.ShortRangePowerShots = true;
					mainMissile.ShotSpeed *= 2f;
				} else if (rainbowRoll <= bandWidth * 4f) {
					mainMissile.ShieldedShots = true;
				} else if (rainbowRoll <= bandWidth * 5f) {
					mainMissile.PlopShots = true;
				} else if (rainbowRoll <= bandWidth * 6f) {
					mainMissile.ExplodingShots = true;
				} else if (rainbowRoll <= bandWidth * 7f) {
					mainMissile.HomingShots = true;
				}
			}
			// Homing tracks ToAttack after a random delay of 0.1 to 0.4 s.
			if (_PlayerStats.HomingShots || mainMissile.HomingShots) {
				mainMissile.HomingShots = true;
				mainMissile.Target = ToAttack;
				mainMissile.HomingShots_Delayed = UnityEngine.Random.Range(0.1f, 0.4f);
			}
			// BuffedShots triggers with 20% chance per stack, so 3 stacks give 60% and 5 or more
			// always trigger.
			if (_PlayerStats.BuffedShots && UnityEngine.Random.value <= 0.2f * _PlayerStats.AbilitiesCount["BuffedShots"]) {
				mainMissile.DefaultSize.x *= 1.2f;
				mainMissile.DefaultSize.y *= 1.6f;
				mainMissile.Damage *= 1.2f;
				mainMissile._Color = Color.Lerp(mainMissile._Color, Color.white - mainMissile._Color, 0.8f);
			}

			// The extra shots below are Instantiate copies of the configured main missile, so each
			// starts from its settings before its own changes.
			if (_PlayerStats.Multithreading) {
				// Multithreading fires a smaller, half-damage copy at one hit box of each other
				// visible enemy in range. The HashSet of enemy roots keeps enemies with several
				// hit boxes from being targeted twice.
				HashSet<Transform> targetedEnemies = new HashSet<Transform>();
				targetedEnemies.Add(ToAttack.GetComponent<HitBox>().Enemy);
				for (int k = 0; k < hitBoxesInRange.Length; k++) {
					if (hitBoxesInRange[k] != null && ToAttack != hitBoxesInRange[k] && !targetedEnemies.Contains(hitBoxesInRange[k].transform.GetComponent<HitBox>().Enemy)) {
						targetedEnemies.Add(hitBoxesInRange[k].transform.GetComponent<HitBox>().Enemy);
						UnityEngine.GameObject missileMT = UnityEngine.Object.Instantiate(mainMissileObject, _Transform.position, Quaternion.identity);
						Missile missile = missileMT.GetComponent<Missile>();
						missile.TargetDir = hitBoxesInRange[k].transform.position - _Transform.position;
						missile.TargetDir.z = 0f;
						missile.HomingShots_Delayed = UnityEngine.Random.Range(0.2f, 0.5f);
						missile.DefaultSize *= 0.65f;
						missile._Color *= 2f;
						missile.Damage *= 0.5f;
					}
				}
			}
			// TripleShots adds two copies turned 20 degrees to each side of the target direction,
			// flattened to the x-y plane.
			if (_PlayerStats.TripleShots) {
				UnityEngine.GameObject missileR = UnityEngine.Object.Instantiate(mainMissileObject, _Transform.position, Quaternion.identity);
				Missile rightMissile = missileR.GetComponent<Missile>();
				rightMissile.TargetDir = ToAttack.position - _Transform.position;
				rightMissile.TargetDir.z = 0f;
				rightMissile.TargetDir = Quaternion.Euler(0f, 0f, -20f) * rightMissile.TargetDir.normalized;
				rightMissile.HomingShots_Delayed = UnityEngine.Random.Range(0.2f, 0.5f);
				UnityEngine.GameObject missileL = UnityEngine.Object.Instantiate(mainMissileObject, _Transform.position, Quaternion.identity);
				Missile leftMissile = missileL.GetComponent<Missile>();
				leftMissile.TargetDir = ToAttack.position - _Transform.position;
				leftMissile.TargetDir.z = 0f;
				leftMissile.TargetDir = Quaternion.Euler(0f, 0f, 20f) * leftMissile.TargetDir.normalized;
				leftMissile.HomingShots_Delayed = UnityEngine.Random.Range(0.2f, 0.5f);
				MainNetwork.GameOverStats("ShotsFired", 2);
			}
			// DoubleShots moves the copy one unit to one side of the aim line and the main missile
			// one unit to the other, giving two parallel shots.
			if (_PlayerStats.DoubleShots) {
				UnityEngine.GameObject missileD = UnityEngine.Object.Instantiate(mainMissileObject, _Transform.position, Quaternion.identity);
				Missile doubleMissile = missileD.GetComponent<Missile>();
				doubleMissile.HomingShots_Delayed = UnityEngine.Random.Range(0.2f, 0.5f);
				missileD.transform.position += Quaternion.Euler(0f, 0f, 90f) * (ToAttack.position - _Transform.position).normalized;
				mainMissileObject.transform.position += Quaternion.Euler(0f, 0f, -90f) * (ToAttack.position - _Transform.position).normalized;
				MainNetwork.GameOverStats("ShotsFired", 1);
			}
			// ExtraShot chance is 15% plus 85% * stacks / 6: 3 stacks give 0.15 + 0.425 = 57.5%,
			// and 6 stacks give 100%. The copy is turned 11 degrees, counterclockwise when aiming
			// right and clockwise otherwise.
			if (_PlayerStats.ExtraShot && UnityEngine.Random.value <= 0.15f + _PlayerStats.AbilitiesCount["ExtraShot"] / 6f * 0.85f) {
				UnityEngine.GameObject missileE = UnityEngine.Object.Instantiate(mainMissileObject, _Transform.position, Quaternion.identity);
				Missile extraMissile = missileE.GetComponent<Missile>();
				extraMissile._Color *= 1.5f;
				extraMissile.ShotSpeed *= 1.1f;
				extraMissile.HomingShots_Delayed = UnityEngine.Random.Range(0.2f, 0.5f);
				if (extraMissile.TargetDir.x > 0f) {
					extraMissile.TargetDir = Quaternion.Euler(0f, 0f, 11f) * extraMissile.TargetDir;
				} else {
					extraMissile.TargetDir = Quaternion.Euler(0f, 0f, -11f) * extraMissile.TargetDir;
				}
			}
			// RandomShots seeds Unity's global random generator from the rounded x + y position,
			// so the same position always gives the same direction. The generator is then reseeded
			// from real time, which also changes every later Random call this frame.
			if (_PlayerStats.RandomShots) {
				UnityEngine.Random.InitState(Mathf.RoundToInt(_Transform.position.x + _Transform.position.y));
				UnityEngine.GameObject missileF = UnityEngine.Object.Instantiate(mainMissileObject, _Transform.position, Quaternion.identity);
				missileF.GetComponent<Missile>().TargetDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f).normalized;
				UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
				missileF.GetComponent<Missile>().HomingShots_Delayed = UnityEngine.Random.Range(0.2f, 0.5f);
				MainNetwork.GameOverStats("ShotsFired", 1);
			}
			// SwirlShots aim along an angle of 360 * NetworkTime01(0.20123f), the same value that
			// turns the swirl visual further down. They deal 75% damage at 75% size.
			if (_PlayerStats.SwirlShots) {
				UnityEngine.GameObject missileG = UnityEngine.Object.Instantiate(mainMissileObject, _Transform.position, Quaternion.identity);
				Missile swirlMissile = missileG.GetComponent<Missile>();
				swirlMissile.GetComponent<Missile>().TargetDir = Quaternion.Euler(0f, 0f, 360f * MyFunctions.MyFunctions.NetworkTime01(0.20123f)) * Vector3.up;
				swirlMissile.GetComponent<Missile>().Damage *= 0.75f;
				swirlMissile.GetComponent<Missile>().HomingShots_Delayed = UnityEngine.Random.Range(0.2f, 0.5f);
				swirlMissile._Color *= 0.7f;
				swirlMissile.DefaultSize *= 0.75f;
			}
		}
		// FireFeet places at most one flame per whole-number x while Default ground is within 1.03
		// below. A forward ray on the FireFeet layer checks whether that spot already has a flame.
		// Each stack past the first shifts the hue by 0.15 and adds 1 damage, up to five extra: 3
		// stacks give hue 0.3 and Dmg 3.
		if (_PlayerStats.FireFeet && Physics.Raycast(_Transform.position, Vector3.down, out hit, 1.03f, LayerMask.GetMask("Default"))) {
			RaycastHit flameHit;
			if (!Physics.Raycast(new Vector3(Mathf.Round(_Transform.position.x), hit.point.y + 0.5f, _Transform.position.z), Vector3.forward, out flameHit, 2.1f, LayerMask.GetMask("FireFeet"))) {
				GameObject flame = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("FireFeet"), new Vector3(Mathf.Round(_Transform.position.x), hit.point.y - 0.3f, _Transform.position.z), Quaternion.identity) as GameObject;
				var emission = flame.GetComponent<FireFeet>()._ParticleSystem.emission;
				emission.rateOverTime = UnityEngine.Random.Range(0.5f, 2f) * 1.5f;
				var main = flame.GetComponent<FireFeet>()._ParticleSystem.main;
				main.gravityModifier = UnityEngine.Random.Range(-0.8f, -1.2f);
				float flameHue = Mathf.Repeat(1f + 0.15f * (Mathf.Clamp(_PlayerStats.AbilitiesCount["FireFeet"] - 1, 0, 5)), 1f);
				main.startColor = new ParticleSystem.MinMaxGradient(Color.HSVToRGB(flameHue, 1f, 1f), Color.HSVToRGB(Mathf.Repeat(flameHue + 0.1f, 1f), 1f, 1f));
				flame.GetComponent<FireFeet>()._ParticleSystem.Play();
				flame.GetComponent<FireFeet>().Dmg = 1f + 1f * (Mathf.Clamp(_PlayerStats.AbilitiesCount["FireFeet"] - 1, 0, 5));
				flame.GetComponent<FireFeet>().PlayerID = _PhotonView.viewID;
			}
		}
		// Drones are local objects on every copy, created when their stat turns on and destroyed
		// when it turns off. Each offset is the up vector of length 3 rotated by the drone's
		// angle, with y squashed to 60% and raised by 3. Drone1 at -90 degrees gives (3, 3, 0).
		if (_PlayerStats.Drone_001) {
			if (_PlayerItems.Drone1 == null) {
				_PlayerItems.Drone1 = (UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Drone1"), _Transform.position, Quaternion.identity) as GameObject);
				_PlayerItems.Drone1.GetComponent<Drone1>().ToFollow = _Transform;
				_PlayerItems.Drone1.GetComponent<Drone1>().isMine = _PhotonView.isMine;
				_PlayerItems.Drone1.GetComponent<Drone1>()._Color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value + 0.4f, 1f), 1f, 1f);
				_PlayerItems.Drone1.GetComponent<Drone1>().RelPos = Quaternion.Euler(0f, 0f, -90f) * Vector3.up * 3f;
				_PlayerItems.Drone1.GetComponent<Drone1>().RelPos.y *= 0.6f;
				_PlayerItems.Drone1.GetComponent<Drone1>().RelPos += new Vector3(0f, 3f, 0f);
				_PlayerItems.Drone1.GetComponent<Drone1>().speed = 1f;
			}
		} else if (_PlayerItems.Drone1 != null) {
			UnityEngine.Object.Destroy(_PlayerItems.Drone1);
		}
		// At 90 degrees the same offset formula gives (-3, 3, 0), placing this drone on the
		// opposite side.
		if (_PlayerStats.Drone_113) {
			if (_PlayerItems.Drone2 == null) {
				_PlayerItems.Drone2 = (UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Drone2"), _Transform.position, Quaternion.identity) as GameObject);
				_PlayerItems.Drone2.GetComponent<Drone2>().ToFollow = _Transform;
				_PlayerItems.Drone2.GetComponent<Drone2>().isMine = _PhotonView.isMine;
				_PlayerItems.Drone2.GetComponent<Drone2>()._Color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value - 0.223f, 1f), 1f, 1f);
				_PlayerItems.Drone2.GetComponent<Drone2>().RelPos = Quaternion.Euler(0f, 0f, 90f) * Vector3.up * 3f;
				_PlayerItems.Drone2.GetComponent<Drone2>().RelPos.y *= 0.6f;
				_PlayerItems.Drone2.GetComponent<Drone2>().RelPos += new Vector3(0f, 3f, 0f);
				_PlayerItems.Drone2.GetComponent<Drone2>().speed = 0.8f;
			}
		} else if (_PlayerItems.Drone2 != null) {
			UnityEngine.Object.Destroy(_PlayerItems.Drone2);
		}
		// At 0 degrees the offset is (0, 3 * 0.6 + 3, 0) = (0, 4.8, 0), directly above the player.
		if (_PlayerStats.Drone_303) {
			if (_PlayerItems.Drone3 == null) {
				_PlayerItems.Drone3 = (UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Drone3"), _Transform.position, Quaternion.identity) as GameObject);
				_PlayerItems.Drone3.GetComponent<Drone3>().ToFollow = _Transform;
				_PlayerItems.Drone3.GetComponent<Drone3>().isMine = _PhotonView.isMine;
				_PlayerItems.Drone3.GetComponent<Drone3>()._Color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value - 0.44f, 1f), 1f, 1f);
				_PlayerItems.Drone3.GetComponent<Drone3>().RelPos = Quaternion.Euler(0f, 0f, 0f) * Vector3.up * 3f;
				_PlayerItems.Drone3.GetComponent<Drone3>().RelPos.y *= 0.6f;
				_PlayerItems.Drone3.GetComponent<Drone3>().RelPos += new Vector3(0f, 3f, 0f);
				_PlayerItems.Drone3.GetComponent<Drone3>().speed = 0.6f;
			}
		} else if (_PlayerItems.Drone3 != null) {
			UnityEngine.Object.Destroy(_PlayerItems.Drone3);
		}
		// ElectricField's size is 2.2 plus 0.5 per extra stack, up to five. Every 0.1 s it hits
		// each enemy once inside a radius of half the field's world scale. Only the owner deals
		// 0.3 + 0.3 per extra stack damage, but every copy shows the hit effect.
		if (_PlayerStats.ElectricField) {
			if (!_PlayerItems.ElectricField_GameObject.activeSelf) {
				_PlayerItems.ElectricField_GameObject.SetActive(true);
				_PlayerItems.ElectricField_Script._Material.color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value - 0.1f, 1f), 1f, 1f);
			}
			_PlayerItems.ElectricField_Script.Size = 2.2f + 0.5f * (Mathf.Clamp(_PlayerStats.AbilitiesCount["ElectricField"] - 1, 0, 5));
			_PlayerItems.ElectricField_Script.Alpha = 0.075f;
			_PlayerItems.ElectricField_Script.AttackTimer -= Time.deltaTime;
			if (_PlayerItems.ElectricField_Script.AttackTimer <= 0f) {
				_PlayerItems.ElectricField_Script.AttackTimer = 0.1f;
				HashSet<Transform> zappedEnemies = new HashSet<Transform>();
				Collider[] fieldHitBoxes = Physics.OverlapSphere(_Transform.position, _PlayerItems.ElectricField_Script.ScaleRef.lossyScale.x * 0.5f, LayerMask.GetMask("EnemyHitBox"));
				foreach (Collider collider in fieldHitBoxes) {
					if (!zappedEnemies.Contains(collider.transform.GetComponent<HitBox>().Enemy)) {
						zappedEnemies.Add(collider.transform.GetComponent<HitBox>().Enemy);
						EnemyVars enemyVars = collider.transform.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
						if (_PhotonView.isMine) {
							enemyVars.DealDamage(0.3f + 0.3f * (Mathf.Clamp(_PlayerStats.AbilitiesCount["ElectricField"] - 1, 0, 5)), _PhotonView.viewID);
						}
						enemyVars.DoHitEffect();
					}
				}
			}
		} else if (_PlayerItems.ElectricField_GameObject.activeSelf) {
			_PlayerItems.ElectricField_GameObject.SetActive(false);
		}
		// HomingMissile (owner only) checks once per second, or every 0.3 s while its missile is
		// still alive. A new missile launches only when none exists and there is a target.
		if (_PlayerStats.HomingMissile && _PhotonView.isMine) {
			_PlayerItems.HomingMissile1_Timer -= Time.deltaTime;
			if (_PlayerItems.HomingMissile1_Timer <= 0f) {
				_PlayerItems.HomingMissile1_Timer = 1f;
				if (_PlayerItems.HomingMissile1 != null) {
					_PlayerItems.HomingMissile1_Timer = 0.3f;
				}
				if (ToAttack != null && _PlayerItems.HomingMissile1 == null) {
					List<object> homingMissileOptions = new List<object>();
					homingMissileOptions.Add("EnemyID:" + ToAttack.GetComponent<HitBox>().Enemy.GetComponent<PhotonView>().viewID.ToString());
					homingMissileOptions.Add("Color:" + Mathf.Repeat(_HSV_Value + 0.3152f, 1f).ToString(CultureInfo.InvariantCulture));
					homingMissileOptions.Add("PlayerID:" + _PhotonView.viewID.ToString());
					if (_PlayerStats.MissileMadness) {
						homingMissileOptions.Add("MissileMadness");
					}
					_PlayerItems.HomingMissile1 = PhotonNetwork.Instantiate("NewHomingMissile", _Transform.position, Quaternion.Euler(0f, 0f, 90f + UnityEngine.Random.Range(-20f, 20f)), 0, homingMissileOptions.ToArray());
				}
			}
		}
		// SuperMissile follows the same one-at-a-time pattern, checking every 0.7 s.
		if (_PlayerStats.SuperMissile && _PhotonView.isMine) {
			_PlayerItems.SuperMissile_Timer -= Time.deltaTime;
			if (_PlayerItems.SuperMissile_Timer <= 0f) {
				_PlayerItems.SuperMissile_Timer = 0.7f;
				if (ToAttack != null && _PlayerItems.SuperMissile == null) {
					List<object> superMissileOptions = new List<object>();
					superMissileOptions.Add("EnemyID:" + ToAttack.GetComponent<HitBox>().Enemy.GetComponent<PhotonView>().viewID.ToString());
					superMissileOptions.Add("Color:" + Mathf.Repeat(_HSV_Value + 0.5442f, 1f).ToString(CultureInfo.InvariantCulture));
					superMissileOptions.Add("PlayerID:" + _PhotonView.viewID.ToString());
					if (_PlayerStats.MissileMadness) {
						superMissileOptions.Add("MissileMadness");
					}
					_PlayerItems.SuperMissile = PhotonNetwork.Instantiate("SuperMissile", _Transform.position, Quaternion.Euler(0f, 0f, 90f + UnityEngine.Random.Range(-20f, 20f)), 0, superMissileOptions.ToArray());
				}
			}
		}
		// Child-object items share one pattern: they are activated and tinted on the first frame
		// the stat is on, and deactivated when it turns off.
		if (_PlayerStats.SpinningMace) {
			if (!_PlayerItems.SpinningMace_GameObject.activeSelf) {
				_PlayerItems.SpinningMace_GameObject.SetActive(true);
				_PlayerItems.SpinningMace_GameObject.GetComponent<SpinningMacePlayer>()._Color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value - 0.23f, 1f), 1f, 1f);
				_PlayerItems.SpinningMace_GameObject.GetComponent<SpinningMacePlayer>().isMine = _PhotonView.isMine;
			}
		} else if (_PlayerItems.SpinningMace_GameObject.activeSelf) {
			_PlayerItems.SpinningMace_GameObject.SetActive(false);
		}
		// The HoverPack grows toward full size at rate 10 while DoHover is set and shrinks at rate
		// 6 otherwise. Its trails start and stop only when the state changes.
		if (_PlayerStats.HoverPack) {
			if (!_PlayerItems.HoverPack_GameObject.activeSelf) {
				_PlayerItems.HoverPack_GameObject.SetActive(true);
				_PlayerItems.HoverPack_Script._Material.color = _Color * 0.8f;
				_PlayerItems.HoverPack_Script._Transform.localScale = Vector3.zero;
				_PlayerItems.HoverPack_Script.Trail1.startColor = _Color * 0.8f;
				_PlayerItems.HoverPack_Script.Trail2.startColor = _Color * 0.8f;
			}
			if (DoHover) {
				_PlayerItems.HoverPack_Script._Transform.localScale = Vector3.Lerp(_PlayerItems.HoverPack_Script._Transform.localScale, Vector3.one, 10f * Time.deltaTime);
				if (!_PlayerItems.HoverPack_Script.Trail1.isPlaying) {
					_PlayerItems.HoverPack_Script.Trail1.Play();
					_PlayerItems.HoverPack_Script.Trail2.Play();
				}
			} else {
				_PlayerItems.HoverPack_Script._Transform.localScale = Vector3.Lerp(_PlayerItems.HoverPack_Script._Transform.localScale, Vector3.zero, 6f * Time.deltaTime);
				if (_PlayerItems.HoverPack_Script.Trail1.isPlaying) {
					_PlayerItems.HoverPack_Script.Trail1.Stop();
					_PlayerItems.HoverPack_Script.Trail2.Stop();
				}
			}
		} else if (_PlayerItems.HoverPack_GameObject.activeSelf) {
			_PlayerItems.HoverPack_GameObject.SetActive(false);
		}
		// KamikazeBomb and MeleeDrone are networked objects owned by this client, so only the
		// owner creates or destroys them. The view ID is passed as instantiation data.
		if (_PhotonView.isMine) {
			if (_PlayerStats.KamikazeBomb) {
				if (_PlayerItems.KamikazeBomb_GameObject == null) {
					GameObject kamikazeBomb = PhotonNetwork.Instantiate("KamikazeBomb", _Transform.position, Quaternion.identity, 0, new object[] { _PhotonView.viewID });
					_PlayerItems.KamikazeBomb_GameObject = kamikazeBomb;
				}
			} else if (_PlayerItems.KamikazeBomb_GameObject != null) {
				PhotonNetwork.Destroy(_PlayerItems.KamikazeBomb_GameObject);
			}
		}
		if (_PhotonView.isMine) {
			if (_PlayerStats.MeleeDrone) {
				if (_PlayerItems.MeleeDrone_GameObject == null) {
					GameObject meleeDrone = PhotonNetwork.Instantiate("MeleeDrone", _Transform.position, Quaternion.identity, 0, new object[] { _PhotonView.viewID });
					_PlayerItems.MeleeDrone_GameObject = meleeDrone;
				}
			} else if (_PlayerItems.MeleeDrone_GameObject != null) {
				PhotonNetwork.Destroy(_PlayerItems.MeleeDrone_GameObject);
			}
		}
		// BurstShots fires every 2.5 s while a target exists, and retries after 0.5 s without one.
		if (_PlayerStats.BurstShots && _PhotonView.isMine) {
			_PlayerItems.BurstShots_Timer -= Time.deltaTime;
			if (_PlayerItems.BurstShots_Timer <= 0f) {
				if (ToAttack != null) {
					_PlayerItems.BurstShots_Timer = 2.5f;
					_PhotonView.RPC("DoBurstShots", PhotonTargets.All, _Transform.position, (ToAttack.position - _Transform.position).normalized, Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
				} else {
					_PlayerItems.BurstShots_Timer = 0.5f;
				}
			}
		}
		if (_PlayerStats.ProjectileShield) {
			if (!_PlayerItems.ProjectileShield_GameObject.activeSelf) {
				_PlayerItems.ProjectileShield_GameObject.SetActive(true);
				_PlayerItems.ProjectileShield_GameObject.GetComponent<ProjectileShield>().Renderers[0].material.color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value - 0.732f, 1f), 1f, 1f) - new Color(0f, 0f, 0f, 0.3f);
				_PlayerItems.ProjectileShield_GameObject.GetComponent<ProjectileShield>().Renderers[1].material.color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value - 0.732f, 1f), 1f, 1f) - new Color(0f, 0f, 0f, 0.3f);
			}
		} else if (_PlayerItems.ProjectileShield_GameObject.activeSelf) {
			_PlayerItems.ProjectileShield_GameObject.SetActive(false);
		}
		// SnowFlakes fires at random intervals of 4 to 12 s, and its timer only runs while there
		// is a target.
		if (_PlayerStats.SnowFlakes && _PhotonView.isMine && ToAttack != null) {
			_PlayerItems.SnowFlakes_Timer -= Time.deltaTime;
			if (_PlayerItems.SnowFlakes_Timer <= 0f) {
				_PlayerItems.SnowFlakes_Timer = UnityEngine.Random.Range(4f, 12f);
				_PhotonView.RPC("DoSnowFlakes", PhotonTargets.All, _Transform.position);
			}
		}
		// GatlingGun charges for 2 s with a target, then sends DoGatlingGun. The firing phase
		// below runs while GatlingGun_ShootTimer is positive.
		if (_PlayerStats.GatlingGun && _PhotonView.isMine) {
			if (ToAttack != null) {
				_PlayerItems.GatlingGun_ChargeTimer -= Time.deltaTime;
				if (_PlayerItems.GatlingGun_ChargeTimer <= 0f) {
					_PlayerItems.GatlingGun_ChargeTimer = 2f;
					_PhotonView.RPC("DoGatlingGun", PhotonTargets.All);
				}
			}
		} else {
			_PlayerItems.GatlingGunCharge_Renderer.enabled = false;
		}
		// While shooting, the gun fires every 0.1 s at 30% damage with ±26 degrees spread. It aims
		// at the last known target direction, so it keeps firing after the target is lost, and the
		// charge timer is held at 2 s.
		if (_PlayerItems.GatlingGun_ShootTimer > 0f) {
			_PlayerItems.GatlingGun_ChargeTimer = 2f;
			_PlayerItems.GatlingGunCharge_Renderer.enabled = false;
			_PlayerItems.GatlingGun_ShootTimer -= Time.deltaTime;
			_PlayerItems.GatlingGun_FireTimer -= Time.deltaTime;
			if (_PlayerItems.GatlingGun_FireTimer <= 0f) {
				_PlayerItems.GatlingGun_FireTimer = 0.1f;
				if (ToAttack != null) {
					_PlayerItems.GatlingGun_ToAttackDir = (ToAttack.position - _Transform.position).normalized;
				}
				if (_PlayerItems.GatlingGun_ToAttackDir != Vector3.zero) {
					GameObject gatlingMissileObject = UnityEngine.Object.Instantiate(Resources.Load("Missile"), _Transform.position, Quaternion.identity) as GameObject;
					Missile gatlingMissile = gatlingMissileObject.GetComponent<Missile>();
					gatlingMissile.isMine = _PhotonView.isMine;
					gatlingMissile._Color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value + 0.723f, 1f), 1f, 1f);
					gatlingMissile.TargetDir = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-26f, 26f)) * _PlayerItems.GatlingGun_ToAttackDir;
					gatlingMissile.DefaultSize = new Vector3(1.25f, 0.7f, 1f) * 1f;
					gatlingMissile.ShotSpeed = 1.6f;
					gatlingMissile.Damage = _PlayerStats.Damage * 0.3f;
					gatlingMissile._HSV_Value = Mathf.Repeat(_HSV_Value + 0.3f, 1f);
					gatlingMissile.Range = 30f;
				}
			}
		}
		// MagicStick, every 8 s with a target, gathers enemies within 15 units whose combined
		// renderer bounds are in sight and not buried in geometry. It skips Jumpy, EvilBat and
		// Mimic enemies, bosses, enemies that bombs do not instakill, and those with
		// GoldenAmulet_Timer running. The master client is asked to apply it to one chosen at
		// random.
		if (_PlayerStats.MagicStick && _PhotonView.isMine && ToAttack != null) {
			_PlayerItems.MagicStick_Timer -= Time.deltaTime;
			if (_PlayerItems.MagicStick_Timer <= 0f) {
				_PlayerItems.MagicStick_Timer = 8f;
				Collider[] nearbyHitBoxes = Physics.OverlapSphere(_Transform.position, 15f, LayerMask.GetMask("EnemyHitBox"));
				List<Transform> stickTargets = new List<Transform>();
				foreach (Collider enemyCollider in nearbyHitBoxes) {
					Transform enemy = enemyCollider.transform.GetComponent<HitBox>().Enemy;
					EnemyVars enemyVars = enemy.GetComponent<EnemyVars>();
					Bounds bounds = enemyVars._Renderer[0].bounds;
					foreach (Renderer renderer in enemyVars._Renderer) {
						bounds.Encapsulate(renderer.bounds);
					}
					// The bounds centre's z is snapped to the nearest 100 (187 becomes 200), the
					// same rounding used to look up a level section.
					bounds.center = new Vector3(bounds.center.x, bounds.center.y, Mathf.Round(bounds.center.z / 100f) * 100f);
					if (!stickTargets.Contains(enemy) && !enemy.gameObject.name.Contains("Jumpy") && !enemy.gameObject.name.Contains("EvilBat") && !enemy.gameObject.name.Contains("Mimic") && !Physics.Raycast(_Transform.position, bounds.center - _Transform.position, out hit, Vector3.Distance(_Transform.position, bounds.center), 1)) {
						if (!Physics.CheckBox(bounds.center, bounds.extents * 0.7f, Quaternion.identity, 1)) {
							if (!enemyVars.IsBoss && enemyVars.BombsInstakill && enemyVars.GoldenAmulet_Timer <= 0f) {
								stickTargets.Add(enemy);
							}
						} else {
							print("NJJHBJHBNUNJHBNJHBHBBH");
						}
					}
				}
				if (stickTargets.Count > 0) {
					MainNetwork._PhotonView.RPC("DoMagicStick", PhotonTargets.MasterClient, new object[] { stickTargets[UnityEngine.Random.Range(0, stickTargets.Count)].GetComponent<PhotonView>().viewID, _PhotonView.viewID });
				}
			}
		}
		// SpikedBall fires at random intervals of 0.7 to 3 s. Its spawn data is the direction,
		// speed 26, double damage and a hue offset.
		if (_PlayerStats.SpikedBall && _PhotonView.isMine) {
			_PlayerItems.SpikedBall_Timer -= Time.deltaTime;
			if (_PlayerItems.SpikedBall_Timer <= 0f && ToAttack != null) {
				_PlayerItems.SpikedBall_Timer = UnityEngine.Random.Range(0.7f, 3f);
				PhotonNetwork.Instantiate("SpikedBall", _Transform.position + Vector3.up * 1.5f, Quaternion.identity, 0, new object[] { ToAttack.position - _Transform.position, 26f, _PlayerStats.Damage * 2f, Mathf.Repeat(_HSV_Value + 0.752f, 1f) });
			}
		}
		// Grenade throws every 1.5 s divided by the stack count (capped at 6), so 3 stacks throw
		// every 0.5 s. Size grows 0.25 per extra stack. A throw is skipped if a box 4 units ahead
		// overlaps Default geometry.
		if (_PlayerStats.Grenade && _PhotonView.isMine) {
			_PlayerItems.Grenade_Timer -= Time.deltaTime;
			if (_PlayerItems.Grenade_Timer <= 0f && ToAttack != null) {
				_PlayerItems.Grenade_Timer = 1.5f / (Mathf.Clamp(_PlayerStats.AbilitiesCount["Grenade"], 0, 6));
				Vector3 throwDir = ToAttack.position - _Transform.position;
				throwDir.z = 0f;
				throwDir = throwDir.normalized;
				float Size = 1f + 0.25f * (Mathf.Clamp(_PlayerStats.AbilitiesCount["Grenade"] - 1, 0, 6));
				float Dmg = 5f;
				if (!Physics.CheckBox(_Transform.position + throwDir.normalized * 4f, Vector3.one * 2f, Quaternion.identity, LayerMask.GetMask(new string[] { "Default" }))) {
					_PhotonView.RPC("DoGrenade", PhotonTargets.All, _Transform.position + throwDir * 2f, throwDir, Size, Dmg, Mathf.RoundToInt(Time.realtimeSinceStartup * 10f));
				}
			}
		}
		// LaserCannon faces the move direction through the sign of its x scale, with |z| as the
		// magnitude. The scale is left alone while LaserCannonIsRunning.
		if (_PlayerStats.LaserCannon) {
			if (!_PlayerItems.LaserCannonParent_GameObject.activeSelf) {
				_PlayerItems.LaserCannonParent_GameObject.SetActive(true);
				_PlayerItems.LaserCannon_Transform.GetComponent<Renderer>().material.color = _Color - new Color(0f, 0f, 0f, 0.33f);
			}
			if (!LaserCannonIsRunning) {
				if (Input_MoveDir < 0f) {
					_PlayerItems.LaserCannon_Transform.localScale = new Vector3(_PlayerItems.LaserCannon_Transform.localScale.z, _PlayerItems.LaserCannon_Transform.localScale.z, _PlayerItems.LaserCannon_Transform.localScale.z);
				}
				if (Input_MoveDir > 0f) {
					_PlayerItems.LaserCannon_Transform.localScale = new Vector3(-_PlayerItems.LaserCannon_Transform.localScale.z, _PlayerItems.LaserCannon_Transform.localScale.z, _PlayerItems.LaserCannon_Transform.localScale.z);
				}
			}
		} else if (_PlayerItems.LaserCannonParent_GameObject.activeSelf) {
			_PlayerItems.LaserCannonParent_GameObject.SetActive(false);
		}
		// HeadPlant: when not attacking, the owner sends DoHeadPlant at the current target once
		// per second. When idle, the head bobs above the player, higher and faster while moving.
		// Every 0.4 s it turns toward the target if the head is within 6 units of the player.
		if (_PlayerStats.HeadPlant) {
			if (!_PlayerItems.HeadPlantParent_GameObject.activeSelf) {
				_PlayerItems.HeadPlantParent_GameObject.SetActive(true);
				_PlayerItems.HeadPlantParent_Script.Head_Renderer.material.color = _Color * 0.75f;
				_PlayerItems.HeadPlant_Animation["idle"].speed = 1.5f;
				_PlayerItems.HeadPlant_Animation["idle2"].speed = 12f;
				_PlayerItems.HeadPlant_Animation["attack"].speed = 22f;
			}
			if (_PhotonView.isMine && _PlayerItems.HeadPlant_DoAttackAnim <= 0f) {
				_PlayerItems.HeadPlant_AttackTimer -= Time.deltaTime;
				if (_PlayerItems.HeadPlant_AttackTimer <= 0f) {
					_PlayerItems.HeadPlant_AttackTimer = 1f;
					if (ToAttack != null) {
						_PhotonView.RPC("DoHeadPlant", PhotonTargets.All, ToAttack.GetComponent<HitBox>().Enemy.GetComponent<PhotonView>().viewID);
					}
				}
			}
			if (_PlayerItems.HeadPlant_DoAttackAnim <= 0f) {
				if (Input_MoveDir < 0f || Input_MoveDir > 0f) {
					_PlayerItems.HeadPlant_Pivot.localPosition = Vector3.Lerp(_PlayerItems.HeadPlant_Pivot.localPosition, Vector3.up * (0.5999999f + Mathf.SmoothStep(0f, 1f, Mathf.PingPong(Time.time * 5f, 1f)) * 6f), 3f * Time.deltaTime);
					_PlayerItems.HeadPlant_Animation.CrossFade("idle2");
				} else {
					_PlayerItems.HeadPlant_Pivot.localPosition = Vector3.Lerp(_PlayerItems.HeadPlant_Pivot.localPosition, Vector3.up * (3.1f + Mathf.SmoothStep(0f, 1f, Mathf.PingPong(Time.time, 1f))), 3f * Time.deltaTime);
					_PlayerItems.HeadPlant_Animation.CrossFade("idle");
				}
				_PlayerItems.HeadPlant_WireMidPoint.localPosition = Vector3.Lerp(_PlayerItems.HeadPlant_WireMidPoint.localPosition, _PlayerItems.HeadPlant_Pivot.localPosition - Vector3.right * 2f, 2f * Time.deltaTime);
				_PlayerItems.HeadPlant_Pivot.localScale = Vector3.Lerp(_PlayerItems.HeadPlant_Pivot.localScale, Vector3.one * 0.2652134f, 4f * Time.deltaTime);
				_PlayerItems.HeadPlant_Pivot.localEulerAngles = new Vector3(0f, 0f, Mathf.LerpAngle(_PlayerItems.HeadPlant_Pivot.localEulerAngles.z, 0f, 3f * Time.deltaTime));
				_PlayerItems.HeadPlant_DirTimer -= Time.deltaTime;
				if (_PlayerItems.HeadPlant_DirTimer <= 0f) {
					_PlayerItems.HeadPlant_DirTimer = 0.4f;
					if (ToAttack != null && Vector2.Distance(_Animation_Transform.position, _PlayerItems.HeadPlant_Pivot.position) < 6f) {
						if (_Animation_Transform.position.x > ToAttack.position.x) {
							_PlayerItems.HeadPlantParent_Transform.localScale = new Vector3(-0.5f, 0.5f, 0.5f);
						} else {
							_PlayerItems.HeadPlantParent_Transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
						}
					}
				}
			}
			// During an attack, HeadPlant_DoAttackAnim falls 1.5 per second, so a value of 1 lasts
			// about 0.67 s. The head moves along the line from 3 units above the player toward the
			// target as the value falls. Every 0.3 s it bites for double damage if its mouth is
			// within 3 units of the target enemy. Losing the target ends the attack.
			if (_PlayerItems.HeadPlant_DoAttackAnim > 0f) {
				_PlayerItems.HeadPlant_DoAttackAnim -= 1.5f * Time.deltaTime;
				if (_PlayerItems.HeadPlant_ToAttack != null) {
					_PlayerItems.HeadPlant_Animation.CrossFade("attack", 0.2f);
					_PlayerItems.HeadPlant_Pivot.position = Vector3.Lerp(_PlayerItems.HeadPlant_Pivot.position, Vector3.Lerp(_Animation_Transform.position + Vector3.up * 3f, _PlayerItems.HeadPlant_ToAttack.position, 1f - _PlayerItems.HeadPlant_DoAttackAnim), 35f * Time.deltaTime);
					// After the world-space lerp, the pivot is put back on the parent's depth
					// plane.
					_PlayerItems.HeadPlant_Pivot.localPosition = new Vector3(_PlayerItems.HeadPlant_Pivot.localPosition.x, _PlayerItems.HeadPlant_Pivot.localPosition.y, 0f);
					_PlayerItems.HeadPlant_Pivot.localScale = Vector3.Lerp(_PlayerItems.HeadPlant_Pivot.localScale, Vector3.one * 0.5f, 4f * Time.deltaTime);
					// When the target is not to the right, the x difference is negated, matching
					// the mirrored parent scale.
					if (_Transform.position.x < _PlayerItems.HeadPlant_ToAttack.position.x) {
						_PlayerItems.HeadPlant_Pivot.localEulerAngles = new Vector3(0f, 0f, Mathf.LerpAngle(_PlayerItems.HeadPlant_Pivot.localEulerAngles.z, Mathf.Atan2(_PlayerItems.HeadPlant_ToAttack.position.y - _PlayerItems.HeadPlant_Pivot.position.y, _PlayerItems.HeadPlant_ToAttack.position.x - _PlayerItems.HeadPlant_Pivot.position.x) * 57.29578f, 3f * Time.deltaTime));
					} else {
						_PlayerItems.HeadPlant_Pivot.localEulerAngles = new Vector3(0f, 0f, Mathf.LerpAngle(_PlayerItems.HeadPlant_Pivot.localEulerAngles.z, Mathf.Atan2(_PlayerItems.HeadPlant_ToAttack.position.y - _PlayerItems.HeadPlant_Pivot.position.y, (_PlayerItems.HeadPlant_ToAttack.position.x - _PlayerItems.HeadPlant_Pivot.position.x) * -1f) * 57.29578f, 3f * Time.deltaTime));
					}
					_PlayerItems.HeadPlant_DamageTimer -= Time.deltaTime;
					if (_PlayerItems.HeadPlant_DamageTimer <= 0f) {
						_PlayerItems.HeadPlant_DamageTimer = 0.3f;
						Collider[] biteHitBoxes = Physics.OverlapSphere(_PlayerItems.HeadPlant_MouthPivot.position, 3f, LayerMask.GetMask("EnemyHitBox"));
						foreach (Collider enemyCollider in biteHitBoxes) {
							if (enemyCollider.GetComponent<HitBox>().Enemy == _PlayerItems.HeadPlant_ToAttack.GetComponent<HitBox>().Enemy) {
								EnemyVars enemyVars = enemyCollider.transform.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
								if (_PhotonView.isMine) {
									enemyVars.DealDamage(_PlayerStats.Damage * 2f, _PhotonView.viewID);
								}
								enemyVars.DoHitEffect();
								_PlayerItems.HeadPlant_Audio.pitch = UnityEngine.Random.Range(1.05f, 1.3f) * 1.2f;
								_PlayerItems.HeadPlant_Audio.Play();
								break;
							}
						}
					}
				} else {
					_PlayerItems.HeadPlant_DoAttackAnim = 0f;
				}
			}
		} else if (_PlayerItems.HeadPlantParent_GameObject.activeSelf) {
			_PlayerItems.HeadPlantParent_GameObject.SetActive(false);
		}
		// The swirl visual turns by the same network-time angle that aims SwirlShots, so it lines
		// up with the shots on every client.
		if (_PlayerStats.SwirlShots) {
			if (!_PlayerItems.SwirlShots_GameObject.activeSelf) {
				_PlayerItems.SwirlShots_GameObject.SetActive(true);
				_PlayerItems.SwirlShots_GameObject.transform.GetChild(0).GetComponent<Renderer>().material.color = _Color * 0.6f;
			}
			_PlayerItems.SwirlShots_GameObject.transform.localEulerAngles = new Vector3(0f, 0f, 360f * MyFunctions.MyFunctions.NetworkTime01(0.20123f));
		} else if (_PlayerItems.SwirlShots_GameObject.activeSelf) {
			_PlayerItems.SwirlShots_GameObject.SetActive(false);
		}
		// TNT fires every 5 to 10 s with a target. The master client is asked to throw it up and
		// toward the target's side.
		if (_PlayerStats.TNT && _PhotonView.isMine && ToAttack != null) {
			_PlayerItems.TNT_Timer -= Time.deltaTime;
			if (_PlayerItems.TNT_Timer <= 0f) {
				_PlayerItems.TNT_Timer = UnityEngine.Random.Range(5f, 10f);
				Vector3 forward = Vector3.up;
				if (_Transform.position.x < ToAttack.position.x) {
					forward.x = 1f;
				} else {
					forward.x = -1f;
				}
				MainNetwork._PhotonView.RPC("DoTNT", PhotonTargets.MasterClient, _PhotonView.viewID, forward);
			}
		}
		// CritRing, Furious and ToughCoins are timed buffs. When a timer expires, its scale or
		// stacks are cleared and stats are recomputed with SetStats(false).
		if (_PlayerStats.CritRing && CritRing_Timer > 0f) {
			CritRing_Timer -= Time.deltaTime;
			if (CritRing_Timer <= 0f) {
				CritRing_FireRateScale = 0f;
				_PlayerStats.SetStats(false);
			}
		}
		if (_PlayerStats.Furious && FuriousTimer > 0f) {
			FuriousTimer -= Time.deltaTime;
			if(FuriousTimer <= 0f) {
				FuriousStacks = 0;
				_PlayerStats.SetStats(false);
			}
		}
		if (_PlayerStats.ToughCoins && ToughCoinsTimer > 0f) {
			ToughCoinsTimer -= Time.deltaTime;
			if(ToughCoinsTimer <= 0f) {
				ToughCoinsStacks = 0;
				_PlayerStats.SetStats(false);
			}
		}
		// Porting drops the hook rope.
		if (_PlayerStats.HookRope && Portal.PlayerIsPorting) {
			Rope_Pos = Vector3.zero;
		}
		// The rope extends over about 1/17 s as Rope_Anim rises to 1. Once attached, the owner
		// records the current distance as the rope length, keeps the player within it, and refills
		// air jumps. The rope sprays a missile in a random direction every 0.13 s.
		if (_PlayerStats.HookRope && Rope_Pos != Vector3.zero) {
			if (!_PlayerItems.HookRope_GameObject.activeSelf) {
				_PlayerItems.HookRope_GameObject.SetActive(true);
			}
			if (Rope_Pos == Vector3.zero) {
				Rope_Anim = 0f;
				Rope_Dist = 0f;
			}
			Rope_Anim = Mathf.Clamp01(Rope_Anim + Time.deltaTime * 17f);
			if (_PhotonView.isMine && Rope_Anim >= 1f) {
				if (Rope_Dist <= 0f) {
					Rope_Dist = Vector2.Distance(Rope_Pos, _Transform.position);
				}
				DoDoubleJump = 0;
				if (Vector2.Distance(Rope_Pos, _Transform.position) > Rope_Dist) {
					// For an anchor at (0, 10), a length of 5 and a player at (0, 3), the distance
					// of 7 is too long, so the player is moved to (0, 5).
					_Transform.position = Rope_Pos + (_Transform.position - Rope_Pos).normalized * Rope_Dist;
				}
			}
			// The rope's x scale is half the distance minus 1, times Rope_Anim. Texture tiling is
			// 4 per unit of distance.
			_PlayerItems.HookRope_Rope.transform.localScale = new Vector3((Vector2.Distance(Rope_Pos, _Animation_Transform.position) * 0.5f - 1f) * Rope_Anim, 0.4f, 1f);
			_PlayerItems.HookRope_Rope.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(Rope_Pos.y - _Animation_Transform.position.y, Rope_Pos.x - _Animation_Transform.position.x) * 57.29578f);
			_PlayerItems.HookRope_Rope_Renderer.material.mainTextureScale = new Vector2(1f, Vector2.Distance(Rope_Pos, _Animation_Transform.position) * 4f);
			_PlayerItems.HookRope_Rope_Renderer.material.color = _Color - new Color(0f, 0f, 0f, 0.7f);
			_PlayerItems.HookRope_Hook.transform.position = _Animation_Transform.position + (Rope_Pos - _Animation_Transform.position).normalized * Vector2.Distance(Rope_Pos, _Animation_Transform.position) * Rope_Anim;
			_PlayerItems.HookRope_Hook.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(Rope_Pos.y - _Animation_Transform.position.y, Rope_Pos.x - _Animation_Transform.position.x) * 57.29578f);
			_PlayerItems.HookRope_Hook_Renderer.material.color = _Color - new Color(0f, 0f, 0f, 0.5f);
			_PlayerItems.HookRope_AttackTimer -= Time.deltaTime;
			if (_PlayerItems.HookRope_AttackTimer <= 0f) {
				_PlayerItems.HookRope_AttackTimer = 0.13f;
				GameObject ropeMissileObject = UnityEngine.Object.Instantiate(Resources.Load("Missile"), _Animation_Parent.position, Quaternion.identity) as GameObject;
				Missile ropeMissile = ropeMissileObject.GetComponent<Missile>();
				ropeMissile.isMine = _PhotonView.isMine;
				ropeMissile._Color = _Color * 0.8f;
				ropeMissile.TargetDir = Quaternion.Euler(0f, 0f, UnityEngine.Random.value * 360f) * Vector3.up;
				ropeMissile.DefaultSize = new Vector3(1.3f, 1.3f, 1f);
				ropeMissile.ShotSpeed = 1.2f;
				ropeMissile.Damage = _PlayerStats.Damage;
				ropeMissile.Gravity = 15f;
				ropeMissile.GravitySpeed = -70f;
			}
		} else if (_PlayerItems.HookRope_GameObject.activeSelf) {
			_PlayerItems.HookRope_GameObject.SetActive(false);
		}
		// WhimsicalStar keeps four networked stars while the stat is on, passing each its index.
		// Otherwise the stars are destroyed one by one from the front of the list.
		if (_PlayerStats.WhimsicalStar && _PhotonView.isMine) {
			while (_PlayerItems.WhimsicalStar_List.Count < 4) {
				GameObject star = PhotonNetwork.Instantiate("WhimsicalStar", _Transform.position, Quaternion.identity, 0, new object[] {
					_PhotonView.viewID,
					_HSV_Value,
					_PlayerItems.WhimsicalStar_List.Count
				});
				star.GetComponent<WhimsicalStar>();
				_PlayerItems.WhimsicalStar_List.Add(star);
			}
		} else {
			while (_PlayerItems.WhimsicalStar_List.Count > 0) {
				PhotonNetwork.Destroy(_PlayerItems.WhimsicalStar_List[0]);
				_PlayerItems.WhimsicalStar_List.RemoveAt(0);
			}
		}
		// Cacophony fires every 2.5 s while there is a target, sent toward it.
		if (_PlayerStats.Cacophony && _PhotonView.isMine && ToAttack != null) {
			CacophonyTimer -= Time.deltaTime;
			if (CacophonyTimer <= 0f) {
				CacophonyTimer = 2.5f;
				_PhotonView.RPC("DoCacophony", PhotonTargets.All, _Transform.position, ToAttack.position - _Transform.position);
			}
		}
		// GlitchLaser runs while its timer is positive. Above 1, its length is 0.7 * min(1, |timer
		// - 5|); below 1, it is 0.7 * timer. Timer 4.5 gives 0.35, 2 gives 0.7 and 0.5 gives 0.35,
		// so for a timer starting at 5 the laser grows in over the first second and shrinks over
		// the last.
		if (_PlayerStats.GlitchLaser && _PlayerItems.GlitchBossLaser_Timer > 0f) {
			if (!_PlayerItems.GlitchBossLaser_GameObject.activeSelf) {
				_PlayerItems.GlitchBossLaser_GameObject.SetActive(true);
			}
			_PlayerItems.GlitchBossLaser_Timer -= Time.deltaTime;
			_PlayerItems.GlitchBossLaser_Renderer.SetBlendShapeWeight(0, 50f + 40f * (-1f + Mathf.PingPong(Time.time * 10f, 1f) * 2f));
			_PlayerItems.GlitchBossLaser_Renderer.material.color = Color.Lerp(Color.white, _Color, Mathf.PingPong(Time.time * 10f, 1f));
			_PlayerItems.GlitchBossLaser_Renderer.materials[1].SetColor("_ASEOutlineColor", Color.Lerp(Color.white, _Color, Mathf.PingPong(Time.time * 10f - 0.5f, 1f)) * 0.5f);
			_PlayerItems.GlitchBossLaser_LaserGlowRenderer.material.color = Color.Lerp(_PlayerItems.GlitchBossLaser_LaserGlowRenderer.material.color, _PlayerItems.GlitchBossLaser_Renderer.material.color, 10f * Time.deltaTime);
			_PlayerItems.GlitchBossLaser_RotLerp = Mathf.LerpAngle(_PlayerItems.GlitchBossLaser_RotLerp, _PlayerItems.GlitchBossLaser_Rot, 3f * Time.deltaTime);
			_PlayerItems.GlitchBossLaser_Transform.eulerAngles = Vector3.forward * _PlayerItems.GlitchBossLaser_RotLerp;
			if (_PlayerItems.GlitchBossLaser_Timer >= 1f) {
				_PlayerItems.GlitchBossLaser_Length = Mathf.Clamp01(Mathf.Abs(_PlayerItems.GlitchBossLaser_Timer - 5f)) * 0.7f;
			} else {
				_PlayerItems.GlitchBossLaser_Length = _PlayerItems.GlitchBossLaser_Timer * 0.7f;
			}
			// Bend and BendReduce oscillate with network time, so every client shows the same
			// shape.
			_PlayerItems.GlitchBossLaser_Bend = (-1f + Mathf.SmoothStep(0f, 1f, Mathf.PingPong(MyFunctions.MyFunctions.NetworkTime999(), 1f)) * 2f) * 8f;
			_PlayerItems.GlitchBossLaser_BendReduce = (-1f + Mathf.SmoothStep(0f, 1f, Mathf.PingPong(MyFunctions.MyFunctions.NetworkTime999() * 2f, 1f)) * 2f) * -0.35f;
			// EnemiesHit is cleared each frame, so in a damage tick each enemy is hit once no
			// matter how many joints overlap it.
			_PlayerItems.GlitchBossLaser_EnemiesHit.Clear();
			_PlayerItems.GlitchBossLaser_LaserHitTimer -= Time.deltaTime;
			float bendScale = 1f;
			Transform joint = _PlayerItems.GlitchBossLaser_Joint1;
			// Walks the first-child chain of joints. Each joint bends less as bendScale shrinks by
			// BendReduce at every step.
			while (joint != null) {
				joint.localEulerAngles = new Vector3(0f, 0f, _PlayerItems.GlitchBossLaser_Bend * bendScale);
				joint.localPosition = new Vector3(3f * _PlayerItems.GlitchBossLaser_Length, 0f, 0f);
				bendScale -= _PlayerItems.GlitchBossLaser_BendReduce;
				// Damage ticks every 0.05 s. Each joint checks a box 6 wide and deep on z for
				// colliders on layer 12. Only the owner deals the 3.5 damage, but every copy
				// spawns hit particles that are destroyed after 2 s.
				if (_PlayerItems.GlitchBossLaser_LaserHitTimer <= 0f) {
					Collider[] jointHitBoxes = Physics.OverlapBox(joint.position, new Vector3(3f, 3f, 30f), Quaternion.identity, LayerMask.GetMask("EnemyHitBox"));
					if (jointHitBoxes.Length > 0) {
						foreach (Collider enemyCollider in jointHitBoxes) {
							if (enemyCollider.gameObject.layer == 12 && !_PlayerItems.GlitchBossLaser_EnemiesHit.Contains(enemyCollider.transform.GetComponent<HitBox>().Enemy.gameObject)) {
								_PlayerItems.GlitchBossLaser_EnemiesHit.Add(enemyCollider.transform.GetComponent<HitBox>().Enemy.gameObject);
								EnemyVars enemyVars = enemyCollider.transform.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
								if (_PhotonView.isMine) {
									enemyVars.DealDamage(3.5f, _PhotonView.viewID);
								}
								enemyVars.DoHitEffect();
								UnityEngine.GameObject hitParticles = UnityEngine.Object.Instantiate(Resources.Load("GlitchLaserHitParticles"), Vector3.Lerp(joint.position, enemyCollider.transform.position, 0.5f) - Vector3.forward * 10f, Quaternion.identity) as GameObject;
								hitParticles.GetComponent<ParticleSystem>().startColor = Color.Lerp(Color.white, _Color, 0.8f);
								hitParticles.GetComponent<ParticleSystem>().Play();
								UnityEngine.Object.Destroy(hitParticles, 2f);
							}
						}
					}
				}
				if (joint.childCount > 0) {
					joint = joint.GetChild(0);
				} else {
					joint = null;
				}
			}
			// The tick timer resets only after the whole chain has been walked, so every joint
			// uses the same tick.
			if (_PlayerItems.GlitchBossLaser_LaserHitTimer <= 0f) {
				_PlayerItems.GlitchBossLaser_LaserHitTimer = 0.05f;
			}
		} else if (_PlayerItems.GlitchBossLaser_GameObject.activeSelf) {
			_PlayerItems.GlitchBossLaser_GameObject.SetActive(false);
		}
		// SafetyDuck pulses at about 4x scale while diving. On every copy it deletes enemy
		// projectiles within 4.25 units whose parent name contains "Projectile". Otherwise it
		// shrinks at 40 per second.
		if (_PlayerStats.SafetyDuck) {
			if (!_PlayerItems.SafetyDuck_GameObject.activeSelf) {
				_PlayerItems.SafetyDuck_GameObject.SetActive(true);
			}
			if (DoDive) {
				_PlayerItems.SafetyDuck_GameObject.transform.localScale = Vector3.Lerp(_PlayerItems.SafetyDuck_GameObject.transform.localScale, Vector3.one * (4f + 0.3f * (-1f + Mathf.PingPong(Time.time * 10f, 1f) * 2f)), 22f * Time.deltaTime);
				_PlayerItems.SafetyDuck_Renderer.material.color = Color.Lerp(_Color, Color.white, Mathf.PingPong(Time.time * 10f, 1f) * 0.5f);
				Collider[] nearbyProjectiles = Physics.OverlapCapsule(_Animation_Parent.position - Vector3.forward * 20f, _Animation_Parent.position + Vector3.forward * 20f, 4.25f, LayerMask.GetMask("EnemyProjectile"));
				foreach (Collider projectileCollider in nearbyProjectiles) {
					if (projectileCollider.gameObject.layer == 13 && projectileCollider.gameObject.transform.parent != null) {
						if (projectileCollider.gameObject.transform.parent.gameObject.name.Contains("Projectile")) {
							UnityEngine.Object.DestroyImmediate(projectileCollider.gameObject.transform.parent.gameObject);
						}
					}
				}
			} else {
				_PlayerItems.SafetyDuck_GameObject.transform.localScale = Vector3.MoveTowards(_PlayerItems.SafetyDuck_GameObject.transform.localScale, Vector3.zero, 40f * Time.deltaTime);
			}
		} else if (_PlayerItems.SafetyDuck_GameObject.activeSelf) {
			_PlayerItems.SafetyDuck_GameObject.SetActive(false);
		}
		// PlasmaGun spawns a networked effect every 3 s while there is a target, carrying the
		// offset to it.
		if (_PlayerStats.PlasmaGun && _PhotonView.isMine && ToAttack != null) {
			PlasmaGunTimer -= Time.deltaTime;
			if (PlasmaGunTimer <= 0f) {
				PlasmaGunTimer = 3f;
				PhotonNetwork.Instantiate("PlasmaGunEff", _Transform.position, Quaternion.identity, 0, new object[] { ToAttack.position - _Transform.position });
			}
		}
		// CrazyBombs plays particles on every copy. The owner also repeats the "Crazy bombs!"
		// message every 2 s.
		if (CrazyBombs) {
			if (!_PlayerItems.CrazyBombs_Particles.isPlaying) {
				_PlayerItems.CrazyBombs_Particles.Play();
			}
			if (_PhotonView.isMine) {
				CrazyBombsMsgTimer -= Time.deltaTime;
				if (CrazyBombsMsgTimer <= 0f) {
					CrazyBombsMsgTimer = 2f;
					MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, new object[] { _PhotonView.viewID, "Crazy\nbombs!", 1f, false });
				}
			}
		} else if (_PlayerItems.CrazyBombs_Particles.isPlaying) {
			_PlayerItems.CrazyBombs_Particles.Stop();
		}
		// The GlitchPixel character shows a rotating effect that turns 50 degrees per second.
		if (_CharacterName == "GlitchPixel") {
			if (!_PlayerItems.GlitchPixelEff_GameObject.activeSelf) {
				_PlayerItems.GlitchPixelEff_GameObject.SetActive(true);
			}
			_PlayerItems.GlitchPixelEff_GameObject.transform.Rotate(0f, 0f, 50f * Time.deltaTime, Space.Self);
		} else if (_PlayerItems.GlitchPixelEff_GameObject.activeSelf) {
			_PlayerItems.GlitchPixelEff_GameObject.SetActive(false);
		}
		// A remote Nibble is rebuilt when the NibbleRnd room property for its view differs from
		// its local NibbleRnd.
		if (_CharacterName == "Nibble" && !_PhotonView.isMine && PhotonNetwork.room.CustomProperties.ContainsKey(_PhotonView.viewID + "NibbleRnd") && NibbleRnd != (int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID + "NibbleRnd"]) {
			DoSetChar("Nibble", 0);
		}
		// The outline on the last shared material is drawn at z -17 for the owner when
		// ExtraPlayerOutline is on, and pushed to 999 otherwise. Shared materials change every
		// renderer that uses them.
		if (_PhotonView.isMine && MainNetwork.ExtraPlayerOutline) {
			_Animation_Renderer.sharedMaterials[_Animation_Renderer.sharedMaterials.Length - 1].SetColor("_ASEOutlineColor", Color.Lerp(_Color, Color.white, 0.65f));
			_Animation_Renderer.sharedMaterials[_Animation_Renderer.sharedMaterials.Length - 1].SetFloat("_ASEOutlineZ", -17f);
		} else {
			_Animation_Renderer.sharedMaterials[_Animation_Renderer.sharedMaterials.Length - 1].SetFloat("_ASEOutlineZ", 999f);
		}
		// Glitch-zone feedback: particles emit at 70 per second per unit of GlitchHSVTimer, and
		// Hit is held at 0.1 or more to keep the flashing. Audio, started only on the owner, gets
		// louder and higher as the timer fills.
		if (GlitchHSVTimer > 0f) {
			if (!_PlayerItems.GlitchHSV_Particles.isPlaying) {
				_PlayerItems.GlitchHSV_Particles.Play();
			}
			ParticleSystem.EmissionModule glitchEmission = _PlayerItems.GlitchHSV_Particles.emission;
			glitchEmission.rateOverTimeMultiplier = GlitchHSVTimer * 70f;
			if (Hit <= 0.1f) {
				Hit = 0.1f;
			}
			if (!_PlayerItems.GlitchHSV_Audio.isPlaying && _PhotonView.isMine) {
				_PlayerItems.GlitchHSV_Audio.Play();
			}
			_PlayerItems.GlitchHSV_Audio.volume = GlitchHSVTimer * 0.7f;
			_PlayerItems.GlitchHSV_Audio.pitch = 1f + GlitchHSVTimer * 1f;
		} else {
			if (_PlayerItems.GlitchHSV_Particles.isPlaying) {
				_PlayerItems.GlitchHSV_Particles.Stop();
			}
			if (_PlayerItems.GlitchHSV_Audio.isPlaying) {
				_PlayerItems.GlitchHSV_Audio.Stop();
			}
		}
		// The trail is longer for the local player (2 s) than for other players (0.4 s).
		if (_PhotonView.isMine) {
			PlayerTrail.time = Mathf.Lerp(PlayerTrail.time, 2f, 4f * Time.deltaTime);
		} else {
			PlayerTrail.time = Mathf.Lerp(PlayerTrail.time, 0.4f, 4f * Time.deltaTime);
		}
		// Run speed scales with MoveSpeed / 22, the stick amount (at least 0.3) and 10% per
		// Furious stack. MoveSpeed 22 on full stick with 2 stacks gives 1.2 * RunSpeed.
		// DoXMirrorScale flips the model by the sign of its x scale, using y as the magnitude.
		if (AnimState == 1) {
			if (Input_MoveDir < 0f) {
				_Animation.CrossFade("runLeft", 0.1f);
				_Animation["runLeft"].speed = RunSpeed * _PlayerStats.MoveSpeed / 22f * Mathf.Clamp(Mathf.Abs(Input_MoveDir), 0.3f, 1f) * (1f + FuriousStacks / 10f);
				if (DoXMirrorScale) {
					_Animation_Transform.localScale = new Vector3(_Animation_Transform.localScale.y * DoXMirrorScaleDir, _Animation_Transform.localScale.y, _Animation_Transform.localScale.y);
				}
			}
			if (Input_MoveDir > 0f) {
				_Animation.CrossFade("runRight", 0.1f);
				_Animation["runRight"].speed = RunSpeed * _PlayerStats.MoveSpeed / 22f * Mathf.Clamp(Mathf.Abs(Input_MoveDir), 0.3f, 1f) * (1f + FuriousStacks / 10f);
				if (DoXMirrorScale) {
					_Animation_Transform.localScale = new Vector3(_Animation_Transform.localScale.y * -1f * DoXMirrorScaleDir, _Animation_Transform.localScale.y, _Animation_Transform.localScale.y);
				}
			}
		}
		if (AnimState == 2) {
			_Animation["idle"].speed = IdleSpeed * (1f + FuriousStacks / 10f);
			_Animation.CrossFade("idle", 0.2f);
		}
		if (!isGrounded) {
			if (AnimState == 11) {
				_Animation.CrossFade("jumpUp", 0.05f);
			}
			if (AnimState == 12) {
				if (Input_MoveDir < 0f) {
					_Animation.CrossFade("jumpLeft", 0.2f);
					if (DoXMirrorScale) {
						_Animation_Transform.localScale = new Vector3(_Animation_Transform.localScale.y * DoXMirrorScaleDir, _Animation_Transform.localScale.y, _Animation_Transform.localScale.y);
					}
				} else if (Input_MoveDir > 0f) {
					_Animation.CrossFade("jumpRight", 0.2f);
					if (DoXMirrorScale) {
						_Animation_Transform.localScale = new Vector3(_Animation_Transform.localScale.y * -1f * DoXMirrorScaleDir, _Animation_Transform.localScale.y, _Animation_Transform.localScale.y);
					}
				} else {
					_Animation.CrossFade("jumpUpIdle", 0.2f);
				}
			}
			if (AnimState == 21) {
				_Animation.CrossFade("wallLeft", 0.01f);
				if (DoXMirrorScale) {
					_Animation_Transform.localScale = new Vector3(_Animation_Transform.localScale.y * -1f * DoXMirrorScaleDir, _Animation_Transform.localScale.y, _Animation_Transform.localScale.y);
					if (_CharacterName == "Luna") {
						_Animation_Transform.localScale = new Vector3(_Animation_Transform.localScale.y * -1f * DoXMirrorScaleDir * -1f, _Animation_Transform.localScale.y, _Animation_Transform.localScale.y);
					}
				}
			}
			if (AnimState == 22) {
				_Animation.CrossFade("wallRight", 0.01f);
				if (DoXMirrorScale) {
					_Animation_Transform.localScale = new Vector3(_Animation_Transform.localScale.y * DoXMirrorScaleDir, _Animation_Transform.localScale.y, _Animation_Transform.localScale.y);
					if (_CharacterName == "Luna") {
						_Animation_Transform.localScale = new Vector3(_Animation_Transform.localScale.y * DoXMirrorScaleDir * -1f, _Animation_Transform.localScale.y, _Animation_Transform.localScale.y);
					}
				}
			}
		}
		// The boss-portal state overrides the ground and air animations with jumpUpIdle.
		if (AnimState == -10) {
			_Animation.CrossFade("jumpUpIdle", 0.2f);
		}
		// DoDoubleJumpSpinReset detects a new jump count and restarts the spin, with its direction
		// taken from input. From the second jump, or any jump with SomersaultShots, the pivot
		// lerps toward a full turn against the move direction.
		if (!DoDive && Do_SawMassacre <= 0f) {
			if (DoDoubleJumpSpinReset != DoDoubleJump) {
				DoDoubleJumpSpinReset = DoDoubleJump;
				DoubleJumpRot = 0f;
				DoubleJumpDir = 1f;
				if (Input_MoveDir < 0f) {
					DoubleJumpDir = -1f;
				}
			}
			if (DoDoubleJump >= 2 || (DoDoubleJump >= 1 && _PlayerStats.SomersaultShots)) {
				DoubleJumpRot = Mathf.Lerp(DoubleJumpRot, 360f * -DoubleJumpDir, 4f * Time.deltaTime);
				_Animation_Pivot.localEulerAngles = new Vector3(0f, 0f, DoubleJumpRot);
			} else {
				_Animation_Pivot.localEulerAngles = new Vector3(0f, 0f, 0f);
				DoubleJumpRot = 0f;
				DoubleJumpDir = 1f;
				if (Input_MoveDir < 0f) {
					DoubleJumpDir = -1f;
				}
			}
		}
		// Diving spins the pivot at 1500 degrees per second and turns on the dive particles.
		// Ending the dive stops the dive sound.
		if (DoDive) {
			_Animation_Pivot.Rotate(0f, 0f, 1500f * -DoubleJumpDir * Time.deltaTime, Space.Self);
			DiveParticles_EmissionModule.rateOverDistanceMultiplier = 4f;
		} else {
			DiveParticles_EmissionModule.rateOverDistanceMultiplier = 0f;
			if (Audio_Dive.isPlaying) {
				Audio_Dive.Stop();
			}
		}
		// A saw massacre spins the pivot at 3500 degrees per second and enables its trail
		// particles.
		if (Do_SawMassacre > 0f) {
			_Animation_Pivot.Rotate(0f, 0f, 3500f * Time.deltaTime, Space.Self);
			SawMassacreParticles_EmissionModule.rateOverDistanceMultiplier = 4f;
		} else {
			SawMassacreParticles_EmissionModule.rateOverDistanceMultiplier = 0f;
		}
		// A clinging Spider uses the wall pose rotated by -90 degrees.
		if (SpiderStickToCeilingAnim) {
			_Animation_Pivot.localEulerAngles = new Vector3(0f, 0f, -90f);
			_Animation.CrossFade("wallLeft", 0.01f);
		}
		// Do_Audio is a one-shot request code: 1 jump, 4 air jump, 2 landing, 3 hit. Playing a
		// sound flips the code negative, so each request plays once, and setting the positive code
		// again replays it.
		if (Do_Audio == 1) {
			Do_Audio = -1;
			Audio_Jump.pitch = UnityEngine.Random.Range(0.9f, 1f);
			Audio_Jump.Play();
		}
		if (Do_Audio == 4) {
			Do_Audio = -4;
			Audio_Jump.pitch = 1.23f;
			Audio_Jump.Play();
		}
		if (Do_Audio == 2) {
			Do_Audio = -2;
			Audio_JumpFloorImpact.Play();
		}
		if (Do_Audio == 3) {
			Do_Audio = -3;
			Audio_Hit.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
			Audio_Hit.Play();
			Audio_HitB.pitch = UnityEngine.Random.Range(1f, 1.2f);
			Audio_HitB.PlayDelayed(0.2f);
		}
		// Footsteps run faster with speed: MoveSpeed 22 on full stick steps every 0.2 s. Bob and
		// GlitchPixel make no footstep sound.
		if (Input_MoveDir != 0f && AnimState == 1) {
			AudioWalkTimer -= Time.deltaTime * _PlayerStats.MoveSpeed / 22f * Mathf.Clamp(Mathf.Abs(Input_MoveDir), 0.3f, 1f);
			if (AudioWalkTimer <= 0f && _CharacterName != "Bob" && _CharacterName != "GlitchPixel") {
				AudioWalkTimer = 0.2f;
				Audio_Walk.pitch = UnityEngine.Random.Range(0.7f, 0.9f);
				Audio_Walk.Play();
			}
		}
		// Body colour priority: hit flash with shaking, then invincibility blink, slow tint,
		// three-stomp blink, and finally a warning blink at 1 health that shows about 30% of the
		// time. The shake offset is re-rolled every 0.05 s and scaled by Hit.
		if (Hit > 0f) {
			_Animation_Renderer.material.color = Color.Lerp(_Color, Color.white - _Color, Mathf.PingPong(Time.time * 8f, 1f) * 0.7f);
			Hit_shakingTimer -= Time.deltaTime;
			if (Hit_shakingTimer <= 0f) {
				Hit_shakingTimer = 0.05f;
				Hit_shakingVec = new Vector3(UnityEngine.Random.Range(-0.4f, 0.4f), UnityEngine.Random.Range(-0.4f, 0.4f), 0f);
			}
			_Animation_Pivot.localPosition = Vector3.Lerp(_Animation_Pivot.localPosition, Hit_shakingVec * Hit, Time.deltaTime * 33f);
			LandingSqueezeTime = 0f;
		} else if (Invincible > 0f) {
			_Animation_Renderer.material.color = Color.Lerp(_Color, Color.white, Mathf.PingPong(Time.time * 8f, 1f) * 0.9f);
		} else if (DoSlow > 0f) {
			_Animation_Renderer.material.color = Color.Lerp(_Color, Color.white, 0.5f);
		} else if (DiveBounces >= 3) {
			_Animation_Renderer.material.color = Color.Lerp(_Color, Color.white * 0.3f, Mathf.PingPong(Time.time * 8f, 1f));
		} else if (_PlayerStats.Health == 1) {
			if (Mathf.PingPong(Time.time * 1.5f, 1f) > 0.7f) {
				_Animation_Renderer.material.color = Color.Lerp(_Color, Color.white - _Color, Mathf.PingPong(Time.time * 8f, 1f) * 0.7f);
			} else {
				_Animation_Renderer.material.color = _Color;
			}
		} else {
			_Animation_Renderer.material.color = _Color;
		}
		_Animation_Renderer.materials[1].color = Color.Lerp(_Color, Color.white, 0.7f);
		_Animation_Renderer.materials[2].SetColor("_ASEOutlineColor", _Color * 0.35f);
		// Dashing turns on dash particles and plays one dash sound. DoAudio_Dash re-arms it once
		// the dash ends.
		if (DashVal > 0f) {
			DashParticles_EmissionModule.rateOverDistanceMultiplier = 5f;
			if (DoAudio_Dash) {
				DoAudio_Dash = false;
				Audio_Dash.pitch = UnityEngine.Random.Range(1.2f, 1.4f);
				Audio_Dash.Play();
			}
		} else {
			DashParticles_EmissionModule.rateOverDistanceMultiplier = 0f;
			DoAudio_Dash = true;
		}
		// BombShake reuses the hit-shake offset, scaled by the remaining shake time, and cancels
		// the landing squeeze.
		if (BombShake > 0f) {
			BombShake -= Time.deltaTime;
			Hit_shakingTimer -= Time.deltaTime;
			if (Hit_shakingTimer <= 0f) {
				Hit_shakingTimer = 0.05f;
				Hit_shakingVec = new Vector3(UnityEngine.Random.Range(-0.4f, 0.4f), UnityEngine.Random.Range(-0.4f, 0.4f), 0f);
			}
			_Animation_Pivot.localPosition = Vector3.Lerp(_Animation_Pivot.localPosition, Hit_shakingVec * BombShake, Time.deltaTime * 53f);
			LandingSqueezeTime = 0f;
		}
		// During the portal arrival animation, the player is held at WentThroughPortalAnim_Pos
		// with no input or speed. The timer falls 1.5 per second, so a value of 1 lasts about 0.67
		// s, while the pivot scales up from 0. The owner then sends a squeeze to all clients.
		if (WentThroughPortalAnim) {
			WentThroughPortalAnim_Timer -= Time.deltaTime * 1.5f;
			if (WentThroughPortalAnim_Timer <= 0f) {
				WentThroughPortalAnim = false;
				if (_PhotonView.isMine) {
					_PhotonView.RPC("DoSqueeze", PhotonTargets.All, 1.5f);
				}
			}
			Input_MoveDir = 0f;
			MyInputManager.Input_JumpDown[LocalPlayer] = false;
			_Transform.position = WentThroughPortalAnim_Pos;
			jumpspeed = 0f;
			fallspeed = 0f;
			moveDirection.x = 0f;
		}
		// The landing squeeze flattens the model to half height. The owner ends it early when
		// leaving the ground. Otherwise, scale and offset ease back to normal at rate 16.
		if (LandingSqueezeTime > 0f && Hit == 0f) {
			if (_PhotonView.isMine) {
				LandingSqueezeTime -= Time.deltaTime;
				if (LandingSqueezeTime <= 0f || !isGrounded) {
					LandingSqueezeTime = 0f;
				}
			}
			_Animation_Pivot.localScale = Vector3.Lerp(_Animation_Pivot.localScale, new Vector3(1f, 0.5f, 1f), Time.deltaTime * 33f);
			_Animation_Pivot.localPosition = Vector3.Lerp(_Animation_Pivot.localPosition, new Vector3(0f, -0.25f, 0f), Time.deltaTime * 33f);
		} else if (WentThroughPortalAnim) {
			_Animation_Pivot.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, 1f - WentThroughPortalAnim_Timer);
		} else {
			_Animation_Pivot.localScale = Vector3.Lerp(_Animation_Pivot.localScale, Vector3.one, Time.deltaTime * 16f);
			_Animation_Pivot.localPosition = Vector3.Lerp(_Animation_Pivot.localPosition, Vector3.zero, Time.deltaTime * 16f);
		}
		// In lava, Hit is held at 0.6 to keep the flashing, and the sound and particles play once
		// per sinking. The particles take the lava colour of the level section found by rounding z
		// to 100.
		if (IsInLava) {
			Hit = 0.6f;
			if (PlayLavaSound) {
				PlayLavaSound = false;
				Audio_Lava.Play();
			}
			if (DoLavaParticles) {
				DoLavaParticles = false;
				GameObject lavaParticles = UnityEngine.Object.Instantiate(Resources.Load("PlayerInLavaParticles"), _Transform.position - Vector3.up * 2f - Vector3.forward * 20f, Quaternion.Euler(-90f, 0f, 0f)) as GameObject;
				lavaParticles.GetComponent<ParticleSystem>().startColor = ((LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(_Transform.position.z / 100f) * 100]).Lava_Blocks_Color;
				UnityEngine.Object.Destroy(lavaParticles, 5f);
			}
		} else {
			// Out of lava, both flags re-arm. The shader _Position and outline depth use different
			// values for the owner and for remote copies.
			DoLavaParticles = true;
			PlayLavaSound = true;
			if (_PhotonView.isMine) {
				_Animation_Renderer.material.SetVector("_Position", new Vector4(0f, 0f, -19f, 0f));
				_Animation_Renderer.materials[1].SetVector("_Position", new Vector4(0f, 0f, -19f, 0f));
				_Animation_Renderer.materials[2].SetFloat("_ASEOutlineZ", -18f);
			} else {
				_Animation_Renderer.material.SetVector("_Position", new Vector4(0f, 0f, -1.63f, 0f));
				_Animation_Renderer.materials[1].SetVector("_Position", new Vector4(0f, 0f, -1.63f, 0f));
				_Animation_Renderer.materials[2].SetFloat("_ASEOutlineZ", -1f);
			}
		}
		// On the "Glitch 2" skin, the timer resets to a random 0 to 0.5 once it reaches -1, and
		// the glitch sign flips at random. GlitchAmount is 1.7 * clamp01(timer), so each pulse
		// fades out and then stays off for one second.
		if (_Animation_Renderer.material.name == "Glitch 2") {
			Skin_GlitchTimer -= Time.deltaTime;
			if (Skin_GlitchTimer <= -1f) {
				Skin_GlitchTimer = UnityEngine.Random.Range(0f, 0.5f);
				Skin_GlitchVal = 1f;
				if (UnityEngine.Random.value <= 0.5f) {
					Skin_GlitchVal = -1f;
				}
			}
			_Animation_Renderer.material.SetFloat("_GlitchAmount", Mathf.Clamp01(Skin_GlitchTimer) * 1.7f * Skin_GlitchVal);
		}
		// Invincibility counts down only here, after every check this frame has read it.
		if (Invincible > 0f) {
			Invincible -= Time.deltaTime;
			if (Invincible <= 0f) {
				Invincible = 0f;
			}
		}

		if (IsTyping) {
			if (!_PlayerItems.ShowIsTyping.activeSelf) {
				_PlayerItems.ShowIsTyping.SetActive(true);
			}
		} else if (_PlayerItems.ShowIsTyping.activeSelf) {
			_PlayerItems.ShowIsTyping.SetActive(false);
		}

		// On remote copies, IsSendingData grows each frame. Once it exceeds 1 s, the copy is moved
		// off-map.
		if (!_PhotonView.isMine) {
			IsSendingData += Time.deltaTime;
			if (IsSendingData > 1f) {
				_Transform.position = new Vector3(-10000f, -10000f, -10000f);
			}
		}
	}
}
