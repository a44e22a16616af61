// Stands in for the engine's GUI enums: TextAnchor, TextAlignment, FocusType and EventType.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight,
	}

	public enum TextAlignment
	{
		Left,
		Center,
		Right,
	}

	public enum FocusType
	{
		Native,
		Keyboard,
		Passive,
	}

	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		Used = 12,
		Ignore = 11,
		Register = 14,
		Select = 15,
		Cancel = 16,
	}
}
