using UnityEngine;

/// <summary>
/// A drone dropped at a spot (Player.DoDrone_101): it stays there and shoots as Drone1 does, with the
/// DroneUpgrade it was given, for LifeTime seconds, then leaves.
/// </summary>
public class Drone_101 : Drone1
{
	public bool DroneUpgrade;

	const float LifeTime = 10f;

	protected override void Start()
	{
		Destroy(gameObject, LifeTime);
	}

	protected override void Update()
	{
		Shoot();
	}

	protected override bool Upgraded
	{
		get { return DroneUpgrade; }
	}
}
