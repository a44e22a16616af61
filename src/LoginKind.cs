/// <summary>
/// Sign-in method; its number is the "kind" sent with login/login (10000, the game-server login
/// after server selection, is sent as a plain number). Saved by name in PlayerPrefs.
/// </summary>
public enum LoginKind
{
    Undefined = 0,
    Normal = 1,
    Guest = 2,
    FB = 3,
    GooglePlayGames = 4,
    GameCenter = 5,
    Weibo = 6,
    UC = 7,
    PelvoNoSDK = 8,
    OneSDK = 9,
}
