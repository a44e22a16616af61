// Stands in for NGUI's UIToggle.
using System.Collections.Generic;
using UnityEngine;

// An on/off value flipped by the engine's OnClick; in a group only one is on. A change runs onChange (with
// UIToggle.current set).
public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = true;
	bool mStarted = false;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
				startsActive = value;
			else if (group == 0 || value || optionCanBeNone)
				Set(value);
		}
	}

	protected virtual void OnEnable() { list.Add(this); }

	protected virtual void OnDisable() { list.Remove(this); }

	protected virtual void Start()
	{
		if (mStarted)
			return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	protected virtual void OnClick()
	{
		if (enabled)
			value = !value;
	}

	protected void Set(bool state)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (activeSprite != null)
				activeSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mIsActive == state)
			return;
		if (group != 0 && state)
		{
			foreach (UIToggle t in list.ToArray())
				if (t != this && t.group == group)
					t.Set(false);
		}
		mIsActive = state;
		// The sprite's alpha is set at once here; NGUI's UIToggle fades it with a short TweenAlpha
		// unless instantTween is set or the toggle is inactive.
		if (activeSprite != null)
			activeSprite.alpha = state ? 1f : 0f;
		UIToggle before = current;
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
