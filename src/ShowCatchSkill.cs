/*
 * Parses frame data from an animation event's string and sends OnHitTarget when its IP2 exceeds
 * 99.
 */
using UnityEngine;

public class ShowCatchSkill : MonoBehaviour {

	public void OnAttack(AnimationEvent evt)
	{
		BscFrameData pBsc = new BscFrameData();
		pBsc.Deserialize(evt.stringParameter);
		bool hit = (pBsc.IP2 > 99);
		if(hit)
		{
			SendMessage("OnHitTarget", pBsc, SendMessageOptions.DontRequireReceiver);
		}
	}

}
