using System.Collections.Generic;
/// <summary>
/// One scrolling announcement. Its text is built from format strings counted from startId.
/// </summary>
public class Marquee
{
    /// <summary>
    /// 跑马灯枚举
    /// </summary>
    public enum marqueeType
    {
        /// <summary>
        /// 公告
        /// </summary>
        Bulletin = 0,
        /// <summary>
        /// 金币十连抽
        /// </summary>
        Gacha_Golds,
        /// <summary>
        /// 精英十连抽
        /// </summary>
        Gacha_Elite,
        /// <summary>
        /// 1v1对战
        /// </summary>
        PVP_1By1,
        /// <summary>
        /// VIP等级
        /// </summary>
        VIP_Lv,
        /// <summary>
        /// 实时对战
        /// </summary>
        PVP_RealTime,
        /// <summary>
        /// 战斗力排行榜第一名
        /// </summary>
        Login_Top_Power,
        /// <summary>
        /// 最高连击排行榜第一名
        /// </summary>
        Login_Top_Combo,
        /// <summary>
        /// 最大通关数排行榜第一名
        /// </summary>
        Login_Top_Mastrt_Num,
        /// <summary>
        /// 最爱卡牌最高等级排行榜第一名
        /// </summary>
        Login_Top_Level_Start,
        /// <summary>
        /// 1v1积分排行榜第一名
        /// </summary>
        Login_Top_1By1,
        /// <summary>
        /// 1v1最高连胜排行榜第一名
        /// </summary>
        Login_Top_1By1_Win_Count,
        /// <summary>
        /// Pvp勋章对战排行榜第一
        /// </summary>
        Login_Top_Pvp_Money,
        /// <summary>
        /// pvp天梯排行榜第一
        /// </summary>
        Login_Top_Pvp_Real_Time,
        /// <summary>
        /// 限时商店购买
        /// </summary>
        Limited_Shop_Buy,
        /// <summary>
        /// 限定商店开启
        /// </summary>
        Time_Shop_Start,
        /// <summary>
        /// 爆珠商店开启
        /// </summary>
        Limited_Shop_Start,
        /// <summary>
        /// 幸运大转盘中神器
        /// </summary>
        Lucky_Roulette,
        /// <summary>
        /// 护送buff触发
        /// </summary>
        Escort_Buff,

    }
    /// <summary>
    /// 跑马灯开始ID
    /// </summary>
    private int startId = 5121000;
    /// <summary>
    /// 跑马灯初始化（无参）
    /// </summary>
    public Marquee()
    {
        // Only timeStamps is set here. The other properties stay at their defaults, so string
        // properties are null.
        timeStamps = 0;
    }
    /// <summary>
    /// 跑马灯初始化（跑马灯公共类型）
    /// </summary >
    /// <param name="message">跑马灯属性</param>
    public Marquee(string message)
    { 
        // This constructor stores the text in playerName, which message returns as-is for
        // Bulletin, the default type.
        playerName = message;
    }
    /// <summary>
    /// 跑马灯初始化（通过给的参数）
    /// </summary >
    /// <param name="id">ID</param>
    /// <param name="timeStamps">时间：时间戳</param>
    /// <param name="accountID">玩家ID</param>
    /// <param name="playerName">玩家名字</param>
    /// <param name="guildName">工会名字</param>
    /// <param name="type">跑马灯枚举（Marquee.marqueeType）</param>
    /// <param name="value">参数</param>
    public Marquee(long id, long timeStamps, long accountID, string playerName, string guildName, marqueeType type, int value)
    {
        this.id = id;
        this.timeStamps = timeStamps;
        this.accountID = accountID;
        this.playerName = playerName;
        this.guildName = guildName;
        this.type = type;
        this.value = value;
    }
    /// <summary>
    /// 跑马灯初始化（通过字典）
    /// </summary >
    /// <param name="parameters">字典：ID，Time，AccountID，Name，Guild，Value，Type</param>
    public Marquee(Dictionary<string, object> parameters)
    {
        if (parameters != null)
        {
            //"ID"：跑马灯ID，"Time"：时间,"AccountID"：玩家ID,"Name"：玩家名字,"Guild"：工会名字,"Value"：参数值,"Type"：跑马灯枚举值
            id = parameters.ContainsKey("ID") ? long.Parse(parameters["ID"].ToString()) : 0;
            timeStamps = parameters.ContainsKey("Time") ? long.Parse(parameters["Time"].ToString()) : 0;
            accountID = parameters.ContainsKey("AccountID") ? long.Parse(parameters["AccountID"].ToString()) : 0;
            playerName = parameters.ContainsKey("Name") ? parameters["Name"].ToString() : string.Empty;         
            guildName = parameters.ContainsKey("Guild") ? parameters["Guild"].ToString() : string.Empty;
            type = (marqueeType)(parameters.ContainsKey("Type") ? int.Parse(parameters["Type"].ToString()) : 0);
            value = parameters.ContainsKey("Value") ? int.Parse(parameters["Value"].ToString()) : 0;
        }
    }
    /// <summary>
    /// 块数Id
    /// </summary>
    public long id { get; set; }
    /// <summary>
    /// 块数时间
    /// </summary>
    public long timeStamps { get; set; }
    /// <summary>
    /// 块数玩家ID
    /// </summary>
    public long accountID { get; set; }
    /// <summary>
    /// 块数播放出来的玩家是字
    /// </summary>
    public string playerName { get; set; }
    /// <summary>
    /// 工会名字
    /// </summary>
    public string guildName { get; set; }
    /// <summary>
    /// 当前跑马灯种类判断
    /// </summary>
    public marqueeType type { get; set; }
    /// <summary>
    /// 块数值
    /// </summary>
    public int value { get; set; }
    /// <summary>
    /// 获取玩家全名（根据工会名字判断）
    /// </summary>
    public string fullName
    {
        get
        {          
            // The reference comparison treats only an empty string as "no guild". A null guild
            // name takes the guild format.
            return string.Empty == guildName ? string.Format(MainUIGeneral.FormatString(startId-1), playerName) : string.Format(MainUIGeneral.FormatString(startId), guildName, playerName);
        }
    }
    /// <summary>
    /// 获取当前跑马灯的语言内容
    /// </summary>
    public string message
    {
        get
        {
            // The format id is startId plus the enum value, so PVP_1By1 (3) uses 5121003.
            // Reordering the enum shifts every format.
            int id = startId + (int)type;         
            string format = MainUIGeneral.FormatString(id);
            switch (type)
            {
                //公告
                case marqueeType.Bulletin:
                    return playerName;               
                case marqueeType.Gacha_Golds:
                case marqueeType.Gacha_Elite:
                case marqueeType.Limited_Shop_Buy:                
                    {
                        // value is a card id here. If the card is unknown, the raw number is
                        // shown.
                        return string.Format(format, fullName, CommonData.Instance.CardInfoTable.Data.ContainsKey(value) ? CommonData.Instance.CardInfoTable.Data[value].Name : value.ToString());
                    }
                case marqueeType.VIP_Lv:
                    {
                        // VIP formats have one id per level, so VIP level 5 uses 5121025.
                        format = MainUIGeneral.FormatString(5121020 + value);
                        return string.Format(format, fullName, value);
                    }
                case marqueeType.Time_Shop_Start:
                case marqueeType.Limited_Shop_Start:
                case marqueeType.Lucky_Roulette:
                case marqueeType.Escort_Buff:
                default:
                    return string.Format(format, fullName, value);
            }
        }
    }
}
