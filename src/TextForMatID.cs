/// <summary>
/// String ids of the roulette shop's message boxes.
/// </summary>
public enum TextForMatID
{
    IWillLogOut = 5000014,
    Tip = 5000031,
    CoinNotEnough = 5001111,
    FreeShopFreeGood = 5001120,
    BufferException = 5001121,
    ServerActivityClosed = 5002614,
    DataException = 5002615,
    ShopManager = 5002701,
}
