using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Disables the listed behaviours while this object's renderer is visible to no camera and turns
/// them back on when it becomes visible. Unity sends these callbacks only to objects that have a
/// renderer.
/// </summary>
public class SwitchEnable : MonoBehaviour {
	public List<MonoBehaviour>		listComp = new List<MonoBehaviour>();
	
	void OnBecameInvisible()
	{
		foreach( MonoBehaviour b in listComp )
		{
			b.enabled = false;
		}
	}
	
	void OnBecameVisible()
	{
		foreach( MonoBehaviour b in listComp )
		{
			b.enabled = true;
		}
	}
	
	void OnDestroy()
	{
		listComp.Clear();
		MRelease.ClearAllObjectPoint(this);
	}
}
