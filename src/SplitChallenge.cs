/*
 * Runs only while more than one player is present. The master client starts a challenge once its
 * own player is within 5 z units of this object and the slice still has waves or living enemies.
 * It picks at random one of the players holding the most items whose Icon is not "Malbyte" and
 * sends that player's view ID in a buffered RPC. While the room is uncleared, the client owning
 * that player drags it from the portal to a circle above this object, and every client shows
 * particles on it. When all waves are spawned and no enemies remain, the master teleports the
 * player below the portal and buffers the end.
 */
using UnityEngine;
using System.Collections;

public class SplitChallenge : MonoBehaviour {
	
	PhotonView _PhotonView;
	Transform _Transform;
	
	LevelSettings _LevelSettings;
	
	bool ChallengeStarted, ChallengeEnded;
	
	public int PlayerID = -1;
	
	/// <summary>
	/// Rises 0.3 per second and Lerp clamps t to 0..1. The player stays at the portal for 2 seconds
	/// (t below 0) and reaches the circle after 2 + 3.33 = 5.33 seconds.
	/// </summary>
	float SplitTimer = -0.6f;
	
	
	public ParticleSystem Particles;
	Transform Particles_Transform;
	
	

	void Start () {
		_Transform = transform;
		_PhotonView = GetComponent<PhotonView>();
		
		Particles_Transform = Particles.transform;
		
		// Looks up the slice settings by z rounded to a multiple of 100. Start must run before
		// LateUpdate uses them.
		_LevelSettings = (LevelSettings) LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(_Transform.position.z/100f) * 100];
	}
	
	void LateUpdate () {

		// With one player or none, nothing starts and the particles are stopped.
		if(MainNetwork.PlayersComponents.Length > 1) {
			
			if(!ChallengeStarted && PhotonNetwork.isMasterClient) {
				if(Mathf.Abs(MainNetwork.MyPlayer.position.z - _Transform.position.z) < 5f) {
					if(_LevelSettings.EnemyWave < _LevelSettings.EnemyList.Count || _LevelSettings.EnemyCount > 0) {
						
						// The first pass finds the top item count and the second collects every
						// player with that count. Players with no ItemList property count 0, so if
						// nobody has items, all players tie.
						int MaxItems = 0;
						foreach(MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents) {
							int ItemCount = 0;
							if(PhotonNetwork.room.CustomProperties.ContainsKey(p._PhotonView.viewID.ToString() + "ItemList")) {
								foreach(short ItemID in (short[]) PhotonNetwork.room.CustomProperties[p._PhotonView.viewID.ToString() + "ItemList"]) {
									if((string)ItemList.Items[ItemID]["Icon"] != "Malbyte") {
										ItemCount++;
									}
								}
							}
							if(MaxItems < ItemCount) {
								MaxItems = ItemCount;
							}
						}
						
						
						
						var sortedCharList = new System.Collections.Generic.List<MyFunctions.PlayerComponents>();
						foreach(MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents) {
							
							int ItemCount = 0;
							if(PhotonNetwork.room.CustomProperties.ContainsKey(p._PhotonView.viewID.ToString() + "ItemList")) {
								foreach(short ItemID in (short[]) PhotonNetwork.room.CustomProperties[p._PhotonView.viewID.ToString() + "ItemList"]) {
									if((string)ItemList.Items[ItemID]["Icon"] != "Malbyte") {
										ItemCount++;
									}
								}
							}
							
							if(ItemCount == MaxItems) {
								sortedCharList.Add(p);
							}
						}
						
						// AllBuffered lets late joiners also receive the start flag and the chosen
						// player ID.
						_PhotonView.RPC("SetChallengeStarted", PhotonTargets.AllBuffered, sortedCharList[Random.Range(0, sortedCharList.Count)]._PhotonView.viewID);
					}
				}
			}
			
			if(!ChallengeEnded && ChallengeStarted && PhotonNetwork.isMasterClient && _LevelSettings.EnemyWave >= _LevelSettings.EnemyList.Count && _LevelSettings.EnemyCount <= 0) {
				foreach(MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents) {
					if(p._PhotonView.viewID == PlayerID) {
						RaycastHit hit;
						// Casts down up to 20 units from the portal onto "Default" ground and
						// lands the player 1 unit above the hit. With no ground found, it uses the
						// portal position itself.
						if(Physics.Raycast(_LevelSettings.Portal.position, Vector3.down, out hit, 20f, LayerMask.GetMask("Default"))) {
							p._PhotonView.RPC("DoTeleportTo", PhotonTargets.All, hit.point + Vector3.up);
						}
						else {
							p._PhotonView.RPC("DoTeleportTo", PhotonTargets.All, _LevelSettings.Portal.position);
						}
						
						
						// Buffered so late joiners do not restart the pull. Break stops after the
						// first player whose view ID matches.
						_PhotonView.RPC("SetChallengeEnded", PhotonTargets.AllBuffered);
						break;
					}
				}
			}
			
			
			if(ChallengeStarted && !ChallengeEnded) {
				if(_LevelSettings.EnemyWave < _LevelSettings.EnemyList.Count || _LevelSettings.EnemyCount > 0) {
					
					SplitTimer += (0.3f) * Time.deltaTime;
					
					foreach(MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents) {
						if(p._PhotonView.viewID == PlayerID) {
							
							// Only the client that owns the chosen player moves it and checks its
							// health.
							if(p._PhotonView.isMine) {
								if((int) PhotonNetwork.room.CustomProperties[p._PhotonView.viewID.ToString() + "Health"] > 0) {
									// The circle's centre is 4 units above this object, with a
									// radius of 1.7. The point turns once in the x/y plane every
									// 1/0.6 ≈ 1.67 seconds.
									p._Transform.position = Vector3.Lerp(_LevelSettings.Portal.position, _Transform.position + (Vector3.up * 4f) + Quaternion.Euler(0f, 0f, 360f * Mathf.Repeat(Time.time * 0.6f, 1f)) * Vector3.right * 1.7f, SplitTimer);
									
									
									///Prevent Cheesing
									bool PlayerhHasDied = true;
									foreach(MyFunctions.PlayerComponents p2 in MainNetwork.PlayersComponents) {
										if(!p2._PhotonView.owner.IsInactive) {
											if((int) PhotonNetwork.room.CustomProperties[p2._PhotonView.viewID.ToString() + "Health"] > 0 && p2._PhotonView != p._PhotonView) {
												PlayerhHasDied = false;
											}
										}
									}
									
									if(PlayerhHasDied) {
										if((int) PhotonNetwork.room.CustomProperties[p._PhotonView.viewID.ToString() + "Health"] > 0) {
											ExitGames.Client.Photon.Hashtable tempHash = new ExitGames.Client.Photon.Hashtable();
											tempHash.Add(p._PhotonView.viewID.ToString() + "Health", 0);
											PhotonNetwork.room.SetCustomProperties(tempHash);
										}
									}
								}
							}
							
							// Runs on every client, so the particles follow the chosen player for
							// everyone.
							if(!Particles.isPlaying) {
								Particles.Play();
							}
							Particles_Transform.position = p._Transform.position;
							break;
						}
					}
					
					
				}
			}
			else {
				if(Particles.isPlaying) {
					Particles.Stop();
				}
			}
		}
		else {
			if(Particles.isPlaying) {
				Particles.Stop();
			}
		}
	}
	
	
	[PunRPC]
	void SetChallengeStarted(int _PlayerID) {
		ChallengeStarted = true;
		PlayerID = _PlayerID;
		
		print("SetChallengeStarted");
	}
	
	[PunRPC]
	void SetChallengeEnded() {
		ChallengeEnded = true;
	}
}
