// Stand-in for the engine's script life cycle: finds the messages (Awake, Start, Update, ...) by reflection and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		internal sealed class Methods
		{
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy,
				OnApplicationPause, OnApplicationFocus, OnApplicationQuit, OnGUI, OnLevelWasLoaded;
		}

		static readonly Dictionary<Type, Methods> s_Methods = new Dictionary<Type, Methods>();

		internal static Methods For(Type type)
		{
			Methods m;
			if (s_Methods.TryGetValue(type, out m))
				return m;
			m = new Methods();
			m.Awake = Find(type, "Awake");
			m.OnEnable = Find(type, "OnEnable");
			m.Start = Find(type, "Start");
			m.Update = Find(type, "Update");
			m.LateUpdate = Find(type, "LateUpdate");
			m.FixedUpdate = Find(type, "FixedUpdate");
			m.OnDisable = Find(type, "OnDisable");
			m.OnDestroy = Find(type, "OnDestroy");
			m.OnApplicationPause = Find(type, "OnApplicationPause");
			m.OnApplicationFocus = Find(type, "OnApplicationFocus");
			m.OnApplicationQuit = Find(type, "OnApplicationQuit");
			m.OnGUI = Find(type, "OnGUI");
			m.OnLevelWasLoaded = Find(type, "OnLevelWasLoaded");
			s_Methods[type] = m;
			return m;
		}

		// The most derived method of that name taking no argument or one, public or not.
		static MethodInfo Find(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(flags))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
						return mi;
			}
			return null;
		}

		// Calls a message; its exception is logged, as the engine does, and the frame goes on.
		internal static object Call(MonoBehaviour mb, MethodInfo m, object arg)
		{
			if (m == null)
				return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { Messages.Convert(arg, ps[0].ParameterType) };
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, mb);
			}
			catch (Exception e)
			{
				Debug.LogException(e, mb);
			}
			return null;
		}

		internal static void CallFast(MonoBehaviour mb, Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e, mb);
			}
		}

		internal static void MakeDelegates(MonoBehaviour mb)
		{
			mb.m_DelegatesMade = true;
			Methods m = For(mb.GetType());
			mb.m_Update = MakeAction(mb, m.Update);
			mb.m_LateUpdate = MakeAction(mb, m.LateUpdate);
			mb.m_FixedUpdate = MakeAction(mb, m.FixedUpdate);
			mb.m_OnGUI = MakeAction(mb, m.OnGUI);
		}

		static Action MakeAction(MonoBehaviour mb, MethodInfo m)
		{
			if (m == null || m.GetParameters().Length != 0)
				return null;
			if (m.ReturnType == typeof(void))
				return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
			return () => m.Invoke(mb, null);
		}

		// Brings every script of the object and its children to the state its activity asks for.
		internal static void Refresh(GameObject go)
		{
			if (!go.m_Live || EngineLoop.ActivationSuspended || go.m_Destroyed)
				return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null)
					Refresh(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				Refresh(child.m_GameObject);
		}

		internal static void Refresh(MonoBehaviour mb)
		{
			GameObject go = mb.m_GameObject;
			if (mb.m_Destroyed || (object)go == null || !go.m_Live || EngineLoop.ActivationSuspended)
				return;
			bool active = go.activeInHierarchy;
			if (active && !mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, For(mb.GetType()).Awake, null);
				if (mb.m_Destroyed)
					return;
				active = go.activeInHierarchy;
			}
			bool enable = active && mb.m_Enabled;
			if (enable && !mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = true;
				Call(mb, For(mb.GetType()).OnEnable, null);
			}
			else if (!enable && mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				Call(mb, For(mb.GetType()).OnDisable, null);
			}
			if (!go.activeInHierarchy)
				EngineLoop.StopCoroutines(mb, c => true);
		}

		internal static void Start(MonoBehaviour mb)
		{
			mb.m_Started = true;
			MethodInfo start = For(mb.GetType()).Start;
			if (start == null)
				return;
			object result = Call(mb, start, null);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !mb.m_Destroyed)
				mb.StartCoroutine(routine);
		}

		internal static void DisableAndDestroy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null)
					DisableAndDestroy(mb);
			}
		}

		internal static void DisableAndDestroy(MonoBehaviour mb)
		{
			if (mb.m_Destroyed)
				return;
			if (mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				Call(mb, For(mb.GetType()).OnDisable, null);
			}
			if (mb.m_Awoken)
			{
				mb.m_Awoken = false;
				Call(mb, For(mb.GetType()).OnDestroy, null);
			}
			mb.m_Destroyed = true;
			EngineLoop.StopCoroutines(mb, c => true);
			EngineLoop.CancelInvokes(mb, null);
		}
	}
}
