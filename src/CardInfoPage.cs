using UnityEngine;
using System.Collections.Generic;
using Game;

/// <summary>
/// The card detail view that UICardInfoPage loads (UILocal/Prefabs/CardInfoPageGeneral_1): the
/// card's 3D model, its name, level, power and properties, its skills and equipment, arrows to
/// step through a card list, and the buttons that hand the card to the upgrade pages through
/// the On*Click delegates. Back leaves through OnBackFunction.
/// </summary>
public class CardInfoPage : UIPageControl
{
    public delegate void CardInfoDelegate(Card card);

    #region Interface Variables
    public GameObject viewPos;
    public GameObject rankLabel;
    public GameObject infoWindow;
    public GameObject Buttons;
    public GameObject Equipments;
    public GameObject SkillsEnemy;
    public GameObject SkillsAtlas;
    public GameObject ExpButton;
    public GameObject SurpassButton;
    public GameObject RankUpButton, RankUpInfoButton, WakeUpButton, SkillButton, backBtn;
    public List<GameObject> Arrows = new List<GameObject>();
    public GameObject cardBtnPos, cardBtnPref;
    public UILabel nameLabel, levelLabel, powerLabel;
    public List<UILabel> propertyLabels = new List<UILabel>();
    public List<UILabel> plusValueLabels = new List<UILabel>();
    public List<GameObject> weaponSlots = new List<GameObject>();
    public List<GameObject> sealSlots = new List<GameObject>();
    public UIGrid skillGrid;
    public GameObject skillItemPref;
    public GameObject soulChangeWindow;
    /// <summary>
    /// Owned count labels of the skill materials, one per entry of SkillMatInfoID.
    /// </summary>
    public int[] SkillMatInfoID = new int[0];
    public List<UILabel> SkillMatAmount = new List<UILabel>();
    #endregion

    #region Delegates
    public UIPageEventHandler OnBackFunction;
    public CardInfoDelegate OnRankUpBtnClick;
    public CardInfoDelegate OnFeedClick;
    public CardInfoDelegate OnRankUpClick;
    public CardInfoDelegate OnSurpassClick;
    public CardInfoDelegate OnWakeUpClick;
    public CardInfoDelegate OnSkillClick;
    #endregion

    /// <summary>
    /// The UICardInfoPage that shows this view.
    /// </summary>
    public UICardInfoPage cardInfoPage;
    /// <summary>
    /// Name of the page below the card info page.
    /// </summary>
    public string pushName;
    public bool IsEnableCardEvent = true;
    public bool IsEnableRankUpInfo = true;

    private Card _card;
    private List<Card> _cardList;
    private GameObject _model;
    private bool _modelShown = true;
    private List<GameObject> _skillItems = new List<GameObject>();
    private CardButton _cardButton;

    #region Show
    public void ShowCardInfoPage(Card card)
    {
        _card = card;
        SetupButtons();
        RefreshCardInfo(true);
        EnableIdolInfoCamera(true);
    }

    /// <summary>
    /// Shows another card in the same view; the model is loaded again when reloadModel is set.
    /// </summary>
    public void ChangeCardInfoPage(Card card, bool reloadModel)
    {
        _card = card;
        RefreshCardInfo(reloadModel);
    }

    /// <summary>
    /// Takes the card over without redrawing; UICardInfoPage redraws it next. The card stands in
    /// for its copy in the arrows' list (a rank up or surpass puts a new copy in the album).
    /// </summary>
    public void RenewCardInfo(Card card)
    {
        _card = card;
        int index = _cardList == null ? -1 : _cardList.FindIndex(c => c.ID == card.ID);
        if (index >= 0)
        {
            _cardList[index] = card;
        }
    }

    /// <summary>
    /// Redraws the labels, the rank and the card button; the model too when reloadModel is set.
    /// </summary>
    public void RefreshCardInfo(bool reloadModel)
    {
        if (_card == null)
        {
            return;
        }
        SetText(nameLabel, _card.Info.Name);
        SetText(levelLabel, string.Format("{0}/{1}", _card.Level, _card.MaxLV));
        SetText(powerLabel, FightingFormula.CardPower(_card, GameApp.Instance.SelfData.MilitarySaintLevel).ToString());
        if (rankLabel != null && rankLabel.GetComponent<RankBar>() != null)
        {
            rankLabel.GetComponent<RankBar>().ShowNewRankBar(_card.Star, GameApp.Instance.SelfData.WakeupStarLimit, 20);
        }
        if (_cardButton != null)
        {
            _cardButton.ShowNonLabelButton(_card, string.Empty, false, 0);
        }
        SetActive(RankUpInfoButton, IsEnableRankUpInfo);
        // a card without a Composite row (its top rank) has no rank up, as on the sample info page
        SetActive(RankUpButton, CommonData.Instance.RankupDataTable.GetFirstRankupData(_card.InfoID) != null);
        SetActive(Buttons, IsEnableCardEvent);
        UpdateArrows();
        if (reloadModel)
        {
            LoadModle(_card);
        }
    }

    /// <summary>
    /// Puts the card's thumbnail on cardBtnPos (once).
    /// </summary>
    public void CreatCardbutton()
    {
        if (_cardButton != null || cardBtnPos == null || cardBtnPref == null || _card == null)
        {
            return;
        }
        _cardButton = NGUITools.AddChild(cardBtnPos, cardBtnPref).GetComponent<CardButton>();
        _cardButton.dontAddCardButtonEvent = true;
        _cardButton.ShowNonLabelButton(_card, string.Empty, false, 0);
    }

    /// <summary>
    /// Shows the equipped weapons on the slots; a friend's card brings its own equipment map (card
    /// ID to card), the player's own cards come from the album.
    /// </summary>
    public void SetWeaponView(Card card, Dictionary<string, Card> friendEquipmentMap)
    {
        if (card == null || card.EquipmentList == null)
        {
            return;
        }
        for (int i = 0; i < weaponSlots.Count; ++i)
        {
            CardButton cb = weaponSlots[i] != null ? weaponSlots[i].GetComponent<CardButton>() : null;
            if (cb == null)
            {
                continue;
            }
            string id = i < card.EquipmentList.Length ? card.EquipmentList[i] : string.Empty;
            Card equipment = null;
            if (!string.IsNullOrEmpty(id))
            {
                if (friendEquipmentMap != null)
                {
                    friendEquipmentMap.TryGetValue(id, out equipment);
                }
                else
                {
                    GameApp.Instance.SelfData.CardAlbum.TryGetValue(id, out equipment);
                }
            }
            if (equipment != null)
            {
                cb.ShowNonLabelButton(equipment, string.Empty, false, 0);
            }
            else
            {
                cb.ShowCardButton();
            }
        }
    }

    /// <summary>
    /// The list the arrows step through.
    /// </summary>
    public void SetCardList(List<Card> cardList)
    {
        _cardList = cardList;
        UpdateArrows();
    }

    public void EnableArrows(bool enable)
    {
        foreach (GameObject arrow in Arrows)
        {
            SetActive(arrow, enable);
        }
    }

    public void ShowPlusValue(bool show)
    {
        foreach (UILabel label in plusValueLabels)
        {
            if (label != null)
            {
                label.gameObject.SetActive(show);
            }
        }
    }

    public void ShowInfoWindow(bool show)
    {
        SetActive(infoWindow, show);
    }

    public void SetUpPanelDepth(int depth)
    {
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.depth = depth;
        }
    }

    /// <summary>
    /// Redraws after coins were bought for a skill level.
    /// </summary>
    public void ResetLabel()
    {
        RefreshCardInfo(false);
        Main.Instance.topFrame.Refresh();
    }

    /// <summary>
    /// The refine marks of the weapons depend on the player's items, so they are redrawn when the
    /// top frame's counts change.
    /// </summary>
    public void UpdateWeaponCanRefine()
    {
        if (_card != null)
        {
            SetWeaponView(_card, null);
        }
    }

    public void OnOpenSoulChangeWindow()
    {
        SetActive(soulChangeWindow, true);
    }
    #endregion

    #region Model
    public void LoadModle(Card card)
    {
        if (_model != null)
        {
            Destroy(_model);
            _model = null;
        }
        if (card == null || viewPos == null)
        {
            return;
        }
        Card loading = card;
        UICharacter.Create(card.InfoID, new AnimationHandler.AnimeID[] { AnimationHandler.AnimeID.WAIT }, (uiCharacter) =>
        {
            // A card changed while loading drops the late model.
            if (this == null || loading != _card)
            {
                Destroy(uiCharacter.gameObject);
                return;
            }
            _model = uiCharacter.gameObject;
            _model.transform.parent = viewPos.transform;
            _model.transform.localPosition = Vector3.zero;
            _model.transform.localEulerAngles = new Vector3(0, 180, 0);
            _model.SetActive(_modelShown);
        });
    }

    public void Show3DModel()
    {
        _modelShown = true;
        SetActive(_model, true);
    }

    public void Hide3DModel()
    {
        _modelShown = false;
        SetActive(_model, false);
    }

    public void EnableIdolInfoCamera(bool enable)
    {
        if (Main.Instance != null && Main.Instance.topFrame != null && Main.Instance.topFrame.infomodelcamera != null)
        {
            Main.Instance.topFrame.infomodelcamera.enabled = enable;
        }
    }
    #endregion

    #region Skills
    /// <summary>
    /// One SkillItems row per configured skill of the card.
    /// </summary>
    public void SetUpSkill(Card card)
    {
        foreach (GameObject item in _skillItems)
        {
            DestroyImmediate(item);
        }
        _skillItems.Clear();
        if (card == null || skillGrid == null || skillItemPref == null)
        {
            return;
        }
        for (int i = 0; i < card.Info.m_SkillIDs.Length && i < 5; ++i)
        {
            if (card.Info.m_SkillIDs[i] == 0)
            {
                continue;
            }
            GameObject go = NGUITools.AddChild(skillGrid.gameObject, skillItemPref);
            SkillItems skillItems = go.GetComponent<SkillItems>();
            skillItems.SetCardInfoReference(this);
            int level = Mathf.Max(1, card.SkillLevelList[i]);
            SkillLvInfo skillLv = CommonData.Instance.SkillLvTable.GetLvInfo(card.Info.m_SkillIDs[i], level);
            skillItems.skillName.text = CommonData.Instance.TranslatedString(skillLv.m_NameID);
            skillItems.skillLevel.text = CommonData.Instance.TranslatedString(5000322) + " " + card.SkillLevelList[i] + " / " + card.Info.m_SkillLvs[i];
            skillItems.skillInfo.text = CommonData.Instance.TranslatedSkillTip(skillLv);
            skillItems.price.text = skillLv.m_LvUpExp.ToString();
            skillItems.skillOrder = i;
            skillItems.skillcard = card;
            skillItems.skillUp = card.SkillLevelList[i];
            skillItems.UIcardInfo = cardInfoPage;
            skillItems.cardInfo = this;
            skillItems.PagePanel = GetComponent<UIPanel>();
            _skillItems.Add(go);
        }
        skillGrid.repositionNow = true;
    }

    /// <summary>
    /// Sends the skill levels raised on the rows (MessageSkill) to the server in one request.
    /// </summary>
    public void MessageSkillUp()
    {
        if (_card == null || _skillItems.Count == 0)
        {
            return;
        }
        int[] skillNum = new int[10];
        bool post = false;
        foreach (GameObject go in _skillItems)
        {
            SkillItems item = go.GetComponent<SkillItems>();
            if (item.skillOrder < skillNum.Length && item.MessageSkill != 0)
            {
                skillNum[item.skillOrder] = item.MessageSkill;
                post = true;
            }
        }
        if (!post)
        {
            return;
        }
        Card card = _card;
        MessageHandler.UpgradeSkill(card.ID, skillNum, (ok, msg) =>
        {
            if (!ok)
            {
                return;
            }
            foreach (GameObject go in _skillItems)
            {
                SkillItems item = go.GetComponent<SkillItems>();
                if (item.skillOrder < card.SkillLevelList.Length)
                {
                    card.SkillLevelList[item.skillOrder] += item.MessageSkill;
                }
                item.MessageSkill = 0;
            }
            Main.Instance.topFrame.Refresh();
        });
    }

    /// <summary>
    /// Lowers the shown material counts by what a skill level used.
    /// </summary>
    public void RefreshMatsAmount(int mat1ID, int mat1Amount, int mat2ID, int mat2Amount)
    {
        for (int i = 0; i < SkillMatInfoID.Length && i < SkillMatAmount.Count; ++i)
        {
            int amount;
            if (!int.TryParse(SkillMatAmount[i].text, out amount))
            {
                continue;
            }
            if (mat1ID != 0 && mat1ID == SkillMatInfoID[i])
            {
                amount -= mat1Amount;
            }
            if (mat2ID != 0 && mat2ID == SkillMatInfoID[i])
            {
                amount -= mat2Amount;
            }
            SkillMatAmount[i].text = amount.ToString();
        }
    }

    public void OnChangeToSkill()
    {
        SetUpSkill(_card);
        ShowInfoWindow(false);
        if (OnSkillClick != null)
        {
            OnSkillClick(_card);
        }
    }
    #endregion

    #region Buttons
    /// <summary>
    /// With enable off, the weapon and seal slots no longer open the replace pages.
    /// </summary>
    public void SetReplaceEventDelegate(bool enable)
    {
        for (int i = 0; i < weaponSlots.Count; ++i)
        {
            SetMessage(weaponSlots[i], enable, "OnReplaceWeapon" + (i + 1));
        }
        for (int i = 0; i < sealSlots.Count; ++i)
        {
            SetMessage(sealSlots[i], enable, "OnReplaceSeal" + (i + 1));
        }
    }

    private void SetMessage(GameObject slot, bool enable, string functionName)
    {
        if (slot == null || cardInfoPage == null)
        {
            return;
        }
        if (enable)
        {
            CardButton cb = slot.GetComponent<CardButton>();
            if (cb != null)
            {
                cb.dontAddCardButtonEvent = true;
            }
            MainUIGeneral.AddUIButtonMessage(slot, cardInfoPage.gameObject, functionName, UIButtonMessage.Trigger.OnClick);
        }
        else
        {
            UIButtonMessage msg = slot.GetComponent<UIButtonMessage>();
            if (msg != null)
            {
                Destroy(msg);
            }
        }
    }

    private void SetupButtons()
    {
        AddButton(ExpButton, "OnExpClick");
        AddButton(SurpassButton, "OnSurpassBtnClick");
        AddButton(RankUpButton, "OnRankUpBtnClickEvent");
        AddButton(RankUpInfoButton, "OnRankUpInfoClick");
        AddButton(WakeUpButton, "OnWakeUpBtnClick");
        AddButton(SkillButton, "OnSkillBtnClick");
        AddButton(backBtn, "OnBackClick");
        for (int i = 0; i < Arrows.Count; ++i)
        {
            AddButton(Arrows[i], "OnArrowClick");
        }
        SetReplaceEventDelegate(IsEnableCardEvent);
    }

    private void AddButton(GameObject button, string functionName)
    {
        if (button != null)
        {
            MainUIGeneral.AddUIButtonMessage(button, gameObject, functionName, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        }
    }

    private void OnExpClick(GameObject go) { Raise(OnFeedClick); }
    private void OnSurpassBtnClick(GameObject go) { Raise(OnSurpassClick); }
    private void OnRankUpBtnClickEvent(GameObject go) { Raise(OnRankUpClick); }
    private void OnRankUpInfoClick(GameObject go) { Raise(OnRankUpBtnClick); }
    private void OnWakeUpBtnClick(GameObject go) { Raise(OnWakeUpClick); }
    private void OnSkillBtnClick(GameObject go) { OnChangeToSkill(); }

    private void Raise(CardInfoDelegate fn)
    {
        if (IsEnableCardEvent && fn != null && _card != null)
        {
            fn(_card);
        }
    }

    private void OnBackClick(GameObject go)
    {
        MessageSkillUp();
        Hide3DModel();
        EnableIdolInfoCamera(false);
        LeaveFunction(OnBackFunction);
    }

    /// <summary>
    /// The first arrow steps back in the card list, the other forward; the page shows the new card
    /// through UICardInfoPage so both keep the same card.
    /// </summary>
    private void OnArrowClick(GameObject go)
    {
        if (_cardList == null || _card == null || _cardList.Count < 2)
        {
            return;
        }
        int index = _cardList.IndexOf(_card);
        int step = Arrows.IndexOf(go) == 0 ? -1 : 1;
        int next = ((index < 0 ? 0 : index + step) + _cardList.Count) % _cardList.Count;
        if (cardInfoPage != null)
        {
            cardInfoPage.ChangeCardInfo(_cardList[next], true);
        }
        else
        {
            ChangeCardInfoPage(_cardList[next], true);
        }
    }

    private void UpdateArrows()
    {
        EnableArrows(_cardList != null && _cardList.Count > 1);
    }
    #endregion

    private static void SetActive(GameObject go, bool active)
    {
        if (go != null)
        {
            go.SetActive(active);
        }
    }

    private static void SetText(UILabel label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }
}
