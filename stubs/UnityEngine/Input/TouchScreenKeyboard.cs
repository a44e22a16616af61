// Stands in for the engine's TouchScreenKeyboard: an on-screen keyboard that only keeps its text.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get { return !active; } }
		public bool wasCanceled { get; private set; }

		public static TouchScreenKeyboard Open(string text)
		{
			return new TouchScreenKeyboard { text = text ?? string.Empty, active = true };
		}
	}
}
