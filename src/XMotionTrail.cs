using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Weapon swing trail. While m_turnOn is set, the positions of the trail's tip (this transform)
/// and base (the parent) are sampled every frame and kept for a short time, which is the band the
/// trail is drawn along; turning it off lets the band run out.
/// </summary>
public class XMotionTrail : MonoBehaviour
{
	public bool m_turnOn = false;

	private const float LifeTime = 0.2f;
	private const int MaxSamples = 32;

	private struct Sample
	{
		public Vector3 tip;
		public Vector3 root;
		public float time;
	}

	private List<Sample> m_Samples = new List<Sample>();

	private void LateUpdate()
	{
		float now = Time.time;
		m_Samples.RemoveAll(s => now - s.time > LifeTime);

		if (!m_turnOn)
		{
			return;
		}

		Transform root = transform.parent != null ? transform.parent : transform;
		Sample sample = new Sample();
		sample.tip = transform.position;
		sample.root = root.position;
		sample.time = now;
		m_Samples.Add(sample);

		if (m_Samples.Count > MaxSamples)
		{
			m_Samples.RemoveRange(0, m_Samples.Count - MaxSamples);
		}
	}

	private void OnDisable()
	{
		m_Samples.Clear();
	}
}
