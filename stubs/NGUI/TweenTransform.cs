// Stands in for NGUI's TweenTransform: moves, turns and scales the object from one transform to another.
using UnityEngine;

/// <summary>
/// Blends position, rotation and scale toward 'to', starting from 'from' or else the first-step
/// values.
/// </summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;
	public bool parentWhenFinished = false;

	Transform mTrans;
	Vector3 mPos;
	Quaternion mRot;
	Vector3 mScale;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null)
			return;
		if (mTrans == null)
		{
			mTrans = transform;
			mPos = mTrans.position;
			mRot = mTrans.rotation;
			mScale = mTrans.localScale;
		}
		if (from != null)
		{
			mTrans.position = from.position * (1f - factor) + to.position * factor;
			mTrans.localScale = from.localScale * (1f - factor) + to.localScale * factor;
			mTrans.rotation = Quaternion.Slerp(from.rotation, to.rotation, factor);
		}
		else
		{
			mTrans.position = mPos * (1f - factor) + to.position * factor;
			mTrans.localScale = mScale * (1f - factor) + to.localScale * factor;
			mTrans.rotation = Quaternion.Slerp(mRot, to.rotation, factor);
		}
		if (parentWhenFinished && isFinished)
			mTrans.parent = to;
	}
}
