/*
 * Connects the game to an Android Java mediator for store purchases. Initialize obtains it from
 * the static StartWithUnity call, passing this GameObject's name so its replies reach jcbAAResult,
 * jcbLoginResult and jcbBillingStatus. PurchaseItem sends the product id through callAA. Only
 * jcbBillingStatus reports success, while any of the three handlers can report failure with the
 * fixed code "5000615". Product queries never reach the plugin; two seconds later FalseQuery
 * reports an empty result.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Game;

class TWMStoreIAP : CDaemon<TWMStoreIAP>
{
	/// <summary>
	/// 目标遗留对象名称 （绑定回调函数对象名称)
	/// </summary>
  private const string _targetObjectName = "AppStore";



	/// <summary>
	/// The m TWM IAP.
	/// </summary>
	private AndroidJavaObject _mTWMIAP = null;  
	
	/// <summary>
  /// 预设的商品key
  /// </summary>
  public static string PreProductKey = string.Empty;


  /// <summary>
  /// The public delegate properties read and write this one AndroidCallBack, which is what the jcb
  /// handlers invoke.
  /// </summary>
  private AndroidCallBack _CallBackSet = new AndroidCallBack();
  public AndroidCallBack.AndPurchaseSucceed OnAndPurchaseSucceed { get{ return _CallBackSet.OnAndPurchaseSucceed; }
    set{ _CallBackSet.OnAndPurchaseSucceed = value; } }

  public AndroidCallBack.AndPurchaseFail OnAndPurchaseFail { get{ return _CallBackSet.OnAndPurchaseFail; }
    set{ _CallBackSet.OnAndPurchaseFail = value; } }

  public AndroidCallBack.AndQueryHanlder AndQueryCallback { get{ return _CallBackSet.AndQueryCallback; }
    set{ _CallBackSet.AndQueryCallback = value; } }

  public AndroidCallBack.AndQueryHanlder_Single AndQueryCallback_Single { get{ return _CallBackSet.AndQueryCallback_Single; }
    set{ _CallBackSet.AndQueryCallback_Single = value; } }
	
	/// <summary>
	/// Static, so it switches logging for every instance at once.
	/// </summary>
	private static bool _PrintDebug = true;
	
	/// <summary>
	/// 初始化多网SDK
	/// </summary>
	public void Initialize()
	{ 
		string GameObjectReceiver = this.gameObject.name; //获得gameObject名称
		
			string ObjectClass = "com.QualeZa.twmmarket.TWMMediator";  

			if (_mTWMIAP == null)
			{


				try{
					AndroidJavaClass AA = new AndroidJavaClass(ObjectClass);  

					// If the class lookup or the call throws, the exception is logged and _mTWMIAP
					// stays null, so PurchaseItem does nothing; a later Initialize call tries
					// again.
					_mTWMIAP = AA.CallStatic<AndroidJavaObject>("StartWithUnity",GameObjectReceiver); 
					
					if(_PrintDebug)
						Debug.Log("TWMStoreIAP Initialize : " + _mTWMIAP);
				}catch(Exception ex)
				{
					Debug.Log ("TWMStoreIAP Initialize Exception : " + ex);

				}
			}
		

	}
	
  /// <summary>
  /// Queries the product.
  /// </summary>
  /// <param name="productID">Product I.</param>
  public void QueryProduct(string _prodcutID)
  {

    string operatorProductID = toOperatorProductID( _prodcutID );

    if(_PrintDebug)
      Debug.Log ("TWMStoreIAP QueryProduct : prodcutID = " + operatorProductID);

    // Invoke finds FalseQuery by name, so renaming that method silently stops the reply. The
    // converted id is only logged.
    Invoke ("FalseQuery", 2f);
  }


  public void QueryProduct(System.Collections.Generic.List<string> _lstProductID)
  {
    Invoke ("FalseQuery", 2f );
  }

  private void FalseQuery()
  {
    // AndQueryCallback receives an empty string, the same for every product queried.
    if (AndQueryCallback != null) {
      AndQueryCallback (PaymentKind.TWM, string.Empty);
    }
  }

  
  /// <summary>
  /// 多网平台购买 
  /// </summary>
  /// <param name="productID">Product I.</param>
  public void PurchaseItem(string productID)
  {
    // Returns without any callback when Initialize did not obtain the mediator.
    if(_mTWMIAP == null)
      return;

    if(_PrintDebug)
      Debug.Log("TWMStoreIAP PurchaseItem : productID = " + productID);

    _mTWMIAP.Call ("callAA", productID ); //必须和Java相对应
  }

  
  /// <summary>
  /// 转换为运营商请求的商品ID，一般是根据需求增加 固定字符
  /// </summary>
  /// <returns>The operator product I.</returns>
  /// <param name="_productID">游戏内商品ID</param>
  public string toOperatorProductID( string _productID )
  {
    // With PreProductKey "pre_", game id "gem" becomes "pre_gem"; with an empty key, the id is
    // unchanged.
    return PreProductKey + _productID;
  }

  /// <summary>
  /// 转换为游戏内商品ID，一般根据规则会有固定字符
  /// </summary>
  /// <returns>The game product I.</returns>
  /// <param name="_productID">Operator product I.</param>
  public string toGameProductID( string _operatorProductID )
  {
    // Drops as many leading characters as PreProductKey has, without checking that they match it.
    // "pre_gem" gives "gem", while an id no longer than the key, such as "pre_", is returned
    // whole.
    if( _operatorProductID.Length > PreProductKey.Length )
	    return _operatorProductID.Substring( PreProductKey.Length );
    else 
    return _operatorProductID;
  }

  /// <summary>
  /// TWMStore  购买 回调
  /// </summary>
  /// <param name="js">Js.</param>
  private void jcbAAResult( string js ) 
	{
    if(_PrintDebug)
      Debug.Log("TWMStoreIAP jcbAAResult input: " + js);

    JSONObject cData = new JSONObject(js, true);
    GLib.GUtJsSerializeRead cReader = new GLib.GUtJsSerializeRead(cData);
    // A missing code reads as "-1" and so counts as failure; code "0" calls nothing here.
    string sRcode = cReader.ReadString("code", "-1");

    if(_PrintDebug)
      Debug.Log ("TWMStoreIAP jcbAAResult sRcode : " + sRcode);
    
    if( sRcode != "0" )
    {
      if(OnAndPurchaseFail != null){
        OnAndPurchaseFail ( PaymentKind.TWM, "5000615" );
      }
    }
	}
  
  /// <summary>
  /// TWMStore 多网登录回调
  /// </summary>
  /// <param name="js">Js.</param>
  private void jcbLoginResult( string js )
  {
    if(_PrintDebug)
      Debug.Log("TWMStoreIAP jcbLoginResult input : " + js);

    JSONObject cData = new JSONObject(js, true);
    GLib.GUtJsSerializeRead cReader = new GLib.GUtJsSerializeRead(cData);
    // Only a non-"0" login code is reported, and it goes through the purchase-failure handler.
    string sErrCode = cReader.ReadString("code", "-1");

    if( sErrCode != "0" )
    {

      if(OnAndPurchaseFail != null){
        OnAndPurchaseFail ( PaymentKind.TWM, "5000615" );
      }
      return;
    }

  }


  private void jcbBillingStatus( string js )
  {
    if(_PrintDebug)
      Debug.Log("TWMStoreIAP jcbBillingStatus input : " + js);

    JSONObject cData = new JSONObject(js, true);
    GLib.GUtJsSerializeRead cReader = new GLib.GUtJsSerializeRead(cData);
    string sErrCode = cReader.ReadString("code", "-1");
    string sTransitionID = cReader.ReadString("transid", "-1"); // 交易id
    string sProductID = cReader.ReadString("productID", string.Empty);

    // Success needs code "0" and a non-empty productID; code "0" with no productID calls neither
    // handler. The productID is mapped back through AndroidStoreManger, and trans_id is "-1" when
    // absent.
    if( sErrCode == "0")
    {
      if( sProductID != string.Empty )
        if(OnAndPurchaseSucceed != null){

          Dictionary<string,string> dicInfo = new Dictionary<string, string>{
            {"store",   		"twm"},
            {"trans_id",   	sTransitionID},
            {"productID",   AndroidStoreManger.Instance.GetGameProductID(sProductID)},
          };
          OnAndPurchaseSucceed(PaymentKind.TWM , dicInfo);
        }
    }else{
      if(OnAndPurchaseFail != null){
        OnAndPurchaseFail( PaymentKind.TWM, "5000615" );
      }
    }

  }

  // 10. 二次回收异常检查回调
  private void jcbCheckStatus( string js )
  {

  }
}
