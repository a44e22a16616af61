/*
 * Shows one equipment card's stats and enchant progress, and sends enchant requests paid in silver
 * or gold, one at a time or ten at a time. ShowEnchantingWindow must run first: it fills every
 * label from the card, the EquipEnhanceTable caps and the GameSettings cost list, caches the
 * material count and wires all buttons to OnBtnClicked. OnBtnClicked picks the currency, or starts
 * one of the four enhance methods, which check caps, coin and material before calling the server.
 * A successful enchant sets IsResever false; the reserve button's EnchantEquipReply sets it true,
 * reloads the card and reports the power change. IsEnchanting blocks repeat requests, and
 * IsReseverID keeps a per-account choice in PlayerPrefs.
 */
using UnityEngine;

public class Enchanting : MonoBehaviour {

  /// <summary>
  /// Prefab instantiated as a child only once, into CardsObj, by ShowEnchantingWindow; later calls
  /// reuse that instance.
  /// </summary>
  public GameObject CardButton;
  public UILabel nameLabel;

  /// <summary>
  /// Only this object's localPosition is used, as the spot where the card instance is placed.
  /// </summary>
  public GameObject cardPos;

  /// <summary>
  /// Stat captions, filled from translated strings with " : " appended.
  /// </summary>
  public UILabel hpName;
  public UILabel spName;
  public UILabel strName;
  public UILabel intName;

  /// <summary>
  /// Raw card stats (HealthPoint, SKillPoint, AttackValue, IntPoint), written once per
  /// ShowEnchantingWindow.
  /// </summary>
  public UILabel hpValue;
  public UILabel spValue;
  public UILabel strValue;
  public UILabel intValue;

  /// <summary>
  /// Enchant progress per stat, formatted with string 5063115 from the clamped current value and
  /// the table maximum; refreshed on open and after a successful reply.
  /// </summary>
  public UILabel addition_Hp;
  public UILabel addition_Sp;
  public UILabel addition_Str;
  public UILabel addition_Int;

  /// <summary>
  /// Result of the last roll per stat: green "+n" when positive, red plain number when zero or
  /// negative, reset to green "+0" on open and after a reply.
  /// </summary>
  public UILabel enchanting_Hp;
  public UILabel enchanting_Sp;
  public UILabel enchanting_Str;
  public UILabel enchanting_Int;

  /// <summary>
  /// Shows the owned amount of the EquipEnhanceItem card; the same number is cached in total.
  /// </summary>
  public UILabel totleMaterial;

  /// <summary>
  /// Selecting this sets isSilver true; silverCheck, silverMaterial and silverPrice show that
  /// option's state and cost.
  /// </summary>
  public GameObject silverBtn;
  public UISprite silverCheck;
  public UILabel silverMaterial;
  public UILabel silverPrice;

  /// <summary>
  /// Selecting this sets isSilver false; the ten-fold button is then shown only at the VIP level
  /// checked in OnBtnClicked.
  /// </summary>
  public GameObject goldBtn;
  public UISprite goldCheck;
  public UILabel goldMaterial;
  public UILabel goldPrice;

  /// <summary>
  /// Single enchant with the selected currency.
  /// </summary>
  public GameObject enchantingBtn;
  public UILabel enchantingLabel;

  /// <summary>
  /// Ten-fold enchant: costs and material are multiplied by 10 and the request count is 10.
  /// </summary>
  public GameObject enchanting_10Btn;
  public UILabel enchanting_10Label;

  /// <summary>
  /// Enabled only while IsResever is false; see ChangeBtnSprite.
  /// </summary>
  public GameObject reserveBtn;
  public UILabel reserverLabel;

  /// <summary>
  /// Hidden with FakeHiding before the coin store page is pushed, and its contents and UseType are
  /// handed to the material guide.
  /// </summary>
  public StrengthenPage strengthenPage;
  /// <summary>
  /// Active only while the reserve button is enabled.
  /// </summary>
  public GameObject buttonSfx;

  public UILabel SilverLabel;
  public UILabel GoldLabel;

  /// <summary>
  /// Last tip object created by SetupTeamGroupTip; removed on each accepted button click.
  /// </summary>
  GameObject Tip;
  
  /// <summary>
  /// Index passed to EquipEnhanceMoney; the returned list is read as [0] = material count needed
  /// and [1] = coin price.
  /// </summary>
  int useSilver = 0;
  int useGold = 1;

  /// <summary>
  /// Selected currency; true for silver. Drives the check sprites, the ten-fold button and which
  /// enhance method runs.
  /// </summary>
  bool isSilver = true;
  /// <summary>
  /// Set true by OnBtnClicked before an enhance starts; every early exit and every server callback
  /// of the enhance methods sets it back to false, so clicks in between are ignored.
  /// </summary>
  public bool IsEnchanting;

  public GameObject[] DropBtn;

  /// <summary>
  /// True while no roll is pending. Starts true, goes false after a successful enchant, back to
  /// true after a successful EnchantEquipReply.
  /// </summary>
  public bool IsResever = true;
  /// <summary>
  /// Arming flag for ReseverID: the first call only sets it, later calls toggle IsReseverID.
  /// Callers reset it to false after showing the confirmation box.
  /// </summary>
  public bool IsCheck;
  /// <summary>
  /// Stored under "{AccountID}_IsResever" and read with default 0. While it is 0, enchanting over a
  /// pending roll asks for confirmation; 1 skips the box. Writes happen only when
  /// LoginPage.portalAccountId is non-zero, otherwise the value is dropped and reads keep returning
  /// the old one.
  /// </summary>
  public static int IsReseverID
  {
    get
    {
      return PlayerPrefs.GetInt(string.Format("{0}_IsResever", Game.GameApp.Instance.SelfData.AccountID), 0);
    }
    set
    {
      if (LoginPage.portalAccountId != 0)
      {
        PlayerPrefs.SetInt(string.Format("{0}_IsResever", Game.GameApp.Instance.SelfData.AccountID), value);
      }
    }
  }

  /// <summary>
  /// Cached material count; the enhance methods compare against this value instead of querying the
  /// inventory again, so it must be refreshed after each successful enchant.
  /// </summary>
  int total;

  string TipType;

  /// <summary>
  /// Card shown in the window; every enhance and reply uses its ID, Info.m_Enchanting and
  /// EquipEnchantValue.
  /// </summary>
  Game.Card DataCard;

  /// <summary>
  /// The single card instance under this object; null until the first ShowEnchantingWindow call.
  /// </summary>
  GameObject CardsObj;

  /// <summary>
  /// Total power of the owning card at the last refresh; used as the baseline for the power tip
  /// after a reply.
  /// </summary>
  int PrePowerValue = 0;
  /// <summary>
  /// Refreshes the whole window for Data: resets roll labels, shows name and stats, clamps each
  /// enchant value to its table maximum, records baseline power, colours costs by affordability,
  /// reads the material count and rewires buttons. Data.Info.m_Enchanting must be a valid key of
  /// EquipEnhanceTable.Data and EquipEnchantValue must have at least four entries.
  /// </summary>
  public void ShowEnchantingWindow(Game.Card Data)
  {
    enchanting_Hp.color = Color.green;
    enchanting_Sp.color = Color.green;
    enchanting_Str.color = Color.green;
    enchanting_Int.color = Color.green;

    enchanting_Hp.text = "+0";
    enchanting_Sp.text = "+0";
    enchanting_Str.text = "+0";
    enchanting_Int.text = "+0";

    SilverLabel.text = CommonData.Instance.TranslatedString(5063128);
    GoldLabel.text = CommonData.Instance.TranslatedString(5063129);

    Debug.Log("GGG : " + CommonData.Instance.GameSettings.EquipEnhanceLV);

    System.Collections.Generic.List<int> cost =
      CommonData.Instance.GameSettings.EquipEnhanceMoney(0);

    DataCard = Data;

    // The first call creates the card instance and places it at cardPos; later calls only refresh
    // the existing one with the new card.
    if (CardsObj == null)
    {
      CardsObj = NGUITools.AddChild(this.gameObject, CardButton);
      SetCardButton(CardsObj.GetComponent<CardButton>(), Data);
      CardsObj.transform.localPosition = cardPos.transform.localPosition;
    }
    else
    {
      SetCardButton(CardsObj.GetComponent<CardButton>(), Data);
    }
    nameLabel.text = DataCard.Info.Name;

    hpName.text = CommonData.Instance.TranslatedString(5000041) + " : ";
    spName.text = CommonData.Instance.TranslatedString(5000042) + " : ";
    strName.text = CommonData.Instance.TranslatedString(5000043) + " : ";
    intName.text = CommonData.Instance.TranslatedString(5000044) + " : ";

    hpValue.text = DataCard.HealthPoint.ToString();
    spValue.text = DataCard.SKillPoint.ToString();
    strValue.text = DataCard.AttackValue.ToString();
    intValue.text = DataCard.IntPoint.ToString();

    // Starts at all zeros, so a stat whose stored value is zero or negative ends up as 0 in the
    // array written back to the card.
    int[] value =  new int[4];

    //Enhanced need new int[4]
    if (DataCard.EquipEnchantValue[0] <= 0)
    {
      // Worked cases with m_HpMax 50: a stored value of -5 shows 0 and leaves value[0] at 0; 30
      // shows 30 and keeps 30; 70 is clamped to 50.
      addition_Hp.text =
  string.Format(MainUIGeneral.FormatString(5063115),
                0, CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_HpMax);
    }
    else
    {
      // Clamps at the table maximum, so a value above the cap is shown and stored as the cap
      // itself.
      if (DataCard.EquipEnchantValue[0] >= CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_HpMax)
      {
        value[0] = CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_HpMax;
      }
      else
      {
        value[0] = DataCard.EquipEnchantValue[0];
      }
      addition_Hp.text =
        string.Format(MainUIGeneral.FormatString(5063115), value[0],
        CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_HpMax);
    }

    if (DataCard.EquipEnchantValue[1] <= 0)
    {
      addition_Sp.text =
  string.Format(MainUIGeneral.FormatString(5063115),
                0, CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_SpMax);
    }
    else
    {
      if (DataCard.EquipEnchantValue[1] >= CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_SpMax)
      {
        value[1] = CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_SpMax;
      }
      else
      {
        value[1] = DataCard.EquipEnchantValue[1];
      }
      addition_Sp.text =
        string.Format(MainUIGeneral.FormatString(5063115), value[1],
        CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_SpMax);
    }

    if (DataCard.EquipEnchantValue[2] <= 0)
    {
      addition_Str.text =
  string.Format(MainUIGeneral.FormatString(5063115),
                0, CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_StrMax);
    }
    else
    {

      if (DataCard.EquipEnchantValue[2] >= CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_StrMax)
      {
        value[2] = CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_StrMax;
      }
      else
      {
        value[2] = DataCard.EquipEnchantValue[2];
      }
      addition_Str.text =
        string.Format(MainUIGeneral.FormatString(5063115), value[2],
        CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_StrMax);
    }

    if (DataCard.EquipEnchantValue[3] <= 0)
    {
      addition_Int.text =
  string.Format(MainUIGeneral.FormatString(5063115),
                0, CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_IntMax);
    }
    else
    {
      if (DataCard.EquipEnchantValue[3] >= CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_IntMax)
      {
        value[3] = CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_IntMax;
      }
      else
      {
        value[3] = DataCard.EquipEnchantValue[3];
      }
      addition_Int.text =
        string.Format(MainUIGeneral.FormatString(5063115), value[3],
        CommonData.Instance.EquipEnhanceTable.Data[Data.Info.m_Enchanting].m_IntMax);
    }
    // Replaces the card's array with the clamped copy; the all-capped test in the enhance methods
    // reads this array.
    DataCard.EquipEnchantValue = value;

#line hidden
    // Power of the owning card from CardAlbum (keyed by DataCard.OwnerID), computed with a
    // one-card list and the MilitarySaintLevel; the reply branch computes the same thing and shows
    // the difference.
    PrePowerValue =
    FightingFormula.GetCardPower(
      Game.GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID],
      new System.Collections.Generic.List<Game.Card>() {
        Game.GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID] },
      Game.GameApp.Instance.SelfData.MilitarySaintLevel,
      true).TotalPower;
                                            #line default
    
    // The material number and the coin price come from the same list; the price is coloured white
    // when the current balance covers one enchant and red otherwise.
    silverMaterial.text = CommonData.Instance.GameSettings.EquipEnhanceMoney(useSilver)[0].ToString();
    if (Game.GameApp.Instance.SelfData.SilverCoin >= CommonData.Instance.GameSettings.EquipEnhanceMoney(useSilver)[1])
    {
      silverPrice.text = CommonData.Instance.GameSettings.EquipEnhanceMoney(useSilver)[1].ToString();
      silverPrice.color = Color.white;
    }
    else
    {
      silverPrice.text = CommonData.Instance.GameSettings.EquipEnhanceMoney(useSilver)[1].ToString();
      silverPrice.color = Color.red;
    }

    // Same as the silver row, but with the useGold index and GoldCoin balance.
    goldMaterial.text = CommonData.Instance.GameSettings.EquipEnhanceMoney(useGold)[0].ToString();
    if (Game.GameApp.Instance.SelfData.GoldCoin >= CommonData.Instance.GameSettings.EquipEnhanceMoney(useGold)[1])
    {
      goldPrice.text = CommonData.Instance.GameSettings.EquipEnhanceMoney(useGold)[1].ToString();
      goldPrice.color = Color.white;
    }
    else
    {
      goldPrice.text = CommonData.Instance.GameSettings.EquipEnhanceMoney(useGold)[1].ToString();
      goldPrice.color = Color.red;
    }
    //吞噬卡牌材料
    Game.Card mCompouseMaterial;
    // A null lookup means none of the material is owned, so the label and total become 0.
    mCompouseMaterial = Game.PlayerData.Instance.FindCardByInfoID(CommonData.Instance.GameSettings.EquipEnhanceItem);
    if (mCompouseMaterial != null)
    {
      mCompouseMaterial = Game.PlayerData.Instance.FindCardByInfoID(CommonData.Instance.GameSettings.EquipEnhanceItem);
      totleMaterial.text = mCompouseMaterial.Amount.ToString();
      total = mCompouseMaterial.Amount;
    }
    else
    {
      totleMaterial.text = "0";
      total = 0;
    }

    // Must follow the isSilver state, which survives between calls to this method.
    CheckSprite();

    // Rebinds every drop button to OnDropClicked.
    DropClick();

    // SetupBtn clears onClick before adding, so calling ShowEnchantingWindow repeatedly leaves a
    // single handler per button.
    SetupBtn(silverBtn, "silverBtn");
    SetupBtn(goldBtn, "goldBtn");
    SetupBtn(enchantingBtn, "enchantingBtn");
    SetupBtn(reserveBtn, "reserveBtn");

    enchantingLabel.text = CommonData.Instance.TranslatedString(5063113);
    enchanting_10Label.text = CommonData.Instance.TranslatedString(5063120);
    reserverLabel.text = CommonData.Instance.TranslatedString(5063114);

    // Sets the reserve button's look from IsResever, which is kept from any earlier roll.
    ChangeBtnSprite();

    //judge panel
    CheckEnchantBtnPos();
  }
  /// <summary>
  /// Only acts when silver is selected: it lays out the enchant and reserve buttons and shows the
  /// ten-fold button. With gold selected, the layout set by the last gold click is kept.
  /// </summary>
  private void CheckEnchantBtnPos()
  {
    if (isSilver)
    {
      enchantingBtn.transform.localPosition = new Vector3(0f, -252f, 0f);
      reserveBtn.transform.localPosition = new Vector3(200f, -252f, 0f);
      enchanting_10Btn.SetActive(true);
      SetupBtn(enchanting_10Btn, "enchanting_10Btn");
    }
  }
  /// <summary>
  /// Every entry of DropBtn gets the same handler, course tag "EnchaningDrop" and sound; the old
  /// onClick list is cleared first.
  /// </summary>
  private void DropClick()
  {
    for (int i = 0; i < DropBtn.Length; i++)
    {
      UIButton dropButton = DropBtn[i].GetComponent<UIButton>();

      dropButton.onClick.Clear();
      EventDelegate.Add(dropButton.onClick, OnDropClicked);

      MainUIGeneral.AddCourseButton(DropBtn[i], "ContingentPage", "EnchaningDrop");

      MainUIGeneral.AddUIButtonSoundPlayer(DropBtn[i], MainUIGeneral.SoundAgree);
    }
  }
  /// <summary>
  /// Opens a MaterialGuide prefab from Resources for the default card of EquipEnhanceItem, at z
  /// -520, and gives it the page manager and strengthenPage.contents. Reached from the drop buttons
  /// and from the not-enough-material dialogs; it also sets strengthenPage.UseType to 2.
  /// </summary>
  void ClickDrop()
  {
    Game.Card card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.GameSettings.EquipEnhanceItem);

    GameObject AddMaterialGuide;
    AddMaterialGuide =
      NGUITools.AddChild(this.gameObject,
      Resources.Load("UILocal/Prefabs/MaterialGuide") as GameObject);
    AddMaterialGuide.transform.localPosition = new Vector3(0f, 0f, -520f);
    AddMaterialGuide.GetComponent<MaterialGuide>().SetDropSource(card);
    AddMaterialGuide.GetComponent<MaterialGuide>().SetPageManager(Main.Instance.PageManager);
    AddMaterialGuide.GetComponent<MaterialGuide>().PopPagePrefabs = strengthenPage.contents;
    strengthenPage.UseType = 2;
  }

  /// <summary>
  /// Gated by the shared SelfData.IsClickBtn flag, the same gate OnBtnClicked uses, so while it is
  /// true any click on this page is ignored.
  /// </summary>
  private void OnDropClicked()
  {
    if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
    {
      Game.GameApp.Instance.SelfData.IsClickBtn = true;
      Main.Instance.BtnClickCD();
      ClickDrop();
    }
  }

  /// <summary>
  /// Adds an AllTipLabel prefab as a child, shows info in it and keeps it in Tip so the next
  /// accepted click can remove it.
  /// </summary>
  void SetupTeamGroupTip(string info)
  {
    Tip =
         NGUITools.AddChild(this.gameObject,
           Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
    Tip.GetComponent<AllTip>().ShowTip(info);
  }
  /// <summary>
  /// Tip is not reset to null; after Destroy, Unity's overloaded null test treats the destroyed
  /// object as null.
  /// </summary>
  void DestoryTipImmediately()
  {
    if (Tip != null)
    {
      GameObject.Destroy(Tip);
    }
  }
  /// <summary>
  /// Exactly one of the two check sprites is shown, following isSilver.
  /// </summary>
  void CheckSprite()
  {
    if (isSilver)
    {
      silverCheck.enabled = true;
      goldCheck.enabled = false;
    }
    else
    {
      silverCheck.enabled = false;
      goldCheck.enabled = true;
    }
  }
  /// <summary>
  /// Clears onClick before adding OnBtnClicked so rewiring a button never leaves two handlers;
  /// courseNumber becomes its course step tag under "ContingentPage".
  /// </summary>
  void SetupBtn(GameObject button, string courseNumber)
  {
    UIButton mButton;
    mButton = button.GetComponent<UIButton>();

    mButton.onClick.Clear();
    EventDelegate.Add(mButton.onClick, OnBtnClicked);

    MainUIGeneral.AddCourseButton(button, "ContingentPage", courseNumber);

    MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
  }
  /// <summary>
  /// Sends EnchantEquipReply for DataCard with true; on success it marks the roll as settled,
  /// reloads the card and redraws the progress and roll labels. The reserve branch of OnBtnClicked
  /// does the same and also shows the power tip.
  /// </summary>
  void reserver()
  {
    Game.GameApp.Instance.MsgHandler.EnchantEquipReply(
      DataCard.ID,
      true,
      (ok, msg) =>
      {
        // Runs before ok is checked, so the course step moves on even when the reply fails.
        CourseManager.Instance.NextStepForSendMessage();
        if (ok)
        {
          IsCheck = false;
          IsResever = true;
          ChangeBtnSprite();
          //刷新本界面数据
          DataCard = MainUIGeneral.GetCardbyID(DataCard.ID);
          // Same clamp as in ShowEnchantingWindow, applied to the card just fetched again by ID.
          int[] value = new int[4];
          //Enhanced need new int[4]
          if (DataCard.EquipEnchantValue[0] <= 0)
          {
            addition_Hp.text =
        string.Format(MainUIGeneral.FormatString(5063115),
                      0, CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax);
          }
          else
          {
            if (DataCard.EquipEnchantValue[0] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax)
            {
              value[0] = CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax;
            }
            else
            {
              value[0] = DataCard.EquipEnchantValue[0];
            }
            addition_Hp.text =
              string.Format(MainUIGeneral.FormatString(5063115), value[0],
              CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax);
          }

          if (DataCard.EquipEnchantValue[1] <= 0)
          {
            addition_Sp.text =
        string.Format(MainUIGeneral.FormatString(5063115),
                      0, CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax);
          }
          else
          {
            if (DataCard.EquipEnchantValue[1] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax)
            {
              value[1] = CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax;
            }
            else
            {
              value[1] = DataCard.EquipEnchantValue[1];
            }
            addition_Sp.text =
              string.Format(MainUIGeneral.FormatString(5063115), value[1],
              CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax);
          }

          if (DataCard.EquipEnchantValue[2] <= 0)
          {
            addition_Str.text =
        string.Format(MainUIGeneral.FormatString(5063115),
                      0, CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax);
          }
          else
          {

            if (DataCard.EquipEnchantValue[2] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax)
            {
              value[2] = CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax;
            }
            else
            {
              value[2] = DataCard.EquipEnchantValue[2];
            }
            addition_Str.text =
              string.Format(MainUIGeneral.FormatString(5063115), value[2],
              CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax);
          }

          if (DataCard.EquipEnchantValue[3] <= 0)
          {
            addition_Int.text =
        string.Format(MainUIGeneral.FormatString(5063115),
                      0, CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax);
          }
          else
          {
            if (DataCard.EquipEnchantValue[3] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax)
            {
              value[3] = CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax;
            }
            else
            {
              value[3] = DataCard.EquipEnchantValue[3];
            }
            addition_Int.text =
              string.Format(MainUIGeneral.FormatString(5063115), value[3],
              CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax);
          }
          // Writes the clamped values back to the fresh card so the next enhance sees capped
          // values.
          DataCard.EquipEnchantValue = value;
          //刷新底部数据
          enchanting_Hp.color = Color.green;
          enchanting_Sp.color = Color.green;
          enchanting_Str.color = Color.green;
          enchanting_Int.color = Color.green;

          // The pending roll has been applied, so the roll labels go back to "+0".
          enchanting_Hp.text = "+0";
          enchanting_Sp.text = "+0";
          enchanting_Str.text = "+0";
          enchanting_Int.text = "+0";
        }
      });
  }

  /// <summary>
  /// Its name is passed as a string to the UIMessageBox.Show confirmation calls. Trace from IsCheck
  /// false and IsReseverID 0: first call sets IsCheck true only, second sets the preference to 1,
  /// third sets it back to 0.
  /// </summary>
  void ReseverID()
  {
    if (!IsCheck)
    {
      IsCheck = true;
    }
    else if (IsCheck)
    {
      if (IsReseverID == 0)
      {
        IsReseverID = 1;
      }
      else if (IsReseverID == 1)
      {
        IsReseverID = 0;
      }
    }
  }
  /// <summary>
  /// Shows the same confirmation box as the enchant buttons, but with no action on OK. Only when a
  /// roll is pending, an enchant is flagged and the preference is 0. IsCheck and IsEnchanting are
  /// then cleared.
  /// </summary>
  public void CheckResever()
  {
    if (!IsResever)
    {
      if (IsEnchanting)
      {
        if (IsReseverID == 0)
        {
          UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
            CommonData.Instance.TranslatedString(5000031),
            MainUIGeneral.FormatString(5063121),
            CommonData.Instance.TranslatedString(5063122),
            CommonData.Instance.TranslatedString(5000014),
            null,
            CommonData.Instance.TranslatedString(5000023),
            delegate
            {
              IsCheck = false;
            }, gameObject, "ReseverID");
          IsCheck = false;
          IsEnchanting = false;
        }
      }
    }
  }
  /// <summary>
  /// Checks in this order: every stat capped, silver below one price, cached material below one
  /// cost. Each check shows its own box and clears IsEnchanting; only when all pass is
  /// EnchantEquipment sent for DataCard with false as the second argument.
  /// </summary>
  void SilverEnhance()
  {
    // All four stats must be at or above their table maximum to block the enchant. Example with
    // caps 50/40/30/20: values 50/40/30/19 still pass, because Int is below its cap.
    if (DataCard.EquipEnchantValue[0] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax &&
      DataCard.EquipEnchantValue[1] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax &&
      DataCard.EquipEnchantValue[2] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax &&
      DataCard.EquipEnchantValue[3] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax)
    {
      UIMessageBoxInfo info = new UIMessageBoxInfo();

      info.title = CommonData.Instance.TranslatedString(5000031);
      info.infomation = MainUIGeneral.FormatString(5063131);
      info.okString = CommonData.Instance.TranslatedString(5000014);

      UIMessageBox.Show(info,
        gameObject.GetComponent<UIPanel>(),
        (System.Action)null);
        IsEnchanting = false;
    }
    else
    {
      // Compares against one price ([1]); the ten-fold method multiplies it by 10.
      if (Game.GameApp.Instance.SelfData.SilverCoin <
            (CommonData.Instance.GameSettings.EquipEnhanceMoney(useSilver)[1]))
      {
        // The not-enough-silver box takes string IDs directly; its buy action is
        // EnterStoreBuyMoneyPage.
        UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
          5020008,
          5063130,
          5000608,
          EnterStoreBuyMoneyPage,
          5000661,
          null);
        IsEnchanting = false;
      }
      else
      {
        // Uses the cached total, not a fresh inventory query; the box names the material card and
        // offers ClickDrop to find more.
        if (total <
                      CommonData.Instance.GameSettings.EquipEnhanceMoney(useSilver)[0])
        {
          UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
            CommonData.Instance.TranslatedString(5000031),
            string.Format(MainUIGeneral.FormatString(5040136),
              MainUIGeneral.GenerateDefaultCard(CommonData.Instance.GameSettings.EquipEnhanceItem).Info.Name),
            CommonData.Instance.TranslatedString(5000660),
            delegate
            {
              ClickDrop();
            },
            CommonData.Instance.TranslatedString(5000661),
            delegate
            {
            });
          IsEnchanting = false;
        }
        else
        {
          // The reply callback gets ok, msg, first and enchant; only ok and enchant.EnchantValue
          // are read here.
          Game.GameApp.Instance.MsgHandler.EnchantEquipment(
  DataCard.ID,
  false,
  (ok, msg, first, enchant) =>
  {
    // Advances the course step whether or not the enchant succeeded.
    CourseManager.Instance.NextStepForSendMessage();
    if (ok)
    {
      //更新扣钱  背包数量  肥料数量
      CheckSilver();

      // A successful roll is now pending: the reserve button turns on, and the next enchant click
      // asks for confirmation unless IsReseverID is 1.
      IsResever = false;
      ChangeBtnSprite();
      Main.Instance.topFrame.Refresh();

      // Recounts the material after the server has taken it, keeping total in step for the next
      // cost check.
      Game.Card mCompouseMaterial;
      mCompouseMaterial = Game.PlayerData.Instance.FindCardByInfoID(CommonData.Instance.GameSettings.EquipEnhanceItem);
      if (mCompouseMaterial != null)
      {
        mCompouseMaterial = Game.PlayerData.Instance.FindCardByInfoID(CommonData.Instance.GameSettings.EquipEnhanceItem);
        totleMaterial.text = mCompouseMaterial.Amount.ToString();
        total = mCompouseMaterial.Amount;
      }
      else
      {
        totleMaterial.text = "0";
        total = 0;
      }

      // EnchantValue holds the change rolled for each stat; only the roll labels change here, not
      // the progress labels or DataCard.EquipEnchantValue. Example {3, -2, 0, 5}: "+3" green, "-2"
      // red, "0" red, "+5" green.
      if (enchant.EnchantValue[0] > 0)
      {
        enchanting_Hp.text = "+" + enchant.EnchantValue[0].ToString();
        enchanting_Hp.color = Color.green;
      }
      else
      {
        enchanting_Hp.text = enchant.EnchantValue[0].ToString();
        enchanting_Hp.color = Color.red;
      }

      if (enchant.EnchantValue[1] > 0)
      {
        enchanting_Sp.text = "+" + enchant.EnchantValue[1].ToString();
        enchanting_Sp.color = Color.green;
      }
      else
      {
        enchanting_Sp.text = enchant.EnchantValue[1].ToString();
        enchanting_Sp.color = Color.red;
      }

      if (enchant.EnchantValue[2] > 0)
      {
        enchanting_Str.text = "+" + enchant.EnchantValue[2].ToString();
        enchanting_Str.color = Color.green;
      }
      else
      {
        enchanting_Str.text = enchant.EnchantValue[2].ToString();
        enchanting_Str.color = Color.red;
      }

      if (enchant.EnchantValue[3] > 0)
      {
        enchanting_Int.text = "+" + enchant.EnchantValue[3].ToString();
        enchanting_Int.color = Color.green;
      }
      else
      {
        enchanting_Int.text = enchant.EnchantValue[3].ToString();
        enchanting_Int.color = Color.red;
      }

      IsEnchanting = false;
    }
    else
    {
      // Any failed reply shows one generic info box and releases IsEnchanting.
      UIMessageBoxInfo info = new UIMessageBoxInfo();

      info.title = CommonData.Instance.TranslatedString(5000031);
      info.infomation = CommonData.Instance.TranslatedString(5000081);
      info.okString = CommonData.Instance.TranslatedString(5000014);

      UIMessageBox.Show(info,
        gameObject.GetComponent<UIPanel>(),
        (System.Action)null);
      IsEnchanting = false;
    }


  });
        }
      }
    }
  }
  /// <summary>
  /// Same order of checks as SilverEnhance, with GoldCoin and the useGold costs, and true as the
  /// second argument of EnchantEquipment.
  /// </summary>
  void GoldEnhance()
  {
    if (DataCard.EquipEnchantValue[0] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax &&
      DataCard.EquipEnchantValue[1] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax &&
      DataCard.EquipEnchantValue[2] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax &&
      DataCard.EquipEnchantValue[3] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax)
    {
      UIMessageBoxInfo info = new UIMessageBoxInfo();

      info.title = CommonData.Instance.TranslatedString(5000031);
      info.infomation = MainUIGeneral.FormatString(5063131);
      info.okString = CommonData.Instance.TranslatedString(5000014);

      UIMessageBox.Show(info,
        gameObject.GetComponent<UIPanel>(),
        (System.Action)null);
      IsEnchanting = false;
    }
    else
    {
      if (Game.GameApp.Instance.SelfData.GoldCoin <
          (CommonData.Instance.GameSettings.EquipEnhanceMoney(useGold)[1]))
      {
        // Too little gold: the confirm action opens the coin store through CoinBuy, 15 frames
        // after the click.
        UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
          CommonData.Instance.TranslatedString(5000031),
          CommonData.Instance.TranslatedString(5001111),
          CommonData.Instance.TranslatedString(8000001),
          delegate()
          {
            //防止点击购买的时候屏幕一次闪过
            CDaemon.CallAfterFrames(15, delegate()
            {
              CoinBuy();
            });

          },
          CommonData.Instance.TranslatedString(5000661),
          delegate
          {
          });

        IsEnchanting = false;
      }
      else
      {
        // The material check uses the gold row's [0] entry, which can differ from the silver row.
        if (total <
                                CommonData.Instance.GameSettings.EquipEnhanceMoney(useGold)[0])
        {
          UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
            CommonData.Instance.TranslatedString(5000031),
            string.Format(MainUIGeneral.FormatString(5040136),
              MainUIGeneral.GenerateDefaultCard(CommonData.Instance.GameSettings.EquipEnhanceItem).Info.Name),
            CommonData.Instance.TranslatedString(5000660),
            delegate
            {
              ClickDrop();
            },
            CommonData.Instance.TranslatedString(5000661),
            delegate
            {
            });
          IsEnchanting = false;
        }
        else
        {
          // The callback matches the silver one, but CheckGold recolours the gold price instead.
          Game.GameApp.Instance.MsgHandler.EnchantEquipment(
  DataCard.ID,
  true,
  (ok, msg, first, enchant) =>
  {
    CourseManager.Instance.NextStepForSendMessage();
    if (ok)
    {
      // Recolours the gold price for the new balance; when the balance still covers a price it
      // also clears IsEnchanting.
      CheckGold();

      IsResever = false;
      ChangeBtnSprite();
      Main.Instance.topFrame.Refresh();

#region UpDate Material

      Game.Card mCompouseMaterial;
      mCompouseMaterial = Game.PlayerData.Instance.FindCardByInfoID(CommonData.Instance.GameSettings.EquipEnhanceItem);
      if (mCompouseMaterial != null)
      {
        mCompouseMaterial = Game.PlayerData.Instance.FindCardByInfoID(CommonData.Instance.GameSettings.EquipEnhanceItem);
        totleMaterial.text = mCompouseMaterial.Amount.ToString();
        total = mCompouseMaterial.Amount;
      }
      else
      {
        totleMaterial.text = "0";
        total = 0;
      }
#endregion
      // Same roll display as the silver path: positive values get "+" and green, zero and negative
      // get red.
      if (enchant.EnchantValue[0] > 0)
      {
        enchanting_Hp.text = "+" + enchant.EnchantValue[0].ToString();
        enchanting_Hp.color = Color.green;
      }
      else
      {
        enchanting_Hp.text = enchant.EnchantValue[0].ToString();
        enchanting_Hp.color = Color.red;
      }

      if (enchant.EnchantValue[1] > 0)
      {
        enchanting_Sp.text = "+" + enchant.EnchantValue[1].ToString();
        enchanting_Sp.color = Color.green;
      }
      else
      {
        enchanting_Sp.text = enchant.EnchantValue[1].ToString();
        enchanting_Sp.color = Color.red;
      }

      if (enchant.EnchantValue[2] > 0)
      {
        enchanting_Str.text = "+" + enchant.EnchantValue[2].ToString();
        enchanting_Str.color = Color.green;
      }
      else
      {
        enchanting_Str.text = enchant.EnchantValue[2].ToString();
        enchanting_Str.color = Color.red;
      }

      if (enchant.EnchantValue[3] > 0)
      {
        enchanting_Int.text = "+" + enchant.EnchantValue[3].ToString();
        enchanting_Int.color = Color.green;
      }
      else
      {
        enchanting_Int.text = enchant.EnchantValue[3].ToString();
        enchanting_Int.color = Color.red;
      }

      IsEnchanting = false;
    }
    else
    {
      UIMessageBoxInfo info = new UIMessageBoxInfo();

      info.title = CommonData.Instance.TranslatedString(5000031);
      info.infomation = CommonData.Instance.TranslatedString(5000081);
      info.okString = CommonData.Instance.TranslatedString(5000014);

      UIMessageBox.Show(info,
        gameObject.GetComponent<UIPanel>(),
        (System.Action)null);
      IsEnchanting = false;
    }


  });

        }
      }
    }
  }
  /// <summary>
  /// Ten-fold silver enchant: the same checks as SilverEnhance with price and material multiplied
  /// by 10, then EnchantEquipment with count 10. Example: price 2000 and material 1 need 20000
  /// silver and 10 material.
  /// </summary>
  void SilverEnhance_10()
  {
    if (DataCard.EquipEnchantValue[0] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax &&
      DataCard.EquipEnchantValue[1] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax &&
      DataCard.EquipEnchantValue[2] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax &&
      DataCard.EquipEnchantValue[3] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax)
    {
      UIMessageBoxInfo info = new UIMessageBoxInfo();

      info.title = CommonData.Instance.TranslatedString(5000031);
      info.infomation = MainUIGeneral.FormatString(5063131);
      info.okString = CommonData.Instance.TranslatedString(5000014);

      UIMessageBox.Show(info,
        gameObject.GetComponent<UIPanel>(),
        (System.Action)null);
      IsEnchanting = false;
    }
    else
    {
      // Needs ten prices at once; a balance that covers only part of them shows the buy box.
      if (Game.GameApp.Instance.SelfData.SilverCoin <
        (CommonData.Instance.GameSettings.EquipEnhanceMoney(useSilver)[1]) * 10)
      {
        UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
          5020008,
          5063130,
          5000608,
          EnterStoreBuyMoneyPage,
          5000661,
          null);
        IsEnchanting = false;
      }
      else
      {
        // Needs ten times the material cost from the cached total.
        if (total <
        CommonData.Instance.GameSettings.EquipEnhanceMoney(useSilver)[0] * 10)
        {
          UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
            CommonData.Instance.TranslatedString(5000031),
            string.Format(MainUIGeneral.FormatString(5040136),
              MainUIGeneral.GenerateDefaultCard(CommonData.Instance.GameSettings.EquipEnhanceItem).Info.Name),
            CommonData.Instance.TranslatedString(5000660),
            delegate
            {
              ClickDrop();
            },
            CommonData.Instance.TranslatedString(5000661),
            delegate
            {
            });
          IsEnchanting = false;
        }
        else
        {
          // The extra argument 10 asks for ten enchants in one request; the reply handling is the
          // same as a single enchant.
          Game.GameApp.Instance.MsgHandler.EnchantEquipment(
            DataCard.ID,
            false,
            10,
            (ok, msg, first, enchant) =>
            {
              CourseManager.Instance.NextStepForSendMessage();
              if (ok)
              {
                //更新扣钱  背包数量  肥料数量
                CheckSilver();

                IsResever = false;
                ChangeBtnSprite();
                Main.Instance.topFrame.Refresh();

                Game.Card mCompouseMaterial;
                mCompouseMaterial = Game.PlayerData.Instance.FindCardByInfoID(CommonData.Instance.GameSettings.EquipEnhanceItem);
                if (mCompouseMaterial != null)
                {
                  mCompouseMaterial = Game.PlayerData.Instance.FindCardByInfoID(CommonData.Instance.GameSettings.EquipEnhanceItem);
                  totleMaterial.text = mCompouseMaterial.Amount.ToString();
                  total = mCompouseMaterial.Amount;
                }
                else
                {
                  totleMaterial.text = "0";
                  total = 0;
                }

                // A single label per stat shows the whole reply's EnchantValue for the ten-fold
                // request.
                if (enchant.EnchantValue[0] > 0)
                {
                  enchanting_Hp.text = "+" + enchant.EnchantValue[0].ToString();
                  enchanting_Hp.color = Color.green;
                }
                else
                {
                  enchanting_Hp.text = enchant.EnchantValue[0].ToString();
                  enchanting_Hp.color = Color.red;
                }

                if (enchant.EnchantValue[1] > 0)
                {
                  enchanting_Sp.text = "+" + enchant.EnchantValue[1].ToString();
                  enchanting_Sp.color = Color.green;
                }
                else
                {
                  enchanting_Sp.text = enchant.EnchantValue[1].ToString();
                  enchanting_Sp.color = Color.red;
                }

                if (enchant.EnchantValue[2] > 0)
                {
                  enchanting_Str.text = "+" + enchant.EnchantValue[2].ToString();
                  enchanting_Str.color = Color.green;
                }
                else
                {
                  enchanting_Str.text = enchant.EnchantValue[2].ToString();
                  enchanting_Str.color = Color.red;
                }

                if (enchant.EnchantValue[3] > 0)
                {
                  enchanting_Int.text = "+" + enchant.EnchantValue[3].ToString();
                  enchanting_Int.color = Color.green;
                }
                else
                {
                  enchanting_Int.text = enchant.EnchantValue[3].ToString();
                  enchanting_Int.color = Color.red;
                }

                IsEnchanting = false;
              }
              else
              {
                UIMessageBoxInfo info = new UIMessageBoxInfo();

                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5000081);
                info.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(info,
                  gameObject.GetComponent<UIPanel>(),
                  (System.Action)null);
                IsEnchanting = false;
              }


            });
        }
      }
    }
  }
  /// <summary>
  /// Ten-fold gold enchant: GoldEnhance's checks with ten times the gold price and material, then
  /// EnchantEquipment with true and count 10.
  /// </summary>
  void GoldEnhance_10()
  {
    if (DataCard.EquipEnchantValue[0] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax &&
      DataCard.EquipEnchantValue[1] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax &&
      DataCard.EquipEnchantValue[2] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax &&
      DataCard.EquipEnchantValue[3] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax)
    {
      UIMessageBoxInfo info = new UIMessageBoxInfo();

      info.title = CommonData.Instance.TranslatedString(5000031);
      info.infomation = MainUIGeneral.FormatString(5063131);
      info.okString = CommonData.Instance.TranslatedString(5000014);

      UIMessageBox.Show(info,
        gameObject.GetComponent<UIPanel>(),
        (System.Action)null);
      IsEnchanting = false;
    }
    else
    {
      if (Game.GameApp.Instance.SelfData.GoldCoin <
          (CommonData.Instance.GameSettings.EquipEnhanceMoney(useGold)[1]) * 10)
      {
        UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
          CommonData.Instance.TranslatedString(5000031),
          CommonData.Instance.TranslatedString(5001111),
          CommonData.Instance.TranslatedString(8000001),
          delegate()
          {
            //防止点击购买的时候屏幕一次闪过
            CDaemon.CallAfterFrames(15, delegate()
            {
              gameObject.GetComponent<UIPanel>();
              // Runs the same two steps as CoinBuy after the 15-frame delay: hide the strengthen
              // page, then push the coin store page.
              strengthenPage.FakeHiding();
              Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
            });
          },
          CommonData.Instance.TranslatedString(5000661),
          delegate
          {
          });

        IsEnchanting = false;
      }
      else
      {
        // Ten times the gold row's material cost, compared with the cached total.
        if (total <
          CommonData.Instance.GameSettings.EquipEnhanceMoney(useGold)[0] * 10)
        {
          UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
            CommonData.Instance.TranslatedString(5000031),
            string.Format(MainUIGeneral.FormatString(5040136),
              MainUIGeneral.GenerateDefaultCard(CommonData.Instance.GameSettings.EquipEnhanceItem).Info.Name),
            CommonData.Instance.TranslatedString(5000660),
            delegate
            {
              ClickDrop();
            },
            CommonData.Instance.TranslatedString(5000661),
            delegate
            {
            });
          IsEnchanting = false;
        }
        else
        {
          // The reply handling matches GoldEnhance: recolour gold, enable reserve, recount
          // material, show the roll.
          Game.GameApp.Instance.MsgHandler.EnchantEquipment(
            DataCard.ID,
            true,
            10,
            (ok, msg, first, enchant) =>
            {
              CourseManager.Instance.NextStepForSendMessage();
              if (ok)
              {
                CheckGold();

                IsResever = false;
                ChangeBtnSprite();
                Main.Instance.topFrame.Refresh();

                #region UpDate Material

                Game.Card mCompouseMaterial;
                mCompouseMaterial = Game.PlayerData.Instance.FindCardByInfoID(CommonData.Instance.GameSettings.EquipEnhanceItem);
                if (mCompouseMaterial != null)
                {
                  mCompouseMaterial = Game.PlayerData.Instance.FindCardByInfoID(CommonData.Instance.GameSettings.EquipEnhanceItem);
                  totleMaterial.text = mCompouseMaterial.Amount.ToString();
                  total = mCompouseMaterial.Amount;
                }
                else
                {
                  totleMaterial.text = "0";
                  total = 0;
                }
                #endregion
                if (enchant.EnchantValue[0] > 0)
                {
                  enchanting_Hp.text = "+" + enchant.EnchantValue[0].ToString();
                  enchanting_Hp.color = Color.green;
                }
                else
                {
                  enchanting_Hp.text = enchant.EnchantValue[0].ToString();
                  enchanting_Hp.color = Color.red;
                }

                if (enchant.EnchantValue[1] > 0)
                {
                  enchanting_Sp.text = "+" + enchant.EnchantValue[1].ToString();
                  enchanting_Sp.color = Color.green;
                }
                else
                {
                  enchanting_Sp.text = enchant.EnchantValue[1].ToString();
                  enchanting_Sp.color = Color.red;
                }

                if (enchant.EnchantValue[2] > 0)
                {
                  enchanting_Str.text = "+" + enchant.EnchantValue[2].ToString();
                  enchanting_Str.color = Color.green;
                }
                else
                {
                  enchanting_Str.text = enchant.EnchantValue[2].ToString();
                  enchanting_Str.color = Color.red;
                }

                if (enchant.EnchantValue[3] > 0)
                {
                  enchanting_Int.text = "+" + enchant.EnchantValue[3].ToString();
                  enchanting_Int.color = Color.green;
                }
                else
                {
                  enchanting_Int.text = enchant.EnchantValue[3].ToString();
                  enchanting_Int.color = Color.red;
                }

                IsEnchanting = false;
              }
              else
              {
                UIMessageBoxInfo info = new UIMessageBoxInfo();

                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5000081);
                info.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(info,
                  gameObject.GetComponent<UIPanel>(),
                  (System.Action)null);
                IsEnchanting = false;
              }


            });
        }
      }
    }
  }
  /// <summary>
  /// Single handler for every SetupBtn button; UIButton.current tells which one was clicked. Clicks
  /// pass only while SelfData.IsClickBtn is false; the old tip is removed before dispatch.
  /// </summary>
  void OnBtnClicked()
  {
    GameObject Btn = UIButton.current.gameObject;
    if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
    {
      Game.GameApp.Instance.SelfData.IsClickBtn = true;
      Main.Instance.BtnClickCD();
      DestoryTipImmediately();

      if (Btn == silverBtn)
      {
        // Silver always shows the ten-fold button and lays out the enchant and reserve buttons
        // next to it.
        isSilver = true;
        enchantingBtn.transform.localPosition = new Vector3(0f, -252f, 0f);
        reserveBtn.transform.localPosition = new Vector3(200f, -252f, 0f);
        enchanting_10Btn.SetActive(true);
        SetupBtn(enchanting_10Btn, "enchanting_10Btn");
        CheckSprite();
      }
      else if (Btn == goldBtn)
      {
        // Choosing gold hides the ten-fold button below the VIP level set by
        // EquipEnhance10timesOpen.
        isSilver = false;

        // When shown, the ten-fold button is rewired and the other two buttons are laid out; when
        // hidden, they keep their current positions.
        if (Game.GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.EquipEnhance10timesOpen)
        {
          enchantingBtn.transform.localPosition = new Vector3(0f, -252f, 0f);
          reserveBtn.transform.localPosition = new Vector3(200f, -252f, 0f);
          enchanting_10Btn.SetActive(true);
          SetupBtn(enchanting_10Btn, "enchanting_10Btn");
        }
        else
        {
          enchanting_10Btn.SetActive(false);
        }
        CheckSprite();
      }
      else if (Btn == enchantingBtn)
      {
        // IsEnchanting is set before any box or request, so further enchant clicks are ignored
        // until a path clears it.
        if (isSilver)
        {
          if (IsEnchanting == false)
          {
            IsEnchanting = true;

            // When a roll is pending and the preference is 0, a confirmation box runs
            // SilverEnhance on OK. IsEnchanting is cleared right away and the click returns
            // without enchanting.
            if (!IsResever)
            {
              if (IsEnchanting)
              {
                if (IsReseverID == 0)
                {
                  UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
                    CommonData.Instance.TranslatedString(5000031),
                    MainUIGeneral.FormatString(5063121),
                    CommonData.Instance.TranslatedString(5063122),
                    CommonData.Instance.TranslatedString(5000014),
                    SilverEnhance,
                    CommonData.Instance.TranslatedString(5000023),
                    delegate
                    {
                      IsCheck = false;
                    }, gameObject, "ReseverID");
                  IsCheck = false;
                  IsEnchanting = false;
                  return;
                }
              }
            }
            // Reached when no roll is pending or the preference is 1, so the enchant starts
            // without a box.
            SilverEnhance();
          }
        }
        else
        {
          // The gold branch follows the same steps with GoldEnhance.
          if (IsEnchanting == false)
          {
            IsEnchanting = true;
            if (!IsResever)
            {
              if (IsEnchanting)
              {
                if (IsReseverID == 0)
                {
                  UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
                    CommonData.Instance.TranslatedString(5000031),
                    MainUIGeneral.FormatString(5063121),
                    CommonData.Instance.TranslatedString(5063122),
                    CommonData.Instance.TranslatedString(5000014),
                    GoldEnhance,
                    CommonData.Instance.TranslatedString(5000023),
                    delegate
                    {
                      IsCheck = false;
                    }, gameObject, "ReseverID");
                  IsCheck = false;
                  IsEnchanting = false;
                  return;
                }
              }
            }
            GoldEnhance();
          }
        }
      }
      //十次强化
      else if (Btn == enchanting_10Btn)
      {
        // The ten-fold click uses the same confirmation logic, with SilverEnhance_10 or
        // GoldEnhance_10 as the action.
        if (isSilver)
        {
          if (IsEnchanting == false)
          {
            IsEnchanting = true;

            if (!IsResever)
            {
              if (IsEnchanting)
              {
                if (IsReseverID == 0)
                {
                  UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
                    CommonData.Instance.TranslatedString(5000031),
                    MainUIGeneral.FormatString(5063121),
                    CommonData.Instance.TranslatedString(5063122),
                    CommonData.Instance.TranslatedString(5000014),
                    SilverEnhance_10,
                    CommonData.Instance.TranslatedString(5000023),
                    delegate
                    {
                      IsCheck = false;
                    }, gameObject, "ReseverID");
                  IsCheck = false;
                  IsEnchanting = false;
                  return;
                }
              }
            }
            SilverEnhance_10();
          }
        }
        else
        {
          if (IsEnchanting == false)
          {
            IsEnchanting = true;

            if (!IsResever)
            {
              if (IsEnchanting)
              {
                if (IsReseverID == 0)
                {
                  UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
                    CommonData.Instance.TranslatedString(5000031),
                    MainUIGeneral.FormatString(5063121),
                    CommonData.Instance.TranslatedString(5063122),
                    CommonData.Instance.TranslatedString(5000014),
                    GoldEnhance_10,
                    CommonData.Instance.TranslatedString(5000023),
                    delegate
                    {
                      IsCheck = false;
                    }, gameObject, "ReseverID");
                  IsCheck = false;
                  IsEnchanting = false;
                  return;
                }
              }
            }
            GoldEnhance_10();
          }
        }
      }
      else if (Btn == reserveBtn)
      {
        // Nothing is pending, so there is nothing to reply to; the button is also disabled in this
        // state.
        if (IsResever)
        {
          return;
        }
        else
        {
          // Sends the reply for DataCard with true. On success the roll is settled, the card is
          // reloaded by ID, the progress is redrawn with the clamp, and the power change is shown.
          Game.GameApp.Instance.MsgHandler.EnchantEquipReply(
    DataCard.ID,
    true,
    (ok, msg) =>
    {
      // Like the enchant callbacks, this advances the course step before checking ok.
      CourseManager.Instance.NextStepForSendMessage();
      if (ok)
      {
        IsResever = true;

        ChangeBtnSprite();
        //刷新本界面数据
        DataCard = MainUIGeneral.GetCardbyID(DataCard.ID);
        // Same clamp as in ShowEnchantingWindow, applied to the reloaded card.
        int[] value = new int[4];
        //Enhanced need new int[4]
        if (DataCard.EquipEnchantValue[0] <= 0)
        {
          addition_Hp.text =
      string.Format(MainUIGeneral.FormatString(5063115),
                    0, CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax);
        }
        else
        {
          if (DataCard.EquipEnchantValue[0] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax)
          {
            value[0] = CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax;
          }
          else
          {
            value[0] = DataCard.EquipEnchantValue[0];
          }
          addition_Hp.text =
            string.Format(MainUIGeneral.FormatString(5063115), value[0],
            CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_HpMax);
        }

        if (DataCard.EquipEnchantValue[1] <= 0)
        {
          addition_Sp.text =
      string.Format(MainUIGeneral.FormatString(5063115),
                    0, CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax);
        }
        else
        {
          if (DataCard.EquipEnchantValue[1] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax)
          {
            value[1] = CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax;
          }
          else
          {
            value[1] = DataCard.EquipEnchantValue[1];
          }
          addition_Sp.text =
            string.Format(MainUIGeneral.FormatString(5063115), value[1],
            CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_SpMax);
        }

        if (DataCard.EquipEnchantValue[2] <= 0)
        {
          addition_Str.text =
      string.Format(MainUIGeneral.FormatString(5063115),
                    0, CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax);
        }
        else
        {

          if (DataCard.EquipEnchantValue[2] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax)
          {
            value[2] = CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax;
          }
          else
          {
            value[2] = DataCard.EquipEnchantValue[2];
          }
          addition_Str.text =
            string.Format(MainUIGeneral.FormatString(5063115), value[2],
            CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_StrMax);
        }

        if (DataCard.EquipEnchantValue[3] <= 0)
        {
          addition_Int.text =
      string.Format(MainUIGeneral.FormatString(5063115),
                    0, CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax);
        }
        else
        {
          if (DataCard.EquipEnchantValue[3] >= CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax)
          {
            value[3] = CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax;
          }
          else
          {
            value[3] = DataCard.EquipEnchantValue[3];
          }
          addition_Int.text =
            string.Format(MainUIGeneral.FormatString(5063115), value[3],
            CommonData.Instance.EquipEnhanceTable.Data[DataCard.Info.m_Enchanting].m_IntMax);
        }
        DataCard.EquipEnchantValue = value;

        // New power is computed the same way as the baseline. Example: PrePowerValue 1200 and new
        // total 1260 give the tip a gain of 60 from 1200; the baseline becomes 1260, so the next
        // reply reports only its own change.
        int TotalPowerValue = FightingFormula.GetCardPower(Game.GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID], new System.Collections.Generic.List<Game.Card>() { Game.GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID] }, Game.GameApp.Instance.SelfData.MilitarySaintLevel, true).TotalPower;
        AddPowerTip.Show(this.gameObject, Game.GameApp.Instance.SelfData.CardAlbum[DataCard.OwnerID].Info.ShortName,
          TotalPowerValue - PrePowerValue, PrePowerValue);
        PrePowerValue = TotalPowerValue;

        //刷新底部数据
        enchanting_Hp.color = Color.green;
        enchanting_Sp.color = Color.green;
        enchanting_Str.color = Color.green;
        enchanting_Int.color = Color.green;

        // The roll has been applied, so the roll labels go back to "+0".
        enchanting_Hp.text = "+0";
        enchanting_Sp.text = "+0";
        enchanting_Str.text = "+0";
        enchanting_Int.text = "+0";
      }
    });
        }
      }
    }
  }
  /// <summary>
  /// Sets the reserve button's state from IsResever. True: button disabled, normalSprite swapped,
  /// grey label effect (90/90/90 of 255), collider and buttonSfx off. False: the reverse, with a
  /// green effect colour (0/90/34 of 255).
  /// </summary>
  void ChangeBtnSprite()
  {
    if (IsResever)
    {
      UIButton btn = reserveBtn.GetComponent<UIButton>();
      btn.isEnabled = false;
      btn.normalSprite = "kf_n1_p015_3";
      reserverLabel.effectColor = new Color(90f / 255f, 90f / 255f, 90f / 255f);
      // The collider is switched too, so a disabled button also stops receiving clicks.
      btn.gameObject.GetComponent<BoxCollider>().enabled = false;
      buttonSfx.SetActive(false);
    }
    else
    {
      UIButton btn = reserveBtn.GetComponent<UIButton>();
      btn.isEnabled = true;
      btn.normalSprite = "kf_n1_p013";
      reserverLabel.effectColor = new Color(0f / 255f, 90f / 255f, 34f / 255f);
      btn.gameObject.GetComponent<BoxCollider>().enabled = true;
      buttonSfx.SetActive(true);
    }
  }
  /// <summary>
  /// Hides the strengthen page and pushes the coin store page; GoldEnhance calls it after its
  /// 15-frame delay.
  /// </summary>
  void CoinBuy()
  {
    strengthenPage.FakeHiding();
    Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
  }
  /// <summary>
  /// Hands CheckSilver to topFrame.BuyMoneyMessage as its callback, so the silver price colour can
  /// be updated after buying.
  /// </summary>
  public void EnterStoreBuyMoneyPage()
  {
    Main.Instance.topFrame.BuyMoneyMessage(new EventDelegate.Callback(CheckSilver));
  }
#region set up

  /// <summary>
  /// Shows card in the card instance: normal state, rank sort, no lock or amount marker, surpass
  /// point off. It also sets the global Main.Instance.isLongPress to true.
  /// </summary>
  void SetCardButton(CardButton cmpCardButton, Game.Card card)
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

#endregion
  /// <summary>
  /// Recolours the silver price for the current balance. Only the affordable case clears
  /// IsEnchanting; when silver is short, the flag is left as it is.
  /// </summary>
  public void CheckSilver()
  {
    if (Game.GameApp.Instance.SelfData.SilverCoin < CommonData.Instance.GameSettings.EquipEnhanceMoney(useSilver)[1])
    {
      silverPrice.color = Color.red;
    }
    else
    {
      silverPrice.color = Color.white;
      IsEnchanting = false;
    }
  }
  /// <summary>
  /// Gold version of CheckSilver: red price when GoldCoin is below one price; otherwise white, and
  /// IsEnchanting is cleared.
  /// </summary>
  public void CheckGold()
  {
    if (Game.GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.GameSettings.EquipEnhanceMoney(useGold)[1])
    {
      goldPrice.color = Color.red;
    }
    else
    {
      goldPrice.color = Color.white;
      IsEnchanting = false;
    }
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
