/*
 * Re-lays out JSON text in one pass, tracking only the nesting level and whether it is inside a
 * string, so values are never parsed and malformed text is laid out rather than rejected. Up to
 * depth, openers and commas start new lines indented by level copies of indent, and closers step
 * back one level. IsClosing and IsOpening look past whitespace so that empty containers stay as {}
 * or [].
 */
using System;
using System.Text;

/// <summary>
/// Pretty-prints JSON text for debug dumps. Objects and arrays nested deeper than depth stay on
/// one line; text inside strings is copied as it is.
/// </summary>
public static class CJsonHelper
{
	public static string FormatJson(string json, int depth)
	{
		return FormatJson(json, "\t", depth);
	}

	public static string FormatJson(string json, string indent = "\t", int depth = int.MaxValue)
	{
		if (string.IsNullOrEmpty(json))
			return json;
		StringBuilder sb = new StringBuilder(json.Length * 2);
		int level = 0;
		bool inString = false;
		for (int i = 0; i < json.Length; ++i)
		{
			char c = json[i];
			if (inString)
			{
				sb.Append(c);
				// A backslash copies the next character too, so an escaped quote such as \" does
				// not end the string.
				if (c == '\\' && i + 1 < json.Length)
					sb.Append(json[++i]);
				else if (c == '"')
					inString = false;
				continue;
			}
			switch (c)
			{
				case '"':
					inString = true;
					sb.Append(c);
					break;
				case '{':
				case '[':
					sb.Append(c);
					++level;
					// level still counts past depth, so with depth 1 the text {"a":{"b":1}}
					// becomes the outer object on its own lines with {"b":1} kept inline.
					if (level <= depth && !IsClosing(json, i + 1))
						NewLine(sb, indent, level);
					break;
				case '}':
				case ']':
					if (level <= depth && !IsOpening(json, i - 1))
						NewLine(sb, indent, level - 1);
					--level;
					sb.Append(c);
					break;
				case ',':
					sb.Append(c);
					if (level <= depth)
						NewLine(sb, indent, level);
					break;
				case ':':
					sb.Append(level <= depth ? ": " : ":");
					break;
				case ' ':
				case '\t':
				case '\r':
				case '\n':
					// Layout whitespace is replaced by this one's own; a space inside a bare value stays.
					if (level > depth || (i > 0 && i + 1 < json.Length && !IsLayout(json[i - 1]) && !IsLayout(json[i + 1])))
						sb.Append(c);
					break;
				default:
					sb.Append(c);
					break;
			}
		}
		return sb.ToString();
	}

	static void NewLine(StringBuilder sb, string indent, int level)
	{
		sb.Append('\n');
		for (int i = 0; i < level; ++i)
			sb.Append(indent);
	}

	static bool IsLayout(char c)
	{
		return char.IsWhiteSpace(c) || "{}[],:".IndexOf(c) >= 0;
	}

	static bool IsClosing(string json, int from)
	{
		while (from < json.Length && char.IsWhiteSpace(json[from]))
			++from;
		return from < json.Length && (json[from] == '}' || json[from] == ']');
	}

	static bool IsOpening(string json, int from)
	{
		while (from >= 0 && char.IsWhiteSpace(json[from]))
			--from;
		return from >= 0 && (json[from] == '{' || json[from] == '[');
	}
}
