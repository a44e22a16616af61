/*
 * Shows a page that lists the quest-type activities now available on one scroll panel and the
 * quests of the selected activity on another, with a countdown to the selected activity's end.
 * Show builds the panel from a prefab once and resolves its widgets by index. SetActivityView then
 * fills activityList, and SetContentView fills questID and questList for chooseActivityOrder;
 * Refrash and ActivityBtnClick repeat these steps. The countdown works through Update: it starts
 * the DoReciprocal coroutine whenever m_reciprocal is set, and each run ticks once and sets the
 * flag again while m_refreshSecond stays non-negative. Hide stops the countdown, destroys the
 * panel and clears the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine;

public class ComplexActivityPage : UIPageManager.UIPage
{
	public delegate void QuestPushToBuy();

	private UIPageManager manager;

	private WidgetsCollector widgetCollector;

	private GameObject panel;

	private GameObject content;

	private GameObject aniTop;

	private TopFrame topframe;

	private GameObject ActivityScrollPanel;

	private GameObject ContentScrollPanel;

	private UILabel Title;

	private UILabel Countdown;

	private UILabel Info;

	private UILabel BigTitle;

	private UIButton CancelBtn;

	/// <summary>
	/// Index into activityList of the selected activity. Hide resets it to 0, so a rebuilt page
	/// opens on the first entry.
	/// </summary>
	private int chooseActivityOrder;

	/// <summary>
	/// Row count from the last SetActivityView. Loops over the activity rows use it as their bound.
	/// </summary>
	private int ActivityCount;

	private int ContentCount;

	/// <summary>
	/// Rebuilt by SetActivityView. Entry j always matches row j of the activity scroll panel.
	/// </summary>
	private List<Activity> activityList = new List<Activity>();

	/// <summary>
	/// Quest ids of the selected activity, copied from its m_Parameters.
	/// </summary>
	private List<int> questID = new List<int>();

	/// <summary>
	/// Entries of availableActivityQuest whose id is in questID, in step with the content rows, so
	/// row l shows questList[l].
	/// </summary>
	private List<Quest.QuestEntry> questList = new List<Quest.QuestEntry>();

	public ComplexActivityPage.QuestPushToBuy OnPushBuyMoney;

	public ComplexActivityPage.QuestPushToBuy OnRefrash;

	public ComplexActivityPage.QuestPushToBuy OnReciprocalDone;

	private bool m_typeReciprocal;

	/// <summary>
	/// Polled by Update: true means start one more one-second DoReciprocal tick.
	/// </summary>
	private bool m_reciprocal;

	/// <summary>
	/// Seconds left for the selected activity, as shown in Countdown.
	/// </summary>
	private long m_second;

	private static Action bto;

	/// <summary>
	/// Smallest remaining seconds among the listed activities. When it drops below zero the
	/// countdown stops and a time sync is requested.
	/// </summary>
	private long m_refreshSecond;

	private bool isActivityOpen;

	/// <summary>
	/// Card held between a long press and pushUICardInfoPage, which clears it again.
	/// </summary>
	private Card tmpCard;

	public override string Name
	{
		get
		{
			return "ComplexActivityPage";
		}
	}

	public override void Hide()
	{
		Main.Instance.isLongPress = false;
		topframe.infomodelcamera.enabled = false;
		topframe.modelCamera.enabled = true;
		// The coroutine is stopped and the flag cleared here so Update cannot restart a tick after
		// the panel is destroyed.
		StopCoroutine("DoReciprocal");
		m_reciprocal = false;
		chooseActivityOrder = 0;
		UnityEngine.Object.DestroyImmediate(panel);
		panel = null;
		CleanUp();
	}

	public override UIPanel PagePanel
	{
		get
		{
			return panel.GetComponent<UIPanel>();
		}
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	public override void Show(UIPageManager.UIPage p)
	{
		topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		topframe.PushTopObj();
		TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3((0f + (Main.Instance.GetGameeScreenSize().x / 2f - 888f)) - 17f, Main.Instance.GetGameeScreenSize().y / 2f + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
		TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2f + 120f, 0f));
		topframe.infomodelcamera.enabled = true;
		topframe.modelCamera.enabled = false;
		// A panel that is still alive is only reactivated. Otherwise the whole view is built anew,
		// with content scaled from 0.01 up to full size over 0.2 seconds.
		if (panel != null)
		{
			panel.SetActive(true);
		}
		else
		{
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = "ComplexActivityPanel";
			panel.AddComponent<UIPanel>();
			// PagePanel reads the UIPanel from panel, so it works only after the AddComponent call
			// above.
			PagePanel.depth = 6;
			content = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ComplexActivityContent") as GameObject);
			content.transform.localScale = Vector3.one * 0.01f;
			TweenScale.Begin(content, 0.2f, Vector3.one);
			NGUITools.AddChild(content).AddComponent<BlurObj>();
			content.GetComponent<UIPanel>().depth = PagePanel.depth;
			widgetCollector = content.GetComponent<WidgetsCollector>();
			// Must run before BigTitle and CancelBtn are used below, because it assigns them.
			MergewidgetCollector();
			BigTitle.text = CommonData.Instance.TranslatedString(5070050);
			SetCancelBtn();
			SetActivityView();
			SetContentView(chooseActivityOrder);
		}
		// Runs in both branches because FakeHiding and the card info path deactivate content
		// without destroying the panel.
		if ((bool)content)
		{
			content.SetActive(true);
		}
	}

	private void FakeHiding()
	{
		content.SetActive(false);
	}

	private void UnFakeHiding()
	{
		content.SetActive(true);
	}

	private void CleanUp()
	{
		activityList.Clear();
		questID.Clear();
		questList.Clear();
	}

	private void MergewidgetCollector()
	{
		// Widgets sit at fixed slots: 0 and 1 are the two scroll panels, 2 to 4 are labels, 5 is
		// the cancel button and 6 is the big title. If there is no collector, every field becomes
		// null.
		ActivityScrollPanel = ((!widgetCollector) ? null : (widgetCollector.collects[0] as GameObject));
		ContentScrollPanel = ((!widgetCollector) ? null : (widgetCollector.collects[1] as GameObject));
		Title = ((!widgetCollector) ? null : (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>());
		Countdown = ((!widgetCollector) ? null : (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>());
		Info = ((!widgetCollector) ? null : (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>());
		BigTitle = ((!widgetCollector) ? null : (widgetCollector.collects[6] as GameObject).GetComponent<UILabel>());
		CancelBtn = ((!widgetCollector) ? null : (widgetCollector.collects[5] as GameObject).GetComponent<UIButton>());
	}

	private void SetaniTop()
	{
		UIGeneralTopTitle uIGeneralTopTitle = null;
		string[] array = new string[0];
		string[] array2 = new string[0];
		List<EventDelegate.Callback> list = new List<EventDelegate.Callback>();
		uIGeneralTopTitle = UIGeneralTopTitle.ShowTop(content, CommonData.Instance.TranslatedString(5040201), BackBtnClick, GotoMainPage);
		uIGeneralTopTitle.gameObject.name = "Ani_Top";
		aniTop = uIGeneralTopTitle.gameObject;
	}

	private void SetCancelBtn()
	{
		CancelBtn.onClick.Clear();
		EventDelegate.Add(CancelBtn.onClick, BackBtnClick);
	}

	private void SetActivityView()
	{
		if (ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count > 0)
		{
			for (int i = 0; i < ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; i++)
			{
				if (ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i] != null)
				{
					UnityEngine.Object.DestroyImmediate(ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i]);
				}
			}
			ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Clear();
		}
		if (activityList.Count > 0)
		{
			activityList.Clear();
		}
		foreach (KeyValuePair<int, Activity> activity in GameApp.Instance.ActivityData.Activities)
		{
			// Only activities of type ActivityQuest that are available are listed.
			if (activity.Value.Type != ActivityType.ActivityQuest || !activity.Value.IsAvailable)
			{
				continue;
			}
			activityList.Add(activity.Value);
		}
		ActivityCount = activityList.Count;
		// init creates ActivityCount rows, so ScrollObjChild[j] lines up with activityList[j].
		ActivityScrollPanel.GetComponent<ScrollPanel>().init(ActivityCount, Resources.Load("UILocal/Prefabs/ComplexActivityItem") as GameObject, UIScrollView.Movement.Vertical, true, false);
		List<Quest.QuestEntry> availableActivityQuest = CommonData.Instance.QuestTable.availableActivityQuest;
		for (int j = 0; j < ActivityCount; j++)
		{
			// Rows without accessory info keep the prefab defaults and get no click handler. They
			// also add nothing to m_refreshSecond.
			if (activityList[j].Info.m_AccessoryInfo == null)
			{
				continue;
			}
			ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<ComplexActivityItem>().icon.mainTexture = Resources.Load("Texture/Icon/" + activityList[j].Info.m_AccessoryInfo.icon) as Texture;
			ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<ComplexActivityItem>().itemName.text = activityList[j].Info.m_AccessoryInfo.title;
			// An empty taget hides the special badge; any other text is shown on it.
			if (activityList[j].Info.m_AccessoryInfo.taget == string.Empty)
			{
				ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<ComplexActivityItem>().iconSpecial.SetActive(false);
			}
			else
			{
				ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<ComplexActivityItem>().iconSpecial.SetActive(true);
				ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<ComplexActivityItem>().itemAdLabel.text = activityList[j].Info.m_AccessoryInfo.taget;
			}
			if (!activityList[j].IsAvailable)
			{
				ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<ComplexActivityItem>().notOpenBoard.SetActive(true);
			}
			else
			{
				ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<ComplexActivityItem>().notOpenBoard.SetActive(false);
			}
			// The row's stater is enabled when any quest id of this activity matches a quest in
			// availableActivityQuest whose status is Complete.
			bool hasCompleteQuest = false;
			List<int> questIds = new List<int>();
			List<Quest.QuestEntry> list2 = new List<Quest.QuestEntry>();
			foreach (int m_Parameter in activityList[j].Info.m_Parameters)
			{
				questIds.Add(m_Parameter);
			}
			foreach (Quest.QuestEntry quest in availableActivityQuest)
			{
				for (int l = 0; l < questIds.Count; l++)
				{
					if (quest.id == questIds[l] && quest.status == Quest.Status.Complete)
					{
						hasCompleteQuest = true;
					}
				}
			}
			if (hasCompleteQuest)
			{
				ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<ComplexActivityItem>().stater.enabled = true;
			}
			else
			{
				ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<ComplexActivityItem>().stater.enabled = false;
			}
			// ActivityBtnClick finds out which row was clicked through UIButton.current.
			EventDelegate.Add(ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<UIButton>().onClick, ActivityBtnClick);
			// Activities end either at an absolute m_EndTime or at a daily m_EndHour. For example,
			// m_EndHour 22:00 at server time 21:30:15 gives 1785 seconds.
			if (!activityList[j].Info.IsWholeDay)
			{
				TimeSpan timeSpan = activityList[j].Info.m_EndTime - ServerTime.Now;
				// Keeps the minimum. A stored value of zero or less counts as unset and is
				// replaced, so the first activity always sets it.
				if (m_refreshSecond > (long)timeSpan.TotalSeconds || m_refreshSecond <= 0)
				{
					m_refreshSecond = (long)timeSpan.TotalSeconds;
				}
			}
			else
			{
				TimeSpan timeSpan2 = activityList[j].Info.m_EndHour - new TimeSpan(ServerTime.Now.Hour, ServerTime.Now.Minute, ServerTime.Now.Second);
				if (m_refreshSecond > (long)timeSpan2.TotalSeconds || m_refreshSecond <= 0)
				{
					m_refreshSecond = (long)timeSpan2.TotalSeconds;
				}
			}
		}
	}

	private void SetContentView(int activityOrder)
	{
		// Old content rows are destroyed, and the quest lists are cleared only when rows existed.
		if (ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count > 0)
		{
			for (int i = 0; i < ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; i++)
			{
				if (ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i] != null)
				{
					UnityEngine.Object.DestroyImmediate(ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i]);
				}
			}
			ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Clear();
			questID.Clear();
			questList.Clear();
		}
		for (int j = 0; j < ActivityCount; j++)
		{
			// The selected row gets its collider disabled so it cannot be clicked again, and its
			// sfx highlight is turned on. All other rows are reset.
			if (j == activityOrder)
			{
				ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<UIButton>().collider.enabled = false;
				ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<ComplexActivityItem>().sfx.enabled = true;
			}
			else
			{
				ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<UIButton>().collider.enabled = true;
				ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[j].GetComponent<ComplexActivityItem>().sfx.enabled = false;
			}
		}
		// An order out of range, such as on an empty list, leaves the title, info and countdown as
		// they were.
		if (activityOrder >= activityList.Count)
		{
			return;
		}
		if (activityList[activityOrder].Info.m_AccessoryInfo != null)
		{
			Title.text = activityList[activityOrder].Info.m_AccessoryInfo.title;
			Info.text = activityList[activityOrder].Info.m_AccessoryInfo.text;
		}
		// Restarts the countdown for the selected activity, using the same two deadline forms as
		// SetActivityView.
		if (!activityList[activityOrder].Info.IsWholeDay)
		{
			TimeSpan timeSpan = activityList[activityOrder].Info.m_EndTime - ServerTime.Now;
			setUpReciprocal((long)timeSpan.TotalSeconds);
		}
		else
		{
			TimeSpan timeSpan2 = activityList[activityOrder].Info.m_EndHour - new TimeSpan(ServerTime.Now.Hour, ServerTime.Now.Minute, ServerTime.Now.Second);
			setUpReciprocal((long)timeSpan2.TotalSeconds);
		}
		foreach (int m_Parameter in activityList[activityOrder].Info.m_Parameters)
		{
			questID.Add(m_Parameter);
		}
		List<Quest.QuestEntry> availableActivityQuest = CommonData.Instance.QuestTable.availableActivityQuest;
		// questList follows the order of availableActivityQuest, not m_Parameters. An id listed
		// twice in m_Parameters adds its entry twice.
		foreach (Quest.QuestEntry item in availableActivityQuest)
		{
			for (int k = 0; k < questID.Count; k++)
			{
				if (item.id == questID[k])
				{
					questList.Add(item);
				}
			}
		}
		ContentCount = questList.Count;
		ContentScrollPanel.GetComponent<ScrollPanel>().init(ContentCount, Resources.Load("UILocal/Prefabs/ComplexActivityContentItem") as GameObject, UIScrollView.Movement.Vertical, true, false);
		// Each row gets back references and the Refrash callback, so the row itself can ask the
		// page to rebuild.
		for (int l = 0; l < ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; l++)
		{
			ComplexActivityContentItem contentItem = ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[l].GetComponent<ComplexActivityContentItem>();
			if (null != contentItem)
			{
				contentItem.BackPage = base.gameObject;
				contentItem.BackPanel = content;
				contentItem.OnRefrash = Refrash;
				contentItem.ShowItem(questList[l].id, false);
				// Quests with the OwnGolds target get a different button label.
				if (CommonData.Instance.QuestTable[questList[l].id].targetType == Quest.Target.OwnGolds)
				{
					contentItem.BtnLabel.text = CommonData.Instance.TranslatedString(5040288);
				}
			}
		}
	}

	public void Refrash()
	{
		// Remembers the selected Activity object rather than its index, because the rebuild may
		// reorder or drop entries.
		Activity selected = (chooseActivityOrder < activityList.Count) ? activityList[chooseActivityOrder] : null;
		SetActivityView();
		// IndexOf returns -1 when the activity is gone, and Max clamps that to 0. If the selected
		// activity moved from index 2 to 1, the selection follows it to 1.
		chooseActivityOrder = Math.Max(0, activityList.IndexOf(selected));
		SetContentView(chooseActivityOrder);
	}

	private void ActivityBtnClick()
	{
		for (int i = 0; i < ActivityCount; i++)
		{
			// Linear search matching the clicked button's GameObject against each row.
			if (ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i] == UIButton.current.gameObject)
			{
				chooseActivityOrder = i;
				SetContentView(chooseActivityOrder);
			}
		}
	}

	private void pushUICardInfoPage()
	{
		if (tmpCard == null)
		{
			return;
		}
		// Cards of the default type open the card info page and hide content. Fragments, items and
		// equipment open a detail box whose close callback re-shows content. Other types show
		// nothing.
		if (tmpCard.Info.Type == default(CardType))
		{
			UICardInfoPage uICardInfoPage = manager.PushPage("UICardInfoPage") as UICardInfoPage;
			uICardInfoPage.AtlasCardInfo(tmpCard);
			content.SetActive(false);
		}
		else if (tmpCard.Info.Type == CardType.Fragment || tmpCard.Info.Type == CardType.Item || tmpCard.Info.Type == CardType.Equipment)
		{
			UIMessageBoxInfo uIMessageBoxInfo = new UIMessageBoxInfo();
			uIMessageBoxInfo.title = CommonData.Instance.TranslatedString(5110022);
			uIMessageBoxInfo.infomation = tmpCard.Info.Name;
			string introduction = null;
			introduction = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);
			UIMessageBox.ShowCardDetail(uIMessageBoxInfo, PagePanel, introduction, tmpCard.InfoID, delegate
			{
			}, backToGiftPage);
		}
		// Cleared in every case, so the next long press starts fresh.
		tmpCard = null;
	}

	private void backToGiftPage()
	{
		content.SetActive(true);
	}

	private void OnCardButtonLongPress(GameObject go)
	{
		CardButton cardButton = go.GetComponent<CardButton>();
		// Long presses on buttons without a card do nothing.
		if (cardButton.ButtonCard != null)
		{
			tmpCard = cardButton.ButtonCard;
			pushUICardInfoPage();
		}
	}

	private void GotoMainPage()
	{
		CleanUp();
		CourseManager.Instance.NextStepForSendMessage();
		// Tweens the top-bar buttons off screen. The page change waits 0.22 seconds, just past the
		// 0.2-second tweens.
		TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024f, 0f, 0f));
		TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3((0f - Main.Instance.GetGameeScreenSize().x) / 2f, 120f, -5f));
		TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120f, -5f));
		TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3((0f + (Main.Instance.GetGameeScreenSize().x / 2f - 888f)) - 17f, Main.Instance.GetGameeScreenSize().y / 2f + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
		TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2f + 120f, 0f));
		Invoke("LeaveToMainPage", 0.22f);
	}

	private void LeaveToMainPage()
	{
		// Pops every page down to the first, then pushes the main page.
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}

	private void BackBtnClick()
	{
		// The IsClickBtn flag blocks repeated clicks. Content shrinks over 0.25 seconds and
		// OnLeave runs at 0.3 seconds, after the shrink ends.
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			CourseManager.Instance.NextStepForSendMessage();
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			TweenScale.Begin(content, 0.25f, Vector3.zero);
			Invoke("OnLeave", 0.3f);
		}
	}

	private void OnLeave()
	{
		// Leaves like LeaveToMainPage, but clears the lists first.
		CleanUp();
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}

	private void OnQAInfoBtn()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			GameObject gameObject = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
			gameObject.GetComponent<PageQAInfo>().ShowInfo(507003);
			// Places the info panel 600 units toward the camera, in front of the page content.
			gameObject.transform.localPosition = Vector3.back * 600f;
		}
	}

	public void CoinBuy()
	{
		// Only content is hidden, while the panel and lists stay, so a later Show just reactivates
		// content.
		FakeHiding();
		manager.PushPage("StoreCoinSelectPage");
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (m_reciprocal)
		{
			// The coroutine is started by name so StopCoroutine("DoReciprocal") can stop it.
			// Clearing the flag allows one start per tick.
			StartCoroutine("DoReciprocal");
			m_reciprocal = false;
		}
	}

	private void setUpReciprocal(long totalSec)
	{
		// Shows the starting value at once and stops any running tick, so the next Update starts a
		// fresh one-second wait.
		m_second = totalSec;
		setReciprocal = m_second;
		m_reciprocal = true;
		StopCoroutine("DoReciprocal");
	}

	private IEnumerator DoReciprocal()
	{
		yield return new WaitForSeconds(1f);
		// Post-decrement: the value is shown before it drops. Starting from 10, setUpReciprocal
		// shows 10, the first tick shows 10 again, and the next tick shows 9.
		setReciprocal = m_second--;
		m_refreshSecond--;
		// The decision uses m_refreshSecond, the earliest end among all listed activities, not the
		// selected activity's m_second.
		if (m_refreshSecond >= 0)
		{
			m_reciprocal = true;
		}
		else
		{
			m_reciprocal = false;
		}
		// Once ticking stops, an online-time sync is requested if the daemon still exists, and its
		// reply shows the notice.
		if (!m_reciprocal && !CDaemon<SyncOnlineTimes>.destroyed)
		{
			CDaemon<SyncOnlineTimes>.Instance.doSyncTimes(delegate(WebMsg msg)
			{
				ReciprocalDone();
			});
		}
	}

	private void ReciprocalDone()
	{
		ReciprocalDone_self();
	}

	private void ReciprocalDone_self()
	{
		// Confirming the notice runs BackBtnClick and leaves the page.
		UIMessageBox.Show(new UIMessageBoxInfo
		{
			title = CommonData.Instance.TranslatedString(5000031),
			infomation = CommonData.Instance.TranslatedString(5066370),
			okString = CommonData.Instance.TranslatedString(5000014)
		}, panel, delegate
		{
			BackBtnClick();
		});
	}

	private long setReciprocal
	{
		// Write-only: sets Countdown to a translated prefix followed by the formatted seconds, and
		// does nothing when Countdown is null.
		set
		{
			if (null != Countdown)
			{
				Countdown.text = CommonData.Instance.TranslatedString(5070055) + CommonData.Instance.TimeFormat(value);
			}
		}
	}
}
