/*
 * Drives one guild challenge (level group) card. setItem loads a LevelGroupInfo and shows either
 * the progress panel or the unlock panel, depending on whether MsgHandler.challengeOpenDic holds
 * the group's ID. All three buttons share one click handler that branches on the sender. The main
 * button enters battle or, at 100%, offers a reset; the info button shows drops; the unlock button
 * offers to open the group. Only the master or vice president can confirm a spend of guild
 * ActivityPoint. A confirmed action registers its reply handler on MsgHandler before it sends the
 * request, and that handler deducts the points and refreshes this card and the parent
 * GuildMainPage.
 */
using Game;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GuildChallengeItem : MonoBehaviour {
    #region 資源
    public GameObject CardButtonPref;

    [SerializeField]
    GameObject usePanel;
    [SerializeField]
    GameObject needPanel;

    [SerializeField]
    UILabel useGuildName;
    [SerializeField]
    UILabel needGuildName;
    [SerializeField]
    UILabel guildUseProcess;
    [SerializeField]
    UILabel guildNeedProcess;
    [SerializeField]
    UISprite guildBar;
    [SerializeField]
    UISprite guildBGBar;

    [SerializeField]
    GameObject ProcessBar;
    [SerializeField]
    GameObject btn;
    [SerializeField]
    UILabel btnName;
    [SerializeField]
    GameObject infoBtn;
    [SerializeField]
    UILabel infoBtnName;
    [SerializeField]
    GameObject unLockBtn;
    [SerializeField]
    UILabel unLockBtnName;

    /// <summary>
    /// Expected to carry a GuildMainPage; every dialog, page switch and refresh reaches it through
    /// GetComponent.
    /// </summary>
    public GameObject parent;
    public GameObject CardPos;
    [SerializeField]
    GameObject Card;

    //旗子圖案
    public UITexture FlagUP;
    public UITexture FlagMID;
    public UITexture FlagDOWN;

    /// <summary>
    /// Handed to BattleRoundPage.GuildLevelID when this card enters battle.
    /// </summary>
    public int OpenId;
    /// <summary>
    /// Passed to the drop-info box opened by the info button.
    /// </summary>
    public int GroupLevelID;
    public UILabel UnLockActivityPoint;
    #endregion

    #region 私人變數
    string catagory = "GuildMainPage";
    Game.LevelGroupInfo data;
    /// <summary>
    /// Replaced by the list stored in MsgHandler.levelDataDic for this group when CheckPercent
    /// finds one.
    /// </summary>
    List<LevelData> levelDataList = new List<LevelData>();
    int PushPos = 0;
    /// <summary>
    /// Counts the group's levels whose StartCount is 1; CheckPercent adds to it.
    /// </summary>
    int ClearPos = 0;
    public int percent;//進度%比
    /// <summary>
    /// Set only by SetBar, and true only at exactly 100%; it decides whether the main button offers
    /// a reset or tries to enter.
    /// </summary>
    bool canReset = false;
    int resetPoint = 0;//會長的重置指定副本所需的貢獻點
    int unlockPoint = 0;//會長的指定副本解鎖所需的貢獻點
    /// <summary>
    /// Kept so the reply handler deducts the same gold amount that was sent in the request.
    /// </summary>
    int needMoney = 0;//砸多少錢
    #endregion

    //============================
    //函式
    //============================
    void Start() {
        // All three buttons share OnBtnClick and tell themselves apart by sender, so each one must
        // be set up here.
        SetupBtn(btn, "Interaction");
        SetupBtn(infoBtn, "Interaction");
        SetupBtn(unLockBtn, "Interaction");

        SetupInfo();
    }

    /// <summary>
    /// Fixed texts only; the main button's label is set later by SetBar, because it depends on
    /// progress.
    /// </summary>
    void SetupInfo() {
        guildNeedProcess.text = CommonData.Instance.TranslatedString(5061114);
        unLockBtnName.text = CommonData.Instance.TranslatedString(5061036);
        infoBtnName.text = CommonData.Instance.TranslatedString(5061138);

        UnLockActivityPoint.enabled = false;
    }

    /// <summary>
    /// Hides both panels so that callers can then show exactly one.
    /// </summary>
    void CloseUI() {
        usePanel.SetActive(false);
        needPanel.SetActive(false);
    }
    void Update() {

    }

    /// <summary>
    /// Turns cleared levels into a whole percent. For example, 3 of 4 levels with StartCount 1
    /// gives 75, and 2 of 3 gives 66.67, which is truncated to 66.
    /// </summary>
    void CheckPercent() {
        if (GameApp.Instance.MsgHandler.levelDataDic.ContainsKey(data.m_ID)) {
            if (GameApp.Instance.MsgHandler.levelDataDic.TryGetValue(data.m_ID, out levelDataList)) {
                if (levelDataList.Count != 0) {
                    foreach (LevelData lvdata in levelDataList) {
                        if (lvdata.StartCount == 1) {
                            ClearPos += 1;
                        }
                    }
                }
            }

        }

        // The cast to float keeps the division from being an integer division, which would give 0
        // until every level is cleared.
        float f = ((ClearPos / (float)data.m_Levels.Count) * 100);
        percent = (int)f;
    }

    /// <summary>
    /// Must run before any click, since the click branches read data, unlockPoint and the group ID.
    /// </summary>
    public void setItem(Game.LevelGroupInfo setData) {
        CloseUI();
        data = setData;

        useGuildName.text = data.Name;
        needGuildName.text = data.Name;


        //挑戰開啟字典有相對應的副本ID就代表要出啟動程序(進度條)
        if(GameApp.Instance.MsgHandler.challengeOpenDic.Count != 0)
        {
            if(GameApp.Instance.MsgHandler.challengeOpenDic.ContainsKey(data.m_ID))
            {
                // Progress is computed only for groups that are already open; closed groups show
                // the unlock panel without it.
                CheckPercent();
                SetStart(percent);
                usePanel.SetActive(true);
            }
            else //沒有就出現開始程序按鈕
            {
                needPanel.SetActive(true);
            }
        }
        else
        {
            needPanel.SetActive(true);
        }

        // The unlock cost for this group ID is read from the limit-reward table and later checked
        // against guild ActivityPoint.
        unlockPoint = CommonData.Instance.GuildInstanceLimitRewardTable.Data[data.m_ID].m_UnlockPoint;

        // The three flag layers are loaded from "Texture/UI/" plus the paths held in guild data.
        FlagUP.mainTexture = Resources.Load("Texture/UI/" + GameApp.Instance.SelfData.GuildData.GetFlagUP) as Texture2D;
        FlagMID.mainTexture = Resources.Load("Texture/UI/" + GameApp.Instance.SelfData.GuildData.GetFlagMID) as Texture2D;
        FlagDOWN.mainTexture = Resources.Load("Texture/UI/" + GameApp.Instance.SelfData.GuildData.GetFlagDOWN) as Texture2D;
    }

    /// <summary>
    /// Switches to the progress panel and draws the bar; used both on first display and after a
    /// start or reset succeeds.
    /// </summary>
    public void SetStart(int percent) {
        CloseUI();
        usePanel.SetActive(true);
        SetBar(percent);
    }

    void SetBar(int percent) {
        // A value outside 0 to 100 leaves the label, bar and canReset as they were.
        if (percent < 0 || percent > 100) {
            return;
        }

        if (percent == 100) {
            btnName.text = CommonData.Instance.TranslatedString(5061035);
            canReset = true;
        }
        else {
            btnName.text = CommonData.Instance.TranslatedString(5061033);
            canReset = false;
        }

        guildUseProcess.text = percent.ToString() + " / 100";
        // The bar is scaled along x only, so a percent of 75 gives a scale of 0.75 of the sprite's
        // full width.
        guildBar.transform.localScale = new Vector3(0.01f * percent, 1, 1);
    }

    /// <summary>
    /// If a card is attached, its CardButton is pointed at the parent's "OnChallengeBtnClick".
    /// </summary>
    public void RunChangeCardBtnMessage() {
        if (Card != null) {
            Card.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnChallengeBtnClick");
        }
    }

    void SetupBtn(GameObject button, string courseNumber) {
        UIButton btn = button.GetComponent<UIButton>();
        // Clearing first means that calling this again replaces the click handler instead of
        // adding a second one.
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClick);

        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void OnBtnClick() {
        // UIButton.current is the button whose onClick is firing, which gives the sender that
        // OnBtnClicked branches on.
        GameObject button = UIButton.current.gameObject;
        OnBtnClicked(button);
    }

    public void OnBtnClicked(GameObject src) {
        // Clicks are ignored while SelfData.IsClickBtn is set; the flag is raised here, and
        // Main.BtnClickCD is called right after.
        if (!GameApp.Instance.SelfData.IsClickBtn) {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

            if (src == btn)
            {
                // The group built from SelfData.LevelGroupID only contributes the Enabled status,
                // because its Info is replaced by this card's data on the next line.
                Main.Instance.CurrentLevelGroup = new LevelGroup() { Info = CommonData.Instance.LevelGroupTable.GetInfo(GameApp.Instance.SelfData.LevelGroupID), Status = LevelStatus.Enabled };

                Main.Instance.CurrentLevelGroup.Info = data;

                if(canReset)
                {
                    //先查看有沒有餘額可以可以重置
                    resetPoint = CommonData.Instance.GuildInstanceLimitRewardTable.Data[data.m_ID].m_ResetPoint;

                    //如果是會長與副會長
                    if (GameApp.Instance.SelfData.GuildData.IsMaster || GameApp.Instance.SelfData.GuildData.IsVicePresident)
                    {
                        // Only an officer with enough points gets a confirm box. Its confirm
                        // callback registers OnResetLevelGroup before it sends ResetLevelGroup, so
                        // the reply lands on this card.
                        if(GameApp.Instance.SelfData.GuildData.ActivityPoint >= resetPoint)
                        {
                            UIMessageBox.Show(
                                                parent.GetComponent<GuildMainPage>().PagePanel
                                                , CommonData.Instance.TranslatedString(5000031)
                                                , string.Format(MainUIGeneral.FormatString(5061102), useGuildName.text.ToString(), resetPoint, GameApp.Instance.SelfData.GuildData.ActivityPoint)
                                                , CommonData.Instance.TranslatedString(5000660), delegate {
                                                    GameApp.Instance.MsgHandler.Listener.OnResetLevelGroup = OnResetLevelGroup;
                                                    GameApp.Instance.MsgHandler.ResetLevelGroup(Main.Instance.CurrentLevelGroup.Info.m_ID);
                                                }
                                                , CommonData.Instance.TranslatedString(5000661), delegate {

                                                }
                                 );

                        }
                        else
                        {
                            // An officer without enough points is told the required reset cost,
                            // and nothing is sent.
                            UIMessageBox.Show(
                                                parent.GetComponent<GuildMainPage>().PagePanel
                                                , CommonData.Instance.TranslatedString(5000031)
                                                , string.Format(MainUIGeneral.FormatString(5061128), resetPoint)
                                                , CommonData.Instance.TranslatedString(5000014), null
                                 );
                        }
                    }
                    //如果是一般公會成員
                    else
                    {
                        // A member who is not an officer only ever gets a message, with different
                        // text depending on whether the guild's points would cover the reset; no
                        // request is sent.
                        if(GameApp.Instance.SelfData.GuildData.ActivityPoint >= resetPoint)
                        {
                            UIMessageBox.Show(
                                                  parent.GetComponent<GuildMainPage>().PagePanel
                                                , CommonData.Instance.TranslatedString(5000031)
                                                , string.Format(MainUIGeneral.FormatString(5061137), resetPoint)
                                                , CommonData.Instance.TranslatedString(5000014), null
                                 );
                        }
                        else
                        {
                            UIMessageBox.Show(
                                                parent.GetComponent<GuildMainPage>().PagePanel
                                                , CommonData.Instance.TranslatedString(5000031)
                                                , string.Format(MainUIGeneral.FormatString(5061134), resetPoint)
                                                , CommonData.Instance.TranslatedString(5000014), null
                                 );
                        }
                    }

                }
                else
                {
                    #region 檢察解鎖符合條件
                    // With no parent there is nowhere to show dialogs or switch pages, so the
                    // click does nothing beyond the click gate.
                    if (parent != null) {
                        EnterLevelResult result;
                        // EnterLevelGroupCheck fills in result; any result other than OK plays the
                        // lock sound and explains which requirement is missing.
                        PlayerData.Instance.EnterLevelGroupCheck(Main.Instance.CurrentLevelGroup.Info, out result);
                        if (result != EnterLevelResult.OK) {
                            GameAudioManager.PlaySound("Sound/UI/UI_lock");
                            UIMessageBoxInfo info = new UIMessageBoxInfo();
                            info.title = CommonData.Instance.TranslatedString(5000031);
                            info.infomation = CommonData.Instance.TranslatedString(5020102);

                            // The prerequisite group is looked up through this group's
                            // m_ConditionValue.
                            LevelGroupInfo group = CommonData.Instance.LevelGroupTable.GetInfo(Main.Instance.CurrentLevelGroup.Info.m_ConditionValue);
                            // If the prerequisite group is missing, the generic text stays. If it
                            // exists with m_GroupOpenID 0, the text is built from its type name,
                            // camp text, name and last level's name; for example, m_Camp 2 picks
                            // text 5000304. Otherwise its own open-text ID is used.
                            if (group == null || group.m_GroupOpenID == 0) {
                                if (group != null) {
                                    info.infomation = string.Format(
                                        MainUIGeneral.FormatString(5000383),
                                        group.TypeName,
                                        CommonData.Text(5000302 + group.m_Camp),
                                        group.Name,
                                        group.m_Levels.Last().Name
                                        );

                                }
                            }
                            else {
                                info.infomation = CommonData.Instance.TranslatedString(group.m_GroupOpenID);
                            }

                            info.okString = CommonData.Instance.TranslatedString(5000014);
                            // A single null action means the OK button only closes the box.
                            UIMessageBox.Show(info, parent.GetComponent<GuildMainPage>().PagePanel, new System.Action[] { null });
                            return;
                        }
                        else {
                            #region 進入副本
                            {
                                RunBattleRoundPage();
                                return;
                            }
                            #endregion
                        }
                    }
                    #endregion

                }

            }

            else if(src == infoBtn)
            {
                // Drop info comes from the parent page's guildChallengeRoundDic together with
                // GroupLevelID; both dialog actions do nothing.
                GuildMainPage gPage = parent.GetComponent<GuildMainPage>();
                UIPanel uiPanel = gPage.PagePanel;
                UIMessageBoxInfo info = new UIMessageBoxInfo();

                info.title = data.Name + "  " + CommonData.Instance.TranslatedString(5061082);
                info.okString = CommonData.Instance.TranslatedString(5001259);

                Dictionary<int, RoundInfo> dic = gPage.guildChallengeRoundDic;

                #region 顯示掉落訊息
                UIMessageBox.ShowGuildDropInfo(
                              info
                            , GroupLevelID
                            , uiPanel
                            , dic
                            , new System.Action[] {
                                delegate{
                                },
                                delegate {
                                }
                              }
                        );
                #endregion
            }
            else if (src == unLockBtn)
            {
                // The same CurrentLevelGroup setup as the main button, so that StartLevelGroup
                // below sends this card's group ID.
                Main.Instance.CurrentLevelGroup = new LevelGroup() { Info = CommonData.Instance.LevelGroupTable.GetInfo(GameApp.Instance.SelfData.LevelGroupID), Status = LevelStatus.Enabled };

                Main.Instance.CurrentLevelGroup.Info = data;

                // The same role split as the reset path, but checked against unlockPoint; only a
                // confirmed officer sends StartLevelGroup, with OnStartLevelGroup registered
                // first.
                if (GameApp.Instance.SelfData.GuildData.IsMaster || GameApp.Instance.SelfData.GuildData.IsVicePresident)
                {
                    if(GameApp.Instance.SelfData.GuildData.ActivityPoint >= unlockPoint)
                    {
                        UIMessageBox.Show(
                                                parent.GetComponent<GuildMainPage>().PagePanel
                                                , CommonData.Instance.TranslatedString(5000031)
                                                , string.Format(MainUIGeneral.FormatString(5061101), useGuildName.text.ToString(), unlockPoint, GameApp.Instance.SelfData.GuildData.ActivityPoint)
                                                , CommonData.Instance.TranslatedString(5000660), delegate {
                                                    GameApp.Instance.MsgHandler.Listener.OnStartLevelGroup = OnStartLevelGroup;
                                                    GameApp.Instance.MsgHandler.StartLevelGroup(Main.Instance.CurrentLevelGroup.Info.m_ID);
                                                }
                                                , CommonData.Instance.TranslatedString(5000661), delegate {

                                                }
                                 );
                    }
                    else
                    {
                        UIMessageBox.Show(
                                    parent.GetComponent<GuildMainPage>().PagePanel
                                    , CommonData.Instance.TranslatedString(5000031)
                                    , string.Format(MainUIGeneral.FormatString(5061127), unlockPoint)
                                    , CommonData.Instance.TranslatedString(5000014), null
                                );
                    }
                }
                else
                {
                    // Members who are not officers only get a message; the unlock request is never
                    // sent from this branch.
                    if(GameApp.Instance.SelfData.GuildData.ActivityPoint >= unlockPoint)
                    {
                        UIMessageBox.Show(
                                    parent.GetComponent<GuildMainPage>().PagePanel
                                    , CommonData.Instance.TranslatedString(5000031)
                                    , string.Format(MainUIGeneral.FormatString(5061136), unlockPoint)
                                    , CommonData.Instance.TranslatedString(5000014), null
                                 );
                    }
                    else
                    {
                        UIMessageBox.Show(
                                    parent.GetComponent<GuildMainPage>().PagePanel
                                    , CommonData.Instance.TranslatedString(5000031)
                                    , string.Format(MainUIGeneral.FormatString(5061133), unlockPoint)
                                    , CommonData.Instance.TranslatedString(5000014), null
                                 );
                    }
                }
            }
        }
    }

    #region 跳轉戰鬥區
    /// <summary>
    /// Sets LevelCamp to 4 and the static BattleRoundPage.GuildLevelID to OpenId before the parent
    /// switches pages, so the battle page can read both.
    /// </summary>
    void RunBattleRoundPage() {
        #region 跳轉可戰鬥區1004
        GameAudioManager.PlaySound("Sound/UI/UI_agree");

        GameApp.Instance.SelfData.LevelCamp = 4;

        BattleRoundPage.GuildLevelID = this.OpenId;
        parent.GetComponent<GuildMainPage>().GoToBattleRoundPage();
        #endregion
    }
    #endregion

    #region 購買次數
    /// <summary>
    /// If there is enough gold, the amount is stored for the reply handler and the request is sent;
    /// otherwise the buy-gold window opens, with BuyGoldCoin as its follow-up.
    /// </summary>
    void BuyCounts(int needGold) {
        if (GameApp.Instance.SelfData.GoldCoin >= needGold) {
            needMoney = needGold;
            GameApp.Instance.MsgHandler.Listener.OnGuildLevelTimeCharged = OnGuildLevelTimeCharged;
            GameApp.Instance.MsgHandler.GuildLevelTimeCharged(needMoney);
        }
        else {
            Window.Vip.ShowBuyGold(parent.GetComponent<GuildMainPage>().PagePanel, BuyGoldCoin);
        }
    }
    #endregion
    /// <summary>
    /// Leads to the parent's coin store; it does nothing when there is no parent.
    /// </summary>
    void BuyGoldCoin() {
        if (parent != null)
        {
            parent.GetComponent<GuildMainPage>().GotoStoreCoin();
        }
    }

    #region 消息回傳區

    /// <summary>
    /// On success the gold is deducted locally and the purchase counter under key 40000 is
    /// incremented; a failed result changes nothing.
    /// </summary>
    void OnGuildLevelTimeCharged(WebMsg msg) {
        GuildLevelTimeCharged result = msg as GuildLevelTimeCharged;
        if (result._result) {
            //刷新金額、次數
            GameApp.Instance.SelfData.GoldCoin -= needMoney;
            GameApp.Instance.SelfData.buyPvpchallenge[40000]++;
            Main.Instance.topFrame.Refresh();
        }
    }
    /// <summary>
    /// Set as the reply target for the GetLevelGroupData request sent after a start or a reset.
    /// </summary>
    void OnGetLevelGroupData(WebMsg msg) {
        GetLevelGroupData result = msg as GetLevelGroupData;
        if (result._result) {

        }
    }

    /// <summary>
    /// On success the bar is redrawn from the level data already cached, the unlock cost is
    /// deducted, and the parent's challenge info is rebuilt. Fresh group data is requested only
    /// after all of that.
    /// </summary>
    void OnStartLevelGroup(WebMsg msg)
    {
        StartLevelGroup result = msg as StartLevelGroup;

        if(result._result)
        {
            CheckPercent();
            SetStart(percent);

            GameApp.Instance.SelfData.GuildData.ActivityPoint -= unlockPoint;

            Main.Instance.topFrame.Refresh();

            if (parent != null)
            {
                parent.GetComponent<GuildMainPage>().SetupChallengeInfo();
            }
            GameApp.Instance.MsgHandler.Listener.OnGetLevelGroupData = OnGetLevelGroupData;
            GameApp.Instance.MsgHandler.GetLevelGroupData();
        }
    }

    /// <summary>
    /// On success the main button's collider is turned back on, and progress is forced to 0.
    /// Through SetStart and SetBar this restores the enter label, clears canReset and shrinks the
    /// bar to nothing before the reset cost is deducted.
    /// </summary>
    void OnResetLevelGroup(WebMsg msg)
    {
        ResetLevelGroup result = msg as ResetLevelGroup;

        if(result._result)
        {
            btn.GetComponent<BoxCollider>().enabled = true;
            percent = 0;
            SetStart(percent);

            GameApp.Instance.MsgHandler.Listener.OnGetLevelGroupData = OnGetLevelGroupData;
            GameApp.Instance.MsgHandler.GetLevelGroupData();
            GameApp.Instance.SelfData.GuildData.ActivityPoint -= resetPoint;

            Main.Instance.topFrame.Refresh();

            if (parent != null)
            {
                parent.GetComponent<GuildMainPage>().SetupChallengeInfo();
            }


        }
    }
    #endregion
}
