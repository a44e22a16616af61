/*
 * Shows one card in the expedition group list with its fragment progress and remaining HP, and
 * handles taps on it. ShowCardData fills the card button, fragment label, slider and HP bar, and
 * it turns off dragging when HP is zero. Tapping a normal card opens its info page. Tapping a
 * fragment either offers a summon (CallMessage, then CallCard, FragmentSummon, the reveal
 * animation and SetupMain) or opens the drop guide. When silver runs short, the buy-coin dialog
 * runs through EnterStoreBuyMoneyPage and both CheckBuy overloads, and a successful purchase
 * refreshes the open summon dialog. OnPress stores showCard as the page's UseCard for the drag
 * handler.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;


public class ExpeditionGroupCardButton : MonoBehaviour {
	
	public GameObject CardButton;
	public UILabel totleScrap;
	public UISlider ScrapEXP;
	public UISlider HPBar;
	public UILabel HPPrecentage;
	
	public GameObject Parent;
	public GameObject Panel;
	public ExpeditionContingentPage contingentPage;
	public Card showCard;
	
	GameObject cardObj;
	/// <summary>
	/// Holds the summon dialog opened in OnMartialBtnClick; CallCard and the purchase reply use it
	/// later.
	/// </summary>
	GameObject callMassage;
	private int NeedFragment;
    private int HaveFragment;
	
	bool isCarDrag = false;
	
	public void ShowCardData(Card card)
	{
		// Routes a click on this object to its own OnMartialBtnClick.
		MainUIGeneral.AddUIButtonMessage(gameObject, gameObject, "OnMartialBtnClick", UIButtonMessage.Trigger.OnClick);
		showCard = card;
		CardButton cardButton = CardButton.GetComponent<CardButton>();
		CardButton.Property cbProperty = new CardButton.Property();
		cbProperty.card = card;
		cbProperty.enableState = CardEnable.Normal;
		cbProperty.isUsing = false;
		cbProperty.sortType = SortType.Rank;
		cbProperty.isLockShow = false;
		cardButton.ShowCardButton(cbProperty,false);
		cardButton.EnableSurpassPoint(false);
		// A normal card needs the fragments for surpassing to Star + 1, counted in the fragment
		// type from its surpass data. A fragment item needs the fragments for summoning the card
		// it becomes, at that card's default star.
		if (card.Info.Type != CardType.Fragment) 
		{
			NeedFragment = CommonData.Instance.GameSettings.SurpassFragment(card.Star + 1);
			HaveFragment = Game.GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];
        } 
		else 
		{
            NeedFragment = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID), false).Star);
            HaveFragment = Game.GameApp.Instance.SelfData.fragment[card.Info.ID];
			
        }
		totleScrap.text = string.Format("{0}/{1}", HaveFragment, NeedFragment);
		// The float cast avoids integer division: 30 held of 50 needed gives 0.6 rather than 0.
		ScrapEXP.sliderValue = HaveFragment / (float) NeedFragment;
		
		// At or above the wake-up star limit the label shows MAX and the slider divides by 999
		// instead.
		if (card.Star >= Game.GameApp.Instance.SelfData.WakeupStarLimit)
		{
			totleScrap.text = string.Format("{0}/{1}", HaveFragment, "MAX");
			ScrapEXP.sliderValue = (float)HaveFragment / 999;
		}
		
		//HP bar
		if(PvpRankBattle.ExpeditionStates().ContainsKey(card.ID))
		{
			// The HP ratio is the stored state value divided by the card's full Hp from
			// GetCardPower; for example, 450 of 600 gives 0.75 and "75%". Cards with no stored
			// state show full HP.
			float hp = PvpRankBattle.ExpeditionStates()[card.ID].State / (float)FightingFormula.GetCardPower(card, new List<Card>(){card}, GameApp.Instance.SelfData.MilitarySaintLevel, true).Hp;;
			
			HPBar.value = hp;
			// The cast truncates, so 0.756 shows "75%".
			HPPrecentage.text = ((int)(hp*100)).ToString() + "%" ;
		}
		else
		{
			HPBar.value = 1;
			HPPrecentage.text = "100%";
		}
		// A card with no HP left cannot be dragged into a slot.
		if(HPBar.value == 0)
		{
			gameObject.GetComponent<ExpeditionDragRoleBtn>().enabled = false;
		}
	}
	/// <summary>
	/// 點擊開啟武將資訊
	/// </summary>
	void OnMartialBtnClick()
	{
		if(!isCarDrag)
		{
			if (showCard.Info.Type != CardType.Fragment) 
			{
				// Swaps the model camera for the info model camera before pushing the info page.
				Main.Instance.topFrame.modelCamera.enabled = false;				
				Main.Instance.topFrame.infomodelcamera.enabled = true;
				var page = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
				// The page's general list is passed so the info page can move through it.
				page.SetCardList(contingentPage.GetGeneralList());
				if(showCard.Info.Type == CardType.Fragment)
				{
					showCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID), false);
				}
				page.DisplayCardInfo(showCard, true, true, null);
				
				contingentPage.FakeHiding();
				
			} 
			else 
			{
				
				// For a fragment, the held count is compared with the summon requirement, computed
				// the same way as in ShowCardData.
				int NeedFragment2 = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID), false).Star);
				int HaveFragment2 = Game.GameApp.Instance.SelfData.fragment[showCard.InfoID];
				if(HaveFragment2 >= NeedFragment2)
				{
					Debug.Log("Call");
					var NewCard = new Card();
					NewCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID), false);
					SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(NewCard.InfoID);
					// The summon dialog is added under Parent. Its cost is the surpass cost times
					// the new card's default star (500 at 3 stars gives 1500), and confirming
					// calls CallCard.
					callMassage = NGUITools.AddChild(Parent, Resources.Load("UILocal/Prefabs/CallMessage") as GameObject);
					callMassage.GetComponent<CallMessage>().ShowCallCard(NewCard, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5000727), surpassData.m_Cost * NewCard.Star, CallCard);
					callMassage.transform.localPosition = new Vector3(0,0,-600);
					callMassage.GetComponent<BoxCollider>().enabled = true;
				}
				else
				{
					Debug.Log("DropPage");
					// IsClickBtn works as a shared guard that is set here while BtnClickCD starts,
					// so a second tap before it is cleared opens nothing.
					if(!Game.GameApp.Instance.SelfData.IsClickBtn)
					{
						Game.GameApp.Instance.SelfData.IsClickBtn = true;
						Main.Instance.BtnClickCD();
						contingentPage.FakeHiding();
						var courseMessage = Main.Instance.PageManager.PushPage("DropGuidePage");
						var NowCard = MainUIGeneral.GenerateDefaultCard(showCard.InfoID, false);
						courseMessage.GetComponent<DropGuidePage>().cardShowInfo = NowCard;
						courseMessage.GetComponent<DropGuidePage>().NowCard = showCard;
					}
					
				}									
			}
			
		}
		
	}
	/// <summary>
	/// Recomputes the cost the dialog showed. If silver is short, it closes the dialog and offers
	/// the coin purchase (EnterStoreBuyMoneyPage) or cancel (LeaveBuyMoney); otherwise it sends the
	/// summon request.
	/// </summary>
	void CallCard()
	{
		var NewCard = new Card();
		NewCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID), false);
		SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(NewCard.InfoID);
		if(GameApp.Instance.SelfData.SilverCoin < surpassData.m_Cost * NewCard.Star)
		{
			Destroy(callMassage);
			UIMessageBox.Show(Parent.GetComponent<UIPanel>(), 5020008, 5020037, 5000608, EnterStoreBuyMoneyPage, 5000661, LeaveBuyMoney);
			return;
		}	
		// On success the dialog closes, the cameras swap, and the reveal waits one frame. User
		// info and the surpass and rank-up indicators refresh whether or not the request
		// succeeded.
		MessageHandler.FragmentSummon(showCard.InfoID, delegate(bool ok, string msg, Card card){
			if(ok)
			{
				Destroy(callMassage);
				contingentPage.FakeHiding();
				Main.Instance.topFrame.modelCamera.enabled = false;
				CDaemon.CallAfterOneFrame(delegate {
					Main.Instance.topFrame.namecamera.enabled = true;				
					Main.Instance.topFrame.infomodelcamera.enabled = true;
					CourseManager.Instance.NextStepForSendMessage();
					SetupAnimation_1(card);
				});
			}
			Main.Instance.RefreshUserInfo();
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.RankUp);
		});
	}
	/// <summary>
	/// Shows the summoned card with the MultiGacha display on Panel; a screen tap ends it through
	/// OnAnimationFinish_1.
	/// </summary>
	private void SetupAnimation_1(Card surpass)
    {
		CardTextureDisplay.Properties properties = new CardTextureDisplay.Properties()
        { 
			card = new Card[] { surpass }, 
			OnScreenClick = OnAnimationFinish_1, 
			type = CardTextureDisplay.DisplayType.MultiGacha
		};
		
        CardTextureDisplay.Show(Panel, new Vector3(0, 0, -49), properties);
    }
    private void OnAnimationFinish_1(UIPageAnimation page)
    {
		// Restores the cameras swapped for the summon and rebuilds the contingent page.
		Main.Instance.topFrame.infomodelcamera.enabled = false;
		Main.Instance.topFrame.modelCamera.enabled = true;
        contingentPage.SetupMain();
    }
	/// <summary>
	/// Cancel handler of the low-silver box; turns both cameras back on.
	/// </summary>
	public void LeaveBuyMoney()
	{
		Main.Instance.topFrame.modelCamera.enabled = true ;
		Main.Instance.topFrame.namecamera.enabled = true ;
	}
	public void EnterStoreBuyMoneyPage()
    {
        // Builds the buy-coin offer from the shop entry named by MainpageBuyCoin. A is the coin
        // amount and Max is the VIP daily cap. B is the next price, read at index buyTimes + 1 of
        // the MoreNum table, or 0 when there is none; after 2 purchases, entry 3 is read.
        var NormalShop = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
        var buyTimes = PlayerData.Instance.dailyPurchaseCount[NormalShop.ID];
        int Max = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;
        int A = NormalShop.Amount;
        int B = 0;
        if(CommonData.Instance.MoreNumTable.GetMoreNumData(NormalShop.Price) != null)
        {
            B = CommonData.Instance.MoreNumTable.GetMoreNumData(NormalShop.Price)[buyTimes + 1];
        }
            UIMessageBox.Show(Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(8000028), B, A, buyTimes + "/" + Max), CommonData.Instance.TranslatedString(5000660),  ()=>{CheckBuy(NormalShop.ID);}, CommonData.Instance.TranslatedString(5000661),  ()=>{Main.Instance.topFrame.modelCamera.enabled = true ;Main.Instance.topFrame.namecamera.enabled = true ;});
    }
    /// <summary>
    /// Checks in order: gold for the next price, then the daily VIP cap, and only then sends the
    /// purchase, whose reply goes to the overload below.
    /// </summary>
    private void CheckBuy(int id)
    {
        var NormalShop = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
        var buyTimes = PlayerData.Instance.dailyPurchaseCount[NormalShop.ID];
        if(CommonData.Instance.MoreNumTable.GetMoreNumData(NormalShop.Price) != null && GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(NormalShop.Price)[buyTimes + 1])
        {
            UIMessageBox.Show(Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), 
	            ()=>{
				contingentPage.FakeHiding();
				 Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
				 
				 }, CommonData.Instance.TranslatedString(5000661),  ()=>{});
        }
        else if(buyTimes >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            // If a next VIP level exists, the store is offered; otherwise a notice with a single
            // OK is shown.
            VipEntry vip = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
            if (vip != null)
            {
                UIMessageBox.Show(Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(8000029), CommonData.Instance.TranslatedString(8000023), 
	                ()=>{
						contingentPage.FakeHiding();
						 Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
					 }, CommonData.Instance.TranslatedString(5000661),  ()=>{});
            }
            else if (vip == null) 
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5000686);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, Parent.GetComponent<UIPanel>(), new System.Action[] { null });
            }
            
        }
        else
        {
            var handler = GameApp.Instance.MsgHandler;
            handler.Purchase(Shop.Normal, NormalShop.ID, CheckBuy);
        }
    }
    /// <summary>
    /// Refreshes the top frame first, then reports the result; on success the open summon dialog
    /// re-checks money against the new coin total.
    /// </summary>
    private void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
    {
        Main.Instance.topFrame.Refresh();
        if (ok)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5001120);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, Parent.GetComponent<UIPanel>(), new System.Action[] { null });
			
			callMassage.gameObject.GetComponent<CallMessage>().CheckMoney();
        }
        else if (!ok)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5001121);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, Parent.GetComponent<UIPanel>(), new System.Action[] { null });
        }
    }
	void OnPress(bool isPress)
	{
		// Runs on press, before any drag begins, so ExpeditionDragRoleBtn reads this card as
		// UseCard on release.
		if(contingentPage != null && showCard != null)
		{
			contingentPage.UseCard = showCard;
		}
 	}
	void OnDrag(Vector2 delta)
	{
	}
	void CreateCard(Card card)
	{
		// Spawns a CardButton prefab under Parent at the last touch, shifted so the screen centre
		// is the origin; a touch at (600,400) on a 1200×800 screen gives (0,0).
		cardObj = NGUITools.AddChild(Parent, Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
		
		CardButton cardButton = cardObj.GetComponent<CardButton>();
		CardButton.Property cbProperty = new CardButton.Property();
		cbProperty.card = card;
		cbProperty.enableState = CardEnable.Normal;
		cbProperty.isUsing = false;
		cbProperty.sortType = SortType.Rank;
		cbProperty.isLockShow = false;
		cardButton.ShowCardButton(cbProperty,false);
		cardButton.EnableSurpassPoint(false);
		
		cardObj.transform.localPosition = new Vector3(UICamera.lastTouchPosition.x - Main.Instance.GetGameeScreenSize().x/2,UICamera.lastTouchPosition.y - Main.Instance.GetGameeScreenSize().y/2,0);
		
	}
	void DestroyCard()
	{
	}
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
