/*
 * Holds the static state of the current player-versus-player match and forwards requests to the
 * handler for the current mode. The active flag, type and rule combine in the Is* properties,
 * which choose the card group, the SP rates and whether GetTopList, GetData, StartRound, EndRound
 * and Dump go to PvpRankBattle or PvpArena. Initialize sets type to RankBattle, schedules a power
 * upload once a later scene has loaded, and uploads power again whenever the arena card group
 * changes. The cooldown, shop-reset and purchase replies are written straight into PlayerData. The
 * nested types and the protected Read helpers turn server tables into Player and Card objects,
 * keyed by card id or account id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Game;

public class Pvp {
    
	/// <summary>
	/// ResetCooldown sends the integer value of this enum to the server and also uses it as the
	/// index into PlayerData.pvpCooldown, so the numbers must stay stable.
	/// </summary>
	public enum PvpType {
        None = 0,
        RankBattle = 1,
        Expedition = 2,
        MoneyMoney = 3,
        GuildBattle = 4,//no use
        RealTime = 5, //no use
        Wifi = 6, //不适用
        Arena = 7,
        OneByOne = 8,
        Escort = 9,
        FriendBattle = 10,
        VIPShop = 100
    }

    /// <summary>
    /// These values have no explicit numbers. They only matter in combination with type inside the
    /// Is* properties, where the same type (RankBattle) is split into several modes by rule.
    /// </summary>
    public enum PvpRule
    {
        Round, // 车轮战
        Team,  // 一对多
        OneByOne, // 1v1
        MoneyMoney, //金钱赛
        RealTime, //经典手机比赛
        FriendBattle, //好友战
        Escort, //押镖
        CrossPvp, //跨区竞技场
        Wifi,
    }

    /// <summary>
    /// The numbers mirror PvpType. They are cast to int for the pvp/reset_shop and pvp/buy requests
    /// and for indexing PlayerData.pvpPoint. VIPShop is handled specially in Buy, where its point
    /// value goes to GoldCoin instead.
    /// </summary>
    public enum PvpShopType
    {
        None = 0,
        RankBattle = 1, //竞技场
        Expedition = 2,
        MoneyMoney = 3,
        GuildBattle = 4,
        RealTime = 5,
        Wifi = 6,
        Arena = 7,
        OneByOne = 8,
        Escort = 9, //押镖
        FriendBattle = 10, //好友战
        VIPShop = 100,
    }

    /// <summary>
    /// Snapshot of one match participant. ReadPlayer and ReadExpeditionPlayer fill it from server
    /// tables, and ToJson and FromJson round-trip it through JSON.
    /// </summary>
    public class Player
    {
        public string name;
        public long accountId;
        public int power;
        public int score;
        public int rank;
        public int level;
        public bool stageClear;
        public int countBuyBounus;
        /// <summary>
        /// Seven card slots. ReadPlayer fills them from the Member0 to Member6 columns, and the
        /// JSON form stores them as card1 to card7.
        /// </summary>
        public Card[] cards = new Card[7];
        /// <summary>
        /// Three HP values, one for each of the first three members. ReadExpeditionPlayer stores -1
        /// for any member whose HP column is missing.
        /// </summary>
        public int[] cardHP = new int[3];
        public int militarySaintLevel = 1;
        public Player() { }

        public override string ToString()
        {
            return ToJson();
        }

        /// <summary>
        /// Serializes _player, but the loop bound is taken from this instance's cards array. Both
        /// arrays are created with seven entries, so the bounds agree unless one of them is
        /// replaced with an array of another length.
        /// </summary>
        public JSONObject PlayerToJsonObj(Player _player)
        {
            JSONObject jsonObj = new JSONObject();
            jsonObj.AddField("name", _player.name);
            jsonObj.AddField("accountid", _player.accountId);
            jsonObj.AddField("power", _player.power);
            jsonObj.AddField("score", _player.score);
            jsonObj.AddField("rank", _player.rank);
            jsonObj.AddField("militarySaintLevel", _player.militarySaintLevel);
            
            for (int i = 0; i < cards.Length; i++)
            {
                string strCard = string.Format("card{0}", i + 1);
                Card card = _player.cards[i];
                // An empty slot is written as JSON null, so every key from card1 to card7 is
                // always present. JsonObjToPlayer turns such a null back into an empty slot.
                jsonObj.AddField(strCard, card != null?card.ToJSONObject():JSONObject.nullJO);
            }
            jsonObj.AddField("card1HP", _player.cardHP[0]);
            jsonObj.AddField("card2HP", _player.cardHP[1]);
            jsonObj.AddField("card3HP", _player.cardHP[2]);
            jsonObj.AddField("level", _player.level);
            jsonObj.AddField("countBuyBounus", _player.countBuyBounus);
            

            return jsonObj;
        }

        /// <summary>
        /// Returns a new Player and leaves the receiver unchanged. The name, accountid, power,
        /// score, rank, militarySaintLevel and countBuyBounus fields are read without a presence
        /// check. The card HP values and level are optional and stay 0 when they are absent.
        /// </summary>
        public Player JsonObjToPlayer(JSONObject jobj)
        {
            Player player = new Player();

            // The name goes through Util.UnicodeToString before it is stored.
            player.name = Util.UnicodeToString(jobj.GetField("name").str);
            player.accountId = jobj.GetField("accountid").l;
            // The numeric fields are read as long (.l) and narrowed to int.
            player.power = (int)jobj.GetField("power").l;
            player.score = (int)jobj.GetField("score").l;
            player.rank = (int)jobj.GetField("rank").l;
            player.militarySaintLevel = (int)jobj.GetField("militarySaintLevel").l;

            for (int i = 0; i < cards.Length; i++)
            {
                string strCard = string.Format("card{0}", i + 1);
                JSONObject cardObj = jobj.GetField(strCard);
                // A missing card key leaves the slot at its default of null, and an explicit JSON
                // null also gives null. Only a real object is turned into a Card.
                if (cardObj != null)
                    player.cards[i] = cardObj.IsNull() ? null : new Card().JsObjToCard(cardObj);
            }

            // These HasField guards let older or partial JSON load, with the missing values left
            // at 0.
            if (jobj.HasField("card1HP"))
                player.cardHP[0] = (int)jobj.GetField("card1HP").l;
            if (jobj.HasField("card2HP"))
                player.cardHP[1] = (int)jobj.GetField("card2HP").l;
            if (jobj.HasField("card3HP"))
                player.cardHP[2] = (int)jobj.GetField("card3HP").l;
            if (jobj.HasField("level"))
                player.level = (int)jobj.GetField("level").l;
            // Unlike level and the HP values, this field is read without a HasField check.
            player.countBuyBounus = (int)jobj.GetField("countBuyBounus").l;
            return player;
        }

        /// <summary>
        /// Because the result is a new object, call it as new Player().FromJson(json) and use the
        /// returned value.
        /// </summary>
        public Player FromJson(string json)
        {
            return JsonObjToPlayer(new JSONObject(json));
        }

        /// <summary>
        /// ToString also goes through this method, so logging a Player prints its JSON.
        /// </summary>
        public string ToJson()
        {
            return PlayerToJsonObj(this).ToString();
        }
    }

    /// <summary>
    /// One row of a member table, filled by ReadBCMember. Member0 to Member2 hold card id strings,
    /// not Card objects.
    /// </summary>
    public class BCNewMember
    {
        public long AccountID;
        public string Name;
        public int PvpPower;
        public int score;
        public int Level;
        public string Member0;
        public string Member1;
        public string Member2;
        public bool Clear;
        public int militarySaintLevel;
        public BCNewMember() { }
    }

    /// <summary>
    /// One card row, filled by ReadBCMemberCardData. TotemSkillID and TotemSkillLv are taken from
    /// the first two entries of TotemSkillValue. TempEquipEnchantValue and TempTotemSkillValue are
    /// not set by that reader.
    /// </summary>
    public class BCMemberCardData
    {
        public long AccountID;
        public string CardID;
        public int InfoID;
        public int Level;
        public int Exp;
        public int SkillLevel1;
        public int SkillLevel2;
        public int SkillLevel3;
        public int SkillLevel4;
        public bool Valuable;
        public bool NewGot;
        public int SkillExp1;
        public int SkillExp2;
        public string GotTime;
        public int SurpassTimes;
        public string Equipment1;
        public string Equipment2;
        public string Equipment3;
        public string Totem1;
        public string Totem2;
        public string Totem3;
        public string Owner;
        public string Totem4;
        public string Totem5;
        public string Totem6;
        public int TotemSkillID;
        public int TotemSkillLv;
        public int TempTotemSkillID;
        public int TempTotemSkillLv;
        public int[] EquipEnchantValue;
        public int[] TempEquipEnchantValue;
        public int[] TotemSkillValue;
        public int[] TempTotemSkillValue;
        public List<int> FriendSkill;
        public int SkillLevel5;
        public int SkillLevel6;
        public int SkillLevel7;
        public int SkillLevel8;
        public int SkillLevel9;
        public int SkillLevel10;
        public BCMemberCardData() { }
    }

    public class BCMemberState
    {
        public string CardID;
        public int State;
        public string UpdateTime;
        public BCMemberState() { }
    }

    /// <summary>
    /// Static readers that append one object per table row to a list passed in by the caller. The
    /// list is never cleared, so calling a reader twice on the same list adds the rows twice.
    /// </summary>
    public class BCJsonData
    {

        public BCJsonData()
        {

        }

        /// <summary>
        /// Rows are appended in table order, and any entries already in dataList are kept.
        /// </summary>
        public static void ReadBCMember(JsonTable jTable, ref List<BCNewMember> dataList)
        {
            for (int i = 0; i < jTable.Count; i++)
            {
                BCNewMember mem = new BCNewMember()
                {
                    AccountID = jTable.Get<long>(i, "AccountID"),
                    Name = jTable.Get<string>(i, "Name"),
                    PvpPower = jTable.Get<int>(i, "PvpPower"),
                    score = jTable.Get<int>(i, "score"),
                    Level = jTable.Get<int>(i, "Level"),
                    Member0 = jTable.Get<string>(i, "Member0"),
                    Member1 = jTable.Get<string>(i, "Member1"),
                    Member2 = jTable.Get<string>(i, "Member2"),
                    Clear = jTable.Get<bool>(i, "Clear"),
                    militarySaintLevel = jTable.Get<int>(i, "militarySaintLevel")
                };
                dataList.Add(mem);
            }
        }
        /// <summary>
        /// Appends one BCMemberCardData per row. GotTime has its "+08:00" or "+00:00" offset text
        /// removed, so the stored string carries no zone suffix.
        /// </summary>
        public static void ReadBCMemberCardData(JsonTable jTable, ref List<BCMemberCardData> dataList)
        {
            for (int i = 0; i < jTable.Count; i++)
            {
                BCMemberCardData data = new BCMemberCardData()
                {
                    AccountID = jTable.Get<long>(i, "AccountID"),
                    CardID = jTable.Get<string>(i, "CardID"),
                    InfoID = jTable.Get<int>(i, "InfoID"),
                    Level = jTable.Get<int>(i, "Level"),
                    Exp = jTable.Get<int>(i, "Exp"),
                    SkillLevel1 = jTable.Get<int>(i, "SkillLevel1"),
                    SkillLevel2 = jTable.Get<int>(i, "SkillLevel2"),
                    SkillLevel3 = jTable.Get<int>(i, "SkillLevel3"),
                    SkillLevel4 = jTable.Get<int>(i, "SkillLevel4"),
                    Valuable = jTable.Get<bool>(i, "Valuable"),
                    NewGot = jTable.Get<bool>(i, "NewGot"),
                    SkillExp1 = jTable.Get<int>(i, "SkillExp1"),
                    SkillExp2 = jTable.Get<int>(i, "SkillExp2"),
                    GotTime = jTable.Get<string>(i, "GotTime").Replace("+08:00", string.Empty).Replace(" +08:00", string.Empty).Replace("+00:00", string.Empty).Replace(" +00:00", string.Empty),
                    SurpassTimes = jTable.Get<int>(i, "SurpassTimes"),
                    Equipment1 = jTable.Get<string>(i, "Equipment1"),
                    Equipment2 = jTable.Get<string>(i, "Equipment2"),
                    Equipment3 = jTable.Get<string>(i, "Equipment3"),
                    Totem1 = jTable.Get<string>(i, "Totem1"),
                    Totem2 = jTable.Get<string>(i, "Totem2"),
                    Totem3 = jTable.Get<string>(i, "Totem3"),
                    Owner = jTable.Get<string>(i, "Owner"),
                    Totem4 = jTable.Get<string>(i, "Totem4"),
                    Totem5 = jTable.Get<string>(i, "Totem5"),
                    Totem6 = jTable.Get<string>(i, "Totem6"),
                    TempTotemSkillID = jTable.Get<int>(i, "TempTotemSkillID"),
                    TempTotemSkillLv = jTable.Get<int>(i, "TempTotemSkillLv"),
                    SkillLevel5 = jTable.Get<int>(i, "SkillLevel5"),
                    SkillLevel6 = jTable.Get<int>(i, "SkillLevel6"),
                    SkillLevel7 = jTable.Get<int>(i, "SkillLevel7"),
                    SkillLevel8 = jTable.Get<int>(i, "SkillLevel8"),
                    SkillLevel9 = jTable.Get<int>(i, "SkillLevel9"),
                    SkillLevel10 = jTable.Get<int>(i, "SkillLevel10")
                };
                // An empty column leaves EquipEnchantValue null. Otherwise the JSON array is
                // copied into a fixed four-slot array: fewer entries leave trailing zeros, and a
                // fifth entry would throw IndexOutOfRangeException.
                if (jTable.Get<string>(i, "EquipEnchantValue") != string.Empty)
                {
                    JSONObject jsonArr = new JSONObject(jTable.Get<string>(i, "EquipEnchantValue"));
                    int[] arr = new int[4];
                    for (int j = 0; j < jsonArr.list.Count; j++)
                        arr[j] = (int)jsonArr.list[j].l;
                    data.EquipEnchantValue = arr;
                }

                // This uses a six-slot array. Its first two values become TotemSkillID and
                // TotemSkillLv, so for example [12, 3] gives ID 12 and level 3, with the remaining
                // slots at 0. An empty column leaves both fields at 0 and TotemSkillValue null.
                if (jTable.Get<string>(i, "TotemSkillValue") != string.Empty)
                {
                    JSONObject jsonArr = new JSONObject(jTable.Get<string>(i, "TotemSkillValue"));
                    int[] arr = new int[6];
                    for (int j = 0; j < jsonArr.list.Count; j++)
                        arr[j] = (int)jsonArr.list[j].l;
                    data.TotemSkillValue = arr;
                    data.TotemSkillID = arr[0];
                    data.TotemSkillLv = arr[1];
                }
                // FriendSkill is always a non-null list. It stays empty when the column is an
                // empty string.
                data.FriendSkill = new List<int>();
                if (jTable.Get<string>(i, "FriendSkill") != string.Empty)
                {
                    JSONObject jsonArr = new JSONObject(jTable.Get<string>(i, "FriendSkill"));
                    for (int j = 0; j < jsonArr.list.Count; j++)
                        data.FriendSkill.Add((int)jsonArr.list[j].l);
                }
                dataList.Add(data);
            }
        }

        /// <summary>
        /// Appends one state per row, copying UpdateTime as the raw string.
        /// </summary>
        public static void ReadBCMemberState(JsonTable jTable, ref List<BCMemberState> dataList)
        {
            for (int i = 0; i < jTable.Count; i++)
            {
                BCMemberState state = new BCMemberState()
                {
                    CardID = jTable.Get<string>(i, "CardID"),
                    State = jTable.Get<int>(i, "State"),
                    UpdateTime = jTable.Get<string>(i, "UpdateTime")
                };
                dataList.Add(state);
            }
        }
    }

    /// <summary>
    /// Per-card state filled by ReadStates and keyed by card id string.
    /// </summary>
    public class ExpeditionCardState
    {
        public int MaxState;
        public int State;
        public int CardInfoID;
        public ExpeditionCardState() { }
    }


    /// <summary>
    /// Keeps a second Flush coroutine from running while one is still waiting. It is set before the
    /// wait and cleared only after the power message is sent.
    /// </summary>
    static bool flushing = false;

    /// <summary>
    /// Static card caches keyed by card id string. ReadPlayer looks each MemberN id up in one of
    /// them, so a card that is not cached yet leaves that slot empty.
    /// </summary>
    public static Dictionary<string, Card> OpponentCardAlbums = new Dictionary<string, Card>();
    public static Dictionary<string, Card> MoneyChallengeCardAlbums = new Dictionary<string, Card>();
    public static Dictionary<string, Card> FightingRecordCardAlbums = new Dictionary<string, Card>();
    public static Dictionary<string, Card> RackBattleOpponentCardAlbums = new Dictionary<string, Card>();
    public static List<String> WifiIDRecordList = new List<string>();
    public static bool HasSeason { get; set; }
    public static bool IsUsingWifi { get; set; }
    public static bool IsFirstAtk { get; set; }
    /// <summary>
    /// Every Is* property below requires active, so all of them read false outside a match.
    /// </summary>
    public static bool active { get; set; }
    /// <summary>
    /// Selects which handler the routing methods call. Initialize sets it to RankBattle.
    /// </summary>
    public static PvpType type { get; set; }
    public static PvpRule rule { get; set; }

    /// <summary>
    /// Most modes are RankBattle variants told apart by rule. Only IsExpedition tests a different
    /// type, and IsArena does not look at rule.
    /// </summary>
    public static bool IsRankBattle1 { get { return active && type == PvpType.RankBattle && rule == PvpRule.Team; } }
    public static bool IsOneByOne { get { return active && type == PvpType.RankBattle && rule == PvpRule.OneByOne; } }
    public static bool IsMoneyMoney { get { return active && type == PvpType.RankBattle && rule == PvpRule.MoneyMoney; } }
    public static bool IsRealTime { get { return active && type == PvpType.RankBattle && rule == PvpRule.RealTime; } }
    public static bool IsCrossPvp { get { return active && type == PvpType.RankBattle && rule == PvpRule.CrossPvp; } }
    public static bool IsEscort { get { return active && type == PvpType.RankBattle && rule == PvpRule.Escort; } }
    public static bool IsExpedition { get { return active && type == PvpType.Expedition && rule == PvpRule.Team; } }
    /// <summary>
    /// Arena ignores rule entirely, so any rule value counts as arena while type is Arena.
    /// </summary>
    public static bool IsArena { get { return active && type == PvpType.Arena; } }

    /// <summary>
    /// Card group slot numbers passed to FightingFormula.CardGroupPower. cardGroupId is also the
    /// group whose changes Initialize watches to re-upload power.
    /// </summary>
    public static int cardGroupId = 5; //竞技场
    public static int ExpeditionID = 6;
    public static int MoneyGroupId = 7;
    public static int EscortGroupId = 8;

    public static int LeaveType = 0;

    public static bool HasFormationLimit = false;
    public static bool IsFriendConnectBattle = false;
    public static bool IsAskFriendBattle = false;
    public static bool IsGetFriendBattle = false;

    /// <summary>
    /// Recomputed on every read, with no caching. Flush polls this value every frame.
    /// </summary>
    public static int power
    {
        get { return FightingFormula.CardGroupPower(cardGroupId); }
    }

    public static int Expeditionpower
    {
        get { return FightingFormula.CardGroupPower(ExpeditionID); }
    }

    public static int MoneyGroupPower
    {
        get { return FightingFormula.CardGroupPower(MoneyGroupId); }
    }

    /// <summary>
    /// The checks are tried in this order, and the rule and type tests make at most one of them
    /// true. For example, active RankBattle with rule MoneyMoney gives 7. Team rank battle, Arena,
    /// CrossPvp, RealTime and no active match all fall back to the player's selected group.
    /// </summary>
    public static int CurrentCardGroupID
    {
        get
        {
            return IsOneByOne ? cardGroupId :
                   IsMoneyMoney ? MoneyGroupId :
                   IsEscort ? EscortGroupId :
                   IsExpedition ? ExpeditionID :
                   GameApp.Instance.SelfData.CurrentGroupID;

        }
    }
    /// <summary>
    /// The PVP attack multiplier from settings applies to six modes. Escort, CrossPvp and no active
    /// match get 1.0.
    /// </summary>
    public static float spAdditionRate
    {
        get
        {
            return ((IsRankBattle1 || IsOneByOne || IsMoneyMoney || IsArena || IsExpedition || IsRealTime)) ? GameSettings.Instance.PVPAddSPAttack : 1.0f;    
        }
    }

    /// <summary>
    /// Uses the same six-mode test as spAdditionRate but reads the defense setting.
    /// </summary>
    public static float spDamageRate
    {
        get
        {
            return ((IsRankBattle1 || IsOneByOne || IsMoneyMoney || IsArena || IsExpedition || IsRealTime)) ? GameSettings.Instance.PVPAddSPDefense : 1f;
        }
    }

    /// <summary>
    /// Both branches give 1, so this is 1 whether or not a match is active.
    /// </summary>
    public static float damageRate
    {
        get
        {
            return active ? 1 : 1;
        }
    }

    public static Player opponent { get; set; }
    /// <summary>
    /// The setter is protected, so only Pvp and types derived from it can change these values.
    /// </summary>
    public static int rank { get; protected set; }
    public static bool stageClear { get; protected set; }

    

    /// <summary>
    /// Each call adds another OnCardGroupChanged handler to playerData. Two calls would therefore
    /// start two Flush requests per change, and the flushing guard lets only one of them proceed.
    /// Both mode handlers are reset afterwards.
    /// </summary>
    public static void Initialize(PlayerData playerData)
    {
        type = PvpType.RankBattle;

        // Runs Flush once, after the loaded scene index is neither 0 nor 1.
        CDaemon.UntilCall(
            () => Application.loadedLevel != 0 && Application.loadedLevel != 1, // game is start and load to the pvp field
            ()=>CDaemon.Instance.StartCoroutine(Flush())   // post it
        );

        playerData.OnCardGroupChanged += (cardGroupIds) =>
        {
            // A null id list is treated as "all groups changed". Otherwise power is re-sent only
            // when the arena group cardGroupId is in the list.
            if (cardGroupIds == null || cardGroupIds.Contains(cardGroupId))
            {
                CDaemon.Instance.StartCoroutine(Flush());
            }
        };

        PvpRankBattle.Reset();
        PvpArena.Reset();
    }

    /// <summary>
    /// Only OneByOne, MoneyMoney and Expedition have sprite names. Every other type gets an empty
    /// string.
    /// </summary>
    public static string GetPvpIcon(PvpType checkType)
    {
        string icon = string.Empty;
        switch (checkType)
        {
            case Pvp.PvpType.OneByOne:
                icon = "kf_n1_p037_2";
                break;
            case Pvp.PvpType.MoneyMoney:
                icon = "kf_n1_p057";
                break;
            case Pvp.PvpType.Expedition:
                icon = "kf_n1_p037";
                break;
        }
        return icon;
    }

    /// <summary>
    /// Uploads the arena power once it has stayed positive for 3 seconds. Demo mode skips it, and
    /// so does a Flush that is already running.
    /// </summary>
    static IEnumerator Flush()
    {
        if (GameSettings.IsDemoMode)
        {
            yield break;
        }

        if (flushing)
        {
            yield break;
        }

        flushing = true;

        // loop a while to wait power value is update when card group changed
        float start = Time.realtimeSinceStartup;
        // start is reset to now on every frame where power is not positive, so the loop ends only
        // after 3 continuous seconds of positive power. For example, 1 s at zero followed by
        // positive values sends at about 4 s. If power never turns positive, the loop never ends
        // and flushing stays true.
        while (Time.realtimeSinceStartup - start < 3.0f)
        {
            yield return null;
            start = power > 0 ? start : Time.realtimeSinceStartup;
        }

        // No reply handler is passed, so the result of the upload is not checked here.
        GameApp.Instance.MsgHandler.Send("pvp/power", new { power = power });
        flushing = false;
    }

    /// <summary>
    /// Arena has no separate top list, so it is served by PvpArena.GetData. Expedition, and any
    /// type other than RankBattle or Arena, reports failure through the callback straight away.
    /// </summary>
    public static void GetTopList(Action<bool, string> callback = null)
    {
        if (type == PvpType.RankBattle)
        {
            PvpRankBattle.GetTopList(callback);
        }
        else if (type == PvpType.Expedition)
        {
            if (callback != null)
            {
                callback(false, "Expedition has not been implemented yet");
            }

            return;
        }
        else if (type == PvpType.Arena)
        {
            PvpArena.GetData(callback);
        }
        else if (callback != null)
        {
            callback(false, string.Empty);
        }
    }

    /// <summary>
    /// Routes by type in the same way as GetTopList. Unsupported types report (false, message)
    /// without contacting the server.
    /// </summary>
    public static void GetData(Action<bool, string> callback = null)
    {
        if (type == PvpType.RankBattle)
        {
            PvpRankBattle.GetData(callback);
        }
        else if (type == PvpType.Expedition)
        {
            if (callback != null)
            {
                callback(false, "Expedition has not been implemented yet");
            }

            return;
        }
        else if (type == PvpType.Arena)
        {
            PvpArena.GetData(callback);
        }

        else if (callback != null)
        {
            callback(false, string.Empty);
        }
    }

    /// <summary>
    /// Starts a fight against opponentId through the current mode's handler. Expedition and the
    /// other unhandled types fail immediately through the callback.
    /// </summary>
    public static void StartRound(long opponentId, Action<bool, string> callback = null)
    {
        if (type == PvpType.RankBattle)
        {
            PvpRankBattle.StartRound(opponentId, callback);
        }
        else if (type == PvpType.Expedition)
        {
            if (callback != null)
            {
                callback(false, "Expedition has not been implemented yet");
            }

            return;
        }
        else if (type == PvpType.Arena)
        {
            PvpArena.StartRound(opponentId, callback);
        }
        else if (callback != null)
        {
            callback(false, string.Empty);
        }
    }

    /// <summary>
    /// Unlike the other routers, this one sends Expedition to PvpRankBattle.EndRound instead of
    /// refusing it.
    /// </summary>
    public static void EndRound(bool win, Action<bool, string> callback = null)
    {
        if (type == PvpType.RankBattle)
        {
            PvpRankBattle.EndRound(win, callback);
        }
        else if(type == PvpType.Expedition)
        {
            PvpRankBattle.EndRound(win, callback);
        }
        else if (type == PvpType.Arena)
        {
            PvpArena.EndRound(win, callback);
        }
        else if (callback != null)
        {
            callback(false, string.Empty);
        }
    }

    /// <summary>
    /// The parameter type hides the static property of the same name, so the request uses the
    /// argument, not the current mode. The callback runs on both success and failure, with the
    /// server's result and msg.
    /// </summary>
    public static void ResetCooldown(PvpType type, Action<bool, string> callback = null)
    {
        GameApp.Instance.MsgHandler.Send("pvp/reset_cooldown", new { type = (int)type }, (string json) =>
        {
            var res = new CJsonValue(json);

            if (res.Get<bool>("result"))
            {
                GameApp.Instance.MsgHandler.sendResponse(true);

                PlayerData.Instance.GoldCoin = res.Get<int>("gold");
                // The cooldown slot is the enum's int value, for example Arena uses slot 7. It is
                // set to the current server time.
                PlayerData.Instance.pvpCooldown[(int)type] = ServerTime.Now;
            }

            if (callback != null)
            {
                callback(res.Get<bool>("result"), res.Get<string>("msg"));
            }
        });
    }

    /// <summary>
    /// On success, the shop's point, reset count, group id, deadline and gold are taken from the
    /// reply. Then every purchase counter keyed strictly between Index(type, 0) and Index(type,
    /// 999) is zeroed, so the reset-count slot itself keeps the new value.
    /// </summary>
    public static void ResetShop(PvpShopType type, bool manual, Action<bool, string> callback = null)
    {
        GameApp.Instance.MsgHandler.Send("pvp/reset_shop", new { type = (int)type, manual = manual }, (string json) =>
        {
            var res = new CJsonValue(json);

            if (res.Get<bool>("result"))
            {
                GameApp.Instance.MsgHandler.sendResponse(true);

                PlayerData.Instance.pvpPoint[(int)type] = res.Get<int>("point");

                PlayerData.Instance.pvpShop[PlayerData.PvpShop.Index(type, 0)] = res.Get<int>("resetCount");
                PlayerData.Instance.pvpShop[PlayerData.PvpShop.Index(type, -1)] = res.Get<int>("groupId");
                PlayerData.Instance.pvpShop.SetDeadline(type, DateTimeOffset.Parse(res.Get<string>("deadline")));
                PlayerData.Instance.GoldCoin = res.Get<int>("goldcoin");

                foreach (var item in PlayerData.Instance.pvpShop.GetEnumerator())
                {
                    if (item.Key > PlayerData.PvpShop.Index(type, 0) && item.Key < PlayerData.PvpShop.Index(type, 999))
                    {
                        PlayerData.Instance.pvpShop[item.Key] = 0;
                    }
                }
            }

            if (callback != null)
            {
                callback(res.Get<bool>("result"), res.Get<string>("msg"));
            }
        });
    }

    /// <summary>
    /// On success the returned point balance goes to the shop's pvpPoint slot, or to GoldCoin for
    /// VIPShop. The item's purchase counter is incremented and any granted cards are added to
    /// PlayerData. On failure only the exception text is logged. The callback runs in both cases.
    /// </summary>
    public static void Buy(PvpShopType type, int id, Action<bool, string> callback = null)
    {
        GameApp.Instance.MsgHandler.Send("pvp/buy", new { type = (int)type, id = id }, (string json) =>
        {
            var res = new CJsonValue(json);

            if (res.Get<bool>("result"))
            {
                GameApp.Instance.MsgHandler.sendResponse(true);

                int point = res.Get<int>("point");

                if (type != PvpShopType.VIPShop)
                {
                    PlayerData.Instance.pvpPoint[(int)type] = point;
                }
                else
                {
                    PlayerData.Instance.GoldCoin = point;
                }

                // The counter slot uses the last two digits of id, so for example id 1203
                // increments slot 3 of this shop type.
                PlayerData.Instance.pvpShop[PlayerData.PvpShop.Index(type , id % 100)]++;

                // The reply may have no cards, in which case nothing is added.
                var cards = res.Get<List<object>>("cards");
                if (cards != null)
                {
                    cards.ForEach(card => { PlayerData.Instance.AddCard(MsgHelper.DeserializeCard(card)); });
                }
            }
            else
            {
                if (res.Get<string>("exception") != null)
                {
                    Debug.Log(res.Get<string>("exception"));
                }
            }

            if (callback != null)
            {
                callback(res.Get<bool>("result"), res.Get<string>("msg"));
            }
        });
    }


    /// <summary>
    /// Builds one Player per row and stores it by account id, so a later row with the same id
    /// replaces an earlier one. Each of the seven slots is filled only when the MemberN id is found
    /// in cardAlbum. HP, stageClear and level stay at their defaults.
    /// </summary>
    protected static void ReadPlayer(JsonTable jsonPlayers, Dictionary<string, Card> cardAlbum, ref Dictionary<long, Player> playerList)
    {
        for (int i = 0; i < jsonPlayers.Count; i++)
        {
            var player = new Player();
            // The id is read as int and widened to the long field.
            player.accountId = jsonPlayers.Get<int>(i,"AccountID");
            player.name = jsonPlayers.Get<string>(i,"Name");
            player.power = jsonPlayers.Get<int>(i,"PvpPower");
            player.score = jsonPlayers.Get<int>(i,"score");
            player.rank = jsonPlayers.Get<int>(i,"rank");
            player.militarySaintLevel = jsonPlayers.Get<int>(i, "militarySaintLevel");

            for(int j = 0; j < player.cards.Length; ++j)
            {
                Card card = null;
                string cardid = jsonPlayers.Get<string>(i,string.Format("Member{0}",j));
                if (cardAlbum.TryGetValue(cardid, out card))
                {
                    player.cards[j] = card;
                }
            }
            playerList[player.accountId] = player;
        }
    }

    /// <summary>
    /// Same as ReadPlayer, but it also reads the Clear flag, the CountBuyBounes column and the
    /// three member HP values.
    /// </summary>
    protected static void ReadExpeditionPlayer(JsonTable jsonPlayers, Dictionary<string, Card> cardAlbum, ref Dictionary<long, Player> playerList)
    {
        for (int i = 0; i < jsonPlayers.Count; i++)
        {
            var player = new Player();
            player.accountId = jsonPlayers.Get<int>(i,"AccountID");
            player.name = jsonPlayers.Get<string>(i,"Name");
            player.power = jsonPlayers.Get<int>(i,"PvpPower");
            player.score = jsonPlayers.Get<int>(i,"score");
            player.rank = jsonPlayers.Get<int>(i,"rank");
            // Only the exact string "True" counts as cleared. Any other value, including "true",
            // gives false.
            player.stageClear = jsonPlayers.Get<string>(i,"Clear") == "True" ? true : false;
            player.countBuyBounus = jsonPlayers.Get<int>(i,"CountBuyBounes");
            player.militarySaintLevel = jsonPlayers.Get<int>(i, "militarySaintLevel");
            for (int j = 0; j < player.cards.Length; ++j)
            {
                Card card = null;
                if (cardAlbum.TryGetValue(jsonPlayers.Get<string>(i,string.Format("Member{0}",j)), out card))
                {
                    player.cards[j] = card;
                }
            }

            // A missing MemberNHP column gives -1, which keeps it distinct from a member that
            // really has 0 HP.
            for (int j = 0; j < 3; ++j)
            {
                string hpkey = string.Format("Member{0}HP", j);
                if (jsonPlayers.Contains(i,hpkey))
                {
                    player.cardHP[j] = jsonPlayers.Get<int>(i,hpkey);
                }
                else
                {
                    player.cardHP[j] = -1;
                }
            }

            playerList[player.accountId] = player;
        }
    }

    /// <summary>
    /// Reads snake_case card columns (card_id, info_id, account_id) and keys the result by account
    /// id. Each account therefore keeps only its last card row.
    /// </summary>
    protected static void ReadAlbumCard(JsonTable jsonCards, ref Dictionary<long, Card> cardAlbum)
    {
        for (int i = 0; i < jsonCards.Count; i++)
        {
            var cardInfo = new CreateCardInfo()
            {
                CardID = jsonCards.Get<string>(i,"card_id"),
                InfoID = jsonCards.Get<int>(i,"info_id"),
                Level = jsonCards.Get<int>(i,"Level")
            };

            // CreateCard can return null. Such a row is skipped entirely and adds nothing to the
            // album.
            var card = CommonData.Instance.CardInfoTable.CreateCard(cardInfo);
            if(card != null)
            {
                card.Account = jsonCards.Get<long>(i,"account_id");
                card.Exp = jsonCards.Get<int>(i,"Exp");
                card.SkillLevelList[0] = jsonCards.Get<int>(i,"SkillLevel1");
                card.SkillLevelList[1] = jsonCards.Get<int>(i,"SkillLevel2");
                card.SkillLevelList[2] = jsonCards.Get<int>(i,"SkillLevel3");
                card.SkillLevelList[3] = jsonCards.Get<int>(i,"SkillLevel4");
                card.SkillLevelList[4] = jsonCards.Get<int>(i,"SkillLevel5");
                card.SkillLevelList[5] = jsonCards.Get<int>(i,"SkillLevel6");
                card.SkillLevelList[6] = jsonCards.Get<int>(i,"SkillLevel7");
                card.SkillLevelList[7] = jsonCards.Get<int>(i,"SkillLevel8");
                card.SkillLevelList[8] = jsonCards.Get<int>(i,"SkillLevel9");
                card.SkillLevelList[9] = jsonCards.Get<int>(i,"SkillLevel10");
                card.SkillExpList[0] = jsonCards.Get<int>(i,"SkillExp1");
                card.SkillExpList[1] = jsonCards.Get<int>(i,"SkillExp2");
                card.SurpassTimes = jsonCards.Get<int>(i,"SurpassTimes");
                card.EquipmentList[0] = jsonCards.Get<string>(i,"Equipment1");
                card.EquipmentList[1] = jsonCards.Get<string>(i,"Equipment2");
                card.EquipmentList[2] = jsonCards.Get<string>(i,"Equipment3");
                card.TotemList[0] = jsonCards.Get<string>(i,"Totem1");
                card.TotemList[1] = jsonCards.Get<string>(i,"Totem2");
                card.TotemList[2] = jsonCards.Get<string>(i,"Totem3");
                card.TotemList[3] = jsonCards.Get<string>(i,"Totem4");
                card.TotemList[4] = jsonCards.Get<string>(i,"Totem5");
                card.TotemList[5] = jsonCards.Get<string>(i,"Totem6");
                // An empty string leaves the card's existing EquipEnchantValue. Otherwise the
                // value is copied into four slots, padding with zeros.
                if (jsonCards.Get<string>(i, "EquipEnchantValue") != string.Empty)
                {
                    var jsonArr = new JSONObject(jsonCards.Get<string>(i, "EquipEnchantValue"));
                    int[] arr = new int[4];
                    for (int j = 0; j < jsonArr.list.Count; j++)
                        arr[j] = (int)jsonArr.list[j].l;
                    card.EquipEnchantValue = arr;
                }

                card.FriendSkill = new List<int>();
                if(jsonCards.Get<string>(i,"FriendSkill") != string.Empty)
                {
                    var jsonArr = new JSONObject(jsonCards.Get<string>(i, "FriendSkill"));
                    for (int j = 0; j < jsonArr.list.Count; j++)
                        card.FriendSkill.Add((int)jsonArr.list[j].l);
                }

                // Only the first two values, the skill ID and level, are kept on the card. The
                // rest of the six-slot array is discarded.
                if (jsonCards.Get<string>(i, "TotemSkillValue") != string.Empty)
                {
                    var jsonArr = new JSONObject(jsonCards.Get<string>(i, "TotemSkillValue"));
                    int[] arr = new int[6];
                    for (int j = 0; j < jsonArr.list.Count; j++)
                        arr[j] = (int)jsonArr.list[j].l;
                    card.TotemSkillID = arr[0];
                    card.TotemSkillLv = arr[1];
                }
                cardAlbum[card.Account] = card;
            }
        }
    }

    /// <summary>
    /// Same field mapping as ReadAlbumCard, but it reads the PascalCase columns and keys the album
    /// by CardID string, so cards from different accounts can coexist.
    /// </summary>
    protected static void ReadCard(JsonTable jsonCards, ref Dictionary<string, Card> cardAlbum)
    {
        for (int i = 0; i < jsonCards.Count; i++)
        {
            var cardInfo = new CreateCardInfo()
            {
                CardID = jsonCards.Get<string>(i,"CardID"),
                InfoID = jsonCards.Get<int>(i,"InfoID"),
                Level = jsonCards.Get<int>(i,"Level")
            };

            var card = CommonData.Instance.CardInfoTable.CreateCard(cardInfo);
            if (card != null)
            {
                card.Account = jsonCards.Get<long>(i,"AccountID");
                card.Exp = jsonCards.Get<int>(i,"Exp");
                card.SkillLevelList[0] = jsonCards.Get<int>(i,"SkillLevel1");
                card.SkillLevelList[1] = jsonCards.Get<int>(i,"SkillLevel2");
                card.SkillLevelList[2] = jsonCards.Get<int>(i,"SkillLevel3");
                card.SkillLevelList[3] = jsonCards.Get<int>(i,"SkillLevel4");
                card.SkillLevelList[4] = jsonCards.Get<int>(i,"SkillLevel5");
                card.SkillLevelList[5] = jsonCards.Get<int>(i,"SkillLevel6");
                card.SkillLevelList[6] = jsonCards.Get<int>(i,"SkillLevel7");
                card.SkillLevelList[7] = jsonCards.Get<int>(i,"SkillLevel8");
                card.SkillLevelList[8] = jsonCards.Get<int>(i,"SkillLevel9");
                card.SkillLevelList[9] = jsonCards.Get<int>(i,"SkillLevel10");
                card.SkillExpList[0] = jsonCards.Get<int>(i, "SkillExp1");
                card.SkillExpList[1] = jsonCards.Get<int>(i,"SkillExp2");
                card.SurpassTimes = jsonCards.Get<int>(i,"SurpassTimes");
                card.EquipmentList[0] = jsonCards.Get<string>(i,"Equipment1");
                card.EquipmentList[1] = jsonCards.Get<string>(i,"Equipment2");
                card.EquipmentList[2] = jsonCards.Get<string>(i,"Equipment3");
                card.TotemList[0] = jsonCards.Get<string>(i,"Totem1");
                card.TotemList[1] = jsonCards.Get<string>(i,"Totem2");
                card.TotemList[2] = jsonCards.Get<string>(i,"Totem3");
                card.TotemList[3] = jsonCards.Get<string>(i,"Totem4");
                card.TotemList[4] = jsonCards.Get<string>(i,"Totem5");
                card.TotemList[5] = jsonCards.Get<string>(i,"Totem6");
                if (jsonCards.Get<string>(i, "EquipEnchantValue") != string.Empty)
                {
                    var jsonArr = new JSONObject(jsonCards.Get<string>(i, "EquipEnchantValue"));
                    int[] arr = new int[4];
                    for (int j = 0; j < jsonArr.list.Count; j++)
                        arr[j] = (int)jsonArr.list[j].l;
                    card.EquipEnchantValue = arr;
                }

                card.FriendSkill = new List<int>();
                if (jsonCards.Get<string>(i, "FriendSkill") != string.Empty)
                {
                    var jsonArr = new JSONObject(jsonCards.Get<string>(i, "FriendSkill"));
                    for (int j = 0; j < jsonArr.list.Count; j++)
                        card.FriendSkill.Add((int)jsonArr.list[j].l);
                }

                if (jsonCards.Get<string>(i, "TotemSkillValue") != string.Empty)
                {
                    var jsonArr = new JSONObject(jsonCards.Get<string>(i, "TotemSkillValue"));
                    int[] arr = new int[6];
                    for (int j = 0; j < jsonArr.list.Count; j++)
                        arr[j] = (int)jsonArr.list[j].l;
                    card.TotemSkillID = arr[0];
                    card.TotemSkillLv = arr[1];
                }
                // A repeated CardID replaces the earlier card in the album.
                cardAlbum[cardInfo.CardID] = card;
            }
        }
    }

    /// <summary>
    /// Builds a single card from one JSON object with lowerCamel keys. It also fills Amount, eight
    /// shield slots and OwnerID, which the table readers do not set.
    /// </summary>
    protected static void ReadCrossPvpCard(JSONObject jsonObj, ref Dictionary<string, Card> cardAlbum)
    {
        var cardInfo = new CreateCardInfo()
        {
            CardID = jsonObj.GetField("card_id").str,
            InfoID = Convert.ToInt32(jsonObj.GetField("info_id").l),
            Level = Convert.ToInt32(jsonObj.GetField("level").l)
        };

        var card = CommonData.Instance.CardInfoTable.CreateCard(cardInfo);
        if (card!= null)
        {
            card.Account = jsonObj.GetField("account_id").l;
            card.Exp = Convert.ToInt32(jsonObj.GetField("exp").l);
            card.SkillLevelList[0] = Convert.ToInt32(jsonObj.GetField("skillLevel1").l);
            card.SkillLevelList[1] = Convert.ToInt32(jsonObj.GetField("skillLevel2").l);
            card.SkillLevelList[2] = Convert.ToInt32(jsonObj.GetField("skillLevel3").l);
            card.SkillLevelList[3] = Convert.ToInt32(jsonObj.GetField("skillLevel4").l);
            card.SkillLevelList[4] = Convert.ToInt32(jsonObj.GetField("skillLevel5").l);
            card.SkillLevelList[5] = Convert.ToInt32(jsonObj.GetField("skillLevel6").l);
            card.SkillLevelList[6] = Convert.ToInt32(jsonObj.GetField("skillLevel7").l);
            card.SkillLevelList[7] = Convert.ToInt32(jsonObj.GetField("skillLevel8").l);
            card.SkillLevelList[8] = Convert.ToInt32(jsonObj.GetField("skillLevel9").l);
            card.SkillLevelList[9] = Convert.ToInt32(jsonObj.GetField("skillLevel10").l);
            card.SkillExpList[0] = Convert.ToInt32(jsonObj.GetField("skillExp1").l);
            card.SkillExpList[1] = Convert.ToInt32(jsonObj.GetField("skillExp2").l);
            card.SurpassTimes = Convert.ToInt32(jsonObj.GetField("surpassTimes").l);
            card.Amount = Convert.ToInt32(jsonObj.GetField("amount").l);
            card.EquipmentList[0] = jsonObj.GetField("equipment1").str;
            card.EquipmentList[1] = jsonObj.GetField("equipment2").str;
            card.EquipmentList[2] = jsonObj.GetField("equipment3").str;
            card.TotemList[0] = jsonObj.GetField("totem1").str;
            card.TotemList[1] = jsonObj.GetField("totem2").str;
            card.TotemList[2] = jsonObj.GetField("totem3").str;
            card.TotemList[3] = jsonObj.GetField("totem4").str;
            card.TotemList[4] = jsonObj.GetField("totem5").str;
            card.TotemList[5] = jsonObj.GetField("totem6").str;
            card.ShieldList[0] = jsonObj.GetField("shield1").str;
            card.ShieldList[1] = jsonObj.GetField("shield2").str;
            card.ShieldList[2] = jsonObj.GetField("shield3").str;
            card.ShieldList[3] = jsonObj.GetField("shield4").str;
            card.ShieldList[4] = jsonObj.GetField("shield5").str;
            card.ShieldList[5] = jsonObj.GetField("shield6").str;
            card.ShieldList[6] = jsonObj.GetField("shield7").str;
            card.ShieldList[7] = jsonObj.GetField("shield8").str;
            // These values are overwritten below whenever totemSkillValue is a non-empty string.
            card.TotemSkillID = Convert.ToInt32(jsonObj.GetField("totemSkillID").l);
            card.TotemSkillLv = Convert.ToInt32(jsonObj.GetField("totemSkillLv").l);
            card.OwnerID = jsonObj.GetField("owner").str;
            if (jsonObj.GetField("equipEnchantValue").str != string.Empty)
            {
                var jsonArr = new JSONObject(jsonObj.GetField("equipEnchantValue").str);
                int[] arr = new int[4];
                for (int j = 0; j < jsonArr.list.Count; j++)
                    arr[j] = (int)jsonArr.list[j].l;
                card.EquipEnchantValue = arr;
            }

            card.FriendSkill = new List<int>();
            if (jsonObj.GetField("friendskill").str != string.Empty)
            {
                var jsonArr = new JSONObject(jsonObj.GetField("friendskill").str);
                for (int j = 0; j < jsonArr.list.Count; j++)
                    card.FriendSkill.Add((int)jsonArr.list[j].l);
            }

            // When present, the first two array entries replace the totemSkillID and totemSkillLv
            // read above.
            if (jsonObj.GetField("totemSkillValue").str != string.Empty)
            {
                var jsonArr = new JSONObject(jsonObj.GetField("totemSkillValue").str);
                int[] arr = new int[6];
                for (int j = 0; j < jsonArr.list.Count; j++)
                    arr[j] = (int)jsonArr.list[j].l;
                card.TotemSkillID = arr[0];
                card.TotemSkillLv = arr[1];
            }
            cardAlbum[cardInfo.CardID] = card;
        }
    }

    /// <summary>
    /// Public entry point for the protected ReadCard, using the PascalCase column layout.
    /// </summary>
    public static void JsonTableToCard(JsonTable jsonCards, ref Dictionary<string, Card> cardAlbum)
    {
        ReadCard(jsonCards, ref cardAlbum);
    }

    /// <summary>
    /// Each element must be a Dictionary&lt;string, object&gt;. Any other element makes the as cast
    /// return null, and the indexer then throws NullReferenceException. States are keyed by the
    /// CardID text, and a duplicate id replaces the earlier state.
    /// </summary>
    protected static void ReadStates(IList jsonState, ref Dictionary<string, ExpeditionCardState> StateAlbum)
    {
        for (int i = 0; i < jsonState.Count; i++)
        {
            var cardstate = jsonState[i] as Dictionary<string, object>;
            ExpeditionCardState state = new ExpeditionCardState();
            state.MaxState = Convert.ToInt32(cardstate["MaxState"]);
            state.State = Convert.ToInt32(cardstate["State"]);
            state.CardInfoID = Convert.ToInt32(cardstate["CardInfoID"]);
            string cardid = cardstate["CardID"].ToString();
            StateAlbum[cardid] = state;
        }
    }

    /// <summary>
    /// Returns the current mode handler's debug text, or a fixed message for Expedition and for
    /// unknown types.
    /// </summary>
    public static string Dump()
    {
        if (type == PvpType.RankBattle)
        {
            return PvpRankBattle.Dump();
        }
        else if (type == PvpType.Expedition)
        {
            return "Expedition has not been implemented yet";
        }
        else if (type == PvpType.Arena)
        {
            return PvpArena.Dump();
        }
        else
        {
            return "invalid pvp type";
        }
    }
}
