/*
 * Wraps a Java mediator object for an Android operator market. Initialize creates it with this
 * GameObject's name and runs an update check, and PurchaseItem sends a purchase only when that
 * check returns 0. The Java side replies by calling msgReceiver with JSON whose "tag" selects the
 * handler: purchase replies become OnAndPurchaseSucceed or OnAndPurchaseFail calls, and
 * product-list replies become AndQueryCallback_Single or AndQueryFailCallback calls. Game product
 * IDs get PreProductKey and a dot added on the way out, and those characters are stripped on the
 * way back. QueryProduct does not contact the mediator; it reports an empty result two seconds
 * later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;    //for generic dictionary
using Game;
using GLib;

public class HamiMarket : CDaemon<HamiMarket>
{
	/// <summary>
	/// Prefix placed, with a dot, in front of every game product ID; must be set before purchases
	/// or lookups so IDs round-trip.
	/// </summary>
	public static string PreProductKey = string.Empty;
	private static bool _PrintDebug = true;

	private const string _targetObjectName = "AppStore";

	private AndroidJavaObject _mHami;
	/// <summary>
	/// -1 until the first check; once a check returns 0 the mediator is not asked again.
	/// </summary>
	private int _iHamiAppResult = -1;

	/// <summary>
	/// Fixed to false, so purchase payloads always carry sandbox "0".
	/// </summary>
	bool SandBoxMode { get { return false; } }

	#region Callback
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

	/// <summary>
	/// Creates the mediator only once and immediately asks it for the update status; a failure is
	/// only logged and leaves _mHami null.
	/// </summary>
	public void Initialize()
	{
		string className = "com.QualeZa.tools.hamiMarketMediator";

		String name = this.gameObject.name;
		if (_mHami == null)
		{
			try
			{
				_mHami = new AndroidJavaObject( className, name );
				
				checkUpdate();
			}
			catch (Exception ex)
			{
				Debug.Log(ex.ToString());
			}
		}
	}

	public string toOperatorProductID(string _productID)
	{
		return String.Format("{0}.{1}", PreProductKey, _productID);
	}
	/// <summary>
	/// Strips PreProductKey plus the dot: with PreProductKey "pk", "pk.gem" becomes "gem". IDs no
	/// longer than the prefix come back unchanged; the prefix text itself is not compared.
	/// </summary>
	public string toGameProductID(string _operatorProductID)
	{
		if (_operatorProductID.Length > PreProductKey.Length)
		{
			return _operatorProductID.Substring(PreProductKey.Length + 1);
		}
		return _operatorProductID;
	}

	public int HamiAppCheckResult
	{
		get { return _iHamiAppResult; }
		private set { _iHamiAppResult = value; }
	}

	/// <summary>
	/// Caches a 0 result; while the cached value is not 0 each call asks the mediator again, so
	/// PurchaseItem can query up to three times across its branches.
	/// </summary>
	public int checkUpdate()
	{
		if (HamiAppCheckResult != 0)
		{
			HamiAppCheckResult = _mHami.Call<int>("checkUpdate");
		}
		return HamiAppCheckResult;
	}

	public void openHamiUpdate(bool bUpdatePage)
	{
		_mHami.Call("showHamiInMarket", bUpdatePage);
	}
	
	/// <summary>
	/// Result 0 sends the prefixed ID to the mediator; 1 and 2 feed a local purchase failure with
	/// code "2" or "3" through msgReceiver, which maps to 5000680, then open the market page with
	/// bUpdatePage true only for 2. Other results do nothing.
	/// </summary>
	public void PurchaseItem(string _productID)
	{
		if (checkUpdate() == 0)
		{
			String sOperatorProductID = toOperatorProductID(_productID);
			if (_PrintDebug)
			{
				Debug.Log("HamiMarket PurchaseItem : prodcutID = " + sOperatorProductID);
			}
			_mHami.Call("purchaseItem", sOperatorProductID);
		}
		else if (checkUpdate() == 1)
		{
			insideErrorHandle("purchase", "2");
			openHamiUpdate(false);
		}

		else if (checkUpdate() == 2)
		{
			insideErrorHandle("purchase", "3");
			openHamiUpdate(true);
		}
	}
    
    /// <summary>
    /// Only logs the prefixed ID; FalseQuery answers two seconds later through Unity's Invoke.
    /// </summary>
    public void QueryProduct(string _prodcutID)
    {
		String sOperatorProductID = toOperatorProductID(_prodcutID);
		if (_PrintDebug)
		{
			Debug.Log("HamiMarket QueryProduct : prodcutID = " + sOperatorProductID);
		}
		Invoke("FalseQuery", 2f);
    }

    public void QueryProduct(System.Collections.Generic.List<string> _lstProductID)
    {
            Invoke("FalseQuery", 2f);
    }

    /// <summary>
    /// Reports an empty product string through AndQueryCallback, the bulk handler, not
    /// AndQueryCallback_Single.
    /// </summary>
    void FalseQuery()
    {
        if (AndQueryCallback != null)
        {
            AndQueryCallback(PaymentKind.Hami, string.Empty);
        }
    }

	public void showUpdateMarket()
	{
		_mHami.Call("showHamiInMarket");
	}

	public void restoreRequest()
	{
		_mHami.Call("restoreRequest");
	}

	/// <summary>
	/// Builds a failure message in the mediator's own JSON shape and routes it through msgReceiver,
	/// so locally detected errors reach the same handlers as real replies.
	/// </summary>
	void insideErrorHandle(string sTag, string sError)
	{
		JSONObject objData = new JSONObject();
		objData.AddField("ret", "false");
		objData.AddField("code", sError);
        objData.AddField("tag", sTag);
		msgReceiver(objData.ToString());
	}
    
    /*
     {
        "ret" : [true or false],
        "code":[1,2,3,4,5,-1,-2,-3,-4] or [xxxx]
        "tag":[transtat, productlist, restore, purchase]
     }
     */    
	public void msgReceiver(string sJs)
	{
		if (_PrintDebug)
		{
            Debug.Log("HamiMarket msgReceiver : sJs = " + sJs);
		}
		JSONObject objdat = new JSONObject(sJs, true);
		GUtJsSerializeRead reader = new GUtJsSerializeRead(objdat);
		string sTag = reader.ReadString("tag", string.Empty);
		// "transtat", "restore" and unknown tags are accepted without action.
		switch (sTag)
		{
		case "transtat":
			break;
		case "productlist":
            _QueryProductFinished(reader);
			break;
		case "restore":
			break;
		case "purchase":
            _ParsePurchase(reader);
			break;
		}
	}
    
    /// <summary>
    /// Any "ret" other than the string "true", including a missing one, is a failure: codes "2" and
    /// "3" map to 5000680, everything else to 5000615. On success the game ID, transaction id and
    /// receipt go to OnAndPurchaseSucceed; the date is read but not forwarded.
    /// </summary>
    void _ParsePurchase(GUtJsSerializeRead reader)
    {
		string sGameProductID = toGameProductID(reader.ReadString("productID", string.Empty));
        string sTranID = reader.ReadString("tid", string.Empty);
		string sReceipt = reader.ReadString("receipt", string.Empty);
		string sDate = reader.ReadString("date", string.Empty);
		
		string sRet = reader.ReadString("ret", "false");
		if (sRet != "true")
		{
			const string sSystemError = "5000615";
			const string sPipelineError = "5000680";
			string sResult = sSystemError;
            string sCode = reader.ReadString("code", "0");
			if ("2" == sCode || "3" == sCode)
			{
				sResult = sPipelineError;
			}
			if (_PrintDebug)
			{
				Debug.Log("HamiMarket _ParsePurchase : Code = " + sCode);
			}
			if (OnAndPurchaseFail != null)
			{   //we got some error, like operator version is old
				OnAndPurchaseFail(PaymentKind.Hami, sResult.ToString());
			}
		}
		else
		{
			if (sGameProductID != null && OnAndPurchaseSucceed != null)
			{
				Dictionary<string, string> PayInfoDictionary = new Dictionary<string, string>(){
					 {"store", "cht"}
					 ,{"trans_id", sTranID}
					 ,{"productID", sGameProductID}
					 ,{"authReceipt", sReceipt}
					 ,{"sandbox", SandBoxMode ? "1" : "0"}
				};
				if (_PrintDebug)
				{
					Debug.Log(string.Format("HamiMarket _ParsePurchase : (productID = {0}) : (sandbox = {1}) ", sGameProductID, PayInfoDictionary["sandbox"]));
				}
				OnAndPurchaseSucceed(PaymentKind.Hami, PayInfoDictionary);
			}
		}
    }
    
    //@param : [in] sTag query prodcut List
    void _QueryProductFinished(GUtJsSerializeRead reader)
    {
        string sRet = reader.ReadString("ret", "false");
        if (sRet != "true")
        {
            if (AndQueryFailCallback != null)
            {   //no product id
				const string sSystemError = "5000075";
				const string sPipelineError = "5000680";
				string sResult = sSystemError;
				int sCode = reader.ReadInteger("code", 0);
				if (sCode == 2 || sCode == 3)
				{
					sResult = sPipelineError;
				}
				// Formatted as "<code>:<result>", so code 2 gives "2:5000680" and a missing code
				// gives "0:5000075"; built only when a failure handler is set.
				string sError = string.Format("{0}:{1}", sCode, sResult);

                AndQueryFailCallback(PaymentKind.Hami, sError);
            }
            return;
        }

        /*
         Ret of QueryProduct, all items in market
         {
			"tag":"productlist",
			"ret":[true or false],                   
			"code":[xxxx]
			"data":
			[                    
				{
					"id" : "[product id]",      
					"title" : "[title]",      
					"price": 9.99,  
				}
			]
         }
         */
		JSONObject objData_Obj = reader.ReadObject("data");
		foreach (JSONObject singleItem in objData_Obj.list)
		{
			var jsonGetter = new GUtJsSerializeRead(singleItem);
			string sGameProductID = toGameProductID(jsonGetter.ReadString("id", string.Empty));
			string item = jsonGetter.ReadString("title", string.Empty);
			float price = jsonGetter.ReadFloat("price", 0);
			// The price field is "NT." plus the float price and the currency part is left empty,
			// so price 9.99 for id "pk.gem" gives "gem:NT.9.99:".
			string currency = String.Format("NT.{0}", price);
			string price_type = String.Empty;
			string sItemInfo = string.Format("{0}:{1}:{2}", sGameProductID, currency, price_type);
			if (_PrintDebug)
			{
                Debug.Log("HamiMarket _QueryProductFinished : sItemInfo = " + sItemInfo);
			}
			if (AndQueryCallback_Single != null)
			{
				AndQueryCallback_Single(PaymentKind.Hami, sItemInfo);
			}
		}
    }
}
