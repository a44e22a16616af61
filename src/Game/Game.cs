/*
 * Request and response messages for game web endpoints: each class passes its route string to the
 * WebMsg base and overrides Serialize. When serializer.WriteMode is set, Serialize writes the
 * request fields under their JSON keys. Otherwise it reads the server's reply into public fields.
 * Card objects in replies are turned into Card instances by MsgHelper.SerializeCard, fed by a
 * GUtJsSerializeRead reader over each card's JSON; null results are usually dropped. Every
 * Serialize shown returns true whatever the payload held, so success must be judged from the
 * parsed result fields. GetOpponentGroupDataMsg also fills the shared
 * Pvp.RackBattleOpponentCardAlbums collection.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using GLib;

namespace Game
{
    /// <summary>
    /// Ends a guild level run. The request reports the run's statistics, drops and enemy HP. The
    /// reply carries the outcome, the level state and, on success, the cards and coin awarded.
    /// </summary>
    public class LeaveGuildLevelMsg : WebMsg
    {
        /// <summary>
        /// Stays Unknown until a reply is read; the read branch then sets OK or Failed from the
        /// boolean "result" key.
        /// </summary>
        public LeaveLevelResult m_Result = LeaveLevelResult.Unknown;
        public bool m_Completed;
        /// <summary>
        /// Each inner list becomes its own JSON array inside "dropList", so the nesting is kept on
        /// the wire. It must be non-null before a write, because the loop over it has no null
        /// check.
        /// </summary>
        public List<List<int>> m_DropIndexList;
        public int m_DropMoney;

        /// <summary>
        /// Starts at -1 and is overwritten from the reply's "passCount".
        /// </summary>
        public int passCount = -1;
        public int reviveCount;
		public int killCount;
        public int maxCombo;
        public int starCount;

        public int totalDamage;

        /// <summary>
        /// Level id sent with the request. The reply's level id goes into m_LevelID instead, so the
        /// two fields can differ.
        /// </summary>
        public int _levelid;
        public int addCoin;
        /// <summary>
        /// Sent as "isgiveup"; -1 is the value written when the caller never sets it.
        /// </summary>
        public int isGiveUp = -1;

        public List<Card> m_CardList;
        public List<Card> levelGroupCards;
        public int m_LevelID;
        public int m_Status;
        public int m_StarCount;
        public JSONObject m_Attributes;
        /// <summary>
        /// Sent as "enemyhp" in the same nested-array shape as the drop list. Like m_DropIndexList,
        /// it must be non-null before a write.
        /// </summary>
        public List<List<float>> m_enemyHpList;

        public LeaveGuildLevelMsg()
            : base("level/leaveguildlevel", null)
        { }

        /// <summary>
        /// Write mode sends the run summary. Read mode decodes the reply and always leaves
        /// m_CardList and m_Attributes non-null.
        /// </summary>
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("levelID", ref _levelid);
                serializer.Serialize("completed", ref m_Completed);
                serializer.Serialize("dropMoney", ref m_DropMoney);
                serializer.Serialize("reviveCount", ref reviveCount);
                serializer.Serialize("killCount", ref killCount);
                serializer.Serialize("maxCombo", ref maxCombo);
                serializer.Serialize("totalDamage", ref totalDamage);

                // Both outer arrays are created up front. The drop list is written before
                // "starCount" and the HP list after it, matching the order of the key writes
                // below.
                var dropList = new JSONObject(JSONObject.Type.ARRAY);
                var hpList = new JSONObject(JSONObject.Type.ARRAY);
                // Worked example: m_DropIndexList [[3,7],[2]] becomes the JSON array [[3,7],[2]].
                // An empty outer list sends an empty array rather than omitting the key.
                foreach (var item in m_DropIndexList)
                {
                    JSONObject list = new JSONObject(JSONObject.Type.ARRAY);
                    foreach (var innerItem in item)
                    {
                        list.AddField(innerItem);
                    }

                    dropList.list.Add(list);
                }

                serializer.Serialize("dropList", ref dropList);
                serializer.Serialize("starCount", ref starCount);

                foreach (var item in m_enemyHpList)
                {
                    JSONObject list = new JSONObject(JSONObject.Type.ARRAY);
                    foreach (var innerItem in item)
                    {
                        list.AddField(innerItem);
                    }

                    hpList.list.Add(list);
                }
                serializer.Serialize("enemyhp", ref hpList);
                serializer.Serialize("isgiveup", ref isGiveUp);
            }
            else
            {
                // The reply flag is read into a local first, so the branch below can choose
                // between the full and the empty result shape.
                bool result = false;
                serializer.Serialize("result", ref result);
                m_Result = (result ? LeaveLevelResult.OK : LeaveLevelResult.Failed);

                // Both fields are zeroed before reading, so a reused message starts from 0 rather
                // than from an earlier reply's values.
                m_LevelID = m_Status = 0;
                serializer.Serialize("levelID", ref m_LevelID);
                serializer.Serialize("status", ref m_Status);
                serializer.Serialize("starCount", ref m_StarCount);
                serializer.Serialize("passCount", ref passCount);


                // Cards, details, coin and group cards are parsed only on success. addCoin and
                // levelGroupCards are not touched on failure.
                if (result)
                {
                    JSONObject jsCardsList;
                    jsCardsList = new JSONObject();
                    serializer.Serialize("cardList", ref jsCardsList);
                    // The list is sized from the JSON count. Cards that SerializeCard returns as
                    // null are skipped, so the final count can be smaller.
                    m_CardList = new List<Card>(jsCardsList.list.Count);
                    foreach (JSONObject jsCard in jsCardsList.list)
                    {
                        GUtJsSerializeRead serializerCard = new GUtJsSerializeRead(jsCard);
                        Card card = MsgHelper.SerializeCard(serializerCard);
                        if (card != null)
                        {
                            m_CardList.Add(card);
                        }
                    }

                    // The raw "detail" object is kept as JSON for callers to read; it is not
                    // converted here.
                    m_Attributes = new JSONObject();
                    serializer.Serialize("detail", ref m_Attributes);

                    serializer.Serialize("addCoin", ref addCoin);

                    // Parsed like cardList, but into a freshly allocated list each time.
                    var jcg = new JSONObject();
                    serializer.Serialize("levelGroupCards", ref jcg);
                    this.levelGroupCards = new List<Card>();
                    foreach (JSONObject jsCard in jcg.list)
                    {
                        GUtJsSerializeRead serializerCard = new GUtJsSerializeRead(jsCard);
                        Card card = MsgHelper.SerializeCard(serializerCard);
                        if (card != null)
                        {
                            this.levelGroupCards.Add(card);
                        }
                    }
                }
                else
                {
                    // On failure callers still get an empty card list and an empty JSON object, so
                    // they can iterate without null checks.
                    m_CardList = new List<Card>();
                    m_Attributes = new JSONObject(JSONObject.Type.OBJECT);
                }
            }

            return true;
        }
    }
    /// <summary>
    /// Fetches the player's per-level records. The request sends nothing; the reply becomes a
    /// dictionary keyed by level id.
    /// </summary>
    public class GetLevelRecordsMsg : WebMsg
    {
        public Dictionary<int, LevelRecord> m_Records;

        public GetLevelRecordsMsg()
            : base("player/getlevelRecords", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                JSONObject jsLevelList;
                jsLevelList = new JSONObject();
                serializer.Serialize("records", ref jsLevelList);
                // The dictionary is sized from the JSON array length.
                m_Records = new Dictionary<int, LevelRecord>(jsLevelList.list.Count);


                // A single reader is reused for every entry by swapping its JsonData, instead of
                // allocating one per level.
                GUtJsSerializeRead serializerLevel = new GUtJsSerializeRead();
                foreach (JSONObject jsLevel in jsLevelList.list)
                {
                    serializerLevel.JsonData = jsLevel;

                    int id = 0;
                    int rank = 0;
                    int starCount = 0;
                    serializerLevel.Serialize("id", ref id);
                    // The reply's "status" value is stored as the record's Rank.
                    serializerLevel.Serialize("status", ref rank);
                    serializerLevel.Serialize("starCount", ref starCount);

                    // Dictionary.Add throws ArgumentException if two entries share the same id, so
                    // the reply must list each id at most once.
                    m_Records.Add(id, new LevelRecord() { ID = id, Rank = rank, StarCount = starCount });
                }
            }

            return true;
        }
    }

	/// <summary>
	/// Fetches activity records and groups them by activity, each holding a map from level id to
	/// pass count.
	/// </summary>
	public class GetActivityRecordsMsg : WebMsg
	{
		public Dictionary<int, ActivityRecord> m_Records;

		public GetActivityRecordsMsg()
			: base("activity/getactivityRecords", null)
		{ }

		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
            if (serializer.WriteMode)
            {
            }
            else
            {
                // Here the whole reply root is the array, not a keyed field, so the serializer's
                // JsonData is used directly.
                JSONObject jsLevelList = serializer.JsonData;
                m_Records = new Dictionary<int, ActivityRecord>(jsLevelList.list.Count);


                GUtJsSerializeRead serializerLevel = new GUtJsSerializeRead();
                foreach (JSONObject jsLevel in jsLevelList.list)
                {
                    serializerLevel.JsonData = jsLevel;

					// A new record is created on every pass but stored only when its activity id
					// is seen for the first time.
					ActivityRecord ac = new ActivityRecord();
					int activityId = 0;
					int id = 0;
					int starCount = 0;

					serializerLevel.Serialize("ActivityID", ref activityId);
					serializerLevel.Serialize("LevelID", ref id);
					// PassTimes is read into the variable named starCount and stored as the value
					// for that level.
					serializerLevel.Serialize("PassTimes", ref starCount);

					// Worked example: entries (ActivityID 5, LevelID 2, PassTimes 3) and (5, 4, 1)
					// give one record for 5 with map {2:3, 4:1}. A repeated level id within an
					// activity overwrites the earlier value instead of throwing.
					if (!m_Records.ContainsKey(activityId))
					{
						ac.activityID = activityId;
						ac.m_RecordList = new Dictionary<int,int>();
						ac.m_RecordList[id] = starCount;
						m_Records[activityId] = ac;
					}
					else
					{
						m_Records[activityId].m_RecordList[id] = starCount;
					}
                }
            }

			return true;
		}
	}

    /// <summary>
    /// Reads which cards the player has used in this activity mode, as a list of strings taken from
    /// the "cardjs" array.
    /// </summary>
    public class get_legendpve_used_card : WebMsg
    {
        public bool _result;
        public JSONObject _cardjs;
        public List<string> _cardlist;

        public get_legendpve_used_card()
            : base("activity/get_legendpve_used_card", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("result", ref this._result);

                serializer.Serialize("cardjs", ref this._cardjs);

                _cardlist = new List<string>();
                // Index 0 of the array is skipped. Each later element must be an array with at
                // least two entries, and the second entry's string is taken. For example, [h,
                // [a,"x"], [b,"y"]] yields ["x","y"].
                for (int i = 1; i < this._cardjs.list.Count; i++)
                {
                    _cardlist.Add(this._cardjs.list[i].list[1].str);
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Sends the chosen group index and reads back a single success flag.
    /// </summary>
    public class set_legendpve_select_group_index : WebMsg
    {
        public int _selectindex;
        public bool _result;

        public set_legendpve_select_group_index()
            : base("activity/set_legendpve_select_group_index", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("selectindex", ref this._selectindex);
            }
            else
            {
                serializer.Serialize("result", ref this._result);
            }

            return true;
        }
    }

    /// <summary>
    /// Buys the reward for one level. The reply gives a success flag, an error code, the price and
    /// the cards granted.
    /// </summary>
    public class buy_LegendReward : WebMsg
    {
        public int _levelid;
        public bool _result;
        public int _error;
        public List<Card> _cards;
        public int _price;

        public buy_LegendReward()
            : base("activity/buy_LegendReward", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("levelid", ref this._levelid);
            }
            else
            {
                // tempCards starts null. Cards are parsed only if the read below assigns it, and
                // _cards is otherwise left empty.
                JSONObject tempCards = null;
                string name = string.Empty;
                _cards = new List<Card>();

                serializer.Serialize("result", ref this._result);

                serializer.Serialize("error", ref this._error);

                serializer.Serialize("cards", ref tempCards);

                serializer.Serialize("price", ref this._price);

                if (tempCards != null)
                {

                    // Elements whose str is empty are skipped. The rest are parsed and added even
                    // if SerializeCard returns null, unlike most lists in this file.
                    for (int x = 0; x < tempCards.list.Count; x++)
                    {
                        if (tempCards.list[x].str != string.Empty)
                        {
                            GUtJsSerializeRead serializerCard = new GUtJsSerializeRead(tempCards.list[x]);
                            var card = MsgHelper.SerializeCard(serializerCard);
                            _cards.Add(card);
                        }
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Reads the card album: a total size and a list of cards in compact form.
    /// </summary>
    public class GetCardAlbumMsg : WebMsg
    {
        public List<Card> m_CardList;
        public int m_TotalSize;

        public GetCardAlbumMsg()
            : base("player/getCardAlbum", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                m_TotalSize = 0;
                // Reset to 0 before reading, so a reused message does not keep an old total.
                serializer.Serialize("total", ref m_TotalSize);

                JSONObject jsCardKeys;
                jsCardKeys = new JSONObject();
                serializer.Serialize("card_keys", ref jsCardKeys);
                List<string> cardKeys = new List<string>(jsCardKeys.list.Count);

                JSONObject jsCardsList;
                jsCardsList = new JSONObject();
                serializer.Serialize("cardlist", ref jsCardsList);
                m_CardList = new List<Card>(jsCardsList.list.Count);
                GUtJsSerializeRead serializerCard = new GUtJsSerializeRead();
                foreach (JSONObject jsCard in jsCardsList.list)
                {
                    // Album entries use the compact card format, so each raw JSON entry goes
                    // straight to SerializeCardCompact without a reader.
                    Card card = MsgHelper.SerializeCardCompact(jsCard);
                    if (card != null)
                    {
                        m_CardList.Add(card);
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Saves card group layouts. The request is sent in one of two shapes depending on which input
    /// field is set; the reply is a single result enum.
    /// </summary>
    public class FormCardGroupMsg
    : WebMsg
    {
        public FormCardGroupResult m_Result = FormCardGroupResult.Unknown;
        public int m_GroupID;
        public int _Power;
        public List<int> _PowerList;
        public List<string> m_CardIDs;
        public Dictionary<int, List<string>> m_GroupData;

        public FormCardGroupMsg()
            : base("player/formCardGroup", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            // groupID is always sent. m_GroupData takes priority over m_CardIDs, and if both are
            // null only groupID is written.
            if (serializer.WriteMode)
            {
                serializer.Serialize("groupID", ref m_GroupID);
                if(m_GroupData != null)
                {
                    var jsCardList = new JSONObject(JSONObject.Type.OBJECT);
                    foreach(var keyValuePair in m_GroupData)
                    {
                        var jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                        // Worked example: m_GroupData {1: ["a","b"], 2: ["c"]} becomes
                        // {"1":["a","b"],"2":["c"]}. Keys are written as strings because JSON
                        // object keys are strings.
                        keyValuePair.Value.ForEach((string x) => jsIDList.AddField(x));
                        jsCardList.AddField(keyValuePair.Key.ToString(), jsIDList);
                    }

                    serializer.Serialize("groupList", ref jsCardList);
                    var jsPowerList = new JSONObject(JSONObject.Type.ARRAY);
                    if ( _PowerList != null )
                        _PowerList.ForEach((int x) => jsPowerList.AddField(x));
                    // "powerlist" is always written in this branch, as an empty array when
                    // _PowerList is null.
                    serializer.Serialize("powerlist", ref jsPowerList);
                }
                else if ( m_CardIDs != null )
                {
                    var jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                    if ( m_CardIDs != null)
                        m_CardIDs.ForEach((string x) => jsIDList.AddField(x));
                    // Single-group form: the card id list plus one "power" value.
                    serializer.Serialize("cardlist", ref jsIDList);
                    serializer.Serialize("power", ref _Power);
                }
            }
            else
            {
                // ReadEnum falls back to Unknown, which is also the field's initial value.
                m_Result = MsgHelper.ReadEnum<FormCardGroupResult>(
                    serializer, "result", FormCardGroupResult.Unknown);
            }
            return true;
        }
    }

    /// <summary>
    /// Sells cards by id. The reply gives the reward cards and the total sale price.
    /// </summary>
    public class SellCardMsg
    : WebMsg
    {
        public List<string> m_CardIDs;
        public int m_TotalSalePrice;
        public List<Card> m_RewardCardList;

        public SellCardMsg()
            : base("card/soldCard", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                // A null m_CardIDs still sends an empty "cardids" array.
                JSONObject jsIDList;
                jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                if ( m_CardIDs != null)
                    m_CardIDs.ForEach((string x) => jsIDList.AddField(x));
                serializer.Serialize("cardids", ref jsIDList);
            }
            else
            {
                JSONObject jsCardList;
                jsCardList = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("reward_cards", ref jsCardList);

                // Null cards are dropped from the reward list, so it can be shorter than the JSON
                // array.
                m_RewardCardList = new List<Card>(jsCardList.list.Count);
                GUtJsSerializeRead serializerCard = new GUtJsSerializeRead();
                foreach (JSONObject jsCard in jsCardList.list)
                {
                    serializerCard.JsonData = jsCard;
                    Card card = MsgHelper.SerializeCard(serializerCard);
                    if (card != null)
                    {
                        m_RewardCardList.Add(card);
                    }
                }

                m_TotalSalePrice = 0;
                serializer.Serialize("totalPrice", ref m_TotalSalePrice);
            }

            return true;
        }
    }

    /// <summary>
    /// Sells cards with per-card amounts. The ids and amounts are sent as two separate arrays in
    /// list order, and their lengths are not checked against each other.
    /// </summary>
    public class SoldCardWithAmountMsg
    : WebMsg
    {
        public List<string> m_CardIDs;
        public List<int> m_CardAmounts;
        public bool m_IsBreakMode;
        public bool m_IsFragment;
        public int m_TotalSalePrice;
        public bool m_Result;
        public List<Card> m_RewardCardList;

        public SoldCardWithAmountMsg()
            : base("card/soldCardWithAmount", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                JSONObject jsIDList;
                jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                if (m_CardIDs != null)
                    m_CardIDs.ForEach((string x) => jsIDList.AddField(x));
                serializer.Serialize("cardids", ref jsIDList);

                JSONObject jsAmountList;
                jsAmountList = new JSONObject(JSONObject.Type.ARRAY);
                if (m_CardAmounts != null)
                    m_CardAmounts.ForEach((int x) => jsAmountList.AddField(x));
                serializer.Serialize("cardamounts", ref jsAmountList);
                // Both flags are sent on every write, as false unless the caller sets them.
                serializer.Serialize("isBreakMode", ref m_IsBreakMode);
                serializer.Serialize("isFragment", ref m_IsFragment);
            }
            else
            {
                JSONObject jsCardList;
                jsCardList = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("reward_cards", ref jsCardList);

                m_RewardCardList = new List<Card>(jsCardList.list.Count);
                GUtJsSerializeRead serializerCard = new GUtJsSerializeRead();
                foreach (JSONObject jsCard in jsCardList.list)
                {
                    serializerCard.JsonData = jsCard;
                    Card card = MsgHelper.SerializeCard(serializerCard);
                    if (card != null)
                    {
                        m_RewardCardList.Add(card);
                    }
                }

                m_TotalSalePrice = 0;
                serializer.Serialize("totalPrice", ref m_TotalSalePrice);

                // "result" is read last, after the rewards and price are already filled in.
                serializer.Serialize("result", ref m_Result);
            }
            return true;
        }
    }

    /// <summary>
    /// Reads the red-envelope state: a flag, a day count, an end time and a deposit string. The
    /// request sends nothing.
    /// </summary>
    public class GetRedEnvelopesMsg : WebMsg
    {
        public bool m_result;
        public int m_days;
        public DateTimeOffset m_endtime;
        public string m_dailydeposit = string.Empty;
        public string dateTimeString = string.Empty;


        public GetRedEnvelopesMsg()
            : base("player/redenvelopes", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (!serializer.WriteMode)
            {
                serializer.Serialize("result", ref m_result);
                serializer.Serialize("days", ref m_days);

                serializer.Serialize("endtime", ref dateTimeString);
                // The end time arrives as a string. If it does not parse, TryParse sets m_endtime
                // to DateTimeOffset.MinValue.
                DateTimeOffset.TryParse(dateTimeString, out m_endtime);
                serializer.Serialize("deposit", ref m_dailydeposit);
            }

            return true;
        }
    }

    /// <summary>
    /// Claims a gold reward and reads the amount and a deadline. The deadline is parsed from a
    /// string the same way as in GetRedEnvelopesMsg.
    /// </summary>
    public class GetRedGoldMsg : WebMsg
    {
        public bool m_result;
        public int m_gold;
        public DateTimeOffset m_gettime;
        public string gettimeString = string.Empty;


        public GetRedGoldMsg()
            : base("player/getredenvelope", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (!serializer.WriteMode)
            {
                serializer.Serialize("result", ref m_result);
                serializer.Serialize("gold", ref m_gold);
                serializer.Serialize("deadline", ref gettimeString);
                DateTimeOffset.TryParse(gettimeString, out m_gettime);
            }

            return true;
        }
    }

    /// <summary>
    /// Claims a stamina item and reads the value, the new stamina and a deadline string, parsed
    /// with TryParse.
    /// </summary>
    public class GetMilkMsg : WebMsg
    {
        public bool m_result;
        public int m_value;
        public int m_stamina;
        public DateTimeOffset m_gettime;
        public string gettimeString = string.Empty;


        public GetMilkMsg()
            : base("player/get_milk", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (!serializer.WriteMode)
            {
                serializer.Serialize("result", ref m_result);
                serializer.Serialize("value", ref m_value);
                serializer.Serialize("stamina", ref m_stamina);
                serializer.Serialize("deadline", ref gettimeString);
                DateTimeOffset.TryParse(gettimeString, out m_gettime);
            }

            return true;
        }
    }

    /// <summary>
    /// Loads an opponent's card data for ranked PvP. Equipment and totem cards go into the shared
    /// Pvp collection, and general cards go into this message's generallist.
    /// </summary>
    public class GetOpponentGroupDataMsg
        : WebMsg
    {
        public bool m_result;
        public long m_opponentid;
        public int m_saint;
        public int m_power;
        public List<Card> generallist = new List<Card>();
        public string m_generallist;
        List<Card> equipmentlist = new List<Card>();
        List<Card> totemlist = new List<Card>();
        public GetOpponentGroupDataMsg()
            : base("pvp/rank_battle_opponentdata", null)
        { }

        /// <summary>
        /// Write mode sends only the opponent id. Read mode parses the nested "generallist" JSON
        /// string.
        /// </summary>
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("opponent_id", ref m_opponentid);
            }
            else
            {
                // The shared collection is cleared first, so it holds only the cards of the
                // opponent being loaded now.
                Pvp.RackBattleOpponentCardAlbums.Clear();
                serializer.Serialize("result", ref m_result);
                serializer.Serialize("power", ref m_power);
                serializer.Serialize("saint", ref m_saint);
                serializer.Serialize("generallist", ref m_generallist);
                // "generallist" is a JSON document encoded as a string. It is parsed into its own
                // object and read through a separate serializer.
                JSONObject tempObj = new JSONObject(m_generallist, true);
                GUtJsSerializeRead tempSerializer = new GUtJsSerializeRead(tempObj);
                JSONObject jsEquipmentList = new JSONObject(JSONObject.Type.ARRAY);
                tempSerializer.Serialize("equipment", ref jsEquipmentList);
                if (jsEquipmentList != null)
                {
                    foreach (JSONObject jsCard in jsEquipmentList.list)
                    {
                        if (jsCard != null)
                        {
                            GUtJsSerializeRead serializerCard = new GUtJsSerializeRead(jsCard);
                            Card card = MsgHelper.SerializeCard(serializerCard);
                            if (card != null)
                            {
                                // Cards are keyed by their ID in the shared collection. Equipment,
                                // totem_1, totem_2 and totem_3 all go into this same collection in
                                // that order.
                                Pvp.RackBattleOpponentCardAlbums.Add(card.ID, card);
                            }
                        }
                    }
                }
                JSONObject jsTotemList = new JSONObject(JSONObject.Type.ARRAY);
                tempSerializer.Serialize("totem_1", ref jsTotemList);
                if (jsTotemList != null)
                {
                    foreach (JSONObject jsCard in jsTotemList.list)
                    {
                        if (jsCard != null)
                        {
                            GUtJsSerializeRead serializerCard = new GUtJsSerializeRead(jsCard);
                            Card card = MsgHelper.SerializeCard(serializerCard);
                            if (card != null)
                            {
                                Pvp.RackBattleOpponentCardAlbums.Add(card.ID, card);
                            }
                        }
                    }
                }
                JSONObject jsTotemList2 = new JSONObject(JSONObject.Type.ARRAY);
                tempSerializer.Serialize("totem_2", ref jsTotemList2);

                if (jsTotemList2 != null)
                {
                    foreach (JSONObject jsCard in jsTotemList2.list)
                    {
                        if (jsCard != null)
                        {
                            GUtJsSerializeRead serializerCard = new GUtJsSerializeRead(jsCard);
                            Card card = MsgHelper.SerializeCard(serializerCard);
                            if (card != null)
                            {
                                Pvp.RackBattleOpponentCardAlbums.Add(card.ID, card);
                            }
                        }
                    }
                }
                JSONObject jsTotemList3 = new JSONObject(JSONObject.Type.ARRAY);
                tempSerializer.Serialize("totem_3", ref jsTotemList3);
                if (jsTotemList3 != null)
                {
                    foreach (JSONObject jsCard in jsTotemList3.list)
                    {
                        if (jsCard != null)
                        {
                            GUtJsSerializeRead serializerCard = new GUtJsSerializeRead(jsCard);
                            Card card = MsgHelper.SerializeCard(serializerCard);
                            if (card != null)
                            {
                                Pvp.RackBattleOpponentCardAlbums.Add(card.ID, card);
                            }
                        }
                    }
                }
                // General cards are added to the instance list, which is created once with the
                // object and is not cleared here.
                JSONObject jsGeneralList = new JSONObject(JSONObject.Type.ARRAY);
                tempSerializer.Serialize("general", ref jsGeneralList);

                if (jsGeneralList != null)
                {
                    foreach (JSONObject jsCard in jsGeneralList.list)
                    {
                        if (jsCard != null)
                        {
                            GUtJsSerializeRead serializerCard = new GUtJsSerializeRead(jsCard);
                            // Unlike the other sections, a null result from SerializeCard is added
                            // to the list as is.
                            generallist.Add(MsgHelper.SerializeCard(serializerCard));
                        }
                    }
                }

            }

            return true;

        }
    }
    /// <summary>
    /// Equips one card onto a slot of a target card. The reply returns the updated card, any reward
    /// cards and the id of a removed card.
    /// </summary>
    public class EquipCardMsg
    : WebMsg
    {
        public Card m_Card;

        public string m_targetCardId = string.Empty;
        /// <summary>
        /// Slot 1 is sent unless the caller changes it.
        /// </summary>
        public int m_equipSlot = 1;
        public string m_equipCardId = string.Empty;
        public List<Card> m_RewardCardList;

        public string m_RemoveCardId = string.Empty;

        public EquipCardMsg()
            : base("card/equipCard", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("targetCardId", ref m_targetCardId);
                serializer.Serialize("equipSlot", ref m_equipSlot);
                serializer.Serialize("equipCardId", ref m_equipCardId);
            }
            else
            {
                JSONObject jsCardInfo = new JSONObject(JSONObject.Type.OBJECT);
                // Cleared first, and set only when the "card" key is read successfully, so null
                // means no card was returned.
                m_Card = null;
                if (serializer.Serialize("card", ref jsCardInfo))
                {
                    GUtJsSerializeRead serializeCard = new GUtJsSerializeRead(jsCardInfo);
                    m_Card = MsgHelper.SerializeCard(serializeCard);
                }

                JSONObject jsCardList;
                jsCardList = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("reward_cards", ref jsCardList);

                m_RewardCardList = new List<Card>(jsCardList.list.Count);
                // One reader is reused across entries by reassigning JsonData on each pass. The
                // constructor argument is replaced before the first card is parsed.
                GUtJsSerializeRead serializerCard = new GUtJsSerializeRead(jsCardList);
                foreach (JSONObject jsCard in jsCardList.list)
                {
                    serializerCard.JsonData = jsCard;
                    Card card = MsgHelper.SerializeCard(serializerCard);
                    if (card != null)
                    {
                        m_RewardCardList.Add(card);
                    }
                }

                // Read after the rewards. The field keeps its earlier value, initially empty, if
                // the read does not assign it.
                serializer.Serialize("remove_card_id", ref m_RemoveCardId);

            }

            return true;
        }
    }

    /// <summary>
    /// Sells a quantity of one card or fragment. The reply echoes the id, fragment id and amount,
    /// overwriting the request fields.
    /// </summary>
    public class SellCardWithAmountMsg
    : WebMsg
    {
        public int m_Amount;
        public int m_TotalSalePrice;
        public bool m_Result;
        public List<Card> m_RewardCardList;
        public string m_CardID = string.Empty;
        public string m_FragmentID = string.Empty;

        public SellCardWithAmountMsg()
            : base("card/sellCardWithAmount", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("card_id", ref m_CardID);
                serializer.Serialize("fragment_id", ref m_FragmentID);
                serializer.Serialize("amount", ref m_Amount);
            }
            else
            {
                // The price is reset before reading so that a reused message does not keep an old
                // total.
                m_TotalSalePrice = 0;
                serializer.Serialize("result", ref m_Result);
                serializer.Serialize("card_id", ref m_CardID);
                serializer.Serialize("fragment_id", ref m_FragmentID);
                serializer.Serialize("amount", ref m_Amount);
                serializer.Serialize("total_price", ref m_TotalSalePrice);

                JSONObject jsCardList;
                jsCardList = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("reward_cards", ref jsCardList);

                m_RewardCardList = new List<Card>(jsCardList.list.Count);
                GUtJsSerializeRead serializerCard = new GUtJsSerializeRead();
                foreach (JSONObject jsCard in jsCardList.list)
                {
                    serializerCard.JsonData = jsCard;
                    Card card = MsgHelper.SerializeCard(serializerCard);
                    if (card != null)
                    {
                        m_RewardCardList.Add(card);
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Reads the player's card groups as lists of card id strings.
    /// </summary>
    public class GetCardGroupMsg
    : WebMsg
    {
        public List<List<string>> m_CardGroupList;

        public GetCardGroupMsg()
            : base("player/getCardGroup", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                JSONObject jsGroupList;
                jsGroupList = new JSONObject();
                serializer.Serialize("cardGrouplist", ref jsGroupList);

                // Common.MaxCardGroupNum and 7 are only initial capacities. The lists grow to
                // whatever the reply contains.
                m_CardGroupList = new List<List<string>>(Common.MaxCardGroupNum);
                foreach (JSONObject jsGroup in jsGroupList.list)
                {
                    List<string> group = new List<string>(7);
                    foreach (JSONObject jsID in jsGroup.list)
                    {
                        // A non-string entry becomes an empty slot instead of being dropped, so
                        // each id keeps its position in the group. For example, ["a", null, "b"]
                        // gives ["a", "", "b"].
                        if (jsID.type == JSONObject.Type.STRING)
                        {
                            group.Add(jsID.str);
                        }
                        else
                        {
                            group.Add(string.Empty);
                        }
                    }
                    m_CardGroupList.Add(group);
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Wakes up a card using material cards. The reply gives a success flag, the updated card, fees
    /// and a surpass flag.
    /// </summary>
    public class CardWakeupMsg
    : WebMsg
    {
        public bool m_Result;
        public Card m_WakeupCard; // may be null!
        public string m_WakeupCardID = string.Empty;
        public List<string> m_MaterialIDs;
        public int m_SilverFee;
        public int m_GoldFee;
        public bool m_hadSurpass;

        public CardWakeupMsg()
            : base("card/wakeupCard", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("cardID", ref m_WakeupCardID);

                JSONObject jsIDList;
                jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                if ( m_MaterialIDs != null)
                    m_MaterialIDs.ForEach((string x) => jsIDList.AddField(x));
                // A null m_MaterialIDs still sends an empty "matIDs" array.
                serializer.Serialize("matIDs", ref jsIDList);
            }
            else
            {
                m_Result = false;
                serializer.Serialize("result", ref m_Result);

                m_WakeupCardID = null;
                JSONObject jsCardInfo = new JSONObject();
                // m_WakeupCard is assigned only when "targetCard" is read successfully; otherwise
                // it keeps its previous value.
                if (serializer.Serialize("targetCard", ref jsCardInfo))
                {
                    GUtJsSerializeRead serializeCard = new GUtJsSerializeRead();
                    serializeCard.JsonData = jsCardInfo;
                    m_WakeupCard = MsgHelper.SerializeCard(serializeCard);
                }

                // Each fee and the surpass flag is reset before its read, so a reused message
                // starts from 0 or false.
                m_SilverFee = 0;
                serializer.Serialize("silverFee", ref m_SilverFee);
                m_GoldFee = 0;
                serializer.Serialize("goldFee", ref m_GoldFee);

                m_hadSurpass = false;
                serializer.Serialize("hadSurpass", ref m_hadSurpass);

                JSONObject jsCards;
                jsCards = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("extraCards", ref jsCards);
            }

            return true;
        }
    }

    /// <summary>
    /// Ranks a card up using materials, optionally paying with gold coin. The reply gives the
    /// updated card, fees and extra cards granted.
    /// </summary>
    public class CardRankupMsg
    : WebMsg
    {
        public bool m_Result;
        public Card m_RankupCard; // may be null!
        public string m_RankupCardID = string.Empty;
        public List<string> m_MaterialIDs;
        public bool m_UseGoldCoin;
        public int m_NextRankInfoID;
        public int m_SilverFee;
        public int m_GoldFee;
		public List<Card> m_extraCards; 

        public CardRankupMsg()
            : base("card/rankupCard", null)
        { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("cardID", ref m_RankupCardID);
                // The target rank info id is sent together with the card id, materials and the
                // gold-coin choice.
                serializer.Serialize("nextRankInfoID", ref m_NextRankInfoID);

                JSONObject jsIDList;
                jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                if (m_MaterialIDs != null)
                    m_MaterialIDs.ForEach((string x) => jsIDList.AddField(x));
                serializer.Serialize("matIDs", ref jsIDList);
                serializer.Serialize("useGoldCoin", ref m_UseGoldCoin);
            }
            else
            {
                m_Result = false;
                serializer.Serialize("result", ref m_Result);

                // Reset to null, then set only if "targetCard" is read, so null means no updated
                // card came back.
                m_RankupCard = null;
                JSONObject jsCardInfo = new JSONObject();
                if (serializer.Serialize("targetCard", ref jsCardInfo))
                {
                    GUtJsSerializeRead serializeCard = new GUtJsSerializeRead();
                    serializeCard.JsonData = jsCardInfo;
                    m_RankupCard = MsgHelper.SerializeCard(serializeCard);
                }

                m_SilverFee = 0;
                serializer.Serialize("silverFee", ref m_SilverFee);
                m_GoldFee = 0;
                serializer.Serialize("goldFee", ref m_GoldFee);

				JSONObject jsCards;
				jsCards = new JSONObject(JSONObject.Type.ARRAY);
				serializer.Serialize("extraCards", ref jsCards);
				// Extra cards are parsed with one reused reader, and null results are skipped.
				m_extraCards = new List<Card>(jsCards.list.Count);
				GUtJsSerializeRead serializerCard = new GUtJsSerializeRead();
				foreach(JSONObject jsCard in jsCards.list)
				{
					serializerCard.JsonData = jsCard;
					Card card = MsgHelper.SerializeCard(serializerCard);
					if(card != null)
					{
						m_extraCards.Add(card);
					}
				}
            }

            return true;
        }
    }

    /// <summary>
    /// Feeds material cards into a target card. The reply gives fees, an experience ratio and the
    /// updated target card.
    /// </summary>
    public class FeedCardMsg
    : WebMsg
    {
        public string m_TargetCardID = string.Empty;
        public Card m_TargetCard; // may be null!
        public List<string> m_FeedCardIDs;
        public int m_SilverFee;
        public int m_GoldFee;
        /// <summary>
        /// Sent as "type". "SilverCoin" is what is written unless the caller sets another value.
        /// </summary>
        public string m_Type = "SilverCoin";
        public float m_ExpRatio = 1;

        public FeedCardMsg()
            : base("card/feedCard", null)
        { }
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("cardID", ref m_TargetCardID);

                JSONObject jsIDList;
                jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                if (m_FeedCardIDs != null)
                    m_FeedCardIDs.ForEach((string x) => jsIDList.AddField(x));
                serializer.Serialize("matIDs", ref jsIDList);
                serializer.Serialize("type", ref m_Type);
            }
            else
            {
                m_SilverFee = 0;
                serializer.Serialize("silverFee", ref m_SilverFee);
                m_GoldFee = 0;
                serializer.Serialize("goldFee", ref m_GoldFee);
                // Reset to 1 before reading, the same value the field starts with.
                m_ExpRatio = 1f;
                serializer.Serialize("expRatio", ref m_ExpRatio);

                JSONObject jsCardInfo = new JSONObject(JSONObject.Type.OBJECT);
                // Cleared first and filled only when "targetCard" is read, so callers must handle
                // a null card.
                m_TargetCard = null;
                if (serializer.Serialize("targetCard", ref jsCardInfo))
                {
                    GUtJsSerializeRead serializeCard = new GUtJsSerializeRead(jsCardInfo);
                    m_TargetCard = MsgHelper.SerializeCard(serializeCard);
                }
            }

            return true;
        }
    }

}
