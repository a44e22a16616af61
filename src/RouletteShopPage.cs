/*
 * Runs a shop page where roulette coins buy items from one FreeShop group. Show asks the server
 * for the roulette activity, then for the coin balance, and builds the widgets under a panel
 * child. A purchase goes from a click to a card confirmation box, then a local coin check, then a
 * purchase request, and the reply refreshes the balance. A shop character plays talk lines and
 * clips from the shop talk tables. The contents object is what gets built and torn down:
 * SetupUIWidgets builds only when contents is null, and FakeHiding or Hide destroys it and nulls
 * it so the next Show rebuilds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RouletteShopPage : UIPageManager.UIPage
{
    public AnimationCurve aniCurve;

    /// <summary>
    /// Resources path of the header prefab that SetupVIPLevelBar loads into contents, where the
    /// coin balance is shown.
    /// </summary>
    private string vipPrefab = "UILocal/Prefabs/PvpStoreTop";
    /// <summary>
    /// Header instance; ShowCoin_callback writes the balance into it, and OnBtnBackPage slides it
    /// off-screen.
    /// </summary>
    private GameObject pvpStoreTop;

    /// <summary>
    /// Root child created once under the manager's panel; it outlives FakeHiding and is destroyed
    /// only in Hide.
    /// </summary>
    private GameObject panel;
    /// <summary>
    /// Holds everything rebuilt on each visit; null means SetupUIWidgets must build it again.
    /// </summary>
    private GameObject contents;
    private UIPageManager manager;

    private TopFrame topframe;

    private TouchScrollPanel itemPanel;
    /// <summary>
    /// Snapshot of the filtered shop rows, matched by position to the scroll items in pvpStoreItem.
    /// </summary>
    private Game.FreeShop[] AllData = new Game.FreeShop[0];

    private GameObject leftArrow;
    private GameObject rightArrow;

    /// <summary>
    /// Scratch list that EnterPage fills, copies into AllData and then clears.
    /// </summary>
    private List<Game.FreeShop> all_data = new List<Game.FreeShop>();

    private GameObject[] Btn;

    private int page;
    /// <summary>
    /// Row count from the last EnterPage, used as the number of items the scroll panel creates.
    /// </summary>
    private int itemCount;

    private GameObject pvpStorePanel;
    private WidgetsCollector widgetCollector;
    private List<GameObject> pvpStoreItem;

    private string Model = string.Empty;
    private string Motion = string.Empty;
    private string Face = string.Empty;

    private Animation GirlAnimation;

    private int GroupID;
    private float Probability;
    private int Order;

    /// <summary>
    /// Idle clip names that Update replays once the current clip stops; an empty string means
    /// nothing is replayed.
    /// </summary>
    private string waitMotion = string.Empty;
    private string waitFace = string.Empty;

    private int TalkID;
    private int TalkType;
    private int TalkOrder;
    private int ShopType = (int)ShopTalkType.RouletteShop;

    /// <summary>
    /// Last balance reported by the server; FreeShopAdd compares prices with it, so it stays 0
    /// until the coin reply arrives.
    /// </summary>
    private int rouletteCoin = 0;
    /// <summary>
    /// Stays 0 until OnGetLuckyRouletteData succeeds; FreeShopAdd sends no purchase while it is 0.
    /// </summary>
    private int activityID = 0;

    /// <summary>
    /// Reset on each Show; the first leave request sets it, so taps during the 45-frame leave delay
    /// are ignored.
    /// </summary>
    private bool leaveCooldown;
    private int m_iCamp;
    private GameObject aniTop;

    private int PlayerBagSize
    {
        get
        {
            return Game.GameApp.Instance.SelfData.CardCapacity;
        }
    }
    /// <summary>
    /// The setter ignores the assigned value and copies all_data instead, so all_data must be
    /// filled before any assignment.
    /// </summary>
    public Game.FreeShop[] ALLData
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

    public override string Name
    {
        get
        {
            return "RouletteShopPage";
        }
    }


    /// <summary>
    /// The server chain started here ends in ShowCoin_callback, which writes into pvpStoreTop built
    /// by SetupUIWidgets below, and whose failure branch shows a box on panel.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(false);
        Main.Instance.topFrame.goodsBuy.SetActive(false);
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.modelCamera.enabled = true;

        MessageHandler msgHandler = Game.GameApp.Instance.MsgHandler;

        msgHandler.GetLuckyrouletteData_forShop(OnGetLuckyRouletteData);

        leaveCooldown = false;

        SetupUIWidgets(p.PagePanel.gameObject);

        // Reloads rows for the scroll panel's current page if one exists, otherwise for page 0.
        if (itemPanel != null)
          EnterPage(itemPanel.Page);
        else
          EnterPage(0);
    }

    /// <summary>
    /// Undoes the top frame changes Show made, swapping the cameras back, then drops the whole page
    /// tree.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
        Main.Instance.topFrame.goodsBuy.SetActive(true);
        Main.Instance.topFrame.infomodelcamera.enabled = true;
        Main.Instance.topFrame.modelCamera.enabled = false;

        // contents is a child of panel, so this removes it too, and CleanUp only has to null both
        // fields.
        DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    /// <summary>
    /// Returning to this page goes through Show again, so coin data is fetched again and contents
    /// rebuilt if FakeHiding removed it.
    /// </summary>
    public override void BackShow(UIPageManager.UIPage p)
    {
        Show(p);
    }

    /// <summary>
    /// When another page is pushed on top, only contents is destroyed; panel is kept for reuse.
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
        // A built contents means the widgets already exist, so repeated Show calls do not
        // duplicate them.
        if (contents != null)
            return;

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "PvpStorePagePanel";
            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "PvpStorePagePanelContents";
        contents.AddComponent<UIPanel>();
        contents.transform.localPosition = Vector3.zero;

        // SetupItems must run before LoadBoardGirl, ShopManagerSignUp and BoardGirlPlay, since it
        // loads the prefab whose WidgetsCollector backs the widget properties they use.
        SetupVIPLevelBar();
        SetupItems();

        SetupAniTop();
        LoadBoardGirl();
        ShopManagerSignUp();

        // The start line plays after LoadBoardGirl has created the Animation component that
        // SetPlayAnimation needs.
        TalkType = (int)LotteryTalk.Start;
        BoardGirlPlay();
    }

    private void SetupVIPLevelBar()
    {
        // Removes any earlier header so that only one is placed in contents.
        if (pvpStoreTop != null)
        {
            Destroy(pvpStoreTop);
            pvpStoreTop = null;
        }

        pvpStoreTop = NGUITools.AddChild(contents, Resources.Load(vipPrefab) as GameObject);
        // Resting spot in contents space; OnBtnBackPage tweens it from here to (-1024, 85).
        pvpStoreTop.transform.localPosition = new Vector3(0, 165, 0);
        pvpStoreTop.GetComponent<PvpStoreTop>().infoSprite.spriteName = "kf_n1_p117";
        pvpStoreTop.GetComponent<PvpStoreTop>().infoSprite.width = 43;
        pvpStoreTop.GetComponent<PvpStoreTop>().infoSprite.height = 50;
        pvpStoreTop.GetComponent<PvpStoreTop>().info.text = CommonData.Instance.TranslatedString(5002712);

        pvpStoreTop.GetComponent<PvpStoreTop>().integrationLabel.text = CommonData.Instance.TranslatedString(5000272);
        // The reset button is hidden, yet it still gets its label and click handler wired below.
        pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn.SetActive(false);
        SetupBtn(pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn, 5000664, "resetBtn");
    }

    /// <summary>
    /// Clears onClick before adding OnBtnClicked, so setting up the same button twice still fires
    /// the handler once per click.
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

    /// <summary>
    /// The title bar gets LeavePage and GotoMainPage as its two callbacks; both are gated by
    /// leaveCooldown.
    /// </summary>
    private void SetupAniTop()
    {
        UIGeneralTopTitle generalTopTitle = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5002602), LeavePage, GotoMainPage);
        aniTop = generalTopTitle.gameObject;
        generalTopTitle.gameObject.name = "Ani_Top";
        Main.Instance.topFrame.topObj.transform.localPosition = PvpRankBattlePage.ReSetTopObjPos;
    }

    //點擊邊緣回到主畫面
    private void GotoMainPage()
    {
        // The 45-frame wait lets the leave line and clip start before the page stack is reset to
        // its root and MainPage is pushed.
        if (leaveCooldown == false)
        {
            leaveCooldown = true;

            TalkType = (int)LotteryTalk.Leave;
            BoardGirlPlay();

            CDaemon.CallAfterFrames(45, delegate ()
            {
                CourseManager.Instance.NextStepForSendMessage();
                manager.PopPagesTo(0);
                manager.PushPage("MainPage");
            });
        }
    }

    /// <summary>
    /// Shares the global IsClickBtn flag with the other handlers; while it stays true, every
    /// handler here that checks it ignores the tap.
    /// </summary>
    private void OnQAInfoBtn()
    {
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();//按鈕cd

            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject go = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            go.GetComponent<PageQAInfo>().ShowInfo(507009);
            // Vector3.back * 600 gives z = -600, placing the info panel in front of the shop
            // contents.
            go.transform.localPosition = Vector3.back * 600f;
        }
    }

    private void OnBackPage()
    {
        OnBtnBackPage(true);
    }

    /// <summary>
    /// Keeps each FreeShop row with Group 3001 and Version above 0. For example, rows A (3001, v1),
    /// B (3001, v0) and C (another group) leave AllData = [A] and itemCount = 1. The argument is
    /// only stored in page and does not affect the filter.
    /// </summary>
    private void EnterPage(int to)
    {
        List<int> ids = CommonData.Instance.FreeShopTable.FreeShopData;
        int group = 3001;
    int shopType = 1;

        page = to;
        for (int i = 0; i < ids.Count; i++)
        {
            if (CommonData.Instance.FreeShopTable.GetFreeShopData(ids[i]).Group == group 
                && CommonData.Instance.FreeShopTable.GetFreeShopData(ids[i]).Version > 0)
                all_data.Add(CommonData.Instance.FreeShopTable.GetFreeShopData(ids[i]));
        }
        // Must come before Clear, because the setter copies all_data; clearing first would leave
        // AllData empty.
        ALLData = all_data.ToArray();
        itemCount = all_data.Count;
        all_data.Clear();
    }

    /// <summary>
    /// On success, stores the balance, shows it in the header and copies it to RoulettePage so both
    /// pages show the same coins. On failure, the message depends on whether server time lies
    /// within the roulette start and end times, inclusive, and the OK button leaves to MainPage.
    /// </summary>
    private void ShowCoin_callback(bool result, int coin)
    {
        if (result)
        {
            rouletteCoin = coin;
            pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = rouletteCoin.ToString();
            manager.GetPage("RoulettePage").GetComponent<RoulettePage>().RouletteCoin = rouletteCoin;
        }
        else
        {
            UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
            boxinfo.title = CommonData.Instance.TranslatedString((int)TextForMatID.Tip);
            boxinfo.okString = CommonData.Instance.TranslatedString((int)TextForMatID.IWillLogOut);
            //比較活動開始與結束時間判斷是否有開啟活動如果有開啟就跳出「資料異常」
            if (ServerTime.Now >= Game.GameApp.Instance.SelfData.RouletteStartTime && ServerTime.Now <= Game.GameApp.Instance.SelfData.RouletteEndTime)
            {
                boxinfo.infomation = CommonData.Instance.TranslatedString((int)TextForMatID.DataException);
            }
            else
            {//出活動時間跳「活動已關閉」
                boxinfo.infomation = CommonData.Instance.TranslatedString((int)TextForMatID.ServerActivityClosed);
            }
            // The array holds one action per dialog button; here the single OK action is the
            // forced leave.
            Action[] okCallback = new Action[1];
            okCallback[0] = forceLeavePage;
            UIMessageBox.Show(boxinfo, panel, okCallback);
        }
    }
    /// <summary>
    /// First step of the data chain: a successful reply supplies the activity id, which the coin
    /// request needs. A failure uses the same time-window choice of message as ShowCoin_callback.
    /// </summary>
    private void OnGetLuckyRouletteData(bool result, int _activityID)
    {
        if (result)//正常
        {
            activityID = _activityID;
            MessageHandler msgHandler = Game.GameApp.Instance.MsgHandler;
            msgHandler.GetCoin_RouletteShop(activityID, ShowCoin_callback);
        }
        else
        {
            UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
            boxinfo.title = CommonData.Instance.TranslatedString((int)TextForMatID.Tip);
            boxinfo.okString = CommonData.Instance.TranslatedString((int)TextForMatID.IWillLogOut);
            //比較活動開始與結束時間判斷是否有開啟活動如果有開啟就跳出「資料異常」
            if (ServerTime.Now >= Game.GameApp.Instance.SelfData.RouletteStartTime && ServerTime.Now <= Game.GameApp.Instance.SelfData.RouletteEndTime)
            {
                boxinfo.infomation = CommonData.Instance.TranslatedString((int)TextForMatID.DataException);
            }
            else
            {//出活動時間跳「活動已關閉」
                boxinfo.infomation = CommonData.Instance.TranslatedString((int)TextForMatID.ServerActivityClosed);
            }
            Action[] okCallback = new Action[1];
            okCallback[0] = forceLeavePage;
            UIMessageBox.Show(boxinfo, panel, okCallback);
        }
    }

    /// <summary>
    /// Loads the shop panel prefab into contents and keeps its WidgetsCollector, which the widget
    /// properties index into, before wiring the talk button, the items and the shop manager
    /// buttons.
    /// </summary>
    private void SetupItems()
    {
        TouchScrollPanel.Properties properties = new TouchScrollPanel.Properties();
        properties.Data = new object[] { };

        pvpStorePanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PvpTypeShopPanel") as GameObject);
        widgetCollector = pvpStorePanel.GetComponent<WidgetsCollector>();

        SetupTalkBtn();
        SetItems_ScrollPanel();
        SetupShopManagerBtn();
    }

    /// <summary>
    /// Calls EnterPage(0) first so itemCount and ALLData are current, then binds scroll item i to
    /// ALLData[i]. For example, 4 rows give items pvpItem_0 to pvpItem_3, bound to rows 0 to 3.
    /// </summary>
    private void SetItems_ScrollPanel()
    {
        EnterPage(0);

        GameObject aniObj = PvpStoreScrollPanel.GetComponent<ScrollPanel>().ObjParent;
        
        pvpStoreItem = PvpStoreScrollPanel.GetComponent<ScrollPanel>().init(itemCount,
            Resources.Load("UILocal/Prefabs/StoreIntegrateItemV2") as GameObject,
            UIScrollView.Movement.Horizontal);

        for (int i = 0; i < pvpStoreItem.Count; i++)
        {
            // Clears onClick before adding, so a rebuilt item fires OnBtnClicked once per click.
            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
            EventDelegate.Add(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);
            MainUIGeneral.AddUIButtonSoundPlayer(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree);
            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().FreeShop = ALLData[i];
            pvpStoreItem[i].name = string.Format("pvpItem_{0}", i);
        }
    }

    /// <summary>
    /// Adds the message senders only if the button has no UIButtonMessage yet, so an item reused
    /// for new data is not wired twice; both the button and the card button send callbackAdapter to
    /// this page.
    /// </summary>
    private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        StoreIntegrateItemV2 item = aniItem.GetComponent<StoreIntegrateItemV2>();
        item.FreeShop = data as Game.FreeShop;
        if (item.Button.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonMessage(item.Button.gameObject, gameObject, callbackAdapter);
            MainUIGeneral.AddUIButtonMessage(item.cardbuttonobj.gameObject, gameObject, callbackAdapter);
            MainUIGeneral.AddUIButtonSoundPlayer(item.Button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(item.Button.gameObject);
        }
    }

    /// <summary>
    /// Waits wt seconds and then clears the flag that gates the pvp page buttons.
    /// </summary>
    private IEnumerator ResetPvpBtnStatus(float wt)
    {

        yield return new WaitForSeconds(wt);
        Game.GameApp.Instance.SelfData.IsPvpPageClickBtn = false;
    }

    /// <summary>
    /// A one-shot clip ends with isPlaying false, and Update then returns the character to the idle
    /// motion and face. A looping idle keeps isPlaying true, so this does not restart every frame.
    /// </summary>
    void Update()
    {
        if (GirlAnimation != null && !GirlAnimation.isPlaying)
        {
            if (waitMotion != string.Empty)
            {
                GirlAnimation.Play(waitMotion);
                GirlAnimation.Blend(waitFace);
            }
        }

    }

    void IsDraggingOff()
    {
        Game.GameApp.Instance.SelfData.IsDragging = false;
    }

    /// <summary>
    /// Normal shop purchase with gold. The price is the MoreNumTable entry at buytimes + 1, so with
    /// 0 purchases today it reads element 1. Too little gold offers the coin store. Reaching the
    /// VIP purchase cap either suggests the next VIP level or, when that entry is null, shows a
    /// final notice. Otherwise Purchase is sent and CheckBuy_normal handles the reply.
    /// </summary>
    void CheckBuy(int id)
    {
        Game.NormalShop data = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
        int buytimes = Game.PlayerData.Instance.dailyPurchaseCount[data.ID];

        if (Game.GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price)[buytimes + 1])
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString((int)TextForMatID.Tip), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), delegate ()
            {
                FakeHiding();
                manager.PushPage("StoreCoinSelectPage");
            }, CommonData.Instance.TranslatedString(5000661), delegate ()
            {

            });
        }
        else
        if (buytimes >= CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            // The next level's entry decides between suggesting a VIP upgrade and the notice shown
            // when no higher level exists.
            Game.VipEntry vipdata = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel + 1];
            if (vipdata != null)
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString((int)TextForMatID.Tip), MainUIGeneral.FormatString(8000029), CommonData.Instance.TranslatedString(8000023), delegate ()
                {
                    FakeHiding();
                    manager.PushPage("StoreCoinSelectPage");
                }, CommonData.Instance.TranslatedString(5000661), delegate ()
                {

                }
                );
            }
            else
            if (vipdata == null)
            {
                UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
                boxinfo.title = CommonData.Instance.TranslatedString(5000031);
                boxinfo.infomation = CommonData.Instance.TranslatedString(5000686);
                boxinfo.okString = CommonData.Instance.TranslatedString(5000014);
                Action[] okCallback = new Action[1];
                okCallback[0] = null;
                UIMessageBox.Show(boxinfo, PagePanel, okCallback);
            }
        }
        else
        {
            MessageHandler msgHandler = Game.GameApp.Instance.MsgHandler;
            msgHandler.Purchase(Game.Shop.Normal, data.ID, CheckBuy_normal);
        }
    }


    /// <summary>
    /// UIButton.current identifies the button that fired; the item component with its FreeShop row
    /// sits on that button's parent.
    /// </summary>
    public void OnBtnClicked()
    {


        GameObject btn = UIButton.current.gameObject;

        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();//按鈕cd
            Game.FreeShop data = btn.transform.parent.GetComponent<StoreIntegrateItemV2>().FreeShop;
            if (data != null)
            {
                FreeShopCheck(btn, data.ID);
            }
        }
    }

    /// <summary>
    /// Builds the confirmation box from the item's title and price labels and from a card made from
    /// data.ItemID. Confirming calls FreeShopAdd; cancelling does nothing.
    /// </summary>
    private void FreeShopCheck(GameObject obj, int ID)
    {
        UILabel msgLabel = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().titleLabel;
        UILabel dogLabel = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().price;

        List<Game.Card> allEmployee = new List<Game.Card>();
        foreach (Game.Card card in Game.GameApp.Instance.SelfData.CardAlbum.Values)
        {
            if (card.Info.Type == Game.CardType.General)
                allEmployee.Add(card);
        }

        Game.FreeShop data = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().FreeShop;

        UIMessageBoxInfo confirm = new UIMessageBoxInfo();
        confirm.title = CommonData.Instance.TranslatedString(5110021);
        confirm.infomation = msgLabel.text; 
        string price = string.Format(dogLabel.text);
        // The generated card is used only for its InfoID, which selects the introduction text from
        // CardAppearanceTable.
        Game.Card resultCard = MainUIGeneral.GenerateDefaultCard(data.ItemID, false);
        string intro = null;
        intro = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[resultCard.InfoID].Introduction);
        confirm.okString = CommonData.Instance.TranslatedString(5040288);
        const int buyHero = 8;

        UIMessageBox.ShowCardpeddler(confirm, PagePanel, buyHero, price, intro, data.ItemID,
                                     delegate () { FreeShopAdd(ID, obj); },
                                     delegate () { });
    }

    /// <summary>
    /// Checks the price against the locally held balance before asking the server. For example,
    /// with 30 coins a 50-coin row only shows the not-enough message; with exactly 50 the check
    /// passes, because it uses strict less-than.
    /// </summary>
    private void FreeShopAdd(int ID, GameObject src)
    {
        Game.FreeShop data = src.transform.parent.GetComponent<StoreIntegrateItemV2>().FreeShop;

  if (rouletteCoin < data.Price)
  {
    UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
    boxinfo.title = CommonData.Instance.TranslatedString((int)TextForMatID.Tip);
    boxinfo.infomation = MainUIGeneral.FormatString((int)TextForMatID.CoinNotEnough);
    boxinfo.okString = CommonData.Instance.TranslatedString((int)TextForMatID.IWillLogOut);
    Action[] okCallback = new Action[1];
    okCallback[0] = null;
    UIMessageBox.Show(boxinfo, PagePanel, okCallback);
  }
  else
  {
    // With no activity id yet, an affordable purchase sends nothing and shows no message.
    if(activityID != 0)
    {
        MessageHandler msgHandler = Game.GameApp.Instance.MsgHandler;
        // The reply goes to the three-argument CheckBuy overload, not to CheckBuy(int).
        msgHandler.purchase_RouletteShop(activityID, data.ID, CheckBuy);
    }
  }
    }

    private void tempRefresh()
    {
        // Rebinds each item to its row and renames it, running EnterPage on every pass before
        // reading ALLData[i].
        for (int i = 0; i < pvpStoreItem.Count; i++)
        {
            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
            EventDelegate.Add(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);
            MainUIGeneral.AddUIButtonSoundPlayer(pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree);
            EnterPage(0);
            pvpStoreItem[i].GetComponent<StoreIntegrateItemV2>().FreeShop = ALLData[i];
            pvpStoreItem[i].name = string.Format("peddlerItem_{0}", i);

        }
    }

    /// <summary>
    /// Handles the roulette purchase reply. It reloads the rows and refreshes topframe, which Start
    /// looked up. On success it passes the returned coin count through ShowCoin_callback so the
    /// header and RoulettePage both update, then shows the success message.
    /// </summary>
    private void CheckBuy(bool ok, string msg, int coin)
    {
        EnterPage(0);
        topframe.Refresh();
    if (ok == true)
    {
      ShowCoin_callback(ok,coin);
      UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
      boxinfo.title = CommonData.Instance.TranslatedString((int)TextForMatID.Tip);
      boxinfo.infomation = MainUIGeneral.FormatString((int)TextForMatID.FreeShopFreeGood);
      boxinfo.okString = CommonData.Instance.TranslatedString((int)TextForMatID.IWillLogOut);
      Action[] okCallback = new Action[1];
      okCallback[0] = null;
      UIMessageBox.Show(boxinfo, contents.GetComponent<UIPanel>(), okCallback);
    }
    else if (ok == false)
    {
        UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
        boxinfo.title = CommonData.Instance.TranslatedString((int)TextForMatID.Tip);
        boxinfo.infomation = MainUIGeneral.FormatString((int)TextForMatID.BufferException);
        boxinfo.okString = CommonData.Instance.TranslatedString((int)TextForMatID.IWillLogOut);
        Action[] okCallback = new Action[1];
        okCallback[0] = null;
        UIMessageBox.Show(boxinfo, contents.GetComponent<UIPanel>(), okCallback);
    }
    }

    /// <summary>
    /// Reply handler for the gold purchase sent by CheckBuy(int); it only refreshes the top frame
    /// and reports the result.
    /// </summary>
    void CheckBuy_normal(bool ok, CJsonValue msg, List<Game.Card> cards)
    {
        topframe.Refresh();
        if (ok == true)
        {
            UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
            boxinfo.title = CommonData.Instance.TranslatedString((int)TextForMatID.Tip);
            boxinfo.infomation = MainUIGeneral.FormatString(5001120);
            boxinfo.okString = CommonData.Instance.TranslatedString((int)TextForMatID.IWillLogOut);
            Action[] okCallback = new Action[1];
            okCallback[0] = null;
            UIMessageBox.Show(boxinfo, PagePanel, okCallback);
        }
        else if (ok == false)
        {
            UIMessageBoxInfo boxinfo = new UIMessageBoxInfo();
            boxinfo.title = CommonData.Instance.TranslatedString((int)TextForMatID.Tip);
            boxinfo.infomation = MainUIGeneral.FormatString((int)TextForMatID.BufferException);
            boxinfo.okString = CommonData.Instance.TranslatedString((int)TextForMatID.IWillLogOut);
            Action[] okCallback = new Action[1];
            okCallback[0] = null;
            UIMessageBox.Show(boxinfo, contents.GetComponent<UIPanel>(), okCallback);
        }
    }

    void Start()
    {
        // Finds the top frame by its clone name; both purchase reply handlers call
        // topframe.Refresh and rely on this having run.
        topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();

    }

    /// <summary>
    /// Only the isLeft path does anything: over 0.2 seconds the title moves up 70 units and the
    /// header slides off to x = -1024. Six button tweens start, and LeavePage is called by name 0.4
    /// seconds later.
    /// </summary>
    private void OnBtnBackPage(bool isLeft)
    {
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();//按鈕cd

            if (isLeft == true)
            {
                TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 70f, aniTop.transform.localPosition.z));
                TweenPosition.Begin(pvpStoreTop, 0.2f, new Vector3(-1024, 85, 0));
                for (int i = 0; i < 6; i++)
                {
                    StartCoroutine(DelayTweenPos(i));
                }
                Invoke("LeavePage", 0.4f);
            }
        }
    }

    private IEnumerator DelayTweenPos(int i)
    {
        // Integer division splits the six indices: 0 to 2 give 0 and slide to x = -1136, while 3
        // to 5 give 1 and slide to x = 1136.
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

    /// <summary>
    /// Unlike GotoMainPage, this advances the course step at once, not after the delay. After 45
    /// frames it pops one page, or resets to MainPage when the visit came from the shop manager. It
    /// then clears fromShopManager so the next visit pops a single page.
    /// </summary>
    private void LeavePage()
    {
        if (leaveCooldown == false)
        {
            leaveCooldown = true;
            CourseManager.Instance.NextStepForSendMessage();

            TalkType = (int)LotteryTalk.Leave;
            BoardGirlPlay();
            CDaemon.CallAfterFrames(45, delegate ()
            {
              if (ShopManager.Instance.fromShopManager == false)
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
    /// <summary>
    /// Used by the OK button of the data-error boxes; it leaves at once, with no leave line, delay
    /// or cooldown check.
    /// </summary>
    private void forceLeavePage()
    {
        FakeHiding();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
      
    }

    private void CoinBuy()
    {
        FakeHiding();
        manager.PushPage("StoreCoinSelectPage");
    }

    /// <summary>
    /// Same as CoinBuy, except that it also calls HideBottomButtons(false) before pushing the coin
    /// store page.
    /// </summary>
    private void EnterBuyGoldPage()
    {
        FakeHiding();
        Main.Instance.HideBottomButtons(false);
        manager.PushPage("StoreCoinSelectPage");
    }

    private GameObject PvpStoreScrollPanel
    {
        // Slots 0 to 6 of collects hold fixed widgets of the loaded prefab; each property returns
        // null until SetupItems has set widgetCollector.
        get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; }
    }
    private GameObject BoardGirlparent
    {
        get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; }
    }
    private GameObject TalkLabel
    {
        get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; }
    }
    private GameObject TalkBtn
    {
        get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; }
    }
    private GameObject ShopManagerBtn
    {
        get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null; }
    }
    private GameObject ShopToLeftBtn
    {
        get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null; }
    }
    private GameObject ShopToRightBtn
    {
        get { return widgetCollector ? widgetCollector.collects[6] as GameObject : null; }
    }
    #region BoardGirl

    /// <summary>
    /// Loads the model named by ShopTalkTable row 200101 into contents, then adds an Animation
    /// component and preloads the first motion and face clips as loops. These loops are the
    /// fallback idle clips Update can replay.
    /// </summary>
    public void LoadBoardGirl()
    {
        int ID = 200101;
        Model = CommonData.Instance.ShopTalkTable.Data[ID].Model;
        GameObject girlObject = NGUITools.AddChild(contents, Resources.Load("Model/" + Model) as GameObject);

        girlObject.transform.localScale = new Vector3(950f, 950f, 950f);
        // The world position is set first and only local x is overwritten next, so y and z keep
        // the values converted from that world placement.
        girlObject.transform.position = new Vector3(-0.78f, -0.94f, 0.7f);
        girlObject.transform.localPosition = new Vector3(-235, girlObject.transform.localPosition.y, girlObject.transform.localPosition.z);
        girlObject.transform.localEulerAngles = new Vector3(0, 145, 0);
        girlObject.layer = LayerMask.NameToLayer("Character");

        // Layers are not inherited by children, so every descendant is moved to Character for the
        // whole model to render on that layer.
        Transform[] t = girlObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < t.Length; i++)
            t[i].gameObject.layer = LayerMask.NameToLayer("Character");

        GirlAnimation = girlObject.AddComponent<Animation>();

        string[] motionList = CommonData.Instance.ShopTalkTable.Data[ID].Motion.Split(';');
        AddAnimationClip(motionList[0], WrapMode.Loop);
        string[] faceList = CommonData.Instance.ShopTalkTable.Data[ID].Face.Split(';');
        AddAnimationClip(faceList[0], WrapMode.Loop);
    }

    private void SetupTalkBtn()
    {
        EventDelegate.Add(TalkBtn.GetComponent<UIButton>().onClick, OnTalkClick);
    }

    /// <summary>
    /// Uses the random Mouse talk type and records the tap through UIButtonRecordTable.
    /// </summary>
    public void OnTalkClick()
    {
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();//按鈕cd
            TalkType = (int)LotteryTalk.Mouse;
            BoardGirlPlay();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PvpShopPage
     , UIButtonRecordTable.buttonName.boardGirl);
        }
    }

    /// <summary>
    /// Every case except Mouse resets TalkOrder to 0 and fetches a fixed line. Mouse fetches a
    /// random line and passes TalkOrder by ref, so the value the table writes back carries over to
    /// the next tap. Any other TalkType value changes nothing.
    /// </summary>
    public void BoardGirlPlay()
    {

        switch (TalkType)
        {
            case (int)LotteryTalk.Start:

                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case (int)LotteryTalk.Mouse:

                CommonData.Instance.ShopTalkTable.GetRandomTalk(ShopType, TalkType, ref TalkID, ref GroupID, ref TalkOrder);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case (int)LotteryTalk.Complete:

                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case (int)LotteryTalk.Leave:

                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case (int)LotteryTalk.ForceLeave:

                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);
                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
        }
    }

    /// <summary>
    /// Motion and Face are split on ';': entry 0 becomes the idle clip for Update, and entry 1, if
    /// present and loaded, plays now. For example, "idleA;wave" stores idleA and plays wave, and
    /// Update switches to idleA once wave ends. A single entry plays nothing here, and Update
    /// starts the idle clip as soon as no clip is playing.
    /// </summary>
    private void SetPlayAnimation(int groupID)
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

    /// <summary>
    /// Indexing GirlAnimation by name gives null for a missing clip, and only missing clips are
    /// loaded. Entry 0 is added as a loop so the idle clip keeps playing, and later entries use
    /// Default so they end and let Update switch back.
    /// </summary>
    private void CheckClipExist(string[] motionList)
    {
        for (int i = 0; i < motionList.Length; ++i)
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
    /// Tries Resources first, then an asset bundle read from streaming assets. Unload(false) frees
    /// the bundle but keeps the loaded clip. The clip is instantiated so that setting wrapMode does
    /// not change the shared asset. Empty names and clips already on the component are skipped.
    /// </summary>
    private void AddAnimationClip(string clipName, WrapMode wrapMode)
    {
        AnimationClip aniClip = null;
        if (!string.IsNullOrEmpty(clipName) && GirlAnimation.GetClip(clipName) == null)
        {
            aniClip = Resources.Load("animation/" + clipName) as AnimationClip;
            if (aniClip == null)
            {
                AssetBundle bundle = ReadAssetFile.GetRawFromStreamingAssets(clipName);
                if (bundle != null)
                {
                    aniClip = bundle.Load(clipName) as AnimationClip;
                    bundle.Unload(false);
                }
            }
        }

        if (aniClip != null)
        {
            aniClip = Instantiate(aniClip) as AnimationClip;
            aniClip.wrapMode = wrapMode;
            GirlAnimation.AddClip(aniClip, clipName);
        }
    }

    #endregion

    #region ShopManager

    /// <summary>
    /// Registers this page with ShopManager, then hides both shop arrows when fewer than two shops
    /// are available, since there is nothing to switch to.
    /// </summary>
    private void ShopManagerSignUp()
    {
        ShopManager.Instance.ShopPageName = "RouletteShopPage";
        ShopManager.Instance.GetAvailableShop();

        if (ShopManager.Instance.AvailableShopList.Count < 2)
        {
            ShopToLeftBtn.SetActive(false);
            ShopToRightBtn.SetActive(false);
        }
    }

    private void SetupShopManagerBtn()
    {
        ShopManagerBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString((int)TextForMatID.ShopManager);
        EventDelegate.Add(ShopManagerBtn.GetComponent<UIButton>().onClick, OnShopManagerClick);
        EventDelegate.Add(ShopToLeftBtn.GetComponent<UIButton>().onClick, OnShopToLeftClick);
        EventDelegate.Add(ShopToRightBtn.GetComponent<UIButton>().onClick, OnShopToRightClick);
    }

    /// <summary>
    /// Opens the shop list 50 units in front of the contents and moves it and every descendant to
    /// the Default layer, because layers set on the parent do not reach its children.
    /// </summary>
    private void OnShopManagerClick()
    {
        GameObject goODList = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ShopList") as GameObject);
        goODList.transform.localPosition = Vector3.back * 50;
        goODList.layer = LayerMask.NameToLayer("Default");

        Transform[] childrenTrans = goODList.GetComponentsInChildren<Transform>();
        for (int i = 0; i < childrenTrans.Length; i++)
        {
            childrenTrans[i].gameObject.layer = LayerMask.NameToLayer("Default");
        }

        goODList.GetComponent<ShopList>().init();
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
    /// DestroyImmediate removes contents now, not at the end of the frame, so a page pushed right
    /// afterwards does not overlap the old widgets; nulling the field lets the next Show rebuild.
    /// </summary>
    private void FakeHiding()
    {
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
    /// Nulls the page references, then calls MRelease.ClearAllObjectPoint on this component as it
    /// is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        CleanUp();
        MRelease.ClearAllObjectPoint(this);
    }
}
