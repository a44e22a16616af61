using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;

/// <summary>
/// A JSON value as MiniJSON reads it (Dictionary&lt;string, object&gt;, List&lt;object&gt;, string,
/// long, double, bool or null), with typed lookups by key or index. A missing key, an index out of
/// range or a value that cannot be converted gives the default.
/// </summary>
public class CJsonValue
{
	object m_Value;

	public CJsonValue()
	{
		m_Value = new Dictionary<string, object>();
	}

	/// <summary>
	/// Parses the text; text that is not JSON gives a value that holds nothing.
	/// </summary>
	public CJsonValue(string json)
	{
		m_Value = string.IsNullOrEmpty(json) ? null : Json.Deserialize(json);
	}

	public CJsonValue(object value)
	{
		m_Value = value is CJsonValue ? (value as CJsonValue).m_Value : value;
	}

	public static CJsonValue Parse(string json)
	{
		return new CJsonValue(json);
	}

	/// <summary>
	/// The value as a list; a list given as JSON text is parsed first.
	/// </summary>
	public static List<object> GetList(object value)
	{
		return ConvertTo(value, typeof(List<object>)) as List<object>;
	}

	public object this[string key]
	{
		get { return Get(key); }
	}

	public bool Contains(string key)
	{
		IDictionary map = m_Value as IDictionary;
		return map != null && key != null && map.Contains(key);
	}

	public object Get(string key, object defaultValue = null)
	{
		return Contains(key) ? (m_Value as IDictionary)[key] : defaultValue;
	}

	public object Get(int index, object defaultValue = null)
	{
		IList list = m_Value as IList;
		return list != null && index >= 0 && index < list.Count ? list[index] : defaultValue;
	}

	public T Get<T>(string key)
	{
		return Get<T>(key, default(T));
	}

	public T Get<T>(string key, T defaultValue)
	{
		if (!Contains(key))
			return defaultValue;
		return Convert<T>(Get(key), defaultValue);
	}

	public T Get<T>(int index)
	{
		return Get<T>(index, default(T));
	}

	public T Get<T>(int index, T defaultValue)
	{
		IList list = m_Value as IList;
		if (list == null || index < 0 || index >= list.Count)
			return defaultValue;
		return Convert<T>(list[index], defaultValue);
	}

	public List<object> GetList()
	{
		return GetList(m_Value);
	}

	public Dictionary<string, object> GetMap()
	{
		return ConvertTo(m_Value, typeof(Dictionary<string, object>)) as Dictionary<string, object>;
	}

	public override string ToString()
	{
		return Json.Serialize(m_Value);
	}

	static T Convert<T>(object value, T defaultValue)
	{
		object result = ConvertTo(value, typeof(T));
		return result is T ? (T)result : defaultValue;
	}

	/// <summary>
	/// Converts a MiniJSON value to the asked type; null when it cannot be converted.
	/// </summary>
	static object ConvertTo(object value, Type type)
	{
		if (value == null)
			return null;
		if (type.IsInstanceOfType(value))
			return value;
		try
		{
			if (type == typeof(string))
			{
				if (value is IDictionary || value is IList)
					return Json.Serialize(value);
				if (value is bool)
					return (bool)value ? "true" : "false";
				return System.Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			if (type == typeof(CJsonValue))
				return new CJsonValue(value);
			string text = value as string;
			if (text != null && (type == typeof(List<object>) || type == typeof(Dictionary<string, object>)
				|| (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))))
			{
				value = Json.Deserialize(text);
				if (value == null)
					return null;
				if (type.IsInstanceOfType(value))
					return value;
			}
			if (type == typeof(bool))
			{
				if (text != null)
				{
					text = text.Trim();
					if (text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase))
						return true;
					if (text == "0" || text == string.Empty || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase))
						return false;
				}
				return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
			}
			if (type == typeof(DateTime))
			{
				if (text != null)
					return DateTime.Parse(text, CultureInfo.InvariantCulture);
				return DateTimeOffset.FromUnixTimeSeconds(System.Convert.ToInt64(value)).LocalDateTime;
			}
			if (type.IsEnum)
				return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = value as IList;
				if (source == null)
					return null;
				Type itemType = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in source)
					list.Add(ConvertTo(item, itemType));
				return list;
			}
			if (value is IConvertible)
			{
				if (text != null && (type == typeof(int) || type == typeof(long) || type == typeof(short)))
				{
					// "12.0" and other decimal text still reads as a whole number.
					double d;
					if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)
						&& double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
						value = d;
				}
				return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
		}
		catch (FormatException) { }
		catch (InvalidCastException) { }
		catch (OverflowException) { }
		catch (ArgumentException) { }
		return null;
	}
}
