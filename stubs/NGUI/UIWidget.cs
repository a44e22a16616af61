// Stands in for NGUI's UIWidget: a sized, coloured, pivoted rectangle that keeps what is set on it (nothing is drawn).
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	protected bool mChanged = true;
	UIDrawCall mDrawCall;
	UIPanel mPanel;

	public Color color
	{
		get { return mColor; }
		set
		{
			mColor = value;
			mChanged = true;
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			mColor.a = value;
			mChanged = true;
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				// The rectangle stays where it is: the position moves to the new pivot point.
				Vector3 before = PivotPoint(mPivot);
				mPivot = value;
				Vector3 after = PivotPoint(mPivot);
				Transform t = cachedTransform;
				Vector3 scale = t.localScale;
				t.localPosition += new Vector3((after.x - before.x) * scale.x, (after.y - before.y) * scale.y, 0f);
				mChanged = true;
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				mChanged = true;
			}
		}
	}

	public virtual int minWidth { get { return 2; } }

	public virtual int minHeight { get { return 2; } }

	public int width
	{
		get { return mWidth; }
		set
		{
			int w = Mathf.Max(value, minWidth);
			if (mWidth != w)
			{
				mWidth = w;
				mChanged = true;
			}
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			int h = Mathf.Max(value, minHeight);
			if (mHeight != h)
			{
				mHeight = h;
				mChanged = true;
			}
		}
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	// The draw call that renders this widget; none, as nothing is drawn.
	public UIDrawCall drawCall { get { return mDrawCall; } }

	// Corners in local space: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] localCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	Vector3 PivotPoint(Pivot p)
	{
		Vector2 offset = NGUIMath.GetPivotOffset(p);
		return new Vector3(offset.x * mWidth, offset.y * mHeight, 0f);
	}

	// The panel the widget belongs to: the nearest one up the hierarchy.
	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
				mPanel = UIPanel.Find(cachedTransform, false);
			return mPanel;
		}
	}

	public virtual void MarkAsChanged() { mChanged = true; }

	// After a move to another parent, the widget finds its panel again.
	public virtual void ParentHasChanged()
	{
		mPanel = null;
		MarkAsChanged();
	}

	// Snaps the position to whole pixels and the scale to one.
	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.z = Mathf.Round(pos.z);
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		t.localPosition = pos;
		t.localScale = new Vector3(Mathf.Sign(t.localScale.x), Mathf.Sign(t.localScale.y), 1f);
		mChanged = true;
	}

	// Places the widget so that its rectangle starts at (x, y) with the given size, in the parent's space.
	public void SetRect(float x, float y, float width, float height)
	{
		Vector2 offset = pivotOffset;
		float fx = Mathf.Lerp(x, x + width, offset.x);
		float fy = Mathf.Lerp(y, y + height, offset.y);
		this.width = Mathf.FloorToInt(width + 0.5f);
		this.height = Mathf.FloorToInt(height + 0.5f);
		Transform t = cachedTransform;
		t.localPosition = new Vector3(Mathf.Floor(fx + 0.5f), Mathf.Floor(fy + 0.5f), t.localPosition.z);
	}
}
