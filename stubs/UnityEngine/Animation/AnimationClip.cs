// Stands in for the engine's AnimationClip and AnimationEvent: a clip's length, wrap mode and events, kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
		public string stringParameter { get; set; }
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public SendMessageOptions messageOptions { get; set; }
		public AnimationState animationState { get; internal set; }
	}

	public sealed class AnimationClip : Object
	{
		readonly List<AnimationEvent> added = new List<AnimationEvent>();

		public AnimationClip()
		{
			name = string.Empty;
		}

		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		/// <summary>The events in time order.</summary>
		public AnimationEvent[] events
		{
			get { return added.ToArray(); }
			set
			{
				added.Clear();
				if (value != null)
				{
					added.AddRange(value);
					added.Sort((a, b) => a.time.CompareTo(b.time));
				}
			}
		}

		public void AddEvent(AnimationEvent evt)
		{
			int index = added.FindLastIndex(e => e.time <= evt.time) + 1;
			added.Insert(index, evt);
		}

		/// <summary>No property is animated here; the curve only stretches the clip to its last key.</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve != null && curve.length > 0)
			{
				length = Math.Max(length, curve.keys[curve.length - 1].time);
			}
		}
	}
}
