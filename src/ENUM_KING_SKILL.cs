/// <summary>
/// King (boss) skill condition ids of FightingFormula.
/// </summary>
public enum ENUM_KING_SKILL
{
    SORDER_STRIKER = 1,
    SORDER_ATTACKER,
    HORN_WITCHER,
    WING_FIRE,
    TAIL_WIND,
    BODY_EARTH,
    FACE_THUNDER,
    SP_ATTACK,
    KING_SKILL,
    COMBO,
    SORDER_ATTACKERED,
    HORN_WITCHER_ED,
    WING_FIRE_ED,
    TAIL_WIND_ED,
    BODY_EARTH_ED,
    FACE_THUNDER_ED,
    DEMON_CLEAVE_ED,
    KING_SKILL_ED,
    COMBO_ED,
    DAMAGE_BREAK_RATE_I,
}
