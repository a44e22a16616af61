/*
 * Shows a page that lists escort buff records, each row with a card, name, power, buff count and
 * time since the last update. Show creates the page panel once and rebuilds the top title bar on
 * every call. It then either reactivates existing contents or builds them and asks the server for
 * the record. The reply arrives in AddItem, which merges two tables keyed by account ID into
 * ItemInfo entries and fills one scroll row per entry. A card click opens the card-info page and
 * hides this page's panel until that page is left; Hide and FakeHiding destroy the panel and the
 * title bar.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

public class EscortBuffRecordPage : UIPageManager.UIPage
{
	public GameObject panel;
	/// <summary>
	/// Overwritten with each row's account ID while AddItem fills the list.
	/// </summary>
	string AccountID = string.Empty;
	GameObject contents;
	GameObject anitop;
	UIPageManager manager;
	EscortPanelContents contentScr;
	WidgetsCollector widgetsCollector;
	
	/// <summary>
	/// Reused for every row, so after AddItem it holds the last row's card.
	/// </summary>
	Card card;
	
	public override string Name
	{
		get
		{
			return "EscortBuffRecordPage";
		}	
	}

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
		
		// The title bar is rebuilt on every Show because Hide and FakeHiding destroy it.
		SetupAniTop();
		
		if (contents != null)
		{
			contents.SetActive(true);
		}
		else
		{
			// The day-pass page is pushed only when the contents are first built, and only outside
			// training.
			if (DayPassPage.DayPast && !CourseManager.IsTraining)
				manager.PushPage("DayPassPage");
			
			SetContents();
		}
	}
	
	public override void Hide ()
	{
		FakeHiding();
		// The contents are a child of the panel, so destroying the panel would remove them as
		// well; both are destroyed here explicitly.
		GameObject.Destroy(contents);
		GameObject.Destroy(panel);
	}
	
	public override UIPanel PagePanel
	{
		get 
		{
			return panel.GetComponent<UIPanel>();
		}
	}

	public override void Initialize (UIPageManager manager)
	{
		this.manager = manager;
	}
	
	/// <summary>
	/// Reads slot 0 of the contents prefab's WidgetsCollector, so it works only after SetContents
	/// has created the contents.
	/// </summary>
	ScrollPanel scrollPanel
	{
		get
		{
			return (widgetsCollector.collects[0] as GameObject).GetComponent<ScrollPanel>();
		}
	}
	
	/// <summary>
	/// Slot 1 of the same collector; AddItem writes the empty-list text to it.
	/// </summary>
	UILabel noMemberLabel
	{
		get
		{
			return (widgetsCollector.collects[1] as GameObject).GetComponent<UILabel>();
		}
	}
	
	/// <summary>
	/// Merged view of one account: accountID, updateTime and buffCount come from the record table,
	/// and the card and name fields come from the player table.
	/// </summary>
	class ItemInfo
	{
		public int accountID;
		public int infoID;
		public int cardLevel;
		public string cardID = string.Empty;
		public int surpassTime;
		public string name = string.Empty;
		public int power;
		
		public DateTime updateTime;
		public int buffCount;
	}
	
	void SetupAniTop()
	{
		if (anitop != null)
			GameObject.DestroyImmediate(anitop);
		
		UIGeneralTopTitle top = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5067218), OnBackClicked, OnHomeClick);
		anitop = top.gameObject;
	}
	
	void SetContents()
	{
		contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/EscortBattleRecordContents") as GameObject);
		contents.name = "EscortBattleRecordContents";
		contents.transform.localPosition = Vector3.zero;	
		widgetsCollector = contents.GetComponent<WidgetsCollector>();
		
		// The listener is set before the request so that the reply reaches AddItem.
		GameApp.Instance.MsgHandler.Listener.Onget_escort_buff_record = AddItem;
		GameApp.Instance.MsgHandler.get_escort_buff_record();
	}
	
	void AddItem(WebMsg msg)
	{
		get_escort_buff_record GEBR = msg as get_escort_buff_record;
		if(GEBR._result)
		{
			// The row count comes from the player table, while the entries are created from the
			// record table, so both tables must list the same accounts.
			scrollPanel.init(GEBR._playerNameCardTable.Count, Resources.Load("UILocal/Prefabs/EscortBattleRecordItem") as GameObject, UIScrollView.Movement.Vertical, true, false);
		
			Dictionary<int, ItemInfo> infoRecordList = new Dictionary<int, ItemInfo>();
			// Dictionary.Add throws on a repeated key, so each AccountID may appear only once in
			// the record table.
			for (int j = 0 ;j < GEBR._recordJTable.Count ;j ++)
			{
				int key = GEBR._recordJTable.Get<int>(j, "AccountID");
				infoRecordList.Add(key, new ItemInfo());
				infoRecordList[key].accountID = key;
				infoRecordList[key].updateTime = GEBR._recordJTable.Get<DateTime>(j, "UpdateTime");
				infoRecordList[key].buffCount = GEBR._recordJTable.Get<int>(j, "BuffCount");
			}

			for (int i = 0; i < GEBR._playerNameCardTable.Count; i++)
			{
				int key = GEBR._playerNameCardTable.Get<int>(i, "AccountID");
				infoRecordList[key].infoID = GEBR._playerNameCardTable.Get<int>(i, "InfoID");
				infoRecordList[key].cardLevel = GEBR._playerNameCardTable.Get<int>(i, "CardLevel");
				infoRecordList[key].cardID = GEBR._playerNameCardTable.Get<string>(i, "CardID");
				infoRecordList[key].surpassTime = GEBR._playerNameCardTable.Get<int>(i, "SurpassTimes");
				infoRecordList[key].name = GEBR._playerNameCardTable.Get<string>(i, "Name");
				infoRecordList[key].power = GEBR._playerNameCardTable.Get<int>(i, "power");
			}

			// Rows are filled in the order of the dictionary's key list, so row i shows the i-th
			// key.
			List<int> key2 = new List<int>(infoRecordList.Keys);
			for (int i = 0; i < key2.Count; i++)
			{
				EscortBattleRecordItem managerItem = scrollPanel.ScrollObjChild[i].GetComponent<EscortBattleRecordItem>();
				AccountID = infoRecordList[key2[i]].accountID.ToString();
				
				//加卡display
				CardButton cardBtn = NGUITools.AddChild(managerItem.IconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
				card = MainUIGeneral.GenerateDefaultCard(infoRecordList[key2[i]].infoID, false);
				card.Level = infoRecordList[key2[i]].cardLevel;
				card.ID = infoRecordList[key2[i]].cardID;
				card.SurpassTimes = infoRecordList[key2[i]].surpassTime;
				// Row cards are drawn at 80% scale.
				cardBtn.gameObject.transform.localScale = Vector3.one * 0.8f;				
				SetCard(cardBtn, card, infoRecordList[key2[i]].accountID);
				managerItem.NameLabel.text = infoRecordList[key2[i]].name;
				managerItem.DamageRateValueLabel.text = string.Empty;
				
				DateTime time = infoRecordList[key2[i]].updateTime;
				// Elapsed time uses the largest whole unit: 2 days 5 hours gives the days text
				// with 2, and 3 hours 10 minutes gives the hours text with 3. Anything under a
				// minute, or a time ahead of server time, gives the minutes text with 0.
				managerItem.BattleTimeLabel.text = CommonData.Instance.TranslatedString(5067226) + (((ServerTime.Now.DateTime - time).Days > 0) ? CommonData.Instance.TranslatedString(5000816).Replace("<$t>", (ServerTime.Now.DateTime - time).Days.ToString()) : (((ServerTime.Now.DateTime - time).Hours > 0) ? CommonData.Instance.TranslatedString(5000817).Replace("<$t>", (ServerTime.Now.DateTime - time).Hours.ToString()) : (((ServerTime.Now.DateTime - time).Minutes > 0 ? CommonData.Instance.TranslatedString(5000818).Replace("<$t>", (ServerTime.Now.DateTime - time).Minutes.ToString()) : CommonData.Instance.TranslatedString(5000818).Replace("<$t>", "0")))));

				managerItem.PowerValueLabel.text = CommonData.Instance.TranslatedString(5000261) + infoRecordList[key2[i]].power;
				
				managerItem.GetCoinValueLabel.text = string.Empty;
				managerItem.DamageRateLabel.text = CommonData.Instance.TranslatedString(5067219);
				managerItem.GetCoinLabel.text = CommonData.Instance.TranslatedString(5067222).Replace("<$t>", infoRecordList[key2[i]].buffCount.ToString());
				managerItem.CoinIcon.SetActive(false);
				managerItem.HPIcon.SetActive(false);
			}
			
			// The empty-list text depends on the record table, not on the player table.
			if(GEBR._recordJTable.Count <=0)
			{
				noMemberLabel.text = CommonData.Instance.TranslatedString(5067225);
			}
		}
	}
	
	/// <summary>
	/// Stores the account ID in the button's property, so the shared OnInfoCardClick can read it
	/// back from whichever button was clicked.
	/// </summary>
	void SetCard(CardButton cardBtn, Card card, int accountID)
	{
		if (cardBtn != null)
		{
			CardButton.Property prop = new CardButton.Property();
			prop.card = card;
			prop.enableState = CardEnable.Normal;
			prop.isUsing = false;
			prop.sortType = SortType.Rank;
			prop.accountID = accountID;
			prop.isLockShow = false;
			cardBtn.ShowCardButton(prop);
			cardBtn.EnableSurpassPoint(false);
			cardBtn.dontAddCardButtonEvent = true;
			UIButton btn = cardBtn.GetComponent<UIButton>();
			btn.onClick.Clear();
			EventDelegate.Add(btn.onClick, OnInfoCardClick);
		}
	}
	
	void OnInfoCardClick()
	{
		//Selected card.
		Card card = UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard;
		int AccountID = (int)UIButton.current.gameObject.GetComponent<CardButton>().AccountID;
		
		UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("UICardInfoPage");
		
		page.GetComponent<UICardInfoPage>().FriendCardInfo(AccountID.ToString(), card);
		page.GetComponent<UICardInfoPage>().OnCardInfoPageLeave += OnCardInfoLeave;
		// The panel stays hidden until the card-info page raises its leave event.
		panel.SetActive(false);
	}
	
	void OnCardInfoLeave()
	{
		panel.SetActive(true);
	}
	
	void OnBackClicked()
	{
		manager.PopPage();
	}
	
	void OnHomeClick()
	{
		// Clears the page stack down to index 0, then pushes the main page.
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}

	/// <summary>
	/// Destroys only the panel and the title bar; the contents go with the panel because they are
	/// its child.
	/// </summary>
	public void FakeHiding()
	{
		GameObject.Destroy(panel);
		GameObject.Destroy(anitop);
	}
}
