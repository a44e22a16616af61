using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A page driven by UIPageManager, which calls Initialize once, then Show and Hide. The page builds
/// its own root panel under the PagePanel of the page passed to Show and keeps all of its widgets
/// beneath that panel.
/// </summary>
public class RankingBoardHomePage : UIPageManager.UIPage
{
    /// <summary>
    /// PageType holds one of these values to record which screen opened the board. When m_iCamp is
    /// 0, CheckHaveGuild uses it to pick the first tab, and OnLeave uses it to pick where to go
    /// back. RealTime, OneByOne and CrossPvp also skip the loading box in the matching tab handler.
    /// </summary>
    public enum FromType
    {
        Home = 0,
        RealTime = 1,
        OneByOne = 2,
        Activity = 3,
        CrossPvp = 4,
    }

    /// <summary>
    /// 下級介面(副介面)
    /// </summary>
    private enum RefreshType
    {
        /// <summary>
        /// rType takes this value in every challenge and cross-server sub-button, and takes
        /// ChallengeGuild only in OnChallengeFunGuild. CheckRunRefreshTypeFun reads it to choose
        /// which realtime request to repeat. As the first member it is also the default value of
        /// the field.
        /// </summary>
        ChallengePersion = 0, //個人。
        ChallengeGuild, //公會。
    }

    public enum ActivityType
    {
        /// <summary>
        /// CallGetRouletteScore casts this value to int and sends it to GetActivityLeaderboardData,
        /// so the request carries 1 for the roulette board.
        /// </summary>
        Roulette = 1,       // 轉盤
    }

    public AnimationClip[] contentsAni;

    /// <summary>
    /// Root object of the page, created in Show under the target page's panel. While it exists,
    /// Show treats the page as already built and only restores the tab bar and visibility.
    /// FakeHiding and Hide destroy it and set the field to null so the next Show rebuilds
    /// everything.
    /// </summary>
    GameObject panel;
    UIPageManager manager;
    /// <summary>
    /// Prefab cloned once per rank row, by the Set* drawers through NGUITools.AddChild and by the
    /// ScrollPanel.init calls.
    /// </summary>
    public GameObject itemPref;
    /// <summary>
    /// Prefab cloned once per sub-button by SetupChallengeFunItems. Each clone must carry a
    /// RankingBoardFunItem, because MakeFunItems and every sub-button handler fetch that component
    /// from it.
    /// </summary>
    public GameObject funItemPref;
    public GameObject selfItemPref;


    /// <summary>
    /// Sub-button objects under ChallengeFunScrollView, rebuilt on every tab switch. A handler
    /// highlights its own button by index, so the order here must match the order of
    /// challengeFunMsg. For example, the third personal callback, OnPersionalFunBtn4, uses
    /// funList[2].
    /// </summary>
    List<GameObject> funList = new List<GameObject>();
    List<string> persionalFunNameList = new List<string>()
    {
        CommonData.Instance.TranslatedString(5066022),
        CommonData.Instance.TranslatedString(5066023),
        CommonData.Instance.TranslatedString(5066025),
        CommonData.Instance.TranslatedString(5066070), //STR-5066070	武勳

    };

    /// <summary>
    /// Filled by MakeFunItems with the same objects as funList, for the tab that is currently
    /// built. ShowBtnStatus walks this list, so calling ShowBtnStatus before any tab is built
    /// touches nothing.
    /// </summary>
    List<GameObject> funBtnList = new List<GameObject>();
    List<string> pvpFunNameList = new List<string>()
    {
        CommonData.Instance.TranslatedString(5000243),
        CommonData.Instance.TranslatedString(5066075),
        CommonData.Instance.TranslatedString(5001700),
    };

    /// <summary>
    /// Static, so it outlives page instances and can be set before the page is pushed. It stays at
    /// its last value until something assigns it again, which means an opener that does not set it
    /// inherits the previous opener's mode.
    /// </summary>
    public static FromType PageType = FromType.Home;
    /// <summary>
    /// The page passed to Show. Its PagePanel is the parent of panel, and that parent-child link is
    /// how the page's UI gets attached.
    /// </summary>
    UIPageManager.UIPage targetPage;

    PvpRankBattle.Record[] AllRecordData = new PvpRankBattle.Record[0];

    #region PvpRankBattle.List<Record>
    public PvpRankBattle.Record[] ALLRecordData
    {
        set
        {
            AllRecordData = all_record_data.ToArray();
        }
        get
        {
            return AllRecordData;
        }
    }
    #endregion

    Pvp.Player[] AllData = new Pvp.Player[0];
    #region Pvp.Player[]
    public Pvp.Player[] ALLData
    {
        set
        {
            AllData = all_data.ToArray();
        }
        get
        {
            return AllData;
        }
    }
    #endregion

    /// <summary>
    /// Top list for the one-by-one PVP board, copied from PvpRankBattle.topList when GetTopList
    /// succeeds. OnPvpFunBtn1 sorts it ascending by rank before MakeOneByOneItem draws it, so row 0
    /// shows the lowest rank number.
    /// </summary>
    List<Pvp.Player> all_data;

    /// <summary>
    /// Comparison for List.Sort that puts lower rank values first. For x.rank 3 and y.rank 5 it
    /// returns -2, so x comes first. Equal ranks return 0, the same value the subtraction would
    /// give.
    /// </summary>
    int RankSort(Pvp.Player x, Pvp.Player y)
    {
        if (x.rank == y.rank)
        {
            return (0);
        }
        return (x.rank - y.rank);
    }

    List<GameObject> targetList = new List<GameObject>();

    /// <summary>
    /// Battle records from PvpRankBattle.GetData. The field is null until the first successful
    /// call. When a later call fails, the self row falls back on whatever this list held from the
    /// last success, and an empty or null list shows the not-participating view.
    /// </summary>
    List<PvpRankBattle.Record> all_record_data;

    /// <summary>
    /// One timestamp per cached board, each set to DateTime.Now just before a request is sent.
    /// These are instance fields, so a new page instance starts at DateTime.MinValue; the elapsed
    /// time against a non-empty static cache is then far above 300 s and forces a fresh request.
    /// TeamPowerTime is also written by the activity button, and ChallengeTime by both the
    /// challenge and cross-server tabs.
    /// </summary>
    DateTime TeamPowerTime;

    DateTime ComboTime;

    DateTime WuNumberTime;

    DateTime GetStarTime;

    DateTime OneByOneTime;

    DateTime MoneyMoneyTime;

    DateTime ChallengeTime;

    DateTime GuildPowerTime;

    DateTime GuildLevelTime;

    DateTime CrossPvpTime;


    /// <summary>
    /// Freshness window in seconds for every cached board. If a board was fetched at t and is
    /// clicked again at t+299 s, the cache is redrawn; at t+300 s the condition &gt;= is met and a
    /// new request goes out. Raising this value serves older data for longer without touching the
    /// server.
    /// </summary>
    double UpdateCheckTime = 300;
    float CheckTime = 60;
    /// <summary>
    /// Wait passed to each reveal coroutine before the scroll view or sub-button list is activated
    /// again. The same value is used for the rank list and the sub-button list.
    /// </summary>
    float delayTime;

    List<string> guildFunNameList = new List<string>()
    {
        CommonData.Instance.TranslatedString(5066030),
    };

    /// <summary>
    /// Sub-button labels for the current tab. This list is paired index by index with
    /// challengeFunMsg. SetupChallengeFunItems creates one funList object per name, and
    /// MakeFunItems then reads actionList[i] for each name, so every SetupInit*NameList must be
    /// matched by a callback list of the same length and order.
    /// </summary>
    List<string> challengeFunNameList = new List<string>();
    /// <summary>
    /// Sub-button callbacks for the current tab, rebuilt by the SetupInit*FunItemsCallback methods.
    /// MakeFunItems stores entry i as the btnCallBack of funList[i].
    /// </summary>
    List<Action> challengeFunMsg = new List<Action>();


    List<string> actFunNameList = new List<string>()
    {
        CommonData.Instance.TranslatedString(5002601),
    };
    List<Action> actFunMsg = new List<Action>();

    /// <summary>
    /// worshiperRank, target and targetRBRItem are written by OnWorship when a worship button is
    /// clicked and read by WorshipCallBack when the reply arrives. They describe the most recent
    /// click, so a second click before the first reply replaces them.
    /// </summary>
    int worshiperRank;
    GameObject target;
    RankingBoardRankItem targetRBRItem;
    /// <summary>
    /// When set to true, CheckHaveGuild sets hasGuild to false whatever the server answered, which
    /// hides the guild tab and blocks the guild sub-buttons.
    /// </summary>
    public bool SetNoneGuild = false;
    /// <summary>
    /// Result of the IsHaveGuild check. It chooses between the six-tab and five-tab layouts in
    /// SetupAniTop, and OnGuildFunBtn1 and OnGuildFunBtn2 do nothing while it is false.
    /// </summary>
    bool hasGuild;
    public bool SetNoneGuildFun = true;

    RankingBoardHomePage.RefreshType rType;
    bool DoRefresh;

    /// <summary>
    /// Instance of the RankingBoardContents prefab, parented under panel. Destroying panel destroys
    /// this object too, and Unity's overloaded == then treats it as null, so SetupUIWidgets loads
    /// and binds a fresh copy after the page has been torn down and shown again.
    /// </summary>
    GameObject basicUI;
    RankingBoardContents widgets;

    /// <summary>
    /// Key of the active top tab, compared against the *TabKey fields to decide whether a tab click
    /// has to rebuild. FakeHiding and LeavePage reset it to 0. Hide leaves it alone, so
    /// CheckHaveGuild can reopen the same tab on the next build.
    /// </summary>
    int m_iCamp;

    private List<Card> AllCardList
    {
        get
        {
            return MainUIGeneral.GetCardAlbumList();
        }
    }

    #region Widget
    /// <summary>
    /// These references are copied from the RankingBoardContents component in SetupBasicWidget.
    /// Every method that uses them depends on Show having run SetupUIWidgets first; before that
    /// they are null.
    /// </summary>
    UISprite ChallengeFunBG;
    UISprite ChallengeRankBG;
    GameObject ChallengeSelfRanking;
    GameObject ChallengeFunScrollPanel;
    GameObject ChallengeFunScrollView;
    GameObject ChallengeFunScrollBar;
    GameObject ChallengeRankScrollPanel;
    GameObject ChallengeRankScrollView;
    GameObject Challenge;
    GameObject ChallengeSelfScrollPanel;
    GameObject ChallengeRankScrollBar;
    UISprite ChallengeRankScrollBarBG;
    UISprite ChallengeRankScrollBarFG;
    GameObject SelfChallengeGO;
    GameObject TabPanel;
    GameObject ChallengeRankItem;
    GameObject ChallengeFunItem;
    #endregion

    private void SetupUIWidgets(GameObject parent)
    {
        // Loading the prefab and binding its widgets happen together, so the widget fields always
        // point into the current prefab instance. The parent argument is not used; the prefab goes
        // under panel.
        if (basicUI == null)
        {
            SetupBasicUI(panel);
            SetupBasicWidget();
        }
    }

    private void SetupBasicUI(GameObject parent)
    {
        // Resources.Load returns null if nothing exists at that path. The prefab must also carry a
        // RankingBoardContents component, or the next line leaves widgets null and
        // SetupBasicWidget fails on its first read.
        var go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/RankingBoardContents") as GameObject);
        go.name = "RankingBoardContents";
        widgets = go.GetComponent<RankingBoardContents>();
        basicUI = go;
    }

    private void SetupBasicWidget()
    {
        // A plain copy of references. If a widget in the prefab is renamed or removed, the
        // matching field here becomes null, and the failure only shows up later in the method that
        // uses it.
        Challenge = widgets.Challenge;
        ChallengeFunBG = widgets.ChallengeFunBG;
        ChallengeRankBG = widgets.ChallengeRankBG;
        ChallengeSelfRanking = widgets.ChallengeSelfRanking;
        ChallengeFunScrollPanel = widgets.ChallengeFunScrollPanel;
        ChallengeFunScrollView = widgets.ChallengeFunScrollView;
        ChallengeRankScrollPanel = widgets.ChallengeRankScrollPanel;
        ChallengeRankScrollView = widgets.ChallengeRankScrollView;
        ChallengeFunScrollBar = widgets.ChallengeFunScrollBar;
        ChallengeRankScrollBar = widgets.ChallengeRankScrollBar;
        ChallengeRankScrollBarBG = widgets.ChallengeRankScrollBarBG;
        ChallengeRankScrollBarFG = widgets.ChallengeRankScrollBarFG;
        SelfChallengeGO = widgets.SelfChallengeGO;
        TabPanel = widgets.TabPanel;
        ChallengeRankItem = widgets.ChallengeRankItem;
        ChallengeFunItem = widgets.ChallengeFunItem;
    }

    /// <summary>
    /// 初始化 個人排行的 名稱列表。
    /// </summary>
    private void SetupInitPersionalNameList()
    {
        // The four names must keep the order of SetupInitPersionalFunItemsCallback: team power,
        // combo, the third board, then the entry marked 5066070. That fourth button loads the star
        // board.
        challengeFunNameList.Clear();
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5066022));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5066023));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5066025));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5066070)); //STR-5066070	武勳
    }

    /// <summary>
    /// 初始化 個人排行的按鈕。
    /// </summary>
    private void SetupInitPersionalFunItemsCallback()
    {
        // The handlers are Btn1, Btn3, Btn4 and Btn6, and each one highlights funList index 0, 1,
        // 2 and 3 in turn. Adding or reordering a button means changing both this list and the
        // index that the handler uses.
        challengeFunMsg.Clear();
        challengeFunMsg.Add(() => OnPersionalFunBtn1());
        challengeFunMsg.Add(() => OnPersionalFunBtn3());
        challengeFunMsg.Add(() => OnPersionalFunBtn4());
        //STR-5066070	武勳
        challengeFunMsg.Add(() => OnPersionalFunBtn6());
    }

    /// <summary>
    /// 產生Item list。
    /// </summary>
    /// <param name="nameList"></param>
    /// <param name="actionList"></param>
    private void MakeFunItems(List<string> nameList, List<Action> actionList)
    {
        // Needs funList to hold at least nameList.Count objects and actionList to hold at least as
        // many entries; SetupChallengeFunItems creates exactly one object per name beforehand.
        // Each button gets this page as parent, its callback and its label.
        funBtnList.Clear();

        for (int i = 0; i < nameList.Count; i++)
        {
            GameObject targetGo = funList[i];
            RankingBoardFunItem rbpItem = targetGo.GetComponent<RankingBoardFunItem>();
            rbpItem.parent = gameObject;
            rbpItem.btnCallBack = actionList[i];
            rbpItem.btnName.text = nameList[i];
            funBtnList.Add(targetGo);
        }
    }

    /// <summary>
    /// 改變按鈕圖。
    /// </summary>
    public void ShowBtnStatus()
    {
        // Public so a fun item can ask every button on the current tab to update its look after
        // the static ClickTarget changes.
        for (int i = 0; i < funBtnList.Count; i++)
        {
            RankingBoardFunItem rbpItem = funBtnList[i].GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
    }

    /// <summary>
    /// 個人-小隊綜合戰力。
    /// </summary>
    private void OnPersionalFunBtn1()
    {
        // ClickTarget is static on RankingBoardFunItem. It is assigned before the loop, so each
        // item's ChangeBtnStatus runs after the new selection has been recorded.
        RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        DateTime nowTime = System.DateTime.Now;
        // An empty cache means this board has never loaded in this process. The request is sent
        // and the timestamp set; otherwise the cache is redrawn unless it is at least
        // UpdateCheckTime seconds old.
        if (psonLeaderDataPowerList.Count == 0)
        {
            TeamPowerTime = nowTime;
            CallGetPersionDataByTeamPower();
        }
        else
        {
            // Ticks are 100 ns units, so 300 s is 3,000,000,000 ticks, and TotalSeconds converts
            // the difference back to seconds for the comparison.
            System.TimeSpan checkTime = new TimeSpan(nowTime.Ticks - TeamPowerTime.Ticks);
            if (checkTime.TotalSeconds >= UpdateCheckTime)
            {
                TeamPowerTime = nowTime;
                CallGetPersionDataByTeamPower();
            }
            else
            {
                SetPersionDataByPower(psonLeaderDataPowerList, psonPlayerDataPowerList);
            }
        }
    }

    /// <summary>
    /// 個人 - 英雄攻擊力。
    /// </summary>
    private void OnPersionalFunBtn2()
    {
        // Highlights index 1 and requests board 0, with OnGetLeaderDataByPower as the handler.
        // Unlike Btn1 it does no cache check, so each call goes to the server and shows the
        // loading box.
        RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        GameApp.Instance.MsgHandler.Listener.Onget_player_leaderboard_data = (WebMsg msg) => OnGetLeaderDataByPower(msg);
        GameApp.Instance.MsgHandler.get_player_leaderboard_data(0);
    }

    /// <summary>
    /// 個人 - 最佳連攜。
    /// </summary>
    private void OnPersionalFunBtn3()
    {
        // Index 1 because combo is the second entry of the personal callback list. The combo board
        // comes from request type 1 through CallGetPersionDataByCombo.
        RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        DateTime nowTime = System.DateTime.Now;
        if (psonLeaderDataComboList.Count == 0)
        {
            ComboTime = nowTime;
            CallGetPersionDataByCombo();
        }
        else
        {
            System.TimeSpan checkTime = new TimeSpan(nowTime.Ticks - ComboTime.Ticks);
            if (checkTime.TotalSeconds >= UpdateCheckTime)
            {
                ComboTime = nowTime;
                CallGetPersionDataByCombo();
            }
            else
            {
                SetPersionDataByCombo(psonLeaderDataComboList, psonPlayerDataComboList);
            }
        }
    }

    /// <summary>
    /// 個人 - 無雙次數。
    /// </summary>
    private void OnPersionalFunBtn4()
    {
        // Third personal button, index 2, backed by request type 2 and the WuNumber cache and
        // timestamp.
        RankingBoardFunItem.ClickTarget = funList[2].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        DateTime nowTime = System.DateTime.Now;
        if (psonLeaderDataWuNumberList.Count == 0)
        {
            WuNumberTime = nowTime;
            CallGetPersionDataByWuNumber();
        }
        else
        {
            System.TimeSpan checkTime = new TimeSpan(nowTime.Ticks - WuNumberTime.Ticks);
            if (checkTime.TotalSeconds >= UpdateCheckTime)
            {
                WuNumberTime = nowTime;
                CallGetPersionDataByWuNumber();
            }
            else
            {
                SetPersionDataByWuNumber(psonLeaderDataWuNumberList, psonPlayerDataWuNumberList);
            }
        }
    }

    /// <summary>
    /// 個人 - 總得星數。
    /// </summary>
    private void OnPersionalFunBtn5()
    {
        RankingBoardFunItem.ClickTarget = funList[4].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        GameApp.Instance.MsgHandler.Listener.Onget_player_leaderboard_data = (WebMsg msg) => OnGetLeaderDataByPower(msg);
        GameApp.Instance.MsgHandler.get_player_leaderboard_data(0);
    }

    private void OnPersionalFunBtn6()
    {
        // Fourth personal button, index 3. It uses the star cache and request type 3, so the board
        // is filled by OnGetLeaderDataByGetStar.
        RankingBoardFunItem.ClickTarget = funList[3].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        DateTime nowTime = System.DateTime.Now;
        if (psonLeaderDataStarList.Count == 0)
        {
            GetStarTime = nowTime;
            CallGetPersionDataByStar();
        }
        else
        {
            System.TimeSpan checkTime = new TimeSpan(nowTime.Ticks - GetStarTime.Ticks);
            if (checkTime.TotalSeconds >= UpdateCheckTime)
            {
                GetStarTime = nowTime;
                CallGetPersionDataByStar();
            }
            else
            {
                SetPersionDataByStar(psonLeaderDataStarList, psonPlayerDataStarList);
            }
        }
    }

    /// <summary>
    /// Do del animation
    /// </summary>
    private void DoDeleteGuidAnimation()
    {
        // Removes the first row. List.RemoveAt shifts every later row down one index at once,
        // while Destroy only takes effect at the end of the frame. The coroutine then slides the
        // remaining rows up after 1.5 s.
        Destroy(rankList[0]);
        rankList.RemoveAt(0);
        StartCoroutine(ReSetPanelUseDelete(1.5f));
    }

    /// <summary>
    /// ReSetPanelUseDelete
    /// </summary>
    /// <param name="wt"></param>
    IEnumerator ReSetPanelUseDelete(float wt)
    {
        // Each remaining row i is tweened to y = -i × cellHeight over 1 + 0.2i seconds. With a
        // cell height of 100, row 0 reaches 0 in 1.0 s and row 2 reaches -200 in 1.4 s, so the
        // rows settle one after another from the top.
        yield return new WaitForSeconds(wt);
        float getHeight = ChallengeRankScrollView.GetComponent<UIGrid>().cellHeight;
        if (rankList != null && rankList.Count != 0)
        {
            for (int i = 0; i < rankList.Count; i++)
            {
                TweenPosition.Begin(rankList[i], 1f + (i * 0.2f), new Vector3(0f, (-i * getHeight), 0f));
                // TweenPosition.Begin adds or reuses the component on the row, so the easing can
                // be set on it right after the call and applies to the tween that just started.
                rankList[i].GetComponent<TweenPosition>().method = UITweener.Method.EaseOut;
            }
        }
    }

    /// <summary>
    /// OnCallGetPersionDataByTeamPower
    /// </summary>
    private void CallGetPersionDataByTeamPower()
    {
        // The listener is one delegate slot, so the handler assigned most recently receives the
        // next reply of this message type. It is assigned before the send so that a fast reply
        // finds it in place. The argument picks the board; 0 is read as team power by
        // OnGetLeaderDataByPower.
        GameApp.Instance.MsgHandler.Listener.Onget_player_leaderboard_data = (WebMsg msg) => OnGetLeaderDataByPower(msg);
        GameApp.Instance.MsgHandler.get_player_leaderboard_data(0);
    }

    /// <summary>
    /// OnCallGetPersionDataByCombo
    /// </summary>
    private void CallGetPersionDataByCombo()
    {
        // Same pattern as the team-power call, but it also shows the loading box, which the
        // drawer's reveal coroutine or the failure branch of the handler removes.
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        GameApp.Instance.MsgHandler.Listener.Onget_player_leaderboard_data = (WebMsg msg) => OnGetLeaderDataByCombo(msg);
        GameApp.Instance.MsgHandler.get_player_leaderboard_data(1);
    }

    /// <summary>
    /// CallGetPersionDataByWuNumber
    /// </summary>
    private void CallGetPersionDataByWuNumber()
    {
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        GameApp.Instance.MsgHandler.Listener.Onget_player_leaderboard_data = (WebMsg msg) => OnGetLeaderDataByWuNumber(msg);
        GameApp.Instance.MsgHandler.get_player_leaderboard_data(2);
    }

    /// <summary>
    /// CallGetPersionDataByStar
    /// </summary>
    private void CallGetPersionDataByStar()
    {
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        GameApp.Instance.MsgHandler.Listener.Onget_player_leaderboard_data = (WebMsg msg) => OnGetLeaderDataByGetStar(msg);
        GameApp.Instance.MsgHandler.get_player_leaderboard_data(3);
    }

    /// <summary>
    /// CallGetPersionDataByOneByOne
    /// </summary>
    private void CallGetPersionDataByOneByOne()
    {
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        // ConvertPvpTypeToInt maps OneByOne to 8 for this request. The reply goes to
        // OnGetPvpDataByOneByOne through the PVP listener slot.
        GameApp.Instance.MsgHandler.Listener.Onget_pvp_leaderboard_data = (WebMsg msg) => OnGetPvpDataByOneByOne(msg);
        GameApp.Instance.MsgHandler.get_pvp_leaderboard_data(ConvertPvpTypeToInt(Pvp.PvpType.OneByOne));
    }

    /// <summary>
    /// CallGetPersionDataByMoneyMoney
    /// </summary>
    private void CallGetPersionDataByMoneyMoney()
    {
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        GameApp.Instance.MsgHandler.Listener.Onget_pvp_leaderboard_data = (WebMsg msg) => OnGetPvpDataByMoneyMoney(msg);
        // MoneyMoney maps to 3 through ConvertPvpTypeToInt, and the reply fills the MoneyMoney
        // caches.
        GameApp.Instance.MsgHandler.get_pvp_leaderboard_data(ConvertPvpTypeToInt(Pvp.PvpType.MoneyMoney));
    }

    /// <summary>
    /// CallGetGuildPower
    /// </summary>
    private void CallGetGuildPower()
    {
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        GameApp.Instance.MsgHandler.Listener.Onget_guild_leaderboard_data = (WebMsg msg) => OnGetGuildDataByPower(msg);
        // The guild ID is turned into text and parsed with int.Parse, which throws if the text is
        // not an integer within int range. The second argument 0 selects the power board, and
        // CallGetGuildLevel sends 1 for the level board.
        GameApp.Instance.MsgHandler.get_guild_leaderboard_data(int.Parse(GameApp.Instance.SelfData.GuildData.GetID.ToString()), 0);
    }

    /// <summary>
    /// CallGetGuildLevel
    /// </summary>
    private void CallGetGuildLevel()
    {
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        GameApp.Instance.MsgHandler.Listener.Onget_guild_leaderboard_data = (WebMsg msg) => OnGetGuildDataByLevel(msg);
        GameApp.Instance.MsgHandler.get_guild_leaderboard_data(int.Parse(GameApp.Instance.SelfData.GuildData.GetID.ToString()), 1);
    }

    /// <summary>
    /// CallGetRouletteScore
    /// </summary>
    private void CallGetRouletteScore()
    {
        // No loading box is shown here. The reply is routed to OnGetActivityLeaderboardData, which
        // fills the activity caches.
        GameApp.Instance.MsgHandler.Listener.Onget_activity_leaderboard_data = (WebMsg msg) => OnGetActivityLeaderboardData(msg);
        GameApp.Instance.MsgHandler.GetActivityLeaderboardData((int)ActivityType.Roulette);
    }

    /// <summary>
    /// 初始化PVP 名稱列表。
    /// </summary>
    private void SetupInitPvpNameList()
    {
        challengeFunNameList.Clear();

        // Server flags decide the layout. With both boards on there are three names; with
        // pvpOneByOneOff only the MoneyMoney name remains; with pvpMoneyMoneyOff only the two
        // one-by-one names remain; with both flags set the list is empty and OnPvp shows a
        // not-open message.
        if (!GameApp.Instance.SelfData.Flags.Contains("pvpOneByOneOff"))
        {
            challengeFunNameList.Add(CommonData.Instance.TranslatedString(5000243));
            challengeFunNameList.Add(CommonData.Instance.TranslatedString(5066075));
        }

        if (!GameApp.Instance.SelfData.Flags.Contains("pvpMoneyMoneyOff"))
        {
            challengeFunNameList.Add(CommonData.Instance.TranslatedString(5001700));
        }
    }

    /// <summary>
    /// 初始化PVP 按鈕。
    /// </summary>
    private void SetupInitPvpFunItemsCallback()
    {
        challengeFunMsg.Clear();

        // Checks the same flags in the same order as SetupInitPvpNameList, so names and callbacks
        // stay aligned for MakeFunItems.
        if (!GameApp.Instance.SelfData.Flags.Contains("pvpOneByOneOff"))
        {
            challengeFunMsg.Add(() => OnPvpFunBtn1());
            challengeFunMsg.Add(() => OnPvpFunBtn2());
        }

        if (!GameApp.Instance.SelfData.Flags.Contains("pvpMoneyMoneyOff"))
        {
            challengeFunMsg.Add(() => OnPvpFunBtn3());
        }
    }

    /// <summary>
    /// PVP - 個人列表。
    /// </summary>
    private void OnPvpFunBtn1()
    {
        RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        // A page opened from the one-by-one screen skips the loading box. In other cases the box
        // shown here is removed by the reveal coroutine or by SetOneByOneItem when there is
        // nothing to draw.
        if (PageType != FromType.OneByOne)
        {
            Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        }

        // GetTopList reports back through this callback. On success the player list is copied and
        // sorted before drawing. On failure the rows already present are revealed, or the empty
        // state is shown.
        PvpRankBattle.GetTopList((bool result, string msg) =>
        {
            if (result)
            {
                all_data = new List<Pvp.Player>();
                // Cast<Pvp.Player> throws InvalidCastException as soon as an element of topList is
                // not a Pvp.Player.
                all_data = PvpRankBattle.topList.Cast<Pvp.Player>().ToList();
                // Moves the self row and rank panel to x 500 and the sub-button panel to x -500 in
                // 0.2 s. These are the positions the page uses while it is on screen; the leave
                // paths move the panels to 1600 and -1024.
                TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(500f, -330.5225f, 0f));
                TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(500f, -330.5225f, 0f));
                TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-500f, -310.5225f, 0f));
                all_data.Sort(((Pvp.Player x, Pvp.Player y) =>
                {
                    return RankSort(x, y);
                }));
                SetOneByOneItem();
            }
            else
            {
                if (rankList.Count != 0)
                {
                    ChallengeRankScrollView.SetActive(false);
                    StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
                }
                else
                {
                    StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
                }
            }
        });

        // Called straight away, so the self row's GetData request runs alongside GetTopList and
        // does not wait for the top list to be drawn.
        ShowSelfRankItemUseGetData();
    }

    /// <summary>
    /// Show TopItem.
    /// </summary>
    private void ShowSelfRankItemUseGetData()
    {
        // Fills the self row from PvpRankBattle.GetData. An empty record list shows the
        // not-participating view, and otherwise the row shows the static Pvp.rank. On failure,
        // records kept from an earlier success still decide which view appears.
        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        PvpRankBattle.GetData((bool result, string msg) =>
        {
            if (result)
            {
                all_record_data = new List<PvpRankBattle.Record>();
                all_record_data = PvpRankBattle.records.Cast<PvpRankBattle.Record>().ToList();
                if (all_record_data.Count == 0)
                {
                    //STR - 5187714	未參與
                    selfRbrItem.SetOneByOneNoneData(gameObject);
                    selfRbrItem.HideTypePowerPos();
                    selfRbrItem.ShowChallenge();
                }
                else
                {
                    selfRbrItem.SetOneByOneData(gameObject, Pvp.rank);
                    // The daily worship count is looked up at key 100000 + rank, so rank 2 reads
                    // key 100002. The lookup only happens for ranks 1 to 3 because of the rank < 4
                    // test before it.
                    if (Pvp.rank < 4 && GameApp.Instance.SelfData.dailypvpWorshipCount[100000 + Pvp.rank] <= 0)
                    {
                        selfRbrItem.HideTypePowerPos();
                    }
                    else
                    {
                        selfRbrItem.HideTypePowerPos();
                    }
                    selfRbrItem.ShowChallenge();
                }
            }
            else //Null
            {
                if (all_record_data != null && all_record_data.Count != 0)
                {
                    selfRbrItem.SetOneByOneData(gameObject, Pvp.rank);
                    if (Pvp.rank < 4 && GameApp.Instance.SelfData.dailypvpWorshipCount[100000 + Pvp.rank] <= 0)
                    {
                        selfRbrItem.HideTypePowerPos();
                    }
                    else
                    {
                        selfRbrItem.HideTypePowerPos();
                    }
                    selfRbrItem.ShowChallenge();
                }
                else
                {
                    selfRbrItem.SetOneByOneNoneData(gameObject);
                    selfRbrItem.HideTypePowerPos();
                    selfRbrItem.ShowChallenge();
                }
            }
        });
    }

    /// <summary>
    /// Set OneByOne Item.
    /// </summary>
    private void SetOneByOneItem()
    {
        // With no scroll view or no players, only the loading box is removed and the existing rows
        // stay as they are.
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
    /// MakeOneByOneItem
    /// </summary>
    private void MakeOneByOneItem()
    {
        // Rows are reused only when their count equals the player count. Ten rows and ten players
        // are updated in place; ten rows and eight players are all destroyed, and eight new rows
        // are created in the second branch.
        if (rankList.Count != all_data.Count)
        {
            DestoyItem(rankList);
        }
        if (rankList != null && rankList.Count != 0)
        {
            for (int i = 0; i < all_data.Count; i++)
            {
                RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                rbrItem.parent = gameObject;
                rbrItem.SetOneByOneData(all_data[i]);
                // Ranks 1 to 3 with no worship used today get a worship button wired to OnWorship,
                // except the player's own row, which hides its power position instead. Every other
                // row also hides its power position.
                if (all_data[i].rank < 4 && GameApp.Instance.SelfData.dailypvpWorshipCount[100000 + all_data[i].rank] <= 0)
                {
                    if (all_data[i].accountId != GameApp.Instance.SelfData.Account)
                    {
                        rbrItem.ShowPurchase();
                        EventDelegate.Add(rbrItem.purchase.GetComponent<UIButton>().onClick, OnWorship);
                    }
                    else
                    {
                        rbrItem.HideTypePowerPos();
                    }
                }
                else
                {
                    rbrItem.HideTypePowerPos();
                }
            }
        }
        else
        {
            for (int i = 0; i < all_data.Count; i++)
            {
                RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                rbrItem.parent = gameObject;
                rbrItem.SetOneByOneData(all_data[i]);
                if (all_data[i].rank < 4 && GameApp.Instance.SelfData.dailypvpWorshipCount[100000 + all_data[i].rank] <= 0)
                {
                    if (all_data[i].accountId != GameApp.Instance.SelfData.Account)
                    {
                        rbrItem.ShowPurchase();
                        EventDelegate.Add(rbrItem.purchase.GetComponent<UIButton>().onClick, OnWorship);
                    }
                    else
                    {
                        rbrItem.HideTypePowerPos();
                    }
                }
                else
                {
                    rbrItem.HideTypePowerPos();
                }
                rankList.Add(rbrItem.gameObject);
            }
        }

        // The scroll view is turned off here. RunSetScrollValue turns it back on, enables the
        // UIGrid and resets the scroll position to the top pivot, so the rows appear already laid
        // out.
        if (rankList.Count != 0)
        {
            ChallengeRankScrollView.SetActive(false);
            StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }
        else
        {
            StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }
    }

    /// <summary>
    /// OnWorship
    /// </summary>
    private void OnWorship()
    {
        // UIButton.current is the NGUI button firing this click. Its third ancestor must hold the
        // RankingBoardRankItem, so the worship button has to stay exactly three levels below that
        // component in the row prefab.
        RankingBoardRankItem rbrItem = UIButton.current.transform.parent.transform.parent.transform.parent.gameObject.GetComponent<RankingBoardRankItem>();
        targetRBRItem = rbrItem;
        target = rbrItem.purchase;
        worshiperRank = rbrItem.BattlePlayer.rank;
        // The row's account ID and rank are sent to the server. The reply goes to WorshipCallBack,
        // which reads the fields stored just above.
        GameApp.Instance.MsgHandler.Listener.Onrank_battle_worshiper = (WebMsg msg) => WorshipCallBack(msg);
        GameApp.Instance.MsgHandler.rank_battle_worshiper(rbrItem.BattlePlayer.accountId, rbrItem.BattlePlayer.rank);
    }

    /// <summary>
    /// OnWorshipCallBack 
    /// </summary>
    /// <param name="msg"></param>
    private void WorshipCallBack(WebMsg msg)
    {
        rank_battle_worshiper ack = msg as rank_battle_worshiper;
        // A failed reply changes nothing on screen. On success the worship button is hidden at
        // once, and the points for this rank from WorshipPointTable are shown in an icon message
        // box.
        if (ack._result)
        {
            target.SetActive(false);

            UIMessageBox.ShowIcon(new UIMessageBoxInfo()
            {
                title = MainUIGeneral.FormatString(5002111),//STR-5002111 錯誤
                infomation = CommonData.Instance.TranslatedString(5120903)
                //STR - 5120903	崇拜成功，獲得#waitToChange#聲望。
            }, PagePanel, Pvp.GetPvpIcon(Pvp.PvpType.OneByOne), CommonData.Instance.WorshipPointTable.Data[worshiperRank].GetPoint, () =>
            {
                // Runs when the message box closes. The same table entry for worshiperRank is
                // added to pvpPoint[1], the top frame is refreshed to show it, and the worshipped
                // row's power position is hidden.
                PlayerData.Instance.pvpPoint[1] += CommonData.Instance.WorshipPointTable.Data[worshiperRank].GetPoint;
                Main.Instance.topFrame.Refresh();
                targetRBRItem.HideTypePowerPos();
            });
        }
    }

    /// <summary>
    /// ConvertPvpTypeToInt
    /// </summary>
    /// <returns></returns>
    private int ConvertPvpTypeToInt(Pvp.PvpType checkType)
    {
        // Maps each PvpType to the integer the server expects. Enum values not listed go through
        // default and return 0, the same as None.
        int pvpType = 0;
        switch (checkType)
        {
            case Pvp.PvpType.None:
                pvpType = 0;
                break;
            case Pvp.PvpType.RankBattle:
                pvpType = 1;
                break;
            case Pvp.PvpType.Expedition:
                pvpType = 2;
                break;
            case Pvp.PvpType.MoneyMoney:
                pvpType = 3;
                break;
            case Pvp.PvpType.GuildBattle:
                pvpType = 4;
                break;
            case Pvp.PvpType.RealTime:
                pvpType = 5;
                break;
            case Pvp.PvpType.Wifi:
                pvpType = 6;
                break;
            case Pvp.PvpType.Arena:
                pvpType = 7;
                break;
            case Pvp.PvpType.OneByOne:
                pvpType = 8;
                break;
            default:
                break;
        }
        return pvpType;
    }

    /// <summary>
    /// PVP - 一騎討。
    /// </summary>
    private void OnPvpFunBtn2()
    {
        RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        DateTime nowTime = System.DateTime.Now;
        // The one-by-one board keeps its cache and timestamp, separate from the top list used by
        // OnPvpFunBtn1. A request goes out only when the cache is empty or at least 300 s old.
        if (psonLeaderDataOneByOneList.Count == 0)
        {
            OneByOneTime = nowTime;
            CallGetPersionDataByOneByOne();
        }
        else
        {
            System.TimeSpan checkTime = new TimeSpan(nowTime.Ticks - OneByOneTime.Ticks);
            if (checkTime.TotalSeconds >= UpdateCheckTime)
            {
                OneByOneTime = nowTime;
                CallGetPersionDataByOneByOne();
            }
            else
            {
                SetPersionDataByOneByOne(psonLeaderDataOneByOneList, psonPlayerDataOneByOneList);
            }
        }
    }

    /// <summary>
    /// PVP - 金錢吾輩請。
    /// </summary>
    private void OnPvpFunBtn3()
    {
        // The MoneyMoney button is the third entry when the one-by-one entries are present (index
        // 2), and the only entry when they are switched off (index 0).
        if (!GameApp.Instance.SelfData.Flags.Contains("pvpOneByOneOff"))
        {
            RankingBoardFunItem.ClickTarget = funList[2].GetComponent<RankingBoardFunItem>().btn;
        }
        else
        {
            RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;
        }

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        DateTime nowTime = System.DateTime.Now;
        // The rule is the same as for the other cached boards. The MoneyMoneyTime stamp is set
        // even if the reply then fails, so a non-empty cache keeps being shown until 300 s have
        // passed.
        if (psonLeaderDataMoneyMoneyList.Count == 0)
        {
            MoneyMoneyTime = nowTime;
            CallGetPersionDataByMoneyMoney();
        }
        else
        {
            System.TimeSpan checkTime = new TimeSpan(nowTime.Ticks - MoneyMoneyTime.Ticks);
            if (checkTime.TotalSeconds >= UpdateCheckTime)
            {
                MoneyMoneyTime = nowTime;
                CallGetPersionDataByMoneyMoney();
            }
            else
            {
                SetPersionDataByMoneyMoney(psonLeaderDataMoneyMoneyList, psonPlayerDataMoneyMoneyList);
            }
        }
    }

    /// <summary>
    /// PVP - 精銳情報。
    /// </summary>
    private void OnPvpFunBtn4()
    {
        RankingBoardFunItem.ClickTarget = funList[3].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        // Writes the fourth label and the number 999999 into every existing row, and the self row
        // gets the label, 999999 and 1000. No request is made, and nothing is drawn when rankList
        // is empty.
        ChangeRankListData(challengeFunNameList[3], 999999);
        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        selfRbrItem.setRankData(challengeFunNameList[3], 999999, 1000);
        selfRbrItem.HidePurchase();
        selfRbrItem.ShowTypePowerPos();
    }

    /// <summary>
    /// 初始化排行,跨服部落間PVP 名稱列表。
    /// </summary>
    private void SetupInitCrossPvpNameList()
    {
        // Ten labels for the cross-server board. Label i goes with callback i and dictionary key i
        // + 1.
        challengeFunNameList.Clear();
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(6001001));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(6001002));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(6001003));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(6001004));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(6001005));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(6001006));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(6001007));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(6001008));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(6001009));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(6001010));
    }

    /// <summary>
    /// 初始化排行,跨服部落間PVP 按鈕。
    /// </summary>
    private void SetupInitCrossPvpFunItemsCallback()
    {
        // Callback i calls OnCrossPvpFun(i+1), which highlights funList[i] and draws key i + 1
        // from PvpRankBattle.RBCrossPvpDic.
        challengeFunMsg.Clear();
        challengeFunMsg.Add(() => OnCrossPvpFun1());
        challengeFunMsg.Add(() => OnCrossPvpFun2());
        challengeFunMsg.Add(() => OnCrossPvpFun3());
        challengeFunMsg.Add(() => OnCrossPvpFun4());
        challengeFunMsg.Add(() => OnCrossPvpFun5());
        challengeFunMsg.Add(() => OnCrossPvpFun6());
        challengeFunMsg.Add(() => OnCrossPvpFun7());
        challengeFunMsg.Add(() => OnCrossPvpFun8());
        challengeFunMsg.Add(() => OnCrossPvpFun9());
        challengeFunMsg.Add(() => OnCrossPvpFun10());
    }

    /// <summary>
    /// 排行,跨服部落間PVP - 跨服1到10。
    /// </summary>
    private void OnCrossPvpFun1()
    {
        // Each cross-server sub-button sets rType to personal, highlights its own button and then
        // draws straight from the stored dictionary through GetCrossPvpDic, without sending a
        // request. OnCrossPvp or its reply fills that dictionary beforehand.
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        GetCrossPvpDic(1);
    }

    private void OnCrossPvpFun2()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        GetCrossPvpDic(2);
    }

    private void OnCrossPvpFun3()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[2].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        GetCrossPvpDic(3);
    }

    private void OnCrossPvpFun4()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[3].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        GetCrossPvpDic(4);
    }

    private void OnCrossPvpFun5()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[4].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        GetCrossPvpDic(5);
    }

    private void OnCrossPvpFun6()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[5].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        GetCrossPvpDic(6);
    }

    private void OnCrossPvpFun7()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[6].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        GetCrossPvpDic(7);
    }

    private void OnCrossPvpFun8()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[7].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        GetCrossPvpDic(8);
    }

    private void OnCrossPvpFun9()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[8].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        GetCrossPvpDic(9);
    }

    private void OnCrossPvpFun10()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[9].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        // Last of the ten. Button indices run 0 to 9 while dictionary keys run 1 to 10, so
        // funList[9] pairs with key 10.
        GetCrossPvpDic(10);
    }

    #region 公會
    /// <summary>
    /// 初始化公會 名稱列表。
    /// </summary>
    private void SetupInitGuildNameList()
    {
        // Two guild boards, power then level, in the same order as the callbacks registered in
        // SetupInitGuildFunItemsCallback.
        challengeFunNameList.Clear();
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5066030));
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5066031));
    }

    /// <summary>
    /// 初始化公會 按鈕。
    /// </summary>
    private void SetupInitGuildFunItemsCallback()
    {
        challengeFunMsg.Clear();
        challengeFunMsg.Add(() => OnGuildFunBtn1());
        challengeFunMsg.Add(() => OnGuildFunBtn2());
    }

    /// <summary>
    /// ChangeRankListData
    /// 改變排行榜資料 用於 個人 - 精銳情報
    /// </summary>
    /// <param name="info"></param>
    /// <param name="rankNumber"></param>
    private void ChangeRankListData(string info, int rankNumber)
    {
        // i numbers the rows for RankTextureDigits, so the first row gets digit 1 and the tenth
        // gets 10. The local targetRBRItem hides the field of the same name, so the worship target
        // stored by OnWorship is left unchanged here.
        int i = 0;
        foreach (GameObject item in rankList)
        {
            RankingBoardRankItem targetRBRItem = item.GetComponent<RankingBoardRankItem>();
            targetRBRItem.rankNumberInfo.text = info;
            targetRBRItem.rankNumber.text = rankNumber.ToString();
            targetRBRItem.RankTextureDigits(i + 1);
            targetRBRItem.HidePurchase();
            targetRBRItem.ShowTypePowerPos();
            i++;
        }
    }

    /// <summary>
    /// 公會 - 公會總戰力。
    /// </summary>
    private void OnGuildFunBtn1()
    {
        // Without a guild the whole handler is skipped: no highlight, no request and no redraw.
        if (hasGuild)
        {
            RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;

            foreach (GameObject item in funList)
            {
                RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
                rbpItem.ChangeBtnStatus();
            }

            DateTime nowTime = System.DateTime.Now;
            // Same cache rule as the personal boards, using GuildPowerTime and the static
            // guildLeaderPowerList.
            if (guildLeaderPowerList.Count == 0)
            {
                GuildPowerTime = nowTime;
                CallGetGuildPower();
            }
            else
            {
                System.TimeSpan checkTime = new TimeSpan(nowTime.Ticks - GuildPowerTime.Ticks);
                if (checkTime.TotalSeconds >= UpdateCheckTime)
                {
                    GuildPowerTime = nowTime;
                    CallGetGuildPower();
                }
                else
                {
                    SetGuildDataByPower(guildLeaderPowerList, guildFlagPowerList);
                }
            }
        }
    }

    /// <summary>
    /// 公會 - 公會等級。
    /// </summary>
    private void OnGuildFunBtn2()
    {
        // Level board for guilds. It uses its own cache and timestamp, so switching between power
        // and level within 300 s redraws each board from memory.
        if (hasGuild)
        {
            RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;

            foreach (GameObject item in funList)
            {
                RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
                rbpItem.ChangeBtnStatus();
            }

            DateTime nowTime = System.DateTime.Now;
            if (guildLeaderLevelList.Count == 0)
            {
                GuildLevelTime = nowTime;
                CallGetGuildLevel();
            }
            else
            {
                System.TimeSpan checkTime = new TimeSpan(nowTime.Ticks - GuildLevelTime.Ticks);
                if (checkTime.TotalSeconds >= UpdateCheckTime)
                {
                    GuildLevelTime = nowTime;
                    CallGetGuildLevel();
                }
                else
                {
                    SetGuildDataByLevel(guildLeaderLevelList, guildFlagLevelList);
                }
            }
        }
    }

    /// <summary>
    /// 公會 - 回憶大廳。
    /// </summary>
    private void OnGuildFunBtn3()
    {
        // Like OnPvpFunBtn4, this fills the existing rows and the self row with the third label
        // and fixed numbers, without any request.
        RankingBoardFunItem.ClickTarget = funList[2].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        ChangeRankListData(challengeFunNameList[2], 999999);
        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        selfRbrItem.setRankData(challengeFunNameList[2], 999999, 1000);
        selfRbrItem.HidePurchase();
        selfRbrItem.ShowTypePowerPos();
    }

    /// <summary>
    /// 公會 - 所有工會。
    /// </summary>
    private void OnGuildFunBtn4()
    {
        // Same as OnGuildFunBtn3 but with the fourth label. It reads challengeFunNameList[3], so
        // the current name list must have at least four entries.
        RankingBoardFunItem.ClickTarget = funList[3].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        ChangeRankListData(challengeFunNameList[3], 999999);
        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        selfRbrItem.setRankData(challengeFunNameList[3], 999999, 1000);
        selfRbrItem.HidePurchase();
        selfRbrItem.ShowTypePowerPos();
    }
    #endregion

    #region 討伐排行
    /// <summary>
    /// 初始化討伐排行 名稱列表。
    /// </summary>
    private void SetupInitChallengeNameList()
    {
        // Ten challenge labels, paired with the ten callbacks that read
        // PvpRankBattle.RBChallengeDic keys 1 to 10.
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

    /// <summary>
    /// 初始化討伐排行按鈕。
    /// </summary>
    private void SetupInitChallengeFunItemsCallback()
    {
        // Callback i calls OnChallengeFun(i+1), which highlights funList[i] and draws dictionary
        // key i + 1.
        challengeFunMsg.Clear();
        challengeFunMsg.Add(() => OnChallengeFun1());
        challengeFunMsg.Add(() => OnChallengeFun2());
        challengeFunMsg.Add(() => OnChallengeFun3());
        challengeFunMsg.Add(() => OnChallengeFun4());
        challengeFunMsg.Add(() => OnChallengeFun5());
        challengeFunMsg.Add(() => OnChallengeFun6());
        challengeFunMsg.Add(() => OnChallengeFun7());
        challengeFunMsg.Add(() => OnChallengeFun8());
        challengeFunMsg.Add(() => OnChallengeFun9());
        challengeFunMsg.Add(() => OnChallengeFun10());
    }

    /// <summary>
    /// SetupChallengeFunItems
    /// </summary>
    private void SetupChallengeFunItems()
    {
        // Destroys the previous tab's buttons and empties funList, then creates one new button per
        // label. Destroy is deferred, so the old buttons remain in the scene until the end of the
        // frame but are no longer in funList.
        DestoyItem(funList);
        for (int i = 0; i < challengeFunNameList.Count; i++)
        {
            GameObject go = NGUITools.AddChild(ChallengeFunScrollView, funItemPref);
            funList.Add(go);
        }
        // Hidden until RunSetFunScrollValue turns it back on, enables the grid and scrolls to the
        // top.
        ChallengeFunScrollView.SetActive(false);
        StartCoroutine(RunSetFunScrollValue(delayTime));
    }

    /// <summary>
    /// CloseChallengeItem
    /// </summary>
    private void CloseChallengeItem()
    {
        // Destroys every live row and empties rankList, the same effect as DestoyItem(rankList).
        foreach (GameObject item in rankList)
        {
            if (item != null)
            {
                Destroy(item);
            }
        }
        rankList.Clear();
    }

    /// <summary>
    /// The ten challenge handlers set rType to personal, mark their own button as clicked and draw
    /// one entry of the stored challenge dictionary. No request is sent, so the data is whatever
    /// OnChallenge last fetched.
    /// </summary>
    private void OnChallengeFun1()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        GetChallengeDic(1);
    }

    private void OnChallengeFun2()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        GetChallengeDic(2);
    }

    private void OnChallengeFun3()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[2].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        GetChallengeDic(3);
    }

    private void OnChallengeFun4()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[3].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        GetChallengeDic(4);
    }

    private void OnChallengeFun5()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[4].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        GetChallengeDic(5);
    }

    private void OnChallengeFun6()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[5].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        GetChallengeDic(6);
    }

    private void OnChallengeFun7()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[6].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        GetChallengeDic(7);
    }

    private void OnChallengeFun8()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[7].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        GetChallengeDic(8);
    }

    private void OnChallengeFun9()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[8].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        GetChallengeDic(9);
    }

    private void OnChallengeFun10()
    {
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[9].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        GetChallengeDic(10);
    }

    /// <summary>
    /// 個人
    /// </summary>
    private void OnChallengeFunPersion()
    {
        // Asks for the realtime board with 0 for players. This method and OnChallengeFunGuild,
        // which sends 1 for guilds, are reached through CheckRunRefreshTypeFun.
        rType = RefreshType.ChallengePersion;
        RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;


        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        GameApp.Instance.MsgHandler.Listener.Onrank_battle_leaderboard_realtime = (WebMsg msg) => OnRankBattleLeaderBoardRealTimeForPersion(msg);
        GameApp.Instance.MsgHandler.rank_battle_leaderboard_realtime(0);
    }

    /// <summary>
    /// 公會
    /// </summary>
    private void OnChallengeFunGuild()
    {
        // Guild form of the realtime request. rType is set to ChallengeGuild so that a refresh
        // repeats this request rather than the personal one.
        rType = RefreshType.ChallengeGuild;
        RankingBoardFunItem.ClickTarget = funList[1].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
        GameApp.Instance.MsgHandler.Listener.Onrank_battle_leaderboard_realtime = (WebMsg msg) => OnRankBattleLeaderBoardRealTimeForGuild(msg);
        GameApp.Instance.MsgHandler.rank_battle_leaderboard_realtime(1);
    }
    #endregion

    #region 活動排行

    /// <summary>
    /// 初始活動排行名稱列表
    /// </summary>
    private void SetupInitActNameList()
    {
        challengeFunNameList.Clear();
        challengeFunNameList.Add(CommonData.Instance.TranslatedString(5002601));   // 轉盤積分排行
    }

    /// <summary>
    /// 初始活動排行按鈕資訊
    /// </summary>
    private void SetupInitActFunItemsCallback()
    {
        challengeFunMsg.Clear();
        challengeFunMsg.Add(() => OnActFunBtn1());
    }

    private void OnActFunBtn1()
    {
        RankingBoardFunItem.ClickTarget = funList[0].GetComponent<RankingBoardFunItem>().btn;

        foreach (GameObject item in funList)
        {
            RankingBoardFunItem rbpItem = item.GetComponent<RankingBoardFunItem>();
            rbpItem.ChangeBtnStatus();
        }

        DateTime nowTime = System.DateTime.Now;
        if (ActLeaderDataList.Count == 0)
        {
            TeamPowerTime = nowTime;
            CallGetRouletteScore();
        }
        else
        {
            System.TimeSpan checkTime = new TimeSpan(nowTime.Ticks - TeamPowerTime.Ticks);
            if (checkTime.TotalSeconds >= UpdateCheckTime)
            {
                TeamPowerTime = nowTime;
                CallGetRouletteScore();
            }
            else
            {
                SetRouletteRank(ActLeaderDataList, ActPlayerDataList);
            }
        }
    }

    #endregion

    RankingBoardHomePage.FromType fromType;

    /// <summary>
    /// Rank rows currently on screen. Every drawer checks this list's count against its data to
    /// decide between reusing rows and rebuilding them, and CloseUI and DestoyItem empty it.
    /// </summary>
    List<GameObject> rankList = new List<GameObject>();

    private void SetupPersionalRankItems()
    {
        // Clear empties the old list but does not destroy its GameObjects. rankList is then
        // replaced by the ten rows that ScrollPanel.init returns for a vertical list.
        rankList.Clear();
        rankList = ChallengeRankScrollPanel.GetComponent<ScrollPanel>().init(10, itemPref, UIScrollView.Movement.Vertical, true);
    }

    private void SetupPvpRankItems()
    {
        rankList.Clear();
        rankList = ChallengeRankScrollPanel.GetComponent<ScrollPanel>().init(10, itemPref, UIScrollView.Movement.Vertical, true);
    }

    private void SetupGuildRankItems()
    {
        rankList.Clear();
        rankList = ChallengeRankScrollPanel.GetComponent<ScrollPanel>().init(10, itemPref, UIScrollView.Movement.Vertical, true);
    }

    /// <param name="count"></param>
    private void SetupChallengeRankItems(int count)
    {
        rankList.Clear();
        // Same as the fixed-size setups, but the number of rows comes from the caller.
        rankList = ChallengeRankScrollPanel.GetComponent<ScrollPanel>().init(count, itemPref, UIScrollView.Movement.Vertical, true);
    }

    /// <summary>
    /// MakeChallengeRankItems
    /// </summary>
    private void MakeChallengeRankItems()
    {
        // Sets each existing row's parent to this page and switches the row to its challenge
        // layout.
        foreach (GameObject item in rankList)
        {
            RankingBoardRankItem targetRbrItem = item.GetComponent<RankingBoardRankItem>();
            targetRbrItem.parent = gameObject;
            targetRbrItem.ShowChallenge();
        }
    }

    /// <summary>
    /// CheckRunRefreshTypeFun 
    /// </summary>
    private void CheckRunRefreshTypeFun()
    {
        // Repeats the realtime request that matches rType. Both branches show the loading box
        // again and reassign the listener before sending.
        DoRefresh = true;
        switch (rType)
        {
            case RefreshType.ChallengePersion: //個人
                OnChallengeFunPersion();
                break;
            case RefreshType.ChallengeGuild: //公會
                OnChallengeFunGuild();
                break;
        }
    }
    /// <summary>
    /// 取得取得物件。
    /// </summary>
    /// <param name="useData"></param>
    /// <param name="playerList"></param>
    /// <returns></returns>
    private RBPlayerData GetPlayerDataUseLeaderData(RBPersionalData useData, List<RBPlayerData> playerList)
    {
        // Linear search by AccountID that returns the first match, or null when the player is
        // absent. The drawers call it once per row, so 30 rows against 30 players is up to 900
        // comparisons, and a null result is passed on to the row display methods.
        RBPlayerData resultData = null;
        foreach (RBPlayerData item in playerList)
        {
            if (useData.AccountID == item.AccountID)
            {
                resultData = item;
                break;
            }
        }
        return resultData;
    }

    /// <summary>
    /// Static caches outlive the page instance, so a board fetched before the page closed can be
    /// redrawn on the next visit if its timestamp allows. Each successful reply clears and refills
    /// the pair before drawing.
    /// </summary>
    static List<RBPersionalData> psonLeaderDataOneByOneList = new List<RBPersionalData>();

    static List<RBPlayerData> psonPlayerDataOneByOneList = new List<RBPlayerData>();

    /// <summary>
    /// OnGetPvpDataByOneByOne
    /// </summary>
    /// <param name="msg"></param>
    private void OnGetPvpDataByOneByOne(WebMsg msg)
    {
        get_pvp_leaderboard_data ack = msg as get_pvp_leaderboard_data;
        // On failure only the loading box is removed and the cache keeps its old contents. Because
        // the caller set OneByOneTime before sending, a non-empty cache is redrawn on clicks
        // within the next 300 s.
        if (ack._result)
        {
            CJsonValue responseJson = new CJsonValue(ack.resultJson);
            // The reply's leaderboarddata array holds the rank entries and its playerleader array
            // holds the player details. The two are joined later by AccountID in
            // GetPlayerDataUseLeaderData.
            System.Collections.IList jsonLeaderDataList = responseJson["leaderboarddata"] as System.Collections.IList;
            psonLeaderDataOneByOneList.Clear();
            RBJsonData.ReadOneByOneData(new JsonTable(jsonLeaderDataList as List<object>), ref psonLeaderDataOneByOneList);

            System.Collections.IList jsonPlayerDataList = responseJson["playerleader"] as System.Collections.IList;
            psonPlayerDataOneByOneList.Clear();
            RBJsonData.ReadPlayerData(new JsonTable(jsonPlayerDataList as List<object>), ref psonPlayerDataOneByOneList, RBJsonData.playerType.OneByOne);

            // The player's own entry is dropped from the rows when it ranks below 30, and the self
            // row shows it separately.
            RemovePersionLeaderData(psonLeaderDataOneByOneList);

            SetPersionDataByOneByOne(psonLeaderDataOneByOneList, psonPlayerDataOneByOneList);
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    static List<RBPersionalData> psonLeaderDataMoneyMoneyList = new List<RBPersionalData>();

    static List<RBPlayerData> psonPlayerDataMoneyMoneyList = new List<RBPlayerData>();

    /// <summary>
    /// OnGetPvpDataByMoneyMoney
    /// </summary>
    /// <param name="msg"></param>
    private void OnGetPvpDataByMoneyMoney(WebMsg msg)
    {
        get_pvp_leaderboard_data ack = msg as get_pvp_leaderboard_data;
        if (ack._result)
        {
            CJsonValue responseJson = new CJsonValue(ack.resultJson);
            RBMyData.persionData = null;
            RBMyData.playerData = null;

            System.Collections.IList jsonLeaderDataList = responseJson["leaderboarddata"] as System.Collections.IList;
            psonLeaderDataMoneyMoneyList.Clear();
            // Same parsing as the one-by-one handler, but it reads the MoneyMoney fields and fills
            // the MoneyMoney caches.
            RBJsonData.ReadMoneyMoneyData(new JsonTable(jsonLeaderDataList as List<object>), ref psonLeaderDataMoneyMoneyList);

            System.Collections.IList jsonPlayerDataList = responseJson["playerleader"] as System.Collections.IList;
            psonPlayerDataMoneyMoneyList.Clear();
            RBJsonData.ReadPlayerData(new JsonTable(jsonPlayerDataList as List<object>), ref psonPlayerDataMoneyMoneyList, RBJsonData.playerType.MoneyMoney);

            RemovePersionLeaderData(psonLeaderDataMoneyMoneyList);

            SetPersionDataByMoneyMoney(psonLeaderDataMoneyMoneyList, psonPlayerDataMoneyMoneyList);
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    static List<RBGuildLeaderData> guildLeaderList = new List<RBGuildLeaderData>();

    static List<RBGuildFlagData> guildFlagList = new List<RBGuildFlagData>();

    /// <summary>
    /// GetGuildFlagUseGuildData
    /// </summary>
    /// <param name="checkData"></param>
    /// <param name="flagList"></param>
    /// <returns></returns>
    private RBGuildFlagData GetGuildFlagUseGuildData(RBGuildLeaderData checkData, List<RBGuildFlagData> flagList)
    {
        // Linear search by GuildID that returns the first matching flag, or null when the guild
        // has no flag entry.
        RBGuildFlagData resultData = null;
        foreach (RBGuildFlagData item in flagList)
        {
            if (item.GuildID == checkData.GuildID)
            {
                resultData = item;
                break;
            }
        }
        return resultData;
    }

    /// <summary>
    /// Removes the player's own guild from the list when its RankId is above 30, so a guild in the
    /// top 30 stays in the rows. At most one entry is removed, the first match.
    /// </summary>
    private void RemoveGuildMyData(List<RBGuildLeaderData> leaderList)
    {
        RBGuildLeaderData removeData = null;
        foreach (RBGuildLeaderData item in leaderList)
        {
            if (item.GuildID == GameApp.Instance.SelfData.GuildData.GetID && item.RankId > 30)
            {
                removeData = item;
                break;
            }
        }
        if (removeData != null)
        {
            leaderList.Remove(removeData);
        }
    }

    /// <summary>
    /// Caches for the guild power board. The level board has its own pair below.
    /// </summary>
    static List<RBGuildLeaderData> guildLeaderPowerList = new List<RBGuildLeaderData>();

    static List<RBGuildFlagData> guildFlagPowerList = new List<RBGuildFlagData>();

    /// <summary>
    /// OnGetGuildDataByPower
    /// </summary>
    /// <param name="msg"></param>
    private void OnGetGuildDataByPower(WebMsg msg)
    {
        get_guild_leaderboard_data ack = msg as get_guild_leaderboard_data;
        // Parses leaderboarddata into guild entries and guildflag into flags, both tagged as the
        // power board, then drops the player's guild if it ranks below 30 and draws the result.
        if (ack._result)
        {
            CJsonValue responseJson = new CJsonValue(ack.resultJson);

            System.Collections.IList jsonLeaderDataList = responseJson["leaderboarddata"] as System.Collections.IList;
            guildLeaderPowerList.Clear();
            RBJsonData.ReadGuildLeaderData(new JsonTable(jsonLeaderDataList as List<object>), ref guildLeaderPowerList, RBJsonData.guildType.power);

            System.Collections.IList jsonFlagDataList = responseJson["guildflag"] as System.Collections.IList;
            guildFlagPowerList.Clear();
            RBJsonData.ReadGuildFlagData(new JsonTable(jsonFlagDataList as List<object>), ref guildFlagPowerList, RBJsonData.guildType.power);

            RemoveGuildMyData(guildLeaderPowerList);

            SetGuildDataByPower(guildLeaderPowerList, guildFlagPowerList);
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    static List<RBGuildLeaderData> guildLeaderLevelList = new List<RBGuildLeaderData>();

    static List<RBGuildFlagData> guildFlagLevelList = new List<RBGuildFlagData>();

    /// <summary>
    /// OnGetGuildDataByLevel 
    /// </summary>
    /// <param name="msg"></param>
    private void OnGetGuildDataByLevel(WebMsg msg)
    {
        get_guild_leaderboard_data ack = msg as get_guild_leaderboard_data;
        // Level version of the guild handler. It differs only in the cache lists and the
        // guildType.level tag.
        if (ack._result)
        {
            CJsonValue responseJson = new CJsonValue(ack.resultJson);

            System.Collections.IList jsonLeaderDataList = responseJson["leaderboarddata"] as System.Collections.IList;
            guildLeaderLevelList.Clear();
            RBJsonData.ReadGuildLeaderData(new JsonTable(jsonLeaderDataList as List<object>), ref guildLeaderLevelList, RBJsonData.guildType.level);

            System.Collections.IList jsonFlagDataList = responseJson["guildflag"] as System.Collections.IList;
            guildFlagLevelList.Clear();
            RBJsonData.ReadGuildFlagData(new JsonTable(jsonFlagDataList as List<object>), ref guildFlagLevelList, RBJsonData.guildType.level);

            RemoveGuildMyData(guildLeaderLevelList);

            SetGuildDataByLevel(guildLeaderLevelList, guildFlagLevelList);
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// Own-entry filter for personal and activity boards. SelfData.AccountID is parsed with
    /// long.Parse, which throws on non-numeric text. Rank 31 is removed and rank 30 is kept; only
    /// the first match is removed.
    /// </summary>
    private void RemovePersionLeaderData(List<RBPersionalData> psonList)
    {
        RBPersionalData removeData = null;
        foreach (RBPersionalData item in psonList)
        {
            if (item.AccountID == long.Parse(GameApp.Instance.SelfData.AccountID) && item.rank > 30) // 這邊改為30
            {
                removeData = item;
                break;
            }
        }
        if (removeData != null)
        {
            psonList.Remove(removeData);
        }
    }

    static List<RBPersionalData> psonLeaderDataList = new List<RBPersionalData>();

    static List<RBPlayerData> psonPlayerDataList = new List<RBPlayerData>();

    /// <summary>
    /// Caches for the four personal boards, one leader/player pair each, filled by the matching
    /// OnGetLeaderDataBy* handler.
    /// </summary>
    static List<RBPersionalData> psonLeaderDataPowerList = new List<RBPersionalData>();

    static List<RBPlayerData> psonPlayerDataPowerList = new List<RBPlayerData>();

    static List<RBPersionalData> psonLeaderDataComboList = new List<RBPersionalData>();

    static List<RBPlayerData> psonPlayerDataComboList = new List<RBPlayerData>();

    static List<RBPersionalData> psonLeaderDataWuNumberList = new List<RBPersionalData>();

    static List<RBPlayerData> psonPlayerDataWuNumberList = new List<RBPlayerData>();

    static List<RBPersionalData> psonLeaderDataStarList = new List<RBPersionalData>();

    static List<RBPlayerData> psonPlayerDataStarList = new List<RBPlayerData>();

    private void SetPersionDataByPower(List<RBPersionalData> psonLaderList, List<RBPlayerData> psonPlayerList)
    {
        // The drawer pattern: when row count and data count differ, all rows are destroyed so that
        // the creation branch builds one row per entry; equal counts update the rows in place. The
        // reveal coroutine then shows the list, and the self row is filled last.
        if (rankList.Count != psonLaderList.Count)
        {
            DestoyItem(rankList);
        }

        if (rankList != null && rankList.Count != 0)
        {
            for (int i = 0; i < rankList.Count; i++)
            {
                RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                rbrItem.ShowPersionalDataByPower(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
            }
        }
        else
        {
            for (int i = 0; i < psonLaderList.Count; i++)
            {
                RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                rbrItem.ShowPersionalDataByPower(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
                rankList.Add(rbrItem.gameObject);
            }
        }

        if (rankList.Count != 0)
        {
            ChallengeRankScrollView.SetActive(false);
            StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }
        else
        {
            StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }

        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        // The self row needs both of its halves from RBMyData. If either one is null, the row
        // shows its no-data view.
        if (RBMyData.persionPowerData != null && RBMyData.playerPowerData != null)
        {
            selfRbrItem.ShowPersionalDataByPower(gameObject, RBMyData.persionPowerData, RBMyData.playerPowerData);
        }
        else
        {
            selfRbrItem.ShowNonePersionalDataByPower(gameObject);
        }
    }

    /// <param name="wt"></param>
    IEnumerator DoInsertGuildAnimation(float wt)
    {
        // Waits, then slides each row to y = -i × cellHeight over 1 + 0.2i s, as
        // ReSetPanelUseDelete does. The scroll bar is shown and the loading box removed as soon as
        // the tweens start, not when they finish.
        yield return new WaitForSeconds(wt);

        if (rankList != null && rankList.Count != 0)
        {
            float getHeight = ChallengeRankScrollView.GetComponent<UIGrid>().cellHeight;
            if (rankList != null && rankList.Count != 0)
            {
                for (int i = 0; i < rankList.Count; i++)
                {
                    TweenPosition.Begin(rankList[i], 1f + (i * 0.2f), new Vector3(0f, (-i * getHeight), 0f));
                    rankList[i].GetComponent<TweenPosition>().method = UITweener.Method.EaseOut;
                }
            }
        }

        ChallengeRankScrollBar.gameObject.SetActive(true);
        Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
    }

    private void SetPersionDataByCombo(List<RBPersionalData> psonLaderList, List<RBPlayerData> psonPlayerList)
    {
        // Combo version of the drawer pattern. Rows are filled by ShowPersionalDataByCombo, and
        // the self row uses the RBMyData combo fields.
        if (rankList.Count != psonLaderList.Count)
        {
            DestoyItem(rankList);
        }

        if (rankList != null && rankList.Count != 0)
        {
            for (int i = 0; i < rankList.Count; i++)
            {
                RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                rbrItem.ShowPersionalDataByCombo(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
            }
        }
        else
        {
            for (int i = 0; i < psonLaderList.Count; i++)
            {
                RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                rbrItem.ShowPersionalDataByCombo(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
                rankList.Add(rbrItem.gameObject);
            }
        }

        if (rankList.Count != 0)
        {
            ChallengeRankScrollView.SetActive(false);
            StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }
        else
        {
            StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }

        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        if (RBMyData.persionComboData != null && RBMyData.playerComboData != null)
        {
            selfRbrItem.ShowPersionalDataByCombo(gameObject, RBMyData.persionComboData, RBMyData.playerComboData);
        }
        else
        {
            selfRbrItem.ShowNonePersionalDataByCombo(gameObject);
        }
    }

    private void SetPersionDataByWuNumber(List<RBPersionalData> psonLaderList, List<RBPlayerData> psonPlayerList)
    {
        // WuNumber version of the drawer pattern. The self row reads the persionWuNumberData and
        // playerWuNumberData pair.
        if (rankList.Count != psonLaderList.Count)
        {
            DestoyItem(rankList);
        }

        if (rankList != null && rankList.Count != 0)
        {
            for (int i = 0; i < rankList.Count; i++)
            {
                RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                rbrItem.ShowPersionalDataByWuNumber(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
            }
        }
        else
        {
            for (int i = 0; i < psonLaderList.Count; i++)
            {
                RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                rbrItem.ShowPersionalDataByWuNumber(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
                rankList.Add(rbrItem.gameObject);
            }
        }

        if (rankList.Count != 0)
        {
            ChallengeRankScrollView.SetActive(false);
            StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }
        else
        {
            StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }

        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        if (RBMyData.persionWuNumberData != null && RBMyData.playerWuNumberData != null)
        {
            selfRbrItem.ShowPersionalDataByWuNumber(gameObject, RBMyData.persionWuNumberData, RBMyData.playerWuNumberData);
        }
        else
        {
            selfRbrItem.ShowNonePersionalDataByWuNumber(gameObject);
        }
    }

    private void SetPersionDataByStar(List<RBPersionalData> psonLaderList, List<RBPlayerData> psonPlayerList)
    {
        // Star version of the drawer pattern. It is fed both by OnGetLeaderDataByGetStar and, from
        // cache, by OnPersionalFunBtn6.
        if (rankList.Count != psonLaderList.Count)
        {
            DestoyItem(rankList);
        }

        if (rankList != null && rankList.Count != 0)
        {
            for (int i = 0; i < rankList.Count; i++)
            {
                RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                rbrItem.ShowPersionalDataByGetStar(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
            }
        }
        else
        {
            for (int i = 0; i < psonLaderList.Count; i++)
            {
                RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                rbrItem.ShowPersionalDataByGetStar(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
                rankList.Add(rbrItem.gameObject);
            }
        }

        if (rankList.Count != 0)
        {
            ChallengeRankScrollView.SetActive(false);
            StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }
        else
        {
            StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }

        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        if (RBMyData.persionStarData != null && RBMyData.playerStarData != null)
        {
            selfRbrItem.ShowPersionalDataByGetStar(gameObject, RBMyData.persionStarData, RBMyData.playerStarData);
        }
        else
        {
            selfRbrItem.ShowNonePersionalDataByStar(gameObject);
        }
    }

    private void SetPersionDataByOneByOne(List<RBPersionalData> psonLaderList, List<RBPlayerData> psonPlayerList)
    {
        // When rows must be rebuilt and the board is empty, a message box reports that there is no
        // data. The empty-state coroutine still runs afterwards and removes the loading box.
        if (rankList.Count != psonLaderList.Count)
        {
            DestoyItem(rankList);
        }

        if (rankList != null && rankList.Count != 0)
        {
            for (int i = 0; i < rankList.Count; i++)
            {
                RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                rbrItem.ShowOneByOne(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
            }
        }
        else
        {
            if (psonLaderList.Count != 0)
            {
                for (int i = 0; i < psonLaderList.Count; i++)
                {
                    RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                    rbrItem.ShowOneByOne(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
                    rankList.Add(rbrItem.gameObject);
                }
            }
            else
            {
                //STR-5002111    錯誤
                //STR - 5066073    目前PVP積分排名暫無資料
                //STR-5000014  確認
                UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5066073), MainUIGeneral.FormatString(5000014), null);
            }
        }

        if (rankList.Count != 0)
        {
            ChallengeRankScrollView.SetActive(false);
            StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }
        else
        {
            StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }

        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        if (RBMyData.persionOneByOneData != null && RBMyData.playerOneByOneData != null)
        {
            selfRbrItem.ShowOneByOne(gameObject, RBMyData.persionOneByOneData, RBMyData.playerOneByOneData);
        }
        else
        {
            selfRbrItem.ShowNoneOneByOne(gameObject);
        }
    }

    private void SetPersionDataByMoneyMoney(List<RBPersionalData> psonLaderList, List<RBPlayerData> psonPlayerList)
    {
        // MoneyMoney version of the drawer pattern. It does not show the no-data message box that
        // the one-by-one drawer shows.
        if (rankList.Count != psonLaderList.Count)
        {
            DestoyItem(rankList);
        }

        if (rankList != null && rankList.Count != 0)
        {
            for (int i = 0; i < rankList.Count; i++)
            {
                RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                rbrItem.ShowMoneyMoney(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
            }
        }
        else
        {
            for (int i = 0; i < psonLaderList.Count; i++)
            {
                RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                rbrItem.ShowMoneyMoney(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
                rankList.Add(rbrItem.gameObject);
            }
        }

        if (rankList.Count != 0)
        {
            ChallengeRankScrollView.SetActive(false);
            StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }
        else
        {
            StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }

        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        if (RBMyData.persionMoneyMoneyData != null && RBMyData.playerMoneyMoneyData != null)
        {
            selfRbrItem.ShowMoneyMoney(gameObject, RBMyData.persionMoneyMoneyData, RBMyData.playerMoneyMoneyData);
        }
        else
        {
            selfRbrItem.ShowNoneMoneyMoney(gameObject);
        }
    }

    private void SetGuildDataByPower(List<RBGuildLeaderData> laderList, List<RBGuildFlagData> flagList)
    {
        // Guild drawer: an empty leader list goes straight to the empty state, with no message
        // box. The self row still reads the RBMyData guild power pair.
        if (rankList.Count != laderList.Count)
        {
            DestoyItem(rankList);
        }

        if (laderList != null && laderList.Count != 0)
        {
            if (rankList != null && rankList.Count != 0)
            {
                for (int i = 0; i < rankList.Count; i++)
                {
                    RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                    rbrItem.ShowGuildDataByPower(gameObject, laderList[i], GetGuildFlagUseGuildData(laderList[i], flagList));
                }
            }
            else
            {
                for (int i = 0; i < laderList.Count; i++)
                {
                    RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                    rbrItem.ShowGuildDataByPower(gameObject, laderList[i], GetGuildFlagUseGuildData(laderList[i], flagList));
                    rankList.Add(rbrItem.gameObject);
                }
            }

            if (rankList.Count != 0)
            {
                ChallengeRankScrollView.SetActive(false);
                StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
            }
            else
            {
                StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
            }
        }
        else
        {
            StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }

        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        if (RBMyData.guildLeaderPowerData != null && RBMyData.guildFlagPowerData != null)
        {
            selfRbrItem.ShowGuildDataByPower(gameObject, RBMyData.guildLeaderPowerData, RBMyData.guildFlagPowerData);
        }
        else
        {
            selfRbrItem.ShowNoneGuildDataByPower(gameObject);
        }
    }

    private void SetGuildDataByLevel(List<RBGuildLeaderData> laderList, List<RBGuildFlagData> flagList)
    {
        // Level version of the guild drawer, filling rows through ShowGuildDataByLevel and the
        // self row from the level pair.
        if (rankList.Count != laderList.Count)
        {
            DestoyItem(rankList);
        }

        if (laderList != null && laderList.Count != 0)
        {
            if (rankList != null && rankList.Count != 0)
            {
                for (int i = 0; i < rankList.Count; i++)
                {
                    RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                    rbrItem.ShowGuildDataByLevel(gameObject, laderList[i], GetGuildFlagUseGuildData(laderList[i], flagList));
                }
            }
            else
            {
                for (int i = 0; i < laderList.Count; i++)
                {
                    RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                    rbrItem.ShowGuildDataByLevel(gameObject, laderList[i], GetGuildFlagUseGuildData(laderList[i], flagList));
                    rankList.Add(rbrItem.gameObject);
                }
            }

            if (rankList.Count != 0)
            {
                ChallengeRankScrollView.SetActive(false);
                StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
            }
            else
            {
                StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
            }
        }
        else
        {
            StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }

        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        if (RBMyData.guildLeaderLevelData != null && RBMyData.guildFlagLevelData != null)
        {
            selfRbrItem.ShowGuildDataByLevel(gameObject, RBMyData.guildLeaderLevelData, RBMyData.guildFlagLevelData);
        }
        else
        {
            selfRbrItem.ShowNoneGuildDataByLevel(gameObject);
        }
    }

    /// <summary>
    /// SetRouletteRank
    /// </summary>
    /// <param name="psonLaderList"></param>
    /// <param name="psonPlayerList"></param>
    private void SetRouletteRank(List<RBPersionalData> psonLaderList, List<RBPlayerData> psonPlayerList)
    {
        // Activity drawer that follows the one-by-one pattern, including the no-data message box
        // when rows must be rebuilt and the list is empty.
        if (rankList.Count != psonLaderList.Count)
        {
            DestoyItem(rankList);
        }

        if (rankList != null && rankList.Count != 0)
        {
            for (int i = 0; i < rankList.Count; i++)
            {
                RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                rbrItem.ShowRoulette(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
            }
        }
        else
        {
            if (psonLaderList.Count != 0)
            {
                for (int i = 0; i < psonLaderList.Count; i++)
                {
                    RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                    rbrItem.ShowRoulette(gameObject, psonLaderList[i], GetPlayerDataUseLeaderData(psonLaderList[i], psonPlayerList));
                    rankList.Add(rbrItem.gameObject);
                }
            }
            else
            {
                //STR-5002111    錯誤
                UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5066073), MainUIGeneral.FormatString(5000014), null);
            }
        }

        if (rankList.Count != 0)
        {
            ChallengeRankScrollView.SetActive(false);
            StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }
        else
        {
            StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
        }

        SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
        if (RBMyData.persionRouleteData != null && RBMyData.playerRouleteData != null)
        {
            selfRbrItem.ShowRoulette(gameObject, RBMyData.persionRouleteData, RBMyData.playerRouleteData);
        }
        else
        {
            selfRbrItem.ShowNoneRoulette(gameObject);
        }
    }

    /// <summary>
    /// 取的個人PVP排行。
    /// </summary>
    /// <param name="msg"></param>
    private void OnGetLeaderDataByPower(WebMsg msg)
    {
        get_player_leaderboard_data ack = msg as get_player_leaderboard_data;
        // Moves the panels to the same on-screen positions that Show uses, then parses and draws.
        // The other personal handlers parse the same way without moving the panels.
        if (ack._result)
        {
            TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(500f, -330.5225f, 0f));
            TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(500f, -330.5225f, 0f));
            TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-500f, -310.5225f, 0f));

            CJsonValue responseJson = new CJsonValue(ack.resultJson);

            System.Collections.IList jsonLeaderDataList = responseJson["leaderboarddata"] as System.Collections.IList;
            psonLeaderDataPowerList.Clear();
            // The leader entries are read with the power parser and the player data with
            // playerType.power. Both are cleared first, so the cache never mixes two replies.
            RBJsonData.ReadPersionalDataByPower(new JsonTable(jsonLeaderDataList as List<object>), ref psonLeaderDataPowerList);

            System.Collections.IList jsonPlayerDataList = responseJson["playerleader"] as System.Collections.IList;
            psonPlayerDataPowerList.Clear();
            RBJsonData.ReadPlayerData(new JsonTable(jsonPlayerDataList as List<object>), ref psonPlayerDataPowerList, RBJsonData.playerType.power);

            RemovePersionLeaderData(psonLeaderDataPowerList);

            SetPersionDataByPower(psonLeaderDataPowerList, psonPlayerDataPowerList);
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// 取的個人最佳連攜排行。
    /// </summary>
    /// <param name="msg"></param>
    private void OnGetLeaderDataByCombo(WebMsg msg)
    {
        get_player_leaderboard_data ack = msg as get_player_leaderboard_data;
        if (ack._result)
        {
            CJsonValue responseJson = new CJsonValue(ack.resultJson);

            System.Collections.IList jsonLeaderDataList = responseJson["leaderboarddata"] as System.Collections.IList;
            psonLeaderDataComboList.Clear();
            // Combo handler: the entries are read with the combo parser and then filtered and
            // drawn like the power board.
            RBJsonData.ReadPersionalDataByCombo(new JsonTable(jsonLeaderDataList as List<object>), ref psonLeaderDataComboList);

            System.Collections.IList jsonPlayerDataList = responseJson["playerleader"] as System.Collections.IList;
            psonPlayerDataComboList.Clear();
            RBJsonData.ReadPlayerData(new JsonTable(jsonPlayerDataList as List<object>), ref psonPlayerDataComboList, RBJsonData.playerType.combo);

            RemovePersionLeaderData(psonLeaderDataComboList);

            SetPersionDataByCombo(psonLeaderDataComboList, psonPlayerDataComboList);
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// 取的個人無雙次數排行。
    /// </summary>
    /// <param name="msg"></param>
    private void OnGetLeaderDataByWuNumber(WebMsg msg)
    {
        get_player_leaderboard_data ack = msg as get_player_leaderboard_data;
        if (ack._result)
        {
            CJsonValue responseJson = new CJsonValue(ack.resultJson);

            System.Collections.IList jsonLeaderDataList = responseJson["leaderboarddata"] as System.Collections.IList;
            psonLeaderDataWuNumberList.Clear();
            // Wu-number handler; it differs from the combo handler only in the parser, the cache
            // lists and the playerType tag.
            RBJsonData.ReadPersionalDataByWuNumber(new JsonTable(jsonLeaderDataList as List<object>), ref psonLeaderDataWuNumberList);

            System.Collections.IList jsonPlayerDataList = responseJson["playerleader"] as System.Collections.IList;
            psonPlayerDataWuNumberList.Clear();
            RBJsonData.ReadPlayerData(new JsonTable(jsonPlayerDataList as List<object>), ref psonPlayerDataWuNumberList, RBJsonData.playerType.wuNumber);

            RemovePersionLeaderData(psonLeaderDataWuNumberList);

            SetPersionDataByWuNumber(psonLeaderDataWuNumberList, psonPlayerDataWuNumberList);
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// 取的個人總得星數。
    /// </summary>
    /// <param name="msg"></param>
    private void OnGetLeaderDataByGetStar(WebMsg msg)
    {
        get_player_leaderboard_data ack = msg as get_player_leaderboard_data;
        if (ack._result)
        {
            CJsonValue responseJson = new CJsonValue(ack.resultJson);

            System.Collections.IList jsonLeaderDataList = responseJson["leaderboarddata"] as System.Collections.IList;
            psonLeaderDataStarList.Clear();
            // Star handler; it fills the star cache that OnPersionalFunBtn6 redraws within the 300
            // s window.
            RBJsonData.ReadPersionalDataByStar(new JsonTable(jsonLeaderDataList as List<object>), ref psonLeaderDataStarList);

            System.Collections.IList jsonPlayerDataList = responseJson["playerleader"] as System.Collections.IList;
            psonPlayerDataStarList.Clear();
            RBJsonData.ReadPlayerData(new JsonTable(jsonPlayerDataList as List<object>), ref psonPlayerDataStarList, RBJsonData.playerType.star);

            RemovePersionLeaderData(psonLeaderDataStarList);

            SetPersionDataByStar(psonLeaderDataStarList, psonPlayerDataStarList);
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// Activity caches, paired with TeamPowerTime by OnActFunBtn1.
    /// </summary>
    static List<RBPersionalData> ActLeaderDataList = new List<RBPersionalData>();
    static List<RBPlayerData> ActPlayerDataList = new List<RBPlayerData>();

    /// <summary>
    /// 取得轉盤積分排行
    /// </summary>
    /// <param name="msg"></param>
    private void OnGetActivityLeaderboardData(WebMsg msg)
    {
        GetActivityLeaderboardData ack = msg as GetActivityLeaderboardData;
        // Parses the roulette reply with the roulette readers, drops the player's own entry if it
        // ranks below 30 and draws with SetRouletteRank.
        if (ack._result)
        {
            CJsonValue responseJson = new CJsonValue(ack.resultJson);

            System.Collections.IList jsonLeaderDataList = responseJson["leaderboarddata"] as System.Collections.IList;
            ActLeaderDataList.Clear();
            RBJsonData.ReadPersionalDataByRoulete(new JsonTable(jsonLeaderDataList as List<object>), ref ActLeaderDataList);

            System.Collections.IList jsonPlayerDataList = responseJson["playerleader"] as System.Collections.IList;
            ActPlayerDataList.Clear();
            RBJsonData.ReadPlayerData(new JsonTable(jsonPlayerDataList as List<object>), ref ActPlayerDataList, RBJsonData.playerType.Roulete);

            RemovePersionLeaderData(ActLeaderDataList);

            SetRouletteRank(ActLeaderDataList, ActPlayerDataList);
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// Entry of PvpRankBattle.RBChallengeDic currently on screen, replaced by each GetChallengeDic
    /// call.
    /// </summary>
    List<RBChallengeData> getChallengeDicList;

    private void RemoveChallengeMyData()
    {
        RBChallengeData removeData = null;
        foreach (RBChallengeData item in getChallengeDicList)
        {
            // The threshold for the challenge board is 10, not the 30 used for the other boards,
            // so the player's own entry stays in the rows only while it is in the top 10.
            if (item.AccountID == long.Parse(GameApp.Instance.SelfData.AccountID) && item.Rank > 10)
            {
                removeData = item;
                break;
            }
        }
        if (removeData != null)
        {
            getChallengeDicList.Remove(removeData);
        }
    }

    private void GetChallengeDic(int index)
    {
        // Three outcomes: with no stored data, message 5120115 is shown; with an empty key, the
        // rows are destroyed, the scroll bar hidden and message 5066073 shown; otherwise the rows
        // for that key are drawn with the usual reuse-or-rebuild rule.
        getChallengeDicList = new List<RBChallengeData>();

        if (PvpRankBattle.RBChallengeDic.Count != 0)
        {
            getChallengeDicList = PvpRankBattle.RBChallengeDic[index];
            if (getChallengeDicList.Count != 0)
            {
                RemoveChallengeMyData();

                if (rankList.Count != getChallengeDicList.Count)
                {
                    DestoyItem(rankList);
                }
                if (rankList.Count != 0)
                {
                    for (int i = 0; i < getChallengeDicList.Count; i++)
                    {
                        RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                        rbrItem.ShowChallengeTenData(gameObject, getChallengeDicList[i]);
                    }
                }
                else
                {
                    for (int i = 0; i < getChallengeDicList.Count; i++)
                    {
                        RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                        rbrItem.ShowChallengeTenData(gameObject, getChallengeDicList[i]);
                        rankList.Add(rbrItem.gameObject);
                    }
                }

                if (rankList.Count != 0)
                {
                    ChallengeRankScrollView.SetActive(false);
                    StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
                }
                else
                {
                    StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
                }
            }
            else
            {
                // An empty board clears the rows and hides the scroll bar directly. No reveal
                // coroutine runs in this branch.
                DestoyItem(rankList);
                ChallengeRankScrollBar.gameObject.SetActive(false);
                UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5066073), MainUIGeneral.FormatString(5000014), null);
            }
        }
        else
        {
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5120115), MainUIGeneral.FormatString(5000014), null);
        }
    }

    /// <summary>
    /// Entry of PvpRankBattle.RBCrossPvpDic currently on screen, set by GetCrossPvpDic.
    /// </summary>
    List<RBCrossPvpData> getCrossPvpDicList;

    /// <summary>
    /// RemoveCrossPvpSelfData
    /// </summary>
    private void RemoveCrossPvpSelfData()
    {
        RBCrossPvpData removeData = null;
        foreach (RBCrossPvpData item in getCrossPvpDicList)
        {
            // Uses the same top-10 threshold as the challenge board.
            if (item.AccountID == long.Parse(GameApp.Instance.SelfData.AccountID) && item.Rank > 10)
            {
                removeData = item;
                break;
            }
        }
        if (removeData != null)
        {
            getCrossPvpDicList.Remove(removeData);
        }
    }

    /// <summary>
    /// GetCrossPvpDic
    /// </summary>
    /// <param name="index"></param>
    private void GetCrossPvpDic(int index)
    {
        // Cross-server counterpart of GetChallengeDic, with the same three outcomes and messages
        // but drawing through ShowCrossPvpTenData.
        getCrossPvpDicList = new List<RBCrossPvpData>();

        if (PvpRankBattle.RBCrossPvpDic.Count != 0)
        {
            getCrossPvpDicList = PvpRankBattle.RBCrossPvpDic[index];
            if (getCrossPvpDicList.Count != 0)
            {
                RemoveCrossPvpSelfData();

                if (rankList.Count != getCrossPvpDicList.Count)
                {
                    DestoyItem(rankList);
                }
                if (rankList != null && rankList.Count != 0)
                {
                    for (int i = 0; i < getCrossPvpDicList.Count; i++)
                    {
                        RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                        rbrItem.ShowCrossPvpTenData(gameObject, getCrossPvpDicList[i]);
                    }
                }
                else
                {
                    for (int i = 0; i < getCrossPvpDicList.Count; i++)
                    {
                        RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                        rbrItem.ShowCrossPvpTenData(gameObject, getCrossPvpDicList[i]);
                        rankList.Add(rbrItem.gameObject);
                    }
                }

                if (rankList.Count != 0)
                {
                    ChallengeRankScrollView.SetActive(false);
                    StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
                }
                else
                {
                    StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
                }
            }
            else
            {
                DestoyItem(rankList);
                ChallengeRankScrollBar.gameObject.SetActive(false);
                UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5066073), MainUIGeneral.FormatString(5000014), null);
            }
        }
        else
        {
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5120115), MainUIGeneral.FormatString(5000014), null);
        }
    }

    /// <summary>
    /// Called after the cross-server data has been stored or confirmed fresh. It opens key 1, fills
    /// the self row from RBcrossPvpSelfData or its none view, and removes the loading box; empty
    /// data gives message 5120115.
    /// </summary>
    private void SetCrossPvpLeaderboardData()
    {
        if (PvpRankBattle.RBCrossPvpDic.Count != 0)
        {
            OnCrossPvpFun1();
            SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
            if (PvpRankBattle.RBcrossPvpSelfData != null)
            {
                selfRbrItem.ShowCrossPvpTenData(gameObject, PvpRankBattle.RBcrossPvpSelfData);
            }
            else
            {
                selfRbrItem.ShowNoneChallengeTenData(gameObject);
            }

            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5120115), MainUIGeneral.FormatString(5000014), null);
            SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
            selfRbrItem.ShowNoneChallengeTenData(gameObject);
        }
    }

    /// <summary>
    /// Challenge counterpart: it opens key 1 and fills the self row from PvpRankBattle.MyData when
    /// the dictionary has data, or shows the error message and the none view.
    /// </summary>
    private void SetRankBattleRealTimeData()
    {
        if (PvpRankBattle.RBChallengeDic.Count != 0)
        {
            OnChallengeFun1();
            SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
            selfRbrItem.ShowChallengeTenData(gameObject, PvpRankBattle.MyData);

            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5120115), MainUIGeneral.FormatString(5000014), null);
            SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
            selfRbrItem.ShowNoneChallengeTenData(gameObject);
        }
    }

    /// <summary>
    /// Callback given to GetRankBattleRealTimeTen. It puts the panels on screen before drawing from
    /// the data that call has just stored.
    /// </summary>
    private void OnRankBattleRealTimeTen()
    {
        TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(500f, -330.5225f, 0f));
        TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(500f, -330.5225f, 0f));
        TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-500f, -310.5225f, 0f));

        SetRankBattleRealTimeData();
    }

    /// <param name="msg"></param>
    private void OnRankBattleLeaderBoardRealTimeForPersion(WebMsg msg)
    {
        rank_battle_leaderboard_realtime ack = msg as rank_battle_leaderboard_realtime;
        // The reply carries parallel lists, and row i takes element i of each. Row reuse is
        // decided by PlayerNameCardList's count, but the loops run over RankList's count, so the
        // lists must be the same length.
        if (ack._result)
        {
            TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(500f, -330.5225f, 0f));
            TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(500f, -330.5225f, 0f));
            TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-500f, -310.5225f, 0f));

            if (rankList.Count != ack.PlayerNameCardList.Count)
            {
                DestoyItem(rankList);
            }
            if (rankList != null && rankList.Count != 0)
            {
                for (int i = 0; i < ack.RankList.Count; i++)
                {
                    RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                    rbrItem.HidePurchase();
                    rbrItem.ShowChallenge();
                    rbrItem.parent = gameObject;
                    rbrItem.SetChallengePersionData(ack.PointList[i], ack.PlayerNameCardList[i], ack.PvpPowerList[i], ack.RankList[i], ack.LeaderList[i]);
                    rbrItem.ShowTypePowerPos();
                }
            }
            else
            {
                for (int i = 0; i < ack.RankList.Count; i++)
                {
                    RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                    rbrItem.HidePurchase();
                    rbrItem.ShowChallenge();
                    rbrItem.parent = gameObject;
                    rbrItem.SetChallengePersionData(ack.PointList[i], ack.PlayerNameCardList[i], ack.PvpPowerList[i], ack.RankList[i], ack.LeaderList[i]);
                    rbrItem.ShowTypePowerPos();
                    rankList.Add(rbrItem.gameObject);
                }
            }

            if (rankList.Count != 0)
            {
                ChallengeRankScrollView.SetActive(false);
                StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
            }
            else
            {
                StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
            }

            // The self row shows the player's own points and rank taken directly from the reply
            // fields.
            SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
            selfRbrItem.parent = gameObject;
            selfRbrItem.ShowChallenge();
            selfRbrItem.HidePurchase();
            selfRbrItem.SetChallengePersionData(ack._selfrankpoint, ack._selfrank);
            selfRbrItem.ShowTypePowerPos();
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// RunSetFunScrollValue
    /// </summary>
    /// <param name="wt"></param>
    IEnumerator RunSetFunScrollValue(float wt)
    {
        // Waits wt, then reactivates the sub-button list, re-enables its grid and scrolls it to
        // the top pivot.
        yield return new WaitForSeconds(wt);
        ChallengeFunScrollView.SetActive(true);
        ChallengeFunScrollView.GetComponent<UIGrid>().enabled = true;
        ChallengeFunScrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
        ChallengeFunScrollView.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Startcoroutine RunSetScrollValue
    /// </summary>
    /// <param name="wt"></param>
    /// <param name="scrollView"></param>
    /// <param name="scrollBar"></param>
    IEnumerator RunSetScrollValue(float wt, GameObject scrollView, GameObject scrollBar, GameObject targetUI)
    {
        // Most drawing paths end here or in RunSetZeroScrollValue, and both remove the loading
        // box. This one turns on the container, the scroll bar and the list, then re-enables the
        // grid and resets the list to the top.
        yield return new WaitForSeconds(wt);
        targetUI.SetActive(true);
        scrollBar.gameObject.SetActive(true);
        scrollView.gameObject.SetActive(true);
        scrollView.GetComponent<UIGrid>().enabled = true;
        scrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
        scrollView.GetComponent<UIScrollView>().ResetPosition();
        Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
    }

    /// <summary>
    /// Startcoroutine RunSetZeroScrollValue
    /// </summary>
    /// <param name="wt"></param>
    /// <param name="scrollView"></param>
    /// <param name="scrollBar"></param>
    /// <param name="targetUI"></param>
    IEnumerator RunSetZeroScrollValue(float wt, GameObject scrollView, GameObject scrollBar, GameObject targetUI)
    {
        // Empty-state reveal: it shows the container, resets the scroll bar value to 0 and hides
        // the bar because there is nothing to scroll.
        yield return new WaitForSeconds(wt);
        targetUI.SetActive(true);
        scrollBar.GetComponent<UIScrollBar>().value = 0f;
        scrollBar.gameObject.SetActive(false);
        Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
    }

    /// <param name="msg"></param>
    private void OnRankBattleLeaderBoardRealTimeForGuild(WebMsg msg)
    {
        rank_battle_leaderboard_realtime ack = msg as rank_battle_leaderboard_realtime;
        // Guild form of the realtime board, building rows from GuildList, PointList and RankList
        // at the same index, then showing the guild's own points and rank on the self row.
        if (ack._result)
        {
            if (rankList.Count != ack.GuildList.Count)
            {
                DestoyItem(rankList);
            }
            if (rankList != null && rankList.Count != 0)
            {
                for (int i = 0; i < ack.RankList.Count; i++)
                {
                    RankingBoardRankItem rbrItem = rankList[i].GetComponent<RankingBoardRankItem>();
                    rbrItem.ShowChallengeGuild();
                    rbrItem.SetChallengeGuildData(ack.GuildList[i], ack.PointList[i], ack.RankList[i]);
                    rbrItem.ShowTypePowerPos();
                    rankList.Add(rbrItem.gameObject);
                }
            }
            else
            {
                for (int i = 0; i < ack.GuildList.Count; i++)
                {
                    RankingBoardRankItem rbrItem = NGUITools.AddChild(ChallengeRankScrollView, itemPref).GetComponent<RankingBoardRankItem>();
                    rbrItem.ShowChallengeGuild();
                    rbrItem.SetChallengeGuildData(ack.GuildList[i], ack.PointList[i], ack.RankList[i]);
                    rbrItem.ShowTypePowerPos();
                    rankList.Add(rbrItem.gameObject);
                }
            }

            if (rankList.Count != 0)
            {
                ChallengeRankScrollView.SetActive(false);
                StartCoroutine(RunSetScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
            }
            else
            {
                StartCoroutine(RunSetZeroScrollValue(delayTime, ChallengeRankScrollView, ChallengeRankScrollBar, Challenge));
            }

            SelfRankingBoardRankItem selfRbrItem = SelfChallengeGO.GetComponent<SelfRankingBoardRankItem>();
            selfRbrItem.ShowChallengeGuild();
            selfRbrItem.HidePurchase();
            selfRbrItem.SetChallengeGuildData(ack._selfrankpoint, ack._selfrank);
            selfRbrItem.ShowTypePowerPos();
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// Every tab handler calls this first, so rows from the previous tab never stay under a new
    /// tab's sub-buttons.
    /// </summary>
    private void CloseUI()
    {
        Challenge.SetActive(false);
        DestoyItem(rankList);
    }

    /// <summary>
    /// DestoyItem
    /// </summary>
    /// <param name="targetList"></param>
    private void DestoyItem(List<GameObject> targetList)
    {
        // Handles a null or empty list, skips entries that are already destroyed and clears the
        // list afterwards. The count becomes 0 right away, which sends callers into their creation
        // branch, while the objects themselves go at the end of the frame.
        if (targetList != null && targetList.Count > 0)
        {
            foreach (GameObject item in targetList)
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
    /// Tab positions in the top bar, compared with m_iCamp. SetupAniTop reassigns them before
    /// CheckHaveGuild calls any tab handler, so the starting values here are only used until then.
    /// </summary>
    GameObject aniTop;
    int challengeTabKey;
    int guildTabKey = 1;
    int PvpTabKey = 2;
    int PersionalTabKey = 3;
    int ActivityTabKey = 4;
    int CrossPvpTabKey = 5;
    /// <summary>
    /// 擁有公會的話顯示的按鈕列表。
    /// </summary>
    private void SetAniTopHasGuild()
    {
        UIGeneralTopTitle aniTopTitle = null;
        // The labels, object names and callbacks are three parallel arrays with six entries each;
        // position i of each describes tab i.
        string[] tabName = new string[]
        {
            CommonData.Instance.TranslatedString(5066020),      //個人
            CommonData.Instance.TranslatedString(5066036),      //PVP
            CommonData.Instance.TranslatedString(5066029),      //公會
            CommonData.Instance.TranslatedString(5120609),      //討伐排行 //STR-5120609	文句言えず…。
            CommonData.Instance.TranslatedString(5066021),      //部隊
            CommonData.Instance.TranslatedString(5070054),      //部落間PVP
        };
        string[] tabString = new string[]
        {
            "PersionalTab", "PvpTab", "GuildTab", "ChallengeTab", "ActivityTab", "CrossPvpTab",
        };
        List<EventDelegate.Callback> tabCallback = new List<EventDelegate.Callback>()
        {
            new EventDelegate.Callback(OnPersional),//STR-5066020 個人
            new EventDelegate.Callback(OnPvp), //STR-5066036 PVP
            new EventDelegate.Callback(OnGuild), //STR-5066029 公會
            new EventDelegate.Callback(OnChallenge),//STR-5120609	討伐排行 //STR-5120609	文句言えず…。
            new EventDelegate.Callback(OnActivity),//STR-5066021 部隊
            new EventDelegate.Callback(OnCrossPvp),//STR - 5070054 跨服PVP
        };
        // The count passed to ShowTop is 6 when the CrossServerPvp game setting is on and 5 when
        // it is off; the arrays hold six entries either way. m_iCamp is passed as the last
        // argument.
        if (PlayerData.Instance.DBGameSettings.Get("CrossServerPvp", false))
        {
            aniTopTitle = UIGeneralTopTitle.ShowTop(
                panel,
                CommonData.Instance.TranslatedString(5000244),
                () => OnBackPage(),
                () => GotoMainPage(),
                tabName,
                tabString,
                tabCallback,
                6,
                m_iCamp);
        }
        else
        {
            aniTopTitle = UIGeneralTopTitle.ShowTop(
                panel,
                CommonData.Instance.TranslatedString(5000244),
                () => OnBackPage(),
                () => GotoMainPage(),
                tabName,
                tabString,
                tabCallback,
                5,
                m_iCamp);
        }
        aniTop = aniTopTitle.gameObject;
        aniTop.name = "Ani_Top";
        // These keys match the array positions above: personal 0, PVP 1, guild 2, challenge 3,
        // activity 4, cross-server 5.
        CrossPvpTabKey = 5;
        ActivityTabKey = 4;
        challengeTabKey = 3;
        guildTabKey = 2;
        PvpTabKey = 1;
        PersionalTabKey = 0;
    }

    /// <summary>
    /// 沒有公會的情况顯示的按鈕列表。
    /// </summary>
    private void SetupAniTopNoGuild()
    {
        UIGeneralTopTitle aniTopTitle = null;
        // Same as the guild layout with the guild tab removed, so each tab after PVP moves up one
        // position.
        string[] tabName = new string[]
        {
            CommonData.Instance.TranslatedString(5066020),      //個人
            CommonData.Instance.TranslatedString(5066036),      //PVP
            CommonData.Instance.TranslatedString(5120609),      //討伐排行 //STR-5120609	文句言えず…。
            CommonData.Instance.TranslatedString(5066021),      //部隊
            CommonData.Instance.TranslatedString(5070054)       //部落間PVP //STR - 5070054 跨服PVP
        };
        string[] tabString = new string[]
        {
            "PersionalTab", "PvpTab", "ChallengeTab", "ActivityTab", "CrossPvpTab",
        };
        List<EventDelegate.Callback> tabCallback = new List<EventDelegate.Callback>()
        {
            new EventDelegate.Callback(OnPersional),//STR-5066020 個人
            new EventDelegate.Callback(OnPvp), //STR-5066036 PVP
            new EventDelegate.Callback(OnChallenge),//STR-5120609	討伐排行 
            new EventDelegate.Callback(OnActivity),//STR-5066021 部隊
            new EventDelegate.Callback(OnCrossPvp),//STR - 5070054 跨服PVP
        };
        // The count passed is 5 with cross-server PVP enabled and 4 without, again one less than
        // in the guild layout.
        if (PlayerData.Instance.DBGameSettings.Get("CrossServerPvp", false))
        {
            aniTopTitle = UIGeneralTopTitle.ShowTop(
                panel,
                CommonData.Instance.TranslatedString(5000244),
                () => OnBackPage(),
                () => GotoMainPage(),
                tabName,
                tabString,
                tabCallback,
                5,
                m_iCamp);
        }
        else
        {
            aniTopTitle = UIGeneralTopTitle.ShowTop(
                panel,
                CommonData.Instance.TranslatedString(5000244),
                () => OnBackPage(),
                () => GotoMainPage(),
                tabName,
                tabString,
                tabCallback,
                4,
                m_iCamp);
        }

        aniTop = aniTopTitle.gameObject;
        aniTop.name = "Ani_Top";
        // Challenge is 2, activity 3 and cross-server 4 in this layout. guildTabKey is not
        // assigned here, and no guild tab exists to use it.
        CrossPvpTabKey = 4;
        ActivityTabKey = 3;
        challengeTabKey = 2;
        PvpTabKey = 1;
        PersionalTabKey = 0;
    }

    /// <summary>
    /// SetupAniTop
    /// </summary>
    private void SetupAniTop()
    {
        // Depends on hasGuild, so it must run after CheckHaveGuild has set that field; Show also
        // calls it when returning to a page that is already built.
        if (hasGuild)
        {
            SetAniTopHasGuild();
        }
        else
        {
            SetupAniTopNoGuild();
        }
    }

    /// <summary>
    /// 點選個人tab。
    /// </summary>
    private void OnPersional()
    {
        // Rebuilds only when another tab was active or no rows exist. For example, with m_iCamp 0
        // and ten rows, clicking the personal tab again does nothing; with no rows it reloads.
        if (m_iCamp != PersionalTabKey || rankList == null || rankList.Count <= 0)
        {
            CloseUI();
            m_iCamp = PersionalTabKey;
            aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(PersionalTabKey);
            Challenge.SetActive(true);

            // The name list and callbacks must be filled before SetupChallengeFunItems, which
            // counts the names, and before MakeFunItems, which binds them to the new buttons.
            SetupInitPersionalNameList();
            SetupInitPersionalFunItemsCallback();
            SetupChallengeFunItems();

            MakeFunItems(challengeFunNameList, challengeFunMsg);
            OnPersionalFunBtn1();
        }
    }

    /// <summary>
    /// 點選PVPtab。
    /// </summary>
    private void OnPvp()
    {
        if (m_iCamp != PvpTabKey || rankList == null || rankList.Count <= 0)
        {
            CloseUI();

            m_iCamp = PvpTabKey;
            aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(PvpTabKey);
            Challenge.SetActive(true);

            SetupInitPvpNameList();
            SetupInitPvpFunItemsCallback();
            SetupChallengeFunItems();

            MakeFunItems(challengeFunNameList, challengeFunMsg);

            // Opens the first PVP board that is switched on. With both off, a not-open message
            // appears and the self row is still filled from GetData.
            if (!GameApp.Instance.SelfData.Flags.Contains("pvpOneByOneOff"))
            {
                OnPvpFunBtn1();
            }
            else if (!GameApp.Instance.SelfData.Flags.Contains("pvpMoneyMoneyOff"))
            {
                OnPvpFunBtn3();
            }
            else
            {
                //STR-5000382	此功能未開放。請等待下次功能開放。  
                //STR - 5000014	確認
                UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5000382), MainUIGeneral.FormatString(5000014), null);
                ShowSelfRankItemUseGetData();
            }
        }
    }

    /// <summary>
    /// 點選公會tab。
    /// </summary>
    private void OnGuild()
    {
        // Guild tab: the guild sub-buttons are built, and OnGuildFunBtn1 opens the power board,
        // which does nothing without a guild.
        if (m_iCamp != guildTabKey || rankList == null || rankList.Count <= 0)
        {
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
    }

    /// <summary>
    /// 討伐排行
    /// </summary>
    private void OnChallenge()
    {
        if (m_iCamp != challengeTabKey || rankList == null || rankList.Count <= 0)
        {
            CloseUI();
            m_iCamp = challengeTabKey;
            aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(challengeTabKey);
            Challenge.SetActive(true);
            // Pages opened from the realtime screen skip the loading box.
            if (PageType != FromType.RealTime)
            {
                Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
            }

            SetupInitChallengeNameList();
            SetupInitChallengeFunItemsCallback();
            SetupChallengeFunItems();

            MakeFunItems(challengeFunNameList, challengeFunMsg);

            DateTime nowTime = System.DateTime.Now;
            // The challenge data lives in PvpRankBattle.RBChallengeDic rather than this class. The
            // timestamp decides between a new GetRankBattleRealTimeTen call, answered by
            // OnRankBattleRealTimeTen, and an immediate redraw.
            if (PvpRankBattle.RBChallengeDic.Count == 0)
            {
                ChallengeTime = nowTime;
                PvpRankBattle.GetRankBattleRealTimeTen(0, OnRankBattleRealTimeTen);
            }
            else
            {
                System.TimeSpan checkTime = new TimeSpan(nowTime.Ticks - ChallengeTime.Ticks);
                if (checkTime.TotalSeconds >= UpdateCheckTime)
                {
                    ChallengeTime = nowTime;
                    PvpRankBattle.GetRankBattleRealTimeTen(0, OnRankBattleRealTimeTen);
                }
                else
                {
                    SetRankBattleRealTimeData();
                }
            }
        }
    }

    /// <summary>
    /// 活動
    /// </summary>
    private void OnActivity()
    {
        // Activity tab: builds its single sub-button and opens the roulette board through
        // OnActFunBtn1, which applies the 300 s cache rule.
        if (m_iCamp != ActivityTabKey || rankList == null || rankList.Count <= 0)
        {
            CloseUI();

            m_iCamp = ActivityTabKey;
            aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(ActivityTabKey);
            Challenge.SetActive(true);

            SetupInitActNameList();
            SetupInitActFunItemsCallback();
            SetupChallengeFunItems();

            MakeFunItems(challengeFunNameList, challengeFunMsg);
            OnActFunBtn1();
        }
    }

    /// <summary>
    /// 點選跨服PVP
    /// </summary>
    private void OnCrossPvp()
    {
        // Pages opened from the cross-server screen skip the loading box. The freshness check
        // reuses ChallengeTime, which the challenge tab also writes.
        if (m_iCamp != CrossPvpTabKey || rankList == null || rankList.Count <= 0)
        {
            CloseUI();
            m_iCamp = CrossPvpTabKey;
            aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(CrossPvpTabKey);
            Challenge.SetActive(true);
            if (PageType != FromType.CrossPvp)
            {
                Main.Instance.ShowUILoadingBox("RankingBoardHomePage");
            }

            SetupInitCrossPvpNameList();
            SetupInitCrossPvpFunItemsCallback();
            SetupChallengeFunItems();

            MakeFunItems(challengeFunNameList, challengeFunMsg);

            DateTime nowTime = System.DateTime.Now;
            if (PvpRankBattle.RBCrossPvpDic.Count == 0)
            {
                ChallengeTime = nowTime;
                // The reply goes to OnCrossPvpLeaderboardData through the cross-server listener
                // slot, which is assigned before the request.
                GameApp.Instance.MsgHandler.Listener.OnCrossPvpLeaderboard = (WebMsg msg) => OnCrossPvpLeaderboardData(msg);
                GameApp.Instance.MsgHandler.cross_pvp_get_leaderboard_data();
            }
            else
            {
                System.TimeSpan checkTime = new TimeSpan(nowTime.Ticks - ChallengeTime.Ticks);
                if (checkTime.TotalSeconds >= UpdateCheckTime)
                {
                    ChallengeTime = nowTime;
                    GameApp.Instance.MsgHandler.Listener.OnCrossPvpLeaderboard = (WebMsg msg) => OnCrossPvpLeaderboardData(msg);
                    GameApp.Instance.MsgHandler.cross_pvp_get_leaderboard_data();
                }
                else
                {
                    SetCrossPvpLeaderboardData();
                }
            }
        }
    }

    /// <summary>
    /// OnCrossPvpLeaderboardData
    /// </summary>
    /// <param name="msg"></param>
    private void OnCrossPvpLeaderboardData(WebMsg msg)
    {
        cross_pvp_get_leaderboard_data ack = msg as cross_pvp_get_leaderboard_data;
        if (ack._result)
        {
            // The reply is stored in PvpRankBattle before drawing, so later visits within five
            // minutes draw from that store. On a failed reply nothing is drawn and only the
            // loading box is removed.
            PvpRankBattle.SetCrossPvpLeaderboard(ack._self_data, ack._leaderboard_data);
            TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(500f, -330.5225f, 0f));
            TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(500f, -330.5225f, 0f));
            TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-500f, -310.5225f, 0f));
            SetCrossPvpLeaderboardData();
        }
        else
        {
            Main.Instance.RemoveUILoadingBox("RankingBoardHomePage");
        }
    }

    /// <summary>
    /// 回到主畫面。
    /// </summary>
    private void GotoMainPage()
    {
        // Slides the panels to x 1600 and -1024, and the side buttons to half the screen width on
        // each side, so with a 1280 wide screen they end at -640 and 640. LeavePage runs after
        // 0.22 s, just after the 0.2 s tweens end.
        TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(1600f, -330.5225f, 0f));
        TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(1600f, -330.5225f, 0f));
        TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-1024f, -310.5225f, 0f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024f, 0f, 0f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));

        Invoke("LeavePage", 0.22f);
    }

    private void LeavePage()
    {
        // Tears down the page content, advances the course step, then clears the page stack down
        // to the root and pushes the main page.
        FakeHiding();
        m_iCamp = 0;
        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    private void OnBackPage()
    {
        // IsClickBtn blocks repeated taps. It is set to true here, BtnClickCD is called, and this
        // method never resets it.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(1600f, -330.5225f, 0f));
            TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(1600f, -330.5225f, 0f));
            TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-1024f, -310.5225f, 0f));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024f, 0f, 0f));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            // After the same slide-out as GotoMainPage and a sound, OnLeave runs after 0.22 s.
            Invoke("OnLeave", 0.22f);
        }
    }

    private void OnLeave()
    {
        FakeHiding();
        // Home goes to the main page; OneByOne, Activity and CrossPvp pop one page; any other
        // value, which is RealTime, goes to the root and pushes RealTimePage.
        if (PageType == FromType.Home)
        {
            manager.PopPagesTo(0);
            manager.PushPage("MainPage");
        }
        else if (PageType == FromType.OneByOne)
        {
            manager.PopPage();
        }
        else if (PageType == FromType.Activity)
        {
            manager.PopPage();
        }
        else if (PageType == FromType.CrossPvp)
        {
            manager.PopPage();
        }
        else
        {
            manager.PopPagesTo(0);
            manager.PushPage("RealTimePage");
        }
    }

    private List<Card> GetSurpassSelectorList()
    {
        // For each surpass info ID, it takes the first album card whose InfoID rounded down to
        // hundreds matches; InfoID 123456 becomes 123400. Without a match it builds a default card
        // from that entry's fragment ID, and null results are skipped.
        List<Card> cardList = new List<Card>();
        List<Card> alreadyList = new List<Card>();

        alreadyList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        var SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        for (int i = 0; i < SurpassCardList.Count; i++)
        {
            // The lambda uses i inside the same loop pass, because FirstOrDefault runs at once, so
            // each pass compares against its own ID.
            var li = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault((item) => SurpassCardList[i] == (item.InfoID / 100) * 100);
            li = li ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID);
            if (li != null)
            {
                cardList.Add(li);
            }
        }
        return cardList;
    }

    public List<Card> GetGeneralList()
    {
        // Rebuilds the field on every call and leaves out fragment cards. Sorting happens only
        // while sortType is 0.
        GeneralList = new List<Card>();
        foreach (Card item in GetSurpassSelectorList())
        {
            if (item.Info.Type != CardType.Fragment)
            {
                GeneralList.Add(item);
            }
        }
        if (sortType == 0)
        {
            GeneralList.Sort((Card x, Card y) =>
            {
                return LevelGeneralSort(x, y);
            });
        }
        return GeneralList;
    }

    private int LevelGeneralSort(Card x, Card y)
    {
        // Sorts in descending order: for levels 40 and 50 with x at 40, y - x is 10, so x goes
        // after y. Equal levels compare quality, then star, in the same direction.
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

    private Card FindSelfCardInCardAlbum(List<Card> cList)
    {
        // Returns the first card whose InfoID equals TargetInfoId, or null, which is passed as is
        // to DisplayCardInfo.
        Card checkCard = null;
        foreach (Card item in cList)
        {
            if (item.InfoID == TargetInfoId)
            {
                checkCard = item;
                break;
            }
        }
        return checkCard;
    }

    public int TargetInfoId;
    List<Card> GeneralList;
    private int sortType;

    /// <param name="src"></param>
    public void OnCardBtnClick(GameObject src)
    {
        #region Temple
        // The clicked card's third ancestor must hold the row component. The top bar is destroyed
        // before the card page is pushed, and the rank UI is hidden five frames later.
        RankingBoardRankItem targetGo = src.transform.parent.transform.parent.transform.parent.GetComponent<RankingBoardRankItem>();

        Destroy(aniTop);
        UIPageManager.UIPage upage = (Main.Instance.PageManager.PushPage("UICardInfoPage"));
        upage.GetComponent<UICardInfoPage>().FriendCardInfo(targetGo.AccountId.ToString(), src.GetComponent<CardButton>().ButtonCard);
        CDaemon.CallAfterFrames(5, () => HideUI());
        #endregion
    }

    /// <summary>
    /// OnSelfCardBtnClick
    /// </summary>
    /// <param name="src"></param>
    public void OnSelfCardBtnClick(GameObject src)
    {
        // int.Parse throws when the button's id is not numeric. TargetInfoId must be set before
        // GetGeneralList and FindSelfCardInCardAlbum, which look it up.
        TargetInfoId = int.Parse(src.GetComponent<CardButton>().id);
        Destroy(aniTop);
        UICardInfoPage cardPage = (Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage);
        List<Card> Clist = GetGeneralList();
        cardPage.SetCardList(Clist);
        cardPage.DisplayCardInfo(FindSelfCardInCardAlbum(Clist), true, true, null);
        CDaemon.CallAfterFrames(5, () => HideUI());
    }
    /// <summary>
    /// Hides the list container and self row while the card info page is on top. ShowUI reverses it
    /// when Show runs again with the panel still present.
    /// </summary>
    private void HideUI()
    {
        Challenge.SetActive(false);
        SelfChallengeGO.SetActive(false);
    }

    private void ShowUI()
    {
        // Each case activates the same container, so the active tab does not change what is shown.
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
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();

        waitTime = 0;
        StopRefresh = false;
        targetPage = p;
        // A panel that still exists means the page is coming back from the card page; the
        // destroyed top bar is rebuilt and the hidden UI shown, with no new requests.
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

        SetupUIWidgets(targetPage.PagePanel.gameObject);

        // This loading box stays until a board is drawn or a reply fails, whichever happens first
        // on the path that CheckHaveGuild opens.
        Main.Instance.ShowUILoadingBox("RankingBoardHomePage");

        TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(500f, -330.5225f, 0f));
        TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(500f, -330.5225f, 0f));
        TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-500f, -310.5225f, 0f));

        // Waits 0.25 s, just longer than the 0.2 s panel tweens, before starting the guild check.
        StartCoroutine(RunTabFun(0.25f));
    }

    /// <summary>
    /// CheckHaveGuild
    /// </summary>
    /// <param name="msg"></param>
    private void CheckHaveGuild(WebMsg msg)
    {
        // The server result sets hasGuild, and SetNoneGuild can still force it to false. The old
        // rows are cleared and the tab bar is built before any tab handler runs.
        IsHaveGuild ack = msg as IsHaveGuild;
        if (ack._result)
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

        TweenPosition.Begin(ChallengeSelfRanking, 0.2f, new Vector3(500f, -330.5225f, 0f));
        TweenPosition.Begin(ChallengeRankItem, 0.2f, new Vector3(500f, -330.5225f, 0f));
        TweenPosition.Begin(ChallengeFunItem, 0.2f, new Vector3(-500f, -310.5225f, 0f));
        CloseUI();
        SetupAniTop();
        if (hasGuild)
        {
            // With a guild, cases 0 to 4 match the tab keys. Key 0 and the default case go by
            // PageType, and the cross-server key 5 falls to the default case.
            switch (m_iCamp)
            {
                case 0:
                    if (RankingBoardHomePage.PageType == RankingBoardHomePage.FromType.RealTime)
                    {
                        OnChallenge();
                    }
                    else if (RankingBoardHomePage.PageType == RankingBoardHomePage.FromType.OneByOne)
                    {
                        OnPvp();
                    }
                    else if (RankingBoardHomePage.PageType == RankingBoardHomePage.FromType.Activity)
                    {
                        OnActivity();
                    }
                    else
                    {
                        OnPersional();
                    }
                    break;
                case 1:
                    OnPvp();
                    break;
                case 2:
                    OnGuild();
                    break;
                case 3:
                    OnChallenge();
                    break;
                case 4:
                    OnActivity();
                    break;
                default:
                    if (RankingBoardHomePage.PageType == RankingBoardHomePage.FromType.RealTime)
                    {
                        OnChallenge();
                    }
                    else if (RankingBoardHomePage.PageType == RankingBoardHomePage.FromType.OneByOne)
                    {
                        OnPvp();
                    }
                    else
                    {
                        OnPersional();
                    }
                    break;
            }
        }
        else
        {
            // Without a guild, only keys 0 to 2 have their own cases; activity and cross-server
            // keys fall to the default case, which opens challenge, PVP or personal by PageType.
            switch (m_iCamp)
            {
                case 0:
                    if (RankingBoardHomePage.PageType == RankingBoardHomePage.FromType.RealTime)
                    {
                        OnChallenge();
                    }
                    else if (RankingBoardHomePage.PageType == RankingBoardHomePage.FromType.OneByOne)
                    {
                        OnPvp();
                    }
                    else if (RankingBoardHomePage.PageType == RankingBoardHomePage.FromType.Activity)
                    {
                        OnActivity();
                    }
                    else
                    {
                        OnPersional();
                    }
                    break;
                case 1:
                    OnPvp();
                    break;
                case 2:
                    OnChallenge();
                    break;
                default:
                    if (RankingBoardHomePage.PageType == RankingBoardHomePage.FromType.RealTime)
                    {
                        OnChallenge();
                    }
                    else if (RankingBoardHomePage.PageType == RankingBoardHomePage.FromType.OneByOne)
                    {
                        OnPvp();
                    }
                    else
                    {
                        OnPersional();
                    }
                    break;
            }
        }
    }

    private IEnumerator RunTabFun(float wt)
    {
        yield return new WaitForSeconds(wt);
        // The listener is set before the request so the reply is routed to CheckHaveGuild.
        GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = (WebMsg msg) => CheckHaveGuild(msg);
        GameApp.Instance.MsgHandler.IsHaveGuild();
    }

    /// <summary>
    /// FakeHiding
    /// </summary>
    private void FakeHiding()
    {
        // Resets the tab, stops refresh, destroys sub-buttons, rows and the panel, then nulls
        // panel. Destroy is deferred, and nulling the field lets a Show in the same frame see no
        // panel and rebuild.
        m_iCamp = 0;
        StopRefresh = true;
        DestoyItem(funList);
        DestoyItem(rankList);
        Destroy(panel);
        CleanPart();
    }

    public override void Hide()
    {
        // DestroyImmediate removes the panel and everything under it in this frame, unlike the
        // deferred Destroy in FakeHiding.
        DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get
        {
            // Message boxes use this as their parent. It throws if panel is null or destroyed, so
            // it is only valid between Show and teardown.
            return panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        // Stored for LeavePage and OnLeave, which pop and push pages through it.
        this.manager = manager;
    }

    public override string Name
    {
        get
        {
            // The same text is used as the key for every ShowUILoadingBox and RemoveUILoadingBox
            // call on this page.
            return "RankingBoardHomePage"; ;
        }
    }

    float waitTime;
    bool StopRefresh;

    // Update is called once per frame
    void Update()
    {
    }

    void Awake()
    {
    }

    void Start()
    {
        waitTime = 0f;
    }

    void CleanPart()
    {
        // Clearing the reference makes the plain null test in Show true even before a deferred
        // Destroy has finished.
        panel = null;
    }

    void CleanUp()
    {
        CleanPart();
        panel = null;
    }
}
