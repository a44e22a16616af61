using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Severity gate in front of the Unity console; the Debug wrapper routes every call through Log
/// here.
/// </summary>
public class Logging
{
	[Flags]
	public enum Level
	{
		/// <summary>
		/// All sets every bit, so flags added later are enabled too; Mute is zero and passes
		/// nothing.
		/// </summary>
		All			= ~0,
		Mute		= 0,
		Debug		= 1 << 0,
		Info		= 1 << 1,
		Warning		= 1 << 2,
		Error		= 1 << 3,
		Exception	= 1 << 4
	}

	static bool forceLog;
	public static Level level = Level.All;

	/// <summary>
	/// Убирает уровень логирования из строки поддерживаемых
	/// </summary>
	/// <returns>A debug level.</returns>
	/// <param name="level">Level.</param>
	public static Level DisableLevel (Level level)
	{
		var levels = (int)Logging.level & ~(int)level;
		Logging.level = (Level)levels;
		return (Level)levels;
	}

	/// <summary>
	/// Включает поддержку уровня логирования к уже включëнным
	/// </summary>
	/// <returns>A debug level.</returns>
	/// <param name="level">Level.</param>
	public static Level EnableLevel (Level level)
	{
		var levels = (int)Logging.level | (int)level;
		Logging.level = (Level)levels;
		return (Level)levels;
	}

	/// <summary>
	/// Включает заданный уровень логирования и все более высокие, игнорируя уже включëнные
	/// </summary>
	/// <returns>The level.</returns>
	/// <param name="level">Level.</param>
	public static Level TuneLevel (Level level)
	{
		Logging.level = level;
		// Mute and All (negative as int) skip the loop, so only Debug through Exception get
		// widened; e.g. Warning (4) yields Warning|Error|Exception.
		if ((int)level > 0)
			foreach (Level l in Enum.GetValues(typeof(Level)))
				if ((int)l > (int)level)
					Logging.level |= l;

		return Logging.level;
	}

	public static void Log (Level level, object msg, Object unityObj)
	{
		msg = msg ?? "Null";
		// A leading \x08 character or forceLog prints the message even when its level is disabled.
		if ((Logging.level & level) != 0 || forceLog || msg.ToString().StartsWith("\x08")) {
			switch (level) {
				case Level.Debug:
				case Level.Info:
					UnityEngine.Debug.Log(msg, unityObj);
					break;
				case Level.Warning:
					UnityEngine.Debug.LogWarning(msg, unityObj);
					break;
				case Level.Error:
					UnityEngine.Debug.LogError(msg, unityObj);
					break;
				// Non-exception objects logged at this level are dropped silently.
				case Level.Exception:
					if (msg is Exception)
						UnityEngine.Debug.LogException(msg as Exception, unityObj);
					break;
			}
		}
	}
}
