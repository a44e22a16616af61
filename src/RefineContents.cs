/*
 * Shows a refine (rank-up) panel for one card: a before/after pair of card buttons, before/after
 * stat labels, the required material cards with owned/needed counts and the silver charge, with
 * the confirm button styled as ready or blocked. ShowRefineWindow fills the shared fields
 * DataCard, CardRankUpData, RefineData, OnRefine and TipType. OnBtnClicked reads those fields to
 * either send a rank-up request or show a tip for the recorded reason. The server reply arrives
 * through OnRefineMsgRecive, which Start registers. It plays an effect, and SfxAnimationFinish
 * then shows the power change, refreshes the owning strengthen page and destroys this panel.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Game;

public class RefineContents : MonoBehaviour
{
    public GameObject CardButton;
    public UILabel Namelabel;
    public UILabel TitleLabel;
    public UILabel AF_Level;
    public UILabel BF_Level;
    public UILabel AF_Hp;
    public UILabel BF_Hp;
    public UILabel AF_Int;
    public UILabel BF_Int;
    public UILabel AF_Str;
    public UILabel BF_Str;
    public UILabel AF_Sp;
    public UILabel BF_Sp;
    public UISprite NextSprite;
    public GameObject CardPos;
    public GameObject AFCardPos;
    public GameObject Ok_Btn;
    public UILabel StartLabel;
    public UILabel Price;
    public UILabel SkillLabel;
    public List<GameObject> DataPos;
    public List<UILabel> UseAmount;
    public List<GameObject> Refine_Sfx;
    public GameObject StartSfx;
    public StrengthenPage strengthenPage;
    public UILabel LevelLabel;
    public GameObject BFCardPosObj;
    public GameObject AfCardPosObj;
    public GameObject AmountPosObj;
    public GameObject DataPosObj;
    public UILabel NotOpenLabel;

    private GameObject sfx;
    /// <summary>
    /// One slot per entry of CardRankUpData.m_Materials, in the same order. Each slot holds the
    /// first album card whose InfoID matches, or null when none is owned. Index i lines up with
    /// DataPos[i], UseAmount[i] and CardRankUpData.Amount[i].
    /// </summary>
    private List<Card> RefineData;
    private Card DataCard;
    private RankupData CardRankUpData;
    private GameObject Tip;
    private GameObject CardsObj;
    private GameObject AFCardsObj;
    /// <summary>
    /// Set to true when a rank-up request is sent. It is cleared by an error reply or after the
    /// success effect ends, so clicks made while a request is pending send nothing more.
    /// </summary>
    private bool IsRefine;
    /// <summary>
    /// Material buttons created by SetRefineCards. Each ShowRefineWindow destroys and clears them
    /// first, so refreshing the panel does not stack duplicates.
    /// </summary>
    private List<GameObject> RefineCards = new List<GameObject>();
    /// <summary>
    /// Reset to true at the start of each ShowRefineWindow and cleared by any failed check. TipType
    /// keeps only the reason of the last check that failed.
    /// </summary>
    private bool OnRefine = true;
    private int[] LevelUpData = new int[] { 1, 10, 30, 50, 70 };
    /// <summary>
    /// Indexed by skill slot 0 to 3 and compared against the card's current m_Refine in the skill
    /// loop of ShowRefineWindow.
    /// </summary>
    private int[] OpenLevel = new int[] { 1, 3, 5, 7 };
    /// <summary>
    /// Total power of the owner card before the refine and with the previewed card equipped.
    /// SfxAnimationFinish shows the difference: for example, 1200 and 1350 gives +150.
    /// </summary>
    private int oldPowerValue, newPowerValue;
    string SkillInfo;

    /// <summary>
    /// Holds "Level", "Silver", "Data" or "Amount" as set in this class. OnBtnClicked and
    /// CheckPrice branch on it.
    /// </summary>
    private string TipType;

    public List<Card> CardList
    {
        get
        {
            // Every read calls GetCardAlbumList again, including each pass of the material search
            // loop in ShowRefineWindow.
            return MainUIGeneral.GetCardAlbumList();
        }
    }

    /// <summary>
    /// Can be called again on a live panel, for instance by the MaterialGuide callback, to refresh
    /// the counts. It reuses the existing before/after buttons and rebuilds the material buttons.
    /// </summary>
    public void ShowRefineWindow(Card Data)
    {
        RefineData = new List<Card>();
        Card RefineCard;
        OnRefine = true;

        DataCard = Data;
        CardRankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData(DataCard.InfoID);

        // With no rank-up entry for this card, the method returns before touching any UI, so the
        // panel keeps whatever it showed before.
        if(CardRankUpData == null)
        {
            return;
        }

        // The preview card comes from the next rank's info but copies level, surpass times and
        // skill levels from the current card, so the after stats compare like for like.
        RefineCard = GenerateDefaultCard(CardRankUpData.m_NextRankInfoID);
        RefineCard.Level = DataCard.Level;
        RefineCard.SurpassTimes = DataCard.SurpassTimes;
        RefineCard.SkillLevelList = DataCard.SkillLevelList;

        // The before button is created once, reparented under BFCardPosObj and placed at CardPos's
        // local position. Later calls only rebind its card.
        if (CardsObj == null)
        {
            CardsObj = NGUITools.AddChild(gameObject, CardButton);
            SetCardButton(CardsObj.GetComponent<CardButton>(), Data);
            CardsObj.transform.parent = BFCardPosObj.transform;
            CardsObj.transform.localPosition = CardPos.transform.localPosition;
        }
        else
        {
            SetCardButton(CardsObj.GetComponent<CardButton>(), Data);
        }


        if (AFCardsObj == null)
        {
            AFCardsObj = NGUITools.AddChild(gameObject, CardButton);
            SetCardButton(AFCardsObj.GetComponent<CardButton>(), RefineCard);
            AFCardsObj.transform.parent = AfCardPosObj.transform;
            AFCardsObj.transform.localPosition = AFCardPos.transform.localPosition;
        }
        else
        {
            SetCardButton(AFCardsObj.GetComponent<CardButton>(), RefineCard);
        }
        BF_Hp.text = string.Format(MainUIGeneral.FormatString(5000122), DataCard.HealthPoint.ToString());
		BF_Sp.text = string.Format(MainUIGeneral.FormatString(5000123), DataCard.SKillPoint.ToString());
		BF_Str.text = string.Format(MainUIGeneral.FormatString(5000124), DataCard.AttackValue.ToString());
		BF_Int.text = string.Format(MainUIGeneral.FormatString(5000125), DataCard.IntPoint.ToString());
        // Power is measured on the owner card (CardAlbum[DataCard.OwnerID]), passed as a one-card
        // team.
        oldPowerValue = FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID], new List<Card> { GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID] },
            GameApp.Instance.SelfData.MilitarySaintLevel, true).TotalPower;
        int indexEquip = -1;
        string LocalCardID = RefineCard.ID;
        // The owner's three equipment slots are scanned for this card. A match is pointed at the
        // placeholder ID "tempCardID", and the preview card is added to the album under that ID.
        // GetCardPower then sees the refined version equipped.
        for (int i = 0; i < 3; i++)
        {
            if (GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID].EquipmentList[i] == DataCard.ID)
            {
                GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID].EquipmentList[i] = "tempCardID";
                RefineCard.ID = "tempCardID";
                RefineCard.EquipEnchantValue = DataCard.EquipEnchantValue;
                GameApp.Instance.SelfData.CardAlbum.Add("tempCardID", RefineCard);
                indexEquip = i;
            }
        }
        // The album and slot changes must be undone right after the second power call: ID, slot
        // and placeholder entry are restored. If the card is not equipped, newPowerValue equals
        // oldPowerValue and the later tip shows no gain.
        if (indexEquip >= 0)
        {
            newPowerValue = FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID], new List<Card> { GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID] },
            GameApp.Instance.SelfData.MilitarySaintLevel, true).TotalPower;
            RefineCard.ID = LocalCardID;
            GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID].EquipmentList[indexEquip] = DataCard.ID;
            GameApp.Instance.SelfData.CardAlbum.Remove("tempCardID");
        }
        else
        {
            newPowerValue = oldPowerValue;
        }
        // Material buttons from an earlier call are destroyed before new ones are built.
        if (RefineCards.Count > 0)
        {
            for (int i = 0; i < RefineCards.Count; i++)
            {
                Destroy(RefineCards[i]);
            }
        }
        RefineCards.Clear();
        // Every amount label is blanked first; SetRefineCards fills only the slots that have a
        // material.
        for (int i = 0; i < UseAmount.Count; i++)
        {
            UseAmount[i].text = string.Empty;
        }

        //Ok按钮
        var okButton = Ok_Btn.GetComponent<UIButton>();
        if (CardRankUpData != null)
        {
            // After-refine stats come from the preview card built above.
            AF_Hp.text = string.Format(MainUIGeneral.FormatString(5000375), RefineCard.HealthPoint.ToString());
            AF_Sp.text = string.Format(MainUIGeneral.FormatString(5000376), RefineCard.SKillPoint.ToString());
            AF_Str.text = string.Format(MainUIGeneral.FormatString(5000377), RefineCard.AttackValue.ToString());
            AF_Int.text = string.Format(MainUIGeneral.FormatString(5000378), RefineCard.IntPoint.ToString());

            //进阶开启等级不足
            if (DataCard.Level >= CommonData.Instance.GameSettings.EquipRefineLVlimit(DataCard.Info.m_Refine))
            {
                // Level gate: the card's level must reach EquipRefineLVlimit for its current
                // m_Refine. Passing gives the ready sprite and a green outline; failing sets
                // TipType to "Level" and red styling.
                SetupBtn(Ok_Btn, "Ok_Btn");
                StartLabel.text = CommonData.Instance.TranslatedString(5000143);
                okButton.normalSprite = okButton.hoverSprite = okButton.disabledSprite = okButton.pressedSprite = "kf_n1_p013";
                StartLabel.effectColor = new Color(0f, 101f / 255f, 34f / 255f, 255f / 255f);
            }
            else
            {
                OnRefine = false;
                TipType = "Level";
                SetupBtn(Ok_Btn, "Ok_Btn");
                StartLabel.text = CommonData.Instance.TranslatedString(5006001);
                okButton.normalSprite = okButton.hoverSprite = okButton.disabledSprite = okButton.pressedSprite = "kf_n1_p015";
                StartLabel.effectColor = new Color(101f / 255f, 0f, 0f, 255f / 255f);
            }
            // The rank ceiling check runs after the level gate, so its text and styling replace
            // the level result. It also fills NotOpenLabel.
            if (DataCard.Info.m_Refine >= CommonData.Instance.GameSettings.EquipEvolutionRankLimit)
            {
                OnRefine = false;
                TipType = "Level";
                SetupBtn(Ok_Btn, "Ok_Btn");
                StartLabel.text = CommonData.Instance.TranslatedString(5063134);
                okButton.normalSprite = okButton.hoverSprite = okButton.disabledSprite = okButton.pressedSprite = "kf_n1_p015";
                StartLabel.effectColor = new Color(101f / 255f, 0f, 0f, 255f / 255f);
                NotOpenLabel.text = CommonData.Instance.TranslatedString(5000382);
            }

            // Example: with m_Materials {2001, 0}, slot 0 gets the first owned card with InfoID
            // 2001 or null. SetRefineCards ignores slot 1 because its ID is not above 0.
            for (int i = 0; i < CardRankUpData.m_Materials.Count; i++)
            {
                RefineData.Add(null);
                for (int j = 0; j < CardList.Count; j++)
                {
                    if (CardRankUpData.m_Materials[i] == CardList[j].InfoID)
                    {
                        RefineData[i] = CardList[j];
                        break;
                    }
                }
            }
            SetRefineCards(CardRankUpData.m_Materials, RefineData);
            Price.text = CardRankUpData.m_Charge.ToString();
            // The silver check runs after the material check, so a shortage of silver overrides
            // the material failure text and TipType.
            if (GameApp.Instance.SelfData.SilverCoin < CardRankUpData.m_Charge)
            {
                OnRefine = false;
                TipType = "Silver";
                SetupBtn(Ok_Btn, "Ok_Btn");
                StartLabel.text = CommonData.Instance.TranslatedString(5020008);
                okButton.normalSprite = okButton.hoverSprite = okButton.disabledSprite = okButton.pressedSprite = "kf_n1_p015";
                StartLabel.effectColor = new Color(101f / 255f, 0f, 0f, 255f / 255f);
            }
            else
            {
                Price.color = Color.white;
            }
        }
        else
        {
            // Clears the after labels and hides the arrow sprite, and labels the button with the
            // "Data" reason.
            OnRefine = false;
            TipType = "Data";
            AF_Hp.text = string.Empty;
            AF_Int.text = string.Empty;
            AF_Str.text = string.Empty;
            AF_Sp.text = string.Empty;
            NextSprite.enabled = false;
            StartLabel.text = CommonData.Instance.TranslatedString( 5063105 );
            okButton.normalSprite = okButton.hoverSprite = okButton.disabledSprite = okButton.pressedSprite = "kf_n1_p015";
            StartLabel.effectColor = new Color( 101f / 255f, 0f, 0f, 255f / 255f );
        }
        SkillInfo = string.Empty;
        for (int i = 0; i < 4; i++)
        {
            if (DataCard.Info.m_SkillIDs[i] != 0)
            {
                SkillLvInfo info = CommonData.Instance.SkillLvTable.GetLvInfo(DataCard.Info.m_SkillIDs[i], 1);
                string BeforeColor = string.Empty;
                string AfterColor = string.Empty;
                if (DataCard.Info.m_Refine < OpenLevel[i])
                {
                    BeforeColor = "[454545]";
                    AfterColor = "[-]";
                }
            }
        }
    }
    /// <summary>
    /// Besides binding the card, every call sets the shared Main.Instance.isLongPress flag to true.
    /// </summary>
    private void SetCardButton(CardButton cmpCardButton, Card card)
    {
        CardButton.Property cardProperty = new CardButton.Property();
        Main.Instance.isLongPress = true;

        cardProperty.card = card;
        cardProperty.enableState = CardEnable.Normal;
        cardProperty.isUsing = false;
        cardProperty.sortType = SortType.Rank;
        cardProperty.isLockShow = false;
        cardProperty.isAmountShow = false;


        cmpCardButton.ShowCardButton(cardProperty, false);
        cmpCardButton.EnableSurpassPoint(false);
    }

    //设置需要的进阶卡片
    private void SetRefineCards(List<int> UseRefine, List<Card> Data)
    {
        var okButton = Ok_Btn.GetComponent<UIButton>();
         // Data has one entry per material, built in ShowRefineWindow. UseRefine, DataPos,
         // UseAmount and CardRankUpData.Amount must each have at least that many entries.
         for (int i = 0; i < Data.Count; i++)
        {
            // Material IDs of 0 or less mark empty slots: no button, blank label.
            if (UseRefine[i] > 0)
            {
                if (Data[i] != null)
                {
                    GameObject RefineCard = NGUITools.AddChild(gameObject, CardButton);
                    CardButton Card = RefineCard.GetComponent<CardButton>();
                    CardButton.Property cardProperty = new CardButton.Property();
                    Main.Instance.isLongPress = true;

                    cardProperty.card = Data[i];
                    cardProperty.enableState = CardEnable.Normal;
                    cardProperty.isUsing = false;
                    cardProperty.sortType = SortType.Rank;
                    cardProperty.isLockShow = false;
                    cardProperty.isAmountShow = false;
                    Card.ShowCardButton(cardProperty, false);
                    Card.EnableSurpassPoint(false);
                    RefineCard.transform.parent = DataPosObj.transform;
                    RefineCard.transform.localPosition = DataPos[i].transform.localPosition;
                    RefineCard.transform.localScale = Vector3.one * 0.8f;
                    RefineCards.Add(RefineCard);

                    // The label shows owned/needed, for example "3/5". The owned count is the
                    // Amount of the first matching album card only; fewer than needed turns the
                    // label red and blocks the refine with TipType "Amount".
                    UseAmount[i].text = Data[i].Amount + "/" + CardRankUpData.Amount[i];
                    if (Data[i].Amount < CardRankUpData.Amount[i])
                    {
                        UseAmount[i].color = Color.red;
                        OnRefine = false;
                        TipType = "Amount";
                        StartLabel.text = CommonData.Instance.TranslatedString(5063003);
                        okButton.normalSprite = okButton.hoverSprite = okButton.disabledSprite = okButton.pressedSprite = "kf_n1_p015";
                        StartLabel.effectColor = new Color(101f / 255f, 0f, 0f, 255f / 255f);
                    }
                    else
                    {
                        UseAmount[i].color = Color.white;
                    }


                    // Old click handlers are cleared first, so a tap on the material opens
                    // EnterDropGuidePage exactly once.
                    var cardButton = RefineCard.gameObject.GetComponent<UIButton>();
                    cardButton.onClick.Clear();
                    EventDelegate.Add(cardButton.onClick, new EventDelegate.Callback(EnterDropGuidePage));
                    MainUIGeneral.AddCourseButton(cardButton.gameObject, "ContingentPage", "card");
                }
                else//未拥有所需卡片
                {
                    // For a material that is not owned, a default card for that ID is shown in the
                    // disabled state. The label reads "0/needed" and the refine is blocked.
                    GameObject RefineCard = NGUITools.AddChild(gameObject, CardButton);
                    CardButton Card = RefineCard.GetComponent<CardButton>();
                    CardButton.Property cardProperty = new CardButton.Property();
                    Main.Instance.isLongPress = true;

                    cardProperty.card = MainUIGeneral.GenerateDefaultCard(UseRefine[i], false);
                    cardProperty.enableState = CardEnable.Normal;
                    cardProperty.isUsing = false;
                    cardProperty.sortType = SortType.Rank;
                    cardProperty.isLockShow = false;
                    cardProperty.isAmountShow = false;
                    Card.ShowCardButton(cardProperty, false);

                    Card.EnableSurpassPoint(false);
                    Card.ShowEnableCardState(CardEnable.Disable);
                    RefineCard.transform.parent = DataPosObj.transform;
                    RefineCard.transform.localPosition = DataPos[i].transform.localPosition;
                    RefineCard.transform.localScale = Vector3.one * 0.8f;
                    RefineCards.Add(RefineCard);

                    UseAmount[i].text = "0" + "/" + CardRankUpData.Amount[i];
                    UseAmount[i].color = Color.red;
                    OnRefine = false;
                    TipType = "Amount";
                    StartLabel.text = CommonData.Instance.TranslatedString(5063003);
                    okButton.normalSprite = okButton.hoverSprite = okButton.disabledSprite = okButton.pressedSprite = "kf_n1_p015";
                    StartLabel.effectColor = new Color(101f / 255f, 0f, 0f, 255f / 255f);

                    var cardButton = RefineCard.gameObject.GetComponent<UIButton>();
                    cardButton.onClick.Clear();
                    EventDelegate.Add(cardButton.onClick, new EventDelegate.Callback(EnterDropGuidePage));
                    MainUIGeneral.AddCourseButton(cardButton.gameObject, "ContingentPage", "card");
                }
            }
            else
            {
                UseAmount[i].text = string.Empty;
            }

        }
    }

    /// <summary>
    /// UIButton.current identifies which material button was tapped. Craftable materials (present
    /// in MaterialSyntheticTable) open the guide with a callback that reruns
    /// ShowRefineWindow(DataCard) so counts refresh after crafting. Other materials open the guide
    /// in drop-source mode with no callback.
    /// </summary>
    public void EnterDropGuidePage()
    {
        var card =
            UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard;

        if (CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(card.InfoID))
        {
            var go =
                NGUITools.AddChild(gameObject,
                Resources.Load("UILocal/Prefabs/MaterialGuide") as GameObject);

            go.transform.localPosition = new Vector3(0, 0, -520);
            go.GetComponent<MaterialGuide>().SetCardData(card);
            go.GetComponent<MaterialGuide>().SetPageManager(Main.Instance.PageManager);
            go.GetComponent<MaterialGuide>().SetDelegate(() => { ShowRefineWindow(DataCard); },null);
            go.GetComponent<MaterialGuide>().PopPagePrefabs = strengthenPage.contents;
            strengthenPage.UseType = 0;
        }
        else
        {
            var go =
                NGUITools.AddChild(gameObject,
                Resources.Load("UILocal/Prefabs/MaterialGuide") as GameObject);

            go.transform.localPosition = new Vector3(0, 0, -520);
            go.GetComponent<MaterialGuide>().SetDropSource(card);
            go.GetComponent<MaterialGuide>().SetPageManager(Main.Instance.PageManager);
            go.GetComponent<MaterialGuide>().PopPagePrefabs = strengthenPage.contents;
            strengthenPage.UseType = 0;
        }
    }

    /// <summary>
    /// Clearing onClick before adding keeps a single OnBtnClicked handler across repeated
    /// ShowRefineWindow calls.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton uiButton = button.GetComponent<UIButton>();
        uiButton.onClick.Clear();
        EventDelegate.Add(uiButton.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "ContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    //按钮点击
    private void OnBtnClicked()
    {
        // IsClickBtn is a shared guard: once set here, further clicks return at once until other
        // code clears it.
        if (GameApp.Instance.SelfData.IsClickBtn)
            return;
        GameApp.Instance.SelfData.IsClickBtn = true;
        Main.Instance.BtnClickCDByChangeLevel();
        // The rank ceiling is checked again at click time and shows its tip whatever OnRefine
        // holds.
        if (DataCard.Info.m_Refine >= CommonData.Instance.GameSettings.EquipEvolutionRankLimit)
        {
            SetupTeamGroupTip(CommonData.Instance.TranslatedString( 5000382 ));
            return;
        }
        // Silver is checked again with the current balance. A shortage opens a message box whose
        // confirm action leads to EnterStoreBuyMoneyPage.
        if (GameApp.Instance.SelfData.SilverCoin < CardRankUpData.m_Charge)
        {
            UIMessageBox.Show( gameObject.GetComponent<UIPanel>(), 5020008, 5063112, 5000608, EnterStoreBuyMoneyPage, 5000661, null );
            IsRefine = false;
            return;
        }
        // The request is sent only if every check passed and none is pending. Null slots and
        // preview cards with ID "-1" are left out of the used IDs.
        if (OnRefine && IsRefine == false)
        {
            IsRefine = true;
            List<string> UseCardID = new List<string>();
            for (int k = 0; k < RefineData.Count; k++)
            {
                if (RefineData[k] != null && RefineData[k].ID != "-1")
                {
                    UseCardID.Add(RefineData[k].ID);
                }
            }
            GameApp.Instance.MsgHandler.CardRankup(DataCard.ID, UseCardID, CardRankUpData.NextRankInfoID, false);
        }
        else
        {
            // On a blocked refine, any tip still shown is removed and one matching TipType is
            // shown. An unrecognised TipType shows nothing.
            DestoryTipImmediately();

            if (TipType == "Level")
            {
                SetupTeamGroupTip(CommonData.Instance.TranslatedString(5000207));
            }
            else if (TipType == "Silver")
            {
                SetupTeamGroupTip(CommonData.Instance.TranslatedString(5000179));
            }
            else if (TipType == "Data")
            {
                SetupTeamGroupTip(CommonData.Instance.TranslatedString(5000228));
            }
            else if (TipType == "Amount")
            {
                SetupTeamGroupTip(CommonData.Instance.TranslatedString(5063003));
            }
        }
    }

    #region 全局提示
    /// <summary>
    /// Only the latest tip is kept in Tip, so DestoryTipImmediately can remove that one alone.
    /// </summary>
    private void SetupTeamGroupTip(string info)
    {
        Tip = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
        Tip.GetComponent<AllTip>().ShowTip(info);
    }

    //立即结束所有提示
    private void DestoryTipImmediately()
    {
        if (Tip != null)
        {
            Destroy(Tip);
        }
    }
    #endregion


    #region 花钱购买货币
    /// <summary>
    /// 进入商城宝石购买页面
    /// </summary>
    public void EnterStoreBuyMoneyPage()
    {
        // CheckPrice is handed over as the callback for when buying money finishes.
        Main.Instance.topFrame.BuyMoneyMessage(CheckPrice);
    }

    public void CheckPrice()
    {
        var okButton = Ok_Btn.GetComponent<UIButton>();
        List<int> MoneyPrice = CommonData.Instance.GameSettings.EquipUpMoney(DataCard.Info.Quality);

        // The button is re-enabled only when silver was the recorded reason and the new balance
        // covers the charge.
        if (TipType == "Silver")
        {
            if (GameApp.Instance.SelfData.SilverCoin < CardRankUpData.m_Charge)
            {
                okButton.normalSprite = okButton.hoverSprite = okButton.disabledSprite = okButton.pressedSprite = "kf_n1_p015";
                StartLabel.effectColor = new Color(101f / 255f, 0f, 0f, 255f / 255f);
            }
            else
            {
                Price.color = Color.white;
                OnRefine = true;
                okButton.normalSprite = okButton.hoverSprite = okButton.disabledSprite = okButton.pressedSprite = "kf_n1_p013";
                StartLabel.effectColor = new Color(0f, 101f / 255f, 34f / 255f, 255f / 255f);
            }
        }
    }
    #endregion


    private void Start()
    {
        // Assigning the listener replaces any handler set earlier for rank-up replies.
        GameApp.Instance.MsgHandler.Listener.OnCardRankup = OnRefineMsgRecive;
        TitleLabel.text = CommonData.Instance.TranslatedString(5000143);
        Main.Instance.topFrame.OnBuyMoney = null;
    }

    private void OnRefineMsgRecive(WebMsg msg)
    {
        // The course step advances before the reply is inspected, whatever its error code.
        CourseManager.Instance.NextStepForSendMessage();
        CardRankupMsg rankupMsg = (CardRankupMsg)msg;

        // On success the effect shows the next rank's card and IsOk is held false until the effect
        // ends. An error code resets IsRefine so the player can retry.
        if (rankupMsg.ErrorCode == (int)ErrorCode.None)
        {
            if (rankupMsg.m_Result)
            {
                MessageHandler MH = GameApp.Instance.MsgHandler;
                MH.sendResponse(true);
                GameAudioManager.PlaySound("Sound/UI/UI_equip_refine");
                sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/RefineSFX") as GameObject);
                sfx.GetComponent<RefineSFX>().ShowSFX(GenerateDefaultCard(CardRankUpData.m_NextRankInfoID));
                strengthenPage.IsOk = false;
                StartCoroutine(SfxAnimationFinish());
            }


        }
        else
        {
            IsRefine = false;
        }
    }
    /// <summary>
    /// The power tip appears after 1.5 s, for example showing +150 from 1200. After 2 s more, the
    /// card is reloaded by ID, passed to strengthenPage, and this panel is destroyed.
    /// </summary>
    private IEnumerator SfxAnimationFinish()
    {
        yield return new WaitForSeconds(1.5f);
        AddPowerTip.Show(gameObject, GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID].Info.ShortName,
            newPowerValue - oldPowerValue, oldPowerValue);
        yield return new WaitForSeconds(2f);
        Destroy(sfx);
        IsRefine = false;
        OnRefine = true;
        Main.Instance.topFrame.Refresh();
        strengthenPage.IsOk = true;
        DataCard = MainUIGeneral.GetCardbyID(DataCard.ID);
        strengthenPage.DataCard = DataCard;
        strengthenPage.ResetStrenthen();
        Destroy(gameObject);
    }

    /// <summary>
    /// Builds a card that is not in the album: level 1, all skill levels 1, and ID "-1", which
    /// OnBtnClicked uses to leave it out of requests.
    /// </summary>
    private Card GenerateDefaultCard(int cardID)
    {
        Card nowCard;

        nowCard = new Card();
        nowCard.Info = CommonData.Instance.FindCardInfo(cardID);
        nowCard.Level = 1;
        for (int i = 0; i < nowCard.SkillLevelList.Length; i++)
        {
            nowCard.SkillLevelList[i] = 1;
        }
        nowCard.ID = "-1";

        return nowCard;
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
        // Runs however the panel is destroyed, so strengthenPage.IsOk is restored even if the
        // effect is cut short.
        strengthenPage.IsOk = true;
    }
}
