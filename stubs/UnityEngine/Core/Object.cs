// Stand-in for the engine's UnityEngine.Object: base of every engine object (identity, destroy, clone, find).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_NextInstanceID;

		readonly int m_InstanceID;
		string m_Name;
		internal bool m_Destroyed;

		public Object()
		{
			m_InstanceID = Interlocked.Increment(ref s_NextInstanceID);
		}

		public string name
		{
			get { return GetNameInternal(); }
			set { SetNameInternal(value); }
		}

		internal virtual string GetNameInternal() { return m_Name ?? string.Empty; }
		internal virtual void SetNameInternal(string value) { m_Name = value; }

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceID; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object))
				return false;
			return CompareBaseObjects(this, o);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// Alive: not destroyed (a destroyed object compares equal to null, as in the engine).
		internal bool IsAlive { get { return !m_Destroyed; } }

		static bool CompareBaseObjects(Object a, Object b)
		{
			bool aNull = (object)a == null || a.m_Destroyed;
			bool bNull = (object)b == null || b.m_Destroyed;
			if (aNull && bNull)
				return true;
			if (aNull || bNull)
				return false;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
		public static implicit operator bool(Object exists) { return !CompareBaseObjects(exists, null); }

		// ---- destroy ----

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null || obj.m_Destroyed)
				return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		/// <summary>
		/// DestroyImmediate ignores allowDestroyingAssets here and destroys any object, unlike
		/// Unity, which refuses to destroy an asset unless that flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if ((object)obj == null || obj.m_Destroyed)
				return;
			obj.DestroyNow();
		}

		// Really destroys the object now; GameObject and Component extend it.
		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
			Resources.Forget(this);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if ((object)c != null)
				go = c.gameObject;
			if ((object)go == null)
				return;
			// For a child object, this stub marks its root to survive a scene load, where Unity
			// logs a warning that DontDestroyOnLoad only works for root GameObjects.
			go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// ---- clone ----

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return ObjectCloner.Clone(original, position, rotation);
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		internal static void GiveNewIdentity(Object copy)
		{
			// MemberwiseClone copies the readonly id; give the copy its own.
			typeof(Object).GetField("m_InstanceID", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(copy, Interlocked.Increment(ref s_NextInstanceID));
			copy.m_Destroyed = false;
		}

		// ---- find ----

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineLoop.AllSceneObjects(false))
			{
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && !c.m_Destroyed)
						found.Add(c);
			}
			return ToTypedArray(found, type);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])FindObjectsOfType(typeof(T));
		}

		internal static Object[] ToTypedArray(List<Object> list, Type type)
		{
			Type elem = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Object[] arr = (Object[])Array.CreateInstance(elem, list.Count);
			for (int i = 0; i < list.Count; i++)
				arr[i] = list[i];
			return arr;
		}
	}
}
