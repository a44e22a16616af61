/*
 * Runs the ranked-battle PvP point shop page: it builds a UI under a persistent panel, lists the
 * purchasable entries, buys them with PvP points, resets the shop for gold, and drives an animated
 * shop-girl model that speaks on enter, talk, purchase, reset and exit. Show builds the content
 * tree through SetupUIWidgets, which creates the top bar, the item scroll list, the title bar, the
 * model and the shop-switch arrows, in that order, then starts the AutoResetShop coroutine.
 * Purchases and resets go through asynchronous Pvp calls whose callbacks refresh the top frame and
 * the points label, and rebuild the list when the call succeeds. FakeHiding destroys only the
 * contents, so the next Show rebuilds them, while Hide also destroys the outer panel. The
 * leaveCooldown flag is shared by both exit paths and is cleared on each Show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;


public class PvpStorePage : UIPageManager.UIPage
{
	/// <summary>
	/// Resources path of the top bar prefab, which holds the reset button, reset cost, points value
	/// and info labels.
	/// </summary>
	private string vipPrefab = "UILocal/Prefabs/PvpStoreTop";
    public AnimationCurve	aniCurve;
    /// <summary>
    /// Starts as an empty array so ALLData can be indexed safely before the first EnterPage call.
    /// </summary>
    private Game.RankBattleShop[] AllData = new Game.RankBattleShop[0];
    /// <summary>
    /// Scratch list that EnterPage fills while filtering and then clears after copying it into
    /// AllData.
    /// </summary>
    private List<Game.RankBattleShop> all_data = new List<Game.RankBattleShop>();

    private GameObject pvpStoreTop;
    private GameObject panel;
    private GameObject contents;
    private UIPageManager manager;
    private TopFrame topframe;

    private TouchScrollPanel itemPanel;
    private GameObject leftArrow;
    private GameObject rightArrow;
    private GameObject[] Btn;

    private int page = 0;
    private int itemCount;

    private GameObject pvpStorePanel;
    private WidgetsCollector widgetCollector;                     //widget 收集器
    private List<GameObject> pvpStoreItem;

    //========== 看板娘 ==========
    //物件
    private string Model = string.Empty;
    private string Motion = string.Empty;
    private string Face = string.Empty;
    /// <summary>
    /// Idle motion and face clip names: Update switches back to these whenever no clip is playing.
    /// </summary>
    private string waitMotion = string.Empty;
    private string waitFace = string.Empty;
    //動畫
    private Animation GirlAnimation;
    //NPC對話規則
    private int GroupID = 0;
    private float Probability = 0f;
    private int Order = 0;
    //NPC對話輸出
    private int ShopType = (int)Talk.TalkType.PvP;
    private int TalkID;
    private int TalkType;
    /// <summary>
    /// Passed by ref to GetRandomTalk, so it carries over from one talk click to the next; each
    /// fixed-talk case resets it to 0.
    /// </summary>
    private int TalkOrder;
    //返回回主頁鎖點
    bool leaveCooldown;
    private int m_iCamp;

    private GameObject aniTop;

    private int PlayerBagSize
    {
        get
        {
            return GameApp.Instance.SelfData.CardCapacity;
        }
    }
    /// <summary>
    /// Holds the latest filtered shop entries; index i belongs to scroll item i. Setting it copies
    /// the scratch list all_data, so EnterPage sets it before clearing that list.
    /// </summary>
    public RankBattleShop[] ALLData
    {
        get
        {
            return AllData;
        }
        set
        {
            AllData = all_data.ToArray();
        }
    }
    /// <summary>
    /// Key that UIPageManager uses for this page.
    /// </summary>
    public override string Name 
    { get { return "PvpStorePage"; } }

    // shown
    public override void Show(UIPageManager.UIPage p)
    {
        // Swaps the shared top frame into shop mode: goods bar and buy button hidden, model camera
        // on, info camera off. Hide restores each of these.
        Main.Instance.topFrame.PushTopObj();
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(false);
        Main.Instance.topFrame.goodsBuy.SetActive(false);
		Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.modelCamera.enabled = true;
        leaveCooldown = false;

        SetupUIWidgets(p.PagePanel.gameObject);
        // EnterPage fills ALLData and itemCount from the shop table; SetupUIWidgets has already
        // done this when it built new contents.
        if(itemPanel != null)
            EnterPage(itemPanel.Page);
        else
            EnterPage(0);
		// Stops any running instance first so that repeated Show calls never leave two reset
		// pollers running.
		StopCoroutine("AutoResetShop");
        StartCoroutine("AutoResetShop");
    }

    // hidden
    public override void Hide()
    {
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
        Main.Instance.topFrame.goodsBuy.SetActive(true);
        Main.Instance.topFrame.infomodelcamera.enabled = true;
        Main.Instance.topFrame.modelCamera.enabled = false;
        // Unlike FakeHiding, this destroys the outer panel as well, so the next Show builds both
        // the panel and the contents again.
        Object.DestroyImmediate(panel);
        CleanUp();
        StopCoroutine("AutoResetShop");
    }

    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    public override void BackShow(UIPageManager.UIPage p)
    {
        // Returning to this page runs the same setup as a first show.
        Show(p);
    }
    public override void PushPageHide()
    {
       
        // Pushing another page on top tears down the contents but keeps the panel, so BackShow
        // rebuilds into the same panel.
        FakeHiding();
    }
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    //--  Content UIWidget
    private void SetupUIWidgets(GameObject parent)
    {
        // Contents still exist after a plain re-show, so nothing is rebuilt; FakeHiding and
        // CleanPart set contents to null so that the next call builds again.
        if (contents != null)
        {
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "PvpStorePagePanel";
            panel.AddComponent<UIPanel>();
        }

        //  Contents
        contents = NGUITools.AddChild(panel);
        contents.name = "PvpStorePagePanelContents";
        contents.AddComponent<UIPanel>();
        contents.transform.localPosition = Vector3.zero;

        // PvpStore title bar

        SetupVIPLevelBar();
        SetupItems();
        SetupAniTop();

        LoadBoardGirl();
        ShopManagerSignUp();
        TalkType = (int)Talk.Opportunity.Enter;
        
        BoardGirlPlay();
    }

    /// <summary>
    /// Also used to rebuild after a shop reset, so any old bar is destroyed first to avoid stacking
    /// two of them.
    /// </summary>
    private void SetupVIPLevelBar()
    {
        if (pvpStoreTop != null)
        {
            Destroy(pvpStoreTop);
            pvpStoreTop = null;
        }

        pvpStoreTop = NGUITools.AddChild(contents, Resources.Load(vipPrefab) as GameObject);
        pvpStoreTop.transform.localPosition = new Vector3(0f, 165f, 0f);

        pvpStoreTop.GetComponent<PvpStoreTop>().infoSprite.spriteName = "kf_n1_p037_2";
        // Shows the price of the next reset: the cost list is indexed by reset count plus one, so
        // after two resets today it shows entry 3. OnBtnPush reads the same entry.
        pvpStoreTop.GetComponent<PvpStoreTop>().resetCost.text = string.Format(CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[PlayerData.Instance.pvpShop.ResetCount(Pvp.PvpShopType.RankBattle) + 1].ToString());
        pvpStoreTop.GetComponent<PvpStoreTop>().resetCostSprite.spriteName = "kf_n1_p006";
        pvpStoreTop.GetComponent<PvpStoreTop>().info.text = CommonData.Instance.TranslatedString(5000271);
        pvpStoreTop.GetComponent<PvpStoreTop>().integrationLabel.text = CommonData.Instance.TranslatedString(5000272);

        SetupBtn(pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn, 5000664, "resetBtn");
    }

    /// <summary>
    /// Labels a button and wires it to OnBtnClicked, clearing onClick first so that a rebuilt bar
    /// never fires the handler twice; it also adds the course-guide hook under the given name, a
    /// click sound and a double-click preventer.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        button.GetComponent<UIButton>().onClick.Clear();
        EventDelegate.Add(button.GetComponent<UIButton>().onClick,
            new EventDelegate.Callback(OnBtnClicked));
        MainUIGeneral.AddCourseButton(button, "PvpStorePage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);   
    }

    private void SetupAniTop()
    {
		// The title bar's back button runs LeavePage and its home button runs GotoMainPage; both
		// pass through the leaveCooldown guard.
		UIGeneralTopTitle aniObj = UIGeneralTopTitle.ShowTop (contents,
		                                                        CommonData.Instance.TranslatedString (5000255),
                                                                new UIGeneralTopTitle.btnCallBack(LeavePage),
		                                                        new UIGeneralTopTitle.btnCallBack(GotoMainPage));
        aniTop = aniObj.gameObject;
        aniObj.gameObject.name = "Ani_Top";

        Main.Instance.topFrame.topObj.transform.localPosition= PvpRankBattlePage.ReSetTopObjPos;
    }

    /// <summary>
    /// Plays the exit talk, then waits 45 frames so it can be seen before the page stack is reset
    /// to MainPage. The course step is sent inside the delay, while LeavePage sends it before the
    /// delay.
    /// </summary>
    private void GotoMainPage()
    {
        // last step courses sent out message
        if (!leaveCooldown)
        {
            leaveCooldown = true;
            TalkType = (int)Talk.Opportunity.Exit;
            BoardGirlPlay();
            CDaemon.CallAfterFrames(45, delegate()
            {
                CourseManager.Instance.NextStepForSendMessage();
                manager.PopPagesTo(0);
                manager.PushPage("MainPage");
            });

        }
    }

    private void OnQAInfoBtn()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

            GameObject aQAInfoPage = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            aQAInfoPage.GetComponent<PageQAInfo>().ShowInfo((int)QuestionMark.PvpShopPage, false);
            aQAInfoPage.transform.localPosition = Vector3.back * 600f;
        }
    }

    private void OnBackPage()
    {
        OnBtnBackPage(true);
    }

    /// <summary>
    /// Filters the shop table to rows in the player's current ranked-battle shop group, of Gold
    /// type, with Version above 0. For example, with group 2, a row in group 2 with Version 1 is
    /// kept and one with Version 0 is dropped. The result is stored in ALLData, itemCount is set to
    /// the number of rows kept, and the scratch list is cleared so the next call starts empty. The
    /// `to` argument only sets page.
    /// </summary>
    private void EnterPage(int to)
    {
        List<int> allPvpShopItems = CommonData.Instance.RankBattleShopTable.RankBattleShopData;
        int StoreGroup = PlayerData.Instance.pvpShop.GroupID(Pvp.PvpShopType.RankBattle);

        // pvpPoint[1] is the balance this page shows and spends; RankBattleShopAdd compares it
        // with the price of an entry.
        pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[1].ToString();
        page = to;
        int Type = (int)RankBattleShopType.Gold;
        int iMax = 0;
        for (int i = 0; i < allPvpShopItems.Count; i++)
        {
            if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(allPvpShopItems[i]).Group == StoreGroup && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(allPvpShopItems[i]).Type == Type && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(allPvpShopItems[i]).Version > 0)
            {
                all_data.Add(CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(allPvpShopItems[i]));
                iMax = i;
            }
        }
        ALLData = all_data.ToArray();
        itemCount = all_data.Count;
        all_data.Clear();
    }

	private void ResetPvPPoint()
	{
		pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[1].ToString();
	}

    /// <summary>
    /// Builds the shop panel prefab and takes its WidgetsCollector, which every widget accessor
    /// property reads; the talk, list and shop-manager setups that follow all depend on it.
    /// </summary>
    private void SetupItems()
    {
        TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();
        prop.Data = new object[] 
        { };
        pvpStorePanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PvpTypeShopPanel") as GameObject);
        widgetCollector = pvpStorePanel.GetComponent<WidgetsCollector>();

        SetupTalkBtn();
        SetItems_ScrollPanel();
        SetupShopManagerBtn();
    }

    /// <summary>
    /// Calls EnterPage first so that itemCount and ALLData are current before the scroll panel
    /// creates one item per entry; item i is then bound to ALLData[i].
    /// </summary>
    private void SetItems_ScrollPanel()
    {
        EnterPage(0);
        GameObject itemPanelObj = PvpStoreScrollPanel.GetComponent<ScrollPanel>().ObjParent;
        pvpStoreItem = PvpStoreScrollPanel.GetComponent<ScrollPanel>().init(itemCount,
            Resources.Load("UILocal/Prefabs/StoreIntegrateItemV2") as GameObject,
            UIScrollView.Movement.Horizontal,
            true,
            false);

        for (int i = 0; i < pvpStoreItem.Count; i++)
        {
            // onClick is cleared before adding so that a rebuilt item never gets a second
            // OnBtnClicked handler.
            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
            EventDelegate.Add(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick,
                new EventDelegate.Callback(OnBtnClicked));
            MainUIGeneral.AddUIButtonSoundPlayer(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree);

            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().RankBattleShop = ALLData[i];
            pvpStoreItem[i].name = string.Format("pvpItem_{0}", i);
        }
        
    }

    private void MakeItem(GameObject aniItem, System.Object data, string callbackAdapter)
    {
        StoreIntegrateItemV2 item = aniItem.GetComponent<StoreIntegrateItemV2>();
        item.RankBattleShop = data as Game.RankBattleShop;
        if (item.Button.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonMessage(item.Button.gameObject, base.gameObject, callbackAdapter, 
                UIButtonMessage.Trigger.OnClick);

            MainUIGeneral.AddUIButtonMessage(item.cardbuttonobj.gameObject, base.gameObject, callbackAdapter, 
                UIButtonMessage.Trigger.OnClick);

            MainUIGeneral.AddUIButtonSoundPlayer(item.Button.gameObject, MainUIGeneral.SoundAgree);

            MainUIGeneral.AddDoubleClickPreventer(item.Button.gameObject);   
        }
    }

    private IEnumerator ResetPvpBtnStatus(float wt)
    {
        yield return new WaitForSeconds(wt);
        GameApp.Instance.SelfData.IsPvpPageClickBtn = false;
    }

    /// <summary>
    /// Returns the model to its idle loop: after a one-shot motion from SetPlayAnimation finishes,
    /// this plays waitMotion and blends waitFace again. Nothing happens until waitMotion is set.
    /// </summary>
    private void Update()
    {
        if (GirlAnimation != null)
        {
            if (!GirlAnimation.isPlaying && waitMotion != string.Empty)
            {
                GirlAnimation.Play(waitMotion);
                GirlAnimation.Blend(waitFace);
            }
        } 
    }

    private void IsDraggingOff()
    {
        GameApp.Instance.SelfData.IsDragging = false;
    }

    private void CheckBuy(int id)
    {
        NormalShop item = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
        int bought = PlayerData.Instance.dailyPurchaseCount[item.ID];

        if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(item.Price)[bought + 1])
        {        
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                              CommonData.Instance.TranslatedString(5001111),
                              CommonData.Instance.TranslatedString(8000001),
                              delegate() {
                                FakeHiding();
                                manager.PushPage("StoreCoinSelectPage");
                            }, 
                              CommonData.Instance.TranslatedString(5000661), delegate () { });
        }
        else
            if (bought >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
            {
                VipEntry nextVip = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
                if (nextVip != null)
                {
                    UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                                      MainUIGeneral.FormatString(8000029),
                                      CommonData.Instance.TranslatedString(8000023), delegate() {
                                        FakeHiding();
                                        manager.PushPage("StoreCoinSelectPage");
                                    }, 
                                      CommonData.Instance.TranslatedString(5000661), delegate () { });
                }
                else
                    if (nextVip == null)
                    {
                        UIMessageBoxInfo infoLast = new UIMessageBoxInfo();
                        infoLast.title = CommonData.Instance.TranslatedString(5000031);
                        infoLast.infomation = CommonData.Instance.TranslatedString(5000686);
                        infoLast.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(infoLast, PagePanel, null);
                    }
            }
            else
            {
                MessageHandler handler = GameApp.Instance.MsgHandler;
                handler.Purchase(Shop.Normal, item.ID, CheckBuy_normal);
            }
    }

    //--  button message callback

    public void OnBtnClicked()
    {
        GameObject button = UIButton.current.gameObject;

        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            if (button == pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn)
            {
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PvpShopPage, UIButtonRecordTable.buttonName.resetShopItems, false);
                OnBtnPush(false);
            }
            else
            {
                // Item buttons are children of the item prefab, so the entry is read from the
                // StoreIntegrateItemV2 on the parent; a row with no bound entry does nothing.
                RankBattleShop shop = button.transform.parent.GetComponent<StoreIntegrateItemV2>().RankBattleShop;
                if (shop != null)
                {
                    RankBattleShopCheck(button, shop.ID);
                }
            }
        }
    }

    /// <summary>
    /// Opens the purchase confirmation, built from the item's title and price labels and the
    /// introduction text of a default card made from the entry's ItemID. Confirming calls
    /// RankBattleShopAdd with the same button and ID.
    /// </summary>
    private void RankBattleShopCheck(GameObject obj,int ID)
    {
        UILabel title = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().titleLabel;
        UILabel price = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().price;

        List<Card> havingcards = new List<Card>();
        foreach (Card card in GameApp.Instance.SelfData.CardAlbum.Values)
        {
            if (card.Info.Type == (int)CardType.General)
            {
                havingcards.Add(card);
            }
        }

        RankBattleShop item = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().RankBattleShop;

        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = CommonData.Instance.TranslatedString(5110021);
        info.infomation = title.text;
        string temp = string.Format(price.text);
        Card card_1 = MainUIGeneral.GenerateDefaultCard(item.ItemID);
        string fullinfostring = null;
        fullinfostring = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card_1.InfoID].Introduction);
        info.okString = CommonData.Instance.TranslatedString(5040288);
        int showtype = 3;
        UIMessageBox.ShowCardpeddler(info, PagePanel, showtype,
                              temp, fullinfostring, item.ItemID,
                          delegate () { RankBattleShopAdd(ID, obj); }, 
                          delegate () { });
    }

    /// <summary>
    /// Checks the points balance locally first, so a purchase the player cannot afford shows a
    /// message without any request. Otherwise it calls Pvp.Buy. Its callback refreshes the top
    /// frame and the points label whatever the outcome; on success it plays the purchase talk and
    /// sound and rebinds the items, and on failure it shows the generic error box.
    /// </summary>
    private void RankBattleShopAdd(int ID, GameObject src)
    {
        RankBattleShop item = src.transform.parent.GetComponent<StoreIntegrateItemV2>().RankBattleShop;
        if (GameApp.Instance.SelfData.pvpPoint[1] < item.Price)
        {
            UIMessageBoxInfo info1 = new UIMessageBoxInfo();
            info1.title = CommonData.Instance.TranslatedString(5000031);
            info1.infomation = MainUIGeneral.FormatString(5000274);
            info1.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info1, PagePanel, null);
        }
        else
        {
            Pvp.Buy(Pvp.PvpShopType.RankBattle, ID, (bool ok, string msg) =>
            {
                topframe.Refresh();
                pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[1].ToString();
                if (ok)
                {
                    TalkType = (int)Talk.Opportunity.Afford;
                    BoardGirlPlay();
                    GameAudioManager.PlaySound("Sound/UI/UI_Cash");
                    tempRefresh();
                }
                
                if(!ok)
                {
                    UIMessageBoxInfo infoCharacter = new UIMessageBoxInfo();
                    infoCharacter.title = CommonData.Instance.TranslatedString(5000031);
                    infoCharacter.infomation = MainUIGeneral.FormatString(5001121);
                    infoCharacter.okString = CommonData.Instance.TranslatedString(5000014);
                    UIMessageBox.Show(infoCharacter, contents.GetComponent<UIPanel>(), null);
                }
            });
        }
    }
    /// <summary>
    /// Rebinds each existing item row after a purchase: its click handler is replaced, then
    /// EnterPage runs again and the row is bound to ALLData at its index. The number of rows is not
    /// changed here.
    /// </summary>
    private void tempRefresh()
    {
        for (int i = 0; i < pvpStoreItem.Count; i++)
        {
            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
            EventDelegate.Add(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick,
                new EventDelegate.Callback(OnBtnClicked));
            MainUIGeneral.AddUIButtonSoundPlayer(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree);
            EnterPage(0);
            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().RankBattleShop = ALLData[i];
            pvpStoreItem[i].name = string.Format("peddlerItem_{0}", i);
        }
    }

    private void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
    {
        EnterPage(0);
        topframe.Refresh();
        
        if (ok)
        {
            tempRefresh();
        }
        
        if(!ok)
        {
            UIMessageBoxInfo infoCharacter = new UIMessageBoxInfo();
            infoCharacter.title = CommonData.Instance.TranslatedString(5000031);
            infoCharacter.infomation = MainUIGeneral.FormatString(5001121);
            infoCharacter.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(infoCharacter, contents.GetComponent<UIPanel>(), null);
        }
    }
    private void CheckBuy_normal(bool ok, CJsonValue json, List<Card> cards)
    {
        topframe.Refresh();

        if (ok)
        {
            UIMessageBoxInfo infonormal = new UIMessageBoxInfo();
            infonormal.title = CommonData.Instance.TranslatedString(5000031);
            infonormal.infomation = MainUIGeneral.FormatString(5001120);
            infonormal.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(infonormal, PagePanel, null);
        }
        
        if(!ok)
        {
            UIMessageBoxInfo infoCharacter = new UIMessageBoxInfo();
            infoCharacter.title = CommonData.Instance.TranslatedString(5000031);
            infoCharacter.infomation = MainUIGeneral.FormatString(5001121);
            infoCharacter.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(infoCharacter, contents.GetComponent<UIPanel>(), null);
        }
    }

    //--  magic method
    private void Start()
    {
        topframe 	= GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
    }
    /// <summary>
    /// Polls every 3 seconds until the shop countdown reaches zero, then asks for a reset with the
    /// flag false, unlike the flag true sent by the paid reset in OnBtnPushUrged. It runs once per
    /// start; Show starts it again.
    /// </summary>
    private IEnumerator AutoResetShop()
    {
        while(PlayerData.Instance.pvpShop.Countdown(Pvp.PvpShopType.RankBattle).TotalSeconds > 0)
        {
            yield return new WaitForSeconds(3);
        }
        Pvp.ResetShop(Pvp.PvpShopType.RankBattle, false, (ok,msg) => {
            // The contents null check drops a reply that arrives after FakeHiding has torn the
            // page down. On success the old list panel is destroyed and the bar and list are
            // rebuilt, bar first.
            if(ok && contents != null)
            {
                if(pvpStorePanel)
                {
                    Destroy(pvpStorePanel.gameObject);
                }
                topframe.Refresh();
                SetupVIPLevelBar();
                SetupItems();
                EnterPage(0);
            }
        });
    }
    #region =============== 離開PVP商店頁 ===============

    void OnBtnBackPage( bool isLeft )
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            if( isLeft )
            {
                TweenPosition.Begin( aniTop, 0.2f, new Vector3( aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 70f, aniTop.transform.localPosition.z ) );
                TweenPosition.Begin( pvpStoreTop, 0.2f, new Vector3( -1024f, 85f, 0f ) );
                for( int i = 0; i < 6; i++ )
                    StartCoroutine( DelayTweenPos( i ) );

                Invoke( "LeavePage", 0.4f );
            }
        }
    }

    private IEnumerator DelayTweenPos( int i )
    {
        if( i / 3 == 0 )
            TweenPosition.Begin( Btn[i], 0.2f, new Vector3( -1136f, Btn[i].transform.localPosition.y, 0f ) );
        else
            TweenPosition.Begin( Btn[i], 0.2f, new Vector3( 1136f, Btn[i].transform.localPosition.y, 0f ) );
        yield return new WaitForSeconds( 0.1f );
    }

    /// <summary>
    /// The back-button exit: it plays the exit talk and then, after 45 frames, either pops one page
    /// or, when the page was opened from the shop manager, returns to MainPage. fromShopManager is
    /// cleared afterward so the next visit starts from the default.
    /// </summary>
    void LeavePage()
    {
        if(!leaveCooldown)
        {
            leaveCooldown = true;
            CourseManager.Instance.NextStepForSendMessage ();
            TalkType = (int)Talk.Opportunity.Exit;
            BoardGirlPlay();
            CDaemon.CallAfterFrames(45, delegate()
            {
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
    #endregion

    /// <summary>
    /// Tears down the contents before opening the coin page so that coming back rebuilds them.
    /// </summary>
    private void CoinBuy()
    {
        FakeHiding();
        manager.PushPage("StoreCoinSelectPage");
    }
    #region =============== 重置商店 ===============
    /// <summary>
    /// Only the false path does anything. The dialog shows the next reset number (reset count plus
    /// one, so "2" after one reset) and its cost from the same list used in SetupVIPLevelBar.
    /// </summary>
    void OnBtnPush(bool isRight)
    {
        if(!isRight)
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                              string.Format(MainUIGeneral.FormatString(8000004), (PlayerData.Instance.pvpShop.ResetCount(Pvp.PvpShopType.RankBattle) + 1).ToString()) +
                              "\n\n" +
                              CommonData.Instance.TranslatedString(8000002) +
                              string.Format(MainUIGeneral.FormatString(8000007), CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[PlayerData.Instance.pvpShop.ResetCount(Pvp.PvpShopType.RankBattle) + 1].ToString()),
                              CommonData.Instance.TranslatedString(5000660), delegate ()
            {
                // Gold is checked again at confirm time; if it is short, the player is offered the
                // coin page instead of the reset request.
                if (CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[PlayerData.Instance.pvpShop.ResetCount(Pvp.PvpShopType.RankBattle) + 1] > GameApp.Instance.SelfData.GoldCoin)
                {
                    UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                                      CommonData.Instance.TranslatedString(5001111),
                                      CommonData.Instance.TranslatedString(8000001),
                                      delegate () {
                                          CoinBuy();
                                      },
                                      CommonData.Instance.TranslatedString(5000661), 
                                      delegate () { });
                }
                else
                    OnBtnPushUrged();
            }
                              , CommonData.Instance.TranslatedString(5000661), delegate () { });
        }
    }

    /// <summary>
    /// Sends the paid reset. On success it rebuilds the panel like AutoResetShop does and also
    /// plays the Refresh talk; on failure it shows the generic error box. The points label is
    /// refreshed in both cases.
    /// </summary>
    void OnBtnPushUrged()
    {
        Pvp.ResetShop(Pvp.PvpShopType.RankBattle, true, (bool ok, string msg) =>
        {
            pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[1].ToString();
            if (ok)
            {
                GameAudioManager.PlaySound("Sound/UI/UI_Cash");
                if(pvpStorePanel)
                {
                    Destroy(pvpStorePanel.gameObject);
                }
                topframe.Refresh();
                SetupVIPLevelBar();
                SetupItems();
                TalkType = (int)Talk.Opportunity.Refresh;
                BoardGirlPlay();
                EnterPage(0);
            }
            else if (!ok)
            {
                UIMessageBoxInfo infoCharacter = new UIMessageBoxInfo();
                infoCharacter.title = CommonData.Instance.TranslatedString(5000031);
                infoCharacter.infomation = MainUIGeneral.FormatString(5001121);
                infoCharacter.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(infoCharacter, contents.GetComponent<UIPanel>(), null);
            }
        });

    }
    #endregion
    private void EnterBuyGoldPage()
    {
        FakeHiding();
        Main.Instance.HideBottomButtons(false);
        manager.PushPage("StoreCoinSelectPage");
    }

    void PushUrged(int to)
    {
        int StoreGroup = PlayerData.Instance.pvpShop.GroupID(Pvp.PvpShopType.RankBattle);
        page = to;
        List<int> allPvpShopItems = CommonData.Instance.RankBattleShopTable.RankBattleShopData;
        int Type = (int)RankBattleShopType.Gold;
        int iMax = 0;
        for (int i = 0; i < allPvpShopItems.Count; i++)
        {
            if (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(allPvpShopItems[i]).Group == StoreGroup && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(allPvpShopItems[i]).Type == Type && CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(allPvpShopItems[i]).Version > 0)
            {
                all_data.Add(CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(allPvpShopItems[i]));
                iMax = i;
            }
        }
        ALLData = all_data.ToArray();
        all_data.Clear();
    }

    /// <summary>
    /// Each accessor reads a fixed slot of the prefab's WidgetsCollector (0 to 6), so the prefab's
    /// collects order must match; they return null before SetupItems has run.
    /// </summary>
    private GameObject PvpStoreScrollPanel { get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; } }
    private GameObject BoardGirlparent { get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; } }
    private GameObject TalkLabel { get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; } }
    private GameObject TalkBtn { get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; } }
    private GameObject ShopManagerBtn { get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null; } }
    private GameObject ShopToLeftBtn { get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null; } }
    private GameObject ShopToRightBtn { get { return widgetCollector ? widgetCollector.collects[6] as GameObject : null; } }
    #region =============== 看板娘控制 ===============
    /// <summary>
    /// 一開始需挑選該頁面對應的小姐
    /// </summary>
    
    public void LoadBoardGirl()
    {
        // Fixed row of the shop talk table that gives the model name and its default motion and
        // face lists.
        int PvPShopBoardGirlID = 200101;
        Model = CommonData.Instance.ShopTalkTable.Data[PvPShopBoardGirlID].Model;
        GameObject modelobj = NGUITools.AddChild(contents, Resources.Load("Model/" + Model) as GameObject);
        // The scale and positions place the 3D model inside the UI hierarchy: the world position
        // is set first, then only the local x is overridden, keeping the y and z that result from
        // it.
        modelobj.transform.localScale = new Vector3(950f, 950f, 950f);
        modelobj.transform.position = new Vector3(-0.78f, -0.94f,0.7f);
        modelobj.transform.localPosition = new Vector3(-235F, modelobj.transform.localPosition.y, modelobj.transform.localPosition.z);
        modelobj.transform.localEulerAngles = new Vector3(0f, 145f, 0f);
        modelobj.layer = LayerMask.NameToLayer("Character");

        // Unity layers do not propagate to children, so each transform in the model is set to the
        // Character layer.
        Transform[] children = modelobj.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; i++)
        {
            children[i].gameObject.layer = LayerMask.NameToLayer("Character");
        }

        // The first entry of each ';'-separated list is registered as a looping clip so the idle
        // pose exists before any talk plays.
        GirlAnimation = modelobj.AddComponent<Animation>();
        string[] motionList = CommonData.Instance.ShopTalkTable.Data[PvPShopBoardGirlID].Motion.Split(';');
        AddAnimationClip(motionList[0], WrapMode.Loop);
        string[] faceList = CommonData.Instance.ShopTalkTable.Data[PvPShopBoardGirlID].Face.Split(';');
        AddAnimationClip(faceList[0], WrapMode.Loop);
    }

    private void SetupTalkBtn()
    {
        // Added without clearing, which is fine because each rebuild creates a new panel prefab.
        EventDelegate.Add(TalkBtn.GetComponent<UIButton>().onClick, new EventDelegate.Callback(OnTalkClick));
    }

    /// <summary>
    /// Uses the same IsClickBtn guard as the other buttons, then plays a random talk line and
    /// records the click.
    /// </summary>
    public void OnTalkClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            TalkType = (int)Talk.Opportunity.Talk;
            BoardGirlPlay();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PvpShopPage, UIButtonRecordTable.buttonName.boardGirl, false);
        }

    }

    /// <summary>
    /// Enter, Afford, Exit and Refresh each pick a fixed line and reset TalkOrder to 0; Talk picks
    /// a random line using the carried-over TalkOrder. Each case sets the animation group and the
    /// text of the talk label. Any other TalkType value does nothing.
    /// </summary>
    public void BoardGirlPlay()
    {
        switch (TalkType)
        {
            case (int)Talk.Opportunity.Enter:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;

            case (int)Talk.Opportunity.Talk:
                CommonData.Instance.ShopTalkTable.GetRandomTalk(ShopType, TalkType, ref TalkID, ref GroupID, ref TalkOrder);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;

            case (int)Talk.Opportunity.Afford:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;

            case (int)Talk.Opportunity.Exit:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case (int)Talk.Opportunity.Refresh:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
        }
    }

    /// <summary>
    /// Each list has the form "idle;action": for example "stand;wave" sets waitMotion to stand and
    /// plays wave once if that clip loaded, and Update then returns to stand. A single-name list
    /// only changes the idle clip.
    /// </summary>
    private void SetPlayAnimation(int groupID)
    {
        string[] motionList = CommonData.Instance.ShopTalkTable.Data[groupID].Motion.Split(';');
        CheckClipExist(motionList);
        waitMotion = motionList[0];

        //確認動作是否存在
        if (motionList.Length > 1 && GirlAnimation.GetClip(motionList[1]) != null)
        {
            GirlAnimation.Play(motionList[1]);
        }

        string[] faceList = CommonData.Instance.ShopTalkTable.Data[groupID].Face.Split(';');
        CheckClipExist(faceList);
        waitFace = faceList[0];

        if (faceList.Length > 1 && GirlAnimation.GetClip(faceList[1]) != null)
        {
            GirlAnimation.Blend(faceList[1]);
        }
    }

    /// <summary>
    /// Registers any clip in the list that the Animation does not yet have: index 0 loops as the
    /// idle clip, and later indexes use WrapMode.Default.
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
    /// Loads from Resources under animation/ first and falls back to a streaming-assets bundle,
    /// which is unloaded with false so the loaded clip survives. An empty name or a clip already
    /// registered leaves clip null, so nothing is added twice.
    /// </summary>
    private void AddAnimationClip(string clipName, WrapMode wrapMode)
    {
        AnimationClip clip = null;
        if (!string.IsNullOrEmpty(clipName) && GirlAnimation.GetClip(clipName) == null)
        {
            clip = Resources.Load("animation/" + clipName) as AnimationClip;

            if (clip == null)
            {
                AssetBundle bundle = ReadAssetFile.GetRawFromStreamingAssets(clipName);
                if (bundle != null)
                {
                    clip = bundle.Load(clipName) as AnimationClip;
                    bundle.Unload(false);
                }
            }
        }

        if (clip != null)
        {
            // Works on an instantiated copy, so setting wrapMode does not change the shared clip
            // asset.
            clip = Instantiate(clip) as AnimationClip;
            clip.wrapMode = wrapMode;
            GirlAnimation.AddClip(clip, clipName);
        }
    }
    #endregion

    #region =============== 商店管理 ===============
    /// <summary>
    /// Registers this page with the shop manager and hides the previous and next shop arrows when
    /// fewer than two shops are available, that is zero or one.
    /// </summary>
    private void ShopManagerSignUp()
    {
        ShopManager.Instance.ShopPageName = "PvpStorePage";
        ShopManager.Instance.GetAvailableShop();
        if( ShopManager.Instance.AvailableShopList.Count < 2 )
        {
            ShopToLeftBtn.SetActive( false );
            ShopToRightBtn.SetActive( false );
        }
    }

    private void SetupShopManagerBtn()
    {
        ShopManagerBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5002701);
        EventDelegate.Add(ShopManagerBtn.GetComponent<UIButton>().onClick, new EventDelegate.Callback(OnShopManagerClick));
        EventDelegate.Add(ShopToLeftBtn.GetComponent<UIButton>().onClick, new EventDelegate.Callback(OnShopToLeftClick));
        EventDelegate.Add(ShopToRightBtn.GetComponent<UIButton>().onClick, new EventDelegate.Callback(OnShopToRightClick));
    }

    private void OnShopManagerClick()
    {
        // Each click adds a new shop list on top of the contents; it is pushed toward the camera
        // by 50 and its whole hierarchy is set to the Default layer, because layers are not
        // inherited.
        GameObject shopList = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ShopList") as GameObject);
        shopList.transform.localPosition = Vector3.back * 50f;
        shopList.layer = LayerMask.NameToLayer("Default");

        Transform[] children = shopList.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; i++)
        {
            children[i].gameObject.layer = LayerMask.NameToLayer("Default");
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
    /// Stops the reset poller and destroys only the contents, keeping the outer panel; setting
    /// contents to null is what makes the next SetupUIWidgets rebuild.
    /// </summary>
    private void FakeHiding()
    {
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
        CleanPart();
        panel = null;
    }
    /// <summary>
    /// Clears the GameObject references before MRelease releases this object's references.
    /// </summary>
    private void OnDestroy()
    {
        CleanUp();
        MRelease.ClearAllObjectPoint(this); 
    }
}
