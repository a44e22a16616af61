/*
 * Plays a chain of legacy animation clips, repeating each one the number of times given at the
 * same index in Numbers, then removes itself. Before each play, the root moves to the APControl
 * child's position and that child is reset, which carries the child's offset into the root.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayingShow : MonoBehaviour {
	public int currentAnim = 0;
	
	public List<int> Numbers = new List<int>();
	public List<AnimationClip> AnimationClips = new List<AnimationClip>();
	public Transform tAPControl;
	public List<float> Times = new List<float>();

	void  Awake ()
	{
		if(AnimationClips.Count == 0)
		{
			Destroy(this);
			return;
		}

		if(gameObject.animation == null)
		{
			gameObject.AddComponent<Animation>();
		}

		Transform[] objs = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform s in objs)
		{
			if(s.name == "APControl")
			{
				tAPControl = s;
				break;
			}
		}

		// The loop runs over Numbers, so AnimationClips needs at least as many entries.
		for(int i = 0, cnt = Numbers.Count; i < cnt; i++)
		{
			gameObject.animation.AddClip(AnimationClips[i], AnimationClips[i].name);
		}
		
		currentAnim = 0;
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void  Update ()
	{
		if(!animation.IsPlaying(AnimationClips[currentAnim].name))
		{
			PlayAnimation();
		}
	}

	void OnValidate()
	{
		Times.Clear();
		int cnt = (Numbers.Count <= AnimationClips.Count) ? Numbers.Count : AnimationClips.Count;
		for(int i = 0; i < cnt; i++)
		{
			// Each entry is a clip's total play time; for example, 2 repeats of a 1.5 second clip
			// gives 3 seconds.
			float t = Numbers[i] * AnimationClips[i].length;
			Times.Add(t);
		}
	}

	void PlayAnimation ()
	{
		while(Numbers.Count > currentAnim && Numbers[currentAnim] <= 0) currentAnim ++;

		if(Numbers.Count <= currentAnim)
		{
			Destroy(this);
			return;
		}

		if(tAPControl != null)
		{
			transform.position = tAPControl.position;
			tAPControl.localPosition = Vector3.zero;
		}

		animation.Play(AnimationClips[currentAnim].name);
		Numbers[currentAnim] --;
	}
}
