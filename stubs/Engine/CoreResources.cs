// Stand-in for the game engine (UnityEngine): Resources (reads the text assets of src/Resources), TextAsset and LayerMask.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; private set; }

		public override string ToString() { return text; }
	}

	/// <summary>
	/// Only the static name lookups exist in this stub, unlike Unity's LayerMask, which also holds
	/// a mask value that converts to and from int.
	/// </summary>
	public struct LayerMask
	{
		static string[] s_Names;
		static string s_For;

		// Layer table: the engine's built-in layers, then the lines "N Name" of Resources/Layers.txt.
		static string[] Names
		{
			get
			{
				string path = EngineHost.ResourcesPath;
				if (s_Names != null && s_For == path) return s_Names;
				string[] names = new string[32];
				names[0] = "Default";
				names[1] = "TransparentFX";
				names[2] = "Ignore Raycast";
				names[4] = "Water";
				names[5] = "UI";
				string file = path == null ? null : Path.Combine(path, "Layers.txt");
				if (file != null && File.Exists(file))
				{
					foreach (string line in File.ReadAllLines(file))
					{
						string l = line.Trim();
						int sp = l.IndexOf(' ');
						int n;
						if (sp > 0 && int.TryParse(l.Substring(0, sp), out n) && n >= 0 && n < 32) names[n] = l.Substring(sp + 1).Trim();
					}
				}
				s_Names = names;
				s_For = path;
				return names;
			}
		}

		public static int NameToLayer(string layerName) { return Array.IndexOf(Names, layerName); }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) mask |= 1 << l;
			}
			return mask;
		}

		internal static void Reset() { s_Names = null; }
	}

	// Resource name = path under the resources folder without extension; the extension gives the asset type.
	public static class Resources
	{
		static readonly string[] s_Kinds = { ".prefab", ".mat", ".tex", ".mixer", ".txt", ".xml" };
		static SortedDictionary<string, List<string>> s_Index;
		static string s_IndexFor;
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		static SortedDictionary<string, List<string>> Index
		{
			get
			{
				string root = EngineHost.ResourcesPath;
				if (s_Index != null && s_IndexFor == root) return s_Index;
				s_Index = new SortedDictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
				s_IndexFor = root;
				s_Cache.Clear();
				if (root == null || !Directory.Exists(root)) return s_Index;
				foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
				{
					string ext = Path.GetExtension(f).ToLowerInvariant();
					if (Array.IndexOf(s_Kinds, ext) < 0) continue;
					string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
					string key = rel.Substring(0, rel.Length - ext.Length);
					List<string> files;
					if (!s_Index.TryGetValue(key, out files)) s_Index[key] = files = new List<string>();
					files.Add(f);
					files.Sort((a, b) => Array.IndexOf(s_Kinds, Path.GetExtension(a).ToLowerInvariant()) - Array.IndexOf(s_Kinds, Path.GetExtension(b).ToLowerInvariant()));
				}
				return s_Index;
			}
		}

		static string Clean(string path) { return (path ?? "").Replace('\\', '/').Trim().Trim('/'); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// A component type gives that component of the prefab's root.
		public static Object Load(string path, Type systemTypeInstance)
		{
			List<string> files;
			if (!Index.TryGetValue(Clean(path), out files)) return null;
			foreach (string f in files)
			{
				Object o = Asset(f);
				Object r = Fit(o, systemTypeInstance);
				if (r != null) return r;
			}
			return null;
		}

		static Object Fit(Object o, Type type)
		{
			if (o == null) return null;
			if (type.IsInstanceOfType(o)) return o;
			if (typeof(Component).IsAssignableFrom(type) && o is GameObject go) return go.GetComponent(type);
			return null;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		// Every asset of the folder and its sub-folders ("" = all), in name order.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string p = Clean(path);
			List<Object> list = new List<Object>();
			foreach (KeyValuePair<string, List<string>> kv in Index)
			{
				if (p != "" && !kv.Key.StartsWith(p + "/", StringComparison.OrdinalIgnoreCase) && !string.Equals(kv.Key, p, StringComparison.OrdinalIgnoreCase)) continue;
				foreach (string f in kv.Value)
				{
					Object r = Fit(Asset(f), systemTypeInstance);
					if (r != null) list.Add(r);
				}
			}
			return list.ToArray();
		}

		internal static void Reset()
		{
			s_Index = null;
			s_Cache.Clear();
		}

		static Object Asset(string file)
		{
			Object o;
			if (s_Cache.TryGetValue(file, out o)) return o;
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".prefab":
					return new PrefabParser(file).Parse(s_Cache);
				case ".mat":
					o = ParseMaterial(file);
					break;
				case ".tex":
					// The file's content is never read: every .tex gives a new 64×64 Texture2D,
					// unlike Unity, which builds the texture from the imported image.
					o = new Texture2D(64, 64);
					break;
				case ".mixer":
					AudioMixer mixer = new AudioMixer();
					foreach (string line in File.ReadAllLines(file)) if (line.Trim() != "" && !line.TrimStart().StartsWith("#")) mixer.Expose(line.Trim());
					o = mixer;
					break;
				default:
					o = new TextAsset(File.ReadAllText(file));
					break;
			}
			o.name = name;
			s_Cache[file] = o;
			return o;
		}

		// Lines: shader NAME | color r g b a | float _P v | colorprop _P r g b a
		static Material ParseMaterial(string file)
		{
			Material m = new Material(Shader.Find("Standard"));
			int n = 0;
			foreach (string line in File.ReadAllLines(file))
			{
				n++;
				string l = line.Trim();
				if (l == "" || l.StartsWith("#")) continue;
				string[] p = l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				try
				{
					switch (p[0])
					{
						case "shader": m.shader = Shader.Find(l.Substring(6).Trim()); break;
						case "color": m.color = (Color)PrefabParser.Value(typeof(Color), Rest(p, 1)); break;
						case "float": m.SetFloat(p[1], PrefabParser.Float(p[2])); break;
						case "colorprop": m.SetColor(p[1], (Color)PrefabParser.Value(typeof(Color), Rest(p, 2))); break;
						default: throw new FormatException("unknown line");
					}
				}
				catch (Exception ex)
				{
					EngineLoop.LogError(file + ":" + n + ": " + ex.Message);
				}
			}
			return m;
		}

		static string Rest(string[] p, int from) { return string.Join(" ", p, from, p.Length - from); }
	}

	// The .prefab text: indentation (2 spaces a level) makes the tree; "GameObject Name", object lines, "+ Type" and
	// "member = value" lines under a component. Member values are set once the whole tree is built.
	internal sealed class PrefabParser
	{
		sealed class Frame
		{
			public int Level;
			public GameObject Go;
			public Component Comp;
			public bool Skip;
		}

		struct Assign
		{
			public Component Comp;
			public string Member, Value;
			public int Line;
		}

		static Dictionary<string, Type> s_Types;
		static int s_TypesFrom;
		readonly string m_File;
		int m_Line;

		internal PrefabParser(string file) { m_File = file; }

		void Error(string msg) { EngineLoop.LogError(m_File + ":" + m_Line + ": " + msg); }

		internal GameObject Parse(Dictionary<string, Object> cache)
		{
			string[] lines = File.ReadAllLines(m_File);
			GameObject root = null;
			List<Frame> stack = new List<Frame>();
			List<Assign> assigns = new List<Assign>();
			for (int i = 0; i < lines.Length; i++)
			{
				m_Line = i + 1;
				string raw = StripComment(lines[i].Replace("\t", "  "));
				string text = raw.Trim();
				if (text == "") continue;
				int level = (raw.Length - raw.TrimStart().Length) / 2;
				while (stack.Count > 0 && stack[stack.Count - 1].Level >= level) stack.RemoveAt(stack.Count - 1);
				Frame top = stack.Count > 0 ? stack[stack.Count - 1] : null;
				if (text == "GameObject" || text.StartsWith("GameObject "))
				{
					string name = text.Length > 10 ? text.Substring(11).Trim() : Path.GetFileNameWithoutExtension(m_File);
					GameObject go = new GameObject(name, true);
					if (top == null)
					{
						if (root != null) { Error("a second root object"); continue; }
						root = go;
					}
					else
					{
						go.m_Transform.m_Parent = top.Go.m_Transform;
						top.Go.m_Transform.m_Children.Add(go.m_Transform);
					}
					stack.Add(new Frame { Level = level, Go = go });
				}
				else if (top == null) Error("line outside the root object");
				else if (top.Comp != null || top.Skip)
				{
					int eq = text.IndexOf('=');
					if (eq < 0) Error("expected 'member = value'");
					else if (!top.Skip) assigns.Add(new Assign { Comp = top.Comp, Member = text.Substring(0, eq).Trim(), Value = text.Substring(eq + 1).Trim(), Line = m_Line });
				}
				else if (text.StartsWith("+ "))
				{
					Type t = FindType(text.Substring(2).Trim());
					if (t == null) Error("unknown component type '" + text.Substring(2).Trim() + "'");
					Component c = t == null ? null : top.Go.AddComponent(t);
					stack.Add(new Frame { Level = level, Go = top.Go, Comp = c, Skip = c == null });
				}
				else ObjectLine(top.Go, text);
			}
			if (root == null) root = new GameObject(Path.GetFileNameWithoutExtension(m_File), true);
			cache[m_File] = root;
			foreach (Assign a in assigns)
			{
				m_Line = a.Line;
				try
				{
					Set(a.Comp, a.Member, a.Value, root);
				}
				catch (Exception ex)
				{
					if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
					Error(a.Member + ": " + ex.Message);
				}
			}
			return root;
		}

		// "#" at the start of a line, or after a blank, starts a comment.
		static string StripComment(string line)
		{
			for (int i = 0; i < line.Length; i++)
			{
				if (line[i] == '#' && (i == 0 || char.IsWhiteSpace(line[i - 1]))) return line.Substring(0, i);
			}
			return line;
		}

		void ObjectLine(GameObject go, string text)
		{
			int sp = text.IndexOf(' ');
			string key = sp < 0 ? text : text.Substring(0, sp), rest = sp < 0 ? "" : text.Substring(sp + 1).Trim();
			try
			{
				switch (key)
				{
					case "layer":
						int n;
						go.layer = int.TryParse(rest, out n) ? n : LayerMask.NameToLayer(rest);
						if (go.layer < 0) { go.layer = 0; Error("unknown layer '" + rest + "'"); }
						break;
					case "active": go.m_ActiveSelf = bool.Parse(rest); break;
					case "position": go.m_Transform.localPosition = (Vector3)Value(typeof(Vector3), rest); break;
					case "scale":
						float[] s = Floats(rest);
						go.m_Transform.localScale = s.Length == 1 ? Vector3.one * s[0] : (Vector3)Value(typeof(Vector3), rest);
						break;
					default: Error("unknown object line '" + key + "'"); break;
				}
			}
			catch (Exception ex)
			{
				Error(ex.Message);
			}
		}

		static Type FindType(string name)
		{
			Type r;
			if (s_Types != null && s_Types.TryGetValue(name, out r)) return r;
			Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
			if (Array.Find(asms, a => a.GetName().Name == "Game") == null)
			{
				// The game's assembly is named "Game"; load it if nothing has touched it yet.
				try { Assembly.Load("Game"); }
				catch (Exception) { }
				asms = AppDomain.CurrentDomain.GetAssemblies();
			}
			if (s_Types == null || s_TypesFrom != asms.Length)
			{
				s_Types = new Dictionary<string, Type>();
				s_TypesFrom = asms.Length;
				// The game's own types win over the stand-ins' types of the same name.
				Array.Sort(asms, (a, b) => Rank(a) - Rank(b));
				foreach (Assembly asm in asms)
				{
					string an = asm.GetName().Name;
					if (an.StartsWith("System") || an.StartsWith("Microsoft") || an == "mscorlib" || an == "netstandard") continue;
					Type[] types;
					try { types = asm.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types)
					{
						if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) continue;
						if (!s_Types.ContainsKey(t.Name)) s_Types[t.Name] = t;
						if (t.FullName != t.Name && !s_Types.ContainsKey(t.FullName)) s_Types[t.FullName] = t;
					}
				}
			}
			return s_Types.TryGetValue(name, out r) ? r : null;
		}

		static int Rank(Assembly a) { string n = a.GetName().Name; return n == "Game" ? 0 : a == typeof(Object).Assembly ? 1 : 2; }

		static void Set(Component c, string member, string value, GameObject root)
		{
			for (Type t = c.GetType(); t != null; t = t.BaseType)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				FieldInfo f = t.GetField(member, flags);
				if (f != null) { f.SetValue(c, Convert(value, f.FieldType, root)); return; }
				PropertyInfo p = t.GetProperty(member, flags);
				if (p != null && p.CanWrite) { p.SetValue(c, Convert(value, p.PropertyType, root)); return; }
			}
			throw new MissingMemberException(c.GetType().Name + " has no member '" + member + "'");
		}

		static object Convert(string s, Type t, GameObject root)
		{
			s = s.Trim();
			if (s == "null") return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				List<object> items = new List<object>();
				foreach (string part in s.Split(';'))
				{
					if (part.Trim() != "") items.Add(Convert(part, et, root));
				}
				if (t.IsArray)
				{
					Array a = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
					return a;
				}
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object o in items) list.Add(o);
				return list;
			}
			if (s.StartsWith("@"))
			{
				string path = s.Substring(1).Trim();
				Transform target = path == "" ? root.m_Transform : root.m_Transform.Find(path);
				if (target == null) throw new ArgumentException("no object '" + path + "' under the root");
				return Pick(target.gameObject, t, s);
			}
			if (s.StartsWith("res:"))
			{
				string name = s.Substring(4).Trim();
				Object o = typeof(Component).IsAssignableFrom(t) ? Resources.Load(name, typeof(GameObject)) : Resources.Load(name, t);
				if (o == null) throw new ArgumentException("no resource '" + name + "' of type " + t.Name);
				return o is GameObject go ? Pick(go, t, s) : o;
			}
			return Value(t, s);
		}

		static object Pick(GameObject go, Type t, string s)
		{
			if (t.IsInstanceOfType(go)) return go;
			if (typeof(Component).IsAssignableFrom(t))
			{
				Component c = go.GetComponent(t);
				if (c == null) throw new ArgumentException("'" + s + "' has no " + t.Name);
				return c;
			}
			throw new ArgumentException("'" + s + "' doesn't fit " + t.Name);
		}

		internal static float Float(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

		static float[] Floats(string s)
		{
			string[] p = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			float[] f = new float[p.Length];
			for (int i = 0; i < p.Length; i++) f[i] = Float(p[i]);
			return f;
		}

		static float[] Need(string s, int min, int max)
		{
			float[] f = Floats(s);
			if (f.Length < min || f.Length > max) throw new FormatException("expected " + min + (max > min ? ".." + max : "") + " numbers: '" + s + "'");
			return f;
		}

		// Plain values by type: numbers, bool, string (the rest of the line), Vector3 and Color as numbers.
		internal static object Value(Type t, string s)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			if (t == typeof(string) || t == typeof(object)) return s;
			if (t == typeof(int)) return int.Parse(s, ci);
			if (t == typeof(float)) return Float(s);
			if (t == typeof(bool)) return s == "1" || (s != "0" && bool.Parse(s));
			if (t == typeof(Vector3)) { float[] f = Need(s, 3, 3); return new Vector3(f[0], f[1], f[2]); }
			if (t == typeof(Color)) { float[] f = Need(s, 3, 4); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f); }
			throw new FormatException("can't read a " + t.Name + " from '" + s + "'");
		}
	}
}
