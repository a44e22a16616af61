// Stands in for NGUI's NGUIText.
using System.Text;
using UnityEngine;

// The shared text settings and the line wrapping, measured with plain glyph widths (half the font size for
// narrow characters, the full size for wide ones) as nothing is rendered.
public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	public static Font dynamicFont;
	public static int fontSize = 16;
	public static int finalSize = 0;
	public static float spacingX = 0f;
	public static float spacingY = 0f;
	public static int maxLines = 0;
	public static int regionWidth = 1000000;
	public static int regionHeight = 1000000;
	public static bool encoding = false;

	public static float finalLineHeight { get { return finalSize + spacingY; } }

	public static bool IsWide(char ch)
	{
		return ch >= 0x2E80;
	}

	public static float GetGlyphWidth(char ch)
	{
		if (ch == '\n' || ch == '\r')
			return 0f;
		return IsWide(ch) ? finalSize : finalSize * 0.5f;
	}

	// Length of an encoding tag starting at index ([ff0000], [-], [b], [url=...], [/url], ...), or 0.
	public static int ParseSymbol(string text, int index)
	{
		if (index >= text.Length || text[index] != '[')
			return 0;
		int close = text.IndexOf(']', index + 1);
		if (close < 0)
			return 0;
		string tag = text.Substring(index + 1, close - index - 1);
		int len = close - index + 1;
		switch (tag)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "c": case "/c": case "sub": case "/sub": case "sup": case "/sup": case "/url":
				return len;
		}
		if (tag.StartsWith("url="))
			return len;
		if ((tag.Length == 6 || tag.Length == 8) && IsHex(tag))
			return len;
		return 0;
	}

	static bool IsHex(string s)
	{
		foreach (char c in s)
			if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F')))
				return false;
		return true;
	}

	// The text without its encoding tags.
	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text) || !encoding)
			return text;
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			int len = ParseSymbol(text, i);
			if (len > 0)
			{
				i += len;
				continue;
			}
			sb.Append(text[i++]);
		}
		return sb.ToString();
	}

	// Width of one line, tags left out.
	public static float GetLineWidth(string line)
	{
		float x = 0f;
		bool first = true;
		for (int i = 0; i < line.Length; )
		{
			int len = encoding ? ParseSymbol(line, i) : 0;
			if (len > 0)
			{
				i += len;
				continue;
			}
			float w = GetGlyphWidth(line[i++]);
			x += first ? w : w + spacingX;
			first = false;
		}
		return x;
	}

	// Size of the text as printed: its widest line by its line count.
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text))
			return Vector2.zero;
		string[] lines = text.Split('\n');
		float width = 0f;
		foreach (string line in lines)
			width = Mathf.Max(width, GetLineWidth(line));
		float height = lines.Length * finalSize + (lines.Length - 1) * spacingY;
		return new Vector2(width, height);
	}

	// Breaks the text into lines that fit regionWidth (at spaces where a word allows it), keeping at most
	// maxLines lines and as many as regionHeight holds. Returns whether the whole text fits.
	public static bool WrapText(string text, out string finalText)
	{
		if (finalSize == 0)
			finalSize = fontSize;
		if (regionWidth < 1 || regionHeight < 1 || finalLineHeight < 1f)
		{
			finalText = "";
			return false;
		}
		if (string.IsNullOrEmpty(text))
		{
			finalText = "";
			return true;
		}
		int maxLineCount = maxLines > 0 ? maxLines : 1000000;
		float byHeight = (regionHeight + spacingY) / finalLineHeight;
		maxLineCount = Mathf.Min(maxLineCount, Mathf.FloorToInt(byHeight + 0.01f));
		if (maxLineCount <= 0)
		{
			finalText = "";
			return false;
		}

		StringBuilder sb = new StringBuilder(text.Length + 8);
		int lineCount = 1;
		float x = 0f;
		int lastSpace = -1;
		bool fits = true;
		for (int i = 0; i < text.Length; ++i)
		{
			char ch = text[i];
			if (ch == '\r')
				continue;
			if (ch == '\n')
			{
				if (lineCount == maxLineCount)
				{
					fits = false;
					break;
				}
				sb.Append('\n');
				++lineCount;
				x = 0f;
				lastSpace = -1;
				continue;
			}
			int len = encoding ? ParseSymbol(text, i) : 0;
			if (len > 0)
			{
				sb.Append(text, i, len);
				i += len - 1;
				continue;
			}
			float w = GetGlyphWidth(ch) + (x > 0f ? spacingX : 0f);
			if (x > 0f && x + w > regionWidth)
			{
				if (lineCount == maxLineCount)
				{
					fits = false;
					break;
				}
				++lineCount;
				if (ch == ' ')
				{
					sb.Append('\n');
					x = 0f;
					lastSpace = -1;
					continue;
				}
				if (lastSpace >= 0 && !IsWide(ch))
				{
					// The word that does not fit moves to the new line.
					sb[lastSpace] = '\n';
					x = GetLineWidth(sb.ToString(lastSpace + 1, sb.Length - lastSpace - 1));
					w = GetGlyphWidth(ch) + (x > 0f ? spacingX : 0f);
				}
				else
				{
					sb.Append('\n');
					x = 0f;
					w = GetGlyphWidth(ch);
				}
				lastSpace = -1;
			}
			sb.Append(ch);
			x += w;
			if (ch == ' ')
				lastSpace = sb.Length - 1;
		}
		// A line cut short ends without the spaces before the cut.
		if (!fits)
		{
			int end = sb.Length;
			while (end > 0 && sb[end - 1] == ' ')
				--end;
			sb.Length = end;
		}
		finalText = sb.ToString();
		return fits;
	}
}
