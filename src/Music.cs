using UnityEngine;

/// <summary>
/// Music player: PlayTrack is the track that plays.
/// </summary>
public class Music : MonoBehaviour
{
	public static int PlayTrack = 0;
}
