/*
 * Plays a card's rank-up display using CardTextureDisplay and reports completion through
 * OnFinishAnimation when the screen is tapped.
 */
using UnityEngine;

public class RankUpAnimation : CardPageAnimation
{
    public CardTextureDisplay textureDisplay;

    void Start()
    {
    }

    /// <summary>
    /// data must be a Game.Card, or the cast throws.
    /// </summary>
    public override void DisplayAnimation(object data)
    {
        Game.Card card = (Game.Card)data;
        var properties = new CardTextureDisplay.Properties();
        properties.card = new Game.Card[] { card };
        properties.OnScreenClick = OnAnimationFinish;
        properties.type = CardTextureDisplay.DisplayType.RankUp;
        properties.bootomBtnState = false;
        textureDisplay = CardTextureDisplay.Show(this.gameObject,
                                                 new Vector3(0, 0, -3),
                                                 properties);
    }

    void OnAnimationFinish(UIPageAnimation page)
    {
        // Does nothing when no listener is set.
        if (OnFinishAnimation != null)
        {
            OnFinishAnimation(this);
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
