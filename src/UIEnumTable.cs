/// <summary>
/// Indexes of the four window frames in a page's WidgetCollector.
/// </summary>
public class UIEnumTable
{
    public enum Window
    {
        Top,
        Down,
        Left,
        Right,
    }
}
