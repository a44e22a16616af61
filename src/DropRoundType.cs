/// <summary>
/// Index of a level's drop list.
/// </summary>
public enum DropRoundType
{
    CHEST = 0,
    MOB = 1,
    RANDOM_MOB = 2,
    COUNT = 3,
}
