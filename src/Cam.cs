using System.Collections;
using UnityEngine;

/// <summary>
/// The main camera's shared state: zoom, shake, glitch and RGB split amounts, and the fade used
/// when a player follows the master client into another room.
/// </summary>
public class Cam : MonoBehaviour
{
	public static float minOrthographicSize = 36f;
	public static float CameraGlitchTimer = 0f;
	public static float Shake_Timer = 0f;
	public static float Shake_Intensity = 0f;
	public static Transform _Transform = null;
	public static MyRgbSplit _MyRgbSplit = new MyRgbSplit();
	public static Cam _Cam_Script = null;

	/// <summary>The RGB split effect's amounts.</summary>
	public class MyRgbSplit
	{
		public float Rnd_amount;
		public float visibility;
	}

	void Awake() {
		_Cam_Script = this;
		_Transform = transform;
	}

	/// <summary>
	/// A short fade, then the local players are moved to pos and the follow may start again.
	/// </summary>
	public IEnumerator CamFade(Vector3 pos, Color col, Vector2 dir) {
		yield return new WaitForSeconds(0.3f);
		foreach(MyFunctions.PlayerComponents p in MainNetwork.PlayersComponents) {
			if(p._PhotonView.isMine) {
				p._PhotonView.RPC("DoTeleportTo", PhotonTargets.All, pos);
			}
		}
		Portal.PlayerIsPorting_Fade = false;
	}
}
