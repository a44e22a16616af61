// Stands in for the engine's GUIStyle and GUIStyleState: the look of a control, kept; sizes measured at a fixed glyph size.
using System;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public sealed class GUIStyle
	{
		public static readonly GUIStyle none = new GUIStyle();

		public GUIStyle()
		{
			name = string.Empty;
		}

		/// <summary>
		/// The copy shares the original's GUIStyleState and RectOffset objects, so changing the
		/// copy's normal.textColor changes the original too. Unity gives the copy its own.
		/// </summary>
		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = other.normal;
			hover = other.hover;
			active = other.active;
			contentOffset = other.contentOffset;
			alignment = other.alignment;
			fontSize = other.fontSize;
			padding = other.padding;
			margin = other.margin;
			overflow = other.overflow;
			wordWrap = other.wordWrap;
		}

		public string name { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public Vector2 contentOffset { get; set; }
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public RectOffset padding { get; set; } = new RectOffset();
		public RectOffset margin { get; set; } = new RectOffset();
		public RectOffset overflow { get; set; } = new RectOffset();
		public bool wordWrap { get; set; }

		float Glyph { get { return fontSize > 0 ? fontSize : 13f; } }

		/// <summary>The text's size with padding, each character taken as 0.6 of the font size wide.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content != null && content.text != null ? content.text : string.Empty).Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Math.Max(longest, line.Length);
			}
			return new Vector2(longest * Glyph * 0.6f + padding.left + padding.right, lines.Length * Glyph * 1.2f + padding.top + padding.bottom);
		}

		/// <summary>The height the text takes when wrapped at width.</summary>
		public float CalcHeight(GUIContent content, float width)
		{
			Vector2 size = CalcSize(content);
			float inner = Math.Max(width - padding.left - padding.right, 1f);
			float textWidth = size.x - padding.left - padding.right;
			int rows = wordWrap ? Math.Max(1, (int)Math.Ceiling(textWidth / inner)) : 1;
			return (size.y - padding.top - padding.bottom) * rows + padding.top + padding.bottom;
		}

		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
		{
			maxWidth = CalcSize(content).x;
			minWidth = wordWrap ? Glyph * 0.6f + padding.left + padding.right : maxWidth;
		}

		public static implicit operator GUIStyle(string str)
		{
			return GUI.skin.GetStyle(str);
		}
	}
}
