/*
 * Shows the player's card groups as a horizontal strip of pages and lets the player switch between
 * them with arrow buttons or a horizontal swipe. Each static factory instantiates a prefab, sets
 * teamGroupType and runs one of three initializers, which wire the arrows, build one UITeamGroup
 * page per card group (InitializeMain builds none) and jump the strip to the saved group. Every
 * switch goes through CurrentGroup, which saves the index to SelfData, animates the strip and
 * raises OnGroupChanged. Pages report icon clicks, drags and presses back by message name to
 * TeamClicked1-3, OnDrag and OnPress, and their not-drag callback suppresses the next swipe.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;

public class BattleGroupSelector : MonoBehaviour {

    /// <summary>
    /// the big box which contains all team groups
    /// </summary>
    public GameObject aniGroup;

    /// <summary>
    /// team group prefabs
    /// </summary>
    public List<GameObject> teamGroup;
    public GameObject leftBtn;
    public GameObject rightBtn;
    public UILabel groupLable;

    private ModelLoad modelload;
    /// <summary>
    /// Set by InitializePvP; when true the strip stays on Pvp.cardGroupId, both arrows are hidden
    /// and OnPress ignores swipes.
    /// </summary>
    private bool pvpCheck = false;
    /// <summary>
    /// Fade tweens on the arrows, looked up only by InitializeMain; the MainPagePanel branches of
    /// PrevGroup and NextGroup replay them, so those branches rely on InitializeMain having run.
    /// </summary>
    private TweenAlpha leftAlpha, rightAlpha;

    /// <summary>
    /// Stays null until AddGroupsToAniGroup runs, which is why the card-refresh methods check it;
    /// index i holds the page for card group i.
    /// </summary>
    private List<UITeamGroup> teamGroups;
    /// <summary>
    /// Index into teamGroup choosing the prefab every page is built from; the typed factories set
    /// it before initializing because it is read while the pages are built.
    /// </summary>
    public int teamGroupType = 0;


    public delegate void GroupChanged(int newGroup);
    public GroupChanged OnGroupChanged;

    public delegate void IconClicked(GameObject src);
    /// <summary>
    /// One handler per member slot; TeamClicked1 to TeamClicked3 call entries 0 to 2 and skip an
    /// entry that is null.
    /// </summary>
    public IconClicked[] OnIconClicked = new IconClicked[3];
    public delegate void ResetAutoIdx();
    /// <summary>
    /// Called, if set, at the start of every NextGroup, before the index changes.
    /// </summary>
    public ResetAutoIdx OnResetAutoIdx;

    private int currentGroup;
    /// <summary>
    /// Assigning runs the full switch even when the value is unchanged. In PvP mode the strip moves
    /// to Pvp.cardGroupId instead of the assigned index and both arrows are hidden. OnGroupChanged
    /// is invoked without a null check, so it has to be assigned before Start first sets this
    /// property.
    /// </summary>
    public int CurrentGroup {
        get { return currentGroup; }
        set {
            currentGroup = value;
            GameApp.Instance.SelfData.CurrentGroupID = currentGroup;
            if (pvpCheck) {
                AnimateTo(Pvp.cardGroupId);
                leftBtn.SetActive(false);
                rightBtn.SetActive(false);
            } else {
                AnimateTo(currentGroup);
                if (currentGroup == 0) {
                    leftBtn.SetActive(true);
                } else { leftBtn.SetActive(true); }
                if (currentGroup == (Pvp.cardGroupId - 2)) {
                    rightBtn.SetActive(true);
                } else { rightBtn.SetActive(true); }
            }
            OnGroupChanged(currentGroup);
        }
    }

    /// <summary>
    /// Horizontal spacing between pages: page i sits at x = 500*i, and showing group 2 moves the
    /// strip to x = -1000. A drag must pass 500/15, about 33.3 units, to switch group.
    /// </summary>
    private float teamWidth = 500;
    private bool isDisplayEquiCard;

    //用来阻止拖动的 
    private bool onDragging = false;
    /// <summary>
    /// Set through a page's OnGroupNotDrag callback; while true, releasing a drag neither switches
    /// group nor snaps back, and OnPress clears it on release.
    /// </summary>
    private bool isNotDrag = false;

    /// <summary>
    /// Sum of drag deltas since the first OnDrag of the current gesture; only its x is compared.
    /// </summary>
    private Vector2 draggedDist;

    public List<UITeamGroup> TeamGroups
    {
        get { return teamGroups; }
    }

    /// <summary>
    /// Copied into each page when it is built, so it has to be set before Initialize or
    /// InitializePvP to take effect.
    /// </summary>
    public bool IsDisplayEquiCard
    {
        set { isDisplayEquiCard = value; }
    }

    /// <summary>
    /// Every factory adds the prefab as a child of parent, places it and initializes it at once;
    /// this one leaves teamGroupType at its default of 0.
    /// </summary>
    public static BattleGroupSelector Show(GameObject parent, Vector3 localPosition)
    {
        BattleGroupSelector selector = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/GroupSelect") as GameObject).GetComponent<BattleGroupSelector>();
        selector.transform.localPosition = localPosition;
        selector.Initialize();
        return selector;
    }
    public static BattleGroupSelector Show(GameObject parent, Vector3 localPosition, int teamGroupType)
    {
        BattleGroupSelector selector = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/GroupSelect") as GameObject).GetComponent<BattleGroupSelector>();
        selector.transform.localPosition = localPosition;
        selector.teamGroupType = teamGroupType;
        selector.Initialize();
        return selector;
    }
    /// <summary>
    /// Same as the typed Show but built from the BattleGroupSelect prefab.
    /// </summary>
    public static BattleGroupSelector BattleShow(GameObject parent, Vector3 localPosition, int teamGroupType)
    {
        BattleGroupSelector selector = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/BattleGroupSelect") as GameObject).GetComponent<BattleGroupSelector>();
        selector.transform.localPosition = localPosition;
        selector.teamGroupType = teamGroupType;
        selector.Initialize();
        return selector;
    }
    /// <summary>
    /// Initializes in PvP mode, so the selector stays fixed on Pvp.cardGroupId.
    /// </summary>
    public static BattleGroupSelector ShowPvP(GameObject parent, Vector3 localPosition, int teamGroupType) {
        BattleGroupSelector selector = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/GroupSelect") as GameObject).GetComponent<BattleGroupSelector>();
        selector.transform.localPosition = localPosition;
        selector.teamGroupType = teamGroupType;
        selector.InitializePvP();
        return selector;
    }

    /// <summary>
    /// Uses InitializeMain, which builds no pages, so TeamGroups stays null for this variant.
    /// </summary>
    public static BattleGroupSelector ShowMain(GameObject parent, Vector3 localPosition, int teamGroupType)
    {
        BattleGroupSelector selector = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/MainGroupSelect") as GameObject).GetComponent<BattleGroupSelector>();
        selector.transform.localPosition = localPosition;
        selector.teamGroupType = teamGroupType;
        selector.InitializeMain();
        return selector;
    }

    /// <summary>
    /// Runs after the factory's initializer. The ModelLoad is taken from the parent, and assigning
    /// CurrentGroup here animates to the saved group and raises OnGroupChanged for the first time.
    /// </summary>
    void Start()
    {
        modelload = gameObject.transform.parent.GetComponent<ModelLoad>();
        CurrentGroup = GameApp.Instance.SelfData.CurrentGroupID;
    }
    public void Initialize()
    {
        pvpCheck = false;
        SetupArrows();
        AddGroupsToAniGroup();

        if (aniGroup != null)
        {
            // Jumps without animation so the saved group is already in view before Start animates
            // to it.
            aniGroup.transform.localPosition = new Vector3(-teamWidth * GameApp.Instance.SelfData.CurrentGroupID, 0, 0);

        }

        // Each initializer adds a CourseScrollPanel under the GroupSelector category.
        CourseScrollPanel cope = gameObject.AddComponent<CourseScrollPanel>();
        cope.catagory = "GroupSelector";
        cope.name = "ScrollPanel";
    }
    public void InitializePvP() {
        pvpCheck = true;
        SetupArrows();
        AddGroupsToAniGroup();

        if (aniGroup != null) {
            // The PvP index serves both as the shown group and as the strip offset.
            aniGroup.transform.localPosition = new Vector3(-teamWidth * Pvp.cardGroupId, 0, 0);

        }

        CourseScrollPanel cope = gameObject.AddComponent<CourseScrollPanel>();
        cope.catagory = "GroupSelector";
        cope.name = "ScrollPanel";
    }

    public void InitializeMain()
    {
        leftAlpha = leftBtn.GetComponentInChildren<TweenAlpha>();
        rightAlpha = rightBtn.GetComponentInChildren<TweenAlpha>();

        SetupArrows();

        if (aniGroup != null)
        {
            aniGroup.transform.localPosition = new Vector3(-teamWidth * GameApp.Instance.SelfData.CurrentGroupID, 0, 0);
        }
        CourseScrollPanel cope = gameObject.AddComponent<CourseScrollPanel>();
        cope.catagory = "GroupSelector";
        cope.name = "ScrollPanel";

    }


    /// <summary>
    /// Each arrow sends a click message to this object (PrevGroup or NextGroup), registers a course
    /// button, plays a sound and gets a double-click preventer.
    /// </summary>
    private void SetupArrows()
    {
        MainUIGeneral.AddUIButtonMessage(leftBtn, gameObject, "PrevGroup", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(leftBtn, "battlegroupselect", "prev");
        MainUIGeneral.AddUIButtonSoundPlayer(leftBtn, "Sound/UI/UI_character_2");
        MainUIGeneral.AddDoubleClickPreventer(leftBtn);
        MainUIGeneral.AddUIButtonMessage(rightBtn, gameObject, "NextGroup", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(rightBtn, "battlegroupselect", "next");
        MainUIGeneral.AddUIButtonSoundPlayer(rightBtn, "Sound/UI/UI_character_2");
        MainUIGeneral.AddDoubleClickPreventer(rightBtn);
    }

    private void AddGroupsToAniGroup()
    {
        PlayerData selfData = GameApp.Instance.SelfData;
        List<List<Card>> team = selfData.CardGroupDataList;
        //第一次进牌组的时候，教程卡牌没有加入进来，为了防止死亡，单独加进来
        if (CourseManager.BackStep == CourseManager.StartStep)
        {
            // The training cards from the game settings go in at the first null slot of group 0,
            // pushing the null slots after them back; this runs only while BackStep equals
            // StartStep.
            int teamIndex = team[0].FindIndex(card => card == null);
            List<int> cardIds = CommonData.Instance.GameSettings.GetTrainingFightCardData(GameApp.Instance.PlayerTrainingDataKey);
            team[0].InsertRange(teamIndex, cardIds.Select(i => MainUIGeneral.GenerateDefaultCard(i, false)));
        }
        teamGroups = new List<UITeamGroup>();
        // If aniGroup is null, no page is built and teamGroups stays an empty list.
        for (int i = 0; i < team.Count; ++i)
        {
            if (aniGroup != null)
            {
                UITeamGroup group = NGUITools.AddChild(aniGroup, teamGroup[teamGroupType]).GetComponent<UITeamGroup>();
                group.catagory = "BattleGroup" + i.ToString();
                
                // Page i at x = 500*i matches the strip offset -500*i used to show it.
                group.transform.localPosition = new Vector3(teamWidth * i, 0, 0);

                group.TeamCards = team[i];
                group.btnFunctionTarget = gameObject;

                // Slots 1 to 3 map to the message names TeamClicked1 to TeamClicked3, which are
                // looked up on btnFunctionTarget, this object.
                for (int j = 1; j <= 3; ++j)
                {
                    group.memberClicked[j - 1] = "TeamClicked" + j.ToString();
                }
                // Drags and presses on a page are forwarded to OnDrag and OnPress here, which is
                // how swiping a page switches group.
                group.memberDragged = "OnDrag";
                group.memberPressed = "OnPress";

                group.IsDisplayEquiCard = this.isDisplayEquiCard;
                group.OnGroupNotDrag = OnGroupNotDrag;

                teamGroups.Add(group);
            }
        }

    }
    private void OnGroupNotDrag()
    {
        isNotDrag = true;
    }

    /// <summary>
    /// Moves one group left, wrapping from 0 to Pvp.cardGroupId - 1. Under MainPagePanel it also
    /// restarts both arrow fades from the beginning and has modelload drop the current model, step
    /// with direction 0 and load cards; otherwise only the course step and the index change.
    /// </summary>
    public void PrevGroup()
    {
        if (gameObject.transform.parent.name == "MainPagePanel") {
            CourseManager.Instance.NextStep(leftBtn.GetComponent<CourseButton>());
            if (CurrentGroup > 0) {
                CurrentGroup--;
                leftAlpha.Play(false);
                rightAlpha.Play(false);
                leftAlpha.ResetToBeginning();
                rightAlpha.ResetToBeginning();
                leftAlpha.Play(true);
                rightAlpha.Play(true);
                modelload.DestoryModel();
                modelload.PrevNext(0);
                modelload.Cards();
            } else {
                CurrentGroup = Pvp.cardGroupId - 1;
                leftAlpha.Play(false);
                rightAlpha.Play(false);
                leftAlpha.ResetToBeginning();
                rightAlpha.ResetToBeginning();
                leftAlpha.Play(true);
                rightAlpha.Play(true);
                modelload.DestoryModel();
                modelload.PrevNext(0);
                modelload.Cards();
            }
        } else {
            if (CurrentGroup > 0) {
                CourseManager.Instance.NextStep(leftBtn.GetComponent<CourseButton>());
                CurrentGroup--;
            } else {
                CourseManager.Instance.NextStep(leftBtn.GetComponent<CourseButton>());
                CurrentGroup = Pvp.cardGroupId - 1;
            }
        }
        
    }

    /// <summary>
    /// Mirror of PrevGroup: wraps from Pvp.cardGroupId - 1 to 0 and passes direction 1 to
    /// modelload. The course step is taken from the left arrow's CourseButton here too.
    /// </summary>
    public void NextGroup()
    {
        if (OnResetAutoIdx != null) {
            OnResetAutoIdx();
        }
        if (gameObject.transform.parent.name == "MainPagePanel") {
            if (CurrentGroup < Pvp.cardGroupId - 1) {
                CourseManager.Instance.NextStep(leftBtn.GetComponent<CourseButton>());
                CurrentGroup++;
                leftAlpha.Play(false);
                rightAlpha.Play(false);
                leftAlpha.ResetToBeginning();
                rightAlpha.ResetToBeginning();
                leftAlpha.Play(true);
                rightAlpha.Play(true);
                modelload.DestoryModel();
                modelload.PrevNext(1);
                modelload.Cards();
            } else {
                CourseManager.Instance.NextStep(leftBtn.GetComponent<CourseButton>());
                CurrentGroup = 0;
                leftAlpha.Play(false);
                rightAlpha.Play(false);
                leftAlpha.ResetToBeginning();
                rightAlpha.ResetToBeginning();
                leftAlpha.Play(true);
                rightAlpha.Play(true);
                modelload.DestoryModel();
                modelload.PrevNext(1);
                modelload.Cards();
            }
        } else {
            if (CurrentGroup < Pvp.cardGroupId - 1) {
                CourseManager.Instance.NextStep(leftBtn.GetComponent<CourseButton>());
                CurrentGroup++;
            } else {
                CourseManager.Instance.NextStep(leftBtn.GetComponent<CourseButton>());
                CurrentGroup = 0;
            }
        }
    }

    /// <summary>
    /// Replaces the cards of page i; i must index an existing page.
    /// </summary>
    public void ChangeCard(int i, List<Card> cards)
    {
        if (teamGroups != null)
        {
            teamGroups[i].TeamCards = cards;
        }
    }

    /// <summary>
    /// Reloads every page from SelfData, indexing pages by card group, so there must be a page for
    /// each group.
    /// </summary>
    public void UpdateGroupMember()
    {
        if (teamGroups != null)
        {
            PlayerData selfData = GameApp.Instance.SelfData;
            List<List<Card>> team = selfData.CardGroupDataList;
            for (int i = 0; i < team.Count; ++i)
            {
                teamGroups[i].TeamCards = team[i];
            }
        }
    }
    /// <summary>
    /// Refreshes only the page at Pvp.cardGroupId.
    /// </summary>
    public void PvpGroupMember() {
        if (teamGroups != null) {
            PlayerData selfData = GameApp.Instance.SelfData;
            List<List<Card>> team = selfData.CardGroupDataList;
                teamGroups[Pvp.cardGroupId].TeamCards = team[Pvp.cardGroupId];
        }
    }

    /// <summary>
    /// Moves the strip in local space to -500*i over 0.5 s with an exponential ease-out; since
    /// iTween moves it over several frames, IsDragging reports true until it arrives.
    /// </summary>
    private void AnimateTo(int i)
    {
        if (aniGroup != null)
        {
            iTween.MoveTo(aniGroup, iTween.Hash(
                "position", new Vector3(-teamWidth * i, 0, 0),
                "isLocal", true,
                "easeType", iTween.EaseType.easeOutExpo,
                "time", 0.5f));
        }
    }

    public void OnPress(bool isDown)
    {
        // Does nothing when the great-grandparent is named PvpGroup(Clone) or in PvP mode.
        // Press-down is ignored; on release a drag total above +33.3 shows the previous group,
        // below -33.3 the next, and anything between animates back. For example, a total drag of x
        // = 40 calls PrevGroup.
        if (this.gameObject.transform.parent.parent.parent.name != "PvpGroup(Clone)") {
            if (!pvpCheck)
            {
                if (isDown)
                {
                    return;
                }

                if (onDragging)
                {
                    if (!isNotDrag)
                    {
                        if (draggedDist.x > teamWidth / 15 && !pvpCheck)
                        {
                            PrevGroup();
                        }
                        else if (draggedDist.x < -teamWidth / 15 && !pvpCheck)
                        {
                            NextGroup();
                        }
                        else
                        {
                            // unchanged, return to original position
                            AnimateTo(currentGroup);
                        }
                    }
                }
                // Both flags are cleared on every release so the next gesture starts fresh.
                isNotDrag = false;
                onDragging = false;
            }
        }

    }

    public void OnDrag(Vector2 delta)
    {
        // The first event of a gesture replaces the stored distance instead of adding to it,
        // dropping the last gesture's total.
        if (!onDragging)
        {
            draggedDist = delta;
        }
        else
        {
            draggedDist += delta;
        }

        onDragging = true;
    }

    /// <summary>
    /// True while the strip is more than 1 unit from the slot it should show, e.g. at x = -480 when
    /// group 1 expects -500.
    /// </summary>
    private bool IsDragging()
    {
        if (pvpCheck) {
            return Mathf.Abs(aniGroup.transform.localPosition.x - (-teamWidth * Pvp.cardGroupId)) > 1;
        } else {
            return Mathf.Abs(aniGroup.transform.localPosition.x - (-teamWidth * currentGroup)) > 1;
        }
    }

    /// <summary>
    /// Clicks are dropped while the strip is moving or displaced, so a swipe that ends on an icon
    /// does not also count as a click.
    /// </summary>
    private void TeamClicked1(GameObject src)
    {
        if (!IsDragging() && OnIconClicked[0] != null)
        {
            OnIconClicked[0](src);
        }
    }

    private void TeamClicked2(GameObject src)
    {
        if (!IsDragging() && OnIconClicked[1] != null)
        {
            OnIconClicked[1](src);
        }
    }

    private void TeamClicked3(GameObject src)
    {
        if (!IsDragging() && OnIconClicked[2] != null)
        {
            OnIconClicked[2](src);
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
