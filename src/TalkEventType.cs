/// <summary>
/// Talk of the expedition shop's girl: shop talk kind times 1000 plus the event (see ShopTalkTable).
/// </summary>
public enum TalkEventType
{
    OnPageEnter = 3001,
    OnClickGirl = 3002,
    OnBuyCard = 3003,
    OnPageExit = 3004,
    OnResetShop = 3005,
}
