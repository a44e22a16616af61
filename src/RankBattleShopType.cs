/// <summary>
/// Currency of a rank battle shop item (the table's Type column).
/// </summary>
public enum RankBattleShopType
{
    Gold = 1,
}
