/*
 * Flies a reward pickup from the world onto the HUD. Two seconds after Start, it converts its
 * screen position from the main camera to the HUD camera's local space and moves under the HUD
 * camera. It then adds a Hermite position tween toward moveTarget with random tangents. When the
 * tween ends, _OnMoveFinish reports the quality and stars through the callback and destroys the
 * object half a second later.
 */
using UnityEngine;

public class RewardGain : MonoBehaviour
{
    public delegate void OnMoveFinish(int _iQuality, bool bPlaySFX, int iSFX, int iStars);
    public OnMoveFinish OnMoveFinishCallBack;

    public Camera maiCamera;
    public Camera uiHUDCamera;
    public GameObject moveTarget;
    public int quality;
    public int stars;

    private TrailRenderer trailRenderer;

    void Awake()
    {
        trailRenderer = GetComponentInChildren<TrailRenderer>();
        if (trailRenderer != null)
        {
            trailRenderer.enabled = false;
        }
    }

    void Start ()
	{
        Invoke("TransformToHUD", 2);
	}

    void TransformToHUD()
    {
		Vector2 from    = maiCamera.WorldToViewportPoint(transform.position);
		Vector2 to 	    = uiHUDCamera.WorldToViewportPoint(moveTarget.transform.position);

		// Shifting viewport coordinates by 0.5 puts the origin at the screen centre, for example
		// (0.75, 0.5) becomes (0.25, 0). UIAutoResize.ScreenScale then turns these into HUD local
		// units.
		from.x -= 0.5f;
		from.y -= 0.5f;
		to.x -= 0.5f;
		to.y -= 0.5f;
        
        Vector2 tmpFrom = from;
        from = Vector2.Scale(tmpFrom, new Vector2(UIAutoResize.ScreenScale.x, UIAutoResize.ScreenScale.y));
        Vector2 tmpTo = to;
        to = Vector2.Scale(tmpTo, new Vector2(UIAutoResize.ScreenScale.x, UIAutoResize.ScreenScale.y));
        
        gameObject.transform.parent     = uiHUDCamera.transform;
		gameObject.transform.localPosition    = from;
		
		TweenHermitePosition script   = gameObject.AddComponent<TweenHermitePosition>();
		script.from         = gameObject.transform.localPosition;
		script.to           = to;
		const int NormalMag = 50;
		
		// Each of magA and magB is in the range 0 to 49, and one of the four tangent components,
		// picked at random, is multiplied by 50. This makes every flight bend a different way.
		int		magA		= Random.Range(0, NormalMag);
		int		magB		= Random.Range(0, NormalMag);
		int[]	magParam	= new int[]{1,1,1,1};
		magParam[Random.Range(0,4)] = 50;
		
		script.fromNormal	= new Vector3( magA * magParam[0], magB * magParam[1], 0 );
		script.toNormal     = new Vector3( magB * magParam[2], magA * magParam[3], 0 );
		
		// The path covers only 20% of its distance in the first half of the time and speeds up
		// toward the target.
		script.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(0.5f, 0.2f), new Keyframe(1.0f, 1.0f));
		script.animationCurve.keys[0].outTangent = 0;
		
		script.animationCurve.SmoothTangents(1, 0f);
		script.animationCurve.SmoothTangents(2, 0f);
		
		script.duration = 1.2f;
		
		script.eventReceiver = gameObject;
		script.callWhenFinished = "_OnMoveFinish";
		if (trailRenderer != null)
		{
			float time = trailRenderer.time;
			trailRenderer.enabled = true;
			// The trail time is -1 for one frame, and then the saved length is restored, so the
			// trail starts fresh at the new HUD position.
			trailRenderer.time = -1;
			CDaemon.CallAfterOneFrame (()=>{if(trailRenderer != null) trailRenderer.time = time;});
		}
	}

	void _OnMoveFinish()
	{
		// OnMoveFinishCallBack must be set before the tween ends.
		OnMoveFinishCallBack (quality, true, 1, stars);
		Destroy (gameObject, 0.5f);
	} 

	void OnDestroy()
	{
		maiCamera	= null;
		uiHUDCamera	= null;
		moveTarget	= null;
		// Stops a pending TransformToHUD if the object is destroyed within the first two seconds.
		CancelInvoke();
		MRelease.ClearAllObjectPoint(this);
	}
}
