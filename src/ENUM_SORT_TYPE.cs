/// <summary>
/// Character class (the second CharacterType of Table/CharacterSet).
/// </summary>
public enum ENUM_SORT_TYPE
{
    ST_ATTACK = 1,
    ST_FIGHT = 2,
}
