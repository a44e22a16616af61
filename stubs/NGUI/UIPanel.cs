// Stands in for NGUI's UIPanel: the container of widgets with depth, alpha and a clip region that scroll views move.
using UnityEngine;

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	public OnClippingMoved onClipMove;

	public int startingRenderQueue = 3000;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	// Clip region as (center x, center y, width, height) in local space, before the offset.
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set
		{
			if (mClipRange != value)
			{
				mClipRange = value;
				if (onClipMove != null)
					onClipMove(this);
			}
		}
	}

	// Shift of the clip region; scroll views move it against the panel's own position.
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset != value)
			{
				mClipOffset = value;
				if (onClipMove != null)
					onClipMove(this);
			}
		}
	}

	// The older form: the clip region with its offset applied.
	public Vector4 clipRange
	{
		get { return finalClipRegion; }
		set { baseClipRegion = new Vector4(value.x - mClipOffset.x, value.y - mClipOffset.y, value.z, value.w); }
	}

	public Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}

	public float width { get { return GetViewSize().x; } }

	public float height { get { return GetViewSize().y; } }

	bool hasClipping { get { return mClipRange.z > 0f && mClipRange.w > 0f; } }

	// Size of the visible area: the clip region, or the screen in UI units.
	public Vector2 GetViewSize()
	{
		if (hasClipping)
			return new Vector2(mClipRange.z, mClipRange.w);
		Vector2 size = new Vector2(Screen.width, Screen.height);
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null && Screen.height > 0)
			size *= (float)root.activeHeight / Screen.height;
		return size;
	}

	// Offset that brings the rectangle [min, max] within the clip region (a larger one is kept covering it).
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		Vector2 minArea = new Vector2(cr.x - hx, cr.y - hy);
		Vector2 maxArea = new Vector2(cr.x + hx, cr.y + hy);
		float contentX = max.x - min.x;
		float contentY = max.y - min.y;
		if (contentX > cr.z)
		{
			float diff = contentX - cr.z;
			minArea.x -= diff;
			maxArea.x += diff;
		}
		if (contentY > cr.w)
		{
			float diff = contentY - cr.w;
			minArea.y -= diff;
			maxArea.y += diff;
		}
		Vector3 offset = Vector3.zero;
		if (min.x < minArea.x) offset.x += minArea.x - min.x;
		if (max.x > maxArea.x) offset.x -= max.x - maxArea.x;
		if (min.y < minArea.y) offset.y += minArea.y - min.y;
		if (max.y > maxArea.y) offset.y -= max.y - maxArea.y;
		return offset;
	}

	public void SetRect(float x, float y, float width, float height)
	{
		int w = Mathf.FloorToInt(width + 0.5f);
		int h = Mathf.FloorToInt(height + 0.5f);
		w = (w >> 1) << 1;
		h = (h >> 1) << 1;
		if (w < 2) w = 2;
		if (h < 2) h = 2;
		baseClipRegion = new Vector4(Mathf.Floor(x + 0.5f), Mathf.Floor(y + 0.5f), w, h);
	}

	// Marks every widget of the panel as changed.
	public void Refresh()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			w.MarkAsChanged();
	}

	// The panel the transform belongs to (the nearest one up the hierarchy); one is added if asked and none exists.
	public static UIPanel Find(Transform trans, bool createIfMissing)
	{
		return Find(trans, createIfMissing, trans != null ? trans.gameObject.layer : 0);
	}

	// As above; a panel that is added takes the given layer.
	public static UIPanel Find(Transform trans, bool createIfMissing, int layer)
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			UIPanel p = t.GetComponent<UIPanel>();
			if (p != null)
				return p;
		}
		if (createIfMissing && trans != null)
		{
			trans.gameObject.layer = layer;
			return trans.gameObject.AddComponent<UIPanel>();
		}
		return null;
	}
}
