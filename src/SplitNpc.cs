/*
 * An NPC whose movement and talk only the master client runs. While its slice has enemies, any
 * player within 10 units shoves it away and makes it laugh. It is pulled back whenever it strays 5
 * or more units from its start, and it talks while the local player is within 5 z units. Once the
 * enemies are gone it flies to 500 units above its start. Position and AnimState go to other
 * clients through OnPhotonSerializeView. Every client uses them for the idle or laugh crossfade
 * and the wiggle after Talk.
 */
using UnityEngine;

public class SplitNpc : MonoBehaviour {
	
	PhotonView _PhotonView;
	Transform _Transform;
	
	public Renderer _Renderer;
	
	public Animation _Animation;
	Transform _Animation_Transform;
	
	Vector3 MoveDir = Vector3.zero;
	Vector3 StartPos = Vector3.zero;
	
	float Speed;
	int AnimState;
	float AnimTimer;
	float WiggleTimer;
	
	bool FirstTalk;
	float TalkTimer;

	LevelSettings _LevelSettings;
	
	void Start () {
		_PhotonView = GetComponent<PhotonView>();
		_Transform = transform;
		
		_Animation_Transform = _Animation.transform;
		_Animation["idle"].speed = 2f;
		_Animation["laugh"].speed = 3f;
		
		MyFunctions.MyFunctions.AddOutlines(_Renderer, _Renderer.material.color);
		
		_Animation_Transform.GetComponent<MoveInterpolate>().SmoothLerpSpeed = 2f;
		
		StartPos = _Transform.position;
		
		LevelMaster.LevelObjects.Add(gameObject);
		
		_LevelSettings = (LevelSettings) LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(_Transform.position.z/100f) * 100];
		
		// The first line is spoken after about one second in range.
		TalkTimer = 1f;
	}
	
	void Update () {
		
		if(PhotonNetwork.isMasterClient) {
			if(_LevelSettings.EnemyCount > 0) {
				foreach(MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents) {
					// Only the first player found within 10 units pushes, because of the break.
					if(Vector3.Distance(p._Transform.position, _Transform.position) < 10f) {
						
						MoveDir = _Transform.position - p._Transform.position;
						// Zeroing z keeps it in its slice plane. The push starts at 160 units per
						// second.
						MoveDir.z = 0;
						MoveDir = MoveDir.normalized * 160;
						
						Speed = 1f;
						
						AnimTimer = 1f;
						
						break;
					}
				}
				
				// AnimState is recomputed each frame and is 1 only while AnimTimer is above 0.
				AnimState = 0;
				
				
				// Speed falls from 1 to 0 in 0.5 seconds, so a push covers about 160 × 0.25 = 40
				// units. AnimTimer falls 0.3 per second, so the laugh lasts about 3.3 seconds.
				Speed = Mathf.Clamp01 (Speed - 2f * Time.deltaTime);
				AnimTimer = Mathf.Clamp01 (AnimTimer - 0.3f * Time.deltaTime);
				
				if(AnimTimer > 0) {
					AnimState = 1;
				}
				
				
				_Transform.position += MoveDir * Speed * Time.deltaTime;
				
				
				// Distance counts only x and y. Beyond 5 units the NPC is pulled back at 20 units
				// per second, on top of any push.
				if(Vector2.Distance(_Transform.position, StartPos) >= 5f) {
					_Transform.position += (StartPos - _Transform.position).normalized * (20f) * Time.deltaTime;
				}
				
				
				if(Mathf.Abs(_Transform.position.z - MainNetwork.MyPlayer.position.z) < 5f) {
					TalkTimer -= Time.deltaTime;
					
					// The opening line plays once. Later lines come every 5 to 30 seconds, but
					// only while the NPC is within 10 units of its start.
					if(!FirstTalk && TalkTimer <= 0f) {
						
						FirstTalk = true;
						
						TalkTimer = Random.Range(5f, 30f);
						
						_PhotonView.RPC("Talk", PhotonTargets.All, _Transform.position + (Vector3.up * 5f), "Your friend wont be able to help you here!! >:D");
					}
					
					if(TalkTimer <= 0f && Vector2.Distance(_Transform.position, StartPos) <= 10f) {
						System.Collections.Generic.List<string> TalkList = new System.Collections.Generic.List<string>();
						
						
						TalkList.Add("You're are all alone!");
						TalkList.Add("Always share some items!");
						TalkList.Add("Can yo do it!?");
						TalkList.Add("Clear the room and i'll release your friend!");
						
						
						TalkTimer = Random.Range(5f, 30f);
						
						_PhotonView.RPC("Talk", PhotonTargets.All, _Transform.position + (Vector3.up * 5f), TalkList[Random.Range(0, TalkList.Count)]);
					}
				}
			}
			else {
				// Flies at 50 units per second until within 5 units of the target.
				if(Vector2.Distance(_Transform.position,StartPos + Vector3.up * 500f) >= 5f) {
					_Transform.position += (StartPos + Vector3.up * 500f - _Transform.position).normalized * (50f) * Time.deltaTime;
				}	
			}
			
			
		}
		
		// On other clients AnimState comes from the stream, so the animation matches the master.
		if(AnimState == 0) {
			_Animation.CrossFade("idle", 0.3f);
		}
		
		
		if(AnimState == 1) {
			_Animation.CrossFade("laugh", 0.3f);
		}
		
		
		WiggleTimer = Mathf.Clamp01(WiggleTimer - Time.deltaTime);
		// The x and y scales swing ±0.2 × WiggleTimer around the z scale, half a cycle apart. The
		// swing fades out over the second after Talk sets WiggleTimer to 1.
		_Animation_Transform.localScale = new Vector3(_Animation_Transform.localScale.z +    (-1f + Mathf.PingPong(Time.time * 15f, 2f)) * 0.2f * WiggleTimer, _Animation_Transform.localScale.z + (-1f + Mathf.PingPong(Time.time * 15f + 1f, 2f)) * 0.2f * WiggleTimer, _Animation_Transform.localScale.z);
	}
	
	
	
	[PunRPC]
	void Talk(Vector3 Pos, string text) {
		GameObject ChatMsg = (GameObject) Instantiate(Resources.Load("ChatMsg"), Pos, Quaternion.identity);
		ChatMsg.GetComponent<TextMesh>().text = text;
		ChatMsg.GetComponent<TextMesh>().color = _Renderer.material.color;
		
		WiggleTimer = 1f;
	}
	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		
		// Skips serialization until Start has cached _Transform.
		if(_Transform != null) {
			if(stream.isWriting) {
				
				// The write order must match the read order below: position, then AnimState.
				stream.SendNext(_Transform.position);
				
				stream.SendNext(AnimState);
				
			}
			else {
				
				_Transform.position = (Vector3) stream.ReceiveNext();
				
				AnimState = (int) stream.ReceiveNext();
			}
		}
	}
}
