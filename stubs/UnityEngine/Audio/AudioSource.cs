// Stands in for the engine's AudioSource: silent; a clip plays for its length (forever when looping) and settings are kept.
using System;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] float startedAt = -1f;
		[NonSerialized] float offset;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		float Elapsed { get { return startedAt < 0f ? offset : offset + (Time.time - startedAt) * pitch; } }
		float Length { get { return clip != null ? clip.length : 0f; } }

		public bool isPlaying
		{
			get { return startedAt >= 0f && clip != null && (loop || Elapsed < Length); }
		}

		/// <summary>Seconds into the clip.</summary>
		public float time
		{
			get
			{
				float t = Elapsed;
				return Length > 0f ? (loop ? t % Length : Mathf.Min(t, Length)) : 0f;
			}
			set
			{
				offset = value;
				if (startedAt >= 0f)
				{
					startedAt = Time.time;
				}
			}
		}

		public void Play()
		{
			offset = 0f;
			startedAt = Time.time;
		}

		/// <summary>Holds the clip where it is; Play starts it over.</summary>
		public void Pause()
		{
			if (startedAt >= 0f)
			{
				offset = Elapsed;
				startedAt = -1f;
			}
		}

		public void Stop()
		{
			startedAt = -1f;
			offset = 0f;
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
		}
	}
}
