// Stands in for the engine's GUI Event: the event being handled; with nothing drawn it is always a layout pass.
namespace UnityEngine
{
	public sealed class Event
	{
		static Event currentEvent;
		static int currentFrame = -1;

		/// <summary>A fresh layout event each frame, unless one was set for this frame.</summary>
		public static Event current
		{
			get
			{
				if (currentEvent == null || currentFrame != Time.frameCount)
				{
					currentEvent = new Event();
					currentFrame = Time.frameCount;
				}
				return currentEvent;
			}
			set
			{
				currentEvent = value;
				currentFrame = Time.frameCount;
			}
		}

		public EventType type { get; set; } = EventType.Layout;
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public bool alt { get; set; }
		public int clickCount { get; set; }

		public void Use()
		{
			type = EventType.Used;
		}
	}
}
