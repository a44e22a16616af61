/// <summary>
/// Unlock condition of a level group (Table/LevelGroup).
/// </summary>
public enum LevelGroupLimit
{
    None = 0,
    LevelCompleted = 1,
    LevelGroupCompleted = 2,
}
