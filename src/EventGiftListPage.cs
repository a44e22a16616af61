/*
 * Shows limited-time gift packages in an NGUI panel and runs the in-app purchase of one of them.
 * There are two views: a list of every package the player still has purchases and time left for,
 * and a single package chosen by quest ID. Show builds the panel. SetEventList or SetEventGift
 * collects quest IDs. Widgets are built only once SetReady is true, by whichever of those calls or
 * _OnGetProductList comes last. A purchase runs from the buy button through the server token
 * request, the store purchase, HandlePurchaseResult and one of two verify handlers to ShowBuyOKBox
 * and OnConfirmBuyOK. A one-second coroutine refreshes countdowns and rebuilds or leaves when a
 * package expires. LeavePage tears the panel down or chains into the next queued gift.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using Game;
using MiniJSON;
using System.Collections;



/// <summary>
/// Implements the store gift page interface through the getters m_goldCoin, m_prepaidEvent and
/// m_type. OnConfirmBuyOK fills these before it pushes StoreGiftPageDisplay.
/// </summary>
public class EventGiftListPage : UIPageManager.UIPage,StoreGiftPageDisplay.iStoreGiftPage {

	#region Kludge

	/// <summary>
	/// Static switch that decides whether the single-gift view shows ToDayBtn. Hide resets it to
	/// false.
	/// </summary>
	public static bool IsShowBtn = false;

	/// <summary>
	/// Checked state of the ToDayBtn mark. CheckOkorNo flips it and SetEventGift resets it to
	/// false.
	/// </summary>
	private bool IsShow = false;
	/// <summary>
	/// Written only by OnConfirmBuyOK, and only when a prepaid event is still below its threshold.
	/// </summary>
	private int  _m_goldCoin = 0;
	
	private PrepaidEvent _m_prepaidEvent = null;
	/// <summary>
	/// Root object of the view currently built. SetupUIWidgets skips building while this is
	/// non-null, Hide drops the reference, and SetEventList destroys it before rebuilding.
	/// </summary>
	public GameObject contents;
	public GameObject anitop;
    /// <summary>
    /// When true, LeavePage first tries to chain into the next queued gift or the FirstBuyGold
    /// overlay instead of returning to MainPage.
    /// </summary>
    public bool IsFirstShow;
	#endregion
	/// <summary>
	/// Chooses the Store or Combat branch in the leave, loading-box and post-purchase paths.
	/// </summary>
	public StoreCoinSelectPage.Type type = StoreCoinSelectPage.Type.Store;
	
	private StoreCoinSelectPage.Type _m_type = StoreCoinSelectPage.Type.Num;
	
	private UIPageManager PageManager = null;
	private GameObject panel;
	
	/// <summary>
	/// Set only while the single-gift view exists. CEventGiftListContent plays the same role for
	/// the list view, and LeavePage, SetEndTime and OnBackButtonClick branch on which of the two is
	/// non-null.
	/// </summary>
	private EventGiftContent CEventGiftContent;
	private EventGiftListContent CEventGiftListContent;
	/// <summary>
	/// Kept index-aligned with QuestIDList after sorting: item i shows QuestIDList[i]. SetEndTime,
	/// SetupEventGiftListButtons and _OnGetProductList index both lists with the same i.
	/// </summary>
	private List<EventGiftListItem> EventGiftListItemList = new List<EventGiftListItem>();
	
	/// <summary>
	/// True once a product list is known. SetEventList and SetEventGift only gather data while it
	/// is false, and _OnGetProductList builds the widgets when it flips it.
	/// </summary>
	private bool SetReady = false;
	/// <summary>
	/// Quest ID shown by the single-gift view; 0 means list mode. In list mode OnBuyButtonClick
	/// overwrites it with the clicked quest, so the later purchase steps, ShowBuyOKBox and
	/// CheckIsLeavePage act on that quest.
	/// </summary>
	private int attrType = 0;
	/// <summary>
	/// Index of this gift's character in the DailyShowEventGift flag string, used by CheckOkorNo.
	/// </summary>
	private int number = 0;
	
	private List<int> QuestIDList = new List<int>();
	/// <summary>
	/// Maps quest ID to package ID. The list sort and every deadline lookup read it.
	/// </summary>
	private Dictionary<int,int> EventPackageIDMap = new Dictionary<int, int>();
	
	/// <summary>
	/// Last countdown parts computed by SetEndTime. OnBackButtonClick reuses them in its
	/// confirmation text, so they reflect the latest one-second tick.
	/// </summary>
	private int TimeLeftDay = 0;
	private int TimeLeftHour = 0;
	private int TimeLeftMinute = 0;
	private TimeSpan TimeLeft = TimeSpan.Zero;
	private string TimeLeftString = string.Empty;
	private string dateTimeString = string.Empty;
	
	/// <summary>
	/// Maps download URL to texture. A failed download is stored as null, so that URL is not
	/// requested again and SetPackageTxture leaves the prefab's own texture.
	/// </summary>
	private Dictionary<string,Texture> picMap = new Dictionary<string,Texture>();
	private Dictionary<int,string> QuestIDPicUrlMap = new Dictionary<int,string>();
	/// <summary>
	/// Reward codes map to an icon name (rewardIcon) and a text ID (rewardName). SetEventGiftItem
	/// looks them up, and InitialRewardDictionary fills them once.
	/// </summary>
	private Dictionary<int,string> rewardIcon = new Dictionary<int, string>();
	private Dictionary<int,int> rewardName = new Dictionary<int, int>();
	/// <summary>
	/// URLs whose download has started but not finished. Package textures are applied only when
	/// this is empty.
	/// </summary>
	private List<string> waitLoading = new List<string>();
	/// <summary>
	/// VIP level before the purchase. OnConfirmBuyOK compares it with afterVIP to decide on the
	/// level-up effect.
	/// </summary>
	private int beforeVIP;
	private int afterVIP;
	
	private ABAssetModel assetModel = null;
	private GameObject _vipUpSFX = null;
	/// <summary>
	/// Seconds after the level-up effect appears: the first sound, the label sound, and the
	/// effect's removal plus the ticket message.
	/// </summary>
	private float lvUpSoundDelay = 0.2f;
	private float lvUpLabelSoundDelay = 0.3f;
	private float lvUpStayTime = 2.0f;
	
	/// <summary>
	/// Page passed to Show. _OnGetProductList clears it after logging.
	/// </summary>
	private UIPageManager.UIPage tmp = null;
	/// <summary>
	/// Token from the buy_gifteventIAP reply. VerifyIAP_GiftPackage sends it with the receipt.
	/// </summary>
	private string Token = string.Empty;
	/// <summary>
	/// Key of the serialized order in OrderDataCache. The verify handlers remove the order when the
	/// outcome is settled.
	/// </summary>
	private string orderCacheKey = string.Empty;
	/// <summary>
	/// While true, the verify handlers show no result box. Each of them resets it to false at the
	/// end.
	/// </summary>
	private bool callFromIapResume = false;
	/// <summary>
	/// Set by SetPayment and re-applied to AppStoreManager before each store call and after each
	/// verification, since the manager holds one payment method at a time.
	/// </summary>
	private Game.PaymentKind paymentKind = Game.PaymentKind.None;
	private SortButtonPage optionsPage = null;
	/// <summary>
	/// True during the two-second wait before StoreGiftPageDisplay is pushed. OnBackClicked ignores
	/// input while it is set.
	/// </summary>
	private bool block = false;

    public int m_goldCoin { get { return _m_goldCoin; } }
    public PrepaidEvent m_prepaidEvent { get { return _m_prepaidEvent; } }
    public StoreCoinSelectPage.Type m_type
    {
        get { return _m_type; }
        set { _m_type = value; }
    }
	
	private string lvUpSFX{get{return "UILocal/SFX/VIP_up_in";}}
    private string lvUpSound { get { return MainUIGeneral.SoundQuest; } }
	private string lvUpLabelSound{get{return "Sound/UI/UI_success_3";}}

    /// <summary>
    /// Selector positions by option count: row index is count minus one, and column 1 is the one
    /// used. Example: 2 options give (0,-80,-20); more than 3 options fall back to row 0.
    /// </summary>
    private Vector3 [,] optionsPos = new Vector3[,] { { new Vector3(0, 0, -250), new Vector3(0, 0, -20) }, { new Vector3(0, -80, -250), new Vector3(0, -80, -20) }, { new Vector3(0, -35, -250) ,new Vector3(0, -35, -20) } };

	/// <summary>
	/// Per-account PlayerPrefs string holding one '0' or '1' per entry of
	/// Main.Instance.CheckGiftEventList; LeavePage auto-shows a queued gift only when its character
	/// is '0'. The getter reads PlayerPrefs on each access and defaults to "0". The setter stores
	/// only when LoginPage.portalAccountId is nonzero, so otherwise writes are dropped and the next
	/// read returns the stored value.
	/// </summary>
	public static string DailyShowEventGift
    {
        get
        {
            return (PlayerPrefs.GetString(string.Format("{0}_DailyShowEventGift",Game.GameApp.Instance.SelfData.AccountID), "0"));
        }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetString(string.Format("{0}_DailyShowEventGift", Game.GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }

	public override string Name { get { return "EventGiftListPage"; } }
	
	private void Update(){}

	/// <summary>
	/// Switches the top-frame cameras, falls back to Main.Instance.topFrame when the given page has
	/// no panel, and creates this page's panel. With no product list yet, GetProduct starts the
	/// payment choice and the widgets wait for _OnGetProductList. With a list already present only
	/// SetReady is set, so SetEventList or SetEventGift must be called after Show to build
	/// anything.
	/// </summary>
	public override void Show(UIPageManager.UIPage topPage) 
	{
		Main.Instance.isLongPress = true;
		Main.Instance.topFrame.modelCamera.enabled = false;
		Main.Instance.topFrame.infomodelcamera.enabled = false;
		Main.Instance.topFrame.namecamera.enabled = true;
        if (topPage.PagePanel==null)
        {
            topPage = Main.Instance.topFrame;
        }
		SetupUIWidgets(topPage.PagePanel.gameObject);
        tmp = topPage;
		
		if(ProductList == null)
		{
            GetProduct();
        }
		else
		{
			SetReady = true;
		}
    }

    /// <summary>
    /// Runs when a page pushed over this one is popped: it slides the top frame back into place.
    /// When contents exists, CheckIsLeavePage is called, which lowers the local count of attrType's
    /// package by one when attrType is nonzero, before the view is shown again.
    /// </summary>
    public override void BackShow(UIPageManager.UIPage topPage)
    {
		// x is half the screen width minus 888, minus 17. Example: a 1776-wide screen gives 888 -
		// 888 - 17 = -17.
		TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, 
			new Vector3(0+( Main.Instance.GetGameeScreenSize().x/2-888) -17, Main.Instance.GetGameeScreenSize().y/2+115, Main.Instance.topFrame.topObj.transform.localPosition.z));
		TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, 
			new Vector3(0,Main.Instance.GetGameeScreenSize().y/2+120, 0));
		Main.Instance.topFrame.modelCamera.enabled = false;
        if (contents != null)
        {
            CheckIsLeavePage();
            contents.SetActive(true);
        }
    }

	/// <summary>
	/// Hides the view while another page sits on top. BackShow shows it again.
	/// </summary>
	public override void PushPageHide ()
	{
		if(contents != null)
		{
			contents.SetActive(false);
		}
	}

    /// <summary>
    /// Only drops the contents reference without destroying it, so the next SetupUIWidgets builds a
    /// new view.
    /// </summary>
    public override void Hide()
    {
		IsShowBtn = false;
        contents = null;
    }
	
	/// <summary>
	/// Needs panel to have been created by SetupUIWidgets. Message boxes and the selector are
	/// parented through this.
	/// </summary>
	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}

	public override void Initialize(UIPageManager manager)
	{
		PageManager = manager;
	}
	
	
	
	/// <summary>
	/// Does nothing while a view exists. Otherwise it drops any earlier panel reference without
	/// destroying it, creates a new child UIPanel at depth 5 under parent, and makes sure the
	/// reward tables are filled.
	/// </summary>
	private void SetupUIWidgets(GameObject parent)
	{
		if ( contents != null) return;

		if (panel != null)
		{
			panel = null;
		}
		
		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "RoulettePagePanel";
			
			panel.AddComponent<UIPanel>(); 
			
			panel.GetComponent<UIPanel>().depth = 5;
		}
		InitialRewardDictionary();
	}
	
	/// <summary>
	/// Keys are reward codes: the reward type alone when the reward ID is 0 (0 to 4), otherwise
	/// type*10 + ID (61-64, 7, 81-82) as SetEventGiftItem computes. The Count check fills both
	/// tables only on the first call; a second fill would throw on duplicate keys.
	/// </summary>
	private void InitialRewardDictionary()
	{
		if(rewardIcon.Count == 0)
		{
			rewardIcon.Add(0,"Quest14");
			rewardName.Add(0, 4);
			rewardIcon.Add(1,"Quest14");
			rewardName.Add(1, 4);
			rewardIcon.Add(2,"Quest13");
			rewardName.Add(2, 5013011);
			rewardIcon.Add(3,"Quest18");
			rewardName.Add(3, 5013010);
			rewardIcon.Add(4,"ticket");
			rewardName.Add(4, 5040123);

			rewardIcon.Add(61,"kf_n1_p037_2_icon");
			rewardName.Add(61, 5040151);
            rewardIcon.Add(62, "kf_n1_p037_icon");
			rewardName.Add(62, 5040152);
            rewardIcon.Add(63, "kf_n1_p057_icon");
			rewardName.Add(63, 5040153);
            rewardIcon.Add(64, "kf_n1_p095_icon");
			rewardName.Add(64, 5040154);

			rewardIcon.Add(7,"kf_n1_p038_icon");
			rewardName.Add(7, 5040155);

			rewardIcon.Add(81,"kf_n1_p097_icon");
			rewardName.Add(81, 5067071);
			rewardIcon.Add(82,"kf_n1_p096_icon");
			rewardName.Add(82, 5067072);

		}
	}
	
	/// <summary>
	/// Rebuilds list mode from scratch. It stops the countdown, forgets earlier quests and destroys
	/// the old items and view. It then keeps each package with a positive remaining count whose
	/// first matching config entry has a deadline still in the future. With SetReady true it builds
	/// the list, or leaves when nothing qualifies; otherwise _OnGetProductList builds later.
	/// </summary>
	public void SetEventList(){
		

		//取消原有更新协程
		StopCoroutine("UpDateEndTime");
		
		//重置相关列表
		QuestIDList.Clear();
        EventPackageIDMap.Clear();
		foreach (EventGiftListItem item in EventGiftListItemList) 
		{
			GameObject.Destroy(item.gameObject); 
		}
		EventGiftListItemList.Clear();
		if(contents != null)
		{
			Destroy(contents);	
		}
		
		//获取有效的项目
		foreach(KeyValuePair<int,int> pair in Game.PlayerData.Instance.giftPackage.GetEnumerator()){
			// pair.Value is the remaining purchase count; packages at 0 are skipped.
			if(pair.Value > 0)
			{				
				foreach(GiftPackageEvent.GiftPackageEntry entry in  CommonData.Instance.GiftPackageEvent.dict.Values)
				{
					if(entry.PackageID == pair.Key)
					{
						// Deadline from the player's gift-package attributes minus server time. A
						// package is kept only while this is positive.
						TimeSpan timeLeft = Game.PlayerData.Instance.GetAttrDeadline(PlayerData.PlayerAttr.Kind.GiftPackage, entry.PackageID) - ServerTime.Now;
						if(timeLeft.TotalSeconds > 0)
						{
							QuestIDList.Add(entry.Quest_ID);
							EventPackageIDMap.Add(entry.Quest_ID,pair.Key);
							if(!string.IsNullOrEmpty(entry.Url))
							{
								if(!QuestIDPicUrlMap.ContainsKey(entry.Quest_ID))
								{
									QuestIDPicUrlMap.Add(entry.Quest_ID,entry.Url);
								}
								// Starts at most one download per URL. A URL already in picMap,
								// loaded or failed, is not fetched again.
								if(!picMap.ContainsKey(entry.Url))
								{
									waitLoading.Add(entry.Url);
									StartCoroutine(LoadWWWPic (entry.Url));
								}
							}
						}
						// Stops at the first entry with this PackageID whether or not it was in
						// time, so later entries with the same package are never looked at.
						break;
					}
				}
			}
		}
        
		if(SetReady)
		{
			if(QuestIDList.Count > 0)
			{
				SetupEventGiftListMain();
				SetupEventGiftListButtons();
			}
			else
			{
				LeavePage();
			}
		}
	}
	
	/// <summary>
	/// Prepares the single-gift view for quest ID type; id is its index in the DailyShowEventGift
	/// flag string. Unlike SetEventList, it checks no deadline or remaining count and does not
	/// clear the earlier lists, but it adds no duplicates. The widgets are built now only if
	/// SetReady is true.
	/// </summary>
	public void SetEventGift(int type, int id = 0){
		
		number = id;
		IsShow = false;
		
		//重置相关变量
		attrType = type;
		
		//获取有效的项目
		foreach(GiftPackageEvent.GiftPackageEntry entry in  CommonData.Instance.GiftPackageEvent.dict.Values)
		{
			if(entry.Quest_ID == attrType)
			{
				if(!QuestIDList.Contains(entry.Quest_ID))
				{
					QuestIDList.Add(entry.Quest_ID);
				}
				if(!EventPackageIDMap.ContainsKey(attrType))
				{
					EventPackageIDMap.Add(attrType,entry.PackageID);
				}
				if(!string.IsNullOrEmpty(entry.Url))
				{
					if(!QuestIDPicUrlMap.ContainsKey(entry.Quest_ID))
					{
						QuestIDPicUrlMap.Add(entry.Quest_ID,entry.Url);
					}	
					if(!picMap.ContainsKey(entry.Url))
					{
						waitLoading.Add(entry.Url);
						StartCoroutine(LoadWWWPic (entry.Url));
					}
				}
				break;
			}
		}
		if(SetReady)
		{
			SetupEventGiftMain();
			SetupEventGiftButtons();
		}
	}

	
	/// <summary>
	/// Orders quest IDs by ascending package ID. Example: quest 7 with package 30 against quest 9
	/// with package 12 gives 30 - 12 = 18 &gt; 0, so quest 9 comes first.
	/// </summary>
	private int PackageIDSort (int x, int y)
	{
		if(EventPackageIDMap[x] == EventPackageIDMap[y]) 	{ return 0; }
		return EventPackageIDMap[x] - EventPackageIDMap[y];
	}
	
	/// <summary>
	/// Builds the list view: a container and a list prefab that starts at 1% scale and grows to
	/// full size 0.5 s later. It then adds one row per quest with up to six reward slots; slots
	/// whose reward type is 0 are left out.
	/// </summary>
	private void SetupEventGiftListMain()
	{

		contents = NGUITools.AddChild(panel);
		contents.name = "CEventGiftListContents";
		contents.transform.localPosition = Vector3.zero;
			
		CEventGiftListContent =  NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/EventGiftListContent") as GameObject).GetComponent<EventGiftListContent>();
		CEventGiftListContent.transform.localScale = Vector3.one * 0.01f;
		CDaemon.DelayCall(0.5f, () =>
		{                 
			TweenScale.Begin(CEventGiftListContent.gameObject, 0.2f, Vector3.one);       
		});
		// Must run before the rows are created so that row i matches QuestIDList[i], which the
		// countdown and price code rely on.
		QuestIDList.Sort((x, y) => { return PackageIDSort(x, y); });
		
		foreach(int ID in QuestIDList)
		{
			int listID = System.Convert.ToInt32(ID);
			EventGiftListItem item = NGUITools.AddChild(CEventGiftListContent.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftListItem") as GameObject).GetComponent<EventGiftListItem>();
			EventGiftListItemList.Add(item);
			item.QuestID = System.Convert.ToInt32(ID);
			
			item.GiftName.text = CommonData.Instance.TranslatedString(CommonData.Instance.GiftPackageEvent[ID].Tip);
			item.GiftIcon.mainTexture = Resources.Load("Texture/Icon/" + CommonData.Instance.GiftPackageEvent[ID].Quest_Icon) as Texture;
			int PackageID = (CommonData.Instance.GiftPackageEvent[listID]).PackageID;
			// Shows the remaining purchase count of the row's package.
			item.BuyLimit.text = String.Format(MainUIGeneral.FormatString(5013002), Game.PlayerData.Instance.giftPackage[PackageID].ToString());
            item.VipCoinAmount.text = string.Format(MainUIGeneral.FormatString(5013005), CommonData.Instance.GiftPackageEvent[ID].VIP_EXP.ToString());
			
			if(CommonData.Instance.GiftPackageEvent[ID].Reward_Type1 != 0)
			{
				EventGiftItem item1 = NGUITools.AddChild(item.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftListItemSlot") as GameObject).GetComponent<EventGiftItem>();
				SetEventGiftItem(item1,CommonData.Instance.GiftPackageEvent[ID].Reward_Type1,CommonData.Instance.GiftPackageEvent[ID].Reward_ID1,CommonData.Instance.GiftPackageEvent[ID].Reward_Count1);
			}
			if(CommonData.Instance.GiftPackageEvent[ID].Reward_Type2 != 0)
			{
				EventGiftItem item2 =  NGUITools.AddChild(item.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftListItemSlot") as GameObject).GetComponent<EventGiftItem>();	
				SetEventGiftItem(item2,CommonData.Instance.GiftPackageEvent[ID].Reward_Type2,CommonData.Instance.GiftPackageEvent[ID].Reward_ID2,CommonData.Instance.GiftPackageEvent[ID].Reward_Count2);
			}
			if(CommonData.Instance.GiftPackageEvent[ID].Reward_Type3 != 0)
			{
				EventGiftItem item3 =  NGUITools.AddChild(item.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftListItemSlot") as GameObject).GetComponent<EventGiftItem>();
				SetEventGiftItem(item3,CommonData.Instance.GiftPackageEvent[ID].Reward_Type3,CommonData.Instance.GiftPackageEvent[ID].Reward_ID3,CommonData.Instance.GiftPackageEvent[ID].Reward_Count3);
			}
			if(CommonData.Instance.GiftPackageEvent[ID].Reward_Type4 != 0)
			{
				EventGiftItem item4 =  NGUITools.AddChild(item.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftListItemSlot") as GameObject).GetComponent<EventGiftItem>();
				SetEventGiftItem(item4,CommonData.Instance.GiftPackageEvent[ID].Reward_Type4,CommonData.Instance.GiftPackageEvent[ID].Reward_ID4,CommonData.Instance.GiftPackageEvent[ID].Reward_Count4);
			}
			if(CommonData.Instance.GiftPackageEvent[ID].Reward_Type5 != 0)
			{
				EventGiftItem item5 =  NGUITools.AddChild(item.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftListItemSlot") as GameObject).GetComponent<EventGiftItem>();
				SetEventGiftItem(item5,CommonData.Instance.GiftPackageEvent[ID].Reward_Type5,CommonData.Instance.GiftPackageEvent[ID].Reward_ID5,CommonData.Instance.GiftPackageEvent[ID].Reward_Count5);
			}
			if(CommonData.Instance.GiftPackageEvent[ID].Reward_Type6 != 0)
			{
				EventGiftItem item6 =  NGUITools.AddChild(item.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftListItemSlot") as GameObject).GetComponent<EventGiftItem>();
				SetEventGiftItem(item6,CommonData.Instance.GiftPackageEvent[ID].Reward_Type6,CommonData.Instance.GiftPackageEvent[ID].Reward_ID6,CommonData.Instance.GiftPackageEvent[ID].Reward_Count6);
			}
			CEventGiftListContent.Grid.Reposition();	
		}
		// A final reposition after all rows have been added, so the grid lays out the complete
		// set.
		CEventGiftListContent.Grid.Reposition();
		// Started by name so that the StopCoroutine("UpDateEndTime") call in SetEventList can stop
		// it.
		StartCoroutine("UpDateEndTime");
		// If no picture download is pending, the textures are applied now; otherwise
		// CheckAllPicDone applies them when the last download ends.
		if(waitLoading.Count <= 0)
		{
			SetPackageTxture();
		}
	}

	/// <summary>
	/// Refreshes the countdowns at once and then about every second until stopped. SetEndTime may
	/// call SetEventList, which stops this coroutine and starts a new one.
	/// </summary>
	IEnumerator UpDateEndTime()
	{
		while (true)
		{
			SetEndTime();

			yield return new WaitForSeconds(1);
		}
	}
	
	/// <summary>
	/// Recomputes each row's time left and, in single mode, the view's, and writes day, zero-padded
	/// hour and zero-padded minute through format 5013006. Example: 1 day 3 h 5 min gives "1",
	/// "03", "05". An expired row rebuilds the list without it, and an expired single gift leaves
	/// the page.
	/// </summary>
	private void SetEndTime()
	{
		
		
		if(EventGiftListItemList != null && EventGiftListItemList.Count > 0)
		{
			for (int i = 0; i < EventGiftListItemList.Count; i++) 
			{
				// Row i is read through QuestIDList[i], which relies on the two lists staying
				// aligned.
				TimeLeft = Game.PlayerData.Instance.GetAttrDeadline(PlayerData.PlayerAttr.Kind.GiftPackage, EventPackageIDMap[QuestIDList[i]]) - ServerTime.Now;
				if(TimeLeft.TotalSeconds > 0)
				{
					TimeLeftString = string.Empty;
					TimeLeftDay = TimeLeft.Days;
					TimeLeftHour = TimeLeft.Hours;
					TimeLeftMinute = TimeLeft.Minutes;
					
					
					if(TimeLeftDay > 0)
					{
                        TimeLeftString = TimeLeftDay.ToString() + CommonData.Instance.TranslatedString(5120211) + " ";
					}

					TimeLeftString += TimeLeftHour.ToString().PadLeft(2, '0') + ":" +  TimeLeftMinute.ToString().PadLeft(2, '0');
						

					EventGiftListItemList[i].LeftTime.text = String.Format(MainUIGeneral.FormatString(5013006), TimeLeftDay.ToString(),TimeLeftHour.ToString().PadLeft(2, '0'),TimeLeftMinute.ToString().PadLeft(2, '0'));
				}
				else
				{
					// SetEventList destroys and clears the rows, so the loop must stop here
					// instead of indexing the cleared list.
					SetEventList();
					break;
				}
			}
		}
		// Runs only in single mode, where attrType holds the shown quest.
		if(CEventGiftContent != null && attrType != 0)
		{
			TimeLeft = Game.PlayerData.Instance.GetAttrDeadline(PlayerData.PlayerAttr.Kind.GiftPackage, EventPackageIDMap[attrType]) - ServerTime.Now;
			if(TimeLeft.TotalSeconds > 0)
			{
				TimeLeftString = string.Empty;
				TimeLeftDay = TimeLeft.Days;
				TimeLeftHour = TimeLeft.Hours;
				TimeLeftMinute = TimeLeft.Minutes;
				if(TimeLeftDay > 0)
				{
                    TimeLeftString = TimeLeftDay.ToString() + CommonData.Instance.TranslatedString(5120211) + " ";
				}
				
				TimeLeftString += TimeLeftHour.ToString().PadLeft(2, '0') + ":" +  TimeLeftMinute.ToString().PadLeft(2, '0');
				
				
				CEventGiftContent.LeftTime.text = String.Format(MainUIGeneral.FormatString(5013006), TimeLeftDay.ToString(),TimeLeftHour.ToString().PadLeft(2, '0'),TimeLeftMinute.ToString().PadLeft(2, '0'));
			}
			else
			{
				LeavePage();
			}
		}
	}
	
	/// <summary>
	/// Builds the single-gift view for attrType with the same pop-in animation as the list. Its
	/// description text uses text ID Tip + 1000, and it adds up to six reward slots for nonzero
	/// reward types. It then starts the countdown and applies the package texture if no download is
	/// pending.
	/// </summary>
	private void SetupEventGiftMain()
	{
		contents = NGUITools.AddChild(panel);
		contents.name = "CEventGiftContents";
		contents.transform.localPosition = Vector3.zero;
		
		CEventGiftContent =  NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/EventGiftContent") as GameObject).GetComponent<EventGiftContent>();
        CEventGiftContent.transform.localScale = Vector3.one * 0.01f;
        CDaemon.DelayCall(0.5f, () =>
        {
            TweenScale.Begin(CEventGiftContent.gameObject, 0.2f, Vector3.one);

        });
		// Stored so that SetPackageTxture can find this view's picture URL.
		CEventGiftContent.QuestID = attrType;
		CEventGiftContent.GiftName.text = CommonData.Instance.TranslatedString(CommonData.Instance.GiftPackageEvent[attrType].Tip);
        CEventGiftContent.GiftInfo.text = CommonData.Instance.TranslatedString(CommonData.Instance.GiftPackageEvent[attrType].Tip+1000);
		CEventGiftContent.GiftNameIcon.mainTexture = Resources.Load("Texture/Icon/" + CommonData.Instance.GiftPackageEvent[attrType].Quest_Icon) as Texture;
		int PackageID = (CommonData.Instance.GiftPackageEvent[System.Convert.ToInt32(attrType)]).PackageID;
		CEventGiftContent.GiftBuyLimit.text = String.Format(MainUIGeneral.FormatString(5013002), Game.PlayerData.Instance.giftPackage[PackageID].ToString());
        CEventGiftContent.VipCoinAmount.text = string.Format(MainUIGeneral.FormatString(5013005), CommonData.Instance.GiftPackageEvent[attrType].VIP_EXP.ToString());
        CEventGiftContent.ToDayText.text = CommonData.Instance.TranslatedString(5064106);
		if(CommonData.Instance.GiftPackageEvent[attrType].Reward_Type1 != 0)
		{
			EventGiftItem item1 =  NGUITools.AddChild(CEventGiftContent.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();
			SetEventGiftItem(item1,CommonData.Instance.GiftPackageEvent[attrType].Reward_Type1,CommonData.Instance.GiftPackageEvent[attrType].Reward_ID1,CommonData.Instance.GiftPackageEvent[attrType].Reward_Count1);
		}
		if(CommonData.Instance.GiftPackageEvent[attrType].Reward_Type2 != 0)
		{
			EventGiftItem item2 =  NGUITools.AddChild(CEventGiftContent.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();	
			SetEventGiftItem(item2,CommonData.Instance.GiftPackageEvent[attrType].Reward_Type2,CommonData.Instance.GiftPackageEvent[attrType].Reward_ID2,CommonData.Instance.GiftPackageEvent[attrType].Reward_Count2);
		}
		if(CommonData.Instance.GiftPackageEvent[attrType].Reward_Type3 != 0)
		{
			EventGiftItem item3 =  NGUITools.AddChild(CEventGiftContent.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();
			SetEventGiftItem(item3,CommonData.Instance.GiftPackageEvent[attrType].Reward_Type3,CommonData.Instance.GiftPackageEvent[attrType].Reward_ID3,CommonData.Instance.GiftPackageEvent[attrType].Reward_Count3);
		}
		if(CommonData.Instance.GiftPackageEvent[attrType].Reward_Type4 != 0)
		{
			EventGiftItem item4 =  NGUITools.AddChild(CEventGiftContent.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();
			SetEventGiftItem(item4,CommonData.Instance.GiftPackageEvent[attrType].Reward_Type4,CommonData.Instance.GiftPackageEvent[attrType].Reward_ID4,CommonData.Instance.GiftPackageEvent[attrType].Reward_Count4);
		}
		if(CommonData.Instance.GiftPackageEvent[attrType].Reward_Type5 != 0)
		{
			EventGiftItem item5 =  NGUITools.AddChild(CEventGiftContent.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();
			SetEventGiftItem(item5,CommonData.Instance.GiftPackageEvent[attrType].Reward_Type5,CommonData.Instance.GiftPackageEvent[attrType].Reward_ID5,CommonData.Instance.GiftPackageEvent[attrType].Reward_Count5);
		}
		if(CommonData.Instance.GiftPackageEvent[attrType].Reward_Type6 != 0)
		{
			EventGiftItem item6 =  NGUITools.AddChild(CEventGiftContent.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();
			SetEventGiftItem(item6,CommonData.Instance.GiftPackageEvent[attrType].Reward_Type6,CommonData.Instance.GiftPackageEvent[attrType].Reward_ID6,CommonData.Instance.GiftPackageEvent[attrType].Reward_Count6);
		}
		CEventGiftContent.Grid.Reposition();
		StartCoroutine("UpDateEndTime");
		if(waitLoading.Count <= 0)
		{
			SetPackageTxture();
		}
	}
	
	//向物品插入物件并赋值
	private void SetEventGiftItem(EventGiftItem item, int type, int ID, int amount)
	{
		// A reward ID of 0 means the reward type alone picks the icon and name. Example: type 2
		// uses rewardIcon[2] and rewardName[2]. A code absent from the tables throws
		// KeyNotFoundException.
		if(ID == 0) //如果id填0 认为是使用原始id
		{
			item.Icon.mainTexture = Resources.Load("Texture/Icon/" + rewardIcon[type]) as Texture;
            item.Amount.text = CommonData.Instance.TranslatedString(rewardName[type]) + " * " + amount.ToString();
			item.Icon.gameObject.SetActive(true);
		}
		else if( type == 5)//如果类别为卡片 则为 卡片
		{
			// Type 5 rewards are shown as a card button built from the card ID, labelled with the
			// card's name and amount.
			Game.Card card = MainUIGeneral.GenerateDefaultCard(ID, false);
			item.MatBtn.SetCardInfo(card);
			item.Amount.text = card.Info.Name + " * " + amount.ToString();
			item.MatBtn.gameObject.SetActive(true);
			
			//insert list click detail view
			EventDelegate.Add(item.MatBtn.Btn.onClick,
			                  () =>
			                  {
				// General cards open the card info page. Fragment, item and equipment cards show a
				// detail box with the card's introduction text. Other card types do nothing on
				// click.
				if (card.Info.Type == Game.CardType.General)
				{
					UICardInfoPage page = PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
					page.AtlasCardInfo(card);
				}
				else if (card.Info.Type == Game.CardType.Fragment
				         || card.Info.Type == Game.CardType.Item
				         || card.Info.Type == Game.CardType.Equipment)
				{
					UIMessageBoxInfo info2 = new UIMessageBoxInfo();
					info2.title = CommonData.Instance.TranslatedString(5110022);
					info2.infomation = card.Info.Name;
					string charaterIntroduce = null;
					charaterIntroduce = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card.InfoID].Introduction);
					
					UIMessageBox.ShowCardDetail(
						info2, 
						this.PagePanel, 
						charaterIntroduce,
						card.InfoID,
						() => {},
						() => {});
				}
			});
		}
		else//其余类型 非卡片
		{
			// Other types combine type and ID into one code. Example: type 8 with ID 1 gives 8*10
			// + 1 = 81.
			int Reward_ID = type*10 + ID;
			item.Icon.mainTexture = Resources.Load("Texture/Icon/" + rewardIcon[Reward_ID]) as Texture;
            item.Amount.text = CommonData.Instance.TranslatedString(rewardName[Reward_ID]) + " * " + amount.ToString();
			item.Icon.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Wires the list view's back, buy, close and detail buttons and fills each row's price. Each
	/// buy button is renamed to its quest ID, which OnBuyButtonClick reads back through
	/// UIButton.current. SetPrice needs ProductList to be set, which SetReady guarantees.
	/// </summary>
	void SetupEventGiftListButtons()
	{
		EventDelegate.Add(CEventGiftListContent.BackButton.onClick, OnBackButtonClick);	
		MainUIGeneral.AddUIButtonSoundPlayer(CEventGiftListContent.BackButton.gameObject, MainUIGeneral.SoundCancel);
		
		foreach (EventGiftListItem item in EventGiftListItemList) 
		{
			SetButton(item.BuyButton,OnBuyButtonClick);
			
			SetButton(item.CloseButton,item.OnCloseButtonClick);
			SetButton(item.DetailButton,item.OnDetailButtonClick);
		}
		if(EventGiftListItemList != null && EventGiftListItemList.Count > 0)
		{
			for (int i = 0; i < EventGiftListItemList.Count; i++) 
			{
				SetPrice(EventGiftListItemList[i].GiftPrice, EventGiftListItemList[i].GiftDiscount, QuestIDList[i]);
				EventGiftListItemList[i].BuyButton.name = QuestIDList[i].ToString();
			}
		}
	}	
	
	/// <summary>
	/// Wires the single-gift view. Its close button goes through the confirmation in
	/// OnBackButtonClick. ToDayBtn is placed at the bottom-left corner, half the screen size to the
	/// left and down, and is active only when IsShowBtn is set.
	/// </summary>
	private void SetupEventGiftButtons()
	{
		EventDelegate.Add(CEventGiftContent.CloseButton.onClick, OnBackButtonClick);	
	
		MainUIGeneral.AddUIButtonSoundPlayer(CEventGiftContent.CloseButton.gameObject, MainUIGeneral.SoundCancel);
		
		SetButton(CEventGiftContent.BuyButton, OnBuyButtonClick);
		SetButton(CEventGiftContent.TipButton, OnTipButtonClick);

		//右下角按钮
		CEventGiftContent.ToDayBtn.transform.localPosition =
			new Vector3(-Main.Instance.GetGameeScreenSize().x/2,-Main.Instance.GetGameeScreenSize().y/2,0);
		if (!IsShowBtn)
		{
			CEventGiftContent.ToDayBtn.SetActive(false);
		}
		else
		{
			CEventGiftContent.ToDayBtn.SetActive(true);
			SetButton(CEventGiftContent.ToDayBtn.GetComponent<UIButton>(), CheckOkorNo);
		}
		SetPrice(CEventGiftContent.GiftPrice ,CEventGiftContent.GiftDiscount ,attrType);
	}



	/// <summary>
	/// Adds the click callback and the confirm sound to the button.
	/// </summary>
	private void SetButton(UIButton button,EventDelegate.Callback callBack)
	{
		EventDelegate.Add(button.onClick, callBack);
		MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
	}

	/// <summary>
	/// Flips the mark and writes '1' (checked) or '0' at position number in DailyShowEventGift,
	/// keeping the other characters. Example: "010" with number 2 becomes "011". The stored string
	/// must be longer than number, or Substring throws.
	/// </summary>
	private void CheckOkorNo()
	{
		if (!IsShow)
		{
			CEventGiftContent.OkorNo.enabled = true;
			IsShow = true;
			DailyShowEventGift = DailyShowEventGift.Substring(0, number) 
                                 + "1" + DailyShowEventGift.Substring(number + 1, DailyShowEventGift.Length - number-1);
		}
		else
		{
			CEventGiftContent.OkorNo.enabled = false;
			IsShow = false;
            DailyShowEventGift = DailyShowEventGift.Substring(0, number) 
                                 + "0" + DailyShowEventGift.Substring(number + 1, DailyShowEventGift.Length - number - 1);
		}
	}
	
	
	/// <summary>
	/// Uses the shared IsClickBtn flag plus BtnClickCD so that quick repeat taps send one request.
	/// It records the VIP level for the later level-up check. It then registers the reply handler
	/// before sending the buy request, so the reply reaches _Onbuy_gifteventIAP.
	/// </summary>
	private void OnBuyButtonClick()
	{
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
			
			beforeVIP = Game.GameApp.Instance.SelfData.vipLevel;
			
			
			if(CEventGiftListContent != null)
			{
				// In list mode the buy button's name is the quest ID set in
				// SetupEventGiftListButtons, which makes the clicked quest the current attrType.
				attrType = System.Convert.ToInt32(UIButton.current.gameObject.name);
			}
			
			MessageHandler.Instance.Listener.Onbuy_gifteventIAP = _Onbuy_gifteventIAP;        
			MessageHandler.Instance.buy_gifteventIAP(CommonData.Instance.GiftPackageEvent[attrType].Quest_ID);
		}
	}
	
	/// <summary>
	/// Shows a fixed info box behind the same double-tap guard.
	/// </summary>
	private void OnTipButtonClick()
	{
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
        
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
			
			UIMessageBox.Show(
			PagePanel,
			5000031,
			5013003,
			5000014,
			() => { });
		}
	}
	
	
	/// <summary>
	/// In single mode it asks for confirmation first, quoting the gift name and the last countdown
	/// values; OK leaves and the other button stays. In list mode it leaves at once.
	/// </summary>
	private void OnBackButtonClick()
	{
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
          
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
			
			if(CEventGiftContent != null)
			{
				UIMessageBox.Show(
					PagePanel,
					CommonData.Instance.TranslatedString(5000031),
					string.Format(MainUIGeneral.FormatString(5013008),CEventGiftContent.GiftName.text,TimeLeftDay.ToString(),TimeLeftHour.ToString().PadLeft(2, '0'),TimeLeftMinute.ToString().PadLeft(2, '0')),
					CommonData.Instance.TranslatedString(5000014),() => { LeavePage(); },
					CommonData.Instance.TranslatedString(5000023),() => { });
			}
			else
			{
				LeavePage();
			}
		}
	}
	
	
	/// <summary>
	/// Proceeds only with ErrorCode 0 and a non-empty token, which is kept for verification. If a
	/// day change is pending outside training, DayPassPage is pushed instead of buying. Otherwise
	/// the store product is looked up, payable products are checked, and the store purchase starts
	/// with HandlePurchaseResult as callback. Any other reply shows a generic failure box.
	/// </summary>
	private void _Onbuy_gifteventIAP(WebMsg msg)
	{
		Game.buy_gifteventIAP msg2 = (Game.buy_gifteventIAP)msg;
		if (msg2.ErrorCode == 0 && msg2._token != string.Empty)
		{
			Token = msg2._token;
            if (DayPassPage.DayPast && !CourseManager.IsTraining)
            {
                PageManager.PushPage("DayPassPage");
            }
            else
            {
                AppStore.Product selectProduct = null;
                // The inner break leaves only the inner loop, so when several IAP_Name entries
                // exist in ProductList the last one in IAP_Name order wins. Example: ["a","b"]
                // with both present selects "b".
                foreach (string productId in CommonData.Instance.GiftPackageEvent[attrType].IAP_Name)
                {
                    foreach (AppStore.Product product in ProductList)
                    {
                        if (product.ID == productId)
                        {
                            selectProduct = product;
                            break;
                        }
                    }
                }

                if (selectProduct == null)
                {
                    UIMessageBoxInfo info2 = new UIMessageBoxInfo();
                    info2.title = CommonData.Instance.TranslatedString(5000031);
                    info2.infomation = string.Format(MainUIGeneral.FormatString(5000618));
                    info2.okString = CommonData.Instance.TranslatedString(5000014);
                    UIMessageBox.Show(info2, this.PagePanel, new Action[] { null });
                    return;
                }
                // Payable products are refused while payable.LeftDays(1) is nonzero, with that day
                // count in the message. Otherwise the purchase starts only after the player
                // confirms a box quoting DailyPayoff.
                if (selectProduct.IsPayable)
                {
                    if (Game.PlayerData.Instance.payable.LeftDays(1) != 0)
                    {
                        UIMessageBoxInfo iInfo2 = new UIMessageBoxInfo();
                        iInfo2.title = CommonData.Instance.TranslatedString(5000031);
                        iInfo2.infomation = String.Format(MainUIGeneral.FormatString(8000033), Game.PlayerData.Instance.payable.LeftDays(1).ToString());
                        iInfo2.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(iInfo2, this.PagePanel, new Action[] { null });
                        return;
                    }
                    UIMessageBox.Show(
                        PagePanel, CommonData.Instance.TranslatedString(5000031), String.Format(MainUIGeneral.FormatString(5000626), (selectProduct.DailyPayoff)),
                        CommonData.Instance.TranslatedString(8000001), () =>
                        {
                            AppStoreManager.Instance.SetPaymentMethod(paymentKind);
                            AppStoreManager.Instance.PurchaseCallback = HandlePurchaseResult;
                            AppStoreManager.Instance.PurchaseItem(selectProduct.ID);
                        },
                        CommonData.Instance.TranslatedString(5000661), () => { });
                    return;
                }
                AppStoreManager.Instance.SetPaymentMethod(paymentKind);
                AppStoreManager.Instance.PurchaseCallback = HandlePurchaseResult;
                AppStoreManager.Instance.PurchaseItem(selectProduct.ID);
            }
        }
		else
		{
			UIMessageBox.Show(
						PagePanel,
						5000031,
						5000615,
						5000014,
							() => {}
						);
		}
		
	}
	
	
	/// <summary>
	/// Callback of the store purchase. On success the order is cached under a new key, and then one
	/// of two verify requests is sent: the feedback verify for three payment kinds, and the
	/// gift-package verify with Token for the rest. In debug builds with a positive
	/// OrderDataCache.DelayTime the request waits that long. A failure shows the error and calls
	/// OnConfirmFail(false).
	/// </summary>
	void HandlePurchaseResult(Dictionary<string, string> mapParam, string error)
	{
		Debug.Log(string.Format("HandlePurchaseResult error : {0}", error));
		
		if (string.IsNullOrEmpty(error))
		{
			if (paymentKind == PaymentKind.UC 
				|| paymentKind == PaymentKind.QuickSDK
                || paymentKind == PaymentKind.TWIAP)
			{
				// The order JSON is also saved in PlayerPrefs with a reconnect count of 15.
				// _OnVerifyFeedback reads that count to decide whether to retry a Wait result.
				string tempOrder = Json.Serialize(mapParam);
				PlayerPrefs.SetString("TempOrder", tempOrder);
				PlayerPrefs.SetInt("TempOrderConnect", 15);
				Debug.Log(string.Format("TempOrder : {0}", tempOrder));
				
				// The key is a GUID without dashes, 32 hex characters. The order is stored as
				// Base64 of its UTF-8 JSON.
				orderCacheKey = Guid.NewGuid().ToString().Replace("-", string.Empty);
				OrderDataCache.AddOrder(orderCacheKey, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(tempOrder)));
				OrderDataCache.ResetCount();
				
				if(OrderDataCache.DelayTime > 0 && Debug.isDebugBuild)
				{
					CDaemon.DelayCall(OrderDataCache.DelayTime, () =>
			               	{
				VerifyIAPwithFeedback(mapParam);
			                });
				}
				else
				{
					VerifyIAPwithFeedback(mapParam);
				}
			}
			else
			{
				// On the gift-package path the order is cached only for iOS and GooglePlay, so on
				// other platforms orderCacheKey keeps its earlier value.
				if(Game.GameApp.Instance.Platform == PlatformKind.iOS || Game.GameApp.Instance.Platform == PlatformKind.GooglePlay)
				{
					orderCacheKey = Guid.NewGuid().ToString().Replace("-", String.Empty);
					
					string tempOrder = Json.Serialize(mapParam);
					OrderDataCache.AddOrder(orderCacheKey, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(tempOrder)));
					OrderDataCache.ResetCount();
				}
				if(OrderDataCache.DelayTime > 0 && Debug.isDebugBuild)
				{
					CDaemon.DelayCall(OrderDataCache.DelayTime, () =>
			               	{
								VerifyIAP_GiftPackage(mapParam);
			                });
				}
				else
				{
					VerifyIAP_GiftPackage(mapParam);
				}
			}
		}
		else
		{
			string errStr = error;
			int iError = 5000615;
			
			// TryParse assigns iError in every case, so the error is translated only when it is an
			// integer text ID. Any other text is shown as received.
			if(int.TryParse(error,out iError))
			{
				errStr = CommonData.Instance.TranslatedString(iError);
			}
			
			
			UIMessageBox messageBox = UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), 
				errStr, CommonData.Instance.TranslatedString(5000014),
				() => { 
					OnConfirmFail(false);
				});
			
			callFromIapResume = false;
		}
	}
	
	
	/// <summary>
	/// Registers the reply handler before sending, so the reply reaches _OnVerifyIAP_GiftPackage.
	/// </summary>
	void VerifyIAP_GiftPackage(Dictionary<string, string> mapParam)
	{
		Game.GameApp.Instance.MsgHandler.Listener.OnVerifyIAP_GiftPackage = _OnVerifyIAP_GiftPackage;	
		Game.GameApp.Instance.MsgHandler.VerifyIAP_GiftPackage(mapParam, Token);
	}
	
	/// <summary>
	/// Registers the reply handler before sending, so the reply reaches _OnVerifyFeedback.
	/// </summary>
	void VerifyIAPwithFeedback(Dictionary<string, string> mapParam)
	{
		Game.GameApp.Instance.MsgHandler.Listener.OnVerifyFeedback = _OnVerifyFeedback;
		Game.GameApp.Instance.MsgHandler.VerifyFeedback(mapParam);	
	}
	
	/// <summary>
	/// Ends the store transaction in every case. On success it removes the cached order and
	/// refreshes the product list and top frame. Unknown errors remove the order only once the
	/// cache's retry count reaches zero. Already and Fail remove it at once, and other codes keep
	/// it. The result box appears only when callFromIapResume is false.
	/// </summary>
	void _OnVerifyIAP_GiftPackage(WebMsg msg)
	{
		AppStoreManager.Instance.SetPaymentMethod(paymentKind);
		AppStoreManager.Instance.OnPurchaseVerifyFinish();
		
		Game.VerifyIAPMsgForGiftPackage iapMsg = msg as Game.VerifyIAPMsgForGiftPackage;
		Debug.Log(String.Format("IAPVerify Result:{0}, ProductID:{1}, Number:{2}", iapMsg.m_Success.ToString(), iapMsg.m_ProductID, iapMsg.m_Number));
		UIMessageBoxInfo info = new UIMessageBoxInfo();
		if (iapMsg.m_Success)
		{
			if (!string.IsNullOrEmpty(orderCacheKey))
			{
				OrderDataCache.RemoveOrder(orderCacheKey);
				callFromIapResume = false;
			}
			
			// Refreshes from AppStoreManager, so later price and purchase lookups see the current
			// product list.
			ProductList = AppStoreManager.Instance.ProductList;
			
			Main.Instance.topFrame.Refresh();
		}
		else
		{
			info.infomation = CommonData.Instance.TranslatedString(5000615);
			if (iapMsg.ErrorCode == ErrorCode.Unknown)
			{
				Debug.Log("_OnIAPResume err: unknown");
				
				// MinusCountAndTestZero runs only when a key exists. The order stays cached for
				// another try until the count hits zero.
				if (!string.IsNullOrEmpty(orderCacheKey) && OrderDataCache.MinusCountAndTestZero())
				{
					OrderDataCache.RemoveOrder(orderCacheKey);
					OrderDataCache.ResetCount();
				}
			}
			else if (iapMsg.ErrorCode == ErrorCode.Already)
			{
				Debug.Log("_OnIAPResume err: already");
				OrderDataCache.RemoveOrder(orderCacheKey);
				OrderDataCache.ResetCount();
			}
			else if (iapMsg.ErrorCode == ErrorCode.Fail)
			{
				Debug.Log("_OnIAPResume err: fail");
				OrderDataCache.RemoveOrder(orderCacheKey);
				OrderDataCache.ResetCount();
			}
		}
		info.title = CommonData.Instance.TranslatedString(5000031);
		info.okString = CommonData.Instance.TranslatedString(5000014);
		
		if(callFromIapResume == false)
		{
			if (iapMsg.m_Success)
			{
                // m_BasicNum is passed on; OnConfirmBuyOK receives it as its goldCoin argument
                // when the success box closes.
                ShowBuyOKBox(iapMsg.m_BasicNum);
            }
            else
            {
                UIMessageBox messageBox = UIMessageBox.Show(info, this.PagePanel, new Action[]{ 
                    () => {
                        OnConfirmFail(false);
                    }
                });
            }
		}
		
		callFromIapResume = false;
	}

	/// <summary>
	/// Builds the success box under this page's panel with the VIP amount and reward slots of
	/// attrType, so attrType must still be the bought quest. OK shrinks Content over 0.3 s, then
	/// 0.31 s later, just after the tween ends, destroys the box and calls OnConfirmBuyOK(false,
	/// VIPExp).
	/// </summary>
	void ShowBuyOKBox(int VIPExp)
	{

        EventGiftBuyOKBox msgBox = NGUITools.AddChild(this.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/EventGiftBuyOKBox") as GameObject).GetComponent<EventGiftBuyOKBox>();
        SetButton(msgBox.OKButton, () =>
        {
            TweenScale scale = msgBox.gameObject.transform.FindChild("Content").GetComponent<TweenScale>();
            scale.from = Vector3.one;
            scale.to = Vector3.zero;
            scale.duration = 0.3f;
            scale.ResetToBeginning();
            scale.PlayForward();
            CDaemon.DelayCall(0.31f, () =>
                              {
                Destroy(msgBox.gameObject);
                OnConfirmBuyOK(false, VIPExp);
                              });
        });

        msgBox.VipCoinAmount.text = string.Format(MainUIGeneral.FormatString(5013005), CommonData.Instance.GiftPackageEvent[attrType].VIP_EXP.ToString());
        if (CommonData.Instance.GiftPackageEvent[attrType].Reward_Type1 != 0)
        {
            EventGiftItem item1 = NGUITools.AddChild(msgBox.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();
            SetEventGiftItem(item1, CommonData.Instance.GiftPackageEvent[attrType].Reward_Type1, CommonData.Instance.GiftPackageEvent[attrType].Reward_ID1, CommonData.Instance.GiftPackageEvent[attrType].Reward_Count1);
        }
        if (CommonData.Instance.GiftPackageEvent[attrType].Reward_Type2 != 0)
        {
            EventGiftItem item2 = NGUITools.AddChild(msgBox.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();
            SetEventGiftItem(item2, CommonData.Instance.GiftPackageEvent[attrType].Reward_Type2, CommonData.Instance.GiftPackageEvent[attrType].Reward_ID2, CommonData.Instance.GiftPackageEvent[attrType].Reward_Count2);
        }
        if (CommonData.Instance.GiftPackageEvent[attrType].Reward_Type3 != 0)
        {
            EventGiftItem item3 = NGUITools.AddChild(msgBox.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();
            SetEventGiftItem(item3, CommonData.Instance.GiftPackageEvent[attrType].Reward_Type3, CommonData.Instance.GiftPackageEvent[attrType].Reward_ID3, CommonData.Instance.GiftPackageEvent[attrType].Reward_Count3);
        }
        if (CommonData.Instance.GiftPackageEvent[attrType].Reward_Type4 != 0)
        {
            EventGiftItem item4 = NGUITools.AddChild(msgBox.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();
            SetEventGiftItem(item4, CommonData.Instance.GiftPackageEvent[attrType].Reward_Type4, CommonData.Instance.GiftPackageEvent[attrType].Reward_ID4, CommonData.Instance.GiftPackageEvent[attrType].Reward_Count4);
        }
        if (CommonData.Instance.GiftPackageEvent[attrType].Reward_Type5 != 0)
        {
            EventGiftItem item5 = NGUITools.AddChild(msgBox.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();
            SetEventGiftItem(item5, CommonData.Instance.GiftPackageEvent[attrType].Reward_Type5, CommonData.Instance.GiftPackageEvent[attrType].Reward_ID5, CommonData.Instance.GiftPackageEvent[attrType].Reward_Count5);
        }
        if (CommonData.Instance.GiftPackageEvent[attrType].Reward_Type6 != 0)
        {
            EventGiftItem item6 = NGUITools.AddChild(msgBox.Grid.gameObject, Resources.Load("UILocal/Prefabs/EventGiftItem") as GameObject).GetComponent<EventGiftItem>();
            SetEventGiftItem(item6, CommonData.Instance.GiftPackageEvent[attrType].Reward_Type6, CommonData.Instance.GiftPackageEvent[attrType].Reward_ID6, CommonData.Instance.GiftPackageEvent[attrType].Reward_Count6);
        }
	}

	/// <summary>
	/// With more than one payment method the player picks one in a selector that Escape can close;
	/// the pick goes to SetPayment and closes the selector. With at most one method SetPayment(0)
	/// runs. If the set is empty, SetPayment only logs, so SetReady stays false and nothing is
	/// built.
	/// </summary>
	void GetProduct()
	{
        if (AppStoreManager.Instance.PaymentSet.Count > 1)
        {
            List<string> options = CommonData.Instance.PaymentToString(AppStoreManager.Instance.PaymentSet);
            string title = CommonData.Instance.TranslatedString(5000670);

            // Example: 3 options use row 2, (0,-35,-20); 5 options exceed the 3 rows and use row
            // 0.
            Vector3 pagePos = options.Count <= optionsPos.GetLength(0) ? optionsPos[options.Count - 1, 1] : optionsPos[0, 1];
            optionsPage = SortButtonPage.Show(this.PagePanel.gameObject, pagePos, title, 1, 1, options, -1,
                delegate(int _index) {
                    SetPayment(_index);
                    optionsPage.LeaveFunction();
                });

			optionsPage.AddKeyBind(KeyCode.Escape);
        }
        else
        {
            SetPayment(0);
        }
	}


    /// <summary>
    /// Out-of-range indices only log. Gateway payments open the gateway order page instead of
    /// downloading products, and every other kind downloads the product list with _OnGetProductList
    /// as callback.
    /// </summary>
    void SetPayment(int index)
    {
        if (index >= 0 && index < AppStoreManager.Instance.PaymentSet.Count)
        {
            paymentKind = AppStoreManager.Instance.PaymentSet[index];
            AppStoreManager.Instance.SetPaymentMethod(paymentKind);

			if (paymentKind == Game.PaymentKind.Gateway)
            {
                SetupGateway();
            }
            else
            {
                AppStoreManager.Instance.QueryCallback = new AppStoreCallBack.QueryHanlder(_OnGetProductList);
                AppStoreManager.Instance.DownloadProducts();
            }

            Debug.Log("StorePage::SetPayment : Payment is " + paymentKind.ToString());
        }
        else
        {
            Debug.Log(String.Format("StorePage::SetPayment : Index({0}) out of range!!", index));
        }
    }

	/// <summary>
	/// The handler stays registered until OnLeaveCompleted2 removes it for Gateway payments.
	/// </summary>
	private void SetupGateway()
    {
		Gateway.Instance.AddEventHandler(GatewayHandler);
		Gateway.Instance.OrderPage();
    }
	
	/// <summary>
	/// PayOK shows the coin amount and then runs OnConfirmBuyOK(true, ...) so the page closes after
	/// the purchase. PayCancel goes back. ConnectFailed offers a retry of the order page or a
	/// return to login. Any other event shows a failure and calls OnConfirmFail(true).
	/// </summary>
	private void GatewayHandler(Gateway.Event e, object o)
	{
        Debug.Log(String.Format("EventGiftListPage::GatewayHandler event={0}, o={1}", e, o != null ? o.ToString() : "null"));
		switch (e)
		{
		case Gateway.Event.PayOK:
			Gateway.PaidInfo info = o as Gateway.PaidInfo;
			UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), String.Format(MainUIGeneral.FormatString(5000614), info.goldCoin), CommonData.Instance.TranslatedString(5000014), () =>
                {
                    OnConfirmBuyOK(true, info.goldCoin);
                });
			break;
		
		case Gateway.Event.PayCancel:
                OnBackClicked();
			break;
			
		case Gateway.Event.ConnectFailed:
			UIMessageBox.Show(PagePanel, 5000031, 5000076, 5000024, () => { Gateway.Instance.OrderPage(); }, 5000023, () => { Game.GameApp.Instance.BackToLogin(); });
			break;
			
		default:
                UIMessageBox.Show(PagePanel, 5000031, 5000615, 5000014, () => { OnConfirmFail(true); });
			break;
		}
	}
	
	/// <summary>
	/// Opens the connecting dialog; the branches below close it. In Store mode it refreshes user
	/// info and either counts one more account-bind prompt or, when back is set, leaves. It starts
	/// the VIP effect if the level rose. Without an open prepaid event, or once the sixth threshold
	/// was reached, it finishes through CheckIsLeavePage. Otherwise it records the coins and type
	/// and shows StoreGiftPageDisplay, after 2 s in Store mode or at once in Combat mode.
	/// </summary>
	public void OnConfirmBuyOK(bool back, int goldCoin)
	{
		Game.GameApp.Instance.MsgHandler.ShowConnectingDialog("EventGiftListPage/OnConfirmBuyOK");
		if (type == StoreCoinSelectPage.Type.Store)
		{
			Main main = Main.Instance;
			main.RefreshUserInfo();
			// The bind prompt is counted only while pelvoNo.BindType is not Binded, prompts are
			// enabled, the ask count is below its maximum and no prepaid event is open. When this
			// holds, the back branch is skipped.
			if(pelvoNo.BindType != pelvoNo.BindState.Binded
				&& main.IsEnabelAccountBindAsk
				&& main.StoreAskAccountBind < main.StoreMaxAskTime
				&& Game.GameApp.Instance.ActivityData.GetAvailablePrepaidEvent()==null)
			{
				++main.StoreAskAccountBind;
			}
			else if(back)
			{
				OnBackClicked();
			}
		}
		
		_m_prepaidEvent = Game.GameApp.Instance.ActivityData.GetAvailablePrepaidEvent();
		
		afterVIP = Game.GameApp.Instance.SelfData.vipLevel;
		if(afterVIP > beforeVIP)
		{
			StartLVUpSFXLoading();
		}
		

		if (_m_prepaidEvent == null)
		{
			Game.GameApp.Instance.MsgHandler.HideConnectingDialog("EventGiftListPage/OnConfirmBuyOK");
			CheckIsLeavePage();
			return;
		}
			
		int prepaidGold = 6;
		PrepaidEvent prepaidEvent = Game.GameApp.Instance.ActivityData.GetAvailablePrepaidEvent();
		PrepaidEventRecord pr = Game.GameApp.Instance.SelfData.GetCurrentPrepaidEventRecord(prepaidEvent.id);
		// Integer division by the sixth threshold. Example: 250 prepaid against 300 gives 0 and
		// continues to the gift display; 600 gives 2 and returns.
		int times = pr.goldPrepaid/prepaidEvent.thresholds[prepaidGold - 1];
		if (times >= 1)
		{
			Game.GameApp.Instance.MsgHandler.HideConnectingDialog("EventGiftListPage/OnConfirmBuyOK");
			CheckIsLeavePage();
			return;
		}
		_m_goldCoin = goldCoin;
		_m_type = type;
		
		if (type == StoreCoinSelectPage.Type.Store)
		{
			// Blocks OnBackClicked until pushStoreGiftPageDisplay clears it two seconds later.
			block = true;
			Invoke("pushStoreGiftPageDisplay", 2f);
		}
		else if (type == StoreCoinSelectPage.Type.Combat)
		{
			Game.GameApp.Instance.MsgHandler.HideConnectingDialog("EventGiftListPage/OnConfirmBuyOK");
			PageManager.PushPage("StoreGiftPageDisplay");
		}
		
	}
	
	/// <summary>
	/// Does nothing when attrType is 0. Otherwise it lowers the local remaining count of attrType's
	/// package by one. The single view leaves at zero or updates its limit label, and the list view
	/// rebuilds through SetEventList, which drops packages whose count is 0.
	/// </summary>
	private void CheckIsLeavePage()
	{
		if(attrType != 0)
		{
            int packageId = CommonData.Instance.GiftPackageEvent[System.Convert.ToInt32(attrType)].PackageID;
            Game.PlayerData.Instance.giftPackage[packageId] -= 1;
			if(CEventGiftContent != null)
			{
				if(Game.PlayerData.Instance.giftPackage[packageId] <= 0)
				{
					LeavePage();
				}
				else
				{
					CEventGiftContent.GiftBuyLimit.text = String.Format(MainUIGeneral.FormatString(5013002), Game.PlayerData.Instance.giftPackage[packageId].ToString());
				}
			}
			else
			{
				SetEventList();	
			}
		}
	}
	
	/// <summary>
	/// Called by name through Invoke from OnConfirmBuyOK. It closes the connecting dialog, pushes
	/// the gift display and lifts block.
	/// </summary>
	private void pushStoreGiftPageDisplay()
	{
		Game.GameApp.Instance.MsgHandler.HideConnectingDialog("EventGiftListPage/OnConfirmBuyOK");
		PageManager.PushPage("StoreGiftPageDisplay");
		block = false;
	}
	
	/// <summary>
	/// Loads the level-up effect asynchronously. DisplayLVUpSFX runs when the asset arrives.
	/// </summary>
	public void StartLVUpSFXLoading()
	{
		assetModel = new ABAssetModel();
		assetModel.GetAsset(lvUpSFX, DisplayLVUpSFX);
	}
	
	/// <summary>
	/// Parents the effect under contents at z -680 so it draws in front. It then schedules the two
	/// sounds, the removal and the ticket handling with the delays set in the fields.
	/// </summary>
	private void DisplayLVUpSFX(UnityEngine.Object asset) 
	{
		assetModel = null;
		GameObject SFX = asset as GameObject;
		GameObject lvUpSFX = NGUITools.AddChild(contents, SFX);
		Vector3 pos = lvUpSFX.transform.localPosition;
		pos.z = -680;
		lvUpSFX.transform.localPosition = pos;
		_vipUpSFX = lvUpSFX;
		
		Invoke("PlayLVUpSound", lvUpSoundDelay);
		Invoke("PlayLVUpLabelSound", lvUpLabelSoundDelay);
		Invoke("OnLvUpSFXFinish", lvUpStayTime);
		
		StartCoroutine(OnGetTicket(lvUpStayTime));
	}
	
	/// <summary>
	/// Adds the new VIP level's ticket bonus at once. A positive bonus is announced after the
	/// delay. With no bonus, the top frame is flagged to go to the VIP power page instead. The
	/// marquee sync runs in both cases.
	/// </summary>
	private IEnumerator OnGetTicket(float delay)
	{
		int addTicket = CommonData.Instance.VipTable[Game.PlayerData.Instance.vipLevel].ticket;
		Game.PlayerData.Instance.ticket += addTicket;
		if (addTicket > 0)
		{
			yield return new WaitForSeconds(delay);
			string msg = string.Format(MainUIGeneral.FormatString(8000030), addTicket);
			UIMessageBox.Show(this.PagePanel, CommonData.Text(5000031), msg, CommonData.Text(5000014), () => { });
		}
		else
		{
			Main.Instance.topFrame.toVipPowerPage = true;
		}
		CDaemon<SyncOnlineTimes>.Instance.syncMarqueeNow();
	}
	
	private void PlayLVUpSound()
	{
		GameAudioManager.PlaySound(lvUpSound);
	}
	
	private void PlayLVUpLabelSound()
	{
		GameAudioManager.PlayMultiSound(lvUpLabelSound);
	}
	
	/// <summary>
	/// Destroys the effect and clears the reference, so a second call does nothing.
	/// </summary>
	private void OnLvUpSFXFinish()
	{
		if (_vipUpSFX != null)
		{
			GameObject.Destroy(_vipUpSFX);
			_vipUpSFX = null;
		}
	}
	
	/// <summary>
	/// Only non-Store modes set the shared click guard here. While block is set, nothing happens.
	/// Otherwise, after the cancel sound and 0.3 s, it invokes OnLeaveCompleted2 in Store mode or
	/// OnCombatLeaveCompleted otherwise.
	/// </summary>
	public void OnBackClicked()
	{
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            if (type != StoreCoinSelectPage.Type.Store)
            {
                Game.GameApp.Instance.SelfData.IsClickBtn = true;
                Main.Instance.BtnClickCD();
            }
            if (block)
			{
				return;
			}
			GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
			Invoke((type == StoreCoinSelectPage.Type.Store ? "OnLeaveCompleted2" : "OnCombatLeaveCompleted"), 0.3f);
		}
	}
	
	/// <summary>
	/// Unhooks the gateway handler when that payment was used. It pops one page when more than
	/// three sprite pages are stacked, otherwise it leaves through LeavePage if the top frame
	/// exists.
	/// </summary>
	public void OnLeaveCompleted2()
	{
		Debug.Log("OnLeaveCompleted2");
		
		if (paymentKind == Game.PaymentKind.Gateway)
		{
			Gateway.Instance.RemoveEventHandler(GatewayHandler);
		}
		if (PageManager.spritePage.Count > 3)
		{
			PageManager.PopPage();
		}
		else if (Main.Instance.topFrame != null)
		{
			LeavePage();
		}
	}


	
	/// <summary>
	/// Shrinks the current view over 0.2 s and finishes 0.25 s later. With IsFirstShow and queued
	/// gifts, it may show the next gift in the same panel and return early. Otherwise it may show
	/// the FirstBuyGold overlay, or it pops to the root and pushes MainPage. Then it destroys the
	/// panel and resets the view state so the next Show starts fresh.
	/// </summary>
	private void LeavePage()
	{
		
		if( CEventGiftContent != null)
		{
			TweenScale.Begin(CEventGiftContent.gameObject, 0.2f, new Vector3(0.01f, 0.01f, 0.01f));          
		}
		else if(CEventGiftListContent != null)
		{
			TweenScale.Begin(CEventGiftListContent.gameObject, 0.2f, new Vector3(0.01f, 0.01f, 0.01f));          
		}
		CDaemon.DelayCall(0.25f, () =>
        {
			bool IsShowGiftPageFirst = false;
            if (IsFirstShow)
            {
                if (Main.Instance.ShowGiftEventList.Count > 0)
                {
                    // The old view is destroyed here so SetEventGift can build the next gift's
                    // view in the same panel.
                    Destroy(contents);
                    for (int i = 0; i < Main.Instance.CheckGiftEventList.Count; i++)
                    {
                        // Pads the flag string with '0' up to one character per checked gift.
                        // Example: "01" with 4 entries becomes "0100". The padding lasts only if
                        // the DailyShowEventGift setter stores it.
                        if (DailyShowEventGift.ToCharArray().Length <= i)
                        {
                            DailyShowEventGift += "0";
                        }
                        // number becomes the index of the first queued gift in CheckGiftEventList,
                        // and its flag decides whether the gift is shown.
                        if (Main.Instance.ShowGiftEventList[0] == Main.Instance.CheckGiftEventList[i])
                        {
                            number = i;
                        }
                    }

                    if(DailyShowEventGift.ToCharArray()[number].ToString() == "0")
                    {
                        // SetReady is still true here, so SetEventGift builds the view at once.
                        // The gift then leaves the queue, and the return skips the teardown below.
                        SetEventGift(Main.Instance.ShowGiftEventList[0], number);
                        Main.Instance.ShowGiftEventList.Remove(Main.Instance.ShowGiftEventList[0]);
                        return;
                    }    
                }
                // The overlay appears only when neither flag is set and accumulated gold is below
                // the FirstBuyGoldCount setting, defaulting to 0. It replaces the return to
                // MainPage and clears IsFirstShow.
                if (!Game.GameApp.Instance.SelfData.Flags.Contains("DailyShowFirstBuyGoldOff") &&
                         !Game.GameApp.Instance.SelfData.Flags.Contains("FirstBuyGoldOff")
                         && Game.GameApp.Instance.SelfData.accumulatedGold
                         < Game.GameApp.Instance.SelfData.DBGameSettings.Get<int>("FirstBuyGoldCount", 0)
                         && !Game.GameApp.Instance.SelfData.Flags.Contains("FirstBuyGoldOff")
                         )
                {
					Main.Instance.topFrame.modelCamera.enabled = true;
                    GameObject FirstBuygoldObj = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/FirstBuyGold") as GameObject);
                    FirstBuygoldObj.transform.localPosition = new Vector3(0f, 0f, -500f);
                    FirstBuygoldObj.GetComponent<FirstBuyGold>().IsShowBtn = true;
					IsShowGiftPageFirst = true;
                    IsFirstShow = false;
                }
            }
			
			
			if(!IsShowGiftPageFirst)
			{
				PageManager.PopPagesTo(0);
				PageManager.PushPage("MainPage");
			}
			// Resetting SetReady and attrType below makes the next SetEventList or SetEventGift
			// wait for a product list again, unless Show sets SetReady first.
			Destroy(this.panel);

			CEventGiftContent = null;
			CEventGiftListContent = null;
			EventGiftListItemList.Clear();
			attrType = 0;
			SetReady = false;
		});
	}
	
	
	private bool CheckQuest()
	{
		List<object> attrTypeList = (List<object>)Json.Deserialize(PlayerPrefs.GetString(string.Format("{0}_GiftPackageEvent",Game.GameApp.Instance.SelfData.AccountID)));
		if(attrTypeList != null)
		{
			if (attrTypeList.Count > 0)
			{
                int packageId = CommonData.Instance.GiftPackageEvent[System.Convert.ToInt32(attrTypeList[0])].PackageID;
                while(Game.PlayerData.Instance.giftPackage[packageId] == 0)
				{
					if(attrTypeList.Count == 0)
					{
						break;
					}
					attrTypeList.Remove(attrTypeList[0]);
					if(attrTypeList.Count > 0)
					{
                        packageId = CommonData.Instance.GiftPackageEvent[System.Convert.ToInt32(attrTypeList[0])].PackageID;
					}
				}
				
				if(attrTypeList.Count > 0)
				{
					CDaemon.DelayCall(0.4f, () => {
						CEventGiftContent = null;
						CEventGiftListContent = null;
						EventGiftListItemList.Clear();
						attrType = 0;
						SetEventGift(System.Convert.ToInt32(attrTypeList[0]));	
						attrTypeList.Remove(attrTypeList[0]);
						PlayerPrefs.SetString(string.Format("{0}_GiftPackageEvent",Game.GameApp.Instance.SelfData.AccountID), Json.Serialize(attrTypeList));
					});
					return true;
				}
				else
				{
					PlayerPrefs.SetString(string.Format("{0}_GiftPackageEvent",Game.GameApp.Instance.SelfData.AccountID), Json.Serialize(attrTypeList));
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Refreshes user info in Store mode when Main exists. With back set, it also leaves through
	/// OnBackClicked.
	/// </summary>
	public void OnConfirmFail(bool back)
	{
		if (type == StoreCoinSelectPage.Type.Store && Main.Instance)
		{
			Main.Instance.RefreshUserInfo();
		}
		if(back)
		{
			OnBackClicked();
		}
	}
	
	
	/// <summary>
	/// Null until a product list arrives. Show uses null to decide whether to download products.
	/// </summary>
	private List<AppStore.Product> productList = null;
	
	public List<AppStore.Product> ProductList
	{
		get { return productList; }
		set { productList = value; }
	}
	
	/// <summary>
	/// Any error leaves an empty product list. On the first call it sets SetReady and builds the
	/// single view, the list view, or leaves when neither has data. Errors are shown, translated
	/// when numeric, and the page then leaves. On success an empty list shows a message, and the
	/// prices of the built widgets are refreshed.
	/// </summary>
	private void _OnGetProductList(string error)
	{
		AppStoreManager.Instance.SetPaymentMethod(paymentKind);
		ProductList = String.IsNullOrEmpty(error) ?
                    AppStoreManager.Instance.ProductList :
                    new List<AppStore.Product>();

		if (!SetReady)
		{
			SetReady = true;
			if(attrType != 0)
			{
				SetupEventGiftMain();
				SetupEventGiftButtons();
			}
			else if(QuestIDList.Count > 0)
			{
				SetupEventGiftListMain();	
				SetupEventGiftListButtons();
			}
			else
			{
                Debug.Log("LeavePage");
				LeavePage();
			}
		}
		// Clears the page kept by Show once the products have arrived.
		if(tmp != null)
		{
			Debug.LogWarning("UEventGiftListPage._OnGetProductList succeed " + gameObject.name);
            tmp = null;
		}
		if (!string.IsNullOrEmpty(error))
		{
			string errStr = error;
			int iError = 5000617;
			
			if(int.TryParse(error,out iError))
			{
				errStr = CommonData.Instance.TranslatedString(iError);
			}
			
			
			UIMessageBox messageBox =  UIMessageBox.Show(
			PagePanel,
			CommonData.Instance.TranslatedString(5000031),
			errStr,
			CommonData.Instance.TranslatedString(5000014), () => { PlayAndLeave(); });
		}
		else
		{
			// ShowEmptyProductListMessage leaves the page when its OK is pressed.
			if (ProductList.Count == 0)
			{
				ShowEmptyProductListMessage();
			}
			
			if( CEventGiftContent != null)
			{
				SetPrice(CEventGiftContent.GiftPrice, CEventGiftContent.GiftDiscount, attrType);
			}
			if(EventGiftListItemList != null && EventGiftListItemList.Count > 0)
			{
				for (int i = 0; i < EventGiftListItemList.Count; i++) 
				{
					SetPrice(EventGiftListItemList[i].GiftPrice, EventGiftListItemList[i].GiftDiscount, QuestIDList[i]);
					EventGiftListItemList[i].BuyButton.name = QuestIDList[i].ToString();
				}
			}
		}
	}
	
	/// <summary>
	/// Finds the store product for quest type, with the last IAP_Name match winning. Without one it
	/// shows a message and leaves the labels unchanged. The original price is LocalPrice * 100 /
	/// Discount. Example: price 30 at Discount 60 gives 50. Non-English shows Discount / 10 when it
	/// divides by 10 (80 gives 8), otherwise Discount itself; English shows 100 - Discount (80
	/// gives 20).
	/// </summary>
	private void SetPrice(UILabel label, UILabel discountLabel, int type)
	{
		AppStore.Product selectProduct = null;
		foreach(string productId in CommonData.Instance.GiftPackageEvent[type].IAP_Name)
		{
			foreach(AppStore.Product product in ProductList)
			{
				if(product.ID == productId)
				{
					selectProduct = product;
					break;
				}
			}	
		}
			
		if(selectProduct == null)
		{
			UIMessageBoxInfo info2 = new UIMessageBoxInfo();
			info2.title = CommonData.Instance.TranslatedString(5000031);
			info2.infomation = string.Format(MainUIGeneral.FormatString(5000618));
			info2.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(info2, this.PagePanel, new Action[] { null });
			return;
		}
		label.text = CommonData.Instance.TranslatedString(5000612) + selectProduct.LocalPrice.ToString();
        if (CommonData.lang != CommonData.Lang.EN)
        {
            int dis = (CommonData.Instance.GiftPackageEvent[type].Discount) % 10 == 0 ?
                (CommonData.Instance.GiftPackageEvent[type].Discount) / 10 : (CommonData.Instance.GiftPackageEvent[type].Discount);
            discountLabel.text = String.Format(MainUIGeneral.FormatString(5013013),
                (selectProduct.LocalPrice * 100 / (CommonData.Instance.GiftPackageEvent[type].Discount)).ToString(),
                dis.ToString());
        }
        else
        {
            discountLabel.text = String.Format(MainUIGeneral.FormatString(5013013),
                (selectProduct.LocalPrice * 100 / (CommonData.Instance.GiftPackageEvent[type].Discount)).ToString(),
                (100 - (CommonData.Instance.GiftPackageEvent[type].Discount)).ToString());
        }
	}
	
	
	/// <summary>
	/// Same leave targets as OnBackClicked after 0.25 s, but without the click guard, block check
	/// or sound.
	/// </summary>
	private void PlayAndLeave()
	{
		Invoke((type == StoreCoinSelectPage.Type.Store ? "OnLeaveCompleted2" : "OnCombatLeaveCompleted"), 0.25f);
	}
	
	/// <summary>
	/// The box's only action is OnLeaveCompleted2, so confirming it leaves the page.
	/// </summary>
	void ShowEmptyProductListMessage()
	{
		UIMessageBoxInfo info = new UIMessageBoxInfo();
		info.title = CommonData.Instance.TranslatedString(5000031);
		info.infomation = CommonData.Instance.TranslatedString(5000618);
		info.okString = CommonData.Instance.TranslatedString(5000014);
		UIMessageBox msgBox = null;
		msgBox = UIMessageBox.Show(
			info, 
			PagePanel,
			new Action[]{ 
					OnLeaveCompleted2 ,
				}
			
		);
	}
	
	
	/// <summary>
	/// Handles the feedback verify. Success updates gold, the accumulated total, store event
	/// records, the payable deadline and the growth fund, then refreshes products and clears the
	/// saved orders. Failed and Already clear the orders. Wait retries after 2 s while the saved
	/// reconnect count is positive, else gives up. UnknowFault removes the cached order only when
	/// its retry count hits zero. Success opens the OK box, and other outcomes show an error unless
	/// callFromIapResume is set.
	/// </summary>
	private void _OnVerifyFeedback(WebMsg _msg)
	{
		VerifyFeedbackMsg msg = _msg as VerifyFeedbackMsg;
		Debug.Log(String.Format("VerifyFeedback Result:{0}, ProductID:{1}, Number:{2}", msg.m_Result.ToString(), msg.m_ProductID, msg.m_Number));
		String errMsg = String.Empty;
		if (msg.m_Result == VerifyFeedbackMsg.Result.Succeed)
		{
			AppStoreManager.Instance.SetPaymentMethod(paymentKind);
			AppStoreManager.Instance.OnPurchaseVerifyFinish();
			
			// The gold fields are set from the reply, so the top frame and later checks such as
			// the first-buy condition in LeavePage see the new totals.
			Game.GameApp.Instance.SelfData.accumulatedGold += msg.m_BasicNum;
			Game.GameApp.Instance.SelfData.GoldCoin = msg.m_GoldCoins;
			errMsg = String.Format(MainUIGeneral.FormatString(5000614), msg.m_Number);
			
			if (!String.IsNullOrEmpty(msg.m_EventID))
			{
				string eventID = msg.m_EventID;
				string productID = msg.m_ProductID;
				if (!Game.PlayerData.Instance.StoreEventRecords.ContainsKey(eventID))
				{
					Game.PlayerData.Instance.StoreEventRecords[eventID] = new Dictionary<string, StoreEventRecord>();
				}
				Game.PlayerData.Instance.StoreEventRecords[eventID][productID] = new StoreEventRecord(eventID, productID, ServerTime.Now.ToString());
			}
			if (!String.IsNullOrEmpty(msg.m_Deadline))
			{
				Game.PlayerData.Instance.payable[1] = DateTimeOffset.Parse(msg.m_Deadline);
			}
			if (msg.m_GrowthFund == 1)
			{
				Game.PlayerData.Instance.payable.SetFund();
			}
			
			ProductList = AppStoreManager.Instance.ProductList;
			
			_DeleteTempOrder();
			
			if (!string.IsNullOrEmpty(orderCacheKey))
			{
				OrderDataCache.RemoveOrder(orderCacheKey);
				OrderDataCache.ResetCount();
				callFromIapResume = false;
			}
		}
		else if (msg.m_Result == VerifyFeedbackMsg.Result.Failed)
		{
			AppStoreManager.Instance.SetPaymentMethod(paymentKind);
			AppStoreManager.Instance.OnPurchaseVerifyFinish();
			
			errMsg = CommonData.Instance.TranslatedString(5000615);
			_DeleteTempOrder();
			if (!string.IsNullOrEmpty(orderCacheKey))
			{
				OrderDataCache.RemoveOrder(orderCacheKey);
				OrderDataCache.ResetCount();
			}
		}
		else if (msg.m_Result == VerifyFeedbackMsg.Result.Already)
		{
			AppStoreManager.Instance.SetPaymentMethod(paymentKind);
			AppStoreManager.Instance.OnPurchaseVerifyFinish();
			
			errMsg = CommonData.Instance.TranslatedString(5000615);
			
			_DeleteTempOrder();
			if (!string.IsNullOrEmpty(orderCacheKey))
			{
				OrderDataCache.RemoveOrder(orderCacheKey);
				OrderDataCache.ResetCount();
			}
		}
		else if (msg.m_Result == VerifyFeedbackMsg.Result.Wait)
		{
			if(0 < PlayerPrefs.GetInt("TempOrderConnect", 0))
			{
				// No message is built on this branch, so errMsg stays empty and no box appears
				// while the retry is pending.
				Invoke("ReconnetVerifyFeedback",2f);
			}
			else
			{
				AppStoreManager.Instance.SetPaymentMethod(paymentKind);
				AppStoreManager.Instance.OnPurchaseVerifyFinish();
				
				errMsg = CommonData.Instance.TranslatedString(5000615);
				_DeleteTempOrder();
			}
		}
		else if (msg.m_Result == VerifyFeedbackMsg.Result.UnknowFault)
		{
			AppStoreManager.Instance.SetPaymentMethod(paymentKind);
			AppStoreManager.Instance.OnPurchaseVerifyFinish();
			
			errMsg = CommonData.Instance.TranslatedString(5000615);
			_DeleteTempOrder();
			if (!string.IsNullOrEmpty(orderCacheKey) && OrderDataCache.MinusCountAndTestZero())
			{
				OrderDataCache.RemoveOrder(orderCacheKey);
				OrderDataCache.ResetCount();
			}
		}
		
		if (msg.m_Result == VerifyFeedbackMsg.Result.Succeed)
		{
			ShowBuyOKBox(msg.m_BasicNum);
		}
		else if (errMsg != string.Empty && callFromIapResume == false)
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.infomation = errMsg;
			info.title = CommonData.Instance.TranslatedString(5000031);
			info.okString = CommonData.Instance.TranslatedString(5000014);
			if (type == StoreCoinSelectPage.Type.Store && Main.Instance)
			{
				Main.Instance.DisabelBottomButton(true);
			}
			
			UIMessageBox messageBox = UIMessageBox.Show(
				info,
				PagePanel, 
				new Action[]{ 
					() => {
                         if(msg.m_Result == VerifyFeedbackMsg.Result.Succeed)
                       {
							OnConfirmBuyOK(false, msg.m_BasicNum);
						}
						else
						{
							OnConfirmFail(false);
						}
						
					} 
				}
			);
			
		}
		
		callFromIapResume = false;
	}
	
	/// <summary>
	/// Removes both saved order keys and the loading box registered under "TempOrderConnect".
	/// </summary>
	private void _DeleteTempOrder()
	{
		PlayerPrefs.DeleteKey("TempOrder");
		PlayerPrefs.DeleteKey("TempOrderConnect");
		_ShowLoadingBox(false, "TempOrderConnect");
	}
	
	/// <summary>
	/// Combat mode uses UIMain's loading box. Store and any other mode use Main's box, and only
	/// when Main.Instance exists.
	/// </summary>
	private void _ShowLoadingBox(bool bShow, string skey)
	{
		if (bShow)
		{
			switch (type)
			{
			case StoreCoinSelectPage.Type.Store:
				if (Main.Instance)
				{
					Main.Instance.ShowUILoadingBox(skey);
				}
				break;
				
			case StoreCoinSelectPage.Type.Combat:
				UIMain.Instance.ShowUILoadingBox(skey);
				break;
				
			default:
				if (Main.Instance)
				{
					Main.Instance.ShowUILoadingBox(skey);
				}
				break;
			}
		}
		else
		{
			switch (type)
			{
			case StoreCoinSelectPage.Type.Store:
				if (Main.Instance)
				{
					Main.Instance.RemoveUILoadingBox(skey);
				}
				break;
				
			case StoreCoinSelectPage.Type.Combat:
				UIMain.Instance.RemoveUILoadingBox(skey);
				break;
				
			default:
				if (Main.Instance)
				{
					Main.Instance.RemoveUILoadingBox(skey);
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Stores the texture on success and null on failure, then reports the URL as done. The using
	/// block disposes the request after the result has been read.
	/// </summary>
	private IEnumerator LoadWWWPic (string fileURL) 
	{
		using (WWW www = new WWW (fileURL))
		{
			yield return www;
			
			if (String.IsNullOrEmpty(www.error))
			{
				picMap[fileURL] = www.texture;
			}
			else
			{
				picMap.Add(fileURL,null);
			}
			
			CheckAllPicDone(fileURL);
		}
	}
	
	/// <summary>
	/// When the last pending download ends before any widgets exist, nothing is applied yet;
	/// SetupEventGiftListMain and SetupEventGiftMain call SetPackageTxture themselves once
	/// waitLoading is empty.
	/// </summary>
	private void CheckAllPicDone(string url) 
	{
		waitLoading.Remove(url);
		if(waitLoading.Count <= 0)
		{
			SetPackageTxture();
		}
	}
	
	/// <summary>
	/// Gives each list row and the single view its downloaded package picture. Quests without a
	/// URL, unfinished downloads and failed (null) downloads keep the prefab's texture.
	/// </summary>
	private void SetPackageTxture()
	{
		foreach(EventGiftListItem Item in EventGiftListItemList)
		{
			if(QuestIDPicUrlMap.ContainsKey(Item.QuestID))
			{
				if(picMap.ContainsKey(QuestIDPicUrlMap[Item.QuestID]))
				{
					if(picMap[QuestIDPicUrlMap[Item.QuestID]] != null)
					{
						Item.PackageTexture.mainTexture = picMap[QuestIDPicUrlMap[Item.QuestID]];
					}
				}
			}
		}
		
		if(CEventGiftContent != null && QuestIDPicUrlMap.ContainsKey(CEventGiftContent.QuestID) )
		{
			if(picMap.ContainsKey(QuestIDPicUrlMap[CEventGiftContent.QuestID]))
			{
				if(picMap[QuestIDPicUrlMap[CEventGiftContent.QuestID]] != null)
				{
					CEventGiftContent.PackageTexture.mainTexture = picMap[QuestIDPicUrlMap[CEventGiftContent.QuestID]];
				}
			}
		}
	}
}
