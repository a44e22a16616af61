// Stands in for the engine's AnimationCurve and Keyframe: keys kept and evaluated with cubic Hermite interpolation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}

		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	public class AnimationCurve
	{
		// not readonly: Instantiate copies it
		List<Keyframe> points = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		/// <summary>A copy of the keys, sorted by time; setting replaces them all.</summary>
		public Keyframe[] keys
		{
			get { return points.ToArray(); }
			set
			{
				points.Clear();
				if (value != null)
				{
					points.AddRange(value);
					points.Sort((a, b) => a.time.CompareTo(b.time));
				}
			}
		}

		public int length { get { return points.Count; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		/// <summary>Adds the key in time order; returns its index, or -1 when a key already sits at that time.</summary>
		public int AddKey(Keyframe key)
		{
			int index = 0;
			while (index < points.Count && points[index].time < key.time)
			{
				index++;
			}
			if (index < points.Count && points[index].time == key.time)
			{
				return -1;
			}
			points.Insert(index, key);
			return index;
		}

		/// <summary>Sets both tangents of key index to a slope between the slopes to its neighbours.</summary>
		public void SmoothTangents(int index, float weight)
		{
			if (index < 0 || index >= points.Count)
			{
				return;
			}
			Keyframe key = points[index];
			float? before = index > 0 ? Slope(points[index - 1], key) : (float?)null;
			float? after = index + 1 < points.Count ? Slope(key, points[index + 1]) : (float?)null;
			float slope = before.HasValue && after.HasValue
				? (1f + weight) * 0.5f * before.Value + (1f - weight) * 0.5f * after.Value
				: before ?? after ?? 0f;
			key.inTangent = slope;
			key.outTangent = slope;
			points[index] = key;
		}

		static float Slope(Keyframe a, Keyframe b)
		{
			return b.time != a.time ? (b.value - a.value) / (b.time - a.time) : 0f;
		}

		/// <summary>The curve's value at time, held at the first and last keys outside their range.</summary>
		public float Evaluate(float time)
		{
			if (points.Count == 0)
			{
				return 0f;
			}
			if (time <= points[0].time)
			{
				return points[0].value;
			}
			Keyframe last = points[points.Count - 1];
			if (time >= last.time)
			{
				return last.value;
			}
			int i = 1;
			while (points[i].time < time)
			{
				i++;
			}
			Keyframe k0 = points[i - 1], k1 = points[i];
			float dt = k1.time - k0.time;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
		}
	}
}
