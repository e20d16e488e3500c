// Stand-in for the game engine (UnityEngine): Time, Input (keys fed by the host), Screen, Application and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 60f;
		internal static double s_Time;

		/// <summary>
		/// Fixed at 1/60 s in this stub, which is one Frame of the host loop. In Unity, deltaTime
		/// is the measured duration of the last frame, scaled by timeScale.
		/// </summary>
		public static float deltaTime { get { return Step; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float time { get { return (float)s_Time; } }
		/// <summary>
		/// This returns game time here, so it moves only when a Frame runs. In Unity, it is
		/// wall-clock time since the player started, and it keeps running between frames.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_Time; } }
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			s_Time += Step;
		}

		internal static void Reset()
		{
			s_Time = 0;
			frameCount = 0;
		}
	}

	public static class Input
	{
		static HashSet<KeyCode> s_Cur = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Prev = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> s_Hold = new Dictionary<KeyCode, int>();
		static readonly HashSet<KeyCode> s_Latched = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		public static bool GetKey(KeyCode key) { return s_Cur.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Cur.Contains(key) && !s_Prev.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_Cur.Contains(key) && s_Prev.Contains(key); }

		public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }

		internal static void Press(KeyCode k, int frames)
		{
			int n;
			s_Hold.TryGetValue(k, out n);
			s_Hold[k] = Math.Max(n, frames);
		}

		internal static void SetKey(KeyCode k, bool down)
		{
			if (down) s_Latched.Add(k);
			else
			{
				s_Latched.Remove(k);
				s_Hold.Remove(k);
			}
		}

		// Between frames the keys read as they were during the last frame.
		internal static void BeginFrame()
		{
			s_Prev = s_Cur;
			s_Cur = new HashSet<KeyCode>(s_Latched);
			foreach (KeyCode k in s_Hold.Keys) s_Cur.Add(k);
		}

		internal static void EndFrame()
		{
			foreach (KeyCode k in new List<KeyCode>(s_Hold.Keys))
			{
				if (--s_Hold[k] <= 0) s_Hold.Remove(k);
			}
		}

		internal static void Reset()
		{
			s_Cur = new HashSet<KeyCode>();
			s_Prev = new HashSet<KeyCode>();
			s_Hold.Clear();
			s_Latched.Clear();
			s_Axes.Clear();
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;

		public static Resolution[] resolutions
		{
			get
			{
				// Two fixed modes in this stub. In Unity, the list is the set of modes the monitor
				// supports.
				return new Resolution[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
			}
		}

		public static void SetResolution(int w, int h, bool fullscreen)
		{
			// The new size shows at once in width and height here. In Unity, the switch happens
			// only when the current frame ends.
			width = w;
			height = h;
			fullScreen = fullscreen;
		}

		internal static void Reset() { SetResolution(1920, 1080, true); }
	}

	public static class Application
	{
		public static string dataPath { get { return EngineHost.DataPath; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
	}

	// Kept in "<DataPath>/PlayerPrefs.txt" (lines: type, key, value, tab-separated), read lazily, written on Save and every Set.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_File;

		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(EngineHost.DataPath, "PlayerPrefs.txt");
				if (s_Values != null && s_File == file) return s_Values;
				s_File = file;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(file))
				{
					foreach (string line in File.ReadAllLines(file))
					{
						string[] p = line.Split('\t');
						if (p.Length < 3) continue;
						string key = Unescape(p[1]), val = Unescape(p[2]);
						if (p[0] == "i") s_Values[key] = int.Parse(val, CultureInfo.InvariantCulture);
						else if (p[0] == "f") s_Values[key] = float.Parse(val, CultureInfo.InvariantCulture);
						else s_Values[key] = val;
					}
				}
				return s_Values;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string val = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(val)).Append('\n');
			}
			File.WriteAllText(s_File, sb.ToString());
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		internal static void Reset() { s_Values = null; }
	}
}
