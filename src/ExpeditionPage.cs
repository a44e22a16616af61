/*
 * Runs an 18-floor tower screen. It builds its UI from a prefab under a panel it creates on first
 * use, loads the opponent list from PvpRankBattle, marks cleared and engaged floors, and scrolls
 * the tower to a chosen floor. Show fetches data from the server and then calls
 * UpdateExpeditionBattleInfo. That method either fills the tower or, when Pvp.LeaveType is 2,
 * works out ExpeditionLevel and moves on to ExpeditionContingentPage. Floor clicks fill a floor
 * info box, set whether its start button is enabled, and tween the tower while floor colliders are
 * off. Every button handler checks the shared GameApp.Instance.SelfData.IsClickBtn flag first and
 * ignores input while it is set.
 */
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Initialize must run before Show or BackShow, because both of them and every navigation handler
/// use the stored page manager.
/// </summary>
public class ExpeditionPage : UIPageManager.UIPage
{
	public AnimationClip[] contentsAni;

	/// <summary>
	/// Filled only by OnBtnShowInfo and read back through Title, Contents and Pivot, so
	/// ExpeditionInfoPage can read them after it is pushed.
	/// </summary>
	private string title;

	private string announcements;

	private string nextPage;

	private UIWidget.Pivot pivot;

	private TopFrame topframe;

	/// <summary>
	/// Root object created on first use by SetupUIWidgets and destroyed by Hide. PagePanel reads
	/// its UIPanel, so it must be non-null whenever a message box is parented to the page.
	/// </summary>
	private GameObject panel;

	/// <summary>
	/// When this is non-null, SetupUIWidgets skips rebuilding. FakeHiding destroys it so that the
	/// next Show builds a fresh prefab inside the existing panel.
	/// </summary>
	private GameObject contents;

	private WidgetsCollector widgets;

	private UIPageManager manager;

	private UIPageManager.UIPage topPage;

	private GameObject basicUI;

	private GameObject LeftWindow;

	private GameObject RightWindow;

	/// <summary>
	/// Created by the first ShowFloorInfo call with a real floor and set to null by the box's close
	/// delegate. CheckEngaged uses it directly, so ShowFloorInfo has to run first.
	/// </summary>
	private UIExpeditionFloorInfo CExpeditionFloorInfo;

	/// <summary>
	/// Opponents in floor order: entry floor-1 belongs to that 1-based floor number.
	/// </summary>
	private List<Pvp.Player> opponents;

	/// <summary>
	/// Set by MoveTower and cleared by OnTweenEnd. While it is true, floor clicks and further
	/// MoveTower calls are ignored.
	/// </summary>
	private bool IsTowerMoving;

	private GameObject ExpeditionFloorInfo;

	private PvpExpedition PvpExpeditionManager;

	/// <summary>
	/// Account of the first uncleared opponent, recorded by SetupOpponentItems or
	/// UpdateExpeditionBattleInfo and passed to Expedition.StartRound.
	/// </summary>
	private long _AccountID;

	private UIImageButton StartBtn;

	private UIImageButton RefreshBtn;

	private UIImageButton ExchageBtn;

	private GameObject InfoBtn;

	/// <summary>
	/// Top title bar. LeavePage destroys it and SetupAniTop recreates it when it is missing.
	/// </summary>
	private GameObject aniTop;

	/// <summary>
	/// The bonus purchase dialog currently open, if any. It is replaced by ShowBounusInfo and
	/// destroyed on cancel, on a successful buy, or when floor info is shown.
	/// </summary>
	private GameObject goBounusInfo;

	private string backBtnStr = CommonData.Instance.TranslatedString(5000011);

	/// <summary>
	/// Category passed to MainUIGeneral.AddCourseButton for the start, exchange and refresh
	/// buttons.
	/// </summary>
	private string catagory = "Expedition";

	/// <summary>
	/// Forces Show to fetch from the server. StartExpeditionBattle and
	/// AutoGotoExpeditionContingentPage set it again so the next Show reloads.
	/// </summary>
	private bool NeedGetexpeditionData = true;

	/// <summary>
	/// The three floor fields hold 1-based floor numbers, with -1 meaning none. SelectedFloor is
	/// the floor whose info is shown. EngagedFloor is the first uncleared floor. NowFloor is the
	/// last floor clicked and is used to ignore a repeat click on the same floor.
	/// </summary>
	private int SelectedFloor = -1;

	private int EngagedFloor = -1;

	private int NowFloor = -1;

	/// <summary>
	/// Eighteen entries, indexed by floor-1. MoveTower uses an entry as the clip offset y and its
	/// negative as the tween target. For example, floor 3 reads index 2, which is 71, so the tower
	/// tweens to y = -71.
	/// </summary>
	private float[] TowerPanelOffset = new float[]
	{
		34.29491f, 34.29491f, 71f, 167f, 264f, 360f, 455f, 550f, 646f,
		743f, 839f, 935f, 1030f, 1128f, 1222f, 1320f, 1414f, 1442f
	};

	private float[] FloorInfoOffset = new float[]
	{
		-1f, -1f, 49f, 145f, 242f, 338f, 433f, 528f, 624f,
		721f, 817f, 913f, 1008f, 1106f, 1200f, 1298f, 1392f, 1430f
	};

	/// <summary>
	/// Its objects are destroyed and the list is cleared on every SetupOpponentItems call.
	/// </summary>
	private List<GameObject> CardItemList = new List<GameObject>();

	/// <summary>
	/// Kept in step with FloorCardList: both are emptied and refilled by ShowFloorInfo with the
	/// shown opponent's card objects and Card data.
	/// </summary>
	private List<GameObject> FloorCardItemList = new List<GameObject>();

	public List<Card> FloorCardList = new List<Card>();

	/// <summary>
	/// Floor number parsed from the name of the clicked buy button, -1 before any click.
	/// </summary>
	private int BuyBounusFloor = -1;

	/// <summary>
	/// Maps a 1-based floor to the bonus purchases made on it. SetupOpponentItems seeds it from
	/// opponent.countBuyBounus, and a successful BuyBounus increments it. ShowBounusInfo and
	/// BuyBounus index it directly, so a floor must be seeded before its dialog opens.
	/// </summary>
	private Dictionary<int, int> CountBuyBounusMap = new Dictionary<int, int>();

	public override string Name
	{
		get
		{
			return "ExpeditionPage";
		}
	}

	public string Title
	{
		get
		{
			return this.title;
		}
	}

	public string Contents
	{
		get
		{
			return this.announcements;
		}
	}

	public UIWidget.Pivot Pivot
	{
		get
		{
			return this.pivot;
		}
	}

	public override void Show(UIPageManager.UIPage p)
	{
		// The goods bar is hidden while this page is open; Hide turns it back on.
		Main.Instance.topFrame.goodsBar.gameObject.SetActive(false);
		Main.Instance.topFrame.goodsBuy.SetActive(false);
		Main.Instance.topFrame.PushTopObj();
		GameApp.Instance.SelfData.IsClickBtn = false;
		this.topPage = p;
		this.SetupUIWidgets(p.PagePanel.gameObject);
		// A fetch runs when there is no opponent list yet or a refresh was requested. The callback
		// rebuilds the tower whatever the result. Only a successful fetch resets SelectedFloor to
		// -1, which lets SetupOpponentItems select the engaged floor again.
		if (this.opponents == null || this.NeedGetexpeditionData)
		{
			PvpRankBattle.GetexpeditionData(delegate(bool result, string msg)
			{
				if (result)
				{
					this.SelectedFloor = -1;
				}
				this.UpdateExpeditionBattleInfo(false);
				this.NeedGetexpeditionData = false;
			});
		}
		else
		{
			this.UpdateExpeditionBattleInfo(false);
			this.NeedGetexpeditionData = false;
		}
		// When DayPassPage.DayPast is set and no course is running, DayPassPage is pushed on top
		// of this page.
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			this.manager.PushPage("DayPassPage");
		}
	}

	/// <summary>
	/// Runs when a page pushed above this one is popped. It restores what PushPageHide and the
	/// start path turned off and reloads the coin label. Unlike Show, it never calls the server: it
	/// rebuilds from PvpRankBattle's current data only when the list was dropped or a refresh is
	/// pending.
	/// </summary>
	public override void BackShow(UIPageManager.UIPage p)
	{
		Main.Instance.topFrame.goodsBar.gameObject.SetActive(false);
		Main.Instance.topFrame.goodsBuy.SetActive(false);
		Main.Instance.topFrame.PushTopObj();
		Main.Instance.topFrame.Refresh();
		this.PvpExpeditionManager.ExpeditionCoin.GetComponent<UILabel>().text = GameApp.Instance.SelfData.pvpPoint[2].ToString();
		this.topPage = p;
		if (this.PvpExpeditionManager.Background != null)
		{
			this.PvpExpeditionManager.Background.SetActive(true);
		}
		if (this.PvpExpeditionManager.Content != null)
		{
			this.PvpExpeditionManager.Content.SetActive(true);
		}
		if (this.aniTop != null)
		{
			this.aniTop.SetActive(true);
		}
		this.SetupUIWidgets(p.PagePanel.gameObject);
		if (this.opponents == null || this.NeedGetexpeditionData)
		{
			this.UpdateExpeditionBattleInfo(false);
			this.NeedGetexpeditionData = false;
		}
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			this.manager.PushPage("DayPassPage");
		}
	}

	/// <summary>
	/// Tears the page down fully. The panel is destroyed at once and references are cleared, so the
	/// next Show builds everything again.
	/// </summary>
	public override void Hide()
	{
		Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
		Main.Instance.topFrame.goodsBuy.SetActive(true);
		if (this.opponents != null)
		{
			this.opponents = null;
		}
		UnityEngine.Object.DestroyImmediate(this.panel);
		this.CleanUp();
	}

	/// <summary>
	/// Called when another page is pushed over this one; BackShow turns these objects back on.
	/// </summary>
	public override void PushPageHide()
	{
		if (this.PvpExpeditionManager.Content != null)
		{
			this.PvpExpeditionManager.Content.SetActive(false);
		}
		if (this.aniTop != null)
		{
			this.aniTop.SetActive(false);
		}
	}

	public override UIPanel PagePanel
	{
		get
		{
			return this.panel.GetComponent<UIPanel>();
		}
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	public PvpSelectPage.Type PageToShow
	{
		get;
		private set;
	}

	/// <summary>
	/// CleanPart and CleanUp only drop references. Destroying the objects is left to the callers:
	/// Hide destroys the panel and FakeHiding destroys the contents.
	/// </summary>
	private void CleanPart()
	{
		this.contents = null;
	}

	private void CleanUp()
	{
		this.CleanPart();
		this.panel = null;
	}

	/// <summary>
	/// Hides the content and drops the opponent list, so the next Show or BackShow reloads the
	/// tower from PvpRankBattle.
	/// </summary>
	public void BackToSelectRolePage()
	{
		if (this.PvpExpeditionManager.Content != null)
		{
			this.PvpExpeditionManager.Content.SetActive(false);
		}
		if (this.opponents != null)
		{
			this.opponents.Clear();
			this.opponents = null;
		}
	}

	/// <summary>
	/// Unlike Hide, this keeps the panel and destroys only the contents, with a deferred Destroy.
	/// SetupUIWidgets then rebuilds the contents inside the same panel.
	/// </summary>
	public void FakeHiding()
	{
		if (this.opponents != null)
		{
			this.opponents.Clear();
			this.opponents = null;
		}
		UnityEngine.Object.Destroy(this.contents);
		this.CleanPart();
	}

	/// <summary>
	/// Every frame the background panel follows the tower horizontally but moves at half the
	/// vertical rate. For example, a tower at local y -264 with clip offset y 264 puts the
	/// background at -132 and 132.
	/// </summary>
	private void Update()
	{
		if (this.PvpExpeditionManager != null && this.PvpExpeditionManager.TowerBackgroundPanel != null)
		{
			this.PvpExpeditionManager.TowerBackgroundPanel.clipOffset = new Vector2(this.PvpExpeditionManager.TowerPanel.clipOffset.x, this.PvpExpeditionManager.TowerPanel.clipOffset.y / 2f);
			this.PvpExpeditionManager.TowerBackgroundPanel.transform.localPosition = new Vector3(this.PvpExpeditionManager.TowerPanel.transform.localPosition.x, this.PvpExpeditionManager.TowerPanel.transform.localPosition.y / 2f, this.PvpExpeditionManager.TowerPanel.transform.localPosition.z);
		}
	}

	private void SetupUIWidgets(GameObject parent)
	{
		// The contents already exist, for instance on BackShow, so only the top bar is restored if
		// LeavePage removed it.
		if (this.contents != null)
		{
			if (this.aniTop == null)
			{
				this.SetupAniTop();
			}
			return;
		}
		if (this.panel == null)
		{
			this.panel = NGUITools.AddChild(parent);
			this.panel.name = "ExpeditionPagePanel";
			this.panel.AddComponent<UIPanel>();
		}
		this.contents = NGUITools.AddChild(this.panel);
		this.contents.name = "ExpeditionPageContents";
		this.contents.transform.localPosition = default(Vector3);
		// The order matters here. SetupBasicUI sets widgets and basicUI, SetupBasicWidget reads
		// widgets, the window lookups need basicUI, and SetupBtnWidget needs the buttons found by
		// SetupBasicWidget.
		this.SetupBasicUI(this.contents);
		this.SetupBasicWidget();
		this.LeftWindow = this.basicUI.transform.FindChild("Content").FindChild("LeftWindows").gameObject;
		this.RightWindow = this.basicUI.transform.FindChild("Content").FindChild("RightWindows").gameObject;
		this.SetupBtnWidget();
		this.SetupAniTop();
	}

	private void SetupBasicUI(GameObject parent)
	{
		GameObject gameObject = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/PvpExpedition") as GameObject);
		this.widgets = gameObject.GetComponent<WidgetsCollector>();
		this.basicUI = gameObject;
		this.PvpExpeditionManager = gameObject.GetComponent<PvpExpedition>();
		// The tween end callback clears IsTowerMoving and turns the floor colliders back on after
		// each MoveTower.
		this.PvpExpeditionManager.TowerPanel.GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(new EventDelegate.Callback(this.OnTweenEnd)));
		// The scroll panel is clipped to the full game screen size.
		this.PvpExpeditionManager.ScrallPanel.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, Main.Instance.GetGameeScreenSize().x, Main.Instance.GetGameeScreenSize().y);
		this.PvpExpeditionManager.NowLevelTitleLabel.text = CommonData.Instance.TranslatedString(5070002);
		this.PvpExpeditionManager.OpponentTitleLabel.text = CommonData.Instance.TranslatedString(5070004);
		this.PvpExpeditionManager.RefreshTitleLabel.text = CommonData.Instance.TranslatedString(5070005);
		// Set up for each of the 18 floors. Each floor label and enemy name gets the 1-based floor
		// number in place of "<$t>". The floor's clickable parent gets a UIButtonMessage that
		// calls OnFloorClick on this page's object, and its collider is added to
		// TowerFloorBoxColliders at index i. OnFloorClick and OnBuyBounusClick parse the clicked
		// object's name as the floor number, so those prefab names must be numeric.
		for (int i = 0; i < 18; i++)
		{
			this.PvpExpeditionManager.FloorLabel[i].text = CommonData.Instance.TranslatedString(5070003).Replace("<$t>", (i + 1).ToString());
			this.PvpExpeditionManager.FloorLabel[i].transform.parent.gameObject.SetActive(false);
			this.PvpExpeditionManager.FloorEnemyName[i].text = CommonData.Instance.TranslatedString(5070003).Replace("<$t>", (i + 1).ToString());
			UIButtonMessage uIButtonMessage = this.PvpExpeditionManager.FloorCardButtonParent[i].transform.parent.gameObject.AddComponent<UIButtonMessage>();
			uIButtonMessage.gameObject.AddComponent<UIDragScrollView>();
			this.PvpExpeditionManager.TowerFloorBoxColliders.Add(uIButtonMessage.gameObject.GetComponent<BoxCollider>());
			uIButtonMessage.target = base.gameObject;
			uIButtonMessage.functionName = "OnFloorClick";
			EventDelegate.Add(this.PvpExpeditionManager.BuyButton[i].GetComponent<UIButton>().onClick, new EventDelegate.Callback(this.OnBuyBounusClick));
		}
		// The tower's own collider goes last, at index 18, after the 18 floor colliders. Indexes 0
		// to 17 therefore still match floor-1, and MoveTower and OnTweenEnd switch the tower
		// collider along with the floors.
		this.PvpExpeditionManager.TowerFloorBoxColliders.Add(this.PvpExpeditionManager.Tower.GetComponent<BoxCollider>());
	}

	private void SetupBasicWidget()
	{
		// The prefab's WidgetsCollector slots are read by position: 0 start, 1 refresh, 2
		// exchange, 3 info. Reordering the prefab's collects list would wire the wrong buttons.
		this.StartBtn = (this.widgets.collects[0] as GameObject).GetComponent<UIImageButton>();
		this.RefreshBtn = (this.widgets.collects[1] as GameObject).GetComponent<UIImageButton>();
		this.ExchageBtn = (this.widgets.collects[2] as GameObject).GetComponent<UIImageButton>();
		this.InfoBtn = (this.widgets.collects[3] as GameObject);
		this.CheckRefreshBtn();
	}

	/// <summary>
	/// The three image buttons send OnBtnClicked with themselves as source. The info button goes
	/// through the two-argument overload and opens the tips instead.
	/// </summary>
	private void SetupBtnWidget()
	{
		this.SetupBtn(this.StartBtn.gameObject, CommonData.Instance.TranslatedString(5070008), "StartBtn");
		this.SetupBtn(this.ExchageBtn.gameObject, CommonData.Instance.TranslatedString(5070007), "ExchageBtn");
		this.SetupBtn(this.RefreshBtn.gameObject, CommonData.Instance.TranslatedString(5070006), "RefreshBtn");
		this.SetupBtn(this.InfoBtn, "InfoBtn");
	}

	/// <summary>
	/// The onClick list is cleared first, so OnBtnNotOpen is the only delegate left on the info
	/// button.
	/// </summary>
	private void SetupBtn(GameObject button, string courseNumber)
	{
		UIButton uiButton = button.GetComponent<UIButton>();
		uiButton.onClick.Clear();
		EventDelegate.Add(uiButton.onClick, new EventDelegate.Callback(this.OnBtnNotOpen));
		MainUIGeneral.AddCourseButton(button, "BattleRoundPage", courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}

	private void OnBtnNotOpen()
	{
		this.OnQAInfoBtn();
	}

	/// <summary>
	/// The caption is written only when the object has a UIImageButton, to its first child UILabel.
	/// </summary>
	private void SetupBtn(GameObject button, string text, string courseNumber)
	{
		if (button.GetComponent<UIImageButton>() != null)
		{
			button.GetComponentInChildren<UILabel>().text = text;
		}
		MainUIGeneral.AddCourseButton(button, this.catagory, courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}

	/// <summary>
	/// Created once per contents. Its back callback is OnBackClicked and its second callback is
	/// GotoMainPage.
	/// </summary>
	private void SetupAniTop()
	{
		if (this.aniTop == null)
		{
			UIGeneralTopTitle uIGeneralTopTitle = UIGeneralTopTitle.ShowTop(this.contents, CommonData.Instance.TranslatedString(5030021), new UIGeneralTopTitle.btnCallBack(this.OnBackClicked), new UIGeneralTopTitle.btnCallBack(this.GotoMainPage), null, null, null, 0, 0, true);
			this.aniTop = uIGeneralTopTitle.gameObject;
		}
	}

	private void GotoMainPage()
	{
		// Advances the course step, then empties the page stack down to index 0 and pushes
		// MainPage.
		CourseManager.Instance.NextStepForSendMessage();
		this.manager.PopPagesTo(0);
		this.manager.PushPage("MainPage");
	}

	/// <summary>
	/// Ignored while IsClickBtn is set. Otherwise it sets the flag, starts the click cooldown,
	/// empties the stack to index 0 and pushes FightingPage.
	/// </summary>
	public void OnBackClicked()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
			this.manager.PopPagesTo(0);
			this.manager.PushPage("FightingPage");
		}
	}

	/// <summary>
	/// Opens the PvpExpedition tips panel and sends a button record, behind the same click guard as
	/// the other handlers.
	/// </summary>
	private void OnQAInfoBtn()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			this.PvpExpeditionManager.ShowTips();
			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionPage, UIButtonRecordTable.buttonName.ExpeditionExchangeReward, false);
		}
	}

	private void CheckRefreshBtn()
	{
		if (GameApp.Instance.SelfData.dailyPvpCount[2] >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].SolongPVP)
		{
		}
	}

	/// <summary>
	/// Only the isRight branch does anything. It loads the "GuideBook" option text, turns
	/// "&lt;br&gt;" into newlines, and pushes ExpeditionInfoPage 0.25 seconds later through
	/// PlayAnimation.
	/// </summary>
	private void OnBtnShowInfo(bool isRight)
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			if (isRight)
			{
				this.title = CommonData.Instance.TranslatedString(5001216);
				CommonData.Instance.OptionInfoTable.Data.TryGetValue("GuideBook", out this.announcements);
				this.announcements = this.announcements.Replace("<br>", "\n");
				this.pivot = UIWidget.Pivot.TopLeft;
				this.PlayAnimation("leave", "OnLeaveCompleted");
			}
		}
	}

	/// <summary>
	/// The callback is run by name with MonoBehaviour.Invoke after a fixed 0.25 seconds, so the
	/// string passed in must match a method of this class.
	/// </summary>
	private void PlayAnimation(string clipName, string callback)
	{
		if (this.contents.animation != null)
		{
		}
		if (callback != null)
		{
			base.Invoke(callback, 0.25f);
		}
	}

	/// <summary>
	/// Reached through Invoke by the string "OnLeaveCompleted", so renaming it breaks the info
	/// button path silently.
	/// </summary>
	public void OnLeaveCompleted()
	{
		this.manager.PushPage("ExpeditionInfoPage");
	}

	/// <summary>
	/// Only the isLeft branch acts. The top bar is removed at once and LeavePageToMain runs 0.4
	/// seconds later.
	/// </summary>
	private void OnBtnBackPage(bool isLeft)
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			if (isLeft)
			{
				this.LeavePage();
				base.Invoke("LeavePageToMain", 0.4f);
			}
		}
	}

	private IEnumerator WindowTweenPos()
	{
		// Both windows slide 200 units outward, left and right, over 0.2 seconds. Their curve
		// reaches 1 at 90% of the time and ends at 0.99.
		TweenPosition.Begin(this.LeftWindow, 0.2f, new Vector3(-200f, 0f, 0f));
		TweenPosition leftwindow = this.LeftWindow.GetComponent<TweenPosition>();
		leftwindow.animationCurve = new AnimationCurve(new Keyframe[]
		{
			new Keyframe(0f, 0f, -1f, 1f),
			new Keyframe(0.9f, 1f),
			new Keyframe(1f, 0.99f, -1f, 1f)
		});
		TweenPosition.Begin(this.RightWindow, 0.2f, new Vector3(200f, 0f, 0f));
		TweenPosition rightwindow = this.RightWindow.GetComponent<TweenPosition>();
		rightwindow.animationCurve = new AnimationCurve(new Keyframe[]
		{
			new Keyframe(0f, 0f, -1f, 1f),
			new Keyframe(0.9f, 1f),
			new Keyframe(1f, 0.99f, -1f, 1f)
		});
		yield return new WaitForSeconds(0.1f);
		yield break;
	}

	public void LeavePage()
	{
		UnityEngine.Object.DestroyImmediate(this.aniTop);
		this.aniTop = null;
	}

	/// <summary>
	/// Pops this page after dropping its contents. The string compare uses Unity's "name (Type)"
	/// format, so FightingPage is pushed only when the last spritePage entry is the TopFrame
	/// component on an object named "TopFrame(Clone)".
	/// </summary>
	private void LeavePageToMain()
	{
		this.FakeHiding();
		this.manager.PopPage();
		if (this.manager.spritePage[this.manager.spritePage.Count - 1].ToString() == "TopFrame(Clone) (TopFrame)")
		{
			this.manager.PushPage("FightingPage");
		}
	}

	/// <summary>
	/// Called by the floor info box's start button. It advances the course step and then takes the
	/// same path as a start button press.
	/// </summary>
	public void GotoStartPage()
	{
		CourseManager.Instance.NextStepForSendMessage();
		this.OnBtnClicked(this.StartBtn.gameObject);
	}

	public void OnBtnClicked(GameObject src)
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
			// Start path. ExpeditionFloor above 18 shows a message instead of opening the team
			// page.
			if (src == this.StartBtn.gameObject)
			{
				if (PvpRankBattle.ExpeditionFloor() > 18)
				{
					UIMessageBoxInfo uIMessageBoxInfo = new UIMessageBoxInfo();
					uIMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
					uIMessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5070018);
					uIMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(uIMessageBoxInfo, this.PagePanel.gameObject, new Action[]
					{
						null
					});
				}
				else
				{
					// The flag ends true only when every General card in the album has a recorded
					// expedition state of 0 or less. The first General card that has no record, or
					// a state above 0, clears it and stops the loop. With no General cards at all
					// it stays false. For example, Generals with states 0 and 5 give false.
					List<Card> cardAlbumList = MainUIGeneral.GetCardAlbumList();
					bool noUsableLeader = false;
					foreach (Card card in cardAlbumList)
					{
						if (card.Info.Type == CardType.General)
						{
							if (PvpRankBattle.ExpeditionStates().ContainsKey(card.ID) && PvpRankBattle.ExpeditionStates()[card.ID].State <= 0)
							{
								noUsableLeader = true;
							}
							else
							{
								noUsableLeader = false;
								break;
							}
						}
					}
					if (noUsableLeader)
					{
						UIMessageBoxInfo uIMessageBoxInfo2 = new UIMessageBoxInfo();
						uIMessageBoxInfo2.title = CommonData.Instance.TranslatedString(5000031);
						uIMessageBoxInfo2.infomation = CommonData.Instance.TranslatedString(5070019);
						uIMessageBoxInfo2.okString = CommonData.Instance.TranslatedString(5000014);
						UIMessageBox.Show(uIMessageBoxInfo2, this.PagePanel.gameObject, new Action[]
						{
							null
						});
					}
					else
					{
						// The background is hidden while the team page is on top; BackShow turns
						// it back on.
						this.PvpExpeditionManager.Background.SetActive(false);
						CardButton.ShowBlood = true;
						this.manager.PushPage("ExpeditionContingentPage");
						UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionPage, UIButtonRecordTable.buttonName.EnterExpeditionContingentPage, false);
					}
				}
			}
			else
			{
				if (src == this.ExchageBtn.gameObject)
				{
					this.manager.PushPage("ExpeditionPVPShopPage");
					UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionPage, UIButtonRecordTable.buttonName.ExpeditionExchangeReward, false);
					return;
				}
				if (src == this.RefreshBtn.gameObject)
				{
					GameObject gameObject = this.PagePanel.gameObject;
					UIMessageBoxInfo uIMessageBoxInfo3 = new UIMessageBoxInfo();
					// Once slot 2 of dailyPvpCount reaches the VIP level's SolongPVP allowance,
					// refresh is refused with a message.
					if (GameApp.Instance.SelfData.dailyPvpCount[2] >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].SolongPVP)
					{
						uIMessageBoxInfo3.title = CommonData.Instance.TranslatedString(5000031);
						uIMessageBoxInfo3.infomation = CommonData.Instance.TranslatedString(5070022);
						uIMessageBoxInfo3.okString = CommonData.Instance.TranslatedString(5000014);
						UIMessageBox.Show(uIMessageBoxInfo3, this.PagePanel.gameObject, new Action[]
						{
							null
						});
					}
					else
					{
						// When the VIP row has DPVPRecord 1 and EngagedFloor is past
						// DPVPRecordFloor(0), or still -1, a box offers a jump refresh and a
						// normal refresh. Otherwise a plain confirm box runs a normal refresh on
						// OK.
						if (CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].DPVPRecord == 1 && (this.EngagedFloor > CommonData.Instance.GameSettings.DPVPRecordFloor(0) || this.EngagedFloor == -1))
						{
							UIExpeditionRefreshBox refreshBox = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/UIExpeditionRefreshBox") as GameObject).GetComponent<UIExpeditionRefreshBox>();
							refreshBox.JumpOK = delegate
							{
								this.ExpeditionRefresh(true);
							};
							refreshBox.NormalOK = delegate
							{
								this.ExpeditionRefresh(false);
							};
							// log starts at 0. It becomes DPVPRecordFloor(0)+1 past the first
							// threshold, and DPVPRecordFloor(1)+1 past the second threshold or
							// when EngagedFloor is -1. With thresholds 5 and 10, engaged floor 7
							// gives 6 and engaged floor 12 gives 11.
							int log = 0;
							if (this.EngagedFloor > CommonData.Instance.GameSettings.DPVPRecordFloor(0))
							{
								log = CommonData.Instance.GameSettings.DPVPRecordFloor(0) + 1;
							}
							if (this.EngagedFloor > CommonData.Instance.GameSettings.DPVPRecordFloor(1) || this.EngagedFloor == -1)
							{
								log = CommonData.Instance.GameSettings.DPVPRecordFloor(1) + 1;
							}
							refreshBox.InfoLabel.text = CommonData.Instance.TranslatedString(8503007).Replace("<$t>", log.ToString()).Replace("<$s>", CommonData.Instance.GameSettings.DPVPRecordGold.ToString());
							refreshBox.JumpOkLabel.text = CommonData.Instance.TranslatedString(8503009).Replace("<$t>", log.ToString());
						}
						else
						{
							uIMessageBoxInfo3.title = CommonData.Instance.TranslatedString(5000031);
							uIMessageBoxInfo3.infomation = CommonData.Instance.TranslatedString(5070027);
							uIMessageBoxInfo3.okString = CommonData.Instance.TranslatedString(5000014);
							uIMessageBoxInfo3.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
							UIMessageBox.Show(uIMessageBoxInfo3, gameObject, new Action[]
							{
								delegate
								{
									this.ExpeditionRefresh(false);
								},
								null
							});
						}
						// Recorded whenever a refresh dialog opens, before the player answers it.
						UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionPage, UIButtonRecordTable.buttonName.ExpeditionRefresh, false);
					}
				}
			}
		}
	}

	/// <summary>
	/// The price comes from table row 100000+floor: its MoreNumID picks a MoreNumTable list, which
	/// is indexed by purchases made so far plus one. For example, floor 4 after one purchase reads
	/// row 100004 at index 2. Too little gold opens a prompt that leads to StoreCoinSelectPage. The
	/// only caller passes BuyBounusFloor, so the floor sent to the server and the local floor are
	/// the same.
	/// </summary>
	private void BuyBounus(int floor)
	{
		if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].MoreNumID)[this.CountBuyBounusMap[floor] + 1])
		{
			UIMessageBox.Show(this.PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), delegate
			{
				Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
			}, CommonData.Instance.TranslatedString(5000661), delegate
			{
			});
		}
		else
		{
			PvpRankBattle.BuyExpeditionBounus(this.BuyBounusFloor, delegate(bool result, string msg)
			{
				if (result)
				{
					// The reward list holds up to three [item id, amount] pairs from the row, and
					// item id 0 marks an empty slot.
					List<List<int>> rewards = new List<List<int>>();
					if (CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID1 != 0)
					{
						rewards.Add(new List<int>
						{
							CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID1,
							CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemAmout1
						});
					}
					if (CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID2 != 0)
					{
						rewards.Add(new List<int>
						{
							CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID2,
							CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemAmout2
						});
					}
					if (CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID3 != 0)
					{
						rewards.Add(new List<int>
						{
							CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID3,
							CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemAmout3
						});
					}
					NGUITools.AddChild(this.contents, Resources.Load("UILocal/Prefabs/ExpeditionRewardWindow") as GameObject).GetComponent<UIExpeditionRewardWindow>().SetBounusReward(rewards);
					UnityEngine.Object.Destroy(this.goBounusInfo);
					// The local count is raised, so the next dialog reads the next price entry
					// without a server reload.
					this.CountBuyBounusMap[floor]++;
					Main.Instance.topFrame.Refresh();
					// A BuyCount of -1 means no limit. When the limit is reached, the buy button
					// is hidden and that floor's checkbox and click message are turned back on,
					// reversing what SetupOpponentItems did.
					if (CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].BuyCount != -1 && this.CountBuyBounusMap[floor] >= CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].BuyCount)
					{
						this.PvpExpeditionManager.BuyButton[floor - 1].SetActive(false);
						this.PvpExpeditionManager.TowerFloorBoxColliders[floor - 1].gameObject.GetComponent<UICheckbox>().enabled = true;
						this.PvpExpeditionManager.TowerFloorBoxColliders[floor - 1].gameObject.GetComponent<UIButtonMessage>().enabled = true;
					}
				}
			});
		}
	}

	/// <summary>
	/// A jump refresh costs DPVPRecordGold gold, checked here before any server call. The daily
	/// refresh limit is checked again just before the request.
	/// </summary>
	private void ExpeditionRefresh(bool isJumpStage = false)
	{
		if (isJumpStage && GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.GameSettings.DPVPRecordGold)
		{
			UIMessageBox.Show(this.PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), delegate
			{
				Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
			}, CommonData.Instance.TranslatedString(5000661), delegate
			{
			});
		}
		else
		{
			if (GameApp.Instance.SelfData.dailyPvpCount[2] < CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].SolongPVP)
			{
				PvpRankBattle.ReSetExpeditionData(isJumpStage, delegate(bool result, string msg, int silverCoin, int expeditionCoin)
				{
					if (result)
					{
						MessageHandler msgHandler = GameApp.Instance.MsgHandler;
						msgHandler.sendResponse(true);
						// The daily count is raised locally, so the tower's refresh counter and
						// later limit checks use it without waiting for a reload.
						GameApp.Instance.SelfData.dailyPvpCount[2]++;
						this.SelectedFloor = -1;
						if (this.EngagedFloor != -1)
						{
							// The Engaged marker on the old floor is hidden before the rebuild
							// marks the new first uncleared floor.
							this.PvpExpeditionManager.FloorCardButtonParent[this.EngagedFloor - 1].transform.parent.FindChild("Engaged").gameObject.SetActive(false);
						}
						GameApp.Instance.SelfData.ExpeditionLevel = 0;
						// IsRefresh true leaves the coin label alone; GetReward updates it after a
						// jump. The rebuild picks a new SelectedFloor and EngagedFloor, since
						// SelectedFloor was just reset to -1, so the following CheckEngaged
						// enables the start button.
						this.UpdateExpeditionBattleInfo(true);
						this.CheckEngaged(this.SelectedFloor);
						UIMessageBoxInfo uIMessageBoxInfo = new UIMessageBoxInfo();
						uIMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
						uIMessageBoxInfo.infomation = CommonData.Instance.TranslatedString(5070021);
						uIMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
						UIMessageBox.Show(uIMessageBoxInfo, this.PagePanel.gameObject, new Action[]
						{
							(!isJumpStage) ? null : new Action(delegate()
							{
								CDaemon.DelayCall(0.1f, delegate
								{
									this.GetReward(silverCoin, expeditionCoin);
								});
							})
						});
						this.CheckRefreshBtn();
					}
				});
			}
			else
			{
				Debug.Log("Refresh Attend", null);
			}
		}
	}

	/// <summary>
	/// Shows the silver and expedition coins returned by a jump refresh, then refreshes the page
	/// coin label from pvpPoint[2] and the top frame.
	/// </summary>
	private void GetReward(int silverCoin, int expeditionCoin)
	{
		NGUITools.AddChild(this.contents, Resources.Load("UILocal/Prefabs/ExpeditionRewardWindow") as GameObject).GetComponent<UIExpeditionRewardWindow>().SetJumpStageReward(silverCoin, expeditionCoin);
		this.PvpExpeditionManager.ExpeditionCoin.GetComponent<UILabel>().text = GameApp.Instance.SelfData.pvpPoint[2].ToString();
		Main.Instance.topFrame.Refresh();
	}

	/// <summary>
	/// Drops the page contents and opens ExpeditionEditGroup with card blood display on.
	/// </summary>
	private void OnGetCardValue(WebMsg msg)
	{
		this.FakeHiding();
		CardButton.ShowBlood = true;
		this.manager.PushPage("ExpeditionEditGroup");
	}

	public void OnFloorClick(GameObject src)
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			if (this.IsTowerMoving)
			{
				Debug.Log("IsTowerMoving", null);
			}
			else
			{
				// The clicked object's name is the 1-based floor number set up in the prefab.
				int clickedFloor = Convert.ToInt32(src.name);
				if (this.NowFloor == clickedFloor)
				{
					Debug.Log("Is same floor", null);
				}
				else
				{
					this.NowFloor = clickedFloor;
					this.SelectedFloor = clickedFloor;
					// ShowFloorInfo must run before CheckEngaged, because it creates the info box
					// that CheckEngaged changes.
					this.ShowFloorInfo(clickedFloor);
					this.CheckEngaged(clickedFloor);
					this.MoveTower(clickedFloor);
					UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionPage, UIButtonRecordTable.buttonName.ExpeditionFloorInfo, false);
				}
			}
		}
		else
		{
			// A click that arrives while the click guard is set puts the checkbox back on the
			// floor already shown, so the visible selection matches SelectedFloor.
			this.PvpExpeditionManager.FloorCardButtonParent[this.SelectedFloor - 1].transform.parent.GetComponent<UICheckbox>().isChecked = true;
		}
	}

	public void OnBuyBounusClick()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			// UIButton.current is the NGUI button whose click is being handled; its object name is
			// the floor number.
			this.BuyBounusFloor = Convert.ToInt32(UIButton.current.gameObject.name);
			this.ShowBounusInfo(this.BuyBounusFloor);
		}
	}

	public void OnBuyBounusOKClick()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			this.BuyBounus(this.BuyBounusFloor);
		}
	}

	public void OnBuyBounusCloseClick()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			UnityEngine.Object.Destroy(this.goBounusInfo);
		}
	}

	/// <summary>
	/// Once the reference is null, the next ShowFloorInfo creates a new box.
	/// </summary>
	private void OnFloorinfoClose()
	{
		this.CExpeditionFloorInfo = null;
	}

	private void MoveTower(int floor)
	{
		if (!this.IsTowerMoving)
		{
			// Every collider in the list, the tower's included, is turned off until OnTweenEnd
			// turns them back on.
			foreach (BoxCollider floorCollider in this.PvpExpeditionManager.TowerFloorBoxColliders)
			{
				floorCollider.enabled = false;
			}
			Debug.Log("Tower Collider Disable", null);
			this.IsTowerMoving = true;
			// The clip offset jumps straight to the target. The panel and background rect heights
			// are enlarged to 3000 while the tween runs, and OnTweenEnd sets them back to 700. For
			// floor 1 the target is 34.29491.
			this.PvpExpeditionManager.TowerPanel.clipOffset = new Vector2(this.PvpExpeditionManager.TowerPanel.clipOffset.x, this.TowerPanelOffset[floor - 1]);
			this.PvpExpeditionManager.TowerPanel.SetRect(-0.23f, -14.4f, this.PvpExpeditionManager.TowerPanel.width, 3000f);
			this.PvpExpeditionManager.TowerBackgroundPanel.SetRect(-0.23f, -14.4f, this.PvpExpeditionManager.TowerBackgroundPanel.width, 3000f);
			Vector3 localPosition = this.PvpExpeditionManager.TowerPanel.gameObject.transform.localPosition;
			this.PvpExpeditionManager.TowerPanel.GetComponent<TweenPosition>().from = localPosition;
			// The tween always starts from the current position, and ResetToBeginning lets it
			// replay each move over 0.5 seconds.
			this.PvpExpeditionManager.TowerPanel.GetComponent<TweenPosition>().to = new Vector3(localPosition.x, -this.TowerPanelOffset[floor - 1], localPosition.z);
			this.PvpExpeditionManager.TowerPanel.GetComponent<TweenPosition>().duration = 0.5f;
			this.PvpExpeditionManager.TowerPanel.GetComponent<TweenPosition>().ResetToBeginning();
			this.PvpExpeditionManager.TowerPanel.GetComponent<TweenPosition>().Play();
		}
	}

	private void OnTweenEnd()
	{
		this.PvpExpeditionManager.TowerPanel.SetRect(-0.23f, -14.4f, this.PvpExpeditionManager.TowerPanel.width, 700f);
		this.PvpExpeditionManager.TowerBackgroundPanel.SetRect(-0.23f, -14.4f, this.PvpExpeditionManager.TowerBackgroundPanel.width, 700f);
		this.IsTowerMoving = false;
		foreach (BoxCollider floorCollider in this.PvpExpeditionManager.TowerFloorBoxColliders)
		{
			floorCollider.enabled = true;
		}
		Debug.Log("Tower Collider Enable", null);
	}

	/// <summary>
	/// The start button is greyed to 0.4 and its collider turned off unless the given floor is the
	/// engaged floor. Only the first uncleared floor can be started.
	/// </summary>
	private void CheckEngaged(int floor)
	{
		if (floor != this.EngagedFloor)
		{
			this.CExpeditionFloorInfo.StartButton.transform.FindChild("Sprite").GetComponent<UISprite>().color = new Color(0.4f, 0.4f, 0.4f);
			this.CExpeditionFloorInfo.StartButton.transform.GetComponent<BoxCollider>().enabled = false;
		}
		else
		{
			this.CExpeditionFloorInfo.StartButton.transform.FindChild("Sprite").GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
			this.CExpeditionFloorInfo.StartButton.transform.GetComponent<BoxCollider>().enabled = true;
		}
	}

	private void ShowBounusInfo(int floor)
	{
		// -1 means no floor and is ignored. Any open dialog is destroyed before the new one is
		// built under the scroll panel's parent.
		if (floor != -1)
		{
			UnityEngine.Object.Destroy(this.goBounusInfo);
			this.goBounusInfo = NGUITools.AddChild(this.PvpExpeditionManager.ScrallPanel.transform.parent.gameObject, Resources.Load("UILocal/Prefabs/DPVPBuyBounusMessageBox") as GameObject);
			// Same price formula as BuyBounus, so the price shown matches the gold check made when
			// buying.
			int buyPrice = CommonData.Instance.MoreNumTable.GetMoreNumData(CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].MoreNumID)[this.CountBuyBounusMap[floor] + 1];
			this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().Title.text = CommonData.Instance.TranslatedString(8503011).Replace("<$t>", floor.ToString());
			this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().Info.text = CommonData.Instance.TranslatedString(8503013).Replace("<$t>", buyPrice.ToString());
			EventDelegate.Add(this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().BuyButtn.onClick, new EventDelegate.Callback(this.OnBuyBounusOKClick));
			EventDelegate.Add(this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().CancelButton.onClick, new EventDelegate.Callback(this.OnBuyBounusCloseClick));
			// Each non-zero item slot adds a card icon to ItemGrid and an "x" + amount label to
			// AmountGrid. The two grids stay in step because each slot adds one entry to both.
			if (CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID1 != 0)
			{
				Card card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID1, false);
				NGUITools.AddChild(this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().ItemGrid.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>().ShowNonLabelButton(card,string.Empty, false, 0);
				UnityEngine.GameObject amountLabel = NGUITools.AddChild(this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().AmountGrid.gameObject, this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().AmountLabelPref);
				amountLabel.GetComponent<UILabel>().text = "x" + CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemAmout1.ToString();
				amountLabel.SetActive(true);
			}
			if (CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID2 != 0)
			{
				Card card2 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID2, false);
				NGUITools.AddChild(this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().ItemGrid.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>().ShowNonLabelButton(card2, string.Empty, false, 0);
				UnityEngine.GameObject amountLabel = NGUITools.AddChild(this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().AmountGrid.gameObject, this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().AmountLabelPref);
				amountLabel.GetComponent<UILabel>().text = "x" + CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemAmout2.ToString();
				amountLabel.SetActive(true);
			}
			if (CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID3 != 0)
			{
				Card card3 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemID3, false);
				NGUITools.AddChild(this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().ItemGrid.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>().ShowNonLabelButton(card3,string.Empty, false, 0);
				UnityEngine.GameObject amountLabel = NGUITools.AddChild(this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().AmountGrid.gameObject, this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().AmountLabelPref);
				amountLabel.GetComponent<UILabel>().text = "x" + CommonData.Instance.DeathPvpBuyTable.Data[100000 + floor].ItemAmout3.ToString();
				amountLabel.SetActive(true);
			}
			this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().ItemGrid.Reposition();
			this.goBounusInfo.GetComponent<UIDPVPBuyBounusMessageBox>().AmountGrid.Reposition();
		}
	}

	private void ShowFloorInfo(int floor)
	{
		// -1, no selection yet, is ignored. Opening floor info also closes any open bonus dialog.
		if (floor != -1)
		{
			UnityEngine.Object.Destroy(this.goBounusInfo);
			Pvp.Player player = this.opponents[floor - 1];
			// The box is created once and reused. Its start button goes to GotoStartPage and
			// closing it clears the reference.
			if (this.CExpeditionFloorInfo == null)
			{
				this.ExpeditionFloorInfo = NGUITools.AddChild(this.PvpExpeditionManager.ScrallPanel.transform.parent.gameObject, Resources.Load("UILocal/Prefabs/ExpeditionFloorInfo") as GameObject);
				this.CExpeditionFloorInfo = this.ExpeditionFloorInfo.GetComponent<UIExpeditionFloorInfo>();
				this.CExpeditionFloorInfo.SetCloseDelegate(delegate
				{
					this.OnFloorinfoClose();
				});
				EventDelegate.Add(this.CExpeditionFloorInfo.StartButton.onClick, new EventDelegate.Callback(this.GotoStartPage));
			}
			else
			{
				this.ExpeditionFloorInfo = this.CExpeditionFloorInfo.gameObject;
			}
			this.CExpeditionFloorInfo.FloorLabel.text = CommonData.Instance.TranslatedString(5070003).Replace("<$t>", floor.ToString());
			this.CExpeditionFloorInfo.Name.text = player.name;
			this.CExpeditionFloorInfo.Power.text = CommonData.Instance.TranslatedString(5110006) + player.power.ToString();
			if (this.FloorCardItemList.Count > 0)
			{
				// Old card buttons are destroyed from the end before both card lists are emptied.
				for (int i = this.FloorCardItemList.Count; i > 0; i--)
				{
					UnityEngine.Object.DestroyImmediate(this.FloorCardItemList[i - 1]);
				}
				this.FloorCardItemList.Clear();
				this.FloorCardList.Clear();
			}
			GameObject cardButtonPrefab = Resources.Load("UILocal/Prefabs/CardButton") as GameObject;
			int shownCount = 0;
			for (int j = 0; j < 3; j++)
			{
				// Only non-null cards among the three slots are shown. HP bars are filled by
				// shownCount, not by slot, so the shown bars stay packed at the front even when a
				// slot is empty.
				if (player.cards[j] != null)
				{
					this.CExpeditionFloorInfo.HPBar[shownCount].SetActive(true);
					this.FloorCardList.Add(player.cards[j]);
					GameObject cardItem = NGUITools.AddChild(this.CExpeditionFloorInfo.CardButtonParent, cardButtonPrefab);
					cardItem.GetComponent<CardButton>().AddCBEvent();
					this.FloorCardItemList.Add(cardItem);
					CardButton.Property property = new CardButton.Property();
					property.card = player.cards[j];
					property.enableState = CardEnable.Normal;
					property.isUsing = false;
					property.sortType = SortType.Rank;
					property.isLockShow = false;
					property.accountID = player.accountId;
					cardItem.GetComponent<CardButton>().ShowCardButton(property, false);
					// cardHP 0 is drawn as an empty bar and -1 as a full bar.
					if (player.cardHP[j] == 0)
					{
						this.CExpeditionFloorInfo.HPBar[shownCount].GetComponent<UISlider>().value = 0f;
						this.CExpeditionFloorInfo.HPBar[shownCount].transform.FindChild("HPLabel").GetComponent<UILabel>().text = "0%";
					}
					else if (player.cardHP[j] == -1)
					{
						this.CExpeditionFloorInfo.HPBar[shownCount].GetComponent<UISlider>().value = 1f;
						this.CExpeditionFloorInfo.HPBar[shownCount].transform.FindChild("HPLabel").GetComponent<UILabel>().text = "100%";
					}
					else
					{
						// Otherwise HP is a share of (base HP + upgrade HP) × HeroHpUp, capped at
						// 1. For example, base 1000, upgrade 200 and HeroHpUp 2 give 2400, so
						// cardHP 1800 shows 0.75 and "75%".
						float hpRatio = player.cardHP[j] / (float)((player.cards[j].HealthPoint + this.GetUpgradeHP(player.cards[j])) * GameSettings.Instance.HeroHpUp);
						if (hpRatio > 1f)
						{
							hpRatio = 1f;
						}
						this.CExpeditionFloorInfo.HPBar[shownCount].GetComponent<UISlider>().value = hpRatio;
						this.CExpeditionFloorInfo.HPBar[shownCount].transform.FindChild("HPLabel").GetComponent<UILabel>().text = ((int)(hpRatio * 100f)).ToString() + "%";
					}
					// A card whose bar ends at 0 gets its mask turned on.
					if (this.CExpeditionFloorInfo.HPBar[shownCount].GetComponent<UISlider>().value == 0f)
					{
						cardItem.GetComponent<CardButton>().MaskObject.SetActive(true);
					}
					shownCount++;
				}
				// HP bars from shownCount up to 3 are hidden, so no bar stays visible without a
				// card.
				for (int k = shownCount; k < 3; k++)
				{
					this.CExpeditionFloorInfo.HPBar[k].SetActive(false);
				}
			}
			this.CExpeditionFloorInfo.CardButtonGrid.Reposition();
		}
	}

	private int GetUpgradeHP(Card Data)
	{
		// Takes only m_HealthPoint from the group upgrade calculation, with no extra group
		// arguments passed.
		CardDataUpgrade cardState = MainUIGeneral.CaculateGroupCardUpgrade_1(Data, null, null);
		return cardState.m_HealthPoint;
	}

	private void UpdateExpeditionBattleInfo(bool IsRefresh = false)
	{
		// The list is rebuilt from PvpRankBattle on every call and also given to Expedition.
		this.opponents = PvpRankBattle.ExpeditionOpponent().Cast<Pvp.Player>().ToList<Pvp.Player>();
		Expedition.SetOpponents(this.opponents);
		if (Pvp.LeaveType != 2)
		{
			if (!IsRefresh)
			{
				this.PvpExpeditionManager.ExpeditionCoin.GetComponent<UILabel>().text = GameApp.Instance.SelfData.pvpPoint[2].ToString();
			}
			// SetupOpponentItems runs first so that SelectedFloor already names a real floor when
			// ShowFloorInfo is called, which also creates the info box that CheckEngaged needs.
			this.SetupOpponentItems();
			this.ShowFloorInfo(this.SelectedFloor);
		}
		else
		{
			// LeaveType 2 path: no tower is drawn. ExpeditionLevel is set to the first uncleared
			// floor's index, or 18 when every floor is cleared. For example, floors 1 and 2
			// cleared and floor 3 not gives 2.
			bool engagedFound = false;
			int floor = 1;
			using (List<Pvp.Player>.Enumerator enumerator = this.opponents.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Pvp.Player opponent = enumerator.Current;
					if (!opponent.stageClear && !engagedFound)
					{
						this._AccountID = opponent.accountId;
						engagedFound = true;
						GameApp.Instance.SelfData.ExpeditionLevel = floor - 1;
					}
					floor++;
				}
			}
			if (!engagedFound)
			{
				GameApp.Instance.SelfData.ExpeditionLevel = 18;
			}
			// The page change waits 0.5 seconds and is called by name through Invoke.
			base.Invoke("AutoGotoExpeditionContingentPage", 0.5f);
		}
	}

	private void AutoGotoExpeditionContingentPage()
	{
		// LeaveType is reset so the next return follows the normal path. NeedGetexpeditionData
		// makes that return refetch from the server.
		Pvp.LeaveType = 0;
		this.NeedGetexpeditionData = true;
		CardButton.ShowBlood = true;
		this.manager.PushPage("ExpeditionContingentPage");
	}

	private void SetupOpponentItems()
	{
		if (this.opponents != null)
		{
			// Colliders are disabled here. OnTweenEnd turns them back on after MoveTower, or they
			// are turned back on below when every floor is cleared.
			foreach (BoxCollider floorCollider in this.PvpExpeditionManager.TowerFloorBoxColliders)
			{
				floorCollider.enabled = false;
			}
			Debug.Log("Tower Collider Disable", null);
			if (this.CardItemList.Count > 0)
			{
				for (int i = this.CardItemList.Count; i > 0; i--)
				{
					UnityEngine.Object.DestroyImmediate(this.CardItemList[i - 1]);
				}
				this.CardItemList.Clear();
			}
			// The label is capped at 18. For example, ExpeditionFloor 19 shows "18/18".
			int shownFloor = (PvpRankBattle.ExpeditionFloor() <= 18) ? PvpRankBattle.ExpeditionFloor() : 18;
			this.PvpExpeditionManager.Floor.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5070002) + shownFloor.ToString() + "/18";
			int solongPVP = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].SolongPVP;
			// Shows refreshes left out of the VIP allowance. For example, an allowance of 3 with 1
			// used shows "2/3".
			this.PvpExpeditionManager.RefreshCount.GetComponent<UILabel>().text = (solongPVP - GameApp.Instance.SelfData.dailyPvpCount[2]).ToString() + "/" + solongPVP.ToString();
			int floorIndex = 0;
			bool engagedFound = false;
			using (List<Pvp.Player>.Enumerator enumerator = this.opponents.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Pvp.Player opponent = enumerator.Current;
					// Written on every pass, so the label ends with the last opponent's name.
					this.PvpExpeditionManager.EneyPlayerName.GetComponent<UILabel>().text = opponent.name;
					this.PvpExpeditionManager.FloorCardButtonParent[floorIndex].transform.FindChild("Clear").gameObject.SetActive(opponent.stageClear);
					// Only the first uncleared opponent is the engaged floor; engagedFound stops later
					// uncleared floors from also being marked.
					if (!opponent.stageClear && !engagedFound)
					{
						this.PvpExpeditionManager.FloorCardButtonParent[floorIndex].transform.parent.FindChild("Engaged").gameObject.SetActive(true);
						this._AccountID = opponent.accountId;
						engagedFound = true;
						this.PvpExpeditionManager.FloorCardButtonParent[floorIndex].transform.parent.GetComponent<UICheckbox>().isChecked = true;
						// An existing selection is kept. SelectedFloor, EngagedFloor and
						// ExpeditionLevel are set only on the first build after a reset to -1.
						if (this.SelectedFloor == -1)
						{
							this.SelectedFloor = floorIndex + 1;
							this.EngagedFloor = this.SelectedFloor;
							GameApp.Instance.SelfData.ExpeditionLevel = this.EngagedFloor - 1;
							Debug.Log("EngagedFloor : " + this.EngagedFloor.ToString(), null);
						}
						if (floorIndex >= 0 && floorIndex <= 17)
						{
							// The flag is forced off so that MoveTower is not skipped while an
							// earlier tween is still running.
							this.IsTowerMoving = false;
							this.MoveTower(floorIndex + 1);
							Debug.Log("First Moveing Tower to " + this.EngagedFloor.ToString(), null);
						}
					}
					// The buy table is keyed 100000 + floor; floorIndex is 0-based here, hence 100001 +
					// floorIndex. A BuyCount of -1 means no purchase limit. While the buy button shows,
					// floor selection is turned off so the tap reaches the buy button.
					if (opponent.stageClear && CommonData.Instance.DeathPvpBuyTable.Data[100001 + floorIndex].DPVPSwitch == 1 && (opponent.countBuyBounus < CommonData.Instance.DeathPvpBuyTable.Data[100001 + floorIndex].BuyCount || CommonData.Instance.DeathPvpBuyTable.Data[100001 + floorIndex].BuyCount == -1))
					{
						this.PvpExpeditionManager.BuyButton[floorIndex].SetActive(true);
						this.PvpExpeditionManager.TowerFloorBoxColliders[floorIndex].gameObject.GetComponent<UICheckbox>().enabled = false;
						this.PvpExpeditionManager.TowerFloorBoxColliders[floorIndex].gameObject.GetComponent<UIButtonMessage>().enabled = false;
					}
					else
					{
						this.PvpExpeditionManager.BuyButton[floorIndex].SetActive(false);
						this.PvpExpeditionManager.TowerFloorBoxColliders[floorIndex].gameObject.GetComponent<UICheckbox>().enabled = true;
						this.PvpExpeditionManager.TowerFloorBoxColliders[floorIndex].gameObject.GetComponent<UIButtonMessage>().enabled = true;
					}
					// Seeds the purchase counts that ShowBounusInfo and BuyBounus rely on, keyed
					// by the 1-based floor.
					this.CountBuyBounusMap[floorIndex + 1] = opponent.countBuyBounus;
					floorIndex++;
				}
			}
			if (!engagedFound)
			{
				// Every floor is cleared, so there is no engaged floor and no MoveTower call to
				// turn the colliders back on.
				GameApp.Instance.SelfData.ExpeditionLevel = 18;
				foreach (BoxCollider floorCollider in this.PvpExpeditionManager.TowerFloorBoxColliders)
				{
					floorCollider.enabled = true;
				}
			}
			this.PvpExpeditionManager.CardButtonParent.GetComponent<UIGrid>().Reposition();
		}
	}

	private void OnDestroy()
	{
		// Drops the references and hands this object to MRelease.ClearAllObjectPoint.
		if (this.opponents != null)
		{
			this.opponents = null;
		}
		if (this.CExpeditionFloorInfo != null)
		{
			this.CExpeditionFloorInfo = null;
		}
		MRelease.ClearAllObjectPoint(this);
	}

	public void StartExpeditionBattle()
	{
		// LeaveType is set to 1 before the round starts. The loading box callback is parented to
		// this page's panel, and NeedGetexpeditionData makes the next Show refetch.
		Pvp.LeaveType = 1;
		Expedition.StartRound(this._AccountID, true, new Action<bool, string>(this.CheckBattle), delegate()
		{
			UILoadingBox.Show(this.PagePanel.gameObject, new Vector3(0f, 0f, -800f), 0.5f);
		});
		this.NeedGetexpeditionData = true;
	}

	private void CheckBattle(bool ok, string opponent = "opponent")
	{
		// Only failure is handled here: a message box is parented to the page panel.
		if (!ok)
		{
			UIMessageBoxInfo uIMessageBoxInfo = new UIMessageBoxInfo();
			uIMessageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
			uIMessageBoxInfo.infomation = MainUIGeneral.FormatString(5000265);
			uIMessageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(uIMessageBoxInfo, this.panel, new Action[]
			{
				null
			});
		}
	}
}
