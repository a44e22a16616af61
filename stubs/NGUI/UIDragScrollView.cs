// Stands in for NGUI's UIDragScrollView: passes the engine's OnPress/OnDrag on its object to the scroll view above it.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null)
			scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (enabled && gameObject.activeInHierarchy && scrollView != null)
			scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && gameObject.activeInHierarchy && scrollView != null)
		{
			UICamera.currentTouch.delta = delta;
			scrollView.Drag();
		}
	}
}
