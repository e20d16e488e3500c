// Stand-in for the chat client (Twitch IRC asset): a small IRC client over TCP; events are raised on the main thread in Update.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class TwitchIrc : MonoBehaviour
{
	public static TwitchIrc Instance;
	public static string State = "Disconnected";
	public static string Server = Environment.GetEnvironmentVariable("CHAT_SERVER_HOST") ?? "127.0.0.1";
	public static int Port = ParsePort(Environment.GetEnvironmentVariable("CHAT_SERVER_PORT"));

	public string Username;
	public string OauthToken;
	public string Channel;

	public Action<Irc.ChannelMessageEventArgs, string> OnChannelMessage;
	public Action<string> OnServerMessage;
	public Action<Exception> OnExceptionThrown;

	private volatile TcpClient client;
	private ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();

	private static int ParsePort(string value)
	{
		int port;
		return int.TryParse(value, out port) ? port : 6667;
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{
		Action raise;
		while (events.TryDequeue(out raise))
			raise();
	}

	private void OnDestroy()
	{
		Disconnect();
		if (Instance == this)
			Instance = null;
	}

	public void Connect()
	{
		Disconnect();
		TcpClient tcp = new TcpClient();
		try
		{
			tcp.Connect(Server, Port);
		}
		catch (Exception e)
		{
			tcp.Close();
			State = "Error";
			if (OnExceptionThrown != null)
				OnExceptionThrown(e);
			return;
		}
		client = tcp;
		State = "Connected";
		string user = (Username ?? "").ToLower();
		string pass = OauthToken;
		string channel = (Channel ?? "").ToLower();
		Thread thread = new Thread(() => Run(tcp, user, pass, channel));
		thread.IsBackground = true;
		thread.Start();
	}

	public void Disconnect()
	{
		TcpClient tcp = client;
		client = null;
		if (tcp != null)
		{
			tcp.Close();
			State = "Disconnected";
		}
	}

	// The reader thread; it changes State only while its connection is the current one.
	private void Run(TcpClient tcp, string user, string pass, string channel)
	{
		try
		{
			NetworkStream stream = tcp.GetStream();
			StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
			StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
			writer.NewLine = "\r\n";
			writer.AutoFlush = true;
			writer.WriteLine("CAP REQ :twitch.tv/tags twitch.tv/commands");
			writer.WriteLine("PASS " + pass);
			writer.WriteLine("NICK " + user);
			writer.WriteLine("JOIN #" + channel);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (line.StartsWith("PING "))
					writer.WriteLine("PONG " + line.Substring(5));
				else
					Received(line);
			}
			if (client == tcp)
				State = "Disconnected";
		}
		catch (Exception e)
		{
			if (client != tcp)
				return;
			State = "Error";
			events.Enqueue(() => { if (OnExceptionThrown != null) OnExceptionThrown(e); });
		}
		finally
		{
			tcp.Close();
		}
	}

	// "@tags :nick!user@host PRIVMSG #channel :text" goes to OnChannelMessage, any other line to OnServerMessage.
	private void Received(string line)
	{
		string tags = "";
		string rest = line;
		if (rest.StartsWith("@") && rest.IndexOf(' ') > 0)
		{
			tags = rest.Substring(1, rest.IndexOf(' ') - 1);
			rest = rest.Substring(rest.IndexOf(' ') + 1);
		}
		if (rest.StartsWith(":") && rest.IndexOf(' ') > 0)
		{
			string prefix = rest.Substring(1, rest.IndexOf(' ') - 1);
			string command = rest.Substring(rest.IndexOf(' ') + 1);
			int textStart = command.IndexOf(" :");
			if (command.StartsWith("PRIVMSG #") && textStart > 0)
			{
				Irc.ChannelMessageEventArgs args = new Irc.ChannelMessageEventArgs();
				args.From = prefix.Split('!')[0];
				args.Message = command.Substring(textStart + 2);
				events.Enqueue(() => { if (OnChannelMessage != null) OnChannelMessage(args, tags); });
				return;
			}
		}
		events.Enqueue(() => { if (OnServerMessage != null) OnServerMessage(line); });
	}
}
