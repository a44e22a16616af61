/*
 * Drives the card-group menu page. On Start it builds five list buttons from a Resources prefab
 * and spawns equipment buttons at preset positions. It attaches NGUI message, course, sound, color
 * and outline components, then plays the page-in animation. The selected group lives in
 * GameApp.Instance.SelfData.CurrentGroupID, and every refresh indexes the list from
 * MainUIGeneral.GetGroupCardList by that shared value. A group can change through the next and
 * prev buttons, through a horizontal swipe on groupDragScreen that is turned into a simulated
 * button click, or through BattleGroupSelector; each path redraws the members, stat totals,
 * equipment slots, main skill and cost title. Tapping a member or equipment slot stores its slot
 * in GroupMemberIndex, raises the matching delegate with this menu, then leaves the page with
 * OnShowSelectCardPage as the finish handler.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using System.Linq;

public class CardMenu : UIPageControl
{
    /// <summary>
    /// Listeners receive the whole menu, so they can read CurrentGroup and GroupMemberIndex after a
    /// click has set them.
    /// </summary>
    public delegate void CardMenuDelegate(CardMenu cardMenu);
    public delegate void GroupMemberSelect(int groupIndex, Card cardSelect, InfoScreenType type);

    /// <summary>
    /// Names the panel in the info area; ShowGroupDataInfo and ShowGroupEquipment keep
    /// _currentScreen in step with the visible panel, and OnSwitchBtnClick toggles between them.
    /// </summary>
    public enum InfoScreenType
    {
        Inforation,
        Equipment
    };

    /// <summary>
    /// Each value is cast to int to index tweenPoints, so that list must hold the anchor objects in
    /// this order: Left, Center, Right, End.
    /// </summary>
    public enum TweenPoint
    {
        Left,
        Center,
        Right,
        End
    };

    private InfoScreenType _currentScreen = InfoScreenType.Inforation;

    /// <summary>
    /// Backed by the player's data in SelfData rather than by a field here, so the chosen group is
    /// kept outside this component; every Update method indexes CardGroups by it.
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

    /// <summary>
    /// Setting this only changes the stored value; the panels themselves change only through
    /// ShowGroupDataInfo or ShowGroupEquipment, which also write the field.
    /// </summary>
    public InfoScreenType CurrentScreen
    {
        get {
            return _currentScreen;
        }
        set {
            _currentScreen = value;
        }
    }

    /// <summary>
    /// Number of menu buttons AddMenuButton creates. ShowStringContent's five strings and five
    /// activity slots, menuNames and btnClickCallBack are all indexed by the same button index, so
    /// each needs at least this many entries.
    /// </summary>
    private int listBtnCount = 5;
    private List<List<Card>> _cardGroups;

    private Vector3 _touchPos;
    private Vector2 _dragDelta;
    private bool _isGroupScreenDrag = false;
    private int _groupMemberIndex;

    /// <summary>
    /// Swipe thresholds applied on release to the horizontal touch delta: above y (30) moves to the
    /// previous group, below x (-30) to the next group; anything in between does nothing.
    /// </summary>
    public Vector2 DragRange = new Vector2(-30, 30);
    /// <summary>
    /// Open bounds for the dragged panel's local x; a drag step whose result would land on or
    /// beyond either bound is dropped, not clamped.
    /// </summary>
    public Vector2 screenSize = new Vector2(-265, 265);

    /// <summary>
    /// Category passed to AddCourseButton for every button here; the equipment buttons use it with
    /// an Equi suffix.
    /// </summary>
    private string catagory = "CardMenu";

    /// <summary>
    /// Course names by position: 0 reset, 1 next, 2 prev, 3 switch, as AddBtnMsgSender uses them.
    /// </summary>
    private string[] names = { "Reset", "Next", "Prev", "Switch" };
    /// <summary>
    /// Course names for the five menu buttons, matched to each button by its index.
    /// </summary>
    private string[] menuNames = { "TeamChange", "LevelUp", "RankUp", "Bag", "Sell" };
    private string listBtnName = "ImageButton_0";

    /// <summary>
    /// These four strings are resolved once, when the component instance is constructed, so
    /// CommonData must be ready by then, and a later change of language does not reach them.
    /// </summary>
    private string groupInfoTitleStr = CommonData.Instance.TranslatedString(5000121);
    private string equipmentTitleStr = CommonData.Instance.TranslatedString(5000131);
    private string switchInfoBtnStr = CommonData.Instance.TranslatedString(5000132);
    private string switchEquiBtnStr = CommonData.Instance.TranslatedString(5000127);

    /// <summary>
    /// One title template per group, indexed by group number in UpdateGroupScreenTitle. It needs an
    /// entry for every group CurrentGroup can reach, and each entry must hold two &lt;$t&gt;
    /// markers, one for the cost and one for the limit.
    /// </summary>
    private string[] groupTitles =
    {
        CommonData.Instance.TranslatedString(5000101),
        CommonData.Instance.TranslatedString(5000102),
        CommonData.Instance.TranslatedString(5000103),
        CommonData.Instance.TranslatedString(5000104),
        CommonData.Instance.TranslatedString(5000105)
    };

    /// <summary>
    /// Format string ids for the stat labels, in the order of ShowGroupDataValue's sums: health,
    /// attack, SKillPoint, IntPoint. groupData must not hold more than these four labels.
    /// </summary>
    int[] groupDataStrID =
    {
        5000122,
        5000124,
        5000123,
        5000125
    };

    /// <summary>
    /// One callback per menu button, called by MenuButtonClick with the button's Index; it is
    /// indexed without a range check, so it needs an entry for each of the five buttons.
    /// </summary>
    public List<CardMenuManager.MenuBtnDelegate> btnClickCallBack;
    /// <summary>
    /// Passed as the finish handler to LeaveFunction whenever a member or equipment slot is tapped.
    /// </summary>
    public UIPageEventHandler OnShowSelectCardPage = null;
    public CardMenu.CardMenuDelegate OnResetBtnFunction = null;
    public GameObject listScreen;
    /// <summary>
    /// Replaced in AddMenuButton by the five spawned buttons, so any list assigned in the inspector
    /// is discarded.
    /// </summary>
    public List<GameObject> cardMenuBtn;
    public GameObject groupScreen;
    public GameObject groupDragScreen;
    public GameObject groupTitle;
    public List<GameObject> groupBtn;
    public GameObject resetBtn;
    public GameObject nextBtn;
    public GameObject prevBtn;
    /// <summary>
    /// Panel moved horizontally by swipes in GroupScreenDragMove and by the two tween helpers.
    /// </summary>
    public GameObject tweenObj;
    public List<GameObject> tweenPoints;
    public GameObject mainGeneralLabel;
    public GameObject generalLabel;
    /// <summary>
    /// Created in AddGroupObjMsgSender; it shows the group members and reports group changes and
    /// icon clicks back to this menu.
    /// </summary>
    private BattleGroupSelector battleGroupSelector;

    private string pageInName = "PageIn";
    private string pageOutName = "PageOut";
    /// <summary>
    /// Duration handed to StartFunction and LeaveFunction for every page transition.
    /// </summary>
    private float animationDuration = 0.25f;
    private float basicAlpha = 1f;
    private float tweenAlpha;
    private float tweenDuration = 1f;

    public CardMenu.CardMenuDelegate OnMainGroupMemberClick = null;
    public CardMenu.CardMenuDelegate OnNonMainGroupMemberClick = null;
    public CardMenu.CardMenuDelegate OnGroupChange = null;

    public GameObject infoEquiScreen;
    public GameObject infoScreen;
    public GameObject InfoTitle;
    public GameObject switchBtn;

    public List<GameObject> groupData;
    public GameObject mainSkill;
    public GameObject skillName;
    public GameObject skillLV;
    public GameObject skillInfo;
    
    public GameObject cardBtnPref;
    public GameObject EquiScreen;
    public List<GameObject> EquiBtnsPos;
    /// <summary>
    /// Rebuilt in AddEquipmentObjMsgSender. Button k shows group slot k + MaxGeneralCard, and
    /// EquiLabels is indexed the same way.
    /// </summary>
    public List<GameObject> EquiBtns;
    public List<GameObject> EquiLabels;
    public CardMenu.CardMenuDelegate OnEquipmentClickFunction = null;

    /// <summary>
    /// Set by HideCurrentGroup: true when the last group change moved to a higher group index.
    /// </summary>
    private bool groupTweenWay = true;

    public AnimationClip pageIn;
    public AnimationClip pageOut;

    /// <summary>
    /// Slot of the main member within a group. Slots 0 to MaxGeneralCard - 1 are shown as members,
    /// and the later slots are shown as equipment.
    /// </summary>
    private int MainMemberIndex
    {
        get
        {
            return 0;
        }
    }

    private int MaxGroupCount
    {
        get
        {
            return Common.MaxCardGroupNum;
        }
    }

    private int MaxGeneralCard
    {
        get
        {
            return 3;
        }
    }
    /// <summary>
    /// With seven slots and three member slots, at most 7 - 3 = 4 equipment buttons are created.
    /// </summary>
    private int MaxCardGroupMemberNum
    {
        get
        {
            return 7;
        }
    }

    private float GroupTweenDuration
    {
        get
        {
            return 0.25f;
        }
    }

    private int MaxLeadingValue
    {
        get
        {
            return GameApp.Instance.SelfData.MaxLeadingValue;
        }
    }

    /// <summary>
    /// Fetched anew from MainUIGeneral on every access. Methods here index it directly by group and
    /// by slot, so it must hold the requested group, and that group needs at least three slots for
    /// the member views.
    /// </summary>
    public List<List<Card>> CardGroups
    {
        get
        {
            return MainUIGeneral.GetGroupCardList();
        }
    }

    public Vector3 TouchPos
    {
        get
        {
            return _touchPos;
        }
        set
        {
            _touchPos = value;
        }
    }

    public Vector2 DragDelta
    {
        get
        {
            return _dragDelta;
        }
        set
        {
            _dragDelta = value;
        }
    }

    public bool IsGroupScreenDrag
    {
        get
        {
            return _isGroupScreenDrag;
        }
        set
        {
            _isGroupScreenDrag = value;
        }
    }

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
    /// Setup order matters. AddMenuButton must run first, because it creates the cardMenuBtn list
    /// that the string, message, color, outline and sound steps walk. AddPageAnimation must come
    /// before StartFunction, so the PageIn clip exists when it is played. The title is filled last,
    /// for the group stored in SelfData.
    /// </summary>
    void Start()
    {
        AddMenuButton();
        ShowStringContent();
        AddMenuBtnMsgSender();
        AddBtnMsgSender();
        AddGroupObjMsgSender();
        AddEquipmentObjMsgSender();
        InitializeLabelColor();
        AddLabelEffect();
        AddMenuBtnSoundPlayer();
        AddBtnSoundPlayer();
        AddPageAnimation();

        StartFunction(null , animationDuration);
        UpdateGroupScreenTitle(CurrentGroup);
    }

    /// <summary>
    /// Fills the static texts. Entry i of menuBtnStr and of acts goes to menu button i. Slots 0 and
    /// 3 get no activity; the others get whatever GetFirstTypeOfActivity returns for the listed
    /// activity types.
    /// </summary>
    private void ShowStringContent()
    {
        List<string> menuBtnStr = new List<string>();
        menuBtnStr.Add(CommonData.Instance.TranslatedString(5000141));
        menuBtnStr.Add(CommonData.Instance.TranslatedString(5000142));
        menuBtnStr.Add(CommonData.Instance.TranslatedString(5000143));
        menuBtnStr.Add(CommonData.Instance.TranslatedString(5000144));
        menuBtnStr.Add(CommonData.Instance.TranslatedString(5000145));

        List<Activity> acts = new List<Activity>();
        ActivityType[] types1 =
        {
            ActivityType.CardExp,
            ActivityType.CardSkill,
            ActivityType.CardFeedFee
        };
        ActivityType[] types2 =
        {
            ActivityType.CardRankupFee
        };
        ActivityType[] types3 =
        {
            ActivityType.CardSalePrice
        };
        acts.Add(null);
        acts.Add(GameApp.Instance.ActivityData.GetFirstTypeOfActivity(types1.ToList()));
        acts.Add(GameApp.Instance.ActivityData.GetFirstTypeOfActivity(types2.ToList()));
        acts.Add(null);
        acts.Add(GameApp.Instance.ActivityData.GetFirstTypeOfActivity(types3.ToList()));
        
        for (int i = 0; i < cardMenuBtn.Count; i++)
        {
            if (cardMenuBtn[i] != null && cardMenuBtn[i].GetComponent<ListButtonProperty>() != null)
            {
                cardMenuBtn[i].GetComponent<ListButtonProperty>().DisplayInfo(menuBtnStr[i],acts[i]);
            }
        }

        // The group title is first shown from template 0 with its <$t> markers removed;
        // UpdateGroupScreenTitle at the end of Start replaces it with the filled form.
        string title = groupTitles[0];
        title = title.Replace("<$t>", string.Empty);

        if (groupTitle != null && groupTitle.GetComponent<UILabel>() != null)
        {
            groupTitle.GetComponent<UILabel>().text = title;
        }

        if (resetBtn != null && resetBtn.GetComponentInChildren<UILabel>() != null)
        {
            resetBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000013);
        }

        if (mainGeneralLabel != null && mainGeneralLabel.GetComponent<UILabel>() != null)
        {
            mainGeneralLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000111);
        }

        if (generalLabel != null && generalLabel.GetComponent<UILabel>() != null)
        {
            generalLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000112);
        }

        if (InfoTitle != null && InfoTitle.GetComponent<UILabel>() != null)
        {
            InfoTitle.GetComponent<UILabel>().text = groupInfoTitleStr;
        }

        if (switchBtn != null && switchBtn.GetComponentInChildren<UILabel>() != null)
        {
            switchBtn.GetComponentInChildren<UILabel>().text = switchEquiBtnStr;
        }

    }

    /// <summary>
    /// Replaces any ListButtonProperty with a fresh one whose Index is the button's position in the
    /// list; MenuButtonClick reads that Index to pick the callback. Each button also gets a click
    /// message, a course entry named by menuNames[i] and a double-click guard.
    /// </summary>
    private void AddMenuBtnMsgSender()
    {
        for (int i = 0; i < cardMenuBtn.Count; i++)
        {
            if (cardMenuBtn[i] != null)
            {
                ListButtonProperty comp = cardMenuBtn[i].GetComponent<ListButtonProperty>();
                if (comp != null)
                {
                    Destroy(comp);
                }

                comp = cardMenuBtn[i].AddComponent<ListButtonProperty>();
                comp.Index = i;

                MainUIGeneral.AddUIButtonMessage(cardMenuBtn[i], this.gameObject, "MenuButtonClick"
                    , UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddCourseButton(cardMenuBtn[i], catagory, menuNames[i]);
                MainUIGeneral.AddDoubleClickPreventer(cardMenuBtn[i]);
            }
        }
    }

    private void AddBtnMsgSender()
    {
        if (resetBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(resetBtn, this.gameObject, "ResetBtnClick"
    , UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(resetBtn, catagory, names[0]);
            MainUIGeneral.AddDoubleClickPreventer(resetBtn);
        }

        if (nextBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(nextBtn, this.gameObject, "NextBtnClick"
        , UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(nextBtn, catagory, names[1]);
            MainUIGeneral.AddDoubleClickPreventer(nextBtn);
        }

        if (prevBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(prevBtn, this.gameObject, "PrevBtnClick"
        , UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(prevBtn, catagory, names[2]);
            MainUIGeneral.AddDoubleClickPreventer(prevBtn);
        }

        if (switchBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(switchBtn, this.gameObject, "OnSwitchBtnClick"
                , UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(switchBtn, catagory, names[3]);
            MainUIGeneral.AddDoubleClickPreventer(switchBtn);
        }

        
        // The drag screen gets three hooks. Drag steps go to OnGroupScreenDrag, while press and
        // release go to OnGroupScreenPress and OnGroupScreenRelease, which together measure the
        // swipe.
        if (groupDragScreen != null)
        {
            UIDragDropMessage dropMessage = groupDragScreen.GetComponent<UIDragDropMessage>();
            if (dropMessage != null)
            {
                Destroy(dropMessage);
            }

            dropMessage = groupDragScreen.AddComponent<UIDragDropMessage>();
            dropMessage.target = this.gameObject;
            dropMessage.trigger = UIDragDropMessage.Trigger.OnDrag;
            dropMessage.functionName = "OnGroupScreenDrag";

            // Every existing UIButtonMessage is removed first, so the press and release hooks
            // exist only once on the drag screen.
            UIButtonMessage[] buttonMsgs = groupDragScreen.GetComponents<UIButtonMessage>();
            for (int i = 0; i < buttonMsgs.Length; i++)
			{
                if (buttonMsgs[i] != null)
                {
                    Destroy(buttonMsgs[i]);
                }
            }

            UIButtonMessage buttonMsg = groupDragScreen.AddComponent<UIButtonMessage>();
            buttonMsg.target = this.gameObject;
            buttonMsg.trigger = UIButtonMessage.Trigger.OnPress;
            buttonMsg.functionName = "OnGroupScreenPress";

            buttonMsg = groupDragScreen.AddComponent<UIButtonMessage>();
            buttonMsg.target = this.gameObject;
            buttonMsg.trigger = UIButtonMessage.Trigger.OnRelease;
            buttonMsg.functionName = "OnGroupScreenRelease";
        }
        
    }

    /// <summary>
    /// Requires groupDragScreen to be set, because its local position is read without a check. The
    /// selector's icon slots 0, 1 and 2 map to the main, second and third member handlers, and the
    /// selector starts on the stored group.
    /// </summary>
    private void AddGroupObjMsgSender()
    {
        battleGroupSelector = BattleGroupSelector.Show(groupScreen,groupDragScreen.transform.localPosition, 1);
        if (battleGroupSelector != null)
        {
            battleGroupSelector.OnGroupChanged = UpdateTeamGroupInfo;
            battleGroupSelector.OnIconClicked[0] = OnMainGroupMemberSelect;
            battleGroupSelector.OnIconClicked[1] = OnSecoundGroupMemberSelect;
            battleGroupSelector.OnIconClicked[2] = OnThirdGroupMemberSelect;
            battleGroupSelector.CurrentGroup = CurrentGroup;
        }
    }

    /// <summary>
    /// Creates at most MaxCardGroupMemberNum - MaxGeneralCard equipment buttons, one per entry of
    /// EquiBtnsPos. Each is parented to its marker's parent and copied to the marker's local
    /// position, so three markers give only three buttons. Each button also gets a click message to
    /// OnEquipmentClick and a course entry named by its index.
    /// </summary>
    private void AddEquipmentObjMsgSender()
    {
        EquiBtns = new List<GameObject>();

        if (cardBtnPref != null)
        {
            for (int i = 0; i < MaxCardGroupMemberNum - MaxGeneralCard; i++)
            {
                if (i < EquiBtnsPos.Count)
                {
                    GameObject another = NGUITools.AddChild(EquiBtnsPos[i].transform.parent.gameObject, cardBtnPref);
                    another.transform.localPosition = EquiBtnsPos[i].transform.localPosition;
                    another.name = "EquiBtns" + i.ToString();
                    EquiBtns.Add(another);
                }
            }
        }
        
        for (int i = 0; i < EquiBtns.Count; i++)
        {
            if (EquiBtns[i] != null)
            {
                MainUIGeneral.AddUIButtonMessage(EquiBtns[i], this.gameObject, "OnEquipmentClick"
                    , UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddCourseButton(EquiBtns[i], catagory + "Equi",  i.ToString());
            }
        }
    }

    /// <summary>
    /// Sets colors only; the outlines come separately from AddLabelEffect, which walks the same
    /// labels.
    /// </summary>
    private void InitializeLabelColor()
    {
        for (int i = 0; i < cardMenuBtn.Count; i++)
        {
            if (cardMenuBtn[i] != null && cardMenuBtn[i].GetComponentInChildren<UILabel>() != null)
            {
                cardMenuBtn[i].GetComponentInChildren<UILabel>().color = MainUIGeneral.ButtonColor;
            }
        }

        if (groupTitle != null && groupTitle.GetComponent<UILabel>() != null)
        {
            groupTitle.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
        }

        if (resetBtn != null && resetBtn.GetComponentInChildren<UILabel>() != null)
        {
            resetBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.ButtonColor;
        }

        if (mainGeneralLabel != null && mainGeneralLabel.GetComponent<UILabel>() != null)
        {
            mainGeneralLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentTitleColor;
        }

        if (generalLabel != null && generalLabel.GetComponent<UILabel>() != null)
        {
            generalLabel.GetComponent<UILabel>().color = MainUIGeneral.ContentTitleColor;
        }

        if (InfoTitle != null && InfoTitle.GetComponent<UILabel>() != null)
        {
            InfoTitle.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
        }

        if (switchBtn != null && switchBtn.GetComponentInChildren<UILabel>() != null)
        {
            switchBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.ButtonColor;
        }

        for (int i = 0; i < EquiLabels.Count; i++)
        {
            if (EquiLabels[i] != null && EquiLabels[i].GetComponent<UILabel>() != null)
            {
                EquiLabels[i].GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
            }
        }

        for (int i = 0; i < groupData.Count; i++)
        {
            if (groupData[i] != null && groupData[i].GetComponent<UILabel>() != null)
            {
                groupData[i].GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
            }
        }

        if (skillName != null && skillName.GetComponent<UILabel>() != null)
        {
            skillName.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
        }

        if (skillLV != null && skillLV.GetComponent<UILabel>() != null)
        {
            skillLV.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
        }

        if (skillInfo != null && skillInfo.GetComponent<UILabel>() != null)
        {
            skillInfo.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }
    }

    /// <summary>
    /// Every menu button plays the agree sound; AddBtnSoundPlayer does the same for reset, next,
    /// prev and switch.
    /// </summary>
    private void AddMenuBtnSoundPlayer()
    {
        for (int i = 0; i < cardMenuBtn.Count; i++)
        {
            if (cardMenuBtn[i] != null)
            {
                MainUIGeneral.AddUIButtonSoundPlayer(cardMenuBtn[i], MainUIGeneral.SoundAgree);
            }
        }
    }

    private void AddBtnSoundPlayer()
    {
        if (resetBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(resetBtn, MainUIGeneral.SoundAgree);
        }

        if (nextBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(nextBtn, MainUIGeneral.SoundAgree);
        }

        if (prevBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(prevBtn, MainUIGeneral.SoundAgree);
        }

        if (switchBtn != null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(switchBtn, MainUIGeneral.SoundAgree);
        }
    }

    /// <summary>
    /// Adds the standard outline to the labels InitializeLabelColor colors; for buttons, the
    /// outline goes on the object of the child UILabel.
    /// </summary>
    private void AddLabelEffect()
    {
        for (int i = 0; i < cardMenuBtn.Count; i++)
        {
            if (cardMenuBtn[i] != null && cardMenuBtn[i].GetComponentInChildren<UILabel>() != null)
            {
                MainUIGeneral.AddNomalContentOutline(cardMenuBtn[i].GetComponentInChildren<UILabel>().gameObject);
            }
        }

        if (groupTitle != null && groupTitle.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(groupTitle);
        }

        if (resetBtn != null && resetBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(resetBtn.GetComponentInChildren<UILabel>().gameObject);
        }

        if (mainGeneralLabel != null && mainGeneralLabel.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(mainGeneralLabel);
        }

        if (generalLabel != null && generalLabel.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(generalLabel);
        }

        if (InfoTitle != null && InfoTitle.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(InfoTitle);
        }

        if (switchBtn != null && switchBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(switchBtn.GetComponentInChildren<UILabel>().gameObject);
        }

        for (int i = 0; i < EquiLabels.Count; i++)
        {
            if (EquiLabels[i] != null && EquiLabels[i].GetComponent<UILabel>() != null)
            {
                MainUIGeneral.AddNomalContentOutline(EquiLabels[i]);
            }
        }

        for (int i = 0; i < groupData.Count; i++)
        {
            if (groupData[i] != null && groupData[i].GetComponent<UILabel>() != null)
            {
                MainUIGeneral.AddNomalContentOutline(groupData[i]);
            }
        }

        if (skillName != null && skillName.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(skillName);
        }

        if (skillLV != null && skillLV.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(skillLV);
        }

        if (skillInfo != null && skillInfo.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(skillInfo);
        }
    }

    /// <summary>
    /// Adds a legacy Animation holding both clips only when the object has none and both clips are
    /// assigned. An existing Animation is left as it is, so it must already contain clips named
    /// PageIn and PageOut for StartFunction and LeaveFunction to play.
    /// </summary>
    private void AddPageAnimation()
    {
        if (this.gameObject.animation == null && pageIn != null && pageOut != null)
        {
            Animation anim = this.gameObject.AddComponent<Animation>();
            anim.AddClip(pageIn, pageInName);
            anim.AddClip(pageOut, pageOutName);
        }
    }

    /// <summary>
    /// Restarts a ping-pong alpha pulse on the sprite under prev and under next. Each pulse runs
    /// from basicAlpha (1) to tweenAlpha, which is never assigned and so stays 0, over one second
    /// per leg. Any earlier TweenColor is destroyed first, so the repeated calls from
    /// UpdateChangeGroupBtnState replace the tween each time.
    /// </summary>
    private void AddNextPrevButtonTween()
    {
        if (prevBtn != null && prevBtn.GetComponentInChildren<UISprite>() != null)
        {
            UISprite obj = prevBtn.GetComponentInChildren<UISprite>();
            // Only alpha changes; the sprite's current RGB is kept at both ends of the tween.
            Color fromCol = obj.color;
            Color toCol = fromCol;
            fromCol.a = basicAlpha;
            toCol.a = tweenAlpha;

            TweenColor tween = obj.gameObject.GetComponent<TweenColor>();
            if (tween != null)
            {
                Destroy(tween);
            }

            tween = obj.gameObject.AddComponent<TweenColor>();
            tween.style = UITweener.Style.PingPong;
            tween.from = fromCol;
            tween.to = toCol;
            tween.duration = tweenDuration;
            tween.ResetToBeginning();
            tween.Play(true);
        }

        if (nextBtn != null && nextBtn.GetComponentInChildren<UISprite>() != null)
        {
            UISprite obj = nextBtn.GetComponentInChildren<UISprite>();
            Color fromCol = obj.color;
            Color toCol = fromCol;
            fromCol.a = basicAlpha;
            toCol.a = tweenAlpha;

            TweenColor tween = obj.gameObject.GetComponent<TweenColor>();
            if (tween != null)
            {
                Destroy(tween);
            }

            tween = obj.gameObject.AddComponent<TweenColor>();
            tween.style = UITweener.Style.PingPong;
            tween.from = fromCol;
            tween.to = toCol;
            tween.duration = tweenDuration;
            tween.ResetToBeginning();
            tween.Play(true);
            
        }
    }

    /// <summary>
    /// Loads the ListButton prefab from Resources and adds five children under listScreen's Menu
    /// child, named ImageButton_01 to ImageButton_05. listScreen and its Menu child must exist,
    /// since neither lookup is checked.
    /// </summary>
    private void AddMenuButton()
    {
        GameObject matrix = Resources.Load("UILocal/Prefabs/ListButton") as GameObject;

        GameObject parent = (listScreen.transform.FindChild("Menu")).gameObject;
        cardMenuBtn = new List<GameObject>();
        for (int i = 0; i < listBtnCount; i++)
        {
            GameObject another = NGUITools.AddChild(parent, matrix);

            another.name = listBtnName + (i + 1).ToString();

            cardMenuBtn.Add(another);
        }

        // Asks the grid to lay out the new children on its next update.
        if (parent.GetComponent<UIGrid>() != null)
        {
            parent.GetComponent<UIGrid>().repositionNow = true;
        }
    }

    /// <summary>
    /// Resets to group 0 and to the information panel.
    /// </summary>
    public void ShowCardMenuPage()
    {
        CurrentGroup = 0;
        UpdateAllGroupInfo(CurrentGroup);
        ShowGroupDataInfo();
        UpdateChangeGroupBtnState();
    }

    /// <summary>
    /// Opens on the given group, always with the information panel.
    /// </summary>
    public void ShowCardMenuPage(int currentGroup)
    {
        CurrentGroup = currentGroup;
        UpdateAllGroupInfo(CurrentGroup);
        ShowGroupDataInfo();
        UpdateChangeGroupBtnState();
    }

    /// <summary>
    /// Opens on the given group, with the panel named by type.
    /// </summary>
    public void ShowCardMenuPage(int currentGroup, InfoScreenType type)
    {
        CurrentGroup = currentGroup;
        CurrentScreen = type;
        UpdateAllGroupInfo(CurrentGroup);

        if (CurrentScreen == InfoScreenType.Inforation)
        {
            ShowGroupDataInfo();
        }
        else
        {
            ShowGroupEquipment();
        }

        UpdateChangeGroupBtnState();
    }

    /// <summary>
    /// Full redraw for one group: member buttons and title, stat totals, equipment slots and main
    /// skill.
    /// </summary>
    public void UpdateAllGroupInfo(int index)
    {
        ShowGroupInfoInScreen(index);
        UpdateGroupDataInfo(index);
        UpdateGroupEquipment(index);
        UpdateMainGeneralSkillInfo(index);
    }

    /// <summary>
    /// Called by BattleGroupSelector when it changes group. The selector is asked to update its
    /// members instead of the groupBtn views, the other views are refreshed with the passed index,
    /// and CurrentGroup is stored last.
    /// </summary>
    public void UpdateTeamGroupInfo(int index)
    {
        battleGroupSelector.UpdateGroupMember();
        UpdateGroupDataInfo(index);
        UpdateGroupEquipment(index);
        UpdateMainGeneralSkillInfo(index);
        UpdateGroupScreenTitle(index);
        CurrentGroup = index;
    }

    /// <summary>
    /// Shows the information panel and hides the equipment panel; the switch label then offers the
    /// equipment view.
    /// </summary>
    public void ShowGroupDataInfo()
    {
        _currentScreen = InfoScreenType.Inforation;
        if (InfoTitle != null && InfoTitle.GetComponent<UILabel>() != null)
        {
            InfoTitle.GetComponent<UILabel>().text = groupInfoTitleStr;
        }

        if (switchBtn != null && switchBtn.GetComponentInChildren<UILabel>() != null)
        {
            switchBtn.GetComponentInChildren<UILabel>().text = switchEquiBtnStr;
        }

        SwitchInfoEquiScreen(EquiScreen , infoScreen);
    }

    /// <summary>
    /// Shows the equipment panel and refreshes its buttons for the current group; the switch label
    /// then offers the information view.
    /// </summary>
    public void ShowGroupEquipment()
    {
        _currentScreen = InfoScreenType.Equipment;
        if (InfoTitle != null && InfoTitle.GetComponent<UILabel>() != null)
        {
            InfoTitle.GetComponent<UILabel>().text = equipmentTitleStr;
        }

        if (switchBtn != null && switchBtn.GetComponentInChildren<UILabel>() != null)
        {
            switchBtn.GetComponentInChildren<UILabel>().text = switchInfoBtnStr;
        }

        SwitchInfoEquiScreen(infoScreen, EquiScreen);
        UpdateGroupEquipment(CurrentGroup);
    }

    private void SwitchInfoEquiScreen(GameObject from , GameObject to)
    {
        NGUITools.SetActive(from,false);
        NGUITools.SetActive(to,true);
    }

    private void UpdateGroupDataInfo(int index)
    {
        ShowGroupDataValue(CardGroups[index]);
    }

    /// <summary>
    /// Group slots from MaxGeneralCard (3) on are equipment: slot i goes to button and label i - 3,
    /// and slots beyond the button count are skipped. EquiLabels uses the same offset and needs an
    /// entry for each button reached. A null card is still passed to its button but leaves the
    /// label empty. Example: a group of six slots fills buttons 0 to 2 and leaves button 3 as it
    /// was.
    /// </summary>
    private void UpdateGroupEquipment(int index)
    {
        UILabel tempLabel = null;
        CardButton comp = null;
        for (int i = MaxGeneralCard; i < CardGroups[index].Count; i++)
        {
            if (i - MaxGeneralCard < EquiBtns.Count && EquiBtns[i - MaxGeneralCard] != null)
            {
                comp = EquiBtns[i - MaxGeneralCard].GetComponent<CardButton>();
                if (comp != null)
                {
                    comp.ShowNonLabelButton(CardGroups[index][i], string.Empty, false, 0);
                }


                tempLabel = EquiLabels[i - MaxGeneralCard].GetComponent<UILabel>();
                if (tempLabel != null)
                {
                    tempLabel.text = (CardGroups[index][i] != null) ? 
                        CardGroups[index][i].Info.Name : string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Draws the first three slots on groupBtn. The group needs at least three entries, and each
    /// groupBtn entry must carry a CardButton.
    /// </summary>
    private void ShowGroupInfoInScreen(int index)
    {
        List<Card> currGroup = CardGroups[index];

        for (int i = 0; i < MaxGeneralCard; i++)
        {
            if (i < groupBtn.Count && groupBtn[i] != null)
            {
                groupBtn[i].GetComponent<CardButton>().ShowCardButton(currGroup[i]);
            }
        }

        UpdateGroupScreenTitle(index);
    }

    /// <summary>
    /// Switches to another group. Next and prev are disabled, the direction is recorded, every view
    /// is redrawn and both buttons are enabled again, all within this call, because the tween-style
    /// handlers are called directly with null. Then the arrows are shown or hidden for the new
    /// position and OnGroupChange is raised.
    /// </summary>
    private void ShowGroup(int index)
    {
        EnableChangeGroupBtn(false);

        int prevGroup = CurrentGroup;
        CurrentGroup = index;

        HideCurrentGroup(prevGroup < index);
        NewGroupShow(null);
        TweenNewGroupFinish(null);

        UpdateChangeGroupBtnState();

        if (OnGroupChange != null)
        {
            OnGroupChange(this);
        }
    }

    private void HideCurrentGroup(bool way)
    {
        groupTweenWay = way;
    }

    private void NewGroupShow(UITweener tweener)
    {
        UpdateAllGroupInfo(CurrentGroup);
    }

    private void TweenNewGroupFinish(UITweener tweener)
    {
        EnableChangeGroupBtn(true);
    }

    /// <summary>
    /// Needs both nextBtn and prevBtn set, each with a UIImageButton, since neither is checked.
    /// </summary>
    private void EnableChangeGroupBtn(bool enable)
    {
        nextBtn.GetComponent<UIImageButton>().isEnabled = enable;
        prevBtn.GetComponent<UIImageButton>().isEnabled = enable;
    }
    /// <summary>
    /// Hides next on the last group and prev on the first. Example with a limit of 5 groups: group
    /// 4 gives 4 + 1 &gt;= 5, so next is hidden; group 0 hides prev; groups 1 to 3 show both.
    /// </summary>
    private void UpdateChangeGroupBtnState()
    {
        AddNextPrevButtonTween();

        bool nextBtnSign = true;
        bool prevBtnSign = true;
        if (CurrentGroup + 1 >= MaxGroupCount)
        {
            nextBtnSign = false;
        }

        if (CurrentGroup <= 0)
        {
            prevBtnSign = false;
        }

        if (nextBtn != null)
        {
           NGUITools.SetActive(nextBtn, nextBtnSign);
        }

        if (prevBtn != null)
        {
            NGUITools.SetActive(prevBtn,prevBtnSign);
        }
    }

    /// <summary>
    /// Replaces any TweenTransform on tweenObj with one that moves between two anchor transforms
    /// picked from tweenPoints by enum value.
    /// </summary>
    private void TweenGroupScreen(TweenPoint from , TweenPoint to , float duration )
    {
        TweenTransform tweenTransform = tweenObj.GetComponent<TweenTransform>();
        if (tweenTransform != null)
        {
            Destroy(tweenTransform);
        }

        tweenTransform = tweenObj.AddComponent<TweenTransform>();
        tweenTransform.from = tweenPoints[(int)from].transform;
        tweenTransform.to = tweenPoints[(int)to].transform;
        tweenTransform.duration = duration;
        tweenTransform.Play(true);
    }

    /// <summary>
    /// Like TweenGroupScreen, but starts from tweenObj's current local position, so a panel that is
    /// partly dragged continues from where it is.
    /// </summary>
    private void TweenGroupScreenTo(TweenPoint to, float duration)
    {
        TweenPosition tweenTransform = tweenObj.GetComponent<TweenPosition>();
        if(tweenTransform != null)
        {
            Destroy(tweenTransform);
        }

        tweenTransform = tweenObj.AddComponent<TweenPosition>();
        tweenTransform.from = tweenObj.transform.localPosition;
        tweenTransform.to = tweenPoints[(int)to].transform.localPosition;
        tweenTransform.duration = duration;
        tweenTransform.Play(true);
    }

    public void LeaveCardMenuPage(UIPageEventHandler leaveFinish)
    {
        LeaveFunction(leaveFinish, animationDuration);
    }

    /// <summary>
    /// Sums health, attack, SKillPoint and IntPoint over every non-null card in the group,
    /// equipment included. Sum i is written into groupData label i, using format id
    /// groupDataStrID[i]. Example: two cards with 100 and 250 health put 350 into label 0.
    /// </summary>
    private void ShowGroupDataValue(List<Card> groupCards)
    {
        int valueCount = 4;
        int[] addValue = new int[valueCount];
        int[] equiValue = new int[valueCount];

        for (int i = 0; i < valueCount; i++)
        {
            addValue[i] = 0;
            equiValue[i] = 0;
        }

        for (int i = 0; i < groupCards.Count; i++)
        {
            if (groupCards[i] != null)
            {
                addValue[0] += groupCards[i].HealthPoint;
                addValue[1] += groupCards[i].AttackValue;
                addValue[2] += groupCards[i].SKillPoint;
                addValue[3] += groupCards[i].IntPoint;

                if (groupCards[i].Info.Type == CardType.Equipment)
                {
                    equiValue[0] += groupCards[i].HealthPoint;
                    equiValue[1] += groupCards[i].AttackValue;
                    equiValue[2] += groupCards[i].SKillPoint;
                    equiValue[3] += groupCards[i].IntPoint;
                }                
            }
        }

        for (int i = 0; i < groupData.Count; i++)
        {
            if (groupData[i] != null && groupData[i].GetComponent<UILabel>() != null)
            {
                groupData[i].GetComponent<UILabel>().text = string.Format(
                    MainUIGeneral.FormatString(groupDataStrID[i]) , addValue[i] );
            }
        }
    }

    /// <summary>
    /// Builds the title from the group's template. Each &lt;$t&gt; becomes an underscore and the
    /// text is split there, so the template needs at least three pieces. The pieces are joined with
    /// the summed Info.Cost of the non-null cards and the MaxLeadingValue limit. Example:
    /// A&lt;$t&gt;B&lt;$t&gt;C with costs 5, 8 and 3 gives A16BxC, where x is the limit.
    /// Underscores already present in the text also count as split points.
    /// </summary>
    private void UpdateGroupScreenTitle(int groupIndex)
    {
        List<Card> currGroup = CardGroups[groupIndex];

        string title = groupTitles[groupIndex];
        title = title.Replace("<$t>" , "_");
        string[] splits = title.Split('_');
        
        int maxPoint = MaxLeadingValue;
        int useCost = 0;

        for (int i = 0; i < currGroup.Count; i++)
        {
            if (currGroup[i] != null)
            {
                useCost += currGroup[i].Info.Cost;
            }
        }
       
        System.Text.StringBuilder totalTitle = new System.Text.StringBuilder();
        totalTitle.Append(splits[0]);
        totalTitle.Append(useCost.ToString());
        totalTitle.Append(splits[1]);
        totalTitle.Append(maxPoint.ToString());
        totalTitle.Append(splits[2]);

        if (groupTitle != null && groupTitle.GetComponent<UILabel>() != null)
        {
            groupTitle.GetComponent<UILabel>().text = totalTitle.ToString();
        }
    }
    

    /// <summary>
    /// Shows the skill of slot 0, the main member, with 0 as the second argument.
    /// </summary>
    private void UpdateMainGeneralSkillInfo(int groupIndex)
    {
        List<Card> groupCards = CardGroups[groupIndex];
        if (mainSkill != null && mainSkill.GetComponent<SkillInfoBar>() != null)
        {
            mainSkill.GetComponent<SkillInfoBar>().ShowSkillInfomation(groupCards[0], 0);
        }
    }

    /// <summary>
    /// Moves tweenObj by the x of the drag step only. The bounds are open: at x 260, a step of +10
    /// would give 270, which is not below 265, so the panel stays at 260. IsGroupScreenDrag is set
    /// even when the step is rejected, so any press that dragged no longer counts as a tap in
    /// OnNonMainGroupMemberSelect.
    /// </summary>
    private void GroupScreenDragMove(Vector2 v2)
    {
        GameObject draObj = tweenObj;
        Vector3 pos = draObj.transform.localPosition;
        pos.x = pos.x + v2.x;
        if (pos.x > screenSize.x && pos.x < screenSize.y)
        {
            draObj.transform.localPosition = pos;
        }

        IsGroupScreenDrag = true;
    }

    private void GroupScreenTweenBack()
    {
    }

    /// <summary>
    /// Decides the swipe on release from the total delta. Example: a press at x 100 and a release
    /// at x 150 give 50 &gt; 30, so if the current group is above 0 and prev is enabled, OnClick is
    /// sent to prev as if it were tapped. A release at x 60 gives -40 &lt; -30 and goes to next
    /// when CardGroups holds a later group. SendMessage with DontRequireReceiver does nothing when
    /// no component handles OnClick.
    /// </summary>
    private void GroupScreenMoveFunction(Vector2 delta)
    {
        if (delta.x > DragRange.y)
        {
            if (CurrentGroup > 0)
            {
                if (prevBtn != null && prevBtn.GetComponent<UIImageButton>() != null 
                    && prevBtn.GetComponent<UIImageButton>().isEnabled)
                {
                    prevBtn.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                }   
            }
            else
            {
                GroupScreenTweenBack();
            }
        }
        else if (delta.x < DragRange.x)
        {
            if (CurrentGroup < CardGroups.Count - 1)
            {
                if (nextBtn != null && nextBtn.GetComponent<UIImageButton>() != null
                    && nextBtn.GetComponent<UIImageButton>().isEnabled)
                {
                    nextBtn.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                GroupScreenTweenBack();
            }
        }
        else
        {
            GroupScreenTweenBack();
        }
    }

    /// <summary>
    /// Plays PageIn on the legacy Animation, when there is one, before handing the finish handler
    /// and the duration to UIPageControl.
    /// </summary>
    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {
        if (this.gameObject.animation != null)
        {
            this.gameObject.animation.Play(pageInName);
        }

        base.StartFunction(fn, durationTime);
    }

    /// <summary>
    /// Plays PageOut the same way before UIPageControl runs its leave logic with the given handler.
    /// </summary>
    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
        if (this.gameObject.animation != null)
        {
            this.gameObject.animation.Play(pageOutName);
        }

        base.LeaveFunction(fn, durationTime);
    }
    #region Function triggered by unity message button
    /// <summary>
    /// Ignores buttons without ListButtonProperty. Otherwise it reads the Index set in
    /// AddMenuBtnMsgSender, reports the step to CourseManager and calls the callback for that index
    /// if one is set.
    /// </summary>
    private void MenuButtonClick(GameObject btnObj)
    {
        if (btnObj.GetComponent<ListButtonProperty>() == null)
        {
            return;
        }

        int index = btnObj.GetComponent<ListButtonProperty>().Index;

        CourseManager.Instance.NextStep(btnObj.GetComponent<CourseButton>());

        if (btnClickCallBack[index] != null)
        {
            btnClickCallBack[index]();
        }
    }

    /// <summary>
    /// Reports the step to CourseManager and raises OnResetBtnFunction with this menu.
    /// </summary>
    private void ResetBtnClick(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        if (OnResetBtnFunction != null)
        {
            OnResetBtnFunction(this);
        }
    }

    /// <summary>
    /// GroupMemberIndex is set before the delegate runs, so listeners can read the chosen slot; the
    /// page then leaves with OnShowSelectCardPage as the finish handler.
    /// </summary>
    private void OnMainGroupMemberSelect(GameObject item)
    {
        CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
        GroupMemberIndex = MainMemberIndex;

        if (OnMainGroupMemberClick != null)
        {
            OnMainGroupMemberClick(this);
        }
        LeaveFunction(OnShowSelectCardPage, animationDuration);
    }

    /// <summary>
    /// The slot index is the button's position in groupBtn. Taps are ignored while
    /// IsGroupScreenDrag is true, so a press that ended in a drag does not open card selection.
    /// </summary>
    private void OnNonMainGroupMemberSelect(GameObject item)
    {
        if (!IsGroupScreenDrag)
        {
            CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
            GroupMemberIndex = groupBtn.IndexOf(item);

            if (OnNonMainGroupMemberClick != null)
            {
                OnNonMainGroupMemberClick(this);
            }
            LeaveFunction(OnShowSelectCardPage, animationDuration);
        }
    }

    /// <summary>
    /// Uses fixed slot 1 for the selector's second icon; the rest matches the main member flow,
    /// except that it raises OnNonMainGroupMemberClick.
    /// </summary>
    private void OnSecoundGroupMemberSelect(GameObject item)
    {
        CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
        GroupMemberIndex = 1;

        if (OnNonMainGroupMemberClick != null)
        {
            OnNonMainGroupMemberClick(this);
        }
        LeaveFunction(OnShowSelectCardPage, animationDuration);
    }

    /// <summary>
    /// Uses fixed slot 2 for the selector's third icon, with the same flow as the second.
    /// </summary>
    private void OnThirdGroupMemberSelect(GameObject item)
    {
        CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
        GroupMemberIndex = 2;

        if (OnNonMainGroupMemberClick != null)
        {
            OnNonMainGroupMemberClick(this);
        }
        LeaveFunction(OnShowSelectCardPage, animationDuration);
    }
    /// <summary>
    /// Moves one group forward unless already at MaxGroupCount - 1; ShowGroup runs only when the
    /// index actually changes.
    /// </summary>
    private void NextBtnClick(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

        int nextGroup = CurrentGroup;
        nextGroup = (CurrentGroup + 1 >= MaxGroupCount)?CurrentGroup:(CurrentGroup + 1);

        if (nextGroup != CurrentGroup)
        {
            ShowGroup(nextGroup);
        }
    }

    /// <summary>
    /// Moves one group back unless already at group 0; ShowGroup runs only when the index actually
    /// changes.
    /// </summary>
    private void PrevBtnClick(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

        int nextGroup = CurrentGroup;
        nextGroup = (CurrentGroup - 1 < 0) ? CurrentGroup : (CurrentGroup - 1);

        if (nextGroup != CurrentGroup)
        {
            ShowGroup(nextGroup);
        }
    }

    /// <summary>
    /// Toggles the panel, based on the stored _currentScreen rather than on which object is active.
    /// </summary>
    private void OnSwitchBtnClick(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        if (_currentScreen == InfoScreenType.Inforation)
        {
            ShowGroupEquipment();
        }
        else
        {
            ShowGroupDataInfo();
        }
    }


    /// <summary>
    /// Equipment button k maps back to group slot k + 3, the first slot after the member slots.
    /// Example: the second button, index 1, selects slot 4.
    /// </summary>
    private void OnEquipmentClick(GameObject item)
    {
        CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
        GroupMemberIndex = EquiBtns.IndexOf(item)+3;

        if (OnEquipmentClickFunction != null)
        {
            OnEquipmentClickFunction(this);
        }
        LeaveFunction(OnShowSelectCardPage, animationDuration);
    }

    private void OnGroupScreenDrag(Vector2 delta)
    {
        GroupScreenDragMove(delta);
    }

    /// <summary>
    /// Press and release both route to the bool overload that measures the swipe.
    /// </summary>
    private void OnGroupScreenPress(GameObject go)
    {
        OnGroupScreenPress(true);
    }
    private void OnGroupScreenRelease(GameObject go)
    {
        OnGroupScreenPress(false);
    }
    /// <summary>
    /// A press clears the drag flag and stores the touch position. A release takes the difference
    /// from that stored position and passes it to GroupScreenMoveFunction. Each release is measured
    /// against the last press, so the two must come in pairs.
    /// </summary>
    private void OnGroupScreenPress( bool isPress )
    {
        if (isPress)
        {
            IsGroupScreenDrag = false;
            TouchPos = UICamera.lastTouchPosition;
        }
        else
        {
            Vector3 pos = UICamera.lastTouchPosition;
            Vector2 delta = new Vector2(pos.x - TouchPos.x, pos.y - TouchPos.y);
            DragDelta = delta;
            GroupScreenMoveFunction(DragDelta);
        }
    }
    #endregion

    /// <summary>
    /// Hands this component to MRelease.ClearAllObjectPoint when the object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
