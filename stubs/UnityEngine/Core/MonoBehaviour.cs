// Stand-in for the engine's MonoBehaviour: script component with life cycle, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_OnEnableCalled;
		internal Action m_Update, m_LateUpdate, m_FixedUpdate, m_OnGUI;
		internal bool m_DelegatesMade;
		// whether it ever started a coroutine or an Invoke (spares searching the loop's lists)
		internal bool m_HasCoroutines, m_HasInvokes;

		public bool useGUILayout { get; set; } = true;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutineNamed(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.FindMethod(GetType(), methodName, value, true);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { Messages.Convert(value, m.GetParameters()[0].ParameterType) };
			IEnumerator routine;
			try
			{
				routine = m.Invoke(this, args) as IEnumerator;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			if (routine == null)
				return null;
			return StartCoroutineNamed(routine, methodName);
		}

		Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (m_Destroyed)
				return null;
			if ((object)m_GameObject != null && !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			m_HasCoroutines = true;
			Coroutine c = new Coroutine(this, routine, methodName);
			EngineLoop.AddCoroutine(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.StopCoroutines(this, c => c.m_MethodName == methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null)
				EngineLoop.StopCoroutines(this, c => ReferenceEquals(c.m_Root, routine));
		}

		public void StopCoroutine(Coroutine routine)
		{
			if ((object)routine != null && ReferenceEquals(routine.m_Owner, this))
				routine.Stop();
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this, c => true);
		}

		// ---- invoke ----

		public void Invoke(string methodName, float time)
		{
			InvokeRepeating(methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			// No repeat rate is checked here, so a rate of 0 or below is passed on to the loop.
			// Unity's InvokeRepeating throws when the repeat rate is not above 0.00001, and Invoke
			// reaches this method with a rate of 0.
			MethodInfo m = Messages.FindMethod(GetType(), methodName, null, false);
			if (m == null || m.GetParameters().Length != 0)
			{
				Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			m_HasInvokes = true;
			EngineLoop.AddInvoke(this, methodName, m, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvokes(this, methodName);
		}
	}
}
