/// <summary>
/// Level group type asked from the battle page data provider (LevelGroupInfo.Type).
/// </summary>
public enum EnumLevelType
{
    Normal = 0,
    CoppermineOre = 3,
}
