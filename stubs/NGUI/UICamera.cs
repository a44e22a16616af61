// Stands in for NGUI's UICamera.
using UnityEngine;

// The input state shared by the UI (last touch, current touch, dragging, focus). Nothing is raycast here: events
// reach widgets as the engine's SendMessage("OnClick"/"OnPress"/...) calls.
public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static Vector2 lastTouchPosition = Vector2.zero;
	public static Vector3 lastWorldPosition = Vector3.zero;
	public static Camera currentCamera = null;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static GameObject hoveredObject;
	public static bool isDragging = false;
	public static bool inputHasFocus = false;

	public bool allowMultiTouch = true;

	void Awake()
	{
		if (currentCamera == null)
			currentCamera = GetComponent<Camera>();
	}
}
