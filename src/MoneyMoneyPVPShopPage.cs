/*
 * Runs a point shop page inside the page manager: Show builds a panel and contents, a header with
 * the point balance and reset cost, a scroll list of shop entries, and a 3D board girl whose talk
 * line and animation follow TalkType. Entries come from RankBattleShopTable, filtered by the
 * player's current group, type 3 and a positive Version, and each list item is bound by index to
 * ALLData. Buying checks pvpPoint[3] against the price, then calls Pvp.Buy; resetting goes through
 * gold coin confirmation dialogs, then Pvp.ResetShop. A coroutine polls the shop countdown and
 * requests an automatic reset when it reaches zero. FakeHiding destroys only contents and Hide
 * destroys the whole panel, so SetupUIWidgets rebuilds everything on the next Show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
using System;

public class MoneyMoneyPVPShopPage : UIPageManager.UIPage
{
    public AnimationCurve aniCurve;
    
    /// <summary>
    /// Resource path of the header prefab that SetupVIPLevelBar instantiates.
    /// </summary>
    string vipPrefab = "UILocal/Prefabs/PvpStoreTop";
    /// <summary>
    /// Header instance; EnterPage and the buy and reset callbacks write its integrationValue label,
    /// so SetupVIPLevelBar must run before any of them.
    /// </summary>
    GameObject pvpStoreTop;
    
    /// <summary>
    /// Root object of the page; it survives FakeHiding and is destroyed only in Hide, and PagePanel
    /// reads its UIPanel.
    /// </summary>
    GameObject panel;
    /// <summary>
    /// Parent of every built widget; a null value is what tells SetupUIWidgets to rebuild the page.
    /// </summary>
    GameObject contents;
    UIPageManager manager;
    /// <summary>
    /// Looked up in Start and refreshed after every buy or reset result.
    /// </summary>
    TopFrame topframe;
    TouchScrollPanel itemPanel;
    GameObject leftArrow, rightArrow;
    /// <summary>
    /// Filtered shop entries; index i matches the i-th list item created in SetItems_ScrollPanel.
    /// </summary>
    Game.RankBattleShop[] AllData = new RankBattleShop[0];
    /// <summary>
    /// Scratch list that EnterPage fills, copies through ALLData, then clears, so it is empty
    /// between calls.
    /// </summary>
    List<Game.RankBattleShop> all_data = new List<Game.RankBattleShop>();

    GameObject[] Btn;
    int PlayerBagSize
    {
        get { return Game.GameApp.Instance.SelfData.CardCapacity; }
    }
    public Game.RankBattleShop[] ALLData
    {
        get { return AllData; }
        set
        {
            AllData = all_data.ToArray();
        }
    }
    int page;
    /// <summary>
    /// Number of entries that passed the last EnterPage filter; SetItems_ScrollPanel sizes the
    /// scroll list with it.
    /// </summary>
    int itemCount;

    /// <summary>
    /// Instantiated from PvpTypeShopPanel; each reset destroys it and SetupItems creates a new one.
    /// </summary>
    GameObject MoneyMoneyPvpShopPanel;

    /// <summary>
    /// Its collects array is read by position through the properties near the end of the class.
    /// </summary>
    WidgetsCollector widgetCollector;
    /// <summary>
    /// List item objects returned by ScrollPanel.init, aligned by index with ALLData.
    /// </summary>
    List<GameObject> MoneyMoneyPvpShopItem;

    public override string Name
    {
        get
        {
            return "MoneyMoneyPVPShopPage";
        }
    }
    /// <summary>
    /// Disables infomodelcamera and enables modelCamera while the page is shown; Hide swaps them
    /// back and restores the goods bar and buy button.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(false);
        Main.Instance.topFrame.goodsBuy.SetActive(false);
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.modelCamera.enabled = true;

        // Cleared here so the leave buttons work again after an earlier leave set it.
        leaveCooldown = false;

        SetupUIWidgets(p.PagePanel.gameObject);

        // EnterPage needs pvpStoreTop, so it can only run after SetupUIWidgets; it refreshes the
        // point label and ALLData.
        if (itemPanel != null)
            EnterPage(itemPanel.Page);
        else
            EnterPage(0);

        // Stopping by name first keeps a single AutoResetShop running when Show is reached again
        // through BackShow.
        StopCoroutine("AutoResetShop");
        StartCoroutine("AutoResetShop");
    }
    /// <summary>
    /// DestroyImmediate on panel also removes contents as its child; CleanUp then nulls both
    /// references so the next Show creates a fresh panel.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
        Main.Instance.topFrame.goodsBuy.SetActive(true);
        Main.Instance.topFrame.infomodelcamera.enabled = true;
        Main.Instance.topFrame.modelCamera.enabled = false;

        GameObject.DestroyImmediate(panel);
        CleanUp();
        StopCoroutine("AutoResetShop");
    }
    /// <summary>
    /// Requires panel to exist; message boxes on this page use it as their parent.
    /// </summary>
    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }
    /// <summary>
    /// Returning to this page runs the full Show path; contents was cleared by FakeHiding, so the
    /// widgets are rebuilt with current data.
    /// </summary>
    public override void BackShow(UIPageManager.UIPage p)
    {
        Show(p);
    }
    /// <summary>
    /// When another page is pushed on top, only contents is destroyed and the outer panel is kept
    /// for the return.
    /// </summary>
    public override void PushPageHide()
    {
        FakeHiding();
    }
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Order matters: SetupVIPLevelBar must come before SetupItems, whose EnterPage call writes the
    /// header label; SetupItems sets widgetCollector, which ShopManagerSignUp and BoardGirlPlay
    /// read; LoadBoardGirl must create GirlAnimation before BoardGirlPlay uses it.
    /// </summary>
    void SetupUIWidgets(GameObject parent)
    {

        if (contents != null)
            return;

        // An existing panel is reused after FakeHiding, so only contents is rebuilt.
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "MoneyMoneyPvpShopPanel";
            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "MoneyMoneyPVPShopPagePanelContents";

        // contents carries its own UIPanel; the failure message boxes in the buy and reset
        // callbacks use it as their parent.
        contents.AddComponent<UIPanel>();
        contents.transform.localPosition = Vector3.zero;

        SetupVIPLevelBar();
        SetupItems();
        SetupAniTop();
        LoadBoardGirl();
        ShopManagerSignUp();
        TalkType = 4001;
        BoardGirlPlay();
    }

    /// <summary>
    /// Also called after every reset, so the old header is destroyed first to keep a single copy
    /// under contents.
    /// </summary>
    void SetupVIPLevelBar()
    {
        if (pvpStoreTop != null)
        {
            Destroy(pvpStoreTop);
            pvpStoreTop = null;
        }
        pvpStoreTop = NGUITools.AddChild(contents, Resources.Load(vipPrefab) as GameObject);
        pvpStoreTop.transform.localPosition = new Vector3(0f, 165f, 0f);
        pvpStoreTop.GetComponent<PvpStoreTop>().infoSprite.spriteName = "kf_n1_p057";
        // The reset cost comes from MoreNumTable row 200001 at index ResetCount + 1; after 0
        // resets it shows element [1], after 2 resets element [3].
        pvpStoreTop.GetComponent<PvpStoreTop>().resetCost.text = string.Format(CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[PlayerData.Instance.pvpShop.ResetCount(Pvp.PvpShopType.MoneyMoney) + 1].ToString());
        pvpStoreTop.GetComponent<PvpStoreTop>().resetCostSprite.spriteName = "kf_n1_p006";
        pvpStoreTop.GetComponent<PvpStoreTop>().info.text = CommonData.Instance.TranslatedString(5000271);
        pvpStoreTop.GetComponent<PvpStoreTop>().integrationLabel.text = CommonData.Instance.TranslatedString(5000272);

        // The reset button shares OnBtnClicked with the list items; OnBtnClicked tells them apart
        // by comparing against this object.
        SetupBtn(pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn, 5000664, "resetBtn");
    }

    /// <summary>
    /// Expects a child named "Label"; onClick is cleared before the handler is added so a repeated
    /// setup does not stack duplicate handlers.
    /// </summary>
    void SetupBtn(GameObject button,int textID, string courseNumber)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        button.GetComponent<UIButton>().onClick.Clear();
        EventDelegate.Add(button.GetComponent<UIButton>().onClick, OnBtnClicked);
		MainUIGeneral.AddCourseButton(button, "MoneyMoneyPVPShopPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    GameObject aniTop;
    /// <summary>
    /// LeavePage and GotoMainPage are passed in as the title bar callbacks; aniTop keeps the
    /// created object.
    /// </summary>
    void SetupAniTop()
    {
        UIGeneralTopTitle generalTopTitle = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5001706), LeavePage, GotoMainPage, null, null, null, 0, 0, true);
        aniTop = generalTopTitle.gameObject;
        generalTopTitle.gameObject.name = "Ani_Top";
    }

    /// <summary>
    /// Shared by LeavePage and GotoMainPage so only the first leave request within the 45-frame
    /// delay takes effect.
    /// </summary>
    bool leaveCooldown = false;
    /// <summary>
    /// Plays the leave talk, keeps the page up for 45 frames, then advances the course step, pops
    /// the whole stack and pushes MainPage.
    /// </summary>
    void GotoMainPage()
    {
        if (leaveCooldown)
            return;
        leaveCooldown = true;

        TalkType = 4004;
        BoardGirlPlay();
        CDaemon.CallAfterFrames(45, () =>
        {
            CourseManager.Instance.NextStepForSendMessage();
            manager.PopPagesTo(0);
            manager.PushPage("MainPage");
        });
    }
    /// <summary>
    /// Uses the global IsClickBtn flag with Main.BtnClickCD to ignore repeated taps, then places
    /// the info prefab under contents at z -600.
    /// </summary>
    void OnQAInfoBtn()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);             

            GameObject pageQAInfo = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            pageQAInfo.GetComponent<PageQAInfo>().ShowInfo(507013, false);

            pageQAInfo.transform.localPosition = Vector3.back * 600f;
        }
    }

    /// <summary>
    /// Builds ALLData from the table in table order, keeping an entry only if its Group equals the
    /// player's group, its Type is 3 and its Version is above 0. Example: ids A, B, C where A
    /// matches all three, B has Type 2 and C has Version 0 gives ALLData = [A] and itemCount = 1.
    /// </summary>
    void EnterPage(int to)
    {
        List<int> shopIds = CommonData.Instance.RankBattleShopTable.RankBattleShopData;
        int group = Game.PlayerData.Instance.pvpShop.GroupID(Pvp.PvpShopType.MoneyMoney);
        // Needs pvpStoreTop to exist, so this method cannot run before SetupVIPLevelBar.
        pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = Game.GameApp.Instance.SelfData.pvpPoint[3].ToString();

        page = to;
        int type = 3;
        int lastMatchIndex = 0;
        for (int i = 0; i < shopIds.Count; i++)
        {
            if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(shopIds[i]).Group == group)
            {
                if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(shopIds[i]).Type == type)
                {
                    if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(shopIds[i]).Version > 0)
                    {
                        all_data.Add(CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(shopIds[i]));
                        lastMatchIndex = i;
                    }
                }
            }
        }
        // The ALLData setter copies all_data, so this assignment must come before the Clear below
        // or ALLData would be empty.
        ALLData = all_data.ToArray();
        itemCount = all_data.Count;
        all_data.Clear();
    }
    void ResetPvPPoint()
    {
        pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = Game.GameApp.Instance.SelfData.pvpPoint[3].ToString();
    }
    void SetupItems()
    {
        TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();

        prop.Data = new object[0];

        // widgetCollector has to be assigned here before the three setup calls below, since they
        // read buttons through the positional properties.
        MoneyMoneyPvpShopPanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PvpTypeShopPanel") as GameObject);
        widgetCollector = MoneyMoneyPvpShopPanel.GetComponent<WidgetsCollector>();

        SetupTalkBtn();
        SetItems_ScrollPanel();
        SetupShopManagerBtn();
    }

    /// <summary>
    /// EnterPage runs first so itemCount and ALLData exist before init creates that many horizontal
    /// items. The loop binds ALLData[i] to item i, which requires init to return no more objects
    /// than ALLData holds.
    /// </summary>
    void SetItems_ScrollPanel()
    {
        EnterPage(0);

        GameObject ObjParent = GoldPvpStoreScrollPanel.GetComponent<ScrollPanel>().ObjParent;
        MoneyMoneyPvpShopItem = GoldPvpStoreScrollPanel.GetComponent<ScrollPanel>().init(itemCount, Resources.Load("UILocal/Prefabs/StoreIntegrateItemV2") as GameObject, UIScrollView.Movement.Horizontal, true, false);
        for (int i = 0; i < MoneyMoneyPvpShopItem.Count; i++)
        {
            // Cleared before adding so each item holds exactly one OnBtnClicked handler.
            MoneyMoneyPvpShopItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
            EventDelegate.Add(MoneyMoneyPvpShopItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);
            MainUIGeneral.AddUIButtonSoundPlayer(MoneyMoneyPvpShopItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree);
            MoneyMoneyPvpShopItem[i].GetComponent<StoreIntegrateItemV2>().MoneyMoneyPVPShop = ALLData[i];
            MoneyMoneyPvpShopItem[i].name = string.Format("moneymoneyPvpItem_{0}", i);
        }
    }

    private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        StoreIntegrateItemV2 item = aniItem.GetComponent<StoreIntegrateItemV2>();
        item.MoneyMoneyPVPShop = data as RankBattleShop;


        if (item.Button.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonMessage(item.Button.gameObject, this.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonMessage(item.cardbuttonobj.gameObject, this.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(item.Button.gameObject, MainUIGeneral.SoundAgree);

            MainUIGeneral.AddDoubleClickPreventer(item.Button.gameObject);
        }
    }

    IEnumerator ResetPvpBtnStatus(float wt)
    {
        yield return new WaitForSeconds(wt);
        //纪录防止点太快功能
        GameApp.Instance.SelfData.IsPvpPageClickBtn = false;
    }
    void IsDraggingOff()
    {
        GameApp.Instance.SelfData.IsDragging = false;
    }
    void CheckBuy(int id)
    {
        NormalShop shopItem = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
        int purchaseCount = PlayerData.Instance.dailyPurchaseCount[shopItem.ID];

        if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(shopItem.Price)[purchaseCount + 1])
        {
            UIMessageBox.Show(this.PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), () => { FakeHiding(); manager.PushPage("StoreCoinSelectPage"); }, CommonData.Instance.TranslatedString(5000661), () => { });
        }
        else if (purchaseCount >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            VipEntry nextEntry = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
            if (nextEntry != null)
            {
                UIMessageBox.Show(this.PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(8000029), CommonData.Instance.TranslatedString(8000023), () => { FakeHiding(); manager.PushPage("StoreCoinSelectPage"); }, CommonData.Instance.TranslatedString(5000661), () => { });
            }
            else if (nextEntry == null)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5000686);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, this.PagePanel, (Action)null);
            }
        }
        else
        {
            MessageHandler handler = GameApp.Instance.MsgHandler;
            handler.Purchase(Shop.Normal, shopItem.ID, CheckBuy_normal);
        }
    }

    /// <summary>
    /// Public so EventDelegate can call it; UIButton.current gives the pressed button. A list
    /// button must sit directly under the object holding StoreIntegrateItemV2, because the item
    /// data is read from the parent; a null entry leads to no action.
    /// </summary>
    public void OnBtnClicked()
    {
        GameObject obj = UIButton.current.gameObject;
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

			if(obj == pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn)
			{
                // The button record is sent before the reset confirmation dialog opens.
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MoneyMoneyShopPage, UIButtonRecordTable.buttonName.resetShopItems, false);
				
				OnBtnPush(false);
			}
			else
			{
				RankBattleShop item = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().MoneyMoneyPVPShop;
				if (item != null)
				{
					GoldPVPShopCheck(obj, item.ID);
				}
			}
        }

    }

    /// <summary>
    /// Builds the confirmation dialog from what the item shows: its title label becomes the message
    /// text, its price label text is passed as the price, and the description comes from the
    /// CardAppearanceTable Introduction of a default card made from shop.ItemID. Confirming calls
    /// GoldPVPShopAdd; cancelling does nothing.
    /// </summary>
    void GoldPVPShopCheck(GameObject obj, int ID)
    {
        UILabel label = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().titleLabel;
        UILabel cost = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().price;

        List<Card> sortList = new List<Card>();
        foreach (Card card in GameApp.Instance.SelfData.CardAlbum.Values)
        {
            if (card.Info.Type == CardType.General)//此時額外加入一個條件 卡片的種類如果是特別的 就不放入vector裡面計算
                sortList.Add(card);
        }
        RankBattleShop shop = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().MoneyMoneyPVPShop;

        UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
        messageBoxInfo.title = CommonData.Instance.TranslatedString(5110021);
        messageBoxInfo.infomation = label.text;
        string price = string.Format(cost.text);

		Card card_description = MainUIGeneral.GenerateDefaultCard(shop.ItemID, false);
		string show_description = null;
        show_description = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card_description.InfoID].Introduction);
        messageBoxInfo.okString = CommonData.Instance.TranslatedString(5040288);

        int number = 5;
        UIMessageBox.ShowCardpeddler(messageBoxInfo, PagePanel, number, price, show_description, shop.ItemID,
            () => { GoldPVPShopAdd(ID, obj); }, () => { });
    }

    /// <summary>
    /// Re-reads the entry from the item at confirm time. The point check fails only when points are
    /// strictly below the price: with pvpPoint[3] = 100, a price of 120 shows the shortage dialog
    /// and sends nothing, while a price of 100 sends Pvp.Buy.
    /// </summary>
    void GoldPVPShopAdd(int ID, GameObject src)
    {
        RankBattleShop item = src.transform.parent.GetComponent<StoreIntegrateItemV2>().MoneyMoneyPVPShop;
        if (item != null)
        {
            if (GameApp.Instance.SelfData.pvpPoint[3] < item.Price)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = MainUIGeneral.FormatString(5001713);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, (Action)null);
            }
            else
            {
                Pvp.Buy(Pvp.PvpShopType.MoneyMoney, ID, (bool ok, string msg) =>
                {
                    // The top frame and the point label are refreshed whether or not the purchase
                    // succeeded.
                    topframe.Refresh();
                    pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = Game.GameApp.Instance.SelfData.pvpPoint[3].ToString();
                    if (ok)
                    {
                        TalkType = 4003;
                        BoardGirlPlay();
						GameAudioManager.PlaySound("Sound/UI/UI_Cash");
                        // On success the existing list items are rebound to freshly filtered data
                        // instead of being recreated.
                        tempRefresh();
                    }
                    if (!ok)
                    {
                        UIMessageBoxInfo info = new UIMessageBoxInfo();
                        info.title = CommonData.Instance.TranslatedString(5000031);
                        info.infomation = MainUIGeneral.FormatString(5001121);
                        info.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(info, contents.GetComponent<UIPanel>(), (Action)null);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Reuses the item objects from the last SetItems_ScrollPanel, so the item count does not
    /// change here. EnterPage runs inside the loop, so ALLData is re-filtered on every iteration
    /// before item i is bound, and the objects are renamed with the peddlerItem_ prefix.
    /// </summary>
    void tempRefresh()
    {
        for (int i = 0; i < MoneyMoneyPvpShopItem.Count; i++)
        {
            MoneyMoneyPvpShopItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
            EventDelegate.Add(MoneyMoneyPvpShopItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);
            MainUIGeneral.AddUIButtonSoundPlayer(MoneyMoneyPvpShopItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree);
            EnterPage(0);
            MoneyMoneyPvpShopItem[i].GetComponent<StoreIntegrateItemV2>().MoneyMoneyPVPShop = ALLData[i];
            MoneyMoneyPvpShopItem[i].name = string.Format("peddlerItem_{0}", i);
        }
    }

    void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
    {
        EnterPage(0);
        topframe.Refresh();
        if (ok)
            tempRefresh();
        if (!ok)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5001121);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, contents.GetComponent<UIPanel>(), (Action)null);
        }
    }

    void CheckBuy_normal(bool ok, CJsonValue json, List<Card> cards)
    {
        topframe.Refresh();
        if (ok)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5001120);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, PagePanel, (Action)null);
        }
        if (!ok)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5001121);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, contents.GetComponent<UIPanel>(), (Action)null);
        }
    }



    /// <summary>
    /// topframe stays null until this runs, and the buy and reset callbacks call Refresh on it.
    /// </summary>
    void Start()
    {
        topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
    }
    /// <summary>
    /// When no clip is playing and an idle motion is set, plays waitMotion and blends waitFace, so
    /// one-shot talk clips fall back to the idle loop; before the first SetPlayAnimation,
    /// waitMotion is empty and nothing is played.
    /// </summary>
    void Update()
    {
        if (GirlAnimation != null && !GirlAnimation.isPlaying && waitMotion != string.Empty)
        {
            GirlAnimation.Play(waitMotion);
            GirlAnimation.Blend(waitFace);
        }
    }

    /// <summary>
    /// Checks every 3 seconds, so the reset request goes out on the first check after Countdown
    /// reaches zero or below and can lag by up to 3 seconds. It passes false where the manual reset
    /// passes true. Only Show starts this coroutine, and it ends after sending one request.
    /// </summary>
    IEnumerator AutoResetShop()
    {
        while (PlayerData.Instance.pvpShop.Countdown(Pvp.PvpShopType.MoneyMoney).TotalSeconds > 0)
            yield return new WaitForSeconds(3);

        Pvp.ResetShop(Pvp.PvpShopType.MoneyMoney, false, (bool ok, string msg) =>
        {
            if (ok)
            {
                if (MoneyMoneyPvpShopPanel)
                    Destroy(MoneyMoneyPvpShopPanel.gameObject);

                topframe.Refresh();

                // Rebuilds the header before the items because the EnterPage call inside
                // SetupItems writes the header's point label.
                SetupVIPLevelBar();
                SetupItems();
                EnterPage(0);
            }
        });
    }

    void OnBtnBackPage(bool isLeft)
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (isLeft)
            {
                TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 70f, aniTop.transform.localPosition.z));
                TweenPosition.Begin(pvpStoreTop, 0.2f, new Vector3(-1024f, 85f, 0f));
                for (int i = 0; i < 6; i++)
                {
                    StartCoroutine(DelayTweenPos(i));
                }
                Invoke("LeavePage", 0.4f);
            }

        }
    }

    IEnumerator DelayTweenPos(int i)
    {
        if (i / 3 == 0)
        {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-1136f, Btn[i].transform.localPosition.y, 0));
        }
        else
        {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(1136f, Btn[i].transform.localPosition.y, 0));
        }
       
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Unlike GotoMainPage, the course step advances immediately and only the page change waits 45
    /// frames. Without the ShopManager flag a single page is popped; with it the stack is popped to
    /// the root and MainPage is pushed. The flag is cleared in both cases, and FakeHiding runs
    /// first so contents is gone before the stack changes.
    /// </summary>
    void LeavePage()
    {
        if (leaveCooldown)
            return;
        leaveCooldown = true;

		CourseManager.Instance.NextStepForSendMessage();
        TalkType = 4004;
        BoardGirlPlay();
        CDaemon.CallAfterFrames(45, () =>
        {
			if(!ShopManager.Instance.fromShopManager)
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

    /// <summary>
    /// FakeHiding runs before the push so the page rebuilds through BackShow when the coin page
    /// closes.
    /// </summary>
    void CoinBuy()
    {
        FakeHiding();
        manager.PushPage("StoreCoinSelectPage");
    }

    /// <summary>
    /// Only the false branch does anything. The text shows ResetCount + 1 as the count and the cost
    /// as MoreNumTable row 200001 at the same index; with ResetCount = 2 it shows 3 and element
    /// [3].
    /// </summary>
    void OnBtnPush(bool isRight)
    {
        if (!isRight)
        {
			int refreshCost = (Game.PlayerData.Instance.pvpShop.ResetCount(Pvp.PvpShopType.MoneyMoney) + 1);
            UIMessageBox.Show(this.PagePanel, CommonData.Instance.TranslatedString(5000031),
                string.Format(MainUIGeneral.FormatString(8000004), refreshCost.ToString()) + "\n\n" + CommonData.Instance.TranslatedString(8000002) + string.Format(MainUIGeneral.FormatString(8000007), CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[Game.PlayerData.Instance.pvpShop.ResetCount(Pvp.PvpShopType.MoneyMoney) + 1].ToString()),
                CommonData.Instance.TranslatedString(5000660),
                () =>
                {
						// The cost is read again when confirm is pressed. A cost above GoldCoin
						// opens the coin purchase offer; an equal cost is allowed and goes on to
						// OnBtnPushUrged.
						if(CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[Game.PlayerData.Instance.pvpShop.ResetCount(Pvp.PvpShopType.MoneyMoney) + 1] > GameApp.Instance.SelfData.GoldCoin)
						{
							UIMessageBox.Show(PagePanel,
								CommonData.Instance.TranslatedString(5000031),
								CommonData.Instance.TranslatedString(5001111),
								CommonData.Instance.TranslatedString(8000001),
								() => { CoinBuy(); },
								CommonData.Instance.TranslatedString(5000661),
								() => { return; }
                            );
						}
						else
						{
							OnBtnPushUrged();
						}
                },
                CommonData.Instance.TranslatedString(5000661),
                () =>
                {
                    return;
                }
            );
        }
    }

    /// <summary>
    /// Requests the manual reset. The point label is updated for both results; on success the shop
    /// panel is rebuilt, the header is recreated so it shows the next reset cost, and the 4005 talk
    /// plays.
    /// </summary>
    void OnBtnPushUrged()
    {
        Pvp.ResetShop(Pvp.PvpShopType.MoneyMoney, true, (bool ok, string msg) =>
        {
            pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = Game.GameApp.Instance.SelfData.pvpPoint[3].ToString();
            if (ok)
            {
                GameAudioManager.PlaySound("Sound/UI/UI_Cash");
                if (MoneyMoneyPvpShopPanel)
                    Destroy(MoneyMoneyPvpShopPanel.gameObject);

                topframe.Refresh();

                SetupVIPLevelBar();
                SetupItems();
                TalkType = 4005;
                BoardGirlPlay();
                EnterPage(0);
            }
            if (!ok)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = MainUIGeneral.FormatString(5001121);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, contents.GetComponent<UIPanel>(), (Action)null);
            }
        });
    }

    void EnterBuyGoldPage()
    {
        FakeHiding();
        Main.Instance.HideBottomButtons(false);
        manager.PushPage("StoreCoinSelectPage");
    }
    void PushUrged(int to)
    {
        int group = Game.PlayerData.Instance.pvpShop.GroupID(Pvp.PvpShopType.MoneyMoney);
        page = to;
        List<int> shopIds = CommonData.Instance.RankBattleShopTable.RankBattleShopData;
        int type = 3;
        int lastMatchIndex = 0;
        for (int i = 0; i < shopIds.Count; i++)
        {
            if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(shopIds[i]).Group == group)
            {
                if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(shopIds[i]).Type == type)
                {
                    if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(shopIds[i]).Version > 0)
                    {
                        all_data.Add(CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(shopIds[i]));
                        lastMatchIndex = i;
                    }
                }
            }
        }
        ALLData = all_data.ToArray();
        all_data.Clear();
    }

    /// <summary>
    /// Positional lookups into the PvpTypeShopPanel prefab's WidgetsCollector, so the collects
    /// order must match indices 0 to 6. Each returns null before SetupItems assigns
    /// widgetCollector, and callers use the result without a null check.
    /// </summary>
    GameObject GoldPvpStoreScrollPanel { get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; } }//pvp有scrollpanel
    GameObject BoardGirlparent { get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; } }
    GameObject TalkLabel { get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; } }
    GameObject TalkBtn { get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; } }
    GameObject ShopManagerBtn { get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null; } }
    GameObject ShopToLeftBtn { get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null; } }
    GameObject ShopToRightBtn { get { return widgetCollector ? widgetCollector.collects[6] as GameObject : null; } }

    string Model = string.Empty;
    string Motion = string.Empty;
    string Face = string.Empty;
    int TalkID;
    int GroupID;
    float Probability;
    int Order;
    /// <summary>
    /// Passed as the shop type to every ShopTalkTable talk lookup in BoardGirlPlay.
    /// </summary>
    int ShopType = 4;
    /// <summary>
    /// Chooses the BoardGirlPlay case; callers set it immediately before calling BoardGirlPlay.
    /// </summary>
    int TalkType;
    int TalkOrder;
    /// <summary>
    /// Idle clip names that Update falls back to; they stay empty until SetPlayAnimation sets them.
    /// </summary>
    string waitMotion = string.Empty;
    string waitFace = string.Empty;

    /// <summary>
    /// Adds the handler without clearing, which relies on TalkBtn coming from the panel that
    /// SetupItems has just created.
    /// </summary>
    void SetupTalkBtn()
    {
        EventDelegate.Add(TalkBtn.GetComponent<UIButton>().onClick, OnTalkClick);
    }

    Animation GirlAnimation;
    /// <summary>
    /// Uses ShopTalkTable entry 400101 for the model and initial clips; the model is placed under
    /// contents, so each rebuild creates a new one. Layers are set on every child because Unity
    /// does not pass a layer down to children. Only the first motion and the first face are loaded
    /// here, both looping.
    /// </summary>
    public void LoadBoardGirl()
    {
        int TalkSelect = 400101;
        Model = CommonData.Instance.ShopTalkTable.Data[TalkSelect].Model;
        GameObject GirlObj = NGUITools.AddChild(contents, Resources.Load("Model/" + Model) as GameObject);
        GirlObj.transform.localScale = new Vector3(950f, 950f, 950f);
        GirlObj.transform.position = new Vector3(-0.78f, -0.94f, 0.7f);
        // Overrides only local x, keeping the y and z that resulted from the world position set on
        // the line above, so these two lines must stay in this order.
        GirlObj.transform.localPosition = new Vector3(-235f, GirlObj.transform.localPosition.y, GirlObj.transform.localPosition.z);
        GirlObj.transform.localEulerAngles = new Vector3(0, 145, 0);
        GirlObj.layer = LayerMask.NameToLayer("Character");
        Transform[] ts = GirlObj.GetComponentsInChildren<Transform>();
        for (int j = 0; j < ts.Length; j++)
        {
            ts[j].gameObject.layer = LayerMask.NameToLayer("Character");
        }
        GirlAnimation = GirlObj.AddComponent<Animation>();
        string[] motionList = CommonData.Instance.ShopTalkTable.Data[TalkSelect].Motion.Split(';');
        AddAnimationClip(motionList[0], WrapMode.Loop);
        string[] faceList = CommonData.Instance.ShopTalkTable.Data[TalkSelect].Face.Split(';');
        AddAnimationClip(faceList[0], WrapMode.Loop);
    }

    /// <summary>
    /// Uses the same global tap throttle as the other buttons, then plays a random greeting and
    /// sends a button record.
    /// </summary>
    public void OnTalkClick()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            TalkType = 4002;
            BoardGirlPlay();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MoneyMoneyShopPage, UIButtonRecordTable.buttonName.boardGirl, false);
        }
    }

    /// <summary>
    /// TalkID indexes ShopTalkTipTable for the label text, and GroupID indexes ShopTalkTable for
    /// the animations. The fixed-talk cases reset TalkOrder to 0; case 4002 passes TalkOrder by ref
    /// to the random lookup. Any other TalkType changes nothing.
    /// </summary>
    public void BoardGirlPlay()
    {
        switch (TalkType)
        {
            case 4001://商店開啟
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case 4002://打招呼
                CommonData.Instance.ShopTalkTable.GetRandomTalk(ShopType, TalkType, ref TalkID, ref GroupID, ref TalkOrder);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case 4003://購買完東西
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case 4004://離開商店
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case 4005://重新刷新完
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
        }
    }

    /// <summary>
    /// Motion and Face hold ';'-separated names: the first becomes the idle clip and the second, if
    /// loaded, plays now. Example "idle;wave": wave plays once, then Update returns to idle. With a
    /// single name, nothing plays here and Update starts it. Names after the second are loaded but
    /// not played.
    /// </summary>
    void SetPlayAnimation(int groupID)
    {
        string[] motionList = CommonData.Instance.ShopTalkTable.Data[groupID].Motion.Split(';');
        CheckClipExist(motionList);
        waitMotion = motionList[0];
        if (motionList.Length > 1 && GirlAnimation.GetClip(motionList[1]) != null)
            GirlAnimation.Play(motionList[1]);
        string[] faceList = CommonData.Instance.ShopTalkTable.Data[groupID].Face.Split(';');
        CheckClipExist(faceList);
        waitFace = faceList[0];
        if (faceList.Length > 1 && GirlAnimation.GetClip(faceList[1]) != null)
            GirlAnimation.Blend(faceList[1]);
    }

    void CheckClipExist(string[] motionList)
    {
        for (int i = 0; i < motionList.Length; i++)
        {
            if(!GirlAnimation[motionList[i]])        //如果還沒存在就加進animation
            {
                if (i == 0)                         //第一個項目loop 其他項目default
                    AddAnimationClip(motionList[i], WrapMode.Loop);
                else
                    AddAnimationClip(motionList[i], WrapMode.Default);
            }
        }
    }

    /// <summary>
    /// Skips empty names and clips that are already added. It tries Resources
    /// "animation/&lt;name&gt;" first, then an asset bundle from streaming assets, unloading it
    /// with false so the loaded clip survives. A copy is added so changing wrapMode leaves the
    /// shared asset untouched; if nothing is found, no clip is added and later GetClip checks skip
    /// playback.
    /// </summary>
    void AddAnimationClip(string clipName, WrapMode wrapMode)
    {
        AnimationClip clip = null;
        if (!string.IsNullOrEmpty(clipName) && GirlAnimation.GetClip(clipName) == null)
        {
            clip = Resources.Load("animation/" + clipName) as AnimationClip;
            if (clip == null)
            {
                AssetBundle bd = ReadAssetFile.GetRawFromStreamingAssets(clipName);
                if (bd != null)
                {
                    clip = bd.Load(clipName) as AnimationClip;
                    bd.Unload(false);
                }
            }
        }

        if (clip != null)
        {
            clip = GameObject.Instantiate(clip) as AnimationClip;
            clip.wrapMode = wrapMode;
            GirlAnimation.AddClip(clip, clipName);
        }
    }

    /// <summary>
    /// The page name must be registered before GetAvailableShop runs.
    /// </summary>
    void ShopManagerSignUp()
    {
        ShopManager.Instance.ShopPageName = "MoneyMoneyPVPShopPage";
        ShopManager.Instance.GetAvailableShop();
        if (ShopManager.Instance.AvailableShopList.Count < 2)       //如果可用的商店只有單商店 那就不需讓玩家直接左右切換商店
        {
            ShopToLeftBtn.SetActive(false);
            ShopToRightBtn.SetActive(false);
        }

    }

    /// <summary>
    /// Adds the handlers without clearing, which relies on these buttons coming from the newly
    /// created shop panel.
    /// </summary>
    void SetupShopManagerBtn()
    {
        ShopManagerBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5002701);
        EventDelegate.Add(ShopManagerBtn.GetComponent<UIButton>().onClick, OnShopManagerClick);
        EventDelegate.Add(ShopToLeftBtn.GetComponent<UIButton>().onClick, OnShopToLeftClick);
        EventDelegate.Add(ShopToRightBtn.GetComponent<UIButton>().onClick, OnShopToRightClick);
    }

    void OnShopManagerClick()
    {
        // Opens the shop list overlay under contents at z -50 and sets the Default layer on each
        // child, since layers are not inherited; this button has no tap throttle.
        GameObject ShopListObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ShopList") as GameObject);
        ShopListObj.transform.localPosition = Vector3.back * 50f;
        ShopListObj.layer = LayerMask.NameToLayer("Default");
        Transform[] ts = ShopListObj.GetComponentsInChildren<Transform>();
        for (int i = 0; i < ts.Length; i++)
        {
            ts[i].gameObject.layer = LayerMask.NameToLayer("Default");
        }
        ShopListObj.GetComponent<ShopList>().init();
    }

    /// <summary>
    /// Navigation to the previous and next shop is handled entirely by ShopManager.
    /// </summary>
    void OnShopToLeftClick()
    {
        ShopManager.Instance.GotoShopPage_Prev();
    }

    void OnShopToRightClick()
    {
        ShopManager.Instance.GotoShopPage_Next();
    }
    
    /// <summary>
    /// Stops the auto reset and destroys contents, including the header, the list and the board
    /// girl, right away so a Show later in the same frame finds it gone. Nulling the reference lets
    /// the SetupUIWidgets guard rebuild the page, while panel is kept.
    /// </summary>
    void FakeHiding()
    {
        StopCoroutine("AutoResetShop");
        GameObject.DestroyImmediate(contents);
        CleanPart();
    }
    void CleanPart()
    {
        contents = null;
    }

    /// <summary>
    /// Also nulls panel, so the next SetupUIWidgets call creates a new root instead of reusing a
    /// destroyed one.
    /// </summary>
    void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    void OnDestroy()
    {
        CleanUp();
        MRelease.ClearAllObjectPoint(this);
    }
}
