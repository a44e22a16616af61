// Stands in for NGUI's UIScrollBar.
using UnityEngine;

// A slider whose bar size shows how much of a scroll view's content is visible; scrollValue is the older name of
// its value.
public class UIScrollBar : UISlider
{
	[SerializeField] protected float mSize = 1f;

	public float scrollValue
	{
		get { return value; }
		set { this.value = value; }
	}

	public float barSize
	{
		get { return mSize; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mSize != val)
			{
				mSize = val;
				ForceUpdate();
			}
		}
	}
}
