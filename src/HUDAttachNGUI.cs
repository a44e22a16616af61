/*
 * Runs once in Awake: moves its object under the HUDCamera object with the configured local scale
 * and position, points the UIAnchor at that camera, then removes this component.
 */
using UnityEngine;

public class HUDAttachNGUI : MonoBehaviour
{
    public Vector3 LocalPosition = Vector3.zero;
	public Vector3 LocalScale = Vector3.one;

	void Awake()
	{
        GameObject hudCamera = GameObject.Find("HUDCamera");
        if (hudCamera)
        {
            gameObject.GetComponent<UIAnchor>().uiCamera = hudCamera.camera;
            gameObject.transform.parent = hudCamera.transform;
            gameObject.transform.localScale = LocalScale;
            gameObject.transform.localPosition = LocalPosition;
        }
        Destroy(this);
	}
}
