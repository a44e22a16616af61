using System;
using UnityEngine;

/// <summary>
/// A logging utility.
/// </summary>
public sealed class Logger
{
	/// <summary>
	/// Error message kinds.
	/// </summary>
	[Flags]
	public enum Kind
	{
		None		= 0x00,
		
		/// <summary>
		/// The log message.
		/// </summary>
		Log			= 0x01,
		
		/// <summary>
		/// The warning.
		/// </summary>
		Warning		= 0x02,
		
		/// <summary>
		/// The error message.
		/// </summary>
		Error		= 0x04,
		
		/// <summary>
		/// The exception.
		/// </summary>
		Exception	= 0x08,
		
		/// <summary>
		/// All messages.
		/// </summary>
		All			= Log | Warning | Error | Exception
	}
	
	/// <summary>
	/// Gets a value indicating if certain class of messages are suppressed.
	/// </summary>
	/// <param name='kind'>
	/// The kinds of messages to check.
	/// </param>
	public static bool IsSuppressed(Kind kind)
	{
		// True only when every bit in kind is suppressed; for a combined kind like All, partial
		// suppression returns false.
		return ((SuppressFlag & kind) == kind);
	}
	
	/// <summary>
	/// Gets or sets the kinds of messages that are suppressed.
	/// </summary>
	private static Kind suppressFlag = Kind.None;
	public static Kind SuppressFlag {
		get {
			return suppressFlag;
		}
	
		set {
			suppressFlag = value;
		}
	}
	
	#region Wrapped Methods
	/// <summary>
	/// Logs a message (wrapping Debug.Log).
	/// </summary>
	/// <param name="message">Message.</param>
	public static void Log(object message)
	{
		if (IsSuppressed(Kind.Log))
			return;
		Debug.Log(message);
	}

	/// <summary>
	/// Logs the message.
	/// </summary>
	/// <param name='message'>
	/// Message.
	/// </param>
	/// <param name='context'>
	/// Context.
	/// </param>
	public static void Log(object message, UnityEngine.Object context)
	{
		if (IsSuppressed(Kind.Log))
			return;
		Debug.Log(message, context);
	}
	
	/// <summary>
	/// Logs an error message (wrapping Debug.Log).
	/// </summary>
	/// <param name="message">Message.</param>
	public static void LogError(object message)
	{
		if (IsSuppressed(Kind.Error))
			return;
		// Errors, exceptions and warnings all go out through Debug.Log, so they reach the console
		// at normal log level.
		Debug.Log(message);
	}
	
	/// <summary>
	/// Logs the error.
	/// </summary>
	/// <param name='message'>
	/// Message.
	/// </param>
	/// <param name='context'>
	/// Context.
	/// </param>
	public static void LogError(object message, UnityEngine.Object context)
	{
		if (IsSuppressed(Kind.Error))
			return;
		Debug.Log(message, context);
	}
	
	/// <summary>
	/// Logs an exception (wrapping Debug.Log).
	/// </summary>
	/// <param name="exception">Exception.</param>
	public static void LogException(Exception exception)
	{
		if (IsSuppressed(Kind.Exception))
			return;
		Debug.Log(exception);
	}
	
	/// <summary>
	/// Logs the exception.
	/// </summary>
	/// <param name='exception'>
	/// Exception.
	/// </param>
	/// <param name='context'>
	/// Context.
	/// </param>
	public static void LogException(Exception exception, UnityEngine.Object context)
	{
		if (IsSuppressed(Kind.Exception))
			return;
		Debug.Log(exception, context);
	}
	
	/// <summary>
	/// Logs a warning message (wrapping Debug.Log).
	/// </summary>
	/// <param name="message">Message.</param>
	public static void LogWarning(object message)
	{
		if (IsSuppressed(Kind.Warning))
			return;
		Debug.Log(message);
	}
	
	/// <summary>
	/// Logs the warning.
	/// </summary>
	/// <param name='message'>
	/// Message.
	/// </param>
	/// <param name='context'>
	/// Context.
	/// </param>
	public static void LogWarning(object message, UnityEngine.Object context)
	{
		if (IsSuppressed(Kind.Warning))
			return;
		Debug.Log(message, context);
	}
	#endregion
}
