/*
 * Builds and runs a friends screen with tabs for the friend list, recently active friends for
 * linked battle, suggested players and incoming requests, plus sorting, gift collection and batch
 * replies to requests. Show creates a panel and fetches the contact list at most every five
 * minutes. When the list is ready, SetupMain instantiates the content prefab and wires its buttons
 * to the shared OnBtnClicked dispatcher, then SetupAniTop builds the tab strip. Every list is
 * drawn by AddItem, which fills a ScrollPanel from one of several data sources and animates the
 * first rows in before RePostion turns scrolling back on. Server replies arrive through callbacks
 * registered on MsgHandler, and a player-wide IsClickBtn flag blocks overlapping clicks.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Game;

public class FriendsPage : UIPageManager.UIPage
{
    /// <summary>
    /// Translated captions indexed by SortType 0 to 4, in the same order as the ForceSort,
    /// TimeSort, ClassSort, StarSort and TypeSort button captions set in SetupMain. They are built
    /// once, when the page object is created.
    /// </summary>
    private string[] sortLabelID = new string[] { CommonData.Instance.TranslatedString(5000958), CommonData.Instance.TranslatedString(5000959), CommonData.Instance.TranslatedString(5000962), CommonData.Instance.TranslatedString(5000961), CommonData.Instance.TranslatedString(5000960) };

    public override string Name
    {
        get { return "FriendsPage"; }
    }

    /// <summary>
    /// Time.time of the last suggested-helper load, written by OnGetSuggestHelperList.
    /// </summary>
    private float helperGotTime = -1800f;

    public GameObject FriendItem;
    public GameObject FriendConnectBattleItem;
    public GameObject FriendAddItem;
    public GameObject FriendRequestItem;
    
    /// <summary>
    /// Root object of this page; SetupUIWidgets creates it if it is not assigned, and Hide destroys
    /// it.
    /// </summary>
    public GameObject panel;

    private GameObject parentobj;
    /// <summary>
    /// Per-show container under panel that holds the content prefab and overlays; a non-null value
    /// makes SetupUIWidgets skip rebuilding.
    /// </summary>
    private GameObject contents;
    public GameObject anitop;
    /// <summary>
    /// Working list handed to AddItem or the suggestion callback. AddItem clears and nulls it after
    /// drawing, so each caller must set it right before use.
    /// </summary>
    private List<ContactInfo> contactInfoList;
    /// <summary>
    /// Up to four suggested non-friends shown on the suggestion tab; ResetScroll removes entries as
    /// they are handled.
    /// </summary>
    private List<ContactInfo> SuggestList = new List<ContactInfo>();
    /// <summary>
    /// Row objects created by the latest AddItem or SearchFriendList call, in the same order as the
    /// data source used to fill them.
    /// </summary>
    private List<GameObject> FriendsData;
    private int friendCount;
    /// <summary>
    /// Earliest server time at which showing the page refetches the contact list; each fetch sets
    /// it five minutes ahead.
    /// </summary>
    private DateTimeOffset ResetFriendListTime;
    /// <summary>
    /// Same throttle for the linked-battle tab, set ten seconds ahead.
    /// </summary>
    private DateTimeOffset ResetCBListTime;
    /// <summary>
    /// True while the sort rule panel is slid open.
    /// </summary>
    private bool isExpansion = false;
    /// <summary>
    /// Set once a friend-limit message box has been shown during a batch reply, so later failures
    /// in the same batch show no more boxes.
    /// </summary>
    private bool isInvitation = false;
    private int SortType = 0;
    /// <summary>
    /// Set by SetupAniTop when the linked-battle tab is left out; the tab handlers then use one
    /// index lower for the later tabs.
    /// </summary>
    private bool IsCloseFriendBattle;

    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        SetupUIWidgets(p.PagePanel.gameObject);
    }

    /// <summary>
    /// Destroying panel removes every child widget; CleanUp then nulls panel and contents so the
    /// next Show rebuilds from scratch.
    /// </summary>
    public override void Hide()
    {
        GameObject.Destroy(panel);
        CleanUp();
    }


    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    private UIPageManager manager;


    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    private WidgetsCollector widgetCollector;

    /// <summary>
    /// First-show flag: the first SetupUIWidgets always fetches the contact list, and later ones
    /// fetch only once ResetFriendListTime has passed.
    /// </summary>
    private bool RestFListEnable = true;

    /// <summary>
    /// Creates panel at depth 5 when it is missing, plus a fresh contents container. It then either
    /// fetches the contact list or, within the five-minute window, builds the page at once from
    /// cached data. Example: a first show at minute 0 fetches and sets the limit to minute 5; a
    /// show at minute 3 calls FinishRetFriendList(null) directly; a show at minute 6 fetches again.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
    {
        // Existing contents mean the page is already laid out, so a second Show changes nothing.
        if (contents != null)
            return;

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "FriendsPagePanel";
            panel.AddComponent<UIPanel>();
            panel.GetComponent<UIPanel>().depth = 5;
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "FriedsPagePanelContents";
        contents.transform.localPosition = Vector3.zero;

        if (RestFListEnable)
        {
            ResetFriendListTime = ServerTime.Now;
            // Adds five minutes to the DateTime part, which converts back to DateTimeOffset on
            // assignment.
            ResetFriendListTime = ResetFriendListTime.DateTime.AddMinutes(5);
            // The UI is built only when the server answers and FinishRetFriendList runs.
            GameApp.Instance.MsgHandler.GetContactList(FinishRetFriendList);
            RestFListEnable = false;
        }
        else
        {
            if (ServerTime.Now > ResetFriendListTime)
            {
                ResetFriendListTime = ServerTime.Now;
                ResetFriendListTime = ResetFriendListTime.DateTime.AddMinutes(5);
                GameApp.Instance.MsgHandler.GetContactList(FinishRetFriendList);
            }
            else
                FinishRetFriendList(null); 
        }
    }
    /// <summary>
    /// Builds the content before the tab strip. SetupMain's SetupScrollPanel still needs the
    /// FriendPageTopIdx entry that SetupAniTop reads and then removes.
    /// </summary>
    public void FinishRetFriendList(WebMsg msg)
    {
        SetupMain();
        SetupAniTop();

        // Puts the friend badge 60 units to the right of the request tab. That tab is button 2
        // when the linked-battle tab is hidden and button 3 otherwise.
        if (!IsOpenFriendsConnectBattle)
        {
            UIBottomStater.Show(anitop.GetComponent<UIGeneralTopTitle>().BtnObj[2], new Vector3(60f, 0f, 0f), new StaterManager.Type[] { StaterManager.Type.Friend });
        }
        else
        {
            UIBottomStater.Show(anitop.GetComponent<UIGeneralTopTitle>().BtnObj[3], new Vector3(60f, 0f, 0f), new StaterManager.Type[] { StaterManager.Type.Friend });
        }    
    }

    /// <summary>
    /// The tab arrays are written in full order. When linked battle is closed, entries 2 and 3
    /// slide down into 1 and 2, one callback is removed and btCount becomes 3, so the stale fourth
    /// entry lies beyond the count passed to ShowTop.
    /// </summary>
    private void SetupAniTop()
    {
        string[] buttonText = { CommonData.Instance.TranslatedString(5000902), CommonData.Instance.TranslatedString(5120351), CommonData.Instance.TranslatedString(5000963), CommonData.Instance.TranslatedString(5000904) };
        string[] buttonStringParam = { "friendsList", "friendsConnectBattle", "friendsCheck", "friendsAdd" };
        List<EventDelegate.Callback> callbackList = new List<EventDelegate.Callback>() { OnFriendsList, OnFriendsConnectBattle, OnFriendsCheck, OnFriendsAdd };

        int btCount = buttonText.Length;
        if (!IsOpenFriendsConnectBattle)
        {
            buttonText[1] = buttonText[2];
            buttonText[2] = buttonText[3];

            buttonStringParam[1] = buttonStringParam[2];
            buttonStringParam[2] = buttonStringParam[3];

            callbackList.RemoveAt(1);
            btCount = btCount - 1;

            IsCloseFriendBattle = true;
        }

        // The strip is built once per anitop; later calls only repeat the array shifting.
        if (anitop == null)
        {
            int topIdx = 0;

            // A tab index stored by another scene picks the starting tab; it is removed here so it
            // applies only once.
            if (CrossSceneDataModel.Instance.intTable.ContainsKey("FriendPageTopIdx"))
            {
                topIdx = CrossSceneDataModel.Instance.intTable["FriendPageTopIdx"];
                CrossSceneDataModel.Instance.intTable.Remove("FriendPageTopIdx");
            }

            UIGeneralTopTitle uiTop = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5000008),
                                            new UIGeneralTopTitle.btnCallBack(OnBackClicked),
                                            new UIGeneralTopTitle.btnCallBack(GotoMainPage),
                                            buttonText, buttonStringParam, callbackList, btCount, topIdx, false);

            anitop = uiTop.gameObject;
        }
    }

    /// <summary>
    /// Advances CourseManager to its next step, slides the title buttons, top frame, tab buttons
    /// and windows off screen over 0.2 s, and shrinks the list to zero scale.
    /// </summary>
    private void GotoMainPage()
    {
        CourseManager.Instance.NextStepForSendMessage();

        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        // Target x is half the screen width minus 905, so a 1136-wide screen gives 568 - 905 =
        // -337; target y is half the screen height plus 115.
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0f + (Main.Instance.GetGameeScreenSize().x / 2f - 888f) - 17f, Main.Instance.GetGameeScreenSize().y / 2f + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2f + 120f, 0f));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024f, 0f, 0f));
        TweenPosition.Begin(Window_Top, 0.2f, new Vector3(300, Window_Top.transform.localPosition.y, Window_Top.transform.localPosition.z));
        TweenPosition.Begin(Window_Down, 0.2f, new Vector3(0f, -500, 0f));
        TweenScale.Begin(FriendScrollPanel, 0.2f, Vector3.zero);

        // Invoke finds the method by name, so renaming LeavePageToMain breaks this call; the 0.22
        // s delay lets the 0.2 s tweens finish first.
        Invoke("LeavePageToMain", 0.22f);
    }

    /// <summary>
    /// Pops every page above the bottom one and pushes the main page.
    /// </summary>
    private void LeavePageToMain()
    {
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// The widget getters read fixed slots of the content prefab's WidgetsCollector, so the slot
    /// numbers must match the prefab's order. The GameObject getters return null until SetupMain
    /// has created the collector.
    /// </summary>
    public GameObject FriendScrollPanel
    {
        get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; }
    }

    private GameObject FriendsList
    {
        get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; }
    }

    private GameObject FriendsRecommend
    {
        get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; }
    }

    private GameObject ApplicationList
    {
        get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; }
    }

    private GameObject SearchBtn
    {
        get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null; }
    }
    
    /// <summary>
    /// The label and sprite getters have no collector check, so SetupMain must run before they are
    /// read.
    /// </summary>
    private UILabel IDLabel
    {
        get { return (widgetCollector.collects[5] as GameObject).GetComponent<UILabel>(); }
    }

    private GameObject SortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[6] as GameObject : null; }
    }

    private GameObject Get_SetBtn
    {
        get { return widgetCollector ? widgetCollector.collects[7] as GameObject : null; }
    }

    private UILabel TotalNumber
    {
        get { return (widgetCollector.collects[8] as GameObject).GetComponent<UILabel>(); }
    }

    private UILabel GetNumber
    {
        get { return (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>(); }
    }

    private GameObject RuleContent
    {
        get { return widgetCollector ? widgetCollector.collects[10] as GameObject : null; }
    }

    private GameObject ForceSortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[11] as GameObject : null; }
    }

    private GameObject TimeSortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[12] as GameObject : null; }
    }

    private GameObject ClassSortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[13] as GameObject : null; }
    }

    private GameObject StarSortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[14] as GameObject : null; }
    }

    private GameObject TypeSortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[15] as GameObject : null; }
    }

    private UILabel sortLabel
    {
        get { return (widgetCollector.collects[16] as GameObject).GetComponent<UILabel>(); }
    }

    private GameObject AddBagBtn
    {
        get { return widgetCollector ? widgetCollector.collects[17] as GameObject : null; }
    }

    private GameObject ChangeBtn
    {
        get { return widgetCollector ? widgetCollector.collects[18] as GameObject : null; }
    }

    private UILabel Check_Total
    {
        get { return (widgetCollector.collects[19] as GameObject).GetComponent<UILabel>(); }
    }

    private GameObject UnderFriend
    {
        get { return widgetCollector ? widgetCollector.collects[20] as GameObject : null; }
    }

    private GameObject UnderCheckFriends
    {
        get { return widgetCollector ? widgetCollector.collects[21] as GameObject : null; }
    }

    private GameObject UnderAddFriends
    {
        get { return widgetCollector ? widgetCollector.collects[22] as GameObject : null; }
    }

    private GameObject AllAgreeBtn
    {
        get { return widgetCollector ? widgetCollector.collects[23] as GameObject : null; }
    }

    private GameObject AllCancelBtn
    {
        get { return widgetCollector ? widgetCollector.collects[24] as GameObject : null; }
    }

    private UILabel Add_Total
    {
        get { return (widgetCollector.collects[25] as GameObject).GetComponent<UILabel>(); }
    }

    private UISprite BackSprite
    {
        get { return (widgetCollector.collects[26] as GameObject).GetComponent<UISprite>(); }
    }

    private UILabel NoDataLabel
    {
        get { return (widgetCollector.collects[27] as GameObject).GetComponent<UILabel>(); }
    }

    public GameObject Window_Top
    {
        get { return widgetCollector ? widgetCollector.collects[28] as GameObject : null; }
    }

    public GameObject Window_Down
    {
        get { return widgetCollector ? widgetCollector.collects[29] as GameObject : null; }
    }

    /// <summary>
    /// Instantiates the content prefab under contents, clears the shared click lock, sets the
    /// scroll area and labels, then wires every button. The friend-list tab starts disabled because
    /// a disabled tab button marks the selected tab.
    /// </summary>
    public void SetupMain()
    {
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/FriedsPageContents") as GameObject).GetComponent<WidgetsCollector>();
        GameApp.Instance.SelfData.IsClickBtn = false;
        widgetCollector.transform.localPosition = Vector3.zero;
        // Scroll setup queues the first list for the next frame, so it runs after the label and
        // button setup below.
        SetupScrollPanel();
        IDLabel.text = CommonData.Instance.TranslatedString(5000912) + GameApp.Instance.SelfData.AccountID;

        // Count labels read caption plus friends/maximum; for example, 12 friends out of 50 ends
        // in "12/50".
        TotalNumber.text = CommonData.Instance.TranslatedString(5000911) + GameApp.Instance.SelfData.Friends.ToList().Count + "/" + GameApp.Instance.SelfData.MaxFriendNum;

        // Shows the count of received gifts over the FriendGift limit from VipTable at the
        // player's VIP level.
        GetNumber.text = CommonData.Instance.TranslatedString(5000944) + Game.PlayerData.Instance.GetReceivedFriendGiftCount() + "/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].FriendGift;
        Check_Total.text = CommonData.Instance.TranslatedString(5000911) + GameApp.Instance.SelfData.Friends.ToList().Count + "/" + GameApp.Instance.SelfData.MaxFriendNum;
        Add_Total.text = CommonData.Instance.TranslatedString(5000911) + GameApp.Instance.SelfData.Friends.ToList().Count + "/" + GameApp.Instance.SelfData.MaxFriendNum;
        // The background fills the screen height less 210, so a 960-high screen gives 750.
        BackSprite.height = (int)Main.Instance.GetGameeScreenSize().y - 210;

        SetupBtn(FriendsList, "FriendsList");
        SetupBtn(FriendsRecommend, "FriendsRecommend");
        SetupBtn(ApplicationList, "ApplicationList");
        SetupBtn(SearchBtn, "SearchBtn");
        SetupBtn(SortBtn, "SortBtn", 5000957);
        SetupBtn(Get_SetBtn, "Get_SetBtn", 5000945);
        SetupBtn(ForceSortBtn, "ForceSortBtn", 5000958);
        SetupBtn(TimeSortBtn, "TimeSortBtn", 5000959);
        SetupBtn(ClassSortBtn, "ClassSortBtn", 5000962);
        SetupBtn(StarSortBtn, "StarSortBtn", 5000961);
        SetupBtn(TypeSortBtn, "TypeSortBtn", 5000960);
        SetupBtn(AddBagBtn, "AddBagBtn", 5000946);
        SetupBtn(ChangeBtn, "ChangeBtn", 5000947);
        SetupBtn(AllAgreeBtn, "AllAgreeBtn", 5000953);
        SetupBtn(AllCancelBtn, "AllCancelBtn", 5000952);

        UnderCheckFriends.SetActive(false);
        UnderAddFriends.SetActive(false);
        FriendsList.GetComponent<UIButton>().isEnabled = false;
    }

    /// <summary>
    /// Refreshes only the gift counter, for use after gifts are collected.
    /// </summary>
    public void ChangeLabel()
    {
        GetNumber.text = CommonData.Instance.TranslatedString(5000944) + Game.PlayerData.Instance.GetReceivedFriendGiftCount() + "/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].FriendGift;
    }

    private void SetupScrollPanel()
    {
        ScrollPanel sp = FriendScrollPanel.GetComponent<ScrollPanel>();
        // The clip region is centred 30 units below the panel origin, as wide as the screen and
        // 220 shorter than it.
        sp.Panel.baseClipRegion = new Vector4(0, -30, Main.Instance.GetGameeScreenSize().x, Main.Instance.GetGameeScreenSize().y - 220);

        // A stored tab index of 1 opens the page on the linked-battle list. The key is still
        // present here because SetupAniTop runs after SetupMain, and the one-frame delay lets
        // anitop exist before the handler uses it.
        if (CrossSceneDataModel.Instance.intTable.ContainsKey("FriendPageTopIdx") && CrossSceneDataModel.Instance.intTable["FriendPageTopIdx"] == 1)
        {
            InitScrollView();

            CDaemon.CallAfterOneFrame(() =>
            {
                OnFriendsConnectBattle();
            });
        }
        else
        {
            CDaemon.CallAfterOneFrame(() =>
            {
                ShowFriendList(); 
            });
        }
    }

    /// <summary>
    /// Prepares the list for a new tab: the scrollbar goes to the top, the no-data text is emptied,
    /// and only the footer whose flag is set is shown (all are hidden when none is set). Scrolling
    /// stays off until RePostion.
    /// </summary>
    private void InitScrollView(bool bFriend = false, bool bCheckFriend = false, bool bAddFriend = false)
    {
        FriendScrollPanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value = 0f;
        NoDataLabel.text = "";
        UnderFriend.SetActive(bFriend);
        UnderCheckFriends.SetActive(bCheckFriend);
        UnderAddFriends.SetActive(bAddFriend);
        FriendScrollPanel.GetComponent<ScrollPanel>().ScrollView.enabled = false;
    }

    /// <summary>
    /// Fills the scroll panel with ItemCount rows of AddItemObj and binds row i to entry i of the
    /// source chosen by ItemType: 0 friends, 1 CBList, 2 SuggestList, 3 contactInfoList.
    /// NoDataLabelUIC is the text ID shown when ItemCount is 0 or less.
    /// </summary>
    private void AddItem(GameObject AddItemObj, int ItemCount = 0, int NoDataLabelUIC = 0, int ItemType = 0)
    {
        FriendsData = FriendScrollPanel.GetComponent<ScrollPanel>().init(ItemCount, AddItemObj, UIScrollView.Movement.Vertical, true, false);
        // Rows stay under this temporary GUI-layer parent while they animate; RePostion moves them
        // back to ObjParent and destroys it.
        parentobj = new GameObject();
        parentobj.layer = LayerMask.NameToLayer("GUI");
        parentobj.transform.parent = FriendScrollPanel.GetComponent<ScrollPanel>().ObjParent.transform;
        parentobj.transform.localScale = Vector3.one;
        parentobj.transform.localPosition = Vector3.zero;

        for (int i = 0; i < FriendsData.Count; i++)
        {
            FriendsData[i].transform.parent = parentobj.transform;
            FriendsData[i].AddComponent<UIDragScrollView>();

            if (ItemType == 0)
            {
                FriendsData[i].GetComponent<FriendsPageItem>().ShowFriendsList(GameApp.Instance.SelfData.Friends.ToList()[i], gameObject.GetComponent<FriendsPage>());
            }

            else if (ItemType == 1)
            {
                FriendsData[i].GetComponent<FriendConnectBattleItem>().ShowList(CBList.ToList()[i], gameObject.GetComponent<FriendsPage>());
            }

            else if (ItemType == 2)
            {
                FriendsData[i].GetComponent<FriendsPageAddItem>().ShowAddFriends(SuggestList[i], gameObject.GetComponent<FriendsPage>(), i);
            }
            else if (ItemType == 3)
            {
                FriendsData[i].GetComponent<FriendsPageRequestItem>().ShowRequestFriends(contactInfoList[i], gameObject.GetComponent<FriendsPage>(), i);
            }
            
            // Only the first six rows are animated. They start 700 units lower and, three frames
            // later, tween back up 700 over 0.2 s; for example, a row at y -100 starts at -800 and
            // ends at -100.
            if (i < 6)
            {
                Vector3 PrefabPos = FriendsData[i].transform.localPosition;
                FriendsData[i].transform.localPosition = new Vector3(PrefabPos.x, PrefabPos.y - 700f, PrefabPos.z);
            }
        }
        CDaemon.CallAfterFrames(3, () =>
            {
                for (int i = 0; i < FriendsData.Count; i++)
                {
                    if (i < 6)
                    {
                        TweenPosition.Begin(FriendsData[i], 0.2f, new Vector3(FriendsData[i].transform.localPosition.x, FriendsData[i].transform.localPosition.y + 700f, FriendsData[i].transform.localPosition.z));
                    }
                }
                // RePostion runs 0.22 s after the tweens start, just after they end; it is found
                // by name.
                Invoke("RePostion", 0.22f);
            }
        );

        if (ItemCount <= 0)
        {
            NoDataLabel.text = CommonData.Instance.TranslatedString(NoDataLabelUIC);
        }
        // The total-count label is blanked while a list is shown.
        TotalNumber.text = "";

        // contactInfoList is used only in the loop above, so it is released here; callers using
        // ItemType 3 must set it anew each time.
        if (contactInfoList != null)
        {
            contactInfoList.Clear();
            contactInfoList = null;
        }
    }

    /// <summary>
    /// Reattaches every row to the scroll panel's item parent, turns scrolling back on, resets the
    /// view position and destroys the temporary parent made by AddItem.
    /// </summary>
    private void RePostion()
    {
        for (int i = 0; i < FriendsData.Count; i++)
        {
            FriendsData[i].transform.parent = FriendScrollPanel.GetComponent<ScrollPanel>().ObjParent.transform;
        }
        FriendScrollPanel.GetComponent<ScrollPanel>().ScrollView.enabled = true;
        FriendScrollPanel.GetComponent<ScrollPanel>().ScrollView.ResetPosition();

        GameObject.Destroy(parentobj);
    }

    /// <summary>
    /// Refreshes the count labels, shows the friend footer and lists every friend, with text
    /// 5000915 when there are none.
    /// </summary>
    public void ShowFriendList()
    {
        // 展开好友信息
        ExpansionFriends();
        InitScrollView(true);
        AddItem(FriendItem, GameApp.Instance.SelfData.Friends.ToList().Count, 5000915, 0);
    }

    /// <summary>
    /// Friends counted as online for linked battle; the list is rebuilt each time that tab opens.
    /// </summary>
    private ContactCollection CBList;

    /// <summary>
    /// Keeps friends whose LastAliveTime is less than 300 behind ServerTime.TimeStamp. Example:
    /// with a stamp of 1000, a friend at 750 (gap 250) is listed and one at 700 (gap 300) is not.
    /// All footers are hidden on this tab.
    /// </summary>
    private void ShowConnectBattleFriendList()
    {
        if (CBList != null)
            CBList.Clear();
        CBList = new ContactCollection();

        InitScrollView();

        for (int i = 0; i < GameApp.Instance.SelfData.Friends.ToList().Count; i++)
        {
            if (ServerTime.TimeStamp - GameApp.Instance.SelfData.Friends.ToList()[i].LastAliveTime < 300)
            {
                CBList.Insert(GameApp.Instance.SelfData.Friends.ToList()[i]);
            }
        }

        // Also sends EndInvitationBattle with no callback before the list is drawn.
        GameApp.Instance.MsgHandler.EndInvitationBattle(null);

        AddItem(FriendConnectBattleItem, CBList.ToList().Count, 5120353, 1);
    }

    /// <summary>
    /// Draws SuggestList with the check footer, then refreshes that footer's count label, since
    /// AddItem blanks only TotalNumber.
    /// </summary>
    public void ShowPushFriendList()
    {
        InitScrollView(false, true);
        AddItem(FriendAddItem, SuggestList.Count, 5000964, 2);
        Add_Total.text = CommonData.Instance.TranslatedString(5000911) + GameApp.Instance.SelfData.Friends.ToList().Count + "/" + GameApp.Instance.SelfData.MaxFriendNum;
    }

    /// <summary>
    /// Clears the friend badge state, shows the add footer and lists a copy of SelfData.Inviters
    /// through contactInfoList, which AddItem releases after use.
    /// </summary>
    public void ShowRequestFriendList()
    {
        StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Friend });

        InitScrollView(false, false, true);

        ExpansionFriends();
        contactInfoList = GameApp.Instance.SelfData.Inviters.ToList();
        AddItem(FriendRequestItem, contactInfoList.Count, 5000938, 3);
        // Scrolling stays off until the delayed RePostion from AddItem turns it on.
        FriendScrollPanel.GetComponent<ScrollPanel>().ScrollView.enabled = false;
    }


    /// <summary>
    /// Shows a single search result as a suggestion row. All three list tabs are re-enabled because
    /// none is selected, and up to four rows slide in from 500 units below right away rather than
    /// after a delay.
    /// </summary>
    public void SearchFriendList(ContactInfo contactInfo)
    {
        UnderFriend.SetActive(false);
        UnderCheckFriends.SetActive(true);
        UnderAddFriends.SetActive(false);
        FriendsList.GetComponent<UIButton>().isEnabled = true;
        FriendsRecommend.GetComponent<UIButton>().isEnabled = true;
        ApplicationList.GetComponent<UIButton>().isEnabled = true;

        contactInfoList = new List<ContactInfo>();
        contactInfoList.Add(contactInfo);

        FriendsData = FriendScrollPanel.GetComponent<ScrollPanel>().init(contactInfoList.Count, FriendAddItem, UIScrollView.Movement.Vertical, true, false);
        GameObject parent = new GameObject();
        parent.transform.parent = FriendScrollPanel.GetComponent<ScrollPanel>().ObjParent.transform;

        for (int i = 0; i < FriendsData.Count; i++)
        {
            FriendsData[i].transform.parent = parent.transform;
            FriendsData[i].AddComponent<UIDragScrollView>();
            FriendsData[i].GetComponent<FriendsPageAddItem>().ShowAddFriends(contactInfoList[i], gameObject.GetComponent<FriendsPage>(), i);

            if (i < 4)
            {
                Vector3 PrefabPos = FriendsData[i].transform.localPosition;
                FriendsData[i].transform.localPosition = new Vector3(PrefabPos.x, PrefabPos.y - 500f, PrefabPos.z);
                TweenPosition.Begin(FriendsData[i], 0.2f, new Vector3(PrefabPos.x, PrefabPos.y, PrefabPos.z));
            }
        }

        // RePostion reattaches the FriendsData rows to the scroll panel and turns scrolling back
        // on.
        Invoke("RePostion", 0.22f);

        TotalNumber.text = "";

        if (contactInfoList.Count <= 0)
        {
            NoDataLabel.text = "No friend requests";
        }

        contactInfoList.Clear();
        contactInfoList = null;
    }

    /// <summary>
    /// Handles the suggestion reply. Non-friends from SelfData.SuggestHelpers are appended to
    /// contactInfoList, which the caller must have set to a new list, and the first four are copied
    /// to SuggestList. Example: 6 helpers of whom 2 are friends leave 4, and all 4 are shown; 7
    /// non-friends keep the first 4. The list is drawn five frames later.
    /// </summary>
    private void OnGetSuggestHelperList(WebMsg msg)
    {
        List<ContactInfo> HelperList = new List<ContactInfo>();

        HelperList = new List<ContactInfo>(GameApp.Instance.SelfData.SuggestHelpers);
        foreach (ContactInfo c in HelperList)
        {
            if (!c.IsFriend)
            {
                contactInfoList.Add(c);
            }
        }

        for (int i = 0; i < contactInfoList.Count; i++)
        {
            if (i < 4)
            {
                SuggestList.Add(contactInfoList[i]);
            }
        }

        // ShowPushFriendList reads SuggestList, not contactInfoList.
        CDaemon.CallAfterFrames(5, () =>
        {
            ShowPushFriendList();
        }
        );

        helperGotTime = Time.time;
    }

    #region AA
    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Clears onClick first so a repeated setup does not add a second handler. Every button then
    /// routes to OnBtnClicked, which tells them apart by UIButton.current.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton ub = button.GetComponent<UIButton>();
        ub.onClick.Clear();
        EventDelegate.Add(ub.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "FriendsPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Same wiring as the other overload, plus it sets the first child label, if there is one, to
    /// the translated text ID.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber, int ID)
    {
        if (button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(ID);
        }

        UIButton ub = button.GetComponent<UIButton>();
        ub.onClick.Clear();
        EventDelegate.Add(ub.onClick, OnBtnClicked);

        MainUIGeneral.AddCourseButton(button, "FriendsPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// The top-strip callbacks share the player-wide IsClickBtn lock: a click is ignored while it
    /// is set, and SetupMain clears it. The work runs five frames later, after the strip's
    /// selection is updated.
    /// </summary>
    private void OnFriendsList()
    {
        if (GameApp.Instance.SelfData.IsClickBtn)
            return;

        GameApp.Instance.SelfData.IsClickBtn = true;

        Main.Instance.BtnClickCD();

        CDaemon.CallAfterFrames(5, () =>
        {
            anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
            ShowFriendList();
        });

        Debug.Log("FriendsList");
    }

    /// <summary>
    /// Refetches the contact list at most once every ten seconds and uses the cached list within
    /// that window. Example: opened at second 0 it fetches; reopened at second 4 it goes straight
    /// to OnGetFriendsCBInfo(null).
    /// </summary>
    private void OnFriendsConnectBattle()
    {
        if (GameApp.Instance.SelfData.IsClickBtn)
            return;

        GameApp.Instance.SelfData.IsClickBtn = true;

        if (ServerTime.Now > ResetCBListTime)
        {
            ResetCBListTime = ServerTime.Now;
            ResetCBListTime = ResetCBListTime.DateTime.AddSeconds(10);
            GameApp.Instance.MsgHandler.GetContactList(OnGetFriendsCBInfo);
        }
        else
            OnGetFriendsCBInfo(null);
    }

    private void OnGetFriendsCBInfo(WebMsg msg)
    {
        Main.Instance.BtnClickCD();

        CDaemon.CallAfterFrames(5, () =>
        {
            // Tab index 1 is the linked-battle tab, which appears on the strip only when linked
            // battle is open.
            anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
            ShowConnectBattleFriendList();
        });

        Debug.Log("ConnectBattle");
    }

    private void OnFriendsCheck()
    {
        if (GameApp.Instance.SelfData.IsClickBtn)
            return;

        GameApp.Instance.SelfData.IsClickBtn = true;

        Main.Instance.BtnClickCD();

        Debug.Log("FriendsRecommend");
        // The suggestion tab is index 2, or 1 when the linked-battle tab is hidden.
        anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(IsCloseFriendBattle ? 1 : 2);

        // Fresh lists are needed because OnGetSuggestHelperList appends to both contactInfoList
        // and SuggestList.
        contactInfoList = new List<ContactInfo>();
        SuggestList = new List<ContactInfo>();


        // Registering the listener before the request makes the reply reach
        // OnGetSuggestHelperList.
        GameApp.Instance.MsgHandler.Listener.OnGetSuggestHelperList = OnGetSuggestHelperList;
        GameApp.Instance.MsgHandler.GetSuggestHelperList();
    }

    private void OnFriendsAdd()
    {
        if (GameApp.Instance.SelfData.IsClickBtn)
            return;

        GameApp.Instance.SelfData.IsClickBtn = true;

        Main.Instance.BtnClickCD();

        Debug.Log("ApplicationList");

        CDaemon.CallAfterFrames(5, () =>
        {
            // The request tab is index 3, or 2 when the linked-battle tab is hidden.
            anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(IsCloseFriendBattle ? 2 : 3);
            ShowRequestFriendList();
        });
    }

    /// <summary>
    /// Index, into the re-read inviter list, of the next request to answer in a batch; it grows
    /// only when a reply fails on friend limits, which skips that inviter.
    /// </summary>
    private int FriendsNumber = 0;
    public string InviteFID = string.Empty;
    /// <summary>
    /// Batch direction: true accepts every request, false declines every one.
    /// </summary>
    bool IsAddOrCancle = true;

    /// <summary>
    /// Dispatcher for every button wired by SetupBtn. It takes the same click lock, calls
    /// BtnClickCD, then acts on whichever button raised the click.
    /// </summary>
    private void OnBtnClicked()
    {
        if (GameApp.Instance.SelfData.IsClickBtn)
            return;

        GameApp.Instance.SelfData.IsClickBtn = true;

        Main.Instance.BtnClickCD();

        GameObject button = UIButton.current.gameObject;

        // Each tab button disables itself and enables the other two, so the disabled button marks
        // the current tab.
        if (button == FriendsList)
        {
            FriendsList.GetComponent<UIButton>().isEnabled = false;
            FriendsRecommend.GetComponent<UIButton>().isEnabled = true;
            ApplicationList.GetComponent<UIButton>().isEnabled = true;

            CDaemon.CallAfterFrames(5, () =>
            {
                ShowFriendList();
            });

            Debug.Log("FriendsList");
        }

        else if (button == FriendsRecommend)
        {
            FriendsList.GetComponent<UIButton>().isEnabled = true;
            FriendsRecommend.GetComponent<UIButton>().isEnabled = false;
            ApplicationList.GetComponent<UIButton>().isEnabled = true;

            Debug.Log("FriendsRecommend");

            contactInfoList = new List<ContactInfo>();
            SuggestList = new List<ContactInfo>();
            GameApp.Instance.MsgHandler.Listener.OnGetSuggestHelperList = OnGetSuggestHelperList;
            GameApp.Instance.MsgHandler.GetSuggestHelperList();
        }

        else if (button == ApplicationList)
        {
            FriendsList.GetComponent<UIButton>().isEnabled = true;
            FriendsRecommend.GetComponent<UIButton>().isEnabled = true;
            ApplicationList.GetComponent<UIButton>().isEnabled = false;

            Debug.Log("ApplicationList");

            CDaemon.CallAfterFrames(5, () =>
            {
                ShowRequestFriendList();
            });
        }

        else if (button == SearchBtn)
        {
            Debug.Log("SearchBtn");

            // The search overlay is placed 50 units in front of the content and given this page
            // instance.
            FriendSearchPageContents contents = NGUITools.AddChild(this.contents, Resources.Load("UILocal/Prefabs/FriendSearchPageContents") as GameObject).GetComponent<FriendSearchPageContents>();
            contents.gameObject.transform.localPosition = new Vector3(0f, 0f, -50f);
            contents.ShowSearchContents(gameObject.GetComponent<FriendsPage>());
            contents.GetComponent<BoxCollider>().enabled = true;
        }

        else if (button == SortBtn)
        {
            Debug.Log("SortBtn");
            // The sort button toggles the rule panel between y 0 (open) and y -300 (closed).
            if (isExpansion == false)
            {
                isExpansion = true;
                TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, 0f, RuleContent.transform.localPosition.z));
            }
            else
            {
                isExpansion = false;
                TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300f, RuleContent.transform.localPosition.z));
            }
        }

        else if (button == Get_SetBtn)
        {
            Debug.Log("Get_SetBtn");

            // On success this refreshes the top frame, destroys the current rows, redraws the
            // friend list and updates the gift count. The tip reports none collected when total is
            // 0, and otherwise FriendgiftCount times total; for example, 5 per gift and 3 gifts
            // gives 15. On failure a one-button message box is shown.
            MessageHandler.RecvAllGift((ok, msg, total) =>
            {
                if (ok)
                {
                    Main.Instance.topFrame.Refresh();
                    for (int i = 0; i < FriendsData.Count; i++)
                    {
                        GameObject.Destroy(FriendsData[i]);
                    }
                    ShowFriendList();
                    ChangeLabel();
                    GameObject AllTip = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                    if (total == 0)
                    {
                        AllTip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000920));
                    }
                    else
                    {
                        AllTip.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5000919), CommonData.Instance.GameSettings.FriendgiftCount * total));
                    }
                }
                else
                {
                    UIMessageBoxInfo messageboxInfo = new UIMessageBoxInfo();
                    messageboxInfo.title = CommonData.Instance.TranslatedString(5000031);
                    messageboxInfo.infomation = MainUIGeneral.FormatString(5040010);
                    messageboxInfo.okString = CommonData.Instance.TranslatedString(5000014);

                    UIMessageBox.Show(messageboxInfo, panel.GetComponent<UIPanel>(), new System.Action[] { null });
                }
            });
        }

        else if (button == ForceSortBtn)
        {
            // Each sort button sets SortType, shows its caption, rebinds the existing rows in the
            // new order and closes the rule panel if it is open.
            SortType = 0;
            sortLabel.text = sortLabelID[SortType];

            SortFriendsData(SortType);
            if (isExpansion)
            {
                isExpansion = false;
                TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300f, RuleContent.transform.localPosition.z));
            }
        }

        else if (button == TimeSortBtn)
        {
            SortType = 1;
            sortLabel.text = sortLabelID[SortType];
            SortFriendsData(SortType);
            if (isExpansion)
            {
                isExpansion = false;
                TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300f, RuleContent.transform.localPosition.z));
            }
        }

        else if (button == ClassSortBtn)
        {
            // SortType 2 maps to TypeFriendsSort in SortFriendsData, and SortType 4 below maps to
            // QualityFriendsSort.
            SortType = 2;
            sortLabel.text = sortLabelID[SortType];
            SortFriendsData(SortType);
            if (isExpansion)
            {
                isExpansion = false;
                TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300f, RuleContent.transform.localPosition.z));
            }
        }

        else if (button == StarSortBtn)
        {
            SortType = 3;
            sortLabel.text = sortLabelID[SortType];
            SortFriendsData(SortType);
            if (isExpansion)
            {
                isExpansion = false;
                TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300f, RuleContent.transform.localPosition.z));
            }
        }

        else if (button == TypeSortBtn)
        {
            SortType = 4;
            sortLabel.text = sortLabelID[SortType];
            SortFriendsData(SortType);
            if (isExpansion)
            {
                isExpansion = false;
                TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300f, RuleContent.transform.localPosition.z));
            }
        }

        else if (button == ChangeBtn)
        {
            // Refreshing suggestions needs a new contactInfoList and an emptied SuggestList,
            // followed by the same request the suggestion tab sends.
            contactInfoList = new List<ContactInfo>();
            if (SuggestList != null)
            {
                SuggestList.Clear();
            }
            else
            {
                SuggestList = new List<ContactInfo>();
            }

            GameApp.Instance.MsgHandler.Listener.OnGetSuggestHelperList = OnGetSuggestHelperList;
            GameApp.Instance.MsgHandler.GetSuggestHelperList();
        }

        else if (button == AddBagBtn)
        {
            // Pushes the store expansion page and passes ExpansionFriends as its OnFriends
            // callback, so the count labels here can be refreshed from that page.
            StoreSimplePage page = manager.PushPage("StoreFriendExtendPage").GetComponent<StoreSimplePage>();
            page.OnFriends = ExpansionFriends;
        }

        else if (button == AllAgreeBtn)
        {
            // Starts a batch accept: the counters reset, the listener is set and a reply goes out
            // for the first inviter. OnReplyInvitation and CheckFriends then continue with one
            // inviter per server answer. With no inviters, nothing is sent.
            FriendsNumber = 0;
            isInvitation = false;
            IsAddOrCancle = true;
            List<ContactInfo> List = new List<ContactInfo>();
            List = GameApp.Instance.SelfData.Inviters.ToList();
            GameApp.Instance.MsgHandler.Listener.OnReplyInvitation = OnReplyInvitation;
            if (List.Count > 0)
                GameApp.Instance.MsgHandler.ReplyInvitation(List[0].ID, true);
            StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Friend });
            List.Clear();
            List = null;
        }

        else if (button == AllCancelBtn)
        {
            // Same batch as accept-all, but each reply declines.
            FriendsNumber = 0;
            isInvitation = false;
            IsAddOrCancle = false;
            List<ContactInfo> List = new List<ContactInfo>();
            List = GameApp.Instance.SelfData.Inviters.ToList();
            GameApp.Instance.MsgHandler.Listener.OnReplyInvitation = OnReplyInvitation;
            if (List.Count > 0)
                GameApp.Instance.MsgHandler.ReplyInvitation(List[0].ID, false);
            StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Friend });
            List.Clear();
            List = null;
        }
    }

    /// <summary>
    /// Next step of a batch reply. It re-reads the inviters and answers the one at FriendsNumber in
    /// the batch direction, or redraws the request list once FriendsNumber equals the count. The
    /// chain ends only at that equality, so it relies on answered inviters leaving
    /// SelfData.Inviters. Example: if the first of three inviters fails on limits and stays listed
    /// (FriendsNumber 1) while the other two are accepted and leave, the count reaches 1 and the
    /// list is redrawn.
    /// </summary>
    private void CheckFriends()
    {
        if (IsAddOrCancle)
        {
            List<ContactInfo> List = new List<ContactInfo>();
            List = GameApp.Instance.SelfData.Inviters.ToList();
            GameApp.Instance.MsgHandler.Listener.OnReplyInvitation = OnReplyInvitation;
            if (List.Count == FriendsNumber)
            {
                ShowRequestFriendList();
                return;
            }
            GameApp.Instance.MsgHandler.ReplyInvitation(List[FriendsNumber].ID, true);
            StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Friend });
            List.Clear();
            List = null;
        }
        else
        {
            List<ContactInfo> List = new List<ContactInfo>();
            List = GameApp.Instance.SelfData.Inviters.ToList();
            GameApp.Instance.MsgHandler.Listener.OnReplyInvitation = OnReplyInvitation;
            if (List.Count == FriendsNumber)
            {
                ShowRequestFriendList();
                return;
            }
            GameApp.Instance.MsgHandler.ReplyInvitation(List[FriendsNumber].ID, false);
            StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Friend });
            List.Clear();
            List = null;
        }
    }

    /// <summary>
    /// Re-enables every button on the tab strip.
    /// </summary>
    public void aniTopEnabled()
    {
        anitop.GetComponent<UIGeneralTopTitle>().EnabledAllBtn();
    }

    /// <summary>
    /// Handles each batch reply. It looks up the answered inviter by ID and removes it from
    /// Inviters.ToList(). On a friend-limit result it shows at most one message box per batch,
    /// skips that inviter and continues; on success it continues at the same index. Other results
    /// fall through the switch and send no further reply.
    /// </summary>
    private void OnReplyInvitation(WebMsg msg)
    {
        ReplyInvitationMsg rirm = msg as ReplyInvitationMsg;
        ContactInfo contact = GameApp.Instance.SelfData.Inviters.ToList().Find(x => x.ID == rirm.InviterID);
        if (contact != null)
        {
            GameApp.Instance.SelfData.Inviters.ToList().Remove(contact);
        }
        switch (rirm.Result)
        {
            // The two friend-limit cases differ only in the message text ID, 5000940 here and
            // 5000937 below.
            case ReplyResult.InviteeFriendTooMany:

                if (isInvitation == false)
                {
                    isInvitation = true;
                    UIMessageBox.Show(panel.GetComponent<UIPanel>(), 5000904, 5000940, 5000014, null);
                }


                FriendsNumber++;
                CheckFriends();
                break;

            case ReplyResult.InviterFriendTooMany:

                if (isInvitation == false)
                {
                    isInvitation = true;
                    UIMessageBox.Show(panel.GetComponent<UIPanel>(), 5000904, 5000937, 5000014, null);
                }

                FriendsNumber++;
                CheckFriends();
                break;

            case ReplyResult.Success:
                CheckFriends();
                break;
        }
    }

    /// <summary>
    /// Writes caption plus friends/maximum to the three footer count labels.
    /// </summary>
    public void ExpansionFriends()
    {
        TotalNumber.text = CommonData.Instance.TranslatedString(5000911) + GameApp.Instance.SelfData.Friends.ToList().Count + "/" + GameApp.Instance.SelfData.MaxFriendNum;
        Check_Total.text = CommonData.Instance.TranslatedString(5000911) + GameApp.Instance.SelfData.Friends.ToList().Count + "/" + GameApp.Instance.SelfData.MaxFriendNum;
        Add_Total.text = CommonData.Instance.TranslatedString(5000911) + GameApp.Instance.SelfData.Friends.ToList().Count + "/" + GameApp.Instance.SelfData.MaxFriendNum;
    }

    /// <summary>
    /// Copies the friend list, sorts it with the comparator for type (0 force, 1 time, 2 camp, 3
    /// star, 4 quality) and rebinds the existing rows in that order, so no rows are created or
    /// destroyed. An unknown type leaves the copy in its original order. One row is rebound per
    /// friend, so FriendsData must hold the friend-list rows.
    /// </summary>
    private void SortFriendsData(int type)
    {
        List<ContactInfo> ListInfo = new List<ContactInfo>();
        ListInfo = GameApp.Instance.SelfData.Friends.ToList();
        if (type == 0)
        {
            ListInfo.Sort(delegate(ContactInfo x, ContactInfo y)
       {
           return ForceFriendsSort(x, y);
       });
        }
        else if (type == 1)
        {
            ListInfo.Sort(delegate(ContactInfo x, ContactInfo y)
     {
         return TimeFriendsSort(x, y);
     });
        }
        else if (type == 2)
        {
            ListInfo.Sort(delegate(ContactInfo x, ContactInfo y)
     {
         return TypeFriendsSort(x, y);
     });
        }
        else if (type == 3)
        {
            ListInfo.Sort(delegate(ContactInfo x, ContactInfo y)
    {
        return StarFriendsSort(x, y);
    });
        }
        else if (type == 4)
        {
            ListInfo.Sort(delegate(ContactInfo x, ContactInfo y)
    {
        return QualityFriendsSort(x, y);
    });
        }
        for (int i = 0; i < GameApp.Instance.SelfData.Friends.ToList().Count; i++)
        {
            FriendsData[i].GetComponent<FriendsPageItem>().ShowFriendsList(ListInfo[i], gameObject.GetComponent<FriendsPage>());
        }
        ListInfo.Clear();
        ListInfo = null;
    }

    /// <summary>
    /// The comparators return y minus x on each key, so larger values come first: here the latest
    /// LastAliveTime, then higher quality, then higher star. Example: for stars 3 and 5 with other
    /// keys equal, x at 3 gives 5 - 3 = 2, which puts the 5-star friend first.
    /// </summary>
    private int TimeFriendsSort(ContactInfo x, ContactInfo y)
    {
        if (x.LastAliveTime == y.LastAliveTime)
        {
            if (x.CardInfo.Info.Quality == y.CardInfo.Info.Quality)
            {
                if (x.CardInfo.Star == y.CardInfo.Star)
                {
                    return 0;
                }
                else
                    return y.CardInfo.Star - x.CardInfo.Star;
            }
            else
                return y.CardInfo.Info.Quality - x.CardInfo.Info.Quality;

        }
        return (int)y.LastAliveTime - (int)x.LastAliveTime;
    }

    /// <summary>
    /// Orders by star first, then quality, then LastAliveTime, all descending.
    /// </summary>
    private int StarFriendsSort(ContactInfo x, ContactInfo y)
    {
        if (x.CardInfo.Star == y.CardInfo.Star)
        {
            if (x.CardInfo.Info.Quality == y.CardInfo.Info.Quality)
            {
                if (x.LastAliveTime == y.LastAliveTime)
                {
                    return 0;
                }
                else
                    return (int)y.LastAliveTime - (int)x.LastAliveTime;
            }
            else
                return y.CardInfo.Info.Quality - x.CardInfo.Info.Quality;
        }
        return y.CardInfo.Star - x.CardInfo.Star;
    }

    /// <summary>
    /// Orders by quality first, then star, then LastAliveTime, all descending.
    /// </summary>
    private int QualityFriendsSort(ContactInfo x, ContactInfo y)
    {
        if (x.CardInfo.Info.Quality == y.CardInfo.Info.Quality)
        {
            if (x.CardInfo.Star == y.CardInfo.Star)
            {
                if (x.LastAliveTime == y.LastAliveTime)
                {
                    return 0;
                }
                else
                    return (int)y.LastAliveTime - (int)x.LastAliveTime;
            }
            else
                return y.CardInfo.Star - x.CardInfo.Star;

        }
        return y.CardInfo.Info.Quality - x.CardInfo.Info.Quality;
    }

    /// <summary>
    /// Force is the sum of health, skill, attack and int, each divided by its BattlePoint setting
    /// (indices 0 to 3), then cast to int. Higher force comes first, and ties are broken by
    /// quality, star and LastAliveTime, all descending.
    /// </summary>
    private int ForceFriendsSort(ContactInfo x, ContactInfo y)
    {
        int forceX = (int)((x.CardInfo.HealthPoint / CommonData.Instance.GameSettings.BattlePoint(0)) + (x.CardInfo.SKillPoint / CommonData.Instance.GameSettings.BattlePoint(1)) + (x.CardInfo.AttackValue / CommonData.Instance.GameSettings.BattlePoint(2)) + (x.CardInfo.IntPoint / CommonData.Instance.GameSettings.BattlePoint(3)));

        int forceY = (int)((y.CardInfo.HealthPoint / CommonData.Instance.GameSettings.BattlePoint(0)) + (y.CardInfo.SKillPoint / CommonData.Instance.GameSettings.BattlePoint(1)) + (y.CardInfo.AttackValue / CommonData.Instance.GameSettings.BattlePoint(2)) + (y.CardInfo.IntPoint / CommonData.Instance.GameSettings.BattlePoint(3)));
        if (forceX == forceY)
        {
            if (x.CardInfo.Info.Quality == y.CardInfo.Info.Quality)
            {
                if (x.CardInfo.Star == y.CardInfo.Star)
                {
                    if (x.LastAliveTime == y.LastAliveTime)
                    {
                        return 0;
                    }
                    else
                        return (int)y.LastAliveTime - (int)x.LastAliveTime;
                }
                else
                    return y.CardInfo.Star - x.CardInfo.Star;
            }
            else
                return y.CardInfo.Info.Quality - x.CardInfo.Info.Quality;
        }
        return forceY - forceX;
    }

    /// <summary>
    /// Orders by Camp descending with no further tie-break, so friends in the same camp have no set
    /// order, since List.Sort is not stable.
    /// </summary>
    private int TypeFriendsSort(ContactInfo x, ContactInfo y)
    {
        if (x.CardInfo.Info.Camp == y.CardInfo.Info.Camp)
        {
            return 0;
        }
        return y.CardInfo.Info.Camp - x.CardInfo.Info.Camp;
    }

    /// <summary>
    /// Called after a suggested player is handled. One frame later it refreshes the count labels,
    /// asks the grid to reposition now and removes the first SuggestList entry whose ID matches.
    /// </summary>
    public void ResetScroll(int number, string ID)
    {
        CDaemon.CallAfterOneFrame(() =>
            {
                ExpansionFriends();
                FriendScrollPanel.GetComponent<ScrollPanel>().ObjGride.repositionNow = true;
                for (int i = 0; i < SuggestList.Count; i++)
                {
                    if (ID == SuggestList[i].ID)
                    {
                        if (SuggestList[i] != null)
                        {
                            SuggestList.Remove(SuggestList[i]);
                            return;
                        }
                    }
                }
            });

    }

    /// <summary>
    /// Same slide-out as GotoMainPage but without the CourseManager step; Leave runs 0.22 s later
    /// and is found by name.
    /// </summary>
    public void OnBackClicked()
    {
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0f + (Main.Instance.GetGameeScreenSize().x / 2f - 888f) - 17f, Main.Instance.GetGameeScreenSize().y / 2f + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2f + 120f, 0f));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024f, 0f, 0f));
        TweenPosition.Begin(Window_Top, 0.2f, new Vector3(300, Window_Top.transform.localPosition.y, Window_Top.transform.localPosition.z));
        TweenPosition.Begin(Window_Down, 0.2f, new Vector3(0f, -500, 0f));
        TweenScale.Begin(FriendScrollPanel, 0.2f, Vector3.zero);

        Invoke("Leave", 0.22f);
    }

    /// <summary>
    /// Opens the help panel with text 507007, placed 600 units in front of the content, behind the
    /// same click lock.
    /// </summary>
    private void OnQAInfoBtn() //解说文字
    {
        if (GameApp.Instance.SelfData.IsClickBtn)
            return;

        GameApp.Instance.SelfData.IsClickBtn = true;

        Main.Instance.BtnClickCD();
        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
        GameObject questionInfoPanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
        PageQAInfo pageQa = questionInfoPanel.GetComponent<PageQAInfo>();
        pageQa.ShowInfo(507007, false);
        questionInfoPanel.transform.localPosition = Vector3.back * 600f;
    }
    /// <summary>
    /// Same page-stack change as LeavePageToMain.
    /// </summary>
    private void Leave()
    {
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Destroys only the content container and keeps panel, so the next Show rebuilds contents
    /// inside it.
    /// </summary>
    public void FakeHiding()
    {
        GameObject.Destroy(contents);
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

    #endregion

    /// <summary>
    /// Linked battle is open once the player's level reaches LinkPVPLv and the flag
    /// "pvpFriendBattleOff" is absent. Example: with LinkPVPLv 20, level 19 hides the tab, and
    /// level 20 shows it unless the flag is set.
    /// </summary>
    private bool IsOpenFriendsConnectBattle
    {
        get
        {
            return (CommonData.Instance.GameSettings.LinkPVPLv <= Game.GameApp.Instance.SelfData.Level) && !GameApp.Instance.SelfData.Flags.Contains("pvpFriendBattleOff");
        }
    }
}
