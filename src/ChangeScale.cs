/*
 * Scales this object uniformly at start by the UIRoot's virtual height over 640. With activeHeight
 * 720 the height is 720, giving a scale of 1.125; with no UIRoot the height stays 0 and the scale
 * becomes zero.
 */
using UnityEngine;

public class ChangeScale : MonoBehaviour {

	private Vector3 GUIScaleValue;

	private float Resolution_Y;

	// Use this for initialization
	void Start () 
	{
		int height = 0;
		int width = 0;

		UIRoot tableInfo = GameObject.FindObjectOfType<UIRoot>();
		if (tableInfo != null) 
		{
			float scale = tableInfo.activeHeight / (float)Screen.height;
			height = Mathf.CeilToInt(Screen.height * scale);
			width = Mathf.CeilToInt (Screen.width * scale);
		
			UnityEngine.Debug.Log ("height = " + height);
			UnityEngine.Debug.Log ("width = " + width);
		}

		Resolution_Y = height / 640.0f;

		gameObject.transform.localScale = Vector3.one * Resolution_Y;
	}

	void OnGUI()
	{
	}
}
