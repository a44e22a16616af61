/*
 * Keeps this UI element over the SmoothFollow target. Each LateUpdate queues an end-of-frame step
 * that projects a point 0.2 above the target through the main camera and maps it into UI camera
 * world space at the parent's z.
 */
using UnityEngine;

public class HUDFocusTarget : MonoBehaviour
{
    public UICamera uiCamera;

    void LateUpdate()
    {
        if (SmoothFollow.Instance == null || uiCamera == null)
        {
   			return;
        }


		CDaemon.CallOnFrameEnd (() => {
			Vector3 planePoint = SmoothFollow.Instance.Target.position + Vector3.up * 0.2f;
			Vector3 nearPoint = Camera.main.transform.position + Camera.main.nearClipPlane * Camera.main.transform.forward;
			Plane plane = new Plane(Camera.main.transform.forward, nearPoint);
			float distance = plane.GetDistanceToPoint(planePoint);
			
			// A point behind the near plane (negative distance) is pushed forward onto the plane,
			// so the screen projection stays in front of the camera.
			Vector3 offset = (planePoint) - Mathf.Min(0, distance) * Camera.main.transform.forward;
			Vector3 worldPos = Camera.main.WorldToScreenPoint(offset);
			Vector3 newPos = worldPos;
			newPos.x = worldPos.x;
			newPos.y = worldPos.y;
			Vector3 screenPos = uiCamera.camera.ScreenToWorldPoint(newPos);
			screenPos.z = transform.parent.position.z;
			transform.position = screenPos;
		});
    }
}
