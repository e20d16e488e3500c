/*
 * Runs the player's item and ability effects as Photon RPCs. Most active items set their cooldown
 * fields first and return early while SetInitialItemCD is set, so that call only configures the
 * cooldown and clears the flag. Otherwise the owning client (isMine) aims or rolls a random seed
 * and broadcasts a second RPC to all clients, so every copy of this player plays the same visuals.
 * Damage, chest opening and network destruction are done only on the owner or on the master
 * client. Seeded effects call Random.InitState with the shared seed and afterwards reseed from
 * real time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Player: MonoBehaviour {

	[PunRPC]
	private void DoLaserCannon(){
		ActiveItemCooldownType = "Rooms";
		ActiveItemCooldownMax = 4;

		// With the flag set, only the 4-room cooldown is recorded and nothing fires.
		if(SetInitialItemCD){
			SetInitialItemCD = false;
			return;
		}

		if(_PhotonView.isMine){
			// The direction sent is the owner's negated cannon x scale, so every client fires
			// toward the owner's facing rather than its own copy's.
			_PhotonView.RPC("DoLaserCannonFire", PhotonTargets.All, -_PlayerItems.LaserCannon_Transform.localScale.x);
		}
	}

	[PunRPC]
	private IEnumerator DoLaserCannonFire(float _Dir){
		LaserCannonIsRunning = true;
		// Collapses the value to a sign: any positive value becomes 1, and zero or a negative
		// value becomes -1. For example, a cannon x scale of -0.5 is sent as 0.5 and fires with
		// _Dir = 1.
		if(_Dir > 0)
			_Dir = 1;
		else _Dir = -1;

		_PlayerItems.Laser_Audio.Play();
		_PlayerItems.Laser_Particles.transform.localPosition = new Vector3(0, _PlayerItems.LaserCannon_Transform.localPosition.y, _PlayerItems.Laser_Particles.transform.localPosition.z);
		_PlayerItems.Laser_Particles.transform.localEulerAngles = new Vector3(0, 90 * _Dir, 0);
		_PlayerItems.Laser_Particles.Play();

		float AttackTimer = 0;
		HashSet<Transform> EnemiesAround = new HashSet<Transform>();
		float Timer = 3;
		while(Timer>0){
			// Every frame, the z scale is used as the unsigned cannon size and the x scale is set
			// to -_Dir times it, which keeps the cannon pointing at the firing side.
			_PlayerItems.LaserCannon_Transform.localScale = new Vector3(_PlayerItems.LaserCannon_Transform.localScale.z * -_Dir, _PlayerItems.LaserCannon_Transform.localScale.z, _PlayerItems.LaserCannon_Transform.localScale.z);
			// The beam is 100 units long and its thickness ping-pongs between 0.6 and 1.4.
			_PlayerItems.Laser_Transform.localScale = new Vector3(100, .6f + Mathf.PingPong(Time.time*12, 1)*.8f, 1);
			// The centre sits about 50 units out on the firing side, half the beam's length, so
			// the beam extends outward from the cannon.
			_PlayerItems.Laser_Transform.localPosition = new Vector3((50 + .6f + Mathf.PingPong(Time.time*12, 1)*.8f) * _Dir, _PlayerItems.LaserCannon_Transform.localPosition.y, 0);
			_PlayerItems.Laser_Transform.GetComponent<Renderer>().material.color = Color.Lerp(_Color, Color.white, Mathf.PingPong(Time.time*12, 1));
			_PlayerItems.Laser_Particles.startColor = Color.Lerp(_Color, Color.white, Mathf.PingPong(Time.time*22, 1));

			// AttackTimer starts at 0, so the first hit check runs on the first frame. After that
			// it runs every 0.1 s, about 30 times over 3 s, at 8 damage per tick.
			AttackTimer -= Time.deltaTime;
			if(AttackTimer <= 0){
				AttackTimer = .1f;
				// The box uses the renderer's world-space bounds extents with no rotation, so it
				// covers the beam's axis-aligned bounds.
				Collider[] cols = Physics.OverlapBox(_PlayerItems.Laser_Transform.position, _PlayerItems.Laser_Transform.GetComponent<Renderer>().bounds.extents, Quaternion.identity, LayerMask.GetMask(new string[] { "EnemyHitBox" }));
				// The set is cleared on each tick, so it only stops one enemy with several
				// hitboxes from being hit more than once in the same tick.
				EnemiesAround.Clear();
				foreach(Collider col in cols){
					if(!EnemiesAround.Contains(col.transform.GetComponent<HitBox>().Enemy)){
						EnemiesAround.Add(col.transform.GetComponent<HitBox>().Enemy);
						EnemyVars _EnemyVars = col.transform.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
						// Only the owner applies damage, tagged with its view ID. Every client
						// plays the hit effect.
						if(_PhotonView.isMine){
							_EnemyVars.DealDamage(8, _PhotonView.viewID);
						}
						_EnemyVars.DoHitEffect();
					}
				}
			}
			yield return new WaitForEndOfFrame();
			// The timer is lowered after the yield, so the loop runs one frame more than it would
			// with a pre-check.
			Timer -= Time.deltaTime;
		}
		_PlayerItems.Laser_Particles.Stop();
		_PlayerItems.Laser_Transform.localScale = Vector3.zero;
		LaserCannonIsRunning = false;
	}




	[PunRPC]
	private void DoHeadPlant(int EnemyID){
		if(PhotonView.Find(EnemyID) != null){
			_PlayerItems.HeadPlant_ToAttack = PhotonView.Find(EnemyID).GetComponent<EnemyVars>().HitBox_List[0].transform;
			_PlayerItems.HeadPlant_DoAttackAnim = 1;

			// If the player is to the right of the target, the plant parent gets a negative x
			// scale so it faces left.
			if(_Animation_Transform.position.x > _PlayerItems.HeadPlant_ToAttack.position.x)
				_PlayerItems.HeadPlantParent_Transform.localScale = new Vector3(-.5f, .5f, .5f);
			else _PlayerItems.HeadPlantParent_Transform.localScale = new Vector3(.5f, .5f, .5f);
		}
	}


	[PunRPC]
	private void DoLavaEruption(){
		ActiveItemCooldownType = "Rooms";
		// Two rooms of cooldown. The owner then draws a seed from 0 to 99998, since the int Range
		// upper bound is exclusive.
		ActiveItemCooldownMax = 2;

		if(SetInitialItemCD){
			SetInitialItemCD = false;
			return;
		}

		if(_PhotonView.isMine){
			_PhotonView.RPC("DoLavaEruptionB", PhotonTargets.All, UnityEngine.Random.Range(0, 99999));
		}
	}

	[PunRPC]
	private IEnumerator DoLavaEruptionB(int rnd){
		List<Vector3> LavaPoints = new List<Vector3>();

		// With no level settings, LavaPoints stays empty and the coroutine only waits one frame.
		if(Current_LevelSettings != null){
			foreach(Transform _Parent in Current_LevelSettings.transform){
				GameObject _GameObject = null;

				// Inside a parent whose name contains Kitbash, the first child named Lava_Blocks
				// is used. A top-level LavaSea_Blocks or Lava_Blocks object replaces that choice.
				if(_Parent.gameObject.name.Contains("Kitbash")){
					foreach(Transform ChildObject in _Parent){
						if(ChildObject.gameObject.name == "Lava_Blocks"){
							_GameObject = ChildObject.gameObject;
							break;
						}
					}
				}

				if(_Parent.gameObject.name == "LavaSea_Blocks" || _Parent.gameObject.name == "Lava_Blocks"){
					_GameObject = _Parent.gameObject;
				}

				if(_GameObject != null){
					Mesh _Mesh = _GameObject.GetComponent<MeshFilter>().mesh;
					Vector3 VertPos = Vector3.zero;
					// A new set is built per mesh and compares local x and y with z zeroed, so
					// vertices stacked at the same x,y yield one candidate.
					HashSet<Vector3> VertPosList = new HashSet<Vector3>();
					foreach(Vector3 vert in _Mesh.vertices){
						VertPos.x = vert.x;
						VertPos.y = vert.y;
						VertPos.z = 0;
						if(!VertPosList.Contains(VertPos)){
							VertPosList.Add(VertPos);

							// A 3-unit forward ray is cast from 0.6 above the vertex and 5 units
							// toward -z. A vertex is kept only if nothing on Default or Lava is in
							// front of it.
							if(!Physics.Raycast(_GameObject.transform.TransformPoint(vert) + new Vector3(0,.6f,-5), Vector3.forward, 3, LayerMask.GetMask(new string[] { "Default", "Lava" }))){
								// The spawn point is one unit above the vertex, moved onto the
								// level's z plane.
								Vector3 NewPos = _GameObject.transform.TransformPoint(vert) + Vector3.up;
								NewPos.z = Current_LevelSettings.Zpos;
								LavaPoints.Add(NewPos);
							}
						}
					}
				}
			}
		}

		if(LavaPoints.Count > 0){
			int rndnumb = 0;
			float TimerErupt = 0;
			// Runs for 4 seconds with a burst every 0.1 s, so about 40 bursts of 10 missiles each.
			float Timer = 4;
			while(Timer > 0){
				Timer -= Time.deltaTime;

				TimerErupt -= Time.deltaTime;
				if(TimerErupt <= 0){
					TimerErupt = .1f;

					// Each burst is seeded with the shared seed plus its index. Clients with the
					// same LavaPoints order therefore pick the same spawn points, directions and
					// speeds.
					UnityEngine.Random.InitState(rnd + rndnumb);
					rndnumb++;

					for(int a= 10; a > 0; a--){
						GameObject _Missile = (GameObject) Instantiate(Resources.Load("Missile"), LavaPoints[UnityEngine.Random.Range(0, LavaPoints.Count)], Quaternion.identity);
						Missile _MissileScript = _Missile.GetComponent<Missile>();
						_MissileScript.isMine = _PhotonView.isMine;
						_MissileScript._Color = Current_LevelSettings.Lava_Blocks_Color;
						// Missiles head upward with a random sideways x between -1 and 1.
						_MissileScript.TargetDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), 1, 0);
						_MissileScript.DefaultSize = Vector3.one * 2f;
						_MissileScript.ShotSpeed = UnityEngine.Random.Range(1f, 3f);
						_MissileScript.Damage = 10;
						_MissileScript._HSV_Value = 1;
						_MissileScript.Gravity = 10;
						_MissileScript.GravitySpeed = -30;
						_MissileScript.Range = 200;
						_MissileScript.DoPlayShootSound = false;
					}

					// Reseeds from real time so later Random calls do not follow the shared
					// sequence.
					UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10));
				}

				yield return new WaitForEndOfFrame();
			}
		}
		yield return new WaitForEndOfFrame();
	}




	[PunRPC]
	private void DoHookRope(){
		// Cooldown is time-based, with a maximum of 1. The current cooldown is set to 0.25 below.
		ActiveItemCooldownType = "Time";
		ActiveItemCooldownMax = 1;

		if(SetInitialItemCD){
			SetInitialItemCD = false;
			return;
		}

		ActiveItemCooldownTimer = .25f;
		Audio_ActiveItem.pitch = 1.4f;

		if(_PhotonView.isMine){
			Vector3 Rope_Pos = Vector3.zero;
			// Rays are tried in order: straight up, then ±0.2, ±0.5 and ±1 sideways. The first hit
			// wins, and within each pair the right-hand ray is tried first because of the
			// short-circuit.
			if(Physics.Raycast(_Transform.position, Vector3.up, out hit, 1000, LayerMask.GetMask(new string[] { "Default" }))){
				Rope_Pos = hit.point;
			}else if(Physics.Raycast(_Transform.position, new Vector3(.2f,1,0), out hit, 1000, LayerMask.GetMask(new string[] { "Default" })) ||
				Physics.Raycast(_Transform.position, new Vector3(-.2f,1,0), out hit, 1000, LayerMask.GetMask(new string[] { "Default" }))){
				Rope_Pos = hit.point;
			}else if(Physics.Raycast(_Transform.position, new Vector3(.5f,1,0), out hit, 1000, LayerMask.GetMask(new string[] { "Default" })) ||
				Physics.Raycast(_Transform.position, new Vector3(-.5f,1,0), out hit, 1000, LayerMask.GetMask(new string[] { "Default" }))){
				Rope_Pos = hit.point;
			}else if(Physics.Raycast(_Transform.position, new Vector3(1,1,0), out hit, 1000, LayerMask.GetMask(new string[] { "Default" })) ||
				Physics.Raycast(_Transform.position, new Vector3(-1,1,0), out hit, 1000, LayerMask.GetMask(new string[] { "Default" }))){
				Rope_Pos = hit.point;
			}

			// A zero position means no ray hit, so no rope starts and diving stays unchanged.
			if(Rope_Pos != Vector3.zero){
				DoDiveDelay = .5f;
				DoDive = false;
				_PhotonView.RPC("DoHookRopeStart", PhotonTargets.All, Rope_Pos);
			}
		}
	}

	[PunRPC]
	private void DoHookRopeStart(Vector3 _Rope_Pos){
		// Each client stores the anchor and resets the rope's animation and length. DoHookRopeEnd
		// sets Rope_Pos back to zero.
		Rope_Pos = _Rope_Pos;
		Rope_Anim = 0;
		Rope_Dist = 0;
	}

	[PunRPC]
	private void DoHookRopeEnd(){
		Rope_Pos = Vector3.zero;
		Rope_Anim = 0;
		Rope_Dist = 0;

		_PlayerItems.HookRope_GameObject.SetActive(false);
	}




	[PunRPC]
	private IEnumerator DoSafetyBubble(){
		_PlayerItems.SafetyBubble_GameObject.SetActive(true);
		float Timer = 5;

		while(Timer>0){
			Timer -= Time.deltaTime;
			// In the last second the bubble blinks at rate 11, and between 2 and 1 seconds left at
			// rate 6. The lerp factor runs from -0.2 to 1.0 and Color.Lerp clamps it, so the
			// bubble spends part of each cycle fully transparent.
			if(Timer <= 1)
				_PlayerItems.SafetyBubble_Renderer.material.color = Color.Lerp(new Color(1,1,1,0), Color.white, -.2f + Mathf.PingPong(Time.time*11, 1)*1.2f);
			else if(Timer <= 2)
				_PlayerItems.SafetyBubble_Renderer.material.color = Color.Lerp(new Color(1,1,1,0), Color.white, -.2f + Mathf.PingPong(Time.time*6, 1)*1.2f);
			else _PlayerItems.SafetyBubble_Renderer.material.color = Color.Lerp(new Color(1,1,1,0), Color.white, .8f + Mathf.PingPong(Time.time, 1)*.2f);
			// x and y wobble within 3 ± 0.35, and y is phase-shifted by 0.6 so the bubble squashes
			// rather than pulses evenly.
			_PlayerItems.SafetyBubble_GameObject.transform.localScale = new Vector3(3f + (-.5f + Mathf.SmoothStep(0,1, Mathf.PingPong(Time.time*3, 1))) * .7f, 3f + (-.5f + Mathf.SmoothStep(0,1, Mathf.PingPong((Time.time*3)+.6f, 1))) * .7f, 3);
			// Follows the player's sprite centre, 20 units toward -z.
			_PlayerItems.SafetyBubble_GameObject.transform.position = _Animation_Renderer.bounds.center - Vector3.forward*20;
			Invincible = 1;
			yield return new WaitForEndOfFrame();
		}
		Invincible = 0;
		_PlayerItems.SafetyBubble_GameObject.SetActive(false);
		yield return new WaitForEndOfFrame();
	}




	[PunRPC]
	private void DoMasterKey(){
		ActiveItemCooldownType = "Rooms";
		ActiveItemCooldownMax = 6;

		if(SetInitialItemCD){
			SetInitialItemCD = false;
			return;
		}

		if(_PhotonView.isMine){
			GameObject _Chest = null;
			foreach(GameObject _LevelObject in LevelMaster.LevelObjects){
				if(_LevelObject != null && _LevelObject.name.Contains("Chest")){
					// Only chests within 5 units in z and 6 units in 2D distance count. Because of
					// the <= comparison, a tie goes to the later chest in the list.
					if(Mathf.Abs(_LevelObject.transform.position.z - _Transform.position.z) < 5 && Vector2.Distance(_LevelObject.transform.position, _Transform.position) <= 6){
						if(_Chest == null){
							_Chest = _LevelObject;
						}else if(Vector2.Distance(_LevelObject.transform.position, _Transform.position) <= Vector2.Distance(_Chest.transform.position, _Transform.position)){
							_Chest = _LevelObject;
						}
					}
				}
			}

			// Only a chest with Cost above 0 is opened, via the master client with this player's
			// view ID. Otherwise the cooldown is refilled at once and an error sound plays.
			if(_Chest != null && _Chest.GetComponent<TreasureChest>().Cost > 0){
				_Chest.GetComponent<PhotonView>().RPC("DoOpen", PhotonTargets.MasterClient, _PhotonView.viewID, true);
			}else{
				ActiveItemCooldown = ActiveItemCooldownMax;
				Audio_ActiveItemError.PlayDelayed(.2f);
			}
		}
	}

	[PunRPC]
	private void DoSplashStomps(Vector3 _pos, int _rnd){
		UnityEngine.Random.InitState(_rnd);
		// Twelve missiles fan out at -120 + a*20 degrees around z from straight up, which for a =
		// 12 down to 1 gives 120° down to -100°, each jittered ±20°. All clients use the shared
		// seed, so they produce the same fan.
		for(int a= 12; a > 0; a--){
			GameObject _Missile = (GameObject) Instantiate(Resources.Load("Missile"), _pos, Quaternion.identity);
			Missile _MissileScript = _Missile.GetComponent<Missile>();
			_MissileScript.isMine = _PhotonView.isMine;
			_MissileScript._Color = _Color * 1.3f;
			_MissileScript.TargetDir = Quaternion.Euler(0, 0, -120 + a*20 + UnityEngine.Random.Range(-20f, 20f)) * Vector3.up;
			_MissileScript.DefaultSize = new Vector3(1.4f, 1.4f, 1);
			_MissileScript.ShotSpeed = 1.4f;
			_MissileScript.Damage = _PlayerStats.Damage;
			_MissileScript.Range = 35;
			_MissileScript.Gravity = UnityEngine.Random.Range(10f, 30f);
			_MissileScript.GravitySpeed = UnityEngine.Random.Range(-150f, -170f);
			// Only the last three missiles (a = 3, 2, 1) play a shoot sound.
			if(a > 3)
				_MissileScript.DoPlayShootSound = false;
			// The explosive flag is set only on the owner's missiles.
			if(_PhotonView.isMine && _PlayerStats.ExplosiveSplashes)
				_MissileScript.ExplosiveSplashes = true;
		}
		UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10));
	}

	[PunRPC]
	private void DoCacophony(Vector3 _pos, Vector3 _dir){
		GameObject _Cacophony = (GameObject) Instantiate(Resources.Load("Cacophony"), _pos, Quaternion.identity);
		Cacophony _CacophonyScript = _Cacophony.GetComponent<Cacophony>();
		_CacophonyScript.isMine = _PhotonView.isMine;
		_CacophonyScript.Dir = _dir;
		_CacophonyScript._Color = _Color;
	}








	[PunRPC]
	private void DoGlitchLaser(){
		ActiveItemCooldownType = "Rooms";
		ActiveItemCooldownMax = 2;

		if(SetInitialItemCD){
			SetInitialItemCD = false;
			return;
		}

		// Every client starts the 5-second laser at rotation 90 and plays its audio. Only the
		// owner aims it.
		_PlayerItems.GlitchBossLaser_Timer = 5;
		_PlayerItems.GlitchBossLaser_RotLerp = 90;
		_PlayerItems.GlitchBossLaser_Rot = 90;
		_PlayerItems.GlitchBossLaser_Audio.Play();

		if(_PhotonView.isMine){
			StartCoroutine(DoGlitchLaserB());
		}
	}

	[PunRPC]
	private IEnumerator DoGlitchLaserB(){
		if(_PhotonView.isMine){
			float NewPosTimer = 0;

			// This loop never lowers GlitchBossLaser_Timer; it runs while that value, set to 5 by
			// DoGlitchLaser, stays above zero.
			while(_PlayerItems.GlitchBossLaser_Timer > 0){
				NewPosTimer -= Time.deltaTime;

				// Every 0.25 s the owner looks for an enemy hitbox within 27 units.
				if(NewPosTimer <= 0){
					NewPosTimer = .25f;

					Transform _ENEMY = MyFunctions.MyFunctions.GetEnemyHitboxInRange(_Transform.position, 27, true, false);
					if(_ENEMY != null){
						// The angle is broadcast in degrees from atan2. For example, an enemy 10
						// units right and 10 units up gives 45.
						_PhotonView.RPC("DoGlitchLaser_Dir", PhotonTargets.All, Mathf.Atan2(_ENEMY.position.y - _PlayerItems.GlitchBossLaser_Transform.position.y, _ENEMY.position.x - _PlayerItems.GlitchBossLaser_Transform.position.x) * Mathf.Rad2Deg);
					}
				}

				yield return new WaitForEndOfFrame();
			}
		}
		yield return new WaitForEndOfFrame();
	}

	[PunRPC]
	private void DoGlitchLaser_Dir(float _Rot){
		_PlayerItems.GlitchBossLaser_Rot = _Rot;
	}






	[PunRPC]
	private void DoSafetyDuck(Vector3 _Pos){
		// The duck is spawned 22 units toward -z from the given position.
		GameObject _Duck = (GameObject) Instantiate(Resources.Load("SafetyDuck"), _Pos - Vector3.forward*22, Quaternion.identity);
		_Duck.GetComponent<SafetyDuck>()._Color = _Color;
	}










	[PunRPC]
	private void DoCrazyBombs(bool _Activate){
		CrazyBombs = _Activate;
	}





	
	[PunRPC]
	private void InitJump(Vector3 Dir){
		// jumpspeed restarts at 35 with fallspeed 0. Each call adds one to DoDoubleJump and resets
		// the dive state.
		DoJump = 1;
		DoJumpStop = 1;
		jumpspeed = 35;
		fallspeed = 0;
		moveDirection = Dir;
		JumpIncrease = 0;
		DoDoubleJump = DoDoubleJump + 1;
		DoDive_PressedDown = -1;
		DidDive = false;
	}






	[PunRPC]
	private void DoHealthShield(){
		GameObject _Effect = (GameObject) Instantiate(Resources.Load("HealthShieldEff"), _Animation_Transform.position - Vector3.forward*22, Quaternion.identity);
		_Effect.GetComponent<ParticleSystem>().startColor = Color.Lerp(_Color, Color.white, .3f);
		_Effect.GetComponent<ParticleSystem>().Play();
		// The effect is removed after 4 seconds.
		Destroy(_Effect, 4);
	}







	[PunRPC]
	private void DoDeath(){
		ActiveItemCooldownType = "Rooms";
		// Six rooms of cooldown. The coroutine starts on every client, but only the master client
		// acts.
		ActiveItemCooldownMax = 6;

		if(SetInitialItemCD){
			SetInitialItemCD = false;
			return;
		}

		StartCoroutine(DoDeathB());
	}

	[PunRPC]
	private IEnumerator DoDeathB(){
		if(PhotonNetwork.isMasterClient){
			float DeathTimer = 0;
			// Every 0.1 s, removes at most one non-boss enemy within 5 units in z of the local
			// player. It broadcasts the particles before network-destroying the enemy. Seven such
			// enemies take about 0.7 s.
			while(Current_LevelSettings.EnemyCount > 0){
				DeathTimer -= Time.deltaTime;
				if(DeathTimer <= 0){
					DeathTimer = .1f;
					foreach(GameObject _LevelObjects in LevelMaster.LevelObjects){
						if(_LevelObjects != null && _LevelObjects.GetComponent<EnemyVars>() && !_LevelObjects.GetComponent<EnemyVars>().IsBoss){
							if(Mathf.Abs(_LevelObjects.transform.position.z - MainNetwork.MyPlayer.position.z) < 5){
								_PhotonView.RPC("DoDeathParticles", PhotonTargets.All, _LevelObjects.transform.position);
								PhotonNetwork.Destroy(_LevelObjects);
								break;
							}
						}
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}
		yield return new WaitForEndOfFrame();
	}

	[PunRPC]
	private void DoDeathParticles(Vector3 _pos){
		GameObject _Effect = (GameObject) Instantiate(Resources.Load("DeathActiveItemParticles"), _pos - Vector3.forward*22, Quaternion.identity);
		// Particles are removed after 20 seconds.
		Destroy(_Effect, 20);
	}





	
	/// <summary>
	/// Not an RPC: the calling client picks the direction and broadcasts it, so all clients spawn
	/// the same shot.
	/// </summary>
	private void DoSomersaultShots(){
		Collider[] cols = Physics.OverlapSphere(_Transform.position, 12.5f, LayerMask.GetMask(new string[] { "EnemyHitBox" }));
		Vector3 Dir = Vector3.zero;
		if(cols.Length > 0){
			// Aims at a random enemy hitbox within 12.5 units, flattened to the xy plane. With
			// none in range, the shot goes upward with a random sideways tilt.
			Dir = cols[UnityEngine.Random.Range(0, cols.Length)].transform.position - _Transform.position;
			Dir.z = 0;
			Dir = Dir.normalized;
		}else{
			Dir = new Vector3(UnityEngine.Random.Range(-1f,1f), 1, 0).normalized;
		}
		_PhotonView.RPC("DoSomersaultShotsB", PhotonTargets.All, Dir);
	}

	[PunRPC]
	private void DoSomersaultShotsB(Vector3 _Dir){
		GameObject _Missile = (GameObject) Instantiate(Resources.Load("Missile"), _Animation_Pivot.position, Quaternion.identity);
		Missile _MissileScript = _Missile.GetComponent<Missile>();
		_MissileScript.PlayerID = _PhotonView.viewID;
		_MissileScript.isMine = _PhotonView.isMine;
		_MissileScript._Color = Color.Lerp(_Color, Color.white, .5f);
		_MissileScript.TargetDir = _Dir;
		_MissileScript.DefaultSize = new Vector3(2.5f, 2.5f, 1);
		_MissileScript.ShotSpeed = 1f;
		// Deals three times the player's damage and carries references back to this player and
		// level.
		_MissileScript.Damage = _PlayerStats.Damage * 3;
		_MissileScript._HSV_Value = _HSV_Value;
		_MissileScript.Gravity = 10;
		_MissileScript.GravitySpeed = -40;
		_MissileScript.Range = 40;
		_MissileScript._LevelSettings = Current_LevelSettings;
		_MissileScript._Player = _Transform;
		_MissileScript._PlayerScript = this;
		_MissileScript.SomersaultShots = true;
	}




	[PunRPC]
	private void DoElectricGun(Vector3 _Pos, float _Rot, int _rnd){
		GameObject _ElectricGun = (GameObject) Instantiate(Resources.Load("ElectricGun"), _Pos, Quaternion.identity);
		ElectricGun _ElectricGunScript = _ElectricGun.GetComponent<ElectricGun>();
		// The seed, rotation and position come from the RPC, while damage and brightness come from
		// this client's copy of the player.
		_ElectricGunScript._rnd = _rnd;
		_ElectricGunScript._Rot = _Rot;
		_ElectricGunScript._HSV_Value = _HSV_Value;
		_ElectricGunScript.isMine = _PhotonView.isMine;
		_ElectricGunScript.Dmg = _PlayerStats.Damage;
	}
}
