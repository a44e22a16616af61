/*
 * Drives a selection screen for time-limited boss events, and also holds a small card-display
 * component. On Show the page builds its widgets and requests boss event data from the server.
 * When the reply arrives, the page filters it into the level groups that are open now, and the
 * persisted ShowIndex picks one group whose 3D model, tip text and countdown are shown. Arrow
 * buttons move ShowIndex through the open groups and rebuild the info, countdown and model. The
 * challenge button or a level pick stores the chosen level and pushes the boss main page.
 * Selection state lives in static PlayerPrefs-backed properties keyed by account ID, so it
 * outlasts the page; CleanUp stops the countdown and destroys the model and created widgets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows one card, built from an info ID, as a non-clickable card button under this object.
/// </summary>
public class STBRewardItem : MonoBehaviour
{
	public GameObject CardButtonPref=null;
	public GameObject CardBtn=null;
	public GameObject parent=null;
	/// <summary>
	/// Card generated from the id passed to SetItem; it stays null until SetItem runs with a prefab
	/// set.
	/// </summary>
	public Game.Card getCard;
    public int id;
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
    /// <summary>
    /// Nothing happens when CardButtonPref is null. Each call adds a new child instance without
    /// removing an earlier one. The button's BoxCollider is disabled, so the card takes no clicks
    /// until something enables it again.
    /// </summary>
    public void SetItem(int infoID)
    {
        id = infoID;
        if(CardButtonPref!=null)
        {
            GameObject temp = NGUITools.AddChild(this.gameObject,CardButtonPref);
            CardBtn = temp;
            temp.transform.localPosition = Vector3.zero;
            if(CardBtn != null)
            {
                CardButton TSize = CardBtn.GetComponent<CardButton>();
                getCard = MainUIGeneral.GenerateDefaultCard(infoID);
                TSize.GetComponent<CardButton>().QualityBtnCard = getCard;
                TSize.GetComponent<BoxCollider>().enabled = false;
                TSize.ShowAtlasCardButton(getCard,true);
            }
        }
    }

    /// <summary>
    /// Passes parent and the method name "OnCardBtnClick" to the card button's
    /// ChangeCardButtonMessage. It does nothing before SetItem has created the button, so call it
    /// after SetItem and after parent is set.
    /// </summary>
    public void RunChangeCardBtnMessage()
    {
        if(CardBtn !=null)
        {
            CardBtn.GetComponent<CardButton>().ChangeCardButtonMessage(parent,"OnCardBtnClick");
        }
    }
}

/// <summary>
/// Page that shows the open boss level groups one at a time and leads to the boss main page or a
/// level info overlay.
/// </summary>
public class SpecialTimeBossChoicePage : UIPageManager.UIPage
{
	/// <summary>
	/// Returned by Name, so the page manager identifies this page by this string.
	/// </summary>
	private string					catagory		= "SpecialTimeBossChoicePage";
	private TopFrame				topframe		= null;
	private UIPageManager			manager			= null;
	private WidgetsCollector		widgetCollector	= null;
	private GameObject				panel			= null;
	private GameObject				content			= null;
	private UIPageManager.UIPage	targetPage		= null;
	/// <summary>
	/// KingData for the shown group, which drives the countdown label; it is set back to null
	/// whenever the group changes or the page cleans up.
	/// </summary>
	private	KingData				targetData		= null;

    public	ModelLoad				modelload		= null;
    private GameObject				infoGO			= null;
	private GameObject              openTimesGO     = null;
    private GameObject				model			= null;
	private GameObject				levelInfoContent= null;
	private WidgetsCollector		widgetLevelCollector= null;
	private LevelInfoPanel			levelInfoPanel	= null;
	private UIButton				levelInfoCloseBtn	= null;
	private UIButton				closeBtn		= null;
    private UILabel					title			= null;
    private GameObject				challengeBtn	= null;		
    private UISprite				modelBG			= null;
    private GameObject              arrowPanel		= null;
    private GameObject				nextArrow		= null;
    private GameObject				preArrow		= null;
    private UILabel					openTimes		= null;
	private UISprite                BG				= null;				//  底圖
	private GameObject				modelPos		= null;				//	Model的定位位置
    private	GameObject				modelBox		= null;				//	拖曳模型的BG
    private bool					isDragging		= false;			//	Model是否正在拖曳中
	/// <summary>
	/// Lets the stop-activity message box appear once. It is cleared when the box shows and set
	/// back to true by CleanUp, so stop callbacks from several KingData items raise only one box.
	/// </summary>
	private bool                    CanShowActivityMsg = true;
	/// <summary>
	/// Level group IDs open right now, filled by King.CheckCanOpenTimeUseMsgData; ShowIndex indexes
	/// into this list.
	/// </summary>
	private List<int>				OpenTimeLevelGroupList = new List<int>();
	/// <summary>
	/// Maps an open level group ID to its KingData, looked up whenever a countdown starts.
	/// </summary>
	private Dictionary<int, KingData>	OpenTimeDic = new Dictionary<int, KingData>();
	public static Game.Card	modelCard=null;
	/// <summary>
	/// When true at setup, the page opens the level info overlay instead of the model view;
	/// GotoMainPage sets it back to false.
	/// </summary>
	public static	bool	IsShowLevelInfo = false;
    /// <summary>
    /// Static, so every instance shares the last server reply; it is cleared and refilled on each
    /// successful reply.
    /// </summary>
    public static List<KingData> kingList = new List<KingData>();
    

	
	//---------------------------------------------------------//
	//	PageManager
	//---------------------------------------------------------//
	public override string Name
	{
		get
		{
			return catagory;
		}
	}
	
	public override UIPanel PagePanel
	{
		get
		{
			// Only valid after SetupUIWidgets has created panel; Hide sets panel to null.
			return panel.GetComponent<UIPanel>();
		}
	}
	
	//---------------------------------------------------------//
	//	頁面
	//---------------------------------------------------------//
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	public override void Hide()
	{		
        // CleanUp stops the countdown and destroys the created objects first; the panel itself is
        // then destroyed at once, so the next Show builds a new one.
        CleanUp();
        DestroyImmediate(panel);
        panel = null;
	}

	public override void Show(UIPageManager.UIPage p)
	{
		Pvp.type = Pvp.PvpType.None;
    
	    //  TopFrame
	    topframe = Main.Instance.topFrame;
		if (Main.Instance.topFrame)
		{
			topframe.PushTopObj();
			TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3((Main.Instance.GetGameeScreenSize().x / 2f - 888f) - 17f , Main.Instance.GetGameeScreenSize().y / 2f + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
			TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2f + 120f, 0));
            
            // Switches from the info model camera to the model camera, because Set3DModel
            // positions the boss model in the model camera's space.
            Main.Instance.topFrame.infomodelcamera.enabled = false;
            Main.Instance.topFrame.modelCamera.enabled = true;
            Main.Instance.topFrame.modelCamera.gameObject.transform.localPosition = new Vector3(0f, -.15f, -1.65f);
		}

		//	self
		targetPage = p;
		// Widgets are built before the request goes out, so the reply handler can fill in labels
		// and arrows that already exist.
		SetupUIWidgets(p.PagePanel.gameObject);

        // The rest of the setup waits for the reply, which arrives in OnGetKingBeFallData.
        StartCoroutine(GetKingBeFallData(0));

	}
	
	//--------------------------------------------------------//
	//	UI Setting
	//--------------------------------------------------------//
	private void SetupUIWidgets(GameObject parent)
	{
        // Reuses the panel from an earlier Show while it is still alive.
        if (panel != null)
        {
            panel.SetActive(true);
        }
        else
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "SpecialTimeBossChoicePanel";
            panel.AddComponent<UIPanel>();
            // The content copies this depth of 6, and the level info overlay uses 9 so it draws
            // above.
            PagePanel.depth = 6;
        }
        //	Content
        if (content == null)
        {
            // Content is parented to the top frame's panel rather than to panel, and it tweens
            // from 1 percent to full scale over 0.2 seconds.
            content = NGUITools.AddChild(topframe.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/SpecialTimeBossChoiceContent") as GameObject);
            content.layer = LayerMask.NameToLayer("GUI");
            content.transform.localScale = Vector3.one * 0.01f;
            TweenScale.Begin(content, 0.2f, Vector3.one);
            NGUITools.AddChild(content).AddComponent<BlurObj>();
            content.GetComponent<UIPanel>().depth = PagePanel.depth;

            widgetCollector = content.GetComponent<WidgetsCollector>();
            // Fills the widget fields; SetupCloseBtn, SetupInfo and SetupArrow dereference them,
            // so this call must come first.
            MergewidgetCollector();

            SetupCloseBtn();
            //	Info
            SetupInfo();

            SetupArrow();

			// In level info mode the navigation buttons are hidden and the overlay opens straight
			// away.
			if (IsShowLevelInfo)
			{
				preArrow.SetActive(false);
				nextArrow.SetActive(false);
				challengeBtn.SetActive(false);
				ShowLevelInfoPage();
			}
        }
	}

    /// <summary>
    /// Runs only after a successful reply with at least one open group, so
    /// OpenTimeLevelGroupList[ShowIndex] is in range here.
    /// </summary>
    private void ShowUIProcess()
    {
        //	Model
        if (!IsShowLevelInfo)
        {
            // SetupModel starts Set3DModel with a zero wait, and a coroutine runs up to its first
            // yield inside StartCoroutine, so infoGO exists before ResetInfo below reads its
            // label.
            SetupModel();
            ResetArrowStatus();
        }
        //	RefreshTime
        ResetInfo();
        
        SetupBtn(challengeBtn, CommonData.Instance.TranslatedString(5120509));
    }

	private void SetupInfo()
	{
		title.text = CommonData.Instance.TranslatedString(5120500);
	}

    /// <summary>
    /// Takes the first level of the shown group, reads that level's name value, and uses it as the
    /// key into the tip table; the tip text goes into infoGO's label.
    /// </summary>
    private void ResetInfo()
    {
		int groupID = OpenTimeLevelGroupList[ShowIndex];
		
		// Level IDs are group * 100 plus a level number counted from 1, so group 3 gives 301 here.
		int level = groupID * 100 + 1;
						
		int nameStr = CommonData.Instance.KingSettingDataTable.Data[level].name;
		
		UILabel tipUILabel = infoGO.GetComponentInChildren<UILabel>();
		
		tipUILabel.text = CommonData.Instance.KingSettingTIPDataTable.Data[nameStr].Hero_tip;
    }

	private void SetupArrow()
	{
		// Both arrows start hidden; ResetArrowStatus shows them once the open groups are known.
		nextArrow.SetActive(false);
		preArrow.SetActive(false);
		
		SetupBtn(nextArrow, "Next");
		SetupBtn(preArrow, "Pre");
	}

	/// <summary>
	/// Selects the KingData for the current group, then starts the countdown. The string form of
	/// StartCoroutine is used so that StopCoroutine("TimeCoolDown") can stop it.
	/// </summary>
	private void RunTimeCoolDown()
	{	
		GetOpenTimeKingData();
		StartCoroutine("TimeCoolDown");
	}

	/// <summary>
	/// Refreshes the countdown label once a second until targetData.stop becomes true. An exception
	/// from SetOpenTime ends the loop, and with no target data the coroutine ends at once.
	/// </summary>
	IEnumerator TimeCoolDown()
	{
		if(targetData != null)
		{
			do
			{
				try
				{
					SetOpenTime();
				}
				catch
				{
					break;
				}
				
				yield return new WaitForSeconds(1f);
			}
			while(targetData.stop == false);
		}
	}
	
	private void GetOpenTimeKingData()
	{
		// Stops any running countdown before targetData changes, so the old loop stops writing the
		// label.
		StopCoroutine("TimeCoolDown");
		
		targetData = null;
		// targetData stays null when the list is empty or the group has no entry in OpenTimeDic.
		if(OpenTimeLevelGroupList != null && OpenTimeLevelGroupList.Count > 0 && ShowIndex <= OpenTimeLevelGroupList.Count)
		{
			int targetLevelGroup = OpenTimeLevelGroupList[ShowIndex];
			if(OpenTimeDic.ContainsKey(targetLevelGroup))
			{
				targetData = OpenTimeDic[targetLevelGroup];
			}
		}
	}
	
	private void SetOpenTime()
	{
		if(targetData != null && openTimes != null)
		{
			// SetDiffTime is given the label to write the remaining time into.
			targetData.SetDiffTime(openTimes);
		}
	}
    /// <summary>
    /// Reuses or adds one ModelLoad on the top frame's panel and removes the main page model
    /// through it. It then restarts the countdown and loads this group's boss model.
    /// </summary>
    private void SetupModel()
    {
        //	Model
        if (modelload == null)
        {
            modelload = topframe.PagePanel.gameObject.GetComponent<ModelLoad>();
            if (modelload==null)
            {
                modelload = topframe.PagePanel.gameObject.AddComponent<ModelLoad>();
            }
        }
        topframe.bDestoryMainPageModel = true;
        modelload.DestoryModel();

        //    倒數時間
        RunTimeCoolDown();

        StartCoroutine(Set3DModel(0));
    }

	/// <summary>
	/// Returns null when no groups are open; otherwise stores the first level's model ID in
	/// ShowModelID and builds a default card from it.
	/// </summary>
	private Game.Card FindShowModelUseLevelGroupData()
	{
		Game.Card infoCard = null;
		if(OpenTimeLevelGroupList != null && OpenTimeLevelGroupList.Count > 0)
		{
			int groupID = OpenTimeLevelGroupList[ShowIndex];
			int level = groupID * 100 + 1;
			ShowModelID = CommonData.Instance.KingSettingDataTable.Data[level].modelName;
			infoCard = MainUIGeneral.GenerateDefaultCard(ShowModelID);
		}
		return infoCard;
	}
	
	/// <summary>
	/// The first call creates two labels on panel. infoGO gets a 300 by 300 collider that later
	/// takes swipes to spin the model, and openTimesGO holds the countdown. After wt seconds the
	/// current group's model loads, or the stop message shows when there is none.
	/// </summary>
	IEnumerator Set3DModel(float wt)
	{
		if (infoGO == null)
		{
			infoGO = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/PCNameLabel") as GameObject);
			infoGO.transform.localPosition = new Vector3(0, -150, 0);

			infoGO.AddComponent<BoxCollider>();
			infoGO.GetComponent<BoxCollider>().center = new Vector3(0, 150, 0);
			infoGO.GetComponent<BoxCollider>().size = new Vector3(300, 300, 1);
			
			UILabel lable = infoGO.GetComponentInChildren<UILabel>();

			lable.fontSize = 28;
			lable.gradientBottom = new Color(1, 174f/255f, 0);
			lable.applyGradient = true;

			openTimesGO = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/PCNameLabel") as GameObject);
			openTimesGO.transform.localPosition = new Vector3(0, 183, 0);
			openTimes = openTimesGO.GetComponentInChildren<UILabel>();
			openTimes.fontSize = 24;
			openTimes.text = string.Empty;
		}		
		// Reload3DModel passes 0.25 seconds here and SetupModel passes 0.
		yield return new WaitForSeconds(wt);

		modelCard = FindShowModelUseLevelGroupData();
		if (modelCard!=null)
		{
            AnimationHandler.AnimeID[] animationFilter = new AnimationHandler.AnimeID[] {
            AnimationHandler.AnimeID.WAIT,
            AnimationHandler.AnimeID.SKILL,
            AnimationHandler.AnimeID.SKILL2,
            AnimationHandler.AnimeID.SKILL_CATCH,
        };
            
            // The callback runs when the character is ready, and it destroys the model from an
            // earlier load before taking the new one.
            UICharacter.Create(modelCard.Info.ID, animationFilter, uiCharacter =>
            {
            if (model != null)
                DestroyImmediate(model);
            
            uiCharacter.Pose(true);
           
            model = uiCharacter.gameObject;
            // Projects modelPos from the GUI camera to the screen and back into the model camera's
            // world, using Mathf.Abs to give a positive depth. Only x is kept; y, z, rotation and
            // scale are fixed values.
            Vector3 screenPos = Main.Instance.topFrame.GUI_Camera.WorldToScreenPoint(modelPos.transform.position);
            Vector3 posModify = Main.Instance.topFrame.modelCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, Mathf.Abs(screenPos.z)));
            model.transform.localPosition = new Vector3(posModify.x, -0.365f, -0.7f);
            model.transform.localEulerAngles = new Vector3(0, modelCard.Info.m_Angle + 180f, 0);
            model.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            // The same SpinWithSwipe on infoGO is reused across reloads and pointed at the new
            // model.
            if(infoGO.GetComponent<SpinWithSwipe>()!=null)
            {
                infoGO.GetComponent<SpinWithSwipe>().target = model.transform;
            }
            else
            {
                infoGO.AddComponent<SpinWithSwipe>().target = model.transform;
            }
        }, true);
            
            
            infoGO.gameObject.layer = LayerMask.NameToLayer("PCName");
			openTimesGO.gameObject.layer = LayerMask.NameToLayer("PCName");
		}
		else
		{
			ShowStopActivityMsg();
		}
    }

    /// <summary>
    /// All buttons share OnBtnClick, which tells them apart by the clicked object.
    /// </summary>
    private void SetupBtn(GameObject button, string text)
    {
        MainUIGeneral.SetupBtn(button, new EventDelegate.Callback(OnBtnClick), text);
    }

    private void SetupCloseBtn()
    {
        // Clearing first keeps a single BackBtnClick registered.
        closeBtn.onClick.Clear();
        EventDelegate.Add(closeBtn.onClick, new EventDelegate.Callback(BackBtnClick));
    }

    /// <summary>
    /// Next shows while a later group exists, and Pre shows while ShowIndex is above 0. With 3 open
    /// groups, index 0 shows only Next, index 1 shows both and index 2 shows only Pre.
    /// </summary>
    private void ResetArrowStatus()
    {
        if (ShowIndex < OpenTimeLevelGroupList.Count - 1)
        {
            nextArrow.SetActive(true);
        }
        else
        {
            nextArrow.SetActive(false);        
        }

        if (ShowIndex == 0)
        {
            preArrow.SetActive(false);        
        }
        else
        {
            preArrow.SetActive(true);
        }
    }
    
    /// <summary>
    /// This does not restart the countdown; OnBtnClicked calls RunTimeCoolDown itself just before.
    /// </summary>
    private void Reload3DModel()
    {
        topframe.bDestoryMainPageModel = true;
        modelload.DestoryModel();
        StartCoroutine(Set3DModel(0.25f));
    }


    //按鈕事件連結
    private void OnBtnClick()
    {
        GameObject src = UIButton.current.gameObject;
        OnBtnClicked(src);
    }

    private void OnBtnClicked(GameObject src)
    {
		// The shared IsClickBtn flag drops clicks while it is true; it is set here and
		// Main.Instance.BtnClickCD is called.
		if(Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

			if(src == challengeBtn)
			{
				// Storing 0 makes the choiceLevel getter return the group's first level.
				choiceLevel = 0;
				GoToSpecialTimeBossMainPage();
			}
			else
			{		
				if(src == nextArrow)
				{
					// The arrows are only active when the move stays inside the list, as set by
					// ResetArrowStatus, and ShowIndex is persisted per account.
					ShowIndex ++;
				}
				else if(src == preArrow)
				{
					ShowIndex --;
				}

				//	顯示資訊
				ResetInfo();
				//	箭頭顯示判斷
				ResetArrowStatus();
				//	倒數計秒
				RunTimeCoolDown();
				//	3DModel讀取								
				Reload3DModel();
			}
        }
    }
    
    private void BackBtnClick()
    {
		if(Game.GameApp.Instance.SelfData.IsClickBtn == false)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
        
			ToMainPage();
		}
    }
    
    private void ToMainPage()
    {
        CourseManager.Instance.NextStepForSendMessage();
        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);      
		// Invoke calls by method name after 0.3 seconds, so renaming OnLeaveToMainPage breaks this
		// call.
		Invoke("OnLeaveToMainPage", .3f);
    }

	private void GoToSpecialTimeBossMainPage()
	{
        CourseManager.Instance.NextStepForSendMessage();
        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
		Invoke("OnLeaveToSTBMainPage", 0f);
	}

    void OnLeaveToMainPage()
    {
        // Hides and cleans up the page; the page switch follows after 0.25 seconds.
        FakeHiding();
        CleanUp();
        TweenScale.Begin(content, 0.25f, Vector3.zero);

        StartCoroutine(GotoMainPage(0.25f));
    }
    
    IEnumerator GotoMainPage(float wt)
    {
		// Reset before the wait, so a later visit starts at the first group in model view.
		ShowIndex = 0;
		IsShowLevelInfo = false;

        yield return new WaitForSeconds(wt);

        // Pops back when the previous page is DropGuidePage; otherwise clears the stack down to
        // index 0 and pushes MainPage.
        if (manager.GetPrePage().Name == "DropGuidePage")
        {
            manager.PopPage();
        }
		else
		{
			manager.PopPagesTo(0);
        	manager.PushPage("MainPage");;				
		}
    }

    void OnLeaveToSTBMainPage()
    {
        FakeHiding();
        CleanUp();

		// Saved for the boss main page, which reads it through the static ShowLevelGroup; CleanUp
		// does not touch the list, so it is still filled here.
		ShowLevelGroup = OpenTimeLevelGroupList[ShowIndex];

        StartCoroutine(GoToSTBMainPage(0.25f));
    }
    
    IEnumerator GoToSTBMainPage(float wt)
    {
        yield return new WaitForSeconds(wt);
		manager.PushPage("SpecialTimeBossMainPage");;				
    }

	private void GoToLevelInfoPage()
	{
	    CourseManager.Instance.NextStepForSendMessage();
	    GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
	    Invoke("OnLeaveToLevelInfoPage", .3f);
	}

	/// <summary>
	/// Switches in place to the level info overlay by hiding navigation, removing the model and
	/// opening the overlay.
	/// </summary>
	private void GoToShowInfoContent()
	{
		preArrow.SetActive(false);
		nextArrow.SetActive(false);
		challengeBtn.SetActive(false);

		DestroyModel();

		ShowLevelInfoPage();
	}

	/// <summary>
	/// Builds the overlay once under panel, scaled in the same way as content, or reactivates an
	/// existing one.
	/// </summary>
	private void ShowLevelInfoPage()
	{
		if(levelInfoContent == null)
		{
			levelInfoContent = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/LevelInfoPanel") as GameObject);
			levelInfoContent.transform.localScale = Vector3.one * 0.01f;
			TweenScale.Begin(levelInfoContent, 0.2f, Vector3.one);
			NGUITools.AddChild(levelInfoContent).AddComponent<BlurObj>();
			levelInfoContent.GetComponent<UIPanel>().depth = 9;

			widgetLevelCollector = levelInfoContent.GetComponent<WidgetsCollector>();
			MergewidgetLevelCollector();

            SetuplevelInfoCloseBtn();

		}
		else
		{
			levelInfoContent.SetActive(true);
		}
	}

	private void SetuplevelInfoCloseBtn()
	{
        levelInfoCloseBtn.onClick.Clear();
		EventDelegate.Add(levelInfoCloseBtn.onClick, new EventDelegate.Callback(ActionCloseInfoContent));
	}

	private void ActionCloseInfoContent()
	{
		if(Game.GameApp.Instance.SelfData.IsClickBtn == false)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			
			CloseInfoContent();
		}
	}

	/// <summary>
	/// Reverses GoToShowInfoContent: removes the overlay, restores the challenge button, then
	/// reloads the model and arrow states.
	/// </summary>
	private void CloseInfoContent()
	{
		if(levelInfoContent != null)
		{
			Destroy(levelInfoContent);
		}
		
		challengeBtn.SetActive(true);

		SetupModel();
		ResetArrowStatus();
	}

    private void MergewidgetLevelCollector()
    {
		// Entry 0 of the overlay's collector must be its close button.
		levelInfoCloseBtn = widgetLevelCollector ? (widgetLevelCollector.collects[0] as GameObject).GetComponent<UIButton>() : null;
		levelInfoPanel = widgetLevelCollector.gameObject.GetComponent<LevelInfoPanel>();
        levelInfoPanel.m_EventLevelButtonClick = new LevelInfoPanel.EventLevelButtonClick(OnPanelLevelButtonClick);

		// The panel is set up for the group stored in ShowLevelGroup by OnGetKingBeFallData.
		levelInfoPanel.SetUpForSTB(ShowLevelGroup);
    }

    /// <summary>
    /// level is a zero-based index within the group, so group 3 with level 2 gives 3 * 100 + 3 =
    /// 303.
    /// </summary>
    void OnPanelLevelButtonClick(int level)
    {
		choiceLevel = (ShowLevelGroup * 100) + (level + 1);
		GoToSpecialTimeBossMainPage();
    }
    
    void OnLeaveToLevelInfoPage()
    {
		Invoke("FakeHiding", .3f);
        CleanUp();

        StartCoroutine(GoToLevelInfoPage(0.1f));
    }
    
    IEnumerator GoToLevelInfoPage(float wt)
    {
        yield return new WaitForSeconds(wt);
        // useTween is set before PushPage creates the page.
        LevelInfoPage.useTween = false;
        LevelInfoPage levelInfoPage = (manager.PushPage("LevelInfoPage") as LevelInfoPage);
        levelInfoPage.m_EventPanelLevelButtonClick = new LevelInfoPage.EventPanelLevelButtonClick(OnLevelInfoPageButtonClick);

		ShowLevelGroup = OpenTimeLevelGroupList[ShowIndex];
		levelInfoPage.SetUpForSTB(OpenTimeLevelGroupList[ShowIndex]);
    }

	/// <summary>
	/// Stored per account in PlayerPrefs. A stored 0 means no choice and yields the group's first
	/// level, so group 5 gives 501.
	/// </summary>
	public static int choiceLevel
	{
		get
		{
			int layer = PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "_" + "STBChoiceLevel", 0);
			if(layer == 0)
			{
				return (ShowLevelGroup * 100) + 1;
			}
			return layer; 
		}
		set
		{
			PlayerPrefs.SetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "_" + "STBChoiceLevel", value);
		}
	}
	
	/// <summary>
	/// Per-account PlayerPrefs value with default 0; OnGetKingBeFallData resets it to 0 when it
	/// points past the open list.
	/// </summary>
	public static int ShowIndex
	{
		get
		{
			return PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "_" + "STBShowIndex", 0);
		}
		set
		{
			PlayerPrefs.SetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "_" + "STBShowIndex", value);
		}
	}
	
    public static int ShowModelID
	{
		get
		{
			return PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "_" + "STBShowModelID", 0);
		}
		set
		{
			PlayerPrefs.SetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "_" + "STBShowModelID", value);
		}
	}
	
	/// <summary>
	/// Group ID shown or picked, written before leaving to the boss main page or the level info
	/// page.
	/// </summary>
	public static int ShowLevelGroup
	{
		get
		{
			return PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "_" + "STBShowLevelGroup", 0);
		}
		set
		{
			PlayerPrefs.SetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "_" + "STBShowLevelGroup", value);
		}
	}

	/// <summary>
	/// Same level mapping as OnPanelLevelButtonClick.
	/// </summary>
	void OnLevelInfoPageButtonClick(int level)
	{
		choiceLevel = (ShowLevelGroup * 100) + (level+1);
		GoToSpecialTimeBossMainPage();
	}

	/// <summary>
	/// Only deactivates content; nothing is destroyed.
	/// </summary>
	private void FakeHiding()
	{
		content.SetActive(false);
	}
	
	private void UnFakeHiding()
	{
		content.SetActive(true);
	}

    /// <summary>
    /// Maps the prefab's WidgetsCollector entries by position: 0 close, 1 title, 2 challenge, 3
    /// model background, 4 arrow panel, 5 next, 6 previous, 8 background, 9 model position, 10
    /// model box. Entry 7 is not read, and reordering the prefab's list breaks these fields.
    /// </summary>
    private void MergewidgetCollector()
    {
        closeBtn = widgetCollector ? (widgetCollector.collects[0] as GameObject).GetComponent<UIButton>() : null;
        title = widgetCollector ? (widgetCollector.collects[1] as GameObject).GetComponent<UILabel>() : null;
        challengeBtn = widgetCollector ? widgetCollector.collects[2] as GameObject : null;
        modelBG = widgetCollector ? (widgetCollector.collects[3] as GameObject).GetComponent<UISprite>() : null;
        arrowPanel = widgetCollector ? widgetCollector.collects[4] as GameObject : null;
		nextArrow = widgetCollector ? widgetCollector.collects[5] as GameObject : null;
		preArrow = widgetCollector ? widgetCollector.collects[6] as GameObject : null;
        BG = widgetCollector ? (widgetCollector.collects[8] as GameObject).GetComponent<UISprite>() : null;
        modelPos = widgetCollector ? widgetCollector.collects[9] as GameObject : null;
        modelBox = widgetCollector ? widgetCollector.collects[10] as GameObject : null;
    }
	
	private void DestroyModel()
	{
        if (modelload != null)
        {
            topframe.bDestoryMainPageModel = true;
            modelload.DestoryModel();
        }
        if (model)
        {
            DestroyImmediate(model);
        }		
	}

    /// <summary>
    /// Runs from Hide and from every exit path. It resets CanShowActivityMsg so the stop box can
    /// appear on a later visit.
    /// </summary>
    private void CleanUp()
    {
        DestroyModel();
		StopCoroutine("TimeCoolDown");
		targetData = null;
		CanShowActivityMsg = true;
		
        if (infoGO)
        {
            Destroy(infoGO);
        }
        if (openTimesGO)
        {
            Destroy(openTimesGO);
        }
		
		Destroy(levelInfoContent);
		Destroy(content);
    }
	
    private void Start()
    {
    }
    
    private void Update()
    {
    }
    
    /// <summary>
    /// Shows the box at most once between CleanUp calls; its only button returns to the main page.
    /// </summary>
    private void ShowStopActivityMsg()
    {
		if(CanShowActivityMsg)
		{
			CanShowActivityMsg = false;
	        UIMessageBox.Show(new UIMessageBoxInfo()
	        {
	            title = CommonData.Instance.TranslatedString(5000031),
	            infomation = CommonData.Instance.TranslatedString(5120500) + "\n" +
	                    CommonData.Instance.TranslatedString(5001261),
	            okString = CommonData.Instance.TranslatedString(5001259),
	        }, PagePanel,
	        new System.Action[]{
	            () =>
	            {
	                ToMainPage();
	            }
	        });
		}
	}

    private IEnumerator GetKingBeFallData(float wt)
    {
        yield return new WaitForSeconds(wt);
        // The handler is registered before the request is sent, so the reply finds it.
        Game.GameApp.Instance.MsgHandler.Listener.OnGetKingBeFallData = OnGetKingBeFallData;
        Game.GameApp.Instance.MsgHandler.GetKingBeFallData();
    }

    /// <summary>
    /// On success it rebuilds kingList, gives each KingData ShowStopActivityMsg as its StopAction,
    /// and derives the open groups. A failed reply or no open group shows the stop message.
    /// </summary>
    private void OnGetKingBeFallData(WebMsg msg)
    {
        Game.GetKingBeFallDataMsg message = msg as Game.GetKingBeFallDataMsg;

        if (message.result)
        {
            kingList.Clear();
            foreach (JSONObject js in message.kingBeFallEvent.list)
            {   
				KingData temp = new KingData(js);
				
				temp.StopAction = new KingData.Callback(ShowStopActivityMsg);
                kingList.Add(temp);
            }

			GetOpenTimeDicUseMsgData();
			
			if(OpenTimeLevelGroupList.Count == 0)
			{
				ShowStopActivityMsg();
			}
			else
			{
				// Keeps ShowIndex in range: with 2 open groups and a stored 4, the index becomes
				// 0.
				if(ShowIndex > OpenTimeLevelGroupList.Count - 1)
				{
					ShowIndex = 0;
				}
												
				ShowLevelGroup = OpenTimeLevelGroupList[ShowIndex];
													
				ShowUIProcess();
			}
        }
        else
        {
            ShowStopActivityMsg();
        }
    }

	void GetOpenTimeDicUseMsgData()
	{
		// King fills OpenTimeLevelGroupList and OpenTimeDic by reference from kingList.
		King.FindShowLevelGroupData();
		King.CheckCanOpenTimeUseMsgData(kingList, ref OpenTimeLevelGroupList, 
			ref OpenTimeDic);
	}
}
