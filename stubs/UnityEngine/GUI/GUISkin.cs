// Stands in for the engine's GUISkin: the styles of the built-in controls, found by name.
using System;

namespace UnityEngine
{
	public sealed class GUISkin : Object
	{
		public GUISkin()
		{
			name = "default";
		}

		public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
		public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
		public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
		public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
		public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };

		/// <summary>The style of that name (any case), or an empty style.</summary>
		public GUIStyle GetStyle(string styleName)
		{
			foreach (GUIStyle style in new[] { box, button, label, window, verticalScrollbar })
			{
				if (string.Equals(style.name, styleName, StringComparison.OrdinalIgnoreCase))
				{
					return style;
				}
			}
			return GUIStyle.none;
		}
	}
}
