/*
 * Bridges the game to an Android Java billing plugin. Initialize creates the plugin, sets its
 * catalog mode, fills the command-name table and registers jcbRequestCallback under this
 * GameObject's name. PurchaseItem and QueryProduct send requests, and the plugin replies with
 * pipe-separated messages. jcbRequestCallback routes each reply by its leading code: 100/101/102
 * for product queries and 200/201/202 for purchases. The last code of each group carries JSON,
 * which TStoreResponseParser parses and hands to _QueryComplete or _ConfirmReceipt. Results leave
 * through the delegates in _CallBackSet, and Initialize must run first because cmds is filled only
 * there.
 */
namespace Game
{
	using UnityEngine;
	using System.Collections.Generic;
	using System;

	public class TStoreMediator : CDaemon<TStoreMediator>
	{
		/// <summary>
		/// Mediator Command
		/// </summary>
		private enum ECommand
		{
			/// <summary>
			/// 아이템 인증
			/// </summary>
			AUTH_ITEM				= 0,
			/// <summary>
			/// 아이템 일괄 인증
			/// </summary>
			WHOLE_AUTH_ITEM			= 1,
			///<summary>정액제 상품 정기결제 예약</summary>
			MONTHLY_WITHDRAW		= 2,
			///<summary>아이템 사용</summary>
			ITEM_USE				= 3,
			///<summary>상품정보 요청</summary>
			REQUEST_PRODUCT_INFO	= 4,
			///<summary>구매이력 요청</summary>
			REQUEST_PURCHASE_HISTORY	= 5,
			///<summary>아이템 구매 가능 여부 확인</summary>
			CHECK_PURCHASEABILITY	= 6,
			///<summary>아이템 속성 변경(정액제 상품인 경우 자동 정기결제 취소)</summary>
			CHANGE_PRODUCT_PROPERTIES	= 7,
			///<summary>정기결제 취소</summary>
			CANCEL_SUBSCRIPTION		= 8,
			///<summary>TID로 포인트 차감</summary>
			SUBTRACT_POINTS			= 9,
			///<summary>구매</summary>
			PURCHASE					= 10,
		}
		
		/// <summary>
		/// Sent as the first argument of every PaymentRequest and CommandRequest call, and returned
		/// as "appid" in the purchase info dictionary.
		/// </summary>
		private string AID = "YOUR_TSTORE_AID";
		
		/// <summary>
		/// Maps each command to the method name the plugin uses. It is built once in Initialize and
		/// used both to send requests and to match response.method, so a reply handled before
		/// Initialize would index a null table.
		/// </summary>
		private Dictionary<ECommand, string> cmds = null;
		
		private Game.PaymentKind ThisPayment = Game.PaymentKind.Tstore;
		
		/// <summary>
		/// Set to true in Initialize. It turns on the plugin's debug mode and the message logging
		/// in jcbRequestCallback, _ConfirmReceipt and the request methods.
		/// </summary>
		private bool bEnableDebug;
		
		AndroidJavaObject m_Plugin;
		/// <summary>
		/// Must run before purchases or queries. Calling it again creates a new plugin object but
		/// keeps the existing cmds table because of the null check.
		/// </summary>
		public void Initialize()
		{
			Debug.Log ("TStoreMediator -> Initliaze");
			{
				m_Plugin = new AndroidJavaObject("com.QualeZa.Mediator.TStoreMediator");
				if (m_Plugin == null)
				{
					Debug.Log ("m_Plugin is null");
					return;
				}
				
				Debug.Log("Initialize");
				
				// 카타로그 종류 지정 : 릴리즈 - release, dev - develop, test - test
				m_Plugin.Call("Initialize", mode);
				
				// 요청 명령어 초기화
				if (cmds == null) {
					// Keys must stay unique, since Dictionary.Add throws on a duplicate.
					cmds= new Dictionary<ECommand, string>();
					cmds.Add(ECommand.AUTH_ITEM, "auth_item");
					cmds.Add(ECommand.ITEM_USE, "item_use");
					cmds.Add(ECommand.WHOLE_AUTH_ITEM, "whole_auth_item");
					cmds.Add(ECommand.MONTHLY_WITHDRAW, "monthly_withdraw");
					cmds.Add(ECommand.REQUEST_PRODUCT_INFO, "request_product_info");
					cmds.Add(ECommand.REQUEST_PURCHASE_HISTORY, "request_purchase_history");
					cmds.Add(ECommand.CHECK_PURCHASEABILITY, "check_purchaseability");
					cmds.Add(ECommand.CHANGE_PRODUCT_PROPERTIES, "change_product_properties");
					cmds.Add(ECommand.CANCEL_SUBSCRIPTION, "cancel_subscription");
					cmds.Add(ECommand.SUBTRACT_POINTS, "subtract_points");
					cmds.Add(ECommand.PURCHASE, "purchase");
					
				}
				
				// The plugin receives the GameObject name and the method name as strings, so the
				// reply path depends on both staying as registered.
				Debug.Log("SetRequestCallback");
				// Callback 설정
				m_Plugin.Call("SetRequestCallback", this.name, "jcbRequestCallback");
				
				bEnableDebug = true;
				if (bEnableDebug == true)
					m_Plugin.Call("EnableDebug");
			}
		}
		
		/// <summary>
		/// Each public delegate property reads and writes a field of this one AndroidCallBack
		/// instance, so handlers set on the mediator are the ones the replies invoke.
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
		
		public AndroidCallBack.AndQueryFail AndQueryFailCallback { get{ return _CallBackSet.AndQueryFailCallback; }
			set{ _CallBackSet.AndQueryFailCallback = value; } }
		
		/// <summary>
		/// Receives plugin replies shaped as "code|payload". For example, "102|{...}" gives
		/// strData[0] = "102" and strData[1] the JSON text. Codes not listed below are ignored.
		/// </summary>
		private void jcbRequestCallback(string msg)
		{
			if (bEnableDebug == true)
				Debug.Log("msg = " + msg);
			
			string[] strData = msg.Split(new char[] {'|'});
			
			// 플러그인 콜백 수신 이벤트 정의
			string jcbEvent = strData[0];
			
			// Failures in the query group go to AndQueryFailCallback with errMsg "0:5000075",
			// built from the fixed DebugOption value.
			if (string.Compare(jcbEvent, "100") == 0)
			{
				if (bEnableDebug == true)
					Debug.Log("jcbCommandCallback: (100) " + strData[1]);
				
				if (AndQueryFailCallback != null) {
					int DebugOption = 5000075; //웹페이지에 공통적으로 나타나는 문구임. 변경하지 말것.
					string errMsg = string.Format("{0}:{1}", 0, DebugOption);
					AndQueryFailCallback(ThisPayment, errMsg);
				}
			}
			else if (string.Compare(jcbEvent, "200") == 0)
			{
				if (bEnableDebug == true)
					Debug.Log("jcbCommandCallback: (100) " + strData[1]);
				
				// Purchase failures report the fixed string "5000615", not the plugin's own error
				// text.
				if (OnAndPurchaseFail != null) {
					OnAndPurchaseFail(ThisPayment, "5000615");
				}
			}
			else if (string.Compare(jcbEvent, "101") == 0) // 실패
			{
				if (AndQueryFailCallback != null) {
					int DebugOption = 5000075; //웹페이지에 공통적으로 나타나는 문구임. 변경하지 말것.
					string errMsg = string.Format("{0}:{1}", 0, DebugOption);
					AndQueryFailCallback(ThisPayment, errMsg);
				}
				
				if (bEnableDebug == true)
				{
					// A well-formed failure has four fields, "101|reqid|errcode|errmsg"; any other
					// length is only logged as a parse error.
					if (strData.Length == 4)
						Debug.Log("jcbCommandCallback: (120) reqid " + strData[1] + " errcode " + strData[2] + " errmsg " + strData[3]);
					else
						Debug.Log("jcbCommandCallback: (120) parse data error");
				}
				
			}
			else if (string.Compare(jcbEvent, "201") == 0) // 실패
			{
				if (bEnableDebug == true)
				{
					if (strData.Length == 4)
						Debug.Log("jcbCommandCallback: (120) reqid " + strData[1] + " errcode " + strData[2] + " errmsg " + strData[3]);
					else
						Debug.Log("jcbCommandCallback: (120) parse data error");
				}
				
				if (OnAndPurchaseFail != null) {
					OnAndPurchaseFail(ThisPayment, "5000615");
				}
			}
			else if (string.Compare(jcbEvent, "102") == 0) // 성공
			{
				// The parsed reply is passed on only when its method matches the product-info
				// name; a 102 for any other method is dropped.
				TStoreResponse response = TStoreResponseParser.ConvertFromJson(strData[1]);
				if (response.method == cmds[ECommand.REQUEST_PRODUCT_INFO])
				{
					_QueryComplete(response);
				}
			}
			else if (string.Compare(jcbEvent, "202") == 0) // 성공
			{
				TStoreResponse response = TStoreResponseParser.ConvertFromJson(strData[1]);
				if (response.method == cmds[ECommand.PURCHASE])
				{
					_ConfirmReceipt(response);
				}
			}
			
		}
		
		/// <summary>
		/// Treats result code "0000" as success; any other code sends the store's message text to
		/// OnAndPurchaseFail. On success, the info dictionary is built only if OnAndPurchaseSucceed
		/// is set.
		/// </summary>
		private void _ConfirmReceipt(TStoreResponse response)
		{
			Debug.Log("ConfirmReceipt");
			if (string.Compare(response.result.code, "0000") != 0)
			{
				Debug.Log("error message = " + response.result.message);
				if(OnAndPurchaseFail != null){
					OnAndPurchaseFail(ThisPayment, response.result.message);
				}
			}
			else
			{
				if(OnAndPurchaseSucceed != null){
					if (bEnableDebug == true)
						Debug.Log(string.Format("_ConfirmReceipt purchase : {0}; sign : {1}",
					                        response.result.txid, response.result.receipt));
					
					// The pid is the first product's id, so a success reply must carry at least
					// one product; the parser fills that list only for code "0000".
					Dictionary<string,string> dicInfo = new Dictionary<string, string>{
						{"store",   		"tstore"},
						{"mode",   		mode},
						{"txid",   		response.result.txid},
						{"appid",   		AID},
						{"pid",   		response.result.product.ToArray()[0].id},
						{"sign",   		response.result.receipt},
					};
					OnAndPurchaseSucceed(ThisPayment, dicInfo);
				}
			}
		}
		
		/// <summary>
		/// On failure, AndQueryFailCallback gets "0:" plus the store message. On success,
		/// AndQueryCallback_Single is called once per product, and AndQueryCallback is not called
		/// here.
		/// </summary>
		private void _QueryComplete(TStoreResponse response)
		{
			// errorCode가 0000이 아니면 실패, 7900 단말이 인터넷에 연결되어 있지 않음.
			if (string.Compare(response.result.code, "0000") != 0)
			{
				Debug.Log("error message = " + response.result.message);
				
				if (AndQueryFailCallback != null) {
					string errMsg = string.Format("{0}:{1}", 0, response.result.message);
					AndQueryFailCallback(ThisPayment, errMsg);
				}
			}
			else
			{
				Debug.Log("product count = " + response.result.product.Count);
				
				string strMsg = string.Empty;
				foreach (TStoreResponse.Product p in response.result.product)
				{
					// For product id "gem10" priced 1100, strMsg is "gem10:₩ 1100:", where the
					// last field is an empty string.
					strMsg = string.Format("{0}:{1} {2}:{3}", p.id, "₩", p.price, string.Empty);
					
					if (AndQueryCallback_Single != null) {
						AndQueryCallback_Single(ThisPayment, strMsg);
					}
				}
			}
		}
		
		/// <summary>
		/// Purchases the item.
		/// </summary>
		/// <param name="productID">Product I.</param>
		public void PurchaseItem(string productID)
		{
			if (bEnableDebug == true)
				Debug.Log("PurchaseItem pid = " + productID);
			
			// Without a plugin from Initialize, the request is dropped after a log line and no
			// callback fires.
			if (m_Plugin == null)
			{
				Debug.Log ("m_Plugin is null");
				return;
			}
			
			// Tstore에서 부여한 협력업체ID, 가격 설정한 pid
			m_Plugin.Call("PaymentRequest", AID, productID, string.Empty);
		}
		
		/// <summary>
		/// Queries the product.
		/// </summary>
		/// <param name="productID">Product I.</param>
		public void QueryProduct(string productID)
		{
			if (bEnableDebug == true)
				Debug.Log("QueryProduct pid = " + productID);
			
			if (m_Plugin == null)
			{
				Debug.Log ("m_Plugin is null");
				return;
			}
			
			// 상품 정보 요청, 특정 상품 가격 정보. 형식은 예시 참조
			m_Plugin.Call("CommandRequest", AID, productID, cmds[ECommand.REQUEST_PRODUCT_INFO], 0);
		}
		
		public void QueryProduct(List<string> lstProductID)
		{
			QueryProduct (string.Empty);
		}

		

		/// <summary>
		/// Fixed to "release". It is sent to the plugin in Initialize and reported as "mode" with
		/// each successful purchase.
		/// </summary>
		private string mode { get { return "release"; } }

		///////////////////////////////////////////////////////////////////////////////////////////////
		// debug
		///////////////////////////////////////////////////////////////////////////////////////////////
		public void TestPlugin()
		{
			if (m_Plugin == null)
			{
				Debug.Log ("m_Plugin is null");
				return;
			}
			
			m_Plugin.Call("TestPlugin");
		}
		
		/// <summary>
		/// Loads the Resources text asset "query_product_info", splits it on '|' like a callback
		/// message and parses the second part.
		/// </summary>
		public void TestJson()
		{
			// Load Result Value
			TextAsset txtAsset = Resources.Load("query_product_info") as TextAsset;
			string[] strData = txtAsset.text.Split(new char[] {'|'});
			
			// convert json to console
			TStoreResponse resp = TStoreResponseParser.ConvertFromJson(strData[1]);
		}
	}
}
