// Stands in for the engine's AudioClip: a named clip with its length; no samples are kept.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip()
		{
			name = string.Empty;
		}

		public float length { get; set; }
		public int channels { get; set; } = 2;
	}
}
