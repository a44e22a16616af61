/*
 * Plays the clip named by clipName through GameAudioManager when the configured trigger happens:
 * hover enter or exit, press or release, or click. Each handler checks that the component is
 * enabled.
 */
using UnityEngine;

public class UIButtonSoundPlayer : MonoBehaviour {

	public string 	clipName;       // the name of the button clip

	public Trigger 	trigger				= Trigger.OnClick;

	public enum Type
	{
		OK = 0,
		Cancel = 1,
	}

	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}
	
	void OnDestroy(){
       	MRelease.ClearAllObjectPoint(this);
	}

    void OnHover (bool isOver)
	{
		if (enabled)
		{
			// && binds tighter than ||, so this reads as (entering and OnMouseOver) or (leaving
			// and OnMouseOut).
			if (isOver && trigger == Trigger.OnMouseOver ||
				!isOver && trigger == Trigger.OnMouseOut)
			{
				// An empty clip name or a missing audio manager instance makes the event silent
				// rather than an error.
				if (clipName != string.Empty && GameAudioManager.Instance != null)
				{
					GameAudioManager.PlaySound(clipName);
				}
			}
		}
	}

	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if (isPressed && trigger == Trigger.OnPress ||
				!isPressed && trigger == Trigger.OnRelease)
			{
				if (clipName != string.Empty && GameAudioManager.Instance != null)
				{
					GameAudioManager.PlaySound(clipName);
				}
			}
		}
	}

	void OnClick ()
	{
		if (enabled)
		{
			if (trigger == Trigger.OnClick && clipName != string.Empty && GameAudioManager.Instance != null)
			{
				GameAudioManager.PlaySound(clipName);
			}
		}
	}
}
