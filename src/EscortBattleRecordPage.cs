/*
 * Page listing the escort battles fought against the player. Show pushes the top frame, creates
 * the panel on first use and rebuilds the title bar. If contents already exist, it only
 * reactivates them; otherwise it loads the contents prefab and requests the records. AddItem,
 * registered as the response listener, fills one scroll row per record. Tapping a row's card opens
 * the card info page and hides this panel until that page is left.
 */
using System;
using Game;
using UnityEngine;

public class EscortBattleRecordPage : UIPageManager.UIPage
{
	public GameObject panel;

	private GameObject contents;

	private GameObject anitop;

	private UIPageManager manager;

	private EscortPanelContents contentScr;

	private WidgetsCollector widgetsCollector;

	private Card card;

	private string AccountID = string.Empty;

	public override string Name => "EscortBattleRecordPage";

	public override UIPanel PagePanel => panel.GetComponent<UIPanel>();

	/// <summary>
	/// Both properties read WidgetsCollector entries 0 and 1, so they work only after SetContents
	/// has loaded the contents.
	/// </summary>
	private ScrollPanel scrollPanel => (widgetsCollector.collects[0] as GameObject).GetComponent<ScrollPanel>();

	private UILabel noMemberLabel => (widgetsCollector.collects[1] as GameObject).GetComponent<UILabel>();

	public override void Show(UIPageManager.UIPage p)
	{
		Main.Instance.topFrame.PushTopObj();
		GameApp.Instance.SelfData.IsClickBtn = false;
		if (panel == null)
		{
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = Name + "Panel";
			panel.AddComponent<UIPanel>().depth = 0;
		}
		SetupAniTop();
		// Existing contents are reused without a new server request.
		if (contents != null)
		{
			contents.SetActive(value: true);
			return;
		}
		// DayPassPage is pushed when a day has passed outside training, and the contents are still
		// built beneath it.
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			manager.PushPage("DayPassPage");
		}
		SetContents();
	}

	public override void Hide()
	{
		FakeHiding();
		UnityEngine.Object.Destroy(contents);
		UnityEngine.Object.Destroy(panel);
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	private void SetupAniTop()
	{
		if (anitop != null)
		{
			// The previous title bar is destroyed immediately, so repeated Show calls leave only
			// one bar.
			UnityEngine.Object.DestroyImmediate(anitop);
		}
		UIGeneralTopTitle uIGeneralTopTitle = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5067061), OnBackClicked, OnHomeClick);
		anitop = uIGeneralTopTitle.gameObject;
	}

	private void SetContents()
	{
		contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/EscortBattleRecordContents") as GameObject);
		contents.name = "EscortBattleRecordContents";
		contents.transform.localPosition = default(Vector3);
		widgetsCollector = contents.GetComponent<WidgetsCollector>();
		// The listener is set before the request so the response reaches AddItem. int.Parse throws
		// if the stored AccountID is not numeric.
		GameApp.Instance.MsgHandler.Listener.Onget_escort_challenge_record = AddItem;
		GameApp.Instance.MsgHandler.get_escort_challenge_record(int.Parse(GameApp.Instance.SelfData.AccountID));
	}

	private void AddItem(WebMsg msg)
	{
		get_escort_challenge_record get_escort_challenge_record = msg as get_escort_challenge_record;
		// A failed response adds no rows and no empty-list text.
		if (!get_escort_challenge_record._result)
		{
			return;
		}
		// Row i of _cardJTable is read alongside row i of _recordJTable, so the two tables must
		// line up.
		scrollPanel.init(get_escort_challenge_record._recordJTable.Count, Resources.Load("UILocal/Prefabs/EscortBattleRecordItem") as GameObject, UIScrollView.Movement.Vertical);
		for (int i = 0; i < get_escort_challenge_record._recordJTable.Count; i++)
		{
			EscortBattleRecordItem recordItem = scrollPanel.ScrollObjChild[i].GetComponent<EscortBattleRecordItem>();
			AccountID = get_escort_challenge_record._cardJTable.Get<string>(i, "AccountID");
			CardButton cardButton = NGUITools.AddChild(recordItem.IconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
			card = MainUIGeneral.GenerateDefaultCard(get_escort_challenge_record._cardJTable.Get<int>(i, "InfoID"));
			card.Level = get_escort_challenge_record._cardJTable.Get<int>(i, "Level");
			card.ID = get_escort_challenge_record._cardJTable.Get<string>(i, "CardID");
			card.SurpassTimes = get_escort_challenge_record._cardJTable.Get<int>(i, "SurpassTimes");
			cardButton.gameObject.transform.localScale = Vector3.one * 0.8f;
			SetCard(cardButton, card, get_escort_challenge_record._cardJTable.Get<int>(i, "AccountID"));
			recordItem.NameLabel.text = get_escort_challenge_record._recordJTable.Get<string>(i, "Name");
			// Damage share is Damage divided by MaxHP times 100, to two decimals; for example, 350
			// of 1000 shows 35.00%.
			recordItem.DamageRateValueLabel.text = (get_escort_challenge_record._recordJTable.Get<int>(i, "Damage") / (float)get_escort_challenge_record._recordJTable.Get<int>(i, "MaxHP") * 100f).ToString("0.00") + "%";
			DateTime dateTime = get_escort_challenge_record._recordJTable.Get<DateTime>(i, "BattleTime");
			// Picks the largest unit: days if at least one day has passed, otherwise hours if at
			// least one, otherwise minutes if at least one, otherwise "0" with a suffix. For
			// example, 26 hours shows 1 day and 90 minutes shows 1 hour. A battle time later than
			// now gives negative parts and falls through to "0".
			recordItem.BattleTimeLabel.text = CommonData.Instance.TranslatedString(5000226) + ((ServerTime.Now.DateTime - dateTime).Days > 0 ? CommonData.Instance.TranslatedString(5000816).Replace("<$t>", (ServerTime.Now.DateTime - dateTime).Days.ToString()) : ((ServerTime.Now.DateTime - dateTime).Hours > 0 ? CommonData.Instance.TranslatedString(5000817).Replace("<$t>", (ServerTime.Now.DateTime - dateTime).Hours.ToString()) : ((ServerTime.Now.DateTime - dateTime).Minutes <= 0) ? ("0" + CommonData.Instance.TranslatedString(5000412)) : CommonData.Instance.TranslatedString(5000818).Replace("<$t>", (ServerTime.Now.DateTime - dateTime).Minutes.ToString())));
			recordItem.PowerValueLabel.text = CommonData.Instance.TranslatedString(5000261) + get_escort_challenge_record._recordJTable.Get<string>(i, "power");
			recordItem.GetCoinValueLabel.text = get_escort_challenge_record._recordJTable.Get<int>(i, "TargetGetCoin").ToString();
			recordItem.DamageRateLabel.text = CommonData.Instance.TranslatedString(5067062);
			recordItem.GetCoinLabel.text = CommonData.Instance.TranslatedString(5067063);
		}
		// The "no records" text is set only when the server returns an empty table.
		if (get_escort_challenge_record._recordJTable.Count <= 0)
		{
			noMemberLabel.text = CommonData.Instance.TranslatedString(5067064);
		}
	}

	private void SetCard(CardButton cardBtn, Card card, int accountID)
	{
		if (cardBtn != null)
		{
			CardButton.Property property = new CardButton.Property();
			property.card = card;
			property.enableState = CardEnable.Normal;
			property.isUsing = false;
			property.sortType = SortType.Rank;
			property.isLockShow = false;
			property.accountID = accountID;
			cardBtn.ShowCardButton(property);
			cardBtn.EnableSurpassPoint(enable: false);
			// The existing click handlers are cleared after setup and replaced with
			// OnInfoCardClick, so a tap opens the opponent's card details.
			cardBtn.dontAddCardButtonEvent = true;
			UIButton uiButton = cardBtn.GetComponent<UIButton>();
			uiButton.onClick.Clear();
			EventDelegate.Add(uiButton.onClick, OnInfoCardClick);
		}
	}

	private void OnInfoCardClick()
	{
		// UIButton.current is the clicked button; its card and account are read back from the
		// CardButton on it.
		Card buttonCard = UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard;
		int accountID = (int)UIButton.current.gameObject.GetComponent<CardButton>().AccountID;
		UIPageManager.UIPage uIPage = Main.Instance.PageManager.PushPage("UICardInfoPage");
		uIPage.GetComponent<UICardInfoPage>().FriendCardInfo(accountID.ToString(), buttonCard);
		// The panel stays hidden until the info page raises its leave event.
		uIPage.GetComponent<UICardInfoPage>().OnCardInfoPageLeave += OnCardInfoLeave;
		panel.SetActive(value: false);
	}

	private void OnCardInfoLeave()
	{
		panel.SetActive(value: true);
	}

	private void OnBackClicked()
	{
		manager.PopPage();
	}

	private void OnHomeClick()
	{
		// Clears the stack down to index 0 and then pushes MainPage.
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}

	/// <summary>
	/// Removes the panel and the title bar.
	/// </summary>
	public void FakeHiding()
	{
		UnityEngine.Object.Destroy(panel);
		UnityEngine.Object.Destroy(anitop);
	}
}
