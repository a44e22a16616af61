/// <summary>
/// Damage-over-time skill ids (SkillLvInfo.Function.id) handled by DOTController.
/// </summary>
public enum SKILL_TYPE
{
    FIRE = 101,
    TOXIN = 102,
    DEADLY = 103,
    FREEZE = 104,
    LIFESTEAL = 105,
    DESPERATE = 106,
    INSANE = 107,
    SICKNESS = 108,
    POISON = 109,
}
