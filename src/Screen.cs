/*
 * Mirrors UnityEngine.Screen as a static class of the same name, passing most members straight
 * through while adding a dpi fallback, a remembered physical size, a logical dpi and a
 * resolution-change event. SetResolution records the original size and asks Unity for the new one.
 * Once the reported size matches the request, it clears the cached logical dpi and raises
 * onSetResolution.
 */
using UnityEngine;

public sealed class Screen {
	public static bool
		autorotateToLandscapeLeft
	{
		get { return UnityEngine.Screen.autorotateToLandscapeLeft; }
		set { UnityEngine.Screen.autorotateToLandscapeLeft = value; }
	}

	public static bool
		autorotateToLandscapeRight
	{
		get { return UnityEngine.Screen.autorotateToLandscapeRight; }
		set { UnityEngine.Screen.autorotateToLandscapeRight = value; }
	}

	public static bool
		autorotateToPortrait
	{
		get { return UnityEngine.Screen.autorotateToPortrait; }
		set { UnityEngine.Screen.autorotateToPortrait = value; }
	}

	public static bool
		autorotateToPortraitUpsideDown
	{
		get { return UnityEngine.Screen.autorotateToPortraitUpsideDown; }
		set { UnityEngine.Screen.autorotateToPortraitUpsideDown = value; }
	}

	public static Resolution
		currentResolution
	{
		get { return UnityEngine.Screen.currentResolution; }
	}

	public static float
		dpi
	{
		get { return UnityEngine.Screen.dpi > 1 ? UnityEngine.Screen.dpi : 132f; } // iPhone 5, 4 inch, 1136 * 640, dpi : 326, default logical dpi 132.
	}

	public static bool
		fullScreen
	{
		get { return UnityEngine.Screen.fullScreen; }
		set { UnityEngine.Screen.fullScreen = value; }
	}

	public static Resolution[]
		GetResolution
	{
		get { return UnityEngine.Screen.GetResolution; }
	}

	public static int
		height
	{
		get { return UnityEngine.Screen.height; }
	}

	public static bool
		lockCursor
	{
		get { return UnityEngine.Screen.lockCursor; }
		set { UnityEngine.Screen.lockCursor = value; }
	}

	public static ScreenOrientation
		orientation
	{
		get { return UnityEngine.Screen.orientation; }
		set { UnityEngine.Screen.orientation = value; }
	}

	public static Resolution[]
		resolutions
	{
		get { return UnityEngine.Screen.resolutions; }
	}

	public static bool
		showCursor
	{
		get { return UnityEngine.Screen.showCursor; }
		set { UnityEngine.Screen.showCursor = value; }
	}

	public static int
		sleepTimeout
	{
		get { return UnityEngine.Screen.sleepTimeout; }
		set { UnityEngine.Screen.sleepTimeout = value; }
	}

	public static void
		SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
	{
		// The size before the first change is captured here, so physicalWidth and physicalHeight
		// keep the original resolution afterwards.
		_physicalWidth = _physicalWidth ?? UnityEngine.Screen.width;
		_phyicalHeight = _phyicalHeight ?? UnityEngine.Screen.height;
		UnityEngine.Screen.SetResolution(width, height, fullscreen, preferredRefreshRate);

		// Cancelling the earlier wait means only the most recent request raises the event.
		CDaemon.CancelCall(untilCall);
		// The condition compares the wrapper's width and height, which read Unity's current
		// values, with the requested size.
		untilCall = CDaemon.UntilCall(() => Screen.width == width && Screen.height == height,
		                              () => {
			untilCall = null;
			_logicalDpi = null;
			if(onSetResolution != null) onSetResolution();
		});
	}

	public static event System.Action onSetResolution;
	static Coroutine untilCall;

	public static int width {get {return UnityEngine.Screen.width;}}
	/// <summary>
	/// Reading either property before any SetResolution captures the current size and keeps it from
	/// then on.
	/// </summary>
	public static float physicalWidth {get {return (_physicalWidth ?? (_physicalWidth = UnityEngine.Screen.width)).Value;}}
	public static float physicalHeight {get {return (_phyicalHeight ?? (_phyicalHeight = UnityEngine.Screen.height)).Value;}}
	/// <summary>
	/// Engine dpi times the current pixel diagonal is cached, then divided by the physical
	/// diagonal; e.g. dpi 326, physical 1136x640 (diagonal about 1304) and current 568x320 (about
	/// 652) give about 163.
	/// </summary>
	public static float logicalDpi {get {return (_logicalDpi ?? (_logicalDpi = UnityEngine.Screen.dpi * new Vector2(width, height).magnitude)).Value / new Vector2(physicalWidth, physicalHeight).magnitude;}}

	static float? _physicalWidth, _phyicalHeight, _logicalDpi;
}
