/// <summary>
/// The seven buttons of the on-screen pad.
/// </summary>
public enum PadButtons
{
    PAD_BUTTON_1 = 1,
    PAD_BUTTON_2,
    PAD_BUTTON_3,
    PAD_BUTTON_4,
    PAD_BUTTON_5,
    PAD_BUTTON_6,
    PAD_BUTTON_7,
}
