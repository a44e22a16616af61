/*
 * Shows or hides an edge-of-screen radar marker for this object and registers it with HUDScreen on
 * Awake. Each frame, after rendering is done, the marker is shown only when the main camera did
 * not draw the object, the main camera's culling mask includes this layer, and no HealthController
 * above it reports death.
 */
using UnityEngine;
using System.Collections;

public class HUDTargetRadar2 : MonoBehaviour {

    public GameObject _raderObject;
    public HUDTargetRadarSprite   _radarTexture;
    public HUDTargetRadarSprite.RadarColor RadarType;

    private bool visible;

    void OnDestroy(){
        Remove();
		MRelease.ClearAllObjectPoint(this);
	}

    void OnDisable() {
        if (_radarTexture) {
            _radarTexture.ShowSprite(false);
        }
    }

    public void Remove() {
        if (_raderObject) {
            Destroy(_raderObject);
        }
        Destroy(this);
    }

    // Use this for initialization
    void Awake() {
        GameObject hudScreen = GameObject.Find("HUD_Screen_Front");
        if (hudScreen && hudScreen.GetComponent<HUDScreen>()) {
            hudScreen.GetComponent<HUDScreen>().RegisterTarget(this);
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (_radarTexture) {
            // The coroutine clears visible before rendering starts. OnWillRenderObject sets it
            // during rendering, and the check runs after WaitForEndOfFrame.
            StartCoroutine(UpdateOnFrameEnd());
        }
	}

    void OnWillRenderObject() {
        if (Camera.current == Camera.main) {
            visible = true;
        }
    }

    IEnumerator UpdateOnFrameEnd() {
        visible = false;
        yield return new WaitForEndOfFrame();

        bool show = !visible && Camera.main && (Camera.main.cullingMask & (1 << gameObject.layer)) != 0;
        if (show) {
            HealthController[] controllers = transform.root.GetComponentsInChildren<HealthController>(true);
            foreach (HealthController controller in controllers) {
                // IsChildOf also matches a controller on this very transform.
                if (transform.IsChildOf(controller.transform) && controller.isDead) {
                    show = false;
                    break;
                }
            }
        }
        _radarTexture.ShowSprite(show);
        _radarTexture.UpdatePosition();
    }
}
