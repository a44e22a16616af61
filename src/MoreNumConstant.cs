/// <summary>
/// Row of Table/MoreNum.
/// </summary>
public enum MoreNumConstant
{
    PVP_RANK_BATTLE_BUY_TICKET = 200005,
}
