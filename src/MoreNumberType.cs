/// <summary>
/// Row of Table/MoreNum.
/// </summary>
public enum MoreNumberType
{
    ExpeditionPvpShopReset = 200002,
}
