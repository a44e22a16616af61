/*
 * A Unity scroll view that moves its transform along one axis in response to touches reported by
 * the shared Swipe instance. SwipeHandler accepts only events that start inside the on-screen
 * boundary, then starts OnDragged to follow the finger or OnSwiped to coast with decaying
 * velocity. Both end by starting OnReposition, which eases the content back inside the frame or
 * onto the nearest segment step. The dragged and sliding flags are shared by these coroutines, and
 * setting one ends the loops of the others. Move shifts the content by code and also ends in
 * repositioning.
 */
using UnityEngine;
using System.Collections;

// for test
using System.Collections.Generic;

public class Scroller : MonoBehaviour
{
	// property
	public static bool debug = false;

	public bool horizontal = false;
	/// <summary>
	/// Derived from horizontal, so exactly one axis scrolls at a time.
	/// </summary>
	public bool vertical { get{ return !horizontal; } }
	public bool dragged { get; private set; }
	public bool sliding { get; private set; }
	public bool locked { get; set; }



	// Publics
	public float width = 640;
	/// <summary>
	/// Content size in local units, with width above; the outOf checks compare these against
	/// frame.width and frame.height.
	/// </summary>
	public float height = 480;
	public Rect frame = new Rect(0, 0, 640, 480);

	/// <summary>
	/// When positive, OnReposition snaps the scroll offset to a multiple of this value; zero turns
	/// snapping off.
	/// </summary>
	public float segment = 0;
	public TextAnchor pivot = TextAnchor.MiddleCenter;

	Vector3 orgPosition;
	/// <summary>
	/// Captured in Awake; every scroll offset in this class is measured from orgLocalPosition.
	/// </summary>
	Vector3 orgLocalPosition;


	// controller
	float deceleration = 3000;
	/// <summary>
	/// Screen pixels per second; OnSwiped clamps the swipe velocity to this before converting it to
	/// world units.
	/// </summary>
	float maxSpeed = 10000;
	Vector3 velocity = Vector3.zero;
	/// <summary>
	/// Distance at which easing in OnReposition and _Move counts as arrived.
	/// </summary>
	float inaccuracy = 0.01f;



	// boundary
	bool outOfLeft { get{ return horizontal &&  transform.localPosition.x - orgLocalPosition.x > 0; } } // outside left side
	/// <summary>
	/// Example: horizontal, width 1000, frame.width 640; an offset of -400 gives -400 + 1000 = 600
	/// &lt; 640, so the content is out of the right side.
	/// </summary>
	bool outOfRight { get{ return horizontal &&  transform.localPosition.x - orgLocalPosition.x + width < frame.width; } } // outside right side
	/// <summary>
	/// Vertical offsets are negated, so scrolling content upward (negative y) counts as positive
	/// travel.
	/// </summary>
	bool outOfTop { get{ return vertical &&  -(transform.localPosition.y - orgLocalPosition.y) > 0; } } // outside top side
	bool outOfBottom { get{ return vertical &&  -(transform.localPosition.y - orgLocalPosition.y) + height < frame.height; } } // outside bottom side
	/// <summary>
	/// When true, dragging moves at a quarter of the finger's speed and coasting decelerates 100
	/// times faster.
	/// </summary>
	bool isOutside { get{ return outOfLeft || outOfRight || outOfTop || outOfBottom; } }

	Camera uiCamera;



	// debug
	Texture2D testTexture;

	Rect debugFrame { get {
		Rect rc = frame;
		Vector3 shift = transform.localPosition - orgLocalPosition;
		// Pivot factor is 1 for Right, 0.5 for Center and 0 otherwise; a 640-wide MiddleCenter
		// frame at x 0 with no shift gives x -320.
		rc.x -= rc.width * (pivot.ToString().Contains("Right") ? 1 : pivot.ToString().Contains("Center") ? 0.5f : 0) + shift.x;
		rc.y -= rc.height * (pivot.ToString().Contains("Lower") ? 1 : pivot.ToString().Contains("Middle") ? 0.5f : 0) - shift.y;
		return rc;
	} }

	Rect? _boundary = null;
	public Rect boundary {
		get {
			// Computed once and cached, except in debug mode, where it is recomputed on every
			// access so it follows the moving content.
			if(_boundary == null || debug) {
				Vector3 offset = transform.localPosition - orgLocalPosition;
				Vector3 leftTop = new Vector3(frame.x, -frame.y, 0) - offset;
				leftTop.x -= frame.width * (pivot.ToString().Contains("Right") ? 1 : pivot.ToString().Contains("Center") ? 0.5f : 0);
				leftTop.y += frame.height * (pivot.ToString().Contains("Lower") ? 1 : pivot.ToString().Contains("Middle") ? 0.5f : 0);
				Vector3 worldLeftTop = transform.TransformPoint(leftTop.x, leftTop.y, 0);

				Vector3 screenLeftTop = uiCamera.WorldToScreenPoint(worldLeftTop);						// position in pixel
				// GUI space has its origin at the top-left, so the screen y is flipped against
				// Screen.height.
				Vector3 guiLeftTop = new Vector3(screenLeftTop.x, Screen.height - screenLeftTop.y, 0);	// position in pixel of GUI space

				Vector3 pixelOrigin = uiCamera.WorldToScreenPoint(transform.TransformPoint(Vector3.zero));
				// Pixel size is measured by projecting the frame's extent along local x and y and
				// taking the distance from the projected origin.
				float pixelWidth = (uiCamera.WorldToScreenPoint(transform.TransformPoint(frame.width * Vector3.right)) - pixelOrigin).magnitude;
				float pixelHeight = (uiCamera.WorldToScreenPoint(transform.TransformPoint(frame.height * Vector3.up)) - pixelOrigin).magnitude;
				_boundary = new Rect(guiLeftTop.x, guiLeftTop.y, pixelWidth, pixelHeight);
			}

			return _boundary.Value;
		}
	}


	// unity interface
	void Awake()
	{
		orgPosition = transform.position;
		orgLocalPosition = transform.localPosition;

		// The first camera under the root is used for all screen-to-world conversions and for
		// boundary.
		uiCamera = transform.root.gameObject.GetComponentInChildren<Camera>();

		CDaemon<Swipe>.Instance.eventHandler += SwipeHandler;

		StartCoroutine(Test());
	}

	void OnDestroy()
	{
		// The destroyed flag is checked before touching Instance during teardown.
		if(CDaemon<Swipe>.destroyed == false) {
			CDaemon<Swipe>.Instance.eventHandler -= SwipeHandler;
		}
	}




	// event handler
	void SwipeHandler(Swipe o)
	{
		if(locked ||
			boundary.Contains(o.startPosition) == false) {
			return;
		}

		// A drag begins on the first move of a touch, or on a new touch while coasting, which
		// catches the sliding content; otherwise a finished swipe starts coasting.
		if (dragged == false && o.state == Swipe.states.touch_moved ||
			sliding && o.state == Swipe.states.touch_began) {
			StartCoroutine(OnDragged());
		}
		else if (o.swiped) {
			StartCoroutine(OnSwiped());
		}
	}








	IEnumerator OnDragged()
	{
		dragged = true;

		Vector2 pos = CDaemon<Swipe>.Instance.startPosition;
		while(dragged &&
			(CDaemon<Swipe>.Instance.state == Swipe.states.touch_began ||
			CDaemon<Swipe>.Instance.state == Swipe.states.touch_moved || 
			CDaemon<Swipe>.Instance.state == Swipe.states.touch_stationary)) {
			// The position is tracked per frame so each step applies only the finger's movement
			// since the previous frame.
			Vector2 delta = CDaemon<Swipe>.Instance.currentPosition - pos;
			Vector3 offset = delta * (isOutside ? 0.25f : 1);
			pos = CDaemon<Swipe>.Instance.currentPosition;
			offset.x *= horizontal ? 1 : 0;
			offset.y *= vertical ? -1 : 0;

			// Differencing two ScreenToWorldPoint calls turns a pixel delta into a world delta
			// without the camera's own offset.
			transform.position += uiCamera.ScreenToWorldPoint(offset) - uiCamera.ScreenToWorldPoint(Vector3.zero);

			yield return null;
		}

		// If OnSwiped started during the drag, sliding is true and its velocity is kept for
		// coasting.
		if(sliding == false) {
			velocity = Vector3.zero;
		}

		dragged = false;

		StartCoroutine(OnReposition());

	}




	IEnumerator OnSwiped()
	{
		sliding = true;
		dragged = false;
		Vector3 vel = CDaemon<Swipe>.Instance.swipeVelocity;
		vel.x *= horizontal ? 1 : 0;
		vel.y *= vertical ? -1 : 0;
		vel = Vector3.ClampMagnitude(vel, maxSpeed);

		// A swipe exactly opposite to the current motion cancels it; a swipe in the same direction
		// adds to it.
		if(vel.normalized + velocity.normalized == Vector3.zero) {
			velocity = Vector3.zero;
		}
		velocity += uiCamera.ScreenToWorldPoint(vel) - uiCamera.ScreenToWorldPoint(Vector3.zero);

		float worldDeceleration = (uiCamera.ScreenToWorldPoint(deceleration * Vector3.right) - uiCamera.ScreenToWorldPoint(Vector3.zero)).magnitude;
		while(velocity.magnitude > 0 && dragged == false) {
			// Speed drops linearly and is clamped at zero, which ends the loop.
			velocity = Mathf.Max(0, velocity.magnitude - worldDeceleration * (isOutside ? 100 : 1) * Time.deltaTime) * velocity.normalized;
			transform.position += velocity * Time.deltaTime;
			yield return null;
		}

		sliding = false;

		StartCoroutine(OnReposition());
	}



	IEnumerator OnReposition()
	{
		Vector3 repositionVelocity = Vector3.zero;
		// Each frame picks one target and eases toward it; a new drag or slide ends the loop.
		while(dragged == false && sliding == false) {
			Vector3 targetPosition = transform.localPosition;

			// Only the first matching correction applies per frame, checked left, right, top,
			// bottom, then segment snapping.
			if(outOfLeft) {
				targetPosition.x = orgLocalPosition.x;
			}
			else if (outOfRight) {
				targetPosition.x = orgLocalPosition.x - width + frame.width;
			}
			else if(outOfTop) {
				targetPosition.y =  orgLocalPosition.y;
			}
			else if(outOfBottom) {
				targetPosition.y =  orgLocalPosition.y + height - frame.height;
			}
			else if(segment > 0) {
				// C# % keeps the sign of the dividend. Horizontal, segment 100: offset -130 gives
				// shift -30, which is above -50, so it snaps to -100; offset -170 gives -70 and
				// snaps to -200.
				float shift = (horizontal ? targetPosition.x - orgLocalPosition.x : targetPosition.y - orgLocalPosition.y) % segment;
				if(horizontal) {
					targetPosition.x += (shift > 0.5f * -segment ? -shift : -segment - shift);
				}
				else {
					targetPosition.y += (shift < 0.5f * segment ? -shift : segment - shift);
				}
			}

			// SmoothDamp eases over about 0.1 seconds; the exact target is set once within
			// inaccuracy.
			transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPosition, ref repositionVelocity, 0.1f);
			if((transform.localPosition - targetPosition).magnitude <= inaccuracy) {
				transform.localPosition = targetPosition;
				break;
			}

			yield return null;
		}
	}


	public void Move(float distance)
	{
		// Started by name so that a newer Move can stop one still running.
		StopCoroutine("_Move");
		StartCoroutine("_Move", distance);
	}

	IEnumerator _Move(float distance)
	{
		Vector3 moveVelocity = Vector3.zero;
		Vector3 targetPosition = transform.localPosition;
		if(horizontal) {
			targetPosition.x += distance;
		}
		else {
			targetPosition.y += distance;
		}

		// A user drag or slide ends the move early, leaving repositioning to run.
		while(dragged == false && sliding == false && (transform.localPosition - targetPosition).magnitude > inaccuracy) {
			transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPosition, ref moveVelocity, 0.1f);
			yield return null;
		}

		StartCoroutine(OnReposition());
	}


	IEnumerator Test()
	{
		// Draws in the editor only: a 10 by 10 grid over the content and the frame in red.
		while(Application.isEditor) {
			Vector3 offset = transform.localPosition - orgLocalPosition;

			float xMin = orgLocalPosition.x + debugFrame.x + offset.x;
			float xMax = xMin + width;
			float yMin = orgLocalPosition.y + debugFrame.y - offset.y;
			float yMax = yMin + height;

			float x = width / 10;
			float y = height / 10;
			for(float i = 0; i <= 10; i++) {
				Debug.DrawLine(transform.TransformPoint(xMin + x * i, -yMax, 0), transform.TransformPoint(xMin + x * i, -yMin, 0), Color.white);
				Debug.DrawLine(transform.TransformPoint(xMin, -yMin - y * i, 0), transform.TransformPoint(xMax, -yMin - y * i, 0), Color.white);
			}

			Debug.DrawLine(transform.TransformPoint(debugFrame.xMin, -debugFrame.yMin, 0), transform.TransformPoint(debugFrame.xMax, -debugFrame.yMin, 0), Color.red);
			Debug.DrawLine(transform.TransformPoint(debugFrame.xMax, -debugFrame.yMin, 0), transform.TransformPoint(debugFrame.xMax, -debugFrame.yMax, 0), Color.red);
			Debug.DrawLine(transform.TransformPoint(debugFrame.xMax, -debugFrame.yMax, 0), transform.TransformPoint(debugFrame.xMin, -debugFrame.yMax, 0), Color.red);
			Debug.DrawLine(transform.TransformPoint(debugFrame.xMin, -debugFrame.yMax, 0), transform.TransformPoint(debugFrame.xMin, -debugFrame.yMin, 0), Color.red);

			yield return null;
		}
	}

	void OnGUI()
	{
		if(debug == false) {
			return;
		}

		// The texture is made once; its stripe pattern differs by scroll axis.
		testTexture = testTexture ? testTexture : new Texture2D(2, 2);
		testTexture.SetPixels(horizontal ?
			new Color[]{ Color.black, Color.white, Color.black, Color.white } :
			new Color[]{ Color.black, Color.black, Color.white, Color.white });
		testTexture.Apply();

		Vector3 pixelOrigin = uiCamera.WorldToScreenPoint(transform.TransformPoint(Vector3.zero));
		float pixelWidth = (uiCamera.WorldToScreenPoint(transform.TransformPoint(width * Vector3.right)) - pixelOrigin).magnitude;
		float pixelHeight = (uiCamera.WorldToScreenPoint(transform.TransformPoint(height * Vector3.up)) - pixelOrigin).magnitude;

		Vector3 shift = transform.position - orgPosition;
		// Content movement since Awake, in pixels, so the drawn texture follows the scroll inside
		// the boundary group.
		Vector3 pixelShift = uiCamera.WorldToScreenPoint(shift) - uiCamera.WorldToScreenPoint(Vector3.zero);

		GUI.BeginGroup(boundary, GUI.skin.box);
		GUI.DrawTexture(new Rect(pixelShift.x, -pixelShift.y, pixelWidth, pixelHeight), testTexture);
		GUI.EndGroup();


		GUILayout.BeginArea(new Rect(150, 20, 640, 480));
		GUILayout.Label(string.Format("Velocity: {0}", velocity));
		GUILayout.Label(string.Format("{0}{1}", (dragged ? "Dragged... " : string.Empty), (sliding ? "Sliding..." : string.Empty)));
		GUILayout.Label(string.Format("{0}{1}{2}{3}", (outOfLeft ? "OutOfLeft " : string.Empty), (outOfRight ? "OutOfRight " : string.Empty), (outOfTop ? "OutOfTop " : string.Empty), (outOfBottom ? "OutOfBottom" : string.Empty)));
		GUILayout.EndArea();
	}

}
