// Stand-in for the engine's message dispatch (SendMessage, Invoke, StartCoroutine by name): methods found by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_Cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		// Methods of that name with at most one parameter, most derived first, public or not.
		static MethodInfo[] Candidates(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(key, out found))
					return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(flags))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1)
						list.Add(mi);
			found = list.ToArray();
			lock (s_Cache)
				s_Cache[key] = found;
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string name, object value, bool wantsEnumerator)
		{
			MethodInfo best = null;
			foreach (MethodInfo mi in Candidates(type, name))
			{
				if (wantsEnumerator && !typeof(System.Collections.IEnumerator).IsAssignableFrom(mi.ReturnType))
					continue;
				ParameterInfo[] ps = mi.GetParameters();
				if (ps.Length == 1 && value != null && Accepts(ps[0].ParameterType, value))
					return mi;
				if (ps.Length == 0 && value == null)
					return mi;
				// If no overload fits the value, the first candidate is still chosen. Send then
				// calls it with the value converted or defaulted, so a missing value for an int
				// parameter becomes 0. Unity instead logs an error when a method that requires a
				// parameter is called with no value.
				if (best == null)
					best = mi;
			}
			return best;
		}

		static bool Accepts(Type t, object value)
		{
			if (t.IsInstanceOfType(value))
				return true;
			return value is IConvertible && (t.IsPrimitive || t.IsEnum);
		}

		internal static object Convert(object value, Type t)
		{
			// the words typed after a console's sendmsg come as a sequence: its first word is the value
			if (value is IEnumerable<string> words && !(value is string) && !t.IsInstanceOfType(value))
				value = System.Linq.Enumerable.FirstOrDefault(words);
			if (value == null)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(value))
				return value;
			try
			{
				if (t.IsEnum)
					return Enum.ToObject(t, value);
				if (value is IConvertible && t.IsPrimitive)
					return System.Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
			}
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}

		// Calls the method on every script of the object; true when one had it.
		internal static bool Send(GameObject go, string methodName, object value)
		{
			if (go.m_Destroyed || !go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed)
					continue;
				MethodInfo m = FindMethod(mb.GetType(), methodName, value, false);
				if (m == null)
					continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new object[] { Convert(value, ps[0].ParameterType) };
				try
				{
					m.Invoke(m.IsStatic ? null : mb, args);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e, mb);
				}
			}
			return received;
		}
	}
}
