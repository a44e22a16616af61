/*
 * Five states of the feed page, each bound to one FeedCardPage, decide what the page's three
 * actions do: choosing the card to raise, choosing feed cards, and starting the feed. Each state
 * passes an action to a page method or ignores it. EnterStateWork sets which buttons and labels
 * are active and, in most states, redraws the chosen cards. Moves between states go through
 * feedCardPage.SetCurrentState, using the page's own NotEnoughMoneyState and FeedCardState
 * objects.
 */
using UnityEngine;
using Game;

/// <summary>
/// Uninitialized
/// </summary>
public class NoIncressCard : FeedCardState
{
    /// <summary>
    /// Set once by the constructor and never checked for null; every method in the class calls
    /// through it.
    /// </summary>
    private FeedCardPage feedCardPage;

    public NoIncressCard(FeedCardPage fcp)
    {
        feedCardPage = fcp;
    }

    public void AddIncressCard()
    {
        feedCardPage.IncressCardSelect();
    }

    /// <summary>
    /// Left empty. This matches EnterStateWork, which turns off the feed, add and start buttons
    /// until a card to raise is chosen.
    /// </summary>
    public void AddFeedCard()
    {
    }

    public void StartFeedCard()
    {
    }

    public void EnterStateWork()
    {
        feedCardPage.EnableIncressCardBtn(true);
        feedCardPage.EnableFeedCardBtns(false);
        feedCardPage.EnableAddFeedCardBtns(false);
        feedCardPage.EnableStartFeedBtns(false);
        feedCardPage.EnableIncressCardProperty(false);
        // Only this state turns this label on; every other state in this file turns it off.
        feedCardPage.EnabelSelectRemaineLabel(true);
        feedCardPage.UpdateIncressCardData(feedCardPage.IncressCard);
        feedCardPage.UpdateFeedCardsDate(feedCardPage.IncressCard, feedCardPage.FeedCards);
        feedCardPage.EnableWarningMoneyColor(false);
    }
}

/// <summary>
/// Has incress card
/// </summary>
public class HasIncressCard : FeedCardState
{
    private FeedCardPage feedCardPage;

    public HasIncressCard(FeedCardPage fcp)
    {
        feedCardPage = fcp;
    }

    public void AddIncressCard()
    {
        feedCardPage.IncressCardSelect();
    }

    public void AddFeedCard()
    {
        feedCardPage.FeedCardSelect();
    }

    public void StartFeedCard()
    {
        // Starting with a card to raise but no feed cards shows a box instead of feeding.
        feedCardPage.ShowNoFeedCardsBox();
    }

    public void EnterStateWork()
    {
        feedCardPage.EnableIncressCardBtn(true);
        feedCardPage.EnableFeedCardBtns(true);
        feedCardPage.EnableAddFeedCardBtns(true);
        feedCardPage.EnableStartFeedBtns(true);
        feedCardPage.EnableIncressCardProperty(true);
        feedCardPage.EnabelSelectRemaineLabel(false);
        feedCardPage.UpdateIncressCardData(feedCardPage.IncressCard);
        feedCardPage.UpdateFeedCardsDate(feedCardPage.IncressCard, feedCardPage.FeedCards);
        feedCardPage.EnableWarningMoneyColor(false);

    }
}

/// <summary>
/// Has feed card
/// </summary>
public class HasFeedCard : FeedCardState
{
    private FeedCardPage feedCardPage;

    public HasFeedCard(FeedCardPage fcp)
    {
        feedCardPage = fcp;
    }

    public void AddIncressCard()
    {
        feedCardPage.IncressCardSelect();
    }

    public void AddFeedCard()
    {
        feedCardPage.FeedCardSelect();
    }

    public void StartFeedCard()
    {
        // The state moves to FeedCard before StartFeed runs. If the page routes presses to its
        // current state, a second press during the feed reaches FeedCard.StartFeedCard, which only
        // disables buttons.
        feedCardPage.SetCurrentState(feedCardPage.FeedCardState);
        feedCardPage.StartFeed();
        GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash_3");
    }

    public void EnterStateWork()
    {
        // The extra experience bars are filled before the money check, so they are set in both
        // branches.
        feedCardPage.SetupExtraExpBarValue();
        feedCardPage.SetupExtraSkillExpBarValue();
        if (feedCardPage.IsPlayerMoneyEnough())
        {
            feedCardPage.EnableIncressCardBtn(true);
            feedCardPage.EnableFeedCardBtns(true);
            feedCardPage.EnableAddFeedCardBtns(true);
            feedCardPage.EnableStartFeedBtns(true);
            feedCardPage.EnableIncressCardProperty(true);
            feedCardPage.EnabelSelectRemaineLabel(false);
            feedCardPage.UpdateIncressCardData(feedCardPage.IncressCard);
            feedCardPage.UpdateFeedCardsDate(feedCardPage.IncressCard, feedCardPage.FeedCards);
            feedCardPage.EnableWarningMoneyColor(false);
        }
        else
        {
            // None of the enable or refresh calls above run here. NotEnoughMoney.EnterStateWork
            // has the same calls, except that it turns the money warning colour on.
            feedCardPage.SetCurrentState(feedCardPage.NotEnoughMoneyState);
        }
    }
}


/// <summary>
/// Not have enough money stated.
/// </summary>
public class NotEnoughMoney : FeedCardState
{
    private FeedCardPage feedCardPage;

    public NotEnoughMoney(FeedCardPage fcp)
    {
        feedCardPage = fcp;
    }

    public void AddIncressCard()
    {
        feedCardPage.IncressCardSelect();
    }

    public void AddFeedCard()
    {
        feedCardPage.FeedCardSelect();
    }

    public void StartFeedCard()
    {
        // The start buttons stay enabled in this state, so a press shows the money message box
        // instead of feeding.
        feedCardPage.ShowMoneyNotEnoughMsgBox();
    }

    public void EnterStateWork()
    {
        feedCardPage.EnableIncressCardBtn(true);
        feedCardPage.EnableFeedCardBtns(true);
        feedCardPage.EnableAddFeedCardBtns(true);
        feedCardPage.EnableStartFeedBtns(true);
        feedCardPage.EnableIncressCardProperty(true);
        feedCardPage.EnabelSelectRemaineLabel(false);
        feedCardPage.UpdateIncressCardData(feedCardPage.IncressCard);
        feedCardPage.UpdateFeedCardsDate(feedCardPage.IncressCard, feedCardPage.FeedCards);
        feedCardPage.EnableWarningMoneyColor(true);
    }
}

/// <summary>
/// Feed card stated.
/// </summary>
public class FeedCard : FeedCardState
{
    private FeedCardPage feedCardPage;

    public FeedCard(FeedCardPage fcp)
    {
        feedCardPage = fcp;
    }

    public void AddIncressCard()
    {
    }

    public void AddFeedCard()
    {
    }

    /// <summary>
    /// A start press during feeding only disables the add and start buttons again, and both add
    /// actions are ignored.
    /// </summary>
    public void StartFeedCard()
    {
        feedCardPage.EnableAddFeedCardBtns(false);
        feedCardPage.EnableStartFeedBtns(false);
    }

    public void EnterStateWork()
    {
        feedCardPage.EnableIncressCardBtn(false);
        feedCardPage.EnableFeedCardBtns(false);
        feedCardPage.EnableAddFeedCardBtns(false);
        feedCardPage.EnableStartFeedBtns(false);
        // No Update calls run here, so the shown cards stay as they were while the feed runs.
        feedCardPage.EnableIncressCardProperty(true);
        feedCardPage.EnabelSelectRemaineLabel(false);
        feedCardPage.EnableWarningMoneyColor(false);
    }
}
