// Stands in for NGUI's UILabel.
using UnityEngine;

// A text widget that keeps its text and style, wraps the text into its rectangle and resizes by its overflow
// rule (measured with NGUIText's plain glyph widths; nothing is drawn).
public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
		Outline8,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	public enum Crispness
	{
		Never,
		OnDesktop,
		Always,
	}

	[SerializeField] UIFont mFont;
	[SerializeField] Font mTrueTypeFont;
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Vector2 mEffectDistance = Vector2.one;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] Crispness mKeepCrisp = Crispness.OnDesktop;
	[SerializeField] bool mApplyGradient = false;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
	[SerializeField] int mSpacingX = 0;
	[SerializeField] int mSpacingY = 0;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] bool mEncoding = true;

	string mProcessedText;
	int mPrintedSize;
	Vector2 mPrintedSizeV;

	public string text
	{
		get { return mText; }
		set
		{
			if (mText == value)
				return;
			mText = value ?? "";
			ProcessText();
		}
	}

	public UIFont font
	{
		get { return mFont; }
		set
		{
			if (mFont != value)
			{
				mFont = value;
				ProcessText();
			}
		}
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont != null ? mTrueTypeFont : (mFont != null ? mFont.dynamicFont : null); }
		set
		{
			if (mTrueTypeFont != value)
			{
				mTrueTypeFont = value;
				ProcessText();
			}
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			value = Mathf.Clamp(value, 0, 256);
			if (mFontSize != value)
			{
				mFontSize = value;
				ProcessText();
			}
		}
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { if (mEffectStyle != value) { mEffectStyle = value; MarkAsChanged(); } }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { if (mEffectColor != value) { mEffectColor = value; MarkAsChanged(); } }
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set { if (mEffectDistance != value) { mEffectDistance = value; MarkAsChanged(); } }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			if (mOverflow != value)
			{
				mOverflow = value;
				ProcessText();
			}
		}
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { if (mAlignment != value) { mAlignment = value; MarkAsChanged(); } }
	}

	public Crispness keepCrispWhenShrunk
	{
		get { return mKeepCrisp; }
		set { if (mKeepCrisp != value) { mKeepCrisp = value; MarkAsChanged(); } }
	}

	public bool applyGradient
	{
		get { return mApplyGradient; }
		set { if (mApplyGradient != value) { mApplyGradient = value; MarkAsChanged(); } }
	}

	public Color gradientTop
	{
		get { return mGradientTop; }
		set { if (mGradientTop != value) { mGradientTop = value; MarkAsChanged(); } }
	}

	public Color gradientBottom
	{
		get { return mGradientBottom; }
		set { if (mGradientBottom != value) { mGradientBottom = value; MarkAsChanged(); } }
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set
		{
			if (mSpacingY != value)
			{
				mSpacingY = value;
				ProcessText();
			}
		}
	}

	// The older names of the width and height.
	public int lineWidth
	{
		get { return width; }
		set
		{
			width = value;
			ProcessText();
		}
	}

	public int lineHeight
	{
		get { return height; }
		set
		{
			height = value;
			ProcessText();
		}
	}

	// Size of the laid-out text in local units.
	public Vector2 printedSize
	{
		get
		{
			// Every read lays the text out again and marks the widget changed; NGUI's UILabel only
			// reprocesses when the text or its settings have changed.
			ProcessText();
			return mPrintedSizeV;
		}
	}

	void SetupNGUIText(int size)
	{
		NGUIText.dynamicFont = trueTypeFont;
		NGUIText.fontSize = mFontSize;
		NGUIText.finalSize = size;
		NGUIText.spacingX = mSpacingX;
		NGUIText.spacingY = mSpacingY;
		NGUIText.maxLines = mMaxLineCount;
		NGUIText.encoding = mEncoding;
		NGUIText.regionWidth = mOverflow == Overflow.ResizeFreely ? 1000000 : mWidth;
		NGUIText.regionHeight = (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ? 1000000 : mHeight;
	}

	// Lays the text out in the rectangle: ShrinkContent lowers the size until it fits, ClampContent cuts it,
	// ResizeFreely and ResizeHeight grow the rectangle to the printed size.
	void ProcessText()
	{
		MarkAsChanged();
		int size = Mathf.Max(mFontSize, 1);
		string processed;
		SetupNGUIText(size);
		bool fits = NGUIText.WrapText(mText, out processed);
		if (mOverflow == Overflow.ShrinkContent)
		{
			while (!fits && size > 1)
			{
				--size;
				SetupNGUIText(size);
				fits = NGUIText.WrapText(mText, out processed);
			}
		}
		mProcessedText = processed;
		mPrintedSize = size;
		mPrintedSizeV = NGUIText.CalculatePrintedSize(processed);
		if (mOverflow == Overflow.ResizeFreely)
		{
			mWidth = Mathf.Max(minWidth, Mathf.RoundToInt(Mathf.Ceil(mPrintedSizeV.x)));
			mHeight = Mathf.Max(minHeight, Mathf.RoundToInt(Mathf.Ceil(mPrintedSizeV.y)));
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			mHeight = Mathf.Max(minHeight, Mathf.RoundToInt(Mathf.Ceil(mPrintedSizeV.y)));
		}
	}

	// The link ([url=...]text[/url]) under a world position, or null.
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		int index = GetCharacterIndexAtPosition(worldPos);
		if (index < 0)
			return null;
		string s = mProcessedText;
		int open = s.LastIndexOf("[url=", index < s.Length ? index : s.Length - 1);
		if (open < 0)
			return null;
		int close = s.IndexOf("[/url]", open);
		if (close >= 0 && index >= close)
			return null;
		int tagEnd = s.IndexOf(']', open);
		if (tagEnd < 0)
			return null;
		return s.Substring(open + 5, tagEnd - open - 5);
	}

	// Index into the processed text of the character under a world position, or -1.
	int GetCharacterIndexAtPosition(Vector3 worldPos)
	{
		ProcessText();
		if (string.IsNullOrEmpty(mProcessedText))
			return -1;
		Vector3 local = cachedTransform.InverseTransformPoint(worldPos);
		SetupNGUIText(mPrintedSize);
		Vector3[] corners = localCorners;
		float left = corners[0].x;
		float top = corners[1].y;
		float lineHeight = NGUIText.finalLineHeight;
		int lineIndex = Mathf.FloorToInt((top - local.y) / lineHeight);
		string[] lines = mProcessedText.Split('\n');
		if (lineIndex < 0 || lineIndex >= lines.Length)
			return -1;
		int start = 0;
		for (int i = 0; i < lineIndex; ++i)
			start += lines[i].Length + 1;
		string line = lines[lineIndex];
		float align = 0f;
		NGUIText.Alignment a = mAlignment;
		if (a == NGUIText.Alignment.Automatic)
			align = pivotOffset.x;
		else if (a == NGUIText.Alignment.Center)
			align = 0.5f;
		else if (a == NGUIText.Alignment.Right)
			align = 1f;
		float x = left + (mWidth - NGUIText.GetLineWidth(line)) * align;
		if (local.x < x)
			return -1;
		for (int i = 0; i < line.Length; )
		{
			int len = mEncoding ? NGUIText.ParseSymbol(line, i) : 0;
			if (len > 0)
			{
				i += len;
				continue;
			}
			x += NGUIText.GetGlyphWidth(line[i]) + NGUIText.spacingX;
			if (local.x < x)
				return start + i;
			++i;
		}
		return -1;
	}
}
