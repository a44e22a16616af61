/*
 * Drives the persistent top bar and bottom navigation strip. Show instantiates the TopFramePanel
 * prefab, wires its buttons to OnBtnClicked, and starts a self-rescheduling Refresh that redraws
 * level, power digits, coins, stamina and experience. Clicks pass a shared IsClickBtn gate and
 * then either open the silver, gold or stamina purchase flows or go through GotoPage. The purchase
 * flows are CheckBuy and CheckBuy_silverCoin, whose server replies return to overloads of the same
 * name. GotoPage maps BtnType ordinals onto underlinePageNames and usually pops the page stack to
 * its root before pushing. Widgets are reached through GetObject, which indexes
 * WidgetsCollector.collects by Widget ordinal, so those properties only work between Show and
 * CleanUp.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;

/// <summary>
/// Serves as both a UIPageManager page and a gacha caller; the component outlives Hide, while the
/// panel it builds is destroyed by Hide and recreated by the next Show.
/// </summary>
public class TopFrame : UIPageManager.UIPage, GachaProcessPage.GachaCaller
{
	private GachaProcessPage.GachaEngine engine;

	/// <summary>
	/// Plain storage for the gacha engine handed in through the GachaCaller role; no logic runs on
	/// get or set.
	/// </summary>
	public GachaProcessPage.GachaEngine Engine
	{
		get
		{
			return engine;
		}

		set
		{
			engine = value;
		}
	}

	public override string Name
	{
		get
		{
			return "TopFrame";
		}
	}

	/// <summary>
	/// Persisted per account in PlayerPrefs under the key "&lt;AccountID&gt;_ZoomSwitch", so
	/// accounts sharing a device keep separate values; reading before any write yields 0. Each
	/// access builds the key from GameApp.Instance.SelfData, so that must already be set.
	/// </summary>
	public int ZoomSwitch
	{
		get
		{
			return PlayerPrefs.GetInt(string.Format("{0}_ZoomSwitch", GameApp.Instance.SelfData.AccountID), 0);
		}
		set
		{
			PlayerPrefs.SetInt(string.Format("{0}_ZoomSwitch", GameApp.Instance.SelfData.AccountID), value);
		}
	}
		
	/// <summary>
	/// GetObject uses these ordinals directly as indices into WidgetsCollector.collects, so member
	/// order must match the order of objects collected in the TopFramePanel prefab; inserting,
	/// removing or reordering a member shifts every lookup after it.
	/// </summary>
	private enum Widget
	{
        // 時間
        GoodsTime,
        // 金子
        Gold,
        // 體力
        GoodsStatus,
        ExpBar,
		Coin,
		GoodsBar,
		LV,
		Name,
		// 最下方頁面按鈕
		BottomPageButtons,
		GoodsTitle,
		EXPTitle,
		GoodsTimeTitle,
        // 上方資訊 GUI界面
        TopInfoBar,
		// 上方畫面底層
		TopBarBG,
		MoneyBuy,
		GoldBuy,
		Player,
		EXPStatus,
		ExpTooltip,
		GoodsBuy,
		VIPValue_1,
		VIPValue_10,
		MostTopInfoBar,
		//最上面部分
		TopObj,
		Top_Back,
        TopBack_Main,

		PowerLabel,
		Power,
		PowerObj,

		//最上面字幕
		Marquee,
		BtnStretch,
		Switch,

		VIP_button,
		Name_button
	}

    /// <summary>
    /// Records which purchase flow was opened last; the single-purchase reply checks it to decide
    /// whether open enhancement or card pages must recheck their silver prices.
    /// </summary>
    public enum BuyType
    {
        Money, // 0
        Gold, // 1
        Stamina, // 2
        Num // 3
    }

	/// <summary>
	/// Signature of OnRefresh, which Refresh and both purchase replies raise so that other pages
	/// can redraw their own currency displays from this frame.
	/// </summary>
	public delegate void RefreshCurrency(TopFrame page);

	public UIAtlas SpriteAtlas;
	public bool openAllBtn = true;
	public bool VIPCheck = false;
	public Camera infomodelcamera;
	public Camera namecamera;
	public Camera modelCamera;
	public Camera GUI_Camera;
	public GameObject AllBtnContent;
	public GameObject topframepanel;
	public GameObject contents;
	public Color labelEffectColor;
	public GameObject BtnBackGround;
	public GameObject StoreSFX;
	/// <summary>
	/// Lock overlays on bottom buttons; DestoryLock destroys each one once the player's level
	/// reaches its feature threshold: _1 peddler, _2 fighting, _3 activity, _4 guild, _Gem gem.
	/// </summary>
	GameObject lockobj_1 = null;
	GameObject lockobj_2 = null;
	GameObject lockobj_3 = null;
	GameObject lockobj_4 = null;
	GameObject lockobj_realtime = null;
	GameObject lockobj_Gem = null;
	/// <summary>
	/// Sprite names indexed by decimal digit, so NumberID[d] is the glyph for digit d;
	/// SetPowerLevel depends on exactly ten entries in the order 0 to 9.
	/// </summary>
	private string[] NumberID = {
		"kf_n1_t020_0",
		"kf_n1_t020_1",
		"kf_n1_t020_2",
		"kf_n1_t020_3",
		"kf_n1_t020_4",
		"kf_n1_t020_5",		
		"kf_n1_t020_6",		
		"kf_n1_t020_7",		
		"kf_n1_t020_8",		
		"kf_n1_t020_9",
	};

    /// <summary>
    /// Ordinals double as indices into underlinePageNames, underlineButtonSpriteNames and
    /// underlineButtons, so all three must keep this order and length (20 entries, with Max equal
    /// to 20); GotoPage and OnBtnClicked convert members with (int) casts.
    /// </summary>
    private enum BtnType
    {
        GuildPage,
        RankingBoardHomePage,
        ShieldPage,
        GachaPage,
        FriendsPage,
        RealTimePage,
        FightingPage,
        ActivityPage,
        FragmentBackpackPage,
        ItemBackpackPage,
        WeaponBackpackPage,
        NewGemPage,
        ContingentPage,
        BattleRoundPage,
        StoreCoinSelectPage,
        SystemPageNew,
        PeddlerPage,
        DailyRewardPage,
        MailViewerPage,
        RewardComplexPage,
        Max,
    };

    private List<UIImageButton> Spbutton;
	/// <summary>
	/// Digit sprite instances currently shown for combat power; SetPowerLevel destroys and rebuilds
	/// this list on every Refresh.
	/// </summary>
	private List<GameObject> powerparant;

	/// <summary>
	/// Optional one-shot follow-ups for a successful purchase. Each purchase reply runs at most one
	/// of OnBuyMoney and OnBuyStamina and then nulls both, whether the purchase succeeded or
	/// failed. BuyStaminaMessage stores its argument in OnBuyStamina.
	/// </summary>
	public EventDelegate.Callback OnBuyMoney;
	public EventDelegate.Callback OnBuyGold;
	public EventDelegate.Callback OnBuyStamina;

    /// <summary>
    /// Set to true when the VIP button routes to StoreCoinSelectPage; nothing in this class resets
    /// it.
    /// </summary>
    public bool toVipPowerPage;
	int nextpostion = 4;
	public bool bDestoryMainPageModel= false;

	public RefreshCurrency OnRefresh;
	/// <summary>
	/// Checked by CheckRequestFriendBattle; while false, incoming friend battle invitations produce
	/// no prompt.
	/// </summary>
	public bool CanAskFriendBattle = true;

	public UIAtlas[] atlastexture;
	public BuyType buyType;
	public purchaseSilverChooseCount purchaseSilver;
	
	/// <summary>
	/// Update adds frame time here and, each time the total passes vibrationCheckSecond (3 s),
	/// resets it to zero and refreshes the AllGacha state; any overshoot past 3 s is dropped rather
	/// than carried over.
	/// </summary>
	private float vibrationTimer = 0f;
	private float vibrationCheckSecond = 3f;
    /// <summary>
    /// Handle of the per-second countdown that rewrites the guild punishment box; the box's OK
    /// button stops it through OnGuildPunishTimeMsgBtnClick.
    /// </summary>
    private Coroutine GuildPunishCor;

    /// <summary>
    /// When set, overrides the flag lookup in portalLogin; null defers to GameApp.Instance.Flags.
    /// </summary>
    public static bool? forcePortalLogin;

	/// <summary>
	/// With forcePortalLogin set to false the result is false even if the flags contain
	/// PortalLogin; left null, the result is whether Flags contains that string.
	/// </summary>
	public static bool portalLogin
	{
		get
		{
			return forcePortalLogin.HasValue ? forcePortalLogin.Value : GameApp.Instance.Flags.Contains("PortalLogin");
		}
	}

	/// <summary>
	/// Chooses the PORTAL or LOCAL option passed to WebService.CWebService.Request by the
	/// invite-code calls, re-evaluated from portalLogin on every read.
	/// </summary>
	public static WebService.CWebService.Option webServiceOption
	{
		get
		{
			return portalLogin ? WebService.CWebService.Option.PORTAL : WebService.CWebService.Option.LOCAL;
		}
	}

	/// <summary>
	/// Page names that GotoPage pushes, indexed by BtnType ordinal; the RealTimePage slot names
	/// RealTimeFightingPage. GotoPage also compares an entry with manager.Peek().Name so that
	/// re-selecting the current page does nothing.
	/// </summary>
	[UnityEngine.HideInInspector]
	public string[] underlinePageNames = new string[]{
		"GuildPage",
		"RankingBoardHomePage",
		"ShieldPage",
		"GachaPage",
		"FriendsPage",
		"RealTimeFightingPage",
		"FightingPage",
		"ActivityPage",
		"FragmentBackpackPage",
		"ItemBackpackPage",
		"WeaponBackpackPage",
		"NewGemPage",
		"ContingentPage",
		"BattleRoundPage",
		"StoreCoinSelectPage",
		"SystemPageNew",
		"PeddlerPage",
		"DailyRewardPage",
		"MailViewerPage",
		"RewardComplexPage"
	};

	/// <summary>
	/// Same order and length as BtnType and underlinePageNames; SetupUIWidgets sizes
	/// underlineButtons from this array's length.
	/// </summary>
	private string[] underlineButtonSpriteNames = {
		"kf_n1_p070",		// 公會
        "kf_n1_p086",		// 戰鬥排名
        "bagua_icon",		// 盾兵排名
        "cacha",			// 扭蛋儲值
        "kf_k08_p35",		// 好友
        "kf_k08_p31_3",     // 即時對戰
	    "kf_n1_p080",		// 競技場
        "kf_n1_p081",		// 活動
		"kf_n1_p040",		// 將碎片
		"kf_k08_p29",		// 背包
		"kf_n1_p039",		// 裝備
        "kf_n1_p107",       // 寶石舖
		"kf_k08_p31_2",		// 組隊
        "kf_n1_p079",		// 對戰
        "kf_button_p031_normal", // 商店
        "kf_button_p029_normal", // 系統
        "kf_k08_p42", 		// 小販
        "kf_n1_p116",		// 每日簽到
        "kf_k08_p36", 		// 郵件
        "kf_k08_p49",       // 等級獎勵
    };

	/// <summary>
	/// One slot per BtnType. SetupUIWidgets allocates the array and CleanUp nulls it, so
	/// OnBtnClicked, GotoPage, DestoryLock and AnchorPos need Show to have run first.
	/// </summary>
	public UnityEngine.GameObject[] underlineButtons;

	public GameObject underlineButtonPrefab;

	/// <summary>
	/// Instance of the TopFramePanel prefab; null means the frame is not built. Show returns early
	/// while it exists, and ViewGoods and Refresh do nothing while it is null.
	/// </summary>
	private GameObject panel;

	private GameObject toplabel;
	private GameObject TopUiLabel;
	public GameObject TopDialogSfx;
	private WidgetsCollector widgetCollector;
	public UIPageManager manager;

	public UIDialogBox dialogBox;
	GameObject test;
	/// <summary>
	/// Keys of callers currently holding the loading box. The box is created for the first key and
	/// asked to leave when the list empties. Duplicate keys are kept, so each Show needs its own
	/// matching Remove.
	/// </summary>
	private List<string> scriptCallStack;
	private UILoadingBox uiLoadingBox;

	/// <summary>
	/// Handle of the pending invitation poll; each restart stops the previous handle first, so at
	/// most one poll is pending.
	/// </summary>
	private Coroutine AskFriendConnectBattleCoroutine;
	private UIMessageBox TipBox;
	/// <summary>
	/// Invitor id from the latest prompt; both the accept and the reject responses send it back.
	/// </summary>
	string InviteFID = string.Empty;

	/// <summary>
	/// Filled by CardBrokens each time SelfData raises OnCardBrokenIntoFragments while this page is
	/// subscribed; the queue keeps arrival order.
	/// </summary>
	public Queue<Card> brokenCards = new Queue<Card>();

    /// <summary>
    /// Cameras are looked up by scene name on every call, even when the panel already exists, so
    /// active objects named InfoModelCamera, NameCamera, ModelCamera and Camera must be present or
    /// GetComponent runs on a null result.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
	{
		infomodelcamera = GameObject.Find("InfoModelCamera").GetComponent<Camera>();
		namecamera = GameObject.Find("NameCamera").GetComponent<Camera>();
		modelCamera = GameObject.Find("ModelCamera").GetComponent<Camera>();
		GUI_Camera = GameObject.Find("Camera").GetComponent<Camera>();

		// An existing panel means the frame is already built; the rest runs only after Hide or
		// CleanUp has cleared it, which avoids a second copy of the prefab.
		if (panel != null)
			return;

		// Order matters: SetupUIWidgets creates panel and widgetCollector, which PagePanel and
		// every widget property used afterwards depend on.
		SetupUIWidgets(p.PagePanel.gameObject);
		if (!PagePanel.GetComponent<ModelLoad>())
		{
			PagePanel.gameObject.AddComponent<ModelLoad>();
		}
		// Starts the ViewGoods loop, which calls Refresh now and again after each stamina recovery
		// interval.
		SetupLogicData();

        GameApp.Instance.SelfData.OnCardBrokenIntoFragments += CardBrokens;

        // Stops any earlier poll before maybe starting a new one, so reopening the frame leaves at
        // most one pending poll.
        if(AskFriendConnectBattleCoroutine != null)
            StopCoroutine(AskFriendConnectBattleCoroutine);

		// Polling starts only at or above LinkPVPLv and only when the account flags lack
		// pvpFriendBattleOff.
		if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.LinkPVPLv && !GameApp.Instance.SelfData.Flags.Contains("pvpFriendBattleOff"))
			AskFriendConnectBattleCoroutine = StartCoroutine(AskFriendConnectBattle(0));
	}

	/// <summary>
	/// DestroyImmediate removes the panel within this frame, and CleanUp then cancels the refresh
	/// loop and nulls references, so a later Show rebuilds everything from the prefab.
	/// </summary>
	public override void Hide()
	{
		DestroyImmediate(panel);
		CleanUp();
	}

	/// <summary>
	/// Only valid while panel exists; after Hide or CleanUp this dereferences null.
	/// </summary>
	public override UIPanel PagePanel
	{
		get
		{
			return panel.GetComponent<UIPanel>();
		}
	}

	/// <summary>
	/// Stores the page manager that every navigation call uses; it must be set before any GotoPage
	/// or PushPage path runs.
	/// </summary>
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

    private void CardBrokens(Card card)
    {
        brokenCards.Enqueue(card);
    }

	/// <summary>
	/// Wired only to the experience tooltip in SetupUIWidgets; that object advances the tutorial
	/// step, and clicks from any other source are ignored.
	/// </summary>
	public void OnBtn(GameObject src)
	{
		if (src == exptooltip)
		{
			CourseManager.Instance.NextStep(exptooltip.GetComponent<CourseButton>());
		}
	}

	/// <summary>
	/// Returns the active scene object named PrepaidAtlasButton, or null when GameObject.Find finds
	/// none; both branches return what Find returned.
	/// </summary>
	public UnityEngine.GameObject GetPrepaidAtlasButton()
	{
		UnityEngine.GameObject PanelPrepaid = UnityEngine.GameObject.Find("PrepaidAtlasButton");

		if (PanelPrepaid != null)
			return PanelPrepaid;

		return null;
	}

	/// <summary>
	/// Shared by all buy flows when the relevant card group has an empty first slot; shows a
	/// centred one-button box over this page with no follow-up action.
	/// </summary>
	void ShowNoMainGereralChoose()
	{
		UIMessageBoxInfo msg = new UIMessageBoxInfo();
		msg.title = string.Empty;
		msg.infomation = CommonData.Instance.TranslatedString(5000163);
		msg.okString = CommonData.Instance.TranslatedString(5000014);
		msg.infoPivot = UIWidget.Pivot.Center;
		UIMessageBox.Show(msg, PagePanel, (System.Action)null);
	}

	/// <summary>
	/// Two-stage toggle on the Enchanting child: while IsCheck is false a call only sets it true,
	/// and later calls flip the static IsReseverID between 0 and 1, leaving any other value
	/// unchanged. GotoPage passes this method's name to its confirmation box. Each access repeats
	/// GetComponentInChildren, so an Enchanting component must exist under the panel.
	/// </summary>
	void ReseverID()
	{
		if (panel.transform.GetComponentInChildren<Enchanting>().IsCheck == false)
		{
			panel.transform.GetComponentInChildren<Enchanting>().IsCheck = true;
		}
		else if (panel.transform.GetComponentInChildren<Enchanting>().IsCheck == true)
		{
			if (Enchanting.IsReseverID == 0)
			{
				Enchanting.IsReseverID = 1;
			}
			else if (Enchanting.IsReseverID == 1)
			{
				Enchanting.IsReseverID = 0;
			}
		}
	}

    /// <summary>
    /// Opens the silver purchase dialog. Four guards run in order: an empty first slot in the
    /// current card group, or in the one-by-one PvP, money PvP or legend PVE group while that mode
    /// is active, shows the no-main-general box instead. A non-null cb replaces the default cancel
    /// handler.
    /// </summary>
    public void BuyMoneyMessage(EventDelegate.Callback cb = null)
	{
		buyType = BuyType.Money;
		// Cleared first so that a failing guard leaves no reference to an older dialog for the
		// purchase reply to write into.
		purchaseSilver = null;

		if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else if (Pvp.IsOneByOne && GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else if (Pvp.IsMoneyMoney && GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else if (LegendPVEManager.Instance.isLegendPVE && GameApp.Instance.SelfData.CardGroupList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else
		{
			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterBuySilver, false);
			// The item is the one named by GameSettings.MainpageBuyCoin, and its id is stored on
			// the dialog and sent by the OK handler.
			NormalShop nsd = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);

			int dailyCount = PlayerData.Instance.dailyPurchaseCount[nsd.ID];
			int vipMaxCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;
            int getSilverAmountAfterPurchase = nsd.Amount;
            int moreNumberThenPurchase = 0;

            if (CommonData.Instance.MoreNumTable.GetMoreNumData(nsd.Price) != null)
                moreNumberThenPurchase = CommonData.Instance.MoreNumTable.GetMoreNumData(nsd.Price)[dailyCount + 1];

            // The dialog becomes a child of this page's panel; its own layer and that of every
            // descendant, inactive ones included through the true argument, are set to Default so
            // all parts share one layer whatever the prefab specified.
            purchaseSilver = NGUITools.AddChild(PagePanel.gameObject, Resources.Load("UILocal/Prefabs/purchaseSilverChooseCount") as GameObject).GetComponent<purchaseSilverChooseCount>();

            purchaseSilver.gameObject.layer = LayerMask.NameToLayer("Default");

            foreach (Transform child in purchaseSilver.gameObject.GetComponentsInChildren<Transform>(true))
                child.gameObject.layer = purchaseSilver.gameObject.layer;

            purchaseSilver.title.text = CommonData.Instance.TranslatedString(5001801);
            purchaseSilver.info.text = string.Format(MainUIGeneral.FormatString(5001802));

            purchaseSilver.getSilverLabel.text = CommonData.Instance.TranslatedString(5001803);

            purchaseSilver.OkBtnLabel.text = CommonData.Instance.TranslatedString(5000660);
            purchaseSilver.CancelBtnLabel.text = CommonData.Instance.TranslatedString(5000661);

            purchaseSilver.dataID = nsd.ID;

            // Both lambdas read the purchaseSilver field when they run, not a copy taken here; the
            // OK path hands the item id and the player's chosen count to CheckBuy_silverCoin.
            purchaseSilver.Okfunction = () =>
            {
                this.CheckBuy_silverCoin(nsd.ID, purchaseSilver.chooseCount, purchaseSilver);
            };

            // Without a caller callback, cancelling only drops the field's reference; with one, cb
            // runs instead and the field keeps pointing at the dialog.
            if (cb == null)
            {
                purchaseSilver.Cancelfunction = () =>
                {
                    purchaseSilver = null;
                };
            }
            else
            {
                purchaseSilver.Cancelfunction = cb;
            }

            purchaseSilver.signCallBack();

        }
		
	}
    /// <summary>
    /// Same guards and dialog as the overload above, except buyType is left untouched, so the
    /// money-page refresh in the single-purchase reply depends on whichever flow set it last.
    /// </summary>
    public void BuyMoneyMessage(int infoId,EventDelegate.Callback cb = null)
    {
        purchaseSilver = null;

        if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
        {
            ShowNoMainGereralChoose();
        }
        else if (Pvp.IsOneByOne && GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][0] == string.Empty)
        {
            ShowNoMainGereralChoose();
        }
        else if (Pvp.IsMoneyMoney && GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][0] == string.Empty)
        {
            ShowNoMainGereralChoose();
        }
        else if (LegendPVEManager.Instance.isLegendPVE && GameApp.Instance.SelfData.CardGroupList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][0] == string.Empty)
        {
            ShowNoMainGereralChoose();
        }
        else
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterBuySilver, false);
            NormalShop nsd = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);

            int dailyCount = PlayerData.Instance.dailyPurchaseCount[nsd.ID];
            int vipMaxCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;
            int getSilverAmountAfterPurchase = nsd.Amount;
            int moreNumberThenPurchase = 0;

            if (CommonData.Instance.MoreNumTable.GetMoreNumData(nsd.Price) != null)
                moreNumberThenPurchase = CommonData.Instance.MoreNumTable.GetMoreNumData(nsd.Price)[dailyCount + 1];

            purchaseSilver = NGUITools.AddChild(PagePanel.gameObject, Resources.Load("UILocal/Prefabs/purchaseSilverChooseCount") as GameObject).GetComponent<purchaseSilverChooseCount>();

            purchaseSilver.gameObject.layer = LayerMask.NameToLayer("Default");

            foreach (Transform child in purchaseSilver.gameObject.GetComponentsInChildren<Transform>(true))
                child.gameObject.layer = purchaseSilver.gameObject.layer;

            purchaseSilver.title.text = CommonData.Instance.TranslatedString(5001801);
            purchaseSilver.info.text = string.Format(MainUIGeneral.FormatString(5001802));

            purchaseSilver.getSilverLabel.text = CommonData.Instance.TranslatedString(5001803);

            purchaseSilver.OkBtnLabel.text = CommonData.Instance.TranslatedString(5000660);
            purchaseSilver.CancelBtnLabel.text = CommonData.Instance.TranslatedString(5000661);

            purchaseSilver.dataID = nsd.ID;

            purchaseSilver.Okfunction = () =>
            {
                this.CheckBuy_silverCoin(nsd.ID, purchaseSilver.chooseCount, purchaseSilver);
            };
            if (cb == null)
            {
                purchaseSilver.Cancelfunction = () =>
                {
                    purchaseSilver = null;
                };
            }
            else
            {
                purchaseSilver.Cancelfunction = cb;
            }
           
            purchaseSilver.signCallBack();

        }
    }
	/// <summary>
	/// Gold is bought through the store page rather than a dialog: after the same card group
	/// guards, it fetches store events and navigates to StoreCoinSelectPage, and does nothing when
	/// that page is already on top.
	/// </summary>
	public void BuyGoldMessage(EventDelegate.Callback cb = null)
	{
		buyType = BuyType.Gold;

		if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else if (Pvp.IsOneByOne && GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else if (Pvp.IsMoneyMoney && GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else if (LegendPVEManager.Instance.isLegendPVE && GameApp.Instance.SelfData.CardGroupList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else
		{
			if (manager.GetTopPage().Name != "StoreCoinSelectPage")
			{
				// Navigation happens inside the reply handler, so it waits for store/getEvents; an
				// empty event list keeps the previous ActivityData.StoreEvents instead of clearing
				// them.
				GameApp.Instance.MsgHandler.Send("store/getEvents", null,
					delegate(string json)
					{
						CJsonValue jv = CJsonValue.Parse(json);
						GetStoreEventsMsg m = new GetStoreEventsMsg();
						m.Read(jv);
						if (m.m_Events.Count != 0)
						{
							GameApp.Instance.ActivityData.StoreEvents = m.m_Events;
						}
						UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterStoreCoinSelectPage, false);
						GotoPage((int)BtnType.StoreCoinSelectPage);
					}  	, true);
			}
		}
	}

	/// <summary>
	/// Shows a confirm box for one stamina purchase. The caller's cb is kept in OnBuyStamina and
	/// run by the purchase reply only when the purchase succeeds.
	/// </summary>
	public void BuyStaminaMessage(EventDelegate.Callback cb = null)
	{
		buyType = BuyType.Stamina;

		if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else if (Pvp.IsOneByOne && GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else if (Pvp.IsMoneyMoney && GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else if (LegendPVEManager.Instance.isLegendPVE && GameApp.Instance.SelfData.CardGroupList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][0] == string.Empty)
		{
			ShowNoMainGereralChoose();
		}
		else
		{
			OnBuyStamina = cb;
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterBuystrength, false);
			NormalShop nsd = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyStamina);

			int dailyCount = PlayerData.Instance.dailyPurchaseCount[nsd.ID];
			int vipMaxCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxStaminaPurchase;
			int getBodyAmountAfterPurchase = nsd.Amount;
			int moreCostThenPurchase = 0;

			// Price of the next purchase is the MoreNum row for nsd.Price at dailyCount + 1, or 0
			// when there is no row. The box also shows the daily count against the VIP cap, for
			// example "2/5" after two purchases with a cap of five.
			if (CommonData.Instance.MoreNumTable.GetMoreNumData(nsd.Price) != null)
				moreCostThenPurchase = CommonData.Instance.MoreNumTable.GetMoreNumData(nsd.Price)[dailyCount + 1];

			UIMessageBox.Show(PagePanel,
							CommonData.Instance.TranslatedString(5000031),
							 string.Format(MainUIGeneral.FormatString(8000027), moreCostThenPurchase, getBodyAmountAfterPurchase, dailyCount + "/" + vipMaxCount),
							CommonData.Instance.TranslatedString(5000660),
							   () =>
							   {
								   // Confirming re-checks gold, the daily cap and the stamina
								   // ceiling in CheckBuy before anything is sent.
								   this.CheckBuy(nsd.ID);
							   }
								  ,
							CommonData.Instance.TranslatedString(5000661),
							   () =>
							   {
								   return;
							   });
		}

	}

	/// <summary>
	/// Entry point for every button wired through UIButtonMessage. A click is handled only while
	/// SelfData.IsClickBtn is false; it is set true here before Main's click cooldown is called.
	/// The buy, analytics and navigation regions are separate if chains, so one click is tested
	/// against all of them.
	/// </summary>
	public void OnBtnClicked(GameObject src)
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnTopFrameClickCD();

			#region 買銀子買金子買體力
			if (src == moneyBuy)
			{
				BuyMoneyMessage(null);
			}
			else if (src == goldBuy)
			{
				BuyGoldMessage();
			}
			else if (src == vipBtn)
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterVipPowerPage, false);
				toVipPowerPage = true;
				GotoPage((int)BtnType.StoreCoinSelectPage);
			}
			else if (src == goodsBuy)
			{
				BuyStaminaMessage();
			}
			#endregion
			#region 開啟下方頁面按鈕紀錄
			// Analytics only: records which bottom button was pressed. RealTimePage and
			// FightingPage both record enterFightingPage.
			if (src == underlineButtons[(int)BtnType.GuildPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterGuildPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.FriendsPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterFriendsPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.RealTimePage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterFightingPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.FightingPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterFightingPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.ActivityPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterActivityPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.FragmentBackpackPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterFragmentPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.ItemBackpackPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterItemPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.WeaponBackpackPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterEquipmentPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.ContingentPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterContingentPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.BattleRoundPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterBattleRoundPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.StoreCoinSelectPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterStoreCoinSelectPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.SystemPageNew])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterSystemPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.PeddlerPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterPeddlerPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.GachaPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterGachaPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.DailyRewardPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterDailyRewardPage, false);
			}
			else if (src == underlineButtons[(int)BtnType.MailViewerPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterMailLetterContent, false);
			}
			else if (src == underlineButtons[(int)BtnType.RewardComplexPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterLevelRewardPage, false);
			}
			#endregion
			#region 按鈕GotoPage

			// Navigation. The guild has three gates in order: level below CompanyOpenLevel, the
			// GuildOff account flag, then a punishment lock whose end time is still ahead of
			// server time.
			if (src == underlineButtons[(int)BtnType.GuildPage])
			{
				if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.CompanyOpenLevel)
				{
					UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
					msgInfo.title = CommonData.Instance.TranslatedString(5000031);
					msgInfo.infomation = string.Format(MainUIGeneral.FormatString(5060024), CommonData.Instance.GameSettings.CompanyOpenLevel);
					msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(msgInfo, this.widgetCollector.gameObject.GetComponent<UIPanel>(), (System.Action)null);
				}
				else if (GameApp.Instance.SelfData.Flags.Contains("GuildOff"))
				{
					UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
					msgInfo.title = CommonData.Instance.TranslatedString(5000031);
					msgInfo.infomation = MainUIGeneral.FormatString(5000291);
					msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(msgInfo, this.widgetCollector.gameObject.GetComponent<UIPanel>(), (System.Action)null);
				}
                else if (ServerTime.Now.DateTime < GameApp.Instance.SelfData.SelfGuildMember.LockerGuildActivityTime)
                {
                    // The box text is rebuilt every second by GuildPunishTimeCountDown; the OK
                    // handler stops that coroutine, and GuildPunishCor is overwritten if the box
                    // opens again.
                    UIMessageBox box;

                    box = UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111),
                                      CommonData.Instance.TranslatedString(5090016).Replace("<$t>", CalculateGuildPunishTime()),
                                      MainUIGeneral.FormatString(5000014), OnGuildPunishTimeMsgBtnClick);
                    GuildPunishCor = StartCoroutine(GuildPunishTimeCountDown(box));
                }
				else
				{
					// Same resets GotoPage performs before a page switch, repeated here because
					// the guild path pushes its page directly.
					Main.Instance.GeneralPages = 0;
					Main.Instance.CardBag_EquipmentPages = 0;
					Main.Instance.CardBag_OtherPages = 0;
					Main.Instance.RankUpToFeedCard = null;
					VIPCheck = false;
					UpdateBottomButtonState();
					CourseManager.Instance.NextStepForSendMessage();
					// 避免離開前的返回頁面前往公會
					manager.PopPagesTo(0);
					manager.PushPage("GuildPage");
				}
			}
			else if (src == underlineButtons[(int)BtnType.RankingBoardHomePage])
			{
				// FromType.Home is set before navigating so it is already in place when the
				// ranking page is pushed.
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterRankingBoardHomePage, false);
				RankingBoardHomePage.PageType = RankingBoardHomePage.FromType.Home;
				GotoPage((int)BtnType.RankingBoardHomePage);
			}
			else if (src == underlineButtons[(int)BtnType.RealTimePage])
			{
				GotoPage((int)BtnType.RealTimePage);
			}
			else if (src == underlineButtons[(int)BtnType.FightingPage])
			{
				// Fighting, gem, activity and peddler each compare the level with their own
				// GameSettings threshold, show a locked message with that threshold formatted in,
				// and otherwise navigate.
				if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.PVPOpenLevel)
				{
					UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
					msgInfo.title = CommonData.Instance.TranslatedString(5000031);
					msgInfo.infomation = string.Format(MainUIGeneral.FormatString(5000277), CommonData.Instance.GameSettings.PVPOpenLevel);
					msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(msgInfo, this.widgetCollector.gameObject.GetComponent<UIPanel>(), (System.Action)null);
				}
				else
				{
					GotoPage((int)BtnType.FightingPage);
				}
			}
			else if (src == underlineButtons[(int)BtnType.NewGemPage])
			{
				if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpen)
				{
					UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
					msgInfo.title = CommonData.Instance.TranslatedString(5000031);
					msgInfo.infomation = string.Format(MainUIGeneral.FormatString(5000291), CommonData.Instance.GameSettings.GemOpen);
					msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(msgInfo, this.widgetCollector.gameObject.GetComponent<UIPanel>(), (System.Action)null);
				}
				else
				{
					GotoPage((int)BtnType.NewGemPage);
				}
			}
			else if (src == underlineButtons[(int)BtnType.ActivityPage])
			{
				if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ActivityOpenLevel)
				{
					UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
					msgInfo.title = CommonData.Instance.TranslatedString(5000031);
					msgInfo.infomation = string.Format(MainUIGeneral.FormatString(5000396), CommonData.Instance.GameSettings.ActivityOpenLevel);
					msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(msgInfo, this.widgetCollector.gameObject.GetComponent<UIPanel>(), (System.Action)null);
				}
				else
				{
					GotoPage((int)BtnType.ActivityPage);
				}
			}
            else if (src == underlineButtons[(int)BtnType.PeddlerPage])
			{
				if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ShopOpenLevel)
				{
					UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
					msgInfo.title = CommonData.Instance.TranslatedString(5000031);
					msgInfo.infomation = string.Format(MainUIGeneral.FormatString(5002303), CommonData.Instance.GameSettings.ShopOpenLevel);
					msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(msgInfo, this.widgetCollector.gameObject.GetComponent<UIPanel>(), (System.Action)null);
				}
				else
				{
					GotoPage((int)BtnType.PeddlerPage);
				}
			}
			else if (src == underlineButtons[(int)BtnType.SystemPageNew])
			{
				GotoPage((int)BtnType.SystemPageNew);
			}
			else if (src == underlineButtons[(int)BtnType.GachaPage])
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterGachaPage, false);
				GotoPage((int)BtnType.GachaPage);
			}
			else if (src == underlineButtons[(int)BtnType.DailyRewardPage])
			{
				GotoPage((int)BtnType.DailyRewardPage);
			}
			else if (src == underlineButtons[(int)BtnType.RewardComplexPage])
			{
				GotoPage((int)BtnType.RewardComplexPage);
			}
            else if (src == nameBtn)
            {
                DoRename();
            }
			else if (src == test)
			{
				// Pushes ExpeditionPage while using the ShieldPage slot name for the
				// already-on-top check.
				GotoPage((int)BtnType.ShieldPage, "ExpeditionPage");
			}
			else 
			{
				// 將下方按鈕接到GotoPage裡
				for (int i = 0; i < underlineButtons.Length; ++i)
				{
					// Fallback for any other bottom button: its array index is the BtnType ordinal
					// that GotoPage expects.
					if (src == underlineButtons[i])
					{
						GotoPage(i);
					}
				}
			}
			#endregion
		}
	}

    /// <summary>
    /// Formats the time until the guild lock ends as H:M:S. Non-zero parts use plain ToString and
    /// zero parts "00", so 1 h 5 min 0 s gives "1:5:00". TimeSpan.Hours is only the hour component,
    /// so whole days add nothing to the text. Any time at or past the lock end returns "00:00:00".
    /// </summary>
    private string CalculateGuildPunishTime()
    {
        TimeSpan ts;
        string pt = string.Empty;

        ts = GameApp.Instance.SelfData.SelfGuildMember.LockerGuildActivityTime - ServerTime.Now.DateTime;

        if (ts.Hours > 0)
            pt += ts.Hours.ToString() + ":";
        else
            pt += "00:";

        if (ts.Minutes > 0)
            pt += ts.Minutes.ToString() + ":";
        else
            pt += "00:";

        if (ts.Seconds > 0)
            pt += ts.Seconds.ToString();
        else
            pt += "00";

        if (ts.TotalSeconds <= 0)
            pt = "00:00:00";

        return pt;
    }

    /// <summary>
    /// Runs until stopped, rewriting the box label once per second from CalculateGuildPunishTime;
    /// it holds the box reference, so it is stopped when the box's OK button runs
    /// OnGuildPunishTimeMsgBtnClick.
    /// </summary>
    private IEnumerator GuildPunishTimeCountDown(UIMessageBox msgBox)
    {
        while (true)
        {
            msgBox.infomationLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5090016).Replace("<$t>", CalculateGuildPunishTime());

            yield return new WaitForSeconds(1.0f);
        }
    }

    private void OnGuildPunishTimeMsgBtnClick()
    {
        StopCoroutine(GuildPunishCor);
    }

	/// <summary>
	/// Reply handler for real-time season data: while the season activity is on it opens the gacha
	/// slot, otherwise it shows a closed-activity message. The cast assumes msg is
	/// rank_battle_seasondata_realtime.
	/// </summary>
	private void CheckRealTimeSeasonData(WebMsg msg)
	{
		rank_battle_seasondata_realtime data = msg as rank_battle_seasondata_realtime;
		if (data._onActivity)
		{
			GotoPage((int)TopFrame.BtnType.GachaPage);
		}
		else
		{
			UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
			msgInfo.title = CommonData.Instance.TranslatedString(5000031);
			msgInfo.infomation = MainUIGeneral.FormatString(5120115);
			msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(msgInfo, this.widgetCollector.gameObject.GetComponent<UIPanel>(), (System.Action)null);
		}
	}

	/// <summary>
	/// Clears the stack down to its root before pushing MainPage, so back navigation cannot reach
	/// earlier pages.
	/// </summary>
	private void GotoMainPage()
	{
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}

	public void SetMailButtonEnable(bool enable)
	{
	}

	public void SetConfigButtonEnable(bool enable)
	{
	}

	/// <summary>
	/// Coroutine form of GetInviteCode that first waits wt seconds; callback only runs if the
	/// request succeeds with a true result.
	/// </summary>
	public IEnumerator RunGetInviteCode(float wt, System.Action callback)
	{
		yield return new WaitForSeconds(wt);
		GetInviteCode(callback);
	}

	/// <summary>
	/// Reports the input-code flag for this player's invite code. Like the other invite calls, the
	/// loading box is keyed by the endpoint name and the reply removes it with the same key; the
	/// result itself is not used.
	/// </summary>
	public void UpdateInviteCodeHasInputCode(int flag)
	{
		Main.Instance.ShowUILoadingBox("login/updateInviteCodeHasInputCode");
		var jObject = new { InviteCodeHasInputCode = flag,
								CodeToUpdate = GameApp.Instance.SelfData.MyInviteCode };
		WebService.CWebService.Request("login/updateInviteCodeHasInputCode", string.Empty, jObject,
			(WebService.CWebServiceResult result) => {
				Main.Instance.RemoveUILoadingBox("login/updateInviteCodeHasInputCode");
				if (result.IsError) {
				}
				else if (result.jsonValue.Get<bool>("result")) {
				}
			},
			webServiceOption);
	}
	
	/// <summary>
	/// Sends PortalAccount as UserID; only an error reply produces a visible message.
	/// </summary>
	public void UpdateInviteCodeInputLevelComplete()
	{
		Main.Instance.ShowUILoadingBox("login/updateInviteCodeInputLevelComplete");
		var jObject = new { UserID = GameApp.Instance.SelfData.PortalAccount };
		WebService.CWebService.Request("login/updateInviteCodeInputLevelComplete", string.Empty, jObject,
			(WebService.CWebServiceResult result) => {
				Main.Instance.RemoveUILoadingBox("login/updateInviteCodeInputLevelComplete");
				if (result.IsError) {
					UIMessageBox.Show(PagePanel,
						CommonData.Instance.TranslatedString(5001509),
						CommonData.Instance.TranslatedString(506011),
						CommonData.Instance.TranslatedString(5001259),
						null);
				}
				else if (result.jsonValue.Get<bool>("result")) {
				}
			},
			webServiceOption);
	}

	/// <summary>
	/// Requests the invite reward with the chosen coin amount; callback runs only for a non-error
	/// reply whose result is true. This request passes no webServiceOption argument.
	/// </summary>
	public void GetInviteReward(int getCoin, Action callback)
	{
		Main.Instance.ShowUILoadingBox("player/get_invite_reward");
		var jObject = new { GetCoin = getCoin, UID = GameApp.Instance.SelfData.AccountID };
		WebService.CWebService.Request("player/get_invite_reward", string.Empty, jObject,
			(WebService.CWebServiceResult result) => {
				Main.Instance.RemoveUILoadingBox("player/get_invite_reward");
				if (result.IsError) {
					UIMessageBox.Show(PagePanel,
						CommonData.Instance.TranslatedString(5001509),
						CommonData.Instance.TranslatedString(506011),
						CommonData.Instance.TranslatedString(5001259),
						null);
                }
                else if (result.jsonValue.Get<bool>("result")) {
                    if (callback != null)
                        callback();
                }
			});
	}

	/// <summary>
	/// On success copies created time, invite counts, both reward records, HasInputCode and
	/// HasSendMail into SelfData before invoking callback, so the callback sees updated data. An
	/// error shows a message and skips the callback; a false result does neither.
	/// </summary>
	public void GetInviteCode(Action callback)
	{
		Main.Instance.ShowUILoadingBox("login/getInviteCode");
		var jObject = new { CodeToGet = GameApp.Instance.SelfData.MyInviteCode };
		WebService.CWebService.Request("login/getInviteCode", string.Empty, jObject,
			(WebService.CWebServiceResult result) => {
				Main.Instance.RemoveUILoadingBox("login/getInviteCode");
                if (result.IsError) {
                    UIMessageBox.Show(PagePanel,
						CommonData.Instance.TranslatedString(5001509),
						CommonData.Instance.TranslatedString(506011),
						CommonData.Instance.TranslatedString(5001259),
						null);
                }
                else if (result.jsonValue.Get<bool>("result")) {
                    DateTime createdTime = result.jsonValue.Get<DateTime>("CreatedTime");
                    GameApp.Instance.SelfData.CreatedTime = createdTime;
                    int invitePlayerCounts = result.jsonValue.Get<int>("InvitePlayerCounts");
                    GameApp.Instance.SelfData.InvitePlayerCounts = invitePlayerCounts;
                    string invitePlayerRewardRecord = result.jsonValue.Get<string>("InvitePlayerRewardRecord");
                    GameApp.Instance.SelfData.InvitePlayerRewardRecord = invitePlayerRewardRecord;
                    string invitationRewardRecord = result.jsonValue.Get<string>("InvitationRewardRecord");
                    GameApp.Instance.SelfData.InvitationRewardRecord = invitationRewardRecord;

                    int hasInputCode = result.jsonValue.Get<int>("HasInputCode");
                    GameApp.Instance.SelfData.HasInputCode = hasInputCode;

                    int hasSendMail = result.jsonValue.Get<int>("HasSendMail");
                    GameApp.Instance.SelfData.HasSendMail = hasSendMail;

					if (callback != null)
						callback();
                }
			},
			webServiceOption
		);
	}

	/// <summary>
	/// Acts only while HasSendMail is 0. The listener is assigned, replacing any earlier
	/// OnGetPromoReward handler, before the request goes out; on success SetICHasSendMail records
	/// the sent state on the server.
	/// </summary>
	public void SendInviteMail()
	{
		if (GameApp.Instance.SelfData.HasSendMail == 0)
		{
			GameApp.Instance.MsgHandler.Listener.OnGetPromoReward = (WebMsg webMsg) => {
				var msg = webMsg as GetPromoReward;
				if (msg.eResult == GetPromoReward.eActivityReward.Succeed) {
					SetICHasSendMail();
				}
				else {
				}
			};
			GameApp.Instance.MsgHandler.GetPromoReward("InviteCode");
		}
	}

	/// <summary>
	/// HasSendMail becomes 1 locally only after the server confirms, so a failed request leaves
	/// SendInviteMail able to try again.
	/// </summary>
	public void SetICHasSendMail()
	{
		Main.Instance.ShowUILoadingBox("login/setICHasSendMail");
		var jObject = new { CodeToUpdate = GameApp.Instance.SelfData.MyInviteCode };
		WebService.CWebService.Request("login/setICHasSendMail", string.Empty, jObject,
			(WebService.CWebServiceResult result) => {
				Main.Instance.RemoveUILoadingBox("login/setICHasSendMail");
				if (result.IsError) {
				}
				else if (result.jsonValue.Get<bool>("result")) {
					GameApp.Instance.SelfData.HasSendMail = 1;
				}
				else {
				}
				},
			webServiceOption
		);
	}

	/// <summary>
	/// Marks reward record index for this invite code on the server; callback runs only for a true
	/// result.
	/// </summary>
	public void updateInviteCodePlayerRewardRecord(int index, Action callback)
	{
		Main.Instance.ShowUILoadingBox("login/updatePlayerRewardRecord");
		var jObject = new { CodeToUpdate = GameApp.Instance.SelfData.MyInviteCode,
							IPRRIndex = index };
		WebService.CWebService.Request("login/updatePlayerRewardRecord", string.Empty, jObject,
			(WebService.CWebServiceResult result) => {
				Main.Instance.RemoveUILoadingBox("login/updatePlayerRewardRecord");
				if (result.IsError) {
				}
				else if (result.jsonValue.Get<bool>("result")) {
					if (callback != null)
						callback();
				}
				else {
				}
			},
			webServiceOption
		);
	}
	
	/// <summary>
	/// Client-side checks before a single purchase, in order: enough gold for the next price, coin
	/// daily cap, stamina daily cap, stamina ceiling. The first failing check shows its box and
	/// nothing is sent; only when all pass does Purchase go out, with the reply routed to the
	/// overload below.
	/// </summary>
	private void CheckBuy(int id)
	{
		NormalShop nsd = CommonData.Instance.NormalShopTable.GetNormalShopData(id);

		int dailyCount = PlayerData.Instance.dailyPurchaseCount[nsd.ID];

		// Next price is MoreNum(nsd.Price)[dailyCount + 1]; after 3 purchases today, entry 4 is
		// charged. This lookup uses the row without the null test the dialog flows make.
		if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(nsd.Price)[dailyCount + 1])
		{
			UIMessageBox.Show(PagePanel,
				CommonData.Instance.TranslatedString(5000031),
					CommonData.Instance.TranslatedString(5001111),
					CommonData.Instance.TranslatedString(8000001),
						() =>
						{
							UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterStoreCoinSelectPage, false);
							this.GotoPage((int)BtnType.StoreCoinSelectPage);
                        }
						  ,
					CommonData.Instance.TranslatedString(5000661),
					   () =>
					   {
						   return;
					   });
		}
		else if (id == CommonData.Instance.GameSettings.MainpageBuyCoin && dailyCount >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
		{
			// dailyCount >= cap means one more would exceed the cap; 5 purchases at cap 5 blocks.
			// Whether the next VIP level has an entry decides between suggesting an upgrade
			// through the store and saying the top level is reached.
			VipEntry vipEntry = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];

			if (vipEntry != null)
			{
				UIMessageBox.Show(PagePanel,
					CommonData.Instance.TranslatedString(5000031),
						MainUIGeneral.FormatString(8000029),
						CommonData.Instance.TranslatedString(8000023),
							() =>
							{
								UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterStoreCoinSelectPage, false);
								this.GotoPage((int)BtnType.StoreCoinSelectPage);
							}
							  ,
						CommonData.Instance.TranslatedString(5000661),
						   () =>
						   {
							   return;
						   });
			}
			else if (vipEntry == null)
			{
				UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
				msgInfo.title = CommonData.Instance.TranslatedString(5000031);
				msgInfo.infomation = CommonData.Instance.TranslatedString(5000686);
				msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(msgInfo, PagePanel, (System.Action)null);
			}
		}
		else if (id == CommonData.Instance.GameSettings.MainpageBuyStamina && dailyCount >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxStaminaPurchase)
		{

			VipEntry vipEntry = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
			if (vipEntry != null)
			{
				UIMessageBox.Show(PagePanel,
					CommonData.Instance.TranslatedString(5000031),
						MainUIGeneral.FormatString(8000029),
						CommonData.Instance.TranslatedString(8000023),
							() =>
							{
								UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterStoreCoinSelectPage, false);
								this.GotoPage((int)BtnType.StoreCoinSelectPage);
							}
							  ,
						CommonData.Instance.TranslatedString(5000661),
						   () =>
						   {
							   return;
						   });
			}
			else if(vipEntry==null)
			{
				UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
				msgInfo.title = CommonData.Instance.TranslatedString(5000031);
				msgInfo.infomation = CommonData.Instance.TranslatedString(5000686);
				msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(msgInfo, PagePanel, (System.Action)null);
			}
		}
		else if (id == CommonData.Instance.GameSettings.MainpageBuyStamina && PlayerData.Instance.Stamina + nsd.Amount > 32767) // 將導致玩家體力超過上限
		{
			// 32767 is short.MaxValue; a purchase that would push stamina past it is refused, e.g.
			// 32700 current plus 120 bought.
			UIMessageBox.Show(PagePanel, 5000031, 5020038, 5000014, null);
		}
		else
		{
			MessageHandler _mHanler = GameApp.Instance.MsgHandler;
			_mHanler.Purchase(Game.Shop.Normal, nsd.ID, CheckBuy);
		}
	}

	/// <summary>
	/// Reply for Purchase. Refresh redraws the frame, then OnRefresh subscribers are notified. On
	/// success at most one follow-up runs: OnBuyMoney, else OnBuyStamina, else, for the money flow,
	/// the first listed enhancement or card page found under the panel rechecks its prices. Both
	/// callbacks are cleared at the end whatever the outcome.
	/// </summary>
	private void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
	{
		//刷新
		Refresh();
		//添加委托通知
		if (OnRefresh != null)
		{
			OnRefresh(this);
		}
		if (ok)
		{
			if (OnBuyMoney != null)
			{
				OnBuyMoney();
			}
			else if (OnBuyStamina != null)
			{
				OnBuyStamina();
			}
			else if (buyType == BuyType.Money)
			{
				if (panel.transform.GetComponentInChildren<CardRankUpPage>() != null)
				{
					panel.transform.GetComponentInChildren<CardRankUpPage>().UpdateDisplayChargeInfo();
				} else if (panel.transform.GetComponentInChildren<StrengthenContents>() != null)
				{
					panel.transform.GetComponentInChildren<StrengthenContents>().CheckPrice();
				} else if (panel.transform.GetComponentInChildren<RefineContents>() != null)
				{
					panel.transform.GetComponentInChildren<RefineContents>().CheckPrice();
				} else if (panel.transform.GetComponentInChildren<SurpassUpStar>() != null)
				{
					panel.transform.GetComponentInChildren<SurpassUpStar>().CheckPrice();
				} else if (panel.transform.GetComponentInChildren<Enchanting>() != null)
				{
					panel.transform.GetComponentInChildren<Enchanting>().CheckSilver();
				} else if (panel.transform.GetComponentInChildren<CardInfoPage>() != null)
				{
					panel.transform.GetComponentInChildren<CardInfoPage>().UpdateWeaponCanRefine();
				}
			}

			// After any successful purchase, quest and daily quest states are re-evaluated, then a
			// tip prefab is spawned on the Default layer with a translated success text.
			StaterManager.Instance.SetTypeStaterValue(
					StaterManager.Type.Quest
					);

			StaterManager.Instance.SetTypeStaterValue(
					StaterManager.Type.DailyQuest
					);
				
			GameObject infonormal = NGUITools.AddChild(PagePanel.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
			infonormal.layer = LayerMask.NameToLayer("Default");

			foreach (Transform child in infonormal.GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.layer = infonormal.layer;
			}
			infonormal.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5001120));	
		} else if (!ok)
		{
			UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
			msgInfo.title = CommonData.Instance.TranslatedString(5000031);
			msgInfo.infomation = MainUIGeneral.FormatString(5001121);
			msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(msgInfo, PagePanel, (System.Action)null);
		}

		OnBuyMoney = null;
		OnBuyStamina = null;
	}

	/// <summary>
	/// Multi-purchase version. totalPrice sums consecutive price entries, one per unit; with
	/// dailyCount 2 and chooseCount 3 it adds entries 3, 4 and 5.
	/// </summary>
	private void CheckBuy_silverCoin(int id, int chooseCount, purchaseSilverChooseCount purchaseSilver)
	{
		NormalShop nsd = CommonData.Instance.NormalShopTable.GetNormalShopData(id);

		int dailyCount = PlayerData.Instance.dailyPurchaseCount[nsd.ID];
		int totalPrice = 0;

		for (int i = 0; i < chooseCount; i++)
		{
			totalPrice += CommonData.Instance.MoreNumTable.GetMoreNumData(nsd.Price)[dailyCount + 1 + i];
		}

		if (GameApp.Instance.SelfData.GoldCoin < totalPrice)
		{
			UIMessageBox.Show(PagePanel,
				CommonData.Instance.TranslatedString(5000031),
					CommonData.Instance.TranslatedString(5001111),
					CommonData.Instance.TranslatedString(8000001),
						() =>
						{
							// Confirm paths that lead to the store destroy the dialog first so it
							// does not remain over the store page.
							Destroy(purchaseSilver.gameObject);
							UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterStoreCoinSelectPage, false);
							this.GotoPage((int)BtnType.StoreCoinSelectPage);
						}
						  ,
					CommonData.Instance.TranslatedString(5000661),
					   () =>
					   {
						   return;
					   });
		}
		else if (id == CommonData.Instance.GameSettings.MainpageBuyCoin && dailyCount + chooseCount > CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
		{
			// The cap check is dailyCount + chooseCount > cap; with cap 5 and 2 bought today, 3
			// more pass and 4 are refused. For a count of 1 this matches CheckBuy's >= test.
			VipEntry vipEntry = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];

			if (vipEntry != null)
			{
				UIMessageBox.Show(PagePanel,
					CommonData.Instance.TranslatedString(5000031),
						MainUIGeneral.FormatString(8000029),
						CommonData.Instance.TranslatedString(8000023),
							() =>
							{
								Destroy(purchaseSilver.gameObject);
								UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterStoreCoinSelectPage, false);
								this.GotoPage((int)BtnType.StoreCoinSelectPage);
							}
							  ,
						CommonData.Instance.TranslatedString(5000661),
						   () =>
						   {
							   return;
						   });
			}
			else if (vipEntry == null)
			{
				UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
				msgInfo.title = CommonData.Instance.TranslatedString(5000031);
				msgInfo.infomation = CommonData.Instance.TranslatedString(5000686);
				msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(msgInfo, PagePanel, (System.Action)null);
			}
		}
		else
		{
			// The reply goes to the overload below together with the list of records for the
			// dialog.
			MessageHandler _mHanler = GameApp.Instance.MsgHandler;
			_mHanler.Purchase_silverCoin(Game.Shop.Normal, nsd.ID, chooseCount, CheckBuy_silverCoin);
		}
	}

	/// <summary>
	/// Reply for the multi-purchase. On success OnBuyMoney takes precedence; otherwise the first
	/// open enhancement or card page rechecks prices, without consulting buyType. Both callbacks
	/// are cleared at the end.
	/// </summary>
	private void CheckBuy_silverCoin(bool ok, CJsonValue json, List<int> records)
	{
		Refresh();
		if (OnRefresh != null)
		{
			OnRefresh(this);
		}
		if (ok)
		{
			if (OnBuyMoney != null)
			{
				OnBuyMoney();
			} else if (panel.transform.GetComponentInChildren<CardRankUpPage>() != null)
			{
				panel.transform.GetComponentInChildren<CardRankUpPage>().UpdateDisplayChargeInfo();
			} else if (panel.transform.GetComponentInChildren<StrengthenContents>() != null)
			{
				panel.transform.GetComponentInChildren<StrengthenContents>().CheckPrice();
			} else if (panel.transform.GetComponentInChildren<RefineContents>() != null)
			{
				panel.transform.GetComponentInChildren<RefineContents>().CheckPrice();
			} else if (panel.transform.GetComponentInChildren<SurpassUpStar>() != null)
			{
				panel.transform.GetComponentInChildren<SurpassUpStar>().CheckPrice();
			} else if (panel.transform.GetComponentInChildren<Enchanting>() != null)
			{
				panel.transform.GetComponentInChildren<Enchanting>().CheckSilver();
			} else if (panel.transform.GetComponentInChildren<CardInfoPage>() != null)
			{
				panel.transform.GetComponentInChildren<CardInfoPage>().UpdateWeaponCanRefine();
			}

			StaterManager.Instance.SetTypeStaterValue(
					StaterManager.Type.Quest
					);

			StaterManager.Instance.SetTypeStaterValue(
					StaterManager.Type.DailyQuest
					);

			GameObject infonormal = NGUITools.AddChild(PagePanel.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
			infonormal.layer = LayerMask.NameToLayer("Default");

			foreach (Transform child in infonormal.GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.layer = infonormal.layer;
			}
			infonormal.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5001120));
			// purchaseSilver is the field, so this writes into whichever dialog is current when
			// the reply arrives.
			purchaseSilver.writePurchaseMessage(records);
		} else if (!ok)
		{
			UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
			msgInfo.title = CommonData.Instance.TranslatedString(5000031);
			msgInfo.infomation = MainUIGeneral.FormatString(5001121);
			msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(msgInfo, PagePanel, (System.Action)null);
		}

		OnBuyMoney = null;
		OnBuyStamina = null;
	}

	/// <summary>
	/// Switches the main content to the page for a BtnType ordinal. Most targets clear Main's
	/// paging state, skip when already on top, pop the stack to its root and push.
	/// StoreCoinSelectPage has two early exits: a reservation prompt while enchanting, and stacking
	/// the store over a shop page instead of popping.
	/// </summary>
	public void GotoPage(int index)
	{
		if (index == (int)BtnType.StoreCoinSelectPage)
		{
			// Shown only when an Enchanting child exists, is not reserved and the static
			// IsReseverID is 0. Confirming marks it reserved, turns off the model camera, clears
			// IsClickBtn and calls this method again; with IsResever now true the prompt is
			// skipped on that pass.
			if (panel.transform.GetComponentInChildren<Enchanting>() != null
				&& panel.transform.GetComponentInChildren<Enchanting>().IsResever == false
				&& Enchanting.IsReseverID == 0)
			{
				UIMessageBox.Show( panel.gameObject.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5063121),
				                  CommonData.Instance.TranslatedString(5063122),
				                  CommonData.Instance.TranslatedString(5000014), 

									() =>{
									CourseManager.Instance.NextStepForSendMessage();
									panel.transform.GetComponentInChildren<Enchanting>().IsResever = true;

									Main.Instance.topFrame.modelCamera.enabled = false;
									GameApp.Instance.SelfData.IsClickBtn = false;
									GotoPage((int)BtnType.StoreCoinSelectPage);
								},
				                  CommonData.Instance.TranslatedString(5000023),
				                  () =>{
									panel.transform.GetComponentInChildren<Enchanting>().IsCheck = false;
									return;
								}
									,this.gameObject,"ReseverID");
				// These run right after Show returns; the cancel handler also sets IsCheck to
				// false.
				panel.transform.GetComponentInChildren<Enchanting>().IsCheck = false;
				panel.transform.GetComponentInChildren<Enchanting>().IsEnchanting = false;
				return;
			}

			if (panel.transform.GetComponentInChildren<Enchanting>() != null)
				panel.transform.GetComponentInChildren<Enchanting>().IsResever = false;

			// When the top page is listed in ShopManager.TotalShop, the store is pushed on top
			// without popping and records the origin page, so the origin stays beneath it on the
			// stack. This path skips the resets and checks below.
			if (ShopManager.Instance.TotalShop.Contains(manager.GetTopPage().Name))
			{
				StoreCoinSelectPage.PageName_comefrom = manager.GetTopPage().Name;
				manager.PushPage(underlinePageNames[index]);
				return;
			}
		}

		Main.Instance.GeneralPages = 0;
		Main.Instance.CardBag_EquipmentPages = 0;
		Main.Instance.CardBag_OtherPages = 0;
		Main.Instance.RankUpToFeedCard = null;
		VIPCheck = false;
		
        // Re-selecting the page already on top does nothing, although the resets above have
        // already run.
        if (this.underlinePageNames[index] == manager.Peek().Name)
        {
            return;
        }

        // Advances the tutorial for the pressed button when that slot holds an object.
        if(underlineButtons[index] != null)
            CourseManager.Instance.NextStep(underlineButtons[index].GetComponent<CourseButton>());

		if (index == (int)BtnType.ContingentPage)
		{
			Main.Instance.CurrentLevel = null;
		}
		
		// Outside a tutorial step, BattleRoundPage picks its starting group from the level data:
		// if the last group's open level is reached, the last index is used and three stored view
		// choices reset to 0; otherwise the second to last. With 5 groups that is index 4 or 3.
		if (index == (int)BtnType.BattleRoundPage)
		{
            if ( CourseManager.Step == string.Empty)
			{
                string keyPrefix;
                object[] levelDatas;
                BattleRoundPage page;
                
                keyPrefix = string.Format("{0}_", PlayerData.Instance.AccountID);
                manager.PopPagesTo(0);

                levelDatas = Main.Instance.GetComponent<BattlePageDataProvider>().getData(new object[] { 0, 0, false });

                if ((levelDatas[levelDatas.Length - 1] as Game.LevelGroup).Info.m_GroupOpenLevel <= Game.GameApp.Instance.SelfData.Level)
                {
                    // 每按一次BattleRoundPage都停留在試煉之地
                    BattleRoundPage.BattleLevelID = levelDatas.Length - 1;
                    PlayerPrefs.SetInt(keyPrefix + "BattleRoundPage_page", 0);
                    PlayerPrefs.SetInt(keyPrefix + "BattleRoundPage_modeIndex", 0);
                    PlayerPrefs.SetInt(keyPrefix + "BattleRoundPage_Camp", 0);

                    page = manager.PushPage(underlinePageNames[index]).GetComponent<BattleRoundPage>();
                }
                else
                {
                    // 每按一次BattleRoundPage都進入最新的關卡
                    BattleRoundPage.BattleLevelID = levelDatas.Length - 2;
                    var temp = manager.PushPage(underlinePageNames[index]);
                    UpdateBottomButtonState();
                    // A FriendSelectPage pushed here is switched to its FriendSelect view; the
                    // other push paths do the same.
                    if (temp is FriendSelectPage) 
                        (temp as FriendSelectPage).pageToShow = FriendSelectPage.Type.FriendSelect;
                }
			} else
            {
				manager.PopPagesTo(0);
				var temp = manager.PushPage(underlinePageNames[index]);
				UpdateBottomButtonState();
				if (temp is FriendSelectPage) 
					(temp as FriendSelectPage).pageToShow = FriendSelectPage.Type.FriendSelect;
			}
		}
		else
		{
            manager.PopPagesTo(0);
            var temp = manager.PushPage(underlinePageNames[index]);
			UpdateBottomButtonState();
            if (temp is FriendSelectPage)
                (temp as FriendSelectPage).pageToShow = FriendSelectPage.Type.FriendSelect;
        }
	}

	/// <summary>
	/// Pushes an arbitrary page, using slot index only for the already-on-top check; it sends the
	/// tutorial message and clears fewer Main fields than the one-argument form.
	/// </summary>
	public void GotoPage(int index, string pageName)
	{
		Main.Instance.RankUpToFeedCard = null;
		VIPCheck = false;
		
		if (underlinePageNames[index] == manager.Peek().Name)
		{
			return;
		}

		CourseManager.Instance.NextStepForSendMessage();
		manager.PopPagesTo(0);
		var temp = manager.PushPage(pageName);
		UpdateBottomButtonState();
		if (temp is FriendSelectPage)
			(temp as FriendSelectPage).pageToShow = FriendSelectPage.Type.FriendSelect;
	}

	// 啟用所有頁面按鈕
	public void HidePageButton(bool hide)
	{
		// Showing the buttons again also runs UpdateBottomButtonState; hiding does not.
		bottomPageButtons.SetActive(!hide);
		
		if (!hide)
		{ 
			this.UpdateBottomButtonState();
		}
	}

	// 暫時停用頁面按鈕
	public void DisabelPageButton(bool disable)
	{
		// Turns off the UIButtonMessage components on bottom buttons, so they send no click
		// messages while staying in place; the three buy buttons lose their colliders instead.
		foreach (UIButtonMessage button in bottomPageButtons.GetComponentsInChildren<UIButtonMessage>())
			button.enabled = !disable;
		goodsBuy.GetComponent<BoxCollider>().enabled = !disable;
		moneyBuy.GetComponent<BoxCollider>().enabled = !disable;
		goldBuy.GetComponent<BoxCollider>().enabled = !disable;
	}

	/// <summary>
	/// Same collider toggle as the end of DisabelPageButton, leaving the bottom buttons alone.
	/// </summary>
	public void DisableBuyButtons(bool disable)
	{
		goodsBuy.GetComponent<BoxCollider>().enabled = !disable;
		moneyBuy.GetComponent<BoxCollider>().enabled = !disable;
		goldBuy.GetComponent<BoxCollider>().enabled = !disable;
	}

	public Vector3 GetBottonPageButtonPostion()
	{
		return bottomPageButtons.transform.position;
	}

    // 更新頁面按鈕狀態
    public void UpdateBottomButtonState()
	{
		UIImageButton[] btnArray = bottomPageButtons.GetComponentsInChildren<UIImageButton>();
	}

    public void ChangeSprite()
	{
	}

    /// <summary> 透過widget 的Enum名 抓到物件物件GameObject</summary>
    private GameObject GetObject(Widget widget)
	{
		// Requires widgetCollector, so every widget property below fails after CleanUp; the as
		// cast yields null when the slot holds something other than a GameObject.
		return widgetCollector.collects[(int)widget] as GameObject;
	}

	/// <summary>
	/// Each property repeats GetObject and GetComponent on every access; nothing is cached, so
	/// values always come from the current panel.
	/// </summary>
	private UISlider expBar { get { return GetObject(Widget.ExpBar).GetComponent<UISlider>(); } }
	public UISlider goodsBar { get { return GetObject(Widget.GoodsBar).GetComponent<UISlider>(); } }
	private UILabel goodsStatus { get { return GetObject(Widget.GoodsStatus).GetComponent<UILabel>(); } }
	private UILabel EXPStatus { get { return GetObject(Widget.EXPStatus).GetComponent<UILabel>(); } }
	private UILabel goodsTime { get { return GetObject(Widget.GoodsTime).GetComponent<UILabel>(); } }
	private UILabel coin { get { return GetObject(Widget.Coin).GetComponent<UILabel>(); } }
	private UILabel gold { get { return GetObject(Widget.Gold).GetComponent<UILabel>(); } }
	private UILabel lv { get { return GetObject(Widget.LV).GetComponent<UILabel>(); } }
	private UILabel nameLabel { get { return GetObject(Widget.Name).GetComponent<UILabel>(); } }
	private UILabel goodsTitle { get { return GetObject(Widget.GoodsTitle).GetComponent<UILabel>(); } }
	private UILabel powerLabel { get { return GetObject(Widget.PowerLabel).GetComponent<UILabel>(); } }
	private GameObject powerObj { get { return GetObject(Widget.PowerObj); } }
	private UILabel expTitle { get { return GetObject(Widget.EXPTitle).GetComponent<UILabel>(); } }
	private UILabel goodsTimeTitle { get { return GetObject(Widget.GoodsTimeTitle).GetComponent<UILabel>(); } }
	public GameObject topObj { get { return GetObject(Widget.TopObj); } }
	private GameObject bottomPageButtons { get { return GetObject(Widget.BottomPageButtons); } }
	private GameObject topInfoBar { get { return GetObject(Widget.TopInfoBar); } }
	private GameObject mostTopInfoBar { get { return GetObject(Widget.MostTopInfoBar); } }
	private GameObject topBar { get { return GetObject(Widget.TopBarBG); } }
	private GameObject moneyBuy { get { return GetObject(Widget.MoneyBuy); } }
	private GameObject goldBuy { get { return GetObject(Widget.GoldBuy); } }
	private GameObject exptooltip { get { return GetObject(Widget.ExpTooltip); } }
	public GameObject player { get { return GetObject(Widget.Player); } }
	public GameObject goodsBuy { get { return GetObject(Widget.GoodsBuy); } }
	public UISprite vipValue_1 { get { return GetObject(Widget.VIPValue_1).GetComponent<UISprite>(); } }
	public UISprite vipValue_10 { get { return GetObject(Widget.VIPValue_10).GetComponent<UISprite>(); } }

	public UISprite power { get { return GetObject(Widget.Power).GetComponent<UISprite>(); } }
	public GameObject topBack { get { return GetObject(Widget.Top_Back); } }
    public GameObject topBack_Main { get { return GetObject(Widget.TopBack_Main); } }

	public SystemMessage marquee { get { return GetObject(Widget.Marquee).GetComponent<SystemMessage>(); } }
	public GameObject btnStretch { get { return GetObject(Widget.BtnStretch); } }
	public GameObject switchBtn { get { return GetObject(Widget.Switch); } }
	public GameObject vipBtn { get { return GetObject(Widget.VIP_button); } }
	public GameObject nameBtn { get { return GetObject(Widget.Name_button); } }
	/// <summary> 取得體力恢復數量 </summary>
	int goodsRecoverAmount { get { return CommonData.Instance.PlayerLevelDataTable.Get(GameApp.Instance.SelfData.Level).m_StaminaRecovery; } }
	/// <summary> 取得體力恢復的秒數 </summary>
	int goodsRecoverTime { get { return (int)CommonData.Instance.PlayerLevelDataTable.Get(GameApp.Instance.SelfData.Level).m_StaminaRecoveryTime; } }
	/// <summary> 取得距離體力回滿的秒數 </summary>
	int goodsTimeRemain { get { return (int)PlayerData.Instance.FullStaminaTime; } }

	/// <summary>
	/// Split form of Show's setup: widgets at once, refresh loop ten seconds later; it skips the
	/// cameras, ModelLoad and the card event subscription.
	/// </summary>
	IEnumerator ShowCoroutine(UIPageManager.UIPage p)
	{
		SetupUIWidgets(p.PagePanel.gameObject);
		yield return new WaitForSeconds(10);
		SetupLogicData();
	}

    /// <summary>
    /// Converts the screen to UIRoot units by scaling both axes with activeHeight / Screen.height
    /// and rounding up; a 1920x1080 screen with activeHeight 720 gives 1280x720.
    /// </summary>
    public Vector2 GetGameeScreenSize()
	{
		UIRoot uiRoot = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
		float sMul = uiRoot.activeHeight / (float)Screen.height;
		Vector2 screen;
		screen.x = Mathf.Ceil(Screen.width * sMul);
		screen.y = Mathf.Ceil(Screen.height * sMul);
		return screen;
	}

    /// <summary>
    /// Snaps the bars just above the visible area and slides them in over 0.2 s. On a 1280x720
    /// virtual screen topObj moves from (-265, 475) to (-265, 355) and topBack from y 480 to 360;
    /// topBack_Main is hidden.
    /// </summary>
    public void PushTopObj()
	{
		topObj.transform.localPosition = new Vector3(0 + ((GetGameeScreenSize().x / 2) - 888) - 17, GetGameeScreenSize().y / 2 + 115, topObj.transform.localPosition.z);
		topBack.transform.localPosition = new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0);
		TweenPosition.Begin(topObj, 0.2f, new Vector3(0 + ((GetGameeScreenSize().x / 2) - 888) - 17, GetGameeScreenSize().y / 2 - 5, topObj.transform.localPosition.z));
		TweenPosition.Begin(topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2, 0));
        topBack_Main.SetActive(false);

    }

	/// <summary>
	/// Reverse of PushTopObj's slide, moving both bars back above the screen, then swaps the model
	/// camera for the info model camera.
	/// </summary>
	public void HideAllIconAndModel()
	{
		TweenPosition.Begin(topObj, 0.2f, new Vector3(0 + ((Main.Instance.GetGameeScreenSize().x / 2) - 888) - 17, Main.Instance.GetGameeScreenSize().y / 2 + 115, base.transform.localPosition.z));
		TweenPosition.Begin(topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));
		infomodelcamera.enabled = true;
		modelCamera.enabled = false;
	}
	
	/// <summary>
	/// For each gated feature whose GameSettings level is reached, destroys its lock overlay if
	/// present and tints the button sprite white; features still locked are untouched. Each reached
	/// feature needs a filled underlineButtons slot with a UISprite child.
	/// </summary>
	public void DestoryLock()
	{
		if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.ShopOpenLevel)
		{
			if (lockobj_1 != null)
			{
				GameObject.Destroy(lockobj_1);
			}
			underlineButtons[(int)BtnType.PeddlerPage].GetComponentInChildren<UISprite>().color = Color.white;
		}
		if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.CompanyOpenLevel)
		{
			if (lockobj_4 != null)
			{
				GameObject.Destroy(lockobj_4);
			}
			underlineButtons[(int)BtnType.GuildPage].GetComponentInChildren<UISprite>().color = Color.white;
		}
		if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.PVPOpenLevel)
		{
			if (lockobj_2 != null)
			{
				GameObject.Destroy(lockobj_2);
			}
			underlineButtons[(int)BtnType.FightingPage].GetComponentInChildren<UISprite>().color = Color.white;
		}
		if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.ActivityOpenLevel)
		{
			if (lockobj_3 != null)
			{
				GameObject.Destroy(lockobj_3);
			}
			underlineButtons[(int)BtnType.ActivityPage].GetComponentInChildren<UISprite>().color = Color.white;
		}
        if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.GemOpen)
        {
            if (lockobj_Gem != null)
            {
                GameObject.Destroy(lockobj_Gem);
            }
            underlineButtons[(int)BtnType.NewGemPage].GetComponentInChildren<UISprite>().color = Color.white;
        }
	}
	
	/// <summary>
	/// Slides topObj to the left edge, x = -(width / 2), over the given seconds; with width 1280
	/// that is x -640.
	/// </summary>
	public void GoToMainPage(float times)
	{
		TweenPosition.Begin(topObj, times, new Vector3(-(GetGameeScreenSize().x / 2), GetGameeScreenSize().y / 2 - 5, topObj.transform.localPosition.z));
	}

    /// <summary>
    /// Builds the frame: instantiates the prefab under parent, takes its WidgetsCollector before
    /// any widget property is used, allocates the button array, adds a grid container under
    /// btnStretch, places bars off-screen and wires buttons.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
	{
		Spbutton = new List<UIImageButton>();
		GameObject prefab;
		prefab = Resources.Load("UILocal/Prefabs/TopFramePanel") as GameObject;
		topframepanel = prefab;
		panel = NGUITools.AddChild(parent, prefab);
		contents = panel;
		widgetCollector = panel.GetComponent<WidgetsCollector>();
		// 頁面按鈕配置
		underlineButtons = new GameObject[underlineButtonSpriteNames.Length];
		BtnBackGround = NGUITools.AddChild(btnStretch);
		BtnBackGround.transform.localPosition = new Vector3(0, 0, 0);
		// topObj starts at the left edge and 120 units above the top, out of view until a tween
		// brings it in.
		this.topObj.transform.localPosition = new Vector3(-(GetGameeScreenSize().x / 2), GetGameeScreenSize().y / 2 + 120, this.topObj.transform.localPosition.z);
		// A cellWidth of -75 lays each later grid child 75 units left of the previous one.
		UIGrid _grid = BtnBackGround.AddComponent<UIGrid>();
		_grid.cellWidth = -75;
		_grid.cellHeight = 0;
		BtnBackGround.name = "BtnBackGround";
		switchBtn.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2 - 50, -(Main.Instance.GetGameeScreenSize().y / 2) - 200, 0);
		power.atlas = CommonData.Instance.AtlasLanguage("Name");
		power.spriteName = "kf_n1_t018";
		goodsTitle.text = CommonData.Instance.TranslatedString(5000010);
		expTitle.text = CommonData.Instance.TranslatedString(5003011);
		goodsTimeTitle.pivot = UIWidget.Pivot.Left;
		goodsTimeTitle.text = string.Empty;
		goodsTime.enabled = false;

		SetupBtn(moneyBuy, "CoinBuy");
		SetupBtn(goldBuy, "GoldBuy");
		SetupBtn(goodsBuy, "GoodsBuy");
		
		MainUIGeneral.AddUIButtonMessage(vipBtn, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        // The name button is wired only when the account flags lack RenameOff, so otherwise the
        // rename flow cannot open from it.
        if (!GameApp.Instance.SelfData.Flags.Contains("RenameOff"))
        {
            MainUIGeneral.AddUIButtonMessage(nameBtn, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        }

		KeyBindButton keyBind = gameObject.AddComponent<KeyBindButton>();
		keyBind.Initialize(gameObject, KeyCode.Escape);
		
		// The experience tooltip goes to OnBtn rather than OnBtnClicked, so it bypasses the
		// IsClickBtn gate.
		MainUIGeneral.AddUIButtonMessage(exptooltip, gameObject, "OnBtn", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(exptooltip, "Main", "ExpTooltip");
	}

	// 設定發送事件按鈕
	private void SetupBtn(GameObject button, string courseNumber)
	{
		// Gives a buy button its tutorial id under friendpage, routes its clicks to OnBtnClicked,
		// adds the agree sound and a double-click preventer.
		MainUIGeneral.AddCourseButton(button, "friendpage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	// 設定頁面資訊
	private void SetupLogicData()
	{
		ViewGoods();
	}

	// 設定體力條和資源顯示
	void ViewGoods()
	{
		// Self-rescheduling: Refresh now, then Invoke itself after goodsRecoverTime + 0.01 s, so a
		// 300 s recovery repeats every 300.01 s. CleanUp cancels the pending Invoke, and a null
		// panel ends the chain.
		if (panel == null)
		{
			return;
		}
		Refresh();
		this.Invoke("ViewGoods", goodsRecoverTime + 0.01f);
	}

	/// <summary>
	/// Rebuilds the combat power digits and returns how many there are. The loop raises its own
	/// bound while digits remain, producing them least significant first: 345 gives sprites 5, 4, 3
	/// and returns 3; 0 gives a single 0.
	/// </summary>
	int SetPowerLevel()
	{
		if (powerparant != null)
		{
			for (int i = 0; i < powerparant.Count; i++)
			{
				GameObject.Destroy(powerparant[i]);
			}
			powerparant.Clear();
			powerparant = null;
		}

		powerparant = new List<GameObject>();
		int playerpower = FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID);
		int number = 1;

		for (int i = 0; i < number; i++)
		{
			int modulousNumber = playerpower % 10;
			GameObject powerlabelprefab = NGUITools.AddChild(powerObj, Resources.Load("UILocal/Prefabs/PowerLabel") as GameObject);
			powerlabelprefab.GetComponent<UISprite>().spriteName = NumberID[modulousNumber];
			powerparant.Add(powerlabelprefab);
			if ((playerpower / 10) >= 1)
			{
				playerpower = playerpower / 10;
				number += 1;
			}
		}

		// Spreads the digits around the origin: x = -(number-1)*cellWidth/2 + cellWidth*i + 1, so
		// with cellWidth 20 and 3 digits the sprites sit at -19, 1 and 21.
		for (int i = 0; i < number; i++)
		{

			float totalCellWidth = (number - 1) * powerObj.GetComponent<UIGrid>().cellWidth;

			powerparant[i].transform.localPosition = new Vector3(-(totalCellWidth / 2) + (powerObj.GetComponent<UIGrid>().cellWidth * i + 1), 0.0f, 0.0f);
		}


		return number;
	}
	
	#region 顯示刷新
	public void Refresh()
	{
		// Redraws the whole top bar from SelfData and does nothing when the frame is not built;
		// OnRefresh fires before any label changes.
		if (panel == null)
		{
			return;
		}
		//添加委托通知
		if (OnRefresh != null)
		{
			OnRefresh(this);
		}
		
		PlayerData _pd = GameApp.Instance.SelfData;

		lv.text = _pd.Level.ToString();

		int power = SetPowerLevel();
		// powerObj is reset every time, then shifted 2 units per digit below six: 4 digits gives x
		// 116, 7 digits gives 122.
		powerObj.transform.localPosition = new Vector3(120.0f, -81.2f, 0.0f);
		powerObj.transform.localPosition = new Vector3(powerObj.transform.localPosition.x - ((6 - power) * 2), powerObj.transform.localPosition.y, powerObj.transform.localPosition.z);

		nameLabel.text = _pd.Name;
		// The name is placed 10 units right of the level label's current width, so it follows the
		// level's digit count.
		nameLabel.transform.localPosition = new Vector3(lv.gameObject.transform.localPosition.x + lv.width + 10, nameLabel.gameObject.transform.localPosition.y, nameLabel.gameObject.transform.localPosition.z);

		coin.text = _pd.SilverCoin.ToString();
		gold.text = _pd.GoldCoin.ToString();

		Vector3 expPos = lv.gameObject.transform.localPosition;
		expPos.y -= 20f;
		expBar.gameObject.transform.localPosition = expPos;
		UpdateStaminaLable();
		EXPStatus.text = _pd.Exp.ToString() + "/" + _pd.NextLvExp.ToString();
		// At or above PlayerLvLimit the experience figures are replaced by a translated string.
		if(GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.PlayerLvLimit)
		    EXPStatus.text = CommonData.Instance.TranslatedString(5000228);

		// Stamina ratio, e.g. 60 of 120 gives 0.5; both bars animate from their current value over
		// 0.5 s. The experience ratio is forced to 0 above the level table's maximum.
		float value = _pd.Stamina / ((float)_pd.MaxStamina);
		StartCoroutine(TweenSlider(goodsBar, goodsBar.sliderValue, value, 0.5f));
		if (_pd.Level <= CommonData.Instance.PlayerLevelDataTable.GetMaxLevel())
			value = _pd.Exp / ((float)_pd.NextLvExp);
		else
			value = 0.0f;

		StartCoroutine(TweenSlider(expBar, expBar.sliderValue, value, 0.5f));

		// Started by name so StopCoroutine with the same name can end it; restarting keeps a
		// single countdown writing the label.
		StopCoroutine("GoodsTimeCountDown");
		StartCoroutine("GoodsTimeCountDown");
	}

	/// <summary>
	/// Closing also clears the timer label so no stale time stays on screen.
	/// </summary>
	public void SetGoodsTimeCountDown(bool Open)
	{
		if (Open)
		{
			StopCoroutine("GoodsTimeCountDown");
			StartCoroutine("GoodsTimeCountDown");
		}
		else
		{
			goodsTimeTitle.text = string.Empty;
			StopCoroutine("GoodsTimeCountDown");
		}
	}
	
	/// <summary>
	/// Unity calls this with false on resume; redrawing then picks up stamina and currency changes
	/// made while paused.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			Refresh();
		}
	}
	
	/// <summary>
	/// Interpolates sliderValue linearly from fromValue to toValue over timeInSec using frame time,
	/// hiding the thumb first. An exception while setting the value, such as from a destroyed
	/// slider, ends the coroutine quietly. The final assignment pins the exact target.
	/// </summary>
	IEnumerator TweenSlider(UISlider slider, float fromValue, float toValue, float timeInSec)
	{
		float timePassed = 0;
		slider.thumb.gameObject.SetActive(false);
		toValue = Mathf.Clamp(toValue, 0f, 100f);
		do
		{
			try
			{
				slider.sliderValue = Mathf.Lerp(fromValue, toValue, Mathf.Clamp01(timePassed / timeInSec));
			}
			catch
			{
				yield break;
			}
			yield return null;
			timePassed += Time.deltaTime;
		} while (timePassed < timeInSec);
		if (toValue >= 1)
		{
			slider.thumb.gameObject.SetActive(false);
		}
		slider.sliderValue = toValue;
	}
	
	/// <summary>
	/// Waits frames until server time is at least 1 past StaminaUpdateTime, then, while stamina is
	/// below max, shows the time to the next point once per second and clears it once stamina is
	/// full.
	/// </summary>
	IEnumerator GoodsTimeCountDown()
	{
		PlayerData selfData = GameApp.Instance.SelfData;

		// 與伺服器差距過大
		while (ServerTime.TimeStamp - selfData.StaminaUpdateTime < 1)
		{
			yield return null;
		}
		while (selfData.Stamina < selfData.MaxStamina)
		{
			// Time to the next point is the time to full modulo one interval: 725 s to full at 300
			// s per point gives 125, shown as 02:05.
			int timeLeft = this.goodsTimeRemain % this.goodsRecoverTime;
			int minutes = timeLeft / 60;
			int seconds = timeLeft % 60;
			goodsTimeTitle.text = string.Format("{0:00}:{1:00}", minutes, seconds);
			
			UpdateStaminaLable();
			
			yield return new WaitForSeconds(1.0f);
		}
		if (selfData.Stamina >= selfData.MaxStamina)//大於最大值時隱藏倒數的字方便看
		{
			goodsTimeTitle.text = string.Empty;
		}
		UpdateStaminaLable();
	}
	
	/// <summary>
	/// Stamina above max is wrapped in NGUI colour markup, so 130/120 shows 130 coloured; otherwise
	/// the plain form such as "60/120" is used.
	/// </summary>
	private void UpdateStaminaLable()
	{
		PlayerData selfData = PlayerData.Instance;
		goodsStatus.text = string.Format(selfData.Stamina > selfData.MaxStamina ? "[00EFFF]{0}[-]/{1}" : "{0}/{1}", selfData.Stamina, selfData.MaxStamina);
	}

	#endregion

    /// <summary>
    /// Reference-counted loading box: the first caller creates it 15 units in front of the
    /// BottomZShift child with a 0.5 s delay; later callers only add their key.
    /// </summary>
    public void ShowUILoadingBox(string scriptCalled)
	{
		if (scriptCallStack == null)
		{
			scriptCallStack = new List<string>();
		}
		if (uiLoadingBox == null)
		{
			Vector3 tmpVec = panel.transform.FindChild("BottomZShift").localPosition;
			tmpVec.z -= 15.0f;
			uiLoadingBox = UILoadingBox.Show(panel, tmpVec, 0.5f);
		}
		scriptCallStack.Add(scriptCalled);
	}

	/// <summary>
	/// Same counting; a newly created box sits 20 units forward with the given delay and background
	/// state, while an existing box keeps its settings.
	/// </summary>
	public void ShowUILoadingBox(string scriptCalled, float delay, bool backgroundState)
	{
		if (scriptCallStack == null)
		{
			scriptCallStack = new List<string>();
		}
		if (uiLoadingBox == null)
		{
			Vector3 tmpVec = panel.transform.FindChild("BottomZShift").localPosition;
			tmpVec.z -= 20.0f;
			uiLoadingBox = UILoadingBox.Show(panel, tmpVec, delay);
			uiLoadingBox.BackgroundState = backgroundState;
		}
		scriptCallStack.Add(scriptCalled);
	}

	/// <summary>
	/// Removes one occurrence of the key; the box is asked to leave only when no key remains. An
	/// unknown key removes nothing and leaves the box up.
	/// </summary>
	public void RemoveUILoadingBox(string scriptCalled)
	{
		if (scriptCallStack != null)
		{
			scriptCallStack.Remove(scriptCalled);
			if (scriptCallStack.Count == 0)
			{
				if (uiLoadingBox != null)
				{
					uiLoadingBox.LeaveFunction(null);
				}
			}
		}
	}

	/// <summary>
	/// While scriptCallStack exists, onFinish is called once: immediately if keys remain or no box
	/// is up, otherwise through LeaveFunction. If no box was ever requested, onFinish is not
	/// called.
	/// </summary>
	public void RemoveUILoadingBox(string scriptCalled, UIPageEventHandler onFinish)
	{
		if (scriptCallStack != null)
		{
			scriptCallStack.Remove(scriptCalled);
			if (scriptCallStack.Count == 0)
			{
				if (uiLoadingBox != null)
				{
					uiLoadingBox.LeaveFunction(onFinish);
				}
				else if (onFinish != null)
				{
					onFinish(null);
				}
			}
			else if (onFinish != null)
			{
				onFinish(null);
			}
		}
	}

    private void Start()
	{
        // Schedules EnabledPoint one second after the component starts.
        Invoke("EnabledPoint", 1.0f);
    }
	
	private void EnabledPoint()
	{
		if (openAllBtn)
		{
		}
    }

	private System.Collections.IEnumerator AnchorPos()
	{
		yield return null;
		// After one frame, pins the first six bottom buttons 35 units above the bottom edge,
		// keeping their x and z.
		for (int i = 0; i <= 5; i++)
		{
			underlineButtons[i].transform.localPosition = new Vector3(underlineButtons[i].transform.localPosition.x, -(GetGameeScreenSize().y / 2f) + (35.0f), underlineButtons[i].transform.localPosition.z);
		}
	}

	void Update()
	{
		vibrationTimer += Time.deltaTime;

		if (vibrationTimer > vibrationCheckSecond)
		{
			vibrationTimer = 0;
			StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[]{StaterManager.Type.AllGacha});
		}
	}

    void OnDestroy()
	{
        // Removes the card event handler that Show added, then cleans up and releases references
        // through MRelease.
        GameApp.Instance.SelfData.OnCardBrokenIntoFragments -= CardBrokens;

		this.CleanUp();
		MRelease.ClearAllObjectPoint(this);
	}
	
	void CleanUp()
	{
		// Stops both timers and nulls panel, collector, buttons and loading box; afterwards widget
		// properties and PagePanel cannot be used until Show rebuilds them.
		CancelInvoke("ViewGoods");
		StopCoroutine("GoodsTimeCountDown");
		panel = null;
		widgetCollector = null;
		underlineButtons = null;
		uiLoadingBox = null;
	}

	void OnClick()
	{
		Main.Instance.ShowLogoutGameDialog();
	}

	public void HidTopFrameBar(bool hide)
	{
		// Hides or shows the bottom buttons and both top info bars together.
		HidePageButton(hide);
		topInfoBar.SetActive(!hide);
		mostTopInfoBar.SetActive(!hide);
	}

	/// <summary>
	/// 增加按鈕提示
	/// </summary>
	public void AddButtonTip(GameObject btn, int stringId)
	{
		// Adds a tilted, yellow, outlined label with the translated text as a child of btn; a null
		// btn is ignored.
		if (null != btn)
		{
			GameObject o = NGUITools.AddChild(btn);
			UILabel l = o.AddComponent<UILabel>();
			l.fontSize = 25;
			l.transform.localPosition = new Vector3(-20, 20, 0);
			l.transform.localRotation = Quaternion.Euler(0, 0, 30);
			l.depth = 17;
			l.font = Resources.Load("Font/NormalFont", typeof(UIFont)) as UIFont;
			l.color = Color.yellow;
			l.effectStyle = UILabel.Effect.Outline8;
			l.effectColor = labelEffectColor;
			l.effectDistance = new Vector2(2, 2);
			l.overflowMethod = UILabel.Overflow.ResizeFreely;
			l.text = CommonData.Instance.TranslatedString(stringId);
		}
	}

	#region 好友連線作戰
	/// <summary>
	/// One-shot poll: waits wt seconds, asks the server for a pending invitation and hands the
	/// reply to CheckRequestFriendBattle.
	/// </summary>
	private IEnumerator AskFriendConnectBattle(float wt)
	{
		yield return new WaitForSeconds(wt);
		GameApp.Instance.MsgHandler.AskInvitation(CheckRequestFriendBattle);
	}

	private void CheckRequestFriendBattle(WebMsg msg)
	{
		AskPvpBattleInvitationMsg connectBattleMsg = msg as AskPvpBattleInvitationMsg;

		// Prompts only when an invitation exists, no ask or answer is in progress, and
		// CanAskFriendBattle is true. IsGetFriendBattle is set before the box, so later polls stay
		// silent until a rejection clears it.
		if (connectBattleMsg.m_result && !Pvp.IsAskFriendBattle && !Pvp.IsGetFriendBattle && CanAskFriendBattle)
		{
			Pvp.IsGetFriendBattle = true;
			
			InviteFID = connectBattleMsg.m_invitorId;
			
			UIMessageBox.Show(PagePanel,
							  CommonData.Instance.TranslatedString(5000031),
							  CommonData.Instance.TranslatedString(5120355).Replace("<$t>", GameApp.Instance.SelfData.Friends.Find(InviteFID).Name),
							  CommonData.Instance.TranslatedString(5120356),
			                    ()=>{
				ShowJoinFriendConnectBattleTip();
			             },
							  CommonData.Instance.TranslatedString(5120357),
			                    ()=>{
								    GameApp.Instance.MsgHandler.SendInviteResponse(InviteFID, false, OnRejectCB);
								  });
		}

		// The handle is stopped whatever the reply; a new poll starts only through
		// AskFriendConnectBattleCoroutineEnable, Show, or an error in
		// ShowJoinFriendConnectBattleTip.
		if(AskFriendConnectBattleCoroutine != null)
			StopCoroutine(AskFriendConnectBattleCoroutine);
	}

	private void OnRejectCB(WebMsg msg)
	{
		Pvp.IsGetFriendBattle = false;
	}

	/// <summary>
	/// Waits 10 s, then joins a real-time game with a JSON description of this player. The filter
	/// accepts a host only when its comment's option.FriendID equals this player's AccountID; the
	/// leave callback sets LeaveBattleStageID to 9 and fades back to the MainPage scene.
	/// </summary>
	IEnumerator JoinFriendConnectBattle()
	{
		yield return new WaitForSeconds(10);	
		JSONObject connectInfo = new JSONObject();
		connectInfo.AddField("WifiType", "FriendConnectBattle");
		connectInfo.AddField("SelfID", GameApp.Instance.SelfData.AccountID);
		CDaemon<RealTimePvp>.Instance.JoinGame(true, true, delegate (HostData server)
		                                       {
			GameApp.Instance.MsgHandler.EndInvitationBattle(null);
			var info = connectInfo;
			var field = new JSONObject(server.comment, true).GetField("option");
			Debug.LogError("connectInfoID = " + info.GetField("SelfID").str);
			if (field != null)
				Debug.LogError("server.comment = " + field.GetField("FriendID").str);
			if (field != null && info.GetField("SelfID").str == field.GetField("FriendID").str)
			{
				return true;
			}
			return false;
		}, delegate ()
		                                       {
			FightingFinish.LeaveBattleStageID = 9;
			CommonData.SetLoadingTexture(() =>
			                             {
				CameraFadeInOut.Instance.FadeOut(() => Application.LoadLevel ("MainPage"));
			}, false);
		}
		                                      , connectInfo.ToString());
		// Set right after JoinGame is called, not when a host is accepted.
		Pvp.IsFriendConnectBattle = true;
	}

	private void ShowJoinFriendConnectBattleTip()
	{
		// Accepts the invitation. An OK response starts the join coroutine by name and stops
		// polling; an Error closes the tip, shows a failure box and restarts polling with no
		// delay.
		TipBox = UIMessageBox.ShowTip(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5120359));

		GameApp.Instance.MsgHandler.SendInviteResponse(InviteFID, true, (WebMsg msg)=>
		{
			SendPvpBattleResponseMsg callBackMsg = msg as SendPvpBattleResponseMsg;
			
			if (callBackMsg.m_result == SendResponseResult.OK)
			{
				StartCoroutine("JoinFriendConnectBattle");
				if(AskFriendConnectBattleCoroutine != null)
					StopCoroutine(AskFriendConnectBattleCoroutine);
			}
			
			if (callBackMsg.m_result == SendResponseResult.Error)
			{
				if(TipBox != null)
					Destroy(TipBox);
				
				UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5120365), CommonData.Instance.TranslatedString(5120363), ()=>{});
				if(AskFriendConnectBattleCoroutine != null)
					StopCoroutine(AskFriendConnectBattleCoroutine);
				
				AskFriendConnectBattleCoroutine = StartCoroutine(AskFriendConnectBattle(0));
			}
		});
	}
	
	public void AskFriendConnectBattleCoroutineEnable(bool b)
	{
		// Stops the current poll and, when b is true, starts a new one at once.
		if (AskFriendConnectBattleCoroutine != null)
			StopCoroutine(AskFriendConnectBattleCoroutine);
		
		if (b)
		{
			AskFriendConnectBattleCoroutine = StartCoroutine(AskFriendConnectBattle(0));
		}
	}
	#endregion

	/// <summary>
	/// The first rename is free; later ones are priced from MoreNum row 200201 at renameTimes + 1,
	/// so a player who renamed twice pays entry 3. On confirm, gold below price offers the store
	/// after clearing the stack, otherwise the name input page opens in rename mode. A price of 0
	/// passes the gold check for any non-negative balance.
	/// </summary>
	private void DoRename()
	{
		UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
		msgInfo.title = CommonData.Instance.TranslatedString(5131001);
		int renameTimes = PlayerData.Instance.RenameTimes;
		int price = 0;

		if (renameTimes > 0)
		{
			int nextTimes = renameTimes + 1;
			MoreNum moreNum = CommonData.Instance.MoreNumTable.Data[200201];
			price = moreNum[nextTimes];
			msgInfo.infomation = string.Format(MainUIGeneral.FormatString(5131003), PlayerData.Instance.Name, nextTimes, price);
		}
		else
		{
			msgInfo.infomation = string.Format(MainUIGeneral.FormatString(5131002), PlayerData.Instance.Name);
		}

		msgInfo.okString = CommonData.Instance.TranslatedString(5000014);
		msgInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);

		UIMessageBox.Show(msgInfo, PagePanel,
			() =>
			{
				if (PlayerData.Instance.GoldCoin < price)
				{
					UIMessageBox.Show(PagePanel,
						CommonData.Instance.TranslatedString(5000031),
						CommonData.Instance.TranslatedString(5001111),
						CommonData.Instance.TranslatedString(8000001),
						() =>
						{
							UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterStoreCoinSelectPage, false);
							manager.PopPagesTo(0);
							manager.PushPage("StoreCoinSelectPage");
						},
						CommonData.Instance.TranslatedString(5000661),
						null);
				}
				else
				{
					string newName = string.Empty;
					UIPlayerNameInput.nowType = UIPlayerNameInput.showType.rename;
					UIPlayerNameInput page = manager.PushPage("UIPlayerNameInput") as UIPlayerNameInput;
					// Reads the page's selectedName when the player confirms on the name input
					// page.
					page.OnConfirm = () =>
					{
						newName = page.selectedName;
						if (string.Empty != newName)
						{
						}
					};
				}
			},
			null);
	}
}
