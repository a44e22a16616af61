// Stand-in for the engine's player loop and scene manager: the API the host and the tests drive the stand-in with.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	// One frame (Step): posted actions, pending Start, FixedUpdate, Update, Invoke timers, coroutines,
	// LateUpdate, OnGUI, end-of-frame coroutines, pending Destroy, pending level load.
	// Time advances FrameTime (1/60 s) a frame, or by the real time passed when RealTime is set.
	public static class EngineLoop
	{
		// ---- settings for the host ----

		public static float FrameTime { get; set; } = 1f / 60f;
		// true: Step waits for the frame's time and time advances by the real time passed
		public static bool RealTime { get; set; }
		public static bool CallOnGUI { get; set; } = true;
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
		public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool IsEditor { get; set; }
		// set by Application.Quit; the host ends its loop
		public static bool QuitRequested { get; private set; }
		// the URLs Application.OpenURL was asked to open, in order
		public static readonly List<string> OpenedUrls = new List<string>();

		public static string ResourcesPath
		{
			get { return Resources.Root; }
			set { Resources.Root = value; }
		}

		public static string PlayerPrefsPath
		{
			get { return PlayerPrefs.FilePath; }
			set { PlayerPrefs.FilePath = value; }
		}

		// ---- state ----

		static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
		static readonly List<PendingLoad> s_PendingLoads = new List<PendingLoad>();
		static readonly List<string> s_Scenes = new List<string>();
		static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static double s_LastFrameReal = -1;
		static float s_FixedAccumulator;
		static int s_SuspendActivation;
		static bool s_InStep;
		[ThreadStatic] static int s_CreatingAssets;

		internal static int s_LoadedLevel;
		internal static string s_LoadedLevelName = string.Empty;

		sealed class InvokeEntry
		{
			public MonoBehaviour Behaviour;
			public string Name;
			public MethodInfo Method;
			public float Due;
			public float Rate;
			public bool Cancelled;
		}

		sealed class PendingLoad
		{
			public int Index;
			public bool Additive;
			public AsyncOperation Operation;
		}

		// ---- scenes ----

		// The scenes of the build, in order: index i is Application.LoadLevel(i).
		public static void RegisterScenes(params string[] buildOrder)
		{
			s_Scenes.Clear();
			s_Scenes.AddRange(buildOrder);
		}

		// What a scene starts with: the builder creates its root GameObjects (and their components).
		// Awake/OnEnable run after the builder returns, Start on the next frame, as when a scene loads.
		public static void RegisterSceneBuilder(string sceneName, Action build)
		{
			s_Builders[sceneName] = build;
		}

		// Loads scene 0 now.
		public static void LoadFirstScene()
		{
			if (s_Scenes.Count == 0)
				throw new InvalidOperationException("EngineLoop.RegisterScenes was not called");
			LoadNow(0, false, false);
		}

		internal static int SceneCount { get { return s_Scenes.Count; } }

		internal static int SceneIndex(string name)
		{
			for (int i = 0; i < s_Scenes.Count; i++)
				if (string.Equals(s_Scenes[i], name, StringComparison.OrdinalIgnoreCase))
					return i;
			return -1;
		}

		internal static bool IsLoadingLevel { get { return s_PendingLoads.Count > 0; } }

		internal static AsyncOperation RequestLoad(int index, bool additive, string requested)
		{
			AsyncOperation op = new AsyncOperation();
			if (index < 0 || index >= s_Scenes.Count)
			{
				Debug.LogError("Level '" + requested + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				op.m_IsDone = true;
				return op;
			}
			s_PendingLoads.Add(new PendingLoad { Index = index, Additive = additive, Operation = op });
			return op;
		}

		static void LoadNow(int index, bool additive, bool tellLoaded)
		{
			string sceneName = s_Scenes[index];
			if (!additive)
			{
				foreach (GameObject root in s_Roots.ToArray())
					if (!root.m_DontDestroyOnLoad)
						root.DestroyNow();
				s_LoadedLevel = index;
				s_LoadedLevelName = sceneName;
				Time.s_LevelLoadTime = Time.s_Time;
			}
			Action build;
			s_Builders.TryGetValue(sceneName, out build);
			s_SuspendActivation++;
			try
			{
				if (build != null)
					build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_SuspendActivation--;
			}
			foreach (GameObject root in s_Roots.ToArray())
				Lifecycle.Refresh(root);
			if (!additive && tellLoaded)
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
					if (!mb.m_Destroyed && mb.m_OnEnableCalled)
						Lifecycle.Call(mb, Lifecycle.For(mb.GetType()).OnLevelWasLoaded, index);
		}

		// ---- objects ----

		internal static bool ActivationSuspended { get { return s_SuspendActivation > 0; } }

		internal static void SuspendActivation() { s_SuspendActivation++; }
		internal static void ResumeActivation() { s_SuspendActivation--; }

		// While set, new GameObjects are assets (prefabs): not in the scene, no life cycle.
		internal static bool CreatingAssets { get { return s_CreatingAssets > 0; } }
		internal static void BeginAssets() { s_CreatingAssets++; }
		internal static void EndAssets() { s_CreatingAssets--; }

		internal static void AddRoot(GameObject go)
		{
			if (go.m_Live && !go.m_Destroyed && !s_Roots.Contains(go))
				s_Roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			s_Roots.Remove(go);
		}

		// Every GameObject of the scene, parents before children; inactive ones only when asked.
		internal static List<GameObject> AllSceneObjects(bool includeInactive)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in s_Roots.ToArray())
				Collect(root, includeInactive, list);
			return list;
		}

		static void Collect(GameObject go, bool includeInactive, List<GameObject> list)
		{
			if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf))
				return;
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
				Collect(child.m_GameObject, includeInactive, list);
		}

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			s_Behaviours.Add(mb);
			s_PendingStart.Add(mb);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.s_Time + delay : float.NegativeInfinity));
		}

		// ---- coroutines and invokes ----

		internal static void AddCoroutine(Coroutine c)
		{
			s_Coroutines.Add(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			if (!owner.m_HasCoroutines)
				return;
			foreach (Coroutine c in s_Coroutines)
				if (!c.m_Done && ReferenceEquals(c.m_Owner, owner) && which(c))
					c.Stop();
		}

		internal static void AddInvoke(MonoBehaviour mb, string name, MethodInfo method, float delay, float rate)
		{
			s_Invokes.Add(new InvokeEntry { Behaviour = mb, Name = name, Method = method, Due = Time.s_Time + delay, Rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour mb, string name)
		{
			if (!mb.m_HasInvokes)
				return;
			foreach (InvokeEntry e in s_Invokes)
				if (ReferenceEquals(e.Behaviour, mb) && (name == null || e.Name == name))
					e.Cancelled = true;
		}

		static void RunCoroutines(Coroutine.WaitKind phase)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.IsReady(phase))
					c.Advance();
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.Cancelled || e.Due > Time.s_Time)
					continue;
				if (e.Behaviour.m_Destroyed)
				{
					e.Cancelled = true;
					continue;
				}
				if (e.Rate > 0f)
					e.Due += e.Rate;
				else
					e.Cancelled = true;
				Lifecycle.Call(e.Behaviour, e.Method, null);
			}
			s_Invokes.RemoveAll(e => e.Cancelled);
		}

		// ---- posting from other threads ----

		// Hands work to the main loop; it runs at the start of the next frame.
		public static void Post(Action action)
		{
			if (action != null)
				s_Posted.Enqueue(action);
		}

		static void RunPosted()
		{
			int n = s_Posted.Count;
			Action a;
			while (n-- > 0 && s_Posted.TryDequeue(out a))
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		// ---- the frame ----

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				Step();
		}

		// Steps until cond() holds (checked before each frame); false when maxFrames passed first.
		public static bool RunUntil(Func<bool> cond, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (cond())
					return true;
				Step();
			}
			return cond();
		}

		public static void Step()
		{
			if (s_InStep)
				throw new InvalidOperationException("EngineLoop.Step called inside a frame");
			s_InStep = true;
			try
			{
				AdvanceClock();
				RunPosted();
				RunPendingStarts();
				RunFixedSteps();
				RunPendingStarts();
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
					if (Runs(mb) && mb.m_Update != null)
						Lifecycle.CallFast(mb, mb.m_Update);
				RunInvokes();
				RunCoroutines(Coroutine.WaitKind.NextFrame);
				RunPendingStarts();
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
					if (Runs(mb) && mb.m_LateUpdate != null)
						Lifecycle.CallFast(mb, mb.m_LateUpdate);
				// OnGUI runs once per frame with no GUI events; Unity calls it once for each GUI
				// event, which means at least a layout call and a repaint call per frame.
				if (CallOnGUI)
					foreach (MonoBehaviour mb in s_Behaviours.ToArray())
						if (Runs(mb) && mb.m_OnGUI != null)
							Lifecycle.CallFast(mb, mb.m_OnGUI);
				RunCoroutines(Coroutine.WaitKind.EndOfFrame);
				RunDestroys();
				RunLevelLoads();
				Compact();
			}
			finally
			{
				s_InStep = false;
			}
		}

		static bool Runs(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.m_Started || !mb.m_OnEnableCalled)
				return false;
			if (!mb.m_DelegatesMade)
				Lifecycle.MakeDelegates(mb);
			return true;
		}

		static void AdvanceClock()
		{
			float dt = FrameTime;
			if (RealTime)
			{
				double now = s_Clock.Elapsed.TotalSeconds;
				if (s_LastFrameReal >= 0)
				{
					double wait = s_LastFrameReal + FrameTime - now;
					if (wait > 0)
					{
						Thread.Sleep(TimeSpan.FromSeconds(wait));
						now = s_Clock.Elapsed.TotalSeconds;
					}
					dt = (float)(now - s_LastFrameReal);
				}
				s_LastFrameReal = now;
			}
			Time.s_Realtime += dt;
			if (dt > Time.maximumDeltaTime)
				dt = Time.maximumDeltaTime;
			Time.s_FrameCount++;
			Time.s_UnscaledDeltaTime = dt;
			Time.s_UnscaledTime += dt;
			Time.s_DeltaTime = dt * Time.timeScale;
			Time.s_Time += Time.s_DeltaTime;
		}

		static void RunPendingStarts()
		{
			if (s_PendingStart.Count == 0)
				return;
			foreach (MonoBehaviour mb in s_PendingStart.ToArray())
			{
				if (mb.m_Destroyed || mb.m_Started)
				{
					s_PendingStart.Remove(mb);
					continue;
				}
				if (!mb.m_OnEnableCalled)
					continue;
				s_PendingStart.Remove(mb);
				Lifecycle.Start(mb);
			}
		}

		static void RunFixedSteps()
		{
			float step = Time.fixedDeltaTime;
			if (step <= 0f)
				return;
			s_FixedAccumulator += Time.s_DeltaTime;
			int guard = 0;
			while (s_FixedAccumulator >= step && guard++ < 20)
			{
				s_FixedAccumulator -= step;
				Time.s_InFixedStep = true;
				try
				{
					foreach (MonoBehaviour mb in s_Behaviours.ToArray())
						if (Runs(mb) && mb.m_FixedUpdate != null)
							Lifecycle.CallFast(mb, mb.m_FixedUpdate);
				}
				finally
				{
					Time.s_InFixedStep = false;
				}
				RunCoroutines(Coroutine.WaitKind.FixedUpdate);
			}
			// After twenty fixed steps in one frame the leftover time is dropped; Unity sets no
			// such count and bounds the catch-up only through maximumDeltaTime.
			if (guard >= 20)
				s_FixedAccumulator = 0f;
		}

		static void RunDestroys()
		{
			if (s_DestroyQueue.Count == 0)
				return;
			float now = Time.s_Time;
			List<KeyValuePair<Object, float>> due = s_DestroyQueue.FindAll(p => p.Value <= now);
			s_DestroyQueue.RemoveAll(p => p.Value <= now);
			foreach (KeyValuePair<Object, float> p in due)
				if (!p.Key.m_Destroyed)
					p.Key.DestroyNow();
		}

		static void RunLevelLoads()
		{
			while (s_PendingLoads.Count > 0)
			{
				PendingLoad load = s_PendingLoads[0];
				s_PendingLoads.RemoveAt(0);
				LoadNow(load.Index, load.Additive, true);
				load.Operation.m_IsDone = true;
			}
		}

		static void Compact()
		{
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Done);
			s_DestroyQueue.RemoveAll(p => p.Key.m_Destroyed);
		}

		// ---- application events ----

		internal static void Quit()
		{
			// Scripts get OnApplicationQuit only and nothing is disabled or destroyed, so frames
			// go on if the host keeps stepping; quitting a Unity player goes on to OnDisable and
			// OnDestroy and ends the loop.
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken)
					Lifecycle.Call(mb, Lifecycle.For(mb.GetType()).OnApplicationQuit, null);
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		// Tells every script that the app was paused (true) or resumed (false).
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_OnEnableCalled)
					Lifecycle.Call(mb, Lifecycle.For(mb.GetType()).OnApplicationPause, paused);
		}

		public static void SendApplicationFocus(bool focused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_OnEnableCalled)
					Lifecycle.Call(mb, Lifecycle.For(mb.GetType()).OnApplicationFocus, focused);
		}

		// Destroys every object and forgets scenes, timers and time: a clean start for the next test.
		public static void Reset()
		{
			// OnDestroy may create objects (a singleton asked for again): those go too
			for (int pass = 0; pass < 10 && s_Roots.Count > 0; pass++)
				foreach (GameObject root in s_Roots.ToArray())
					root.DestroyNow();
			s_Roots.Clear();
			s_Behaviours.Clear();
			s_PendingStart.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			s_PendingLoads.Clear();
			Action a;
			while (s_Posted.TryDequeue(out a)) { }
			s_Scenes.Clear();
			s_Builders.Clear();
			Network.Reset();
			Resources.ClearCache();
			OpenedUrls.Clear();
			QuitRequested = false;
			s_LoadedLevel = 0;
			s_LoadedLevelName = string.Empty;
			s_FixedAccumulator = 0f;
			s_LastFrameReal = -1;
			Time.s_Time = Time.s_UnscaledTime = Time.s_DeltaTime = Time.s_UnscaledDeltaTime = Time.s_Realtime = Time.s_LevelLoadTime = 0f;
			Time.s_FrameCount = 0;
			Time.timeScale = 1f;
		}
	}
}
