/*
 * Lets the player arrange the three slots of the current legend group's card line-up. Show
 * snapshots the group's three card IDs, blanks any found in LegendPVEManager's used card set, then
 * builds a panel, title bar, content prefab, model loader and role selector. Dropping a card on
 * one of three slot objects passes it to ModelLoad.ChangeGroupCards with slot 0, 1 or 2, then
 * refreshes the empty-group tip and combat label. Hide either restores the snapshot or hands the
 * group to MsgHandler.FormCardGroup, then destroys the page objects. The widget accessors index
 * widgetCollector.collects, so they only work after SetupMain has loaded the prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

public class LegendContingentPage : UIPageManager.UIPage
{
	/// <summary>
	/// Read on every access, so each CardGroupList lookup here follows whatever group index
	/// LegendPVEManager holds at that moment.
	/// </summary>
	public int CurrentGroup
	{
		get
		{
			return LegendPVEManager.Instance.LEGEND_GROUP_INDEX;
		}
	}
	
	public GameObject contents;
	public GameObject anitop;
	private bool DoFormCardGroup = false;
	private int getPower;

	private ShieldPageContents contentsScr;
	private GameObject panel;
	private GameObject Tip;
	private UIPageManager manager;
	
	/// <summary>
	/// The group's three IDs as they were in Show, before used cards were blanked; Hide reads,
	/// clears and nulls it, so every Hide must follow a Show.
	/// </summary>
	private List<string> oldCardsID;
	
	// PC改动初始
	private GameObject Window_Top
	{
		get
		{
			// Each accessor maps a fixed index of the prefab's collects array; those with this
			// conditional give null until SetupMain assigns widgetCollector.
			return widgetCollector ? widgetCollector.collects[0] as GameObject : null;
		}
	}
	
	private GameObject Window_Down
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[1] as GameObject : null;
		}
	}
	
	
	public UILabel Combat
	{
		get
		{
			return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>();
		}
	}

	// 分组自动攻略介绍
	private GameObject GroupInfoBtn
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[5] as GameObject : null;
		}
	}

	RoleSelector roleSelector;
	TeamRoleSelector teamRoleSelector;

	private GameObject TeamGroupTip
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[16] as GameObject : null;
		}
	}

	private GameObject AutoContent
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[32] as GameObject : null;
		}
	}

	private GameObject NoModelTipObj
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[51] as GameObject : null;
		}
	}

	private UILabel NoModelTipLabel
	{
		get
		{
			return (widgetCollector.collects[52] as GameObject).GetComponent<UILabel>();
		}
	}

	private UISprite NoModelTipSprite
	{
		get
		{
			return (widgetCollector.collects[53] as GameObject).GetComponent<UISprite>();
		}
	}

	/// <summary>
	/// MainObj, SndObj and TrdObj are the drop targets; OnRoleDragFinish compares the drag target
	/// with them by reference to pick slot 0, 1 or 2.
	/// </summary>
	private GameObject MainObj {
		get {
			return widgetCollector ? widgetCollector.collects[54] as GameObject : null;
		}
	}
	
	private GameObject SndObj {
		get {
			return widgetCollector ? widgetCollector.collects[55] as GameObject : null;
		}
	}
	
	private GameObject TrdObj {
		get {
			return widgetCollector ? widgetCollector.collects[56] as GameObject : null;
		}
	}
	
	
	private string SelectGeneralID = string.Empty;
	// PC改动终
	
	private WidgetsCollector widgetCollector;

	public override string Name { get { return "LegendContingentPage"; } }

	/// <summary>
	/// If all three slots are empty the snapshot is written back and nothing is sent; otherwise the
	/// current list goes to FormCardGroup. Example: snapshot a,b,c with b used leaves a,"",c after
	/// Show; if the player keeps that, Hide sends a,"",c.
	/// </summary>
	public override void Hide()
	{
		Main.Instance.isLongPress = false;
		
		bool old = true;
		if(Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][0] == string.Empty &&  Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][1] == string.Empty && Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][2] == string.Empty)
		{
			old = false;
			// Safe to index 0..2 because Show always adds exactly three entries.
			for(int i = 0; i < 3; i ++)
				Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = oldCardsID[i];
		}
		
		
		if(old)
		{
			Game.GameApp.Instance.MsgHandler.FormCardGroup(CurrentGroup, Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup]);
		}
		
		// Models and child objects are removed before CleanUp destroys the panel they hang under.
		FakeHiding();
		CleanUp();

		oldCardsID.Clear();
		oldCardsID = null;
	}

	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	public override void Show(UIPageManager.UIPage p)
	{
		if (CourseManager.Step != string.Empty)
		{
			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_25, true);
		}
		LegendPVEManager.Instance.legendContingentPage = this;
		Main.Instance.topFrame.CanAskFriendBattle = false;
		Main.Instance.topFrame.PushTopObj();
		Main.Instance.isLongPress = true;

		Main.Instance.topFrame.modelCamera.enabled = true;
		Main.Instance.topFrame.infomodelcamera.enabled = false;
		Main.Instance.topFrame.namecamera.enabled = true;
		// A caller page without a panel is replaced by the top frame as the parent for this page.
		if(p.PagePanel == null)
			p = Main.Instance.topFrame;

		oldCardsID = new List<string>();
		// The snapshot is taken before blanking, so a restore in Hide brings back used IDs too.
		for(int i= 0; i < 3; i++)
		{
			oldCardsID.Add(Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i]);
			if(LegendPVEManager.Instance._UsedCard.Contains(Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i]))
				Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
		}
		
		SetupUIWidgets(p.PagePanel.gameObject);
	}

	private void FakeHiding()
	{
		// Keeps the panel but destroys contents and anitop; once Unity completes the destruction
		// those references compare equal to null, which makes SetupUIWidgets rebuild them on a
		// later Show.
		if (modelload != null)
		{
			modelload.DestoryModel();
		}
		Destroy(contents);
		Destroy(anitop);
		Main.Instance.topFrame.CanAskFriendBattle = true;
	}

	private void SetupUIWidgets(GameObject parent)
	{
		// Existing contents means the page is being reused: only a missing title bar is recreated.
		if (contents != null)
		{
			if (anitop == null)
			{
				SetupAniTop();
			}
			return;
		}
		// Any earlier panel reference is dropped, so a fresh panel with depth 5 is always created
		// under parent.
		if (panel != null)
		{
			panel = null;
		}
		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "ContingentPagePanel";
			panel.AddComponent<UIPanel>();
			panel.GetComponent<UIPanel>().depth = 5;
		}
		// SetupMain must run first: it creates contents and widgetCollector, which SetRoleSelector
		// reads.
		SetupMain();
		SetRoleSelector();
	}

	private void SetupAniTop()
	{
		if (anitop == null)
		{
			UIGeneralTopTitle script = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5000113), OnBackClicked, GotoMainPage);
			anitop = script.gameObject;
		}
	}

	private void SetRoleSelector()
	{
		contentsScr = contents.GetComponent<ShieldPageContents>();
		// RoleSelector calls CardBtnInputData with each button index; press and drag-finish events
		// route back to this page.
		roleSelector = RoleSelector.Add(contents, panel, 1, CardBtnInputData);
		roleSelector.OnCardDragFinish = OnRoleDragFinish;
		roleSelector.OnCardBtnPress = OnCardBtnPress;
		
		MainObj.SetActive(true);
		SndObj.SetActive(true);
		TrdObj.SetActive(true);
	}
	
	
	private void GotoMainPage()
	{
		// Leaving for the main page is refused while slot 0 is empty, even if the whole group is
		// empty.
		if( Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][0] == string.Empty)
		{	
			ShowNoMainGereralChoose();
			return;
		}
		
		if (Main.Instance.topFrame.bDestoryMainPageModel)
		{
			modelload.DestoryModel();
		}
		
		CourseManager.Instance.NextStepForSendMessage();
		// Tweens run 0.2 s and the page leaves at 0.22 s, after the slide-out ends.
		TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024f, 0,0));
		TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x/2, 120, -5));
		TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x/2, 120, -5));
		TweenPosition.Begin(Window_Down, 0.2f, new Vector3(Window_Down.transform.localPosition.x, Window_Down.transform.localPosition.y - 300, Window_Down.transform.localPosition.z));
		Window_Top.SetActive(false);

		// Invoked by method name, so renaming LeaveToMainPage breaks this call without a compile
		// error.
		Invoke("LeaveToMainPage", .22f);
	}

	private void LeavePage()
	{
		manager.PopPage();
	}

	private void LeaveToMainPage()
	{
		LegendPVEManager.Instance.isLegendPVE = false;
		// Clears the legend flag, pops the stack down to index 0, then pushes MainPage.
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}

	private void CleanUp()
	{
		Destroy(panel);
		panel = null;
	}
	
	private void SetupBtn(GameObject button,string courseNumber)
	{
		UIButton uiButton = button.GetComponent<UIButton>();
		// Clearing first keeps repeated setup from stacking OnBtnClicked handlers.
		uiButton.onClick.Clear();
		
		EventDelegate.Add(uiButton.onClick, OnBtnClicked);

		MainUIGeneral.AddCourseButton(button, "ContingentPage",courseNumber);

		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	/// <summary>
	/// Same wiring as the first overload, plus a translated label when a child UILabel exists, but
	/// no double-click preventer.
	/// </summary>
	private void SetupBtn(GameObject button,string courseNumber , int ID)
	{
		if(button.GetComponentInChildren<UILabel>()!=null)
			button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(ID);
		UIButton uiButton = button.GetComponent<UIButton>();
		uiButton.onClick.Clear();
		
		EventDelegate.Add(uiButton.onClick, OnBtnClicked);
		
		MainUIGeneral.AddCourseButton(button, "ContingentPage",courseNumber);

		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	
	private void SetupBtnTeam(GameObject button,string courseNumber)
	{
		UIButton uiButton = button.GetComponent<UIButton>();
		uiButton.onClick.Clear();
		
		EventDelegate.Add(uiButton.onClick, OnBtnClicked);
		
		MainUIGeneral.AddCourseButton(button, "ContingentPage",courseNumber);

		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}

	public ModelLoad modelload;

	/// <summary>
	/// ModelLoad is added to contents at most once; GroupCards runs and the three callbacks are
	/// rewired on every call.
	/// </summary>
	private void AddModelLoad()
	{
		if (contents != null)
		{
			if (modelload == null)
			{
				modelload = contents.AddComponent<ModelLoad>();
			}
			modelload.GroupCards();
			modelload.OnContingentInfo = GoToInfoPage;
			modelload.OnContingentShowSFX = ContingentShowSFX;
			modelload.OnContingentChangeCombat = ChangeCombat;
		}
	}

	/// <summary>
	/// Swaps to the info model camera, pushes the info page, and shows fragments as the default
	/// card FragmentToCard maps them to; this page's models are then removed by FakeHiding.
	/// </summary>
	private void GoToInfoPage(Game.Card card)
	{
		Main.Instance.topFrame.modelCamera.enabled = false;
		Main.Instance.topFrame.infomodelcamera.enabled = true;
		
		UICardInfoPage infoPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;

		infoPage.SetCardList(GetGeneralList());
		if (card.Info.Type == CardType.Fragment)
		{
			card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID), false);
		}
		infoPage.DisplayCardInfo(card,true, true, null);

		FakeHiding();
	}

	private void ChangeCombat()
	{
		// Prefix, 1-based group number, then formatted group power: CurrentGroup 0 shows group 1.
		Combat.text = CommonData.Instance.TranslatedString(5000162) + (CurrentGroup + 1).ToString() + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(CurrentGroup));

		ShowNoModelTip();
	}

	private void ContingentShowSFX()
	{
		if (CourseManager.Step != string.Empty)
		{
			// Only special events 7, 8 and 9 enable a course target on the team selector.
			if(CourseManager.Instance.stepData.m_specialEvent == 7 || CourseManager.Instance.stepData.m_specialEvent == 8 || CourseManager.Instance.stepData.m_specialEvent == 9)
			{
				teamRoleSelector.CourseTargetEnable(true, CourseManager.Instance.stepData.m_specialEvent);
			}
		}
	}

	private void OnBtnClicked()
	{
		// IsClickBtn gates clicks: once set, later clicks do nothing here until something clears
		// it.
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameObject firstScontig = UIButton.current.gameObject;

		}
	}

	public void OnCardBtnClicked()
	{
		FakeHiding();
	}

	public void ShowNoModelTip()
	{
		// The tip shows only when all three slots are empty; any filled slot hides it.
		if(Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][0] == string.Empty && Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][1] == string.Empty && Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][2] == string.Empty)
		{	
			NoModelTipObj.SetActive(true);
		}
		else
		{
			NoModelTipObj.SetActive(false);
		}
	}
	
	public List<Card> GetGeneralList()
	{
		List<Card> cardList = new List<Card>();
		return cardList;
	}
	
	public void SetupMain()
	{
		contents = NGUITools.AddChild(panel);
		contents.transform.localPosition = Vector3.zero;

		SetupAniTop();
		if (modelload == null)
		{
			AddModelLoad();
		}
		// From here on the widget accessors resolve; the layer loop and tip setup below depend on
		// it.
		widgetCollector = NGUITools.AddChild(contents,Resources.Load("UILocal/Prefabs/LegendContingentPageContent") as GameObject).GetComponent<WidgetsCollector>();
		widgetCollector.transform.localPosition = Vector3.zero;

		teamRoleSelector = widgetCollector.GetComponent<TeamRoleSelector>();
		Combat.text = CommonData.Instance.TranslatedString(5000162) + (CurrentGroup + 1).ToString() + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(CurrentGroup));
		// Power is recorded only in one-by-one mode, otherwise 0.
		getPower = (Pvp.IsOneByOne)? FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID):0;

		//PC
		SetupBtn(GroupInfoBtn, "GroupInfoBtn");
		
		widgetCollector.gameObject.layer = LayerMask.NameToLayer("PCName");
		// Passing true includes inactive children, so the whole prefab subtree shares the PCName
		// layer.
		foreach(Transform t in widgetCollector.gameObject.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = widgetCollector.gameObject.layer;
		}
		NoModelTipLabel.text= CommonData.Instance.TranslatedString(5040055);
		// Twenty units wider than the label so the background pads the text.
		NoModelTipSprite.width = NoModelTipLabel.width + 20;
		NoModelTipObj.SetActive(false);
		
		ShowNoModelTip();
	}

	/// <summary>
	/// One PlayerPrefs key per mode; one-by-one is tested first, so it wins if both mode flags are
	/// set.
	/// </summary>
	public void SetOldPower(int power)
	{
		if(Pvp.IsOneByOne)
		{
			PlayerPrefs.SetInt("OldPower_OneByOne", power);
		}
		else if(Pvp.IsMoneyMoney)
		{
			PlayerPrefs.SetInt("OldPower_Money", power);
		}
		else
		{
			PlayerPrefs.SetInt("OldPower", power);
		}
	}

	/// <summary>
	/// Same key choice as SetOldPower; a key never written reads as 0.
	/// </summary>
	public int GetOldPower()
	{
		int power = 0;
		if(Pvp.IsOneByOne)
		{
			power = PlayerPrefs.GetInt("OldPower_OneByOne", 0);
		}
		else if(Pvp.IsMoneyMoney)
		{
			power = PlayerPrefs.GetInt("OldPower_Money", 0);
		}
		else
		{
			power = PlayerPrefs.GetInt("OldPower", 0);
		}
		
		return power;
	}
	
	public void OnBackClicked()
	{
		// Blocked only when slot 0 is empty and another slot is filled; a fully empty group may
		// leave because Hide restores the snapshot. Example: "",x,"" shows the message, "","",""
		// leaves.
		if( Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][0] == string.Empty)
		{	
			//卡组改变未存
			if(Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][1] != string.Empty || Game.GameApp.Instance.SelfData.CardGroupList[CurrentGroup][2] != string.Empty)
			{
				ShowNoMainGereralChoose();
				return;
			}
		}
		
		CourseManager.Instance.NextStepForSendMessage();
		TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024f, 0,0));
		TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x/2, 120, -5));
		TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x/2, 120, -5));
		// Unlike GotoMainPage, the top frame's bar and background slide up too, since the page
		// beneath stays visible.
		TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x/2 - 888) - 17, Main.Instance.GetGameeScreenSize().y/2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
		TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0 , Main.Instance.GetGameeScreenSize().y/2 + 120, 0));
		TweenPosition.Begin(Window_Down, 0.2f, new Vector3( Window_Down.transform.localPosition.x, Window_Down.transform.localPosition.y - 300, Window_Down.transform.localPosition.z));
		Window_Top.SetActive(false);

		// Invoked by name, like LeaveToMainPage, at 0.22 s after the 0.2 s tweens.
		Invoke("LeavePage", 0.22f);
	}
	
	public void ShowNoMainGereralChoose()
	{
		UIMessageBoxInfo msg = new UIMessageBoxInfo();
		msg.title = string.Empty;
		msg.infomation = CommonData.Instance.TranslatedString(5000163);
		msg.okString = CommonData.Instance.TranslatedString(5000014);
		msg.infoPivot = UIWidget.Pivot.Center;
		UIMessageBox.Show(msg, panel.GetComponent<UIPanel>(), new System.Action[1]);
	}

	public void OnCardBtnPress()
	{
		// Slot targets light up on press and are turned off again at the end of OnRoleDragFinish.
		teamRoleSelector.TargetEnable(true);
	}

	public void OnRoleDragFinish(GameObject target,Card card)
	{
		if( target == MainObj)
		{
			modelload.ChangeGroupCards(card , 0);
		}
		else if(target == SndObj)
		{
			modelload.ChangeGroupCards(card , 1);
		}
		else if(target == TrdObj)
		{
			modelload.ChangeGroupCards(card , 2);
		}
		else 
		{
			// A drop outside all three slots changes no card and only clears the selection.
			SelectGeneralID = string.Empty;
		}
		ShowNoModelTip();

		// Unlike ChangeCombat, this text has no group number and takes the power of card group 9.
		Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(9));

		teamRoleSelector.TargetEnable(false);
	}

	public void CardBtnInputData(int index)
	{
		GroupCardButton gcbtn = roleSelector.CardBtnList[index].GetComponent<GroupCardButton>();
		gcbtn.ScrapEXP.gameObject.SetActive(false);
		gcbtn.CardButtClick = OnCardBtnClicked;

		CardButton cardbtn =  gcbtn.CardButton.GetComponent<CardButton>();

		// Cards already in the used set get a mask and label, and their selector, group button and
		// drag components are disabled so they cannot be placed.
		if(LegendPVEManager.Instance._UsedCard.Contains(roleSelector.CardDataList[index].ID))
		{
			gcbtn.GetComponent<RoleSelectorBtn>().enabled = false;
			cardbtn.centerInfo.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5066532);
			cardbtn.MaskObject.SetActive(true);
			gcbtn.enabled = false;

			if(roleSelector.CardBtnList[index].GetComponent<DragRoleBtn>()!=null)
				roleSelector.CardBtnList[index].GetComponent<DragRoleBtn>().enabled = false;
		}
	}
	
}
