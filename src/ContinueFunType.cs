/// <summary>
/// Where the player goes from the battle continue dialog.
/// </summary>
public enum ContinueFunType
{
    None = 0,
    Again = 1,
    Map = 2,
    Home = 3,
    Team = 4,
    Store = 5,
    GuildStore = 6,
    Box = 7,
}
