// Stand-in for the game engine (UnityEngine): the host-facing side (scenes, frames, keys, screen texts, reset).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string s_DataPath;
		static string s_Made;
		static string s_ResourcesPath;

		// Application.dataPath; default "<cwd>/play/Data"; created on demand.
		public static string DataPath
		{
			get
			{
				if (s_DataPath == null) s_DataPath = Path.GetFullPath(Path.Combine(Directory.GetCurrentDirectory(), "play", "Data"));
				if (s_Made != s_DataPath)
				{
					Directory.CreateDirectory(s_DataPath);
					s_Made = s_DataPath;
				}
				return s_DataPath;
			}
			set { s_DataPath = value == null ? null : Path.GetFullPath(value); }
		}

		// Default: the first folder holding "src/Resources", walking up from the program's folder, then from the cwd.
		public static string ResourcesPath
		{
			get
			{
				if (s_ResourcesPath == null) s_ResourcesPath = FindResources(AppContext.BaseDirectory) ?? FindResources(Directory.GetCurrentDirectory());
				return s_ResourcesPath;
			}
			set { s_ResourcesPath = value == null ? null : Path.GetFullPath(value); }
		}

		static string FindResources(string from)
		{
			for (DirectoryInfo d = new DirectoryInfo(from); d != null; d = d.Parent)
			{
				string p = Path.Combine(d.FullName, "src", "Resources");
				if (Directory.Exists(p)) return p;
			}
			return null;
		}

		public static void RegisterScene(string name, Action build) { EngineLoop.Scenes[name] = build; }

		// Single mode, at once: the scene objects not kept by DontDestroyOnLoad go, then build runs (Awakes after it).
		public static void LoadScene(string name) { EngineLoop.LoadScene(name); }

		// One frame of 1/60 s game time.
		public static void Frame() { EngineLoop.Frame(); }

		public static void Press(KeyCode k) { Input.Press(k, 1); }
		public static void Hold(KeyCode k, int frames) { Input.Press(k, frames); }
		public static void SetKey(KeyCode k, bool down) { Input.SetKey(k, down); }
		public static void SetAxis(string name, float value) { Input.s_Axes[name] = value; }

		// Texts of active TextMeshes (renderer enabled, non-empty, not scaled to zero), then the GUI labels of the last frame.
		public static List<string> ScreenTexts()
		{
			List<string> list = new List<string>();
			foreach (TextMesh tm in Object.FindObjectsOfType<TextMesh>())
			{
				if (string.IsNullOrEmpty(tm.text)) continue;
				Renderer r = tm.GetComponent<Renderer>();
				if (r != null && !r.enabled) continue;
				if (tm.transform.lossyScale == Vector3.zero) continue;
				list.Add(tm.text);
			}
			list.AddRange(GUI.s_Labels);
			return list;
		}

		// The textures the last frame's OnGUI drew, with where and in which GUI colour.
		public static List<(Texture image, Rect position, Color color)> DrawnTextures() { return new List<(Texture, Rect, Color)>(GUI.s_Textures); }

		public static void Quit() { EngineLoop.Quit(); }

		// Everything goes at once (scene and DontDestroyOnLoad objects), with the scenes, time, keys, GUI record and caches.
		public static void Reset()
		{
			EngineLoop.Reset();
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Screen.Reset();
			Resources.Reset();
			LayerMask.Reset();
			PlayerPrefs.Reset();
			Application.targetFrameRate = -1;
		}
	}
}
