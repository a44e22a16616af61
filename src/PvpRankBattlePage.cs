/*
 * Runs the one-on-one ranked PvP screen: Show sets the shared Pvp state, builds or reuses the UI,
 * then after a short delay loads the player's team models, fills the card group on a first visit,
 * and asks PvpRankBattle for opponents. UpdatePvpRankBattleInfo turns the opponent list into item
 * rows that slide in from the right. Clicking a row either shows that opponent's team with Reset
 * and Battle buttons, when GameSettings.PVPTeamViewSwitch is 1, or goes straight to StartBattle,
 * which checks the group, the cooldown and the daily round counts before calling
 * PvpRankBattle.StartRound. Update polls the rank-battle cooldown every frame to switch the
 * cooldown widgets and the opponent buttons. Leaving goes through FakeHiding, which keeps the
 * panel so a later Show can rebuild inside it, or through Hide, which destroys the panel and then
 * sends any changed card groups to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;

/// <summary>
/// Shares most of its state with static data (GameApp.Instance.SelfData, Pvp,
/// Main.Instance.topFrame) and with the ModelLoad component, so many methods here change what other
/// pages see.
/// </summary>
public class PvpRankBattlePage : UIPageManager.UIPage, PvpMessagePage.Caller, PvpSelectPage.PvpSelectPageCaller
{  
    /// <summary>
    /// Filled by LoadModel with the same model objects as modelload.modelList; emptied and refilled
    /// on each load.
    /// </summary>
    public List<GameObject> TeamList = new List<GameObject>();
    private string backBtnStr = CommonData.Instance.TranslatedString(5000011);
    public AnimationClip[] contentsAni;
    /// <summary>
    /// Page key passed to MainUIGeneral.AddCourseButton by the three-argument SetupBtn for every
    /// main button.
    /// </summary>
    string catagory = "CardGroup";
    private UILabel equiTitle;
    private string title;
    private string announcements;
    private string nextPage;
    private UIWidget.Pivot pivot;

    TopFrame topframe;
    /// <summary>
    /// Opponents shown on the page; null means no list has been built yet, which RunSetOneTimePvp
    /// checks before building one from its server reply.
    /// </summary>
    List<Pvp.Player> opponents;
    /// <summary>
    /// One row object per opponent, made by SetupOpponentItems. DoRefreshPvpItem treats an empty
    /// list and a filled list in different ways, and a null list makes it do nothing.
    /// </summary>
    private List<GameObject> opponentItems;
    GameObject Integral;

    public ModelLoad modelload;
    public int TeamCount = 0;
    /// <summary>
    /// Static gate for DoShowPvpTeam: set false while rows fly out and back to true by
    /// RunShowRefreshBtn or by the reset paths.
    /// </summary>
    public static bool canDoAction = false;
    /// <summary>
    /// Once true, Update stops rewriting the cooldown widgets, so they keep their last state while
    /// a battle starts; Show sets it back to false.
    /// </summary>
    private bool doBattle = false;

    /// <summary>
    /// True while a cooldown reset request is in flight; every path that would open the reset
    /// prompt skips it while this is set, and the reply callback in ResetTime clears it.
    /// </summary>
    private bool isResetingTime = false;

    private GameObject panel;
    private GameObject contents;
    private WidgetsCollector widgets;
    private UIPageManager manager;
    private CardSelector cardselector;
    private UIPageManager.UIPage topPage;
    private CardSampleInfoPage cardSampleInfoPage;
    private BattleGroupSelector battleGroupSelector;
    private UIMultipleLabel multiLabel;
    public GameObject groupCardObj;
    private int m_iCamp;
    private float smooth = 2f;
    /// <summary>
    /// Rate factor for the Slerp that turns opponent models in Update; multiplied by Time.deltaTime
    /// each frame.
    /// </summary>
    private float smoothIN = 2.25f;
    /// <summary>
    /// Static, and overwritten by SetupAniTop with the top frame's topObj local position each time
    /// the top title is built.
    /// </summary>
    public static Vector3 ReSetTopObjPos = new Vector3(-102f, 355f, 727f);

    public override string Name
    {
        get { return "PvpRankBattlePage"; }
    }
    public string Title
    {
        get { return title; }
    }
    public string Contents
    {
        get { return announcements; }
    }

    public UIWidget.Pivot Pivot
    {
        get { return pivot; }
    }

    /// <summary>
    /// Called by the page manager each time this page comes to the top; p is the page whose panel
    /// hosts this page's panel and models.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        // Hide sets this back to false.
        ModelLoad.IsOneByOne = true;
        Main.Instance.topFrame.PushTopObj(); 
        Debug.Log("============== Show ================");
        // Global PvP mode flags read elsewhere; Show always sets the one-by-one rule.
        Pvp.active = true;
        Pvp.rule = Pvp.PvpRule.OneByOne;
        // Per-visit flags are cleared so a rules overlay or a started battle from an earlier visit
        // does not block clicks or freeze Update here.
        doInfo = false;
        doBattle = false;
        canDoAction = true;
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(false); 
        Main.Instance.topFrame.goodsBuy.SetActive(false);
        // Releases the shared click lock so the first tap on this page is accepted.
        GameApp.Instance.SelfData.IsClickBtn = false;
        topPage = p;
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
        // Must run before the widget references used below (pvpRankInfo, BattleConfirm,
        // RefreshBtnBG) are touched, since SetupBasicWidget assigns them when the prefab is first
        // built.
        SetupUIWidgets(p.PagePanel.gameObject);	
        topframe.SetMailButtonEnable(false);
        topframe.SetConfigButtonEnable(false);
        pvpRankInfo.SetActive(false);
        BattleConfirm.SetActive(false);
        // When DayPassPage.DayPast is set outside the tutorial, the models are dropped and
        // DayPassPage is pushed instead of loading; otherwise the team and opponents load 0.25 s
        // later.
        if(DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            if (modelload != null)
            {
                modelload.pvpNameList.Clear();
                modelload.pvpNameList.Clear();
                modelload.DestoryModel();                
            }
            manager.PushPage("DayPassPage");
        }
        else
        {
            StartCoroutine(RunSetOneTimePvp(0.25f)); 
        }

        // Rounds left = VIP base rounds + VIP extra rounds - rank-battle rounds used today.
        // Example: base 10, extra 5, used 15 gives 0, so the refresh button is greyed and its
        // collider switched off; used 12 gives 3 and leaves it active.
        int totalCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxPvpRound;
        int extraCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].extraPvpRound;
        int challengeCount = GameApp.Instance.SelfData.dailyPvpCount[(int) Pvp.PvpType.RankBattle];
        if(totalCount + extraCount - challengeCount == 0)
        {
            RefreshBtnBG.spriteName = "kf_n1_p015_3";
            RefreshBtn.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            RefreshBtnBG.spriteName = "kf_n1_p014";
            RefreshBtn.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Swaps the main page's models for the player's PvP team: destroys the top frame's models,
    /// adds a ModelLoad to the host page panel on first use, loads the PvP cards, places cameras
    /// and models, and plays each model's entrance.
    /// </summary>
    void LoadModel()
    {
        Main.Instance.topFrame.bDestoryMainPageModel = true;
        Main.Instance.topFrame.contents.GetComponent<ModelLoad>().DestoryModel();
        // topPage is the page passed to Show, so Show must have run first.
        if (topPage.PagePanel.gameObject != null)
        {
            if (modelload == null)
            {
                modelload = topPage.PagePanel.gameObject.AddComponent<ModelLoad>();
            }
            modelload.PvPCards();
            Main.Instance.topFrame.modelCamera.enabled = true;
            Main.Instance.topFrame.infomodelcamera.enabled = false;
            Main.Instance.topFrame.modelCamera.gameObject.transform.localPosition = new Vector3(0f, -0.1f, -1.8f);
            modelload.teamtransform.gameObject.transform.localPosition = new Vector3(-231f, -30f, 0f);
            SetModelLoadDataPos();
            TeamCount = modelload.modelList.Count;
            // RemoveRange over the whole length empties TeamList before it is refilled from
            // modelList.
            TeamList.RemoveRange(0, TeamList.Count);
            for (int i = 0; i < TeamCount; i++)
            {
                TeamList.Add(modelload.modelList[i]);
            }

            for (int i = 0; i < TeamCount; i++)
            {
                if (modelload.modelList[i] != null)
                {
                    modelload.modelList[i].GetComponent<UICharacter>().In();
                }
            }
            modelload.Combat.SetActive(false);

        }
    }

    /// <summary>
    /// Places model, name, rank and power label for each filled slot of the PvP card group.
    /// Positions go by card-group slot, but modelList holds only loaded models, so its indexes
    /// shift when a slot is empty.
    /// </summary>
    private void SetModelLoadDataPos()
    {
        if (GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId][0] != null)
        {
            modelload.NameList[0].transform.localPosition = new Vector3(-135f, -120f, 0f);
            modelload.RankList[0].transform.localPosition = new Vector3(-135f, -90f, 0f);

            modelload.modelList[0].transform.localPosition = new Vector3(-0.5f, 0f, -0.3f);
            modelload.modelList[0].transform.localRotation = Quaternion.Euler(0f, 165f, 0f);
            SetModelLoadNamePowerPos(modelload.PowerList[0], modelload.NameList[0]);
        }

        if (GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId][1] != null)
        {
            modelload.NameList[1].transform.localPosition = new Vector3(5f, -100f, 0f);
            modelload.RankList[1].transform.localPosition = new Vector3(5f, -70f, 0f);

            modelload.modelList[1].transform.localPosition = new Vector3(-0.35f, 0f, 0f);
            modelload.modelList[1].transform.localRotation = Quaternion.Euler(0f, 135f, 0f);
            SetModelLoadNamePowerPos(modelload.PowerList[1], modelload.NameList[1]);
        }

        if (GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId][2] != null)
        {
            // Two models with the third slot filled means one of the first two slots is empty, so
            // the third card's model sits at modelList index 1 and is moved to the third position.
            if (modelload.modelList.Count == 2)
            {
                modelload.NameList[1].transform.localPosition = new Vector3(125f, -75f, 0f);
                modelload.RankList[1].transform.localPosition = new Vector3(125f, -45f, 0f);

                modelload.modelList[1].transform.localPosition = new Vector3(-0.2f, 0f, 0.3f);
                modelload.modelList[1].transform.localRotation = Quaternion.Euler(0f, 135f, 0f);
                SetModelLoadNamePowerPos(modelload.PowerList[1], modelload.NameList[1]);
            }
            else
            {
                modelload.NameList[2].transform.localPosition = new Vector3(125f, -75f, 0f);
                modelload.RankList[2].transform.localPosition = new Vector3(125f, -45f, 0f);

                modelload.modelList[2].transform.localPosition = new Vector3(-0.2f, 0f, 0.3f);
                modelload.modelList[2].transform.localRotation = Quaternion.Euler(0f, 135f, 0f);
                SetModelLoadNamePowerPos(modelload.PowerList[2], modelload.NameList[2]);
            }
        }
        
    }

    /// <summary>
    /// Puts target directly under check: same x, 30 units lower. Example: a name label at (-135,
    /// -120) puts the power label at (-135, -150).
    /// </summary>
    void SetModelLoadNamePowerPos(GameObject target, GameObject check)
    {
        target.transform.localPosition = new Vector3(check.transform.localPosition.x, check.transform.localPosition.y - 30f, 0f);
    }

    /// <summary>
    /// Delayed second half of Show: waits wt seconds, runs the one-time group fill or just updates
    /// the power label, loads models, then asks the server for opponent data.
    /// </summary>
    System.Collections.IEnumerator RunSetOneTimePvp(float wt)
    {
        yield return new WaitForSeconds(wt);
		Debug.Log("DoSetPvpRankBattleOneTimePvp:"+DoSetPvpRankBattleOneTimePvp);
		if (DoSetPvpRankBattleOneTimePvp == 0)
        {
            SetOneTimePvp();

        }
        else
        {
            PvpGroupPower(Pvp.cardGroupId);
        }
        LoadModel();
        PvpRankBattle.GetData(delegate(bool result, System.String msg)
        {   
            // Builds the opponent list only if none exists yet, so a reply that arrives after the
            // list was built another way does not rebuild it.
            if (result && opponents == null)
            {
                UpdatePvpRankBattleInfo();
            }
        });
    }

	/// <summary>
	/// Per-account flag kept in PlayerPrefs under the account ID plus a fixed suffix; 0 means the
	/// automatic group fill has not run for this account. The getter writes 0 first when the key is
	/// missing.
	/// </summary>
	public static int DoSetPvpRankBattleOneTimePvp
    {
        get
        {
            if (!PlayerPrefs.HasKey(GameApp.Instance.SelfData.AccountID + "_DoSetPvpRankBattleOneTimePvp"))
            {
                PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "_DoSetPvpRankBattleOneTimePvp", 0);
            }
            return PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "_DoSetPvpRankBattleOneTimePvp");
        }
        set
        {
			PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "_DoSetPvpRankBattleOneTimePvp", value);
        }
    }

    /// <summary>
    /// Fills the PvP card group automatically when any of its first three IDs is empty: surpass
    /// cards are sorted strongest first and written into slots 0, 1 and 2 in that order, replacing
    /// what was there, then the group is sent and the flag set to 1.
    /// </summary>
    private void SetOneTimePvp()
    {
		Debug.Log("SetOneTimePvp");
        if (GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][0] == string.Empty || GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][1] == string.Empty || GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][2] == string.Empty)
        {
            int checkOp = 0;  
            List<Game.Card> selectlist = GetSurpassSelectorList();
            selectlist.Sort((Game.Card x, Game.Card y) =>
            {
                return LevelGeneralSort(x, y);
            });

            foreach (Game.Card card in selectlist)
            {
                if (PvpRankBattle.ExpeditionStates().ContainsKey(card.ID))
                {
                    GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][checkOp] = card.ID;
                    checkOp = checkOp + 1;
                }
                else
                {
                    GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][checkOp] = card.ID;
                    checkOp = checkOp + 1;
                }

                // Stops after three cards; with fewer candidates only that many slots are written.
                if (checkOp >= 3)
                {
                    break;
                }
            }
            
            GameApp.Instance.MsgHandler.FormCardGroup(Pvp.cardGroupId, GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId]);
            // The power label is recomputed five frames after the group is sent rather than at
            // once.
            CDaemon.CallAfterFrames(5,()=> {
                PvpGroupPower(Pvp.cardGroupId);
            });
			DoSetPvpRankBattleOneTimePvp = 1;
        }
        else
        {
            PvpGroupPower(Pvp.cardGroupId); 
        }
    }
    
    /// <summary>
    /// Builds one candidate card per entry of the surpass summon table: an owned card whose InfoID,
    /// rounded down to a multiple of 100, equals the entry (InfoID 123456 matches 123400), or else
    /// a default card made from that entry's fragment ID.
    /// </summary>
    private List<Game.Card> GetSurpassSelectorList()
    {
        List<Game.Card> list = new List<Game.Card>();
        List<Game.Card> checkNull = new List<Game.Card>();
        checkNull.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        var surpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        /* Surpass */
        for (var i = 0; i < surpassCardList.Count; i++)
        {
            Game.Card card = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => surpassCardList[i] == (item.InfoID / 100) * 100);
            card = card ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCardList[i]).FragmentID, false);
            // Cards with ID "-1" are left out, so the result can hold fewer entries than the
            // table.
            if (card != null && card.ID != "-1")
            {
                list.Add(card);
            }
        }

        return list;
    }

    /// <summary>
    /// Comparison for a descending sort: higher level first, then higher quality, then higher star.
    /// Example: levels 30 and 25 give 25 - 30 = -5, so the level-30 card comes first; equal in all
    /// three gives 0.
    /// </summary>
    int LevelGeneralSort(Game.Card x, Game.Card y)
    {
        if (x.Level == y.Level)
        {
            if (x.Info.Quality == y.Info.Quality)
            {
                if (x.Star == y.Star)
                {
                    return 0;
                }
                else
                {
                    return y.Star - x.Star;
                }
            }
            else
            {
                return y.Info.Quality - x.Info.Quality;
            }
        }
        else
        {
            return y.Level - x.Level;
        }
    }

    /// <summary>
    /// Full teardown when the page is popped: restores the top frame, drops opponents and models,
    /// destroys the panel at once, nulls the references, and finally sends changed card groups.
    /// </summary>
    public override void Hide()
    {
        ModelLoad.IsOneByOne = false;
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);       
        Main.Instance.topFrame.goodsBuy.SetActive(true);
        Main.Instance.topFrame.modelCamera.gameObject.transform.localPosition = new Vector3(0f, -0.1f, -1.65f);
        if (opponents != null)
        {
            opponents.Clear();
            opponents = null;
        }
        if (modelload != null)
        {
            modelload.pvpNameList.Clear();
            modelload.pvpRankList.Clear();
            modelload.pvpPowerList.Clear();
            modelload.DestoryModel();
        }

        // Restarts the local refresh counter used by DoRefreshPvpItem.
        resetTime = 0;
        UnityEngine.Object.DestroyImmediate(panel);
        this.CleanUp();
        FormCardGroupToServer();
    }

    /// <summary>
    /// Reads the UIPanel from panel, so it fails after Hide or CleanUp has set panel to null.
    /// </summary>
    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }
	public PvpSelectPage.Type PageToShow { get; private set; }

    /// <summary>
    /// Single click handler for the main buttons, reached through UIButtonMessage. The shared
    /// IsClickBtn lock with BtnClickCD lets only one click through until the cooldown ends.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

            if (src == editGroupBtn.gameObject)
            {
                Pvp.active = true;
                LeavePage();
                PlayAnimation("leave", "OnLeaveCompleted");
            }
            else if (src == RefreshBtn)
            {
                // With no cooldown the opponent rows fly out and are refreshed; during cooldown a
                // box offers to pay the reset cost, with ResetTime as its confirm action, unless a
                // reset request is already running.
                if ((int)Game.PlayerData.Instance.pvpCooldown[Pvp.PvpType.RankBattle].TotalSeconds <= 0)// no cool down
                {
                    DoNoShowTeamViewRefresh();
                }
                else if (isResetingTime == false)
                {
                    UIMessageBox.Show(panel.GetComponent<UIPanel>(), CommonData.Text(5000031)
                        , string.Format(MainUIGeneral.FormatString(5000276)
                            , GameSettings.Instance.Get("ResetPvpCooldownCost").n)
                        , CommonData.Text(5000014)
                        , ResetTime
                        , CommonData.Text(5000023));
                }
            }
            else if (src == Redeem.gameObject)
            {
                // Navigation buttons destroy the PvP models and call FakeHiding before pushing, so
                // the panel stays and the next Show rebuilds contents inside it.
                modelload.pvpNameList.Clear();
                modelload.pvpNameList.Clear();
                modelload.DestoryModel();
                FakeHiding();
                manager.PushPage("PvpStorePage");
            }
            else if (src == Record.gameObject)
            {
                modelload.pvpNameList.Clear();
                modelload.pvpNameList.Clear();
                modelload.DestoryModel();
                FakeHiding();
                // sending data to server
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PvpRankBattlePage, UIButtonRecordTable.buttonName.enterRecordPage, false);
                manager.PushPage("RecordPage");
            }
            else if (src == Ranking.gameObject)
            {
                modelload.pvpNameList.Clear();
                modelload.pvpNameList.Clear();
                modelload.DestoryModel();
                FakeHiding();
                // sending data to server
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PvpRankBattlePage, UIButtonRecordTable.buttonName.enterRankTopPage, false);
                // The static page type is set before RankingBoardHomePage is pushed.
                RankingBoardHomePage.PageType = RankingBoardHomePage.FromType.OneByOne;
                manager.PushPage("RankingBoardHomePage");
            }
            else if (src == ReSetBtn)
            {
                RunReSet();
            }
            else if (src == BattleBtn)
            {
                // Setting doBattle first freezes Update's cooldown widgets for the rest of the
                // visit.
                doBattle = true;
              StartBattle();
            }
        }
    }

    /// <summary>
    /// Leaves the opponent team view and reloads the row list: hides team-view widgets, turns the
    /// opponent models to -270 on y, sends them off after 0.15 s, and after 0.75 s refreshes the
    /// rows through RunRefresh. CheckBattle uses it as the retry action when team view is on.
    /// </summary>
    void RunReSetRefreshItem()
    {
        Debug.Log("RunReSetRefreshItem");
        pvpInRotate = false;
        pvpOutRotate = true; 
        rankLabel.text = string.Format(MainUIGeneral.FormatString(5000239), string.Empty);
        rankLabel.gameObject.SetActive(true);
        pvpRankInfo.SetActive(false);

        ReSetBtn.SetActive(false);
        BattleBtn.SetActive(false);
        pvpBattleLabel.gameObject.SetActive(false);
        BattleLabel.gameObject.SetActive(false);
        pvpComboPos.SetActive(false);
        modelRotate = false;
        showBattle = false;
		// Rank BG work
		rankBGSprite.width = 250;

        Quaternion Rot = Quaternion.Euler(0, -270, 0); 
        for (int i = 0; i < modelload.pvpList.Count; i++)
        {
            if (modelload.pvpList[i] != null)
            {
                modelload.pvpList[i].transform.rotation = Rot;
            }
        }

        canDoAction = true;
        StartCoroutine(runPvpOut(0.15f));
        StartCoroutine(RunRefresh(0.75f));   
    }

    /// <summary>
    /// After wt seconds, refreshes the rows if the cooldown is over, or offers a paid reset if it
    /// is not and no reset is running.
    /// </summary>
    System.Collections.IEnumerator RunRefresh(float wt)
    {
        yield return new WaitForSeconds(wt);
        if((int)Game.PlayerData.Instance.pvpCooldown[Pvp.PvpType.RankBattle].TotalSeconds <= 0)// no cool down
        {
            RefreshBtn.SetActive(false);
            canDoAction = false; 
            // The list is emptied without destroying its objects, so DoRefreshPvpItem takes its
            // empty-list path and fetches fresh data from the server.
            opponentItems.Clear();  
            DoRefreshPvpItem();
        }
        else if(isResetingTime == false)
        {
            UIMessageBox.Show(panel.GetComponent<UIPanel>(), CommonData.Text(5000031)
                              , string.Format(MainUIGeneral.FormatString(5000276)
                                              , GameSettings.Instance.Get("ResetPvpCooldownCost").n)
                              , CommonData.Text(5000014)
                              , ResetTime
                              , CommonData.Text(5000023));
        }
    }

    /// <summary>
    /// Same exit from the opponent team view as RunReSetRefreshItem, but the existing rows fly back
    /// in after 0.75 s instead of being reloaded.
    /// </summary>
    void RunReSet()
    {
        Debug.Log("RunReSet");
        pvpInRotate = false;
        pvpOutRotate = true;
        rankLabel.text = string.Format(MainUIGeneral.FormatString(5000239), string.Empty);
        rankLabel.gameObject.SetActive(true);
        pvpRankInfo.SetActive(false);

        ReSetBtn.SetActive(false);
        BattleBtn.SetActive(false);
        pvpBattleLabel.gameObject.SetActive(false);
        BattleLabel.gameObject.SetActive(false);
        pvpComboPos.SetActive(false);
        modelRotate = false;
        showBattle = false;
		// Rank BG work
		rankBGSprite.width = 250;
 
		Quaternion Rot = Quaternion.Euler(0, -270, 0);
		for (int i = 0; i < modelload.pvpList.Count; i++)
		{
			if (modelload.pvpList[i] != null)
			{
				modelload.pvpList[i].transform.rotation = Rot;
			}
		}

        canDoAction = true;
        StartCoroutine(runPvpOut(0.15f));
		StartCoroutine(RunPvpInItem(0.75f));   
    }

    /// <summary>
    /// Slides the rows back in after wt seconds and restores the refresh button, hides the battle
    /// panel and shows the rounds label.
    /// </summary>
    System.Collections.IEnumerator RunPvpInItem(float wt)
    {
        yield return new WaitForSeconds(wt);
        RefreshPvpFlyInItem();
        if(RefreshBtn != null)
        {
            RefreshBtn.SetActive(true);
            BattleConfirm.SetActive(false);
            timeValue.gameObject.SetActive(true);
            
        }
    }

    /// <summary>
    /// Rebuilds the opponent rows when the cooldown is over. An empty list is dropped and the
    /// server is asked again; a filled list is destroyed and rebuilt from the cached
    /// PvpRankBattle.opponents, with a server fetch only once resetTime reaches 10.
    /// </summary>
    void DoRefreshPvpItem()
    {
        Debug.Log("DoRefreshPvpItem");
        if((int)Game.PlayerData.Instance.pvpCooldown[Pvp.PvpType.RankBattle].TotalSeconds <= 0)
        {   if(opponentItems != null)
        {
            if(opponentItems.Count == 0)
            {
                Debug.Log("DoRefreshPvpItem one");
                opponentItems.Clear();
                opponentItems = null;
                PvpRankBattle.GetData(delegate(bool result, System.String msg)
                {
                    if (result) 
                    {
                        UpdatePvpRankBattleInfo();
                    }
                });
            }
            else if(opponentItems != null)
            {
                Debug.Log("DoRefreshPvpItem two");
                for (int i = 0; i < opponentItems.Count; i++)
                {
                    GameObject.Destroy(opponentItems[i]);  
                }
                opponentItems.Clear();
                opponentItems = null;
                // Starting from resetTime 0, ten refreshes rebuild locally and raise it to 10; the
                // eleventh sees 10, fetches from the server and sets it back to 0.
                if(resetTime >= 10)
                {
                    resetTime = 0;
                    PvpRankBattle.GetData(delegate(bool result, System.String msg)
                    {
                        if (result) 
                        {
                            UpdatePvpRankBattleInfo();
                        }
                    });
                }
                else
                {
                    Debug.Log("DoRefreshPvpItem three");
                    resetTime++;
                    UpdatePvpRankBattleInfo();  
                }
            }
        }
            
        }
        else if(isResetingTime == false)
        {
            UIMessageBox.Show(panel.GetComponent<UIPanel>(), CommonData.Text(5000031)
                              , string.Format(MainUIGeneral.FormatString(5000276)
                                              , GameSettings.Instance.Get("ResetPvpCooldownCost").n)
                              , CommonData.Text(5000014)
                              , ResetTime
                              , CommonData.Text(5000023));
        }
    }

    /// <summary>
    /// Slides every row off to x = 500 with a duration that grows 0.2 s per row (row 0 takes 0.05
    /// s, row 2 takes 0.45 s), blocks actions, and refreshes the rows 0.7 s later.
    /// </summary>
    void RefreshPvpFlyOutItem()
    { 
        canDoAction = false;
        for (int i = 0; i < opponentItems.Count; i++)
        {
            TweenPosition.Begin(opponentItems[i], 0.05f + i * 0.2f, new Vector3(500f, opponentItems[i].transform.localPosition.y, -5f)); 
        }
        Invoke("DoRefreshPvpItem", 0.7f);


    }

    /// <summary>
    /// Ends a fly-in: after wt seconds actions are allowed again and the refresh button reappears.
    /// </summary>
    System.Collections.IEnumerator RunShowRefreshBtn(float wt)
    {
        yield return new WaitForSeconds(wt);
        canDoAction = true;
        if(RefreshBtn != null)
        {
            RefreshBtn.SetActive(true);
        }
    }

    /// <summary>
    /// Same slide-out as RefreshPvpFlyOutItem, without blocking actions or refreshing; used when an
    /// opponent's team is shown.
    /// </summary>
    void PvpFlyOutTime()
    {
        for (int i = 0; i < opponentItems.Count; i++)
        {
            TweenPosition.Begin(opponentItems[i], 0.05f + i * 0.2f, new Vector3(500f, opponentItems[i].transform.localPosition.y, -5f)); 
        }
    }

    /// <summary>
    /// Slides each remaining row to x = 0 at its current height with the same per-row durations,
    /// skipping destroyed rows, then shows the refresh button after 0.25 s.
    /// </summary>
    void RefreshPvpFlyInItem()
    { 
        for (int i = 0; i < opponentItems.Count; i++)
        {
            if(opponentItems[i] != null)
            {
                TweenPosition.Begin(opponentItems[i], 0.05f + i * 0.2f, new Vector3(0f, opponentItems[i].transform.localPosition.y, -5f) ); 
            }
        }

        StartCoroutine(RunShowRefreshBtn(0.25f));
    }


    
    /// <summary>
    /// Action given to the VIP and gold windows: leaves the page and opens the coin store 0.2 s
    /// later.
    /// </summary>
    private void BuyCoin()
    {
        LeavePage();
        Invoke("GotoStoreCoinPage", 0.2f);
    }
    
    private void GotoStoreCoinPage()
    {
        FakeHiding();
        manager.PushPage("StoreCoinSelectPage");
    }
    
    /// <summary>
    /// Pays to clear the rank-battle cooldown: with too little gold the buy-gold window opens;
    /// otherwise the reset request is sent with isResetingTime set until the reply.
    /// </summary>
    private void ResetTime()
    {
        if(GameApp.Instance.SelfData.GoldCoin < GameSettings.Instance.Get("ResetPvpCooldownCost").n)
        {                
            Window.Vip.ShowBuyGold(PagePanel, BuyCoin);
        }
        else if(isResetingTime == false)
        {
            if(isResetingTime = true)
            {
                // The reply clears isResetingTime whether or not it succeeded; on success the
                // points label and top frame are redrawn, on failure an error box appears.
                Pvp.ResetCooldown(Pvp.PvpType.RankBattle, delegate(bool ok, string msg) { 
                    isResetingTime = false;
                    if(ok)
                    {
                        integralValue.text = Game.PlayerData.Instance.pvpPoint[(int)Pvp.PvpType.RankBattle].ToString();
                        topframe.Refresh ();
                    }
                    else
                    {
                        UIMessageBox.Show(panel.GetComponent<UIPanel>(), 5000031, 5001121, 5000014);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Run by name from PlayAnimation 0.25 s after the edit-group button; pushes ContingentPage one
    /// frame after FakeHiding.
    /// </summary>
    public void OnLeaveCompleted()
    {
        Main.Instance.CurrentLevel = null;
        FakeHiding();
        CDaemon.CallAfterOneFrame(() =>
        {
            UIPageManager.UIPage page = manager.PushPage("ContingentPage");
        });
    }

    public void OnLeaveCompleted4()
    {
        FakeHiding();
        manager.PushPage("PvpMessagePage");
    }

    /// <summary>
    /// Opens the card selector for slot _groupMemberIndex. The remove option is offered for every
    /// slot except the main slot 0, and every non-null card in all MaxGroupCount groups is passed
    /// as already in use.
    /// </summary>
    public void OnLeaveCompleted2()
    {
        FakeHiding();
        bool hasRemove = _groupMemberIndex != MainMemberIndex;

        List<Game.Card> cardsInUsing = new List<Game.Card>();
        for (int i = 0; i < MaxGroupCount; i++)
        {
            for (int j = 0; j < CardGroups[i].Count; j++)
            {
                if (CardGroups[i][j] != null)
                {
                    cardsInUsing.Add(CardGroups[i][j]);
                }
            }
        }

        CardSelector.SingleProperties properties = new CardSelector.SingleProperties();
        // Both branches pick the same translated title.
        properties.titleStr = _groupMemberIndex < MaxGeneralCard ? CommonData.Instance.TranslatedString(5000141) : CommonData.Instance.TranslatedString(5000141);
        properties.cardsInUsing = cardsInUsing;
        properties.OnBackFN = LeaveSSCardPage;
        properties.hasRemove = hasRemove;
        properties.OnCardRemove = OnRemoveGroupCard;
        properties.OnCardSelect = OnCardSelect;
        properties.GetEnableListFN = GetCardEnableList;
        cardselector = CardSelector.Show(panel, Vector3.zero, properties, false, false);
    }

    /// <summary>
    /// Shows a card preview above the page at z -3; OK replaces the slot with the card through
    /// OnChangeGroupCardConfirm, cancel just forgets the choice.
    /// </summary>
    private void ShowCardSampleInfoPage(Game.Card card)
    {
        GameObject obj = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/CardSampleInfoPage") as GameObject);
        obj.transform.localPosition = new Vector3(0, 0, -3);
        cardSampleInfoPage = obj.GetComponent<CardSampleInfoPage>();
        cardSampleInfoPage.OnOKFunction = OnChangeGroupCardConfirm;
        cardSampleInfoPage.OnCancelFunction = OnCardSelectCancel;
        cardSampleInfoPage.ShowCardSamplePage(card, string.Empty);
    }

    /// <summary>
    /// Only drops the reference; FakeHiding destroys the object itself before calling this.
    /// </summary>
    void CleanPart()
    {
        contents = null;
    }
    
    /// <summary>
    /// Only nulls references; Hide destroys the panel before calling this.
    /// </summary>
    void CleanUp()
    {
        CleanPart();
        panel = null;
    }
    
    /// <summary>
    /// Partial teardown used before pushing another page: restores the top frame, drops opponents,
    /// destroys the top title and contents but keeps panel. Because contents is then null, the next
    /// SetupUIWidgets rebuilds the whole UI inside the kept panel.
    /// </summary>
    void FakeHiding()
    {
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);       
        Main.Instance.topFrame.goodsBuy.SetActive(true);
        Main.Instance.topFrame.modelCamera.gameObject.transform.localPosition = new Vector3(0f, -0.1f, -1.65f);
        if (opponents != null)
        {
            opponents.Clear();
            opponents = null;
        }
        resetTime = 0;
         
        GameObject.Destroy(aniTop);
        GameObject.Destroy(contents);
        CleanPart();
    }

    /// <summary>
    /// These widget fields are set by SetupBasicWidget from fixed indexes of the prefab's
    /// WidgetsCollector, so they are valid only after SetupUIWidgets has built the prefab.
    /// </summary>
    GameObject basicUI, LeftWindow, RightWindow; 
    UILabel Combat;
    List<GameObject> EquiBtns; 
    UILabel VIT, STR, SKILL, INT;
    UISprite Rank1, Rank2, Rank3, Rank4, Rank5;
    UILabel integralLabel, integralValue, timeValue;
    UILabel cdtimeLabel, cdtimeValue;
    GameObject Reset, RefreshBtn, RankTexture, CDTimeObj ;
    UILabel resetLabel; 
    UIImageButton editGroupBtn;
    UIButton Redeem;
    UIImageButton Record;
    UIImageButton Ranking;
    GameObject mainSkill;
    GameObject QAInfoBtn;
    /// <summary>
    /// Counts local row rebuilds between server fetches in DoRefreshPvpItem; Hide and FakeHiding
    /// set it back to 0.
    /// </summary>
    int resetTime;

    GameObject ReSetBtn, BattleBtn;
    GameObject pvpRankInfo;
    UILabel pvpCombat;
    GameObject pvpRankTexture;
    UISprite pvpRank1, pvpRank2, pvpRank3, pvpRank4, pvpRank5;
    GameObject BattleConfirm;
    UILabel BattleValue;
    UISprite ResetBtnSprite;
    GameObject comboPos, pvpComboPos;
    UILabel rankLabel, pvpRankLabel, pvpBattleLabel, BattleLabel;
    UISprite rankBGSprite;
    private GameObject ButtomWindow, pvpItemPos;
    UISprite RefreshBtnBG;
    GameObject CountDownPanel;
    UILabel CountDown;

    static Action ctb;

    /// <summary>
    /// Builds or restores the page UI under parent. With contents still alive (after OnCardBtnClick
    /// hid parts of it), the hidden widgets are turned back on and the top title rebuilt; otherwise
    /// the panel, prefab, widgets, buttons and countdown are created from scratch.
    /// </summary>
    void SetupUIWidgets(GameObject parent)
    {     
        if (contents != null)
        {
            timeValue.gameObject.SetActive(true);
            RefreshBtn.SetActive(true);
            editGroupBtn.gameObject.SetActive(true);
            Record.gameObject.SetActive(true);
            Ranking.gameObject.SetActive(true);
            SetupAniTop();
            Debug.Log("pvp rank:"+Pvp.rank);
            RankTextureDigits();
            basicUI.SetActive(true); 
        }
        else
        {
            // Nothing is built while a card selector is open; LeaveSSCardPage and the selector
            // callbacks clear cardselector.
            if (cardselector != null)			
                return;
			
            // The panel survives FakeHiding, so only the first build or a build after Hide creates
            // it.
            if (panel == null)
            {
                panel = NGUITools.AddChild(parent);
                panel.name = "PvpRankBattlePagePanel";
                panel.AddComponent<UIPanel>();
            }
            contents = NGUITools.AddChild(panel);
            contents.name = "PvpRankBattlePageContents";
            contents.transform.localPosition = Vector3.zero;
            
            this.SetupBasicUI(contents);
            this.SetupBasicWidget();

            // The rank digits start hidden; RankTextureDigits enables the ones it fills once
            // opponent data arrives.
            Rank1.enabled = false;
            Rank2.enabled = false;
            Rank3.enabled = false;
            Rank4.enabled = false;
            Rank5.enabled = false;

            GameObject obj = this.basicUI.transform.FindChild("Content").FindChild("LeftWindows").gameObject;
            this.LeftWindow = this.basicUI.transform.FindChild("Content").FindChild("LeftWindows").gameObject;

            this.SetupBattleGroupSelector(obj);
            this.SetupBtnWidget();

            SetupAniTop();
            StartCoroutine(WindowTweenPos());
            SetupInfo();

			PlayAnimation("enter",null);

            CountDownPanel.SetActive(false);
            // The countdown panel is shown and its once-per-second update started only when
            // GameSettings.PVPCountdown is non-zero.
            if(GameSettings.Instance.PVPCountdown != 0)
            {
                RunTimeCoolDown();
                CountDownPanel.SetActive(true);
            }
            else
            {
                CountDownPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Starts TimeCoolDown by name.
    /// </summary>
    void RunTimeCoolDown()
    {
        StartCoroutine("TimeCoolDown"); 
    }

    /// <summary>
    /// Calls SetOpenTime once per second; the first exception it throws ends the loop.
    /// </summary>
    System.Collections.IEnumerator TimeCoolDown()
    {
        while (true) 
        {
            try
            {
                SetOpenTime();
            }
            catch 
            {
                break;
            }
            yield return new WaitForSeconds(1); 
        }
    }

    /// <summary>
    /// Shows the time left until the next refresh as hours:minutes:seconds. With
    /// PVPRankBattleRefreshTime 0 the target is the next server midnight; otherwise it is today's
    /// server date plus that many hours.
    /// </summary>
    void SetOpenTime()
    {
        System.TimeSpan TimeToAd = new System.TimeSpan();
        string prefix;
        prefix = string.Empty;
        System.TimeSpan Now = new System.TimeSpan( ServerTime.Now.DateTime.Ticks );
        System.TimeSpan Tomorrow; 

        if(GameSettings.Instance.PVPRankBattleRefreshTime == 0)
        {
            Tomorrow = new System.TimeSpan( ServerTime.Now.Date.AddDays(1).Ticks );
            TimeToAd = Tomorrow.Subtract(Now);
        }
        else
        {
            // Example: refresh hour 21 and server time 18:30:05 give 02:29:55. Later than 21:00
            // the span is negative and the label is hidden.
            Tomorrow = new System.TimeSpan( ServerTime.Now.Date.AddHours(GameSettings.Instance.PVPRankBattleRefreshTime).Ticks );
            TimeToAd = Tomorrow.Subtract(Now);
        }

        int days = TimeToAd.Days;
        int hours = TimeToAd.Hours;
        int minutes = TimeToAd.Minutes;

        // Each part below 10 gets a leading zero, so 7 becomes "07"; days are not shown in the
        // text.
        string hourToString1 = (TimeToAd.Hours <= 9) ? "0" + TimeToAd.Hours.ToString() : TimeToAd.Hours.ToString();
        string minToString2 = (TimeToAd.Minutes <= 9) ? "0" + TimeToAd.Minutes.ToString() : TimeToAd.Minutes.ToString();
        string secToString3 = (TimeToAd.Seconds <= 9) ? "0" + TimeToAd.Seconds.ToString() : TimeToAd.Seconds.ToString();
        
        if(TimeToAd.TotalSeconds > 0)
        {
            if(TimeToAd.Days >= 1)
            {           
                CountDown.text = string.Format(MainUIGeneral.FormatString(5120064),hourToString1,minToString2,secToString3); 
                CountDown.enabled = true;
            }
            else if(TimeToAd.TotalSeconds > 0)
            {
                CountDown.text = string.Format(MainUIGeneral.FormatString(5120064),hourToString1,minToString2,secToString3);
                CountDown.enabled = true;
            }
            else 
            {
                CountDown.enabled = false;
            }
        }
        else
        {
            CountDown.enabled = false;
        }
    }

    /// <summary>
    /// Writes a positive span into targetUI with the format of infoId, each part padded to two
    /// digits; a zero or negative span hides the label.
    /// </summary>
    void GetTodayTimeFormat(System.TimeSpan today,UILabel targetUI, int infoId)
    {
        if(today.TotalSeconds > 0)
        {             
            string hourToString1 = (today.Hours <= 9) ? "0" + today.Hours.ToString() : today.Hours.ToString();
            string minToString2 = (today.Minutes <= 9) ? "0" + today.Minutes.ToString() : today.Minutes.ToString();
            string secToString3 = (today.Seconds <= 9) ? "0" + today.Seconds.ToString() : today.Seconds.ToString();
            
            targetUI.text = string.Format(MainUIGeneral.FormatString(infoId), hourToString1, minToString2, secToString3);
            targetUI.enabled = true;
        }
        else
        {
            targetUI.enabled = false;
        }
    }

    /// <summary>
    /// Rank label text uses format 5000239 with an empty argument.
    /// </summary>
    void SetupInfo()
    {
        rankLabel.text = string.Format(MainUIGeneral.FormatString(5000239), string.Empty);
    }

    /// <summary>
    /// Slides the right window to x = 200 over 0.2 s; the curve reaches the end at 90 % of the time
    /// and settles at 0.99.
    /// </summary>
    System.Collections.IEnumerator WindowTweenPos()
    {
        TweenPosition.Begin(RightWindow, 0.2f, new Vector3(200f, 0f, 0f));
        TweenPosition rightwindow = RightWindow.GetComponent<TweenPosition>();
        rightwindow.animationCurve = new AnimationCurve(new Keyframe(0, 0, -1, 1), new Keyframe(0.9f, 1), new Keyframe(1, 0.99f, -1, 1));
        yield return new WaitForSeconds(0.1f);
    }

	/// <summary>
	/// Start of every exit to another page: slides the top title buttons off to x = 1024 and
	/// destroys both the PvP models and the main page's models.
	/// </summary>
	private void LeavePage()
    {
        TweenPosition.Begin(this.aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(1024f, 0f, 0f)); 
        if(modelload != null)
        {
            modelload.pvpNameList.Clear();
            modelload.pvpNameList.Clear();
            modelload.pvpPowerList.Clear();
            modelload.DestoryModel();
        }
        Main.Instance.topFrame.bDestoryMainPageModel = true;
        Main.Instance.topFrame.contents.GetComponent<ModelLoad>().DestoryModel();
	}
    
    /// <summary>
    /// Adds an Animation with contentsAni[0] as "enter" and contentsAni[1] as "leave", only when
    /// contents has none yet; contentsAni must hold at least two clips.
    /// </summary>
    void SetupAnimations()
    {
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(contentsAni[0], "enter");
            contents.animation.AddClip(contentsAni[1], "leave");
        }
    }

    /// <summary>
    /// Only the callback is acted on: it is invoked by method name after 0.25 s, and a null
    /// callback does nothing.
    /// </summary>
    private void PlayAnimation(string clipName, string callback)
    {
        if (callback != null)
        {
            Invoke(callback, 0.25f);
        }
    }

    int MainMemberIndex { get { return 0; } }
    
    int MaxGroupCount { get {return Game.Common.MaxCardGroupNum; } }

    /// <summary>
    /// Slots below 3 take generals and slots from 3 up take equipment, as GetCardEnableList and
    /// OnBtnEquiBtnClicked use it.
    /// </summary>
    int MaxGeneralCard { get { return 3; } }

    /// <summary>
    /// ChangeGroupMember copies this many IDs, so each stored group ID list needs at least 7
    /// entries.
    /// </summary>
    int MaxCardGroupMemberNum { get {return 7; } }
    float GroupTweenDuration { get { return 0.25f; } }
    int MaxLeadingValue { get {return GameApp.Instance.SelfData.MaxLeadingValue; } }
    
    /// <summary>
    /// These properties read SelfData live, so changes made through them change the player's stored
    /// groups directly.
    /// </summary>
    public List<List<Game.Card>> CardGroups {get{return GameApp.Instance.SelfData.CardGroupDataList;}}
    List<Game.Card> CardList{get{return MainUIGeneral.GetCardAlbumList();}}
    List<List<string>> GroupIDList{get{return GameApp.Instance.SelfData.CardGroupList;}}

    public int CurrentGroup
    {
        get{return GameApp.Instance.SelfData.CurrentGroupID;}
        set{GameApp.Instance.SelfData.CurrentGroupID = value;}
    }

    /// <summary>
    /// Slot of the PvP group being edited: 0 to 2 from the three group-member handlers, 3 plus the
    /// button index from the equipment buttons.
    /// </summary>
    int _groupMemberIndex;

	public int GroupMemberIndex 
    {
		get{ return _groupMemberIndex;} 
		set { _groupMemberIndex = value;}
	}

	private void Start()
    {
    }

    /// <summary>
    /// Adds the PvpQualifying prefab under contents, 80 units lower than its own position, and
    /// keeps its WidgetsCollector for SetupBasicWidget.
    /// </summary>
    void SetupBasicUI(GameObject parent)
    {	
        GameObject obj = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/PvpQualifying") as GameObject);
        obj.transform.localPosition += Vector3.down * 80;
        widgets = obj.GetComponent<WidgetsCollector>();
        this.basicUI = obj;
    }

    void SetupBattleGroupSelector(GameObject parent)
    {
    }

    /// <summary>
    /// Reads widgets from the prefab's collects array by fixed index, so the prefab's collect order
    /// must match these numbers; a missing or reordered entry breaks the cast or GetComponent
    /// below.
    /// </summary>
    void SetupBasicWidget()
    {
        QAInfoBtn = widgets.collects[0] as GameObject;
        editGroupBtn = (widgets.collects[4] as GameObject).GetComponent<UIImageButton>();
        Redeem = (widgets.collects[5] as GameObject).GetComponent<UIButton>();
        Record = (widgets.collects[6] as GameObject).GetComponent<UIImageButton>();
        Ranking = (widgets.collects[7] as GameObject).GetComponent<UIImageButton>();
        Combat = (widgets.collects[10] as GameObject).GetComponent<UILabel>();
        
        Rank1 = (widgets.collects[15] as GameObject).GetComponent<UISprite>();
        Rank2 = (widgets.collects[16] as GameObject).GetComponent<UISprite>();
        Rank3 = (widgets.collects[17] as GameObject).GetComponent<UISprite>();
        Rank4 = (widgets.collects[18] as GameObject).GetComponent<UISprite>();
        Rank5 = (widgets.collects[19] as GameObject).GetComponent<UISprite>();
        RankTexture = widgets.collects[20] as GameObject;
        integralLabel = (widgets.collects[21] as GameObject).GetComponent<UILabel>();
        integralValue = (widgets.collects[22] as GameObject).GetComponent<UILabel>();
        timeValue = (widgets.collects[24] as GameObject).GetComponent<UILabel>();
        cdtimeLabel = (widgets.collects[25] as GameObject).GetComponent<UILabel>();
        cdtimeValue = (widgets.collects[26] as GameObject).GetComponent<UILabel>();
        Reset = widgets.collects[27] as GameObject;
        RefreshBtn = widgets.collects[28] as GameObject;
        CDTimeObj = widgets.collects[29] as GameObject;
        resetLabel = (widgets.collects[30] as GameObject).GetComponent<UILabel>();
        
        Integral = widgets.collects[32] as GameObject;
        ReSetBtn = widgets.collects[33] as GameObject;
        BattleBtn = widgets.collects[34] as GameObject;
        pvpRankInfo = widgets.collects[35] as GameObject;
        pvpCombat = (widgets.collects[36] as GameObject).GetComponent<UILabel>();
        pvpRankTexture = widgets.collects[37] as GameObject;
        pvpRank1 = (widgets.collects[38] as GameObject).GetComponent<UISprite>();
        pvpRank2 = (widgets.collects[39] as GameObject).GetComponent<UISprite>();
        pvpRank3 = (widgets.collects[40] as GameObject).GetComponent<UISprite>();
        pvpRank4 = (widgets.collects[41] as GameObject).GetComponent<UISprite>();
        pvpRank5 = (widgets.collects[42] as GameObject).GetComponent<UISprite>();
        BattleConfirm = widgets.collects[43] as GameObject;
        BattleValue = (widgets.collects[44] as GameObject).GetComponent<UILabel>();
        ResetBtnSprite = (widgets.collects[45] as GameObject).GetComponent<UISprite>();
        comboPos = widgets.collects[46] as GameObject;
        pvpComboPos = widgets.collects[47] as GameObject;
        rankLabel = (widgets.collects[48] as GameObject).GetComponent<UILabel>();
        pvpRankLabel = (widgets.collects[49] as GameObject).GetComponent<UILabel>();
        pvpBattleLabel = (widgets.collects[50] as GameObject).GetComponent<UILabel>();
        
        BattleLabel = (widgets.collects[52] as GameObject).GetComponent<UILabel>();
        rankBGSprite = (widgets.collects[54] as GameObject).GetComponent<UISprite>();
        ButtomWindow = widgets.collects[55] as GameObject;
        pvpItemPos = widgets.collects[56] as GameObject;
        RightWindow = widgets.collects[57] as GameObject;
        RefreshBtnBG = (widgets.collects[58] as GameObject).GetComponent<UISprite>();
        CountDownPanel = widgets.collects[59] as GameObject;
        CountDown = (widgets.collects[60] as GameObject).GetComponent<UILabel>();
    }
	
    /// <summary>
    /// Writes the whole PvP group's power into the Combat label. The index check returns early when
    /// cardGroupIndex is outside the stored group list.
    /// </summary>
    void PvpGroupPower(int cardGroupIndex)
    {
        if (cardGroupIndex < 0 || cardGroupIndex >= GameApp.Instance.SelfData.CardGroupDataList.Count)
		{
			return;
		}
        int subScore = 0;
        List<Game.Card> checkGroup = GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId];

        foreach (Game.Card card in checkGroup)
        {
            if (card == null)
            {
                continue;
            } 
            List<Game.Card> cardGroup = new List<Game.Card>();
            cardGroup.Add(card);
            subScore += FightingFormula.CardGroupPower(cardGroup, GameApp.Instance.SelfData.MilitarySaintLevel);
        }

        // The label shows the whole-group figure from CardGroupPower, after translated text
        // 5000251.
        int totalGroupScore = FightingFormula.CardGroupPower(Pvp.cardGroupId);
        Combat.text = CommonData.Instance.TranslatedString(5000251) + totalGroupScore.ToString();
    }

    /// <summary>
    /// Two-argument overload, used only for QAInfoBtn: clears the button's onClick list and routes
    /// it to OnBtnNotOpen.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnNotOpen);
        MainUIGeneral.AddCourseButton(button,"BattleRoundPage",courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);	
    }

    /// <summary>
    /// Opens the rules overlay through OnQAInfoBtn.
    /// </summary>
    void OnBtnNotOpen ()
    {
        OnQAInfoBtn();
    }

    /// <summary>
    /// The seven main buttons use the three-argument SetupBtn, which sends clicks to OnBtnClicked;
    /// QAInfoBtn uses the two-argument one.
    /// </summary>
    void SetupBtnWidget()
    {
        SetupBtn(editGroupBtn.gameObject, CommonData.Instance.TranslatedString(5000141), "TeamCompiled");
        SetupBtn(Redeem.gameObject, CommonData.Instance.TranslatedString(5000246), "Redeem");
        SetupBtn(Record.gameObject, CommonData.Instance.TranslatedString(5000245), "Record");
        SetupBtn(Ranking.gameObject, CommonData.Instance.TranslatedString(5000244), "Ranking");
        
        SetupBtn(RefreshBtn, CommonData.Instance.TranslatedString(5000247), "RefreshPlayerBtn");
        SetupBtn(ReSetBtn, CommonData.Instance.TranslatedString(5120062), "ReSetBtn");
        SetupBtn(BattleBtn, CommonData.Instance.TranslatedString(5120061), "BattleBtn");
        SetupBtn(QAInfoBtn, "QAInfoBtn");
    }    
    
    /// <summary>
    /// Opens UIEditGroup for an equipment slot: the slot is 3 plus the button's place in EquiBtns,
    /// so the second equipment button edits slot 4. An empty button is sent as the edit ID
    /// "Equipment".
    /// </summary>
    public void OnBtnEquiBtnClicked(GameObject item)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if(item.GetComponent<CardButton>() != null)
            {
                groupCardObj = item.transform.parent.gameObject;
            }

            if(item.GetComponent<CardButton>().ButtonCard != null)
            {
                Main.Instance.SelectEditCardID = item.GetComponent<CardButton>().ButtonCard.ID;	
            }
            else
            {
                Main.Instance.SelectEditCardID = "Equipment";
            }
            CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
            GroupMemberIndex = EquiBtns.IndexOf(item) + MaxGeneralCard;
            UIPageManager.UIPage page = manager.PushPage("UIEditGroup");
            page.GetComponent<UIEditGroup>().thisCardObj = this.groupCardObj;
            FakeHiding();
        }
    }
    
    /// <summary>
    /// Sets the label of image buttons only, then routes clicks to OnBtnEquiBtnClicked with the
    /// tutorial, sound and double-click helpers.
    /// </summary>
    void SetupEquiBtn(GameObject button, string text, string courseNumber)
    {
        if (button.GetComponent<UIImageButton>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = text;	
        }
		MainUIGeneral.AddCourseButton(button, "battleCheck", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnEquiBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);	
    }

    /// <summary>
    /// Top title bar object made by SetupAniTop; FakeHiding and OnCardBtnClick destroy it and the
    /// next SetupUIWidgets makes a new one.
    /// </summary>
    GameObject aniTop = null;

    /// <summary>
    /// True while the rules overlay is open, so a second QA click does nothing;
    /// SetModelObjsStatus(true) clears it.
    /// </summary>
    bool doInfo = false; 
    bool modelRotate;
    bool pvpOutRotate;
    /// <summary>
    /// While true, Update turns the opponent models toward 180 on y each frame.
    /// </summary>
    bool pvpInRotate;
    /// <summary>
    /// True while an opponent's team is shown, so SetModelObjsStatus(true) shows the opponent panel
    /// again after the rules overlay.
    /// </summary>
    bool showBattle;


    /// <summary>
    /// Creates the top title, with back wired to OnBackPage and home to GotoMainPage, saves the top
    /// frame position, and puts the widgets into the opponent-list state with the team-view parts
    /// hidden. The bottom window and edit button go on layer "PCName", which SetModelObjsStatus
    /// switches.
    /// </summary>
    void SetupAniTop()
    {   
        UIGeneralTopTitle uiGeneralTopTitle = null;        
        uiGeneralTopTitle = UIGeneralTopTitle.ShowTop(
            contents, 
            CommonData.Instance.TranslatedString(5000243),
            OnBackPage, 
            GotoMainPage, 
            null, 
            null, 
            null,
            0,
            m_iCamp,
            true);
        uiGeneralTopTitle.name = "Ani_Top";
        aniTop = uiGeneralTopTitle.gameObject;
        ReSetTopObjPos = Main.Instance.topFrame.topObj.transform.localPosition;
        Integral.SetActive(true);
        ReSetBtn.SetActive(false);
        BattleBtn.SetActive(false);
        pvpComboPos.SetActive(false);
        
        pvpBattleLabel.gameObject.SetActive(false);
        BattleLabel.gameObject.SetActive(false);
        pvpRankLabel.gameObject.SetActive(false);
        
        RankTexture.gameObject.SetActive(true);
        pvpRankTexture.gameObject.SetActive(true);
        ButtomWindow.layer = LayerMask.NameToLayer("PCName");
        editGroupBtn.gameObject.layer = LayerMask.NameToLayer("PCName");
    }
    
    /// <summary>
    /// Leaves the page, pops to the root page and pushes MainPage.
    /// </summary>
    private void GotoMainPage()
    {
        LeavePage();
        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage ("MainPage");
    }

    public void SetIntegralStatus(bool show)
    {
        if (show)
        {
            Integral.SetActive(true);
        }
        else
        {
            Integral.SetActive(false);
        }
    }

    /// <summary>
    /// Back button: clears Pvp.active and goes to FightingPage 0.4 s later through LeavePageToMain,
    /// guarded by the shared click lock.
    /// </summary>
    private void OnBackPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            Pvp.active = false;
            Invoke("LeavePageToMain", 0.4f);
        }
    }

    /// <summary>
    /// Opens the rules overlay once per opening: hides models and points, then shows the rules
    /// through OnBtnReward(false).
    /// </summary>
    private void OnQAInfoBtn()
    {
        if (!doInfo)
        {
            doInfo = true;
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            
            SetModelObjsStatus(false);
            Integral.SetActive(false);
            OnBtnReward(false);
        }
    }

    /// <summary>
    /// Only the left side leads anywhere: to FightingPage after 0.4 s.
    /// </summary>
    private void OnBtnBackPage(bool isLeft)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (isLeft)
            {
                Invoke("LeavePageToMain", 0.4f);

            }
        }
    }

    /// <summary>
    /// Destroys the models, hides the page, pops to the root and pushes FightingPage.
    /// </summary>
    private void LeavePageToMain()
    {
        if(modelload != null)
        {
            modelload.pvpNameList.Clear();
            modelload.pvpNameList.Clear();
            modelload.DestoryModel();
        }
        FakeHiding();
        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage ("FightingPage");
    }

    /// <summary>
    /// Shows or hides the team view around the rules overlay. For each of up to three player slots,
    /// the NameList count and null checks guard the index; RankList and PowerList are used at the
    /// same index. Showing also restores the opponent labels, clears doInfo and brings back the
    /// opponent panel when showBattle is set.
    /// </summary>
    public void SetModelObjsStatus(bool show)
    {
        if (show)
        {   
            Main.Instance.topFrame.modelCamera.enabled = true;
            if(modelload.NameList.Count >= 1 && modelload.NameList[0] != null)
            {   
                modelload.NameList[0].SetActive(true);
                modelload.RankList[0].SetActive(true);
                modelload.PowerList[0].SetActive(true);
            }
            if(modelload.NameList.Count >= 2 && modelload.NameList[1] != null)
            {   
                modelload.NameList[1].SetActive(true);
                modelload.RankList[1].SetActive(true);
                modelload.PowerList[1].SetActive(true);
            }
            if(modelload.NameList.Count >= 3 && modelload.NameList[2] != null)
            {   
                modelload.NameList[2].SetActive(true);
                modelload.RankList[2].SetActive(true);
                modelload.PowerList[2].SetActive(true);
            }
            ButtomWindow.layer = LayerMask.NameToLayer("PCName");
            Integral.SetActive(true);  
            if(modelload.pvpRankList.Count != 0)
            {
                foreach(GameObject teampos in modelload.pvpRankList)
                {
                    if(teampos != null)
                    {
                        teampos.SetActive(true);
                    }
                }
                foreach(GameObject teampos in modelload.pvpNameList)
                {
                    if(teampos != null)
                    {
                        teampos.SetActive(true);
                    }
                }
                foreach(GameObject teampos in modelload.pvpPowerList)
                {
                    if(teampos != null)
                    {
                        teampos.SetActive(true);
                    }
                }
            }
            doInfo = false;
            if(showBattle)
            {
                pvpComboPos.SetActive(true);
            }
        }
        else
        {
            Main.Instance.topFrame.modelCamera.enabled = false;
            if(modelload.NameList.Count >= 1 && modelload.NameList[0] != null)
            {   
                modelload.NameList[0].SetActive(false);
                modelload.RankList[0].SetActive(false);
                modelload.PowerList[0].SetActive(false);
            }
            if(modelload.NameList.Count >= 2 && modelload.NameList[1] != null)
            {   
                modelload.NameList[1].SetActive(false);
                modelload.RankList[1].SetActive(false);
                modelload.PowerList[1].SetActive(false);
            }
            if(modelload.NameList.Count >= 3 && modelload.NameList[2] != null)
            {   
                modelload.NameList[2].SetActive(false);
                modelload.RankList[2].SetActive(false);
                modelload.PowerList[2].SetActive(false);
            }
            // Moving the bottom window to layer "GUI" takes it off the "PCName" layer used while
            // models are visible.
            ButtomWindow.layer = LayerMask.NameToLayer("GUI");
        }
        
        // In both cases the info model camera and the model combat label are switched off and
        // comboPos is shown.
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        modelload.Combat.SetActive(false);
        comboPos.SetActive(true);
    }

    /// <summary>
    /// Public entry to the rules overlay; unlike OnQAInfoBtn it has no doInfo guard and plays no
    /// sound.
    /// </summary>
    public void OnBtnReward()
    {
        SetModelObjsStatus(false);
        Integral.SetActive(false);
        OnBtnReward(false);
    }
    
    /// <summary>
    /// Only false is handled: the UI is cleared at once and the rules appear 0.15 s later.
    /// </summary>
    private void OnBtnReward(bool isRight)
    {
        if (!isRight)
        {

            StartCoroutine(RunSetUIBeforeShowRule(0f));
            StartCoroutine(RunShowRule(0.15f));
        }
    }

    /// <summary>
    /// Adds the RewardRules prefab under contents at z -600, grows it from 0.01 to full size over
    /// 0.2 s, and passes it the player's rank and this object.
    /// </summary>
    System.Collections.IEnumerator RunShowRule(float wt)
    {
        yield return new WaitForSeconds(wt);
        RewardRules rewardRules = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/RewardRules") as GameObject).GetComponent<RewardRules>();
        rewardRules.gameObject.transform.localPosition = new Vector3(0, 20, -600f);
        rewardRules.gameObject.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(rewardRules.gameObject, 0.2f, Vector3.one);
        rewardRules.Rank = Pvp.rank;  
        rewardRules.parent = this.gameObject;
        rewardRules.gameObject.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Hides the opponent rank, name and power labels; nothing happens while the rank list is
    /// empty.
    /// </summary>
    void CloseModelInfo()
    {
        if(modelload.pvpRankList.Count != 0)
        {
            foreach(GameObject teampos in modelload.pvpRankList)
            {
                if(teampos != null)
                {
                    teampos.SetActive(false);
                }
            }
            foreach(GameObject teampos in modelload.pvpNameList)
            {
                if(teampos != null)
                {
                    teampos.SetActive(false);
                }
            }
            foreach(GameObject teampos in modelload.pvpPowerList)
            {
                if(teampos != null)
                {
                    teampos.SetActive(false);
                }
            }
        }
    }

    System.Collections.IEnumerator RunSetUIBeforeShowRule(float wt)
    { 
        yield return new WaitForSeconds(wt);
        ButtomWindow.layer = LayerMask.NameToLayer("GUI");
        CloseModelInfo();
        comboPos.SetActive(false);
        pvpComboPos.SetActive(false);
    }

    /// <summary>
    /// Creates one PvpItems row per opponent under pvpItemPos and wires its button to
    /// OnOpponentClicked. A button that already has a UIButtonMessage is not wired again, and i
    /// counts only wired buttons, which names their tutorial keys PvpBattleBtn0, PvpBattleBtn1 and
    /// so on. Without opponents or pvpItemPos the list stays empty and nothing is laid out.
    /// </summary>
    private void SetupOpponentItems()
    {
        int i = 0;
        opponentItems = new List<GameObject>();
        if (opponents != null && pvpItemPos != null) {
            Debug.Log("opponents.count:"+opponents.Count);
            foreach (Pvp.Player p in opponents) {
                GameObject item = NGUITools.AddChild(pvpItemPos, Resources.Load ("UILocal/Prefabs/PvpItems") as GameObject);
                opponentItems.Add(item);
                PvpItems pvpItem = item.GetComponent<PvpItems>();
                pvpItem.parent = this.gameObject;
                pvpItem.BattlePlayer = p;
                if (pvpItem.Button.GetComponent<UIButtonMessage>() == null)
                {
                    MainUIGeneral.AddUIButtonMessage(pvpItem.Button.gameObject, this.gameObject, "OnOpponentClicked", UIButtonMessage.Trigger.OnClick);
                    MainUIGeneral.AddCourseButton(pvpItem.Button.gameObject, "PvpBattleBtn",string.Format("PvpBattleBtn{0}",i));
                    MainUIGeneral.AddUIButtonSoundPlayer(pvpItem.Button.gameObject, MainUIGeneral.SoundAgree);
                    MainUIGeneral.AddDoubleClickPreventer(pvpItem.Button.gameObject);	
                    i++;
                }
            }
            LayoutItems();
        }
    }

    /// <summary>
    /// Opens UICardInfoPage for a card in an opponent's row: hides the page buttons, drops the top
    /// title and models, and hides basicUI five frames later. When this page shows again,
    /// SetupUIWidgets sees contents still alive and turns these widgets back on.
    /// </summary>
    public void OnCardBtnClick(GameObject src)
    {
        Debug.Log("OnCardBtnClick");
        Debug.Log("src name:"+src.name);
        timeValue.gameObject.SetActive(false);
        RefreshBtn.SetActive(false);
        editGroupBtn.gameObject.SetActive(false);
        Record.gameObject.SetActive(false);
        Ranking.gameObject.SetActive(false);
        GameObject.Destroy(aniTop);
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);       
        Main.Instance.topFrame.goodsBuy.SetActive(true);
        Main.Instance.topFrame.modelCamera.gameObject.transform.localPosition = new Vector3(0f, -0.1f, -1.65f);
        if(modelload != null)
        {
            modelload.pvpNameList.Clear();
            modelload.pvpNameList.Clear();
            modelload.DestoryModel();
        }
        UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("UICardInfoPage");
        // The clicked card button's parent holds the PvpItems whose player account ID is passed
        // with the card.
        page.GetComponent<UICardInfoPage>().FriendCardInfo(src.GetComponent<CardButton>().parent.GetComponent<PvpItems>().BattlePlayer.accountId.ToString (), src.GetComponent<CardButton>().ButtonCard);
        CDaemon.CallAfterFrames(5, () => 
                                {
            basicUI.SetActive(false);
        });
    }

    /// <summary>
    /// Places row i at y = 60 - 90i off to the right (row 0 at 60, row 1 at -30, row 2 at -120),
    /// scaled to 0.9, then slides all rows in.
    /// </summary>
    private void LayoutItems()
    {
        for (int i = 0; i < opponentItems.Count; i++)
        {
            opponentItems[i].transform.localPosition = new Vector3(500f, (60 - 90 * i), -5);
            opponentItems[i].transform.localScale = Vector3.one * 0.9f;
        }
        RefreshPvpFlyInItem();
    }
    
    /// <summary>
    /// Draws rank as digit sprites named "0" to "9", most significant first, enabling only as many
    /// sprites as it has digits. Example: 4072 gives "4", "0", "7", "2" with the fifth hidden.
    /// Above 99999 all five are set to "9" and their enabled flags are left as they were.
    /// </summary>
    void RankTextureDigits(int rank, UISprite RankSprite1, UISprite RankSprite2, UISprite RankSprite3, UISprite RankSprite4, UISprite RankSprite5 )
    {
        if (rank > 99999)
        {
            RankSprite1.spriteName = RankSprite2.spriteName = RankSprite3.spriteName = RankSprite4.spriteName = RankSprite5.spriteName =  "9";
        }
        else if (rank < 10)
        {
            //one digit
            RankSprite1.spriteName = (rank % 10).ToString();
            RankSprite1.enabled = true;
            RankSprite2.enabled = false;
            RankSprite3.enabled = false;
            RankSprite4.enabled = false;
            RankSprite5.enabled = false;
        }
        else if (rank < 100)
        {
            // two digits
            RankSprite1.spriteName = (rank / 10).ToString();
            RankSprite2.spriteName = (rank % 10).ToString();
            RankSprite1.enabled = true;
            RankSprite2.enabled = true;
            RankSprite3.enabled = false;
            RankSprite4.enabled = false;
            RankSprite5.enabled = false;
        }
        else if (rank < 1000)
        {
            //three digits
            RankSprite1.spriteName = (rank / 100).ToString();
            RankSprite2.spriteName = (rank % 100 / 10).ToString();
            RankSprite3.spriteName = (rank % 10).ToString();
            RankSprite1.enabled = true;
            RankSprite2.enabled = true;
            RankSprite3.enabled = true;
            RankSprite4.enabled = false;
            RankSprite5.enabled = false;
        }
        else if (rank < 10000)
        {
            // four digits
            RankSprite1.spriteName = (rank / 1000).ToString();
            RankSprite2.spriteName = (rank % 1000 / 100).ToString();
            RankSprite3.spriteName = (rank % 1000 % 100 / 10).ToString();
            RankSprite4.spriteName = (rank % 10).ToString();
            RankSprite1.enabled = true;
            RankSprite2.enabled = true;
            RankSprite3.enabled = true;
            RankSprite4.enabled = true;
            RankSprite5.enabled = false;
            
        }
        else if (rank < 100000)
        {
            //five digits
            RankSprite1.spriteName = (rank / 10000).ToString();
            RankSprite2.spriteName = (rank % 10000 / 1000).ToString();
            RankSprite3.spriteName = (rank % 10000 % 1000 / 100).ToString();
            RankSprite4.spriteName = (rank % 10000 % 1000 % 100 / 10).ToString();
            RankSprite5.spriteName = (rank % 10).ToString();
            RankSprite1.enabled = true;
            RankSprite2.enabled = true;
            RankSprite3.enabled = true;
            RankSprite4.enabled = true;
            RankSprite5.enabled = true;
            
        }
    }

    /// <summary>
    /// Same digit drawing as the five-sprite overload, applied to Rank1 to Rank5 with Pvp.rank.
    /// Example: 358 gives "3", "5", "8" with the last two hidden.
    /// </summary>
    void RankTextureDigits()
    {        
        if (Pvp.rank > 99999)
        {
            Rank1.spriteName = Rank2.spriteName = Rank3.spriteName = Rank4.spriteName = Rank5.spriteName = "9";
        }
        else if (Pvp.rank < 10)
        {
            //one digit
            Rank1.spriteName = (Pvp.rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = false;
            Rank3.enabled = false;
            Rank4.enabled = false;
            if (Rank5 != null){
                Rank5.enabled = false;
            }
        }
        else if (Pvp.rank < 100)
        {
            // two digits
            Rank1.spriteName = (Pvp.rank / 10).ToString();
            Rank2.spriteName = (Pvp.rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = false;
            Rank4.enabled = false;
            Rank5.enabled = false;
        }
        else if (Pvp.rank < 1000)
        {
            //three digits
            Rank1.spriteName = (Pvp.rank / 100).ToString();
            Rank2.spriteName = (Pvp.rank % 100 / 10).ToString();
            Rank3.spriteName = (Pvp.rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = false;
            Rank5.enabled = false;
        }
        else if (Pvp.rank < 10000)
        {
            // four digits
            Rank1.spriteName = (Pvp.rank / 1000).ToString();
            Rank2.spriteName = (Pvp.rank % 1000 / 100).ToString();
            Rank3.spriteName = (Pvp.rank % 1000 % 100 / 10).ToString();
            Rank4.spriteName = (Pvp.rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = true;
            Rank5.enabled = false;
            
        }
        else if (Pvp.rank < 100000)
        {
            //five digits
            Rank1.spriteName = (Pvp.rank / 10000).ToString();
            Rank2.spriteName = (Pvp.rank % 10000 / 1000).ToString();
            Rank3.spriteName = (Pvp.rank % 10000 % 1000 / 100).ToString();
            Rank4.spriteName = (Pvp.rank % 10000 % 1000 % 100 / 10).ToString();
            Rank5.spriteName = (Pvp.rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = true;
            Rank5.enabled = true;
            
        }
    }

    /// <summary>
    /// Fills the points and rounds labels: rounds left = VIP base rounds - used today, shown as
    /// "left/base" (base 10, used 4 gives "6/10"); at zero or below it shows "0/base". Extra rounds
    /// are not part of this count.
    /// </summary>
    void RankBattleInfo()
    {        
        integralLabel.text = CommonData.Instance.TranslatedString(5000272);        
        integralValue.text = Game.PlayerData.Instance.pvpPoint[1].ToString();
        if(CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxPvpRound - GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpType.RankBattle] >0)
        {
            timeValue.text = CommonData.Instance.TranslatedString(5000242)+ " " + (CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxPvpRound - GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpType.RankBattle]
                                                                                                                           ).ToString() + "/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxPvpRound;
        }
        else
        {
            timeValue.text = CommonData.Instance.TranslatedString(5000242)+ "0/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxPvpRound;
        }
        cdtimeValue.text = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].pvpCooldown.ToString();
        Reset.SetActive(false);
    }

    /// <summary>
    /// Runs only once the widgets exist (cdtimeValue set). During the rank-battle cooldown it shows
    /// the timer, the reset cost and the reset button and hides every opponent button; after it, it
    /// restores the refresh text and shows the buttons again.
    /// </summary>
    private void Update()
    {
        if(cdtimeValue != null)
        {
            if((int)Game.PlayerData.Instance.pvpCooldown[Pvp.PvpType.RankBattle].TotalSeconds > 0)
            {      
                // Once doBattle is set the timer widgets are left alone, but the opponent buttons
                // below are still hidden.
                if(!doBattle)
                {
                    CDTimeObj.SetActive(true);
                    if(RefreshBtn.activeSelf && RefreshBtn.GetComponent<UIImageButton>() != null)
                    {
                        RefreshBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000248);
                    }
                    cdtimeLabel.enabled = true;
                    cdtimeValue.enabled = true;
                    cdtimeLabel.text = CommonData.Instance.TranslatedString(5000268);
                    cdtimeValue.text = Main.Instance.RankBattleTime;
                    resetLabel.text = GameSettings.Instance.Get("ResetPvpCooldownCost").n.ToString();
                    timeValue.enabled = true;
                    // The reset button appears only when Main.Instance.RankBattleTime gives a
                    // non-empty text.
                    if(cdtimeValue.text.Length > 0)
                    {
                        Reset.SetActive(true); 
                    }
                }
                if(opponentItems != null)
                {
                    foreach(GameObject checkItem in opponentItems)
                    {
                        if(checkItem != null)
                        {
                            PvpItems CheckPvpItem = checkItem.GetComponent<PvpItems>();
                            CheckPvpItem.Button.gameObject.SetActive(false);
                        }
                    }
                }
            }
            else if((int)Game.PlayerData.Instance.pvpCooldown[Pvp.PvpType.RankBattle].TotalSeconds <= 0)
            {                
                if(RefreshBtn.activeSelf && RefreshBtn.GetComponent<UIImageButton>() != null)
                {
                    RefreshBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000247);
                }
                cdtimeLabel.enabled = false;
                cdtimeValue.enabled = false;
                CDTimeObj.SetActive(false);
                Reset.SetActive(false);
                timeValue.enabled = true;
                if(opponentItems != null)
                {
                    foreach(GameObject checkItem in opponentItems)
                    {
                        if(checkItem != null)
                        {
                            PvpItems CheckPvpItem = checkItem.GetComponent<PvpItems>();
                            CheckPvpItem.Button.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }

        // Each frame moves each opponent model a part of the way toward 180 on y, the part set by
        // Time.deltaTime * smoothIN.
        if (pvpInRotate)
        {
            Quaternion Rot = Quaternion.Euler(0, 180, 0); 
            for (int i = 0; i < modelload.pvpList.Count; i++)
            {
                if (modelload.pvpList[i] != null)
                {
                    modelload.pvpList[i].transform.rotation = Quaternion.Slerp(modelload.pvpList[i].transform.rotation, Rot, Time.deltaTime * smoothIN);
                }
            }
            StartCoroutine(runPvpIn(0.5f));   
        }
    }

    /// <summary>
    /// Clears pvpOutRotate after wt seconds.
    /// </summary>
    System.Collections.IEnumerator runPvpIn(float wt)
    {
        yield return new WaitForSeconds(wt);
        pvpOutRotate = false;
    }

    /// <summary>
    /// After wt seconds plays each opponent model's exit and destroys it 7 s later; the rank, name
    /// and power labels are destroyed after 0.5 s.
    /// </summary>
    System.Collections.IEnumerator runPvpOut(float wt)
    {
        yield return new WaitForSeconds(wt);
        for (int i = 0; i < modelload.pvpList.Count; i++)
        {
            if (modelload.pvpList[i] != null)
            {         
                modelload.pvpList[i].GetComponent<UICharacter>().Out();
                GameObject.Destroy(modelload.pvpList[i], 7.0f);
            }
        }
        foreach(GameObject teampos in modelload.pvpRankList)
        {
            if(teampos != null)
            {
                GameObject.Destroy(teampos, 0.5f);
            }
        }
        foreach(GameObject teampos in modelload.pvpNameList)
        {
            if(teampos != null)
            {
                GameObject.Destroy(teampos, 0.5f);
            }
        }
        foreach(GameObject teampos in modelload.pvpPowerList)
        {
            if(teampos != null)
            {
                GameObject.Destroy(teampos, 0.5f);
            }
        }        
        pvpOutRotate = false;
    }

    /// <summary>
    /// Shows the clicked opponent's team when actions are allowed: loads their models, plays
    /// entrances, slides the rows away, fills the rank and power panel, and switches to the Reset
    /// and Battle buttons.
    /// </summary>
    void DoShowPvpTeam(GameObject src)
    {
        if(canDoAction)
        {
            SetPvpTeamData(src);
            for (int i = 0; i < modelload.pvpList.Count; i++)
            {
                modelload.pvpList[i].GetComponent<UICharacter>().In();
            }              
            PvpFlyOutTime();
            SetPvpTeamInfo(src);
            SetShowPvpTeamStatus();
        }
    }

    /// <summary>
    /// src is a row's button, and its parent holds the PvpItems. The first three cards of that
    /// player are read, so the card list needs at least three entries, though entries may be null;
    /// each non-null card gets a model placed as a mirror of the player's own side.
    /// </summary>
    private void SetPvpTeamData(GameObject src)
    {
        if(src.transform.parent.gameObject.GetComponent<PvpItems>() != null)
        {
            modelload.pvpCards.Clear();
            List<Game.Card> checkCard = new List<Game.Card>();
            checkCard.Add(src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[0]);
            checkCard.Add(src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[1]);
            checkCard.Add(src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[2]);
            modelload.pvpCards = checkCard;
            modelload.pvpSaintLevel = src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.militarySaintLevel;
        
            modelload.pvpList.Clear();
            modelload.pvpRankList.Clear();
            modelload.pvpNameList.Clear();
            modelload.pvpPowerList.Clear();
            if( src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[0] != null)
            {
                modelload.modelLoadCharacter(src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[0].Info, src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[0].Star,
                                             new Vector3(0.5f, 0f, -0.3f),new Vector3(0, -165f, 0));
            } 
        
            if( src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[1] != null)
            {
                modelload.modelLoadCharacter( src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[1].Info, src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[1].Star,
                                             new Vector3(0.35f, 0f, 0), new Vector3(0f, -135f, 0f));
            }
        
            if( src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[2] != null)
            {
                modelload.modelLoadCharacter(  src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[2].Info, src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.cards[2].Star,
                                             new Vector3(0.2f, 0f, 0.3f),new Vector3(0f, -135f, 0f));
            }
            modelload.SetPvpRankPos();
            modelload.LoadPvpNames();
            modelload.SetPvpNameListPos();
        }
    }

    /// <summary>
    /// Clears all five rank digits, redraws them from the opponent's rank, and writes their power
    /// after translated text 5000252.
    /// </summary>
    private void SetPvpTeamInfo(GameObject src)
    {
        pvpRank1.enabled = false;
        pvpRank2.enabled = false;
        pvpRank3.enabled = false;
        pvpRank4.enabled = false;
        pvpRank5.enabled = false;
        RankTextureDigits(src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.rank, pvpRank1, pvpRank2, pvpRank3, pvpRank4, pvpRank5);
        pvpCombat.text = CommonData.Instance.TranslatedString(5000252) + src.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.power;
        pvpRankInfo.SetActive(true);
        BattleLabel.text = CommonData.Instance.TranslatedString(5000253);
        pvpBattleLabel.text = CommonData.Instance.TranslatedString(5000254);     
    }

    /// <summary>
    /// Switches the widgets to the team-view state: refresh and rounds hidden, Reset and Battle
    /// shown, models marked as turned and showBattle set.
    /// </summary>
    private void SetShowPvpTeamStatus()
    {
        RefreshBtn.SetActive(false);
        ReSetBtn.SetActive(true);
        BattleBtn.SetActive(true);
        timeValue.gameObject.SetActive(false);
        BattleValue.gameObject.SetActive(false);
        rankLabel.gameObject.SetActive(false);
        BattleConfirm.SetActive(true);
        modelRotate = true;
        pvpInRotate = false;
        showBattle = true;
        
        comboPos.SetActive(true);
        pvpComboPos.SetActive(true);
        pvpBattleLabel.gameObject.SetActive(true);
        BattleLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Last clicked opponent button; StartBattle and AfterShowBuyGoldTip read its parent's
    /// PvpItems. It is stored before the click lock is checked.
    /// </summary>
    GameObject targetPvp = null;

    /// <summary>
    /// With PVPTeamViewSwitch 1 the opponent's team is shown first and Battle starts the fight; any
    /// other value starts it at once.
    /// </summary>
    private void OnOpponentClicked(GameObject src)
    {
        targetPvp = src;
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            
            if(GameSettings.Instance.PVPTeamViewSwitch == 1)
            {
                DoShowPvpTeam(src);
            }
            else
            { 
                doBattle = true; 
                StartBattle();
            }  
        }
    }

    /// <summary>
    /// Checks run in this order: no PvpItems on the target's parent does nothing; an empty first
    /// slot shows a message; an active cooldown offers a paid reset; no rounds left shows the VIP
    /// upgrade tip; base rounds used up with extra rounds left shows the extra-round cost tip;
    /// otherwise the round starts.
    /// </summary>
    void StartBattle()
    {
        int vits = 0;
        foreach(Game.Card card in GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId])
        {
            if(card != null)
            {
                vits += card.Info.Cost;
            }
        }
        
        int maxVit = GameApp.Instance.SelfData.MaxLeadingValue;
        int maxPvp = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxPvpRound;
        int extraPvp = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].extraPvpRound;
        int currentPvp = GameApp.Instance.SelfData.dailyPvpCount[(int) Pvp.PvpType.RankBattle];
        if (targetPvp.transform.parent.GetComponent<PvpItems>() != null)
        {
            List<Game.Card> cards = CardGroups[Pvp.cardGroupId];
            if(cards[0] == null)
            {
                UIMessageBoxInfo infoMB = new UIMessageBoxInfo();
                infoMB.title = CommonData.Instance.TranslatedString(5000031);
                infoMB.infomation = MainUIGeneral.FormatString(5000163);
                infoMB.okString = CommonData.Instance.TranslatedString(5000014);
                // The single callback slot is left null, so the box has nothing to run on OK.
                UIMessageBox.Show(infoMB, panel, new System.Action[1]);
            }
            else if((int)Game.PlayerData.Instance.pvpCooldown[Pvp.PvpType.RankBattle].TotalSeconds > 0 )
            {
                UIMessageBox.Show(PagePanel,
                                  CommonData.Instance.TranslatedString(5000031),
                                  string.Format(MainUIGeneral.FormatString(8503003), GameSettings.Instance.Get("ResetPvpCooldownCost").n),
                                  CommonData.Instance.TranslatedString(5000660),
                                  () => 
                                  {  
                                     ResetTime();
                                  },
                                  CommonData.Instance.TranslatedString(5000661),
                                  () => 
                                  {  
                                  });   
            }
            else if(maxPvp + extraPvp - currentPvp == 0)
            {
                ShowUpgrageVIPTip();
            }
            else if(maxPvp <= currentPvp && maxPvp + extraPvp > currentPvp)
            {
                ShowBuyGoldTip(maxPvp + extraPvp - currentPvp + "/" + extraPvp);
            }
            else
            {
                // The two static fields are set before StartRound. Its second argument is false
                // here and true on the path after the extra-round cost tip; the second delegate
                // shows a loading box.
                BountyChallengePage.PvpUseBountyChallenge = 0;
                Pvp.LeaveType    = 1;
                PvpRankBattle.StartRound(targetPvp.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.accountId, false, delegate(bool ok, System.String opponent)
                                    {
                    CheckBattle(ok, opponent);
                }, delegate()
                                    {
                    UILoadingBox.Show(panel, new Vector3(0f, 0f, -800f), 0.5f);
                });
            }  
        }
    }
    

    /// <summary>
    /// Buy action of the VIP upgrade tip goes through BuyCoin to the coin store.
    /// </summary>
    private void ShowUpgrageVIPTip()
    {
        Window.Vip.ShowUpgrageVIPTip(PagePanel, BuyCoin);
    }


    
    /// <summary>
    /// count is the "left/extra" text built in StartBattle, shown with the ExtraPvpCost setting.
    /// </summary>
    private void ShowBuyGoldTip(string count)
    {
        Window.Vip.ShowVipInfoTip(PagePanel, string.Format(MainUIGeneral.FormatString(5000278), GameSettings.Instance.Get("ExtraPvpCost").n, count), AfterShowBuyGoldTip);
    }
    
    /// <summary>
    /// Confirm action of the extra-round tip: sends the player to buy gold if short, otherwise
    /// starts the round with the second StartRound argument true.
    /// </summary>
    private void AfterShowBuyGoldTip()
    {
        // This checks ExtraPvpCost, the same cost the tip shown before it quotes.
        if(GameApp.Instance.SelfData.GoldCoin < GameSettings.Instance.Get("ExtraPvpCost").n)
        {
            Window.Vip.ShowBuyGold(PagePanel, BuyCoin);
        }
        else
        {
            BountyChallengePage.PvpUseBountyChallenge = 0;
            Pvp.LeaveType    = 1;
            PvpRankBattle.StartRound(targetPvp.transform.parent.gameObject.GetComponent<PvpItems>().BattlePlayer.accountId, true, delegate(bool ok, System.String opponent)
                                {
                CheckBattle(ok, opponent);
            }, delegate()
                                {
                UILoadingBox.Show(panel, new Vector3(0f, 0f, -800f), 0.5f);
            });
        }
    }

    /// <summary>
    /// Only a failed start is handled here: a box whose OK reloads the opponents, through
    /// RunReSetRefreshItem in team view or DoNoShowTeamViewRefresh otherwise.
    /// </summary>
    void CheckBattle(bool ok, string opponent = "opponent")
    {
        Debug.Log("CheckBattle");
        if (!ok)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5000265);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            System.Action[] callbacks = new System.Action[1];
            if(GameSettings.Instance.PVPTeamViewSwitch == 1)
            {
                callbacks[0] = RunReSetRefreshItem;
            }
            else
            {
                callbacks[0] = DoNoShowTeamViewRefresh;
            }
            UIMessageBox.Show(info, panel, callbacks);
        }
    }

    /// <summary>
    /// Hides the refresh button and starts the fly-out, which refreshes the rows 0.7 s later.
    /// </summary>
    void DoNoShowTeamViewRefresh()
    {        
        RefreshBtn.SetActive(false);
        RefreshPvpFlyOutItem();
    }

    /// <summary>
    /// Adds the prepaid gift button at a fixed spot under parent, wired to OnPrepaidGiftClick.
    /// </summary>
    void SetupPrepaidGiftButton(GameObject parent)
    {
        PrepaidGiftButton obj = PrepaidGiftButton.Show(parent, new Vector3(-431f, 155, 0), string.Empty);
        MainUIGeneral.AddUIButtonMessage(obj.gameObject, this.gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(obj.gameObject, "cardgrouppage", "prePaidGiftBtn");
		MainUIGeneral.AddUIButtonSoundPlayer(obj.gameObject, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(obj.gameObject);	
    }
    
    /// <summary>
    /// Leaves the page and schedules OnLeaveCompleted_PrepaidGift by name 0.25 s later through
    /// PlayAnimation.
    /// </summary>
    void OnPrepaidGiftClick(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        LeavePage();
        PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
    }
    
    /// <summary>
    /// Three-argument overload for the main buttons: sets the child label text if there is one,
    /// registers the tutorial key under catagory and routes clicks to OnBtnClicked; BattleBtn gets
    /// the start sound, the others the agree sound.
    /// </summary>
    void SetupBtn(GameObject button, string text, string courseNumber)
    {
        if (button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = text;
        }
		MainUIGeneral.AddCourseButton(button, catagory, courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        if(button == BattleBtn)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(button, "Sound/UI/UI_start");
        }
        else
        {
            MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        }
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Makes the PvP card group the player's current group.
    /// </summary>
    public void UpdateTeamGroupInfo(int index)
    {
        UpdateMainGeneralSkillInfo(Pvp.cardGroupId);
        CurrentGroup = Pvp.cardGroupId;
    }

    /// <summary>
    /// Copies PvpRankBattle.opponents into opponents, sorts them by rank, builds the rows, and
    /// redraws the rank digits and the rounds and points labels.
    /// </summary>
    private void UpdatePvpRankBattleInfo()
    {
        opponents = new List<Pvp.Player>();
        opponents = PvpRankBattle.opponents.Cast<Pvp.Player>().ToList();
        bool flat = true;
        if (flat != true)
        {
            PvpRankBattle.GetData(delegate(bool result, System.String msg)
                                  {
                if (result)
                {
                    UpdatePvpRankBattleInfo();
                }
            });
        }
        else
        {
            // Ascending rank puts the lowest number first: ranks 120, 45, 300 become 45, 120, 300,
            // and row 0 is at the top.
            PvpRankBattlePage.UpgradeOpponentsCompare comparer = new PvpRankBattlePage.UpgradeOpponentsCompare();
            opponents.Sort(comparer);
            SetupOpponentItems();
            Debug.Log("pvp rank:"+Pvp.rank);
            RankTextureDigits();
            RankBattleInfo();
        }
    }

    private void UpdateMainGeneralSkillInfo(int groupIndex)
    {
    }
        
    /// <summary>
    /// Opens UIEditGroup for slot 0; an empty slot is sent as the edit ID "none". The next two
    /// handlers do the same for slots 1 and 2.
    /// </summary>
    private void OnMainGroupMemberSelect(GameObject item)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if(item.GetComponent<CardButton>().ButtonCard != null)
            {
                Main.Instance.SelectEditCardID = item.GetComponent<CardButton>().ButtonCard.ID;	
            }
            else
            {
                Main.Instance.SelectEditCardID = "none";
            }
            CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
            GroupMemberIndex = 0;
            manager.PushPage("UIEditGroup");
            FakeHiding();
        }
    }
    
    private void OnSecoundGroupMemberSelect(GameObject item)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if(item.GetComponent<CardButton>().ButtonCard != null)
            {
                Main.Instance.SelectEditCardID = item.GetComponent<CardButton>().ButtonCard.ID;	
            }
            else
            {
                Main.Instance.SelectEditCardID = "none";
            }
            CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
            GroupMemberIndex = 1;
            manager.PushPage("UIEditGroup");
            FakeHiding();
        }
    }
    private void OnThirdGroupMemberSelect(GameObject item)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if(item.GetComponent<CardButton>().ButtonCard != null)
            {
                Main.Instance.SelectEditCardID = item.GetComponent<CardButton>().ButtonCard.ID;	
            }
            else
            {
                Main.Instance.SelectEditCardID = "none";
            }
            CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
            GroupMemberIndex = 2;
            manager.PushPage("UIEditGroup");
            FakeHiding();
        }
    }
    
    /// <summary>
    /// Clears every slot except slot 0, sends the group, and stores it back.
    /// </summary>
    void ResetGroup(int groupIndex)
    {
        List<string> group = GroupIDList[groupIndex];
        for (int i = 1; i < group.Count; i++)
        {
            group[i] = string.Empty;
        }
        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, group);
        GroupIDList[groupIndex] = group;
    }
    
    /// <summary>
    /// Returns only the cards to disable in the selector: cards already in the PvP group, cards of
    /// the wrong type for the slot, and cards costing more than the leading value left. The slot
    /// being replaced is not counted, so with maximum 50 and costs 20, 15 and 10 while editing slot
    /// 1, 30 is used, 20 is left, and a card costing 22 is disabled.
    /// </summary>
    Dictionary<string, CardEnable> GetCardEnableList(List<Game.Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> disableCards = new Dictionary<string, CardEnable>();
        Game.CardType type = _groupMemberIndex < MaxGeneralCard ? Game.CardType.General : Game.CardType.Equipment;
        int totalVit = MaxLeadingValue;
        int usedVit = 0;
        List<Game.Card> group = CardGroups[Pvp.cardGroupId];
        for (int i = 0; i < group.Count; i++)
        {
            if (group[i] != null && i != _groupMemberIndex)
            {
                usedVit += group[i].Info.Cost;
            }
        }
        int leftLeading = totalVit - usedVit;
        List<Game.Card> disableList = CardList.FindAll( 
            delegate(Game.Card card) 
            {
                if (group.Contains(card))
                {
                    return true;
                }
                if (card.Info.Type != type)
                {
                    return true;
                }
                if (card.Info.Cost > leftLeading)
                {
                    return true;
                }
                return false;
            }
                );
        foreach (Game.Card card in disableList)
        {
            disableCards[card.ID] = CardEnable.Disable;
        }
        
        return disableCards;
    }
    
    /// <summary>
    /// Closes the selector, rebuilding the page when it has left, or at once when there is no
    /// selector, then forgets it.
    /// </summary>
    void LeaveSSCardPage(CardSelector selector)
    {
        if (selector != null)
        {
            selector.LeaveFunction(OnSelectCardPageBack);
        }
        else
        {
            OnSelectCardPageBack(null);
        }
        cardselector = null;
    }
    
    /// <summary>
    /// Rebuilds the page UI under the host page's panel.
    /// </summary>
    void OnSelectCardPageBack(UIPageAnimation uiPageAnim)
    {
        SetupUIWidgets(topPage.PagePanel.gameObject);	
    }
    
    /// <summary>
    /// Removing writes an empty ID into the edited slot, then closes the selector like a normal
    /// exit.
    /// </summary>
    void OnRemoveGroupCard(CardSelector selector)
    {
        ChangeMemberProcess(string.Empty);
        if (selector != null)
        {
            selector.LeaveFunction(OnSelectCardPageBack);
        }
        else
        {
            OnSelectCardPageBack(null);
        }
        cardselector = null;
    }
    
    /// <summary>
    /// Card chosen in the selector and waiting for OK in the preview.
    /// </summary>
    Game.Card _cardSelectInList;
    
    /// <summary>
    /// A null choice is ignored; otherwise the card is kept and previewed.
    /// </summary>
    void OnCardSelect(Game.Card cardBtnOnSelect, UILabel bottomLeft, UILabel bottomRight)
    {
        if (cardBtnOnSelect == null)
        {
            return;
        }
        _cardSelectInList = cardBtnOnSelect;
        ShowCardSampleInfoPage(_cardSelectInList);
    }
    
    /// <summary>
    /// Changes the slot locally and marks the PvP group as changed, at most once in
    /// Main.Instance.GroupChangeIDs; FormCardGroupToServer sends it later.
    /// </summary>
    void ChangeMemberProcess(string cardID)
    {
        ChangeGroupMember(Pvp.cardGroupId, _groupMemberIndex, cardID);
        if (!Main.Instance.GroupChangeIDs.Contains(Pvp.cardGroupId))
        {
            Main.Instance.GroupChangeIDs.Add(Pvp.cardGroupId);
        }
    }
        
    /// <summary>
    /// Preview OK: puts the chosen card in the edited slot, closes the selector, and drops both
    /// references.
    /// </summary>
    void OnChangeGroupCardConfirm(UIPageAnimation uiPageAnim)
    {
        ChangeMemberProcess(_cardSelectInList.ID);
        if (cardselector != null)
        {
            cardselector.LeaveFunction(OnSelectCardPageBack);
        }
        cardselector = null;
        cardSampleInfoPage = null;
    }
    
    void OnCardSelectCancel(UIPageAnimation uiPageAnim)
    {
        cardSampleInfoPage = null;
        _cardSelectInList = null;
    }
    
    void SendChangeGroupMemberMsg(int groupIndex, List<string> groupIDs)
    {
        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, groupIDs);
    }
    
    /// <summary>
    /// Copies the first MaxCardGroupMemberNum IDs into a new list, puts cardID at switchIndex, and
    /// stores the new list in place of the old one; a switchIndex of -1 leaves the group as it is.
    /// GetRange throws when the stored list has fewer than 7 entries.
    /// </summary>
    List<string> ChangeGroupMember(int groupIndex, int switchIndex, string cardID)
    {
        List<string> newGroup = new List<string>();
        newGroup.AddRange(GroupIDList[groupIndex].GetRange(0, MaxCardGroupMemberNum));
        
        int index = switchIndex;
        if (index != -1)
        {
            newGroup[index] = cardID;
            GroupIDList[groupIndex] = newGroup;
        }
        
        return GroupIDList[groupIndex];
    }
    
    /// <summary>
    /// Sends every group marked in GroupChangeIDs in one call and clears the marks right after
    /// sending, not on the reply. Nothing is sent when Main.Instance is null or no group is marked.
    /// </summary>
    private void FormCardGroupToServer()
    {
        if ((Main.Instance != null) && (Main.Instance.GroupChangeIDs.Count != 0))
        {
            Dictionary<int, List<string>> group = new Dictionary<int, List<string>>();
            foreach (int i in Main.Instance.GroupChangeIDs)
            {
                group[i] = GameApp.Instance.SelfData.CardGroupList[i];
            }
            GameApp.Instance.MsgHandler.Listener.OnFormCardGroup = _FormCardGroup;
            GameApp.Instance.MsgHandler.FormCardGroup(5, group);
            Main.Instance.GroupChangeIDs.Clear();
        }
    }
    
    /// <summary>
    /// Reply handler: moves the tutorial on only when the reply has ErrorCode 0 and the tutorial is
    /// running.
    /// </summary>
    private void _FormCardGroup(WebMsg msg)
    {
        Game.FormCardGroupMsg formacg = msg as Game.FormCardGroupMsg;
        if ((formacg.ErrorCode == 0) && CourseManager.IsTraining)
        {
            CourseManager.Instance.NextStepForSendMessage();
        }	
    }
    
	/// <summary>
	/// topframe is cached here because Show uses it after SetupUIWidgets.
	/// </summary>
	private void Awake()
    {
        topframe = Main.Instance.topFrame;
    }
    
    /// <summary>
    /// Drops lists and button references when the component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if(opponents != null)
        {
            opponents.Clear();
            opponents = null;
        }
        if(EquiBtns != null)
        {
            EquiBtns.Clear();
        }
        EquiBtns = null;
        editGroupBtn = null;
        Redeem = null;
        Record = null;
        Ranking = null;
        _cardSelectInList = null;
        
        MRelease.ClearAllObjectPoint(this);
    }
    /// <summary>
    /// Unity calls this on both pause and resume; the second call usually finds no marked groups
    /// because the first cleared them.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!CourseManager.IsTraining)
        FormCardGroupToServer();
    }
    void OnApplicationQuit()
    {
        if (!CourseManager.IsTraining)
        FormCardGroupToServer();
    }

	/// <summary>
	/// Sorts players by rank, lower rank value first; rank 45 against 120 gives -75, so 45 comes
	/// first.
	/// </summary>
	private class UpgradeOpponentsCompare : IComparer<Pvp.Player>
    {
        public int Compare(Pvp.Player x, Pvp.Player y)
        {
            int xRank = x.rank;
            int yRank = y.rank;
            return xRank - yRank;
        }
    }
}
