/*
 * Builds requests to the game server and turns its replies into client state. The MessageHandler
 * part sends cross-server PvP, open-version and masteries requests. Each reply goes to a Listener
 * method or callback on success, to the same target when HandleErrorByCallback is set, and
 * otherwise to HandleErrors. MsgHelper converts card and level data into Card and Instance objects
 * from three reply shapes: keyed serializer streams, positional JSON arrays and CJsonValue
 * objects. It builds each card with CardInfoTable.CreateCard before filling its fields. The WebMsg
 * subclasses write request fields in write mode; in read mode they call MsgHelper to rebuild the
 * level, helper and reward cards the server returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using WebService;
using Game;

public partial class MessageHandler
{
	public delegate void ActionT(bool result, string msg, bool isSaved, int totemSkillID, int totemSkillLv);

    public delegate UIMessageBox ErrorDialogDelegate(UIMessageBoxInfo info, params System.Action[] callbacks);

    #region CrossPvp
    /// <summary>
    /// Sends a give-up request with no fields; the reply is handled by _Oncross_pvp_give_up.
    /// </summary>
    public void cross_pvp_give_up()
    {
        var msg = new Game.cross_pvp_give_up();
        _SendMsg(msg, _Oncross_pvp_give_up, true);
    }
    /// <summary>
    /// A reply whose ErrorCode is None goes to Listener.OnCrossPvpGiveUp. When
    /// HandleErrorByCallback is set, a failing reply goes to the same listener method, which must
    /// then check ErrorCode itself. Otherwise HandleErrors deals with it and the listener is not
    /// called.
    /// </summary>
    private void _Oncross_pvp_give_up(CWebServiceResult rslt)
    {
        var result = this._ProcessReceiveMsg(rslt) as Game.cross_pvp_give_up;
        if (result.ErrorCode == ErrorCode.None)
        {
            Listener.OnCrossPvpGiveUp(result);
        }
        else if (this.HandleErrorByCallback)
        {
            Listener.OnCrossPvpGiveUp(result);
        }
        else
        {
            HandleErrors(result);
        }
    }
    /// <summary>
    /// 获取排行榜数据
    /// </summary>
    public void cross_pvp_get_leaderboard_data()
    {
        var msg = new Game.cross_pvp_get_leaderboard_data();
        _SendMsg(msg, _Oncross_pvp_leaderboard, true);
    }
    /// <summary>
    /// Uses the same three-way routing as the give-up handler, delivering to OnCrossPvpLeaderboard.
    /// </summary>
    private void _Oncross_pvp_leaderboard(CWebServiceResult rslt)
    {
        var result = this._ProcessReceiveMsg(rslt) as Game.cross_pvp_get_leaderboard_data;
        if (result.ErrorCode == ErrorCode.None)
        {
            // 返回数据
            Listener.OnCrossPvpLeaderboard(result);
        }
        else if (this.HandleErrorByCallback)
        {
            Listener.OnCrossPvpLeaderboard(result);
        }
        else
        {
            HandleErrors(result);
        }
    }

    /// <summary>
    /// 领取跨服赛每日达标奖励
    /// </summary>
    public void cross_pvp_get_daily_active_reward(int activeCount)
    {
        var msg = new Game.cross_pvp_get_daily_active_reward();
        // activeCount is copied into the request unchanged; no range check is made on it before
        // sending.
        msg.active_count = activeCount;
        _SendMsg(msg, _Oncross_pvp_get_daily_active_reward, true);
    }
    /// <summary>
    /// Same routing: success and callback-handled failures both reach
    /// OnCrossPvpGetDailyActiveReward.
    /// </summary>
    private void _Oncross_pvp_get_daily_active_reward(CWebServiceResult rslt)
    {
        var result = this._ProcessReceiveMsg(rslt) as Game.cross_pvp_get_daily_active_reward;
        if (result.ErrorCode == ErrorCode.None)
        {
            // 返回数据
            Listener.OnCrossPvpGetDailyActiveReward(result);
        }
        else if (this.HandleErrorByCallback)
        {
            Listener.OnCrossPvpGetDailyActiveReward(result);
        }
        else
        {
            HandleErrors(result);
        }
    }

    /// <summary>
    /// 购买跨服赛次数
    /// </summary>
    public void cross_pvp_buy_count()
    {
        var msg = new Game.cross_pvp_buy_count();
        _SendMsg(msg, _Oncross_pvp_buy_count, true);
    }
    /// <summary>
    /// Same routing again; a failed purchase reaches OnCrossPvpBuyCount only when
    /// HandleErrorByCallback is set.
    /// </summary>
    private void _Oncross_pvp_buy_count(CWebServiceResult rslt)
    {
        var result = this._ProcessReceiveMsg(rslt) as Game.cross_pvp_buy_count;
        if (result.ErrorCode == ErrorCode.None)
        {
            Listener.OnCrossPvpBuyCount(result);
        }
        else if (this.HandleErrorByCallback)
        {
            Listener.OnCrossPvpBuyCount(result);
        }
        else
        {
            HandleErrors(result);
        }
    }

    #endregion

    #region enhance
    /// <summary>
    /// Result holder with a Perfect flag and a Cost; nothing in this file fills it.
    /// </summary>
    public class EnhanceEquipmentResult
    {
        public bool Perfect { get; set; }

        public int Cost { get; set; }
    }
    #endregion
    #region enchant
    /// <summary>
    /// Holds one enchant value per Card.EquipEnchantType, indexed by the enum's integer value.
    /// </summary>
    public class EnchantEquipmentResult
    {
        /// <summary>
        /// Sized to EquipEnchantType.MAX, so every type below MAX has a slot; MAX serves as the
        /// count and has no slot of its own.
        /// </summary>
        public int[] m_EnchantValue = new int[(int)Card.EquipEnchantType.MAX];

        public int[] EnchantValue
        {
            get { return m_EnchantValue; }
            set { m_EnchantValue = value; }
        }

        /// <summary>
        /// Returns 0 instead of indexing for a type outside 0..MAX-1. For example, a value cast to
        /// the enum at or above MAX gives 0, while any type below MAX reads its slot.
        /// </summary>
        public int GetEnchantValue(Card.EquipEnchantType attrType)
        {
            return (int)attrType >= 0 && (int)attrType < (int)Card.EquipEnchantType.MAX
                ? m_EnchantValue[(int)attrType]
                : 0;
        }
    }
    #endregion

    #region openVersion
    /// <summary>
    /// On success, the five version numbers are stored on OpenVersionManager before the callback
    /// runs, so the callback can already read them there.
    /// </summary>
    public void GetOpenVersion(Action<WebMsg> callback)
    {
        var msg = new GetOpenVersionMsg();

        _SendMsg(msg, (CWebServiceResult rslt) =>
        {
            var result = this._ProcessReceiveMsg(rslt) as GetOpenVersionMsg;
            if (result.ErrorCode == ErrorCode.None)
            {
                // Each positive value is lowered by one and zero or negative values are kept: a
                // freeshop of 3 becomes 2, 1 becomes 0, and 0 stays 0.
                OpenVersionManager.Instance.version_freeShop = result.freeshop > 0 ? result.freeshop - 1 : result.freeshop;
                OpenVersionManager.Instance.version_pvpShop = result.pvpshop > 0 ? result.pvpshop -1 :  result.pvpshop;
                OpenVersionManager.Instance.version_Collect = result.collect > 0 ? result.collect - 1: result.collect;
                OpenVersionManager.Instance.version_Gacha = result.gacha > 0 ? result.gacha - 1 : result.gacha;
                OpenVersionManager.Instance.version_LevelGroup = result.levelgroup > 0 ? result.levelgroup - 1 : result.levelgroup;
                callback(result);
            }
            else if (this.HandleErrorByCallback)
            {
                // A failure handled by callback still reaches the callback, but OpenVersionManager
                // is left unchanged.
                callback(result);
            }
            else
            {
                HandleErrors(result);
            }
        }, true);
    }
    #endregion
    #region masteries
    /// <summary>
    /// Asks the server to level one masteries ball. On success it mirrors the returned coin, card
    /// and level values into SelfData. The optional callback then receives the result flag, and it
    /// runs on failure too.
    /// </summary>
    public void MasteriesLevelUp(int playerType, int masteriesBall, Action<bool> callback = null)
    {
        // The request body is an anonymous object holding the two arguments; the reply arrives as
        // a raw JSON string read through CJsonValue.
        GameApp.Instance.MsgHandler.Send("player/masteriesLevelUp", new { playerType = playerType, masteriesBall = masteriesBall }, (string json) =>
        {
            var CJsonValue = new CJsonValue(json);
            var result = CJsonValue.Get<bool>("result");
            var msg = CJsonValue.Get<string>("msg");
            if (result)
            {
                GameApp.Instance.MsgHandler.sendResponse(true);

                var masteriesBall1 = CJsonValue.Get<int>("masteriesBall");
                var level = CJsonValue.Get<int>("level");
                var silvercoin = CJsonValue.Get<int>("silvercoin");
                var pointCost = CJsonValue.Get<int>("pointCost");
                var playerData = GameApp.Instance.SelfData;
                // Silver coin is overwritten with the total from the reply rather than reduced
                // locally.
                playerData.SilverCoin = silvercoin;
                var cardID = CJsonValue.Get<string>("cardID");
                // The card named by cardID pays pointCost. With Amount 7 and a cost of 3 it drops
                // to 4, but with Amount 3 and a cost of 3 the card is removed, so an equal amount
                // removes the card.
                if (GameApp.Instance.SelfData.CardAlbum[cardID].Amount > pointCost)
                {
                    GameApp.Instance.SelfData.CardAlbum[cardID].Amount -= pointCost;
                }
                else
                {
                    GameApp.Instance.SelfData.RemoveCard(cardID);
                }
                // The level is stored under the ball ID read from the reply, not the masteriesBall
                // argument.
                playerData.setMasteriesLevel(masteriesBall1, level);
            }
            else
            {
                // A failure only logs the server message; no local state changes.
                Debug.Log(string.Format("Purchase fail: {0}", msg));
            }
            if (callback != null)
                callback(result);
        }, true);
    }

    /// <summary>
    /// Resets masteries for one player type. On success it sets gold coin to the returned total,
    /// adds the returned cards to SelfData and zeroes the matching masteries. It then calls the
    /// optional callback with the result flag, whether or not the reset succeeded.
    /// </summary>
    public void MasteriesReset(int playerType, Action<bool> callback = null)
    {
        GameApp.Instance.MsgHandler.Send("player/masteriesReset", new { playerType = playerType }, (string json) =>
        {
            var CJsonValue = new CJsonValue(json);
            var result = CJsonValue.Get<bool>("result");
            var msg = CJsonValue.Get<string>("msg");
            var cards = new List<Game.Card>();
            if (result)
            {
                GameApp.Instance.MsgHandler.sendResponse(true);
                var playerType1 = CJsonValue.Get<int>("playerType");
                var goldcoin = CJsonValue.Get<int>("goldcoin");
                var playerData = GameApp.Instance.SelfData;
                playerData.GoldCoin = goldcoin;
                // cards may be absent. Each entry is turned into a Card by
                // MsgHelper.DeserializeCard and added through AddCard.
                var cardsIndex = CJsonValue.Get<List<object>>("cards");
                if (cardsIndex != null)
                {
                    cardsIndex.ForEach(card =>
                        {
                            cards.Add(playerData.AddCard(Game.MsgHelper.DeserializeCard(card)));
                        });
                }

                //masteries
                foreach (KeyValuePair<int, int> v in playerData.masteries.GetEnumerator())
                {
                    // A key matches when its integer quotient by 10000000 equals playerType1,
                    // which comes from the reply rather than the argument. Key 20000015 gives 2
                    // and is reset for player type 2, while 10000015 gives 1 and is kept.
                    if (v.Key / 10000000 == playerType1)
                    {
                        playerData.setMasteriesLevel(v.Key, 0);
                    }

                }
            }
            else
            {
                Debug.Log(string.Format("Purchase fail: {0}", msg));
            }
            if (callback != null)
                callback(result);
        }, true);
    }
    #endregion
}

namespace Game
{
    /// <summary>
    /// Static converters from server data to Card and Instance objects; none of them keeps state
    /// between calls.
    /// </summary>
    public static class MsgHelper
    {
        /// <summary>
        /// Reads an int under name and converts it to T through object. T must be an enum backed by
        /// int, since the unboxing casts otherwise throw InvalidCastException. When Serialize
        /// returns false, defaultVal is returned unchanged.
        /// </summary>
        public static T ReadEnum<T>(GLib.GUtJsSerializer stream, string name, T defaultVal)
        {
            int val = (int)(object)defaultVal;
            return stream.Serialize(name, ref val) ? (T)(object)val : defaultVal;
        }
        /// <summary>
        /// Reads a card from a keyed stream. The creation keys go into locals first because
        /// CreateCard needs CardID, InfoID and Level; the card's own fields and arrays are then
        /// filled by ref. If CreateCard returns null, no further keys are read and null is
        /// returned.
        /// </summary>
        public static Card SerializeCard(GLib.GUtJsSerializer stream)
        {
            var newInfo = new CreateCardInfo();
            int exp = 0;
            bool valuable = false;
            bool newGot = false;
            long gotTime = 0;
            int surpassTimes = 0;
            int wakeup = 0;
            stream.Serialize("id", ref newInfo.CardID);
            stream.Serialize("infoID", ref newInfo.InfoID);
            stream.Serialize("level", ref newInfo.Level);
            stream.Serialize("experience", ref exp);
            stream.Serialize("valuable", ref valuable);
            stream.Serialize("newGot", ref newGot);
            stream.Serialize("gotTime", ref gotTime);
            stream.Serialize("surpassTimes", ref surpassTimes);
            stream.Serialize("wakeup", ref wakeup);
            Card card = CommonData.Instance.CardInfoTable.CreateCard(newInfo);
            if (card != null)
            {
                card.Exp = exp;
                // Ten skill-level keys fill SkillLevelList slots 0–9, so that list must have at
                // least ten entries; only four skill-exp keys are read below.
                stream.Serialize("skillLevel1", ref card.SkillLevelList[0]);
                stream.Serialize("skillLevel2", ref card.SkillLevelList[1]);
                stream.Serialize("skillLevel3", ref card.SkillLevelList[2]);
                stream.Serialize("skillLevel4", ref card.SkillLevelList[3]);
                stream.Serialize("skillLevel5", ref card.SkillLevelList[4]);
                stream.Serialize("skillLevel6", ref card.SkillLevelList[5]);
                stream.Serialize("skillLevel7", ref card.SkillLevelList[6]);
                stream.Serialize("skillLevel8", ref card.SkillLevelList[7]);
                stream.Serialize("skillLevel9", ref card.SkillLevelList[8]);
                stream.Serialize("skillLevel10", ref card.SkillLevelList[9]);
                card.Valuable = valuable;
                card.NewGot = newGot;

                stream.Serialize("skillExp1", ref card.SkillExpList[0]);
                stream.Serialize("skillExp2", ref card.SkillExpList[1]);
                stream.Serialize("skillExp3", ref card.SkillExpList[2]);
                stream.Serialize("skillExp4", ref card.SkillExpList[3]);

                card.GotTime = gotTime;
                card.SurpassTimes = surpassTimes;
                card.Wakeup = wakeup;
                // fragment and m_Amount are written through their fields directly by ref, not
                // through properties.
                stream.Serialize("fragment", ref card.fragment);
                stream.Serialize("amount", ref card.m_Amount);
                stream.Serialize("equipment1", ref card.EquipmentList[0]);
                stream.Serialize("equipment2", ref card.EquipmentList[1]);
                stream.Serialize("equipment3", ref card.EquipmentList[2]);
                stream.Serialize("totem1", ref card.TotemList[0]);
                stream.Serialize("totem2", ref card.TotemList[1]);
                stream.Serialize("totem3", ref card.TotemList[2]);
                stream.Serialize("ownerId", ref card.m_OwnerID);

                stream.Serialize("totem4", ref card.TotemList[3]);
                stream.Serialize("totem5", ref card.TotemList[4]);
                stream.Serialize("totem6", ref card.TotemList[5]);
                // Shield keys are built as shield1 up to shieldN, where N is
                // Card.SHIELD_SLOT_COUNT; with a count of 8 the last key read is shield8.
                for (int i = 0; i < Card.SHIELD_SLOT_COUNT; i++)
                {
                    stream.Serialize("shield" + (i + 1).ToString(), ref card.ShieldList[i]);
                }
                int totemSkillID = 0;
                int totemSkillLv = 0;
                // The separate totemSkillID and totemSkillLv keys are read first. They are
                // replaced when totemSkillValue is a non-empty array, whose element 0 is the ID
                // and element 1 the level.
                stream.Serialize("totemSkillID", ref totemSkillID);
                stream.Serialize("totemSkillLv", ref totemSkillLv);
                card.TotemSkillID = totemSkillID;
                card.TotemSkillLv = totemSkillLv;
                JSONObject totemSkill = new JSONObject();
                stream.Serialize("totemSkillValue", ref totemSkill);
                if (!totemSkill.IsNull() && totemSkill.list.Count > 0)
                {
                    card.TotemSkillID = (int)totemSkill[0].n;
                    card.TotemSkillLv = (int)totemSkill[1].n;
                }
                // One JSONObject is reused for three keys and cleared before each later read.
                totemSkill.Clear();
                stream.Serialize("equipEnchantValue", ref totemSkill);
                // Enchant values default to zero; from a non-empty array, only the first four
                // entries are copied into slots 0–3.
                int[] values = new int[(int)Card.EquipEnchantType.MAX];
                if (!totemSkill.IsNull() && totemSkill.list.Count > 0)
                {
                    values[0] = (int)totemSkill[0].n;
                    values[1] = (int)totemSkill[1].n;
                    values[2] = (int)totemSkill[2].n;
                    values[3] = (int)totemSkill[3].n;
                }
                card.EquipEnchantValue = values;
                totemSkill.Clear();
                stream.Serialize("friendSkill", ref totemSkill);
                // FriendSkill is always a new list, holding the numbers of the friendSkill array
                // in their order.
                card.FriendSkill = new List<int>();
                for (int i = 0; i < totemSkill.list.Count; i++)
                {
                    card.FriendSkill.Add((int)totemSkill[i].n);
                }
            }
            return card;
        }
        /// <summary>
        /// 简略版序列化card
        /// </summary>
        public static Card SerializeCardCompact(JSONObject jObj)
        {
            var newInfo = new CreateCardInfo();
            int exp = 0;
            bool valuable = false;
            bool newGot = false;
            long gotTime = 0;
            int surpassTimes = 0;
            int wakeup = 0;

            // Fields are read by position in jObj.list rather than by key. The positions used run
            // from 1 to 50, except 29, 30, 32 and 34. An index past the end throws, so the array
            // needs at least 51 entries.
            var list = jObj.list;

            newInfo.CardID = list[1].str;
            newInfo.InfoID = (int)list[2].n;
            newInfo.Level = (int)list[3].n;
            exp = (int)list[4].n;
            valuable = list[9].b;
            newGot = list[10].b;
            gotTime = list[13].l;
            surpassTimes = (int)list[14].n;
            wakeup = (int)list[50].n;
            Card card = CommonData.Instance.CardInfoTable.CreateCard(newInfo);
            if (card != null)
            {
                card.Exp = exp;
                card.SkillLevelList[0] = (int)list[5].n;
                card.SkillLevelList[1] = (int)list[6].n;
                card.SkillLevelList[2] = (int)list[7].n;
                card.SkillLevelList[3] = (int)list[8].n;

                // Skill levels 0–3 come from positions 5–8, and levels 4–9 from positions 36–41.
                card.SkillLevelList[4] = (int)list[36].n;
                card.SkillLevelList[5] = (int)list[37].n;
                card.SkillLevelList[6] = (int)list[38].n;
                card.SkillLevelList[7] = (int)list[39].n;
                card.SkillLevelList[8] = (int)list[40].n;
                card.SkillLevelList[9] = (int)list[41].n;

                card.Valuable = valuable;
                card.NewGot = newGot;

                card.SkillExpList[0] = (int)list[11].n;
                card.SkillExpList[1] = (int)list[12].n;
                // This form carries only two skill exps, so slots 2 and 3 are set to zero.
                card.SkillExpList[2] = 0;
                card.SkillExpList[3] = 0;

                card.GotTime = gotTime;
                card.SurpassTimes = surpassTimes;
                card.Wakeup = wakeup;
                card.fragment = (int)list[15].n;
                card.m_Amount = (int)list[16].n;
                card.EquipmentList[0] = list[17].str;
                card.EquipmentList[1] = list[18].str;
                card.EquipmentList[2] = list[19].str;
                card.TotemList[0] = list[20].str;
                card.TotemList[1] = list[21].str;
                card.TotemList[2] = list[22].str;
                card.OwnerID = list[23].str;


                card.TotemList[3] = list[24].str;
                card.TotemList[4] = list[25].str;
                card.TotemList[5] = list[26].str;

                // As in SerializeCard, the plain totem skill values at 27 and 28 are overridden by
                // a non-empty array at position 33.
                card.TotemSkillID = (int)list[27].n;
                card.TotemSkillLv = (int)list[28].n;


                card.ShieldList[0] = list[42].str;
                card.ShieldList[1] = list[43].str;
                card.ShieldList[2] = list[44].str;
                card.ShieldList[3] = list[45].str;
                card.ShieldList[4] = list[46].str;
                card.ShieldList[5] = list[47].str;
                card.ShieldList[6] = list[48].str;
                card.ShieldList[7] = list[49].str;


                JSONObject totemSkill = new JSONObject();
                totemSkill = list[33];
                if (!totemSkill.IsNull() && totemSkill.list.Count > 0)
                {
                    card.TotemSkillID = (int)totemSkill[0].n;
                    card.TotemSkillLv = (int)totemSkill[1].n;
                }
                totemSkill.Clear();

                // Position 31 holds the enchant array, handled like the equipEnchantValue key:
                // zeros by default, four entries copied otherwise.
                totemSkill = list[31];
                int[] values = new int[(int)Card.EquipEnchantType.MAX];
                if (!totemSkill.IsNull() && totemSkill.list.Count > 0)
                {
                    values[0] = (int)totemSkill[0].n;
                    values[1] = (int)totemSkill[1].n;
                    values[2] = (int)totemSkill[2].n;
                    values[3] = (int)totemSkill[3].n;
                }
                card.EquipEnchantValue = values;
                totemSkill.Clear();

                // Position 35 holds the friend skill array, copied in order into a fresh list.
                totemSkill = list[35];
                card.FriendSkill = new List<int>();
                for (int i = 0; i < totemSkill.list.Count; i++)
                {
                    card.FriendSkill.Add((int)totemSkill[i].n);
                }
            }
            return card;
        }

        /// <summary>
        /// Accepts a CJsonValue, a JSON string to parse, or any other object wrapped in a new
        /// CJsonValue. It reads the same keys as SerializeCard, except the shield keys, but derives
        /// key names in loops from array lengths; for example, index 0 of EquipmentList reads
        /// equipment1.
        /// </summary>
        public static Card DeserializeCard(object json)
        {
            var CJsonValue = json is CJsonValue ? json as CJsonValue : json is string ? new CJsonValue(json as string) : new CJsonValue(json);
            CreateCardInfo newInfo = new CreateCardInfo()
            {
                CardID = CJsonValue.Get<string>("id"),
                InfoID = CJsonValue.Get<int>("infoID"),
                Level = CJsonValue.Get<int>("level"),
            };
            Card card = CommonData.Instance.CardInfoTable.CreateCard(newInfo);
            if (card != null)
            {
                card.Exp = CJsonValue.Get<int>("experience");
                card.Valuable = CJsonValue.Get<bool>("valuable");
                card.NewGot = CJsonValue.Get<bool>("newGot");
                card.GotTime = CJsonValue.Get<long>("gotTime");
                // Both the skill-level and skill-exp keys are read for every index of
                // SkillLevelList, pairing skillLevel1 with skillExp1 and so on.
                for (int i = 0; i < card.SkillLevelList.Length; i++)
                {
                    card.SkillLevelList[i] = CJsonValue.Get<int>(string.Format("skillLevel{0}", i + 1));
                    card.SkillExpList[i] = CJsonValue.Get<int>(string.Format("skillExp{0}", i + 1));
                }
                for (int i = 0; i < card.EquipmentList.Length; i++)
                {
                    card.EquipmentList[i] = CJsonValue.Get<string>(string.Format("equipment{0}", i + 1));
                }
                for (int i = 0; i < card.TotemList.Length; i++)
                {
                    card.TotemList[i] = CJsonValue.Get<string>(string.Format("totem{0}", i + 1));
                }
                card.SurpassTimes = CJsonValue.Get<int>("surpassTimes");
                card.Wakeup = CJsonValue.Get<int>("wakeup");
                card.fragment = CJsonValue.Get<int>("fragment");
                card.OwnerID = CJsonValue.Get<string>("ownerId");
                // Amount is set through the property here, whereas the stream readers write
                // m_Amount directly.
                card.Amount = CJsonValue.Get<int>("amount");

                card.TotemSkillID = CJsonValue.Get<int>("totemSkillID");
                card.TotemSkillLv = CJsonValue.Get<int>("totemSkillLv");

                // A non-empty totemSkillValue list overrides the two keys above: element 0 becomes
                // the ID and element 1 the level, each converted with Convert.ToInt32.
                IList totemSkill = CJsonValue.Get("totemSkillValue") as IList;
                if (totemSkill != null && totemSkill.Count > 0)
                {
                    card.TotemSkillID = Convert.ToInt32(totemSkill[0]);
                    card.TotemSkillLv = Convert.ToInt32(totemSkill[1]);
                }

                // Without an equipEnchantValue list, all enchant slots stay zero.
                IList equip = CJsonValue.Get("equipEnchantValue") as IList;
                int[] values = new int[(int)Card.EquipEnchantType.MAX];
                if (equip != null && equip.Count > 0)
                {
                    values[0] = Convert.ToInt32(equip[0]);
                    values[1] = Convert.ToInt32(equip[1]);
                    values[2] = Convert.ToInt32(equip[2]);
                    values[3] = Convert.ToInt32(equip[3]);
                }
                card.EquipEnchantValue = values;

                IList friend = CJsonValue.Get("friendSkill") as IList;
                card.FriendSkill = new List<int>();
                // A missing friendSkill gives an empty FriendSkill list instead of null.
                for (int i = 0; friend != null && i < friend.Count; i++)
                {
                    card.FriendSkill.Add(Convert.ToInt32(friend[i]));
                }
            }
            return card;
        }

        /// <summary>
        /// Builds an Instance from a keyed stream. It reads the drop rounds, a helper card when
        /// helperID is positive, the ratios, the pvp type and the level drop list, then calls
        /// InitializeStaticData once all of these are filled.
        /// </summary>
        public static Instance SerializeLevel(GLib.GUtJsSerializeRead stream)
        {
            Instance level = new Instance();
            List<List<Instance.DropInfo>> dropList = new List<List<Instance.DropInfo>>();
            stream.Serialize("levelID", ref level.m_InfoID);
            var jsonArray = new JSONObject(JSONObject.Type.ARRAY);
            stream.Serialize("dropList", ref jsonArray);
            // dropList is an array of rounds, and each round is an array of drop triples: card ID,
            // card level, round ID.
            foreach (var round in jsonArray.list)
            {
                var drops = new List<Instance.DropInfo>(jsonArray.list.Count);
                foreach (JSONObject jsonDrop in round.list)
                {
                    Instance.DropInfo drop = new Instance.DropInfo();
                    drop.m_CardID = (int)jsonDrop.list[0].n;
                    drop.m_CardLv = (int)jsonDrop.list[1].n;
                    // The round ID is read through the long value l and cast to int, while the
                    // other two fields use n.
                    drop.m_RoundID = (int)jsonDrop.list[2].l;
                    drops.Add(drop);
                }
                dropList.Add(drops);
            }
            // add empty lists for blanks
            int additionalRounds = 3 - dropList.Count;
            // Pads the rounds to three. With one round received, additionalRounds is 2 and two
            // empty lists are added; with three or more it is zero or negative and nothing is
            // added.
            for (int roundID = 0; roundID < additionalRounds; ++roundID)
                dropList.Add(new List<Instance.DropInfo>(0));
            level.m_DropList = dropList;
            int helperID = 0;
            stream.Serialize("helperID", ref helperID);
            // A helperID of zero or less leaves m_HelperID and m_HelpCard at their Instance
            // defaults. A positive one is kept as a decimal string, so 42 becomes "42", and
            // helpCard is read with SerializeCard.
            if (helperID > 0)
            {
                level.m_HelperID = helperID.ToString();
                JSONObject jsonHelpCard = new JSONObject();
                stream.Serialize("helpCard", ref jsonHelpCard);
                GLib.GUtJsSerializeRead streamHelpCard = new GLib.GUtJsSerializeRead(jsonHelpCard);
                level.m_HelpCard = SerializeCard(streamHelpCard);
            }

            stream.Serialize("expRatio", ref level.m_expRatio);
            stream.Serialize("coinRatio", ref level.m_coinRatio);
            stream.Serialize("randomMobID", ref level.m_randomMobID);

            int pvpType = 0;
            stream.Serialize("pvpType", ref pvpType);
            // The integer is cast to Pvp.PvpType as is; C# does not require it to match a declared
            // member.
            level.pvpType = (Pvp.PvpType)pvpType;
            List<Instance.LevelDropInfo> dropInfoList = new List<Instance.LevelDropInfo>();
            JSONObject jsonDropInfoListArray = new JSONObject(JSONObject.Type.ARRAY);
            stream.Serialize("levelDropList", ref jsonDropInfoListArray);
            // levelDropList is nested one level deeper, but every inner entry of card ID, level
            // and count is flattened into one list, so the grouping is not kept.
            foreach (JSONObject jsonInfo in jsonDropInfoListArray.list)
            {
                foreach (var item in jsonInfo.list)
                {
                    Instance.LevelDropInfo info = new Instance.LevelDropInfo();
                    info.m_CardID = (int)item.list[0].n;
                    info.m_CardLv = (int)item.list[1].n;
                    info.m_CardNum = (int)item.list[2].n;
                    dropInfoList.Add(info);
                }
            }
            level.m_LevelDropList = dropInfoList;
            level.InitializeStaticData();
            return level;
        }

        /// <summary>
        /// Keyed-object form of SerializeLevel. It reads the same scalar fields and drop rounds
        /// from a CJsonValue, but it pads no rounds, sets no level drop list and does not call
        /// InitializeStaticData.
        /// </summary>
        public static Instance DerializeLevel(object json)
        {
            var CJsonValue = json is CJsonValue ? json as CJsonValue : json is string ? new CJsonValue(json as string) : new CJsonValue(json);
            Instance level = new Instance();
            level.m_InfoID = CJsonValue.Get<int>("levelID");

            level.m_expRatio = CJsonValue.Get<float>("expRatio");
            level.m_coinRatio = CJsonValue.Get<float>("coinRatio");
            level.m_randomMobID = CJsonValue.Get<int>("randomMobID");
            // helperID is always stored as text, so a zero ID becomes "0" here rather than staying
            // at the default, and helpCard is passed to DeserializeCard whether or not a helper
            // exists.
            level.m_HelperID = CJsonValue.Get<int>("helperID").ToString();
            level.m_HelpCard = DeserializeCard(CJsonValue.Get("helpCard"));

            level.pvpType = (Pvp.PvpType)CJsonValue.Get<int>("pvpType");

            {
                level.m_DropList = new List<List<Instance.DropInfo>>();
                foreach (object round in CJsonValue.Get("dropList") as IList)
                {
                    // A new list is added for each round and each drop goes into the last list, so
                    // drops stay grouped by round in reply order.
                    level.m_DropList.Add(new List<Instance.DropInfo>());
                    foreach (object item in round as IList)
                    {
                        IList info = item as IList;

                        level.m_DropList[level.m_DropList.Count - 1].Add(new Instance.DropInfo()
                        {
                            m_CardID = Convert.ToInt32(info[0]),
                            m_CardLv = Convert.ToInt32(info[1]),
                            m_RoundID = Convert.ToInt32(info[2]),
                        });
                    }
                }
            }

            return level;
        }
    }


    /// <summary>
    /// Fetches the player's current instance. The request carries no fields; the reply's instance
    /// object becomes m_Level, and m_Level is set to null when instance is not an object.
    /// </summary>
    public class GetInstanceMsg : WebMsg
    {
        public Instance m_Level = null;
        public GetInstanceMsg()
            : base("player/getInstance", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                var jsonLevel = new JSONObject();
                serializer.Serialize("instance", ref jsonLevel);

                if (jsonLevel.IsObject())
                {
                    GLib.GUtJsSerializeRead streamLevel = new GLib.GUtJsSerializeRead(jsonLevel);
                    m_Level = MsgHelper.SerializeLevel(streamLevel);
                    var jsonHelper = new JSONObject();
                    // The helper contact is attached only when the level has a helper ID and the
                    // reply carries a helper object; its CardInfo then refers to the help card
                    // already parsed by SerializeLevel.
                    if (!string.IsNullOrEmpty(m_Level.m_HelperID) && serializer.Serialize("helper", ref jsonHelper) && jsonHelper.IsObject())
                    {
                        m_Level.m_Helper = new ContactInfo();
                        m_Level.m_Helper.SerializeFromJSON(jsonHelper);
                        m_Level.m_Helper.CardInfo = m_Level.m_HelpCard;
                    }
                }
                else
                {
                    m_Level = null;
                }
            }
            // Returns true in both modes, so callers judge the outcome from m_Level, not from the
            // return value.
            return true;
        }
    }

    /// <summary>
    /// Requests entry to a level with the level, card group, helper and pvp type. It reads back
    /// stamina, its update time, the card group and the instance.
    /// </summary>
    public class EnterLevelMsg : WebMsg
    {
        public int m_LevelID = 0;
        public int m_CardGroupID=0;
        public Pvp.PvpType pvpType;
        public string m_HelperID = string.Empty;
        public Instance m_Level = null;
        public EnterLevelResult m_Result;
        public long m_LastStaminaUpdateTime = 0;
        public int m_Stamina = 0;

        public EnterLevelMsg()
            : base("level/enterLevel", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("levelID", ref m_LevelID);
                serializer.Serialize("cardGroupID", ref m_CardGroupID);
                serializer.Serialize("helperID", ref m_HelperID);
                // pvpType goes through an int local because the serializer takes the value by ref
                // as an int.
                int val = (int)pvpType;
                serializer.Serialize("pvpType", ref val);
            }
            else
            {
                serializer.Serialize("stamina", ref m_Stamina);
                serializer.Serialize("updatetime", ref m_LastStaminaUpdateTime);
                serializer.Serialize("cardGroupID", ref m_CardGroupID);
                var jsonLevel = new JSONObject();
                serializer.Serialize("instance", ref jsonLevel);
                if (jsonLevel.IsObject())
                {
                    GLib.GUtJsSerializeRead streamLevel = new GLib.GUtJsSerializeRead(jsonLevel);
                    m_Level = MsgHelper.SerializeLevel(streamLevel);
                    if (m_Level != null)
                    {
                        var jsonHelper = new JSONObject();
                        if (!string.IsNullOrEmpty(m_Level.m_HelperID) && serializer.Serialize("helper", ref jsonHelper) && jsonHelper.IsObject())
                        {
                            m_Level.m_Helper = new ContactInfo();
                            m_Level.m_Helper.SerializeFromJSON(jsonHelper);
                            m_Level.m_Helper.CardInfo = m_Level.m_HelpCard;
                        }
                        // m_Result becomes OK only when an instance object was parsed; otherwise
                        // it keeps the value it had.
                        m_Result = EnterLevelResult.OK;
                    }
                }
                else
                {
                    m_Level = null;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Same request as EnterLevelMsg, sent to the guild endpoint. The reply starts with a result
    /// flag: only when it is true are stamina, the level and enemy HP read; otherwise only the
    /// error code is read.
    /// </summary>
    public class EnterGuildLevelMsg : WebMsg
    {
        public int m_LevelID = 0;
        public int m_CardGroupID = 0;
        public Pvp.PvpType pvpType;
        public string m_HelperID = string.Empty;
        public Instance m_Level = null;
        public EnterLevelResult m_Result;
        public bool _result;
        public long m_LastStaminaUpdateTime = 0;
        public int m_Stamina = 0;
        public JSONObject jBossHp = null;
        public int _error;
        public EnterGuildLevelMsg()
            : base("level/enterguildlevel", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("levelID", ref m_LevelID);
                serializer.Serialize("cardGroupID", ref m_CardGroupID);
                serializer.Serialize("helperID", ref m_HelperID);
                int val = (int)pvpType;
                serializer.Serialize("pvpType", ref val);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                if (_result)
                {
                    serializer.Serialize("stamina", ref m_Stamina);
                    serializer.Serialize("updatetime", ref m_LastStaminaUpdateTime);
                    serializer.Serialize("cardGroupID", ref m_CardGroupID);
                    var jsonLevel = new JSONObject();
                    serializer.Serialize("instance", ref jsonLevel);

                    var _enemyHp = string.Empty;
                    serializer.Serialize("enemyhp", ref _enemyHp);
                    // enemyhp arrives as a string containing JSON and is parsed into its own
                    // JSONObject, stored in jBossHp.
                    jBossHp = new JSONObject(_enemyHp, true);

                    if (jsonLevel.IsObject())
                    {
                        GLib.GUtJsSerializeRead streamLevel = new GLib.GUtJsSerializeRead(jsonLevel);
                        m_Level = MsgHelper.SerializeLevel(streamLevel);
                        if (m_Level != null)
                        {
                            var jsonHelper = new JSONObject();
                            if (!string.IsNullOrEmpty(m_Level.m_HelperID) && serializer.Serialize("helper", ref jsonHelper) && jsonHelper.IsObject())
                            {
                                m_Level.m_Helper = new ContactInfo();
                                m_Level.m_Helper.SerializeFromJSON(jsonHelper);
                                m_Level.m_Helper.CardInfo = m_Level.m_HelpCard;
                            }
                            m_Result = EnterLevelResult.OK;
                        }
                    }
                    else
                    {
                        m_Level = null;
                    }
                }
                else
                {
                    // On failure only the numeric error is read; m_Level stays null and m_Result
                    // keeps its earlier value.
                    serializer.Serialize("error", ref _error);
                }
            }
            return true;
        }
    }


    /// <summary>
    /// Reports a finished level run with its drops and combat figures, and reads back the outcome,
    /// stamina and reward cards.
    /// </summary>
    public class LeaveLevelMsg : WebMsg
    {
        public bool m_Completed = false;
        public int passCount = -1;
        /// <summary>
        /// Holds one inner list of drop indices per round. It must be set before sending, since
        /// write mode iterates it and a null list throws NullReferenceException.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.List<int>> m_DropIndexList = null;
        public int m_DropMoney = 0;
        public List<Card> m_CardList = null;
        public List<Card> levelGroupCards=null;
        public int reviveCount = 0;
        public int killCount = 0;
        public int maxCombo = 0;
        public int starCount = 0;
        public int totalDamage = 0;
        public int m_LevelID = 0;
        public int m_Status = 0;
        /// <summary>
        /// starCount is the value sent, while m_StarCount receives the value read back.
        /// </summary>
        public int m_StarCount = 0;
        public LeaveLevelResult m_Result = LeaveLevelResult.Unknown;
        public JSONObject m_Attributes = null;
        public long m_LastStaminaUpdateTime = 0;
        public int m_Stamina = 0;

        public LeaveLevelMsg()
            : base("level/leaveLevel", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("completed", ref m_Completed);
                serializer.Serialize("dropMoney", ref m_DropMoney);
                serializer.Serialize("reviveCount", ref reviveCount);
                serializer.Serialize("killCount", ref killCount);
                serializer.Serialize("maxCombo", ref maxCombo);
                serializer.Serialize("totalDamage", ref totalDamage);
                var dropList = new JSONObject(JSONObject.Type.ARRAY);
                foreach (var round in m_DropIndexList)
                {
                    var jsonRound = new JSONObject(JSONObject.Type.ARRAY);
                    foreach (int index in round)
                    {
                        jsonRound.AddField(index);
                    }
                    dropList.list.Add(jsonRound);
                }
                // Each round becomes a JSON array of its indices, so three rounds with indices
                // {0,2}, {} and {1} are sent as [[0,2],[],[1]].
                serializer.Serialize("dropList", ref dropList);
                serializer.Serialize("starCount", ref starCount);
            }
            else
            {
                bool result = false;
                serializer.Serialize("result", ref result);
                // A false result maps to Unknown; read mode sets no other failure value.
                m_Result = result ? LeaveLevelResult.OK : LeaveLevelResult.Unknown;
                // Level ID and status are zeroed before being read, so they do not start from
                // values left by an earlier read.
                m_LevelID = m_Status = 0;
                serializer.Serialize("levelID", ref m_LevelID);
                serializer.Serialize("status", ref m_Status);
                serializer.Serialize("starCount", ref m_StarCount);
                serializer.Serialize("passCount",ref this.passCount);
                serializer.Serialize("stamina", ref m_Stamina);
                serializer.Serialize("updatetime", ref m_LastStaminaUpdateTime);
                if (result)
                {
                    var jsonCardList = new JSONObject();
                    serializer.Serialize("cardList", ref jsonCardList);
                    // Cards for which SerializeCard returns null are skipped, so m_CardList can be
                    // shorter than the cardList array.
                    m_CardList = new List<Card>(jsonCardList.list.Count);
                    foreach (var jsonCard in jsonCardList.list)
                    {
                        GLib.GUtJsSerializeRead streamCard = new GLib.GUtJsSerializeRead(jsonCard);
                        Card card = MsgHelper.SerializeCard(streamCard);
                        if (card != null)
                        {
                            m_CardList.Add(card);
                        }
                    }
                    m_Attributes = new JSONObject();
                    serializer.Serialize("detail", ref m_Attributes);

                    var jsonlevelGroupCards = new JSONObject();
                    serializer.Serialize("levelGroupCards", ref jsonlevelGroupCards);
                    this.levelGroupCards = new List<Card>();
                    // levelGroupCards is filled the same way, skipping null cards; it is only
                    // assigned when result is true.
                    foreach (var jsonCard in jsonlevelGroupCards.list)
                    {
                        GLib.GUtJsSerializeRead streamCard = new GLib.GUtJsSerializeRead(jsonCard);
                        Card card = MsgHelper.SerializeCard(streamCard);
                        if (card != null)
                        {
                            this.levelGroupCards.Add(card);
                        }
                    }
                }
                else
                {
                    // On failure m_CardList and m_Attributes get empty values, so callers can read
                    // them without null checks; levelGroupCards is not assigned in this branch.
                    m_CardList = new List<Card>();
                    m_Attributes = new JSONObject(JSONObject.Type.OBJECT);
                }
            }
            return true;
        }
    }
}
