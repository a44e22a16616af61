// Stand-in for the engine's Debug: log lines go to the console and to Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object s_Lock = new object();
		[ThreadStatic] static bool s_InCallback;

		// the host may set it (the engine takes it from the build)
		public static bool isDebugBuild { get; set; }

		// there is no on-screen console
		public static bool developerConsoleVisible { get; set; }
		public static void ClearDeveloperConsole() { }

		public static void Log(object message) { Write(LogType.Log, message, null); }
		/// <summary>
		/// context is ignored here; Unity highlights that object when the message is picked in the
		/// editor console.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception) { LogException(exception, null); }

		public static void LogException(Exception exception, Object context)
		{
			if (exception == null)
				return;
			Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? string.Empty);
		}

		// Lines are drawn nowhere: nothing is rendered.
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

		public static void Break()
		{
			// Only logs; Unity pauses the editor.
			Write(LogType.Log, "Debug.Break", null);
		}

		public static void DebugBreak()
		{
			// Only logs; Unity breaks into an attached native debugger.
			Write(LogType.Log, "Debug.DebugBreak", null);
		}

		static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			if (stackTrace == null)
				stackTrace = type == LogType.Log ? string.Empty : Environment.StackTrace;
			lock (s_Lock)
			{
				switch (type)
				{
					case LogType.Log: Console.Out.WriteLine(text); break;
					case LogType.Warning: Console.Out.WriteLine("Warning: " + text); break;
					case LogType.Error: Console.Out.WriteLine("Error: " + text); break;
					default: Console.Out.WriteLine(type + ": " + text + Environment.NewLine + stackTrace); break;
				}
			}
			if (s_InCallback)
				return;
			s_InCallback = true;
			try
			{
				Application.RaiseLog(text, stackTrace, type);
			}
			finally
			{
				s_InCallback = false;
			}
		}
	}
}
