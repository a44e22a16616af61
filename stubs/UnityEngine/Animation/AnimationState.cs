// Stands in for the engine's AnimationState: one clip's play state; its time runs with the game clock while enabled.
using System;

namespace UnityEngine
{
	public sealed class AnimationState
	{
		// A copy made by Instantiate keeps its clip and settings but starts stopped.
		Animation owner;
		[NonSerialized] float localTime;
		[NonSerialized] float lastUpdate;
		[NonSerialized] bool playing;
		WrapMode wrap;
		float rate = 1f;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			this.owner = owner;
			this.clip = clip;
			this.name = name;
			weight = 1f;
		}

		public static implicit operator bool(AnimationState state)
		{
			return state != null;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }

		public WrapMode wrapMode
		{
			get
			{
				if (wrap != WrapMode.Default)
				{
					return wrap;
				}
				return clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
			}
			set { wrap = value; }
		}

		public float speed
		{
			get { return rate; }
			set { Advance(); rate = value; }
		}

		public bool enabled
		{
			get { Advance(); return playing; }
			set
			{
				Advance();
				playing = value;
				lastUpdate = Time.time;
				if (value)
				{
					owner.Wake();
				}
			}
		}

		public float time
		{
			get { Advance(); return localTime; }
			set
			{
				Advance();
				localTime = value;
				lastUpdate = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		/// <summary>Moves time on by the game time passed since the last look, firing the clip's events on the way.</summary>
		internal void Advance()
		{
			float now = Time.time;
			float passed = now - lastUpdate;
			lastUpdate = now;
			if (!playing || passed <= 0f)
			{
				return;
			}
			float from = localTime;
			localTime += passed * rate;
			WrapMode mode = wrapMode;
			float end = length;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
			{
				if (end <= 0f)
				{
					return;
				}
				while (localTime >= end)
				{
					Fire(from, end, true);
					localTime -= end;
					from = 0f;
				}
				Fire(from, localTime, false);
				return;
			}
			if (localTime >= end)
			{
				// A clamped state holds its last frame and plays on, its time running past the end
				// (normalizedTime above 1), as the engine's does; the events up to the end fire once.
				if (mode == WrapMode.ClampForever)
				{
					if (from < end)
					{
						Fire(from, end, true);
					}
					return;
				}
				Fire(from, end, true);
				playing = false;
				localTime = 0f;
				return;
			}
			Fire(from, localTime, false);
		}

		void Fire(float from, float to, bool throughEnd)
		{
			if (clip == null)
			{
				return;
			}
			foreach (AnimationEvent evt in clip.events)
			{
				if (evt.time >= from && (evt.time < to || (throughEnd && evt.time <= to)) && owner != null && owner.gameObject != null)
				{
					evt.animationState = this;
					owner.gameObject.SendMessage(evt.functionName, evt, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
