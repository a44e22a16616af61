/*
 * Runs the real-time PVP points shop screen inside the UIPageManager page stack. Show builds two
 * nested panels: an outer panel kept until Hide, and an inner contents panel that is rebuilt after
 * FakeHiding. It fills a horizontal scroll list with shop rows from RankBattleShopTable filtered
 * by the player's current group, and starts a coroutine that waits out the shop countdown and then
 * asks the server for a free reset. Item clicks go through OnBtnClicked to a confirm box and then
 * Pvp.Buy; the reset button goes through OnBtnPush to a paid reset, and each success rebuilds or
 * rebinds the list. A board-girl model plays the talk line and animation chosen by the TalkType
 * code set before every BoardGirlPlay call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Game;
using static Pvp;

public class RealTimeShopPage : UIPageManager.UIPage
{
    public AnimationCurve aniCurve;

    /// <summary>
    /// Header bar instance (PvpStoreTop prefab) holding the point balance, reset cost and reset
    /// button; EnterPage and the purchase callbacks write into it, so it must exist before they
    /// run.
    /// </summary>
    private GameObject pvpStoreTop;
    /// <summary>
    /// Outer page panel, created once under the manager's panel and kept across FakeHiding; only
    /// Hide destroys it.
    /// </summary>
    private GameObject panel;
    /// <summary>
    /// Inner panel holding every widget on the page; SetupUIWidgets returns early while it is
    /// non-null, so clearing it in CleanPart is what makes the next Show rebuild the UI.
    /// </summary>
    private GameObject contents;
    private UIPageManager manager;
    private TopFrame topframe;
    private TouchScrollPanel itemPanel;

    private GameObject leftArrow;
    private GameObject rightArrow;
    /// <summary>
    /// Objects slid off screen by DelayTweenPos, indexed 0 to 5.
    /// </summary>
    private GameObject[] Btn;
    private int page;
    /// <summary>
    /// Number of shop rows found by the last EnterPage call; it sizes the scroll list in
    /// SetItems_ScrollPanel.
    /// </summary>
    private int itemCount;
    private string vipPrefab = "UILocal/Prefabs/PvpStoreTop";
    private GameObject pvpStorePanel;
    private WidgetsCollector widgetCollector;

    /// <summary>
    /// Widget slots of the PvpTypeShopPanel prefab are read by fixed index 0 to 6; each getter
    /// returns null until SetupItems has set widgetCollector.
    /// </summary>
    private GameObject PvpStoreScrollPanel { get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; } }
    private GameObject BoardGirlparent { get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; } }
    private GameObject TalkLabel { get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; } }
    private GameObject TalkBtn { get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; } }
    private GameObject ShopManagerBtn { get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null; } }
    private GameObject ShopToLeftBtn { get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null; } }
    private GameObject ShopToRightBtn { get { return widgetCollector ? widgetCollector.collects[6] as GameObject : null; } }
    /// <summary>
    /// Item objects created by ScrollPanel.init; item i shows ALLData[i].
    /// </summary>
    private List<GameObject> pvpStoreItem;

    /// <summary>
    /// Snapshot of the filtered shop rows; it is only replaced through the ALLData setter.
    /// </summary>
    private Game.RankBattleShop[] AllData = new Game.RankBattleShop[0];
    /// <summary>
    /// Scratch list that EnterPage and PushUrged fill and then clear on every call, so it is empty
    /// between calls.
    /// </summary>
    private List<Game.RankBattleShop> all_data = new List<Game.RankBattleShop>();

    private string Model = string.Empty;
    private string Motion = string.Empty;
    private string Face = string.Empty;
    /// <summary>
    /// Idle clip names taken from the first entry of the current talk group's Motion and Face
    /// fields; Update falls back to them whenever nothing is playing.
    /// </summary>
    private string waitMotion = string.Empty;
    private string waitFace = string.Empty;
    private Animation GirlAnimation;
    private int GroupID;
    private float Probability;
    private int Order;
    //随机台词
    private int ShopType = 7; //台词类别：1=FATE商场,2=竞技场商店,3=荣誉商店,4=公会商店,5=塔商店,6=晶石商店,7=实时PVP商店
    private int TalkID;
    /// <summary>
    /// Code selecting which talk BoardGirlPlay shows: 7001 on setup, 7002 on a talk-button click,
    /// 7003 after a purchase, 7004 when leaving, 7005 after a paid reset.
    /// </summary>
    private int TalkType;
    /// <summary>
    /// Passed by reference to GetRandomTalk so the random-talk sequence carries across clicks;
    /// every fixed talk sets it back to 0.
    /// </summary>
    private int TalkOrder;
    //随机台词End


    private bool leaveCooldown = false;
    private int m_iCamp;
    private GameObject aniTop;

    
    private int PlayerBagSize
    {
        get { return Game.GameApp.Instance.SelfData.CardCapacity; }
    }

    public Game.RankBattleShop[] ALLData
    {
        get
        { return AllData; }
        // The setter ignores its assigned value and snapshots all_data instead, so callers fill
        // all_data first, assign anything, then clear the list, as EnterPage does.
        set
        { AllData = all_data.ToArray(); }
    }
    #region UIPage

    public override string Name
    {
        // Page key; the same string is passed to AddCourseButton in SetupBtn.
        get { return "PvpStorePage"; }
    }

    #endregion

    #region implement
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();//设置左上角按钮层级

        // Hides the shared top frame's goods bar and buy button and switches from the info model
        // camera to the model camera; Hide restores all four settings.
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(false);
        Main.Instance.topFrame.goodsBuy.SetActive(false);
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.modelCamera.enabled = true;
        // Reset so the leave handlers work again after an earlier leave.
        leaveCooldown = false;
        // Returns at once if contents still exists from an earlier Show.
        SetupUIWidgets(p.PagePanel.gameObject);
        // EnterPage only stores its argument in page, so both branches reload the same filtered
        // rows and refresh the point label.
        if (itemPanel != null)
        {
            EnterPage(itemPanel.Page);
        }
        else
        {
            EnterPage(0);
        }

        // Stopping by name first keeps a second Show from running two countdown loops at once.
        StopCoroutine("AutoResetShop");
        StartCoroutine("AutoResetShop");
    }
    public override void Hide()
    {
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
        Main.Instance.topFrame.goodsBuy.SetActive(true);
        Main.Instance.topFrame.infomodelcamera.enabled = true;
        Main.Instance.topFrame.modelCamera.enabled = false;
        // Tears down the whole outer panel; CleanUp then nulls both references so the next Show
        // recreates them.
        DestroyImmediate(panel);
        CleanUp();
        StopCoroutine("AutoResetShop");
    }

    public override UIPanel PagePanel
    {
        // Reads the UIPanel on the outer panel, so message boxes parented to PagePanel need panel
        // to exist.
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void BackShow(UIPageManager.UIPage p)
    {
        // Coming back to this page rebuilds it exactly as Show does.
        Show(p);
    }

    public override void PushPageHide()
    {
        // Leaving for a pushed page destroys only contents and stops the reset loop; panel stays
        // for BackShow.
        FakeHiding();
    }
    #endregion

    #region UICentral
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    private void SetupUIWidgets(GameObject parent)
    {
        if (contents != null) return;
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "PvpStorePagePanel";
            panel.AddComponent<UIPanel>();
        }
        contents = NGUITools.AddChild(panel);
        contents.name = "PvpStorePagePanelContents";
        contents.AddComponent<UIPanel>();
        contents.transform.localPosition = new Vector3();
        // Order matters: the header bar must exist before SetupItems, whose EnterPage writes the
        // point label; SetupItems sets widgetCollector, which ShopManagerSignUp and BoardGirlPlay
        // read through the widget getters; LoadBoardGirl creates GirlAnimation before
        // BoardGirlPlay animates it.
        SetupVIPLevelBar();
        SetupItems();
        SetupAniTop();
        LoadBoardGirl();
        ShopManagerSignUp();
        // Opening greeting talk.
        TalkType = 7001;
        BoardGirlPlay();
    }

    /// <summary>
    /// 界面上方显示
    /// </summary>
    private void SetupVIPLevelBar()
    {
        if (pvpStoreTop != null)
        {
            // Destroys a previous header so a rebuild after a paid reset leaves only one.
            Destroy(pvpStoreTop);
            pvpStoreTop = null;
        }
        pvpStoreTop = NGUITools.AddChild(contents, Resources.Load(vipPrefab) as GameObject);
        pvpStoreTop.transform.localPosition = new Vector3(0, 165, 0);

        pvpStoreTop.GetComponent<PvpStoreTop>().infoSprite.spriteName = "kf_n1_p095";
        // The next reset cost comes from MoreNum row 200001 at index reset count + 1; for example,
        // after 2 resets entry 3 is shown. OnBtnPush uses the same lookup.
        pvpStoreTop.GetComponent<PvpStoreTop>().resetCost.text = string.Format(CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[Game.PlayerData.Instance.pvpShop.ResetCount(PvpShopType.RealTime) + 1].ToString());
        pvpStoreTop.GetComponent<PvpStoreTop>().resetCostSprite.spriteName = "kf_n1_p006";
        pvpStoreTop.GetComponent<PvpStoreTop>().info.text = CommonData.Instance.TranslatedString(5000271);
        pvpStoreTop.GetComponent<PvpStoreTop>().integrationLabel.text = CommonData.Instance.TranslatedString(5000272);

        SetupBtn(pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn, 5000664, "resetBtn");

    }

    /// <summary>
    /// Clears existing onClick handlers before adding OnBtnClicked, so calling it again on the same
    /// button leaves a single handler; courseNumber names the button for the course-step
    /// registration.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        button.GetComponent<UIButton>().onClick.Clear();
        EventDelegate.Add(button.GetComponent<UIButton>().onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "PvpStorePage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void SetupAniTop()
    {
        // The title's back and home callbacks go to LeavePage and GotoMainPage.
        var topTitle = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5120051),
                                                 LeavePage,
                                                 GotoMainPage);
        aniTop = topTitle.gameObject;
        topTitle.gameObject.name = "Ani_Top";
        // Moves the shared top object to the position PvpRankBattlePage defines.
        Main.Instance.topFrame.topObj.transform.localPosition = PvpRankBattlePage.ReSetTopObjPos;
    }

    private void GotoMainPage()
    {
        // After talk 7004 starts, waits 45 frames, then advances the course step, pops every page
        // down to index 0 and pushes MainPage.
        if (!leaveCooldown)
        {
            leaveCooldown = true;
            TalkType = 7004;
            BoardGirlPlay();
            CDaemon.CallAfterFrames(45, () =>
            {
                CourseManager.Instance.NextStepForSendMessage();
                manager.PopPagesTo(0);
                manager.PushPage("MainPage");
            });
        }
    }

    private void OnQAInfoBtn()
    {
        // Debounced through IsClickBtn and BtnClickCD; opens the PageQAInfo prefab for entry
        // 507009 at z -600, in front of the page.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject qa_prefab = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            qa_prefab.GetComponent<PageQAInfo>().ShowInfo(507009);
            qa_prefab.transform.localPosition = Vector3.back * 600;
        }
    }
    private void OnBackPage()
    {
        OnBtnBackPage(true);
    }
    #endregion

    #region Operations

    ///切換頁數
    private void EnterPage(int to)
    {
        // Rebuilds ALLData from the whole RankBattleShop table, in table order: a row is kept when
        // its Group equals the player's current real-time shop group, its Type is 5 and its
        // Version is above 0. For example, with group 2, a row of group 2, type 5, version 1 is
        // kept, while rows of group 1 or version 0 are dropped. The argument is only stored in
        // page. Needs pvpStoreTop, since it also rewrites the point label.
        List<int> dataList = CommonData.Instance.RankBattleShopTable.RankBattleShopData;
        int _groupID = Game.PlayerData.Instance.pvpShop.GroupID(PvpShopType.RealTime);
        pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = Game.GameApp.Instance.SelfData.pvpPoint[5].ToString();
        page = to;
        int dataType = 5;//竞技场=0,公会=1,怪兽=2,塔=3,晶体=4,pvp商店=5
        int lastIndex = 0;
        for (int i = 0; i < dataList.Count; i++)
        {
            if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(dataList[i]).Group == _groupID && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(dataList[i]).Type == dataType && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(dataList[i]).Version > 0)
            {
                all_data.Add(CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(dataList[i]));
                lastIndex = i;
            }
        }
        // The assignment triggers the snapshot setter; the assigned value itself is not used.
        ALLData = all_data.ToArray();
        itemCount = all_data.Count;
        // Clearing leaves all_data empty, so the next call does not append to old rows.
        all_data.Clear();
    }

    //跨区剩余PVP积分刷新
    private void ResetPvPPoint()
    {
        // Reads point slot 5, the same slot RankBattleShopAdd compares with item prices.
        pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = Game.GameApp.Instance.SelfData.pvpPoint[5].ToString();
    }

    private void SetupItems()
    {
        TouchScrollPanel.Properties property = new TouchScrollPanel.Properties();
        property.Data = new object[0];
        // Each call instantiates a new PvpTypeShopPanel; AutoResetShop and OnBtnPushUrged destroy
        // the old one first.
        pvpStorePanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PvpTypeShopPanel") as GameObject);
        // widgetCollector must be set before the three calls below, which reach the talk button,
        // scroll panel and shop buttons through it.
        widgetCollector = pvpStorePanel.GetComponent<WidgetsCollector>();
        SetupTalkBtn();
        SetItems_ScrollPanel();
        SetupShopManagerBtn();
    }

    private void SetItems_ScrollPanel()
    {
        // Reloads first so itemCount and ALLData match the current group before the list is
        // created.
        EnterPage(0);
        GameObject parent = PvpStoreScrollPanel.GetComponent<ScrollPanel>().ObjParent;
        // Creates itemCount horizontal items; item i is bound to ALLData[i] below, so the list
        // size and the array length come from the same EnterPage call.
        pvpStoreItem = PvpStoreScrollPanel.GetComponent<ScrollPanel>().init(itemCount, Resources.Load("UILocal/Prefabs/StoreIntegrateItemV2") as GameObject, UIScrollView.Movement.Horizontal, true);
        for (int i = 0; i < pvpStoreItem.Count; i++)
        {
            // Clear before Add keeps one OnBtnClicked per button. OnBtnClicked finds the row
            // through the button's parent, so the button must be a direct child of the
            // StoreIntegrateItemV2 object.
            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
            EventDelegate.Add(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);
            MainUIGeneral.AddUIButtonSoundPlayer(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree);
            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().RealTimeShop = ALLData[i];
            pvpStoreItem[i].name = string.Format("pvpItem_{0}", i);
        }
    }

    private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        // Binds a row to an item and, only when the button has no UIButtonMessage yet, adds the
        // message, sound and double-click components, so reusing an item does not stack them. Both
        // the buy button and the card button send callbackAdapter to this object.
        StoreIntegrateItemV2 item = aniItem.GetComponent<StoreIntegrateItemV2>();
        item.RealTimeShop = data as RankBattleShop;
        if (item.Button.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonMessage(item.Button.gameObject, base.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonMessage(item.cardbuttonobj.gameObject, base.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(item.Button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(item.Button.gameObject);
        }
    }
    private IEnumerator ResetPvpBtnStatus(float wt)
    {
        // Clears the PVP page click flag after wt seconds.
        yield return new WaitForSeconds(wt);
        GameApp.Instance.SelfData.IsPvpPageClickBtn = false;
    }

    private void Update()
    {
        // One-shot clips from SetPlayAnimation end without looping; once nothing is playing, this
        // restarts the idle motion and blends the idle face over it.
        if (GirlAnimation != null && !GirlAnimation.isPlaying && waitMotion != string.Empty)
        {
            GirlAnimation.Play(waitMotion);
            GirlAnimation.Blend(waitFace);
        }
    }
    #endregion

    private void IsDraggingOff()
    {
        Game.GameApp.Instance.SelfData.IsDragging = false;
    }

    private void CheckBuy(int id)
    {
        // Gold purchase from the normal shop table. The price is MoreNum row data.Price at index
        // purchase count + 1; for example, after 1 purchase, entry 2 is charged. The checks run in
        // order: too little gold offers the coin store; a count at or above the VIP level's
        // maxCoinPurchase offers the coin page when a next VIP entry exists and an information box
        // otherwise; only then is the purchase sent with CheckBuy_normal.
        NormalShop data = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
        int currentCount = PlayerData.Instance.dailyPurchaseCount[data.ID];

        if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price)[currentCount + 1])
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), delegate
            {
                FakeHiding();
                manager.PushPage("StoreCoinSelectPage");
            },
            CommonData.Instance.TranslatedString(5000661), delegate
            {
            });
        }
        else if (currentCount >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            VipEntry nextVipEntry = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
            if (nextVipEntry != null)
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(8000029), CommonData.Instance.TranslatedString(8000023), delegate
                {
                    FakeHiding();
                    manager.PushPage("StoreCoinSelectPage");
                },
                CommonData.Instance.TranslatedString(5000661), delegate
                {
                });
            }
            else if (nextVipEntry == null)
            {
                UIMessageBoxInfo uiMessageBoxInfo = new UIMessageBoxInfo();
                uiMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                uiMessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000686);
                uiMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(uiMessageBoxInfo, PagePanel, new Action[1] { null });
            }
        }
        else
        {
            MessageHandler msg = GameApp.Instance.MsgHandler;
            msg.Purchase(Shop.Normal, data.ID, CheckBuy_normal);
        }
    }

    public void OnBtnClicked()
    {
        // Shared handler for the reset button and every item button, told apart through
        // UIButton.current. IsClickBtn is set here and cleared later through BtnClickCD, so clicks
        // during that cooldown are ignored. Any button other than resetBtn is treated as an item
        // button whose parent carries StoreIntegrateItemV2; an item with no bound row does
        // nothing.
        GameObject thisObj = UIButton.current.gameObject;
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (thisObj == pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn)
            {
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PvpShopPage, UIButtonRecordTable.buttonName.resetShopItems, false);
                OnBtnPush(false);
            }
            else
            {
                Game.RankBattleShop pvpItem = thisObj.transform.parent.GetComponent<StoreIntegrateItemV2>().RealTimeShop;
                if (pvpItem != null)
                {
                    RankBattleShopCheck(thisObj, pvpItem.ID);
                }
            }
        }
    }

    private void RankBattleShopCheck(GameObject obj, int ID)
    {
        // Shows the type-7 card confirm box with the item's title, its price label text and the
        // introduction of the card generated from the row's ItemID; confirming calls
        // RankBattleShopAdd with the same button, and cancelling does nothing.
        UILabel titleLabel = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().titleLabel;
        UILabel priceLabel = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().price;

        ///////////卡片碎片信息
        List<Game.Card> cards = new List<Game.Card>();
        // Gathers the player's General cards into a local list.
        foreach (Card card in GameApp.Instance.SelfData.CardAlbum.Values)
        {
            if (card.Info.Type == Game.CardType.General)
            {
                cards.Add(card);
            }
        }

        RankBattleShop rankBattleShop = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().RealTimeShop;
        UIMessageBoxInfo uiMessageBoxInfo = new UIMessageBoxInfo();
        uiMessageBoxInfo.title = CommonData.Instance.TranslatedString(5110021);
        uiMessageBoxInfo.infomation = titleLabel.text;
        string showText = string.Format(priceLabel.text);
        Card card2 = MainUIGeneral.GenerateDefaultCard(rankBattleShop.ItemID, false);

        string characterIntroduction = null;
        // The introduction text is looked up in CardAppearanceTable by the generated card's
        // InfoID.
        characterIntroduction = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card2.InfoID].Introduction);
        uiMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5040288);
        int type = 7;//格式类型:1=装备碎片+英雄碎片(竞技场&公会战商店在使用),
                     //2=装备碎片+道具碎片(只有靶场商店在使用),
                     //3=装备碎片(普通商店在使用),
                     //4=英雄碎片+道具碎片(FATE商场在使用),
                     //5=英雄碎片(圣杯战争商店在使用)
                     //6=碎片类道具(武宝商店)
                     //7=pvp商店
        UIMessageBox.ShowCardpeddler(uiMessageBoxInfo, PagePanel, type, showText, characterIntroduction, rankBattleShop.ItemID, delegate
        {
            RankBattleShopAdd(ID, obj);
        }, delegate
        {
        });
    }

    private void RankBattleShopAdd(int ID, GameObject src)
    {
        // Re-reads the row from the button's parent for the price check. Points below Price show a
        // message and return without contacting the server; for example, 80 points against a price
        // of 100 stops here.
        RankBattleShop rankBattleShopData = src.transform.parent.GetComponent<StoreIntegrateItemV2>().RealTimeShop;

        if (GameApp.Instance.SelfData.pvpPoint[5] < rankBattleShopData.Price)
        {
            UIMessageBoxInfo uiMessageBoxInfo = new UIMessageBoxInfo();
            uiMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
            uiMessageBoxInfo.infomation = MainUIGeneral.FormatString(5120214);
            uiMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(uiMessageBoxInfo, PagePanel, new Action[1] { null });
            return;
        }

        // The callback refreshes the top frame and point label on both outcomes; only success
        // plays talk 7003 and the cash sound and rebinds the list.
        Pvp.Buy(PvpShopType.RealTime, ID, delegate (bool ok, string msg) {
            topframe.Refresh();
            pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = Game.GameApp.Instance.SelfData.pvpPoint[5].ToString();
            if (ok)
            {
                TalkType = 7003;
                BoardGirlPlay();
                GameAudioManager.PlaySound("Sound/UI/UI_Cash");
                tempRefresh();
            }
            else if (!ok)
            {
                UIMessageBoxInfo uiMessageBoxInfo2 = new UIMessageBoxInfo();
                uiMessageBoxInfo2.title = CommonData.Instance.TranslatedString(5000031);
                uiMessageBoxInfo2.infomation = MainUIGeneral.FormatString(5001121);
                uiMessageBoxInfo2.okString = CommonData.Instance.TranslatedString(5000014);
                // The error box is parented to the contents panel.
                UIMessageBox.Show(uiMessageBoxInfo2, this.contents.GetComponent<UIPanel>(), new Action[1] { null });
            }
        });
    }

    private void tempRefresh()
    {
        // Rebinds every existing item without recreating the list: handlers are cleared and
        // re-added, and item i gets ALLData[i]. The item count stays as SetItems_ScrollPanel
        // created it; only the bound rows change.
        for (int i = 0; i < pvpStoreItem.Count; i++)
        {
            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
            EventDelegate.Add(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);
            MainUIGeneral.AddUIButtonSoundPlayer(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree);
            // Runs on every pass, so the shop rows are re-read before each item is rebound.
            EnterPage(0);
            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().RealTimeShop = ALLData[i];
            pvpStoreItem[i].name = string.Format("peddlerItem_{0}", i);
        }
    }

    private void CheckBuy(bool ok, CJsonValue json, List<Game.Card> cards)
    {
        // Purchase callback: reloads rows and the top frame first, then rebinds the list on
        // success or shows the failure message.
        EnterPage(0);
        topframe.Refresh();
        if (ok)
        {
            tempRefresh();
        }
        else if (!ok)
        {
            UIMessageBoxInfo uiMessageBoxInfo2 = new UIMessageBoxInfo();
            uiMessageBoxInfo2.title = CommonData.Instance.TranslatedString(5000031);
            uiMessageBoxInfo2.infomation = MainUIGeneral.FormatString(5001121);
            uiMessageBoxInfo2.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(uiMessageBoxInfo2, this.contents.GetComponent<UIPanel>(), new Action[1] { null });
        }
    }
    private void CheckBuy_normal(bool ok, CJsonValue json, List<Game.Card> cards)
    {
        // Callback for the gold purchase sent by CheckBuy(int); refreshes the top frame and
        // reports success or failure in a box.
        topframe.Refresh();
        if (ok)
        {
            UIMessageBoxInfo uiMessageBoxInfo = new UIMessageBoxInfo();
            uiMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
            uiMessageBoxInfo.infomation = MainUIGeneral.FormatString(5001120);
            uiMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(uiMessageBoxInfo, PagePanel, new Action[1] { null });
        }
        else if (!ok)
        {
            UIMessageBoxInfo uiMessageBoxInfo2 = new UIMessageBoxInfo();
            uiMessageBoxInfo2.title = CommonData.Instance.TranslatedString(5000031);
            uiMessageBoxInfo2.infomation = MainUIGeneral.FormatString(5001121);
            uiMessageBoxInfo2.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(uiMessageBoxInfo2, this.contents.GetComponent<UIPanel>(), new Action[1] { null });
        }
    }
    private void Start()
    {
        // Finds the top frame by its instantiated name; the purchase and reset callbacks call
        // topframe.Refresh.
        topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
    }
    private IEnumerator AutoResetShop()
    {
        // Polls every 3 seconds while the real-time shop countdown is above zero, then requests a
        // reset with false as the second argument, whereas the paid reset passes true. The loop
        // ends after one request; Show starts it again, and FakeHiding and Hide stop it by name.
        while (PlayerData.Instance.pvpShop.Countdown(PvpShopType.RealTime).TotalSeconds > 0) {
            yield return new WaitForSeconds(3.0f);
        }
        Pvp.ResetShop(PvpShopType.RealTime, false, delegate (bool ok, string msg) {
            if (ok)
            {
                if (pvpStorePanel)
                {
                    Destroy(pvpStorePanel.gameObject);
                }
                topframe.Refresh();
                // SetupItems re-reads widgetCollector from the new panel and adds the talk and
                // shop-manager handlers to its fresh buttons; EnterPage afterwards refreshes the
                // point label. Unlike OnBtnPushUrged, this path does not rebuild the header bar.
                SetupItems();
                EnterPage(0);
            }
        });
    }
    #region methods
    private void OnBtnBackPage(bool isLeft)
    {
        // Debounced through IsClickBtn. With isLeft, slides the top title up 70 units over 0.2 s,
        // slides the six Btn objects off screen, then calls LeavePage after 0.4 s; with isLeft
        // false nothing moves.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (isLeft)
            {
                TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 70, aniTop.transform.localPosition.z));
                for (int i = 0; i < 6; ++i)
                {
                    StartCoroutine(DelayTweenPos(i));
                }
                Invoke("LeavePage", 0.4f);
            }
        }
    }

    private IEnumerator DelayTweenPos(int i)
    {
        // Integer division splits the six indices: 0 to 2 give 0 and go to x -1136, and 3 to 5
        // give 1 and go to x +1136, each keeping its y. The tween starts at once; the 0.1 s wait
        // only delays the end of the coroutine.
        if (i / 3 == 0)
        {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-1136, Btn[i].transform.localPosition.y, 0));
        }
        else
        {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(1136, Btn[i].transform.localPosition.y, 0));
        }
        yield return new WaitForSeconds(0.1f);
    }

    private void LeavePage()
    {
        // Only the first call schedules the exit; later calls from the title or OnBtnBackPage are
        // ignored until Show resets leaveCooldown. The exit runs 45 frames after talk 7004 starts:
        // a page opened from ShopManager returns to the main page, and any other returns to the
        // previous page. fromShopManager is cleared either way.
        if (!leaveCooldown)
        {
            leaveCooldown = true;
            TalkType = 7004;
            BoardGirlPlay();
            CDaemon.CallAfterFrames(45, () =>
            {
                CourseManager.Instance.NextStepForSendMessage();
                if (!ShopManager.Instance.fromShopManager)
                {
                    FakeHiding();
                    manager.PopPage();
                }
                else
                {
                    FakeHiding();
                    manager.PopPagesTo(0);
                    manager.PushPage("MainPage");
                }
                ShopManager.Instance.fromShopManager = false;
            });
        }
    }
    private void CoinBuy()
    {
        // Leaves for the coin store like the other pushes: contents is destroyed now and rebuilt
        // by BackShow.
        FakeHiding();
        manager.PushPage("StoreCoinSelectPage");
    }
    private void OnBtnPush(bool isRight)
    {
        // Asks for confirmation, showing the next reset number (count + 1) and its cost from
        // MoreNum row 200001. On confirm the cost is read again and compared with GoldCoin: a cost
        // above the balance offers the coin store, and an equal or lower cost sends the paid
        // reset. isRight true does nothing.
        if (!isRight)
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), String.Format(MainUIGeneral.FormatString(8000004), (PlayerData.Instance.pvpShop.ResetCount(PvpShopType.RealTime) + 1).ToString()) + "\n\n" + CommonData.Instance.TranslatedString(8000002) + String.Format(MainUIGeneral.FormatString(8000007), CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[PlayerData.Instance.pvpShop.ResetCount(PvpShopType.RealTime) + 1].ToString()), CommonData.Instance.TranslatedString(5000660), delegate
            {
                if (CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[PlayerData.Instance.pvpShop.ResetCount(PvpShopType.RealTime) + 1] > Game.GameApp.Instance.SelfData.GoldCoin)
                {
                    UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), delegate
                    {
                        CoinBuy();
                    },
                    CommonData.Instance.TranslatedString(5000661), delegate
                    {
                    });
                }
                else
                {
                    OnBtnPushUrged();
                }
            },
                CommonData.Instance.TranslatedString(5000661), delegate
                {
                });
        }
    }
    private void OnBtnPushUrged()
    {
        // Paid reset. The point label is updated on either outcome.
        Pvp.ResetShop(PvpShopType.RealTime, true, delegate (bool ok, string msg) {
            pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = Game.GameApp.Instance.SelfData.pvpPoint[5].ToString();
            if (ok)
            {
                GameAudioManager.PlaySound("Sound/UI/UI_Cash");
                if (pvpStorePanel)
                {
                    Destroy(pvpStorePanel.gameObject);
                }
                topframe.Refresh();
                // On success the header bar is rebuilt before the items, as in SetupUIWidgets, so
                // its reset cost label moves to the next entry; the item panel is then recreated,
                // talk 7005 plays and the rows are reloaded.
                SetupVIPLevelBar();
                SetupItems();
                TalkType = 7005;
                BoardGirlPlay();
                EnterPage(0);
            }
            else if (!ok)
            {
                UIMessageBoxInfo uiMessageBoxInfo = new UIMessageBoxInfo();
                uiMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                uiMessageBoxInfo.infomation = MainUIGeneral.FormatString(5001121);
                uiMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(uiMessageBoxInfo, this.contents.GetComponent<UIPanel>(), new Action[1] { null });
            }
        });
    }
    private void EnterBuyGoldPage()
    {
        // Like CoinBuy, but also hides the main bottom buttons before pushing the coin page.
        FakeHiding();
        Main.Instance.HideBottomButtons(false);
        manager.PushPage("StoreCoinSelectPage");
    }
    private void PushUrged(int to)
    {
        // Same filter as EnterPage over the RankBattleShop table, but leaves itemCount and the
        // point label untouched and needs no header bar.
        int _groupID = Game.PlayerData.Instance.pvpShop.GroupID(PvpShopType.RealTime);
        page = to;
        List<int> dataList = CommonData.Instance.RankBattleShopTable.RankBattleShopData;
        int dataType = 5;//竞技场=0,公会=1,怪兽=2,塔=3,晶体=4,pvp商店=5
        int lastIndex = 0;
        for (int i = 0; i < dataList.Count; i++)
        {
            if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(dataList[i]).Group == _groupID && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(dataList[i]).Type == dataType && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(dataList[i]).Version > 0)
            {
                all_data.Add(CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(dataList[i]));
                lastIndex = i;
            }
        }
        ALLData = all_data.ToArray();
        all_data.Clear();
    }
    #endregion

    #region BoardGirl
    public void LoadBoardGirl()
    {
        // Builds the board girl from ShopTalkTable row 700101: the model prefab under Model/ is
        // placed under contents and moved onto the Character layer. A fresh Animation is added,
        // and only the first Motion and first Face clips are loaded, both looping; CheckClipExist
        // loads the other clips later.
        int templateID = 700101;
        Model = CommonData.Instance.ShopTalkTable.Data[templateID].Model;
        GameObject BoardGirlModel = NGUITools.AddChild(contents, Resources.Load("Model/" + Model) as GameObject);
        BoardGirlModel.transform.localScale = new Vector3(950, 950, 950);
        // The world position is set first; then local x is overridden to -235, keeping the local y
        // and z that resulted.
        BoardGirlModel.transform.position = new Vector3(-0.78f, -0.94f, 0.7f);
        BoardGirlModel.transform.localPosition = new Vector3(-235, BoardGirlModel.transform.localPosition.y, BoardGirlModel.transform.localPosition.z);
        BoardGirlModel.transform.localEulerAngles = new Vector3(0, 145, 0);
        BoardGirlModel.layer = LayerMask.NameToLayer("Character");
        // GetComponentsInChildren includes the root's own Transform, so every part of the model
        // ends up on the Character layer.
        Transform[] transforms = BoardGirlModel.GetComponentsInChildren<Transform>();
        for (int i = 0; i < transforms.Length; i++)
        {
            transforms[i].gameObject.layer = LayerMask.NameToLayer("Character");
        }
        GirlAnimation = BoardGirlModel.AddComponent<Animation>();
        string[] motion = CommonData.Instance.ShopTalkTable.Data[templateID].Motion.Split(';');
        AddAnimationClip(motion[0], WrapMode.Loop);
        string[] face = CommonData.Instance.ShopTalkTable.Data[templateID].Face.Split(';');
        AddAnimationClip(face[0], WrapMode.Loop);
    }

    private void SetupTalkBtn()
    {
        // Adds without clearing; each SetupItems creates a fresh prefab, so its talk button starts
        // with no handler from this page.
        EventDelegate.Add(TalkBtn.GetComponent<UIButton>().onClick, OnTalkClick);
    }

    public void OnTalkClick()
    {
        // Debounced through IsClickBtn; plays a random talk (7002) and records the click.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            TalkType = 7002;
            BoardGirlPlay();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PvpShopPage, UIButtonRecordTable.buttonName.boardGirl, false);
        }        
    }

    /// <summary>
    /// 模型动作选择
    /// </summary>
    public void BoardGirlPlay()
    {
        // Only 7002 draws a random line and keeps TalkOrder; 7001, 7003, 7004 and 7005 take the
        // fixed line and reset TalkOrder to 0. Each branch then animates the returned GroupID and
        // shows the tip for TalkID; any other TalkType changes nothing. TalkLabel is reached
        // through widgetCollector, which must already be set.
        if (TalkType == 7001)
        {
            TalkOrder = 0;
            CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
            SetPlayAnimation(GroupID);
            TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;            
        }
        else if (TalkType == 7002)
        {
            CommonData.Instance.ShopTalkTable.GetRandomTalk(ShopType, TalkType, ref TalkID, ref GroupID, ref TalkOrder);
            SetPlayAnimation(GroupID);
            TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;            
        }
        else if (TalkType == 7003)
        {
            TalkOrder = 0;
            CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
            SetPlayAnimation(GroupID);
            TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;            
        }
        else if (TalkType == 7004)
        {
            TalkOrder = 0;
            CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
            SetPlayAnimation(GroupID);
            TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;                       
        }
        else if (TalkType == 7005)
        {
            TalkOrder = 0;
            CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
            SetPlayAnimation(GroupID);
            TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
        }  
    }

    /// <summary>
    /// 模型动作
    /// </summary>
    /// <param name="groupID"></param>
    private void SetPlayAnimation(int groupID)
    {
        //Play Motion Animation
        string[] motionList = CommonData.Instance.ShopTalkTable.Data[groupID].Motion.Split(';');
        // Motion and Face are ';'-separated: entry 0 is the looping idle stored for Update, and
        // entry 1 is a one-shot played now. For example, "idle;nod" stores idle and plays nod;
        // with a single entry only the idle is stored and the current clip keeps playing. Missing
        // clips are loaded first so that entry 1 can be found.
        CheckClipExist(motionList);
        waitMotion = motionList[0];
        if (motionList.Length > 1 && GirlAnimation.GetClip(motionList[1]) != null)
        {
            GirlAnimation.Play(motionList[1]);
        }

        //Play Face Animation
        string[] faceList = CommonData.Instance.ShopTalkTable.Data[groupID].Face.Split(';');
        CheckClipExist(faceList);
        waitFace = faceList[0];
        if (faceList.Length > 1 && GirlAnimation.GetClip(faceList[1]) != null)
        {
            // Blend mixes the face clip over the playing motion instead of stopping it.
            GirlAnimation.Blend(faceList[1]);
        }
    }

    private void CheckClipExist(string[] motionList)
    {
        for (int i = 0; i < motionList.Length; i++)
        {
            // Indexing GirlAnimation with an unknown name yields no state, which converts to
            // false; such clips are loaded, entry 0 with Loop and later entries with the default
            // wrap mode.
            if (!(bool)GirlAnimation[motionList[i]])
            {
                if (i == 0)
                {
                    AddAnimationClip(motionList[i], WrapMode.Loop);
                }
                else
                {
                    AddAnimationClip(motionList[i], WrapMode.Default);
                }
            }
        }
    }

    private void AddAnimationClip(string clipName, WrapMode wrapMode)
    {
        AnimationClip clip = null;
        // Skips empty names and names already added. Looks in Resources under animation/ first,
        // then in a streaming-assets bundle named after the clip; a clip found in neither place is
        // not added.
        if (!string.IsNullOrEmpty(clipName) && GirlAnimation.GetClip(clipName) == null)
        {
            clip = Resources.Load("animation/" + clipName) as AnimationClip;
            if (clip == null)
            {
                AssetBundle assetBundle = ReadAssetFile.GetRawFromStreamingAssets(clipName);
                if (assetBundle != null)
                {
                    clip = assetBundle.Load(clipName) as AnimationClip;
                    // Unloading with false keeps the clip already loaded from the bundle usable.
                    assetBundle.Unload(false);
                }
            }
        }
        if (clip != null)
        {
            // Adds a copy so that setting wrapMode leaves the loaded asset itself unchanged.
            clip = Instantiate(clip) as AnimationClip;
            clip.wrapMode = wrapMode;
            GirlAnimation.AddClip(clip, clipName);
        }
    }
    #endregion

    #region ShopManager
    private void ShopManagerSignUp()
    {
        // Registers this page with ShopManager and refreshes its shop list; with fewer than 2
        // available shops, the previous and next arrows are hidden, so a single shop leaves only
        // the shop-list button.
        ShopManager.Instance.ShopPageName = "RealTimeShopPage";
        ShopManager.Instance.GetAvailableShop();
        if (ShopManager.Instance.AvailableShopList.Count < 2)
        {
            ShopToLeftBtn.SetActive(false);
            ShopToRightBtn.SetActive(false);
        }
    }


    private void SetupShopManagerBtn()
    {
        ShopManagerBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5002701);
        // Each SetupItems creates new buttons, so these handlers are always added to fresh
        // buttons.
        EventDelegate.Add(ShopManagerBtn.GetComponent<UIButton>().onClick, OnShopManagerClick);
        EventDelegate.Add(ShopToLeftBtn.GetComponent<UIButton>().onClick, OnShopToLeftClick);
        EventDelegate.Add(ShopToRightBtn.GetComponent<UIButton>().onClick, OnShopToRightClick);
    }

    private void OnShopManagerClick()
    {
        // Opens the shop list at z -50 in front of the page, and moves it and all its children to
        // the Default layer before init.
        GameObject g = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ShopList") as GameObject);
        g.transform.localPosition = Vector3.back * 50;
        g.layer = LayerMask.NameToLayer("Default");
        Transform[] transforms = g.GetComponentsInChildren<Transform>();
        for (int i = 0; i < transforms.Length; i++)
        {
            transforms[i].gameObject.layer = LayerMask.NameToLayer("Default");
        }
        g.GetComponent<ShopList>().init();
    }

    private void OnShopToLeftClick()
    {
        ShopManager.Instance.GotoShopPage_Prev();
    }

    private void OnShopToRightClick()
    {
        ShopManager.Instance.GotoShopPage_Next();
    }
    #endregion

    #region cleanup
    private void FakeHiding()
    {
        // Partial teardown: stops the reset loop and destroys contents at once, keeping panel so
        // BackShow can rebuild inside it; nulling contents is what lets SetupUIWidgets run again.
        StopCoroutine("AutoResetShop");
        DestroyImmediate(contents);

        CleanPart();
    }

    private void CleanPart()
    {
        contents = null;
    }

    private void CleanUp()
    {
        // Clears both panel references; Hide and FakeHiding destroy the objects themselves.
        CleanPart();
        panel = null;
    }

    void OnDestroy()
    {
        // Nulls the panel references, then passes this page to MRelease.ClearAllObjectPoint when
        // the component is destroyed.
        CleanUp();
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion


}
