/*
 * Holds an array of animation curves set in the inspector, with no behaviour of its own.
 */
using UnityEngine;

public class TweenCurve : MonoBehaviour {

	public AnimationCurve[] curve;

}
