/// <summary>
/// Special skill function ids that FightingFormula looks for.
/// </summary>
public enum SpSkillKind
{
    REDIRECTDAMAGE2P = 201,
    CURE = 202,
    ADDSP = 203,
}
