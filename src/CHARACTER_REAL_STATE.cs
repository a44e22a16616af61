/// <summary>
/// Index of CharacterAttribute._iResistBuff.
/// </summary>
public enum CHARACTER_REAL_STATE
{
    IMPRECATION = 0,
}
