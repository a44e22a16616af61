/*
 * Runs the escort screen: it loads escort data from the server, builds the contents prefab and
 * handles its buttons to start an escort, challenge an enemy car, claim a reward or buy a gold
 * buff. Each request first assigns a handler on the shared message listener and then sends, so the
 * reply lands in that handler. Before sub-pages open, FakeHiding hides the contents and removes
 * the title bar; Show later rebuilds the title and reactivates the contents. Both formation paths
 * back up the escort card group, blank three slots and let ContingentPage fill them.
 */
using System.Collections.Generic;
using UnityEngine;

public class EscortPage : UIPageManager.UIPage
{
    public override string Name
    {
        get
        {
            return "EscortPage";
        }
    }

    public GameObject panel;
    private GameObject contents;
    private GameObject anitop;

    private UIPageManager manager;

    private EscortPanelContents contentScr;

    private int targetID;
    private int carMaxHp;
    private int carHp;
    private int targetPlayerLevel;
    private int targetCarType = 1;

    /// <summary>
    /// -1 means no car type is known; it is set from the self table and reset to -1 after a reward
    /// is claimed.
    /// </summary>
    public int CarType = -1;
    public int randomCount = 0;
    public int bonusCount = 0;
    private string buffPlayerName = string.Empty;
    private string buffPlayerGuildName = string.Empty;

    SelectEscortBox seBox;
    /// <summary>
    /// spCout holds the counts sent with set_escort_start; FormationType decides what
    /// OnFormationFinish does: 0 starts an escort, 1 sends a challenge.
    /// </summary>
    List<int> spCout;
    int FormationType = -1;

    GameObject BuffBox;
    Game.Card buffCard;
    int buffPlayerID;

    GameObject BuffAni;

    /// <summary>
    /// When contents still exist, as after a sub-page hid them with FakeHiding, they are only
    /// reactivated; otherwise the data is requested and the contents are built in OnGetEscortData.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        Game.GameApp.Instance.SelfData.IsClickBtn = false;

        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = this.Name + "Panel";
            var subPanel = panel.AddComponent<UIPanel>();
            subPanel.depth = 0;
        }

        // These static Pvp fields set the battle type and rule for battles started from this page.
        Pvp.active = true;
        Pvp.type = Pvp.PvpType.RankBattle;
        Pvp.rule = Pvp.PvpRule.Escort;

        // This runs on every Show because FakeHiding destroys the title bar.
        SetupAniTop();

        if (contents != null)
        {
            contents.SetActive(true);
            if (BuffBox != null)
            {
                BuffBox.SetActive(true);
            }
        }
        else
        {
            //判定是否有日付啊
            if (DayPassPage.DayPast && !CourseManager.IsTraining)
                manager.PushPage("DayPassPage");

            // The handler is assigned before the request is sent, so the reply is routed to
            // OnGetEscortData.
            Game.GameApp.Instance.MsgHandler.Listener.Onget_escort_data = OnGetEscortData;
            Game.GameApp.Instance.MsgHandler.get_escort_data();
        }
        return;
    }

    /// <summary>
    /// Stops the contents' coroutines before destroying them, then nulls contents and panel so the
    /// next Show rebuilds both.
    /// </summary>
    public override void Hide()
    {
        FakeHiding();
        if (contentScr != null)
            contentScr.StopAllCor();
        GameObject.Destroy(contents);
        GameObject.Destroy(panel);
        contents = null;
        panel = null;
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
    /// Destroys any previous title bar first so repeated calls leave only one; the new bar's back
    /// and home buttons call OnBackClicked and OnHomeClick.
    /// </summary>
    void SetupAniTop()
    {
        if (anitop != null)
        {
            GameObject.DestroyImmediate(anitop);
        }

        UIGeneralTopTitle generalTitleScript = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5067001), OnBackClicked, OnHomeClick);

        anitop = generalTitleScript.gameObject;
    }

    void SetContents()
    {
        contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/EscortPanelContents") as GameObject);
        contents.name = this.Name + "Contents";
        contents.transform.localPosition = new Vector3();
        contentScr = contents.GetComponent<EscortPanelContents>();
        spCout = new List<int>();

        contentScr.ProtectionSelectBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// On a false result nothing is built. On success, contentScr.init and the label setup wait 0.1
    /// seconds after the prefab is added.
    /// </summary>
    void OnGetEscortData(WebMsg msg)
    {
        Game.get_escort_data getData = msg as Game.get_escort_data;

        if (getData._result)
        {
            SetContents();

            CDaemon.DelayCall(0.1f, () =>
                {
                    contentScr.init(getData._selfJsonTable, getData._enemyJsonTable, ShowRecord, ShowChallengeCar);

                    bonusCount = getData._useCount;
                    // The count is capped at CarGodLimit before scaling: a limit of 5, a bonus of
                    // 0.02 and 7 uses give 5 × 0.02 × 100 = 10 percent.
                    float BuffValuePercent = (bonusCount > GameSettings.Instance.CarGodLimit ? GameSettings.Instance.CarGodLimit : bonusCount) * GameSettings.Instance.CarGodBonus * 100;
                    contentScr.GoldBuffLabel.text = CommonData.Instance.TranslatedString(5067211);
                    contentScr.GoldBuffInfoLabel.text = bonusCount > 0 ? string.Format(MainUIGeneral.FormatString(5067228), bonusCount, BuffValuePercent.ToString()) : string.Empty;
                    contentScr.GoldBuffBg.SetActive(bonusCount > 0);
                    contentScr.BuffSFX.SetActive(bonusCount > 0);
                    contentScr.BuffTween.enabled = bonusCount > 0;

                    EventDelegate.Add(contentScr.InfoBtn.onClick, OnQAInfoBtn);

                    // When OnActivity is 1 in row 0, the protection button claims the car's reward
                    // and the record button is wired. Otherwise, including when the self table is
                    // empty, the protection button opens the selection box.
                    if (getData._selfJsonTable.Count > 0 && getData._selfJsonTable.Get<int>(0, "OnActivity") == 1)
                    {
                        EventDelegate.Add(contentScr.ProtectionSelectBtn.onClick, OnGetRewardBtnClick);
                        EventDelegate.Add(contentScr.SelfCarBattleRecordBtn.onClick, ShowRecord);
                    }
                    else
                    {
                        EventDelegate.Add(contentScr.ProtectionSelectBtn.onClick, OnProtectionBtnClick);
                    }

                    EventDelegate.Add(contentScr.GoldBuff.onClick, OnBuffBtnClick);

                    // Row 0 is read only when the self table has rows, as in the Count check
                    // above.
                    if (getData._selfJsonTable.Count > 0)
                    {
                        randomCount = getData._selfJsonTable.Get<int>(0, "CarRandCount");
                        CarType = getData._selfJsonTable.Get<int>(0, "CarType");
                    }
                    buffCard = getData._buffCard;
                    buffPlayerID = getData._buffAccountID;
                    buffPlayerName = getData._buffPlayerName;
                    buffPlayerGuildName = getData._buffGuildName;
                });
        }
    }

    void ShowRecord()
    {
        FakeHiding();
        manager.PushPage("EscortBattleRecordPage");
    }

    void ShowBuffRecord()
    {
        FakeHiding();
        manager.PushPage("EscortBuffRecordPage");
    }

    /// <summary>
    /// Callback from EscortBuffBox after a purchase: it stores the new buff owner and count,
    /// recomputes the same labels as OnGetEscortData and shows a buff effect for five seconds.
    /// </summary>
    void OnBuyGodBuffFinish(int buffCount, int buffPID, string buffPName, string buffPGuildName, Game.Card card)
    {
        CDaemon<SyncOnlineTimes>.Instance.syncMarqueeNow();

        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_gachaget", Vector3.zero);

        bonusCount = buffCount;
        buffPlayerID = buffPID;
        buffPlayerName = buffPName;
        buffPlayerGuildName = buffPGuildName;
        buffCard = card;
        float BuffValuePercent = (bonusCount > GameSettings.Instance.CarGodLimit ? GameSettings.Instance.CarGodLimit : bonusCount) * GameSettings.Instance.CarGodBonus * 100;
        contentScr.GoldBuffInfoLabel.text = bonusCount > 0 ? string.Format(MainUIGeneral.FormatString(5067228), bonusCount, BuffValuePercent.ToString()) : string.Empty;
        contentScr.GoldBuffBg.SetActive(bonusCount > 0);
        contentScr.BuffSFX.SetActive(bonusCount > 0);
        contentScr.BuffTween.enabled = bonusCount > 0;

        BuffAni = NGUITools.AddChild(panel, Resources.Load("UILocal/SFX/EscortBuff_sfx") as GameObject);

        // Invoke finds BuffAniClose by name, so renaming that method stops the effect from being
        // removed.
        Invoke("BuffAniClose", 5f);
    }

    void BuffAniClose(){
        Destroy(BuffAni);
    }

    private void OnProtectionBtnClick()
    {
        // seBox is kept so OnSetEscortStart can destroy the box after the start request.
        seBox = SelectEscortBox.Show(contents, GetComponent<EscortPage>());
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);
    }

    private void OnGetRewardBtnClick()
    {
        Game.GameApp.Instance.MsgHandler.Listener.Onget_escort_car_reward = OnGetReward;
        Game.GameApp.Instance.MsgHandler.get_escort_car_reward();
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);
    }

    /// <summary>
    /// contentScr.OnGetReward runs whenever ErrorCode is 0, even when _result is false; the reward
    /// box and the local reset happen only on a true result.
    /// </summary>
    void OnGetReward(WebMsg msg)
    {
        Game.get_escort_car_reward getRsp = msg as Game.get_escort_car_reward;
        if (getRsp.ErrorCode == 0)
        {
            if (getRsp._result)
            {
                GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_Tacky_prompt", Vector3.zero);

                //cards
                BigPvpRewardInfo _reward = new BigPvpRewardInfo();

                _reward.Coin += getRsp._reward_silvercoin;
                _reward.CardList = new List<Game.Card>();
                _reward.CardList.AddRange(getRsp.cards);

                DragRewardBox rewardBox = (NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject,
                    Resources.Load("UILocal/Prefabs/DragRewardBox") as GameObject)).GetComponent<DragRewardBox>();
                rewardBox.SetRewardInfo(_reward, Main.Instance.topFrame.PagePanel.gameObject, 0, () =>
                {
                });

                // Clearing first removes OnGetRewardBtnClick, so the button opens the selection
                // box again.
                contentScr.ProtectionSelectBtn.onClick.Clear();
                EventDelegate.Add(contentScr.ProtectionSelectBtn.onClick, OnProtectionBtnClick);

                randomCount = 0;
                CarType = -1;
                contentScr.SelfCarState.SetActive(false);
            }

            contentScr.OnGetReward();
        }
    }

    /// <summary>
    /// Starts the formation for a new escort. The current escort group is copied into
    /// ContingentCardIDList, its first three slots are blanked, and ContingentPage opens with no
    /// formation limit and the given used cards.
    /// </summary>
    public void ShowSelectCharPage(List<int> countList, int formationType, List<string> usedCardList)
    {
        spCout = countList;
        FakeHiding();

        Pvp.HasFormationLimit = false;
        Game.GameApp.Instance.SelfData.ContingentCardIDList.Clear();
        Game.GameApp.Instance.SelfData.ContingentCardIDList.AddRange(Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId]);

        Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][0] = string.Empty;
        Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][1] = string.Empty;
        Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][2] = string.Empty;

        var contingentPage = manager.PushPage("ContingentPage").GetComponent<ContingentPage>();
        contingentPage.OnFinishBtnClick = OnFormationFinish;
        contingentPage.UsedCardIDList = usedCardList;
        FormationType = formationType;
    }

    /// <summary>
    /// For 0, the escort group as filled on ContingentPage is sent with spCout. For 1, cList holds
    /// the backed-up group, the chosen team moves into ContingentCardIDList and the group gets its
    /// backup back, so the challenge uses the new team and leaves the escort group unchanged. Both
    /// lists need at least three entries.
    /// </summary>
    void OnFormationFinish()
    {
        if (FormationType == 0)
        {
            Game.GameApp.Instance.MsgHandler.Listener.Onset_escort_start = OnSetEscortStart;
            Game.GameApp.Instance.MsgHandler.set_escort_start(Pvp.EscortGroupId, Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId], spCout);
        }
        else if (FormationType == 1)
        {
            List<string> cList = new List<string>();
            cList.AddRange(Game.GameApp.Instance.SelfData.ContingentCardIDList);

            Game.GameApp.Instance.SelfData.ContingentCardIDList.Clear();
            Game.GameApp.Instance.SelfData.ContingentCardIDList.AddRange(Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId]);

            Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][0] = cList[0];
            Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][1] = cList[1];
            Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][2] = cList[2];

            Game.GameApp.Instance.MsgHandler.Listener.Onset_escort_challenge = GotoChallengeBattle;
            Game.GameApp.Instance.MsgHandler.set_escort_challenge(targetID,
                Game.GameApp.Instance.SelfData.ContingentCardIDList[0],
                Game.GameApp.Instance.SelfData.ContingentCardIDList[1],
                Game.GameApp.Instance.SelfData.ContingentCardIDList[2]);
        }

    }

    /// <summary>
    /// On success it fills Pvp.opponent and CrossSceneDataModel, then after one second shows the
    /// loading texture, fades out and loads the FightingPage scene. On failure, closing the message
    /// box pops this page.
    /// </summary>
    void GotoChallengeBattle(WebMsg msg)
    {
        Game.set_escort_challenge challRsp = msg as Game.set_escort_challenge;

        if (challRsp._result)
        {
            //set challenge  player data
            Pvp.opponent = new Pvp.Player();
            Pvp.opponent.accountId = (int)challRsp._targetid;
            Pvp.opponent.name = challRsp._targetName;
            Pvp.opponent.militarySaintLevel = challRsp._targetSaintLevel;

            // An empty member id leaves that opponent slot as new Pvp.Player set it.
            if (challRsp._targetMemberID[0] != string.Empty)
            {
                Pvp.opponent.cards[0] = Pvp.OpponentCardAlbums[challRsp._targetMemberID[0]];
            }
            if (challRsp._targetMemberID[1] != string.Empty)
            {
                Pvp.opponent.cards[1] = Pvp.OpponentCardAlbums[challRsp._targetMemberID[1]];
            }
            if (challRsp._targetMemberID[2] != string.Empty)
            {
                Pvp.opponent.cards[2] = Pvp.OpponentCardAlbums[challRsp._targetMemberID[2]];
            }

            // Cleared first so no values from an earlier scene change remain.
            CrossSceneDataModel.Instance.Clear();

            // The target id and player level come from ShowChallengeCar; the other values come
            // from the reply.
            CrossSceneDataModel.Instance.intTable["EscortTargetID"] = targetID;
            CrossSceneDataModel.Instance.stringTable["EscortNum"] = challRsp._targetSecurityPersonnel;
            CrossSceneDataModel.Instance.intTable["EscortCarMaxHp"] = challRsp._maxCarHp;
            CrossSceneDataModel.Instance.intTable["EscortCarHp"] = challRsp._carHp;
            CrossSceneDataModel.Instance.intTable["EscortPlayerLevel"] = targetPlayerLevel;
            CrossSceneDataModel.Instance.intTable["EscortCarType"] = challRsp._carType;
            CrossSceneDataModel.Instance.intTable["EscortBuffCount"] = challRsp._buffCount;

            CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData() { LevelID = PvpRankBattle.EscortID };

            CDaemon.DelayCall(1f, () =>
            {
                CommonData.SetLoadingTexture(() =>
                {
                    CameraFadeInOut.Instance.FadeOut(() =>
                    {
                        Application.LoadLevel("FightingPage");
                    });
                }, false);
            });
        }
        else
        {
            UIMessageBox.Show(Main.Instance.topFrame.PagePanel
                , CommonData.Instance.TranslatedString(5000031)
                , CommonData.Instance.TranslatedString(5067204)
                , CommonData.Instance.TranslatedString(5001122)
                , () =>
                {
                    manager.PopPage();
                });
        }
    }

    /// <summary>
    /// Passed to contentScr.init as the challenge callback; it stores the target car's values and
    /// then asks the server which cards are already used in attacks.
    /// </summary>
    void ShowChallengeCar(int id, int maxHp, int Hp, int playerLevel, int carType)
    {
        targetID = id;
        carMaxHp = maxHp;
        carHp = Hp;
        targetPlayerLevel = playerLevel;
        targetCarType = carType;

        Game.GameApp.Instance.MsgHandler.Listener.Onget_escort_attack_card_state = OnGetBattleCardState;
        Game.GameApp.Instance.MsgHandler.get_escort_attack_card_state();
    }

    /// <summary>
    /// Works like ShowSelectCharPage, but with the formation limit on and the used cards taken from
    /// the reply; FormationType 1 makes finishing send a challenge against targetID.
    /// </summary>
    void OnGetBattleCardState(WebMsg msg)
    {
        Game.get_escort_attack_card_state stateRsp = msg as Game.get_escort_attack_card_state;

        if (stateRsp._result)
        {
            FakeHiding();

            Pvp.HasFormationLimit = true;
            Game.GameApp.Instance.SelfData.ContingentCardIDList.Clear();
            Game.GameApp.Instance.SelfData.ContingentCardIDList.AddRange(Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId]);

            Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][0] = string.Empty;
            Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][1] = string.Empty;
            Game.GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][2] = string.Empty;

            var contingentPage = manager.PushPage("ContingentPage").GetComponent<ContingentPage>();
            contingentPage.OnFinishBtnClick = OnFormationFinish;

            for (int i = 0; i < stateRsp._cardstate.list.Count; i++)
            {
                contingentPage.UsedCardIDList.Add(stateRsp._cardstate.list[i].str);
            }

            FormationType = 1;
        }
    }

    private void OnQAInfoBtn()
    {
        PageQAInfo qa = (NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject)).GetComponent<PageQAInfo>();
        string title = CommonData.Instance.TranslatedString(507023);
        qa.GetComponent<PageQAInfo>().ShowInfo(8541006, title);
        qa.transform.localPosition = Vector3.back * 600f;
    }

    /// <summary>
    /// Both outcomes close the selection box, pop to the root page and push EscortPage again; on
    /// failure this waits until the message box is closed, and _error 1 selects a different
    /// message.
    /// </summary>
    void OnSetEscortStart(WebMsg msg)
    {
        Game.set_escort_start startRsp = msg as Game.set_escort_start;
        if (startRsp._result == true)
        {
            GameObject.DestroyObject(seBox.gameObject);
            manager.PopPagesTo(0);
            manager.PushPage("EscortPage");
        }
        else
        {
            UIMessageBox.Show(Main.Instance.topFrame.PagePanel
                , CommonData.Instance.TranslatedString(5000031)
                , CommonData.Instance.TranslatedString(startRsp._error == 1 ? 5067003 : 5000075)
                , CommonData.Instance.TranslatedString(5001122)
                , () =>
                {
                    GameObject.DestroyObject(seBox.gameObject);
                    manager.PopPagesTo(0);
                    manager.PushPage("EscortPage");
                });
        }
    }

    /// <summary>
    /// Back returns to the root page and then pushes FightingPage.
    /// </summary>
    void OnBackClicked()
    {
        manager.PopPagesTo(0);
        manager.PushPage("FightingPage");
    }

    void OnHomeClick()
    {
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_cancel", Vector3.zero);
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    void OnBuffBtnClick()
    {
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);
        BuffBox = EscortBuffBox.Show(panel, bonusCount, buffPlayerID, buffPlayerName, buffPlayerGuildName, buffCard, ShowBuffRecord, OnBuyGodBuffFinish);
    }

    /// <summary>
    /// Contents and the buff box are only deactivated so Show can restore them, while the title bar
    /// is destroyed and rebuilt later by SetupAniTop.
    /// </summary>
    public void FakeHiding()
    {
        if (contents != null)
            contents.SetActive(false);
        if (BuffBox != null)
        {
            BuffBox.SetActive(false);
        }
        GameObject.Destroy(anitop);
    }
}
