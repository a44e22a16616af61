using UnityEngine;

/// <summary>
/// Attaching this script to a camera causes it to become a viewport clipped by the specified transforms.
/// This can be used for limited scrolling effects, such as showing only a chunk of the screen at any given time.
/// This script has no effect on the full-screen UI (you still have to clip it).
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    Camera mCam;

    void Start ()
    {
        mCam = camera;
        // With no source camera assigned, anchor positions are projected through the main camera.
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate ()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Normalized viewport rect with y measured from the bottom. On a 1000x500 screen, tl
            // (100,400) and br (500,100) give (0.1, 0.2, 0.4, 0.6).
            Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
                (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

            // Orthographic size scales with rect height, so fullSize applies when the rect covers
            // the whole screen.
            float size = fullSize * rect.height;

            // Assigned only on change, since this runs every frame.
            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != size) mCam.orthographicSize = size;
        }
    }
}
