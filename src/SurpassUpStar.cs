/*
 * Drives the equipment star-up panel. ShowRefineWindow takes an equipment card and finds its owner
 * card. From the owner's ID and the current star it looks up the required materials and skill
 * list, then fills the before and after stat labels, the material buttons and the skill text. As
 * it runs its checks (level, material amounts, silver), it clears OnSurpass and records the last
 * failing reason in TipType. OnBtnClicked then either sends the star-up request or shows the tip
 * for that reason. On success, effects play and SfxAnimationFinish reloads the card and calls
 * ShowRefineWindow again, which rebuilds the whole view from fresh data.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class SurpassUpStar : MonoBehaviour
{
    public GameObject CardButton;//卡牌组件

    public UILabel Namelabel;//卡牌原始的名字
	public UILabel TitleLabel;//界面标题
    public UILabel AF_Hp;//突破的hp变化数值
    public UILabel BF_Hp;//突破前的hp数值
    public UILabel AF_Int;//突破的int变化数值
    public UILabel BF_Int;//突破前的int数值
    public UILabel AF_Str;//突破的str变化数值
    public UILabel BF_Str;//突破前的str数值
    public UILabel AF_Sp;//突破的sp变化数值
    public UILabel BF_Sp;//突破前的sp数值

    public UISprite NextSprite;//等级标签

    public GameObject CardPos;//卡牌的位置

    public GameObject Ok_Btn;//OK按钮
    public UILabel StartLabel;//OK按钮text
    public UILabel Price;//突破的价格

    public UILabel SkillLabel;//技能界面的

    public List<GameObject> DataPos;//突破所用材料的位置

    public List<UILabel> UseAmount;//突破使用材料的个数

    public List<GameObject> Refine_Sfx;//突破的特效

    public GameObject StartSfx;//按钮特效

    public StrengthenPage strengthenPage;

    public UILabel LevelLabel;

    public GameObject BFCardPosObj;

    public GameObject AmountPosObj;

    public GameObject DataPosObj;

    public UILabel NotOpenLabel; //未开放突破

    private GameObject sfx;  //突破界面的特效对象
    private string UserID; //突破的用户id
    private Card UserCard; //突破的用户卡牌信息
    /// <summary>
    /// Holds one slot per required material, in the same order as CardSurpassUpData.m_Materials, so
    /// index i also addresses DataPos, UseAmount, Refine_Sfx and Amount. A slot is null when the
    /// player owns no card with that material ID.
    /// </summary>
    private List<Card> SurpassData;//突破材料数据
    private Card DataCard; //卡牌突破前数据
    private ESurpassMaterial CardSurpassUpData; //需要消耗的东西
    private EquipSkill CardSkillData;//卡牌的技能
    private GameObject Tip; //需求的提示
    private GameObject CardsObj; //卡牌突破前的obj
    private GameObject AFCardsObj; //卡牌突破后的obj
    /// <summary>
    /// True from the moment a request is sent until SfxAnimationFinish or a failure reply resets
    /// it, so a second click cannot send a duplicate request.
    /// </summary>
    private bool IsSurpass;//是否可以开始突破
    /// <summary>
    /// True only while every check in ShowRefineWindow and SetSurpassCards has passed. Each check
    /// that fails sets it false.
    /// </summary>
    private bool OnSurpass = true;
    //突破所需数据
    private int old_Level;
    private int old_Hp;
    private int old_Int;
    private int old_Str;
    private int old_Sp;
    /// <summary>
    /// Material buttons created by SetSurpassCards. They are kept here so the next ShowRefineWindow
    /// call can destroy them before building new ones.
    /// </summary>
    private List<GameObject> SurpassCards=new List<GameObject>();//突破材料的UI对象
    private string SkillInfo;//技能界面说明的替代文本
    private int[] LevelUpData=new int[]{1,10,30,50,70};//突破等级数据
    private int[] SkillType=new int[]{0,1,2};
    /// <summary>
    /// Holds one of "Level", "Amount", "Silver" or "Data", naming the last check that failed, or is
    /// empty when none failed. OnBtnClicked picks its tip text from it.
    /// </summary>
    private string TipType;
    public List<Card> CardList//获取玩家拥有的卡牌
    {
        // The album is fetched again through MainUIGeneral on every access, so loops that read
        // CardList see the current album.
        get { return MainUIGeneral.GetCardAlbumList(); }
    }

    /// <summary>
    /// 突破界面信息传入
    /// </summary>
    /// <param name="Data"></param>
    public void ShowRefineWindow(Card Data)
    {
        // Resets the flags and the button look on every call, because the checks below only ever
        // switch things to the blocked state.
        IsSurpass = false;
        OnSurpass = true;
        TipType = string.Empty;
        // Gives all four button states the same sprite, so the button looks the same when hovered
        // or pressed. The blocked checks below swap this sprite together with the red-tinted label
        // outline.
        Ok_Btn.GetComponent<UIButton>().normalSprite = 
            Ok_Btn.GetComponent<UIButton>().hoverSprite = 
            Ok_Btn.GetComponent<UIButton>().disabledSprite = 
            Ok_Btn.GetComponent<UIButton>().pressedSprite = "kf_n1_p013";
        StartLabel.effectColor = new Color(0,0.39607843137254901960784313725490f,0.13333333333333333333333333333333f, 1.0f);
        UIButton ok = Ok_Btn.GetComponent<UIButton>();
        SurpassData = new List<Card>();
        DataCard = Data;
        UserID = DataCard.OwnerID;
        UserCard = MainUIGeneral.GetCardbyID(UserID);
        // Builds the table key from the owner's ID rounded down to a hundred plus the next star.
        // For example, InfoID 123456 at star 2 gives 123403. Once the next star reaches
        // EquipStarLimit the suffix is capped at 5, so with a limit of 5 and star 4 the key is
        // 123405.
        int Key = ((UserCard.InfoID / 100) * 100) + DataCard.Star + 1;
        if (DataCard.Star + 1 >= CommonData.Instance.GameSettings.EquipStarLimit)
        {
            Key = ((UserCard.InfoID / 100) * 100) + 5;
        }
        // Usage divided by 100 selects the weapon, armor or accessory column of the same table
        // row. For any other value CardSurpassUpData keeps whatever the previous call left in it.
        if (DataCard.Info.Usage / 100 == 9001)
        {
            CardSurpassUpData =
                CommonData.Instance.ESurpassMaterialTable.
                GetFirstESurpassMaterial(CommonData.Instance.EquipSurpassTable.Data[Key].WeaponID);
        }
        else
            if (DataCard.Info.Usage / 100 == 9002)
            {
                CardSurpassUpData =
                    CommonData.Instance.ESurpassMaterialTable.
                GetFirstESurpassMaterial(CommonData.Instance.EquipSurpassTable.Data[Key].ArmorID);
            }
            else
                if (DataCard.Info.Usage / 100 == 9003)
                {
                    CardSurpassUpData =
                        CommonData.Instance.ESurpassMaterialTable.
                        GetFirstESurpassMaterial(CommonData.Instance.EquipSurpassTable.Data[Key].AccessoriesID);
                }
        
        // The clone with one more SurpassTimes is used only to read its stats, so the "+" labels
        // show how the Card's own stat getters change after one more star-up.
        Card AFData = Data.Clone();
        AFData.SurpassTimes++;
        // Returns before any label or button is touched, so the panel keeps showing what the
        // previous call drew.
        if (CardSurpassUpData == null) //判断是否是未开放突破
        {
            return;
        }
        if (CardsObj == null)
        {
            CardsObj = NGUITools.AddChild(gameObject, CardButton);
            SetCardButton(CardsObj.GetComponent<CardButton>(), Data);
            CardsObj.transform.localPosition = CardPos.transform.localPosition;
        }
        else
        {
            SetCardButton(CardsObj.GetComponent<CardButton>(), Data);
        }
        Namelabel.text = DataCard.Info.Name;
        BF_Hp.text = string.Format(MainUIGeneral.FormatString(5000122), DataCard.HealthPoint.ToString());
        BF_Sp.text = string.Format(MainUIGeneral.FormatString(5000123), DataCard.SKillPoint.ToString());
        BF_Str.text = string.Format(MainUIGeneral.FormatString(5000124), DataCard.AttackValue.ToString());
        BF_Int.text = string.Format(MainUIGeneral.FormatString(5000125), DataCard.IntPoint.ToString());

        old_Level = DataCard.Info.m_Refine;
        old_Hp = DataCard.HealthPoint;
        old_Sp = DataCard.SKillPoint;
        old_Str = DataCard.AttackValue;
        old_Int = DataCard.IntPoint;

        #region
        LevelLabel.text = string.Empty;
        #endregion
        
        // Destroys the material buttons from the previous call before SetSurpassCards creates the
        // new set.
        if (SurpassCards.Count > 0)
        {
            for (int i = 0; i < SurpassCards.Count; i++)
            {
                Destroy(SurpassCards[i]);
            }
        }
        SurpassCards.Clear();
        // Blanks every amount label first, so slots without a material in this call show nothing.
        for (int i = 0; i < UseAmount.Count; i++)
		{
		    UseAmount[i].text = string.Empty;
        }
        // Stats, materials and price are only shown while the current star is below
        // EquipStarLimit. At the limit the else branch marks the case as "Data" and blanks the
        // gain labels.
        if (CardSurpassUpData!=null&&DataCard.Star<CommonData.Instance.GameSettings.EquipStarLimit)
        {
            AF_Hp.text = "+"+(AFData.HealthPoint - DataCard.HealthPoint).ToString();
            AF_Sp.text = "+" + (AFData.SKillPoint - DataCard.SKillPoint).ToString();
            AF_Str.text = "+"+(AFData.AttackValue - DataCard.AttackValue).ToString();
            AF_Int.text ="+"+ (AFData.IntPoint - DataCard.IntPoint).ToString();
            // The equipment level must reach the threshold that EquipSurpassSwitch gives for the
            // current star minus one.
            if (DataCard.Level>=CommonData.Instance.GameSettings.EquipSurpassSwitch(DataCard.Star-1))
            {
                SetupBtn(Ok_Btn, "Ok_Btn");
                StartLabel.text = CommonData.Instance.TranslatedString(5020013);
            }
            else
            {
                // Still wires the click handler, so pressing the blocked button reaches
                // OnBtnClicked and shows the level tip.
                OnSurpass = false;
                TipType = "Level";
                SetupBtn(Ok_Btn, "Ok_Btn");
                StartLabel.text = CommonData.Instance.TranslatedString(5006001);
                ok.normalSprite = ok.hoverSprite = ok.disabledSprite = ok.pressedSprite = "kf_n1_p015";
                StartLabel.effectColor = new Color(0.39607843137254901960784313725490f, 0, 0, 1.0f);
            }



            // For each required material ID, stores the first album card with that InfoID, or
            // null. Adding null first keeps the list length equal to the material count even when
            // nothing matches.
            for (int i = 0; i < CardSurpassUpData.m_Materials.Count; i++)
            {
                SurpassData.Add(null);
                for (int j = 0; j < CardList.Count; j++)
                {
                    if (CardSurpassUpData.m_Materials[i] == CardList[j].InfoID)
                    {
                        SurpassData[i] = CardList[j];
                        break;
                    }
                }
            }
            // Runs after the level check, so a material shortfall overwrites TipType "Level" with
            // "Amount". The silver check below then overwrites either one. When several checks
            // fail, the order of precedence is Silver, then Amount, then Level.
            SetSurpassCards(CardSurpassUpData.m_Materials, SurpassData);
            Price.text = CardSurpassUpData.m_Price.ToString();
            // Compares the coins at the time the panel is drawn. OnBtnClicked checks the price
            // again against the coins at the moment of the click.
            if (GameApp.Instance.SelfData.SilverCoin<CardSurpassUpData.m_Price)
            {
                OnSurpass = false;
                TipType = "Silver";
                ok.normalSprite = ok.hoverSprite = ok.disabledSprite = ok.pressedSprite = "kf_n1_p015";
                StartLabel.effectColor = new Color(0.39607843137254901960784313725490f, 0, 0, 1.0f);
            }
            else
            {
                Price.color = Color.white;
            }
        }
        else 
        {
            OnSurpass = false;
            TipType = "Data";
            AF_Hp.text = string.Empty;
            AF_Int.text = string.Empty;
            AF_Str.text = string.Empty;
            AF_Sp.text = string.Empty;
            StartLabel.text = CommonData.Instance.TranslatedString(5063105);
            ok.normalSprite = ok.hoverSprite = ok.disabledSprite = ok.pressedSprite = "kf_n1_p015";
            StartLabel.effectColor = new Color(0.39607843137254901960784313725490f, 0, 0, 1.0f);
        }


        // Builds the skill text separately from the star-up data, so it is filled in even when the
        // star limit has been reached.
        SkillInfo = string.Empty;
        // Adds offset 0, 1 or 2 from SkillType to the owner's base ID, according to the same Usage
        // category as above. For other categories CardSkillData also keeps its previous value.
        if (DataCard.Info.Usage / 100 == 9001)
        {
            CardSkillData =
                CommonData.Instance.EquipSkillTable.
                GetFirstEquipSkill((UserCard.InfoID / 100) * 100 + SkillType[0]);
        }
        else
            if (DataCard.Info.Usage / 100 == 9002)
            {
                
                CardSkillData =
                    CommonData.Instance.EquipSkillTable.
                    GetFirstEquipSkill((UserCard.InfoID / 100) * 100 + SkillType[1]);
            }
            else
                if (DataCard.Info.Usage / 100 == 9003)
                {
                    CardSkillData =
                        CommonData.Instance.EquipSkillTable.
                        GetFirstEquipSkill((UserCard.InfoID / 100) * 100 + SkillType[2]);
                }
        // With no skill data, SkillLabel is left unchanged from the previous call.
        if (CardSkillData == null) return;
        for (int i = 0; i < CardSkillData.m_SkillsID.Count; i++)
        {
            // A zero entry is skipped without consuming an index, so the "star i+1" numbering
            // follows the list positions.
            if (CardSkillData.m_SkillsID[i] != 0)
            {
                // Shows the description at skill level 1 only, whatever star the card has.
                SkillLvInfo info = CommonData.Instance.SkillLvTable.GetLvInfo(CardSkillData.m_SkillsID[i], 1);
                string colorOpen = string.Empty;
                string colorClose = string.Empty;
                // Skill i unlocks at star i+1. For example, at star 1 index 0 shows its
                // description in green, while index 1 and later are drawn entirely in grey through
                // NGUI's [rrggbb]…[-] colour tags.
                if (DataCard.Star < i + 1)
                {
                    colorOpen = "[909090]";
                    colorClose = "[-]";
                     SkillInfo+= colorOpen+ string.Format( MainUIGeneral.FormatString(5063109), i + 1) 
                         + " : \n" + CommonData.Instance.TranslatedSkillTip(info) + colorClose + "\n";
                }
                else
                {
                    colorOpen = "[3CFF40]";
                    colorClose = "[-]";
                    SkillInfo += string.Format( MainUIGeneral.FormatString(5063109), i + 1) 
                        + " : \n" + colorOpen + CommonData.Instance.TranslatedSkillTip(info) + colorClose + "\n";
                }
            }
        }
        SkillLabel.text =SkillInfo;
    }



    /// <summary>
    /// Shows a card in a plain state, with no lock or amount badge and no surpass points. It is
    /// used for the card being upgraded.
    /// </summary>
    private void SetCardButton(CardButton cmpCardButton, Card card)
    {
        CardButton.Property property = new CardButton.Property();
        Main.Instance.isLongPress = true;
        property.card = card;
        property.enableState = CardEnable.Normal;
        property.isUsing = false;
        property.sortType = SortType.Rank;
        property.isLockShow = false;
        property.isAmountShow = false;
        cmpCardButton.ShowCardButton(property, false);
        cmpCardButton.EnableSurpassPoint(false);
    }

    /// <summary>
    /// 设置所需卡牌材料的信息
    /// </summary>
    /// <param name="UseRefine"></param>
    /// <param name="Data"></param>
    private void SetSurpassCards(List<int> UseRefine, List<Card> Data)
    {
        UIButton ok = Ok_Btn.GetComponent<UIButton>();
        for (int i = 0; i < Data.Count; i++)
        {
            if (UseRefine[i] > 0)
            {
                if (Data[i] != null)//存在
                {
                    CardButton button = NGUITools.AddChild(gameObject, CardButton).GetComponent<CardButton>();
                    CardButton.Property property = new CardButton.Property();
                    Main.Instance.isLongPress = true;
                    property.card = Data[i];
                    property.enableState = CardEnable.Normal;
                    property.isUsing = false;
                    property.sortType = SortType.Rank;
                    property.isLockShow = false;
                    property.isAmountShow = false;
                    button.ShowCardButton(property, false);
                    button.EnableSurpassPoint(false);

                    button.gameObject.transform.localPosition = DataPos[i].transform.localPosition;
                    button.gameObject.transform.localScale = Vector3.one * 0.8f;
                    SurpassCards.Add(button.gameObject);
                    UseAmount[i].text = Data[i].Amount + "/" + CardSurpassUpData.Amount[i];
                    // For example, owning 3 of 5 required gives "3/5" in red and blocks the
                    // star-up. Owning 5 or more shows white.
                    if (Data[i].Amount < CardSurpassUpData.Amount[i])
                    {
                        UseAmount[i].color = Color.red;
                        OnSurpass = false;
                        TipType = "Amount";
                        StartLabel.text = CommonData.Instance.TranslatedString(5063003);
                        ok.normalSprite = ok.hoverSprite = ok.disabledSprite = ok.pressedSprite = "kf_n1_p015";
                        StartLabel.effectColor = new Color(0.39607843137254901960784313725490f, 0, 0, 1.0f);
                    }
                    else
                    {
                        UseAmount[i].color = Color.white;
                    }
                    UIButton MyButton = button.gameObject.GetComponent<UIButton>();
                    // Clears onClick before adding the handler so the button has only the
                    // EnterDropGuidePage handler.
                    MyButton.onClick.Clear();
                    EventDelegate.Add(MyButton.onClick, EnterDropGuidePage);
                    MainUIGeneral.AddCourseButton(MyButton.gameObject, "ContingentPage", "card");
                }
                else
                {
                    CardButton button = NGUITools.AddChild(gameObject, CardButton).GetComponent<CardButton>();
                    CardButton.Property property = new CardButton.Property();
                    Main.Instance.isLongPress = true;
                    // Builds a placeholder from the material ID so the missing item can still be
                    // clicked to open its acquisition guide.
                    property.card = MainUIGeneral.GenerateDefaultCard(UseRefine[i],false);
                    property.enableState = CardEnable.Normal;
                    property.isUsing = false;
                    property.sortType = SortType.Rank;
                    property.isLockShow = false;
                    property.isAmountShow = false;
                    button.ShowCardButton(property, false);
                    button.EnableSurpassPoint(false);
                    button.ShowEnableCardState(CardEnable.Disable);
                    button.gameObject.transform.localPosition = DataPos[i].transform.localPosition;
                    button.gameObject.transform.localScale = Vector3.one * 0.8f;
                    SurpassCards.Add(button.gameObject);
                    UseAmount[i].text = 0 + "/" + CardSurpassUpData.Amount[i];
                    UseAmount[i].color = Color.red;
                    OnSurpass = false;
                    TipType = "Amount";
                    StartLabel.text = CommonData.Instance.TranslatedString(5063003);
                    ok.normalSprite = ok.hoverSprite = ok.disabledSprite = ok.pressedSprite = "kf_n1_p015";
                    StartLabel.effectColor = new Color(0.39607843137254901960784313725490f, 0, 0, 1.0f);
                    UIButton MyButton = button.gameObject.GetComponent<UIButton>();
                    MyButton.onClick.Clear();
                    EventDelegate.Add(MyButton.onClick, EnterDropGuidePage);
                    MainUIGeneral.AddCourseButton(MyButton.gameObject, "ContingentPage", "card");
                }
            }
            else
            {
                UseAmount[i].text = string.Empty;
            }
        }
    }

    /// <summary>
    /// 跳转到卡牌获得界面
    /// </summary>
    public void EnterDropGuidePage()
    {
        // UIButton.current identifies which material button fired, because the same handler is
        // attached to all of them.
        Card Data = UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard;
        // Materials with an entry in the synthesis table open the guide in card-data mode, with a
        // callback that redraws this panel through ShowRefineWindow. Any other material opens the
        // drop-source view, which has no callback.
        if (CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(Data.InfoID))
        {
            GameObject guide = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/MaterialGuide") as GameObject);
                guide.transform.localPosition = new Vector3(0, 0, -520);
                guide.GetComponent<MaterialGuide>().SetCardData(Data);
                guide.GetComponent<MaterialGuide>().SetPageManager(Main.Instance.PageManager);
                guide.GetComponent<MaterialGuide>().SetDelegate(() =>
                {
                    ShowRefineWindow(DataCard);
                }, null);
                guide.GetComponent<MaterialGuide>().PopPagePrefabs = strengthenPage.contents;
                strengthenPage.UseType = 1;
        }
        else
        {
            GameObject guide = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/MaterialGuide") as GameObject);
            guide.transform.localPosition = new Vector3(0, 0, -520);
            guide.GetComponent<MaterialGuide>().SetDropSource(Data);
            guide.GetComponent<MaterialGuide>().SetPageManager(Main.Instance.PageManager);
            guide.GetComponent<MaterialGuide>().PopPagePrefabs = strengthenPage.contents;
            strengthenPage.UseType = 1;
        }
    }

    /// <summary>
    /// OK的按钮事件
    /// </summary>
    /// <param name="button"></param>
    /// <param name="courseNumber"></param>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton myButton = button.GetComponent<UIButton>();
        // ShowRefineWindow calls this on every redraw, and clearing first keeps OnBtnClicked from
        // being attached once per redraw.
        myButton.onClick.Clear();
        EventDelegate.Add(myButton.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "ContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    /// <summary>
    /// 如果所需银币是否满足，则选择缺少银币时的操作
    /// </summary>
    public void EnterStoreBuyMoneyPage()
    {
        // Passes CheckPrice as the callback, so the button state is re-evaluated against the new
        // coin total.
        Main.Instance.topFrame.BuyMoneyMessage(CheckPrice);
    }

    /// <summary>
    /// 检测是否可以开始突破
    /// </summary>
    public void CheckPrice()
    {
        UIButton ok = Ok_Btn.GetComponent<UIButton>();
        // Quality is computed here but not read afterwards in this method.
        List<int> Quality = CommonData.Instance.GameSettings.EquipUpMoney(DataCard.Info.Quality);
        // Acts only when silver was the recorded reason, since a silver change cannot fix any
        // other check.
        if (TipType=="Silver")
        {
            if (GameApp.Instance.SelfData.SilverCoin < CardSurpassUpData.m_Price)
            {
                ok.normalSprite = ok.hoverSprite = ok.disabledSprite = ok.pressedSprite = "kf_n1_p015";
                StartLabel.effectColor = new Color(0.39607843137254901960784313725490f, 0, 0, 1.0f);
            }
            else
            {
               
                Price.color = Color.white;
                OnSurpass = true;
                ok.normalSprite = ok.hoverSprite = ok.disabledSprite = ok.pressedSprite = "kf_n1_p013";
                StartLabel.effectColor = new Color(0, 0.39607843137254901960784313725490f, 0.13333333333333333333333333333333f, 1.0f);
                // The silver check overwrote TipType, so a material or level shortfall may still
                // be hidden behind it. OtherShortfall re-runs those two checks, and the button is
                // only re-enabled if both pass.
                string other = OtherShortfall();
                if (other != null)
                {
                    OnSurpass = false;
                    TipType = other;
                    ok.normalSprite = ok.hoverSprite = ok.disabledSprite = ok.pressedSprite = "kf_n1_p015";
                    StartLabel.effectColor = new Color(0.39607843137254901960784313725490f, 0, 0, 1.0f);
                }
            }      
        }
    }

    /// <summary>
    /// Repeats the material and level checks on the current SurpassData and DataCard. It returns
    /// "Amount" for the first missing or short material slot, "Level" if the level threshold is not
    /// met, and null otherwise. It does not look at the star limit.
    /// </summary>
    private string OtherShortfall()
    {
        for (int i = 0; i < SurpassData.Count; i++)
        {
            if (CardSurpassUpData.m_Materials[i] > 0 && (SurpassData[i] == null || SurpassData[i].Amount < CardSurpassUpData.Amount[i]))
            {
                return "Amount";
            }
        }
        if (DataCard.Level < CommonData.Instance.GameSettings.EquipSurpassSwitch(DataCard.Star - 1))
        {
            return "Level";
        }
        return null;
    }

    void Start()
    {
        TitleLabel.text = CommonData.Instance.TranslatedString(5063110);
		// Removes any buy-money handler left by another panel on the shared top frame.
		Main.Instance.topFrame.OnBuyMoney = null;
    }

    /// <summary>
    /// 按钮点击事件
    /// </summary>
    private void OnBtnClicked()
	{
        // A global click flag paired with a cooldown call from Main. It drops any click while the
        // flag is set.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCDByChangeLevel();
            // Silver is checked first, against the current coins, whatever OnSurpass says. A
            // shortfall offers the buy-money flow instead of a tip.
            if (GameApp.Instance.SelfData.SilverCoin < CardSurpassUpData.m_Price)
            {
                UIMessageBox.Show(gameObject.GetComponent<UIPanel>(), 5020008, 5063144, 5000608,
                 EnterStoreBuyMoneyPage, 5000661, null);
                IsSurpass = false;
            }
            else
            {
                // Also reached while a request is pending, that is with IsSurpass true. Such
                // clicks fall through to the tip branch, which shows nothing when TipType is
                // empty.
                if (OnSurpass && IsSurpass == false)
                {
                    IsSurpass = true;
                    List<string> CardID = new List<string>();
                    for (int i = 0; i < SurpassData.Count; i++)
                    {
                        // Leaves out empty slots and placeholder cards, whose ID is "-1". Only
                        // real material card IDs are collected.
                        if (SurpassData[i] != null && SurpassData[i].ID != "-1")
                        {
                            CardID.Add(SurpassData[i].ID);
                        }
                    }
                    // Takes the owner card's power before the request, so the gain can be shown
                    // afterwards.
                    int oldPowerValue = FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID], new System.Collections.Generic.List<Card>() { GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID] }, GameApp.Instance.SelfData.MilitarySaintLevel, true).TotalPower;
                    GameApp.Instance.MsgHandler.EquipSurpass(DataCard.ID, CardSurpassUpData,
                        (ok,msg)=> {
                            CourseManager.Instance.NextStepForSendMessage();
                            if (ok)//接受成功
                            {
                                GameAudioManager.PlaySound("Sound/UI/UI_equip_refine");
                                // Deactivating and then reactivating StartSfx restarts the effect.
                                // Each slot that held a real material also turns on its
                                // Refine_Sfx.
                                StartSfx.SetActive(false);
                                for (int i = 0; i < SurpassData.Count; i++)
                                {
                                    if (SurpassData[i] != null)
                                    {
                                        Refine_Sfx[i].SetActive(true);
                                    }
                                }
                                StartSfx.SetActive(true);
                                // IsSurpass stays true until SfxAnimationFinish runs 1.5 seconds
                                // later, so clicks during the effect send nothing.
                                Invoke("SfxAnimationFinish", 1.5f);
                                int nowPowerValue = FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID],
                                    new System.Collections.Generic.List<Card>() { GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID] }, GameApp.Instance.SelfData.MilitarySaintLevel, true).TotalPower;
                                // Re-reads the owner from the album after the reply. For example,
                                // a power of 1000 before and 1150 after shows a gain of 150 based
                                // on 1000.
                                AddPowerTip.Show(this.gameObject, GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID].Info.ShortName, nowPowerValue - oldPowerValue, oldPowerValue);
                            }
                            else//接受失败
                            {
                                UIMessageBoxInfo info = new UIMessageBoxInfo();
                                info.title = CommonData.Instance.TranslatedString(5000031);
                                info.infomation = CommonData.Instance.TranslatedString(5000081);
                                info.okString = CommonData.Instance.TranslatedString(5000014);
                                UIMessageBox.Show(info, this.gameObject.GetComponent<UIPanel>(), (System.Action)null);
                                // Clears the pending flag on failure so the player can try again
                                // right away.
                                IsSurpass = false;//方便玩家突破
                            }
                    }
                    );
                }
                else
                {
                    // Removes the previous tip object first, so repeated clicks do not stack tip
                    // labels.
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
        }
    }

    /// <summary>
    /// 购买不满足时的提示
    /// </summary>
    private void SetupTeamGroupTip(string info)
    {
        // Keeps the created tip in Tip so DestoryTipImmediately can remove it on the next click.
        Tip = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
        Tip.GetComponent<AllTip>().ShowTip(info);
    }

    /// <summary>
    /// 销毁Tip提示
    /// </summary>
    private void DestoryTipImmediately()
    {
        if (Tip != null)
        {
            Destroy(Tip);
        }
    }
    #region recive message
    /// <summary>
    /// 突破返回的消息
    /// </summary>
    /// <param name="msg"></param>
    private void OnSurpassMsgRecive(WebMsg msg)
    {
        // Handles a CardRankupMsg reply. Any error code only clears IsSurpass. A reply with no
        // error plays the material effects, and if m_Result is set it also confirms to the
        // handler, spawns the RefineSFX prefab into sfx and schedules SfxAnimationFinish.
        StartSfx.SetActive(false);
        CourseManager.Instance.NextStepForSendMessage();
        Game.CardRankupMsg Event = (Game.CardRankupMsg)msg;
        if (Event.ErrorCode == ErrorCode.None)
        {
            for (int i = 0; i < SurpassData.Count;i++ )
            {
                if (SurpassData[i] != null)
                {
                    Refine_Sfx[i].SetActive(true);
                }
            }
            StartSfx.SetActive(true);
            if(Event.m_Result)
            {
                MessageHandler msgHandler = GameApp.Instance.MsgHandler;
                msgHandler.sendResponse(true);
                GameAudioManager.PlaySound("Sound/UI/UI_equip_refine");
                sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/RefineSFX") as GameObject);
                sfx.GetComponent<RefineSFX>().ShowSFX(DataCard);
                // strengthenPage.IsOk stays false while the effect plays and is set back to true
                // in SfxAnimationFinish or OnDestroy.
                strengthenPage.IsOk = false;
                Invoke("SfxAnimationFinish", 1.5f);
            }

        }
        else
        {
            IsSurpass = false;
        }
    }
    #endregion
    /// <summary>
    /// 突破特效播放完成后操作
    /// </summary>
    private void SfxAnimationFinish()
    {
        // Ends the star-up cycle. It clears the effect and resets both flags, refreshes the top
        // frame and reloads the card by ID so the new star is seen. It then hands that card to
        // strengthenPage and redraws this panel from it.
        Destroy(sfx);
        IsSurpass = false;
        OnSurpass = true;
        strengthenPage.IsOk = true;
        Main.Instance.topFrame.Refresh();
        DataCard = MainUIGeneral.GetCardbyID(DataCard.ID);
        strengthenPage.DataCard = DataCard;
        ShowRefineWindow(DataCard);
    }  

    /// <summary>
    /// 默认卡牌
    /// </summary>
    /// <param name="cardID"></param>
    /// <returns></returns>
    private Card GenerateDefaultCard(int cardID)
    {
        // Builds a placeholder card at level 1 with every skill at level 1. The ID "-1" is the
        // value OnBtnClicked filters out when collecting material IDs.
        Card card = new Card();

        card.Info = CommonData.Instance.FindCardInfo(cardID);
        card.Level = 1;
        for (int i = 0; i < card.SkillLevelList.Length;i++ )
        {
            card.SkillLevelList[i] = 1;
        }

        card.ID = "-1";

        return card;
    }
    void Update()
    {

    }
    void OnDestroy()
    {
        // Restores IsOk, which is false while the effect plays, in case the panel is destroyed
        // before SfxAnimationFinish runs.
        strengthenPage.IsOk = true;
    }
}
