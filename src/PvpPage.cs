/*
 * Runs the PvP arena screen: Show builds an NGUI panel with the arena prefab, then asks PvpArena
 * for data and fills the rank, score, win-combo and daily-round labels when it succeeds. Four
 * buttons lead to team editing (CardGroupPage), rankings or opponents (PvpSelectPage, steered by
 * PageToShow) and the rules text (PvpMessagePage, read through Title, Contents and Pivot).
 * Clicking a member icon opens a CardSelector, and confirming a card in CardSampleInfoPage writes
 * its ID into the shared group ID list and marks the group in Main.Instance.GroupChangeIDs. Marked
 * groups are uploaded in one request from Hide, and from pause or quit outside training. Leaving
 * for another page destroys only the contents object, so SetupUIWidgets can rebuild it under the
 * kept panel when the page comes back.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Game;

/// <summary>
/// Implements the PvpMessagePage and PvpSelectPage caller interfaces, whose data is exposed through
/// Title, Contents, Pivot and PageToShow.
/// </summary>
public class PvpPage : UIPageManager.UIPage, PvpMessagePage.Caller, PvpSelectPage.PvpSelectPageCaller
{
	/// <summary>
	/// Index 0 is registered as the "enter" clip and index 1 as "leave" in SetupAnimations, so at
	/// least two clips are needed.
	/// </summary>
	public AnimationClip[] contentsAni;

	/// <summary>
	/// Translated once when the component is created; used as both button labels of the top title
	/// bar.
	/// </summary>
	private string backBtnStr = CommonData.Instance.TranslatedString(5000011);
	private string title;
	private string announcements;
	private string nextPage;
	private UIWidget.Pivot pivot;
	private GameObject panel;
	private GameObject contents;
	private WidgetsCollector widgets;
	private UIPageManager manager;
	private CardSelector cardselector;
	private UIPageManager.UIPage topPage;
	private CardSampleInfoPage cardSampleInfoPage;
	/// <summary>
	/// Slot being edited in the current group: icons set 0 to 2 (general slots), equipment buttons
	/// set 3 and up.
	/// </summary>
	private int _groupMemberIndex;
	/// <summary>
	/// Category passed to AddCourseButton for each of the four main buttons in SetupBtn.
	/// </summary>
	private string catagory = "CardGroup";
	private BattleGroupSelector battleGroupSelector;
	private UIMultipleLabel multiLabel;
	private GameObject basicUI;
	private GameObject LeftWindow;
	private GameObject RightWindow;
	/// <summary>
	/// Filled from collects 0 to 3 and written by UpdatePvpInfo in the order rank, score, win
	/// combo, daily round.
	/// </summary>
	private List<UILabel> groupData;
	private List<UILabel> equiData;
	private List<GameObject> EquiBtns;
	private UILabel Combat;
	private UILabel VIT;
	private UILabel STR;
	private UILabel SKILL;
	private UILabel INT;

	private UIImageButton editGroupBtn;
	private UIImageButton resetBtn;

	private UIImageButton editGroupBtn1;
	private UIImageButton resetBtn1;
	private GameObject groupTitle;
	private GameObject mainSkill;
	
	private Card _cardSelectInList;

	public override string Name { get { return "PvpPage"; } }
	public string Title { get { return title; } }
	public string Contents{ get { return announcements; } }
	public UIWidget.Pivot Pivot { get { return pivot; } }

	/// <summary>
	/// The UI is built before the async GetData call, so the labels exist when its callback runs
	/// UpdatePvpInfo; topPage is kept so the page can be rebuilt after the card selector closes.
	/// </summary>
	public override void Show(UIPageManager.UIPage p)
	{
		topPage = p;
		SetupUIWidgets(p.PagePanel.gameObject);
		if(PvpArena.available)
		{
			PvpArena.GetData((bool result, string msg)=>{
				if(result)
				{
					UpdatePvpInfo();
				}
			});
		}
		else 
		{
			UIMessageBox.Show(PagePanel, "PvP", "The PvP activity is not available today", "OK", ()=>{
				manager.PopPage();
			});
		}
	}

	/// <summary>
	/// Destroys the panel at once, drops the references, then uploads any group edits made while
	/// the page was open.
	/// </summary>
	public override void Hide()
	{
		DestroyImmediate(panel);
		CleanUp();
		FormCardGroupToServer();
	}

	public override UIPanel PagePanel {
		get
		{
			return panel.GetComponent<UIPanel>();
		}
	}

	#region 通用UI
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	#endregion

	public PvpSelectPage.Type PageToShow { get; private set; }

	#region properties
	/// <summary>
	/// Slot 0 is the main member; OnLeaveCompleted2 turns off removal for it and ResetGroup keeps
	/// it.
	/// </summary>
	private int MainMemberIndex { get{ return 0; } }
	private int MaxGroupCount { get{ return Common.MaxCardGroupNum; } }
	/// <summary>
	/// Slots below this count hold generals, the rest equipment; see GetCardEnableList and
	/// OnBtnClicked.
	/// </summary>
	private int MaxGeneralCard { get{ return 3; } }//hard code here
	/// <summary>
	/// ChangeGroupMember copies this many IDs, so every group ID list must have at least seven
	/// entries.
	/// </summary>
	private int MaxCardGroupMemberNum { get{ return 7; } }//hard code here
	private float GroupTweenDuration { get{ return 0.25f; } }
	private int MaxLeadingValue { get { return GameApp.Instance.SelfData.MaxLeadingValue; } }
	public List<List<Card>> CardGroups { get { return GameApp.Instance.SelfData.CardGroupDataList; } }
	private List<Card> CardList { get { return MainUIGeneral.GetCardAlbumList (); } }
	private List<List<string>> GroupIDList { get { return GameApp.Instance.SelfData.CardGroupList; } }
	/// <summary>
	/// Reads and writes the player data directly, so other pages see the same selected group.
	/// </summary>
	public int CurrentGroup { get{ return GameApp.Instance.SelfData.CurrentGroupID;} set{ GameApp.Instance.SelfData.CurrentGroupID = value;} }
	public int GroupMemberIndex { get{return _groupMemberIndex;} set{_groupMemberIndex = value;} }
	#endregion

	void Start()
	{
	}

	#region Setup
	/// <summary>
	/// The WidgetsCollector of this prefab supplies every widget that SetupBasicWidget looks up by
	/// index.
	/// </summary>
	private void SetupBasicUI(GameObject parent)
	{
		GameObject wid = NGUITools.AddChild (parent, Resources.Load ("UILocal/Prefabs/PvpQualifying") as GameObject);
		wid.transform.localPosition += Vector3.down * 80f;
		this.widgets = wid.GetComponent<WidgetsCollector> ();
		basicUI = wid;
	}

	/// <summary>
	/// Each of the three icon callbacks fixes which slot (0, 1, 2) the card selector will edit.
	/// </summary>
	void SetupBattleGroupSelector(GameObject parent)
	{
		battleGroupSelector = BattleGroupSelector.ShowPvP (parent, new Vector3 (-63f,100f,0f), 1);
		if (battleGroupSelector != null) {
			battleGroupSelector.OnGroupChanged = UpdateTeamGroupInfo;
			battleGroupSelector.OnIconClicked[0] = OnMainGroupMemberSelect;
			battleGroupSelector.OnIconClicked[1] = OnSecoundGroupMemberSelect;
			battleGroupSelector.OnIconClicked[2] = OnThirdGroupMemberSelect;
			battleGroupSelector.CurrentGroup = CurrentGroup;
			battleGroupSelector.IsDisplayEquiCard = true;
		}
	}

	/// <summary>
	/// The prefab's collects order is fixed: 0-3 info labels, 4-7 buttons, 8 group title, 9 skill
	/// bar, 10-14 stat labels.
	/// </summary>
	private void SetupBasicWidget()
	{
		groupData = new List<UILabel> ();
		for(int i = 0; i < 4;i++)
		{
			GameObject data = widgets.collects[i] as GameObject;
			groupData.Add(data.GetComponent<UILabel>());
		}

		//BtnWidget
		editGroupBtn = (widgets.collects [4] as GameObject).GetComponent<UIImageButton> ();
		resetBtn = (widgets.collects [5] as GameObject).GetComponent<UIImageButton> ();
		editGroupBtn1 = (widgets.collects [6] as GameObject).GetComponent<UIImageButton> ();
		resetBtn1 = (widgets.collects [7] as GameObject).GetComponent<UIImageButton> ();

		//AtkWidget
		groupTitle = (widgets.collects [8] as GameObject);
		mainSkill = (widgets.collects [9] as GameObject);
		Combat = (widgets.collects [10] as GameObject).GetComponent<UILabel>();
		VIT = (widgets.collects [11] as GameObject).GetComponent<UILabel>();
		STR = (widgets.collects [12] as GameObject).GetComponent<UILabel>();
		SKILL = (widgets.collects [13] as GameObject).GetComponent<UILabel>();
		INT = (widgets.collects [14] as GameObject).GetComponent<UILabel>();
	}

	private void PvpGroupPower(int cardGroupIndex)
	{

	}

	/// <summary>
	/// OnBtnClicked tells the buttons apart by these references: team editing, rankings, random
	/// challenge, rules.
	/// </summary>
	void SetupBtnWidget()
	{
		SetupBtn(editGroupBtn.gameObject, MainUIGeneral.FormatString(5000161), "TeamCompiled");
		SetupBtn(resetBtn.gameObject, MainUIGeneral.FormatString(5000244), "StormRankings");
		SetupBtn(editGroupBtn1.gameObject, MainUIGeneral.FormatString(5000245), "RandomChallenge");
		SetupBtn(resetBtn1.gameObject, MainUIGeneral.FormatString(5000246), "RulesReward");
	}

	private void SetupAniTop()
	{
		// Only OnBtnBackPage acts on a press; it checks the flag for the left button.
		UIGeneralTopTitle topTitle = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5030000), backBtnStr, OnBtnReward, backBtnStr, OnBtnBackPage, "kf_title_p18", true);
		topTitle.gameObject.name = "Ani_Top";
	}

	private void OnBtnBackPage(bool isLeft)
	{
		if(isLeft)
		{
			// Destroying contents before popping keeps the panel, matching the other exits from
			// this page.
			FakeHiding();
			manager.PopPagesTo("IntegratePVPPage");
		}
	}

	private void OnBtnReward(bool isRight)
	{
	}

	private void SetupPrepaidGiftButton(GameObject parent)
	{
		PrepaidGiftButton giftBtn = PrepaidGiftButton.Show(parent, new Vector3(-431f, 155f, 0f), string.Empty);
		// UIButtonMessage calls the handler by name on this object, so the private method is
		// reachable.
		MainUIGeneral.AddUIButtonMessage(giftBtn.gameObject, gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(giftBtn.gameObject, "cardgrouppage", "prePaidGiftBtn");
		MainUIGeneral.AddUIButtonSoundPlayer(giftBtn.gameObject, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(giftBtn.gameObject);
	}

	private void OnPrepaidGiftClick(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		LeavePage();
		// The named callback is run 0.25 seconds later through Invoke.
		PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
	}
	
	#endregion
	#region UIWidgets
	private UILabel AddLabel(GameObject parent, string text, Vector3 position, int fontSize)
	{
		GameObject obj = NGUITools.AddChild (parent);
		obj.name = "Label";
		
		obj.transform.localPosition = position;
		obj.transform.localScale = Vector3.one;
		
		UILabel lab = obj.AddComponent<UILabel>();
		lab.text = text;
		lab.fontSize = fontSize;
		lab.color = MainUIGeneral.ContentColor;
		// The outline colour depends on font size, split at 14.
		lab.effectStyle = UILabel.Effect.Outline8;
		// Small fonts get a black outline. Larger ones get a white one.
		if(fontSize <= 14)
		{
			lab.effectColor = Color.black;
		}
		else
		{
			lab.effectColor = MainUIGeneral.ValueableColor;
		}
		return lab;
	}
	
	#endregion
	#region Animation
	//here in animations, please use "contents" and "panel" for those two gameobjects
	private void SetupAnimations()
	{
		// The component and its two clips are added only once, so repeated setup does not register
		// clips twice.
		if(contents.animation == null)
		{
			contents.AddComponent<Animation>();
			contents.animation.AddClip(contentsAni[0], "enter");
			contents.animation.AddClip(contentsAni[1], "leave");
		}
	}

	private void PlayAnimation(string clipName, string callback)
	{
		if(callback != null)
		{
			// MonoBehaviour.Invoke looks the method up by name on this component, so callback must
			// match a method name exactly. The 0.25 s delay is longer than the 0.2 s window tween
			// in LeavePage, so the windows have left before the next page opens.
			Invoke(callback, 0.25f);
		}
	}
	#endregion
	#region UIInteraction
	public void OnBtnClicked(GameObject src)
	{
		// Any other source is taken as an equipment button: its list index plus MaxGeneralCard,
		// e.g. the second button gives 1 + 3 = 4.
		CourseManager.Instance.NextStep (src.GetComponent<CourseButton> ());
		if (src == editGroupBtn.gameObject) {
			LeavePage ();
			PlayAnimation ("leave", "OnLeaveCompleted");
		}  else if (src == resetBtn.gameObject) {
			// Set before the push so the pushed page can read it through PageToShow.
			PageToShow = PvpSelectPage.Type.TopList;
			FakeHiding();
			manager.PushPage("PvpSelectPage");
		} else if (src == editGroupBtn1.gameObject) {
			PageToShow = PvpSelectPage.Type.Opponents;
			FakeHiding();
			manager.PushPage("PvpSelectPage");
		} else if (src == resetBtn1.gameObject) {
			// Title, text and pivot are set before leaving, for PvpMessagePage to read through
			// Title, Contents and Pivot.
			title = CommonData.Instance.TranslatedString(5000246);
			
			CommonData.Instance.OptionInfoTable.Data.TryGetValue ("GuideBook", out announcements);
			// Turns HTML line breaks in the option text into newlines for the label.
			announcements = announcements.Replace ("<br>","\n");
			pivot = UIWidget.Pivot.TopLeft;
			
			LeavePage ();
			PlayAnimation ("leave", "OnLeaveCompleted4");
		} else {
			GroupMemberIndex = EquiBtns.IndexOf (src) + MaxGeneralCard;
			LeavePage ();
			PlayAnimation ("leave", "OnLeaveCompleted2");
		}
	}
	
	public void OnLeaveCompleted()
	{
		FakeHiding();
		// pageName tells CardGroupPage which page it was opened from.
		UIPageManager.UIPage page = manager.PushPage("CardGroupPage");
		(page.GetComponent<CardGroupPage> ()).pageName = "PvpPage";
	}
	
	public void OnLeaveCompleted4()
	{
		FakeHiding();
		manager.PushPage("PvpMessagePage");
	}
	
	/// <summary>
	/// Builds a single-card selector for _groupMemberIndex, with removal allowed for every slot but
	/// the main one.
	/// </summary>
	public void OnLeaveCompleted2()
	{
		FakeHiding();
		bool leavingEnable = (_groupMemberIndex != MainMemberIndex);

		List<Card> cards = new List<Card> ();
		// Gathers the non-null cards of every group, which the selector receives as the cards in
		// use.
		for (int i = 0; i < MaxGroupCount; i++) 
		for (int j = 0; j < CardGroups[i].Count; j++) 
		{
			if(CardGroups[i][j] != null)
			{
				cards.Add(CardGroups[i][j]);
			}
		}
		CardSelector.SingleProperties p = new CardSelector.SingleProperties();
		p.titleStr =  _groupMemberIndex < MaxGeneralCard ? CommonData.Instance.TranslatedString(5000141):CommonData.Instance.TranslatedString(5000141);
		p.cardsInUsing = cards;
		p.OnBackFN = LeaveSSCardPage;
		p.hasRemove = leavingEnable;
		p.OnCardRemove = OnRemoveGroupCard;
		p.OnCardSelect = OnCardSelect;
		p.GetEnableListFN =  GetCardEnableList;
		// While cardselector is set, SetupUIWidgets returns early, so the page is not rebuilt
		// under the selector.
		cardselector = CardSelector.Show (panel, Vector3.zero, p, false, false);

	}
	
	void ShowCardSampleInfoPage(Card card)
	{
		GameObject infoPage = NGUITools.AddChild (panel, Resources.Load ("UILocal/Prefabs/CardSampleInfoPage") as GameObject);
		// z of -3 places the detail page in front of the selector; OK commits the card and Cancel
		// only forgets it.
		infoPage.transform.localPosition = new Vector3 (0f, 0f, -3f);
		cardSampleInfoPage = infoPage.GetComponent<CardSampleInfoPage> ();
		cardSampleInfoPage.OnOKFunction = OnChangeGroupCardConfirm;
		cardSampleInfoPage.OnCancelFunction = OnCardSelectCancel;
		cardSampleInfoPage.ShowCardSamplePage (card, string.Empty);
	}
	#endregion

	#region Misc Function
	private void CleanPart()
	{
		contents = null;
	}
	private void CleanUp()
	{
		CleanPart();
		panel = null;
	}
	/// <summary>
	/// Destroys only contents and keeps the panel; contents is nulled at once because Destroy is
	/// deferred and the rebuild guard checks for null.
	/// </summary>
	private void FakeHiding()
	{
		GameObject.Destroy(contents);
		CleanPart();
	}


	/// <summary>
	/// Returns early if contents already exist or a card selector is open. The panel is created
	/// only on the first build; later calls rebuild contents under the same panel.
	/// </summary>
	private void SetupUIWidgets(GameObject parent)
	{
		if(contents != null) return;
		if(cardselector != null) return;
		if(panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "PvpPagePanel";
			panel.AddComponent<UIPanel>();
		}
		// The day-pass page opens on top when a day has passed, except during training.
		if(DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			manager.PushPage ("DayPassPage");
		}

		contents = NGUITools.AddChild(panel);
		contents.name = "PvpPageContents";
		contents.transform.localPosition = new Vector3();

		// SetupBasicUI must come first because SetupBasicWidget reads the collector it assigns;
		// the widgets are then set before the group selector, so labels exist when
		// UpdateTeamGroupInfo runs.
		SetupBasicUI (contents);
		SetupBasicWidget ();

		PvpGroupPower (Pvp.cardGroupId);

		GameObject selectorParent = basicUI.transform.FindChild ("Content").FindChild("LeftWindows").gameObject;
		LeftWindow = basicUI.transform.FindChild("Content").FindChild("LeftWindows").gameObject;
		RightWindow = basicUI.transform.FindChild("Content").FindChild("RightWindows").gameObject;
		SetupBattleGroupSelector(selectorParent);
		SetupBtnWidget ();
		SetupAniTop ();
		StartCoroutine (WindowTweenPos ());
		PlayAnimation ("enter", null);
	}

	/// <summary>
	/// Slides both windows to ±200 in 0.2 s. The curve reaches 1 at 0.9 and ends at 0.99, a small
	/// overshoot before settling. The tweens run on their own; the yield only ends the coroutine.
	/// </summary>
	private IEnumerator WindowTweenPos()
	{
		TweenPosition.Begin (LeftWindow, 0.2f, new Vector3 (-200,0,0));
		TweenPosition leftwindow = LeftWindow.GetComponent<TweenPosition> ();
		leftwindow.animationCurve = new AnimationCurve (new Keyframe (0, 0, -1, 1), new Keyframe (0.9f, 1), new Keyframe (1, 0.99f, -1, 1));
		
		TweenPosition.Begin (RightWindow, 0.2f, new Vector3 (200, 0, 0));
		TweenPosition rightwindow = RightWindow.GetComponent<TweenPosition> ();
		rightwindow.animationCurve = new AnimationCurve (new Keyframe (0, 0, -1, 1), new Keyframe (0.9f, 1), new Keyframe (1, 0.99f, -1, 1));
		yield return new WaitForSeconds (0.1f);
	}

	/// <summary>
	/// Pushes the windows off screen to -650 and 550 over 0.2 s, inside the 0.25 s callback delay.
	/// </summary>
	private void LeavePage()
	{
		TweenPosition.Begin (LeftWindow, 0.2f, new Vector3 (-650,0,0));
		
		TweenPosition.Begin (RightWindow, 0.2f, new Vector3 (550, 0, 0));
	}
	
	private void SetupBtn(GameObject button, string text, string courseNumber)
	{
		// The text goes on the first UILabel among the button's children, and only if the button
		// has a UIImageButton.
		if(button.GetComponent<UIImageButton>() != null)
		{
			button.GetComponentInChildren<UILabel>().text = text;
		}
		MainUIGeneral.AddCourseButton(button, catagory, courseNumber);
		// Clicks are sent to OnBtnClicked on this object.
		MainUIGeneral.AddUIButtonMessage (button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer (button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer (button);
	}
	#endregion
	
	#region Main Function

	/// <summary>
	/// Refreshes the labels, skill bar and title for Pvp.cardGroupId, then stores that ID in the
	/// shared CurrentGroup.
	/// </summary>
	public void UpdateTeamGroupInfo(int index)
	{
		battleGroupSelector.PvpGroupMember ();
		UpdatePvpInfo ();
		UpdateMainGeneralSkillInfo (Pvp.cardGroupId);
		UpdateGroupScreenTitle (Pvp.cardGroupId);
		CurrentGroup = Pvp.cardGroupId;
	}
	
	private void UpdatePvpInfo()
	{
		// The four arrays are read together with groupData, which holds four labels; e.g. winCombo
		// 3 is shown as "3/6" inside format 5000241.
		int[] values = new int[]{ Pvp.rank, PvpArena.score, PvpArena.winCombo, PvpArena.dailyRound};
		int[] formatIds = new int[]{ 5000239, 5000240, 5000241, 5000242 };
		string[] subStr = new string[]{ string.Empty, string.Empty, "/6", "/10"};
		for(int i=0; i<groupData.Count; i++)
		{
			if(groupData[i] != null)
			{
				if(groupData[i].GetComponent<UILabel>() != null)
				{
					groupData[i].text = string.Format(MainUIGeneral.FormatString(formatIds[i]), string.Format("{0}{1}",values[i],subStr[i]));
				}
			}
		}

		Combat.text = string.Format (MainUIGeneral.FormatString (5000238), Pvp.power);
	}
	
	void UpdateMainGeneralSkillInfo(int groupIndex)
	{
		// Shows the skill of the card in slot 0, the main member.
		List<Card> cards = CardGroups [groupIndex];
		
		//update skillInfo
		if (mainSkill != null && mainSkill.GetComponent<SkillInfoBar> () != null) 
		{
			mainSkill.GetComponent<SkillInfoBar>().ShowSkillInfomation(cards[0], 0);
		}		
	}

	/// <summary>
	/// Adds up the cost of non-null cards and picks message 5000118 if the sum is over the maximum,
	/// else 5000117, e.g. costs 10 + 8 against 20 gives 5000117.
	/// </summary>
	void UpdateGroupScreenTitle(int groupIndex)
	{
		List<Card> cards = CardGroups [groupIndex];
		
		int maxLeadingValue = MaxLeadingValue;
		int currentLeadingValue = 0;
		for(int i = 0; i < cards.Count; i++)
		{
			if(cards[i] != null)currentLeadingValue += cards[i].Info.Cost;
		}
		int titleWarningMsgIndex = currentLeadingValue > maxLeadingValue ? 5000118:5000117 ;
		
		// The multi-label is created once at the group title's place; later calls only replace its
		// contents.
		if(multiLabel == null)
		{
			GameObject multipleLabels = Resources.Load("UILocal/Prefabs/MultipleLabel") as GameObject;
			multiLabel = NGUITools.AddChild(groupTitle.transform.parent.gameObject,multipleLabels).GetComponent<UIMultipleLabel>();
			multiLabel.transform.localPosition = groupTitle.transform.localPosition;
			multiLabel.Show(new Vector3(0,0,-1), groupTitle.transform.localScale, true, new string[]{MainUIGeneral.FormatString(5000237), MainUIGeneral.FormatString(5000115)+MainUIGeneral.FormatString(5000114), string.Format(MainUIGeneral.FormatString(titleWarningMsgIndex),currentLeadingValue), 
				string.Format(MainUIGeneral.FormatString(5000119),maxLeadingValue), MainUIGeneral.FormatString(5000116)});
		}
		else
		{
			multiLabel.Contents = new string[]{MainUIGeneral.FormatString(5000237), MainUIGeneral.FormatString(5000115)+MainUIGeneral.FormatString(5000114), 
				string.Format(MainUIGeneral.FormatString(titleWarningMsgIndex),currentLeadingValue, maxLeadingValue), string.Format(MainUIGeneral.FormatString(5000119),maxLeadingValue), MainUIGeneral.FormatString(5000116)};
		}
		
		// Label 2 holds the cost line. Any old blink is removed and alpha reset to 1 first, so
		// blinks do not stack and stop once the group is back under the limit.
		TweenAlpha alpha = multiLabel.Labels[2].gameObject.GetComponent<TweenAlpha>();
		if(alpha != null)
		{
			GameObject.Destroy(alpha);
			Color c = multiLabel.Labels[2].color;
			c.a = 1f;
			multiLabel.Labels[2].color=c;
		}
		if(currentLeadingValue > maxLeadingValue)
		{
			// Over the limit, the cost line pulses to 0.2 alpha and back, 0.5 s each way.
			alpha = multiLabel.Labels[2].gameObject.AddComponent<TweenAlpha>();
			alpha.duration = 0.5f;
			alpha.to = 0.2f;
			alpha.style = UITweener.Style.PingPong;
			alpha.ResetToBeginning();
			alpha.Play(true);
		}
		
		if(groupTitle != null)
		{
			// The enabled check makes this run once: the plain title is hidden and its colour is
			// copied to every multi-label line.
			if(groupTitle.GetComponent<UILabel>() != null && groupTitle.GetComponent<UILabel>().enabled)
			{
				groupTitle.GetComponent<UILabel>().enabled = false;
				UILabel l = groupTitle.GetComponent<UILabel>();
				for(int i=0;i<multiLabel.Labels.Count;i++)multiLabel.Labels[i].color = l.color;
				
			}
		}
	}
	#endregion
	
	#region Btn Function
	//card member icon callback function
	private void OnMainGroupMemberSelect(GameObject item)
	{
		CourseManager.Instance.NextStep (item.GetComponent<CourseButton> ());
		GroupMemberIndex = 0;
		LeavePage ();
		PlayAnimation ("leave", "OnLeaveCompleted2");
	}
	
	//card member icon callback function
	private void OnSecoundGroupMemberSelect(GameObject item)
	{
		CourseManager.Instance.NextStep (item.GetComponent<CourseButton> ());
		GroupMemberIndex = 1;
		LeavePage ();
		PlayAnimation ("leave", "OnLeaveCompleted2");
	}
	
	//card member icon callback function
	private void OnThirdGroupMemberSelect(GameObject item)
	{
		CourseManager.Instance.NextStep (item.GetComponent<CourseButton> ());
		GroupMemberIndex = 2;
		LeavePage ();
		PlayAnimation ("leave", "OnLeaveCompleted2");
	}
		
	/// <summary>
	/// Clears every slot but the main one, sends the group to the server at once, then updates the
	/// selector.
	/// </summary>
	private void ResetGroup(int groupIndex)
	{
		List<string> group = GroupIDList[groupIndex];
		for(int i = 1; i < group.Count; i++)group[i] = string.Empty;

		GameApp.Instance.MsgHandler.FormCardGroup (groupIndex, group);
		GroupIDList [groupIndex] = group;
		battleGroupSelector.CurrentGroup = Pvp.cardGroupId;
	}
	
	//系列回调
	private Dictionary<string, CardEnable> GetCardEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
	{
		Dictionary<string, CardEnable> dic = new Dictionary<string, CardEnable> ();

		// Slots 0-2 take generals, higher slots equipment.
		CardType type = (CardType)(_groupMemberIndex < MaxGeneralCard ? (int)CardType.General : (int)CardType.Equipment);

		int groupLeadingMax = MaxLeadingValue;
		int alreadyLeadingCount = 0;
		List<Card> group = CardGroups [Pvp.cardGroupId];
		for(int i = 0; i < group.Count; i++)
		{
			if(group[i] != null && i != _groupMemberIndex)alreadyLeadingCount += group[i].Info.Cost;
		}
		int leftLeading = groupLeadingMax - alreadyLeadingCount;

		List<Card> disableCardList = CardList.FindAll (card=>{
			if(group.Contains(card))return true;
			if(card.Info.Type != type)return true;
			if(card.Info.Cost > leftLeading)return true;
			return false;
		});
		foreach(Card card in disableCardList) dic[card.ID] = CardEnable.Disable;

		return dic;
	}

	/// <summary>
	/// cardselector must be null by the time OnSelectCardPageBack runs, because SetupUIWidgets
	/// returns early while it is set.
	/// </summary>
	private void LeaveSSCardPage(CardSelector selector)
	{
		if (selector != null) 
		{
			selector.LeaveFunction(OnSelectCardPageBack);
		} else 
		{
			OnSelectCardPageBack(null);
		}
		cardselector = null;
	}
	
	private void OnSelectCardPageBack(UIPageAnimation uiPageAnim)
	{
		SetupUIWidgets(topPage.PagePanel.gameObject);
	}
	
	private void OnRemoveGroupCard(CardSelector selector)
	{
		// An empty ID clears the slot.
		ChangeMemberProcess (string.Empty);

		if (selector != null) 
		{
			selector.LeaveFunction(OnSelectCardPageBack);
		} else 
		{
			OnSelectCardPageBack(null);
		}
		cardselector = null;
	}
	
	private void OnCardSelect(Card cardBtnOnSelect, UILabel bottomLeft, UILabel bottomRight)
	{
		if (cardBtnOnSelect == null) {
			return;
		}
		
		// Kept so OnChangeGroupCardConfirm knows which card to commit.
		_cardSelectInList = cardBtnOnSelect;
		ShowCardSampleInfoPage (_cardSelectInList);
	}

	/// <summary>
	/// Changes the group locally and marks its ID once; the upload waits for FormCardGroupToServer.
	/// </summary>
	private void ChangeMemberProcess(string cardID)
	{
		ChangeGroupMember (Pvp.cardGroupId, _groupMemberIndex, cardID);
		
		if(!Main.Instance.GroupChangeIDs.Contains(Pvp.cardGroupId))
		{
			Main.Instance.GroupChangeIDs.Add(Pvp.cardGroupId);
		}
	}
	
	void OnChangeGroupCardConfirm (UIPageAnimation uiPageAnim)
	{
		ChangeMemberProcess (_cardSelectInList.ID);

		if (cardselector != null) {
			cardselector.LeaveFunction (OnSelectCardPageBack);
		}
		cardselector = null;
		cardSampleInfoPage = null;
	}
	
	void OnCardSelectCancel (UIPageAnimation uiPageAnim)
	{
		cardSampleInfoPage = null;
		_cardSelectInList = null;
	}
	
	private void SendChangeGroupMemberMsg (int groupIndex, List<string> groupIDs)
	{
		GameApp.Instance.MsgHandler.FormCardGroup (groupIndex, groupIDs);
		
	}
	
	/// <summary>
	/// Builds a new list from the first seven IDs (GetRange throws if there are fewer), replaces
	/// one slot and stores the new list. An index of -1 leaves the group as it was.
	/// </summary>
	private List<string> ChangeGroupMember (int groupIndex, int switchIndex, string cardID)
	{
		List<string> group = new List<string> ();
		group.AddRange (GroupIDList [groupIndex].GetRange (0, MaxCardGroupMemberNum));
		
		int index = switchIndex;
		if (index != -1) {
			group [index] = cardID;
			GroupIDList [groupIndex] = group;
		}
		return GroupIDList [groupIndex];
		
	}
	#endregion

	/// <summary>
	/// Sends the current ID lists of all marked groups in one request, then clears the marks right
	/// after sending.
	/// </summary>
	private void FormCardGroupToServer()
	{
		if(Main.Instance != null && Main.Instance.GroupChangeIDs.Count > 0)
		{
			Dictionary<int, List<string>> groupDic = new Dictionary<int, List<string>>();
			foreach(int index in Main.Instance.GroupChangeIDs)
			{
				groupDic[index] = Game.GameApp.Instance.SelfData.CardGroupList[index];
			}
			Game.GameApp.Instance.MsgHandler.Listener.OnFormCardGroup = _FormCardGroup;
			Game.GameApp.Instance.MsgHandler.FormCardGroup(5, groupDic);
			Main.Instance.GroupChangeIDs.Clear();	
		}
		
	}
	
	private void _FormCardGroup(WebMsg msg)
	{
		FormCardGroupMsg m = msg as FormCardGroupMsg;
		// Moves the training course forward only on a successful response during training.
		if(m.ErrorCode == ErrorCode.None && CourseManager.IsTraining)CourseManager.Instance.NextStepForSendMessage();
	}

	void Awake()
	{
		
	}

	void OnDestroy()
	{
		battleGroupSelector = null;
		if(groupData != null)groupData.Clear();
		groupData = null;
		if(EquiBtns != null)EquiBtns.Clear();
		EquiBtns = null;
		editGroupBtn = null;
		resetBtn = null;
		editGroupBtn1 = null;
		resetBtn1 = null;
		groupTitle = null;
		mainSkill = null;
		_cardSelectInList = null;
		
		// The references are dropped by hand before the shared release helper runs.
		MRelease.ClearAllObjectPoint (this);
	}

	void OnApplicationPause(bool pause)
	{
		// Outside training, pending group edits are uploaded when the app pauses or quits, not
		// only on Hide.
		if(!CourseManager.IsTraining)
		{
			FormCardGroupToServer();
		}
	}

	void OnApplicationQuit()
	{
		if(!CourseManager.IsTraining)
		{
			FormCardGroupToServer();
		}
	}
	
}
