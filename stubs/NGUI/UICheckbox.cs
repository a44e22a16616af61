// Stands in for NGUI's UICheckbox (the older name of the toggle).
using UnityEngine;

// IsChecked, and on each change eventReceiver.SendMessage(functionName, isChecked).
public class UICheckbox : UIToggle
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	public bool isChecked
	{
		get { return value; }
		set { this.value = value; }
	}

	void Awake()
	{
		EventDelegate.Add(onChange, NotifyReceiver);
	}

	void NotifyReceiver()
	{
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, isChecked, SendMessageOptions.DontRequireReceiver);
	}
}
