using UnityEngine;

/// <summary>
/// A collider of an enemy on layer EnemyHitBox; Enemy is the enemy's root (EnemyVars, PhotonView).
/// </summary>
public class HitBox : MonoBehaviour
{
	public Transform Enemy;
	public bool Hitbox_Main;
}
