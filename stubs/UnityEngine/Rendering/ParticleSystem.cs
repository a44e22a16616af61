// Stands in for the engine's ParticleSystem and ParticleSystemRenderer: no particles, play state and settings kept.
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		[NonSerialized] float startedAt = -1f;

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float startDelay { get; set; }
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;

		/// <summary>Playing from Play until its delay and duration have passed, or until Stop when it loops.</summary>
		public bool isPlaying
		{
			get { return startedAt >= 0f && (loop || Time.time - startedAt < startDelay + duration); }
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren) { startedAt = Time.time; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { startedAt = -1f; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
