/*
 * Slides TweenObj between startPos and EndPos. Dragging moves it within the box those two points
 * span, releasing snaps it to one end by x distance, and a click toggles it. Every snap runs a
 * 0.3-second TweenPosition and turns TipArrow.
 */
using UnityEngine;

/// <summary>
/// Drag or click the button to slide the target object
/// between its start and end positions.
/// </summary>
public class DragBtn : MonoBehaviour
{
	public bool TweenXOnly = false;
	public bool TweenYOnly = false;
	public GameObject TweenObj;
	public GameObject TipArrow;
	public Vector3 startPos = new Vector3(610, 0, 0);
	public Vector3 EndPos = new Vector3(440, 0, 0);

	private bool bPress = false;
	private bool bDrag = false;
	private bool bTurnRight = false;
	private bool bTurnUp = false;

	void Start()
	{
		TweenObj.GetComponent<TweenPosition>().enabled = false;
		// Direction flags let SetPosBetweenBound clamp correctly whichever point is larger; the
		// defaults 610 and 440 give bTurnRight false.
		bTurnRight = startPos.x >= EndPos.x ? false : true;
		bTurnUp = startPos.y >= EndPos.y ? false : true;
	}

	void Update()
	{
		// A drag that has just ended snaps. With start 610 and end 440 the range is 170, so x 560
		// (offset 50) goes back to start and x 500 (offset 110) goes to the end.
		if(bDrag && !bPress)
		{
			bDrag = false;
			float offset = Mathf.Abs(TweenObj.transform.localPosition.x - startPos.x);
			float fMaxOff = Mathf.Abs(EndPos.x - startPos.x);
			TweenTarget(fMaxOff > offset * 2 ? startPos : EndPos);
		}
	}

	void OnDrag (Vector2 delta)
	{
		Vector2 targetPos = TweenObj.transform.localPosition;
		bDrag = true;

		if(TweenXOnly)
			targetPos.x += delta.x;
		else if(TweenYOnly)
			targetPos.y += delta.y;
		else
		{
			targetPos.x += delta.x;
			targetPos.y += delta.y;
		}

		// Both axes are clamped even in x-only mode, so with the default equal y values y stays 0.
		// Assigning a Vector2 also sets z to 0.
		TweenObj.transform.localPosition = SetPosBetweenBound(targetPos);
	}

	void OnPress (bool pressed)
	{
		bPress = pressed;
	}

	void OnClick ()
	{
		float offset = Mathf.Abs(TweenObj.transform.localPosition.x - startPos.x);
		float fMaxOff = Mathf.Abs(EndPos.x - startPos.x);
		// Uses the opposite rule to Update: from 610 (offset 0) the object goes to the end, and
		// from 440 (offset 170) back to start.
		TweenTarget(fMaxOff < offset * 2 ? startPos : EndPos);
	}
    
	Vector2 SetPosBetweenBound(Vector2 pos)
	{
		Vector2 outV2 = pos;
        

		if(bTurnRight)
			outV2.x = pos.x > EndPos.x ? EndPos.x : pos.x < startPos.x ? startPos.x : pos.x;
		else
			outV2.x = pos.x > startPos.x ? startPos.x : pos.x < EndPos.x ? EndPos.x : pos.x;

		if(bTurnUp)
			outV2.y = pos.y > EndPos.y ? EndPos.y : pos.y < startPos.y ? startPos.y : pos.y;
		else
			outV2.y = pos.y > startPos.y ? startPos.y : pos.y < EndPos.y ? EndPos.y : pos.y;

		return outV2;
	}

	void TweenTarget(Vector3 v3)
	{
		TweenObj.GetComponent<TweenPosition>().enabled = true;
		TweenObj.GetComponent<TweenPosition>().from = TweenObj.transform.localPosition;
		TweenObj.GetComponent<TweenPosition>().to = v3;
		TweenObj.GetComponent<TweenPosition>().duration = 0.3f;
		// ResetToBeginning restarts the tween from the current position. The arrow turns only when
		// v3 equals exactly one of the two ends.
		TweenObj.GetComponent<TweenPosition>().ResetToBeginning();

		if(v3 == startPos)
			TipArrow.transform.eulerAngles = Vector3.zero;
		else if(v3 == EndPos)
			TipArrow.transform.eulerAngles = new Vector3(0, 0, 180);
	}


}
