using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as play/ does, each test from a fresh engine, fresh statics and an empty data folder.
/// </summary>
public static class Harness
{
	public static string DataPath;

	public static void Boot()
	{
		EngineHost.Reset();
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		UnityEngine.Random.InitState(1);
		ResetStatics();
		// The save file lies beside the data folder ("../SaveData.glitch"), so each test gets a folder of its own.
		DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"), "Data");
		Directory.CreateDirectory(DataPath);
		Scenes.Register(DataPath);
		EngineHost.ResourcesPath = Path.Combine(SourceFolder(), "..", "src", "Resources");
		EngineHost.LoadScene("Startup");
	}

	/// <summary>Boots and runs until "scene" is loaded and the boot object is gone.</summary>
	public static void BootToScene()
	{
		Boot();
		Frames(30);
	}

	static string SourceFolder([System.Runtime.CompilerServices.CallerFilePath] string file = "")
	{
		return Path.GetDirectoryName(file);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			EngineHost.Frame();
	}

	public static void Press(KeyCode key)
	{
		EngineHost.Press(key);
		EngineHost.Frame();
	}

	public static void Hold(KeyCode key, int frames)
	{
		EngineHost.Hold(key, frames);
		Frames(frames);
	}

	public static string Screen()
	{
		return string.Join("\n", EngineHost.ScreenTexts());
	}

	static Dictionary<FieldInfo, object> initialStatics;

	/// <summary>Puts every static field of the game and of the network, save and chat stand-ins back to its value
	/// at the first boot (collections as copies); the engine stand-in resets itself.</summary>
	static void ResetStatics()
	{
		bool first = initialStatics == null;
		if (first)
			initialStatics = new Dictionary<FieldInfo, object>();
		foreach (Assembly assembly in new[] { typeof(PhotonNetwork).Assembly, Assembly.Load("Game") })
			foreach (Type type in assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition || (type.Namespace ?? "").StartsWith("UnityEngine"))
					continue;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsLiteral)
						continue;
					if (first)
						initialStatics[field] = Copy(field.GetValue(null));
					else if (!field.IsInitOnly)
						field.SetValue(null, Copy(initialStatics[field]));
					else if (field.GetValue(null) is System.Collections.IList list)
					{
						list.Clear();
						foreach (object item in (System.Collections.IList)initialStatics[field])
							list.Add(item);
					}
					else if (field.GetValue(null) is System.Collections.IDictionary map)
					{
						map.Clear();
						foreach (System.Collections.DictionaryEntry entry in (System.Collections.IDictionary)initialStatics[field])
							map.Add(entry.Key, entry.Value);
					}
				}
			}
	}

	/// <summary>Numbers as a comma-decimal machine writes and reads them: 3.5 is "3,5", and "3.5" reads as 35.</summary>
	public static void CommaDecimals()
	{
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
	}

	static object Copy(object value)
	{
		if (value is Array array)
			return array.Clone();
		if (value is System.Collections.IEnumerable && !(value is string))
		{
			try { return Activator.CreateInstance(value.GetType(), value); }
			catch (MissingMethodException) { }
		}
		return value;
	}
}

public static partial class Play
{
	/// <summary>From the boot: Play in the main menu, until the hub is built and player 0 stands in it.</summary>
	public static Player StartInHub()
	{
		Harness.BootToScene();
		return FromMenu();
	}

	/// <summary>Play in the open main menu, until player 0 stands in the hub.</summary>
	public static Player FromMenu()
	{
		Harness.Press(KeyCode.Return);
		for (int i = 0; i < 600 && MainNetwork.MyPlayerScript == null; i++)
			Harness.Frames(1);
		Harness.Frames(60);
		return MainNetwork.MyPlayerScript;
	}

	public static object Room(string key)
	{
		return PhotonNetwork.room.CustomProperties[key];
	}

	public static object Mine(string key)
	{
		return Room(MainNetwork.MyPlayerPhotonView.viewID + key);
	}
}
