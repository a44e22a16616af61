/*
 * Shows one card in the gem page list with its fragment count, a progress bar, and a check mark
 * when awakening or rank-up is possible. ShowCardData fills the CardButton, works out needed and
 * owned fragments, and calls ShowCheckPoint. A click on an ordinary card opens the card info page.
 * A fragment card either offers a summon dialog or opens the drop guide page. The summon dialog
 * leads to CallCard, then the server's FragmentSummon, then the reveal animation, then SetupMain.
 * Too little silver leads to the coin purchase flow of EnterStoreBuyMoneyPage, CheckBuy(id) and
 * the Purchase callback. OnPress stores the card in newGemPage.PickCard for GemDragRoleBtn to use
 * on drop.
 */
#define __ENABLE_PLATFORM_APPSTORE__
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GemGroupCardButton : MonoBehaviour {
	//透過Prefab建立卡片元件
	public GameObject CardButton;

	//碎片文字 ; EXP條
	public UILabel totleScrap;
	public UISlider ScrapEXP;
	//外部元件
	public GameObject Parent;
	public GameObject Panel;

	public NewGemPage newGemPage;


	public Game.Card showCard;
	
	//秀卡片元件
	GameObject cardObj;

	GameObject callMassage;

	//所需碎片;已有碎片
	int NeedFragment = 0;
	int HaveFragment = 0;

	public UISprite Check;

	/// <summary>
	/// Only read in OnMartialBtnClick, where a true value stops the click after the click cooldown
	/// has started.
	/// </summary>
	bool isCarDrag = false;
	bool isSurpass;
	bool isRankUp;
	//根據得知的卡片。生成卡片
	public void ShowCardData(Game.Card card)
	{
		// showCard is kept for OnPress, the click handlers and GemDragRoleBtn, which reads it when
		// a drag starts.
		showCard = card;
		CardButton SetCardButton = CardButton.GetComponent<CardButton> ();
		CardButton.Property SetCardButtonProperty = new CardButton.Property ();
		SetCardButtonProperty.card = card;
		SetCardButtonProperty.enableState = CardEnable.Normal;
		SetCardButtonProperty.isUsing = false;
		SetCardButtonProperty.sortType = SortType.Rank;
		SetCardButtonProperty.isLockShow = false;
		SetCardButton.ShowCardButton (SetCardButtonProperty, true);
		SetCardButton.EnableSurpassPoint (false);
		
		// Non-fragment cards need enough fragments to gain one star and count the fragment linked
		// through SurpassDataTable; fragment cards need enough to summon the card they turn into,
		// at that default card's star, and count themselves.
		if(card.Info.Type!=Game.CardType.Fragment)
		{
			NeedFragment =CommonData.Instance.GameSettings.SurpassFragment(card.Star+1);
			HaveFragment =Game.GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];
		}
		else
		{
			NeedFragment =CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID),false).Star);
			HaveFragment =Game.GameApp.Instance.SelfData.fragment[card.Info.ID];
		}
		totleScrap.text = string.Format ("{0}/{1}", HaveFragment, NeedFragment);
		// The float cast avoids integer division: 30 owned of 50 needed gives 0.6.
		ScrapEXP.sliderValue = HaveFragment / (float)NeedFragment ;
		// At or above WakeupStarLimit the label reads MAX and the bar is scaled against 999, so
		// 333 fragments fill about a third.
		if(card.Star>=Game.GameApp.Instance.SelfData.WakeupStarLimit)
		{
			totleScrap.text = string.Format ("{0}/{1}", HaveFragment, "MAX");
			ScrapEXP.sliderValue = HaveFragment / (float)999;
		}
		ShowCheckPoint(card);
		
	}
	
	//當開啟用武科
	void OnMartialBtnClick()
	{
        // The shared IsClickBtn flag makes this handler ignore clicks while it is set; it is
        // raised before Main.Instance.BtnClickCD is called.
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            // During a tutorial step only special events 3, 21, 22 and 23 let the click through;
            // any other step returns with the click flag already raised.
            if (CourseManager.Step != string.Empty)
            {
                if (CourseManager.Instance.stepData.m_specialEvent != 3 && CourseManager.Instance.stepData.m_specialEvent != 21 && CourseManager.Instance.stepData.m_specialEvent != 22 && CourseManager.Instance.stepData.m_specialEvent != 23)
                {
                    return;
                }
            }

            if(isCarDrag==false)
            {
                // Saves the list's scroll position on the page before navigating away.
                newGemPage.scrollBarValue = newGemPage.martialScrollPanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value;
                CourseManager.Instance.NextStepForSendMessage();

                // Ordinary cards open the card info page with the page's general list, after
                // swapping the model camera for the info-model camera and hiding the gem page.
                if (showCard.Info.Type != Game.CardType.Fragment)
                {
                    Main.Instance.topFrame.modelCamera.enabled = false;
                    Main.Instance.topFrame.infomodelcamera.enabled = true;
                    UICardInfoPage page = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
                    page.SetCardList(newGemPage.GetGeneralList());
                    if (showCard.Info.Type == Game.CardType.Fragment)
                    {
                        showCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID), false);
                    }
                    page.DisplayCardInfo(showCard);
                    newGemPage.FakeHiding();
                }
                else
                {

                    // Fragment cards recompute the summon requirement as ShowCardData does; owning
                    // at least that many, such as 80 of 80, offers a summon, otherwise the drop
                    // guide page opens.
                    int _needFragment = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID), false).Star);
                    int _haveFragment = Game.GameApp.Instance.SelfData.fragment[showCard.InfoID];
                    if (_haveFragment >= _needFragment) //既有碎片可以召喚
                    {
                        Debug.Log("Call");
                        Game.Card transCard = new Game.Card();
                        transCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID), false);
                        Game.SurpassData _surpassdata = CommonData.Instance.SurpassDataTable.GetSurpassData(transCard.InfoID);
                        callMassage = NGUITools.AddChild(Parent, Resources.Load("UILocal/Prefabs/CallMessage") as GameObject);
                        // The cost shown is the surpass data's m_Cost times the default card's
                        // star, e.g. 1000 and star 3 give 3000; confirming calls CallCard.
                        callMassage.GetComponent<CallMessage>().ShowCallCard(transCard, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5000727), _surpassdata.m_Cost * transCard.Star, CallCard);
                        // A z of -600 puts the dialog in front of the list, and its BoxCollider is
                        // enabled so it receives touches.
                        callMassage.transform.localPosition = new Vector3(0.0f, 0.0f, -600);
                        callMassage.GetComponent<BoxCollider>().enabled = true;
                    }
                    else//沒有碎片直接轉跳自由行走頁
                    {
                        Debug.Log("DropPage");
                        // The drop guide page gets a default card built from the fragment's own
                        // InfoID, the fragment card itself and the page's contents object; anitop
                        // is destroyed before the cameras are turned off.
                        UIPageManager.UIPage SetupDropGuidePage = Main.Instance.PageManager.PushPage("DropGuidePage");
                        Destroy(newGemPage.anitop);
                        Game.Card transCard = MainUIGeneral.GenerateDefaultCard(showCard.InfoID, false);
                        SetupDropGuidePage.GetComponent<DropGuidePage>().cardShowInfo = transCard;
                        SetupDropGuidePage.GetComponent<DropGuidePage>().NowCard = showCard;
                        SetupDropGuidePage.GetComponent<DropGuidePage>().contingenObj = newGemPage.contents;
                        Main.Instance.topFrame.modelCamera.enabled = false;
                        Main.Instance.topFrame.namecamera.enabled = false;
                    }
                }
            }
        }
	}
	#region 關於召喚
	/// <summary>
	/// Recomputes the summon cost the same way the dialog did; with too little silver it closes the
	/// dialog and offers to buy coins, otherwise it asks the server to summon.
	/// </summary>
	void CallCard()
	{
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            Game.Card transCard = new Game.Card();
            transCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID), false);
            Game.SurpassData _surpassdata = CommonData.Instance.SurpassDataTable.GetSurpassData(transCard.InfoID);
            if (Game.GameApp.Instance.SelfData.SilverCoin < _surpassdata.m_Cost * transCard.Star)
            {
                Destroy(callMassage);
                UIMessageBox.Show(Parent.GetComponent<UIPanel>(), 5020008, 5020037, 5000608, EnterStoreBuyMoneyPage, 5000661, LeaveBuyMoney);
                return;
            }
            // On success the tutorial advances, the dialog closes and the model camera turns off;
            // one frame later the name and info-model cameras turn on, the tutorial advances again
            // and the summoned card is shown.
            MessageHandler.FragmentSummon(showCard.InfoID, (ok, msg, card) =>
            {
                if (ok)
                {
                    CourseManager.Instance.NextStepForSendMessage();
                    Destroy(callMassage);
                    newGemPage.FakeHiding();
                    Main.Instance.topFrame.modelCamera.enabled = false;
                    CDaemon.CallAfterOneFrame(() =>
                    {
                        Main.Instance.topFrame.namecamera.enabled = true;
                        Main.Instance.topFrame.infomodelcamera.enabled = true;
                        CourseManager.Instance.NextStepForSendMessage();
                        SetupAnimation_1(card);
                    });
                }
                // These run whether or not the summon succeeded, refreshing user info and the
                // surpass and rank-up status values.
                Main.Instance.RefreshUserInfo();
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.RankUp);
            });
        }
	}

	//取消購買銅錢
	public void LeaveBuyMoney()
	{
		// Re-enables the model and name cameras when the coin offer is declined.
		Main.Instance.topFrame.modelCamera.enabled = true;
		Main.Instance.topFrame.namecamera.enabled = true;
	}

	private void SetupAnimation_1(Game.Card surpass)
	{
		// Shows the summoned card with the MultiGacha display at z -49 inside Panel; a screen
		// click calls OnAnimationFinish_1.
		CardTextureDisplay.Properties properties = new CardTextureDisplay.Properties();
		properties.card = new Game.Card[] { surpass };
		properties.OnScreenClick = OnAnimationFinish_1;
		properties.type = CardTextureDisplay.DisplayType.MultiGacha;
		CardTextureDisplay.Show (Panel, new Vector3(0, 0, -49),properties);
	}
	
	private void OnAnimationFinish_1(UIPageAnimation page)
	{
		// Reverses the camera swap made for the reveal and rebuilds the gem page through
		// SetupMain.
		Main.Instance.topFrame.infomodelcamera.enabled = false;
		Main.Instance.topFrame.modelCamera.enabled = true;
		newGemPage.SetupMain();
	}
    #endregion
	//購買金錢
	public void EnterStoreBuyMoneyPage()
	{
		// The coin item is the shop entry named by MainpageBuyCoin; the daily cap comes from the
		// player's VIP level.
		Game.NormalShop theData =CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
		
		int currentBoughtCount = Game.PlayerData.Instance.dailyPurchaseCount[theData.ID];
		
		int totalBuyCount = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;
		
		int GetMoneyNum = theData.Amount;
		
		int getGold = 0;
		
		// The gold price is read from MoreNumTable at the bought count plus one: with 2 of 5
		// bought, entry 3 is shown beside "2/5"; without a price table the price shows as 0.
		if(CommonData.Instance.MoreNumTable.GetMoreNumData(theData.Price)!=null)
		{ getGold = CommonData.Instance.MoreNumTable.GetMoreNumData(theData.Price)[currentBoughtCount+1]; }

		// Confirming runs CheckBuy with the item ID; cancelling re-enables the model and name
		// cameras.
		UIMessageBox.Show(Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031),  string.Format(MainUIGeneral.FormatString(8000028),getGold,GetMoneyNum,currentBoughtCount + "/" + totalBuyCount), CommonData.Instance.TranslatedString(5000660), delegate { CheckBuy(theData.ID); },
		                  CommonData.Instance.TranslatedString(5000661), delegate { Main.Instance.topFrame.modelCamera.enabled = true;
			Main.Instance.topFrame.namecamera.enabled = true; });
	}
	
	private void CheckBuy(int id)
	{
		// Cameras are re-enabled first, so every outcome below starts with them on.
		Main.Instance.topFrame.modelCamera.enabled = true;
		Main.Instance.topFrame.namecamera.enabled = true;
		
		Game.NormalShop theData =CommonData.Instance.NormalShopTable.GetNormalShopData(id);
		int currentBoughtCount = Game.PlayerData.Instance.dailyPurchaseCount[theData.ID];
		
		//金幣不足
		if(Game.GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(theData.Price)[currentBoughtCount+1])
		{
			UIMessageBox.Show(Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031),  CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), 
			                  delegate{
				newGemPage.FakeHiding();
				Main.Instance.PageManager.PushPage("StoreCoinSelectPage");}, CommonData.Instance.TranslatedString(5000661), delegate { });
		}
		//到達上限
		else if(currentBoughtCount >= CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
		{
			Game.VipEntry nextVip = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel + 1];
			if (nextVip != null)
			{
				UIMessageBox.Show(Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(8000029), CommonData.Instance.TranslatedString(8000023), 
				                  delegate{
					newGemPage.FakeHiding();
					Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
				}, CommonData.Instance.TranslatedString(5000661), delegate { });
			}
			else if(nextVip == null)
			{
				UIMessageBox.Show(new UIMessageBoxInfo{title = CommonData.Instance.TranslatedString(5000031), infomation =CommonData.Instance.TranslatedString(5000686) ,okString=CommonData.Instance.TranslatedString(5000014)}, Parent.GetComponent<UIPanel>(), new System.Action[] { null });
			}
		}
		else //成功購買物品
		{
			MessageHandler msgHandler = Game.GameApp.Instance.MsgHandler;
			// The method group binds to the three-parameter CheckBuy overload, which receives the
			// server reply.
			msgHandler.Purchase(Game.Shop.Normal, theData.ID, CheckBuy);
		}
	}
	
	private void CheckBuy(bool ok, CJsonValue json, List<Game.Card> cards)
	{
		// Success refreshes the top frame before showing the confirmation; failure only shows a
		// message.
		if(ok)
		{
			Main.Instance.topFrame.Refresh();
			//請求發送成功 Request Sent
			UIMessageBox.Show(new UIMessageBoxInfo{title = CommonData.Instance.TranslatedString(5000031), infomation =MainUIGeneral.FormatString(5001120) ,okString=CommonData.Instance.TranslatedString(5000014)}, Parent.GetComponent<UIPanel>(), new System.Action[] { null });
		}
		else if(!ok)
		{
			UIMessageBox.Show(new UIMessageBoxInfo{title = CommonData.Instance.TranslatedString(5000031), infomation =MainUIGeneral.FormatString(5001121) ,okString=CommonData.Instance.TranslatedString(5000014)}, Parent.GetComponent<UIPanel>(), new System.Action[] { null });
		}
	}

	//選擇卡片 從武科送到編隊拖曳用
	void OnPress(bool isPress)
	{
		// Runs on both press and release, storing the card as PickCard so GemDragRoleBtn can apply
		// it when dropped on Main.
		if(newGemPage != null && showCard != null)
		{
			newGemPage.PickCard = showCard;
		}
	}
	
	void OnDrag(Vector2 delta)
	{

	}

	//拖曳時創建一個卡牌按鈕
	void CreateCard(Game.Card card)
	{
		// Builds a CardButton under Parent filled as in ShowCardData, but passes false to
		// ShowCardButton.
		cardObj = NGUITools.AddChild(Parent, Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
		CardButton SetCardButton = cardObj.GetComponent<CardButton> ();
		CardButton.Property SetCardButtonProperty = new CardButton.Property ();
		SetCardButtonProperty.card = card;
		SetCardButtonProperty.enableState = CardEnable.Normal;
		SetCardButtonProperty.isUsing = false;
		SetCardButtonProperty.sortType = SortType.Rank;
		SetCardButtonProperty.isLockShow = false;
		SetCardButton.ShowCardButton (SetCardButtonProperty, false);
		SetCardButton.EnableSurpassPoint (false);
		// Shifts the last touch position so the origin is the centre of the game screen size from
		// Main: a touch at (900, 200) on 1280 by 720 gives (260, -160).
		cardObj.transform.localPosition = new Vector3 (UICamera.lastTouchPosition.x - Main.Instance.GetGameeScreenSize().x / 2, UICamera.lastTouchPosition.y - Main.Instance.GetGameeScreenSize().y / 2, 0);
	}
	/// <summary>
	/// 拿到卡片以後開始檢查升階和覺醒是否可以進行
	/// </summary>
	void ShowCheckPoint(Game.Card checkcard)
	{
		// Despite its name, NeedFragment here holds the owned fragment count, while NeedSurpass
		// holds the required count.
		int FragmentID, NeedFragment;
		if (checkcard.Info.Type != Game.CardType.Fragment) 
		{
			FragmentID = CommonData.Instance.SurpassDataTable.GetSurpassData (checkcard.InfoID).FragmentID;
			NeedFragment = Game.GameApp.Instance.SelfData.fragment [FragmentID];
		}
		else
		{
			NeedFragment = Game.GameApp.Instance.SelfData.fragment [checkcard.InfoID];
		}
		//覺醒需要數
		int NeedSurpass = 0;
		if (checkcard.Info.Type != Game.CardType.Fragment) 
		{
			NeedSurpass = CommonData.Instance.GameSettings.SurpassFragment (checkcard.Star + 1);
		}
		else
		{
			NeedSurpass = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(checkcard.Info.ID),false).Star);
		}
		// At the star limit the requirement becomes 99999999, so in practice only rank-up can
		// light the check mark.
		if (checkcard.Star >= Game.GameApp.Instance.SelfData.WakeupStarLimit)
		{
			NeedSurpass = 99999999;
		}
		
		//檢查突破是否可用
		bool RankUpAvailable = true;
		Game.RankupData RankDataTable = CommonData.Instance.RankupDataTable.GetFirstRankupData (checkcard.InfoID);
		Dictionary<int, List<Game.Card>> cardAlbum = new Dictionary<int, List<Game.Card>> ();
		// Rank-up is considered only for non-fragment cards with rank-up data; each distinct
		// material ID gets its owned copies sorted by LV and then reversed.
		if (RankDataTable != null && checkcard.Info.Type != Game.CardType.Fragment) {
			for (int i = 0; i < RankDataTable.Materials.Count; i++) {
				if (!cardAlbum.ContainsKey (RankDataTable.Materials [i])) {
					List<Game.Card> getList = GetMatrialListInBag (RankDataTable.Materials [i]);
					CardSorting.SortCards (getList, SortType.LV);
					getList.Reverse ();
					cardAlbum.Add (RankDataTable.Materials [i], getList);
				}
			}

			// One card is picked per material slot, and the check fails as soon as the album
			// amount for a slot's InfoID is below the matching Amount entry.
			List<Game.Card> CardInMaterialPN = GenerateMaterialList (RankDataTable, cardAlbum);
			for (int i = 0; i < CardInMaterialPN.Count; i++) {
				int AlbumCount = 0;
				Game.Card AlbumCard = Game.GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault (X => X.InfoID == CardInMaterialPN [i].InfoID);
				if (AlbumCard != null)
					AlbumCount = AlbumCard.Amount;
			
				if (AlbumCount < RankDataTable.Amount [i]) {
					RankUpAvailable = false;
					break;
				}
			}
		} else {
			RankUpAvailable = false;
		}

		// The check mark shows when either condition holds; 40 owned of 50 needed together with a
		// missing material hides it.
		if (NeedFragment >= NeedSurpass || RankUpAvailable) {
			Check.enabled = true;
		} else {
			Check.enabled =  false;
		}
	}
	//取得卡片包符合條件的的物件
	List<Game.Card> GetMatrialListInBag(int id)
	{
		// Filters the album list by InfoID and returns an empty list when nothing matches.
		List<Game.Card> cardList = new List<Game.Card>();
		cardList = MainUIGeneral.GetCardAlbumList();
		List<Game.Card> SetCardList = new List<Game.Card>();
		for (int i = 0; i < cardList.Count; i++) 
		{
			if(cardList[i].InfoID == id)
			{
				SetCardList.Add(cardList[i]);
			}
		}
		return SetCardList;
	}
	Game.Card GenerateDefaultCard(int cardID)
	{
		// Builds a level-1 card from its card info with every skill level set to 1 and ID "-1";
		// used when no owned copy is left for a material slot.
		Game.Card card = new Game.Card();
		card.Info = CommonData.Instance.FindCardInfo(cardID);
		card.Level = 1;
		for(int i=0;i<card.SkillLevelList.Length;i++)
			card.SkillLevelList[i] = 1;
		card.ID = "-1";
		return card;
	}

	List<Game.Card> GenerateMaterialList(Game.RankupData rankUpData,Dictionary<int, List<Game.Card>> materialInBag)
	{
		// Copies each list so the removals below leave the caller's dictionary unchanged.
		List<Game.Card> materialList = new List<Game.Card>();
		Dictionary<int, List<Game.Card>> testAlbum = new Dictionary<int, List<Game.Card>> ();
		foreach (int cardID in materialInBag.Keys) {
			List<Game.Card> testList=new List<Game.Card>();
			testList.AddRange(materialInBag[cardID]);
			testAlbum.Add(cardID,testList);
		}
		
		// Each non-zero slot takes and removes the first remaining owned copy, so repeated
		// materials use different copies: slots A, A, B with one owned A and no B give the owned
		// A, a default A and a default B.
		for (int i = 0; i < rankUpData.Materials.Count; i++)
		{
			if (rankUpData.Materials[i] != 0)
			{
				Game.Card material = GenerateDefaultCard(rankUpData.Materials[i]);
				if (testAlbum.ContainsKey(rankUpData.Materials[i]))
				{
					List<Game.Card> testList = testAlbum[rankUpData.Materials[i]];
					if (testList.Count > 0)
					{
						material = testList[0];
						testList.Remove(material);
					}
				}
				materialList.Add(material);
			}
		}
		return materialList;	
	}
	
	void DestroyCard()
	{
		
	}

	


	void Start () 
	{
		
	}
	
	
	void Update ()
	{
	}
}
