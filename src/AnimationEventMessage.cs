/*
 * Logs each animation event name and forwards it to functionName on eventReveiver;
 * DontRequireReceiver means a receiver without that method is ignored.
 */
using UnityEngine;

[RequireComponent (typeof(Animation))]
public class AnimationEventMessage : MonoBehaviour
{
	public GameObject eventReveiver;

	public string functionName = "OnAnimationEvent";

	void OnEvent(string name)
	{
		Debug.Log("OnEvent " + name);
		
		if(eventReveiver == null)
			return;
		eventReveiver.SendMessage(functionName, name, SendMessageOptions.DontRequireReceiver);
	}

	void OnDestroy()
	{
		eventReveiver = null;
		functionName = null;
	}
}
