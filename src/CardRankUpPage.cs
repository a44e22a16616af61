/*
 * Runs a card rank-up screen built with NGUI. It shows the card before and after rank-up, up to
 * six required materials with owned and required counts, and the silver charge. It also offers a
 * normal start button and a start button that pays gold. The owner passes the data through
 * ShowCardRankUpPage, and Start then builds the buttons, fills the labels, binds the handlers and
 * renders that data. Button handlers share the IsClickBtn gate in player data and pass the actual
 * work to delegate fields such as OnStartRankUpFN and OnBackFN. A one-tap gathering flow finds
 * what is missing, expands craftable items into fragment needs, repeatedly wipes out cleared drop
 * stages, and then synthesizes queued items from the deepest fragment upward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game;

public class CardRankUpPage : UIPageControl
{
    #region Components
    /// <summary>
    /// The card being ranked up. ShowCardRankUpPage sets it; Start, both display methods and the
    /// stat comparison in DisplayAFCardInfo read it.
    /// </summary>
    private Card _cardOnRankUp;
    /// <summary>
    /// Rank-up recipe: material IDs, required amounts and levels, charge, next-rank ID and
    /// DisplayPic. Throughout this class Amount[i] and LevelRequiredData[i] are read at the same
    /// index i as the i-th material entry.
    /// </summary>
    private RankupData _cardRankUpData;
    /// <summary>
    /// Owned materials grouped by card info ID. GenerateMaterialList copies it and only checks its
    /// keys to decide whether to look a material up in the card album.
    /// </summary>
    private Dictionary<int, List<Card>> _materialInBag;

    /// <summary>
    /// Card behind the button tapped last (before, after or a material). OnCardBtnFN and
    /// OnRankUpDropGuide receivers read it here.
    /// </summary>
    private Card _cardOnShowInfo;
    /// <summary>
    /// Material cards in display order, one per nonzero material ID. An entry with ID "-1" is a
    /// placeholder for a material the player does not hold.
    /// </summary>
    private List<Card> _cardInMaterialPN;
    #endregion

    public Card CardOnRankUp
    {
        get { return this._cardOnRankUp; }
        set { this._cardOnRankUp = value; }
    }
    public RankupData CardRankUpData
    {
        get { return this._cardRankUpData; }
        set { this._cardRankUpData = value; }
    }
    private Dictionary<int, List<Card>> MaterialInBag
    {
        get { return this._materialInBag; }
        set { this._materialInBag = value; }
    }
    public Card CardOnShowInfo
    {
        get { return this._cardOnShowInfo; }
        set { this._cardOnShowInfo = value; }
    }
    public List<Card> CardInMaterialPN
    {
        get { return this._cardInMaterialPN; }
        set { this._cardInMaterialPN = value; }
    }
    public int PlayerMoney
    {
        // Silver coins truncated to int. DisplayChargeInfo compares this value with the charge.
        get { return (int)GameApp.Instance.SelfData.SilverCoin; }
    }

    public int MaxMaterialNum
    {
        // Number of material buttons that AddCardButtons creates. AddCardButtonMsgSender reads
        // matrialBtnName[i] for each button, so this must not exceed the six names in that array.
        get { return 6; }
    }

    /// <summary>
    /// 是否为金大师升星
    /// </summary>
    public bool IsGoldRankup
    {
        get { return isGoldRankup; }
    }

    /// <summary>
    /// Set by OnRankUpClick. It is true only when the click came from goldStartBtn, so an
    /// OnStartRankUpFN receiver can tell which route started the rank-up.
    /// </summary>
    private bool isGoldRankup;
    private GameObject aniTop;

    /// <summary>
    /// Background sprite names that DisplayChargeInfo swaps on the start button: the green name
    /// when rank-up can start, the red one when materials or silver are short.
    /// </summary>
    private string GREENBUTTONSPRITENAME = "kf_n1_p013";
    private string REDBUTTONSPRITENAME = "kf_n1_p015";
    /// <summary>
    /// Queue of card info IDs to synthesize, one entry per missing unit. The lack check and
    /// DoubleCheckMaterial fill it, and GoSysthesize consumes it from the last index down to 0.
    /// </summary>
    public List<int> SysthesizeID = new List<int>();
    #region Interface Variables
    public GameObject leftWindow, rightWindow;

    public GameObject cardBtnPref;

    /// <summary>
    /// Inspector references. The bF objects show the card before rank-up and the aF objects show
    /// the result. bFCardBtn and aFCardBtn are replaced at runtime by AddCardButtons.
    /// </summary>
    public GameObject title, backBtn, bFCardBtnPos, bFCardBtn, bFRankBar, bFCardName, bFCardLV, bFCardLVValue;
    /// <summary>
    /// Four property labels in the order health, attack, skill point, int point, matching the
    /// propertyStrIDs order.
    /// </summary>
    public List<GameObject> bFCardPropertys;
    public List<GameObject> bFCardSkills;
    public GameObject aFCardBtnPos, aFCardBtn, aFRankBar, aFCardName, aFCardLV, aFCardLVValue;
    public List<GameObject> aFCardPropertys;
    public List<GameObject> aFCardSkills;
    public GameObject materialCardGrid;
    /// <summary>
    /// Replaced in AddCardButtons by MaxMaterialNum freshly instantiated buttons, so any inspector
    /// value is discarded.
    /// </summary>
    public List<GameObject> materialCardBtns;
    /// <summary>
    /// Count labels, one per material slot. SetupGoldNeedItems adds a gold marker beside each
    /// label, so goldNeedItems shares these indexes.
    /// </summary>
    public List<GameObject> materialLabels;
    public GameObject chargeLabel, chargeValue;
    public GameObject startBtn, AllWipeBtn;
    public GameObject goldStartBtn;
    public GameObject spliter;
    public CallBackDelegate OnShowInfoPage, OnHideInfoPage;
    /// <summary>
    /// Parent for spawned warning tips. Each tip resets the layer of this object and all its
    /// children to Default.
    /// </summary>
    public GameObject WaringPos;
    /// <summary>
    /// One gold marker per material label. DisplayMaterialInfo hides a marker unless the VIP level
    /// allows gold rank-up and the material is a placeholder.
    /// </summary>
    private List<WidgetsCollector> goldNeedItems;
    /// <summary>
    /// The warning tip spawned last; each new tip overwrites this reference.
    /// </summary>
    private GameObject Tip;
    #endregion
    #region Buttons Delegate
    public delegate void CallBackDelegate();
    public delegate void RankUpDelegate(CardRankUpPage rankUpPage);
    public delegate void RankUpMaterial(CardRankUpPage rankUpPage, Card card, int amount);
    public delegate void RankUpToFeedCard(CardRankUpPage rankUpPage, Card card);
    public RankUpDelegate OnBackFN;
    /// <summary>
    /// Invoked only after every check in OnRankUpClick passes. IsGoldRankup tells the receiver
    /// which route was used.
    /// </summary>
    public RankUpDelegate OnStartRankUpFN;
    /// <summary>
    /// Invoked by both card button handlers after CardOnShowInfo has been set.
    /// </summary>
    public RankUpDelegate OnCardBtnFN;
    public RankUpDelegate OnEnterStoreFN;
    public RankUpDelegate OnEnterGoldStoreFN;

    public RankUpToFeedCard OnPageToFeedCard;
    /// <summary>
    /// Receives the tapped material card and the required amount found by OnMaterialClick (0 when
    /// no match).
    /// </summary>
    public RankUpMaterial OnRankUpDropGuide;
    #endregion
    #region Animation
    public AnimationClip pageIn;
    public AnimationClip pageOut;
    #endregion

    #region Interface String
    /// <summary>
    /// The category, names[1], rankUpBtnName and matrialBtnName are keys passed to
    /// MainUIGeneral.AddCourseButton. matrialBtnName is indexed by material button index.
    /// </summary>
    string catagory = "CardRankUp";
    string[] names = new string[] { "Back", "RankUp" };
    string[] rankUpBtnName = new string[] { "BFRankUp", "AFRankUp" };
    string[] matrialBtnName = new string[] { "Matr_01", "Matr_02", "Matr_03", "Matr_04", "Matr_05", "Matr_06" };
    /// <summary>
    /// Translated texts are fetched once in field initializers when the component is created. Later
    /// changes to the translation table do not reach these strings.
    /// </summary>
    string titleStr = CommonData.Instance.TranslatedString(5000201);
    string backBtnStr = CommonData.Instance.TranslatedString(5000011);
    //字符串
    string lvStr = CommonData.Instance.TranslatedString(5000214);
    /// <summary>
    /// Format string IDs per property, in the same order as the property labels. DisplayAFCardInfo
    /// uses the second and third arrays when a value changes with rank-up.
    /// </summary>
    int[] propertyStrIDs = new int[] { 5000122, 5000124, 5000123, 5000125 };
    int[] propWeakStrIDs = new int[] { 5000375, 5000377, 5000376, 5000378 };
    int[] propStrongStrIDs = new int[] { 5000137, 5000139, 5000138, 5000140 };
    /// <summary>
    /// Indexed by (int)SkillType in both display methods, so a skill type used there must be 0, 1
    /// or 2.
    /// </summary>
    string[] skillStrs = new string[] { CommonData.Instance.TranslatedString(5000204), CommonData.Instance.TranslatedString(5000202), CommonData.Instance.TranslatedString(5000203) };
    string chargeStr = CommonData.Instance.TranslatedString(5000176);
    string startBtnStr = CommonData.Instance.TranslatedString(5000205);
    string noSkillStrs = CommonData.Instance.TranslatedString(5000224);
    string ownCountStr = CommonData.Instance.TranslatedString(5000208);

    #endregion
    #region Const Value
    string pageInName = "PageIn";
    string pageOutName = "PageOut";

    /// <summary>
    /// Duration handed to StartFunction in Start and to the two-argument LeaveFunction by the
    /// one-argument overload.
    /// </summary>
    float animationDuration = 0.25f;

    float basicAlpha = 1.0f;
    float tweenAlpha = 0.3f;
    float tweenDuration = 1.0f;
    #endregion
    /// <summary>
    /// Unity calls this once, after the owner has normally supplied the data through
    /// ShowCardRankUpPage. Without that data only the static layout is built, and the page-in still
    /// plays.
    /// </summary>
    void Start()
    {
        // The page starts at 1% size and grows to full size over 0.2 s.
        gameObject.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(gameObject, 0.2f, Vector3.one);

        // AddCardButtons must run first. It creates bFCardBtn, aFCardBtn and materialCardBtns,
        // which the binding and display calls below depend on.
        this.AddCardButtons();
        this.ShowStringContent();
        this.AddButtonMsgSender();
        this.AddCardButtonMsgSender();
        // The gold markers must exist before DisplayMaterialInfo runs, because that method indexes
        // goldNeedItems by button index.
        this.SetupGoldNeedItems();
     

        // All three inputs are required for the display block. If any of them is missing, the
        // labels keep the texts set by ShowStringContent.
        if (this.CardOnRankUp != null && this.CardRankUpData != null && this.MaterialInBag != null)
        {
            this.CardInMaterialPN = this.GenerateMaterialList(this.CardRankUpData, this.MaterialInBag);
            // Preview card for the next rank. It keeps the current level, surpass count and
            // wakeup. A skill level carries over only when the skill ID in the same slot is
            // unchanged. Example: slot 0 keeps the same skill at level 4, so it shows 4; slot 1
            // gets a new skill, so it stays at the default 1.
            Card aftercard = this.GenerateDefaultCard(CardRankUpData.m_NextRankInfoID);
            aftercard.Level = this.CardOnRankUp.Level;
            aftercard.SurpassTimes = this.CardOnRankUp.SurpassTimes;
            aftercard.Wakeup = this.CardOnRankUp.Wakeup;
            for (int i = 0; i < aftercard.SkillLevelList.Length; i++)
            {
                if (aftercard.Info.GetSkillID(i) == this.CardOnRankUp.Info.GetSkillID(i))
                {
                    aftercard.SkillLevelList[i] = this.CardOnRankUp.SkillLevelList[i];
                }
            }
            this.DisplayBFCardInfo(this.CardOnRankUp);
            this.DisplayAFCardInfo(aftercard, this.CardOnRankUp);
            this.DisplayMaterialInfo(this.CardInMaterialPN, this.CardRankUpData);
            this.DisplayChargeInfo(this.CardRankUpData);
            this.UpdateStarRankBtnState(this.CardOnRankUp, this.CardRankUpData, this.CardInMaterialPN, this.PlayerMoney);
        }

        // Plays the page-in clip when an Animation component exists, then hands control to the
        // base page.
        this.StartFunction(null, this.animationDuration);
    }

    #region Ani_Infobar
    GameObject contents;
    UIGeneralTopTitle topTitle;
    /// <summary>
    /// 设置动画条
    /// </summary>
    private void SetupAniTop()
    {
        //获得AniTop
        contents = gameObject.transform.parent.gameObject;
        topTitle = UIGeneralTopTitle.ShowTopTitle(
            contents,
            CommonData.Instance.TranslatedString(5000143),
            null,
            null,
            backBtnStr,
            new UIGeneralTopTitle.BtnCallBack(OnBtnBackPage),
            "kf_title_p26",
            true);
        topTitle.name = "Ani_Top";
        aniTop = topTitle.gameObject;
    }

    /// <summary>
    /// Top-title back handler. Only the left button leaves; any other button just consumes the
    /// click gate.
    /// </summary>
    private void OnBtnBackPage(bool isLeft)
    {
        // IsClickBtn is a gate shared with the other handlers. A tap is ignored while it is set;
        // BtnClickCD is called right after it is set.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (isLeft)
            {
                // Shrinks the page to zero over 0.2 s. Leave is invoked by name 0.22 s later so
                // the tween finishes before OnBackFN runs, which means renaming Leave breaks the
                // Invoke.
                TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
                Invoke("Leave", 0.22f);
            }
        }
    }

    /// <summary>
    /// Reports the exit to the owner; nothing happens when OnBackFN is unset.
    /// </summary>
    private void Leave()
    {
        if (this.OnBackFN != null)
        {
            this.OnBackFN(this);
        }
    }
    #endregion

    /// <summary>
    /// Close button path. It uses the same gate and shrink-then-Leave timing as OnBtnBackPage, and
    /// also plays the cancel sound and advances CourseManager.
    /// </summary>
    public void OnCloseBtnclicked()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            CourseManager.Instance.NextStepForSendMessage();
            TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
            Invoke("Leave", 0.22f);
        }
    }

    private IEnumerator Delet()
    {
        yield return new WaitForSeconds(0.01f);
    }

    /// <summary>
    /// 展示用到的所有文字内容
    /// </summary>
    void ShowStringContent()
    {
        // Each label is set only when its object and its UILabel exist, so unassigned inspector
        // fields are skipped without error.
        if (title != null && title.GetComponent<UILabel>() != null)
        {
            title.GetComponent<UILabel>().text = titleStr;
        }
        if (bFCardLV != null && bFCardLV.GetComponent<UILabel>() != null)
        {
            bFCardLV.GetComponent<UILabel>().text = lvStr;
        }
        if (bFCardLVValue != null && bFCardLVValue.GetComponent<UILabel>() != null)
        {
            // Level values are blanked here and filled later by DisplayBFCardInfo and
            // DisplayAFCardInfo.
            bFCardLVValue.GetComponent<UILabel>().text = string.Empty;
        }
        if (aFCardLV != null && aFCardLV.GetComponent<UILabel>() != null)
        {
            aFCardLV.GetComponent<UILabel>().text = lvStr;
        }
        if (aFCardLVValue != null && aFCardLVValue.GetComponent<UILabel>() != null)
        {
            aFCardLVValue.GetComponent<UILabel>().text = string.Empty;
        }
        if (chargeLabel != null && chargeLabel.GetComponent<UILabel>() != null)
        {
            chargeLabel.GetComponent<UILabel>().text = chargeStr;
        }
        if (backBtn != null && backBtn.GetComponentInChildren<UILabel>() != null)
        {
            backBtn.GetComponentInChildren<UILabel>().text = backBtnStr;
        }
        if (startBtn != null && startBtn.GetComponentInChildren<UILabel>() != null)
        {
            startBtn.GetComponentInChildren<UILabel>().text = startBtnStr;
        }
        if (goldStartBtn != null && goldStartBtn.GetComponentInChildren<UILabel>() != null)
        {
            goldStartBtn.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5001083);
        }
    }
    /// <summary>
    /// 按钮事件绑定
    /// </summary>
    void AddButtonMsgSender()
    {
        // The one-tap gather button is wired only when the player lacks the OnOneceWipeOutOff
        // flag. The Escape key binding on backBtn is also added only in that branch.
        if (backBtn != null)
        {
            if (!GameApp.Instance.SelfData.Flags.Contains("OnOneceWipeOutOff"))
            {
                //灭一次
                UIButton btn_AllWipe = AllWipeBtn.GetComponent<UIButton>();
                // Clearing first prevents a repeated call from stacking CheckToOneceWipeOut
                // handlers on the button.
                btn_AllWipe.onClick.Clear();
                EventDelegate.Add(btn_AllWipe.onClick, new EventDelegate.Callback(CheckToOneceWipeOut));

                KeyBindButton btnBinder = backBtn.AddComponent<KeyBindButton>();
                btnBinder.Initialize(this.gameObject, KeyCode.Escape);
                AllWipeBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5110101);
            }
            else 
            {
                AllWipeBtn.SetActive(false);
                // With the gather button hidden, the start button moves to x = -210 and keeps its
                // y and z.
                startBtn.transform.localPosition = new Vector3(-210f, startBtn.transform.localPosition.y, startBtn.transform.localPosition.z);
            }
        }

        if (startBtn != null)
        {
            // UIButtonMessage calls OnRankUpClick by name on this object, so that private method
            // must keep its name.
            MainUIGeneral.AddUIButtonMessage(startBtn, base.gameObject, "OnRankUpClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(startBtn, this.catagory, this.names[1]);
            MainUIGeneral.AddDoubleClickPreventer(startBtn);
        }
        if (goldStartBtn != null)
        {
            // Gold rank-up is offered only from VIP level SpecialRankUp upward. Below that level
            // the button is hidden and never bound.
            if (GameApp.Instance.SelfData.vipLevel < CommonData.Instance.GameSettings.SpecialRankUp)
            {
                this.goldStartBtn.SetActive(false);
            }
            else
            {
                MainUIGeneral.AddUIButtonMessage(goldStartBtn, base.gameObject, "OnGoldRankup", UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddCourseButton(goldStartBtn, this.catagory, "GoldStart");
                MainUIGeneral.AddDoubleClickPreventer(goldStartBtn);
                MainUIGeneral.AddUIButtonSoundPlayer(goldStartBtn, MainUIGeneral.SoundAgree);
            }
        }
    }

    /// <summary>
    /// Entry to the one-tap gather flow. Below VIP level KeySoadenVIP it only shows a tip with that
    /// level filled into the text. Otherwise a confirm box runs OneTumeWipeOut_CheckLackMaterial on
    /// OK.
    /// </summary>
    private void CheckToOneceWipeOut()
    {
        if (GameApp.Instance.SelfData.vipLevel < CommonData.Instance.GameSettings.KeySoadenVIP)
        {

            UnityEngine.GameObject _pref = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as UnityEngine.GameObject);
            _pref.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5110114), CommonData.Instance.GameSettings.KeySoadenVIP));
            _pref.layer = UnityEngine.LayerMask.NameToLayer("Default");
            return;
        }
        UIMessageBox.ShowOneceWipeOut(gameObject.GetComponent<UIPanel>(), MainUIGeneral.FormatString(5110101),
                    MainUIGeneral.FormatString(5110103),
                    MainUIGeneral.FormatString(5000014), OneTumeWipeOut_CheckLackMaterial,
                    MainUIGeneral.FormatString(5000023), null);
    }

    /// <summary>
    /// Shortfall per material info ID for items without a synthesis recipe, which can only come
    /// from stage drops. OneTimeWipeOut_CheckLevelOpen and AllWipeOutFinish consume it.
    /// </summary>
    Dictionary<int, int> LimitMaterial = new Dictionary<int, int>();

    /// <summary>
    /// Fragment shortfalls found in the current pass, keyed by info ID. DoubleCheckMaterial moves
    /// each one into LimitMaterial or into further synthesis, then refills this for the next pass.
    /// </summary>
    Dictionary<int, int> NotLimitMaterial = new Dictionary<int, int>();
    /// <summary>
    /// Deducts spent inputs locally from the first album card with the same info ID, so later
    /// GetMaterialCount calls see the reduced amount. The card is removed once its amount drops to
    /// zero or below; nothing changes when no such card exists.
    /// </summary>
    private void MinusMaterialCount(Card card, int number)
    {
        Card _card = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == card.InfoID);
        if (_card != null)
        {
            _card.Amount -= number;
            if (_card.Amount <= 0)
            {
                GameApp.Instance.SelfData.RemoveCard(_card.ID);
            }
        }
    }
    /// <summary>
    /// Number of successful syntheses in the current run. Once it exceeds 2, the result list is
    /// scrolled to its end.
    /// </summary>
    private int totleNumber=0;
    /// <summary>
    /// Result panel. It is created on the first successful synthesis and destroyed by OnBack.
    /// </summary>
    GameObject SysthesizePanel;
    /// <summary>
    /// Y position of the next result row. Each later step subtracts 176, giving 117, -59, -235 and
    /// so on.
    /// </summary>
    int pos_Y = 117;
    /// <summary>
    /// Synthesizes SysthesizeID[id], then continues toward index 0. Deeper fragments are queued
    /// after the items that need them, so starting from the last index builds fragments before the
    /// items that consume them. Example: the queue [A, A, F], with A made from F, handles F, then
    /// A, then A.
    /// </summary>
    void GoSysthesize(int id)
    {
        // Checks all four fragment slots; any positive difference between required and owned marks
        // the item as not craftable yet. Example: the slot needs 5 and the player owns 3, so count
        // is 2 and IsEnough becomes false.
        bool IsEnough = true;
        if (CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(SysthesizeID[id]))
        {
            int count = CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].FragmentAmount1 -
                GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Fragment1));
            if (count > 0)
            {
                IsEnough = false;
            }
            int count2 = CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].FragmentAmount2 -
                GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Fragment2));
            if (count2 > 0)
            {
                IsEnough = false;
            }
            int count3 = CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].FragmentAmount3 -
                GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Fragment3));
            if (count3 > 0)
            {
                IsEnough = false;
            }
            int count4 = CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].FragmentAmount4 -
                GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Fragment4));
            if (count4 > 0)
            {
                IsEnough = false;
            }
        }
        if(IsEnough)
        {
            // Silver must strictly exceed the cost. With coins equal to the cost, the else branch
            // shows a tip and ends the run.
            if (GameApp.Instance.SelfData.SilverCoin > CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Cost)
            {
                MessageHandler _msg = GameApp.Instance.MsgHandler;
                // The callback runs the rest of the step. The next item is scheduled from inside
                // it, so items are processed one request at a time.
                _msg.SynthesizeCard(SysthesizeID[id].ToString(), (bool ok, string msg) =>
                {
                    if (ok)
                    {
                        totleNumber ++ ;
                        // Mirrors the spent fragments in the local album. Fragment 1 is always
                        // deducted; fragments 2 to 4 are deducted only when their ID yields a
                        // card.
                        MinusMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Fragment1),
                       CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].FragmentAmount1);
                        if (MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Fragment2) != null)
                        {
                            MinusMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Fragment2),
                       CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].FragmentAmount2);
                        }
                        if (MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Fragment3) != null)
                        {
                            MinusMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Fragment3),
                       CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].FragmentAmount3);
                        }
                        if (MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Fragment4) != null)
                        {
                            MinusMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Fragment4),
                       CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].FragmentAmount4);
                        }
                        // The panel is created lazily with all children on the Default layer, at
                        // (0, 50, -540) and 0.9 scale. CreateContent runs once, and ReDate runs on
                        // every success.
                        if (SysthesizePanel == null)
                        {
                            SysthesizePanel = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/SysthesizeContent") as UnityEngine.GameObject);
                            SysthesizePanel.layer = UnityEngine.LayerMask.NameToLayer("Default");
                            foreach (Transform cTransform in SysthesizePanel.GetComponentsInChildren<Transform>(true))
                            {
                                cTransform.gameObject.layer = SysthesizePanel.layer;
                            }
                            SysthesizePanel.transform.localPosition = new Vector3(0, 50, -540);
                            SysthesizePanel.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                            SysthesizePanel.GetComponent<SysthesizeContent>().CreateContent();
                        }
                        SysthesizePanel.GetComponent<SysthesizeContent>().ReDate();
                        Debug.Log("Cards : " + MainUIGeneral.GenerateDefaultCard(SysthesizeID[id]).Info.Name + "____" + CommonData.Instance.MaterialSyntheticTable.Data[SysthesizeID[id]].Cost);
                        // k is the next queue index to process; k < 0 means this item was the last
                        // one.
                        int k = (id - 1);
                        Main.Instance.topFrame.Refresh();
                        if (SysthesizePanel != null)
                        {
                            // Adds one result row for this item at the current pos_Y.
                            GameObject _obj = NGUITools.AddChild(SysthesizePanel.GetComponent<ScrollPanel>().ObjParent, Resources.Load("UILocal/Prefabs/SysthesizeObj") as UnityEngine.GameObject);
                            _obj.GetComponent<SysthesizeObj>().ShowDate(SysthesizeID[id]);
                            _obj.transform.localPosition = new Vector3(0, pos_Y, 0);
                        }
                        if (totleNumber > 2)
                        {
                            // Five frames later, the scroll bar is set to 1.
                            CDaemon.CallAfterFrames(5, () =>
                            {
                                SysthesizePanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value = 1;
                            });
                        }
                        // The run is complete: OnBack becomes the panel's close callback and the
                        // panel is marked finished.
                        if (k < 0)
                        {
                            SysthesizePanel.GetComponent<SysthesizeContent>().OnPageBack = OnBack;
                            SysthesizePanel.GetComponent<SysthesizeContent>().IsFinish = true;
                        }
                        else
                        {
                            // The next item starts 35 frames later, one row lower.
                            CDaemon.CallAfterFrames(35, () =>
                            {
                                pos_Y -= 176;
                                GoSysthesize(k);
                            });
                        }
                    }
                    else
                    {
                        // A failed request shows a message box and stops the run. The panel, if
                        // one exists, is not marked finished on this path.
                        UIMessageBoxInfo _temp = new UIMessageBoxInfo();
                        _temp.title = CommonData.Instance.TranslatedString(5000031);
                        _temp.infomation = CommonData.Instance.TranslatedString(5000081);
                        _temp.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(_temp, this.gameObject, (System.Action)null);
                    }
                });
            }
            else
            {
                // Too little silver: a tip is shown and any open panel is finished with OnBack.
                // The rest of the queue is dropped.
                UnityEngine.GameObject _pref = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as UnityEngine.GameObject);
                _pref.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000179));
                _pref.layer = UnityEngine.LayerMask.NameToLayer("Default");
                foreach (Transform cTransform in _pref.GetComponentsInChildren<Transform>(true))
                {
                    cTransform.gameObject.layer = _pref.layer;
                }
                if (SysthesizePanel != null)
                {
                    SysthesizePanel.GetComponent<SysthesizeContent>().OnPageBack = OnBack;
                    SysthesizePanel.GetComponent<SysthesizeContent>().IsFinish = true;
                }
            }
        }
        else if(id>0)
        {
            GoSysthesize(id - 1);
        }
        else
        {
            // Index 0 reached with nothing craftable: a tip is shown and any open panel is
            // finished.
            UnityEngine.GameObject _pref = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as UnityEngine.GameObject);
            _pref.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5110113));
            _pref.layer = UnityEngine.LayerMask.NameToLayer("Default");
            foreach (Transform cTransform in _pref.GetComponentsInChildren<Transform>(true))
            {
                cTransform.gameObject.layer = _pref.layer;
            }
            if (SysthesizePanel != null)
            {
                SysthesizePanel.GetComponent<SysthesizeContent>().OnPageBack = OnBack;
                SysthesizePanel.GetComponent<SysthesizeContent>().IsFinish = true;
            }
        }
    }
    /// <summary>
    /// Panel close callback. It redraws the material slots and the charge and start button from the
    /// updated album, then destroys the panel.
    /// </summary>
    private void OnBack()
    {
        RefreshMaterialInfo();
        UpdateDisplayChargeInfo();
        Destroy(SysthesizePanel);
    }
    /// <summary>
    /// Set by the lack check and cleared as soon as a drop stage is chosen. The level check offers
    /// synthesis alone only while it is still set.
    /// </summary>
    bool IsSysthesize = false;
    /// <summary>
    /// Builds the plan for the one-tap flow. A missing material without a recipe adds its shortfall
    /// to LimitMaterial. A craftable one is queued once per missing unit, and each recipe slot adds
    /// its fragment shortfall to NotLimitMaterial. Example: the rank-up needs 3 and the player owns
    /// 1, while the recipe takes 5 of fragment F and 4 F are owned. That queues 2 entries and adds
    /// 5×2−4 = 6 to NotLimitMaterial[F].
    /// </summary>
    private void OneTumeWipeOut_CheckLackMaterial()
    {
        IsSysthesize = true;
        // All plan state is reset, so a second run does not inherit shortfalls from an earlier
        // one.
        LimitMaterial.Clear();
        NotLimitMaterial.Clear();
        SysthesizeID.Clear();
        List<Card> _materials=new List<Card>();
        RankupData _cardRankUpData = CardRankUpData;
        // Amount is read at the same index i as m_Materials.
        for (int i = 0; i < CardRankUpData.m_Materials.Count; i++)
        {
            _materials.Add(MainUIGeneral.GenerateDefaultCard(CardRankUpData.m_Materials[i]));
        }
        for (int i = 0; i < _materials.Count;i++)
        {
            if (GetMaterialCount(_materials[i]) < _cardRankUpData.Amount[i])
            {
                if (!CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(_materials[i].InfoID))
                {
                    // A material ID listed twice in the recipe has its shortfalls added together
                    // rather than overwritten.
                    if (!LimitMaterial.ContainsKey(_materials[i].InfoID))
                    {
                        LimitMaterial.Add(_materials[i].InfoID, _cardRankUpData.Amount[i] - GetMaterialCount(_materials[i]));
                    }
                    else
                    {
                        LimitMaterial[_materials[i].InfoID] += _cardRankUpData.Amount[i] - GetMaterialCount(_materials[i]);
                    }
                }
                else
                {
                    for (int c = 0; c < _cardRankUpData.Amount[i] - GetMaterialCount(_materials[i]); c++)
                    {
                        SysthesizeID.Add(_materials[i].Info.ID);
                        
                    }
                    int temp = CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].FragmentAmount1 * (CardRankUpData.Amount[i] - GetMaterialCount(MainUIGeneral.GenerateDefaultCard(_materials[i].InfoID))) -
                        GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment1));
                    // Only positive fragment shortfalls are recorded; when enough is owned, the
                    // slot adds nothing.
                    if (temp > 0)
                    {
                        if (!NotLimitMaterial.ContainsKey(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment1))
                        {
                            NotLimitMaterial.Add(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment1, temp);
                        }
                        else
                        {
                            NotLimitMaterial[CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment1] += temp;
                        }
                    }
                    int temp2 = CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].FragmentAmount2 * (CardRankUpData.Amount[i] - GetMaterialCount(MainUIGeneral.GenerateDefaultCard(_materials[i].InfoID))) -
                        GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment2));
                    if (temp2 > 0)
                    {
                        if (!NotLimitMaterial.ContainsKey(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment2))
                        {
                            NotLimitMaterial.Add(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment2, temp2);
                        }
                        else
                        {
                            NotLimitMaterial[CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment2] += temp2;
                        }
                    }
                    int temp3 = CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].FragmentAmount3 * (CardRankUpData.Amount[i] - GetMaterialCount(MainUIGeneral.GenerateDefaultCard(_materials[i].InfoID))) -
                        GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment3));
                    if (temp3 > 0)
                    {
                        if (!NotLimitMaterial.ContainsKey(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment3))
                        {
                            NotLimitMaterial.Add(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment3, temp3);
                        }
                        else
                        {
                            NotLimitMaterial[CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment3] += temp3;
                        }
                    }
                    int temp4 = CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].FragmentAmount4 * (CardRankUpData.Amount[i] - GetMaterialCount(MainUIGeneral.GenerateDefaultCard(_materials[i].InfoID))) -
                        GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment4));
                    if (temp4 > 0)
                    {
                        if(!NotLimitMaterial.ContainsKey(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment4))
                        {
                            NotLimitMaterial.Add(CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment4, temp4);
                        }
                        else
                        {
                            NotLimitMaterial[CommonData.Instance.MaterialSyntheticTable.Data[_materials[i].InfoID].Fragment4] += temp4;
                        }
                    }
                }
            }
        }
        // Resolves fragment shortfalls pass by pass until nothing craftable remains.
        DoubleCheckMaterial(NotLimitMaterial);
    }

    /// <summary>
    /// Sorts shortfalls. IDs without a recipe are merged into LimitMaterial, and IDs with a recipe
    /// go to checkDate. Each recipe ID is queued d.Value times, CheckMaterial writes its own
    /// fragment shortfalls into the freshly cleared NotLimitMaterial, and the method recurses on
    /// that. A pass with no recipe ID starts the stage check.
    /// </summary>
    private void DoubleCheckMaterial(Dictionary<int, int> dates)
    {
        Dictionary<int, int> checkDate = new Dictionary<int, int>();

        bool Finish = true;
        foreach (var d in dates)
        {
            if (!CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(d.Key) )
            {
                if (!LimitMaterial.ContainsKey(d.Key))
                {
                    LimitMaterial.Add(d.Key,d.Value);
                }
                else
                {
                    LimitMaterial[d.Key] += d.Value;
                }
            }
            else
            {
                if (!checkDate.ContainsKey(d.Key))
                {
                    checkDate.Add(d.Key,d.Value);
                }
                else
                {
                    checkDate[d.Key] += d.Value;
                }
            }
        }
        // dates is normally NotLimitMaterial itself. Clearing it only after the first loop avoids
        // changing it while it is enumerated, and checkDate keeps the values the next loop needs.
        NotLimitMaterial.Clear();
        foreach (var d in checkDate)
        {
            for (int i = 0; i < d.Value; i++)
            {
                SysthesizeID.Add(d.Key);
            }
            Finish = false;
            CheckMaterial(d.Key,d.Value);
        }

        // Example chain: F is made from G, and G from H, which has no recipe. Pass 1 queues F,
        // pass 2 queues G, and pass 3 puts H into LimitMaterial and ends.
        if (!Finish)
        {
            DoubleCheckMaterial(NotLimitMaterial);
        }
        else
        {
            for (int i = 0; i < SysthesizeID.Count; i++)
			{
			    Debug.Log("LevelID : " + SysthesizeID[i]);
			}
            OneTimeWipeOut_CheckLevelOpen();
        }
    }
    /// <summary>
    /// For each of the four slots of recipe id, adds value times the slot amount minus what is
    /// owned to NotLimitMaterial, when that is positive. Example: value 2, slot amount 3, 1 owned
    /// gives 5.
    /// </summary>
    private void CheckMaterial(int id,int value = 1)
    {
        int temp = CommonData.Instance.MaterialSyntheticTable.Data[id].FragmentAmount1 * value -
                        GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment1));
        if (temp > 0)
        {
            if (!NotLimitMaterial.ContainsKey(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment1))
            {
                NotLimitMaterial.Add(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment1, temp);
            }
            else
            {
                NotLimitMaterial[CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment1] += temp;
            }
        }
        int temp2 = CommonData.Instance.MaterialSyntheticTable.Data[id].FragmentAmount2 * value -
            GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment2));
        if (temp2 > 0)
        {
            if (!NotLimitMaterial.ContainsKey(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment2))
            {
                NotLimitMaterial.Add(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment2, temp2);
            }
            else
            {
                NotLimitMaterial[CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment2] += temp2;
            }
        }
        int temp3 = CommonData.Instance.MaterialSyntheticTable.Data[id].FragmentAmount3 * value -
            GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment3));
        if (temp3 > 0)
        {
            if (!NotLimitMaterial.ContainsKey(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment3))
            {
                NotLimitMaterial.Add(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment3, temp3);
            }
            else
            {
                NotLimitMaterial[CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment3] += temp3;
            }
        }
        int temp4 = CommonData.Instance.MaterialSyntheticTable.Data[id].FragmentAmount4 * value -
            GetMaterialCount(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment4));
        if (temp4 > 0)
        {
            if (!NotLimitMaterial.ContainsKey(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment4))
            {
                NotLimitMaterial.Add(CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment4, temp4);
            }
            else
            {
                NotLimitMaterial[CommonData.Instance.MaterialSyntheticTable.Data[id].Fragment4] += temp4;
            }
        }
    }
	/// <summary>
	/// Stages found for the current material. Only index 0 is used for wipe-outs.
	/// </summary>
	List<LevelInfo> CheckOpenLevel = new List<LevelInfo>();

    /// <summary>
    /// Picks the first LimitMaterial entry that has an eligible drop stage. The entry's DropLevel
    /// list is scanned from last to first. A stage qualifies when it was cleared perfectly and its
    /// group is Main, or Spirit with daily passes left. On a match the wipe-out starts and the
    /// method returns, so later entries wait until AllWipeOutFinish calls this again.
    /// </summary>
    private void OneTimeWipeOut_CheckLevelOpen()
    {
        //检查当前能开的关卡
        List<LevelInfo> temp = new List<LevelInfo>();
        CheckOpenLevel.Clear();
        // _level and _levelGroup end up holding the last perfectly cleared stage seen, and its
        // stamina cost is checked below.
        Level _level = new Level();
        LevelGroup _levelGroup = new LevelGroup();
        foreach (var limie in LimitMaterial)
        {
            if (CommonData.Instance.LevelTable.DropLevel.ContainsKey(limie.Key))
            {
                temp = CommonData.Instance.LevelTable.DropLevel[limie.Key];
                for (int j = temp.Count - 1; j >= 0; j--)
                {
                    if (GameApp.Instance.SelfData.IsLevelClearPerfectly(temp[j].m_ID))
                    {
                        Level level = new Level()
                        {
                            Info = CommonData.Instance.LevelTable.FindLevelInfo(temp[j].m_ID),
                            Status = LevelStatus.Enabled
                        };
                        LevelGroup levelgroup = new LevelGroup()
                        {
                            Info = CommonData.Instance.LevelGroupTable.GetInfo(temp[j].LevelGroupID),
                            Status = LevelStatus.Enabled
                        };
                        _level = level;
                        _levelGroup = levelgroup;
                        int passesLeft = 0;
                        if (levelgroup.Info.Type == LevelGroupType.Main || levelgroup.Info.Type == LevelGroupType.Spirit)
                        {
                            if (levelgroup.Info.Type == LevelGroupType.Spirit)
                            {
                                // Passes left is the daily maximum minus today's count. Example: 3
                                // − 3 = 0 skips the stage.
                                passesLeft = PlayerData.Instance.GetLevelMaxPassCount(level.Info.m_ID) - PlayerData.Instance.dailyLevelPassCount[level.Info.m_ID];
                            }
                            if (levelgroup.Info.Type == LevelGroupType.Main || passesLeft > 0)
                            {
                                CheckOpenLevel.Add(temp[j]);
                                // Stops at the first qualifying stage counted from the end of the
                                // list.
                                break;
                            }
                        }
                    }
                }
            }
            // Checked after each material, so the first material with a usable stage takes the
            // wipe-out.
            if (CheckOpenLevel.Count > 0)
            {
                IsSysthesize = false;
                // Too little stamina for the stage, or no ticket, stops the flow with a single
                // tip. Stamina is checked first.
                if (GameApp.Instance.SelfData.Stamina < _level.StaminaCost || GameApp.Instance.SelfData.ticket < 1)
                {
                    if (GameApp.Instance.SelfData.Stamina < _level.StaminaCost)
                    {
                        Tip = NGUITools.AddChild(WaringPos, Resources.Load("UILocal/Prefabs/AllTipLabel") as UnityEngine.GameObject);
                        Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000038));
                        WaringPos.layer = UnityEngine.LayerMask.NameToLayer("Default");
                        foreach (Transform cTransform in WaringPos.GetComponentsInChildren<Transform>(true))
                        {
                            cTransform.gameObject.layer = WaringPos.layer;
                        }
                    }
                    else if (GameApp.Instance.SelfData.ticket < 1)
                    {
                        Tip = NGUITools.AddChild(WaringPos, Resources.Load("UILocal/Prefabs/AllTipLabel") as UnityEngine.GameObject);
                        Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000352));
                        WaringPos.layer = UnityEngine.LayerMask.NameToLayer("Default");
                        foreach (Transform cTransform in WaringPos.GetComponentsInChildren<Transform>(true))
                        {
                            cTransform.gameObject.layer = WaringPos.layer;
                        }
                    }
                    return;
                }
                else
                {
                    // totle is the target count, the shortfall plus what is owned; for example,
                    // short 4 with 2 owned gives 6. Now_Have stores the count before any drops so
                    // AllWipeOutFinish can measure the gain.
                    totle = limie.Value + GetMaterialCount(MainUIGeneral.GenerateDefaultCard(limie.Key));
                    OneTimeWipeOut_WipeOutMessage(CheckOpenLevel[0], limie,totle);
                    KeyValueDate = limie;
                    Now_Have = GetMaterialCount(MainUIGeneral.GenerateDefaultCard(limie.Key));
                }
                return;
            }
        }
        // No stage for any shortfall. One dialog offers synthesis when only craftable items are
        // queued and IsSysthesize is still set. Another appears when undroppable shortfalls
        // remain; otherwise a tip is shown. Both dialogs run SysthesizeMessage on OK.
        if (CheckOpenLevel.Count == 0) 
        {
            if (SysthesizeID.Count > 0 && IsSysthesize && LimitMaterial.Count <= 0)
            {
                UIMessageBox.ShowOneceWipeOut(gameObject.GetComponent<UIPanel>(), MainUIGeneral.FormatString(5110109),
                    MainUIGeneral.FormatString(5110110),
                    MainUIGeneral.FormatString(5000014), SysthesizeMessage,
                    MainUIGeneral.FormatString(5000023), null);
            }
            else if (LimitMaterial.Count > 0)
            {
                UIMessageBox.ShowOneceWipeOut(gameObject.GetComponent<UIPanel>(), MainUIGeneral.FormatString(5110111),
                    MainUIGeneral.FormatString(5110112),
                    MainUIGeneral.FormatString(5000014), SysthesizeMessage,
                    MainUIGeneral.FormatString(5000023), null);
            }
            else
            {
                Tip = NGUITools.AddChild(WaringPos, Resources.Load("UILocal/Prefabs/AllTipLabel") as UnityEngine.GameObject);
                Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5110108));
                WaringPos.layer = UnityEngine.LayerMask.NameToLayer("Default");
                foreach (Transform cTransform in WaringPos.GetComponentsInChildren<Transform>(true))
                {
                    cTransform.gameObject.layer = WaringPos.layer;
                }
            }
            // Re-enables the back and again colliders of the WipeOutObj under the grandparent,
            // when one exists.
            WipeOutObj _obj = gameObject.transform.parent.parent.gameObject.GetComponentInChildren<WipeOutObj>();
            if (_obj != null)
            {

                _obj.backBtnCollider.enabled = true;
                _obj.againBtnCollider.enabled = true;
            }
            return;
        }
        for (int h = 0; h < CheckOpenLevel.Count; h++)
        {
            Debug.Log("Level : " + CheckOpenLevel[h].m_ID);
        }

    }

    /// <summary>
    /// Starts synthesis from the last queued entry after resetting the success counter. An empty
    /// queue only shows a tip and finishes any open panel.
    /// </summary>
    private void SysthesizeMessage()
    {
        if (SysthesizeID.Count <= 0)
        {
            UnityEngine.GameObject _pref = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as UnityEngine.GameObject);
            _pref.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5110113));
            _pref.layer = UnityEngine.LayerMask.NameToLayer("Default");
            foreach (Transform cTransform in _pref.GetComponentsInChildren<Transform>(true))
            {
                cTransform.gameObject.layer = _pref.layer;
            }
            if (SysthesizePanel != null)
            {
                SysthesizePanel.GetComponent<SysthesizeContent>().IsFinish = true;
            }
            return;
        }
        totleNumber = 0;
        GoSysthesize(SysthesizeID.Count - 1);
    }

    /// <summary>
    /// State of the running wipe-out: totle is the target count, KeyValueDate the LimitMaterial
    /// entry being gathered, and Now_Have the owned count measured at the last check.
    /// </summary>
    int totle;
    KeyValuePair<int, int> KeyValueDate;
    int Now_Have;

    /// <summary>
    /// Requests one wipe-out of the stage through Main. It passes the stage ID, the player level, a
    /// card for the material and the target count, with WipeOutFinish as the completion callback.
    /// </summary>
    private void OneTimeWipeOut_WipeOutMessage(LevelInfo level, KeyValuePair<int, int> date,int totle)
    {
        Main.Instance.WipeOut(level.m_ID, 1, 0, GameApp.Instance.SelfData.Level, gameObject,
            MainUIGeneral.GenerateDefaultCard(date.Key), totle, WipeOutFinish,false,true);
    }

    /// <summary>
    /// Hands this page to the WipeOutObj found under the grandparent.
    /// </summary>
    private void WipeOutFinish()
    {
        gameObject.transform.parent.parent.gameObject.GetComponentInChildren<WipeOutObj>().DisposableLVUp(gameObject);
    }

    /// <summary>
    /// Called after each wipe-out result. It subtracts the amount gained since the last call from
    /// the entry's shortfall; for example, short 5 with 2 held and 4 now gives a gain of 2, leaving
    /// 3. It then stops on missing stamina or ticket, rescans when passes ran out, repeats the same
    /// stage while still short, or drops the entry and looks for the next one.
    /// </summary>
    public void AllWipeOutFinish()
    {
        // Now_Have moves to the current count, so the next call measures only new drops.
        int value = GetMaterialCount(MainUIGeneral.GenerateDefaultCard(KeyValueDate.Key)) - Now_Have;
        Now_Have = GetMaterialCount(MainUIGeneral.GenerateDefaultCard(KeyValueDate.Key));
        LimitMaterial[KeyValueDate.Key] -= value;
        Level level = new Level()
        {
            Info = CommonData.Instance.LevelTable.FindLevelInfo(CheckOpenLevel[0].m_ID),
            Status = LevelStatus.Enabled
        };
        LevelGroup levelgroup = new LevelGroup()
        {
            Info = CommonData.Instance.LevelGroupTable.GetInfo(CheckOpenLevel[0].LevelGroupID),
            Status = LevelStatus.Enabled
        };
        // Same stamina and ticket gate as the scan, but this path also re-enables the WipeOutObj
        // colliders before returning.
        if (GameApp.Instance.SelfData.Stamina < level.StaminaCost || GameApp.Instance.SelfData.ticket < 1)
        {
            if (GameApp.Instance.SelfData.Stamina < level.StaminaCost)
            {
                Tip = NGUITools.AddChild(WaringPos, Resources.Load("UILocal/Prefabs/AllTipLabel") as UnityEngine.GameObject);
                Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000038));
                WaringPos.layer = UnityEngine.LayerMask.NameToLayer("Default");
                foreach (Transform cTransform in WaringPos.GetComponentsInChildren<Transform>(true))
                {
                    cTransform.gameObject.layer = WaringPos.layer;
                }
            }
            else if (GameApp.Instance.SelfData.ticket < 1)
            {
                Tip = NGUITools.AddChild(WaringPos, Resources.Load("UILocal/Prefabs/AllTipLabel") as UnityEngine.GameObject);
                Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000352));
                WaringPos.layer = UnityEngine.LayerMask.NameToLayer("Default");
                foreach (Transform cTransform in WaringPos.GetComponentsInChildren<Transform>(true))
                {
                    cTransform.gameObject.layer = WaringPos.layer;
                }
            }
            WipeOutObj _obj = gameObject.transform.parent.parent.gameObject.GetComponentInChildren<WipeOutObj>();

            _obj.backBtnCollider.enabled = true;
            _obj.againBtnCollider.enabled = true;
            return;
        }
        // For stages outside group type 3, passesLeft is fixed at 1, so they are never treated as
        // exhausted.
        int passesLeft = 0;
        if (levelgroup.Info.Type == LevelGroupType.Spirit)
        {
            passesLeft = PlayerData.Instance.GetLevelMaxPassCount(level.Info.m_ID) - PlayerData.Instance.dailyLevelPassCount[level.Info.m_ID];
        }
        else
        {
            passesLeft = 1;
        }
        // Still short with no passes left. The rescan skips this stage and may pick an earlier
        // stage in the list or end the flow.
        if (LimitMaterial[KeyValueDate.Key] > 0 && passesLeft < 1)
        {
            //检查下一个
            OneTimeWipeOut_CheckLevelOpen();
        }
        else if (LimitMaterial[KeyValueDate.Key] > 0)
        {
            OneTimeWipeOut_WipeOutMessage(CheckOpenLevel[0], KeyValueDate, totle);
        }
        else
        {
            // The material is complete. Removing it lets the rescan move on to the next shortfall
            // or to the synthesis offer.
            LimitMaterial.Remove(KeyValueDate.Key);
            OneTimeWipeOut_CheckLevelOpen();
        }
    }
    /// <summary>
    /// 创建四个卡牌按钮
    /// </summary>
    void AddCardButtonMsgSender()
    {
        // Each button calls a private handler by name through UIButtonMessage and gets a course
        // key and a double-click guard. All material buttons share OnMaterialClick and are told
        // apart by their card.
        if (bFCardBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(bFCardBtn, base.gameObject, "OnBFCardBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(bFCardBtn, this.catagory, this.rankUpBtnName[0]);
            MainUIGeneral.AddDoubleClickPreventer(this.bFCardBtn);
        }

        if (aFCardBtn != null)
        {
            MainUIGeneral.AddUIButtonMessage(aFCardBtn, base.gameObject, "OnAFCardBtnClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(aFCardBtn, this.catagory, this.rankUpBtnName[1]);
            MainUIGeneral.AddDoubleClickPreventer(this.aFCardBtn);
        }

        for (int i = 0; i < this.materialCardBtns.Count; i++)
        {
            if (this.materialCardBtns[i] != null)
            {
                MainUIGeneral.AddUIButtonMessage(this.materialCardBtns[i], base.gameObject, "OnMaterialClick", UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddCourseButton(this.materialCardBtns[i], this.catagory, this.matrialBtnName[i]);
                MainUIGeneral.AddDoubleClickPreventer(this.materialCardBtns[i]);
            }
        }

    }

    /// <summary>
    /// 控件字体颜色
    /// </summary>
    void InitializeLabelColor()
    {
        if (title != null && title.GetComponent<UILabel>() != null)
        {
            title.GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
        }

        if (bFCardLV != null && bFCardLV.GetComponent<UILabel>() != null)
        {
            bFCardLV.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }
        if (bFCardLVValue != null && bFCardLVValue.GetComponent<UILabel>() != null)
        {
            bFCardLVValue.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }
        if (aFCardLV != null && aFCardLV.GetComponent<UILabel>() != null)
        {
            aFCardLV.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }
        if (aFCardLVValue != null && aFCardLVValue.GetComponent<UILabel>() != null)
        {
            aFCardLVValue.GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
        }
        for (int i = 0; i < this.bFCardPropertys.Count; i++)
        {
            if (this.bFCardPropertys[i] != null && this.bFCardPropertys[i].GetComponent<UILabel>() != null)
            {
                this.bFCardPropertys[i].GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
            }
        }
        for (int i = 0; i < this.aFCardPropertys.Count; i++)
        {
            if (this.aFCardPropertys[i] != null && this.aFCardPropertys[i].GetComponent<UILabel>() != null)
            {
                this.aFCardPropertys[i].GetComponent<UILabel>().color = MainUIGeneral.ContentColor;
            }
        }

        for (int i = 0; i < this.bFCardSkills.Count; i++)
        {
            if (this.bFCardSkills[i] != null && this.bFCardSkills[i].GetComponent<UILabel>() != null)
            {
                this.bFCardSkills[i].GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
            }
        }
        for (int i = 0; i < this.aFCardSkills.Count; i++)
        {
            if (this.aFCardSkills[i] != null && this.aFCardSkills[i].GetComponent<UILabel>() != null)
            {
                this.aFCardSkills[i].GetComponent<UILabel>().color = MainUIGeneral.TitleColor;
            }
        }
        for (int i = 0; i < this.materialLabels.Count; i++)
        {
            if (this.materialLabels[i] != null && this.materialLabels[i].GetComponent<UILabel>() != null)
            {
                this.materialLabels[i].GetComponent<UILabel>().color = MainUIGeneral.ValueableColor;
            }
        }
        if (this.chargeLabel != null && this.chargeLabel.GetComponent<UILabel>() != null)
        {
            this.chargeLabel.GetComponent<UILabel>().color = MainUIGeneral.RewardInfoColor;
        }
        if (this.chargeValue != null && this.chargeValue.GetComponent<UILabel>() != null)
        {
            this.chargeValue.GetComponent<UILabel>().color = MainUIGeneral.RewardInfoColor;
        }
        if (this.backBtn != null && this.backBtn.GetComponentInChildren<UILabel>() != null)
        {
            this.backBtn.GetComponentInChildren<UILabel>().color = Color.white;
        }
        if (this.startBtn != null && this.startBtn.GetComponentInChildren<UILabel>() != null)
        {
            this.startBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
        }

        if (this.goldStartBtn != null && this.goldStartBtn.GetComponentInChildren<UILabel>() != null)
        {
            this.goldStartBtn.GetComponentInChildren<UILabel>().color = MainUIGeneral.NormalBtnColor;
        }


    }
    /// <summary>
    /// 控件字体描边
    /// </summary>
    void AddLabelEffect()
    {
        if (title != null && title.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(title);
        }
        if (bFCardLV != null && bFCardLV.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(bFCardLV);
        }
        if (bFCardLVValue != null && bFCardLVValue.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(bFCardLVValue);
        }
        if (aFCardLV != null && aFCardLV.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(aFCardLV);
        }
        if (aFCardLVValue != null && aFCardLVValue.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(aFCardLVValue);
        }
        for (int i = 0; i < this.bFCardPropertys.Count; i++)
        {
            if (this.bFCardPropertys[i] != null && this.bFCardPropertys[i].GetComponent<UILabel>() != null)
            {
                MainUIGeneral.AddNomalContentOutline(this.bFCardPropertys[i]);
            }
        }
        for (int i = 0; i < this.aFCardPropertys.Count; i++)
        {
            if (this.aFCardPropertys[i] != null && this.aFCardPropertys[i].GetComponent<UILabel>() != null)
            {
                MainUIGeneral.AddNomalContentOutline(this.aFCardPropertys[i]);
            }
        }
        for (int i = 0; i < this.bFCardSkills.Count; i++)
        {
            if (this.bFCardSkills[i] != null && this.bFCardSkills[i].GetComponent<UILabel>() != null)
            {
                MainUIGeneral.AddNomalContentOutline(this.bFCardSkills[i]);
            }
        }
        for (int i = 0; i < this.aFCardSkills.Count; i++)
        {
            if (this.aFCardSkills[i] != null && this.aFCardSkills[i].GetComponent<UILabel>() != null)
            {
                MainUIGeneral.AddNomalContentOutline(this.aFCardSkills[i]);
            }
        }
        for (int i = 0; i < this.materialLabels.Count; i++)
        {
            if (this.materialLabels[i] != null && this.materialLabels[i].GetComponent<UILabel>() != null)
            {
                MainUIGeneral.AddCardBtnContentOutline(this.materialLabels[i]);
            }
        }
        if (this.chargeLabel != null && this.chargeLabel.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(this.chargeLabel);
        }
        if (this.chargeValue != null && this.chargeValue.GetComponent<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(this.chargeValue);
        }
        if (this.backBtn != null && this.backBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(this.backBtn.GetComponentInChildren<UILabel>().gameObject);
        }
        if (this.startBtn != null && this.startBtn.GetComponentInChildren<UILabel>() != null)
        {
            MainUIGeneral.AddNomalContentOutline(this.startBtn.GetComponentInChildren<UILabel>().gameObject);
        }

    }
    /// <summary>
    /// 页面动画绑定
    /// </summary>
    void AddPageAnimation()
    {
        if (base.gameObject.animation == null)
        {
            if (this.pageIn != null && this.pageOut != null)
            {
                Animation pageAnimation = base.gameObject.AddComponent<Animation>();
                pageAnimation.AddClip(this.pageIn, this.pageInName);
                pageAnimation.AddClip(this.pageOut, this.pageOutName);
            }

        }
    }
    /// <summary>
    /// 中间分割线的显示动画
    /// </summary>
    void AddSpliterTween()
    {
        if (this.spliter != null && this.spliter.GetComponent<UISprite>() != null)
        {
            UISprite spliterSprite = this.spliter.GetComponent<UISprite>();
            Color initColor = spliterSprite.color;
            Color startColor = initColor;
            startColor.a = this.basicAlpha;
            Color endColor = initColor;
            endColor.a = this.tweenAlpha;
            TweenColor spliterTween = this.spliter.GetComponent<TweenColor>();
            if (spliterTween != null)
            {
                GameObject.Destroy(spliterTween);
            }
            spliterTween = this.spliter.AddComponent<TweenColor>();
            spliterTween.style = UITweener.Style.PingPong;
            spliterTween.from = startColor;
            spliterTween.to = endColor;
            spliterTween.duration = this.tweenDuration;
            spliterTween.ResetToBeginning();
            spliterTween.Play(true);
        }
    }
    /// <summary>
    /// 添加卡牌层级的UIImageButton
    /// </summary>
    void AddCardButtons()
    {
        // Does nothing without cardBtnPref. The before and after buttons are instantiated beside
        // their position markers, at the markers' local positions. The material buttons go into
        // the grid, named Material0 to Material5, with their center and bottom info hidden.
        if (this.cardBtnPref != null)
        {
            this.bFCardBtn = NGUITools.AddChild(this.bFCardBtnPos.transform.parent.gameObject, this.cardBtnPref);
            this.bFCardBtn.transform.localPosition = this.bFCardBtnPos.transform.localPosition;
            this.aFCardBtn = NGUITools.AddChild(this.aFCardBtnPos.transform.parent.gameObject, this.cardBtnPref);
            this.aFCardBtn.transform.localPosition = this.aFCardBtnPos.transform.localPosition;
            this.materialCardBtns = new List<GameObject>();
            for (int i = 0; i < this.MaxMaterialNum; i++)
            {
                materialCardBtns.Add(NGUITools.AddChild(this.materialCardGrid, this.cardBtnPref));
                materialCardBtns[i].name = "Material" + i.ToString();
                materialCardBtns[i].GetComponent<CardButton>().centerInfo.SetActive(false);
                materialCardBtns[i].GetComponent<CardButton>().bottomInfo.SetActive(false);
            }

            if (this.materialCardGrid != null && this.materialCardGrid.GetComponent<UIGridEx>() != null)
            {
                // Asks the grid to lay out the new buttons.
                this.materialCardGrid.GetComponent<UIGridEx>().repositionNow = true;
            }
        }
    }

    /// <summary>
    /// Places one marker at (-1, 50, -3) under each material label's parent. There must be at least
    /// as many labels as material buttons, because DisplayMaterialInfo indexes both lists by button
    /// index.
    /// </summary>
    private void SetupGoldNeedItems()
    {
        this.goldNeedItems = new List<WidgetsCollector>();
        GameObject goldNeedItemObj = Resources.Load("UILocal/Prefabs/GoldNeedItem") as GameObject;
        for (int i = 0; i < this.materialLabels.Count; i++)
        {
            
            WidgetsCollector temp = NGUITools.AddChild(this.materialLabels[i].transform.parent.gameObject, goldNeedItemObj ).GetComponent<WidgetsCollector>();
            temp.transform.localPosition = new Vector3(-1, 50, -3);
            this.goldNeedItems.Add(temp);
        }
    }

    /// <summary>
    /// 传入数据(完成升星所需的各种数据)
    /// </summary>
    /// <param name="cardOnRankUp"></param>
    /// <param name="cardRankUpData"></param>
    /// <param name="matrialInBag"></param>
    public void ShowCardRankUpPage(Card cardOnRankUp, RankupData cardRankUpData, Dictionary<int, List<Card>> matrialInBag)
    {
        // Only stores the references; Start renders them. Later data changes need
        // RefreshMaterialInfo or UpdateDisplayChargeInfo.
        this.CardOnRankUp = cardOnRankUp;
        this.CardRankUpData = cardRankUpData;
        this.MaterialInBag = matrialInBag;
    }

    #region About Button Enable Control
    private void EnableStartRankUpBtn(bool enable)
    {
        if (this.startBtn != null && this.startBtn.GetComponent<UIImageButton>() != null)
        {
            this.startBtn.GetComponent<UIImageButton>().isEnabled = enable;
        }
    }
    private void EnableCardBtn(bool enable)
    {
        if (this.bFCardBtn != null && this.bFCardBtn.GetComponent<CardButton>() != null)
        {
            this.bFCardBtn.GetComponent<CardButton>().isEnabled = enable;
        }
        if (this.aFCardBtn != null && this.aFCardBtn.GetComponent<CardButton>() != null)
        {
            this.aFCardBtn.GetComponent<CardButton>().isEnabled = enable;
        }
        for (int i = 0; i < this.materialCardBtns.Count; i++)
        {
            if (this.materialCardBtns[i] != null && this.materialCardBtns[i].GetComponent<CardButton>() != null)
            {
                this.materialCardBtns[i].GetComponent<CardButton>().isEnabled = enable;
            }
        }
    }
    private void EnableBackBtn(bool enable)
    {
        if (this.backBtn != null && this.backBtn.GetComponent<UIImageButton>() != null)
        {
            this.backBtn.GetComponent<UIImageButton>().isEnabled = enable;
        }
    }
    /// <summary>
    /// Toggles the start, card and back buttons together. The gold start button is not included.
    /// </summary>
    public void EnableAllButton(bool enable)
    {
        this.EnableStartRankUpBtn(enable);
        this.EnableCardBtn(enable);
        this.EnableBackBtn(enable);
    }
    #endregion
    #region Display
    /// <summary>
    /// Fills the left side for the current card: button, title, level as current/max, four property
    /// values and the skill labels. A null card leaves the side unchanged.
    /// </summary>
    private void DisplayBFCardInfo(Card card)
    {
        if (card != null)
        {
            StringBuilder strSB = new StringBuilder();
            if (this.bFCardBtn != null && this.bFCardBtn.GetComponent<CardButton>() != null)
            {
                this.bFCardBtn.GetComponent<CardButton>().ShowNonLabelButton(card);
            }
            if (this.bFCardName != null && this.bFCardName.GetComponent<UILabel>() != null)
            {
                this.bFCardName.GetComponent<UILabel>().text = MainUIGeneral.FormatString(5000143);
            }
            strSB.Remove(0, strSB.Length);
            strSB.Append(lvStr);
            if (this.bFCardLV != null && this.bFCardLV.GetComponent<UILabel>() != null)
            {
                this.bFCardLV.GetComponent<UILabel>().text = strSB.ToString();
            }
            strSB.Remove(0, strSB.Length);

            strSB.Append((card.Level>10?card.Level.ToString():card.Level.ToString()));

            strSB.Append("/");
            strSB.Append(card.Info.MaxLevel.ToString());
            if (this.bFCardLVValue != null && this.bFCardLVValue.GetComponent<UILabel>() != null)
            {
                this.bFCardLVValue.GetComponent<UILabel>().text = strSB.ToString();
                // The level value turns WarningColor when the card is not at its basic max level.
                if (!card.IsBasicMaxLevel)
                {
                    this.bFCardLVValue.GetComponent<UILabel>().color = MainUIGeneral.WarningColor;
                }

            }

            List<Card> equipmentCards = new List<Card>();
            for (int k = 0; k < card.EquipmentList.Length; k++)
            {
                if (card.EquipmentList[k] != string.Empty && card.EquipmentList[k] != "0")
                {
                    equipmentCards.Add(MainUIGeneral.GetCardbyID(card.EquipmentList[k]));
                }
            }

            CardDataUpgrade tempCardDataUpgrade = new CardDataUpgrade();
            tempCardDataUpgrade.Add(MainUIGeneral.CaculateGroupCardUpgrade_1(card,equipmentCards));

            // Must stay in the same order as propertyStrIDs and the property label list.
            int[] properites = new int[] { card.HealthPoint, card.AttackValue, card.SKillPoint, card.IntPoint };
            for (int i = 0; i < bFCardPropertys.Count; i++)
            {
                if (bFCardPropertys[i] != null && bFCardPropertys[i].GetComponent<UILabel>() != null)
                {
                    bFCardPropertys[i].GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), properites[i]);
                }
            }
            for (int i = 0; i < bFCardSkills.Count; i++)
            {
                // Label i shows skill slot 1 − i, so label 0 shows slot 1 and label 1 shows slot
                // 0. Equipment always uses the Passive text, and when no level info exists the
                // type falls back to 2 − i.
                int currentlevel = card.GetSkillLevel(1 - i);
                SkillLvInfo skillinfo = CommonData.Instance.SkillLvTable.GetLvInfo(card.Info.GetSkillID(1 - i), currentlevel);
                SkillType skillType = SkillType.Passive;
                if (card.Info.Type == CardType.Equipment)
                {
                    skillType = SkillType.Passive;
                }
                else
                {
                    if (skillinfo != null) skillType = (SkillType)skillinfo.m_Type;
                    else skillType = (SkillType)(1 - i + 1);
                }
                strSB.Remove(0, strSB.Length);
                strSB.Append(skillStrs[(int)skillType]);
                if (skillinfo != null)
                {
                    // A level or max marker is appended for every type except the default one and
                    // Capton. The default type gets i + 1 instead, for example 2 on label 1.
                    if (skillType != default(SkillType) && skillType != SkillType.Capton)
                    {
                        if (!card.IsSkillMaxLevel(1 - i))
                        {
                            strSB.Append(lvStr);
                            strSB.Append(currentlevel);
                        }
                        else
                        {
                            strSB.Append(CommonData.Instance.TranslatedString(5000210));
                        }
                    }
                    if (skillType == default(SkillType))
                    {
                        strSB.Append(i + 1);
                    }
                }
                else
                {
                    // With no level info, the whole text becomes noSkillStrs.
                    strSB.Remove(0, strSB.Length);
                    strSB.Append(noSkillStrs);
                }
                
                if (bFCardSkills[i] != null && bFCardSkills[i].GetComponent<UILabel>() != null)
                {
                    bFCardSkills[i].GetComponent<UILabel>().text = strSB.ToString();
                }
            }
        }
    }
    /// <summary>
    /// Fills the right side for the preview card and compares it with cardBF. A non-empty
    /// DisplayPic hides the result: the button is disabled, the name shows "???", and levels,
    /// properties and skill levels show question marks.
    /// </summary>
    private void DisplayAFCardInfo(Card card, Card cardBF)
    {
        string displayPic = CardRankUpData.DisplayPic;
        bool IsDisplayed = !string.IsNullOrEmpty(displayPic);
        if (card != null)
        {
            StringBuilder strSB = new StringBuilder();
            if (this.aFCardBtn != null && this.aFCardBtn.GetComponent<CardButton>() != null)
            {
                this.aFCardBtn.GetComponent<CardButton>().ShowNonLabelButton(card, displayPic);
                if (IsDisplayed) this.aFCardBtn.GetComponent<CardButton>().isEnabled = false;
            }
            // The button's level shows the current card's level, which the preview keeps.
            aFCardBtn.GetComponent<CardButton>().cardLV.text = lvStr + cardBF.Level.ToString();
            if (this.aFCardName != null && this.aFCardName.GetComponent<UILabel>() != null)
            {
                this.aFCardName.GetComponent<UILabel>().text = IsDisplayed ? "???" : card.Info.Name;
                Color[] color1 = new Color[]
                {
                    new Color(1f, 1f, 1f), //白
                    new Color(0f, 0.9019608f, 0f),  //绿
                    new Color(0f, 0.5882353f, 1f), //蓝
                    new Color(1f, 0.43137255f, 1f), //紫
                    new Color(0.98039216f, 1f, 0f), //黄
                    new Color(1f, 0.7058824f, 0f) //橙
                };
                // The name colour comes from the quality parsed from its string form. There are
                // six colours, so quality must be 0 to 5.
                this.aFCardName.GetComponent<UILabel>().color = IsDisplayed ? MainUIGeneral.ContentColor : color1[int.Parse(card.Info.Quality.ToString())];
            }
            strSB.Remove(0, strSB.Length);
            strSB.Append(lvStr);
            if (this.aFCardLV != null && this.aFCardLV.GetComponent<UILabel>() != null)
            {
                this.aFCardLV.GetComponent<UILabel>().text = strSB.ToString();
            }
            strSB.Remove(0, strSB.Length);
            if (!IsDisplayed)
            {
                strSB.Append((cardBF.Level > 10 ? cardBF.Level.ToString() : cardBF.Level.ToString()));
            }
            else
            {
                strSB.Append("??");
            }
            strSB.Append("/");
            strSB.Append(IsDisplayed ? "??" : card.Info.MaxLevel.ToString());
            if (this.aFCardLVValue != null && this.aFCardLVValue.GetComponent<UILabel>() != null)
            {
                this.aFCardLVValue.GetComponent<UILabel>().text = strSB.ToString();

            }
            int[] afterProp = new int[] { card.HealthPoint, card.AttackValue, card.SKillPoint, card.IntPoint };
            int[] beforeProp = new int[]{CardOnRankUp.HealthPoint,CardOnRankUp.AttackValue,CardOnRankUp.SKillPoint,CardOnRankUp.IntPoint};

            List<Card> equipmentCards = new List<Card>();
            for (int k = 0; k < card.EquipmentList.Length; k++)
            {
                if (card.EquipmentList[k] != string.Empty && card.EquipmentList[k] != "0")
                {
                    equipmentCards.Add(MainUIGeneral.GetCardbyID(card.EquipmentList[k]));
                }
            }

            CardDataUpgrade tempCardDataUpgrade = new CardDataUpgrade();
            tempCardDataUpgrade.Add(MainUIGeneral.CaculateGroupCardUpgrade_1(card, equipmentCards));

            for (int i = 0; i < aFCardPropertys.Count; i++)
            {
                int turn = 0;
                // An unchanged value uses the plain string. A higher value uses propWeakStrIDs[i]
                // and a lower one propStrongStrIDs[i]; for example, attack going from 120 to 150
                // uses propWeakStrIDs[1].
                if (afterProp[i] == beforeProp[i])
                {
                    turn = propertyStrIDs[i];
                }
                else
                {
                    turn = afterProp[i] >= beforeProp[i] ? propWeakStrIDs[i] : propStrongStrIDs[i];
                }
                if (aFCardPropertys[i] != null && aFCardPropertys[i].GetComponent<UILabel>() != null)
                {
                    aFCardPropertys[i].GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(turn), IsDisplayed ? "???" : afterProp[i].ToString());
                }
            }
            for (int i = 0; i < aFCardSkills.Count; i++)
            {
                int skilllevel = card.GetSkillLevel(1 - i);
                SkillLvInfo skillinfo = CommonData.Instance.SkillLvTable.GetLvInfo(card.Info.GetSkillID(1 - i), skilllevel);
                SkillType skillType = SkillType.Passive;
                if (card.Info.Type == CardType.Equipment)
                {
                    skillType = SkillType.Passive;
                }
                else
                {
                    if (skillinfo != null) skillType = (SkillType)skillinfo.m_Type;
                    else skillType = (SkillType)(1 - i + 1);
                }
                strSB.Remove(0, strSB.Length);
                strSB.Append(skillStrs[(int)skillType]);
                if (!IsDisplayed)
                {
                    if (skillinfo != null)
                    {
                        if (skillType != default(SkillType) && skillType != SkillType.Capton)
                        {
                            if (!card.IsSkillMaxLevel(1 - i))
                            {
                                strSB.Append(lvStr);
                                strSB.Append(skilllevel);
                            }
                            else
                            {
                                strSB.Append(CommonData.Instance.TranslatedString(5000210));
                            }
                        }
                        if (skillType == default(SkillType))
                        {
                            strSB.Append(i + 1);
                        }
                    }
                    else
                    {
                        strSB.Remove(0, strSB.Length);
                        strSB.Append(noSkillStrs);
                    }
                }
                else
                {
                    // Hidden preview: the skill type name followed by "??" in place of the level.
                    if (skillType != default(SkillType) && skillType != SkillType.Capton)
                    {
                        strSB.Append(lvStr);
                        strSB.Append("??");
                    }
                    if (skillType == default(SkillType))
                    {
                        strSB.Append(i + 1);
                    }
                }
                if (aFCardSkills[i] != null && aFCardSkills[i].GetComponent<UILabel>() != null)
                {
                    aFCardSkills[i].GetComponent<UILabel>().text = strSB.ToString();
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds the material list from MaterialInBag and the current album, then redraws the slots;
    /// OnBack calls it after synthesis.
    /// </summary>
    public void RefreshMaterialInfo()
    {
        this.CardInMaterialPN = this.GenerateMaterialList(this.CardRankUpData,this.MaterialInBag);
        this.DisplayMaterialInfo(this.CardInMaterialPN, this.CardRankUpData);
    }
    /// <summary>
    /// For button i: a material is shown when i is below the list count, an owned material below
    /// LevelRequiredData[i] is disabled, and the combine icon follows MaterialCanCombine. Buttons
    /// past the list are hidden together with their markers and labels. Labels show owned/required
    /// and turn red and disabled when short; for example, 2 of 5 shows a red 2 followed by /5.
    /// </summary>
    private void DisplayMaterialInfo(List<Card> materials,RankupData rankupData)
    {
        for (int i = 0; i < this.materialCardBtns.Count; i++)
        {
            if (this.materialCardBtns[i] != null)
            {
                if (i < materials.Count)
                {
                    CardButton cardB = this.materialCardBtns[i].GetComponent<CardButton>();
                    if (cardB != null)
                    {
                        cardB.ShowNonLabelButton(materials[i]);
                        // Placeholder, not owned: no level check applies.
                        if (materials[i].ID == "-1")
                        {
                        }
                        else if (materials[i].Level < rankupData.LevelRequiredData[i])
                        {
                            cardB.ShowEnableCardState(CardEnable.Disable);
                            //需要文字要改
                            cardB.DisplaycardLVNE();
                        }
                        cardB.DisableStarIcon();
                    }
                    // The marker is hidden below the gold rank-up VIP level or when the material
                    // is owned; otherwise it is left as it is.
                    if (GameApp.Instance.SelfData.vipLevel < CommonData.Instance.GameSettings.SpecialRankUp) 
                    {
                        NGUITools.SetActive(goldNeedItems[i].gameObject, false);
                    }
                    else
                    {
                        if (materials[i].ID != "-1")
                        {
                            NGUITools.SetActive(goldNeedItems[i].gameObject, false);
                        }
                    }
                    if (materialCardBtns[i].activeSelf)
                    {
                        // Only active buttons get the combine icon updated.
                        if (MaterialCanCombine(cardB.ButtonCard))
                        {
                            //Show Plus
                            cardB.rankUpIcon.enabled = true;
                        }
                        else
                        {
                            //Don't Show Plus
                            cardB.rankUpIcon.enabled = false;
                        }
                    }
                }
                else
                {
                    NGUITools.SetActive(this.materialCardBtns[i], false);
                    NGUITools.SetActive(goldNeedItems[i].gameObject, false);
                }
            }
        }

        for (int i = 0; i < materialLabels.Count; i++)
        {
            if (materialLabels[i] != null)
            {
                Vector3 tempPos = materialLabels[i].transform.localPosition;
                // Every redraw moves the labels to y = -15 and z = -15.
                tempPos.y = -15;
                tempPos.z = -15;
                materialLabels[i].transform.localPosition = tempPos;
                CardButton tempCardBtn = this.materialCardBtns[i].GetComponent<CardButton>();
                if (i < materials.Count)
                {
                    int number = 0;
                    // The owned count comes from the first album card with this info ID; without
                    // one it is 0.
                    Card owncard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == materials[i].InfoID);
                    if (owncard != null)
                    {
                        number = owncard.Amount;
                    }
                    if (materialLabels[i].GetComponent<UILabel>() != null)
                    {
                        if(number >= CardRankUpData.Amount[i])
                        {
                        materialLabels[i].GetComponent<UILabel>().text = number.ToString() + "/" + CardRankUpData.Amount[i].ToString();
                        }
                        else 
                        {
                            materialLabels[i].GetComponent<UILabel>().text = "[EE0000]" + number.ToString() + "[EEEEEE]/" + CardRankUpData.Amount[i].ToString();
                            tempCardBtn.ShowEnableCardState(CardEnable.Disable);
                        }
                    }
                }
                else
                {
                    NGUITools.SetActive(materialLabels[i], false);
                }
            }
        }
    }
	//合成按钮是否显示
    bool MaterialCanCombine(Card MaterialCard)
    {
        if (!CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(MaterialCard.InfoID))
        {
            return false;
        }
        else
        {
            bool canCombine = true;
            Card Material1;
            Card Material2;
            Card Material3;
            Card Material4;
            Material1 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment1);
            Material2 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment2);
            Material3 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment3);
            Material4 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment4);
            if (Material1 != null)
            {
                if (GetMaterialCount(Material1) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount1)
                {
                    canCombine = false;
                }
            }
            if (Material2 != null)
            {
                if (GetMaterialCount(Material2) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount2)
                {
                    canCombine = false;
                }
            }
            if (Material3 != null)
            {
                if (GetMaterialCount(Material3) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount3)
                {
                    canCombine = false;
                }
            }
            if (Material4 != null)
            {
                if (GetMaterialCount(Material4) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount4)
                {
                    canCombine = false;
                }
            }
            return canCombine;
        }
    }
    /// <summary>
    /// Returns the amount of the first album card sharing the info ID, or 0 for a null card or when
    /// none exists. Every shortfall calculation in this class goes through it.
    /// </summary>
    int GetMaterialCount(Card card)
    {
			int number = 0;
			if (card == null)
			{
				return number;
			}
			Card owncard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == card.InfoID);
			if (owncard != null)
			{
				number = owncard.Amount;
			}
        return number;
    }

    /// <summary>
    /// Shows the charge and restyles the start button. The material check comes first and the
    /// silver check second; for example, full materials with 800 silver against a charge of 1000
    /// gives the red money text.
    /// </summary>
    private void DisplayChargeInfo(RankupData rankUpData)
    {
        if (this.chargeValue != null && this.chargeValue.GetComponent<UILabel>() != null)
        {
            this.chargeValue.GetComponent<UILabel>().text = rankUpData.m_Charge.ToString();
        }

        if (!this.CheckMaterialList())
        {
            this.startBtn.transform.FindChild("Background").GetComponent<UISprite>().spriteName = REDBUTTONSPRITENAME;
            this.startBtn.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5063003);
            this.startBtn.GetComponentInChildren<UILabel>().effectColor = Color.red;
        }
        else if (this.PlayerMoney < rankUpData.m_Charge)
        {
            this.startBtn.transform.FindChild("Background").GetComponent<UISprite>().spriteName = REDBUTTONSPRITENAME;
            this.startBtn.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5000179);
            this.startBtn.GetComponentInChildren<UILabel>().effectColor = Color.red;
        }
        else
        {
            if (this.chargeValue != null && this.chargeValue.GetComponent<UILabel>() != null)
            {
                chargeValue.GetComponent<UILabel>().color = MainUIGeneral.RewardInfoColor;
            }
            this.startBtn.transform.FindChild("Background").GetComponent<UISprite>().spriteName = GREENBUTTONSPRITENAME;
            this.startBtn.GetComponentInChildren<UILabel>().text = startBtnStr;
            this.startBtn.GetComponentInChildren<UILabel>().effectColor = new Color(0f, 0.396f, 0.133f);
        }
    }
    public void UpdateDisplayChargeInfo()
    {
        this.DisplayChargeInfo(this.CardRankUpData);
    }
    /// <summary>
    /// 当 没有素材时候进行文字贴图
    /// </summary>
    /// <param name="label"></param>
    private void SetupNoMaterialInfo(GameObject label,WidgetsCollector goldNeedItem)
    {
        this.SetupTweenLoop(goldNeedItem.collects[0] as GameObject);
        this.SetupTweenLoop(goldNeedItem.collects[1] as GameObject);
    }

    private void SetupTweenLoop(GameObject item)
    {
        TweenAlpha[] tweens = item.GetComponents<TweenAlpha>();
        if (tweens != null && tweens.Length > 0)
        {
            for (int i = 0; i < tweens.Length; i++)
            {
                GameObject.Destroy(tweens[i]);
            }
        }
        TweenAlpha tweenAlpha = item.AddComponent<TweenAlpha>();
        tweenAlpha.style = UITweener.Style.PingPong;
        tweenAlpha.from = 1.0f;
        tweenAlpha.to = 0.3f;
        tweenAlpha.duration = 1.0f;
        EventDelegate.Add(tweenAlpha.onFinished, this.TweenReset);
        tweenAlpha.Play(true);
    }

    private void TweenFinish()
    {
        this.SetupTweenLoop(base.gameObject);
    }
    private void TweenReset()
    {
        TweenAlpha[] tweens = base.gameObject.GetComponents<TweenAlpha>();
        if (tweens != null && tweens.Length > 0)
        {
            for (int i = 0; i < tweens.Length; i++)
            {
                tweens[i].ResetToBeginning();
                tweens[i].Play(true);
            }
        }
    }
    private IEnumerator TweenDelay(UITweener tween, float delay)
    {
        yield return new WaitForSeconds(delay);
        tween.ResetToBeginning();
        tween.Play(true);
    }
    #endregion
    #region Generate Information
    /// <summary>
    /// Placeholder for an unowned card: level 1, every skill level 1 and ID "-1", the value other
    /// methods test for.
    /// </summary>
    private Card GenerateDefaultCard(int cardID)
    {
        Card defaultCard = new Card();
        defaultCard.Info = CommonData.Instance.FindCardInfo(cardID);
        defaultCard.Level = 1;
        for (int i = 0; i < defaultCard.SkillLevelList.Length; i++)
        {
            defaultCard.SkillLevelList[i] = 1;
        }
        defaultCard.ID = "-1";
        return defaultCard;
    }
    /// <summary>
    /// Builds one card per nonzero material ID, in order. It uses the album card when the bag has
    /// that ID and the album holds the card; otherwise it uses a placeholder. The bag is copied
    /// first, but only its keys are consulted.
    /// </summary>
    private List<Card> GenerateMaterialList(RankupData rankUpData, Dictionary<int, List<Card>> materialInBag)
    {
        List<Card> materialList = new List<Card>();
        Dictionary<int, List<Card>> materialDic = new Dictionary<int, List<Card>>();
        foreach (int i in materialInBag.Keys)
        {
            List<Card> tempList = new List<Card>();
            tempList.AddRange(materialInBag[i]);
            materialDic.Add(i, tempList);
        }


        for (int i = 0; i < rankUpData.Materials.Count; i++)
        {
            if (rankUpData.Materials[i] != 0)
            {
                Card tempCard = GenerateDefaultCard(rankUpData.Materials[i]);
                if (materialDic.ContainsKey(rankUpData.Materials[i]))
                {
                    Card material = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == rankUpData.Materials[i]);
                    if (material != null)
                    {
                        tempCard = material;
                    }
                }
                materialList.Add(tempCard);
            }
        }
        return materialList;
    }
    /// <summary>
    /// 根据条件来判断升星按钮是否能按下
    /// </summary>
    /// <param name="rankUpCard"></param>
    /// <param name="rankUpData"></param>
    /// <param name="materialList"></param>
    /// <param name="playerMoney"></param>
    private void UpdateStarRankBtnState(Card rankUpCard, RankupData rankUpData, List<Card> materialList, int playerMoney)
    {
        bool canRankUp = true;
        int consumption = System.Convert.ToInt32(GameApp.Instance.ActivityData.RankupFeeBonus * rankUpData.Charge);
        if (playerMoney < consumption)
        {
            canRankUp = false;
        }
        if (canRankUp && !rankUpCard.IsBasicMaxLevel)
        {
            canRankUp = false;
        }
        
        if (canRankUp)
        {
            for (int i = 0; i < materialList.Count; i++)
            {
                if (materialList[i].ID == "-1" || materialList[i].Level < rankUpData.LevelRequiredData[i])
                {
                    canRankUp = false;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// True when every listed material exists in the album with at least Amount[i]; an empty list
    /// gives true. It reads CardInMaterialPN, so that list must already be built.
    /// </summary>
    private bool CheckMaterialList()
    {
        bool result = true;
        for (int i = 0; i < CardInMaterialPN.Count; i++)
        {
            if (GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == CardInMaterialPN[i].InfoID) == null)
                return false;
            if(GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == CardInMaterialPN[i].InfoID).Amount < CardRankUpData.Amount[i])
                return false;
        }
        return result;
    }
    private bool CheckMoneyEnough()
    {
        // Equality is enough: silver equal to Charge passes.
        return GameApp.Instance.SelfData.SilverCoin >= CardRankUpData.Charge;
    }
    #endregion

    #region Page Animatoin

    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {
        if (base.gameObject.animation != null)
        {
            base.gameObject.animation.Play(pageInName);
        }
        base.StartFunction(fn, durationTime);
    }
    /// <summary>
    /// Plays the page-out clip when an Animation exists, then calls the base with a duration of 0
    /// whatever durationTime is.
    /// </summary>
    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
        if (base.gameObject.animation != null)
        {
            base.gameObject.animation.Play(pageOutName);
        }
        base.LeaveFunction(fn, 0f);
    }

    public override void LeaveFunction(UIPageEventHandler fn)
    {
        this.LeaveFunction(fn, this.animationDuration);
    }

    #endregion
    #region Messages Sender
    /// <summary>
    /// Back handler: takes the shared click gate, advances the course step and calls OnBackFN
    /// directly, without the shrink animation.
    /// </summary>
    private void OnBackClick(GameObject go)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
            if (this.OnBackFN != null)
            {
                this.OnBackFN(this);
            }
        }
    }
    /// <summary>
    /// Uses its own gate, IsVipRankUpClickBtn, with BtnVipRankUpClickCD. When every material is
    /// already owned in full, it shows an info box and stops. Otherwise it totals the gold price of
    /// each placeholder material and asks for confirmation, running StartGoldRankup on OK. Example:
    /// two placeholders priced 30 and 50 give 80.
    /// </summary>
    private void OnGoldRankup(GameObject go)
    {
        if (!GameApp.Instance.SelfData.IsVipRankUpClickBtn)
        {
            GameApp.Instance.SelfData.IsVipRankUpClickBtn = true;
            Main.Instance.BtnVipRankUpClickCD();
            if (this.CheckMaterialList())
            {
                UIMessageBox.Show(this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
                    MainUIGeneral.FormatString(5001083),
                    MainUIGeneral.FormatString(5001085),
                    MainUIGeneral.FormatString(5000014), null
                );
                return;
            }
            else
            {
                int goldConsume = 0;
                for (int i = 0; i < this.CardInMaterialPN.Count; i++)
                {
                    if (this.CardInMaterialPN[i].ID == "-1")
                    {
                        goldConsume += CommonData.Instance.CardGoldPriceTable.FindGoldPrice(this.CardInMaterialPN[i].InfoID);
                    }
                }

                UIMessageBox.Show(this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
                    MainUIGeneral.FormatString(5001083),
                    string.Format(MainUIGeneral.FormatString(5001084), goldConsume.ToString()),
                    MainUIGeneral.FormatString(5000014), this.StartGoldRankup,
                    MainUIGeneral.FormatString(5000023), null
                );
            }

        }
    }
    /// <summary>
    /// Recomputes the same total at confirm time and compares it with gold. If gold is short it
    /// offers the gold store; otherwise it runs OnRankUpClick as if the gold button had been
    /// clicked.
    /// </summary>
    private void StartGoldRankup()
    {
        int currentGoldNumber = (int)GameApp.Instance.SelfData.GoldCoin;
        int goldConsume = 0;
        for (int i = 0; i < this.CardInMaterialPN.Count; i++)
        {
            if (this.CardInMaterialPN[i].ID == "-1")
            {
                goldConsume += CommonData.Instance.CardGoldPriceTable.FindGoldPrice(this.CardInMaterialPN[i].InfoID);
            }
        }
        if (currentGoldNumber < goldConsume)
        {
            UIMessageBox.Show(this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
                    MainUIGeneral.FormatString(5001083),
                    MainUIGeneral.FormatString(5001087),
                    MainUIGeneral.FormatString(5000014), this.EnterBuyGoldPage,MainUIGeneral.FormatString(5006007), null
                );
        }
        else
        {
            this.OnRankUpClick(this.goldStartBtn);
        }
    }
    /// <summary>
    /// Common end of both routes. isGoldRankup is set from the source button, and only the normal
    /// route requires full materials. A material in a card group, a valuable material or too little
    /// silver then aborts with a message, checked in that order. Otherwise the course step, the
    /// sound and OnStartRankUpFN follow.
    /// </summary>
    private void OnRankUpClick(GameObject go)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (go == this.goldStartBtn) this.isGoldRankup = true;
            else this.isGoldRankup = false;

            if (!IsGoldRankup && !this.CheckMaterialList())
            {
                Tip = NGUITools.AddChild(WaringPos, Resources.Load("UILocal/Prefabs/AllTipLabel") as UnityEngine.GameObject);
                Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5006003));
                WaringPos.layer = UnityEngine.LayerMask.NameToLayer("Default");
                foreach (Transform cTransform in WaringPos.GetComponentsInChildren<Transform>(true))
                {
                    cTransform.gameObject.layer = WaringPos.layer;
                }
            }
            else
            {
                for (int i = 0; i < this.CardInMaterialPN.Count; i++)
                {
                    // Placeholders are passed with their ID "-1".
                    if (GameApp.Instance.SelfData.CheckIDInCardGroup(this.CardInMaterialPN[i].ID))
                    {
                        GameAudioManager.PlaySound("Sound/UI/UI_fail");
                        UIMessageBox.Show(this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(), 
                            MainUIGeneral.FormatString(5000201),
                            MainUIGeneral.FormatString(5006201),
                            MainUIGeneral.FormatString(5000014), null);
                        return;
                    }
                }
                for (int i = 0; i < this.CardInMaterialPN.Count; i++)
                {
                    if (this.CardInMaterialPN[i].Valuable)
                    {
                        GameAudioManager.PlaySound("Sound/UI/UI_fail");
                        UIMessageBox.Show(this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
                            MainUIGeneral.FormatString(5000201), 
                            MainUIGeneral.FormatString(5006202),
                            MainUIGeneral.FormatString(5000014), null);
                        return;
                    }
                }
                // Silver is checked on both routes; a shortage offers the silver store through
                // EnterBuyMoneyPage.
                if (!this.CheckMoneyEnough())
                {
                    GameAudioManager.PlaySound("Sound/UI/UI_fail");
                    UIMessageBox.Show(this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
                        MainUIGeneral.FormatString(5006005),
                        MainUIGeneral.FormatString(5006006),
                        MainUIGeneral.FormatString(5000608), this.EnterBuyMoneyPage, MainUIGeneral.FormatString(5000661), null
                        );
                    return;
                }

                CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
                if (isGoldRankup)
                    GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash");
                else
                    GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash_3");
                if (this.OnStartRankUpFN != null)
                {
                    this.OnStartRankUpFN(this);
                }
            }
        }

    }
    private void OnBFCardBtnClick(GameObject go)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
            // Stores the tapped button's card so the OnCardBtnFN receiver can read it.
            this.CardOnShowInfo = go.GetComponent<CardButton>().ButtonCard;
            if (this.OnCardBtnFN != null)
            {
                this.OnCardBtnFN(this);
            }
        }
    }
    private void OnAFCardBtnClick(GameObject go)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
            // Same as the before-card handler, but reads the card on the after button.
            this.CardOnShowInfo = go.GetComponent<CardButton>().ButtonCard;
            if (this.OnCardBtnFN != null)
            {
                this.OnCardBtnFN(this);
            }
        }
    }
    /// <summary>
    /// Finds the required amount by info ID, with the last match winning, and passes the card and
    /// amount to OnRankUpDropGuide. The amount stays 0 when no material matches.
    /// </summary>
    private void OnMaterialClick(GameObject go)
    {
        int amount = 0;
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
            this.CardOnShowInfo = go.GetComponent<CardButton>().ButtonCard;
            for (int i = 0; i < CardInMaterialPN.Count; i++)
            {
                if (this.CardOnShowInfo.InfoID == CardInMaterialPN[i].InfoID)
                {
                    amount = this.CardRankUpData.Amount[i];
                }

            }
            if (this.OnRankUpDropGuide != null)
            {
                this.OnRankUpDropGuide(this, this.CardOnShowInfo, amount);
            }
        }
    }
    private void EnterBuyMoneyPage()
    {
        if (this.OnEnterStoreFN != null)
        {
            this.OnEnterStoreFN(this);
        }
    }
    private void EnterBuyGoldPage()
    {
        if (this.OnEnterGoldStoreFN != null)
        {
            this.OnEnterGoldStoreFN(this);
        }
    }
    #endregion

    /// <summary>
    /// 清理OPoint
    /// </summary>
    private void OnDestroy()
    {
        // Releases this page's entries through MRelease when Unity destroys the component.
        MRelease.ClearAllObjectPoint(this);
    }
}
