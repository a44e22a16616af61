/*
 * Runs a payment flow through an in-game web view and reports outcomes to registered handlers.
 * Instance finds the Gateway in the scene or creates one on a persistent object. OrderPage asks
 * the server for an order page and opens its URL in the web view. The page's result string then
 * raises PayCancel or PayFailed, or calls FlushOrder, which asks the game's message handler for
 * the order outcome and raises PayOK with the coin total or PayFailed. The define at the top keeps
 * this file's calls to the UNITY_ANDROID-conditional OpenUrl_WebView compiled.
 */
#define UNITY_ANDROID

using System;
using UnityEngine;
using Game;

public class Gateway : MonoBehaviour
{
	public enum Event
	{
		ConnectFailed,	//< 拉起appStore失败
		PayOK,			//< 支付成功
		PayFailed,		//< 支付失败
		PayCancel		//< 取消支付
	}

	public class PaidInfo
	{
		public int money;
		public int goldCoin;
	}

	//////////////////////////////////////////////////////////////////////////
	private static Gateway mInstance = null;
	public static Gateway Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(Gateway)) as Gateway;
				// No Gateway in the scene, so one is created on an object that survives scene
				// loads.
				if (mInstance == null)
				{
					GameObject rDummyObj = new GameObject("__Gateway__");
					DontDestroyOnLoad(rDummyObj);
					mInstance = rDummyObj.AddComponent<Gateway>();
				}
			}
			return mInstance;
		}
	}

	//////////////////////////////////////////////////////////////////////////
	private Vector2 webViewSize;
	private Rect webViewRect;

	private WebViewObject webView;
	private GameObject webViewBG = null;

    // Use this for initialization
	void Awake () {
		webViewSize = new Vector2(Screen.width, Screen.height);
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			webViewSize -= Vector2.one * 40f; // 先暂时这样处理

		// Centres the view; e.g. a 1136×640 screen on iPhone gives a 1096×600 rectangle at (20,
		// 20), while other platforms cover the whole screen.
		webViewRect = new Rect((Screen.width - webViewSize.x) / 2f, (Screen.height - webViewSize.y) / 2f, webViewSize.x, webViewSize.y);
	}

    /// <summary>
    /// PayOK passes a PaidInfo as the object argument; the other raised events pass null.
    /// </summary>
    private event Action<Event, object> gatewayEventHandler;

    public void AddEventHandler(Action<Event, object> fn)
    {
        Debug.Log("Gateway::AddEventHandler");
        gatewayEventHandler += fn;
    }

    public void RemoveEventHandler(Action<Event, object> fn)
    {
        Debug.Log("Gateway::RemoveEventHandler");
        gatewayEventHandler -= fn;
    }

	public void OrderPage()
	{
		// 间接通知平台
		AppStoreManager.Instance.ShowConnectingDialog(true, "store/gatewayOrderPage");
		WebService.CWebService.Request("store/gatewayOrderPage", string.Empty, new { }, (result) =>
		{
			AppStoreManager.Instance.ShowConnectingDialog(false, "store/gatewayOrderPage");

			// Opens nothing unless the response has result true and a non-empty url, and the web
			// view is skipped in the editor as well.
			if (result.jsonValue.Get<bool>("result") && !string.IsNullOrEmpty(result.jsonValue.Get<string>("url", string.Empty)))
			{
				if (!Application.isEditor)
				{
					OpenUrl_WebView(result.jsonValue.Get<string>("url") + "&state=mobile");
				}
			}
		});
	}

	void DestroyWebView()
	{
        Debug.Log("Gateway::DestroyWebView");
		if (webView != null)
		{
			GameObject.Destroy(webView.gameObject);
			webView = null;
		}

		if (webViewBG != null)
		{
			GameObject.Destroy(webViewBG);
			webViewBG = null;
		}
	}

	// Browser opens for UnityEditor or Standalone
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void OpenUrl_Browser(string url)
	{
		Application.OpenURL(url);
	}

	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	void OpenUrl_WebView(string url)
	{
		// Removes any earlier web view and its background first, so a second order does not stack
		// views.
		DestroyWebView();

		webView = WebViewObject.OpenWebView(webViewRect, url, (result) =>
		{
			Debug.Log("Gateway::OpenUrl_WebView - " + result);

			// "close" means the user left, "transferred" means payment went through to the server,
			// and any other string counts as a failure.
			if (result == "close")
			{
                gatewayEventHandler(Event.PayCancel, null);
			}
			else if (result == "transferred")
			{
				FlushOrder();
			}
			else
			{
				gatewayEventHandler(Event.PayFailed, null);
			}

			// Runs after every result, so the view closes as soon as it reports once.
			DestroyWebView();
		});

		KeyBindEmpty keyBind = webView.gameObject.AddComponent<KeyBindEmpty>();
		keyBind.Initialize(webView.gameObject, KeyCode.Escape);
		webView.EnableCloseButton(false);
	}

	public void FlushOrder()
	{
        Debug.Log("Gateway::FlushOrder");
		GameApp.Instance.MsgHandler.GatewayFlush((msg) =>
		{
			GatewayFlushMsg gatewayFlusgMsg = msg as GatewayFlushMsg;
			if (gatewayFlusgMsg.result)
			{
                // goldCoin comes from the server's total; money is never set here and stays 0.
                gatewayEventHandler(Event.PayOK, new PaidInfo() {goldCoin = gatewayFlusgMsg.totalCoin});
			}
			else
			{
                gatewayEventHandler(Event.PayFailed, null);
			}
		});
	}
}
