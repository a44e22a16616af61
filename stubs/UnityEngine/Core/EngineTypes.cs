// Stand-in for the engine's script type lookup by class name (AddComponent/GetComponent by string, views).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class EngineTypes
	{
		static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();

		// A type by full or short name, across every loaded assembly; components win over other types.
		internal static Type Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			name = name.Trim();
			lock (s_Cache)
			{
				Type cached;
				if (s_Cache.TryGetValue(name, out cached) && cached != null)
					return cached;
			}
			Type best = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t == null || (t.FullName != name && t.Name != name))
						continue;
					if (t.FullName == name && typeof(Component).IsAssignableFrom(t))
					{
						best = t;
						break;
					}
					if (best == null || (!typeof(Component).IsAssignableFrom(best) && typeof(Component).IsAssignableFrom(t)))
						best = t;
				}
				if (best != null && best.FullName == name && typeof(Component).IsAssignableFrom(best))
					break;
			}
			lock (s_Cache)
				s_Cache[name] = best;
			return best;
		}

		internal static Type FindComponentType(string name)
		{
			Type t = Find(name);
			return t != null && typeof(Component).IsAssignableFrom(t) ? t : null;
		}

		internal static bool IsNamed(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
				if (t.Name == name || t.FullName == name)
					return true;
			return false;
		}
	}
}
