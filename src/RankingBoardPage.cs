/*
 * Runs a leaderboard page. Show builds a panel and asks the server whether the player is in a
 * guild. CheckHaveGuild then loads the contents prefab, builds a top tab bar with one or four
 * tabs, and opens the challenge tab. Each tab refills the shared lists challengeFunNameList and
 * challengeFunMsg, creates one side button per name, and runs its first button. Button handlers
 * either read cached challenge data or set a single listener slot and then send a request. Every
 * response handler refills static lists and reuses the rows in rankList when the counts match,
 * otherwise it destroys them and creates new ones; the RunSetScrollValue coroutine then finishes
 * the layout and removes the "RankingBoardHomePage" loading box. Leaving slides the widgets out
 * and, after a delay, pops pages back to the root.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq; //for .ToList()
using Game;

/// <summary>
/// Page held by UIPageManager. Initialize stores the manager, which the leave paths use to pop and
/// push pages. Show and Hide create and destroy the panel that every widget of the page is parented
/// under.
/// </summary>
public class RankingBoardPage : UIPageManager.UIPage
{
    /// <summary>
    /// Chooses which realtime request CheckRunRefreshTypeFun sends again. The challenge button
    /// handlers set it through rType.
    /// </summary>
    enum RefreshType { ChallengePersion, ChallengeGuild }
    /// <summary>
    /// Its only member has the value 0. CheckHaveGuild casts it to int and compares it with
    /// m_iCamp, so it matches challengeTabKey, which is also 0.
    /// </summary>
    enum CHALLENGE_TOPTAB { CHALLENGE }
    
    #region Params
    public AnimationClip[] contentsAni;
    GameObject panel;
    UIPageManager manager;
    /// <summary>
    /// Prefab for one leaderboard row. Each row that NGUITools.AddChild creates under
    /// ChallengeRankScrollView, and each row that ScrollPanel.init creates, is an instance of it.
    /// </summary>
    public GameObject itemPref;
    public GameObject funItemPref;
    public GameObject selfItemPref;

    /// <summary>
    /// Page passed to Show. Its PagePanel is the parent of panel, and CheckHaveGuild reads it again
    /// when the server reply arrives, so Show must set it before the guild request goes out.
    /// </summary>
    UIPageManager.UIPage targetPage;
    /// <summary>
    /// Set from the server reply in CheckHaveGuild, then forced to false while SetNoneGuild is
    /// true. It decides which tab bar is built, and the guild buttons return early while it is
    /// false.
    /// </summary>
    bool hasGuild = false;
    /// <summary>
    /// Read by OnLeave: when true the back button returns to MainPage, otherwise it pushes
    /// RealTimePage.
    /// </summary>
    public static bool IsFromHome = false;
    #region Parameter
    GameObject basicUI;
    /// <summary>
    /// Component on the instantiated contents prefab. SetupBasicWidget copies its references into
    /// the widget fields, so those fields are null until SetupBasicUI has run.
    /// </summary>
    RankingBoardContents widgets;

    UISprite
        ChallengeFunBG,
        ChallengeRankBG;

    GameObject
        ChallengeSelfRanking,
        ChallengeFunScrollPanel,
        ChallengeRankScrollPanel,
        ChallengeRankScrollView,
        Challenge,
        ChallengeSelfScrollPanel,
        ChallengeRankScrollBar;

    UISprite
        ChallengeRankScrollBarBG,
        ChallengeRankScrollBarFG;

    GameObject
        SelfChallengeGO,
        TabPanel;

    GameObject
        ChallengeRankItem,
        ChallengeFunItem;
    #endregion

    #region Data

    #region Refresh
    
    /// <summary>
    /// Top list for the first PvP button, copied from PvpRankBattle.topList in OnPvpFunBtn1 and
    /// read by SetOneByOneItem and MakeOneByOneItem.
    /// </summary>
    List<Pvp.Player> all_data;
    /// <summary>
    /// OnWorship sets worshiperRank, target and targetRBRItem, and WorshipCallBack reads them when
    /// the reply arrives. They always describe the row from the most recent OnWorship call.
    /// </summary>
    int worshiperRank;
    GameObject target;
    RankingBoardRankItem targetRBRItem;
    RefreshType rType;
    /// <summary>
    /// Set to true by CheckRunRefreshTypeFun. The realtime handlers only write it to the log.
    /// </summary>
    bool DoRefresh = false;
    #endregion

    #region RealTime
    /// <summary>
    /// These four lists are static, so every instance of the page shares them. Each response
    /// handler clears a list and then refills it through a ref parameter before building rows from
    /// it.
    /// </summary>
    static List<RBGuildLeaderData> guildLeaderList = new List<RBGuildLeaderData>();
    static List<RBGuildFlagData> guildFlagList = new List<RBGuildFlagData>();
    static List<RBPersionalData> psonLeaderDataList = new List<RBPersionalData>();
    static List<RBPlayerData> psonPlayerDataList = new List<RBPlayerData>();
    #endregion
    #endregion
    #endregion

    #region MainDataFunc

    public override string Name { get { return "RankingBoardPage"; } }

    GameObject aniTop;

    /// <summary>
    /// Side buttons that SetupChallengeFunItems creates. Button handlers look up their own entry by
    /// a fixed position (funList[0], funList[1] and so on), so that index must exist in the current
    /// tab.
    /// </summary>
    List<GameObject> funList = new List<GameObject>();

    /// <summary>
    /// Key of the tab that is open, compared with the tab keys so that a tab is not rebuilt when it
    /// is opened again. FakeHiding sets it to -1; LeavePage then sets it to 0.
    /// </summary>
    int m_iCamp = -1;
    /// <summary>
    /// Positions of the tabs in the top bar, reassigned by SetAniTopHasGuild and
    /// SetupAniTopNoGuild. With a guild the keys are 0 to 3. Without one, the challenge tab is 0,
    /// PvP and personal become 1 and 2, and guildTabKey keeps its old value.
    /// </summary>
    int challengeTabKey;
    int guildTabKey = 1;
    int PvpTabKey = 2;
    int PersionalTabKey = 3;

    List<Card> AllCardList
    {
        get { return MainUIGeneral.GetCardAlbumList(); }
    }

    #region FunBtn
    #region Persional

    /// <summary>
    /// Field initializer that resolves translated strings when the page is created. Only the log
    /// line in OnPersionalFunBtn1 reads it; the personal tab labels its buttons from
    /// challengeFunNameList instead.
    /// </summary>
    List<string> persionalFunNameList = new List<string>()
    {
        CommonData.Instance.TranslatedString(5066022),
        CommonData.Instance.TranslatedString(5066023),
        CommonData.Instance.TranslatedString(5066024),
    };

    List<Action> persionFunMsg = new List<Action>();

    public bool SetNoneGuildFun = true;
    /// <summary>
    /// Buttons that MakeFunItems has configured for the current tab. ShowBtnStatus refreshes the
    /// state of each one.
    /// </summary>
    List<GameObject> funBtnList = new List<GameObject>();

    /// <summary>
    /// Refills the shared challengeFunNameList with two labels. Its count later decides how many
    /// side buttons SetupChallengeFunItems creates.
    /// </summary>
    private void SetupInitPersionalNameList()
    {
        challengeFunNameList.Clear();

        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5066022));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5066023));
    }

    /// <summary>
    /// Adds the callbacks in the same order as the labels, because MakeFunItems pairs label i with
    /// callback i.
    /// </summary>
    private void SetupInitPersionalFunItemsCallback()
    {
        challengeFunMsg.Clear();

        challengeFunMsg.Add(OnPersionalFunBtn1);
        challengeFunMsg.Add(OnPersionalFunBtn2);
    }

    /// <summary>
    /// For each label, configures the side button at the same index: it sets the parent to this
    /// page, the click callback and the label text. funList and actionList must each hold at least
    /// nameList.Count entries. The tab openers meet this because funList is created from the count
    /// of the same name list.
    /// </summary>
    private void MakeFunItems(List<string> nameList, List<Action> actionList)
    {
        funBtnList.Clear();
        
        for (int i = 0; i < nameList.Count; i++ )
        {
            GameObject iObj = funList[i];
            RankingBoardFunItem iRbf = iObj.GetComponent<RankingBoardFunItem>();

            iRbf.parent = gameObject;
            iRbf.btnCallBack = actionList[i];
            iRbf.btnName.text = nameList[i];

            funBtnList.Add(iObj);
        }
    }

    /// <summary>
    /// Public so that button scripts can ask every configured button to refresh its state.
    /// </summary>
    public void ShowBtnStatus()
    {
        for (int i = 0; i < funBtnList.Count; i++)
        {
            RankingBoardFunItem iRbf = funBtnList[i].GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
    }

    /// <summary>
    /// Shows the power leaderboard for players. ClickTarget is static, so it is set first and every
    /// side button then refreshes its state against it. The loading box stays up until
    /// OnGetLeaderDataByPower ends through the coroutine or its failure branch.
    /// </summary>
    void OnPersionalFunBtn1()
    {
        Debug.Log("OnPersionalFunBtn1:" + persionalFunNameList[0]);
        RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;
        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        // The listener is a single slot. Assigning it right before the request sends the reply to
        // this handler, and any later assignment of the same slot takes the reply instead.
        Game.GameApp.Instance.MsgHandler.Listener.Onget_player_leaderboard_data = OnGetLeaderDataByPower;
        // The argument 0 pairs with the power handler above, and OnPersionalFunBtn2 sends 1 with
        // the combo handler.
        Game.GameApp.Instance.MsgHandler.get_player_leaderboard_data(0);
    }

    void OnPersionalFunBtn2()
    {
        Debug.Log("OnPersionalFunBtn2:" + challengeFunNameList[1]);
        RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;
        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        Game.GameApp.Instance.MsgHandler.Listener.Onget_player_leaderboard_data = OnGetLeaderDataByCombo;
        Game.GameApp.Instance.MsgHandler.get_player_leaderboard_data(1);
    }

    /// <summary>
    /// Sends no request. It relabels the existing rows and the self row with fixed values, 999999
    /// as the rank number and 1000 as the last argument. It reads index 2 of both
    /// challengeFunNameList and funList, so the current tab needs at least three buttons.
    /// </summary>
    void OnPersionalFunBtn3()
    {
        Debug.Log("OnPersionalFunBtn3:" + challengeFunNameList[2]);
        RankingBoardFunItem.ClickTarget = funList[2].GetComponent<RankingBoardFunItem>().btn;
        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        ChangeRankListData(challengeFunNameList[2], 999999);
        var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        iSRRI.setRankData(challengeFunNameList[2], 999999, 1000);
        iSRRI.HidePurchase();
        iSRRI.ShowTypePowerPos();
    }

    /// <summary>
    /// Same local relabeling as OnPersionalFunBtn3, using index 3, so it needs at least four
    /// buttons.
    /// </summary>
    void OnPersionalFunBtn4()
    {
        Debug.Log("OnPersionalFunBtn4");
        RankingBoardFunItem.ClickTarget = funList[3].GetComponent<RankingBoardFunItem>().btn;
        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        ChangeRankListData(challengeFunNameList[3], 999999);
        var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        iSRRI.setRankData(challengeFunNameList[3], 999999, 1000);
        iSRRI.HidePurchase();
        iSRRI.ShowTypePowerPos();
    }
    #endregion

    #region Pvp

    /// <summary>
    /// Only the log line in OnPvpFunBtn2 reads this list; the PvP tab takes its labels from
    /// challengeFunNameList.
    /// </summary>
    List<string> pvpFunNameList = new List<string>()
    {
        CommonData.Instance.TranslatedString(5000243),
        CommonData.Instance.TranslatedString(5001700),
    };

    List<Action> pvpFunMsg = new List<Action>();

    Pvp.Player[] AllData = new Pvp.Player[] { };

    /// <summary>
    /// Refills the shared label list with the two PvP labels. The callbacks added by
    /// SetupInitPvpFunItemsCallback must follow the same order.
    /// </summary>
    private void SetupInitPvpNameList()
    {
        challengeFunNameList.Clear();

        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5000243));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5001700));
    }

    private void SetupInitPvpFunItemsCallback()
    {
        challengeFunMsg.Clear();

        challengeFunMsg.Add(OnPvpFunBtn1);
        challengeFunMsg.Add(OnPvpFunBtn2);
    }

    /// <summary>
    /// Starts two independent requests: the top list fills the rows, and the player's own data
    /// fills the self row. Their callbacks can arrive in either order.
    /// </summary>
    void OnPvpFunBtn1()
    {
        Debug.Log("OnPvpFunBtn1:" + challengeFunNameList[0]);
        RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;
        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        PvpRankBattle.GetTopList((result, msg) =>
        {
            if (result)
            {
                all_data = new List<Pvp.Player>();
                all_data = PvpRankBattle.topList.Cast<Pvp.Player>().ToList();
                // The loading box is shown only after the top list has arrived. SetOneByOneItem
                // removes it on its empty paths, and the coroutine started in MakeOneByOneItem
                // removes it otherwise.
                Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
                SetOneByOneItem();
            }
        });

        var selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        PvpRankBattle.GetData((result, msg) =>
        {
            if (result)
            {
                Debug.Log("pvp rank:" + Pvp.rank);
                selfRbrItem.SetOneByOneData(gameObject, Pvp.rank);

                // Offers the purchase button when the player's rank is below 4 and the daily
                // worship counter stored under 100000 + rank is zero or less. For example, rank 2
                // reads key 100002. In every other case the power position is hidden.
                if( Pvp.rank < 4 && Game.GameApp.Instance.SelfData.dailypvpWorshipCount[100000 + Pvp.rank] <= 0)
                {
                    selfRbrItem.ShowPurchase();
                    // Adds OnWorship to the click list of this row's purchase button. OnWorship
                    // finds the row again by walking up the hierarchy from the clicked button.
                    EventDelegate.Add(selfRbrItem.purchase.GetComponent<UIButton>().onClick, OnWorship);
                }
                else
                    selfRbrItem.HideTypePowerPos();

                selfRbrItem.ShowChallenge();
            }
        });
    }

    /// <summary>
    /// Returns AllData. An assignment fills AllData with all_data converted to an array, so
    /// all_data must not be null at that point.
    /// </summary>
    public Pvp.Player[] ALLData
    {
        get { return AllData; }
        set { AllData = all_data.ToArray(); }
    }

    /// <summary>
    /// Builds rows only when the scroll view exists and all_data has entries. Otherwise it removes
    /// the loading box itself, because no coroutine will run to do it.
    /// </summary>
    void SetOneByOneItem()
    {
        if (ChallengeRankScrollView != null)
        {
            if (all_data != null && all_data.Count > 0)
            {
                targetList.Clear();
                MakeOneByOneItem();
            }
            else 
            {
                Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
            }
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// Reuses or rebuilds rows. If rankList holds 10 rows and all_data holds 10 players, each row
    /// is refilled in place. If all_data holds 7, DestoyItem empties rankList, its count drops to
    /// 0, and the else branch creates 7 new rows under ChallengeRankScrollView.
    /// </summary>
    void MakeOneByOneItem()
    {
        if (rankList.Count != all_data.Count)
        {
            DestoyItem(rankList);
        }

        // Once the count check has run, rankList is either as long as all_data or empty, so
        // rankList[i] is valid for every i in the loop.
        if (rankList != null && rankList.Count != 0)
        {
            for (int i = 0; i < all_data.Count; i++)
            {
                RankingBoardRankItem iItem = rankList[i].GetComponent<RankingBoardRankItem>();
                iItem.parent = gameObject;
                iItem.SetOneByOneData(all_data[i]);

                if (all_data[i].rank < 4 && Game.GameApp.Instance.SelfData.dailypvpWorshipCount[100000 + all_data[i].rank] <= 0)
                {
                    iItem.ShowPurchase();
                    EventDelegate.Add(iItem.purchase.GetComponent<UIButton>().onClick, OnWorship);
                }
                else
                    iItem.HideTypePowerPos();
            }
        }
        else
        {
            for (int i = 0; i < all_data.Count; i++)
            {
                RankingBoardRankItem iItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                iItem.parent = gameObject;
                iItem.SetOneByOneData(all_data[i]);

                if (all_data[i].rank < 4 && Game.GameApp.Instance.SelfData.dailypvpWorshipCount[100000 + all_data[i].rank] <= 0)
                {
                    iItem.ShowPurchase();
                    EventDelegate.Add(iItem.purchase.GetComponent<UIButton>().onClick, OnWorship);
                }
                else
                    iItem.HideTypePowerPos();

                rankList.Add(iItem.gameObject);
            }
        }
        // Layout is finished over time: the grid is repositioned and the scrollbar set, then the
        // panel is shown and the loading box removed after 0.25 seconds.
        StartCoroutine(RunSetScrollValue(0.25f, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
    }

    /// <summary>
    /// UIButton.current is the button NGUI is dispatching the click for. Going up three parents
    /// reaches the object that holds RankingBoardRankItem, so this depends on the depth of the row
    /// prefab. The self row's purchase button also uses this method.
    /// </summary>
    void OnWorship()
    {
        var iRbrItem = UIButton.current.transform.parent.transform.parent.transform.parent.gameObject.GetComponent<RankingBoardRankItem>();
        targetRBRItem = iRbrItem;
        target = iRbrItem.purchase;
        Debug.Log("OnWorship: " + iRbrItem.BattlePlayer.accountId.ToString());
        worshiperRank = iRbrItem.BattlePlayer.rank;
        Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_worshiper = WorshipCallBack;
        Game.GameApp.Instance.MsgHandler.rank_battle_worshiper(iRbrItem.BattlePlayer.accountId, iRbrItem.BattlePlayer.rank);
    }

    /// <summary>
    /// On success, hides the clicked purchase button and shows an icon message box with the reward
    /// points from WorshipPointTable at worshiperRank. On failure nothing changes.
    /// </summary>
    void WorshipCallBack(WebMsg msg)
    {
        Game.rank_battle_worshiper getMsg = msg as Game.rank_battle_worshiper;

        if (getMsg._result)
        {
            target.SetActive(false);
            UIMessageBoxInfo info = new UIMessageBoxInfo
            {
                title = MainUIGeneral.FormatString(5002111),
                infomation = CommonData.Instance.TranslatedString(5120903),
            };
            UIMessageBox.ShowIcon(info, PagePanel, Pvp.GetPvpIcon(Pvp.PvpType.OneByOne), CommonData.Instance.WorshipPointTable.Data[worshiperRank].GetPoint,
                new Action(() =>
                {
                    PlayerData.Instance.pvpPoint[1]  += CommonData.Instance.WorshipPointTable.Data[worshiperRank].GetPoint;
                    Main.Instance.topFrame.Refresh();
                    targetRBRItem.HideTypePowerPos();
                }
            ));
        }
    }

    /// <summary>
    /// Turns a PvP type into the integer sent to the server, in declaration order from 0 to 8. For
    /// example, MoneyMoney gives 3, which is what OnPvpFunBtn2 sends. A value not listed gives 0,
    /// the same as None.
    /// </summary>
    int ConvertPvpTypeToInt(Pvp.PvpType checkType)
    {
        int iInt = 0;
        switch (checkType)
        {
            case Pvp.PvpType.None:
                iInt = 0;
                break;
            case Pvp.PvpType.RankBattle:
                iInt = 1;
                break;
            case Pvp.PvpType.Expedition:
                iInt = 2;
                break;
            case Pvp.PvpType.MoneyMoney:
                iInt = 3;
                break;
            case Pvp.PvpType.GuildBattle:
                iInt = 4;
                break;
            case Pvp.PvpType.RealTime:
                iInt = 5;
                break;
            case Pvp.PvpType.Wifi:
                iInt = 6;
                break;
            case Pvp.PvpType.Arena:
                iInt = 7;
                break;
            case Pvp.PvpType.OneByOne:
                iInt = 8;
                break;
            default:
                break;
        }

        return iInt;
    }

    /// <summary>
    /// Requests the PvP leaderboard for MoneyMoney. OnGetPvpDataByMoneyMoney handles the reply and
    /// ends the loading box on either outcome.
    /// </summary>
    void OnPvpFunBtn2()
    {
        Debug.Log("OnPvpFunBtn2:" + pvpFunNameList[1]);
        RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;
        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        Game.GameApp.Instance.MsgHandler.Listener.Onget_pvp_leaderboard_data = OnGetPvpDataByMoneyMoney;
        Game.GameApp.Instance.MsgHandler.get_pvp_leaderboard_data(ConvertPvpTypeToInt(Pvp.PvpType.MoneyMoney));
    }
    
    /// <summary>
    /// Relabels the rows locally without a request. It reads index 2 of challengeFunNameList and
    /// funList, which the two-entry PvP list does not provide.
    /// </summary>
    void OnPvpFunBtn3()
    {
        Debug.Log("OnPvpFunBtn3");
        RankingBoardFunItem.ClickTarget = funList[2].GetComponent<RankingBoardFunItem>().btn;
        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        ChangeRankListData(challengeFunNameList[2], 999999);
        var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        iSRRI.setRankData(challengeFunNameList[2], 999999, 1000);
        iSRRI.HidePurchase();
        iSRRI.ShowTypePowerPos();
    }

    /// <summary>
    /// Same local relabeling as OnPvpFunBtn3, using index 3.
    /// </summary>
    void OnPvpFunBtn4()
    {
        Debug.Log("OnPvpFunBtn4");
        RankingBoardFunItem.ClickTarget = funList[3].GetComponent<RankingBoardFunItem>().btn;
        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        ChangeRankListData(challengeFunNameList[3], 999999);
        var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        iSRRI.setRankData(challengeFunNameList[3], 999999, 1000);
        iSRRI.HidePurchase();
        iSRRI.ShowTypePowerPos();
    }
    #endregion

    #region Guild
    
    /// <summary>
    /// The guild tab takes its labels from SetupInitGuildNameList, which adds a second label that
    /// this one-entry list does not include.
    /// </summary>
    List<string> guildFunNameList = new List<string>()
    {
        CommonData.Instance.TranslatedString(5066030),
    };

    List<Action> guildFunMsg = new List<Action>();

    /// <summary>
    /// While true, CheckHaveGuild treats the player as guildless whatever the server says. The page
    /// then builds the single challenge tab, and the guild buttons return early.
    /// </summary>
    public bool SetNoneGuild = true;

    private void SetupInitGuildNameList()
    {
        challengeFunNameList.Clear();

        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5066030));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5066031));
    }

    private void SetupInitGuildFunItemsCallback()
    {
        challengeFunMsg.Clear();

        challengeFunMsg.Add(OnGuildFunBtn1);
        challengeFunMsg.Add(OnGuildFunBtn2);
    }

    /// <summary>
    /// Writes the same info text and rank number into every row. The digit texture comes from the
    /// row's position: the first row gets 1, the second 2, and so on. Every row also hides purchase
    /// and shows the power position.
    /// </summary>
    private void ChangeRankListData(string info, int rankNumber)
    {
        int iCount = 0;
        foreach (var item in rankList)
        {
            var iRrbi = item.GetComponent<RankingBoardRankItem>();
            iRrbi.rankNumberInfo.text = info;
            iRrbi.rankNumber.text = rankNumber.ToString();
            iRrbi.RankTextureDigits(iCount + 1);
            iRrbi.HidePurchase();
            iRrbi.ShowTypePowerPos();
            iCount++;
        }
    }

    /// <summary>
    /// Does nothing unless hasGuild is set. The guild id is turned into a string and parsed back,
    /// so an id whose text is not an int makes int.Parse throw FormatException. The second
    /// argument, 0, pairs with the power handler; OnGuildFunBtn2 sends 1 with the level handler.
    /// </summary>
    void OnGuildFunBtn1()
    {
        Debug.Log("OnGuildFunBtn1:" + challengeFunNameList[0]);
        if (hasGuild)
        {
            RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;

            foreach (var item in funList)
            {
                var iRbf = item.GetComponent<RankingBoardFunItem>();
                iRbf.ChangeBtnStatus();
            }
            Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
            Game.GameApp.Instance.MsgHandler.Listener.Onget_guild_leaderboard_data = OnGetGuildDataByPower;
            Game.GameApp.Instance.MsgHandler.get_guild_leaderboard_data(int.Parse(Game.GameApp.Instance.SelfData.GuildData.GetID.ToString()), 0);
        }
    }

    void OnGuildFunBtn2()
    {
        Debug.Log("OnGuildFunBtn2:" + challengeFunNameList[1]);
        if (hasGuild)
        {
            RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;
            foreach (var item in funList)
            {
                var iRbf = item.GetComponent<RankingBoardFunItem>();
                iRbf.ChangeBtnStatus();
            }
            Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
            Game.GameApp.Instance.MsgHandler.Listener.Onget_guild_leaderboard_data = OnGetGuildDataByLevel;
            Game.GameApp.Instance.MsgHandler.get_guild_leaderboard_data(int.Parse(Game.GameApp.Instance.SelfData.GuildData.GetID.ToString()), 1);
        }
    }

    /// <summary>
    /// Local relabeling like the other third buttons. It does not check hasGuild and needs at least
    /// three entries in both lists.
    /// </summary>
    void OnGuildFunBtn3()
    {
        Debug.Log("OnGuildFunBtn3");
        RankingBoardFunItem.ClickTarget = funList[2].GetComponent<RankingBoardFunItem>().btn;
        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        ChangeRankListData(challengeFunNameList[2], 999999);
        var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        iSRRI.setRankData(challengeFunNameList[2], 999999, 1000);
        iSRRI.HidePurchase();
        iSRRI.ShowTypePowerPos();
    }

    void OnGuildFunBtn4()
    {
        Debug.Log("OnGuildFunBtn4");
        RankingBoardFunItem.ClickTarget = funList[3].GetComponent<RankingBoardFunItem>().btn;
        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        ChangeRankListData(challengeFunNameList[3], 999999);
        var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        iSRRI.setRankData(challengeFunNameList[3], 999999, 1000);
        iSRRI.HidePurchase();
        iSRRI.ShowTypePowerPos();
    }
    #endregion

    #region PersionalChallenge
    /// <summary>
    /// A buffer every tab shares for its labels and callbacks. Each tab clears and refills it, so
    /// the contents belong to the tab opened last. Handlers that index it assume that tab's count.
    /// </summary>
    List<string> challengeFunNameList = new List<string>();
    List<Action> challengeFunMsg = new List<Action>();
    /// <summary>
    /// Ten labels. Button k, counting from 1, loads GetChallengeDic(k), so these ten must stay in
    /// step with the ten callbacks and the dictionary keys 1 to 10.
    /// </summary>
    void SetupInitChallengeNameList()
    {
        challengeFunNameList.Clear();

        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5120201));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5120202));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5120203));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5120204));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5120205));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5120206));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5120207));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5120208));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5120209));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5120210));
    }

    void SetupInitChallengeFunItemsCallback()
    {
        challengeFunMsg.Clear();

        challengeFunMsg.Add(OnChallengeFun1);
        challengeFunMsg.Add(OnChallengeFun2);
        challengeFunMsg.Add(OnChallengeFun3);
        challengeFunMsg.Add(OnChallengeFun4);
        challengeFunMsg.Add(OnChallengeFun5);
        challengeFunMsg.Add(OnChallengeFun6);
        challengeFunMsg.Add(OnChallengeFun7);
        challengeFunMsg.Add(OnChallengeFun8);
        challengeFunMsg.Add(OnChallengeFun9);
        challengeFunMsg.Add(OnChallengeFun10);
    }

    /// <summary>
    /// Replaces funList with a new set of buttons, one per current label. It must run after the
    /// label list is filled and before MakeFunItems indexes funList.
    /// </summary>
    void SetupChallengeFunItems()
    {
        funList = ChallengeFunScrollPanel.GetComponent<ScrollPanel>().init(challengeFunNameList.Count, funItemPref, UIScrollView.Movement.Vertical, true, false);
    }

    /// <summary>
    /// Destroys every non-null rank row and always empties rankList.
    /// </summary>
    void CloseChallengeItem()
    {
        foreach (var item in rankList)
        {
            if (item != null)
            {
                Destroy(item);
            }
        }
        rankList.Clear();
    }

    /// <summary>
    /// Sets rType to the personal refresh and then shows key 1 of the cached challenge data. No
    /// request is sent; the data comes from RBChallengeDataDic, which OnRankBattleRealTimeTen
    /// fills.
    /// </summary>
    void OnChallengeFun1()
    {
        Debug.Log("OnChallengeFun1:" + challengeFunNameList[0]);
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        GetChallengeDic(1);
    }

    void OnChallengeFun2()
    {
        Debug.Log("OnChallengeFun2:" + challengeFunNameList[1]);
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        GetChallengeDic(2);
    }

    void OnChallengeFun3()
    {
        Debug.Log("OnChallengeFun3:" + challengeFunNameList[2]);
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[2].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        GetChallengeDic(3);
    }

    void OnChallengeFun4()
    {
        Debug.Log("OnChallengeFun4:" + challengeFunNameList[3]);
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[3].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        GetChallengeDic(4);
    }

    void OnChallengeFun5()
    {
        Debug.Log("OnChallengeFun5:" + challengeFunNameList[4]);
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[4].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        GetChallengeDic(5);
    }

    void OnChallengeFun6()
    {
        Debug.Log("OnChallengeFun6:" + challengeFunNameList[5]);
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[5].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        GetChallengeDic(6);
    }

    void OnChallengeFun7()
    {
        Debug.Log("OnChallengeFun7:" + challengeFunNameList[6]);
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[6].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        GetChallengeDic(7);
    }

    void OnChallengeFun8()
    {
        Debug.Log("OnChallengeFun8:" + challengeFunNameList[7]);
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[7].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        GetChallengeDic(8);
    }

    void OnChallengeFun9()
    {
        Debug.Log("OnChallengeFun9:" + challengeFunNameList[8]);
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[8].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        GetChallengeDic(9);
    }

    void OnChallengeFun10()
    {
        Debug.Log("OnChallengeFun10:" + challengeFunNameList[9]);
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[9].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        GetChallengeDic(10);
    }

    /// <summary>
    /// Requests the realtime leaderboard for players (argument 0). It runs when
    /// CheckRunRefreshTypeFun handles the personal refresh type.
    /// </summary>
    void OnChallengeFunPersion()
    {
        Debug.Log("OnChallengeFunPersion:"+ challengeFunNameList[0]);
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_leaderboard_realtime = OnRankBattleLeaderBoardRealTimeForPersion;
        Game.GameApp.Instance.MsgHandler.rank_battle_leaderboard_realtime(0);
    }

    /// <summary>
    /// Requests the realtime leaderboard for guilds (argument 1) and marks rType so that a refresh
    /// repeats this guild request.
    /// </summary>
    void OnChallengeFunGuild()
    {
        Debug.Log("OnChallengeFunGuild:"+ challengeFunNameList[1]);
        rType = RefreshType.ChallengeGuild;
        RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;

        foreach (var item in funList)
        {
            var iRbf = item.GetComponent<RankingBoardFunItem>();
            iRbf.ChangeBtnStatus();
        }
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_leaderboard_realtime = OnRankBattleLeaderBoardRealTimeForGuild;
        Game.GameApp.Instance.MsgHandler.rank_battle_leaderboard_realtime(1);
    }
    #endregion
    #endregion

    /// <summary>
    /// Rank rows that are in the scroll view now. Response handlers reuse them when the new data
    /// has the same count and destroy them otherwise; CloseUI and FakeHiding destroy them too.
    /// </summary>
    List<GameObject> rankList = new List<GameObject>();
    List<GameObject> targetList = new List<GameObject>();
    
    /// <summary>
    /// Creates ten rows through ScrollPanel. Clear only empties the previous list object; it does
    /// not destroy that list's row GameObjects.
    /// </summary>
    void SetupPersionalRankItems()
    {
        rankList.Clear();
        rankList = ChallengeRankScrollPanel.GetComponent<ScrollPanel>().init(10, itemPref, UIScrollView.Movement.Vertical, true, false);
    }

    void SetupPvpRankItems()
    {
        rankList.Clear();
        rankList = ChallengeRankScrollPanel.GetComponent<ScrollPanel>().init(10, itemPref, UIScrollView.Movement.Vertical, true, false);
    }

    void SetupGuildRankItems()
    {
        rankList.Clear();
        rankList = ChallengeRankScrollPanel.GetComponent<ScrollPanel>().init(10, itemPref, UIScrollView.Movement.Vertical, true, false);
    }

    /// <summary>
    /// Same as the fixed-size setups, but creates count rows.
    /// </summary>
    void SetupChallengeRankItems(int count)
    {
        rankList.Clear();
        rankList = ChallengeRankScrollPanel.GetComponent<ScrollPanel>().init(count, itemPref, UIScrollView.Movement.Vertical, true, false);
    }

    /// <summary>
    /// Links every current row to this page and switches it to its challenge display.
    /// </summary>
    void MakeChallengeRankItems()
    {
        Debug.Log("MakeChallengeRankItems");
        foreach (var item in rankList)
        {
            var iRrbi = item.GetComponent<RankingBoardRankItem>();
            iRrbi.parent = gameObject;
            iRrbi.ShowChallenge();
        }
    }
    
    /// <summary>
    /// Sends the realtime request again for whichever challenge view rType last recorded.
    /// </summary>
    void CheckRunRefreshTypeFun()
    {
        Debug.Log("CheckRunRefreshTypeFun");
        DoRefresh = true;
        switch (rType)
        {
            case RefreshType.ChallengePersion:
                OnChallengeFunPersion();
                break;
            case RefreshType.ChallengeGuild:
                OnChallengeFunGuild();
                break;
        }
    }
    
    #endregion
    
    #region RealTime

    /// <summary>
    /// Finds the player entry with the same AccountID, stopping at the first match. When no match
    /// is found it returns null, and the row receives null as its player data.
    /// </summary>
    RBPlayerData GetPlayerDataUseLeaderData(RBPersionalData useData)
    {
        RBPlayerData iRBData = null;
        foreach (var item in psonPlayerDataList)
        {
            if (useData.AccountID == item.AccountID)
            {
                iRBData = item;
                break;
            }
        }
        return iRBData;
    }

    /// <summary>
    /// Parses the MoneyMoney reply into the shared leader and player lists, then fills the rows.
    /// RBMyData's personal fields are cleared first, so the self row is filled only when both are
    /// set again after parsing. On failure only the loading box is removed.
    /// </summary>
    void OnGetPvpDataByMoneyMoney(WebMsg msg)
    {
        Game.get_pvp_leaderboard_data getMsg = msg as Game.get_pvp_leaderboard_data;
        Debug.Log("getMsg result:" + getMsg._result);
        Debug.Log("getMsg json:" + getMsg.resultJson);
        if (getMsg._result)
        {
            CJsonValue iJv = new CJsonValue(getMsg.resultJson);
            RBMyData.persionData = null;
            RBMyData.playerData = null;

            System.Collections.IList lt = iJv["leaderboarddata"] as System.Collections.IList;
            psonLeaderDataList.Clear();
            RBJsonData.ReadMoneyMoneyData(new JsonTable(lt as List<object>), ref psonLeaderDataList);

            System.Collections.IList lt2 = iJv["playerleader"] as System.Collections.IList;
            psonPlayerDataList.Clear();
            RBJsonData.ReadPlayerData(new JsonTable(lt2 as List<object>), ref psonPlayerDataList, RBJsonData.playerType.MoneyMoney);

            // After this check rankList is either as long as psonLeaderDataList or empty. That
            // keeps psonLeaderDataList[i] valid in the reuse loop, which counts up to
            // rankList.Count.
            if (rankList.Count != psonLeaderDataList.Count)
            {
                DestoyItem(rankList);
            }

            if (rankList != null && rankList.Count != 0)
            {
                for (int i = 0; i < rankList.Count; i++)
                {
                    RankingBoardRankItem iRRI = rankList[i].GetComponent<RankingBoardRankItem>();
                    iRRI.ShowMoneyMoney(gameObject, psonLeaderDataList[i], GetPlayerDataUseLeaderData(psonLeaderDataList[i]));
                }
            }
            else
            {
                for (int i = 0; i < psonLeaderDataList.Count; i++)
                {
                    RankingBoardRankItem iRRI = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                    iRRI.ShowMoneyMoney(gameObject, psonLeaderDataList[i], GetPlayerDataUseLeaderData(psonLeaderDataList[i]));
                    rankList.Add(iRRI.gameObject);
                }
            }
            StartCoroutine(RunSetScrollValue(0.25f, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));

            var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();

            if (RBMyData.persionData != null && RBMyData.playerData != null)
            {
                iSRRI.ShowMoneyMoney(gameObject, RBMyData.persionData, RBMyData.playerData);
            }
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// Finds the first flag entry with the same GuildID, or returns null when none matches.
    /// </summary>
    RBGuildFlagData GetGuildFlagUseGuildData(RBGuildLeaderData checkData)
    {
        RBGuildFlagData iFlag = null;
        foreach (var item in guildFlagList)
        {
            if (item.GuildID == checkData.GuildID)
            {
                iFlag = item;
                break;
            }
        }
        return iFlag;
    }

    /// <summary>
    /// Fills rows from the power-sorted guild list, pairing each guild with its flag. Rows are
    /// created or refilled, and the coroutine started, only when the list has entries. The self row
    /// is filled when both of RBMyData's guild fields are set.
    /// </summary>
    void OnGetGuildDataByPower(WebMsg msg)
    {
        Game.get_guild_leaderboard_data getMsg = msg as Game.get_guild_leaderboard_data;
        Debug.Log("getMsg result:" + getMsg._result);
        Debug.Log("getMsg json:" + getMsg.resultJson);
        if (getMsg._result)
        {
            CJsonValue iJv = new CJsonValue(getMsg.resultJson);
            System.Collections.IList lt = iJv["leaderboarddata"] as System.Collections.IList;
            guildLeaderList.Clear();
            RBJsonData.ReadGuildLeaderData(new JsonTable(lt as List<object>), ref guildLeaderList, RBJsonData.guildType.power);

            System.Collections.IList lt2 = iJv["guildflag"] as System.Collections.IList;
            guildFlagList.Clear();
            RBJsonData.ReadGuildFlagData(new JsonTable(lt2 as List<object>), ref guildFlagList, RBJsonData.guildType.power);

            if (rankList.Count != guildLeaderList.Count)
            {
                DestoyItem(rankList);
            }

            if (guildLeaderList != null && guildLeaderList.Count != 0)
            {
                if (rankList != null && rankList.Count != 0)
                {
                    for (int i = 0; i < rankList.Count; i++)
                    {
                        RankingBoardRankItem iRRI = rankList[i].GetComponent<RankingBoardRankItem>();
                        iRRI.ShowGuildDataByPower(gameObject, guildLeaderList[i], GetGuildFlagUseGuildData(guildLeaderList[i]));
                    }
                }
                else
                {
                    for (int i = 0; i < guildLeaderList.Count; i++)
                    {
                        RankingBoardRankItem iRRI = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                        iRRI.ShowGuildDataByPower(gameObject, guildLeaderList[i], GetGuildFlagUseGuildData(guildLeaderList[i]));
                        rankList.Add(iRRI.gameObject);
                    }
                }
                StartCoroutine(RunSetScrollValue(0.25f, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
            }

            var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();

            if (RBMyData.guildLeaderData != null && RBMyData.guildFlagData != null)
            {
                iSRRI.ShowGuildDataByPower(gameObject, RBMyData.guildLeaderData, RBMyData.guildFlagData);
            }
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// Same flow as OnGetGuildDataByPower for the level ordering. The reuse loop also checks i
    /// against the guild count.
    /// </summary>
    void OnGetGuildDataByLevel(WebMsg msg)
    {
        Game.get_guild_leaderboard_data getMsg = msg as Game.get_guild_leaderboard_data;
        Debug.Log("getMsg result:" + getMsg._result);
        Debug.Log("getMsg json:" + getMsg.resultJson);
        if (getMsg._result)
        {
            CJsonValue iJv = new CJsonValue(getMsg.resultJson);
            System.Collections.IList lt = iJv["leaderboarddata"] as System.Collections.IList;
            guildLeaderList.Clear();
            RBJsonData.ReadGuildLeaderData(new JsonTable(lt as List<object>), ref guildLeaderList, RBJsonData.guildType.level);

            System.Collections.IList lt2 = iJv["guildflag"] as System.Collections.IList;
            guildFlagList.Clear();
            RBJsonData.ReadGuildFlagData(new JsonTable(lt2 as List<object>), ref guildFlagList, RBJsonData.guildType.level);

            if (rankList.Count != guildLeaderList.Count)
            {
                DestoyItem(rankList);
            }

            if (guildLeaderList != null && guildLeaderList.Count != 0)
            {
                if (rankList != null && rankList.Count != 0)
                {
                    for (int i = 0; i < rankList.Count; i++)
                    {
                        RankingBoardRankItem iRRI = rankList[i].GetComponent<RankingBoardRankItem>();
                        if (i < guildLeaderList.Count)
                        {
                            iRRI.ShowGuildDataByLevel(gameObject, guildLeaderList[i], GetGuildFlagUseGuildData(guildLeaderList[i]));
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < guildLeaderList.Count; i++)
                    {
                        RankingBoardRankItem iRRI = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                        iRRI.ShowGuildDataByLevel(gameObject, guildLeaderList[i], GetGuildFlagUseGuildData(guildLeaderList[i]));
                        rankList.Add(iRRI.gameObject);
                    }
                }
                StartCoroutine(RunSetScrollValue(0.25f, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
            }

            var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();

            if (RBMyData.guildLeaderData != null && RBMyData.guildFlagData != null)
            {
                iSRRI.ShowGuildDataByLevel(gameObject, RBMyData.guildLeaderData, RBMyData.guildFlagData);
            }
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// Parses the power leaderboard for players and fills the rows, using the same reuse-or-rebuild
    /// rule as the other handlers. After that, the self row comes from RBMyData when both its
    /// personal fields are set.
    /// </summary>
    void OnGetLeaderDataByPower(WebMsg msg)
    {
        Game.get_player_leaderboard_data getMsg = msg as Game.get_player_leaderboard_data;
        Debug.Log("getMsg result:" + getMsg._result);
        Debug.Log("getMsg json:" + getMsg.resultJson);
        if (getMsg._result)
        {
            CJsonValue iJv = new CJsonValue(getMsg.resultJson);
            System.Collections.IList lt = iJv["leaderboarddata"] as System.Collections.IList;
            psonLeaderDataList.Clear();
            RBJsonData.ReadPersionalDataByPower(new JsonTable(lt as List<object>), ref psonLeaderDataList);

            System.Collections.IList lt2 = iJv["playerleader"] as System.Collections.IList;
            psonPlayerDataList.Clear();
            RBJsonData.ReadPlayerData(new JsonTable(lt2 as List<object>), ref psonPlayerDataList, RBJsonData.playerType.power);

            if (rankList.Count != psonLeaderDataList.Count)
            {
                DestoyItem(rankList);
            }

            if (rankList != null && rankList.Count != 0)
            {
                for (int i = 0; i < rankList.Count; i++)
                {
                    RankingBoardRankItem iRRI = rankList[i].GetComponent<RankingBoardRankItem>();
                    iRRI.ShowPersionalDataByPower(gameObject, psonLeaderDataList[i], GetPlayerDataUseLeaderData(psonLeaderDataList[i]));
                }
            }
            else
            {
                for (int i = 0; i < psonLeaderDataList.Count; i++)
                {
                    RankingBoardRankItem iRRI = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                    iRRI.ShowPersionalDataByPower(gameObject, psonLeaderDataList[i], GetPlayerDataUseLeaderData(psonLeaderDataList[i]));
                    rankList.Add(iRRI.gameObject);
                }
            }
            StartCoroutine(RunSetScrollValue(0.25f, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));

            var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();

            if (RBMyData.persionData != null && RBMyData.playerData != null)
            {
                iSRRI.ShowPersionalDataByPower(gameObject, RBMyData.persionData, RBMyData.playerData);
            }
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// Same flow as OnGetLeaderDataByPower, with the combo readers and the combo display.
    /// </summary>
    void OnGetLeaderDataByCombo(WebMsg msg)
    {
        Game.get_player_leaderboard_data getMsg = msg as Game.get_player_leaderboard_data;
        Debug.Log("getMsg result:" + getMsg._result);
        Debug.Log("getMsg json:" + getMsg.resultJson);
        if (getMsg._result)
        {
            CJsonValue iJv = new CJsonValue(getMsg.resultJson);
            System.Collections.IList lt = iJv["leaderboarddata"] as System.Collections.IList;
            psonLeaderDataList.Clear();
            RBJsonData.ReadPersionalDataByCombo(new JsonTable(lt as List<object>), ref psonLeaderDataList);

            System.Collections.IList lt2 = iJv["playerleader"] as System.Collections.IList;
            psonPlayerDataList.Clear();
            RBJsonData.ReadPlayerData(new JsonTable(lt2 as List<object>), ref psonPlayerDataList, RBJsonData.playerType.combo);

            if (rankList.Count != psonLeaderDataList.Count)
            {
                DestoyItem(rankList);
            }

            if (rankList != null && rankList.Count != 0)
            {
                for (int i = 0; i < rankList.Count; i++)
                {
                    RankingBoardRankItem iRRI = rankList[i].GetComponent<RankingBoardRankItem>();
                    iRRI.ShowPersionalDataByCombo(gameObject, psonLeaderDataList[i], GetPlayerDataUseLeaderData(psonLeaderDataList[i]));
                }
            }
            else
            {
                for (int i = 0; i < psonLeaderDataList.Count; i++)
                {
                    RankingBoardRankItem iRRI = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                    iRRI.ShowPersionalDataByCombo(gameObject, psonLeaderDataList[i], GetPlayerDataUseLeaderData(psonLeaderDataList[i]));
                    rankList.Add(iRRI.gameObject);
                }
            }
            StartCoroutine(RunSetScrollValue(0.25f, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));

            var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();

            if (RBMyData.persionData != null && RBMyData.playerData != null)
            {
                iSRRI.ShowPersionalDataByCombo(gameObject, RBMyData.persionData, RBMyData.playerData);
            }
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// Cached challenge lists, keyed by button number from 1 to 10. OnRankBattleRealTimeTen points
    /// it at PvpRankBattle.RBChallengeDic.
    /// </summary>
    Dictionary<int, List<RBChallengeData>> RBChallengeDataDic = new Dictionary<int, List<RBChallengeData>>();

    /// <summary>
    /// Shows the list stored under index. The Dictionary indexer throws KeyNotFoundException when
    /// the key is missing. The two foreach loops only write the keys, counts, names and ranks to
    /// the log.
    /// </summary>
    void GetChallengeDic( int index )
    {
        Debug.Log("index:" + index);
        List<RBChallengeData> iList = new List<RBChallengeData>();
        iList.Clear();
        iList = RBChallengeDataDic[index];

        if (rankList.Count != iList.Count)
        {
            DestoyItem(rankList);
        }

        foreach (var item in RBChallengeDataDic)
        {
            Debug.Log("item key:" + item.Key);
            Debug.Log("item.value count:" + item.Value.Count);
        }

        foreach (var item in iList)
        {
            Debug.Log("name:" + item.Name);
            Debug.Log("rank:" + item.Rank);
        }
        


        // After the count check above, rankList is either as long as iList or empty, so
        // rankList[i] is valid in the reuse branch.
        if (rankList.Count != 0)
        {
            for (int i = 0; i < iList.Count; i++)
            {
                RankingBoardRankItem iRRI = rankList[i].GetComponent<RankingBoardRankItem>();
                iRRI.ShowChallengeTenData(gameObject, iList[i]);
            }
        }
        else
        {
            for (int i = 0; i < iList.Count; i++)
            {
                RankingBoardRankItem iRRI = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                iRRI.ShowChallengeTenData(gameObject, iList[i]);
                rankList.Add(iRRI.gameObject);
            }
        }

        StartCoroutine(RunSetScrollValue(0.25f, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
    }

    /// <summary>
    /// Completion callback for the request sent by OnChallenge. It slides the self row, the rank
    /// list and the buttons to their visible positions (x 500 and -500; the leave paths use 1600
    /// and -1024), loads button 1 and fills the self row from PvpRankBattle.MyData.
    /// </summary>
    void OnRankBattleRealTimeTen()
    {
        
        TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(500, -330.5225f, 0));
        TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(500, -330.5225f, 0));
        TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-500, -310.5225f, 0));

        RBChallengeDataDic.Clear();
        RBChallengeDataDic = PvpRankBattle.RBChallengeDic;
        OnChallengeFun1();

        var iSRRI = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        iSRRI.ShowChallengeTenData(gameObject, PvpRankBattle.MyData);

        // Removes the loading box that OnChallenge showed before it sent the request.
        Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
    }

    /// <summary>
    /// Fills player rows from parallel lists in the reply, where index i of each list describes one
    /// row. The count check uses PlayerNameCardList while the loops use RankList, so the lists must
    /// be the same length. On failure only the loading box is removed.
    /// </summary>
    void OnRankBattleLeaderBoardRealTimeForPersion(WebMsg msg)
    {
        Debug.Log("OnRankBattleLeaderBoardRealTimeForPersion");
        Game.rank_battle_leaderboard_realtime getMsg = msg as Game.rank_battle_leaderboard_realtime;
        Debug.Log("getMsg._result:" + getMsg._result);
        Debug.Log("getMst json:" + getMsg.resultJson);
        if (getMsg._result)
        {
            TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(500, -330.5225f, 0));
            TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(500, -330.5225f, 0));
            TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-500, -310.5225f, 0));
            Debug.Log("DoRefresh:" + DoRefresh);
            {

                if (rankList.Count != getMsg.PlayerNameCardList.Count)
                {
                    DestoyItem(rankList);
                }

                if (rankList.Count != 0)
                {
                    for (int i = 0; i < getMsg.RankList.Count; i++)
                    {
                        RankingBoardRankItem iRRI = rankList[i].GetComponent<RankingBoardRankItem>();
                        iRRI.HidePurchase();
                        iRRI.ShowChallenge();
                        iRRI.parent = gameObject;
                        iRRI.SetChallengePersionData(getMsg.PointList[i], getMsg.PlayerNameCardList[i], getMsg.PvpPowerList[i], getMsg.RankList[i], getMsg.LeaderList[i]);
                        iRRI.ShowTypePowerPos();
                    }
                }
                else
                {
                    for (int i = 0; i < getMsg.RankList.Count; i++)
                    {
                        RankingBoardRankItem iRRI = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                        iRRI.HidePurchase();
                        iRRI.ShowChallenge();
                        iRRI.parent = gameObject;
                        iRRI.SetChallengePersionData(getMsg.PointList[i], getMsg.PlayerNameCardList[i], getMsg.PvpPowerList[i], getMsg.RankList[i], getMsg.LeaderList[i]);
                        iRRI.ShowTypePowerPos();
                        rankList.Add(iRRI.gameObject);
                    }
                }
                StartCoroutine(RunSetScrollValue(0.25f, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));

                // The self row takes its point total and rank from the reply's self fields. It is
                // switched to the challenge display and its purchase button is hidden.
                var iSRRI1 = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
                iSRRI1.parent = gameObject;
                iSRRI1.ShowChallenge();
                iSRRI1.HidePurchase();
                iSRRI1.SetChallengePersionData(getMsg._selfrankpoint, getMsg._selfrank);
                iSRRI1.ShowTypePowerPos();
            }
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// Sets repositionNow so the grid lays out again, and puts the scroll bar at 0.002. After wt
    /// seconds it sets the bar to 0.001, shows targetUI and removes the loading box. The scrollView
    /// must have a UIGrid and the scrollBar a UIScrollBar.
    /// </summary>
    IEnumerator RunSetScrollValue( float wt, GameObject scrollView, GameObject scrollBar, GameObject targetUI )
    {
        scrollView.GetComponent<UIGrid>().repositionNow = true;
        scrollBar.GetComponent<UIScrollBar>().value = (float)0.002;
        yield return new WaitForSeconds(wt);
        scrollBar.GetComponent<UIScrollBar>().value = (float)0.001;
        targetUI.SetActive(true);
        Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
    }

    /// <summary>
    /// Fills guild rows from the reply's parallel guild, point and rank lists, and fills the self
    /// row from the self point total and rank. On failure only the loading box is removed.
    /// </summary>
    void OnRankBattleLeaderBoardRealTimeForGuild(WebMsg msg)
    {
        Debug.Log("OnRankBattleLeaderBoardRealTimeForGuild");
        Game.rank_battle_leaderboard_realtime getMsg = msg as Game.rank_battle_leaderboard_realtime;
        Debug.Log("json:" + getMsg.resultJson);
        if (getMsg._result)
        {
            Debug.Log("json:" + getMsg.resultJson);
            Debug.Log("DoRefresh:" + DoRefresh);
            {
                if (rankList.Count != getMsg.GuildList.Count)
                {
                    DestoyItem(rankList);
                }

                if (rankList.Count != 0)
                {
                    for (int i = 0; i < getMsg.RankList.Count; i++)
                    {
                        RankingBoardRankItem iRRI = rankList[i].GetComponent<RankingBoardRankItem>();
                        iRRI.ShowChallengeGuild();
                        iRRI.SetChallengeGuildData(getMsg.GuildList[i], getMsg.PointList[i], getMsg.RankList[i]);
                        iRRI.ShowTypePowerPos();
                        rankList.Add(iRRI.gameObject);
                    }
                }
                else
                {
                    for (int i = 0; i < getMsg.GuildList.Count; i++)
                    {
                        RankingBoardRankItem iRRI = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                        iRRI.ShowChallengeGuild();
                        iRRI.SetChallengeGuildData(getMsg.GuildList[i], getMsg.PointList[i], getMsg.RankList[i]);
                        iRRI.ShowTypePowerPos();
                        rankList.Add(iRRI.gameObject);
                    }
                }
                StartCoroutine(RunSetScrollValue(0.25f, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));

                var iSRRI1 = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
                iSRRI1.ShowChallengeGuild();
                iSRRI1.HidePurchase();
                iSRRI1.SetChallengeGuildData(getMsg._selfrankpoint, getMsg._selfrank);
                iSRRI1.ShowTypePowerPos();
            }
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }
    #endregion

    #region Func
    /// <summary>
    /// Hides the challenge area and destroys every rank row. Tab switches call it first so that the
    /// new tab starts with an empty rankList.
    /// </summary>
    void CloseUI()
    {
        Challenge.SetActive(false);
        DestoyItem(rankList);
    }

    /// <summary>
    /// The parameter hides the field of the same name. Null entries are skipped, and the list ends
    /// up empty, so the next count check sees 0 and creates new rows. Unity's Destroy removes the
    /// objects at the end of the frame, not at once.
    /// </summary>
    void DestoyItem(List<GameObject> targetList)
    {
        if ( targetList != null && targetList.Count > 0)
        {
            foreach (var item in targetList)
            {
                if (item != null)
                {
                    Destroy(item);
                }
            }
            targetList.Clear();
        }
    }

    /// <summary>
    /// Builds four tabs. The labels, tags and callbacks are parallel arrays, so entry i of each
    /// describes tab i. The tab keys are then set to match that order: challenge 0, guild 1, PvP 2,
    /// personal 3.
    /// </summary>
    void SetAniTopHasGuild()
    {
        UIGeneralTopTitle iTop = null;

        string[] iString = new string[]{
            CommonData.Instance.TranslatedString(5066036),
            CommonData.Instance.TranslatedString(5066029),
            CommonData.Instance.TranslatedString(5066021),
            CommonData.Instance.TranslatedString(5066020) 
        };

        string[] iStringTag = new string[]{
            "ChallengeTab",
            "GuildTab",
            "PvpTab",
            "PersionalTab" 
        };

        List<EventDelegate.Callback> EvenDelegateList = new List<EventDelegate.Callback>()
        {
            OnChallenge,
            OnGuild,
            OnPvp,
            OnPersional
        };

        iTop = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5000244),
                                OnBackPage, GotoMainPage, iString, iStringTag, EvenDelegateList, iString.Length, m_iCamp, false);
        aniTop = iTop.gameObject;
        aniTop.name = "Ani_Top";
        challengeTabKey = 0;
        guildTabKey = 1;
        PvpTabKey = 2;
        PersionalTabKey = 3;
    }

    /// <summary>
    /// Builds only the challenge tab. PvpTabKey and PersionalTabKey are still given the values 1
    /// and 2, and guildTabKey keeps its current value.
    /// </summary>
    void SetupAniTopNoGuild()
    {
        UIGeneralTopTitle iTop = null;

        // Setup SetupAniTop
        string[] iString = new string[]{
            CommonData.Instance.TranslatedString(5066036) 
            };

        string[] iStringTag = new string[]{
            "ChallengeTab" 
            };

        List<EventDelegate.Callback> EvenDelegateList = new List<EventDelegate.Callback>()
        {
            OnChallenge
        };

        iTop = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5000244),
                                OnBackPage, GotoMainPage, iString, iStringTag, EvenDelegateList, iString.Length, m_iCamp, false);
        aniTop = iTop.gameObject;
        aniTop.name = "Ani_Top";
        challengeTabKey = 0;
        PvpTabKey = 1;
        PersionalTabKey = 2;
    }

    void SetupAniTop()
    {
        if (hasGuild)
            SetAniTopHasGuild();
        else
            SetupAniTopNoGuild();
    }

    /// <summary>
    /// Returns early when the personal tab is open and already has rows. Otherwise it clears the
    /// view, marks and highlights the tab, builds the buttons, and loads the first list.
    /// </summary>
    void OnPersional()
    {
        Debug.Log("OnPersional");
        if (m_iCamp == PersionalTabKey && rankList != null && rankList.Count > 0)
            return;

        CloseUI();

        m_iCamp = PersionalTabKey;

        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(PersionalTabKey);

        Challenge.SetActive(true);
        SetupInitPersionalNameList();
        SetupInitPersionalFunItemsCallback();
        // The order matters. Labels and callbacks are filled first, then buttons are created from
        // the label count, then MakeFunItems wires them by index, and only then can the first
        // button run.
        SetupChallengeFunItems();
        MakeFunItems(challengeFunNameList, challengeFunMsg);
        OnPersionalFunBtn1();
    }

    /// <summary>
    /// Opens the PvP tab by the same sequence as OnPersional and finishes with the PvP top list.
    /// </summary>
    void OnPvp()
    {
        Debug.Log("OnPvp");
        if (m_iCamp == PvpTabKey && rankList != null && rankList.Count > 0)
            return;

        CloseUI();

        m_iCamp = PvpTabKey;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(PvpTabKey);

        Challenge.SetActive(true);
        SetupInitPvpNameList();
        SetupInitPvpFunItemsCallback();
        SetupChallengeFunItems();
        MakeFunItems(challengeFunNameList, challengeFunMsg);
        OnPvpFunBtn1();
    }

    /// <summary>
    /// Opens the guild tab by the same sequence. When hasGuild is false, OnGuildFunBtn1 returns
    /// before any request, so the tab shows only buttons.
    /// </summary>
    void OnGuild()
    {
        Debug.Log("OnGuild");
        if (m_iCamp == guildTabKey && rankList != null && rankList.Count > 0)
            return;

        CloseUI();

        m_iCamp = guildTabKey;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(guildTabKey);

        Challenge.SetActive(true);
        SetupInitGuildNameList();
        SetupInitGuildFunItemsCallback();
        SetupChallengeFunItems();
        MakeFunItems(challengeFunNameList, challengeFunMsg);
        OnGuildFunBtn1();
    }

    /// <summary>
    /// The loading box is shown before the buttons are built and stays up until
    /// OnRankBattleRealTimeTen removes it. That callback then selects button 1 from the cached
    /// data.
    /// </summary>
    void OnChallenge()
    {
        Debug.Log("OnChallenge");
        if (m_iCamp == challengeTabKey && rankList != null && rankList.Count > 0)
            return;

        CloseUI();

        m_iCamp = challengeTabKey;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(challengeTabKey);

        Challenge.SetActive(true);
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        SetupInitChallengeNameList();
        SetupInitChallengeFunItemsCallback();
        SetupChallengeFunItems();
        MakeFunItems(challengeFunNameList, challengeFunMsg);

        PvpRankBattle.GetRankBattleRealTimeTen(0, OnRankBattleRealTimeTen);
    }

    /// <summary>
    /// Slides the widgets and the tab bar off screen over 0.2 seconds. LeavePage runs 0.22 seconds
    /// later, after the tween. Invoke finds the method by its name string, so renaming LeavePage
    /// breaks this.
    /// </summary>
    void GotoMainPage()
    {
        TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(1600, -330.5225f, 0));
        TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(1600, -330.5225f, 0));
        TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-1024, -310.5225f, 0));

        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns,    0.2f, new Vector3(-1024,0,0));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x/2, 120, -5));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));

        Invoke("LeavePage", 0.22f);

    }

    /// <summary>
    /// Tears the page down, advances CourseManager, pops to the root page and pushes MainPage.
    /// </summary>
    void LeavePage()
    {
        FakeHiding();
        m_iCamp = 0;
        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
       
    }

    /// <summary>
    /// The shared IsClickBtn flag stops a second press from starting another exit while it is set;
    /// this method only sets it. The rest mirrors GotoMainPage, but ends in OnLeave.
    /// </summary>
    void OnBackPage() 
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(1600, -330.5225f, 0));
            TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(1600, -330.5225f, 0));
            TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-1024, -310.5225f, 0));

            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));

            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            Invoke("OnLeave", 0.22f);
        }
    }
    
    /// <summary>
    /// Pops to the root page, then pushes either MainPage or RealTimePage depending on IsFromHome.
    /// </summary>
    void OnLeave()
    {
        FakeHiding();
        manager.PopPagesTo(0);
        var iName = manager.spritePage[manager.spritePage.Count - 1].ToString();
        if(IsFromHome)
        {
            manager.PushPage("MainPage");
        }else
        {
            manager.PushPage("RealTimePage");
        }
    }

    /// <summary>
    /// m_iCamp becomes -1 so that the next tab opener does not return early. The buttons, rows and
    /// panel are destroyed, and CleanPart nulls panel so that Show builds a new panel next time.
    /// </summary>
    void FakeHiding()
    {
        m_iCamp = -1;
        StopRefresh = true;
        DestoyItem(funList);
        DestoyItem(rankList);
        Destroy(panel);
        CleanPart();
    }
    #endregion

    /// <summary>
    /// For each surpass card id, takes the first album card whose InfoID, rounded down to a
    /// hundred, equals it; for example, InfoID 12345 becomes 12300. Otherwise it makes a default
    /// card from the entry's fragment id, and a null result is skipped.
    /// </summary>
    List<Card> GetSurpassSelectorList()
    {
        List<Card> iCardList = new List<Card>();
        List<Card> albumList = new List<Card>();
        albumList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);

        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        for (int i = 0; i < SurpassCardList.Count; i++)
        {
            Card iCard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[i] == item.InfoID / 100 * 100);
            iCard = iCard ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID);
            if(iCard!=null)
                iCardList.Add(iCard);
        }
        return iCardList;
    }

    List<Card> GeneralList;
    int sortType;
    /// <summary>
    /// Keeps the non-fragment cards. sortType is never assigned in this class, so it stays 0 and
    /// the sort always runs.
    /// </summary>
    public List<Card> GetGeneralList()
    {
        GeneralList = new List<Card>();
        foreach (Card card in GetSurpassSelectorList())
        {
            if (card.Info.Type != CardType.Fragment)
            {
                GeneralList.Add(card);
            }
        }
        if (sortType == 0)  //按照等级、稀有度、星级从高到低
        {
            GeneralList.Sort(delegate(Card x, Card y)
            {
                return LevelGeneralSort(x, y);
            });
        }
        return GeneralList;
    }

    /// <summary>
    /// Orders cards by level, then quality, then star, each from high to low. For example, with x
    /// at level 30 and y at level 25 it returns 25 - 30 = -5, so x comes first.
    /// </summary>
    int LevelGeneralSort(Card x, Card y)
    {
        if (x.Level == y.Level)
        {
            if (x.Info.Quality == y.Info.Quality)
            {
                if (x.Star == y.Star)
                {
                    return 0;
                }
                return y.Star - x.Star;
            }
            return y.Info.Quality - x.Info.Quality;
        }
        return y.Level - x.Level;
    }

    public int TargetInfoId;

    /// <summary>
    /// Returns the first card whose InfoID equals TargetInfoId, or null when there is none.
    /// </summary>
    Card FindSelfCardInCardAlbum(List<Card> cList)
    {
        Card iCard = null;
        foreach (var item in cList)
        {
            if (item.InfoID == TargetInfoId)
            {
                iCard = item;
                break;
            }
        }
        return iCard;
    }

    /// <summary>
    /// Going up two parents from the card button reaches the row, whose AccountId is passed to the
    /// card info page with the button's card. The tab bar is destroyed, and the page widgets are
    /// hidden five frames later.
    /// </summary>
    public void OnCardBtnClick(GameObject src)
    {
        Debug.Log("OnCardBtnClick");
        Debug.Log("src name:" + src.name);
        Debug.Log("account:" + src.transform.parent.transform.parent.GetComponent<RankingBoardRankItem>().AccountId);
        Debug.Log("id:" + src.GetComponent<CardButton>().id);
        Destroy(aniTop);
        var page = Main.Instance.PageManager.PushPage("UICardInfoPage");
        page.GetComponent<UICardInfoPage>().FriendCardInfo(src.transform.parent.transform.parent.GetComponent<RankingBoardRankItem>().AccountId.ToString(),src.GetComponent<CardButton>().ButtonCard);

        CDaemon.CallAfterFrames(5, () =>
        {
            HideUI();
        });
    }

    /// <summary>
    /// Parses the button id into TargetInfoId before the list is built, so FindSelfCardInCardAlbum
    /// can pick this card from it. The pushed page is cast with as, which gives null if it is not a
    /// UICardInfoPage.
    /// </summary>
    public void OnSelfCardBtnClick( GameObject src )
    {
        Debug.Log("OnCardBtnClick");
        Debug.Log("src name:" + src.name);
        TargetInfoId = int.Parse(src.GetComponent<CardButton>().id);
        Debug.Log("TargetInfoId:" + TargetInfoId);
        Destroy(aniTop);
        UICardInfoPage icip = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
        List<Card> cList = GetGeneralList();
        icip.SetCardList(cList);
        icip.DisplayCardInfo(FindSelfCardInCardAlbum(cList), true, true);
        CDaemon.CallAfterFrames(5, () =>
        {
            HideUI();
        });
    }

    #region UnityMethodParams
    /// <summary>
    /// StopRefresh is set by FakeHiding and cleared by Show. waitTime is reset in Start and Show.
    /// </summary>
    bool StopRefresh = false;
    float CheckTime = 60;
    float waitTime = 0;
    #endregion

    #region UnityMethod

    void Start()
    {
        waitTime = 0;
    }

    void Update()
    {
    }

    void Awake()
    { 
    
    }
    #endregion

    /// <summary>
    /// Only drops the reference to panel; the caller must destroy the object first.
    /// </summary>
    void CleanPart()
    {
        panel=null;

    }

    void CleanUp()
    {
        CleanPart();

        panel = null;
    }

    #region AllFunc

    /// <summary>
    /// Pushes a top object through Main.Instance.topFrame and clears the refresh state. If the
    /// panel survived, it rebuilds the tab bar and shows the existing widgets. Otherwise it creates
    /// a panel with a UIPanel under the target page and asks the server about guild membership, and
    /// CheckHaveGuild carries on from there.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        waitTime = 0;
        StopRefresh = false;
        targetPage = p;            
        if (panel != null)
        {
            SetupAniTop();
            ShowUI();
            return;
        }
        if (panel == null)
        {
            panel = NGUITools.AddChild(targetPage.PagePanel.gameObject);
            panel.name = "RankTopPagePanel";
            panel.AddComponent<UIPanel>();
        }

        GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = CheckHaveGuild;
        GameApp.Instance.MsgHandler.IsHaveGuild();        
    }

    /// <summary>
    /// Runs when the guild reply arrives. It sets hasGuild (forced false by SetNoneGuild), builds
    /// the widgets, clears the rows, and opens the challenge tab. Every branch of both switches
    /// calls OnChallenge, whatever m_iCamp holds.
    /// </summary>
    void CheckHaveGuild(WebMsg msg)
    {
        Debug.Log("CheckHaveGuild");

        IsHaveGuild getMsg = msg as Game.IsHaveGuild;
        Debug.Log("getMsg._result:" + getMsg._result);
        if (getMsg._result)
        {
            hasGuild = true;
        }
        else
        {
            hasGuild = false;
        }

        if (SetNoneGuild)
        {
            hasGuild = false;
        }

        // Builds the tab bar on every reply, but the contents prefab only while basicUI is null.
        SetupUIWidgets(targetPage.PagePanel.gameObject);

        CloseUI();

        if (hasGuild)
        {
            switch (m_iCamp)
            {
                case (int)CHALLENGE_TOPTAB.CHALLENGE:
                    OnChallenge();
                    break;
                default:
                    OnChallenge();
                    break;
            }
        }
        else
        {
            switch (m_iCamp)
            {
                case (int)CHALLENGE_TOPTAB.CHALLENGE:
                    OnChallenge();
                    break;
                default:
                    OnChallenge();
                    break;
            }
        }

    }

    void HideUI()
    {
        Challenge.SetActive(false);
        SelfChallengeGO.SetActive(false);
    }

    /// <summary>
    /// Every case of m_iCamp, including the default, activates the challenge area; the self row is
    /// then shown too.
    /// </summary>
    void ShowUI()
    {
        switch (m_iCamp)
        {
            case 0:
                Challenge.SetActive(true);
                break;
            case 1:
                Challenge.SetActive(true);
                break;
            case 2:
                Challenge.SetActive(true);
                break;
            case 3:
                Challenge.SetActive(true);
                break;
            default:
                Challenge.SetActive(true);
                break;
        }
        SelfChallengeGO.SetActive(true);        
    }

    /// <summary>
    /// DestroyImmediate removes the panel at once instead of at the end of the frame, and CleanUp
    /// then nulls the reference.
    /// </summary>
    public override void Hide()
    {
        DestroyImmediate(panel);
        CleanUp();
    }

    /// <summary>
    /// Reads the UIPanel added in Show, so panel must not be null when this is called.
    /// </summary>
    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {

        this.manager = manager;


    }

    #region SetupBasicUI
    /// <summary>
    /// Creates the contents prefab and binds the widget fields only once, while basicUI is null.
    /// The parent argument is not used; the prefab goes under panel.
    /// </summary>
    void SetupUIWidgets(GameObject parent)
    {        
        SetupAniTop();
        
        if (basicUI == null)
        {
            SetupBasicUI(panel);
            SetupBasicWidget();
        }
    }

    /// <summary>
    /// Loads the contents prefab from Resources under panel and keeps its RankingBoardContents
    /// component. Resources.Load returns null for a path that does not exist.
    /// </summary>
    void SetupBasicUI(GameObject parent)
    {
        GameObject objBasicUI = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/RankingBoardContents") as GameObject);
        objBasicUI.name = "RankingBoardContents";
        widgets = objBasicUI.GetComponent<RankingBoardContents>();
        basicUI = objBasicUI;
    }
    /// <summary>
    /// Copies widget references from the prefab component. Every method that touches these fields
    /// depends on this having run.
    /// </summary>
    void SetupBasicWidget()
    {
        Challenge = widgets.Challenge;
        ChallengeFunBG = widgets.ChallengeFunBG;
        ChallengeRankBG = widgets.ChallengeRankBG;
        ChallengeSelfRanking = widgets.ChallengeSelfRanking;
        ChallengeFunScrollPanel = widgets.ChallengeFunScrollPanel;
        ChallengeRankScrollPanel = widgets.ChallengeRankScrollPanel;
        ChallengeRankScrollView = widgets.ChallengeRankScrollView;
        ChallengeRankScrollBar = widgets.ChallengeRankScrollBar;
        ChallengeRankScrollBarBG = widgets.ChallengeRankScrollBarBG;
        ChallengeRankScrollBarFG = widgets.ChallengeRankScrollBarFG;
        SelfChallengeGO = widgets.SelfChallengeGO;
        TabPanel = widgets.TabPanel;

        ChallengeRankItem = widgets.ChallengeRankItem;
        ChallengeFunItem = widgets.ChallengeFunItem;
    }

    #endregion
    #endregion
}
