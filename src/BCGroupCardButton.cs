/*
 * Shows one card in a team list and handles presses and taps on it. ShowCardData builds or reuses
 * a CardButton child and, based on the card's PvP rank battle member state, shows it alive with
 * dragging allowed or dead with BCDragRoleBtn disabled. OnPress stores the card as
 * contingentPage.UseCard, and the drag component reads it on drop. A tap on a normal card opens
 * the card info page. A tap on a fragment opens a summon dialog when enough fragments are owned,
 * paid for with silver coin, and otherwise opens the drop guide page. When silver runs short, a
 * chain of message boxes leads to buying coin with gold, limited by a daily purchase cap that
 * depends on VIP level.
 */
using UnityEngine;
using System;
using Game;
using System.Collections.Generic;

public class BCGroupCardButton : MonoBehaviour
{
    public GameObject CardButton;

	public UILabel totleScrap;
	public UISlider ScrapEXP;
	public UISlider HPBar;
	public UILabel HPPrecentage;
    public GameObject Parent;

	public Game.Card showCard;

    public GameObject Panel;

    /// <summary>
    /// Set by CreateCard to the CardButton it spawns under Parent.
    /// </summary>
    private GameObject cardObj;

    public BCContingentPage contingentPage;

    /// <summary>
    /// The summon confirmation dialog. It is destroyed on a successful summon or when silver is
    /// short, and the purchase callback refreshes it if it is still open.
    /// </summary>
    private GameObject callMassage;

    private int NeedFragment;
    private int HaveFragment;

    private bool isCarDrag;

    /// <summary>
    /// Prefab instantiated under this object when CardButton has not been assigned.
    /// </summary>
    public GameObject CardButtonPref = null;

	public void ShowCardData (Game.Card card)
	{
        // Routes clicks on this object to OnMartialBtnClick.
        MainUIGeneral.AddUIButtonMessage(this.gameObject, this.gameObject, "OnMartialBtnClick", UIButtonMessage.Trigger.OnClick);
		showCard = card;

		// Either CardButton or CardButtonPref must be set; otherwise the GetComponent call below
		// dereferences null.
		if (CardButton == null)
		{
			if (CardButtonPref != null)
			{
				GameObject go = NGUITools.AddChild(this.gameObject, CardButtonPref);
				CardButton = go;
			}
		}

        CardButton cardBtn = CardButton.GetComponent<CardButton>();
        // With the inner button's collider disabled, touches on it are not taken by the inner
        // button.
        cardBtn.GetComponent<BoxCollider>().enabled = false;
        CardButton.Property prop = new CardButton.Property();
		prop.card = card;
		prop.enableState = CardEnable.Normal;
		prop.isUsing = false;
        prop.sortType = SortType.Rank;
        prop.isLockShow = false;

        bool cardIsLife = CheckCardLife();
        if (cardIsLife)
        {
            BCDragRoleBtn dragBtn = this.gameObject.GetComponent<BCDragRoleBtn>();
            if (dragBtn != null)
            {
                dragBtn.enabled = true;
            }
            cardBtn.ShowCardButton(prop, false);
        }
        else
        {
            // Unlike the alive path, this path has no null check, so dead cards require a
            // BCDragRoleBtn on this object.
            this.gameObject.GetComponent<BCDragRoleBtn>().enabled = false;
            cardBtn.ShowDeadCardButton(prop, false);
        }
		cardBtn.EnableSurpassPoint (false);
        // The scrap slider is hidden after every display, whether the card is alive or dead.
        ScrapEXP.gameObject.SetActive(false);
	}

    /// <summary>
    /// A null card, an empty ID or the ID "-1" counts as dead. An ID found in DicMemberState is
    /// dead only when its State is 1, so State 0 gives alive. An ID with no recorded state counts
    /// as alive.
    /// </summary>
    private bool CheckCardLife()
    {
        bool isLife = false;
        if (showCard != null)
        {
            if (showCard.ID == string.Empty || showCard.ID == "-1")
            {
                Debug.Log("card id error");
                isLife = false;
            }
            else if (PvpRankBattle.DicMemberState.ContainsKey(showCard.ID))
            {
                if (PvpRankBattle.DicMemberState[showCard.ID].State == 1)
                {
                    Debug.Log("card dead");
                    isLife = false;
                }
                else
                {
                    Debug.Log("card life");
                    isLife = true;
                }
            }
            else
            {
                Debug.Log("not contains key");
                isLife = true;
            }
        }
        else
        {
            isLife = false;
        }

        return isLife;
    }

	private void OnMartialBtnClick()
	{
        if (!isCarDrag)
        {
            if (showCard.Info.Type != CardType.Fragment)
            {
				// Swaps the model camera for the info model camera before the info page is shown;
				// OnAnimationFinish_1 and LeaveBuyMoney switch back.
				Main.Instance.topFrame.modelCamera.enabled = false;
				Main.Instance.topFrame.infomodelcamera.enabled = true;
                UICardInfoPage page = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
                page.SetCardList(contingentPage.GetGeneralList());
                
                if (showCard.Info.Type == CardType.Fragment)
                {
                    showCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID));
                }

                page.DisplayCardInfo(showCard, true, true);
                contingentPage.FakeHiding();
            }
            else
            {
                // The fragments needed depend on the star rating of the card that the fragment
                // converts into, and the fragments owned come from the player's fragment table
                // keyed by the fragment's InfoID. For example, need 30 and have 30 opens the
                // summon dialog, while have 29 goes to the drop guide.
                int need = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID)).Star);
                int have = Game.GameApp.Instance.SelfData.fragment[showCard.InfoID];
                if (have >= need)
                {
                    Debug.Log("Call");
					Card card=new Card();
                    card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID));
                    Game.SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);

                    callMassage = NGUITools.AddChild(Parent, Resources.Load("UILocal/Prefabs/CallMessage") as GameObject);
                    // The displayed cost is m_Cost times Star; for example, m_Cost 1000 on a
                    // 3-star card shows 3000. CallCard is the confirm callback, and it recomputes
                    // the same figure.
                    callMassage.GetComponent<CallMessage>().ShowCallCard(card, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5000727), (data.m_Cost * card.Star), CallCard);
                    callMassage.transform.localPosition = new Vector3(0, 0, -600);
                    callMassage.GetComponent<BoxCollider>().enabled = true;
                }
                else
                {
                    Debug.Log("DropPage");
                    // IsClickBtn is set before the page is pushed, so further taps are ignored
                    // while it stays true.
                    if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
                    {
                        Game.GameApp.Instance.SelfData.IsClickBtn = true;
                        Main.Instance.BtnClickCD();
                        contingentPage.FakeHiding();
                        UIPageManager.UIPage btn = Main.Instance.PageManager.PushPage("DropGuidePage");
						// The guide gets a default card built from the fragment's own InfoID as
						// well as the original fragment card.
						Card showCard2 = MainUIGeneral.GenerateDefaultCard(showCard.InfoID);
                        btn.GetComponent<DropGuidePage>().cardShowInfo = showCard2;
                        btn.GetComponent<DropGuidePage>().NowCard = showCard;
                    }
                }
            }
        }
	}

	private void CallCard()
	{
		Card card=new Card();
		card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID));
		Game.SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);

		// Silver is checked on this side first; when it is below the cost, the dialog is closed
		// and a box offers the coin purchase flow or LeaveBuyMoney.
		if (Game.GameApp.Instance.SelfData.SilverCoin < (surpassData.m_Cost * card.Star))
		{
			Destroy(callMassage);
			UIMessageBox.Show(Parent.GetComponent<UIPanel>(), 5020008, 5020037, 5000608, EnterStoreBuyMoneyPage, 5000661, LeaveBuyMoney);
			return;
		}
		MessageHandler.FragmentSummon(showCard.InfoID, (ok, msg, summonedCard) =>
		{
			if (ok)
			{
				Destroy(callMassage);
				contingentPage.FakeHiding();
				Main.Instance.topFrame.modelCamera.enabled = false;
				// The name and info cameras, the course step and the reveal animation are deferred
				// one frame after the model camera is turned off.
				CDaemon.CallAfterOneFrame(() =>
				{
					Main.Instance.topFrame.namecamera.enabled = true;
					Main.Instance.topFrame.infomodelcamera.enabled = true;
					CourseManager.Instance.NextStepForSendMessage();

					SetupAnimation_1(summonedCard);

				});
			}
			// User info and the Surpass and RankUp stater values are refreshed whether or not the
			// summon succeeded.
			Main.Instance.RefreshUserInfo();
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.RankUp);
		});


	}

	/// <summary>
	/// Shows the summoned card as a one-element MultiGacha display on Panel, and a screen click
	/// ends it through OnAnimationFinish_1.
	/// </summary>
	private void SetupAnimation_1(Card surpass)
	{
		CardTextureDisplay.Properties Info = new CardTextureDisplay.Properties();
		Info.card = new Card[] { surpass };

		Info.OnScreenClick = OnAnimationFinish_1;
		Info.type = CardTextureDisplay.DisplayType.MultiGacha;
		CardTextureDisplay.Show(Panel, new Vector3(0, 0, -49), Info);
	}

	private void OnAnimationFinish_1(UIPageAnimation page)
	{
		Main.Instance.topFrame.infomodelcamera.enabled = false;
		Main.Instance.topFrame.modelCamera.enabled = true;

		// Rebuilds the team page so the newly summoned card appears.
		contingentPage.SetupMain();
	}

	/// <summary>
	/// Restores the cameras when the player declines to buy money.
	/// </summary>
	public void LeaveBuyMoney()
	{
		Main.Instance.topFrame.modelCamera.enabled = true;
		Main.Instance.topFrame.namecamera.enabled = true;
	}

	public void EnterStoreBuyMoneyPage()
	{
		NormalShop normalShop = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);

		// Prices step with the daily count: the cost is looked up at index nowBuyCount + 1, so
		// after 2 purchases today the third price is shown. If there is no MoreNum data, the cost
		// stays 0.
		int nowBuyCount = PlayerData.Instance.dailyPurchaseCount[normalShop.ID];
		int maxBuyCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;
		int coinAmount = normalShop.Amount;
		int cost = 0;
		if (CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price) != null)
		{
			cost = CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price)[(nowBuyCount + 1)];
		}

		// Shows cost, coin amount and a count such as "2/5". Confirming runs CheckBuy with the
		// shop ID, and cancelling restores the cameras.
		UIMessageBox.Show(Parent.GetComponent<UIPanel>(), 
			CommonData.Instance.TranslatedString(5000031),
			string.Format(MainUIGeneral.FormatString(8000028), cost, coinAmount, nowBuyCount + "/" + maxBuyCount),
			CommonData.Instance.TranslatedString(5000660), (() => { CheckBuy(normalShop.ID); }), 
			CommonData.Instance.TranslatedString(5000661), (() =>
			{
				Main.Instance.topFrame.modelCamera.enabled = true;
				Main.Instance.topFrame.namecamera.enabled = true;
			}));
	}

	/// <summary>
	/// The checks run in order: gold below the next price leads to the coin store, a reached daily
	/// VIP cap leads to an upgrade offer or a notice, and anything else sends the purchase.
	/// </summary>
	private void CheckBuy(int id)
	{
		NormalShop normalShop = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
		int nowBuyCount = PlayerData.Instance.dailyPurchaseCount[normalShop.ID];

		if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price)[(nowBuyCount + 1)])
		{
			UIMessageBox.Show(Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031),
				CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), (() =>
				{
					contingentPage.FakeHiding();
					Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
				}), CommonData.Instance.TranslatedString(5000661), (() => { }));
		}
		else if (nowBuyCount >= CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
		{
			// A null entry for the next VIP level is handled as having no higher level to offer,
			// so only a notice is shown.
			VipEntry vipEntry = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel + 1];
			if (vipEntry != null)
			{
				UIMessageBox.Show(Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(8000029),
					CommonData.Instance.TranslatedString(8000023), (() =>
					{
						contingentPage.FakeHiding();
						Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
					}), CommonData.Instance.TranslatedString(5000661), (() => { }));
			}
			else if (vipEntry == null)
			{
				UIMessageBox.Show(new UIMessageBoxInfo()
				{
					title = CommonData.Instance.TranslatedString(5000031),
					infomation = CommonData.Instance.TranslatedString(5000686),
                    okString = CommonData.Instance.TranslatedString(5000014),
				}, Parent.GetComponent<UIPanel>(), (System.Action)null);
			}
		}
		else
		{
			MessageHandler msgHandler = GameApp.Instance.MsgHandler;
			// CheckBuy here binds to the (bool, CJsonValue, List<Card>) overload as the purchase
			// callback.
			msgHandler.Purchase(Shop.Normal, normalShop.ID, CheckBuy);
		}
	}

	private void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
	{
		// The top frame is refreshed before either result box is shown.
		Main.Instance.topFrame.Refresh();

		if (ok)
		{
			UIMessageBox.Show(new UIMessageBoxInfo()
			{
				title = CommonData.Instance.TranslatedString(5000031),
				infomation = MainUIGeneral.FormatString(5001120),
                okString = CommonData.Instance.TranslatedString(5000014),
			}, Parent.GetComponent<UIPanel>(), (System.Action)null);

			if (callMassage != null)
			{
				// Reruns the open summon dialog's money check so it reflects the purchase.
				callMassage.gameObject.GetComponent<CallMessage>().CheckMoney();
			}
		}
		else if (!ok)
		{
			UIMessageBox.Show(new UIMessageBoxInfo()
			{
				title = CommonData.Instance.TranslatedString(5000031),
				infomation = MainUIGeneral.FormatString(5001121),
                okString = CommonData.Instance.TranslatedString(5000014),
			}, Parent.GetComponent<UIPanel>(), (System.Action)null);
		}
	}

	/// <summary>
	/// NGUI sends this on both press and release, and each call records the card the drag handler
	/// will place on drop.
	/// </summary>
	private void OnPress(bool isPress)
	{
        if (contingentPage!=null && showCard != null)
        {
            contingentPage.UseCard = showCard;
        }
	}

	private void OnDrag(Vector2 delta)
	{
	}

	private void CreateCard(Game.Card card)
	{
		cardObj = NGUITools.AddChild(Parent, Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
		CardButton cardBtn = cardObj.GetComponent<CardButton>();
		CardButton.Property prop = new CardButton.Property();
		prop.card = card;
		prop.enableState = CardEnable.Normal;
		prop.isUsing = false;
		prop.sortType = SortType.Rank;
        prop.isLockShow = false;
		cardBtn.ShowCardButton(prop, false);
		cardBtn.EnableSurpassPoint(false);

        // Converts the last touch position from screen space to a center-origin local position;
        // for example, on a 1280x720 screen a touch at (800, 400) becomes (160, 40, 0).
        cardObj.transform.localPosition = new Vector3(UICamera.lastTouchPosition.x - Main.Instance.GetGameeScreenSize().x / 2, UICamera.lastTouchPosition.y - Main.Instance.GetGameeScreenSize().y / 2, 0);
	}

	private void DestroyCard()
	{

	}
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

}
