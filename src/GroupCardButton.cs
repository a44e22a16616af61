/*
 * Drives one card tile in the card-group list. ShowCardData fills the tile from a Card, shows its
 * fragment progress as text and slider, lights the Check marker when rank-up, fragment or wake-up
 * needs are met, and locks the tile when the current level's set rules reject the card. A click
 * goes to OnMartialBtnClick, which opens the card info page, offers a fragment summon through a
 * CallMessage popup, or opens the drop guide page. CallCard and the coin-purchase methods carry
 * that flow on through message boxes and server calls. showCard is set by ShowCardData and read by
 * every later handler, so ShowCardData must run before any click or press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;
public class GroupCardButton : MonoBehaviour
{
    public delegate void OnBtnClick();
    public GameObject CardButton;
    public UILabel totleScrap;
    public UISlider ScrapEXP;
    public GameObject Parent;
    public GameObject Panel;
    public ContingentPage contingentPage;
    public Card showCard;
    public UISprite Check;
    /// <summary>
    /// Instance created by CreateCard under Parent.
    /// </summary>
    GameObject cardObj;
    /// <summary>
    /// The CallMessage popup opened for a fragment summon; CallCard destroys it on success or when
    /// silver is short.
    /// </summary>
    GameObject callMassage;

    // Get card detail process
    int NeedFragment;
    int HaveFragment;
    /// <summary>
    /// When true the tile is not part of the contingent page's list. Clicks then skip saving
    /// contingentPage's scroll position, setting up its card list and calling FakeHiding, and hide
    /// the top page instead.
    /// </summary>
    public bool isGenerationByRoleSelctor;
    bool isCarDrag;
    bool isSurpass;
    bool isRankUp;
    /// <summary>
    /// Counts matches between the card's character types and the current level's set rules; reset
    /// to 0 on each ShowCardData call that checks them.
    /// </summary>
    int CheckLevelSetNumber;
    /// <summary>
    /// Called when a non-fragment card is clicked on a tile built by the role selector; when null,
    /// the top page's panel is hidden instead.
    /// </summary>
    public OnBtnClick CardButtClick;
    #region card button event
    public void ShowCardData(Card card)
    {
        // Registers OnMartialBtnClick as this object's click handler each time the tile is filled.
        MainUIGeneral.AddUIButtonMessage(this.gameObject, this.gameObject, "OnMartialBtnClick", UIButtonMessage.Trigger.OnClick);

        // Stored before ShowCheckPoint runs, because ShowCheckPoint reads showCard rather than its
        // argument for the star and wake-up tests.
        showCard = card;

        //Show CardButton info
        CardButton cardButton = this.CardButton.GetComponent<CardButton>();
        // Shows the card as a plain, unlocked, unused tile sorted by rank, with the surpass marker
        // off.
        CardButton.Property prop = new CardButton.Property();
        prop.card = card;
        prop.enableState = CardEnable.Normal;
        prop.isUsing = false;
        prop.sortType = SortType.Rank;
        prop.isLockShow = false;
        cardButton.ShowCardButton(prop);
        cardButton.EnableSurpassPoint(false);

        //Show Scrap Exp
        if (card.Info.Type != CardType.Fragment)
        {
            // A non-fragment card needs the fragment count for its next star and counts the owned
            // fragments whose ID the surpass table lists for it.
            NeedFragment = CommonData.Instance.GameSettings.SurpassFragment(card.Star + 1);
            HaveFragment = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];
        }
        else
        {
            // A fragment item needs the summon count for the star of the card it turns into, built
            // as a default card, and counts fragments stored under its own ID.
            NeedFragment = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID)).Star);
            HaveFragment = GameApp.Instance.SelfData.fragment[card.Info.ID];
        }
        // Three display cases. Below StarLimit the target is the next star's count, e.g. 30 owned
        // of 60 needed shows 30/60 with the slider at 0.5. At or above it with no wake-up room, a
        // translated text replaces the target. Otherwise the target is the first wake-up amount.
        if (card.Star < CommonData.Instance.GameSettings.StarLimit)
        {
            totleScrap.text = HaveFragment + "/" + NeedFragment;
            ScrapEXP.sliderValue = HaveFragment / (float)NeedFragment;
        }
        else if ((GameApp.Instance.SelfData.WakeupStarLimit <= CommonData.Instance.GameSettings.StarLimit) || (card.Star >= GameApp.Instance.SelfData.WakeupStarLimit))
        {
            totleScrap.text = HaveFragment + "/" + CommonData.Instance.TranslatedString(5000210);
            // The slider here is scaled against a fixed 999 rather than a target.
            ScrapEXP.sliderValue = HaveFragment / 999f;
        }
        else
        {
            // The wake-up key drops the last two digits of InfoID and adds the wake-up count, e.g.
            // InfoID 12345 with Wakeup 2 gives 12300 + 2 = 12302.
            Game.WakeupData wakeUpData = CommonData.Instance.WakeupDataTable.GetWakeupData(card.InfoID/100*100+card.Wakeup);
            totleScrap.text = HaveFragment + "/" + wakeUpData.Amount[0];
            ScrapEXP.sliderValue = HaveFragment / (float)wakeUpData.Amount[0];
        }
        //检查是否有突破等加成
        ShowCheckPoint(card);

        // The tile may be refilled, so the lock from a previously rejected card is cleared first.
        if (this.gameObject.GetComponent<DragRoleBtn>() != null)
        {
            this.gameObject.GetComponent<DragRoleBtn>().enabled = true;
            if (cardButton.MaskObject)
            {
                cardButton.MaskObject.SetActive(false);
            }
        }

        // Outside a level there are no set rules to check, so the tile stays unlocked.
        if (Main.Instance.CurrentLevel == null)
            return;
        //染色关卡判定
        if (CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID) && card.Info.Type == CardType.General)
        {
            CheckLevelSetNumber = 0;
            // For each rule entry, the card's character type in that entry's column
            // (CharacterSetTable is keyed by InfoID / 100) is compared with every listed level
            // type, and each equal pair adds one.
            for (int i = 0; i < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID].Count; i++)
            {
                for (int j = 0; j < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][i].LevelType.Count; j++)
                {
                    if (CommonData.Instance.CharacterSetTable.Data[card.InfoID / 100].CharacterType[CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][i].m_ColumnNumber] == CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][i].LevelType[j])
                        CheckLevelSetNumber++;

                }
            }
            // With fewer matches than rule entries, the card's centre label shows a translated
            // notice. Where a DragRoleBtn exists, dragging is disabled and the mask shown; this is
            // the lock cleared near the top when the tile is refilled.
            if (CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID) && CheckLevelSetNumber < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID].Count)
            {
                cardButton.centerInfo.GetComponent<UILabel>().text = (CommonData.Instance.TranslatedString(5030100));
                if (this.gameObject.GetComponent<DragRoleBtn>() != null)
                {
                    this.gameObject.GetComponent<DragRoleBtn>().enabled = false;
                    if (cardButton.MaskObject)
                    {
                        cardButton.MaskObject.SetActive(true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// NGUI click handler registered by ShowCardData; it routes the click by card type after the
    /// leader check and the click cooldown.
    /// </summary>
    void OnMartialBtnClick()
    {
        //如果没有选主将
        if (Pvp.IsOneByOne)
        {
            if (GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][0] == string.Empty)
            {
                contingentPage.ShowNoMainGereralChoose();
                return;
            }
        }
        else if (Pvp.IsMoneyMoney)
        {
            if (GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][0] == string.Empty)
            {
                contingentPage.ShowNoMainGereralChoose();
                return;
            }
        }
        else
        {
            if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
            {
                contingentPage.ShowNoMainGereralChoose();
                return;
            }
        }

        // IsClickBtn is set before BtnClickCD, so further clicks are dropped until that flag is
        // cleared again.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            //強制新手
            if (CourseManager.Step != string.Empty)
                if (CourseManager.Instance.stepData.m_specialEvent != 3
                    && CourseManager.Instance.stepData.m_specialEvent != 21
                    && CourseManager.Instance.stepData.m_specialEvent != 22
                    && CourseManager.Instance.stepData.m_specialEvent != 23)
                    return;

            if (!isCarDrag)
            {
                // Saves the list's scroll position before leaving the page.
                if (!isGenerationByRoleSelctor)
                    contingentPage.scrollBarValue = contingentPage.martialScrollPanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value;
                CourseManager.Instance.NextStepForSendMessage();

                if (showCard.Info.Type != CardType.Fragment)
                {
                    if (isGenerationByRoleSelctor)
                    {

                        if (CardButtClick != null)
                        {
                            CardButtClick();
                        }
                        else
                        {
                            Main.Instance.PageManager.GetTopPage().PagePanel.gameObject.SetActive(false);
                        }
                    }
                    // Switches from the list's model camera to the info-page model camera before
                    // pushing UICardInfoPage.
                    Main.Instance.topFrame.modelCamera.enabled = false;
                    Main.Instance.topFrame.infomodelcamera.enabled = true;

                    UICardInfoPage cardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;

                    if (!isGenerationByRoleSelctor)
                    {
                        // Gives the info page the contingent page's general list, which is only
                        // used when the tile belongs to that page.
                        cardInfoPage.SetCardList(contingentPage.GetGeneralList());
                    }


                    if (showCard.Info.Type == CardType.Fragment)
                    {
                        showCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID));
                    }
                    cardInfoPage.DisplayCardInfo(showCard);

                    if (!isGenerationByRoleSelctor)
                    {
                        contingentPage.FakeHiding();
                    }
                }
                else
                {
                    // Fragment path: the summon needs the same count ShowCardData shows as the
                    // target. When that is reached, a CallMessage popup offers the summon for
                    // m_Cost times the star, e.g. 1000 × 3 = 3000, with CallCard as the confirm
                    // action.
                    int totleCount = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID)).Star);
                    int haveCount = GameApp.Instance.SelfData.fragment[showCard.InfoID];
                    if (haveCount >= totleCount)
                    {
                        Debug.Log("Call");
                        Card UseCard = new Card();
                        UseCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID));
                        SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(UseCard.InfoID);
                        callMassage = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/CallMessage") as GameObject);
                        callMassage.GetComponent<CallMessage>().ShowCallCard(UseCard, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5000727), surpassData.m_Cost * UseCard.Star, CallCard);
                        callMassage.transform.localPosition = new Vector3(0, 0, -600);
                        // The popup is placed at local z -600 and its collider enabled so it
                        // receives clicks.
                        callMassage.GetComponent<BoxCollider>().enabled = true;
                    }
                    else
                    {
                        // Short of fragments: the drop guide page opens for the default card of
                        // this fragment ID, and the tile's own card is kept as NowCard.
                        if (isGenerationByRoleSelctor)
                        {
                            Main.Instance.PageManager.GetTopPage().PagePanel.gameObject.SetActive(false);
                        }
                        Debug.Log("DropPage");
                        UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("DropGuidePage");
                        if (!isGenerationByRoleSelctor)
                        {
                            // Destroys the contingent page's anitop object before handing its
                            // contents to the drop guide page.
                            Destroy(contingentPage.anitop);
                        }
                        Card CurrentCard = MainUIGeneral.GenerateDefaultCard(showCard.InfoID);
                        page.GetComponent<DropGuidePage>().cardShowInfo = CurrentCard;
                        page.GetComponent<DropGuidePage>().NowCard = showCard;
                        if (!isGenerationByRoleSelctor)
                        {
                            page.GetComponent<DropGuidePage>().contingenObj = contingentPage.contents;
                        }
                        Main.Instance.topFrame.modelCamera.enabled = false;

                        if (!isGenerationByRoleSelctor)
                        {
                            contingentPage.FakeHiding();
                        }

                    }
                }
            }
        }
    }
    /// <summary>
    /// Confirm action of the summon popup. It passes the same click cooldown as OnMartialBtnClick,
    /// then compares silver with the cost shown in the popup.
    /// </summary>
    void CallCard()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            Card UseCard = new Card();
            UseCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID));
            SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(UseCard.InfoID);

            // Short of silver: the popup is closed and a box offers EnterStoreBuyMoneyPage, or
            // LeaveBuyMoney, which turns the cameras back on.
            if (GameApp.Instance.SelfData.SilverCoin < (surpassData.m_Cost * UseCard.Star))
            {
                Destroy(callMassage);
                UIMessageBox.Show(Parent.GetComponent<UIPanel>(), 5020008, 5020037, 5000608, EnterStoreBuyMoneyPage, 5000661, LeaveBuyMoney);
            }
            else
            {
                // Summons the card from this fragment ID; the callback receives the new card.
                MessageHandler.FragmentSummon(showCard.InfoID, delegate (bool ok, string msg, Card card)
                {
                    if (ok)
                    {
                        CourseManager.Instance.NextStepForSendMessage();
                        Destroy(callMassage);

                        Main.Instance.topFrame.modelCamera.enabled = false;
                        // The cameras and the reveal animation wait one frame after the popup is
                        // destroyed. The role-selector path plays its own animation and hides the
                        // top page, which OnAnimationFinish_1 shows again.
                        CDaemon.CallAfterOneFrame(delegate ()
                        {
                            Main.Instance.topFrame.namecamera.enabled = true;
                            Main.Instance.topFrame.infomodelcamera.enabled = true;
                            CourseManager.Instance.NextStepForSendMessage();
                            if (!isGenerationByRoleSelctor)
                            {
                                contingentPage.SetupAnimation_1(card);
                                contingentPage.FakeHiding();
                            }
                            else
                            {
                                SetupAnimation_1(card);
                                Main.Instance.PageManager.GetTopPage().PagePanel.gameObject.SetActive(false);
                            }
                        });
                    }

                    // Runs whether or not the summon succeeded, refreshing player info and the
                    // surpass and rank-up state values.
                    Main.Instance.RefreshUserInfo();
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.RankUp);
                });
            }
        }
    }

    /// <summary>
    /// Shows the summoned card alone in the MultiGacha card display; tapping the screen calls
    /// OnAnimationFinish_1.
    /// </summary>
    public void SetupAnimation_1(Card surpass)
    {
        CardTextureDisplay.Properties prop = new CardTextureDisplay.Properties();
        prop.card = new Card[1] { surpass };
        prop.OnScreenClick = new UIPageEventHandler(this.OnAnimationFinish_1);
        prop.type = CardTextureDisplay.DisplayType.MultiGacha;
        CardTextureDisplay.Show(Main.Instance.topFrame.PagePanel.gameObject, new Vector3(0, 0, -49), prop);
    }
    public void LeaveBuyMoney()
    {
        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.namecamera.enabled = true;
    }
    /// <summary>
    /// Undoes the summon setup: the info camera goes off, the list model camera comes on, and the
    /// top page panel hidden in CallCard becomes active again.
    /// </summary>
    void OnAnimationFinish_1(UIPageAnimation page)
    {
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.PageManager.GetTopPage().PagePanel.gameObject.SetActive(true);

    }
    /// <summary>
    /// Offers to buy coins with the shop entry set as MainpageBuyCoin. The message shows today's
    /// purchase count, the VIP cap and the next purchase's price, read from MoreNumTable at
    /// alreadyBuy + 1 (two purchases made reads entry 3). Confirming calls CheckBuy.
    /// </summary>
    public void EnterStoreBuyMoneyPage()
    {
        NormalShop NormalShopInfo = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
        int alreadyBuy = PlayerData.Instance.dailyPurchaseCount[NormalShopInfo.ID];
        int totleBuy = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;

        int normalAmount = NormalShopInfo.Amount;
        int moreAmount = 0;
        // Without a MoreNumTable entry for this price, the price shown stays 0.
        if (CommonData.Instance.MoreNumTable.GetMoreNumData(NormalShopInfo.Price) != null)
        {
            moreAmount = CommonData.Instance.MoreNumTable.GetMoreNumData(NormalShopInfo.Price)[alreadyBuy + 1];
        }
        UIMessageBox.Show(Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031)
            , string.Format(MainUIGeneral.FormatString(8000028), moreAmount, normalAmount, alreadyBuy + "/" + totleBuy)
            , CommonData.Instance.TranslatedString(5000660)
            , delegate ()
            {
                CheckBuy(NormalShopInfo.ID);
            }
            , CommonData.Instance.TranslatedString(5000661)
            , delegate ()
            {
                Main.Instance.topFrame.modelCamera.enabled = true;
                Main.Instance.topFrame.namecamera.enabled = true;
            });
    }
    /// <summary>
    /// Turns the cameras back on, then checks in order: enough gold for the next price, then the
    /// daily VIP cap, and only then sends the purchase.
    /// </summary>
    void CheckBuy(int id)
    {
        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.namecamera.enabled = true;
        NormalShop NormalShopInfo = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
        int alreadyBuy = PlayerData.Instance.dailyPurchaseCount[NormalShopInfo.ID];
        // gold is not enough
        if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(NormalShopInfo.Price)[alreadyBuy + 1])
        {
            UIMessageBox.Show(Parent.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031)
            , CommonData.Instance.TranslatedString(5001111)
            , CommonData.Instance.TranslatedString(8000001)
            , delegate ()
            {
                contingentPage.FakeHiding();
                Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
            }
            , CommonData.Instance.TranslatedString(5000661)
            , delegate ()
            {
            });
        }
        // daily purchase over
        else if (alreadyBuy >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            // A null entry for the next VIP level means the player is at the top level, so only an
            // OK box is shown; otherwise the box offers the coin store.
            VipEntry vipInfo = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
            // not max vip
            if (vipInfo != null)
            {
                UIMessageBox.Show(Parent.GetComponent<UIPanel>()
                , CommonData.Instance.TranslatedString(5000031)
                , MainUIGeneral.FormatString(8000029)
                , CommonData.Instance.TranslatedString(8000023)
                , delegate ()
                {
                    contingentPage.FakeHiding();
                    Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
                }
                , CommonData.Instance.TranslatedString(5000661)
                , delegate ()
                {
                });
            }
            else if (vipInfo == null)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5000686);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, Parent.GetComponent<UIPanel>(), new Action[] { null });
            }

        }
        else
        {
            MessageHandler msgHandler = GameApp.Instance.MsgHandler;
            // The result arrives in the CheckBuy(bool, CJsonValue, List<Card>) overload.
            msgHandler.Purchase(Shop.Normal, NormalShopInfo.ID, CheckBuy);
        }
    }
    void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
    {
        // On success the top frame is refreshed before the message; either way a single-button box
        // reports the result.
        if (ok)
        {
            Main.Instance.topFrame.Refresh();
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5001120);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, Parent.GetComponent<UIPanel>(), new Action[] { null });
        }
        else if (!ok)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5001121);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, Parent.GetComponent<UIPanel>(), new Action[] { null });
        }
    }
    /// <summary>
    /// NGUI press handler, run on both press and release. It records this tile's card as the card
    /// in use on the contingent page and as the dragged card on any CrossPvpContingenPage in the
    /// scene.
    /// </summary>
    void OnPress(bool isPress)
    {

        if (contingentPage != null && showCard != null)
        {
            contingentPage.UseCard = showCard;
        }
        CrossPvpContingenPage dragCardPage = GameObject.FindObjectOfType<CrossPvpContingenPage>();
        if (dragCardPage != null)
        {
            dragCardPage.dragCard = showCard;
        }

    }

    void OnDrag(Vector2 delta)
    {
    }
    #endregion
    /// <summary>
    /// Creates a CardButton prefab under Parent showing the card. It is placed at the last touch
    /// point moved to centre-origin coordinates, e.g. a touch at (800, 450) on a 1280×720 screen
    /// gives (160, 90).
    /// </summary>
    private void CreateCard(Card card)
    {
        cardObj = NGUITools.AddChild(Parent, Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
        CardButton cardButton = cardObj.GetComponent<CardButton>();
        CardButton.Property prop = new CardButton.Property();
        prop.card = card;
        prop.enableState = CardEnable.Normal;
        prop.isUsing = false;
        prop.sortType = SortType.Rank;
        prop.isLockShow = false;
        cardButton.ShowCardButton(prop);
        cardButton.EnableSurpassPoint(false);

        cardObj.transform.localPosition = new Vector3(UICamera.lastTouchPosition.x - Main.Instance.GetGameeScreenSize().x / 2, UICamera.lastTouchPosition.y - Main.Instance.GetGameeScreenSize().y / 2, 0);
    }

    /// <summary>
    /// Sets the Check marker. Fragment progress is computed as in ShowCardData, rank-up materials
    /// are checked next, and then the star range picks which tests light it.
    /// </summary>
    private void ShowCheckPoint(Card checkcard)
    {
        int fragmentId;
        int fragmentHave;
        int fragmentMax;
        if (checkcard.Info.Type != CardType.Fragment)
        {
            fragmentId = CommonData.Instance.SurpassDataTable.GetSurpassData(checkcard.InfoID).FragmentID;
            fragmentHave = GameApp.Instance.SelfData.fragment[fragmentId];
        }
        else { fragmentHave = GameApp.Instance.SelfData.fragment[checkcard.InfoID]; }
        fragmentMax = 0;
        if (checkcard.Info.Type != CardType.Fragment)
        {
            fragmentMax = CommonData.Instance.GameSettings.SurpassFragment(checkcard.Star + 1);
        }
        else
        {
            fragmentMax = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(checkcard.Info.ID)).Star);
        }
        // At or past the wake-up star limit the fragment target becomes 99999999, so owned
        // fragments cannot meet it.
        if (checkcard.Star >= GameApp.Instance.SelfData.WakeupStarLimit)
        {
            fragmentMax = 99999999;
        }


        bool canRankUp = true;
        // Cards without rank-up data, and fragment items, are treated as unable to rank up.
        RankupData rankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData(checkcard.InfoID);
        Dictionary<int, List<Card>> MaterialInBag = new Dictionary<int, List<Card>>();


        if (rankUpData != null && checkcard.Info.Type != CardType.Fragment)
        {
            #region  check material for ranking up
            // Owned cards for each distinct material ID are collected once per ID, in the reverse
            // of CardSorting's level order.
            for (int i = 0; i < rankUpData.Materials.Count; i++)
            {
                if (!MaterialInBag.ContainsKey(rankUpData.Materials[i]))
                {
                    List<Card> MartialList = GetMatrialListInBag(rankUpData.Materials[i]);
                    CardSorting.SortCards(MartialList, SortType.LV);
                    MartialList.Reverse();
                    MaterialInBag.Add(rankUpData.Materials[i], MartialList);
                }
            }

            //目前仅用于判断材料是否满足，数量上的卡片应该要重新取一遍，从卡册中取
            List<Card> CardInMaterialPN = GenerateMaterialList(rankUpData, MaterialInBag);
            // Each chosen material's owned amount must reach rankUpData.Amount at the same index.
            // The amount comes from the first album entry with that InfoID, or is 0 if there is
            // none; the first shortfall ends the check.
            for (int i = 0; i < CardInMaterialPN.Count; i++)
            {
                int materialCurrAmount = 0;
                Card cardkind = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == CardInMaterialPN[i].InfoID);
                if (cardkind != null) { materialCurrAmount = cardkind.Amount; }
                if (materialCurrAmount < rankUpData.Amount[i])
                {
                    canRankUp = false;
                    break;
                }
            }
            #endregion
        }
        else { canRankUp = false; }
        // Below 5 stars, enough fragments or a possible rank-up lights the marker. Within the
        // wake-up range, with quality and level at or above the wake-up requirements, a possible
        // wake-up or rank-up does. Otherwise only a rank-up does.
        if (showCard.Star < 5)
        {
            if (fragmentHave >= fragmentMax || canRankUp == true)
            {
                Check.enabled = true;
            }
            else
            {
                Check.enabled = false;
            }
        }
        else if ((showCard.Star < GameApp.Instance.SelfData.WakeupStarLimit) && (showCard.Info.QualityValue >= GameApp.Instance.SelfData.WakeupQualityRequire) && (showCard.Level >= GameApp.Instance.SelfData.WakeupLvRequire))
        {
            if (CheckCanWakeUp() || canRankUp == true)
            {
                Check.enabled = true;
            }
            else
            {
                Check.enabled = false;
            }
        }
        else
        {
            if (canRankUp == true)
            {
                Check.enabled = true;
            }
            else
            {
                Check.enabled = false;
            }
        }
    }
    /// <summary>
    /// True when every wake-up material is owned in the required amount. Index 0 is checked against
    /// the card's own fragment count from the surpass table; every later index is checked against
    /// an album card's Amount, and a missing album card fails.
    /// </summary>
    private bool CheckCanWakeUp()
    {
        // Key built as in ShowCardData: InfoID without its last two digits plus the wake-up count.
        Game.WakeupData wakeUpData = CommonData.Instance.WakeupDataTable.GetWakeupData(showCard.InfoID / 100 * 100 + showCard.Wakeup);
        Dictionary<int, List<Card>> MaterialInBag = new Dictionary<int, List<Card>>();
        for (int i = 0; i < wakeUpData.Materials.Count; i++)
        {
            if (!MaterialInBag.ContainsKey(wakeUpData.Materials[i]))
            {
                List<Card> MartialList = GetMatrialListInBag(wakeUpData.Materials[i]);
                CardSorting.SortCards(MartialList, SortType.LV);
                MartialList.Reverse();
                MaterialInBag.Add(wakeUpData.Materials[i], MartialList);
            }
        }

        //目前仅用于判断材料是否满足，数量上的卡片应该要重新取一遍，从卡册中取
        List<Card> MaterialList = new List<Card>();
        MaterialList = GenerateMaterialList(wakeUpData, MaterialInBag);

        for (int i = 0; i < MaterialList.Count; i++)
        {
            if (i != 0)
            {
                Card cardkind = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == MaterialList[i].InfoID);
                if (cardkind == null) { return false; }
                if (cardkind.Amount < wakeUpData.Amount[i]) { return false; }
            }
            else if (GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(showCard.InfoID).FragmentID] < wakeUpData.Amount[i])
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Returns every album card whose InfoID equals id, in album order; the list is empty when none
    /// match.
    /// </summary>
    List<Card> GetMatrialListInBag(int id)
    {
        List<Card> SortCardlist = new List<Card>();
        SortCardlist = MainUIGeneral.GetCardAlbumList();
        List<Card> ctemp = new List<Card>();
        for (int i = 0; i < SortCardlist.Count; i++)
        {
            if (SortCardlist[i].InfoID == id)
            {
                ctemp.Add(SortCardlist[i]);
            }
        }
        return ctemp;
    }
    /// <summary>
    /// Builds a level-1 card with every skill at level 1 and ID "-1", for a card ID that may not be
    /// owned.
    /// </summary>
    Card GenerateDefaultCard(int cardID)
    {
        Card card = new Card();
        card.Info = CommonData.Instance.FindCardInfo(cardID);
        card.Level = 1;
        for (int i = 0; i < card.SkillLevelList.Length; i++)
        {
            card.SkillLevelList[i] = 1;
        }
        card.ID = "-1";
        return card;
    }
    /// <summary>
    /// Picks one card per non-zero wake-up material: the first album card with that InfoID when the
    /// bag has the ID, otherwise a default card. The bag lists are copied, so the caller's lists
    /// are left unchanged.
    /// </summary>
    List<Card> GenerateMaterialList(WakeupData wakeupData, Dictionary<int, List<Card>> materialInBag)
    {
        List<Card> MaterialUseList = new List<Card>();

        //Deep Copy
        Dictionary<int, List<Card>> materialInBag2 = new Dictionary<int, List<Card>>();
        foreach (int i in materialInBag.Keys)
        {
            List<Card> tempcard = new List<Card>();
            tempcard.AddRange(materialInBag[i]);
            materialInBag2.Add(i, tempcard);
        }


        for (int j = 0; j < wakeupData.Materials.Count; j++)
        {
            if (wakeupData.Materials[j] != 0)
            {
                Card materialCard = GenerateDefaultCard(wakeupData.Materials[j]);

                if (materialInBag2.ContainsKey(wakeupData.Materials[j]))
                {
                    Card cardkind = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == wakeupData.Materials[j]);
                    if (cardkind != null) { materialCard = cardkind; }
                }

                MaterialUseList.Add(materialCard);
            }
        }
        return MaterialUseList;
    }
    /// <summary>
    /// Rank-up version: each non-zero material takes the first card of the copied bag list for its
    /// ID and removes it, so a repeated ID takes the next card. For example, materials 501, 501
    /// with a bag of [A] give A and then a default 501 card.
    /// </summary>
    List<Card> GenerateMaterialList(RankupData rankUpData, Dictionary<int, List<Card>> materialInBag)
    {
        List<Card> MaterialUseList = new List<Card>();

        //Deep Copy
        Dictionary<int, List<Card>> materialInBag2 = new Dictionary<int, List<Card>>();
        foreach (int i in materialInBag.Keys)
        {
            List<Card> tempcard = new List<Card>();
            tempcard.AddRange(materialInBag[i]);
            materialInBag2.Add(i, tempcard);
        }

        for (int i = 0; i < rankUpData.Materials.Count; i++)
        {
            if (rankUpData.Materials[i] != 0)
            {
                Card findcard = GenerateDefaultCard(rankUpData.Materials[i]);
                if (materialInBag2.ContainsKey(rankUpData.Materials[i]))
                {
                    List<Card> matchcard = materialInBag2[rankUpData.Materials[i]];
                    if (matchcard.Count > 0)
                    {
                        findcard = matchcard[0];
                        matchcard.Remove(findcard);
                    }
                }
                MaterialUseList.Add(findcard);
            }
        }

        return MaterialUseList;
    }
    void DestroyCard()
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
