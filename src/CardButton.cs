/*
 * Draws one card slot in an NGUI grid: the icon texture, the quality frame and background, the
 * camp icon, the level, the star sprite, the center and bottom labels and a darkening mask, and it
 * reacts to press, drag and long-press. Callers pick one of the Show* entry points. Each of them
 * first sets ButtonCard, EnableState, IsUsing and CurrentSort, then runs the same chain: reset the
 * center tweens, reset the label color, and draw the center label, level, bottom label, icon and
 * mask. Icon textures load through the static ABAssetModel shared by every instance, or through a
 * Resources.LoadAsync coroutine. When a non-empty texture arrives, SetBlood may overlay battle
 * state, but only while the static ShowBlood flag is set. The reward flip schedules timed Invoke
 * callbacks, and SpeedUpRewardAnimation cancels and reschedules them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CardButton : MonoBehaviour
{
    #region events
    /// <summary>
    /// Callback that receives the button itself; OnRewardAniFinish uses it once the reward reveal
    /// has finished.
    /// </summary>
    public delegate void ButtonEvent(CardButton cb);

    /// <summary>
    /// Signature for OnButtonDrag, which OnDrag forwards with NGUI's drag delta.
    /// </summary>
    public delegate void DragEvent(Vector2 delta);

    /// <summary>
    /// Signature for OnNotDrag, which OnCardButtonLongPress invokes before it opens any detail
    /// view.
    /// </summary>
    public delegate void NotDrag();

    /// <summary>
    /// Signature for OnButtonPress, which OnPress forwards with the press state.
    /// </summary>
    public delegate void PressEvent(bool isPress);
    #endregion

    #region field
    /// <summary>
    /// Instance of the flip effect that StartPlayReward spawns as a child. FinishRewardSFX destroys
    /// it and sets it back to null.
    /// </summary>
    private UnityEngine.GameObject rewardSFX;
    /// <summary>
    /// Copied from card.Info.Camp each time ShowCardIcon draws a non-null card. It is not reset
    /// when an empty slot is drawn.
    /// </summary>
    public int campId;

    /// <summary>
    /// Card currently shown. It is null for the empty, remove and ISP layouts, and the
    /// card-specific paths dereference it without checks.
    /// </summary>
    private Game.Card _ButtonCard;
    public Game.Card QualityBtnCard;

    /// <summary>
    /// Backing field for EnableState. ShowEnableCardState also writes it while toggling the mask.
    /// </summary>
    private CardEnable _enableState;

    private bool _isUsing;

    private SortType _currentSort;

    /// <summary>
    /// StartPlayReward sets this to false and SpeedUpRewardAnimation sets it to true. It is read
    /// through IsSpeedUp.
    /// </summary>
    private bool _isSpeedUp;

    /// <summary>
    /// Owner account passed to DisplayCardInfoForEnemy when a general card is long-pressed outside
    /// the gacha page.
    /// </summary>
    private long _accountID;

    /// <summary>
    /// Surpass label, created on first need by AddSurpassPointLabel and reused after that; null
    /// until then.
    /// </summary>
    private UILabel _surpassPoint;

    /// <summary>
    /// Easing curve given to the ping-pong alpha tween in SetupCenterNormalTween.
    /// </summary>
    public AnimationCurve SkillCurve;

    /// <summary>
    /// Needs a UITexture component; every icon load writes its texture there.
    /// </summary>
    public GameObject cardIcon;
    public GameObject campIcon;

    public GameObject rankIcon;
    /// <summary>
    /// Its UISprite is switched on by the guild reward and atlas layouts when the card is not
    /// Normal, unless dead_icon is showing.
    /// </summary>
    public GameObject blocker;
    /// <summary>
    /// Toggled by EnableStater; every Show* layout ends by hiding it.
    /// </summary>
    public GameObject stater;
    public GameObject bottomInfo;
    public GameObject starIcon;
    /// <summary>
    /// Level text, built as a translated prefix plus the level; ShowCardLV decides whether it is
    /// visible.
    /// </summary>
    public UILabel cardLV;
    /// <summary>
    /// Backs CardAmountText and is filled by ShowCardAmound. Both assume it is assigned in the
    /// inspector.
    /// </summary>
    public UILabel _cardAmount;

    public UISprite cardLVBackGround;

    public UILabel refineLv;
    public UISprite refineLvBackGround;

    public UISprite rankUpIcon;
    public UISprite BackgroundSprite;
    public UISprite ForegroundSprite;
    /// <summary>
    /// Overlay shown for any non-Normal state and for the marked states of SetBlood and
    /// ShowDeadCardButton. It is tested with Unity's bool conversion before use.
    /// </summary>
    public GameObject MaskObject;
    public GameObject TipObj;

    public GameObject centerInfo;
    /// <summary>
    /// Set by StartRewardButtonAnimation and called from RewardDisplayFinish with this button.
    /// </summary>
    public ButtonEvent OnRewardAniFinish;
    /// <summary>
    /// Its UIPanel hosts the ticket reward popup that opens on long-press of a Ticket card.
    /// </summary>
    public GameObject RewardGrid;
    /// <summary>
    /// Its UIPanel is passed to UIMessageBox.ShowCardDetail for fragment, item and equipment cards.
    /// </summary>
    public GameObject parent;
    /// <summary>
    /// While this object is active, the blocker sprite stays off in the guild reward and atlas
    /// layouts.
    /// </summary>
    public GameObject dead_icon;

    /// <summary>
    /// Set to card.InfoID as text by the guild member, guild reward and atlas layouts.
    /// </summary>
    public string id;
    public DragEvent OnButtonDrag;
    public PressEvent OnButtonPress;
    public NotDrag OnNotDrag;

    /// <summary>
    /// ShowCardButton(Game.Card) checks for this card ID and draws such a card as the remove slot.
    /// </summary>
    public static string removeCardID = "RemoveCard";

    /// <summary>
    /// Static, so every CardButton queues icon loads and reward effect loads on the same model.
    /// </summary>
    private static ABAssetModel assetModel = new ABAssetModel();

    /// <summary>
    /// Static switch. While it is true, each non-empty icon that finishes loading runs SetBlood.
    /// </summary>
    public static bool ShowBlood = false;

    private UILabel centerLabel;

    private UILabel bottomLabel;

    private UISprite starSprite;

    /// <summary>
    /// Records the last value passed to EnableAllButtonEvent.
    /// </summary>
    private bool btnMsgFlag = true;

    /// <summary>
    /// These field initializers run when the component is constructed, so CommonData.Instance must
    /// already be available by then.
    /// </summary>
    private string removeStr = CommonData.Instance.TranslatedString(5000153);
    private string usingStr = CommonData.Instance.TranslatedString(5000223);
    private string sameElementStr = CommonData.Instance.TranslatedString(5000191);
    private string maxLvStr = CommonData.Instance.TranslatedString(5000192);
    private string expUpStr = CommonData.Instance.TranslatedString(5000193);
    private string countNEStr = CommonData.Instance.TranslatedString(5000206);
    private string lvNEStr = CommonData.Instance.TranslatedString(5000207);
    private string usedStr = "????";

    /// <summary>
    /// Indexed by card.Info.Camp in ShowCardIcon, so only camps 0 to 4 are valid. Any other value
    /// throws an IndexOutOfRangeException.
    /// </summary>
    private string[] campIconName = new[] { string.Empty, "k02_p19_1", "k02_p20_1", "k02_p21_1", "k02_p18_1" };

    /// <summary>
    /// Page name pushed on the page manager when a long-press opens the card info view.
    /// </summary>
    private string infoPageName = "UICardInfoPage";


    /// <summary>
    /// Full alpha used as the bright end of the center color tween.
    /// </summary>
    private float basicAlpha = 1;
    /// <summary>
    /// Length in seconds of each fade. With tweenDelay 2, AddCenterLabelTween holds from 0 to 2 s,
    /// fades out from 2 to 3 s and fades back from 3 to 4 s.
    /// </summary>
    private float tweenDuration = 1f;
    private float tweenDelay = 2;

    public UIButton uiButton;
    public int chooseCount = 0;

    public GameObject DurableGroup;

    public UISprite friendSkillActivedSprite;

    /// <summary>
    /// Background sprite used when ShowCardIcon draws an empty slot.
    /// </summary>
    private string sBGSprite = "kf_k02_p21a";
    /// <summary>
    /// Foreground overlay for the specific Usage codes listed in ShowCardIcon.
    /// </summary>
    private string sFragmentSprite = "ICON_patch_mask";
    /// <summary>
    /// Foreground overlay for cards of type Fragment.
    /// </summary>
    private string sSoulSprite = "ICON_Equipment013_5";

    /// <summary>
    /// When true, Start skips AddCardButtonEvent, so the caller has to wire clicks itself, for
    /// example with ChangeCardButtonMessage or AddCBEvent.
    /// </summary>
    public bool dontAddCardButtonEvent = false;
    /// <summary>
    /// When true, a long-press on a general opens AtlasCardInfo with a default card for the InfoID
    /// instead of the owner's card.
    /// </summary>
    public bool isGachaPage = false;


    #endregion

    #region property

    /// <summary>
    /// Gives other code the same static loader these buttons use.
    /// </summary>
    public static ABAssetModel AssetModel
    {
        get { return CardButton.assetModel; }
    }

    /// <summary>
    /// Tells whether the running reward animation was sped up.
    /// </summary>
    public bool IsSpeedUp
    {
        get { return this._isSpeedUp; }
    }

    public Game.Card ButtonCard
    {
        get { return this._ButtonCard; }
        set { this._ButtonCard = value; }
    }

    public CardEnable EnableState
    {
        get { return this._enableState; }
        set { this._enableState = value; }
    }

    public bool IsUsing
    {
        get { return this._isUsing; }
        set { this._isUsing = value; }
    }

    public long AccountID
    {
        get { return this._accountID; }
        set { this._accountID = value; }
    }

    private SortType CurrentSort
    {
        get { return this._currentSort; }
        set { this._currentSort = value; }
    }

    private bool IsDebug
    {
        get { return Game.GameApp.Instance.IsDebug; }
    }

    /// <summary>
    /// A new opaque white Color on every read; the alpha takes Color's default of 1.
    /// </summary>
    public Color NormalColor
    {
        get
        {
            return new Color(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// A new dark grey, 30% per channel, with alpha 1.
    /// </summary>
    public Color DisableColor
    {
        get
        {
            return new Color(0.3f, 0.3f, 0.3f);
        }
    }

    /// <summary>
    /// Icon loaded for empty slots. _OnCardIconGet checks for a texture of this same name to hide
    /// the mask instead of running SetBlood.
    /// </summary>
    public string EnptyIconName
    {
        get { return "k02_p33"; }
    }

    /// <summary>
    /// Texture that ShowISPIcon loads from Texture/Icon/.
    /// </summary>
    private string ISPIconName
    {
        get { return "operatot_icon"; }
    }

    /// <summary>
    /// Mirrors the collider's enabled flag. The getter returns false when there is no collider. The
    /// setter does nothing without a collider and only writes when the value changes.
    /// </summary>
    public bool isEnabled
    {
        get
        {
            Collider coll = collider;
            return coll && coll.enabled;
        }
        set
        {
            Collider coll = collider;

            if (!coll)
                return;

            if (coll.enabled != value)
            {
                coll.enabled = value;
            }
        }
    }
    #endregion

    /// <summary>
    /// Name of an icon whose async load has not finished. While it is non-empty, OnEnable restarts
    /// the load; LoadIcon clears it when it ends.
    /// </summary>
    string _iconName = string.Empty;

    /// <summary>
    /// Passes straight through to the _cardAmount label, which must be assigned.
    /// </summary>
    public string CardAmountText
    {
        get { return _cardAmount.text; }
        set { _cardAmount.text = value; }
    }

    #region MonoBehaviour-------------
    /// <summary>
    /// Caches the label and sprite components. It builds a star sprite when none was assigned, so
    /// the star code later can use starIcon and starSprite without null checks.
    /// </summary>
    void Awake()
    {
        if (centerInfo != null)
        {
            centerLabel = centerInfo.GetComponent<UILabel>();
        }

        if (bottomInfo != null)
        {
            bottomLabel = bottomInfo.GetComponent<UILabel>();
        }

        if (starIcon != null)
        {
            starSprite = starIcon.GetComponent<UISprite>();
            starIcon.SetActive(false);
        }
        else
        {
            // The generated star sits at local (0, -45, -0.5) under this button with depth 38 and
            // stays hidden until a star is drawn.
            starIcon = new GameObject("starIcon");
            starIcon.layer = LayerMask.NameToLayer("GUI");
            starIcon.transform.parent = transform;
            starIcon.transform.localPosition = new Vector3(0, -45, -0.5f);
            starSprite = starIcon.AddComponent<UISprite>();
            // The as cast leaves the atlas null if the loaded asset is not a UIAtlas.
            starSprite.atlas = Resources.Load("UILocal/AtlasObject/n1_Common", typeof(UIAtlas)) as UIAtlas;
            starSprite.spriteName = string.Empty;
            starSprite.MakePixelPerfect();
            starSprite.depth = 38;
            starIcon.SetActive(false);
        }

        // Passing true includes inactive children, so hidden parts such as the new star also join
        // this object's layer.
        foreach (Transform child in this.gameObject.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = this.gameObject.layer;
        }
    }

    void Start()
    {
        // The layer copy is repeated here, which also covers children added or layer changes made
        // between Awake and Start.
        foreach (Transform child in this.gameObject.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = this.gameObject.layer;
        }

        AddBottomLabelTween();

        // The click handler is wired in Start, after the inspector flags are known;
        // dontAddCardButtonEvent suppresses it.
        if (!dontAddCardButtonEvent)
        {
            AddCardButtonEvent();
        }
    }

    /// <summary>
    /// Called after an icon texture arrives, so the battle overlay is drawn over an icon that has
    /// finished loading.
    /// </summary>
    private void ChangeBloodStatus()
    {
        if (ShowBlood)
        {
            SetBlood();
        }
    }

    /// <summary>
    /// Marks the card as spent for battle rosters. It does nothing unless the parent has
    /// ExpeditionGroupCardButton or BCGroupCardButton, and it needs a parent and a non-null
    /// ButtonCard. Stored expedition state keyed by card ID wins. Otherwise generals get full HP
    /// from FightingFormula and equipment gets BloodValue 1 with State 0. The active Pvp.rule then
    /// decides which cards get the translated label, the hidden level and the mask.
    /// </summary>
    public void SetBlood()
    {

        if (this.gameObject.transform.parent.GetComponent<ExpeditionGroupCardButton>() == null && this.gameObject.transform.parent.GetComponent<BCGroupCardButton>() == null)
        {
            return;
        }
        Debug.Log("SetBlood");
        // Clears any earlier mark before deciding: empty text, level shown, mask hidden.
        centerInfo.GetComponent<UILabel>().text = string.Empty;
        cardLV.gameObject.SetActive(true);
        if (MaskObject)
            MaskObject.SetActive(false);
        // The stored State feeds both BloodValue and State, so remaining HP and the display value
        // stay equal.
        if (PvpRankBattle.ExpeditionStates().ContainsKey(this.ButtonCard.ID))
        {
            this.ButtonCard.BloodValue = PvpRankBattle.ExpeditionStates()[this.ButtonCard.ID].State;
            this.ButtonCard.State = PvpRankBattle.ExpeditionStates()[this.ButtonCard.ID].State;
            this.ButtonCard.MaxState = PvpRankBattle.ExpeditionStates()[this.ButtonCard.ID].MaxState;
        }
        else
        {
            if (this.ButtonCard.Info.Type == Game.CardType.General)
            {
                // All three values come from the same GetCardPower call pattern, so a general
                // without stored state starts at full HP.
                this.ButtonCard.BloodValue = FightingFormula.GetCardPower(this.ButtonCard, null, Game.GameApp.Instance.SelfData.MilitarySaintLevel).Hp;
                this.ButtonCard.State = FightingFormula.GetCardPower(this.ButtonCard, null, Game.GameApp.Instance.SelfData.MilitarySaintLevel).Hp;
                this.ButtonCard.MaxState = FightingFormula.GetCardPower(this.ButtonCard, null, Game.GameApp.Instance.SelfData.MilitarySaintLevel).Hp;
            }
            else if (this.ButtonCard.Info.Type == Game.CardType.Equipment)
            {
                // With State 0, the durability check below marks this equipment only when
                // EquipDurable returns 0 or less. For example, a threshold of 5 gives 5 <= 0,
                // which is false, so it stays unmarked.
                this.ButtonCard.BloodValue = 1f;
                this.ButtonCard.State = 0;
                this.ButtonCard.MaxState = 0;
            }
        }

        Debug.Log("pvp rule:" + Pvp.rule.ToString());
        // Under this rule a general is judged by its DicMemberState flag instead of its HP.
        if (Pvp.rule == Pvp.PvpRule.MoneyMoney)
        {
            if (this.ButtonCard.Info.Type == Game.CardType.General)
            {
                // A State of 1 in DicMemberState marks the general with the same label, layout and
                // mask as a general with no HP under other rules.
                if (PvpRankBattle.DicMemberState.ContainsKey(this.ButtonCard.ID) && PvpRankBattle.DicMemberState[this.ButtonCard.ID].State == 1)
                {
                    AddCenterLabelTween(MainUIGeneral.UsingLabelColor);
                    centerInfo.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5070011);
                    centerInfo.GetComponent<UILabel>().lineWidth = 60;
                    centerInfo.transform.localPosition = new Vector3(0, -7, -10);
                    cardLV.gameObject.SetActive(false);
                    if (MaskObject)
                        MaskObject.SetActive(true);
                }
            }
            else if (this.ButtonCard.Info.Type == Game.CardType.Equipment)
            {
                // Equipment is marked once the quality's durability threshold is at or below the
                // card's State, and its BloodValue is then zeroed.
                if (CommonData.Instance.GameSettings.EquipDurable(this.ButtonCard.Info.Quality) <= this.ButtonCard.State)
                {
                    AddCenterLabelTween(MainUIGeneral.UsingLabelColor);
                    this.ButtonCard.BloodValue = 0;
                    centerInfo.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5070012);
                    centerInfo.GetComponent<UILabel>().lineWidth = 60;
                    centerInfo.transform.localPosition = new Vector3(0, -7, -10);
                    if (MaskObject)
                        MaskObject.SetActive(true);
                }
            }
        }
        else
        {
            if (this.ButtonCard.Info.Type == Game.CardType.General)
            {
                // Under other rules a general is marked only below max and at zero or less.
                // MaxState 1000 with State 0 is marked. MaxState 0 with State 0 is not, because 0
                // < 0 fails.
                if (this.ButtonCard.State < this.ButtonCard.MaxState)
                {

                    if (this.ButtonCard.State <= 0)
                    {
                        AddCenterLabelTween(MainUIGeneral.UsingLabelColor);
                        centerInfo.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5070011);
                        centerInfo.GetComponent<UILabel>().lineWidth = 60;
                        centerInfo.transform.localPosition = new Vector3(0, -7, -10);
                        cardLV.gameObject.SetActive(false);
                        if (MaskObject)
                            MaskObject.SetActive(true);
                    }

                }
            }
            else if (this.ButtonCard.Info.Type == Game.CardType.Equipment)
            {
                // Same durability test and layout as in the MoneyMoney branch.
                if (CommonData.Instance.GameSettings.EquipDurable(this.ButtonCard.Info.Quality) <= this.ButtonCard.State)
                {
                    AddCenterLabelTween(MainUIGeneral.UsingLabelColor);
                    this.ButtonCard.BloodValue = 0;
                    centerInfo.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5070012);
                    centerInfo.GetComponent<UILabel>().lineWidth = 60;
                    centerInfo.transform.localPosition = new Vector3(0, -7, -10);
                    if (MaskObject)
                        MaskObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns the bottom label to opaque white, which undoes the yellow max-level tint that
    /// ShowButtomLabelInfo may have applied.
    /// </summary>
    public virtual void InitializeLabelColor()
    {
        if (bottomLabel != null)
        {
            bottomLabel.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Picks an outline by what the center label holds. The text from format ID 5000158, which
    /// DisplayEquiCard sets, gets the normal outline. Other text gets the using or the non-using
    /// card outline.
    /// </summary>
    public virtual void AddLabelEffect()
    {
        if (centerLabel != null && centerLabel.text == MainUIGeneral.FormatString(5000158))
        {
            MainUIGeneral.AddNomalContentOutline(centerInfo);
        }
        else if (centerLabel != null)
        {
            if (IsUsing)
                MainUIGeneral.AddCardBtnUsingContentOutline(centerInfo);
            else
                MainUIGeneral.AddCardBtnContentOutline(centerInfo);
        }
        if (bottomLabel != null)
            MainUIGeneral.AddCardBtnContentOutline(bottomInfo);
    }

    #endregion

    #region Tween

    /// <summary>
    /// Replaces any TweenAlpha on the bottom label with a ping-pong that swings toward 0.5 alpha
    /// over tweenDuration. It is skipped when bottomInfo has no UILabel.
    /// </summary>
    private void AddBottomLabelTween()
    {
        if (bottomInfo != null && bottomInfo.GetComponent<UILabel>() != null)
        {
            TweenAlpha tween = bottomInfo.GetComponent<TweenAlpha>();
            // Unity's Destroy takes effect at the end of the frame; the component added next is a
            // separate new tween.
            if (tween != null)
                Destroy(tween);

            tween = bottomInfo.AddComponent<TweenAlpha>();
            tween.style = UITweener.Style.PingPong;
            tween.to = 0.5f;
            tween.duration = tweenDuration;
            tween.ResetToBeginning();
            tween.Play(true);
        }
    }

    /// <summary>
    /// Builds a three-part TweenColor sequence on the center label, but only if none exists yet, so
    /// repeated calls do not stack. The third tween holds full alpha for 2 s, the first fades 1 to
    /// 0.3 from 2 to 3 s, and the second fades back from 3 to 4 s. Each plays once.
    /// </summary>
    private void AddCenterLabelTween(Color labelColor)
    {
        if (centerInfo != null && centerInfo.GetComponent<UILabel>() != null)
        {
            // Returns at the first TweenColor found; the existing sequence is left as it is.
            TweenColor[] tweens = centerInfo.GetComponents<TweenColor>();
            foreach (TweenColor tween in tweens)
            {
                if (tween != null)
                {
                    return;
                }
            }

            UILabel label = centerInfo.GetComponent<UILabel>();

            // The color is set first so that both endpoints share its RGB and differ only in
            // alpha: basicAlpha against 0.3.
            label.color = labelColor;
            Color tempcolor = label.color;
            Color color1 = tempcolor;
            color1.a = basicAlpha;
            Color color2 = tempcolor;
            color2.a = 0.3f;

            TweenColor Tween = centerInfo.AddComponent<TweenColor>();
            Tween.style = UITweener.Style.Once;
            Tween.from = color1;
            Tween.to = color2;
            Tween.delay = tweenDelay;
            Tween.duration = tweenDuration;
            Tween.Play(true);

            Tween = centerInfo.AddComponent<TweenColor>();
            Tween.style = UITweener.Style.Once;
            Tween.from = color2;
            Tween.to = color1;
            Tween.delay = tweenDelay + tweenDuration;
            Tween.duration = tweenDuration;
            Tween.Play(true);

            Tween = centerInfo.AddComponent<TweenColor>();
            Tween.style = UITweener.Style.Once;
            Tween.from = color1;
            Tween.to = color1;
            // This hold covers the delay window. ResetToBeginning shows the label at full alpha
            // straight away instead of its previous color.
            Tween.duration = tweenDelay;
            Tween.ResetToBeginning();
            Tween.Play(true);
        }
    }

    /// <summary>
    /// Replaces the center TweenAlpha with an endless ping-pong between 1 and 0.3 alpha.
    /// DisplaycardLVNE, DisplayEquiCard and DisplayCenterInfoWithID use it.
    /// </summary>
    private void AddNormalCenterTween()
    {
        if (centerInfo != null)
        {
            TweenAlpha tween = centerInfo.GetComponent<TweenAlpha>();
            if (tween != null)
                Destroy(tween);

            tween = centerInfo.AddComponent<TweenAlpha>();
            tween.style = UITweener.Style.PingPong;
            tween.from = 1f;
            tween.to = 0.3f;
            tween.ResetToBeginning();
            tween.Play(true);
        }
    }

    /// <summary>
    /// Same replace-and-pulse as AddNormalCenterTween, applied to any label's object;
    /// AddSurpassPointLabel uses it when it creates the surpass label.
    /// </summary>
    private void AddNormalLabelTween(UILabel label)
    {
        if (label != null)
        {
            TweenAlpha tween = label.gameObject.GetComponent<TweenAlpha>();
            if (tween != null)
                Destroy(tween);

            tween = label.gameObject.AddComponent<TweenAlpha>();
            tween.style = UITweener.Style.PingPong;
            tween.from = 1f;
            tween.to = 0.3f;
            tween.ResetToBeginning();
            tween.Play(true);
        }
    }

    /// <summary>
    /// Alpha counterpart of AddCenterLabelTween: hidden from 0 to 2 s, fades in from 2 to 3 s,
    /// fades out from 3 to 4 s. It does nothing if tweenObj already has any TweenAlpha.
    /// </summary>
    private void SetupCenterTween(GameObject tweenObj)
    {
        TweenAlpha[] tweens = tweenObj.GetComponents<TweenAlpha>();
        foreach (TweenAlpha tween in tweens)
        {
            if (tween != null)
            {
                return;
            }
        }

        TweenAlpha Tween = tweenObj.AddComponent<TweenAlpha>();
        Tween.style = UITweener.Style.Once;
        Tween.from = 0f;
        Tween.to = 1f;
        Tween.delay = tweenDelay;
        Tween.duration = tweenDuration;
        Tween.Play(true);

        Tween = tweenObj.AddComponent<TweenAlpha>();
        Tween.style = UITweener.Style.Once;
        Tween.from = 1f;
        Tween.to = 0f;
        Tween.delay = tweenDelay + tweenDuration;
        Tween.duration = tweenDuration;
        Tween.Play(true);

        Tween = tweenObj.AddComponent<TweenAlpha>();
        Tween.style = UITweener.Style.Once;
        Tween.from = 0f;
        Tween.to = 0f;
        Tween.duration = tweenDelay;
        Tween.ResetToBeginning();
        Tween.Play(true);
    }

    /// <summary>
    /// Replaces the TweenAlpha on tweenObj with a looping fade from 0 to 1 shaped by SkillCurve,
    /// each leg lasting tweenDuration.
    /// </summary>
    private void SetupCenterNormalTween(GameObject tweenObj)
    {
        if (tweenObj != null)
        {
            TweenAlpha tween = tweenObj.GetComponent<TweenAlpha>();
            if (tween != null)
                Destroy(tween);

            tween = tweenObj.AddComponent<TweenAlpha>();
            tween.style = UITweener.Style.PingPong;
            tween.animationCurve = SkillCurve;
            tween.from = 0f;
            tween.to = 1f;
            tween.duration = tweenDuration;
            tween.ResetToBeginning();
            tween.Play(true);
        }
    }

    /// <summary>
    /// The tween argument is not read. The method rewinds and replays every TweenColor on
    /// centerInfo, which restarts the whole color sequence.
    /// </summary>
    private void UsingTweenLoop(UITweener tween)
    {
        TweenColor[] tweens = centerInfo.GetComponents<TweenColor>();
        foreach (TweenColor twi in tweens)
        {
            if (twi != null)
            {
                twi.ResetToBeginning();
                twi.Play(true);
            }
        }
    }

    /// <summary>
    /// Rewinds and replays every TweenAlpha on the object of the tween passed in.
    /// </summary>
    private void UsingTweenCenterLoop(UITweener tween)
    {
        TweenAlpha[] tweens = tween.gameObject.GetComponents<TweenAlpha>();
        foreach (TweenAlpha twi in tweens)
        {
            if (twi != null)
            {
                twi.ResetToBeginning();
                twi.Play(true);
            }
        }
    }

    #endregion

    #region SetupUI
    /// <summary>
    /// Wires a UIButtonMessageEx that calls OnCardButtonLongPress on this object on click, with a
    /// 0.3 s long-press. It is skipped without Main, while Main is in long-press mode, or on the
    /// named cross PvP page. Each call adds another component.
    /// </summary>
    public void AddCardButtonEvent()
    {
        if (Main.Instance != null && !Main.Instance.isLongPress)
        {
            if (Main.Instance.PageManager.GetTopPage().Name == "CrossPvpContingenPage")
                return;
            UIButtonMessageEx btnMessageEx = gameObject.AddComponent<UIButtonMessageEx>();
            btnMessageEx.trigger = UIButtonMessageEx.Trigger.OnClick;
            btnMessageEx.target = this.gameObject;
            btnMessageEx.longPressDuration = 0.3f;
            btnMessageEx.functionName = "OnCardButtonLongPress";
        }
    }

    /// <summary>
    /// Adds a handler that calls OnCardButtonLongPress on this object. If a UIButtonMessage is
    /// already present it triggers on press, otherwise on press or click. It always adds a new
    /// component.
    /// </summary>
    public void AddCBEvent()
    {
        UIButtonMessageEx btnMessageEx = gameObject.AddComponent<UIButtonMessageEx>();
        btnMessageEx.trigger = GetComponent<UIButtonMessage>() != null ? UIButtonMessageEx.Trigger.OnPress : UIButtonMessageEx.Trigger.OnPressOrClick;
        btnMessageEx.target = this.gameObject;
        btnMessageEx.longPressDuration = 0.3f;
        btnMessageEx.functionName = "OnCardButtonLongPress";
    }

    /// <summary>
    /// Retargets the first UIButtonMessageEx on this object so it calls fnName on parent. One is
    /// added if missing, and the trigger keeps whatever value the component has. Nothing happens
    /// without a parent, without Main, or during a long-press.
    /// </summary>
    public void ChangeCardButtonMessage(GameObject parent, string fnName)
    {
        if (parent != null && Main.Instance != null && !Main.Instance.isLongPress)
        {
            UIButtonMessageEx btnMessageEx = gameObject.GetComponent<UIButtonMessageEx>();
            if (btnMessageEx == null)
            {
                gameObject.AddComponent<UIButtonMessageEx>();
                btnMessageEx = gameObject.GetComponent<UIButtonMessageEx>();
            }
            if (btnMessageEx != null)
            {
                btnMessageEx.target = parent;
                btnMessageEx.longPressDuration = 0.3f;
                btnMessageEx.functionName = fnName;
            }
        }
    }

    /// <summary>
    /// Draws an empty slot: no card, Normal state, camp sort, empty icon and cleared labels.
    /// </summary>
    public void ShowCardButton()
    {
        
        this.ButtonCard = null;
        EnableState = CardEnable.Normal;
        this.IsUsing = false;
        this.CurrentSort = SortType.Camp;

        // IsUsing was just set to false, so the reset always runs here. The check only matters in
        // overloads that take isUsing.
        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowCardLV(this.ButtonCard);
        ShowButtomLabelInfo(this.ButtonCard, this.CurrentSort);
        ShowCardIcon(this.ButtonCard);
        ShowEnableCardState(this.EnableState);
        EnableStater(false);
    }

    /// <summary>
    /// Draws the card, then after five frames retargets its click to funName on parent. By then
    /// Start has run, so a handler added by AddCardButtonEvent is retargeted instead of a second
    /// one being created.
    /// </summary>
    public void ShowGuildMemberCardButton(Game.Card card, GameObject parent, string funName, bool enable)
    {
        ShowGuildMemberCardButton(card, enable);
        CDaemon.CallAfterFrames(5, () =>
        {
            ChangeCardButtonMessage(parent, funName);
        });
    }

    /// <summary>
    /// The enable flag chooses Normal or Disable, which decides the mask. The card must be non-null
    /// because its InfoID is read at the end.
    /// </summary>
    public void ShowGuildMemberCardButton(Game.Card card, bool enable = true)
    {
        this.ButtonCard = card;
        EnableState = CardEnable.Disable;
        if(enable){
            EnableState = CardEnable.Normal;
        }
        this.IsUsing = false;
        this.CurrentSort = SortType.Camp;

        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowCardLV(this.ButtonCard);
        ShowButtomLabelInfo(this.ButtonCard, this.CurrentSort);
        ShowCardIcon(this.ButtonCard);
        ShowEnableCardState(this.EnableState);
        EnableStater(false);
        id = card.InfoID.ToString();
        ButtonCard = card;
    }

    /// <summary>
    /// Like the guild member layout, but the bottom label step is skipped, bottomInfo is hidden and
    /// the amount label is shown. A disabled card also gets the blocker sprite unless dead_icon is
    /// active.
    /// </summary>
    public void ShowGuildRewardCardButton(Game.Card card, bool enable)
    {
        this.ButtonCard = card;
        EnableState = CardEnable.Disable;
        if (enable)
        {
            EnableState = CardEnable.Normal;
        }
        this.IsUsing = false;
        this.CurrentSort = SortType.Camp;

        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowCardLV(this.ButtonCard);
        ShowCardIcon(this.ButtonCard);
        ShowEnableCardState(this.EnableState);
        if (EnableState != CardEnable.Normal && blocker != null && blocker.GetComponent<UISprite>() != null)
        {
            if (dead_icon != null)
            {
                if (!dead_icon.activeSelf)
                {
                    blocker.GetComponent<UISprite>().enabled = true;
                }
            }
            else
            {
                blocker.GetComponent<UISprite>().enabled = true;
            }
        }
        EnableStater(false);
        id = card.InfoID.ToString();
        bottomInfo.SetActive(false);
        _cardAmount.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows or hides the level text and its background after the atlas layout; both references
    /// must be assigned.
    /// </summary>
    public void ShowAtlasCardButton(Game.Card card, bool enable, bool showLv)
    {
        ShowAtlasCardButton(card, enable);
        if (showLv)
        {
            cardLV.enabled = true;
            cardLVBackGround.enabled = true;
        }
        else
        {
            cardLV.enabled = false;
            cardLVBackGround.enabled = false;
        }
    }

    /// <summary>
    /// The level step is left out, so the level keeps its previous visibility unless the showLv
    /// overload sets it. The card must be non-null.
    /// </summary>
    public void ShowAtlasCardButton(Game.Card card, bool enable)
    {
        this.ButtonCard = card;
        EnableState = CardEnable.Disable;
        if (enable)
        {
            EnableState = CardEnable.Normal;
        }
        this.IsUsing = false;
        this.CurrentSort = SortType.Camp;

        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowCardIcon(this.ButtonCard);
        ShowEnableCardState(this.EnableState);
        if (EnableState != CardEnable.Normal && blocker != null && blocker.GetComponent<UISprite>() != null)
        {
            if (dead_icon != null)
            {
                if (!dead_icon.activeSelf)
                {
                    blocker.GetComponent<UISprite>().enabled = true;
                }
            }
            else
            {
                blocker.GetComponent<UISprite>().enabled = true;
            }
        }
        EnableStater(false);
        id = card.InfoID.ToString();
        bottomInfo.SetActive(false);
    }

    /// <summary>
    /// The card must be non-null. A card whose ID equals removeCardID takes the remove layout and
    /// is kept as ButtonCard.
    /// </summary>
    public void ShowCardButton(Game.Card card)
    {
        if (card.ID == removeCardID)
        {
            ShowRemoveButtonWithCard(card);
        }
        else
        {
            this.ButtonCard = card;
            EnableState = CardEnable.Normal;
            this.IsUsing = false;
            this.CurrentSort = SortType.Camp;

            if (!this.IsUsing)
            {
                ResetCenterLabelTweenEffect();
            }

            InitializeLabelColor();
            ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
            ShowCardLV(this.ButtonCard);
            ShowButtomLabelInfo(this.ButtonCard, this.CurrentSort);
            ShowCardIcon(this.ButtonCard);
            ShowEnableCardState(this.EnableState);
            EnableStater(false);
        }
    }

    /// <summary>
    /// Draws the card as fallen and retargets its click after five frames. IsUsing is forced to
    /// true, so ShowCenterLabelInfo starts the color pulse. The label text, font, outline and
    /// position are then overwritten with translated string 5070011 in yellow with a red outline.
    /// </summary>
    public void ShowDeadCardButton(Property prop, GameObject parent, string funName, bool asyncLoad = false)
    {
        this.ButtonCard = prop.card;
        EnableState = prop.enableState;
        IsUsing = true;
        this.CurrentSort = prop.sortType;
        this.AccountID = prop.accountID;

        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowButtomLabelInfo(this.ButtonCard, this.CurrentSort);
        ShowEnableCardState(this.EnableState);
        ShowCardIcon(this.ButtonCard, prop.displayPic, false,asyncLoad);
        // When prop.isAmountShow is true, ShowCardAmound reads ButtonCard.Info, so the card must
        // be set.
        ShowCardAmound(prop.isAmountShow);

        if (bottomLabel != null && !prop.isBottomShow)
        {
            bottomLabel.text = string.Empty;
        }
        EnableStater(false);

        // For a non-null card the three color tweens already exist from ShowCenterLabelInfo, so
        // this call returns without adding more.
        AddCenterLabelTween(MainUIGeneral.UsingLabelColor);
        // Assumes centerInfo holds a UILabel. Depth 40 and z -10 keep the text in front of the
        // icon and mask.
        UILabel label = centerInfo.GetComponent<UILabel>();
        label.text = CommonData.Instance.TranslatedString(5070011);
        label.fontSize = 24;
        label.overflowMethod = UILabel.Overflow.ResizeFreely;
        label.alignment = NGUIText.Alignment.Automatic;
        label.keepCrispWhenShrunk = UILabel.Crispness.Never;
        label.effectStyle = UILabel.Effect.Outline;
        label.effectColor = Color.red;
        label.effectDistance = new Vector2(2, 2);
        label.color = Color.yellow;
        label.lineWidth = 60;
        label.depth = 40;
        centerInfo.transform.localPosition = new Vector3(0, -7, -10);

        cardLV.gameObject.SetActive(false);
        if (MaskObject)
            MaskObject.SetActive(true);

        // The retarget waits five frames, for the same reason as in ShowGuildMemberCardButton.
        CDaemon.CallAfterFrames(5, () =>
        {
            ChangeCardButtonMessage(parent, funName);
        });
    }

    /// <summary>
    /// Same fallen-card layout without the deferred click retarget.
    /// </summary>
    public void ShowDeadCardButton(Property prop, bool asyncLoad = false)
    {
        this.ButtonCard = prop.card;
        EnableState = prop.enableState;
        IsUsing = true;
        this.CurrentSort = prop.sortType;
        this.AccountID = prop.accountID;

        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowButtomLabelInfo(this.ButtonCard, this.CurrentSort);
        ShowEnableCardState(this.EnableState);
        ShowCardIcon(this.ButtonCard, prop.displayPic, false, asyncLoad);
        ShowCardAmound(prop.isAmountShow);

        if (bottomLabel != null && !prop.isBottomShow)
        {
            bottomLabel.text = string.Empty;
        }

        EnableStater(false);

        AddCenterLabelTween(MainUIGeneral.UsingLabelColor);
        UILabel label = centerInfo.GetComponent<UILabel>();
        label.text = CommonData.Instance.TranslatedString(5070011);
        label.fontSize = 24;
        label.overflowMethod = UILabel.Overflow.ResizeFreely;
        label.alignment = NGUIText.Alignment.Automatic;
        label.keepCrispWhenShrunk = UILabel.Crispness.Never;
        label.effectStyle = UILabel.Effect.Outline;
        label.effectColor = Color.red;
        label.effectDistance = new Vector2(2, 2);
        label.color = Color.yellow;
        label.lineWidth = 60;
        label.depth = 40;
        centerInfo.transform.localPosition = new Vector3(0, -7, -10);

        cardLV.gameObject.SetActive(false);
        if (MaskObject)
            MaskObject.SetActive(true);
    }

    /// <summary>
    /// Draws through the Property overload with asyncLoad false, then retargets the click to
    /// funName on parent five frames later.
    /// </summary>
    public void ShowCardButton(Property prop, GameObject parent, string funName, bool asyncLoad = false)
    {
        ShowCardButton(prop, false);

        CDaemon.CallAfterFrames(5, () =>
        {
            ChangeCardButtonMessage(parent, funName);
        });
    }

    /// <summary>
    /// Copies every display choice from prop. The bottom label is drawn first and then blanked when
    /// isBottomShow is false. The star set by ShowButtomLabelInfo stays visible.
    /// </summary>
    public void ShowCardButton(Property prop, bool asyncLoad = false)
    {
        this.ButtonCard = prop.card;
        EnableState = prop.enableState;
        this.IsUsing = prop.isUsing;
        this.CurrentSort = prop.sortType;
        this.AccountID = prop.accountID;

        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowCardLV(this.ButtonCard);
        ShowButtomLabelInfo(this.ButtonCard, this.CurrentSort);
        ShowEnableCardState(this.EnableState);
        // A non-empty prop.displayPic replaces the card's own head icon.
        ShowCardIcon(this.ButtonCard, prop.displayPic, false, asyncLoad);
        ShowCardAmound(prop.isAmountShow);

        if (bottomLabel != null && !prop.isBottomShow)
        {
            bottomLabel.text = string.Empty;
        }

        EnableStater(false);
    }

    /// <summary>
    /// forceRank0 goes to ShowCardIcon, where fragment cards get the quality 0 frame and background
    /// instead of their own.
    /// </summary>
    public void ShowCardButton(Game.Card card, CardEnable enableState, bool isUsing, SortType sortType, bool forceRank0 = false)
    {
        this.ButtonCard = card;
        EnableState = enableState;
        this.IsUsing = isUsing;
        this.CurrentSort = sortType;

        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowCardLV(this.ButtonCard);
        ShowButtomLabelInfo(this.ButtonCard, this.CurrentSort);
        ShowCardIcon(this.ButtonCard, "", forceRank0);
        ShowEnableCardState(this.EnableState);
        EnableStater(false);
    }

    /// <summary>
    /// Draws with the Rank sort, blanks the bottom text, then redraws the star with an AddStart
    /// offset that overrides the star drawn without one. For example, Star 3 with AddStart 2 gives
    /// "star05". A null card just leaves the star hidden.
    /// </summary>
    public void ShowNonLabelButton(Game.Card card, string displayPic = "", bool isUsing = false, int AddStart = 0)
    {
        this.ButtonCard = card;
        EnableState = CardEnable.Normal;
        this.IsUsing = isUsing;
        this.CurrentSort = SortType.Rank;

        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowCardLV(this.ButtonCard);
        ShowButtomLabelInfo(this.ButtonCard, this.CurrentSort);
        ShowCardIcon(this.ButtonCard, displayPic);
        ShowEnableCardState(this.EnableState);

        if (bottomLabel != null)
        {
            bottomLabel.text = string.Empty;
        }
        if (card != null)
        {
            ShowButtonRank(card, AddStart);

        }
        EnableStater(false);
    }

    /// <summary>
    /// Shortcut that keeps the head icon and leaves IsUsing false.
    /// </summary>
    public void ShowNonLabelButton(Game.Card card, int AddStart)
    {
        ShowNonLabelButton(card, string.Empty, false, AddStart);
    }


    /// <summary>
    /// Empty slot whose center label shows removeStr in MainUIGeneral.RemoveColor.
    /// </summary>
    public void ShowRemoveButton()
    {
        this.ButtonCard = null;
        EnableState = CardEnable.Normal;
        this.IsUsing = false;
        this.CurrentSort = SortType.Camp;

        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowCardLV(this.ButtonCard);
        ShowButtomLabelInfo(this.ButtonCard, this.CurrentSort);
        ShowCardIcon(this.ButtonCard);
        ShowEnableCardState(this.EnableState);

        if (centerLabel != null)
        {
            centerLabel.text = removeStr;
            centerLabel.color = MainUIGeneral.RemoveColor;
        }

        EnableStater(false);
    }

    /// <summary>
    /// Keeps the card as ButtonCard but draws every part as if it were null, so the slot looks
    /// empty except for removeStr. The label keeps its current color.
    /// </summary>
    public void ShowRemoveButtonWithCard(Game.Card card)
    {
        this.ButtonCard = card;
        EnableState = CardEnable.Normal;
        this.IsUsing = false;
        this.CurrentSort = SortType.Camp;

        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(null, this.IsUsing);
        ShowCardLV(this.ButtonCard);
        ShowButtomLabelInfo(null, this.CurrentSort);
        ShowCardIcon(null);
        ShowEnableCardState(this.EnableState);

        if (centerLabel != null)
        {
            centerLabel.text = removeStr;
        }

        EnableStater(false);
    }

    #region RewardButton

    /// <summary>
    /// Uses ShowRewardIcon, a quality-based placeholder icon, instead of the card's own icon.
    /// DisplayTrueReward swaps in the real icon during the flip.
    /// </summary>
    public void ShowRewardIconButton(Game.Card card)
    {
        this.ButtonCard = card;
        EnableState = CardEnable.Normal;
        this.IsUsing = false;
        this.CurrentSort = SortType.Camp;

        if (!this.IsUsing)
        {
            ResetCenterLabelTweenEffect();
        }

        InitializeLabelColor();
        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowCardLV(this.ButtonCard);
        ShowButtomLabelInfo(this.ButtonCard, this.CurrentSort);
        ShowRewardIcon(ButtonCard);
        ShowEnableCardState(this.EnableState);

        if (bottomLabel != null)
        {
            bottomLabel.text = string.Empty;
        }

        EnableStater(false);
    }

    #region SkillUpIconTweenSetting

    public void SetupSkillUpIcon(bool enable)
    {
    }

    #endregion

    /// <summary>
    /// Stores the finish callback and requests the flip effect from the shared asset model;
    /// StartPlayReward receives the loaded asset.
    /// </summary>
    public void StartRewardButtonAnimation(ButtonEvent onFinish)
    {
        OnRewardAniFinish = onFinish;
        assetModel.GetAsset("UILocal/SFX/card_FlipFlash", StartPlayReward);
    }

    #endregion

    /// <summary>
    /// Draws the fixed ISP icon with no card. The center tweens are reset before state is set, and
    /// the label color is not reset.
    /// </summary>
    public void ShowISPIconButton()
    {
        ResetCenterLabelTweenEffect();

        this.ButtonCard = null;
        EnableState = CardEnable.Normal;
        this.IsUsing = false;
        this.CurrentSort = SortType.Camp;

        ShowCenterLabelInfo(this.ButtonCard, this.IsUsing);
        ShowCardLV(this.ButtonCard);
        ShowButtomLabelInfo(this.ButtonCard, this.CurrentSort);
        ShowISPIcon();
        ShowEnableCardState(this.EnableState);
        EnableStater(false);
    }

    /// <summary>
    /// When IsActivity is false, the amount label keeps its previous state. Otherwise Usage/100
    /// chooses the result: Usage 900312 gives 9003 and hides the amount; Usage 100501 gives 1005
    /// and shows the card's Amount.
    /// </summary>
    public void ShowCardAmound(bool IsActivity)
    {
        if (!IsActivity)
            return;
        List<int> cards = new List<int>() { 9001, 9002, 9003, 9004, 9005 };
        if (!cards.Contains(this.ButtonCard.Info.Usage / 100))
        {
            this._cardAmount.gameObject.SetActive(true);
            this._cardAmount.text = this.ButtonCard.Amount.ToString();
        }
        else
        {
            this._cardAmount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// NGUITools.SetActive toggles the stater object together with its children.
    /// </summary>
    public void EnableStater(bool enable)
    {
        if (stater != null)
        {
            NGUITools.SetActive(stater, enable);
        }
    }

    /// <summary>
    /// Showing builds or refreshes the label from ButtonCard; hiding only disables the label if it
    /// exists.
    /// </summary>
    public void EnableSurpassPoint(bool enable)
    {
        if (enable)
        {
            AddSurpassPointLabel(this.ButtonCard);
        }
        else if (_surpassPoint != null)
        {
            _surpassPoint.enabled = false;
        }
    }

    #region showInfo

    /// <summary>
    /// The using text and the pulsing color appear only when a card is present and isUsing is true.
    /// Otherwise the label is blanked, and with no card nothing else is touched.
    /// </summary>
    private void ShowCenterLabelInfo(Game.Card card, bool isUsing)
    {
        if (card == null)
        {
            if (centerLabel != null)
            {
                centerLabel.text = string.Empty;
            }
        }
        else if (centerLabel != null)
        {
            centerLabel.text = isUsing ? usingStr : string.Empty;

            if (isUsing)
            {
                AddCenterLabelTween(MainUIGeneral.UsingLabelColor);
            }
        }
    }

    /// <summary>
    /// For the Rank, GotTime and Camp sorts the star sprite is drawn for generals, for equipment
    /// with Usage/100 from 9001 to 9003, and for Usage/100 of 9005; other cards and sorts hide it.
    /// Star 7 gives "star07" and Star 12 gives "star12". The bottom text then comes from
    /// GenerateButtomInfoStr, which also redraws the star for the star sorts.
    /// </summary>
    private void ShowButtomLabelInfo(Game.Card card, SortType type)
    {
        if (card == null)
        {
            if (bottomLabel != null)
            {
                bottomLabel.text = string.Empty;
            }
        }
        else
        {
            if (type == SortType.Rank || type == SortType.GotTime || type == SortType.Camp)
            {
                if (card.Info.Type == Game.CardType.General)
                {
                    // starIcon and starSprite are never null here, because Awake creates them when
                    // they are missing.
                    starIcon.SetActive(true);
                    if (card.Star < 10)
                    {
                        starSprite.spriteName = "star0" + card.Star.ToString();
                    }
                    else
                    {
                        starSprite.spriteName = "star" + card.Star.ToString();
                    }
                    starSprite.MakePixelPerfect();
                }
                else if (card.Info.Usage / 100 > 9000 && card.Info.Usage / 100 < 9004 && card.Info.Type == Game.CardType.Equipment)
                {
                    starIcon.SetActive(true);
                    if (card.Star < 10)
                    {
                        starSprite.spriteName = "star0" + card.Star.ToString();
                    }
                    else
                    {
                        starSprite.spriteName = "star" + card.Star.ToString();
                    }
                    starSprite.MakePixelPerfect();
                }
                else if (card.Info.Usage / 100 == 9005)
                {
                    starIcon.SetActive(true);
                    // The "00" format pads to two digits, so Star 5 also gives "star05", the same
                    // as the two-branch form.
                    starSprite.spriteName = "star" + card.Star.ToString("00");
                    starSprite.MakePixelPerfect();
                }
                else
                {
                    starIcon.SetActive(false);
                }
            }
            else
            {
                starIcon.SetActive(false);
            }

            if (bottomLabel != null)
            {
                bottomLabel.enabled = true;
                bottomLabel.text = GenerateButtomInfoStr(card, type);
                // With the camp sort, a max-level card turns the bottom label yellow.
                // InitializeLabelColor restores white on the next draw.
                if (type == SortType.Camp && card.IsMaxLevel)
                {
                    bottomLabel.color = new Color(255f / 255f, 255f / 255f, 0 / 255f);
                }
            }
        }
    }

    /// <summary>
    /// Same star rules as ShowButtomLabelInfo, plus an AddStart offset. The branch is chosen from
    /// the unshifted Star: Star 3 with AddStart 2 gives "star05". The 9005 branch uses Star alone.
    /// </summary>
    public void ShowButtonRank(Game.Card card, int AddStart = 0)
    {
        if (card.Info.Type == Game.CardType.General)
        {
            starIcon.SetActive(true);
            if (card.Star < 10)
            {
                starSprite.spriteName = "star0" + (card.Star + AddStart).ToString();
            }
            else
            {
                starSprite.spriteName = "star" + (card.Star + AddStart).ToString();
            }
            starSprite.MakePixelPerfect();
        }
        else if (card.Info.Usage / 100 > 9000 && card.Info.Usage / 100 < 9004 && card.Info.Type == Game.CardType.Equipment)
        {
            starIcon.SetActive(true);
            if (card.Star < 10)
            {
                starSprite.spriteName = "star0" + (card.Star + AddStart).ToString();
            }
            else
            {
                starSprite.spriteName = "star" + (card.Star + AddStart).ToString();
            }
            starSprite.MakePixelPerfect();
        }
        else if (card.Info.Usage / 100 == 9005)
        {
            starIcon.SetActive(true);
            starSprite.spriteName = "star" + card.Star.ToString("00");
            starSprite.MakePixelPerfect();
        }
        else
        {
            starIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Any state other than Normal shows the mask, and the state is recorded either way.
    /// </summary>
    public void ShowEnableCardState(CardEnable enable)
    {
        if (enable == CardEnable.Normal)
        {
            if (MaskObject)
                MaskObject.SetActive(false);
            EnableState = enable;
        }
        else
        {
            if (MaskObject)
                MaskObject.SetActive(true);
            EnableState = enable;
        }
    }

    /// <summary>
    /// The level is shown for generals and for cards with Usage/100 from 9001 to 9010 as a
    /// translated prefix plus the level. For 9005 the text becomes "+" and Level - 1, so Level 3
    /// gives "+2" and Level 1 gives empty text. The refine level is always hidden. A null card
    /// hides everything.
    /// </summary>
    private void ShowCardLV(Game.Card card)
    {
        if (card != null)
        {
            if (cardLV != null)
            {
                if ((card.Info.Usage / 100 > 9000 && card.Info.Usage / 100 < 9011) || card.Info.Type == Game.CardType.General)
                {
                    cardLV.enabled = true;
                    cardLV.text = CommonData.Instance.TranslatedString(5061113) + card.Level.ToString();
                }
                else
                    cardLV.enabled = false;
                if (card.Info.Usage / 100 == 9005)
                {
                    cardLV.text = card.Level > 1 ? "+" + (card.Level - 1).ToString() : string.Empty;
                }
            }

            if (cardLVBackGround != null)
            {
                if ((card.Info.Usage / 100 > 9000 && card.Info.Usage / 100 < 9011) || card.Info.Type == Game.CardType.General)
                {
                    cardLVBackGround.enabled = true;
                }
                else
                    cardLVBackGround.enabled = false;
            }
            if (refineLv != null)
            {
                refineLv.enabled = false;
                // The refine background is assumed to be assigned whenever refineLv is.
                refineLvBackGround.enabled = false;
            }
        }
        else if (card == null)
        {
            if (refineLv != null)
            {
                refineLv.enabled = false;
                refineLvBackGround.enabled = false;
            }
            if (cardLV != null)
            {
                cardLV.enabled = false;
            }
            if (cardLVBackGround != null)
            {
                cardLVBackGround.enabled = false;
            }
        }
    }

    /// <summary>
    /// Loads the head icon, or displayPic when given, and draws the frame and background from the
    /// card's QualityValue through GameSettings. Fragments use quality 0 when forceRank0 is true.
    /// The camp icon shows only for Fragment and General cards, and the foreground overlay marks
    /// fragments and the listed Usage codes. A null card gets the empty icon and background with
    /// every extra hidden.
    /// </summary>
    private void ShowCardIcon(Game.Card card, string displayPic = "", bool forceRank0 = false, bool asyncLoad = false)
    {
        if (card != null)
        {
            if (ForegroundSprite != null)
            {
                // The overlay is hidden first, so only the types matched further down turn it back
                // on.
                ForegroundSprite.enabled = false;
            }
            _GetCardIconAsset(string.IsNullOrEmpty(displayPic) ? card.Info.Appearance.HeadIcon : displayPic, asyncLoad);

            if (rankIcon != null && rankIcon.GetComponent<UISprite>() != null)
            {
                rankIcon.GetComponent<UISprite>().enabled = true;
                rankIcon.GetComponent<UISprite>().spriteName =
                    forceRank0 && card.IsFragment ?
                    GameSettings.Instance.QualityFrameIcon(0) :
                    RankSprieNameGenerater(card);
            }
            if (BackgroundSprite != null)
            {
                BackgroundSprite.spriteName = forceRank0 && card.IsFragment ? GameSettings.Instance.QualityBackground(0) : RankBgSprieNameGenerater(card);
            }
            if (campIcon != null && campIcon.GetComponent<UISprite>() != null)
            {
                if (card.Info.Type == Game.CardType.Fragment || card.Info.Type == Game.CardType.General)
                {
                    campIcon.GetComponent<UISprite>().enabled = true;
                
                }
                else
                    campIcon.GetComponent<UISprite>().enabled = false;
                // The camp sprite name is written even when the icon stays hidden, so the camp
                // must still be within campIconName's range.
                campIcon.GetComponent<UISprite>().spriteName = campIconName[card.Info.Camp];
            }

            if (ForegroundSprite != null)
            {
                if (card.Info.Type == Game.CardType.Fragment)
                {
                    ForegroundSprite.enabled = true;
                    ForegroundSprite.spriteName = sSoulSprite;
                }
                else if (card.Info.Usage == 900007 || card.Info.Usage == 900009 || card.Info.Usage / 100 == 9011 || card.Info.Usage / 100 == 9012 || card.Info.Usage / 100 == 9013 || card.Info.Usage / 100 == 9014)
                {
                    ForegroundSprite.enabled = true;
                    ForegroundSprite.spriteName = sFragmentSprite;
                }
            }
            // Tickets hide the level and camp icon; these references are used without null checks
            // here.
            if (card.Info.Type == Game.CardType.Ticket)
            {
                cardLV.enabled = false;
                cardLVBackGround.enabled = false;
                campIcon.GetComponent<UISprite>().enabled = false;
            }
            campId = card.Info.Camp;
        }
        else
        {
            // The empty icon always loads synchronously through the asset model.
            _GetCardIconAsset(EnptyIconName);

            if (rankIcon != null && rankIcon.GetComponent<UISprite>() != null)
            {
                rankIcon.GetComponent<UISprite>().enabled = false;
            }

            if (BackgroundSprite != null)
            {
                BackgroundSprite.spriteName = sBGSprite;
            }

            if (campIcon != null && campIcon.GetComponent<UISprite>() != null)
            {
                campIcon.GetComponent<UISprite>().enabled = false;
            }

            if (_surpassPoint != null)
            {
                _surpassPoint.enabled = false;
            }
            if (starIcon != null)
            {
                starIcon.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Loads the ISP texture synchronously with Resources.Load, which skips the asset model and its
    /// callbacks, so SetBlood never runs for it. The frame keeps whichever sprite name it last had.
    /// </summary>
    private void ShowISPIcon()
    {
        string path = "Texture/Icon/" + ISPIconName;
        cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load(path) as Texture;

        if (rankIcon != null && rankIcon.GetComponent<UISprite>() != null)
        {
            rankIcon.GetComponent<UISprite>().enabled = true;
        }

        if (campIcon != null && campIcon.GetComponent<UISprite>() != null)
        {
            campIcon.GetComponent<UISprite>().enabled = false;
        }
    }

    /// <summary>
    /// Quality indexes the four-entry name array, so only qualities 0 to 3 are valid; for example,
    /// Quality 2 picks the third name. The frame and background still follow QualityValue.
    /// </summary>
    private void ShowRewardIcon(Game.Card card)
    {
        if (card == null) return;

        string[] iconNameTemplate = new string[] { "ICON_Card001_4_1", "ICON_Card001_3_1", "ICON_Card001_2_1", "ICON_Card001_1_1" };
        string iconName = iconNameTemplate[card.Info.Quality];
        _GetCardIconAsset(iconName);

        if (rankIcon != null && rankIcon.GetComponent<UISprite>() != null)
        {
            rankIcon.GetComponent<UISprite>().enabled = true;
            rankIcon.GetComponent<UISprite>().spriteName = RankSprieNameGenerater(card);
        }

        if (BackgroundSprite != null)
        {
            BackgroundSprite.spriteName = RankBgSprieNameGenerater(card);
        }

        if (campIcon != null && campIcon.GetComponent<UISprite>() != null)
        {
            campIcon.GetComponent<UISprite>().enabled = false;
        }
    }

    #region cardIconModel

    /// <summary>
    /// A synchronous load queues the path on the shared asset model, and the listener callbacks
    /// read nameTemp later. An async load uses the LoadIcon coroutine, or only remembers the name
    /// while the object is inactive so OnEnable can start it. _getError is cleared for the new
    /// request.
    /// </summary>
    private void _GetCardIconAsset(string iconName, bool asyncLoad = false)
    {
        _getError = false;
        if (!asyncLoad)
        {
            string iconPath = "Texture/Icon/";
            nameTemp = iconPath + iconName;
            var listener = new ABAssetModel.Listener();
            listener.onLoadComplete = _LoadIconTextureComplete;
            listener.onLoadError = _LoadIconTextureError;
            List<string> tasks = new List<string>();
            tasks.Add(nameTemp);
            assetModel.InceptTask(tasks, listener, false);
        }
        else
        {
            _iconName = iconName;
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(LoadIcon(iconName));
            }
        }
    }

    /// <summary>
    /// A null asset leaves the current texture in place. _iconName is cleared afterwards in either
    /// case, which ends the OnEnable retry.
    /// </summary>
    IEnumerator LoadIcon(string iconName)
    {
        ResourceRequest request = Resources.LoadAsync("Texture/Icon/" + iconName);
        yield return request;
        if (request.asset != null)
        {

            _OnCardIconGet(request.asset);
        }
        _iconName = string.Empty;
    }

    /// <summary>
    /// Resumes an async icon load that was pending while the object was inactive or was interrupted
    /// by deactivation.
    /// </summary>
    void OnEnable()
    {
        if (!string.IsNullOrEmpty(_iconName))
        {
            StartCoroutine(LoadIcon(_iconName));
        }
    }

    void OnDisable()
    {
        // _iconName still holds the pending name after this, so the next OnEnable starts the load
        // again.
        this.StopCoroutine("LoadIcon");
    }

    /// <summary>
    /// Retry budget for the whole lifetime of this button. It is never refilled, so after three
    /// failed loads no more retries happen.
    /// </summary>
    int _timeRetry = 3;
    /// <summary>
    /// After an error, this reloads the same icon while retries remain. GetFileName cuts
    /// "Texture/Icon/foo" back to "foo" because _GetCardIconAsset adds the folder again. Without
    /// retries left, the asset is read as it is, and a missing texture is only logged.
    /// </summary>
    private void _LoadIconTextureComplete(int index)
    {
        if (_getError && _timeRetry > 0)
        {
            _timeRetry--;
            _GetCardIconAsset(System.IO.Path.GetFileName(nameTemp));
            return;
        }
        _OnCardIconGet(assetModel.GetAsset(nameTemp));
    }

    /// <summary>
    /// Only sets the flag and logs; the completion callback decides whether to retry.
    /// </summary>
    void _LoadIconTextureError(int index, string error)
    {
        _getError = true;
        Debug.LogWarning(nameTemp + "is Load error :" + error);
    }

    /// <summary>
    /// Assigns the texture even when it is null. For the empty-slot icon the mask is hidden; for
    /// any other icon SetBlood may run.
    /// </summary>
    private void _OnCardIconGet(object asset)
    {
        Texture iconTexture = asset as Texture;

        if (cardIcon != null && cardIcon.GetComponent<UITexture>() != null)
        {
            cardIcon.GetComponent<UITexture>().mainTexture = iconTexture;
            if (iconTexture != null)
            {
                if (iconTexture.name == "k02_p33")
                {
                    if (MaskObject)
                        MaskObject.SetActive(false);
                }
                else
                {
                    ChangeBloodStatus();
                }
            }
            else
            {
                Debug.Log("Texture is NULL");
            }
        }
    }


    /// <summary>
    /// nameTemp holds the most recent synchronous request path. Both listener callbacks read it
    /// instead of using their index argument.
    /// </summary>
    private bool _getError;
    private string nameTemp;
    #endregion

    /// <summary>
    /// Only cards with SurpassTimes above 0 get the label; otherwise it is hidden. It is created
    /// once from the SimpleLabel prefab at the top right and pulses. For example, SurpassTimes 2
    /// with MaxTimes 5 shows "+2". Reaching MaxTimes, or having no table data, shows formatted
    /// string 5000210 instead.
    /// </summary>
    private void AddSurpassPointLabel(Game.Card card)
    {
        if (card != null)
        {
            if (card.SurpassTimes > 0)
            {
                Game.SurpassData dataInfo = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);

                if (_surpassPoint == null)
                {
                    _surpassPoint = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject).GetComponent<UILabel>();
                    _surpassPoint.pivot = UIWidget.Pivot.Right;
                    _surpassPoint.transform.localPosition = new Vector3(45f, 33f, -2f);

                    // The scale is chosen only at creation, 22 below max or 18 otherwise. Later
                    // calls update the text but keep that scale.
                    _surpassPoint.transform.localScale = (dataInfo != null && dataInfo.MaxTimes > card.SurpassTimes) ? new Vector3(22, 22, 1) : new Vector3(18, 18, 1);

                    _surpassPoint.effectStyle = UILabel.Effect.Outline;
                    _surpassPoint.effectColor = new Color(255f, 0, 0f);
                    _surpassPoint.color = new Color(255f, 237f, 0f);

                    AddNormalLabelTween(_surpassPoint);
                }
                _surpassPoint.enabled = true;
                _surpassPoint.text = (dataInfo != null && dataInfo.MaxTimes > card.SurpassTimes) ? string.Format("+{0}", card.SurpassTimes) : MainUIGeneral.FormatString(5000210);
            }
            else if (_surpassPoint != null)
            {
                _surpassPoint.enabled = false;
            }
        }
    }
    #endregion

    #region RewardAnimation

    /// <summary>
    /// Adds the Animation with its "flip" clip on first use, plays it and spawns the effect. Four
    /// callbacks are then scheduled: sound at 0.20 s, real icon at 0.25 s, finish callback at 0.40
    /// s and effect cleanup at 1.00 s.
    /// </summary>
    private void StartPlayReward(object asset)
    {
        _isSpeedUp = false;

        Animation anim = this.gameObject.GetComponent<Animation>();
        if (anim == null)
        {
            anim = this.gameObject.AddComponent<Animation>();
            AnimationClip clip = Resources.Load("UILocal/SFX/_Animation/card_bom") as AnimationClip;
            anim.AddClip(clip, "flip");
        }

        anim.Play("flip");

        rewardSFX = NGUITools.AddChild(this.gameObject, asset as GameObject);

        Invoke("PlayFlipCardSound", 0.20f);
        Invoke("DisplayTrueReward", 0.25f);
        Invoke("RewardDisplayFinish", 0.40f);
        Invoke("FinishRewardSFX", 1.00f);
    }

    /// <summary>
    /// Reads the clip's current time, cancels every pending Invoke on this behaviour and
    /// reschedules only the steps still ahead, at a third of their remaining delay. At 0.10 s the
    /// sound comes in 0.033 s, the icon in 0.05 s, the finish in 0.10 s and the cleanup in 0.30 s.
    /// The clip itself keeps its normal speed.
    /// </summary>
    public void SpeedUpRewardAnimation()
    {
        _isSpeedUp = true;

        Animation anim = this.gameObject.GetComponent<Animation>();
        if (anim == null)
        {
            return;
        }

        float speedUpFactor = 3.00f;
        float currentTime = anim["flip"].time;

        CancelInvoke();

        if (currentTime < 0.20f)
        {
            Invoke("PlayFlipCardSound", (0.20f - currentTime) / speedUpFactor);
        }

        if (currentTime < 0.25f)
        {
            Invoke("DisplayTrueReward", (0.25f - currentTime) / speedUpFactor);
        }

        if (currentTime < 0.40f)
        {
            Invoke("RewardDisplayFinish", (0.40f - currentTime) / speedUpFactor);
        }

        if (currentTime < 1.00f)
        {
            Invoke("FinishRewardSFX", (1.00f - currentTime) / speedUpFactor);
        }

        if (rewardSFX != null)
        {
            ParticleSystem rewardSFXPS = rewardSFX.GetComponentInChildren<ParticleSystem>();
            // A particle system that has not started yet has its start delay shortened by the same
            // factor of three.
            if (rewardSFXPS != null && currentTime < rewardSFXPS.startDelay)
            {
                rewardSFXPS.startDelay = (rewardSFXPS.startDelay - currentTime) / speedUpFactor;
            }
        }
    }

    private void PlayFlipCardSound()
    {
        GameAudioManager.PlaySound("Sound/UI/UI_ponpon");
    }

    /// <summary>
    /// Replaces the placeholder from ShowRewardIcon with the card's real icon in the middle of the
    /// flip.
    /// </summary>
    private void DisplayTrueReward()
    {
        ShowCardIcon(this.ButtonCard);
    }

    private void FinishRewardSFX()
    {
        if (rewardSFX != null)
        {
            Destroy(rewardSFX);
            rewardSFX = null;
        }
    }

    /// <summary>
    /// No callback fires when the card was cleared before the timer ran.
    /// </summary>
    private void RewardDisplayFinish()
    {
        if (this.ButtonCard != null && OnRewardAniFinish != null)
        {
            OnRewardAniFinish(this);
        }
    }

    #endregion
    #region private Method

    /// <summary>
    /// The numeric sorts return the stat as text. The star sorts return an empty string and redraw
    /// the star through ShowButtonRank as a side effect. Any other sort returns empty text.
    /// </summary>
    private string GenerateButtomInfoStr(Game.Card card, SortType type)
    {
        string str = string.Empty;

        switch (type)
        {
            case SortType.Camp:
                ShowButtonRank(card);
                break;
            case SortType.GotTime:
                ShowButtonRank(card);
                break;
            case SortType.HP:
                str = card.HealthPoint.ToString();
                break;
            case SortType.SP:
                str = card.SKillPoint.ToString();
                break;
            case SortType.STR:
                str = card.AttackValue.ToString();
                break;
            case SortType.INT:
                str = card.IntPoint.ToString();
                break;
            case SortType.LV:
                ShowButtonRank(card);
                break;
            case SortType.Rank:
                ShowButtonRank(card);
                break;
        }

        return str;
    }
    #endregion

    #region ExtraMethods

    /// <summary>
    /// Does nothing when this card is disabled or either card is null. The max-level message wins
    /// over the same-camp message. When neither applies, the empty builder clears the center label.
    /// </summary>
    public void DisplayExpInfoInCenter(Game.Card targetCard)
    {
        if (EnableState != CardEnable.Disable && this.ButtonCard != null && targetCard != null)
        {
            StringBuilder builder = new StringBuilder();

            if (this.ButtonCard.IsMaxLevel)
            {
                builder.Append(maxLvStr);
                builder.Append("\n");
                builder.Append(expUpStr);
            }
            else if (targetCard.Info.Camp == this.ButtonCard.Info.Camp)
            {
                builder.Append(sameElementStr);
                builder.Append("\n");
                builder.Append(expUpStr);
            }

            if (centerLabel != null)
            {
                centerLabel.text = builder.ToString();
            }
        }
    }

    /// <summary>
    /// Shows countNEStr in the center without adding a tween.
    /// </summary>
    public void DisplayCardCountNE()
    {
        if (centerLabel != null)
        {
            centerLabel.text = countNEStr;
        }
    }

    /// <summary>
    /// Shows lvNEStr and starts the endless center alpha pulse.
    /// </summary>
    public void DisplaycardLVNE()
    {
        if (centerLabel != null)
        {
            centerLabel.text = lvNEStr;
        }

        AddNormalCenterTween();
    }


    #endregion

    #region NewGenerater

    /// <summary>
    /// The frame sprite comes from the card's QualityValue through GameSettings; ShowCardIcon and
    /// ShowRewardIcon use it.
    /// </summary>
    public string RankSprieNameGenerater(Game.Card card)
    {
        return GameSettings.Instance.QualityFrameIcon(card.Info.QualityValue);
    }

    public string RankBgSprieNameGenerater(Game.Card card)
    {
        return GameSettings.Instance.QualityBackground(card.Info.QualityValue);
    }

    /// <summary>
    /// The weapon icon name comes from the card's WeaponType through GameSettings.
    /// </summary>
    public string WeaponSpriteNameGenerater(Game.Card card)
    {
        return GameSettings.Instance.WeaponTypeIcon(card.Info.WeaponType);
    }

    #endregion


    /// <summary>
    /// Always drops the center TweenAlpha. Only an empty slot then gets the formatted 5000158 text
    /// in white with a dark shadow, moved to y -5 and pulsing. AddLabelEffect checks for this text.
    /// </summary>
    public void DisplayEquiCard()
    {
        TweenAlpha tween = centerInfo.GetComponent<TweenAlpha>();
        if (tween != null)
            Destroy(tween);

        if (ButtonCard == null && centerLabel != null)
        {
            centerLabel.text = MainUIGeneral.FormatString(5000158);
            centerLabel.effectStyle = UILabel.Effect.Shadow;
            centerLabel.effectColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1);
            centerLabel.color = new Color(1f, 1f, 1f);
            var lp = centerLabel.transform.localPosition;
            lp.y = -5;
            centerLabel.transform.localPosition = lp;
            AddNormalCenterTween();
        }
    }

    /// <summary>
    /// Shows a formatted string in the given color at y -5 and starts the color sequence. That
    /// sequence is skipped if TweenColor components remain from an earlier call.
    /// </summary>
    public void DisplayCenterInfoWithID(int contentID, Color color)
    {
        TweenAlpha tween = centerInfo.GetComponent<TweenAlpha>();
        if (tween != null)
            Destroy(tween);

        if (centerLabel != null)
        {
            centerLabel.text = MainUIGeneral.FormatString(contentID);
            centerLabel.color = color;
            var lp = centerLabel.transform.localPosition;
            lp.y = -5;
            centerLabel.transform.localPosition = lp;
            AddCenterLabelTween(color);
        }
    }

    #endregion

    #region ButtonEvent

    /// <summary>
    /// GetComponentsInChildren without includeInactive covers only active objects, so handlers on
    /// inactive children keep their state.
    /// </summary>
    private void EnableAllButtonEvent(bool enable)
    {
        btnMsgFlag = enable;
        foreach (UIButtonMessage buttonMessage in this.gameObject.GetComponentsInChildren<UIButtonMessage>())
        {
            if (buttonMessage != null)
            {
                buttonMessage.enabled = enable;
            }
        }
        foreach (UIButtonMessageEx btnEx in this.gameObject.GetComponentsInChildren<UIButtonMessageEx>())
        {
            if (btnEx != null)
            {
                btnEx.enabled = enable;
            }
        }
    }

    /// <summary>
    /// Re-enables every click handler on this button and its active children.
    /// </summary>
    private void ActiveButtonEvent()
    {
        EnableAllButtonEvent(true);
    }

    #endregion
    /// <summary>
    /// Rewinds each TweenColor to its start and destroys it, then restores full alpha on the label.
    /// This needs a UILabel on centerInfo.
    /// </summary>
    private void ResetCenterLabelTweenEffect()
    {
        if (centerInfo == null)
            return;
        TweenColor[] tweens = centerInfo.GetComponents<TweenColor>();
        foreach (TweenColor tween in tweens)
        {
            tween.ResetToBeginning();
            Destroy(tween);
        }
        UILabel label = centerInfo.GetComponent<UILabel>();
        Color tempcolor = label.color;
        tempcolor.a = 1f;
        label.color = tempcolor;
    }

    /// <summary>
    /// Cleared on every press and set by any drag, so a long-press after dragging does not open a
    /// detail view.
    /// </summary>
    bool isDragging;
    #region Click or Press event
    /// <summary>
    /// NGUI sends this message on touch down and up; it resets the drag flag before forwarding.
    /// </summary>
    void OnPress(bool isPress)
    {
        isDragging = false;
        if (OnButtonPress != null)
        {
            OnButtonPress(isPress);
        }
    }
    /// <summary>
    /// NGUI sends this while the pointer drags over the button; the flag suppresses the detail view
    /// on release.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        isDragging = true;
        if (OnButtonDrag != null)
        {
            OnButtonDrag(delta);
        }
    }

    /// <summary>
    /// Runs only when no page change or click is in progress, and it sets both click flags before
    /// any work. On PvP item rows it hides the battle page's models. Tickets open the reward popup.
    /// Fragments, items and equipment open a detail message box. Other cards push the card info
    /// page and re-enable button events when that page is left. Training mode or an active drag
    /// skips opening anything.
    /// </summary>
    public void OnCardButtonLongPress()
    {
        if (!Game.GameApp.Instance.SelfData.OnChangePage && !Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            if (!Game.GameApp.Instance.SelfData.IsLongClickBtn)
            {
                Game.GameApp.Instance.SelfData.IsLongClickBtn = true;
                Main.Instance.BtnLongClickCD();
                Main.Instance.BtnClickCD();

                GameAudioManager.PlaySound(MainUIGeneral.SoundSgear);
                if (transform.parent.GetComponent<PvpItems>() != null )
                {
                    if (transform.parent.GetComponent<PvpItems>().parent != null)
                    {
                        transform.parent.GetComponent<PvpItems>().parent.GetComponent<PvpRankBattlePage>().SetModelObjsStatus(false);
                        transform.parent.GetComponent<PvpItems>().parent.GetComponent<PvpRankBattlePage>().modelload.DestoryModel();
                        transform.parent.GetComponent<PvpItems>().parent.GetComponent<PvpRankBattlePage>().SetIntegralStatus(false);
                    }
                }

                if (OnNotDrag != null)
                {
                    OnNotDrag();

                }
                if (this.ButtonCard != null && !CourseManager.Instance.TrainingEnable && !isDragging)
                {
                    if (this.ButtonCard.Info.Type != Game.CardType.Ticket)
                    {
                        if (this.ButtonCard.Info.Type == Game.CardType.Fragment || this.ButtonCard.Info.Type == Game.CardType.Item || this.ButtonCard.Info.Type == Game.CardType.Equipment)
                        {
                            Debug.Log("fragment, item, equment");
                            UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
                            msgInfo.title = CommonData.Instance.TranslatedString(5110022);
                            msgInfo.infomation = ButtonCard.Info.Name;
                            string text = null;
                                // The introduction's string ID comes from the appearance table
                                // entry for this card's InfoID.
                                text = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[ButtonCard.InfoID].Introduction);
                            UIMessageBox.ShowCardDetail(msgInfo, parent.GetComponent<UIPanel>(), text, ButtonCard.InfoID, () => { }, () => { });
                        }
                        else
                        {
                            // The top page is read before PushPage, because pushing the info page
                            // makes it the new top.
                            string topPageName = Main.Instance.PageManager.GetTopPage().Name;

                            ExpeditionPage expeditionPage = null;

                            if (topPageName == "ExpeditionPage")
                            {
                                expeditionPage = Main.Instance.PageManager.GetTopPage() as ExpeditionPage;
                            }

                            UICardInfoPage cardInfoPage = Main.Instance.PageManager.PushPage(infoPageName) as UICardInfoPage;
                            cardInfoPage.OnCardInfoPageLeave = () =>
                            {
                                EnableAllButtonEvent(true);
                                cardInfoPage.OnCardInfoPageLeave = null;
                            };

                            if (this.ButtonCard.Info.Type == Game.CardType.General)
                            {
                                // Outside the gacha page, a general is shown with its owner's
                                // account; on the gacha page a default card built from the InfoID
                                // is shown.
                                if (!isGachaPage)
                                    cardInfoPage.DisplayCardInfoForEnemy(this.ButtonCard, AccountID);
                                else
                                    cardInfoPage.AtlasCardInfo(MainUIGeneral.GenerateDefaultCard(ButtonCard.InfoID));
                            }
                            else
                            {
                                cardInfoPage.DisplayCardInfo(this.ButtonCard, false, true);
                            }

                            // Coming from the expedition page, that page is left and its floor
                            // card list goes to the info page for browsing.
                            if (expeditionPage != null)
                            {
                                expeditionPage.LeavePage();
                                cardInfoPage.SetCardList(expeditionPage.FloorCardList);
                            }
                        }
                    }
                    else
                    {
                        GiftMessage.ShowRewardTicket(RewardGrid.GetComponent<UIPanel>(), ButtonCard);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each call adds another yellow outlined label as a child at (-30, 30), rotated 30 degrees, at
    /// depth 50 so it draws above the icon.
    /// </summary>
    public void AddTip(string text)
    {
        if (null != gameObject)
        {
            GameObject obj = NGUITools.AddChild(gameObject);

            UILabel tipLabel = obj.AddComponent<UILabel>();
            tipLabel.fontSize = 30;
            tipLabel.transform.localPosition = new Vector3(-30, 30, 0);
            tipLabel.transform.localRotation = Quaternion.Euler(0, 0, 30);
            tipLabel.depth = 50;
            tipLabel.font = Resources.Load("Font/NormalFont", typeof(UIFont)) as UIFont;
            tipLabel.color = Color.yellow;
            tipLabel.effectStyle = UILabel.Effect.Outline8;
            tipLabel.effectDistance = new Vector2(2, 2);
            tipLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
            tipLabel.text = text;
        }
    }

    /// <summary>
    /// Hides the star without changing its sprite name.
    /// </summary>
    public void DisableStarIcon()
    {
        starIcon.SetActive(false);
    }
    /// <summary>
    /// Drops the references to child objects and labels before handing this component to
    /// MRelease.ClearAllObjectPoint.
    /// </summary>
    void OnDestroy()
    {
        cardIcon = null;
        campIcon = null;
        rankIcon = null;
        stater = null;
        bottomInfo = null;
        starIcon = null;

        _surpassPoint = null;
        centerInfo = null;
        MRelease.ClearAllObjectPoint(this);
    }

    #endregion

    /// <summary>
    /// Bundle of arguments for the Property overloads of ShowCardButton and ShowDeadCardButton. By
    /// default the bottom label shows, the sort is Camp, and an empty displayPic keeps the card's
    /// own head icon.
    /// </summary>
    public class Property
    {
        public Game.Card card;
        public bool isUsing;
        public bool isLockShow = true;
        public bool isAmountShow;
        public bool isBottomShow = true;
        public CardEnable enableState;
        public SortType sortType = SortType.Camp;
        public string displayPic = string.Empty;
        public long accountID;
    }
}
