// Stands in for the engine's legacy Animation component: clips by name with their play states; nothing is posed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		// Copied on Instantiate, so a copy has the same clips (its states then point to the copy).
		List<AnimationState> states = new List<AnimationState>();
		[NonSerialized] bool ticking;

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }

		// The default clip is one of the component's clips, as a prefab keeps it.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state = states.Find(s => s.name == name);
				if (state == null && clip != null && clip.name == name)
				{
					AddClip(clip, name);
					state = states.Find(s => s.name == name);
				}
				return state;
			}
		}

		public bool isPlaying
		{
			get { return states.Exists(s => s.enabled); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				return;
			}
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(this, clip, newName));
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = this[name];
			return state != null ? state.clip : null;
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(PlayMode mode)
		{
			return clip != null && Play(clip.name, mode);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		/// <summary>Starts the named state (from the start unless it is playing) and stops the others of its layer, or all.</summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			if (state == null && clip != null && clip.name == animation)
			{
				AddClip(clip, animation);
				state = this[animation];
			}
			if (state == null || !enabled)
			{
				return false;
			}
			foreach (AnimationState other in states)
			{
				if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer))
				{
					Stop(other);
				}
			}
			if (!state.enabled)
			{
				state.time = 0f;
			}
			state.weight = 1f;
			state.enabled = true;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			Play(animation);
			return this[animation];
		}

		/// <summary>Starts the named state at the given weight without stopping the others.</summary>
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				return;
			}
			if (!state.enabled)
			{
				state.time = 0f;
			}
			state.weight = targetWeight;
			state.enabled = true;
		}

		public void Stop()
		{
			foreach (AnimationState state in states)
			{
				Stop(state);
			}
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				Stop(state);
			}
		}

		static void Stop(AnimationState state)
		{
			state.enabled = false;
			state.time = 0f;
		}

		/// <summary>Brings every state up to the current time, firing the events passed.</summary>
		public void Sample()
		{
			foreach (AnimationState state in states.ToArray())
			{
				state.Advance();
			}
		}

		/// <summary>While a state plays, the frame loop samples this animation once a frame so its events fire.</summary>
		internal void Wake()
		{
			if (!ticking)
			{
				ticking = true;
				EngineLoop.Post(Tick);
			}
		}

		void Tick()
		{
			ticking = false;
			if (this == null)
			{
				return;
			}
			Sample();
			if (isPlaying)
			{
				Wake();
			}
		}

		public IEnumerator GetEnumerator()
		{
			return states.ToArray().GetEnumerator();
		}
	}
}
