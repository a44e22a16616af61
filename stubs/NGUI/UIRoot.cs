// Stands in for NGUI's UIRoot.
using UnityEngine;

// The top of a UI hierarchy, scaling it so that activeHeight units fill the screen (the screen's own height
// within limits, or a manual size fitted by width and/or height).
public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		Constrained,
		ConstrainedOnMobiles,
	}

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
	public bool fitWidth = false;
	public bool fitHeight = true;

	Scaling activeScaling
	{
		get
		{
			if (scalingStyle == Scaling.ConstrainedOnMobiles)
				return (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
					? Scaling.Constrained : Scaling.Flexible;
			return scalingStyle;
		}
	}

	// Height of the screen in UI units.
	public int activeHeight
	{
		get
		{
			float sw = Mathf.Max(2, Screen.width);
			float sh = Mathf.Max(2, Screen.height);
			float aspect = sw / sh;
			if (activeScaling == Scaling.Flexible)
			{
				if (sh < minimumHeight) return minimumHeight;
				if (sh > maximumHeight) return maximumHeight;
				return Mathf.RoundToInt(sh);
			}
			if (fitHeight && !fitWidth)
				return manualHeight;
			float initialAspect = (float)manualWidth / manualHeight;
			if (fitWidth && !fitHeight)
				return Mathf.RoundToInt(manualWidth / aspect);
			if (fitWidth && fitHeight)
				return initialAspect > aspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
			return initialAspect < aspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
		}
	}

	protected virtual void Start() { UpdateScale(); }

	void Update() { UpdateScale(); }

	void UpdateScale()
	{
		int h = activeHeight;
		if (h > 0)
		{
			float size = 2f / h;
			Vector3 ls = transform.localScale;
			if (ls.x != size || ls.y != size || ls.z != size)
				transform.localScale = new Vector3(size, size, size);
		}
	}
}
