using UnityEngine;

/// <summary>
/// Deep lava on a room's "LavaSea_Blocks" (a collider off the Default and Lava layers): a local
/// player who falls into it while not invincible sinks (Player.IsInLava) and, when SinkTime is
/// over, Player takes it back to its last stable position with a hit.
/// </summary>
public class LavaSea : MonoBehaviour
{
	public float SinkTime = 1.5f;

	void Update() {
		Bounds bounds = GetComponent<Collider>().bounds;
		foreach(MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents) {
			if(p._PhotonView.isMine && !p._Player.IsInLava && p._Player.Invincible <= 0f && bounds.Contains(p._Transform.position)) {
				p._Player.IsInLava = true;
				p._Player.IsInLava_Pos = p._Transform.position;
				p._Player.IsInLava_Timer = SinkTime;
			}
		}
	}
}
