/// <summary>
/// Camp index of a portrait frame; 0 has no frame.
/// </summary>
public static class Campaign
{
    public const int NOCAMP = 0;
}
