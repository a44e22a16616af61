/// <summary>
/// How a card button is shown: usable, greyed out, or dead.
/// </summary>
public enum CardEnable
{
    Normal = 0,
    Disable = 1,
    Dead = 2,
}
