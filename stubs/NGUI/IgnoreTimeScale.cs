// Stands in for NGUI's IgnoreTimeScale: a behaviour base that measures frame time while the time scale is changed.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	float mTimeDelta;

	public float realTimeDelta { get { return mTimeDelta; } }

	protected float UpdateRealTimeDelta()
	{
		mTimeDelta = RealTime.deltaTime;
		return mTimeDelta;
	}
}
