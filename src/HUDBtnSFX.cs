/*
 * Shows the child dodge effect only while the rapid-fire button on this object is enabled and the
 * target set through SetTarget can do a hurt dodge.
 */
using UnityEngine;

public class HUDBtnSFX : MonoBehaviour {

	GameObject sfx;
	HUDPadRapidFire targetBtn;
	CharAnimation targetAnim;
	// Use this for initialization
	void Awake () {
		sfx = transform.FindChild("Btn2_Dodge_sfx").gameObject;
		targetBtn = GetComponent<HUDPadRapidFire> () ;
	}
	
	// Update is called once per frame
	void Update () {
		if(sfx == null) return;
		// The effect stays hidden until SetTarget has supplied a target.
		if(targetAnim==null || targetBtn==null){ ActiveSFX(false); return ; }
		if(targetBtn==null) return ;
		ActiveSFX(targetBtn.IsButtonEnable && targetAnim.CanHurtDodge());
	}

	void ActiveSFX(bool active){
		// Calls SetActive only when the state actually changes.
		if(sfx.activeSelf != active) sfx.SetActive(active);
	}

	public void SetTarget(CharAnimation target){ targetAnim = target; }
}
