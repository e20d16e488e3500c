/*
 * On the master client only, keeps one ItemNew with this ItemID within 5 z-units of the spawner.
 * While none is found among LevelMaster.LevelObjects, a timer counts down, and at zero a new item
 * is created and the timer resets to 6 s; the timer starts at 0, so the first spawn is immediate.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialItem : MonoBehaviour 
{
	public int ItemID;

	private Transform _Transform;
	private GameObject _Item;
	private float Timer = 0;
	private LevelSettings _LevelSettings;

	void Start () 
	{
		LevelMaster.LevelObjects.Add(gameObject);
		LevelMaster.LocalLevelObjects.Add(gameObject);

		_Transform = transform;

		_LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[(Mathf.RoundToInt(transform.position.z / 100) * 100)];
	}

	void Update () 
	{
		if(PhotonNetwork.isMasterClient)
		{
			bool ItemFound = false;

			foreach(GameObject _Obj in LevelMaster.LevelObjects)
			{
				// The UnityEngine.Object comparison also treats destroyed objects as null.
				if((Object)_Obj != null && ((Object)_Obj).name.Contains("ItemNew"))
				{
					if(Mathf.Abs(_Obj.transform.position.z - _Transform.position.z) < 5f && _Obj.GetComponent<ItemNew>().ItemID == ItemID)
					{
						ItemFound = true;
						break;
					}
				}
			}

			if(!ItemFound)
			{
				// The timer only runs while the item is missing and is not reset when the item is
				// found.
				Timer -= Time.deltaTime;
			}

			if(!ItemFound && Timer <= 0f)
			{
				Timer = 6;

				List<object> _Options = new List<object>();
				_Options.Add("ItemID:" + ItemID.ToString());

				_Item = PhotonNetwork.InstantiateSceneObject("ItemNew", transform.position, Quaternion.identity, 0, _Options.ToArray());
			}
		}
	}
}
