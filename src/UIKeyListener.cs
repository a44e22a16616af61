/*
 * Watches one key each frame and reports keyDown on press, then keyUp followed by click on
 * release. Delivery uses the first available route: SendMessage to eventReceiver, then the
 * callback, then SendMessage on its own GameObject. It registers with UIKeyBindManager in Start
 * and removes itself in OnDestroy. The manager toggles enabled, and Unity skips Update on a
 * disabled component, so only listeners in the active group respond.
 */
using UnityEngine;
using System;

public class UIKeyListener : MonoBehaviour,UIKeyBindManager.KeyBindComponent{

	[SerializeField]
	public	GameObject 	eventReceiver;
	public	Action<string>  callback;
	[SerializeField]
	public 	GameObject 	belongGroup;
	[SerializeField]
	public	KeyCode    	keyCode;
	[SerializeField]
	public	string     	functionName = string.Empty;
	
	public GameObject Target{
		get{
			return gameObject;
		}
	}
	
	public GameObject BelongGroup
	{
		get{
			// With no group assigned, the listener forms a group of its own GameObject.
			var tmpGrop = (belongGroup != null)	? belongGroup : gameObject;
			
			return tmpGrop;
		}
		set{
			belongGroup = value;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		if(UIKeyBindManager.Instance != null)
			UIKeyBindManager.Instance.RegisterComponent(this);
	}
	
	public void Enable(bool enable){
		this.enabled = enable;
	}
	
	void OnDestroy()
	{
		if(UIKeyBindManager.Instance != null)
			UIKeyBindManager.Instance.RemoveComponent(this);
		
		eventReceiver 	= null;
		functionName	= null;
		belongGroup		= null;
	}

	void Update(){
		// Key input is ignored while a UI input field has focus.
		if(!UICamera.inputHasFocus){
			//if u don't want bind anykey,just put the keyCode None
			if(keyCode == KeyCode.None)
				return;
			
			if(Input.GetKeyDown(keyCode))
			{
				if(eventReceiver != null){
					// Unlike the final fallback, these receiver calls do not pass
					// DontRequireReceiver, so Unity reports an error when no script has
					// functionName.
					eventReceiver.SendMessage(functionName,"keyDown");
				}else if(callback != null){
					callback("keyDown");
				}else{
					SendMessage(functionName, "keyDown", SendMessageOptions.DontRequireReceiver);
				}
			}

			// A single press and release delivers three messages in order: keyDown, keyUp, click.
			if(Input.GetKeyUp(keyCode)) 
			{
				if(eventReceiver != null){
					eventReceiver.SendMessage(functionName,"keyUp");
					eventReceiver.SendMessage(functionName,"click");
				}
				else if(callback != null){
					callback("keyUp");
					callback("click");
				}
				else{
					SendMessage(functionName, "keyUp", SendMessageOptions.DontRequireReceiver);
					SendMessage(functionName, "click", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
