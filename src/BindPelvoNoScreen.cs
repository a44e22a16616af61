/*
 * Runs the account-binding flow: Bind sends a bind request, turns the reply into a URL and opens
 * it in a full-screen web view on Android and iPhone. Both symbols are defined here, so the
 * Conditional-marked calls to CalculateWebViewRect, OpenWebPage and EscapeWebViewTo are compiled
 * in. The web view reports back with a "close" message, or Android's Escape key does, and either
 * one calls onFinished.
 */
#define UNITY_IPHONE
#define UNITY_ANDROID
using UnityEngine;
using System;
using System.Collections;
using WebService;

[RequireComponent(typeof(UIPageManager.UIPage))]
public class BindPelvoNoScreen : MonoBehaviour {
	/// <summary>
	/// Computed once in Awake, before any web view opens.
	/// </summary>
	private Rect webViewRect;
	private WebViewObject webView;
	private Vector2 webViewSize = Vector2.zero;
	private string defaultURL = "https://oauth.portal.example/gamebinding.html";
	private UIPageManager.UIPage uiPage;

	void Awake() {
		CalculateWebViewRect ();
	}
	
	[System.Diagnostics.Conditional("UNITY_IPHONE")]
	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	void CalculateWebViewRect() {
		// Sized to the whole screen, so the origin works out to zero: on a 1080x1920 screen the
		// rect is (0, 0, 1080, 1920).
		webViewSize= new Vector2(Screen.width,Screen.height);

		webViewRect = new Rect(
			(Screen.width - webViewSize.x) / 2,
			(Screen.height - webViewSize.y) / 2,
			webViewSize.x,
			webViewSize.y);
	}

	public void Bind(Action onFinished) {
		// Fetched before any dialog, because every message box is parented to this page's panel.
		uiPage = gameObject.GetComponent<UIPageManager.UIPage> ();
		
		Main.Instance.ShowUILoadingBox ("login/bindUser");
		// bind game user request
		CWebService.Request(
			"login/bindUser",
			string.Empty,
			new CWebMessage_BindUser(),
			(result) => {
				// remove loading
				Main.Instance.RemoveUILoadingBox("login/bindUser");
				// On a request error, Ok re-runs Bind with the same callback and Close ends the
				// flow through onFinished.
				if (result.IsError) {
					UIMessageBox.Show(uiPage.PagePanel,
					                  UIMessageBox.ETitle.Notice,
					                  UIMessageBox.EMessage.Retry,
					                  UIMessageBox.ESelection.Ok, () => {
						Bind(onFinished);
					}, UIMessageBox.ESelection.Close, onFinished);
					
				} else {
					bool isSuccess = result.jsonValue.Get<bool>("result", false);
					if (isSuccess == false) {
						// close dialog
						UIMessageBox.Show(uiPage.PagePanel,
						                  UIMessageBox.ETitle.Notice,
						                  UIMessageBox.EMessage.BindUserFailed,
						                  UIMessageBox.ESelection.Confirm, onFinished);
						return;
					}

					string data = result.jsonValue.Get<string>("data", string.Empty);
					string url = result.jsonValue.Get<string>("url", defaultURL);
					url += "?" + data;
                    
                    ArrayList platformList = new ArrayList ();
                    platformList.Add(RuntimePlatform.Android);
                    platformList.Add(RuntimePlatform.IPhonePlayer);

					if(platformList.Contains(Application.platform)) {
						// open web page
						OpenWebPage(url, onFinished);
					} else {
                        // The dialog's callback is empty, so this path ends without calling
                        // onFinished.
                        UIMessageBox.Show(uiPage.PagePanel, 
						                  UIMessageBox.ETitle.Notice,
						                  UIMessageBox.EMessage.NotSupportPlatform,
						                  UIMessageBox.ESelection.Confirm, () => 
						{
							// close dialog
                        });
                    }
				}
			},
			LoginPage.webServiceOption
		);
	}
	
	void DestoryWebView() {
		if (webView != null) {
			Destroy (webView.gameObject);
			webView = null;
		}
	}

	[System.Diagnostics.Conditional("UNITY_IPHONE")]
	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	void OpenWebPage(string url, Action onFinished) {
		// destory old webview
		DestoryWebView ();

		// check internet
		if (!CWebCommon.IsConnectedToInternet) {
			UIMessageBox.Show(uiPage.PagePanel,
			                  UIMessageBox.ETitle.Notice,
			                  UIMessageBox.EMessage.Retry,
			                  UIMessageBox.ESelection.Ok, () => {
				OpenWebPage(url, onFinished);
			}, UIMessageBox.ESelection.Close, onFinished);
			return;
		}

		// close webview callback
		Action closeWebView = () => {
			// Uses the same key that ShowUILoadingBox was given, so the matching box is removed.
			Main.Instance.RemoveUILoadingBox("bindiSGame");
			onFinished();
			DestoryWebView();
		};

		// open web page
		Main.Instance.ShowUILoadingBox("bindiSGame");
		webView = WebViewObject.OpenWebView (webViewRect, url, (string msg) => {
			if (msg == "close") {
				closeWebView();
			}
		});
		// The built-in close button is turned off, so the page's "close" message or the Escape key
		// is the way out.
		webView.EnableCloseButton (false);
		
		// escape key
		EscapeWebViewTo (closeWebView);
	}

	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	private void EscapeWebViewTo(Action callback) {
		// The listener sits on the web view's own object, so it goes away when DestoryWebView
		// destroys that object. It has to be attached after webView is assigned.
		var keyListener = webView.gameObject.AddComponent<UIKeyListener> ();
		keyListener.keyCode = KeyCode.Escape;
		keyListener.callback = (string ev) => {
			if (ev == "click") {
				callback();
			}
		};
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void OpenWebPageEditor(string url, Action onFinished) {
		Application.OpenURL (url);
		onFinished ();
	}
	
	void OnDestroy() {
		// Clears references only; the web view object is not destroyed here.
		webView = null;
		uiPage = null;
	}
}
