/// <summary>
/// Guild error, in the order of the server's error numbers (see Guild.GetGuildError).
/// </summary>
public enum GuildError
{
    None = 0,
    NoSilverCoin = 1,
    NoGoldCoin = 2,
    ErrorInformation = 3,
    NoTime = 4,
    NoPower = 5,
    LevelLock = 6,
    NoOpen = 7,
    LevelClear = 8,
    NoGuild = 9,
    NotMember = 10,
    TimeLock = 11,
    FullMember = 12,
    NoGift = 13,
    NoMoreGift = 14,
    GroupIsOpen = 15,
    NoActivityPoint = 16,
    GuildBeCreate = 17,
    GuildActivityTimeLock = 18,
    TargetHasGuild = 19,
}
