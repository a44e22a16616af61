/*
 * Prepares a character model for display from semicolon-separated clip specs. Awake finds the
 * "APControl" child, turns off light probes and makes every child rigidbody kinematic. Init resets
 * the four clip names, fills them from the specs, loads each clip through AddAnimationClip, and
 * starts the action clip (or the wait clip) plus a blended face clip. It also spawns effect
 * prefabs and swaps two toon shaders for their RGBA variants. Update switches back to the looping
 * wait clips once the one-shot action clips end, while LockArtMove keeps the model offset each
 * frame.
 */
using UnityEngine;
using System.Collections;
using System;

public class AvgCharacter: MonoBehaviour
{
	/// <summary>
	/// Set in Awake; when present, Init starts LockArtMove, and effects without AttachBonePosition
	/// are parented here.
	/// </summary>
	Transform _tAPControl;
	static ABAssetModel assetModel = new ABAssetModel();
	public string sActionName = String.Empty;	
	public string sWaitName = String.Empty;
	public string sActionFace = String.Empty;
	public string sWaitFace = String.Empty;
	
	public void Init(string animName, string sfxName, string soundName, string faceName)
	{
		// Accepted forms are "wait" or "wait;action"; any other count leaves the names empty.
		string[] animNames = animName.Split(';');
		string[] faceNames = faceName.Split(';');

		sActionName = String.Empty;
		sWaitName = String.Empty;
		sActionFace = String.Empty;
		sWaitFace = String.Empty;
		
		if(animNames == null)
			return;
		
		if(animNames.Length == 1)
		{			
			if(animNames[0] == "-1")
			{
				// Removes only this component, not the GameObject.
				Destroy(this);
				
				return;
			}
			else
			{
				this.sWaitName = animNames[0];
			}			
		}
		else if(animNames.Length == 2)
		{
			this.sWaitName = animNames[0];
			this.sActionName = animNames[1];
		}
		// A single "-1" face spec means no face clip, but unlike the animation spec it keeps the
		// component.
		if(faceNames.Length == 1)
		{
			if(faceNames[0] != "-1")
			{
				this.sWaitFace = faceNames[0];
			}

		}
		else if(faceNames.Length == 2)
		{
			this.sWaitFace = faceNames[0];
			this.sActionFace = faceNames[1];
		}
		
		// AddAnimationClip calls gameObject.animation directly, so the component must exist first.
		if(this.gameObject.animation == null)
		{
			this.gameObject.AddComponent<Animation>();
		}
		// Wait clips loop and action clips use the default wrap mode, so an action ends and Update
		// can fall back to the wait clip.
		AddAnimationClip(sWaitName, WrapMode.Loop);
		AddAnimationClip(sActionName, WrapMode.Default);
		AddAnimationClip(sWaitFace, WrapMode.Loop);
		AddAnimationClip(sActionFace, WrapMode.Default);
		if(_tAPControl != null)
		{
			StartCoroutine("LockArtMove");
		}
		// The action clip wins, e.g. "idle;attack" plays attack first and Update later returns to
		// idle.
		if(this.animation.GetClip(sActionName) != null)
		{
			this.animation.Play(sActionName);
		}
		else if(this.animation.GetClip(sWaitName) != null)
		{
			this.animation.Play(sWaitName);
		}
		if(this.animation.GetClip(sActionFace) != null)
		{
			// Blend layers the face clip over the body clip instead of stopping it as Play would.
			this.animation.Blend(sActionFace);
		}
		else if(this.animation.GetClip(sWaitFace) != null)
		{
			this.animation.Blend(sWaitFace);
		}

		// No effects are spawned in low-memory mode.
		string[] sfxNames = GameSettings.LowMemoryMode ? null : sfxName.Split(';');
		if(sfxNames != null)
		{
			for(int i = 0; i < sfxNames.Length; ++i)
			{
				UnityEngine.Object o = Resources.Load("SFX/" + sfxNames[i]);
				if(o == null)
					continue;
	
				GameObject go = Instantiate(o) as GameObject;
				AttachBonePosition abp = go.GetComponent<AttachBonePosition>();
				if(abp)
				{
					abp.Target = this.gameObject;
					abp.Attach();
					abp.ResetRotation();
				}
				else
				{
					go.transform.position = this.transform.position;
					go.transform.forward = this.transform.forward;
					go.transform.parent = _tAPControl == null ? this.transform : _tAPControl;
				}
				
			}	
		}
		
		Renderer[] renders = this.gameObject.GetComponentsInChildren<Renderer>();
		for(int i = 0; i < renders.Length; i++)
		{
			for(int j = 0; j < renders[i].sharedMaterials.Length; j++)
			{
				// Reading materials gives the renderer its own copies, so the shared material
				// assets keep their shaders.
				if(renders[i].sharedMaterials[j].shader.name == "Toon/Lighted Bumped Outline"
					|| renders[i].sharedMaterials[j].shader.name == "Toon/Toon Outline"
					)
				{
					renders[i].materials[j].shader = Shader.Find(renders[i].materials[j].shader.name + " RGBA");
				}
			}
		}
	}
	
	/// <summary>
	/// Skips empty names and names already registered; looks in Resources under "animation/" and
	/// then in a streaming-assets bundle, unloading the bundle with false so the loaded clip
	/// survives.
	/// </summary>
	void AddAnimationClip(string clipName, WrapMode wrapMode)
	{
		AnimationClip clip = null;
		if(!string.IsNullOrEmpty(clipName) && this.gameObject.animation.GetClip(clipName) == null)
		{
			clip = Resources.Load("animation/" + clipName) as AnimationClip;
			if(clip == null)
			{
				AssetBundle ab = ReadAssetFile.GetRawFromStreamingAssets(clipName);
				if(ab != null)
				{
					clip = ab.Load(clipName) as AnimationClip;
					ab.Unload(false);
				}
			}
		}
		if(clip != null)
		{
			// The copy takes the wrap mode, so the loaded asset itself is not changed.
			clip = Instantiate(clip) as AnimationClip;
			clip.wrapMode = wrapMode;
			this.gameObject.animation.AddClip(clip, clipName);
		}
	}

	void Awake()
	{
		Transform[] ts = this.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in ts)
		{
			if(t.name == "APControl")
			{
				this._tAPControl = t;
				break;
			}
		}

		Renderer[] renders = this.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in renders)
		{
			r.useLightProbes = false;	
		}

		Rigidbody[] bodys = this.GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody b in bodys)
		{
			b.isKinematic = true;
		}
	}

	void Update()
	{
		// True only when an action clip was set and neither it nor the wait clip is playing,
		// meaning the one-shot action has finished; local position and rotation are then zeroed to
		// undo any offset.
		if(!string.IsNullOrEmpty(sActionName) && !animation.IsPlaying(sActionName) && !animation.IsPlaying(sWaitName) && this.animation.GetClip(sWaitName) != null)
		{
			this.animation.Play(sWaitName);
			this.transform.localPosition = Vector3.zero;
			this.transform.localEulerAngles = Vector3.zero;
			if(_tAPControl != null)
			{
				_tAPControl.localPosition = Vector3.zero;
				_tAPControl.localEulerAngles = Vector3.zero;
			}
		}
		if(!string.IsNullOrEmpty(sActionFace) && !animation.IsPlaying(sActionFace) && !animation.IsPlaying(sWaitFace) && this.animation.GetClip(sWaitFace) != null)
		{
			this.animation.Blend(sWaitFace);
		}
	}

	IEnumerator LockArtMove()
	{
		while(true)
		{
			yield return new WaitForEndOfFrame();
			// Runs after the frame's animation; converts APControl into parent space and subtracts
			// it, e.g. APControl at (0,0,2) shifts the model back 2 on z so APControl sits at the
			// parent origin.
			Vector3 localApControlPosition = transform.parent.InverseTransformPoint(_tAPControl.position);
			transform.localPosition -= localApControlPosition;
			yield return null;
		}
	}
}
