/// <summary>
/// Effect function id of a skill (SkillLvInfo.Function.id).
/// </summary>
public enum SkillFunc
{
    Cure = 1,
    Resist = 2,
    Guts = 3,
    SPLighten = 4,
    AdditionDmg = 5,
    SuckBlood = 6,
}
