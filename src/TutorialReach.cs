/*
 * When a locally owned player is at or above this object's height and within 15 units, it sends
 * "Well Done!" to all clients for that player, at most once per second.
 */
using UnityEngine;

public class TutorialReach : MonoBehaviour 
{
	private float Timer = 0;
	
	void Start () 
	{
		LevelMaster.LocalLevelObjects.Add(gameObject);
	}
	
	void Update () 
	{ 
		Timer -= Time.deltaTime;
		
		foreach(MyFunctions.PlayerComponents _Comp in MainNetwork.PlayersComponents)
		{
			if(_Comp._PhotonView.isMine)
			{
				if(_Comp._Transform.position.y >= transform.position.y && Vector3.Distance(transform.position, _Comp._Transform.position) < 15 && Timer <= 0)
				{
					// Restarts a 1 s cooldown so the message does not repeat every frame.
					Timer = 1f;
					MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, new object[]{_Comp._PhotonView.viewID, "Well Done!", 2f, false});
				}
			}
		}
	}
}
