// Stands in for the MIT "JSONObject" asset for Unity: a JSON tree with parse and print, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys;
	public string str;
	public float n;
	public long l;
	bool useInt;
	public bool b;

	public static JSONObject nullJO { get { return new JSONObject(Type.NULL); } }
	public static JSONObject obj { get { return new JSONObject(Type.OBJECT); } }

	public JSONObject() { }

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.ARRAY) list = new List<JSONObject>();
		else if (t == Type.OBJECT) { list = new List<JSONObject>(); keys = new List<string>(); }
	}

	public JSONObject(bool v) { type = Type.BOOL; b = v; }
	public JSONObject(float v) { type = Type.NUMBER; n = v; l = (long)v; }
	public JSONObject(long v) { type = Type.NUMBER; n = v; l = v; useInt = true; }
	
	/// <summary>Parses JSON text; empty or invalid text gives a NULL object. strict is accepted as the asset takes it.</summary>
	public JSONObject(string json, bool strict = false) { Parse(json); }

	/// <summary>Wraps the text as a plain string value (no parsing).</summary>
	public JSONObject(string value, string tag) { type = Type.STRING; str = value; }

	public bool IsNumber() { return type == Type.NUMBER; }
	public bool IsNull() { return type == Type.NULL; }
	public bool IsString() { return type == Type.STRING; }
	public bool IsObject() { return type == Type.OBJECT; }


	public void Add(JSONObject o)
	{
		if (o == null) return;
		if (type != Type.ARRAY)
		{
			type = Type.ARRAY;
			if (list == null) list = new List<JSONObject>();
		}
		list.Add(o);
	}

	public void AddField(string name, bool v) { AddField(name, new JSONObject(v)); }
	public void AddField(string name, long v) { AddField(name, new JSONObject(v)); }
	public void AddField(string name, int v) { AddField(name, new JSONObject((long)v)); }
	public void AddField(string name, string v) { AddField(name, new JSONObject(v, "string")); }

	/// <summary>With one argument: appends the value to this array.</summary>
	public void AddField(string v) { Add(new JSONObject(v, "string")); }
	public void AddField(int v) { Add(new JSONObject((long)v)); }
	public void AddField(long v) { Add(new JSONObject(v)); }
	public void AddField(bool v) { Add(new JSONObject(v)); }
	public void AddField(float v) { Add(new JSONObject(v)); }
	public void AddField(JSONObject o) { Add(o); }

	public void AddField(string name, JSONObject o)
	{
		if (o == null) return;
		if (type != Type.OBJECT)
		{
			if (keys == null) keys = new List<string>();
			if (type == Type.ARRAY) { for (int i = 0; i < list.Count; i++) keys.Add(i.ToString()); }
			else if (list == null) list = new List<JSONObject>();
			type = Type.OBJECT;
		}
		keys.Add(name);
		list.Add(o);
	}


	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT || keys == null) return null;
		int i = keys.IndexOf(name);
		return i < 0 ? null : list[i];
	}

	public bool HasField(string name)
	{
		return type == Type.OBJECT && keys != null && keys.Contains(name);
	}

	public void Clear()
	{
		type = Type.NULL;
		if (list != null) list.Clear();
		if (keys != null) keys.Clear();
		str = "";
		n = 0; l = 0; b = false;
	}


	public JSONObject this[int index]
	{
		get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
	}

	public Dictionary<string, string> ToDictionary()
	{
		if (type != Type.OBJECT) return null;
		Dictionary<string, string> result = new Dictionary<string, string>();
		for (int i = 0; i < list.Count; i++)
		{
			JSONObject val = list[i];
			// Nested objects, arrays and nulls are kept as printed JSON, booleans become lowercase
			// text and a repeated key keeps its last value; the asset's ToDictionary leaves such
			// values out with a warning, writes booleans as True or False and throws on a repeated
			// key.
			switch (val.type)
			{
				case Type.STRING: result[keys[i]] = val.str; break;
				case Type.NUMBER: result[keys[i]] = NumberText(val); break;
				case Type.BOOL: result[keys[i]] = val.b ? "true" : "false"; break;
				default: result[keys[i]] = val.print(); break;
			}
		}
		return result;
	}

	public static implicit operator bool(JSONObject o) { return (object)o != null; }

	public override string ToString() { return print(); }

	public string print(bool pretty = false)
	{
		StringBuilder sb = new StringBuilder();
		Print(sb, pretty, 0);
		return sb.ToString();
	}

	// ---- printing ----

	static string NumberText(JSONObject o)
	{
		if (o.useInt) return o.l.ToString(CultureInfo.InvariantCulture);
		if (float.IsNaN(o.n)) return "NaN";
		if (float.IsPositiveInfinity(o.n)) return "Infinity";
		if (float.IsNegativeInfinity(o.n)) return "-Infinity";
		return o.n.ToString("R", CultureInfo.InvariantCulture);
	}

	void Print(StringBuilder sb, bool pretty, int depth)
	{
		switch (type)
		{
			case Type.STRING: sb.Append('"').Append(Escape(str)).Append('"'); break;
			case Type.NUMBER: sb.Append(NumberText(this)); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.NULL: sb.Append("null"); break;
			case Type.OBJECT:
				sb.Append('{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) sb.Append(',');
					if (pretty) { sb.Append('\n').Append('\t', depth + 1); }
					sb.Append('"').Append(Escape(keys[i])).Append("\":");
					list[i].Print(sb, pretty, depth + 1);
				}
				if (pretty && list.Count > 0) { sb.Append('\n').Append('\t', depth); }
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) sb.Append(',');
					if (pretty) { sb.Append('\n').Append('\t', depth + 1); }
					list[i].Print(sb, pretty, depth + 1);
				}
				if (pretty && list.Count > 0) { sb.Append('\n').Append('\t', depth); }
				sb.Append(']');
				break;
		}
	}

	static string Escape(string s)
	{
		if (s == null) return "";
		StringBuilder sb = new StringBuilder(s.Length + 8);
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
			}
		}
		return sb.ToString();
	}

	// ---- parsing ----

	void Parse(string json)
	{
		if (string.IsNullOrEmpty(json)) { type = Type.NULL; return; }
		int pos = 0;
		try
		{
			JSONObject parsed = ParseValue(json, ref pos);
			CopyFrom(parsed);
		}
		catch (FormatException)
		{
			type = Type.NULL;
		}
	}

	void CopyFrom(JSONObject o)
	{
		type = o.type; list = o.list; keys = o.keys; str = o.str; n = o.n; l = o.l; useInt = o.useInt; b = o.b;
	}

	static void SkipWhite(string s, ref int pos)
	{
		while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
	}

	static JSONObject ParseValue(string s, ref int pos)
	{
		SkipWhite(s, ref pos);
		if (pos >= s.Length) throw new FormatException();
		char c = s[pos];
		if (c == '{')
		{
			JSONObject o = new JSONObject(Type.OBJECT);
			pos++;
			SkipWhite(s, ref pos);
			if (pos < s.Length && s[pos] == '}') { pos++; return o; }
			while (true)
			{
				SkipWhite(s, ref pos);
				if (pos >= s.Length || s[pos] != '"') throw new FormatException();
				string key = ParseString(s, ref pos);
				SkipWhite(s, ref pos);
				if (pos >= s.Length || s[pos] != ':') throw new FormatException();
				pos++;
				o.keys.Add(key);
				o.list.Add(ParseValue(s, ref pos));
				SkipWhite(s, ref pos);
				if (pos >= s.Length) throw new FormatException();
				if (s[pos] == ',') { pos++; continue; }
				if (s[pos] == '}') { pos++; return o; }
				throw new FormatException();
			}
		}
		if (c == '[')
		{
			JSONObject o = new JSONObject(Type.ARRAY);
			pos++;
			SkipWhite(s, ref pos);
			if (pos < s.Length && s[pos] == ']') { pos++; return o; }
			while (true)
			{
				o.list.Add(ParseValue(s, ref pos));
				SkipWhite(s, ref pos);
				if (pos >= s.Length) throw new FormatException();
				if (s[pos] == ',') { pos++; continue; }
				if (s[pos] == ']') { pos++; return o; }
				throw new FormatException();
			}
		}
		if (c == '"')
		{
			JSONObject o = new JSONObject(Type.STRING);
			o.str = ParseString(s, ref pos);
			return o;
		}
		int start = pos;
		while (pos < s.Length && ",}] \t\r\n".IndexOf(s[pos]) < 0) pos++;
		string word = s.Substring(start, pos - start);
		switch (word)
		{
			case "true": return new JSONObject(true);
			case "false": return new JSONObject(false);
			case "null": return new JSONObject(Type.NULL);
			case "NaN": return new JSONObject(float.NaN);
			case "Infinity": return new JSONObject(float.PositiveInfinity);
			case "-Infinity": return new JSONObject(float.NegativeInfinity);
		}
		JSONObject num = new JSONObject(Type.NUMBER);
		double d;
		if (!double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) throw new FormatException();
		num.n = (float)d;
		long lv;
		if (word.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && long.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out lv))
		{
			num.l = lv;
			num.useInt = true;
		}
		else num.l = (long)d;
		return num;
	}

	static string ParseString(string s, ref int pos)
	{
		pos++;
		StringBuilder sb = new StringBuilder();
		while (pos < s.Length)
		{
			char c = s[pos++];
			if (c == '"') return sb.ToString();
			if (c != '\\') { sb.Append(c); continue; }
			if (pos >= s.Length) break;
			char e = s[pos++];
			switch (e)
			{
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'u':
					if (pos + 4 > s.Length) throw new FormatException();
					sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
					pos += 4;
					break;
				default: sb.Append(e); break;
			}
		}
		throw new FormatException();
	}
}
