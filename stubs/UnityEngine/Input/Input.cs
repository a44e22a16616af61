// Stands in for the engine's Input: nothing is pressed unless a host or test calls Press for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// key -> the frame it was pressed on; it is held during that frame and released the next.
		static readonly Dictionary<KeyCode, int> pressed = new Dictionary<KeyCode, int>();
		static readonly Gyroscope gyroscope = new Gyroscope();

		/// <summary>Presses a key (or KeyCode.Mouse0 + n for a mouse button) for the current frame.</summary>
		public static void Press(KeyCode key)
		{
			pressed[key] = Time.frameCount;
		}

		static bool Held(KeyCode key)
		{
			int frame;
			return pressed.TryGetValue(key, out frame) && frame == Time.frameCount;
		}

		static bool Released(KeyCode key)
		{
			int frame;
			return pressed.TryGetValue(key, out frame) && frame == Time.frameCount - 1;
		}

		public static bool GetKey(KeyCode key) { return Held(key); }
		public static bool GetKeyDown(KeyCode key) { return Held(key); }
		public static bool GetKeyUp(KeyCode key) { return Released(key); }
		public static bool GetMouseButtonDown(int button) { return Held(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return Released(KeyCode.Mouse0 + button); }

		public static float GetAxis(string axisName) { return 0f; }
		public static string[] GetJoystickNames() { return new string[0]; }

		public static Vector3 mousePosition { get; set; }
		public static bool touchSupported { get { return false; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static Gyroscope gyro { get { return gyroscope; } }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Vector3 gravity { get { return Vector3.zero; } }
	}
}
