/// <summary>
/// The grid the card pages lay their material and star rows out with.
/// </summary>
public class UIGridEx : UIGrid
{
}
