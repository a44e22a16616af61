/*
 * Runs a tabbed level-group selection page inside a UIPageManager page stack. Show builds a panel
 * and restores tab state from PlayerPrefs, then calls SetupUIWidgets, which loads the contents
 * prefab and, one frame later, fills a horizontal scroll list with level groups from whichever
 * UIDataProvider component is attached at that moment. The battle, elite, activity and guild tabs
 * each swap which data provider component sits on this GameObject, destroy the old items, and
 * rebuild the list a frame later with matching m_iCamp, Mode and pageType. Item clicks run an
 * entry check and then either show a lock message box or store the chosen group in
 * Main.Instance.CurrentLevelGroup and push another page. FakeHiding destroys the contents and
 * saves tab state before another page is pushed; Hide also destroys the panel. Most button
 * handlers share SelfData.IsClickBtn with Main.Instance.BtnClickCD so that repeated clicks are
 * ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;

/// <summary>
/// Page object driven by UIPageManager. Name comes from the inspector field pageName, which is also
/// part of every PlayerPrefs key this page writes.
/// </summary>
public class BattlePage : UIPageManager.UIPage {
	public AnimationClip[] battlePageContentsAni;

	/// <summary>
	/// Mode values, selected by modeIndex. The Mode setter writes into this array, so a tab switch
	/// overwrites the slot at modeIndex. A length of 1 (SingleMode) gives the tab bar; a longer
	/// array gives a title with a cycling difficulty button.
	/// </summary>
	public int[] battleMode;
	/// <summary>
	/// Passed as the third argument of getData. The battle and elite tabs set it to true; the
	/// activity and guild tabs set it to false.
	/// </summary>
	public bool openLevelGroup = false;
	public int titleStringID;
	/// <summary>
	/// Page pushed by OnLeaveCompleted, reached when a chosen group has no OpenActivityID and from
	/// every guild item.
	/// </summary>
	public string nextPage;
	public string pageName;
	private GameObject itemPrefab;

	/// <summary>
	/// Item objects returned by ScrollPanel.init. The tab methods destroy them before a rebuild,
	/// and SetupItems_1 empties the list at its start.
	/// </summary>
	private List<GameObject> BattleItemPrefab = new List<GameObject>();
	private object[] BattleData = null;
	private WidgetsCollector widgetCollector = null;
	private TopFrame topframe;
	private GameObject[] Btn;
	private GameObject panel;
	private GameObject contents;
	private UIPageManager manager;
	private UIPageManager.UIPage tmp;
	private List<ContactInfo> contactInfoList;
	private int friendCount;
	private Vector2 itemUnit = new Vector2(210f, 105f);
	private float itemYShift = -15f;
	/// <summary>
	/// Replaced by Time.time in OnGetHelperList.
	/// </summary>
	private float helperGotTime = -1800f;

	#region UIPageManager.UIPage

	public override string Name {
		get {
			return pageName;
		}
	}

	/// <summary>
	/// Chooses the item prefab, the grid cell width, the click handler and how many Btn entries are
	/// tweened. SetupUIWidgets and the tab methods overwrite it based on the tab.
	/// </summary>
	[SerializeField]
	private Type pageType;
	
	/// <summary>
	/// Tab index: 0 battle, 1 elite, 2 activity, 3 guild, as mapped in SetupUIWidgets. It is saved
	/// under the "_Camp" key, copied to SelfData.LevelCamp, and passed to the top bar as the
	/// selected tab.
	/// </summary>
	private int m_iCamp = 0;
	
	/// <summary>
	/// Indexed by Mode when the difficulty label is set, so only Mode values 0 and 1 have a label
	/// here.
	/// </summary>
	private int[] difficultyBtnText = new int[] {
		5000302, 		// 普通
		5000303,		// 精英
	};

	/// <summary>
	/// Kept so that ShowRaidsPageForActivity can disable this page's panel before pushing
	/// RaidsPage.
	/// </summary>
	private LevelInfoPage m_LastLevelInfoPage;

	public override void	Show(UIPageManager.UIPage p)
	{
		// Both providers are attached up front so a data source exists before any build.
		// SetupUIWidgets later destroys the one that does not match the restored tab.
		if (gameObject.GetComponent<ActivityPageDataProvider>() == null) {
			gameObject.AddComponent<ActivityPageDataProvider>();
		}
		
		if (gameObject.GetComponent<BattlePageDataProvider>() == null) {
			gameObject.AddComponent<BattlePageDataProvider>();
		}


		Pvp.active = false;
		topframe = Main.Instance.topFrame;

		// General cards are excluded from the capacity check below. Example: 60 cards, 10 of them
		// General, capacity 50 gives 50 >= 50, so the warning box is shown.
		List<Card> GeneralCard = new List<Card>();
		foreach (Card card in GameApp.Instance.SelfData.CardAlbum.Values) {			
			if(card.Info.Type == CardType.General)
			{
				GeneralCard.Add(card);
			}		
		}
		
		// A non-null contents means the page was already built and not hidden with FakeHiding.
		// Only the top bar is rebuilt, in case ShowLevelInfoPage destroyed it.
		if (contents != null) {
			if (aniTop == null) {
				SetupAniTop();
			}

			return;
		}
		
		// When Show creates the panel it uses depth 5; SetupUIWidgets only creates one, at depth
		// 2, if it is still missing.
		if (panel == null) {
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = "BattlePagePanel";
			panel.transform.localPosition = new Vector3(0, 0, -0.1f);
			panel.AddComponent<UIPanel>();
			panel.GetComponent<UIPanel>().depth = 5;

			LoadPrefs();

			// Reset right after LoadPrefs. The non-activity branch below calls LoadPrefs again, so
			// the reset only lasts on the activity-refresh path.
			m_iCamp = 0;
			
			topframe.infomodelcamera.enabled = true;
			topframe.modelCamera.enabled = false;
		}

		// DayPassPage is pushed on top, but the rest of Show still runs and builds this page
		// underneath it.
		if (DayPassPage.DayPast && !CourseManager.IsTraining) {
			manager.PushPage("DayPassPage");
		}

		// Expired activity data must be refetched first, so the widgets are built only in the
		// callback. tmp keeps p alive for that callback and is cleared once it finishes without
		// the warning.
		if (pageType == Type.ActivityPage && GameApp.Instance.ActivityData.Expired) {
			tmp = p;
			GameApp.Instance.MsgHandler.GetAvaliableActivities((msg) => {	
				SetupUIWidgets( tmp.PagePanel.gameObject );
				// The capacity check is repeated inside the callback because the callback runs
				// later. When the box is shown, FakeHiding has already removed the contents, and
				// OK goes back to MainPage.
				if (CourseManager.Step == string.Empty 
				&& GameApp.Instance.SelfData.CardAlbum.Count - GeneralCard.Count >= GameApp.Instance.SelfData.CardCapacity) {
					FakeHiding();
					UIMessageBoxInfo msgbox = new UIMessageBoxInfo();
					msgbox.title = CommonData.Instance.TranslatedString(5000031);
					msgbox.infomation = MainUIGeneral.FormatString(5000032);
					msgbox.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(msgbox, PagePanel, GotoMainPage);
					return;
				}
				tmp = null;
			});
		} else {
			LoadPrefs();
			SetupUIWidgets(p.PagePanel.gameObject);

			// One-shot flag, cleared here. When CourseManager.Step is non-empty, each group in
			// data is assigned in turn, so the last element becomes CurrentLevelGroup. With four
			// per page, 9 groups give maxPage = 8 / 4 = 2.
			if (Main.Instance.isAVGBattleChangePage == true)
			{
				// The literal key matches what SavePrefs writes only when Name is "BattlePage".
				object[] data = gameObject.GetComponent<UIDataProvider>().getData(0, PlayerPrefs.GetInt(prefix + "BattlePage_Camp", 0), false);
				int maxPage = (data.Length - 1) / 4;
				Main.Instance.isAVGBattleChangePage = false;
				foreach (object o in data)
				{
					if (CourseManager.Step != string.Empty)
						Main.Instance.CurrentLevelGroup = o as LevelGroup;
				}
			}

			if (CourseManager.Step == string.Empty 
			&& GameApp.Instance.SelfData.CardAlbum.Count - GeneralCard.Count >= GameApp.Instance.SelfData.CardCapacity) {
				FakeHiding();
				UIMessageBoxInfo msgbox = new UIMessageBoxInfo();
				msgbox.title = CommonData.Instance.TranslatedString(5000031);
				msgbox.infomation = MainUIGeneral.FormatString(5000032);
				msgbox.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(msgbox, PagePanel, GotoMainPage);
				return;
			}
		}
	}
	
	/// <summary>
	/// CleanUp saves prefs and nulls the references, so the next Show rebuilds both the panel and
	/// the contents.
	/// </summary>
	public override void	Hide()
	{
		DestroyImmediate(panel);		
		CleanUp();
	}
	
	/// <summary>
	/// Needs panel to exist, which holds only between the panel's creation in Show and Hide.
	/// </summary>
	public override UIPanel PagePanel {
		get {
			return panel.GetComponent<UIPanel>();
		}
	}
	
	/// <summary>
	/// Must run before Show or any handler, because they all push or pop pages through manager.
	/// </summary>
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	/// <summary>
	/// Destroying aniTop makes Show rebuild the top bar when this page returns. The registered
	/// callback sends the chosen level to ShowRaidsPageForActivity.
	/// </summary>
	public void ShowLevelInfoPage(int activityID, int levelGroupID)
	{
		DestroyObject(aniTop);
		
		LevelInfoPage page = manager.PushPage("LevelInfoPage") as LevelInfoPage;
		page.m_EventPanelLevelButtonClick = OnLevelInfoPageButtonClick;
		page.SetUp(activityID, levelGroupID);
		m_LastLevelInfoPage = page;
	}
	
	public void ShowRaidsPageForActivity(int level)
	{
		if (m_LastLevelInfoPage != null) {
			m_LastLevelInfoPage.DisablePanel();
		}
		// The level ID is group ID × 100 + level + 1. Example: group 12, level 0 gives 1201.
		int LevelInfoID = levelGroupSelected.Info.m_ID * 100 + level + 1;
		Main.Instance.CurrentLevel = new Level {
			Info = CommonData.Instance.LevelTable.FindLevelInfo(LevelInfoID),
			Status = LevelStatus.Enabled,
		};
		FakeHiding();
		RaidsPage page = manager.PushPage("RaidsPage") as RaidsPage;	
	}
	
	/// <summary>
	/// Used as the OK callback of the capacity warning. It clears the stack down to index 0 before
	/// pushing MainPage.
	/// </summary>
	private void GotoMainPage()
	{
		manager.PopPagesTo(0);
		manager.PushPage("MainPage"); // go to MainPage
	}
	
	/// <summary>
	/// Click handler attached by MakeItem_1. UIButton.current is the clicked button, and its parent
	/// carries the BattlePageItem. NextStepForSendMessage runs before the IsClickBtn guard, so it
	/// also runs for clicks the guard ignores.
	/// </summary>
	public void OnBtnClicked_1()
	{
		GameObject src = UIButton.current.gameObject;
		CourseManager.Instance.NextStepForSendMessage();
		
		
		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();

			GameApp.Instance.SelfData.LevelType = src.transform.parent.GetComponent<BattlePageItem>().LevelGroup.Info.Type;

			LevelGroupInfo levelGroupInfo = src.transform.parent.GetComponent<BattlePageItem>().LevelGroup.Info;
			EnterLevelResult result;
			// On failure, the default text 5020102 is replaced using the group named by
			// m_ConditionValue. If that group's m_GroupOpenID is 0, a formatted unlock hint is
			// used; if it is non-zero, that ID is the string. If the group is missing, the default
			// text stays.
			PlayerData.Instance.EnterLevelGroupCheck(levelGroupInfo, out result);	
			if (result != EnterLevelResult.OK) {
				GameAudioManager.PlaySound("Sound/UI/UI_lock");
				UIMessageBoxInfo msgbox = new UIMessageBoxInfo();
				msgbox.title = CommonData.Instance.TranslatedString(5000031);
				msgbox.infomation = CommonData.Instance.TranslatedString(5020102);
				LevelGroupInfo groupinfo = CommonData.Instance.LevelGroupTable.GetInfo(levelGroupInfo.m_ConditionValue);
					if (groupinfo == null || groupinfo.m_GroupOpenID == 0)
					{
						if (groupinfo != null)
						{
							// The camp text ID starts at 5000302, so camp 0 gives 5000302 and camp
							// 1 gives 5000303, the two difficulty labels. Last() needs at least
							// one level in m_Levels.
							msgbox.infomation = string.Format(MainUIGeneral.FormatString(5000383),
							                                  groupinfo.TypeName, CommonData.Text(5000302+groupinfo.m_Camp), groupinfo.Name, groupinfo.m_Levels.Last().Name);
						}
					}
					else
					{
						msgbox.infomation = CommonData.Instance.TranslatedString(groupinfo.m_GroupOpenID);
					}
				msgbox.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(msgbox, panel.gameObject.GetComponent<UIPanel>(), (Action)null);
			} 
			else {
				GameAudioManager.PlaySound("Sound/UI/UI_agree");
				levelGroupSelected = src.transform.parent.GetComponent<BattlePageItem>().LevelGroup;
				// A group with no activity leaves for nextPage after 5 frames; otherwise the
				// LevelInfoPage for that activity is opened.
				if (levelGroupSelected.OpenActivityID == 0) {
					CDaemon.CallAfterFrames(5, () =>
					{
						OnLeaveCompleted();
					});
				} else {
					ShowLevelInfoPage(levelGroupSelected.OpenActivityID, levelGroupSelected.Info.m_ID);
				}
			}	
		}
	}

	//公会战
	public void OnBtnClickedForGuild()
	{
		// Same flow as OnBtnClicked_1, but it reads BattlePageItemGuild and, once the check
		// passes, always leaves for nextPage after 5 frames without a LevelInfoPage.
		GameObject src = UIButton.current.gameObject;
		CourseManager.Instance.NextStepForSendMessage();
		
		
		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			
			GameApp.Instance.SelfData.LevelType = src.transform.parent.GetComponent<BattlePageItemGuild>().LevelGroup.Info.Type;
			
			LevelGroupInfo levelGroupInfo = src.transform.parent.GetComponent<BattlePageItemGuild>().LevelGroup.Info;
			EnterLevelResult result;
			PlayerData.Instance.EnterLevelGroupCheck(levelGroupInfo, out result);	
			if (result != EnterLevelResult.OK) {

				GameAudioManager.PlaySound("Sound/UI/UI_lock");
				UIMessageBoxInfo msgbox = new UIMessageBoxInfo();
				msgbox.title = CommonData.Instance.TranslatedString(5000031);
				msgbox.infomation = CommonData.Instance.TranslatedString(5020102);
				LevelGroupInfo groupinfo = CommonData.Instance.LevelGroupTable.GetInfo(levelGroupInfo.m_ConditionValue);
				if (groupinfo == null || groupinfo.m_GroupOpenID == 0)
				{
					if (groupinfo != null)
					{
						msgbox.infomation = string.Format(MainUIGeneral.FormatString(5000383),
						                                  groupinfo.TypeName, CommonData.Text(5000302+groupinfo.m_Camp), groupinfo.Name, groupinfo.m_Levels.Last().Name);
					}
				}
				else
				{
					msgbox.infomation = CommonData.Instance.TranslatedString(groupinfo.m_GroupOpenID);
				}
				msgbox.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(msgbox, panel.gameObject.GetComponent<UIPanel>(), (Action)null);
			} 
			else {
				GameAudioManager.PlaySound("Sound/UI/UI_agree");
				levelGroupSelected = src.transform.parent.GetComponent<BattlePageItemGuild>().LevelGroup;

				CDaemon.CallAfterFrames(5, () =>
				{
					OnLeaveCompleted();
				});

			}	
		}
	}

	/// <summary>
	/// Adapter matching the LevelInfoPage button delegate.
	/// </summary>
	void OnLevelInfoPageButtonClick(int level)
	{
		ShowRaidsPageForActivity(level);
	}
	
	/// <summary>
	/// Variant that takes the sender directly. Once the check passes, it slides the top buttons out
	/// to x = 1024 and the Btn entries to x = -1310 + i × 210 (i = 2 gives -890), y = -165.
	/// OnLeaveCompleted is invoked at 0.35 s, after the 0.2 s tweens end.
	/// </summary>
	public void OnBtnClicked(GameObject src) {
		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();

			GameApp.Instance.SelfData.LevelType = src.transform.parent.GetComponent<BattlePageItem>().LevelGroup.Info.Type;

			LevelGroupInfo levelGroupInfo = src.transform.parent.GetComponent<BattlePageItem>().LevelGroup.Info;
			EnterLevelResult result;
			PlayerData.Instance.EnterLevelGroupCheck(levelGroupInfo, out result);	
			if (result != EnterLevelResult.OK) {
				GameAudioManager.PlaySound("Sound/UI/UI_lock");
				UIMessageBoxInfo msgbox = new UIMessageBoxInfo();
				msgbox.title = CommonData.Instance.TranslatedString(5000031);
				msgbox.infomation = CommonData.Instance.TranslatedString(5020102);
				LevelGroupInfo groupinfo = CommonData.Instance.LevelGroupTable.GetInfo(levelGroupInfo.m_ConditionValue);
					if (groupinfo == null || groupinfo.m_GroupOpenID == 0)
					{
						if (groupinfo != null)
						{
							msgbox.infomation = string.Format(MainUIGeneral.FormatString(5000383),
							                                  groupinfo.TypeName, CommonData.Text(5000302+groupinfo.m_Camp), groupinfo.Name, groupinfo.m_Levels.Last().Name);
						}
					}
					else
					{
						msgbox.infomation = CommonData.Instance.TranslatedString(groupinfo.m_GroupOpenID);
					}
				msgbox.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(msgbox, panel.gameObject.GetComponent<UIPanel>(), (Action)null);
			} 
			else {
				GameAudioManager.PlaySound("Sound/UI/UI_agree");
				TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(1024,0,0));
				levelGroupSelected = src.transform.parent.GetComponent<BattlePageItem>().LevelGroup;
				
				if(pageType == Type.ActivityPage)
				{
					// The activity layout tweens 3 entries, the others 4, so Btn needs at least
					// that many.
					for(int i = 0; i < 3; i++)
					{
						TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-1310+i*210,-165,0)); 
					}
				}
				else
				{
					for(int i = 0; i < 4; i++)
					{
						TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-1310+i*210,-165,0)); 
					}
				}
				Invoke("OnLeaveCompleted", 0.35f);
			}	
		}
	}

	/// <summary>
	/// Coroutine that acts only on the activity page. Entries 0–3 go to the left column (x = -680)
	/// and the rest to the right (x = 680), with y = 90 - 105 × (i % 4). Example: i = 5 gives (680,
	/// -15).
	/// </summary>
	private IEnumerator DelayTweenPos(int i)
	{
		if(pageType == Type.ActivityPage)
		{
			if(i/4 == 0 )
			{
				TweenPosition.Begin(Btn[i], 0.15f, new Vector3(-680,90 + -105 * i,0)); 
			}
			else
			{
				TweenPosition.Begin(Btn[i], 0.15f, new Vector3(680 ,90 + -105 * (i%4),0)); 
			}
		}
		yield return new WaitForSeconds(0.1f); 
	}

	/// <summary>
	/// Same column layout as DelayTweenPos, but with a 0.2 s tween and no page-type check.
	/// </summary>
	private IEnumerator DelayPos(int i)
	{
		if(i/4 == 0 )
		{
			TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-680,90 + -105 * i,0)); 
		}
		else
		{
			TweenPosition.Begin(Btn[i], 0.2f, new Vector3(680 ,90 + -105 * (i%4),0)); 
		}

		yield return new WaitForSeconds(0.1f); 
	}

	/// <summary>
	/// Looks at the first eight Btn entries and moves only those under a "FirstPage" parent to x =
	/// -158, y = 90 - 105 × i, with no modulo, so i = 5 gives -435. The curve reaches 1 at t = 0.8
	/// and ends at 0.9.
	/// </summary>
	private void EnterPos()
	{
		for(int i = 0; i < 8; i++ )
		{
			if(Btn[i].transform.parent.name == "FirstPage")
			{
				TweenPosition tp = Btn[i].GetComponent<TweenPosition>();
				if(i/4 == 0 )
				{
					TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-158,90 + -105 * i,0));
					tp.animationCurve = new AnimationCurve(new Keyframe(0, 0, -1.0f, 1.0f), new Keyframe (0.8f, 1), new Keyframe(1f, 0.9f, -1, 1f));
				}
				else
				{
					TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-158,90 + -105 * i,0));
					tp.animationCurve = new AnimationCurve(new Keyframe(0, 0, -1.0f ,1.0f), new Keyframe (0.8f, 1), new Keyframe(1f, 0.9f, -1, 1f));
				}
			}
		}
	}

	/// <summary>
	/// FakeHiding must come first, so the contents are gone and prefs are saved before the next
	/// page is pushed.
	/// </summary>
	public void OnLeaveCompleted()
	{
		FakeHiding();
		
		manager.PushPage(nextPage);
	}
	
	/// <summary>
	/// The left argument is not read. modeIndex only steps forward and wraps: with two modes it
	/// goes 0 → 1 → 0. The list data and the difficulty label are then refreshed for the new Mode.
	/// </summary>
	public void OnModeClicked(bool left) {
		GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
		modeIndex++;
		if (modeIndex == battleMode.Length) {
			modeIndex = 0;
		}
		battleItemPanel.Data = gameObject.GetComponent<UIDataProvider>().getData(Mode);
		difficultyBtn.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(difficultyBtnText[Mode]);
	}
	
	#endregion
	
	public LevelGroup LevelGroupSelected {
		get {
			return levelGroupSelected;
		}
	}

	#region build objects
	
	PlayerData playerData {
		get {
			return GameApp.Instance.SelfData;
		}
	}
	
	/// <summary>
	/// Index into battleMode; saved under the "_modeIndex" key.
	/// </summary>
	int modeIndex;
	/// <summary>
	/// The setter changes the battleMode array itself, not a separate field.
	/// </summary>
	int Mode {
		get {
			return battleMode[modeIndex];
		}
		set {
			battleMode[modeIndex] = value;
		}
	}
	
	/// <summary>
	/// Stored on Main.Instance, so other pages read the same selected group.
	/// </summary>
	LevelGroup levelGroupSelected {
		get {
			return Main.Instance.CurrentLevelGroup;
		}
		set {
			Main.Instance.CurrentLevelGroup = value;
		}
	}
	
	bool SingleMode {
		get {
			return battleMode.Length == 1;
		}
	}
	
	/// <summary>
	/// Slots 0–3 of the WidgetsCollector in the contents prefab. These return null until
	/// SetupUIWidgets has run.
	/// </summary>
	GameObject BattleDraggblePanel {
		get {
			return widgetCollector ? widgetCollector.collects[0] as GameObject : null;
		}
	}
	
	GameObject BattleGrid {
		get {
			return widgetCollector ? widgetCollector.collects[1] as GameObject : null;
		}
	}
	GameObject BattleScrollBar {
		get {
			return widgetCollector ? widgetCollector.collects[2] as GameObject : null;
		}
	}
	GameObject BattleScrollBarObj {
		get {
			return widgetCollector ? widgetCollector.collects[3] as GameObject : null;
		}
	}




	/// <summary>
	/// Unlike the properties above, this has no null guard, so it needs widgetCollector to be set.
	/// </summary>
	UILabel GuildTipLabel {
		get{
			return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>();
		}
	}
	/// <summary>
	/// Returns early when the contents already exist. The clip region is sized to the screen in
	/// UIRoot units, and the top bar is built before the tab state is applied.
	/// </summary>
	void SetupUIWidgets(GameObject parent) {
		if (contents != null) {
			return;
		}
		if (panel == null) {
			panel = NGUITools.AddChild(parent);
			panel.name = "BattlePagePanel";
			panel.transform.localPosition = new Vector3(0, 0, -0.1f);
			panel.AddComponent<UIPanel>();
			panel.GetComponent<UIPanel>().depth = 2;
			
			LoadPrefs();
		}
		
		contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/BattlePageContent") as GameObject);
		contents.transform.localPosition = Vector3.zero;
		widgetCollector = contents.GetComponent<WidgetsCollector>();

		BattleDraggblePanel.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, GetGameeScreenSize().x, GetGameeScreenSize().y);
		
		SetupAniTop();

		// Camp to state: 0 → Mode 0, Battle; 1 → Mode 3, Elite; 2 → Mode 2, Activity; 3 → Mode 4,
		// Guild. Any other camp leaves Mode and pageType unchanged.
		if (m_iCamp == 0) {
			Destroy (gameObject.GetComponent<ActivityPageDataProvider>());
			Mode = 0;
			pageType = Type.BattlePage;
		} else if (m_iCamp == 1) {
			Destroy (gameObject.GetComponent<ActivityPageDataProvider>());
			Mode = 3;
			pageType = Type.ElitePage;
		} else if (m_iCamp == 2) {
			Destroy (gameObject.GetComponent<BattlePageDataProvider>());
			Mode = 2;
			pageType = Type.ActivityPage;
		} else if (m_iCamp == 3){
			Destroy (gameObject.GetComponent<ActivityPageDataProvider>());
			Mode = 4;
			pageType = Type.GuildPage;
		}

		
		// Deferred one frame because Unity runs Destroy at the end of the frame, so the provider
		// removed above is gone before GetComponent<UIDataProvider> picks a source. The guild tab
		// fetches its data from the server first.
		CDaemon.CallAfterOneFrame(()=>{
			if(pageType == Type.GuildPage)
			{
				GuildTipLabel.gameObject.SetActive(false);

				guildPage();
			}
			else
			{
				SetupItems_1();

				GuildTipLabel.gameObject.SetActive(false);
			}
		});
	}
	
	/// <summary>
	/// Copies SelfData.Helpers into a new list and records the count and the time it was received.
	/// </summary>
	private void OnGetHelperList(WebMsg msg) {
		contactInfoList = new List<ContactInfo>( GameApp.Instance.SelfData.Helpers);
		
		friendCount = contactInfoList.Count;
		
		for(int i = 0; i < contactInfoList.Count; i++) {
			Debug.Log("HelpersName : " + contactInfoList[i].Name);
		}
		
		helperGotTime = Time.time;
	}
	
	/// <summary>
	/// Converts the pixel size to UIRoot virtual units using activeHeight / Screen.height. Example:
	/// activeHeight 640 on a 1280×720 screen gives ratio 0.889, so the size is (1138, 640). Needs a
	/// GameObject named "UI Root (2D)".
	/// </summary>
	public Vector2 GetGameeScreenSize () {
		
		UIRoot ro    = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
		
		float ratio  = (float)ro.activeHeight / Screen.height; 

		Vector2 size = new Vector2();

		size.x = Mathf.Ceil(Screen.width * ratio);
		size.y = Mathf.Ceil(Screen.height * ratio);

		return size;
	}
	
	/// <summary>
	/// The clip name is ignored; only ExtractItems runs.
	/// </summary>
	void PlayAnimation(string clipName) {
		battleItemPanel.ExtractItems();
	}
	
	#endregion
	
	#region event handlers
	
	/// <summary>
	/// Reset by CleanPart when the contents are destroyed.
	/// </summary>
	GameObject leftArrow;
	GameObject rightArrow;
	GameObject difficultyBtn;
	
	TouchScrollPanel battleItemPanel;
	
	GameObject aniTop;


	/// <summary>
	/// In SingleMode it builds the tab bar. The tab count is 4 only when GuildData is non-null,
	/// otherwise 3, and m_iCamp is passed as the selected tab. Otherwise it builds a title with a
	/// difficulty button. Lock icons and badges then go onto BtnObj entries 0–2.
	/// </summary>
	private void SetupAniTop() {
		UIGeneralTopTitle tmpTop = null;
		if (SingleMode) {
			
			string[] Camp = {
				CommonData.Instance.TranslatedString(5000326),
				CommonData.Instance.TranslatedString(5000328), 
				CommonData.Instance.TranslatedString(5000329),
				CommonData.Instance.TranslatedString(5060001),
			};
			
			string[] CampSprite = {
				"battlepage",
				"elitepage",
				"activitypage",
				"guildpage",
			};
			
			// The order must match Camp, CampSprite and the OnTopBtnClick indices used by the tab
			// methods: 0 battle, 1 elite, 2 activity, 3 guild.
			List<EventDelegate.Callback> Callback = new List<EventDelegate.Callback>
			{
				new EventDelegate.Callback(OnBtnBattle),
				new EventDelegate.Callback(OnBtnElite),
				new EventDelegate.Callback(OnBtnActivity),
				new EventDelegate.Callback(OnBtnGuild),
			};
			
			tmpTop = UIGeneralTopTitle.ShowTop(contents, 
			                                   CommonData.Instance.TranslatedString(5000001), 
			                                   OnBackPage,
			                                   OnQAInfoBtn,
			                                   Camp,
			                                   CampSprite,
			                                   Callback,
			                                   GameApp.Instance.SelfData.GuildData != null ? 4 : 3,
			                                   m_iCamp,
			                                   false);
			
			tmpTop.gameObject.name = "Ani_Top";
			
			difficultyBtn = null;
		}
		else {
			tmpTop = UIGeneralTopTitle.ShowTopTitle(contents, 
			                                   		CommonData.Instance.TranslatedString (titleStringID),
			                                   		CommonData.Instance.TranslatedString(difficultyBtnText[Mode]),
			                                   		OnModeClicked,null,null,
			                                   		"kf_title_p19",false);
			tmpTop.gameObject.name = "Ani_Top";
			
			difficultyBtn = tmpTop.rightButton.gameObject; // Note .gameObject
		}
		
		aniTop = tmpTop.gameObject;

		// Built only to run the same elite unlock check that elitePage uses; if it fails, the
		// elite tab button gets a lock icon.
		LevelGroup mainpage =  new LevelGroup{
			Info = CommonData.Instance.LevelGroupTable.GetInfo(CommonData.Instance.GameSettings.LegendOpenStage),
			Status = LevelStatus.Enabled,
		};
		EnterLevelResult result;
		PlayerData.Instance.EnterLevelGroupCheck(mainpage.Info, out result);	
		if(result != EnterLevelResult.OK)
		{
			GameObject Lock = NGUITools.AddChild(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[1], Resources.Load("UILocal/Prefabs/Lock_MainPage") as GameObject);
			Lock.transform.localPosition = new Vector3(0, -11, 0);
		}

		// The activity tab button gets a lock icon below ActivityOpenLevel, matching the gate in
		// activityPage.
		if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ActivityOpenLevel) {
			GameObject Lock = NGUITools.AddChild(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[2], Resources.Load("UILocal/Prefabs/Lock_MainPage") as GameObject);
			Lock.transform.localPosition = new Vector3(0, -11, 0);
		}
		
		UIBottomStater.Show(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[0], 
		                    new Vector3(60, 0, 0), StaterManager.Type.Battle);
		UIBottomStater.Show(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[1], 
		                    new Vector3(60, 0, 0), StaterManager.Type.Elite);
	}
	
	/// <summary>
	/// Acts only when isRight is true. It slides the buttons out like OnBtnClicked, then returns to
	/// MainPage through OnLeave after 0.5 s.
	/// </summary>
	void OnBtnBackPage(bool isRight)
	{
		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			if(isRight)
			{
				GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

				if(pageType == Type.ActivityPage)
				{
					for(int i = 0; i < 3; i++)
					{
						TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(1024,0,0));
						TweenPosition.Begin(Btn[i], 0.15f, new Vector3(-1310+i*210,-165,0)); 
					}
				}
				else
				{
					for(int i = 0; i < 4; i++)
					{
						TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(1024,0,0));
						TweenPosition.Begin(Btn[i], 0.15f, new Vector3(-1310+i*210,-165,0)); 
					}
				}

				Invoke("OnLeave", 0.5f);
			}
		}
	}

	/// <summary>
	/// Back callback for the top bar. It returns to MainPage after 5 frames.
	/// </summary>
	private void OnBackPage()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			CDaemon.CallAfterFrames(5, () =>
			{
				OnLeave();
			});
		}
	}

	/// <summary>
	/// Opens help entry 507011 as a child of contents, placed at z = -600.
	/// </summary>
	private void OnQAInfoBtn()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound (MainUIGeneral.SoundAgree);
			
			GameObject Obj = NGUITools.AddChild (this.contents, Resources.Load ("UILocal/Prefabs/PageQAInfo") as GameObject);
			Obj.GetComponent<PageQAInfo> ().ShowInfo (507011, false);
			Obj.transform.localPosition = Vector3.back * 600;
		}
	}
	#region new
	/// <summary>
	/// The tab handlers delay their work by 0.3 s through Invoke with a method name, so battlePage,
	/// activityPage, guildPage and elitePage must keep those exact names.
	/// </summary>
	void OnBtnBattle()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn) 
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			Invoke("battlePage", 0.3f);	
		}
	}
	void OnBtnActivity()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn) 
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			Invoke("activityPage", 0.3f);
		}
	}
	void OnBtnGuild()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn) 
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			Invoke("guildPage", 0.3f);
		}
	}
	void OnBtnElite()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn) 
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			Invoke("elitePage", 0.3f);
		}
	}	
	/// <summary>
	/// Order: destroy the old panel, make BattlePageDataProvider the only provider, destroy the old
	/// items. A frame later, once Destroy has taken effect, set the tab state and rebuild the list.
	/// </summary>
	void battlePage()
	{
		CourseManager.Instance.NextStepForSendMessage();
		if (battleItemPanel != null) {
			Destroy(battleItemPanel.gameObject);
		}

		if (gameObject.GetComponent<BattlePageDataProvider>() == null) {
			gameObject.AddComponent<BattlePageDataProvider>();
		}
		
		if (gameObject.GetComponent<ActivityPageDataProvider>() != null) {
			Destroy (gameObject.GetComponent<ActivityPageDataProvider>());
		}
		if (gameObject.GetComponent<GuildPageDataProvider>() != null) {
			Destroy (gameObject.GetComponent<GuildPageDataProvider>());
		}
		
		
		for (int i = 0; i < BattleItemPrefab.Count; i++) 
		{
			Destroy (BattleItemPrefab[i]);
		}
		
		CDaemon.CallAfterOneFrame(()=>{

			aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
			m_iCamp = 0;
			Mode = 0;
			pageType = Type.BattlePage;
			openLevelGroup = true;
			SetupItems_1();

			GameApp.Instance.SelfData.LevelCamp = m_iCamp;
		});

	}
	/// <summary>
	/// Players below ActivityOpenLevel get message 5000396, formatted with that level, and nothing
	/// else changes.
	/// </summary>
	void activityPage()
	{
		if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ActivityOpenLevel) {
			GameAudioManager.PlaySound("Sound/UI/UI_lock");
			UIMessageBoxInfo msgbox = new UIMessageBoxInfo();
			msgbox.title = CommonData.Instance.TranslatedString(5000031);
			msgbox.infomation = string.Format(MainUIGeneral.FormatString(5000396), CommonData.Instance.GameSettings.ActivityOpenLevel);
			msgbox.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(msgbox, widgetCollector.gameObject.GetComponent<UIPanel>(), (Action)null);
			return;
		}
		CourseManager.Instance.NextStepForSendMessage();
		if (battleItemPanel != null) {
			Destroy(battleItemPanel.gameObject);
		}
		if (gameObject.GetComponent<ActivityPageDataProvider>() == null) {
			gameObject.AddComponent<ActivityPageDataProvider>();
		}
		
		if (gameObject.GetComponent<BattlePageDataProvider>() != null) {
			Destroy (gameObject.GetComponent<BattlePageDataProvider>());
		}

		if (gameObject.GetComponent<GuildPageDataProvider>() != null) {
			Destroy (gameObject.GetComponent<GuildPageDataProvider>());
		}
		
		for (int i = 0; i < BattleItemPrefab.Count; i++) 
		{
			Destroy (BattleItemPrefab[i]);
		}	
		
		CDaemon.CallAfterOneFrame(()=>{
			
			aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(2);
			m_iCamp = 2;
			Mode = 2;
			pageType = Type.ActivityPage;
			openLevelGroup = false;
			SetupItems_1();
			
			GameApp.Instance.SelfData.LevelCamp = m_iCamp;
		});
	}
	/// <summary>
	/// Gated by the same LegendOpenStage entry check as the elite lock icon. A failed check shows
	/// message 5000381 and leaves the tab unchanged.
	/// </summary>
	void elitePage()
	{
		LevelGroup mainpage =  new LevelGroup{
			Info = CommonData.Instance.LevelGroupTable.GetInfo(CommonData.Instance.GameSettings.LegendOpenStage),
			Status = LevelStatus.Enabled,
		};
		EnterLevelResult result;
		PlayerData.Instance.EnterLevelGroupCheck(mainpage.Info, out result);	
		if (result != EnterLevelResult.OK) {
			GameAudioManager.PlaySound("Sound/UI/UI_lock");
			UIMessageBoxInfo msgbox = new UIMessageBoxInfo();
			msgbox.title = CommonData.Instance.TranslatedString(5000031);
			msgbox.infomation = string.Format(MainUIGeneral.FormatString(5000381), CommonData.Instance.GameSettings.ActivityOpenLevel);
			msgbox.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(msgbox, widgetCollector.gameObject.GetComponent<UIPanel>(), (Action)null);
			return;
		}
		CourseManager.Instance.NextStepForSendMessage();
		if (battleItemPanel != null) {
			Destroy(battleItemPanel.gameObject);
		}
		
		if (gameObject.GetComponent<BattlePageDataProvider>() == null) {
			gameObject.AddComponent<BattlePageDataProvider>();
		}
		
		if (gameObject.GetComponent<ActivityPageDataProvider>() != null) {
			Destroy (gameObject.GetComponent<ActivityPageDataProvider>());
		}

		if (gameObject.GetComponent<GuildPageDataProvider>() != null) {
			Destroy (gameObject.GetComponent<GuildPageDataProvider>());
		}
		
		for (int i = 0; i < BattleItemPrefab.Count; i++) 
		{
			Destroy (BattleItemPrefab[i]);
		}
		CDaemon.CallAfterOneFrame(()=>{
			
			aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
			m_iCamp = 1;
			Mode = 3;
			pageType = Type.ElitePage;
			openLevelGroup = true;
			SetupItems_1();
			
			GameApp.Instance.SelfData.LevelCamp = m_iCamp;
		});
	}

	/// <summary>
	/// Replaces the listener's OnGetLevelGroupData handler. The tab switch itself happens in
	/// OnMsgGetLevelGroupData when the reply arrives.
	/// </summary>
	void guildPage()
	{
		GameApp.Instance.MsgHandler.Listener.OnGetLevelGroupData = OnMsgGetLevelGroupData;
		GameApp.Instance.MsgHandler.GetLevelGroupData();
	
	}
	/// <summary>
	/// When challengeOpenDic is empty, the tip 5000299 is shown, and the list is still rebuilt with
	/// GuildPageDataProvider as the only provider.
	/// </summary>
	private void OnMsgGetLevelGroupData(WebMsg msg)
	{
		CourseManager.Instance.NextStepForSendMessage();

		if (GameApp.Instance.MsgHandler.challengeOpenDic.Count == 0) {
			GuildTipLabel.gameObject.SetActive (true);
			GuildTipLabel.text = CommonData.Instance.TranslatedString (5000299);
		}

		if (battleItemPanel != null)
		{
			Destroy (battleItemPanel.gameObject);
		}
		
		if (gameObject.GetComponent<GuildPageDataProvider>() == null)
		{
			gameObject.AddComponent<GuildPageDataProvider>();
		}
		
		if (gameObject.GetComponent<ActivityPageDataProvider>() != null)
		{
			Destroy (gameObject.GetComponent<ActivityPageDataProvider>());
		}
		
		if (gameObject.GetComponent<BattlePageDataProvider>() != null)
		{
			Destroy (gameObject.GetComponent<BattlePageDataProvider>());
		}
		
		for (int i = 0; i < BattleItemPrefab.Count; i++) 
		{
			Destroy (BattleItemPrefab[i]);
		}
	
		CDaemon.CallAfterOneFrame(()=>{
			aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(3);
			m_iCamp = 3;
			Mode = 4;
			pageType = Type.GuildPage;
			openLevelGroup = false;
			SetupItems_1();
			
			GameApp.Instance.SelfData.LevelCamp = m_iCamp;
		});
	}

	#endregion
	
	/// <summary>
	/// Clears the stack down to index 0 and returns to MainPage.
	/// </summary>
	void OnLeave() {
		CourseManager.Instance.NextStepForSendMessage();
		FakeHiding();
		
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}
	
	#endregion



	/// <summary>
	/// The item prefab and cell width depend on pageType: 300 for activity, 200 for all others.
	/// Data comes from the attached provider with 0 as the second argument. Nothing is built when
	/// BattleScrollBarObj is null, although the list has already been emptied.
	/// </summary>
	void SetupItems_1() {

		// This only empties the list; the objects were destroyed by the tab method that led here.
		BattleItemPrefab.Clear();

		BattleData = null;

		if (pageType == Type.ActivityPage    
		) {
			itemPrefab = Resources.Load("UILocal/Prefabs/BattlePageItemLong_Activity") as GameObject;
			if(BattleGrid != null)
			{
				BattleGrid.GetComponent<UIGrid>().cellWidth = 300;
			}
		}
		else if(pageType == Type.GuildPage)
		{
			itemPrefab = Resources.Load("UILocal/Prefabs/BattlePageItemLong_Guild") as GameObject;
			if(BattleGrid != null)
			{
				BattleGrid.GetComponent<UIGrid>().cellWidth = 200;
			}
		}
		else {
		     itemPrefab = Resources.Load("UILocal/Prefabs/BattlePageItemLong") as GameObject;
			if(BattleGrid != null)
			{
				BattleGrid.GetComponent<UIGrid>().cellWidth = 200;
			}
		}

		BattleData = gameObject.GetComponent<UIDataProvider>().getData(Mode, 0, openLevelGroup);

		if (BattleScrollBarObj != null) {
			BattleItemPrefab = BattleScrollBarObj.GetComponent<ScrollPanel>().init(BattleData.Length, 
			                                          itemPrefab, 
			                                          UIScrollView.Movement.Horizontal, false, false);
			if (pageType == Type.GuildPage) {
				MakeItemForGuildPage(BattleData);
			}
			else {
				MakeItem_1(BattleData);
			}
		}

	}

	/// <summary>
	/// Wires the button by message name, so OnPrepaidGiftClick must keep that name.
	/// </summary>
	void SetupPrepaidGiftButton(GameObject parent)
	{
		PrepaidGiftButton button = PrepaidGiftButton.Show(parent, new Vector3(-431, 155, 0), string.Empty);	
		MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);	
		MainUIGeneral.AddCourseButton(button.gameObject, "battlepage", "prePaidGiftBtn");
		MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
	}
	
	/// <summary>
	/// Advances the course step, runs PlayAnimation, and opens StoreGiftPage after 0.35 s.
	/// </summary>
	void OnPrepaidGiftClick(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		PlayAnimation("leave");
		Invoke("OnLeaveCompleted_PrepaidGift", 0.35f);
	}
	
	public void OnLeaveCompleted_PrepaidGift()
	{		
		FakeHiding();
		
		manager.PushPage("StoreGiftPage");
	}
	

	
	/// <summary>
	/// Pairs item i with data[i]; init was given data.Length, so the indices line up. Items are
	/// pushed to z = -10. Course IDs are indexed, for example "prePaidGiftBtn_2" for i = 2. While a
	/// course step is set, dragging is off and the scroll bar is hidden.
	/// </summary>
	void MakeItem_1(object[] data)	{
		for (int i = 0; i < BattleItemPrefab.Count; i++) {		
			BattleItemPrefab[i].transform.localPosition = new Vector3(BattleItemPrefab[i].transform.localPosition.x, BattleItemPrefab[i].transform.localPosition.y, - 10);
			
			BattlePageItem item = BattleItemPrefab[i].GetComponent<BattlePageItem>();
			
			item.LevelGroup = data[i] as LevelGroup;
			MainUIGeneral.AddCourseButton(item.button.gameObject, "battlepage", string.Format("prePaidGiftBtn_{0}", i));
			item.GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(OnBtnClicked_1));
			MainUIGeneral.AddUIButtonSoundPlayer(item.button.gameObject, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(item.button.gameObject);

			if(CourseManager.Step != string.Empty)
			{
				item.button.gameObject.GetComponent<UIDragScrollView>().enabled = false;
				BattleScrollBarObj.GetComponent<ScrollPanel>().ScrollBar.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Guild items take a 1-based position, so data[0] is set up with 1.
	/// </summary>
	void MakeItemForGuildPage(object[] data)	{
		for (int i = 0; i < BattleItemPrefab.Count; i++) {		
			BattleItemPrefab[i].transform.localPosition = new Vector3(BattleItemPrefab[i].transform.localPosition.x, BattleItemPrefab[i].transform.localPosition.y, - 10);
			
			BattlePageItemGuild item = BattleItemPrefab[i].GetComponent<BattlePageItemGuild>();
			item.SetUp( (data[i] as LevelGroup), i+1);

			
			MainUIGeneral.AddCourseButton(item.button.gameObject, "battlepage", string.Format("prePaidGiftBtn_{0}", i));
			item.GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(OnBtnClickedForGuild));
			MainUIGeneral.AddUIButtonSoundPlayer(item.button.gameObject, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(item.button.gameObject);

			if(CourseManager.Step != string.Empty)
			{
				item.button.gameObject.GetComponent<UIDragScrollView>().enabled = false;
				BattleScrollBarObj.GetComponent<ScrollPanel>().ScrollBar.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Adds the Animation only once and needs at least two clips in battlePageContentsAni: index 0
	/// becomes "enter" and index 1 becomes "leave".
	/// </summary>
	void SetupAnimations() {
		// setup animation clips
		if (contents.animation == null) {
			contents.AddComponent<Animation>();
			contents.animation.AddClip(battlePageContentsAni[0], "enter");
			contents.animation.AddClip(battlePageContentsAni[1], "leave");
		}
	}
	
	public void EnterPreviousPage() {
		battleItemPanel.PrevPage();
	}
	
	public void EnterNextPage() {
		battleItemPanel.NextPage();
	}
	
	/// <summary>
	/// Current list page; saved under the "_page" key.
	/// </summary>
	int page;
	
	
	/// <summary>
	/// page takes the new value only when it was below the panel's page before the change;
	/// otherwise OnPageChanged updates it.
	/// </summary>
	private void EnterPage(int to) {
		if (page < battleItemPanel.Page) {
			page = to;
		}
		battleItemPanel.Page = to;
	}

	void OnPageChanged(TouchScrollPanel src) {
		page = battleItemPanel.Page;
	}
	
	/// <summary>
	/// maxpage is the last zero-based page index, with 3 groups per page for activity and 4 for the
	/// others. Example: 8 groups at 4 per page gives 2 - 1 = 1, 9 gives 2, and 0 gives -1, which
	/// hides the right arrow.
	/// </summary>
	void UpdateArrows() {
		List<LevelGroup> Gourps = new List<LevelGroup>();
		
		object[] data = null;

		//activity    group
		if (pageType == Type.ActivityPage) {
			data = gameObject.GetComponent<UIDataProvider>().getData(Mode, m_iCamp);
		} else { 
			data = gameObject.GetComponent<UIDataProvider>().getData(Mode, m_iCamp, openLevelGroup);
		}
		
		foreach (object o in data) {
			Gourps.Add((LevelGroup)o);
		}
		
		int maxpage = 0;
		
		if (pageType == Type.ActivityPage) {
			maxpage = Gourps.Count/3 + (Gourps.Count%3 == 0 ? -1 : 0);
		} else {
			maxpage = Gourps.Count/4 + (Gourps.Count%4 == 0 ? -1 : 0);
		}
		
		if (page == 0) {
			leftArrow.SetActive(false);
		} else {
			leftArrow.SetActive(true);
		}
		if (page >= maxpage) {
			rightArrow.SetActive(false);
		} else {
			rightArrow.SetActive(true);
		}
	}
	
	/// <summary>
	/// Keeps the panel but destroys the contents, so Show can rebuild inside the same panel. Tab
	/// state is saved at the same time.
	/// </summary>
	void FakeHiding() {				
		DestroyImmediate(contents);		        
		CleanPart();
		SavePrefs();
	}
	
	/// <summary>
	/// A null contents is what Show and SetupUIWidgets treat as needing a rebuild.
	/// </summary>
	void CleanPart() {	
		contents = null;
		leftArrow = null;
		rightArrow = null;
		difficultyBtn = null;
		battleItemPanel = null;
	}
	
	/// <summary>
	/// Also called from OnDestroy, so prefs are saved again when the object is destroyed.
	/// </summary>
	void CleanUp() {		
		SavePrefs();
		CleanPart();
		panel = null;
	}
	
	/// <summary>
	/// Per-account key prefix: AccountID 42 gives "42_", so keys look like "42_&lt;Name&gt;_page".
	/// </summary>
	string prefix {
		get {
			return string.Format("{0}_", Game.PlayerData.Instance.AccountID);
		}
	}
	
	void SavePrefs() {
		PlayerPrefs.SetInt(prefix + Name + "_page", page);
		PlayerPrefs.SetInt(prefix + Name + "_modeIndex", modeIndex);
		PlayerPrefs.SetInt(prefix + Name + "_Camp", m_iCamp);
	}
	
	/// <summary>
	/// Every value defaults to 0 when no key exists, and the camp is copied to SelfData.LevelCamp.
	/// </summary>
	void LoadPrefs() {
		page = PlayerPrefs.GetInt(prefix + Name + "_page", 0);
		modeIndex = PlayerPrefs.GetInt(prefix + Name + "_modeIndex", 0);
		m_iCamp = PlayerPrefs.GetInt(prefix + Name + "_Camp", 0);
		GameApp.Instance.SelfData.LevelCamp = m_iCamp;
	}
	
	/// <summary>
	/// Does nothing on camp 0. Otherwise it slides four Btn entries out and invokes "NormalData" by
	/// name after 0.6 s.
	/// </summary>
	void OnNormal(bool left)
	{
		if(m_iCamp == 0)
			return;

		for(int i = 0; i < 4; i++)
		{
			TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-1310+i*210,-165,0)); 
		}

		Invoke("NormalData", 0.6f);
	}
	
	void Start() {
	}
	void OnDestroy() {
		
		CleanUp();
		MRelease.ClearAllObjectPoint(this);
	}
	
	/// <summary>
	/// Unity serializes pageType by enum value, so reordering these members changes what saved
	/// inspector values mean.
	/// </summary>
	private enum Type {
		BattlePage,
		ElitePage,
		ActivityPage,
		GuildPage
	}
}
