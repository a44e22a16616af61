/*
 * Tracks press state and the time of the last press. On release it fades out any current tooltip,
 * clears the reference and destroys the tooltip half a second later.
 */
using UnityEngine;

public class ExpTooltip : MonoBehaviour {

	private bool pressed = false;
	private bool outHit = false;
	private float pressedTime;
	private GameObject toolTip = null;

	void OnPress (bool isDown){
		pressed = isDown;
		if (pressed) {
			pressedTime = Time.time;
		}else{
			if(toolTip != null){
				TweenAlpha alpha = toolTip.GetComponent<TweenAlpha>();
				alpha.Play(false);
				Destroy(toolTip, 0.5f);
				toolTip = null;
			}
		} 
	}

	void Start () {
	
	}
	

	void Update () {
	
	}
}
