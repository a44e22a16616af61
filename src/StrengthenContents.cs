/*
 * Drives a Unity/NGUI window that levels up one card for silver coin, one level or a batch at a
 * time, showing before and after stats with costs. ShowStrengthenWindow must run first: it stores
 * the card, builds the two card previews and fills every label. A button press goes through
 * OnBtnClicked, which checks the coin and level limits and sends EnhanceEquipment. On success,
 * timed Invoke calls run ShowPerfect or ShowNoPerfect at 0.5s, then ShowNewData at 1.5s, which
 * schedules ShowFinish 0.7s later. IsStrengthen and strengthenPage.IsOk stay locked until
 * ShowFinish, or until a failure path, resets them.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class StrengthenContents : MonoBehaviour
{

	#region ObjectInstances
	public GameObject CardButton;

	public GameObject OnOnceBtn;
	public GameObject OnFiveBtn;

	public UILabel Name;
	public UILabel OnceLabel;
    public UILabel FiveLabel;
	public UILabel Price;
	public UILabel MaxPrice;

	public UILabel AF_Level;
	public UILabel AF_Hp;
	public UILabel BF_Hp;
	public UILabel AF_Int;
	public UILabel BF_Int;
	public UILabel AF_Str;
	public UILabel BF_Str;
	public UILabel AF_Sp;
	public UILabel BF_Sp;
	public GameObject CardPos;
	public GameObject AFCardPos;
    public UISprite NextSprite;
    public UILabel MaxLabel;
	public StrengthenPage strengthenPage;
	
	/// <summary>
	/// The card being strengthened. It is replaced with a fresh lookup by ID in ShowNewData, so
	/// later reads see the server-updated level and stats.
	/// </summary>
	private Game.Card DataCard;
	/// <summary>
	/// The level-up effect object spawned on a successful response; ShowNewData destroys it about
	/// 1.5s later.
	/// </summary>
	private GameObject sfx;

    private GameObject CardsObj;
    private GameObject AFCardsObj;
    /// <summary>
    /// Only SetupTeamGroupTip assigns this field, so DestoryTipImmediately removes only those tips.
    /// ShowPerfect and ShowNoPerfect declare a local Tip of their own, which hides this field.
    /// </summary>
    private GameObject Tip;

    /// <summary>
    /// Count of results flagged Perfect in the last server response. It is reset to 0 before each
    /// request and read by ShowPerfect.
    /// </summary>
    private int perfect;

    /// <summary>
    /// Stats as of the last ShowStrengthenWindow or ShowFinish. The level-up tip shows the level
    /// gain against old_Level, for example 10 to 15 shows "+5".
    /// </summary>
    private int old_Level;
	private int old_Hp;
	private int old_Int;
	private int old_Str;
	private int old_Sp;

	/// <summary>
	/// Guards against a second request while one is pending or its animation is playing. Every
	/// early return and failure path, ShowFinish and CheckPrice set it back to false.
	/// </summary>
	private bool IsStrengthen;

	/// <summary>
	/// Card level captured when a button is pressed; ShowFinish uses it to compute the power before
	/// strengthening.
	/// </summary>
	private int BFLevel;

    private int[] MaxLevel = { 20, 40, 60, 70, 90 };

	#endregion

	#region DataFunctions
	/// <summary>
	/// Sets the card and fills the whole window. It needs DataCard.Info, the level tables and the
	/// wired-up labels and buttons. It also sets the old_* baselines that the later tips compare
	/// against.
	/// </summary>
	public void ShowStrengthenWindow(Card Data)
	{
        DataCard = Data;

		CardsObj = NGUITools.AddChild(gameObject, CardButton);
        SetCardButton(CardsObj.GetComponent<CardButton>(), Data);
		CardsObj.transform.localPosition = CardPos.transform.localPosition;

        // The right-hand preview shows the card itself once it is at max level. Otherwise it shows
        // a default card one level higher with the same surpass count.
        AFCardsObj = NGUITools.AddChild(gameObject, CardButton);
        if (DataCard.Level >= DataCard.Info.MaxLevel)
        {
            SetCardButton(AFCardsObj.GetComponent<CardButton>(), Data);
        }
        else
        {
            Card card = GenerateDefaultCard(Data.InfoID);
            card.Level = DataCard.Level + 1;
            card.SurpassTimes = DataCard.SurpassTimes;
            SetCardButton(AFCardsObj.GetComponent<CardButton>(), card);
        }

        MaxLabel.text = CommonData.Instance.TranslatedString(5000214) + Data.Level + "/" + Data.Info.MaxLevel;

        AFCardsObj.transform.localPosition = AFCardPos.transform.localPosition;
		
		Name.text = Data.Info.Name;

        // SetupBtn clears old handlers, so calling this method again does not stack click handlers
        // on the buttons.
        SetupBtn(OnOnceBtn, "OnOnceBtn");
        SetupBtn(OnFiveBtn, "OnFiveBtn");
			
		BF_Hp.text = string.Format(MainUIGeneral.FormatString(5000122), DataCard.HealthPoint.ToString());
		BF_Sp.text = string.Format(MainUIGeneral.FormatString(5000123), DataCard.SKillPoint.ToString());
		BF_Str.text = string.Format(MainUIGeneral.FormatString(5000124), DataCard.AttackValue.ToString());
		BF_Int.text = string.Format(MainUIGeneral.FormatString(5000125), DataCard.IntPoint.ToString());
        
		// Baseline snapshot. ShowPerfect and ShowNoPerfect compute the level gain against
		// old_Level until ShowFinish refreshes it.
		old_Level = DataCard.Level;
		old_Hp = DataCard.HealthPoint;
		old_Int = DataCard.IntPoint;
		old_Str = DataCard.AttackValue;
		old_Sp = DataCard.SKillPoint;

        NextSprite.enabled = true;

        UIButton onOnceBtn = OnOnceBtn.GetComponent<UIButton>();

        FiveLabel.text = CommonData.Instance.TranslatedString(5063104);

        // Three states decide the button look and the "after" column: card at its own max level,
        // card level at or above the player level, or card free to grow. The first two grey the
        // button with a dark red outline and hide the arrow.
        if (DataCard.Level >= DataCard.Info.MaxLevel)
        {
            OnceLabel.text = CommonData.Instance.TranslatedString(5063105);
            onOnceBtn.normalSprite = onOnceBtn.hoverSprite = onOnceBtn.disabledSprite = onOnceBtn.pressedSprite = "kf_n1_p015";
            OnceLabel.effectColor = new Color(0.39607844f, 0, 0, 1);
            NextSprite.enabled = false;

            // At max level there is no next level, so the "after" column repeats the current
            // stats.
            AF_Hp.text = string.Format(MainUIGeneral.FormatString(5000122), DataCard.HealthPoint.ToString());
            AF_Sp.text = string.Format(MainUIGeneral.FormatString(5000123), DataCard.SKillPoint.ToString());
            AF_Str.text = string.Format(MainUIGeneral.FormatString(5000124), DataCard.AttackValue.ToString());
            AF_Int.text = string.Format(MainUIGeneral.FormatString(5000125), DataCard.IntPoint.ToString());
        }
        else if (DataCard.Level >= GameApp.Instance.SelfData.Level)
        {
            OnceLabel.text = CommonData.Instance.TranslatedString(5063105);
            onOnceBtn.normalSprite = onOnceBtn.hoverSprite = onOnceBtn.disabledSprite = onOnceBtn.pressedSprite = "kf_n1_p015";
            OnceLabel.effectColor = new Color(0.39607844f, 0, 0, 1);
            NextSprite.enabled = false;

            AF_Level.text = CommonData.Instance.TranslatedString(5000178) + (DataCard.Level + 1).ToString();
            AF_Level.color = Color.green;

            // The next-level stat is the base table entry for Level+1, scaled by the card's
            // percentage field and the surpass ratio for its star. For example, m_HP 500, m_HPMin
            // 120 and rt 1.0 give 500*120/100*1 = 600 after the int cast.
            float rt = DataCard == null ? 1 : CommonData.Instance.GameSettings.SurpassRatio(1, DataCard.Star);

            AF_Hp.text = string.Format(
                MainUIGeneral.FormatString(5000375),
                ((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_HP *
                        DataCard.Info.m_HPMin / 100 * rt)).ToString());
            AF_Sp.text = string.Format(
                MainUIGeneral.FormatString(5000376),
                ((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_MP *
                        DataCard.Info.m_SPMin / 100 * rt)).ToString());
            AF_Str.text = string.Format(
                MainUIGeneral.FormatString(5000377),
                ((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_Attack *
                        DataCard.Info.m_AtkMin / 100 * rt)).ToString());
            AF_Int.text = string.Format(
                MainUIGeneral.FormatString(5000378),
                ((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_Int *
                        DataCard.Info.m_IntMin / 100 * rt)).ToString());
        }
        else
        {
            // Normal state: the label text changes, but the button sprite is left as the prefab or
            // an earlier CheckPrice set it.
            OnceLabel.text = CommonData.Instance.TranslatedString(5040241);

            float rt = DataCard == null ? 1 : CommonData.Instance.GameSettings.SurpassRatio(1, DataCard.Star);

            AF_Hp.text = string.Format(
                MainUIGeneral.FormatString(5000375),
                ((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_HP *
                        DataCard.Info.m_HPMin / 100 * rt)).ToString());
            AF_Sp.text = string.Format(
                MainUIGeneral.FormatString(5000376),
                ((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_MP *
                        DataCard.Info.m_SPMin / 100 * rt)).ToString());
            AF_Str.text = string.Format(
                MainUIGeneral.FormatString(5000377),
                ((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_Attack *
                        DataCard.Info.m_AtkMin / 100 * rt)).ToString());
            AF_Int.text = string.Format(
                MainUIGeneral.FormatString(5000378),
                ((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_Int *
                        DataCard.Info.m_IntMin / 100 * rt)).ToString());
        }

        // Price is the cost of one level. MaxPrice is the total for as many levels as the current
        // coin and player level allow; see UseMaxMoney.
        Price.text = UseMoney(DataCard).ToString();
        MaxPrice.text = UseMaxMoney(DataCard).ToString();

        // Too few coins for even one level greys the button and turns the batch price red. The
        // click is still handled, and OnBtnClicked shows the purchase prompt.
        if (GameApp.Instance.SelfData.SilverCoin < UseMoney(DataCard))
        {
            onOnceBtn.normalSprite = onOnceBtn.hoverSprite = onOnceBtn.disabledSprite = onOnceBtn.pressedSprite = "kf_n1_p015";
            OnceLabel.effectColor = new Color(0.39607844f, 0, 0, 1);

            MaxPrice.color = Color.red;
        }

        // UseMaxMoney returns 0 when not even the first level fits, so the batch price then shows
        // the single-level price.
        if (MaxPrice.text == "0")
        {
            MaxPrice.text = Price.text;
        }
	}

	/// <summary>
	/// Cost of going up from the card's current level, indexed by the level in the player-level
	/// table. The table must have an entry for every level a card can reach.
	/// </summary>
	private int UseMoney(Card cards)
	{
		int price = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData[cards.Level].m_EquipUpMoney;

		return price;
	}

    /// <summary>
    /// Sums per-level costs from the current level up to MaxLV-1 and stops at the first level that
    /// would overspend PlayerData.Instance.SilverCoin or reach the player level. For example, level
    /// 5, costs 100, 120 and 150, 250 coins and player level 20 give 100, then 220, then 370 &gt;
    /// 250 stops it, so the result is 220.
    /// </summary>
    private int UseMaxMoney(Card cards)
    {
        int price = 0;

        for (int i = cards.Level; i < cards.MaxLV; i++)
        {
            int neededMoney = CommonData.Instance.PlayerLevelDataTable.m_PlayerLevelData[i].m_EquipUpMoney;

            // Both limits end the loop instead of skipping a level, because levels must be bought
            // in order.
            if (price + neededMoney > PlayerData.Instance.SilverCoin || GameApp.Instance.SelfData.Level <= i)
            {
                break;
            }

			price += neededMoney;
        }

        return price;
    }

    /// <summary>
    /// Shows the card in a CardButton with fixed display options (normal state, rank sort, no lock,
    /// amount or surpass markers). It also sets the global Main.Instance.isLongPress flag to true
    /// on every call.
    /// </summary>
    private void SetCardButton(CardButton cmpCardButton, Card card)
    {
        CardButton.Property prop = new CardButton.Property();

		Main.Instance.isLongPress = true;

        prop.card = card;
        prop.enableState = CardEnable.Normal;
        prop.isUsing = false;
        prop.sortType = SortType.Rank;
        prop.isLockShow = false;
        prop.isAmountShow = false;

        cmpCardButton.ShowCardButton(prop, false);
        cmpCardButton.EnableSurpassPoint(false);
    }

    private void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        // Clearing first keeps exactly one OnBtnClicked handler per button. OnBtnClicked tells the
        // two buttons apart through UIButton.current.
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClicked);

        // The button name string is passed as the course step id for the "ContingentPage" course.
        MainUIGeneral.AddCourseButton(button, "ContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
    /// <summary>
    /// Opens the coin purchase prompt and passes CheckPrice as its callback, so prices and button
    /// colours can be refreshed after buying coins.
    /// </summary>
    public void EnterStoreBuyMoneyPage()
    {
        Main.Instance.topFrame.BuyMoneyMessage(CheckPrice);
    }

    /// <summary>
    /// Invoked by name 0.5s after a response with at least one perfect result, so renaming it
    /// breaks the Invoke string. It shows the level gain against old_Level and the perfect count.
    /// </summary>
    private void ShowPerfect()
    {
        GameObject Tip = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/FeedUpTip") as GameObject);
        // Re-reads the card by ID because DataCard is not refreshed until ShowNewData, which runs
        // later.
        string str = CommonData.Instance.TranslatedString(5063103) + "+" + (MainUIGeneral.GetCardbyID(DataCard.ID).Level - old_Level).ToString() + " , " +
                     string.Format(MainUIGeneral.FormatString(5063102), perfect);

        Tip.GetComponent<TeamGroupTip>().ShowTip(str, CommonData.Instance.TranslatedString(5063101) + "!!", 0);
    }

    /// <summary>
    /// Invoked by name 0.5s after a response with no perfect results. It shows only the level gain.
    /// </summary>
    private void ShowNoPerfect()
    {
        GameObject Tip = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/FeedUpTip") as GameObject);
        string str = CommonData.Instance.TranslatedString(5063103) + "+" + (MainUIGeneral.GetCardbyID(DataCard.ID).Level - old_Level).ToString();

        Tip.GetComponent<TeamGroupTip>().ShowTip(str, string.Empty, 0); 

    }

    /// <summary>
    /// Invoked by name 1.5s after a successful response. It removes the effect, reloads the card,
    /// redraws both previews the same way ShowStrengthenWindow does, starts the stat pulse and
    /// schedules ShowFinish.
    /// </summary>
    private void ShowNewData()
    {
        Destroy(sfx);
        DataCard = MainUIGeneral.GetCardbyID(DataCard.ID);
        SetCardButton(CardsObj.GetComponent<CardButton>(), DataCard);
        if (DataCard.Level >= DataCard.Info.MaxLevel)
        {
            SetCardButton(AFCardsObj.GetComponent<CardButton>(), DataCard);
        }
        else
        {
            Card card = GenerateDefaultCard(DataCard.InfoID);
            card.Level = DataCard.Level + 1;
            card.SurpassTimes = DataCard.SurpassTimes;
            SetCardButton(AFCardsObj.GetComponent<CardButton>(), card);
        }
        LevelUP();
		Invoke("ShowFinish", 0.7f);
    }

    private void SetupTeamGroupTip(string info)
    {
        Tip = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
        Tip.GetComponent<AllTip>().ShowTip(info);
    }

    private void DestoryTipImmediately()
    {
        if (Tip != null)
        {
            GameObject.Destroy(Tip);
        }
    }

    /// <summary>
    /// Builds an unowned preview card from card info: level 1, every skill level 1 and ID "-1".
    /// Callers overwrite Level and SurpassTimes.
    /// </summary>
    private Card GenerateDefaultCard(int cardID)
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
	/// Shared click handler for both buttons. The global IsClickBtn flag plus BtnClickCD debounce
	/// clicks across the UI, and IsStrengthen blocks this window while a request or animation is in
	/// progress.
	/// </summary>
	private void OnBtnClicked()
	{
		if (GameApp.Instance.SelfData.IsClickBtn == false)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();

            if (!IsStrengthen)
            {
				// Captured before the request so ShowFinish can compute the power before
				// strengthening, even though DataCard changes in between.
				BFLevel = DataCard.Level;
                IsStrengthen = true;
                // Read before any callback runs, because UIButton.current is only set during the
                // click event.
                GameObject triggeredButton = UIButton.current.gameObject;
				
				// Checked before either branch. Lacking the cost of one level opens a prompt whose
				// confirm action is EnterStoreBuyMoneyPage.
				if (GameApp.Instance.SelfData.SilverCoin < UseMoney(DataCard))
				{
					UIMessageBox.Show(
						gameObject.GetComponent<UIPanel>(),
						5020008,
						5063111,
						5000608,
						EnterStoreBuyMoneyPage,
						5000661,
						null
					);
					
					IsStrengthen = false;

				    return;
				}

				DestoryTipImmediately();

                // The once and five branches share their checks and flow. In the once branch the
                // course step advances inside the response callback; in the five branch it
                // advances before the local checks.
                if (triggeredButton == OnOnceBtn)
                {
					if (DataCard.Level >= DataCard.Info.MaxLevel)
					{
						SetupTeamGroupTip(CommonData.Instance.TranslatedString(5063105));
						
						IsStrengthen = false;

					    return;
					}
					
					// A card cannot pass the player's level; this is checked locally before any
					// request is sent.
					if (DataCard.Level >= GameApp.Instance.SelfData.Level)
					{
						SetupTeamGroupTip(CommonData.Instance.TranslatedString(5130010));
						IsStrengthen = false;

						return;
					}

                    perfect = 0;

                    // The false flag requests a single level. The callback gets a success flag, a
                    // message and one result per level applied.
                    GameApp.Instance.MsgHandler.EnhanceEquipment(DataCard.ID, false,
							(bool ok, string msg, List<MessageHandler.EnhanceEquipmentResult> list) =>
						{
                            CourseManager.Instance.NextStepForSendMessage();

							if (ok)
							{
                                // The colliders stay off until ShowFinish, so no new request can
                                // start during the 2.2s effect sequence.
                                OnOnceBtn.GetComponent<BoxCollider>().enabled = false;
                                OnFiveBtn.GetComponent<BoxCollider>().enabled = false;
							    Main.Instance.topFrame.Refresh();
                                for (int i = 0; i < list.Count; i++)
                                {
                                    if (list[i].Perfect)
                                    {
                                        perfect++;
                                    }
                                }
                                if (perfect > 0)
                                {
                                    if (CommonData.lang == CommonData.Lang.CN)
                                    {
                                        sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/LevelUp_SFX_cn") as GameObject);
                                    }
                                    else
                                    {
                                        sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/LevelUp_SFX") as GameObject);
                                    }

                                    GameAudioManager.PlaySound("Sound/UI/UI_equip_lvupup");
									// IsOk stays false until ShowFinish or OnDestroy sets it back
									// to true.
									strengthenPage.IsOk = false;

                                    Invoke("ShowPerfect", 0.5f);
                                }
                                else
                                {
                                    if (CommonData.lang == CommonData.Lang.CN)
                                    {
                                        sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/LevelUp_SFX_cn") as GameObject);
                                    }
                                    else
                                    {
                                        sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/LevelUp_SFX") as GameObject);
                                    }

                                    GameAudioManager.PlaySound("Sound/UI/UI_equip_lvupup");
									strengthenPage.IsOk = false;

                                    Invoke("ShowNoPerfect", 0.5f);
                                }
                                // Vector3.back * -300 is (0, 0, 300), which places the effect 300
                                // units along +z in local space.
                                sfx.transform.localPosition = Vector3.back * -300;
                                Invoke("ShowNewData", 1.5f);
                            }
                            else
                            {
                                UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
                                messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                                messageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000081);
                                messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);

                                UIMessageBox.Show(messageBoxInfo, gameObject.GetComponent<UIPanel>(), new System.Action[] { null });
                                // On failure only the message box appears. The colliders were
                                // never turned off and IsOk was not changed, so resetting
                                // IsStrengthen is enough to allow a retry.
                                IsStrengthen = false;
                            }
                        });
                }
                else if (triggeredButton == OnFiveBtn)
                {
                    CourseManager.Instance.NextStepForSendMessage();

					if (DataCard.Level >= DataCard.Info.MaxLevel)
					{
						SetupTeamGroupTip(CommonData.Instance.TranslatedString(5063105));

						IsStrengthen = false;
						
						return;
					}
					
					if (DataCard.Level >= GameApp.Instance.SelfData.Level)
					{
						SetupTeamGroupTip(CommonData.Instance.TranslatedString(5130010));

						IsStrengthen = false;
						
						return;
					}

                    perfect = 0;

					int totalPrice = 0;
					
                    // The true flag requests the batch upgrade; the server decides how many levels
                    // it applies and reports them in the list.
                    GameApp.Instance.MsgHandler.EnhanceEquipment(DataCard.ID, true,
							(bool ok, string msg, List<MessageHandler.EnhanceEquipmentResult> list) =>
						{
                        if (ok)
                        {
                            OnOnceBtn.GetComponent<BoxCollider>().enabled = false;
                            OnFiveBtn.GetComponent<BoxCollider>().enabled = false;
                            Main.Instance.topFrame.Refresh();

                            for (int i = 0; i < list.Count; i++)
                            {
                                if (list[i].Perfect)
                                {
                                    perfect++;
                                }

								// Adds up each result's cost for the batch.
								totalPrice += list[i].Cost;
                            }
                            if (perfect > 0)
                            {
                                if (CommonData.lang == CommonData.Lang.CN)
                                {
                                    sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/LevelUp_SFX_cn") as GameObject);
                                }
                                else
                                {
                                    sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/LevelUp_SFX") as GameObject);
                                }

                                GameAudioManager.PlaySound("Sound/UI/UI_equip_lvupup");
								strengthenPage.IsOk = false;

                                Invoke("ShowPerfect", 0.5f);
                            }
                            else
                            {
                                if (CommonData.lang == CommonData.Lang.CN)
                                {
                                    sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/LevelUp_SFX_cn") as GameObject);
                                }
                                else
                                {
                                    sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/LevelUp_SFX") as GameObject);
                                }

                                // The batch path without a perfect result plays a different sound
                                // than the once path does.
                                GameAudioManager.PlaySound("Sound/UI/UI_equip_lvup");
								strengthenPage.IsOk = false;

                                Invoke("ShowNoPerfect", 0.5f);
                            }
                            sfx.transform.localPosition = Vector3.back * -300;
                            Invoke("ShowNewData", 1.5f);
                        }
                        else
                        {
                            UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
                            messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                            messageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000081);
                            messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);

                            UIMessageBox.Show(messageBoxInfo, gameObject.GetComponent<UIPanel>(), new System.Action[] { null });
                            IsStrengthen = false;
                        }
                    });
                }
            }
		}
    }

    /// <summary>
    /// These Finish_* methods take a UICountLabel and write the plain stat number, without the
    /// format string, into the "before" labels.
    /// </summary>
    private void Finish_HP(UICountLabel countLabel)
    {
        BF_Hp.text = DataCard.HealthPoint.ToString();
    }

    private void Finish_Int(UICountLabel countLabel)
    {
        BF_Int.text = DataCard.IntPoint.ToString();
    }

    private void Finish_Str(UICountLabel countLabel)
    {
        BF_Str.text = DataCard.AttackValue.ToString();
    }

    private void Finish_Sp(UICountLabel countLabel)
    {
        BF_Sp.text = DataCard.SKillPoint.ToString();
    }

    /// <summary>
    /// First half of the stat animation. It clears the "after" column and scales the "before"
    /// labels up to 1.5x over 0.3s. ShowFinish, 0.7s later, shrinks them back to 1x and refills
    /// them.
    /// </summary>
    private void LevelUP()
    {
        AF_Level.text = string.Empty;
        AF_Hp.text = string.Empty;
        AF_Int.text = string.Empty;
        AF_Str.text = string.Empty;
        AF_Sp.text = string.Empty;

        NextSprite.enabled = false;

        TweenScale.Begin(BF_Hp.gameObject, 0.3f, Vector3.one * 1.5f);
        TweenScale.Begin(BF_Int.gameObject, 0.3f, Vector3.one * 1.5f);
        TweenScale.Begin(BF_Str.gameObject, 0.3f, Vector3.one * 1.5f);
        TweenScale.Begin(BF_Sp.gameObject, 0.3f, Vector3.one * 1.5f);
    }

    /// <summary>
    /// Final step of a successful strengthen: it unlocks the page and buttons, resets baselines,
    /// redraws labels with the same three states as ShowStrengthenWindow, shows the power change
    /// and refreshes prices.
    /// </summary>
    private void ShowFinish()
    {
		strengthenPage.IsOk = true;
		
        // New baselines so the next strengthen reports its own gain rather than the total since
        // the window opened.
        old_Level = DataCard.Level;
        old_Hp = DataCard.HealthPoint;
        old_Int = DataCard.IntPoint;
        old_Str = DataCard.AttackValue;
        old_Sp = DataCard.SKillPoint;

        NextSprite.enabled = true;

        BF_Hp.text = string.Format(MainUIGeneral.FormatString(5000122), DataCard.HealthPoint.ToString());
        BF_Sp.text = string.Format(MainUIGeneral.FormatString(5000123), DataCard.SKillPoint.ToString());
        BF_Str.text = string.Format(MainUIGeneral.FormatString(5000124), DataCard.AttackValue.ToString());
        BF_Int.text = string.Format(MainUIGeneral.FormatString(5000125), DataCard.IntPoint.ToString());

        UIButton onOnceBtn = OnOnceBtn.GetComponent<UIButton>();

        TweenScale.Begin(BF_Hp.gameObject, 0.2f, Vector3.one);
        TweenScale.Begin(BF_Int.gameObject, 0.2f, Vector3.one);
        TweenScale.Begin(BF_Str.gameObject, 0.2f, Vector3.one);
        TweenScale.Begin(BF_Sp.gameObject, 0.2f, Vector3.one);

        OnOnceBtn.GetComponent<BoxCollider>().enabled = true;
        OnFiveBtn.GetComponent<BoxCollider>().enabled = true;
        MaxLabel.text = CommonData.Instance.TranslatedString(5000214) + DataCard.Level + "/" + DataCard.Info.MaxLevel;

        // path only receives the grey sprite name along with the button; nothing else reads it
        // here.
        string path;

        if (DataCard.Level >= DataCard.Info.MaxLevel)
        {
            OnceLabel.text = CommonData.Instance.TranslatedString(5063105);
            OnceLabel.color = Color.red;
            onOnceBtn.normalSprite = onOnceBtn.hoverSprite = onOnceBtn.disabledSprite = onOnceBtn.pressedSprite = path = "kf_n1_p015";
            OnceLabel.effectColor = new Color(0.39607844f, 0, 0, 1);
            NextSprite.enabled = false;

            AF_Hp.text = string.Format(MainUIGeneral.FormatString(5000122), DataCard.HealthPoint.ToString());
            AF_Sp.text = string.Format(MainUIGeneral.FormatString(5000123), DataCard.SKillPoint.ToString());
            AF_Str.text = string.Format(MainUIGeneral.FormatString(5000124), DataCard.AttackValue.ToString());
            AF_Int.text = string.Format(MainUIGeneral.FormatString(5000125), DataCard.IntPoint.ToString());
        }
        else if (DataCard.Level >= GameApp.Instance.SelfData.Level)
        {
            OnceLabel.text = CommonData.Instance.TranslatedString(5063105);
            OnceLabel.color = Color.red;
            onOnceBtn.normalSprite = onOnceBtn.hoverSprite = onOnceBtn.disabledSprite = onOnceBtn.pressedSprite = path = "kf_n1_p015";
            OnceLabel.effectColor = new Color(0.39607844f, 0, 0, 1);
            NextSprite.enabled = false;

            AF_Level.text = CommonData.Instance.TranslatedString(5000178) + (DataCard.Level + 1).ToString();
            AF_Level.color = Color.green;

            float rt = DataCard == null ? 1 : CommonData.Instance.GameSettings.SurpassRatio(1, DataCard.Star);

			AF_Hp.text = string.Format(
                MainUIGeneral.FormatString(5000375),
				((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_HP *
                        DataCard.Info.m_HPMin / 100 * rt)).ToString());
			AF_Sp.text = string.Format(
                MainUIGeneral.FormatString(5000376),
				((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_MP *
                        DataCard.Info.m_SPMin / 100 * rt)).ToString());
			AF_Str.text = string.Format(
                MainUIGeneral.FormatString(5000377),
				((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_Attack *
                        DataCard.Info.m_AtkMin / 100 * rt)).ToString());
			AF_Int.text = string.Format(
                MainUIGeneral.FormatString(5000378),
				((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_Int *
                        DataCard.Info.m_IntMin / 100 * rt)).ToString());
        }
        else
        {
            OnceLabel.text = CommonData.Instance.TranslatedString(5040241);
            AF_Level.text = CommonData.Instance.TranslatedString(5000178) + (DataCard.Level + 1).ToString();

            float rt = DataCard == null ? 1 : CommonData.Instance.GameSettings.SurpassRatio(1, DataCard.Star);

			AF_Hp.text = string.Format(
                MainUIGeneral.FormatString(5000375),
				((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_HP *
                        DataCard.Info.m_HPMin / 100 * rt)).ToString());
			AF_Sp.text = string.Format(
                MainUIGeneral.FormatString(5000376),
				((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_MP *
                        DataCard.Info.m_SPMin / 100 * rt)).ToString());
			AF_Str.text = string.Format(
                MainUIGeneral.FormatString(5000377),
				((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_Attack *
                        DataCard.Info.m_AtkMin / 100 * rt)).ToString());
			AF_Int.text = string.Format(
                MainUIGeneral.FormatString(5000378),
				((int)(CommonData.Instance.HeroBasicTable.Data[DataCard.Level + 1].m_Int *
                        DataCard.Info.m_IntMin / 100 * rt)).ToString());
        }

        // Temporarily sets the card back to its level from before the click so FightingFormula
        // gives the old power, then restores it. The order matters: leaving BFLevel in place would
        // corrupt the card and the later price lookups.
        int CurLv = DataCard.Level;
		DataCard.Level = BFLevel;
        int oldPower = FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID], new List<Card>() { GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID] }, GameApp.Instance.SelfData.MilitarySaintLevel, true).TotalPower;
		DataCard.Level = CurLv;

        int newPower = FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID], new List<Card>() { GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID] }, GameApp.Instance.SelfData.MilitarySaintLevel, true).TotalPower;

        // Shows the gain and the old total; for example, 1000 before and 1150 after shows 150 on a
        // base of 1000.
        AddPowerTip.Show(
            gameObject,
            GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID].Info.ShortName,
			(newPower - oldPower), oldPower);

        Price.text = UseMoney(DataCard).ToString();
        MaxPrice.text = UseMaxMoney(DataCard).ToString();

        // Unlike ShowStrengthenWindow, this also resets the price colours to white when
        // affordable, because an earlier red state may remain from before.
        if (GameApp.Instance.SelfData.SilverCoin < UseMoney(DataCard))
        {
            onOnceBtn.normalSprite = onOnceBtn.hoverSprite = onOnceBtn.disabledSprite = onOnceBtn.pressedSprite = path = "kf_n1_p015";
            OnceLabel.effectColor = new Color(0.39607844f, 0, 0, 1);

            MaxPrice.color = Color.red;
        }
        else
        {
            Price.color = Color.white;
            MaxPrice.color = Color.white;
        }

        if (MaxPrice.text == "0")
        {
            MaxPrice.text = Price.text;
        }

        // Unlocks clicking only after all labels are updated.
        IsStrengthen = false;

        // Reaching max level hands the card to the page's refining step.
        if (DataCard.Level >= DataCard.Info.MaxLevel)
        {
            strengthenPage.OnRefining(DataCard);
        }
    }

    /// <summary>
    /// Recomputes the batch price and the button look from the current coin balance, and unlocks
    /// IsStrengthen. It is the callback after buying coins.
    /// </summary>
    public void CheckPrice()
    {
        UIButton onOnceBtn = OnOnceBtn.GetComponent<UIButton>();

        // Unlike ShowFinish, a "0" result is not replaced by the single-level price here.
        MaxPrice.text = UseMaxMoney(DataCard).ToString();

        if (GameApp.Instance.SelfData.SilverCoin < UseMoney(DataCard))
        {
            MaxPrice.color = Color.red;
            onOnceBtn.normalSprite = onOnceBtn.hoverSprite = onOnceBtn.disabledSprite = onOnceBtn.pressedSprite = "kf_n1_p015";
            OnceLabel.effectColor = new Color(0.39607844f, 0, 0, 1);
        }
        else
        {
            Price.color = Color.white;
            MaxPrice.color = Color.white;

            // The grey look in the affordable case needs both conditions, the card at its max
            // level and at the player level; otherwise the button gets the other sprite and a
            // green outline.
            if (DataCard.Level >= DataCard.Info.MaxLevel && DataCard.Level >= GameApp.Instance.SelfData.Level)
            {
                onOnceBtn.normalSprite = onOnceBtn.hoverSprite = onOnceBtn.disabledSprite = onOnceBtn.pressedSprite = "kf_n1_p015";
                OnceLabel.effectColor = new Color(0.39607844f, 0, 0, 1);
            }

            else
            {
                onOnceBtn.normalSprite = onOnceBtn.hoverSprite = onOnceBtn.disabledSprite = onOnceBtn.pressedSprite = "kf_n1_p013";
                OnceLabel.effectColor = new Color(0, 0.39607844f, 0.13333334f, 1);
            }
        }


        IsStrengthen = false;
    }

	private void Start()
	{

	}

	private void Update()
	{


	}

	/// <summary>
	/// Sets IsOk back to true even if the window is destroyed after a success but before ShowFinish
	/// runs.
	/// </summary>
	private void OnDestroy()
	{
		strengthenPage.IsOk = true;
	}

	#endregion

}
