/*
 * Runs the guild-battle points shop page. When shown, it builds NGUI widgets under a page panel
 * and filters the shop table down to the player's current guild shop group. It fills a horizontal
 * scroll list with one item per entry and places an animated shop-girl model, whose talk line and
 * clips change on setup, talk taps, purchases, resets and leaving. Item and reset clicks go
 * through OnBtnClicked, which gates on the shared IsClickBtn flag, opens a confirm box and then
 * calls Pvp.Buy or Pvp.ResetShop; success rebuilds widgets or rebinds data. AutoResetShop polls
 * the shop countdown and resets when it reaches zero, while FakeHiding and Hide tear down contents
 * or panel so the next Show rebuilds them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine;
using static Pvp;

public class GuildShopPage : UIPageManager.UIPage
{
	/// <summary>
	/// Resources path of the top bar prefab that holds the points label, reset cost and reset
	/// button; loaded again on every SetupVIPLevelBar.
	/// </summary>
	private string vipPrefab = "UILocal/Prefabs/PvpStoreTop";

	private GameObject pvpStoreTop;

	/// <summary>
	/// Filtered shop entries for the current guild group, rebuilt by EnterPage; scroll item i is
	/// bound to element i, so it must hold at least as many entries as there are items.
	/// </summary>
	private RankBattleShop[] AllData = new RankBattleShop[0];
	
	/// <summary>
	/// Scratch list filled by EnterPage and PushUrged, copied into AllData and then cleared, so
	/// each call starts from empty.
	/// </summary>
	private List<RankBattleShop> all_data = new List<RankBattleShop>();

	/// <summary>
	/// Root child of the manager's page panel; FakeHiding keeps it, so returning to the page only
	/// rebuilds contents.
	/// </summary>
	private GameObject panel;

	/// <summary>
	/// Parent of every widget on the page; a null value is what makes SetupUIWidgets rebuild
	/// everything.
	/// </summary>
	private GameObject contents;

	private UIPageManager manager;

	private TopFrame topframe;

	private TouchScrollPanel itemPanel;

	private GameObject leftArrow;

	private GameObject rightArrow;

	private GameObject[] Btn;

	private int page;

	/// <summary>
	/// Count of filtered entries; sizes the scroll list in SetItems_ScrollPanel.
	/// </summary>
	private int itemCount;

	public AnimationCurve aniCurve;
	
	private GameObject GuildStorePanel;

	private WidgetsCollector widgetCollector;

	/// <summary>
	/// Item objects returned by the scroll panel, in the same order as ALLData.
	/// </summary>
	private List<GameObject> GuildStoreItem;

	private string Model = string.Empty;

	private string Motion = string.Empty;

	private string Face = string.Empty;

	/// <summary>
	/// Looping idle motion and face that Update restarts once a talk clip has finished; empty until
	/// the first SetPlayAnimation.
	/// </summary>
	private string waitMotion = string.Empty;

	private string waitFace = string.Empty;

	private Animation GirlAnimation;

	/// <summary>
	/// GroupID, TalkID and TalkOrder are filled by reference from the talk table in BoardGirlPlay:
	/// TalkID selects the tip text and GroupID selects the motion and face row.
	/// </summary>
	private int GroupID;

	private float Probability;

	private int Order;

	private int TalkID;

	private int TalkType;

	private int TalkOrder;

	/// <summary>
	/// Shop type passed to the talk table lookups. EnterPage and PushUrged declare a local of the
	/// same name with value 4 for filtering shop rows, which hides this field inside them.
	/// </summary>
	private int ShopType = 5;

	/// <summary>
	/// Set by LeavePage and GotoMainPage so a second tap during the 45-frame leave delay does
	/// nothing; Show clears it.
	/// </summary>
	private bool leaveCooldown;
	
	private GameObject aniTop;

	private int PlayerBagSize
	{
		get
		{
			return GameApp.Instance.SelfData.CardCapacity;
		}
	}

	/// <summary>
	/// The setter ignores the assigned value and copies all_data instead, so callers fill all_data
	/// before assigning and clear it afterwards.
	/// </summary>
	public RankBattleShop[] ALLData
	{
		get
		{
			return AllData;
		}
		set
		{
			AllData = all_data.ToArray();
		}
	}
	
	public override string Name
	{
		get
		{
			return "RankBattleShopPage";
		}
	}

	/// <summary>
	/// Hides the shared goods bar and enables the model camera instead of the info model camera. It
	/// rebuilds widgets if contents is gone, reloads shop data, and restarts the countdown poller.
	/// </summary>
	public override void Show(UIPageManager.UIPage p)
	{
		Main.Instance.topFrame.goodsBar.gameObject.SetActive(false);
		Main.Instance.topFrame.goodsBuy.SetActive(false);
		Main.Instance.topFrame.PushTopObj();
		Main.Instance.topFrame.infomodelcamera.enabled = false;
		Main.Instance.topFrame.modelCamera.enabled = true;
		leaveCooldown = false;
		SetupUIWidgets(p.PagePanel.gameObject);
		if (itemPanel != null)
		{
			EnterPage(itemPanel.Page);
		}
		else
		{
			EnterPage(0);
		}

		// Stopping by name before starting keeps a single AutoResetShop running across repeated
		// Show and BackShow calls; StopCoroutine(string) only matches coroutines started with the
		// same string.
		StopCoroutine("AutoResetShop");
		StartCoroutine("AutoResetShop");
	}

	/// <summary>
	/// Restores the top frame and cameras to the state Show changed them from, then removes the
	/// whole page so the next Show recreates both panel and contents.
	/// </summary>
	public override void Hide()
	{
		Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
		Main.Instance.topFrame.goodsBuy.SetActive(true);
		Main.Instance.topFrame.infomodelcamera.enabled = true;
		Main.Instance.topFrame.modelCamera.enabled = false;
		// Destroying panel also destroys contents as its child; CleanUp then nulls both
		// references.
		DestroyImmediate(panel);
		CleanUp();
		
		StopCoroutine("AutoResetShop");
	}

	/// <summary>
	/// Message boxes anchor to this, so it can only be used while panel exists, between Show and
	/// Hide.
	/// </summary>
	public override UIPanel PagePanel
	{
		get
		{
			return panel.GetComponent<UIPanel>();
		}
	}

	public override void BackShow(UIPageManager.UIPage p)
	{
		Show(p);
	}

	/// <summary>
	/// When another page is pushed over this one, only contents is destroyed; panel stays for
	/// BackShow.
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
	/// Builds everything only when contents is null, so a repeated Show with live contents changes
	/// nothing here. Order matters: EnterPage inside SetupItems reads pvpStoreTop, so the top bar
	/// comes first. ShopManagerSignUp and BoardGirlPlay read widgets through widgetCollector, which
	/// SetupItems sets. BoardGirlPlay also needs GirlAnimation from LoadBoardGirl.
	/// </summary>
	private void SetupUIWidgets(GameObject parent)
	{
		// Unity's overloaded equality makes a destroyed contents count as null here as well.
		if (!(contents != null))
		{
			if (panel == null)
			{
				panel = NGUITools.AddChild(parent);
				panel.name = "RankBattleShopPagePanel";
				panel.AddComponent<UIPanel>();
			}
			contents = NGUITools.AddChild(panel);
			contents.name = "RankBattleShopPagePanelContents";
			contents.AddComponent<UIPanel>();
			contents.transform.localPosition = default(Vector3);
			SetupVIPLevelBar();
			SetupItems();
			SetupAniTop();
			LoadBoardGirl();
			ShopManagerSignUp();
			// 5001 selects the fixed greeting branch of BoardGirlPlay.
			TalkType = 5001;
			BoardGirlPlay();
		}
	}
	
	/// <summary>
	/// Destroys any previous top bar before creating a new one, so it can be called again after a
	/// reset to show the new reset cost.
	/// </summary>
	private void SetupVIPLevelBar()
	{
		if (pvpStoreTop != null)
		{
			UnityEngine.Object.Destroy(pvpStoreTop);
			pvpStoreTop = null;
		}
		pvpStoreTop = NGUITools.AddChild(contents, Resources.Load(vipPrefab) as GameObject);
		pvpStoreTop.transform.localPosition = new Vector3(0,165f,0f);
		pvpStoreTop.GetComponent<PvpStoreTop>().infoSprite.spriteName = "kf_n1_p071";
		// Reset cost comes from MoreNum row 200001, indexed by resets done plus one; with 2 resets
		// done, element 3 is shown. string.Format with no arguments leaves the digit string
		// unchanged.
		pvpStoreTop.GetComponent<PvpStoreTop>().resetCost.text = string.Format(CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[PlayerData.Instance.pvpShop.ResetCount(PvpShopType.GuildBattle)+1].ToString());
		pvpStoreTop.GetComponent<PvpStoreTop>().resetCostSprite.spriteName = "kf_n1_p006";
		pvpStoreTop.GetComponent<PvpStoreTop>().info.text = CommonData.Instance.TranslatedString(5000271);
		pvpStoreTop.GetComponent<PvpStoreTop>().integrationLabel.text = CommonData.Instance.TranslatedString(5000272);
		
		// The reset button shares OnBtnClicked with the item buttons; the handler tells it apart
		// by comparing the clicked object with resetBtn.
		SetupBtn(pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn, 5000664,"resetBtn");
		
	}


	/// <summary>
	/// Clearing onClick before adding keeps a rebuilt button from calling OnBtnClicked twice; the
	/// button needs a child named Label.
	/// </summary>
	private void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
		button.GetComponent<UIButton>().onClick.Clear();
		EventDelegate.Add(button.GetComponent<UIButton>().onClick, OnBtnClicked);
		MainUIGeneral.AddCourseButton(button, "RankBattleShopPage", courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	private void SetupAniTop()
	{
		// LeavePage is the title bar's back action and GotoMainPage its home action.
		var topTitle = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5061008), LeavePage, GotoMainPage);
		aniTop = topTitle.gameObject;
		topTitle.gameObject.name = "Ani_Top";
	}
	
	/// <summary>
	/// Plays the leave line, then after 45 frames advances the course step and replaces the whole
	/// page stack with MainPage, so the line is on screen before the stack changes.
	/// </summary>
	private void GotoMainPage()
	{
		if (!leaveCooldown) {
			leaveCooldown = true;
			TalkType = 5004;
			BoardGirlPlay ();
			CDaemon.CallAfterFrames (45, delegate {
				CourseManager.Instance.NextStepForSendMessage ();
				manager.PopPagesTo (0);
				manager.PushPage ("MainPage");
			});
		}
	}
	
	/// <summary>
	/// Refreshes the points label and rebuilds ALLData in table order from every row whose Group
	/// equals the player's guild shop group, whose Type is 4 and whose Version is above zero. If
	/// the group is 3, a row with Group 3, Type 4, Version 1 is kept, while Group 3, Type 4,
	/// Version 0 is dropped. itemCount is taken before the scratch list is cleared.
	/// </summary>
	private void EnterPage(int to)
	{
		List<int> TestTitle	= CommonData.Instance.RankBattleShopTable.RankBattleShopData;
		int GuildShopGroup = PlayerData.Instance.pvpShop.GroupID(Pvp.PvpShopType.GuildBattle);
		pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[(int)PvpPointType.Guild].ToString();
		page = to;
		int ShopType = 4;
		int GuildShowID = 0;
		for (int i = 0; i < TestTitle.Count; i++)
		{
			if  (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(TestTitle[i]).Group == GuildShopGroup && 
			    CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(TestTitle[i]).Type == ShopType  && 
			    CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(TestTitle[i]).Version > 0)
			{
				all_data.Add(CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(TestTitle[i]));
				GuildShowID = i;
			}
		}
		// ALLData's setter copies all_data whatever the right-hand side is.
		ALLData = all_data.ToArray();
		itemCount = all_data.Count;
		// EnterPage runs many times and all_data is a field, so without this clear, entries would
		// pile up across calls.
		all_data.Clear();
	}
	
	/// <summary>
	/// Opens the help panel behind the shared IsClickBtn gate, the same gate used by the other
	/// buttons.
	/// </summary>
	private void OnQAInfoBtn()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			GameObject qaInfo = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
			qaInfo.GetComponent<PageQAInfo>().ShowInfo(507019, false);
			// Vector3.back is (0, 0, -1), so this sets local z to -600, in front of the shop
			// widgets.
			qaInfo.transform.localPosition = Vector3.back * 600f;
		}
	}

	private void ResetPvPPoint()
	{
		pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[(int)PvpPointType.Guild].ToString();
	}
	
	/// <summary>
	/// Instantiates the shop panel prefab and keeps its WidgetsCollector. Its collects slots 0 to 6
	/// back the scroll panel, girl parent, talk label, talk button, shop-manager button, and the
	/// left and right shop buttons. The three setup calls after it read those slots, so
	/// widgetCollector must be set first.
	/// </summary>
	private void SetupItems()
	{
		TouchScrollPanel.Properties properties = new TouchScrollPanel.Properties();
		properties.Data = new object[0];
		GuildStorePanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PvpTypeShopPanel") as GameObject);
		widgetCollector = GuildStorePanel.GetComponent<WidgetsCollector>();
		SetupTalkBtn();
		SetItems_ScrollPanel();
		SetupShopManagerBtn();

	}

	/// <summary>
	/// Reloads ALLData, asks the scroll panel for itemCount items, and binds each item i to
	/// ALLData[i], with OnBtnClicked as its click handler.
	/// </summary>
	private void SetItems_ScrollPanel()
	{
		EnterPage(0);
		GameObject ObjParent = GuildStoreScrollPanel.GetComponent<ScrollPanel>().ObjParent;
		GuildStoreItem = GuildStoreScrollPanel.GetComponent<ScrollPanel>().init(itemCount, Resources.Load("UILocal/Prefabs/StoreIntegrateItemV2") as GameObject, UIScrollView.Movement.Horizontal);
		for (int i = 0; i < GuildStoreItem.Count; i++)
		{
			//设置点击代理  
			GuildStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
			EventDelegate.Add(GuildStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);

			MainUIGeneral.AddUIButtonSoundPlayer(GuildStoreItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree);
			// This index-aligned binding relies on the scroll panel returning exactly itemCount
			// items.
			GuildStoreItem[i].GetComponent<StoreIntegrateItemV2>().GuildShop = ALLData[i];
			GuildStoreItem[i].name = string.Format("RankBattleShopItem_{0}",i);
		}
	}
	
	private GameObject GuildStoreScrollPanel
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[0] as GameObject : null;
		}
	}

	/// <summary>
	/// Binds an item to a shop entry. Only on the first bind, detected by the absent
	/// UIButtonMessage, does it add click messages on the button and card object that call the
	/// method named by callbackAdapter on this page.
	/// </summary>
	private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
	{
		StoreIntegrateItemV2 shopItem = aniItem.GetComponent<StoreIntegrateItemV2>();
		shopItem.GuildShop = (data as RankBattleShop);
		if (shopItem.Button.GetComponent<UIButtonMessage>() == null)
		{
			MainUIGeneral.AddUIButtonMessage(shopItem.Button.gameObject, base.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddUIButtonMessage(shopItem.cardbuttonobj.gameObject, base.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddUIButtonSoundPlayer(shopItem.Button.gameObject, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(shopItem.Button.gameObject);
		}
	}

	/// <summary>
	/// After wt seconds, clears the IsPvpPageClickBtn flag.
	/// </summary>
	private IEnumerator ResetPvpBtnStatus(float wt)
	{
		yield return new WaitForSeconds(wt);
		GameApp.Instance.SelfData.IsPvpPageClickBtn = false;
	}

	private void IsDraggingOff()
	{
		GameApp.Instance.SelfData.IsDragging = false;
	}

	/// <summary>
	/// Gold purchase check for the normal shop. The price comes from the MoreNum row named by the
	/// item's Price, indexed by today's purchase count plus one, so with 2 bought today, element 3
	/// is the price. Too little gold offers the coin store. Hitting the VIP level's maxCoinPurchase
	/// offers the coin store if a next VIP row exists, otherwise it shows an info box. Otherwise
	/// the purchase is sent and CheckBuy_normal handles the reply.
	/// </summary>
	private void CheckBuy(int id)
	{
		NormalShop normalShopData = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
		int purchaseCount = PlayerData.Instance.dailyPurchaseCount[normalShopData.ID];
		if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)[purchaseCount + 1])
		{
			//鑽石不足
			UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), delegate
		    {
				FakeHiding();
				manager.PushPage("StoreCoinSelectPage");
		    },
		    CommonData.Instance.TranslatedString(5000661), delegate
		    {
			
		    });
		}
		else if (purchaseCount >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)//是否已買完
		{
			// A null row for the next level means the player is already at the highest VIP level.
			VipEntry vipInfo = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
			if (vipInfo != null) 
			{
				UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),MainUIGeneral.FormatString(8000029),CommonData.Instance.TranslatedString(8000023), delegate
		        {
			        FakeHiding();
			        manager.PushPage("StoreCoinSelectPage");
		        },
		        CommonData.Instance.TranslatedString(5000661), delegate
		        {
			
				});
			}
			else if (vipInfo == null)
			{
				UIMessageBoxInfo messageInfo = new UIMessageBoxInfo();
				messageInfo.title = CommonData.Instance.TranslatedString(5000031);
				messageInfo.infomation = CommonData.Instance.TranslatedString(5000686);
				messageInfo.okString =  CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(messageInfo, PagePanel,(Action)null);
			}
		}
		else  //確認購買
		{
			MessageHandler MsgHandler = GameApp.Instance.MsgHandler;
			MsgHandler.Purchase(Shop.Normal, normalShopData.ID, CheckBuy_normal);
		}
	}
	
	/// <summary>
	/// Shared click handler for the reset button and every shop item. While IsClickBtn is set,
	/// clicks are ignored; otherwise it sets the flag and calls Main.BtnClickCD. Items are
	/// recognised through a StoreIntegrateItemV2 on the button's parent, so item buttons must be
	/// direct children of the item.
	/// </summary>
	public void OnBtnClicked()
	{
		GameObject button = UIButton.current.gameObject;
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			if (button == pvpStoreTop.GetComponent<PvpStoreTop>().resetBtn)
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.GuildShopPage, UIButtonRecordTable.buttonName.resetShopItems, false);
				OnBtnPush(false);
			}
			else
			{
				// Items with no entry bound are ignored.
				RankBattleShop rankBattleShop = button.transform.parent.GetComponent<StoreIntegrateItemV2>().GuildShop;
				if (rankBattleShop != null)
				{
					RankBattleShopCheck(button, rankBattleShop.ID);
				}
			}
		}
	}
	
	/// <summary>
	/// Opens the card-preview confirm box for an item. Title and price text come from the item's
	/// own labels, and the description comes from the appearance table of a default card built from
	/// ItemID. OK leads to RankBattleShopAdd with the same button and the entry ID passed in by
	/// OnBtnClicked.
	/// </summary>
	private void RankBattleShopCheck(GameObject obj,int ID)
	{
		UILabel titleLabel  = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().titleLabel;
		UILabel PriceLabel  = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().price;
		List<Card> list = new List<Card>();
		foreach (Card card in GameApp.Instance.SelfData.CardAlbum.Values)
		{
			if (card.Info.Type == CardType.General)
			{
				list.Add(card);
			}
		}
		RankBattleShop GuildShop = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().GuildShop;
		UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
		messageBoxInfo.title = CommonData.Instance.TranslatedString(5110021);
		messageBoxInfo.infomation = titleLabel.text;
		string hintStr = string.Format(PriceLabel.text);
		Card card2 = MainUIGeneral.GenerateDefaultCard(GuildShop.ItemID);
		string secondInfo = null;
		secondInfo = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card2.InfoID].Introduction);
		messageBoxInfo.okString = CommonData.Instance.TranslatedString(5040288);
		int cardEvoLevel = 6;
		UIMessageBox.ShowCardpeddler(messageBoxInfo, PagePanel, cardEvoLevel, hintStr, secondInfo, GuildShop.ItemID, delegate
		                             {
											RankBattleShopAdd(ID, obj);
			                         }, delegate
			                         {
				
			                         });
	}
	
	/// <summary>
	/// Compares current guild points with the entry's Price at confirm time. With 80 points and a
	/// price of 100, it shows the not-enough box and sends nothing. Otherwise it calls Pvp.Buy,
	/// whose callback refreshes the top frame and points label in both outcomes; on success it also
	/// plays the purchase line and sound and rebinds the items.
	/// </summary>
	private void RankBattleShopAdd(int ID, GameObject src)
	{
		RankBattleShop rankBattleShop = src.transform.parent.GetComponent<StoreIntegrateItemV2>().GuildShop;
		if (rankBattleShop != null)
		{
			if (GameApp.Instance.SelfData.pvpPoint[(int)PvpPointType.Guild] < rankBattleShop.Price)
			{
				UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
				messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
				messageBoxInfo.infomation = MainUIGeneral.FormatString(5061085);
				messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(messageBoxInfo, PagePanel,(Action)null);
			}
			else
			{
				Pvp.Buy(PvpShopType.GuildBattle , ID, delegate(bool ok, string msg)
				        {
					topframe.Refresh();
					pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[(int)PvpPointType.Guild].ToString();
				        if (ok)
				        {
					TalkType = 5003;
					BoardGirlPlay ();
					GameAudioManager.PlaySound("Sound/UI/UI_Cash");
					tempRefresh();
				        }
				        if(!ok)
				        {
					UIMessageBoxInfo messageInfo = new UIMessageBoxInfo();
					messageInfo.title = CommonData.Instance.TranslatedString(5000031);
					messageInfo.infomation = MainUIGeneral.FormatString(5001121);
					messageInfo.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(messageInfo, contents.GetComponent<UIPanel>(),(Action)null);
				        }
				        });
			}
		}
	}
	
	/// <summary>
	/// Rebinds the existing items to a freshly rebuilt ALLData without recreating objects, and
	/// renames them. EnterPage runs once per item inside the loop, and each run builds the same
	/// ALLData. The item count is unchanged, so ALLData must still have at least as many entries as
	/// there are items.
	/// </summary>
	private void tempRefresh()
	{
		for (int i = 0; i < GuildStoreItem.Count; i++)
		{
			//設置點擊代理  
			GuildStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
			EventDelegate.Add(GuildStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);
			MainUIGeneral.AddUIButtonSoundPlayer(GuildStoreItem[i].GetComponent<StoreIntegrateItemV2>().button.gameObject, MainUIGeneral.SoundAgree);
			EnterPage(0);
			GuildStoreItem[i].GetComponent<StoreIntegrateItemV2>().GuildShop = ALLData[i];
			GuildStoreItem[i].name = string.Format("peddlerItem_{0}",i);
		}
	}
	
	/// <summary>
	/// Reply handler shaped like CheckBuy_normal: reloads data and the top frame, rebinds items on
	/// success, and shows the failure box otherwise.
	/// </summary>
	private void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
	{
		EnterPage(0);
		topframe.Refresh();
		if (ok)
		{
			tempRefresh();
		}
		if (!ok)
		{
			UIMessageBoxInfo messageInfo = new UIMessageBoxInfo();
			messageInfo.title = CommonData.Instance.TranslatedString(5000031);
			messageInfo.infomation = MainUIGeneral.FormatString(5001121);
			messageInfo.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(messageInfo, contents.GetComponent<UIPanel>(),(Action)null);
		}
	}
	
	/// <summary>
	/// Reply for the gold purchase sent by CheckBuy(int); the success box anchors to PagePanel and
	/// the failure box to contents.
	/// </summary>
	private void CheckBuy_normal(bool ok, CJsonValue json, List<Card> cards)
	{
		topframe.Refresh();
		if (ok)
		{
			
			UIMessageBoxInfo messageInfo = new UIMessageBoxInfo();
			messageInfo.title = CommonData.Instance.TranslatedString(5000031);
			messageInfo.infomation = MainUIGeneral.FormatString(5001120);
			messageInfo.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(messageInfo, PagePanel,(Action)null);
		}
		if (!ok)
		{
			UIMessageBoxInfo messageInfo = new UIMessageBoxInfo();
			messageInfo.title = CommonData.Instance.TranslatedString(5000031);
			messageInfo.infomation = MainUIGeneral.FormatString(5001121);
			messageInfo.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(messageInfo, contents.GetComponent<UIPanel>(),(Action)null);
		}
	}
	
	/// <summary>
	/// Finds the top frame by its instantiated clone name. Every purchase and reset callback calls
	/// topframe.Refresh, so they depend on this lookup having found the object.
	/// </summary>
	private void Start()
	{
		topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
	}
	
	
	/// <summary>
	/// Each frame, once no clip is playing and an idle motion is known, restarts the idle motion
	/// and blends the idle face, so talk clips fall back to the loop chosen in SetPlayAnimation.
	/// </summary>
	private void Update()
	{
		if (GirlAnimation != null && !GirlAnimation.isPlaying && waitMotion != string.Empty)
		{
			GirlAnimation.Play(waitMotion);
			GirlAnimation.Blend(waitFace);
		}
	}
	
	/// <summary>
	/// Polls the guild shop countdown every 3 seconds. At zero, it calls ResetShop with the flag
	/// false, unlike the paid path in OnBtnPushUrged, which passes true; on success it rebuilds the
	/// shop panel, top bar and data. It finishes after one reset request, and Show starts it again.
	/// </summary>
	private IEnumerator AutoResetShop()
	{
		while (PlayerData.Instance.pvpShop.Countdown(PvpShopType.GuildBattle).TotalSeconds > 0)
		{
			yield return new WaitForSeconds(3f);
		}
		Pvp.ResetShop(PvpShopType.GuildBattle, false, (ok, msg) => {
			if (ok){
				// Removing the old shop panel before SetupItems leaves only one shop panel under
				// contents.
				if (GuildStorePanel)
				{
					Destroy(GuildStorePanel.gameObject);
				}
				topframe.Refresh();
				SetupVIPLevelBar();
				SetupItems();
				EnterPage(0);
			}
		});
	}
	
	/// <summary>
	/// For the left direction, slides the title bar up 70 units and the top bar to x -1024, starts
	/// the six Btn tweens, and leaves after 0.4 seconds. For the right direction, it only takes the
	/// click gate.
	/// </summary>
	private void OnBtnBackPage(bool isLeft)
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
			if (isLeft)
			{
				TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 70, aniTop.transform.localPosition.z));
				TweenPosition.Begin(pvpStoreTop, 0.2f, new Vector3(-1024, 85, 0));
				for (int i = 0; i < 6; i++)
				{
					StartCoroutine(DelayTweenPos(i));
				}
				Invoke("LeavePage", 0.4f);
			}
		}
	}
	
	/// <summary>
	/// Buttons 0 to 2, where i / 3 is 0, slide to x -1136, and buttons 3 to 5 slide to x 1136,
	/// keeping their y. The tween starts before the first yield, so all six start in the calling
	/// frame.
	/// </summary>
	private IEnumerator DelayTweenPos(int i)
	{
		if ((i / 3) == 0)
		{
			TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-1136, Btn[i].transform.localPosition.y, 0));
		}
		else
		{
			TweenPosition.Begin(Btn[i], 0.2f, new Vector3(1136, Btn[i].transform.localPosition.y, 0));
		}
		yield return new WaitForSeconds(0.1f);
	}
	
	/// <summary>
	/// Works like GotoMainPage, but advances the course step before the delay. After 45 frames it
	/// pops one page, or, when the page was reached through ShopManager, clears the stack to
	/// MainPage; fromShopManager is reset in both cases.
	/// </summary>
	private void LeavePage()
	{
		if (!leaveCooldown) {
			leaveCooldown = true;
			CourseManager.Instance.NextStepForSendMessage();
			TalkType = 5004;
			BoardGirlPlay ();
			CDaemon.CallAfterFrames (45, delegate {
				if (!ShopManager.Instance.fromShopManager) {
					FakeHiding();
					manager.PopPage();
				} else {
					FakeHiding();
					manager.PopPagesTo(0);
					manager.PushPage("MainPage");
				}
				ShopManager.Instance.fromShopManager = false;
			});
		}
	}
	
	private void CoinBuy()
	{
		FakeHiding();
		manager.PushPage("StoreCoinSelectPage");

	}
	
	/// <summary>
	/// Reset confirmation: the text shows the next reset number (resets done plus one) and its gold
	/// cost at that index of MoreNum row 200001, so after 1 reset it shows reset 2 and element 2.
	/// On OK, the cost is compared with GoldCoin, leading to the coin-store offer or to
	/// OnBtnPushUrged. isRight true shows nothing.
	/// </summary>
	private void OnBtnPush(bool isRight)
	{
		if (!isRight)
		{
			UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), 
				string.Format(MainUIGeneral.FormatString(8000004), (PlayerData.Instance.pvpShop.ResetCount(PvpShopType.GuildBattle)+1).ToString()) +
				"\n\n" +
				CommonData.Instance.TranslatedString(8000002) + string.Format(MainUIGeneral.FormatString(8000007), CommonData.Instance.MoreNumTable.GetMoreNumData(200001)
				[PlayerData.Instance.pvpShop.ResetCount(PvpShopType.GuildBattle)+1].ToString()), CommonData.Instance.TranslatedString(5000660), delegate
			{
				// The cost is read again at confirm time, so the check uses the reset count
				// current when the player presses OK.
				int resetCost = CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[PlayerData.Instance.pvpShop.ResetCount(PvpShopType.GuildBattle)+1];
				if (resetCost > GameApp.Instance.SelfData.GoldCoin)
				{
					UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),CommonData.Instance.TranslatedString(5001111),
					              CommonData.Instance.TranslatedString(8000001), delegate
					{
						CoinBuy();
					}, CommonData.Instance.TranslatedString(5000661), delegate
					{
					});
				}
				else
				{
					OnBtnPushUrged();
				}
			}, CommonData.Instance.TranslatedString(5000661), delegate
			{});
		}
	}
	
	/// <summary>
	/// Paid reset. On success it rebuilds the shop panel and the top bar, which then shows the next
	/// reset cost, plays the reset line (5005) and reloads data; the points label is refreshed in
	/// both outcomes.
	/// </summary>
	private void OnBtnPushUrged()
	{
		Pvp.ResetShop(PvpShopType.GuildBattle, true, delegate(bool ok, string msg)
		              {
			pvpStoreTop.GetComponent<PvpStoreTop>().integrationValue.text = GameApp.Instance.SelfData.pvpPoint[(int)PvpPointType.Guild].ToString();
		              if (ok)
		              {
			GameAudioManager.PlaySound("Sound/UI/UI_Cash");
			if (GuildStorePanel)
			{
				Destroy(GuildStorePanel.gameObject);
			}
			topframe.Refresh();
			SetupVIPLevelBar();
			SetupItems();
			TalkType = 5005;
			BoardGirlPlay();
			EnterPage(0);
		              }
		              else if(!ok)
		              {
			UIMessageBoxInfo messageInfo = new UIMessageBoxInfo();
			messageInfo.title = CommonData.Instance.TranslatedString(5000031);
			messageInfo.infomation = MainUIGeneral.FormatString(5001121);
			messageInfo.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(messageInfo, contents.GetComponent<UIPanel>(),(Action)null);
		              }
		              });
	}
	
	private void EnterBuyGoldPage()
	{
		FakeHiding();
		Main.Instance.HideBottomButtons(false);
		manager.PushPage("StoreCoinSelectPage");
	}
	
	/// <summary>
	/// Uses the same filter as EnterPage and rebuilds ALLData, but leaves itemCount and the points
	/// label untouched.
	/// </summary>
	private void PushUrged(int to)
	{
		int GuildGroup = PlayerData.Instance.pvpShop.GroupID(Pvp.PvpShopType.GuildBattle);
		page = to;
		List<int> TestTitle	= CommonData.Instance.RankBattleShopTable.RankBattleShopData;
		int ShopType = 4;
		int ShowNum = 0;
		for (int i = 0; i < TestTitle.Count; i++)
		{
			if  (CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(TestTitle[i]).Group == GuildGroup && 
			    CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(TestTitle[i]).Type == ShopType  && 
			    CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(TestTitle[i]).Version > 0)
			{
				all_data.Add(CommonData.Instance.RankBattleShopTable.GetRankBattleShopData(TestTitle[i]));
				ShowNum = i;
			}
		}
		ALLData = all_data.ToArray();
		all_data.Clear();
	}
	
	private GameObject GoldPvpStoreScrollPanel
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[0] as GameObject : null;
		}
	}
	
	/// <summary>
	/// Each of these properties reads a fixed slot of the prefab's WidgetsCollector and returns
	/// null until SetupItems has set widgetCollector.
	/// </summary>
	private GameObject BoardGirlparent
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[1] as GameObject : null;
		}
	}
	
	private GameObject TalkLabel
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[2] as GameObject : null;
		}
	}
	
	private GameObject TalkBtn
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[3] as GameObject : null;
		}
	}
	
	private GameObject ShopManagerBtn
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[4] as GameObject : null;
		}
	}

	private GameObject ShopToLeftBtn
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[5] as GameObject : null;
		}
	}

	private GameObject ShopToRightBtn
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[6] as GameObject : null;
		}
	}

	/// <summary>
	/// Loads the model named by talk row 400101 under contents and scales it by 950 into UI units.
	/// World position sets y and z, then localPosition replaces only x with -235. The model and
	/// every child go to the Character layer. The row's first motion and face are added as looping
	/// clips; later clips are added when first needed by CheckClipExist.
	/// </summary>
	public void LoadBoardGirl()
	{
		int TalkId = 400101;
		Model = CommonData.Instance.ShopTalkTable.Data[TalkId].Model;
		GameObject girlModel = NGUITools.AddChild(contents, Resources.Load("Model/" + Model) as GameObject);
		girlModel.transform.localScale = new Vector3(950, 950, 950);
		girlModel.transform.position = new Vector3(-0.78f, -0.94f, 0.7f);
		girlModel.transform.localPosition = new Vector3(-235, girlModel.transform.localPosition.y, girlModel.transform.localPosition.z);
		girlModel.transform.localEulerAngles = new Vector3(0, 145, 0);
		girlModel.layer = LayerMask.NameToLayer("Character");
		Transform[] childList = girlModel.GetComponentsInChildren<Transform>();
		for (int i = 0; i < childList.Length; i++)
		{
			childList[i].gameObject.layer = LayerMask.NameToLayer("Character");
		}
		GirlAnimation = girlModel.AddComponent<Animation>();
		// Motion and Face are ';'-separated lists whose first entry is the idle loop.
		string[] motionList = CommonData.Instance.ShopTalkTable.Data[TalkId].Motion.Split(';');
		AddAnimationClip(motionList[0], WrapMode.Loop);
		string[] faceList = CommonData.Instance.ShopTalkTable.Data[TalkId].Face.Split(';');
		AddAnimationClip(faceList[0], WrapMode.Loop);
	}
	
	private void SetupTalkBtn()
	{
		EventDelegate.Add(TalkBtn.GetComponent<UIButton>().onClick, OnTalkClick);
	}
	
	/// <summary>
	/// Plays a random line (5002) behind the shared click gate and sends a button record.
	/// </summary>
	public void OnTalkClick()
	{
		
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
			TalkType = 5002;
			BoardGirlPlay();
			UIButtonRecordTable.Instance.sendRecord (UIButtonRecordTable.pageName.GuildShopPage, UIButtonRecordTable.buttonName.boardGirl, false);
		}
	}
	
	/// <summary>
	/// 5002 draws a random line and lets the table update TalkOrder. The fixed cases reset
	/// TalkOrder to 0 and take the line for that type: 5001 at setup, 5003 after a buy, 5004 when
	/// leaving and 5005 after a paid reset. Each case then plays the group's clips and shows the
	/// tip text; any other TalkType does nothing.
	/// </summary>
	public void BoardGirlPlay()
	{
		switch (TalkType)
		{
		case 5001:
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 5002:
			CommonData.Instance.ShopTalkTable.GetRandomTalk(ShopType, TalkType, ref TalkID, ref GroupID, ref TalkOrder);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 5003:
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 5004:
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		case 5005:
			TalkOrder = 0;
			CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
			SetPlayAnimation(GroupID);
			TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
			break;
		}
	}
	
	/// <summary>
	/// The group's Motion and Face lists hold the idle loop first and the talk clip second. For
	/// "A;B", A becomes waitMotion and B plays once, after which Update returns to A. Both lists
	/// need at least two entries, and missing clips are loaded first.
	/// </summary>
	private void SetPlayAnimation(int groupID)
	{
		string[] motions = CommonData.Instance.ShopTalkTable.Data[groupID].Motion.Split(';');
		CheckClipExist(motions);
		waitMotion = motions[0];
		if (GirlAnimation.GetClip(motions[1]) != null)
		{
			GirlAnimation.Play(motions[1]);
		}
		string[] faces = CommonData.Instance.ShopTalkTable.Data[groupID].Face.Split(';');
		CheckClipExist(faces);
		waitFace = faces[0];
		if (GirlAnimation.GetClip(faces[1]) != null)
		{
			GirlAnimation.Blend(faces[1]);
		}
	}
	
	private void CheckClipExist(string[] motionList)
	{
		for (int i = 0; i < motionList.Length; i++)
		{
			// The indexer returns an AnimationState, which converts to false when no clip of that
			// name is on the Animation.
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
	/// Looks in Resources/animation first and falls back to a streaming-assets bundle, unloading
	/// the bundle while keeping the loaded clip. Empty names and clips already on the Animation are
	/// skipped. The clip is cloned before wrapMode is set, so the loaded asset keeps its own wrap
	/// mode.
	/// </summary>
	private void AddAnimationClip(string clipName, WrapMode wrapMode)
	{
		AnimationClip animationClip = null;
		if (!string.IsNullOrEmpty(clipName) && GirlAnimation.GetClip(clipName) == null)
		{
			animationClip = (Resources.Load("animation/" + clipName) as AnimationClip);
			if (animationClip == null)
			{
				AssetBundle rawFromStreamingAssets = ReadAssetFile.GetRawFromStreamingAssets(clipName);
				if (rawFromStreamingAssets != null)
				{
					animationClip = (rawFromStreamingAssets.Load(clipName) as AnimationClip);
					rawFromStreamingAssets.Unload(false);
				}
			}
		}
		if (animationClip != null)
		{
			animationClip = (UnityEngine.Object.Instantiate(animationClip) as AnimationClip);
			animationClip.wrapMode = wrapMode;
			GirlAnimation.AddClip(animationClip, clipName);
		}
	}
	
	/// <summary>
	/// Registers this page with ShopManager and hides the previous and next shop buttons when fewer
	/// than two shops are available, such as when this is the only one.
	/// </summary>
	private void ShopManagerSignUp()
	{
		ShopManager.Instance.ShopPageName = "GuildShopPage";
		ShopManager.Instance.GetAvailableShop();

		if (ShopManager.Instance.AvailableShopList.Count < 2) {
			ShopToLeftBtn.SetActive (false);
			ShopToRightBtn.SetActive (false);
		}
	}
	
	private void SetupShopManagerBtn()
	{
		ShopManagerBtn.GetComponentInChildren<UILabel>().text  = CommonData.Instance.TranslatedString(5002701);
		EventDelegate.Add(ShopManagerBtn.GetComponent<UIButton>().onClick, OnShopManagerClick);
		EventDelegate.Add(ShopToLeftBtn.GetComponent<UIButton>().onClick, OnShopToLeftClick);
		EventDelegate.Add(ShopToRightBtn.GetComponent<UIButton>().onClick, OnShopToRightClick);
	}
	
	/// <summary>
	/// Opens the shop list 50 units toward the camera and moves it and every child to the Default
	/// layer.
	/// </summary>
	private void OnShopManagerClick()
	{
		GameObject shopList = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ShopList") as GameObject);
		shopList.transform.localPosition = Vector3.back * 50f;
		shopList.layer = LayerMask.NameToLayer("Default");
		Transform[] childList = shopList.GetComponentsInChildren<Transform>();
		for (int i = 0; i < childList.Length; i++)
		{
			childList[i].gameObject.layer = LayerMask.NameToLayer("Default");
		}
		shopList.GetComponent<ShopList>().init();
	}
	
	private void OnShopToLeftClick ()
	{
		ShopManager.Instance.GotoShopPage_Prev();
	}
	
	private void OnShopToRightClick ()
	{
		ShopManager.Instance.GotoShopPage_Next();
	}

	/// <summary>
	/// Partial teardown used before pushing another page: stops the poller and destroys contents at
	/// once while panel stays, so Show or BackShow rebuilds through SetupUIWidgets.
	/// </summary>
	private void FakeHiding()
	{
		StopCoroutine("AutoResetShop");
		DestroyImmediate(contents);
		CleanPart();
	}
	
	private void CleanPart()
	{
		contents = null;
	}

	private void CleanUp()
	{
		CleanPart();
		panel = null;
	}
	
	private void OnDestroy()
	{
		CleanUp();
		MRelease.ClearAllObjectPoint(this);
	}
}
