/// <summary>
/// Open condition of a level (Table/Level).
/// </summary>
public enum OpenType
{
    None = 0,
    ForeLevelRequired = 1,
}
