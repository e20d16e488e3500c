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
		/// <summary>
		/// True whenever the renderer is enabled and active, with no camera involved; in Unity
		/// isVisible is true only while some camera sees the renderer.
		/// </summary>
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

		/// <summary>
		/// Taken from a collider's bounds, or from a box sized by the transform's scale, rather
		/// than from the mesh as Unity does.
		/// </summary>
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
		/// <summary>
		/// Ignores its arguments here, whereas Unity changes the blend shape's weight.
		/// </summary>
		public void SetBlendShapeWeight(int index, float value) { }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float widthMultiplier = 1f;

		public void Clear() { }
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Any name gives a shader, made on first request and reused after that; Unity's
		/// Shader.Find returns null for a shader it cannot find.
		/// </summary>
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

		public void SetFloat(string n, float v) { m_Floats[n] = v; }
		public void SetColor(string n, Color v) { m_Colors[n] = v; }
		public Color GetColor(string n) { Color v; return m_Colors.TryGetValue(n, out v) ? v : (n == "_Color" ? Color.white : Color.clear); }
		public void SetTexture(string n, Texture v) { m_Textures[n] = v; }
		public Texture GetTexture(string n) { Texture v; return m_Textures.TryGetValue(n, out v) ? v : null; }
		public void SetVector(string n, Vector4 v) { m_Vectors[n] = v; }
		public Vector4 GetVector(string n) { Vector4 v; return m_Vectors.TryGetValue(n, out v) ? v : (n == "_MainTex_ST" ? new Vector4(1f, 1f, 0f, 0f) : Vector4.zero); }

		/// <summary>
		/// Reports _Color and _MainTex for every material and other names only once they are set;
		/// Unity answers from the properties the shader declares.
		/// </summary>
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
		Default = 7
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}
	}

	public static class Graphics
	{
		/// <summary>
		/// Copies nothing here, unlike Unity.
		/// </summary>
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

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}

	public class Camera : Behaviour
	{
		public bool allowMSAA = true;
	}

	public static class QualitySettings
	{
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}

	public static class Cursor
	{
		public static bool visible = true;
	}

	// Log lines go to standard error so that standard output stays the host's.
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}
}
