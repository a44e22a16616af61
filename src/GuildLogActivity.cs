/// <summary>
/// What a guild log entry records.
/// </summary>
public enum GuildLogActivity
{
    None = 0,
    CreateGuild = 1,
    AddGild = 2,
    LeaveGuild = 3,
    KickOutGuild = 4,
    JobChange = 5,
    ChangePubliceMessage = 6,
    ChangePrivateMessage = 7,
    GuildLevelUp = 8,
    GuildGiftPass = 9,
    DonateGuild = 10,
    GuildLevelClear = 11,
    GuildLevelReset = 12,
    SendGiftFromManager = 13,
}
