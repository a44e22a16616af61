/// <summary>
/// Talk of the pvp shop's girl. A talk kind is the shop's TalkType times 1000 plus the moment
/// (see ShopTalkTable).
/// </summary>
public class Talk
{
    public enum TalkType
    {
        PvP = 2,
    }

    public enum Opportunity
    {
        Enter = 2001,
        Talk = 2002,
        Afford = 2003,
        Exit = 2004,
        Refresh = 2005,
    }
}
