/// <summary>
/// Rank of a guild member, as the server numbers it (see Guild.cs).
/// </summary>
public enum GuildJob
{
    None = 0,
    Master = 1,
    VicePresident = 2,
    NormalMember = 3,
}
