// Stands in for NGUI's RealTime: time that ignores the time scale (kept internal, the game does not call it).
using UnityEngine;

public static class RealTime
{
	public static float time { get { return Time.realtimeSinceStartup; } }

	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
