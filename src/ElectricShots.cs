using UnityEngine;

/// <summary>
/// A spark of an electric shot jumping to the enemy EnemyID; the owner's spark hurts it on arrival.
/// </summary>
public class ElectricShots : MonoBehaviour
{
	public int EnemyID;
	public bool isMine;
	public int PlayerID = -1;
	public float HSV;

	public Renderer _Renderer;

	private Transform _Transform;

	void Start()
	{
		_Transform = transform;
		_Renderer.material.color = Color.HSVToRGB(HSV, 1f, 1f);
		Destroy(gameObject, 2f);
	}

	void Update()
	{
		PhotonView _Enemy = PhotonView.Find(EnemyID);
		if(_Enemy == null)
		{
			Destroy(gameObject);
			return;
		}

		EnemyVars _EnemyVars = _Enemy.GetComponent<EnemyVars>();
		Vector3 _Target = _EnemyVars.HitBox_List.Count > 0 ? _EnemyVars.HitBox_List[0].position : _Enemy.transform.position;
		_Transform.position = Vector3.MoveTowards(_Transform.position, _Target, 40f * Time.deltaTime);

		if(_Transform.position == _Target)
		{
			if(isMine)
			{
				_EnemyVars.DealDamage(1f, PlayerID);
			}
			_EnemyVars.DoHitEffect();
			Destroy(gameObject);
		}
	}
}
