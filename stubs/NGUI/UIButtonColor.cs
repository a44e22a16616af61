// Stands in for NGUI's UIButtonColor.
using UnityEngine;

// Tints the target widget by state (normal, hover, pressed, disabled) when the engine sends OnHover/OnPress to
// the object.
public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	protected Color mColor = Color.white;
	protected bool mInitDone = false;
	protected UIWidget mWidget;
	protected State mState = State.Normal;

	public Color defaultColor
	{
		get
		{
			if (!mInitDone)
				OnInit();
			return mColor;
		}
		set
		{
			if (!mInitDone)
				OnInit();
			mColor = value;
			if (mState == State.Normal)
				UpdateColor(true);
		}
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected virtual void Awake()
	{
		if (!mInitDone)
			OnInit();
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null)
			tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		if (mWidget != null)
			mColor = mWidget.color;
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled)
		{
			if (!mInitDone)
				OnInit();
			SetState(isOver ? State.Hover : State.Normal, false);
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled)
		{
			if (!mInitDone)
				OnInit();
			SetState(isPressed ? State.Pressed : State.Normal, false);
		}
	}

	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone)
			OnInit();
		if (mState != state)
		{
			mState = state;
			UpdateColor(instant);
		}
	}

	// Applies the state's colour to the target widget, at once or through a colour tween.
	public void UpdateColor(bool instant)
	{
		if (tweenTarget == null)
			return;
		Color c;
		switch (mState)
		{
			case State.Hover: c = hover; break;
			case State.Pressed: c = pressed; break;
			case State.Disabled: c = disabledColor; break;
			default: c = mColor; break;
		}
		// With no UIWidget on the target nothing changes here; NGUI's UIButtonColor starts a
		// TweenColor on the target in either case and, when instant, jumps it to the end.
		if (instant || duration <= 0f)
		{
			TweenColor tc = tweenTarget.GetComponent<TweenColor>();
			if (tc != null)
				tc.enabled = false;
			if (mWidget != null)
				mWidget.color = c;
		}
		else if (mWidget != null)
		{
			TweenColor.Begin(tweenTarget, duration, c);
		}
	}
}
