/*
 * Shows one boss level from a level group chosen on SpecialTimeBossChoicePage, with its title,
 * difficulty, stars, status text, reward and suggested cards, a 3D model, and buttons to move
 * between levels or start a challenge. It shares static state with that page (choiceLevel,
 * ShowLevelGroup, ShowModelID) and with itself across visits (GoToBattleLevelId,
 * GoToBattleUseLevelClear). Show builds the widgets once through CreatePanel,
 * GetUIUseWidgetCollector and SetupMain. Arrow clicks and level picks change choiceLevel and then
 * ReShowData refreshes every level-dependent part. Each leave path plays a leave tween, then after
 * a delay hides and destroys the content and changes page through the UIPageManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
using System;

public class SpecialTimeBossMainPage : UIPageManager.UIPage {

	/// <summary>
	/// Seconds the scroll-view coroutines wait before resetting the layout and showing the list or
	/// status text.
	/// </summary>
	const float delayTime = 0.25f;
	
	private TopFrame topframe;
	private UIPageManager manager;
	private WidgetsCollector widgetCollector;
	private GameObject panel;
	private GameObject content;
	public GameObject cardPref;
	public GameObject cardRewardPref;
	/// <summary>
	/// Refilled on each FindUseLevelGroupData call with the groups returned for SRBBattleType.
	/// </summary>
	private List<LevelGroup> BattleData = null;
	private string catagory = "SpecialTimeBossMainPage";
	
	/// <summary>
	/// Level group type passed to GetKingAvaliableLevels and matched in GetShowIndexUseClear.
	/// </summary>
	private int SRBBattleType = 6;
	
	private int remainPassCount = 0;
	
	/// <summary>
	/// Filled from Star1, Star2 and Star3 by SetStar; ReSetStar relies on it already being filled.
	/// </summary>
	private List<UISprite> starList = new List<UISprite>();
	private GameObject topPanel;
	private UILabel title;
	private UISprite topBG;
	private GameObject book;
	private GameObject arrowPanel;
	private GameObject nextArrow;
	private GameObject preArrow;
	private UILabel timeCountInfo;
	private UILabel timeCount;
	private UILabel powerInfo;
	private UILabel power;
	private UILabel modelTitle;
	private UILabel statusContent;
	private UILabel statusInfo;
	private GameObject rewardScrollView;
	private GameObject rewardScrollBar;
	private UILabel rewardInfo;
	private GameObject wuScrollView;
	private GameObject wuScrollBar;
	private UILabel wuInfo;
	private GameObject challengeBtn;
	private UILabel challengeBtnLabel;
	private UISprite Star1;
	private UISprite Star2;
	private UISprite Star3;
	private GameObject totalDataPanel;
	private GameObject nextPanel;
	private GameObject prePanel;
	private GameObject statusScrollView;
	private GameObject statusScrollBar;
	private GameObject modelPos;
	private GameObject clear;
	private GameObject modelBox;
	private GameObject choiceBtn;
	
	/// <summary>
	/// Duration of both the enter tween and the leave tween; the leave paths wait 0.4 or 0.3
	/// seconds before destroying, which lets the 0.2 second tween finish.
	/// </summary>
	private float tweenTime = 0.2f;
	
	private List<GameObject> rewardList = new List<GameObject>();
	private List<GameObject> wuList = new List<GameObject>();
	
	/// <summary>
	/// The top title object; CreatePanel and SetupAniTop treat null as "must be created again",
	/// which happens after HideUI destroys it.
	/// </summary>
	private GameObject anitop;
	
	/// <summary>
	/// Key into MoreNumTable for the price list of extra challenges; ShowChallengeOverTimesMsg uses
	/// the same value written as a literal.
	/// </summary>
	private int MoreNumKey = 800001;
	
	/// <summary>
	/// Set to true just before leaving for STBContingentPage; SetupModel reads it on the next build
	/// to return to the level that was played, then resets it.
	/// </summary>
	public static bool GoToBattleUseLevelClear = false;
	public override string Name { get { return "SpecialTimeBossMainPage"; } }
	public override UIPanel PagePanel
    {
		get
		{
            // Throws once panel is null, which is the case after Hide and before Show.
            return panel.GetComponent<UIPanel>();
        }
    }
	
	/// <summary>
	/// Level id recorded when leaving for STBContingentPage; SetupModel compares its hundreds part
	/// with choiceLevel's to decide whether to return to it.
	/// </summary>
	public static int GoToBattleLevelId = 0;
	
	private GameObject levelInfoContent;
	private WidgetsCollector widgetLevelCollector;
	private LevelInfoPanel levelInfoPanel;
	private UIButton levelInfoCloseBtn;
	/// <summary>
	/// Set by ResetArrowStatus from the save data; it picks the challenge button label, whether the
	/// remaining count is shown, and whether the daily limit is checked.
	/// </summary>
	private bool IsLevelClear = false;
	
	/// <summary>
	/// Position of choiceLevel inside its group, kept equal to choiceLevel % 100; ResetArrowStatus
	/// hides the arrows from it.
	/// </summary>
	public int ShowIndex = 0;
	
	public override void Initialize (UIPageManager manager)
	{
		// The stored manager is used by every leave path to pop and push pages.
		this.manager = manager;
	}		
	
	public override void Hide()
	{
		// The model camera is turned back on because OnChoiceBtn may have disabled it while the
		// level info panel was open.
		Main.Instance.topFrame.modelCamera.enabled = true;
		// DestroyImmediate removes the panel and its children in this frame, so PagePanel must not
		// be read afterwards.
		DestroyImmediate(panel);
        panel = null;
		CleanUp();
	}

	public override void Show(UIPageManager.UIPage p)
	{
		// topframe must be set before CreatePanel, which parents content under topframe's page
		// panel.
		topframe = Main.Instance.topFrame;
		if(Main.Instance.topFrame)
		{
			Main.Instance.topFrame.PushTopObj();
			Main.Instance.topFrame.infomodelcamera.enabled = false;
			Main.Instance.topFrame.modelCamera.enabled = true;
		}
		// The page passed in supplies the parent for the new panel.
		SetupUIWidgets(p.PagePanel.gameObject);
	}
	
	private void SetupUIWidgets(GameObject parent)
	{
		CreatePanel(parent);
	}
	
	/// <summary>
	/// On a second call with content still alive only the title bar is rebuilt (HideUI may have
	/// destroyed it) and nothing else is reloaded.
	/// </summary>
	private void CreatePanel(GameObject parent)
	{
		if( content != null )
		{
			if( anitop == null )
			{
				SetupAniTop();
			}
			
			return;	
		}
		
		if( panel == null ) 
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "SpecialTimeBossMainPanel";
			panel.AddComponent<UIPanel>();
			// Depth 5 for this panel; the level info panel uses 45 and the card detail box 99 so
			// they draw above it.
			panel.GetComponent<UIPanel>().depth = 5;
		}

		if( content == null )
		{
			// content lives under topframe's panel, not under panel, so destroying panel leaves it
			// alive; CleanUp destroys it separately.
			content = NGUITools.AddChild(topframe.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/SpecialTimeBossMainContent") as GameObject);
			content.layer = LayerMask.NameToLayer("GUI");
			
			widgetCollector = content.GetComponent<WidgetsCollector>();
			// The widget fields must be filled before SetupMain, since every setup step below
			// reads them.
			GetUIUseWidgetCollector();
			SetupMain();
		}
	}
	
	/// <summary>
	/// Order matters: SetupAniTop needs panel, SetupModel sets choiceLevel and ShowIndex
	/// synchronously before SetupInfo, ResetArrowStatus and SetStar read them, and ResetArrowStatus
	/// sets IsLevelClear before SetChallengeTimes and the label choice below use it.
	/// </summary>
	private void SetupMain()
	{
		SetupAniTop();
		SetupModel();
		SetupInfo();
		SetupArrow();
		ResetArrowStatus();
		SetupTween();
		SetStar();
		BuildRewardItem();
		BuildWuItem();
		SetChallengeTimes();
		if(IsLevelClear)
        {
			SetupBtn(challengeBtn, CommonData.Instance.TranslatedString(5120508));
        }
		else
		{
			SetupBtn(challengeBtn, CommonData.Instance.TranslatedString(5120518));
		}
		SetupQABtn(book);
		SetupChoiceBtn(choiceBtn);
	}
	
	/// <summary>
	/// Copies the levels of Main.Instance.CurrentLevelGroup into a new array, or returns an empty
	/// array when there is no current group.
	/// </summary>
	Game.LevelInfo[] levelData
    {
        get
        {
			List<Game.LevelInfo> result = new List<Game.LevelInfo>();

            if ( Main.Instance.CurrentLevelGroup != null)
			{
                result.AddRange(Main.Instance.CurrentLevelGroup.Info.m_Levels) ;
			}
			return result.ToArray();
        }
    }
	
	/// <summary>
	/// Returns the first group in the refreshed BattleData whose Info id equals ShowLevelGroup,
	/// skipping entries without Info, or null when none matches.
	/// </summary>
	private LevelGroup FindUseLevelGroupData()
	{
		LevelGroup answer = null;
		BattleData = GameApp.Instance.SelfData.GetKingAvaliableLevels(SRBBattleType, 0, true);
		for (int i = 0; i< BattleData.Count; i++)
		{
			LevelGroup lg = BattleData[i];
			
			if (lg.Info != null && lg.Info.m_ID == SpecialTimeBossChoicePage.ShowLevelGroup)
			{
				answer = lg;
				break;
			}
		}
		
		return answer;
	}
	
	
	
	/// <summary>
	/// The list is rebuilt on each call so repeated calls do not add the stars twice. GetLevelStar
	/// must return at most 3, the number of star sprites; the first starcnt stars get the
	/// earned-star sprite name, e.g. 2 stars set Star1 and Star2.
	/// </summary>
	private void SetStar()
	{
		int starcnt = 0;
		starList.Clear();
		starList.Add(Star1);
		starList.Add(Star2);
		starList.Add(Star3);
	
		starcnt = GameApp.Instance.SelfData.GetLevelStar(SpecialTimeBossChoicePage.choiceLevel);
		for(int i=0;i<starcnt;i++)
		{
			starList[i].spriteName = "kf_k01_p15a";
		}
	}
	
	// 重設星數
	private void ReSetStar()
	{
		// All stars are first set back to the other sprite name, so moving from a 3-star level to
		// a 1-star level leaves only Star1 set.
		foreach(UISprite item in starList)
		{
			item.spriteName = "kf_k01_p15b";
		}
		
		int starcnt = 0;
		starcnt = GameApp.Instance.SelfData.GetLevelStar(SpecialTimeBossChoicePage.choiceLevel);
		for(int i=0;i<starcnt;i++)
		{
			starList[i].spriteName = "kf_k01_p15a";
		}
	}
	
	// 設置次數
	private void SetChallengeTimes()
	{
		// The count is only shown for cleared levels. Example: KingPlay 5 for the player's VIP
		// level and 2 passes today in this group gives 3.
		if (timeCount != null)
		{
			if(IsLevelClear)
			{
				int MaxPlay = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].KingPlay;
				remainPassCount = MaxPlay - GameApp.Instance.SelfData.dailyActivityPassCount[SpecialTimeBossChoicePage.ShowLevelGroup];
				
			    timeCount.text = remainPassCount.ToString();
				timeCount.enabled = true;
	  			timeCountInfo.enabled = true;
			}
			else
			{
				timeCount.enabled = false;
	  			timeCountInfo.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Same remaining-count formula as SetChallengeTimes; with KingPlay 5 and 5 passes today it
	/// gives 0 and returns false.
	/// </summary>
	private bool _CheckLevelAmount()
	{
		int MaxPlay = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].KingPlay;
		int remCount = MaxPlay - GameApp.Instance.SelfData.dailyActivityPassCount[SpecialTimeBossChoicePage.ShowLevelGroup];
		return remCount > 0;
	}
	
	/// <summary>
	/// Indices 0 to 33 must match the order of the collects list in the SpecialTimeBossMainContent
	/// prefab; if widgetCollector is missing every field is set to null.
	/// </summary>
	private void GetUIUseWidgetCollector()
	{
		// widget
		topPanel = widgetCollector? widgetCollector.collects[0] as GameObject:null;
		title = widgetCollector? (widgetCollector.collects[1] as GameObject).GetComponent<UILabel>() : null;
		topBG = widgetCollector? (widgetCollector.collects[2] as GameObject).GetComponent<UISprite>() : null;
		book = widgetCollector? widgetCollector.collects[3] as GameObject:null;
		arrowPanel = widgetCollector? widgetCollector.collects[4] as GameObject:null;
		nextArrow = widgetCollector? widgetCollector.collects[5] as GameObject:null;
		preArrow = widgetCollector? widgetCollector.collects[6] as GameObject:null;
		timeCountInfo = widgetCollector? (widgetCollector.collects[7] as GameObject).GetComponent<UILabel>() : null;
		timeCount = widgetCollector? (widgetCollector.collects[8] as GameObject).GetComponent<UILabel>() : null;
		powerInfo = widgetCollector? (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>() : null;
		power = widgetCollector? (widgetCollector.collects[10] as GameObject).GetComponent<UILabel>() : null;
		modelTitle = widgetCollector? (widgetCollector.collects[11] as GameObject).GetComponent<UILabel>() : null;
		statusContent = widgetCollector? (widgetCollector.collects[12] as GameObject).GetComponent<UILabel>() : null;
		statusInfo = widgetCollector? (widgetCollector.collects[13] as GameObject).GetComponent<UILabel>() : null;
		rewardScrollView = widgetCollector? widgetCollector.collects[14] as GameObject:null;
		rewardScrollBar = widgetCollector? widgetCollector.collects[15] as GameObject:null;
		rewardInfo = widgetCollector? (widgetCollector.collects[16] as GameObject).GetComponent<UILabel>() : null;
		wuScrollView = widgetCollector? widgetCollector.collects[17] as GameObject:null;
		wuScrollBar = widgetCollector? widgetCollector.collects[18] as GameObject:null;
		wuInfo = widgetCollector? (widgetCollector.collects[19] as GameObject).GetComponent<UILabel>() : null;
		challengeBtn = widgetCollector? widgetCollector.collects[20] as GameObject:null;
		challengeBtnLabel = widgetCollector? (widgetCollector.collects[21] as GameObject).GetComponent<UILabel>() : null;
		Star1 = widgetCollector? (widgetCollector.collects[22] as GameObject).GetComponent<UISprite>() : null;
		Star2 = widgetCollector? (widgetCollector.collects[23] as GameObject).GetComponent<UISprite>() : null;
		Star3 = widgetCollector? (widgetCollector.collects[24] as GameObject).GetComponent<UISprite>() : null;
		totalDataPanel = widgetCollector? widgetCollector.collects[25] as GameObject:null;
		nextPanel = widgetCollector? widgetCollector.collects[26] as GameObject:null;
		prePanel = widgetCollector? widgetCollector.collects[27] as GameObject:null;
		statusScrollView = widgetCollector? widgetCollector.collects[28] as GameObject:null;
		statusScrollBar = widgetCollector? widgetCollector.collects[29] as GameObject:null;
		modelPos = widgetCollector? widgetCollector.collects[30] as GameObject:null;
		clear = widgetCollector? widgetCollector.collects[31] as GameObject:null;
		modelBox = widgetCollector? widgetCollector.collects[32] as GameObject:null;
		choiceBtn = widgetCollector? widgetCollector.collects[33] as GameObject:null;
	}
	
	/// <summary>
	/// Moves the four panels to their on-screen positions over tweenTime.
	/// </summary>
	private void SetupTween()
	{
		TweenPosition.Begin(topPanel, tweenTime, new Vector3(0,225,0));
		TweenPosition.Begin(totalDataPanel, tweenTime, Vector3.zero);
		TweenPosition.Begin(nextPanel, tweenTime, new Vector3(440, 0, 0));
		TweenPosition.Begin(prePanel, tweenTime, new Vector3(-440, 0, 0));
	}
	
	/// <summary>
	/// Moves the same four panels to positions farther out than in SetupTween, used before each
	/// page change.
	/// </summary>
	private void SetupLeaveTween()
	{
		TweenPosition.Begin(topPanel, tweenTime, new Vector3(0,400,0));
		TweenPosition.Begin(totalDataPanel, tweenTime, new Vector3(0,-700,0));
		TweenPosition.Begin(nextPanel, tweenTime, new Vector3(800, 0, 0));
		TweenPosition.Begin(prePanel, tweenTime, new Vector3(-800, 0, 0));
	}
	
	/// <summary>
	/// Fills both the fixed captions and the level-dependent labels; ReSetInfo later refreshes only
	/// the level-dependent ones.
	/// </summary>
	private void SetupInfo()
	{	
		title.text = CommonData.Instance.LevelTable.Data[SpecialTimeBossChoicePage.choiceLevel].Name;
		modelTitle.text = CommonData.Instance.TranslatedString(5120502);
		timeCountInfo.text = CommonData.Instance.TranslatedString(5120503);
		powerInfo.text = CommonData.Instance.TranslatedString(5120504);
		power.text = CommonData.Instance.LevelTable.Data[SpecialTimeBossChoicePage.choiceLevel].m_Difficulty + "";
		statusInfo.text = CommonData.Instance.TranslatedString(5120505);
		rewardInfo.text = CommonData.Instance.TranslatedString(5120506);
		wuInfo.text = CommonData.Instance.TranslatedString(5120507);
		
		SetStatusContent();
	}
	
	private void ReSetInfo()
	{
		title.text = CommonData.Instance.LevelTable.Data[SpecialTimeBossChoicePage.choiceLevel].Name;
		power.text = CommonData.Instance.LevelTable.Data[SpecialTimeBossChoicePage.choiceLevel].m_Difficulty + "";
				
		SetStatusContent();
	}
	
	/// <summary>
	/// The status text is hidden while it is replaced and becomes visible again only after
	/// RunStatusScrollBar resets the scroll view.
	/// </summary>
	private void SetStatusContent()
	{
		statusContent.gameObject.SetActive(false);
		statusContent.text = King.GetStatusContent(0);
		
		StartCoroutine(RunStatusScrollBar(delayTime));
	}
	
	/// <summary>
	/// Sets the bar to 0.02, waits wt seconds, shows the text, resets the view with a top pivot,
	/// then sets the bar to 0.01.
	/// </summary>
	private IEnumerator RunStatusScrollBar(float wt)
	{
		statusScrollBar.GetComponent<UIScrollBar>().value = 0.02f;
		yield return new WaitForSeconds(wt);
		statusContent.gameObject.SetActive(true);
		statusScrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
		statusScrollView.GetComponent<UIScrollView>().ResetPosition();
		statusScrollBar.GetComponent<UIScrollBar>().value = 0.01f;
	}
	
	private void SetupAniTop()
	{
		if(anitop == null)
		{
			// The two callbacks handle the title bar's back and home buttons.
			UIGeneralTopTitle aniTop = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5120500), new UIGeneralTopTitle.btnCallBack(OnBackPage), new UIGeneralTopTitle.btnCallBack(GotoMainPage));
			anitop = aniTop.gameObject;
		}
	}
	
	private void OnBackPage()
	{
		// IsClickBtn is shared across pages: once set, further clicks do nothing until it is
		// cleared elsewhere; BtnClickCD is called right after setting it.
		if( !GameApp.Instance.SelfData.IsClickBtn )
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
			DestroyModel();
			SetupLeaveTween();
			// Invoke finds the method by name, so renaming LeavePageToMain breaks this call
			// without a compile error.
			Invoke("LeavePageToMain", 0.4f);
		}
	}
	
	private void LeavePageToMain()
	{
		FakeHiding();
		CleanUp();
        // If a SpecialTimeBossChoicePage instance is still in the scene this page is popped back
        // to it; otherwise the stack is cleared to the root and the choice page is pushed with
        // IsShowLevelInfo reset.
        if ( GameObject.Find("SpecialTimeBossChoicePage(Clone)") != null )
			manager.PopPage();
		else
		{
			manager.PopPagesTo(0);
			SpecialTimeBossChoicePage.IsShowLevelInfo = false;
			manager.PushPage("SpecialTimeBossChoicePage");
		}
	}	
	
	private void DestroyModel()
	{
		if(modelload != null)
		{
			// The flag is set before the model is destroyed; Set3DModel sets it back to false
			// after the next model request.
			topframe.bDestoryMainPageModel = true;
        	modelload.DestoryModel();
		}
		if (model)
        {
            DestroyImmediate(model);
        }
	}
	
	private void LeavePageToHome()
	{
		FakeHiding();
		CleanUp();
		// The course step is advanced before leaving, as in GoToSTBContingentPage.
		CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
	}
	
	/// <summary>
	/// Same guard and leave sequence as OnBackPage but without the cancel sound, ending on the main
	/// page.
	/// </summary>
	private void GotoMainPage()
	{
		if( !GameApp.Instance.SelfData.IsClickBtn )
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			DestroyModel();
			SetupLeaveTween();
			// Called by name; renaming LeavePageToHome breaks it.
			Invoke("LeavePageToHome", 0.4f);
		}
	}
	
	/// <summary>
	/// Old cards are destroyed and the list emptied before building. Drop ids are de-duplicated
	/// keeping first-seen order and 0 entries are skipped. Example: [5, 5, 0, 7] gives cards for 5
	/// and 7. The view stays hidden until RunSetScrollView shows it.
	/// </summary>
	private void BuildRewardItem()
	{
		rewardScrollView.SetActive(false);
		DestroyItem(rewardList);
		rewardList.Clear();
		
		List<int> dropInfo = CommonData.Instance.LevelTable.Data[SpecialTimeBossChoicePage.choiceLevel].DropInformation;
		List<int> tmpID = new List<int>();
		tmpID.Clear();
		foreach(int item in dropInfo)
        {
            if(!tmpID.Contains(item))
            {
                tmpID.Add(item);
            }
        }
        for(int i=0;i<tmpID.Count;i++)
        {
			if(tmpID[i] != 0)
			{
				
				GameObject card = NGUITools.AddChild(rewardScrollView, cardRewardPref);
				card.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
				// UIDragScrollView lets a drag that starts on a card scroll the list.
				card.AddComponent<UIDragScrollView>();
				STBRewardItem st = card.GetComponent<STBRewardItem>();
				st.parent = this.gameObject;
				
				card.AddComponent<UIButton>();
				UIButton btn = card.GetComponent<UIButton>();
				// onClick is cleared so the button only calls OnRewardCardBtnClick.
				btn.onClick.Clear();
				EventDelegate.Add(btn.onClick, OnRewardCardBtnClick);
				MainUIGeneral.AddUIButtonSoundPlayer(card, MainUIGeneral.SoundAgree);
				
				st.SetItem(tmpID[i]);
				rewardList.Add(card);
			}
        }
		StartCoroutine(RunSetScrollView(delayTime, rewardScrollView, rewardScrollBar));
	}
	
	/// <summary>
	/// Needs a UIGrid and UIScrollView on scrollView and a UIScrollBar on scrollBar. The grid is
	/// enabled and the view reset only after the wait, and the view is shown last.
	/// </summary>
	private IEnumerator RunSetScrollView(float wt, GameObject scrollView, GameObject scrollBar)
	{
		scrollBar.GetComponent<UIScrollBar>().value = 0.02f;
		yield return new WaitForSeconds(wt);
		scrollView.GetComponent<UIGrid>().enabled = true;
		scrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
		scrollView.GetComponent<UIScrollView>().ResetPosition();
		scrollBar.GetComponent<UIScrollBar>().value = 0.01f;
		scrollView.SetActive(true);
	}
	
	/// <summary>
	/// Same build as BuildRewardItem but from the level's SuggestList in KingSettingDataTable,
	/// using cardPref and OnWuCardBtnClick, without the click sound.
	/// </summary>
	private void BuildWuItem()
	{
		wuScrollView.SetActive(false);
		DestroyItem(wuList);
		wuList.Clear();
		
		Debug.Log("SpecialTimeBossChoicePage.choiceLevel:" + SpecialTimeBossChoicePage.choiceLevel);
		List<int> dropInfo = CommonData.Instance.KingSettingDataTable.Data[SpecialTimeBossChoicePage.choiceLevel].SuggestList;
		List<int> tmpID = new List<int>();
		tmpID.Clear();
		foreach(int item in dropInfo)
        {
            if(!tmpID.Contains(item))
                tmpID.Add(item);
        }
        for(int i=0;i<tmpID.Count;i++)
        {
			if(tmpID[i] != 0)
			{
				GameObject card = NGUITools.AddChild(wuScrollView, cardPref);
				card.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
				card.AddComponent<UIDragScrollView>();
				WuItem wu = card.GetComponent<WuItem>();
				wu.parent = this.gameObject;
				
				card.AddComponent<UIButton>();
				UIButton btn = card.GetComponent<UIButton>();
				btn.onClick.Clear();
				EventDelegate.Add(btn.onClick, OnWuCardBtnClick);
				
				wu.SetItem(tmpID[i]);
				wuList.Add(card);
			}
        }			
		StartCoroutine(RunSetScrollView(delayTime, wuScrollView, wuScrollBar));
	}
	
	/// <summary>
	/// Both arrows are routed to OnBtnClick, which tells them apart through UIButton.current.
	/// </summary>
	private void SetupArrow()
 	{
		SetupBtn(nextArrow, "Next");
		SetupBtn(preArrow, "Pre");
		nextArrow.GetComponent<BoxCollider>().enabled = true;
		preArrow.GetComponent<BoxCollider>().enabled = true;
	}
	
	private void SetupQABtn(GameObject button)
	{
		MainUIGeneral.SetupBtn(button, OnQAInfoBtn);
	}
	
	private void SetupChoiceBtn(GameObject button)
	{
		MainUIGeneral.SetupBtn(button, OnChoiceBtn);
	}
				
 	/// <summary>
 	/// All three buttons set up here share OnBtnClick.
 	/// </summary>
 	private void SetupBtn(GameObject button, string text)
	{
		MainUIGeneral.SetupBtn(button, OnBtnClick, text);
	}
	
	/// <summary>
	/// Used while UICardInfoPage is open: the model and title bar are destroyed and content is only
	/// hidden, so ShowUI can bring the page back without rebuilding the lists.
	/// </summary>
	private void HideUI()
	{
		DestroyModel();
		Destroy(anitop);
		content.SetActive(false);
	}
	
	/// <summary>
	/// Set as UICardInfoPage.OnCardInfoPageLeave in OnWuCardBtnClick; rebuilds the title bar and
	/// the model, then shows content again.
	/// </summary>
	public void ShowUI()
	{
		SetupAniTop();
		SetupModel();
		content.SetActive(true);
	}
	
	private void OnRewardCardBtnClick()
	{
		if( !GameApp.Instance.SelfData.IsClickBtn )
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			
			GameObject btn = UIButton.current.gameObject;
			UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
			msgInfo.title = CommonData.Instance.TranslatedString(5110022);

			// The card shown comes from the CardButton under the clicked STBRewardItem, and its
			// intro text from CardAppearanceTable keyed by the card's InfoID.
			GameObject go = btn.GetComponent<STBRewardItem>().CardBtn;
			Card cd = go.GetComponent<CardButton>().QualityBtnCard;
			msgInfo.infomation = cd.Info.Name;

			string intro = null;
			intro = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[cd.InfoID].Introduction);
			UIMessageBox msg = UIMessageBox.ShowCardDetail(msgInfo, content.GetComponent<UIPanel>(), intro, cd.InfoID, new Action(()=>{}),new Action(()=>{}));
			msg.tweenObject.transform.localPosition = Vector3.zero;
			// Depth 99 draws the detail box above this page's panels.
			msg.gameObject.GetComponent<UIPanel>().depth = 99;
		}
	}
	
	private void OnWuCardBtnClick()
	{
		if( !GameApp.Instance.SelfData.IsClickBtn )
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			
			GameObject btn = UIButton.current.gameObject;
			GameObject go = btn.GetComponent<WuItem>().CardBtn;
			int infoId = btn.GetComponent<WuItem>().id;
			
			// The card info page is pushed first and this page is hidden one frame later through
			// CDaemon.CallAfterFrames.
			UICardInfoPage CardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
	
			CardInfoPage.OnCardInfoPageLeave = ShowUI;
	
			Game.Card cd = go.GetComponent<CardButton>().QualityBtnCard;
			
			int star = CommonData.Instance.CollectionDataTable.Data[infoId].STAR;
             
			int level = CommonData.Instance.CollectionDataTable.Data[infoId].LV;
			
			// The displayed card is given SurpassTimes of WakeupStarLimit + 10 and the level from
			// CollectionDataTable for the item's id.
			cd.SurpassTimes = GameApp.Instance.SelfData.WakeupStarLimit + 10;
            cd.Level = level;
			CardInfoPage.AtlasCardInfo(cd, false, false);

			CDaemon.CallAfterFrames(1, () =>
			{
				HideUI();
			});
		}
	}
	
	/// <summary>
	/// Forwards to GoToSTBContingentPage; src is not read.
	/// </summary>
	private void GoToBattle(GameObject src)
	{
		GoToSTBContingentPage();
	} 
	
	/// <summary>
	/// Called when no daily plays remain. When KfkingPlaymore is 1, purchases are offered until
	/// KingPlaymore is reached; at the cap a VIP upsell box is shown if a next VIP entry exists,
	/// otherwise a tip. With any other setting a plain notice is shown.
	/// </summary>
	private void ShowChallengeOverTimesMsg()
	{
		int playMore = Game.PlayerData.Instance.buyPvpchallenge[SpecialTimeBossChoicePage.ShowLevelGroup];
        VipEntry vipEntry = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
		if(GameSettings.Instance.KfkingPlaymore == 1)
		{
			if(playMore >= (CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].KingPlaymore))
	        {
		        if (vipEntry != null)
		        {
		            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
		                MainUIGeneral.FormatString(5000361), CommonData.Instance.TranslatedString(5000660),
		                                () => { Main.Instance.topFrame.BuyGoldMessage(); }, CommonData.Instance.TranslatedString(5000661), () => { });
		        }
		        else if(CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1] == null)
		        {
		            GameObject allTip = NGUITools.AddChild(gameObject, Resources.Load( "UILocal/Prefabs/AllTipLabel") as GameObject);
		            allTip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000368));
		        }
				return;
	        }
			
			// The price is entry playMore + 1 of the key's list. Example: 1 purchase made with a
			// cap of 3 shows price entry 2 and "1/3".
			UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), 
				string.Format(MainUIGeneral.FormatString(5000369), CommonData.Instance.MoreNumTable.GetMoreNumData(800001)[playMore+1], playMore + "/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].KingPlaymore),
				CommonData.Instance.TranslatedString(5000660), () => { SendKIngPlaymore(); }, CommonData.Instance.TranslatedString(5000661),()=>{});
		}
		else
		{
			UIMessageBoxInfo msgInfo = new UIMessageBoxInfo()
			{
				title = CommonData.Instance.TranslatedString(5000031),
				infomation = CommonData.Instance.TranslatedString(5120516),
				okString = CommonData.Instance.TranslatedString(5001259),
			};
			UIMessageBox.Show(msgInfo, PagePanel, ()=>{});
		}
	}
	
	/// <summary>
	/// Uses the same price entry as ShowChallengeOverTimesMsg; if the player's GoldCoin is below it
	/// a buy-gold box is shown and no request is sent.
	/// </summary>
	private void SendKIngPlaymore()
	{
		if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(MoreNumKey)[Game.PlayerData.Instance.buyPvpchallenge[SpecialTimeBossChoicePage.ShowLevelGroup]+1])
		{
		    UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001),
		                      () => { Main.Instance.topFrame.BuyGoldMessage(); }, CommonData.Instance.TranslatedString(5000661), () => { });
		    return;
		}

		GameApp.Instance.MsgHandler.GetKingPlaymore(SpecialTimeBossChoicePage.ShowLevelGroup, (msg) =>
		{
			Game.GetActPlaymoreMsg m = msg as Game.GetActPlaymoreMsg;
			if (m.ErrorCode == ErrorCode.None)
			{
				Main.Instance.topFrame.Refresh();
				// Recomputes the remaining count after a successful purchase; this path is only
				// reached for cleared levels, where SetChallengeTimes shows the count.
				SetChallengeTimes();
			}
			else
			{
				UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
				msgInfo.title = CommonData.Instance.TranslatedString(5000031);
				msgInfo.infomation = MainUIGeneral.FormatString(5001121);
				msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(msgInfo, PagePanel, (Action)null);
			}
		});
	}
	
	/// <summary>
	/// Levels are checked in blocks of ten: (choiceLevel - 1) % 10 is 0 for the first level of a
	/// block, which needs no earlier clear. Example: 301 gives 0 and goes straight on; 305 gives 4
	/// and needs 304 cleared.
	/// </summary>
	private void CheckFrontIsClear()
	{
		int levelPos = (SpecialTimeBossChoicePage.choiceLevel - 1) % 10;
		if(levelPos != 0)
		{
			if(!GameApp.Instance.SelfData.IsLevelClear(SpecialTimeBossChoicePage.choiceLevel - 1))
			{
				UIMessageBoxInfo msgInfo = new UIMessageBoxInfo()
			    {
					title = CommonData.Instance.TranslatedString(5000031),
			        infomation = CommonData.Instance.TranslatedString(5120519),
					okString = CommonData.Instance.TranslatedString(5001259),
				};
			
				UIMessageBox.Show(msgInfo, PagePanel, ()=>{});
			}
			else
			{
				// Recorded so SetupModel returns to this level when the page is built again.
				GoToBattleUseLevelClear = true;
				GoToSTBContingentPage();
			}
		}
		else
		{
			GoToBattleUseLevelClear = true;
			GoToSTBContingentPage();
		}
	}
	
	private void OnBtnClick ()
	{
		GameObject src = UIButton.current.gameObject;
		OnBtnClicked(src);
	}
	
	/// <summary>
	/// The challenge button checks the daily limit only for cleared levels, then CheckFrontIsClear
	/// decides. Arrows move ShowIndex and choiceLevel together, e.g. 303 with index 3 becomes 304
	/// with index 4. Any other source only triggers the refresh.
	/// </summary>
	private void OnBtnClicked (GameObject src)
	{
		if( !GameApp.Instance.SelfData.IsClickBtn )
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			if(src == challengeBtn)
			{
				if(IsLevelClear)
				{
					if(!_CheckLevelAmount())
                    {
                        ShowChallengeOverTimesMsg();
                        return;
                    }
					
					CheckFrontIsClear();
				}
				else
				{
					CheckFrontIsClear();
				}
			}
			else
			{
				if(src == nextArrow)
				{
					ShowIndex++;
					SpecialTimeBossChoicePage.choiceLevel++;
				}
				else if(src == preArrow)
				{
					ShowIndex--;
					SpecialTimeBossChoicePage.choiceLevel--;
				}
				StartCoroutine(ReShowData(0.25f));
			}
		}
	}
	
	/// <summary>
	/// Waits wt seconds, closes an open level info panel, then refreshes in the same order as
	/// SetupMain so IsLevelClear is updated before SetChallengeTimes.
	/// </summary>
	private IEnumerator ReShowData(float wt)
	{
		yield return new WaitForSeconds(wt);
		if( levelInfoContent != null )
			Destroy(levelInfoContent);
		
		ResetArrowStatus();
		ReSetInfo();
		ReSetStar();
		// Reload3DModel only re-enables the model camera; the shown model is not rebuilt here.
		Reload3DModel();
		BuildRewardItem();
		BuildWuItem();
		SetChallengeTimes();
	}
	
	private void OnQAInfoBtn()
	{
		if( !GameApp.Instance.SelfData.IsClickBtn )
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameObject btn = UIButton.current.gameObject;
			PageQAInfo pageQAInfo = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject).GetComponent<PageQAInfo>();
			string answer = string.Empty;
			
			answer = CommonData.Instance.TranslatedString(5120515);
			
			pageQAInfo.GetComponent<PageQAInfo>().ShowInfo(5000031, answer);
			// The help box is placed at z -600 in front of content.
			pageQAInfo.transform.localPosition = Vector3.back*600f;
		}
	}
	
	/// <summary>
	/// Builds the level info panel only when none is open. It grows from 0.01 to full scale over
	/// 0.2 seconds, gets a blur child and depth 45. The model camera and infoGO stay off until
	/// CloseInfoContent turns them back on.
	/// </summary>
	private void OnChoiceBtn()
	{
		if( levelInfoContent == null )
		{	
			
			levelInfoContent = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/LevelInfoPanel") as GameObject);
        	levelInfoContent.transform.localScale = Vector3.one*0.01f;
        	levelInfoContent.transform.localPosition = new Vector3(0,40,0);
			TweenScale.Begin(levelInfoContent, 0.2f, Vector3.one);
			NGUITools.AddChild(levelInfoContent).AddComponent<BlurObj>();
			levelInfoContent.GetComponent<LevelInfoPanel>().blurPanel.transform.localPosition = new Vector3(0,88f,-560f);
			levelInfoContent.GetComponent<UIPanel>().depth = 45;
			
			widgetLevelCollector = levelInfoContent.GetComponent<WidgetsCollector>();
			
			// Must run before SetuplevelInfoCloseBtn, which uses the levelInfoCloseBtn it sets.
			MergewidgetLevelCollector();
			SetuplevelInfoCloseBtn();
			Main.Instance.topFrame.modelCamera.enabled = false;
			infoGO.SetActive(false);			
		}
		
	}
	
	private void SetuplevelInfoCloseBtn()
	{
		levelInfoCloseBtn.onClick.Clear();
		EventDelegate.Add(levelInfoCloseBtn.onClick, ActionCloseInfoContent);		
	}
	
	private void ActionCloseInfoContent()
	{
		if( !GameApp.Instance.SelfData.IsClickBtn )
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			CloseInfoContent();
		}
	}
	
	/// <summary>
	/// Reverses what OnChoiceBtn turned off: the model camera and the swipe area.
	/// </summary>
	private void CloseInfoContent()
	{
		if( levelInfoContent != null )
			Destroy(levelInfoContent);
		
		Main.Instance.topFrame.modelCamera.enabled = true;
		infoGO.SetActive(true);
	}
	
	private void MergewidgetLevelCollector()
	{
		// Index 0 of the panel's collector is its close button.
		levelInfoCloseBtn = widgetLevelCollector? (widgetLevelCollector.collects[0] as GameObject).GetComponent<UIButton>() : null;
		
		levelInfoPanel = widgetLevelCollector.gameObject.GetComponent<LevelInfoPanel>();
		levelInfoPanel.m_EventLevelButtonClick = OnPanelLevelButtonClick;
		levelInfoPanel.SetUpForSTB(SpecialTimeBossChoicePage.ShowLevelGroup);
	}
	
	/// <summary>
	/// level is zero-based within the group. Example: group 3 and level 4 give choiceLevel 305 and
	/// ShowIndex 5; the info panel is closed by ReShowData.
	/// </summary>
	private void OnPanelLevelButtonClick(int level)
	{
		SpecialTimeBossChoicePage.choiceLevel = SpecialTimeBossChoicePage.ShowLevelGroup*100 + (level+1);
		ShowIndex = level+1;
		StartCoroutine(ReShowData(0.25f));
	}
	
	private void GoToSTBContingentPage()
	{
		CourseManager.Instance.NextStepForSendMessage();
		GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
		// The 0.3 second delay lets the sound play; the method is called by name.
		Invoke("OnLeaveToSTBContingentPage", 0.3f);
	}
	
	private void OnLeaveToSTBContingentPage()
	{
		FakeHiding();
		CleanUp();
        // Recorded after CleanUp so SetupModel can compare it with choiceLevel on return.
        GoToBattleLevelId = SpecialTimeBossChoicePage.choiceLevel;
		manager.PushPage("STBContingentPage");
	}
	
	/// <summary>
	/// The next arrow shows while ShowIndex is below 6 and the previous arrow hides only at exactly
	/// 1. Example: index 6 hides next, index 1 hides previous.
	/// </summary>
	private void ResetArrowStatus()
	{
		if(ShowIndex < 6)
		{
			nextArrow.SetActive(true);
		}
		else
		{
			nextArrow.SetActive(false);
		}
		
		if(ShowIndex == 1)
		{
			preArrow.SetActive(false);
		}
		else
		{
			preArrow.SetActive(true);
		}
		
		if(GameApp.Instance.SelfData.IsLevelClear(SpecialTimeBossChoicePage.choiceLevel))
		{
			IsLevelClear = true;
			challengeBtnLabel.text = CommonData.Instance.TranslatedString(5120508);
			clear.SetActive(true);
		}
		else
		{
			IsLevelClear = false;
			challengeBtnLabel.text = CommonData.Instance.TranslatedString(5120518);
			clear.SetActive(false);
		}
		
		nextArrow.GetComponent<BoxCollider>().enabled = true;
		preArrow.GetComponent<BoxCollider>().enabled = true;
	}
	
	/// <summary>
	/// Hides content at once because Destroy in CleanUp only takes effect at the end of the frame.
	/// </summary>
	private void FakeHiding()
	{
		if( content != null )
			content.SetActive(false);
	}
	
	private void UnFakeHiding()
	{
		if( content != null )
			content.SetActive(true);
	}
	
	/// <summary>
	/// Null entries (already destroyed objects) are skipped; the list itself is not emptied, so
	/// callers clear it.
	/// </summary>
	private void DestroyItem(List<GameObject> gList)
	{
		if(gList != null && gList.Count > 0)
		{
			foreach(GameObject go in gList)
			{
				if(go != null)
				{
					UnityEngine.Object.Destroy(go);
				}
			}
		}
	}
	
	/// <summary>
	/// panel is not destroyed here; Hide does that with DestroyImmediate.
	/// </summary>
	private void CleanUp()
	{
		DestroyModel();
		DestroyItem(rewardList);
		DestroyItem(wuList);
		if(anitop)
		{
			Destroy(anitop);
		}

		if(content)
		{
			Destroy(content);
		}
	}
	
	private void Start () 
	{
		
	}

	private void Update () {
		
	}
	
	/// <summary>
	/// Found on, or added to, topframe's page panel by SetupModel and reused afterwards.
	/// </summary>
	public ModelLoad modelload;
	/// <summary>
	/// Label object with a 300 by 450 collider that acts as the swipe area for turning the model;
	/// created once in Set3DModel.
	/// </summary>
	private GameObject infoGO;
	private GameObject model;
	
	/// <summary>
	/// Picks choiceLevel from the number of cleared levels in the group. Example: group 3 with 2
	/// cleared gives 303, with all 6 cleared 306. After a battle the played level is used instead,
	/// unless its hundreds part differs from choiceLevel's.
	/// </summary>
	private void SetupModel()
	{
		if(modelload == null)
		{
			modelload = topframe.PagePanel.gameObject.GetComponent<ModelLoad>();
			if (modelload == null)
			{
				modelload = topframe.PagePanel.gameObject.AddComponent<ModelLoad>();
			}
		}
		DestroyModel();
		int index = GetShowIndexUseClear();
		if(index != 6)
		{
			if(GoToBattleUseLevelClear)
			{
				if((SpecialTimeBossChoicePage.choiceLevel/100 != GoToBattleLevelId/100))
				{
					SpecialTimeBossChoicePage.choiceLevel = SpecialTimeBossChoicePage.ShowLevelGroup*100 + (index+1);
				}
				else
				{
					SpecialTimeBossChoicePage.choiceLevel = GoToBattleLevelId;
				}
			}
			else
			{
				SpecialTimeBossChoicePage.choiceLevel = SpecialTimeBossChoicePage.ShowLevelGroup*100 + (index+1);
			}
		}
		else
		{
			SpecialTimeBossChoicePage.choiceLevel = SpecialTimeBossChoicePage.ShowLevelGroup*100 + index;
		}
		GoToBattleUseLevelClear = false;
		// ShowIndex is the remainder of choiceLevel divided by 100.
		// Example: group 3 and level 305 give 305 % 100 = 5.
		ShowIndex = SpecialTimeBossChoicePage.choiceLevel % 100;
		// The model is loaded 0.35 seconds later, while choiceLevel and ShowIndex are set now.
		StartCoroutine(Set3DModel(0.35f));
	}
	
	/// <summary>
	/// Counts cleared levels over all table groups of type SRBBattleType, camp 0 and id
	/// ShowLevelGroup; returns 0 when none match.
	/// </summary>
	private int GetShowIndexUseClear()
	{
		int clearCnt = 0;
		
		foreach(LevelGroupInfo info in CommonData.Instance.LevelGroupTable.Data.Values)
		{
			if (info.Type == SRBBattleType && info.m_Camp == 0 && info.m_ID == SpecialTimeBossChoicePage.ShowLevelGroup)
			{
				foreach (LevelInfo li in info.m_Levels)
				{
					if(GameApp.Instance.SelfData.IsLevelClear(li.m_ID))
					{
						clearCnt++;
					}
				}
			}
		}
		
		return clearCnt;
	}
	
	/// <summary>
	/// The swipe area is created before the wait so it exists even if this coroutine is stopped.
	/// The model itself comes from ShowModelID, not from choiceLevel.
	/// </summary>
	private IEnumerator Set3DModel(float wt)
	{
		if (infoGO == null)
		{
			infoGO = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/PCNameLabel") as GameObject);
			infoGO.transform.localPosition = new Vector3(-258, -150, 0);
			infoGO.AddComponent<BoxCollider>();
            infoGO.GetComponent<BoxCollider>().center = new Vector3(0, 120, 0);
            infoGO.GetComponent<BoxCollider>().size = new Vector3(300, 450, 1);
			UILabel lable = infoGO.GetComponentInChildren<UILabel>();
			lable.enabled = false;
		}
		
		yield return new WaitForSeconds(wt);
		
		Game.Card modelCard = MainUIGeneral.GenerateDefaultCard(SpecialTimeBossChoicePage.ShowModelID, false);
		AnimationHandler.AnimeID[] animationFilter = new AnimationHandler.AnimeID[] { AnimationHandler.AnimeID.WAIT, AnimationHandler.AnimeID.SKILL, AnimationHandler.AnimeID.SKILL2, AnimationHandler.AnimeID.SKILL_CATCH};
		UICharacter.Create(modelCard.Info.ID, animationFilter, delegate(UICharacter uiCharacter)
		{
			// A model left from an earlier request is destroyed so only one stays on screen.
			if (model != null)
            {
                DestroyImmediate(model);
            }
            uiCharacter.Pose(true);
            model = uiCharacter.gameObject;
            // modelPos is projected to the screen through the GUI camera, then back into the world
            // through the model camera, so the model lines up with that widget.
            Vector3 pos = Main.Instance.topFrame.GUI_Camera.WorldToScreenPoint(new Vector3(modelPos.transform.position.x, modelPos.transform.position.y, -1.4f));
            Vector3 newpos = Main.Instance.topFrame.modelCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, Mathf.Abs(pos.z)));
            model.transform.localPosition = new Vector3(newpos.x, newpos.y, -0.7f);
            model.transform.localEulerAngles = new Vector3(0, modelCard.Info.m_Angle + 180, 0);
            model.transform.localScale = new Vector3(0.83f, 0.83f, 0.83f);
            if (infoGO.GetComponent<SpinWithSwipe>() != null)
                infoGO.GetComponent<SpinWithSwipe>().target = model.transform;
            else
                infoGO.AddComponent<SpinWithSwipe>().target = model.transform;
        }, true);
		// These two lines run right after the Create call, not inside its callback.
		infoGO.layer = LayerMask.NameToLayer("PCName");
		topframe.bDestoryMainPageModel = false;
	}
	
	/// <summary>
	/// Only turns the model camera back on, which OnChoiceBtn may have turned off.
	/// </summary>
	private void Reload3DModel()
	{
		Main.Instance.topFrame.modelCamera.enabled = true;
	}
}
