// Stand-in for the chat-community service (Discord): the moderator message only logs.
using System.Collections;
using UnityEngine;

public class DiscordController : MonoBehaviour
{
	public IEnumerator TwitchModMsg(string channel)
	{
		Debug.Log("Discord: Twitch mod message for channel " + channel);
		yield return null;
	}
}
