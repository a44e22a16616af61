using UnityEngine;
using System.Collections;

//an interface for ui page trigger back function,call after animation finished
public delegate void UIPageEventHandler(UIPageAnimation page);
public interface UIPageAnimation 
{
	//mainly, that StartFunction get trigger after process start and LeaveFunction get trigger before process start
	//durationTime contain the wait time from start to leave

	void StartFunction(UIPageEventHandler fn, float durationTime);
	void LeaveFunction(UIPageEventHandler fn, float durationTime);
	
}



/// <summary>
/// Base page that fires a callback after a timed wait and, on leave, destroys its own GameObject
/// unless CancelDestroy was called first.
/// </summary>
public class UIPageControl : MonoBehaviour,UIPageAnimation {
	public float durationSec;
	bool destroyAct = true;

	/// <summary>
	/// Disabling the page destroys it at once, so a page cannot be hidden and later re-enabled.
	/// </summary>
	void OnDisable(){
		SelfDestroy(0.0f);
	}

	//if wait time is not given, just trigger after process finish
	public virtual  void LeaveFunction(UIPageEventHandler fn){
		// A zero wait runs the callback on the next frame, still followed by self-destroy.
		StartCoroutine(WaitForLeave(fn,0.0f));
	}

	public virtual void StartFunction(UIPageEventHandler  fn, float durationTime){
		durationSec = durationTime;
		StartUIPageAnimation(fn);
	}

	public virtual void LeaveFunction(UIPageEventHandler fn, float durationTime){
		durationSec = durationTime;
		LeaveUIPageAnimation(fn);
	}

	//let child function do animation, should be triggered in StartFunction
	public void StartUIPageAnimation(UIPageEventHandler onFinished)
	{
		StartCoroutine(WaitForStart(onFinished, durationSec));
	}
	//let child function do animation, should be triggered in LeaveFunction
	public void LeaveUIPageAnimation(UIPageEventHandler onFinished)
	{
		StartCoroutine(WaitForLeave(onFinished, durationSec));
		
	}
	/// <summary>
	/// Must be called before the leave wait ends; WaitForLeave reads destroyAct only after the
	/// callback runs.
	/// </summary>
	public void CancelDestroy(){
		destroyAct = false;
	}
	IEnumerator WaitForLeave(UIPageEventHandler fn, float waitSec) 
	{
		yield return new WaitForSeconds(waitSec);			
		if (fn != null) {
			fn(this);
		}

		// The callback runs first so it can still use this page; the destroy is then delayed by
		// the same waitSec again.
		if(destroyAct)
		{
			SelfDestroy(waitSec);
		}
	}

	IEnumerator WaitForStart(UIPageEventHandler fn, float waitSec) 
	{
		yield return new WaitForSeconds(waitSec);			
		if (fn != null) {
			fn(this);
		}
	}

	void SelfDestroy(float delaySec)
	{
		if (gameObject != null)
		{
			// Destroy is deferred to the end of the frame or the delay, so calling it twice is
			// harmless.
			GameObject.Destroy(gameObject, delaySec);
		}
	}
}
