/// <summary>
/// Card list tab of the card selector.
/// </summary>
public enum CardBtnType
{
    General = 0,
    Fragment = 1,
}
