// Stands in for NGUI's UIAnchor.
using UnityEngine;

// Each Update places the object at a side or corner of the screen (or of a container widget), plus a relative
// and a pixel offset; with runOnlyOnce it does so once and disables itself.
public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Camera uiCamera = null;
	public GameObject container = null;
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;

	void Update()
	{
		Transform t = transform;
		UIWidget widget = container != null ? container.GetComponent<UIWidget>() : null;
		Transform space;
		float x0, y0, w, h;
		if (widget != null)
		{
			// The container's rectangle, in the container's local space.
			Vector3[] corners = widget.localCorners;
			space = widget.cachedTransform;
			x0 = corners[0].x;
			y0 = corners[0].y;
			w = widget.width;
			h = widget.height;
		}
		else
		{
			// The screen in UI units, centred on the root.
			UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
			float scale = root != null && Screen.height > 0 ? (float)root.activeHeight / Screen.height : 1f;
			w = Screen.width * scale;
			h = Screen.height * scale;
			x0 = -w * 0.5f;
			y0 = -h * 0.5f;
			space = root != null ? root.transform : t.parent;
		}

		float fx = 0.5f;
		float fy = 0.5f;
		if (side == Side.Left || side == Side.TopLeft || side == Side.BottomLeft) fx = 0f;
		else if (side == Side.Right || side == Side.TopRight || side == Side.BottomRight) fx = 1f;
		if (side == Side.Bottom || side == Side.BottomLeft || side == Side.BottomRight) fy = 0f;
		else if (side == Side.Top || side == Side.TopLeft || side == Side.TopRight) fy = 1f;

		Vector3 local = new Vector3(
			x0 + w * (fx + relativeOffset.x) + pixelOffset.x,
			y0 + h * (fy + relativeOffset.y) + pixelOffset.y,
			0f);
		if (space != null)
		{
			Vector3 world = space.TransformPoint(local);
			Vector3 pos = t.parent != null ? t.parent.InverseTransformPoint(world) : world;
			pos.z = t.localPosition.z;
			t.localPosition = pos;
		}
		else
		{
			local.z = t.localPosition.z;
			t.localPosition = local;
		}
		if (runOnlyOnce)
			enabled = false;
	}
}
