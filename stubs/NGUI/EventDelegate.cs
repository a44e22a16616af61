// Stands in for NGUI's EventDelegate.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A callback, or a target object plus a method name, kept in lists that widgets execute.
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public bool oneShot = false;

	Callback mCachedCallback;

	public EventDelegate() { }

	public EventDelegate(Callback call) { Set(call); }

	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mCachedCallback = null; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mCachedCallback = null; }
	}

	public bool isValid
	{
		get { return mCachedCallback != null || ((object)mTarget != null && mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	void Set(Callback call)
	{
		mCachedCallback = call;
		if (call != null)
		{
			mTarget = call.Target as MonoBehaviour;
			mMethodName = call.Method.Name;
		}
		else
		{
			mTarget = null;
			mMethodName = null;
		}
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		mCachedCallback = null;
	}

	// Calls the delegate; a target+name pair is resolved by reflection (public or not, no arguments).
	public bool Execute()
	{
		if (mCachedCallback == null)
		{
			if (mTarget == null || string.IsNullOrEmpty(mMethodName))
				return false;
			MethodInfo mi = FindMethod(mTarget.GetType(), mMethodName);
			if (mi == null)
			{
				Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
				return false;
			}
			mCachedCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, mi);
		}
		mCachedCallback();
		return true;
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			// Only parameterless void methods are found here; NGUI's EventDelegate also binds
			// methods that take parameters.
			MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (mi != null && mi.ReturnType == typeof(void))
				return mi;
		}
		return null;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return !isValid;
		if (obj is Callback)
		{
			Callback callback = (Callback)obj;
			if (mCachedCallback != null)
				return mCachedCallback.Equals(callback);
			return (object)mTarget == callback.Target && mMethodName == callback.Method.Name;
		}
		EventDelegate del = obj as EventDelegate;
		if (del != null)
		{
			if (mCachedCallback != null && del.mCachedCallback != null)
				return mCachedCallback.Equals(del.mCachedCallback);
			return (object)mTarget == (object)del.mTarget && mMethodName == del.mMethodName;
		}
		return false;
	}

	public override int GetHashCode() { return mMethodName == null ? 0 : mMethodName.GetHashCode(); }

	public override string ToString()
	{
		if (mTarget != null)
			return mTarget.GetType() + "/" + mMethodName;
		return mMethodName ?? "[delegate]";
	}

	// Executes the delegates the list holds when it starts, in order; one-shot ones are removed.
	// Delegates added while it runs wait for the next call, removed ones are skipped.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null || list.Count == 0)
			return;
		EventDelegate[] snapshot = list.ToArray();
		foreach (EventDelegate del in snapshot)
		{
			int index = list.FindIndex(d => (object)d == del);
			if (del == null || index < 0)
				continue;
			if (del.oneShot)
				list.RemoveAt(index);
			del.Execute();
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null)
			return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null)
			return null;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(callback))
				return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null)
			return;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(ev))
				return;
		EventDelegate copy = new EventDelegate();
		copy.mTarget = ev.mTarget;
		copy.mMethodName = ev.mMethodName;
		copy.mCachedCallback = ev.mCachedCallback;
		copy.oneShot = oneShot;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
