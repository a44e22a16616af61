/*
 * Shows and edits the player's card groups as a Unity NGUI page. Each group holds seven slots:
 * three general cards, then four equipment cards. These are kept in SelfData both as card lists
 * and as ID lists. Show builds the widgets from prefabs and wires buttons and the group selector
 * to this class. UpdateTeamGroupInfo then refreshes the stats, equipment, main skill and cost
 * title for one group. Single-member edits are recorded in Main.Instance.GroupChangeIDs and sent
 * in one batch on hide, pause or quit, while auto-format and reset send their group at once. When
 * the page beneath this one is the PvP rank battle page, Pvp.cardGroupId takes the place of the
 * current group throughout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Game;

/// <summary>
/// Page registered with UIPageManager; all widgets live under one panel, and the rebuildable part
/// lives under a child "contents" object.
/// </summary>
public class CardGroupPage : UIPageManager.UIPage
{
    /// <summary>
    /// Category name passed to MainUIGeneral.AddCourseButton for every button set up by SetupBtn.
    /// </summary>
    private string catagory = "CardGroup";

    public AnimationClip[] contentsAni;
    public string pageName;
    /// <summary>
    /// Camp type chosen in the last auto-format; AutoFormat reads it as TypeID[typeID + 1] to label
    /// the group type.
    /// </summary>
    private int typeID;
    private TopFrame topframe = null;
    private GameObject panel = null;
    private GameObject contents = null;
    private WidgetsCollector widgets = null;
    private UIPageManager manager = null;
    private CardSelector cardselector;
    /// <summary>
    /// Page passed to Show; its panel is the parent used again when widgets are rebuilt after the
    /// card selector closes.
    /// </summary>
    private UIPageManager.UIPage topPage;
    private CardSampleInfoPage cardSampleInfoPage = null;
    public override string Name
    {
        get
        {
            return "CardGroupPage";
        }
    }
    /// <summary>
    /// Clears the long-press flag and keeps the caller page so OnSelectCardPageBack can later
    /// rebuild under the same parent.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.isLongPress = false;
        topPage = p;
        SetupUIWidgets(p.PagePanel.gameObject);
    }
    /// <summary>
    /// Destroys the whole panel at once, drops the references, then sends any group edits still
    /// recorded in GroupChangeIDs.
    /// </summary>
    public override void Hide()
    {
        GameObject.DestroyImmediate(panel);
        CleanUp();
        FormCardGroupToServer();
    }

    public override UIPanel PagePanel
    {
        get
        {
            // Valid only while the panel exists; between Hide and the next Show the panel is null.
            return panel.GetComponent<UIPanel>();
        }
    }
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }
    /// <summary>
    /// Shared click handler for the edit, reset and auto-format buttons and the four equipment
    /// buttons. IsClickBtn blocks re-entry until Main's click cooldown clears it.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        Main.Instance.GroupTab = 0;
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            // GroupTab becomes 1 only when the clicked object carries a CardButton, which marks a
            // click on a card slot rather than a plain button.
            if (src.GetComponent<CardButton>() != null && src.transform.parent.gameObject != null)
            {
                Main.Instance.GroupTab = 1;
            }
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
            // Edit runs the leave tween, then after 0.5 s OnLeaveCompleted pushes the group editor
            // with SelectEditCardID set to "reset".
            if (src == editGroupBtn.gameObject)
            {
                LeavePage();
                Invoke("OnLeaveCompleted", 0.5f);
                Main.Instance.SelectEditCardID = "reset";
            }
            else if (src == resetBtn.gameObject)
            {
                // PvP mode is detected by the name of the second-to-last page on the manager's
                // stack, so the stack must hold at least two pages here.
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                {
                    ResetGroup(Pvp.cardGroupId);
                }
                else
                {
                    ResetGroup(CurrentGroup);
                    
                }
               
            }
            else if (src == autoformatBtn.gameObject)
            {
                // The GroupType prefab lets the player pick a camp; its callback ChangeType then
                // runs AutoFormat for the active group.
                GameObject obj = NGUITools.AddChild(widgets.gameObject, Resources.Load("UILocal/Prefabs/GroupType") as GameObject);
                obj.transform.localPosition = new Vector3(0f, 0f, -50f);
                GroupType component = obj.GetComponent<GroupType>();
                component.OnGroupType = new GroupType.GroupChangeType(ChangeType);
                component.PagePanel = panel.GetComponent<UIPanel>();
            }
            else
            {
                // Any other source is treated as an equipment slot and must carry a CardButton; an
                // empty slot records "none" as the edited card ID.
                if (src.GetComponent<CardButton>().ButtonCard != null)
                {
                    Main.Instance.SelectEditCardID = src.GetComponent<CardButton>().ButtonCard.ID;
                }
                else
                {
                    Main.Instance.SelectEditCardID = "none";
                }
                // Equipment buttons map to group slots after the three general slots. For example,
                // the second button has index 1, and 1 + 3 gives slot 4.
                GroupMemberIndex = EquiBtns.IndexOf(src) + MaxGeneralCard; ;
                LeavePage();
                Invoke("OnLeaveCompleted", 0.5f);
                
            }
        }
    }
    /// <summary>
    /// Rebuilds the six-character type string with '0' at the current group and the other digits
    /// unchanged. For example, "013000" with group 1 becomes "003000", so a manual edit clears that
    /// group's auto-format type.
    /// </summary>
    public void OnLeaveCompleted()
    {
        string GroupTypeIDStr = string.Empty;
        for (int i=0;i<6;i++)
        {
            if (i == CurrentGroup)
            {
                GroupTypeIDStr += "0";
            }
            else
            {
                GroupTypeIDStr += GroupTypeID[i];
            }
        }
        GroupTypeID = GroupTypeIDStr; 

        // Contents are torn down and pending edits flushed before the editor page is pushed on
        // top.
        FakeHiding();
        manager.PushPage("UIEditGroup");
    }

    //for autoformat sort
    int Power(Game.Card card)
    {
        // Auto-format score using integer division. For example, HP 100, skill 30, attack 41 and
        // int 20 give 50 + 10 + 30 = 90.
        return card.HealthPoint / 2 + card.SKillPoint / 3 + (card.AttackValue + card.IntPoint) / 2;
    }


    //for autoformat sort
    int Power(Game.Card card1,  Game.Card card2)
    {
        // Comparison returns Power(card2) - Power(card1), so List.Sort puts the highest-scoring
        // cards first.
        return Power(card2) -Power(card1);
    }


    /// <summary>
    /// Opens the card selector for slot _groupMemberIndex. Every non-null card placed in any group
    /// is passed as "in use", and removal is offered for every slot except the main member at slot
    /// 0.
    /// </summary>
    public void OnLeaveCompleted2()
	{
        FakeHiding();
		bool hasRemove = _groupMemberIndex != 0;
		List<Card> cardsInUsing = new List<Card> ();
		for (int i=0;i<MaxGroupCount;i++)
		{
			for (int j=0;j<CardGroups[i].Count;j++)
			{
				if (CardGroups[i][j] != null)
				{
					cardsInUsing.Add(CardGroups[i][j]);
				}
			}
		}
		CardSelector.SingleProperties prop = new CardSelector.SingleProperties ();
		prop.titleStr = _groupMemberIndex < MaxGeneralCard ? CommonData.Instance.TranslatedString (5000141) : CommonData.Instance.TranslatedString (5000141);
		prop.cardsInUsing = cardsInUsing;
        // Back, remove and select callbacks all lead back to OnSelectCardPageBack, which rebuilds
        // the page contents.
        prop.OnBackFN = LeaveSSCardPage;
        prop.hasRemove = hasRemove;
        prop.OnCardRemove = OnRemoveGroupCard;
		prop.OnCardSelect = OnCardSelect;
		prop.GetEnableListFN = GetCardEnableList;
		cardselector = CardSelector.Show (panel, Vector3.zero, prop);
	}

    /// <summary>
    /// Opens a card detail dialog in front of the panel; OK commits the card through
    /// OnChangeGroupCardConfirm and Cancel only clears the pending choice.
    /// </summary>
    private void ShowCardSampleInfoPage(Card card)
    {
        GameObject obj = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/CardSampleInfoPage") as GameObject);
        obj.transform.localPosition = new Vector3(0f, 0f, -3f);
        cardSampleInfoPage = obj.GetComponent<CardSampleInfoPage>();
        cardSampleInfoPage.OnOKFunction = OnChangeGroupCardConfirm;
        cardSampleInfoPage.OnCancelFunction = OnCardSelectCancel;
        cardSampleInfoPage.ShowCardSamplePage(card);
        
    }

    void CleanPart()
    {
        contents = null;
    }

    /// <summary>
    /// Keeps widget references other than contents and panel; those are overwritten on the next
    /// SetupUIWidgets.
    /// </summary>
    void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    /// <summary>
    /// Removes the visible contents while keeping the panel, so SetupUIWidgets can add new contents
    /// later. It also flushes pending group edits.
    /// </summary>
    void FakeHiding()
    {
        GameObject.Destroy(contents);
        CleanPart();
        FormCardGroupToServer();
    }

    #region setup UI widgets
    /// <summary>
    /// Returns early while contents exist or a card selector is open, so repeated calls never stack
    /// duplicate widgets. The panel is created once and reused until Hide destroys it.
    /// </summary>
    void SetupUIWidgets(GameObject parent)
    {
        if (contents != null)
            return;

        if (cardselector != null)
            return;

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "CardGroupPagePanel";
            panel.AddComponent<UIPanel>();
        }

        // After a day rollover, outside training, the day-pass page is pushed on top while this
        // page still builds underneath.
        if(DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "CardGroupPageContents";
        contents.transform.localPosition = new Vector3();

        // Order matters here. SetupBasicUI sets basicUI and widgets, which SetupBasicWidget and
        // the window lookups read. SetupEquiScreen fills EquiBtns before SetupBtnWidget binds
        // them.
        SetupBasicUI(contents);
        SetupBasicWidget();
        GameObject LeftWindows = basicUI.transform.FindChild("Content").FindChild("LeftWindows").gameObject;
        LeftWindow = basicUI.transform.FindChild("Content").FindChild("LeftWindows").gameObject;
        RightWindow = basicUI.transform.FindChild("Content").FindChild("RightWindows").gameObject;
        StartCoroutine(WindowTweenPos());
        SetupEquiScreen(LeftWindows);
        SetupBattleGroupSelector(LeftWindows);
        SetupBtnWidget();
        SetupAniTop();
    }

    /// <summary>
    /// Slides both side windows to their resting x positions over 0.3 s. The curve reaches 1 at 90%
    /// of the time and ends at 0.99, giving a slight overshoot and settle.
    /// </summary>
    IEnumerator WindowTweenPos()
    {

        TweenPosition.Begin(LeftWindow, 0.3f, new Vector3(200f, 0f, 0f));
        TweenPosition leftwindow = LeftWindow.GetComponent<TweenPosition>();
        leftwindow.animationCurve = new AnimationCurve(new Keyframe(0f,0f,-1f,1f),
                                                            new Keyframe(0.9f,1f),
                                                            new Keyframe(1f,0.99f,-1f,1f));
        TweenPosition.Begin(RightWindow, 0.3f, new Vector3(-45f, 0f, 0f));
        TweenPosition rightwindow = RightWindow.GetComponent<TweenPosition>();
        rightwindow.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f),
                                                        new Keyframe(0.9f, 1f),
                                                        new Keyframe(1f, 0.99f, -1f, 1f));
        yield return new WaitForSeconds(0.1f);

    }


    /// <summary>
    /// Moves the top bar up 80 units and slides the windows off-screen to x -650 and 550. Callers
    /// then wait 0.3 to 0.5 s before tearing down.
    /// </summary>
    void LeavePage()
    {
        TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 80f, aniTop.transform.localPosition.z));
        TweenPosition.Begin(LeftWindow, 0.3f, new Vector3(-650f, 0f, 0f));
        TweenPosition.Begin(RightWindow, 0.3f, new Vector3(550f, 0f, 0f));
    }

    /// <summary>
    /// Adds the animation component only once; contentsAni must hold at least two clips, used as
    /// "enter" and "leave".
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
    /// No clip is played here; the named method runs through Invoke after 0.25 s, and a null
    /// callback does nothing.
    /// </summary>
    void PlayAnimation(string clipName, string callback)
    {
        if (callback != null)
        {
            Invoke(callback, 0.25f);
        }
    }

    #endregion

    #region group process
    // inner properties

    int MainMemberIndex
    {
        get
        {
            return 0;
        }
    }

    int MaxGroupCount
    {
        get
        {
            return Common.MaxCardGroupNum;
        }
    }

    /// <summary>
    /// Slots 0 to 2 take general cards; slots from 3 onward take equipment.
    /// </summary>
    int MaxGeneralCard
    {
        get
        {
            return 3;
        }
    }

    /// <summary>
    /// Length of an ID list after a single-member edit; ChangeGroupMember copies exactly this many
    /// entries, so each stored list needs at least seven.
    /// </summary>
    int MaxCardGroupMemberNum
    {
        get
        {
            return 7;
        }
    }

    float GroupTweenDuration
    {
        get
        {
            return 0.25f;
        }
    }

    /// <summary>
    /// Leadership budget; the summed Info.Cost of a group is checked against it when titling,
    /// auto-formatting and enabling cards.
    /// </summary>
    int MaxLeadingValue
    {
        get
        {
            return GameApp.Instance.SelfData.MaxLeadingValue;
        }
    }

    /// <summary>
    /// Card objects per group, parallel to GroupIDList, which holds the ID strings that are edited
    /// and sent to the server.
    /// </summary>
    public List<List<Card>> CardGroups
    {
        get
        {
             return GameApp.Instance.SelfData.CardGroupDataList;
        }
    }

    List<Card> CardList
    {
        get
        {
            return MainUIGeneral.GetCardAlbumList();
        }
    }

    List<List<string>> GroupIDList
    {
        get
        {
              return GameApp.Instance.SelfData.CardGroupList;
        }
    }

    /// <summary>
    /// Stored in SelfData rather than on the page, so the selection outlives this page instance.
    /// </summary>
    public int CurrentGroup
    {
        get
        {
			return GameApp.Instance.SelfData.CurrentGroupID;
        }
        set
        {
			GameApp.Instance.SelfData.CurrentGroupID = value;
        }
    }

    int _groupMemberIndex = 0;
    /// <summary>
    /// Slot being edited; the general-member handlers set 0 to 2 and equipment buttons set 3 to 6.
    /// </summary>
    public int GroupMemberIndex
    {
        get
        {
            return _groupMemberIndex;
        }
        set
        {
            _groupMemberIndex = value;
        }
    }

    /// <summary>
    /// Per-account string of six digits, one per group, with "000000" as the default. Each digit
    /// indexes TypeID to name that group's type. Writes are stored only when
    /// LoginPage.portalAccountId is non-zero.
    /// </summary>
    public static string GroupTypeID
    {
        get
        {
            return PlayerPrefs.GetString(string.Format("{0}_GroupTypeID", GameApp.Instance.SelfData.AccountID), "000000");
        }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetString(string.Format("{0}_GroupTypeID", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }
    #endregion

    #region game logic

    void Start()
    {
        topframe = Main.Instance.topFrame;
    }
    void SetupBasicUI(GameObject parent)
    {
        // Loads the CardGroup prefab 100 units lower; its WidgetsCollector supplies the labels and
        // buttons by fixed index.
        GameObject obj = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/CardGroup") as GameObject);
        obj.transform.localPosition += Vector3.down * 100;
        this.widgets = obj.GetComponent<WidgetsCollector>();
        basicUI = obj;
    }

    void SetupBattleGroupSelector(GameObject parent)
    {
        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            // PvP mode uses BattleGroupSelector.ShowPvP; both variants are placed at the same
            // position with the same argument.
            battleGroupSelector = BattleGroupSelector.ShowPvP(parent, new Vector3(-366, 80f, 0f),1);   
        }
        else
        {
            battleGroupSelector = BattleGroupSelector.Show(parent, new Vector3(-366, 80f, 0f), 1);   
        }

        

        if (battleGroupSelector != null)
        {
            // Group changes route to UpdateTeamGroupInfo, and the three general icons route to the
            // slot 0, 1 and 2 handlers.
            battleGroupSelector.OnGroupChanged = UpdateTeamGroupInfo;
            battleGroupSelector.OnIconClicked[0] = OnMainGroupMemberSelect;
            battleGroupSelector.OnIconClicked[1] = OnSecoundGroupMemberSelect;
            battleGroupSelector.OnIconClicked[2] = OnThirdGroupMemberSelect;
            // Setting CurrentGroup here starts the selector on the group saved in SelfData.
            battleGroupSelector.CurrentGroup = GameApp.Instance.SelfData.CurrentGroupID;
            battleGroupSelector.IsDisplayEquiCard = true;
            battleGroupSelector.OnResetAutoIdx = OnResetAutoIdx;
        }
    }

    void OnResetAutoIdx()
    {
    }

    void SetupEquiScreen(GameObject parent)
    {
        // EquiBtns keeps the order of teamEqu.CardBtns; that order decides which group slot each
        // button edits.
        TeamEquipment teamEqu =   TeamEquipment.Show(parent, new Vector3(-366f, -110f, -4f));
        EquiBtns = new List<GameObject>();
        for (int i = 0; i < teamEqu.CardBtns.Count; i++)
        {
            EquiBtns.Add(teamEqu.CardBtns[i].gameObject);
        }
        equiTitle = teamEqu.titleLabel;
        // Any existing alpha tween on the equipment title is removed so the title stays fully
        // visible.
        TweenAlpha alpha= equiTitle.gameObject.GetComponent<TweenAlpha>();
        if (alpha != null)
        {
            Destroy(alpha);
        }
    }

    void SetupBasicWidget()
    {
        groupData = new List<UILabel>();
        equiData = new List<UILabel>();
        // collects[0..3] are the four attribute labels. Each is cloned in place as a bonus label
        // that pulses its alpha between 1 and 0.3.
        for (int i = 0; i < 4; i++)
        {
            GameObject label = widgets.collects[i] as GameObject;
            groupData.Add(label.GetComponent<UILabel>());
            UILabel equidata = NGUITools.AddChild(label.transform.parent.gameObject, label).GetComponent<UILabel>();
            equiData.Add(equidata);
            equidata.transform.localScale = label.transform.localScale;
            equidata.transform.localPosition = label.transform.localPosition;
            TweenAlpha tweenalpha = equidata.gameObject.AddComponent<TweenAlpha>();
            tweenalpha.style = UITweener.Style.PingPong;
            tweenalpha.from = 1f;
            tweenalpha.to = 0.3f;
            tweenalpha.ResetToBeginning();
            tweenalpha.Play();
        }

        // Further fixed collector indices: 4 edit, 5 reset, 9 auto-format, 6 title, 7 skill bar, 8
        // combat power, 10 group type.
        editGroupBtn = (widgets.collects[4] as GameObject).GetComponent<UIImageButton>();
        resetBtn = (widgets.collects[5] as GameObject).GetComponent<UIImageButton>();
        autoformatBtn = (widgets.collects[9] as GameObject).GetComponent<UIImageButton>();

        groupTitle = widgets.collects[6] as GameObject;
        mainSkill = widgets.collects[7] as GameObject;
        this.Combat = (widgets.collects[8] as GameObject).GetComponent<UILabel>();
        this.GroupType = (widgets.collects[10] as GameObject).GetComponent<UILabel>();
    }

    void SetupBtnWidget()
    {
        SetupBtn(editGroupBtn.gameObject, MainUIGeneral.FormatString(5000141), "editGroup");
        SetupBtn(resetBtn.gameObject, MainUIGeneral.FormatString(5000013), "resetGroup");
        SetupBtn(autoformatBtn.gameObject, MainUIGeneral.FormatString(5000184), "autoformatGroup");

        // Holds only four names, which matches the four equipment slots; more EquiBtns would index
        // past this array.
        string[] equiNumer = new string[] { "Equipment1", "Equipment2", "Equipment3", "Equipment4" };
        for (int i = 0; i < EquiBtns.Count; i++)
        {
            SetupBtn(EquiBtns[i], string.Empty, equiNumer[i]);
        }
    }

    void SetupAniTop()
    {
        // m_iCamp is passed through to the title bar; back goes to OnBackPage and the home button
        // to GotoMainPage.
        UIGeneralTopTitle top = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5000161),
            OnBackPage, GotoMainPage, null, null, null, 0, m_iCamp);

        top.gameObject.name = "Ani_Top";
        aniTop = top.gameObject;

    }

    /// <summary>
    /// Advances the tutorial step, clears the page stack down to index 0, then opens the main page.
    /// </summary>
    void GotoMainPage()
    {
        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    void OnBackPage()
    {
        OnBtnBackPage(true);
    }

    /// <summary>
    /// Runs the leave tween under the same click gate as the other buttons, then calls Leaving
    /// after 0.3 s.
    /// </summary>
    void OnBtnBackPage(bool isLeft)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (isLeft)
            {
                LeavePage();
                Invoke("Leaving", 0.3f);
            }

        }
    }


    /// <summary>
    /// With an empty pageName it pops this page and opens the main page; otherwise it only pops.
    /// pageName is cleared both ways.
    /// </summary>
    void Leaving()
    {
		FakeHiding();
        if (pageName == "")
        {
            manager.PopPage();
            manager.PushPage("MainPage");
            pageName = "";
        }
        else
        {

            manager.PopPage();
            pageName = "";
        }
    }

    void SetupPrepaidGiftButton(GameObject parent)
    {
        PrepaidGiftButton prepaidGiftBtn = PrepaidGiftButton.Show(parent, new Vector3(-431f, 155f, 0), "");
        MainUIGeneral.AddUIButtonMessage(prepaidGiftBtn.gameObject, gameObject, "OnPrepaidGiftClick",UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(prepaidGiftBtn.gameObject, "cardgrouppage", "prePaidGiftBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(prepaidGiftBtn.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(prepaidGiftBtn.gameObject);
    }

    void OnPrepaidGiftClick(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        LeavePage();
        // Runs OnLeaveCompleted_PrepaidGift through Invoke after 0.25 s, so that method must exist
        // on this component under that name.
        PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
    }

    /// <summary>
    /// Only UIImageButtons get a caption, so equipment buttons with an empty text are left
    /// unlabeled. Every button gets a tutorial hook, the shared click message, a sound and a
    /// double-click guard.
    /// </summary>
    void SetupBtn(GameObject button, string text, string courseNumber)
    {
        if (button.GetComponent<UIImageButton>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = text;
        }
        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// 更新队伍用的数据
    /// </summary>
    public void UpdateTeamGroupInfo(int index)
    {
		// In PvP mode the index argument is replaced by Pvp.cardGroupId, and CurrentGroup is also
		// moved to that group.
		if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            battleGroupSelector.PvpGroupMember();   
            UpdateGroupDataInfo(Pvp.cardGroupId);
            UpdateGroupEquipment(Pvp.cardGroupId);
            UpdateMainGeneralSkillInfo(Pvp.cardGroupId);
            UpdateGroupScreenTitle(Pvp.cardGroupId);  
            CurrentGroup = Pvp.cardGroupId;
        }
        else
        {
            // Each refresh reads CardGroups for the group, so they show whatever the selector's
            // UpdateGroupMember has loaded.
            battleGroupSelector.UpdateGroupMember();
            UpdateGroupDataInfo(index);
            UpdateGroupEquipment(index);
            UpdateMainGeneralSkillInfo(index);
            UpdateGroupScreenTitle(index);
            CurrentGroup = index;  
        }

    }

    void UpdateGroupDataInfo(int index)
    {
		ShowGroupDataValue(CardGroups[index]);
        // Combat power is computed by FightingFormula for the group index, not from the card
        // totals shown above it.
        Combat.text = string.Format(MainUIGeneral.FormatString(5000238), FightingFormula.CardGroupPower(index));
        // Reads this group's digit from the saved type string, for example '3' in "003000" for
        // group 2, and shows TypeID[3].
        int TypeIndex = int.Parse(GroupTypeID[index].ToString());
        this.GroupType.text = CommonData.Instance.TranslatedString(TypeID[TypeIndex]);
    }

    void UpdateGroupEquipment(int index)
    {
        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            equiTitle.text = MainUIGeneral.FormatString(5000127);  
        }
        else
        {
            // Outside PvP the equipment title gets the one-based group number appended.
            equiTitle.text = MainUIGeneral.FormatString(5000127) + (index + 1).ToString();    
        }

        
        CardButton equiObj = null;
        // Group slot i drives equipment button i - 3. Slots with no matching button are skipped,
        // and a null card is passed through as an empty slot.
        for (int i = MaxGeneralCard; i < CardGroups[index].Count; i++)
        {
            if (i - MaxGeneralCard < EquiBtns.Count && EquiBtns[i - MaxGeneralCard] != null)
            {
                equiObj = EquiBtns[i-MaxGeneralCard].GetComponent<CardButton>();
                if(equiObj != null)
                {
					CardButton.Property p = new CardButton.Property();
					p.card = CardGroups[index][i];
					p.enableState = CardEnable.Normal;
					p.isUsing = false;
					p.sortType = SortType.Rank;
                    p.isLockShow = false;
					equiObj.ShowCardButton(p, false);
                    equiObj.DisplayEquiCard();
                }
            }
        }
    }

    void UpdateMainGeneralSkillInfo(int groupIndex)
    {
        List<Card> cardGroup = CardGroups[groupIndex];

        if (mainSkill != null && mainSkill.GetComponent<SkillInfoBar>() != null)
        {
            // Slot 0 is always the card whose skill is shown.
            mainSkill.GetComponent<SkillInfoBar>().ShowSkillInfomation(cardGroup[0],0);

        }
    }

    /// <summary>
    /// Sums Info.Cost over the group's non-null cards. For example, costs 8, 6 and 5 with a budget
    /// of 20 give 19, using the normal colour format. A total of 21 picks the other format and
    /// makes the number label blink.
    /// </summary>
    void UpdateGroupScreenTitle(int groupIndex)
    {
        List<Card> cardGroup = CardGroups[groupIndex];
        int max = MaxLeadingValue;
        int current = 0;
        for (int i = 0; i < cardGroup.Count; i++)
        {
            if (cardGroup[i] != null)
            {
                current += cardGroup[i].Info.Cost;
            }
        }
        int numberColor = current > max ? 5000118 : 5000117;
        // The multi-label is created on the first call and only has its Contents replaced
        // afterwards. The PvP title omits the group number.
        if (multiLabel == null)
        {
            if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
            {
                GameObject asset = Resources.Load("UILocal/Prefabs/MultipleLabel") as GameObject;
                multiLabel = NGUITools.AddChild(groupTitle.transform.parent.gameObject,
                    asset).GetComponent<UIMultipleLabel>();
                multiLabel.transform.localPosition = groupTitle.transform.localPosition;
                multiLabel.Show(new Vector3(0f, 0f, -1f), groupTitle.transform.localScale, true, 
                    new string[] {MainUIGeneral.FormatString(5000237),
                                      MainUIGeneral.FormatString(5000115) + MainUIGeneral.FormatString(5000114),
                                      string.Format(MainUIGeneral.FormatString(numberColor), current),
                                      string.Format(MainUIGeneral.FormatString(5000119), max),
                                      MainUIGeneral.FormatString(5000116)
                                });
            }
            else
            {
                GameObject asset = Resources.Load("UILocal/Prefabs/MultipleLabel") as GameObject;
                multiLabel = NGUITools.AddChild(groupTitle.transform.parent.gameObject,
                    asset).GetComponent<UIMultipleLabel>();
                multiLabel.transform.localPosition = groupTitle.transform.localPosition;
                multiLabel.Show(new Vector3(0f, 0f, -1f), groupTitle.transform.localScale, true, 
                    new string[] {MainUIGeneral.FormatString(5000113) + (groupIndex+1),
                                      MainUIGeneral.FormatString(5000115) + MainUIGeneral.FormatString(5000114),
                                      string.Format(MainUIGeneral.FormatString(numberColor), current),
                                      string.Format(MainUIGeneral.FormatString(5000119), max),
                                      MainUIGeneral.FormatString(5000116)
                                });  
            }
        }
        else
        {
            if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
            {
                multiLabel.Contents = new string[]{MainUIGeneral.FormatString(5000237),
                                      MainUIGeneral.FormatString(5000115) + MainUIGeneral.FormatString(5000114),
                                      string.Format(MainUIGeneral.FormatString(numberColor), current, max),
                                      string.Format(MainUIGeneral.FormatString(5000119), max),
                                      MainUIGeneral.FormatString(5000116)
                                };    
            }
            else
            {
                multiLabel.Contents = new string[]{MainUIGeneral.FormatString(5000113) + (groupIndex+1),
                                      MainUIGeneral.FormatString(5000115) + MainUIGeneral.FormatString(5000114),
                                      string.Format(MainUIGeneral.FormatString(numberColor), current, max),
                                      string.Format(MainUIGeneral.FormatString(5000119), max),
                                      MainUIGeneral.FormatString(5000116)
                                };    
            }
            
        }
        // Any earlier blink is removed and full alpha restored first, so blinks never stack and an
        // in-budget group stops blinking.
        TweenAlpha tweenAlpha = multiLabel.Labels[2].gameObject.GetComponent<TweenAlpha>();
        if (tweenAlpha != null)
        {
            Destroy(tweenAlpha);
            Color color = multiLabel.Labels[2].color;
            color.a = 1f;
            multiLabel.Labels[2].color = color;
        }
        if (current > max)
        {
            // Over budget, the cost label pulses between its current alpha and 0.2 every 0.5 s.
            tweenAlpha = multiLabel.Labels[2].gameObject.AddComponent<TweenAlpha>();
            tweenAlpha.duration = 0.5f;
            tweenAlpha.to = 0.2f;
            tweenAlpha.style = UITweener.Style.PingPong;
            tweenAlpha.ResetToBeginning();
            tweenAlpha.Play();
        }
        if (groupTitle != null && groupTitle.GetComponent<UILabel>() != null)
        {
            // The first time only, the original title label is hidden, and its colour is copied to
            // every part of the multi-label that replaces it.
            if (groupTitle.GetComponent<UILabel>().enabled == true)
            {
                groupTitle.GetComponent<UILabel>().enabled = false;
                UILabel label = groupTitle.GetComponent<UILabel>(); ;
                for (int i = 0; i < multiLabel.Labels.Count; i++)
                {
                    multiLabel.Labels[i].color = label.color;
                }
            }
        }
    }

    /// <summary>
    /// Totals HP, attack, skill and int separately for generals and equipment. For example,
    /// generals with HP 100 and 80 plus equipment with HP 20 show 180 with a green "(+20)".
    /// </summary>
    void ShowGroupDataValue(List<Card> groupCards)
    {
        int typeCount = 4;

        int[] totalAttribute = new int[typeCount];
        int[] equiAttribute = new int[typeCount];
        for (int i = 0; i < typeCount; i++)
        {
            totalAttribute[i] = 0;
            equiAttribute[i] = 0;
        }
        for (int i = 0; i < groupCards.Count; i++)
        {
            if (groupCards[i] != null)
            {
                if (groupCards[i].Info.Type == CardType.General)
                {
                    totalAttribute[0] += groupCards[i].HealthPoint;
                    totalAttribute[1] += groupCards[i].AttackValue;
                    totalAttribute[2] += groupCards[i].SKillPoint;
                    totalAttribute[3] += groupCards[i].IntPoint;
                }
                else if (groupCards[i].Info.Type == CardType.Equipment)
                {
                    equiAttribute[0] += groupCards[i].HealthPoint;
                    equiAttribute[1] += groupCards[i].AttackValue;
                    equiAttribute[2] += groupCards[i].SKillPoint;
                    equiAttribute[3] += groupCards[i].IntPoint;
                }
            }
        }

        // The format IDs are ordered to match totalAttribute: HP, attack, skill, int.
        int[] strAttribute = new int[4] { 5000122, 5000124, 5000123, 5000125 };
        for (int i = 0; i < groupData.Count; i++)
        {
            if (groupData[i] != null && groupData[i].GetComponent<UILabel>() != null)
            {
                groupData[i].text = string.Format(MainUIGeneral.FormatString(strAttribute[i]), totalAttribute[i]);
                equiData[i].text = string.Format("[00D00C](+{0})[-]", equiAttribute[i]);
                Vector3 localpos = groupData[i].transform.localPosition;
                // The bonus label is shifted right by the measured width of the base label so it
                // sits just after the number.
                localpos.x += NGUIMath.CalculateRelativeWidgetBounds(groupData[i].transform.parent, groupData[i].transform).size.x;
                equiData[i].transform.localPosition = localpos;
            }
        }
    }

    /// <summary>
    /// Handlers for the three general icons differ only in the slot they store: 0, 1 or 2. Each
    /// records the clicked card ID, or "none", and leaves the page. OnLeaveCompleted then runs
    /// after 0.25 s.
    /// </summary>
    void OnMainGroupMemberSelect(GameObject item)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            if (item.GetComponent<CardButton>().ButtonCard != null)
            {
                Main.Instance.SelectEditCardID = item.GetComponent<CardButton>().ButtonCard.ID;
            }
            else
            {
                Main.Instance.SelectEditCardID = "none";
            }
            CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
            GroupMemberIndex = MainMemberIndex; ;
            LeavePage();
            PlayAnimation("leave", "OnLeaveCompleted");
        }
    }

    void OnSecoundGroupMemberSelect(GameObject item)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            if (item.GetComponent<CardButton>().ButtonCard != null)
            {
                Main.Instance.SelectEditCardID = item.GetComponent<CardButton>().ButtonCard.ID;
            }
            else
            {
                Main.Instance.SelectEditCardID = "none";
            }
            CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
            GroupMemberIndex = 1;
            LeavePage();
            PlayAnimation("leave", "OnLeaveCompleted");
        }
    }

    void OnThirdGroupMemberSelect(GameObject item)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            if (item.GetComponent<CardButton>().ButtonCard != null)
            {
                Main.Instance.SelectEditCardID = item.GetComponent<CardButton>().ButtonCard.ID;
            }
            else
            {
                Main.Instance.SelectEditCardID = "none";
            }
            CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
            GroupMemberIndex = 2;
            LeavePage();
            PlayAnimation("leave", "OnLeaveCompleted");
        }
    }

    /// <summary>
    /// Stores the picked camp for the label, then auto-formats the PvP group or the current group.
    /// </summary>
    void ChangeType(int type)
    {
        typeID = type;
        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            AutoFormat(Pvp.cardGroupId, type);
        }
        else
        {
            AutoFormat(CurrentGroup, type);
        }
        
    }

    /// <summary>
    /// Rebuilds a group from the album. It sorts candidates by Power and fills slots 0 to 2 with
    /// generals and 3 to 6 with equipment, skipping any card whose cost would exceed the budget.
    /// The result is sent to the server at once.
    /// </summary>
    void AutoFormat(int groupIndex, int type)
    {
        int index = 0;
        int useLevel = 0;
        int max = GameApp.Instance.SelfData.MaxLeadingValue;
        List<Card> gencard = new List<Card>();
        List<Card> equcard = new List<Card>();

        List<string> ids = GroupIDList[groupIndex];
        List<string> newIDs = new List<string>();
        

        foreach (Card card in CardList)
        {
            if (card.Info.Type == Game.CardType.General)
            {
                gencard.Add(card);
            }
            else if (card.Info.Type == Game.CardType.Equipment && card.Info.Usage == 0 && card.Info.WeaponType != Common.CombatWeaponType.Animal)
            {
                equcard.Add(card);
            }
        }


        // Type 0 keeps every camp and stores digit 1 for this group. Other types keep only cards
        // whose camp equals the type. The group's digit becomes type + 1, so camp 2 in group 1
        // turns "000000" into "030000".
        if (type == 0) // all
        {
            string changeGroup = string.Empty;
            for (int i = 0; i < 6; i++)
            {
                if (i == groupIndex)
                {   
                    changeGroup += (type + 1);
                }
                else
                {
                    changeGroup += GroupTypeID[i];
                }
            }
            GroupTypeID = changeGroup; 
        }
        else
        { 
            for (int i = 0; i < 4; i++)
            {
                List<Card> gelist = new List<Card>();
                List<Card> equlist = new List<Card>();
                List<Card> tmpgencard = new List<Card>();
                for (int j = 0; j < gencard.Count; j++)
                {
                    if (gencard[j].Info.Camp == type)
                    {
                        gelist.Add(gencard[j]);
                    }
                }
                for (int j = 0; j < equcard.Count; j++)
                {
                    if (equcard[j].Info.Camp == type)
                    {
                        equlist.Add(equcard[j]);
                    }
                }
                // Filtering happens only if at least one general matches the camp; otherwise the
                // unfiltered lists are kept.
                if (gelist.Count != 0)
                {
                    tmpgencard = gencard;
                    gencard = gelist;
                    equcard = equlist;
                    string changeGroup = string.Empty;
                    for (int k = 0; k < 6; k++)
                    {
                        if (k == groupIndex)
                        {   
                            changeGroup += (type + 1);
                        }
                        else
                        {
                            changeGroup += GroupTypeID[k];
                        }
                    }
                    GroupTypeID = changeGroup; 
                }

            }
        }

        gencard.Sort((Card x, Card y) => { return Power(x, y); });
        equcard.Sort((Card x, Card y) => { return Power(x, y); });

        // Pads to at least three generals and five equipment entries with nulls. A null fills its
        // slot with an empty ID.
        for (int i = gencard.Count; i < 3; i++)
        {
            gencard.Add(null);
        }
        for (int i = equcard.Count; i <= 4; i++)
        {
            equcard.Add(null);
        }


        // newIDs starts as all empty strings with the same length as the stored list, so slots
        // left unfilled end up empty.
        for (int i = 0; i < ids.Count; i++)
        {
            newIDs.Add(string.Empty);
        }

        for (int i = 0; i < gencard.Count; i++)
        {
            if (index < 3)
            {
                if (gencard[i] == null)
                {
                    newIDs[index] = string.Empty;
                    index++;
                }
                else if (useLevel + gencard[i].Info.Cost <= max)
                {
                    newIDs[index] = gencard[i].ID;
                    useLevel += gencard[i].Info.Cost;
                    index++;
                }
            }
            else
            {
                break;
            }
        }

        // Equipment shares the remaining budget with the generals placed above. It uses slots 3 to
        // 6, so the ID list must have at least seven entries.
        index = 3;
        for (int i = 0; i < equcard.Count; i++)
        {
            if (index < 7)
            {
                if (equcard[i] == null)
                {
                    newIDs[index] = string.Empty;
                    index++;
                }
                else if (useLevel + equcard[i].Info.Cost <= max)
                {
                    newIDs[index] = equcard[i].ID;
                    useLevel += equcard[i].Info.Cost;
                    index++;
                }
            }
            else
            {
                break;
            }
        }

        // Results are copied into the stored list before sending, so the lists in SelfData already
        // hold the new IDs.
        for (int i = 0; i < ids.Count; i++)
        {
            ids[i] = newIDs[i];
        }
        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, ids);  
        GroupIDList[groupIndex] = ids;

        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            // Setting the selector's CurrentGroup again makes it show the re-formed group.
            battleGroupSelector.CurrentGroup = Pvp.cardGroupId; 
        }
        else
        {
            battleGroupSelector.CurrentGroup = CurrentGroup;  
        }

        


        // Uses the camp chosen in ChangeType, shifted by one as in the type string.
        this.GroupType.text = CommonData.Instance.TranslatedString(TypeID[typeID + 1]);
    }

    /// <summary>
    /// Empties every slot except slot 0, keeping the main general, and sends the group to the
    /// server at once rather than through GroupChangeIDs.
    /// </summary>
    void ResetGroup(int groupIndex)
    {
        List<string> cardGroupID = GroupIDList[groupIndex];
        for (int i = 1; i < cardGroupID.Count; i++)
        {
            cardGroupID[i] = string.Empty;
        }

        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, cardGroupID);
        GroupIDList[groupIndex] = cardGroupID;
        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            battleGroupSelector.CurrentGroup = Pvp.cardGroupId;   
        }
        else
        {
            battleGroupSelector.CurrentGroup = CurrentGroup;      
        }
  
    }


    /// <summary>
    /// 获得卡牌的可使用状态
    /// </summary>
    /// <param name="cardOnSelect"></param>
    /// <param name="enableCardList"></param>
    /// <returns></returns>
    Dictionary<string, CardEnable> GetCardEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> ret = new Dictionary<string, CardEnable>();
        // Slots below 3 accept generals and the rest accept equipment. Cost is summed over the
        // group without the slot being replaced. For example, a budget of 30 and other slots
        // costing 8, 6 and 5 leave 17, so a card costing 18 is disabled.
        CardType type = _groupMemberIndex < MaxGeneralCard ? CardType.General : CardType.Equipment;
        int max = MaxLeadingValue;
        int current = 0;
        List<Card> group = CardGroups[CurrentGroup];
        for (int i = 0; i < group.Count; i++)
        {
            if (group[i] != null && i != _groupMemberIndex)
            {
                current += group[i].Info.Cost;
            }
        }
        int leftLeading = max - current;
        // Only disabled cards get an entry; album cards absent from the returned map carry no
        // state from here.
        List<Card> result = CardList.FindAll(card =>
            {
                
                if (group.Contains(card)) return true;// the same card as currnet card
                if (card.Info.Type != type) return true;// the different type of cards
                if (card.Info.Cost > leftLeading) return true;// leading points no enough
                return false;// normal state
            });

         

        foreach (Card card in result)
        {
            ret[card.ID] = CardEnable.Disable;
        }
        return ret;
    }

    /// <summary>
    /// Closes the selector with its leave animation and rebuilds this page afterwards; a null
    /// selector triggers the rebuild directly.
    /// </summary>
    void LeaveSSCardPage(CardSelector selector)
    {
        if (selector != null)
		{
			selector.LeaveFunction (OnSelectCardPageBack);
        }
        else
        {
            OnSelectCardPageBack(null);
        }
		cardselector = null;
    }

    /// <summary>
    /// Builds the contents again under the page saved in Show; SetupUIWidgets skips this while
    /// contents exist or a selector is still referenced.
    /// </summary>
    void OnSelectCardPageBack(UIPageAnimation uiPageAnim)
    {
        SetupUIWidgets(topPage.PagePanel.gameObject);
    }

    /// <summary>
    /// Removing a card writes an empty ID into the edited slot, marks the group as changed, and
    /// closes the selector.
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
	/// Card picked in the selector and waiting for confirmation in the detail dialog.
	/// </summary>
	Card _cardSelectInList = null;
	void OnCardSelect(Card cardBtnOnSelect, UILabel bottomLeft, UILabel bottomRight)
	{
		if (cardBtnOnSelect == null) 
		{
			return;
		}
		_cardSelectInList = cardBtnOnSelect;
		ShowCardSampleInfoPage (_cardSelectInList); 
	}

    /// <summary>
    /// Records the edit locally and adds the group to GroupChangeIDs without duplicates;
    /// FormCardGroupToServer sends it later.
    /// </summary>
    void ChangeMemberProcess(string cardID)
    {
        ChangeGroupMember(CurrentGroup, _groupMemberIndex, cardID);
        if (!Main.Instance.GroupChangeIDs.Contains(CurrentGroup))
        {
            Main.Instance.GroupChangeIDs.Add(CurrentGroup);
        }
    }

    void OnChangeGroupCardConfirm(UIPageAnimation uiPageAnim)
	{
        // Needs _cardSelectInList to be set; OnCardSelect stores it before opening the dialog.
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
    /// Copies the first seven IDs of the group, replaces the one at switchIndex, and stores the
    /// copy as the group's list. An index of -1 leaves the list untouched, and either way the
    /// stored list is returned.
    /// </summary>
    List<string> ChangeGroupMember(int groupIndex, int switchIndex, string cardID)
    {
        List<string> newList = new List<string>();
        newList.AddRange(GroupIDList[groupIndex].GetRange(0, MaxCardGroupMemberNum));
        int index = switchIndex;
        if (index != -1)
        {
            newList[index] = cardID;
            GroupIDList[groupIndex] = newList;
        }
        return GroupIDList[groupIndex];
    }

    /// <summary>
    /// Sends every group listed in GroupChangeIDs in one message and then clears the list, so each
    /// edit is sent once. It does nothing while Main.Instance is null or nothing has changed.
    /// </summary>
    void FormCardGroupToServer()
    {
        if (Main.Instance != null)
        {
            if (Main.Instance.GroupChangeIDs.Count != 0)
            {
                Dictionary<int, List<string>> changeGroup = new Dictionary<int, List<string>>();
                foreach (int index in Main.Instance.GroupChangeIDs)
                {
                    changeGroup[index] = GameApp.Instance.SelfData.CardGroupList[index];
                }
				// The reply handler is registered before sending so the response is routed to
				// _FormCardGroup.
				GameApp.Instance.MsgHandler.Listener.OnFormCardGroup = _FormCardGroup;
                GameApp.Instance.MsgHandler.FormCardGroup(CurrentGroup, changeGroup);
                Main.Instance.GroupChangeIDs.Clear();
            }
        }
    }
	void _FormCardGroup(WebMsg msg)
	{
		FormCardGroupMsg cgMsg = msg as FormCardGroupMsg;
		if (cgMsg.ErrorCode == ErrorCode.None)
		{
		}
	}

    #endregion

    #region release memory
    private GameObject basicUI = null;

    private GameObject LeftWindow = null;
    private GameObject RightWindow = null;

    private BattleGroupSelector battleGroupSelector = null;
    private UIMultipleLabel multiLabel = null;
    private List<UILabel> groupData = null;
    private List<UILabel> equiData = null;
    private List<GameObject> EquiBtns = null;
    private UILabel equiTitle = null;
    public UILabel Combat;
    public UILabel GroupType;
    private UIImageButton editGroupBtn = null;
    private UIImageButton resetBtn = null;
	private UIImageButton autoformatBtn = null;
    private GameObject groupTitle = null;
    private GameObject mainSkill = null;



    private int m_iCamp;
    private GameObject aniTop;
    private string backBtnStr = CommonData.Instance.TranslatedString(5000011);
    int[] LabelID = new int[5] { 5040105, 5040101, 5040102, 5040103, 5040104 };
    /// <summary>
    /// Maps a group's type digit, 0 to 5, to a translated type name for the GroupType label.
    /// </summary>
    int[] TypeID = new int[6] { 5040116, 5040115, 5040111, 5040112, 5040113, 5040114 };

    public Color[] LabelColor;

    /// <summary>
    /// Drops widget and card references and clears the lists, then passes this component to
    /// MRelease.ClearAllObjectPoint.
    /// </summary>
    void OnDestroy()
    {
        battleGroupSelector = null;
        if (groupData != null)
        {
            groupData.Clear();
        }
        groupData = null;

        if (EquiBtns != null)
        {
            EquiBtns.Clear();
        }
        EquiBtns = null;
        editGroupBtn = null;
        resetBtn = null;
		autoformatBtn = null;
        groupTitle = null;
        mainSkill = null;
        _cardSelectInList = null;
	    MRelease.ClearAllObjectPoint(this);
    }
#endregion


    /// <summary>
    /// Pending group edits are sent when the app is paused or closed, except during training.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!CourseManager.IsTraining)
        {
            FormCardGroupToServer();
        }
    }

    void OnApplicationQuit()
    {
        if (!CourseManager.IsTraining)
        {
            FormCardGroupToServer();
        }
    }

}
