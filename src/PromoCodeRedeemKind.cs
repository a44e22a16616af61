/// <summary>
/// Result number of a promo code redeem.
/// </summary>
public enum PromoCodeRedeemKind
{
    OK = 0,
    Redeemed = 1,
    Expired = 2,
    Exhausted = 3,
    CodeAlreadyUse = 4,
}
