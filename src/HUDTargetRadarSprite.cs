/*
 * Places and colors a radar marker sprite on the UI layer for an owner object. UpdatePosition
 * projects the owner through the main camera and clamps the point to the screen minus half the
 * sprite size. When the point had to be clamped, it moves the marker there through the UI camera;
 * when the point already lay inside that margin, it hides the marker. SwitchSprite picks the
 * sprite, and for most colors the particle color, from RadarColor.
 */
using UnityEngine;
using System.Collections;

public class HUDTargetRadarSprite : MonoBehaviour {
    /// <summary>
    /// Values index spriteNames, so their order and count must match that array.
    /// </summary>
    public enum RadarColor {
        Radar_RED = 0,
		Radar_BLUE = 1,
        Radar_GREEN = 2,
		Radar_YELLOW = 3,
        Radar_GEM = 4,
    }

    public UISprite _RadarSprite;
    public GameObject _GemFlash;
    public GameObject owner;
    private Camera uiCamera;

    // MUST synchronized with RadarColor enum
    private string[] spriteNames = new string[] {
        "HUD_p43",
        "HUD_p42",
		"HUD_p40",
		"HUD_p39",
		"HUD_p41",
    };

    public void Start() {
        if (_RadarSprite) {
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null) {
                sprite.MakePixelPerfect();
                transform.localScale *= 1.35f;
            }
            CalculateSize();
        }
    }

    void OnEnable() {
    }

    private Vector2 size = new Vector2();
    void CalculateSize() {
        if (_RadarSprite) {
            // Half the sprite size is the clamp margin that keeps the whole marker on screen.
            size = new Vector2(_RadarSprite.width, _RadarSprite.height) * 0.5f;
        }
    }

    IEnumerator UpdateOnScreenSizeChanged() {
        Vector2 orgScreenSize = new Vector2(Screen.width, Screen.height);
        while (true) {
            if (orgScreenSize.x != Screen.width || orgScreenSize.y != Screen.height) {
                CalculateSize();
            }
            yield return null;
        }
    }

    void Awake() {
        uiCamera = GameObject.FindGameObjectWithTag("UICamera").camera;
    }

    void OnDestroy(){
        _RadarSprite = null;
		MRelease.ClearAllObjectPoint(this);
	}

	
	public void UpdatePosition() {
        if (!gameObject.activeSelf || !owner || !Camera.main) {
			return;
		}

		Vector3 refPoint        = Camera.main.transform.position + (Camera.main.nearClipPlane) * Camera.main.transform.forward;
        Plane plane             = new Plane(Camera.main.transform.forward, refPoint);
        float distance          = plane.GetDistanceToPoint(owner.transform.position);

        // Points behind the near plane give a negative distance and are pushed forward onto the
        // plane, so the projection does not flip. A distance of -5 moves the point 5 units along
        // the camera's forward.
        Vector3 position        = owner.transform.position - Mathf.Min(0, distance) * Camera.main.transform.forward;
        Vector3 ScreenPoint     = Camera.main.WorldToScreenPoint(position);
        Vector3 clampPoint      = ScreenPoint;

        // With size.x 20 on an 800 pixel wide screen, x 900 clamps to 780, so the marker is pinned
        // to the right edge.
        clampPoint.x            = Mathf.Clamp(ScreenPoint.x, size.x, Screen.width - size.x);
        clampPoint.y            = Mathf.Clamp(ScreenPoint.y, size.y, Screen.height - size.y);

        if (clampPoint.x != ScreenPoint.x || clampPoint.y != ScreenPoint.y) {
            Vector3 worldPosition = uiCamera.ScreenToWorldPoint(clampPoint);
            // Keeps the marker at its parent's depth in the UI.
            worldPosition.z = transform.parent.position.z;
            transform.position = worldPosition;
        }
        else {
            ShowSprite(false);
        }

	}

    public void ShowSprite(bool show){
		gameObject.SetActive(show);
	}

    public void SwitchSprite(RadarColor redarColor) {
        if (_RadarSprite) {
            _RadarSprite.spriteName = spriteNames[(int)redarColor];
        }
        // The gem color leaves the particle system as it is.
        if(( redarColor != RadarColor.Radar_GEM) && _GemFlash && _GemFlash.particleSystem != null){
            _GemFlash.particleSystem.startSize = 0.4f;		
			switch(redarColor){
				case RadarColor.Radar_RED:
					_GemFlash.particleSystem.startColor = Color.red;		
				break;
				case RadarColor.Radar_BLUE:
					_GemFlash.particleSystem.startColor = Color.blue;		
				break;
				case RadarColor.Radar_GREEN:
					_GemFlash.particleSystem.startColor = Color.green;		
				break;
				case RadarColor.Radar_YELLOW:
					_GemFlash.particleSystem.startColor = Color.yellow;		
				break;
			}
		}
		
    }
}
