// Stands in for the engine's Screen, ScreenOrientation, SleepTimeout and Resolution: a 1280x720 window that keeps its settings.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed class Screen
	{
		static int screenWidth = 1280, screenHeight = 720;

		public static int width { get { return screenWidth; } }
		public static int height { get { return screenHeight; } }
		public static float dpi { get; set; } = 96f;
		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; } = true;
		public static bool lockCursor { get; set; }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }

		public static Resolution currentResolution
		{
			get { return new Resolution { width = screenWidth, height = screenHeight }; }
		}

		/// <summary>
		/// Only the current size, where Unity lists every mode the display supports.
		/// </summary>
		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
		public static Resolution[] GetResolution { get { return resolutions; } }

		/// <summary>
		/// preferredRefreshRate is ignored.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
		{
			screenWidth = width;
			screenHeight = height;
			fullScreen = fullscreen;
		}
	}
}
