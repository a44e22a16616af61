/*
 * Holds an inspector-assigned array of objects and drops that reference on destroy.
 */
using UnityEngine;

public class WidgetsCollector : MonoBehaviour 
{
	public Object[] collects;

	void OnDestroy()
	{
		collects = null;
	}
}
