/// <summary>
/// Page id of the "?" help box (PageQAInfo).
/// </summary>
public enum QuestionMark
{
    PvpShopPage = 507011,
}
