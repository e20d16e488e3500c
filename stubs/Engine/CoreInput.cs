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
		internal static double s_Unscaled;

		public static float deltaTime { get; private set; } = Step;
		public static float unscaledDeltaTime { get; private set; } = Step;
		public static float time { get { return (float)s_Time; } }
		public static float unscaledTime { get { return (float)s_Unscaled; } }
		public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			deltaTime = Step * timeScale;
			unscaledDeltaTime = Step;
			s_Time += deltaTime;
			s_Unscaled += Step;
		}

		internal static void Reset()
		{
			s_Time = 0;
			s_Unscaled = 0;
			frameCount = 0;
			timeScale = 1f;
			deltaTime = Step;
		}
	}

	public static class Input
	{
		static HashSet<KeyCode> s_Cur = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Prev = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> s_Hold = new Dictionary<KeyCode, int>();
		static readonly HashSet<KeyCode> s_Latched = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static readonly HashSet<string> s_Unknown = new HashSet<string>();

		public static bool GetKey(KeyCode key) { return s_Cur.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Cur.Contains(key) && !s_Prev.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_Cur.Contains(key) && s_Prev.Contains(key); }
		public static bool GetKey(string name) { KeyCode k; return ToKey(name, out k) && GetKey(k); }
		public static bool GetKeyDown(string name) { KeyCode k; return ToKey(name, out k) && GetKeyDown(k); }
		public static bool GetKeyUp(string name) { KeyCode k; return ToKey(name, out k) && GetKeyUp(k); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		public static bool anyKey { get { return s_Cur.Count > 0; } }

		public static bool anyKeyDown
		{
			get
			{
				foreach (KeyCode k in s_Cur) if (!s_Prev.Contains(k)) return true;
				return false;
			}
		}

		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static string[] GetJoystickNames() { return new string[0]; }

		// The engine's key names: "a", "1", "space", "left shift", "up", "joystick 1 button 0", "mouse 0", "f1"…
		static bool ToKey(string name, out KeyCode key)
		{
			string n = name.Trim().ToLowerInvariant();
			if (n.Length == 1 && char.IsDigit(n[0])) n = "alpha" + n;
			else if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
			else if (n.StartsWith("[") && n.EndsWith("]")) n = "keypad" + n.Substring(1, n.Length - 2);
			else if (n == "enter") n = "keypadenter";
			n = n.Replace("ctrl", "control").Replace(" ", "");
			if (Enum.TryParse(n, true, out key)) return true;
			if (s_Unknown.Add(name)) EngineLoop.LogError("Input Key named: " + name + " is unknown");
			return false;
		}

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
		public int refreshRate { get; set; }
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
				return new Resolution[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
			}
		}

		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

		public static void SetResolution(int w, int h, bool fullscreen)
		{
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
		public static bool isPlaying { get { return true; } }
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
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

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
