using UnityEngine;
using System.Collections.Generic;

public class AnimationModel : MonoBehaviour
{
    public AnimationClip[] clips;
    Dictionary<string, AnimationClip> clipMap = new Dictionary<string, AnimationClip>();
    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Unknown names return null; clipMap gets no entries from this class, so a lookup here finds
	/// nothing.
	/// </summary>
	public AnimationClip GetAnimationClip(string clipName)
	{
		try
		{
			return clipMap[clipName];
		}
		catch
		{
			return null;
		}
	}
}
