/// <summary>
/// Level group types whose new groups mark the fight button (see Game.LevelGroupType).
/// </summary>
public static class LevelGroupKind
{
    public const int Campaign = 0;
    public const int Story = 2;
    public const int SpecialBattle = 6;
}
