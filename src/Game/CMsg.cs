/*
 * Defines the client-side request and reply messages for online gift rewards, activity rewards,
 * account binding, promo codes, settings, bulletins and a coffee event. Each class passes its
 * server path to the WebMsg base constructor and keeps the request parameters and parsed reply
 * values in public fields. Classes that override UseJsonValue to return true parse their reply in
 * Read(CJsonValue), and their Serialize read branches are empty or absent. The other classes read
 * their reply in the non-WriteMode branch of Serialize. In every class, the WriteMode branch
 * writes the request fields under fixed JSON keys.
 */
using System;
using System.Collections.Generic;
using GLib;

namespace Game
{
    /// <summary>
    /// Reply of player/getOnlineGiftInfo: the parsed gift table, the daily, VIP and treasure
    /// indices, the claim flag, and the seven-day login gift list.
    /// </summary>
    public class GetOnlineGiftInfoMsg : WebMsg
    {
        // 上次領取上線禮的時間
        public long m_Timestamp;
        // 每日在綫禮包之index
        public int m_Index = -1;
        /// <summary>
        /// Stays at -1 when the reply has no "vipIndex", the same default that Read applies to
        /// m_Index.
        /// </summary>
        public int m_Index_Vip = -1;
        /// <summary>
        /// Defaults to 0 rather than -1, both here and in Read, so a reply without "treasureIndex"
        /// cannot be told apart from index 0.
        /// </summary>
        public int m_Index_Treasure = 0;
        /// <summary>
        /// Read fills this with no fallback argument, so any default comes from CJsonValue.Get
        /// itself.
        /// </summary>
        public int m_cycle;
        // 是否可领取每日在綫禮包
        public bool m_CanGet;
        /// <summary>
        /// Starts as an empty string and is set back to empty when "period" is missing, so callers
        /// need no null check.
        /// </summary>
        public string m_Period = string.Empty;
        // 在線禮包內容
        public List<OnlineGift> m_GiftList;
        // VIP播领奖是否生效
        public bool m_ShowVipExtra;
        //7日登入
        public List<object> gainList;
        /// <summary>
        /// Set to 0 when the reply has no "maxDay".
        /// </summary>
        public int m_maxDay;

        public GetOnlineGiftInfoMsg()
            : base("player/getOnlineGiftInfo")
        {

        }

        /// <summary>
        /// Builds m_GiftList from "rewards", which is a list of lists. Each inner list becomes a
        /// string array that one OnlineGift parses through Serialize(args), and the gifts keep the
        /// server's order. The scalar fields are then read, each with a default for a missing key.
        /// </summary>
        public override bool Read(CJsonValue value)
        {
            List<object> list = value.Get<List<object>>("rewards");
            // The capacity is 0 when "rewards" is absent, so m_GiftList is an empty list rather
            // than null after every Read.
            m_GiftList = new List<OnlineGift>(list != null ? list.Count : 0);
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    // This cast throws InvalidCastException if an entry of "rewards" is not itself
                    // a list.
                    List<object> awardList = (List<object>)list[i];
                    string[] args = new string[awardList.Count];
                    for (int j = 0; j < awardList.Count; ++j)
                    {
                        // The "as" cast turns any non-string element into null. For example, ["a",
                        // 5] becomes { "a", null } before OnlineGift sees it.
                        args[j] = awardList[j] as string;
                    }
                    OnlineGift onlineGift = new OnlineGift();
                    onlineGift.Serialize(args);
                    m_GiftList.Add(onlineGift);
                }
            }
            // Missing flags read as false, so the claim button and the VIP extra both stay off
            // unless the server enables them.
            m_CanGet = value.Get<bool>("canGet", false);
            m_ShowVipExtra = value.Get<bool>("showVipExtra", false);
            m_Index = value.Get<int>("index", -1);
            m_Index_Vip = value.Get<int>("vipIndex", -1);
            m_Index_Treasure = value.Get<int>("treasureIndex", 0);
            m_cycle = value.Get<int>("cycle");
            m_Timestamp = value.Get<long>("timestamp", 0);
            m_Period = value.Get<string>("period", string.Empty);
            // Null when "gift" is absent or is not a list.
            gainList = value.Get("gift") as List<object>;
            m_maxDay = value.Get<int>("maxDay", 0);

            return true;
        }

        /// <summary>
        /// Returns true so that this message's reply is handled by Read rather than by the
        /// Serialize read path.
        /// </summary>
        public override bool UseJsonValue
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Request and reply of player/supplementOnlineGift. The reply carries the same gift state as
    /// GetOnlineGiftInfoMsg, plus a Result code, the current gold, the gold fee and the remaining
    /// supplement count.
    /// </summary>
    public class SupplementOnlineGiftMsg : WebMsg
    {
        /// <summary>
        /// The integer values mirror the "msg" codes in the reply, and resultToTextID maps each one
        /// to a text ID.
        /// </summary>
        public enum Result : int
        {
            OK = 0,
            UnknownFault = 1,            
            NotEnoughtSupplementCounts = 2,
            NotEnoughtGolds = 3,
            MaxGifts = 4,
            Unnecessary = 5,
        }

        // 上次領取上線禮的時間
        public long m_Timestamp;

        public int m_cycle;
        // 每日在綫禮包之index｜領取在綫禮包結果
        public int m_Index = -1;
        public int m_Index_Vip = -1;
        // 是否可领多倍饋贈
        public bool m_CanGet;
        // 使用補簽領取，是否VIP多倍饋贈
        public bool m_VipDouble;
        /// <summary>
        /// Read sets this from "showVipExtra", defaulting to false.
        /// </summary>
        public bool m_ShowVipExtra;
        // 禮包內容
        public List<object> gainList;
        /// <summary>
        /// The gift list for the VIP multiplied claim, read from "gift_vipDouble". It is null when
        /// that key is absent or is not a list.
        /// </summary>
        public List<object> gainList_vipDouble;
        // 領取在綫禮包結果
        public Result m_Msg = Result.UnknownFault;
        // 補簽次數
        public int m_SupplementCount;
        // 領取在綫禮包結果｜金幣
        public int m_NowGolds;
        // 領取在綫禮包結果｜領取金額
        public int m_GoldsFee;

        public SupplementOnlineGiftMsg()
            : base("player/supplementOnlineGift")
        {

        }

        /// <summary>
        /// Copies the reply fields one by one, each with a fallback for a missing key, and always
        /// returns true whatever the outcome code says.
        /// </summary>
        public override bool Read(CJsonValue value)
        {
            m_CanGet = value.Get<bool>("canGet", false);
            m_VipDouble = value.Get<bool>("vipDouble", false);
            m_ShowVipExtra = value.Get<bool>("showVipExtra", false);
            m_Index = value.Get<int>("index", -1);
            m_Index_Vip = value.Get<int>("vipIndex", -1);
            m_cycle = value.Get<int>("cycle");
            m_Timestamp = value.Get<long>("timestamp", 0);
            gainList = value.Get("gift") as List<object>;
            gainList_vipDouble = value.Get("gift_vipDouble") as List<object>;

            // A missing "msg" falls back to 0, which is OK, so the UnknownFault field default only
            // survives if Read never runs. The int is cast without a range check, so an unlisted
            // code such as 9 becomes (Result)9.
            m_Msg = (Result)value.Get<int>("msg", 0);
            //领取在綫禮包结果信息
            m_NowGolds = value.Get<int>("nowGolds", 0);
            m_GoldsFee = value.Get<int>("goldsFee", 0);
            // The reply key is "attrSupplementCount", not "supplementCount".
            m_SupplementCount = value.Get<int>("attrSupplementCount", 0);
            
            return true;
        }

        /// <summary>
        /// Maps each failure Result to a text ID. OK, and any value outside the listed cases, fall
        /// through the switch and return 0.
        /// </summary>
        public static int resultToTextID(Result result)
        {
            int stringID = 0;
            switch (result)
            {
                case Result.UnknownFault: stringID = 5062017; break;
                case Result.NotEnoughtSupplementCounts: stringID = 5062019; break;
                case Result.NotEnoughtGolds: stringID = 5062020; break;
                case Result.MaxGifts: stringID = 5062021; break;
                case Result.Unnecessary: stringID = 5062018; break;
            }
            return stringID;
        }

        /// <summary>
        /// Shorthand for resultToTextID on the Result stored by the last Read.
        /// </summary>
        public int MsgToTextID { get { return resultToTextID(m_Msg); } }

        public override bool UseJsonValue
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Request and reply of player/vipExtraOnlineGift: the claim outcome code plus the refreshed
    /// online gift state.
    /// </summary>
    public class VipExtraOnlineGiftMsg : WebMsg
    {
        public enum Result : int
        {
            OK = 0,
            UnknownFault = 1,
            NotEnoughtVipLevel = 2,
            AlreadyGot = 3,
        }

        // 上次領取上線禮的時間
        public long m_Timestamp;

        public int m_cycle;
        // VIP多倍饋贈之index｜領取VIP多倍饋贈结果
        public int m_Index = -1;
        public int m_Index_Vip = -1;
        // 是否可领VIP多倍饋贈
        public bool m_CanGet;
        public bool m_ShowVipExtra;
        // 禮包內容
        public List<object> gainList;
        // 領取VIP多倍饋贈結果
        public Result m_Msg = Result.UnknownFault;
        public int m_NowGolds;
        public int m_GoldsFee;
        public int m_SupplementCount;

        public VipExtraOnlineGiftMsg()
            : base("player/vipExtraOnlineGift")
        {

        }

        /// <summary>
        /// Fills the gift state and m_Msg from the reply. A missing "msg" yields OK, just as in
        /// SupplementOnlineGiftMsg.
        /// </summary>
        public override bool Read(CJsonValue value)
        {
            m_CanGet = value.Get<bool>("canGet", false);
            m_ShowVipExtra = value.Get<bool>("showVipExtra", false);
            m_Index = value.Get<int>("index", -1);
            m_Index_Vip = value.Get<int>("vipIndex", -1);
            m_cycle = value.Get<int>("cycle");
            m_Timestamp = value.Get<long>("timestamp", 0);
            gainList = value.Get("gift") as List<object>;
            m_Msg = (Result)value.Get<int>("msg", 0);

            return true;
        }

        /// <summary>
        /// Returns 0 for OK and for any code outside the three listed failures.
        /// </summary>
        public static int resultToTextID(Result result)
        {
            int stringID = 0;
            switch (result)
            {
                case Result.UnknownFault: stringID = 5062017; break;
                case Result.NotEnoughtVipLevel: stringID = 5062019; break;
                case Result.AlreadyGot: stringID = 5062020; break;
            }
            return stringID;
        }

        public int MsgToTextID { get { return resultToTextID(m_Msg); } }

        public override bool UseJsonValue
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Request and reply of player/OnlineGift_Treasure. It uses the same Result values and text ID
    /// mapping as VipExtraOnlineGiftMsg.
    /// </summary>
    public class OnlineGiftTreasureMsg : WebMsg
    {
        public enum Result : int
        {
            OK = 0,
            UnknownFault = 1,
            NotEnoughtVipLevel = 2,
            AlreadyGot = 3,
        }

        // 上次領取上線禮的時間
        public long m_Timestamp;

        public int m_cycle;
        // 索引｜領取結果
        public int m_Index = -1;
        public int m_Index_Vip = -1;
        // 是否可领取
        public bool m_CanGet;
        // 禮包內容
        public List<object> gainList;
        // 領取結果
        public Result m_Msg = Result.UnknownFault;

        public OnlineGiftTreasureMsg()
            : base("player/OnlineGift_Treasure")
        {

        }

        /// <summary>
        /// Reads only the claim flag, the indices, the cycle, the timestamp, the gift list and the
        /// outcome. Missing keys fall back to -1, 0, false or null as listed.
        /// </summary>
        public override bool Read(CJsonValue value)
        {
            m_CanGet = value.Get<bool>("canGet", false);
            m_Index = value.Get<int>("index", -1);
            m_Index_Vip = value.Get<int>("vipIndex", -1);
            m_cycle = value.Get<int>("cycle");
            m_Timestamp = value.Get<long>("timestamp", 0);
            gainList = value.Get("gift") as List<object>;
            m_Msg = (Result)value.Get<int>("msg", 0);

            return true;
        }

        public static int resultToTextID(Result result)
        {
            int stringID = 0;
            switch (result)
            {
                case Result.UnknownFault: stringID = 5062017; break;
                case Result.NotEnoughtVipLevel: stringID = 5062019; break;
                case Result.AlreadyGot: stringID = 5062020; break;
            }
            return stringID;
        }

        public int MsgToTextID { get { return resultToTextID(m_Msg); } }

        public override bool UseJsonValue
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Sends an empty request to promo/getActivityReward and reads back "maillist" as Mail objects.
    /// </summary>
    public class GetActivityRewardMsg : WebMsg
    {
        public GetActivityRewardMsg()
            : base("promo/getActivityReward")
        {

        }

        public List<Mail> m_List;

        /// <summary>
        /// The WriteMode branch writes nothing, so all the work happens when the reply is read.
        /// </summary>
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                // The array is pre-built empty and passed by ref; the serializer may replace it
                // with the parsed "maillist".
                JSONObject maillist = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("maillist", ref maillist);
                // The list is recreated on every read, so mails from an earlier reply are dropped.
                m_List = new List<Mail>(maillist.list.Count);
                // One reader is reused for every mail, so JsonData must be switched before any
                // field of that mail is read.
                GUtJsSerializeRead deserializer = new GUtJsSerializeRead();
                foreach (JSONObject mail in maillist.list)
                {
                    deserializer.JsonData = mail;
                    Mail m = new Mail();
                    // tmp is a scratch slot shared by the encoded string fields. Each Serialize
                    // into tmp must be followed by its HexUTF8Decode before tmp is read again.
                    string tmp = string.Empty;
                    deserializer.Serialize("index", ref m.m_MailID);
                    deserializer.Serialize("senderid", ref m.m_SenderID);
                    deserializer.Serialize("sender", ref tmp);
                    // The sender, receiver, title and content text all pass through
                    // GUtJsSerializeRead.HexUTF8Decode before they are stored.
                    m.m_Sender = GUtJsSerializeRead.HexUTF8Decode(tmp);
                    deserializer.Serialize("receiver", ref tmp);
                    m.m_Receiver = GUtJsSerializeRead.HexUTF8Decode(tmp);
                    deserializer.Serialize("title", ref tmp);
                    m.m_Title = GUtJsSerializeRead.HexUTF8Decode(tmp);
                    deserializer.Serialize("context", ref tmp);
                    m.m_Content = GUtJsSerializeRead.HexUTF8Decode(tmp);
                    deserializer.Serialize("timeSend", ref m.m_SendTime);
                    deserializer.Serialize("timeRead", ref m.m_ReadTime);
                    deserializer.Serialize("isattachmentgot", ref m.m_AttachmentGot);

                    // The attachment type, ID and amount go straight into m.m_Attachment, which
                    // must already exist when Mail is constructed.
                    deserializer.Serialize("attachmenttype", ref m.m_Attachment.m_Type);
                    deserializer.Serialize("attachmentid", ref m.m_Attachment.m_ID);
                    deserializer.Serialize("attachment", ref m.m_Attachment.m_Amount);

                    m.m_Content = GUtJsSerializeRead.HexUTF8Decode(tmp);
                    m_List.Add(m);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Sends a Facebook user ID and access token to login/bindFbUser, then reads a success flag and
    /// a message from the reply.
    /// </summary>
    public class BindFbUserMsg : WebMsg
    {
        public bool result;
        public string userId = string.Empty;
        public string accessToken = string.Empty;
        public string error = string.Empty;

        public BindFbUserMsg()
            : base("login/bindFbUser")
        {
        }

        /// <summary>
        /// Only the request side is written here. The reply is handled by Read because UseJsonValue
        /// is true.
        /// </summary>
        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("fbUserId", ref this.userId);
                serializer.Serialize("accessToken", ref accessToken);
            }
            else
            {

            }
            return true;
        }

        public override bool UseJsonValue
        {
            get { return true; }
        }

        /// <summary>
        /// A missing "result" reads as false, so an incomplete reply counts as a failed bind. The
        /// server's "msg" text is kept in error.
        /// </summary>
        public override bool Read(CJsonValue value)
        {
            this.result = value.Get<bool>("result", false);
            this.error = value.Get<string>("msg", string.Empty);
            return true;
        }
    }
	
	/// <summary>
	/// Binds a Game Center ID to the current portal account. This class does not override
	/// UseJsonValue, and it reads its reply inside Serialize.
	/// </summary>
	public class BindGameCenterUserMsg : WebMsg
    {
        public bool _result;
        public string gameCenterID = string.Empty;
        public string _bindName = string.Empty;
        public bool _hasBind;

        public BindGameCenterUserMsg()
            : base("login/bindGameCenterUser")
        {
        }

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("gameCenterID", ref this.gameCenterID);
                // The portal account ID is sent as a string, so it is converted from the value
                // held in GameApp.Instance.SelfData.
                string id = GameApp.Instance.SelfData.PortalAccountID.ToString();
                serializer.Serialize("portalID", ref id);
            }
            else
            {
                serializer.Serialize("result", ref this._result);
                // The reads are nested: "hasBind" is read only when result is true, and "bindName"
                // only when hasBind is true. Otherwise those fields keep their prior values, false
                // and empty.
                if (this._result)
                {
                    serializer.Serialize("hasBind", ref this._hasBind);
                    if (this._hasBind)
                    {
                        serializer.Serialize("bindName", ref this._bindName);
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reports a Facebook share for questID to promo/shareToFB and keeps the reply's result string
    /// and message.
    /// </summary>
    public class ShareToFBMsg : WebMsg
    {
        public int questID = -1;
        public string error = string.Empty;
        public string result = string.Empty;

        public ShareToFBMsg()
            : base("promo/shareToFB")
        {
        }

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("questID", ref this.questID);
            }
            else
            {

            }
            return true;
        }

        public override bool UseJsonValue
        {
            get { return true; }
        }

        public override bool Read(CJsonValue value)
        {
            // The result is the string "Fail" when the reply has no "result", so callers compare
            // strings, not booleans.
            this.result = value.Get<string>("result", "Fail");
            this.error = value.Get<string>("msg", string.Empty);
            return true;
        }
    }

    /// <summary>
    /// Redeems the promo code in m_sPromoCode, sent under the key "promotecode", and reads an
    /// integer result.
    /// </summary>
    public class PromoCodeRedeemMsg : WebMsg
    {
        public PromoCodeRedeemMsg()
            : base("promo/redeemReward")
        {

        }
        public int m_iResult = 0;
        public string m_sPromoCode = string.Empty;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if(serializer.WriteMode)
            {
                serializer.Serialize("promotecode", ref this.m_sPromoCode);
            }
            else
            {
                serializer.Serialize("result", ref this.m_iResult);
            }
            return true;
        }
    }
 
     /// <summary>
     /// Asks promo/getPromoteCode for the code tied to m_sActivity and reads it from "promocode".
     /// </summary>
     public class GetPromoCodeMsg : WebMsg
    {
        public GetPromoCodeMsg()
            : base("promo/getPromoteCode")
        {

        }
        public string m_sPromoCode = string.Empty;
        public string m_sActivity = string.Empty;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if(serializer.WriteMode)
            {
                serializer.Serialize("activity", ref this.m_sActivity);
            }
            else
            {
                serializer.Serialize("promocode", ref this.m_sPromoCode);
            }
            return true;
        }
    }
    
    /// <summary>
    /// Claims a promo reward by activity ID and maps the integer reply to eActivityReward, whose
    /// values run from Succeed = 0 to NoActivity = 3.
    /// </summary>
    public class GetPromoReward : WebMsg
    {
        public enum eActivityReward
        {
            Succeed = 0,
            Already,
            Expired,
            NoActivity,
        }
        public GetPromoReward()
            : base("promo/getPromoReward")
        {

        }
        public string m_sActivityID = string.Empty;
        public eActivityReward eResult = eActivityReward.NoActivity;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if(serializer.WriteMode)
            {
                serializer.Serialize("activityID", ref this.m_sActivityID);
            }
            else
            {
                // Seeded with NoActivity so that this value stands if the reply leaves it
                // unchanged. The cast has no range check.
                int result = (int)eActivityReward.NoActivity;
                serializer.Serialize("result", ref result);
                this.eResult = (eActivityReward)result;
            }
            return true;
        }
    }    
    
    /// <summary>
    /// Requests the server settings named in m_Keys and parses the flags, the website, the night
    /// notification window, the share text and the wakeup limits.
    /// </summary>
    public class GetSettings : WebMsg
    {
        // 想獲取的key
        public string[] m_Keys = new string[]{"Flags", "NightNotification", "FBFeedContent"};
        // Flags
        public HashSet<string> m_Flags = new HashSet<string>();
        // 官方網站
        public string m_OfficialWebsite = string.Empty;

        // 夜間提示開始
        public int m_NightNotificationStartTime = -1;
        // 夜間提示結束
        public int m_NightNotificationEndTime = -1;
        // FB分享內容
        public string m_FBFeedContent = string.Empty;
        // 提升星等限制
        public int m_WakeupStarLimit = -1;
        // 提升品質需求
        public int m_WakeupQualityRequire = -1;
        // 提升等級需求
        public int m_WakeupLvRequire = -1;

        public GetSettings()
            : base("player/getSettings")
        {

        }

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                // Builds a JSON array from the key names, in the order m_Keys lists them.
                JSONObject a = new JSONObject(JSONObject.Type.ARRAY);
                foreach (string key in m_Keys)
                {
                    a.AddField(key);
                }
                serializer.Serialize("keys", ref a);
            }
            else
            {
            }
            return true;
        }

        public override bool UseJsonValue
        {
            get { return true; }
        }

        /// <summary>
        /// Replaces the list-valued settings only when they are present and long enough. The scalar
        /// and paired values are reset to defaults first, so stale values never survive a reply
        /// that lacks them.
        /// </summary>
        public override bool Read(CJsonValue value)
        {
            // When "Flags" is missing, m_Flags keeps its previous contents. When it is present,
            // the set is cleared and refilled, and duplicate flags collapse into one entry.
            List<object> flagList = value.Get("Flags", (List<object>)null);
            if (flagList != null)
            {
                m_Flags.Clear();
                foreach (object flag in flagList)
                {
                    // A non-string flag is added as null.
                    m_Flags.Add(flag as string);
                }
            }
            // Unlike the other strings, this one becomes null, not empty, when "OfficialWebsite"
            // is absent.
            m_OfficialWebsite = value.Get("OfficialWebsite", (string)null);

            m_NightNotificationStartTime = -1;
            m_NightNotificationEndTime = -1;
            List<object> nn = value.Get("NightNotification", (List<object>)null);
            // At least two entries are needed. For example, [22, 7] gives a start of 22 and an end
            // of 7, while a single-entry list leaves both at -1.
            if (nn != null && nn.Count > 1)
            {
                // Convert.ToInt32 accepts any boxed numeric type or numeric string, so the JSON
                // number type does not matter here.
                m_NightNotificationStartTime = System.Convert.ToInt32(nn[0]);
                m_NightNotificationEndTime = System.Convert.ToInt32(nn[1]);
            }

            m_FBFeedContent = value.Get<string>("FBFeedContent", string.Empty);

            m_WakeupStarLimit = -1;
            m_WakeupQualityRequire = -1;
            m_WakeupLvRequire = -1;
            List<object> fate = value.Get<List<object>>("WakeupLimit", null);
            // All three values are read only when "WakeupLimit" has at least three entries. For
            // example, [5, 3, 60] gives 5, 3 and 60, while [5, 3] leaves all three at -1.
            if (fate != null && fate.Count > 2)
            {
                // 提升星等限制
                m_WakeupStarLimit = System.Convert.ToInt32(fate[0]);
                // 提升品質需求
                m_WakeupQualityRequire = System.Convert.ToInt32(fate[1]);
                // 提升等級需求
                m_WakeupLvRequire = System.Convert.ToInt32(fate[2]);
            }
            return true;
        }
    }

    /// <summary>
    /// Fetches bulletins for a language and platform from bulletin/getBulletins and turns each one
    /// into a Bulletin.
    /// </summary>
    public class GetBulletinsMsg : WebMsg
    {
        public GetBulletinsMsg()
            : base("bulletin/getBulletins")
        {
            // Sets the base option to WebService.CWebService.Option.Portal, which no other message
            // in these files does.
            option = WebService.CWebService.Option.Portal;
        }

        public List<Bulletin> m_Bulletins;

        /// <summary>
        /// These defaults are sent unless the caller overwrites them before sending.
        /// </summary>
        public string m_Language = "TW";
        public string m_Platform = "IOS";

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("language", ref m_Language);
                serializer.Serialize("platform", ref m_Platform);
            }
            else
            {
            }
            return true;
        }

        public override bool UseJsonValue
        {
            get { return true; }
        }

        /// <summary>
        /// Expects the reply root to be a list of objects. An element that is not a
        /// Dictionary&lt;string, object&gt; throws InvalidCastException, and any of the seven
        /// required keys missing throws KeyNotFoundException.
        /// </summary>
        public override bool Read(CJsonValue value)
        {
            List<object> list = value.GetList();
            m_Bulletins = new List<Bulletin>(list.Count);
            foreach (Dictionary<string, object> bulletin in list)
            {
                Bulletin b = new Bulletin();
                b.m_Content = bulletin["message"] as string;
                b.m_HyperLink = bulletin["url"] as string;
                b.m_PictureURL = bulletin["pic"] as string;
                b.m_ButtonText = bulletin["button_text"] as string;
                // The kind number is cast to Bulletin.Kind without a range check.
                b.m_Kind = (Bulletin.Kind) System.Convert.ToInt32(bulletin["kind"]);
                // The start and end times are read as 64-bit integers from "StartTime" and
                // "EndTime".
                b.m_StartUnixTime = Convert.ToInt64(bulletin["StartTime"]);
                b.m_EndUnixTime = Convert.ToInt64(bulletin["EndTime"]);
                m_Bulletins.Add(b);
            }
            return true;
        }
    }
 
    /// <summary>
    /// Asks activity/event_acupofcoffee whether the event is on. The request carries no fields, and
    /// the reply's "eventEnable" lands in EventEnable.
    /// </summary>
    public class Event_ACupOfCoffee : WebMsg
    {
        public bool EventEnable;

        public Event_ACupOfCoffee()
            : base("activity/event_acupofcoffee")
        {
        }

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("eventEnable", ref this.EventEnable);
            }
            return true;
        }
    }

    /// <summary>
    /// Calls activity/receive_acupofcoffee with no request fields and stores the "resultURl" string
    /// from the reply.
    /// </summary>
    public class Receive_ACupOfCoffee: WebMsg
    {
        public string ResultURl = string.Empty;

        public Receive_ACupOfCoffee()
            : base("activity/receive_acupofcoffee")
        {
        }

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize( "resultURl", ref this.ResultURl);
            }
            return true;
        }
    }
}
