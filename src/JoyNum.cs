/// <summary>
/// Which controller: All reads any pad (and the keyboard), One to Four one pad each.
/// </summary>
public enum JoyNum
{
    All = 0,
    One = 1,
    Two = 2,
    Three = 3,
    Four = 4,
}
