using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game: loads the boot scene, then runs frames of 1/60 s of game time as the commands on standard
/// input ask: press KEY, hold KEY N, wait N, axis NAME VALUE, screen, quit. KEY may name several keys held at once,
/// joined by '+' (Q+LeftArrow).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string dataPath = Environment.GetEnvironmentVariable("PLAY_DATA") ?? Path.Combine("play", "Data");
		// Loads the game's assembly so that the scenes find its scripts.
		System.Reflection.Assembly.Load("Game");
		Scenes.Register(Path.GetFullPath(dataPath));
		EngineHost.LoadScene("Startup");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			switch (words[0])
			{
				case "press":
					Keys(words[1], 1);
					EngineHost.Frame();
					break;
				case "hold":
					int count = words.Length > 2 ? int.Parse(words[2]) : 1;
					Keys(words[1], count);
					Frames(count);
					break;
				case "wait":
					Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
					break;
				case "axis":
					EngineHost.SetAxis(words[1], float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "screen":
					Console.WriteLine("--- screen at " + Time.time.ToString("0.00") + " s");
					foreach (string text in EngineHost.ScreenTexts())
						Console.WriteLine(text);
					Console.WriteLine("---");
					break;
				case "quit":
					EngineHost.Quit();
					return 0;
				default:
					Console.WriteLine("unknown command: " + words[0] + " (press KEY, hold KEY N, wait N, axis NAME VALUE, screen, quit)");
					break;
			}
		}
		EngineHost.Quit();
		return 0;
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			EngineHost.Frame();
	}

	static void Keys(string names, int frames)
	{
		foreach (string name in names.Split('+'))
			EngineHost.Hold((KeyCode)Enum.Parse(typeof(KeyCode), name, true), frames);
	}
}
