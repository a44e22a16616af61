/*
 * Bridges Unity to a Java billing helper object. Initialize creates the helper with the public key
 * and this GameObject's name, and the Java side replies by calling the jcb* methods on this object
 * with JSON strings. A successful setup reply requests an inventory query and marks the class
 * ready, after which queryProduct forwards product lookups. PurchaseItem starts a purchase, and
 * jcbOnIabPurchaseFinished decodes the Base64 purchase data, reports it through
 * OnAndPurchaseSucceed or OnAndPurchaseFail and asks the helper to consume it. Owned items from
 * the inventory reply take the same report-then-consume path, and product details are split into
 * price and currency before reaching AndQueryCallback_Single.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using Game;
using GLib;

/// <summary>
/// 同時只支援一筆交易
/// 3.0 only
/// </summary>
public class GooglePlayIAB : CDaemon<GooglePlayIAB>
{
	/// <summary>
	/// Gates most of the diagnostic logging; the Debug.Log calls written outside such checks run
	/// regardless.
	/// </summary>
	static private bool _PrintDebug = true;

	/// <summary>
	/// Passed to the Java helper's constructor in Initialize, so it must be set before Initialize
	/// runs; setting it later does not reach a helper that already exists.
	/// </summary>
	private static string _publicKey = string.Empty;
	public static string PublicKey
	{
		set { _publicKey = value; }
	}

	/// <summary>
	/// Joined with _className as bundle.class to form the fully qualified Java class name loaded in
	/// Initialize.
	/// </summary>
	private String _bundleName = "com.QualeZa.tools";
	private String _className = "iabWrapper";
	private Dictionary<string, string> _mapInventory = new Dictionary<string, string>();
	/// <summary>
	/// Turns Base64-decoded bytes from the Java side back into UTF-8 text; it is a text encoding,
	/// not a Base64 codec.
	/// </summary>
	private System.Text.Encoding _Base64Encode = System.Text.Encoding.UTF8;

	/// <summary>
	/// Unity activity, looked up once in Awake.
	/// </summary>
	private AndroidJavaObject currentActivity;
	private AndroidJavaObject mIABHelperObj = null;
	/// <summary>
	/// Set only after the Java side reports a successful setup; queryProduct refuses to run until
	/// then.
	/// </summary>
	private bool _Initiailized = false;
	private bool _getInventoryCall = false;

	#region Callback
	/// <summary>
	/// Raised once setup succeeds, after the inventory query has been requested and _Initiailized
	/// is set.
	/// </summary>
	public Action onEventSetupFinished;

	/// <summary>
	/// Each public callback property below reads and writes straight through to this object, so
	/// assigning one replaces the previous handler.
	/// </summary>
	private AndroidCallBack _CallBackSet = new AndroidCallBack();
	public AndroidCallBack.AndPurchaseSucceed OnAndPurchaseSucceed
	{
		get { return _CallBackSet.OnAndPurchaseSucceed; }
		set { _CallBackSet.OnAndPurchaseSucceed = value; }
	}

	public AndroidCallBack.AndPurchaseFail OnAndPurchaseFail
	{
		get { return _CallBackSet.OnAndPurchaseFail; }
		set { _CallBackSet.OnAndPurchaseFail = value; }
	}

	public AndroidCallBack.AndQueryHanlder AndQueryCallback
	{
		get { return _CallBackSet.AndQueryCallback; }
		set { _CallBackSet.AndQueryCallback = value; }
	}

	public AndroidCallBack.AndQueryHanlder_Single AndQueryCallback_Single
	{
		get { return _CallBackSet.AndQueryCallback_Single; }
		set { _CallBackSet.AndQueryCallback_Single = value; }
	}

	public AndroidCallBack.AndQueryFail AndQueryFailCallback
	{
		get { return _CallBackSet.AndQueryFailCallback; }
		set { _CallBackSet.AndQueryFailCallback = value; }
	}
	#endregion

	void Awake()
	{
		if (currentActivity == null)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		}
	}

	void Start()
	{
		if (mIABHelperObj == null)
		{
		}
	}

	/// <summary>
	/// Internal callbacks receive an object array whose first element is the success flag; purchase
	/// and consume results add description and signature strings.
	/// </summary>
	public delegate void cbFunc(object[] retarr);
	/// <summary>
	/// Assigned in Initialize; jcbOnIabSetupFinishedListener forwards the parsed setup result to
	/// it.
	/// </summary>
	cbFunc iabSetupCB = null;
	cbFunc iabPurchaseCB = null;
	/// <summary>
	/// Overwritten on every Consume_InApp call, so only the callback from the latest consume
	/// receives jcbOnConsumeFinishedListener's result.
	/// </summary>
	cbFunc iabConsumeCB = null;

	/// <summary>
	/// On a true result, requests the inventory first so owned purchases get reported and consumed,
	/// then marks the class ready and notifies. A false result leaves the class uninitialized and
	/// raises nothing.
	/// </summary>
	void _setupResult(object[] args)
	{
		Debug.Log("=== setup result ===");
		bool bcall = (bool)(args[0]);
		if(bcall)
		{
			mIABHelperObj.Call("queryInventory");

			// Set before onEventSetupFinished runs, so a queryProduct call made from inside that
			// handler finds the helper ready.
			_Initiailized = true;

			if (onEventSetupFinished != null)
			{
				onEventSetupFinished();
			}
		}
	}

	/// <summary>
	/// Sends one product ID to the helper's queryProducts; results arrive later in
	/// jcbOnQueryProductFinished. Before setup it instead reports "&lt;PaymentKind.Google as
	/// int&gt;:5000075" through AndQueryFailCallback.
	/// </summary>
	public void queryProduct(string productID)
	{
		if (!_Initiailized)
		{
			Debug.Log("GoogleIAB need setup");
			if (AndQueryFailCallback != null)
			{   //no product id
				const string sCode = "5000075";
				string sError = string.Format("{0}:{1}", (int)PaymentKind.Google, sCode);

				AndQueryFailCallback(PaymentKind.Google, sError);
			}
			return;
		}

		if (_PrintDebug)
		{
			Debug.Log("query product:" + productID);
		}
		mIABHelperObj.Call("queryProducts", productID);
	}
	/// <summary>
	/// Queries each ID one at a time through the single-ID overload, then only logs the
	/// comma-joined list; for ["a","b"] the log reads "query product:a,b". An empty list sends
	/// nothing.
	/// </summary>
	public void queryProduct(List<string> lstProductID)
	{
		Debug.Log("GoogleIAB queryProduct test");
		Debug.LogWarning("GoogleIAB queryProduct test W");
		if (!_Initiailized)
		{
			Debug.Log("GoogleIAB need setup");
			if (AndQueryFailCallback != null)
			{   //no product id
				const string sCode = "5000075";
				string sError = string.Format("{0}:{1}", (int)PaymentKind.Google, sCode);

				AndQueryFailCallback(PaymentKind.Google, sError);
			}
			return;
		}

		foreach (string productID in lstProductID)
		{
			queryProduct(productID);
		}

		{
			string strInputString = string.Empty;
			bool bStart = true;
			foreach (string productID in lstProductID)
			{
				if (!bStart)
				{
					strInputString += ",";
				}
				bStart = false;
				strInputString += productID;
			}
			if (_PrintDebug)
			{
				Debug.Log("query product:" + strInputString);
			}
		}
	}

	/// <summary>
	/// Creates the Java helper once, passing the public key and this GameObject's name so the
	/// helper can address its replies to the jcb* methods here. A construction failure is only
	/// logged and leaves mIABHelperObj null, which makes PurchaseItem and Consume_InApp do nothing.
	/// </summary>
	public void Initialize()
	{
		iabSetupCB = new cbFunc(_setupResult);

		Debug.Log("GooglePlayIAB Initialize");

		String name = this.gameObject.name;
		String classNameFull = _bundleName + "." + _className;
		if (mIABHelperObj == null)
		{
			try
			{
				mIABHelperObj = new AndroidJavaObject(classNameFull, _publicKey, name);
			}
			catch (Exception ex)
			{
				Debug.Log(ex.ToString());
			}
		}
	}
	void Update()
	{
		if (mIABHelperObj != null && _Initiailized)
		{
			if(!_getInventoryCall)
			{
				_getInventoryCall = true;
			}
		}
	}
	/// <summary>
	/// Tells the Java helper to dispose, releases the JNI reference and clears the field so
	/// Initialize can create a fresh helper. It is a private method, not an IDisposable
	/// implementation.
	/// </summary>
	void Dispose()
	{
		if (mIABHelperObj != null)
		{
			mIABHelperObj.Call("dispose");
			mIABHelperObj.Dispose();
			mIABHelperObj = null;
		}
	}

	private void PurchaseResult(string result)
	{

	}

	/// <summary>
	/// Builds the payload for OnAndPurchaseSucceed from the store name, the decoded purchase JSON
	/// and its signature; when both strings are empty an extra "cancelpurchase" key is added.
	/// Nothing is built or logged if no success handler is set.
	/// </summary>
	private void PurchaseSuccessed_server(string purchase, string sign)
	{
		if (OnAndPurchaseSucceed != null)
		{
			if (_PrintDebug)
			{
				Debug.Log(string.Format("PurchaseSuccessed_server purchase : {0}; sign : {1}", purchase, sign));
			}
			Dictionary<string, string> PayInfoDictionary = new Dictionary<string, string>(){
					   {"store", "googleplay"}
					   ,{"purchase", purchase}
					   ,{"sign", sign}
			};
			if (string.IsNullOrEmpty(purchase) && string.IsNullOrEmpty(sign))
			{
				PayInfoDictionary.Add("cancelpurchase", string.Empty);
			}

			OnAndPurchaseSucceed(PaymentKind.Google, PayInfoDictionary);
		}
	}

	/// <summary>
	/// Reports a purchase failure with the fixed code 5000615; pid appears only in the log.
	/// </summary>
	private void PurchaseFailed(string pid)
	{
		if (_PrintDebug)
		{
			Debug.Log("PurchaseFailed OnAndPurchaseFail pid = : " + pid.ToString());
		}
		if (OnAndPurchaseFail != null)
		{
			OnAndPurchaseFail(PaymentKind.Google, "5000615");
		}
	}

	/// <summary>
	/// Starts the purchase flow with payload "0" and an empty item type; the result comes back
	/// asynchronously through jcbOnIabPurchaseFinished. Does nothing if the helper was never
	/// created.
	/// </summary>
	public void PurchaseItem(string pid)
	{
		Debug.Log(" dd 1. PurchaseItem googleplayIAB = " + pid);

		if (mIABHelperObj != null)
		{
			string tmpPayLoad = "0";
			string tmpType = string.Empty;
			mIABHelperObj.Call("purchase", pid, tmpPayLoad, tmpType);
			Debug.Log("dd 2. purchase mIABHelperObj!= null ");
		}
	}

	// Use this method to consume the purchase,
	// must be call if the purchase is consumeable (virtual product)
	public void Consume_InApp(string strPurchaseJsonInfo, string strSignature, cbFunc tmpIabConsumeCBFunc)
	{
		iabConsumeCB = tmpIabConsumeCBFunc;
		if (mIABHelperObj != null)
		{
			// Consumes as the "inapp" type with the decoded purchase JSON and signature; the
			// outcome arrives in jcbOnConsumeFinishedListener.
			mIABHelperObj.Call("consume", "inapp", strPurchaseJsonInfo, strSignature);
		}
		if (_PrintDebug)
		{
			Debug.Log("Consuming Purchase===");
		}
	}

	// Invoked after setup, tell us the setup result,
	// if true, you could try to check the items you had bought.
	void jcbOnIabSetupFinishedListener(string msg)
	{
		Console.WriteLine("jcbOnIabSetupFinishedListener +++ " + msg);
		// Expects a JSON object whose "ret" is the string "true" or "false"; a message without
		// "ret" is ignored without any log.
		var dictionary = (Dictionary<string, object>)Json.Deserialize(msg);
		if (dictionary.ContainsKey("ret"))
		{
			string result = (string)dictionary["ret"];
			if (result == "true")
			{
				if (iabSetupCB != null)
					iabSetupCB(new object[] { true });
			}
			else if (result == "false")
			{
				if (iabSetupCB != null)
					iabSetupCB(new object[] { false });
			}
			else
			{
				if (_PrintDebug)
				{
					Debug.Log("Unity-iabWrapper :cannot parse cache[ret], code=1");
				}
			}
		}
	}

	// You should receive this call as a responce to initiating the purchase flow.
	// A successful purchase is reported to the game and then consumed.
	void jcbOnIabPurchaseFinished(string msg)
	{
		Console.WriteLine("jcbOnIabPurchaseFinished +++ " + msg);
		CJsonValue inHash = new CJsonValue(msg);
		if (_PrintDebug)
		{
			Debug.Log("jcbOnIabPurchaseFinished Js:" + msg);
		}
		if (_PrintDebug)
		{
			Debug.Log("jcbOnIabPurchaseFinished ====1");
		}
		// "ret" is read as a bool here, while the setup and consume listeners compare it to
		// strings.
		bool bRetval = inHash.Get<bool>("ret", false);
		string sSign = string.Empty;
		string sEncodeData = string.Empty;
		try
		{
			// "purchaseJs" carries Base64 text; if decoding it or reading "sign" throws, the
			// purchase is treated as failed.
			sEncodeData = _Base64Encode.GetString(Convert.FromBase64String((string)inHash["purchaseJs"]));
			if (_PrintDebug)
			{
				Debug.Log("jcbOnIabPurchaseFinished ====2");
			}
			sSign = (string)inHash["sign"];
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.ToString());
			bRetval = false;
		}

		if (_PrintDebug)
		{
			Debug.Log("Purchase Result Js:" + sEncodeData);
			Debug.Log("Purchase Result sign:" + sSign);
		}
		if (_PrintDebug)
		{
			Debug.Log("Purchase retval :" + bRetval);
		}
		// Set for a success, or for a failure with responseCode 7; in both cases the purchase is
		// reported to the game and consumed below.
		bool needConsumeEvenFail = false;
		if (bRetval)
		{
			if (iabPurchaseCB != null)
				iabPurchaseCB(new object[] { true, (string)inHash["desc"], sSign });

			needConsumeEvenFail = true;
		}
		else if (!bRetval)
		{
			if (iabPurchaseCB != null)
				iabPurchaseCB(new object[] { false, string.Empty, string.Empty });
			string sPurchaseProductID = inHash.Get<string>("productID", string.Empty);
			if (_PrintDebug)
			{
				Debug.Log("Purchase Result productID:" + sPurchaseProductID);
			}
			if (sPurchaseProductID != string.Empty)
			{
				PurchaseFailed(sPurchaseProductID.ToString());
			}
			else
			{
				PurchaseFailed(string.Empty);
			}
			//fail the first time, we need recover item in consume 
			int iResponseCode = inHash.Get<int>("responseCode", 0);
			if (iResponseCode == 7)
			{
				needConsumeEvenFail = true;
			}
		}
		else
		{
			if (_PrintDebug)
			{
				Debug.Log("Unity-iabWrapper  :cannot parse cache[ret], code=2");
			}
		}

		if (_PrintDebug)
		{
			Debug.Log("Purchase bGameOperation:" + needConsumeEvenFail);
		}
		if (needConsumeEvenFail)
		{
			// Reporting and consuming both need a productID; without one nothing is sent. Consume
			// is requested with a null callback, which also clears iabConsumeCB.
			string sPurchaseProductID = inHash.Get<string>("productID", string.Empty);
			if (_PrintDebug)
			{
				Debug.Log("Purchase productID:" + sPurchaseProductID);
			}
			if (sPurchaseProductID != string.Empty)
			{
				PurchaseSuccessed_server(sEncodeData, sSign);
				Consume_InApp(sEncodeData, sSign, null);
			}
		}
	}

	// The last step of making an in app purchase is to consume what you bought.
	// This will allow the user to purchase a similar item of the same type in the future.
	void jcbOnConsumeFinishedListener(string msg)
	{
		if (_PrintDebug)
		{
			Debug.Log("jcbOnConsumeFinishedListener +++" + msg);
		}
		// On "true" the reply must carry "desc" and "sign" as strings, or the casts below throw.
		var dictionary = (Dictionary<string, object>)Json.Deserialize(msg);
		if (dictionary.ContainsKey("ret"))
		{
			string result = (string)dictionary["ret"];
			if (result == "true")
			{
				if (iabConsumeCB != null)
					iabConsumeCB(new object[] { true, (string)dictionary["desc"], (string)dictionary["sign"] });
			}
			else if (result == "false")
			{
				if (iabConsumeCB != null)
					iabConsumeCB(new object[] { false, string.Empty, string.Empty });
			}
			else
			{
				if (_PrintDebug)
				{
					Debug.Log("Unity-iabWrapper :cannot parse cache[ret], code=3");
				}
			}
		}
	}

	//Called after queryInventory, you will get a list of
	//items that you own.
	void jcbOnQueryInventoryFinished(string msg)
	{
		if (_PrintDebug)
		{
			Debug.Log("Unity-iabWrapper : get Inventory.. " + msg);
		}
		// Sku entries are only Base64-decoded and logged. Each purchase entry is decoded, reported
		// through PurchaseSuccessed_server when its JSON has a productId, and then consumed.
		JSONObject objdat = new JSONObject(msg, true);
		JSONObject objBody = objdat.GetField("inventory");
		JSONObject objState = objdat.GetField("ret");
		GUtJsSerializeRead reader = new GUtJsSerializeRead(objBody);
		//objBody
		// { sku[XXX], purchase[XXX] }

		int nPurchaseInModelIndex = 0;
		JSONObject objSku = reader.ReadObject("sku");
		foreach (JSONObject objSingleSkuItem in objSku.list)
		{
			JSONObject objForSkuJsData = objSingleSkuItem.GetField("JsData");
			if (objForSkuJsData && objForSkuJsData.IsString())
			{
				string strJsSkuData = _Base64Encode.GetString(Convert.FromBase64String(objForSkuJsData.str));
				nPurchaseInModelIndex++;
				if (_PrintDebug)
				{
					Debug.Log(nPurchaseInModelIndex.ToString() + " :: " + strJsSkuData);
				}
				JSONObject objForSkuRedata = new JSONObject(strJsSkuData, true);
			}
		}
		nPurchaseInModelIndex = 0;
		JSONObject objPurchase = reader.ReadObject("purchase");
		foreach (JSONObject singlePurchaseItem in objPurchase.list)
		{
			var jsonGetter = new GUtJsSerializeRead(singlePurchaseItem);
			string sEncodeData = jsonGetter.ReadString("JsData", string.Empty);
			string sSign = jsonGetter.ReadString("sign", string.Empty);
			string sPurchaseItemType = jsonGetter.ReadString("ItemType", string.Empty);
			if (sEncodeData != string.Empty)
			{
				sEncodeData = _Base64Encode.GetString(Convert.FromBase64String(sEncodeData));
				nPurchaseInModelIndex++;
				if (_PrintDebug)
				{
					Debug.Log(nPurchaseInModelIndex.ToString() + " :: " + sEncodeData);
				}
				JSONObject objForPurchaseRedata = new JSONObject(sEncodeData, true);
			}
			// Parses the decoded text, or the empty string when "JsData" was missing, to read
			// productId.
			JSONObject objForPurchaseRedata2 = new JSONObject(sEncodeData, true);
			GUtJsSerializeRead jsonGetter2 = new GUtJsSerializeRead(objForPurchaseRedata2);
			string sPurchaseProductID = jsonGetter2.ReadString("productId", string.Empty);
			if (sPurchaseProductID != string.Empty)
			{
				PurchaseSuccessed_server(sEncodeData, sSign);
			}
			// Runs for every purchase entry, whether or not a productId was found.
			Consume_InApp(sEncodeData, sSign, null);
		}
	}

	/// <summary>
	/// An empty sku list reports the 5000075 error through AndQueryFailCallback; otherwise each sku
	/// with string "JsData" is decoded, its price split, and sent to AndQueryCallback_Single as
	/// "productId:price:currency".
	/// </summary>
	void jcbOnQueryProductFinished(string msg)
	{
		if (_PrintDebug)
		{
			Debug.Log("Unity-iabWrapper : get Products.. " + msg);
		}
		JSONObject objdat = new JSONObject(msg, true);
		JSONObject objBody = objdat.GetField("inventory");
		JSONObject objState = objdat.GetField("ret");
		GUtJsSerializeRead reader = new GUtJsSerializeRead(objBody);
		//objBody
		// { sku[XXX], purchase[XXX] }

		JSONObject objSku = reader.ReadObject("sku");
		JSONObject objPurchase = reader.ReadObject("purchase");
		int nPurchaseInModelIndex = 0;
		if (objSku.list.Count == 0)
		{
			if (AndQueryFailCallback != null)
			{   //no product id
				const string sCode = "5000075";
				string sError = string.Format("{0}:{1}", (int)PaymentKind.Google, sCode);

				AndQueryFailCallback(PaymentKind.Google, sError);
			}
		}
		else
		{
			foreach (JSONObject objSingleSkuItem in objSku.list)
			{
				JSONObject objForSkuJsData = objSingleSkuItem.GetField("JsData");
				if (objForSkuJsData && objForSkuJsData.IsString())
				{
					string strJsSkuData = _Base64Encode.GetString(Convert.FromBase64String(objForSkuJsData.str));
					nPurchaseInModelIndex++;
					if (_PrintDebug)
					{
						Debug.Log(nPurchaseInModelIndex.ToString() + " :: " + strJsSkuData);
					}
					JSONObject objForSkuRedata = new JSONObject(strJsSkuData, true);
					GUtJsSerializeRead jsonGetter = new GUtJsSerializeRead(objForSkuRedata);
					string price = jsonGetter.ReadString("price", string.Empty);
					string sCurrency = string.Empty;
					string sPrice = string.Empty;
					// Digits, comma and dot count as the amount; any other non-whitespace
					// character goes to the currency. For price "NT$ 1,200.00", sPrice becomes
					// "1,200.00" and sCurrency "NT$".
					char[] szNumber = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', ',', '.' };
					foreach (char ch in price)
					{
						bool isNumber = false;
						foreach (char ch2 in szNumber)
						{
							if (ch2 == ch)
							{
								isNumber = true;
								break;
							}
						}
						if (isNumber)
						{
							sPrice += ch;
						}
						else
						{
							if (!char.IsWhiteSpace(ch))
							{
								sCurrency += ch;
							}
						}
					}
					string sSkuId = jsonGetter.ReadString("productId", string.Empty);
					// Carries the original price text, not sPrice; productId "gem_10" with price
					// "$0.99" yields "gem_10:$0.99:$".
					string strItemInfo = string.Format("{0}:{1}:{2}", sSkuId, price, sCurrency);
					if (_PrintDebug)
					{
						Debug.Log("jcbOnQueryProductFinished sItemInfo : " + strItemInfo);
					}
					if (AndQueryCallback_Single != null)
					{
						AndQueryCallback_Single(PaymentKind.Google, strItemInfo);
					}
				}
			}
		}
	}
}
