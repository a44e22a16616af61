// Stand-in for the engine's Instantiate: deep copy of a GameObject hierarchy with its serialized field values.
//
// What is copied, as the engine serializes it:
// - engine components (types of this assembly): every instance field but delegates and [NonSerialized] ones;
// - script components (other assemblies): public fields and [SerializeField] fields, not [NonSerialized],
//   not readonly, of a serializable type (primitive, enum, string, struct, engine object reference,
//   array or List<T> of those, [Serializable] class); the rest keeps what the constructor set;
// - references to objects inside the copied hierarchy point to their copies; others stay as they were;
// - property values set by a view (see ViewLoader) are set again on the copy, before the fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		sealed class RefComparer : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if ((object)comp != null)
				go = comp.gameObject;
			if ((object)go == null)
			{
				// A non-GameObject original gets a member-by-member shallow copy, so arrays, lists
				// and class instances stay shared with the original. Unity instead clones such an
				// object through serialization, giving the copy its own arrays and nested objects.
				Object copy = original.ShallowCopy();
				Object.GiveNewIdentity(copy);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
			GameObject clone;
			EngineLoop.SuspendActivation();
			try
			{
				clone = CopyTree(go, map);
				foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
				{
					Component src = p.Key as Component;
					if ((object)src != null)
						CopyComponent(src, (Component)p.Value, map);
				}
				clone.name = go.name + "(Clone)";
				Transform t = clone.transform;
				t.localPosition = position ?? go.transform.position;
				t.localRotation = rotation ?? go.transform.rotation;
				t.localScale = go.transform.localScale;
			}
			finally
			{
				EngineLoop.ResumeActivation();
			}
			Lifecycle.Refresh(clone);
			if ((object)comp != null)
				return (Object)map[comp];
			return clone;
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.hideFlags = src.hideFlags;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				map[c] = dst.AttachNew(c.GetType());
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.Attach(dst.transform);
			}
			return dst;
		}

		static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
		{
			if (src is Transform)
				return;
			Behaviour b = src as Behaviour;
			if ((object)b != null)
				((Behaviour)dst).m_Enabled = b.m_Enabled;
			dst.hideFlags = src.hideFlags;
			// view properties first: a serialized field behind one then takes its current value
			if (src.m_ViewProperties != null)
			{
				dst.m_ViewProperties = src.m_ViewProperties;
				foreach (KeyValuePair<PropertyInfo, object> p in src.m_ViewProperties)
				{
					try
					{
						p.Key.SetValue(dst, CopyValue(p.Value, map, 0), null);
					}
					catch (Exception e)
					{
						Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
					}
				}
			}
			CopyFields(src, dst, src.GetType(), map, 0);
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(type))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		// The fields the engine would serialize for that type (its base types included, below Component).
		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (s_Fields)
			{
				FieldInfo[] found;
				if (s_Fields.TryGetValue(type, out found))
					return found;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
					&& t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				{
					bool engine = t.Assembly == typeof(Object).Assembly;
					foreach (FieldInfo f in t.GetFields(InstanceFields))
						if (IsSerialized(f, engine))
							list.Add(f);
				}
				found = list.ToArray();
				s_Fields[type] = found;
				return found;
			}
		}

		static bool IsSerialized(FieldInfo f, bool engine)
		{
			if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType))
				return false;
			if (engine)
				return true;
			if (!f.IsPublic && !HasSerializeField(f))
				return false;
			return IsSerializableType(f.FieldType);
		}

		static bool HasSerializeField(FieldInfo f)
		{
			return f.IsDefined(typeof(SerializeField), true);
		}

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return true;
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t == typeof(object))
				return false;
			if (t.Assembly == typeof(Object).Assembly)
				return true;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			// A null array, list or serializable class field stays null on the copy. Unity's
			// serializer would give such a field an empty array, list or default-valued instance
			// instead.
			if (value == null)
				return null;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
				return value;
			Object obj = value as Object;
			if ((object)obj != null)
			{
				object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			if (depth > 10)
				return value;
			Array arr = value as Array;
			if (arr != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t, src.Count);
				foreach (object item in src)
					copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (t.IsValueType)
			{
				if (t.Assembly == typeof(Object).Assembly)
					return value;
				object boxed = RuntimeHelpers.GetObjectValue(value);
				CopyFields(value, boxed, t, map, depth + 1);
				return boxed;
			}
			if (!IsSerializableType(t))
				return value;
			object inst;
			try
			{
				inst = Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				inst = RuntimeHelpers.GetUninitializedObject(t);
			}
			CopyFields(value, inst, t, map, depth + 1);
			return inst;
		}
	}
}
