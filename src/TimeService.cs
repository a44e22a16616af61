/*
 * ClientTime reads the device clock. ServerTime keeps the server time passed to Initialize and
 * advances it by the real time elapsed since that call. Every ServerTime read throws
 * InvalidOperationException until Initialize has run.
 */
using System;
using UnityEngine;

public static class ClientTime {
	public static TimeSpan UtcOffset { get { return DateTimeOffset.Now.Offset; } }
	public static DateTimeOffset Now { get {return new DateTimeOffset(DateTimeOffset.Now.Ticks, DateTimeOffset.Now.Offset);} }
}

public static class ServerTime {
	private static DateTimeOffset _ServerTime;
	private static float _ClientTimeStamp = 0f;
	private static bool _Initialized = false;
	private static readonly DateTimeOffset Epoch = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);

	public static void Initialize(DateTimeOffset time) {
		_ServerTime = time;
		_ClientTimeStamp = Time.realtimeSinceStartup;
		_Initialized = true;
	}

	public static TimeSpan UtcOffset { get { Validate(); return _ServerTime.Offset; } }

	public static long TimeStamp {
		get {
			DateTimeOffset UnixEpoch = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
			// Whole seconds since the Unix epoch, with the fraction cut off by the cast.
			return (long)(Now.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}
	}

	private static void Validate() {
		if(_Initialized == false) throw new InvalidOperationException("Please set utc offset!!");
	}

	private static float Timepass
	{
		get { return Time.realtimeSinceStartup - _ClientTimeStamp; }
	}

	public static DateTimeOffset Now {
		// E.g. initialized with time T at realtime 10 s, a read at 25.5 s returns T plus 15.5 s.
		get { Validate(); return _ServerTime.AddSeconds(Timepass); }
	}

	public static DateTimeOffset Now_noTimepass {
		get { Validate(); return _ServerTime; }
	}

	public static DateTimeOffset ConvertUnixTime(long timestamp) {
		Validate();
		// The result is shown in the server's offset, not the device's.
		return Epoch.AddSeconds(timestamp).ToOffset(UtcOffset);
	}
}
