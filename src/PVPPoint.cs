/// <summary>
/// Key of a point kind in PlayerData.pvpPoint (the keys the server's replies fill).
/// </summary>
public enum PVPPoint
{
    GamePVPPoint = 1,
    GameExpeditionPoint = 2,
    GameMoney = 3,
    GameGuildPoint = 4,
    GameRealtimePoint = 5,
    GameSilverEscortPoint = 9,
    GameGoldEscortPoint = 9000,
}
