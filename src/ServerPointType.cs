/// <summary>
/// Key of a battle mode's points in PlayerData.pvpPoint.
/// </summary>
public enum ServerPointType
{
    OneByOne = 1,
    Expedition = 2,
    MoneyMoney = 3,
}
