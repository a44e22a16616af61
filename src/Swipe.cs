/*
 * Tracks the first touch, or the mouse when there is none, in each LateUpdate and turns it into a
 * state machine of began, moved, stationary, swipe and ended states. It raises eventHandler
 * whenever the state changes to anything but none. Positions use a flipped y, velocities are
 * pixels per second averaged over the last five frames, and thresholds scale with
 * Screen.logicalDpi so they act in inches.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Swipe : CDaemon<Swipe> {
	/// <summary>
	/// The order matters: swiped and the swipe branch in LateUpdate treat swipe_up through
	/// swipe_right as a contiguous range.
	/// </summary>
	public enum states {
		none,
		touch_began,
		touch_moved,
		touch_stationary,
		swipe_up,
		swipe_down,
		swipe_left,
		swipe_right,
		touch_ended,
	}

	Vector2 stayPosition;
	float currentTime;
	Queue<Vector2> velocities = new Queue<Vector2>();
	float lastMovedTime;

	public states state {get; private set;}
	public event Action<Swipe> eventHandler;

	public Vector2 startPosition {get; private set;}
	public Vector2 currentPosition {get; private set;}
	public Vector2 offset {get {return currentPosition - startPosition;}}
	public Vector2 delta {get; private set;}
	public Vector2 velocity {get; private set;}
	public Vector2 averageVelocity {get; private set;}
	public float   angle {get {return (Mathf.Atan2(averageVelocity.y, averageVelocity.x) * Mathf.Rad2Deg);}}
	public Vector2 swipeVelocity {get; private set;}
	public float	swipeAngle {get {return (Mathf.Atan2(swipeVelocity.y, swipeVelocity.x) * Mathf.Rad2Deg);}}
	public bool swiped {get {return state >= states.swipe_up && state <= states.swipe_right;} }

	/// <summary>
	/// Both are multiplied by dpi, so 2 means two inches per second and 0.1 means a tenth of an
	/// inch.
	/// </summary>
	float minSwipeSpeed = 2f;
	float minMoveDist = 0.1f;

	float dpi {get {return Screen.logicalDpi;}}
	
	void Awake() {
		useGUILayout = false;

		eventHandler += o => {
			if(debug)
				Debug.Log(string.Format("[{0}]  <size=12>sPos:{1}, pos:{2}, vel:{3:0.}{4}, aVel:{5:0.}{6}, swp:{7:0.}{8}, {9:0.}°</size>{10}",
										o.state, o.startPosition, o.currentPosition,
								   		o.velocity.magnitude, o.velocity.normalized,
								   		o.averageVelocity.magnitude, o.averageVelocity.normalized,
								   		o.swipeVelocity.magnitude, o.swipeVelocity.normalized, o.swipeAngle,
										o.state == states.touch_ended ? "\n" : string.Empty));
		};
		
		CommandLine.commandHandler += cmd => {
			// Commands match the first word case-insensitively; unknown ones return false and
			// handled ones true. A value that fails to parse is logged and the threshold is kept.
			switch(cmd[0].ToLower()) {
			case "?":
				CommandLine.Help("swipe", "Switch swipe debug mode on or off.");
				CommandLine.Help("swipespeed", "Set the minimal swipe speed for swipe.");
				CommandLine.Help("swipedist", "Set the minimal move distance for swipe.");
				break;
				
			case "swipe":
				Debug.Log("swipe debug " + ((debug = !debug) ? "on" : "off"));
				break;
				
			case "swipespeed":
				if(cmd.Length == 2) {
					try {Debug.Log("minSwipeSpeed = " + (minSwipeSpeed = Convert.ToSingle(cmd[1])));}
					catch(Exception e) {Debug.Log(e.Message);}
				} else
					Debug.Log("Usage: SwipeSpeed minSwipeSpeed");
				break;
				
			case "swipedist":
				if(cmd.Length == 2) {
					try {Debug.Log("minMoveDist = " + (minMoveDist = Convert.ToSingle(cmd[1])));}
					catch(Exception e) {Debug.Log(e.Message);}
				} else
					Debug.Log("Usage: MoveDist minMoveDist");
				break;
				
			default: return false;
			}
			
			return true;
		};
	}

	void LateUpdate() {
		var prePos = currentPosition;
		currentPosition = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
		// Flipping y makes positive y point down the screen, which is why a positive swipe y means
		// swipe_down.
		currentPosition = new Vector2(currentPosition.x, Screen.height - currentPosition.y);
		delta = currentPosition - prePos;

		var curTime = currentTime;
		currentTime = Time.realtimeSinceStartup;
		var dt = currentTime - curTime;

		velocity = delta / dt;
		velocities.Enqueue(velocity);
		while(velocities.Count > 5) velocities.Dequeue();

		var pre = new Vector2();
		foreach(var vel in velocities) pre += vel;

		averageVelocity = pre / velocities.Count;

		var preState = state;

		if((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) || Input.GetMouseButtonDown(0)) {
			stayPosition = startPosition = currentPosition;
			velocity = averageVelocity  = swipeVelocity = Vector2.zero;
			velocities.Clear();
			state = states.touch_began;
		} else if((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0) || guiMouseUp || focusChanged) {
			swipeVelocity = velocity;
			// On release the last-frame velocity is used, but if the five-frame average is faster,
			// its speed is applied in the last frame's direction; e.g. velocity (0,-100) and
			// average (0,-400) give (0,-400), which beats 326 at dpi 163 and yields swipe_up.
			if(averageVelocity.magnitude > velocity.magnitude)
				swipeVelocity = (velocity.magnitude > 0 ? averageVelocity.magnitude * velocity.normalized : averageVelocity);

			// A focus change ends the touch but never counts as a swipe.
			if(swipeVelocity.magnitude > minSwipeSpeed * dpi && !focusChanged)
				state = Mathf.Abs(swipeVelocity.x) > Mathf.Abs(swipeVelocity.y) ? (swipeVelocity.x > 0 ? states.swipe_right : states.swipe_left) : (swipeVelocity.y > 0 ? states.swipe_down : states.swipe_up);
			else
				state = states.touch_ended;
		} else if(state == states.touch_began || state == states.touch_stationary) {
			if((currentPosition - stayPosition).magnitude > minMoveDist * dpi) {
				state = states.touch_moved;
				lastMovedTime = currentTime;
			} else
				state = states.touch_stationary;
		} else if(state == states.touch_moved) {
			lastMovedTime = delta.magnitude > 0 ? currentTime : lastMovedTime;
			// After half a second of real time without movement the touch becomes stationary again
			// and stayPosition resets, so a move must again exceed minMoveDist.
			if(currentTime - lastMovedTime > 0.5f) {
				state = states.touch_stationary;
				stayPosition = currentPosition;
			}
		} else if(state >= states.swipe_up && state <= states.swipe_right) {
			// A swipe state lasts one frame and is then reported as touch_ended; the frame after
			// that drops to none without an event.
			state = states.touch_ended; // handled.
		} else
			state = states.none;

		if(state != preState && state != states.none && eventHandler != null)
			eventHandler(this);

		focusChanged = guiMouseUp = false;
	}

	bool guiMouseUp;

	bool focusChanged;
	System.Collections.IEnumerator OnApplicationFocus() {
		// Only in the editor, and one frame after the focus change, the flag is set so the next
		// LateUpdate ends any touch.
		if(Application.isEditor) {
			yield return null;
			focusChanged = true;
		}
	}

	bool debug;
}
