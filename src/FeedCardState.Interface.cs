/// <summary>
/// One state of the feed card page (see FeedCardState.cs): what its buttons do, and the page
/// set-up done on entering it (FeedCardPage.SetCurrentState).
/// </summary>
public interface FeedCardState
{
    void AddIncressCard();
    void AddFeedCard();
    void StartFeedCard();
    void EnterStateWork();
}
