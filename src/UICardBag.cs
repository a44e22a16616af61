/*
 * Runs the card bag as a page of UIPageManager. Show loads the CardBagManager prefab under the
 * calling page's panel on first use, or re-opens its selection page when an instance already
 * exists, and Hide destroys it. Initialize must run first, because the leave callback and the
 * day-pass push go through the stored manager.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public class UICardBag : UIPageManager.UIPage
{

    private UIPageManager manager { get { return mainPageManager; } }

    public UIPageManager mainPageManager;

    public GameObject cardBag;

    private TopFrame topframe;

    /// <summary>
    /// 取得此視窗名稱
    /// </summary>
    public override string Name { get { return "UICardBag"; } }

    /// <summary>
    /// 取得此視窗的 UIPanel
    /// </summary>
    public override UIPanel PagePanel { get { return cardBag.GetComponent<UIPanel>(); } }

    #region ==生命週期函數==

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// 顯示此視窗
    /// </summary>
    /// <param name="topPage">代表顯示 此視窗 的最上層視窗</param>
    public override void Show(UIPageManager.UIPage topPage)
    {
        topframe = Main.Instance.topFrame;
        // An existing instance is re-shown and the method returns early, so the day-pass check
        // below runs only after a fresh load.
        if (cardBag != null)
        {
            CardBagManager _cardbag = cardBag.GetComponent<CardBagManager>();
            _cardbag.ShowSCSelectPage();
            return;
        }

        GameObject obj = Resources.Load("UILocal/Prefabs/CardBagManager") as GameObject;

        GameObject go = NGUITools.AddChild(topPage.PagePanel.gameObject, obj);

        cardBag = go;

        CardBagManager cardbag = go.GetComponent<CardBagManager>();

        cardbag.OnPageLeaveFunction =
                                     new CardBagManager.CallBackDelegate(OnPageLeave);

        if (DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
        }
    }

    /// <summary>
    /// 隱藏此視窗
    /// </summary>
    public override void Hide()
    {
        if (cardBag != null)
        {
            // Main.CardFavourites runs before the object is destroyed; clearing cardBag makes the
            // next Show load a fresh prefab.
            Main.CardFavourites();
            UnityEngine.Object.Destroy(cardBag);
            cardBag = null;

        }
    }

    public override void Initialize(UIPageManager manager)
    {
        mainPageManager = manager;
    }

    void OnPageLeave()
    {
        // Pops the page stack down to 0, then pushes MainPage.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    #endregion

    ///==Global的關鍵字查找在寫這==
    /// <summary>
    /// 如果你在此UI中所產生或預先存在的物件
    /// 有使用Global的物件池(Dictionary)中
    /// 請覆寫remove objects funtion做移除的功能
    /// </summary>
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

}
