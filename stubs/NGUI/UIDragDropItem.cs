// Stands in for NGUI's UIDragDropItem.
using UnityEngine;

// An item the engine's OnDragStart/OnDrag/OnDragEnd messages drag (itself, or a copy when cloneOnDrag, which is
// destroyed on release); it calls OnDragDropStart, moves with the drag, and calls OnDragDropRelease with the
// object under the touch (UICamera.hoveredObject).
public class UIDragDropItem : MonoBehaviour
{
	public enum Restriction
	{
		None,
		Horizontal,
		Vertical,
		PressAndHold,
	}

	public Restriction restriction = Restriction.None;
	public bool cloneOnDrag = false;

	protected Transform mTrans;
	protected Transform mParent;
	protected Collider mCollider;
	protected UIButton mButton;
	protected UIDragScrollView mDragScrollView;
	protected UIGrid mGrid;
	protected bool mDragging = false;

	UIDragDropItem mClone;

	protected virtual void Start()
	{
		mTrans = transform;
		mCollider = GetComponent<Collider>();
		mButton = GetComponent<UIButton>();
		mDragScrollView = GetComponent<UIDragScrollView>();
	}

	// A drag along the restricted axis only becomes an item drag (otherwise the scroll view keeps it).
	protected virtual void OnDragStart()
	{
		if (!enabled)
			return;
		if (mTrans == null)
			Start();
		Vector2 delta = UICamera.currentTouch.totalDelta;
		if (restriction == Restriction.Horizontal && Mathf.Abs(delta.x) < Mathf.Abs(delta.y))
			return;
		if (restriction == Restriction.Vertical && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
			return;
		if (mDragScrollView != null)
			mDragScrollView.enabled = false;
		if (cloneOnDrag)
		{
			GameObject clone = NGUITools.AddChild(mTrans.parent.gameObject, gameObject);
			clone.transform.localPosition = mTrans.localPosition;
			clone.transform.localRotation = mTrans.localRotation;
			clone.transform.localScale = mTrans.localScale;
			UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
			item.Start();
			item.mDragging = true;
			item.OnDragDropStart();
			mClone = item;
			UICamera.currentTouch.pressed = clone;
		}
		else
		{
			mDragging = true;
			OnDragDropStart();
		}
	}

	// While a copy is dragged, the drag messages the item gets go on to the copy.
	protected virtual void OnDrag(Vector2 delta)
	{
		if (mClone != null)
		{
			mClone.OnDrag(delta);
			return;
		}
		if (!mDragging || !enabled)
			return;
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null && Screen.height > 0)
			delta *= (float)root.activeHeight / Screen.height;
		OnDragDropMove(new Vector3(delta.x, delta.y, 0f));
	}

	protected virtual void OnDragEnd()
	{
		if (mClone != null)
		{
			UIDragDropItem clone = mClone;
			mClone = null;
			clone.OnDragEnd();
			return;
		}
		if (!mDragging || !enabled)
			return;
		mDragging = false;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	protected virtual void OnDragDropStart()
	{
		if (mTrans == null)
			Start();
		if (mDragScrollView != null)
			mDragScrollView.enabled = false;
		if (mButton != null)
			mButton.isEnabled = false;
		else if (mCollider != null)
			mCollider.enabled = false;
		mParent = mTrans.parent;
		mGrid = mParent != null ? NGUITools.FindInParents<UIGrid>(mParent.gameObject) : null;
		Vector3 pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
		TweenPosition tp = GetComponent<TweenPosition>();
		if (tp != null)
			tp.enabled = false;
		SpringPosition sp = GetComponent<SpringPosition>();
		if (sp != null)
			sp.enabled = false;
		if (mGrid != null)
			mGrid.repositionNow = true;
	}

	protected virtual void OnDragDropMove(Vector3 delta)
	{
		mTrans.localPosition += delta;
	}

	// The item goes back under its parent (a dragged copy is destroyed) and the grid lays it out again.
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (!cloneOnDrag)
		{
			if (mButton != null)
				mButton.isEnabled = true;
			else if (mCollider != null)
				mCollider.enabled = true;
			if (mTrans.parent != mParent)
				mTrans.parent = mParent;
			if (mDragScrollView != null)
				mDragScrollView.enabled = true;
			mGrid = mParent != null ? NGUITools.FindInParents<UIGrid>(mParent.gameObject) : null;
			if (mGrid != null)
				mGrid.repositionNow = true;
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
