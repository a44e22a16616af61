/// <summary>
/// Shop kind of the talk table (ShopTalkTable): 1 peddler, 4 rank battle, 5 guild, 6 VIP,
/// 7 real-time, 8 time shop.
/// </summary>
public enum ShopTalkType
{
    Pvp = 3,
    RouletteShop = 9,
}
