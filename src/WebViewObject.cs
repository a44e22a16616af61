using System;
using UnityEngine;

/// <summary>
/// The game's wrapper of the device web view, as a plain stand-in: this machine has no web view, so
/// nothing is shown. A loaded URL is handed out with Application.OpenURL (which records it); on the next
/// frame the view reports that the page could not be shown (WE_LoadFailed), and when its close button is
/// enabled it closes as that button does: the callback gets "close".
/// </summary>
public class WebViewObject : MonoBehaviour
{
	public enum webEvent
	{
		WE_LoadStarted,
		WE_LoadSucceed,
		WE_LoadFailed,
		WE_BackPressed,
		EVENT_PRESS_BACK_BUTTON,
		CLOSE,
		Error,
	}

	public delegate void WebEventHandler(webEvent e, string msg);

	// Native view events (load state, back key, close).
	public event WebEventHandler eventHandler;

	// Messages the page sends back ("close" when the close button is pressed).
	Action<string> callback;
	Rect rect;
	bool visible = true;
	bool closeButton;
	string pendingURL;

	public static WebViewObject OpenWebView(Rect rect, string url, Action<string> callback)
	{
		var go = new GameObject("WebViewObject");
		var view = go.AddComponent<WebViewObject>();
		view.rect = rect;
		view.callback = callback;
		view.LoadURL(url);
		return view;
	}

	public void LoadURL(string url)
	{
		pendingURL = url;
		Application.OpenURL(url);
	}

	public void SetVisibility(bool v)
	{
		visible = v;
	}

	public void EnableCloseButton(bool enable)
	{
		closeButton = enable;
	}

	void Update()
	{
		if (pendingURL == null)
			return;
		string url = pendingURL;
		pendingURL = null;

		if (eventHandler != null)
			eventHandler(webEvent.WE_LoadFailed, url);
		// A handler may have loaded another page.
		if (pendingURL != null)
			return;
		if (closeButton && callback != null)
			callback("close");
	}
}
