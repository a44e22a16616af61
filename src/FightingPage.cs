/*
 * Shows the battle-mode menu: a scrolling grid of buttons for ranked PvP, bounty, real-time,
 * friend battle, escort and expedition, each gated by player level, plus a title bar whose back
 * button returns to the main page. Show builds the page shell, and SetupMain asks the server for
 * the current PvP state; the buttons are only built when that reply reaches OnGetPvpNowState. The
 * escort button keeps its label current with a one-second coroutine chain that counts down to the
 * next sign-up or escort window boundary and then recomputes. Leaving through any button tears
 * down the contents with FakeHiding before another page is pushed, and the doAction and IsClickBtn
 * flags block repeated clicks while a transition is in progress.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System;

public class FightingPage : UIPageManager.UIPage 
{
	/// <summary>
	/// Describes one entry in the menu before its button exists; the type code (8, 2, 3, 5, 10, 9)
	/// is what SetupBtn, showSmallHelper and BuildPvpFight dispatch on.
	/// </summary>
	private class BtnInfo
	{
		public int m_limitOpenLevel;
		public int m_textID;
		public string m_courseName;
		public string m_textureName;
		public string m_TipName;
		public int m_type;
		public bool m_isLock;//是否未解锁状态
		public GameObject m_btnObj;
		
		public BtnInfo(int LimitOpenLevel,int textID, string courseNumber, string textureName , string TipName,int type)
		{
			m_limitOpenLevel=LimitOpenLevel;
			m_textID=textID;
			// The course name is later passed to MainUIGeneral.AddCourseButton as the course step
			// identifier for this button.
			m_courseName=courseNumber;
			m_textureName=textureName;
			m_TipName=TipName;
			m_type=type;
			// Lock state is fixed when the entry is built, from the level at that moment; an open
			// level of 0 leaves the button unlocked at every non-negative level.
			m_isLock = Game.GameApp.Instance.SelfData.Level >= LimitOpenLevel ? false : true;
		}
	}
	
	int m_Language;
	public int Language
	{
		get	{ return m_Language;}
		set	{ m_Language = value; }
	}
	
	public override string Name { get { return "FightingPage"; }}
	
	GameObject panel;
	GameObject contents;
	GameObject ScrollObj;
	public override void Show (UIPageManager.UIPage p)
	{
		// Cards whose type is not General are counted below as CardAlbum.Count minus the General
		// count; when that number reaches CardCapacity the page is dismantled and only a notice
		// remains.
		Main.Instance.topFrame.PushTopObj ();
		
		Game.GameApp.Instance.SelfData.LevelCamp = 0;
		
		doAction = false;
		
		//过滤神兽
		List<Game.Card> list = new List<Game.Card>();
		foreach (Game.Card card in Game.GameApp.Instance.SelfData.CardAlbum.Values)
		{
			if(card.Info.Type == Game.CardType.General) 
			{
				list.Add(card);
				
			}
		}
		
		// The widgets are built before the capacity check, so in the full-album case FakeHiding
		// destroys contents that were just created, and the message box's OK sends the player to
		// the main page.
		SetupUIWidgets (p.PagePanel.gameObject);

		if(Game.GameApp.Instance.SelfData.CardAlbum.Count - list.Count 
			>= Game.GameApp.Instance.SelfData.CardCapacity)
		{
			FakeHiding();
			
			UIMessageBoxInfo opt = new UIMessageBoxInfo();
			opt.title = CommonData.Instance.TranslatedString(5000031);		//提示
			opt.infomation = MainUIGeneral.FormatString(5000032) ;			//卡牌已经满了！此界面已经关闭。请移动到主城之后整理卡牌或者出售！
			opt.okString = CommonData.Instance.TranslatedString(5000014);	//确定
			UIMessageBox.Show(opt, PagePanel , GotoMainPage);
			return;
		}
		
		// The day-pass page is pushed on top of this one, and only outside the training course.
		if(DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			manager.PushPage("DayPassPage");
		}
	}
	
	public override void Hide()
	{
		// The escort countdown chain has to be stopped before the panel goes away, because its
		// last step calls UpdateEscortBtnState, which writes to the escort button.
		if(nextStateCountdownCor != null)
		{
			StopCoroutine(nextStateCountdownCor);
		}
		GameObject.Destroy(panel); CleanUp();
	}
	

	
	
	/// <summary>
	/// Only valid while panel exists, that is, after SetupUIWidgets and before Hide or CleanUp set
	/// it to null.
	/// </summary>
	public override UIPanel PagePanel	{ get { return panel.GetComponent<UIPanel>(); } }
	
	//UIPageManager.UIPage
	UIPageManager manager;
	public override void Initialize (UIPageManager manager){
		this.manager = manager;
	}
	
	GameObject FightingPagePanelContents;
	/// <summary>
	/// Set while a click is being handled so a second button press is ignored; it is cleared by
	/// ShowLevelLimitMsg, FakeHiding, CleanPart and the OnLeaveCompleted_* methods.
	/// </summary>
	bool doAction;
	public void OnBtnClicked()
	{
		// A click counts only when the grid is not being dragged, no other action is pending and
		// the global click lock is free. Buttons are told apart by comparing UIButton.current
		// against the stored button objects.
		if(!UIScrollView.GetComponent<UIScrollView>().isDragging && !doAction && !Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			// The shared lock is taken here and is not released in this method.
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			
			CourseManager.Instance.NextStepForSendMessage();
			
			if(UIButton.current.gameObject == PVP_OneByOneBtn)
			{
				doAction = true;
				
				OnLeaveCompleted_PVP(Pvp.PvpRule.OneByOne);
			}
			else if(UIButton.current.gameObject == PVP_MoneyMoneyBtn)
			{
				doAction = true;
				
				// For example, with MoneymoneyOpenLevel 30, a level-29 player gets a notice that
				// shows 30, and the bounty page opens only at level 30 or above.
				if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.MoneymoneyOpenLevel)
				{
					OnLeaveCompleted_PVP(Pvp.PvpRule.MoneyMoney);
				}
				else
					ShowLevelLimitMsg(5000393,CommonData.Instance.GameSettings.MoneymoneyOpenLevel);
			}
			else if(UIButton.current.gameObject == PVP_RealTimeBtn)
			{
				doAction = true;
				
				if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.SuperPVPOpenLevel)
				{
					OnLeaveCompleted_PVP(Pvp.PvpRule.RealTime);
					UIButtonRecordTable.Instance.sendRecord(
						UIButtonRecordTable.pageName.MainPage,
			            UIButtonRecordTable.buttonName.enterRealTimePage,
			            false);
				}
				else
					ShowLevelLimitMsg(5120301,CommonData.Instance.GameSettings.SuperPVPOpenLevel);
			}
			else if(UIButton.current.gameObject == PVP_FriendBattleBtn)
			{
				doAction = true;
				
				if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.LinkPVPLv)
				{
					OnLeaveCompleted_PVP(Pvp.PvpRule.FriendBattle);
				}
				else
					ShowLevelLimitMsg(5120366,CommonData.Instance.GameSettings.LinkPVPLv);
			}
			else if(UIButton.current.gameObject == PVP_EscortBtn)
			{
				doAction = true;
				
				if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.CarOpenLevel)
				{
					OnLeaveCompleted_PVP(Pvp.PvpRule.Escort);
				}
				else
					ShowLevelLimitMsg(5067202,CommonData.Instance.GameSettings.CarOpenLevel);
				
				// The escort record is sent whether or not the level check passed.
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.FightingPage
					,UIButtonRecordTable.buttonName.enterEscortPage, false);
			}
			else if(UIButton.current.gameObject == PVP_WifiBtn)
			{
				doAction = true;
				
				CDaemon<RealTimePvp>.Instance.JoinGame(null, null);
			}
			else if(UIButton.current.gameObject == Expedition_Btn)
			{
				doAction = true;
				
				if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.TowerOpenLevel)
				{
					OnLeaveCompleted_Expedition();
				}
				else
					ShowLevelLimitMsg(5000289,CommonData.Instance.GameSettings.TowerOpenLevel);
			}
			else if(UIButton.current.gameObject == PVP_BronzeBtn)
			{
				if(Game.GameApp.Instance.SelfData.Level >= 65)
				{
					CDaemon.CallAfterFrames(40,delegate(){
						OnLeaveCompleted_PVP(Pvp.PvpRule.MoneyMoney);
					});
				}
				else
					ShowLevelLimitMsg(5000295,65);
			}
			else if(UIButton.current.gameObject == PVP_PeakBtn)
			{
				if(Game.GameApp.Instance.SelfData.Level >= 70)
				{
					CDaemon.CallAfterFrames(40,delegate(){
						OnLeaveCompleted_PVP(Pvp.PvpRule.MoneyMoney);
					});
				}
				else
					ShowLevelLimitMsg(5000295,70);
			}
			else if(UIButton.current.gameObject == PVP_WomanBtn)
			{
				if(Game.GameApp.Instance.SelfData.Level >= 60)
				{
					CDaemon.CallAfterFrames(40,delegate(){
						OnLeaveCompleted_PVP(Pvp.PvpRule.MoneyMoney);
					});
				}
				else
					ShowLevelLimitMsg(5000295,60);
			}
		}
	}
	
	/// <summary>
	/// Shows a one-button notice whose translated text receives limitLv as its first format
	/// argument, then clears doAction so another button can be pressed.
	/// </summary>
	void ShowLevelLimitMsg(int infoID,int limitLv)
	{
		UIMessageBoxInfo opt = new UIMessageBoxInfo();
		opt.title = CommonData.Instance.TranslatedString(5000031);		//提示
		opt.infomation = string.Format(MainUIGeneral.FormatString(infoID), limitLv);
		opt.okString = CommonData.Instance.TranslatedString(5000014);	//确定
		UIMessageBox.Show(opt, FightingPagePanelContents.GetComponent<UIPanel>(), new System.Action[] { null });
		
		doAction = false;
	}
	/// <summary>
	/// Shows a one-button notice with fixed translated text and no action on OK.
	/// </summary>
	void NotClearElite()
	{
		UIMessageBoxInfo opt = new UIMessageBoxInfo();
		opt.title = CommonData.Instance.TranslatedString(5000031);		//提示
		opt.infomation = CommonData.Instance.TranslatedString(5000381);
		opt.okString = CommonData.Instance.TranslatedString(5000014);	//确定
		UIMessageBox.Show(opt, FightingPagePanelContents.GetComponent<UIPanel>(), new System.Action[] { null });
	}
	void NotClearAct()
	{
		UIMessageBoxInfo opt = new UIMessageBoxInfo();
		opt.title = CommonData.Instance.TranslatedString(5000031);		//提示
		opt.infomation = CommonData.Instance.TranslatedString(5000382);
		opt.okString = CommonData.Instance.TranslatedString(5000014);	//确定
		UIMessageBox.Show(opt, FightingPagePanelContents.GetComponent<UIPanel>(), new System.Action[] { null });
	}
	void NoData()
	{
		UIMessageBoxInfo opt = new UIMessageBoxInfo();
		opt.title = CommonData.Instance.TranslatedString(5000031);		//提示
		opt.infomation = CommonData.Instance.TranslatedString(5000607);
		opt.okString = CommonData.Instance.TranslatedString(5000014);	//确定
		UIMessageBox.Show(opt, FightingPagePanelContents.GetComponent<UIPanel>(), new System.Action[] { null });
	}
	
	
	/// <summary>
	/// Returns at once while contents exists, which makes repeated calls harmless. After
	/// FakeHiding, contents is null but panel survives, so a later Show rebuilds the contents
	/// inside the same panel.
	/// </summary>
	void SetupUIWidgets(GameObject parent)
	{
		if(contents != null) {
			return;
		}
		
		// root game object
		if(panel == null) {
			panel = NGUITools.AddChild(parent);
			panel.name = "FightingPagePanel";
			panel.AddComponent<UIPanel>();
			panel.GetComponent<UIPanel>().depth = 3;
		}
		
		contents = NGUITools.AddChild(panel);
		contents.name = "FightingPagePanelContents";
		contents.transform.localPosition = new Vector3();
		
		SetupAniTop();
		
		SetupMain();
	}
	
	
	GameObject aniTop;
	void SetupAniTop()
	{
		// The title bar takes two callbacks: OnBtnBackPage, which plays the slide-out first, and
		// GotoMainPage, which switches pages at once.
		UIGeneralTopTitle title =  UIGeneralTopTitle.ShowTop(contents,CommonData.Instance.TranslatedString(5030000),
			this.OnBtnBackPage,GotoMainPage);
		title.gameObject.name = "Ani_Top";
		
		aniTop =  title.gameObject;
	}
	
	
	
	UIMessageBox MsgBox = null;

	/// <summary>
	/// Moves the course on one step, clears the page stack down to its root and pushes the main
	/// page, without the leave animation.
	/// </summary>
	private void GotoMainPage()
	{
		CourseManager.Instance.NextStepForSendMessage();
		
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}

	/// <summary>
	/// Picks the helper title and text pair by button type code; for any other code opt keeps its
	/// default values. The close callback is empty.
	/// </summary>
	public void showSmallHelper(int type)
	{
		UIMessageBoxInfo opt = new UIMessageBoxInfo();
		if(type == 2)
		{
			opt.title = CommonData.Instance.TranslatedString(8541002);
			opt.infomation = CommonData.Instance.TranslatedString(8541102);
		}
		else if(type == 8)
		{
			opt.title = CommonData.Instance.TranslatedString(8541001);
			opt.infomation = CommonData.Instance.TranslatedString(8541101);
		}
		else if(type == 3)
		{
			opt.title = CommonData.Instance.TranslatedString(8541003);
			opt.infomation = CommonData.Instance.TranslatedString(8541103);
		}
		else if(type == 5)
		{
			opt.title = CommonData.Instance.TranslatedString(8541004);
			opt.infomation = CommonData.Instance.TranslatedString(8541104);
		}
		else if(type == 10)
		{
			opt.title = CommonData.Instance.TranslatedString(8541005);
			opt.infomation = CommonData.Instance.TranslatedString(8541105);
		}
		else if(type == 9)
		{
			opt.title = CommonData.Instance.TranslatedString(8541006);
			opt.infomation = CommonData.Instance.TranslatedString(8541106);
		}
		MsgBox = UIMessageBox.ShowSmallHelper(
			opt
			,PagePanel
			,delegate(){
			});
	}

	GameObject SetupBtn( int textID, string courseNumber, string textureName , string TipName,int type,bool IsLock)
	{
		// Each button is an instance of the PvpButton prefab placed under the grid and scaled to
		// 90 percent.
		GameObject go = NGUITools.AddChild(FightingPagePanelContents.GetComponent<FightingPagePanelContents>().ItemGrid.gameObject,
		                               Resources.Load("UILocal/Prefabs/PvpButton") as GameObject);
		go.transform.localScale = Vector3.one * 0.9f;
		go.GetComponent<PvpButton>().MainTexture.mainTexture = Resources.Load ("Texture/UI/" + textureName ) as Texture2D;
		go.GetComponent<PvpButton>().Tip.text = CommonData.Instance.TranslatedString(textID);
		go.GetComponent<PvpButton>().TypeNameSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
		go.GetComponent<PvpButton>().TypeNameSprite.spriteName = TipName;
		// The lock overlay follows the level check done when BtnInfo was built.
		go.GetComponent<PvpButton>().Lock.SetActive(IsLock);
		
		
		GameObject helperBtn = go.GetComponent<PvpButton>().SmallHelper;
		if(helperBtn != null)
		{
			// Each helper icon captures its own type, so pressing it shows the help text for that
			// mode only.
			EventDelegate.Add( helperBtn.GetComponent<UIButton>().onClick,delegate() {
				showSmallHelper(type);
			});
		}
		
		// The LimitTime label depends on the type code; a locked button gets an empty label in the
		// branches that check IsLock.
		if(type == 2)
		{
			go.GetComponent<PvpButton>().LimitTime.text = 
				IsLock ? string.Empty : string.Format(MainUIGeneral.FormatString(5000398),Game.GameApp.Instance.SelfData.ExpeditionLevel, "18");
		}
		else if(type == 8)
		{
			if(IsLock)
			{
				go.GetComponent<PvpButton>().LimitTime.text = string.Empty;
			}
			else
			{
				// Remaining ranked fights equal the VIP tier's maxPvpRound minus today's OneByOne
				// count, floored at 0. For example, with a maximum of 10 and 12 fights used, 10 -
				// 12 = -2, which becomes 0.
				int PvpRemainTimes = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxPvpRound
					- Game.GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.OneByOne];
				
				PvpRemainTimes = PvpRemainTimes <=0 ? 0 : PvpRemainTimes;
				
				go.GetComponent<PvpButton>().LimitTime.text = string.Format(MainUIGeneral.FormatString(5000397),
				                                                      	PvpRemainTimes,
				                                                      	CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxPvpRound); 
			}
		}
		else if(type == 3)
		{
			if(IsLock)
			{
				go.GetComponent<PvpButton>().LimitTime.text = string.Empty;
			}
			else
			{
				int PvpRemainTimes = CommonData.Instance.GameSettings.DailyBounty(1)-Game.GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.MoneyMoney];
				
				go.GetComponent<PvpButton>().LimitTime.text = string.Empty;
			}
		}
		else if(type == 5)
		{
			if(IsLock)
			{
				go.GetComponent<PvpButton>().LimitTime.text = string.Empty;
			}
			else
			{
				int PvpRemainTimes = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].BPVPTicket 
					- Game.GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.RealTime];
				// With a season running, an exhausted ticket count shows 1 if ContinueRealTimePvp
				// is set and 0 otherwise. For example, 5 tickets and 5 used gives 0, shown as 1
				// when continuing. Without a season, a fixed text is shown.
				if(Pvp.HasSeason)
				{
					PvpRemainTimes = PvpRemainTimes <= 0 ?
						Game.GameApp.Instance.SelfData.ContinueRealTimePvp ? 1 : 0
						:PvpRemainTimes;
					go.GetComponent<PvpButton>().LimitTime.text = string.Format(MainUIGeneral.FormatString(5000397),
				                                                      	PvpRemainTimes,
				                                                      	CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].BPVPTicket);
				}
				else
				{
					go.GetComponent<PvpButton>().LimitTime.text = MainUIGeneral.FormatString(5066069);
				}
			}
		}
		else if(type == 10)
		{
			go.GetComponent<PvpButton>().LimitTime.text = string.Empty;
		}
		else if(type == 9)	//护送
		{
			// The escort button is kept in EscortBtn so the countdown chain can update its label.
			// This relies on EscortTime having been set, which OnGetPvpNowState does before
			// building.
			EscortBtn = go;
			UpdateEscortBtnState();
		}
		else if(type == 6)		//无双乱入
		{
			go.GetComponent<PvpButton>().LimitTime.text = string.Empty;
		}
		else
		{
			if(IsLock)
			{
				go.GetComponent<PvpButton>().LimitTime.text = string.Empty;
			}
			else
			{
				// Same count as type 8, but a non-positive result is printed as the literal "0"
				// instead of being clamped.
				int PvpRemainTimes = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxPvpRound - Game.GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.OneByOne];
				if(PvpRemainTimes > 0)
				{
					go.GetComponent<PvpButton>().LimitTime.text = string.Format(MainUIGeneral.FormatString(5000397),
				                                                      	PvpRemainTimes,
				                                                      	CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxPvpRound); 
				}
				else
				{
					go.GetComponent<PvpButton>().LimitTime.text = string.Format(MainUIGeneral.FormatString(5000397),
				                                                      	"0",
				                                                      	CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxPvpRound); 						
				}
			}
		}	

		MainUIGeneral.AddCourseButton(go, "FightingPage", courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(go, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(go);
		
		UIButton uiButton = go.GetComponent<UIButton>();
		// The prefab's own click handlers are cleared, so OnBtnClicked is the only click action;
		// the course, sound and double-click helpers are attached just before.
		uiButton.onClick.Clear();
		EventDelegate.Add(uiButton.onClick, OnBtnClicked );
		
		return go;
	}
	
	/// <summary>
	/// Only meaningful after GetCountDownTime has refreshed isSignUpTime and isEscortTime.
	/// </summary>
	bool NoActivity
	{
		get { return !isSignUpTime && !isEscortTime; }
	}
	
	/// <summary>
	/// GetCountDownTime must run first because it sets isSignUpTime, isEscortTime and timeIdx,
	/// which the label choice below reads. It also starts a new countdown whose end calls this
	/// method again, so the label refreshes at each window boundary.
	/// </summary>
	private void UpdateEscortBtnState()
	{
		int countDownTime = GetCountDownTime();
		nextStateCountdownCor = StartCoroutine(NextStateTimeCountdown(countDownTime));
		bool isOverdue = false;
		DateTime endTime = new DateTime();
		// A non-empty end time from the server is read with DateTime.Parse and compared against
		// server time; once that time has passed, the expired text wins over the window state.
		if(EscortTime.str != string.Empty && EscortTime.str != null)
		{
			hasEndTime = true;
			endTime = DateTime.Parse(EscortTime.str);
		}
		else
		{
			hasEndTime = false;
		}
		
		if(hasEndTime)
		{
			isOverdue = (ServerTime.Now.DateTime - endTime).TotalSeconds >= 0;
			if(isOverdue)
			{
				EscortBtn.GetComponent<PvpButton>().LimitTime.text = CommonData.Instance.TranslatedString(5067081);
			}
			else if(isSignUpTime)
			{
				EscortBtn.GetComponent<PvpButton>().LimitTime.text = CommonData.Instance.TranslatedString(5067083);
			}
			else
			{
				EscortBtn.GetComponent<PvpButton>().LimitTime.text = CommonData.Instance.TranslatedString(5067084);
			}
		}
		else
		{
			if(isSignUpTime)
			{
				EscortBtn.GetComponent<PvpButton>().LimitTime.text = CommonData.Instance.TranslatedString(5067082);
			}
			else if(isEscortTime)
			{
				EscortBtn.GetComponent<PvpButton>().LimitTime.text = CommonData.Instance.TranslatedString(5067084);
			}
			else
			{
				// Outside every window, the label shows the hour and minute of the sign-up period
				// that GetCountDownTime chose, taken from its "HH:MM:SS" start string.
				string[] signUpStartTime = GameSettings.Instance.CarApplyPeriod(timeIdx)[0].Split(new char[]{':'});
				EscortBtn.GetComponent<PvpButton>().LimitTime.text = string.Format(MainUIGeneral.FormatString(5067085), signUpStartTime[0], signUpStartTime[1]);
			}
		}
	}
	
	/// <summary>
	/// Returns the seconds until the next state change of the escort schedule. Period strings are
	/// "HH:MM:SS" and are applied to today's server date. Bounds are inclusive, and the first
	/// matching period in list order wins.
	/// </summary>
	private int GetCountDownTime()
	{
		int returnTime = 0;
		isSignUpTime = false;
		isEscortTime = false;
		
		for(int i = 0; i < GameSettings.Instance.CarApplyPeriodCount(); i++)
		{
			string[] signUpStartTime = GameSettings.Instance.CarApplyPeriod(i)[0].Split(new char[]{':'});
			string[] signUpEndTime = GameSettings.Instance.CarApplyPeriod(i)[1].Split(new char[]{':'});
			
			DateTime signUpStart = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day,
				                            int.Parse(signUpStartTime[0]), int.Parse(signUpStartTime[1]), int.Parse(signUpStartTime[2]), 0);
			DateTime signUpEnd = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day,
				                            int.Parse(signUpEndTime[0]), int.Parse(signUpEndTime[1]), int.Parse(signUpEndTime[2]), 0);
			
			TimeSpan rangeBeforeStart = ServerTime.Now.DateTime - signUpStart;
			TimeSpan rangeBeforeEnd = ServerTime.Now.DateTime - signUpEnd;
			if(rangeBeforeStart.TotalSeconds >= 0 && rangeBeforeEnd.TotalSeconds <= 0)
			{
				timeIdx = i;
				isSignUpTime = true;
				// Example: a window of 12:00:00–12:30:00 with the time now 12:10:00 gives
				// rangeBeforeEnd = -1200 s, so 1200 is returned.
				returnTime = (int)(-rangeBeforeEnd.TotalSeconds);
				break;
			}
		}
		
		// An escort window found here overwrites the sign-up result, including timeIdx, which then
		// indexes guard periods rather than sign-up periods.
		for(int i = 0; i < GameSettings.Instance.carGuardPeriodCount(); i++)
		{
			string[] escortStartTime = GameSettings.Instance.CarGuardPeriod(i)[0].Split(new char[]{':'});
			string[] escortEndTime = GameSettings.Instance.CarGuardPeriod(i)[1].Split(new char[]{':'});
			
			DateTime escortStart = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day,
				                            int.Parse(escortStartTime[0]), int.Parse(escortStartTime[1]), int.Parse(escortStartTime[2]), 0);
			DateTime escortEnd = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day,
				                            int.Parse(escortEndTime[0]), int.Parse(escortEndTime[1]), int.Parse(escortEndTime[2]), 0);
			
			TimeSpan rangeBeforeStart = ServerTime.Now.DateTime - escortStart;
			TimeSpan rangeBeforeEnd = ServerTime.Now.DateTime - escortEnd;
			if(rangeBeforeStart.TotalSeconds >= 0 && rangeBeforeEnd.TotalSeconds <= 0)
			{
				timeIdx = i;
				isEscortTime = true;
				returnTime = (int)(-rangeBeforeEnd.TotalSeconds);
				break;
			}
		}
		
		// With no active window, the method looks for the first sign-up period, in list order,
		// whose start today is not yet past, and returns the seconds until that start.
		if(NoActivity)
		{
			bool has = false;
			for(int i = 0; i < GameSettings.Instance.CarApplyPeriodCount(); i++)
			{
				string[] signUpStartTime = GameSettings.Instance.CarApplyPeriod(i)[0].Split(new char[]{':'});
				DateTime signUpStart = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day,
					                            int.Parse(signUpStartTime[0]), int.Parse(signUpStartTime[1]), int.Parse(signUpStartTime[2]), 0);
				TimeSpan rangeBeforeNew = signUpStart - ServerTime.Now.DateTime;
				if(rangeBeforeNew.TotalSeconds >= 0)
				{
					timeIdx = i;
					has = true;
					returnTime = (int)rangeBeforeNew.TotalSeconds;
					break;
				}
			}
			
			if(!has)
			{					
				string[] signUpStartTime = GameSettings.Instance.CarApplyPeriod(0)[0].Split(new char[]{':'});
				DateTime signUpStart = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day,
					                            int.Parse(signUpStartTime[0]), int.Parse(signUpStartTime[1]), int.Parse(signUpStartTime[2]), 0);
				timeIdx = 0;
				TimeSpan rangeBeforeNew = signUpStart - ServerTime.Now.DateTime;
				// If no start remains today, the first period tomorrow is used. Example: a start
				// of 12:00:00 with the time now 20:00:00 gives -28800 + 86400 = 57600 seconds.
				returnTime = (int)rangeBeforeNew.TotalSeconds + 86400;
			}
		}
		
		return returnTime;
	}
	
	/// <summary>
	/// Each step waits one second and then starts a fresh coroutine with time - 1, storing its
	/// handle so Hide and FakeHiding can stop whichever step is running. A time of 2 therefore
	/// refreshes after about 3 seconds (2, 1, 0, each waiting 1 s).
	/// </summary>
	private IEnumerator NextStateTimeCountdown(int time)
	{
		yield return new WaitForSeconds(1);
		if(time > 0)
		{
			nextStateCountdownCor = StartCoroutine(NextStateTimeCountdown(time - 1));
		}
		else
		{
			UpdateEscortBtnState();
		}
	}
	
	/// <summary>
	/// These hold the button objects created in BuildPvpFight; OnBtnClicked identifies the pressed
	/// button by reference against them.
	/// </summary>
	GameObject Expedition_Btn;
	GameObject PVP_OneByOneBtn;
	GameObject PVP_MoneyMoneyBtn;
	GameObject PVP_BronzeBtn;
	GameObject PVP_PeakBtn;
	GameObject PVP_WomanBtn;
	/// <summary>
	/// Holds the grid's GameObject; OnBtnClicked reads its UIScrollView drag state.
	/// </summary>
	GameObject UIScrollView;
	GameObject PVP_RealTimeBtn;
	GameObject PVP_FriendBattleBtn;
	GameObject PVP_EscortBtn;
	GameObject PVP_WifiBtn;
	void SetupMain()
	{
		FightingPagePanelContents = NGUITools.AddChild(contents ,Resources.Load("UILocal/Prefabs/FightingPagePanelContents") as GameObject);
		FightingPagePanelContents.transform.localPosition = new Vector3(0 , 0 , 0);
		
		UIScrollView = FightingPagePanelContents.GetComponent<FightingPagePanelContents>().ItemGrid.gameObject;
		
		
		
		ScrollObj = FightingPagePanelContents.GetComponent<FightingPagePanelContents>().ScrollPanelPbj;
		// The scroll panel starts off to the right at x = 1200 and slides in once the server reply
		// arrives.
		ScrollObj.transform.localPosition = new Vector3(1200 ,-60,0);
		
		// The listener callback is assigned, replacing any earlier one, before the request is
		// sent, so the reply is handled here.
		Game.GameApp.Instance.MsgHandler.Listener.OnGetPvpNowState = new MsgListener.Callback(OnGetPvpNowState);
		Game.GameApp.Instance.MsgHandler.GetPvpNowState();
		
		
	}
	
	private void OnGetPvpNowState(WebMsg msg)
	{
		Game.GetPvpNowState response = msg as Game.GetPvpNowState;	
		// The escort end time has to be stored before BuildPvpFight, because building the escort
		// button reads it through UpdateEscortBtnState.
		EscortTime = response._escortEndTimeTime;
		BuildPvpFight();
		// The grid is repositioned after every button has been added, then the scroll panel slides
		// from x = 1200 to 0 over 0.2 s.
		FightingPagePanelContents.GetComponent<FightingPagePanelContents>().ItemGrid.Reposition();
		//进来动画
		TweenPosition.Begin(ScrollObj,0.2f,new Vector3(0,-60,0));
	}
		
	private void BuildPvpFight()
	{
		List<BtnInfo> BtnArray = new List<BtnInfo>();
		List<GameObject> BtnObjList = new List<GameObject>();
		// The server-configured order decides button order; names not listed below add nothing,
		// and a matching entry in Flags hides that mode.
		foreach(string s in GameSettings.Instance.PvpFightSort())
		{
			switch (s)
			{
			case "OneByOne":
				if(!Game.GameApp.Instance.SelfData.Flags.Contains("pvpOneByOneOff")){
					BtnArray.Add(new BtnInfo(	0 , 
					                              5070039,
					                              "pvp",
					                              "kf_n1_p002",
					                              "kf_n1_t007",
					                              8));
				}
				break;
			case "Expedition":
				if (!Game.GameApp.Instance.SelfData.Flags.Contains("pvpExpeditionOff")) {
					BtnArray.Add(new BtnInfo(	CommonData.Instance.GameSettings.TowerOpenLevel,
					                              5070040,
					                              "expedition",
					                              "kf_n1_p003",
					                              "kf_n1_t008",
					                              2));
				}
				break;
			case "MoneyMoney":
				// Money money
				if (!Game.GameApp.Instance.SelfData.Flags.Contains("pvpMoneyMoneyOff")) {
					BtnArray.Add(new BtnInfo(	CommonData.Instance.GameSettings.MoneymoneyOpenLevel,
					                              5070038,
					                              "pvpMoneyMoney",
					                              "kf_n1_p002_2",
					                              "kf_n1_t007_2",
					                              3));
				}
				break;
			case "RealTime":
				if (!Game.GameApp.Instance.SelfData.Flags.Contains("pvpRealTimeOff")) {
					BtnArray.Add(new BtnInfo(	CommonData.Instance.GameSettings.SuperPVPOpenLevel,
					                              5066068,
					                              "pvpRealTime",
					                              "kf_n1_p002_4",
					                              "kf_n1_t016",
					                              5));
				}
				break;
			case "FriendBattle":
				if (!Game.GameApp.Instance.SelfData.Flags.Contains("pvpFriendBattleOff")) {
					// The friend battle texture has a separate variant for the CN language.
					if(CommonData.lang == CommonData.Lang.CN)
					{
						BtnArray.Add(new BtnInfo(	CommonData.Instance.GameSettings.LinkPVPLv,
					                              5066068,
					                              "pvpFriendBattle",
					                              "kf_n1_p002_7_cn",
					                              "kf_n1_t017_b",
					                              10));
					}
					else
					{
						BtnArray.Add(new BtnInfo(  CommonData.Instance.GameSettings.LinkPVPLv,
					                              		5066068,
					                              		"pvpFriendBattle",
					                              		"kf_n1_p002_7",
					                              		"kf_n1_t017_b",
					                              		10));
					}
				}
				break;
			case "Escort":
				if (!Game.GameApp.Instance.SelfData.Flags.Contains("pvpEscortOff")) {
					BtnArray.Add(new BtnInfo(	CommonData.Instance.GameSettings.CarOpenLevel,
					                              5067002,
					                              "pvpEscort",
					                              "kf_n1_p002_8",
					                              "kf_n1_t019_b",
					                              9));
				}
				break;
			}
			
		}
		
		if (BtnArray.Count != 0)
		{
			// Every type added above is handled in this chain, so BtnObjList[i] stays aligned with
			// BtnArray[i] for the course check below.
			for(int i = 0 ; i < BtnArray.Count ; i ++){
				
				if(BtnArray[i].m_type == 8)
				{
					PVP_OneByOneBtn = SetupBtn( BtnArray[i].m_textID , BtnArray[i].m_courseName , BtnArray[i].m_textureName,BtnArray[i].m_TipName,BtnArray[i].m_type,BtnArray[i].m_isLock );
					BtnObjList.Add(PVP_OneByOneBtn);
				}
				else if(BtnArray[i].m_type == 2)
				{
					Expedition_Btn = SetupBtn( BtnArray[i].m_textID , BtnArray[i].m_courseName , BtnArray[i].m_textureName,BtnArray[i].m_TipName,BtnArray[i].m_type,BtnArray[i].m_isLock );
					BtnObjList.Add(Expedition_Btn);
				}
				else if(BtnArray[i].m_type == 3)
				{
					PVP_MoneyMoneyBtn = SetupBtn( BtnArray[i].m_textID , BtnArray[i].m_courseName , BtnArray[i].m_textureName,BtnArray[i].m_TipName,BtnArray[i].m_type,BtnArray[i].m_isLock );
					BtnObjList.Add(PVP_MoneyMoneyBtn);
				}
				else if(BtnArray[i].m_type == 5)
				{
					PVP_RealTimeBtn = SetupBtn( BtnArray[i].m_textID , BtnArray[i].m_courseName , BtnArray[i].m_textureName,BtnArray[i].m_TipName,BtnArray[i].m_type,BtnArray[i].m_isLock );
					BtnObjList.Add(PVP_RealTimeBtn);
				}
				else if(BtnArray[i].m_type == 10)
				{
					PVP_FriendBattleBtn = SetupBtn( BtnArray[i].m_textID , BtnArray[i].m_courseName , BtnArray[i].m_textureName,BtnArray[i].m_TipName,BtnArray[i].m_type,BtnArray[i].m_isLock );
					BtnObjList.Add(PVP_FriendBattleBtn);
				}
				else if(BtnArray[i].m_type == 9)
				{
					PVP_EscortBtn = SetupBtn( BtnArray[i].m_textID , BtnArray[i].m_courseName , BtnArray[i].m_textureName,BtnArray[i].m_TipName,BtnArray[i].m_type,BtnArray[i].m_isLock );
					BtnObjList.Add(PVP_EscortBtn);
				}
				
				// During a course step, dragging on each button is turned off so the grid stays
				// where the step positions it.
				if(CourseManager.Step != string.Empty)
				{
					BtnObjList[i].GetComponent<UIDragScrollView>().enabled = false;
				}
			}
		}
		
		if(CourseManager.Step != string.Empty)
		{
			if(CourseManager.Instance.stepData.m_specialEvent == 44)
			{
				// Example: with 6 buttons, event 44 sets the scrollbar to 4/6 ≈ 0.667 and event 45
				// sets it to 5/6 ≈ 0.833.
				StartCoroutine(SetScrollBarValue((float)4/BtnArray.Count));
			}
			else if(CourseManager.Instance.stepData.m_specialEvent == 45)
			{
				StartCoroutine(SetScrollBarValue((float)5/BtnArray.Count));
			}
		}
	}
	
	/// <summary>
	/// Waits 0.3 s, which is past the end of the 0.2 s slide-in started in OnGetPvpNowState, before
	/// setting the scrollbar.
	/// </summary>
	IEnumerator SetScrollBarValue(float rate)
	{
		yield return new WaitForSeconds(0.3f);
		FightingPagePanelContents.GetComponent<FightingPagePanelContents>().ScrollBar.value = rate;
	}
	
	/// <summary>
	/// Plays the clip on contents and, when a method name is given, calls that method by name after
	/// 0.25 s through Invoke.
	/// </summary>
	void PlayAnimation(string clipName, string callback)
	{
		contents.animation.Play(clipName);
		
		if(callback != null) {
			Invoke(callback, 0.25f);
		}
	}
	void OnBtnBackPage()
	{
		// Uses the same global click lock as OnBtnClicked. The page switch is delayed 0.3 s so the
		// 0.2 s slide-out tweens in Leave can finish first.
		if(!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			
			Main.Instance.BtnClickCD();
			
			Leave ();
			
			Invoke("OnLeaveCompleted",0.3f);
		}
	}
	/// <summary>
	/// Slides the title buttons and the shared top frame off screen and moves the scroll panel to x
	/// = -1200, mirroring where it slid in from.
	/// </summary>
	void Leave()
	{
		if(aniTop)
		{
			TweenPosition.Begin(
				aniTop.GetComponent<UIGeneralTopTitle>().AllBtns
				,0.2f,new Vector3(-1024,0,0));
			TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject,0.2f,
				new Vector3(-Main.Instance.GetGameeScreenSize().x/2,120,-5));
			TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject,0.2f,
				new Vector3(Main.Instance.GetGameeScreenSize().x/2,120,-5));
		}
			
		

		TweenPosition.Begin(Main.Instance.topFrame.topObj,0.2f,new Vector3(0 + (Main.Instance.GetGameeScreenSize().x/2-888) - 17,
			Main.Instance.GetGameeScreenSize().y/2 + 115,Main.Instance.topFrame.topObj.transform.localPosition.z));
		//动画处理
		TweenPosition.Begin(Main.Instance.topFrame.topBack,0.2f,new Vector3(0,Main.Instance.GetGameeScreenSize().y/2 + 120,0));

		TweenPosition.Begin(ScrollObj,0.2f,new Vector3(-1200 ,-60,0));
	}
	
	void OnLeaveCompleted()
	{
		FakeHiding ();
		
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}
	
	/// <summary>
	/// FakeHiding runs first, so the contents are gone before the next page is pushed. Bounty,
	/// ranked and real-time pages are pushed on top of this page, while friend battle and escort
	/// clear the stack to its root first.
	/// </summary>
	public void OnLeaveCompleted_PVP(Pvp.PvpRule pvpRule)
	{
		
		FakeHiding ();
		Pvp.rule = pvpRule;
		
		if(pvpRule == Pvp.PvpRule.MoneyMoney)
		{
			UIButtonRecordTable.Instance.sendRecord(
				UIButtonRecordTable.pageName.FightingPage,
            	UIButtonRecordTable.buttonName.enterBountyChallengePage,
            	false);
			BountyChallengePage.DoSetBountyChallengeOneTimePvp = 0;
			manager.PushPage("BountyChallengePage");
		}
		else if(pvpRule == Pvp.PvpRule.RealTime)
		{
			Pvp.type = Pvp.PvpType.None;
			
			manager.PushPage("RealTimePage");
		}
		else if(pvpRule == Pvp.PvpRule.FriendBattle)
		{
			// Tells the friends page which top tab to open.
			CrossSceneDataModel.Instance.intTable["FriendPageTopIdx"] = 1;
			manager.PopPagesTo(0);
			manager.PushPage("FriendsPage");
		}
		else if(pvpRule == Pvp.PvpRule.Escort)
		{
			manager.PopPagesTo(0);
			manager.PushPage("EscortPage");
		}
		else
		{
			UIButtonRecordTable.Instance.sendRecord(
				UIButtonRecordTable.pageName.FightingPage,
            	UIButtonRecordTable.buttonName.enterPvpRankBattlePage,
            	false);
			manager.PushPage("PvpRankBattlePage");
		}
		
		doAction = false;
	}
	void OnLeaveCompleted_Expedition()
	{
		FakeHiding ();
		
		UIButtonRecordTable.Instance.sendRecord(
			UIButtonRecordTable.pageName.FightingPage,
            UIButtonRecordTable.buttonName.enterExpeditionPage,
            false);
		manager.PushPage("ExpeditionPage");

		doAction = false;
	}
	
	/// <summary>
	/// Removes only the contents, keeping panel, so a later Show can rebuild them. The countdown is
	/// stopped first because its final step writes to the escort button inside those contents.
	/// </summary>
	void FakeHiding()
	{
		doAction = false;
		if(nextStateCountdownCor != null)
		{
			StopCoroutine(nextStateCountdownCor);
			nextStateCountdownCor = null;
		}
		DestroyImmediate(contents);
		
		CleanPart();
	}
	
	void CleanPart()
	{
		doAction = false;

		contents = null;
		FightingPagePanelContents = null;
	}
	
	/// <summary>
	/// Drops every widget reference, including panel; after this PagePanel can no longer be used.
	/// </summary>
	void CleanUp()
	{		
		CleanPart();
		panel = null;
	}
	
	void OnDestroy() { CleanUp(); MRelease.ClearAllObjectPoint(this); }
	
	Coroutine nextStateCountdownCor;
	
	/// <summary>
	/// Period index chosen by the last GetCountDownTime. UpdateEscortBtnState uses it only when no
	/// window is active, in which case it indexes sign-up periods.
	/// </summary>
	int timeIdx;
	
	bool hasEndTime = false;
	bool isSignUpTime = false;
	bool isEscortTime = false;
	string Lg;
	/// <summary>
	/// The server's escort end time; its str value, when not empty, is parsed as a date.
	/// </summary>
	JSONObject EscortTime;
	
	GameObject EscortBtn;
	
}
