// Stands in for the engine's immediate-mode GUI: nothing is drawn or clicked; controls return their input unchanged.
namespace UnityEngine
{
	public class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin currentSkin;
		static string nextControlName;
		static string focused = string.Empty;

		public static GUISkin skin
		{
			get { return currentSkin ?? (currentSkin = new GUISkin()); }
			set { currentSkin = value; }
		}

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static int depth { get; set; }
		public static bool enabled { get; set; } = true;

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, GUIContent content) { }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { }

		/// <summary>
		/// Every button overload here returns false. Unity returns true on the frame the button is
		/// clicked.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return false; }
		public static bool Button(Rect position, Texture image) { return false; }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return false; }
		public static bool RepeatButton(Rect position, string text) { return false; }
		public static bool RepeatButton(Rect position, string text, GUIStyle style) { return false; }
		public static bool RepeatButton(Rect position, GUIContent content, GUIStyle style) { return false; }

		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend = true) { }

		public static void BeginGroup(Rect position) { }
		public static void BeginGroup(Rect position, GUIStyle style) { }
		public static void EndGroup() { }

		/// <summary>
		/// Returns clientRect at once and never calls func. Unity calls the window function and can
		/// return a dragged rectangle.
		/// </summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return clientRect; }
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return clientRect; }
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style) { return clientRect; }
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }

		/// <summary>Names the next control so FocusControl can focus it.</summary>
		public static void SetNextControlName(string name)
		{
			nextControlName = name;
		}

		/// <summary>
		/// Stores any name, even one that no control was given. Unity reports only a control that
		/// actually holds focus.
		/// </summary>
		public static void FocusControl(string name)
		{
			focused = name ?? string.Empty;
		}

		public static string GetNameOfFocusedControl()
		{
			return focused;
		}
	}
}
