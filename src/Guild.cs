/*
 * Holds the client's view of one guild, along with static helpers that turn server JSON and
 * numeric error codes into guild, member, card and log objects. Member objects come from
 * GetGuildMemberState and are stored in GuildMembers by account ID through AddNewMember.
 * GetGuildMember and GetMasterName read them back, and GetGuildMemberCard turns a member's
 * CardLeader JSON into a Card. Server error codes go through GetGuildError before
 * ShowGuildErrorMsg acts on them. IsMaster, IsVicePresident and GetGuildMemberState read the
 * player's account and guild from GameApp.Instance.SelfData, so that shared state must be set
 * before they run.
 */
using System;
using System.Collections.Generic;

using Game;
using GLib;

//--------------------------------------------
public class Guild
{
    private Int64                           _ID;
    private Int64                           _Master;
    private int                             _MasterLv;
    private string                          _GuildName = string.Empty;
    /// <summary>
    /// The level starts at 1 and has no setter. Only SetGuildValue changes it, together with guild
    /// experience, money and activity points.
    /// </summary>
    private int                             _Level = 1;
    private Int64                           _Createtime;
    private Int64                           _GuildExp;
    private Int64                           _GuildMoney;
    private Int64                           _GuildActivityPoint;
    private string                          _PublicMessage = string.Empty;
    private string                          _PrivateMessage = string.Empty;
    private string                          _FlagUP = string.Empty;
    private string                          _FlagMID = string.Empty;
    private string                          _FlagDOWN = string.Empty;
    /// <summary>
    /// The member count is set on its own and is not derived from GuildMembers, so the two can
    /// differ unless callers keep them in step.
    /// </summary>
    private int                             _MemberQuantity;
    
    private string                          _MasterName = string.Empty;
    private int                             _LvRestriction;
    private int                             _NewAddRestriction;

    public bool                             hasApply;
    public int                              hasApplyId;

    /// <summary>
    /// This is static, so one value is shared by every Guild instance.
    /// </summary>
    public static int                       ChallengeMaxCount = 2;

    /// <summary>
    /// Each member is keyed by its own GetAccountID value. AddNewMember relies on Dictionary.Add,
    /// so a second member with the same account ID throws ArgumentException.
    /// </summary>
    public Dictionary<Int64, GuildMemberState> GuildMembers = new Dictionary<Int64, GuildMemberState>();
    /// <summary>
    /// Holds account IDs as strings. IsVicePresident compares them to the player's AccountID
    /// string, so entries must use the same text form, with no padding or leading zeros.
    /// </summary>
    public List<string>                     VicePresidentList = new List<string>();
    //-------------------------------------------------------------
    // 請透過這裡初始化Guild的資料
    public Guild(Int64 Master, Int64 ID, string GuildName, string FlagUP, string FlagMID, string FlagDOWN)
    {
        // Only identity, name, master and flags are set here. Level stays 1, counts, experience,
        // money and points stay 0, and messages stay empty until the setters or SetGuildValue run.
        _ID = ID;
        _GuildName = GuildName;
        _Master = Master;
        _FlagUP = FlagUP;
        _FlagMID = FlagMID;
        _FlagDOWN = FlagDOWN;
    }

    public Guild(JSONObject jsObj)
    {
        
    }
    /// <summary>
    /// 會長ID
    /// </summary>
    public Int64 GetMaster
    {
        get { return _Master; }
        set { _Master = value; }
    }

    /// <summary>
    /// 公會ID
    /// </summary>
    public Int64 GetID
    {
        get { return _ID; }
    }    

    public string GetGuildName
    {
        get { return _GuildName; }
        set { _GuildName = value; }
    }

    public string GetFlagUP
    {
        get { return _FlagUP; }
        set { _FlagUP = value; }
    }

    public string GetFlagMID
    {
        get { return _FlagMID; }
        set { _FlagMID = value; }
    }

    public string GetFlagDOWN
    {
        get { return _FlagDOWN; }
        set { _FlagDOWN = value; }
    }

    /// <summary>
    /// 自己是否為會長
    /// </summary>
    public bool IsMaster
    {
        get 
        {
            // Compares the decimal text of the master ID with the player's AccountID string. For
            // example, master 10023 matches "10023" but not "010023", so the result is true only
            // when the player is this guild's master.
            return _Master.ToString() == GameApp.Instance.SelfData.AccountID ? true : false;
        }
    }

    public int GetLevel
    {
        get { return _Level; }
    }

    public Int64 GetGuildExp
    {
        get { return _GuildExp; }
    }

    public Int64 GetGuildMoney
    {
        get { return _GuildMoney; }
    }

    public Int64 ActivityPoint
    {
        get { return _GuildActivityPoint; }
        set { _GuildActivityPoint = value; }
    }

    public Int64 GetCreatetime
    {
        get { return _Createtime; }
        set { _Createtime = value; }
    }

    public int GetMemberQuantity
    {
        get { return _MemberQuantity; }
        set { _MemberQuantity = value; }
    }

    public string GetPublicMessage
    {
        get { return _PublicMessage; }
        set { _PublicMessage = value; }
    }

    public string GetPrivateMessage
    {
        get { return _PrivateMessage; }
        set { _PrivateMessage = value; }
    }

    public int LvRestriction
    {
        get { return _LvRestriction; }
        set { _LvRestriction = value; }
    }

    public int NewAddRestriction
    {
        get { return _NewAddRestriction; }
        set { _NewAddRestriction = value; }
    }

    public bool IsVicePresident
    {
        get
        {
            // Reads the vice-president list of the player's own guild in SelfData, not this
            // instance's VicePresidentList, so every Guild object gives the same answer. A null or
            // empty list gives false without scanning.
            bool found = false;
            if (GameApp.Instance.SelfData.GuildData.VicePresidentList != null && GameApp.Instance.SelfData.GuildData.VicePresidentList.Count != 0)
            {
                foreach (string itemId in GameApp.Instance.SelfData.GuildData.VicePresidentList)
                {
                    if (GameApp.Instance.SelfData.AccountID == itemId)
                    {
                        found = true;
                        break;
                    }
                }                
            }

            if (found)
            {
                return true;
            }
            return false;            
        }
    }

    public string GetMasterName()
    {
        GuildMemberState state = null;
        // Scans every entry for the master's key instead of using the indexer. If the master is
        // not in GuildMembers, the result is null rather than an exception, and callers must
        // handle that null.
        foreach (KeyValuePair<Int64, GuildMemberState> kv in GuildMembers)
        {
            if(kv.Key == _Master)
            {
                state = kv.Value;
                break;
            }
        }

        if (state != null)
        {
            return state.GetPlayerName;
        }

        return null;
    }

    /// <summary>
    /// Replaces all four values in one call. This is the only way to change the level, experience
    /// and money, whose properties have getters only. Activity points can also be changed through
    /// ActivityPoint.
    /// </summary>
    public void SetGuildValue(int level, Int64 gExp, Int64 gMoney, Int64 gPoint)
    {
        _Level = level;
        _GuildExp = gExp;
        _GuildMoney = gMoney;
        _GuildActivityPoint = gPoint;
    }

    public void AddNewMember(GuildMemberState NewMember)
    {
        // The member is keyed by its own account ID. A duplicate ID makes Dictionary.Add throw
        // ArgumentException and leaves the existing entry unchanged.
        GuildMembers.Add(NewMember.GetAccountID, NewMember);
    }

    public GuildMemberState GetGuildMember(int AccountID)
    {
        // The int argument widens to Int64 for the lookup. An ID that is not present throws
        // KeyNotFoundException, unlike GetMasterName, which returns null for a missing master.
        return GuildMembers[AccountID];
    }

    public void Serialize(JSONObject _jsData)
    {
    }

    /// <summary>
    /// 取得錯誤項目
    /// </summary>
    /// <param name="error">錯誤項目代號</param>
    /// <returns></returns>
    public static GuildError GetGuildError(int error)
    {
        // Codes 0 through 19 each map to one GuildError value. Any other code, including negative
        // ones, falls to the default case and returns None, the same result as code 0. For
        // example, 12 gives FullMember and 25 gives None.
        GuildError errorType = GuildError.None;
        switch (error)
        {
            // 沒有問題茲事
            case 0: 
                errorType = GuildError.None;
                break;

                // 沒有銀幣
            case 1: 
                errorType = GuildError.NoSilverCoin;
                break;

                // 沒有金幣
            case 2: 
                errorType = GuildError.NoGoldCoin;
                break;

                // 使用者名稱或密碼錯誤
            case 3: 
                errorType = GuildError.ErrorInformation;
                break;

                // 次數不足
            case 4:
                errorType = GuildError.NoTime;
                break;

                // 沒有體力不能爬塔
            case 5: 
                errorType = GuildError.NoPower;
                break;

                // 等級還不
            case 6: 
                errorType = GuildError.LevelLock;
                break;

				// 尚未開放
            case 7: 
                errorType = GuildError.NoOpen;
                break;
				
                // 小於等級
            case 8:
                errorType = GuildError.LevelClear;
                break;

                // 公會不存在 
            case 9: 
                errorType = GuildError.NoGuild;
                break;

                // 不是公會成員
            case 10: 
                errorType = GuildError.NotMember;
                break;

                // 帳號鎖定中
            case 11: 
                errorType = GuildError.TimeLock;
                break;

                // 已達公會人數上限！
            case 12:
                errorType = GuildError.FullMember;
                break;

                // 沒有禮物可發送
            case 13: 
                errorType = GuildError.NoGift;
                break;

                // 沒有更多可發送禮物 
            case 14: 
                errorType = GuildError.NoMoreGift;
                break;

                // 狀態開啟中，不能操作
            case 15: 
                errorType = GuildError.GroupIsOpen;
                break;

                // 沒有貢獻度
            case 16:
                errorType = GuildError.NoActivityPoint;
                break;

                // 公會已存在
            case 17:
                errorType = GuildError.GuildBeCreate;
                break;

                // 哩系通知（Message）：解散公會活動時間已過,時間為節日的週六、日,18:00~23:00
            case 18: 
                errorType = GuildError.GuildActivityTimeLock;
                break;

                // 對方已加入公會
            case 19: 
                errorType = GuildError.TargetHasGuild;
                break;

            default:
                errorType = GuildError.None;
                break;
        }

        return errorType;
    }

    /// <summary>
    /// 取得公會成員的卡片
    /// </summary>
    /// <param name="leader"></param>
    /// <returns></returns>
    public static Card GetGuildMemberCard(JSONObject leader)
    {
        // A null leader gives a null card. Otherwise every numeric field is parsed with int.Parse
        // on its string form, so a value outside the int range throws OverflowException instead of
        // being truncated.
        Card card = null;

        int fragment = 0;

        string _Equip1 = string.Empty;
        string _Equip2 = string.Empty;
        string _Equip3 = string.Empty;
        string _Totem1 = string.Empty;
        string _Totem2 = string.Empty;
        string _Totem3 = string.Empty;

        string _Totem4 = string.Empty;
        string _Totem5 = string.Empty;
        string _Totem6 = string.Empty;

        int _TotemSkillID = 0;
        int _TotemSkillLv = 0;

        int _SurpassTimes = 0;

        string[] _cardEquip = new string[0];
        string[] _cardTotem = new string[0];

        int _ST = 0;
        int _FragmentID = 0;

        if (leader != null)
        {
            string id = leader.GetField("id").str;
            // infoID, fragment, totemSkillID, totemSkillLv, surpassTimes and level are read as
            // numbers. id and the nine equipment and totem slots are read as strings.
            _FragmentID = int.Parse(leader.GetField("infoID").l.ToString());

            fragment = int.Parse(leader.GetField("fragment").l.ToString());

            _Equip1 = leader.GetField("equipment1").str;
            _Equip2 = leader.GetField("equipment2").str;
            _Equip3 = leader.GetField("equipment3").str;

            _Totem1 = leader.GetField("totem1").str;
            _Totem2 = leader.GetField("totem2").str;
            _Totem3 = leader.GetField("totem3").str;

            _Totem4 = leader.GetField("totem4").str;
            _Totem5 = leader.GetField("totem5").str;
            _Totem6 = leader.GetField("totem6").str;

            _TotemSkillID = int.Parse(leader.GetField("totemSkillID").l.ToString());
            _TotemSkillLv = int.Parse(leader.GetField("totemSkillLv").l.ToString());

            _SurpassTimes = int.Parse(leader.GetField("surpassTimes").l.ToString());

            // The JSON field named level becomes the card's Level.
            _ST = int.Parse(leader.GetField("level").l.ToString());

            // Slots keep their field numbers as array order, so equipment1 is at index 0 of the
            // equipment array and totem6 is at index 5 of the totem array.
            _cardEquip = new string[] { _Equip1, _Equip2, _Equip3 };
            _cardTotem = new string[] { _Totem1, _Totem2, _Totem3, _Totem4, _Totem5, _Totem6 };
            // Builds the default card for the infoID value first, then overwrites its ID, level,
            // surpass count, equipment, totems, totem skill and fragment with the member's own
            // values.
            Card ConvertToCard = MainUIGeneral.GenerateDefaultCard(_FragmentID, false);
            ConvertToCard.ID = id;
            ConvertToCard.Level = _ST;
            ConvertToCard.SurpassTimes = _SurpassTimes;
            ConvertToCard.EquipmentList = _cardEquip;
            ConvertToCard.TotemList = _cardTotem;
            ConvertToCard.TotemSkillID = _TotemSkillID;
            ConvertToCard.TotemSkillLv = _TotemSkillLv;
            ConvertToCard.fragment = fragment;

            card = ConvertToCard;
        }
        return card;        
    }

    /// <summary>
    /// 讀取公會內每位成員的狀態
    /// </summary>
    /// <param name="jobj"></param>
    /// <returns></returns>
    public static GuildMemberState GetGuildMemberState(JSONObject jobj)
    {
        // 讀取此人帳號代碼
        Int64 accountID = Int64.Parse(jobj.GetField("accountid").ToString());

        // 讀取此人名子
        GLib.GUtJsSerializeRead gjr = new GUtJsSerializeRead(jobj);
        string hex = string.Empty;
        // The player name arrives hex-encoded. ReadString is given an empty-string default, and
        // the result of HexUTF8Decode becomes the member's displayed name.
        hex = gjr.ReadString("playername", string.Empty);
        string resultHex = GUtJsSerializeRead.HexUTF8Decode(hex);

        // 讀取公會
        string guildName = GameApp.Instance.SelfData.GuildData.GetGuildName;

        // 讀取成員職位
        int _job = int.Parse(jobj.GetField("job").n.ToString());
        // Job codes map as follows: 0 None, 1 Master, 2 VicePresident, 3 NormalMember. Any other
        // code also becomes NormalMember. The member's guild name is not read from jobj but copied
        // from the player's own guild in SelfData.
        GuildJob job = GuildJob.NormalMember;
        switch (_job)
        {
            case 0: job = GuildJob.None; break;
            case 1: job = GuildJob.Master; break;
            case 2: job = GuildJob.VicePresident; break;
            case 3: job = GuildJob.NormalMember; break;
            default: job = GuildJob.NormalMember; break;
        }

        // 初始化新增的成員
        GuildMemberState newMember = new GuildMemberState(accountID, resultHex, guildName, job);

        // 讀取此成員最後上線時間
        newMember.loginTime = long.Parse(jobj.GetField("logintime").l.ToString());

        // 讀取此成員的貢獻度
        int point = int.Parse(jobj.GetField("point").l.ToString());
        // The point and activitypoint fields are both parsed as int, so values beyond the int
        // range throw before the member is returned.
        newMember.GuildPoint = point;

        // 讀取此成員的總貢獻度
        int totalPoint = int.Parse(jobj.GetField("activitypoint").l.ToString());
        newMember.ActivityPoint = totalPoint;        

        // 讀取說的話
        newMember.Message = string.Empty;

        // 讀取等級
        int level = int.Parse(jobj.GetField("level").l.ToString());
        newMember.Level = level;

        // 讀取戰力
        int pvpPower = int.Parse(jobj.GetField("pvppower").l.ToString());
        newMember.PvpPower = pvpPower;

        // 讀取團長卡牌角色
        JSONObject _cardLeaderObj = jobj.GetField("cardleader");
        // The card JSON is stored as it is. GetGuildMemberCard converts it to a Card later and
        // returns null when it is null.
        newMember.CardLeader = _cardLeaderObj;

        // Message was set to empty rather than read from jobj. appTime, TargetCard and
        // LockerGuildActivityTime are left at their defaults here.
        return newMember;
    }
    /// <summary>
    /// 顯示公會錯誤碼
    /// </summary>
    /// <param name="panel">送這個參數是可以哪來顯示</param>
    /// <param name="errorCode">錯誤碼</param>
    public static void ShowGuildErrorMsg(UIPanel panel, int errorCode)
    {
        // Only NoTime produces output: a message box on the given panel. Every other error,
        // including the None result that unknown codes map to, returns without showing anything.
        GuildError errorType = Guild.GetGuildError(errorCode);
        switch (errorType)
        {
            case GuildError.None: // 沒有問題茲事 
                break;

            case GuildError.NoSilverCoin: // 沒有銀幣
                break;

            case GuildError.NoGoldCoin: // 沒有金幣
                break;

            case GuildError.ErrorInformation: // 使用者名稱或密碼錯誤
                break;

            case GuildError.NoTime: // 次數不足
                UIMessageBox.Show(panel, 5000031, 5061117, 5000014, null);
                break;

            case GuildError.NoPower: // 沒有體力不能爬塔
                break;

            case GuildError.LevelLock: // 等級還不
                break;

            case GuildError.NoOpen: // 尚未開放
                break;

            case GuildError.LevelClear: // 小於等級
                break;

            case GuildError.NoGuild: // 公會不存在 
                break;

            case GuildError.NotMember: // 不是公會成員
                break;

            case GuildError.TimeLock: // 帳號鎖定中
                break;

            case GuildError.FullMember: // 已達公會人數上限！
                break;

            case GuildError.NoGift: // 沒有禮物可發送
                break;

            case GuildError.NoMoreGift: // 沒有更多可發送禮物 
                break;

            case GuildError.GroupIsOpen: // 狀態開啟中，不能操作
                break;

            case GuildError.NoActivityPoint: // 沒有貢獻度
                break;

            case GuildError.GuildBeCreate: // 公會已存在
                break;

            case GuildError.GuildActivityTimeLock: // 哩系通知（Message）：解散公會活動時間已過,時間為節日的週六、日,18:00~23:00
                break;

            case GuildError.TargetHasGuild: // 對方已加入公會
                break;
        }
    }


    /// <summary>
    /// 要求公會列表上訴求列表內容
    /// </summary>
    /// <param name="jTable"></param>
    /// <param name="dataList"></param>
    public static void ReadGuildApplyMemberList(JsonTable jTable, ref List<GuildApplyMember> dataList)
    {
        // Appends one entry per row without clearing dataList, so calling twice with the same list
        // duplicates the rows. ApplicationTime arrives as a string, and float.Parse uses the
        // current culture and throws on text it cannot parse.
        for (int i = 0; i < jTable.Count; i++)
        {
            GuildApplyMember item = new GuildApplyMember()
            {
                GiftId = jTable.Get<int>(i, "Giftid"),
                ApplyMember = jTable.Get<Int64>(i, "ApplicationMember"),
                ApplyTime = float.Parse(jTable.Get<string>(i, "ApplicationTime")),
            };

            dataList.Add(item);
        }
    }

    /// <summary>
    /// 要求公會列表資源列表內容
    /// </summary>
    /// <param name="jTable"></param>
    /// <param name="dataList"></param>
    public static void ReadGuildApplyGiftList(JsonTable jTable, ref List<GuildApplyGift> dataList)
    {
        // Appends one gift entry per row, reading row indexes 0 to Count - 1, without clearing
        // dataList first.
        for (int i = 0; i < jTable.Count; i++)
        {
            GuildApplyGift item = new GuildApplyGift()
            {
                GiftId = jTable.Get<int>(i, "Giftid"),
                Quantity = jTable.Get<int>(i, "Quantity"),
            };

            dataList.Add(item);
        }
    }
}

/// <summary>
/// 公會訴求玩家
/// </summary>
public class GuildApplyMember
{
    /// <summary>
    /// Filled by ReadGuildApplyMemberList. GiftId comes from Giftid, ApplyMember is the applicant's
    /// account ID from ApplicationMember, and ApplyTime is the parsed ApplicationTime text.
    /// </summary>
    public int GiftId;
    public long ApplyMember;
    public float ApplyTime;
}

/// <summary>
/// 公會訴求資源
/// </summary>
public class GuildApplyGift
{
    /// <summary>
    /// Filled by ReadGuildApplyGiftList from the Giftid and Quantity columns of each row.
    /// </summary>
    public int GiftId;
    public int Quantity;
    
}

/// <summary>
/// 完成關卡後回傳Call Back用
/// </summary>
public class GuildRewardObj
{
    public int giftId;
    public GuildApplyGift item;
}

 /// <summary>
/// 進入關卡以後，取得的關卡訊息
/// </summary>
public class LevelData
{
    private string message = string.Empty;                                  // 公会副本管理员留言
    private int startCount = 0;                                             // 战斗次数
    private int levelId;                                                    // 关卡ID                                                                   
    private Int64 locker = 0;                                               // 锁定者(玩家ID)                                                          
    private Int64 lockTime = 0;                                             // 锁定时间                                               
    /// <summary>
    /// Each mob ID maps to a list of Int64 HP values rather than to a single number.
    /// </summary>
    private Dictionary<int, List<Int64>> targetHpDic
                                            = new Dictionary<int, List<Int64>>();            // 怪物的 HP (Key：MOB ID, Value：該MOB當前HP)                                
    private int groupId = 0;                                                // 關卡組ID


    /// <summary>
    /// The dictionary reference is stored, not copied, so later changes made by the caller or
    /// through TargetHPDic are seen on both sides.
    /// </summary>
    public LevelData(string message, int startCount, int levelId, Int64 locker, Int64 lockTime, Dictionary<int, List<Int64>> targetHpDic, int groupId)
    {
        //工会副本管理员留言
        this.message = message;
        //战斗次数
        this.startCount = startCount;
        //关卡ID 
        this.levelId = levelId;
        //锁定者(玩家ID) 
        this.locker = locker;
        //锁定时间
        this.lockTime = lockTime;
        //怪物的 HP (Key：MOB ID, Value：該MOB當前HP)   
        this.targetHpDic = targetHpDic;
        //關卡組ID
        this.groupId = groupId;
    }

    /// <summary>
    /// 工会副本管理员留言
    /// </summary>
    public string Message
    {
        get { return message; }
        set { message = value; }
    }

    /// <summary>
    /// 战斗次数
    /// </summary>
    public int StartCount
    {
        get { return startCount; }
        set { startCount = value; }
    }

    /// <summary>
    /// 关卡ID 
    /// </summary>
    public int LevelID
    {
        get { return levelId; }
        set { levelId = value; }
    }

    /// <summary>
    /// 锁定者(玩家ID) 
    /// </summary>
    public Int64 Locker
    {
        get { return locker; }
        set { locker = value; }
    }

    /// <summary>
    /// 锁定时间
    /// </summary>
    public Int64 LockTime
    {
        get { return lockTime; }
        set { lockTime = value; }
    }

    /// <summary>
    /// 怪物的 HP (Key：MOB ID, Value：該MOB當前HP)      
    /// </summary>
    public Dictionary<int, List<Int64>> TargetHPDic
    {
        get { return targetHpDic; }
        set { targetHpDic = value; }
    }

    /// <summary>
    /// 關卡組ID
    /// </summary>
    public int GroupID
    {
        get { return groupId; }
        set { groupId = value; }
    }
}

/// <summary>
/// 公會成員的狀態
/// </summary>
public class GuildMemberState
{
    private Int64 _AccountID;                                                // 帳號代碼
    private int _GuildActivityPoint;                                        // 貢獻度
    private int _GuildGevelChallengeTime;                                   // 公會副本挑戰次數(使用次數)
    private string _PlayerName = string.Empty;                              // 帳號名子
    private GuildJob _Job = GuildJob.NormalMember;                          // 公會成員職位
    private string _GuildName = string.Empty;
    private int _ActivityPoint;                                             // 公會的活動期間的累積貢獻度
    private string _Message = string.Empty;                                 // 說的話

    public long appTime;                                                    // 申请时间
    public long loginTime;                                                  // 登入時間
    public DateTime LockerGuildActivityTime;                                // 可以參加的活動時間

    private int _level;                                                     // 等級
    private int _pvpPower;                                                  // 戰力
    private JSONObject _cardLeader;                                         // 團長卡牌角色
    public CardButton TargetCard;

    /// <summary>
    /// Overwritten each time GetOnlineTime runs, so it holds the gap measured by the latest call.
    /// </summary>
    public TimeSpan TimeDiff;                                               // 時間差
    /// <summary>
    /// This is static, so one value is shared by every GuildMemberState.
    /// </summary>
    public static TimeSpan MasterDiff;                                      // 與會長間不能相差多少日時，才可以送禮物

    //-------------------------------------------------------------
    // 請透過這裡初始化成員的資料
    public GuildMemberState(long AccountID, string PlayerName, string GuildName, GuildJob JOB)
    {
        // Only ID, name, guild name and job are set here. Level, points, power, login time and
        // CardLeader stay at their defaults until GetGuildMemberState or another caller assigns
        // them.
        _AccountID = AccountID;
        _PlayerName = PlayerName;
        _GuildName = GuildName;
        _Job = JOB;
    }

    /// <summary>
    /// 帳號代碼
    /// </summary>
    public Int64 GetAccountID
    {
        get { return _AccountID; }
    }

    /// <summary>
    /// 帳號名子
    /// </summary>
    public string GetPlayerName
    {
        get { return _PlayerName; }
    }

    public string GetGuildName
    {
        get { return _GuildName; }
    }

    /// <summary>
    /// 公會成員職位
    /// </summary>
    public GuildJob Getjob
    {
        get { return _Job; }
        set { _Job = value; }
    }

    /// <summary> 
    /// 貢獻度
    /// </summary>
    public int GuildPoint
    {
        get { return _GuildActivityPoint; }
        set { _GuildActivityPoint = value; }
    }

    /// <summary>
    /// 公會的活動期間的累積貢獻度
    /// </summary>
    public int ActivityPoint
    {
        get { return _ActivityPoint; }
        set { _ActivityPoint = value; }
    }

    /// <summary>
    /// 公會副本挑戰次數
    /// </summary>
    public int GuildGevelChallengeTime
    {
        get { return _GuildGevelChallengeTime; }
        set { _GuildGevelChallengeTime = value; }
    }

    /// <summary>
    /// 說的話
    /// </summary>
    public string Message
    {
        get { return _Message; }
        set { _Message = value; }
    }

    /// <summary>
    /// 等級
    /// </summary>
    public int Level
    {
        get { return _level; }
        set { _level = value; }
    }

    /// <summary>
    /// 戰力
    /// </summary>
    public int PvpPower
    {
        get { return _pvpPower; }
        set { _pvpPower = value; }
    }

    /// <summary>
    /// 團長卡牌角色
    /// </summary>
    public JSONObject CardLeader
    {
        get { return _cardLeader; }
        set { _cardLeader = value; }
    }

    /// <summary>
    /// 取得此人最後上線時間(距現在有多久)
    /// </summary>
    /// <param name="targetUI"></param>
    public void GetOnlineTime(UILabel targetUI)
    {
        // loginTime is treated as seconds since the Unix epoch. The DateTime built here has
        // unspecified kind, which ToLocalTime treats as UTC before converting it to the local time
        // zone.
        DateTime dtLastLogin = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(loginTime);
        dtLastLogin = dtLastLogin.ToLocalTime();
        DateTime dtNow = ServerTime.Now.DateTime;
        // Server time minus last login picks the text. A login 1 day 3 hours ago shows the day
        // text with 1. One 5 hours ago shows the hour text with 5. One 45 minutes ago shows the
        // minute text with 45.
        TimeDiff = new TimeSpan(dtNow.Ticks - dtLastLogin.Ticks);

        if (TimeDiff.Days > 0)
        {
            targetUI.text = string.Format(MainUIGeneral.FormatString(5000821), TimeDiff.Days);
            return;
        }

        if (TimeDiff.Hours > 0)
        {
            targetUI.text = string.Format(MainUIGeneral.FormatString(5000822), TimeDiff.Hours);
            return;
        }

        // Reached when Days and Hours are both zero or negative. Math.Abs makes a login 20 minutes
        // ahead of server time show 20 rather than -20. Seconds are dropped, so a gap under one
        // minute shows 0.
        targetUI.text = string.Format(MainUIGeneral.FormatString(5000823), Math.Abs(TimeDiff.Minutes));
    }
}

/// <summary>
/// 公會的紀錄
/// </summary>
public class GuildLog
{
    private Int64 accountId;           // 帳號ID
    private string message;            // 紀錄行為的訊息(用這個來判斷是否該訊息更改過)
    private string memberName;         // 會員名稱
    private GuildLogActivity logAct;   // 公會行為
    private DateTime logTime;          // 公會時間
    private string info;               // 公會訊息
    private string guildName;          // 公會名稱

    /// <summary>
    /// guildName is set before ParseJson because the guild-level entries format it into their info
    /// text.
    /// </summary>
    public GuildLog(JSONObject jobj, string setGuildName)
    {
        guildName = setGuildName;
        ParseJson(jobj);
    }

    public Int64 AccountID
    {
        get { return accountId; }
        set { accountId = value; }
    }

    public string Message
    {
        get { return message; }
        set { message = value; }
    }

	public string MemberName
    {
        get { return memberName; }
		set { memberName = value; }
    }

    public GuildLogActivity LogActivity
    {
        get { return logAct; }
        set { logAct = value; }
    }

    public DateTime LogTime
    {
        get { return logTime; }
        set { logTime = value; }
    }

    public string Info
    {
        get { return info; }
        set { info = value; }
    }

    private void ParseJson(JSONObject item)
    {
        // AccountID and DateTime have no guard, so a bad value in either throws out of the
        // constructor. Only the name decoding below is wrapped in try.
        accountId = Int64.Parse(item.GetField("AccountID").l.ToString());
        // Keeps the field's JSON text as produced by ToString, not a decoded string.
        message = item.GetField("Message").ToString();

        // The name is looked up under the key MebmerName. If reading or decoding throws, the
        // exception is discarded and memberName stays null, which string.Format prints as empty
        // text.
        try
        {
            GLib.GUtJsSerializeRead gjr = new GUtJsSerializeRead(item);
            string hex = string.Empty;
            hex = gjr.ReadString("MebmerName", string.Empty);
            memberName = GUtJsSerializeRead.HexUTF8Decode(hex);
        }
        catch (Exception) { }

        Int64 dateTime = Int64.Parse(item.GetField("DateTime").l.ToString());
        // DateTime holds seconds since the Unix epoch and is converted to local time before its
        // parts are formatted.
        logTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(dateTime);
        logTime = logTime.ToLocalTime();

        // Each part is two digits with a leading zero. For example, month 3, day 7 at 09:05 gives
        // "03", "07", "09" and "05", passed to the format strings in that order before the name.
        string month = logTime.ToString("MM");
        string day = logTime.ToString("dd");
        string hour = logTime.ToString("HH");
        string minute = logTime.ToString("mm");

        int activity = int.Parse(item.GetField("Activity").l.ToString());
        logAct = GuildLogActivity.None;
        info = string.Empty;

        // Codes 1 to 7 and 13 put the member name into info, and codes 8, 11 and 12 use the guild
        // name. Codes 9 and 10 set only the activity type. Code 0 and unknown codes leave None
        // with empty info.
        switch (activity)
        {
            case 0:
                logAct = GuildLogActivity.None; break;

            case 1:
                logAct = GuildLogActivity.CreateGuild; 
                info = string.Format(MainUIGeneral.FormatString(5061088), month, day, hour, minute, memberName); 
                break;

            case 2:
                logAct = GuildLogActivity.AddGild; 
                info = string.Format(MainUIGeneral.FormatString(5061089), month, day, hour, minute, memberName);
                break;

            case 3:
                logAct = GuildLogActivity.LeaveGuild; 
                info = string.Format(MainUIGeneral.FormatString(5061090), month, day, hour, minute, memberName);
                break;

            case 4:
                logAct = GuildLogActivity.KickOutGuild; 
                info = string.Format(MainUIGeneral.FormatString(5061091), month, day, hour, minute, memberName);
                break;

            case 5:
                logAct = GuildLogActivity.JobChange; 
                info = string.Format(MainUIGeneral.FormatString(5061092), month, day, hour, minute, memberName);
                break;

            case 6:
                logAct = GuildLogActivity.ChangePubliceMessage; 
                info = string.Format(MainUIGeneral.FormatString(5061093), month, day, hour, minute, memberName);
                break;

            case 7:
                logAct = GuildLogActivity.ChangePrivateMessage; 
                info = string.Format(MainUIGeneral.FormatString(5061094), month, day, hour, minute, memberName);
                break;

            case 8:
                logAct = GuildLogActivity.GuildLevelUp; 
                info = string.Format(MainUIGeneral.FormatString(5061095), month, day, hour, minute, guildName);
                break;

            case 9:
                logAct = GuildLogActivity.GuildGiftPass; break;

            case 10:
                logAct = GuildLogActivity.DonateGuild; break;

            case 11:
                logAct = GuildLogActivity.GuildLevelClear; 
                info = string.Format(MainUIGeneral.FormatString(5061096), month, day, hour, minute, guildName);
                break;

            case 12:
                logAct = GuildLogActivity.GuildLevelReset; 
                info = string.Format(MainUIGeneral.FormatString(5061097), month, day, hour, minute, guildName);
                break;

            case 13:
                logAct = GuildLogActivity.SendGiftFromManager; 
                info = string.Format(MainUIGeneral.FormatString(5061098), month, day, hour, minute, memberName);
                break;

            default:
                logAct = GuildLogActivity.None; break;
        }
    }
}
