/*
 * Drives one skill row of a card's skill list: its lock state, level text, upgrade price, material
 * requirements and the level-up action. Slots below 5 take their skill ID and level cap from the
 * card's own arrays, while slots from 5 up read the star skill table and a star-dependent cap;
 * SkillID, SkillLevelMax and StarSkillMax hide that split. Start sets the initial locked, maxed or
 * level-gated look, so skillcard, skillOrder and skillUp must be assigned before it runs. Clicking
 * the up button checks silver and materials, raises skillUp, charges the level just left and
 * redraws the row.
 */
using UnityEngine;
using Game;

public class SkillItems : MonoBehaviour
{
    public UILabel skillName;
    public UILabel skillLevel;
    public UILabel skillInfo;
    public UILabel price;
    public UILabel lockLabel;
    public UILabel lockLabel2;
    public UILabel lockLabel3;
    public UILabel Mat1Amount;
    public UILabel Mat2Amount;
    public UISprite nullSkill;
    public GameObject upBtn;
    public GameObject nullPrice;

    /// <summary>
    /// Card whose skill this row shows; Start and the SkillID and level-cap properties read it, so
    /// it must be set before Start.
    /// </summary>
    public Card skillcard;
    /// <summary>
    /// Current level of this slot. Each successful level-up raises it by one, and from 0 the first
    /// click only brings it to level 1 without charging anything.
    /// </summary>
    public int skillUp;
    /// <summary>
    /// Counts level-ups made through this row; only incremented on a successful click.
    /// </summary>
    public int MessageSkill;
    /// <summary>
    /// Slot index: below 5 uses the card's own skill arrays, 5 and above uses star skills.
    /// </summary>
    public int skillOrder;
    public UIPanel PagePanel;
    public UITexture[] MatTexture;
    public UIButton[] SkillMatBtn;

    /// <summary>
    /// Alpha curve for the floating tip label spawned on each level-up.
    /// </summary>
    public AnimationCurve AbilityCurve = new AnimationCurve();

    public UITexture SkillIcon;

    public UISprite Quality;

    public GameObject Block;

    public GameObject sfxPoint;

    public UILabel SkillType;

    //临时记录技能的naemID
    int[] lockLabelID = new int[] { 5040037, 5040038, 5040039, 5040040 };//"合成2级开启", "合成4级开启", "合成6级开启", "合成8级开启"

    public delegate void SkillUpDelegate();
    public SkillUpDelegate OnEnterStore;
    public UICardInfoPage UIcardInfo;
    public CardInfoPage cardInfo;
    /// <summary>
    /// Set through SetCardInfoReference; given the spent materials after a level-up and used as the
    /// page to return to from the material guide.
    /// </summary>
    private CardInfoPage cardInfoPage;
    private UIWakeUpPage wakeupPage;

    public System.Action OnCheckBuyOK;
    public System.Action OnCheckBuyCallBack;

    /// <summary>
    /// Copy of skillUp stored after each successful level-up.
    /// </summary>
    private int SkillLevel;

    /// <summary>
    /// Each if/else chain stops at the first matching state, so a locked slot is never also shown
    /// as maxed or level-gated.
    /// </summary>
    void Start()
    {
        SetupBtn(upBtn, "skillup");

        if (skillOrder < 5)
        {
            //技能1~3逻辑: 技能解锁等级 = 技能格子 * 2, 技能等级为0永久锁定
            //技能4~5逻辑: 根据星级处理技能状态, 没有解锁就永久解锁
            //具体信息请查看CommonData.Instance.GameSettings.StarSkillLvLimit[0-5]

            if(skillOrder > 0)
            {
                // Slots 1 to 4 take their lock text from lockLabelID at skillOrder - 1; slot 0
                // keeps the label's existing text.
                lockLabel.text = CommonData.Instance.TranslatedString(lockLabelID[skillOrder - 1]);
            }

            // A configured level of 0 or less means the slot has no skill: the row is greyed and
            // every upgrade control hidden.
            if (skillcard.Info.m_SkillLvs[skillOrder] <= 0)
            {
                skillLevel.enabled = false;
                nullPrice.SetActive(false);
                upBtn.SetActive(false);
                lockLabel.enabled = true;
                skillName.color = new Color(0.59f, 0.59f, 0.59f) ;
                skillInfo.color = new Color(0.59f, 0.59f, 0.59f);
            }
            else if (skillUp >= SkillLevelMax)
            {
                upBtn.SetActive(false);
                nullPrice.SetActive(false);
                // For these slots the cap is the card's configured level; when maxed with quality
                // below 34 the hint names the translation ID one past the card's current
                // quality-name ID.
                if (skillcard.Info.QualityValue < 34)
                {
                    //"到达{0}阶后可继续升级", GameSettings.Instance.QualityName()
                    lockLabel2.text = CommonData.Instance.TranslatedString(5040135).Replace("<$t>", CommonData.Instance.TranslatedString(QualityNameUIDGenerater(skillcard) + 1));
                    lockLabel2.enabled = true;
                }
            }
            else if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.SkillOpenLevel)
            {
                // A player level below the game's skill-open level hides the upgrade controls and
                // puts that level into the hint.
                upBtn.SetActive(false);
                nullPrice.SetActive(false);
                lockLabel3.text = CommonData.Instance.TranslatedString(5040134).Replace("<$t>", CommonData.Instance.GameSettings.SkillOpenLevel.ToString());
                lockLabel3.enabled = true;
            }
        }
        else
        {
            //技能1~3逻辑: 技能解锁等级 = 技能格子 * 2
            //技能4~5逻辑: 根据星级处理技能状态, 没有解锁就永久解锁
            //具体信息请查看CommonData.Instance.GameSettings.StarSkillLvLimit[0-5]
            if (skillcard.Star <= skillOrder)
            {
                // Star slots stay locked while the card's star count is at most the slot index,
                // e.g. slot 6 unlocks only at 7 stars.
                skillLevel.enabled = false;
                nullPrice.SetActive(false);
                upBtn.SetActive(false);
                lockLabel.enabled = true;
                skillName.color = new Color(0.59f, 0.59f, 0.59f);
                skillInfo.color = new Color(0.59f, 0.59f, 0.59f);

                if (skillOrder < 5)
                {
                    //"{0}星开启"
                    lockLabel.text = CommonData.Instance.TranslatedString(5040138).Replace("<$t>", (skillOrder).ToString());
                }
                else
                {
                    // Only slots 5 to 9 have a lock text here; any higher slot keeps the label's
                    // existing text.
                    switch (skillOrder)
                    {
                        case 5: lockLabel.text = CommonData.Instance.TranslatedString(5020053); break;
                        case 6: lockLabel.text = CommonData.Instance.TranslatedString(5020054); break;
                        case 7: lockLabel.text = CommonData.Instance.TranslatedString(5020055); break;
                        case 8: lockLabel.text = CommonData.Instance.TranslatedString(5020056); break;
                        case 9: lockLabel.text = CommonData.Instance.TranslatedString(5020057); break;
                    }
                }
            }
            else if (skillUp >= StarSkillMax)
            {
                upBtn.SetActive(false);
                nullPrice.SetActive(false);
                // The next-star hint needs a star count below the player's wake-up star limit and
                // skillUp below 90; e.g. at 3 stars it names 4.
                if (skillcard.Star < GameApp.Instance.SelfData.WakeupStarLimit && skillUp < 90)
                {
                    //"{0}星可继续升级"
                    lockLabel2.text = string.Format(MainUIGeneral.FormatString(5020070), (skillcard.Star + 1).ToString());
                    lockLabel2.enabled = true;
                }
            }
            else if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.SkillOpenLevel)
            {
                upBtn.SetActive(false);
                nullPrice.SetActive(false);
                lockLabel3.text = CommonData.Instance.TranslatedString(5040134).Replace("<$t>", CommonData.Instance.GameSettings.SkillOpenLevel.ToString());
                lockLabel3.enabled = true;
            }
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Registers the button as a course step of the card info page and routes its click to
    /// OnBtnClicked on this object.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddCourseButton(button, "cardinfopage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
    }

    //搓揉技能等级信息所关联的界面
    public void SetCardInfoReference(CardInfoPage page, UIWakeUpPage wPage = null)
    { cardInfoPage = page; wakeupPage = wPage; }

    /// <summary>
    /// The course step advances first, whichever button sent the click.
    /// </summary>
    void OnBtnClicked(GameObject src)
    {
        CourseManager.Instance.NextStepForSendMessage();
        if (src == upBtn)
        {
            // At level 0 no cost or material check runs and no sound plays; the row just moves to
            // level 1.
            if (skillUp > 0)
            {
                // Costs belong to the current level, the one being left.
                Game.SkillLvInfo lvinfo = CommonData.Instance.SkillLvTable.GetLvInfo(SkillID, skillUp);

                // check material
                if (lvinfo.m_LvUpExp > PlayerData.Instance.SilverCoin)
                {
                    // Not enough silver stops here with the buy-money prompt, before materials are
                    // checked.
                    Main.Instance.topFrame.BuyMoneyMessage(cardInfo.ResetLabel);
                    return;
                }
                else
                {
                    bool HaveMat1 = false;
                    bool HaveMat2 = false;
                    int MatPosition = 0;
                    Card card = null;
                    Card card2 = null;

                    // An ID or amount of 0 means the level needs no such material. The search
                    // stops at the first album card with the matching InfoID, so a shortfall there
                    // counts as missing, and no match at all also counts as missing.
                    if (lvinfo.m_Mat1ID != 0 && lvinfo.m_Mat1Amount != 0)
                    {
                        foreach (Card c in GameApp.Instance.SelfData.CardAlbum.Values)
                        {
                            if (c.InfoID == lvinfo.m_Mat1ID)
                            {
                                card = c;
                                if (c.Amount >= lvinfo.m_Mat1Amount)
                                {
                                    HaveMat1 = true;
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        HaveMat1 = true;
                    }
                    if (lvinfo.m_Mat2ID != 0 && lvinfo.m_Mat2Amount != 0)
                    {
                        foreach (Card c in GameApp.Instance.SelfData.CardAlbum.Values)
                        {
                            card2 = c;
                            if (c.InfoID == lvinfo.m_Mat2ID)
                            {
                                if (c.Amount >= lvinfo.m_Mat2Amount)
                                {
                                    HaveMat2 = true;
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        HaveMat2 = true;
                    }
                    // Only one missing material is named, material 1 taking priority over material
                    // 2.
                    if (!HaveMat1 || !HaveMat2)
                    {
                        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
                        string name = string.Empty;
                        if (!HaveMat1)
                        {
                            name = MainUIGeneral.GenerateDefaultCard(lvinfo.m_Mat1ID, false).Info.Name;
                        }
                        else
                        {
                            name = MainUIGeneral.GenerateDefaultCard(lvinfo.m_Mat2ID, false).Info.Name;
                        }
                        UIMessageBoxInfo info = new UIMessageBoxInfo();
                        info.title = CommonData.Instance.TranslatedString(5002111);                                //"提示"
                        info.infomation = CommonData.Instance.TranslatedString(5040136).Replace("<$t>", name);   //"缺少{0}，请点击成长-兑换取得"
                        info.okString = CommonData.Instance.TranslatedString(5040137);   
                        info.cancelBtnstring = CommonData.Instance.TranslatedString(5002114);   
                        UIMessageBox.Show(info, PagePanel,
                        () => { CDaemon.DelayCall(0.3f, () => {

                            int ID = 0;
                            if (!HaveMat1)
                            {
                                ID = lvinfo.m_Mat1ID;
                            }
                            else
                            {
                                ID = lvinfo.m_Mat2ID;
                            }
                            Card dropCard = MainUIGeneral.GenerateDefaultCard(ID, false);
                            GameObject go = NGUITools.AddChild(PagePanel.gameObject, Resources.Load("UILocal/Prefabs/MaterialGuide") as GameObject);
                            go.transform.localPosition = new Vector3(0f, 0f, -520f);
                            go.GetComponent<MaterialGuide>().SetDropSource(dropCard);
                            go.GetComponent<MaterialGuide>().SetPageManager(Main.Instance.PageManager);
                            go.GetComponent<MaterialGuide>().PopPagePrefabs = cardInfoPage.gameObject;
                            cardInfoPage.MessageSkillUp();
                        }); },
                        null
                        );
                        return;
                    }
                }
                GameAudioManager.PlaySound("Sound/UI/UI_up_effect");
            }
            // Raised before validation so the cap check compares the new level; going past
            // SkillLevelMax shows a message and undoes the raise.
            skillUp++;
            if (skillUp > SkillLevelMax)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = MainUIGeneral.FormatString(5001401);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, (System.Action)null);
                skillUp--;
            }
            else
            {
                MessageSkill++;
                // Charges the level just left: going from 3 to 4 subtracts level 3's m_LvUpExp,
                // the amount checked above, and passes that level's material IDs and amounts to
                // whichever pages are set.
                if (skillUp - 1 > 0)
                {
                    Game.SkillLvInfo lvinfo = CommonData.Instance.SkillLvTable.GetLvInfo(SkillID, skillUp - 1);
                    PlayerData.Instance.SilverCoin -= lvinfo.m_LvUpExp;
                    Main.Instance.topFrame.Refresh();
                    if (cardInfoPage != null)
                        cardInfoPage.RefreshMatsAmount(lvinfo.m_Mat1ID, lvinfo.m_Mat1Amount, lvinfo.m_Mat2ID, lvinfo.m_Mat2Amount);
                    if (wakeupPage != null)
                        wakeupPage.RefreshMatsAmount(lvinfo.m_Mat1ID, lvinfo.m_Mat1Amount, lvinfo.m_Mat2ID, lvinfo.m_Mat2Amount);
                }
                // The labels then show the new level's data; its m_LvUpExp is the price of the
                // next level-up and turns red when silver can't cover it.
                Game.SkillLvInfo info2 = CommonData.Instance.SkillLvTable.GetLvInfo(SkillID, skillUp);
                skillName.text = CommonData.Instance.TranslatedString(info2.m_NameID);
                skillLevel.text = CommonData.Instance.TranslatedString(5000322) + " " + skillUp + " / " + SkillLevelMax;
                skillInfo.text = CommonData.Instance.TranslatedSkillTip(info2);
                price.text = info2.m_LvUpExp.ToString();
                if (info2.m_LvUpExp > PlayerData.Instance.SilverCoin)
                {
                    price.color = Color.red;
                }
                else
                {
                    price.color = Color.white;
                }
                ABAssetModel model = new ABAssetModel();
                // Material slots are filled from the new level's data; a zero second amount hides
                // the second slot's parent, while a zero first amount leaves the first slot as it
                // was.
                if (info2.m_Mat1Amount != 0)
                {
                    Mat1Amount.text = info2.m_Mat1Amount.ToString();
                    MatTexture[0].mainTexture = model.GetAsset("Texture/Icon/" + CommonData.Instance.CardAppearanceTable.Data[info2.m_Mat1ID].HeadIcon) as Texture;
                    SkillMatBtn[0].gameObject.SetActive(true);
                }
                if (info2.m_Mat2Amount != 0)
                {
                    Mat2Amount.text = info2.m_Mat2Amount.ToString();
                    MatTexture[1].mainTexture = model.GetAsset("Texture/Icon/" + CommonData.Instance.CardAppearanceTable.Data[info2.m_Mat2ID].HeadIcon) as Texture;
                    SkillMatBtn[1].gameObject.SetActive(true);
                }
                else
                {
                    Mat2Amount.transform.parent.gameObject.SetActive(false);
                }
                // Repeats the maxed check from Start, since this level-up may have reached the
                // cap.
                if (skillOrder < 5)
                {
                    if (skillUp >= SkillLevelMax)
                    {
                        upBtn.SetActive(false);
                        nullPrice.SetActive(false);
                        if (skillcard.Info.QualityValue < 34)
                        {
                            lockLabel2.text = CommonData.Instance.TranslatedString(5040135).Replace("<$t>", CommonData.Instance.TranslatedString(QualityNameUIDGenerater(skillcard) + 1));
                            lockLabel2.enabled = true;
                        }
                    }
                }
                else
                {
                    if (skillUp >= StarSkillMax)
                    {
                        upBtn.SetActive(false);
                        nullPrice.SetActive(false);
                        if (skillcard.Star < GameApp.Instance.SelfData.WakeupStarLimit && skillUp < 90)
                        {
                            lockLabel2.text = string.Format(MainUIGeneral.FormatString(5020070), (skillcard.Star + 1).ToString());
                            lockLabel2.enabled = true;
                        }
                    }
                }

                JumpSkillUpInfo(skillcard, info2);
                SkillLevel = skillUp;
            }
        }
    }
    private int QualityNameUIDGenerater(Card card)
    {
        // Returns a translation ID; Start and OnBtnClicked add 1 to it for the next-quality hint.
        return GameSettings.Instance.QualityName(card.Info.QualityValue);
    }
    /// <summary>
    /// Floats the new level's second tip text up 80 units over 1 s while fading it out over 0.55 s
    /// with AbilityCurve, and plays the level-up effect under sfxPoint.
    /// </summary>
    private void JumpSkillUpInfo(Card card, SkillLvInfo info)
    {
        GameObject goLabel = NGUITools.AddChild(gameObject.transform.gameObject, Resources.Load("UILocal/Prefabs/AbilityLabel") as GameObject);
        goLabel.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(info.m_TipID2);
        goLabel.transform.localScale = new Vector3(1f, 1f, 1f);
        goLabel.transform.localPosition = new Vector3(-30f, 0f, -20f);
        TweenPosition.Begin(goLabel, 1f, new Vector3(-30f, 80f, -20f));
        TweenPosition tweenScript = goLabel.GetComponent<TweenPosition>();
        TweenAlpha.Begin(goLabel, 0.55f, 0f);
        TweenAlpha alphaTweenScript = goLabel.GetComponent<TweenAlpha>();
        alphaTweenScript.animationCurve = AbilityCurve;
        // The coroutine removes the label after 0.55 s, when the fade ends and before the move
        // finishes.
        StartCoroutine(OnFinished(goLabel));

        // sfx
        GameObject goSkillLvUpSfx = NGUITools.AddChild(sfxPoint, Resources.Load("UILocal/SFX/LvUp") as GameObject);
        // Moves the root, its first child and that child's first child to the Default layer, so
        // the effect prefab must have at least that depth.
        goSkillLvUpSfx.layer = LayerMask.NameToLayer("Default");
        goSkillLvUpSfx.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default");
        goSkillLvUpSfx.transform.GetChild(0).GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default");
        // The effect object is destroyed 1 s after it is spawned.
        CDaemon.DelayCall(1f, () => { UnityEngine.Object.Destroy(goSkillLvUpSfx); });
    }
    private System.Collections.IEnumerator OnFinished(GameObject src)
    {
        // Matches the fade duration set in JumpSkillUpInfo.
        yield return new WaitForSeconds(0.55f);
        UnityEngine.Object.Destroy(src);
    }
    /// <summary>
    /// Invokes OnEnterStore only when a handler has been assigned.
    /// </summary>
    private void EnterBuyMoneyPage()
    {
        if (OnEnterStore != null)
        {
            OnEnterStore();
        }
    }

    /// <summary>
    /// Brings skillUp to at least 1 and shows that level's cost as the price.
    /// </summary>
    public void OnReset()
    {
        if (skillUp <= 0)
            skillUp = 1;
        Game.SkillLvInfo info = CommonData.Instance.SkillLvTable.GetLvInfo(SkillID, skillUp);
        price.text = info.m_LvUpExp.ToString();
        // The price colour changes only for unlocked slots: a configured level above 0 for card
        // slots, a non-zero star skill ID for star slots.
        if (skillOrder < 5)
        {
            if (skillcard.Info.m_SkillLvs[skillOrder] > 0)
            {
                if (info.m_LvUpExp > PlayerData.Instance.SilverCoin)
                {
                    price.color = Color.red;
                }
                else
                {
                    price.color = Color.white;
                }
            }
        }
        else
        {
            if (CommonData.Instance.StarSkillTable.Data[skillcard.InfoID / 100 * 100].GetStarSkill[skillOrder] != 0)
            {
                if (info.m_LvUpExp > PlayerData.Instance.SilverCoin)
                {
                    price.color = Color.red;
                }
                else
                {
                    price.color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// Cap for star slots, from the limit list for the card's current star count indexed by
    /// skillOrder - 5, so it applies only to slots 5 and up; e.g. slot 6 reads index 1.
    /// </summary>
    int StarSkillMax
    {
        get
        {
            return CommonData.Instance.GameSettings.StarSkillLvLimit(skillcard.Star)[skillOrder - 5];
        }
    }

    int SkillID
    {
        get
        {
            // Star skills are keyed by InfoID with its last two digits cleared by integer
            // division, e.g. 123456 becomes 123400.
            return (skillOrder < 5 ? skillcard.Info.m_SkillIDs[skillOrder] : CommonData.Instance.StarSkillTable.Data[skillcard.InfoID / 100 * 100].GetStarSkill[skillOrder]);
        }
    }

    int SkillLevelMax
    {
        get
        {
            // For card slots the configured level itself is the cap.
            return (skillOrder < 5 ? skillcard.Info.m_SkillLvs[skillOrder] : StarSkillMax);
        }
    }
}
