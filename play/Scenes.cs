using System;
using UnityEngine;

/// <summary>
/// The engine's part of the start: the two scenes the game is made of, built as the engine would load them.
/// </summary>
public static class Scenes
{
	/// <summary>Registers the boot scene ("Startup") and "scene", and sets the data folder.</summary>
	public static void Register(string dataPath)
	{
		EngineHost.DataPath = dataPath;
		EngineHost.RegisterScene("Startup", BuildStartup);
		EngineHost.RegisterScene("scene", BuildScene);
	}

	static void BuildStartup()
	{
		GameObject startup = new GameObject("Startup");
		Component script = Add(startup, "Startup");
		Set(script, "whitePixel", new Texture2D(1, 1) { name = "whitePixel" });
		Set(script, "LoadingIcon", new Texture2D(64, 64) { name = "LoadingIcon" });
	}

	static void BuildScene()
	{
		GameObject mainNetwork = new GameObject("MainNetwork");
		mainNetwork.AddComponent<PhotonView>();
		Component main = Add(mainNetwork, "MainNetwork");
		Child(mainNetwork, "Players");
		Add(Child(mainNetwork, "LoadedLevels"), "LevelMaster");
		Add(Child(mainNetwork, "InputManager"), "MyInputManager");
		Add(new GameObject("MainMenu"), "MainMenu");
		new GameObject("MouseCursor");
		Add(new GameObject("ChallengesManager"), "ChallengesManager");
		Add(new GameObject("UnlockManager"), "UnlockManager");
		new GameObject("Audio_ButtonClick").AddComponent<AudioSource>();
		GameObject camera = new GameObject("MainCamera");
		camera.AddComponent<Camera>();
		Add(camera, "Cam");
		Add(camera, "IngameGui");
		Add(camera, "LevelHeadline");
		Set(main, "MainCamera_Transform", camera.transform);
		Set(main, "whitePixel", new Texture2D(1, 1) { name = "whitePixel" });
		Add(new GameObject("Discord"), "DiscordController");
		GameObject twitch = new GameObject("Twitch");
		Add(twitch, "TwitchIrc");
		Component chatVote = Add(twitch, "Twitch");
		Set(chatVote, "_Font", new Font());
		Set(chatVote, "EnemyTextures", Resources.LoadAll<Texture>("Textures/Enemies"));
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>Adds the named script; a script the build does not hold yet is left out.</summary>
	static Component Add(GameObject go, string typeName)
	{
		foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type type = assembly.GetType(typeName);
			if (type != null && typeof(Component).IsAssignableFrom(type))
				return go.AddComponent(type);
		}
		return null;
	}

	static void Set(Component script, string field, object value)
	{
		if (script != null)
			script.GetType().GetField(field).SetValue(script, value);
	}
}
