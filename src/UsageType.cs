/// <summary>
/// Usage codes of item cards (CardInfo.Usage) that the card selector sorts into its lists.
/// </summary>
public static class UsageType
{
    public const int RankUp = 0;            // equipment
    public const int LevelUp = 900001;
    public const int SkillUp = 900002;
    public const int Materials = 900004;
    public const int BookForRank = 900005;
    public const int RankUpCost = 900007;
    public const int DragonSoul = 900013;     // counted in SelfData.fragment
}
