using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An explosion: the owner's copy hurts every enemy within Size once, as the damage of the player
/// PlayerID (-1: none known); it goes after a second.
/// </summary>
public class Explosion : MonoBehaviour
{
	public float Size = 1f;
	public float Dmg = 1f;
	public float AudioPitch = 1f;
	public Color _Color = Color.white;
	public bool PlaySound = true;
	public bool isMine;
	public int PlayerID = -1;
	public GameObject DmgRange;

	public Renderer _Renderer;
	public AudioSource _AudioSource;

	void Start()
	{
		transform.localScale = Vector3.one * Size;
		_Renderer.material.color = _Color;

		if(PlaySound)
		{
			_AudioSource.pitch = AudioPitch;
			_AudioSource.Play();
		}

		if(isMine)
		{
			List<EnemyVars> _EnemiesHit = new List<EnemyVars>();
			foreach(Collider _Collider in Physics.OverlapSphere(transform.position, Size, LayerMask.GetMask("EnemyHitBox")))
			{
				HitBox _HitBox = _Collider.GetComponent<HitBox>();
				if(_HitBox == null || _HitBox.Enemy == null)
				{
					continue;
				}
				EnemyVars _EnemyVars = _HitBox.Enemy.GetComponent<EnemyVars>();
				if(_EnemyVars != null && !_EnemiesHit.Contains(_EnemyVars))
				{
					_EnemiesHit.Add(_EnemyVars);
					_EnemyVars.DealDamage(Dmg, PlayerID);
				}
			}
		}

		Destroy(gameObject, 1f);
	}
}
