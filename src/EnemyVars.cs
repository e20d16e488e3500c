using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enemy's shared state. It reads its instantiation data ("EnemyID:n", "SpawnDelay:x", "HP:x",
/// "GoldenAmulet_Timer:x", "StrongerEnemy", "PloppingEnemy", "TwitchEnemy"), enters itself as the
/// "GameObject" of its wave entry in its room's LevelSettings and counts in the room's EnemyCount,
/// turns active after its spawn delay, and when damage takes its HP to 0 it leaves the count and is
/// destroyed, which lets the master spawn the room's next wave.
/// </summary>
public class EnemyVars : MonoBehaviour
{
	public float HP = 5f;
	public float LocalGuessedHP;
	public bool IsBoss;
	public bool IsActive;
	public bool BombsInstakill;
	public bool DisableDeathEffect;
	public float Freeze;
	public float DeathSoundPitch = 1f;
	public float GoldenAmulet_Timer;
	public float Zpos;
	public Renderer[] _Renderer;
	public Material _Renderer_SharedMaterial;
	public List<Transform> HitBox_List = new List<Transform>();

	public bool StrongerEnemy;
	public bool PloppingEnemy;
	public bool TwitchEnemy;

	PhotonView _PhotonView;
	LevelSettings _LevelSettings;
	Hashtable _WaveEntry;
	float SpawnDelay;
	float HitFlash;

	void Awake() {
		_PhotonView = GetComponent<PhotonView>();
		if(_Renderer == null || _Renderer.Length == 0) {
			_Renderer = GetComponentsInChildren<Renderer>();
		}
		if(_Renderer.Length > 0) {
			_Renderer_SharedMaterial = _Renderer[0].sharedMaterial;
		}
		foreach(HitBox hitBox in GetComponentsInChildren<HitBox>()) {
			HitBox_List.Add(hitBox.transform);
		}

		int enemyID = -1;
		if(_PhotonView != null && _PhotonView.instantiationData != null) {
			foreach(object data in _PhotonView.instantiationData) {
				string option = data as string;
				if(option == null) {
					continue;
				}
				string[] parts = option.Split(':');
				if(parts[0] == "EnemyID") { enemyID = int.Parse(parts[1]); }
				if(parts[0] == "SpawnDelay") { SpawnDelay = float.Parse(parts[1]); }
				if(parts[0] == "HP") { HP = float.Parse(parts[1]); }
				if(parts[0] == "GoldenAmulet_Timer") { GoldenAmulet_Timer = float.Parse(parts[1]); }
				if(option == "StrongerEnemy") { StrongerEnemy = true; }
				if(option == "PloppingEnemy") { PloppingEnemy = true; }
				if(option == "TwitchEnemy") { TwitchEnemy = true; }
			}
		}

		// Rooms stand at multiples of 100 in z.
		Zpos = Mathf.Round(transform.position.z / 100f) * 100f;
		_LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(Zpos)];
		if(_LevelSettings != null) {
			_LevelSettings.EnemyCount++;
			foreach(List<Hashtable> wave in _LevelSettings.EnemyList) {
				foreach(Hashtable entry in wave) {
					if((int)entry["EnemyID"] == enemyID) {
						entry["GameObject"] = gameObject;
						_WaveEntry = entry;
					}
				}
			}
		}
		LevelMaster.LevelObjects.Add(gameObject);
		// The HP label of an enemy that adds its EnemyVars at run time (Snake) gets it here.
		foreach(EnemyHP label in GetComponentsInChildren<EnemyHP>()) {
			label._EnemyVars = this;
		}
	}

	void Start() {
		// Snake sets HP and the renderer after adding this component.
		if(StrongerEnemy) {
			HP *= 1.5f;
		}
		LocalGuessedHP = HP;
		if(_Renderer.Length > 0 && _Renderer[0] != null) {
			_Renderer_SharedMaterial = _Renderer[0].sharedMaterial;
		}
	}

	void Update() {
		if(!IsActive) {
			SpawnDelay -= Time.deltaTime;
			if(SpawnDelay <= 0f) {
				IsActive = true;
			}
		}
		GoldenAmulet_Timer = Mathf.Max(GoldenAmulet_Timer - Time.deltaTime, 0f);
		LocalGuessedHP = HP;
		if(HitFlash > 0f) {
			HitFlash -= Time.deltaTime;
			foreach(Renderer r in _Renderer) {
				r.material.color = HitFlash > 0f ? Color.white : _Renderer_SharedMaterial.color;
			}
		}
	}

	/// <summary>_PlayerID: the view id of the player whose damage this is, -1 when none is known.</summary>
	public void DealDamage(float _Dmg, int _PlayerID = -1) {
		if(HP <= 0f) {
			return;
		}
		HP -= _Dmg;
		LocalGuessedHP = HP;
		if(HP <= 0f && _PhotonView.isMine) {
			MainNetwork.GameOverStats("EnemiesDefeated", 1);
			PhotonNetwork.Destroy(gameObject);
		}
	}

	/// <summary>A short white flash.</summary>
	public void DoHitEffect() {
		HitFlash = 0.1f;
	}

	void OnDestroy() {
		if(_LevelSettings != null) {
			_LevelSettings.EnemyCount--;
		}
		if(_WaveEntry != null) {
			_WaveEntry["GameObject"] = null;
		}
		LevelMaster.LevelObjects.Remove(gameObject);
		// The master looks again for the room's next wave or its rewards.
		MainNetwork.Do_SpawnLevelEnemys = true;
	}
}
