/// <summary>
/// Camp of a character (CharacterAttribute._iCamp); 0 is none.
/// </summary>
public enum ENUM_CHARCTER_SORT_CAMP
{
    CAMP_FIRE = 1,
    CAMP_WATER = 2,
    CAMP_THUNDER = 3,
    CAMP_EARTH = 4,
}
