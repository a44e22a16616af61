/// <summary>
/// Key of the currency of a pvp shop in PlayerData.pvpPoint.
/// </summary>
public enum PvpPointType
{
    FutureGlobal = 2,
    Guild = 4,
}
