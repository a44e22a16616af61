/*
 * Builds and manages the 3D character models for a team of up to three cards, with their rank
 * bars, name labels and a combat-power label, for three views: a PvP line-up (PvPCards,
 * modelLoadCharacter), a plain team view (Cards) and an editable group view (GroupCards and the
 * ChangeGroupModel overloads). Every model comes from a UICharacter.Create callback, is parented
 * under a shared AllModel root and is tracked in modelList, whose index drives positions, labels
 * and click or swipe targets. Group edits write card IDs into
 * GameApp.Instance.SelfData.CardGroupList and defer steps through CDaemon.CallAfterFrames. The
 * deferred steps then rebuild modelList and CardsData from per-slot staging fields. FadeIn turns
 * and fades models in after a load, and DestoryModel or OnDestroy tear everything down before a
 * reload.
 */
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine;

/// <summary>
/// The GameObject must have a parent, because Cards and PvPCards attach the Basemap to
/// transform.parent. It also hosts the "ModelPanel" child that parents every rank bar, name label
/// and combat label.
/// </summary>
public class BCModelLoad : MonoBehaviour
{
    /// <summary>
    /// Parent for rank bars, name labels and the combat label. Each loader points it at the
    /// "ModelPanel" child when it creates that panel, so destroying the panel also removes
    /// everything placed under it.
    /// </summary>
    public Transform teamtransform;

    /// <summary>
    /// Delete buttons of the slot 1 and slot 2 name labels, collected by GroupLoadNames. Slot 0 has
    /// no entry because its delete button is hidden.
    /// </summary>
    public System.Collections.Generic.List<GameObject> DeleteBtns;

    public CardGroupPage cardGroupPage;

    /// <summary>
    /// Loaded models in display order. Cards and PvPCards add only filled slots, so list index and
    /// card slot can differ (see CardSlot). The group view adds null for each empty slot, and each
    /// group edit rebuilds the list as exactly three slot-ordered entries.
    /// </summary>
    public System.Collections.Generic.List<GameObject> modelList = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// Models created by LoadGhost, each added when its create callback runs.
    /// </summary>
    public System.Collections.Generic.List<GameObject> ghostlList = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// Rank bars that modelLoad adds alongside each model. A card with info ID 199300 gets a null
    /// entry instead of a bar, so RankList[i] can be null while modelList[i] is not.
    /// </summary>
    public System.Collections.Generic.List<GameObject> RankList = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// Name labels by list index. In the group view the index is the slot, and a label is hidden
    /// rather than removed when its slot empties.
    /// </summary>
    public System.Collections.Generic.List<GameObject> NameList = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// Every SkinnedMeshRenderer whose shaders the loaders swapped for fading. FadeIn walks this
    /// list on each frame.
    /// </summary>
    public System.Collections.Generic.List<SkinnedMeshRenderer> ModelRenderer = new System.Collections.Generic.List<SkinnedMeshRenderer>();

    /// <summary>
    /// Original shader of each material of a renderer, in material order, so FadeIn can put shader
    /// j back after the fade. Dictionary.Add throws on a repeated key, so DestoryModel or OnDestroy
    /// must clear this before the same renderers are processed again.
    /// </summary>
    public System.Collections.Generic.Dictionary<SkinnedMeshRenderer, System.Collections.Generic.List<Shader>> RenderShaders = new System.Collections.Generic.Dictionary<SkinnedMeshRenderer, System.Collections.Generic.List<Shader>>();

    private Game.Card cardLv;

    /// <summary>
    /// When true, name labels show a translated prefix plus the card level; when false, they show
    /// the card name. Clicking the combat label flips it.
    /// </summary>
    private bool changeLv_Name = true;

    private BoxCollider bcollider;

    /// <summary>
    /// The model most recently returned to a UICharacter.Create callback. Every create callback
    /// overwrites it.
    /// </summary>
    private GameObject model;

    private GameObject ghost;

    /// <summary>
    /// Running totals of card stats, skipping info ID 199300. The loaders only ever add to these
    /// four fields and never reset them.
    /// </summary>
    private int cardHealth;

    private int cardAttack;

    private int cardInt;

    private int cardSkill;

    private GameObject GroupIndex;

    /// <summary>
    /// Combat-power label. OnBtnClicked compares the clicked object against it to decide whether to
    /// toggle the name labels.
    /// </summary>
    public GameObject Combat;

    /// <summary>
    /// Cards and GroupCards set these three counters to zero when they start.
    /// </summary>
    private int LoadNumber_1;

    private int LoadNumber_2;

    private int LoadNumber_3;

    private System.Collections.Generic.List<GameObject> teams;

    private GameObject panel;

    private GameObject Basemap;

    /// <summary>
    /// Root that every model is parented to. It is created once with Instantiate and no parent, so
    /// it sits at the scene root, and OnDestroy must destroy it explicitly.
    /// </summary>
    private GameObject AllModel;

    private string ID;

    private bool changed;

    private BattleGroupSelectorMain battleGroupSelectorMain;

    private SkinnedMeshRenderer ModelShader;

    /// <summary>
    /// End Y angle for FadeIn. PrevNext sets it to a whole number of turns, and DestoryModel resets
    /// it to 0.
    /// </summary>
    private float targetAngle;

    /// <summary>
    /// Y value written into AllModel's rotation when a view loads. PrevNext sets it to 180, and
    /// DestoryModel resets it to 0.
    /// </summary>
    private float allmodel_y;

    /// <summary>
    /// Timing curve taken from Main. The time of its last key sets how long FadeIn runs and twice
    /// how long _Bounce runs.
    /// </summary>
    private AnimationCurve curve;

    private UIPanel uipanel;

    private UISprite BasemapSprite;

    private Vector3 modelchild1;

    private Vector3 modelchild2;

    private Vector3 modelchild3;

    /// <summary>
    /// Local positions of group slots 0, 1 and 2: slot 0 on the centre line at z -0.3, slots 1 and
    /// 2 at x -0.35 and 0.35.
    /// </summary>
    private Vector3 model1 = new Vector3(0f, 0f, -0.3f);

    private Vector3 model2 = new Vector3(-0.35f, 0f, 0f);

    private Vector3 model3 = new Vector3(0.35f, 0f, 0f);

    /// <summary>
    /// PvP models. modelLoadCharacter also adds each of them to modelList, so teardown through
    /// modelList covers them too.
    /// </summary>
    public System.Collections.Generic.List<GameObject> pvpList = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// One entry per pvpList entry, null for info ID 199300, so SetPvpRankPos and SetPvpRankStatus
    /// can index it by the pvpList index.
    /// </summary>
    public System.Collections.Generic.List<GameObject> pvpRankList = new System.Collections.Generic.List<GameObject>();

    public System.Collections.Generic.List<GameObject> pvpNameList = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// The group on show. It is the player's own list from CardGroupDataList, not a copy, so when
    /// GroupCards sets an entry to null the stored group changes too.
    /// </summary>
    public System.Collections.Generic.List<Game.Card> cards = new System.Collections.Generic.List<Game.Card>();

    /// <summary>
    /// PvP cards by slot, assigned elsewhere. Pvp names and positions read pvpCards[1] to tell
    /// whether list index 1 is slot 1 or slot 2.
    /// </summary>
    public System.Collections.Generic.List<Game.Card> pvpCards = new System.Collections.Generic.List<Game.Card>();

    /// <summary>
    /// Staging fields for the models of slots 0 to 2. ModelPostion and the deferred steps of
    /// ChangeGroupModel fill them, and they are then copied back into modelList in slot order.
    /// </summary>
    private GameObject modelList_0;

    private GameObject modelList_1;

    private GameObject modelList_2;

    /// <summary>
    /// Staging fields for the cards of slots 0 to 2, copied back into CardsData together with the
    /// model staging fields.
    /// </summary>
    private Game.Card cardData_0;

    private Game.Card cardData_1;

    private Game.Card cardData_2;

    /// <summary>
    /// Group-view cards by slot 0 to 2, null where a slot is empty. ShowCardInfoPage reads it by
    /// the slot number that GroupModelUse holds.
    /// </summary>
    public System.Collections.Generic.List<Game.Card> CardsData;

    public ContingentInfoPage OnContingentInfo;

    /// <summary>
    /// Raised after a group model is loaded or changed and after a delete, so listeners can refresh
    /// anything that depends on the team.
    /// </summary>
    public ContingentFetters OnContingentFetter;

    public BCContingentPage contingentPage;

    /// <summary>
    /// Raised only by DeleteCards, after a slot has been emptied.
    /// </summary>
    public ContingentChangeCombat OnContingentChangeCombat;

    /// <summary>
    /// Slot a card came from during a swap in ChangeGroupModel. It is a field, so the deferred
    /// delegates read whatever value it holds when they run.
    /// </summary>
    private int changeID;

    /// <summary>
    /// Callback handed to the slot 1 and slot 2 name labels so that their delete buttons call
    /// DeleteCards.
    /// </summary>
    private EventDelegate.Callback DeleteModel;
    /// <summary>
    /// Reads and writes the shared static Pvp.MoneyGroupId, the group index that Cards, GroupCards
    /// and the three-argument ChangeGroupModel use.
    /// </summary>
    public int CurrentGroup
    {
        get
        {
            return Pvp.MoneyGroupId;
        }
        set
        {
            Pvp.MoneyGroupId = value;
        }
    }
    /// <summary>
    /// Needs a GameObject named "Main" with a Main component and one named
    /// "BCContingentPage(Clone)". If either is missing, GameObject.Find returns null and the
    /// GetComponent call throws.
    /// </summary>
    private void Awake()
    {
        this.curve = GameObject.Find("Main").GetComponent<Main>().modelRotaion;
        this.contingentPage = GameObject.Find("BCContingentPage(Clone)").GetComponent<BCContingentPage>();
    }

    /// <summary>
    /// Takes a pose list and does nothing with it; the body is empty.
    /// </summary>
    public void LoadPose(System.Collections.Generic.List<string> pose)
    {
    }

    /// <summary>
    /// Creates a model with the wait animation and five attack animations, unless the card's model
    /// name is null or empty. The callback adds it to ghostlList, parents it to AllModel, puts it
    /// at the world origin and turns it 180 degrees, so AllModel must exist by then.
    /// </summary>
    private void LoadGhost(Game.CardInfo cardInfo)
    {
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            UICharacter.Create(cardInfo.ID, new AnimationHandler.AnimeID[]
            {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05
            }, delegate (UICharacter uiCharacter)
            {
                this.ghostlList.Add(this.ghost = uiCharacter.gameObject);
                this.ghost.transform.parent = this.AllModel.transform;
                this.ghost.transform.position = new Vector3(0f, 0f, 0f);
                this.ghost.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
            });
        }
    }

    /// <summary>
    /// Loads one PvP model at the given local position and Euler rotation under AllModel and
    /// records it in both modelList and pvpList. Cards other than info ID 199300 also get a rank
    /// bar named "pvpRank" under teamtransform, filled through ShowRankBar(star, 10). Nothing
    /// happens when the model name is null or empty, and then neither list grows.
    /// </summary>
    public void modelLoadCharacter(Game.CardInfo cardInfo, int star, Vector3 pos, Vector3 rotate)
    {
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            UICharacter.Create(cardInfo.ID, new AnimationHandler.AnimeID[]
            {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05
            }, delegate (UICharacter uiCharacter)
            {
                this.modelList.Add(this.model = uiCharacter.gameObject);
                this.pvpList.Add(this.model = uiCharacter.gameObject);
                this.model.AddComponent<ModelUse>();
                this.model.transform.parent = this.AllModel.transform;
                this.model.transform.localPosition = pos;
                this.model.transform.localRotation = Quaternion.Euler(rotate);
                // Info ID 199300 gets a gray rim light, no rank bar, and no share in the stat
                // totals of the loaders.
                if (cardInfo.ID == 199300)
                {
                    RimLightSetting.ChangeColor(this.model, Color.gray);
                }
                if (cardInfo.ID != 199300)
                {
                    // The bar starts at the panel's origin with unit scale; SetPvpRankPos moves it
                    // to its slot later.
                    GameObject rankBar = UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/Rank")) as GameObject;
                    rankBar.name = "pvpRank";
                    rankBar.transform.parent = this.teamtransform;
                    rankBar.transform.localPosition = Vector3.zero;
                    rankBar.transform.localScale = Vector3.one;
                    rankBar.GetComponent<RankBar>().ShowRankBar(star, 10);
                    this.pvpRankList.Add(rankBar);
                }
                else if (cardInfo.ID == 199300)
                {
                    // The null entry keeps pvpRankList one-to-one with pvpList, so later
                    // index-based loops stay aligned.
                    GameObject item = null;
                    this.pvpRankList.Add(item);
                }
            });
        }
    }

    /// <summary>
    /// Places rank bars by list index: index 0 at x 590, index 1 at x 450 when pvpCards[1] exists,
    /// otherwise x 330. An empty slot 1 is skipped by the list, so index 1 then holds slot 2 and
    /// takes the slot-2 spot. Example: pvpCards [A, null, C] gives two models, and index 1 falls
    /// through to the third branch at (330, -50). For any i of 1 or more, pvpCards needs at least
    /// two entries.
    /// </summary>
    public void SetPvpRankPos()
    {
        for (int i = 0; i < this.pvpList.Count; i++)
        {
            if (i == 0)
            {
                if (this.pvpRankList[i] != null)
                {
                    this.pvpRankList[i].transform.localPosition = new Vector3(590f, -90f, 0f);
                }
            }
            else if (i == 1 && this.pvpCards[1] != null)
            {
                if (this.pvpRankList[i] != null)
                {
                    this.pvpRankList[i].transform.localPosition = new Vector3(450f, -70f, 0f);
                }
            }
            else if (i == 2 || this.pvpCards[1] == null)
            {
                if (this.pvpRankList[i] != null)
                {
                    this.pvpRankList[i].transform.localPosition = new Vector3(330f, -50f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Same index-to-slot scheme as SetPvpRankPos for name labels, each 30 units lower. pvpNameList
    /// must already hold at least pvpList.Count entries, as LoadPvpNames provides.
    /// </summary>
    public void SetPvpNameListPos()
    {
        for (int i = 0; i < this.pvpList.Count; i++)
        {
            if (i == 0)
            {
                if (this.pvpNameList[i] != null)
                {
                    this.pvpNameList[i].transform.localPosition = new Vector3(590f, -120f, 0f);
                }
            }
            else if (i == 1 && this.pvpCards[1] != null)
            {
                if (this.pvpNameList[i] != null)
                {
                    this.pvpNameList[i].transform.localPosition = new Vector3(450f, -100f, 0f);
                }
            }
            else if (i == 2 || this.pvpCards[1] == null)
            {
                if (this.pvpNameList[i] != null)
                {
                    this.pvpNameList[i].transform.localPosition = new Vector3(330f, -80f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides every non-null PvP rank bar. Null entries, left for info ID 199300, are
    /// skipped.
    /// </summary>
    public void SetPvpRankStatus(bool enable)
    {
        for (int i = 0; i < this.pvpRankList.Count; i++)
        {
            if (this.pvpRankList[i] != null)
            {
                if (enable)
                {
                    this.pvpRankList[i].SetActive(true);
                }
                else
                {
                    this.pvpRankList[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides every non-null PvP name label.
    /// </summary>
    public void SetPvpNameListStatus(bool enable)
    {
        for (int i = 0; i < this.pvpNameList.Count; i++)
        {
            if (this.pvpNameList[i] != null)
            {
                if (enable)
                {
                    this.pvpNameList[i].SetActive(true);
                }
                else
                {
                    this.pvpNameList[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Loads one model for Cards or PvPCards under AllModel and adds a RankList entry, null for ID
    /// 199300. After the create call it re-places every model currently in modelList, so calling it
    /// once per card lays out the whole line-up again each time.
    /// </summary>
    public void modelLoad(Game.CardInfo cardInfo, int star)
    {
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            UICharacter.Create(cardInfo.ID, new AnimationHandler.AnimeID[]
            {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05
            }, delegate (UICharacter uiCharacter)
            {
                this.modelList.Add(this.model = uiCharacter.gameObject);
                this.model.AddComponent<ModelUse>();
                this.model.transform.parent = this.AllModel.transform;
                this.model.transform.position = new Vector3(0f, 0f, 0f);
                this.model.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                if (cardInfo.ID == 199300)
                {
                    RimLightSetting.ChangeColor(this.model, Color.gray);
                }
                if (cardInfo.ID != 199300)
                {
                    GameObject rankBar = UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/Rank")) as GameObject;
                    rankBar.transform.parent = this.teamtransform;
                    rankBar.transform.localPosition = Vector3.zero;
                    rankBar.transform.localScale = Vector3.one;
                    rankBar.GetComponent<RankBar>().ShowRankBar(star, 10);
                    this.RankList.Add(rankBar);
                }
                else if (cardInfo.ID == 199300)
                {
                    GameObject item = null;
                    this.RankList.Add(item);
                }
            });
        }
        // RankList[i] is read next to modelList[i]; the callback adds one entry to each, so they
        // grow together. Example: cards [A, null, C] gives models [A, C]. Index 1 fails the
        // cards[1] != null test and takes the third branch, so C goes right at x 0.28 with its bar
        // at (185, -160).
        for (int i = 0; i < this.modelList.Count; i++)
        {
            if (i == 0)
            {
                this.modelList[i].transform.localPosition = this.model1;
                if (this.RankList[i] != null)
                {
                    this.RankList[i].transform.localPosition = new Vector3(0f, -200f, 0f);
                }
            }
            else if (i == 1 && this.cards[1] != null)
            {
                this.modelList[i].transform.localPosition = new Vector3(-0.28f, 0f, 0f);
                if (this.RankList[i] != null)
                {
                    this.RankList[i].transform.localPosition = new Vector3(-185f, -160f, 0f);
                }
            }
            else if (i == 2 || this.cards[1] == null)
            {
                this.modelList[i].transform.localPosition = new Vector3(0.28f, 0f, 0f);
                if (this.RankList[i] != null)
                {
                    this.RankList[i].transform.localPosition = new Vector3(185f, -160f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Sets FadeIn's end angle to i full turns and allmodel_y to 180 for the next load. Example: i
    /// = 1 makes FadeIn move the Y angle from 180 towards 360.
    /// </summary>
    public void PrevNext(int i)
    {
        this.allmodel_y = 180f;
        this.targetAngle = i * 360f;
    }

    /// <summary>
    /// Returns the model root, which is null until a loader has created it.
    /// </summary>
    public GameObject getAllModel()
    {
        return this.AllModel;
    }

    /// <summary>
    /// Builds the team view for the group at Pvp.cardGroupId. It creates the panel and AllModel if
    /// missing, adds a Basemap, loads a model per filled slot, sums stats, plays a talk show for
    /// slot 0, builds the combat label, swaps shaders for fading and starts FadeIn. Call
    /// DestoryModel first when reloading. Otherwise old models stay in modelList, and
    /// RenderShaders.Add throws on their renderers.
    /// </summary>
    public void PvPCards()
    {
        if (this.panel == null)
        {
            // NGUITools.AddChild makes the panel a child of this GameObject, so it is destroyed
            // with it.
            this.panel = NGUITools.AddChild(base.gameObject);
            this.panel.name = "ModelPanel";
            this.teamtransform = this.panel.transform;
            this.panel.transform.localPosition = new Vector3(0f, 0f, 0f);
        }
        if (this.AllModel == null)
        {
            // With no parent given, AllModel sits at the scene root, where its local position
            // equals its world position.
            this.AllModel = (UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject);
            this.AllModel.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        }
        this.AllModel.transform.rotation = new Quaternion(0f, this.allmodel_y, 0f, 1f);

        // The Basemap goes under this object's parent, not the panel, so teardown destroys it
        // separately. Each call adds a new one.
        this.Basemap = NGUITools.AddChild(base.gameObject.transform.parent.gameObject, (Resources.Load("UILocal/Prefabs/Basemap") as GameObject));
        this.Basemap.name = "Basemap";
        this.Basemap.transform.localPosition = new Vector3(0f, -145f, 0f);
		// The PvP view and the label text below both use the group at Pvp.cardGroupId.
		this.cards = Game.GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId];

        // Null slots are skipped, so modelList holds only the filled slots, in slot order.
        foreach (Game.Card current in this.cards)
        {
            if (current != null)
            {
                this.modelLoad(current.Info, current.Star);
                if (current.InfoID != 199300)
                {
                    this.cardHealth += current.HealthPoint;
                    this.cardAttack += current.AttackValue;
                    this.cardSkill += current.SKillPoint;
                    this.cardInt += current.IntPoint;
                }
                // This compares references. When cards[0] is null, no non-null card matches and no
                // talk show plays.
                if (current == this.cards[0])
                {
                    TalkShowSystem.Instance.PlayTalkShow(current.InfoID, TalkShow.Type.MainPage, true, true, null);
                }
            }
        }

        // The 15 by 2.5 box collider lets the label take clicks. UIButtonMessage then sends them
        // to this object's OnBtnClicked, which flips between levels and names.
        this.Combat = (UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/PCCombatLabel")) as GameObject);
        this.bcollider = this.Combat.AddComponent<BoxCollider>();
        this.bcollider.center = new Vector3(0f, 0f, 0f);
        this.bcollider.size = new Vector3(15f, 2.5f, 0f);
        MainUIGeneral.AddUIButtonMessage(this.Combat, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(this.Combat);
        this.Combat.name = "Combat";
        UILabel combatLabel = this.Combat.GetComponentInChildren<UILabel>();
        // FindChild("Sprite") must find a child named Sprite with a UISprite, or this line throws.
        // The sprite is hidden in this view.
        UISprite combatSprite = this.Combat.transform.FindChild("Sprite").GetComponent<UISprite>();
        combatSprite.enabled = false;
        // The group number is shown 1-based: cardGroupId 0 shows as 1.
        combatLabel.text = CommonData.Instance.TranslatedString(5000113) + (Pvp.cardGroupId + 1) + "\n" + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.cardGroupId));
        this.Combat.transform.parent = this.teamtransform;
        this.Combat.transform.localPosition = Vector3.zero;
        this.Combat.transform.localScale = new Vector3(1f, 1f, 1f);
        // This overwrites the zero position set just above, leaving the label at y 170 in the
        // panel.
        this.Combat.transform.localPosition = new Vector3(0f, 170f, 0f);

        // For each renderer, the original shaders are stored in material order before any swap.
        // Cutout-diffuse materials then switch to "Custom/DiffuseAlpha". When the renderer's main
        // material uses "Toon/Lighted Bumped Outline", its other materials switch to
        // "Toon/Toon_Outline_Alpha". Renderer.materials returns the renderer's own instances, so
        // shared materials stay untouched.
        for (int i = 0; i < this.modelList.Count; i++)
        {
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in this.modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                List<Shader> list = new List<Shader>();
                foreach (Material material in skinnedMeshRenderer.materials)
                {
                    list.Add(material.shader);
                    if (material.shader.name == "Transparent/Cutout/Diffuse")
                    {
                        material.shader = Shader.Find("Custom/DiffuseAlpha");
                    }
                    else if (skinnedMeshRenderer.material.shader.name == "Toon/Lighted Bumped Outline")
                    {
                        material.shader = Shader.Find("Toon/Toon_Outline_Alpha");
                    }
                }
                // This throws if the renderer is already a key, for example when models from a
                // previous load were not torn down.
                this.RenderShaders.Add(skinnedMeshRenderer, list);
                this.ModelShader = skinnedMeshRenderer;
                this.ModelRenderer.Add(this.ModelShader);
            }
        }
        // Runs after the models are in modelList, because LoadNames creates one label per
        // modelList entry.
        this.LoadNames();
        // The coroutine is started by name so that DestoryModel can stop it with
        // StopCoroutine("FadeIn").
        base.StartCoroutine("FadeIn");
    }

    /// <summary>
    /// Converts the screen size into the units of the "UI Root (2D)" UIRoot by scaling both sides
    /// by activeHeight / Screen.height and rounding up. Example: a 1280 by 720 screen with
    /// activeHeight 360 gives scale 0.5 and (640, 360). That object must exist, or the GetComponent
    /// call throws.
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot uiRoot = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float scaleFactor = uiRoot.activeHeight / (float)Screen.height;
        Vector2 result;
        result.x = Mathf.Ceil(Screen.width * scaleFactor);
        result.y = Mathf.Ceil(Screen.height * scaleFactor);
        return result;
    }

    /// <summary>
    /// Creates the model for one group slot. The callback anchors it to the bottom once with
    /// UIAnchor and attaches GroupModelUse with the slot number, so a click reaches
    /// ShowCardInfoPage(number). It also parents the model to AllModel at the origin, turned 180
    /// degrees. The model is added to modelList with Add, so its index depends on when its callback
    /// runs. ModelPostion sets its position later.
    /// </summary>
    public void GroupmodelLoad(Game.CardInfo cardInfo, Game.Card cardData, int number)
    {
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            UICharacter.Create(cardInfo.ID, new AnimationHandler.AnimeID[]
            {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05
            }, delegate (UICharacter uiCharacter)
            {
                this.modelList.Add(this.model = uiCharacter.gameObject);
                UIAnchor uIAnchor = this.model.AddComponent<UIAnchor>();
                uIAnchor.side = UIAnchor.Side.Bottom;
                uIAnchor.runOnlyOnce = true;
                GroupModelUse groupModelUse = this.model.AddComponent<GroupModelUse>();
                groupModelUse.CardNumber = number;
                groupModelUse.OnShowInfoPage = new GroupModelUse.ShowCardInfoPage(this.ShowCardInfoPage);
                this.model.transform.parent = this.AllModel.transform;
                this.model.transform.position = new Vector3(0f, 0f, 0f);
                this.model.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                if (cardInfo.ID == 199300)
                {
                    RimLightSetting.ChangeColor(this.model, Color.gray);
                }
            });
        }
        // Raised on every call, even when no model was requested because the model name was empty.
        if (this.OnContingentFetter != null)
        {
            this.OnContingentFetter();
        }
    }

    /// <summary>
    /// Deferred one frame through CDaemon. It places each present model of slots 0 to 2 at model1
    /// to model3 and copies it, with its CardsData entry, into the staging fields. Empty slots are
    /// skipped and keep their staging fields unchanged. Example: with modelList [A, null, C],
    /// modelList_0 becomes A and modelList_2 becomes C, and modelList_1 keeps its earlier value.
    /// </summary>
    private void ModelPostion()
    {
        CDaemon.CallAfterFrames(1, delegate
        {
            for (int i = 0; i < this.modelList.Count; i++)
            {
                // This uses Unity's object-to-bool test, which is false both for null and for a
                // destroyed object.
                if (i == 0 && this.modelList[0])
                {
                    this.modelList[i].transform.localPosition = this.model1;
                    this.modelList_0 = this.modelList[i];
                    this.cardData_0 = this.CardsData[i];
                }
                else if (i == 1 && this.modelList[1])
                {
                    this.modelList[i].transform.localPosition = this.model2;
                    this.modelList_1 = this.modelList[i];
                    this.cardData_1 = this.CardsData[i];
                }
                else if (i == 2 && this.modelList[2])
                {
                    this.modelList[i].transform.localPosition = this.model3;
                    this.modelList_2 = this.modelList[i];
                    this.cardData_2 = this.CardsData[i];
                }
            }
        });
    }

    /// <summary>
    /// Puts cardData into slot number of group groupId. If the card is already there, nothing
    /// happens. If it sits in another slot i while slot number is empty, slot i is cleared and the
    /// card is loaded fresh into slot number. If both slots hold models, the two swap places.
    /// Otherwise slot number's model is replaced. The swap and replace paths both end by rebuilding
    /// modelList and CardsData from the staging fields after their deferred steps.
    /// </summary>
    public void ChangeGroupModel(Game.CardInfo cardInfo, int number, Game.Card cardData, int groupId)
    {
        // Saved IDs in CardGroupList are strings matched against cardData.ID.
        // CardGroupList[groupId] must have an entry at number.
        if (cardData.ID == Game.GameApp.Instance.SelfData.CardGroupList[groupId][number])
        {
            Debug.Log("return ChangeGroupModel");
            return;
        }
        // Looks for the card in the other slots; CardsData has three entries after GroupCards.
        // Slot number itself cannot match here, because that case already returned above.
        for (int i = 0; i < this.CardsData.Count; i++)
        {
            if (cardData.ID == Game.GameApp.Instance.SelfData.CardGroupList[groupId][i])
            {
                // Target slot empty means a move. The old slot i loses its model, saved ID, label
                // and contingent-page card. The loop then carries on to the load path below, which
                // creates a fresh model in slot number.
                if (this.modelList[number] == null)
                {
                    UnityEngine.Object.Destroy(this.modelList[i]);
                    this.modelList[i] = null;
                    Game.GameApp.Instance.SelfData.CardGroupList[groupId][i] = string.Empty;
                    this.NameList[i].SetActive(false);
                    this.contingentPage.TeamCards[i] = null;
                }
                else
                {
                    // changeID takes i only when slot i also has a model. Otherwise it keeps
                    // whatever value it had before.
                    if (i != number && this.modelList[i] != null && this.modelList[number] != null)
                    {
                        this.changeID = i;
                    }
                    // First deferred step, one frame later. It moves the model from slot changeID
                    // to slot number's position and stores that model and its card in slot
                    // number's staging fields. It also points slot changeID's name label at slot
                    // number's card and model.
                    CDaemon.CallAfterFrames(1, delegate
                    {
                        if (number == 0)
                        {
                            if (this.modelList[0] != null)
                            {
                                this.modelList[this.changeID].transform.localPosition = this.model1;
                                this.modelList_0 = this.modelList[this.changeID];
                                this.NameList[this.changeID].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[number]);
                                this.NameList[this.changeID].GetComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                                this.cardData_0 = this.CardsData[this.changeID];
                            }
                        }
                        else if (number == 1)
                        {
                            if (this.modelList[1] != null)
                            {
                                this.modelList[this.changeID].transform.localPosition = this.model2;
                                this.modelList_1 = this.modelList[this.changeID];
                                this.NameList[this.changeID].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[number]);
                                this.NameList[this.changeID].GetComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                                this.cardData_1 = this.CardsData[this.changeID];
                            }
                        }
                        else if (number == 2 && this.modelList[2] != null)
                        {
                            this.modelList[this.changeID].transform.localPosition = this.model3;
                            this.modelList_2 = this.modelList[this.changeID];
                            this.NameList[this.changeID].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[number]);
                            this.NameList[this.changeID].GetComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                            this.cardData_2 = this.CardsData[this.changeID];
                        }
                    });
                    // Mirror step, registered for the same frame. Example: number 0 with the card
                    // found in slot 2. The old slot-2 model moves to model1 and becomes
                    // modelList_0, with cardData_0 set to the old CardsData[2]. The old slot-0
                    // model moves to model3 and becomes modelList_2, with cardData_2 set to the
                    // old CardsData[0].
                    CDaemon.CallAfterFrames(1, delegate
                    {
                        if (this.changeID == 0)
                        {
                            if (this.modelList[this.changeID] != null)
                            {
                                this.modelList[number].transform.localPosition = this.model1;
                                this.modelList_0 = this.modelList[number];
                                this.NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[this.changeID]);
                                this.NameList[number].GetComponent<SpinWithSwipe>().target = this.modelList[this.changeID].transform;
                                this.cardData_0 = this.CardsData[number];
                            }
                        }
                        else if (this.changeID == 1)
                        {
                            if (this.modelList[this.changeID] != null)
                            {
                                this.modelList[number].transform.localPosition = this.model2;
                                this.modelList_1 = this.modelList[number];
                                this.NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[this.changeID]);
                                this.NameList[number].GetComponent<SpinWithSwipe>().target = this.modelList[this.changeID].transform;
                                this.cardData_1 = this.CardsData[number];
                            }
                        }
                        else if (this.changeID == 2 && this.modelList[this.changeID] != null)
                        {
                            this.modelList[number].transform.localPosition = this.model3;
                            this.modelList_2 = this.modelList[number];
                            this.NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[this.changeID]);
                            this.NameList[number].GetComponent<SpinWithSwipe>().target = this.modelList[this.changeID].transform;
                            this.cardData_2 = this.CardsData[number]; ;
                        }
                        // The saved IDs and contingent-page cards are swapped here. CardsData
                        // still holds the old order, because it is rebuilt only in the step below.
                        Game.GameApp.Instance.SelfData.CardGroupList[groupId][i] = this.CardsData[number].ID;
                        Game.GameApp.Instance.SelfData.CardGroupList[groupId][number] = cardData.ID;
                        this.contingentPage.TeamCards[i] = this.CardsData[number];
                        this.contingentPage.TeamCards[number] = cardData;
                        // Two further frames later, modelList and CardsData are rebuilt in slot
                        // order from the staging fields. modelList_1 and cardData_1 must therefore
                        // already hold slot 1 from ModelPostion or an earlier change.
                        CDaemon.CallAfterFrames(2, delegate
                        {
                            this.modelList.Clear();
                            this.modelList.Add(this.modelList_0);
                            this.modelList.Add(this.modelList_1);
                            this.modelList.Add(this.modelList_2);
                            this.CardsData.Clear();
                            this.CardsData.Add(this.cardData_0);
                            this.CardsData.Add(this.cardData_1);
                            this.CardsData.Add(this.cardData_2);
                            Debug.Log("FF1 : " + this.CardsData[0]);
                            Debug.Log("FF2 : " + this.CardsData[1]);
                            Debug.Log("FF3 : " + this.CardsData[2]);
                            Debug.Log("FF4 : " + Game.GameApp.Instance.SelfData.CardGroupList[groupId][0]);
                            Debug.Log("FF5 : " + Game.GameApp.Instance.SelfData.CardGroupList[groupId][1]);
                            Debug.Log("FF6 : " + Game.GameApp.Instance.SelfData.CardGroupList[groupId][2]);
                        });
                    });
                    // Raised right away, before any deferred step runs, so a listener still sees
                    // the old modelList and CardsData order.
                    if (this.OnContingentFetter != null)
                    {
                        this.OnContingentFetter();
                    }
                    return;
                }
            }
        }
        // Replace path: the old model of slot number is destroyed, and the new model's callback
        // stores the new model in that same slot.
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            if (this.modelList[number] != null)
            {
                UnityEngine.Object.Destroy(this.modelList[number]);
                this.modelList[number] = null;
            }
            UICharacter.Create(cardInfo.ID, new AnimationHandler.AnimeID[]
            {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05
            }, delegate (UICharacter uiCharacter)
            {
                this.modelList[number] = (this.model = uiCharacter.gameObject);
                UIAnchor uIAnchor = this.model.AddComponent<UIAnchor>();
                uIAnchor.side = UIAnchor.Side.Bottom;
                uIAnchor.runOnlyOnce = true;
                GroupModelUse groupModelUse = this.model.AddComponent<GroupModelUse>();
                groupModelUse.CardNumber = number;
                groupModelUse.OnShowInfoPage = new GroupModelUse.ShowCardInfoPage(this.ShowCardInfoPage);
                this.model.transform.parent = this.AllModel.transform;
                this.model.transform.position = new Vector3(0f, 0f, 0f);
                this.model.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                if (cardInfo.ID == 199300)
                {
                    RimLightSetting.ChangeColor(this.model, Color.gray);
                }
            });
        }
        // The staging field takes this.model as it stands when this line runs, which is whichever
        // model the latest create callback stored.
        if (number == 0)
        {
            this.modelList_0 = this.model;
            this.cardData_0 = cardData;
        }
        if (number == 1)
        {
            this.modelList_1 = this.model;
            this.cardData_1 = cardData;
        }
        if (number == 2)
        {
            this.modelList_2 = this.model;
            this.cardData_2 = cardData;
        }
        // The saved ID and CardsData change at once, and GroupChangeNames relabels slot number
        // using modelList[number] as it stands now.
        Game.GameApp.Instance.SelfData.CardGroupList[groupId][number] = cardData.ID;
        this.CardsData[number] = cardData;
        this.GroupChangeNames(cardData, number);
        // One frame later the slot's model is placed. For slot 2 with no model there, modelList[1]
        // is moved to the slot-2 position instead.
        CDaemon.CallAfterFrames(1, delegate
        {
            if (number == 0)
            {
                this.modelList[0].transform.localPosition = this.model1;
            }
            else if (number == 1)
            {
                this.modelList[1].transform.localPosition = this.model2;
            }
            else if (number == 2)
            {
                if (this.modelList[2] != null)
                {
                    this.modelList[2].transform.localPosition = this.model3;
                }
                else
                {
                    this.modelList[1].transform.localPosition = this.model3;
                }
            }
        });
        // Two frames later, modelList and CardsData are rebuilt from the staging fields in slot
        // order.
        CDaemon.CallAfterFrames(2, delegate
        {
            this.modelList.Clear();
            this.modelList.Add(this.modelList_0);
            this.modelList.Add(this.modelList_1);
            this.modelList.Add(this.modelList_2);
            this.CardsData.Clear();
            this.CardsData.Add(this.cardData_0);
            this.CardsData.Add(this.cardData_1);
            this.CardsData.Add(this.cardData_2);
            Debug.Log("GGG1 : " + this.CardsData[0]);
            Debug.Log("GGG2 : " + this.CardsData[1]);
            Debug.Log("GGG3 : " + this.CardsData[2]);
            Debug.Log("GGG4 : " + Game.GameApp.Instance.SelfData.CardGroupList[groupId][0]);
            Debug.Log("GGG5 : " + Game.GameApp.Instance.SelfData.CardGroupList[groupId][1]);
            Debug.Log("GGG6 : " + Game.GameApp.Instance.SelfData.CardGroupList[groupId][2]);
        });
        if (this.OnContingentFetter != null)
        {
            this.OnContingentFetter();
        }
    }

    /// <summary>
    /// Same steps as the four-argument overload, for the group at Pvp.MoneyGroupId. The move path
    /// does not clear contingentPage.TeamCards, the swap path neither updates TeamCards nor raises
    /// OnContingentFetter, and the replace path does raise it.
    /// </summary>
    public void ChangeGroupModel(Game.CardInfo cardInfo, int number, Game.Card cardData)
    {
        if (cardData.ID == Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][number])
        {
            Debug.Log("return ChangeGroupModel");
            return;
        }
        for (int i = 0; i < this.CardsData.Count; i++)
        {
            if (cardData.ID == Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][i])
            {
                if (this.modelList[number] == null)
                {
                    UnityEngine.Object.Destroy(this.modelList[i]);
                    this.modelList[i] = null;
                    Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][i] = string.Empty;
                    this.NameList[i].SetActive(false);
                }
                else
                {
                    if (i != number && this.modelList[i] != null && this.modelList[number] != null)
                    {
                        this.changeID = i;
                    }
                    CDaemon.CallAfterFrames(1, delegate
                    {
                        if (number == 0)
                        {
                            if (this.modelList[0] != null)
                            {
                                this.modelList[this.changeID].transform.localPosition = this.model1;
                                this.modelList_0 = this.modelList[this.changeID];
                                this.NameList[this.changeID].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[number]);
                                this.NameList[this.changeID].GetComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                                this.cardData_0 = this.CardsData[this.changeID];
                            }
                        }
                        else if (number == 1)
                        {
                            if (this.modelList[1] != null)
                            {
                                this.modelList[this.changeID].transform.localPosition = this.model2;
                                this.modelList_1 = this.modelList[this.changeID];
                                this.NameList[this.changeID].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[number]);
                                this.NameList[this.changeID].GetComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                                this.cardData_1 = this.CardsData[this.changeID];
                            }
                        }
                        else if (number == 2 && this.modelList[2] != null)
                        {
                            this.modelList[this.changeID].transform.localPosition = this.model3;
                            this.modelList_2 = this.modelList[this.changeID];
                            this.NameList[this.changeID].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[number]);
                            this.NameList[this.changeID].GetComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                            this.cardData_2 = this.CardsData[this.changeID];
                        }
                    });
                    CDaemon.CallAfterFrames(1, delegate
                    {
                        if (this.changeID == 0)
                        {
                            if (this.modelList[this.changeID] != null)
                            {
                                this.modelList[number].transform.localPosition = this.model1;
                                this.modelList_0 = this.modelList[number];
                                this.NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[this.changeID]);
                                this.NameList[number].GetComponent<SpinWithSwipe>().target = this.modelList[this.changeID].transform;
                                this.cardData_0 = this.CardsData[number];
                            }
                        }
                        else if (this.changeID == 1)
                        {
                            if (this.modelList[this.changeID] != null)
                            {
                                this.modelList[number].transform.localPosition = this.model2;
                                this.modelList_1 = this.modelList[number];
                                this.NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[this.changeID]);
                                this.NameList[number].GetComponent<SpinWithSwipe>().target = this.modelList[this.changeID].transform;
                                this.cardData_1 = this.CardsData[number];
                            }
                        }
                        else if (this.changeID == 2 && this.modelList[this.changeID] != null)
                        {
                            this.modelList[number].transform.localPosition = this.model3;
                            this.modelList_2 = this.modelList[number];
                            this.NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(this.CardsData[this.changeID]);
                            this.NameList[number].GetComponent<SpinWithSwipe>().target = this.modelList[this.changeID].transform;
                            this.cardData_2 = this.CardsData[number]; ;
                        }
                        Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][i] = this.CardsData[number].ID;
                        Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][number] = cardData.ID;
                        CDaemon.CallAfterFrames(2, delegate
                        {
                            this.modelList.Clear();
                            this.modelList.Add(this.modelList_0);
                            this.modelList.Add(this.modelList_1);
                            this.modelList.Add(this.modelList_2);
                            this.CardsData.Clear();
                            this.CardsData.Add(this.cardData_0);
                            this.CardsData.Add(this.cardData_1);
                            this.CardsData.Add(this.cardData_2);
                            Debug.Log("FF1 : " + this.CardsData[0]);
                            Debug.Log("FF2 : " + this.CardsData[1]);
                            Debug.Log("FF3 : " + this.CardsData[2]);
                            Debug.Log("FF4 : " + Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][0]);
                            Debug.Log("FF5 : " + Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][1]);
                            Debug.Log("FF6 : " + Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][2]);
                        });
                    });
                    return;
                }
            }
        }

        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            if (this.modelList[number] != null)
            {
                UnityEngine.Object.Destroy(this.modelList[number]);
                this.modelList[number] = null;
            }
            UICharacter.Create(cardInfo.ID, new AnimationHandler.AnimeID[]
            {
                AnimationHandler.AnimeID.WAIT,
                AnimationHandler.AnimeID.ATTACK_01,
                AnimationHandler.AnimeID.ATTACK_02,
                AnimationHandler.AnimeID.ATTACK_03,
                AnimationHandler.AnimeID.ATTACK_04,
                AnimationHandler.AnimeID.ATTACK_05
            }, delegate (UICharacter uiCharacter)
            {
                this.modelList[number] = (this.model = uiCharacter.gameObject);
                UIAnchor uIAnchor = this.model.AddComponent<UIAnchor>();
                uIAnchor.side = UIAnchor.Side.Bottom;
                uIAnchor.runOnlyOnce = true;
                GroupModelUse groupModelUse = this.model.AddComponent<GroupModelUse>();
                groupModelUse.CardNumber = number;
                groupModelUse.OnShowInfoPage = new GroupModelUse.ShowCardInfoPage(this.ShowCardInfoPage);
                this.model.transform.parent = this.AllModel.transform;
                this.model.transform.position = new Vector3(0f, 0f, 0f);
                this.model.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                if (cardInfo.ID == 199300)
                {
                    RimLightSetting.ChangeColor(this.model, Color.gray);
                }
            });
        }
        if (number == 0)
        {
            this.modelList_0 = this.model;
            this.cardData_0 = cardData;
        }
        if (number == 1)
        {
            this.modelList_1 = this.model;
            this.cardData_1 = cardData;
        }
        if (number == 2)
        {
            this.modelList_2 = this.model;
            this.cardData_2 = cardData;
        }
        Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][number] = cardData.ID;
        this.CardsData[number] = cardData;
        this.GroupChangeNames(cardData, number);
        CDaemon.CallAfterFrames(1, delegate
        {
            if (number == 0)
            {
                this.modelList[0].transform.localPosition = this.model1;
            }
            else if (number == 1)
            {
                this.modelList[1].transform.localPosition = this.model2;
            }
            else if (number == 2)
            {
                if (this.modelList[2] != null)
                {
                    this.modelList[2].transform.localPosition = this.model3;
                }
                else
                {
                    this.modelList[1].transform.localPosition = this.model3;
                }
            }
        });
        CDaemon.CallAfterFrames(2, delegate
        {
            this.modelList.Clear();
            this.modelList.Add(this.modelList_0);
            this.modelList.Add(this.modelList_1);
            this.modelList.Add(this.modelList_2);
            this.CardsData.Clear();
            this.CardsData.Add(this.cardData_0);
            this.CardsData.Add(this.cardData_1);
            this.CardsData.Add(this.cardData_2);
            Debug.Log("GGG1 : " + this.CardsData[0]);
            Debug.Log("GGG2 : " + this.CardsData[1]);
            Debug.Log("GGG3 : " + this.CardsData[2]);
            Debug.Log("GGG4 : " + Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][0]);
            Debug.Log("GGG5 : " + Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][1]);
            Debug.Log("GGG6 : " + Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][2]);
        });
        if (this.OnContingentFetter != null)
        {
            this.OnContingentFetter();
        }
    }

    /// <summary>
    /// Advances the CourseManager step and creates the panel and AllModel if missing. It then
    /// changes slot number through the four-argument ChangeGroupModel for Pvp.MoneyGroupId. Both
    /// values of IsExpedition lead to this same call.
    /// </summary>
    public void ChangeGroupCards(Game.Card card, int number, bool IsExpedition = false)
    {
        CourseManager.Instance.NextStepForSendMessage();
        PlayerData selfData = Game.GameApp.Instance.SelfData;
        System.Collections.Generic.List<System.Collections.Generic.List<Game.Card>> cardGroupDataList = selfData.CardGroupDataList;
        if (this.panel == null)
        {
            this.panel = NGUITools.AddChild(base.gameObject);
            this.panel.name = "ModelPanel";
            this.teamtransform = this.panel.transform;
            this.panel.transform.localPosition = new Vector3(0f, 0f, 0f);
        }
        if (this.AllModel == null)
        {
            this.AllModel = (UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject);
            this.AllModel.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        }
        if (IsExpedition)
        {
            this.ChangeGroupModel(card.Info, number,card, Pvp.MoneyGroupId);
        }
        else
        {
            this.ChangeGroupModel(card.Info, number, card, Pvp.MoneyGroupId);
        }
    }
    /// <summary>
    /// Builds the editable group view for Pvp.MoneyGroupId. It prunes cards flagged in
    /// PvpRankBattle.DicMemberState, loads one model per filled slot, places them a frame later,
    /// sums stats, plays the slot-0 talk show, creates name labels and swaps shaders. Unlike Cards,
    /// it starts no FadeIn. modelList and NameList must be empty when it starts, which DestoryModel
    /// ensures. cards must have at least three entries.
    /// </summary>
    public void GroupCards(bool IsExpedition = false)
    {
        this.LoadNumber_1 = 0;
        this.LoadNumber_2 = 0;
        this.LoadNumber_3 = 0;
        Debug.Log("IsExpedition:" + IsExpedition);
        this.CardsData = new System.Collections.Generic.List<Game.Card>();
        if (this.panel == null)
        {
            this.panel = NGUITools.AddChild(base.gameObject);
            this.panel.name = "ModelPanel";
            this.teamtransform = this.panel.transform;
            this.panel.transform.localPosition = new Vector3(0f, 0f, 0f);
        }
        if (this.AllModel == null)
        {
            this.AllModel = (UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject);
            this.AllModel.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        }
        this.AllModel.transform.rotation = new Quaternion(0f, this.allmodel_y, 0f, 1f);
        this.cards = Game.GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId];
        for (int k = 0; k < 3; k++)
        {
            // A card whose DicMemberState entry has State 1 is removed from the stored group, the
            // saved IDs and the contingent page before anything loads. Cards with no entry in the
            // dictionary stay.
            if (this.cards[k] != null && PvpRankBattle.DicMemberState.ContainsKey(this.cards[k].ID) && PvpRankBattle.DicMemberState[this.cards[k].ID].State == 1)
            {
                this.cards[k] = null;
                Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][k] = string.Empty;
                this.contingentPage.TeamCards[k] = null;
            }
        }
        // CardsData always gets exactly three slot-indexed entries. An empty slot adds null
        // straight to CardsData and modelList, while a filled slot's model is added later by the
        // GroupmodelLoad callback.
        for (int k = 0; k < 3; k++)
        {
            if (this.cards[k] != null)
            {
                this.CardsData.Add(this.cards[k]);
                this.GroupmodelLoad(this.cards[k].Info, this.cards[k], k);
            }
            else
            {
                this.CardsData.Add(null);
                this.modelList.Add(null);
            }
        }
        this.ModelPostion();
        Debug.Log("GG1 : " + this.CardsData[0]);
        Debug.Log("GG2 : " + this.CardsData[1]);
        Debug.Log("GG3 : " + this.CardsData[2]);
        foreach (Game.Card current in this.cards)
        {
            if (current != null)
            {
                if (current.InfoID != 199300)
                {
                    this.cardHealth += current.HealthPoint;
                    this.cardAttack += current.AttackValue;
                    this.cardSkill += current.SKillPoint;
                    this.cardInt += current.IntPoint;
                }
                if (current == this.cards[0])
                {
                    TalkShowSystem.Instance.PlayTalkShow(current.InfoID, TalkShow.Type.MainPage, true, true, null);
                }
            }
        }
        // Needs modelList to have its entries, since it makes one label per entry and reads
        // modelList[i] for each.
        this.GroupLoadNames();
        // Empty slots keep null entries in this view, hence the check before reading renderers.
        for (int i = 0; i < this.modelList.Count; i++)
        {
            if (this.modelList[i] != null)
            {
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in this.modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true))
                {
                    List<Shader> list = new List<Shader>();
                    foreach (Material material in skinnedMeshRenderer.materials)
                    {
                        list.Add(material.shader);
                        if (material.shader.name == "Transparent/Cutout/Diffuse")
                        {
                            material.shader = Shader.Find("Custom/DiffuseAlpha");
                        }
                        else if (skinnedMeshRenderer.material.shader.name == "Toon/Lighted Bumped Outline")
                        {
                            material.shader = Shader.Find("Toon/Toon_Outline_Alpha");
                        }
                    }
                    this.RenderShaders.Add(skinnedMeshRenderer, list);
                    this.ModelShader = skinnedMeshRenderer;
                    this.ModelRenderer.Add(this.ModelShader);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes slot number's name label after a change. If the slot has a model, the label is
    /// shown with the card's info, and its click message and SpinWithSwipe are pointed at that
    /// model, adding SpinWithSwipe the first time. Otherwise the label is hidden. Numbers outside 0
    /// to 2 do nothing. It reads modelList[number] when called, before any deferred placement.
    /// </summary>
    private void GroupChangeNames(Game.Card cards, int number)
    {
        if (number == 0)
        {
            if (this.modelList[number] != null)
            {
                this.NameList[number].SetActive(true);
                this.NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(cards);
                if (this.NameList[number].GetComponent<SpinWithSwipe>() == null)
                {
                    MainUIGeneral.AddUIButtonMessage(this.NameList[number], this.modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    this.NameList[number].AddComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                }
                else
                {
                    MainUIGeneral.AddUIButtonMessage(this.NameList[number], this.modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    this.NameList[number].GetComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                }
            }
            else
            {

                this.NameList[number].SetActive(false);
            }
        }
        else if (number == 1)
        {
            if (this.modelList[number] != null)
            {
                this.NameList[number].SetActive(true);
                this.NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(cards);
                if (this.NameList[number].GetComponent<SpinWithSwipe>() == null)
                {
                    MainUIGeneral.AddUIButtonMessage(this.NameList[number], this.modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    this.NameList[number].AddComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                }
                else
                {
                    MainUIGeneral.AddUIButtonMessage(this.NameList[number], this.modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    this.NameList[number].GetComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                }
            }
            else
            {
                this.NameList[number].SetActive(false);
            }
        }
        else if (number == 2)
        {
            if (this.modelList[number] != null)
            {
                this.NameList[number].SetActive(true);
                this.NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(cards);
                if (this.NameList[number].GetComponent<SpinWithSwipe>() == null)
                {
                    MainUIGeneral.AddUIButtonMessage(this.NameList[number], this.modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    this.NameList[number].AddComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                }
                else
                {
                    MainUIGeneral.AddUIButtonMessage(this.NameList[number], this.modelList[number], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    this.NameList[number].GetComponent<SpinWithSwipe>().target = this.modelList[number].transform;
                }
            }
            else
            {
                this.NameList[number].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Click handler for the delete buttons wired in GroupLoadNames. It reads the slot from the
    /// GroupPCName on the clicked button's parent, so UIButton.current must be that button. It
    /// destroys the model, empties the modelList slot, the contingent-page card and the saved ID,
    /// hides the label and raises both callbacks. CardsData and the staging fields are left as they
    /// are.
    /// </summary>
    private void DeleteCards()
    {
        GameObject deleteButton = UIButton.current.gameObject;
        GameObject slotObject = deleteButton.transform.parent.gameObject;
        int number = slotObject.GetComponent<GroupPCName>().Number;
        UnityEngine.Object.Destroy(this.modelList[number]);
        this.modelList[number] = null;
        this.contingentPage.TeamCards[number] = null;
        // The page below the current one, second from the end of spritePage, is compared by its
        // ToString text, which for a Unity object is "name (Type)". For the rank-battle page the
        // ID is cleared in the Pvp.cardGroupId group, otherwise in Pvp.MoneyGroupId. spritePage
        // needs at least two entries.
        if (Main.Instance.PageManager.spritePage[Main.Instance.PageManager.spritePage.Count - 2].ToString()
            == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            Game.GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][number] = string.Empty;
        }
        else
        {
            Game.GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][number] = string.Empty;
        }
        this.NameList[number].SetActive(false);
        if (this.OnContingentFetter != null)
        {
            this.OnContingentFetter();
        }
        if (this.OnContingentChangeCombat != null)
        {
            this.OnContingentChangeCombat();
        }
    }

    /// <summary>
    /// Creates one GroupPCName label per modelList entry for indices 0 to 2. modelList must not
    /// hold more than three entries, since NameList[i] is read for each index. Labels of empty
    /// slots are created but hidden, so later changes can reveal them. Example: with
    /// GetGameeScreenSize giving height 360, y = -(360 / 2) + 180 = 0, and the labels sit at x 0,
    /// -230 and 230.
    /// </summary>
    private void GroupLoadNames()
    {
        // A new list is made on each call, replacing any buttons gathered earlier.
        this.DeleteBtns = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < this.modelList.Count; i++)
        {
            if (i == 0)
            {
                GameObject groupPCName = UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                MainUIGeneral.AddCourseButton(groupPCName, "Model", "Name" + i);
                groupPCName.transform.parent = this.teamtransform;
                groupPCName.transform.localPosition = Vector3.zero;
                groupPCName.transform.localScale = Vector3.one;
                // Slot 0's delete button is hidden, so only slots 1 and 2 can be emptied from
                // here.
                groupPCName.GetComponent<GroupPCName>().DeleteModel.SetActive(false);
                if (this.modelList[i] != null)
                {
                    groupPCName.GetComponent<GroupPCName>().ShowPCNameInfo(this.cards[i]);
                    groupPCName.SetActive(true);
                }
                else
                {
                    groupPCName.SetActive(false);
                }
                groupPCName.transform.localScale = Vector3.one * 0.9f;
                groupPCName.transform.localPosition = new Vector3(0f, -(this.GetGameeScreenSize().y / 2f) + 180f, 0f);
                this.NameList.Add(groupPCName);
            }
            else if (i == 1)
            {
                GameObject groupPCName = UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                MainUIGeneral.AddCourseButton(groupPCName, "Model", "Name" + i);
                groupPCName.transform.parent = this.teamtransform;
                groupPCName.transform.localPosition = Vector3.zero;
                groupPCName.transform.localScale = Vector3.one;
                // Delete(1, ...) and Delete(2, ...) wire the button to DeleteCards, which finds
                // its slot through GroupPCName.Number.
                this.DeleteModel = new EventDelegate.Callback(this.DeleteCards);
                groupPCName.GetComponent<GroupPCName>().Delete(1, this.DeleteModel);
                this.DeleteBtns.Add(groupPCName.GetComponent<GroupPCName>().DeleteModel);
                if (this.modelList[i] != null)
                {
                    groupPCName.GetComponent<GroupPCName>().ShowPCNameInfo(this.cards[i]);
                    groupPCName.SetActive(true);
                }
                else
                {
                    groupPCName.SetActive(false);
                }
                groupPCName.transform.localScale = Vector3.one * 0.9f;
                groupPCName.transform.localPosition = new Vector3(-230f, -(this.GetGameeScreenSize().y / 2f) + 180f, 0f);
                this.NameList.Add(groupPCName);
            }
            else if (i == 2)
            {
                GameObject groupPCName = UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                MainUIGeneral.AddCourseButton(groupPCName, "Model", "Name" + i);
                groupPCName.transform.parent = this.teamtransform;
                groupPCName.transform.localPosition = Vector3.zero;
                groupPCName.transform.localScale = Vector3.one;
                this.DeleteModel = new EventDelegate.Callback(this.DeleteCards);
                groupPCName.GetComponent<GroupPCName>().Delete(2, this.DeleteModel);
                this.DeleteBtns.Add(groupPCName.GetComponent<GroupPCName>().DeleteModel);
                if (this.modelList[i] != null)
                {
                    groupPCName.GetComponent<GroupPCName>().ShowPCNameInfo(this.cards[i]);
                    groupPCName.SetActive(true);
                }
                else
                {
                    groupPCName.SetActive(false);
                }
                groupPCName.transform.localScale = Vector3.one * 0.9f;
                groupPCName.transform.localPosition = new Vector3(230f, -(this.GetGameeScreenSize().y / 2f) + 180f, 0f);
                this.NameList.Add(groupPCName);
            }

            // The 130 by 305 collider, centred 190 units up, takes taps over the label area. Only
            // slots with models get click and swipe targets here; GroupChangeNames wires the
            // others once they are filled.
            if (this.NameList[i] != null)
            {
                this.bcollider = this.NameList[i].AddComponent<BoxCollider>();
                this.bcollider.center = new Vector3(0f, 190f, 0f);
                this.bcollider.size = new Vector3(130f, 305f, 0f);
                if (this.modelList[i] != null)
                {
                    MainUIGeneral.AddUIButtonMessage(this.NameList[i], this.modelList[i], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    this.NameList[i].AddComponent<SpinWithSwipe>().target = this.modelList[i].transform;
                }
            }
        }
    }

    /// <summary>
    /// Builds the team view for the group at Pvp.MoneyGroupId in the same way as PvPCards. The
    /// differences are a panel at y 45 when first created, a combat label without a line break at y
    /// 190, and a Sprite child that stays as it is. Call DestoryModel before loading again, for the
    /// same reasons.
    /// </summary>
    public void Cards()
    {
        this.LoadNumber_1 = 0;
        this.LoadNumber_2 = 0;
        this.LoadNumber_3 = 0;
        if (this.panel == null)
        {
            this.panel = NGUITools.AddChild(base.gameObject);
            this.panel.name = "ModelPanel";
            this.teamtransform = this.panel.transform;
            this.panel.transform.localPosition = new Vector3(0f, 45f, 0f);
        }
        if (this.AllModel == null)
        {
            this.AllModel = (UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject);
            this.AllModel.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        }
        this.AllModel.transform.rotation = new Quaternion(0f, this.allmodel_y, 0f, 1f);

        this.Basemap = NGUITools.AddChild(base.gameObject.transform.parent.gameObject, (Resources.Load("UILocal/Prefabs/Basemap") as GameObject));
        this.Basemap.name = "Basemap";
        this.Basemap.transform.localPosition = new Vector3(0f, -145f, 0f);
		this.cards = Game.GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId];

        foreach (Game.Card current in this.cards)
        {
            if (current != null)
            {
                this.modelLoad(current.Info, current.Star);
                if (current.InfoID != 199300)
                {
                    this.cardHealth += current.HealthPoint;
                    this.cardAttack += current.AttackValue;
                    this.cardSkill += current.SKillPoint;
                    this.cardInt += current.IntPoint;
                }
                if (current == this.cards[0])
                {
                    TalkShowSystem.Instance.PlayTalkShow(current.InfoID, TalkShow.Type.MainPage, true, true, null);
                }
            }
        }

        this.Combat = (UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/PCCombatLabel")) as GameObject);
        this.bcollider = this.Combat.AddComponent<BoxCollider>();
        this.bcollider.center = new Vector3(0f, 0f, 0f);
        this.bcollider.size = new Vector3(15f, 2.5f, 0f);
        MainUIGeneral.AddUIButtonMessage(this.Combat, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(this.Combat);
        this.Combat.name = "Combat";
        UILabel combatLabel = this.Combat.GetComponentInChildren<UILabel>();
        // The power shown comes from FightingFormula.CardGroupPower for the same Pvp.MoneyGroupId
        // group.
        combatLabel.text = CommonData.Instance.TranslatedString(5000113) + (Pvp.MoneyGroupId + 1) + (string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.MoneyGroupId)));
        this.Combat.transform.parent = this.teamtransform;
        this.Combat.transform.localPosition = Vector3.zero;
        this.Combat.transform.localScale = new Vector3(1f, 1f, 1f);
        this.Combat.transform.localPosition = new Vector3(0f, 190f, 0f);

        for (int i = 0; i < this.modelList.Count; i++)
        {
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in this.modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                List<Shader> list = new List<Shader>();
                foreach (Material material in skinnedMeshRenderer.materials)
                {
                    list.Add(material.shader);
                    if (material.shader.name == "Transparent/Cutout/Diffuse")
                    {
                        material.shader = Shader.Find("Custom/DiffuseAlpha");
                    }
                    else if (skinnedMeshRenderer.material.shader.name == "Toon/Lighted Bumped Outline")
                    {
                        material.shader = Shader.Find("Toon/Toon_Outline_Alpha");
                    }
                }
                this.RenderShaders.Add(skinnedMeshRenderer, list);
                this.ModelShader = skinnedMeshRenderer;
                this.ModelRenderer.Add(this.ModelShader);
            }
        }
        this.LoadNames();
        base.StartCoroutine("FadeIn");
    }

    /// <summary>
    /// Creates one PCNameLabel per pvpList entry, showing level or name according to changeLv_Name
    /// and coloured by the card's Info.Quality. The index-to-slot mapping matches SetPvpRankPos,
    /// but positions here are (450, -210), (330, -190) and (590, -190). Each label gets a tap
    /// collider plus a click message and SpinWithSwipe aimed at pvpList[i].
    /// </summary>
    public void LoadPvpNames()
    {
        for (int i = 0; i < this.pvpList.Count; i++)
        {
            if (this.changeLv_Name)
            {
                GameObject nameObject = UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;
                MainUIGeneral.AddCourseButton(nameObject, "Model", "Name" + i);
                nameObject.transform.parent = this.teamtransform;
                nameObject.transform.localPosition = Vector3.zero;
                nameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                UILabel nameLabel = nameObject.GetComponentInChildren<UILabel>();
                nameLabel.effectStyle = UILabel.Effect.Outline;
                nameLabel.effectColor = Color.black;
                // Six colours indexed by Info.Quality, so Quality must be 0 to 5 or the lookup
                // throws IndexOutOfRangeException.
                Color[] qualityColors = new Color[]
                {
                    new Color(1f,1f,1f),
                    new Color(0f, 0.9019608f, 0f),
                    new Color(0f, 0.5882353f, 1f),
                    new Color(1f, 0.43137255f, 1f),
                    new Color(0.98039216f, 1f, 0f),
                    new Color(1f, 0.7058824f, 0f)
                };
                if (i == 0)
                {
                    if (nameLabel != null)
                    {
                        nameLabel.text = CommonData.Instance.TranslatedString(5000214) + this.pvpCards[i].Level;
                        nameLabel.color = qualityColors[this.pvpCards[i].Info.Quality];
                    }
                }
                else if (i == 1 && this.pvpCards[1] != null)
                {
                    if (nameLabel != null)
                    {
                        nameLabel.text = CommonData.Instance.TranslatedString(5000214) + this.pvpCards[i].Level;
                        nameLabel.color = qualityColors[this.pvpCards[i].Info.Quality];
                        nameLabel.effectColor = Color.black;
                    }
                }
                else if (i == 2 || this.pvpCards[1] == null)
                {
                    // When pvpCards[1] is null, list index 1 holds the slot-2 model, so j maps it
                    // to card slot 2, while index 2 stays 2. Example: [A, null, C] with i = 1
                    // gives j = 2, so the label shows C.
                    int j = (i == 1) ? (i + 1) : i;
                    if (nameLabel != null && this.pvpCards[j] != null)
                    {
                        nameLabel.text = CommonData.Instance.TranslatedString(5000214) + this.pvpCards[j].Level;
                        nameLabel.color = qualityColors[this.pvpCards[j].Info.Quality];
                    }
                }
                pvpNameList.Add(nameObject);
            }
            else if (this.changeLv_Name == false)
            {
                GameObject nameObject = UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;
                // In name mode the course button ID is "Name" with no index appended.
                MainUIGeneral.AddCourseButton(nameObject, "Model", "Name");
                nameObject.transform.parent = this.teamtransform;
                nameObject.transform.localPosition = Vector3.zero;
                nameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                UILabel nameLabel = nameObject.GetComponentInChildren<UILabel>();
                nameLabel.effectStyle = UILabel.Effect.Outline;
                nameLabel.effectColor = Color.black;
                Color[] qualityColors = new Color[]
                {
                    new Color(1f,1f,1f),
                    new Color(0f, 0.9019608f, 0f),
                    new Color(0f, 0.5882353f, 1f),
                    new Color(1f, 0.43137255f, 1f),
                    new Color(0.98039216f, 1f, 0f),
                    new Color(1f, 0.7058824f, 0f)
                };
                if (i == 0)
                {
                    if (nameLabel != null)
                    {
                        nameLabel.text = this.pvpCards[i].Info.Name;
                        nameLabel.color = qualityColors[this.pvpCards[i].Info.Quality];
                    }
                }
                else if (i == 1 && this.pvpCards[1] != null)
                {
                    if (nameLabel != null)
                    {
                        nameLabel.text = this.pvpCards[i].Info.Name;
                        nameLabel.color = qualityColors[this.pvpCards[i].Info.Quality];
                        nameLabel.effectColor = Color.black;
                    }
                }
                else if (i == 2 || this.pvpCards[1] == null)
                {
                    int j = (i == 1) ? (i + 1) : i;
                    if (nameLabel != null && this.pvpCards[j] != null)
                    {
                        nameLabel.text = this.pvpCards[j].Info.Name;
                        nameLabel.color = qualityColors[this.pvpCards[j].Info.Quality];
                    }

                }
                pvpNameList.Add(nameObject);
            }
            if (i == 0)
            {
                if (this.pvpNameList[i] != null)
                {
                    this.pvpNameList[i].transform.localPosition = new Vector3(450f, -210f, 0f);
                }
            }
            else if (i == 1 && this.pvpCards[1] != null)
            {
                if (this.pvpNameList[i] != null)
                {
                    this.pvpNameList[i].transform.localPosition = new Vector3(330f, -190f, 0f);
                }
            }
            else if (i == 2 || this.pvpCards[1] == null)
            {
                if (this.pvpNameList[i] != null)
                {
                    this.pvpNameList[i].transform.localPosition = new Vector3(590f, -190f, 0f);
                }
            }
            if (this.pvpNameList[i] != null)
            {
                this.bcollider = this.pvpNameList[i].AddComponent<BoxCollider>();
                this.bcollider.center = new Vector3(0f, 190f, 0f);
                this.bcollider.size = new Vector3(130f, 305f, 0f);
                MainUIGeneral.AddUIButtonMessage(this.pvpNameList[i], this.pvpList[i], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                this.pvpNameList[i].AddComponent<SpinWithSwipe>().target = this.pvpList[i].transform;
            }
        }
    }

    /// <summary>
    /// Creates one PCNameLabel per modelList entry, showing a level or a name as changeLv_Name
    /// says, and appends it to NameList. Labels sit at (0, -230), (-185, -190) and (185, -190) by
    /// list index. NameList must be empty when this starts, because NameList[i] is expected to be
    /// the label just added.
    /// </summary>
    private void LoadNames()
    {
        for (int i = 0; i < this.modelList.Count; i++)
        {
            if (this.changeLv_Name)
            {
                GameObject nameObject = UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;
                MainUIGeneral.AddCourseButton(nameObject, "Model", "Name" + i);
                nameObject.transform.parent = this.teamtransform;
                nameObject.transform.localPosition = Vector3.zero;
                nameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                UILabel nameLabel = nameObject.GetComponentInChildren<UILabel>();
                nameLabel.effectStyle = UILabel.Effect.Outline;
                nameLabel.effectColor = Color.black;
                // Same six-entry colour table as the PvP labels; Info.Quality must be 0 to 5.
                Color[] qualityColors = new Color[]
                {
                    new Color(1f,1f,1f),
                    new Color(0f, 0.9019608f, 0f),
                    new Color(0f, 0.5882353f, 1f),
                    new Color(1f, 0.43137255f, 1f),
                    new Color(0.98039216f, 1f, 0f),
                    new Color(1f, 0.7058824f, 0f)
                };
                // Index 0 uses CardSlot(0), the first filled slot. Example: cards [null, B, C]
                // gives CardSlot(0) = 1, so the first label shows B.
                if (i == 0)
                {
                    nameLabel.text = CommonData.Instance.TranslatedString(5000214)
                        + this.cards[this.CardSlot(i)].Level;
                    nameLabel.color = qualityColors[this.cards[this.CardSlot(i)].Info.Quality];
                }
                else if (i == 1 && this.cards[1] != null)
                {
                    nameLabel.text = CommonData.Instance.TranslatedString(5000214)
                        + this.cards[this.CardSlot(i)].Level;
                    nameLabel.color = qualityColors[this.cards[this.CardSlot(i)].Info.Quality];
                    nameLabel.effectColor = Color.black;
                }
                else if (i == 2 || this.cards[1] == null)
                {
                    // Maps list index 1 to slot 2 when slot 1 is empty, as modelLoad does.
                    // Example: [A, null, C] with i = 1 gives j = 2, so the label shows C.
                    int j = (i == 1) ? (i + 1) : i;
                    nameLabel.text = CommonData.Instance.TranslatedString(5000214)
                        + this.cards[j].Level;
                    nameLabel.color = qualityColors[this.cards[j].Info.Quality];
                }
                this.NameList.Add(nameObject);
            }
            else if (this.changeLv_Name == false)
            {
                GameObject nameObject = UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;
                MainUIGeneral.AddCourseButton(nameObject, "Model", "Name");
                nameObject.transform.parent = this.teamtransform;
                nameObject.transform.localPosition = Vector3.zero;
                nameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                UILabel nameLabel = nameObject.GetComponentInChildren<UILabel>();
                nameLabel.effectStyle = UILabel.Effect.Outline;
                nameLabel.effectColor = Color.black;
                Color[] qualityColors = new Color[]
                {
                    new Color(1f,1f,1f),
                    new Color(0f, 0.9019608f, 0f),
                    new Color(0f, 0.5882353f, 1f),
                    new Color(1f, 0.43137255f, 1f),
                    new Color(0.98039216f, 1f, 0f),
                    new Color(1f, 0.7058824f, 0f)
                };
                if (i == 0)
                {
                    nameLabel.text = this.cards[this.CardSlot(i)].Info.Name;
                    nameLabel.color = qualityColors[this.cards[this.CardSlot(i)].Info.Quality];
                }
                else if (i == 1 && this.cards[1] != null)
                {
                    nameLabel.text = this.cards[this.CardSlot(i)].Info.Name;
                    nameLabel.color = qualityColors[this.cards[this.CardSlot(i)].Info.Quality];
                    nameLabel.effectColor = Color.black;
                }
                else if (i == 2 || this.cards[1] == null)
                {
                    int j = (i == 1) ? (i + 1) : i;
                    nameLabel.text = this.cards[j].Info.Name;
                    nameLabel.color = qualityColors[this.cards[j].Info.Quality];
                }
                this.NameList.Add(nameObject);
            }
            if (i == 0)
            {
                if (this.NameList[i] != null)
                {
                    this.NameList[i].transform.localPosition = new Vector3(0f, -230f, 0f);
                }
            }
            else if (i == 1 && this.cards[1] != null)
            {
                if (this.NameList[i] != null)
                {
                    this.NameList[i].transform.localPosition = new Vector3(-185f, -190f, 0f);
                }
            }
            else if (i == 2 || this.cards[1] == null)
            {
                if (this.NameList[i] != null)
                {
                    this.NameList[i].transform.localPosition = new Vector3(185f, -190f, 0f);
                }
            }
            // The click message and SpinWithSwipe make tapping or swiping the label act on
            // modelList[i].
            if(this.NameList[i] != null)
            {
                this.bcollider = this.NameList[i].AddComponent<BoxCollider>();
                this.bcollider.center = new Vector3(0f, 190f, 0f);
                this.bcollider.size = new Vector3(130f, 305f, 0f);
                MainUIGeneral.AddUIButtonMessage(this.NameList[i], this.modelList[i], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                this.NameList[i].AddComponent<SpinWithSwipe>().target = this.modelList[i].transform;
            }
        }
    }

    /// <summary>
    /// Returns the slot in cards of the model at the given list index, counting only filled slots.
    /// </summary>
    private int CardSlot(int index)
    {
        // Counts filled slots until the index-th one. Example: cards [A, null, C] with index 1. A
        // brings n from 1 to 0, the null slot is skipped, and C returns 2. If there are fewer
        // filled slots than index + 1, index itself is returned.
        int n = index;
        for (int k = 0; k < this.cards.Count; k++)
        {
            if (this.cards[k] != null)
            {
                if (n == 0)
                {
                    return k;
                }
                n--;
            }
        }
        return index;
    }

    /// <summary>
    /// Rewrites the text of existing name labels without recreating them: level text when change is
    /// true, card names when false. Index 1 is mapped to slot 2 when slot 1 is empty, as in
    /// LoadNames. Here indices 0 and 1 read cards[i] directly rather than through CardSlot.
    /// </summary>
    private void ChangeLVandName(bool change)
    {
        if (change)
        {
            for (int i = 0; i < this.NameList.Count; i++)
            {
                if (i == 0)
                {
                    this.NameList[i].GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000214)
                        + this.cards[i].Level;
                }
                else if (i == 1 && this.cards[1] != null)
                {
                    this.NameList[i].GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000214)
                        + this.cards[i].Level;
                }
                else if (i == 2 || this.cards[1] == null)
                {
                    int j = (i == 1) ? (i + 1) : i;
                    this.NameList[i].GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000214)
                        + this.cards[j].Level;
                }
            }
        }
        // The name branch skips null labels; the level branch above reads every label.
        if (!change)
        {
            for (int i = 0; i < this.NameList.Count; i++)
            {
                if (this.NameList[i] != null)
                {
                    if (i == 0)
                    {
                        this.NameList[i].GetComponentInChildren<UILabel>().text = this.cards[i].Info.Name;
                    }
                    else if (i == 1 && this.cards[1] != null)
                    {
                        this.NameList[i].GetComponentInChildren<UILabel>().text = this.cards[i].Info.Name;
                    }
                    else if (i == 2 || this.cards[1] == null)
                    {
                        int j = (i == 1) ? (i + 1) : i;
                        this.NameList[i].GetComponentInChildren<UILabel>().text = this.cards[j].Info.Name;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Receives UIButtonMessage clicks sent to this object, and acts only for the combat label by
    /// flipping changeLv_Name and rewriting the labels. Name labels send their OnBtnClicked to
    /// their model objects, not here.
    /// </summary>
    private void OnBtnClicked(GameObject src)
    {
        if (src == this.Combat)
        {
            if (this.changeLv_Name)
            {
                this.changeLv_Name = false;
                this.ChangeLVandName(false);
            }
            else if (this.changeLv_Name == false)
            {
                this.changeLv_Name = true;
                this.ChangeLVandName(true);
            }
        }
    }

    /// <summary>
    /// Turns AllModel from Y 180 towards targetAngle along the curve while raising "_Alpha" from
    /// 0.2. Example: a last key at 1 s and a curve factor of 0.5 at t = 0.3 give alpha 0.6 and,
    /// with targetAngle 0, a Y angle of 90. At the end it sets the angles to zero.
    /// </summary>
    private IEnumerator FadeIn()
    {
        // An empty curve falls back to a one-second run.
        float duration = (this.curve.length > 0) ? this.curve.keys[this.curve.length - 1].time : 1f;
        Vector3 orgAngles = new Vector3(0f, 180f, 0f);
        float timer = 0f;
        while (timer <= duration)
        {
            float factor = this.curve.Evaluate(timer / duration);
            this.AllModel.transform.localEulerAngles = Vector3.Lerp(orgAngles, new Vector3(0f, this.targetAngle, 0f), factor);
            for (int i = 0; i < this.ModelRenderer.Count; i++)
            {
                for (int j = 0; j < this.ModelRenderer[i].materials.Length; j++)
                {
                    // This threshold is elapsed seconds, not the curve factor. After 0.6 s every
                    // frame sets alpha to 1 and puts back the stored shaders. With a duration of
                    // 0.6 s or less, this branch never runs inside the loop.
                    if (timer > 0.6f)
                    {
                        this.ModelRenderer[i].materials[j].SetFloat("_Alpha", 1f);
                        // Restoring by index j relies on the renderer still having the same
                        // materials, in the same order, as when its shaders were stored.
                        this.ModelRenderer[i].materials[j].shader = this.RenderShaders[this.ModelRenderer[i]][j];
                    }
                    else
                    {
                        this.ModelRenderer[i].materials[j].SetFloat("_Alpha", Mathf.Lerp(0.2f, 1f, factor));
                    }
                }
            }
            yield return null;
            timer += Time.deltaTime;
        }
        // The final rotation is set to zero whatever targetAngle was. Whole turns land at the same
        // orientation.
        this.AllModel.transform.localEulerAngles = Vector3.zero;
        yield break;
    }

    /// <summary>
    /// Starts a swing of AllModel's Y angle out to angle and back.
    /// </summary>
    public void Bounce(float angle)
    {
        base.StartCoroutine(this._Bounce(angle));
    }

    /// <summary>
    /// Runs for half the curve's last key time, or 0.5 s with no keys. Example: angle 20 and
    /// duration 0.5 give factor 0.5 and 10 degrees at t = 0.125, 20 degrees at t = 0.25, and 0 at t
    /// = 0.5.
    /// </summary>
    private IEnumerator _Bounce(float angle)
    {
        float duration = (this.curve.length > 0) ? (this.curve.keys[this.curve.length - 1].time / 2f) : 0.5f;
        float timer = 0f;
        // AllModel is checked on each frame, so destroying it ends the swing early and skips the
        // final reset.
        while (this.AllModel && timer <= duration)
        {
            float factor = Mathf.PingPong(2f * timer / duration, 1f);
            this.AllModel.transform.localEulerAngles = new Vector3(0f, factor * angle, 0f);
            yield return null;
            timer += Time.deltaTime;
        }
        if (this.AllModel)
        {
            this.AllModel.transform.localEulerAngles = Vector3.zero;
        }
        yield break;
    }
    /// <summary>
    /// Called by GroupModelUse with its slot number. CardsData must be in slot order, which the
    /// rebuild after each change restores.
    /// </summary>
    private void ShowCardInfoPage(int number)
    {
        if (this.OnContingentInfo != null)
        {
            this.OnContingentInfo(this.CardsData[number]);
        }
    }

    /// <summary>
    /// AllModel sits at the scene root and the Basemap under the parent, so neither is destroyed
    /// with this object and both are destroyed explicitly here. Destroying the panel takes the
    /// labels, rank bars and combat label with it. The lists are then set to null, so any later
    /// call that uses them throws.
    /// </summary>
    private void OnDestroy()
    {
        if (this.AllModel != null)
        {
            UnityEngine.Object.Destroy(this.AllModel);
        }
        this.modelList.Clear();
        this.ModelRenderer.Clear();
        this.RenderShaders.Clear();
        UnityEngine.Object.Destroy(this.Basemap);
        if (this.CardsData != null)
        {
            this.CardsData.Clear();
            this.CardsData = null;
        }
        this.NameList.Clear();
        this.RankList.Clear();
        UnityEngine.Object.Destroy(this.panel);
        if (this.DeleteBtns != null)
        {
            this.DeleteBtns.Clear();
            this.DeleteBtns = null;
        }
        this.modelList = null;
        this.ModelRenderer = null;
        this.RenderShaders = null;
        this.Basemap = null;
        this.NameList = null;
        this.RankList = null;
        this.panel = null;
    }

    /// <summary>
    /// Teardown between loads that keeps AllModel for reuse. It destroys the models, the Basemap
    /// and the panel, and with the panel every label, rank bar and combat label under
    /// teamtransform. It resets both angles and nulls the panel, so the next loader builds a new
    /// one. pvpList, pvpRankList, pvpNameList, ghostlList and CardsData are not cleared here.
    /// </summary>
    public void DestoryModel()
    {
        // FadeIn was started by name, so stopping it by name ends a fade that would otherwise keep
        // driving AllModel and the renderers.
        base.StopCoroutine("FadeIn");
        for (int i = 0; i < this.modelList.Count; i++)
        {
            UnityEngine.Object.Destroy(this.modelList[i]);
        }

        if (this.DeleteBtns != null)
        {
            this.DeleteBtns.Clear();
            this.DeleteBtns = null;
        }

        this.targetAngle = 0f;
        this.allmodel_y = 0f;
        this.modelList.Clear();
        this.ModelRenderer.Clear();
        this.RenderShaders.Clear();
        UnityEngine.Object.Destroy(this.Basemap);
        this.NameList.Clear();
        this.RankList.Clear();
        UnityEngine.Object.Destroy(this.panel);
        this.panel = null;
    }
    /// <summary>
    /// Receives the card of the slot whose model was clicked, through ShowCardInfoPage.
    /// </summary>
    public delegate void ContingentInfoPage(Game.Card card);

    /// <summary>
    /// Raised with no arguments after group models change or a slot is deleted.
    /// </summary>
    public delegate void ContingentFetters();

    /// <summary>
    /// Raised with no arguments after DeleteCards empties a slot.
    /// </summary>
    public delegate void ContingentChangeCombat();
}
