// Stands in for NGUI's UIProgressBar: a 0..1 value that fills its foreground widget and runs onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;
	public Transform thumb;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;

	public UIWidget foregroundWidget
	{
		get { return mFG; }
		set
		{
			if (mFG != value)
			{
				mFG = value;
				ForceUpdate();
			}
		}
	}

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue != val)
			{
				mValue = val;
				ForceUpdate();
				if (enabled && gameObject.activeInHierarchy)
				{
					UIProgressBar before = current;
					current = this;
					try
					{
						EventDelegate.Execute(onChange);
					}
					finally
					{
						current = before;
					}
				}
			}
		}
	}

	// Shows the value on the foreground: a filled sprite's fill amount.
	public virtual void ForceUpdate()
	{
		UIBasicSprite sprite = mFG as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
			sprite.fillAmount = mValue;
	}

	// The end of a press on the bar ends a drag of its value.
	protected virtual void OnPress(bool isPressed)
	{
		if (!isPressed && onDragFinished != null)
			onDragFinished();
	}
}
