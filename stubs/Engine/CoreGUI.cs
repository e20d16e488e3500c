// Stand-in for the game engine (UnityEngine): immediate-mode GUI that records the labels and textures drawn in the frame (no drawing).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill = 0
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		LowerRight = 8
	}

	public class Font : Object
	{
	}

	public class GUIContent
	{
		public string text;

		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;

		public GUIStyle() { }

		// Rough text extent: half the font size per character, 1.2 font sizes per line (rich-text tags don't count).
		public Vector2 CalcSize(GUIContent content)
		{
			string text = content == null || content.text == null ? "" : content.text;
			text = Regex.Replace(text, "<[^>]*>", "");
			float size = fontSize > 0 ? fontSize : 13f;
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			return new Vector2(longest * size * 0.5f, lines.Length * size * 1.2f);
		}
	}

	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		internal static readonly List<string> s_Labels = new List<string>();
		internal static readonly List<(Texture image, Rect position, Color color)> s_Textures = new List<(Texture, Rect, Color)>();

		public static int depth { get; set; }
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static GUISkin skin { get; set; } = new GUISkin();

		// Each OnGUI starts with the default colour and matrix.
		internal static void BeginCall()
		{
			color = Color.white;
			matrix = Matrix4x4.identity;
		}

		public static void Label(Rect position, string text) { if (!string.IsNullOrEmpty(text)) s_Labels.Add(text); }

		public static void DrawTexture(Rect position, Texture image) { s_Textures.Add((image, position, color)); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }

		internal static void Reset()
		{
			s_Labels.Clear();
			s_Textures.Clear();
			depth = 0;
			color = Color.white;
			matrix = Matrix4x4.identity;
			skin = new GUISkin();
		}
	}
}
