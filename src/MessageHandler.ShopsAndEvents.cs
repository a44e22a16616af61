/*
 * Sends client requests to the server for shop purchases, store and prepaid events, activities,
 * settings, bulletins, promo codes and guild creation, and handles each reply asynchronously. Most
 * methods follow one pattern: build a typed message, pass it to _SendMsg with a handler, turn the
 * raw result into a typed message with _ProcessReceiveMsg, then on ErrorCode.None copy the reply
 * into shared state before notifying a callback or Listener. That shared state is
 * PlayerData.Instance, GameApp.Instance.SelfData, ActivityData or the CommonData tables. Errors
 * reach the same callback when HandleErrorByCallback is set and go to HandleErrors otherwise. The
 * time shop and lucky roulette calls instead use Send with an anonymous body, parse the reply with
 * CJsonValue, and call sendResponse(true) only after a successful result.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using Game;
using WebService;
using Dbg = UnityEngine.Debug;

public partial class MessageHandler {
    /// <summary>
    /// Fetches the time shop list, refills ShopList in place and reports a status code through
    /// refresh. The code is the server's result on a normal reply, -1 when any of the three time
    /// strings is empty, and -2 when the item list is empty. Each path calls refresh at most once,
    /// because the early returns skip the final call.
    /// </summary>
    public void GetProduct_TimeShop(bool isRefresh, bool manual, List<TimeShop> ShopList, System.Action<int> refresh = null)
    {
        // manual is the only request field. ShopList is the caller's own list, so the caller sees
        // the new items once refresh fires.
        GameApp.Instance.MsgHandler.Send("store/timeShoplist", new
        {
            manual = manual
        }, delegate(string json)
        {
            CJsonValue data = new CJsonValue(json);
            int result = data.Get<int>("result");
            string msg = data.Get<string>("msg");
            List<Card> rewardCards = new List<Card>();
            bool success;
            // Only result 0 counts as success; any other value is logged and passed to refresh
            // unchanged.
            if (result == 0)
            {
                success = true;
            }
            else
            {
                success = false;
            }
            if (success)
            {
                // sendResponse(true) runs before the checks below, so it has already been called
                // when the -1 or -2 exits return.
                GameApp.Instance.MsgHandler.sendResponse(true);
                PlayerData sd = GameApp.Instance.SelfData;
                string OpeTime = data.Get<string>("optime");
                string HidTime = data.Get<string>("cltime");
                string RefreshTime = data.Get<string>("rstime");

                // All three time strings must be non-empty before anything is written; if one is
                // empty, no deadline, gold, counter or list changes and the caller gets -1.
                if(OpeTime==string.Empty || HidTime == string.Empty || RefreshTime== string.Empty)
                {
                    result = -1;
                    if (refresh != null)
                    {
                        refresh(result);
                    }
                    return;
                }
                // A string that TryParse cannot read leaves its out value at
                // default(DateTimeOffset), and that value is what SetDeadline receives.
                DateTimeOffset openDeadline;
                DateTimeOffset.TryParse(OpeTime, out openDeadline);
                DateTimeOffset hideDeadline;
                DateTimeOffset.TryParse(HidTime, out hideDeadline);
                DateTimeOffset refreshDeadline;
                DateTimeOffset.TryParse(RefreshTime, out refreshDeadline);
                // The opening, hiding and refresh deadlines go to keys -2, -1 and 0 in that order.
                PlayerData.Instance.timeShop.SetDeadline(-2, openDeadline);
                PlayerData.Instance.timeShop.SetDeadline(-1, hideDeadline);
                PlayerData.Instance.timeShop.SetDeadline(0, refreshDeadline);

                

                // Gold and the times count are written before the item list is checked, so they
                // change even when the reply ends with -2.
                int GoldCoin = data.Get<int>("nowGold");
                sd.GoldCoin = GoldCoin;

                int times = data.Get<int>("times");
                PlayerData.Instance.timeShop[0] = times;
                // Only counters at keys 1 through 98 are zeroed; key 0, just set to times, and
                // keys 99 and up keep their values. Example: keys {0, 3, 99} end as {times, 0,
                // unchanged}.
                if (isRefresh)
                {
                    foreach (var pair in PlayerData.Instance.timeShop.GetEnumerator())
                    {
                        if (pair.Key > 0 && pair.Key < 99)
                            PlayerData.Instance.timeShop[pair.Key] = 0;
                    }
                }

                var list = data.Get<Dictionary<string, object>>("list");
                // An empty list leaves ShopList untouched instead of clearing it, so the caller
                // still holds the previous items when it receives -2.
                if (list.Count > 0)
                {
                    ShopList.Clear();
                }
                else
                {
                    result = -2;
                    if (refresh != null)
                    {
                        refresh(result);
                    }
                    return;
                }

                // Each entry's key becomes Index and must be a numeric string, since int.Parse
                // throws on anything else. Items are appended in the dictionary's enumeration
                // order; nothing here sorts them by Index.
                foreach (var pair in list)
                {
                    // An entry may arrive as a CJsonValue, as a JSON string or as another object,
                    // and all three become a CJsonValue before its fields are read.
                    CJsonValue shopData = pair.Value is CJsonValue ? pair.Value as CJsonValue : pair.Value is string ? new CJsonValue(pair.Value as string) : new CJsonValue(pair.Value);//轉字串

                    TimeShop timeshop = new TimeShop();
                    timeshop.ID = shopData.Get<int>("shopId");
                    timeshop.Type = shopData.Get<int>("type");
                    timeshop.ItemID = shopData.Get<int>("itemId");
                    timeshop.ItemName = shopData.Get<int>("itemNameId");
                    timeshop.Money = shopData.Get<int>("currencyType");
                    timeshop.Amount = shopData.Get<int>("itemAmount");
                    timeshop.Price = shopData.Get<int>("realPrice");
                    timeshop.Index = int.Parse(pair.Key);

                    ShopList.Add(timeshop);
                }
            }
            else
            {
                Debug.Log(String.Format("GetTimeShop fail: {0}", msg));
            }
            if (refresh != null)
            {
                refresh(result);
            }
        });
    }

    /// <summary>
    /// Buys one roulette shop item for an activity. On success every returned card is deserialized
    /// and added to PlayerData.Instance before the callback runs. The callback, when given, gets
    /// the result flag, the server message and the roulettecoin value, read from the reply even
    /// when result is false.
    /// </summary>
    public void purchase_RouletteShop(int activityid, int id, System.Action<bool, string, int> callback = null)
    {
        GameApp.Instance.MsgHandler.Send("activity/purchase_luckyrouletteShop", new
        {
            activity_id = activityid,
            shopItem_id = id
        }, delegate(string json)
        {
            CJsonValue data = new CJsonValue(json);
            if (data.Get<bool>("result"))
            {
                GameApp.Instance.MsgHandler.sendResponse(true);

                var cards = data.Get<List<object>>("cards");
                if (cards != null)
                {
                    cards.ForEach(card =>
                        {
                            PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(card));
                        });
                }
            }
            else if (data.Get<string>("exception") != null)
            {
                Debug.Log(data.Get<string>("exception"));
            }
            if (callback != null)
            {
                callback(
                                    data.Get<bool>("result"),
                                    data.Get<string>("msg"),
                                    data.Get<int>("roulettecoin")
                                    );
            }
        });
    }
    //輪盤代幣兌換商店
    public void GetCoin_RouletteShop(int activityid, System.Action<bool, int> callback = null)
    {
        // Uses the same card handling as purchase_RouletteShop, but the callback gets only the
        // result flag and the roulettecoin value.
        GameApp.Instance.MsgHandler.Send("activity/get_luckyrouletteCoin", new
        {
            activity_id = activityid
        }, delegate(string json)
        {
            CJsonValue data = new CJsonValue(json);
            if (data.Get<bool>("result"))
            {
                GameApp.Instance.MsgHandler.sendResponse(true);

                var cards = data.Get<List<object>>("cards");
                if (cards != null)
                {
                    cards.ForEach(card =>
                    {
                        PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(card));
                    });
                }
            }
            else if (data.Get<string>("exception") != null)
            {
                Debug.Log(data.Get<string>("exception"));
            }
            if (callback != null)
            {
                callback(
                                    data.Get<bool>("result"),
                                    data.Get<int>("roulettecoin")
                                     );
            }
        });
    }
    //輪盤代幣兌換商店
    public void GetLuckyrouletteData_forShop(System.Action<bool, int> callback)
    {
        // The request has no body. ID stays 0 unless result is true, so on failure callers get 0.
        GameApp.Instance.MsgHandler.Send("activity/get_luckyroulette_data", null, delegate(string json)
        {
            CJsonValue data = new CJsonValue(json);
            int ID = 0;
            if (data.Get<bool>("result"))
            {
                var resultinfo = data.Get<Dictionary<string, object>>("luckyroulette_event");
                // The ID key must exist in luckyroulette_event, or the indexer throws.
                // Convert.ToInt32 accepts whichever boxed numeric type the parser produced, where
                // a direct (int) unboxing cast of a long or double would throw.
                ID = Convert.ToInt32(resultinfo["ID"]);
                GameApp.Instance.MsgHandler.sendResponse(true);
            }
            else if (data.Get<string>("exception") != null)
            {
                Debug.Log(data.Get<string>("exception"));
            }
            if (callback != null)
            {
                callback(
                                    data.Get<bool>("result"),
                                    ID
                                    );
            }
        });
    }

    //------------------------------------------------------------------
    // Product
    //------------------------------------------------------------------
    public void PurchaseProduct(ProductType type,int param =0){
        // Types whose underlying value is below VIPGift go through PurchaseProductMsg and
        // _OnPurchaseProduct. VIPGift and later go through Purchase on the normal shop, with the
        // enum value as the item id.
        if (type < ProductType.VIPGift) {
            _SendMsg(new Game.PurchaseProductMsg() { m_Type = type,param = param },	new Action<WebService.CWebServiceResult>(_OnPurchaseProduct), true);
        } else {
            // Builds the listener's message from the JSON. The price comes from gold, and ok picks
            // OK or CostError before the message text can override it. Example: ok false with "not
            // enough gold" gives NotEnoughtCoin, and "MaxFriendCapacity" gives MaxCapacity
            // whatever ok was. No local gold is deducted on this path.
            Purchase(Game.Shop.Normal, (int)type, (bool ok, CJsonValue jsonValue, List<Card> card) => {
                    var price = jsonValue.Get<int>("gold");
                    var result = ok ? PurchaseProductResult.OK : PurchaseProductResult.CostError;
                    var msg = jsonValue.Get<string>("msg");
                    if (msg == "MaxCardCapacity" || msg == "MaxFriendCapacity")
                    result = PurchaseProductResult.MaxCapacity;
                    else if (msg == "not enough gold")
                    result = PurchaseProductResult.NotEnoughtCoin;

					Listener.OnPurchaseProduct(new Game.PurchaseProductMsg() { m_Type = type,m_Price = price,m_Result = result});
            });
        }
    }

	/// <summary>
	/// Handles replies for product types below VIPGift.
	/// </summary>
	private void _OnPurchaseProduct(CWebServiceResult rslt){
		var msg = _ProcessReceiveMsg(rslt) as Game.PurchaseProductMsg;
		
		if (msg.ErrorCode == ErrorCode.None) {
			if(msg.m_Result == PurchaseProductResult.OK){				
	
				// The price is deducted locally only for an OK result, before the type-specific
				// updates and before the listener runs, so listeners read the reduced balance.
				GameApp.Instance.SelfData.GoldCoin -= msg.m_Price;
                switch (msg.m_Type)
                {
                    // Writes groupId and resetCount to freedomShop keys -1 and 0, sets the normal
                    // shop deadline, then zeroes keys 1 through 98. A missing field or bad
                    // deadline string throws inside the try and is logged, and the listener is
                    // still called. Writes made before the throw stay.
                    case ProductType.ResetShop:
                        try
                        {
                            PlayerData.Instance.freedomShop[-1] = (int)msg.feedback.GetField("groupId").n;
                            PlayerData.Instance.freedomShop[0] = (int)msg.feedback.GetField("resetCount").n;
                            if ((int)msg.feedback.GetField("resetCount").n == 0)
                            {
                                PlayerData.Instance.freedomShop[100] = (int)msg.feedback.GetField("resetCount").n;
                            }
                            PlayerData.Instance.freedomShop.SetDeadline(PlayerData.FreedomShopType.FreedomShop, DateTimeOffset.Parse(msg.feedback.GetField("deadline").str));
                            foreach (var pair in PlayerData.Instance.freedomShop.GetEnumerator())
                            {
                                if (pair.Key > 0 && pair.Key < 99)
                                    PlayerData.Instance.freedomShop[pair.Key] = 0;
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                        break;
                    // Here feedback is a bare number, not an object. It becomes the reset count at
                    // index msg.param, and the pass count at that index restarts at 0.
                    case ProductType.ResetLevel:
                        PlayerData.Instance.dailyLevelResetCount[msg.param] = (int)msg.feedback.n;
                        PlayerData.Instance.dailyLevelPassCount[msg.param] = 0;
                        break;
                    // Same steps as ResetShop on a separate key range: keys 99 and 100 take
                    // groupId and resetCount, and keys 101 through 198 are zeroed. The normal
                    // range is left untouched.
                    case ProductType.ResetShop_Vip:
                        try
                        {
                            PlayerData.Instance.freedomShop[99] = (int)msg.feedback.GetField("groupId").n;
                            PlayerData.Instance.freedomShop[100] = (int)msg.feedback.GetField("resetCount").n;
                            PlayerData.Instance.freedomShop.SetDeadline(PlayerData.FreedomShopType.VipShop, DateTimeOffset.Parse(msg.feedback.GetField("deadline").str));
                            foreach (var pair in PlayerData.Instance.freedomShop.GetEnumerator())
                            {
                                if (pair.Key > 100&& pair.Key < 199)
                                    PlayerData.Instance.freedomShop[pair.Key] = 0;
                            }
                        }
                        catch(Exception e)
                        {
                            Debug.LogException(e);
                        }
                        break;
                }
            }

            // VIP shop resets go to OnPurchaseProduct_vipShop both on success and on the
            // callback-error path; every other type goes to OnPurchaseProduct.
            if (msg.m_Type == ProductType.ResetShop_Vip)
            {
                Listener.OnPurchaseProduct_vipShop(msg);
            }
            else
            {
                Listener.OnPurchaseProduct(msg);
            }

        } else if (HandleErrorByCallback) {
            if (msg.m_Type == ProductType.ResetShop_Vip)
            {
                Listener.OnPurchaseProduct_vipShop(msg);
            }
            else
            {
                Listener.OnPurchaseProduct(msg);
            }
        } else
            HandleErrors(msg);
    }

	public void GetItemListPurchaseMoney(){
		// The reply goes to the listener without touching local state.
		this._SendMsg(new GetItemListPurchaseMoneyMsg(), new Action<WebService.CWebServiceResult>(this._OnGetItemListPurchaseMoney), true);
	}
	private void _OnGetItemListPurchaseMoney(CWebServiceResult rslt){
		var msg = _ProcessReceiveMsg(rslt) as GetItemListPurchaseMoneyMsg;
		
		if (msg.ErrorCode == ErrorCode.None) {
			Listener.OnGetItemListPurchaseMoney(msg);
		} else if (HandleErrorByCallback) {
			Listener.OnGetItemListPurchaseMoney(msg);
		} else
			HandleErrors(msg);
	}

	// 購買商品
	public void PurchaseMoney(string _sProductID){
		Game.PurchaseMoneyMsg PurchaseMoneyMsg = new Game.PurchaseMoneyMsg();
		PurchaseMoneyMsg.m_sProductID = _sProductID;		
		// Only the product id is sent; no local balance changes here, and the listener receives
		// the reply as is.
		this._SendMsg(PurchaseMoneyMsg, new Action<WebService.CWebServiceResult>(this._OnPurchaseMoney), true);
	}
	private void _OnPurchaseMoney(CWebServiceResult rslt){
		var msg = _ProcessReceiveMsg(rslt) as PurchaseMoneyMsg;
		
		if (msg.ErrorCode == ErrorCode.None) {
			Listener.OnPurchaseMoney(msg);
		} else if (HandleErrorByCallback) {
			Listener.OnPurchaseMoney(msg);
		} else
			HandleErrors(msg);
	}

	/// <summary>
	/// On success ActivityData.StoreEvents is replaced by the reply's list. callback must not be
	/// null, since it is invoked without a check.
	/// </summary>
	public void GetStoreEvents(Action<WebMsg> callback){
		Game.GetStoreEventsMsg GetStoreEventMsg = new Game.GetStoreEventsMsg();
		
		this._SendMsg(GetStoreEventMsg, 
		              (CWebServiceResult rslt) => {
			var msg = _ProcessReceiveMsg(rslt) as GetStoreEventsMsg;
			if (msg.ErrorCode == ErrorCode.None) {
				GameApp.Instance.ActivityData.StoreEvents = msg.m_Events;
				callback(msg);
			} else if (HandleErrorByCallback) {
				callback(msg);
			} else
				HandleErrors(msg);
		}
		, true);
	}
	public void GetStoreEventRecords(Action<WebMsg> callback = null){
		// Uses Send with a WebMsg rather than _SendMsg, and every row of the result table is
		// merged into StoreEventRecords, keyed by eventID and then productID. A repeated pair
		// overwrites the earlier record, and stored entries absent from the reply are kept.
		// Example: rows (E1,P1), (E1,P2), (E1,P1) leave two records under E1, and the later P1 row
		// is the one kept.
		this.Send(new WebMsg("store/getEventRecord", null), 
		                (WebMsg msg) => {
			JsonTable data = new JsonTable(msg.resultJson);
			for (int i = 0; i < data.Count; ++i) {
				StoreEventRecord record = new StoreEventRecord(
					data.Get<string>(i, "eventID"),
					data.Get<string>(i, "productID"),
					data.Get<string>(i, "recordTime")
					);
				// Creates the inner dictionary the first time an event id appears, so the indexed
				// write below never hits a missing key.
				if(!PlayerData.Instance.StoreEventRecords.ContainsKey(record.eventID))
					PlayerData.Instance.StoreEventRecords[record.eventID] = new Dictionary<string, StoreEventRecord>();
				PlayerData.Instance.StoreEventRecords[record.eventID][record.productID] = record;
			}
			if(callback!=null)
				callback(msg);
		}
		, true);
	}

	/// <summary>
	/// On success ActivityData.PrepaidEvents is overwritten with the reply's list.
	/// </summary>
	public void GetPrepaidEvents(Action<WebMsg> callback){
		Game.GetPrepaidEventsMsg GetPrepaidEventsMsg = new Game.GetPrepaidEventsMsg();
		
		this._SendMsg(GetPrepaidEventsMsg, 
		              (CWebServiceResult rslt) => {
			var msg = _ProcessReceiveMsg(rslt) as GetPrepaidEventsMsg;
			if (msg.ErrorCode == ErrorCode.None) {
				GameApp.Instance.ActivityData.PrepaidEvents = msg.m_Events;
				callback(msg);
			} else if (HandleErrorByCallback) {
				callback(msg);
			} else
				HandleErrors(msg);
		}
		, true);
	}
	/// <summary>
	/// Replaces SelfData.PrepaidEventRecords as a whole, whereas GetPrepaidGift updates a single
	/// entry.
	/// </summary>
	public void GetPrepaidEventRecords(Action<WebMsg> callback){
		Game.GetPrepaidEventRecordMsg GetPrepaidEventRecordMsg = new Game.GetPrepaidEventRecordMsg();
		
		this._SendMsg(GetPrepaidEventRecordMsg, 
		              (CWebServiceResult rslt) => {
			var msg = _ProcessReceiveMsg(rslt) as GetPrepaidEventRecordMsg;
			if (msg.ErrorCode == ErrorCode.None) {
					GameApp.Instance.SelfData.PrepaidEventRecords = msg.m_Records;
				callback(msg);
			} else if (HandleErrorByCallback) {
				callback(msg);
			} else
				HandleErrors(msg);
		}
		, true);
	}
	/// <summary>
	/// Sends the event id, gift index and gift count. On success the returned record replaces the
	/// stored one for its event, and a record with an empty eventID leaves the stored records as
	/// they are.
	/// </summary>
	public void GetPrepaidGift(string eventID, int giftIndex, int giftCount){
		Game.GetPrepaidGiftMsg GetPrepaidGiftMsg = new Game.GetPrepaidGiftMsg();
		GetPrepaidGiftMsg.m_eventID = eventID;
		GetPrepaidGiftMsg.m_giftIndex = giftIndex;
		GetPrepaidGiftMsg.m_giftCount = giftCount;
		
		this._SendMsg(GetPrepaidGiftMsg, 
		              (CWebServiceResult rslt) => {
			var msg = _ProcessReceiveMsg(rslt) as GetPrepaidGiftMsg;
			if (msg.ErrorCode == ErrorCode.None) {
				if(!string.IsNullOrEmpty(msg.m_Record.eventID))
					GameApp.Instance.SelfData.PrepaidEventRecords[msg.m_Record.eventID] = msg.m_Record;
				Listener.OnGetPrepaidGift(msg);
			} else if (HandleErrorByCallback) {
				Listener.OnGetPrepaidGift(msg);
			} else
				HandleErrors(msg);
		}
		, true);
	}
	/// <summary>
	/// Only relays the reply to the callback; no local state changes.
	/// </summary>
	public void GatewayFlush(Action<WebMsg> callback) {
		Game.GatewayFlushMsg GatewayFlush = new Game.GatewayFlushMsg();
		this._SendMsg(GatewayFlush,
					  (CWebServiceResult rslt) => {
						var msg = _ProcessReceiveMsg(rslt) as GatewayFlushMsg;
						if (msg.ErrorCode == ErrorCode.None) {
							callback(msg);
						} else if (HandleErrorByCallback) {
							callback(msg);
						} else
						HandleErrors(msg);
					  }, true);
	}

	/// <summary>
	/// Rebuilds the activity table, the activity map and the quest-to-activity index from this
	/// reply alone.
	/// </summary>
	public void GetAvaliableActivities(Action<WebMsg> callback){
		Game.GetActivateActivitiesMsg GetActivateActivitiesMsg = new Game.GetActivateActivitiesMsg();
		
		this._SendMsg(GetActivateActivitiesMsg, 
		              (CWebServiceResult rslt) => {
			var msg = _ProcessReceiveMsg(rslt) as GetActivateActivitiesMsg;
			if (msg.ErrorCode == ErrorCode.None) {


                    // All three collections are cleared first, so activities missing from this
                    // reply disappear locally instead of lingering from an earlier call.
                    CommonData.Instance.ActivityTable.Data.Clear();
                    GameApp.Instance.ActivityData.QuestIDToActivityID.Clear();
                    GameApp.Instance.ActivityData.Activities.Clear();

                    // The table is filled from this reply before the ID loop calls GetInfo on it;
                    // entries sharing an m_ID overwrite one another, and the last one stays.
                    foreach (var info in msg.m_ActivityInfoList)
                    {
                        CommonData.Instance.ActivityTable.Data[info.m_ID] = info;
                    }

                    for (int i = 0; i < msg.m_ActivityIDs.Count; ++i)
                {
                    var ID = msg.m_ActivityIDs[i];
                    // Repeated IDs are skipped, and IDs with no info in the table are dropped
                    // without error.
                    if (!GameApp.Instance.ActivityData.Activities.ContainsKey(ID))
                    {
                        var info = CommonData.Instance.ActivityTable.GetInfo(ID);
                        if (info != null)
                        {
                            var Act = new Activity(info);
                            GameApp.Instance.ActivityData.Activities.Add(ID, Act);
                            // Only ActivityQuest and NewServerGift activities index quests. Each
                            // positive parameter is a quest id that maps to a set, so one quest
                            // can belong to several activities. Example: activities 5 and 7 both
                            // listing quest 12 give QuestIDToActivityID[12] = {5, 7}.
                            if (Act.Info.m_Type == ActivityType.ActivityQuest || Act.Info.m_Type == ActivityType.NewServerGift)
                            {
                                foreach (var questID in Act.Info.m_Parameters)
                                {
                                    if (0 < questID)
                                    {
                                        if (!GameApp.Instance.ActivityData.QuestIDToActivityID.ContainsKey(questID))
                                            GameApp.Instance.ActivityData.QuestIDToActivityID[questID] = new HashSet<int>();
                                        GameApp.Instance.ActivityData.QuestIDToActivityID[questID].Add(Act.Info.m_ID);
                                    }
                                }
                            }
                        }
                    }
                }
                // Expiry times are recomputed only after Activities has been rebuilt; quest data
                // and quest tips are then refreshed before the callback runs.
                GameApp.Instance.ActivityData.UpdateExpiredTime();
                
                CommonData.Instance.QuestTable.UpdateQuest(msg.m_Quest);
                CommonData.Instance.QuestTable.UpdateQuestTip(msg.m_QTip, CommonData.Lang.Count);
                callback(msg);
			} else if (HandleErrorByCallback) {
				callback(msg);
			} else
				HandleErrors(msg);
		}
		, true);
	}
	
	public void GetTimeZoneInfo() {
		Game.TimeZoneMsg GetTimeZoneInfomsg = new Game.TimeZoneMsg();
		// The reply goes straight to the listener; no local state changes.
		this._SendMsg(GetTimeZoneInfomsg, new Action<WebService.CWebServiceResult>(this._OnGetTimeZoneInfo), true);
	}

	private void _OnGetTimeZoneInfo(CWebServiceResult rslt) {
		var msg = _ProcessReceiveMsg(rslt) as TimeZoneMsg;
		if (msg.ErrorCode == ErrorCode.None) {
			Listener.OnGetTimeZoneInfo(msg);
		} else if (HandleErrorByCallback) {
			Listener.OnGetTimeZoneInfo(msg);
		} else
			HandleErrors(msg);
	}

	//--- 異次空間購買完成後送去伺服器 ---
	public void buy_gifteventIAP(int questid){
		// The quest id is the only field set; the reply goes straight to the listener.
		Game.buy_gifteventIAP buy_gifteventIAPmsg = new Game.buy_gifteventIAP();
		buy_gifteventIAPmsg._questid = questid;
		this._SendMsg(buy_gifteventIAPmsg, new Action<WebService.CWebServiceResult>(this._Onbuy_gifteventIAP), true);
	}
	public void _Onbuy_gifteventIAP(CWebServiceResult rslt){
		var msg = _ProcessReceiveMsg(rslt) as buy_gifteventIAP;
		if (msg.ErrorCode == ErrorCode.None) {
			Listener.Onbuy_gifteventIAP(msg);
		} else if (HandleErrorByCallback) {
			Listener.Onbuy_gifteventIAP(msg);
		} else
			HandleErrors(msg);
	}

	// 接受官網獎勵
	public void GetPromoCodeReward(string _sPromoCode){
		// The promo code is the only field set; the listener gets the reply without local state
		// changes.
		Game.PromoCodeRedeemMsg PromoCodeRedeemMsg = new Game.PromoCodeRedeemMsg();
		PromoCodeRedeemMsg.m_sPromoCode = _sPromoCode;		
		this._SendMsg(PromoCodeRedeemMsg, new Action<WebService.CWebServiceResult>(this._OnGetPromoCodeReward), true);
	}
	private void _OnGetPromoCodeReward(CWebServiceResult rslt){
		var msg = _ProcessReceiveMsg(rslt) as PromoCodeRedeemMsg;
		
		if (msg.ErrorCode == ErrorCode.None) {
			Listener.OnRedeemReward(msg);
		} else if (HandleErrorByCallback) {
			Listener.OnRedeemReward(msg);
		} else
			HandleErrors(msg);
	}

	// 官網登入官網紀錄
	public void GetPromoCode(string _sActivity){
		// The activity string is the only field set; the reply is relayed to the listener.
		Game.GetPromoCodeMsg GetPromoCodeMsg = new Game.GetPromoCodeMsg();
		GetPromoCodeMsg.m_sActivity = _sActivity;
		this._SendMsg(GetPromoCodeMsg, new Action<WebService.CWebServiceResult>(this._OnGetPromoCode), true);
	}
	private void _OnGetPromoCode(CWebServiceResult rslt){
		var msg = _ProcessReceiveMsg(rslt) as GetPromoCodeMsg;
		if (msg.ErrorCode == ErrorCode.None) {
			Listener.OnGetPromoCode(msg);
		} else if (HandleErrorByCallback) {
			Listener.OnGetPromoCode(msg);
		} else
			HandleErrors(msg);
	}

	public void GetPromoReward(string _sActivityID){
		// The activity id is the only field set; the reply is relayed to the listener.
		Game.GetPromoReward GetPromoReward = new Game.GetPromoReward();
		GetPromoReward.m_sActivityID = _sActivityID;
		this._SendMsg(GetPromoReward, new Action<WebService.CWebServiceResult>(this._OnGetPromoReward), true);
	}
	private void _OnGetPromoReward(CWebServiceResult rslt){
		var msg = _ProcessReceiveMsg(rslt) as GetPromoReward;
		
		if (msg.ErrorCode == ErrorCode.None) {
			Listener.OnGetPromoReward(msg);
		} else if (HandleErrorByCallback) {
			Listener.OnGetPromoReward(msg);
		} else
			HandleErrors(msg);
	}

	public void GetSettings(Action<WebMsg> callback){
		Game.GetSettings GetSettingsMsg = new Game.GetSettings();
		
		this._SendMsg(GetSettingsMsg, 
		              (CWebServiceResult rslt) => {
			var msg = _ProcessReceiveMsg(rslt) as GetSettings;
			if (msg.ErrorCode == ErrorCode.None) {
				// Keeps the whole reply JSON as DBGameSettings and also copies the single settings
				// into SelfData and ActivityData, all before the callback runs.
				GameApp.Instance.SelfData.DBGameSettings= new CJsonValue(msg.resultJson);
				GameApp.Instance.SelfData.Flags = msg.m_Flags;
				GameApp.Instance.SelfData.OfficialWebsite = msg.m_OfficialWebsite;
				GameApp.Instance.SelfData.NightNotificationStartTime = msg.m_NightNotificationStartTime;
				GameApp.Instance.SelfData.NightNotificationEndTime = msg.m_NightNotificationEndTime;
				GameApp.Instance.SelfData.WakeupStarLimit = msg.m_WakeupStarLimit;
				GameApp.Instance.SelfData.WakeupQualityRequire = msg.m_WakeupQualityRequire;
				GameApp.Instance.SelfData.WakeupLvRequire = msg.m_WakeupLvRequire;
                GameApp.Instance.ActivityData.FBFeedContent = msg.m_FBFeedContent;
                					
				callback(msg);
			} else if (HandleErrorByCallback) {
				callback(msg);
			} else
				HandleErrors(msg);
		}
		, true);
	}

	//公告
	public void GetBulletins(string lang, string platform, Action<WebMsg> callback) {
		// On success the reply's bulletins replace ActivityData.Bulletins.
		Game.GetBulletinsMsg msg = new Game.GetBulletinsMsg();
		msg.m_Language = lang;
		msg.m_Platform = platform;

		this._SendMsg(msg, 
		              (CWebServiceResult rslt) => {
			var resultMsg = _ProcessReceiveMsg(rslt) as GetBulletinsMsg;
			if (resultMsg.ErrorCode == ErrorCode.None) {
				GameApp.Instance.ActivityData.Bulletins = resultMsg.m_Bulletins;
				callback(resultMsg);
			} else if (HandleErrorByCallback) {
				callback(resultMsg);
			} else
				HandleErrors(resultMsg);
		}
		, true);
	}

	public void GetBulletins(Action<WebMsg> callback) {
		// Takes the language from CommonData.lang and the platform from
		// OnlineAnnouncement.Platform.
		GetBulletins(CommonData.lang.ToString(), OnlineAnnouncement.Platform, callback);
	}

	private void _OnGetBulletins(CWebServiceResult rslt) {
		var msg = _ProcessReceiveMsg(rslt) as GetBulletinsMsg;
		if (msg.ErrorCode == ErrorCode.None) {
			Listener.OnGetBulletins(msg);
		} else if (HandleErrorByCallback) {
			Listener.OnGetBulletins(msg);
		} else
			HandleErrors(msg);
	}

    public void GetGameBulletins(string lang, string platform, Action<WebMsg> callback) {
        Game.GetBulletinsMsg msg = new Game.GetBulletinsMsg();
        // Differs from GetBulletins only in setting the message option to CWebService.Option.None
        // and in storing the result in GameBulletins, so the two bulletin lists are kept apart.
        msg.option = CWebService.Option.None;

        msg.m_Language = lang;
        msg.m_Platform = platform;

        this._SendMsg(msg,
                      (CWebServiceResult rslt) => {
                          var resultMsg = _ProcessReceiveMsg(rslt) as GetBulletinsMsg;
                          if (resultMsg.ErrorCode == ErrorCode.None) {
                              GameApp.Instance.ActivityData.GameBulletins = resultMsg.m_Bulletins;
                              callback(resultMsg);
                          } else if (HandleErrorByCallback) {
                              callback(resultMsg);
                          } else
                              HandleErrors(resultMsg);
                      }
                      , true);
    }

    public void GetGameBulletins(Action<WebMsg> callback) {
        // Takes its defaults the same way as the bulletin overload.
        GetGameBulletins(CommonData.lang.ToString(), OnlineAnnouncement.Platform, callback);
    }

    private void _OnGetGameBulletins(CWebServiceResult rslt) {
        var msg = _ProcessReceiveMsg(rslt) as GetBulletinsMsg;
        if (msg.ErrorCode == ErrorCode.None) {
            Listener.OnGetGameBulletins(msg);
        } else if (HandleErrorByCallback) {
            Listener.OnGetGameBulletins(msg);
        } else
            HandleErrors(msg);
    }

	//--- 咖啡歲月 ---
	public void Event_ACupOfCoffee(Action<WebMsg> callback) {
		Game.Event_ACupOfCoffee msg = new Game.Event_ACupOfCoffee();
		
		this._SendMsg(msg, 
		              (CWebServiceResult rslt) => {
			var resultMsg = _ProcessReceiveMsg(rslt) as Event_ACupOfCoffee;
			if (resultMsg.ErrorCode == ErrorCode.None) {
				// Stores the reply's EventEnable flag on GameApp.Instance before the callback
				// runs.
				GameApp.Instance.Event_ACupOfCoffee = resultMsg.EventEnable;
				
				callback(resultMsg);
			} else if (HandleErrorByCallback) {
				callback(resultMsg);
			} else
				HandleErrors(resultMsg);
		}
		, true);
	}
	// 回報接收體力
	public void Receive_ACupOfCoffee() {
		Game.Receive_ACupOfCoffee msg = new Game.Receive_ACupOfCoffee();
		
		// Only the request is sent; the listener gets the reply and no local state changes.
		this._SendMsg(msg, new Action<WebService.CWebServiceResult>(this._OnReceive_ACupOfCoffee), true);
	}
	private void _OnReceive_ACupOfCoffee(CWebServiceResult rslt) {
		var msg = _ProcessReceiveMsg(rslt) as Receive_ACupOfCoffee;
		if (msg.ErrorCode == ErrorCode.None) {
			Listener.OnReceive_ACupOfCoffee(msg);
		} else if (HandleErrorByCallback) {
			Listener.OnReceive_ACupOfCoffee(msg);
		} else
			HandleErrors(msg);
	}

	//Guild============================================================================
	public void ContentGuildName(string guildname){
		Game.ContentGuildName _contentguildname = new Game.ContentGuildName();
		// Only the proposed name is sent; the listener reads the outcome from the reply.
		_contentguildname._GuildName = guildname;
		this._SendMsg(_contentguildname, new Action<WebService.CWebServiceResult>(this._OnContentGuildName), true);
	}
	public void _OnContentGuildName(CWebServiceResult rslt){
		var msg = _ProcessReceiveMsg(rslt) as ContentGuildName;
		if (msg.ErrorCode == ErrorCode.None) {
			Listener.OnContentGuildName(msg);
		} else if (HandleErrorByCallback) {
			Listener.OnContentGuildName(msg);
		} else
			HandleErrors(msg);
	}
	public void CreateNewGuild(string guildname,string flagup,string flagmid,string flagdown){
		Game.CreateGuild _cguild = new CreateGuild();
		_cguild._guildname = guildname;
		_cguild._flagup = flagup;
		_cguild._flagmid = flagmid;
		_cguild._flagdown = flagdown;
		// The name and the three flag parts go in the request; local guild state is set only in
		// the reply handler.
		this._SendMsg(_cguild, new Action<WebService.CWebServiceResult>(this._OnCreateNewGuild), true);
	}
	public void _OnCreateNewGuild(CWebServiceResult rslt){
		var msg = _ProcessReceiveMsg(rslt) as CreateGuild;
		// Logs the _result flag for every reply, whatever the error code.
		UnityEngine.Debug.Log("msg_result:" + msg._result);
		// Success needs both ErrorCode.None and _result true. Then a Guild is built from the
		// returned ID, name and flags, with the current player added as its Master, and stored in
		// SelfData.GuildData before the listener runs.
		if (msg.ErrorCode == ErrorCode.None && msg._result) {
			GuildMemberState _masterstate = new GuildMemberState(GameApp.Instance.SelfData.Account,GameApp.Instance.SelfData.Name,msg._jsString.GetField("Name").str,GuildJob.Master);
			Guild _newguild = new Guild(_masterstate.GetAccountID,msg._jsString.GetField("ID").l,msg._jsString.GetField("Name").str,msg._jsString.GetField("FlagUp").str,msg._jsString.GetField("FlagMid").str,msg._jsString.GetField("FlagDown").str);
			_newguild.AddNewMember(_masterstate);
			GameApp.Instance.SelfData.GuildData = _newguild;
			Listener.OnCreateNewGuild(msg);
		} else if (HandleErrorByCallback) {
			Listener.OnCreateNewGuild(msg);
		} else if(!msg._result)
			Listener.OnCreateNewGuild(msg);
		else
			HandleErrors(msg);
	}
	public void GetGuildData() {
		Game.GetGuildData msg = new Game.GetGuildData();

		// The reply is handled by _OnGetGuildData; nothing local changes here.
		this._SendMsg(msg, new Action<WebService.CWebServiceResult>(this._OnGetGuildData), true);
	}

}
