// Stands in for NGUI's TypewriterEffect.
using System.Collections.Generic;
using UnityEngine;

// Reveals its label's text a character at a time (charsPerSecond, extra delays after sentence ends and new
// lines) on the frame loop, and runs onFinished when all of it shows.
public class TypewriterEffect : MonoBehaviour
{
	public static TypewriterEffect current;

	public int charsPerSecond = 20;
	public float delayOnPeriod = 0f;
	public float delayOnNewLine = 0f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	protected UILabel mLabel;
	protected string mFullText = "";
	protected int mCurrentOffset = 0;
	protected float mNextChar = 0f;
	protected bool mReset = true;
	protected bool mActive = false;

	public bool isActive { get { return mActive; } }

	// Starts typing the label's current text again from its first character.
	public void ResetToBeginning()
	{
		Finish();
		mReset = true;
		mActive = true;
		mNextChar = 0f;
		mCurrentOffset = 0;
		Update();
	}

	// Shows the whole text at once and runs onFinished.
	public void Finish()
	{
		if (!mActive)
			return;
		mActive = false;
		if (!mReset && mLabel != null)
		{
			mCurrentOffset = mFullText.Length;
			mLabel.text = mFullText;
		}
		RunFinished();
	}

	protected virtual void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	protected virtual void Update()
	{
		if (!mActive)
			return;
		if (mReset)
		{
			mCurrentOffset = 0;
			mNextChar = 0f;
			mReset = false;
			mLabel = GetComponent<UILabel>();
			mFullText = mLabel != null ? mLabel.text : "";
			if (mLabel != null)
				mLabel.text = "";
		}
		if (mLabel == null)
		{
			mActive = false;
			return;
		}
		float now = RealTime.time;
		while (mCurrentOffset < mFullText.Length && mNextChar <= now)
		{
			int lastOffset = mCurrentOffset;
			charsPerSecond = Mathf.Max(1, charsPerSecond);
			// Encoding tags appear whole, with the character after them.
			int len;
			while ((len = NGUIText.ParseSymbol(mFullText, mCurrentOffset)) > 0)
				mCurrentOffset += len;
			++mCurrentOffset;
			if (mCurrentOffset > mFullText.Length)
				break;
			float delay = 1f / charsPerSecond;
			char c = lastOffset < mFullText.Length ? mFullText[lastOffset] : '\n';
			if (c == '\n')
				delay += delayOnNewLine;
			else if (lastOffset + 1 == mFullText.Length || mFullText[lastOffset + 1] <= ' ')
			{
				if (c == '.' || c == '!' || c == '?')
					delay += delayOnPeriod;
			}
			mNextChar = mNextChar == 0f ? now + delay : mNextChar + delay;
			mLabel.text = mFullText.Substring(0, Mathf.Min(mCurrentOffset, mFullText.Length));
		}
		if (mCurrentOffset >= mFullText.Length)
		{
			mLabel.text = mFullText;
			mActive = false;
			RunFinished();
		}
	}

	void RunFinished()
	{
		TypewriterEffect before = current;
		current = this;
		try
		{
			EventDelegate.Execute(onFinished);
		}
		finally
		{
			current = before;
		}
	}
}
