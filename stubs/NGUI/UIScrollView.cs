// Stands in for NGUI's UIScrollView.
using UnityEngine;

// Moves its panel's content (the object's position against the panel's clip offset) by drags, scroll bars or a
// reset to its content pivot, keeps it within the clip region, and sets its scroll bars.
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public enum ShowCondition
	{
		Always,
		OnlyIfNeeded,
		WhenDragging,
	}

	public Movement movement = Movement.Horizontal;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	Transform mTrans;
	UIPanel mPanel;
	bool mPressed = false;
	bool mDragStarted = false;
	bool mIgnoreCallbacks = false;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
				mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
				mTrans = transform;
			return mTrans;
		}
	}

	public bool isDragging { get { return mPressed && mDragStarted; } }

	// Bounds of the content in the scroll view's local space.
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(cachedTransform, cachedTransform); } }

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
	}

	// Whether the content is larger than the clip region along a direction it may move in.
	bool shouldMove
	{
		get
		{
			if (!disableDragIfFits)
				return true;
			UIPanel p = panel;
			if (p == null)
				return true;
			Vector4 clip = p.finalClipRegion;
			Bounds b = bounds;
			float hx = clip.z * 0.5f;
			float hy = clip.w * 0.5f;
			if (canMoveHorizontally && (b.min.x < clip.x - hx || b.max.x > clip.x + hx))
				return true;
			if (canMoveVertically && (b.min.y < clip.y - hy || b.max.y > clip.y + hy))
				return true;
			return false;
		}
	}

	void Start()
	{
		if (horizontalScrollBar != null)
			EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		if (verticalScrollBar != null)
			EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
		UpdateScrollbars(true);
	}

	void OnScrollBar()
	{
		if (!mIgnoreCallbacks)
			UpdatePosition();
	}

	// Moves the content so that its pivot corner lines up with the clip region.
	public void ResetPosition()
	{
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
		SetDragAmount(pv.x, 1f - pv.y, true);
	}

	// Moves the content to where the scroll bars' values say.
	public void UpdatePosition()
	{
		if (!mIgnoreCallbacks && (horizontalScrollBar != null || verticalScrollBar != null))
		{
			mIgnoreCallbacks = true;
			Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
			float x = horizontalScrollBar != null ? horizontalScrollBar.value : pv.x;
			float y = verticalScrollBar != null ? verticalScrollBar.value : 1f - pv.y;
			SetDragAmount(x, y, false);
			UpdateScrollbars(true);
			mIgnoreCallbacks = false;
		}
	}

	public void UpdateScrollbars() { UpdateScrollbars(true); }

	// Sets the scroll bars' values and sizes from where the content is within the clip region.
	public void UpdateScrollbars(bool recalculateBounds)
	{
		UIPanel p = panel;
		if (p == null || (horizontalScrollBar == null && verticalScrollBar == null))
			return;
		Bounds b = bounds;
		Vector4 clip = p.finalClipRegion;
		if (horizontalScrollBar != null && b.max.x > b.min.x)
		{
			float extents = clip.z * 0.5f;
			UpdateScrollbar(horizontalScrollBar, clip.x - extents - b.min.x, b.max.x - extents - clip.x, b.max.x - b.min.x, clip.z, false);
		}
		if (verticalScrollBar != null && b.max.y > b.min.y)
		{
			float extents = clip.w * 0.5f;
			UpdateScrollbar(verticalScrollBar, clip.y - extents - b.min.y, b.max.y - extents - clip.y, b.max.y - b.min.y, clip.w, true);
		}
	}

	void UpdateScrollbar(UIProgressBar bar, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
	{
		bool before = mIgnoreCallbacks;
		mIgnoreCallbacks = true;
		if (viewSize < contentSize)
		{
			contentMin = Mathf.Clamp01(contentMin / contentSize);
			contentMax = Mathf.Clamp01(contentMax / contentSize);
		}
		else
		{
			contentMin = Mathf.Clamp01(-contentMin / contentSize);
			contentMax = Mathf.Clamp01(-contentMax / contentSize);
		}
		float padding = contentMin + contentMax;
		bar.value = inverted ? (padding > 0.001f ? 1f - contentMin / padding : 0f) : (padding > 0.001f ? contentMin / padding : 1f);
		UIScrollBar sb = bar as UIScrollBar;
		if (sb != null)
			sb.barSize = 1f - padding;
		mIgnoreCallbacks = before;
	}

	// Places the content by fractions of its scrollable range (0 = left/top, 1 = right/bottom).
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null)
			return;
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y)
			return;
		Vector4 clip = p.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars)
		{
			Transform t = cachedTransform;
			Vector3 pos = t.localPosition;
			if (canMoveHorizontally)
				pos.x += clip.x - ox;
			if (canMoveVertically)
				pos.y += clip.y - oy;
			t.localPosition = pos;
		}
		if (canMoveHorizontally)
			clip.x = ox;
		if (canMoveVertically)
			clip.y = oy;
		Vector4 bcr = p.baseClipRegion;
		p.clipOffset = new Vector2(clip.x - bcr.x, clip.y - bcr.y);
		if (updateScrollbars)
			UpdateScrollbars(false);
	}

	// Moves the content by an offset in local space (the clip region keeps its place on screen).
	public void MoveRelative(Vector3 relative)
	{
		Transform t = cachedTransform;
		t.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			p.clipOffset = co;
		}
		UpdateScrollbars(false);
	}

	// Brings content that left the clip region back: at once, or springing there.
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel p = panel;
		if (p == null)
			return false;
		Bounds b = bounds;
		Vector3 constraint = p.CalculateConstrainOffset(b.min, b.max);
		if (!canMoveHorizontally)
			constraint.x = 0f;
		if (!canMoveVertically)
			constraint.y = 0f;
		if (constraint.sqrMagnitude > 0.1f)
		{
			if (!instant)
			{
				Vector3 pos = cachedTransform.localPosition + constraint;
				pos.x = Mathf.Round(pos.x);
				pos.y = Mathf.Round(pos.y);
				SpringPanel.Begin(gameObject, pos, 13f);
			}
			else
			{
				MoveRelative(constraint);
			}
			return true;
		}
		return false;
	}

	// A press starts or ends a drag; at its end the content springs back within the clip region.
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return;
		if (pressed && !shouldMove)
			return;
		mPressed = pressed;
		mDragStarted = false;
		if (pressed)
		{
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null)
				sp.enabled = false;
		}
		else if (restrictWithinPanel)
		{
			RestrictWithinBounds(false);
		}
	}

	// Moves the content by the current touch's delta (screen pixels in UI units), along the allowed directions.
	public void Drag()
	{
		if (!enabled || !mPressed || !gameObject.activeInHierarchy)
			return;
		mDragStarted = true;
		Vector2 delta = UICamera.currentTouch.delta;
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null && Screen.height > 0)
			delta *= (float)root.activeHeight / Screen.height;
		Vector3 offset = new Vector3(delta.x, delta.y, 0f);
		if (movement == Movement.Horizontal)
			offset.y = 0f;
		else if (movement == Movement.Vertical)
			offset.x = 0f;
		else if (movement == Movement.Custom)
			offset = new Vector3(offset.x * customMovement.x, offset.y * customMovement.y, 0f);
		MoveRelative(offset);
	}
}
