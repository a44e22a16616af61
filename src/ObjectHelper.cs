using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Turns post data (an anonymous object or a plain data class) into a dictionary of its public
/// properties and fields, keyed by member name.
/// </summary>
public static class ObjectHelper
{
	public static Dictionary<string, object> ObjectToDictionary(object obj)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		if (obj == null)
			return dict;
		Type type = obj.GetType();
		foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
		{
			if (property.CanRead && property.GetIndexParameters().Length == 0)
				dict[property.Name] = property.GetValue(obj, null);
		}
		foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			dict[field.Name] = field.GetValue(obj);
		return dict;
	}
}
