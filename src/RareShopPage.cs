/*
 * Runs a shop page whose rows are rebuilt from shopList. Show asks MessageHandler to fill that
 * list, and OnShopListRefresh draws it. A buy click passes the same list to the purchase call, and
 * OnBuyFinish redraws it. The buying flag covers the whole purchase round trip, so further buys
 * and the back button are ignored until the reply arrives. Every redraw and every Hide destroys
 * the previous rows through ClearItems, so items only holds rows of the current view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

/// <summary>
/// The limited-time (rare) shop: lists store/limitedShoplist and buys with store/limitedShopbuy
/// (MessageHandler.GetProduct_Rare / Purchase_Rare). Each row comes from itemPrefab, whose
/// WidgetsCollector holds: 0 name label, 1 price label, 2 old price label, 3 stock label, 4 buy
/// button, 5 card icon position.
/// </summary>
public class RareShopPage : UIPageManager.UIPage
{
    /// <summary>
    /// Start time of the next shop not yet open, as GetProduct_Rare last saw it (empty when none);
    /// it is also kept in PlayerPrefs for the "shop opens soon" notification.
    /// </summary>
    public static string rareShop_RefreshTime = string.Empty;

    #region Interface Variables
    public GameObject itemPrefab;
    public GameObject cardBtnPref;
    public UIGrid itemGrid;
    public GameObject backBtn;
    public UILabel emptyLabel;
    #endregion

    private UIPageManager manager;
    private List<RareShop> shopList = new List<RareShop>();
    private List<GameObject> items = new List<GameObject>();
    private bool buying = false;

    /// <summary>
    /// The key contains the account id, so each account on a device keeps its own saved time;
    /// reading it needs GameApp.Instance.SelfData to be set.
    /// </summary>
    private static string RefreshTimeKey
    {
        get { return string.Format("{0}_rareShop_RefreshTime", GameApp.Instance.SelfData.AccountID); }
    }

    public override string Name
    {
        get { return "RareShopPage"; }
    }

    public override UIPanel PagePanel
    {
        get { return GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
        if (backBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(backBtn, gameObject, "OnBackClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(backBtn, MainUIGeneral.SoundAgree);
        }
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // Reparenting can change the local scale, so it is reset to one after the page is moved
        // under the top page's panel.
        transform.parent = topPage.PagePanel.transform;
        transform.localScale = Vector3.one;
        gameObject.SetActive(true);
        // Cleared on every show, so a reply still pending from an earlier visit does not block
        // buying.
        buying = false;
        GameApp.Instance.MsgHandler.GetProduct_Rare(shopList, OnShopListRefresh);
    }

    public override void Hide()
    {
        ClearItems();
        gameObject.SetActive(false);
    }

    private void OnShopListRefresh(int result)
    {
        // An empty time is not written, so PlayerPrefs keeps the last saved value when no upcoming
        // shop is reported.
        if (!string.IsNullOrEmpty(rareShop_RefreshTime))
        {
            PlayerPrefs.SetString(RefreshTimeKey, rareShop_RefreshTime);
        }
        // result is not checked; rows are drawn from whatever shopList holds at this point.
        ShowItems();
    }

    /// <summary>
    /// One row per shop item that has not ended yet.
    /// </summary>
    private void ShowItems()
    {
        ClearItems();
        // Without the prefab or the grid, nothing is drawn and emptyLabel is left as it was.
        if (itemPrefab == null || itemGrid == null)
        {
            return;
        }
        foreach (RareShop shop in shopList)
        {
            // DateTimeOffset.MinValue marks an item with no end time, and such an item is always
            // shown; an item ending at 12:00 is skipped once ServerTime.Now reaches 12:00.
            if (shop.EndTime > DateTimeOffset.MinValue && ServerTime.Now >= shop.EndTime)
            {
                continue;
            }
            GameObject item = NGUITools.AddChild(itemGrid.gameObject, itemPrefab);
            item.name = "RareShopItem_" + shop.ID;
            ShowItem(item.GetComponent<WidgetsCollector>(), shop);
            items.Add(item);
        }
        if (emptyLabel != null)
        {
            emptyLabel.gameObject.SetActive(items.Count == 0);
        }
        itemGrid.repositionNow = true;
    }

    private void ShowItem(WidgetsCollector widgets, RareShop shop)
    {
        if (widgets == null)
        {
            return;
        }
        SetText(widgets, 0, CommonData.Instance.TranslatedString(shop.ItemName) + " x" + shop.Amount);
        SetText(widgets, 1, shop.RealPrice.ToString());
        SetText(widgets, 2, shop.FakePrice.ToString());
        // What is left to buy (CurrentNum, the server's "canbuy") out of the stock.
        SetText(widgets, 3, string.Format("{0}/{1}", Mathf.Max(0, shop.CurrentNum), shop.SetNum));

        GameObject buyBtn = Widget(widgets, 4);
        if (buyBtn != null)
        {
            // A sold-out row keeps its button, but the collider is turned off so it can't be
            // clicked; OnBuyClick checks CurrentNum again as well.
            bool soldOut = shop.CurrentNum <= 0;
            Collider collider = buyBtn.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = !soldOut;
            }
            // The shop item is attached to the message, which is why OnBuyClick takes it from the
            // last element of its argument array.
            MainUIGeneral.AddUIButtonMessageEx(buyBtn, gameObject, "OnBuyClick", UIButtonMessageEx.Trigger.OnClick, shop);
            MainUIGeneral.AddUIButtonSoundPlayer(buyBtn, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(buyBtn);
        }

        GameObject iconPos = Widget(widgets, 5);
        if (iconPos != null && cardBtnPref != null)
        {
            // No icon is made when no card can be generated for the item id.
            Card card = MainUIGeneral.GenerateDefaultCard(shop.ItemID, false);
            if (card != null)
            {
                CardButton cb = NGUITools.AddChild(iconPos, cardBtnPref).GetComponent<CardButton>();
                cb.dontAddCardButtonEvent = true;
                cb.ShowNonLabelButton(card, string.Empty, false, 0);
            }
        }
    }

    /// <summary>
    /// The message carries { button, shop item }.
    /// </summary>
    private void OnBuyClick(object value)
    {
        object[] args = value as object[];
        // Taking the last element works whatever comes before the shop in the array; a value that
        // is not an array, or whose last element is not a RareShop, gives null and the click is
        // ignored.
        RareShop shop = args != null ? args[args.Length - 1] as RareShop : null;
        if (buying || shop == null)
        {
            return;
        }
        if (shop.CurrentNum <= 0)
        {
            return;
        }
        // Set before the request so that clicks while waiting do nothing; OnBuyFinish clears it
        // whether the purchase succeeded or not.
        buying = true;
        GameApp.Instance.MsgHandler.Purchase_Rare(shop.GroupID, shop.ID, shopList, OnBuyFinish, null);
    }

    private void OnBuyFinish(bool success, CJsonValue result, List<Card> cards)
    {
        buying = false;
        if (success)
        {
            GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash");
            Main.Instance.RefreshUserInfo();
        }
        else
        {
            GameAudioManager.PlaySound("Sound/UI/UI_fail");
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5000201), result.Get<string>("msg"), MainUIGeneral.FormatString(5000014), null);
        }
        // Redrawn either way, so stock counts and sold-out buttons follow shopList as it stands
        // after the purchase call.
        ShowItems();
    }

    private void OnBackClick(GameObject go)
    {
        if (!buying)
        {
            // Pops down to the bottom page and then pushes MainPage.
            manager.PopPagesTo(0);
            manager.PushPage("MainPage");
        }
    }

    private void ClearItems()
    {
        foreach (GameObject item in items)
        {
            if (item != null)
            {
                // Unity destroys objects at the end of the frame, while the list is emptied at
                // once.
                Destroy(item);
            }
        }
        items.Clear();
    }

    private static GameObject Widget(WidgetsCollector widgets, int index)
    {
        // Returns null when collects is missing or the index is past its end, so callers skip
        // widgets the prefab lacks.
        return widgets.collects != null && index < widgets.collects.Length ? widgets.collects[index] as GameObject : null;
    }

    private static void SetText(WidgetsCollector widgets, int index, string text)
    {
        GameObject go = Widget(widgets, index);
        UILabel label = go != null ? go.GetComponent<UILabel>() : null;
        if (label != null)
        {
            label.text = text;
        }
    }
}
