/*
 * Mirrors the static members of UnityEngine.Debug: drawing, break and console members pass
 * straight through, while the four log methods tag each message with a Logging.Level and hand it
 * to Logging.Log, whose level mask decides what reaches Unity's console.
 */
using UnityEngine;

public sealed class Debug
{
	public static bool developerConsoleVisible {
		get { return UnityEngine.Debug.developerConsoleVisible; }
		set { UnityEngine.Debug.developerConsoleVisible = value; }
	}
	public static bool isDebugBuild {
		get { return UnityEngine.Debug.isDebugBuild; }
	}

	public static void DrawLine (Vector3 start, Vector3 end, Color? color = null, float duration = 0, bool depthTest = true)
	{
		// A null color falls back to Color.white.
		UnityEngine.Debug.DrawLine(start, end, color.HasValue ? color.Value : Color.white, duration, depthTest);
	}

	public static void DrawRay (Vector3 start, Vector3 dir, Color? color = null, float duration = 0, bool depthTest = true)
	{
		UnityEngine.Debug.DrawRay(start, dir, color.HasValue ? color.Value : Color.white, duration, depthTest);
	}

	public static void Break ()
	{
		UnityEngine.Debug.Break();
	}

	public static void DebugBreak ()
	{
		UnityEngine.Debug.DebugBreak();
	}

	public static void ClearDeveloperConsole ()
	{
		UnityEngine.Debug.ClearDeveloperConsole();
	}

	public static void Log (object message, Object context = null)
	{
		// Text starting with the \x07 character is logged at Info instead of Debug, so it still
		// appears when only the Debug level is disabled.
		Logging.Log(message != null && message.ToString().StartsWith("\x07") ? Logging.Level.Info : Logging.Level.Debug, message, context);
	}

	public static void LogWarning (object message, Object context = null)
	{
		Logging.Log(Logging.Level.Warning, message, context);
	}

	public static void LogError (object message, Object context = null)
	{
		Logging.Log(Logging.Level.Error, message, context);
	}

	public static void LogException (System.Exception exception, Object context = null)
	{
		// A null exception becomes the string "Null" in Logging.Log and is then never written.
		Logging.Log(Logging.Level.Exception, exception, context);
	}
}
