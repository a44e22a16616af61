// Stand-in for the engine's Application: levels, paths, platform and the log callback.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_LogCallback;

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_LogCallback = handler;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback cb = s_LogCallback;
			if (cb != null)
				cb(condition, stackTrace, type);
		}

		// ---- levels (loaded at the end of the frame) ----

		public static void LoadLevel(int index) { EngineLoop.RequestLoad(index, false, index.ToString()); }
		public static void LoadLevel(string name) { EngineLoop.RequestLoad(EngineLoop.SceneIndex(name), false, name); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineLoop.RequestLoad(EngineLoop.SceneIndex(levelName), false, levelName); }
		public static void LoadLevelAdditive(string name) { EngineLoop.RequestLoad(EngineLoop.SceneIndex(name), true, name); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineLoop.RequestLoad(EngineLoop.SceneIndex(levelName), true, levelName); }

		public static bool CanStreamedLevelBeLoaded(int levelIndex) { return levelIndex >= 0 && levelIndex < EngineLoop.SceneCount; }
		public static bool CanStreamedLevelBeLoaded(string levelName) { return EngineLoop.SceneIndex(levelName) >= 0; }

		public static int loadedLevel { get { return EngineLoop.s_LoadedLevel; } }
		public static string loadedLevelName { get { return EngineLoop.s_LoadedLevelName; } }
		public static bool isLoadingLevel { get { return EngineLoop.IsLoadingLevel; } }

		public static void Quit()
		{
			EngineLoop.Quit();
		}

		// ---- platform ----

		public static RuntimePlatform platform { get { return EngineLoop.Platform; } }
		public static bool isMobilePlatform { get { return EngineLoop.Platform == RuntimePlatform.Android || EngineLoop.Platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isEditor { get { return EngineLoop.IsEditor; } }
		public static bool isWebPlayer { get { return false; } }
		public static NetworkReachability internetReachability { get { return EngineLoop.Reachability; } }
		// the stand-in has none of the paid engine's extra features
		public static bool HasProLicense() { return false; }
		/// <summary>
		/// Only stored: EngineLoop.Step takes each frame's length from EngineLoop.FrameTime and
		/// does not read this, while in Unity it sets the frame rate the player aims for.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;

		// no browser page hosts the stand-in, so there is no page to run the script in
		public static void ExternalEval(string script) { }

		public static void OpenURL(string url)
		{
			// Only logs the URL and appends it to EngineLoop.OpenedUrls; Unity opens it with the
			// system's default handler, such as a browser.
			Debug.Log("OpenURL: " + url);
			lock (EngineLoop.OpenedUrls)
				EngineLoop.OpenedUrls.Add(url);
		}

		// ---- paths ----

		static string Under(string name)
		{
			string p = Path.Combine(Environment.CurrentDirectory, name);
			Directory.CreateDirectory(p);
			return p;
		}

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string persistentDataPath { get { return Under("PersistentData"); } }
		public static string temporaryCachePath { get { return Under("TemporaryCache"); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
	}
}
