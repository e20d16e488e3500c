using UnityEngine;

/// <summary>
/// An electric bolt (Player.DoElectricGun, on every client): a zig-zag of Segments along _Rot
/// (degrees), bending to either side in turn, the same on every client by the seed _rnd. It hits
/// each enemy along it once (the owner's copy deals Dmg) and goes after its LifeTime.
/// </summary>
public class ElectricGun : ItemObject
{
	const float Length = 14f;
	const int Segments = 7;
	const float ZigZag = 30f;
	const float Width = 0.5f;

	public int _rnd;
	public float _Rot;
	public float _HSV_Value;
	public float Dmg;

	protected override void Start()
	{
		base.Start();
		Damage = Dmg;
		System.Random _Random = new System.Random(_rnd);
		Vector3 _From = _Transform.position;
		for(int i = 0; i < Segments; i++)
		{
			Vector3 _To = _From + Quaternion.Euler(0f, 0f, _Rot + ZigZag * (float)_Random.NextDouble() * (i % 2 == 0 ? 1f : -1f)) * Vector3.right * (Length / Segments);
			TouchAll(Physics.OverlapCapsule(_From, _To, Width, LayerMask.GetMask("EnemyHitBox")));
			_From = _To;
		}
	}
}
