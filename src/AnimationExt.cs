using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Helpers on the legacy Animation component.
/// </summary>
public static class AnimationExt
{
	/// <summary>
	/// Coroutine: plays the named clip and calls back once it has stopped playing (at once when the
	/// clip cannot be played).
	/// </summary>
	public static IEnumerator PlayWithOptions(this Animation animation, string clipName, Action callback)
	{
		if (animation.Play(clipName))
		{
			while (animation != null && animation.IsPlaying(clipName))
			{
				yield return null;
			}
		}
		callback();
	}
}
