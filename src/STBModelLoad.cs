/*
 * Builds and manages the 3D character line-up shown on team screens. It spawns one model per card
 * under the shared AllModel root, places up to three of them in fixed slots, and adds NGUI rank
 * bars, name or level labels and a power label under the panel held in teamtransform. Cards and
 * PvPCards load a display-only team and then run FadeIn, which spins AllModel and fades the models
 * in on swapped shaders before restoring the originals. GroupCards loads an editable team whose
 * label buttons move, swap or delete members through ChangeGroupModel and DeleteCards. modelList,
 * CardsData, NameList and the slot records modelList_0..2 are index-aligned by slot, and
 * DestoryModel or OnDestroy clear them before another load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;

public class STBModelLoad : MonoBehaviour
{
    /// <summary>
    /// Parent of every UI piece made here: rank bars, name labels and the Combat label. The load
    /// methods point it at the ModelPanel child they create, so it is only set after one of them
    /// has run.
    /// </summary>
    public Transform teamtransform;
    /// <summary>
    /// Loaded character models in slot order: index 0 is the front centre spot, 1 the left and 2
    /// the right. In the group views an empty slot holds null, so indices keep matching CardsData
    /// and NameList.
    /// </summary>
    public List<GameObject> modelList = new List<GameObject>();
    public List<GameObject> ghostlList = new List<GameObject>();
    /// <summary>
    /// Rank bars kept parallel to modelList. A null entry stands in for a card with info ID 199300,
    /// so index i still belongs to model i.
    /// </summary>
    public List<GameObject> RankList = new List<GameObject>();
    public List<GameObject> NameList = new List<GameObject>();
    public List<GameObject> DeleteBtns;
    /// <summary>
    /// Every SkinnedMeshRenderer whose shaders were swapped for the fade, with its original shaders
    /// in material order in RenderShaders. FadeIn restores material j of renderer r from
    /// RenderShaders[r][j].
    /// </summary>
    public List<SkinnedMeshRenderer> ModelRenderer = new List<SkinnedMeshRenderer>();
    public Dictionary<SkinnedMeshRenderer, List<Shader>> RenderShaders = new Dictionary<SkinnedMeshRenderer, List<Shader>>();
    public CardGroupPage cardGroupPage;

    public List<Game.Card> cards = new List<Game.Card>();
    public List<Game.Card> pvpCards = new List<Game.Card>();
    /// <summary>
    /// Chooses what the name labels show: true gives a translated prefix plus the card level, false
    /// gives the card name. OnBtnClicked flips it when the Combat label is clicked.
    /// </summary>
    bool changeLv_Name = true;
    private Game.Card cardLv;
    private BoxCollider bcollider;
    private GameObject model;
    private GameObject ghost;
    int cardHealth;
    int cardAttack;
    int cardInt;
    int cardSkill;
    GameObject GroupIndex;
    public GameObject Combat;
    /// <summary>
    /// Local positions of the three slots under AllModel. Slot 0 sits slightly forward in the
    /// centre, and slots 1 and 2 sit to the left and right.
    /// </summary>
    private Vector3 model1 = new Vector3(0, 0, -0.3f);
    private Vector3 model2 = new Vector3(-0.35f, 0, 0f);
    private Vector3 model3 = new Vector3(0.35f, 0, 0f);
    int LoadNumber_1;
    int LoadNumber_2;
    int LoadNumber_3;
    List<GameObject> teams;
    private GameObject panel;
    private GameObject Basemap;
    private BattleGroupSelectorMain battleGroupSelectorMain;
    public GameObject AllModel;
    private SkinnedMeshRenderer ModelShader;
    /// <summary>
    /// End angle for the FadeIn spin, set by PrevNext. With the default 0, the line-up turns from
    /// 180 back to 0.
    /// </summary>
    private float targetAngle;
    /// <summary>
    /// Written into the y component of the raw Quaternion built for AllModel at load time. PrevNext
    /// sets it to 180 and DestoryModel resets it to 0.
    /// </summary>
    private float allmodel_y;
    /// <summary>
    /// Timing curve read from Main in Awake. Its last key time sets the FadeIn length, and half of
    /// that sets the Bounce length.
    /// </summary>
    private AnimationCurve curve;
    private UIPanel uipanel;
    private UISprite BasemapSprite;
    private Vector3 modelchild1;
    private Vector3 modelchild2;
    private Vector3 modelchild3;
    string ID;
    bool changed;
    public GameObject CombatLabel;
    /// <summary>
    /// PvP counterparts of RankList, NameList and modelList. modelLoadCharacter and LoadPvpNames
    /// fill them, and the SetPvp methods lay them out and show or hide them.
    /// </summary>
    public List<GameObject> pvpRankList = new List<GameObject>();
    public List<GameObject> pvpNameList = new List<GameObject>();
    public List<GameObject> pvpList = new List<GameObject>();

    private void Awake()
    {
        // Both lookups go by object name and run once in Awake. The Main object and the cloned
        // STBContingentPage must already exist when this component wakes, because GameObject.Find
        // returns null otherwise and GetComponent on it then throws.
        curve = GameObject.Find("Main").GetComponent<Main>().modelRotaion;
        contingentPage = GameObject.Find("STBContingentPage(Clone)").GetComponent<STBContingentPage>();
    }

    public void LoadPose(List<string> pose)
    {
    }

    /// <summary>
    /// Creates a model for the card and keeps it in ghostlList under AllModel at the world origin,
    /// turned 180 degrees on Y. Unlike the other loaders, it adds no ModelUse, rank bar or label.
    /// </summary>
    private void LoadGhost(CardInfo cardInfo)
    {
        // Cards without a model name get no model; the same guard opens every loader here.
        if (string.IsNullOrEmpty(cardInfo.Appearance.ModelName) == false)
        {
            // Animations requested for the UI character: the wait animation plus five attacks.
            AnimationHandler.AnimeID[] testAnimeIDs = { AnimationHandler.AnimeID.WAIT,
                                                        AnimationHandler.AnimeID.ATTACK_01,
                                                        AnimationHandler.AnimeID.ATTACK_02,
                                                        AnimationHandler.AnimeID.ATTACK_03,
                                                        AnimationHandler.AnimeID.ATTACK_04,
                                                        AnimationHandler.AnimeID.ATTACK_05 };
            UICharacter.Create(cardInfo.ID, testAnimeIDs, delegate (UICharacter uiCharacter)
            {
                // The callback also stores the object in the shared field ghost, so that field
                // names whichever ghost was created most recently.
                ghostlList.Add(ghost = uiCharacter.gameObject);
                ghost.transform.parent = AllModel.transform;
                ghost.transform.position = new Vector3(0, 0, 0);
                ghost.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
            });
        }
    }

 
    /// <summary>
    /// Spawns a card's model for the PvP view at a caller-given local position and Euler rotation
    /// under AllModel. It adds the model to both modelList and pvpList, so those two lists grow
    /// together. It also builds a rank bar named pvpRank under teamtransform and passes star and 10
    /// to RankBar.ShowRankBar. For info ID 199300 the model gets a gray rim light, and a null rank
    /// entry keeps pvpRankList aligned with pvpList.
    /// </summary>
    public void modelLoadCharacter(CardInfo cardInfo, int star, Vector3 pos, Vector3 rotate)
    {
        if (string.IsNullOrEmpty(cardInfo.Appearance.ModelName) == false)
        {
            AnimationHandler.AnimeID[] testAnimeIDs = { AnimationHandler.AnimeID.WAIT,
                                                        AnimationHandler.AnimeID.ATTACK_01,
                                                        AnimationHandler.AnimeID.ATTACK_02,
                                                        AnimationHandler.AnimeID.ATTACK_03,
                                                        AnimationHandler.AnimeID.ATTACK_04,
                                                        AnimationHandler.AnimeID.ATTACK_05 };
            UICharacter.Create(cardInfo.ID, testAnimeIDs, delegate (UICharacter uiCharacter)
            {
                modelList.Add(model = uiCharacter.gameObject);
                pvpList.Add(model = uiCharacter.gameObject);
                model.AddComponent<ModelUse>();
                model.transform.parent = AllModel.transform;
                model.transform.localPosition = pos;
                model.transform.localRotation = Quaternion.Euler(rotate);

                if (cardInfo.ID == 199300) RimLightSetting.ChangeColor(model, Color.gray);

                if (cardInfo.ID != 199300)
                {
                    GameObject pvprank = Instantiate(Resources.Load("UILocal/Prefabs/Rank")) as GameObject;
                    pvprank.name = "pvpRank";
                    pvprank.transform.parent = teamtransform;
                    pvprank.transform.localPosition = Vector3.zero;
                    pvprank.transform.localScale = Vector3.one;
                    pvprank.GetComponent<RankBar>().ShowRankBar(star, 10);
                    pvpRankList.Add(pvprank);
                }
                else if (cardInfo.ID == 199300)
                {
                    GameObject cs = null;
                    pvpRankList.Add(cs);
                }
            });
        }
    }

    //PvP
    public void SetPvpRankPos()
    {
        // Places the PvP rank bars by model index. Index 0 takes (590,-90), and index 1 takes
        // (450,-70) only while pvpCards[1] exists. When the second card is missing, index 1 holds
        // the third card's model and moves to (330,-50), the spot meant for index 2. pvpCards
        // needs at least two entries, and pvpRankList needs one entry per pvpList index.
        for (int i = 0; i < pvpList.Count; i++)
        {
            if (i == 0)
            {
                if (pvpRankList[i] != null)
                {
                    pvpRankList[i].transform.localPosition = new Vector3(590f, -90f, 0f);
                }
            }
            else if (i == 1 && pvpCards[1] != null)
            {
                if (pvpRankList[i] != null)
                {
                    pvpRankList[i].transform.localPosition = new Vector3(450f, -70f, 0f);
                }
            }
            else if (i == 2 || pvpCards[1] == null)
            {
                if (pvpRankList[i] != null)
                {
                    pvpRankList[i].transform.localPosition = new Vector3(330f, -50f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same slot rule as SetPvpRankPos for the name labels, each placed 30 units below its
    /// rank bar. pvpNameList must have an entry for every pvpList index.
    /// </summary>
    public void SetPvpNameListPos()
    {
        for (int i = 0; i < pvpList.Count; i++)
        {
            if (i == 0)
            {
                if (pvpNameList[i] != null) pvpNameList[i].transform.localPosition = new Vector3(590f, -120f, 0f);
            }
            else if (i == 1 && pvpCards[1] != null)
            {
                if (pvpNameList[i] != null) pvpNameList[i].transform.localPosition = new Vector3(450f, -100f, 0f);
            }
            else if (i == 2 || pvpCards[1] == null)
            {
                if (pvpNameList[i] != null) pvpNameList[i].transform.localPosition = new Vector3(330f, -80f, 0f);
            }
        }
    }

    /// <summary>
    /// Shows or hides every PvP rank bar, skipping the null placeholders left for info ID 199300.
    /// </summary>
    public void SetPvpRankStatus(bool enable)
    {
        for (int i = 0; i < pvpRankList.Count; i++)
        {
            if (pvpRankList[i] != null)
            {
                if (enable) pvpRankList[i].SetActive(true);
                else pvpRankList[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows or hides every PvP name label, skipping null entries.
    /// </summary>
    public void SetPvpNameListStatus(bool enable)
    {
        for (int i = 0; i < pvpNameList.Count; i++)
        {
            if (pvpNameList[i] != null)
            {
                if (enable) pvpNameList[i].SetActive(true);
                else pvpNameList[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Adds a card's model to modelList under AllModel, gives it a ModelUse and a rank bar in
    /// RankList (null for info ID 199300), then lays out every model loaded so far. The layout loop
    /// runs over the whole list on each call and reads RankList[j] beside modelList[j], so both
    /// lists must have the same length when it runs.
    /// </summary>
    public void modelLoad(CardInfo cardInfo, int star)
    {
        if (string.IsNullOrEmpty(cardInfo.Appearance.ModelName) == false)
        {
            AnimationHandler.AnimeID[] testAnimeIDs = { AnimationHandler.AnimeID.WAIT,
                                                        AnimationHandler.AnimeID.ATTACK_01,
                                                        AnimationHandler.AnimeID.ATTACK_02,
                                                        AnimationHandler.AnimeID.ATTACK_03,
                                                        AnimationHandler.AnimeID.ATTACK_04,
                                                        AnimationHandler.AnimeID.ATTACK_05 };
            UICharacter.Create(cardInfo.ID, testAnimeIDs, delegate (UICharacter uiCharacter)
            {
                modelList.Add(model = uiCharacter.gameObject);
                model.AddComponent<ModelUse>();
                model.transform.parent = AllModel.transform;
                model.transform.position = new Vector3(0, 0, 0);
                model.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

                if (cardInfo.ID == 199300) RimLightSetting.ChangeColor(model, Color.gray);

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
                    GameObject cs = null;
                    RankList.Add(cs);
                }
            });
        }


        // This slot rule is shared with the name labels. Index 0 goes front centre and index 1
        // goes left while cards[1] exists. Index 1 takes the right spot when cards[1] is null,
        // because null cards are never loaded, so the second model then belongs to cards[2].
        // Example: cards = [A, null, C] gives modelList [A, C], and C lands at (0.28,0,0) with its
        // rank bar at (185,-160).
        for (int j = 0; j < modelList.Count; j++)
        {
            if (j == 0)
            {
                modelList[j].transform.localPosition = model1;
                if (RankList[j] != null) RankList[j].transform.localPosition = new Vector3(0, -200f, 0f);
            }
            else if (j == 1 && cards[1] != null)
            {
                modelList[j].transform.localPosition = new Vector3(-0.28f, 0, 0);
                if (RankList[j] != null) RankList[j].transform.localPosition = new Vector3(-185f, -160f, 0f);
            }
            else if (j == 2 || cards[1] == null)
            {
                modelList[j].transform.localPosition = new Vector3(0.28f, 0, 0);
                if (RankList[j] != null) RankList[j].transform.localPosition = new Vector3(185f, -160f, 0f);
            }
        }
    }

    /// <summary>
    /// Prepares the next FadeIn spin, which starts AllModel at 180 degrees and lerps to i full
    /// turns. Example: i = 1 gives targetAngle 360, a half turn; i = -1 gives -360, a 540-degree
    /// turn the other way.
    /// </summary>
    public void PrevNext(int i)
    {
        allmodel_y = 180;
        targetAngle = i * 360f;
    }

    public GameObject getAllModel()
    {
        return AllModel;
    }
    /// <summary>
    /// Found by name in Awake. Group edits and DeleteCards write into its TeamCards by slot index.
    /// </summary>
    public STBContingentPage contingentPage;

    /// <summary>
    /// Loads the team in Pvp.cardGroupId for display. It makes sure the panel and AllModel exist,
    /// adds a Basemap, loads each card through modelLoad, totals the stats, builds the Combat
    /// label, swaps model shaders for the fade, then adds name labels and starts FadeIn. It differs
    /// from Cards in the group it reads, the panel and Combat heights, a line break in the Combat
    /// text and a hidden Combat sprite.
    /// </summary>
    public void PvPCards()
    {
        // The panel and AllModel are made once and reused by later loads. DestoryModel drops the
        // panel so the next load makes a new one, while AllModel survives until OnDestroy.
        if (panel == null)
        {
            panel = NGUITools.AddChild(this.gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0, 0, 0);
        }

        if (this.AllModel == null)
        {
            // AllModel is instantiated without a parent, so it is not removed along with this
            // object; OnDestroy destroys it explicitly.
            this.AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
            this.AllModel.transform.localPosition = new Vector3(0, -0.5f, 0);
        }

        // Builds a raw quaternion (0, allmodel_y, 0, 1). With allmodel_y at 0, as after
        // DestoryModel, this is the identity rotation.
        this.AllModel.transform.rotation = new Quaternion(0, allmodel_y, 0, 1);

        // A new Basemap is added under this object's parent on each call. It is kept in Basemap so
        // DestoryModel and OnDestroy can remove it.
        Basemap = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, Resources.Load("UILocal/Prefabs/Basemap") as GameObject);
        Basemap.name = "Basemap";
        Basemap.transform.localPosition = new Vector3(0, -145, 0);

        // cards must hold at least two entries, because the slot checks in modelLoad and LoadNames
        // read cards[1].
        cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId];
        foreach (Card card in cards)
        {
            if (card != null)
            {
                modelLoad(card.Info, card.Star);
                if (card.InfoID != 199300)
                {
                    // Stat totals accumulate into the fields; cards with info ID 199300 add
                    // nothing.
                    cardHealth += card.HealthPoint;
                    cardAttack += card.AttackValue;
                    cardSkill += card.SKillPoint;
                    cardInt += card.IntPoint;
                }
                // Only the group's first card triggers the main-page talk show.
                if (card == cards[0]) TalkShowSystem.Instance.PlayTalkShow(card.InfoID, TalkShow.Type.MainPage);
            }
        }

        // The Combat label shows the group number (id + 1, so group 0 reads 1) and the power from
        // FightingFormula.CardGroupPower. Clicking it reaches this object's OnBtnClicked, which
        // flips the name labels between level and name.
        Combat = Instantiate(Resources.Load("UILocal/Prefabs/PCCombatLabel")) as GameObject;
        bcollider = Combat.AddComponent<BoxCollider>();
        bcollider.center = new Vector3(0, 0, 0);
        bcollider.size = new Vector3(15f, 2.5f, 0f);
        MainUIGeneral.AddUIButtonMessage(Combat, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(Combat);
        Combat.name = "Combat";
        UILabel Label = Combat.GetComponentInChildren<UILabel>();
        UISprite Sprite = Combat.transform.FindChild("Sprite").GetComponent<UISprite>();
        Sprite.enabled = false;
        Label.text = CommonData.Instance.TranslatedString(5000113) + (Pvp.cardGroupId+1) + "\n" + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.cardGroupId)); //戰鬥力
        Combat.transform.parent = teamtransform;
        Combat.transform.localPosition = Vector3.zero;
        Combat.transform.localScale = new Vector3(1, 1, 1);
        Combat.transform.localPosition = new Vector3(0f, 170f, 0f);

        for (int i = 0; i < modelList.Count; i++)
        {
            // Passing true also collects renderers on inactive children. Each material's shader is
            // stored before the swap, in material order, so FadeIn can restore it by index. A
            // cutout diffuse shader becomes Custom/DiffuseAlpha. The toon check reads the
            // renderer's first material, and a match switches the current material to the alpha
            // outline shader.
            foreach (var r in modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                List<Shader> sdr = new List<Shader>();
                foreach (var mtl in r.materials)
                {
                    sdr.Add(mtl.shader);
                    if (mtl.shader.name == "Transparent/Cutout/Diffuse")
                    {
                        mtl.shader = Shader.Find("Custom/DiffuseAlpha");
                    }
                    else if (r.material.shader.name == "Toon/Lighted Bumped Outline")
                    {
                        mtl.shader = Shader.Find("Toon/Toon_Outline_Alpha");
                    }
                }
                // Dictionary.Add throws when the renderer is already a key. RenderShaders must
                // therefore be cleared by DestoryModel or OnDestroy before the same models are
                // processed again.
                RenderShaders.Add(r, sdr);
                ModelShader = r;
                ModelRenderer.Add(ModelShader);
            }
        }

        // Labels are built after the models, because LoadNames indexes modelList. FadeIn is
        // started by name so that DestoryModel can stop it with StopCoroutine("FadeIn").
        LoadNames();
        StartCoroutine("FadeIn");
    }

    public Vector2 GetGameeScreenSize()
    {
        // Converts the screen size into the virtual units of UI Root (2D): both sides are scaled
        // by activeHeight / Screen.height and rounded up. Example: activeHeight 540 on a 1920x1080
        // screen gives factor 0.5 and size (960, 540).
        UIRoot Root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float factor = (Root.activeHeight) / (float)Screen.height;
        Vector2 size;
        size.x = Mathf.Ceil(Screen.width * factor);
        size.y = Mathf.Ceil(Screen.height * factor);

        return size;
    }

    /// <summary>
    /// Spawns the model for one slot of the editable team. In the creation callback, the model
    /// joins modelList, is anchored to the bottom side once through UIAnchor, and gets a
    /// GroupModelUse carrying its slot number and ShowCardInfoPage, so tapping it can open that
    /// slot's card. OnContingentFetter is raised right after the request, even for a card without a
    /// model name.
    /// </summary>
    public void GroupmodelLoad(CardInfo cardInfo, Card cardData, int number)
    {
        if (string.IsNullOrEmpty(cardInfo.Appearance.ModelName) == false)
        {
            AnimationHandler.AnimeID[] testAnimeIDs = { AnimationHandler.AnimeID.WAIT,
                                                        AnimationHandler.AnimeID.ATTACK_01,
                                                        AnimationHandler.AnimeID.ATTACK_02,
                                                        AnimationHandler.AnimeID.ATTACK_03,
                                                        AnimationHandler.AnimeID.ATTACK_04,
                                                        AnimationHandler.AnimeID.ATTACK_05 };
            UICharacter.Create(cardInfo.ID, testAnimeIDs, delegate (UICharacter uiCharacter) { 

                modelList.Add(model = uiCharacter.gameObject);


                UIAnchor uiAchor = model.AddComponent<UIAnchor>();
                uiAchor.side = UIAnchor.Side.Bottom;
                uiAchor.runOnlyOnce = true;

                GroupModelUse uiModelUse = model.AddComponent<GroupModelUse>();
                uiModelUse.CardNumber = number;
                uiModelUse.OnShowInfoPage = ShowCardInfoPage;
                model.transform.parent = AllModel.transform;
                model.transform.position = new Vector3(0, 0, 0);
                model.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                if (cardInfo.ID == 199300) RimLightSetting.ChangeColor(model, Color.gray);
            });
        }
        if (OnContingentFetter != null) OnContingentFetter();
    }

    /// <summary>
    /// One frame later, places each non-null model among the first three entries at its slot
    /// position. It copies that model and CardsData[n] into the slot records that the edit code
    /// rebuilds the lists from. Null entries leave their slot record untouched.
    /// </summary>
    private void ModelPostion()
    {
        CDaemon.CallAfterFrames(1, () =>
        {
            for (int n = 0; n < modelList.Count; n++)
            {
                if (n == 0 && modelList[0])
                {
                    modelList[n].transform.localPosition = model1;
                    modelList_0 = modelList[n];
                    cardData_0 = CardsData[n];

                }
                else if (n == 1 && modelList[1])
                {
                    modelList[n].transform.localPosition = model2;
                    modelList_1 = modelList[n];
                    cardData_1 = CardsData[n];
                }
                else if (n == 2 && modelList[2])
                {
                    modelList[n].transform.localPosition = model3;
                    modelList_2 = modelList[n];
                    cardData_2 = CardsData[n];
                }
            }
        });  
    }


    /// <summary>
    /// Slot records: the model and the card standing in slots 0, 1 and 2. Edits update these first,
    /// and the delayed rebuilds copy them back into modelList and CardsData in slot order.
    /// </summary>
    GameObject modelList_0;
    GameObject modelList_1;
    GameObject modelList_2;
    Card cardData_0 = null;
    Card cardData_1 = null;
    Card cardData_2 = null;

    /// <summary>
    /// Reads and writes the group id in Pvp.MoneyGroupId, the same id that GroupCards and the
    /// three-argument ChangeGroupModel use.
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
    /// Cards of the editable team by slot, with null for empty slots. GroupCards creates it with
    /// exactly three entries, and ShowCardInfoPage reads it.
    /// </summary>
    public List<Card> CardsData;


    //换卡片
    public void ChangeGroupModel(CardInfo cardInfo, int number, Card cardData, int groupId)
    {
        // Puts cardData into slot number (0 to 2) of group groupId, and does nothing when that
        // slot already holds the card's ID. If the card sits in another slot, it is moved there or
        // swapped; otherwise any model in the slot is replaced by a new one. Group IDs, CardsData,
        // name labels and TeamCards are updated, and two frames later modelList and CardsData are
        // rebuilt from the slot records.
        if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[groupId][number]) return;

        // Looks for the card in the group's slots. After the early return above, a match here is
        // normally at an index other than number.
        for (int i = 0; i < CardsData.Count; i++)
        {
            if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[groupId][i])
            {
                // When the target slot is empty, the card's old slot i is cleared: its model is
                // destroyed, its ID emptied, its label hidden, and its team card and slot record
                // nulled. The loop then goes on, so the card is created afresh in slot number by
                // the code below.
                if (modelList[number] == null)
                {
                    Destroy(modelList[i]);
                    modelList[i] = null;
                    GameApp.Instance.SelfData.CardGroupList[groupId][i] = string.Empty;
                    NameList[i].SetActive(false);
                    contingentPage.TeamCards[i] = null;
                    if (i == 0) { modelList_0 = null; cardData_0 = null; }
                    else if (i == 1) { modelList_1 = null; cardData_1 = null; }
                    else if (i == 2) { modelList_2 = null; cardData_2 = null; }
                }
                else
                {
                    // When the target slot is occupied, the two slots swap. changeID is a field,
                    // and the callbacks read it when they run one frame later, not when they are
                    // queued.
                    if (i != number && modelList[i] != null && modelList[number] != null) changeID = i;
                    // The first callback moves the model of slot changeID to slot number's
                    // position and records it there. It rebinds label changeID to the card and
                    // model of slot number, which the second callback moves into changeID's
                    // position, so each label stays at its slot and describes the model standing
                    // over it.
                    CDaemon.CallAfterFrames(1, () =>
                    {
                        if (number == 0)
                        {
                            if (modelList[0] != null)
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
                            if (modelList[1] != null)
                            {
                                modelList[changeID].transform.localPosition = model2;
                                modelList_1 = modelList[changeID];

                                NameList[changeID].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[number]);
                                NameList[changeID].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                                cardData_1 = CardsData[changeID];
                            }
                        }
                        else if (number == 2)
                        {
                            if (modelList[2] != null)
                            {
                                modelList[changeID].transform.localPosition = model3;
                                modelList_2 = modelList[changeID];

                                NameList[changeID].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[number]);
                                NameList[changeID].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                                cardData_2 = CardsData[changeID];
                            }
                        }
                    });

                    // The second callback does the mirror move. Example: number 0 with the card
                    // found in slot 2. modelList[2] goes to model1 and becomes modelList_0 with
                    // CardsData[2]; modelList[0] goes to model3 and becomes modelList_2 with
                    // CardsData[0]. The group then holds cardData.ID in slot 0 and the old slot-0
                    // ID in slot 2.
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
                        else if (changeID == 2)
                        {
                            if (modelList[changeID] != null)
                            {
                                modelList[number].transform.localPosition = model3;
                                modelList_2 = modelList[number];

                                NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[changeID]);
                                NameList[number].GetComponent<SpinWithSwipe>().target = modelList[changeID].transform;
                                cardData_2 = CardsData[number];
                            }
                        }
                        // IDs and TeamCards are written after the moves and read CardsData before
                        // the rebuild below replaces it.
                        GameApp.Instance.SelfData.CardGroupList[groupId][i] = CardsData[number].ID;
                        GameApp.Instance.SelfData.CardGroupList[groupId][number] = cardData.ID;

                        contingentPage.TeamCards[i] = CardsData[number];
                        contingentPage.TeamCards[number] = cardData;

                        // Two frames later, modelList and CardsData are rebuilt from the slot
                        // records as exactly three entries in slot order.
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

                    // The swap path raises the change event and returns here, skipping the
                    // creation code.
                    if (OnContingentFetter != null) OnContingentFetter();

                    return;
                }
            }
        }

        // On the replace path, any model already in the slot is destroyed and nulled before a new
        // one is requested.
        if (string.IsNullOrEmpty(cardInfo.Appearance.ModelName) == false)
        {
            if (modelList[number] != null)
            {
                Destroy(modelList[number]);
                modelList[number] = null;
            }
            AnimationHandler.AnimeID[] testAnimeIDs = { AnimationHandler.AnimeID.WAIT,
                                                        AnimationHandler.AnimeID.ATTACK_01,
                                                        AnimationHandler.AnimeID.ATTACK_02,
                                                        AnimationHandler.AnimeID.ATTACK_03,
                                                        AnimationHandler.AnimeID.ATTACK_04,
                                                        AnimationHandler.AnimeID.ATTACK_05 };
            UICharacter.Create(cardInfo.ID, testAnimeIDs, delegate (UICharacter uiCharacter)
            {
                // modelList[number] is written by index, so the list must already hold an entry
                // for that slot, as the three-entry load in GroupCards provides.
                modelList[number] = model = uiCharacter.gameObject;

                UIAnchor uiAchor = model.AddComponent<UIAnchor>();
                uiAchor.side = UIAnchor.Side.Bottom;
                uiAchor.runOnlyOnce = true;

                GroupModelUse uiModelUse = model.AddComponent<GroupModelUse>();
                uiModelUse.CardNumber = number;
                uiModelUse.OnShowInfoPage = ShowCardInfoPage;
                model.transform.parent = AllModel.transform;
                model.transform.position = new Vector3(0, 0, 0);
                model.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

                if (cardInfo.ID == 199300) RimLightSetting.ChangeColor(model, Color.gray);

                if (number == 0) modelList_0 = model;
                else if (number == 1) modelList_1 = model;
                else if (number == 2) modelList_2 = model;
            });
        }

        // modelList[number] stays empty until creation finishes, when the callback records the new
        // model; the two-frame rebuild below uses these records.
        if (number == 0)
        {
            modelList_0 = modelList[number];
            cardData_0 = cardData;
        }
        if (number == 1)
        {
            modelList_1 = modelList[number];
            cardData_1 = cardData;
        }
        if (number == 2)
        {
            modelList_2 = modelList[number];
            cardData_2 = cardData;
        }

        // The group ID, CardsData and the slot's label are updated at once. GroupChangeNames shows
        // the label only if modelList[number] is set at that moment, and hides it otherwise.
        GameApp.Instance.SelfData.CardGroupList[groupId][number] = cardData.ID;
        CardsData[number] = cardData;
        GroupChangeNames(cardData, number);

        // One frame later, the slot's model is moved to its position. For slot 2, the entry at
        // index 1 is moved instead when index 2 is empty.
        CDaemon.CallAfterFrames(1, () =>
        {
            if (number == 0)
            {
                modelList[0].transform.localPosition = model1;
            }
            else if (number == 1)
            {
                modelList[1].transform.localPosition = model2;
            }
            else if (number == 2)
            {
                if (modelList[2] != null) modelList[2].transform.localPosition = model3;
                else modelList[1].transform.localPosition = model3;
            }
        });

        // This is the same rebuild as on the swap path, so modelList again holds three
        // slot-ordered entries.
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
        // Listeners of OnContingentFetter are told that the team changed.
        if (OnContingentFetter != null) OnContingentFetter();
    }

    /// <summary>
    /// This overload runs the same move, swap and replace steps on the group in Pvp.MoneyGroupId.
    /// It does not touch contingentPage.TeamCards or the cleared slot's record, and its swap path
    /// returns without raising OnContingentFetter. On the replace path, the slot record takes the
    /// field model, which holds whichever model a creation callback stored last.
    /// </summary>
    public void ChangeGroupModel(CardInfo cardInfo, int number, Card cardData)
    {
        if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][number]) return;

        for (int i = 0; i < CardsData.Count; i++)
        {
            if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][i])
            {
                if (modelList[number] == null)
                {
                    Destroy(modelList[i]);
                    modelList[i] = null;
                    GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][i] = string.Empty;
                    NameList[i].SetActive(false);
                }
                else
                {
                    if (i != number && modelList[i] != null && modelList[number] != null) changeID = i;
                    CDaemon.CallAfterFrames(1, () =>
                    {
                        if (number == 0)
                        {
                            if (modelList[0] != null)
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
                            if (modelList[1] != null)
                            {
                                modelList[changeID].transform.localPosition = model2;
                                modelList_1 = modelList[changeID];
                                NameList[changeID].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[number]);
                                NameList[changeID].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                                cardData_1 = CardsData[changeID];
                            }
                        }
                        else if (number == 2)
                        {
                            if (modelList[2] != null)
                            {
                                modelList[changeID].transform.localPosition = model3;
                                modelList_2 = modelList[changeID];
                                NameList[changeID].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[number]);
                                NameList[changeID].GetComponent<SpinWithSwipe>().target = modelList[number].transform;
                                cardData_2 = CardsData[changeID];
                            }
                        }
                    });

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
                        else if (changeID == 2)
                        {
                            if (modelList[changeID] != null)
                            {
                                modelList[number].transform.localPosition = model3;
                                modelList_2 = modelList[number];
                                NameList[number].GetComponent<GroupPCName>().ShowPCNameInfo(CardsData[changeID]);
                                NameList[number].GetComponent<SpinWithSwipe>().target = modelList[changeID].transform;
                                cardData_2 = CardsData[number];
                            }
                        }
                        GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][i] = CardsData[number].ID;
                        GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][number] = cardData.ID;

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
                    return;
                }
            }
        }

        if (string.IsNullOrEmpty(cardInfo.Appearance.ModelName) == false)
        {
            if (modelList[number] != null)
            {
                Destroy(modelList[number]);
                modelList[number] = null;
            }
            AnimationHandler.AnimeID[] testAnimeIDs = { AnimationHandler.AnimeID.WAIT,
                                                        AnimationHandler.AnimeID.ATTACK_01,
                                                        AnimationHandler.AnimeID.ATTACK_02,
                                                        AnimationHandler.AnimeID.ATTACK_03,
                                                        AnimationHandler.AnimeID.ATTACK_04,
                                                        AnimationHandler.AnimeID.ATTACK_05 };
            UICharacter.Create(cardInfo.ID, testAnimeIDs, delegate (UICharacter uiCharacter)
            {
                modelList[number] = model = uiCharacter.gameObject;

                UIAnchor uiAchor = model.AddComponent<UIAnchor>();
                uiAchor.side = UIAnchor.Side.Bottom;
                uiAchor.runOnlyOnce = true;

                GroupModelUse uiModelUse = model.AddComponent<GroupModelUse>();
                uiModelUse.CardNumber = number;
                uiModelUse.OnShowInfoPage = ShowCardInfoPage;
                model.transform.parent = AllModel.transform;
                model.transform.position = new Vector3(0, 0, 0);
                model.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

                if (cardInfo.ID == 199300) RimLightSetting.ChangeColor(model, Color.gray);
            });
        }

        if (number == 0)
        {
            modelList_0 = model;
            cardData_0 = cardData;
        }
        if (number == 1)
        {
            modelList_1 = model;
            cardData_1 = cardData;
        }
        if (number == 2)
        {
            modelList_2 = model;
            cardData_2 = cardData;
        }

        GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][number] = cardData.ID;
        CardsData[number] = cardData;
        GroupChangeNames(cardData, number);

        CDaemon.CallAfterFrames(1, () => 
        {
            if (number == 0)
            {
                modelList[0].transform.localPosition = model1;
            }
            else if (number == 1)
            {
                modelList[1].transform.localPosition = model2;
            }
            else if (number == 2)
            {
                if (modelList[2] != null) modelList[2].transform.localPosition = model3;
                else modelList[1].transform.localPosition = model3;
            }
        });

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
        if (OnContingentFetter != null) OnContingentFetter();
    }

    //新卡更換Group
    public void ChangeGroupCards(Card card, int number, bool IsExpedition = false)
    {
        //新手導覽Message
        CourseManager.Instance.NextStepForSendMessage();
        // Runs after CourseManager has been advanced. It makes sure the panel and AllModel exist
        // so a change works before any load, then hands the card to ChangeGroupModel with
        // Pvp.MoneyGroupId.
        PlayerData data = GameApp.Instance.SelfData;
        List<List<Card>> groupList = data.CardGroupDataList;
        if (panel == null)
        {
            panel = NGUITools.AddChild(this.gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0, 0, 0);
        }

        if (this.AllModel == null)
        {
            this.AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
            this.AllModel.transform.localPosition = new Vector3(0, -0.5f, 0);
        }

        if (!IsExpedition) ChangeGroupModel(card.Info, number, card, Pvp.MoneyGroupId);
        else ChangeGroupModel(card.Info, number, card, Pvp.MoneyGroupId);
    }

    //不動卡片隊伍(載入Main User隊伍)
    public void GroupCards(bool IsExpedition = false)
    {
        // Loads the editable team of Pvp.MoneyGroupId over exactly three slots. Each card goes to
        // CardsData and GroupmodelLoad, and each empty slot puts null into both CardsData and
        // modelList. Positions and slot records follow a frame later in ModelPostion, while stat
        // totals, the talk show and name labels are done now. No FadeIn is started for this view.
        LoadNumber_1 = 0;
        LoadNumber_2 = 0;
        LoadNumber_3 = 0;

        // CardsData is created here as a new list on every group load.
        CardsData = new List<Card>();

        if (panel == null)
        {
            panel = NGUITools.AddChild(this.gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0, 0, 0);
        }

        if (this.AllModel == null)
        {
            this.AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
            this.AllModel.transform.localPosition = new Vector3(0, -0.5f, 0);
        }

        this.AllModel.transform.rotation = new Quaternion(0, allmodel_y, 0, 1);

        // cards must hold at least three entries, because the loop indexes slots 0 to 2.
        cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId];

        for (int i = 0; i < 3; i++)
        {
            if (cards[i] != null)
            {
                CardsData.Add(cards[i]);
                GroupmodelLoad(cards[i].Info, cards[i], i);
            }
            else
            {
                CardsData.Add(null);
                modelList.Add(null);
            }
        }

        ModelPostion();
        foreach (Card card in cards)
        {
            if (card != null)
            {
                if (card.InfoID != 199300)
                {
                    cardHealth += card.HealthPoint;
                    cardAttack += card.AttackValue;
                    cardSkill += card.SKillPoint;
                    cardInt += card.IntPoint;
                }
                if (card == cards[0]) TalkShowSystem.Instance.PlayTalkShow(card.InfoID, TalkShow.Type.MainPage);
            }
        }
        // GroupLoadNames reads modelList as it stands when called, so a slot gets its label text
        // and click handling only if its model is already in the list.
        GroupLoadNames();
        for (int i = 0; i < modelList.Count; i++)
        {
            if (modelList[i] != null)
            {
                // This is the same shader swap as in Cards, with null slots skipped; the
                // duplicate-key rule for RenderShaders applies here too.
                foreach (var r in modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true))
                {
                    List<Shader> sdr = new List<Shader>();
                    foreach (var mtl in r.materials)
                    {
                        sdr.Add(mtl.shader);
                        if (mtl.shader.name == "Transparent/Cutout/Diffuse")
                        {
                            mtl.shader = Shader.Find("Custom/DiffuseAlpha");
                        }
                        else if (r.material.shader.name == "Toon/Lighted Bumped Outline")
                        {
                            mtl.shader = Shader.Find("Toon/Toon_Outline_Alpha");
                        }
                    }
                    RenderShaders.Add(r, sdr);
                    ModelShader = r;
                    ModelRenderer.Add(ModelShader);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes one slot's label after an edit. With a model in the slot, the label is shown with
    /// the card's info, its click is forwarded to the model's OnBtnClicked, and its SpinWithSwipe
    /// (added the first time) targets the model. With no model, the label is hidden. The three
    /// branches do the same for slots 0, 1 and 2, and any other number changes nothing.
    /// </summary>
    void GroupChangeNames(Card cards, int number)
    {
        if (number == 0)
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
            else NameList[number].SetActive(false);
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
            else NameList[number].SetActive(false);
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
            else NameList[number].SetActive(false);
        }
    }

    /// <summary>
    /// Click handler for the delete buttons of slots 1 and 2; the slot comes from the GroupPCName
    /// on the button's parent. The model is destroyed and the slot's team card, group ID and label
    /// are cleared. The group is Pvp.cardGroupId when the page second from the top of the
    /// PageManager stack prints as the PvpRankBattlePage clone, otherwise Pvp.MoneyGroupId. That
    /// lookup needs at least two pages on the stack.
    /// </summary>
    void DeleteCards()
    {
        GameObject src = UIButton.current.gameObject;
        int CardNumber = src.transform.parent.gameObject.GetComponent<GroupPCName>().Number;
        // The slot in modelList becomes null rather than being removed, so the other slots keep
        // their indices; CardsData is left unchanged.
        Destroy(modelList[CardNumber]);
        modelList[CardNumber] = null;
        contingentPage.TeamCards[CardNumber] = null;
        if ((Main.Instance.PageManager.spritePage[Main.Instance.PageManager.spritePage.Count - 2]).ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
            GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][CardNumber] = string.Empty;
        else GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][CardNumber] = string.Empty;
        NameList[CardNumber].SetActive(false);

        // Listeners hear first that the team changed, then that its power changed.
        if (OnContingentFetter != null) OnContingentFetter();
        if (OnContingentChangeCombat != null) OnContingentChangeCombat();//改變戰力

    }

    /// <summary>
    /// Callback handed to the delete buttons of the slot 1 and 2 labels. GroupLoadNames builds it
    /// anew for each label, and each one calls DeleteCards.
    /// </summary>
    EventDelegate.Callback DeleteModel;
    public delegate void ContingentFetters();
    /// <summary>
    /// Raised after team edits: group model loads, slot changes and deletes.
    /// </summary>
    public ContingentFetters OnContingentFetter;
    public delegate void ContingentInfoPage(Card card);
    /// <summary>
    /// Raised by ShowCardInfoPage with the card of the tapped slot.
    /// </summary>
    public ContingentInfoPage OnContingentInfo;
    public delegate void ContingentChangeCombat();
    public ContingentChangeCombat OnContingentChangeCombat;
    /// <summary>
    /// The slot that the moved card came from during a swap; ChangeGroupModel's delayed callbacks
    /// read it.
    /// </summary>
    int changeID;

    /// <summary>
    /// Builds one GroupPCName label per modelList entry, up to three, under teamtransform. Each is
    /// scaled 0.9 and placed at x 0, -230 and 230 for slots 0, 1 and 2, 180 units above the bottom
    /// edge of the virtual screen. Slot 0 hides its delete button, while slots 1 and 2 bind theirs
    /// to DeleteCards and collect them in DeleteBtns. Labels of empty slots exist but stay
    /// inactive, so GroupChangeNames can turn them on later.
    /// </summary>
    void GroupLoadNames()
    {
        DeleteBtns = new List<GameObject>();

        for (int j = 0; j < modelList.Count; j++)
        {
            if (j == 0)
            {
                GameObject NameLabel = Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                MainUIGeneral.AddCourseButton(NameLabel, "Model", "Name" + j);
                NameLabel.transform.parent = teamtransform;
                NameLabel.transform.localPosition = Vector3.zero;
                NameLabel.transform.localScale = Vector3.one;
                NameLabel.GetComponent<GroupPCName>().DeleteModel.SetActive(false);
                
                if (modelList[j] != null)
                {
                    NameLabel.GetComponent<GroupPCName>().ShowPCNameInfo(cards[j]);
                    NameLabel.SetActive(true);
                }
                else NameLabel.SetActive(false);

                NameLabel.transform.localScale = Vector3.one * 0.9f;
                // Example: GetGameeScreenSize().y = 540 puts the label at y = -270 + 180 = -90.
                NameLabel.transform.localPosition = new Vector3(0, -(GetGameeScreenSize().y / 2f) + 180f, 0f);
                NameList.Add(NameLabel);
             
            }
            else if (j == 1)
            {
                GameObject NameLabel = Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                MainUIGeneral.AddCourseButton(NameLabel, "Model", "Name" + j);
                NameLabel.transform.parent = teamtransform;
                NameLabel.transform.localPosition = Vector3.zero;
                NameLabel.transform.localScale = Vector3.one;
                DeleteModel = new EventDelegate.Callback(DeleteCards);
                NameLabel.GetComponent<GroupPCName>().Delete(1, DeleteModel);
                DeleteBtns.Add(NameLabel.GetComponent<GroupPCName>().DeleteModel);

                if (modelList[j] != null)
                {
                    NameLabel.GetComponent<GroupPCName>().ShowPCNameInfo(cards[j]);
                    NameLabel.SetActive(true);
                }
                else NameLabel.SetActive(false);

                NameLabel.transform.localScale = Vector3.one * 0.9f;
                NameLabel.transform.localPosition = new Vector3(-230f, -(GetGameeScreenSize().y / 2f) + 180f, 0f);
                NameList.Add(NameLabel);
            }
            else if (j == 2)
            {
                GameObject NameLabel = Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                MainUIGeneral.AddCourseButton(NameLabel, "Model", "Name" + j);
                NameLabel.transform.parent = teamtransform;
                NameLabel.transform.localPosition = Vector3.zero;
                NameLabel.transform.localScale = Vector3.one;
                DeleteModel = new EventDelegate.Callback(DeleteCards);
                NameLabel.GetComponent<GroupPCName>().Delete(2, DeleteModel);
                DeleteBtns.Add(NameLabel.GetComponent<GroupPCName>().DeleteModel);

                if (modelList[j] != null)
                {
                    NameLabel.GetComponent<GroupPCName>().ShowPCNameInfo(cards[j]);
                    NameLabel.SetActive(true);
                }
                else NameLabel.SetActive(false);

                NameLabel.transform.localScale = Vector3.one * 0.9f;
                NameLabel.transform.localPosition = new Vector3(230f, -(GetGameeScreenSize().y / 2f) + 180f, 0f);
                NameList.Add(NameLabel);
            }

            // Every label gets a 130 by 305 box collider centred 190 units up. Click forwarding
            // and swipe spinning are wired only when the slot has a model; otherwise
            // GroupChangeNames wires them when a card arrives.
            if (NameList[j] != null)
            {
                bcollider = NameList[j].AddComponent<BoxCollider>();
                bcollider.center = new Vector3(0, 190, 0);
                bcollider.size = new Vector3(130, 305f, 0f);
                if (modelList[j] != null)
                {
                    MainUIGeneral.AddUIButtonMessage(NameList[j], modelList[j], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    NameList[j].AddComponent<SpinWithSwipe>().target = modelList[j].transform;
                }
            }
        }
    }

    /// <summary>
    /// Performs the same display load as PvPCards, for the group in Pvp.MoneyGroupId. The panel is
    /// raised 45 units, the Combat label sits at y 190, and its sprite stays visible.
    /// </summary>
    public void Cards()
    {
        LoadNumber_1 = 0;
        LoadNumber_2 = 0;
        LoadNumber_3 = 0;

        if (panel == null)
        {
            panel = NGUITools.AddChild(this.gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0, 45f, 0);
        }

        if (this.AllModel == null)
        {
            this.AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
            this.AllModel.transform.localPosition = new Vector3(0, -0.5f, 0);
        }

        this.AllModel.transform.rotation = new Quaternion(0, allmodel_y, 0, 1);

        Basemap = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, Resources.Load("UILocal/Prefabs/Basemap") as GameObject);
        Basemap.name = "Basemap";
        Basemap.transform.localPosition = new Vector3(0f, -145f, 0f);


        cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId];
        foreach (Card card in cards)
        {
            if (card != null)
            {
                // Only non-null cards are loaded, so modelList holds no nulls here; the shader
                // loop below relies on that.
                modelLoad(card.Info, card.Star);
                if (card.InfoID != 199300)
                {
                    cardHealth += card.HealthPoint;
                    cardAttack += card.AttackValue;
                    cardSkill += card.SKillPoint;
                    cardInt += card.IntPoint;
                }
                if (card == cards[0]) TalkShowSystem.Instance.PlayTalkShow(card.InfoID, TalkShow.Type.MainPage);
            }
        }

        Combat = Instantiate(Resources.Load("UILocal/Prefabs/PCCombatLabel")) as GameObject;
        bcollider = Combat.AddComponent<BoxCollider>();
        bcollider.center = new Vector3(0, 0, 0);
        bcollider.size = new Vector3(15f, 2.5f, 0f);
        MainUIGeneral.AddUIButtonMessage(Combat, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(Combat);
        Combat.name = "Combat";
        UILabel Label = Combat.GetComponentInChildren<UILabel>();
        // Unlike the PvP text, there is no line break between the group number and the power.
        Label.text = CommonData.Instance.TranslatedString(5000113) + (Pvp.MoneyGroupId + 1) + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.MoneyGroupId)); //戰鬥力
        Combat.transform.parent = teamtransform;
        Combat.transform.localPosition = Vector3.zero;
        Combat.transform.localScale = new Vector3(1, 1, 1);
        Combat.transform.localPosition = new Vector3(0f, 190f, 0f);

        for (int i = 0; i < modelList.Count; i++)
        {
            foreach (var r in modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                List<Shader> sdr = new List<Shader>();
                foreach (var mtl in r.materials)
                {
                    sdr.Add(mtl.shader);
                    if (mtl.shader.name == "Transparent/Cutout/Diffuse")
                    {
                        mtl.shader = Shader.Find("Custom/DiffuseAlpha");
                    }
                    else if (r.material.shader.name == "Toon/Lighted Bumped Outline")
                    {
                        mtl.shader = Shader.Find("Toon/Toon_Outline_Alpha");
                    }
                }
                RenderShaders.Add(r, sdr);
                ModelShader = r;
                ModelRenderer.Add(ModelShader);
            }
        }

        LoadNames();
        StartCoroutine("FadeIn");
    }

    //PvP
    public void LoadPvpNames()
    {
        // Builds one outlined PCNameLabel per PvP model, coloured by the card's quality, with
        // level or name text as changeLv_Name selects. The third-slot branch maps index 1 to
        // pvpCards[2] when the second card is missing, and leaves the text unset when that card is
        // null. SetPvpNameListPos overwrites these positions if it runs afterwards.
        for (int i = 0; i < pvpList.Count; i++)
        {
            if (changeLv_Name)
            {
                GameObject NameLabel = Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;
                MainUIGeneral.AddCourseButton(NameLabel, "Model", "Name" + i);
                NameLabel.transform.parent = teamtransform;
                NameLabel.transform.localPosition = Vector3.zero;
                NameLabel.transform.localScale = new Vector3(1, 1, 1);
                UILabel Label = NameLabel.GetComponentInChildren<UILabel>();
                Label.effectStyle = UILabel.Effect.Outline;
                Label.effectColor = Color.black;
                // Colour is chosen by Info.Quality, which must be 0 to 5 to index these six
                // colours.
                Color[] colors = { new Color(1, 1, 1), new Color(0, 230 / 255f, 0), new Color(0, 150 / 255f, 255 / 255f), new Color(255 / 255f, 110 / 255f, 255 / 255f), new Color(250 / 255f, 255 / 255f, 0), new Color(255 / 255f, 180 / 255f, 0) };
                if (i == 0)
                {
                    if (Label != null)
                    {
                        Label.text = CommonData.Instance.TranslatedString(5000214) + pvpCards[i].Level;
                        Label.color = colors[pvpCards[i].Info.Quality];
                    }
                }
                else if (i == 1 && pvpCards[1] != null)
                {
                    if (Label != null)
                    {
                        Label.text = CommonData.Instance.TranslatedString(5000214) + pvpCards[i].Level;
                        Label.color = colors[pvpCards[i].Info.Quality];
                        Label.effectColor = Color.black;
                    }
                }
                else if (i == 2 || pvpCards[1] == null)
                {
                    // When the second card is missing, label 1 describes the third card. Example:
                    // pvpCards = [A, null, C] gives labels for A and C; at i = 1, j becomes 2.
                    int j;
                    if (i == 1) j = i + 1;
                    else j = i;
                    if (Label != null && pvpCards[j] != null)
                    {
                        Label.text = CommonData.Instance.TranslatedString(5000214) + pvpCards[j].Level;
                        Label.color = colors[pvpCards[j].Info.Quality];
                    }

                }
                pvpNameList.Add(NameLabel);
            }
            else if (!changeLv_Name)
            {
                GameObject NameLabel = Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;
                MainUIGeneral.AddCourseButton(NameLabel, "Model", "Name");
                NameLabel.transform.parent = teamtransform;
                NameLabel.transform.localPosition = Vector3.zero;
                NameLabel.transform.localScale = new Vector3(1, 1, 1);
                UILabel Label = NameLabel.GetComponentInChildren<UILabel>();
                Label.effectStyle = UILabel.Effect.Outline;
                Label.effectColor = Color.black;
                Color[] colors = { new Color(1, 1, 1), new Color(0, 230 / 255f, 0), new Color(0, 150 / 255f, 255 / 255f), new Color(255 / 255f, 110 / 255f, 255 / 255f), new Color(250 / 255f, 255 / 255f, 0), new Color(255 / 255f, 180 / 255f, 0) };
                if (i == 0)
                {
                    if (Label != null)
                    {
                        Label.text = pvpCards[i].Info.Name;
                        Label.color = colors[pvpCards[i].Info.Quality];
                    }
                }
                else if (i == 1 && pvpCards[1] != null)
                {
                    if (Label != null)
                    {
                        Label.text = pvpCards[i].Info.Name;
                        Label.color = colors[pvpCards[i].Info.Quality];
                        Label.effectColor = Color.black;
                    }
                }
                else if (i == 2 || pvpCards[1] == null)
                {
                    int j;
                    if (i == 1) j = i + 1;
                    else j = i;
                    if (Label != null && pvpCards[j] != null)
                    {
                        Label.text = pvpCards[j].Info.Name;
                        Label.color = colors[pvpCards[j].Info.Quality];
                    }
                }
                pvpNameList.Add(NameLabel);
            }

            if (i == 0)
            {
                if (pvpNameList[i] != null) pvpNameList[i].transform.localPosition = new Vector3(450f, -210f, 0f);
            }
            else if (i == 1 && pvpCards[1] != null)
            {
                if (pvpNameList[i] != null) pvpNameList[i].transform.localPosition = new Vector3(330f, -190f, 0f);
            }
            else if (i == 2 || pvpCards[1] == null)
            {
                if (pvpNameList[i] != null) pvpNameList[i].transform.localPosition = new Vector3(590f, -190f, 0f);
            }

            if (pvpNameList[i] != null)
            {
                bcollider = pvpNameList[i].AddComponent<BoxCollider>();
                bcollider.center = new Vector3(0, 190, 0);
                bcollider.size = new Vector3(130, 305f, 0f);
                // Clicking a label forwards OnBtnClicked to its model, and swiping over the label
                // spins that model.
                MainUIGeneral.AddUIButtonMessage(pvpNameList[i], pvpList[i], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                pvpNameList[i].AddComponent<SpinWithSwipe>().target = pvpList[i].transform;
            }
        }
    }

    /// <summary>
    /// Builds card labels for the display team view, one per model. Text, colour and index mapping
    /// match LoadPvpNames, but without null checks, so each index must map to a real card. Labels
    /// go to (0,-230), (-185,-190) and (185,-190), each 30 units below its rank bar.
    /// </summary>
    private void LoadNames()
    {
        for (int i = 0; i < modelList.Count; i++)
        {
            if (changeLv_Name)
            {
                GameObject NameLabel = Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;
                // The course button id includes the index only in level mode; in name mode every
                // label registers as Name.
                MainUIGeneral.AddCourseButton(NameLabel, "Model", "Name" + i);
                NameLabel.transform.parent = teamtransform;
                NameLabel.transform.localPosition = Vector3.zero;
                NameLabel.transform.localScale = new Vector3(1, 1, 1);
                UILabel Label = NameLabel.GetComponentInChildren<UILabel>();
                Label.effectStyle = UILabel.Effect.Outline;
                Label.effectColor = Color.black;
                Color[] colors = { new Color(1, 1, 1), new Color(0, 230 / 255f, 0), new Color(0, 150 / 255f, 255 / 255f), new Color(255 / 255f, 110 / 255f, 255 / 255f), new Color(250 / 255f, 255 / 255f, 0), new Color(255 / 255f, 180 / 255f, 0) };
                if (i == 0)
                {
                    Label.text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                    Label.color = colors[cards[i].Info.Quality];
                }
                else if (i == 1 && cards[1] != null)
                {
                    Label.text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                    Label.color = colors[cards[i].Info.Quality];
                    Label.effectColor = Color.black;
                }
                else if (i == 2 || cards[1] == null)
                {
                    int j;
                    if (i == 1) j = i + 1;
                    else j = i;
                    Label.text = CommonData.Instance.TranslatedString(5000214) + cards[j].Level;
                    Label.color = colors[cards[j].Info.Quality];
                }
                NameList.Add(NameLabel);
            }
            else if (!changeLv_Name)
            {
                GameObject NameLabel = Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject;
                MainUIGeneral.AddCourseButton(NameLabel, "Model", "Name");
                NameLabel.transform.parent = teamtransform;
                NameLabel.transform.localPosition = Vector3.zero;
                NameLabel.transform.localScale = new Vector3(1, 1, 1);
                UILabel Label = NameLabel.GetComponentInChildren<UILabel>();
                Label.effectStyle = UILabel.Effect.Outline;
                Label.effectColor = Color.black;
                Color[] colors = { new Color(1, 1, 1), new Color(0, 230 / 255f, 0), new Color(0, 150 / 255f, 255 / 255f), new Color(255 / 255f, 110 / 255f, 255 / 255f), new Color(250 / 255f, 255 / 255f, 0), new Color(255 / 255f, 180 / 255f, 0) };
                if (i == 0)
                {
                    Label.text = cards[i].Info.Name;
                    Label.color = colors[cards[i].Info.Quality];
                }
                else if (i == 1 && cards[1] != null)
                {
                    Label.text = cards[i].Info.Name;
                    Label.color = colors[cards[i].Info.Quality];
                    Label.effectColor = Color.black;
                }
                else if (i == 2 || cards[1] == null)
                {
                    int j;
                    if (i == 1) j = i + 1;
                    else j = i;
                    Label.text = cards[j].Info.Name;
                    Label.color = colors[cards[j].Info.Quality];
                }
                NameList.Add(NameLabel);
            }

            if (i == 0)
            {
                if (NameList[i] != null) NameList[i].transform.localPosition = new Vector3(0f, -230f, 0f);
            }
            else if (i == 1 && cards[1] != null)
            {
                if (NameList[i] != null) NameList[i].transform.localPosition = new Vector3(-185f, -190f, 0f);
            }
            else if (i == 2 || cards[1] == null)
            {
                if (NameList[i] != null) NameList[i].transform.localPosition = new Vector3(185f, -190f, 0f);
            }

            // The collider, click forwarding and swipe target are set as in GroupLoadNames;
            // modelList[i] must be non-null, which holds after Cards and PvPCards.
            if (NameList[i] != null)
            {
                bcollider = NameList[i].AddComponent<BoxCollider>();
                bcollider.center = new Vector3(0, 190, 0);
                bcollider.size = new Vector3(130, 305f, 0f);
                MainUIGeneral.AddUIButtonMessage(NameList[i], modelList[i], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                NameList[i].AddComponent<SpinWithSwipe>().target = modelList[i].transform;
            }
        }
    }

    /// <summary>
    /// Rewrites the text of existing labels for the new mode and keeps their colours, using the
    /// same index-to-card mapping as when they were built. The level branch touches every label,
    /// while the name branch skips null entries.
    /// </summary>
    private void ChangeLVandName(bool change)
    {
        if (change)
        {
            for (int i = 0; i < NameList.Count; i++)
            {
                if (i == 0)
                {
                    NameList[i].GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                }
                else if (i == 1 && cards[1] != null)
                {
                    NameList[i].GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                }
                else if (i == 2 || cards[1] == null)
                {
                    int j;
                    if (i == 1) j = i + 1;
                    else j = i;
                    NameList[i].GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000214) + cards[j].Level;
                }
            }
        }

        if (!change)
        {
            for (int i = 0; i < NameList.Count; i++)
            {
                if (NameList[i] != null)
                {
                    if (i == 0)
                    {
                        NameList[i].GetComponentInChildren<UILabel>().text = cards[i].Info.Name;
                    }
                    else if (i == 1 && cards[1] != null)
                    {
                        NameList[i].GetComponentInChildren<UILabel>().text = cards[i].Info.Name;
                    }
                    else if (i == 2 || cards[1] == null)
                    {
                        int j;
                        if (i == 1) j = i + 1;
                        else j = i;
                        NameList[i].GetComponentInChildren<UILabel>().text = cards[j].Info.Name;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reached through UIButtonMessage from the Combat label, and any other source is ignored. It
    /// flips changeLv_Name and relabels to match.
    /// </summary>
    void OnBtnClicked(GameObject src)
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
    /// Spins AllModel and fades the models in. The length is the curve's last key time, or 1 second
    /// for an empty curve. Each frame, the curve value at timer/duration lerps the angles from
    /// (0,180,0) to (0,targetAngle,0) and sets each material's _Alpha between 0.2 and 1. After 0.6
    /// seconds, _Alpha is held at 1 and the original shaders are put back on every frame.
    /// </summary>
    private IEnumerator FadeIn()
    {
        float duration = curve.length > 0 ? curve.keys[curve.length - 1].time : 1f;
        Vector3 orgAngles = new Vector3(0, 180f, 0);
        float timer = 0f;
        while (timer <= duration)
        {
            // Example: with targetAngle 360 and a curve value of 0.5, AllModel stands at 270
            // degrees and _Alpha is 0.6.
            float factor = curve.Evaluate(timer / duration);
            AllModel.transform.localEulerAngles = Vector3.Lerp(orgAngles, new Vector3(0, targetAngle, 0), factor);

            for(int i=0; i<ModelRenderer.Count; i++)
            {
                for(int j=0; j<ModelRenderer[i].materials.Length; j++)
                {
                    if(timer >0.6f)
                    {
                        ModelRenderer[i].materials[j].SetFloat("_Alpha", 1f);
                        // The restore indexes RenderShaders by material position, so each renderer
                        // must keep the material order it had when its shaders were recorded.
                        ModelRenderer[i].materials[j].shader = RenderShaders[ModelRenderer[i]][j];
                    }
                    else
                    {
                        ModelRenderer[i].materials[j].SetFloat("_Alpha", Mathf.Lerp(.2f, 1, factor));
                    }
                }
            }        
            yield return null;
            timer += Time.deltaTime;
        }
        // The snap to zero after the loop makes the spin end at rotation 0. With targetAngle a
        // multiple of 360, as PrevNext sets it, this matches the last lerped pose.
        AllModel.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Swings AllModel out to angle and back over half the curve length, or 0.5 seconds for an
    /// empty curve.
    /// </summary>
    public void Bounce(float angle)
    {
        StartCoroutine(_Bounce(angle));
    }

    private IEnumerator _Bounce(float angle)
    {
        float duration = curve.length > 0 ? curve.keys[curve.length - 1].time / 2f : 0.5f;
        float timer = 0f;
        while (AllModel && timer <= duration)
        {
            // PingPong over 2*timer/duration rises from 0 to 1 in the first half and falls back in
            // the second. Example: with duration 0.5, timer 0.125 gives factor 0.5, 0.25 gives 1
            // (the full angle), and 0.5 gives 0. Checking AllModel on each step stops the swing if
            // it has been destroyed.
            float factor = Mathf.PingPong(2 * timer / duration, 1f);
            AllModel.transform.localEulerAngles = new Vector3(0f, factor * angle, 0f);
            yield return null;
            timer += Time.deltaTime;
        }
        if (AllModel) AllModel.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// GroupModelUse calls this with its slot number. CardsData[number] is null for an empty slot
    /// and is passed on as it is.
    /// </summary>
    private void ShowCardInfoPage(int number)
    {
        if (OnContingentInfo != null) OnContingentInfo(CardsData[number]);
    }

    /// <summary>
    /// Destroys AllModel, which has no parent and takes its child models with it, along with the
    /// Basemap and the panel that holds the UI pieces. It then clears and drops the lists.
    /// </summary>
    void OnDestroy()
    {
        if (AllModel != null) Destroy(AllModel);
        modelList.Clear();
        ModelRenderer.Clear();
        RenderShaders.Clear();
        Destroy(Basemap);
        if (CardsData != null)
        {
            CardsData.Clear();
            CardsData = null;
        }
        NameList.Clear();
        RankList.Clear();
        Destroy(panel);
        if (DeleteBtns != null)
        {
            DeleteBtns.Clear();
            DeleteBtns = null;
        }
        modelList = null;
        ModelRenderer = null;
        RenderShaders = null;
        Basemap = null;
        NameList = null;
        RankList = null;
        panel = null;
    }

    /// <summary>
    /// Tears down a loaded line-up so another load can start. FadeIn is stopped by the name it was
    /// started with, every model is destroyed, and the spin angles are reset. Renderer and shader
    /// records are cleared so RenderShaders.Add cannot collide, and Basemap and panel are
    /// destroyed. Nulling panel makes the next load build a new ModelPanel; AllModel, CardsData and
    /// the slot records are kept.
    /// </summary>
    public void DestoryModel()
    {
        StopCoroutine("FadeIn");
        for (int i = 0; i < modelList.Count; i++)
        {
            Destroy(modelList[i]);
        }
        if (DeleteBtns != null)
        {
            DeleteBtns.Clear();
            DeleteBtns = null;
        }
        targetAngle = 0;
        allmodel_y = 0;
        modelList.Clear();
        ModelRenderer.Clear();
        RenderShaders.Clear();
        Destroy(Basemap);
        NameList.Clear();
        RankList.Clear();
        Destroy(panel);
        panel = null;
    }
}
