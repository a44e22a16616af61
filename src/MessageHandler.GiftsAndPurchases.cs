/*
 * Sends requests to the game server for online gifts, activity rewards, store product lists,
 * in-app purchase verification and shop purchases, and writes each reply into player state. Two
 * transports are used: typed WebMsg objects go through _SendMsg and are decoded by
 * _ProcessReceiveMsg, while path-based calls use Send and parse the JSON reply with CJsonValue.
 * Success paths update GameApp.Instance.SelfData, ActivityData or PlayerData.Instance before the
 * caller's callback or Listener runs, except in the two verification handlers that notify the
 * listener before applying gift-package rewards. Failed typed replies go either to the caller,
 * when HandleErrorByCallback is set, or to HandleErrors. Several success paths also call
 * sendResponse, which reports back to the server only while the player's flags contain
 * "ResponseCheckOn".
 */
using UnityEngine;
using System.Collections;
using Game;
using System;
using System.Collections.Generic;
using GLib;
using MiniJSON;
using System.Linq;
using WebService;


/// <summary>
/// 消息处理。
/// </summary>
public partial class MessageHandler 
{
    #region mint
	/// <summary>
	/// Claims the current online gift and copies the reply's gift list, period, timestamp, normal,
	/// VIP and treasure indices and cycle into ActivityData and SelfData, then adds the ordinary
	/// and VIP-double gain lists to PlayerData before calling back.
	/// </summary>
	public void GetOnlineGift(Action<WebMsg> callback) 
	{
		GetOnlineGiftMsg msg = new GetOnlineGiftMsg();
		this._SendMsg(msg, (WebService.CWebServiceResult rslt) => {
			GetOnlineGiftMsg msgRslt = this._ProcessReceiveMsg(rslt) as GetOnlineGiftMsg;
			if (msgRslt.ErrorCode== ErrorCode.None)
			{
				GameApp.Instance.MsgHandler.sendResponse(true);
				
				GameApp.Instance.ActivityData.OnlineGifts = msgRslt.m_GiftList;
				GameApp.Instance.ActivityData.OnlieGiftPeriod = msgRslt.m_Period;
				Debug.Log("OnlieGiftPeriod = " + msgRslt.m_Period);
				GameApp.Instance.SelfData.OnlineGiftNewGot =  msgRslt.m_NewGot;
				GameApp.Instance.SelfData.OnlineGiftTimeStamp = msgRslt.m_Timestamp;
				GameApp.Instance.SelfData.OnlineGiftIndex = msgRslt.m_Index;
				GameApp.Instance.SelfData.OnlineGiftIndex_Vip = msgRslt.m_Index_Vip;
				GameApp.Instance.SelfData.OnlineGift_Cycle = msgRslt.m_cycle;
				// Cleared here rather than copied from the reply, unlike GetOnlineGiftInfo, which
				// reads m_CanGet, so the claim button state turns off as soon as the claim
				// succeeds.
				GameApp.Instance.SelfData.OnlineGiftCanGet = false;
				GameApp.Instance.SelfData.OnlineGiftCanGet_Vip = msgRslt.m_ShowVipExtra;
				GameApp.Instance.SelfData.OnlineGiftTreasure = msgRslt.m_Index_Treasure;
				
				if (msgRslt.gainList != null) {
					PlayerData.Instance.AddGiftList (msgRslt.gainList);
				}
				// The VIP-double list is added as a separate batch, so a VIP claim puts both
				// lists' items into PlayerData.
				if (msgRslt.gainList_vipDouble != null) {
					PlayerData.Instance.AddGiftList (msgRslt.gainList_vipDouble);
				}
				
				callback(msgRslt);
			}
			else
			{
                // With HandleErrorByCallback set, the caller gets the failed message and must
                // check ErrorCode itself; otherwise HandleErrors handles it and the callback is
                // never invoked.
                if (HandleErrorByCallback)
                    callback(msgRslt);
                else
				    HandleErrors(msgRslt);
			}
		}
   );
	}
	
	/// <summary>
	/// Reads the online-gift status without claiming it. It also stores OnlineGiftMaxDays, takes
	/// OnlineGiftCanGet from the reply, sends no response check and adds only the ordinary gain
	/// list.
	/// </summary>
	public void GetOnlineGiftInfo(Action<WebMsg> callback) 
	{
		GetOnlineGiftInfoMsg msg = new GetOnlineGiftInfoMsg();
		this._SendMsg(msg, (WebService.CWebServiceResult rslt) => {
				GetOnlineGiftInfoMsg msgRslt = this._ProcessReceiveMsg(rslt) as GetOnlineGiftInfoMsg;
				if (msgRslt.ErrorCode== ErrorCode.None)
				{
					GameApp.Instance.ActivityData.OnlineGifts = msgRslt.m_GiftList;
					GameApp.Instance.ActivityData.OnlieGiftPeriod = msgRslt.m_Period;
					GameApp.Instance.ActivityData.OnlineGiftMaxDays = msgRslt.m_maxDay;
					Debug.Log("OnlieGiftPeriod = " + msgRslt.m_Period);
					GameApp.Instance.SelfData.OnlineGiftCanGet =  msgRslt.m_CanGet;
					GameApp.Instance.SelfData.OnlineGiftTimeStamp = msgRslt.m_Timestamp;
					GameApp.Instance.SelfData.OnlineGiftIndex = msgRslt.m_Index;
					GameApp.Instance.SelfData.OnlineGiftIndex_Vip = msgRslt.m_Index_Vip;
					GameApp.Instance.SelfData.OnlineGift_Cycle = msgRslt.m_cycle;
					GameApp.Instance.SelfData.OnlineGiftCanGet_Vip = msgRslt.m_ShowVipExtra;
					GameApp.Instance.SelfData.OnlineGiftTreasure = msgRslt.m_Index_Treasure;

					//if sb is logined by package account has got gifts ,we need to refresh PD gainList.
					if (msgRslt.gainList != null) {
						PlayerData.Instance.AddGiftList (msgRslt.gainList);
					}

					callback(msgRslt);
				}
				else
				{
					if (HandleErrorByCallback)
						callback(msgRslt);
					else
						HandleErrors(msgRslt);
				}
			}
		);
	}
	
	/// <summary>
	/// Even with ErrorCode None, state changes only when m_Msg is 0. Any other m_Msg still reaches
	/// the callback unchanged, so the caller has to inspect m_Msg to know whether the supplement
	/// was granted.
	/// </summary>
	public void SupplementOnlineGift(Action<WebMsg> callback) 
	{
		SupplementOnlineGiftMsg msg = new SupplementOnlineGiftMsg();
		this._SendMsg(msg, (WebService.CWebServiceResult rslt) => {
				SupplementOnlineGiftMsg msgRslt = this._ProcessReceiveMsg(rslt) as SupplementOnlineGiftMsg;
				if (msgRslt.ErrorCode== ErrorCode.None)
				{
				if(msgRslt.m_Msg == 0){
					GameApp.Instance.SelfData.OnlineGiftTimeStamp = msgRslt.m_Timestamp;
					GameApp.Instance.SelfData.OnlineGiftIndex = msgRslt.m_Index;
					GameApp.Instance.SelfData.OnlineGiftIndex_Vip = msgRslt.m_Index_Vip;
					GameApp.Instance.SelfData.OnlineGift_Cycle = msgRslt.m_cycle;
					// GoldCoin is replaced by the server's current total, not reduced by a cost,
					// so the client balance follows the server after paying for the supplement.
					GameApp.Instance.SelfData.GoldCoin = msgRslt.m_NowGolds;
					// Only slot 0 of dailyRewardSupplement is written by this reply.
					GameApp.Instance.SelfData.dailyRewardSupplement[0] = msgRslt.m_SupplementCount;
					GameApp.Instance.SelfData.OnlineGiftCanGet_Vip = msgRslt.m_ShowVipExtra;
					//if sb is logined by package account has got gifts ,we need to refresh PD gainList.
					if (msgRslt.gainList != null) {
						PlayerData.Instance.AddGiftList (msgRslt.gainList);
					}
					if (msgRslt.gainList_vipDouble != null) {
						PlayerData.Instance.AddGiftList (msgRslt.gainList_vipDouble);
					}
				}

					callback(msgRslt);
				}
				else
				{
					if (HandleErrorByCallback)
						callback(msgRslt);
					else
						HandleErrors(msgRslt);
				}
			}
		);
	}
	
	/// <summary>
	/// Follows the same m_Msg == 0 rule as SupplementOnlineGift. It does not write a supplement
	/// count and adds only the ordinary gain list.
	/// </summary>
	public void VipExtraOnlineGift(Action<WebMsg> callback) 
	{
		VipExtraOnlineGiftMsg msg = new VipExtraOnlineGiftMsg();
		this._SendMsg(msg, (WebService.CWebServiceResult rslt) => {
				VipExtraOnlineGiftMsg msgRslt = this._ProcessReceiveMsg(rslt) as VipExtraOnlineGiftMsg;
				if (msgRslt.ErrorCode== ErrorCode.None)
				{
				if(msgRslt.m_Msg == 0) {
					GameApp.Instance.SelfData.OnlineGiftTimeStamp = msgRslt.m_Timestamp;
					GameApp.Instance.SelfData.OnlineGiftIndex = msgRslt.m_Index;
					GameApp.Instance.SelfData.OnlineGiftIndex_Vip = msgRslt.m_Index_Vip;
					GameApp.Instance.SelfData.OnlineGift_Cycle = msgRslt.m_cycle;
					GameApp.Instance.SelfData.GoldCoin = msgRslt.m_NowGolds;
					GameApp.Instance.SelfData.OnlineGiftCanGet_Vip = msgRslt.m_ShowVipExtra;
					if (msgRslt.gainList != null) {
						PlayerData.Instance.AddGiftList (msgRslt.gainList);
					}
				}
					callback(msgRslt);
				}
				else
				{
					if (HandleErrorByCallback)
						callback(msgRslt);
					else
						HandleErrors(msgRslt);
				}
			}
		);
	}
	
	/// <summary>
	/// Gets the online gift treasure.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void GetOnlineGiftTreasure(int ID, Action callback = null)
	{
		// Sends the treasure ID as a single-int payload on the path-based channel. The callback
		// takes no arguments and runs whether or not the server reported success, so the caller
		// cannot learn the outcome from it.
		GameApp.Instance.MsgHandler.Send ("player/get_OnlineGiftTreasure", new MsgData.GeneralIntMsg(ID),
		                                  (json) => {
			var data = new CJsonValue (json);
			var result = false;
			// The assignment inside the condition stores the reply's "result" flag and tests it in
			// one step.
			if (result = data.Get<bool> ("result")) {
				GameApp.Instance.MsgHandler.sendResponse (true);
				// Falls back to index 0 when the reply has no "treasureIndex".
				PlayerData.Instance.OnlineGiftTreasure = data.Get<int> ("treasureIndex", 0);
				// The "detail" object is serialized back to text with MiniJSON and wrapped in a
				// JSONObject so that DeserializeFromJson can read it.
				PlayerData.Instance.DeserializeFromJson (new JSONObject(MiniJSON.Json.Serialize(data.Get ("detail")),true), 1);
					var cards = data.Get ("cards") as IList;
					// Each entry of "cards" is deserialized and added to the player's cards one at
					// a time.
					foreach (var c in cards) {
						PlayerData.Instance.AddCard (MsgHelper.DeserializeCard (c));
				}
			}
			if (callback != null)
				callback.Invoke ();
		}, true);
	}
	#endregion
	
	#region winter
	/// <summary>
	/// 领取活动奖励
	/// </summary>
	/// <param name="callback">回调函数，用于服务器端验证后处理自身数据</param>
	public void GetActivityReward(Action<WebMsg> callback) 
	{
		GetActivityRewardMsg msg = new GetActivityRewardMsg();
		this._SendMsg(msg, (WebService.CWebServiceResult rslt) => {
			GetActivityRewardMsg msgRslt = this._ProcessReceiveMsg(rslt) as GetActivityRewardMsg;
			// Unknown is accepted alongside None, so a reply with an unknown error code still
			// merges its mails and reaches the callback.
			if (msgRslt.ErrorCode == ErrorCode.None || msgRslt.ErrorCode == ErrorCode.Unknown)
			{
				// The inbox is keyed by MailID. A mail whose ID is already present replaces the
				// old entry instead of being added twice, and its text is refreshed by UpdateText
				// before it is stored.
				Dictionary<int, Mail> mails = GameApp.Instance.SelfData.Inbox;
				foreach (Mail m in msgRslt.m_List)
				{
					m.UpdateText();
					mails[m.MailID] = m;
				}
				callback(msgRslt);
			}
			else
			{
                if (HandleErrorByCallback)
                    callback(msgRslt);
                else
			        HandleErrors(msgRslt);
			}
		});
	}
	#endregion

	#region Micro
	/// <summary>
	/// 附加消息。取得AppStore商品信息。
	/// </summary>
	public void GetAppStoreProducts()
	{
		// The reply is not passed to a caller-supplied callback. _OnGetAppStoreProducts delivers
		// it to Listener.OnGetAppStoreProducts.
		this._SendMsg(new AppStoreProductsMsg(), this._OnGetAppStoreProducts);
	}
	/// <summary>
	/// 附加消息。取得AppStore商品信息。
	/// </summary>
	/// <param name="rslt"></param>
	private void _OnGetAppStoreProducts(WebService.CWebServiceResult rslt)
	{
		AppStoreProductsMsg msgRslt = this._ProcessReceiveMsg(rslt) as AppStoreProductsMsg;
		if (msgRslt.ErrorCode == ErrorCode.None)
		{
			this.Listener.OnGetAppStoreProducts(msgRslt);
		}
		else
		{
            // On error the listener receives the failed message only when HandleErrorByCallback is
            // set.
            if (HandleErrorByCallback)
                Listener.OnGetAppStoreProducts(msgRslt);
            else
			    HandleErrors(msgRslt);
		}
	}
	/// <summary>
    /// 消息。验证苹果商店的交易信息。
	/// </summary>
	public void VerifyIAP(Dictionary<string,string> data)
	{
		// Builds a receipt-verification message from store-specific fields. When "store" is
		// absent, TryGetValue leaves it null, so it is set back to "apple".
		VerifyIAPMsg msg = new VerifyIAPMsg();
		string store = "apple";
		if (!data.TryGetValue("store", out store))
			store = "apple";
		// Each store branch reads its own keys from data. A missing key makes the Dictionary
		// indexer throw KeyNotFoundException before anything is sent.
		if ("apple" == store)
		{
			msg.m_Data = data["code"];
		}
		else if ("googleplay" == store)
		{
			msg.SetupGooglePlay(data["purchase"], data["sign"]);
		}
		else if ("cht" == store)
		{
			msg.SetupCHT(data["trans_id"], data["productID"], data["authReceipt"], data["sandbox"]);
		}
		else if ("twm" == store)
		{
			msg.SetupTWM(data["trans_id"], data["productID"]);
		}
		else if ("tstore" == store)
		{
			msg.SetupTStore(data["txid"], data["pid"], data["appid"], data["sign"], data["mode"]);
		}
		else if ("editor" == store)
		{
			// A store name matching no branch falls through, and the message is sent with none of
			// the setup calls applied.
			msg.SetupEditor(data);
		}
		msg.m_TimeStamp = 0;
		this._SendMsg(msg, this._OnIAPVeirfy);
	}

	/// <summary>
	/// 消息。验证苹果商店的交易信息。
	/// </summary>
	private void _OnIAPVeirfy(WebService.CWebServiceResult rslt)
	{
		VerifyIAPMsg msgRslt = this._ProcessReceiveMsg(rslt) as VerifyIAPMsg;
		if (msgRslt.ErrorCode == ErrorCode.None)
		{
			if (msgRslt.m_Success == true)
			{
				// Verified purchases add m_BasicNum to the running accumulatedGold total, whatever
				// product was bought.
				GameApp.Instance.SelfData.accumulatedGold += msgRslt.m_BasicNum;
				//月基金
				if (!string.IsNullOrEmpty(msgRslt.deadline))
				{
					// A reply with a deadline sets payable slot 1 when it carries no item and slot
					// 3 when it does. DateTimeOffset.Parse throws if the deadline text cannot be
					// parsed.
					if (msgRslt.m_Item == null)
						PlayerData.Instance.payable[1] = DateTimeOffset.Parse(msgRslt.deadline);
					else
						PlayerData.Instance.payable[3] = DateTimeOffset.Parse(msgRslt.deadline);
				}
				//成长基金
				if (msgRslt.m_GrowthFund == 1)
				{
					PlayerData.Instance.payable.SetFund();
				}
				//记录活动购买
				if (!string.IsNullOrEmpty(msgRslt.m_EventID))
				{
					string eid = msgRslt.m_EventID;
					string id = msgRslt.m_ProductID;
					// Records are grouped by event ID, then keyed by the lowercased product ID.
					// The record keeps the product ID as received plus the server time as text,
					// and buying again in the same event overwrites the earlier record.
					if (!PlayerData.Instance.StoreEventRecords.ContainsKey(eid))
					{
						PlayerData.Instance.StoreEventRecords[eid] = new Dictionary<string, StoreEventRecord>();
					}
					PlayerData.Instance.StoreEventRecords[eid][id.ToLower()] = new StoreEventRecord(eid, id, ServerTime.Now.ToString());
				}
			}
			// Every successful reply reaches the listener, whether or not m_Success is true.
			this.Listener.OnIAPVerify(msgRslt);
		}
		else
		{
			// The error path checks whether Listener.OnIAPVerify is set instead of checking
			// HandleErrorByCallback, and falls back to HandleErrors only when no listener is set.
			if (this.Listener.OnIAPVerify != null)
				this.Listener.OnIAPVerify(msgRslt);
			else
			HandleErrors(msgRslt);
		}
	}

	/// <summary>
	/// Uses the same store dispatch as VerifyIAP and adds the chosen package token, so the server
	/// can grant that package's contents.
	/// </summary>
	public void VerifyIAP_GiftPackage(Dictionary<string,string> data,string token)
	{
		VerifyIAPMsgForGiftPackage msg = new VerifyIAPMsgForGiftPackage();
		string store = "apple";
		if (!data.TryGetValue("store", out store))
			store = "apple";
		if ("apple" == store)
		{
			msg.m_Data = data["code"];
		}
		else if ("googleplay" == store)
		{
			msg.SetupGooglePlay(data["purchase"], data["sign"]);
		}
		else if ("cht" == store)
		{
			msg.SetupCHT(data["trans_id"], data["productID"], data["authReceipt"], data["sandbox"]);
		}
		else if ("twm" == store)
		{
			msg.SetupTWM(data["trans_id"], data["productID"]);
		}
		else if ("tstore" == store)
		{
			msg.SetupTStore(data["txid"], data["pid"], data["appid"], data["sign"], data["mode"]);
		}
		else if ("editor" == store)
		{
			msg.SetupEditor(data);
		}
		msg.m_selectPackage = token;
		msg.m_TimeStamp = 0;
		this._SendMsg(msg, this.OnVerifyIAP_GiftPackage);
	}
	
	/// <summary>
	/// The listener is told about a successful verification before accumulatedGold, SetGiftPackage
	/// and SetEquipment apply the rewards. Code inside the listener therefore still sees the player
	/// state from before the rewards.
	/// </summary>
	public void OnVerifyIAP_GiftPackage(WebService.CWebServiceResult rslt)
	{
		VerifyIAPMsgForGiftPackage msgRslt = this._ProcessReceiveMsg(rslt) as VerifyIAPMsgForGiftPackage;
		if (msgRslt.ErrorCode == ErrorCode.None)
		{
			if (msgRslt.m_Success == true)
			{
				Listener.OnVerifyIAP_GiftPackage(msgRslt);
				GameApp.Instance.SelfData.accumulatedGold += msgRslt.m_BasicNum;
				SetGiftPackage(msgRslt.js);
				SetEquipment(msgRslt.reward_card_equip);
			}
			else
			{
				Listener.OnVerifyIAP_GiftPackage(msgRslt);
			}
		}
		else
		{
			if (this.Listener.OnIAPVerify != null)
				Listener.OnVerifyIAP_GiftPackage(msgRslt);
			else
				HandleErrors(msgRslt);
		}
	}
	
	/// <summary>
	/// A single GUtJsSerializeRead is pointed at each element of js.list in turn, and SerializeCard
	/// reads one card from it each time. All cards are then handed to AddCards in one call, so an
	/// empty list adds nothing.
	/// </summary>
	private void SetEquipment(JSONObject js)
	{
		GLib.GUtJsSerializeRead DataBlock = new GLib.GUtJsSerializeRead();
		List<Game.Card> equips = new List<Game.Card>();
		foreach (var k in js.list)
		{
			DataBlock.JsonData = k;
			
			var c = MsgHelper.SerializeCard(DataBlock);
			equips.Add(c);
			
		}
		GameApp.Instance.SelfData.AddCards(equips);
	}
	
	/// <summary>
	/// Each entry is an array: element 0 is a reward type code and element 1 is an array whose
	/// element 2 holds the amount as a long, cast to int. Types 1 to 4 add to silver, gold, exp and
	/// tickets. For example, [2, [a, b, 50]] adds 50 to GoldCoin. Type 5 is a card, types 6 and 8
	/// pick a pvpPoint key from element 1's element 1, and type 7 adds to pvpPoint[4]. Type codes
	/// not listed here are skipped.
	/// </summary>
	private void SetGiftPackage(JSONObject js)
	{
		if (js.list.Count > 0)
		{
			for (int i = 0; i < js.list.Count; i++)
			{
				if (js.list[i].list[0].l == 1)
				{
					int coin = (int)js.list[i].list[1].list[2].l;
					GameApp.Instance.SelfData.SilverCoin += coin;
				}
				else if (js.list[i].list[0].l == 2)
				{
					int coin = (int)js.list[i].list[1].list[2].l;
					GameApp.Instance.SelfData.GoldCoin += coin;
				}
				else if (js.list[i].list[0].l == 3)
				{
					int exp = (int)js.list[i].list[1].list[2].l;
					GameApp.Instance.SelfData.Exp += exp;
				}
				else if (js.list[i].list[0].l == 4)
				{
					int tickets = (int)js.list[i].list[1].list[2].l;
					GameApp.Instance.SelfData.ticket += tickets;
				}
				else if (js.list[i].list[0].l == 5)
				{
					JSONObject card = js.list[i].list[1];
					GLib.GUtJsSerializeRead DataBlock = new GLib.GUtJsSerializeRead(card);
					var c = MsgHelper.SerializeCard(DataBlock);
					// A card already in the album has its Amount replaced by the reply's amount
					// rather than increased. A new card is added.
					if (GameApp.Instance.SelfData.CardAlbum.ContainsKey(c.ID))
					{
						GameApp.Instance.SelfData.CardAlbum[c.ID].Amount = c.Amount;
					}
					else
					{
						GameApp.Instance.SelfData.AddCard(c);
					}
				}
				else if (js.list[i].list[0].l == 6)
				{
					// For type 6, subtypes 1, 2, 3 and 4 map to pvpPoint keys 1, 2, 3 and 5. Other
					// subtypes add nothing.
					if (js.list[i].list[1].list[1].l == 1)
					{
						int points = (int)js.list[i].list[1].list[2].l;
						GameApp.Instance.SelfData.pvpPoint[1] += points;
					}
					else if (js.list[i].list[1].list[1].l == 2)
					{
						int points = (int)js.list[i].list[1].list[2].l;
						GameApp.Instance.SelfData.pvpPoint[2] += points;
					}
					
					else if (js.list[i].list[1].list[1].l == 3)
					{
						int points = (int)js.list[i].list[1].list[2].l;
						GameApp.Instance.SelfData.pvpPoint[3] += points;
					}
					else if (js.list[i].list[1].list[1].l == 4)
					{
						int points = (int)js.list[i].list[1].list[2].l;
						GameApp.Instance.SelfData.pvpPoint[5] += points;
					}
				}
				else if (js.list[i].list[0].l == 7)
				{
					int points = (int)js.list[i].list[1].list[2].l;
					GameApp.Instance.SelfData.pvpPoint[4] += points;
				}
				else if (js.list[i].list[0].l == 8)
				{
					// For type 8, subtype 1 adds to pvpPoint[9] and subtype 2 adds to
					// pvpPoint[9000].
					if (js.list[i].list[1].list[1].l == 1)
					{
						int points = (int)js.list[i].list[1].list[2].l;
						GameApp.Instance.SelfData.pvpPoint[9] += points;
					}
					else if (js.list[i].list[1].list[1].l == 2)
					{
						int points = (int)js.list[i].list[1].list[2].l;
						GameApp.Instance.SelfData.pvpPoint[9000] += points;
					}
				}
			}
		}
		
	}

	/// <summary>
	/// 消息。验证充值平台的回调信息。
	/// </summary>
	public void VerifyFeedback(Dictionary<string,string> data)
	{
		// Builds a payment-callback verification message. A missing "store" falls back to "uc",
		// MyCard and TWM share the generic Setup(store, data), and an unmatched store sends the
		// message without setup.
		VerifyFeedbackMsg msg = new VerifyFeedbackMsg();
		string store = "uc";
		if (!data.TryGetValue("store", out store))
			store = "uc";
		if ("uc" == store)
		{
			msg.SetupUC(data["orderId"], data["orderAmount"], data["payWayId"], data["payWayName"], data["mode"]);
		}
		else if (store == "QuickSDK")
		{
			msg.SetupQuickSDK(data);
		}
		else if (store == "MyCard" || store == "TWM")
		{
			msg.Setup(store, data);
		}
		this._SendMsg(msg, this._OnVerifyFeedback);
	}

	/// <summary>
	/// 消息。验证充值平台的回调信息。
	/// </summary>
	private void _OnVerifyFeedback(WebService.CWebServiceResult rslt)
	{
		VerifyFeedbackMsg msgRslt = this._ProcessReceiveMsg(rslt) as VerifyFeedbackMsg;
		if (msgRslt.ErrorCode == ErrorCode.None)
		{
			// The listener runs before any gift-package rewards in js are applied. When js is
			// null, no rewards are applied.
			this.Listener.OnVerifyFeedback(msgRslt);
			if (msgRslt.js != null)
			{
				SetGiftPackage(msgRslt.js);
			}
		}
		else
		{
			if (HandleErrorByCallback)
				Listener.OnVerifyFeedback(msgRslt);
			else
				HandleErrors(msgRslt);
		}
	}

    /// <summary>
    /// 消息。回调检测。
    /// </summary>
    public void sendResponse(bool responseOK = true)
    {
        // Sends the bool to "response_check" only while SelfData.Flags contains "ResponseCheckOn".
        // The reply handler is empty, so the server's answer is ignored.
        if (GameApp.Instance.SelfData.Flags.Contains("ResponseCheckOn"))
        {
            GameApp.Instance.MsgHandler.Send("response_check",new MsgData.bool_type(responseOK), (string str) => {
            }, false);
        }
    }

	/// <summary>
	/// 消息。直购道具通常商店购买。
	/// </summary>
	/// <param name="shop">商店ID</param>
	/// <param name="id">道具ID</param>
	public void Purchase(Shop shop, int id, Action<bool, CJsonValue, List<Card>> callback = null)
	{
		// Sends the shop ID and item ID. The callback receives the result flag, the parsed reply
		// and the cards granted, and runs on failure too, with an empty card list.
		GameApp.Instance.MsgHandler.Send("store/purchase", new MsgData.shop_itemid_type((int)shop, id), (json) => {
			CJsonValue msgRslt = new CJsonValue(json);
			bool result = msgRslt.Get<bool>("result");
			string msg = msgRslt.Get<string>("msg");
			List<Card> cards = new List<Card>();
			if (result)
			{
				GameApp.Instance.MsgHandler.sendResponse(true);
				int gold = msgRslt.Get<int>("gold");
				int silver = msgRslt.Get<int>("silver");
				int stamina = msgRslt.Get<int>("stamina");
				int addSilver = msgRslt.Get<int>("addSilver");
				int packageExtension = msgRslt.Get<int>("cardCapacityExtension");
				int friendExtension = msgRslt.Get<int>("friendNumExtension");
				int count = msgRslt.Get<int>("purchaseCount", -1);
				List<object> cardList = msgRslt.Get<List<object>>("cards");
				int addMoneyBattleCoins = msgRslt.Get<int>("addMoneyBattleCoins");
				PlayerData playerData = GameApp.Instance.SelfData;
				// "gold", "silver" and "stamina" are treated as amounts spent, so gold and silver
				// are subtracted from the balances. Stamina is passed to SetStamina together with
				// the server timestamp. "addSilver" is added to silver.
				if (gold > 0)
				{
					playerData.GoldCoin -= gold;
					GameAudioManager.PlaySound("Sound/UI/UI_Cash");
				}
				if (silver > 0)
				{
					playerData.SilverCoin -= silver;
					GameAudioManager.PlaySound("Sound/UI/UI_Cash_3");
				}
				if (stamina > 0)
				{
					playerData.SetStamina(stamina, ServerTime.TimeStamp);
					GameAudioManager.PlaySound("Sound/UI/UI_up_power");
				}
				if (addSilver > 0)
				{
					playerData.SilverCoin += addSilver;
				}
				// Capacity and friend extensions replace the stored values instead of adding to
				// them, and only when the reply value is above zero.
				if (packageExtension > 0)
				{
					playerData.CardCapacityExtension = packageExtension;
				}
				if (friendExtension > 0)
				{
					playerData.FriendNumExtension = friendExtension;
				}
				// A missing "purchaseCount" defaults to -1, which means no purchase counter is
				// updated. Freedom uses slot id % 100 and VipShop uses id % 100 + 100. For
				// example, item 1203 writes slot 3 or slot 103. Normal uses the raw id, and other
				// shops ignore the count.
				if (count > -1)
				{
					if (shop == Shop.Freedom)
					{
						playerData.freedomShop[id % 100] = count;
					}
					else if (shop == Shop.VipShop)
					{
						playerData.freedomShop[id % 100 + 100] = count;
					}
					else if (shop == Shop.Normal)
					{
						playerData.dailyPurchaseCount[id] = count;
					}
				}
				if (cardList != null)
				{
					cardList.ForEach((object card) => {
						// The card returned by AddCard is collected into the list given to the
						// callback.
						cards.Add(playerData.AddCard(MsgHelper.DeserializeCard(card)));
					});
				}
				if (addMoneyBattleCoins > 0)
				{
					playerData.pvpPoint[3] += addMoneyBattleCoins;
				}
			}
			else
			{
				Debug.Log(string.Format("Purchase fail: {0}", msg));
			}
			if (callback != null)
			{
				callback(result, msgRslt, cards);
			}
		}, true);
	}

	/// <summary>
	/// 消息。银币商店购买。
	/// </summary>
	/// <param name="id">道具ID</param>
	public void Purchase_silverCoin(Shop shop, int id, int buyCount, Action<bool, CJsonValue, List<int>> callback = null)
	{
		// Sends a buy quantity as well. "purchaseSliverList" is converted item by item with
		// Convert.ToInt32 into the list passed to the callback.
		GameApp.Instance.MsgHandler.Send("store/purchase", new MsgData.shop_itemid_num_type((int)shop, id, buyCount), (json) => {
			CJsonValue msgRslt = new CJsonValue(json);
			bool result = msgRslt.Get<bool>("result");
			string msg = msgRslt.Get<string>("msg");
			List<int> purchaseSuccessCnt = new List<int>();
			if (result)
			{
				GameApp.Instance.MsgHandler.sendResponse(true);
				int gold = msgRslt.Get<int>("gold");
				int silver = msgRslt.Get<int>("silver");
				int stamina = msgRslt.Get<int>("stamina");
				int addSilver = msgRslt.Get<int>("addSilver");
				int count = msgRslt.Get<int>("purchaseCount", -1);
				List<object> purchaseSuccessSilver = msgRslt.Get<List<object>>("purchaseSliverList");
				foreach (object silverItem in purchaseSuccessSilver)
				{
					purchaseSuccessCnt.Add(Convert.ToInt32(silverItem));
				}
				PlayerData playerData = GameApp.Instance.SelfData;
				// Balance, stamina and counter handling match Purchase. This path grants no cards
				// or extensions.
				if (gold > 0)
				{
					playerData.GoldCoin -= gold;
					GameAudioManager.PlaySound("Sound/UI/UI_Cash");
				}
				if (silver > 0)
				{
					playerData.SilverCoin -= silver;
					GameAudioManager.PlaySound("Sound/UI/UI_Cash_3");
				}
				if (stamina > 0)
				{
					playerData.SetStamina(stamina, ServerTime.TimeStamp);
					GameAudioManager.PlaySound("Sound/UI/UI_up_power");
				}
				if (addSilver > 0)
				{
					playerData.SilverCoin += addSilver;
				}
				if (count > -1)
				{
					if (shop == Shop.Freedom)
					{
						playerData.freedomShop[id % 100] = count;
					}
					else if (shop == Shop.VipShop)
					{
						playerData.freedomShop[id % 100 + 100] = count;
					}
					else if (shop == Shop.Normal)
					{
						playerData.dailyPurchaseCount[id] = count;
					}
				}
			}
			else
			{
				Debug.Log(string.Format("Purchase fail: {0}", msg));
			}
			if (callback != null)
			{
				callback(result, msgRslt, purchaseSuccessCnt);
			}
		}, true);
	}
	
	/// <summary>
	/// 消息。限时商店购买。
	/// </summary>
	/// <param name="groupID">Group I.</param>
	/// <param name="itemID">Item I.</param>
	/// <param name="RareShopList">Shop List.</param>
	/// <param name="refresh">回调函数的刷新入口，需要返回刷新的结果</param>
	public void Purchase_Rare(int groupID,int itemID, List<RareShop> RareShopList, Action<bool, CJsonValue, List<Card>> callback = null, Action<int> refresh = null) {
		// The integer result 0 or 5 counts as success, and only result 0 also grants a card. The
		// raw code goes to refresh, while the callback gets the success flag and an empty card
		// list, because the granted card goes straight to SelfData.
		GameApp.Instance.MsgHandler.Send("store/limitedShopbuy", new MsgData.group_item_type(groupID,itemID), (json) => {
			CJsonValue msgRslt = new CJsonValue(json);
			int result = msgRslt.Get<int>("result");
			string msg = msgRslt.Get<string>("msg");
			List<Card> cards = new List<Card>();
			bool success = false;
			if(result == 0 || result == 5) success = true;
			else success = false;
			if (success)
			{
				PlayerData playerData = GameApp.Instance.SelfData;

				// Silver and gold are set to the server's current totals, not adjusted by a cost.
				int silver = msgRslt.Get<int>("nowSilver");
				playerData.SilverCoin = silver;
				int gold = msgRslt.Get<int>("nowGold");
				playerData.GoldCoin = gold;

				GameApp.Instance.MsgHandler.sendResponse(true);

				List <object> rareShoplist = msgRslt.Get<List<object>>("list");
				// The caller's list is cleared only when the reply has items, so an empty reply
				// leaves the previous entries in place.
				if(rareShoplist.Count > 0)
				{
					RareShopList.Clear();
				}
				foreach (object item in rareShoplist)
				{
					// Each list item may arrive as a CJsonValue, as a JSON string to be parsed, or
					// as another object, which is wrapped.
					CJsonValue itemArray = item is CJsonValue ? item as CJsonValue : (item is string ? new CJsonValue(item as string) : new CJsonValue(item));
					RareShop rareItem = new RareShop();
					rareItem.ID = itemArray.Get<int>("sid");
					rareItem.Type = itemArray.Get<int>("type");
					rareItem.ItemID = itemArray.Get<int>("iid");
					rareItem.ItemName = itemArray.Get<int>("nid");
					rareItem.Money = itemArray.Get<int>("ct");
					rareItem.Amount = itemArray.Get<int>("num");
					rareItem.FakePrice = itemArray.Get<int>("fp");
					rareItem.RealPrice = itemArray.Get<int>("rp");
					rareItem.SetNum = itemArray.Get<int>("max");
					rareItem.CurrentNum = itemArray.Get<int>("canbuy");
					rareItem.GroupID = itemArray.Get<int>("gid");
					string st = itemArray.Get<string>("stime");
					string et = itemArray.Get<string>("etime");
					DateTimeOffset start;
					// When TryParse fails, the time stays at DateTimeOffset's default minimum, so
					// an unparsable start time passes the check below and the item counts as
					// already open.
					DateTimeOffset.TryParse(st, out start);
					DateTimeOffset end;
					DateTimeOffset.TryParse(et, out end);
					rareItem.StartTime = start;
					rareItem.EndTime = end;
					// Items whose start time is still in the future are left out of the list.
					if(ServerTime.Now >= rareItem.StartTime)
						RareShopList.Add(rareItem);
				}

				if (result == 0) {
					var card = MsgHelper.DeserializeCard(msgRslt.Get("card"));
					GameApp.Instance.SelfData.AddCard(card);
				}
			}
			else
			{
				Debug.Log(string.Format("GetRareShop fail: {0}", msg));
			}
			if (refresh != null) {
				refresh(result);
			}
			if (callback != null)
			{
				callback(success, msgRslt, cards);
			}
		}, true);
	}

	/// <summary>
	/// 消息。限时商店刷新接口。
	/// </summary>
	/// <param name="ShopList">Shop List.</param>
	/// <param name="refresh">回调函数的刷新入口，需要返回刷新的结果</param>
	public void GetProduct_Rare(List<RareShop> ShopList, Action<int> refresh = null) {
		// Sends no payload and counts success only for result 0. The item list is parsed and
		// filtered the same way as in Purchase_Rare.
		GameApp.Instance.MsgHandler.Send("store/limitedShoplist" , null, (json) => {
			CJsonValue msgRslt = new CJsonValue(json);
			int result = msgRslt.Get<int>("result");
			string msg = msgRslt.Get<string>("msg");
			List<Card> cards = new List<Card>();
			bool success = false;
			if(result == 0) success = true;
			else success = false;
			
			if (success)
			{
				GameApp.Instance.MsgHandler.sendResponse(true);
				
				List <object> rareShoplist = msgRslt.Get<List<object>>("list");
				if(rareShoplist.Count > 0)
				{
					ShopList.Clear();
				}
				foreach (object item in rareShoplist)
				{
					CJsonValue itemArray = item is CJsonValue ? item as CJsonValue : (item is string ? new CJsonValue(item as string) : new CJsonValue(item));
					RareShop rareItem = new RareShop();
					rareItem.ID = itemArray.Get<int>("sid");
					rareItem.Type = itemArray.Get<int>("type");
					rareItem.ItemID = itemArray.Get<int>("iid");
					rareItem.ItemName = itemArray.Get<int>("nid");
					rareItem.Money = itemArray.Get<int>("ct");
					rareItem.Amount = itemArray.Get<int>("num");
					rareItem.FakePrice = itemArray.Get<int>("fp");
					rareItem.RealPrice = itemArray.Get<int>("rp");
					rareItem.SetNum = itemArray.Get<int>("max");
					rareItem.CurrentNum = itemArray.Get<int>("canbuy");
					rareItem.GroupID = itemArray.Get<int>("gid");
					string st = itemArray.Get<string>("stime");
					string et = itemArray.Get<string>("etime");
					DateTimeOffset start;
					DateTimeOffset.TryParse(st, out start);
					DateTimeOffset end;
					DateTimeOffset.TryParse(et, out end);
					rareItem.StartTime = start;
					rareItem.EndTime = end;
					
					//用于“即将开启限时商店”文本提示
					if (rareItem.StartTime > ServerTime.Now_noTimepass) {
						RareShopPage.rareShop_RefreshTime = Convert.ToString(rareItem.StartTime);
					}

					if(ServerTime.Now >= rareItem.StartTime)
						ShopList.Add(rareItem);
				}
			}
			else
			{
				Debug.Log(string.Format("GetRareShop fail: {0}", msg));
			}
			if (refresh != null) {
				refresh(result);
			}
		}, true);
	}


	/// <summary>
	/// 消息。定时商店购买。
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="shopid">Shop ID.</param>
	/// <param name="refresh">回调函数的刷新入口，需要返回刷新的结果</param>
	public void Purchase_TimeShop(int index,int shopid, Action<bool, CJsonValue, List<Card>> callback = null, Action<int> refresh = null) {
		// Sends the slot index and shop ID. Success requires result 0. On success the balances are
		// set to the server's totals, slot index of timeShop is marked 1 and the card is added. No
		// response check is sent.
		GameApp.Instance.MsgHandler.Send("store/timeShopbuy", new MsgData.int_int_type(index, shopid), (json) => {
			CJsonValue msgRslt = new CJsonValue(json);
			int result = msgRslt.Get<int>("result");
			string msg = msgRslt.Get<string>("msg");
			List<Card> cards = new List<Card>();
			bool success = false;
			if(result == 0) success = true;
			else success = false;
			if (success)
			{
				PlayerData playerData = GameApp.Instance.SelfData;
				
				int silver = msgRslt.Get<int>("nowSilver");
				playerData.SilverCoin = silver;
				int gold = msgRslt.Get<int>("nowGold");
				playerData.GoldCoin = gold;

				// Marking the slot with 1 records it as bought for this session's time-shop
				// display.
				PlayerData.Instance.timeShop[index] = 1;
				if (result == 0) {
					var card = MsgHelper.DeserializeCard(msgRslt.Get("card"));
					GameApp.Instance.SelfData.AddCard(card);
				}
			}
			else
			{
				Debug.Log(string.Format("GetRareShop fail: {0}", msg));
			}
			if (refresh != null) {
				refresh(result);
			}
			if (callback != null)
			{
				callback(success, msgRslt, cards);
			}
		}, true);
	}
	
	#endregion
}
