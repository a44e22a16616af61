/*
 * Fills one row of a ranking board with a name, up to two info lines, a score caption and value, a
 * rank shown as medal objects or digit sprites, and either a card button or a guild or class icon.
 * Each public Show* method resets the row with HidePurchase and then ShowChallenge or
 * ShowChallengeGuild, stores the parent that will receive card clicks, calls the matching Set*
 * method and finally shows the type/power area. The Set* methods write the labels, send the rank
 * to RankTextureDigits directly or through setRankData, build or reuse one card button under
 * CardPos, and end with SetInfoPos so the first info line sits where IsOneInfo says. When a card
 * is shown, a delayed Invoke compares AccountId with the local player's account and points the
 * card's click at OnSelfCardBtnClick or OnCardBtnClick on parent.
 */
using UnityEngine;
using static Pvp;
using Random = UnityEngine.Random;
/// <summary>
/// One reusable row: calling a different Show* or Set* method on the same instance overwrites the
/// labels, icons, rank display and card left by the previous call.
/// </summary>
public class RankingBoardRankItem : MonoBehaviour
{
    /// <summary>
    /// Prefab instantiated under CardPos the first time a card is needed in SetCardData,
    /// SetOneByOneData or CreateCard.
    /// </summary>
    public GameObject CardButtonPref;
    /// <summary>
    /// Holds the card button instance once created; every card path checks it for null and creates
    /// it only then, so one row never owns more than one card button.
    /// </summary>
    [SerializeField]
    GameObject Card;

    [SerializeField]
    public UILabel guildMemberName;
    [SerializeField]
    public UILabel rankNumber;
    public UILabel rankNumberInfo;

    [SerializeField]
    public UISprite infoBG;

    public GameObject parent;
    public GameObject typePowerPos;
    public UILabel ChallengeInfo1;
    public UILabel ChallengeInfo2;

	public GameObject Challenge;
    [SerializeField]
    UISprite Rank1,Rank2,Rank3,Rank4,Rank5;

    /// <summary>
    /// Objects shown instead of digits for ranks 1, 2 and 3; their labels are filled once in
    /// SetupInfo.
    /// </summary>
    public GameObject OneRank,TwoRank,ThreeRank;
    public UILabel OneRankLabel,TwoRankLabel,ThreeRankLabel;
    public UILabel OneRankShadow,TwoRankShadow,ThreeRankShadow;
    /// <summary>
    /// Parent of the digit sprites; RankTextureDigits moves it left as the digit count grows so
    /// shorter numbers stay placed, e.g. x 47 for one digit and x 17 for four or five.
    /// </summary>
    public GameObject RankTexture;
    public GameObject Guild;
    /// <summary>
    /// Guild flag layers (top, middle, bottom) or, for the class-based boards, only MainIcon with
    /// the other two cleared.
    /// </summary>
    public UITexture MainIcon,BGIcon,FrameIcon;
    public GameObject purchase,btnBG;


    /// <summary>
    /// Player behind the PVP board row; set through BattlePlayer in SetOneByOneData and read there
    /// for name, power, rank, account and first card.
    /// </summary>
    private Pvp.Player battlePlayer;
    /// <summary>
    /// Read only by SetInfoPos: true places ChallengeInfo1 at y 0, false at y 2.5; setters that
    /// fill both info lines set it false, the others set it true.
    /// </summary>
    public bool IsOneInfo;
    /// <summary>
    /// Compared with the local player's account id to decide which click message the card button
    /// sends; CreateCard relies on it being set before it runs.
    /// </summary>
    public long AccountId;

    #region Compatible with ChallengeButton
    /// <summary>
    /// Parent of the card button and the object hidden by ShowChallengeGuild so guild and class
    /// rows show no card.
    /// </summary>
    public GameObject CardPos;
    #endregion

    public UILabel ActName;

    /// <summary>
    /// SetInfoPos runs first with the inspector value of IsOneInfo; SetupInfo then fills the fixed
    /// captions.
    /// </summary>
    void Start()
    {       
        SetInfoPos();
        SetupInfo();
    }
    /// <summary>
    /// Each top-three medal has a main label and a shadow label given the same text: a translated
    /// format string with the rank number inserted as text.
    /// </summary>
    private void SetupInfo()
    {
        ActName.text = CommonData.Instance.TranslatedString(5120905);
        OneRankLabel.text = string.Format(MainUIGeneral.FormatString(5066076), "1");
        OneRankShadow.text = string.Format(MainUIGeneral.FormatString(5066076), "1");
        TwoRankLabel.text = string.Format(MainUIGeneral.FormatString(5066077), "2");
        TwoRankShadow.text = string.Format(MainUIGeneral.FormatString(5066077), "2");

        ThreeRankLabel.text = string.Format(MainUIGeneral.FormatString(5066078), "3");
        ThreeRankShadow.text = string.Format(MainUIGeneral.FormatString(5066078), "3");
    }
    void Update()
    {   
    }

    public Pvp.Player BattlePlayer { get { return battlePlayer; } set { battlePlayer = value; } }

    /// <summary>
    /// Cached flag sprite names and guild name, written only by SetChallengeGuildData.
    /// </summary>
    string guildName = string.Empty;
    string mIconName = string.Empty;
    string bIconName = string.Empty;
    string frIconName = string.Empty;
    /// <summary>
    /// Card layout: shows the challenge block and card slot and hides the guild flag block;
    /// ShowChallengeGuild is its counterpart.
    /// </summary>
    public void ShowChallenge()
    {
		Challenge.SetActive(true);
        CardPos.SetActive(true);
        Guild.SetActive(false);
    }
    /// <summary>
    /// Guild and class layout: hides the card slot and shows the flag block; Challenge is left in
    /// whatever state it had.
    /// </summary>
    public void ShowChallengeGuild()
    {
        CardPos.SetActive(false);
        Guild.SetActive(true);
    }
    /// <summary>
    /// Purchase layout hides the rank caption, rank value and button background; HidePurchase
    /// restores them, and every Show* data method calls HidePurchase first so a row reused after a
    /// purchase view shows its rank again.
    /// </summary>
    public void ShowPurchase()
    {
        typePowerPos.SetActive(true);
        purchase.SetActive(true);
        rankNumberInfo.gameObject.SetActive(false);
        rankNumber.gameObject.SetActive(false);
        btnBG.SetActive(false);
        SetInfoPos();
    }

    public void HidePurchase()
    {
        purchase.SetActive(false);
        rankNumberInfo.gameObject.SetActive(true);
        rankNumber.gameObject.SetActive(true);
        btnBG.SetActive(true);
        SetInfoPos();
    }
    public void HideTypePowerPos()
    {
        typePowerPos.SetActive(false);
        SetInfoPos();

    }
    public void ShowTypePowerPos()
    {
        typePowerPos.SetActive(true);
        SetInfoPos();

    }
    /// <summary>
    /// Only the y of the first info line changes; x and z stay at -255 and -10 in both cases.
    /// </summary>
    public void SetInfoPos()
    {
        if (IsOneInfo)
        {
            ChallengeInfo1.gameObject.transform.localPosition = new Vector3(-255f, 0f, -10f);
        }
        else
        {
            ChallengeInfo1.gameObject.transform.localPosition = new Vector3(-255f, 2.5f, -10f);
         }
    }


    #region 战力榜
    /// <summary>
    /// Power board entry; the other personal Show* methods below differ only in which Set* method
    /// they call.
    /// </summary>
    public void ShowPersionalDataByPower(GameObject setParent, RBPersionalData setData,RBPlayerData setPlayer)
    {
        HidePurchase();
        ShowChallenge();
        // Stored before the Set* call because the delayed click rebind in RunChangeCardBtnMessage
        // and RunChangeSelfCardBtnMessage sends the card's message to this object.
        parent = setParent;
        SetPersionalDataByPower(setData,setPlayer);
        ShowTypePowerPos();
    }
    public void ShowPersionalDataByCombo(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer)
    {
        HidePurchase();
        ShowChallenge();
        parent = setParent;
        SetPersionalDataByCombo(setData, setPlayer);
        ShowTypePowerPos(); 
    }
    public void ShowPersionalDataByWuNumber(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer)
    {
        HidePurchase();
        ShowChallenge();
        parent = setParent;
        SetPersionalDataByWuNumber(setData, setPlayer);
        ShowTypePowerPos(); 
    }
    public void ShowPersionalDataByGetStar(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer)
    {
        HidePurchase();
        ShowChallenge();
        parent = setParent;
        SetPersionalDataByGetStar(setData, setPlayer);
        ShowTypePowerPos(); 
    }
    #region Create card
    /// <summary>
    /// Shared by the personal boards: AccountId is always taken from setData, while the card is
    /// built only when setPlayer is given.
    /// </summary>
    private void SetCardData(RBPersionalData setData, RBPlayerData setPlayer)
    {
        AccountId = setData.AccountID;
        if (setPlayer != null)
        {
            // Equipment slots 1 to 3 and totem slots 1 to 6 are copied into fixed-size arrays in
            // slot order before being handed to the card.
            string[] equipmentList = new string[3];
            string[] totemList = new string[6];
            equipmentList[0] = setPlayer.Equipment1;
            equipmentList[1] = setPlayer.Equipment2;
            equipmentList[2] = setPlayer.Equipment3;
            totemList[0] = setPlayer.Totem1;
            totemList[1] = setPlayer.Totem2;
            totemList[2] = setPlayer.Totem3;
            totemList[3] = setPlayer.Totem4;
            totemList[4] = setPlayer.Totem5;
            totemList[5] = setPlayer.Totem6;

            int totemSkillID = setPlayer.TotemSkillID;
            int totemSkillLv = setPlayer.TotemSkillLv;

            // Lazy creation: the first call instantiates the prefab at the origin of CardPos,
            // later calls reuse the same object.
            if (Card == null)
            {
                GameObject cardBtn = NGUITools.AddChild(CardPos, CardButtonPref);
                cardBtn.transform.localPosition = Vector3.zero;
                Card = cardBtn;
            }
            CardPos.SetActive(true);
			CardButton cardB = Card.GetComponent<CardButton> ();
			// Starts from a default card for the player's info id and then overrides level, id,
			// surpass count, equipment and totems with the ranked player's values.
			var card = MainUIGeneral.GenerateDefaultCard (setPlayer.InfoID);
			// SurpassTimes arrives as a string; int.Parse throws FormatException if it is not a
			// plain integer.
			card.SurpassTimes = int.Parse (setPlayer.SurpassTimes);
			card.Level = setPlayer.Level;
			card.ID = setPlayer.CardID;
			card.EquipmentList = equipmentList;
			card.TotemList = totemList;
			card.TotemSkillID = totemSkillID;
			card.TotemSkillLv = totemSkillLv;
			cardB.ShowGuildMemberCardButton(card);
            // The local account id is stored as a string and parsed with long.Parse for the
            // comparison.
            if (AccountId == long.Parse(Game.GameApp.Instance.SelfData.AccountID))
            {
                // Invoke finds the method by name after 0.5 seconds, so renaming
                // RunChangeSelfCardBtnMessage or RunChangeCardBtnMessage breaks the rebind without
                // a compile error.
                Invoke("RunChangeSelfCardBtnMessage", 0.5f);
            }
            else
            {
                Invoke("RunChangeCardBtnMessage", 0.5f);
            }
            Card.SetActive(true);
        }
        else
        {
            // With no player data the existing card is hidden rather than destroyed, so it can be
            // reused by a later row update.
            if (Card != null)
            {
                Card.SetActive(false);
            }
        }
    }
    #endregion
    //get star
    public void SetPersionalDataByGetStar(RBPersionalData setData,RBPlayerData setPlayer)
    {
        // Star board: the guild name goes in the first info line and the score caption is paired
        // with SurpassCount.
        guildMemberName.text = setData.Name;
        ChallengeInfo1.text = setData.GuildName;
        ChallengeInfo2.text = string.Empty;
        setRankData(CommonData.Instance.TranslatedString(5066070), setData.SurpassCount, setData.rank);
        SetCardData(setData, setPlayer);
        // Set after SetCardData, then applied by SetInfoPos, so the single guild-name line is
        // placed at y 0.
        IsOneInfo = true;
        SetInfoPos();
    }
    //revival
    public void SetPersionalDataByWuNumber(RBPersionalData setData, RBPlayerData setPlayer)
    {
        // Revival board: same layout as the star board, with its own caption and the same
        // SurpassCount field as value.
        guildMemberName.text = setData.Name;
        ChallengeInfo1.text = setData.GuildName;
        ChallengeInfo2.text = string.Empty;
        setRankData(CommonData.Instance.TranslatedString(5066025), setData.SurpassCount, setData.rank);
        SetCardData(setData, setPlayer); 
        IsOneInfo = true;
        SetInfoPos();
 
    }
    //combo
    public void SetPersionalDataByCombo(RBPersionalData setData, RBPlayerData setPlayer)
    {
        // Combo board: the value shown is MaxCombo.
        guildMemberName.text = setData.Name;
        ChallengeInfo1.text = setData.GuildName;
        ChallengeInfo2.text = string.Empty;
        setRankData(CommonData.Instance.TranslatedString(5066023), setData.MaxCombo, setData.rank);
        SetCardData(setData, setPlayer); 
        IsOneInfo = true;
        SetInfoPos();
    }
    //power
    public void SetPersionalDataByPower(RBPersionalData setData,RBPlayerData setPlayer)
    {
        // Power board: the value shown is Power.
        guildMemberName.text = setData.Name;
        ChallengeInfo1.text = setData.GuildName;
        ChallengeInfo2.text =string.Empty;
        setRankData(CommonData.Instance.TranslatedString(5066022), setData.Power, setData.rank);
        SetCardData(setData, setPlayer);
        IsOneInfo = true;
        SetInfoPos();
    }
    #endregion

    #region 等级榜
    /// <summary>
    /// Guild boards use the flag layout, so no card is created and AccountId is not touched.
    /// </summary>
    public void ShowGuildDataByPower(GameObject setParent, RBGuildLeaderData setGuild,RBGuildFlagData setFlag)
    {
        HidePurchase();
        ShowChallengeGuild();
        parent = setParent;
        SetGuildDataByPower(setGuild,setFlag);
        ShowTypePowerPos();
    }
    public void ShowGuildDataByLevel(GameObject setParent, RBGuildLeaderData setGuild, RBGuildFlagData setFlag)
    {
        HidePurchase();
        ShowChallengeGuild();
        parent = setParent;
        SetGuildDataByLevel(setGuild, setFlag);
        ShowTypePowerPos();
    }
    public void SetGuildDataByPower(RBGuildLeaderData setGuild,RBGuildFlagData setFlag)
    {
        // Row title is the guild name and the first info line is the guild master's name.
        guildMemberName.text = setGuild.GuildName;
        ChallengeInfo1.text = setGuild.MasterName;
        ChallengeInfo2.text = string.Empty;
        setRankData(CommonData.Instance.TranslatedString(5066030), setGuild.TotalPower, setGuild.RankId);
        // Resources.Load returns null for a missing asset, and the as cast keeps it null, so an
        // unknown flag name leaves that layer without a texture.
        FrameIcon.mainTexture = Resources.Load("Texture/UI/" + setFlag.FlagUp)as Texture2D;
        MainIcon.mainTexture =  Resources.Load("Texture/UI/" + setFlag.FlagMid) as Texture2D;
        BGIcon.mainTexture = Resources.Load("Texture/UI/" + setFlag.FlagDown) as Texture2D;
        IsOneInfo = true;
        SetInfoPos();
    }
    public void SetGuildDataByLevel(RBGuildLeaderData setGuild, RBGuildFlagData setFlag)
    {
        guildMemberName.text = setGuild.GuildName;
        ChallengeInfo1.text = setGuild.MasterName;
        ChallengeInfo2.text = string.Empty;
        setRankData(CommonData.Instance.TranslatedString(5066031), setGuild.GuildBuildLevel, setGuild.RankId);
        FrameIcon.mainTexture = Resources.Load("Texture/UI/" + setFlag.FlagUp) as Texture2D;
        MainIcon.mainTexture = Resources.Load("Texture/UI/" + setFlag.FlagMid) as Texture2D;
        BGIcon.mainTexture = Resources.Load("Texture/UI/" + setFlag.FlagDown) as Texture2D;
        IsOneInfo = true;
        SetInfoPos();
    }
    #endregion 

    #region 新Pvp鼓舞榜
    public void ShowOneByOne(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer)
    {
        HidePurchase();
        ShowChallenge();
        parent = setParent;
        SetOneByOne(setData, setPlayer);
        ShowTypePowerPos();
    }
    /// <summary>
    /// Ranking with wins: the first info line is a translated prefix followed by the power value,
    /// and the score is WinCount.
    /// </summary>
    public void SetOneByOne(RBPersionalData setData, RBPlayerData setPlayer)
    {
        guildMemberName.text = setData.Name;
        // The {0}{1} format adds no separator, so any spacing comes from the translated prefix.
        ChallengeInfo1.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000261), setData.Power.ToString());
        ChallengeInfo2.text = string.Empty;
        setRankData(CommonData.Instance.TranslatedString(5066072), setData.WinCount, setData.rank);
        SetCardData(setData, setPlayer);
        IsOneInfo = true;
        SetInfoPos();
    }
    #endregion 

    #region 快速消灭榜
    public void ShowMoneyMoney(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer)
    {
        HidePurchase();
        ShowChallenge();
        parent = setParent;
        SetMoneyMoney(setData, setPlayer);
        ShowTypePowerPos();
    }
    /// <summary>
    /// Same layout as SetOneByOne, with Point as the score under its own caption.
    /// </summary>
    public void SetMoneyMoney(RBPersionalData setData, RBPlayerData setPlayer)
    {
        guildMemberName.text = setData.Name;
        ChallengeInfo1.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000261), setData.Power.ToString());
        ChallengeInfo2.text = string.Empty;
        setRankData(CommonData.Instance.TranslatedString(5066074), setData.Point, setData.rank);
        SetCardData(setData, setPlayer);
        IsOneInfo = true;
        SetInfoPos();
    }
    #endregion 

    #region PVP排行榜
    /// <summary>
    /// Fills a PVP board row straight from a Pvp.Player; unlike the Show* paths it does not reset
    /// the purchase or challenge layout first.
    /// </summary>
    public void SetOneByOneData(Player player)
    {
        BattlePlayer = player;
        IsOneInfo = true;
        // A null player hides the whole row and returns before any label is touched.
        if (battlePlayer == null)
        {
            this.gameObject.SetActive(false);
            return;
        }
        this.gameObject.SetActive(true);
        guildMemberName.text = battlePlayer.name;

        ChallengeInfo1.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000261), battlePlayer.power.ToString());
        ChallengeInfo2.text = string.Empty;

        // The score caption and value are cleared here, so this row shows only name, power, rank
        // and card.
        rankNumberInfo.text = string.Empty;
        rankNumber.text = string.Empty;

        // This path passes battlePlayer.rank directly to RankTextureDigits without going through
        // setRankData.
        RankTextureDigits(battlePlayer.rank);
        
        if (Card == null)
        {
            GameObject cardBtn = NGUITools.AddChild(CardPos, CardButtonPref);
            cardBtn.transform.localPosition = Vector3.zero;
            Card = cardBtn;
        }
        CardButton cardB = Card.GetComponent<CardButton>();
        AccountId = battlePlayer.accountId;

        // Only the first entry of cards is displayed; when it is null the card is hidden and its
        // surpass indicator turned off, but the click rebind below is still scheduled.
        if (battlePlayer.cards[0] != null)
        {
            CardPos.SetActive(true);
            Card.SetActive(true);
            // Builds a card button property set for normal display with rank sort and no lock or
            // in-use marker.
            CardButton.Property cp = new CardButton.Property();
            cp.card = battlePlayer.cards[0];
            cp.card.SurpassTimes = battlePlayer.cards[0].SurpassTimes;
            cp.enableState = CardEnable.Normal;
            cp.isUsing = false;
            cp.sortType = SortType.Rank;
            cp.isLockShow = false;
            cardB.ShowCardButton(cp);
        }
        else
        { 
            // Logs the account whose first card is missing before hiding the card.
            Debug.Log("AccountID:"+battlePlayer.accountId);
            Debug.Log("battlePlayer.cards[0] is null");
            Card.SetActive(false);
            cardB.EnableSurpassPoint(false);
        }

        // Runs for both branches above, so RunChange* calls ChangeCardButtonMessage even when the
        // card is inactive, as long as Card exists.
        if (AccountId == long.Parse(Game.GameApp.Instance.SelfData.AccountID))
        {
            Invoke("RunChangeSelfCardBtnMessage", 0.5f);
        }
        else
        {
            Invoke("RunChangeCardBtnMessage", 0.5f);
        }
        SetInfoPos();//for 1+1排行榜
    }
    #endregion 

    #region 幸运转盘活动排行榜

    public void ShowRoulette(GameObject setParent, RBPersionalData setData, RBPlayerData setPlayer)
    {
        HidePurchase();
        ShowChallenge();
        parent = setParent;
        SetRoulette(setData, setPlayer);
        ShowTypePowerPos(); 
    }
    /// <summary>
    /// Roulette board: power in the first info line and Point as the score.
    /// </summary>
    public void SetRoulette(RBPersionalData setData, RBPlayerData setPlayer)
    {
        guildMemberName.text = setData.Name;
        ChallengeInfo1.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000261), setData.Power.ToString());
        ChallengeInfo2.text = string.Empty;
        setRankData(CommonData.Instance.TranslatedString(5066032), setData.Point, setData.rank);
        SetCardData(setData, setPlayer);
        IsOneInfo = true;
        SetInfoPos();
    }
    #endregion 

    #region 新Pvp排行包周挑战
    /// <summary>
    /// Weekly challenge entry: uses the flag layout so the class icon in MainIcon is shown instead
    /// of a card.
    /// </summary>
    public void ShowChallengeTenData(GameObject setParent, RBChallengeData setData)
    {
        HidePurchase();
        ShowChallengeGuild();
        parent = setParent;
        SetChallengeTenData(setData);
        ShowTypePowerPos();
    }
    /// <summary>
    /// Score caption and value are set directly here instead of through setRankData, since the rank
    /// is passed separately to RankTextureDigits.
    /// </summary>
    public void SetChallengeTenData(RBChallengeData setData)
    {
        IsOneInfo = true;

        rankNumberInfo.text = CommonData.Instance.TranslatedString(5066032);
        rankNumber.text = setData.Point.ToString();

        guildMemberName.text = setData.Name;
        ChallengeInfo1.text = string.Format("{0}:{1}", CommonData.Instance.TranslatedString(5066022),
            setData.Power.ToString());

        // Class numbers under 10 get a leading zero: PvpClass 7 gives "07" and loads
        // Texture/UI/pvp_rank07, while 12 gives pvp_rank12.
        string rankString = setData.PvpClass < 10 ? "0" + setData.PvpClass.ToString() : setData.PvpClass.ToString();
        string iconString = "pvp_rank" + rankString;

        MainIcon.mainTexture = Resources.Load("Texture/UI/" + iconString) as Texture2D;
        // The flag frame and background are cleared so nothing from a previous guild row shows
        // behind the class icon.
        FrameIcon.mainTexture = null;
        BGIcon.mainTexture = null;

        RankTextureDigits(setData.Rank);
        SetInfoPos();
    }
    /// <summary>
    /// Builds the card from a JSON leader object; nothing is created or changed unless leader
    /// carries an infoID field.
    /// </summary>
    void CreateCard(JSONObject leader)
    {
        string infoIDText = string.Empty;
        // With no leader, infoID is null too, so the card branch below is skipped entirely and any
        // existing card keeps its previous state.
        JSONObject infoID = leader != null ? leader.GetField("infoID") : null;
        string cardId = string.Empty;
        int fragment = 0;
        string equipment1 = string.Empty;
        string equipment2 = string.Empty;
        string equipment3 = string.Empty;
        string Totem1 = string.Empty;
        string Totem2 = string.Empty;
        string Totem3 = string.Empty;
        string Totem4 = string.Empty;
        string Totem5 = string.Empty;
        string Totem6 = string.Empty;
        int TotemSkillID = 0;
        int TotemSkillLv = 0;

        string[] equipmentList = new string[0];
        string[] totemList = new string[0];

        if (leader != null)
        {
            cardId = leader.GetField("id").str;
            // Numeric fields are read from the JSON long value, turned into text and parsed back
            // to int, which throws OverflowException outside int range.
            fragment = int.Parse(leader.GetField("fragment").l.ToString());
            equipment1 = leader.GetField("equipment1").str;
            equipment2 = leader.GetField("equipment2").str;
            equipment3 = leader.GetField("equipment3").str;
            Totem1 = leader.GetField("totem1").str;
            Totem2 = leader.GetField("totem2").str;
            Totem3 = leader.GetField("totem3").str;
            Totem4 = leader.GetField("totem4").str;
            Totem5 = leader.GetField("totem5").str;
            Totem6 = leader.GetField("totem6").str;

            TotemSkillID = int.Parse(leader.GetField("totemSkillID").l.ToString());
            TotemSkillLv = int.Parse(leader.GetField("totemSkillLv").l.ToString());

            // Arrays are replaced only when leader exists; otherwise they stay empty.
            equipmentList = new string[] { equipment1,equipment2,equipment3 };
            totemList = new string[] { Totem1,Totem2, Totem3, Totem4, Totem5, Totem6 };

        }
        if (infoID != null)
        {
            // infoID is read from its numeric field, converted to text and parsed as int for
            // GenerateDefaultCard.
            infoIDText = infoID.n.ToString();

            if (Card == null)
            {
                GameObject cardBtn = NGUITools.AddChild(CardPos, CardButtonPref);
                cardBtn.transform.localPosition = Vector3.zero;
                Card = cardBtn;
            }

            // Card is always non-null here because the block above creates it when missing.
            if (Card != null)
            {
                CardPos.SetActive(true);
                Card.SetActive(true);
				CardButton cardB = Card.GetComponent<CardButton> ();
				var card = MainUIGeneral.GenerateDefaultCard (int.Parse (infoIDText));
				{
					if (leader != null) {
						card.ID = cardId;
						card.EquipmentList = equipmentList;
						card.TotemList = totemList;
						card.TotemSkillID = TotemSkillID;
						card.TotemSkillLv = TotemSkillLv;
						card.fragment = fragment;
					}
					cardB.ShowGuildMemberCardButton(card);
				}


                // Uses AccountId as already set by the caller; SetChallengePersionData assigns it
                // before calling CreateCard, so that order must be kept.
                if (AccountId == long.Parse(Game.GameApp.Instance.SelfData.AccountID))
                {
                    Invoke("RunChangeSelfCardBtnMessage", 0.5f);
                }
                else
                {
                    Invoke("RunChangeCardBtnMessage", 0.5f);
                }
            }
        }
    }
    /// <summary>
    /// Fills a weekly challenge row for a player from JSON; both info lines are used, so IsOneInfo
    /// is false and the first line sits at y 2.5.
    /// </summary>
    public void SetChallengePersionData(int point, JSONObject playerNameCard, int pvpPower, int rank, JSONObject leader)
    {
        IsOneInfo = false;

        rankNumberInfo.text = CommonData.Instance.TranslatedString(5066032);
        rankNumber.text =  point.ToString();

        // The name is read through GUtJsSerializeRead with an empty default and then passed
        // through HexUTF8Decode before display.
        GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead(playerNameCard);
        string name = string.Empty;
        name = reader.ReadString("name", string.Empty);
        string nameShow = GLib.GUtJsSerializeRead.HexUTF8Decode(name);
        guildMemberName.text = nameShow;
        ChallengeInfo1.text = string.Format("{0}:{1}", CommonData.Instance.TranslatedString(5066022),
            pvpPower.ToString());
        // Second info line repeats the rank as text beside its translated caption, while the same
        // rank also drives the digit display.
        ChallengeInfo2.text = string.Format("{0}:{1}", CommonData.Instance.TranslatedString(5066033),
			rank.ToString());
        // Set before CreateCard, which compares it with the local account to choose the card's
        // click message.
        AccountId = playerNameCard.GetField("accountid").l; 

        RankTextureDigits(rank);
        // SetInfoPos runs last so the position matches the IsOneInfo value set at the top.
        CreateCard(leader);
        SetInfoPos();
    }
    /// <summary>
    /// Fills a weekly challenge row for a guild from JSON: level and member count fill the two info
    /// lines, and the flag names are cached in the fields before their textures are loaded.
    /// </summary>
    public void SetChallengeGuildData(JSONObject guild, int point, int rank)
    {
        IsOneInfo = false;
        
        guildName = GLib.GUtJsSerializeRead.HexUTF8Decode(guild.GetField("Name").str);
        guildMemberName.text = guildName;
        ChallengeInfo1.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5000173),
            guild.GetField("GuildLevel").l.ToString());
        ChallengeInfo2.text = string.Format("{0}{1}", CommonData.Instance.TranslatedString(5066037),
            guild.GetField("MemberQuantity").l.ToString());

        mIconName = guild.GetField("FlagMid").str;
        bIconName = guild.GetField("FlagDown").str;
        frIconName = guild.GetField("FlagUp").str;

        FrameIcon.mainTexture = Resources.Load("Texture/UI/"+frIconName) as Texture2D;
        MainIcon.mainTexture = Resources.Load("Texture/UI/"+mIconName) as Texture2D;
        BGIcon.mainTexture = Resources.Load("Texture/UI/" + bIconName) as Texture2D;

        rankNumberInfo.text = CommonData.Instance.TranslatedString(5066032);
        rankNumber.text = point.ToString();

        RankTextureDigits(rank);
        SetInfoPos();
    }
    #endregion

    #region 跨服排行包周挑战
    public void ShowCrossPvpTenData(GameObject setParent, RBCrossPvpData setData)
    {
        HidePurchase();
        ShowChallengeGuild();
        parent = setParent;
        SetCrossPvpTenData(setData);
        ShowTypePowerPos();
    }
    /// <summary>
    /// Same steps as SetChallengeTenData for a cross-server entry; both fill only the first info
    /// line and leave ChallengeInfo2 unchanged.
    /// </summary>
    public void SetCrossPvpTenData(RBCrossPvpData setData)
    {
        IsOneInfo = true;

        rankNumberInfo.text = CommonData.Instance.TranslatedString(5066032);
        rankNumber.text = setData.Point.ToString();

        guildMemberName.text = setData.Name;
        ChallengeInfo1.text = string.Format("{0}:{1}", CommonData.Instance.TranslatedString(5066022),
            setData.Power.ToString());

        // Same leading-zero rule as the weekly challenge row, e.g. class 3 loads pvp_rank03.
        string rankString = setData.PvpClass < 10 ? "0" + setData.PvpClass.ToString() : setData.PvpClass.ToString();
        string iconString = "pvp_rank" + rankString;

        MainIcon.mainTexture = Resources.Load("Texture/UI/" + iconString) as Texture2D;
        FrameIcon.mainTexture = null;
        BGIcon.mainTexture = null;

        RankTextureDigits(setData.Rank);
        SetInfoPos();
    }
    #endregion 

    /// <summary>
    /// Shared by the board setters: caption, displayed score value and the rank digits, where
    /// showRank is the score and rank is the position.
    /// </summary>
    public void setRankData(string info,int showRank,int rank)
    {
        rankNumberInfo.text = info;
        rankNumber.text = showRank.ToString();
        RankTextureDigits(rank);
    }
    /// <summary>
    /// The long overload converts rank through text with int.Parse, which throws OverflowException
    /// for ranks beyond int range.
    /// </summary>
    public void setRankData(string info, long showRank, long rank)
    {
        rankNumberInfo.text = info;
        rankNumber.text = showRank.ToString();
        RankTextureDigits( int.Parse( rank.ToString()));
    }
    /// <summary>
    /// Shows ranks 1 to 3 as medal objects and larger ranks as up to five digit sprites.
    /// </summary>
    public void RankTextureDigits(int rank)
    {


        // Above 99999 all five sprites are set to "9"; their enabled state, the medal objects and
        // the RankTexture position are left as they were.
        if (rank > 99999)
        {
            Rank5.spriteName = Rank4.spriteName = Rank3.spriteName = Rank2.spriteName = Rank1.spriteName = "9";
        }
        else if (rank < 10)
        {
            // Ranks below 10 (including 0) first hide all three medal objects; ranks 1 to 3 then
            // show one medal and disable every digit sprite.
            OneRank.SetActive(false);
            TwoRank.SetActive(false);
            ThreeRank.SetActive(false);
            if (rank == 1)
            {
                OneRank.SetActive(true);
                Rank1.enabled = false;
                Rank2.enabled = false;
                Rank3.enabled = false;
                Rank4.enabled = false;
                Rank5.enabled = false;
            }
            else if (rank == 2)
            {
                TwoRank.SetActive(true);
                Rank1.enabled = false;
                Rank2.enabled = false;
                Rank3.enabled = false;
                Rank4.enabled = false;
                Rank5.enabled = false;
            }
            else if (rank == 3)
            {
                ThreeRank.SetActive(true);
                Rank1.enabled = false;
                Rank2.enabled = false;
                Rank3.enabled = false;
                Rank4.enabled = false;
                Rank5.enabled = false;
            }
            else
            {
                // Ranks 4 to 9, and 0, use one digit: rank 7 sets Rank1 to "7"; Rank5 is
                // null-checked here only.
                Rank1.spriteName = (rank % 10).ToString();
                Rank1.enabled = true;
                Rank2.enabled = false;
                Rank3.enabled = false;
                Rank4.enabled = false;   
                if (Rank5 != null)
                    Rank5.enabled = false;
                // Single digit row is shifted furthest right, to x 47.
                RankTexture.transform.localPosition = new Vector3(47, 5, -3);
            }
        }
        else if (rank < 100)
        {
            // Two digits: rank 42 gives Rank1 "4" (42/10) and Rank2 "2" (42%10), placed at x 37.
            OneRank.SetActive(false);
            TwoRank.SetActive(false);
            ThreeRank.SetActive(false);
            Rank1.spriteName = (rank / 10).ToString();
            Rank2.spriteName = (rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = false;
            Rank4.enabled = false;
            Rank5.enabled = false;

             RankTexture.transform.localPosition = new Vector3(37, 5, -3);
        }
        else if (rank < 1000)
        {
            OneRank.SetActive(false);
            TwoRank.SetActive(false);
            ThreeRank.SetActive(false);
            // Three digits: rank 305 gives "3", "0" (5/10) and "5", placed at x 27.
            Rank1.spriteName = (rank / 100).ToString();
            Rank2.spriteName = ((rank % 100) / 10).ToString();
            Rank3.spriteName = (rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = false;
            Rank5.enabled = false;
            RankTexture.transform.localPosition = new Vector3(27, 5, -3);
        }
        else if (rank < 10000)
        {
            OneRank.SetActive(false);
            TwoRank.SetActive(false);
            ThreeRank.SetActive(false);
            // Four digits: rank 4705 gives 4, then 705/100 = 7, then 705%100/10 = 0, then 5,
            // placed at x 17.
            Rank1.spriteName = (rank / 1000).ToString();
            Rank2.spriteName = ((rank % 1000) / 100).ToString();
            Rank3.spriteName = ((rank % 1000) % 100 / 10).ToString();
            Rank4.spriteName = (rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = true;
            Rank5.enabled = false;
            RankTexture.transform.localPosition = new Vector3(17, 5, -3);
        }
        else if (rank < 100000)
        {
            OneRank.SetActive(false);
            TwoRank.SetActive(false);
            ThreeRank.SetActive(false);
            // Five digits: rank 12345 gives 1, 2345/1000 = 2, 345/100 = 3, 45/10 = 4 and 5.
            Rank1.spriteName = (rank / 10000).ToString();
            Rank2.spriteName = ((rank % 10000) / 1000).ToString();
            Rank3.spriteName = ((rank % 10000) % 1000 / 100).ToString();
            Rank4.spriteName = ((rank % 10000) % 1000 % 100 / 10).ToString();
            Rank5.spriteName = (rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = true;
            Rank5.enabled = true;
            // Five digits use the same x 17 as four digits.
            RankTexture.transform.localPosition = new Vector3(17, 5, -3);
        }
    }
    /// <summary>
    /// Called by name through Invoke; sends OnCardBtnClick to parent, so parent must already be set
    /// when it fires.
    /// </summary>
    public void RunChangeCardBtnMessage() { if (Card != null)  Card.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnCardBtnClick"); }
    /// <summary>
    /// Same as above for the local player's own row, sending OnSelfCardBtnClick instead.
    /// </summary>
    public void RunChangeSelfCardBtnMessage() { if (Card != null) Card.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnSelfCardBtnClick"); }
}
