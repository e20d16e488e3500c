using UnityEngine;

/// <summary>
/// A noise wave (Player.DoCacophony, on every client): it moves along Dir and widens; each enemy it
/// passes is hit once (the owner's copy deals Damage). It fades out after its LifeTime.
/// </summary>
public class Cacophony : ItemObject
{
	const float Growth = 3f;

	public Vector3 Dir;

	protected override void Start()
	{
		base.Start();
		Velocity = Dir.normalized * Speed;
	}

	protected override void Update()
	{
		TouchRadius += Growth * Time.deltaTime;
		base.Update();
	}
}
