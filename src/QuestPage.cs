/*
 * Runs a quest or achievement list page under a UI page manager. Show builds a panel and a
 * contents prefab, and AddQuestList creates one item per available entry while recording which
 * entries are complete. The get-all button drives two linked chains. GetQuestAll claims completed
 * IDs one request at a time and queues each success in BackQuestID. ShowQuestReward shows one
 * reward box per queued ID, then moves on to a level-up effect, a VIP level-up effect or a rebuild
 * of the list. startLV and beforeVipLv are captured on each button click and serve as the baseline
 * for those level checks. QuestBox holds the created items; several leave and refresh paths
 * destroy it and set it to null, and AddQuestList rebuilds it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Game;

public class QuestPage : UIPageManager.UIPage
{
	public AnimationClip[] contentsAni;
	/// <summary>
	/// panel is the UIPanel root, created once per Show/Hide cycle. fix is the holder whose
	/// presence means the contents are already built. contents is the scaled prefab instance that
	/// every tween acts on.
	/// </summary>
	private GameObject panel;
	private GameObject fix;
	private GameObject contents;
	
	private UIPageManager manager;
	private TopFrame topframe;
	
	private WidgetsCollector widgetCollector;
	
	/// <summary>
	/// 0 reads the daily quest list and allows get-all. 1 reads achievements and keeps get-all
	/// hidden. Any other value leaves the list empty.
	/// </summary>
	public int QuestType;
	
	/// <summary>
	/// Rebuilt on every AddQuestList. GetQuestAll consumes it from the front.
	/// </summary>
	public List<int> CompleteIDs;
	/// <summary>
	/// IDs whose claim succeeded but whose reward box has not been shown yet. A new list is created
	/// on each get-all click.
	/// </summary>
	public List<int> BackQuestID;
	private List<GameObject> QuestBox;
	private string pagrName;
	/// <summary>
	/// True while the reward display chain is running, so a later successful claim does not start
	/// the chain a second time.
	/// </summary>
	private bool IsGetOK = false;
	/// <summary>
	/// Number of reward boxes still to show. It starts at the completed count, drops by one per box
	/// shown, and is cut to the queued count when a claim fails.
	/// </summary>
	public int QuestAmount = 0;
	public Dictionary<int,int> RewardAmount = new Dictionary<int, int>();
	
	/// <summary>
	/// Delays in seconds, passed to Invoke for the level-up effect timeline.
	/// </summary>
	float lvUpEnableClickTime = 1f;
	float lvUpLabelSoundDelay = 0f;
	float lvUpSoundDelay = 0.2f;
	float lvUpStayTime = 2.1f;
	
	GameObject _lvUpSFX;
	UIMessageBox _msgBox;
	string catagory = "BattleResult";
	
	/// <summary>
	/// Level and VIP level read on the last button click. ShowQuestReward and ShowOpenMesage
	/// compare current values against them.
	/// </summary>
	int startLV = 0;
	int beforeVipLv = 0;
	
	/// <summary>
	/// Evaluated when the component instance is created, so the translation table is read at that
	/// point. GenerateLVUpString uses indices 1 to 3 and replaces their "&lt;$t&gt;" placeholder
	/// with the new value.
	/// </summary>
	string[] lvUpInfoStr = new string[] {
		CommonData.Instance.TranslatedString(5040128),
		CommonData.Instance.TranslatedString(5000055),
		CommonData.Instance.TranslatedString(5000054),
		CommonData.Instance.TranslatedString(5000056)
	};
	
	private string lvUpBtnName { get { return @"LVUp"; } }
	private string lvUpMsgBoxName { get { return @"LVUpMsg"; } }
	private string lvUpSFX { get { return @"UILocal/SFX/rank_up_in"; } }
	private string lvUpSound { get { return MainUIGeneral.SoundQuest; } }
	private string lvUpLabelSound { get { return @"Sound/UI/UI_lv_up"; } }
	
	private string staminaRecoverStr = MainUIGeneral.FormatString(5000057);
	
	ABAssetModel assetModel;
	private string viplvUpSFX { get { return @"UILocal/SFX/VIP_up_in"; } }
	GameObject _vipUpSFX;
	
	/// <summary>
	/// Holds the long-pressed card until pushUICardInfoPage uses it, and is cleared there.
	/// </summary>
	Card tmpCard;
	
	
	public override string Name{
		get{
			return "QuestPage";
		}
	}
	
	/// <summary>
	/// Valid only between Show and Hide, because Hide sets panel to null.
	/// </summary>
	public override UIPanel PagePanel {
		get{
			return panel.GetComponent<UIPanel>();
		}
	}
	
	
	/// <summary>
	/// If fix still exists, the built contents are reactivated and tweened back to full scale
	/// without a rebuild. A fix destroyed by a leave method compares equal to null under Unity's
	/// overloaded equality, so that case falls through to a full rebuild.
	/// </summary>
	public override void Show (UIPageManager.UIPage topPage) 
	{
		IsGetOK = false;
		Main.Instance.topFrame.PushTopObj();
		if(panel == null)
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.transform.localPosition = new Vector3(0,0,-100);
			panel.name = "QuestPagePanel";
			panel.AddComponent<UIPanel>();
		}
		
		if(fix != null)
		{
			fix.SetActive(true);
			TweenScale.Begin(contents, 0.3f, Vector3.one);
			return;
		}
		
		// The info model camera stays on while this page is shown and the normal model camera is
		// off; Hide swaps them back.
		topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		topframe.infomodelcamera.enabled = true;
		topframe.modelCamera.enabled = false;
		
		fix = NGUITools.AddChild(panel);
		widgetCollector = NGUITools.AddChild(fix,Resources.Load("UILocal/Prefabs/QuestContents") as GameObject).GetComponent<WidgetsCollector>();
		widgetCollector.gameObject.transform.localPosition = new Vector3(0,40,0);
		contents = widgetCollector.gameObject;
		// This position overrides the one set just above. The contents start at 1% scale and grow
		// to full size over 0.2 s.
		contents.transform.localPosition = new Vector3(0,15,-720);
		contents.transform.localScale = Vector3.one * 0.01f;
		TweenScale.Begin(contents, 0.2f, Vector3.one);
		if(QuestType == 0)
		{
			Title.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040124);
		}
		else
		{
			Title.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040125);
			// A record is sent only while a course step is active, meaning CourseManager.Step is
			// non-empty.
			if (CourseManager.Step != string.Empty)
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl,UIButtonRecordTable.buttonName.enterNewbieStep_16,true);
			}
		}
		SetupBtn(BackBtn,"QuestBack");
		// Get-all starts hidden in both branches. AddQuestList shows it only for type 0 when at
		// least one entry is complete.
		if (QuestType == 1)
		{
			GetAllbtn.SetActive(false);
		}
		else
		{
			SetupBtn(GetAllbtn,"GetAll");
			GetAllbtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000830);
			GetAllbtn.SetActive(false);
		}
		
		AddQuestList();
	}
	
	/// <summary>
	/// The widget accessors read fixed indices of the prefab's collects array: 0 back, 1 title, 2
	/// item parent with the UIGrid, 3 drag panel, 4 get-all. Each returns null until Show has
	/// created the collector.
	/// </summary>
	private GameObject BackBtn
	{
		get
		{
			if (widgetCollector != null)
				return widgetCollector.collects[0] as GameObject;
			else
				return null;
		}
	}
	private GameObject Title
	{
		get
		{
			if (widgetCollector != null)
				return widgetCollector.collects[1] as GameObject;
			else
				return null;
		}
	}
	private GameObject Guid
	{
		get
		{
			if(widgetCollector != null)
				return widgetCollector.collects[2] as GameObject;
			else
				return null;
		}
	}
	
	private GameObject DragPanel
	{
		get
		{
			if(widgetCollector != null)
				return widgetCollector.collects[3] as GameObject;
			else
				return null;
		}
	}
	
	private GameObject GetAllbtn
	{
		get
		{
			if(widgetCollector != null)
				return widgetCollector.collects[4] as GameObject;
			else
				return null;
		}
	}

    /// <summary>
    /// Clicks reach OnBtnClicked by message name, so renaming that method silently breaks every
    /// button set up here.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundCancel);
        MainUIGeneral.AddCourseButton(button, "QuestPage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
	
	/// <summary>
	/// Status is read from QuestTable by id, not from the entry, and matching ids go into
	/// CompleteIDs. Example: entries 5, 8 and 9 with 8 and 9 complete give CompleteIDs [8, 9] and
	/// QuestAmount 2.
	/// </summary>
	void AddQuestList() {
		List<Quest.QuestEntry> list = new List<Quest.QuestEntry>();
		CompleteIDs = new List<int>();
		if(QuestType == 0) {
			list = CommonData.Instance.QuestTable.availableQuests;
		} else if(QuestType == 1) {
			list = CommonData.Instance.QuestTable.availableAchievements;
		}
		
		// Removes the next-day gift entry from whatever list the table returned, before any items
		// are created.
		CheckQuest(list);
		
		QuestBox = new List<GameObject>();
		var zero = new Vector3(0,0,-1);
		
		var prefab = Resources.Load("UILocal/Prefabs/QuestItem");
		
		for(var i=0; i<list.Count; i++) {
			if(CommonData.Instance.QuestTable [list[i].id].status == Quest.Status.Complete) {
				CompleteIDs.Add(list[i].id);
			}
			QuestBox.Add(NGUITools.AddChild(Guid.gameObject, prefab as GameObject));
			// Items only become drag-scrollable when no course step is active.
			if (CourseManager.Step == string.Empty)
			{
				QuestBox [i].AddComponent<UIDragScrollView>();
			}
			QuestBox [i].transform.localScale = Vector3.one;
			// Every item starts at the same local position. Reposition later lays them out through
			// the grid.
			QuestBox [i].transform.localPosition = zero;
			QuestBox [i].GetComponent<QuestItem>().QuestPage = gameObject;
			QuestBox [i].GetComponent<QuestItem>().QuestPanel = panel;
			QuestBox [i].GetComponent<QuestItem>().ShowQuestItem(list[i].id);
			// The item callbacks route store visits, navigation and refreshes back to this page.
			QuestBox[i].GetComponent<QuestItem>().OnPushFunction = PushFunction;
			QuestBox[i].GetComponent<QuestItem>().OnPushBuyMoney = EnterStoreBuyMoneyPage;
			QuestBox[i].GetComponent<QuestItem>().OnPushBuyStrength = EnterStoreBuyStrengthPage;
			QuestBox[i].GetComponent<QuestItem>().OnRefrash = Refrash;
			QuestBox[i].GetComponent<QuestItem>().OnCallFBFriendCallBack = OnCallFBFriend;
		}
		QuestAmount = CompleteIDs.Count;
		if(QuestAmount > 0 && QuestType == 0)
		{
			GetAllbtn.SetActive(true);
		}
		else
		{
			GetAllbtn.SetActive(false);
		}
	}
	
	/// <summary>
	/// The branches run in priority order: queued box, waiting for a claim, level-up, VIP level-up,
	/// and finally rebuild. Example: 2 complete. The first claim queues an id and shows its box,
	/// leaving QuestAmount at 1. Once both are shown, QuestAmount is 0 and the queue is empty, so
	/// the level comparisons decide the next step.
	/// </summary>
	public void ShowQuestReward()
	{
		if(BackQuestID.Count > 0)
		{
			QuestMessageBox.QuestMessageToAll(PagePanel.GetComponent<UIPanel>(), BackQuestID[0], gameObject, true);
			BackQuestID.Remove(BackQuestID[0]);
			QuestAmount --;
		}
		else if(QuestAmount > 0)
		{
			// Reached when QuestAmount is still above zero but no ID is queued yet because the
			// server reply has not arrived; the next successful claim starts the chain again.
			IsGetOK = false;
		}
		else if(Game.GameApp.Instance.SelfData.Level > startLV)
		{
			DisplayLVUpSFX(startLV);
		}
		else if(Game.GameApp.Instance.SelfData.vipLevel > beforeVipLv) {
			StartLVUpSFXLoading();
		}
		else
		{
			GetReward(false);
			
			Refrash();
			AddQuest();
		}
	}
	
	/// <summary>
	/// Only one request is in flight at a time, because the recursion happens inside the callback.
	/// That is why CompleteIDs[0] still names the claimed quest when the reply arrives. Each
	/// success shrinks the contents and plays a sound. The chain stops when CompleteIDs is empty.
	/// </summary>
	public void GetQuestAll()
	{
		if (CompleteIDs.Count > 0)
		{
			MessageHandler.GetQuestReward(CompleteIDs[0], delegate(bool ok, string msg) {
				if (ok)
				{
					BackQuestID.Add(CompleteIDs[0]);
					if (!IsGetOK)
					{
						ShowQuestReward();
						IsGetOK = true;
					}
					CourseManager.Instance.NextStepForSendMessage();
					CompleteIDs.Remove(CompleteIDs[0]);
					GetReward(true);
                    GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
					GetQuestAll();
				}else{
					var box = new UIMessageBoxInfo();
					box.title = CommonData.Instance.TranslatedString(5000031);
					box.infomation = CommonData.Instance.TranslatedString(5040126);
					box.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(box, PagePanel.GetComponent<UIPanel>(), (System.Action)null);
					// Lowering QuestAmount to the number already queued lets the display chain end
					// after those boxes. If the chain has not started yet, it is started here so
					// the level-up and refresh steps still run.
					QuestAmount = BackQuestID.Count;
					if (!IsGetOK)
						ShowQuestReward();
					return;
				}
			});
		}
	}
	
	/// <summary>
	/// The break is needed because List enumeration throws on the next step once the list has been
	/// modified. Only the first matching entry is removed.
	/// </summary>
	private void CheckQuest(List<Quest.QuestEntry> questList) {
		foreach(var quest in questList) {
			if(quest.id == CommonData.Instance.GameSettings.NextDayGift) {
				questList.Remove(quest);
				break;
			}
		}
	}
	
	/// <summary>
	/// The 0.35 s Invoke outlasts the 0.3 s shrink tween, so LeavePush destroys the contents only
	/// after they have disappeared.
	/// </summary>
	private void PushFunction(string page) {

		TweenScale.Begin(contents, 0.3f, Vector3.zero);
		pagrName = page;
		Invoke("LeavePush",0.35f);
	}
	
	/// <summary>
	/// true shrinks the contents to zero, and false tweens them back to full size.
	/// </summary>
	public void GetReward(bool isGet)
	{
		if(isGet)
			TweenScale.Begin(contents, 0.3f, Vector3.zero);
		else
			TweenScale.Begin(contents, 0.3f, Vector3.one);
	}
	
	/// <summary>
	/// Also refreshes the top frame. It tolerates a null QuestBox, and AddQuest rebuilds the list
	/// afterwards.
	/// </summary>
	public void Refrash()
	{
		Main.Instance.topFrame.Refresh();
		if(QuestBox != null)
		{
			for(var i=0;i< QuestBox.Count; i ++)
			{
				Destroy(QuestBox[i]);
			}
			QuestBox.Clear();
			QuestBox = null;
		}
	}
	
	public void OnCallFBFriend()
	{
		Refrash();
		AddQuest();
	}
	
	
	/// <summary>
	/// Destroy takes effect at the end of the frame. Repositioning one frame later means the grid
	/// no longer counts the old items.
	/// </summary>
	public void AddQuest()
	{
		AddQuestList();
		CDaemon.CallAfterOneFrame(() => {
			Reposition();
		});
	}
	
	/// <summary>
	/// The baselines are captured before any claim, so rewards that raise the level show up against
	/// them. For the back button, onFinished is cleared first so handlers left from earlier tweens
	/// on the same component do not also run.
	/// </summary>
	void OnBtnClicked(GameObject src) {
		startLV = Game.GameApp.Instance.SelfData.Level;
		beforeVipLv = Game.GameApp.Instance.SelfData.vipLevel;
		if(src == GetAllbtn)
		{
			BackQuestID = new List<int>();
			IsGetOK = false;
			GetQuestAll();
		}
		else
		{
			if (CourseManager.Step != string.Empty)
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl,UIButtonRecordTable.buttonName.enterNewbieStep_19,true);
			}
			CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
			TweenScale.Begin(contents, 0.2f, Vector3.zero);
			var tween = contents.GetComponent<TweenScale>();
			tween.onFinished.Clear();
			EventDelegate.Add(tween.onFinished, LeavePage);
		}
	}
	
	/// <summary>
	/// The leave methods destroy the holder and drop the item list, then push or pop pages through
	/// the manager.
	/// </summary>
	void LeavePush() {
		Destroy(fix);
		QuestBox.Clear();
		QuestBox = null;
		manager.PushPage(pagrName);
	}
	
	void LeavePage() {
		Destroy(fix);
		QuestBox.Clear();
		QuestBox = null;
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}
	

	
	void GoToStoreCoinPage() {
		TweenScale.Begin(contents, 0.3f, Vector3.zero);
		Invoke("StoreCoinPage",0.35f);
	}
	
	void StoreCoinPage() {
		Destroy(fix);
		QuestBox.Clear();
		QuestBox = null;
		manager.PushPage("StoreCoinSelectPage");
	}
	
	/// <summary>
	/// A general card pushes the card info page. Fragment, item and equipment cards show a detail
	/// box whose second callback reactivates fix. The contents are hidden before either path runs.
	/// </summary>
	private void pushUICardInfoPage()
	{
		if (tmpCard == null)
			return;
		
		fix.SetActive(false);
		if (tmpCard.Info.Type == CardType.General)
		{
			UICardInfoPage newPage = manager.PushPage("UICardInfoPage") as UICardInfoPage;
			newPage.AtlasCardInfo(tmpCard,false,false);
		}
		else if (tmpCard.Info.Type == CardType.Fragment ||  tmpCard.Info.Type == CardType.Item || tmpCard.Info.Type == CardType.Equipment)
		{
			UIMessageBoxInfo box = new UIMessageBoxInfo();
			box.title = CommonData.Instance.TranslatedString(5110022);
			box.infomation = tmpCard.Info.Name;
			string intro = null;
			intro = CommonData.Instance.TranslatedString( CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);
			
			UIMessageBox.ShowCardDetail(box,PagePanel, intro, tmpCard.InfoID,()=>
			                {
				
			},()=>
			                {
				this.backToGiftPage();
			}
			                );
		}
		tmpCard = null;
	}
	
	private void backToGiftPage()
	{
		fix.SetActive(true);
	}
	
	private void OnCardButtonLongPress(GameObject go)
	{
		var button = go.GetComponent<CardButton>();
		if (button.ButtonCard != null)
		{
			tmpCard = button.ButtonCard;
			pushUICardInfoPage();
		}
	}
	// Update is called once per frame
	void Update () 
	{	
	}
	
	/// <summary>
	/// Nulling panel, fix and contents makes the next Show build everything again.
	/// </summary>
	public override void Hide ()
	{
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Quest);
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.DailyQuest);
		topframe.infomodelcamera.enabled = false;
		topframe.modelCamera.enabled = true;
		
		GameObject.Destroy(panel);
		panel = null;
		fix = null;
		contents = null;
		
	}
	
	public override void Initialize (UIPageManager manager)
	{
		this.manager = manager;
	}
	
	
	/// <summary>
	/// The page is hidden while the top frame's buy-money dialog is open. BuyMoneyBack shows it
	/// again, rebuilds the items and repositions them after 0.2 s.
	/// </summary>
	public void EnterStoreBuyMoneyPage()
	{
		panel.SetActive(false);
   		Main.Instance.topFrame.BuyMoneyMessage(new EventDelegate.Callback(BuyMoneyBack));
	}
	
	void BuyMoneyBack()
	{
		panel.SetActive(true);
		for(var i=0;i< QuestBox.Count; i ++)
		{
			Destroy(QuestBox[i]);
		}
		QuestBox.Clear();
		QuestBox = null;
		AddQuestList();
		Invoke("Reposition",0.2f);
	}
	
	/// <summary>
	/// The price comes from MoreNumTable at today's purchase count plus 1. Example: with 2 bought
	/// today it reads index 3, and the text shows "2/max". moneyDataCount stays 0 if no price row
	/// exists.
	/// </summary>
	public void EnterStoreBuyStrengthPage()
	{
		UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage,UIButtonRecordTable.buttonName.enterBuystrength,false);
		NormalShop normalShopData = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyStamina);
		int normalShopDataCount = PlayerData.Instance.dailyPurchaseCount[normalShopData.ID];
		int purchaseMaxAmunt = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxStaminaPurchase;
		int amount = normalShopData.Amount;
		int moneyDataCount = 0;
		if (CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price) != null)
		{
			moneyDataCount = CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)[normalShopDataCount + 1];
		}
		UIMessageBox.Show(PagePanel,
			CommonData.Instance.TranslatedString(5000031),
			string.Format(MainUIGeneral.FormatString(8000027), moneyDataCount, amount ,normalShopDataCount + @"/" + purchaseMaxAmunt),
			CommonData.Instance.TranslatedString(5000660),
			delegate {
				CheckBuy(normalShopData.ID);
			},
			CommonData.Instance.TranslatedString(5000661),
			delegate {
				
			}
		);	
	}
	
	/// <summary>
	/// The count is checked against the current VIP entry's maxCoinPurchase. At the cap, the coin
	/// store is offered if a next VIP entry exists; otherwise an info box is shown. Below the cap,
	/// the coin store is offered if gold is under the price; otherwise the purchase is sent with
	/// the callback overload below.
	/// </summary>
	void CheckBuy(int id) {
		NormalShop normalShopData = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
		int normalShopDataCount = PlayerData.Instance.dailyPurchaseCount[normalShopData.ID];
		if (normalShopDataCount >= CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxCoinPurchase) {
			VipEntry entry = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel+1];
			if (entry != null) {
				UIMessageBox.Show(PagePanel,
					CommonData.Instance.TranslatedString(5000031),
					MainUIGeneral.FormatString(8000029),
					CommonData.Instance.TranslatedString(8000023),
					delegate {
						GoToStoreCoinPage();
				},
					CommonData.Instance.TranslatedString(5000661),
					delegate {
						
					}
				);
			} else if (entry == null) {
				var box = new UIMessageBoxInfo();
					box.title = CommonData.Instance.TranslatedString(5000031);
					box.infomation = CommonData.Instance.TranslatedString(5000686);
					box.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(box, PagePanel, (System.Action)null);
			}
		} else if (Game.GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)[normalShopDataCount + 1]) {
			UIMessageBox.Show(PagePanel,
				CommonData.Instance.TranslatedString(5000031),
				CommonData.Instance.TranslatedString(5001111),
				CommonData.Instance.TranslatedString(8000001),
				delegate {
					GoToStoreCoinPage();
			},
				CommonData.Instance.TranslatedString(5000661),
				delegate {
					
				}
			);
		} else {
			var messageHandler = GameApp.Instance.MsgHandler;
			messageHandler.Purchase(Game.Shop.Normal, normalShopData.ID, CheckBuy);
		}
	}
	
	
	/// <summary>
	/// On success the top frame is refreshed and the items are rebuilt. Reposition is delayed by
	/// 0.2 s, as in BuyMoneyBack.
	/// </summary>
	void CheckBuy(bool ok, CJsonValue json, List<Game.Card> cards)
	{
		topframe.Refresh();
		if(ok)
		{
			
			Main.Instance.topFrame.Refresh();
			
			for(var i=0;i< QuestBox.Count; i ++)
			{
				Destroy(QuestBox[i]);
			}
			QuestBox.Clear();
			QuestBox = null;
			AddQuestList();
			Invoke("Reposition",0.2f);
		}
		else if(!ok)
		{
			var box = new UIMessageBoxInfo();
			box.title = CommonData.Instance.TranslatedString(5000031);
			box.infomation = MainUIGeneral.FormatString(5001121);
			box.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(box, PagePanel, (System.Action)null);
		}
	}
	
	/// <summary>
	/// Springs the drag panel to a y of -37 after asking the grid to relayout.
	/// </summary>
	void Reposition()
	{
		Guid.GetComponent<UIGrid>().repositionNow = true;
		DragPanel.GetComponent<SpringPanel>().target = new Vector3(0,-37,0);
		DragPanel.GetComponent<SpringPanel>().enabled = true;
	}
	
	/// <summary>
	/// The world position set first is overridden by the local position (0,0,-700). Timeline: label
	/// sound at 0 s, sound at 0.2 s, clickable at 1 s, automatic finish at 2.1 s.
	/// </summary>
	public void DisplayLVUpSFX(int Level) {
		startLV = Level;
		string path = Main.Instance.SFXLanguage(lvUpSFX);
		var obj = Resources.Load(path) as GameObject;
		GameObject _lvUpSFXObj = NGUITools.AddChild(PagePanel.gameObject, obj);
		_lvUpSFXObj.transform.position = Main.Instance.GetBottomPanelPostion();
		var position = Vector3.zero;
		position.z -= 700;
		_lvUpSFXObj.transform.localPosition = position;
		_lvUpSFX = _lvUpSFXObj;
		
		Invoke("PlayLVUpSound", lvUpSoundDelay);
		Invoke("PlayLVUpLabelSound", lvUpLabelSoundDelay);
		Invoke("AddLVUpUIButtonMessage", lvUpEnableClickTime);
		Invoke("OnLvUpSFXFinish", lvUpStayTime);
	}
	
	void AddLVUpUIButtonMessage() {
		if(_lvUpSFX != null) {
			MainUIGeneral.AddUIButtonMessage(_lvUpSFX, gameObject, "OnLVUpSFXClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddCourseButton(_lvUpSFX, catagory, lvUpBtnName);
			MainUIGeneral.AddDoubleClickPreventer(_lvUpSFX);
		}
	}
	
	void PlayLVUpSound() {
		GameAudioManager.PlaySound(lvUpSound);
	}
	
	void PlayLVUpLabelSound() {
		GameAudioManager.PlayMultiSound(lvUpLabelSound);
	}
	
	/// <summary>
	/// CancelInvoke stops every pending Invoke on this behaviour, so the scheduled OnLvUpSFXFinish
	/// does not run a second time after this manual call.
	/// </summary>
	void OnLVUpSFXClick(GameObject go) {
		UIButtonMessage UIBtnMsg = go.GetComponent<UIButtonMessage>();
		if (UIBtnMsg != null) {
			Destroy(UIBtnMsg);
		}
		CancelInvoke();
		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		OnLvUpSFXFinish();
	}
	
	void OnLvUpSFXFinish() {
		if(_lvUpSFX != null) {
			Destroy(_lvUpSFX);
			_lvUpSFX = null;
		}
		ShowLVUpInfoMessageBox();
	}
	
	/// <summary>
	/// Ends the VIP effect the same way the final branch of ShowQuestReward does: restore the
	/// contents, clear the items, rebuild.
	/// </summary>
	void OnVipLvUpSFXFinish() {
		if(_vipUpSFX != null) {
			Destroy(_vipUpSFX);
			_vipUpSFX = null;
		}
		GetReward(false);
		
		Refrash();
		AddQuest();
	}
	
	/// <summary>
	/// The box only becomes clickable after 1 s, through AddLvUpMsgBoxBtnMsg.
	/// </summary>
	void ShowLVUpInfoMessageBox() {
		var box = new UIMessageBoxInfo();
		box.title = CommonData.Instance.TranslatedString(5000031);
		box.infomation = GenerateLVUpString();
		box.infoPivot = UIWidget.Pivot.Center;
		_msgBox = UIMessageBox.Show(box, PagePanel);
		
		Invoke("AddLvUpMsgBoxBtnMsg",1f);
	}
	
	void AddLvUpMsgBoxBtnMsg()
	{
		if (_msgBox.tweenObject.GetComponent<BoxCollider>() != null)
		{
			_msgBox.tweenObject.GetComponent<BoxCollider>().enabled = false;
			_msgBox.tweenObject.GetComponent<BoxCollider>().enabled = true;
		}
		// Clicks on the box body call OnLvUpMsgClick, which moves on to the next unlock message.
		MainUIGeneral.AddUIButtonMessage(_msgBox.tweenObject, gameObject, "OnLvUpMsgClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(_msgBox.tweenObject);
	}
	
	/// <summary>
	/// Each click runs ShowOpenMesage again. It shows the next pending unlock box or finishes the
	/// flow.
	/// </summary>
	void OnLvUpMsgClick(GameObject go) {
		UIButtonMessage UIBtnMsg = go.GetComponent<UIButtonMessage>();
		if (UIBtnMsg != null) {
			Destroy(UIBtnMsg);
		}
		CancelInvoke();
		if (go.GetComponent<UIButtonMessage>() != null)
		{
			Destroy(go.GetComponent<UIButtonMessage>());
		}
		ShowOpenMesage();
	}
	
	/// <summary>
	/// Closes the current box, then restores the contents and rebuilds the list.
	/// </summary>
	void OnLVUpInfoFinish() {
		if(_msgBox != null) {
			if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
			{
				_msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
			_msgBox.LeaveFunction(null);
			_msgBox = null;
		}
		GetReward(false);
		Refrash();
		AddQuest();
	}
	
	/// <summary>
	/// Replaces the current box with an unlock message. Its click is wired to OnLvUpMsgClick, so
	/// unlock boxes follow one another, one per click.
	/// </summary>
	void SomethingOpen(int infomation)
	{
		if(_msgBox != null)
		{
			if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
			{
				_msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
			_msgBox.LeaveFunction(null);
			_msgBox = null;
		}
		
		var box = new UIMessageBoxInfo();
		box.title = CommonData.Instance.TranslatedString(5000031);
		box.infomation = MainUIGeneral.FormatString(infomation);
		box.infoPivot = UIWidget.Pivot.Center;
		_msgBox = UIMessageBox.Show(box, PagePanel);
		
		Invoke("AddLvUpMsgBoxBtnMsg",lvUpEnableClickTime);
	}
	/// <summary>
	/// Only the table rows for the two levels are compared. Example: from 9 to 11 with max stamina
	/// rising, the text is the header line, a stamina line with the new maximum, then the stamina
	/// recovery line for level 11.
	/// </summary>
	string GenerateLVUpString() {
		int nowLV = Game.GameApp.Instance.SelfData.Level;
		int beforLV = startLV;
		StringBuilder sb = new StringBuilder();
		
		// 升级獎勵
		
		var nowData = CommonData.Instance.PlayerLevelDataTable.Get(nowLV);
		var beforData = CommonData.Instance.PlayerLevelDataTable.Get(beforLV);
		
		sb.Append(string.Format(MainUIGeneral.FormatString(5040128), beforLV, nowLV));
		sb.Append("\n");
		
		if(nowData != null && beforData != null){
			if(nowData.m_MaxLeadingCapacity > beforData.m_MaxLeadingCapacity) {
				string infoStr = lvUpInfoStr[1];
				infoStr = infoStr.Replace ("<$t>", nowData.m_MaxLeadingCapacity.ToString());
				sb.Append (infoStr);
				sb.Append("\n");
				
			}
			
			if(nowData.m_MaxStamina > beforData.m_MaxStamina) {
				string infoStr = lvUpInfoStr[2];
				infoStr = infoStr.Replace ("<$t>", nowData.m_MaxStamina.ToString());
				sb.Append (infoStr);
				sb.Append("\n");
			}
			
			if(nowData.m_FriendNum > beforData.m_FriendNum) {
				string infoStr = lvUpInfoStr[3];
				infoStr = infoStr.Replace ("<$t>", nowData.m_FriendNum.ToString());
				sb.Append (infoStr);
				sb.Append("\n");
			}
		}		
		

		sb.Append(string.Format(staminaRecoverStr, nowData.lvUpStaminaRecovery));
		return sb.ToString ();
	}
	
	void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}
	
	
	/// <summary>
	/// Once the asset request completes, DisplayVipUpSFX loads the prefab from Resources using the
	/// same path.
	/// </summary>
	public void StartLVUpSFXLoading()
	{
		assetModel = new ABAssetModel();
		assetModel.GetAsset(viplvUpSFX, DisplayVipUpSFX);
	}
	
	void DisplayVipUpSFX(System.Object asset) {
		string path = viplvUpSFX;
		var obj = Resources.Load(path) as GameObject;
		GameObject _vipUpSFXObj = NGUITools.AddChild(PagePanel.gameObject, obj);
		_vipUpSFXObj.transform.position = Main.Instance.GetBottomPanelPostion();
		var position = Vector3.zero;
		position.z -= 700;
		_vipUpSFXObj.transform.localPosition = position;
		_vipUpSFX = _vipUpSFXObj;
		
		// The timeline matches the level-up effect, but there is no click handler, so the effect
		// always lasts the full stay time.
		Invoke("PlayLVUpSound", lvUpSoundDelay);
		Invoke("PlayLVUpLabelSound", lvUpLabelSoundDelay);
		Invoke("OnVipLvUpSFXFinish", lvUpStayTime);
		StartCoroutine(OnGetTicket(lvUpStayTime));
	}
	
	/// <summary>
	/// Runs synchronously up to its first yield, so the tickets are added immediately. The message
	/// waits the stay time and appears only if tickets were granted. The VIP flag and marquee sync
	/// run in both cases.
	/// </summary>
	IEnumerator OnGetTicket(float delay)
	{
		var newTicketCount = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].ticket;
		Game.GameApp.Instance.SelfData.ticket += newTicketCount;
		
		if(newTicketCount > 0)
		{
			yield return new WaitForSeconds(delay);
			
			var msg = string.Format(MainUIGeneral.FormatString(8000030), newTicketCount);
			UIMessageBox.Show(PagePanel,CommonData.Text(5000031),msg,CommonData.Text(5000014), delegate{});
		}
		Main.Instance.topFrame.toVipPowerPage = true;
		CDaemon<SyncOnlineTimes>.Instance.syncMarqueeNow();
	}
	
	/// <summary>
	/// Each branch fires only if the level crossed its threshold since the click, with startLV
	/// below it and the current level at or above it, and only if its flag is still 0. Setting the
	/// flag to 1 stops that message from repeating. The first match wins. The legend branch checks
	/// a stage clear and the level instead of a crossing.
	/// </summary>
	void ShowOpenMesage()
	{
		if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipOpenLevel &&
			startLV < CommonData.Instance.GameSettings.EquipOpenLevel &&
			FightingFinish.EquipSysOpenStageID == 0)
		{
			FightingFinish.EquipSysOpenStageID = 1;
			SomethingOpen(5063125);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipUpLevel &&
			startLV < CommonData.Instance.GameSettings.EquipUpLevel &&
			FightingFinish.EquipLvUpOpenStageID == 0)
		{
			FightingFinish.EquipLvUpOpenStageID = 1;
			SomethingOpen(5063126);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.ShopOpenLevel &&
			startLV < CommonData.Instance.GameSettings.ShopOpenLevel &&
			FightingFinish.ShopOpenStageID == 0)
		{
			FightingFinish.ShopOpenStageID = 1;
			SomethingOpen(5000388);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.SkillOpenLevel &&
			startLV < CommonData.Instance.GameSettings.SkillOpenLevel &&
			FightingFinish.SkillOpenStageID == 0)
		{
			FightingFinish.SkillOpenStageID = 1;
			SomethingOpen(5000395);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.ActivityOpenLevel &&
			startLV < CommonData.Instance.GameSettings.ActivityOpenLevel &&
			FightingFinish.ActivityOpenStageID == 0)
		{
			FightingFinish.ActivityOpenStageID = 1;
			SomethingOpen(5000385);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.PVPOpenLevel &&
			startLV < CommonData.Instance.GameSettings.PVPOpenLevel &&
			FightingFinish.LastPvpOpenPageID == 0)
		{
			FightingFinish.LastPvpOpenPageID = 1;
			SomethingOpen(5000280);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.SuperPVPOpenLevel &&
			startLV < CommonData.Instance.GameSettings.SuperPVPOpenLevel &&
			FightingFinish.SuperPVPStageID == 0)
		{
			FightingFinish.SuperPVPStageID = 1;
			SomethingOpen(5120302);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[CommonData.Instance.GameSettings.LegendOpenStage].m_ClearStage_1) &&
			Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.LegendOpenLevel &&
			FightingFinish.LegendOpenStageID == 0)
		{
			FightingFinish.LegendOpenStageID = 1;
			SomethingOpen(5000384);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.TowerOpenLevel &&
			startLV < CommonData.Instance.GameSettings.TowerOpenLevel &&
			FightingFinish.LastTowerOpenPageID == 0)
		{
			FightingFinish.LastTowerOpenPageID = 1;
			SomethingOpen(5000290);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.MoneymoneyOpenLevel &&
			startLV < CommonData.Instance.GameSettings.MoneymoneyOpenLevel &&
			FightingFinish.MoneymoneyOpenPageID == 0)
		{
			FightingFinish.MoneymoneyOpenPageID = 1;
			SomethingOpen(5000394);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipEnhanceLV &&
			startLV < CommonData.Instance.GameSettings.EquipEnhanceLV &&
			FightingFinish.EquipEnhanceOpenPageID == 0)
		{
			FightingFinish.EquipEnhanceOpenPageID = 1;
			SomethingOpen(5063119);
			return;
			
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipSurpassRankLimit &&
			startLV < CommonData.Instance.GameSettings.EquipSurpassRankLimit)
		{
			if(Game.GameApp.Instance.SelfData.Flags.Contains("EquipSurpassOff"))
			{
				OnLVUpInfoFinish();
				return;
			}
			else if(FightingFinish.EquipSurpassStageID == 0)
			{
				FightingFinish.EquipSurpassStageID = 1;
				SomethingOpen(5063118);
				return;
			}
		}
		// A separate if, reached only when no branch of the chain above returned.
		if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.AllHeroOpenLevel &&
			startLV < CommonData.Instance.GameSettings.AllHeroOpenLevel)
		{
			if(Game.GameApp.Instance.SelfData.Flags.Contains("MilitarySaintOff"))
			{
				OnLVUpInfoFinish();
				return;
			}
			else if(FightingFinish.SaintLevelStageID == 0)
			{
				FightingFinish.SaintLevelStageID = 1;
				SomethingOpen(5012018);
				return;
			}
		}
		// The last chain. When nothing matches, the final else ends the flow and rebuilds the
		// list.
		if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.CompanyOpenLevel &&
			startLV < CommonData.Instance.GameSettings.CompanyOpenLevel &&
			FightingFinish.GuildOpenStageID == 0)
		{
			FightingFinish.GuildOpenStageID = 1;
			SomethingOpen(5000294);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.LinkPVPLv &&
			startLV < CommonData.Instance.GameSettings.LinkPVPLv && FightingFinish.FriendsPVPStageID == 0)
		{
			FightingFinish.FriendsPVPStageID = 1;
			SomethingOpen(5120367);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.GemOpen &&
			startLV < CommonData.Instance.GameSettings.GemOpen && FightingFinish.GemOpenStageID == 0)
		{
			FightingFinish.GemOpenStageID = 1;
			SomethingOpen(5000292);
			return;
		}
		else if(Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.CarOpenLevel &&
			startLV < CommonData.Instance.GameSettings.CarOpenLevel &&
				!Game.GameApp.Instance.SelfData.Flags.Contains("pvpEscortOff") &&
			FightingFinish.EscortStageID == 0)
		{
			FightingFinish.EscortStageID = 1;
			SomethingOpen(5067203);
			return;
		}
		else
		{
			OnLVUpInfoFinish();
		}
		
	}
}
