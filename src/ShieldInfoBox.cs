/*
 * A popup for a general's shield slot with three working modes: picking a card for the slot,
 * feeding spare cards to level a shield up, or consuming a matching card to raise its star. Show
 * instantiates the prefab and calls Init, which sets up the labels, buttons and panels for the
 * mode, counts the shields already on the general by InfoID, and fills the grid with candidate
 * cards. Clicking a grid card runs OnShieldBtnClick, which records the choice and refreshes the
 * preview through SetShieldInfo, UpdateShieldCardValue or UpdateShieldUpValue. Each confirm button
 * installs a one-shot listener before sending its request; that listener runs the caller's
 * callback and then either closes the box through the reverse scale tween or, after a level-up,
 * rebuilds the grid by calling Init again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

public class ShieldInfoBox : MonoBehaviour
{
    public GameObject Parent;
    public UILabel Title;
    public UILabel Tip;
    public UIGrid uiGrid;
    public UIButton CloseBtn;
    public TweenScale ts;
    public GameObject Blur;

    public enum Type
    {
        Shield,
        /// <summary>
        /// UnLoad has no branch of its own in Init, so it gets only the shared slot count, grid
        /// fill and close button.
        /// </summary>
        UnLoad,
        Up,
        UpStar,
    }

    public GameObject[] InfoType;
    public GameObject[] BtnType;

    public UILabel InfoTitle;
    public GameObject IconPos;
    public UILabel Lv;
    public UILabel AddLv;
    public UISprite[] ValueIcon;
    public UILabel[] Value;
    public UILabel[] AddValue;

    /// <summary>
    /// Both arrays run parallel to the four stat slots v[0..3] (HP, MP, ATK, skill) in
    /// UpdateShieldCardValue. Index i picks the icon sprite and the text id passed to
    /// MainUIGeneral.FormatString for v[i].
    /// </summary>
    private string[] valueIconName = { "kf_k02_p17", "kf_k02_p19", "kf_k02_p18", "kf_k02_p20" };
    private int[] valueUIC = { 5000122, 5000123, 5000124, 5000125 };

    public GameObject[] UpCardPos;
    public UIButton OKBtn;
    public UIButton CancelBtn;
    public UIButton BuyBtn;

    public UILabel OKBtnLabel;
    public UILabel CancelBtnLabel;
    public UILabel BuyBtnLabel;

    public UILabel CoinLabel;
    public UIPanel BarPanel;
    public UILabel BarLabel;
    /// <summary>
    /// These bound the experience bar's clip offset, computed as BarValue + fraction × (MaxBarValue
    /// − BarValue). With BarValue 0 the offset runs from 0 (no exp) to 205 (full).
    /// </summary>
    private int MaxBarValue = 205;
    private int BarValue = 0;

    public EventDelegate.Callback MsgBoxTweenScaleCallBack;
    // TweenScale finished callback
    private EventDelegate.Callback OntsFinishCB;
    /// <summary>
    /// Holds the cb passed to Show/Init and runs after a successful server reply. Init overwrites
    /// it on every call, and the level-up refresh passes null, so replies after the first level-up
    /// in the same box find no callback.
    /// </summary>
    private EventDelegate.Callback UpdateShieldIcon;

    /// <summary>
    /// GeneralID, ShieldID and BtnIdx identify the general, the shield card and the slot in every
    /// request. In Shield mode ShieldID starts empty and is set by SetShieldInfo when a card is
    /// picked.
    /// </summary>
    string GeneralID = string.Empty;
    string ShieldID = string.Empty;
    private int BtnIdx = -1;
    /// <summary>
    /// UpStar mode only: the id of the card chosen to be consumed. While it is empty,
    /// OnUpStarBtnClick shows a tip instead of sending a request.
    /// </summary>
    private string SelectShieldID = string.Empty;

    /// <summary>
    /// Preview CardButton created on the first SetShieldInfo call. Init resets it to null, so every
    /// Init creates a fresh preview.
    /// </summary>
    private CardButton SelectShieldCard;
    private Type InfoBoxType;

    List<GameObject> ShiledCardBtnList;
    /// <summary>
    /// ShieldCountDic maps an InfoID to how many of the general's slots already hold a shield with
    /// that InfoID; SetShield checks it against MaxCombo. In SelectShieldIDDic, key and value are
    /// both a selected feed card's id, so it acts as a set (Up mode).
    /// </summary>
    Dictionary<int, int> ShieldCountDic;
    Dictionary<string, string> SelectShieldIDDic;

    /// <summary>
    /// panelOffset is captured only on the first Init, before any scrolling. The level-up refresh
    /// uses it to put the grid back at its starting scroll position.
    /// </summary>
    private bool firstInit = true;

    /// <summary>
    /// Set by UpdateShieldUpValue when the predicted level reaches a row whose NeedExp is 0. While
    /// it is true, more feed cards cannot be added, but selected ones can still be removed.
    /// </summary>
    private bool IsLevelMax = false;

    private UnityEngine.Vector2 panelOffset;

    /// <summary>
    /// The last highlighted grid button in Shield and UpStar modes. Turning its stater off on the
    /// next click keeps the selection to a single card.
    /// </summary>
    private CardButton PreSelectCardBtn;

    public static ShieldInfoBox Show(GameObject parent, Type boxType, string generalID, string shieldID, int btnIdx, EventDelegate.Callback cb = null)
    {
        ShieldInfoBox child = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/ShieldInfoBox") as GameObject).GetComponent<ShieldInfoBox>();
        child.Init(parent, boxType, generalID, shieldID, btnIdx, cb);
        return child;
    }

    public void Init(GameObject parent, Type boxType, string generalID, string shieldID, int btnIdx, EventDelegate.Callback cb = null)
    {
        Parent = parent;
        GeneralID = generalID;
        BtnIdx = btnIdx;
        InfoBoxType = boxType;

        // Only the very first Init records the offset, so re-inits after scrolling don't overwrite
        // the saved value.
        if (firstInit)
        {
            panelOffset = uiGrid.gameObject.GetComponent<UIPanel>().clipOffset;
            firstInit = false;
        }

        // Per-open state is cleared here because Init also runs again after a level-up, and stale
        // selections would otherwise survive the rebuild.
        SelectShieldCard = null;
        ShieldCountDic = new Dictionary<int, int>();
        SelectShieldIDDic = new Dictionary<string, string>();
        SelectShieldID = string.Empty;

        IsLevelMax = false;

        UpdateShieldIcon = cb;

        // Both onClick lists are cleared before adding, so a repeated Init doesn't stack handlers.
        // OK stays disabled until a grid card is clicked. Calling UpdateShieldCardValue with no
        // card leaves every stat zero, so it only blanks the first two stat icons.
        if (boxType == Type.Shield)
        {
            Title.text = CommonData.Instance.TranslatedString(5063609);
            Tip.text = CommonData.Instance.TranslatedString(5063604);

            OKBtnLabel.text = CommonData.Instance.TranslatedString(5063610);
            CancelBtnLabel.text = CommonData.Instance.TranslatedString(5000661);

            InfoType[0].SetActive(true);
            InfoType[1].SetActive(false);
            BtnType[0].SetActive(true);
            BtnType[1].SetActive(false);

            ShieldID = string.Empty;

            OKBtn.onClick.Clear();
            CancelBtn.onClick.Clear();

            OKBtn.isEnabled = false;
            EventDelegate.Add(OKBtn.onClick, new EventDelegate.Callback(SetShield));
            EventDelegate.Add(CancelBtn.onClick, new EventDelegate.Callback(CloseMsgBox));

            UpdateShieldCardValue();
        }
        else if (boxType == Type.Up)
        {
            Title.text = CommonData.Instance.TranslatedString(5063611);

            InfoType[0].SetActive(true);
            InfoType[1].SetActive(false);
            BtnType[0].SetActive(false);
            BtnType[1].SetActive(true);

            BuyBtnLabel.text = CommonData.Instance.TranslatedString(5063605);

            CoinLabel.text = "0";

            BuyBtn.onClick.Clear();
            EventDelegate.Add(BuyBtn.onClick, new EventDelegate.Callback(OnUpBtnClick));

            ShieldID = shieldID;

            SetShieldInfo(Game.GameApp.Instance.SelfData.CardAlbum[ShieldID]);
            UpdateShieldUpValue();
        }
        else if (boxType == Type.UpStar)
        {
            Title.text = CommonData.Instance.TranslatedString(5063612);

            InfoType[0].SetActive(false);
            InfoType[1].SetActive(true);
            BtnType[0].SetActive(false);
            BtnType[1].SetActive(true);

            CoinLabel.text = "0";

            BuyBtnLabel.text = CommonData.Instance.TranslatedString(5063606);
            BuyBtn.onClick.Clear();
            EventDelegate.Add(BuyBtn.onClick, new EventDelegate.Callback(OnUpStarBtnClick));

            ShieldID = shieldID;

            SetShieldInfo(Game.GameApp.Instance.SelfData.CardAlbum[ShieldID]);
            UpdateShieldUpValue();
        }

        // Walks the general's 8 slots, skipping entries that are empty or "0". Example: two
        // shields sharing InfoID 7 and one with InfoID 9 give {7:2, 9:1}.
        if (GeneralID != string.Empty)
        {
            for (int i = 0; i < 8; i++)
            {
                if (Game.GameApp.Instance.SelfData.CardAlbum[GeneralID].ShieldList[i] != string.Empty && Game.GameApp.Instance.SelfData.CardAlbum[GeneralID].ShieldList[i] != "0")
                {
                    int key = Game.GameApp.Instance.SelfData.CardAlbum[Game.GameApp.Instance.SelfData.CardAlbum[GeneralID].ShieldList[i]].InfoID;
                    if (ShieldCountDic.ContainsKey(key))
                    {
                        ShieldCountDic[key] += 1;
                    }
                    else
                    {
                        ShieldCountDic.Add(key, 1);
                    }
                }
            }
        }

        // Keys are copied to a list so cards can be read by position. Only cards whose Info.Usage
        // is 900500 are candidates.
        List<string> cardIDs = new List<string>(Game.GameApp.Instance.SelfData.CardAlbum.Keys);
        List<Card> shieldCards = new List<Card>();
        List<Card> equAbleShieldCards = new List<Card>();

        for (int i = 0; i < Game.GameApp.Instance.SelfData.CardAlbum.Count; i++)
        {
            if (Game.GameApp.Instance.SelfData.CardAlbum[cardIDs[i]].Info.Usage == 900500)
            {
                // UpStar candidates must be unowned, at or above BGBasicTable.MaxLv, share the
                // target's Star and InfoID, and not be the target itself.
                if (InfoBoxType == Type.UpStar)
                {
                    if (Game.GameApp.Instance.SelfData.CardAlbum[cardIDs[i]].OwnerID == string.Empty &&
                        Game.GameApp.Instance.SelfData.CardAlbum[cardIDs[i]].Level >= CommonData.Instance.BGBasicTable.MaxLv &&
                        Game.GameApp.Instance.SelfData.CardAlbum[cardIDs[i]].Star == Game.GameApp.Instance.SelfData.CardAlbum[ShieldID].Star &&
                        Game.GameApp.Instance.SelfData.CardAlbum[cardIDs[i]].InfoID == Game.GameApp.Instance.SelfData.CardAlbum[ShieldID].InfoID &&
                        Game.GameApp.Instance.SelfData.CardAlbum[cardIDs[i]].ID != ShieldID)
                    {
                        shieldCards.Add(Game.GameApp.Instance.SelfData.CardAlbum[cardIDs[i]]);
                    }
                }
                else if (Game.GameApp.Instance.SelfData.CardAlbum[cardIDs[i]].ID != ShieldID)
                {
                    if (Game.GameApp.Instance.SelfData.CardAlbum[cardIDs[i]].OwnerID == string.Empty)
                    {
                        shieldCards.Add(Game.GameApp.Instance.SelfData.CardAlbum[cardIDs[i]]);
                    }
                    else
                    {
                        equAbleShieldCards.Add(Game.GameApp.Instance.SelfData.CardAlbum[cardIDs[i]]);
                    }
                }
            }
        }

        shieldCards.AddRange(equAbleShieldCards);

        ShiledCardBtnList = new List<GameObject>();

        // Each button is named after its index, scaled to 0.7 and made draggable with the scroll
        // view. Its onClick is cleared so that only the handler added below can run.
        for (int i = 0; i < shieldCards.Count; i++)
        {
            CardButton obj = NGUITools.AddChild(uiGrid.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
            obj.ShowCardButton(shieldCards[i]);
            obj.gameObject.name = i.ToString();
            obj.gameObject.transform.localScale = new Vector3(1F, 1F, 1F) * 0.7f;
            obj.gameObject.AddComponent<UIDragScrollView>();
            obj.dontAddCardButtonEvent = true;

            obj.uiButton.onClick.Clear();
            ShiledCardBtnList.Add(obj.gameObject);

            // Cards already owned by a general get a mask and label but no click handler, so they
            // are shown but cannot be picked.
            if (shieldCards[i].OwnerID != string.Empty)
            {
                obj.MaskObject.SetActive(true);
                obj._cardAmount.gameObject.SetActive(true);
                obj._cardAmount.text = CommonData.Instance.TranslatedString(5000223);
            }
            else
            {
                EventDelegate.Add(obj.uiButton.onClick, new EventDelegate.Callback(OnShieldBtnClick));
            }
        }

        // CloseBtn's list is not cleared first, so every Init adds another CloseMsgBox entry.
        EventDelegate.Add(CloseBtn.onClick, new EventDelegate.Callback(CloseMsgBox));
    }

    private void OnShieldBtnClick()
    {
        // UIButton.current is the grid button that triggered this click.
        CardButton btn = UIButton.current.gameObject.GetComponent<CardButton>();

        // Shield mode keeps a single selection: it clears the previous highlight, enables OK and
        // clears the tip. The pulsing TweenAlpha (PingPong to 0.5) is added once per button and
        // reused on later clicks.
        if (InfoBoxType == Type.Shield)
        {
            OKBtn.isEnabled = true;

            Tip.text = string.Empty;

            if (PreSelectCardBtn != null)
            {
                PreSelectCardBtn.stater.SetActive(false);
            }

            PreSelectCardBtn = btn;
            btn.stater.SetActive(true);

            TweenAlpha sta;

            if (btn.stater.GetComponent<TweenAlpha>() == null)
            {
                sta = btn.stater.AddComponent<TweenAlpha>();
                sta.style = UITweener.Style.PingPong;
                sta.to = 0.5F;
                sta.PlayForward();
            }
            else
            {
                sta = btn.stater.GetComponent<TweenAlpha>();
            }

            sta.enabled = true;

            SetShieldInfo(btn.ButtonCard);
        }
        else if (InfoBoxType == Type.Up)
        {
            // Up mode toggles the card in and out of the feed set. Adding is refused once
            // IsLevelMax is set, but the card that first reaches max is still accepted, because
            // IsLevelMax is recomputed only after the add.
            if (SelectShieldIDDic.ContainsKey(btn.ButtonCard.ID))
            {
                SelectShieldIDDic.Remove(btn.ButtonCard.ID);
                btn.stater.SetActive(false);
            }
            else
            {
                if (!IsLevelMax)
                {
                    SelectShieldIDDic.Add(btn.ButtonCard.ID, btn.ButtonCard.ID);
                    btn.stater.SetActive(true);
                }
            }

            UpdateShieldUpValue();
        }
        else if (InfoBoxType == Type.UpStar)
        {
            // UpStar keeps a single selection, stored in SelectShieldID for the request.
            if (PreSelectCardBtn != null)
            {
                PreSelectCardBtn.stater.SetActive(false);
            }

            PreSelectCardBtn = btn;
            btn.stater.SetActive(true);

            TweenAlpha sta;

            if (btn.stater.GetComponent<TweenAlpha>() == null)
            {
                sta = btn.stater.AddComponent<TweenAlpha>();
                sta.style = UITweener.Style.PingPong;
                sta.to = 0.5F;
                sta.PlayForward();
            }
            else
            {
                sta = btn.stater.GetComponent<TweenAlpha>();
            }

            sta.enabled = true;
            SelectShieldID = btn.ButtonCard.ID;
            SetShieldInfo(btn.ButtonCard);
        }
    }

    private void SetShieldInfo(Card card)
    {
        // Level 1 shows the bare name; higher levels append "+(Level−1)", e.g. level 4 gives
        // "Name+3".
        InfoTitle.text = string.Format("{0}{1}", card.Info.Name, card.Level > 1 ? "+" + (card.Level - 1).ToString() : string.Empty);

        // On the first call in UpStar, three buttons are built: the target at UpCardPos[0]; the
        // consumed-card slot at [1], first showing the target with dead_icon on; and the result at
        // [2], a default card with the same InfoID, SurpassTimes + 1 and level 1. The cost is
        // BGStarSilver(Star − 1).
        if (SelectShieldCard == null)
        {
            if (InfoBoxType == Type.UpStar)
            {
                CardButton btn = NGUITools.AddChild(UpCardPos[0], Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
                btn.ShowCardButton(card);
                btn.dontAddCardButtonEvent = true;

                SelectShieldCard = NGUITools.AddChild(UpCardPos[1], Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
                SelectShieldCard.ShowCardButton(card);

                SelectShieldCard.dead_icon.SetActive(true);

                btn = NGUITools.AddChild(UpCardPos[2], Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
                Card defaultShieldCard = MainUIGeneral.GenerateDefaultCard(card.InfoID, false);
                defaultShieldCard.SurpassTimes = card.SurpassTimes + 1;
                defaultShieldCard.Level = 1;
                btn.ShowCardButton(defaultShieldCard);
                btn.dontAddCardButtonEvent = true;

                CoinLabel.text = GameSettings.Instance.BGStarSilver(SelectShieldCard.ButtonCard.Star - 1).ToString();
            }
            else
            {
                SelectShieldCard = NGUITools.AddChild(IconPos, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
            }

            SelectShieldCard.dontAddCardButtonEvent = true;
        }
        else
        {
            SelectShieldCard.dead_icon.SetActive(false);
        }

        if (InfoBoxType != Type.UpStar)
        {
            SelectShieldCard.ShowCardButton(card);
        }

        // In Shield mode ShieldID follows the clicked card, and SetShield sends that id.
        if (InfoBoxType == ShieldInfoBox.Type.Shield)
        {
            ShieldID = card.ID;
        }

        UpdateShieldCardValue(card);
    }

    private void SetShield()
    {
        // sameInfoIDCount holds the picked card's InfoID, which is the key into ShieldCountDic. If
        // the general already has MaxCombo or more shields with this InfoID, a one-button message
        // is shown and nothing is sent.
        int sameInfoIDCount = Game.GameApp.Instance.SelfData.CardAlbum[ShieldID].InfoID;

        if (ShieldCountDic.ContainsKey(sameInfoIDCount) && ShieldCountDic[sameInfoIDCount] >= CommonData.Instance.BGSkillTable.MaxCombo)
        {
            UIMessageBox.Show(Main.Instance.topFrame.PagePanel,
                MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
                MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5063613)),
                MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)),
                () => { return; }
            );

            return;
        }

        // The reply listener is set before the request is sent. On success it runs the caller's
        // callback, bumps the InfoID count and closes the box; on failure it does nothing and the
        // box stays open.
        UIMessageBox.Show(Main.Instance.topFrame.PagePanel,
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5063614)),
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)),
            () =>
            {
                Game.GameApp.Instance.MsgHandler.Listener.OnSetGeneralShield = (WebMsg msg) =>
                {
                    SetGeneralShield setGeneralShield_msg = msg as SetGeneralShield;

                    if (setGeneralShield_msg._result)
                    {
                        if (UpdateShieldIcon != null)
                        {
                            UpdateShieldIcon();
                        }
                        if (ShieldCountDic.ContainsKey(sameInfoIDCount))
                        {
                            ShieldCountDic[sameInfoIDCount] += 1;
                        }
                        else
                        {
                            ShieldCountDic.Add(sameInfoIDCount, 1);
                        }

                        CloseMsgBox();
                    }
                };

                Game.GameApp.Instance.MsgHandler.SetGeneralShield(GeneralID, ShieldID, BtnIdx);
            },
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000661)),
            () => { return; }
        );
    }

    /// <summary>
    /// Finds the row in BGBasicTable.Data[Star] whose m_Lv equals the card's level and scales each
    /// base stat by the card's percentage, e.g. HealthPoint 150 with m_HP 40 gives 1.5 × 40 = 60.
    /// If no row matches, every stat stays 0.
    /// </summary>
    private void UpdateShieldCardValue(Game.Card card = null)
    {
        int[] v = new int[4] { 0, 0, 0, 0 };
        int idx = 0;

        if (card != null)
        {
            for (int i = 0; i < CommonData.Instance.BGBasicTable.Data[card.Star].Count; i++)
            {
                if (CommonData.Instance.BGBasicTable.Data[card.Star][i].m_Lv == card.Level)
                {
                    v[0] += (int)((card.HealthPoint / 100.0F) * CommonData.Instance.BGBasicTable.Data[card.Star][i].m_HP);
                    v[1] += (int)((card.IntPoint / 100.0F) * CommonData.Instance.BGBasicTable.Data[card.Star][i].m_MP);
                    v[2] += (int)((card.AttackValue / 100.0F) * CommonData.Instance.BGBasicTable.Data[card.Star][i].m_ATK);
                    v[3] += (int)((card.SKillPoint / 100.0F) * CommonData.Instance.BGBasicTable.Data[card.Star][i].m_Skill);
                    break;
                }
            }

            Lv.text = CommonData.Instance.TranslatedString(5000173) + card.Level.ToString();
        }

        ValueIcon[0].spriteName = string.Empty;
        ValueIcon[1].spriteName = string.Empty;

        // Only positive stats are shown, packed into slots from 0 upward. For example, if only ATK
        // and skill are positive, slot 0 shows ATK and slot 1 shows skill.
        for (int i = 0; i < 4; i++)
        {
            if (v[i] > 0)
            {
                ValueIcon[idx].spriteName = valueIconName[i];
                Value[idx].text = string.Format(MainUIGeneral.FormatString(valueUIC[i]), v[i].ToString());

                idx += 1;
            }
        }
    }

    private void UpdateShieldUpValue()
    {
        int exp = 0;

        // Adds up m_ProvideExp from each selected card's own star/level row. For example, two feed
        // cards that each provide 30 give exp 60.
        List<string> shieldCardID = new List<string>(SelectShieldIDDic.Keys);

        for(int i = 0; i < shieldCardID.Count; i++)
        {
            int star = Game.GameApp.Instance.SelfData.CardAlbum[shieldCardID[i]].Star;
            int level = Game.GameApp.Instance.SelfData.CardAlbum[shieldCardID[i]].Level;

            for (int j = 0; j < CommonData.Instance.BGBasicTable.Data[star].Count; j++)
            {
                if (level == CommonData.Instance.BGBasicTable.Data[star][j].m_Lv)
                {
                    exp += CommonData.Instance.BGBasicTable.Data[star][j].m_ProvideExp;
                    break;
                }
            }
        }

        IsLevelMax = false;
        Game.Card card = Game.GameApp.Instance.SelfData.CardAlbum[ShieldID];

        int curStar = card.Star;
        int curLevel = card.Level;

        int totalExp = exp + card.Exp;

        // The table list is sorted in place by level, so the walk meets rows in ascending order.
        // It skips rows below the current level, stops at a row needing 0 exp (max) or more exp
        // than remains, and otherwise pays the cost and moves up one level to match the next row.
        // Example: level 2, Exp 10, exp 60, need 50 at level 2 and 40 at level 3: 70−50=20 gives
        // level 3, then 40>20 stops, so AddLv shows "+1".
        List<BGBasicEntry> levelInfo = CommonData.Instance.BGBasicTable.Data[curStar];
        levelInfo.Sort((x, y) => x.m_Lv.CompareTo(y.m_Lv));

        for (int i = 0; i < levelInfo.Count; i++)
        {
            if (curLevel > levelInfo[i].m_Lv)
            {
                continue;
            }

            if (curLevel == levelInfo[i].m_Lv)
            {
                if (levelInfo[i].m_NeedExp == 0)
                {
                    IsLevelMax = true;
                    break;
                }

                if (levelInfo[i].m_NeedExp > totalExp)
                {
                    break;
                }

                totalExp -= levelInfo[i].m_NeedExp;
                curLevel += 1;
            }
        }

        AddLv.text = string.Empty;

        if ((curLevel - card.Level) > 0)
        {
            AddLv.text = "+" + (curLevel - card.Level).ToString();
        }

        // v takes the base stats and needExp at the current level, and rf takes the stats at the
        // predicted level. The shown gain is percentage × (rf − v); e.g. HealthPoint 150 with m_HP
        // 40→46 gives 1.5 × 6 = 9, shown as "+9".
        int[] v = new int[4] { 0, 0, 0, 0 };
        int[] rf = new int[4] { 0, 0, 0, 0 };

        int needExp = 0;

        for (int i = 0; i < CommonData.Instance.BGBasicTable.Data[curStar].Count; i++)
        {
            if (CommonData.Instance.BGBasicTable.Data[curStar][i].m_Lv == card.Level)
            {
                v[0] += CommonData.Instance.BGBasicTable.Data[card.Star][i].m_HP;
                v[1] += CommonData.Instance.BGBasicTable.Data[card.Star][i].m_MP;
                v[2] += CommonData.Instance.BGBasicTable.Data[card.Star][i].m_ATK;
                v[3] += CommonData.Instance.BGBasicTable.Data[card.Star][i].m_Skill;

                needExp = CommonData.Instance.BGBasicTable.Data[card.Star][i].m_NeedExp;
            }

            if (CommonData.Instance.BGBasicTable.Data[curStar][i].m_Lv == curLevel)
            {
                rf[0] += CommonData.Instance.BGBasicTable.Data[card.Star][i].m_HP;
                rf[1] += CommonData.Instance.BGBasicTable.Data[card.Star][i].m_MP;
                rf[2] += CommonData.Instance.BGBasicTable.Data[card.Star][i].m_ATK;
                rf[3] += CommonData.Instance.BGBasicTable.Data[card.Star][i].m_Skill;
            }
        }

        int idx = 0;

        v[0] = (int)((card.HealthPoint / 100.0F) * (rf[0] - v[0]));
        v[1] = (int)((card.IntPoint / 100.0F) * (rf[1] - v[1]));
        v[2] = (int)((card.AttackValue / 100.0F) * (rf[2] - v[2]));
        v[3] = (int)((card.SKillPoint / 100.0F) * (rf[3] - v[3]));

        AddValue[0].text = string.Empty;
        AddValue[1].text = string.Empty;

        for (int i = 0; i < 4; i++)
        {
            if (v[i] > 0)
            {
                AddValue[idx].text = "+" + v[i].ToString();
                idx += 1;
            }
        }

        // The fill fraction is (feed exp + card.Exp)/needExp, capped at 1. For example, 25/50
        // gives offset 102 and 70/50 gives 205. With needExp 0 the comparison fails, so the bar
        // shows full.
        int exppx = (int)(BarValue + (needExp > (exp + card.Exp) ? ((exp + card.Exp) / (float)needExp) : 1) * (MaxBarValue - BarValue));
        BarPanel.clipOffset = new Vector2(exppx, 0);

        BarLabel.text = (exp + card.Exp).ToString() + "/" + needExp.ToString();


        // Up mode charges feed exp × BGLVupSilver. UpStar keeps the cost set in SetShieldInfo.
        if (InfoBoxType == Type.Up)
        {
            CoinLabel.text = (exp * GameSettings.Instance.BGLVupSilver).ToString();
        }
    }

    private void OnUpBtnClick()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
        // At least one feed card is required; otherwise the tip branch below runs. The cost is
        // parsed back from CoinLabel, so that label must hold a plain integer.
        if (SelectShieldIDDic.Count > 0)
        {
            if (int.Parse(CoinLabel.text) > Game.GameApp.Instance.SelfData.SilverCoin)
            {
                UIMessageBox.Show(Main.Instance.topFrame.PagePanel,
                MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
                MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5063621)),
                MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000608)),
                () =>
                {
                    Main.Instance.topFrame.BuyMoneyMessage(null);
                    return;
                },
                MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5040277)),
                () => { return; });

                return;
            }

            List<string> lvUpCardIDs = new List<string>(SelectShieldIDDic.Keys);

            // The reply destroys the grid buttons, runs the callback and restores the scroll state
            // saved in panelOffset, with local position set to the negated clip offset. It then
            // rebuilds the box through Init in Up mode with a null callback.
            Game.GameApp.Instance.MsgHandler.Listener.OnUpShield = (WebMsg msg) =>
            {
                if (ShiledCardBtnList != null)
                {
                    for (int i = ShiledCardBtnList.Count - 1; i >=0; i--)
                    {
                        Destroy(ShiledCardBtnList[i]);
                    }
                }

                ShiledCardBtnList.Clear();
                uiGrid.enabled = true;
                
                if (UpdateShieldIcon != null)
                {
                    UpdateShieldIcon();
                }

                uiGrid.gameObject.transform.localPosition = new Vector3(-panelOffset.x, -panelOffset.y, 0);
                uiGrid.gameObject.GetComponent<UIPanel>().clipOffset = panelOffset;
                Init(Parent, Type.Up, GeneralID, ShieldID, BtnIdx, null);
            };

            Game.GameApp.Instance.MsgHandler.UpShield(GeneralID, ShieldID, BtnIdx, lvUpCardIDs);
        }
        else
        {
            // The tip is parented to this box at local origin, and it and all its children,
            // inactive ones included, are moved to the Default layer.
            AllTip go = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
            Vector3 labelPos = new Vector3(0, 0, 0);

            go.ShowTip(CommonData.Instance.TranslatedString(5063619), 1.0F, labelPos);
            go.gameObject.layer = LayerMask.NameToLayer("Default");

            foreach (var tr in go.gameObject.GetComponentsInChildren<Transform>(true))
            {
                tr.gameObject.layer = go.gameObject.layer;
            }
        }
    }

    private void OnUpStarBtnClick()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

        // A card to consume must be chosen first. The cost check and silver prompt match
        // OnUpBtnClick, and the reply runs the callback and closes the box instead of rebuilding
        // it.
        if (SelectShieldID != string.Empty)
        {
            if (int.Parse(CoinLabel.text) > Game.GameApp.Instance.SelfData.SilverCoin)
            {
                UIMessageBox.Show(Main.Instance.topFrame.PagePanel,
                MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
                MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5063621)),
                MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000608)),
                () =>
                {
                    Main.Instance.topFrame.BuyMoneyMessage(null);
                    return;
                },
                MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5040277)),
                () => { return; });

                return;
            }

            Game.GameApp.Instance.MsgHandler.Listener.OnUpStarShield = (WebMsg msg) =>
            {
                if (UpdateShieldIcon != null)
                {
                    UpdateShieldIcon();
                }

                CloseMsgBox();
            };

            Game.GameApp.Instance.MsgHandler.UpStarShield(GeneralID, ShieldID, BtnIdx, SelectShieldID);
        }
        else
        {
            AllTip go = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
            Vector3 labelPos = new Vector3(0, 0, 0);

            go.ShowTip(CommonData.Instance.TranslatedString(5063619), 1.0F, labelPos);
            go.gameObject.layer = LayerMask.NameToLayer("Default");

            foreach (var tr in go.gameObject.GetComponentsInChildren<Transform>(true))
            {
                tr.gameObject.layer = go.gameObject.layer;
            }
        }
    }

    private void reloadData()
    {
        Init(Parent, Type.Up, GeneralID, ShieldID, BtnIdx, null);
    }

    /// <summary>
    /// EventDelegate.Set replaces any earlier onFinished handler, so when the scale tween ends, in
    /// either direction, OnMsgTSCB forwards to MsgBoxTweenScaleCallBack.
    /// </summary>
    public void MsgBoxTweenScale(bool b)
    {
        OntsFinishCB = new EventDelegate.Callback(OnMsgTSCB);
        EventDelegate.Set(ts.onFinished, OntsFinishCB);

        if (b)
        {
            ts.PlayForward();
        }
        else
        {
            ts.PlayReverse();
        }
    }

    private void CloseMsgBox()
    {
        // Destruction waits until the reverse scale tween finishes. Because Set replaces the
        // handler, a pending MsgBoxTweenScale callback will not fire after this.
        OntsFinishCB = new EventDelegate.Callback(SelfDestory);
        EventDelegate.Set(ts.onFinished, OntsFinishCB);

        ts.PlayReverse();
    }

    private void SelfDestory()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Runs the external callback once per tween finish and then drops the stored delegate
    /// reference.
    /// </summary>
    private void OnMsgTSCB()
    {
        if (MsgBoxTweenScaleCallBack != null)
        {
            MsgBoxTweenScaleCallBack();
        }

        OntsFinishCB = null;
    }

}
