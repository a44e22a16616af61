// Stands in for NGUI's UIRoot: the top of a UI hierarchy, scaling it so that activeHeight units fill the screen.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		PixelPerfect,
		FixedSize,
		FixedSizeOnMobiles,
	}

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	// Height of the screen in UI units.
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.FixedSize)
				return manualHeight;
			if (scalingStyle == Scaling.FixedSizeOnMobiles
				&& (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
				return manualHeight;
			int height = Mathf.Max(2, Screen.height);
			if (height < minimumHeight) return minimumHeight;
			if (height > maximumHeight) return maximumHeight;
			return height;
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
