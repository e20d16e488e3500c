/*
 * Flies from Dir times Speed under Gravity and, when a frame's step crosses a HitMask collider or
 * three seconds pass, spawns an Explosion with its Size, Damage, owner and colour, then destroys
 * itself.
 */
using UnityEngine;

/// <summary>
/// A small bomb thrown out of an explosion: it flies along Dir, falls, and explodes where it lands.
/// </summary>
public class ClusterBomb : MonoBehaviour
{
	public int PlayerID;
	public bool isMine;
	public float Speed;
	public float Gravity;
	public float Size = 1f;
	public float Damage = 1f;
	public Vector3 Dir;

	private Transform _Transform;
	private Vector3 Velocity;
	private float LifeTimer = 3f;

	/// <summary>The layers it explodes on.</summary>
	protected virtual int HitMask { get { return 1; } }

	protected virtual Color ExplosionColor(Player _Player)
	{
		return _Player._Color;
	}

	void Start()
	{
		_Transform = transform;
		// Dir is not normalised, so its length scales speed: Dir (0,2,0) with Speed 5 starts at 10
		// upward.
		Velocity = Dir * Speed;
	}

	void Update()
	{
		Vector3 _LastPos = _Transform.position;
		Velocity += Vector3.down * Gravity * Time.deltaTime;
		_Transform.position += Velocity * Time.deltaTime;

		LifeTimer -= Time.deltaTime;
		// Casting along the frame's whole step keeps a fast bomb from skipping past thin
		// colliders.
		if(LifeTimer <= 0f || Physics.Raycast(_LastPos, _Transform.position - _LastPos, Vector3.Distance(_LastPos, _Transform.position), HitMask))
		{
			Explosion _Explosion = ((GameObject)Instantiate(Resources.Load("Explosion"), _Transform.position, Quaternion.identity)).GetComponent<Explosion>();
			_Explosion.Size = Size;
			_Explosion.Dmg = Damage;
			_Explosion.isMine = isMine;
			_Explosion.PlayerID = PlayerID;
			// Otherwise the explosion keeps its white default.
			if(PhotonView.Find(PlayerID) != null)
			{
				_Explosion._Color = ExplosionColor(PhotonView.Find(PlayerID).GetComponent<Player>());
			}
			Destroy(gameObject);
		}
	}
}
