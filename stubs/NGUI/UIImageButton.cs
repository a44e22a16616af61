// Stands in for NGUI's UIImageButton.
using UnityEngine;

// Swaps its target sprite by state (normal, hover, pressed, disabled) when the engine sends OnHover/OnPress to
// the object.
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	public bool pixelSnap = true;

	bool mEnabledWithoutCollider = true;

	// Enabled when its collider (if it has one) is.
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabledWithoutCollider;
		}
		set
		{
			if (isEnabled == value)
				return;
			Collider col = GetComponent<Collider>();
			if (col != null)
				col.enabled = value;
			else
				mEnabledWithoutCollider = value;
			UpdateImage();
		}
	}

	void OnEnable()
	{
		if (target == null)
			target = GetComponentInChildren<UISprite>();
		UpdateImage();
	}

	void UpdateImage()
	{
		if (target != null)
			SetSprite(isEnabled ? normalSprite : disabledSprite);
	}

	void OnHover(bool isOver)
	{
		if (isEnabled && target != null)
			SetSprite(isOver ? hoverSprite : normalSprite);
	}

	void OnPress(bool pressed)
	{
		if (pressed)
			SetSprite(pressedSprite);
		else
			UpdateImage();
	}

	void SetSprite(string sprite)
	{
		if (target == null || string.IsNullOrEmpty(sprite))
			return;
		target.spriteName = sprite;
		if (pixelSnap)
			target.MakePixelPerfect();
	}
}
