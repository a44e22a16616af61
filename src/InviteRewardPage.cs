/*
 * Builds and runs a page that lists invite rewards, with one RewardItem row for each entry in
 * InviteTable. The first Show creates a panel under the top page and instantiates a contents
 * prefab. That prefab's WidgetsCollector supplies the back button, title, row grid and drag panel,
 * and each row calls back into this page through delegates. Every exit follows the same order:
 * shrink the contents with a 0.3s tween, then use Invoke 0.35s later to destroy the fix root, drop
 * the row list and change pages through the manager stored by Initialize. The coin purchase flow
 * runs EnterStoreBuyMoneyPage, then CheckBuy(int), then the purchase callback, which rebuilds the
 * rows.
 */
using static Invite;
using System;
using System.Collections.Generic;
using UnityEngine;

public class InviteRewardPage : UIPageManager.UIPage
{
    #region Animation
    public AnimationClip[] contentsAni;
    #endregion

    #region Variables

    /// <summary>
    /// Picks the title text in Show: 0 selects one translated string and any other value selects
    /// the other.
    /// </summary>
    public int QuestType;
    /// <summary>
    /// panel is the page root and fix is its child that holds the contents. A live fix tells Show
    /// the content is already built.
    /// </summary>
    private GameObject panel, fix, contents;
    private UIPageManager manager;
    private TopFrame topframe;
    private WidgetsCollector widgetCollector;
    /// <summary>
    /// One row per InviteTable entry, in dictionary enumeration order. Several paths set it to
    /// null, so AddQuestList must rebuild it before anything indexes it again.
    /// </summary>
    private List<GameObject> QuestBox;
    /// <summary>
    /// Keeps the target page name between PushFunction and the delayed LeavePush.
    /// </summary>
    private string pagrName;
    /// <summary>
    /// Holds the long-pressed card until pushUICardInfoPage displays it and clears it.
    /// </summary>
    private Game.Card tmpCard;


    #endregion 

    public override string Name { get { return "InviteRewardPage"; } }
    /// <summary>
    /// Reads the component from panel on every call, so it works only while panel exists, between
    /// Show and Hide.
    /// </summary>
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // Unity's GameObject truth test is also false for a destroyed object, so the panel is
        // rebuilt after Hide destroys it.
        if (!panel)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.name = "InviteRewardPagePanel";
            panel.AddComponent<UIPanel>();
        }

        // When the content already exists, Show only reactivates it and tweens its scale back to
        // one, without rebuilding the rows.
        if (fix)
        {
            fix.SetActive(true);
            TweenScale.Begin(contents, 0.3f, Vector3.one);
            return;
        }

        // Finds the top frame by its instance name and swaps which of its two cameras is enabled.
        // Hide swaps them back.
        topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
        topframe.infomodelcamera.enabled = true;
        topframe.modelCamera.enabled = false;

        fix = NGUITools.AddChild(panel);
        widgetCollector = NGUITools.AddChild(fix, Resources.Load("UILocal/Prefabs/QuestContents") as GameObject).GetComponent<WidgetsCollector>();
        widgetCollector.gameObject.transform.localPosition = new Vector3(0f, 40f, 0f);
        contents = widgetCollector.gameObject;
        contents.transform.localPosition = new Vector3(0, 15f, -720f);
        // Starts at zero scale so that the tween on the next line grows the contents to full size
        // over 0.3s.
        contents.transform.localScale = Vector3.zero;
        TweenScale.Begin(contents, 0.3f, Vector3.one);


        if (QuestType == 0)
        {
            Title.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040124);
        }
        else
        {
            Title.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(506009);
        }

        // Back clicks reach OnBtnClicked through a UIButtonMessage that targets this page's
        // gameObject.
        SetupBtn(BackBtn, "QuestBack");
        AddQuestList();
    }

    #region Widgets
    /// <summary>
    /// Indices 0 to 3 follow the order of collects in the prefab. Each accessor returns null until
    /// Show has set widgetCollector.
    /// </summary>
    GameObject BackBtn { get { return widgetCollector ? (widgetCollector.collects[0] as GameObject) : null; } }
    GameObject Title { get { return widgetCollector ? (widgetCollector.collects[1] as GameObject) : null; } }
    GameObject Guid { get { return widgetCollector ? (widgetCollector.collects[2] as GameObject) : null; } }
    GameObject DragPanel { get { return widgetCollector ? (widgetCollector.collects[3] as GameObject) : null; } }
    #endregion

    void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(button, "QuestPage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }


    private void AddQuestList()
    {
        Dictionary<int, InviteEntry> InviteList = CommonData.Instance.InviteTable.dict;
        QuestBox = new List<GameObject>();
        Vector3 AddPosition = new Vector3(0f, 0f, -1f);
        UnityEngine.Object obj = Resources.Load("UILocal/Prefabs/RewardItem");

        // Merges already-claimed IDs into RewardItem.RewardedList before any row is built, because
        // ShowQuestItem reads that list to pick each row's state.
        if(Game.GameApp.Instance.SelfData.InvitePlayerRewardRecord.Length != 0)
        {
            UpdateRewaredList();
        }

        int count = 0;
        // Every row is parented to the Guid grid at the same local position. Spreading the rows
        // out is left to that UIGrid, which Reposition triggers.
        foreach (var quest in InviteList)
        {
            QuestBox.Add(NGUITools.AddChild(Guid.gameObject, obj as GameObject));
            QuestBox[count].transform.localScale = Vector3.one;
            QuestBox[count].transform.localPosition = AddPosition;
            QuestBox[count].GetComponent<RewardItem>().QuestPage = gameObject;
            QuestBox[count].GetComponent<RewardItem>().QuestPanel = panel;
            QuestBox[count].GetComponent<RewardItem>().ShowQuestItem(quest.Value);
            QuestBox[count].GetComponent<RewardItem>().OnPushFunction = PushFunction;
            QuestBox[count].GetComponent<RewardItem>().OnPushBuyMoney = EnterStoreBuyMoneyPage;
            QuestBox[count].GetComponent<RewardItem>().OnRefrash = Refrash;
            count++;
        }
    }

    /// <summary>
    /// Example: the record "3,7," splits into "3", "7" and an empty piece. The empty piece is
    /// skipped, and 3 and 7 are added only if they are keys of InviteTable and not already present.
    /// int.Parse throws on any non-numeric piece. RewardedList is static, so the entries outlive
    /// this page.
    /// </summary>
    private void UpdateRewaredList() {
        Debug.Log("UpdateRewaredList");
        string[] recordRewarded = Game.GameApp.Instance.SelfData.InvitePlayerRewardRecord.Split(',');
        Dictionary<int, InviteEntry> InviteList = CommonData.Instance.InviteTable.dict;
        foreach (var quest in InviteList)
        {
            for (int i = 0; i < recordRewarded.Length; i++)
            {
                if (recordRewarded[i] != string.Empty && quest.Key == int.Parse(recordRewarded[i]) && !RewardItem.RewardedList.Contains(int.Parse(recordRewarded[i])))
                {
                    RewardItem.RewardedList.Add(int.Parse(recordRewarded[i]));
                }
            }
        }
    }

    /// <summary>
    /// Waits 0.35s, just past the 0.3s shrink tween, before LeavePush swaps the page.
    /// </summary>
    private void PushFunction(string page)
    {
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        pagrName = page;
        Invoke("LeavePush", .35f);
    }

    /// <summary>
    /// RewardItem calls this with true after a claim to shrink the contents. False grows them back.
    /// </summary>
    public void GetReward(bool isGet)
    {
        if (isGet)
        {
            TweenScale.Begin(contents, 0.3f, Vector3.zero);
        }
        else
        {
            TweenScale.Begin(contents, 0.3f, Vector3.one);
        }
    }

    /// <summary>
    /// Raised by a row's OnRefrash after a claim is recorded. It refreshes the top frame and
    /// destroys every row but does not rebuild them; AddQuest does that.
    /// </summary>
    public void Refrash()
    {
        Main.Instance.topFrame.Refresh();
        for (int i = 0; i < QuestBox.Count; i++)
        {
            Destroy(QuestBox[i]);
        }
        QuestBox.Clear();
        QuestBox = null;
    }

    //刷新
    public void AddQuest()
    {
        AddQuestList();
        Reposition();
    }


    /// <summary>
    /// Back button: shrink first, then after 0.35s LeavePage leaves the page.
    /// </summary>
    private void OnBtnClicked(GameObject src)
    {
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        Invoke("LeavePage", .35f);
    }

    /// <summary>
    /// Destroying fix also destroys the contents and all the rows under it, so the list only needs
    /// clearing.
    /// </summary>
    private void LeavePush()
    {
        Destroy(fix);
        QuestBox.Clear();
        QuestBox = null;
        manager.PushPage(pagrName);
    }

    /// <summary>
    /// Calls PopPagesTo(0) before pushing SystemPage.
    /// </summary>
    private void LeavePage()
    {
        Destroy(fix);
        QuestBox.Clear();
        QuestBox = null;
        manager.PopPagesTo(0);
        manager.PushPage("SystemPage");
    }
    /// <summary>
    /// Same shrink-then-leave pattern, targeting the coin store page.
    /// </summary>
    private void GoToStoreCoinPage()
    {
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        Invoke("StoreCoinPage", .35f);
    }
    private void StoreCoinPage()
    {
        Destroy(fix);
        QuestBox.Clear();
        QuestBox = null;
        manager.PushPage("StoreCoinSelectPage");
    }

    /// <summary>
    /// Does nothing if no card was stored. Clearing tmpCard after display keeps a later call from
    /// showing the same card again.
    /// </summary>
    private void pushUICardInfoPage()
    {
        if (tmpCard == null)
            return;
        UICardInfoPage cardInfoPage = manager.PushPage("UICardInfoPage") as UICardInfoPage;
        cardInfoPage.DisplayCardInfo(tmpCard, false, true, null);
        tmpCard = null;
    }

    /// <summary>
    /// Only a button that carries a card starts the shrink and the 0.3s delayed card info page.
    /// </summary>
    private void OnCardButtonLongPress(GameObject go)
    {
        CardButton cardButton = go.GetComponent<CardButton>();

        if (cardButton.ButtonCard != null)
        {
            tmpCard = cardButton.ButtonCard;
            TweenScale.Begin(contents, 0.3f, Vector3.zero);
            Invoke("pushUICardInfoPage", .3f);
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Restores the top frame cameras swapped in Show and destroys the panel. Nulling fix and
    /// contents makes the next Show rebuild everything instead of reactivating.
    /// </summary>
    public override void Hide()
    {
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Quest);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.DailyQuest);
        topframe.infomodelcamera.enabled = false;
        topframe.modelCamera.enabled = true;
        GameObject.Destroy(panel);
        panel = null;
        fix = null;
        contents = null;
    }

    /// <summary>
    /// Every exit path calls manager, so this must run before the page is used.
    /// </summary>
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// The cost is the MoreNumTable value at index todayCount + 1, which is the price of the next
    /// purchase. Example: with 2 purchases today, cost is entry 3 and the message shows "2/max". If
    /// there is no MoreNumTable data, cost stays 0. Confirming calls CheckBuy with the shop item
    /// ID.
    /// </summary>
    public void EnterStoreBuyMoneyPage()
    {
        Game.NormalShop normalShopData = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
        int todayCount = Game.PlayerData.Instance.dailyPurchaseCount[normalShopData.ID];
        int maxBuyCoin = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;
        int getQuant = normalShopData.Amount;
        int cost = 0;
        if (CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price) != null)
        {
            cost = CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)[(todayCount + 1)];
        }
        UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
        String.Format(MainUIGeneral.FormatString(8000028), cost, getQuant, todayCount + "/" + maxBuyCoin),
        CommonData.Instance.TranslatedString(5000660), (() =>
        {
            CheckBuy(normalShopData.ID);
        }), CommonData.Instance.TranslatedString(5000661), (() => { }));
    }

    /// <summary>
    /// Rereads today's count when the player confirms. At the VIP limit, it offers the store if
    /// VipTable has an entry for the next level and shows an info box otherwise. Below the limit,
    /// it checks gold against the next price and then purchases.
    /// </summary>
    private void CheckBuy(int id)
    {
        Game.NormalShop normalShopData = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
        int todayCount = Game.PlayerData.Instance.dailyPurchaseCount[normalShopData.ID];
        if (todayCount >= CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            Game.VipEntry nextVip = CommonData.Instance.VipTable[(Game.GameApp.Instance.SelfData.vipLevel) + 1];
            if (nextVip != null)
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), //title
                MainUIGeneral.FormatString(8000029),
                CommonData.Instance.TranslatedString(8000023), (() =>
                {
                    GoToStoreCoinPage();
                }),
                CommonData.Instance.TranslatedString(5000661), (() => { }));
            }
            else if (nextVip == null)//越界
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5000686);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, new System.Action[] { null });
            }
        }
        else
        {
            if (Game.GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)[todayCount + 1])
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                CommonData.Instance.TranslatedString(5001111),
                CommonData.Instance.TranslatedString(8000001), (() => //确定
                {
                    GoToStoreCoinPage();
                }),
                CommonData.Instance.TranslatedString(5000661), (() => { }));//取消
            }

            else
            {
                MessageHandler handler = Game.GameApp.Instance.MsgHandler;
                // The explicit Action type selects the CheckBuy(bool, CJsonValue, List) overload
                // as the purchase callback.
                handler.Purchase(Game.Shop.Normal, normalShopData.ID, new System.Action<bool, CJsonValue, List<Game.Card>>(CheckBuy));
            }
        }
    }
    /// <summary>
    /// On success it destroys and rebuilds every row, then repositions them 0.2s later. On failure
    /// it only shows a message box.
    /// </summary>
    void CheckBuy(bool ok, CJsonValue json, List<Game.Card> cards)
    {
        topframe.Refresh();
        if (ok)
        {
            Main.Instance.topFrame.Refresh();
            for (int i = 0; i < QuestBox.Count; i++)
            {
                Destroy(QuestBox[i]);
            }
            QuestBox.Clear();
            QuestBox = null;
            AddQuestList();
            Invoke("Reposition", 0.2f);
        }
        else if (ok == false)
        {
            UIMessageBoxInfo Info = new UIMessageBoxInfo();
            Info.title = CommonData.Instance.TranslatedString(5000031);
            Info.infomation = MainUIGeneral.FormatString(5001121);
            Info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(Info, PagePanel, new System.Action[] { null });
        }
    }

    /// <summary>
    /// Asks the grid to lay its rows out again and springs the drag panel to a fixed offset.
    /// </summary>
    void Reposition()
    {
        Guid.GetComponent<UIGrid>().repositionNow = true;
        DragPanel.GetComponent<SpringPanel>().target = new Vector3(0f, -37f, 0f);
        DragPanel.GetComponent<SpringPanel>().enabled = true;
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
