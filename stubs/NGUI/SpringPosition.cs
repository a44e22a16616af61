// Stands in for NGUI's SpringPosition.
using UnityEngine;

// Each frame springs the object's position toward a target and disables itself on arrival.
public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;

	void Update()
	{
		Transform t = transform;
		Vector3 before = worldSpace ? t.position : t.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		if (worldSpace)
			t.position = after;
		else
			t.localPosition = after;
	}
}
