/*
 * A stake stuck in an enemy deals a tick once per second while the game is unpaused. The owner's
 * copy deals half of Damage, and every copy plays the hit effect and a sound. It destroys itself
 * after three ticks or when _Parent is gone.
 */
using UnityEngine;

public class StakeLauncher : MonoBehaviour {
	
	Transform _Transform;
	
	public Transform _Parent;
	public bool isMine;
	public int PlayerID = -1;
	
	public EnemyVars _EnemyVars;
	
	public Vector3 _DefaulScale = Vector3.zero;
	
	public float Damage = 1f;
	float DmgAmount = 3f;
	
	float Timer = 1f;
	// Use this for initialization
	void Start () {
		_Transform = transform;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		// A paused game freezes the tick timer.
		if(MainNetwork.GamePaused) {
			return;
		}
		
		if(DmgAmount <= 0 || _Parent == null) {
			DestroyImmediate(gameObject);
			return;
		}
		
		// The first tick comes after one second. Three ticks deal 1.5 × Damage in total.
		Timer -= Time.deltaTime;
		if(Timer <= 0f) {
			Timer = 1f;
			
			DmgAmount -= 1;
			
			if(isMine) {
				_EnemyVars.DealDamage(Damage * 0.5f, PlayerID);
			}
			_EnemyVars.DoHitEffect();
			
			GameObject _AudioObject = (GameObject) Instantiate(Resources.Load("Audio/Audio_EnemyHit"), _Transform.position, Quaternion.identity);
			Destroy(_AudioObject, 3f);
			_AudioObject.GetComponent<AudioSource>().volume = 0.3f;
			_AudioObject.GetComponent<AudioSource>().pitch = Random.Range(1f, 1.9f);
			_AudioObject.GetComponent<AudioSource>().Play();
		}
		
		
	}
}
