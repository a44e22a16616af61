/*
 * Runs the VIP shop page as a page on UIPageManager. Show builds a panel and a contents child, and
 * fills the contents from a PeddlerPanel prefab. That prefab holds a scrolling row of items, the
 * store bar labels, a shop-link strip and an animated board-girl model. Item data comes from
 * FreeShopTable rows whose Group matches the player's VIP shop group. Purchases and shop resets go
 * through MessageHandler, and their callbacks rebuild or rebind the UI. FakeHiding destroys only
 * the contents when another page is pushed, so the next Show rebuilds them inside the kept panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Game;

using Object = UnityEngine.Object;

public class VIPShopPage : UIPageManager.UIPage
{
	/// <summary>
	/// Set to true just before the reset prompt offers the coin page because the player has too
	/// little GoldCoin. No code in this class sets it back to false.
	/// </summary>
	public static bool isPeddler = false;

	private int PlayerBagSize { get { return GameApp.Instance.SelfData.CardCapacity; } }
	
	public AnimationCurve aniCurve;
	GameObject panel;
	GameObject contents;
	UIPageManager manager;
	TopFrame topframe;	

	WidgetsCollector widgetCollector;

	public TouchScrollPanel itemPanel;    
	public GameObject vipShopPanel;
	List<GameObject> peddlerStoreItem = new List<GameObject>();

	/// <summary>
	/// Filtered shop rows for the current VIP group. Each scroll item i is bound to AllData[i], so
	/// the order here is the display order.
	/// </summary>
	Game.FreeShop[] AllData = new Game.FreeShop[0];
	/// <summary>
	/// Scratch list that EnterPage and PushUrged fill, then copy through the ALLData setter, then
	/// clear. It is always empty between calls.
	/// </summary>
	List <Game.FreeShop> all_data = new List <Game.FreeShop>();

	/// <summary>
	/// The setter reads all_data, not the assigned value. all_data must therefore be filled before
	/// the assignment and cleared only after it.
	/// </summary>
	public Game.FreeShop[] ALLData
	{
		get { return AllData; }
		set {  AllData = all_data.ToArray(); }
	}

	GameObject model = null;
	
	GameObject[] Btn = null;
	int page;
	bool isDragging;
	
	int itemCount;
	
	// 廣告 ==========================
	public override string Name { get { return ("VIPShopPage"); } }
    DateTime StartTime;
    DateTime EndTime;
    List<Bulletin> bulletin;
    Bulletin lastBull;

	List<string> waitLoading;
	Dictionary<string, Texture> picMap;
	GameObject topPageRec;
	float annShiftY;
	float annShiftX;
	GameObject postTexture;
	GameObject linkButton;
	/// <summary>
	/// Top-left anchor of the advertisement layout. PlayContents resets annShiftX and annShiftY to
	/// it before placing each picture.
	/// </summary>
	Vector3 annTopPos = new Vector3(-140f, 180f, -1f);
	
	
	#region UI Life
	
	UIPageManager.UIPage showPage;
	/// <summary>
	/// Stores the camera and top-frame changes that Hide later undoes, clears leaveCooldown so that
	/// leaving works again, builds the widgets and loads the item list. If a day has passed and no
	/// course training is running, DayPassPage is pushed on top.
	/// </summary>
	public override void Show(UIPageManager.UIPage p)
	{
		GameObject parent = p.PagePanel.gameObject;

        Main.Instance.topFrame.PushTopObj();
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.modelCamera.enabled = true;

		Main.Instance.RefreshVipShopTime();
		
		leaveCooldown = false;
		
		showPage = p;
		
		SetupUIWidgets(parent);		
		EnterPage(0);

        if (DayPassPage.DayPast && !CourseManager.IsTraining) 
        {
            manager.PushPage("DayPassPage");
		}
	}

	public override void Hide()
	{
        Main.Instance.topFrame.infomodelcamera.enabled = true;
        Main.Instance.topFrame.modelCamera.enabled = false;
		// DestroyImmediate removes the panel, and the contents with it, at once. CleanUp then
		// nulls both references so that the next Show builds everything from scratch.
		Object.DestroyImmediate(panel);	
		CleanUp();
	}

	public override UIPanel PagePanel { get { return (panel.GetComponent<UIPanel>()); } }

	/// <summary>
	/// Returning from a pushed page runs the full Show. SetupUIWidgets rebuilds the contents that
	/// FakeHiding destroyed.
	/// </summary>
	public override void BackShow(UIPageManager.UIPage p)
	{
		Show(p);
	}

	/// <summary>
	/// Destroys only the contents and keeps the panel for BackShow.
	/// </summary>
	public override void PushPageHide()
	{
		FakeHiding();
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	#endregion
	


	/// <summary>
	/// Returns early while contents exist, so repeated calls do not duplicate widgets. The order
	/// matters: SetupItems assigns widgetCollector first, and every widget property below reads
	/// through it. LoadBoardGirl must also run before BoardGirlPlay, which needs GirlAnimation and
	/// TalkLabel.
	/// </summary>
	void SetupUIWidgets(GameObject parent)
	{
		if (contents != null) { return; }
		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "PeddlerPagePanel";
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild(panel);
		contents.name = "PeddlerPagePanelContents";
		contents.AddComponent<UIPanel>();
		contents.transform.localPosition = Vector3.zero;

		SetupItems();
		SetupAniTop();
		SetupStoreBar();
		LoadBoardGirl();
		ShopManagerSignUp();

        TalkType = 6001;
        BoardGirlPlay();
    }

	/// <summary>
	/// Shows the placeholder texture when no bulletins are left. Otherwise it hides the placeholder
	/// and draws the next bulletin picture.
	/// </summary>
	void SetupADTexture()
	{
		if (bulletin != null && bulletin.Count > 0)
		{
			tmpADTexture.SetActive(false);
			SetupAD();
		}
		else
			tmpADTexture.SetActive(true);
	}

	
	/// <summary>
	/// These properties index WidgetsCollector.collects of the current PeddlerPanel. The prefab's
	/// collect order must match the indices. Index 9 is not read here. Each property yields null
	/// only when no collector exists yet.
	/// </summary>
	GameObject PushButton { get { return (widgetCollector ? widgetCollector.collects[0] as GameObject : null); } }
	GameObject FriendButton { get { return (widgetCollector ? widgetCollector.collects[1] as GameObject : null); } }
	GameObject BagButton { get { return (widgetCollector ? widgetCollector.collects[2] as GameObject : null); } }
	UILabel LabelInfoTop { get { return (widgetCollector ? (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>() : null); } }
	UILabel LabelInfoDown { get { return (widgetCollector ? (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>() : null); } }
	GameObject PeddlerScrollPanel { get { return (widgetCollector ? widgetCollector.collects[5] as GameObject : null); } }
	GameObject tmpADTexture { get { return (widgetCollector ? widgetCollector.collects[6] as GameObject : null); } }
	GameObject AD_parent { get { return (widgetCollector ? widgetCollector.collects[7] as GameObject : null); } }	
	GameObject BoardGirlparent { get { return (widgetCollector ? widgetCollector.collects[8] as GameObject : null); } }
	GameObject TalkLabel { get { return (widgetCollector ? widgetCollector.collects[10] as GameObject : null); } }
	GameObject TalkBtn { get { return (widgetCollector ? widgetCollector.collects[11] as GameObject : null); } }
	GameObject ShopManagerBtn { get { return (widgetCollector ? widgetCollector.collects[12] as GameObject : null); } }
	GameObject ShopToLeftBtn { get { return (widgetCollector ? widgetCollector.collects[13] as GameObject : null); } }
	GameObject ShopToRightBtn { get { return (widgetCollector ? widgetCollector.collects[14] as GameObject : null); } }

	#region 廣告區

    void GetBulletin()
    {
        bulletin = GameApp.Instance.ActivityData.GetKindOfBulletins(Bulletin.Kind.StoreActivity);

        for (int __i=0; __i < bulletin.Count; __i++)
        {
            if (bulletin[__i].m_HyperLink.Contains("page://") && __i < bulletin.Count-1)
            {
                bulletin[__i].m_HyperLink = string.Empty;
            }
        }

        if (bulletin != null && bulletin.Count > 0)
        {
            foreach (var __item in bulletin)
            {
                EndTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                EndTime = EndTime.AddSeconds(__item.m_EndUnixTime).ToLocalTime();

                StartTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                StartTime = StartTime.AddSeconds(__item.m_StartUnixTime).ToLocalTime();
            }

            lastBull = bulletin[bulletin.Count - 1];
            LoadBulletinPic(this.PagePanel.gameObject);
        }
    }

	/// <summary>
	/// Collects the non-empty picture URLs. If there are none, it falls back to SetupUIWidgets,
	/// which does nothing when contents already exist. Otherwise it opens a loading box and starts
	/// one download coroutine per URL. Each result is stored in picMap under its URL.
	/// </summary>
	void LoadBulletinPic(GameObject topPage)
	{
        List<string> urlsList = new List<string>();
        // 先load下來 可以不用一直load
		foreach (Bulletin item in bulletin)
		{
		    if ( !String.IsNullOrEmpty(item.m_PictureURL))
		    {
		        urlsList.Add(item.m_PictureURL);
		    }
		    Debug.Log("url: " + item.m_PictureURL);
		}

		if (urlsList.Count <= 0)
		{
		    SetupUIWidgets(topPage);
		}
		else
		{
            Main.Instance.ShowUILoadingBox("loadBulletinPic");
		    topPageRec = topPage;
			waitLoading = urlsList;
            picMap = new Dictionary<string, Texture>();
            {
				foreach (string element in urlsList)
                    StartCoroutine(LoadWWWPic(element));
            }
		}
	}

	/// <summary>
	/// Yields until the WWW request finishes. It stores the texture on success and null on error,
	/// so SetupTextureNews can test for a missing picture. It then closes the loading box and
	/// refreshes the ad area after each download.
	/// </summary>
	IEnumerator LoadWWWPic(string fileURL)
	{
		using (WWW www = new WWW(fileURL))
		{
			yield return www;

			if (String.IsNullOrEmpty(www.error))
			{
				picMap[fileURL] = www.texture;
			}
			else
			{
				picMap.Add(fileURL, null);
			}

			CheckAllPicDone(fileURL);
			
			SetupADTexture();	
		}
	}

	/// <summary>
	/// Removes the shared loading box on the first finished download, not the last. It also removes
	/// the URL from waitLoading.
	/// </summary>
	void CheckAllPicDone(string url)
	{
        Main.Instance.RemoveUILoadingBox("loadBulletinPic");
		waitLoading.Remove(url);
	}
	
	void SetupAD()
	{
		annShiftY = annTopPos.y;
		PlayContents();
	}

	/// <summary>
	/// Destroys the previous picture so that only one is shown. It then draws lastBull and removes
	/// it from the bulletin list. Because of this removal, SetupADTexture shows the placeholder
	/// once the list is empty.
	/// </summary>
	void PlayContents()
	{
		if(postTexture != null)
			Destroy(postTexture);
		annShiftY = annTopPos.y;
		annShiftX = annTopPos.x;
		Bulletin bulletin = lastBull;
		if (!String.IsNullOrEmpty(bulletin.m_PictureURL))
		{
			SetupTextureNews(0, bulletin.m_PictureURL, bulletin.m_Content, false);
		}
		
		this.bulletin.Remove(bulletin);
	}

	/// <summary>
	/// Places the link button half its height below annShiftY, tags it with newsCount through
	/// ObjectMarkCount, and moves annShiftY by the button's full height. That height is half from
	/// offsetY plus half from the bounds.
	/// </summary>
	void SetupTextNews(int newsCount, string newsText, bool hasLinkBtn, string buttonStr)
	{
		// link button
		if (hasLinkBtn)
		{
			linkButton = NGUITools.AddChild(AD_parent, Resources.Load("UILocal/Prefabs/ImageButton") as GameObject);
			float offsetY = NGUIMath.CalculateRelativeWidgetBounds(linkButton.transform).size.y / 2;
			linkButton.transform.localPosition = new Vector3(0, annShiftY - offsetY, 0);


			ObjectMarkCount markCount = linkButton.AddComponent<ObjectMarkCount>();
			markCount.objectCount = newsCount;

			Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(linkButton.transform);
			annShiftY += offsetY + bound.size.y / 2;
		}
		
	}

	/// <summary>
	/// Creates a centred, drag-through texture at the current shift. The picture, collider and
	/// click handler are attached only when picMap holds a non-null texture for the URL. annShiftY
	/// then grows by the texture's y scale.
	/// </summary>
	void SetupTextureNews(int newsCount, string url, string content, bool hasLinkBtn)
	{
		postTexture = NGUITools.AddChild(AD_parent, Resources.Load("UILocal/Prefabs/SimpleTexture") as GameObject);
		postTexture.AddComponent<UIDragScrollView>();
		
		postTexture.GetComponent<UITexture>().pivot = UIWidget.Pivot.Center;
		postTexture.transform.localPosition = new Vector3(annShiftX, annShiftY, -1);
		if (picMap.ContainsKey(url) && picMap[url] != null)
		{

			UITexture texture = postTexture.GetComponent<UITexture>();
			texture.mainTexture = picMap[url];
			texture.MakePixelPerfect();
			NGUITools.AddWidgetCollider(postTexture);
			if (hasLinkBtn)
			{
                MainUIGeneral.AddUIButtonMessage(postTexture, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
				MainUIGeneral.AddUIButtonSoundPlayer(postTexture, MainUIGeneral.SoundAgree);

				ObjectMarkCount markCount = linkButton.AddComponent<ObjectMarkCount>();
				markCount.objectCount = newsCount;
			}
			annShiftY += texture.transform.localScale.y;
		}
	}
	#endregion 廣告區

	/// <summary>
	/// Wires the reset button and fills both info labels. The lower label shows the MoreNumTable
	/// row 100011 entry at ResetCount + 1. For example, two resets so far read index 3.
	/// </summary>
	void SetupStoreBar()
	{
		SetupBtn(PushButton, 5000664, "pushButton");
		LabelInfoTop.text = string.Format(MainUIGeneral.FormatString(5000662), Main.Instance.vipShop);
		LabelInfoDown.text = string.Format(MainUIGeneral.FormatString(5000663), CommonData.Instance.MoreNumTable.GetMoreNumData(100011)[Game.PlayerData.Instance.freedomShop.ResetCount(PlayerData.FreedomShopType.VipShop) + 1]);
	}


	/// <summary>
	/// The onClick list is cleared before the handler is added, so rebuilding the panel does not
	/// stack duplicate handlers.
	/// </summary>
	void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		if (button.transform.FindChild("ButtonLabel") != null)
			button.transform.FindChild("ButtonLabel").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
		button.GetComponent<UIButton>().onClick.Clear();
		EventDelegate.Add(button.GetComponent<UIButton>().onClick, OnBarBtnClicked);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}

	/// <summary>
	/// Every branch is gated by IsClickBtn and BtnClickCD so that rapid clicks are ignored. The
	/// same resetShopItems record is sent for whichever button was pressed. For the reset button, a
	/// confirm box shows the next reset number and cost. On confirm, a cost above GoldCoin leads to
	/// the coin page; otherwise OnBtnPushUrged sends the reset.
	/// </summary>
	void OnBarBtnClicked()
	{
		GameObject sender = UIButton.current.gameObject;
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();

			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PeddlerPage, UIButtonRecordTable.buttonName.resetShopItems);

			if (sender == PushButton) // 更新按鈕 
			{
				UIMessageBox.Show(PagePanel,
					CommonData.Instance.TranslatedString(5000031),
								  string.Format(MainUIGeneral.FormatString(8000004), (Game.PlayerData.Instance.freedomShop.ResetCount(PlayerData.FreedomShopType.VipShop) + 1).ToString())
								+ "\n\n"
								+ CommonData.Instance.TranslatedString(8000002)
								+ string.Format(MainUIGeneral.FormatString(8000007), CommonData.Instance.MoreNumTable.GetMoreNumData(100011)[Game.PlayerData.Instance.freedomShop.ResetCount(PlayerData.FreedomShopType.VipShop) + 1].ToString()),
					CommonData.Instance.TranslatedString(5000660),
					() =>
				{
					if (CommonData.Instance.MoreNumTable.GetMoreNumData(100011)[Game.PlayerData.Instance.freedomShop.ResetCount(PlayerData.FreedomShopType.VipShop) + 1] > Game.GameApp.Instance.SelfData.GoldCoin)
					{
					    isPeddler = true;
						UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001),
						() => { CoinBuy(); }, CommonData.Instance.TranslatedString(5000661), () => { return; });
					}
					else
					{
						OnBtnPushUrged();
					}
				}, CommonData.Instance.TranslatedString(5000661),
					() =>
				{          // 取消
					return;
				});
			}
			else if (sender == FriendButton) // 擴充好友按鈕
			{
				FakeHiding();
				manager.PushPage("StoreFriendExtendPage");
			}
			else if (sender == BagButton) // 擴充倉庫按鈕
			{
				FakeHiding();
				manager.PushPage("StoreBoxExtendPage");
			}
		}
	}

	/// <summary>
	/// Pushes UICardSale first and then destroys this page's contents.
	/// </summary>
	void Sell(bool left)
	{
		Main.Instance.PageManager.PushPage("UICardSale");
		FakeHiding();
	}

	#region TopFunc

	GameObject aniTop;
	
	/// <summary>
	/// The title bar's first callback is LeavePage and its second is GotoMainPage.
	/// </summary>
	void SetupAniTop()
	{

		UIGeneralTopTitle aniTopRtn = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5000616), LeavePage, GotoMainPage);
		aniTop = aniTopRtn.gameObject;
	}
	
	#endregion
	
	
	/// <summary>
	/// leaveCooldown makes repeated presses do nothing until Show clears it. The top buttons and
	/// the top frame slide off screen over 0.2 s. After 45 frames, the course step is advanced, the
	/// stack is popped to its root and MainPage is pushed.
	/// </summary>
	void GotoMainPage()
	{//主頁面
		if (!leaveCooldown)
		{
			leaveCooldown = true;
			
			TalkType = 6004;
			BoardGirlPlay();

			TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 120, -5));
			TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120, -5));
			TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2 - 888) -17, Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
			TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));
			
		   CDaemon.CallAfterFrames(45, () => {  
				CourseManager.Instance.NextStepForSendMessage();
                manager.PopPagesTo(0);
                manager.PushPage("MainPage");
			});
		}
		
	}
	
	/// <summary>
	/// Rebuilds the page after a reset that did not come from a purchase here. Destroy is deferred
	/// until the end of the frame, so SetItems_ScrollPanel and the label writes still reach the old
	/// panel. SetupItems then creates a new panel. Afterwards it plays the 6005 talk.
	/// </summary>
	public void VipShopAutoReset()
	{
		if (vipShopPanel)
			Destroy(vipShopPanel.gameObject);
		topframe.Refresh();
		Main.Instance.RefreshVipShopTime();
		SetItems_ScrollPanel();
		LabelInfoDown.text = string.Format(MainUIGeneral.FormatString(5000663), CommonData.Instance.MoreNumTable.GetMoreNumData(100011)[Game.PlayerData.Instance.freedomShop.ResetCount(PlayerData.FreedomShopType.VipShop) + 1]);

		SetupItems();
		SetupStoreBar();
		
		TalkType = 6005;
		BoardGirlPlay();
		PushUrged(0);

		LabelInfoTop.text = string.Format(MainUIGeneral.FormatString(5000662), Main.Instance.vipShop);
	}

	
	/// <summary>
	/// Rebuilds AllData from scratch on each call: all_data starts empty and is cleared again at
	/// the end. A row is kept only if its Group equals the player's VIP-shop group and its Version
	/// is above zero. itemCount must be read before all_data is cleared.
	/// </summary>
	public void EnterPage(int to)
	{	
		if (LabelInfoDown != null)
		{
			LabelInfoDown.text = string.Format(MainUIGeneral.FormatString(5000663), CommonData.Instance.MoreNumTable.GetMoreNumData(100011)[Game.PlayerData.Instance.freedomShop.ResetCount(PlayerData.FreedomShopType.VipShop) + 1]);
		}
		int GroupID = Game.PlayerData.Instance.freedomShop.GroupID(PlayerData.FreedomShopType.VipShop);
		page = to;
		List<int> shopItems = CommonData.Instance.FreeShopTable.FreeShopData;
        for (int i = 0; i < shopItems.Count; i++)
        {
            if (CommonData.Instance.FreeShopTable.GetFreeShopData(shopItems[i]).Group == GroupID && CommonData.Instance.FreeShopTable.GetFreeShopData(shopItems[i]).Version > 0)
            {
                all_data.Add(CommonData.Instance.FreeShopTable.GetFreeShopData(shopItems[i]));
            }
        }
        ALLData = all_data.ToArray();
        itemCount = all_data.Count;
        all_data.Clear();
	}	

	/// <summary>
	/// Each call instantiates a fresh PeddlerPanel and repoints widgetCollector to it. Widget
	/// properties read before this call refer to the previous panel, or are null on the first
	/// build.
	/// </summary>
	public void SetupItems()
	{
		var dat = new TouchScrollPanel.Properties();
		dat.Data = new object[0] { };

		vipShopPanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PeddlerPanel") as GameObject);

		widgetCollector = vipShopPanel.GetComponent<WidgetsCollector>();
		
		SetupTalkBtn();

		SetItems_ScrollPanel();

		LabelInfoTop.text = string.Format(MainUIGeneral.FormatString(5000662), Main.Instance.vipShop);//設定顯示字眼

		SetupShopManagerBtn();
	}
	
	
	/// <summary>
	/// ScrollPanel.init creates one item per entry in itemCount. Each item's click list is reset to
	/// OnBtnClicked and the item is bound to ALLData[i]. For this reason, EnterPage must run first
	/// so that itemCount and ALLData describe the same rows.
	/// </summary>
	void SetItems_ScrollPanel()
	{
		EnterPage(0);

		GameObject parent = PeddlerScrollPanel.GetComponent<ScrollPanel>().ObjParent;

		peddlerStoreItem = PeddlerScrollPanel.GetComponent<ScrollPanel>().init(itemCount, 
			Resources.Load("UILocal/Prefabs/StoreIntegrateItemV2") as GameObject, UIScrollView.Movement.Horizontal, true);
		
		for (int i = 0; i < peddlerStoreItem.Count; i++)
		{
			peddlerStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
			EventDelegate.Add(peddlerStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);
			peddlerStoreItem[i].GetComponent<StoreIntegrateItemV2>().VIPShop = ALLData[i];
			peddlerStoreItem[i].name = "peddlerItem_" + i;
		}
	}
	
	/// <summary>
	/// Attaches the sound, message and double-click handlers only when the button has no
	/// UIButtonMessage yet, so reused items are not wired twice.
	/// </summary>
	void MakeItem(GameObject aniItem, object data, string callbackAdapter)
	{		
		StoreIntegrateItemV2 aniComponent = aniItem.GetComponent<StoreIntegrateItemV2>();
		aniComponent.VIPShop = data as Game.FreeShop;

		var t = aniComponent.Button.GetComponent<UIButtonMessage>();
		if (t == null)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(aniComponent.Button.gameObject, "Sound/UI/UI_sgear");
			MainUIGeneral.AddUIButtonMessage(aniComponent.Button.gameObject, base.gameObject, callbackAdapter);
			MainUIGeneral.AddUIButtonMessage (aniComponent.cardbuttonobj.gameObject, base.gameObject, callbackAdapter);
			MainUIGeneral.AddDoubleClickPreventer(aniComponent.Button.gameObject);
		}
	}
	
	/// <summary>
	/// For NormalShop items, the price is the MoreNumTable entry for normalData.Price at today's
	/// purchase count + 1. A first purchase (count 0) reads index 1. If gold is short, the coin
	/// page is offered. If the count has reached the VIP level's maxCoinPurchase, an upgrade prompt
	/// appears when a next VIP entry exists, and a plain notice appears when it does not. Otherwise
	/// the purchase is sent.
	/// </summary>
	void CheckBuy(int id)
	{
		NormalShop normalData = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
		int tempBuyedCount = Game.PlayerData.Instance.dailyPurchaseCount[normalData.ID];

		if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(normalData.Price)[tempBuyedCount + 1])
		{
			UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111),
							  CommonData.Instance.TranslatedString(8000001),
							  () =>
							  {
								  FakeHiding();
								  manager.PushPage("StoreCoinSelectPage");
							  }, CommonData.Instance.TranslatedString(5000661),
							  () =>
							  {
								  return;
							  });
		}
		else
		{
			if (tempBuyedCount >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
			{
				VipEntry entry = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
				if (entry!=null)
				{
					UIMessageBox.Show(this.PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(8000029), CommonData.Instance.TranslatedString(8000023), () =>
					{ FakeHiding(); manager.PushPage("StoreCoinSelectPage"); }, CommonData.Instance.TranslatedString(5000661), () => { return; });
				}
				else if (entry == null)
				{
					UIMessageBoxInfo box = new UIMessageBoxInfo();
					box.title = CommonData.Instance.TranslatedString(5000031);
					box.infomation = CommonData.Instance.TranslatedString(5000686);
					box.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(box, PagePanel, () => { });
				}
			}
			else
			{
				MessageHandler handler = Game.GameApp.Instance.MsgHandler;
				handler.Purchase(Shop.Normal, normalData.ID, CheckBuy_normal);
			}
		}
	}
	/// <summary>
	/// Clears the drag flag that Update sets, so a press after a drag can be treated as a click
	/// again.
	/// </summary>
	void OnPress(bool isPressed)
	{
		isDragging = false;
	}
	
	/// <summary>
	/// Ignores clicks whenever CourseManager.Step is not empty, or after a drag, so that scrolling
	/// the row does not open a purchase. The item data comes from the StoreIntegrateItemV2 on the
	/// button's parent. Money values 1 and 2 both open VipShopCheck; any other value does nothing.
	/// </summary>
	public void OnBtnClicked()
	{
		GameObject sender = UIButton.current.gameObject;

		if (CourseManager.Step != string.Empty)
			return;      

		if (isDragging) //進入正常模式時判斷是否有拖曳過免得誤點
			return;


		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

			Game.FreeShop VipShopdata = sender.transform.parent.GetComponent<StoreIntegrateItemV2>().VIPShop;
			if (VipShopdata != null)
			{

				
				if (VipShopdata.Money == 1) //魔法石
				{
				   VipShopCheck(sender, VipShopdata.ID, VipShopdata.Money);
				}
				else if (VipShopdata.Money == 2) //金幣
				{
                    VipShopCheck(sender, VipShopdata.ID, VipShopdata.Money);
				}
			}
		}
	}

    /// <summary>
    /// Builds the confirm box from the item's title and price labels. The description is taken from
    /// the CardAppearanceTable introduction of a default card made from ItemID. Confirming calls
    /// VipShopAdd with the same button, which reads the item data again.
    /// </summary>
    void VipShopCheck(GameObject obj, int ID, int Money)
    {
        UILabel titleLabel = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().titleLabel;
        UILabel price = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().price;
        int tempInt = 0;
        if (Money == 1)
        {
            tempInt = 8000007;
        }
        else if (Money == 2)
        {
            tempInt = 8000008;
        }
        
        List<Card> peddlercard=new List<Card>();

        foreach(Card card in GameApp.Instance.SelfData.CardAlbum.Values)
        {
            if(card.Info.Type==CardType.General)
            {
                peddlercard.Add(card);
            } 
        }

        Game.FreeShop VipShopdata = obj.transform.parent.GetComponent<StoreIntegrateItemV2>().VIPShop;

        UIMessageBoxInfo box = new UIMessageBoxInfo();
        box.title = CommonData.Instance.TranslatedString(5110021);
        box.infomation = titleLabel.text;
        // Formatting with an empty argument array leaves the text unchanged only while it contains
        // no format braces.
        string tempstring = string.Format(price.text, new object[0]);
        Card itemCard = MainUIGeneral.GenerateDefaultCard(VipShopdata.ItemID, false);
        string desc = null;
        desc = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[itemCard.InfoID].Introduction);
        
        box.okString = CommonData.Instance.TranslatedString(5040288);
        
        UIMessageBox.ShowCardpeddler(box, PagePanel, Money, tempstring, desc, VipShopdata.ItemID,
        () =>
        {
            VipShopAdd(ID, obj);
        },
        () =>
        {
            return;
        });
    }

    /// <summary>
    /// Money 1 is checked against GoldCoin and leads to the coin page when short. Money 2 is
    /// checked against SilverCoin and calls the top frame's buy-money prompt. A price equal to the
    /// balance is allowed. Purchases return to the three-argument CheckBuy.
    /// </summary>
    void VipShopAdd(int ID, GameObject src)
    {
        Game.FreeShop VipShopdata = src.transform.parent.GetComponent<StoreIntegrateItemV2>().VIPShop;
        if (VipShopdata.Money == 1)
        {
            if (VipShopdata.Price > GameApp.Instance.SelfData.GoldCoin)
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111),
                                  CommonData.Instance.TranslatedString(8000001),
                                  () =>
                                  {
                                      FakeHiding();
                                      manager.PushPage("StoreCoinSelectPage");
                                  }, CommonData.Instance.TranslatedString(5000661),
                                  () =>
                                  {
                                      return;
                                  });
            }
            else
            {
                MessageHandler handler = Game.GameApp.Instance.MsgHandler;
                handler.Purchase(Shop.VipShop, ID, CheckBuy);
            }
        }
        else if (VipShopdata.Money == 2)
        {
            if (VipShopdata.Price > GameApp.Instance.SelfData.SilverCoin)
            {
                Main.Instance.topFrame.BuyMoneyMessage(null);
            }
            else
            {
                MessageHandler handler = Game.GameApp.Instance.MsgHandler;
                handler.Purchase(Shop.VipShop, ID, CheckBuy);
            }
        }
    }

	/// <summary>
	/// Reloads AllData before anything else, so the purchased item's new state is available. On
	/// success it plays the 6003 talk, rebinds every scroll item to the reloaded rows, and shows a
	/// confirmation. On failure it only shows the failure message.
	/// </summary>
	void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
	{
		EnterPage(0);//重讀vip商店資料(換過已購買的道具狀態)
		
		topframe.Refresh();
		
		if (ok)
		{
            TalkType = 6003;
            BoardGirlPlay();
            afterBuyRefresh();
			UIMessageBoxInfo box = new UIMessageBoxInfo();
			box.title = CommonData.Instance.TranslatedString(5000031);
			box.infomation = MainUIGeneral.FormatString(5001120);
			box.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(box, contents.GetComponent<UIPanel>(), () => { });
		}
		else if (!ok)
		{
			UIMessageBoxInfo box = new UIMessageBoxInfo();
			box.title = CommonData.Instance.TranslatedString(5000031);
			box.infomation = MainUIGeneral.FormatString(5001121);
			box.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(box, contents.GetComponent<UIPanel>(), () => { });
		}
	}
	
	/// <summary>
	/// Result handler for CheckBuy(int). It refreshes the top frame and reports success on the page
	/// panel or failure on the contents panel.
	/// </summary>
	void CheckBuy_normal(bool ok, CJsonValue json, List<Card> cards)
	{
		topframe.Refresh();
		
		if(ok)
		{
			UIMessageBoxInfo box = new UIMessageBoxInfo();
			box.title = CommonData.Instance.TranslatedString(5000031);
			box.infomation = MainUIGeneral.FormatString(5001120);
			box.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(box, PagePanel, () => { });
		}
		else if(!ok)
		{
			UIMessageBoxInfo box = new UIMessageBoxInfo();
			box.title = CommonData.Instance.TranslatedString(5000031);
			box.infomation = MainUIGeneral.FormatString(5001121);
			box.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(box, contents.GetComponent<UIPanel>(), () => { });
		}
	}

    /// <summary>
    /// Rebinds existing items in place without rebuilding the scroll panel. This relies on the
    /// reloaded AllData having at least as many rows as there are items.
    /// </summary>
    void afterBuyRefresh()
    {
        for (int i = 0; i < peddlerStoreItem.Count; i++)
        {
            EnterPage(0);
            peddlerStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick.Clear();
            EventDelegate.Add(peddlerStoreItem[i].GetComponent<StoreIntegrateItemV2>().Button.onClick, OnBtnClicked);
            peddlerStoreItem[i].GetComponent<StoreIntegrateItemV2>().VIPShop = ALLData[i];
            peddlerStoreItem[i].name = "peddlerItem_" + i;
        }
    }

    void Start()
	{
		topframe = Main.Instance.topFrame;
	}

	/// <summary>
	/// Rewrites both info labels every frame so the reset cost and VIP shop value stay current.
	/// When the talk clip has finished, it returns the model to its idle motion and face.
	/// </summary>
	void Update()
	{
		if (UICamera.isDragging) //當拖曳時會置成true
		{
			isDragging = true;
		}

		if (LabelInfoTop != null && LabelInfoDown != null)
		{
			LabelInfoTop.text = string.Format(MainUIGeneral.FormatString(5000662), Main.Instance.vipShop);
			LabelInfoDown.text = string.Format(MainUIGeneral.FormatString(5000663), CommonData.Instance.MoreNumTable.GetMoreNumData(100011)[Game.PlayerData.Instance.freedomShop.ResetCount(PlayerData.FreedomShopType.VipShop) + 1]);

		}

		if (GirlAnimation != null && !GirlAnimation.isPlaying && waitMotion != string.Empty)
		{
			GirlAnimation.Play(waitMotion);
			GirlAnimation.Blend(waitFace);
		}
	}
	//===============
    void OnBtnBackPage(bool isLeft)
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			
			Main.Instance.BtnClickCD();
			
			if (isLeft)  // 離開
			{

				for (int i = 0; i < 6; i++)
				{
					StartCoroutine(DelayTweenPos(i));
				}
				TweenPosition.Begin(widgetCollector.gameObject, 0.3f, new Vector3(-1136f, 85f, 0));
				TweenPosition.Begin(aniTop.gameObject, 0.3f, new Vector3(aniTop.gameObject.transform.localPosition.x, aniTop.gameObject.transform.localPosition.y + 80, aniTop.gameObject.transform.localPosition.z));
				Invoke("LeavePage", 0.4f);
			}
		}
	}
	IEnumerator DelayTweenPos(int i)
	{
		yield return new WaitForSeconds(.1f);
	}

	bool leaveCooldown;
	
	
	#region 離開場景
	
	/// <summary>
	/// Same exit as GotoMainPage, except that the course step is advanced immediately rather than
	/// in the delayed callback.
	/// </summary>
	void LeavePage()
	{
		if (!leaveCooldown)
		{
			leaveCooldown = true;

			CourseManager.Instance.NextStepForSendMessage();
			
			TalkType  = 6004;
			BoardGirlPlay();
			
			TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 120, -5));
			TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120, -5));
			TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2 - 888) - 17, Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
			TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));
			

			CDaemon.CallAfterFrames(45, () => {
				manager.PopPagesTo(0);
				manager.PushPage("MainPage");
			});
		}
	}
	
	#endregion 離開場景
	
	/// <summary>
	/// Opens the QA info panel 600 units toward the camera (z = -600) so it draws above the
	/// contents.
	/// </summary>
	void OnQAInfoBtn()
	{ // 魔法石是啥?  //   問號斑鈕
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			GameObject infoPage = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);

			infoPage.GetComponent<PageQAInfo>().ShowInfo(507008, false);
			infoPage.transform.localPosition = Vector3.back * 600;
		}
	}

    void CoinBuy()
    {
        FakeHiding();
        manager.PushPage("StoreCoinSelectPage");
    } 



	/// <summary>
	/// Only the false side runs. It shows the same reset confirmation and cost check as the reset
	/// button in OnBarBtnClicked.
	/// </summary>
	void OnBtnPush(bool isRight)
	{
		if (!isRight)
		{
			UIMessageBox.Show(PagePanel,
				CommonData.Instance.TranslatedString(5000031),
				string.Format(MainUIGeneral.FormatString(8000004), (Game.PlayerData.Instance.freedomShop.ResetCount(PlayerData.FreedomShopType.VipShop) + 1).ToString())
				+ "\n\n"
				+ CommonData.Instance.TranslatedString(8000002)
				+ string.Format(MainUIGeneral.FormatString(8000007), CommonData.Instance.MoreNumTable.GetMoreNumData(100011)[Game.PlayerData.Instance.freedomShop.ResetCount(PlayerData.FreedomShopType.VipShop) + 1].ToString()),
				CommonData.Instance.TranslatedString(5000660),
				() =>
				{
					if (CommonData.Instance.MoreNumTable.GetMoreNumData(100011)[Game.PlayerData.Instance.freedomShop.ResetCount(PlayerData.FreedomShopType.VipShop) + 1] > Game.GameApp.Instance.SelfData.GoldCoin)
					{
                        isPeddler = true;
						UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001),
						() => { CoinBuy(); }, CommonData.Instance.TranslatedString(5000661), () => { return; });
					}
					else
					{
						OnBtnPushUrged();
					}
				}, CommonData.Instance.TranslatedString(5000661),
				() =>
				{
					return;
				});
		}
	}
	//===============

	void OnBtnPushUrged()
	{
		MessageHandler handler = Game.GameApp.Instance.MsgHandler;
		handler.Listener.OnPurchaseProduct_vipShop = webMsg =>
		{
			PurchaseProductMsg msg = (PurchaseProductMsg)webMsg;

			if (msg.ErrorCode == 0)
			{
				if (msg.m_Result == Game.PurchaseProductResult.OK)
				{
					handler.sendResponse(true);
					if (vipShopPanel)
						Destroy(vipShopPanel.gameObject);
			    
					topframe.Refresh();
					Main.Instance.RefreshVipShopTime();

					LabelInfoDown.text = string.Format(MainUIGeneral.FormatString(5000663), CommonData.Instance.MoreNumTable.GetMoreNumData(100011)[Game.PlayerData.Instance.freedomShop.ResetCount(PlayerData.FreedomShopType.VipShop) + 1]);

					SetupItems();
					SetupStoreBar();

					TalkType = 6005;
					BoardGirlPlay();
					PushUrged(0);
					GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash");
				}
				else if (msg.m_Result == Game.PurchaseProductResult.NotEnoughtCoin)
				{
					UIMessageBoxInfo box = new UIMessageBoxInfo();
					box.title = CommonData.Instance.TranslatedString(5000031);
					box.infomation = MainUIGeneral.FormatString(5001121);
					box.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(box, contents.GetComponent<UIPanel>(), () => { });
				}
				else
				{
					UIMessageBoxInfo box = new UIMessageBoxInfo();
					box.title = CommonData.Instance.TranslatedString(5000031);
					box.infomation = MainUIGeneral.FormatString(5001121);
					box.okString = CommonData.Instance.TranslatedString(5000014);
					UIMessageBox.Show(box, contents.GetComponent<UIPanel>(), () => { });
				}
			}
			else
			{
				UIMessageBoxInfo box = new UIMessageBoxInfo();
				box.title = CommonData.Instance.TranslatedString(5000031);
				box.infomation = MainUIGeneral.FormatString(5001121);
				box.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(box, contents.GetComponent<UIPanel>(), () => { });
			}

			return;
		};
		handler.PurchaseProduct(ProductType.ResetShop_Vip, 1);	//魔法石
	}

	void EnterBuyGoldPage()
	{
		FakeHiding();
		Main.Instance.HideBottomButtons(false);
		manager.PushPage("StoreCoinSelectPage");
	}

	/// <summary>
	/// Reloads the filtered rows through all_data the same way EnterPage does, then clears AllData
	/// and all_data.
	/// </summary>
	void PushUrged(int to)
	{

		int GroupID = Game.PlayerData.Instance.freedomShop.GroupID(PlayerData.FreedomShopType.VipShop);
		page = to;
		List<int> shopItems = CommonData.Instance.FreeShopTable.FreeShopData;
		
		for (int i = 0; i < shopItems.Count; i++)
		{
			if (CommonData.Instance.FreeShopTable.GetFreeShopData(shopItems[i]).Group == GroupID && CommonData.Instance.FreeShopTable.GetFreeShopData(shopItems[i]).Version >0)
			{
				all_data.Add(CommonData.Instance.FreeShopTable.GetFreeShopData(shopItems[i]));
			}
		}

		ALLData = all_data.ToArray();
		AllData = null;
		all_data.Clear();



	}

    #region 商店老闆動畫相關
	
	/// <summary>
	/// State for the board-girl model. TalkType chooses the line to play. TalkID, GroupID and
	/// TalkOrder are filled by reference from ShopTalkTable. waitMotion and waitFace are the idle
	/// clips that Update resumes.
	/// </summary>
	Animation GirlAnimation;
	int GroupID;
	float Probability;
	int Order;
	int TalkID;
	int TalkType;
	int TalkOrder;

	string Model = string.Empty;
	string Motion = string.Empty;
	string Face = string.Empty;
	string waitMotion = string.Empty;
	string waitFace = string.Empty;
	int ShopType = 6;
	
	#region 共通語音按鈕模型導入
	/// <summary>
	/// Uses ShopTalkTable row 600101 through a local TalkID, not the field, to pick the model and
	/// its first motion and face clips. The local x position is set after the world position, so y
	/// and z keep the values from that world placement. The layer is set on every child because
	/// Unity does not pass layers down.
	/// </summary>
	public void LoadBoardGirl()
	{
		int TalkID = 600101;
		Model = CommonData.Instance.ShopTalkTable.Data[TalkID].Model;//boardgirl模型
		GameObject boardgirl = NGUITools.AddChild(contents, Resources.Load("Model/" + Model) as GameObject);
		boardgirl.transform.localScale = new Vector3(950, 950, 950);
		boardgirl.transform.position = new Vector3(-0.78f,-0.94f,0.7f);
		boardgirl.transform.localPosition = new Vector3(-235, boardgirl.transform.localPosition.y, boardgirl.transform.localPosition.z);
		boardgirl.transform.localEulerAngles = new Vector3(0,145,0);
		
		boardgirl.layer = LayerMask.NameToLayer("Character");		
		foreach (var obj in boardgirl.GetComponentsInChildren<Transform>())
        {
            obj.gameObject.layer = LayerMask.NameToLayer("Character");
		}	

        GirlAnimation = boardgirl.AddComponent<Animation>();
        string[] tempList = CommonData.Instance.ShopTalkTable.Data[TalkID].Motion.Split(';');
		AddAnimationClip(tempList[0], WrapMode.Loop);
        string[] tempList2 = CommonData.Instance.ShopTalkTable.Data[TalkID].Face.Split(';');
		AddAnimationClip(tempList2[0], WrapMode.Loop);
	}
    #endregion

	
	#region -----按鈕相關------

	/// <summary>
	/// Adds the handler without clearing first. This is sound only because SetupItems calls it once
	/// per freshly created panel.
	/// </summary>
	void SetupTalkBtn()
	{
		EventDelegate.Add(TalkBtn.GetComponent<UIButton>().onClick, OnTalkClick);
	}

    public void OnTalkClick()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			
			Main.Instance.BtnClickCD();

			TalkType = 6002;
            BoardGirlPlay();

			UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.PeddlerPage, UIButtonRecordTable.buttonName.boardGirl);
		}
	}
	
	#endregion -----按鈕相關------

    /// <summary>
    /// 6001 plays on setup, 6002 on a board-girl click, 6003 after a purchase, 6004 on leaving and
    /// 6005 after a reset. Only 6002 picks a random line and keeps TalkOrder between calls. The
    /// others take a fixed line and reset TalkOrder to 0. Any other value does nothing.
    /// </summary>
    public void BoardGirlPlay()
    {
        switch (TalkType)
        {
            case 6001:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);

                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;

                break;
            case 6002:
                CommonData.Instance.ShopTalkTable.GetRandomTalk(ShopType, TalkType, ref TalkID, ref GroupID, ref TalkOrder);
                SetPlayAnimation(GroupID);

                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case 6003:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);

                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case 6004:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);

                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;
                break;
            case 6005:
                TalkOrder = 0;
                CommonData.Instance.ShopTalkTable.GetFixedTalk(ShopType, TalkType, ref TalkID, ref GroupID);
                SetPlayAnimation(GroupID);

                TalkLabel.GetComponent<UILabel>().text = CommonData.Instance.ShopTalkTipTable.Data[TalkID].Tip;                
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Motion and Face are ';'-separated lists, and each needs at least two entries. Entry 0
    /// becomes the idle clip that Update resumes. Entry 1 plays now, but only if its clip could be
    /// loaded.
    /// </summary>
    void SetPlayAnimation(int groupID)
    {
        string[] tempList = CommonData.Instance.ShopTalkTable.Data[groupID].Motion.Split(';');
        CheckClipExist(tempList);
        waitMotion = tempList[0];
        if (GirlAnimation.GetClip(tempList[1]) != null)
            GirlAnimation.Play(tempList[1]);

        string[] tempList2 = CommonData.Instance.ShopTalkTable.Data[groupID].Face.Split(';');
        CheckClipExist(tempList2);
        waitFace = tempList2[0];
        if (GirlAnimation.GetClip(tempList2[1]) != null)
            GirlAnimation.Blend(tempList2[1]);
    }

    /// <summary>
    /// Loads missing clips. The first entry loops as the idle clip; the others use the default wrap
    /// mode.
    /// </summary>
    void CheckClipExist(string[] motionList)
    {
        for (int i = 0; i < motionList.Length; i++)
        {
            if (!GirlAnimation[motionList[i]])
            {
                if (i == 0)
                    AddAnimationClip(motionList[i], WrapMode.Loop);
                else
                    AddAnimationClip(motionList[i], WrapMode.Default);
            }
        }
    }

    /// <summary>
    /// Tries Resources first and then a streaming-assets bundle. Unload(false) keeps the loaded
    /// clip while freeing the bundle. The clip is copied before wrapMode is set, so the shared
    /// asset is not changed. Empty names and already-added clips are skipped.
    /// </summary>
    void AddAnimationClip(string clipName, WrapMode wrapMode)
    {
        AnimationClip tempClip = null;

        if (!string.IsNullOrEmpty(clipName) && GirlAnimation.GetClip(clipName) == null)
        {
            tempClip = Resources.Load("animation/" + clipName) as AnimationClip;

            if (tempClip == null)
            {
                AssetBundle ab = ReadAssetFile.GetRawFromStreamingAssets(clipName);
                
                if (ab != null)
                {
                    tempClip = ab.Load(clipName) as AnimationClip;                    
                    ab.Unload(false);
                }
            }
        }

        if (tempClip != null)
        {
            //--------------------↓以動畫Data新產生一份動畫：本質上與動畫data內容相同
            tempClip = Object.Instantiate(tempClip) as AnimationClip;
            tempClip.wrapMode = wrapMode;
            GirlAnimation.AddClip(tempClip, clipName);
        }
    }

	#endregion 商店老闆動畫相關

	#region 商店link相關
	/// <summary>
	/// Registers this page with ShopManager and hides both arrow buttons when fewer than two shops
	/// are available.
	/// </summary>
	void ShopManagerSignUp()
	{
		ShopManager.Instance.ShopPageName = "VIPShopPage";
		ShopManager.Instance.GetAvailableShop();
		if (ShopManager.Instance.AvailableShopList.Count < 2)
		{
			ShopToLeftBtn.SetActive(false);
			ShopToRightBtn.SetActive(false);
		}
	}

	void SetupShopManagerBtn()
	{
		ShopManagerBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5002701);
		EventDelegate.Add(ShopManagerBtn.GetComponent<UIButton>().onClick, OnShopManagerClick);
		EventDelegate.Add(ShopToLeftBtn.GetComponent<UIButton>().onClick, OnShopToLeftClick);
		EventDelegate.Add(ShopToRightBtn.GetComponent<UIButton>().onClick, OnShopToRightClick);
	}

	/// <summary>
	/// Sets every child of the shop list to the Default layer, since Unity does not pass layers
	/// down.
	/// </summary>
	void OnShopManagerClick()
	{
		GameObject shopListPage = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ShopList") as GameObject);
		shopListPage.transform.localPosition = Vector3.back * 50;

		shopListPage.layer = LayerMask.NameToLayer("Default");
		foreach (var obj in shopListPage.GetComponentsInChildren<Transform>())
			obj.gameObject.layer = LayerMask.NameToLayer("Default");

		shopListPage.GetComponent<ShopList>().init();		
	}

	void OnShopToLeftClick()
	{
        ShopManager.Instance.GotoShopPage_Prev();
	}

	void OnShopToRightClick()
	{
        ShopManager.Instance.GotoShopPage_Next();
    }




	#endregion 商店link相關

	#region stackComponent

	/// <summary>
	/// Destroys the contents at once but keeps the panel. Because contents become null, the next
	/// SetupUIWidgets call rebuilds them.
	/// </summary>
	void FakeHiding()
	{
		Object.DestroyImmediate(contents);
		CleanPart();
	}

	void CleanPart() // "clean for fake hiding" only
	{
		contents = null;
	}

	void CleanUp()
	{
		CleanPart();
		panel = null;
	}

    /// <summary>
    /// Drops both references when the component is destroyed, then lets MRelease clear this
    /// object's references.
    /// </summary>
    void OnDestroy()
	{
		CleanUp();
		MRelease.ClearAllObjectPoint(this);
	}

	#endregion

}
