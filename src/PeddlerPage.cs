/*
 * A shop page that lists the items of the player's current free-shop group in a horizontal scroll
 * list, sells them for gold or silver coins, and sells a paid reset that swaps the item set. Show
 * builds the page through SetupUIWidgets, which creates the PeddlerPanel prefab, binds one list
 * slot per table entry and loads an animated clerk model whose talk line and clips follow
 * TalkType. Purchases and resets are sent through GameApp's MessageHandler, and their callbacks
 * refresh the top frame and rebind or rebuild the list. Update rewrites the two info labels every
 * frame and returns the clerk to its looping wait clips. Teardown has two levels: FakeHiding drops
 * only the contents object when another page is pushed on top, while Hide destroys the whole
 * panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;

/// <summary>
/// Show and BackShow both rebuild the UI, so coming back after FakeHiding recreates the contents
/// object under the panel that was kept.
/// </summary>
public class PeddlerPage : UIPageManager.UIPage
{
	/// <summary>
	/// Item data that the list slots read by index; slot i shows AllData[i], so its order must
	/// match the slot order made by SetItems_ScrollPanel.
	/// </summary>
	FreeShop[] AllData = new FreeShop[0];
	/// <summary>
	/// Scratch list filled by the group filter in EnterPage and PushUrged, copied into AllData and
	/// then cleared again.
	/// </summary>
	List<FreeShop> all_data = new List<FreeShop>();
	public AnimationCurve aniCurve;
	GameObject panel;
	GameObject contents;
	UIPageManager manager;
	TopFrame topframe;

	int PlayerBagSize { get { return GameApp.Instance.SelfData.CardCapacity; } }
	/// <summary>
	/// The setter ignores the assigned value and snapshots all_data instead, so it has to run
	/// before all_data is cleared, as EnterPage does.
	/// </summary>
	public FreeShop[] ALLData { get{ return AllData; } set { AllData = all_data.ToArray(); } }
	public override string Name { get { return "PeddlerPage"; } }

	/// <summary>
	/// leaveCooldown is reset here so the title bar's exit buttons work again after an earlier exit
	/// from this page set it.
	/// </summary>
	public override void Show(UIPageManager.UIPage p)
	{
		Main.Instance.topFrame.PushTopObj ();
		Main.Instance.topFrame.infomodelcamera.enabled = false;
		Main.Instance.topFrame.modelCamera.enabled = true;
		leaveCooldown = false;

		showPage = p;
		SetupUIWidgets (p.PagePanel.gameObject);
		EnterPage (0);
		// The DayPassPage is pushed on top of this page right after it is built, and only outside
		// training.
		if(DayPassPage.DayPast && !CourseManager.IsTraining){
			manager.PushPage ("DayPassPage");
		}
	}

	/// <summary>
	/// Reverses the camera swap done in Show, and destroys the panel at once instead of at the end
	/// of the frame, so nothing is left over if Show runs again soon after.
	/// </summary>
	public override void Hide()
	{
		Main.Instance.topFrame.infomodelcamera.enabled = true;
		Main.Instance.topFrame.modelCamera.enabled = false;
		DestroyImmediate(panel);
		CleanUp ();
	}

	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}

	public override void BackShow(UIPageManager.UIPage p)
	{
		Show(p);
	}

	/// <summary>
	/// Only contents is destroyed and panel is kept, so BackShow -&gt; Show -&gt; SetupUIWidgets
	/// builds fresh contents under the same panel.
	/// </summary>
	public override void PushPageHide()
	{
		FakeHiding();
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	/// <summary>
	/// contents doubles as a "built" flag: while it exists, further Show calls build nothing, and
	/// panel is created only once until Hide clears it.
	/// </summary>
	void SetupUIWidgets(GameObject parent)
	{
		
		if (contents != null)
		{
			return;
		}
		if(panel == null){
			panel = NGUITools.AddChild(parent);
			panel.name = "PeddlerPagePanel";
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild(panel);
		contents.name = "PeddlerPagePanelContents";
		contents.AddComponent<UIPanel>();

		contents.transform.localPosition = Vector3.zero;
		// SetupItems must run first, because it creates the prefab whose WidgetsCollector backs
		// every widget property used by SetupStoreBar, ShopManagerSignUp and BoardGirlPlay;
		// BoardGirlPlay also needs the Animation component that LoadBoardGirl adds.
		SetupItems ();
		SetupAniTop ();
		SetupStoreBar ();
		LoadBoardGirl ();

		ShopManagerSignUp ();

		// TalkType 1001 is the talk used when the page is first built; BoardGirlPlay reads it to
		// choose a fixed line.
		TalkType = 1001;
		BoardGirlPlay ();
	}

	/// <summary>
	/// Each widget property indexes the prefab's WidgetsCollector.collects list, so the indexes are
	/// tied to the prefab's slot order; they return null only before SetupItems has set
	/// widgetCollector.
	/// </summary>
	GameObject PushButton    { get { return widgetCollector ?  widgetCollector.collects [0] as GameObject : null; } }
	UILabel LabelInfoTop { get { return widgetCollector ? (widgetCollector.collects [3] as GameObject).GetComponent<UILabel>() : null; } }
	UILabel LabelInfoDown { get { return widgetCollector ? (widgetCollector.collects [4] as GameObject).GetComponent<UILabel>() : null; } }
	GameObject PeddlerScrollPanel 	{ get { return widgetCollector ?  widgetCollector.collects [5] as GameObject : null; } }
	GameObject tmpADTexture 	 { get { return widgetCollector ?  widgetCollector.collects [6] as GameObject : null; } }
	GameObject AD_parent 	 { get { return widgetCollector ?  widgetCollector.collects [7] as GameObject : null; } }
	GameObject BoardGirlparent { get { return widgetCollector ? widgetCollector.collects [8] as GameObject : null; } }
	GameObject TalkLabel 	 { get { return widgetCollector ?  widgetCollector.collects [10] as GameObject : null; } }
	GameObject TalkBtn 			 { get { return widgetCollector ?  widgetCollector.collects [11] as GameObject : null; } }
	GameObject ShopManagerBtn 		 { get { return widgetCollector ?  widgetCollector.collects [12] as GameObject : null; } }
	GameObject ShopToLeftBtn 		 { get { return widgetCollector ?  widgetCollector.collects [13] as GameObject : null; } }
	GameObject ShopToRightBtn 		 { get { return widgetCollector ?  widgetCollector.collects [14] as GameObject : null; } }

	/// <summary>
	/// The reset price comes from MoreNumTable row 100011 at index ResetCount + 1, which is the
	/// price of the next reset; for example, after two resets, element 3 is shown.
	/// </summary>
	void SetupStoreBar()
	{
		SetupBtn (PushButton, 5000664, "pushButton");
		LabelInfoDown.text = string.Format (MainUIGeneral.FormatString (5000663),
			CommonData.Instance.MoreNumTable.GetMoreNumData (100011) [PlayerData.Instance.freedomShop.ResetCount (PlayerData.FreedomShopType.FreedomShop) + 1]);
	}

	/// <summary>
	/// onClick is cleared before the handler is added so that repeated setup never stacks duplicate
	/// handlers; the label text is set only when the button has a ButtonLabel child.
	/// </summary>
	void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		if (button.transform.FindChild ("ButtonLabel") != null)
		{
			button.transform.FindChild ("ButtonLabel").GetComponent<UILabel> ().text = CommonData.Instance.TranslatedString (textID);
		}
		button.GetComponent<UIButton> ().onClick.Clear ();
		EventDelegate.Add(button.GetComponent<UIButton> ().onClick, OnBarBtnClicked);
		MainUIGeneral.AddUIButtonSoundPlayer (button, MainUIGeneral.SoundAgree);
	}

	/// <summary>
	/// The reset button first shows a confirm dialog with the next reset number and its cost; on OK
	/// it compares the cost with GoldCoin, then either offers the coin store or sends the reset
	/// through OnBtnPushUrged.
	/// </summary>
	void OnBarBtnClicked()
	{
		GameObject clickObj = UIButton.current.gameObject;
		// IsClickBtn, together with Main.BtnClickCD, acts as a shared debounce: a second tap is
		// ignored until that cooldown clears the flag.
		if(!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD ();
			UIButtonRecordTable.Instance.sendRecord (UIButtonRecordTable.pageName.PeddlerPage, UIButtonRecordTable.buttonName.resetShopItems, false);
			if(clickObj == PushButton)
			{

				UIMessageBox.Show (PagePanel,
					CommonData.Instance.TranslatedString (5000031), string.Format (MainUIGeneral.FormatString (8000004), 
						(PlayerData.Instance.freedomShop.ResetCount (PlayerData.FreedomShopType.FreedomShop) + 1).ToString()) + "\n\n" +
				CommonData.Instance.TranslatedString (8000002) + string.Format(MainUIGeneral.FormatString (8000007),
						CommonData.Instance.MoreNumTable.GetMoreNumData (100011)[PlayerData.Instance.freedomShop.ResetCount (PlayerData.FreedomShopType.FreedomShop) + 1].ToString()),
					CommonData.Instance.TranslatedString (5000660), delegate {
						// The comparison is strict, so a cost equal to the gold balance is allowed
						// and goes on to the reset request.
						if (CommonData.Instance.MoreNumTable.GetMoreNumData (100011) [PlayerData.Instance.freedomShop.ResetCount (PlayerData.FreedomShopType.FreedomShop) + 1] > GameApp.Instance.SelfData.GoldCoin) {
							// isPeddler is a static flag set just before the player is sent to the
							// coin store.
							isPeddler = true;
							UIMessageBox.Show (PagePanel,
								CommonData.Instance.TranslatedString (5000031), CommonData.Instance.TranslatedString (5001111), CommonData.Instance.TranslatedString (8000001), delegate {
									CoinBuy ();
								}, CommonData.Instance.TranslatedString (5000661), delegate {
							});
						} else {
							OnBtnPushUrged ();
						}
					}, CommonData.Instance.TranslatedString (5000661), delegate {
				});

			}
		}
	}

	GameObject aniTop;
	void SetupAniTop()
	{
		
		// The title bar gets LeavePage and GotoMainPage as its two button callbacks; both share
		// leaveCooldown, so only the first tap takes effect.
		UIGeneralTopTitle t = UIGeneralTopTitle.ShowTop (contents, CommonData.Instance.TranslatedString(5000601), LeavePage, GotoMainPage);
		aniTop = t.gameObject;

	}

	/// <summary>
	/// Plays talk 1004, slides the title buttons to the screen edges and the top frame off the top,
	/// then after 45 frames pops to the root page and opens MainPage; unlike LeavePage, it sends
	/// the course step inside that delayed callback.
	/// </summary>
	void GotoMainPage(){
		if(!leaveCooldown){
			leaveCooldown = true;
			TalkType = 1004;
			BoardGirlPlay();
			TweenPosition.Begin (aniTop.GetComponent<UIGeneralTopTitle> ().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x/2,120.0f,-5f));
			TweenPosition.Begin (aniTop.GetComponent<UIGeneralTopTitle> ().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x/2,120.0f,-5f));
			// Target x is half the screen width minus 905; with a 1136-wide screen that is 568 -
			// 888 - 17 = -337, and y is half the screen height plus 115.
			TweenPosition.Begin (Main.Instance.topFrame.topObj, 0.2f, new Vector3 (0 + ((Main.Instance.GetGameeScreenSize().x / 2 - 888)-17),Main.Instance.GetGameeScreenSize().y/2+115, Main.Instance.topFrame.topObj.transform.localPosition.z));
			TweenPosition.Begin (Main.Instance.topFrame.topBack, 0.2f, new Vector3(0,Main.Instance.GetGameeScreenSize().y/2+120,0));
			CDaemon.CallAfterFrames (45, delegate
				{
					CourseManager.Instance.NextStepForSendMessage ();
					manager.PopPagesTo(0);
					manager.PushPage("MainPage");
				});
		}
	}

	/// <summary>
	/// Rebuilds the whole item area after a reset: the old prefab is destroyed, the top frame and
	/// the free-shop timer are refreshed, the list and store bar are rebuilt, and talk 1005 is
	/// played.
	/// </summary>
	public void FreeShopAutoReset()
	{
		if (peddlerPanel) {
			// Unity's Destroy takes effect at the end of the frame, so the widget properties still
			// reach the old prefab until SetupItems below replaces widgetCollector.
			Destroy (peddlerPanel.gameObject);
		}
		topframe.Refresh ();
		Main.Instance.RefreshFreeShopTime ();

		SetItems_ScrollPanel ();
		LabelInfoDown.text = string.Format (MainUIGeneral.FormatString (5000663),
			CommonData.Instance.MoreNumTable.GetMoreNumData (100011) [PlayerData.Instance.freedomShop.ResetCount (PlayerData.FreedomShopType.FreedomShop) + 1]);

		SetupItems ();
		SetupStoreBar ();

		TalkType = 1005;
		BoardGirlPlay ();
		PushUrged (0);
		LabelInfoTop.text = string.Format (MainUIGeneral.FormatString (5000662),
			Main.Instance.freeShop);
	}

	/// <summary>
	/// Rebuilds AllData and itemCount from the FreeShopTable entries whose Group equals the
	/// player's current group and whose Version is above zero. For example, ids [11, 12, 13] with
	/// groups [1, 2, 1] and group 1 give AllData = {11, 13} and itemCount = 2. It runs on Show,
	/// before each list build and after each purchase.
	/// </summary>
	public void EnterPage(int to)
	{
		if (LabelInfoDown != null) {
			LabelInfoDown.text = string.Format (MainUIGeneral.FormatString (5000663),
				CommonData.Instance.MoreNumTable.GetMoreNumData (100011) [PlayerData.Instance.freedomShop.ResetCount (PlayerData.FreedomShopType.FreedomShop) + 1]);
		}
		// This local GroupID is the shop group and is separate from the GroupID field used by the
		// clerk's talk.
		int GroupID = PlayerData.Instance.freedomShop.GroupID (PlayerData.FreedomShopType.FreedomShop);

		page = to;
		List<int> randTemp = CommonData.Instance.FreeShopTable.FreeShopData;
		for (int i = 0; i < randTemp.Count; i++) 
		{
			if((CommonData.Instance.FreeShopTable.GetFreeShopData (randTemp [i]).Group == GroupID) && (CommonData.Instance.FreeShopTable.GetFreeShopData (randTemp [i]).Version > 0)){
				all_data.Add(CommonData.Instance.FreeShopTable.GetFreeShopData (randTemp[i]));
			}
		}
		ALLData = all_data.ToArray ();
		itemCount = all_data.Count;
		// Clearing leaves all_data empty, so the next call does not append onto old entries.
		all_data.Clear ();
	}

	public GameObject peddlerPanel;
	WidgetsCollector widgetCollector;
	public TouchScrollPanel itemPanel;
	List<GameObject> peddlerStoreItem;
	GameObject model;
	GameObject[] Btn;
	int page;
	int itemCount;
	List<Bulletin> bulletin;
	Bulletin lastBull;
	UIPageManager.UIPage showPage;

	/// <summary>
	/// Creates a new PeddlerPanel prefab under contents and captures its WidgetsCollector. Every
	/// widget property depends on that capture, so the talk button, list, label and shop buttons
	/// are set up only after it.
	/// </summary>
	public void SetupItems()
	{
		TouchScrollPanel.Properties p = new TouchScrollPanel.Properties ();
		p.Data = new object[]{};

		peddlerPanel = NGUITools.AddChild(contents,Resources.Load("UILocal/Prefabs/PeddlerPanel") as GameObject);
		widgetCollector = peddlerPanel.GetComponent<WidgetsCollector>();

		SetupTalkBtn ();

		SetItems_ScrollPanel ();

		LabelInfoTop.text = string.Format (MainUIGeneral.FormatString (5000662),
			Main.Instance.freeShop);

		SetupShopManagerBtn ();
	}

	/// <summary>
	/// ScrollPanel.init makes itemCount horizontal slots, and slot i is bound to ALLData[i].
	/// Because EnterPage runs first, the slot count and the array come from the same filter pass.
	/// </summary>
	void SetItems_ScrollPanel(){

		EnterPage (0);

		GameObject ScrollObjParent = PeddlerScrollPanel.GetComponent<ScrollPanel> ().ObjParent;

		peddlerStoreItem = PeddlerScrollPanel.GetComponent<ScrollPanel> ().init (itemCount, Resources.Load("UILocal/Prefabs/StoreIntegrateItemV2") as GameObject, UIScrollView.Movement.Horizontal, true);
		for(int i = 0; i < peddlerStoreItem.Count; i++){
			peddlerStoreItem [i].GetComponent<StoreIntegrateItemV2> ().Button.onClick.Clear ();
			// Every slot shares the OnBtnClicked handler; the handler finds its item through the
			// clicked button's parent.
			EventDelegate.Add (peddlerStoreItem [i].GetComponent<StoreIntegrateItemV2> ().Button.onClick, OnBtnClicked);
			peddlerStoreItem [i].GetComponent<StoreIntegrateItemV2> ().FreeShop = ALLData [i];
			peddlerStoreItem [i].name = string.Format ("peddlerItem_{0}", i);
		}

	}

	void MakeItem(GameObject aniItem, object data, string callbackAdapter)
	{
		StoreIntegrateItemV2 item_obj = aniItem.GetComponent<StoreIntegrateItemV2>();
		item_obj.FreeShop = data as FreeShop;


		if (item_obj.Button.GetComponent <UIButtonMessage>()== null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer (item_obj.Button.gameObject, "Sound/UI/UI_sgear");
			MainUIGeneral.AddUIButtonMessage(item_obj.Button.gameObject, gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddUIButtonMessage(item_obj.cardbuttonobj.gameObject, gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer (item_obj.Button.gameObject);
		}
	}

	void CheckBuy (int id)
	{
		NormalShop shopData = CommonData.Instance.NormalShopTable.GetNormalShopData (id);
		int dailyPurchased = PlayerData.Instance.dailyPurchaseCount [shopData.ID];

		if (GameApp.Instance.SelfData.GoldCoin <
			CommonData.Instance.MoreNumTable.GetMoreNumData (shopData.Price) [dailyPurchased + 1]) {
			UIMessageBox.Show (PagePanel,
				CommonData.Instance.TranslatedString (5000031), CommonData.Instance.TranslatedString (5001111), CommonData.Instance.TranslatedString (8000001), delegate {
					FakeHiding ();
					manager.PushPage ("StoreCoinSelectPage");
				}, CommonData.Instance.TranslatedString (5000661), delegate {
			});
		}
		else if (dailyPurchased >= CommonData.Instance.VipTable [GameApp.Instance.SelfData.vipLevel].maxCoinPurchase) {
			VipEntry data = CommonData.Instance.VipTable [GameApp.Instance.SelfData.vipLevel + 1];
			if(data != null){
			UIMessageBox.Show (PagePanel,
				CommonData.Instance.TranslatedString (5000031), MainUIGeneral.FormatString (8000029), CommonData.Instance.TranslatedString (8000023), delegate {
					FakeHiding ();
					manager.PushPage ("StoreCoinSelectPage");
				}, CommonData.Instance.TranslatedString (5000661), delegate {
			});
			}
			else if(data == null){
				UIMessageBoxInfo info = new UIMessageBoxInfo ();
				info.title = CommonData.Instance.TranslatedString (5000031);
				info.infomation = CommonData.Instance.TranslatedString (5000686);
				info.okString = CommonData.Instance.TranslatedString (5000014);
				UIMessageBox.Show (info, PagePanel, new System.Action[] { null });
			}
		} else {
			MessageHandler handler = GameApp.Instance.MsgHandler;
			handler.Purchase (Shop.Normal, shopData.ID, CheckBuy_normal);
		}
	}

	/// <summary>
	/// Set by Update while NGUI reports a drag and cleared on the next press, so releasing a drag
	/// over an item does not count as a purchase tap.
	/// </summary>
	bool isDragging = false;

	#region UI callback

	void OnPress(bool isPressed)
	{
		isDragging = false;
	}

	/// <summary>
	/// Taps are ignored while CourseManager.Step is non-empty or while a drag is in progress. Only
	/// items with Money 1 or 2 open the confirm dialog; any other Money value does nothing.
	/// </summary>
	public void OnBtnClicked()
	{
		GameObject clickObj = UIButton.current.gameObject;

		if (CourseManager.Step != string.Empty) {
			return;
		}

		if(isDragging)
			return;

		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD ();
			GameAudioManager.PlaySound (MainUIGeneral.SoundAgree);
			Game.FreeShop data = clickObj.transform.parent.GetComponent<StoreIntegrateItemV2>().FreeShop;
			if (data != null) {
				if (data.Money == 1) {
					FreeShopCheck (clickObj,data.ID,data.Money);
				} else if (data.Money == 2) {
					FreeShopCheck (clickObj,data.ID,data.Money);
				}
			}
		}
	}

	/// <summary>
	/// Builds the item confirm dialog from the slot's title and price labels and from the
	/// introduction text of a default card made from the item's ItemID; its OK action calls
	/// FreeShopAdd.
	/// </summary>
	void FreeShopCheck(GameObject obj,int ID,int Money){
		UILabel tex = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().titleLabel;
		UILabel tex2 = obj.transform.parent.GetComponent<StoreIntegrateItemV2> ().price;
		int CoinType = 0;
		if (Money == 1) {
			CoinType = 8000007;
		}
		else if (Money == 2) {
			CoinType = 8000008;
		}

		List<Game.Card> cards = new List<Game.Card> ();
		foreach (Game.Card card in GameApp.Instance.SelfData.CardAlbum.Values) 
		{
			if (card.Info.Type == CardType.General) {
				cards.Add (card);
			}
		}

		Game.FreeShop data = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().FreeShop;

		UIMessageBoxInfo info = new UIMessageBoxInfo();
		info.title = CommonData.Instance.TranslatedString(5110021);
		info.infomation = tex.text;
		string str = string.Format(tex2.text);
		Card skill = MainUIGeneral.GenerateDefaultCard (data.ItemID, false);
		string dec = null;
		dec = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[skill.InfoID].Introduction);
		info.okString = CommonData.Instance.TranslatedString(5040288);
		UIMessageBox.ShowCardpeddler (info, PagePanel,Money,str, dec, data.ItemID, new System.Action[] {
			() => { 
				FreeShopAdd(ID,obj);
			},
			() => {

			}});
	}

	/// <summary>
	/// Rereads the slot's item when OK is pressed. Money 1 is checked against GoldCoin and Money 2
	/// against SilverCoin, each with a strict greater-than. A shortfall opens the coin store for
	/// gold or the top frame's money dialog for silver; otherwise a Freedom purchase is sent with
	/// CheckBuy as its callback.
	/// </summary>
	void FreeShopAdd(int ID ,GameObject src)
	{
		FreeShop itemData = src.transform.parent.GetComponent<StoreIntegrateItemV2>().FreeShop;
		if (itemData.Money == 1) {
			if (itemData.Price > GameApp.Instance.SelfData.GoldCoin) {
				UIMessageBox.Show (PagePanel,
					CommonData.Instance.TranslatedString (5000031), CommonData.Instance.TranslatedString (5001111), CommonData.Instance.TranslatedString (8000001), delegate {
						FakeHiding ();
						manager.PushPage ("StoreCoinSelectPage");
					}, CommonData.Instance.TranslatedString (5000661), delegate {
				});
			} else {
				MessageHandler handler = GameApp.Instance.MsgHandler;
				handler.Purchase (Shop.Freedom, ID, CheckBuy);
			}
		} else if (itemData.Money == 2) {
			if (itemData.Price > GameApp.Instance.SelfData.SilverCoin) {
				UIMessageBox.Show (PagePanel,
					CommonData.Instance.TranslatedString (5000031), CommonData.Instance.TranslatedString (5066643), CommonData.Instance.TranslatedString (5000608), delegate {
						Main.Instance.topFrame.BuyMoneyMessage(null);
					}, CommonData.Instance.TranslatedString (5000661), delegate{
				});
			} else {
				MessageHandler handler = GameApp.Instance.MsgHandler;
				handler.Purchase (Shop.Freedom, ID, CheckBuy);
			}
		}

	}

	/// <summary>
	/// Purchase callback: EnterPage runs first so AllData follows the updated player state even on
	/// failure. Success plays talk 1003 and rebinds the slots, and failure shows a message on the
	/// contents panel.
	/// </summary>
	void CheckBuy(bool ok, CJsonValue json, List<Game.Card> cards)
	{
		EnterPage (0);
		topframe.Refresh ();
		if(ok)
		{
			TalkType = 1003;
			BoardGirlPlay ();

			afterBuyRefresh ();
		}
		else if(!ok)
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo ();
			info.title = CommonData.Instance.TranslatedString (5000031);
			info.infomation = MainUIGeneral.FormatString(5001121);
			info.okString = CommonData.Instance.TranslatedString (5000014);
			UIMessageBox.Show (info, contents.GetComponent<UIPanel>(), new System.Action[] { null });
		}
	}

	void CheckBuy_normal(bool ok, CJsonValue json, List<Game.Card> cards)
	{
		topframe.Refresh ();
		if(ok)
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo ();
			info.title = CommonData.Instance.TranslatedString (5000031);
			info.infomation = MainUIGeneral.FormatString(5001120);
			info.okString = CommonData.Instance.TranslatedString (5000014);
			UIMessageBox.Show (info, PagePanel, new System.Action[] { null });
		}
		else if(!ok)
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo ();
			info.title = CommonData.Instance.TranslatedString (5000031);
			info.infomation = MainUIGeneral.FormatString(5001121);
			info.okString = CommonData.Instance.TranslatedString (5000014);
			UIMessageBox.Show (info, contents.GetComponent<UIPanel>(), new System.Action[] { null });
		}
	}

	/// <summary>
	/// Rebinds the existing slots in place without recreating them. The slot count stays as it was
	/// at build time, so ALLData must hold at least that many entries for the indexing to stay in
	/// range.
	/// </summary>
	void afterBuyRefresh()
	{
		for(int i = 0; i < peddlerStoreItem.Count; i++){
			EnterPage (0);
			peddlerStoreItem [i].GetComponent<StoreIntegrateItemV2> ().Button.onClick.Clear ();
			EventDelegate.Add (peddlerStoreItem [i].GetComponent<StoreIntegrateItemV2> ().Button.onClick, OnBtnClicked);
			peddlerStoreItem [i].GetComponent<StoreIntegrateItemV2> ().FreeShop = ALLData [i];
			peddlerStoreItem [i].name = string.Format ("peddlerItem_{0}", i);
		}
	}

	#endregion

	/// <summary>
	/// Methods that use topframe depend on Start having run before them.
	/// </summary>
	void Start()
	{
		topframe = Main.Instance.topFrame;
	}

	/// <summary>
	/// Rewrites both info labels every frame, so Main.freeShop and the next reset price stay
	/// current without any explicit refresh.
	/// </summary>
	void Update()
	{
		if(UICamera.isDragging)
		{
			isDragging=true;
		}
		if(LabelInfoTop != null && LabelInfoDown != null)
		{
			LabelInfoTop.text = string.Format (MainUIGeneral.FormatString (5000662),
				Main.Instance.freeShop);

			LabelInfoDown.text = string.Format (MainUIGeneral.FormatString (5000663),
				CommonData.Instance.MoreNumTable.GetMoreNumData (100011) [PlayerData.Instance.freedomShop.ResetCount (PlayerData.FreedomShopType.FreedomShop) + 1]);
		}
		// Once a one-shot clip set by SetPlayAnimation stops, the clerk falls back to the looping
		// wait motion and face.
		if (GirlAnimation != null && !GirlAnimation.isPlaying && waitMotion != string.Empty) {
			GirlAnimation.Play(waitMotion);
			GirlAnimation.Blend(waitFace);
		}
	}

	void OnBtnBackPage(bool isLeft)
	{
		if(!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			if(isLeft)
			{
				for(int i = 0;i < 6;i++){
					StartCoroutine(DelayTweenPos(i));
				}
				TweenPosition.Begin (widgetCollector.gameObject, 0.3f, new Vector3 (-1136, 85, 0));
				TweenPosition.Begin (aniTop.gameObject, 0.3f, new Vector3 (aniTop.gameObject.transform.localPosition.x,aniTop.gameObject.transform.localPosition.y + 80,aniTop.gameObject.transform.localPosition.z));
				Invoke ("LeavePage", 0.4f);
			}
		}
	}

	IEnumerator DelayTweenPos(int i){
		yield return new WaitForSeconds (0.1f);
	}
	/// <summary>
	/// Guards LeavePage and GotoMainPage against running twice and is cleared again in Show.
	/// </summary>
	bool leaveCooldown = false;
	/// <summary>
	/// Same exit sequence as GotoMainPage, except that the course step is sent immediately rather
	/// than after the 45-frame delay.
	/// </summary>
	void LeavePage(){
		if(!leaveCooldown){
			leaveCooldown = true;
			CourseManager.Instance.NextStepForSendMessage ();
			TalkType = 1004;
			BoardGirlPlay ();
			TweenPosition.Begin (aniTop.GetComponent<UIGeneralTopTitle> ().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x/2,120.0f,-5f));
			TweenPosition.Begin (aniTop.GetComponent<UIGeneralTopTitle> ().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x/2,120.0f,-5f));
			TweenPosition.Begin (Main.Instance.topFrame.topObj, 0.2f, new Vector3 (0 + ((Main.Instance.GetGameeScreenSize().x / 2 - 888)-17),Main.Instance.GetGameeScreenSize().y/2+115, Main.Instance.topFrame.topObj.transform.localPosition.z));
			TweenPosition.Begin (Main.Instance.topFrame.topBack, 0.2f, new Vector3(0,Main.Instance.GetGameeScreenSize().y/2+120,0));
			CDaemon.CallAfterFrames (45, delegate
				{
					manager.PopPagesTo(0);
					manager.PushPage("MainPage");
				});
		}
	}

	void OnQAInfoBtn()
	{
		if(!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD ();
			GameAudioManager.PlaySound (MainUIGeneral.SoundAgree);
			GameObject tmpObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
			tmpObj.GetComponent<PageQAInfo>().ShowInfo(507008,false);
			tmpObj.transform.localPosition = Vector3.back * 600;
		}
	}

	/// <summary>
	/// FakeHiding runs before the push, so contents is gone while the coin store is shown and is
	/// rebuilt by BackShow on return.
	/// </summary>
	void CoinBuy()
	{
		FakeHiding();
		manager.PushPage("StoreCoinSelectPage");
	}
	/// <summary>
	/// Static, so it stays shared across page instances.
	/// </summary>
	public static bool isPeddler = false;
	void OnBtnPush(bool isRight)
	{
		if(!isRight)
		{
			
			UIMessageBox.Show (PagePanel,
				CommonData.Instance.TranslatedString (5000031), string.Format(MainUIGeneral.FormatString (8000004), 
					(PlayerData.Instance.freedomShop.ResetCount (PlayerData.FreedomShopType.FreedomShop) + 1).ToString()) + "\n\n" +
				CommonData.Instance.TranslatedString (8000002) + string.Format(MainUIGeneral.FormatString (8000007),
					CommonData.Instance.MoreNumTable.GetMoreNumData (100011)[PlayerData.Instance.freedomShop.ResetCount (PlayerData.FreedomShopType.FreedomShop) + 1].ToString()),
				CommonData.Instance.TranslatedString (5000660), delegate {
					if(CommonData.Instance.MoreNumTable.GetMoreNumData (100011)[PlayerData.Instance.freedomShop.ResetCount (PlayerData.FreedomShopType.FreedomShop) + 1] > GameApp.Instance.SelfData.GoldCoin ){
						isPeddler = true;
						UIMessageBox.Show (PagePanel,
							CommonData.Instance.TranslatedString (5000031), CommonData.Instance.TranslatedString (5001111), CommonData.Instance.TranslatedString (8000001), delegate {
								CoinBuy ();
							}, CommonData.Instance.TranslatedString (5000661), delegate {
						});
					}
					else{
						OnBtnPushUrged ();
					}
				}, CommonData.Instance.TranslatedString (5000661), delegate {
			});
		}
	}

	/// <summary>
	/// The OnPurchaseProduct listener is replaced by assignment, so it overrides whatever listener
	/// was set before, and then one ResetShop product is requested. On OK the reply is acknowledged
	/// and the item area is rebuilt just as in FreeShopAutoReset, with a cash sound. Every other
	/// result or error code shows the same failure message.
	/// </summary>
	void OnBtnPushUrged()
	{
		MessageHandler handler = GameApp.Instance.MsgHandler;
		handler.Listener.OnPurchaseProduct = delegate(WebMsg webMsg) {
			PurchaseProductMsg msg = (PurchaseProductMsg)webMsg;
			if(msg.ErrorCode == ErrorCode.None)
			{
				if (msg.m_Result == PurchaseProductResult.OK)
				{
					handler.sendResponse(true);
					if (peddlerPanel) {
						Destroy (peddlerPanel.gameObject);
					}
					topframe.Refresh();
					Main.Instance.RefreshFreeShopTime();

					LabelInfoDown.text = string.Format (MainUIGeneral.FormatString (5000663),
						CommonData.Instance.MoreNumTable.GetMoreNumData (100011)[PlayerData.Instance.freedomShop.ResetCount (PlayerData.FreedomShopType.FreedomShop) + 1]);
					SetupItems ();
					SetupStoreBar ();
					TalkType = 1005;
					BoardGirlPlay ();
					PushUrged (0);
					GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash");
				}
				else if (msg.m_Result == PurchaseProductResult.NotEnoughtCoin)
				{
					UIMessageBoxInfo info = new UIMessageBoxInfo ();
					info.title = CommonData.Instance.TranslatedString (5000031);
					info.infomation = MainUIGeneral.FormatString(5001121);
					info.okString = CommonData.Instance.TranslatedString (5000014);
					UIMessageBox.Show (info, contents.GetComponent<UIPanel>(), new System.Action[] { null });
				}
				else
				{
					UIMessageBoxInfo info = new UIMessageBoxInfo ();
					info.title = CommonData.Instance.TranslatedString (5000031);
					info.infomation = MainUIGeneral.FormatString(5001121);
					info.okString = CommonData.Instance.TranslatedString (5000014);
					UIMessageBox.Show (info, contents.GetComponent<UIPanel>(), new System.Action[] { null });
				}
			}
			else
			{
				UIMessageBoxInfo info = new UIMessageBoxInfo ();
				info.title = CommonData.Instance.TranslatedString (5000031);
				info.infomation = MainUIGeneral.FormatString(5001121);
				info.okString = CommonData.Instance.TranslatedString (5000014);
				UIMessageBox.Show (info, contents.GetComponent<UIPanel>(), new System.Action[] { null });
			}
		};
		handler.PurchaseProduct(ProductType.ResetShop,1);
	}

	void EnterBuyGoldPage()
	{
		FakeHiding ();
		Main.Instance.HideBottomButtons (false);
		manager.PushPage ("StoreCoinSelectPage");
	}

	/// <summary>
	/// Runs the same group filter as EnterPage and then sets AllData to null, so later slot reads
	/// depend on EnterPage rebuilding it first, as SetItems_ScrollPanel and CheckBuy do.
	/// </summary>
	void PushUrged(int to)
	{
		int GroupID = PlayerData.Instance.freedomShop.GroupID (PlayerData.FreedomShopType.FreedomShop);

		page = to;
		List<int> randTemp = CommonData.Instance.FreeShopTable.FreeShopData;
		for (int i = 0; i < randTemp.Count; i++) 
		{
			if((CommonData.Instance.FreeShopTable.GetFreeShopData (randTemp [i]).Group == GroupID) && (CommonData.Instance.FreeShopTable.GetFreeShopData (randTemp [i]).Version > 0)){
				all_data.Add(CommonData.Instance.FreeShopTable.GetFreeShopData (randTemp[i]));
			}
		}
		ALLData = all_data.ToArray ();
		AllData = null;
		all_data.Clear ();
	}

	#region Board Girl

	/// <summary>
	/// Loads the clerk model named by ShopTalkTable row 100101 under contents, adds an Animation
	/// component, and registers the first motion clip and first face clip of that row as looping
	/// clips.
	/// </summary>
	public void LoadBoardGirl()
	{
		int GirlID = 100101;
		Model = CommonData.Instance.ShopTalkTable.Data[GirlID].Model;

		GameObject girl = NGUITools.AddChild(contents,Resources.Load("Model/" + Model) as GameObject);
		girl.transform.localScale = new Vector3 (950,950, 950);
		girl.transform.position = new Vector3(-0.75f,-0.99f,0.7f);
		// The world position is set first, and then only the local x is overridden to -235, so y
		// and z keep the values that came from the world placement.
		girl.transform.localPosition = new Vector3(-235,girl.transform.localPosition.y,girl.transform.localPosition.z);
		girl.transform.localEulerAngles = new Vector3(0,145,0);
		girl.layer = LayerMask.NameToLayer("Character");
		// A GameObject's layer does not carry over to its children, so the Character layer is set
		// on every child transform one by one.
		Transform[] allchild = girl.GetComponentsInChildren<Transform>();

		foreach (Transform child in allchild)
			child.gameObject.layer = LayerMask.NameToLayer("Character");

		GirlAnimation = girl.AddComponent <Animation>();
		string[] motionList = CommonData.Instance.ShopTalkTable.Data[GirlID].Motion.Split(';');
		AddAnimationClip(motionList[0], WrapMode.Loop);
		string[] faceList = CommonData.Instance.ShopTalkTable.Data[GirlID].Face.Split(';');
		AddAnimationClip(faceList[0], WrapMode.Loop);
	}

	/// <summary>
	/// No Clear is needed because each SetupItems call creates a fresh prefab with an empty
	/// onClick.
	/// </summary>
	void SetupTalkBtn()
	{
		EventDelegate.Add(TalkBtn.GetComponent<UIButton>().onClick, OnTalkClick);
	}

	/// <summary>
	/// TalkType 1002 makes BoardGirlPlay pick a random line rather than a fixed one.
	/// </summary>
	public void OnTalkClick()
	{
		if(!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD ();
			TalkType = 1002;
			BoardGirlPlay ();
			UIButtonRecordTable.Instance.sendRecord (UIButtonRecordTable.pageName.PeddlerPage, UIButtonRecordTable.buttonName.boardGirl, false);
		}
	}

	/// <summary>
	/// Picks a talk line by TalkType and fills the TalkID and GroupID fields through ref. Type 1002
	/// is random and carries TalkOrder forward by ref, so repeated taps move through a sequence.
	/// Types 1001, 1003, 1004 and 1005 reset TalkOrder to 0 and use the fixed line. Any other value
	/// changes nothing.
	/// </summary>
	public void BoardGirlPlay()
	{
		switch(TalkType)
		{
		case 1001:
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 1002:
			CommonData.Instance.ShopTalkTable.GetRandomTalk(ShopType, TalkType, ref TalkID, ref GroupID, ref TalkOrder);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 1003:
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 1004:
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 1005:
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		default:
			break;
		}
	}

	Animation GirlAnimation;
	/// <summary>
	/// Talk group row written by the ShopTalkTable lookups and read by SetPlayAnimation; the local
	/// variables of the same name in EnterPage and PushUrged do not touch it.
	/// </summary>
	int GroupID;
	float Probability;
	int Order;
	int TalkID;
	int TalkType;
	int TalkOrder;
	string Model = string.Empty;
	string Motion = string.Empty;
	string Face = string.Empty;
	/// <summary>
	/// The looping motion and face clips that Update returns to after a one-shot clip ends.
	/// </summary>
	string waitMotion = string.Empty;
	string waitFace = string.Empty;
	/// <summary>
	/// Shop kind passed to every talk lookup.
	/// </summary>
	int ShopType = 1;

	/// <summary>
	/// Motion and Face are ';'-separated lists: entry 0 becomes the looping wait clip and entry 1,
	/// if present and loaded, plays once now. For example, "idle;wave" sets waitMotion to idle and
	/// plays wave, and Update resumes idle when wave stops. Faces follow the same rule but use
	/// Blend, so they layer over the motion.
	/// </summary>
	void SetPlayAnimation(int groupID)
	{
		string[] motionList = CommonData.Instance.ShopTalkTable.Data[groupID].Motion.Split(';');
		CheckClipExist(motionList);
		waitMotion = motionList[0];
		if(motionList.Length > 1 && GirlAnimation.GetClip(motionList[1]) != null)
		{
			GirlAnimation.Play(motionList[1]);
		}
		
		string[] faceList = CommonData.Instance.ShopTalkTable.Data[groupID].Face.Split(';');
		CheckClipExist(faceList);
		waitFace = faceList[0];
		if(faceList.Length > 1 && GirlAnimation.GetClip(faceList[1]) != null)
		{
			GirlAnimation.Blend(faceList[1]);
		}
	}

	/// <summary>
	/// Loads any listed clip that is not yet registered; the first entry is added as a loop and the
	/// rest use the default wrap mode, matching the wait and one-shot roles in SetPlayAnimation.
	/// </summary>
	void CheckClipExist(string[] motionList)
	{
		for(int i=0;i<motionList.Length;i++)
		{
			if(!GirlAnimation[motionList[i]])
			{
				if(i == 0)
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
	/// Nothing is loaded for an empty name or a clip already registered. Loading tries
	/// Resources/animation first and then an asset bundle from streaming assets; Unload(false)
	/// frees the bundle but keeps the loaded clip.
	/// </summary>
	void AddAnimationClip(string clipName, WrapMode wrapMode)
	{
		AnimationClip animationClip = null;

		if (!string.IsNullOrEmpty(clipName) && GirlAnimation.GetClip(clipName) == null)
		{
			animationClip = Resources.Load("animation/" + clipName) as AnimationClip;
			if(animationClip == null)
			{
				AssetBundle clipBundle = ReadAssetFile.GetRawFromStreamingAssets(clipName);
				if(clipBundle != null)
				{
					animationClip = clipBundle.Load(clipName) as AnimationClip;
					clipBundle.Unload(false);
				}
			}
		}
		
		if(animationClip != null)
		{
			// The clip is instantiated before its wrapMode is set, so the shared loaded asset
			// keeps its own setting.
			animationClip = Instantiate(animationClip) as AnimationClip;
			animationClip.wrapMode = wrapMode;
			GirlAnimation.AddClip(animationClip, clipName);
		}
	}

	#endregion

	#region ShopManager
	/// <summary>
	/// Registers this page with ShopManager and hides the previous and next shop buttons when fewer
	/// than two shops are available.
	/// </summary>
	void ShopManagerSignUp()
	{
		ShopManager.Instance.ShopPageName ="PeddlerPage";
		ShopManager.Instance.GetAvailableShop ();
		if(ShopManager.Instance.AvailableShopList.Count < 2)
		{
			ShopToLeftBtn.SetActive (false);
			ShopToRightBtn.SetActive (false);
		}
	}
	/// <summary>
	/// No Clear before Add, since these buttons come from the fresh prefab created by each
	/// SetupItems call.
	/// </summary>
	void SetupShopManagerBtn()
	{
		ShopManagerBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5002701);
		EventDelegate.Add(ShopManagerBtn.GetComponent<UIButton>().onClick, OnShopManagerClick);
		EventDelegate.Add(ShopToLeftBtn.GetComponent<UIButton>().onClick, OnShopToLeftClick);
		EventDelegate.Add(ShopToRightBtn.GetComponent<UIButton>().onClick, OnShopToRightClick);
	}

	/// <summary>
	/// Opens the shop list 50 units in front of the page and moves it and all its children to the
	/// Default layer before calling init.
	/// </summary>
	void OnShopManagerClick()
	{
		GameObject cardList = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ShopList") as GameObject);
		cardList.transform.localPosition = Vector3.back * 50;
		cardList.layer = LayerMask.NameToLayer("Default");
		Transform[] allchild = cardList.GetComponentsInChildren<Transform>();
		
		foreach (Transform child in allchild)
			child.gameObject.layer = LayerMask.NameToLayer("Default");
		cardList.GetComponent<ShopList>().init();
	}

	// 上一間商店
    void OnShopToLeftClick()
	{
		ShopManager.Instance.GotoShopPage_Prev();
	}
	
    // 下一間商店
	void OnShopToRightClick()
	{
		ShopManager.Instance.GotoShopPage_Next();
	}
	#endregion

	/// <summary>
	/// DestroyImmediate removes contents before the next page is pushed, and nulling contents lets
	/// SetupUIWidgets rebuild it on return.
	/// </summary>
	void FakeHiding()
	{
		DestroyImmediate(contents);
		CleanPart ();
	}

	void CleanPart() {
		contents = null;
	}

	/// <summary>
	/// Drops both references so the next Show creates a new panel as well as new contents.
	/// </summary>
	void CleanUp() {
		CleanPart ();
		panel = null;
	}

	/// <summary>
	/// Clears the references first and then passes this component to MRelease.ClearAllObjectPoint.
	/// </summary>
	void OnDestroy() {
		CleanUp ();
		MRelease.ClearAllObjectPoint (this);
	}
}
