/// <summary>
/// Camp of a card (CardInfo.Camp); 0 is no camp.
/// </summary>
public enum CardCamp
{
    CC_ATTACK = 1,
    CC_DEFEND = 2,
    CC_SPEED = 3,
    CC_ARMOR = 4,
}
