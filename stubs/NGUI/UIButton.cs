// Stands in for NGUI's UIButton.
using System.Collections.Generic;
using UnityEngine;

// A clickable widget; when the engine sends OnClick to its object, its onClick delegates run (with
// UIButton.current set); its state swaps the target sprite and colour.
public class UIButton : UIButtonColor
{
	public static UIButton current;

	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] string mNormalSprite;

	UISprite mSprite;
	bool mEnabledWithoutCollider = true;

	// Enabled when the component is, and its collider (if it has one) is.
	public override bool isEnabled
	{
		get
		{
			if (!enabled)
				return false;
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabledWithoutCollider;
		}
		set
		{
			if (isEnabled == value)
				return;
			Collider col = GetComponent<Collider>();
			if (col != null)
				col.enabled = value;
			else
				mEnabledWithoutCollider = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public string normalSprite
	{
		get
		{
			if (!mInitDone)
				OnInit();
			return mNormalSprite;
		}
		set
		{
			if (!mInitDone)
				OnInit();
			mNormalSprite = value;
			if (mState == State.Normal)
				SetSprite(value);
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		mSprite = mWidget as UISprite;
		if (mSprite != null && string.IsNullOrEmpty(mNormalSprite))
			mNormalSprite = mSprite.spriteName;
	}

	protected virtual void OnEnable()
	{
		if (!mInitDone)
			OnInit();
		if (!isEnabled)
			SetState(State.Disabled, true);
	}

	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}

	public override void SetState(State state, bool immediate)
	{
		base.SetState(state, immediate);
		switch (state)
		{
			case State.Normal: SetSprite(mNormalSprite); break;
			case State.Hover: SetSprite(hoverSprite); break;
			case State.Pressed: SetSprite(pressedSprite); break;
			case State.Disabled: SetSprite(disabledSprite); break;
		}
	}

	protected void SetSprite(string sp)
	{
		if (mSprite != null && !string.IsNullOrEmpty(sp) && mSprite.spriteName != sp)
			mSprite.spriteName = sp;
	}
}
