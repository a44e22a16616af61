/*
 * Builds, lays out, swaps and tears down the 3D character models shown on menu screens, together
 * with their NGUI rank bars, name or level labels and power labels. Callers enter through one of
 * several setup methods: Cards or ShowModelUseCard for a single team view, GroupCards or
 * FirstGroupCards for the three-slot formation editor, and PvPCards plus the pvp helpers for the
 * contest pages. Each slot's objects live in parallel lists such as modelList, RankList, NameList,
 * PowerList and CardsData, indexed by slot 0 to 2, with null entries keeping the indices aligned.
 * Models are added inside callbacks passed to UICharacter.Create, so later steps either read the
 * lists right away or wait a few frames through CDaemon.CallAfterFrames. Shaders are swapped to
 * alpha variants and restored by FadeIn. DestoryModel either destroys or hides the models,
 * depending on Main.Instance.topFrame.bDestoryMainPageModel and the ModelLoad instance on the main
 * page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;

/// <summary>
/// Parallel lists are kept slot-aligned: when a slot has no card, a null goes into each list
/// instead of the entry being skipped, so index i in modelList, RankList, NameList, PowerList and
/// CardsData refers to the same team slot.
/// </summary>
public class ModelLoad : MonoBehaviour
{
    /// <summary>
    /// Parent for every NGUI label, bar and the Combat label built here. It is set to
    /// panel.transform whenever the panel is created, so destroying the panel in DestoryModel also
    /// removes those children.
    /// </summary>
    public Transform teamtransform;
    /// <summary>
    /// Delete buttons taken from each GroupPCName bar. GroupLoadNames rebuilds the list and
    /// DestoryModel clears it and sets it to null.
    /// </summary>
    public List<GameObject> DeleteBtns;
    public CardGroupPage cardGroupPage;
    #region 多隊伍陣營切換、移除
    /// <summary>
    /// Cards for the current view, read by slot index in parallel with modelList. Assigning a
    /// CardGroupDataList entry stores a reference to that list, so changes to the player data list
    /// show up here and the reverse also holds.
    /// </summary>
    public List<Game.Card> cards = new List<Game.Card>();

    /// <summary>
    /// Cards for the pvp layout, filled by the caller. Every pvp helper reads index 1 once it
    /// reaches slot 1, so the list needs at least two entries. A null at index 1 switches the
    /// helpers to a two-model layout.
    /// </summary>
    public List<Game.Card> pvpCards = new List<Game.Card>();
    /// <summary>
    /// Level passed to FightingFormula.GetCardPower when power labels are built for pvpCards.
    /// </summary>
    public int pvpSaintLevel = 1;

    /// <summary>
    /// Pass-through to the player data: reading or writing goes straight to SelfData.CurrentGroupID
    /// and nothing is stored on this component.
    /// </summary>
    public int CurrentGroup
    {
        get { return GameApp.Instance.SelfData.CurrentGroupID; }
        set { GameApp.Instance.SelfData.CurrentGroupID = value; }
    }

    private Game.Card cardLv;
    /// <summary>
    /// Label created in PvPCards. OnBtnClicked receives clicks on it and toggles the name bars
    /// between level text and card names.
    /// </summary>
    public GameObject Combat;
    public delegate void ContingentChangeCombat();
    /// <summary>
    /// Invoked at the end of DeleteCards after a slot is emptied.
    /// </summary>
    public ContingentChangeCombat OnContingentChangeCombat;

    /// <summary>
    /// Index of the other slot in a swap inside ChangeGroupModel. The deferred lambdas read this
    /// field when they run, not when they are queued. If the swap condition fails, the field keeps
    /// the value from an earlier call.
    /// </summary>
    private int changeID = 0;
    /// <summary>
    /// Reassigned for every name bar in GroupLoadNames. Each bar receives its own delegate
    /// instance, and all of them call DeleteCards.
    /// </summary>
    private EventDelegate.Callback DeleteModel;

    void Awake()
    {
        // The curve sets the length of FadeIn and _Bounce. A GameObject named "Main" with a Main
        // component must exist when Awake runs, or this line throws.
        curve = GameObject.Find("Main").GetComponent<Main>().modelRotaion;
    }

    public void LoadPose(List<string> pose)
    {
    }

    /// <summary> 带残影的模型加载 </summary>
    void LoadGhost(Game.CardInfo cardInfo)
    {
        // Builds a preview model with the six idle and attack animations. It is appended to
        // ghostlList and also kept in the ghost field. A card without a model name adds nothing.
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            // Animation IDs handed to UICharacter.Create. This set has no IN or OUT entry, unlike
            // the pvp model below.
            var initAnime = new AnimationHandler.AnimeID[] {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05,
            };

            UICharacter.Create(cardInfo.ID,
                               initAnime,
                               (uiCharacter) =>
            {
                // ghost always holds the newest object, while ghostlList keeps every object
                // created this way.
                ghostlList.Add(ghost = uiCharacter.gameObject);
                ghost.transform.parent = AllModel.transform;
                ghost.transform.position = new Vector3(0, 0, 0);
                // Every menu model in this class is turned 180 degrees about Y.
                ghost.transform.localEulerAngles = new Vector3(0, 180, 0);

            }, false);
        }
    }

    /// <summary>
    /// Pvp model at a caller-given local position and rotation. The object goes into both modelList
    /// and pvpList. A rank bar named "pvpRank" is appended to pvpRankList, or a null for card
    /// 199300, so pvpRankList stays aligned with pvpList.
    /// </summary>
    public void modelLoadCharacter(Game.CardInfo cardInfo, int star, Vector3 pos, Vector3 rotate)
    {
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            // Compared with the other loaders, this list also preloads IN and OUT.
            var initAnime = new AnimationHandler.AnimeID[] {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05,
                AnimationHandler.AnimeID.IN,
                AnimationHandler.AnimeID.OUT,
            };

            UICharacter.Create(cardInfo.ID,
                               initAnime,
                               (uiCharacter) =>
             {

                 modelList.Add(model = uiCharacter.gameObject);
                 // The same GameObject is stored in both lists; the second assignment to model
                 // writes the same value again.
                 pvpList.Add(model = uiCharacter.gameObject);
                 model.AddComponent<ModelUse>();
                 model.transform.parent = AllModel.transform;
                 model.transform.localPosition = pos;
                 model.transform.localRotation = Quaternion.Euler(rotate);

                 // Card 199300 gets a gray rim light here. The block below also gives it no rank
                 // bar, and the totals elsewhere leave it out.
                 if (cardInfo.ID == 199300)
                 {
                     RimLightSetting.ChangeColor(model, Color.gray);
                 }

                 if (cardInfo.ID != 199300)
                 {
                     // The rank bar is an NGUI object under teamtransform. Its position stays at
                     // zero until SetPvpRankPos places it.
                     GameObject rank = Instantiate(Resources.Load("UILocal/Prefabs/Rank")) as GameObject;
                     rank.name = "pvpRank";
                     rank.transform.parent = teamtransform;
                     rank.transform.localPosition = Vector3.zero;
                     rank.transform.localScale = Vector3.one;
                     rank.GetComponent<RankBar>().ShowRankBar(star, 10);
                     pvpRankList.Add(rank);
                 }
                 else if (cardInfo.ID == 199300)
                 {
                     // A null placeholder keeps pvpRankList index-aligned with pvpList, so
                     // SetPvpRankPos can still index it; every loop here skips nulls.
                     GameObject rank = null;
                     pvpRankList.Add(rank);
                 }

             }, false);
        }
    }

    /// <summary>
    /// Places each pvp rank bar at a fixed UI position by slot. Slot 0 goes to x 590. Slot 1 goes
    /// to x 450 if pvpCards[1] is set, and otherwise takes the x 330 position used for slot 2.
    /// Example: with pvpCards = [A, null, C], index 1 lands on (330, -50). pvpRankList must have at
    /// least pvpList.Count entries.
    /// </summary>
    public void SetPvpRankPos()
    {
        // Any index from 1 up reads pvpCards[1] in the branch conditions, so pvpCards needs at
        // least two entries whenever pvpList has more than one.
        for (int i = 0; i < pvpList.Count; i++)
        {
            if (i == 0)
            {
                if (pvpRankList[i] != null)
                {
                    pvpRankList[i].transform.localPosition = new Vector3(590, -90, 0);
                }
            }
            else if (i == 1 && pvpCards[1] != null)
            {
                if (pvpRankList[i] != null)
                {
                    pvpRankList[i].transform.localPosition = new Vector3(450, -70, 0);
                }
            }
            else if (i == 2 || pvpCards[1] == null)
            {
                if (pvpRankList[i] != null)
                {
                    pvpRankList[i].transform.localPosition = new Vector3(330, -50, 0);
                }
            }
        }
    }

    /// <summary>
    /// Same slot layout as SetPvpRankPos, but the name labels sit 30 units lower: y -120, -100 and
    /// -80 against -90, -70 and -50. It ends by calling SetPvpPowerListPos, so the power labels
    /// follow the names just placed.
    /// </summary>
    public void SetPvpNameListPos()
    {
        for (int i = 0; i < pvpList.Count; i++)
        {
            if (i == 0)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(590, -120, 0);
                }
            }
            else if (i == 1 && pvpCards[1] != null)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(450, -100, 0);
                }
            }
            else if (i == 2 || pvpCards[1] == null)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(330, -80, 0);
                }
            }
        }
        // Run after the names are placed, because each power label takes its position from the
        // name label in the same slot.
        SetPvpPowerListPos();
    }

    /// <summary>
    /// All three branches make the same SetPowerPos call, so the conditions only decide which
    /// indices get moved. pvpNameList must be at least as long as pvpList.
    /// </summary>
    public void SetPvpPowerListPos()
    {
        for (int i = 0; i < pvpList.Count; i++)
        {
            if (i == 0)
            {
                if (pvpPowerList[i] != null)
                {
                    SetPowerPos(pvpPowerList[i], pvpNameList[i]);
                }
            }
            else if (i == 1 && pvpCards[1] != null)
            {
                if (pvpPowerList[i] != null)
                {
                    SetPowerPos(pvpPowerList[i], pvpNameList[i]);
                }
            }
            else if (i == 2 || pvpCards[1] == null)
            {
                if (pvpPowerList[i] != null)
                {
                    SetPowerPos(pvpPowerList[i], pvpNameList[i]);
                }
            }
        }
    }

    /// <summary>
    /// Puts target 30 units below check and copies check's x. Example: a name at (590, -120) puts
    /// its power label at (590, -150). Nothing moves when check is null.
    /// </summary>
    void SetPowerPos(GameObject target, GameObject check)
    {
        if (check != null)
        {
            target.transform.localPosition = new Vector3(check.transform.localPosition.x, check.transform.localPosition.y - 30, 0);
        }
    }

    /// <summary>
    /// Shows or hides every non-null pvp rank bar; the null placeholders for card 199300 are
    /// skipped.
    /// </summary>
    public void SetPvpRankStatus(bool enable)
    {
        for (int i = 0; i < pvpRankList.Count; i++)
        {
            if (pvpRankList[i] != null)
            {
                if (enable)
                {
                    pvpRankList[i].SetActive(true);
                }
                else
                {
                    pvpRankList[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides every non-null pvp name label; null entries are skipped.
    /// </summary>
    public void SetPvpNameListStatus(bool enable)
    {
        for (int i = 0; i < pvpNameList.Count; i++)
        {
            if (pvpNameList[i] != null)
            {
                if (enable)
                {
                    pvpNameList[i].SetActive(true);
                }
                else
                {
                    pvpNameList[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Overload that parents the model under the given object. SetModelRankPos runs right after
    /// CreateModel, so it can only place models already present in modelList when it runs.
    /// </summary>
    public void modelLoad(GameObject parent, Game.CardInfo cardInfo, int star, Game.Card datacard, bool showRank)
    {
        // 加载卡牌
        CreateModel(parent, cardInfo, star, datacard, showRank);

        // 设置卡牌位置
        SetModelRankPos();
    }

    /// <summary>
    /// Overload parented under AllModel, with the caller choosing whether a rank bar is made.
    /// </summary>
    public void modelLoad(Game.CardInfo cardInfo, int star, Game.Card datacard, bool showRank)
    {
        // 加载卡牌
        CreateModel(cardInfo, star, datacard, showRank);

        // 设置卡牌位置
        SetModelRankPos();
    }

    /// <summary>
    /// Overload that relies on CreateModel's default, so a rank bar is created for every card
    /// except 199300.
    /// </summary>
    public void modelLoad(Game.CardInfo cardInfo, int star, Game.Card datacard)
    {
        // 加载卡牌
        CreateModel(cardInfo, star, datacard);

        // 设置卡牌位置
        SetModelRankPos();
    }

    /// <summary>
    /// Single-view model loader. It attaches ModelUse carrying the card data and parents the model
    /// to the given object, or to AllModel when parent is null. With showRank set, it appends a
    /// rank bar (or a null for card 199300) to RankList. A card with no model name adds nothing to
    /// modelList.
    /// </summary>
    private void CreateModel(GameObject parent, Game.CardInfo cardInfo, int star, Game.Card datacard, bool showRank = true)
    {
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            var initAnime = new AnimationHandler.AnimeID[] {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05,
                AnimationHandler.AnimeID.IN,
            };

            UICharacter.Create(cardInfo.ID,
                               initAnime,
                               (uiCharacter) =>
                {

                    modelList.Add(model = uiCharacter.gameObject);

                    ModelUse m = model.AddComponent<ModelUse>();
                    m.card = datacard;

                    if (parent != null)
                        model.transform.parent = parent.transform;
                    else
                        model.transform.parent = AllModel.transform;
                    // The world position is zeroed after parenting; SetModelRankPos later
                    // overwrites the local position with the slot offset.
                    model.transform.position = new Vector3(0, 0, 0);
                    model.transform.localEulerAngles = new Vector3(0, 180, 0);

                    if (cardInfo.ID == 199300)
                    {
                        RimLightSetting.ChangeColor(model, Color.gray);
                    }

                    // With showRank false, RankList gets no entry at all, not even a null.
                    // SetModelRankPos copes with that through its RankList.Count != 0 check.
                    if (showRank)
                    {
                        if (cardInfo.ID != 199300)
                        {
                            // The rank bar goes under teamtransform (the NGUI panel), not under
                            // the model, so it does not rotate with AllModel.
                            GameObject rank = Instantiate(Resources.Load("UILocal/Prefabs/Rank")) as GameObject;
                            rank.transform.parent = teamtransform;
                            rank.transform.localPosition = Vector3.zero;
                            rank.transform.localScale = Vector3.one;
                            rank.GetComponent<RankBar>().ShowRankBar(star, 10);
                            RankList.Add(rank);
                        }
                        else if (cardInfo.ID == 199300)
                        {
                            // A null placeholder keeps RankList aligned with modelList for card
                            // 199300.
                            GameObject rank = null;
                            RankList.Add(rank);
                        }
                    }

                }, false);
        }
    }

    /// <summary>
    /// Same as the overload above, except the model is parented under AllModel, which must already
    /// exist; the setup methods create it first.
    /// </summary>
    private void CreateModel(Game.CardInfo cardInfo, int star, Game.Card datacard, bool showRank = true)
    {
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            var initAnime = new AnimationHandler.AnimeID[] {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05,
                AnimationHandler.AnimeID.IN,
            };

            UICharacter.Create(cardInfo.ID, initAnime,
                               (uiCharacter) =>
                {

                    modelList.Add(model = uiCharacter.gameObject);

                    ModelUse m = model.AddComponent<ModelUse>();
                    m.card = datacard;

                    model.transform.parent = AllModel.transform;
                    model.transform.position = new Vector3(0, 0, 0);
                    model.transform.localEulerAngles = new Vector3(0, 180, 0);

                    if (cardInfo.ID == 199300)
                    {
                        RimLightSetting.ChangeColor(model, Color.gray);
                    }

                    if (showRank)
                    {
                        if (cardInfo.ID != 199300)
                        {
                            GameObject rank = Instantiate(Resources.Load("UILocal/Prefabs/Rank")) as GameObject;
                            rank.transform.parent = teamtransform;
                            rank.transform.localPosition = Vector3.zero;
                            rank.transform.localScale = Vector3.one;
                            rank.GetComponent<RankBar>().ShowRankBar(star, 10);
                            RankList.Add(rank);
                        }
                        else if (cardInfo.ID == 199300)
                        {
                            GameObject rank = null;
                            RankList.Add(rank);
                        }
                    }

                }, false);
        }
    }




    #region 单队伍隊形

    /// <summary>
    /// Places up to three models at their slot offsets under AllModel: center (model1), left
    /// (model2) and right (model3). Their rank bars go to (0, -200), (-220, -160) and (220, -160).
    /// When RankList is not empty, it must be at least as long as the slot index being read.
    /// </summary>
    private void SetModelRankPos()
    {
        for (int i = 0; i < modelList.Count; i++)
        {
            if (i == 0 && modelList[0] != null)
            {
                modelList[i].transform.localPosition = model1;

                // The Count check covers views built with showRank false, where RankList stays
                // empty while modelList fills.
                if (RankList.Count != 0 && RankList[i] != null)
                {
                    RankList[i].transform.localPosition = new Vector3(0, -200, 0);
                }
            }
            else if (i == 1 && modelList[1] != null)
            {
                modelList[i].transform.localPosition = model2;

                if (RankList.Count != 0 && RankList[i] != null)
                {
                    RankList[i].transform.localPosition = new Vector3(-220, -160, 0);
                }
            }
            else if (i == 2 && modelList[2] != null)
            {
                modelList[i].transform.localPosition = model3;

                if (RankList.Count != 0 && RankList[i] != null)
                {
                    RankList[i].transform.localPosition = new Vector3(220, -160, 0);
                }
            }
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Set by PrevNext and reset to 0 by DestoryModel.
    /// </summary>
    float targetAngle = 0;

    /// <summary>
    /// Set to 180 by PrevNext. The setup methods then pass it as the raw y component of new
    /// Quaternion(0, allmodel_y, 0, 1) for AllModel's rotation, not as an angle in degrees.
    /// </summary>
    float allmodel_y = 0;//天狗斬四滑動的

    /// <summary>
    /// Stores rotation state only; nothing moves until a setup method builds AllModel's rotation
    /// from allmodel_y. Example: i = -1 sets targetAngle to -360.
    /// </summary>
    public void PrevNext(int i)
    {
        allmodel_y = 180;
        targetAngle = i * 360;
    }

    public GameObject getAllModel()
    {
        // Lets other screens reach the shared model root, for example to hide it or reparent under
        // it.
        return AllModel;
    }

    /// <summary>
    /// Points cards at the pvp group for the active mode. In any other mode, cards keeps its
    /// current list.
    /// </summary>
    public void SetPvpCards()
    {
        // 聯隊比武
        if (Pvp.IsOneByOne)
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId];
        }
        else if (Pvp.IsMoneyMoney)  // 資金爭奪
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId];
        }

        // 如果是比武挑戰有次數限制（測試用）
        if (cards.Count == 0)
        {
            BountyChallengePage.DoSetBountyChallengeOneTimePvp = 0;
        }
    }

    /// <summary>
    /// Full pvp team view. The steps are: ensure the panel and AllModel exist, add a Basemap, load
    /// a model per card from Pvp.cardGroupId, sum stats, build the Combat label, swap shaders to
    /// alpha, create name and power labels, then fade in. panel and AllModel are reused once they
    /// exist, but a new Basemap is added on every call.
    /// </summary>
    public void PvPCards()
    {
        // 使用組隊面板
        if (panel == null)
        {
            // The panel is the parent of all labels from here on, through teamtransform.
            panel = NGUITools.AddChild(this.gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0, 0, 0);
        }

        // 使用固定模型
        if (AllModel == null)
        {
            // AllModel is a root instantiated without a parent; the models are parented under it
            // and rotate with it.
            AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
            AllModel.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        }

        AllModel.transform.rotation = new Quaternion(0, allmodel_y, 0, 1);

        // 使用固定底圖
        Basemap = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, Resources.Load("UILocal/Prefabs/Basemap") as GameObject);
        // Basemap is added under this object's parent, not under the panel, which is why
        // DestoryModel destroys it separately.
        Basemap.name = "Basemap";
        Basemap.transform.localPosition = new Vector3(0, -145, 0);

        // 提取雙方隊伍數值
        cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId];

        // Each null card pushes nulls into modelList and RankList, so slot indices stay aligned
        // for the label loops that follow.
        foreach (var card in cards)
        {
            if (card != null)
            {
                // 加载模型
                modelLoad(card.Info, card.Star, card);

                // 计算总属性
                if (card.InfoID != 199300)
                {
                    // Totals are added onto the fields without being reset here, and card 199300
                    // is left out.
                    cardHealth += card.HealthPoint;
                    cardAttack += card.AttackValue;
                    cardSkill += card.SKillPoint;
                    cardInt += card.IntPoint;
                }

                // 檢測卡片是否為第一張
                if (card == cards[0])
                {
                    // card == cards[0] compares references, so the talk show plays for the first
                    // card. When slot 0 is null, no card triggers it.
                    TalkShowSystem.Instance.PlayTalkShow(card.InfoID, TalkShow.Type.MainPage);
                }

            }
            else
            {
                // Keeps both lists one entry per slot for the empty seat.
                modelList.Add(null);
                RankList.Add(null);
            }
        }

        // 戰力
        Combat = Instantiate(Resources.Load("UILocal/Prefabs/PCCombatLabel")) as GameObject;
        // The collider is what lets the label take clicks. AddUIButtonMessage then sends them to
        // OnBtnClicked on this object, with Combat as the source.
        bcollider = Combat.AddComponent<BoxCollider>();
        bcollider.center = new Vector3(0, 0, 0);
        bcollider.size = new Vector3(15f, 2.5f, 0);

        MainUIGeneral.AddUIButtonMessage(Combat, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(Combat);

        Combat.name = "Combat";
        UILabel combatLabel = Combat.GetComponentInChildren<UILabel>();

        // The number sprite on the prefab is hidden; the value appears only in the label text.
        UISprite numberSprite = Combat.transform.FindChild("Sprite").GetComponent<UISprite>();
        numberSprite.enabled = false;

        // The text is a translated prefix, then the group number shown one-based (CurrentGroupID 0
        // shows as 1), then a newline and the formatted team power for the same group ID.
        combatLabel.text = CommonData.Instance.TranslatedString(5000113) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + "\n" + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));//小隊戰力

        Combat.transform.parent = teamtransform;
        Combat.transform.localPosition = Vector3.zero;
        Combat.transform.localScale = Vector3.one;

        // This final local position replaces the zero set two lines earlier.
        Combat.transform.localPosition = new Vector3(0, 170, 0);

        // Before the fade, each model's original shaders are saved per renderer in material order,
        // and each material is moved to an alpha shader so FadeIn can animate _Alpha. Cutout
        // materials become Custom/DiffuseAlpha. When the renderer's first material uses one of the
        // two toon shaders, the other materials switch to Toon_Outline_Alpha. Reading materials
        // gives the renderer its own material instances, so shared assets are not changed.
        for (var i = 0; i < modelList.Count; ++i)
        {
            if (modelList[i] != null)
            {
                var skinnedMeshRenders = modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true);

                foreach (var skinModel in skinnedMeshRenders)
                {
                    List<Shader> shaders = new List<Shader>();

                    foreach (var mat in skinModel.materials)
                    {
                        shaders.Add(mat.shader);
                        if (mat.shader.name == "Transparent/Cutout/Diffuse")
                        {
                            mat.shader = Shader.Find("Custom/DiffuseAlpha");
                        }
                        else if (skinModel.material.shader.name == "Toon/Lighted Bumped Outline" || skinModel.material.shader.name == "Toon/Toon Outline")
                        {
                            mat.shader = Shader.Find("Toon/Toon_Outline_Alpha");
                        }
                    }
                    // Dictionary.Add throws if the renderer is already a key. DestoryModel clears
                    // RenderShaders, and must do so before the same models are processed again.
                    RenderShaders.Add(skinModel, shaders);
                    // ModelShader only carries the renderer into ModelRenderer; FadeIn walks that
                    // list.
                    ModelShader = skinModel;
                    ModelRenderer.Add(ModelShader);
                }
            }
        }

        // Both loops walk modelList, so they only cover models added by this point.
        LoadNames();
        LoadNamesForPower();

        // Started by name so that StopCoroutine("FadeIn") in DestoryModel can stop it. A coroutine
        // started from the IEnumerator, as in ModelFadeIn, is not stopped by the string form.
        StartCoroutine("FadeIn");
    }

    public Vector2 GetGameeScreenSize()
    {
        // A GameObject named "UI Root (2D)" with a UIRoot must exist, or this throws.
        var objUiRoot = GameObject.Find("UI Root (2D)");
        var uiRoot = objUiRoot.GetComponent<UIRoot>();
        // Converts screen pixels to NGUI virtual units. Example: activeHeight 720 on a 1920x1080
        // screen gives a ratio of 0.6667 and a size of (1280, 720), each rounded up by Ceil.
        float ratio = (float)uiRoot.activeHeight / Screen.height;
        Vector2 SIZE = new Vector2(Mathf.Ceil(Screen.width * ratio), Mathf.Ceil(Screen.height * ratio));
        return SIZE;
    }
    #region 三人編隊模型調用
    public void GroupmodelLoad(Game.CardInfo cardInfo, Game.Card cardData, int number)
    {
        // Formation-slot loader. It adds GroupModelUse with the slot number and the info-page
        // handler, and makes no rank bar. The model is appended to modelList, so slot order
        // depends on the callbacks arriving in slot order.
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            var initAnime = new AnimationHandler.AnimeID[] {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05,
            };

            UICharacter.Create(cardInfo.ID,
                               initAnime,
                               (uiCharacter) =>
                {
                    // Appended, not stored at index number, unlike ChangeGroupModel, which writes
                    // modelList[number] directly.
                    modelList.Add(model = uiCharacter.gameObject);

                    var m = model.AddComponent<GroupModelUse>();
                    m.CardNumber = number;
                    m.OnShowInfoPage = ShowCardInfoPage;

                    model.transform.parent = AllModel.transform;
                    model.transform.position = new Vector3(0, 0, 0);
                    model.transform.localEulerAngles = new Vector3(0, 180, 0);

                    if (cardInfo.ID == 199300)
                    {
                        RimLightSetting.ChangeColor(model, Color.gray);
                    }

                }, false);

        }

        // OnContingentFetter fires even when the card has no model name and nothing was created.
        if (OnContingentFetter != null)
            OnContingentFetter();
    }

    void ModelPostion()
    {
        // Deferred one frame so models added by the GroupmodelLoad callbacks are in modelList. The
        // loop also copies each slot into the modelList_N and cardData_N snapshots that
        // ChangeGroupModel later uses to rebuild the lists. CardsData must have an entry for every
        // non-null model slot.
        CDaemon.CallAfterFrames(1, () =>
        {
            for (var i = 0; i < modelList.Count; ++i)
            {
                // A Unity object reference tests false once destroyed, so a destroyed model is
                // skipped here just like a null slot.
                if (i == 0 && modelList[0])
                {
                    modelList[i].transform.localPosition = model1;
                    modelList_0 = modelList[i];
                    cardData_0 = CardsData[i];
                }
                else if (i == 1 && modelList[1])
                {
                    modelList[i].transform.localPosition = model2;
                    modelList_1 = modelList[i];
                    cardData_1 = CardsData[i];
                }
                else if (i == 2 && modelList[2])
                {
                    modelList[i].transform.localPosition = model3;
                    modelList_2 = modelList[i];
                    cardData_2 = CardsData[i];
                }
            }

            // Turns back on the main page model root, which DestoryModel may have hidden instead
            // of destroying.
            if (Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel != null)
                Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel.SetActive(true);
        });
    }

    /// <summary>
    /// Snapshots per slot of the model and its card. The deferred rebuild in ChangeGroupModel
    /// clears modelList and CardsData and refills them from these fields in slot order 0, 1, 2.
    /// </summary>
    private GameObject modelList_0;
    private GameObject modelList_1;
    private GameObject modelList_2;
    private Game.Card cardData_0;
    private Game.Card cardData_1;
    private Game.Card cardData_2;

    /// <summary>
    /// Card per slot, parallel to modelList, with null for empty slots. ShowCardInfoPage reads it
    /// by slot number.
    /// </summary>
    public List<Game.Card> CardsData;
    public delegate void ContingentInfoPage(Game.Card card);
    /// <summary>
    /// Raised by ShowCardInfoPage with the card of the tapped slot.
    /// </summary>
    public ContingentInfoPage OnContingentInfo;

    public delegate void DeletInfoPage();
    /// <summary>
    /// Raised by DeleteCards instead of deleting, when LevelSetCount is false.
    /// </summary>
    public DeletInfoPage OnDeletInfo;

    public delegate void ContingentFetters();
    /// <summary>
    /// Raised after formation changes so listeners can refresh team-combination data.
    /// </summary>
    public ContingentFetters OnContingentFetter;

    public delegate void ContingentShowSFX();
    /// <summary>
    /// Raised at the end of ChangeGroupCards.
    /// </summary>
    public ContingentShowSFX OnContingentShowSFX;

    public void ChangeGroupModel(Game.CardInfo cardInfo, int number, Game.Card cardData, int groupId)
    {
        // Marks the main page models for destruction, so a later DestoryModel destroys them rather
        // than only hiding them.
        Main.Instance.topFrame.bDestoryMainPageModel = true;

        // 如果卡牌沒有變化，不重讀取模型
        if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[groupId][number])
        {
            // Listeners are still told to refresh, even though nothing changes.
            if (OnContingentFetter != null)
                OnContingentFetter();

            return;
        }

        // Looks for the chosen card already placed in another slot of this group. If the target
        // slot has no model, the old model is removed and the code below creates the card again in
        // the target slot. Otherwise the two slots are swapped. Slot i's model, group entry and
        // name bar are read for every i below CardsData.Count.
        for (var i = 0; i < CardsData.Count; ++i)
        {
            //如果編隊中已有此卡牌，則兩個編號模型對調
            if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[groupId][i])
            {
                //表示要的只是把卡片拔掉放到備戰區
                if (modelList[number] == null)
                {
                    // With the target slot empty, slot i is cleared here and the loop continues
                    // without returning. The creation code below then builds a fresh model at
                    // number, so the card moves from slot i to slot number.
                    Destroy(modelList[i]); //Destroy要比較久了所有先移動modelList[i]比較快
                    modelList[i] = null;
                    GameApp.Instance.SelfData.CardGroupList[groupId][i] = string.Empty;

                    this.NameList[i].SetActive(false);
                }
                else
                {
                    // changeID becomes i only when both slots hold models; the deferred lambdas
                    // below read changeID.
                    if (i != number && modelList[i] != null && modelList[number] != null)
                    {
                        changeID = i;
                    }

                    // First half of the swap, one frame later. The model from slot changeID moves
                    // to slot number's position and becomes that slot's snapshot. Name bars stay
                    // in place: bar changeID now shows the card from number and spins
                    // modelList[number], which the second half moves into changeID's position.
                    // Example: number 0, changeID 2 puts the right-hand model in the center, with
                    // cardData_0 = CardsData[2].
                    CDaemon.CallAfterFrames(1, () =>
                    {
                        if (number == 0)
                        {
                            if (modelList[number] != null)
                            {
                                modelList[changeID].transform.localPosition = model1;

                                modelList_0 = modelList[changeID];

                                NameList[changeID].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[number]);
                                NameList[changeID].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                                cardData_0 = CardsData[changeID];
                            }
                        }
                        else if (number == 1)
                        {
                            if (modelList[number] != null)
                            {
                                modelList[changeID].transform.localPosition = model2;

                                modelList_1 = modelList[changeID];

                                NameList[changeID].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[number]);
                                NameList[changeID].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                                cardData_1 = CardsData[changeID];
                            }
                        }
                        else if (number == 2 && modelList[number] != null)
                        {
                            modelList[changeID].transform.localPosition = model3;

                            modelList_2 = modelList[changeID];

                            NameList[changeID].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[number]);
                            NameList[changeID].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                            cardData_2 = CardsData[changeID];
                        }
                    });

                    // Second half, queued for the same frame as the first: the model at number
                    // moves to changeID's position and takes over that snapshot. The lists are not
                    // rebuilt yet, so both halves read the pre-swap indices.
                    CDaemon.CallAfterFrames(1, () =>
                    {
                        if (changeID == 0)
                        {
                            if (modelList[changeID] != null)
                            {
                                modelList[number].transform.localPosition = model1;

                                modelList_0 = modelList[number];

                                NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[changeID]);
                                NameList[number].GetComponent<SpinWithSwipe>().target = modelList[changeID].transform;
                                cardData_0 = CardsData[number];
                            }
                        }
                        else if (changeID == 1)
                        {
                            if (modelList[changeID] != null)
                            {
                                modelList[number].transform.localPosition = model2;

                                modelList_1 = modelList[number];

                                NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[changeID]);
                                NameList[number].GetComponent<SpinWithSwipe>().target = modelList[changeID].transform;
                                cardData_1 = CardsData[number];
                            }
                        }
                        else if (changeID == 2 && modelList[changeID] != null)
                        {
                            modelList[number].transform.localPosition = model3;

                            modelList_2 = modelList[number];

                            NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[changeID]);
                            NameList[number].GetComponent<SpinWithSwipe>().target = modelList[changeID].transform;
                            cardData_2 = CardsData[number];
                        }

                        //更新Group陣形與之對應的洰心，保存
                        GameApp.Instance.SelfData.CardGroupList[groupId][i] = CardsData[number].ID;
                        // The stored group exchanges the two IDs. Slot i gets the card that used
                        // to be at number, and slot number gets the chosen card. The lambda
                        // captures the loop variable i, whose value stays fixed because the method
                        // returns in the same iteration.
                        GameApp.Instance.SelfData.CardGroupList[groupId][number] = cardData.ID;


                        CDaemon.CallAfterFrames(2, () =>
                        {
                            // Two more frames later, modelList and CardsData are rebuilt from the
                            // snapshots, so index order matches the new screen positions. Both
                            // lists end up with exactly three entries.
                            modelList.Clear();
                            modelList.Add(modelList_0);
                            modelList.Add(modelList_1);
                            modelList.Add(modelList_2);

                            CardsData.Clear();
                            CardsData.Add(cardData_0);
                            CardsData.Add(cardData_1);
                            CardsData.Add(cardData_2);
                        });

                    });

                    // Fires right away, before the deferred swap has run.
                    if (OnContingentFetter != null)
                        OnContingentFetter();
                    return;
                }
            }
        }


        // New-card path: the old model in the slot is destroyed before the new one is requested,
        // so only one model stands in the slot.
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            //先刪除舊的數據
            if (modelList[number] != null)
            {
                Destroy(modelList[number]);
                modelList[number] = null;
            }


            var initAnime = new AnimationHandler.AnimeID[] {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05,
            };

            UICharacter.Create(cardInfo.ID,
                               initAnime,
                               (uiCharacter) =>
                {
                    // Written straight into slot number, so this path needs modelList to already
                    // have an entry at that index.
                    modelList[number] = model = uiCharacter.gameObject;

                    // Anchors the model to the bottom side once (runOnlyOnce), on top of the slot
                    // offset applied later.
                    UIAnchor anchor = model.AddComponent<UIAnchor>();
                    anchor.side = UIAnchor.Side.Bottom;
                    anchor.runOnlyOnce = true;


                    var m = model.AddComponent<GroupModelUse>();
                    m.CardNumber = number;
                    m.OnShowInfoPage = ShowCardInfoPage;

                    model.transform.parent = AllModel.transform;
                    model.transform.position = new Vector3(0, 0, 0);
                    model.transform.localEulerAngles = new Vector3(0, 180, 0);

                    if (cardInfo.ID == 199300)
                    {
                        RimLightSetting.ChangeColor(model, Color.gray);
                    }

                }, false);

        }

        // The snapshot takes whatever model holds when this line runs, which is the new model only
        // if the Create callback has already fired.
        if (number == 0)
        {
            modelList_0 = model;
            cardData_0 = cardData;
        }
        else if (number == 1)
        {
            modelList_1 = model;
            cardData_1 = cardData;
        }
        else if (number == 2)
        {
            modelList_2 = model;
            cardData_2 = cardData;

        }

        //更新Group陣線
        GameApp.Instance.SelfData.CardGroupList[groupId][number] = cardData.ID;
        // CardsData must already have an entry at number; GroupCards fills it with three entries.
        CardsData[number] = cardData;


        // 加载名称、等级信息
        GroupChangeNames(cardData, number);

        // One frame later the slot is nudged to its final spot: y is raised by 0.51 and x and z
        // are set per slot. Example: slot 1 at y 0 ends at (-0.35, 0.51, 0). When slot 2 is empty,
        // the slot 2 branch moves modelList[1] to the right instead.
        CDaemon.CallAfterFrames(1, () =>
        {
            if (number == 0)
            {
                modelList[0].transform.localPosition = new Vector3(0, modelList[0].transform.localPosition.y + 0.51f, -0.3f);
            }
            else if (number == 1)
            {
                modelList[1].transform.localPosition = new Vector3(-0.35f, modelList[1].transform.localPosition.y + 0.51f, 0f);
            }
            else if (number == 2)
            {
                if (modelList[2] != null)
                {
                    modelList[2].transform.localPosition = new Vector3(0.35f, modelList[2].transform.localPosition.y + 0.51f, 0f);
                }
                else
                {
                    modelList[1].transform.localPosition = new Vector3(0.35f, modelList[1].transform.localPosition.y + 0.51f, 0f);
                }
            }
        });

        //edit modelList / Lua 依舊會把list重新排列
        CDaemon.CallAfterFrames(2, () =>
        {
            // Rebuilds both lists from the snapshots two frames later, in the same way as the swap
            // path.
            modelList.Clear();
            modelList.Add(modelList_0);
            modelList.Add(modelList_1);
            modelList.Add(modelList_2);

            CardsData.Clear();
            CardsData.Add(cardData_0);
            CardsData.Add(cardData_1);
            CardsData.Add(cardData_2);
        });

        // Listeners are notified before the deferred positioning and rebuild have run.
        if (OnContingentFetter != null)
            OnContingentFetter();
    }

    /// <summary>
    /// Same flow as the overload above, but always on the current group. It does not set
    /// bDestoryMainPageModel, and it raises no fetter callback on any path, including the
    /// unchanged-card return.
    /// </summary>
    public void ChangeGroupModel(Game.CardInfo cardInfo, int number, Game.Card cardData)
    {
        // 如果卡牌沒有變化，不重讀取模型
        if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][number])
        {
            // Unchanged card: returns without touching anything.
            return;
        }

        for (var i = 0; i < CardsData.Count; ++i)
        {
            //如果編隊中已有此卡牌，則兩個編號模型對調
            if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][i])
            {
                //表示要的只是把卡片拔掉放到備戰區
                if (modelList[number] == null)
                {
                    // Moves the card out of slot i; as in the other overload, the loop continues
                    // and the code below recreates it at number.
                    Destroy(modelList[i]); //Destroy要比較久了所有先移動modelList[i]比較快
                    modelList[i] = null;
                    GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][i] = string.Empty;

                    this.NameList[i].SetActive(false);
                }
                else
                {
                    // Only a swap between two occupied slots updates changeID; otherwise the
                    // lambdas use the earlier value.
                    if (i != number && modelList[i] != null && modelList[number] != null)
                    {
                        changeID = i;
                    }

                    // First half of the swap one frame later. Name bars stay put and are
                    // retargeted to the model now standing in their position.
                    CDaemon.CallAfterFrames(1, () =>
                    {
                        if (number == 0)
                        {
                            if (modelList[number] != null)
                            {
                                modelList[changeID].transform.localPosition = model1;

                                modelList_0 = modelList[changeID];

                                NameList[changeID].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[number]);
                                NameList[changeID].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                                cardData_0 = CardsData[changeID];
                            }
                        }
                        else if (number == 1)
                        {
                            if (modelList[number] != null)
                            {
                                modelList[changeID].transform.localPosition = model2;

                                modelList_1 = modelList[changeID];

                                NameList[changeID].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[number]);
                                NameList[changeID].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                                cardData_1 = CardsData[changeID];
                            }
                        }
                        else if (number == 2 && modelList[number] != null)
                        {
                            modelList[changeID].transform.localPosition = model3;

                            modelList_2 = modelList[changeID];

                            NameList[changeID].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[number]);
                            NameList[changeID].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                            cardData_2 = CardsData[changeID];
                        }


                    });

                    // Second half; the stored group IDs are exchanged at its end.
                    CDaemon.CallAfterFrames(1, () =>
                    {
                        if (changeID == 0)
                        {
                            if (modelList[changeID] != null)
                            {
                                modelList[number].transform.localPosition = model1;

                                modelList_0 = modelList[number];

                                NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[changeID]);
                                NameList[number].GetComponent<SpinWithSwipe>().target = modelList[changeID].transform;
                                cardData_0 = CardsData[number];
                            }
                        }
                        else if (changeID == 1)
                        {
                            if (modelList[changeID] != null)
                            {
                                modelList[number].transform.localPosition = model2;

                                modelList_1 = modelList[number];

                                NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[changeID]);
                                NameList[number].GetComponent<SpinWithSwipe>().target = modelList[changeID].transform;
                                cardData_1 = CardsData[number];
                            }
                        }
                        else if (changeID == 2 && modelList[changeID] != null)
                        {
                            modelList[number].transform.localPosition = model3;

                            modelList_2 = modelList[number];

                            NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[changeID]);
                            NameList[number].GetComponent<SpinWithSwipe>().target = modelList[changeID].transform;
                            cardData_2 = CardsData[number];
                        }

                        //更新Group陣形與之對應的洰心，保存
                        GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][i] = CardsData[number].ID;
                        // Slot number ends up with the chosen card and slot i with the one it
                        // displaced.
                        GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][number] = cardData.ID;


                        // Rebuild from the snapshots two frames later, so list order follows the
                        // new layout.
                        CDaemon.CallAfterFrames(2, () =>
                        {
                            modelList.Clear();
                            modelList.Add(modelList_0);
                            modelList.Add(modelList_1);
                            modelList.Add(modelList_2);

                            CardsData.Clear();
                            CardsData.Add(cardData_0);
                            CardsData.Add(cardData_1);
                            CardsData.Add(cardData_2);
                        });

                    });


                    // The swap path returns here, so the creation code below runs only for a card
                    // not already in the group, or one just cleared from slot i.
                    return;
                }
            }
        }




        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            //先刪除舊的數據
            if (modelList[number] != null)
            {
                // Frees the slot before requesting the replacement model.
                Destroy(modelList[number]);
                modelList[number] = null;
            }


            var initAnime = new AnimationHandler.AnimeID[] {
            AnimationHandler.AnimeID.WAIT,
            AnimationHandler.AnimeID.ATTACK_01,
            AnimationHandler.AnimeID.ATTACK_02,
            AnimationHandler.AnimeID.ATTACK_03,
            AnimationHandler.AnimeID.ATTACK_04,
            AnimationHandler.AnimeID.ATTACK_05,
        };

            UICharacter.Create(cardInfo.ID,
                               initAnime,
                               (uiCharacter) =>
            {
                // The slot entry is replaced in place, keeping the other slots' indices unchanged.
                modelList[number] = model = uiCharacter.gameObject;

                UIAnchor anchor = model.AddComponent<UIAnchor>();
                anchor.side = UIAnchor.Side.Bottom;
                anchor.runOnlyOnce = true;

                var m = model.AddComponent<GroupModelUse>();
                m.CardNumber = number;
                m.OnShowInfoPage = ShowCardInfoPage;

                model.transform.parent = AllModel.transform;
                model.transform.position = new Vector3(0, 0, 0);
                model.transform.localEulerAngles = new Vector3(0, 180, 0);

                if (cardInfo.ID == 199300)
                {
                    RimLightSetting.ChangeColor(model, Color.gray);
                }

            }, false);

        }

        // As in the other overload, model holds the new object here only if the Create callback
        // has already run.
        if (number == 0)
        {
            modelList_0 = model;
            cardData_0 = cardData;
        }
        else if (number == 1)
        {
            modelList_1 = model;
            cardData_1 = cardData;
        }
        else if (number == 2)
        {
            modelList_2 = model;
            cardData_2 = cardData;

        }

        //更新Group陣線
        GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][number] = cardData.ID;
        // Keeps CardsData in step with the stored group right away; the snapshot rebuild follows
        // two frames later.
        CardsData[number] = cardData;

        // 加载名称、等级信息
        GroupChangeNames(cardData, number);

        // Deferred nudge: y +0.51 plus the slot's x and z. For slot 2, modelList[1] is moved
        // instead when slot 2 is empty.
        CDaemon.CallAfterFrames(1, () =>
        {
            if (number == 0)
            {
                modelList[0].transform.localPosition = new Vector3(0, modelList[0].transform.localPosition.y + 0.51f, -0.3f);
            }
            else if (number == 1)
            {
                modelList[1].transform.localPosition = new Vector3(-0.35f, modelList[1].transform.localPosition.y + 0.51f, 0f);
            }
            else if (number == 2)
            {
                if (modelList[2] != null)
                {
                    modelList[2].transform.localPosition = new Vector3(0.35f, modelList[2].transform.localPosition.y + 0.51f, 0f);
                }
                else
                {
                    modelList[1].transform.localPosition = new Vector3(0.35f, modelList[1].transform.localPosition.y + 0.51f, 0f);
                }
            }
        });

        //edit modelList / Lua 依舊會把list重新排列
        CDaemon.CallAfterFrames(2, () =>
        {
            // Rebuilds the slot-ordered lists two frames after the change.
            modelList.Clear();
            modelList.Add(modelList_0);
            modelList.Add(modelList_1);
            modelList.Add(modelList_2);

            CardsData.Clear();
            CardsData.Add(cardData_0);
            CardsData.Add(cardData_1);
            CardsData.Add(cardData_2);
        });
    }

    // 三人的替換
    public void ChangeGroupCards(Game.Card card, int number)
    {
        // Entry point when the player assigns a card to a formation slot. The group is picked in
        // this order: OneByOne, MoneyMoney, Escort, LegendPVE, then the current group. The first
        // matching mode wins.
        CourseManager.Instance.NextStepForSendMessage();

        var pdata = GameApp.Instance.SelfData;
        var CardList = pdata.CardGroupDataList;

        // Creates the panel and AllModel if needed, because the replacement model and labels are
        // parented to them.
        if (panel == null)
        {
            panel = NGUITools.AddChild(this.gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0, 0, 0);
        }

        if (AllModel == null)
        {
            AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
            AllModel.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        }

        // Marks the group list as changed.
        GameApp.Instance.SelfData.IsCardGroupListDirty = true;

        if (Pvp.IsOneByOne)
            ChangeGroupModel(card.Info, number, card, Pvp.cardGroupId);
        else if (Pvp.IsMoneyMoney)//資金爭奪
            ChangeGroupModel(card.Info, number, card, Pvp.MoneyGroupId);
        else if (Pvp.IsEscort)
            ChangeGroupModel(card.Info, number, card, Pvp.EscortGroupId); // 角色押镖
        else if (LegendPVEManager.Instance.isLegendPVE)
        {
            ChangeGroupModel(card.Info, number, card, LegendPVEManager.Instance.LEGEND_GROUP_INDEX);
        }
        else
            ChangeGroupModel(card.Info, number, card, GameApp.Instance.SelfData.CurrentGroupID);

        // Fires after ChangeGroupModel returns, so any deferred positioning may not have run yet.
        if (OnContingentShowSFX != null)
            OnContingentShowSFX();
    }
    #endregion

    #region 三人固定隊形

    /// <summary>
    /// Builds the three-slot formation editor. Two cases are handled. When the main page ModelLoad
    /// has no AllModel, this instance creates its own models. Otherwise it reuses the main page's
    /// models by copying that modelList. It then attaches GroupModelUse to each model, positions
    /// them a frame later, sums stats, builds name bars and swaps shaders to alpha.
    /// </summary>
    public void GroupCards()
    {
        LoadNumber_1 = 0;
        LoadNumber_2 = 0;
        LoadNumber_3 = 0;

        // A fresh list of exactly three slot entries is built below, with null for empty seats.
        CardsData = new List<Game.Card>();

        if (panel == null)
        {
            panel = NGUITools.AddChild(this.gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0, 0, 0);
        }

        // The first matching mode supplies the cards. Escort, MoneyMoney and LegendPVE also mark
        // the main page models for destruction and destroy them first, so new models are built for
        // those teams.
        if (Pvp.IsExpedition)
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID];
        }
        else if (Pvp.IsOneByOne) // 聯隊比武
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId];
        }
        else if (Pvp.IsEscort) // 角色押镖
        {
            Main.Instance.topFrame.bDestoryMainPageModel = true;

            // Once DestoryModel runs, the main page's AllModel is null, which sends the code below
            // into the branch that loads fresh models.
            if (Main.Instance != null && Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel != null)
                Main.Instance.topFrame.contents.GetComponent<ModelLoad>().DestoryModel();

            cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.EscortGroupId];
        }
        else if (Pvp.IsMoneyMoney)  // 資金爭奪
        {
            Main.Instance.topFrame.bDestoryMainPageModel = true;

            if (Main.Instance != null && Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel != null)
                Main.Instance.topFrame.contents.GetComponent<ModelLoad>().DestoryModel();

            cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId];
        }
        else if (LegendPVEManager.Instance.isLegendPVE)
        {
            Main.Instance.topFrame.bDestoryMainPageModel = true;

            if (Main.Instance != null && Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel != null)
                Main.Instance.topFrame.contents.GetComponent<ModelLoad>().DestoryModel();

            // LegendPVE builds its own list. A slot is null when it has no stored ID or its ID is
            // in _UsedCard. Example: IDs [a, b, ""] with b used gives [card a, null, card for ""].
            cards = new List<Card>();

            // Always three entries, one per slot, matching the loops below.
            for (int i = 0; i < 3; ++i)
            {
                if (GameApp.Instance.SelfData.CardGroupList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][i] == null || LegendPVEManager.Instance._UsedCard.Contains(GameApp.Instance.SelfData.CardGroupList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][i]))
                {
                    cards.Add(null);
                }
                else
                {
                    cards.Add(GameApp.Instance.SelfData.CardGroupDataList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][i]);
                }
            }
        }
        else
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID];
        }

        // Own AllModel only when the main page has none; otherwise models stay under the main
        // page's root.
        if (Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel == null)
        {
            if (AllModel == null)
            {
                AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
                AllModel.transform.localPosition = new Vector3(0f, -0.5f, 0f);
            }

            AllModel.transform.rotation = new Quaternion(0, allmodel_y, 0, 1);
        }

        // Fixed three-slot loop, so cards needs at least three entries. Loading happens only when
        // the main page has no AllModel and bDestoryMainPageModel is set.
        for (int i = 0; i < 3; i++)
        {
            if (cards[i] != null)
            {
                CardsData.Add(cards[i]);

                if (Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel == null && Main.Instance.topFrame.bDestoryMainPageModel)
                {
                    GroupmodelLoad(cards[i].Info, cards[i], i);
                }
            }
            else
            {
                CardsData.Add(null);

                if (Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel == null && Main.Instance.topFrame.bDestoryMainPageModel)
                {
                    // A null placeholder is appended right away, while real models are appended in
                    // their callbacks. Slot order in modelList therefore holds only if each
                    // callback runs before the next slot is handled.
                    modelList.Add(null);
                }
            }
        }

        // Reuse path: the main page's model objects are shared by reference, not copied.
        if (Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel != null)
        {
            for (var i = 0; i < Main.Instance.topFrame.contents.GetComponent<ModelLoad>().modelList.Count; ++i)
            {
                modelList.Add(Main.Instance.topFrame.contents.GetComponent<ModelLoad>().modelList[i]);
            }
        }


        // ModelUse is the single-view behaviour. It is removed so each model carries a single
        // GroupModelUse bound to its slot index and info handler. Unity finishes component
        // destruction at the end of the frame.
        for (var i = 0; i < modelList.Count; ++i)
        {
            if (modelList[i] != null)
            {
                if (modelList[i].GetComponent<ModelUse>() != null)
                {
                    Destroy(modelList[i].GetComponent<ModelUse>());
                }

                GroupModelUse m;

                if (modelList[i].GetComponent<GroupModelUse>() == null)
                {
                    m = modelList[i].AddComponent<GroupModelUse>();
                }
                else
                {
                    m = modelList[i].GetComponent<GroupModelUse>();
                }

                m.CardNumber = i;

                m.OnShowInfoPage = ShowCardInfoPage;

                modelList[i].transform.localEulerAngles = new Vector3(0, 180, 0);
            }
        }

        // Positions and snapshots are taken one frame later, once the callbacks have filled
        // modelList.
        ModelPostion();

        // 计算总属性、総卡牌度
        foreach (var card in cards)
        {
            // Stats accumulate onto the totals, skipping card 199300. The first card in the list
            // triggers the main page talk show.
            if (card != null)
            {
                // 计算总属性
                if (card.InfoID != 199300)
                {
                    cardHealth += card.HealthPoint;
                    cardAttack += card.AttackValue;
                    cardSkill += card.SKillPoint;
                    cardInt += card.IntPoint;
                }

                // 檢測卡片是否為第一張
                if (card == cards[0])
                {
                    TalkShowSystem.Instance.PlayTalkShow(card.InfoID, TalkShow.Type.MainPage);
                }
            }
        }

        // Name bars are built from modelList as it stands now, so slots whose models have not
        // arrived yet get a hidden bar.
        GroupLoadNames();

        // Same alpha-shader swap as in PvPCards. This method does not start FadeIn; the original
        // shaders return only when FadeIn runs, for example through ModelFadeIn.
        for (var i = 0; i < modelList.Count; ++i)
        {
            if (modelList[i] != null)
            {
                var skinnedMeshRenders = modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true);

                foreach (var skinModel in skinnedMeshRenders)
                {
                    List<Shader> shaders = new List<Shader>();

                    foreach (var mat in skinModel.materials)
                    {
                        shaders.Add(mat.shader);

                        if (mat.shader.name == "Transparent/Cutout/Diffuse")
                        {
                            mat.shader = Shader.Find("Custom/DiffuseAlpha");
                        }
                        else if (skinModel.material.shader.name == "Toon/Lighted Bumped Outline" || skinModel.material.shader.name == "Toon/Toon Outline")
                        {
                            mat.shader = Shader.Find("Toon/Toon_Outline_Alpha");
                        }
                    }

                    // Throws if a renderer is already recorded, for example when models reused
                    // from the main page were processed before RenderShaders was cleared.
                    RenderShaders.Add(skinModel, shaders);

                    ModelShader = skinModel;
                    ModelRenderer.Add(ModelShader);
                }
            }
        }
    }


    /// <summary>
    /// Variant of GroupCards for the first entry into the editor. It has no Escort branch and never
    /// destroys the main page models. LegendPVE uses the stored data list directly, and models are
    /// loaded whenever the main page has no AllModel, whatever bDestoryMainPageModel is.
    /// </summary>
    public void FirstGroupCards()
    {
        LoadNumber_1 = 0;
        LoadNumber_2 = 0;
        LoadNumber_3 = 0;

        CardsData = new List<Game.Card>();

        if (panel == null)
        {
            panel = NGUITools.AddChild(this.gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0, 0, 0);
        }

        // The first matching mode picks the group; otherwise the current group is used.
        if (Pvp.IsExpedition)
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID];
        }
        else if (Pvp.IsOneByOne) // 聯隊比武
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId];
        }
        else if (Pvp.IsMoneyMoney)  // 资金爭奪
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId];
        }
        else if (LegendPVEManager.Instance.isLegendPVE)
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX];
        }
        else
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID];
        }

        // A root is created only if the main page has none; otherwise its existing root is used.
        if (Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel == null)
        {
            if (AllModel == null)
            {
                AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
                AllModel.transform.localPosition = new Vector3(0f, -0.5f, 0f);
            }

            AllModel.transform.rotation = new Quaternion(0, allmodel_y, 0, 1);
        }

        for (int i = 0; i < 3; i++)
        {
            if (cards[i] != null)
            {
                CardsData.Add(cards[i]);

                // Loads a model for each filled slot whenever the main page has no root.
                if (Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel == null)
                {
                    GroupmodelLoad(cards[i].Info, cards[i], i);
                }
            }
            else
            {
                CardsData.Add(null);

                if (Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel == null)
                {
                    modelList.Add(null);
                }
            }
        }

        // Shares the main page's model objects instead of creating new ones.
        if (Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel != null)
        {
            for (var i = 0; i < Main.Instance.topFrame.contents.GetComponent<ModelLoad>().modelList.Count; ++i)
            {
                modelList.Add(Main.Instance.topFrame.contents.GetComponent<ModelLoad>().modelList[i]);
            }
        }

        // Swaps ModelUse for a GroupModelUse bound to the slot, as in GroupCards.
        for (var i = 0; i < modelList.Count; ++i)
        {
            if (modelList[i] != null)
            {
                if (modelList[i].GetComponent<ModelUse>() != null)
                {
                    Destroy(modelList[i].GetComponent<ModelUse>());
                }

                GroupModelUse m;

                if (modelList[i].GetComponent<GroupModelUse>() == null)
                {
                    m = modelList[i].AddComponent<GroupModelUse>();
                }
                else
                {
                    m = modelList[i].GetComponent<GroupModelUse>();
                }

                m.CardNumber = i;

                m.OnShowInfoPage = ShowCardInfoPage;

                modelList[i].transform.localEulerAngles = new Vector3(0, 180, 0);
            }
        }

        // Deferred positioning and snapshot capture, one frame later.
        ModelPostion();

        // 计算总属性、総卡牌度
        foreach (var card in cards)
        {
            if (card != null)
            {
                // 计算总属性
                if (card.InfoID != 199300)
                {
                    cardHealth += card.HealthPoint;
                    cardAttack += card.AttackValue;
                    cardSkill += card.SKillPoint;
                    cardInt += card.IntPoint;
                }

                // 檢測卡片是否為第一張
                if (card == cards[0])
                {
                    TalkShowSystem.Instance.PlayTalkShow(card.InfoID, TalkShow.Type.MainPage);
                }
            }
        }

        // Bars are created per modelList entry, and NameList must be empty beforehand for its
        // indices to match.
        GroupLoadNames();

        // Alpha-shader swap; originals are kept in RenderShaders for FadeIn.
        for (var i = 0; i < modelList.Count; ++i)
        {
            if (modelList[i] != null)
            {
                var skinnedMeshRenders = modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true);

                foreach (var skinModel in skinnedMeshRenders)
                {
                    List<Shader> shaders = new List<Shader>();

                    foreach (var mat in skinModel.materials)
                    {
                        shaders.Add(mat.shader);

                        if (mat.shader.name == "Transparent/Cutout/Diffuse")
                        {
                            mat.shader = Shader.Find("Custom/DiffuseAlpha");
                        }
                        else if (skinModel.material.shader.name == "Toon/Lighted Bumped Outline" || skinModel.material.shader.name == "Toon/Toon Outline")
                        {
                            mat.shader = Shader.Find("Toon/Toon_Outline_Alpha");
                        }
                    }

                    RenderShaders.Add(skinModel, shaders);

                    ModelShader = skinModel;
                    ModelRenderer.Add(ModelShader);
                }
            }
        }
    }

    /// <summary>
    /// Reset to 0 by each setup method.
    /// </summary>
    int LoadNumber_1 = 0;
    int LoadNumber_2 = 0;
    int LoadNumber_3 = 0;

    private void GroupChangeNames(Game.Card cards, int number)
    {
        // Refreshes one slot's name bar. The three branches are identical and only number 0 to 2
        // is handled. The parameter shadows the cards field, so the bar shows this card rather
        // than cards[number]. An empty slot hides its bar.
        if (number == 0)
        {
            if (modelList[number] != null)
            {
                NameList[number].SetActive(true);

                NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(cards);

                // SpinWithSwipe is added once per bar; later calls only retarget it to the slot's
                // current model.
                if (NameList[number].GetComponent<SpinWithSwipe>() == null)
                {
                    MainUIGeneral.AddUIButtonMessage(NameList[number], modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    NameList[number].AddComponent<SpinWithSwipe>().target = modelList[number].transform;
                }
                else
                {
                    MainUIGeneral.AddUIButtonMessage(NameList[number], modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    NameList[number].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                }
            }
            else
            {
                NameList[number].SetActive(false);
            }
        }
        else if (number == 1)
        {
            if (modelList[number] != null)
            {
                NameList[number].SetActive(true);

                NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(cards);

                if (NameList[number].GetComponent<SpinWithSwipe>() == null)
                {
                    MainUIGeneral.AddUIButtonMessage(NameList[number], modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    NameList[number].AddComponent<SpinWithSwipe>().target = modelList[number].transform;
                }
                else
                {
                    MainUIGeneral.AddUIButtonMessage(NameList[number], modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    NameList[number].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                }
            }
            else
            {
                NameList[number].SetActive(false);
            }
        }
        else if (number == 2)
        {
            if (modelList[number] != null)
            {
                NameList[number].SetActive(true);

                NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(cards);

                if (NameList[number].GetComponent<SpinWithSwipe>() == null)
                {
                    MainUIGeneral.AddUIButtonMessage(NameList[number], modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    NameList[number].AddComponent<SpinWithSwipe>().target = modelList[number].transform;
                }
                else
                {
                    MainUIGeneral.AddUIButtonMessage(NameList[number], modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    NameList[number].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                }
            }
            else
            {
                NameList[number].SetActive(false);
            }
        }
    }

    private void DeleteCards()
    {
        //刪除模型
        Main.Instance.topFrame.bDestoryMainPageModel = true;

        // UIButton.current is the NGUI button whose click is being handled. The local variable
        // shadows the DeleteModel field.
        GameObject DeleteModel = UIButton.current.gameObject;

        // Reads the slot number from the GroupPCName bar that owns this delete button;
        // GroupLoadNames sets it through Delete(i, ...).
        int number = DeleteModel.transform.parent.gameObject.GetComponent<GroupPCName>().Number;

        //判斷卡片等級限制
        if (!LevelSetCount && OnDeletInfo != null)
        {
            // When LevelSetCount is false and a listener exists, the listener handles it and
            // nothing is removed. Without a listener, the deletion goes ahead.
            OnDeletInfo();

            return;
        }

        //刪除模型
        Destroy(modelList[number]);
        // The slot keeps a null entry, so the other slots keep their indices.
        modelList[number] = null;

        // 刪除陣線資料
        if (Pvp.IsOneByOne)
        {
            // The same mode order as ChangeGroupCards picks which stored group has the slot
            // cleared to an empty string.
            GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][number] = string.Empty;
        }
        else if (Pvp.IsMoneyMoney)  // 资金爭奪
        {
            GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][number] = string.Empty;
        }
        else if (Pvp.IsEscort) // 角色押镖
        {
            GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][number] = string.Empty;
        }
        else if (LegendPVEManager.Instance.isLegendPVE)
        {
            GameApp.Instance.SelfData.CardGroupList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][number] = string.Empty;
        }
        else
        {
            GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][number] = string.Empty;
        }

        // Hides the bar; it stays in NameList so indices are unchanged.
        this.NameList[number].SetActive(false);

        //更新合体技
        if (OnContingentFetter != null)
            OnContingentFetter();

        // Both listeners run after the slot is cleared, so they see the updated group.
        if (OnContingentChangeCombat != null)
            OnContingentChangeCombat();
    }

    void GroupLoadNames()
    {
        // Builds one GroupPCName bar per modelList entry for slots 0 to 2, each under the panel.
        // Each bar gets a course-button ID "Name" plus the slot, a delete callback tied to its
        // slot, a click collider, and a click and swipe-to-spin hook when the slot has a model.
        // Bars are scaled to 0.9.
        DeleteBtns = new List<GameObject>();

        for (var i = 0; i < modelList.Count; ++i)
        {
            if (i == 0)
            {
                // Slot 0 is the center bar: x 0, with y set from the screen height below.
                GameObject nameBar = Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                // Registers the bar under course ID "Model" / "Name0", so other code can find it
                // by slot.
                MainUIGeneral.AddCourseButton(nameBar, "Model", "Name" + i);
                nameBar.transform.parent = teamtransform;
                nameBar.transform.localPosition = Vector3.zero;
                nameBar.transform.localScale = Vector3.one;


                // Delete(0, ...) stores the slot index that DeleteCards later reads back from the
                // bar.
                DeleteModel = new EventDelegate.Callback(DeleteCards);
                nameBar.GetComponent<GroupPCName>().Delete(0, DeleteModel);

                // The bar's delete button is collected so callers can reach all three.
                DeleteBtns.Add(nameBar.GetComponent<GroupPCName>().DeleteModel);

                if (modelList[i] != null)
                {
                    nameBar.GetComponent<GroupPCName>().ShowPCNameInfo(cards[i]);
                    nameBar.SetActive(true);
                }
                else
                {
                    nameBar.SetActive(false);
                }

                nameBar.transform.localScale = Vector3.one * 0.9f;
                // The y places the bar 180 virtual units above the bottom edge. Example: with a
                // virtual height of 720, y = -360 + 180 = -180.
                nameBar.transform.localPosition = new Vector3(0, -(GetGameeScreenSize().y / 2) + 180, 0);
                NameList.Add(nameBar);
            }
            else if (i == 1)
            {
                GameObject nameBar = Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                MainUIGeneral.AddCourseButton(nameBar, "Model", "Name" + i);
                nameBar.transform.parent = teamtransform;
                nameBar.transform.localPosition = Vector3.zero;
                nameBar.transform.localScale = Vector3.one;

                DeleteModel = new EventDelegate.Callback(DeleteCards);
                nameBar.GetComponent<GroupPCName>().Delete(1, DeleteModel);
                DeleteBtns.Add(nameBar.GetComponent<GroupPCName>().DeleteModel);

                if (modelList[i] != null)
                {
                    nameBar.GetComponent<GroupPCName>().ShowPCNameInfo(cards[i]);
                    nameBar.SetActive(true);
                }
                else
                {
                    nameBar.SetActive(false);
                }

                nameBar.transform.localScale = Vector3.one * 0.9f;
                // Left slot bar at x -230, at the same height as the center bar.
                nameBar.transform.localPosition = new Vector3(-230, -(GetGameeScreenSize().y / 2) + 180, 0);
                NameList.Add(nameBar);
            }
            else if (i == 2)
            {
                GameObject nameBar = Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                MainUIGeneral.AddCourseButton(nameBar, "Model", "Name" + i);
                nameBar.transform.parent = teamtransform;
                nameBar.transform.localPosition = Vector3.zero;
                nameBar.transform.localScale = Vector3.one;

                DeleteModel = new EventDelegate.Callback(DeleteCards);
                nameBar.GetComponent<GroupPCName>().Delete(2, DeleteModel);

                DeleteBtns.Add(nameBar.GetComponent<GroupPCName>().DeleteModel);

                if (modelList[i] != null)
                {
                    nameBar.GetComponent<GroupPCName>().ShowPCNameInfo(cards[i]);
                    nameBar.SetActive(true);
                }
                else
                {
                    nameBar.SetActive(false);
                }

                nameBar.transform.localScale = Vector3.one * 0.9f;
                // Right slot bar at x 230.
                nameBar.transform.localPosition = new Vector3(230, -(GetGameeScreenSize().y / 2) + 180, 0);
                NameList.Add(nameBar);
            }

            // Reads NameList[i] right after the append, which only matches when NameList was empty
            // before the loop; DestoryModel clears it.
            if (NameList[i] != null)
            {
                // A 120x250 collider centred 140 units above the bar's origin, so the tap area
                // reaches well above the label.
                bcollider = NameList[i].AddComponent<BoxCollider>();
                bcollider.center = new Vector3(0f, 140f, 0f);
                bcollider.size = new Vector3(120f, 250f, 0f);

                // Empty slots get no click or spin hook; their bars are hidden anyway.
                if (modelList[i] != null)
                {
                    MainUIGeneral.AddUIButtonMessage(NameList[i], modelList[i], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    NameList[i].AddComponent<SpinWithSwipe>().target = modelList[i].transform;
                }
            }
        }
    }

    #endregion

    #region 单人
    private void CreateAllModel()
    {
        if (panel == null)
        {
            panel = NGUITools.AddChild(this.gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            // The single-view panel sits 45 units higher than the panels built in the other
            // methods.
            panel.transform.localPosition = new Vector3(0, 45, 0);
        }

        if (AllModel == null)
        {
            AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
            AllModel.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        }

        AllModel.transform.rotation = new Quaternion(0, allmodel_y, 0, 1);

        // A new Basemap is added on each call; DestoryModel destroys only the one referenced here.
        Basemap = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, Resources.Load("UILocal/Prefabs/Basemap") as GameObject);
        Basemap.name = "Basemap";
        Basemap.transform.localPosition = new Vector3(0, -145, 0);
    }


    private void CreateModelRender()
    {
        // Saves each renderer's original shaders in material order, then swaps in alpha variants.
        // Cutout becomes DiffuseAlpha. When the first material is toon, the others become
        // Toon_Outline_Alpha. FadeIn restores from RenderShaders by the same index.
        for (var i = 0; i < modelList.Count; ++i)
        {
            if (modelList[i] != null)
            {
                var skinnedMeshRenders = modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true);

                foreach (var skinModel in skinnedMeshRenders)
                {
                    List<Shader> shaders = new List<Shader>();

                    foreach (var mat in skinModel.materials)
                    {
                        shaders.Add(mat.shader);

                        if (mat.shader.name == "Transparent/Cutout/Diffuse")
                        {
                            mat.shader = Shader.Find("Custom/DiffuseAlpha");
                        }
                        else if (skinModel.material.shader.name == "Toon/Lighted Bumped Outline" || skinModel.material.shader.name == "Toon/Toon Outline")
                        {
                            mat.shader = Shader.Find("Toon/Toon_Outline_Alpha");
                        }
                    }

                    // Dictionary.Add throws on a renderer seen before, so RenderShaders must be
                    // cleared between runs.
                    RenderShaders.Add(skinModel, shaders);

                    ModelShader = skinModel;
                    ModelRenderer.Add(ModelShader);
                }
            }
        }
    }

    public void ShowModelUseCard(GameObject parent, Game.Card showCard, bool setShowRank, bool setShowName, bool setUseLongPress)
    {
        // Shows one card on its own, under the given parent, with no rank bar. setShowName and
        // setUseLongPress decide whether the label has text and a long-press hook.
        LoadNumber_1 = 0;
        LoadNumber_2 = 0;
        LoadNumber_3 = 0;

        CreateAllModel();

        // cards is replaced by a one-element list, so the label code below reads cards[0].
        cards = new List<Game.Card>();
        cards.Add(showCard);

        for (var i = 0; i < cards.Count; ++i)
        {
            //加载模型
            if (cards[i] != null)
            {
                //加载模型
                modelLoad(parent, cards[i].Info, cards[i].Star, cards[i], false);


                // 计算总属性
                if (cards[i].InfoID != 199300)
                {
                    // The single card's stats go into the running totals unless it is card 199300.
                    cardHealth += cards[i].HealthPoint;
                    cardAttack += cards[i].AttackValue;
                    cardSkill += cards[i].SKillPoint;
                    cardInt += cards[i].IntPoint;
                }

                // 檢測卡片是否為第一張
                if (cards[i] == cards[0])
                {
                    TalkShowSystem.Instance.PlayTalkShow(cards[i].InfoID, TalkShow.Type.MainPage);
                }
            }
            else
            {
                // A null card still yields one slot entry in each list.
                RankList.Add(null);
                modelList.Add(null);
            }
        }

        // Shaders are swapped before FadeIn starts, so the fade begins from alpha 0.2.
        CreateModelRender();
        // LoadNames only makes a label for a model already in modelList when this line runs.
        LoadNames(setShowName, setUseLongPress);

        StartCoroutine("FadeIn");
    }

    public void ShowModelUseCard(Game.Card showCard, bool setShowRank, bool setShowName, bool setUseLongPress)
    {
        // Same as the overload above, but the model goes under AllModel.
        LoadNumber_1 = 0;
        LoadNumber_2 = 0;
        LoadNumber_3 = 0;

        CreateAllModel();

        // One-element list, read as slot 0 by the label code.
        cards = new List<Game.Card>();
        cards.Add(showCard);

        for (var i = 0; i < cards.Count; ++i)
        {
            //加载模型
            if (cards[i] != null)
            {
                //加载模型
                modelLoad(cards[i].Info, cards[i].Star, cards[i], false);

                // 计算总属性
                if (cards[i].InfoID != 199300)
                {
                    cardHealth += cards[i].HealthPoint;
                    cardAttack += cards[i].AttackValue;
                    cardSkill += cards[i].SKillPoint;
                    cardInt += cards[i].IntPoint;
                }

                // 檢測卡片是否為第一張
                if (cards[i] == cards[0])
                {
                    TalkShowSystem.Instance.PlayTalkShow(cards[i].InfoID, TalkShow.Type.MainPage);
                }
            }
            else
            {
                // Null placeholders for an empty card.
                RankList.Add(null);
                modelList.Add(null);
            }
        }


        CreateModelRender();
        // Labels follow the caller's name and long-press flags.
        LoadNames(setShowName, setUseLongPress);

        StartCoroutine("FadeIn");
    }

    public void Cards()
    {
        // Current group team view: three slots with rank bars, level or name labels with
        // long-press, then a fade-in.
        LoadNumber_1 = 0;
        LoadNumber_2 = 0;
        LoadNumber_3 = 0;

        CreateAllModel();

        // The current group's data list must have at least three entries for the loop below.
        cards = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID];

        for (int i = 0; i < 3; i++)
        {
            // Filled slots load a model with a rank bar; empty ones push nulls into RankList and
            // modelList.
            if (cards[i] != null)
            {
                //加载模型
                modelLoad(cards[i].Info, cards[i].Star, cards[i]);

                // 计算总属性
                if (cards[i].InfoID != 199300)
                {
                    cardHealth += cards[i].HealthPoint;
                    cardAttack += cards[i].AttackValue;
                    cardSkill += cards[i].SKillPoint;
                    cardInt += cards[i].IntPoint;
                }

                // 檢測卡片是否為第一張
                if (cards[i] == cards[0])
                {
                    TalkShowSystem.Instance.PlayTalkShow(cards[i].InfoID, TalkShow.Type.MainPage);
                }
            }
            else
            {
                // Placeholders keep slot i at index i in both lists.
                RankList.Add(null);
                modelList.Add(null);
            }
        }

        CreateModelRender();
        // Labels show text and take long presses in this view.
        LoadNames(true, true);


        StartCoroutine("FadeIn");
    }

    #endregion

    /// <summary>
    /// Pvp counterparts of the slot lists. pvpList holds the models and the rest hold their bars
    /// and labels, each index-aligned with pvpList.
    /// </summary>
    public List<UnityEngine.GameObject> pvpList = new List<UnityEngine.GameObject>();
    public List<UnityEngine.GameObject> pvpRankList = new List<UnityEngine.GameObject>();
    public List<UnityEngine.GameObject> pvpPowerList = new List<UnityEngine.GameObject>();
    public List<UnityEngine.GameObject> pvpNameList = new List<UnityEngine.GameObject>();

    /// <summary>
    /// Models by slot, shared by every loader, positioning loop and label loop in this class.
    /// </summary>
    public List<UnityEngine.GameObject> modelList = new List<UnityEngine.GameObject>();
    public List<UnityEngine.GameObject> ghostlList = new List<UnityEngine.GameObject>();
    /// <summary>
    /// Rank bars by slot, with null for card 199300 and for empty slots.
    /// </summary>
    public List<UnityEngine.GameObject> RankList = new List<UnityEngine.GameObject>();
    /// <summary>
    /// Name bars by slot. The label builders append to it, so it must start empty for index i to
    /// match slot i.
    /// </summary>
    public List<UnityEngine.GameObject> NameList = new List<UnityEngine.GameObject>();
    public GameObject panel;
    private GameObject Basemap;
    /// <summary>
    /// Power labels by slot, with null for empty slots.
    /// </summary>
    public List<UnityEngine.GameObject> PowerList = new List<UnityEngine.GameObject>();

    public GameObject AllModel;//天狗斬四滑動時的模板

    /// <summary>
    /// Renderers whose materials FadeIn animates. RenderShaders maps each one to its original
    /// shaders in material order.
    /// </summary>
    public List<SkinnedMeshRenderer> ModelRenderer = new List<SkinnedMeshRenderer>();
    public Dictionary<SkinnedMeshRenderer, List<Shader>> RenderShaders = new Dictionary<SkinnedMeshRenderer, List<Shader>>();

    /// <summary>
    /// When false, DeleteCards hands off to OnDeletInfo instead of removing the card, if a listener
    /// is set.
    /// </summary>
    public bool LevelSetCount = true;
    /// <summary>
    /// true makes labels show the level text and false shows card names. It also decides whether
    /// course IDs carry the slot number. Clicking Combat flips it.
    /// </summary>
    private bool changeLv_Name = true;

    private string ID;
    private bool changed = false;

    /// <summary>
    /// Receives clicks routed by UIButtonMessage. Only the Combat label is handled: each click
    /// flips changeLv_Name and rewrites the name bars to match.
    /// </summary>
    private void OnBtnClicked(GameObject src)
    {
        if (src == Combat)
        {
            if (changeLv_Name)
            {
                changeLv_Name = false;
                ChangeLVandName(false);
            }
            else if (!changeLv_Name)
            {
                changeLv_Name = true;
                ChangeLVandName(true);
            }
        }
    }

    /// <summary>
    /// Local offsets under AllModel: center slot (model1) moved 0.3 back on z, left (model2) and
    /// right (model3) at x -0.35 and +0.35.
    /// </summary>
    private Vector3 model1 = new Vector3(0, 0, -0.3f);  //中間
    private Vector3 model2 = new Vector3(-0.35f, 0f, 0);
    private Vector3 model3 = new Vector3(0.35f, 0f, 0);

    /// <summary>
    /// Team stat totals summed by the setup methods, with card 199300 left out.
    /// </summary>
    private int cardHealth = 0;
    private int cardAttack = 0;
    private int cardInt = 0;
    private int cardSkill = 0;

    #region NameAndLVPanel

    // 比武页面针对Pvp使用
    public void LoadPvpPower()
    {
        // One power label per pvpList entry: pink gradient, text is the translated prefix plus the
        // card's total power. FightingFormula.GetCardPower is called with a list holding only that
        // card, at pvpSaintLevel. When pvpCards[1] is null, the label at index 1 shows
        // pvpCards[2]. Example: [A, null, C] gives labels for A and C.
        for (int i = 0; i < pvpList.Count; i++)
        {
            // Course ID "Power" plus the index lets other code find each label.
            GameObject nameBar = Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;
            MainUIGeneral.AddCourseButton(nameBar, "Model", "Power" + i);
            nameBar.transform.parent = teamtransform;
            nameBar.transform.localPosition = Vector3.zero;
            nameBar.transform.localScale = new Vector3(1, 1, 1);

            UILabel pvpNamePower = nameBar.GetComponentInChildren<UILabel>();
            pvpNamePower.effectStyle = UILabel.Effect.Outline8;
            pvpNamePower.effectColor = Color.black;
            pvpNamePower.fontSize = 22;
            pvpNamePower.color = new Color(1f, 0.7372549f, 0.7372549f); // 粉紅色
            pvpNamePower.applyGradient = true;
            pvpNamePower.gradientTop = Color.white;
            pvpNamePower.gradientBottom = new Color(1f, 0.5647059f, 0.5647059f);

            // The power call takes a team list; here it holds only the one card.
            var listCards = new List<Card>();

            if (i == 0)
            {
                if (pvpNamePower != null && pvpCards[i] != null)
                {
                    listCards.Clear();
                    listCards.Add(pvpCards[i]);
                    pvpNamePower.text = CommonData.Instance.TranslatedString(5000261) + FightingFormula.GetCardPower(pvpCards[i], listCards, pvpSaintLevel, true).TotalPower.ToString();
                }
            }
            else if (i == 1 && pvpCards[1] != null)
            {
                if (pvpNamePower != null)
                {
                    listCards.Clear();
                    listCards.Add(pvpCards[i]);
                    pvpNamePower.text = CommonData.Instance.TranslatedString(5000261) + FightingFormula.GetCardPower(pvpCards[i], listCards, pvpSaintLevel, true).TotalPower.ToString();
                }
            }
            else if (i == 2 || pvpCards[1] == null)
            {
                // check maps label index 1 to card index 2 when the middle card is missing, so
                // labels stay packed.
                int check = i;

                if (i == 1)
                    check = i + 1;

                if (pvpNamePower != null && pvpCards[check] != null)
                {
                    listCards.Clear();
                    listCards.Add(pvpCards[check]);
                    pvpNamePower.text = CommonData.Instance.TranslatedString(5000261) + FightingFormula.GetCardPower(pvpCards[check], listCards, pvpSaintLevel, true).TotalPower.ToString();
                }
            }

            // Appended in index order, so pvpPowerList[i] is the label just built.
            pvpPowerList.Add(nameBar);

            // First placement: (450, -210), (330, -190), then (590, -190). SetPvpPowerListPos
            // later moves each label under its name label.
            if (i == 0)
            {
                if (pvpPowerList[i] != null)
                {
                    pvpPowerList[i].transform.localPosition = new Vector3(450, -210, 0);
                }
            }
            else if (i == 1 && pvpCards[1] != null)
            {
                if (pvpPowerList[i] != null)
                {
                    pvpPowerList[i].transform.localPosition = new Vector3(330, -190, 0);
                }
            }
            else if (i == 2 || pvpCards[1] == null)
            {
                if (pvpPowerList[i] != null)
                {
                    pvpPowerList[i].transform.localPosition = new Vector3(590, -190, 0);
                }
            }
        }
    }

    // 比武页面针对Pvp使用
    public void LoadPvpNames()
    {
        // One name label per pvpList entry. When changeLv_Name is true, it shows the translated
        // level prefix plus the level, and otherwise the card name. The color is picked by
        // Info.Quality from six entries, so a quality outside 0 to 5 throws. It then positions
        // each label, adds a click collider routed to the pvp model and a swipe-to-spin hook, and
        // finally builds the power labels.
        for (int i = 0; i < pvpList.Count; i++)
        {
            // The flag is read per label, so every label in one call uses the same mode unless it
            // changes midway.
            if (changeLv_Name)
            {
                GameObject nameBar = Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;
                MainUIGeneral.AddCourseButton(nameBar, "Model", "Name" + i);
                nameBar.transform.parent = teamtransform;
                nameBar.transform.localPosition = Vector3.zero;
                nameBar.transform.localScale = new Vector3(1, 1, 1);

                UILabel pvpNameLevel = nameBar.GetComponentInChildren<UILabel>();
                pvpNameLevel.effectStyle = UILabel.Effect.Outline8;
                pvpNameLevel.effectColor = Color.black;
                // Color per card quality, indexed directly by Info.Quality.
                Color[] colors = new Color[6] {
                    new Color(255/255f,255/255f,255/255f),
                    new Color(0/255f,230/255f,0/255f),
                    new Color(0/255f,150/255f,255/255f),
                    new Color(210/255f,0/255f,255/255f),
                    new Color(250/255f,255/255f,0/255f),
                    new Color(255/255f,180/255f,0/255f)
                };

                if (i == 0)
                {
                    if (pvpNameLevel != null)
                    {
                        pvpNameLevel.text = CommonData.Instance.TranslatedString(5000214) + pvpCards[i].Level;
                        pvpNameLevel.color = colors[pvpCards[i].Info.Quality];
                    }
                }
                else if (i == 1 && pvpCards[1] != null)
                {
                    if (pvpNameLevel != null)
                    {
                        pvpNameLevel.text = CommonData.Instance.TranslatedString(5000214) + pvpCards[i].Level;
                        pvpNameLevel.color = colors[pvpCards[i].Info.Quality];
                        pvpNameLevel.effectColor = Color.black;
                    }
                }
                else if (i == 2 || pvpCards[1] == null)
                {
                    // Index 1 shows pvpCards[2] when the middle card is missing, matching
                    // LoadPvpPower.
                    int check = i;

                    if (i == 1)
                        check = i + 1;

                    if (pvpNameLevel != null && pvpCards[check] != null)
                    {
                        pvpNameLevel.text = CommonData.Instance.TranslatedString(5000214) + pvpCards[check].Level;
                        pvpNameLevel.color = colors[pvpCards[check].Info.Quality];
                    }
                }

                pvpNameList.Add(nameBar);
            }
            else if (!changeLv_Name)
            {
                GameObject nameBar = Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;
                // In name mode the course ID has no slot suffix, so every label gets the same ID
                // "Name".
                MainUIGeneral.AddCourseButton(nameBar, "Model", "Name");
                nameBar.transform.parent = teamtransform;
                nameBar.transform.localPosition = Vector3.zero;
                nameBar.transform.localScale = new Vector3(1, 1, 1);

                UILabel pvpName = nameBar.GetComponentInChildren<UILabel>();
                pvpName.effectStyle = UILabel.Effect.Outline8;
                pvpName.effectColor = Color.black;
                Color[] colors = new Color[6] {
                    new Color(255/255f,255/255f,255/255f),// 白色--1
                    new Color(0/255f,230/255f,0/255f),  // 綠色--2
                    new Color(0/255f,150/255f,255/255f),// 藍色--3
                    new Color(210/255f,0/255f,255/255f),//紫色--4
                    new Color(250/255f,255/255f,0/255f),// 黃色--5
                    new Color(255/255f,180/255f,0/255f)//橙色--6
                };

                if (i == 0)
                {
                    if (pvpName != null)
                    {
                        pvpName.text = pvpCards[i].Info.Name;
                        pvpName.color = colors[pvpCards[i].Info.Quality];
                    }
                }
                else if (i == 1 && pvpCards[1] != null)
                {
                    if (pvpName != null)
                    {
                        pvpName.text = pvpCards[i].Info.Name;
                        pvpName.color = colors[pvpCards[i].Info.Quality];
                        pvpName.effectColor = Color.black;
                    }
                }
                else if (i == 2 || pvpCards[1] == null)
                {
                    int check = i;

                    if (i == 1)
                        check = i + 1;

                    if (pvpName != null && pvpCards[check] != null)
                    {
                        pvpName.text = pvpCards[check].Info.Name;
                        pvpName.color = colors[pvpCards[check].Info.Quality];
                    }
                }

                pvpNameList.Add(nameBar);
            }

            // First placement uses the same coordinates as the power labels; SetPvpNameListPos
            // later moves them to their final layout.
            if (i == 0)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(450, -210, 0);
                }
            }
            else if (i == 1 && pvpCards[1] != null)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(330, -190, 0);
                }
            }
            else if (i == 2 || pvpCards[1] == null)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(590, -190, 0);
                }
            }

            // Same tap collider as the formation bars: 120x250, centred 140 units above the label.
            if (pvpNameList[i] != null)
            {
                bcollider = pvpNameList[i].AddComponent<BoxCollider>();
                bcollider.center = new Vector3(0f, 140f, 0f);
                bcollider.size = new Vector3(120f, 250f, 0f);

                // Clicks go to the pvp model in the same index, not to this component.
                MainUIGeneral.AddUIButtonMessage(pvpNameList[i], pvpList[i], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);

                // The static IsOneByOne flag turns off swipe-to-spin on every instance.
                if (!IsOneByOne)
                {
                    pvpNameList[i].AddComponent<SpinWithSwipe>().target = pvpList[i].transform;
                }
            }

        }

        LoadPvpPower();
    }


    #region 各功能呼叫
    private void CreateNameLabel(int i, bool showName)
    {
        // Builds one level-or-name label for slot i and appends it to NameList. Text is filled
        // only when modelList[i] and cards[i] are both set; with showName false, the label is
        // still added but disabled.
        GameObject nameBar = Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;

        // Level mode tags the course ID with the slot number; name mode uses the plain "Name" ID.
        if (changeLv_Name)
        {
            MainUIGeneral.AddCourseButton(nameBar, "Model", "Name" + i);
        }
        else
        {
            MainUIGeneral.AddCourseButton(nameBar, "Model", "Name");
        }

        nameBar.transform.parent = teamtransform;
        nameBar.transform.localPosition = Vector3.zero;
        nameBar.transform.localScale = new Vector3(1, 1, 1);

        // The label text comes from the first UILabel in the prefab's hierarchy.
        UILabel pcName = nameBar.GetComponentInChildren<UILabel>();
        // The three slot branches below are identical, and slots beyond 2 get no text.
        if (showName)
        {
            pcName.effectStyle = UILabel.Effect.Outline8;
            pcName.effectColor = Color.black;

            Color[] colors = new Color[6] {
                    new Color(255/255f,255/255f,255/255f),
                    new Color(0/255f,230/255f,0/255f),
                    new Color(0/255f,150/255f,255/255f),
                    new Color(210/255f,0/255f,255/255f),
                    new Color(250/255f,255/255f,0/255f),
                    new Color(255/255f,180/255f,0/255f)
                };

            // Same six quality colors as the pvp labels, indexed by Info.Quality.
            if (i == 0 && modelList[i] != null)
            {
                if (cards[i] != null)
                {
                    if (changeLv_Name)
                    {
                        pcName.text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                    }
                    else
                    {
                        pcName.text = cards[i].Info.Name;
                    }

                    pcName.color = colors[cards[i].Info.Quality];
                    pcName.effectColor = Color.black;
                }
            }
            else if (i == 1 && modelList[i] != null)
            {
                if (cards[i] != null)
                {
                    if (changeLv_Name)
                    {
                        pcName.text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                    }
                    else
                    {
                        pcName.text = cards[i].Info.Name;
                    }

                    pcName.color = colors[cards[i].Info.Quality];
                    pcName.effectColor = Color.black;

                }
            }
            else if (i == 2 && modelList[i] != null)
            {
                if (cards[i] != null)
                {
                    if (changeLv_Name)
                    {
                        pcName.text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                    }
                    else
                    {
                        pcName.text = cards[i].Info.Name;
                    }

                    pcName.color = colors[cards[i].Info.Quality];
                    pcName.effectColor = Color.black;
                }
            }
        }
        else
        {
            // A hidden label still takes a NameList entry, keeping slot indices aligned.
            pcName.enabled = false;
        }

        // Appended, so the caller must call this in slot order with NameList starting empty.
        NameList.Add(nameBar);
    }

    private void CreateNameLabelForPower(int i, bool showName)
    {
        // Builds one power label for slot i with a blue gradient. The text is the translated
        // prefix plus the card's solo power at the player's MilitarySaintLevel. It is appended to
        // PowerList, and disabled when showName is false.
        GameObject nameBar = Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;

        if (changeLv_Name)
        {
            MainUIGeneral.AddCourseButton(nameBar, "Model", "Power" + i);
        }
        else
        {
            MainUIGeneral.AddCourseButton(nameBar, "Model", "Power");
        }

        nameBar.transform.parent = teamtransform;
        nameBar.transform.localPosition = Vector3.zero;
        nameBar.transform.localScale = new Vector3(1, 1, 1);

        UILabel pcName = nameBar.GetComponentInChildren<UILabel>();
        // The formula takes a team list; it holds only this slot's card.
        List<Card> check = new List<Card>();

        if (showName)
        {
            pcName.effectStyle = UILabel.Effect.Outline8;
            pcName.effectColor = Color.black;
            pcName.fontSize = 22;

            pcName.applyGradient = true;
            pcName.gradientTop = new Color(159 / 255f, 243 / 255f, 1f);
            pcName.gradientBottom = new Color(81 / 255f, 168 / 255f, 1f);
            pcName.effectColor = Color.black;

            if (i == 0 && modelList[i] != null)
            {
                if (cards[i] != null)
                {
                    check.Clear();
                    check.Add(cards[i]);
                    // Power is computed for the card on its own, not with its teammates.
                    pcName.text = CommonData.Instance.TranslatedString(5000261) + FightingFormula.GetCardPower(cards[i], check, Game.PlayerData.Instance.MilitarySaintLevel, true).TotalPower.ToString();
                }
            }
            else if (i == 1 && modelList[i] != null)
            {
                if (cards[i] != null)
                {
                    check.Clear();
                    check.Add(cards[i]);
                    pcName.text = CommonData.Instance.TranslatedString(5000261) + FightingFormula.GetCardPower(cards[i], check, Game.PlayerData.Instance.MilitarySaintLevel, true).TotalPower.ToString();
                }
            }
            else if (i == 2 && modelList[i] != null)
            {
                if (cards[i] != null)
                {
                    check.Clear();
                    check.Add(cards[i]);
                    pcName.text = CommonData.Instance.TranslatedString(5000261) + FightingFormula.GetCardPower(cards[i], check, Game.PlayerData.Instance.MilitarySaintLevel, true).TotalPower.ToString();
                }
            }
        }
        else
        {
            // A disabled label still takes a PowerList slot.
            pcName.enabled = false;
        }

        PowerList.Add(nameBar);
    }

    public void LoadNamesForPower(bool showName = true, bool useLongPress = true)
    {
        // A power label per filled slot, or a null for empty ones, so PowerList[i] matches slot i.
        // Positions are (0, -230) for the center and (-220 or 220, -190) for the sides, the same
        // spots LoadNames uses.
        for (int i = 0; i < modelList.Count; i++)
        {
            // PowerList[i] just after CreateNameLabelForPower is the label it added, as long as
            // PowerList was empty before the loop.
            if (modelList[i] != null)
            {
                CreateNameLabelForPower(i, showName);

                if (i == 0)
                {
                    if (PowerList[i] != null)
                    {
                        PowerList[i].transform.localPosition = new Vector3(0, -230, 0);
                    }
                }
                else if (i == 1 && PowerList[i] != null)
                {
                    if (PowerList[i] != null)
                    {
                        PowerList[i].transform.localPosition = new Vector3(-220, -190, 0);
                    }
                }
                else if (i == 2 && PowerList[i] != null)
                {
                    if (PowerList[i] != null)
                    {
                        PowerList[i].transform.localPosition = new Vector3(220, -190, 0);
                    }
                }
            }
            else
            {
                // Keeps PowerList slot-aligned for empty seats.
                PowerList.Add(null);
            }
        }
    }

    public void LoadNames(bool showName = true, bool useLongPress = true)
    {
        // Name or level bar for each filled slot, or a null for empty ones. Each bar is placed,
        // given a tap collider routed to its model, optionally a 0.3-second long press that sends
        // OnCardButtonLongPress to the model, and a swipe-to-spin hook unless IsOneByOne is set.
        for (int i = 0; i < modelList.Count; i++)
        {
            // Empty slots get a null instead of a bar, keeping NameList aligned with modelList.
            if (modelList[i] != null)
            {
                CreateNameLabel(i, showName);

                if (i == 0)
                {
                    if (NameList[i] != null)
                    {
                        NameList[i].transform.localPosition = new Vector3(0, -230, 0);
                    }
                }
                else if (i == 1 && NameList[i] != null)
                {
                    if (NameList[i] != null)
                    {
                        NameList[i].transform.localPosition = new Vector3(-220, -190, 0);
                    }
                }
                else if (i == 2 && NameList[i] != null)
                {
                    if (NameList[i] != null)
                    {
                        NameList[i].transform.localPosition = new Vector3(220, -190, 0);
                    }
                }

                // The collider reaches 140 units above the bar so taps in the space above the
                // label register.
                if (NameList[i] != null)
                {
                    // bcollider is a scratch reference, reused for each collider created here.
                    bcollider = NameList[i].AddComponent<BoxCollider>();
                    bcollider.center = new Vector3(0f, 140f, 0f);
                    bcollider.size = new Vector3(120f, 250f, 0f);
                    MainUIGeneral.AddUIButtonMessage(NameList[i], modelList[i], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);

                    // The long-press hook targets the model object, which must handle
                    // OnCardButtonLongPress.
                    if (useLongPress)
                    {
                        var umes = NameList[i].AddComponent<UIButtonMessageEx>();
                        umes.trigger = UIButtonMessageEx.Trigger.OnLongPress;
                        umes.target = modelList[i];
                        umes.longPressDuration = 0.3f;
                        umes.functionName = "OnCardButtonLongPress";
                    }

                    // The static IsOneByOne flag turns off swipe-to-spin for every instance.
                    if (!IsOneByOne)
                    {
                        NameList[i].AddComponent<SpinWithSwipe>().target = modelList[i].transform;
                    }
                }
            }
            else
            {
                // A null placeholder keeps later bars at their slot index.
                NameList.Add(null);
            }
        }
    }

    #endregion

    private void ChangeLVandName(bool change)
    {
        // Rewrites the existing name bars in place: level text when change is true, card names
        // when false. cards must have an entry for each non-null bar index, since cards[i] is read
        // directly.
        if (change)
        {
            for (int i = 0; i < NameList.Count; i++)
            {
                if (i == 0 && NameList[i] != null)
                {
                    NameList[i].GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                }
                else if (i == 1 && NameList[i] != null)
                {
                    NameList[i].GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                }
                else if (i == 2 && NameList[i] != null)
                {
                    NameList[i].GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                }
            }
        }
        // A separate if, not an else; the two conditions cannot both hold.
        if (!change)
        {
            for (int i = 0; i < NameList.Count; i++)
            {
                // Slots without a bar are skipped, as in the level branch.
                if (i == 0 && NameList[i] != null)
                {
                    // The name comes from the card's Info, the same text CreateNameLabel uses in
                    // name mode.
                    NameList[i].GetComponentInChildren<UILabel>().text = cards[i].Info.Name;
                }
                else if (i == 1 && NameList[i] != null)
                {
                    NameList[i].GetComponentInChildren<UILabel>().text = cards[i].Info.Name;
                }
                else if (i == 2 && NameList[i] != null)
                {
                    NameList[i].GetComponentInChildren<UILabel>().text = cards[i].Info.Name;
                }
            }
        }
    }
    #endregion

    public void ModelFadeIn()
    {
        // Turns every model back to 180 degrees and ends any attack animation, then replays the
        // fade.
        for (var i = 0; i < modelList.Count; ++i)
        {
            if (modelList[i] != null)
            {
                modelList[i].transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                // DontRequireReceiver avoids an error when nothing handles the message, but a
                // model without a CharAnimation child makes GetComponentInChildren return null,
                // and the call then throws.
                modelList[i].GetComponentInChildren<CharAnimation>().SendMessage("OnEventAttackEnd", SendMessageOptions.DontRequireReceiver);
            }
        }

        // Started from the IEnumerator, so DestoryModel's StopCoroutine("FadeIn") does not stop
        // this run.
        StartCoroutine(FadeIn());
    }

    /// <summary> Animates a fading In effect for all models in modelList. </summary>
    IEnumerator FadeIn()
    {
        // Runs for the curve's last key time, or 1 second when the curve has no keys. Each frame,
        // every recorded material's _Alpha is set from the curve: Mathf.Lerp(0.2, 1, factor). Past
        // 0.6 seconds, alpha is forced to 1 and the original shaders are restored from
        // RenderShaders. Afterwards AllModel's rotation is zeroed and the restore runs once more.
        float duration = (curve.length > 0) ? curve.keys[curve.length - 1].time : 1f;
        Vector3 orgAngles = new Vector3(0f, 180f, 0f);

        float timer = 0f;

        // Example: duration 1 s, timer 0.3 s, linear curve gives factor 0.3 and _Alpha 0.2 + 0.8 ×
        // 0.3 = 0.44.
        while (timer <= duration)
        {
            // Normalized time keeps the curve's shape whatever its length.
            float factor = curve.Evaluate(timer / duration);

            for (var i = 0; i < ModelRenderer.Count; ++i)
            {
                for (var j = 0; j < ModelRenderer[i].materials.Length; ++j)
                {
                    // Once past 0.6 seconds the original shaders come back early. Curves shorter
                    // than 0.6 seconds never reach this branch and rely on the final restore
                    // below.
                    if (timer > 0.6f)
                    {
                        ModelRenderer[i].materials[j].SetFloat("_Alpha", 1f);
                        // The shader list is indexed by material position, so a renderer must
                        // still have as many materials as when its shaders were saved.
                        ModelRenderer[i].materials[j].shader = RenderShaders[ModelRenderer[i]][j];
                    }
                    else
                    {
                        ModelRenderer[i].materials[j].SetFloat("_Alpha", Mathf.Lerp(0.2f, 1f, factor));
                    }
                }
            }

            // Time advances after the yield, so the first frame is evaluated at timer 0.
            yield return null;

            timer += Time.deltaTime;
        }



        // Clears any rotation from Bounce or setup before the final restore.
        if (AllModel != null)
        {
            AllModel.transform.localEulerAngles = Vector3.zero;
        }

        // Final pass, so every material ends at full alpha with its original shader, including on
        // short curves.
        for (var i = 0; i < ModelRenderer.Count; ++i)
        {
            for (var j = 0; j < ModelRenderer[i].materials.Length; ++j)
            {
                ModelRenderer[i].materials[j].SetFloat("_Alpha", 1f);
                ModelRenderer[i].materials[j].shader = RenderShaders[ModelRenderer[i]][j];
            }
        }
    }

    public void Bounce(float angle)
    {
        // Starts a short back-and-forth swing of AllModel by the given angle; it ends at rotation
        // zero.
        StartCoroutine(_Bounce(angle));
    }

    IEnumerator _Bounce(float angle)
    {
        // Half the curve's last key time, or 0.5 seconds with an empty curve.
        float duration = (curve.length > 0) ? curve.keys[curve.length - 1].time / 2f : 0.5f;
        float timer = 0f;

        while (AllModel != null && timer <= duration)
        {
            // PingPong(2t/d, 1) rises 0 to 1 and falls back to 0 within the duration. Example:
            // with d = 0.5, t = 0.125 gives 0.5 × angle, t = 0.25 the full angle, and t = 0.5
            // gives back 0.
            float factor = Mathf.PingPong(2f * timer / duration, 1f);

            AllModel.transform.localEulerAngles = new Vector3(0, factor * angle, 0f);

            // Re-checked each frame, so destroying AllModel mid-swing ends the loop.
            yield return null;

            timer += Time.deltaTime;
        }

        // Zeroes the root afterwards, since the last sampled frame may not land exactly on 0.
        if (AllModel != null)
        {
            AllModel.transform.localEulerAngles = Vector3.zero;
        }
    }

    void ShowCardInfoPage(int number)
    {
        // Hooked into each GroupModelUse as OnShowInfoPage; the slot number selects the card from
        // CardsData.
        if (OnContingentInfo != null)
            OnContingentInfo(CardsData[number]);
    }

    public void DestoryModel()
    {
        // Stops only a FadeIn started by name. When bDestoryMainPageModel is set, this method
        // destroys this instance's models and root along with the main page's root. Otherwise it
        // only hides the main page's root so GroupCards can reuse it. It then clears all slot
        // lists and shader records and destroys the Basemap and panel, which removes the labels
        // parented under it.
        StopCoroutine("FadeIn");

        // In hide mode the models are left alive because the main page still references them; only
        // this instance's lists are cleared below.
        if (Main.Instance.topFrame.bDestoryMainPageModel)
        {
            for (var i = 0; i < modelList.Count; ++i)
            {
                if (modelList[i] != null)
                {
                    Destroy(modelList[i]);
                }
            }

            if (AllModel != null)
            {
                Destroy(AllModel);
                AllModel = null;
            }

            if (Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel != null)
            {
                Destroy(Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel);
                Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel = null;
            }
        }
        else
        {
            // Hidden rather than destroyed; ModelPostion reactivates it after the formation editor
            // positions the models.
            if (Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel != null)
            {
                Main.Instance.topFrame.contents.GetComponent<ModelLoad>().AllModel.SetActive(false);
            }
        }

        if (DeleteBtns != null)
        {
            DeleteBtns.Clear();
            DeleteBtns = null;
        }

        // Resets the rotation state, so the next setup builds AllModel with a y component of 0.
        targetAngle = 0;
        allmodel_y = 0;
        modelList.Clear();

        ModelRenderer.Clear();
        RenderShaders.Clear();

        // The Basemap sits outside the panel, so it is destroyed on its own.
        Destroy(Basemap);

        NameList.Clear();
        RankList.Clear();
        PowerList.Clear();

        // Destroying the panel also destroys the bars, labels and Combat label parented under
        // teamtransform.
        Destroy(panel);
        panel = null;
    }

    /// <summary>
    /// Set in Awake from the Main component; FadeIn and _Bounce take their durations from it.
    /// </summary>
    private AnimationCurve curve;

    /// <summary>
    /// Scratch reference for the last collider added.
    /// </summary>
    private BoxCollider bcollider;

    private UIPanel uipanel;

    private UISprite BasemapSprite;

    /// <summary>
    /// Static, so it applies to every ModelLoad. When set, the label builders skip the
    /// swipe-to-spin hook.
    /// </summary>
    public static bool IsOneByOne = false;

    /// <summary>
    /// Most recent model from any Create callback. ChangeGroupModel reads it right after Create to
    /// fill slot snapshots.
    /// </summary>
    private GameObject model;

    public bool IsGoToMain = false;

    /// <summary>
    /// Temporary holder used only to add each renderer to ModelRenderer.
    /// </summary>
    private UnityEngine.SkinnedMeshRenderer ModelShader;

    // 比武備戰區專用
    GameObject ghost;

    private GameObject GroupIndex;
    private List<GameObject> teams;
    private BattleGroupSelectorMain battleGroupSelectorMain;

    private Vector3 modelchild1;
    private Vector3 modelchild2;
    private Vector3 modelchild3;
}
