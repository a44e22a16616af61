/*
 * Defines the store and purchase web messages. Some write request fields in WriteMode and read the
 * response through the GUtJsSerializer. Others override Read and walk a CJsonValue made of lists
 * and dictionaries. The verify messages pack store-specific receipt data as JSON, encode it as
 * UTF-8 and then Base64 into m_Data, and name the store in m_sStoreName; their responses return
 * counts, product and event ids and an optional card. The product-list messages turn JSON entries
 * into AppStore.Product and skip and log any entry with a field that cannot be read, while the
 * prepaid-event messages map numbered keys into six-element lists.
 */
using UnityEngine;
using System;
using MiniJSON;
using GLib;
using System.Collections.Generic;

namespace Game
{
    //items in app store
    public class AppStoreProductsMsg : WebMsg
    {
        /// <summary>
        /// Keyed by PaymentKind; after a read, every kind from AppStore up to integer value 11 has
        /// a list, which may be empty.
        /// </summary>
        public Dictionary<PaymentKind, List<AppStore.Product>> m_mapProductList;

        public AppStoreProductsMsg()
            : base("store/itemlist", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                JSONObject k = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("list", ref k);
                m_mapProductList = new Dictionary<PaymentKind, List<AppStore.Product>>();
                // Empty lists are created in advance for each PaymentKind from AppStore through
                // integer value 11, so those kinds can be looked up directly; the loop relies on
                // the enum's integer order.
                for (PaymentKind i = PaymentKind.AppStore; (int)i < 12; ++i)
                {
                    m_mapProductList.Add(i, new List<AppStore.Product>());
                }
                GUtJsSerializeRead temp = new GUtJsSerializeRead();
                foreach (JSONObject jsonProduct in k.list)
                {
                    string id = string.Empty;
                    string icon = string.Empty;
                    int number = 0;
                    int price = 0;
                    int type = -1;
                    JSONObject p = new JSONObject();
                    temp.JsonData = jsonProduct;
                    // All six fields must read successfully. Because && short-circuits, the first
                    // field that fails stops the reading and the product is dropped with a warning
                    // that prints whatever id was read.
                    if (temp.Serialize("ProductID", ref id)
                        && temp.Serialize("number", ref number)
                        && temp.Serialize("price", ref price)
                        && temp.Serialize("type", ref type)
                        && temp.Serialize("icon", ref icon)
						&& temp.Serialize("property", ref p)
                        )
                    {
                        List<AppStore.Product> l;
                        // A type outside the ranges created in advance, such as 15, gets its own
                        // list added here instead of being dropped.
                        if (!m_mapProductList.TryGetValue((PaymentKind)type, out l))
                        {
                            l = new List<AppStore.Product>();
                            m_mapProductList.Add((PaymentKind)type, l);
                        }
                        // The product properties are kept as the JSON text of the "property"
                        // object.
                        l.Add(new AppStore.Product(id, number, price, (PaymentKind)type, icon, p.ToString()));
                    }
                    else
                    {
                        Debug.LogWarning("A product failed to serialize!!! id:" + id.ToString());
                    }
                }
            }
            return true;
        }
    }

    //verify iap return
    public class VerifyIAPMsg : WebMsg
    {
        public long m_TimeStamp;
        public string m_Data = string.Empty;
        /// <summary>
        /// Defaults to "apple"; each Setup method below replaces it and fills m_Data for its own
        /// store.
        /// </summary>
        public string m_sStoreName = "apple";
        public string m_sign = string.Empty;
        public bool m_Success;
        public int m_Number;
        public string m_ProductID = string.Empty;
        public string m_EventID = string.Empty;
        public int m_BasicNum;
        public string deadline;
        public int m_GrowthFund;
        public Card m_Item;
        public VerifyIAPMsg()
            : base("store/verify", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                // The request carries the timestamp, the Base64 payload under "code", the store
                // name and the signature; no Setup method here sets m_TimeStamp, so the caller
                // must set it.
                serializer.Serialize("timeStamp", ref m_TimeStamp);
                serializer.Serialize("code", ref m_Data);
                serializer.Serialize("storeName", ref m_sStoreName);
                serializer.Serialize("sign", ref m_sign);
            }
            else
            {
                // Success, product id and event id are reset before reading; the numeric fields
                // and deadline are not.
                m_Success = false;
                serializer.Serialize("success", ref m_Success);
                serializer.Serialize("number", ref m_Number);
                m_ProductID = string.Empty;
                serializer.Serialize("productID", ref m_ProductID);
                m_EventID = string.Empty;
                serializer.Serialize("eventID", ref m_EventID);
                serializer.Serialize("basicNum", ref m_BasicNum);
                serializer.Serialize("deadline", ref deadline);
                serializer.Serialize("growth_fund", ref m_GrowthFund);
                // card is optional, and m_Item is set only when card is present; otherwise it
                // keeps its earlier value.
                JSONObject o = null;
                serializer.Serialize("card", ref o);
                if (o != null)
                {
                    GUtJsSerializeRead temp = new GUtJsSerializeRead();
                    temp.JsonData = o;
                    m_Item = MsgHelper.SerializeCard(temp);
                }
            }
            return true;
        }

        /// <summary>
        /// For Google Play the raw data string is not wrapped in JSON; it is UTF-8 encoded and
        /// Base64'd as it stands, and sign is passed through unchanged.
        /// </summary>
        public void SetupGooglePlay(string data, string sign)
        {
            m_sStoreName = "googleplay";

            m_Data = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(data));
            m_sign = sign;
        }

        /// <summary>
        /// Builds {"productId":pid,"transID":tid} with MiniJSON and Base64-encodes its UTF-8 bytes;
        /// m_sign is left unchanged.
        /// </summary>
        public void SetupTWM(string tid, string pid)
        {
            Dictionary<string, string> j = new Dictionary<string, string>();
            j.Add("productId", pid);
            j.Add("transID", tid);
            string str = MiniJSON.Json.Serialize(j);

            m_sStoreName = "twm";
            m_Data = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// Uses the same payload scheme with four keys, and sandbox is sent as a string.
        /// </summary>
        public void SetupCHT(string tid, string pid, string authReceipt, string sandbox)
        {
            Dictionary<string, string> j = new Dictionary<string, string>();
            j.Add("productId", pid);
            j.Add("transID", tid);
            j.Add("authReceipt", authReceipt);
            j.Add("sandbox", sandbox);
            string str = MiniJSON.Json.Serialize(j);

            m_sStoreName = "cht";
            m_Data = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// Adds mode and appid to the payload and also sets the signature.
        /// </summary>
        public void SetupTStore(string txid, string pid, string appid, string sign, string mode)
        {
            Dictionary<string, string> j = new Dictionary<string, string>();
            j.Add("mode", mode);
            j.Add("productId", pid);
            j.Add("txid", txid);
            j.Add("appid", appid);
            string str = MiniJSON.Json.Serialize(j);

            m_sStoreName = "tstore";
            m_Data = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
            m_sign = sign;
        }

        public void SetupEditor(System.Collections.Generic.Dictionary<string, string> data)
        {
            // The dictionary is copied so that removing the "store" key does not change the
            // caller's dictionary; the remaining pairs become the payload.
            System.Collections.Generic.Dictionary<string, string> copy = new System.Collections.Generic.Dictionary<string, string>(data);
            copy.Remove("store");
            m_sStoreName = "editor";
            string str = MiniJSON.Json.Serialize(copy);
            m_Data = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
        }
    }
	
	//verify iap return for giftpackage
	public class VerifyIAPMsgForGiftPackage : VerifyIAPMsg
	{
		/// <summary>
		/// reward_card_equip starts as null and js as an empty array; the response fills both as
		/// raw JSON.
		/// </summary>
		public JSONObject reward_card_equip=null;
		public string m_selectPackage = string.Empty;
		public JSONObject js = new JSONObject(JSONObject.Type.ARRAY);
		public VerifyIAPMsgForGiftPackage()
            : base() { }
		
		/// <summary>
		/// The request is the base request plus selectPackage. The response reads the same scalar
		/// fields as the base but keeps packageItem and equipCards as raw JSON and parses no card,
		/// so this class never sets m_Item.
		/// </summary>
		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
				serializer.Serialize("timeStamp", ref m_TimeStamp);
				serializer.Serialize("code", ref m_Data);
				serializer.Serialize("storeName", ref m_sStoreName);
				serializer.Serialize("sign", ref m_sign);
				serializer.Serialize("selectPackage", ref m_selectPackage);
			}
			else
			{
				m_Success = false;
				serializer.Serialize("success", ref m_Success);
				serializer.Serialize("number", ref m_Number);
				m_ProductID = string.Empty;
				serializer.Serialize("productID", ref m_ProductID);
				m_EventID = string.Empty;
				serializer.Serialize("eventID", ref m_EventID);
				serializer.Serialize("basicNum", ref m_BasicNum);
				serializer.Serialize("deadline", ref deadline);
				serializer.Serialize("growth_fund", ref m_GrowthFund);
				serializer.Serialize("packageItem", ref js);
				serializer.Serialize("equipCards", ref reward_card_equip);
			}
			return true;
		}
	}
	
    //purchase product
    public class PurchaseProductMsg : WebMsg
    {
        public ProductType m_Type;
        public int m_Price;
        public int param;
        public JSONObject feedback;
        public PurchaseProductResult m_Result = PurchaseProductResult.Error;

        public PurchaseProductMsg()
            : base("store/purchaseProduct", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                // The enum is sent as its integer value.
                int t = (int)m_Type;
                serializer.Serialize("type", ref t);
                serializer.Serialize("param", ref param);
            }
            else
            {
                // Error and None are the fallbacks passed to ReadEnum, and feedback is kept as raw
                // JSON.
                m_Result = MsgHelper.ReadEnum<PurchaseProductResult>(serializer, "result", PurchaseProductResult.Error);
                m_Type = MsgHelper.ReadEnum<ProductType>(serializer, "type", ProductType.None);
                serializer.Serialize("price", ref m_Price);
                serializer.Serialize("feedback", ref feedback);
            }
            return true;
        }
    }

    //items in money shop
    public class GetItemListPurchaseMoneyMsg : WebMsg
    {
        public List<AppStore.Product> m_ProductList;

        public GetItemListPurchaseMoneyMsg()
            : base("store/itemListPurchaseMoney", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                JSONObject k = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("list", ref k);
                // Parses the same way as the store item list, but only four fields are needed;
                // each product gets PaymentKind.None and an empty "{}" property object.
                m_ProductList = new List<AppStore.Product>(k.list.Count);
                GUtJsSerializeRead temp = new GUtJsSerializeRead();
                foreach (JSONObject jsonCard in k.list)
                {
                    string id = string.Empty;
                    string icon = string.Empty;
                    int number = 0;
                    int price = 0;
                    temp.JsonData = jsonCard;
                    if (temp.Serialize("ProductID", ref id)
                        && temp.Serialize("number", ref number)
                        && temp.Serialize("price", ref price)
                        && temp.Serialize("icon", ref icon)
                        )
                    {
                        m_ProductList.Add(new AppStore.Product(id, number, price, PaymentKind.None, icon, "{}"));
                    }
                    else
                    {
                        Debug.LogWarning("A money shop product failed to serialize!!! id:" + id.ToString());
                    }
                }
            }
            return true;
        }
    }

    //purchase money
    public class PurchaseMoneyMsg : WebMsg
    {
        public int m_Type;
        public int m_Price;
        public long m_Number;
        public PurchaseMoneyResult m_Result = PurchaseMoneyResult.Error;
        public string m_sProductID = string.Empty;
        public PurchaseMoneyMsg()
            : base("store/purchaseMoney", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("productId", ref m_sProductID);
            }
            else
            {
                m_Result = MsgHelper.ReadEnum<PurchaseMoneyResult>(serializer, "result", PurchaseMoneyResult.Error);
                // All output fields are cleared before reading, so each response starts from empty
                // and zero values.
                m_sProductID = string.Empty;
                m_Type = 0;
                m_Number = 0;
                m_Price = 0;
                serializer.Serialize("productId", ref m_sProductID);
                serializer.Serialize("type", ref m_Type);
                serializer.Serialize("number", ref m_Number);
                serializer.Serialize("price", ref m_Price);
            }
            return true;
        }
    }

    //store events
    public class GetStoreEventsMsg : WebMsg
    {
        public List<StoreEvent> m_Events;
        public GetStoreEventsMsg()
            : base("store/getEvents", null)
        {
            // The list is non-null and empty until Read runs.
            m_Events = new List<StoreEvent>(0);
        }

        /// <summary>
        /// Returns true to go with the Read(CJsonValue) override below.
        /// </summary>
        public override bool UseJsonValue { get { return true; } }
        public override bool Read(CJsonValue value)
        {
            // The top-level value must be a list of dictionaries. foreach casts each element, so
            // any other element type throws InvalidCastException, and a missing key throws
            // KeyNotFoundException.
            List<object> list = value.GetList();
            m_Events = new List<StoreEvent>(list.Count);
            foreach (Dictionary<string, object> dict in list)
            {
                StoreEvent se = new StoreEvent();
                se.id = dict["eventID"] as string;
                // kind and ratio accept any value that Convert can handle, such as 2 or "2", and a
                // null becomes 0.
                se.kind = (StoreEvent.Kind)Convert.ToInt32(dict["kind"]);
                se.ratio = Convert.ToDouble(dict["ratio"]);
                // When parsing fails the time is left at default(DateTimeOffset); a value that is
                // not a string becomes null through as, and TryParse rejects it.
                DateTimeOffset.TryParse(dict["start_time"] as string, out se.startTime);
                DateTimeOffset.TryParse(dict["end_time"] as string, out se.endTime);
                m_Events.Add(se);
            }
            return true;
        }
    }

    public class GatewayFlushMsg : WebMsg
    {
        public bool result;
        public int totalCoin;
        public GatewayFlushMsg()
            : base("store/gatewayFlush", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                // Both values are cleared, so result is false and totalCoin is 0 unless the
                // response supplies them.
                result = false;
                totalCoin = 0;
                serializer.Serialize("result", ref result);
                serializer.Serialize("totalCoin", ref totalCoin);
            }
            return true;
        }
    }

    public class GetPrepaidEventsMsg : WebMsg
    {
        public List<PrepaidEvent> m_Events;
        public GetPrepaidEventsMsg()
            : base("store/gatPrepaidEvent", null)
        {
            m_Events = new List<PrepaidEvent>(0);
        }
        
        public override bool UseJsonValue { get { return true; } }
        public override bool Read(CJsonValue value)
        {
            List<object> list = value.GetList();
            m_Events = new List<PrepaidEvent>(list.Count);
            foreach (Dictionary<string, object> dict in list)
            {
                PrepaidEvent prepaidEvent = new PrepaidEvent();
                prepaidEvent.id = dict["eventID"] as string;
                DateTimeOffset.TryParse(dict["start_time"] as string, out prepaidEvent.startTime);
                DateTimeOffset.TryParse(dict["end_time"] as string, out prepaidEvent.endTime);
                //节点
                const string threshold = "threshold";
                prepaidEvent.thresholds = new List<int>();
                // Reads exactly six keys, threshold1 to threshold6; each one must exist or the
                // indexer throws.
                for (int i = 1; i <= 6; ++i)
                {
                    int th = Convert.ToInt32(dict[threshold + i.ToString()]);
                    prepaidEvent.thresholds.Add(th);
                }
                //奖品
                prepaidEvent.rewards = new List<List<PrepaidReward>>();
                // One reward bucket is made per threshold, so rewards always has six buckets in
                // threshold order.
                for (int i = 0; i < prepaidEvent.thresholds.Count; ++i)
                {
                    prepaidEvent.rewards.Add(new List<PrepaidReward>());
                }

                // rewards must be a List<object> of dictionaries, or the cast throws.
                List<object> rewardlist = (List<object>)dict["rewards"];
                foreach (Dictionary<string, object> d in rewardlist)
                {
                    PrepaidReward reward = new PrepaidReward();
                    reward.thresholdIndex = Convert.ToInt32(d["BelongThresholdIndex"]);
                    reward.senderID = Convert.ToInt32(d["SenderID"]);
                    reward.receiverID = Convert.ToInt32(d["ReceiverID"]);
                    reward.title = d["Title"] as string;
                    reward.context = d["Context"] as string;
                    reward.attchmentKind = (AttachmentKind)Convert.ToInt32(d["AttachmentType"]);
                    reward.attchmentID = Convert.ToInt32(d["AttachmentID"]);
                    reward.attchmentAmount = Convert.ToInt32(d["AttachmentAmount"]);
                    // BelongThresholdIndex is 1-based, so index 3 lands in rewards[2]; a value of
                    // 0, a negative value or one above 6 is dropped without notice.
                    if (reward.thresholdIndex - 1 >= 0 && reward.thresholdIndex - 1 < prepaidEvent.rewards.Count)
                    {
                        prepaidEvent.rewards[reward.thresholdIndex - 1].Add(reward);
                    }
                }
                m_Events.Add(prepaidEvent);
            }
            return true;
        }
    }

    public class GetPrepaidEventRecordMsg : WebMsg
    {
        public Dictionary<string, PrepaidEventRecord> m_Records;
        public GetPrepaidEventRecordMsg()
            : base("store/getPrepaidRecord", null)
        {
            m_Records = new Dictionary<string, PrepaidEventRecord>();
        }
        
        public override bool UseJsonValue { get { return true; } }
        public override bool Read(CJsonValue value)
        {
            List<object> list = value.GetList();
            // The dictionary is rebuilt on every Read and keyed by eventID.
            m_Records = new Dictionary<string, PrepaidEventRecord>();
            foreach (Dictionary<string, object> dict in list)
            {
                PrepaidEventRecord record = new PrepaidEventRecord();
                record.eventID = dict["eventID"] as string;
                record.goldPrepaid = Convert.ToInt32(dict["goldPrepaid"]);
                const string giftRecord = "giftRecord";
                record.giftRecords = new List<int>();
                // Reads giftRecord1 to giftRecord6 in order, so giftRecords[0] comes from
                // giftRecord1.
                for (int i = 1; i <= 6; ++i)
                {
                    int th = Convert.ToInt32(dict[giftRecord + i.ToString()]);
                    record.giftRecords.Add(th);
                }
                // Dictionary.Add throws ArgumentException on a duplicate eventID and
                // ArgumentNullException on a null one.
                m_Records.Add(record.eventID, record);
            }
            return true;
        }
    }

    public class GetPrepaidGiftMsg : WebMsg
    {
        public string m_eventID = string.Empty;
        /// <summary>
        /// Stays at -1 until the caller picks a gift.
        /// </summary>
        public int m_giftIndex = -1;
        public int m_giftCount;
        public PrepaidEventRecord m_Record;
        public GetPrepaidGiftMsg()
            : base("store/getPrepaidGift", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("eventID", ref m_eventID);
                serializer.Serialize("giftIndex", ref m_giftIndex);
                serializer.Serialize("count", ref m_giftCount);
            }
            else
            {
                // The response builds a fresh record rather than updating an existing one.
                m_Record = new PrepaidEventRecord();
                serializer.Serialize("eventID", ref m_Record.eventID);
                serializer.Serialize("goldPrepaid", ref m_Record.goldPrepaid);
                JSONObject js = new JSONObject();
                serializer.Serialize("giftRecordList", ref js);
                // The values are copied only when the array exists and its length matches the
                // record's giftRecords count; otherwise giftRecords keeps its constructed values.
                // Each element's JSON text is converted, so 2 becomes "2" and then 2.
                if (js.list != null && js.list.Count == m_Record.giftRecords.Count)
                {
                    for (int i = 0; i < m_Record.giftRecords.Count; ++i)
                    {
                        m_Record.giftRecords[i] = Convert.ToInt32(js.list[i].ToString());
                    }
                }
            }
            return true;
        }
    }

    public class VerifyFeedbackMsg : WebMsg
    {
        /// <summary>
        /// These are the status codes read from the response's "status" key.
        /// </summary>
        public enum Result
        {
            Succeed = 0,
            Wait = 1,
            Failed = 2,
            Already = 3,
            UnknowFault = 4,
        }
        public long m_TimeStamp;
        public string m_Data = string.Empty;
        public string m_sStoreName = string.Empty;
        public string m_sign = string.Empty;

        public Result m_Result = Result.UnknowFault;
        public int m_Number;
        public string m_ProductID = string.Empty;
        public int m_BasicNum;
        public int m_GoldCoins;
        public Card m_Item;
        public int m_PayWayId = -1;
        public string m_Deadline = string.Empty;
        public string m_EventID = string.Empty;
        public int m_GrowthFund;
		public JSONObject js= new JSONObject(JSONObject.Type.ARRAY);
        public VerifyFeedbackMsg()
            : base("store/verifyFeedback", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("timeStamp", ref m_TimeStamp);
                serializer.Serialize("code", ref m_Data);
                serializer.Serialize("storeName", ref m_sStoreName);
                serializer.Serialize("sign", ref m_sign);
            }
            else
            {
                // s starts as UnknowFault (4). The cast accepts any int, so an unknown code such
                // as 9 gives an unnamed Result value instead of an error.
                int s = (int)Result.UnknowFault;
                serializer.Serialize("status", ref s);
                m_Result = (Result)s;
                serializer.Serialize("number", ref m_Number);
                serializer.Serialize("goldcoins", ref m_GoldCoins);
                m_ProductID = string.Empty;
                serializer.Serialize("productID", ref m_ProductID);
                serializer.Serialize("basicNum", ref m_BasicNum);
                serializer.Serialize("payWayId", ref m_PayWayId);
                serializer.Serialize("deadline", ref m_Deadline);
                serializer.Serialize("eventID", ref m_EventID);
                serializer.Serialize("growth_fund", ref m_GrowthFund);
				// packageItem is kept as raw JSON, and card is converted to m_Item only when it is
				// present.
				serializer.Serialize("packageItem", ref js);
                JSONObject o = null;
                serializer.Serialize("card", ref o);
                if (o != null)
                {
                    GUtJsSerializeRead temp = new GUtJsSerializeRead();
                    temp.JsonData = o;
                    m_Item = MsgHelper.SerializeCard(temp);
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the same Base64-of-UTF-8-JSON payload as VerifyIAPMsg; payWayId goes out as a
        /// string inside the payload, while m_PayWayId is read back as an int.
        /// </summary>
        public void SetupUC(string orderId, string orderAmount, string payWayId, string payWayName, string mode)
        {
            Dictionary<string, string> j = new Dictionary<string, string>();
            j.Add("mode", mode);
            j.Add("orderId", orderId);
            j.Add("orderAmount", orderAmount);
            j.Add("payWayId", payWayId);
            j.Add("payWayName", payWayName);
            string str = MiniJSON.Json.Serialize(j);

            m_sStoreName = "uc";
            m_Data = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// Serializes the caller's map as it stands under the store name QuickSDK; Setup below does
        /// the same for any store name.
        /// </summary>
        public void SetupQuickSDK(Dictionary<string, string> mapJs)
        {
            m_sStoreName = "QuickSDK";
            m_Data = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mapJs)));
        }

        public void Setup(string storeName, Dictionary<string, string> mapJs)
        {
            m_sStoreName = storeName;
            m_Data = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(mapJs)));
        }
    }

     //向服务器发送索取推广奖励的请求(主要是为了得到当前玩家对推广者的推广奖励是否领取，没有领取则领取)
    public class GetPromotionGiftMsg : WebMsg
    {
        public string m_Platform = string.Empty;

        public GetPromotionGiftMsg()
            : base("player/getPromotionGift", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                // The request only sends target_platform, and the response is not read.
                serializer.Serialize("target_platform", ref m_Platform);
            }
            else
            {
            }
            return true;
        }
    }

     //向服务器发送索取时间的  (主要用来每天同步时间测试)
    public class GetTimeNow : WebMsg
    {

        /// <summary>
        /// Has no fields or Serialize override; only the endpoint is set.
        /// </summary>
        public GetTimeNow()
            : base("player/getTimeNow", null) { }
    }

    //online gift
    public class GetOnlineGiftMsg : WebMsg
    {
        public int m_Index = -1;
        public int m_Index_Vip = -1;
        public int m_Index_Treasure = 0;
        public int m_cycle = 0;
        public string m_Period = string.Empty;
        //获取在线奖励的时间戳
        public long m_Timestamp;
        public List<OnlineGift> m_GiftList;
        public bool m_NewGot;
        public bool m_VipDouble;
        public bool m_ShowVipExtra;
        public List<object> gainList;
        public List<object> gainList_vipDouble;

        public GetOnlineGiftMsg()
            : base("player/getOnlineGift", null) { }

        /// <summary>
        /// "rewards" is a list of string lists, one per gift, and each inner list is passed to
        /// OnlineGift.Serialize as a string array.
        /// </summary>
        public override bool Read(CJsonValue value)
        {
            var list = value.Get<List<object>>("rewards");

            m_GiftList = new List<OnlineGift>(list != null ? list.Count : 0);
            if (list != null)
            {
                // Each element must be a List<object>, or the foreach cast throws.
                foreach (List<object> tmp in list)
                {
                    string[] tp = new string[tmp.Count];
                    for (int i = 0; i < tmp.Count; ++i)
                    {
                        // as string turns any entry that is not a string, such as a number, into
                        // null rather than text.
                        tp[i] = tmp[i] as string;
                    }

                    var gift = new OnlineGift();
                    gift.Serialize(tp);
                    m_GiftList.Add(gift);
                }
            }

            // The passed defaults apply when a value is not given: false for the flags, -1 for
            // index and vipIndex, 0 for treasureIndex, cycle and timestamp, and empty for period.
            m_NewGot = value.Get<bool>("newGot", false);
            m_VipDouble = value.Get<bool>("vipDouble", false);
            m_ShowVipExtra = value.Get<bool>("showVipExtra", false);
            m_Index = value.Get<int>("index", -1);
            m_Index_Vip = value.Get<int>("vipIndex", -1);
            m_Index_Treasure = value.Get<int>("treasureIndex", 0);
            m_cycle = value.Get<int>("cycle", 0);
            m_Timestamp = value.Get<long>("timestamp", 0L);
            m_Period = value.Get<string>("period", string.Empty);

            // as leaves these null when the value is not a List<object>.
            gainList = value.Get("gift") as List<object>;
            gainList_vipDouble = value.Get("gift_vipDouble") as List<object>;
            return true;
        }

        public override bool UseJsonValue { get { return true; } }
    }
}
