/// <summary>
/// Logical pad key, mapped to a JoyButton by the controller's key map.
/// </summary>
public enum JoyKey
{
    A,
    B,
    X,
    Y,
    LB,
    RB,
    LT,
    RT,
    Select,
    Start,
    ThumbL,
    ThumbR,
    Up,
    Down,
    Left,
    Right,
}
