/*
 * Hosts a card detail view as a page. Show creates a panel under the top page and hides the main
 * bottom buttons. DisplayCardInfo then instantiates the detail prefab into that panel for a given
 * card. The detail's back action runs the optional leave callback and pops this page. Hide
 * restores the bottom buttons unless a caller turned that off, and destroys the panel only when a
 * detail view was built.
 */
using UnityEngine;
using System;
using Game;

public class UIRankUpInfoPage : UIPageManager.UIPage
{
    public delegate void CallBackDelegate();
    /// <summary>
    /// Cleared on every Show, so callers must set it after showing the page.
    /// </summary>
    public CallBackDelegate OnCardInfoPageLeave;

    private UIPageManager mainPageManager;

    private GameObject panel;
    private GameObject cardInfoPage;
    private CardInfoPage _cardInfoPage;
    private Card _infoCard;
    public bool bottomBtnState = true;

    public override string Name
    {
        get { return "UIRankUpInfoPage"; }
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Returns early while a detail view exists, leaving the current button state and callback
    /// untouched.
    /// </summary>
    public override void Show(UIPageManager.UIPage topPage)
    {
        if (cardInfoPage != null)
        {
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);

            panel.AddComponent<UIPanel>();
            panel.name = "RankUpInfoPagePanel";
        }
        bottomBtnState = true;
        OnCardInfoPageLeave = null;
        Main.Instance.HideBottomButtons(true);
    }

    public override void Hide()
    {
        // Calling SetBottomBtnState(false) before hiding keeps the bottom buttons hidden after
        // this page closes.
        if (bottomBtnState)
            Main.Instance.HideBottomButtons(false);
        if (cardInfoPage != null)
        {
            DestroyImmediate(panel);
            panel = null;
            CleanUp();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        mainPageManager = manager;
    }

    public void DisplayCardInfo(Card card)
    {
        _infoCard = card;

        // Equipment cards use the CardInfoPage prefab and every other type uses the general one;
        // Show must run first, since its panel is the parent.
        string prefabFileStr = _infoCard.Info.Type == CardType.Equipment ? "UILocal/Prefabs/CardInfoPage" : "UILocal/Prefabs/CardInfoPageGeneral";
        GameObject cardInfoPagePrefab = Resources.Load(prefabFileStr) as GameObject;
        cardInfoPage = NGUITools.AddChild(panel, cardInfoPagePrefab);
        _cardInfoPage = cardInfoPage.GetComponent<CardInfoPage>();
        // The rank-up info is switched off inside this view.
        _cardInfoPage.IsEnableRankUpInfo = false;
        _cardInfoPage.OnBackFunction = OnInfoPageBack;
        _cardInfoPage.ShowCardInfoPage(_infoCard);
    }

    public void SetBottomBtnState(bool state)
    {
        bottomBtnState = state;
    }

    private void OnInfoPageBack(UIPageAnimation uiPageAnimation)
    {
        if (OnCardInfoPageLeave != null)
        {
            OnCardInfoPageLeave();
        }

        OnPageLeave();
    }

    private void FakeHiding()
    {
        DestroyImmediate(cardInfoPage);
        CleanUp();
    }

    private void CleanUp()
    {
        cardInfoPage = null;
    }

    private void OnPageLeave()
    {
        mainPageManager.PopPage();
    }
}
