using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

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

	// The chance that a kill sets off a "sometimes" kill item (KillsHeal, ExtraHearts, ExtraBombs, Drone_101).
	const float KillItemChance = 0.2f;
	// Seconds the Furious stacks last after the last kill.
	const float FuriousTime = 3f;
	// How far DarkMissiles look for other enemies to home in on.
	const float DarkMissilesRange = 30f;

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
				if(parts[0] == "SpawnDelay") { SpawnDelay = float.Parse(parts[1], CultureInfo.InvariantCulture); }
				if(parts[0] == "HP") { HP = float.Parse(parts[1], CultureInfo.InvariantCulture); }
				if(parts[0] == "GoldenAmulet_Timer") { GoldenAmulet_Timer = float.Parse(parts[1], CultureInfo.InvariantCulture); }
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
		PhotonView _Killer = PhotonView.Find(_PlayerID);
		if(HP <= 0f && _Killer != null && _Killer.isMine) {
			KilledBy(_Killer.GetComponent<Player>());
		}
		if(HP <= 0f && _PhotonView.isMine) {
			MainNetwork.GameOverStats("EnemiesDefeated", 1);
			PhotonNetwork.Destroy(gameObject);
		}
	}

	/// <summary>
	/// What the killer's items do on a kill, on the killer's own copy: KillsHeal, ExtraHearts and
	/// ExtraBombs sometimes add a heart or a bomb, Drone_101 (or DroneUpgrade) sometimes drops a
	/// drone, ExplodeOnKill and DarkMissiles always go off, Furious stacks up for a while.
	/// </summary>
	void KilledBy(Player _Player) {
		PlayerStats _Stats = _Player._PlayerStats;
		PhotonView _View = _Player._PhotonView;
		string _ID = _View.viewID.ToString();
		Vector3 _Pos = HitBox_List.Count > 0 ? HitBox_List[0].position : transform.position;
		ExitGames.Client.Photon.Hashtable _Room = PhotonNetwork.room.CustomProperties;
		int _Health = (int)_Room[_ID + "Health"];
		int _Bombs = (int)_Room[_ID + "Bombs"];
		if(_Health > 0) {
			if(_Stats.KillsHeal && Random.value <= KillItemChance && _Health < (int)_Room[_ID + "HealthMax"]) {
				_Health++;
				_View.RPC("DoKillsHeal", PhotonTargets.All, _Pos);
			}
			if(_Stats.ExtraHearts && Random.value <= KillItemChance && _Health < (int)_Room[_ID + "HealthMax"]) {
				_Health++;
				_View.RPC("DoExtraHearts", PhotonTargets.All, _Pos);
			}
			if(_Stats.ExtraBombs && Random.value <= KillItemChance) {
				_Bombs++;
				_View.RPC("DoExtraBombs", PhotonTargets.All, _Pos);
			}
			if(_Health != (int)_Room[_ID + "Health"] || _Bombs != (int)_Room[_ID + "Bombs"]) {
				ExitGames.Client.Photon.Hashtable _Changes = new ExitGames.Client.Photon.Hashtable();
				_Changes.Add(_ID + "Health", _Health);
				_Changes.Add(_ID + "Bombs", _Bombs);
				PhotonNetwork.room.SetCustomProperties(_Changes);
			}
		}
		if((_Stats.Drone_101 || _Stats.DroneUpgrade) && Random.value <= KillItemChance) {
			_View.RPC("DoDrone_101", PhotonTargets.All, _Pos);
		}
		if(_Stats.ExplodeOnKill) {
			MainNetwork._PhotonView.RPC("ExplodeOnKill", PhotonTargets.All, _Pos, _Player._HSV_Value, _View.viewID);
		}
		short[] _Items = _Room[_ID + "ItemList"] as short[];
		if(_Items != null && System.Array.IndexOf(_Items, (short)ItemList.ItemNameToID("DarkMissiles")) >= 0) {
			// Up to three other enemies nearby for the missiles to home in on, -1 for none.
			int[] _Enemies = new int[] { -1, -1, -1 };
			int _Count = 0;
			foreach(Collider _HitBox in Physics.OverlapSphere(_Pos, DarkMissilesRange, LayerMask.GetMask("EnemyHitBox"))) {
				PhotonView _Enemy = _HitBox.GetComponent<HitBox>().Enemy.GetComponent<PhotonView>();
				if(_Count < _Enemies.Length && _Enemy != _PhotonView && System.Array.IndexOf(_Enemies, _Enemy.viewID) < 0) {
					_Enemies[_Count++] = _Enemy.viewID;
				}
			}
			MainNetwork._PhotonView.RPC("DoDarkMissiles", PhotonTargets.All, _Pos, _Enemies, Random.Range(0, 99999));
		}
		if(_Stats.Furious) {
			_Player.FuriousStacks++;
			_Player.FuriousTimer = FuriousTime;
			_Stats.SetStats(false);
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
