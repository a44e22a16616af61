// Stand-in for the engine's GameObject: a named node of the scene holding components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		// The engine keeps these on its own side: code that clears an object's reference fields by reflection
		// (MRelease.ClearAllObjectPoint) leaves them, as it does in the engine, since they are not fields here.
		struct Parts
		{
			public List<Component> Components;
			public Transform Transform;
		}
		Parts m_Parts = new Parts { Components = new List<Component>() };
		internal List<Component> m_Components { get { return m_Parts.Components; } }
		internal Transform m_Transform { get { return m_Parts.Transform; } set { m_Parts.Transform = value; } }
		internal bool m_ActiveSelf = true;
		internal bool m_Live;
		internal bool m_DontDestroyOnLoad;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_Live = !EngineLoop.CreatingAssets;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (m_Live)
				EngineLoop.AddRoot(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any int is kept here, unlike Unity, which logs an error and ignores a layer outside 0 to
		/// 31.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return m_Tag; }
			// Any string is taken here, and null or empty becomes Untagged, unlike Unity, which
			// throws for a tag that is not defined in the tag manager.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		// ---- activity ----

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			Lifecycle.Refresh(this);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = EngineTypes.FindComponentType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: class '" + className + "' not found");
				return null;
			}
			return AddComponent(t);
		}

		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed || componentType == null)
				return null;
			if (componentType == typeof(Transform))
				return m_Transform;
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent: cannot add '" + componentType + "'");
				return null;
			}
			AddRequired(componentType, true);
			Component c = AttachNew(componentType);
			Lifecycle.Refresh(this);
			return c;
		}

		// Adds what [RequireComponent] on the type asks for and the object lacks.
		internal void AddRequired(Type componentType, bool live)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new Type[] { r.m_Type0, r.m_Type1 })
					if (t != null && (object)GetComponent(t) == null && !t.IsAbstract && typeof(Component).IsAssignableFrom(t))
					{
						if (live)
							AddComponent(t);
						else
						{
							AddRequired(t, false);
							AttachNew(t);
						}
					}
		}

		// Creates and attaches a component without running its life cycle.
		internal Component AttachNew(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && m_Live)
				EngineLoop.RegisterBehaviour(mb);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && EngineTypes.IsNamed(c.GetType(), type))
					return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			CollectOwn(type, list);
			return ToComponentArray(list, type);
		}

		public T[] GetComponents<T>()
		{
			return (T[])(object)GetComponents(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			return FirstInChildren(this, type, false);
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)FirstInChildren(this, typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)FirstInChildren(this, typeof(T), includeInactive);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy)
					continue;
				Component c = t.m_GameObject.GetComponent(type);
				if ((object)c != null)
					return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(this, type, includeInactive, list);
			return ToComponentArray(list, type);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return (T[])(object)GetComponentsInChildren(typeof(T), false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return (T[])(object)GetComponentsInChildren(typeof(T), includeInactive);
		}

		void CollectOwn(Type type, List<Component> list)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					list.Add(c);
		}

		static Component FirstInChildren(GameObject go, Type type, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return null;
			Component own = go.GetComponent(type);
			if ((object)own != null)
				return own;
			foreach (Transform child in go.m_Transform.m_Children)
			{
				Component c = FirstInChildren(child.m_GameObject, type, includeInactive);
				if ((object)c != null)
					return c;
			}
			return null;
		}

		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			go.CollectOwn(type, list);
			foreach (Transform child in go.m_Transform.m_Children)
				CollectInChildren(child.m_GameObject, type, includeInactive, list);
		}

		internal static Component[] ToComponentArray(List<Component> list, Type type)
		{
			Type elem = typeof(Component).IsAssignableFrom(type) ? type : typeof(Component);
			Array arr = Array.CreateInstance(elem, list.Count);
			for (int i = 0; i < list.Count; i++)
				arr.SetValue(list[i], i);
			if (elem == type)
				return (Component[])arr;
			// an interface asked for: hand back an array of that interface type
			Array typed = Array.CreateInstance(type, list.Count);
			Array.Copy(arr, typed, list.Count);
			return (Component[])(object)typed;
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.Send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(this, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			if (!go.activeInHierarchy || go.m_Destroyed)
				return false;
			bool received = Messages.Send(go, methodName, parameter);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				received |= Broadcast(child.m_GameObject, methodName, parameter);
			return received;
		}

		// ---- find ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split('/');
			string last = parts[parts.Length - 1];
			foreach (GameObject go in EngineLoop.AllSceneObjects(false))
			{
				if (go.name != last)
					continue;
				Transform t = go.m_Transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.m_Parent;
					ok = (object)t != null && t.name == parts[i];
				}
				if (ok && rooted && (object)t.m_Parent != null)
					ok = false;
				if (ok)
					return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined just gives null in this stub, unlike Unity, which throws
			// for a tag that is not defined in the tag manager.
			foreach (GameObject go in EngineLoop.AllSceneObjects(false))
				if (go.m_Tag == tag)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws for a tag that is not defined.
			foreach (GameObject go in EngineLoop.AllSceneObjects(false))
				if (go.m_Tag == tag)
					list.Add(go);
			return list.ToArray();
		}

		// ---- destroy ----

		internal override void DestroyNow()
		{
			if (m_Destroyed)
				return;
			// own components first, then the children, as the engine does: a parent's OnDestroy
			// still finds its children
			Lifecycle.DisableAndDestroy(this);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.DestroyNow();
			if ((object)m_Transform.m_Parent != null)
				m_Transform.m_Parent.m_Children.Remove(m_Transform);
			else
				EngineLoop.RemoveRoot(this);
			foreach (Component c in m_Components)
				c.m_Destroyed = true;
			m_Destroyed = true;
		}
	}
}
