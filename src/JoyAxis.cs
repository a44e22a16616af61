/// <summary>
/// Joystick axis; the number is the engine's axis number (1 is X, 2 is Y).
/// </summary>
public enum JoyAxis
{
    AxisX = 1,
    AxisY,
    Axis3,
    Axis4,
    Axis5,
    Axis6,
    Axis7,
    Axis8,
    Axis9,
    Axis10,
    Axis11,
    Axis12,
    Axis13,
    Axis14,
    Axis15,
    Axis16,
    Axis17,
    Axis18,
    Axis19,
    Axis20,
}
