/*
 * Registers the text object in LevelMaster.LocalLevelObjects.
 */
using UnityEngine;

public class TutorialText : MonoBehaviour 
{
	void Start () 
	{
		LevelMaster.LocalLevelObjects.Add(gameObject);
	}
}
