// Stands in for the engine's GUIUtility: control ids, keyboard focus and per-control state objects for a GUI that draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIUtility
	{
		static readonly Dictionary<int, object> stateObjects = new Dictionary<int, object>();
		static int lastId;

		public static int keyboardControl { get; set; }

		/// <summary>The clipboard; a host or test may put text in it.</summary>
		public static string systemCopyBuffer { get; set; } = string.Empty;
		public static bool hasModalWindow { get { return false; } }

		public static int GetControlID(FocusType focus)
		{
			return ++lastId;
		}

		public static object GetStateObject(Type t, int controlID)
		{
			object state;
			if (!stateObjects.TryGetValue(controlID, out state) || state.GetType() != t)
			{
				stateObjects[controlID] = state = Activator.CreateInstance(t);
			}
			return state;
		}

		public static Vector2 ScreenToGUIPoint(Vector2 screenPoint)
		{
			return new Vector2(screenPoint.x, Screen.height - screenPoint.y);
		}

		public static Vector2 GUIToScreenPoint(Vector2 guiPoint)
		{
			return new Vector2(guiPoint.x, Screen.height - guiPoint.y);
		}
	}
}
