/*
 * Runs a five-tab guild screen built with NGUI: main (member list, announcement, log), members,
 * donations, challenges and rewards. Show builds the panel and prefab, binds widgets by fixed
 * index and opens the tab stored in the static m_iCamp. Each tab handler checks the DoChangeTab
 * guard, clears every tab through CloseUI, sets m_iCamp and sends a request through
 * GameApp.Instance.MsgHandler after pointing the matching Listener slot at a callback here.
 * Callbacks parse the JSON reply, update SelfData.GuildData, build item objects from prefabs and
 * finally clear DoChangeTab. A failed reply falls back to an IsHaveGuild check that ends on
 * MainPage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
using GLib;
using LitJson;
using System.Linq;

public class GuildMainPage : UIPageManager.UIPage
{
	private string catagory = "GuildMainPage";
	public override string Name { get { return "GuildMainPage"; } }
	public GuildPage	guildPage;
	public float scrollBarValue;
	public delegate void Callback();
	#region define 

	/// <summary>
	/// Index of the active tab: 0 main, 1 members, 2 donate, 3 challenge, 4 reward. -1 means none
	/// is chosen yet, and SetupAniTop turns it into 0. It is static, so it outlives the page
	/// object; FakeHiding sets it back to -1.
	/// </summary>
	public static int	m_iCamp = -1;
	
	/// <summary>
	/// Root of the instantiated content prefab. FakeHiding sets it to null, which makes the next
	/// Show rebuild the content and rebind every widget.
	/// </summary>
	private GameObject basicUI	;
	/// <summary>
	/// Holds the prefab's collects array. SetupBasicWidget reads it by position, so its order must
	/// match the indices used there.
	/// </summary>
	private WidgetsCollector widgets    ;    
	#region 分頁上方
	private GameObject GuildAnnouncementScrollBar;
	private GameObject GuildLogScrollBar         ;
	private GameObject GuildLogScrollView        ;
	private GameObject GuildMemberScrollBar      ;
	private GameObject GuildMemberScrollView     ;
	
	private GameObject GuildMain                 ;     
	private GameObject GuildMember               ;
	private GameObject GuildDonate               ;     
	private GameObject GuildChallenge            ;  
	private GameObject GuildReward               ;  
	#endregion

	#region 分頁
	private GameObject GuildMainScrollView       ;
	private GameObject GuildMainScrollBar        ;
	private GameObject GuildDonateScrollView     ;
	private GameObject GuildDonateScrollBar      ;
	private GameObject GuildChallengeScrollView  ;
	private GameObject GuildChallengeScrollBar   ;
	private GameObject GuildRewardScrollView     ;
	private GameObject GuildRewardScrollBar      ;
	#endregion
	private GameObject GuildCoin               ;

	/// GuildMain
	private UILabel GuildAnnounceTitle;
	private UILabel GuildAnnounceInfo;
	/// <summary>
	/// Announcement text taken from the input when it is submitted. It is copied into the label
	/// only after the server confirms the change.
	/// </summary>
	private string GuildAnnounceInfo_FinishUse;
	/// GuildMember
	private UILabel GuildLogTitle;
	private UILabel GuildLogInfo;
	private GameObject EditIcon;
	private GameObject GuildStore;
	private UILabel GuildStoreName;
	
	private UILabel GuildID;
	private UILabel GuildMemberCount;
	private UILabel GuildName;
	private UITexture FlagUP;
	private UITexture FlagMID;
	private UITexture FlagDOWN;
	private UILabel activityPoints;
	private GameObject GuildIcon;
	private UISprite WantIn;
	
	/// <summary>
	/// PrivateMessage and PublicMessage keep the hex-encoded form sent by the server. They are
	/// decoded with HexUTF8Decode only when shown: the private one as the main-tab announcement,
	/// the public one when handed to GuildManagerPage.
	/// </summary>
	private string PrivateMessage = string.Empty;
	/// <summary>
	/// Filled in ParseGuildInfo with one string per JSON entry. CheckWainIn compares these strings
	/// with SelfData.AccountID. SetGuildData hands this same list object to GuildData, so each
	/// later refill is also visible there.
	/// </summary>
	private List<string> VicePresidentList = new List<string>();
	private List<string> GuildMembersList = new List<string>();
	private string PublicMessage = string.Empty;

	/// GuildReward
	private UILabel Guild_Level;
	private UILabel GuildRewardTitle;
	
	private string GName = string.Empty;
	private string GetFlagUP = string.Empty;
	private string GetFlagMID = string.Empty;
	private string GetFlagDOWN = string.Empty;

	public string AnnouncementStr = string.Empty;
	/// <summary>
	/// Keeps the text typed into the announcement editor when the user cancels.
	/// OnCheckCloseAnnounce empties it once the user confirms the discard.
	/// </summary>
	private string TempAnnouncementStr = string.Empty;
	
	/// <summary>
	/// Seconds that RunSetGuildScrollValue and RunLogScrollBar wait before they reveal a list and
	/// reset its scroll position.
	/// </summary>
	private float delayTime = 0.25f;

	/// <summary>
	/// Last known role of the local player. OnGetJob sets it from any successful server reply;
	/// OnBtnClicked sets it from the cached role flags in large guilds.
	/// </summary>
	public static GuildJob CheckJob = GuildJob.NormalMember;
	private List<GuildLog> logList = new List<GuildLog>();
	/// <summary>
	/// Member-count threshold. Guilds with at most 30 entries in GuildMembersList query the server
	/// on each tab or button action (member refresh, GetJob). Larger guilds reuse cached SelfData.
	/// For example, 31 members makes OnGuildMember rebuild from the cache without sending a
	/// request.
	/// </summary>
	private int checkRealTimeMaxCounts = 30;

	private List<GameObject> guildMainItemList = new List<GameObject>();
	private List<GameObject> guildMemberItemList = new List<GameObject>();
	private List<GameObject> guildDonateItemList = new List<GameObject>();
	private List<GameObject> guildChallengeItemList = new List<GameObject>();
	/// <summary>
	/// Rounds whose key divided by 10000 equals a challenge group ID, keyed by round ID. Rebuilt in
	/// SetGridChallengeItem.
	/// </summary>
	public  Dictionary<int, RoundInfo> guildChallengeRoundDic = new Dictionary<int, RoundInfo> ();
	/// <summary>
	/// Rounds of opened groups keyed by enemy group ID; only the first round per enemy group is
	/// kept.
	/// </summary>
	private Dictionary<int, RoundInfo> guildShowRoundDic = new Dictionary<int, RoundInfo> ();
	/// <summary>
	/// Rounds keyed by the GeneralId of their drop entry. The keys are the reward cards listed on
	/// the reward tab.
	/// </summary>
	private Dictionary<int, RoundInfo> showItemRoundDic = new Dictionary<int, RoundInfo> ();
	private List<LevelData> levelDataList = new List<LevelData>();
	private List<GameObject> guildRewardItemList = new List<GameObject>();

	public GameObject guildMainItemPref;
	public GameObject guildMemberItemPref;
	public GameObject guildDonateItemPref;
	public GameObject guildChallengeItemPref;
	public GameObject guildRewardItemPref;
	public GameObject guildDonateContentsPref;
	public GameObject guildDonateExpItemPref;

	/// <summary>
	/// Both dictionaries are keyed by donate ID as the server sends it. In donateTimesDic, key 0
	/// holds the value copied into GuildDonateItem.CanDonateTimes.
	/// </summary>
	private Dictionary<int,int> donateExpDic = new Dictionary<int, int>();
	private Dictionary<int, int> donateTimesDic = new Dictionary<int, int>();
	public Dictionary<int, LevelGroupInfo> challengeList = new Dictionary<int, LevelGroupInfo>();
	/// <summary>
	/// Maps each reward entry to its applied quantity. SortGiftId orders the entries by this value,
	/// largest first.
	/// </summary>
	private Dictionary<GuildRewardObj, int> rewardSortDic = new Dictionary<GuildRewardObj, int>();
	public	UILabel	GuildDonateCount;
	public	GameObject	InfoIcon;
	public	GameObject GuildMainScrollPanel;
	public	GameObject GuildMemberScrollpanel;
	public	GameObject GuildRewardScrollPanel;
	#endregion
	#region old param
	// top
	private GameObject	panel;
	private UIGeneralTopTitle topTitle;
	public	UIPageManager manager;
	private bool useFakeHiding = false;
	private GameObject	aniTop;
	private GameObject AddIcon;
	
	#endregion

	// guild data
	private long GuildMoney;
	private long GuildPoint;
	private long GuildExp;
	private int MemberQuantity;
	public int GuildLevel;
	public long Master;
	private int LvRestriction;
	private int NewAddRestriction;
	private long SecCreateTime;
	private long GID;
	private long GuildActivityPoint;
	private UILabel CoinValue;
	public static UIMessageBox targetMsgBox;
	/// <summary>
	/// Re-entry guard for tab switches. Each tab handler sets it before it starts and ignores
	/// clicks while it is true. The end of each build clears it: after a frame, after the scroll
	/// coroutine, or in ToMainPage.
	/// </summary>
	private bool DoChangeTab = false;

	/// <summary>
	/// Pending actions for the asynchronous role check. OnBtnClicked sets exactly one of them
	/// before GetJob, and OnGetJob or OnRefreshInfo reads them when the reply arrives.
	/// </summary>
	private bool doGuildIcon = false;
	private bool doEditIcon = false;
	
	private List<Card> GeneralList;
	private int sortType = 0;

	/// <summary>
	/// Set by GoToBattleRoundPage. While it is true, OnGuildChallenge skips its special case for a
	/// click on the challenge tab when that tab is already selected.
	/// </summary>
	private bool useGoToBattle;
	/// <summary>
	/// Static flag that GoToBattleRoundPage raises and every Show lowers again.
	/// </summary>
	public static bool USEGOTOBATTLEROUNDPAGE = false;
	public Callback afterBuyAction;
	
	#region override
	/// <summary>
	/// Card InfoID that FindSelfCardInCardAlbum looks for when the player's own card is opened.
	/// </summary>
	public static int TargetInfoId = 0;	
	/// <summary>
	/// Static applicant and gift lists, cleared and refilled on each OnGetApplicationGift reply.
	/// </summary>
	public static List<GuildApplyMember> guildApplyMemberList = new List<GuildApplyMember>();
	public static List<GuildApplyGift> guildApplyGiftList = new List<GuildApplyGift>();
	#endregion
	/// <summary>
	/// Two paths. If both panel and content still exist, only the tab bar is recreated and ShowUI
	/// reactivates the current tab's root, without any server request. Otherwise it creates what is
	/// missing: after FakeHiding the panel survives but basicUI is null, so only the content is
	/// rebuilt. It then clears all tabs and dispatches on m_iCamp, with any unknown value falling
	/// back to the main tab.
	/// </summary>
	public override void Show( UIPageManager.UIPage p )
	{
		Main.Instance.topFrame.goodsBar.gameObject.SetActive (false);
		Main.Instance.topFrame.goodsBuy.SetActive (false);

		// Called before either branch, and ShowUI calls it again on the fast path, so the top
		// frame receives a push on every Show.
		Main.Instance.topFrame.PushTopObj();

		USEGOTOBATTLEROUNDPAGE = false;
		if (panel != null && basicUI != null) {
			SetupAniTop ();
			ShowUI();
		} else {
			if (panel == null) 
			{
				panel   = NGUITools.AddChild( p.PagePanel.gameObject );		
				panel.name = "GuildPanel";
				panel.AddComponent<UIPanel>();
			}
			SetupAniTop ();
			if (basicUI == null) {
				SetupBasicUI( panel );
				SetupBasicWidget();
				SetupInfo();
			}
			CloseUI();
			switch (m_iCamp)
			{
			case 0 :
				OnGuildMain();
				break;
			case 1 :
				OnGuildMember();
				break;
			case 2 :
				OnGuildDonate();
				break;
			case 3 :
				OnGuildChallenge();
				break;
			case 4 :
				OnGuildReward();
				break;
			default:
				OnGuildMain ();
				break;
			}
			// The add icon is hidden only on the rebuild path; the fast path leaves it as it was.
			AddIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Restores the goods bar and destroys the whole panel with the content inside it. Unity's
	/// overloaded null check then reports panel as null, so the next Show builds everything again.
	/// </summary>
	public override void Hide()
	{
		Main.Instance.topFrame.goodsBar.gameObject.SetActive (true);
		Main.Instance.topFrame.goodsBuy.SetActive (true);

		Destroy( panel );
	}
	private void SetupBasicUI( GameObject parent )
	{
		// Loads the prefab from Resources and parents it under the page panel. A missing asset
		// makes the load return null, and NGUITools then receives a null prefab.
		GameObject page = NGUITools.AddChild( parent, Resources.Load("UILocal/Prefabs/GuildMainPanelContents") as GameObject );
		page.name = "GuildMainPanelContents";
		widgets = page.GetComponent<WidgetsCollector>();
		basicUI = page;
	}
	
	/// <summary>
	/// Binds widgets by position in the prefab's collects array. The indices are not in field
	/// order; for example the challenge tab root is 11 and the main scroll view is 20. An entry
	/// that is not a GameObject casts to null, and the following GetComponent then throws
	/// NullReferenceException.
	/// </summary>
	private void SetupBasicWidget()
	{
		GuildAnnouncementScrollBar 			= widgets.collects[0] as GameObject;
		GuildLogScrollBar 					= widgets.collects[1] as GameObject;
		GuildMemberScrollBar 				= widgets.collects[2] as GameObject;
		GuildMemberScrollView 				= widgets.collects[3] as GameObject;

		GuildMain 							= widgets.collects[4] as GameObject;
		GuildMember 						= widgets.collects[5] as GameObject;
		GuildDonate 						= widgets.collects[6] as GameObject;
		GuildChallenge 						= widgets.collects[11] as GameObject;
		GuildReward 						= widgets.collects[12] as GameObject;
		
		
		GuildMainScrollView 				= widgets.collects[20] as GameObject;
		GuildMainScrollBar 					= widgets.collects[21] as GameObject;
		GuildDonateScrollView 				= widgets.collects[7] as GameObject;
		GuildDonateScrollBar 				= widgets.collects[8] as GameObject;
		GuildChallengeScrollView 			= widgets.collects[9] as GameObject;
		GuildChallengeScrollBar 			= widgets.collects[10] as GameObject;
		GuildRewardScrollView 				= widgets.collects[13] as GameObject;
		GuildRewardScrollBar 				= widgets.collects[14] as GameObject;
		
		GuildCoin 						    = widgets.collects[15] as GameObject;
		GuildAnnounceTitle 					= (widgets.collects[16] as GameObject).GetComponent<UILabel>();
		GuildAnnounceInfo 					= (widgets.collects[17] as GameObject).GetComponent<UILabel>();
		
		GuildLogTitle 						= (widgets.collects[18] as GameObject).GetComponent<UILabel>();
		GuildLogInfo 						= (widgets.collects[19] as GameObject).GetComponent<UILabel>();
		EditIcon 						    = widgets.collects[22] as GameObject;
		GuildStore 							= widgets.collects[23] as GameObject;
		GuildStoreName 						= (widgets.collects[24] as GameObject).GetComponent<UILabel>();

		GuildID 							= (widgets.collects[25] as GameObject).GetComponent<UILabel>();
		GuildMemberCount 					= (widgets.collects[26] as GameObject).GetComponent<UILabel>();
		GuildName 							= (widgets.collects[27] as GameObject).GetComponent<UILabel>();
		FlagUP 								= (widgets.collects[28] as GameObject).GetComponent<UITexture>();
		FlagMID 							= (widgets.collects[29] as GameObject).GetComponent<UITexture>();
		FlagDOWN 							= (widgets.collects[30] as GameObject).GetComponent<UITexture>();
		activityPoints 						= (widgets.collects[31] as GameObject).GetComponent<UILabel>();
		GuildIcon 							= widgets.collects[32] as GameObject;
		WantIn 								= (widgets.collects[33] as GameObject).GetComponent<UISprite>();
		Guild_Level 						= (widgets.collects[34] as GameObject).GetComponent<UILabel>();
		GuildRewardTitle 					= (widgets.collects[35] as GameObject).GetComponent<UILabel>();
		GuildLogScrollView 					= widgets.collects[36] as GameObject;
		AddIcon 							= widgets.collects[37] as GameObject;
		CoinValue 							= (widgets.collects[38] as GameObject).GetComponent<UILabel>();
		GuildDonateCount 				    = (widgets.collects[39] as GameObject).GetComponent<UILabel>();
		InfoIcon                            = widgets.collects[40] as GameObject;
		GuildMainScrollPanel                = widgets.collects[41] as GameObject;
		GuildMemberScrollpanel              = widgets.collects[42] as GameObject;
		GuildRewardScrollPanel              = widgets.collects[43] as GameObject;
	}
	
	private void SetupInfo ()
	{
		// Static labels are filled from the translation table once per content build. The log
		// label starts empty until GetGuildLog fills it.
		GuildAnnounceTitle.text = CommonData.Instance.TranslatedString( 5061003 );
		GuildAnnounceInfo.text  = CommonData.Instance.TranslatedString( 507014 );		
		
		GuildLogTitle.text  	= CommonData.Instance.TranslatedString( 5061004 );
		GuildLogInfo.text  		= string.Empty;
		GuildStoreName.text  	= CommonData.Instance.TranslatedString( 5061008 );

		GuildRewardTitle.text  	= CommonData.Instance.TranslatedString( 5061010 );
		// Guild coins are read from slot 4 of SelfData.pvpPoint; RefreshCoin re-reads the same
		// slot.
		CoinValue.text = GameApp.Instance.SelfData.pvpPoint[4].ToString();
	}

	/// <summary>
	/// Re-reads the coin balance, then re-checks whether the donate buttons must be locked.
	/// </summary>
	public void RefreshCoin()
	{
		CoinValue.text = GameApp.Instance.SelfData.pvpPoint[4].ToString();
		RefreshDonateStatus ();
	}

	/// <summary>
	/// Disables every donate item's button only when the count equals GameSettings.GuildDonateTimes
	/// exactly. Nothing here turns the buttons back on.
	/// </summary>
	public void RefreshDonateStatus()
	{
		if(GuildDonateItem.CanDonateTimes == GameSettings.Instance.GuildDonateTimes)
		{
			foreach (GameObject i in guildDonateItemList) 
			{
				i.GetComponent<GuildDonateItem>().SetBtnStatus(false);
			}
		}
	}
	/// <summary>
	/// Looks the UIPanel up on every access, so it throws once panel has been destroyed.
	/// </summary>
	public override UIPanel PagePanel{ get { return panel.GetComponent<UIPanel>(); } }
	public override void Initialize( UIPageManager manager )
	{
		this.manager = manager;
	}

	List<Card> CardList 
	{
		// Re-fetched from MainUIGeneral on every access; nothing is cached.
		get { return MainUIGeneral.GetCardAlbumList(); }
	}

	void Start ()
	{
	}

	/// <summary>
	/// fake destroy for fast
	/// </summary>
	public void FakeHiding()
	{
		Main.Instance.topFrame.goodsBar.gameObject.SetActive (true);
		Main.Instance.topFrame.goodsBuy.SetActive (true);

		Destroy( aniTop );
		Destroy( basicUI );
		useFakeHiding = true;
		aniTop = null;
		basicUI = null;
		m_iCamp = -1;
	}
    #region 分頁位置定位
    private void SetupAniTop()
	{
		UIGeneralTopTitle topTitle = null;
		
		// Labels, sprite names and callbacks are parallel arrays: entry i of each describes tab i,
		// matching the m_iCamp values.
		string[] labelList = {	CommonData.Instance.TranslatedString( 5061005 ),
			CommonData.Instance.TranslatedString( 5061006 ),
			CommonData.Instance.TranslatedString( 5061007 ),
			CommonData.Instance.TranslatedString( 5061009 ),
			CommonData.Instance.TranslatedString( 5061010 )};
		string[] spriteList = {"GuildMainTab", "GuildMember", "GuildDonateTab", "GuildChallengeTab", "GuildRewardTab"};
		List<EventDelegate.Callback> cbList = new List<EventDelegate.Callback>(){new EventDelegate.Callback( OnGuildMain ), 
			new EventDelegate.Callback( OnGuildMember ), 
			new EventDelegate.Callback( OnGuildDonate ), 
			new EventDelegate.Callback( OnGuildChallenge ), 
			new EventDelegate.Callback( OnGuildReward )};
		
		if( m_iCamp == -1 )
			m_iCamp = 0;
		// 5 is the number of tabs passed with the arrays, and m_iCamp selects the tab that starts
		// highlighted.
		topTitle = UIGeneralTopTitle.ShowTop( panel, CommonData.Instance.TranslatedString( 5060001 ),
		                                     new UIGeneralTopTitle.btnCallBack(OnBackPage), new UIGeneralTopTitle.btnCallBack(GotoMainPage),
		                                     labelList, spriteList, cbList, 5, m_iCamp, false );
		topTitle.gameObject.name = "Ani_Top";

		aniTop = topTitle.gameObject;
	}
    #endregion
    #region 頁面切換
    /// <summary>
    /// Sets m_iCamp to 0 so a later visit opens the main tab, pops back to the root page and pushes
    /// MainPage. FakeHiding is not called on this route.
    /// </summary>
    void GotoMainPage()
	{
		m_iCamp = 0;
		CourseManager.Instance.NextStepForSendMessage();
		manager.PopPagesTo( 0 );
		manager.PushPage("MainPage");
	}

	/// <summary>
	/// Advances the tutorial step, tears down the content with FakeHiding and pushes the coin store
	/// page.
	/// </summary>
	public void GotoStoreCoin()
	{
		CourseManager.Instance.NextStepForSendMessage();
		FakeHiding();
		manager.PushPage("StoreCoinSelectPage");
	}
    #endregion

    /// <summary>
    /// 公會簡介
    /// </summary>
	void OnQAInfoBtn()
	{
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject ui = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            PageQAInfo info = ui.GetComponent<PageQAInfo>();
            info.ShowInfo(507017, false);
            // Vector3.back is (0, 0, -1), so the info popup sits at z = -600 relative to the
            // panel.
            ui.transform.localPosition = Vector3.back * 600;
        }
	}
	
	/// <summary>
	/// Must run before any tab is built. It hides all five tab roots, destroys the item objects of
	/// every list and sets each scroll bar to 0, so items from the previous tab neither stack up
	/// nor keep their old scroll offset.
	/// </summary>
	void CloseUI()
	{
		GuildMain.SetActive(false);
		GuildMember.SetActive(false);
		GuildDonate.SetActive(false);
		GuildChallenge.SetActive(false);
		GuildReward.SetActive(false);

		DestoryGuildItem(guildMainItemList);
		DestoryGuildItem(guildMemberItemList);
		DestoryGuildItem(guildDonateItemList);
		DestoryGuildItem(guildChallengeItemList);
		DestoryGuildItem(guildRewardItemList);

		GuildMainScrollBar.GetComponent<UIScrollBar>().value = 0.0f;
		GuildMemberScrollBar.GetComponent<UIScrollBar>().value = 0.0f;
		GuildDonateScrollBar.GetComponent<UIScrollBar>().value = 0.0f;
		GuildChallengeScrollBar.GetComponent<UIScrollBar>().value = 0.0f;
		GuildRewardScrollBar.GetComponent<UIScrollBar>().value = 0.0f;
	}

	/// <summary>
	/// Destroys each entry that Unity still reports as alive, then empties the list. A null or
	/// empty list is left untouched.
	/// </summary>
	private void DestoryGuildItem(List<GameObject> targetList)
	{
		if(targetList != null && targetList.Count > 0)
		{
			foreach(GameObject item in targetList)
			{
				if(item != null)
				{
					Destroy(item);
				}
			}
			targetList.Clear();
		}
	}
	////////////// on sim tab btn
	void OnGuildMain()
	{
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			manager.PushPage("DayPassPage");
			return ;
		}
		if (DoChangeTab)
		{
			return;
		}
		DoChangeTab = true;
		CloseUI();

		m_iCamp = 0;
		RefreshGuildInfo();
		aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick( 0 );		

		/// Btn
		GameObject button1 = EditIcon;
		// Each call replaces the child label text with the given string and registers OnBtnClick
		// as the handler; OnBtnClicked tells the buttons apart by object identity.
		SetupBtn(button1, "EditIcon");
		GameObject button2 = GuildIcon;
		SetupBtn(button2, "GuildIcon");
		GameObject button3 = GuildStore;
		SetupBtn(button3, "GuildStore");
		GameObject button4 = InfoIcon;
		SetupBtn(button4, "InfoIcon");
	}
	
	#region send Message
	/// <summary>
	/// Refresh the guild info & guild members.
	/// </summary>
	public void RefreshGuildInfo()
	{
		GameApp.Instance.MsgHandler.Listener.OnGetGuildInfo = OnGetGuildInfo;
		GameApp.Instance.MsgHandler.GetGuildInfo();
	}

	#region get, set member
	/// <summary>
	/// Builds a member record from one JSON entry. Job codes map as 0 → None, 1 → Master, 2 →
	/// VicePresident, and 3 or any other value → NormalMember. The player name is hex-decoded, and
	/// the guild name comes from GName, so ParseGuildInfo must have run first. Numeric fields are
	/// turned into text and parsed with int.Parse, which throws OverflowException for values
	/// outside the int range.
	/// </summary>
	public GuildMemberState GetGuildMemberState(JSONObject jobj)
	{
		
		long accountId = long.Parse(jobj.GetField("accountid").ToString());
		GLib.GUtJsSerializeRead jread = new GLib.GUtJsSerializeRead (jobj);
		string temppn = string.Empty;
		temppn = jread.ReadString("playername",string.Empty);
		string playerName = GLib.GUtJsSerializeRead.HexUTF8Decode (temppn);
		string guildName = GName;
		int jobCode = int.Parse (jobj.GetField ("job").n.ToString ());
		GuildJob job = GuildJob.NormalMember;
		switch (jobCode) {
		case 0:
			job = GuildJob.None;
			break;
		case 1:
			job = GuildJob.Master;
			break;
		case 2:
			job = GuildJob.VicePresident;
			break;
		case 3:
			job = GuildJob.NormalMember;
			break;
		default:
			job = GuildJob.NormalMember;
			break;
		}
		GuildMemberState item = new GuildMemberState(accountId, playerName, guildName, job);
		item.loginTime = long.Parse (jobj.GetField("logintime").l.ToString ());
		
		int GuildPoint = int.Parse(jobj.GetField("point").l.ToString ());
		item.GuildPoint = GuildPoint;
		
		int ActivityPoint = int.Parse(jobj.GetField("activitypoint").l.ToString ());
		item.ActivityPoint = ActivityPoint;
		
		item.Message = string.Empty;

		int Level = int.Parse (jobj.GetField ("level").l.ToString ());
		item.Level = Level;
		
		int pvpPower = int.Parse (jobj.GetField ("pvppower").l.ToString ());
		item.PvpPower = pvpPower;
		
		JSONObject card = jobj.GetField ("cardleader");
		item.CardLeader = card;
		return item;
	}
	
	/// <summary>
	/// Adds the member only if its account ID is new, so for a duplicate ID the first entry wins.
	/// </summary>
	private void SetGuildMemberState(JSONObject jobj)
	{
		GuildMemberState item = GetGuildMemberState(jobj);
		if (!GameApp.Instance.SelfData.GuildData.GuildMembers.ContainsKey(item.GetAccountID))
		{
			GameApp.Instance.SelfData.GuildData.AddNewMember(item);
		}
	}
	
	/// <summary>
	/// Rebuilds the member dictionary as masters, then vice presidents, then normal members,
	/// keeping the previous order inside each group. Members with job None are left out. The result
	/// relies on a freshly built Dictionary with no removals enumerating in insertion order, which
	/// holds in practice for .NET's Dictionary.
	/// </summary>
	private void SortMember()
	{
		Dictionary<long, GuildMemberState> JobMaster 		     = new Dictionary<long, GuildMemberState>();
		Dictionary<long, GuildMemberState> JobVicePresident      = new Dictionary<long, GuildMemberState>();
		Dictionary<long, GuildMemberState> JobNormalMember  	 = new Dictionary<long, GuildMemberState>();
		Dictionary<long, GuildMemberState> DicResult      		 = new Dictionary<long, GuildMemberState>();
		
		foreach (var item in GameApp.Instance.SelfData.GuildData.GuildMembers) 
		{		
			if(item.Value.Getjob == GuildJob.Master)
			{
				JobMaster.Add(item.Key, item.Value);
			}
			else if(item.Value.Getjob == GuildJob.VicePresident)
			{
				JobVicePresident.Add(item.Key, item.Value);
			}
			else if(item.Value.Getjob == GuildJob.NormalMember)
			{
				JobNormalMember.Add(item.Key, item.Value);
			}
		}
		
		DicResult.Clear ();
		
		foreach (var item in JobMaster) 
		{
			DicResult.Add(item.Key, item.Value);
		}
		
		foreach (var item in JobVicePresident) 
		{
			DicResult.Add(item.Key, item.Value);
		}
		
		foreach (var item in JobNormalMember) 
		{
			DicResult.Add(item.Key, item.Value);
		}
		
		GameApp.Instance.SelfData.GuildData.GuildMembers = DicResult;
	}
	
	/// <summary>
	/// On success it clears the cached members, adds one state per list entry and sorts them by
	/// job. It then builds items for the tab that is still active. For the main tab it uses a
	/// recycled ScrollPanel sized to the member count. For the members tab it creates grid items at
	/// once, fills them one frame later and reveals them through the scroll coroutine. Any failure
	/// goes to the IsHaveGuild fallback.
	/// </summary>
	private void OnGetGuildMemberAll(WebMsg msg)
	{
		GetGuildMemberAll getGuildMemberAllMsg = msg as GetGuildMemberAll;
		if (getGuildMemberAllMsg._result)
		{
			JSONObject j = new JSONObject(getGuildMemberAllMsg._jsString);
			GameApp.Instance.SelfData.GuildData.GuildMembers.Clear();
			foreach (JSONObject a in getGuildMemberAllMsg._jsString.list)
			{
				SetGuildMemberState(a);
			}
			SortMember();
			if (m_iCamp == 0)
			{
				foreach(GameObject item in guildMainItemList )
				{
					if(item != null)
					{
						Destroy(item);
					}
				}
				guildMainItemList.Clear();//移除item時清除陣列
				
				GuildMain.SetActive(true);
				guildMainItemList = GuildMainScrollPanel.GetComponent<ScrollPanel>().init( GameApp.Instance.SelfData.GuildData.GuildMembers.Count, guildMainItemPref, UIScrollView.Movement.Vertical, true, false);
				
				int index = 0;
				foreach (var item in GameApp.Instance.SelfData.GuildData.GuildMembers)
				{
					// ScrollPanel.init returns exactly one object per member, so the running index
					// pairs the i-th returned item with the i-th member in sorted order.
					GuildMainItem entry = guildMainItemList[index].GetComponent<GuildMainItem>();
					entry.parent = this.gameObject;
					entry.SetItem(item.Value);
					index++;
				}

				// The main tab has no reveal coroutine, so the guard is released one frame after
				// the items are filled.
				CDaemon.CallAfterOneFrame(()=>
				                          {
					DoChangeTab = false;
				});
			}
			else if (m_iCamp == 1)
			{
				foreach(GameObject item in guildMemberItemList )
				{
					if(item != null)
					{
						Destroy(item);
					}
				}
				guildMemberItemList.Clear();//移除item時清除陣列
				
				foreach (var item in GameApp.Instance.SelfData.GuildData.GuildMembers)
				{
					GameObject card = NGUITools.AddChild(GuildMemberScrollView, guildMemberItemPref);
					GuildMemberItem entry = card.GetComponent<GuildMemberItem>();
					entry.parent = this.gameObject;
					guildMemberItemList.Add(card);
				}
				// The items are created in this frame but filled in the next one. The coroutine
				// started below keeps the tab root hidden for 0.25 seconds, which covers that
				// fill.
				CDaemon.CallAfterOneFrame(()=>
				                          {
					int index = 0;
					foreach (var item in GameApp.Instance.SelfData.GuildData.GuildMembers)
					{
						GuildMemberItem entry = guildMemberItemList[index].GetComponent<GuildMemberItem>();
						entry.SetItem(item.Value);
						index++;
					}
				});
				StartCoroutine(RunSetGuildScrollValue(delayTime, GuildMemberScrollView, GuildMemberScrollBar, GuildMember));
			}
		}
		else
		{
			GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = CheckHaveGuild;
			GameApp.Instance.MsgHandler.IsHaveGuild ();
		}
	}
	
	/// <summary>
	/// Waits wt seconds, then activates the tab root and enables its UIGrid so the children are
	/// laid out. It pins the scroll view's content pivot to the top and resets its position so the
	/// list starts at the first item, and finally releases DoChangeTab.
	/// </summary>
	private IEnumerator RunSetGuildScrollValue(float wt, GameObject scrollView, GameObject scrollBar, GameObject targetUI)
	{
		yield return new WaitForSeconds(wt);
		targetUI.SetActive(true);
		scrollView.GetComponent<UIGrid>().enabled = true;
		scrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
		scrollView.GetComponent<UIScrollView>().ResetPosition();					
		DoChangeTab = false;	
	}
	#endregion
	#region ParseGuildInfo
	/// <summary>
	/// Parses the guild object of a GetGuildInfo reply into fields. The flag textures are loaded
	/// right away. Some numbers are read through .n and others through .l, then parsed. The name is
	/// hex-decoded, while the messages stay encoded. The member and vice-president lists are
	/// cleared and refilled with one string per JSON entry.
	/// </summary>
	private void ParseGuildInfo(string resultJson)
	{
		JSONObject j = new JSONObject(resultJson, true);
		
		JSONObject guild = j.GetField("guild");
		GetFlagUP = guild.GetField("FlagUp").str;
		GetFlagMID = guild.GetField("FlagMid").str;
		GetFlagDOWN = guild.GetField("FlagDown").str;
		SetGuildIcon(GetFlagUP, GetFlagMID, GetFlagDOWN);
		
		GuildLevel = int.Parse(guild.GetField("GuildLevel").n.ToString());
		GuildMoney = long.Parse(guild.GetField("GuildMoney").l.ToString()); 
		GuildPoint = long.Parse(guild.GetField("GuildPoint").l.ToString()); 
		GuildExp = long.Parse(guild.GetField("GuildExp").l.ToString()); 
		GuildActivityPoint = long.Parse(guild.GetField("GuildActivityPoint").l.ToString()); 
		
		MemberQuantity = int.Parse(guild.GetField("MemberQuantity").n.ToString()); 
		
		Master = guild.GetField("Master").l; 
		
		PublicMessage = guild.GetField("PublicMessage").str; 
		
		PrivateMessage = guild.GetField("PrivateMessage").str; 
		
		SecCreateTime = long.Parse(guild.GetField("CreateTime").l.ToString()); 
		
		GID = long.Parse(guild.GetField("ID").l.ToString()); 
		GName = GUtJsSerializeRead.HexUTF8Decode (guild.GetField ("Name").str);
		
		LvRestriction = int.Parse(guild.GetField("LvRestriction").n.ToString()); 
		
		NewAddRestriction = int.Parse(guild.GetField("NewAddRestriction").n.ToString()); 
		
		JSONObject member = guild.GetField("GuildMembers");
		GuildMembersList.Clear();
		foreach (JSONObject item in member.list)
		{
			GuildMembersList.Add(item.ToString());
		}

		JSONObject vice = guild.GetField("VicePresident");
		VicePresidentList.Clear();
		foreach (JSONObject item in vice.list)
		{
			VicePresidentList.Add(item.ToString());
		}
	}
	#endregion
	/// <summary>
	/// Ons the get guild info.
	/// </summary>
	/// <param name="msg">Message.</param>
	private void OnGetGuildInfo(WebMsg msg)
	{
		GetGuildInfo getGuildInfoMsg = msg as GetGuildInfo;
		if (getGuildInfoMsg._result)
		{
			ParseGuildInfo(getGuildInfoMsg.resultJson);
			SetGuildData();
			
			GuildName.text = GName;//GuildName
			GuildID.text =   CommonData.Instance.TranslatedString(5061001) + GID.ToString();//ID
			List<int> DonateIDList = CommonData.Instance.GuildDonateDataTable.DonateIDList;
			GuildTable.GuildDonateData entry = new GuildTable.GuildDonateData();
			entry = CommonData.Instance.GuildDonateDataTable.Data[DonateIDList[0]];
			GuildMemberCount.text = CommonData.Instance.TranslatedString(5061002) + GuildMembersList.Count + " / " + CommonData.Instance.MoreNumTable.Data[entry.Effect][GuildLevel];//GuildMemberCount
			GuildAnnounceInfo.text = GUtJsSerializeRead.HexUTF8Decode(PrivateMessage);
			Guild_Level.text = CommonData.Instance.TranslatedString(5000322) + " " + GuildLevel; //等級
			
			CheckWainIn();
			
			// The log is parsed from a second copy of the raw reply with every backslash removed,
			// which also removes any escape sequences in that text.
			JSONObject j = new JSONObject(getGuildInfoMsg.resultJson.ToString().Replace("\\",""), false);
			JSONObject guildlog = j.GetField("guildlog");
			GetGuildLog(guildlog);
			
			RefreshMember();
		}
		else 
		{
			GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = CheckHaveGuild;
			GameApp.Instance.MsgHandler.IsHaveGuild ();
		}
	}
	/// <summary>
	/// Both outcomes end on MainPage after the box is closed; only the message shown depends on the
	/// IsHaveGuild result.
	/// </summary>
	void CheckHaveGuild(WebMsg msg)
	{
		IsHaveGuild getIsHaveGuild = msg as IsHaveGuild;
		
		if (getIsHaveGuild._result) 
		{
			UIMessageBox.Show( new UIMessageBoxInfo(){ title = CommonData.Instance.TranslatedString(5000031), infomation = CommonData.Instance.TranslatedString( 506011 ), okString = CommonData.Instance.TranslatedString(5001259) },
			                  PagePanel, ()=>{ToMainPage();});
		}
		else
		{
			UIMessageBox.Show( new UIMessageBoxInfo(){ title = CommonData.Instance.TranslatedString(5000031), infomation = CommonData.Instance.TranslatedString( 5061080 ), okString = CommonData.Instance.TranslatedString(5001259) },
			                  PagePanel, ()=>{ToMainPage();});
		}
	}

	/// <summary>
	/// Opens the guild shop only when the IsHaveGuild check succeeds; otherwise it shows the leave
	/// message and returns to MainPage.
	/// </summary>
	void CheckHaveGuildStore(WebMsg msg)
	{
		IsHaveGuild getIsHaveGuild = msg as IsHaveGuild;
		
		if (getIsHaveGuild._result) 
		{
			FakeHiding();
			manager.PushPage("GuildShopPage");
		}
		else
		{
			UIMessageBox.Show( new UIMessageBoxInfo(){ title = CommonData.Instance.TranslatedString(5000031), infomation = CommonData.Instance.TranslatedString( 5061080 ), okString = CommonData.Instance.TranslatedString(5001259) },
			                  PagePanel, ()=>{ToMainPage();});
		}
	}

	/// <summary>
	/// Only Master and VicePresident pass. CheckJob is updated on any successful reply, whatever
	/// the job. If both flags were set, doGuildIcon wins and opens the manager page with the
	/// decoded public message; doEditIcon opens the announcement editor. Flags of a player who does
	/// not pass stay as they were.
	/// </summary>
	private void OnGetJob(WebMsg msg)
	{
		GetJob getJobMsg = msg as GetJob;
		if (getJobMsg._result)
		{
			bool pass = false;
			switch (getJobMsg._job)
			{
			case GuildJob.Master:
				pass = true;
				break;
			case GuildJob.VicePresident:
				pass = true;
				break;
			case GuildJob.NormalMember:
				break;
			case GuildJob.None:
				break;
			}
			
			CheckJob = getJobMsg._job;
			
			if (pass)
			{
				if (doGuildIcon)
				{
					FakeHiding();
					GuildManagerPage targetPage = manager.PushPage("GuildManagerPage").GetComponent<GuildManagerPage>();
					targetPage.guildPage = guildPage;
					targetPage.AnnouncementStr = GUtJsSerializeRead.HexUTF8Decode(PublicMessage);
					doGuildIcon = false;
					UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.GuildMainPage, UIButtonRecordTable.buttonName.enterGuildManagerPage, false);
				}
				else if (doEditIcon)
				{
					ShowGuildAnnouncement();
					doEditIcon = false;
				}
			}
		}
		else
		{
			GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = CheckHaveGuild;
			GameApp.Instance.MsgHandler.IsHaveGuild ();
		}
	}
	
	/// <summary>
	/// Announcement
	/// </summary>
	private void ShowGuildAnnouncement()
	{
		UIMessageBox.ShowGuildAnnouncement(new UIMessageBoxInfo(){title = CommonData.Instance.TranslatedString(5061003), infomation = string.Empty, okString = CommonData.Instance.TranslatedString(5061011)},
		                                   this.PagePanel, GuildAnnounceInfo, 
		                                   ()=>{this.SubmitText();}, 
		                                   ()=>{TempAnnouncementStr = PagePanel.GetComponentInChildren<UIInput>().value;
			CheckCloseAnnounce();});
	}

	/// <summary>
	/// The first button confirms the discard through OnCheckCloseAnnounce. The second reopens the
	/// editor after 0.5 seconds.
	/// </summary>
	private void CheckCloseAnnounce()
	{
		UIMessageBox.Show( this.PagePanel ,
		                  MainUIGeneral.FormatString(5002111),
		                  MainUIGeneral.FormatString(5061107),
		                  MainUIGeneral.FormatString(5061075), OnCheckCloseAnnounce,
		                  MainUIGeneral.FormatString(5061076), ()=>
		                  {CDaemon.DelayCall(0.5f,()=>{
			ShowGuildAnnouncement();});
		});
	}

	private void OnCheckCloseAnnounce()
	{
		TempAnnouncementStr = string.Empty;
	}
	
	/// <summary>
	/// Works like OnGetJob, but decides from the role flags on the refreshed GuildData instead of a
	/// server job reply. Each flag is cleared after it is handled, whatever the player's role.
	/// </summary>
	private void OnRefreshInfo(WebMsg msg)
	{
		GetGuildInfo getGuildInfoMsg = msg as GetGuildInfo;
		if (getGuildInfoMsg._result)
		{
			ParseGuildInfo(getGuildInfoMsg.resultJson);
			SetGuildData();
			
			if (doGuildIcon)
			{
				if (GameApp.Instance.SelfData.GuildData.IsMaster || GameApp.Instance.SelfData.GuildData.IsVicePresident)
				{
					FakeHiding();
					GuildManagerPage targetPage = manager.PushPage("GuildManagerPage").GetComponent<GuildManagerPage>();
					targetPage.guildPage = guildPage;
					targetPage.AnnouncementStr = GUtJsSerializeRead.HexUTF8Decode(PublicMessage);
				}
				doGuildIcon = false;
			}
			
			if (doEditIcon)
			{
				if (GameApp.Instance.SelfData.GuildData.IsMaster || GameApp.Instance.SelfData.GuildData.IsVicePresident)
				{
					ShowGuildAnnouncement();
				}
				doEditIcon = false;
			}
		}
		else
		{
			GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = CheckHaveGuild;
			GameApp.Instance.MsgHandler.IsHaveGuild ();
		}
	}
	
	/// Log	
	/// <summary>
	/// Log
	/// </summary>
	private void ShowGuildLog()
	{
		string info = string.Empty;
		
		GuildLogInfo.gameObject.SetActive(false);
		foreach (var item in logList) 
		{
			info += item.Info + "\n";
		}
		info = info.Substring(0, info.Length - 1);
		GuildLogInfo.text = info;
		StartCoroutine(RunLogScrollBar(delayTime));
	}
	/// <summary>
	/// After the delay it reveals the label and resets the log scroll view to the top, so the view
	/// measures the new text.
	/// </summary>
	private IEnumerator RunLogScrollBar(float wt)
	{
		yield return new WaitForSeconds(wt);
		GuildLogInfo.gameObject.SetActive(true);
		GuildLogScrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
		GuildLogScrollView.GetComponent<UIScrollView>().ResetPosition();
	}

	/// <summary>
	/// Each log entry is built with the current guild name, so GName must already be parsed.
	/// </summary>
	private void CreateLog(JSONObject item)
	{
		GuildLog log = new GuildLog(item, GName);
		logList.Add(log);
	}
	
	/// <summary>
	/// Logs the handle.
	/// </summary>
	/// <param name="jobj">Jobj.</param>
	private void GetGuildLog(JSONObject jobj)
	{
		if (jobj.list.Count > 0)
		{
			logList.Clear();
			foreach (var item in jobj.list)
			{
				CreateLog(item);
			}
			ShowGuildLog();
		}
		else
		{
			GuildLogInfo.text = string.Empty;
		}
	}
	
	/// <summary>
	/// The applicant badge starts hidden. Only the master (AccountID equal to Master as text) or an
	/// account found in VicePresidentList requests the applicant list. The badge is shown again
	/// only if that list has entries.
	/// </summary>
	private   void CheckWainIn()
	{
		WantIn.enabled = false;
		if (GameApp.Instance.SelfData.AccountID == Master.ToString())
		{
			GameApp.Instance.MsgHandler.Listener.OnGetApplicationMember = OnGetApplicationMemberInfo;
			GameApp.Instance.MsgHandler.GetApplicationMember();
		}
		else
		{
			bool check = false;
			foreach (var item in VicePresidentList)
			{
				if (GameApp.Instance.SelfData.AccountID == item)
				{
					check = true;
					break;
				}
			}
			if (check)
			{
				GameApp.Instance.MsgHandler.Listener.OnGetApplicationMember = OnGetApplicationMemberInfo;
				GameApp.Instance.MsgHandler.GetApplicationMember();
			}
		}
	}
	
	/// <summary>
	/// The badge stays hidden when the field is missing or empty. A failed reply goes to the
	/// IsHaveGuild fallback.
	/// </summary>
	private void OnGetApplicationMemberInfo(WebMsg msg)
	{
		GetApplicationMember getApplicationMemberMsg = msg as GetApplicationMember;
		if (getApplicationMemberMsg._result)
		{
			JSONObject j = new JSONObject(getApplicationMemberMsg.resultJson, true);
			JSONObject data = j.GetField("applicationmemberlist");
			if (data != null && data.list.Count != 0)
			{
				WantIn.enabled = true;
			}
		}
		else
		{
			GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = CheckHaveGuild;
			GameApp.Instance.MsgHandler.IsHaveGuild ();
		}
	}
	#endregion
	#region Member
	/// <summary>
	/// The cache is emptied before the request, so any reader until the reply arrives sees no
	/// members.
	/// </summary>
	public void RefreshMember()
	{
		GameApp.Instance.SelfData.GuildData.GuildMembers.Clear();
		GameApp.Instance.MsgHandler.Listener.OnGetGuildMemberAll = OnGetGuildMemberAll;
		GameApp.Instance.MsgHandler.GetGuildMemberAll();
	}
	#endregion
	/// <summary>
	/// Replaces SelfData.GuildData with a new Guild built from the fields ParseGuildInfo just
	/// filled, so it must run after parsing. VicePresidentList is assigned by reference, not
	/// copied.
	/// </summary>
	private void SetGuildData()
	{
		Guild targetGuildData = new Guild(Master, GID, GName, GetFlagUP, GetFlagMID, GetFlagDOWN);
		GameApp.Instance.SelfData.GuildData = targetGuildData;
		GameApp.Instance.SelfData.GuildData.SetGuildValue(GuildLevel, GuildExp, GuildMoney, GuildPoint);
		GameApp.Instance.SelfData.GuildData.GetCreatetime = SecCreateTime;
		GameApp.Instance.SelfData.GuildData.GetMemberQuantity = MemberQuantity;
		GameApp.Instance.SelfData.GuildData.GetPublicMessage = PublicMessage;
		GameApp.Instance.SelfData.GuildData.GetPrivateMessage = PrivateMessage;
		GameApp.Instance.SelfData.GuildData.LvRestriction = LvRestriction;
		GameApp.Instance.SelfData.GuildData.NewAddRestriction = NewAddRestriction;
		GameApp.Instance.SelfData.GuildData.VicePresidentList = VicePresidentList;
		GameApp.Instance.SelfData.GuildData.ActivityPoint = GuildActivityPoint;
	}
	#region GuildIcon
	
	/// <summary>
	/// Textures are loaded from Resources under "Texture/UI/" plus the flag name. A name with no
	/// matching asset makes Resources.Load return null, and that flag texture is cleared.
	/// </summary>
	private void SetGuildIcon( string GetFlagUP, string GetFlagMID, string GetFlagDOWN )
	{
		FlagUP.mainTexture    = Resources.Load("Texture/UI/" + GetFlagUP) as Texture2D;
		FlagMID.mainTexture   = Resources.Load("Texture/UI/" + GetFlagMID) as Texture2D;
		FlagDOWN.mainTexture  = Resources.Load("Texture/UI/" + GetFlagDOWN) as Texture2D;		
	}

	#endregion 

	/// <summary>
	/// Returns early if the members tab is already active and built. Small guilds refetch through
	/// RefreshMember. Larger guilds rebuild items from the cached SelfData members in this frame
	/// and reveal them with the scroll coroutine.
	/// </summary>
	void OnGuildMember()
	{
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			manager.PushPage("DayPassPage");
			return ;
		}
		if (m_iCamp == 1 && guildMemberItemList.Count != 0)
		{
			return;
		}
		if (DoChangeTab)
		{
			return;
		}
		DoChangeTab = true;
		CloseUI();
		m_iCamp = 1;
		// For example, 25 members is at or below 30, so the server is asked again; 40 members uses
		// whatever the cache holds.
		if (GuildMembersList.Count <= checkRealTimeMaxCounts)
		{
			RefreshMember();
		}
		else
		{
			foreach(GameObject item in guildMemberItemList )
			{
				if(item != null)
				{
					Destroy(item);
				}
			}
			guildMemberItemList.Clear();//移除item時清除陣列
			
			foreach (var item in GameApp.Instance.SelfData.GuildData.GuildMembers)
			{
				GameObject card = NGUITools.AddChild(GuildMemberScrollView, guildMemberItemPref);
				GuildMemberItem entry = card.GetComponent<GuildMemberItem>();
				entry.parent = this.gameObject;
				entry.SetItem(item.Value);
				guildMemberItemList.Add(card);
			}
			StartCoroutine(RunSetGuildScrollValue(delayTime, GuildMemberScrollView, GuildMemberScrollBar, GuildMember));
		}
		aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick( 1 );
	}
	
	/// <summary>
	/// Creates and fills one member item per cached member, then reveals the list through the
	/// scroll coroutine. It does not destroy older items, so the list should be empty beforehand.
	/// </summary>
	private void SetGridMemberFromSelfData()
	{						
		foreach (var item in GameApp.Instance.SelfData.GuildData.GuildMembers)
		{
			GameObject card = NGUITools.AddChild(GuildMemberScrollView, guildMemberItemPref);
			GuildMemberItem entry = card.GetComponent<GuildMemberItem>();
			entry.parent = this.gameObject;
			entry.SetItem(item.Value);
			guildMemberItemList.Add(card);
		}
		StartCoroutine(RunSetGuildScrollValue(delayTime, GuildMemberScrollView, GuildMemberScrollBar, GuildMember));
	}

	/// <summary>
	/// Changes the text second.
	/// </summary>
	void SetupBtn( GameObject button, string text = null )
	{
		if( button.activeSelf )
		{
			UILabel lbl = button.GetComponentInChildren<UILabel>();
			if( lbl != null && text != null ) lbl.text = text;
		}		
		MainUIGeneral.SetupBtn( button, OnBtnClick );
	}
	
	/// <summary>
	/// UIButton.current is the button whose click NGUI is dispatching, so the handler can find its
	/// source object.
	/// </summary>
	void OnBtnClick()
	{		
		GameObject obj = UIButton.current.gameObject;
		OnBtnClicked(obj);
	}

	/// <summary>
	/// Debounced by the global IsClickBtn lock. The edit and guild icons follow the member
	/// threshold. Small guilds ask the server for the job and act in OnGetJob. Larger guilds act at
	/// once from the cached role flags, and a normal member gets no response. The store button
	/// first confirms guild membership, and the info icon opens the activity info popup.
	/// </summary>
	public void OnBtnClicked( GameObject src )
	{
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
            if (src == EditIcon)
            {
                // A fresh job check is used only for guilds of 30 or fewer members; bigger guilds
                // trust the cached role.
                if (GuildMembersList.Count <= checkRealTimeMaxCounts)
                {
                    doEditIcon = true;
                    doGuildIcon = false;
                    GameApp.Instance.MsgHandler.Listener.OnGetJob = OnGetJob;
                    GameApp.Instance.MsgHandler.GetJob();
                }
                else if (GameApp.Instance.SelfData.GuildData.IsMaster || GameApp.Instance.SelfData.GuildData.IsVicePresident)
                {
                    ShowGuildAnnouncement();
                }
            }
            else if (src == GuildStore)
            {
                GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = CheckHaveGuildStore;
                GameApp.Instance.MsgHandler.IsHaveGuild();
            }
            else if (src == GuildIcon)
            {
                if (GuildMembersList.Count <= checkRealTimeMaxCounts)
                {
                    doGuildIcon = true;
                    doEditIcon = false;
                    GameApp.Instance.MsgHandler.Listener.OnGetJob = OnGetJob;
                    GameApp.Instance.MsgHandler.GetJob();
                } else if (GameApp.Instance.SelfData.GuildData.IsMaster || GameApp.Instance.SelfData.GuildData.IsVicePresident)
                {
                    // CheckJob is set from local data here because this path skips the server job
                    // reply that would normally set it.
                    if (GameApp.Instance.SelfData.GuildData.IsMaster)
                    {
                        CheckJob = GuildJob.Master;
                    }
                    else
                    {
                        CheckJob = GuildJob.VicePresident;
                    }
                    FakeHiding();
                    GuildManagerPage targetPage = manager.PushPage("GuildManagerPage").GetComponent<GuildManagerPage>();
                    targetPage.guildPage = guildPage;
                    targetPage.AnnouncementStr = GUtJsSerializeRead.HexUTF8Decode(PublicMessage);
                }
            }
            else if (src == InfoIcon)
            {
                ShowInfoWin();
            }
        }
    }

    /// <summary>
    /// 活動資訊
    /// </summary>
	private void ShowInfoWin()
	{
		GameObject InfoCont = NGUITools.AddChild(basicUI, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);//Temp
		PageQAInfo item = InfoCont.GetComponent<PageQAInfo>();
		string InfoStr = string.Empty;
		InfoStr = CommonData.Instance.TranslatedString( 507024 );
		item.GetComponent<PageQAInfo>().ShowInfo(5000031,InfoStr);
		item.transform.localPosition = Vector3.back * 600;
	}

	/// <summary>
	/// The confirmation box is raised to depth 75 so it draws above the page. Confirming runs
	/// RunClosedAnnouncement; the other button does nothing.
	/// </summary>
	public void CheckCloseAnnouncement()
	{
		UIMessageBox msgBox = UIMessageBox.Show( this.PagePanel,
		                        MainUIGeneral.FormatString(5002111),
			                    MainUIGeneral.FormatString( 5061107 ),
			                    MainUIGeneral.FormatString( 5061075 ), RunClosedAnnouncement,
			                    MainUIGeneral.FormatString( 5061076 ), ()=>{});
		msgBox.gameObject.GetComponent<UIPanel>().depth = 75;
	}

	/// <summary>
	/// Fires the OK delegate of the static targetMsgBox through a temporary MsgTempObject;
	/// targetMsgBox has to be assigned before this runs.
	/// </summary>
	public void RunClosedAnnouncement()
	{
		UIMessageBox.MsgTempObject tempObj = new UIMessageBox.MsgTempObject();
		tempObj.msgBox = targetMsgBox;
		tempObj.OKDelegate();
	}

	/// <summary>
	/// Reads the first UIInput found under the panel, so the announcement box's input must be the
	/// first one found there. Line breaks are turned into an escaped form before sending. The label
	/// is updated only when OnSetPrivateMessage sees success, and the announcement scroll bar is
	/// set back to the top right away.
	/// </summary>
	public void SubmitText()
	{
		GuildAnnounceInfo_FinishUse = PagePanel.GetComponentInChildren<UIInput>().value;
		string privateMessageStr = PagePanel.GetComponentInChildren<UIInput>().value;
		privateMessageStr = ParseChangeLine_ForJson(privateMessageStr);
		GameApp.Instance.MsgHandler.Listener.OnSetPrivateMessage = OnSetPrivateMessage;
		GameApp.Instance.MsgHandler.SetPrivateMessage(privateMessageStr);
		//公告reset
		GuildAnnouncementScrollBar.GetComponent<UIScrollBar>().value = 0.0f;
	}
	/// <summary>
	/// Parses the change line_ for json.
	/// </summary>
	/// <returns>The change line_ for json.</returns>
	/// <param name="text">Text.</param>
	private string ParseChangeLine_ForJson(string text)
	{
		string[] splitText = text.Split(new char[] {'\n'});
		text = string.Empty;
		for (int i =0; i< splitText.Length; i++)
		{
			if (i < (splitText.Length -1))
			{
				text += splitText[i] + "\\n";
			}
			else
			{
				text += splitText[i];
			}
		}
		return text;
	}

	/// <summary>
	/// Ons the set private message.
	/// </summary>
	/// <param name="msg">Message.</param>
	public void OnSetPrivateMessage(WebMsg msg)
	{
		SetPrivateMessage setPrivateMessageMsg = msg as SetPrivateMessage;
		if (setPrivateMessageMsg._result)
		{
			GuildAnnounceInfo.text = GuildAnnounceInfo_FinishUse;
		}
		else
		{
			GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = CheckHaveGuild;
			GameApp.Instance.MsgHandler.IsHaveGuild ();
		}
	}
	#region Test Method
	
	/// <summary>
	/// resetConfirm問卷
	/// </summary>
	public void resetConfirm()
	{
		UIMessageBoxInfo tempInfo = new UIMessageBoxInfo {
			title = CommonData.Instance.TranslatedString (5110021),
			infomation = "test test test !!!"
		};
		UIMessageBox.Show (tempInfo, PagePanel, () => {}, () => {});
	}
	
	#endregion

	/// <summary>
	/// Unlike CloseUI, this only deactivates the coin display and tab roots. Items and scroll
	/// positions are kept, so ShowUI can bring the tab back unchanged.
	/// </summary>
	private void HideUI()
	{
		GuildCoin.SetActive(false);
		
		GuildMain.SetActive(false);
		GuildMember.SetActive(false);
		GuildDonate.SetActive(false);
		GuildChallenge.SetActive(false);
		GuildReward.SetActive(false);
	}
	
	/// <summary>
	/// Reactivates the root of the tab in m_iCamp (main tab for any unknown value) and the coin
	/// display, without rebuilding items.
	/// </summary>
	private void ShowUI()
	{		
		Main.Instance.topFrame.PushTopObj();
		
		switch (m_iCamp)
		{
		case 0 :
			GuildMain.SetActive(true);
			break;
		case 1 :
			GuildMember.SetActive(true);
			break;
		case 2 :
			GuildDonate.SetActive(true);
			break;
		case 3 :
			GuildChallenge.SetActive(true);
			break;
		case 4 :
			GuildReward.SetActive(true);
			break;
		default:
			GuildMain.SetActive(true);
			break;
		}
		GuildCoin.SetActive(true);
	}
	
	public void OnChallengeBtnClick( GameObject src )
	{
	}
	
	/// <summary>
	/// Opens another member's card. Before pushing the card page it restores the goods bar,
	/// destroys the tab bar and closes any open message window found by name. The account ID is
	/// taken from the parent item, trying main, member and reward-distribution items in that order,
	/// and stays empty if none is found. The tab roots are hidden one frame later, with their items
	/// left in place.
	/// </summary>
	public void OnCardBtnClick( GameObject src )
	{
		string accountId = string.Empty;
		Main.Instance.topFrame.goodsBar.gameObject.SetActive (true);
		Main.Instance.topFrame.goodsBuy.SetActive (true);
		Destroy( aniTop );
		GameObject messageTarget = GameObject.Find("GuildMessageContent(Clone)");
		if(messageTarget != null)
		{
			messageTarget.GetComponent<GuildMessageContent>().CancelFun();
		}
		UIPageManager.UIPage p = Main.Instance.PageManager.PushPage( "UICardInfoPage" );
		if(src.transform.parent.gameObject.GetComponent<GuildMainItem>() != null)
		{
			accountId = src.transform.parent.gameObject.GetComponent<GuildMainItem>().AccountID.ToString();
		}
		else if(src.transform.parent.gameObject.GetComponent<GuildMemberItem>() != null)
		{
			accountId = src.transform.parent.gameObject.GetComponent<GuildMemberItem>().AccountID.ToString();
		}
		else if(src.transform.parent.gameObject.GetComponent<GuildRewardDistributionItem>() != null)
		{
			accountId = src.transform.parent.gameObject.GetComponent<GuildRewardDistributionItem>().AccountID.ToString();
		}
		p.GetComponent<UICardInfoPage>().FriendCardInfo(accountId,	src.GetComponent<CardButton>().ButtonCard);
		CDaemon.CallAfterFrames(1,()=>{
			HideUI();
		});
	}

	/// <summary>
	/// Opens the player's own card page with the filtered, sorted card list and selects the card
	/// whose InfoID equals TargetInfoId. If no card matches, null is passed as the card to show.
	/// </summary>
	public void OnSelfCardBtnClick( GameObject src )
	{
		Main.Instance.topFrame.goodsBar.gameObject.SetActive (true);
		Main.Instance.topFrame.goodsBuy.SetActive (true);

		Destroy( aniTop );
		GameObject messageTarget = GameObject.Find("GuildMessageContent(Clone)");
		if(messageTarget != null)
		{
			messageTarget.GetComponent<GuildMessageContent>().CancelFun();
		}
		UICardInfoPage page = Main.Instance.PageManager.PushPage( "UICardInfoPage" ) as UICardInfoPage;
		List<Card> cardAlbum = GetGeneralList();
		page.SetCardList( cardAlbum );
		page.DisplayCardInfo( FindSelfCardInCardAlbum(cardAlbum), true, true, null );
		CDaemon.CallAfterFrames(1,()=>{
			HideUI();
		});
	}
	
	/// <summary>
	/// 物品點擊
	/// </summary>
	public void OnItemCardClick( GameObject src )
	{
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            UIMessageBoxInfo c = new UIMessageBoxInfo();
            c.title = CommonData.Instance.TranslatedString(5110022);
            Card tempCard = src.GetComponent<CardButton>().parent.GetComponent<GuildRewardItem>().rewardCard;
            c.infomation = tempCard.Info.Name;
            string tempDetail = null;
            tempDetail = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tempCard.InfoID].Introduction);
            UIPanel targetPanel = PagePanel;
            var msgBox = UIMessageBox.ShowCardDetail(c, targetPanel, tempDetail, tempCard.InfoID, () => { }, () => { });
            msgBox.tweenObject.transform.localPosition = Vector3.zero;
            msgBox.gameObject.GetComponent<UIPanel>().depth = 99;
        }
    }

	/// <summary>
	/// Builds one card per surpass summon ID. It takes the first album card whose InfoID, rounded
	/// down to hundreds, equals the ID; for example 123456 becomes 123400. Otherwise it generates a
	/// default card from that entry's fragment ID, and null results are skipped.
	/// </summary>
	List<Card> GetSurpassSelectorList()
	{
		List<Card> cardList = new List<Card>();
		List<Card> surCardList = new List<Card>();
		surCardList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
		var SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
		for (int i = 0; i < SurpassCardList.Count; i++)
		{
			Card tmpCard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[i] == item.InfoID / 100 * 100); //怪物牌
			tmpCard = tmpCard ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID, false);//怪物牌
			if (tmpCard != null)
				cardList.Add(tmpCard);
		}
		return cardList;
	}
	
	/// <summary>
	/// Drops fragment cards. Since sortType stays 0, the list is always sorted by LevelGeneralSort.
	/// The result is also kept in GeneralList.
	/// </summary>
	public List<Card> GetGeneralList()
	{
		GeneralList = new List<Card>();
		foreach (Card item in GetSurpassSelectorList())
		{
			if(item.Info.Type != CardType.Fragment)
			{
				GeneralList.Add(item);
			}
		}
		
		if (sortType == 0)
		{
			GeneralList.Sort(delegate(Card x, Card y){return LevelGeneralSort(x, y);});
		}
		return GeneralList;
	}
	
	/// <summary>
	/// Sorts in descending order by level, then quality, then star. For example, x at level 10 and
	/// y at level 12 return 2, so y comes before x; equal on all three returns 0.
	/// </summary>
	private int LevelGeneralSort(Card x, Card y)
	{
		if (x.Level == y.Level)
		{
			if (x.Info.Quality == y.Info.Quality)
			{
				if(x.Star == y.Star)
				{
					return 0;
				}
				return y.Star - x.Star;
			}
			return y.Info.Quality - x.Info.Quality;
		}
		return y.Level - x.Level;
	}
	
	/// <summary>
	/// Returns the first card whose InfoID equals TargetInfoId, or null if none does.
	/// </summary>
	private Card FindSelfCardInCardAlbum(List<Card> cList)
	{
		Card resultCard = null;
		foreach (var item in cList) 
		{
			if (item.InfoID == TargetInfoId)
			{
				resultCard = item;
				break;
			}
		}
		return resultCard;
	}
	#region Donate
	/// <summary>
	/// Asks every donate item to refresh its own data. All entries must still be alive, because
	/// GetComponent is called on each one.
	/// </summary>
	public void UpdateDonateItem()
	{
		foreach (GameObject go in guildDonateItemList) 
		{
			GuildDonateItem item = go.GetComponent<GuildDonateItem>();
			item.UpdateData();
		}
	}

	#region Donate old
	/// <summary>
	/// The header reads the donate text, then CanDonateTimes / GuildDonateTimes. One item is made
	/// per donate ID, in table order. Server exp and times are applied only for IDs present in the
	/// reply. The list is only cleared here, because CloseUI already destroyed the old objects
	/// before the request.
	/// </summary>
	private void SetGridDonateItem()
	{			
		GuildDonateCount.text = CommonData.Instance.TranslatedString(5090105) + "  " + GuildDonateItem.CanDonateTimes + " / " + GameSettings.Instance.GuildDonateTimes;
		List<int> DonateIDList = CommonData.Instance.GuildDonateDataTable.DonateIDList;
		guildDonateItemList.Clear();
		for (int i = 0; i < DonateIDList.Count; i++) 
		{
			GameObject card = NGUITools.AddChild(GuildDonateScrollView, guildDonateItemPref);
			GuildDonateItem entry = card.GetComponent<GuildDonateItem>();
			entry.parent = this.gameObject;
			GuildTable.GuildDonateData tempGuildDonateData = new GuildTable.GuildDonateData();
			tempGuildDonateData = CommonData.Instance.GuildDonateDataTable.Data[DonateIDList[i]];
			if(donateExpDic.ContainsKey(tempGuildDonateData.ID))
			{
				entry.nowExp = donateExpDic[tempGuildDonateData.ID];
			}
			if(donateTimesDic.ContainsKey(tempGuildDonateData.ID))
			{
				entry.nowTimes = donateTimesDic[tempGuildDonateData.ID];
			}
			entry.setItem(tempGuildDonateData);
			guildDonateItemList.Add(card);
		}
		StartCoroutine(RunSetGuildScrollValue(delayTime, GuildDonateScrollView, GuildDonateScrollBar, GuildDonate));
	}
	#endregion
	#endregion
	#region Challenge
	/// <summary>
	/// Adds every round whose key, after integer division by 10000, equals the group ID. For
	/// example a round key of 40012 belongs to group 4. Keys already present are skipped.
	/// </summary>
	private void GetGuildChallengeRoundDic(int targetId)
	{		
		foreach (var item in CommonData.Instance.RoundTable.Data)
		{
			int tempKey = item.Key / 10000;
			if(tempKey == targetId)
			{
				if(!guildChallengeRoundDic.ContainsKey(item.Key))
				{
					guildChallengeRoundDic.Add(item.Key, item.Value);
				}
			}
		}
	}
	
	/// <summary>
	/// For a group that challengeOpenDic marks as opened, it records that group's rounds by enemy
	/// group ID, keeping the first round per enemy group.
	/// </summary>
	private void CheckPassLevel(LevelGroupInfo data)
	{
		foreach (var item in guildChallengeRoundDic)
		{
			int tempKey = item.Key / 10000;
			if(tempKey == data.m_ID)
			{
				if(GameApp.Instance.MsgHandler.challengeOpenDic.ContainsKey(tempKey))
				{
					if(!guildShowRoundDic.ContainsKey(item.Value.m_EnemyGroupID))
					{
						guildShowRoundDic.Add(item.Value.m_EnemyGroupID, item.Value);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Shared by the challenge and reward tabs; the caller's m_iCamp picks the branch. The
	/// challenge branch builds one item per group and numbers only the opened groups in order. For
	/// example, opened A, closed B and opened C give OpenId 0 and 1 to A and C, and B keeps its
	/// defaults. The reward branch turns opened rounds into drop card IDs and requests gifts; with
	/// nothing opened it only reveals the empty reward tab.
	/// </summary>
	private void SetGridChallengeItem()
	{			
		guildChallengeRoundDic.Clear();
		foreach (var item in challengeList)
		{
			GetGuildChallengeRoundDic(item.Key);
		}
		if (m_iCamp == 3)
		{
			guildChallengeItemList.Clear();
			int i = 0;
			foreach (var item in challengeList)
			{
				GameObject card = NGUITools.AddChild(GuildChallengeScrollView, guildChallengeItemPref);
				GuildChallengeItem entry = card.GetComponent<GuildChallengeItem>();
				entry.setItem(item.Value);
				if(GameApp.Instance.MsgHandler.challengeOpenDic.Count != 0)
				{
					if(GameApp.Instance.MsgHandler.challengeOpenDic.ContainsKey(item.Value.m_ID))
					{
						entry.OpenId = i;
						entry.GroupLevelID = item.Value.m_ID;
						i++;
					}
				}
				entry.parent = this.gameObject;
				guildChallengeItemList.Add(card);
			}
			
			StartCoroutine(RunSetGuildScrollValue(delayTime, GuildChallengeScrollView, GuildChallengeScrollBar, GuildChallenge));
		}
		else if (m_iCamp == 4)
		{
			if(GameApp.Instance.MsgHandler.challengeOpenDic != null && GameApp.Instance.MsgHandler.challengeOpenDic.Count > 0)
			{
				guildShowRoundDic.Clear();
				foreach (var item in challengeList)
				{
					CheckPassLevel (item.Value);
				}

				showItemRoundDic.Clear();
				foreach (var item in guildShowRoundDic)
				{
					// Enemy group IDs are used directly as DropDataTable keys. A missing key
					// throws KeyNotFoundException, and duplicate card IDs keep the first round.
					int tempGeneralId = CommonData.Instance.DropDataTable.Data[item.Key].GeneralId;
					if(!showItemRoundDic.ContainsKey(tempGeneralId))
					{
						showItemRoundDic.Add(tempGeneralId, item.Value);
					}
				}			
				
				RefreshReward();
			}
			else
			{
				StartCoroutine(RunSetGuildScrollValue(delayTime, GuildRewardScrollView, GuildRewardScrollBar, GuildReward));
			}
		}
	}
	#endregion

	#region Donate

	/// <summary>
	/// Returns early if the donate tab is already built, then sets the guard and requests the
	/// donate list. The reply builds the items and the scroll coroutine releases the guard.
	/// </summary>
	void OnGuildDonate()
	{
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			manager.PushPage("DayPassPage");
			return ;
		}
		if (m_iCamp == 2 && guildDonateItemList.Count != 0)
		{
			return;
		}
		if (DoChangeTab)
		{
			return;
		}
		DoChangeTab = true;
		CloseUI();
		m_iCamp = 2;
		GameApp.Instance.MsgHandler.Listener.OnGetGuildDonateList = OnGetGuildDonateList;
		GameApp.Instance.MsgHandler.GetGuildDonateList();
		aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick( 2 );
	}

	/// <summary>
	/// Donate exp is read from "donatelist". Donate times are read from "donatetime", which is
	/// skipped when its text is empty. Keys and values are parsed as ints. Key 0 of the times gives
	/// CanDonateTimes, defaulting to 0 when it is absent, and then the grid is built.
	/// </summary>
	private void OnGetGuildDonateList(WebMsg msg)
	{
		GetGuildDonateList getGuildDonateListMsg = msg as GetGuildDonateList;
		if (getGuildDonateListMsg._result)
		{
			JSONObject j = new JSONObject(getGuildDonateListMsg.resultJson, true);
			JSONObject donatelist = j.GetField("donatelist");
			donateExpDic.Clear();
			foreach (var item in donatelist.ToDictionary())
			{
				donateExpDic.Add(int.Parse(item.Key), int.Parse(item.Value));
			}
			JSONObject donatetime = j.GetField("donatetime");
			donateTimesDic.Clear();
			if(donatetime.ToString() != string.Empty)
			{
				foreach (var item in donatetime.ToDictionary())
				{
					donateTimesDic.Add(int.Parse(item.Key), int.Parse(item.Value));
				}
			}
			if (donateTimesDic.ContainsKey(0))
			{
				GuildDonateItem.CanDonateTimes = donateTimesDic[0];
			}
			else
			{
				GuildDonateItem.CanDonateTimes = 0;
			}
			SetGridDonateItem();
		}
		else 
		{
			GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = CheckHaveGuild;
			GameApp.Instance.MsgHandler.IsHaveGuild ();
		}
	}
	#endregion
	#region Store
	/// <summary>
	/// Switches m_iCamp to 2 and highlights tab 2 without requesting donate data or using the
	/// DoChangeTab guard.
	/// </summary>
	void OnGuildStore()
	{
		if (m_iCamp == 2)
		{
			return;
		}
		
		CloseUI();
		m_iCamp = 2;
		aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick( 2 );
	}
	#endregion
	#region Challenge
	/// <summary>
	/// Sets the guard, clears the tabs, fills the activity point label and starts the level group
	/// request. The reply builds the challenge items through SetGridChallengeItem.
	/// </summary>
	void OnGuildChallenge()
	{
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			manager.PushPage("DayPassPage");
			return ;
		}

		// Special case for a click on an already selected challenge tab, unless the player is
		// coming back from battle. If the tab root is visible the click is ignored; otherwise the
		// tab is set up here.
		if (m_iCamp == 3 && useGoToBattle == false)
		{
			if (GuildChallenge.activeSelf == false)
			{
				if (DoChangeTab)
				{
					return;
				}
				DoChangeTab = true;
				CloseUI();
				m_iCamp = 3;
				
				SetupChallengeInfo();
				GetLevelGroupData();
				aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick( 3 );
			}
			else
			{
				return;
			}
		}
		if (DoChangeTab)
		{
			return;
		}
		DoChangeTab = true;
		CloseUI();
		m_iCamp = 3;
		
		SetupChallengeInfo();
		GetLevelGroupData();
		aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick( 3 );
	}

	/// <summary>
	/// Collects the level groups whose Type and Version both equal 4, skips duplicate keys, then
	/// asks the server for group data. Both the challenge and reward tabs go through this method.
	/// </summary>
	public void GetLevelGroupData()
	{
		challengeList.Clear();
		foreach (var item in CommonData.Instance.LevelGroupTable.Data)
		{
			if(item.Value.Type == 4 && item.Value.Version == 4)
			{
				if(!challengeList.ContainsKey(item.Key))
				{
					challengeList.Add(item.Key, item.Value);
				}
			}
		}
		GameApp.Instance.MsgHandler.Listener.OnGetLevelGroupData = OnGetLevelGroupData;
		GameApp.Instance.MsgHandler.GetLevelGroupData();
	}

	/// <summary>
	/// On success it builds the tab selected by m_iCamp. The reply itself is not read here; open
	/// state is read from MsgHandler.challengeOpenDic.
	/// </summary>
	private void OnGetLevelGroupData(WebMsg msg)
	{
		GetLevelGroupData getLevelGroupDataMsg = msg as GetLevelGroupData;
		if (getLevelGroupDataMsg._result)
		{
			SetGridChallengeItem();
		}
		else 
		{
			GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = CheckHaveGuild;
			GameApp.Instance.MsgHandler.IsHaveGuild ();
		}
	}
	
	/// <summary>
	/// Formats the guild activity points with "N0", which adds group separators and no decimals
	/// (12345 gives "12,345" in an English culture). An extra translated suffix is added once the
	/// points reach GuildActivityAllLimit.
	/// </summary>
	public void SetupChallengeInfo()
	{
		string sActivityPoint = GameApp.Instance.SelfData.GuildData.ActivityPoint >= GameSettings.Instance.GuildActivityAllLimit
			? GameApp.Instance.SelfData.GuildData.ActivityPoint.ToString ("N0") + CommonData.Instance.TranslatedString (5060026)
			: GameApp.Instance.SelfData.GuildData.ActivityPoint.ToString ("N0");
		activityPoints.text = CommonData.Instance.TranslatedString (5061062) + sActivityPoint;
	}
	#endregion
	#region Reward
	/// <summary>
	/// Returns early if the reward tab is already selected. It reuses the level group request, and
	/// the reply then goes through the reward branch of SetGridChallengeItem.
	/// </summary>
	void OnGuildReward()
	{
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			manager.PushPage("DayPassPage");
			return ;
		}

		if (m_iCamp == 4)
		{
			return;	
		}
		
		if (DoChangeTab)
		{
			return;
		}
		DoChangeTab = true;
		CloseUI();
		
		m_iCamp = 4;
		
		GetLevelGroupData();
		
		aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick( 4 );
	}
	public void RefreshReward()
	{
		GameApp.Instance.MsgHandler.Listener.OnGetApplicationGift = OnGetApplicationGift;
		GameApp.Instance.MsgHandler.GetApplicationGift();
	}
	/// <summary>
	/// Destroys the old reward items and reads the applicant and gift lists into the static lists.
	/// It then adds one sort entry per reward card ID in showItemRoundDic and builds the sorted
	/// list.
	/// </summary>
	private void OnGetApplicationGift(WebMsg msg)
	{
		GetApplicationGift getApplicationGiftMsg = msg as GetApplicationGift;
		if (getApplicationGiftMsg._result)
		{
			foreach(GameObject item in guildRewardItemList )
			{
				if(item != null)
				{
					Destroy(item);
				}
			}
			guildRewardItemList.Clear();

			JSONObject j = new JSONObject(getApplicationGiftMsg.resultJson, true);
			CJsonValue jserData = new CJsonValue(getApplicationGiftMsg.resultJson);

			//幫派報名成員
			var jserMemberList = jserData["applicationmemberlist"] as IList;
			guildApplyMemberList.Clear();
			Guild.ReadGuildApplyMemberList(new JsonTable(jserMemberList as List<object>), ref guildApplyMemberList);
			
			//幫派報名禮物
			var jserList = jserData["applicationgiftlist"] as IList;
			guildApplyGiftList.Clear();
			Guild.ReadGuildApplyGiftList(new JsonTable(jserList as List<object>), ref guildApplyGiftList);

			rewardSortDic.Clear ();
			foreach (var item in showItemRoundDic)
			{
				int checkCardId = item.Key;
				CheckSortGiftId(checkCardId);
			}
			
			SortGiftId(); 
		}
		else 
		{
			GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = CheckHaveGuild;
			GameApp.Instance.MsgHandler.IsHaveGuild ();
		}
	}

	/// <summary>
	/// Finds the first applied gift whose GiftId equals the card ID. It stores a new reward object
	/// whose quantity is that gift's quantity, or 0 with no gift. Every card ID therefore gets an
	/// entry, whether or not anyone applied for it.
	/// </summary>
	private void CheckSortGiftId(int checkCardId)
	{
		int tempCheckCardId = 0;
		bool CheckCardId = false;
		GuildApplyGift tempGuildApplyGift = null;
		foreach (var item in guildApplyGiftList)
		{
			tempCheckCardId = item.GiftId;
			if (checkCardId == tempCheckCardId)
			{
				CheckCardId = true;
				tempGuildApplyGift = item;
				break;
			}
		}
		GuildRewardObj tempGuildRewardObj = new GuildRewardObj();
		tempGuildRewardObj.giftId = checkCardId;
		tempGuildRewardObj.item = tempGuildApplyGift;
		int qutantity = 0;
		if(tempGuildApplyGift != null)
		{
			qutantity = tempGuildApplyGift.Quantity;
		}
		rewardSortDic.Add(tempGuildRewardObj, qutantity);
	}

	/// <summary>
	/// Orders the entries by quantity, largest first. LINQ's orderby is stable, so equal quantities
	/// keep dictionary order. It sizes the ScrollPanel to the entry count and fills each item in
	/// that order: applied gifts with their data, others with a default view of the card ID. With
	/// no entries the tab root stays hidden and only the guard is released.
	/// </summary>
	private void SortGiftId()
	{
		if(rewardSortDic != null && rewardSortDic.Count > 0)
		{
			var dicList =
				from pair in rewardSortDic
					orderby pair.Value descending
					select pair;
			int entityCounts = rewardSortDic.Count;
			guildRewardItemList.Clear();		
			GuildReward.SetActive(true);
			guildRewardItemList = GuildRewardScrollPanel.GetComponent<ScrollPanel>().init(entityCounts, guildRewardItemPref, UIScrollView.Movement.Vertical, true, false);

			int index = 0;
			foreach (var item in dicList)
			{
				GuildRewardItem entry = guildRewardItemList[index].GetComponent<GuildRewardItem>();
				entry.parent = this.gameObject;
				if(item.Key.item != null)
				{
					entry.SetItem(item.Key.item);
				}
				else
				{
					entry.SetDefault(item.Key.giftId);
				}
				index++;
			}
			
			CDaemon.CallAfterOneFrame(()=>{
				DoChangeTab = false;
			});

		}
		else
		{
			DoChangeTab = false;
		}
	}
	#endregion
	#region back
	
	/// <summary>
	/// Debounced. It resets the scroll value, sets m_iCamp to 0 and plays the confirm sound, then
	/// runs OnLeave half a second later through Invoke, which calls the method by its name.
	/// </summary>
	void OnBackPage()
	{
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            scrollBarValue = 0.0f;
            m_iCamp = 0;
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            Invoke("OnLeave", 0.5f);
        }
	}
	
	/// <summary>
	/// FakeHiding sets m_iCamp back to -1 right after OnBackPage set it to 0, then the page is
	/// popped and MainPage pushed.
	/// </summary>
	void OnLeave()
	{
		FakeHiding();
		manager.PopPage();
		manager.PushPage("MainPage");
	}
	#endregion

	/// <summary>
	/// Per-account PlayerPrefs key prefix; an AccountID of "1001" gives keys such as
	/// "1001_BattleRoundPage_Camp".
	/// </summary>
	private string prefix { get { return string.Format("{0}_", GameApp.Instance.SelfData.AccountID); } }
	
	/// <summary>
	/// Before leaving it records 4 under the account's BattleRoundPage_Camp key and raises both
	/// battle flags.
	/// </summary>
	public void GoToBattleRoundPage()
	{
		FakeHiding();
		useGoToBattle = true;
		USEGOTOBATTLEROUNDPAGE = true;
		PlayerPrefs.SetInt(prefix + "BattleRoundPage_Camp", 4);
		manager.PushPage("BattleRoundPage");
	}

	#region Leave Guild

	/// <summary>
	/// Shows the leave message and returns to MainPage once it is confirmed.
	/// </summary>
	public void OnLeaveGuild()
	{
		UIMessageBox.Show( new UIMessageBoxInfo(){ title = CommonData.Instance.TranslatedString(5000031), infomation = CommonData.Instance.TranslatedString( 5061080 ), okString = CommonData.Instance.TranslatedString(5001259) },
		                  PagePanel, ()=>{ToMainPage();});
	}

	/// <summary>
	/// The teardown runs 12 frames later. It clears SelfData.GuildData, releases the tab guard,
	/// sets m_iCamp to 0 (FakeHiding then makes it -1), and swaps this page for MainPage.
	/// </summary>
	private void ToMainPage()
	{
		CDaemon.CallAfterFrames (12, () => {
			GameApp.Instance.SelfData.GuildData = null;
			DoChangeTab = false;
			m_iCamp = 0;
			FakeHiding();
			manager.PopPage();
			manager.PushPage("MainPage");
		});
	}
	#endregion
}
