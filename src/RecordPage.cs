/*
 * Shows the player's ranked PvP fight records as a scrolling list of rows. Show builds the page
 * once through SetupUIWidgets, which loads a scroll prefab and takes its five widgets by index.
 * Unless the page is returning from a card's info page, Show then copies PvpRankBattle.records
 * into all_data, and SetGridItem makes one RecordItem row per record. The static useCardInfo flag
 * carries state across a visit to UICardInfoPage: OnCardBtnClick sets it and hides the list, and
 * the next Show re-shows the rows without rebuilding them. Back and home buttons destroy contents
 * before popping pages, so the next visit builds a fresh page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;

using Object = UnityEngine.Object;
public class RecordPage : UIPageManager.UIPage
{
	/// <summary>
	/// Data set for the paged TouchScrollPanel path; EnterPage fills it from all_data and then
	/// nulls it.
	/// </summary>
	private PvpRankBattle.Record[] AllData = new PvpRankBattle.Record[0];
	public AnimationClip[] contentsAni;
	
	private List<PvpRankBattle.Record> opponents;
	List<GameObject> opponentItems;
	public static List<Pvp.Player> playerList = null;
	private int page;
	private GameObject leftArrow;
	private GameObject rightArrow;
	private GameObject[] Btn;
	
	GameObject panel;
	GameObject contents;
	TouchScrollPanel itemPanel;
	WidgetsCollector widgets;
	
	private UIPageManager manager = null;
	
	CardSelector cardselector;
	CardSampleInfoPage cardSampleInfoPage;
	
	List<GameObject> targetList = new List<GameObject>();
	List<PvpRankBattle.Record> all_data = null;
	/// <summary>
	/// x is the column offset and y the top row's height used by LayoutItems.
	/// </summary>
	Vector2 itemUnit = new Vector2(214.2f, 70.0f);
	/// <summary>
	/// Step between rows, so row r sits at 70 + -100 * r: rows 0..3 give 70, -30, -130 and -230.
	/// </summary>
	float itemYShift = -100f;
	public GameObject itemPref = null;
	WidgetsCollector widgetCollector;
	GameObject scrollPanel;
	GameObject ScrollView;
	GameObject ScrollBar;
	GameObject ScrollViewBG;
	GameObject ScrollObj;
	GameObject ScrollPanel;
	private int m_iCamp;
	
	GameObject aniTop;
	
	/// <summary>
	/// Static, so it outlives any one page instance. It is true while a card's info page sits on
	/// top of this one; SetGridItem's delayed step, OnBackPage and FakeHiding reset it.
	/// </summary>
	public static bool useCardInfo = false;

	public override string Name
	{
		get { return "RecordPage"; }
	}

	public PvpRankBattle.Record[] ALLData
	{
		get
		{
			return AllData;
		}
		set
		{
			// The assigned value is ignored and the array is rebuilt from all_data, so all_data
			// must be set before any assignment.
			AllData = all_data.ToArray();
		}
	}
	
	public override void Show(UIPageManager.UIPage p)
	{
		// Saves the top frame's state before its goods bar and buy button are hidden for this
		// page.
		Main.Instance.topFrame.PushTopObj();
		Main.Instance.topFrame.goodsBar.gameObject.SetActive(false);
		Main.Instance.topFrame.goodsBuy.SetActive(false);
		
		SetupUIWidgets(p.PagePanel.gameObject);

		// When coming back from card info the rows still exist, and SetupUIWidgets has already
		// re-shown them.
		if (!useCardInfo)
		{
			UpdateRecordInfo();
			SetGridItem();
		}
	}
	
	void SetGridItem()
	{
		if (ScrollView != null)
		{
			if (all_data != null && all_data.Count > 0)
			{
				// Old rows are destroyed first so a repeated Show does not stack duplicate rows.
				foreach (GameObject go in targetList)
				{
					Destroy(go);
				}
				targetList.Clear();
				for (int i = 0; i < all_data.Count; i++)
				{
					GameObject go = NGUITools.AddChild(ScrollView, itemPref);
					RecordItem Item = go.GetComponent<RecordItem>();
					Item.parent = gameObject;
					Item.Record = all_data[i];
					// with the fight recorder on, a row's button plays its fight back
					if (Game.FightingRecord.FightingRecordController.isActive)
						MainUIGeneral.AddUIButtonMessage(Item.Button.gameObject, gameObject, "OnReplayBtnClick", UIButtonMessage.Trigger.OnClick);
					targetList.Add(go);
				}
				
				// Repositioning waits a frame so the grid sees the new children and not the rows
				// destroyed above, whose Destroy only takes effect at frame end.
				CDaemon.CallAfterFrames(1, () => {
					ScrollView.GetComponent<UIGrid>().repositionNow = true;
				});
				
				// Ten frames later the view is reset: x goes back to 0, z is pushed to -5, and the
				// scrollbar is set near its start. This also makes visible the view that
				// SetupUIWidgets hid.
				CDaemon.CallAfterFrames(10, () => {
					ScrollView.transform.localPosition = new Vector3(0f, ScrollView.transform.localPosition.y, -5f);
					ScrollBar.GetComponent<UIScrollBar>().value = 0.02f;
					ScrollView.SetActive(true);
					useCardInfo = false;
				});
			}
			else
			{
				// With no records, a tip label holding a translated string goes under the panel,
				// and the grid stays hidden.
				GameObject all_tip_go = NGUITools.AddChild(panel.gameObject , (Resources.Load("UILocal/Prefabs/AllTipLabel")) as GameObject);
				AllTip tip = all_tip_go.GetComponent<AllTip>();
				tip.ShowTip(CommonData.Instance.TranslatedString(5000231));
				
			}
		}
	}
	

	
	public override void Hide()
	{
		// CleanUp only nulls the references, so the next Show builds a new panel.
		DestroyImmediate(panel);
		CleanUp();
	}
	
	public override UIPanel PagePanel
	{
		get {	return panel.GetComponent<UIPanel>();}
	}
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	void UpdateRecordInfo()
	{
		all_data = new List<PvpRankBattle.Record>();
        all_data = PvpRankBattle.records.Cast<PvpRankBattle.Record>().ToList();
		Debug.Log("pvp all data count:" + all_data.Count);
	}
	
	private void SetupUIWidgets(GameObject parent)
	{
		// A non-null contents means the page is still built, as after card info. OnCardBtnClick
		// destroyed the title bar and hid the scroll panel and its background, so these are
		// restored here.
		if (contents != null)
		{
			SetupAniTop();
			ScrollPanel.SetActive(true);
			ScrollViewBG.SetActive(true);
			return;
		}
		
		if (cardselector != null)
		{
			return;
		}
		
		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "RecordPagePanel";
			panel.AddComponent<UIPanel>();
			
			contents = NGUITools.AddChild(panel);
			contents.name = "RecordPageContents";
			contents.transform.localPosition = new Vector3();
			
			scrollPanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GuildScrollPanel") as GameObject);
			Debug.Log("scrollPanel:" + scrollPanel.transform.localPosition);
			widgetCollector = scrollPanel.GetComponent<WidgetsCollector>();
		}
		// The scroll view stays hidden until SetGridItem's ten-frame step shows it.
		SetupAniTop();
		SetupBasicWidget();
		ScrollView.SetActive(false);
		SetupInitPos();
	}
	
	void SetupInitPos()
	{
		ScrollPanel.transform.localPosition = new Vector3(0f, 0f, 0f);
		ScrollBar.transform.localPosition = new Vector3(395f, 30f, 0f);
		// 100 matches itemYShift, the row spacing used elsewhere on this page.
		ScrollView.GetComponent<UIGrid>().cellHeight = 100f;
		ScrollObj.transform.localPosition = new Vector3(0f, -100f, 0f);
		ScrollViewBG.transform.localPosition = new Vector3(0f, -60f, 0f);
		
	}
	
	void SetupBasicWidget()
	{
		// These indices rely on the order of the prefab's WidgetsCollector list; reordering the
		// prefab breaks every scroll widget reference.
		ScrollView = (widgetCollector.collects[0] as GameObject);
		ScrollBar = (widgetCollector.collects[1] as GameObject);
		ScrollViewBG = (widgetCollector.collects[2] as GameObject);
		ScrollObj = (widgetCollector.collects[3] as GameObject);
		ScrollPanel = (widgetCollector.collects[4] as GameObject);
	}
	
	void SetupAniTop()
	{
		// Title bar whose back button runs OnBackPage and whose home button runs GotoMainPage.
		UIGeneralTopTitle generalTop = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5000245), new UIGeneralTopTitle.btnCallBack(OnBackPage), new UIGeneralTopTitle.btnCallBack(GotoMainPage), null, null, null, 0, m_iCamp, true);
		
		aniTop = generalTop.gameObject;
		generalTop.gameObject.name = "Ani_Top";

	}
	
	void GotoMainPage()
	{
		// contents is destroyed before the pages are popped, so a later visit rebuilds it.
		FakeHiding();
		CourseManager.Instance.NextStepForSendMessage();
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}
	
	void OnBackPage()
	{
		OnBtnBackPage(true);
		useCardInfo = false;
	}
	
	void OnBtnClicked(GameObject src)
	{
		
	}

	/// <summary>
	/// Plays a fight of the list back from its first round: its teams were listed with the records
	/// under the key the ladder's challenge made for them (PvpRankBattle.StartRound: the
	/// ladder's id, the rule, both players and the fight's lock time, which the record's start_time
	/// gives).
	/// </summary>
	void OnReplayBtnClick(GameObject src)
	{
		// The row is found from the clicked button by walking up its parents.
		PvpRankBattle.Record record = src.GetComponentInParent<RecordItem>().Record;
		Game.FightingRecord.FightingTeamKey key = new Game.FightingRecord.FightingTeamKey(PvpRankBattle.OneByOneId, (int)Pvp.PvpRule.OneByOne,
			PlayerData.Instance.Account, record.player.accountId, record.start_time);
		Game.FightingRecord.FightingRecordController.Instance.GetFightingRecordFrames(1, key.GetHashCode(), key, panel, record.Rank, record.TargetRank);
	}
	
	/// <summary>
	/// Buttons send their messages to this object by method name, so EnterPreviousPage and
	/// EnterNextPage must keep those names.
	/// </summary>
	void SetupArrow() {
		GameObject go = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
		go.name = "Ani_Arrow";
		
		leftArrow = go.transform.FindChild("LButton").gameObject;
		MainUIGeneral.AddCourseButton(leftArrow, "storepageswitch", "prev");
		MainUIGeneral.AddUIButtonMessage(leftArrow, gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(leftArrow);
		
		rightArrow = go.transform.FindChild("RButton").gameObject;
		MainUIGeneral.AddCourseButton(rightArrow, "storepageswitch", "next");
		MainUIGeneral.AddUIButtonMessage(rightArrow, gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(rightArrow);
		
		go.transform.localPosition = new Vector3(0f, -50f, -1f);
		
	}

	void EnterPreviousPage(GameObject go) {
		// Advances the tutorial course for the pressed button before turning the page.
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

		itemPanel.PrevPage();
		UpdateArrows();
	}

	void EnterNextPage(GameObject go) {
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());

		itemPanel.NextPage();
		UpdateArrows();
	}

	void SetupItems() {
		// Pages hold 8 rows placed by LayoutItems and filled by MakeItem.
		TouchScrollPanel.Properties props = new TouchScrollPanel.Properties();
		props.itemPrefab = Resources.Load("UILocal/Prefabs/RecordItems") as GameObject;
		
		RecordItem Item = props.itemPrefab.GetComponent<RecordItem>();
		Item.parent = gameObject;
		
		props.pageDistance = 1024f;
		props.Data = new object[0];
		props.layoutCallback = LayoutItems;
		props.makeItemCallback = MakeItem;
		props.itemsPerPage = 8;
		props.btnClickedCallback = OnBtnClicked;
		props.scrollPageChanged = OnPageChanged;
		props.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
		props.pageIdxPosition = new Vector3(0f, -300f, -1f);

		itemPanel = TouchScrollPanel.CreatePanel(contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, props);
	}

	public void OnCardBtnClick(GameObject src)
	{
		Debug.Log("OnCardBtnClick");
		Debug.Log("src name:" + src.name);
		
		Destroy(aniTop);
		// Set before pushing the info page so that the later Show keeps the existing rows.
		useCardInfo = true;
		src.GetComponent<UIButtonMessageEx>().enabled = true;
		UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("UICardInfoPage");
		UICardInfoPage uicardinfopage = page.GetComponent<UICardInfoPage>();
		// The card's button parent is the row, whose record gives the opponent's account id as a
		// string.
		uicardinfopage.FriendCardInfo(src.GetComponent<CardButton>().parent.GetComponent<RecordItem>().Record.player.accountId.ToString(), src.GetComponent<CardButton>().ButtonCard);
		
		// Hiding waits one frame, after the info page has been pushed.
		CDaemon.CallAfterOneFrame(() => {
			ScrollPanel.SetActive(false);
			ScrollViewBG.SetActive(false);
		});
		
	}

	private void EnterPage(int to)
	{
		page = to;
		
		// Copies all_data for the panel and then empties both, so all_data must be non-null here.
		ALLData = all_data.ToArray();
		itemPanel.Data = ALLData;
		itemPanel.Page = to;
		AllData = null;
		all_data.Clear();
	}

	void LayoutItems(GameObject[] aniItems) {
		
		// Expects exactly 8 items: indices 0-3 form the left column and 4-7 the right.
		for (int i = 0; i < 8; i++) {
			UnityEngine.Vector3 pos;
			pos = new Vector3();
			
			// Rows on FirstPage start off screen at ±720 and tween in, while NextPage rows sit at
			// ±214.2 directly.
			if (aniItems[i].transform.parent.name == "FirstPage") {
				if (i / 4 == 0 ) {
					pos.x = -720.0f;
				} else {
					pos.x = 720.0f;
				}
				
			} else if (aniItems[i].transform.parent.name == "NextPage") {
				if (i / 4 == 0 ) {
					pos.x = -itemUnit.x;
				} else {
					pos.x = itemUnit.x;
				}
			}
			
			if (i % 4 == 0) {
				pos.y = itemUnit.y;
			} else if (i % 4 == 2) {
				pos.y = -itemUnit.y;
			} else if (i % 4 == 3) {
				pos.y = -2.0f * itemUnit.y;
			}
			
			// Row is i % 4, so i = 6 gives 70 + -100 * 2 = -130.
			pos.y = itemUnit.y + itemYShift * (i % 4);
			
			aniItems[i].transform.localPosition = pos;
			
			if (aniItems[i].transform.parent.name == "FirstPage") {
				TweenPosition aniItem = aniItems[i].AddComponent<TweenPosition>();
				
				if (i / 4 == 0) {
					aniItem.duration = 0.2f;
					// Rows enter one after another, 0.1 s apart, each sliding in over 0.2 s.
					aniItem.delay = 0.1f * i;
					aniItem.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, -1.0f, 1.0f),new Keyframe(0.8f, 1.0f), new Keyframe(1.0f, 0.9f, -1.0f, 1.0f));
					aniItem.from = new Vector3(-720.0f, 70.0f + -100.0f * i, 0.0f);
					aniItem.to = new Vector3(-158.0f, 70.0f + -100.0f * i, 0.0f);
				} else {
					aniItem.duration = 0.2f;
					aniItem.delay = 0.1f * (i % 4);
					aniItem.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, -1.0f, 1.0f),new Keyframe(0.8f, 1.0f), new Keyframe(1.0f, 0.9f, -1.0f, 1.0f));
					aniItem.from = new Vector3(720.0f, 70.0f + -100.0f * (i % 4), 0.0f);
					aniItem.to = new Vector3(158.0f, 70.0f + -100.0f * (i % 4), 0.0f);
				}
				
				// Kept so DelayTweenPos can slide the items back out.
				Btn = aniItems;
			}
		}
	}

	void MakeItem(GameObject aniItem, object data, string callbackAdapter) {
		RecordItem Item = aniItem.GetComponent<RecordItem>();
		Item.Record = data as PvpRankBattle.Record;
		// The message, sound and double-click guards are added only once per reused button.
		if (Item.Button.GetComponent<UIButtonMessage>() == null) {
			MainUIGeneral.AddUIButtonMessage(Item.Button.gameObject, gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddUIButtonSoundPlayer(Item.Button.gameObject, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(Item.Button.gameObject);
		}
	}
	
	void UpdateArrows() {
		// lastPage is zero-based: 17 records at 8 per page give 17/8 + 0 = 2, 16 give 2 - 1 = 1,
		// and 0 give -1.
		int lastPage = itemPanel.Data.Length / itemPanel.ItemsPerPage + (itemPanel.Data.Length % itemPanel.ItemsPerPage == 0 ? -1: 0);
		
		if (page == 0) {
			leftArrow.SetActive(false);
		} else {
			leftArrow.SetActive(true);
		}

		if (page >= lastPage) {
			rightArrow.SetActive(false);
		} else {
			rightArrow.SetActive(true);
		}
	}

	void OnPageChanged(TouchScrollPanel src) {
		page = itemPanel.Page;
		UpdateArrows();
	}
	
	void OnBtnBackPage(bool isLeft)
	{
		// While IsClickBtn is set, further back presses are ignored; LeavePage runs 0.6 s later.
		if (!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			Invoke("LeavePage", 0.6f);
		}
		
	}
	
	
	/// <summary>
	/// Slides item i back to its off-screen start, then waits 0.1 s.
	/// </summary>
	IEnumerator DelayTweenPos(int i)
	{
		if (i/4 == 0)
		{
			TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-720.0f, 70.0f + -100.0f * i, 0.0f));
		} else {
			TweenPosition.Begin(Btn[i], 0.2f, new Vector3(720.0f, 70.0f + -100.0f * (i % 4), 0.0f));
		}

		yield return new WaitForSeconds(0.1f);
	}
	
	
	
	void LeavePage()
	{
		FakeHiding();
		manager.PopPage();
		// Compares the text form of the remaining top page to a fixed name; when it matches,
		// MainPage is pushed.
		if (manager.spritePage[manager.spritePage.Count - 1].ToString() == "TopFrame(Clone) (TopFrame)")
		{
			manager.PushPage("MainPage");
		}
	}
	
	void Start()
	{
		
	}
	
	void Update ()
	{
		
	}
	
	void Awake ()
	{
		
	}
	
	void CleanPart()
	{
		contents = null;
	}
	/// <summary>
	/// Nulls references only; callers destroy the objects themselves.
	/// </summary>
	void CleanUp ()
	{
		CleanPart();
		panel = null;
	}
	
	/// <summary>
	/// Destroys only contents and keeps panel, and clears contents so SetupUIWidgets does not take
	/// its early return.
	/// </summary>
	void FakeHiding()
	{
		useCardInfo = false;
		Destroy(contents);
		CleanPart();
	}
	
}

/// <summary>
/// Holds references to the time and money labels, a sprite and an effect object that other code
/// sets; the class has no behaviour of its own.
/// </summary>
public class RedEnvelopesObj : MonoBehaviour
{
	public UILabel timeLabel;
	public UILabel moneyLabel;
	public UISprite changeSprite;
	public GameObject sfx;
	
	void Start()
	{
		
	}
	void Update()
	{
		
	}
}
