// Stand-in for the game engine (UnityEngine): renderers, materials, textures, meshes and other placeholders (no drawing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }

		// A renderer given no materials (data: "materials = res:A; res:B") has one default material.
		Material[] Mats
		{
			get
			{
				if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[] { new Material(Shader.Find("Standard")) };
				return m_Materials;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])Mats.Clone(); }
			set { m_Materials = value == null ? null : (Material[])value.Clone(); }
		}

		public Material sharedMaterial
		{
			get { return Mats[0]; }
			set { Material[] a = (Material[])Mats.Clone(); a[0] = value; m_Materials = a; }
		}

		// Like the engine: the first access makes this renderer its own copy.
		public Material material
		{
			get
			{
				Material m = Mats[0];
				if (m != null && m.m_Owner != GetInstanceID())
				{
					m = Own(m);
					Material[] a = (Material[])Mats.Clone();
					a[0] = m;
					m_Materials = a;
				}
				return m;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] a = (Material[])Mats.Clone();
				bool changed = false;
				for (int i = 0; i < a.Length; i++)
				{
					if (a[i] != null && a[i].m_Owner != GetInstanceID())
					{
						a[i] = Own(a[i]);
						changed = true;
					}
				}
				if (changed) m_Materials = a;
				return (Material[])a.Clone();
			}
			set { sharedMaterials = value; }
		}

		Material Own(Material m)
		{
			Material c = new Material(m);
			c.name = m.name + " (Instance)";
			c.m_Owner = GetInstanceID();
			return c;
		}

		public Bounds bounds
		{
			get
			{
				Collider c = GetComponent<Collider>();
				if (c != null) return c.bounds;
				return new Bounds(transform.position, Collider.AbsScale(transform));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Dictionary<int, float> m_Weights = new Dictionary<int, float>();

		public void SetBlendShapeWeight(int index, float value)
		{
			Dictionary<int, float> w = new Dictionary<int, float>(m_Weights);
			w[index] = value;
			m_Weights = w;
		}

		public float GetBlendShapeWeight(int index)
		{
			float v;
			return m_Weights.TryGetValue(index, out v) ? v : 0f;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float widthMultiplier = 1f;
		public bool emitting = true;

		public void Clear() { }
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		internal int m_Owner;
		Shader m_Shader;
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

		public Material(Shader shader)
		{
			m_Shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			name = source.name;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public Vector2 mainTextureScale
		{
			get { Vector4 v = GetVector("_MainTex_ST"); return new Vector2(v.x, v.y); }
			set { Vector4 v = GetVector("_MainTex_ST"); SetVector("_MainTex_ST", new Vector4(value.x, value.y, v.z, v.w)); }
		}

		public Vector2 mainTextureOffset
		{
			get { Vector4 v = GetVector("_MainTex_ST"); return new Vector2(v.z, v.w); }
			set { Vector4 v = GetVector("_MainTex_ST"); SetVector("_MainTex_ST", new Vector4(v.x, v.y, value.x, value.y)); }
		}

		public void SetFloat(string n, float v) { m_Floats[n] = v; }
		public float GetFloat(string n) { float v; return m_Floats.TryGetValue(n, out v) ? v : 0f; }
		public void SetInt(string n, int v) { m_Floats[n] = v; }
		public int GetInt(string n) { return (int)GetFloat(n); }
		public void SetColor(string n, Color v) { m_Colors[n] = v; }
		public Color GetColor(string n) { Color v; return m_Colors.TryGetValue(n, out v) ? v : (n == "_Color" ? Color.white : Color.clear); }
		public void SetTexture(string n, Texture v) { m_Textures[n] = v; }
		public Texture GetTexture(string n) { Texture v; return m_Textures.TryGetValue(n, out v) ? v : null; }
		public void SetVector(string n, Vector4 v) { m_Vectors[n] = v; }
		public Vector4 GetVector(string n) { Vector4 v; return m_Vectors.TryGetValue(n, out v) ? v : (n == "_MainTex_ST" ? new Vector4(1f, 1f, 0f, 0f) : Vector4.zero); }

		public bool HasProperty(string n)
		{
			return n == "_Color" || n == "_MainTex" || m_Floats.ContainsKey(n) || m_Colors.ContainsKey(n) || m_Textures.ContainsKey(n) || m_Vectors.ContainsKey(n);
		}
	}

	public class Texture : Object
	{
		int m_Width = 64;
		int m_Height = 64;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Default = 7
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTextureFormat format;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public bool Create() { return true; }
		public void Release() { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public int vertexCount { get { return m_Vertices.Length; } }

		public Bounds bounds
		{
			get
			{
				if (m_Vertices.Length == 0) return new Bounds();
				Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
				foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
				return b;
			}
		}
	}

	public class MeshFilter : Component
	{
		// Data line "vertices = x y z; x y z" gives the mesh; none = a unit cube's corners.
		Vector3[] vertices;
		Mesh m_Mesh;

		public Mesh sharedMesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = new Mesh();
					m_Mesh.name = gameObject.name;
					if (vertices != null) m_Mesh.vertices = vertices;
					else
					{
						List<Vector3> c = new List<Vector3>();
						for (int i = 0; i < 8; i++) c.Add(new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f));
						m_Mesh.vertices = c.ToArray();
					}
				}
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}

		public Mesh mesh { get { return sharedMesh; } set { m_Mesh = value; } }
	}

	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
		public float range = 10f;
	}

	public class Camera : Behaviour
	{
		public bool allowMSAA = true;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (c.enabled && c.gameObject.activeInHierarchy) return c;
				}
				return null;
			}
		}
	}

	public static class QualitySettings
	{
		static int s_Level = 2;
		public static int vSyncCount = 1;
		public static int antiAliasing;

		public static void SetQualityLevel(int index) { s_Level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = index; }
		public static int GetQualityLevel() { return s_Level; }
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public static class Cursor
	{
		public static bool visible = true;
		public static CursorLockMode lockState = CursorLockMode.None;
	}

	// Log lines go to standard error so that standard output stays the host's.
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void Log(object message, Object context) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogFormat(string format, params object[] args) { Console.Error.WriteLine(string.Format(format, args)); }
		public static void LogException(Exception e) { Console.Error.WriteLine(e); }
	}
}
