/*
 * Turns one touch near the stick's rest point into a knob offset and a movement vector. Each
 * Update keeps the tracked finger while it lasts, or captures a new one that lands within
 * mLengthLimit of the rest point. It then moves the knob to the touch, clamped to that radius.
 * GetMove reports the knob's local x and y while a finger is tracked, and LateUpdate returns the
 * knob to its local origin once no finger is tracked.
 */
using UnityEngine;

public class JoystickUI : IgnoreTimeScale {
	public  Transform  						target;
	public  Vector3     					scale 			= Vector3.one;
	public  float       					momentumAmount 	= 35f;
	public  float							scrollWheelFactor;
	public  bool							restrictWithinPanel;
	private	Vector3							mPosOrg			= Vector3.zero;
	/// <summary>
	/// Radius in world units, used both to capture a touch and to clamp the knob.
	/// </summary>
	public	float							mLengthLimit	= 0.20f;
	private	Vector2							mInputDirection	= Vector2.zero;
	private	UIPanel							mPanel;	
	public	bool							mLocked;
	private	bool							mIsMoving		= false;
	/// <summary>
	/// Finger being tracked; -1 means none.
	/// </summary>
	private	int								iTouchFigherID	= -1;
	//// destory .
	private void OnDestroy(){
		mPanel = null;
		MRelease.ClearAllObjectPoint(this);
	}
	//// start
	void Start () {
		if ( target != null ){
			mPosOrg	= target.localPosition;
		}
	}
	//// find 2D UIPanel to move.
	void FindPanel (){
        mPanel = target != null ? UIPanel.Find(target.transform, false) : null;
		if (mPanel == null){
            // With no panel found, the restriction is turned off so later presses stop searching.
            restrictWithinPanel = false;
		}
	}

	
	//////////////////////////////////
	void Update () {
		//// Update control
		UpdateControll();
	}

	void OnPress(bool pressed){
		if (enabled && gameObject.activeSelf && target != null && PauseController.Instance.IsPauseGame == false && PauseController.Instance.IsPauseInput == false && pressed){
            if (restrictWithinPanel && mPanel == null){
				FindPanel ();
			}		
			SpringPosition sp = target.GetComponent<SpringPosition>();
			// Turns off any SpringPosition on the knob so it no longer drives the knob's position.
			if (sp != null) sp.enabled = false;
			gotoTouchPosition();
		}
	}

    ////////////////////////////////////////////
    private void UpdateControll() {
        //// 取得手指ID
        if (Input.touchCount > 0)   {
            bool bEnd = true;
            foreach(Touch touch in Input.touches)   {
                // The tracked finger has ended when no current touch with its id is still active.
                if (touch.fingerId == iTouchFigherID && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled){
                    bEnd = false;
                }
            }
            if (bEnd){
                iTouchFigherID  = -1;
                mIsMoving       = false;
            }
            if (iTouchFigherID < 0){
                // Every touch in the list is tested, so when several land within the radius, the
                // last one is tracked.
                foreach(Touch touch in Input.touches){
                    Vector3 vCheck = target.parent.position + mPosOrg;
                    Vector3 vWorld = UICamera.currentCamera.ScreenToWorldPoint( touch.position );
                    Vector3 vDir   = vWorld - vCheck;
                    if (vDir.magnitude < mLengthLimit){
                        iTouchFigherID  = touch.fingerId;
                        mIsMoving       = true;
                    }
                }
            }
        }
        else{
            iTouchFigherID  = -1;
            mIsMoving       = false;
        }

        //// 移動控桿
        if (iTouchFigherID > -1){
            foreach(Touch touch in Input.touches){
                if (touch.fingerId == iTouchFigherID){
                    // Stationary touches leave the knob and the direction as they were.
                    if ( touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved ) {
                        Vector3 vCheck = target.parent.position + mPosOrg;
                        Vector3 vWorld = UICamera.currentCamera.ScreenToWorldPoint( touch.position );
                        Vector3 vDir   = vWorld - vCheck;
                        // With a limit of 0.2, a touch 0.5 to the right of the rest point places
                        // the knob 0.2 to the right.
                        if (vDir.magnitude > mLengthLimit){
                            vWorld = vCheck + vDir.normalized * mLengthLimit;
                        }
                        target.position  = vWorld;
                        mInputDirection  = new Vector2( target.localPosition.x,  target.localPosition.y);
                        break;
                    }
                }
            }
        }

    }

	bool gotoTouchPosition(){
        return false;
	}
	
	void OnDrag (Vector2 delta){
        if (enabled && gameObject.activeSelf && target != null){
            if (gotoTouchPosition()){
			}
		}
	}

	//// 取得移動向量
	public Vector2 GetMove(){
		if (mLocked == true)	return Vector2.zero;
		// The vector is the knob's local offset and is not normalized.
		if (mIsMoving == true)				return mInputDirection;
		return Vector2.zero;
	}
	public bool IsMoving{
		get{return mIsMoving;}
	}
	public void Stop(){
		// IsMoving stays set, so GetMove returns zero only until the next Began or Moved touch
		// writes a new direction.
		mInputDirection = Vector2.zero;
	}
	
	void LateUpdate(){
		if (mIsMoving == false)
			target.localPosition	= Vector3.zero;
	}
}
