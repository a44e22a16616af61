/*
 * Hosts a character model for UI display and drives it with messages. Create builds the model
 * through CharacterMaker from one static asset cache, parents it under a new UICharacter and hands
 * the result, or null, to the callback. Pose, DoPose, Action and the attack and stage helpers
 * toggle the model's DynamicBone and CharAnimation components and send it messages. LockArtMove
 * then keeps the animation's control point at the host's origin while an action runs. Each
 * instance's Awake registers UnloadAllAsset to run on level load, which empties the shared cache.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class UICharacter : MonoBehaviour {
	/// <summary>
	/// Shared by every UICharacter: CharacterMaker loads into it, and Pose pulls pose clips from
	/// it.
	/// </summary>
	static ABAssetModel assetModel = new ABAssetModel();
	private string 		poseName;
	public  int 		id 		 = 0;
	/// <summary>
	/// Overwritten by each successful Create, so it points at the most recently built host.
	/// </summary>
	public static	GameObject taregetUiCharacter;
	private GameObject 	character{
		get{
			// transform.GetChild(0) throws rather than returning null when there are no children,
			// so this getter checks the child count first.
			return (transform == null || transform.childCount == 0) ? null : transform.GetChild(0).gameObject;
		}
	}

	void Awake(){
		CDaemon.onLevelWasLoaded += UnloadAllAsset;
	}
	/// <summary>
	/// Renderers that start enabled are hidden for the first frame and then shown again, while
	/// renderers that were already disabled stay off.
	/// </summary>
	IEnumerator Start () {
		List<Renderer> renderers = new List<Renderer>();
		var rendererArray = character.GetComponentsInChildren<Renderer>();
		foreach(var r in rendererArray){
				if(r.enabled){
					r.enabled = false;
					renderers.Add(r);
				}
		}
		yield return new WaitForEndOfFrame();
		foreach(var r in renderers){
			r.enabled = true;
		}
	}
	public static void UnloadAllAsset(){
        // Skips the unload call when nothing is cached.
        if (assetModel.CachedAssetMap.Count > 0) {
            assetModel.UnloadAllAsset(true);
        }
	}
	public static void Create(int cardInfoId, System.Action<UICharacter> callback, bool asyncLoad = false){
		Create(cardInfoId, null, callback, asyncLoad);
	}
	/// <summary>
	/// If CharacterMaker hands back nothing, the callback still runs, but with null.
	/// </summary>
	public static void Create(int cardInfoId, AnimationHandler.AnimeID[] animationFilter, System.Action<UICharacter> callback, bool asyncLoad = false){
		CharacterMaker.Create(cardInfoId, assetModel, delegate(CharacterMaker characterMaker) {
			UICharacter uiCharacter = null;
			if(characterMaker){
				Game.CardInfo cardInfo = CommonData.Instance.CardInfoTable.Data[cardInfoId];
				characterMaker.InitUICharacter(cardInfo, animationFilter);
				
				uiCharacter = new GameObject("UICharacter").AddComponent<UICharacter>();
				uiCharacter.poseName = cardInfo.Appearance.BodyName;
				uiCharacter.id = cardInfoId;
				// The host moves to the model's world position before the model is reparented, so
				// the model ends up at local position zero under it.
				uiCharacter.transform.position = characterMaker.transform.position;
				characterMaker.transform.parent = uiCharacter.transform;
				taregetUiCharacter = uiCharacter.gameObject;
			}
			if(callback != null){
				callback(uiCharacter);
			}
	    }, animationFilter, asyncLoad);
	}
	
	#region Pose
	// 姿勢
	public void Pose(bool doSkill = true, bool inStagePose = false, bool onlyStagePose = false, float delaySkillPose = 1f){
		// With CardPose on, the model is frozen on the last frame of its body pose clip. Bones and
		// CharAnimation are disabled and playback stops. If the clip is neither on the model nor
		// in the cache, the method returns with the animation already stopped. With CardPose off,
		// a ShowCatchSkill component is added and the skill message follows, either after
		// delaySkillPose or after the in-stage pose length.
		if(GameSettings.CardPose){
			foreach(var dynamicBone in character.GetComponentsInChildren<DynamicBone>()){
				dynamicBone.enabled = false;
			}
			
			character.SendMessage("OnEventAttackEnd", SendMessageOptions.DontRequireReceiver);
			
			var charAnim = character.GetComponent<CharAnimation>();
			charAnim.enabled = false;
			
			charAnim.animation.Stop();
			
			if(!string.IsNullOrEmpty(poseName)){
				if(!charAnim.animation[poseName]){
					AnimationClip clip = assetModel.GetAsset(poseName) as AnimationClip;
					if(clip){
						charAnim.animation.AddClip(clip, poseName);
					}
					else{
						return;
					}
				}
				// Setting the time to the clip length, enabling the state and calling Sample
				// evaluates the final frame once without letting the clip play.
				charAnim.animation[poseName].time = charAnim.animation[poseName].length;
				charAnim.animation[poseName].enabled = true;
				charAnim.animation.Sample();
			}
		}
		else{
			character.AddComponent<ShowCatchSkill>();
			if(!inStagePose){
				CDaemon.DelayCall(delaySkillPose, ()=>{
					// Unity's overloaded comparison is false once the component is destroyed, so a
					// host torn down during the delay gets no message.
					if(this != null){
						if(doSkill){
							Action("DidAttackSkill");
						}
						else{
							Action("DidFeverSkill");
						}
					}
				});
			}
			else{
				Action("DidInStage");
				float inStagePoseDuration = character.GetComponent<CharAnimation>().GetInStagePoseLength();
				// With onlyStagePose set, only DidInStage is sent and no skill message follows.
				if(!onlyStagePose){
					CDaemon.DelayCall(inStagePoseDuration,()=>{
						if(this != null){
							if(doSkill){
								Action("DidAttackSkill");
							}
							else{
								Action("DidFeverSkill");
							}
						}	
					});
				}
			}
		}
	}
	public void DoPose(AnimationHandler.AnimeID pose, bool lockArtMove = true){
		if(character == null){
			return;
		}
		// Passing true also re-enables bones on inactive children.
		foreach(var dynamicBone in character.GetComponentsInChildren<DynamicBone>(true)){
			dynamicBone.enabled = true;
		}
		var charAnim = character.GetComponent<CharAnimation>();
		charAnim.enabled = true;
		
		character.SendMessage("DidPose", pose, SendMessageOptions.DontRequireReceiver);
		
		if(lockArtMove){
			StartCoroutine(LockArtMove());
		}
	}
	#endregion
	
	#region Skill
	public void AttackPresentation(){
		// Sends DidAttack six times in one frame. Each call also starts its own LockArtMove
		// coroutine.
		for(int i=0; i<6; ++i){
			Action("DidAttack");
		}
	}
	public void Attack(int hits = 5, float delay = 0){
		CDaemon.DelayCall(delay, ()=>{for(int i=0; i<hits; ++i){
			Action("DidAttack");
		}});
	}
	#endregion
	
	#region StageMotion
	public void In(){
		// Entering and leaving the stage skip control-point pinning.
		Action("DidInStage", false);	
	}

	public void Out(){
		Action("DidOutStage", false);	
	}

	#endregion
	
	#region SendMessage
	public void Action(string msg, bool lockArtMove = true, object value = null){
		if(character == null){
			return;
		}
		foreach(var dynamicBone in character.GetComponentsInChildren<DynamicBone>(true)){
			dynamicBone.enabled = true;
		}
		var charAnim = character.GetComponent<CharAnimation>();
		charAnim.enabled = true;
		
		// A null value picks the overload with no argument, so null can never be passed to the
		// receiver.
		if(value == null){
			character.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
		}
		else{
			character.SendMessage(msg, value, SendMessageOptions.DontRequireReceiver);
		}
		
		if(lockArtMove){
			StartCoroutine(LockArtMove());
		}
	}
	#endregion
	
	/// <summary>
	/// Runs while CharAnimation reports an action. After each end of frame, the control point's
	/// world position is converted into host space and subtracted from the model's local position.
	/// For example, a control point at host-local (0.2, 0, 0) moves the model by (-0.2, 0, 0),
	/// which puts the point on the host's origin.
	/// </summary>
	private IEnumerator LockArtMove(){
		while(character.GetComponent<CharAnimation>().IsDoAction()){
			yield return new WaitForEndOfFrame();
			// The model can be destroyed during the wait, so it is checked again before use.
			if(character == null){
				break;
			}
			var localApControlPosition = transform.InverseTransformPoint(character.GetComponent<CharAnimation>().APControl.position);
			character.transform.localPosition = character.transform.localPosition - localApControlPosition;
			yield return null;
		}
		if(character != null){
			// Once the action ends, the model snaps back to the host origin.
			character.transform.localPosition = Vector3.zero;
		}
	}
	
	//Animation event
	private void OnEventGhostEffect(AnimationEvent evt) {
	
	}

}
