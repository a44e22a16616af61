using UnityEngine;
using System.Collections;
using Facebook;
using System.Collections.Generic;
using System.Text;

public class BattleResultPage : UIPageControl {

	#region Validate property

	/// <summary>
	/// Category passed with an entry of names to every AddCourseButton call on this page.
	/// </summary>
	private string catagory = "BattleResult";
	/// <summary>
	/// Indexes 0 to 4 label the buttons wired in AddButtonMsgSender, index 3 is reused for the
	/// screen button, and index 6 is passed in the skip-button branch.
	/// </summary>
	private string[] names = new string[]{"Confirm", "ReturnBattle", "NextBattle","Next","Prev","Screen","Confirm"};

	public Game.Instance LevelInstance {
		get {return _levelInstance;}
	}

	public Game.LevelInfo InstanceLevelInfo {
		// Looked up again on every access from the level table by LevelInstance.m_InfoID, so it
		// fails if ShowBattleResultPage has not yet set the instance.
		get {return CommonData.Instance.LevelTable.FindLevelInfo( LevelInstance.m_InfoID );}
	}

	public List<Game.Instance.DropInfo> DropList {
		get {
			return LevelInstance.ChestDropList;
		}
	}

	public List<Game.Card> DropCards {
		// Cast from the cross-scene object table; the list must be stored under this key before
		// Start, because OnBackItemLayout and AddRewardTouchScrollPanel read it straight away.
		get {return (List<Game.Card>)CrossSceneDataModel.Instance.objectTable["BattleDropCards"];}
	}

	public Dictionary<string,Game.Card> FirstTimeGainCards {
		get {return Game.GameApp.Instance.SelfData.FirstTimeGainCards;}
	}
	
	public int RaidsTimes {
		get {return Main.Instance.RaidsTimes;}
	}
	
	public bool BattleGroupNewClear {
		// True only when the key exists and its value is nonzero; assigning false removes the key,
		// and assigning true changes nothing.
		get {return CrossSceneDataModel.Instance.intTable.ContainsKey("BattleGroupNewClear") ? CrossSceneDataModel.Instance.intTable["BattleGroupNewClear"] != 0 : false;}
		set {if(!value) CrossSceneDataModel.Instance.intTable.Remove("BattleGroupNewClear");}
	}

	public int RewardIconNum {
		get { return Main.Instance.ResultCardList;}
	}
	
	public string ExpSoundName {
		get {return "Sound/UI/ui_exp";}
	}

	public string RewardIconName {
		get {return "RewardIcon_";}
	}
	
	private string lvUpBtnName {
		get {return "LVUp";}
	}
	
	private string lvUpMsgBoxName {
		get {return "LVUpMsg";}
	}

	private string lvUpSFX {
		get {return "UILocal/SFX/rank_up_in";}
	}

	private string lvUpSound {
		get {return MainUIGeneral.SoundQuest;}
	}
	
	private string lvUpLabelSound {
		get {return "Sound/UI/UI_lv_up";}
	}
	
	public float CurrentExp {
		get { return Game.GameApp.Instance.SelfData.Exp;}
	}
	
	public float CurrentRequireExp {
		get { return Game.GameApp.Instance.SelfData.NextLvExp;}
	}
	
	public int CurrentLV {
		get { return Game.GameApp.Instance.SelfData.Level;}
	}
	
	public BattleResultState CurrentState {
		// Every assignment, even of the state already current, immediately runs EnterStateWork, so
		// state changes must go through this property and not through _currentState.
		get {return _currentState;}
		set {
			_currentState = value;
			_currentState.EnterStateWork();
		}
	}

	public BattleResultState StartState {
		get {return _startState;}
	}

	public BattleResultState LevelInfoState {
		get {return _levelInfoState;}
	}

	public BattleResultState RewardInfoState {
		get {return _rewardInfoState;}
	}

	public BattleResultState LvUpInfoState {
		get {return _lvUpInfoState;}
	}

	public BattleResultState RewardIconState {
		get {return _rewardIconState;}
	}

	public BattleResultState RewardCardState {
		get {return _rewardCardState;}
	}

	public BattleResultState ConfirmBtnState {
		get {return _confirmBtnState;}
	}

	public BattleResultState ReturnBtnState {
		get {return _returnBtnState;}
	}

	public BattleResultState NextBtnState {
		get {return _nextBtnState;}
	}
	#endregion

	#region Data member

	private Game.Instance _levelInstance;
	/// <summary>
	/// Cards per page, read in Awake; DisplayRewardIcons shows the page buttons only when the drop
	/// count is greater than this.
	/// </summary>
	private int iconPrePage;
	/// <summary>
	/// Slot i goes to column i % iconPreLine and row i / iconPreLine, spaced xDis and yDis from
	/// this start; for i = 7 that is column 2, row 1, so x = -230 + 230 = 0 and y = 40 - 115 = -75.
	/// </summary>
	private Vector3 rewardCardBtnStartPos = new Vector3(-230.0f, 40.0f, -3.0f);
	private float xDis = 115.0f;
	private float yDis = 115.0f;
	private int iconPreLine = 5;
	private GameObject _levelGroupClearSFX;

	private string titleStr = string.Empty;
	private string moneyStr = string.Empty;
	private string raidsStr = string.Empty;
	private string friendStr = string.Empty;
	private string expStr = string.Empty;
	private string staminaRecoverStr = string.Empty;
	private string lvUpInfoSpliteStr = string.Empty;
	
	private string confirmBtnStr = string.Empty;
	private string returnBtnStr = string.Empty;
	private string nextBtnStr = string.Empty;
	
	private string pageInName = "PageIn";
	private string pageOutName = "PageOut";
	private float animationDuration = 0.25f;
	/// <summary>
	/// Length of each reward counter animation; the experience bar segments use it as the
	/// full-length scale for their durations.
	/// </summary>
	private float countAnimationTime = 2.0f;
	
	private float stateChangeDelay = 0.2f;

	/// <summary>
	/// Level-up and group-clear timings: taps are wired after lvUpEnableClickTime, effects
	/// auto-finish after lvUpStayTime, and message boxes close after lvUpStayTime + 1. All of them
	/// run through Invoke, so Time.timeScale stretches or shrinks them.
	/// </summary>
	private float lvUpEnableClickTime = 1.0f;
	private float lvUpLabelSoundDelay = 0.0f;
	private float lvUpSoundDelay = 0.2f;
	private float lvUpStayTime = 2.1f;
	private GameObject _lvUpSFX;

	private UIMessageBox _msgBox;
	/// <summary>
	/// Queue of bar end values, one for each level segment, oldest level first; CaculateExpList
	/// builds it and the bar animations take from its front.
	/// </summary>
	private List<float> expLV;
	/// <summary>
	/// Experience and level before the battle, rebuilt backwards from the current values; startLV
	/// rises by one at each level-up the bar reaches.
	/// </summary>
	private float startExp = 0;
	private int startLV = 0;
	private int newLV = 0;

	private int playerMaxLv = 0;
	/// <summary>
	/// Level-up templates: [0] leading capacity, [1] max stamina, [2] friend count; each has a
	/// "&lt;$t&gt;" placeholder that is replaced with the new cap.
	/// </summary>
	private string[] lvUpInfoStr = new string[3];

	private ABAssetModel assetModel;

	private BattleResultState _currentState;
	private BattleResultState _startState;
	private BattleResultState _levelInfoState;
	private BattleResultState _rewardInfoState;
	private BattleResultState _lvUpInfoState;
	private BattleResultState _rewardIconState;
	private BattleResultState _rewardCardState;
	private BattleResultState _confirmBtnState;
	private BattleResultState _returnBtnState;
	private BattleResultState _nextBtnState;
	
	public GameObject sCTitle;
	public GameObject sCLevelTitle;
	public GameObject sCRewardInfo;
	public GameObject sCLvUpInfo;
	public GameObject sCConfirmBtn;
	public GameObject sCReturnBtn;
	public GameObject sCNextBtn;
	public GameObject sCButtonsBtn;
	public GameObject sCRewardGrid;

	public GameObject win;
	public GameObject backIcon;
	public GameObject cardBackItem;
	public GameObject cardButton;
	public GameObject title;
	public GameObject levelTitle;
	public GameObject raidsTitleTimes;
	public GameObject moneyLabel;
	public GameObject moneyValue;
	public GameObject moneyTotle;
	public GameObject allFriendLabel;
	public GameObject allFriendObj;
	public GameObject allRaidsLabel;
	public GameObject raidsLabel;
	public GameObject raidsValue;
	public GameObject friendLabel;
	public GameObject friendValue;
	public GameObject friendTotle;
	public GameObject expLabel;
	public GameObject expValue;
	public GameObject expTotle;
	public GameObject expBar;
	public GameObject lvUpSprite;
	public List<GameObject> lvUpInfos;
	public GameObject confirmBtn;
	public GameObject returnBattleBtn;
	public GameObject nextBattleBtn;
	public GameObject rewardGrid;
	public List<GameObject> rewardCardBtns;
	public GameObject nextBtn;
	public GameObject prevBtn;
	public GameObject screenBtn;
	public GameObject rewardPanelPos;
	public GameObject rewardPanelPref;
	public GameObject allObj;
	public UISprite TitleName;
	public UIAtlas[] atlasname;

	public GameObject LVInfo;
	public GameObject NewLVInfo;
	public UILabel LV;
	public UILabel NewLV;
	private TouchScrollPanel touchScrollPanel;
	private List<GameObject> cardDisplayList;
	private List<GameObject> backIconsList;
	public GameObject skipBtn;

	public BRCallBackDelegate OnPageConfirm;
	
	public AnimationClip pageIn;
	public AnimationClip pageOut;
	public UIPageManager manager;
	[HideInInspector]
	public static int displayIndex = 0;
	/// <summary>
	/// Reward counting step: 0 money, 1 friend, 2 experience; any higher value does nothing in
	/// RewardCountingProcess.
	/// </summary>
	private int currentStep;
	/// <summary>
	/// Number of scroll pages already advanced during the card reveal; PlayNextRewardCard uses it
	/// to tell whether drops remain past the current page.
	/// </summary>
	private int pageIndex = 0;
	private Game.RewardKind rewardKind;
	private uint rewardAmount;
	/// <summary>
	/// Set when a counter has finished and its next step is scheduled; while true,
	/// EndCountingProcess ignores stop requests, and EnableRewardNextStep clears it 0.7 s later.
	/// </summary>
	private bool endProcessState;
	/// <summary>
	/// Cleared by PageChangeFinish while a page turn settles, so PlayNextRewardCard does nothing
	/// until the new page is ready.
	/// </summary>
	private bool doRunNext = true;
	
	#endregion	

	#region Delegate callback
	/// <summary>
	/// The int argument is 0 when OnPageLeaveOK raises it after the confirm path.
	/// </summary>
	public delegate void BRCallBackDelegate(BattleResultPage page, int go);

	#endregion

	#region Basic function

	void Awake ()
	{
		iconPrePage = Main.Instance.ResultCardList;
	}

	void Start ()
	{
		// The setup order below matters. States must exist before anything touches CurrentState,
		// and counter components must exist before any count starts. The scroll panel must exist
		// before TitleTimes reads its Page. StartState is entered last.
		playerMaxLv = CommonData.Instance.PlayerLevelDataTable.GetMaxLevel ();

		GameObject bottomTexture = NGUITools.AddChild (gameObject, Resources.Load ("UILocal/Prefabs/BackGround") as GameObject);
		// Alpha 1/255 makes the background texture almost invisible. It goes to the gyro
		// background's original x/y with z 10, or to (0,-60,0) when that object or its controller
		// is missing.
		bottomTexture.GetComponent<UITexture> ().color = new Color (1, 1, 1, 1.0f / 255.0f);
		
		if ((bottomTexture)) {
			GameObject background = GameObject.Find ("UI Root (2D)/Camera/Anchor/Background");
			GyroController controller = background == null ? null : background.GetComponent<GyroController> ();
			Vector3 pos = controller == null ? new Vector3(0,-60,0) : new Vector3(controller.thisOriginLocPos.x, controller.thisOriginLocPos.y, 10);
			bottomTexture.transform.localPosition = pos;
		}

		// Speeds up every animation, WaitForSeconds and Invoke game-wide; OnConfirmClick, OutOfBag
		// and OnLeaveCompleted3 reset it to 1, and OnSkipClick raises it to 2.
		Time.timeScale = 1.3f;
		string title = CommonData.Instance.TranslatedString (5000051);
		string money = CommonData.Instance.TranslatedString (5000052);
		string raids = CommonData.Instance.TranslatedString (5000355);
		string friend = CommonData.Instance.TranslatedString (5000346);
		string exp = CommonData.Instance.TranslatedString (5000053);

		lvUpInfoStr [0] = CommonData.Instance.TranslatedString (5000055);
		lvUpInfoStr [1] = CommonData.Instance.TranslatedString (5000054);
		lvUpInfoStr [2] = CommonData.Instance.TranslatedString (5000056);

		staminaRecoverStr = MainUIGeneral.FormatString (5000057);
		// Joins the level-up items in DisplayLVUpInfo; the last one is removed there.
		lvUpInfoSpliteStr = "、";
		
		confirmBtnStr = CommonData.Instance.TranslatedString (5000014);
		returnBtnStr = CommonData.Instance.TranslatedString (5003014);
		nextBtnStr = CommonData.Instance.TranslatedString (5003015);
		
		StateInitialize ();
		AddButtonSoundPlayer ();
		ShowStringContent ();
		ShowTitleSpriteName ();
		AddButtonMsgSender ();
		AddCardButtonMsgSender ();
		InitializeLabelColor ();
		AddUICount ();
		AddRewardTouchScrollPanel ();
		OnBackItemLayout ();
		TitleTimes ();
		StartFunction (null, animationDuration);
		UpdateStateFirst ();
	}
	
	/// <summary>
	/// Places one card-back placeholder per visible drop in the same grid as the reward items,
	/// textured by card quality. OnTSPMakeItems destroys these the first time it builds a real
	/// item.
	/// </summary>
	private void OnBackItemLayout ()
	{
		int index = 0;
		string[] iconTextureURL = new string[]{
			"Texture/Icon/ICON_card001_4_1", 
			"Texture/Icon/ICON_card001_3_1", 
			"Texture/Icon/ICON_card001_2_1", 
			"Texture/Icon/ICON_card001_1_1"
		};
		
		string[] qualityURL = new string[]{
			"k02_p7",
			"k02_p8",
			"k02_p9",
			"k02_p10",
			"k02_p11"			
		};
		backIconsList = new List<GameObject>();
		// Shows at most one page of backs; with 10 cards per page, 12 drops give 10 backs and 3
		// drops give 3.
		if (DropCards.Count >= Main.Instance.ResultCardList) {
			index = Main.Instance.ResultCardList;
		} else {
			index = DropCards.Count;
		}
		for (int i = 0; i < index; i++) {
			if (backIcon != null) {
				if (DropCards [i] != null) {
					GameObject childBack = NGUITools.AddChild (cardBackItem, backIcon);
					Vector3 backPos = rewardCardBtnStartPos;
					backPos.x += xDis * (i % iconPreLine);
					// Card Quality indexes both path arrays directly.
					backPos.y -= yDis * (i / iconPreLine);
					childBack.transform.localPosition = backPos;
					childBack.transform.localScale = new Vector3(1,1,1);
					(childBack.transform.GetComponentInChildren<UITexture>()).mainTexture = Resources.Load (iconTextureURL [DropCards [i].Info.Quality]) as Texture;
					(childBack.transform.FindChild ("Quality")).gameObject.GetComponent<UISprite> ().spriteName = qualityURL [DropCards [i].Info.Quality];
					backIconsList.Add (childBack);
				}
			}
		}
	}

	/// <summary>
	/// The three button states are separate DisplayConfirmButtonState instances; OnTSPMakeItems
	/// compares CurrentState with ConfirmBtnState by reference, so only that instance counts as the
	/// confirm state.
	/// </summary>
	private void StateInitialize ()
	{
		_startState = new StartBattleResultState (this);
		_levelInfoState = new DisplayLevelInfoState (this);
		_rewardInfoState = new DisplayRewardInfoState (this);
		_lvUpInfoState = new DisplayLVUpInfoState (this);
		_rewardIconState = new DisplayRewardIconState (this);
		_rewardCardState = new DisplayRewardCardsState (this);
		_confirmBtnState = new DisplayConfirmButtonState(this);
		_returnBtnState = new DisplayConfirmButtonState(this);
		_nextBtnState = new DisplayConfirmButtonState(this);
	}
	
	private void UpdateStateFirst ()
	{
		CurrentState = StartState;
	}
	
	/// <summary>
	/// Chooses the title atlas by language (TW index 0, CN 1, EN 2); any other language keeps the
	/// atlas set in the scene. The sprite object itself is hidden.
	/// </summary>
	private void ShowTitleSpriteName ()
	{
		TitleName.gameObject.SetActive (false);
		title.gameObject.SetActive (true);
		if (CommonData.lang == CommonData.Lang.TW) {
			TitleName.atlas = atlasname [0];
		}
		if (CommonData.lang == CommonData.Lang.CN) {
			TitleName.atlas = atlasname [1];
		}
		if (CommonData.lang == CommonData.Lang.EN) {
			TitleName.atlas = atlasname [2];
		}
		string spriteName;
		spriteName = "kf_title_p46";
		TitleName.spriteName = spriteName;
		TitleName.MakePixelPerfect ();
	}

	/// <summary>
	/// Each label is written only when its object and UILabel exist; value labels are cleared so
	/// the counters start from a blank label.
	/// </summary>
	private void ShowStringContent ()
	{
		if (raidsTitleTimes != null && raidsTitleTimes.GetComponent<UILabel>() != null) {
			raidsTitleTimes.GetComponent<UILabel> ().text = string.Empty;
		}
		if (title != null && title.GetComponent<UILabel>() != null) {
			title.GetComponent<UILabel> ().text = titleStr;
		}
		
		if (levelTitle != null && levelTitle.GetComponent<UILabel>() != null && InstanceLevelInfo != null) {
			levelTitle.GetComponent<UILabel> ().text = InstanceLevelInfo.Name;
		}
		
		if (moneyLabel != null && moneyLabel.GetComponent<UILabel>() != null) {
			moneyLabel.GetComponent<UILabel> ().text = moneyStr;
		}
		
		if (moneyValue != null && moneyValue.GetComponent<UILabel>() != null) {
			moneyValue.GetComponent<UILabel> ().text = string.Empty;
		}
		
		if (raidsLabel != null && raidsLabel.GetComponent<UILabel>() != null) {
			raidsLabel.GetComponent<UILabel> ().text = raidsStr;
		}
		
		if (raidsValue != null && raidsValue.GetComponent<UILabel>() != null) {
			raidsValue.GetComponent<UILabel> ().text = string.Empty;
		}
		
		if (friendLabel != null && friendLabel.GetComponent<UILabel>() != null) {
			friendLabel.GetComponent<UILabel> ().text = friendStr;
		}
		
		if (friendValue != null && friendValue.GetComponent<UILabel>() != null) {
			friendValue.GetComponent<UILabel> ().text = string.Empty;
		}
		
		if (expLabel != null && expLabel.GetComponent<UILabel>() != null) {
			expLabel.GetComponent<UILabel> ().text = expStr;
		}
		
		if (expValue != null && expValue.GetComponent<UILabel>() != null) {
			expValue.GetComponent<UILabel> ().text = string.Empty;
		}
		
		if (confirmBtn != null && confirmBtn.GetComponentInChildren<UILabel>() != null) {
			confirmBtn.GetComponentInChildren<UILabel> ().text = confirmBtnStr;
		}
		
		if (returnBattleBtn != null && returnBattleBtn.GetComponentInChildren<UILabel>() != null) {
			returnBattleBtn.GetComponentInChildren<UILabel> ().text = returnBtnStr;
		}
		
		if (nextBattleBtn != null && nextBattleBtn.GetComponentInChildren<UILabel>() != null) {
			nextBattleBtn.GetComponentInChildren<UILabel> ().text = nextBtnStr;
		}
	}
	
	/// <summary>
	/// Clicks reach this page through UIButtonMessage by method name, so renaming a handler such as
	/// OnConfirmClick breaks its button silently. The action buttons get a double-click preventer;
	/// the page buttons do not.
	/// </summary>
	private void AddButtonMsgSender ()
	{
		if (skipBtn != null) {
			MainUIGeneral.AddUIButtonMessage (skipBtn, gameObject, "OnSkipClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(confirmBtn, catagory, names[6]);
			MainUIGeneral.AddDoubleClickPreventer (skipBtn);
		}
		if (confirmBtn != null) {
			MainUIGeneral.AddUIButtonMessage (confirmBtn, gameObject, "OnConfirmClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(confirmBtn, catagory, names[0]);
			MainUIGeneral.AddDoubleClickPreventer (confirmBtn);
		}
		if (returnBattleBtn != null) {
			MainUIGeneral.AddUIButtonMessage (returnBattleBtn, gameObject, "OnReturnBattleClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(returnBattleBtn, catagory, names[1]);
			MainUIGeneral.AddDoubleClickPreventer (returnBattleBtn);
		}
		if (nextBattleBtn != null) {
			MainUIGeneral.AddUIButtonMessage (nextBattleBtn, gameObject, "OnNextBattleClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(nextBattleBtn, catagory, names[2]);
			MainUIGeneral.AddDoubleClickPreventer (nextBattleBtn);
		}
		if (nextBtn != null) {
			MainUIGeneral.AddUIButtonMessage (nextBtn, gameObject, "OnNextClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(nextBtn, catagory, names[3]);
		}
		if (prevBtn != null) {
			MainUIGeneral.AddUIButtonMessage (prevBtn, gameObject, "OnPrevClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(prevBtn, catagory, names[4]);
		}
	}
	
	private void AddCardButtonMsgSender ()
	{
	}
	
	/// <summary>
	/// Every action and page button that exists plays the agree sound on click.
	/// </summary>
	private void AddButtonSoundPlayer ()
	{
		if (skipBtn != null) {
			MainUIGeneral.AddUIButtonSoundPlayer (skipBtn, MainUIGeneral.SoundAgree);
		}
		if (confirmBtn != null) {
			MainUIGeneral.AddUIButtonSoundPlayer (confirmBtn, MainUIGeneral.SoundAgree);
		}
		if (returnBattleBtn != null) {
			MainUIGeneral.AddUIButtonSoundPlayer (returnBattleBtn, MainUIGeneral.SoundAgree);
		}
		if (nextBattleBtn != null) {
			MainUIGeneral.AddUIButtonSoundPlayer (nextBattleBtn, MainUIGeneral.SoundAgree);
		}
		if (nextBtn != null) {
			MainUIGeneral.AddUIButtonSoundPlayer (nextBtn, MainUIGeneral.SoundAgree);
		}
		if (prevBtn != null) {
			MainUIGeneral.AddUIButtonSoundPlayer (prevBtn, MainUIGeneral.SoundAgree);
		}
	}
	
	private void InitializeLabelColor ()
	{
	}

	private void AddLabelEffect ()
	{
		if (raidsTitleTimes != null && raidsTitleTimes.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(raidsTitleTimes);
		}
		
		if (levelTitle != null && levelTitle.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(levelTitle);
		}
		
		if (moneyLabel != null && moneyLabel.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(moneyLabel);
		}
		
		if (moneyValue != null && moneyValue.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(moneyValue);
		}

		if (moneyTotle != null && moneyTotle.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(moneyTotle);
		}
		
		if (raidsLabel != null && raidsLabel.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(raidsLabel);
		}
		
		if (raidsValue != null && raidsValue.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(raidsValue);
		}
		
		if (friendLabel != null && friendLabel.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(friendLabel);
		}
		
		if (friendValue != null && friendValue.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(friendValue);
		}
		
		if (friendTotle != null && friendTotle.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(friendTotle);
		}

		if (expLabel != null && expLabel.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(expLabel);
		}
		
		if (expValue != null && expValue.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(expValue);
		}
		
		if (expTotle != null && expTotle.GetComponent<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(expTotle);
		}

		if (confirmBtn != null && confirmBtn.GetComponentInChildren<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(confirmBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		
		if (returnBattleBtn != null && returnBattleBtn.GetComponentInChildren<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(returnBattleBtn.GetComponentInChildren<UILabel>().gameObject);
		}
		
		if (nextBattleBtn != null && nextBattleBtn.GetComponentInChildren<UILabel>() != null) {
			MainUIGeneral.AddNomalContentOutline(nextBattleBtn.GetComponentInChildren<UILabel>().gameObject);
		}
	}
	
	/// <summary>
	/// Any existing counter component is destroyed and a new one added, so each value label and the
	/// experience bar get their own counter for this result.
	/// </summary>
	private void AddUICount ()
	{
		if (expValue != null && expValue.GetComponent<UILabel>() != null) {
			UICountLabel label = expValue.GetComponent<UICountLabel> ();
			if (label != null) {
				Destroy (label);
			}
			
			label = expValue.AddComponent<UICountLabel> ();
		}
		
		if (moneyValue != null && moneyValue.GetComponent<UILabel>() != null) {
			UICountLabel label = moneyValue.GetComponent<UICountLabel> ();
			if (label != null) {
				Destroy (label);
			}
			
			label = moneyValue.AddComponent<UICountLabel> ();
		}
		
		if (raidsValue != null && raidsValue.GetComponent<UILabel>() != null) {
			UICountLabel label = raidsValue.GetComponent<UICountLabel> ();
			if (label != null) {
				Destroy (label);
			}
			
			label = raidsValue.AddComponent<UICountLabel> ();
		}
		
		if (friendValue != null && friendValue.GetComponent<UILabel>() != null) {
			UICountLabel label = friendValue.GetComponent<UICountLabel> ();
			if (label != null) {
				Destroy (label);
			}
			
			label = friendValue.AddComponent<UICountLabel> ();
		}
		
		if (expBar != null && expBar.GetComponent<UISlider>() != null) {
			UICountSlider bar = expBar.GetComponent<UICountSlider> ();
			if (bar != null) {
				Destroy (bar);
			}
			
			bar = expBar.AddComponent<UICountSlider> ();
		}
	}
	
	private void AddRewardIcons ()
	{
		if (cardButton != null) {
			rewardCardBtns = new List<GameObject>();
			for (int i = 0; i < RewardIconNum; i++) {
				GameObject icon = NGUITools.AddChild(rewardGrid, cardButton);
				Vector3 localPos = icon.transform.localPosition;
				localPos.z = -1.0f;
				icon.transform.localPosition = localPos;
				icon.name = RewardIconName + i.ToString();
				rewardCardBtns.Add(icon);
			}
		}
	}
	
	/// <summary>
	/// The panel takes DropCards as item data, one page per ResultCardList cards and 768 units
	/// apart. The layout callback fills rewardCardBtns, the make-item callback fills each slot, and
	/// the page callback updates the arrows. sCRewardGrid then points at the panel, so the screen
	/// toggles show and hide it.
	/// </summary>
	private void AddRewardTouchScrollPanel ()
	{
		TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties ();
		prop.itemPrefab = cardButton;
		prop.Data = DropCards.ToArray ();
		prop.pageDistance = 768.0f;
		prop.itemsPerPage = Main.Instance.ResultCardList;
		prop.layoutCallback = OnTSPLayoutPage;
		prop.btnClickedCallback = OnTSPButtonClick;
		prop.makeItemCallback = OnTSPMakeItems;
		prop.scrollPageChanged = OnTSPPageChanged;
			
		touchScrollPanel = TouchScrollPanel.CreatePanel (rewardPanelPos.transform.parent.gameObject, rewardPanelPref, prop);
		touchScrollPanel.transform.localPosition = rewardPanelPos.transform.localPosition;
		
		sCRewardGrid = touchScrollPanel.gameObject;
	}
	
	private void AddPageAnimation ()
	{
		if ((gameObject.animation == null) && (pageIn != null) && (pageOut != null)) {
			Animation anim = gameObject.AddComponent<Animation> ();
			
			anim.AddClip (pageIn, pageInName);
			anim.AddClip (pageOut, pageOutName);
		}
	}

	#endregion

	#region Operation property

	/// <summary>
	/// Must be called before Start, because the level name, the counters and the experience maths
	/// all read this instance.
	/// </summary>
	public void ShowBattleResultPage (Game.Instance levelInstance)
	{
		_levelInstance = levelInstance;
	}
	
	#region Display and Action Function

	/// <summary>
	/// Shows or hides every screen section that is set; the per-section methods below do the same
	/// for one section and may also advance the state.
	/// </summary>
	public void EnableAllScreen (bool enable)
	{
		if (sCTitle != null) {
			NGUITools.SetActive (sCTitle, enable);
		}
		if (sCLevelTitle != null) {
			NGUITools.SetActive (sCLevelTitle, enable);
		}
		if (sCRewardInfo != null) {
			NGUITools.SetActive (sCRewardInfo, enable);
		}
		if (sCLvUpInfo != null) {
			NGUITools.SetActive (sCLvUpInfo, enable);
		}
		if (sCConfirmBtn != null) {
			NGUITools.SetActive (sCConfirmBtn, enable);
		}
		if (sCReturnBtn != null) {
			NGUITools.SetActive (sCReturnBtn, enable);
		}
		if (sCNextBtn != null) {
			NGUITools.SetActive (sCNextBtn, enable);
		}
		if (sCButtonsBtn != null) {
			NGUITools.SetActive (sCButtonsBtn, enable);
		}
		if (sCRewardGrid != null) {
			NGUITools.SetActive (sCRewardGrid, enable);
		}
	}

	/// <summary>
	/// Showing the title schedules the switch to LevelInfoState after stateChangeDelay; hiding
	/// schedules nothing.
	/// </summary>
	public void EnablesCTitle (bool enable)
	{
		if (sCTitle != null) {
			NGUITools.SetActive (sCTitle, enable);
			if (enable) StartCoroutine(DelayStateChange(LevelInfoState));
		}
	}
	
	/// <summary>
	/// After the level title shows, the flow goes straight to RewardInfoState unless a level group
	/// was newly cleared. In that case the group-clear effect and message run first and end in
	/// CurrentState.DisplayNext.
	/// </summary>
	public void EnablesCLevelTitle (bool enable)
	{
		if (sCLevelTitle != null) {
			NGUITools.SetActive (sCLevelTitle, enable);
			
			if (enable) {
				if (!BattleGroupNewClear) {
					StartCoroutine ( DelayStateChange (RewardInfoState));
				} else {
					LoadLevelGroupClear ();
				}
			}
		}
	}
	
	/// <summary>
	/// Enabling shows the section but hides every row in it, because the Show* animations reveal
	/// the rows one by one. Enabling also wires the screen button; disabling shows the rows again.
	/// </summary>
	public void EnablesCRewardInfo (bool enable)
	{
		if (sCRewardInfo != null) {
			NGUITools.SetActive (sCRewardInfo, enable);
			
			NGUITools.SetActive (moneyLabel, !enable);
			NGUITools.SetActive (moneyValue, !enable);
			NGUITools.SetActive (moneyTotle, !enable);
			
			NGUITools.SetActive (raidsLabel, !enable);
			NGUITools.SetActive (raidsValue, !enable);
			NGUITools.SetActive (friendLabel, !enable);
			NGUITools.SetActive (friendValue, !enable);
			NGUITools.SetActive (friendTotle, !enable);
			
			NGUITools.SetActive (expLabel, !enable);
			NGUITools.SetActive (expValue, !enable);
			NGUITools.SetActive (expTotle, !enable);
			NGUITools.SetActive (expBar, !enable);
			NGUITools.SetActive (LVInfo, !enable);
			NGUITools.SetActive (NewLVInfo, !enable);
			
			NGUITools.SetActive (allFriendLabel, !enable);
			NGUITools.SetActive (allFriendObj, !enable);
			NGUITools.SetActive (allRaidsLabel, !enable);
			
			if (enable) {
				EnableScreenButton ();
			}
		}
	}
	
	public void EnablesCLvUpInfo (bool enable)
	{
		if (sCLvUpInfo != null) {
			NGUITools.SetActive (sCLvUpInfo, enable);
		}
	}
	
	public void EnablesCConfirmBtn (bool enable)
	{
		if (sCConfirmBtn != null) {
			NGUITools.SetActive (sCConfirmBtn, enable);
		}
	}

	public void EnablesCButtonsBtn (bool enable)
	{
		if (sCButtonsBtn != null) {
			NGUITools.SetActive (sCButtonsBtn, enable);
		}
	}

	public void EnablesCReturnBtn (bool enable)
	{
		if (sCReturnBtn != null) {
			NGUITools.SetActive (sCReturnBtn, enable);
		}
	}

	public void EnablesCNextBtn (bool enable)
	{
		if (sCNextBtn != null) {
			NGUITools.SetActive (sCNextBtn, enable);
		}
	}
	
	public void EnablesCRewardGrid (bool enable)
	{
		if (sCRewardGrid != null) {
			NGUITools.SetActive (sCRewardGrid, enable);
		}
	}
	
	/// <summary>
	/// Total experience is base × ratio × raid count; for example 50 × 1.5 × 2 = 150.
	/// CaculateExpList must run first, because the bar reads startLV, startExp and expLV.
	/// </summary>
	public void StartRewardCounting ()
	{
		float expReward = InstanceLevelInfo.m_Exp * LevelInstance.m_expRatio * RaidsTimes;
		CaculateExpList (expReward);
		currentStep = 0;
		endProcessState = false;
		RewardCountingProcess ();
	}
	
	/// <summary>
	/// Started here at step 0 and re-entered from CountinuRewardProcess after each finish callback;
	/// after step 2 the experience bar callback moves the state on instead.
	/// </summary>
	public void RewardCountingProcess ()
	{
		switch (currentStep) {
		case 0:
			ShowRewardMoneyAnimation ();
			break;
		case 1:
			ShowRewardFriendAnimation ();
			break;
		case 2:
			ShowRewardExpAnimation ();
			ShowExpBarAnimation ();
			break;
		}
	}
	
	/// <summary>
	/// Stops the current step's counter at once. Requests that arrive while a finished step waits
	/// for the next one are ignored, and steps past 2 fall to the experience branch.
	/// </summary>
	public void EndCountingProcess ()
	{
		if (endProcessState) {
			return;
		}
		
		switch (currentStep) {
		case 0:
			StopRewardMoneyAnimation ();
			break;
		case 1:
			StopRewardFriendAnimation ();
			break;
		case 2:
		default:
			StopRewardExpAnimation ();
			StopExpBarAnimation ();
			break;
		}
	}
	
	/// <summary>
	/// Called only through Invoke by name from the finish callbacks, so its name must stay as
	/// written.
	/// </summary>
	private void CountinuRewardProcess ()
	{
		currentStep++;
		RewardCountingProcess();
	}
	
	/// <summary>
	/// Writes the level group name and the level name joined by "~".
	/// </summary>
	public void ShowLevelName ()
	{
		Game.LevelInfo levelNow = InstanceLevelInfo;
		Game.LevelGroupInfo levelGroup = CommonData.Instance.LevelGroupTable.Data [levelNow.LevelGroupID];
		if (levelNow != null && levelTitle != null && levelTitle.GetComponent<UILabel>() != null) {
			levelTitle.GetComponent<UILabel>().text = levelGroup.Name + "~" + levelNow.Name;
		}
	}
	
	/// <summary>
	/// Money is (base + extra drop money) × coin ratio × raid count. With base 100, extra 20, ratio
	/// 1 and 3 raids, the counter runs 0 to 360 and the total label reads "120 x 3 = ".
	/// </summary>
	public void ShowRewardMoneyAnimation ()
	{
		NGUITools.SetActive (moneyLabel, true);
		NGUITools.SetActive (moneyValue, true);
		if (RaidsTimes > 1) {
			NGUITools.SetActive (moneyTotle, true);
		}
		
		if (LevelInstance != null && InstanceLevelInfo != null && 
		    moneyValue != null && moneyValue.GetComponent<UICountLabel>() != null) {
			// Extra money comes from the cross-scene int table and is 0 when the key is absent.
			float extraMoney = CrossSceneDataModel.Instance.intTable.ContainsKey("BattleDropMoney") ?
					CrossSceneDataModel.Instance.intTable["BattleDropMoney"] : 0;
			float money = (InstanceLevelInfo.m_Money + extraMoney) * LevelInstance.m_coinRatio * RaidsTimes;
			
			if (RaidsTimes > 1) {
				moneyTotle.GetComponent<UILabel>().text = ((InstanceLevelInfo.m_Money + extraMoney) * LevelInstance.m_coinRatio).ToString() + " x " + RaidsTimes.ToString() + " = ";
			}
			
			UICountLabel label = moneyValue.GetComponent<UICountLabel> ();
			label.StartCountLabel (0, money, countAnimationTime, OnMoneyCountFinish);
			PlayExpBarSound(countAnimationTime);
		}
	}
	
	public void StopRewardMoneyAnimation ()
	{
		StopExpBarSound();
		if (moneyValue != null && moneyValue.GetComponent<UICountLabel>() != null) {
			UICountLabel label = moneyValue.GetComponent<UICountLabel> ();
			label.StopCountLabel (OnMoneyCountFinish);
		}
	}
	
	/// <summary>
	/// raids is fixed at 0 here, so the counter runs 0 to 0 in 0.01 s and OnRaidsCountFinish
	/// follows almost at once.
	/// </summary>
	public void ShowRewardRaidsAnimation ()
	{
		allRaidsLabel.SetActive(true);
		NGUITools.SetActive (raidsLabel, true);
		NGUITools.SetActive (raidsValue, true);
		
		if (LevelInstance != null && InstanceLevelInfo != null && 
		    raidsValue != null && raidsValue.GetComponent<UICountLabel>() != null) {
			
			float raids = 0;
			if (raids != 0) {
				UICountLabel label1 = raidsValue.GetComponent<UICountLabel> ();
				label1.StartCountLabel (0, 0, countAnimationTime, OnRaidsCountFinish);
				PlayExpBarSound(countAnimationTime);
			}else {	//for don't play sound
				UICountLabel label2 = raidsValue.GetComponent<UICountLabel> ();
				label2.StartCountLabel (0, 0, 0.01f, OnRaidsCountFinish);
				PlayExpBarSound(0.01f);
			}
		}
	}
	
	public void StopRewardRaidsAnimation ()
	{
		StopExpBarSound();
		if (raidsValue != null && raidsValue.GetComponent<UICountLabel>() != null) {
			UICountLabel label = raidsValue.GetComponent<UICountLabel> ();
			label.StopCountLabel (OnRaidsCountFinish);
		}
	}
	
	/// <summary>
	/// The branch depends on the text of the page second from the end of manager.spritePage, so
	/// that list needs at least two entries. On the top-frame branch the friend labels stay hidden
	/// and the count runs to 0 with no cash sound. Otherwise it counts to 10 × raid count; 3 raids
	/// give 30 with "10 x 3 = ".
	/// </summary>
	public void ShowRewardFriendAnimation ()
	{
		int CountOrNot = 1;
		if (manager.spritePage[manager.spritePage.Count-2].ToString() == "TopFrame(Clone) (TopFrame)") {
			allFriendLabel.SetActive (true);
			NGUITools.SetActive (friendLabel, true);
			NGUITools.SetActive (friendValue, true);
			friendLabel.GetComponent<UILabel>().enabled = false;
			friendValue.GetComponent<UILabel>().enabled = false;
			CountOrNot = 0;
			UICountLabel label2 = friendValue.GetComponent<UICountLabel> ();
			label2.StartCountLabel(0, 10 * RaidsTimes * CountOrNot, 0.01f, OnFriendCountFinish_1);
		}else{
			allFriendLabel.SetActive (true);
			allFriendObj.SetActive(true);
			NGUITools.SetActive (friendLabel, true);
			NGUITools.SetActive (friendValue, true);
			if (RaidsTimes > 1) {
				NGUITools.SetActive (friendTotle, true);
			}
			
			if (LevelInstance != null && InstanceLevelInfo != null && 
			    friendValue != null && friendValue.GetComponent<UICountLabel>() != null) {
				if (RaidsTimes > 1) {
					friendTotle.GetComponent<UILabel>().text = "10" + " x " + RaidsTimes.ToString() + " = ";
				}
				
				UICountLabel label = friendValue.GetComponent<UICountLabel> ();
				label.StartCountLabel (0, 10 * RaidsTimes * CountOrNot, countAnimationTime, OnFriendCountFinish);
				PlayExpBarSound(countAnimationTime);
			}
		}
	}
	
	public void StopRewardFriendAnimation ()
	{
		StopExpBarSound();
		if (friendValue != null && friendValue.GetComponent<UICountLabel>() != null) {
			UICountLabel label = friendValue.GetComponent<UICountLabel> ();
			label.StopCountLabel (OnFriendCountFinish);
		}
	}
	
	/// <summary>
	/// At max level the value shows "0" and the finish callback runs directly, with no count.
	/// </summary>
	public void ShowRewardExpAnimation ()
	{
		NGUITools.SetActive (expLabel, true);
		NGUITools.SetActive (expValue, true);
		if (RaidsTimes > 1) {
			NGUITools.SetActive (expTotle, true);
		}
		
		if (LevelInstance != null && InstanceLevelInfo != null && 
		    expValue != null && expValue.GetComponent<UICountLabel>() != null) {
			if (startLV >= playerMaxLv) {
				expValue.GetComponent<UILabel>().text = "0";
				OnExpCountFinish (expValue.GetComponent<UICountLabel>());
				return;
			}

			float exp = InstanceLevelInfo.m_Exp * LevelInstance.m_expRatio * RaidsTimes;
			
			if (RaidsTimes > 1) {
				expTotle.GetComponent<UILabel>().text = (InstanceLevelInfo.m_Exp* LevelInstance.m_expRatio).ToString() + " x " + RaidsTimes.ToString() + " = ";
			}
			
			UICountLabel label = expValue.GetComponent<UICountLabel> ();
			label.StartCountLabel (0, exp, countAnimationTime, OnExpCountFinish);
		}
	}
	
	
	/// <summary>
	/// At max level nothing was counted, so there is nothing to stop.
	/// </summary>
	public void StopRewardExpAnimation ()
	{
		if (startLV >= playerMaxLv) {
			return;
		}
		StopExpBarSound();
		if (expValue != null && expValue.GetComponent<UICountLabel>() != null) {
			UICountLabel label = expValue.GetComponent<UICountLabel> ();
			label.StopCountLabel (OnExpCountFinish);
		}
	}
	
	/// <summary>
	/// Animates the first bar segment from startExp to the front of expLV, against the required
	/// experience of startLV. The duration is the segment's share of the total reward times
	/// countAnimationTime, for example (200 - 80) / 150 = 0.8, giving 1.6 s. With zero reward the
	/// duration is 0.
	/// </summary>
	public void ShowExpBarAnimation ()
	{
		NGUITools.SetActive (expBar, true);
		NGUITools.SetActive (LVInfo, true);
		LV.text = startLV.ToString ();
		if (LevelInstance != null && InstanceLevelInfo != null && 
		    expBar != null && expBar.GetComponent<UICountSlider>() != null) {

			if (startLV >= playerMaxLv) {
				expBar.GetComponent<UISlider>().sliderValue = 0;
				OnExpBarCountFinish (expBar.GetComponent<UICountSlider>());
				return;
			}
			
			newLV = startLV;
			float exp = InstanceLevelInfo.m_Exp * LevelInstance.m_expRatio * RaidsTimes;
			float cost = 0;
			if (exp != 0) {
				cost = Mathf.Clamp01 ((expLV [0] - startExp) / exp) * countAnimationTime;
			}
			float nextLV = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData [startLV].m_RequiredExp;
			float rest = expLV [0];
			// The segment is taken off the queue now, so the count left in expLV tells
			// OnExpBarCountFinish whether more levels follow.
			expLV.RemoveAt (0);

			PlayExpBarSound(cost);
			UICountSlider bar = expBar.GetComponent<UICountSlider> ();
			bar.StartCountSlider (startExp, rest, nextLV, cost, OnExpBarCountFinish);
		}
	}
	
	/// <summary>
	/// Shows the new-level label one level higher on each call; ShowExpBarAnimation resets newLV to
	/// startLV.
	/// </summary>
	public void LabelLVUp ()
	{
		NGUITools.SetActive (NewLVInfo, true);
		newLV++;
		NewLV.text = newLV.ToString ();
	}
	
	public void StopExpBarAnimation ()
	{
		if (startLV >= playerMaxLv) {
			return;
		}
		StopExpBarSound();
		if (expBar != null && expBar.GetComponent<UICountSlider>() != null) {
			UICountSlider bar = expBar.GetComponent<UICountSlider> ();
			bar.StopCountSlider (OnExpBarCountFinish);
		}
	}
	
	/// <summary>
	/// Plays the next queued segment from 0, used after a level-up pause. Its duration divides by
	/// the reward of a single run, with no raid factor; 30 / 150 × 2 s = 0.4 s. An empty queue ends
	/// it.
	/// </summary>
	private void ContinueExpBarAnimation ()
	{
		endProcessState = false;
		if ( expLV.Count <= 0 ) return;
		float exp = InstanceLevelInfo.m_Exp * LevelInstance.m_expRatio;
		float cost = Mathf.Clamp01 (expLV [0] / exp) * countAnimationTime;
		float nextLV = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData [startLV].m_RequiredExp;
		float rest = expLV [0];
		expLV.RemoveAt (0);

		PlayExpBarSound(cost);
		UICountSlider bar = expBar.GetComponent<UICountSlider> ();
		bar.StartCountSlider (0, rest, nextLV, cost, OnExpBarCountFinish);
	}
	
	/// <summary>
	/// The final value is truncated to int, so 359.9 shows 359. Both Invoke calls fire 0.7 s later:
	/// one reopens stop requests and the other moves to the next step.
	/// </summary>
	private void OnMoneyCountFinish (UICountLabel countLabel)
	{
		moneyValue.GetComponent<UILabel>().text = ((int)moneyValue.GetComponent<UICountLabel>().MaxNum).ToString();
		endProcessState = true;
		PlayCashSound();
		
		Invoke("EnableRewardNextStep",0.7f);
		Invoke("CountinuRewardProcess",0.7f);
	}
	
	private void OnRaidsCountFinish (UICountLabel countLabel)
	{
		raidsValue.GetComponent<UILabel>().text = ((int)raidsValue.GetComponent<UICountLabel>().MaxNum).ToString();
		endProcessState = true;
		PlayCashSound();
		
		Invoke("EnableRewardNextStep",0.7f);
		Invoke("CountinuRewardProcess",0.7f);
	}

	/// <summary>
	/// Same as OnFriendCountFinish but without the cash sound, for the hidden top-frame branch.
	/// </summary>
	private void OnFriendCountFinish_1 (UICountLabel countLabel)
	{
		friendValue.GetComponent<UILabel>().text = ((int)friendValue.GetComponent<UICountLabel>().MaxNum).ToString();
		endProcessState = true;
		
		Invoke("EnableRewardNextStep",0.7f);
		Invoke("CountinuRewardProcess",0.7f);
	}

	private void OnFriendCountFinish (UICountLabel countLabel)
	{
		friendValue.GetComponent<UILabel>().text = ((int)friendValue.GetComponent<UICountLabel>().MaxNum).ToString();
		endProcessState = true;
		PlayCashSound();
		
		Invoke("EnableRewardNextStep",0.7f);
		Invoke("CountinuRewardProcess",0.7f);
	}
	
	/// <summary>
	/// At max level the label keeps the "0" set earlier.
	/// </summary>
	private void OnExpCountFinish (UICountLabel countLabel)
	{
		if (startLV < playerMaxLv) {
			expValue.GetComponent<UILabel>().text = ((int)expValue.GetComponent<UICountLabel>().MaxNum).ToString();
		}

		endProcessState = true;
		
		Invoke("EnableRewardNextStep",0.7f);
		Invoke("CountinuRewardProcess",0.7f);
	}
	
	/// <summary>
	/// A segment that reached its maximum raises startLV and asks the state to show the level-up.
	/// If more segments remain, the counters pause until OnLVUpInfoFinish resumes them; otherwise
	/// the cash sound plays and the state moves to the reward icons.
	/// </summary>
	private void OnExpBarCountFinish (UICountSlider countSlider)
	{
		if (LevelInstance != null && InstanceLevelInfo != null && 
		    expBar != null && expBar.GetComponent<UICountSlider>() != null) {
			if (startLV >= playerMaxLv) {
				CurrentState.ShowRewardIcon();
				return;
			}

			if (countSlider.EndNum >= countSlider.MaxNum) {
				if (startLV < playerMaxLv) {
					startLV ++;
					CurrentState.ShowLVUpInfo();
				}
			}

			if (expLV.Count > 0) {
				endProcessState = true;
				PauseRewardValueAnimation (true);
			} else {
				PlayCashSound();
				CurrentState.ShowRewardIcon();
			}

			expBar.GetComponent<UICountSlider>().DisplayEndingValue ();
		}
	}

	private void OnExpBarStopFinish (UICountSlider countSlider)
	{
		if (expBar != null && expBar.GetComponent<UISlider>() != null) {
			float exp = CurrentExp;
			float nextLV = CurrentRequireExp;
			expBar.GetComponent<UISlider>().sliderValue = exp / nextLV;
		}
	}
	
	/// <summary>
	/// Rebuilds the pre-battle level by walking back from the current values. Example: level 5, 30
	/// exp, reward 150, level 4 needs 200. First 30 is queued and the reward drops to 120, which is
	/// more than 30, so the level becomes 4 with 200. Then 200 is queued, the reward becomes -80,
	/// and 200 - 120 leaves 80. The result is expLV [200, 30], startExp 80 and startLV 4.
	/// </summary>
	private void CaculateExpList (float expReward)
	{
		float rest = CurrentExp;
		int oldLV = CurrentLV;
		
		// When the player was already at max level before the battle, no queue is built and the
		// bar starts from the current values.
		if (CrossSceneDataModel.Instance.intTable["bfLeaveBattleLV"] == playerMaxLv) {
			startExp = rest;
			startLV = oldLV;
			return;
		}

		expLV = new List<float> ();
		do {
			// A level above the maximum is clamped to the maximum with zero experience.
			if ( oldLV > playerMaxLv ) {
				rest = 0;
				oldLV = playerMaxLv;
				break;
			}

			expLV.Insert(0,rest);
			
			// Walks back only while the previous level's entry exists in the table; level 1, or a
			// missing entry, stops the walk.
			if( (oldLV - 1 > 0) && (oldLV -1 < CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData.Count) && (CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData [oldLV -1] != null)) {
				int LVExpRange = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData [oldLV - 1].m_RequiredExp;
				float rewardBefore = expReward;
				expReward = expReward - rest;
				// If the reward fits inside this level's experience, the start point lies in this
				// level and the loop ends, since the reward is now zero or less.
				if ((rest - rewardBefore) >= 0) {
					rest = rest - rewardBefore;
				} else {
					oldLV--;
					rest = LVExpRange;
				}
			}else{
				break;
			}
		}
		while (expReward > 0);
		
		startExp = rest;
		startLV = oldLV;
	}

	private void EnableRewardNextStep ()
	{
		endProcessState = false;
	}

	#endregion

	#region Show Rewards

	/// <summary>
	/// Resets the panel to page 0. The page buttons show only when the drops exceed one page, and
	/// with no drops the state jumps straight to confirm.
	/// </summary>
	public void DisplayRewardIcons ()
	{
		touchScrollPanel.Page = 0;
		List<Game.Card> displayCards = new List<Game.Card>();
		displayCards.AddRange(DropCards);
		EnablesCButtonsBtn (displayCards.Count > iconPrePage);
		if (displayCards.Count <= 0) {
			CurrentState = ConfirmBtnState;
		}
	}
	
	/// <summary>
	/// WaitForSeconds follows Time.timeScale, so at 1.3 the 0.2 s delay takes about 0.15 s of real
	/// time.
	/// </summary>
	IEnumerator DelayStateChange (BattleResultState state)
	{
		yield return new WaitForSeconds (stateChangeDelay);
		CurrentState = state;
	}
	
	/// <summary>
	/// Compares the level data at startLV with the level below (floored at 0). For each cap that
	/// rose, the filled template is appended with the separator, and the trailing separator is
	/// removed. The second label shows the stamina recovery.
	/// </summary>
	public void DisplayLVUpInfo ()
	{
		int nowLV = startLV;
		int lastLV = (nowLV - 1) > 0 ? nowLV - 1 : 0;
		StringBuilder sb = new StringBuilder ();

		Game.PlayerLevelData playerLVData = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData [nowLV];
		Game.PlayerLevelData oldPlayerLVData = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData [lastLV];

		if( playerLVData != null && oldPlayerLVData != null ){
			if( playerLVData.m_MaxLeadingCapacity > oldPlayerLVData.m_MaxLeadingCapacity ){
				string atkBuyDesc = lvUpInfoStr[0];
				atkBuyDesc = atkBuyDesc.Replace("<$t>",playerLVData.m_MaxLeadingCapacity.ToString());
				sb.Append(atkBuyDesc);
				sb.Append(lvUpInfoSpliteStr);
			}
			if( playerLVData.m_MaxStamina > oldPlayerLVData.m_MaxStamina ) {
				string staBuyDesc = lvUpInfoStr[1];
				staBuyDesc = staBuyDesc.Replace("<$t>", playerLVData.m_MaxStamina.ToString());
				sb.Append(staBuyDesc);
				sb.Append(lvUpInfoSpliteStr);
			}
			if( playerLVData.m_FriendNum > oldPlayerLVData.m_FriendNum ) {
				string frdBuyDesc = lvUpInfoStr[2];
				frdBuyDesc = frdBuyDesc.Replace("<$t>", playerLVData.m_FriendNum.ToString());
				sb.Append(frdBuyDesc);
				sb.Append(lvUpInfoSpliteStr);
			}
			
			int lastIdx = sb.ToString().LastIndexOf(lvUpInfoSpliteStr);
			if( lastIdx != -1 ) {
				sb.Remove(lastIdx,1);
			}
		}
		
		if (lvUpInfos [0] != null && lvUpInfos [0].GetComponent<UILabel>() != null) {
			lvUpInfos [0].GetComponent<UILabel>().text = sb.ToString ();
		}
		
		if (lvUpInfos [1] != null && lvUpInfos [1].GetComponent<UILabel>() != null) {
			lvUpInfos [1].GetComponent<UILabel>().text = string.Format(staminaRecoverStr,playerLVData.lvUpStaminaRecovery);
		}
	}

	/// <summary>
	/// Builds the level-up message text like DisplayLVUpInfo, but reads through Get, puts each item
	/// on its own line and always ends with the stamina recovery line.
	/// </summary>
	private string GenerateLVUpString ()
	{
		int nowLV = startLV;
		int lastLV = (nowLV - 1) > 0 ? nowLV - 1 : 0;
		StringBuilder sb = new StringBuilder ();

		Game.PlayerLevelData playerLVData = CommonData.Instance.PlayerLevelDataTable.Get (nowLV);
		Game.PlayerLevelData oldPlayerLVData = CommonData.Instance.PlayerLevelDataTable.Get (lastLV);

		if (playerLVData != null && oldPlayerLVData != null) {
			if (playerLVData.m_MaxLeadingCapacity > oldPlayerLVData.m_MaxLeadingCapacity) {
				string atkBuyDesc = lvUpInfoStr [0];
				atkBuyDesc = atkBuyDesc.Replace ("<$t>", playerLVData.m_MaxLeadingCapacity.ToString ());
				sb.Append (atkBuyDesc);
				sb.Append ("\n");
			}
			if (playerLVData.m_MaxStamina > oldPlayerLVData.m_MaxStamina) {
				string staBuyDesc = lvUpInfoStr [1];
				staBuyDesc = staBuyDesc.Replace ("<$t>", playerLVData.m_MaxStamina.ToString ());
				sb.Append (staBuyDesc);
				sb.Append ("\n");
			}
			if (playerLVData.m_FriendNum > oldPlayerLVData.m_FriendNum) {
				string frdBuyDesc = lvUpInfoStr [2];
				frdBuyDesc = frdBuyDesc.Replace ("<$t>", playerLVData.m_FriendNum.ToString ());
				sb.Append (frdBuyDesc);
				sb.Append ("\n");
			}
		}

		sb.Append (string.Format (staminaRecoverStr, playerLVData.lvUpStaminaRecovery));
		
		return sb.ToString ();
	}

	private void PlayExpBarSound ()
	{
		GameAudioManager.PlaySound (ExpSoundName, true);
		StartCoroutine (StopExpBarSound (countAnimationTime));
	}

	/// <summary>
	/// Loops the experience sound and starts a coroutine that stops it after the given time, which
	/// is scaled by Time.timeScale.
	/// </summary>
	private void PlayExpBarSound (float duration)
	{
		GameAudioManager.PlaySound (ExpSoundName, true);
		StartCoroutine (StopExpBarSound (duration));
	}
	
	private void PlayCashSound ()
	{
		GameAudioManager.PlayMultiSound ("Sound/UI/UI_Cash");
	}
	
	/// <summary>
	/// StopAllCoroutines ends every coroutine on this page, including a pending DelayStateChange,
	/// PageChangeFinish or other sound timers, not just the sound stop.
	/// </summary>
	public void StopExpBarSound ()
	{
		StopAllCoroutines ();
		GameAudioManager.StopSound ();
	}
	
	IEnumerator StopExpBarSound (float waitSec) 
	{
		yield return new WaitForSeconds (waitSec);
		StopExpBarSound ();
	}
	
	/// <summary>
	/// With more than one raid the title shows the 1-based page number of the scroll panel;
	/// otherwise it shows a fixed text.
	/// </summary>
	private void TitleTimes ()
	{
		if (RaidsTimes > 1) {
			raidsTitleTimes.GetComponent<UILabel> ().text = string.Format (MainUIGeneral.FormatString (5000364), touchScrollPanel.Page + 1);
		}else {
			raidsTitleTimes.GetComponent<UILabel> ().text = CommonData.Instance.TranslatedString (5000058);
		}
	}
	
	/// <summary>
	/// Locks card taps, dragging and arrows during the reveal, and routes page changes to
	/// OnDisplayRewardPageChange. Only the first half of rewardCardBtns is revealed; 20 entries
	/// give slots 0 to 9.
	/// </summary>
	public void StartPlayRewardCardList ()
	{
		EnableRewardCardsState (false);
		touchScrollPanel.IsEnableDrag = false;
		touchScrollPanel.ScrollPageChanged = OnDisplayRewardPageChange;
		nextBtn.GetComponent<UIImageButton>().isEnabled = false;
		prevBtn.GetComponent<UIImageButton>().isEnabled = false;
		cardDisplayList = new List<GameObject> ();
		cardDisplayList.AddRange (rewardCardBtns);
		
		cardDisplayList.RemoveRange (rewardCardBtns.Count / 2, (rewardCardBtns.Count / 2));
		
		displayIndex = -1;
		pageIndex = 0;
		PlayNextRewardCard ();
	}
	
	/// <summary>
	/// Resets the page z that RewardCardPlayFinish may have pushed back. With 10 per page and 23
	/// drops, the end of page 0 gives 10 &lt; 23, so it turns to page 1; page 1 gives 20 &lt; 23,
	/// so page 2. Inactive slots there are skipped, and 30 ≥ 23 ends the reveal.
	/// </summary>
	private void PlayNextRewardCard ()
	{
		Vector3 pos = gameObject.transform.localPosition;
		pos.z = 0.0f;
		gameObject.transform.localPosition = pos;

		if (doRunNext) {
			TitleTimes ();
			displayIndex++;
			if (displayIndex >= cardDisplayList.Count) {
				if ((pageIndex * Main.Instance.ResultCardList + displayIndex) < DropCards.Count) {
					pageIndex++;
					touchScrollPanel.NextPage ();
				} else {
					DisplayCardsEnd ();
				}
			} else {
				// Inactive slots and slots without a CardButton are skipped by recursing to the
				// next index.
				if (!(cardDisplayList [displayIndex].activeSelf)
						|| cardDisplayList [displayIndex].GetComponentInChildren<CardButton> () == null) {
					PlayNextRewardCard ();
				} else {
					cardDisplayList [displayIndex].GetComponentInChildren<CardButton> ().StartRewardButtonAnimation (RewardCardPlayFinish);
					cardDisplayList [displayIndex].GetComponentInChildren<CardButton> ().cardLV.enabled = true;
					cardDisplayList [displayIndex].GetComponentInChildren<CardButton> ().cardLVBackGround.enabled = true;
				}
			}
		}
	}
	
	/// <summary>
	/// A card gained for the first time that is not a ticket is removed from the first-time set, so
	/// it shows once. The page is pushed far back in z while the full card display opens, and that
	/// display's click continues the chain. Every other card continues at once.
	/// </summary>
	private void RewardCardPlayFinish (CardButton cb)
	{
		Game.Card ct = null;
		if (FirstTimeGainCards.TryGetValue (cb.ButtonCard.ID, out ct)) {
			if (cb.ButtonCard.Info.Type != Game.CardType.Ticket) {
				Vector3 pos = gameObject.transform.localPosition;
				pos.z = 50000.0f;
				gameObject.transform.localPosition = pos;
				FirstTimeGainCards.Remove (cb.ButtonCard.ID);
				ShowCardTextureDisplay (cb.ButtonCard);
			} else {
				PlayNextRewardCard ();
			}
		} else {
			PlayNextRewardCard ();
		}
	}
	
	/// <summary>
	/// Ignored once the reveal has passed the list or when the current card is already sped up.
	/// </summary>
	public void SpeedUpSingleRewardCard ()
	{
		if (displayIndex >= cardDisplayList.Count) {
			return;
		}
		CardButton cb = cardDisplayList [displayIndex].GetComponentInChildren<CardButton> ();
		if (cb.IsSpeedUp) {
			return;
		}
		cb.SpeedUpRewardAnimation ();
	}

	/// <summary>
	/// Blocks PlayNextRewardCard while the page turn settles, then restarts the reveal at the first
	/// slot of the new page.
	/// </summary>
	IEnumerator PageChangeFinish(float wt) 
	{
		doRunNext = false;
		yield return new WaitForSeconds (wt);
		doRunNext = true;
		displayIndex = -1;
		PlayNextRewardCard ();
	}

	private void OnDisplayRewardPageChange (TouchScrollPanel src)
	{
		// Last page index, 0-based: 23 drops with 10 per page give 2 + 0 = 2, and 20 drops give 2
		// - 1 = 1.
		int TotalPage = DropCards.Count / Main.Instance.ResultCardList + ((DropCards.Count % Main.Instance.ResultCardList) == 0 ? -1 : 0);
		if (touchScrollPanel.Page == 0) {
			prevBtn.SetActive(false);
		} else {
			prevBtn.SetActive(true);
		}

		if (touchScrollPanel.Page >= TotalPage) {
			nextBtn.SetActive(false);
		} else {
			nextBtn.SetActive(true);
		}
		StartCoroutine (PageChangeFinish(0.55f));
	}
	
	private void EnableRewardCardsState (bool enable)
	{
		for (int i = 0; i < rewardCardBtns.Count; i++) {
			if (rewardCardBtns [i].GetComponentInChildren<CardButton> () != null) {
				rewardCardBtns [i].GetComponentInChildren<CardButton> ().isEnabled = enable;
			}
		}
	}
	
	/// <summary>
	/// Restores taps, dragging, arrows and the normal page callback, removes the screen button,
	/// redraws the cards as normal buttons and enters the confirm state.
	/// </summary>
	private void DisplayCardsEnd ()
	{
		EnableRewardCardsState (true);
		touchScrollPanel.IsEnableDrag = true;
		touchScrollPanel.ScrollPageChanged = OnTSPPageChanged;
		nextBtn.GetComponent<UIImageButton>().isEnabled = true;
		prevBtn.GetComponent<UIImageButton>().isEnabled = true;
		DisableScreenButton ();
		UpdateCurrentCardState ();
		CurrentState = ConfirmBtnState;
	}
	
	private void UpdateCurrentCardState ()
	{
		foreach (GameObject go in rewardCardBtns) {
			if (go.activeSelf) {
				CardButton cb = go.GetComponentInChildren<CardButton> ();
				if (cb != null) {
					cb.ForegroundSprite.enabled = false;
					cb.ShowCardButton (cb.ButtonCard, CardEnable.Normal, false, SortType.Rank, false);
				}
			}
		}
	}
	
	/// <summary>
	/// Only one card display may exist, found by its clone name; if one is already open this call
	/// does nothing.
	/// </summary>
	private void ShowCardTextureDisplay (Game.Card card)
	{
		GameObject texCard = GameObject.Find ("CardTextureDisplay(Clone)");
		if (texCard == null) {
			CardTextureDisplay.Properties cDP = new CardTextureDisplay.Properties ();
			cDP.card = new Game.Card[]{card};
			cDP.OnScreenClick = new UIPageEventHandler (
					delegate (UIPageAnimation page) {
						PlayNextRewardCard ();
					});
			
			CardTextureDisplay.Show (gameObject.transform.parent.gameObject, new Vector3 (0, 0, -3), cDP);
		}
	}
	
	private void ShowCardTextureDisplay (Game.Card[] cards)
	{
		GameObject texCard = GameObject.Find ("CardTextureDisplay(Clone)");
		if (texCard == null) {
			CardTextureDisplay.Properties cDP = new CardTextureDisplay.Properties ();
			cDP.card = cards;
			cDP.OnScreenClick = OnTextureDisplayAllFinish;
			
			CardTextureDisplay.Show (gameObject.transform.parent.gameObject, new Vector3 (0, 0, -3), cDP);
		}
	}
	
	/// <summary>
	/// Pauses the value counters while the level-up effect loads; DisplayLVUpSFX receives the
	/// asset.
	/// </summary>
	public void StartLVUpSFXLoading ()
	{
		PauseRewardValueAnimation (true);
		assetModel = new ABAssetModel ();
		assetModel.GetAsset (lvUpSFX, DisplayLVUpSFX);
	}

	/// <summary>
	/// Places the effect at the bottom panel position, 5 units lower in local z. It then schedules
	/// the sounds, the tap wiring after lvUpEnableClickTime and the auto-finish after lvUpStayTime.
	/// </summary>
	private void DisplayLVUpSFX (Object asset)
	{
		assetModel = null;
		GameObject loadObj = asset as GameObject;

		GameObject go = NGUITools.AddChild (this.gameObject, loadObj);
		go.transform.position = Main.Instance.GetBottomPanelPostion ();
		Vector3 localPos = go.transform.localPosition;
		localPos.z -= 5;
		go.transform.localPosition = localPos;
		_lvUpSFX = go;
		Invoke ("PlayLVUpSound", lvUpSoundDelay);
		Invoke ("PlayLVUpLabelSound", lvUpLabelSoundDelay);
		Invoke ("AddLVUpUIButtonMessage", lvUpEnableClickTime);
		Invoke ("OnLvUpSFXFinish", lvUpStayTime);
	}
	
	/// <summary>
	/// Wired only after a delay, so a tap during the first second cannot skip the effect.
	/// </summary>
	private void AddLVUpUIButtonMessage ()
	{
		if (_lvUpSFX != null) {
			MainUIGeneral.AddUIButtonMessage (_lvUpSFX, gameObject, "OnLVUpSFXClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(_lvUpSFX, catagory, lvUpBtnName);
			MainUIGeneral.AddDoubleClickPreventer (_lvUpSFX);
		}
	}

	private void PlayLVUpSound ()
	{
		GameAudioManager.PlaySound (lvUpSound);
	}

	private void PlayLVUpLabelSound ()
	{
		GameAudioManager.PlayMultiSound (lvUpLabelSound);
	}

	/// <summary>
	/// Assumes each of the four value objects carries a UICountLabel from AddUICount.
	/// </summary>
	private void PauseRewardValueAnimation (bool pause)
	{
		moneyValue.GetComponent<UICountLabel>().PauseCounter = pause;
		raidsValue.GetComponent<UICountLabel>().PauseCounter = pause;
		friendValue.GetComponent<UICountLabel>().PauseCounter = pause;
		expValue.GetComponent<UICountLabel>().PauseCounter = pause;
	}
	
	private void OnLvUpSFXFinish ()
	{
		if (_lvUpSFX != null) {
			Destroy (_lvUpSFX);
			_lvUpSFX = null;
		}
		
		ShowLVUpInfoMessageBox ();
	}
	
	/// <summary>
	/// Shows the level-up box and removes the gacha tab's lock once the level reaches GachaOpen. Of
	/// the activity, PVP and legend thresholds, only the first one the level meets is used. If its
	/// static flag is still 0, the flag is set and a feature-open box replaces this one after
	/// lvUpStayTime + 1; otherwise the normal close path runs.
	/// </summary>
	private void ShowLVUpInfoMessageBox ()
	{
		UIMessageBoxInfo msgClass = new UIMessageBoxInfo ();
		msgClass.title = CommonData.Instance.TranslatedString (5000031);
		msgClass.infomation = GenerateLVUpString ();
		msgClass.infoPivot = UIWidget.Pivot.Center;

		_msgBox = UIMessageBox.Show (msgClass, this.gameObject.transform.parent.gameObject.GetComponent<UIPanel> ());

		if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.GachaOpen)
		{
			if( Main.Instance.topFrame.underlineButtons[4].transform.FindChild("Lock") != null ) {
				Destroy((Main.Instance.topFrame.underlineButtons[4].transform.FindChild("Lock")).gameObject);
			}
		}
		
		Main.Instance.CheckInviteCodeLevel();

		if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.ActivityOpenLevel) {
			if(FightingFinish.ActivityOpenStageID == 0)
			{
				FightingFinish.ActivityOpenStageID = 1;
				Invoke("ActivityOpen", lvUpStayTime+1.0f);
			}
			else{
				Invoke ("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
				Invoke ("OnLVUpInfoFinish", lvUpStayTime+1.0f);
			}
			
		}
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.PVPOpenLevel) {
			if(FightingFinish.LastPvpOpenPageID == 0)
			{
				FightingFinish.LastPvpOpenPageID = 1;
				Invoke("PvpOpen", lvUpStayTime+1.0f);
			}
			else{
				Invoke ("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
				Invoke ("OnLVUpInfoFinish", lvUpStayTime+1.0f);
			}

		}
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.LegendOpenStage) {
			if(FightingFinish.LegendOpenStageID == 0)
			{
				FightingFinish.LegendOpenStageID = 1;
				Invoke("LegendOpen", lvUpStayTime+1.0f);
			}
			else{
				Invoke ("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
				Invoke ("OnLVUpInfoFinish", lvUpStayTime+1.0f);
			}
			
		}
		else {
			Invoke ("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
			Invoke ("OnLVUpInfoFinish", lvUpStayTime+1.0f);
		}
	}
	/// <summary>
	/// Closes the current box with its collider off, so it takes no clicks while leaving, then
	/// shows the PVP notice with the usual tap and auto-close timers. ActivityOpen and LegendOpen
	/// work the same way with their own text.
	/// </summary>
	private void PvpOpen ()
	{
		if (_msgBox != null) {
			if (_msgBox.gameObject.GetComponent<BoxCollider> () != null) {
				_msgBox.gameObject.GetComponent<BoxCollider> ().enabled = false;
			}
			_msgBox.LeaveFunction (null);
			_msgBox = null;
		}
		
		UIMessageBoxInfo msgClass = new UIMessageBoxInfo ();
		msgClass.title = CommonData.Instance.TranslatedString (5000031);
		msgClass.infomation = MainUIGeneral.FormatString(5000280);
		msgClass.infoPivot = UIWidget.Pivot.Center;
		
		_msgBox = UIMessageBox.Show (msgClass, this.gameObject.transform.parent.gameObject.GetComponent<UIPanel> ());
		Invoke ("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
		Invoke ("OnLVUpInfoFinish", lvUpStayTime+1.0f);
	}
	private void ActivityOpen ()
	{
		if (_msgBox != null) {
			if (_msgBox.gameObject.GetComponent<BoxCollider> () != null) {
				_msgBox.gameObject.GetComponent<BoxCollider> ().enabled = false;
			}
			_msgBox.LeaveFunction (null);
			_msgBox = null;
		}
		
		UIMessageBoxInfo msgClass = new UIMessageBoxInfo ();
		msgClass.title = CommonData.Instance.TranslatedString (5000031);
		msgClass.infomation = MainUIGeneral.FormatString(5000385);
		msgClass.infoPivot = UIWidget.Pivot.Center;
		
		_msgBox = UIMessageBox.Show (msgClass, this.gameObject.transform.parent.gameObject.GetComponent<UIPanel> ());
		Invoke ("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
		Invoke ("OnLVUpInfoFinish", lvUpStayTime+1.0f);
	}
	private void LegendOpen ()
	{
		if (_msgBox != null) {
			if (_msgBox.gameObject.GetComponent<BoxCollider> () != null) {
				_msgBox.gameObject.GetComponent<BoxCollider> ().enabled = false;
			}
			_msgBox.LeaveFunction (null);
			_msgBox = null;
		}
		UIMessageBoxInfo msgClass = new UIMessageBoxInfo ();
		msgClass.title = CommonData.Instance.TranslatedString (5000031);
		msgClass.infomation = MainUIGeneral.FormatString(5000384);
		msgClass.infoPivot = UIWidget.Pivot.Center;
		
		_msgBox = UIMessageBox.Show (msgClass, this.gameObject.transform.parent.gameObject.GetComponent<UIPanel> ());
		Invoke ("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
		Invoke ("OnLVUpInfoFinish", lvUpStayTime+1.0f);
	}
	/// <summary>
	/// Destroys the effect and box at once, without the box's leave animation.
	/// </summary>
	public void EndLvUpInfo ()
	{
		if (_lvUpSFX != null) {
			Destroy (_lvUpSFX);
			_lvUpSFX = null;
		}
		
		if (_msgBox != null) {
			Destroy (_msgBox.gameObject);
			_msgBox = null;
		}
	}
	
	/// <summary>
	/// The collider covers the whole box, so any tap on it closes it; _msgBox must still be set
	/// when this fires.
	/// </summary>
	private void AddLvUpMsgBoxBtnMsg ()
	{
		NGUITools.AddWidgetCollider (_msgBox.gameObject);
		MainUIGeneral.AddUIButtonMessage (_msgBox.gameObject, gameObject, "OnLvUpMsgClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton (_msgBox.gameObject, catagory, lvUpMsgBoxName);
		MainUIGeneral.AddDoubleClickPreventer (_msgBox.gameObject);
	}
	
	/// <summary>
	/// Reached by timer or by tap; closes the box, resumes the counters and plays the next bar
	/// segment.
	/// </summary>
	private void OnLVUpInfoFinish()
	{
		if (_msgBox != null) {
			if (_msgBox.gameObject.GetComponent<BoxCollider> () != null) {
				_msgBox.gameObject.GetComponent<BoxCollider> ().enabled = false;
			}
			_msgBox.LeaveFunction (null);
			_msgBox = null;
		}
		
		PauseRewardValueAnimation (false);
		ContinueExpBarAnimation ();
	}

	#endregion

	#region Level Group
	/// <summary>
	/// A group with no reward goes straight to RewardInfoState. Otherwise the reward kind and
	/// amount are kept and the coin effect (English variant for EN) is loaded.
	/// </summary>
	private void LoadLevelGroupClear ()
	{
		Game.LevelInfo info = CommonData.Instance.LevelTable.Data[LevelInstance.m_InfoID];
		Game.LevelGroupInfo levelGroup = CommonData.Instance.LevelGroupTable.Data [info.LevelGroupID];

		if (levelGroup.m_RewardKind != Game.RewardKind.None) {
			rewardKind = levelGroup.m_RewardKind;
			rewardAmount = levelGroup.m_RewardAmount;
			assetModel = new ABAssetModel ();
			
			string sfxURL = (CommonData.lang == CommonData.Lang.EN)
			? "UILocal/SFX/ui_goldcoin_01_en" : "UILocal/SFX/ui_goldcoin_01";
				
			assetModel.GetAsset (sfxURL, DisplayLevelGroupClearSFX);
		} else {
			StartCoroutine ( DelayStateChange (RewardInfoState));
		}
	}

	/// <summary>
	/// Places the effect 10 units lower in local z, plays the sound, wires taps after a second and
	/// finishes after lvUpStayTime.
	/// </summary>
	private void DisplayLevelGroupClearSFX (object asset)
	{
		assetModel = null;
		GameObject loadObj = asset as GameObject;
		
		GameObject go = NGUITools.AddChild (this.gameObject, loadObj);
		Vector3 localPos = go.transform.localPosition;
		localPos.z -= 10;
		go.transform.localPosition = localPos;
		_levelGroupClearSFX = go;
		GameAudioManager.PlaySound (lvUpSound);
		Invoke ("SetupLevelGroupSFXBtn", lvUpEnableClickTime);
		Invoke ("LevelClearFinish", lvUpStayTime);
	}

	/// <summary>
	/// This box has no auto-close timer; it waits for a tap, which is wired after
	/// lvUpEnableClickTime.
	/// </summary>
	private void ShowLevelGroupClearInfo ()
	{
		UIMessageBoxInfo msgClass = new UIMessageBoxInfo ();
		msgClass.title = CommonData.Instance.TranslatedString (5000031);
		msgClass.infomation = GenerateLevelGroupClearInfo (rewardKind, (int)rewardAmount);
		msgClass.infoPivot = UIWidget.Pivot.Center;
		
		System.Action[] d = null;
		_msgBox = UIMessageBox.ShowCard (msgClass, this.gameObject.transform.parent.gameObject.GetComponent<UIPanel> (), (int)rewardKind, d);
		if (_msgBox != null) {
			GameAudioManager.PlaySound ("Sound/UI/UI_Tacky_prompt");
		}
		
		Invoke ("SetupLevelGroupMsgBtn", lvUpEnableClickTime);
	}
	
	public void EndLevelGroupClear ()
	{
		if (_levelGroupClearSFX != null) {
			Destroy (_levelGroupClearSFX);
			_levelGroupClearSFX = null;
		}
		
		if (_msgBox != null) {
			Destroy (_msgBox.gameObject);
			_msgBox = null;
		}
	}

	private void SetupLevelGroupSFXBtn ()
	{
		MainUIGeneral.AddUIButtonMessage (_levelGroupClearSFX, gameObject, "OnLevelClearSFXClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton (_levelGroupClearSFX, catagory, "LevelClearSFX");
		MainUIGeneral.AddDoubleClickPreventer (_levelGroupClearSFX);
	}
	
	private void SetupLevelGroupMsgBtn ()
	{
		MainUIGeneral.AddUIButtonMessage (_msgBox.gameObject, gameObject, "OnLevelClearMsgBoxClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer (_msgBox.gameObject);
	}

	/// <summary>
	/// CancelInvoke drops every pending Invoke on this page, so the timer path and the tap path
	/// cannot both run the finish.
	/// </summary>
	private void LevelClearFinish ()
	{
		CancelInvoke();
		if (_levelGroupClearSFX != null) {
			Destroy(_levelGroupClearSFX);
			_levelGroupClearSFX = null;
		}
		ShowLevelGroupClearInfo ();
	}
	
	private void LevelClearMsgFinish ()
	{
		CurrentState.DisplayNext ();
	}
	
	/// <summary>
	/// Kinds above 100 are treated as a card ID and named with " x amount". Lower kinds pick a
	/// message by kind - 1, so kind 2 uses the second entry.
	/// </summary>
	private string GenerateLevelGroupClearInfo (Game.RewardKind kind, int ammount)
	{
		int[] msgID = { 5000059, 5000060 };

		string ret = string.Empty;
		int idx = (int)kind - 1;
		if ((int)kind > 100) {
			ret = string.Format ( MainUIGeneral.FormatString (5000066) , MainUIGeneral.GenerateDefaultCard ((int)kind, false).Info.Name ," x "+ammount.ToString ());
		} else {
			ret = string.Format (MainUIGeneral.FormatString(msgID [idx]), ammount.ToString ());
		}
		return ret;
	}
	#endregion

	#endregion
	#region page function
	/// <summary>
	/// Scales the whole page from 0 to 1 in 0.2 s and starts the title slide 0.1 s later.
	/// </summary>
	public override void StartFunction (UIPageEventHandler fn, float durationTime)
	{
		allObj.transform.localScale = Vector3.zero;
		TweenScale.Begin (allObj, 0.2f, Vector3.one);
		Invoke ("StartTitlePos", 0.1f);
		base.StartFunction (fn, durationTime);
	}
	/// <summary>
	/// The anchors are disabled so they do not snap the title back during the 80-unit slide down.
	/// </summary>
	private void StartTitlePos()
	{
		if(sCTitle != null){
			sCTitle.gameObject.transform.GetComponent<UIAnchor>().enabled = false;
			skipBtn.gameObject.transform.GetComponent<UIAnchor>().enabled = false;
			TweenPosition.Begin (sCTitle.gameObject, 0.2f, new Vector3(sCTitle.gameObject.transform.localPosition.x, sCTitle.gameObject.transform.localPosition.y-80.0f, sCTitle.gameObject.transform.localPosition.z));
		}
	}
	/// <summary>
	/// Reverses the entry: scales to 0 and slides the title up 80 units before the base leave runs.
	/// </summary>
	public override void LeaveFunction (UIPageEventHandler fn, float durationTime)
	{
		TweenScale.Begin (allObj, 0.2f, Vector3.zero);
		if(sCTitle != null){
			sCTitle.gameObject.transform.GetComponent<UIAnchor>().enabled = false;
			skipBtn.gameObject.transform.GetComponent<UIAnchor>().enabled = false;
			TweenPosition.Begin (sCTitle.gameObject, 0.2f, new Vector3(sCTitle.gameObject.transform.localPosition.x, sCTitle.gameObject.transform.localPosition.y+80.0f, sCTitle.gameObject.transform.localPosition.z));
		}
		base.LeaveFunction(fn, durationTime);
	}
	
	private void OnPageLeaveOK (UIPageAnimation page)
	{
		if (OnPageConfirm != null) {
			OnPageConfirm (this, 0);
		}
	}
	
	private void OnPageVIPOK (UIPageAnimation page)
	{
	}

	#endregion
	#region UI Process function

	/// <summary>
	/// The full-screen button lets a tap end the current state and advance; it reuses the course
	/// name at index 3.
	/// </summary>
	private void EnableScreenButton ()
	{
		if (screenBtn != null) {
			MainUIGeneral.AddUIButtonMessage (screenBtn, gameObject, "OnScreenBtnClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(screenBtn, catagory, names[3]);
			MainUIGeneral.AddDoubleClickPreventer (screenBtn);
		}
	}

	/// <summary>
	/// The collider is disabled first because Destroy is deferred to the end of the frame; clearing
	/// the field makes later calls skip.
	/// </summary>
	private void DisableScreenButton ()
	{
		if (screenBtn != null) {
			screenBtn.GetComponent<BoxCollider> ().enabled = false;
			Destroy (screenBtn);
			screenBtn = null;
		}
	}
	
	/// <summary>
	/// Doubles the speed of every timed step until a leave path resets Time.timeScale.
	/// </summary>
	private void OnSkipClick (GameObject go)
	{
		Time.timeScale = 2;
	}
	
	/// <summary>
	/// Destroys the win object, restores normal speed and leaves; OnPageLeaveOK then notifies the
	/// owner.
	/// </summary>
	private void OnConfirmClick (GameObject go)
	{
		CourseManager.Instance.NextStep (go.GetComponent<CourseButton> ());
		Destroy (this.win);
		Time.timeScale = 1;
		this.LeaveFunction(OnPageLeaveOK, animationDuration);
	}
	
	/// <summary>
	/// When stamina is below the level's cost, a box offers to use gold. Otherwise, if the
	/// non-general cards fill the capacity, the page leaves through OutOfBag; 120 cards with 30
	/// general and capacity 90 give 90 ≥ 90. In any other case nothing happens.
	/// </summary>
	private void OnReturnBattleClick (GameObject go)
	{
		List<Game.Card> victimList = new List<Game.Card>();
		foreach (Game.Card card in Game.GameApp.Instance.SelfData.CardAlbum.Values) {
			if (card.Info.Type == Game.CardType.General) {
				victimList.Add(card);
			}	
		}
		
		if (Game.GameApp.Instance.SelfData.Stamina < Main.Instance.CurrentLevel.StaminaCost) {
			UIMessageBox.Show(gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
				CommonData.Instance.TranslatedString(5000038),
				MainUIGeneral.FormatString(5000039),
				CommonData.Instance.TranslatedString(5000014),//"OK",
				UseGold,
				CommonData.Instance.TranslatedString(5000023),//"Cancel",
				null);
		}else if (Game.GameApp.Instance.SelfData.CardAlbum.Count - victimList.Count >= Game.GameApp.Instance.SelfData.CardCapacity){
			OutOfBag();
		}

	}
	
	private void OnNextBattleClick (GameObject go)
	{
		OutOfBag();
	}
	
	/// <summary>
	/// Needs more than 30 gold, 31 or more; the purchase reply goes to StaminaPurchased. With less
	/// gold, confirming the box leaves the page.
	/// </summary>
	public void UseGold()
	{
		if (Game.GameApp.Instance.SelfData.GoldCoin > 30)
		{
			Game.GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = StaminaPurchased;
			Game.GameApp.Instance.MsgHandler.PurchaseProduct(Game.ProductType.RecoverAllStamina, 0);
		}
		else
		{
			UIMessageBox.Show(gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
				CommonData.Instance.TranslatedString(5000038),
				CommonData.Instance.TranslatedString(5000624),
				CommonData.Instance.TranslatedString(5001112),
				OnLeaveCompleted3,
				CommonData.Instance.TranslatedString(5000023),//"Cancel",
				null);
		}
	}
	
	/// <summary>
	/// Restores normal speed before the leave animation, because the result screen may have sped it
	/// up.
	/// </summary>
	public void OutOfBag()
	{
		
		Time.timeScale = 1;
		LeaveFunction (OutBagOk, animationDuration);
	}
	
	void OutBagOk (UIPageAnimation page)
	{
	}
	
	
	public void OnLeaveCompleted3()
	{
		Time.timeScale = 1;
		LeaveFunction (OnPageVIPOK, animationDuration);
	}
	
	/// <summary>
	/// Shows the success box and refreshes the user info after the stamina purchase.
	/// </summary>
	public void StaminaPurchased(WebMsg msg)
	{
		Game.PurchaseProductMsg receivedMsg = msg as Game.PurchaseProductMsg;
		Main.Instance.SendLocalPushNotification();

		UIMessageBox.Show (this.gameObject.transform.parent.gameObject.GetComponent<UIPanel> (),
			CommonData.Instance.TranslatedString (5000038),
			CommonData.Instance.TranslatedString (5000622),
			CommonData.Instance.TranslatedString (5000014),
			null);
		
		Main.Instance.RefreshUserInfo();
	}


	/// <summary>
	/// Advances the course step, then turns the page when the panel exists.
	/// </summary>
	private void OnNextClick (GameObject go)
	{
		CourseManager.Instance.NextStep (go.GetComponent<CourseButton> ());
		if (touchScrollPanel != null) {
			touchScrollPanel.NextPage ();
		}
	}
	
	private void OnPrevClick (GameObject go)
	{
		CourseManager.Instance.NextStep (go.GetComponent<CourseButton> ());
		if (touchScrollPanel != null) {
			touchScrollPanel.PrevPage ();
		}
	}
	
	/// <summary>
	/// Taps are ignored while CourseManager.Instance.StepRecord holds a value; otherwise the
	/// current state ends and moves on.
	/// </summary>
	private void OnScreenBtnClick (GameObject go)
	{
		if (!string.IsNullOrEmpty(CourseManager.Instance.StepRecord))
		{
			return;
		}
		else
		{
			CourseManager.Instance.NextStep (go.GetComponent<CourseButton> ());
			CurrentState.EndState ();
			CurrentState.DisplayNext ();
		}
	}
	
	/// <summary>
	/// Removing the button message and cancelling every pending Invoke stops a second tap or the
	/// auto-finish timer from running OnLvUpSFXFinish again.
	/// </summary>
	private void OnLVUpSFXClick (GameObject go)
	{
		UIButtonMessage btnMsg = go.GetComponent<UIButtonMessage>();
		if (btnMsg != null) {
			Destroy (btnMsg);
		}
		CancelInvoke ();
		CourseManager.Instance.NextStep (go.GetComponent<CourseButton> ());
		OnLvUpSFXFinish ();
	}
	
	/// <summary>
	/// Same guard as the effect click: the pending auto-close is cancelled before the box closes
	/// through OnLVUpInfoFinish.
	/// </summary>
	private void OnLvUpMsgClick (GameObject go)
	{
		UIButtonMessage btnMsg = go.GetComponent<UIButtonMessage>();
		if (btnMsg != null) {
			Destroy (btnMsg);
		}
		CancelInvoke ();
		if (go.GetComponent<UIButtonMessage> () != null) {
			Destroy (go.GetComponent<UIButtonMessage> ());
		}
		CourseManager.Instance.NextStep (go.GetComponent<CourseButton> ());
		OnLVUpInfoFinish ();
	}
	
	/// <summary>
	/// The collider goes off first so a second tap cannot start the finish twice.
	/// </summary>
	private void OnLevelClearSFXClick (GameObject go)
	{
		go.GetComponent<BoxCollider> ().enabled = false;
		LevelClearFinish ();
	}
	
	/// <summary>
	/// Cancels pending invokes and closes the box with its collider off, then lets the state
	/// advance.
	/// </summary>
	private void OnLevelClearMsgBoxClick (GameObject go)
	{
		go.GetComponent<BoxCollider> ().enabled = false;
		CancelInvoke ();
		if (_msgBox != null) {
			_msgBox.gameObject.GetComponent<BoxCollider> ().enabled = false;
			_msgBox.LeaveFunction (null);
			_msgBox = null;
		}
		LevelClearMsgFinish ();
	}

	#endregion
	
	#region Delegate function
	/// <summary>
	/// Appends the page's items to rewardCardBtns and lays them out with the same grid formula as
	/// the card backs, so they land on the placeholders.
	/// </summary>
	private void OnTSPLayoutPage (GameObject[] items)
	{
		rewardCardBtns.AddRange (items);
		for (int i = 0; i < items.Length; i++) {
			if (items [i] != null) {
				items [i].name = RewardIconName + i.ToString ();
				Vector3 pos = rewardCardBtnStartPos;
				pos.x += xDis * (i % iconPreLine);
				pos.y -= yDis * (i / iconPreLine);
				items [i].transform.localPosition = pos;
				items [i].transform.localScale = new Vector3(1,1,1);
			}
		}
	}
	
	private void OnTSPButtonClick (GameObject items)
	{
	}
	
	/// <summary>
	/// The first call destroys the placeholder backs. Before the confirm state, cards show as
	/// reward icons with their level hidden until the reveal; in the confirm state they are normal
	/// buttons with colliders on. Slots with no data are hidden.
	/// </summary>
	private void OnTSPMakeItems (GameObject item, object data, string callbackAdapter)
	{
		if (backIconsList != null) {
			for (int i = 0; i < backIconsList.Count; i++) {
				Destroy (backIconsList [i]);
			}
			backIconsList.Clear();
			backIconsList = null;
		}
		CardButton ccc = item.GetComponent<CardButton>();
		Game.Card card = (Game.Card) data;
		if (ccc != null && data != null) {
			if (CurrentState != ConfirmBtnState) {
				ccc.ShowRewardIconButton (card);
				ccc.cardLV.enabled = false;
				ccc.cardLVBackGround.enabled = false;
			} else {
				ccc.gameObject.GetComponent<BoxCollider> ().enabled = true;
				ccc.ShowCardButton (card);
			}
			ccc.RewardGrid = sCRewardGrid;
		}
		item.SetActive (data == null ? false : true);
	}
	
	/// <summary>
	/// Updates the title page number, hides the previous arrow on page 0 and the next arrow on the
	/// last page.
	/// </summary>
	private void OnTSPPageChanged (TouchScrollPanel src)
	{
		TitleTimes ();
		int TotalPage = DropCards.Count / Main.Instance.ResultCardList + ((DropCards.Count % Main.Instance.ResultCardList) == 0 ? -1 : 0);
		if (touchScrollPanel.Page == 0) {
			prevBtn.SetActive(false);
		} else {
			prevBtn.SetActive(true);
		}
		if (touchScrollPanel.Page >= TotalPage) {
			nextBtn.SetActive(false);
		} else {
			nextBtn.SetActive(true);
		}
	}
	
	private void OnTextureDisplayAllFinish (UIPageAnimation uiPageAnimation)
	{
		DisplayCardsEnd ();
	}
	
	#endregion
	#region - Finalize -
	
	/// <summary>
	/// Hands this page to MRelease.ClearAllObjectPoint when it is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint( this );
	}

	#endregion
}
