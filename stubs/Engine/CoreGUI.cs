// Stand-in for the game engine (UnityEngine): immediate-mode GUI that records the labels and textures drawn in the frame (no drawing).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleAndCrop = 1,
		ScaleToFit = 2
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public class Font : Object
	{
	}

	public class GUIContent
	{
		public string text;

		public GUIContent() { text = ""; }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
		public bool richText = true;
		public bool wordWrap;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			richText = other.richText;
			wordWrap = other.wordWrap;
		}

		// Rough text extent: half the font size per character, 1.2 font sizes per line (rich-text tags don't count).
		public Vector2 CalcSize(GUIContent content)
		{
			string text = content == null || content.text == null ? "" : content.text;
			if (richText) text = Regex.Replace(text, "<[^>]*>", "");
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
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }
		public static void Label(Rect position, GUIContent content) { Label(position, content == null ? null : content.text); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Label(position, content); }

		public static void DrawTexture(Rect position, Texture image) { s_Textures.Add((image, position, color)); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { DrawTexture(position, image); }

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
