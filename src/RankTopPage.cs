/*
 * Builds and runs a PvP ranking page that lists the top players and lets the user worship the
 * highest-ranked ones for points. Show builds the widgets under the page panel, asks PvpRankBattle
 * for the top list, and on success copies it into all_data and fills a grid with one RankItem per
 * player. Rank 1 to 3 entries get a worship button when the daily count allows it and the entry is
 * not the user; OnWorship sends the request and WorshipCallBack grants the reward. The static
 * useCardInfo flag carries across a visit to a card's info page so the next Show keeps the
 * existing grid. Leaving destroys only the contents object, so the next Show rebuilds them under
 * the kept panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Game;

public class RankTopPage : UIPageManager.UIPage
{
    public AnimationClip[] contentsAni;
    /// <summary>
    /// Fed to the TouchScrollPanel as its page data in EnterPage.
    /// </summary>
    private Pvp.Player[] AllData = new Pvp.Player[0];

    List<Pvp.Player> opponents;
    List<GameObject> opponentItems;
    int page;
    GameObject leftArrow;
    GameObject rightArrow;
    GameObject[] Btn;
    GameObject panel;
    GameObject contents;
    TouchScrollPanel itemPanel;
    WidgetsCollector widgets;
    UIPageManager manager;
    CardSelector cardselector;
    CardSampleInfoPage cardSampleInfoPage;
    List<Pvp.Player> all_data;
    /// <summary>
    /// Static, so it survives the page being hidden. It is true while a card's info page is open
    /// from this list, which stops the next Show from rebuilding the grid.
    /// </summary>
    public static bool useCardInfo = false;

    public GameObject itemPref;
    /// <summary>
    /// Grid rows made by SetGridItem, kept so the next refresh can destroy them before adding new
    /// ones.
    /// </summary>
    private List<GameObject> targetList = new List<GameObject>();

    /// <summary>
    /// Spacing of the paged layout: x is the column offset and y the first row's height. For
    /// example, item 5 gets y = 70 + (-100 * 1) = -30.
    /// </summary>
    private Vector2 itemUnit = new Vector2(214.2f, 70);
    private float itemYShift = -100;

    WidgetsCollector widgetCollector;
    GameObject scrollPanel;

    GameObject ScrollView;
    GameObject ScrollBar;
    GameObject ScrollViewBG;
    GameObject ScrollObj;
    GameObject ScrollPanel;

    public override string Name
    {
        get { return "RankTopPage"; }
    }

    public Pvp.Player[] ALLData
    {
        get { return AllData; }
        set { AllData = all_data.ToArray(); }
    }

    int m_iCamp;
    GameObject aniTop;
    public override void Show(UIPageManager.UIPage p)
    {
        SetupUIWidgets(p.PagePanel.gameObject);	//只建立一次
        // The callback only fills the grid when the request succeeded and the user is not coming
        // back from card info.
        PvpRankBattle.GetTopList(delegate(bool result, string msg){
            if (result && !useCardInfo)
            {
                UpdatePvpRankBattleInfo();
                SetGridItem();
            }
        });
    }

    private void SetGridItem()
    {
        // Does nothing until the widgets exist and the top list holds at least one player, so an
        // empty list leaves the previous rows in place.
        if(ScrollView !=null && all_data!=null && all_data.Count>0)
        {
            foreach(GameObject obj in targetList)
            {
                Destroy(obj);
            }
            targetList.Clear();

            for (int i = 0; i < all_data.Count; i++)
            {
                GameObject obj = NGUITools.AddChild(ScrollView, itemPref);
                RankItem rankItem = obj.GetComponent<RankItem>();
                rankItem.parent = this.gameObject;
                rankItem.BattlePlayer = all_data[i];

                // Worship is offered only for ranks below 4, when the daily counter for that rank
                // is zero or less, and when the player is not the user. The counter key is 100000
                // plus the rank, so rank 2 reads key 100002.
                if (all_data[i].rank < 4 
                    && Game.GameApp.Instance.SelfData.dailypvpWorshipCount[100000 + all_data[i].rank] <= 0  
                    && all_data[i].accountId != Game.GameApp.Instance.SelfData.Account)
                {
                    rankItem.Button.gameObject.SetActive(true);

                    EventDelegate.Add(rankItem.Button.onClick, OnWorship);
                }

                targetList.Add(obj);
            }

            // The grid is repositioned one frame after the rows are added. Two frames after that,
            // the view is reset and shown, so it only appears once the rows are laid out.
            CDaemon.CallAfterFrames(1, delegate(){
                ScrollView.GetComponent<UIGrid>().repositionNow = true;
            });
            CDaemon.CallAfterFrames(3, delegate(){
                ScrollView.transform.localPosition = new Vector3(0, ScrollView.transform.localPosition.y, -5);
                // Puts the scroll bar almost at its start.
                ScrollBar.GetComponent<UIScrollBar>().value = 0.02f;

                ScrollView.SetActive(true);
                useCardInfo = false;
            });
        }
    }

    public override void Hide()
    {
        // Destroys the panel at once and drops the references, so the next Show builds everything
        // again from scratch.
        UnityEngine.Object.DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Cast throws if any top-list entry is not a Pvp.Player.
    /// </summary>
    private void UpdatePvpRankBattleInfo()
    {
        all_data = new List<Pvp.Player>();
        all_data = PvpRankBattle.topList.Cast<Pvp.Player>().ToList();
    }

    private void SetupUIWidgets(GameObject parent)
    {
        // The contents survive a trip to card info. OnCardBtnClick destroyed the title and hid
        // ScrollPanel, so only those two are restored here.
        if (contents != null)
        {
            SetupAniTop();
            ScrollPanel.SetActive(true);
            return;
        }

        if (cardselector != null) { return; }
        // FakeHiding keeps the panel and destroys only the contents, so a later Show reuses the
        // panel and adds new contents under it.
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "RankTopPagePanel";
            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "RankTopPageContents";
        contents.transform.localPosition = Vector3.zero;

        scrollPanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GuildScrollPanel") as GameObject);
        widgetCollector = scrollPanel.GetComponent<WidgetsCollector>();

        SetupAniTop();
        SetupBasicWidget();

        // Stays hidden until SetGridItem has filled and positioned it.
        ScrollView.SetActive(false);
        
        SetupInitPos();
    }

    private void SetupInitPos()
    {
        this.ScrollPanel.transform.localPosition = new Vector3(0, 0, 0);
        ScrollBar.transform.localPosition = new Vector3(395, 30, 0);
        ScrollView.GetComponent<UIGrid>().cellHeight = 100;
        ScrollObj.transform.localPosition = new Vector3(0, -100, 0);
        ScrollViewBG.transform.localPosition = new Vector3(0, -60, 0);
    }

    private void SetupBasicWidget()
    {
        // The slot order in the prefab's WidgetsCollector is fixed: view, bar, background, scroll
        // object, then panel.
        ScrollView = widgetCollector.collects[0] as GameObject;
        ScrollBar = widgetCollector.collects[1] as GameObject;
        ScrollViewBG = widgetCollector.collects[2] as GameObject;
        ScrollObj = widgetCollector.collects[3] as GameObject;
        ScrollPanel = widgetCollector.collects[4] as GameObject;
    }

    private void SetupAniTop()
    {
        // Back goes to OnBackPage and the home button goes to GotoMainPage. A new title is made
        // each time, because OnCardBtnClick destroys the old one.
        UIGeneralTopTitle atl = UIGeneralTopTitle.ShowTop(contents,
                                                          CommonData.Instance.TranslatedString(5000244/*TitleName*/),
                                                          OnBackPage,
                                                          GotoMainPage,
                                                          null,
                                                          null,
                                                          null,
                                                          0,
                                                          m_iCamp,
                                                          true);
        aniTop = atl.gameObject;

        atl.gameObject.name = "Ani_Top";
    }

    void GotoMainPage()
    {
        // Destroys the contents before the page stack changes, so this page keeps only its panel.
        FakeHiding();

        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
        
    }

    void OnBackPage()
    {
        // Resets the flag right away, although the actual exit runs later through OnBtnBackPage.
        OnBtnBackPage(true);
        useCardInfo = false;
    }

    void OnBtnClicked(GameObject src)
    {
    }

    void SetupArrow()
    {
        // Each arrow sends EnterPreviousPage or EnterNextPage to this object by message name, so
        // those method names must stay as they are.
        GameObject ani_arrow = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        ani_arrow.name = "Ani_Arrow";

        leftArrow = ani_arrow.transform.FindChild("LButton").gameObject;
        MainUIGeneral.AddCourseButton(leftArrow, "storepageswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(leftArrow, this.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(leftArrow);

        rightArrow = ani_arrow.transform.FindChild("RButton").gameObject;
        MainUIGeneral.AddCourseButton(rightArrow, "storepageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow, this.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(rightArrow);

        ani_arrow.transform.localPosition = new Vector3(0, -50, -1);
    }

    /// <summary>
    /// Builds an eight-per-page TouchScrollPanel whose layout, item binding and page-change events
    /// call back into LayoutItems, MakeItem and OnPageChanged.
    /// </summary>
    private void SetupItems()
    {
        TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();

        prop.itemPrefab = Resources.Load("UILocal/Prefabs/RankItems") as GameObject;
        RankItem fs = prop.itemPrefab.GetComponent<RankItem>();
        // This sets parent on the loaded prefab itself, so every copy made from it starts with
        // this page as its parent.
        fs.parent = this.gameObject;

        prop.pageDistance = 1024f;
        prop.Data = new object[0];
        prop.layoutCallback = LayoutItems;
        prop.makeItemCallback = MakeItem;
        prop.itemsPerPage = 8;
        prop.btnClickedCallback = OnBtnClicked;
        prop.scrollPageChanged = OnPageChanged;

        prop.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
        prop.pageIdxPosition = new Vector3(0, -300, -1);

        itemPanel = TouchScrollPanel.CreatePanel(contents,
                                                    Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject,
                                                    prop);
    }

    public void OnCardBtnClick(GameObject src)
    {
        Debug.Log("OnCardBtnClick");

        Debug.Log("src name:" + src.name);
        // Removes the title, which SetupUIWidgets recreates on the next Show.
        Destroy(aniTop);
        useCardInfo = true;
        src.SendMessage("OnCardButtonLongPress", src, SendMessageOptions.DontRequireReceiver);
        // Five frames later the card button's message component is turned back on and the list is
        // hidden while the info page is up.
        CDaemon.CallAfterFrames(5, delegate()
        {
            src.GetComponent<UIButtonMessageEx>().enabled = true;
            ScrollPanel.SetActive(false);
        });
        
    }

    void EnterPage(int to)
    {
        page = to;
        // Hands the current list to the scroll panel as an array and sets its page, then clears
        // the local list.
        ALLData = all_data.ToArray();
        itemPanel.Data = ALLData;
        itemPanel.Page = to;
        AllData = null;
        all_data.Clear();
    }

    void LayoutItems(GameObject[] aniItems)
    {
        // Expects at least eight items: index 0 to 3 fill the left column and 4 to 7 the right
        // one.
        for (int i = 0; i < 8; i++)
        {
            Vector3 targetPos;
            targetPos = new Vector3();
            if (aniItems[i].transform.parent.name == "FirstPage")
            {
                if (i / 4 == 0)
                {
                    targetPos.x = -720;
                }
                else
                {
                    targetPos.x = 720;
                }
            }
            else if (aniItems[i].transform.parent.name == "NextPage")
            {
                if (i / 4 == 0)
                {
                    targetPos.x = -itemUnit.x;
                }
                else
                {
                    targetPos.x = itemUnit.x;
                }
            }

            if (i % 4 == 0)
            {
                targetPos.y = itemUnit.y;
            }
            else if (i % 4 == 2)
            {
                targetPos.y = -itemUnit.y;
            }
            else if (i % 4 == 3)
            {
                targetPos.y = -2 * itemUnit.y;
            }

            // The row comes only from i % 4. For example, item 2 gets y = 70 - 200 = -130.
            targetPos.y = itemUnit.y + itemYShift * (i % 4);
            aniItems[i].transform.localPosition = targetPos;

            if (aniItems[i].transform.parent.name == "FirstPage")
            {
                // First-page items slide in from x = ±720 to ±158, each row starting 0.1 s after
                // the one above.
                TweenPosition tp = aniItems[i].AddComponent<TweenPosition>();
                if (i / 4 == 0)
                {
                    tp.duration = 0.2f;
                    tp.delay = 0.1f * i;
                    tp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0.9f, -1f, 1f));
                    tp.from = new Vector3(-720, itemUnit.y + itemYShift * i, 0);
                    tp.to = new Vector3(-158, itemUnit.y + itemYShift * i, 0);
                }
                else
                {
                    tp.duration = 0.2f;
                    tp.delay = 0.1f * (i % 4);
                    tp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0.9f, -1f, 1f));
                    tp.from = new Vector3(720, itemUnit.y + itemYShift * (i % 4), 0);
                    tp.to = new Vector3(158, itemUnit.y + itemYShift * (i % 4), 0);
                }
                // Stored so that DelayTweenPos can move these items back off-screen later.
                Btn = aniItems;
            }
        }
    }

    void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        RankItem rank = aniItem.GetComponent<RankItem>();
        // Binds the player for this item, or null if the data is not a Pvp.Player.
        rank.BattlePlayer = data as Pvp.Player;

        //AddBtn click event
        if (rank.Button.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonMessage(rank.Button.gameObject, this.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(rank.Button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(rank.Button.gameObject);
        }     
    }

    void EnterPreviousPage(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        itemPanel.PrevPage();
        UpdateArrows();
    }

    void EnterNextPage(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        itemPanel.NextPage();
        UpdateArrows();
    }

    void UpdateArrows()
    {
        // Gives the zero-based index of the last page. With 8 per page, 16 items give 2 - 1 = 1
        // and 17 items give 2 + 0 = 2; 0 items give -1, which hides the right arrow.
        int totalDataPage = (itemPanel.Data.Length / itemPanel.ItemsPerPage) +
                            (((itemPanel.Data.Length % itemPanel.ItemsPerPage) == 0) ? -1 : 0);

        if (page == 0)
        {
            leftArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
        }

        if (page >= totalDataPage)
        {
            rightArrow.SetActive(false);
        }
        else
        {
            rightArrow.SetActive(true);
        }
    }

    void OnPageChanged(TouchScrollPanel src)
    {
        page = itemPanel.Page;
        UpdateArrows();
    }


    void OnBtnBackPage(bool isLeft)
    {
        // The IsClickBtn flag blocks repeated presses. LeavePage then runs 0.6 s later.
        if(!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            Invoke("LeavePage", 0.6f);
        }
    }

    /// <summary>
    /// Starts a 0.2 s tween taking Btn[i] back to x = -720 for the left column or 720 for the right
    /// one, then waits 0.1 s. It needs LayoutItems to have set Btn first.
    /// </summary>
    IEnumerator DelayTweenPos(int i)
    {
        if (i / 4 == 0)
        {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-720, itemUnit.y + itemYShift * i, 0));
        }
        else
        {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(720, itemUnit.y + itemYShift * (i % 4), 0));
        }
        yield return new WaitForSeconds(0.1f);
    }

    private void LeavePage()
    {
        FakeHiding();

        manager.PopPage();
        // After the pop, MainPage is pushed only when the page at the end of spritePage's list
        // prints exactly as that TopFrame clone string.
        if (manager.spritePage[manager.spritePage.Count - 1].ToString() == "TopFrame(Clone) (TopFrame)")
        {
            manager.PushPage("MainPage");
        }
    }

    void Start()
    {

    }

    void Update()
    {
    }

    void Awake()
    {
    }

    void CleanPart()
    {
        contents = null;
    }

    void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    void FakeHiding()
    {
        // Unlike Hide, this keeps the panel and destroys only the contents. CleanPart nulls the
        // reference so SetupUIWidgets rebuilds them.
        useCardInfo = false;
        Destroy(contents);
        CleanPart();
    }

    void OnWorship()
    {
        // The pressed button's parent holds the RankItem. Its button object and rank are stored
        // for WorshipCallBack.
        var rankItem = UIButton.current.transform.parent.gameObject.GetComponent<RankItem>();
        target = rankItem.button.gameObject;
        Debug.Log("OnWorship: " + rankItem.BattlePlayer.accountId.ToString());
        worshiperRank = rankItem.BattlePlayer.rank;
        // Assigning the listener replaces any previous handler, so only WorshipCallBack gets the
        // reply.
        Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_worshiper = WorshipCallBack;
        Game.GameApp.Instance.MsgHandler.rank_battle_worshiper(rankItem.BattlePlayer.accountId, rankItem.BattlePlayer.rank);
    }

    private int worshiperRank;
    GameObject target;
    void WorshipCallBack(WebMsg msg)
    {
        Game.rank_battle_worshiper rankItem = msg as Game.rank_battle_worshiper;
        // On failure nothing changes and the worship button stays visible.
        if (rankItem._result)
        {
            target.SetActive(false);

            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = MainUIGeneral.FormatString(5002111);
            info.infomation = CommonData.Instance.TranslatedString(5120903);

            // The reward amount in the box comes from the worship point table entry for the rank
            // stored by OnWorship. The action adds the same amount to pvpPoint[1] and refreshes
            // the top frame.
            UIMessageBox.ShowIcon(info,
                this.PagePanel,
                Pvp.GetPvpIcon(Pvp.PvpType.OneByOne),
                CommonData.Instance.WorshipPointTable.Data[worshiperRank].GetPoint,
                new Action[]{
                    delegate()
                    {
                        PlayerData.Instance.pvpPoint[1] += CommonData.Instance.WorshipPointTable.Data[worshiperRank].GetPoint;
                        Main.Instance.topFrame.Refresh();
                    }
                });
        }
    }
}
