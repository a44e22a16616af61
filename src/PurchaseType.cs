/// <summary>
/// Daily purchases counted in PlayerData.dailyPurchaseCount; the key is also the Table/MoreNum
/// row of the price.
/// </summary>
public static class PurchaseType
{
    public const int CARGOD = 300001;
}
