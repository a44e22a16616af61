/// <summary>
/// Level group types (LevelGroupInfo.Type, see Game.LevelGroupType).
/// </summary>
public static class LevelType
{
    public const int Tutorial = 1;
    public const int Elite = 2;
}
