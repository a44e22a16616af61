/*
 * Shows one card or fragment slot on the lineup page and handles clicks on it. ShowCardData fills
 * in the CardButton child and turns dragging on or off depending on whether the card is valid. A
 * click on a full card passes it to the page. A click on a fragment either opens a summon popup,
 * when enough fragments are owned, or opens the drop guide page. The summon path checks silver
 * coin, can chain into buying silver with gold coin, then plays a reveal animation and rebuilds
 * the page. Cameras on the top frame are switched off and on along these paths so models stay
 * hidden behind popups.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class STBGroupCardButton : MonoBehaviour {

	public GameObject CardButton;
	public UILabel totleScrap; //累积经验
	public UISlider ScrapEXP;  //累积条
	public UISlider HPBar; //生命条
	public UILabel HPPrecentage;  //生命条百分比
	public GameObject Parent;
	public GameObject Panel;
	public STBContingentPage contingentPage;
	/// <summary>
	/// Set by CreateCard.
	/// </summary>
	private GameObject cardObj;
	/// <summary>
	/// The summon popup opened by OnMartialBtnClick. CallCard destroys it, and CheckBuy refreshes
	/// its money display if it is still open.
	/// </summary>
	private GameObject callMassage;
	public Game.Card showCard;
	private int NeedFragment;
	private int HaveFragment;
	private bool isCarDrag = false;
	//卡牌按钮预制体
	public GameObject CardButtonPref;

	/// <summary>
	/// Registers the click handler on every call. The CardButton child is created from
	/// CardButtonPref only the first time, when none is assigned yet.
	/// </summary>
	public void ShowCardData (Game.Card card)
	{
		
		MainUIGeneral.AddUIButtonMessage(this.gameObject, this.gameObject, "OnMartialBtnClick", UIButtonMessage.Trigger.OnClick);
		showCard = card;
		if(CardButton == null && CardButtonPref != null){
			GameObject go = NGUITools.AddChild(this.gameObject,CardButtonPref);
			CardButton = go;
		}

		CardButton cardButton = CardButton.GetComponent<CardButton> ();
		CardButton.Property cardProperty = new CardButton.Property ();
		cardProperty.card = card;
		cardProperty.enableState = CardEnable.Normal;
		cardProperty.isUsing = false;
		cardProperty.sortType = SortType.Rank;
		cardProperty.isLockShow = false;
		// A card with no valid ID is shown greyed out and cannot be dragged.
		bool isLive = CheckCardLife();
		if (isLive)
		{
			STBDragRoleBtn dragBtn = this.gameObject.GetComponent<STBDragRoleBtn>();
			if (dragBtn != null)
				dragBtn.enabled = true;
			cardButton.ShowCardButton (cardProperty);
		}
		else
		{
			this.gameObject.GetComponent<STBDragRoleBtn>().enabled = false;
			cardButton.ShowDeadCardButton(cardProperty);
		}
		cardButton.EnableSurpassPoint (false);
		//当前累积条
		ScrapEXP.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns false when showCard is null, as it is for a fragment-add slot, or when its ID is
	/// empty or "-1"; otherwise it returns true.
	/// </summary>
	private bool CheckCardLife ()
	{
		bool isLive = false;
		
		//添加碎片来的时候data为null，判定是添加的话就不进入这个判断
		if (showCard != null)
		{
			if(showCard.ID == string.Empty || showCard.ID == "-1")
			{
				Debug.Log("card id error");
				isLive = false;
			}else
			{
				isLive = true;
			}
		}else 
		{	
			isLive = false;
		}
		return isLive;
	}

	/// <summary>
	/// Full cards are passed to contingentPage. For a fragment, the fragment count is compared with
	/// the count needed to summon the card it converts into.
	/// </summary>
	private void OnMartialBtnClick ()
	{
		if(!isCarDrag && showCard != null){
			if(showCard.Info.Type != Game.CardType.Fragment)
			{
				if(contingentPage != null)
				{
					contingentPage.OnCardBtnClick (showCard);
				}
				
			}else
			{
				// The needed count depends on the star level of the default card generated from
				// the fragment's target card.
				int need = CommonData.Instance.GameSettings.SummonFragment (MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard (showCard.Info.ID)).Star);
				int have = GameApp.Instance.SelfData.fragment [showCard.InfoID];
				// When have equals need, the popup is offered. When it is one short, the drop
				// guide opens instead.
				if(have >= need)
				{
					Debug.Log("Call");
					Game.Card surpass = new Game.Card ();
					surpass = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard (showCard.Info.ID));
					SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData (surpass.InfoID);
					//刷出弹窗
					callMassage = NGUITools.AddChild(Parent,Resources.Load ("UILocal/Prefabs/CallMessage") as GameObject);
					// The displayed cost is m_Cost times star; for example, m_Cost 100 on a 3-star
					// card shows 300. Confirming calls CallCard.
					callMassage.GetComponent<CallMessage>().ShowCallCard (surpass,CommonData.Instance.TranslatedString(5000031),CommonData.Instance.TranslatedString (5000727),surpassData.m_Cost * surpass.Star, delegate(){CallCard();});
					// The -600 z offset puts the popup in front of the page, and its collider is
					// enabled so it can take input.
					callMassage.transform.localPosition = new Vector3(0,0,-600);
					callMassage.GetComponent<BoxCollider>().enabled = true;
				}else
				{
					Debug.Log("DropPage");
					//拖到掉落界面
					if(!GameApp.Instance.SelfData.IsClickBtn){
						GameApp.Instance.SelfData.IsClickBtn = true;
						Main.Instance.BtnClickCD ();
						contingentPage.FakeHiding ();
						UIPageManager.UIPage page = Main.Instance.PageManager.PushPage ("DropGuidePage");
						Game.Card card = MainUIGeneral.GenerateDefaultCard(showCard.InfoID);
						page.GetComponent<DropGuidePage>().cardShowInfo = card;
						page.GetComponent<DropGuidePage>().NowCard = showCard;
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the target card and cost from the fragment, the same way the click handler does, so
	/// the silver check uses the same price the popup showed.
	/// </summary>
	private void CallCard()
	{
		Game.Card surpass = new Game.Card ();
		surpass = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard (showCard.Info.ID));
		SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData (surpass.InfoID);	
		
		//银币不足，跳出
		if(GameApp.Instance.SelfData.SilverCoin<surpassData.m_Cost * surpass.Star)
		{
			Destroy( callMassage);
			// Closes the summon popup and offers a silver purchase (EnterStoreBuyMoneyPage) or a
			// cancel that restores the cameras (LeaveBuyMoney).
			UIMessageBox.Show (Parent.GetComponent<UIPanel>(), 5020008, 5020037, 5000608, new System.Action(EnterStoreBuyMoneyPage), 5000661, new System.Action(LeaveBuyMoney));
			return;
		}
		
		// The callback's third argument is the summoned card, which is passed to the reveal
		// animation.
		MessageHandler.FragmentSummon(showCard.InfoID,(ok,s,c)=>{
			if(ok)
			{	
				Destroy( callMassage);
				contingentPage.FakeHiding();
				Main.Instance.topFrame.modelCamera.enabled = false;
				// The reveal cameras are turned back on one frame after the model camera is turned
				// off, and the tutorial step and animation follow at that point.
				CDaemon.CallAfterOneFrame(()=>{
					Main.Instance.topFrame.namecamera.enabled = true;
					Main.Instance.topFrame.infomodelcamera.enabled = true;
					CourseManager.Instance.NextStepForSendMessage();
					this.SetupAnimation_1(c);
				});

			} 
			// The user info and the Surpass and RankUp states are refreshed whether or not the
			// summon succeeded.
			Main.Instance.RefreshUserInfo();

			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);

			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.RankUp);

		});
	}
	/// <summary>
	/// Shows the single summoned card with the MultiGacha display. A screen click then calls
	/// OnAnimationFinish_1, which restores the model camera and rebuilds the page through
	/// SetupMain.
	/// </summary>
	private void SetupAnimation_1(Game.Card surpass)
	{
		CardTextureDisplay.Properties prop = new CardTextureDisplay.Properties ();
		prop.card = new Game.Card[] { surpass };
		prop.OnScreenClick = this.OnAnimationFinish_1;
		prop.type = CardTextureDisplay.DisplayType.MultiGacha;
		CardTextureDisplay.Show (Panel, new Vector3 (0, 0, -49), prop);
	}
	// 动画播放完毕
	private void OnAnimationFinish_1 (UIPageAnimation page)
	{
		Main.Instance.topFrame.infomodelcamera.enabled = false;
		Main.Instance.topFrame.modelCamera.enabled = true;
		contingentPage.SetupMain();
	}
	
	public void LeaveBuyMoney()
	{
		Main.Instance.topFrame.modelCamera.enabled = true;
		Main.Instance.topFrame.namecamera.enabled = true;
	}
	/// <summary>
	/// The price comes from the MoreNum row at index dailyPurchaseCount+1, the price of the next
	/// purchase. After 2 buys today, index 3 is read. If there is no row, the dialog shows a price
	/// of 0.
	/// </summary>
	public void EnterStoreBuyMoneyPage()
	{
		NormalShop normalShopData =  CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
		int dailyPurchaseCount = PlayerData.Instance.dailyPurchaseCount[normalShopData.ID];//今日已购次数
		int maxDailyPurchaseCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;//今日最大购买次数
		int dailyAmount = normalShopData.Amount;//基础金币奖励

		int dailyShopMoney = 0;
		if(CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)!=null)
			dailyShopMoney = CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)[dailyPurchaseCount+1];//购买之前单笔消费需要钻石数量
		UIMessageBox.Show (Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(8000028),dailyShopMoney,dailyAmount,dailyPurchaseCount+"/"+maxDailyPurchaseCount), 
		                     CommonData.Instance.TranslatedString(5000660),() =>{CheckBuy(normalShopData.ID);},
		                     CommonData.Instance.TranslatedString(5000661),() =>{Main.Instance.topFrame.modelCamera.enabled = true;Main.Instance.topFrame.namecamera.enabled = true;});
	}

	/// <summary>
	/// Checks run in order: not enough gold coin for the next price offers the store; reaching the
	/// VIP daily cap offers the store if a next VIP level exists, otherwise shows a notice; only
	/// when both pass is the purchase sent.
	/// </summary>
	private void CheckBuy(int id)
	{
		NormalShop normalShopData =  CommonData.Instance.NormalShopTable.GetNormalShopData(id);
		int dailyPurchaseCount = PlayerData.Instance.dailyPurchaseCount[normalShopData.ID];//今日已购次数
		
		if(GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)[dailyPurchaseCount+1])//钻石不足
		{
			UIMessageBox.Show (Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), 
			                     ()=>{contingentPage.FakeHiding();Main.Instance.PageManager.PushPage("StoreCoinSelectPage");},
			                     CommonData.Instance.TranslatedString(5000661), ()=>{});
		}
		else if(dailyPurchaseCount >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
		{
			VipEntry nextvipconfigdata = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel+1];
			if(nextvipconfigdata != null){//可以提升vip
				UIMessageBox.Show (Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(8000029), CommonData.Instance.TranslatedString(8000023), 
				                     ()=>{contingentPage.FakeHiding();Main.Instance.PageManager.PushPage("StoreCoinSelectPage");},
				                   	 CommonData.Instance.TranslatedString(5000661), ()=>{});
			}
			else if(nextvipconfigdata == null){
				UIMessageBoxInfo info = new UIMessageBoxInfo();
				info.title = CommonData.Instance.TranslatedString(5000031);
				info.infomation = CommonData.Instance.TranslatedString(5000686);
				info.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show (info, Parent.GetComponent<UIPanel>(), (System.Action)null);
			}
			
		}
		else{
			MessageHandler msg = Game.GameApp.Instance.MsgHandler;
			// The server reply goes to the CheckBuy overload below.
			msg.Purchase (Game.Shop.Normal, normalShopData.ID, CheckBuy);
		}
	}
	
	

	private void CheckBuy(bool ok, CJsonValue json, List<Game.Card> cards)
	{	
		// The top frame is refreshed before any dialog, so balances are up to date after both
		// success and failure.
		Main.Instance.topFrame.Refresh ();

		if(ok)
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5000031);
			info.infomation = MainUIGeneral.FormatString (5001120);
			info.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(info,Parent.GetComponent<UIPanel>(), (System.Action)null);
			if(callMassage != null)
				callMassage.gameObject.GetComponent<CallMessage>().CheckMoney();   
		}
		else if(!ok){
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5000031);
			info.infomation = MainUIGeneral.FormatString (5001121);
			info.okString = CommonData.Instance.TranslatedString(5000014);
			UIMessageBox.Show(info,Parent.GetComponent<UIPanel>(), (System.Action)null);
		}
	}

	/// <summary>
	/// Every press, including the one that starts a drag, records this card as the page's UseCard.
	/// STBDragRoleBtn writes that card into a team slot on drop. Fragment-add slots have a null
	/// card and leave UseCard unchanged.
	/// </summary>
	void OnPress (bool isPress)
	{
		if(contingentPage != null){
			//当前点击碎片框的时候card为空
			if(showCard != null)
			{
				contingentPage.UseCard = showCard;
			}
		}
	}

	void OnDrag (Vector2 delta)
	{
	}

	void CreateCard(Game.Card card)
	{
		//创建对象
		cardObj = NGUITools.AddChild(Parent,Resources.Load ("UILocal/Prefabs/CardButton") as GameObject);
		CardButton cardButton = cardObj.GetComponent<CardButton> ();
		CardButton.Property cardProperty = new CardButton.Property ();
		cardProperty.card = card;
		cardProperty.enableState = CardEnable.Normal;
		cardProperty.isUsing = false;
		cardProperty.sortType = SortType.Rank;
		cardProperty.isLockShow = false;
		cardButton.ShowCardButton (cardProperty);
		cardButton.EnableSurpassPoint (false);
		// Converts the last touch from screen pixels to coordinates centred on the screen. A touch
		// at (800, 300) on a 1280x720 screen gives (160, -60).
		cardObj.transform.localPosition = new Vector3(UICamera.lastTouchPosition.x - Main.Instance.GetGameeScreenSize().x/2f,
		                                              UICamera.lastTouchPosition.y - Main.Instance.GetGameeScreenSize().y/2f,0);
		
	}
	void DestroyCard()
	{
	}
	void Start () {
	
	}
	void Update () {
	
	}
}
