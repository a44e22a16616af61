/// <summary>
/// Index of CharacterAttribute._iResistanceI.
/// </summary>
public enum RESISTANCE_TYPE
{
    STATE_POISON = 0,
}
