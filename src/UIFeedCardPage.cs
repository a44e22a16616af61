/*
 * Hosts the card feeding screen and the silver purchase flow reachable from it. Show creates a
 * wrapper panel once, instantiates the FeedCardManager prefab, and restores the target and feed
 * cards saved before a store visit or takes a pending jump card. Buying silver prices the next
 * purchase from a per-count table and asks for confirmation. CheckBuy(int) then sends the player
 * to the store, reports the daily limit, or sends the purchase, and the reply arrives in
 * CheckBuy(bool, ...). Leaving for the store saves the manager's cards into currentIncress and
 * currentFeeds, destroys only the manager and pushes the store page.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class UIFeedCardPage : UIPageManager.UIPage
{
	public delegate void UIFeedPage();
	
	public UIPageManager mainPageManager;  
	private GameObject feedCardPage;
	private GameObject panel = null;
	private TopFrame topframe;


	private GameObject template;

	/// <summary>
	/// Raised after a successful purchase; null means no listener.
	/// </summary>
	public UIFeedPage OnResetLabel;

	/// <summary>
	/// Target card and feed cards carried across a store visit and given back to the rebuilt
	/// manager.
	/// </summary>
	Game.Card currentIncress;
	List<Game.Card> currentFeeds;
	
	public override string Name
	{
		get { return "UIFeedCardPage"; }
	}
	
	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}

	void Start () 
	{

		
	}
	
	public override void Show(UIPageManager.UIPage topPage)
	{
		topframe = Main.Instance.topFrame;
		if(feedCardPage != null)
			return;

		// The panel outlives the manager, so returning from the store rebuilds only the prefab.
		if(panel == null)
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.AddComponent<UIPanel>();
		}

		template = Resources.Load("UILocal/Prefabs/FeedCardManager") as GameObject;
		feedCardPage = NGUITools.AddChild(panel, template);
		FeedCardManager feedCardMgr = feedCardPage.GetComponent<FeedCardManager>();
		feedCardMgr.OnBackFn = new FeedCardManager.CallBackDelegate(LeaveFeedCardPage);
		feedCardMgr.OnEnterStoreFn = new FeedCardManager.CallBackDelegate(EnterStoreBuyMoneyPage);
		feedCardMgr.OnEnterGoldStoreFn = new FeedCardManager.CallBackDelegate(EnterBuyGoldPage);

		if(Main.Instance.CardForJump != null)
		{
			currentIncress = Main.Instance.CardForJump;
			Main.Instance.CardForJump = null;
		}

		// Each carried value is assigned once and then cleared.
		if(currentIncress != null)
		{
			feedCardMgr.IncreaseCard = currentIncress;
			currentIncress = null;
		}
		if(currentFeeds != null)
		{
			feedCardMgr.FeedCard = currentFeeds;
			currentFeeds = null;
		}
	}

	// Hides this UI page, ready for destruction.    
	public override void Hide()
	{
		// Destroying the panel also removes the manager under it.
		feedCardPage = null;
		currentIncress = null;
		if (panel != null)
		{
			Destroy(panel);
			panel = null;
		}
	}
	
	// Initializes this page. Executed once only.   
	public override void Initialize(UIPageManager manager)
	{            
		mainPageManager = manager;
	}

	public void LeaveFeedCardPage()
	{
		mainPageManager.PopPage();
	}

	//进入购买银币界面
	public void EnterStoreBuyMoneyPage()
	{
		NormalShop shopEntry = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);

		// buyTime counts today's purchases, so the next one is number buyTime + 1. After 2
		// purchases the price comes from entry 3 and the text shows "2/max". currentPrice stays 0
		// when the table has no entry.
		int buyTime = PlayerData.Instance.dailyPurchaseCount[shopEntry.ID];//今日已经购买的次数
		int maxBuyTime = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;

		int price = shopEntry.Amount;//每次购买多少个银币
		int currentPrice = 0;//当次需要多少钻石购买
		if(CommonData.Instance.MoreNumTable.GetMoreNumData(shopEntry.Price) != null)
		{
			currentPrice = CommonData.Instance.MoreNumTable.GetMoreNumData(shopEntry.Price)[buyTime + 1];
		}
		// Confirming passes only the shop ID, so CheckBuy re-reads the count and gold at confirm
		// time.
		UIMessageBox.Show(PagePanel,CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(8000028), currentPrice, price, buyTime + "/" + maxBuyTime), CommonData.Instance.TranslatedString(5000660), delegate(){CheckBuy(shopEntry.ID);}, CommonData.Instance.TranslatedString(5000661), delegate() {});

	}
	
	private void CheckBuy(int id)
	{
		NormalShop shopEntry = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
		int buyTime = PlayerData.Instance.dailyPurchaseCount[shopEntry.ID];//今日已经购买的次数
		// The checks run in order: not enough gold first, then the daily cap, and only then the
		// purchase request.
		if(CommonData.Instance.MoreNumTable.GetMoreNumData(shopEntry.Price) != null && GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(shopEntry.Price)[buyTime + 1])
		{
			UIMessageBox.Show(PagePanel,CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111),CommonData.Instance.TranslatedString(8000001), delegate() {
				currentIncress = feedCardPage.GetComponent<FeedCardManager>().IncreaseCard;
				currentFeeds = feedCardPage.GetComponent<FeedCardManager>().FeedCard;
				DestroyImmediate(feedCardPage);
				feedCardPage = null;
				mainPageManager.PushPage("StoreCoinSelectPage");                
			}, CommonData.Instance.TranslatedString(5000661), delegate(){});
		}
		else if(buyTime >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
		{
			// A null entry for the next VIP level is treated as the top level, which only reports
			// that today's purchases are used up.
			VipEntry vipEntry = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
			if(vipEntry != null)
			{
				UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(8000029),CommonData.Instance.TranslatedString(8000023), delegate() {
					currentIncress = feedCardPage.GetComponent<FeedCardManager>().IncreaseCard;
					currentFeeds = feedCardPage.GetComponent<FeedCardManager>().FeedCard;
					DestroyImmediate(feedCardPage);
					feedCardPage = null;
					mainPageManager.PushPage("StoreCoinSelectPage");
				}, CommonData.Instance.TranslatedString(5000661), delegate(){});
			}
			else if(vipEntry == null)//如果为最高vip等级，则只显示当日已购买完信息
			{
				UIMessageBoxInfo msgBoxInfo = new UIMessageBoxInfo();
				msgBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
				msgBoxInfo.infomation = CommonData.Instance.TranslatedString(5000686);
				msgBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(msgBoxInfo, PagePanel, new System.Action[] { null });
				
			}
		}
		else
		{
			MessageHandler handler = GameApp.Instance.MsgHandler;
			// The method group resolves to the three-parameter CheckBuy overload as the reply
			// callback.
			handler.Purchase(Shop.Normal, shopEntry.ID, CheckBuy);
		}
	}

	private void CheckBuy(bool ok, CJsonValue json, List<Game.Card> cards)
	{
		// The top frame refreshes on both success and failure.
		topframe.Refresh();
		if(ok)
		{
			if(OnResetLabel != null)
				OnResetLabel();
		}

		if(!ok)
		{
			UIMessageBoxInfo msgBoxInfo = new UIMessageBoxInfo();
			msgBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
			msgBoxInfo.infomation = MainUIGeneral.FormatString(5001121);
			msgBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(msgBoxInfo, PagePanel, new System.Action[] { null });
			
		}
	}

	//进入购买金币界面
	private void EnterBuyGoldPage()
	{
		// The cards are saved before the manager is destroyed so Show can give them to the rebuilt
		// manager after the store.
		currentIncress = feedCardPage.GetComponent<FeedCardManager>().IncreaseCard;
		currentFeeds = feedCardPage.GetComponent<FeedCardManager>().FeedCard;
		DestroyImmediate(feedCardPage);
		feedCardPage = null;
		mainPageManager.PushPage("StoreCoinSelectPage");
	}
}
