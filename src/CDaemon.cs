/*
 * Runs one persistent component that turns Unity engine messages into static events and runs
 * delayed, conditional, per-frame and end-of-frame callbacks as coroutines. Most static members
 * reach Instance, which creates the component on first use. Work queued from other threads runs
 * during the next Update. OnApplicationQuit sets isQuitting, and after that Instance refuses to
 * create a component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;


public sealed class CDaemon : CDaemon<CDaemon>
{	void Start()
	{
		// Clears onGUIOnce at the end of every frame, so a handler added to it runs in that
		// frame's OnGUI passes and is then dropped.
		WhileCallOnFrameEnd(()=>true, ()=>{
			CDaemon.onGUIOnce = null;
		});
	}



	#region -- Callback --
	
	/// <summary> 當 level 被讀取時所做的事 (繼撰者必須在 OnLevelWasLoaded() 中呼叫 _onLevelWasLoaded()) </summary>
	public static event Action onLevelWasLoaded {
		// Subscribing creates the daemon, and a delegate already in the invocation list is
		// skipped, so a repeated subscription runs once.
		add {
			if (Instance._onLevelWasLoaded == null ||
				!Instance._onLevelWasLoaded.GetInvocationList().Contains(value)) {
				Instance._onLevelWasLoaded += value;
			}
		}
		remove {
			// Instance is not touched while quitting, because it throws if no component exists at
			// that point.
			if (!destroyed) {
				Instance._onLevelWasLoaded -= value;
			}
		}
	}
	private event Action _onLevelWasLoaded;
	void OnLevelWasLoaded()
	{
		if (_onLevelWasLoaded != null) {
			_onLevelWasLoaded();
		}
	}



	public static event Action<bool> onApplicationFocus;
	void OnApplicationFocus(bool focusStatus)
	{
		if (onApplicationFocus != null) {
			onApplicationFocus(focusStatus);
		}
	}

	
	
	public static event Action<bool> onApplicationPause;
	void OnApplicationPause(bool pauseStatus)
	{
		if (onApplicationPause != null) {
			onApplicationPause(pauseStatus);
		}
	}
	
	
	
	public static event Action onApplicationQuit;
	void OnApplicationQuit()
	{	isQuitting = true;
		if (onApplicationQuit != null) {
			onApplicationQuit();
		}
	}
	public static bool isQuitting { get; private set; }



	public static event Action onGUI;
	public static event Action onGUIOnce;
	void OnGUI()
	{
		if (onGUI != null) {
			// Each handler is wrapped on its own, so it gets its own full-screen layout area and
			// starts from reset GUI state.
			foreach (var i in onGUI.GetInvocationList()) {
				_OnGUI(i as Action);
			}
		}
		if (onGUIOnce != null) {
			var calls = onGUIOnce.GetInvocationList();
			foreach (var i in calls) {
				_OnGUI(i as Action);
			}
		}
	}
	void _OnGUI(Action callback)
	{
		var tempSkin = GUI.skin;
		
		GUILayout.BeginArea( new Rect(0,0,Screen.width,Screen.height) );
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		callback();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		
		// Restore
		GUI.skin = tempSkin;
		GUI.depth = 1;
		GUI.enabled = true;
		GUI.matrix = Matrix4x4.identity;
		Color color = Color.white; GUI.backgroundColor = color;
		GUI.contentColor = color;
		GUI.color = color;
	}




	public static event Action calledFromMainThread {
		add {
			// Adds and removes take the lock because they may come from worker threads while
			// Update drains the list on the main thread.
			lock (mainThreadActions) {
				mainThreadActions.Add( value );
			}
		}
		remove {
			lock (mainThreadActions) {
				mainThreadActions.Remove( value );
			}
		}
	}
	void Update()
	{
		// frameCount wraps to zero after int.MaxValue instead of overflowing.
		if (frameCount == int.MaxValue) {
			frameCount =  0;
		}
		else {
			frameCount += 1;
		}
		Action[] acts;
		lock (mainThreadActions) {
			// The list is copied and cleared under the lock, and the copy runs outside it. An
			// action can therefore queue more work, which runs in the next Update, and an
			// exception from one action is swallowed so the rest still run.
			acts = mainThreadActions.ToArray();
			mainThreadActions.Clear();
		}
		foreach (var act in acts) {
			if (act != null) {
				try { act(); }
				catch {}
			}
		}
	}
	static List<Action> mainThreadActions = new List<Action>();
	#endregion, Callback



	#region -- E.t.c --
	public static WaitForEndOfFrame waitForEndOfFrame { get { return _waitForEndOfFrame; } }
	static WaitForEndOfFrame _waitForEndOfFrame = new WaitForEndOfFrame();
	public static WaitForFixedUpdate waitForFixedUpdate { get { return _waitForFixedUpdate; } }
	static WaitForFixedUpdate _waitForFixedUpdate = new WaitForFixedUpdate();
	public static int frameCount { get; private set; }
	#endregion, E.t.c


	#region -- Call API --
	public static void CancelCall(Coroutine coroutine)
	{
		if (coroutine != null) {
			Instance.StopCoroutine(coroutine);
		}
	}
	public static Coroutine DelayCall(float seconds, Action callback)
	{
		return Instance.StartCoroutine( _DelayCall(seconds, callback) );
	}
	public static Coroutine UntilCall(Func<bool> condition, Action callback)
	{
		return Instance.StartCoroutine( _UntilCall(condition, callback) );
	}
	public static Coroutine WhileCall(Func<bool> condition, Action callback)
	{
		return Instance.StartCoroutine( _WhileCall(condition, callback, false) );
	}
	public static Coroutine WhileCallOnFrameEnd(Func<bool> condition, Action callback)
	{
		return Instance.StartCoroutine( _WhileCall(condition, callback, true) );
	}
	public static Coroutine CallAfterOneFrame(Action callback)
	{
		return Instance.StartCoroutine( _CallAfterFrames(1, callback) );
	}
	public static Coroutine CallAfterFrames(int frames, Action callback)
	{
		return Instance.StartCoroutine( _CallAfterFrames(frames, callback) );
	}
	public static Coroutine CallOnFrameEnd(Action callback)
	{
		return Instance.StartCoroutine( _CallOnFrameEnd(callback) );
	}
	static IEnumerator _DelayCall(float seconds, Action callback)
	{	var start = Time.realtimeSinceStartup;
		// Real time is used, so Time.timeScale does not stretch the delay. With seconds 0 the loop
		// never yields, and the callback runs inside the StartCoroutine call.
		while (Time.realtimeSinceStartup - start < seconds) {
			yield return null;
		}
		if (IsValid(callback)) {
			callback();
		}
	}
	static IEnumerator _UntilCall(Func<bool> condition, Action callback)
	{
		while (IsValid(condition) && !condition()) {
			yield return null;
		}
		if (IsValid(callback)) {
			callback();
		}
	}
	static IEnumerator _WhileCall(Func<bool> condition, Action callback, bool waitForFrameEnd)
	{
		while (true)
		{	if (waitForFrameEnd) {
				yield return waitForEndOfFrame;
			}
			if (IsValid(condition) && IsValid(callback) && condition()) {
				callback();
				yield return null;
			}
			else yield break;
		}
	}
	static IEnumerator _CallAfterFrames(int frames, Action callback)
	{
		// With frames 0 the callback runs at once; with frames 2 it waits two frames.
		for (int i=0; i<frames; i+=1) {
			yield return null;
		}
		if (IsValid(callback)) {
			callback();
		}
	}
	static IEnumerator _CallOnFrameEnd(Action callback)
	{
		yield return waitForEndOfFrame;
		if (IsValid(callback)) {
			callback();
		}
	}
	static bool IsValid(Delegate callback)
	{
		// A delegate is callable when its method is static or its target is non-null.
		return callback != null && (callback.Method.IsStatic || callback.Target != null);
	}
	#endregion, Call API
}
