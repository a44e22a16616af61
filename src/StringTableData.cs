/// <summary>
/// Keys of the start screen texts in the local string table (Table/UIContentLocal).
/// </summary>
public class StringTableData
{
    public static class ID
    {
        public const int TouchScreen = 2;
        public const int Copyrights = 5;
    }
}
