/// <summary>
/// How new members may join a guild.
/// </summary>
public enum GuildNewAddType
{
    NoRestriction = 0,
    ManagerCheck = 1,
    NotOpen = 2,
}
