/// <summary>
/// Sort key of card lists, in the order CardSorting compares them; saved as an int ("CardSort").
/// </summary>
public enum SortType
{
    HP = 0,
    SP = 1,
    STR = 2,
    INT = 3,
    Camp = 4,
    Rank = 5,
    GotTime = 6,
    LV = 7,
    Usage = 8,
}
