// Stand-in for the engine's Coroutine: a running IEnumerator owned by a MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal enum WaitKind { NextFrame, Seconds, EndOfFrame, FixedUpdate, Coroutine, Poll }

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal readonly string m_MethodName;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal WaitKind m_Kind;
		internal int m_WaitFrame;
		internal float m_WaitUntil;
		object m_PollTarget;
		PropertyInfo m_PollProperty;
		List<Coroutine> m_Waiters;

		static readonly Dictionary<Type, PropertyInfo> s_IsDone = new Dictionary<Type, PropertyInfo>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_Root = routine;
			m_MethodName = methodName;
			m_Stack.Push(routine);
		}

		// Whether the wait it sits on is over, for the given phase of the frame.
		internal bool IsReady(WaitKind phase)
		{
			if (m_Done)
				return false;
			switch (m_Kind)
			{
				case WaitKind.NextFrame:
					return phase == WaitKind.NextFrame && Time.frameCount > m_WaitFrame;
				case WaitKind.Seconds:
					return phase == WaitKind.NextFrame && Time.frameCount > m_WaitFrame && Time.time >= m_WaitUntil;
				case WaitKind.Poll:
					return phase == WaitKind.NextFrame && Time.frameCount > m_WaitFrame && PollDone();
				case WaitKind.EndOfFrame:
					return phase == WaitKind.EndOfFrame;
				case WaitKind.FixedUpdate:
					return phase == WaitKind.FixedUpdate;
				default:
					return false;
			}
		}

		bool PollDone()
		{
			try
			{
				return (bool)m_PollProperty.GetValue(m_PollTarget, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return true;
			}
		}

		// Runs the routine up to its next yield (or its end).
		internal void Advance()
		{
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish();
					return;
				}
				if (m_Done)
					return;
				if (!moved)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0)
					{
						Finish();
						return;
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					m_Stack.Push(nested);
					continue;
				}
				if (SetWait(current))
					return;
			}
		}

		// Sets what the routine waits on; false when there is nothing to wait for.
		bool SetWait(object current)
		{
			m_WaitFrame = Time.frameCount;
			if (current == null)
			{
				m_Kind = WaitKind.NextFrame;
				return true;
			}
			WaitForSeconds seconds = current as WaitForSeconds;
			if (seconds != null)
			{
				m_Kind = WaitKind.Seconds;
				m_WaitUntil = Time.time + seconds.m_Seconds;
				return true;
			}
			if (current is WaitForEndOfFrame)
			{
				m_Kind = WaitKind.EndOfFrame;
				return true;
			}
			if (current is WaitForFixedUpdate)
			{
				m_Kind = WaitKind.FixedUpdate;
				return true;
			}
			Coroutine other = current as Coroutine;
			if ((object)other != null)
			{
				if (other.m_Done)
					return false;
				m_Kind = WaitKind.Coroutine;
				if (other.m_Waiters == null)
					other.m_Waiters = new List<Coroutine>();
				other.m_Waiters.Add(this);
				return true;
			}
			// AsyncOperation, WWW and the like: anything with a bool isDone
			PropertyInfo isDone;
			// Any yielded object with a public bool isDone is polled here. Unity polls only its
			// own async types, such as AsyncOperation, and an object of any other class waits one
			// frame there.
			Type t = current.GetType();
			lock (s_IsDone)
			{
				if (!s_IsDone.TryGetValue(t, out isDone))
				{
					isDone = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
					if (isDone != null && isDone.PropertyType != typeof(bool))
						isDone = null;
					s_IsDone[t] = isDone;
				}
			}
			if (isDone != null)
			{
				m_Kind = WaitKind.Poll;
				m_PollTarget = current;
				m_PollProperty = isDone;
				return true;
			}
			m_Kind = WaitKind.NextFrame;
			return true;
		}

		void Finish()
		{
			m_Done = true;
			m_PollTarget = null;
			List<Coroutine> waiters = m_Waiters;
			m_Waiters = null;
			if (waiters == null)
				return;
			foreach (Coroutine w in waiters)
				if (!w.m_Done && w.m_Kind == WaitKind.Coroutine)
					w.Advance();
		}

		internal void Stop()
		{
			m_Done = true;
			m_PollTarget = null;
			m_Waiters = null;
		}
	}
}
