/*
 * Runs a timed shop page. Show builds a panel and a contents object, loads a shop prefab whose
 * WidgetsCollector supplies the buttons and labels, loads a 3D model with animation clips, and
 * asks the message handler for the product list. The EnterPage callback copies that list into
 * ALLData and builds one scroll item per product. Tapping an item opens a confirmation, compares
 * the price with gold or silver coins, then sends a purchase, and the reply refreshes the top
 * frame and the model's talk line. Contents being null means the page is torn down, TalkType picks
 * what BoardGirlPlay shows, and leaveCooldown stops the page from being left twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine;
#pragma warning disable 414

public class TimeShopPage : UIPageManager.UIPage {
	/// <summary>
	/// Starts as an empty array so ALLData is never null before the first product reply arrives.
	/// </summary>
	private TimeShop[] AllData = new TimeShop[0];

	private int PlayerBagSize {
		get {
			return GameApp.Instance.SelfData.CardCapacity;
		}
	}

	public TimeShop[] ALLData {
		get {
			return AllData;
		}
		set {
			AllData = all_data.ToArray();
		}
	}

	public AnimationCurve aniCurve;
	GameObject panel, contents;
	UIPageManager manager;
	TopFrame topframe;
	WidgetsCollector widgetCollector;
	public TouchScrollPanel itemPanel;
	public GameObject timeShopPanel;
	private List<GameObject> peddlerStoreItem;
	/// <summary>
	/// GetProduct_TimeShop fills this list, and EnterPage copies it into ALLData and then clears it
	/// so the next request starts empty.
	/// </summary>
	private List<TimeShop> all_data = new List<TimeShop>();
	private List<Bulletin> bulletin;
	GameObject model;
	GameObject[] Btn;
	string Model = string.Empty;
	string Motion = string.Empty;
	string Face = string.Empty;
	string waitMotion = string.Empty;
	string waitFace = string.Empty;
	private int page = 0;
	/// <summary>
	/// Update sets this while UICamera reports a drag and OnPress clears it, so a swipe across the
	/// scroll list is not taken as a purchase tap.
	/// </summary>
	private bool isDragging = false;
	int itemCount = 0;
	private Bulletin lastBull = null;
	private DateTime StartTime;
	private DateTime EndTime;
	UIPageManager.UIPage showPage = null;
	Animation GirlAnimation;
	/// <summary>
	/// Passed with TalkType to the ShopTalkTable lookups in BoardGirlPlay. Callers set TalkType to
	/// 8001 on setup, 8002 on a talk tap, 8003 after a purchase or close reset, 8004 when leaving
	/// and 8005 on a refresh reset.
	/// </summary>
	int ShopType = 8;
	int GroupID;
	float Probability;
	int Order;
	int TalkID;
	int TalkType;
	int TalkOrder;
	/// <summary>
	/// Set by the first LeavePage or GotoMainPage call so the exit tweens and page pops run only
	/// once, and reset in Show.
	/// </summary>
	bool leaveCooldown = false;
	GameObject aniTop;
	#region Properity
	public override string Name { get { return "PeddlerPage"; } }

	#endregion

	#region UIPage Members

	/// <summary>
	/// Swaps to the model camera, refreshes the shop hours and builds the widgets, which is a no-op
	/// if contents still exists. It then requests products without a refresh, and pushes
	/// DayPassPage on top when a day has passed outside training.
	/// </summary>
	public override void Show(UIPageManager.UIPage p)
	{
		Main.Instance.topFrame.PushTopObj();
		Main.Instance.topFrame.infomodelcamera.enabled = false;
		Main.Instance.topFrame.modelCamera.enabled = true;
		
		Main.Instance.RefreshTimeShopTime();
		leaveCooldown = false;
		showPage = p;
		SetupUIWidgets(p.PagePanel.gameObject);
		GetProduct(false, false);

		
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			manager.PushPage("DayPassPage");
		}
	}

	/// <summary>
	/// Reverses the camera swap, destroys the whole panel and nulls both panel and contents, so the
	/// next Show rebuilds everything from scratch.
	/// </summary>
	public override void Hide() {
		Main.Instance.topFrame.infomodelcamera.enabled = true;
		Main.Instance.topFrame.modelCamera.enabled = false;
		DestroyImmediate (panel);
		CleanUp ();
	}
	
	public override UIPanel PagePanel {
		get { return panel.GetComponent<UIPanel>(); }
	}
	
	/// <summary>
	/// PushPageHide destroyed contents, so returning from a pushed page needs a full rebuild
	/// through Show.
	/// </summary>
	public override void BackShow(UIPageManager.UIPage p)
	{
		Show(p);
	}
	
	public override void PushPageHide()
	{
		FakeHiding ();
	}
	
	public override void Initialize(UIPageManager manager) {
		this.manager = manager;
		
	}
	#endregion
	/// <summary>
	/// A non-null contents means the page is already built. Panel survives FakeHiding, so only
	/// contents is recreated then. SetupItems must run first because it creates widgetCollector,
	/// which the later steps index into. LoadBoardGirl must run before BoardGirlPlay because it
	/// creates GirlAnimation.
	/// </summary>
	private void SetupUIWidgets(GameObject parent) {
		if(contents != null) {
			return;
		}
		else if(panel == null) {
			panel = NGUITools.AddChild (parent);
			panel.name = "PeddlerPagePanel";
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild (panel);
		contents.name = "PeddlerPagePanelContents";
		contents.AddComponent<UIPanel>();
		contents.transform.localPosition = new Vector3(0,0,0);
		SetupItems ();
		SetupAniTop();
		SetupStoreBar ();
		

		LoadBoardGirl ();
		ShopManagerSignUp ();
		TalkType = 8001;
		BoardGirlPlay ();
	}

	#region UIObject
	/// <summary>
	/// These properties read fixed slots of widgetCollector.collects, so the indexes must match the
	/// element order in the PeddlerPanel prefab. They return null when no collector exists yet.
	/// </summary>
	private GameObject PushButton {
		get {
			return (widgetCollector?(widgetCollector.collects[0] as GameObject):null);
		}
	}
	private UILabel LabelInfoTop
	{
		get {
			return widgetCollector? (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>():null;
		}
	}	
	private UILabel LabelInfoDown
	{
		get {
			return widgetCollector? (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>():null;
		}
	}
	
	private GameObject PeddlerScrollPanel {
		get {
			return (widgetCollector?(widgetCollector.collects[5] as GameObject):null);
		}
	}
	private GameObject tmpADTexture {
		get {
			return (widgetCollector?(widgetCollector.collects[6] as GameObject):null);
		}
	}
	private GameObject AD_parent {
		get {
			return (widgetCollector?(widgetCollector.collects[7] as GameObject):null);
		}
	}
	private GameObject BoardGirlparent {
		get {
			return (widgetCollector?(widgetCollector.collects[8] as GameObject):null);
		}
	}
	private GameObject TalkLabel {
		get {
			return (widgetCollector?(widgetCollector.collects[10] as GameObject):null);
		}
	}
	private GameObject TalkBtn {
		get {
			return (widgetCollector?(widgetCollector.collects[11] as GameObject):null);
		}
	}
	private GameObject ShopManagerBtn {
		get {
			return (widgetCollector?(widgetCollector.collects[12] as GameObject):null);
		}
	}
	private GameObject ShopToLeftBtn {
		get {
			return (widgetCollector?(widgetCollector.collects[13] as GameObject):null);
		}
	}
	private GameObject ShopToRightBtn {
		get {
			return (widgetCollector?(widgetCollector.collects[14] as GameObject):null);
		}
	}
	#endregion
	
	/// <summary>
	/// The next reset cost is read from MoreNumTable row 200006 at index ResetCount + 1. For
	/// example, ResetCount 0 reads element 1 and ResetCount 2 reads element 3.
	/// </summary>
	private void SetupStoreBar() {
		SetupBtn(PushButton, 5000664, "pushButton");
		LabelInfoTop.text = string.Format(MainUIGeneral.FormatString(5002531), Main.Instance.timeShopTime_Open, Main.Instance.timeShopTime_Close);
		LabelInfoDown.text = string.Format(MainUIGeneral.FormatString(5000663), CommonData.Instance.MoreNumTable.GetMoreNumData(200006)[Game.PlayerData.Instance.timeShop.ResetCount + 1]);
	}

	/// <summary>
	/// Clears onClick before adding the handler so repeated setups after each reset do not stack
	/// handlers. The button is shown only while the shop is open.
	/// </summary>
	private void SetupBtn(GameObject button, int textID, string courseNumber) {
		if (button.transform.FindChild("ButtonLabel") != null)
		{
			button.transform.FindChild("ButtonLabel").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);			
		}		
		button.GetComponent<UIButton>().onClick.Clear();
		EventDelegate.Add(button.GetComponent<UIButton>().onClick, OnBarBtnClicked);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		if (Game.PlayerData.Instance.timeShop.isOpen) 
		{
			button.SetActive (true);
		} 
		else 
		{
			button.SetActive (false);
		}
	}

	/// <summary>
	/// The shared IsClickBtn flag gates this and the other guarded handlers; while it stays true,
	/// taps are ignored. Confirming the dialog compares the reset cost with GoldCoin and either
	/// offers a coin purchase or performs the reset.
	/// </summary>
	private void OnBarBtnClicked() {
		GameObject src = UIButton.current.gameObject;
		if(GameApp.Instance.SelfData.IsClickBtn==false)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PeddlerPage, UIButtonRecordTable.buttonName.resetShopItems);

			if (src == PushButton) {	
				UIMessageBox.Show (PagePanel, CommonData.Instance.TranslatedString (5000031), 
				                   string.Format (MainUIGeneral.FormatString (8000004), (Game.PlayerData.Instance.timeShop.ResetCount + 1).ToString ()) + "\n\n"
				                   + CommonData.Instance.TranslatedString(8000002)
				                   + string.Format (MainUIGeneral.FormatString (8000007), CommonData.Instance.MoreNumTable.GetMoreNumData (200006)[Game.PlayerData.Instance.timeShop.ResetCount + 1]),
				                   CommonData.Instance.TranslatedString (5000660), () => {
					// With ResetCount 1, element 2 of row 200006 is compared with GoldCoin, and a
					// larger cost leads to the coin store instead of a reset.
					if (CommonData.Instance.MoreNumTable.GetMoreNumData (200006) [Game.PlayerData.Instance.timeShop.ResetCount+1] > GameApp.Instance.SelfData.GoldCoin) {
						UIMessageBox.Show (PagePanel, CommonData.Instance.TranslatedString (5000031), CommonData.Instance.TranslatedString (5001111), CommonData.Instance.TranslatedString (8000001), () => {
							CoinBuy();
						}, CommonData.Instance.TranslatedString (5000661), () => 
						{
						});
					} 
					else 
					{
						OnBtnPushUrged();
					}			
				}, CommonData.Instance.TranslatedString (5000661), () => 
				{
				});
			}
		}
		
	}

	/// <summary>
	/// Tears contents down before leaving so BackShow rebuilds the page on return.
	/// </summary>
	private void Sell(bool left) {
		Main.Instance.PageManager.PushPage("UICardSale");
		FakeHiding ();
	}



	private void SetupAniTop()
	{
		// The two callbacks passed here are the title bar's exit actions, and aniTop is kept so
		// the exit code can tween its buttons.
		UIGeneralTopTitle instance = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5002502), LeavePage, GotoMainPage);
		aniTop = instance.gameObject;
	}

	/// <summary>
	/// Same exit animation as LeavePage, except that NextStepForSendMessage runs inside the delayed
	/// callback instead of immediately.
	/// </summary>
	private void GotoMainPage()
	{
		if (!leaveCooldown)
		{
			leaveCooldown = true;
			TalkType = 8004;
			BoardGirlPlay();
			// With a screen width of 1136, the left button slides to x = -568 and the right one to
			// x = 568 over 0.2 seconds.
			TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, .2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
			TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, .2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
			// With a 1136 by 640 screen, topObj moves to x = 568 - 888 - 17 = -337 and y = 320 +
			// 115 = 435, keeping its z.
			TweenPosition.Begin(Main.Instance.topFrame.topObj, .2f, new Vector3((Main.Instance.GetGameeScreenSize().x / 2 - 888f) - 17f, Main.Instance.GetGameeScreenSize().y / 2f + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
			TweenPosition.Begin(Main.Instance.topFrame.topBack, .2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2f + 120, 0f));
			// Waits 45 frames so the 0.2 second tweens can play before the page stack is popped to
			// the root and MainPage is pushed.
			CDaemon.CallAfterFrames(45, () => 
			{
				CourseManager.Instance.NextStepForSendMessage();
				manager.PopPagesTo(0);
				manager.PushPage("MainPage");
			});
		}
	}

	/// <summary>
	/// Destroys the old prefab instance before SetupItems adds a new one, then re-requests products
	/// with isRefresh true.
	/// </summary>
	public void TimeShopAutoReset_open()
	{
		if (timeShopPanel)
		{
			Destroy(timeShopPanel.gameObject);
		}
		topframe.Refresh ();
		Main.Instance.RefreshTimeShopTime();
		SetupItems ();
		SetupStoreBar ();
		TalkType = 8005;
		BoardGirlPlay ();
		GetProduct(true, false);

	}
	/// <summary>
	/// Same rebuild as the open reset, but it plays talk 8003 and requests products with isRefresh
	/// false.
	/// </summary>
	public void TimeShopAutoReset_close()
	{
		if (timeShopPanel)
		{
			Destroy(timeShopPanel.gameObject);
		}
		topframe.Refresh ();
		Main.Instance.RefreshTimeShopTime();
		SetupItems ();
		SetupStoreBar ();
		TalkType = 8003;
		BoardGirlPlay ();
		GetProduct(false, false);

	}

	public void GetProduct(bool isRefresh, bool manual)
	{
		MessageHandler msgHandler = GameApp.Instance.MsgHandler;
		// all_data is filled by the handler, which then calls EnterPage with a result code.
		msgHandler.GetProduct_TimeShop(isRefresh, manual, all_data, EnterPage);
	}
	
	/// <summary>
	/// The data is copied and all_data cleared before the contents check, so a reply that arrives
	/// after the page was torn down is still stored for the next build.
	/// </summary>
	public void EnterPage(int result) {
		ALLData = all_data.ToArray ();
		itemCount = all_data.Count;
		all_data.Clear ();
		if(contents == null) {
			return;
		}

		// Result 0 refreshes both labels and builds the scroll items. Any other result clears the
		// top label and shows a message box whose OK button leaves the page.
		if(result == 0) {
			LabelInfoTop.text = string.Format(MainUIGeneral.FormatString(5002531), Main.Instance.timeShopTime_Open, Main.Instance.timeShopTime_Close);
			LabelInfoDown.text = string.Format(MainUIGeneral.FormatString(5000663), CommonData.Instance.MoreNumTable.GetMoreNumData(200006)[Game.PlayerData.Instance.timeShop.ResetCount + 1]);
			SetItems_ScrollPanel();
		}
		else { //error
			LabelInfoTop.text = "";
			UIMessageBoxInfo box = new UIMessageBoxInfo();
			box.title = CommonData.Instance.TranslatedString(5000031);
			box.infomation = CommonData.Instance.TranslatedString(5002534);
			box.okString = CommonData.Instance.TranslatedString(5000014);
			
			UIMessageBox.Show(box, PagePanel, LeavePage);
		}
		topframe.Refresh ();
	}

	/// <summary>
	/// Each call adds a new PeddlerPanel instance and replaces widgetCollector, so callers destroy
	/// the previous timeShopPanel first. Handlers are added without clearing because the instance
	/// is fresh.
	/// </summary>
	public void SetupItems() {
		timeShopPanel = NGUITools.AddChild(contents, Resources.Load ("UILocal/Prefabs/PeddlerPanel") as GameObject);
		widgetCollector = timeShopPanel.GetComponent<WidgetsCollector>();
		SetupTalkBtn();
		SetupShopManagerBtn ();
	}

	/// <summary>
	/// The scroll panel's init creates itemCount items, and item i is bound to ALLData[i]. This
	/// lines up because EnterPage sets itemCount and ALLData from the same list.
	/// </summary>
	private void SetItems_ScrollPanel() {
		GameObject parent = PeddlerScrollPanel.GetComponent<ScrollPanel>().ObjParent;
		peddlerStoreItem = PeddlerScrollPanel.GetComponent<ScrollPanel>().init(itemCount, Resources.Load ("UILocal/Prefabs/StoreIntegrateItem_Time") as GameObject, UIScrollView.Movement.Horizontal, true);
		
		for(int i = 0; i < peddlerStoreItem.Count; i++) {
			peddlerStoreItem[i].GetComponent<StoreIntegrateItem_Time>().Button.onClick.Clear();
			EventDelegate.Add(peddlerStoreItem[i].GetComponent<StoreIntegrateItem_Time>().Button.onClick, OnBtnClicked);
			peddlerStoreItem[i].GetComponent<StoreIntegrateItem_Time>().TimeShop = ALLData[i];
			peddlerStoreItem[i].name = string.Format("timeShopItem_{0}", i);
		}
	}
	
	/// <summary>
	/// The presence of a UIButtonMessage marks an item as already wired, so the sound, message and
	/// double-click helpers are added only once per item.
	/// </summary>
	private void MakeItem(GameObject aniItem, object data, string callbackAdapter) {
		StoreIntegrateItem_Time item = aniItem.GetComponent<StoreIntegrateItem_Time>();
		item.TimeShop = data as TimeShop;
		if (item.Button.GetComponent<UIButtonMessage>() == null) {
			MainUIGeneral.AddUIButtonSoundPlayer(item.Button.gameObject, "Sound/UI/UI_sgear");
			MainUIGeneral.AddUIButtonMessage(item.Button.gameObject, gameObject, callbackAdapter);
			MainUIGeneral.AddUIButtonMessage(item.cardbuttonobj.gameObject, gameObject, callbackAdapter);
			MainUIGeneral.AddDoubleClickPreventer(item.Button.gameObject);
		}
	}
	/// <summary>
	/// The price comes from the MoreNumTable row named by data.Price, at index dailyPurchaseCount +
	/// 1. For example, two purchases today read element 3. The coin check comes first, then the VIP
	/// purchase limit, and only then the purchase is sent.
	/// </summary>
	private void CheckBuy(int id) {
		NormalShop data = CommonData.Instance.NormalShopTable.GetNormalShopData(id);

		int num = PlayerData.Instance.dailyPurchaseCount [data.ID];
		
		if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price)[num+1]) {
			UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), () => {
				FakeHiding ();
				manager.PushPage("StoreCoinSelectPage");
			},CommonData.Instance.TranslatedString(5000661), () => {});
		} 
		else if (num >= CommonData.Instance.VipTable [GameApp.Instance.SelfData.vipLevel].maxCoinPurchase) 
		{
			// Looks up the next VIP level. A null entry means there is no higher level, so an
			// informational box is shown instead of the upgrade offer.
			VipEntry vipData = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
			if (vipData != null)
			{
				UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(8000029), CommonData.Instance.TranslatedString(8000023), () => {
					FakeHiding ();
					manager.PushPage("StoreCoinSelectPage");
				},CommonData.Instance.TranslatedString(5000661), () => {});
			} 
			else //已達vip等級
			{
				UIMessageBoxInfo box = new UIMessageBoxInfo();
				box.title = CommonData.Instance.TranslatedString(5000031);
				box.infomation = CommonData.Instance.TranslatedString(5000686);
				box.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(box, PagePanel, new Action[] { null });
			}
		}
		else 
		{
			MessageHandler msgHandler = GameApp.Instance.MsgHandler;
			msgHandler.Purchase(Shop.Normal, data.ID, CheckBuy_normal);
		}
	}

	/// <summary>
	/// Clears the drag flag at each press so a new press starts out as a tap until Update sees a
	/// drag.
	/// </summary>
	private void OnPress(bool isPressed) {
		isDragging = false;
	}
	/// <summary>
	/// Taps are ignored during a course step or a drag. The TimeShop is read from the tapped
	/// button's parent item, and only Money values 1 and 2 open the confirmation.
	/// </summary>
	public void OnBtnClicked() {
		GameObject src = UIButton.current.gameObject;
		if (CourseManager.Step != string.Empty)
		{
			return;
		}
		if(isDragging) {
			return;
		}
		if(GameApp.Instance.SelfData.IsClickBtn==false)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			TimeShop data = src.transform.parent.GetComponent<StoreIntegrateItem_Time>().TimeShop;
			
			if(data != null) {
				if(data.Money == 1) {
					TimeShopCheck(src, data.ID, data.Money);
				}
				else if(data.Money == 2) {
					TimeShopCheck(src, data.ID, data.Money);
				}
			}		
		}
		

	}

	private void TimeShopCheck(GameObject obj, int ID, int Money)
	{
		// The dialog reuses the item's own title and price label text, and the card description
		// comes from CardAppearanceTable via a default card built from ItemID.
		UILabel titleLabel = obj.transform.parent.GetComponent<StoreIntegrateItem_Time>().titleLabel;
		UILabel price = obj.transform.parent.GetComponent<StoreIntegrateItem_Time>().price;
		int money_font = 0;
		if(Money == 1) {
			money_font = 8000007;
		}
		else if(Money == 2) {
			money_font = 8000008;
		}
		List<Card> card_img = new List<Card>();
		foreach (var card in GameApp.Instance.SelfData.CardAlbum.Values)
		{
			if (card.Info.Type == CardType.General)
			{
				card_img.Add(card);
			}
		}

		TimeShop parts_infor = obj.transform.parent.GetComponent<StoreIntegrateItem_Time>().TimeShop;
		
		UIMessageBoxInfo UIinfo = new UIMessageBoxInfo();
		UIinfo.title = CommonData.Instance.TranslatedString(5110021);
		UIinfo.infomation = titleLabel.text;
		string purchase_price = string.Format(price.text);
		Card cardData = MainUIGeneral.GenerateDefaultCard(parts_infor.ItemID, false);
		string cardInfo = null;
		cardInfo = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[cardData.InfoID].Introduction);

		UIinfo.okString = CommonData.Instance.TranslatedString(5040288);
		// The confirm action captures ID and the button object, so TimeShopAdd reads the item's
		// data again at confirm time.
		UIMessageBox.ShowCardpeddler(UIinfo, PagePanel, Money, purchase_price, cardInfo, parts_infor.ItemID, () => TimeShopAdd(ID, obj), () => {});
	}
	
	/// <summary>
	/// Money 1 is paid in GoldCoin and Money 2 in SilverCoin. A shortfall leads to the coin store
	/// or the top frame's buy-money prompt. Otherwise the item's Index and ID are sent, and the
	/// reply goes to the three-argument CheckBuy.
	/// </summary>
	private void TimeShopAdd(int ID, GameObject src) {
		TimeShop time_data = src.transform.parent.GetComponent<StoreIntegrateItem_Time>().TimeShop;
		if(time_data.Money == 1) {
			if(time_data.Price > GameApp.Instance.SelfData.GoldCoin) {
				UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), () => {
					FakeHiding();
					manager.PushPage("StoreCoinSelectPage");
				}, CommonData.Instance.TranslatedString(5000661), () => {});
			}
			else {
				MessageHandler msgHandler = GameApp.Instance.MsgHandler;
				msgHandler.Purchase_TimeShop (time_data.Index, ID, CheckBuy);
			}
		}
		else  if(time_data.Money == 2) {
			if(time_data.Price > GameApp.Instance.SelfData.SilverCoin) {		
				Main.Instance.topFrame.BuyMoneyMessage(null);
			}
			else {
				MessageHandler msgHandler = GameApp.Instance.MsgHandler;
				msgHandler.Purchase_TimeShop (time_data.Index, ID, CheckBuy);
			}
		}
	}

	/// <summary>
	/// Refreshes the top frame first so coin totals update whatever the outcome. On success it
	/// plays talk 8003 and rebinds the existing items, and on failure the error box is parented to
	/// the contents panel.
	/// </summary>
	private void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
	{
		topframe.Refresh ();
		if (ok) 
		{
			TalkType = 8003;
			BoardGirlPlay();
			afterBuyRefresh();
		}
		else if (!ok)
		{
			UIMessageBoxInfo box = new UIMessageBoxInfo();
			box.title = CommonData.Instance.TranslatedString(5000031);
			box.infomation = MainUIGeneral.FormatString(5001121);
			box.okString = CommonData.Instance.TranslatedString(5000014);
			
			UIMessageBox.Show(box, contents.GetComponent<UIPanel>(), new Action[] { null });
		}
		
	}
	/// <summary>
	/// Reply handler for the normal-shop purchase sent by CheckBuy(int). It shows a success or
	/// failure box after refreshing the top frame.
	/// </summary>
	private void CheckBuy_normal(bool ok, CJsonValue json, List<Card> cards)
	{
		topframe.Refresh ();
		if (ok) {
			UIMessageBoxInfo box = new UIMessageBoxInfo();
			box.title = CommonData.Instance.TranslatedString(5000031);
			box.infomation = MainUIGeneral.FormatString(5001120);
			box.okString = CommonData.Instance.TranslatedString(5000014);
			
			UIMessageBox.Show(box, PagePanel, new Action[] { null });
		}
		else if (!ok)
		{
			UIMessageBoxInfo box = new UIMessageBoxInfo();
			box.title = CommonData.Instance.TranslatedString(5000031);
			box.infomation = MainUIGeneral.FormatString(5001121);
			box.okString = CommonData.Instance.TranslatedString(5000014);
			
			UIMessageBox.Show(box, contents.GetComponent<UIPanel>(), new Action[] { null });
		}
		
	}

	/// <summary>
	/// Rebinds handlers and data on the existing items using the current ALLData, without
	/// recreating them. Clearing onClick first keeps one handler per button.
	/// </summary>
	private void afterBuyRefresh() {
		for(int i = 0; i < peddlerStoreItem.Count; i++) {
			peddlerStoreItem[i].GetComponent<StoreIntegrateItem_Time>().Button.onClick.Clear();
			EventDelegate.Add(peddlerStoreItem[i].GetComponent<StoreIntegrateItem_Time>().Button.onClick, OnBtnClicked);
			peddlerStoreItem[i].GetComponent<StoreIntegrateItem_Time>().TimeShop = ALLData[i];
			peddlerStoreItem[i].name = string.Format("peddlerItem_{0}", i);
		}
	}

	void Start () {
		// Cached here and used by the reset, EnterPage and purchase reply methods to refresh the
		// top frame.
		topframe = Main.Instance.topFrame;
	}
	void Update ()
	{
		if(UICamera.isDragging) {
			isDragging = true;
		}
		
		// When a one-shot clip ends, the looping first entries stored by SetPlayAnimation are
		// replayed, so the model returns to its wait pose and face.
		if (GirlAnimation != null)
		{
			if (!GirlAnimation.isPlaying)
			{
				if(!string.IsNullOrEmpty(waitMotion))
				{
					GirlAnimation .Play(waitMotion);
					GirlAnimation .Blend(waitFace );
				}
			}
		}
		
	}
	
	/// <summary>
	/// Only the left branch acts. It slides the collector off to x = -1136, raises the title bar by
	/// 80 over 0.3 seconds, and calls LeavePage by name after 0.4 seconds so the tweens finish
	/// first.
	/// </summary>
	private void OnBtnBackPage(bool isLeft)
	{
		if(GameApp.Instance.SelfData.IsClickBtn==false)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			if(isLeft)
			{
				for(int i=0 ; i<6 ; i++)
				{
					StartCoroutine(DelayTweenPos(i));
				}

				TweenPosition.Begin(widgetCollector.gameObject,0.3f,new Vector3(-1136,85,0));
				TweenPosition.Begin(aniTop.gameObject, .3f, new Vector3(aniTop.gameObject.transform.localPosition.x, aniTop.gameObject.transform.localPosition.y +80, aniTop.gameObject.transform.localPosition.z));

				Invoke("LeavePage",0.4f);
			}
		}
	}
	
	IEnumerator DelayTweenPos(int i)
	{
		yield return new WaitForSeconds(0.1f);
	}


	/// <summary>
	/// Advances the course step immediately, then plays talk 8004 and runs the same off-screen
	/// tweens and 45-frame delayed pop as GotoMainPage.
	/// </summary>
	private void LeavePage()
	{
		if (!leaveCooldown)
		{
			leaveCooldown = true;
			CourseManager.Instance.NextStepForSendMessage();
			TalkType = 8004;
			BoardGirlPlay();
			TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, .2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
			TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, .2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
			TweenPosition.Begin(Main.Instance.topFrame.topObj, .2f, new Vector3((Main.Instance.GetGameeScreenSize().x / 2 - 888f) - 17f, Main.Instance.GetGameeScreenSize().y / 2f + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
			TweenPosition.Begin(Main.Instance.topFrame.topBack, .2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2f + 120, 0f));
			CDaemon.CallAfterFrames(45, () => 
			{
				manager.PopPagesTo(0);
				manager.PushPage("MainPage");
			});
		}
	}

	private void OnQAInfoBtn()
	{
		if(GameApp.Instance.SelfData.IsClickBtn==false)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			// The help prefab is placed at z = -600 so it sits in front of the shop contents.
			GameObject help = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
			help.GetComponent<PageQAInfo>().ShowInfo(507008, false);
			help.transform.localPosition = Vector3.back * 600;
		}
	}

	/// <summary>
	/// Tears contents down before pushing the coin store so the return path rebuilds the page.
	/// </summary>
	private void CoinBuy() {
		FakeHiding ();
		manager.PushPage("StoreCoinSelectPage");
	}

	/// <summary>
	/// Same reset confirmation and gold check as the bar button, run only when isRight is false.
	/// </summary>
	private void OnBtnPush(bool isRight)
	{
		if (!isRight) {	
			UIMessageBox.Show (PagePanel, CommonData.Instance.TranslatedString (5000031), 
			                   string.Format (MainUIGeneral.FormatString (8000004), (Game.PlayerData.Instance.timeShop.ResetCount + 1).ToString ()) + "\n\n"
			                   + CommonData.Instance.TranslatedString(8000002)
			                   + string.Format (MainUIGeneral.FormatString (8000007), CommonData.Instance.MoreNumTable.GetMoreNumData (200006)[Game.PlayerData.Instance.timeShop.ResetCount + 1]),
			                   CommonData.Instance.TranslatedString (5000660), () => {
				if (CommonData.Instance.MoreNumTable.GetMoreNumData (200006) [Game.PlayerData.Instance.timeShop.ResetCount+1] > GameApp.Instance.SelfData.GoldCoin) {
					UIMessageBox.Show (PagePanel, CommonData.Instance.TranslatedString (5000031), CommonData.Instance.TranslatedString (5001111), CommonData.Instance.TranslatedString (8000001), () => {
						CoinBuy();
					}, CommonData.Instance.TranslatedString (5000661), () => 
					{
					});
				} 
				else 
				{
					OnBtnPushUrged();
				}			
			}, CommonData.Instance.TranslatedString (5000661), () => 
			{
			});
		}
	}
	
	/// <summary>
	/// Rebuilds the prefab, store bar and talk, then requests products with both isRefresh and
	/// manual true. The reset count used by the labels is read from PlayerData at each call.
	/// </summary>
	private void OnBtnPushUrged()
	{
		if (timeShopPanel)
		{
			Destroy(timeShopPanel.gameObject);
		}
		Main.Instance.RefreshVipShopTime();
		LabelInfoDown.text = string.Format(MainUIGeneral.FormatString(5000663), CommonData.Instance.MoreNumTable.GetMoreNumData(200006)[Game.PlayerData.Instance.timeShop.ResetCount + 1]);
		SetupItems ();
		SetupStoreBar ();
		TalkType = 8005;
		BoardGirlPlay ();	
		GetProduct(true, true);

	}

	private void EnterBuyGoldPage()
	{
		FakeHiding ();
		Main.Instance.HideBottomButtons(false);
		manager.PushPage ("StoreCoinSelectPage");
	}
	
	
	public void LoadBoardGirl()
	{
	
		// This local shadows the TalkID field. Row 800101 of ShopTalkTable supplies the model name
		// and its first motion and face.
		int TalkID = 800101;
		Model = CommonData.Instance.ShopTalkTable.Data[TalkID].Model;
		GameObject tmodel = NGUITools.AddChild (contents, Resources.Load ("Model/" + Model) as GameObject);
		tmodel.transform.localScale = new Vector3 (950, 950, 950);
		tmodel.transform.position = new Vector3 (-0.78f, -0.94f, 0.7f);
		tmodel.transform.localPosition = new Vector3 (-235, tmodel.transform.localPosition.y, tmodel.transform.localPosition.z);
		tmodel.transform.localEulerAngles = new Vector3 (0f, 145.0f, 0f);
		// The Character layer is set on every child transform because setting it on the root does
		// not change the layers of its children.
		tmodel.layer = LayerMask.NameToLayer ("Character");
		Transform[] _childTransform = tmodel.GetComponentsInChildren<Transform> ();
		for (int ii = 0; ii < _childTransform.Length; ii++) {
			_childTransform [ii].gameObject.layer = LayerMask.NameToLayer ("Character");
		}
		GirlAnimation = tmodel.AddComponent<Animation> ();
		
		// Motion and Face are semicolon-separated lists, and their first entries are added as
		// looping clips.
		string[] _motion = CommonData.Instance.ShopTalkTable.Data[TalkID].Motion.Split(new char[]{';'});
		AddAnimationClip( _motion[0],WrapMode.Loop);
		
		string[] _face = CommonData.Instance.ShopTalkTable.Data[TalkID].Face.Split(new char[]{';'});
		AddAnimationClip( _face[0],WrapMode.Loop);
	}

	private void SetupTalkBtn()
	{
		EventDelegate.Add(TalkBtn.GetComponent<UIButton>().onClick, OnTalkClick);
	}
	
	public void OnTalkClick()
	{
		if(GameApp.Instance.SelfData.IsClickBtn==false)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			TalkType = 8002;
			BoardGirlPlay();
			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PeddlerPage, UIButtonRecordTable.buttonName.boardGirl);
		}
	}
	
	/// <summary>
	/// A closed shop remaps 8001, 8002 and 8004 to 8006, 8007 and 8008 before the lookup. Fixed
	/// talks reset TalkOrder, while random talks pass it by ref so the sequence continues between
	/// taps. Other values, including the remapped ones on a later call, match no case and do
	/// nothing.
	/// </summary>
	public void BoardGirlPlay()
	{
		switch(TalkType)
		{
		case 8001:
			if (!Game.PlayerData.Instance.timeShop.isOpen) {
				TalkType = 8006;
			}
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType,TalkType,ref TalkID,ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 8002:
			
			if (!Game.PlayerData.Instance.timeShop.isOpen) {
				TalkType = 8007;
			}
			CommonData.Instance.ShopTalkTable.GetRandomTalk(ShopType,TalkType,ref TalkID,ref GroupID,ref TalkOrder);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 8003:
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType,TalkType,ref TalkID,ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 8004:
			if (!Game.PlayerData.Instance.timeShop.isOpen) {
				TalkType = 8008;
			}
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType,TalkType,ref TalkID,ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 8005:
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType,TalkType,ref TalkID,ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		}
		
	}
	
	/// <summary>
	/// Each list is expected to have at least two entries. Entry 0 becomes the looping wait clip
	/// that Update replays, and entry 1 is played or blended once if its clip loaded.
	/// </summary>
	private void SetPlayAnimation(int groupID)
	{
		string[] _motion = CommonData.Instance.ShopTalkTable.Data[groupID].Motion.Split(new char[]{';'});
		CheckClipExist( _motion );
		waitMotion = _motion[0];
		if (GirlAnimation.GetClip( _motion[1] ) != null)
		{
			GirlAnimation .Play(_motion[1]);
		}
		string[] _face = CommonData.Instance.ShopTalkTable.Data[groupID].Face.Split(new char[]{';'});
		CheckClipExist( _face );
		waitFace = _face[0];
		if (GirlAnimation.GetClip( _face[1] ) != null)
		{
			GirlAnimation .Blend(_face[1] );
		}
	}

	/// <summary>
	/// Indexing the Animation by name gives a null state for a missing clip. Missing first entries
	/// are added as loops and the rest with the default wrap mode.
	/// </summary>
	private void CheckClipExist(string[] motionList)
	{
		for (int i = 0; i < motionList.Length; i++)
		{
			if (!GirlAnimation[motionList[i]])
			{
				if (i == 0)
				{
					AddAnimationClip(motionList[i], WrapMode.Loop);
				}
				else
				{
					AddAnimationClip(motionList[i], WrapMode.Default);
				}
			}
		}
	}
	/// <summary>
	/// Empty names and clips already present are skipped. Resources is tried first, then an asset
	/// bundle from streaming assets, which Unload(false) releases while keeping the loaded clip.
	/// The clip is instantiated so the wrap mode is set on a copy rather than on the loaded asset.
	/// </summary>
	private void AddAnimationClip(string clipName, WrapMode wrapMode)
	{
		AnimationClip clip = null;
		if (!string.IsNullOrEmpty (clipName)) {
			if (GirlAnimation.GetClip (clipName) == null) {
				clip = Resources.Load ("animation/" + clipName) as AnimationClip;
				if (clip == null) {
					AssetBundle ssb = ReadAssetFile.GetRawFromStreamingAssets (clipName);
					if (ssb != null) {
						clip = ssb.Load (clipName) as AnimationClip;
						ssb.Unload (false);
					}
				}
			}
		}
		if (clip != null) {
			clip = Instantiate (clip) as AnimationClip;
			clip.wrapMode = wrapMode;
			GirlAnimation.AddClip (clip, clipName);
		}
	}

	/* Shop Manager */
	private void ShopManagerSignUp()
	{
		// Registers this page with ShopManager, and hides the previous and next arrows when fewer
		// than two shops are available.
		ShopManager.Instance.ShopPageName = "TimeShopPage";
		ShopManager.Instance.GetAvailableShop();
		if (ShopManager.Instance.AvailableShopList.Count < 2)
		{
			ShopToLeftBtn.SetActive(false);
			ShopToRightBtn.SetActive(false);
		}
	}

	private void SetupShopManagerBtn()
	{
		// Runs from SetupItems on each fresh prefab instance, so the handlers are added once per
		// instance.
		ShopManagerBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5002701);
		EventDelegate.Add(ShopManagerBtn.GetComponent<UIButton>().onClick, OnShopManagerClick);
		EventDelegate.Add(ShopToLeftBtn.GetComponent<UIButton>().onClick, OnShopToLeftClick);
		EventDelegate.Add(ShopToRightBtn.GetComponent<UIButton>().onClick, OnShopToRightClick);
 	}

	/// <summary>
	/// The ShopList prefab is placed at z = -50 and every child is moved to the Default layer
	/// before init.
	/// </summary>
	private void OnShopManagerClick()
	{
		GameObject list = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ShopList") as GameObject);
		list.transform.localPosition = Vector3.back * 50;
		list.layer = LayerMask.NameToLayer("Default");
		Transform[] _childTransform = list.GetComponentsInChildren<Transform> ();
		for (int ii = 0; ii < _childTransform.Length; ii++) {
			_childTransform [ii].gameObject.layer = LayerMask.NameToLayer ("Default");
		}
		list.GetComponent<ShopList>().init();
	}

	private void OnShopToLeftClick()
	{
		ShopManager.Instance.GotoShopPage_Prev();
		return;
	}

	private void OnShopToRightClick()
	{
		 ShopManager.Instance.GotoShopPage_Next();
		 return;
	}

	
	/// <summary>
	/// Destroys only contents and keeps panel, so SetupUIWidgets recreates contents under the
	/// existing panel when the page is shown again.
	/// </summary>
	private void FakeHiding()
	{
		DestroyImmediate(contents);
		CleanPart ();
	}
	
	private void CleanPart()
	{
		contents = null;
	}
	
	private void CleanUp()
	{
		CleanPart ();
		panel= null;
	}
	
	/// <summary>
	/// Nulls panel and contents and releases this page's object references through MRelease.
	/// </summary>
	private void OnDestroy()
	{
		CleanUp ();
		MRelease.ClearAllObjectPoint(this);
	}
}
