// Stand-in for the chat client (Twitch IRC asset): a channel message.
namespace Irc
{
	public class ChannelMessageEventArgs
	{
		public string From;
		public string Message;
	}
}
