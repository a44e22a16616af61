/*
 * Runs the expedition PvP shop page. It lists the shop rows that match the player's expedition
 * group and lets the player exchange points for items, pay gold to reset the stock, talk to an
 * animated shop girl and switch to other shops. Show hides the top frame's goods widgets and calls
 * SetupUIWidgets, which builds the top bar, the item panel, the title bar, the girl model and the
 * shop arrows in that order, because later steps read objects that earlier ones create. Purchases
 * and resets go through Pvp.Buy and Pvp.ResetShop, and on success the item widgets are rebound or
 * rebuilt. FakeHiding destroys only contents and nulls it so the next Show rebuilds it, while Hide
 * also destroys the outer panel; Show restarts the AutoResetShop coroutine, and Hide and
 * FakeHiding stop it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;
using static Pvp;

public class ExpeditionPVPShopPage : UIPageManager.UIPage
{
    /// <summary>
    /// Resources path of the top-bar prefab that SetupVIPLevelBar instantiates under contents; it
    /// holds the point total, the reset cost and the reset button.
    /// </summary>
    private string vipPrefab = "UILocal/Prefabs/PvpStoreTop";
    /// <summary>
    /// Current top-bar instance. SetupVIPLevelBar destroys and replaces it on each rebuild, and
    /// EnterPage and the buy and reset callbacks write the point total into it, so it must exist
    /// before EnterPage runs.
    /// </summary>
    private GameObject pvpStoreTop;
    public AnimationCurve aniCurve;
    private GameObject panel;
    private GameObject contents;
    private UIPageManager manager;
    private TopFrame topframe;
    private TouchScrollPanel itemPanel;
    private GameObject leftArrow;
    private GameObject rightArrow;
    private GameObject[] Btn;
    private int page;
    /// <summary>
    /// Number of rows the last EnterPage kept; SetItems_ScrollPanel asks the scroll panel for this
    /// many item widgets.
    /// </summary>
    private int itemCount;
    /// <summary>
    /// Filtered rows for the current group, indexed the same way as the item widgets. It starts as
    /// an empty array, and the setter only assigns ToArray results, so it is never null.
    /// </summary>
    private RankBattleShop[] AllData = new RankBattleShop[0];
    /// <summary>
    /// Scratch buffer that EnterPage and PushUrged append matches to; it is cleared after each
    /// snapshot so repeated calls do not accumulate rows.
    /// </summary>
    private List<RankBattleShop> all_data = new List<RankBattleShop>();
    int PlayerBagSize { get { return GameApp.Instance.SelfData.CardCapacity; } }
    /// <summary>
    /// The setter builds the array from all_data rather than from the assigned value, so callers
    /// assign ALLData while all_data still holds the freshly filtered rows, and clear the buffer
    /// only afterwards.
    /// </summary>
    public RankBattleShop[] ALLData { get { return AllData; } set { AllData = all_data.ToArray(); } }

    public override string Name
    {
        get
        {
            return "ExpeditionPVPShopPage";
        }
    }

    /// <summary>
    /// Hides the top frame's goods bar and buy button, pushes the top object and turns the info
    /// model camera off and the model camera on; Hide reverses these switches.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(false);
        Main.Instance.topFrame.goodsBuy.SetActive(false);
        Main.Instance.topFrame.PushTopObj();
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.modelCamera.enabled = true;
        leaveCooldown = false;

        // SetupUIWidgets returns at once while contents exists, so a repeated Show keeps the
        // current widgets; after FakeHiding or Hide it builds them anew.
        SetupUIWidgets(p.PagePanel.gameObject);
        if (itemPanel != null)
            EnterPage(itemPanel.Page);
        else
            EnterPage(0);

        // Stopping by name before starting keeps a single AutoResetShop running when Show runs
        // again through BackShow; both calls use the string form because StopCoroutine by name
        // only stops coroutines that were started by name.
        this.StopCoroutine("AutoResetShop");
        this.StartCoroutine("AutoResetShop");
    }

    public override void Hide()
    {
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
        Main.Instance.topFrame.goodsBuy.SetActive(true);
        Main.Instance.topFrame.infomodelcamera.enabled = true;
        Main.Instance.topFrame.modelCamera.enabled = false;
        // Destroys the outer panel, and contents with it, in this frame; CleanUp then nulls both
        // references so the next Show creates a fresh panel instead of using a destroyed one.
        DestroyImmediate(panel);
        CleanUp();
        this.StopCoroutine("AutoResetShop");
    }

    /// <summary>
    /// Reads the UIPanel that SetupUIWidgets added; message boxes use it as their parent, so it
    /// works only while panel exists.
    /// </summary>
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    public override void BackShow(UIPageManager.UIPage p)
    {
        Show(p);
    }

    /// <summary>
    /// When another page is pushed on top, only contents is destroyed and the shop timer stopped;
    /// panel stays, and BackShow later rebuilds contents through Show.
    /// </summary>
    public override void PushPageHide()
    {
        FakeHiding();
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    private void SetupUIWidgets(GameObject parent)
    {
        // contents doubles as the built flag: a non-null value means every widget below already
        // exists.
        if (contents != null)
            return;

        // panel survives FakeHiding, so it is created only on the first Show or after Hide has
        // nulled it.
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "ExpeditionPVPShopPagePanel";
            panel.AddComponent<UIPanel>();
        }
        contents = NGUITools.AddChild(panel);
        contents.name = "ExpeditionPVPShopPagePanelContents";
        contents.AddComponent<UIPanel>();
        contents.transform.localPosition = new Vector3(0, 0.0f, 0);

        
        // The top bar comes first because SetupItems calls EnterPage, which writes the point total
        // into it; SetupItems in turn assigns widgetCollector, which supplies the talk label and
        // shop arrows used by the steps after it.
        SetupVIPLevelBar();
        SetupItems();

        SetupAniTop();

        // 產生抽卡女孩
        LoadBoardGirl();
        // 設定商店切換功能
        ShopManagerSignUp();

        // The greeting needs GirlAnimation from LoadBoardGirl and the talk label from the item
        // prefab, so it runs last.
        TalkType = (int)TalkEventType.OnPageEnter;
        BoardGirlPlay();
    }

    private void SetupVIPLevelBar()
    {
        if (pvpStoreTop != null)
        {
            Destroy(pvpStoreTop);
            pvpStoreTop = null;
        }

        pvpStoreTop = NGUITools.AddChild(contents, Resources.Load(vipPrefab) as GameObject);
        pvpStoreTop.transform.localPosition = new Vector3(0, 165f, 0);
        pvpStoreTop.GetComponent<PvpStoreTop>().infoSprite.spriteName = "kf_n1_p037";
        // The reset price is the MoreNumTable entry at ResetCount plus one: with no resets yet the
        // label shows entry 1, and after two resets it shows entry 3. OnBtnPush reads the same
        // entry.
        pvpStoreTop.GetComponent<PvpStoreTop>().resetCost.text = string.Format(CommonData.Instance.MoreNumTable.GetMoreNumData((int)MoreNumberType.ExpeditionPvpShopReset)[PlayerData.Instance.pvpShop.ResetCount(PvpShopType.Expedition) + 1].ToString());
        pvpStoreTop.GetComponent<PvpStoreTop>().resetCostSprite.spriteName = "kf_n1_p006";
        pvpStoreTop.GetComponent<PvpStoreTop>().info.text = CommonData.Instance.TranslatedString(5000271);
        pvpStoreTop.GetComponent<PvpStoreTop>().integrationLabel.text = CommonData.Instance.TranslatedString(5000272);


        // Hooks the reset button to the shared OnBtnClicked, which tells it apart from item
        // buttons by comparing the clicked object with resetBtn.
        SetupBtn(pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn, 5000664, "resetBtn");
    }

    /// <summary>
    /// Sets the caption from a translated string and replaces the click handlers with OnBtnClicked;
    /// clearing first drops any handler that the prefab or an earlier setup attached. courseNumber
    /// goes with the page Name to AddCourseButton.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        button.GetComponent<UIButton>().onClick.Clear();
        EventDelegate.Add(button.GetComponent<UIButton>().onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, Name, courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Title bar instance, kept so OnBtnBackPage can slide it out.
    /// </summary>
    private GameObject aniTop;
    private void SetupAniTop()
    {
        // The title bar receives LeavePage and GotoMainPage as its two callbacks.
        UIGeneralTopTitle topframe = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5070037), LeavePage, GotoMainPage);
        aniTop = topframe.gameObject;
        topframe.gameObject.name = "Ani_Top";
    }

    /// <summary>
    /// Plays the exit talk, then waits 45 frames before popping down to the root page and pushing
    /// MainPage, so the exit talk plays before the page goes; leaveCooldown makes a second tap
    /// during that wait do nothing.
    /// </summary>
    private void GotoMainPage()
    {
        if (!leaveCooldown)
        {
            leaveCooldown = true;
            TalkType = (int)TalkEventType.OnPageExit;
            BoardGirlPlay();
            CDaemon.CallAfterFrames(45, () =>
            {
                CourseManager.Instance.NextStepForSendMessage();
                manager.PopPagesTo(0);
                manager.PushPage("MainPage");
            });
        }
    }
    /// <summary>
    /// Every id in RankBattleShopData is looked up, and rows whose Group equals the player's
    /// expedition group, whose Type is 2 and whose Version is above zero are kept in table order.
    /// If the table lists ids A, B and C and only A and C match, ALLData becomes [A, C] and
    /// itemCount becomes 2. The method also refreshes the point label.
    /// </summary>
    private void EnterPage(int to)
    {
        List<int> list = CommonData.Instance.RankBattleShopTable.RankBattleShopData;
        int groupID = PlayerData.Instance.pvpShop.GroupID(PvpShopType.Expedition);
        pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[(int)PvpPointType.FutureGlobal].ToString();
        page = to;
        int temptype = 2;
        int tememp = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(list[i]).Group == groupID && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(list[i]).Type == temptype && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(list[i]).Version > 0)
            {
                all_data.Add(CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(list[i]));
                tememp = i;
            }
        }

        // Snapshot, count, then clear; the order matters because the ALLData setter copies
        // all_data.
        ALLData = all_data.ToArray();
        itemCount = all_data.Count;
        all_data.Clear();
    }

    /// <summary>
    /// Passes the same global IsClickBtn gate as the other buttons, then opens the QA info prefab
    /// under contents at z -600.
    /// </summary>
    void OnQAInfoBtn()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject Store = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            Store.GetComponent<PageQAInfo>().ShowInfo(507010);
            Store.transform.localPosition = Vector3.back * 600f;
        }
    }

    private void ResetPvPPoint()
    {
        pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[(int)PvpPointType.FutureGlobal].ToString();
    }

    private GameObject ExpeditionPvpStorePanel;
    /// <summary>
    /// WidgetsCollector on the item panel prefab. Its collects slots are read by position: 0 scroll
    /// panel, 1 girl parent, 2 talk label, 3 talk button, 4 shop list button, 5 and 6 the left and
    /// right shop arrows. The accessors return null when there is no collector.
    /// </summary>
    private WidgetsCollector widgetCollector;
    GameObject ExpeditionPvpStoreScrollPanel { get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; } }
    /// <summary>
    /// Item widgets created by the scroll panel; widget i shows ALLData[i].
    /// </summary>
    private List<GameObject> ExpeditionpvpStoreItem;
    private void SetupItems()
    {
        TouchScrollPanel.Properties properties = new TouchScrollPanel.Properties();
        properties.Data = new object[0];
        // Each call instantiates a new item panel, so resets destroy the previous
        // ExpeditionPvpStorePanel before calling this.
        ExpeditionPvpStorePanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PvpTypeShopPanel") as GameObject);
        widgetCollector = ExpeditionPvpStorePanel.GetComponent<WidgetsCollector>();

        // These three steps read widgets through widgetCollector, so it is assigned first.
        SetupTalkBtn();
        SetItems_ScrollPanel();
        SetupShopManagerBtn();
    }

    private void SetItems_ScrollPanel()
    {
        // EnterPage runs first so that itemCount and ALLData are current before the scroll panel
        // is sized from them.
        EnterPage(0);
        GameObject objParent = this.ExpeditionPvpStoreScrollPanel.GetComponent<ScrollPanel>().ObjParent;
        // init builds itemCount horizontal widgets from the StoreIntegrateItemV2 prefab; the loop
        // indexes ALLData with the same i, so it relies on the returned list holding no more
        // entries than ALLData.
        ExpeditionpvpStoreItem = this.ExpeditionPvpStoreScrollPanel.GetComponent<ScrollPanel>().init(itemCount, Resources.Load("UILocal/Prefabs/StoreIntegrateItemV2") as GameObject, UIScrollView.Movement.Horizontal, true, false);
        for (int i = 0; i < ExpeditionpvpStoreItem.Count; i++)
        {
            // Clearing before adding leaves OnBtnClicked as the only click handler; OnBtnClicked
            // finds the row through the button's parent, so the button must be a direct child of
            // its StoreIntegrateItemV2.
            ExpeditionpvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
            EventDelegate.Add(ExpeditionpvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);
            MainUIGeneral.AddUIButtonSoundPlayer(ExpeditionpvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree); ;
            ExpeditionpvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().ExpeditionPVPShop = ALLData[i];
            ExpeditionpvpStoreItem[i].name = string.Format("ExpePvpItem_{0}", i);
        }
    }

    /// <summary>
    /// Binds an item through UIButtonMessage instead: the row is stored on the item, and the
    /// message, sound and double-click components are added only while the button has no
    /// UIButtonMessage, so a repeat call on the same widget only swaps the data.
    /// </summary>
    void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        StoreIntegrateItemV2 itemManager = aniItem.GetComponent<StoreIntegrateItemV2>();
        itemManager.ExpeditionPVPShop = data as RankBattleShop;
        if (itemManager.Button.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonMessage(itemManager.Button.gameObject, gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonMessage(itemManager.cardbuttonobj.gameObject, gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);

            MainUIGeneral.AddUIButtonSoundPlayer(itemManager.Button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(itemManager.Button.gameObject);
        }
    }

    /// <summary>
    /// Clears IsPvpPageClickBtn after wt seconds of scaled game time.
    /// </summary>
    IEnumerator ResetPvpBtnStatus(float wt)
    {
        yield return new WaitForSeconds(wt);
        GameApp.Instance.SelfData.IsPvpPageClickBtn = false;
    }

    void IsDraggingOff()
    {
        GameApp.Instance.SelfData.IsDragging = false;
    }

    /// <summary>
    /// Buys a normal-shop item with gold. The price is the MoreNumTable list named by data.Price at
    /// today's count plus one: with two bought today, entry 3 is charged. Too little gold offers
    /// the coin store. Reaching the VIP level's maxCoinPurchase shows a prompt leading to the coin
    /// store if a next VIP row exists, and a plain notice otherwise. Purchase is sent only when
    /// both checks pass, and CheckBuy_normal handles the answer.
    /// </summary>
    void CheckBuy(int id)
    {
        NormalShop data = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
        int boughtToday = PlayerData.Instance.dailyPurchaseCount[data.ID];
        if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price)[boughtToday + 1])
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                CommonData.Instance.TranslatedString(5001111),
                CommonData.Instance.TranslatedString(8000001),
                () =>
                {
                    FakeHiding();
                    manager.PushPage("StoreCoinSelectPage");
                }, CommonData.Instance.TranslatedString(5000661), () =>
                {

                });
            return;
        }

        if (boughtToday >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            var nextData = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
            if (nextData != null)
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                MainUIGeneral.FormatString(8000029),
                CommonData.Instance.TranslatedString(8000023),
                () =>
                {
                    FakeHiding();
                    manager.PushPage("StoreCoinSelectPage");
                }, CommonData.Instance.TranslatedString(5000661), () =>
                 {

                 });
            }
            else if (nextData == null)
            {
                UIMessageBoxInfo uiMessageBoxInfo = new UIMessageBoxInfo();
                uiMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                uiMessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000686);
                uiMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(uiMessageBoxInfo, PagePanel, new System.Action[] { null });
            }
        }
        else
        {
            var msgHandler = GameApp.Instance.MsgHandler;
            msgHandler.Purchase(Shop.Normal, data.ID, CheckBuy_normal);
        }
    }

    #region button事件
    /// <summary>
    /// The one click handler for the reset button and every item button; UIButton.current is the
    /// NGUI button whose onClick is firing. The global IsClickBtn flag is set here before
    /// BtnClickCD is called, and while it is set further clicks are ignored.
    /// </summary>
    public void OnBtnClicked()
    {
        GameObject clicked = UIButton.current.gameObject;
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            // OnBtnPush(false) takes the branch that shows the reset confirmation.
            if (clicked == pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn)
            {
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionShopPage, UIButtonRecordTable.buttonName.resetShopItems);
                OnBtnPush(false);
            }
            else
            {
                // The row held by the clicked button's parent item decides what is offered; an
                // item with no row ignores the click.
                RankBattleShop data = clicked.transform.parent.GetComponent<StoreIntegrateItemV2>().ExpeditionPVPShop;
                if (data != null)
                {
                    ExpeditionPVPShopCheck(clicked, data.ID);
                }
            }
        }
    }
    #endregion

    #region 確認是否添加
    /// <PvP商店兌換>
    /// 兌換確認訊息
    /// </summary>
    void ExpeditionPVPShopCheck(GameObject obj,int ID)
    {
        // The confirmation takes its title and price from the item's labels. Its description is
        // the translated Introduction of the card appearance found through a default card for
        // shop.ItemID. Confirming calls ExpeditionPVPShopAdd with the same button and cancelling
        // does nothing; cardPage 4 is passed on to ShowCardpeddler.
        UILabel TitleLabel = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().titleLabel;
        UILabel PriceLabel = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().price;

        List<Card> cardList = new List<Card>();
        foreach (Card card in GameApp.Instance.SelfData.CardAlbum.Values)
        {
            if (card.Info.Type == CardType.General)
            {
                cardList.Add(card);
            }
        }
        
        RankBattleShop shop = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().ExpeditionPVPShop;

        UIMessageBoxInfo uiBoxInfo = new UIMessageBoxInfo();
        uiBoxInfo.title = CommonData.Instance.TranslatedString(5110021);//"確認兌換"
        //兌換商品名稱
        uiBoxInfo.infomation = TitleLabel.text;

        string msg = string.Format(PriceLabel.text);

        Card card1 = MainUIGeneral.GenerateDefaultCard(shop.ItemID, false);
        string infoMsg = null;

        infoMsg = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card1.InfoID].Introduction);
        uiBoxInfo.okString = CommonData.Instance.TranslatedString(5040288);//兌換


        int cardPage = 4;
        UIMessageBox.ShowCardpeddler(uiBoxInfo, PagePanel, cardPage, msg, infoMsg, shop.ItemID,
            () =>
            {
                ExpeditionPVPShopAdd(ID, obj);
            },
            () =>
            {

            }
            );
    }

    /// <PvP商店兌換>
    /// 兌換確認後檢查
    /// </summary>
    void ExpeditionPVPShopAdd(int ID, GameObject src)
    {
        // The price check uses the row that the item holds when the player confirms, while the ID
        // sent with Pvp.Buy is the one read at click time.
        RankBattleShop shop = src.transform.parent.GetComponent<StoreIntegrateItemV2>().ExpeditionPVPShop;
		if (shop != null)
		{
				// Points are checked locally first, so Pvp.Buy is called only when the
				// FutureGlobal total covers shop.Price; an equal total is enough.
				if ( GameApp.Instance.SelfData.pvpPoint[(int)PvpPointType.FutureGlobal] < shop.Price )
            {
                UIMessageBoxInfo uiBoxInfo = new UIMessageBoxInfo();
                uiBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                uiBoxInfo.infomation = MainUIGeneral.FormatString(5070025);
                uiBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(uiBoxInfo, PagePanel, new System.Action[] { null });
            }
            else//購買
            {
					// For both outcomes the callback refreshes the top frame and point label.
					// Success plays the purchase talk and sound and rebinds the items; failure
					// shows an error box on the contents panel.
					Pvp.Buy(PvpShopType.Expedition, ID, (ok, msg) =>
                        { 
						topframe.Refresh();
                        pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[(int)PvpPointType.FutureGlobal].ToString();
                        if (ok)
                        {
                            TalkType = (int)TalkEventType.OnBuyCard;
                            BoardGirlPlay();
                            GameAudioManager.PlaySound("Sound/UI/UI_Cash");
                            tempRefresh();
						}
                        if (!ok)
                        {
                            UIMessageBoxInfo uiBoxInfo = new UIMessageBoxInfo();
                            uiBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                            uiBoxInfo.infomation = MainUIGeneral.FormatString(5001121);
                            uiBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.Show(uiBoxInfo, contents.GetComponent<UIPanel>(), new System.Action[] { null });
                        }
                    });
            }
		}
    }

    /// <summary>
    /// Rebinds every item widget after a purchase. Handlers are cleared and added again, EnterPage
    /// re-filters the table inside the loop, and item i takes ALLData[i] and is renamed
    /// peddlerItem_i. The number of widgets does not change, so this relies on the filtered list
    /// having at least as many rows as there are widgets.
    /// </summary>
    void tempRefresh()
    {
        for (int i = 0; i < ExpeditionpvpStoreItem.Count; i++)
        {
            ExpeditionpvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
            EventDelegate.Add(ExpeditionpvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);
            MainUIGeneral.AddUIButtonSoundPlayer(ExpeditionpvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree); ;
            EnterPage(0);
            ExpeditionpvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().ExpeditionPVPShop = ALLData[i];
            ExpeditionpvpStoreItem[i].name = string.Format("peddlerItem_{0}", i);
        }
    }

    /// <summary>
    /// Reloads the list and the top frame, then rebinds the items through tempRefresh on success,
    /// or shows the shared failure message.
    /// </summary>
    void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
    {
        EnterPage(0);
        topframe.Refresh();
        if (ok)
        {
            tempRefresh();
        }
        else if (!ok)
        {
            UIMessageBoxInfo uiBoxInfo = new UIMessageBoxInfo();
            uiBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
            uiBoxInfo.infomation = MainUIGeneral.FormatString(5001121);
            uiBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(uiBoxInfo, contents.GetComponent<UIPanel>(), new System.Action[] { null });
        }
    }

    /// <summary>
    /// Handles the gold purchase sent by CheckBuy: it refreshes the top frame and reports success
    /// or failure in a message box.
    /// </summary>
    void CheckBuy_normal(bool ok, CJsonValue json, List<Card> cards)
    {
        topframe.Refresh();
        if (ok)
        {
            UIMessageBoxInfo uiBoxInfo = new UIMessageBoxInfo();
            uiBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
            uiBoxInfo.infomation = MainUIGeneral.FormatString(5001120);
            uiBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(uiBoxInfo, PagePanel, new System.Action[] { null });
        }
        else if (!ok)
        {
            UIMessageBoxInfo uiBoxInfo = new UIMessageBoxInfo();
            uiBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
            uiBoxInfo.infomation = MainUIGeneral.FormatString(5001121);
            uiBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(uiBoxInfo, contents.GetComponent<UIPanel>(), new System.Action[] { null });
        }
    }
    #endregion
    /// <summary>
    /// Finds the top frame by its instantiated object name; the buy and reset callbacks call
    /// Refresh on it, so they depend on Start having run.
    /// </summary>
    void Start()
    {
        GameObject topFrameGo = GameObject.Find("TopFrame(Clone)");
        topframe = topFrameGo.GetComponent<TopFrame>();
    }

    // 抽卡女孩 ---------
    private GameObject BoardGirlparent { get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; } }
    private GameObject TalkLabel { get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; } }
    private GameObject TalkBtn { get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; } }

    private GameObject ShopManagerBtn { get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null; } }
    private GameObject ShopToLeftBtn { get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null; } }
    private GameObject ShopToRightBtn { get { return widgetCollector ? widgetCollector.collects[6] as GameObject : null; } }
    private string Model = string.Empty;
    /// <summary>
    /// Animation component added to the girl model. SetPlayAnimation and Update drive it, and clips
    /// are added by name when first needed.
    /// </summary>
    private Animation GirlAnimation;
    private string Motion = string.Empty;
    private string Face = string.Empty;
    /// <summary>
    /// Idle clips: SetPlayAnimation stores entry 0 of the current motion and face lists here, and
    /// Update returns to them whenever no clip is playing.
    /// </summary>
    private string waitMotion = string.Empty;
    private string waitFace = string.Empty;
    // 女孩使用的變數
    private int ShopType = (int)ShopTalkType.Pvp;
    /// <summary>
    /// Filled through ref by ShopTalkTable: GroupID selects the ShopTalkTable row whose motion and
    /// face lists are played, and TalkID selects the ShopTalkTipTable line that is shown.
    /// </summary>
    private int GroupID;
    private float Probability;
    private int Order;
    private int TalkID;
    /// <summary>
    /// Event that BoardGirlPlay reacts to; each caller sets it just before calling BoardGirlPlay.
    /// </summary>
    private int TalkType;
    /// <summary>
    /// Passed by ref only for clicks on the girl, so it keeps whatever GetRandomTalk leaves in it
    /// between clicks; every other event resets it to 0.
    /// </summary>
    private int TalkOrder;
    // 不允許連續離開頁面 CD時間
    private bool leaveCooldown;

    /// <summary>
    /// Instantiates the model named in ShopTalkTable row 300101 under contents and scales it by 950
    /// on each axis. It sets the world position, overrides local x with -235, turns the model 145
    /// degrees about y, and moves it and every child to the Character layer. It then adds an
    /// Animation and preloads entry 0 of the row's motion and face lists as looping clips.
    /// </summary>
    public void LoadBoardGirl()
    {
        int modelID = 300101;
        Model = CommonData.Instance.ShopTalkTable.Data[modelID].Model;

        GameObject oModelClone = NGUITools.AddChild(this.contents, Resources.Load("Model/" + Model) as GameObject);
        oModelClone.transform.localScale = new Vector3(950f, 950f, 950f);
        oModelClone.transform.position = new Vector3(-0.78f, -0.94f, 0.7f);
        oModelClone.transform.localPosition = new Vector3(-235f, oModelClone.transform.localPosition.y, oModelClone.transform.localPosition.z);
        oModelClone.transform.localEulerAngles = new Vector3(0, 145f, 0);
        oModelClone.layer = LayerMask.NameToLayer("Character");
        Transform[] AllChildTransforms = oModelClone.GetComponentsInChildren<Transform>();
        for (int i = 0; i < AllChildTransforms.Length; i++)
        {
            AllChildTransforms[i].gameObject.layer = LayerMask.NameToLayer("Character");
        }

        GirlAnimation = oModelClone.AddComponent<Animation>();
        string[] MotionList = CommonData.Instance.ShopTalkTable.Data[modelID].Motion.Split(';');
        AddAnimationClip(MotionList[0], WrapMode.Loop);
        string[] FaceList = CommonData.Instance.ShopTalkTable.Data[modelID].Face.Split(';');
        AddAnimationClip(FaceList[0], WrapMode.Loop);
    }

    private void SetupTalkBtn()
    {
        EventDelegate.Add(TalkBtn.GetComponent<UIButton>().onClick, () =>
        {
            OnTalkClick();
        });
    }

    // 女孩對話
    public void OnTalkClick()
    {
        // Passes the same IsClickBtn gate as the other buttons; a click plays a random talk from
        // the girl and records the tap.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            TalkType = (int)TalkEventType.OnClickGirl;
            BoardGirlPlay();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionShopPage, UIButtonRecordTable.buttonName.boardGirl);
        }
    }
    /// <summary>
    /// Clicks on the girl draw a random talk. Page enter, purchase, page exit and shop reset each
    /// take a fixed talk and reset TalkOrder to 0. Each case then plays the animation group and
    /// writes the tip text; any other TalkType does nothing.
    /// </summary>
    public void BoardGirlPlay()
    {
        switch (TalkType)
        {
            case (int)TalkEventType.OnPageEnter:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case (int)TalkEventType.OnClickGirl:
                CommonData.Instance.ShopTalkTable.GetRandomTalk(ShopType, TalkType, ref TalkID, ref GroupID, ref TalkOrder);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case (int)TalkEventType.OnBuyCard:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case (int)TalkEventType.OnPageExit:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case (int)TalkEventType.OnResetShop:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
        }
    }
    /// <summary>
    /// Motion and face strings are semicolon lists that need at least two entries. Entry 0 becomes
    /// the idle clip for Update, and entry 1 plays now, through Play for the motion and Blend for
    /// the face. CheckClipExist loads missing entries first, and a clip that still cannot be found
    /// is skipped.
    /// </summary>
    private void SetPlayAnimation(int groupID)
    {
        string[] arrayMotion = CommonData.Instance.ShopTalkTable.Data[groupID].Motion.Split(';');
        CheckClipExist(arrayMotion);
        waitMotion = arrayMotion[0];
        if (GirlAnimation.GetClip(arrayMotion[1]) != null)
        {
            GirlAnimation.Play(arrayMotion[1]);
        }

        string[] arrayFace = CommonData.Instance.ShopTalkTable.Data[groupID].Face.Split(';');
        CheckClipExist(arrayFace);
        waitFace = arrayFace[0];
        if (GirlAnimation.GetClip(arrayFace[1]) != null)
        {
            GirlAnimation.Blend(arrayFace[1]);
        }
    }
    /// <summary>
    /// Adds any clip in the list that the Animation lacks; the indexer gives a null state for
    /// unknown names, which tests false. Entry 0 is added looping and later entries with the
    /// default wrap mode, so Update can fall back to idle once they stop.
    /// </summary>
    private void CheckClipExist(string[] motionList)
    {
        for (int i = 0; i < motionList.Length; i++)
        {
            if (!GirlAnimation[motionList[i]])
            {
                if (i == 0)
                    AddAnimationClip(motionList[i], WrapMode.Loop);
                else
                    AddAnimationClip(motionList[i], WrapMode.Default);
            }
        }
    }
    /// <summary>
    /// Looks for the clip in Resources/animation first, then in a streaming-assets bundle;
    /// unloading the bundle with false keeps the loaded clip usable. Empty names and clips already
    /// present are skipped. The clip is copied with Instantiate before its wrapMode is set, so the
    /// shared asset stays unchanged, and the copy is registered under clipName.
    /// </summary>
    private void AddAnimationClip(string clipName, WrapMode wrapMode)
    {
        AnimationClip clip = null;
        if (!string.IsNullOrEmpty(clipName) && GirlAnimation.GetClip(clipName) == null)
        {
            clip = Resources.Load("animation/" + clipName) as AnimationClip;
            if (clip == null)
            {
                AssetBundle temp = ReadAssetFile.GetRawFromStreamingAssets(clipName);
                if (temp != null)
                {
                    clip = temp.Load(clipName) as AnimationClip;
                    temp.Unload(false);
                }
            }
        }
        if (clip != null)
        {
            clip = UnityEngine.Object.Instantiate(clip) as AnimationClip;
            clip.wrapMode = wrapMode;
            GirlAnimation.AddClip(clip, clipName);
        }
    }
    /// <summary>
    /// Returns the girl to her idle motion and face whenever nothing is playing; until the first
    /// BoardGirlPlay sets waitMotion, nothing is played here.
    /// </summary>
    void Update()
    {
        if (GirlAnimation != null && !GirlAnimation.isPlaying && waitMotion != string.Empty)
        {
            GirlAnimation.Play(waitMotion);
            GirlAnimation.Blend(waitFace);
        }
    }

    // <PvP商店兌換> 
    // 自動刷新商店
    private IEnumerator AutoResetShop()
    {
        // Checks the expedition countdown every 3 seconds. Once it is no longer positive, the
        // coroutine requests a reset with false and on success rebuilds the item panel and top bar
        // as OnBtnPushUrged does, but with no talk or sound. It ends after that one attempt, so
        // another automatic reset needs another Show.
        while (PlayerData.Instance.pvpShop.Countdown(PvpShopType.Expedition).TotalSeconds > 0)
        {
            yield return new WaitForSeconds(3f);
        }

        Pvp.ResetShop(PvpShopType.Expedition, false, (ok, msg) =>
        {
            if (ok)
            {
                if (ExpeditionPvpStorePanel)
                {
                    Destroy(ExpeditionPvpStorePanel.gameObject);
                }
                topframe.Refresh();
                SetupVIPLevelBar();
                SetupItems();
                EnterPage(0);
            }
        });
    }

    /// <summary>
    /// Only the left branch has a body. It slides the title bar up 70 units and the top bar to x
    /// -1024 over 0.2 seconds, starts a tween for each of the six Btn entries, and calls LeavePage
    /// after 0.4 seconds.
    /// </summary>
    private void OnBtnBackPage(bool isLeft)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (isLeft)
            {
                TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 70, aniTop.transform.localPosition.z));
                TweenPosition.Begin(pvpStoreTop, 0.2f, new Vector3(-1024f, 85f, 0f));
                for (int i = 0; i < 6; i++)
                {
                    StartCoroutine(DelayTweenPos(i));
                }
                Invoke("LeavePage", 0.4f);
            }
            
        }
            
    }
    /// <summary>
    /// Entries 0 to 2 (i / 3 == 0) slide to x -1136 and entries 3 to 5 to x 1136 over 0.2 seconds;
    /// each tween starts before the wait, so all six begin in the same frame.
    /// </summary>
    private System.Collections.IEnumerator DelayTweenPos(int i)
    {
        if (i / 3 == 0)
        {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-1136, Btn[i].transform.localPosition.y, 0f));
        }
        else
        {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(1136, Btn[i].transform.localPosition.y, 0f));
        }
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Unlike GotoMainPage, this sends the course step at once and waits 45 frames only for the
    /// page change. A page opened from the shop manager pops to the root and pushes MainPage;
    /// otherwise only this page is popped. contents is destroyed in both cases, and fromShopManager
    /// is cleared afterwards.
    /// </summary>
    private void LeavePage()
    {
        if (!leaveCooldown)
        {
            leaveCooldown = true;
            CourseManager.Instance.NextStepForSendMessage();
            TalkType = (int)TalkEventType.OnPageExit;
            BoardGirlPlay();
            CDaemon.CallAfterFrames(45, () =>
            {
                if (!ShopManager.Instance.fromShopManager)
                {
                    FakeHiding();
                    manager.PopPage();
                }
                else if (ShopManager.Instance.fromShopManager)
                {
                    FakeHiding();
                    manager.PopPagesTo(0);
                    manager.PushPage("MainPage");
                }
                 ShopManager.Instance.fromShopManager = false;
            });
        }
    }

    /// <summary>
    /// FakeHiding runs before the coin page is pushed, so returning through BackShow rebuilds
    /// contents and restarts the shop timer.
    /// </summary>
    private void CoinBuy()
    {
        FakeHiding();
        manager.PushPage("StoreCoinSelectPage");
    }

    /// <summary>
    /// Only the false branch has a body. It shows the next reset number and its gold cost, both
    /// taken at ResetCount plus one: after two resets the message names reset 3 and the cost is
    /// entry 3. Confirming checks gold again; it sends the player to the coin store if the cost is
    /// higher, and otherwise resets through OnBtnPushUrged.
    /// </summary>
    private void OnBtnPush(bool isRight)
    {
        if (!isRight)
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
     string.Format(MainUIGeneral.FormatString(8000004), (PlayerData.Instance.pvpShop.ResetCount(PvpShopType.Expedition) + 1).ToString()) + "\n\n" + CommonData.Instance.TranslatedString(8000002) + string.Format(MainUIGeneral.FormatString(8000007), CommonData.Instance.MoreNumTable.GetMoreNumData((int)MoreNumberType.ExpeditionPvpShopReset)[PlayerData.Instance.pvpShop.ResetCount(PvpShopType.Expedition) + 1].ToString()),
     CommonData.Instance.TranslatedString(5000660),
     () => {
         
         // Only a cost strictly above the player's gold is refused; equal gold is enough.
         if (CommonData.Instance.MoreNumTable.GetMoreNumData((int)MoreNumberType.ExpeditionPvpShopReset)[PlayerData.Instance.pvpShop.ResetCount(PvpShopType.Expedition) + 1] > GameApp.Instance.SelfData.GoldCoin)
         {
             UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
              CommonData.Instance.TranslatedString(5001111),
              CommonData.Instance.TranslatedString(8000001),
              ()=> {
                  CoinBuy();
              }, CommonData.Instance.TranslatedString(5000661), ()=> {

              });
             return;
         }
         else
         {
             OnBtnPushUrged();
         }
     },
     CommonData.Instance.TranslatedString(5000661),
     ()=> {

     });
        }

    }

    private void OnBtnPushUrged()
    {
        // Requests a reset with true. The point label is refreshed for either outcome. On success
        // the old item panel is destroyed, the top bar and items are rebuilt, the reset talk plays
        // and the list is reloaded; on failure the shared failure box is shown.
        Pvp.ResetShop(PvpShopType.Expedition, true, (ok, msg) =>
        {
            pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[(int)PvpPointType.FutureGlobal].ToString();
            if (ok)
            {
                GameAudioManager.PlaySound("Sound/UI/UI_Cash");
                if (ExpeditionPvpStorePanel)
                {
                    Destroy(ExpeditionPvpStorePanel.gameObject);
                }
                topframe.Refresh();
                SetupVIPLevelBar();
                SetupItems();
                TalkType = (int)TalkEventType.OnResetShop;
                BoardGirlPlay();
                EnterPage(0);
            }
            else if (!ok)
            {
                UIMessageBoxInfo uiBoxInfo = new UIMessageBoxInfo();
                uiBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                uiBoxInfo.infomation = MainUIGeneral.FormatString(5001121);
                uiBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(uiBoxInfo, contents.GetComponent<UIPanel>(), new System.Action[] { null });
            }
        });
    }
    /// <summary>
    /// Like CoinBuy, but it also calls HideBottomButtons(false) before pushing the coin page.
    /// </summary>
    private void EnterBuyGoldPage()
    {
        FakeHiding();
        Main.Instance.HideBottomButtons(false);
        manager.PushPage("StoreCoinSelectPage");
    }

    /// <summary>
    /// Applies the same filter as EnterPage, but updates neither the point label nor itemCount.
    /// </summary>
    private void PushUrged(int to)
    {
        int groupID = PlayerData.Instance.pvpShop.GroupID(PvpShopType.Expedition);
        page = to;
        List<int> list = CommonData.Instance.RankBattleShopTable.RankBattleShopData;
        int temptype = 2;
        int tememp = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(list[i]).Group == groupID && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(list[i]).Type == temptype && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(list[i]).Version > 0)
            {
                all_data.Add(CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(list[i]));
                tememp = i;
            }
        }

        ALLData = all_data.ToArray();
        all_data.Clear();

    }

    #region ===== 環狀商店管理 =====
    /// <summary>
    /// Registers this page with ShopManager and loads the available shops; with fewer than two
    /// there is nothing to cycle to, so both arrows are hidden.
    /// </summary>
    private void ShopManagerSignUp()
    {
        ShopManager.Instance.ShopPageName = "ExpeditionPVPShopPage";
        ShopManager.Instance.GetAvailableShop();

        if (ShopManager.Instance.AvailableShopList.Count < 2)
        {
            ShopToLeftBtn.SetActive(false);
            ShopToRightBtn.SetActive(false);
        }
    }

    /// <summary>
    /// Wires the shop list button and the two arrows. SetupItems runs it on each new item panel, so
    /// each set of handlers belongs to a freshly instantiated prefab.
    /// </summary>
    private void SetupShopManagerBtn()
    {
        ShopManagerBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5002701);
        EventDelegate.Add(ShopManagerBtn.GetComponent<UIButton>().onClick, OnShopManagerClick);

        EventDelegate.Add(ShopToLeftBtn.GetComponent<UIButton>().onClick, OnShopToLeftClick);
        EventDelegate.Add(ShopToRightBtn.GetComponent<UIButton>().onClick, OnShopToRightClick);
    }

    private void OnShopManagerClick()
    {
        // Opens the shop list at z -50 and moves it and all its children to the Default layer
        // before init.
        GameObject shopList = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ShopList") as GameObject);
        shopList.transform.localPosition = Vector3.back * 50f;
        shopList.layer = LayerMask.NameToLayer("Default");
        Transform[] allChildTransforms = shopList.GetComponentsInChildren<Transform>();
        for (int i = 0; i < allChildTransforms.Length; i++)
        {
            allChildTransforms[i].gameObject.layer = LayerMask.NameToLayer("Default");
        }
        shopList.GetComponent<ShopList>().init();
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

    /// <summary>
    /// The timer is stopped, contents is destroyed at once and its reference nulled, so the next
    /// SetupUIWidgets rebuilds every widget while the outer panel is kept.
    /// </summary>
    void FakeHiding()
    {
        this.StopCoroutine("AutoResetShop");
        DestroyImmediate(contents);
        CleanPart();
    }
    private void CleanPart()
    {
        contents = null;
    }
    /// <summary>
    /// Nulls both contents and panel, so the next SetupUIWidgets creates both again.
    /// </summary>
    void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    private void OnDestroy()
    {
        CleanUp();
        MRelease.ClearAllObjectPoint(this);
    }
}
