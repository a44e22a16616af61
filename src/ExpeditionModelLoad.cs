/*
 * Builds and manages the 3D character models shown for a team of up to three cards, together with
 * their rank bars, name labels and a combat label. Cards, PvPCards and GroupCards each create the
 * child panel and the AllModel root on first use, read a team list from
 * GameApp.Instance.SelfData.CardGroupDataList, and request each model through UICharacter.Create,
 * whose callback parents the model under AllModel and fills modelList. modelList, RankList,
 * NameList and CardsData are indexed by slot and are expected to stay aligned; labels and bars are
 * parented to teamtransform. ChangeGroupModel and DeleteCards edit one slot in both the scene and
 * CardGroupList, deferring positioning and list rebuilds with CDaemon.CallAfterFrames. FadeIn
 * swaps materials to alpha shaders, fades and spins the team in, then restores the recorded
 * shaders; OnDestroy and DestoryModel tear everything down.
 */
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExpeditionModelLoad : MonoBehaviour
{

    /// <summary>
    /// Invoked, when set, by ShowCardInfoPage with the card stored in CardsData for the clicked
    /// slot; GroupModelUse components on group models call ShowCardInfoPage through their
    /// OnShowInfoPage field.
    /// </summary>
    public ContingentInfoPage OnContingentInfo;

    /// <summary>
    /// Invoked, when set, after GroupmodelLoad, DeleteCards and most ChangeGroupModel paths so
    /// listeners can recompute values from the changed team; it is called synchronously, before any
    /// deferred repositioning has run.
    /// </summary>
    public ContingentFetters OnContingentFetter;

    /// <summary>
    /// Parent transform for rank bars, name labels and the Combat label; the loaders assign it to
    /// the panel's transform whenever they create the panel.
    /// </summary>
    public Transform teamtransform;
    /// <summary>
    /// 存放上阵3张卡牌
    /// </summary>
    public List<GameObject> DeleteBtns;
    public CardGroupPage cardGroupPage;
    /// <summary>
    /// Holds the team list taken from CardGroupDataList by reference, so writing cards[i] = null
    /// (as GroupCards does) changes the player's stored list as well.
    /// </summary>
    public List<Card> cards = new List<Card>();
    /// <summary>
    /// Read by the pvp layout and label methods with slot indices; a null at index 1 switches them
    /// to the two-model layout where list index 1 stands for slot 2.
    /// </summary>
    public List<Card> pvpCards = new List<Card>();
    /// <summary>
    /// One model per loaded card; in the group flow it also holds null placeholders for empty slots
    /// and is rebuilt from modelList_0..modelList_2 two frames after a change.
    /// </summary>
    public List<GameObject> modelList = new List<GameObject>();
    /// <summary>
    /// Filled only by LoadGhost's creation callback.
    /// </summary>
    public List<GameObject> ghostlList = new List<GameObject>();
    /// <summary>
    /// Parallel to modelList in the modelLoad flow; cards with ID 199300 get a null entry instead
    /// of a rank bar so that indices stay aligned.
    /// </summary>
    public List<GameObject> RankList = new List<GameObject>();
    public List<GameObject> pvpList = new List<GameObject>();
    public List<GameObject> pvpRankList = new List<GameObject>();
    public List<GameObject> NameList = new List<GameObject>();
    public List<GameObject> pvpNameList = new List<GameObject>();
    /// <summary>
    /// Every skinned renderer whose shaders were swapped; FadeIn walks this list to fade and
    /// restore them.
    /// </summary>
    public List<SkinnedMeshRenderer> ModelRenderer = new List<SkinnedMeshRenderer>();
    /// <summary>
    /// Original shader of each material of a renderer, kept in material order so FadeIn can restore
    /// material j from list entry j; Dictionary.Add throws if the same renderer is recorded twice,
    /// so lists must be cleared before a reload.
    /// </summary>
    public Dictionary<SkinnedMeshRenderer, List<Shader>> RenderShaders = new Dictionary<SkinnedMeshRenderer, List<Shader>>();
    /// <summary>
    /// Created by GroupCards with exactly three entries, one per slot and null for an empty slot;
    /// ChangeGroupModel and ShowCardInfoPage index it by slot number.
    /// </summary>
    public List<Card> CardsData = null;

    Card cardLv = null;
    /// <summary>
    /// True shows "level" text on the name labels, false shows card names; OnBtnClicked toggles it
    /// when the Combat label is clicked, and LoadNames/LoadPvpNames read it when building labels.
    /// </summary>
    private bool changeLv_Name = true;

    /// <summary>
    /// Reused for whichever collider was added last; it holds no lasting reference.
    /// </summary>
    private BoxCollider bcollider;

    /// <summary>
    /// Holds the most recently created model; creation callbacks write it, and ChangeGroupModel
    /// reads it right after calling UICharacter.Create to stage the slot.
    /// </summary>
    private GameObject model = null;
    private GameObject ghost = null;

    //各項數值
    private int cardHealth = 0;
    /// <summary>
    /// These stat totals are summed over every loaded card whose InfoID is not 199300, in Cards,
    /// PvPCards and GroupCards.
    /// </summary>
    private int cardAttack = 0;
    private int cardInt = 0;
    private int cardSkill = 0;

    /// <summary>
    /// Local positions under AllModel for slot 0 (centre, pulled forward by 0.3), slot 1 (left, x
    /// -0.35) and slot 2 (right, x 0.35), used by the group flow.
    /// </summary>
    private Vector3 model1 = new Vector3(0f, 0f, -0.3f);
    private Vector3 model2 = new Vector3(-0.35f, 0f, 0f);
    private Vector3 model3 = new Vector3(0.35f, 0f, 0f);

    /// <summary>
    /// 觀看陣型的label
    /// </summary>
    private GameObject GroupIndex = null;

    /// <summary>
    /// Label showing the translated group text plus the group power; its collider routes clicks to
    /// OnBtnClicked on this object, which toggles level/name text.
    /// </summary>
    public GameObject Combat;
    private int LoadNumber_1 = 0;
    private int LoadNumber_2 = 0;
    private int LoadNumber_3 = 0;

    private List<GameObject> teams;
    //放置人物的panel
    private GameObject panel;
    /// <summary>
    ///	底座
    /// </summary>
    private GameObject Basemap;
    /// <summary>
    /// 讀檔模型下面的部分
    /// </summary>
    private GameObject AllModel;

    /// <summary>
    /// 讀檔的角色的id
    /// </summary>
    private string ID;

    private bool changed = false;
    private BattleGroupSelectorMain battleGroupSelectorMain;
    /// <summary>
    /// Ends up referencing the last renderer processed by a shader-swap loop; each renderer is also
    /// appended to ModelRenderer.
    /// </summary>
    private SkinnedMeshRenderer ModelShader;

    /// <summary>
    /// 把模型往指定方向旋轉
    /// </summary>
    private float targetAngle = 0f;

    /// <summary>
    /// 控制模型的y軸
    /// </summary>
    private float allmodel_y = 0f;

    /// <summary>
    /// Taken from Main in Awake; the time of its last key sets FadeIn's duration, and half of that
    /// sets _Bounce's.
    /// </summary>
    private AnimationCurve curve;
    private UIPanel uipanel;
    private UISprite BasemapSprite;

    private Vector3 modelchild1 = new Vector3(0f, 0f, -0.3f);
    private Vector3 modelchild2 = new Vector3(0f, 0f, -0.3f);
    private Vector3 modelchild3 = new Vector3(0f, 0f, -0.3f);

    // 交换角色模型用
    private GameObject modelList_0;
    /// <summary>
    /// Staging slots: ChangeGroupModel and ModelPostion write the model and card for each slot
    /// here, and a deferred callback rebuilds modelList and CardsData from them in slot order 0, 1,
    /// 2.
    /// </summary>
    private GameObject modelList_1;
    private GameObject modelList_2;
    private Card cardData_0;
    private Card cardData_1;
    private Card cardData_2;
    /// <summary>
    /// Slot that trades places with the edited slot; assigned only when both slots hold models and
    /// differ, otherwise it keeps its previous value.
    /// </summary>
    private int changeID;

    /// <summary>
    /// Reads and writes Pvp.ExpeditionID directly, so setting it changes the group index used by
    /// the loaders and ChangeGroupModel.
    /// </summary>
    public int CurrentGroup { get { return Pvp.ExpeditionID; } set { Pvp.ExpeditionID = value; } }

    /// <summary>
    /// Both lookups use GameObject.Find by exact name, so objects named "Main" and
    /// "ExpeditionContingentPage(Clone)" must exist when this component wakes, or GetComponent is
    /// called on null and throws.
    /// </summary>
    private void Awake()
    {
        curve = GameObject.Find("Main").GetComponent<Main>().modelRotaion;
        // contingentPage.TeamCards is kept in step with slot changes made in GroupCards,
        // ChangeGroupModel and DeleteCards.
        contingentPage = GameObject.Find("ExpeditionContingentPage(Clone)").GetComponent<ExpeditionContingentPage>();
    }
    /// <summary>
    /// 角色行動
    /// </summary>
    /// <param name="pose"></param>
    public void LoadPose(List<string> pose)
    {
    }

    /// <summary>
    /// Does nothing for a card without a model name; otherwise the ghost is parented to AllModel at
    /// the world origin and turned 180 degrees about y.
    /// </summary>
    private void LoadGhost(CardInfo cardInfo)
    {
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            // The same six animation clips (wait plus five attacks) are requested for every model
            // this class creates.
            AnimationHandler.AnimeID[] clips = {
                    AnimationHandler.AnimeID.WAIT,
                    AnimationHandler.AnimeID.ATTACK_01,
                    AnimationHandler.AnimeID.ATTACK_02,
                    AnimationHandler.AnimeID.ATTACK_03,
                    AnimationHandler.AnimeID.ATTACK_04,
                    AnimationHandler.AnimeID.ATTACK_05,
                };

            // The delegate runs once the character is ready, so list contents depend on when
            // UICharacter.Create completes, not only on call order.
            UICharacter.Create(cardInfo.ID, clips, delegate (UICharacter uiCharacter)
            {
                ghostlList.Add(ghost = uiCharacter.gameObject);
                ghost.transform.parent = AllModel.transform;
                ghost.transform.position = new Vector3(0, 0, 0);
                ghost.transform.localEulerAngles = new Vector3(0f, 180f, 0);
            });
        }
    }
    /// <summary>
    /// Adds the model to both modelList and pvpList and places it with the caller's local position
    /// and Euler rotation; each card adds exactly one pvpRankList entry (a bar or null), keeping
    /// that list aligned with pvpList.
    /// </summary>
    public void modelLoadCharacter(CardInfo cardInfo, int star, Vector3 pos, Vector3 rotate)
    {
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            AnimationHandler.AnimeID[] clips = {
                    AnimationHandler.AnimeID.WAIT,
                    AnimationHandler.AnimeID.ATTACK_01,
                    AnimationHandler.AnimeID.ATTACK_02,
                    AnimationHandler.AnimeID.ATTACK_03,
                    AnimationHandler.AnimeID.ATTACK_04,
                    AnimationHandler.AnimeID.ATTACK_05,
                };

            UICharacter.Create(cardInfo.ID, clips, delegate (UICharacter uiCharacter)
            {
                modelList.Add(model = uiCharacter.gameObject);
                pvpList.Add(model = uiCharacter.gameObject);
                model.AddComponent<ModelUse>();
                model.transform.parent = AllModel.transform;
                model.transform.localPosition = pos;
                model.transform.localRotation = Quaternion.Euler(rotate);

                // Cards with ID 199300 get a grey rim light and, below, no rank bar.
                if (cardInfo.ID == 199300)
                {
                    RimLightSetting.ChangeColor(model, Color.gray);
                }

                if (cardInfo.ID != 199300)
                {
                    // The bar is named "pvpRank", parented to teamtransform at the origin, and
                    // shows the card's star count against 10.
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
                    // A null placeholder keeps pvpRankList indices matching pvpList.
                    GameObject NONE = null;
                    pvpRankList.Add(NONE);
                }
            });
        }
    }

    /// <summary>
    /// Chooses a bar position by list index: index 0 goes to (590,-90); index 1 goes to (450,-70)
    /// only while pvpCards[1] is present; otherwise index 1 or 2 goes to (330,-50). With
    /// pvpCards[1] null and two models, list index 1 therefore lands at (330,-50), the slot-2 spot.
    /// </summary>
    public void SetPvpRankPos()
    {
        for (int i = 0; i < pvpList.Count; i++)
        {
            // 3個角色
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
    /// Same slot choice as SetPvpRankPos, with each label placed 30 units below the matching rank
    /// bar (y -120, -100, -80).
    /// </summary>
    public void SetPvpNameListPos()
    {
        for (int i = 0; i < pvpList.Count; i++)
        {
            // 3個角色
            if (i == 0)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(590f, -120f, 0f);
                }
            }
            else if (i == 1 && pvpCards[1] != null)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(450f, -100f, 0f);
                }
            }
            else if (i == 2 || pvpCards[1] == null)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(330f, -80f, 0f);
                }
            }
        }
    }
    /// <summary>
    /// Null placeholders for card 199300 are skipped, so only real bars change state.
    /// </summary>
    public void SetPvpRankStatus(bool enable)
    {
        for (int i = 0; i < pvpRankList.Count; i++)
        {
            if (pvpRankList[i] != null)
            {
                if (enable == true)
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
    /// Skips null entries, like SetPvpRankStatus.
    /// </summary>
    public void SetPvpNameListStatus(bool enable)
    {
        for (int i = 0; i < pvpNameList.Count; i++)
        {
            if (pvpNameList[i] != null)
            {
                if (enable == true)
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
    /// 單純讀檔檔
    /// </summary>
    public void modelLoad(CardInfo cardInfo, int star)
    {
        // Places each model at the world origin facing 180 degrees under AllModel; the loop below
        // then sets final local positions, and RankList gets one entry per created model.
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            AnimationHandler.AnimeID[] clips = {
                    AnimationHandler.AnimeID.WAIT,
                    AnimationHandler.AnimeID.ATTACK_01,
                    AnimationHandler.AnimeID.ATTACK_02,
                    AnimationHandler.AnimeID.ATTACK_03,
                    AnimationHandler.AnimeID.ATTACK_04,
                    AnimationHandler.AnimeID.ATTACK_05,
                };

            UICharacter.Create(cardInfo.ID, clips, delegate (UICharacter uiCharacter)
            {
                modelList.Add(model = uiCharacter.gameObject);
                model.AddComponent<ModelUse>();
                model.transform.parent = AllModel.transform;
                model.transform.position = new Vector3(0, 0, 0);
                model.transform.localEulerAngles = new Vector3(0f, 180f, 0);

                if (cardInfo.ID == 199300)
                {
                    RimLightSetting.ChangeColor(model, Color.gray);
                }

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
                    GameObject NONE = null;
                    RankList.Add(NONE);
                }
            });
        }
        // 3個角色
        for (int i = 0; i < modelList.Count; i++)
        {
            if (i == 0)
            {
                modelList[i].transform.localPosition = model1;
                if (RankList[i] != null)
                {
                    RankList[i].transform.localPosition = new Vector3(0f, -200f, 0f);
                }
            }
            else if (i == 1 && cards[1] != null)
            {
                modelList[i].transform.localPosition = new Vector3(-0.28f, 0f, 0f);
                if (RankList[i] != null)
                {
                    RankList[i].transform.localPosition = new Vector3(-185f, -160f, 0f);
                }
            }
            else if (i == 2 || cards[1] == null)
            {
                modelList[i].transform.localPosition = new Vector3(0.28f, 0f, 0f);
                if (RankList[i] != null)
                {
                    RankList[i].transform.localPosition = new Vector3(185f, -160f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// 平台讀取動畫
    /// </summary>
    public void PrevNext(int i)
    {
        // Prepares the spin played by FadeIn: allmodel_y is used by the loaders as the raw y
        // component of a new Quaternion(0, y, 0, 1), not as degrees, and targetAngle becomes i
        // full turns; for i = -1, FadeIn lerps the y angle from 180 to -360.
        allmodel_y = 180f;
        targetAngle = i * 360f;
    }

    /// <summary>
    /// 從一個物體上面取得模型
    /// </summary>
    /// <returns></returns>
    public GameObject getAllModel()
    {
        return AllModel;
    }

    /// <summary>
    ///	Pvp讀人
    /// </summary>
    public void PvPCards()
    {
        // Creates the panel and AllModel only on first use; later calls reuse them until
        // DestoryModel clears the panel.
        if (panel == null)
        {
            //指定model的父物件
            panel = NGUITools.AddChild(gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        if (AllModel == null)
        {
            // Instantiate without a parent places AllModel at the scene root, so it is not
            // destroyed with this object; OnDestroy removes it explicitly.
            AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
            AllModel.transform.localPosition = new Vector3(0, -0.5f, 0);
        }

        //讀Pvp模型
        AllModel.transform.rotation = new Quaternion(0, allmodel_y, 0, 1);

        // The base is added as a child of this object's parent at y -145; only the last created
        // one is kept in Basemap for later destruction.
        Basemap = NGUITools.AddChild(gameObject.transform.parent.gameObject, Resources.Load("UILocal/Prefabs/Basemap") as GameObject);
        Basemap.name = "Basemap";
        Basemap.transform.localPosition = new Vector3(0f, -145f, 0f);

        // The team comes from the group at Pvp.cardGroupId; null entries (empty slots) are
        // skipped, so modelList holds only loaded cards.
        cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId];

        foreach (var card in cards)
        {
            if (card != null)
            {
                modelLoad(card.Info, card.Star);
                if (card.InfoID != 199300)
                {
                    cardHealth += card.HealthPoint;
                    cardAttack += card.AttackValue;
                    cardSkill += card.SKillPoint;
                    cardInt += card.IntPoint;
                }
                // Reference comparison with cards[0]: the talk show plays only for the card in
                // slot 0, and not at all when slot 0 is empty.
                if (card == cards[0])
                {
                    //台詞		
                    TalkShowSystem.Instance.PlayTalkShow(card.InfoID, TalkShow.Type.MainPage, true, true, null);
                }
            }
        }

        // A 15 x 2.5 collider makes the combat label clickable; the double-click preventer stops
        // repeated toggles.
        Combat = Instantiate(Resources.Load("UILocal/Prefabs/PCCombatLabel")) as GameObject;
        bcollider = Combat.AddComponent<BoxCollider>();
        bcollider.center = new Vector3(0, 0, 0);
        bcollider.size = new Vector3(15, 2.5f, 0);
        MainUIGeneral.AddUIButtonMessage(Combat, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(Combat);
        Combat.name = "Combat";
        UILabel PCLabel = Combat.GetComponentInChildren<UILabel>();
        UISprite arrow = Combat.transform.FindChild("Sprite").GetComponent<UISprite>();
        arrow.enabled = false;

        // Group numbers are shown 1-based: with Pvp.ExpeditionID 0 the label reads the translated
        // text followed by 1, then a new line and the group power inserted through the translated
        // format string.
        PCLabel.text = CommonData.Instance.TranslatedString(5000113) + (Pvp.ExpeditionID + 1) + "\n" + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));//"陣型"+陣型Id		

        Combat.transform.parent = teamtransform;
        Combat.transform.localPosition = Vector3.zero;
        Combat.transform.localScale = new Vector3(1f, 1f, 1f);
        // This assignment overrides the zero position set two lines above.
        Combat.transform.localPosition = new Vector3(0, 170, 0);

        // Records each material's original shader, then swaps cutout materials to
        // "Custom/DiffuseAlpha" and, when the renderer's first material uses the toon outline
        // shader, the rest to the alpha outline shader. FadeIn drives the "_Alpha" value on these
        // materials and restores the recorded shaders afterwards.
        for (int i = 0; i < modelList.Count; i++)
        {
            foreach (SkinnedMeshRenderer skinMeshRender in modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                List<Shader> shaders = new List<Shader>();
                foreach (Material mat in skinMeshRender.materials)
                {
                    shaders.Add(mat.shader);
                    if (mat.shader.name == "Transparent/Cutout/Diffuse")
                    {
                        mat.shader = Shader.Find("Custom/DiffuseAlpha");
                    }
                    else if (skinMeshRender.material.shader.name == "Toon/Lighted Bumped Outline")
                    {
                        mat.shader = Shader.Find("Toon/Toon_Outline_Alpha");

                    }
                }
                RenderShaders.Add(skinMeshRender, shaders);
                ModelShader = skinMeshRender;
                ModelRenderer.Add(ModelShader);
            }
        }

        // Labels are built after the models so that modelList.Count decides how many labels exist.
        LoadNames();

        // Started by name so DestoryModel can stop it with StopCoroutine("FadeIn").
        StartCoroutine("FadeIn");
    }

    //螢幕大小
    public Vector2 GetGameeScreenSize()
    {
        // Converts the screen size into NGUI virtual units using the root's active height: with
        // activeHeight 720 on a 1920x1080 screen, scale is 720/1080, giving (1280, 720) after
        // rounding up.
        UIRoot root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float scale = (float)root.activeHeight / Screen.height;
        Vector2 size = new Vector2();
        size.x = Mathf.Ceil(Screen.width * scale);
        size.y = Mathf.Ceil(Screen.height * scale);
        return size;
    }

    /// <summary>
    /// 陣形讀人
    /// </summary>
    /// <param name="cardInfo"></param>
    public void GroupmodelLoad(CardInfo cardInfo, Card cardData, int number)
    {
        // Group models get a bottom-side UIAnchor that runs once, plus a GroupModelUse that knows
        // its slot and reports clicks through ShowCardInfoPage; final positions are set a frame
        // later by ModelPostion.
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            AnimationHandler.AnimeID[] clips = {
                    AnimationHandler.AnimeID.WAIT,
                    AnimationHandler.AnimeID.ATTACK_01,
                    AnimationHandler.AnimeID.ATTACK_02,
                    AnimationHandler.AnimeID.ATTACK_03,
                    AnimationHandler.AnimeID.ATTACK_04,
                    AnimationHandler.AnimeID.ATTACK_05,
                };

            UICharacter.Create(cardInfo.ID, clips, delegate (UICharacter uiCharacter)
            {
                modelList.Add(model = uiCharacter.gameObject);
                UIAnchor anchor = model.AddComponent<UIAnchor>();
                anchor.side = UIAnchor.Side.Bottom;
                anchor.runOnlyOnce = true;
                GroupModelUse modelUse = model.AddComponent<GroupModelUse>();
                modelUse.CardNumber = number;
                modelUse.OnShowInfoPage = ShowCardInfoPage;
                model.transform.parent = AllModel.transform;
                model.transform.position = new Vector3(0, 0, 0);
                model.transform.localEulerAngles = new Vector3(0f, 180f, 0);

                if (cardInfo.ID == 199300)
                {
                    RimLightSetting.ChangeColor(model, Color.gray);
                }
            });
        }

        if (OnContingentFetter != null)
        {
            OnContingentFetter();
        }
    }
    /// <summary>
    /// 依據Anchor來進行定位,
    /// 必須要UIanchor已建立，且在UIanchor建立完成後才進行下一個Frame的modelPostion
    /// </summary>
    void ModelPostion()
    {
        // Waits one frame so each model's UIAnchor has run before its local position is
        // overwritten with model1..model3; it also copies each slot's model and card into the
        // staging fields. The truth test on modelList entries is false for null or destroyed
        // models, so empty slots are skipped.
        CDaemon.CallAfterFrames(1, () =>
        {

            for (int i = 0; i < modelList.Count; i++)
            {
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
        });
    }

    /// <summary>
    /// Edits one slot of group groupId. If the picked card already sits in that slot nothing
    /// happens. If it sits in another slot and the target slot is empty, it is removed from its old
    /// slot and then created in the target; if both slots hold models they trade places; otherwise
    /// the target's model is replaced by a newly created one.
    /// </summary>
    public void ChangeGroupModel(CardInfo cardInfo, int number, Card cardData, int groupId)
    {
        //判斷如果點選的卡牌跟原先的相同，就不換
        if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[groupId][number])
        {
            Debug.Log("return ChangeGroupModel");
            return;
        }
        // Looks for the picked card elsewhere in the group by comparing IDs stored in
        // CardGroupList.
        for (int i = 0; i < CardsData.Count; i++)
        {
            if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[groupId][i])
            {
                //交換他兩之間的位置跟資料
                if (modelList[number] == null)
                {
                    Destroy(modelList[i]);
                    modelList[i] = null;
                    GameApp.Instance.SelfData.CardGroupList[groupId][i] = string.Empty;
                    NameList[i].SetActive(false);
                    contingentPage.TeamCards[i] = null;
                }
                else
                {

                    // modelList[number] is non-null in this branch, so changeID is set whenever
                    // slot i holds a model and differs from the target.
                    if (i != number)
                    {
                        if (modelList[i] != null && modelList[number] != null)
                        {
                            changeID = i;
                        }
                    }

                    // After one frame the model from slot changeID moves to the target slot's
                    // position and becomes that slot's staged model; the name label left at
                    // changeID is relabelled with the target's old card and set to spin the
                    // target's old model. Example: number 0, changeID 2 moves slot 2's model to
                    // model1.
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
                    // Mirror step: the target slot's old model moves to changeID's position and is
                    // staged there, and the two slots trade card IDs in CardGroupList and
                    // TeamCards.
                    CDaemon.CallAfterFrames(1, () =>
                    {

                        //位置交換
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

                        //更新卡組資料
                        GameApp.Instance.SelfData.CardGroupList[groupId][i] = CardsData[number].ID;
                        // Together with the line above, slot i receives the card formerly in the
                        // target slot and the target slot receives the picked card.
                        GameApp.Instance.SelfData.CardGroupList[groupId][number] = cardData.ID;
                        contingentPage.TeamCards[i] = CardsData[number];
                        contingentPage.TeamCards[number] = cardData;

                        // modelList and CardsData only reflect the swap after these two further
                        // frames; code reading them earlier still sees the old order.
                        CDaemon.CallAfterFrames(2, () =>
                        {
                            //更新人物&卡組資訊
                            modelList.Clear();
                            modelList.Add(modelList_0);
                            modelList.Add(modelList_1);
                            modelList.Add(modelList_2);
                            CardsData.Clear();
                            CardsData.Add(cardData_0);
                            CardsData.Add(cardData_1);
                            CardsData.Add(cardData_2);

                            Debug.Log("FF1 : " + CardsData[0]);
                            Debug.Log("FF2 : " + CardsData[1]);
                            Debug.Log("FF3 : " + CardsData[2]);
                            Debug.Log("FF4 : " + GameApp.Instance.SelfData.CardGroupList[groupId][0]);
                            Debug.Log("FF5 : " + GameApp.Instance.SelfData.CardGroupList[groupId][1]);
                            Debug.Log("FF6 : " + GameApp.Instance.SelfData.CardGroupList[groupId][2]);
                        });
                    });
                    //拿回覆歸功力數值	
                    if (OnContingentFetter != null)
                    {
                        // Fires immediately, before the deferred swap has moved anything.
                        OnContingentFetter();
                    }
                    return;
                }
            }
        }

        //原本上面的模型
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            // The previous model in the target slot is destroyed and the slot cleared before the
            // new one is requested.
            if (modelList[number] != null)
            {
                Destroy(modelList[number]);
                modelList[number] = null;
            }

            AnimationHandler.AnimeID[] clips = {
                    AnimationHandler.AnimeID.WAIT,
                    AnimationHandler.AnimeID.ATTACK_01,
                    AnimationHandler.AnimeID.ATTACK_02,
                    AnimationHandler.AnimeID.ATTACK_03,
                    AnimationHandler.AnimeID.ATTACK_04,
                    AnimationHandler.AnimeID.ATTACK_05,
                };

            // The callback writes directly into the target slot, so modelList must already have an
            // entry at that index.
            UICharacter.Create(cardInfo.ID, clips, delegate (UICharacter uiCharacter)
            {
                modelList[number] = model = uiCharacter.gameObject;
                UIAnchor anchor = model.AddComponent<UIAnchor>();
                anchor.side = UIAnchor.Side.Bottom;
                anchor.runOnlyOnce = true;
                GroupModelUse modelUse = model.AddComponent<GroupModelUse>();
                modelUse.CardNumber = number;
                modelUse.OnShowInfoPage = ShowCardInfoPage;
                model.transform.parent = AllModel.transform;
                model.transform.position = new Vector3(0, 0, 0);
                model.transform.localEulerAngles = new Vector3(0f, 180f, 0);

                if (cardInfo.ID == 199300)
                {
                    RimLightSetting.ChangeColor(model, Color.gray);
                }
            });
        }
        // Stages the current model and card for the target slot so the rebuild two frames later
        // keeps them.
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

        //更新卡組資訊
        GameApp.Instance.SelfData.CardGroupList[groupId][number] = cardData.ID;
        // CardsData and CardGroupList are updated immediately; the name label is refreshed right
        // after through GroupChangeNames.
        CardsData[number] = cardData;
        GroupChangeNames(cardData, number);

        //位置NAME

        CDaemon.CallAfterFrames(1, () =>
        {
            // Places the edited slot one frame later; for slot 2 with no model there, the model at
            // index 1 is moved to the right-hand position instead.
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
                if (modelList[2] != null)
                {
                    modelList[2].transform.localPosition = model3;
                }
                else
                {
                    modelList[1].transform.localPosition = model3;
                }
            }
        });

        //更新人物&卡組資訊
        CDaemon.CallAfterFrames(2, () =>
        {
            // Rebuilds both lists in slot order from the staging fields, so staging must be
            // current for every slot before these two frames pass.
            modelList.Clear();
            modelList.Add(modelList_0);
            modelList.Add(modelList_1);
            modelList.Add(modelList_2);
            CardsData.Clear();
            CardsData.Add(cardData_0);
            CardsData.Add(cardData_1);
            CardsData.Add(cardData_2);

            Debug.Log("GGG1 : " + CardsData[0]);
            Debug.Log("GGG2 : " + CardsData[1]);
            Debug.Log("GGG3 : " + CardsData[2]);
            Debug.Log("GGG4 : " + GameApp.Instance.SelfData.CardGroupList[groupId][0]);
            Debug.Log("GGG5 : " + GameApp.Instance.SelfData.CardGroupList[groupId][1]);
            Debug.Log("GGG6 : " + GameApp.Instance.SelfData.CardGroupList[groupId][2]);
        });
        //拿回覆歸功力數值	
        if (OnContingentFetter != null)
        {
            OnContingentFetter();
        }
        return;
    }

    /// <summary>
    /// Same flow as the four-argument overload, using Pvp.ExpeditionID as the group; this version
    /// leaves contingentPage.TeamCards untouched, and its swap path returns without invoking
    /// OnContingentFetter.
    /// </summary>
    public void ChangeGroupModel(CardInfo cardInfo, int number, Card cardData)
    {
        //判斷如果點選的卡牌跟原先的相同，就不換
        if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][number])
        {
            Debug.Log("return ChangeGroupModel");
            return;
        }
        for (int i = 0; i < CardsData.Count; i++)
        {
            if (cardData.ID == GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][i])
            {
                //交換他兩之間的位置跟資料
                if (modelList[number] == null)
                {
                    Destroy(modelList[i]);
                    modelList[i] = null;
                    GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][i] = string.Empty;
                    NameList[i].SetActive(false);
                }
                else
                {

                    if (i != number)
                    {
                        if (modelList[i] != null && modelList[number] != null)
                        {
                            changeID = i;
                        }
                    }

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
                        //位置交換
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

                        //更新卡組資料
                        GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][i] = CardsData[number].ID;
                        GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][number] = cardData.ID;

                        CDaemon.CallAfterFrames(2, () =>
                        {
                            //更新人物&卡組資訊
                            modelList.Clear();
                            modelList.Add(modelList_0);
                            modelList.Add(modelList_1);
                            modelList.Add(modelList_2);
                            CardsData.Clear();
                            CardsData.Add(cardData_0);
                            CardsData.Add(cardData_1);
                            CardsData.Add(cardData_2);

                            Debug.Log("FF1 : " + CardsData[0]);
                            Debug.Log("FF2 : " + CardsData[1]);
                            Debug.Log("FF3 : " + CardsData[2]);
                            Debug.Log("FF4 : " + GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][0]);
                            Debug.Log("FF5 : " + GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][1]);
                            Debug.Log("FF6 : " + GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][2]);
                        });
                    });
                    return;
                }
            }
        }

        //原本上面的模型
        if (!string.IsNullOrEmpty(cardInfo.Appearance.ModelName))
        {
            if (modelList[number] != null)
            {
                Destroy(modelList[number]);
                modelList[number] = null;
            }

            AnimationHandler.AnimeID[] clips = {
                    AnimationHandler.AnimeID.WAIT,
                    AnimationHandler.AnimeID.ATTACK_01,
                    AnimationHandler.AnimeID.ATTACK_02,
                    AnimationHandler.AnimeID.ATTACK_03,
                    AnimationHandler.AnimeID.ATTACK_04,
                    AnimationHandler.AnimeID.ATTACK_05,
                };

            UICharacter.Create(cardInfo.ID, clips, delegate (UICharacter uiCharacter)
            {
                modelList[number] = model = uiCharacter.gameObject;
                UIAnchor anchor = model.AddComponent<UIAnchor>();
                anchor.side = UIAnchor.Side.Bottom;
                anchor.runOnlyOnce = true;
                GroupModelUse modelUse = model.AddComponent<GroupModelUse>();
                modelUse.CardNumber = number;
                modelUse.OnShowInfoPage = ShowCardInfoPage;
                model.transform.parent = AllModel.transform;
                model.transform.position = new Vector3(0, 0, 0);
                model.transform.localEulerAngles = new Vector3(0f, 180f, 0);

                if (cardInfo.ID == 199300)
                {
                    RimLightSetting.ChangeColor(model, Color.gray);
                }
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

        //更新卡組資訊
        GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][number] = cardData.ID;
        CardsData[number] = cardData;
        GroupChangeNames(cardData, number);

        //位置NAME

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
                if (modelList[2] != null)
                {
                    modelList[2].transform.localPosition = model3;
                }
                else
                {
                    modelList[1].transform.localPosition = model3;
                }
            }
        });

        //更新人物&卡組資訊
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

            Debug.Log("GGG1 : " + CardsData[0]);
            Debug.Log("GGG2 : " + CardsData[1]);
            Debug.Log("GGG3 : " + CardsData[2]);
            Debug.Log("GGG4 : " + GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][0]);
            Debug.Log("GGG5 : " + GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][1]);
            Debug.Log("GGG6 : " + GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][2]);
        });
        //拿回覆歸功力數值	
        if (OnContingentFetter != null)
        {
            OnContingentFetter();
        }
        return;
    }

    /// <summary>
    /// Advances the course step, ensures the panel and AllModel exist, then hands the slot edit to
    /// the four-argument ChangeGroupModel with Pvp.ExpeditionID as the group.
    /// </summary>
    public void ChangeGroupCards(Game.Card card, int number, bool IsExpedition = false)
    {
        CourseManager.Instance.NextStepForSendMessage();

        PlayerData playerData = GameApp.Instance.SelfData;
        List<List<Card>> CardGroupDataList = playerData.CardGroupDataList;

        if (panel == null)
        {
            //指定model的父物件
            panel = NGUITools.AddChild(gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        if (AllModel == null)
        {
            AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
            AllModel.transform.localPosition = new Vector3(0, -0.5f, 0);
        }

        if (IsExpedition)
        {
            ChangeGroupModel(card.Info, number, card, Pvp.ExpeditionID);
        }
        else
        {
            ChangeGroupModel(card.Info, number, card, Pvp.ExpeditionID);
        }


    }

    /// <summary>
    /// Loads the group at Pvp.ExpeditionID into exactly three slots: clears wiped-out cards,
    /// requests models for filled slots, positions them after a frame, sums stats, builds name
    /// labels and swaps shaders. Unlike Cards it adds no Basemap or Combat label and does not start
    /// FadeIn.
    /// </summary>
    public void GroupCards(bool IsExpedition = false)
    {
        LoadNumber_1 = 0;
        LoadNumber_2 = 0;
        LoadNumber_3 = 0;
        Debug.Log("IsExpedition:" + IsExpedition);
        CardsData = new List<Card>();

        if (panel == null)
        {
            //指定model的父物件
            panel = NGUITools.AddChild(gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        if (AllModel == null)
        {
            AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
            AllModel.transform.localPosition = new Vector3(0, -0.5f, 0);
        }

        //讀Pvp模型
        AllModel.transform.rotation = new Quaternion(0, allmodel_y, 0, 1);

        if (IsExpedition)
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID];
        }
        else
        {
            cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID];
        }

        for (int i = 0; i < 3; i++)
        {
            // A card listed in the expedition states with State 0 or below is removed: its slot
            // becomes null in the shared team list, empty in CardGroupList and null in TeamCards.
            // A card with no entry in the states keeps its slot.
            if (cards[i] != null && PvpRankBattle.ExpeditionStates().ContainsKey(cards[i].ID))
            {
                if (PvpRankBattle.ExpeditionStates()[cards[i].ID].State <= 0)
                {
                    //全滅，刪除立牌
                    cards[i] = null;
                    GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][i] = string.Empty;
                    contingentPage.TeamCards[i] = null;
                }
            }
        }

        // CardsData always ends with three entries; empty slots add a null to modelList at once,
        // while filled slots add their model whenever its creation callback runs.
        for (int j = 0; j < 3; j++)
        {
            if (cards[j] != null)
            {
                CardsData.Add(cards[j]);
                GroupmodelLoad(cards[j].Info, cards[j], j);
            }
            else
            {
                CardsData.Add(null);
                modelList.Add(null);
            }
        }

        //依據找到的Anchor決定位置
        ModelPostion();


        Debug.Log("GG1 : " + CardsData[0]);
        Debug.Log("GG2 : " + CardsData[1]);
        Debug.Log("GG3 : " + CardsData[2]);

        // Stat sums skip card 199300, and the talk show plays only for the card in slot 0.
        foreach (var card in cards)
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
                if (card == cards[0])
                {
                    //台詞		
                    TalkShowSystem.Instance.PlayTalkShow(card.InfoID, TalkShow.Type.MainPage, true, true, null);
                }
            }
        }

        //載入人物&陣形數值
        GroupLoadNames();

        // Same shader swap as in Cards, but null slots are skipped.
        for (int i = 0; i < modelList.Count; i++)
        {
            if (modelList[i] != null)
            {
                foreach (SkinnedMeshRenderer skinMeshRender in modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true))
                {
                    List<Shader> shaders = new List<Shader>();
                    foreach (Material mat in skinMeshRender.materials)
                    {
                        shaders.Add(mat.shader);
                        if (mat.shader.name == "Transparent/Cutout/Diffuse")
                        {
                            mat.shader = Shader.Find("Custom/DiffuseAlpha");
                        }
                        else if (skinMeshRender.material.shader.name == "Toon/Lighted Bumped Outline")
                        {
                            mat.shader = Shader.Find("Toon/Toon_Outline_Alpha");

                        }
                    }
                    RenderShaders.Add(skinMeshRender, shaders);
                    ModelShader = skinMeshRender;
                    ModelRenderer.Add(ModelShader);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the label of one slot: shown with the card's info, click-routed to the slot's
    /// model and spinning it, when the slot has a model; hidden otherwise. The three branches are
    /// identical apart from the index, and numbers outside 0..2 do nothing.
    /// </summary>
    private void GroupChangeNames(Card cards, int number)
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

    /// <summary>
    /// 刪除上陣角色
    /// </summary>
    private EventDelegate.Callback DeleteModel;

    /// <summary>
    /// Invoked by DeleteCards, after OnContingentFetter, when set.
    /// </summary>
    public ContingentChangeCombat OnContingentChangeCombat;

    /// <summary>
    /// Assigned in Awake; its TeamCards array is updated by slot whenever this class clears or
    /// swaps a slot.
    /// </summary>
    public ExpeditionContingentPage contingentPage;

    /// <summary>
    /// Runs as a delete-button callback: UIButton.current is the NGUI button being handled, and its
    /// parent's GroupPCName.Number gives the slot. Only slots 1 and 2 receive this callback in
    /// GroupLoadNames.
    /// </summary>
    private void DeleteCards()
    {
        GameObject DelteLabel = UIButton.current.gameObject;
        int number = DelteLabel.transform.parent.gameObject.GetComponent<GroupPCName>().Number;
        Destroy(modelList[number]);
        modelList[number] = null;
        contingentPage.TeamCards[number] = null;
        // Picks which saved group to clear from the text of the second-to-last page in
        // PageManager.spritePage, so at least two pages must be open; otherwise Pvp.ExpeditionID
        // is used.
        if (Main.Instance.PageManager.spritePage[Main.Instance.PageManager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][number] = string.Empty;
        }
        else
        {
            GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][number] = string.Empty;
        }
        NameList[number].SetActive(false);

        //背景力量數值更新

        if (OnContingentFetter != null)
        {
            OnContingentFetter();
        }
        //陣形戰力數值更新
        if (OnContingentChangeCombat != null)
        {
            OnContingentChangeCombat();
        }
    }

    /// <summary>
    /// Creates one GroupPCName label per modelList entry (expected three) and hides labels of empty
    /// slots. Slot 0 has its delete button hidden; slots 1 and 2 get DeleteCards and their buttons
    /// go into DeleteBtns. NameList is assumed empty on entry, because labels are appended and then
    /// read back at index i.
    /// </summary>
    private void GroupLoadNames()
    {
        DeleteBtns = new List<GameObject>();
        // 3個角色
        for (int i = 0; i < modelList.Count; i++)
        {
            if (i == 0)
            {
                GameObject Name = Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                MainUIGeneral.AddCourseButton(Name, "Model", "Name" + i);
                Name.transform.parent = teamtransform;
                Name.transform.localPosition = Vector3.zero;
                Name.transform.localScale = Vector3.one;
                Name.GetComponent<GroupPCName>().DeleteModel.SetActive(false);
                if (modelList[i] != null)
                {
                    Name.GetComponent<GroupPCName>().ShowPCNameInfo(cards[i]);
                    Name.SetActive(true);
                }
                else
                {
                    Name.SetActive(false);
                }
                Name.transform.localScale = Vector3.one * 0.9f;
                // The label sits 180 units above the bottom edge: with a virtual height of 720, y
                // = -360 + 180 = -180. Slots 1 and 2 use x -230 and 230.
                Name.transform.localPosition = new Vector3(0, -(GetGameeScreenSize().y / 2) + 180, 0);
                NameList.Add(Name);
            }
            else if (i == 1)
            {
                GameObject Name = Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                MainUIGeneral.AddCourseButton(Name, "Model", "Name" + i);
                Name.transform.parent = teamtransform;
                Name.transform.localPosition = Vector3.zero;
                Name.transform.localScale = Vector3.one;
                DeleteModel = DeleteCards;
                Name.GetComponent<GroupPCName>().Delete(1, DeleteModel);
                DeleteBtns.Add(Name.GetComponent<GroupPCName>().DeleteModel);
                if (modelList[i] != null)
                {
                    Name.GetComponent<GroupPCName>().ShowPCNameInfo(cards[i]);
                    Name.SetActive(true);
                }
                else
                {
                    Name.SetActive(false);
                }
                Name.transform.localScale = Vector3.one * 0.9f;
                Name.transform.localPosition = new Vector3(-230, -(GetGameeScreenSize().y / 2) + 180, 0);
                NameList.Add(Name);
            }
            else if (i == 2)
            {
                GameObject Name = Instantiate(Resources.Load("UILocal/Prefabs/GroupPCName")) as GameObject;
                MainUIGeneral.AddCourseButton(Name, "Model", "Name" + i);
                Name.transform.parent = teamtransform;
                Name.transform.localPosition = Vector3.zero;
                Name.transform.localScale = Vector3.one;
                DeleteModel = DeleteCards;
                Name.GetComponent<GroupPCName>().Delete(2, DeleteModel);
                DeleteBtns.Add(Name.GetComponent<GroupPCName>().DeleteModel);
                if (modelList[i] != null)
                {
                    Name.GetComponent<GroupPCName>().ShowPCNameInfo(cards[i]);
                    Name.SetActive(true);
                }
                else
                {
                    Name.SetActive(false);
                }
                Name.transform.localScale = Vector3.one * 0.9f;
                Name.transform.localPosition = new Vector3(230, -(GetGameeScreenSize().y / 2) + 180, 0);
                NameList.Add(Name);
            }
            // The 130 x 305 collider, centred 190 above the label, makes the area over the label
            // clickable; clicks go to the model's OnBtnClicked and swipes turn the model.
            if (NameList[i] != null)
            {
                bcollider = NameList[i].AddComponent<BoxCollider>();
                bcollider.center = new Vector3(0, 190, 0);
                bcollider.size = new Vector3(130, 305, 0);
                if (modelList[i] != null)
                {
                    MainUIGeneral.AddUIButtonMessage(NameList[i], modelList[i], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                    NameList[i].AddComponent<SpinWithSwipe>().target = modelList[i].transform;
                }
            }
        }
    }

    /// <summary>
    /// 為ModelLoad讀人
    /// </summary>
    public void Cards()
    {
        LoadNumber_1 = 0;
        LoadNumber_2 = 0;
        LoadNumber_3 = 0;

        if (panel == null)
        {
            //指定model的父物件
            panel = NGUITools.AddChild(gameObject);
            panel.name = "ModelPanel";
            teamtransform = panel.transform;
            panel.transform.localPosition = new Vector3(0f, 45f, 0f);
        }

        if (AllModel == null)
        {
            AllModel = Instantiate(Resources.Load("UILocal/Prefabs/AllModel")) as GameObject;
            AllModel.transform.localPosition = new Vector3(0, -0.5f, 0);
        }

        //讀ModelLoad模型
        AllModel.transform.rotation = new Quaternion(0, allmodel_y, 0, 1);

        Basemap = NGUITools.AddChild(gameObject.transform.parent.gameObject, Resources.Load("UILocal/Prefabs/Basemap") as GameObject);
        Basemap.name = "Basemap";
        Basemap.transform.localPosition = new Vector3(0f, -145f, 0f);

        cards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID];
        foreach (var card in cards)
        {
            if (card != null)
            {
                modelLoad(card.Info, card.Star);
                if (card.InfoID != 199300)
                {
                    cardHealth += card.HealthPoint;
                    cardAttack += card.AttackValue;
                    cardSkill += card.SKillPoint;
                    cardInt += card.IntPoint;
                }
                if (card == cards[0])
                {
                    //台詞		
                    TalkShowSystem.Instance.PlayTalkShow(card.InfoID, TalkShow.Type.MainPage, true, true, null);
                }
            }
        }


        Combat = Instantiate(Resources.Load("UILocal/Prefabs/PCCombatLabel")) as GameObject;
        bcollider = Combat.AddComponent<BoxCollider>();
        bcollider.center = new Vector3(0, 0, 0);
        bcollider.size = new Vector3(15, 2.5f, 0);
        MainUIGeneral.AddUIButtonMessage(Combat, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(Combat);
        Combat.name = "Combat";
        UILabel PCLabel = Combat.GetComponentInChildren<UILabel>();

        // This version has no line break between the group number and the power text.
        PCLabel.text = CommonData.Instance.TranslatedString(5000113) + (Pvp.ExpeditionID + 1) + (string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID)));//"陣型"+陣型Id		

        Combat.transform.parent = teamtransform;
        Combat.transform.localPosition = Vector3.zero;
        Combat.transform.localScale = new Vector3(1f, 1f, 1f);
        Combat.transform.localPosition = new Vector3(0, 190, 0);

        for (int i = 0; i < modelList.Count; i++)
        {
            foreach (SkinnedMeshRenderer skinMeshRender in modelList[i].GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                List<Shader> shaders = new List<Shader>();
                foreach (Material mat in skinMeshRender.materials)
                {
                    shaders.Add(mat.shader);
                    if (mat.shader.name == "Transparent/Cutout/Diffuse")
                    {
                        mat.shader = Shader.Find("Custom/DiffuseAlpha");
                    }
                    else if (skinMeshRender.material.shader.name == "Toon/Lighted Bumped Outline")
                    {
                        mat.shader = Shader.Find("Toon/Toon_Outline_Alpha");

                    }
                }
                RenderShaders.Add(skinMeshRender, shaders);
                ModelShader = skinMeshRender;
                ModelRenderer.Add(ModelShader);
            }
        }

        LoadNames();
        StartCoroutine("FadeIn");
    }

    /// <summary>
    /// Builds one label per pvpList entry, showing the level text or the card name depending on
    /// changeLv_Name. Its branch selection matches SetPvpNameListPos, and it writes positions that
    /// a later SetPvpNameListPos call overrides.
    /// </summary>
    public void LoadPvpNames()
    {
        for (int i = 0; i < pvpList.Count; i++)
        {
            if (changeLv_Name)
            {
                GameObject Label = (Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject);
                MainUIGeneral.AddCourseButton(Label, "Model", "Name" + i);
                Label.transform.parent = teamtransform;
                Label.transform.localPosition = Vector3.zero;
                Label.transform.localScale = new Vector3(1, 1, 1);

                UILabel LabelName = Label.GetComponentInChildren<UILabel>();
                LabelName.effectStyle = UILabel.Effect.Outline;
                LabelName.effectColor = Color.black;

                // Indexed by Info.Quality, so qualities 0..5 are the valid range; any other value
                // throws IndexOutOfRangeException.
                Color[] QualityColor = new Color[]
				{
					new Color(1.0f, 1.0f, 1.0f), //White
					new Color(0.0f, 0.9019608f, 0.0f), //Green
					new Color(0.0f, 0.5882353f, 1f), //Blue
					new Color(1f, 0.4313726f, 1f), //Purple
					new Color(0.9803922f, 1f, 0.0f), //Yellow
					new Color(1f, 0.7058824f, 0.0f)	//Orange
				};

                if (i == 0)
                {
                    if (LabelName != null)
                    {
                        LabelName.text = CommonData.Instance.TranslatedString(5000214) + pvpCards[i].Level;
                        LabelName.color = QualityColor[pvpCards[i].Info.Quality];
                    }
                }
                else if (i == 1 && pvpCards[1] != null) // To make sure there's no index exception
                {
                    if (LabelName != null)
                    {
                        LabelName.text = CommonData.Instance.TranslatedString(5000214) + pvpCards[i].Level;
                        LabelName.color = QualityColor[pvpCards[i].Info.Quality];
                        LabelName.effectColor = Color.black;
                    }
                }
                else if (i == 2 || pvpCards[1] == null) // To make sure there's no index exception
                {
                    // When pvpCards[1] is null, list index 1 shows pvpCards[2]; the initial value
                    // 2 is overwritten in both branches.
                    int number = 2;
                    if (i == 1)
                    {
                        number = i + 1;
                    }
                    else
                    {
                        number = i;
                    }
                    if (LabelName != null && pvpCards[number] != null)
                    {
                        LabelName.text = CommonData.Instance.TranslatedString(5000214) + pvpCards[number].Level;
                        LabelName.color = QualityColor[pvpCards[number].Info.Quality];
                    }
                }
                pvpNameList.Add(Label);
            }
            else if (changeLv_Name == false)
            {
                GameObject Label = (Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject);
                MainUIGeneral.AddCourseButton(Label, "Model", "Name");
                Label.transform.parent = teamtransform;
                Label.transform.localPosition = Vector3.zero;
                Label.transform.localScale = new Vector3(1, 1, 1);

                UILabel LabelName = Label.GetComponentInChildren<UILabel>();
                LabelName.effectStyle = UILabel.Effect.Outline;
                LabelName.effectColor = Color.black;

                Color[] QualityColor = new Color[]
				{
					new Color(1.0f, 1.0f, 1.0f), //White
					new Color(0.0f, 0.9019608f, 0.0f), //Green
					new Color(0.0f, 0.5882353f, 1f), //Blue
					new Color(1f, 0.4313726f, 1f), //Purple
					new Color(0.9803922f, 1f, 0.0f), //Yellow
					new Color(1f, 0.7058824f, 0.0f)	//Orange
				};

                if (i == 0)
                {
                    if (LabelName != null)
                    {
                        LabelName.text = pvpCards[i].Info.Name;
                        LabelName.color = QualityColor[pvpCards[i].Info.Quality];
                    }
                }
                else if (i == 1 && pvpCards[1] != null) // To make sure there's no index exception
                {
                    if (LabelName != null)
                    {
                        LabelName.text = pvpCards[i].Info.Name;
                        LabelName.color = QualityColor[pvpCards[i].Info.Quality];
                        LabelName.effectColor = Color.black;
                    }
                }
                else if (i == 2 || pvpCards[1] == null) // To make sure there's no index exception
                {
                    int number = 2;
                    if (i == 1)
                    {
                        number = i + 1;
                    }
                    else
                    {
                        number = i;
                    }
                    if (LabelName != null && pvpCards[number] != null)
                    {
                        LabelName.text = pvpCards[number].Info.Name;
                        LabelName.color = QualityColor[pvpCards[number].Info.Quality];
                    }
                }
                pvpNameList.Add(Label);
            }
            if (i == 0)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(450f, -210f, 0f);
                }
            }
            else if (i == 1 && pvpCards[1] != null)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(330f, -190f, 0f);
                }
            }
            else if (i == 2 || pvpCards[1] == null)
            {
                if (pvpNameList[i] != null)
                {
                    pvpNameList[i].transform.localPosition = new Vector3(590f, -190f, 0f);
                }
            }
            // The click message and swipe target use pvpList[i], the model created at the same
            // list position.
            if (pvpNameList[i] != null)
            {
                bcollider = pvpNameList[i].AddComponent<BoxCollider>();
                bcollider.center = new Vector3(0, 190, 0);
                bcollider.size = new Vector3(130, 305, 0);
                MainUIGeneral.AddUIButtonMessage(pvpNameList[i], pvpList[i], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                pvpNameList[i].AddComponent<SpinWithSwipe>().target = pvpList[i].transform;
            }
        }
    }

    /// <summary>
    /// 載入名稱
    /// </summary>
    private void LoadNames()
    {
        // 3個角色
        for (int i = 0; i < modelList.Count; i++)
        {
            // With slot 1 empty, Cards/PvPCards skip that card, so list index 1 holds slot 2's
            // model; the third branch then reads cards[2] for index 1. Example: cards = [A, null,
            // C] gives two labels, index 0 showing A and index 1 showing C.
            if (changeLv_Name)
            {
                GameObject Label = (Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject);
                MainUIGeneral.AddCourseButton(Label, "Model", "Name" + i);
                Label.transform.parent = teamtransform;
                Label.transform.localPosition = Vector3.zero;
                Label.transform.localScale = new Vector3(1, 1, 1);

                UILabel LabelName = Label.GetComponentInChildren<UILabel>();
                LabelName.effectStyle = UILabel.Effect.Outline;
                LabelName.effectColor = Color.black;

                Color[] QualityColor = new Color[]
				{
					new Color(1.0f, 1.0f, 1.0f), //White
					new Color(0.0f, 0.9019608f, 0.0f), //Green
					new Color(0.0f, 0.5882353f, 1f), //Blue
					new Color(1f, 0.4313726f, 1f), //Purple
					new Color(0.9803922f, 1f, 0.0f), //Yellow
					new Color(1f, 0.7058824f, 0.0f)	//Orange
				};

                if (i == 0)
                {
                    LabelName.text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                    LabelName.color = QualityColor[cards[i].Info.Quality];
                }
                else if (i == 1 && cards[1] != null) // To make sure there's no index exception
                {
                    LabelName.text = CommonData.Instance.TranslatedString(5000214) + cards[i].Level;
                    LabelName.color = QualityColor[cards[i].Info.Quality];
                    LabelName.effectColor = Color.black;
                }
                else if (i == 2 || cards[1] == null) // To make sure there's no index exception
                {
                    // As in LoadPvpNames, number ends as 2 for index 1 and as i otherwise.
                    int number = 2;
                    if (i == 1)
                    {
                        number = i + 1;
                    }
                    else
                    {
                        number = i;
                    }
                    LabelName.text = CommonData.Instance.TranslatedString(5000214) + cards[number].Level;
                    LabelName.color = QualityColor[cards[number].Info.Quality];
                }
                NameList.Add(Label);
            }
            else if (changeLv_Name == false)
            {
                GameObject Label = (Instantiate(Resources.Load("UILocal/Prefabs/PCNameLabel")) as GameObject);
                MainUIGeneral.AddCourseButton(Label, "Model", "Name");
                Label.transform.parent = teamtransform;
                Label.transform.localPosition = Vector3.zero;
                Label.transform.localScale = new Vector3(1, 1, 1);

                UILabel LabelName = Label.GetComponentInChildren<UILabel>();
                LabelName.effectStyle = UILabel.Effect.Outline;
                LabelName.effectColor = Color.black;

                Color[] QualityColor = new Color[]
				{
					new Color(1.0f, 1.0f, 1.0f), //White
					new Color(0.0f, 0.9019608f, 0.0f), //Green
					new Color(0.0f, 0.5882353f, 1f), //Blue
					new Color(1f, 0.4313726f, 1f), //Purple
					new Color(0.9803922f, 1f, 0.0f), //Yellow
					new Color(1f, 0.7058824f, 0.0f)	//Orange
				};

                if (i == 0)
                {
                    LabelName.text = cards[i].Info.Name;
                    LabelName.color = QualityColor[cards[i].Info.Quality];
                }
                else if (i == 1 && cards[1] != null) // To make sure there's no index exception
                {
                    LabelName.text = cards[i].Info.Name;
                    LabelName.color = QualityColor[cards[i].Info.Quality];
                    LabelName.effectColor = Color.black;
                }
                else if (i == 2 || cards[1] == null) // To make sure there's no index exception
                {
                    int number = 2;
                    if (i == 1)
                    {
                        number = i + 1;
                    }
                    else
                    {
                        number = i;
                    }
                    LabelName.text = cards[number].Info.Name;
                    LabelName.color = QualityColor[cards[number].Info.Quality];
                }
                NameList.Add(Label);
            }
            // Positions mirror modelLoad's layout: centre (0,-230), left (-185,-190) only when
            // slot 1 exists, otherwise right (185,-190).
            if (i == 0)
            {
                if (NameList[i] != null)
                {
                    NameList[i].transform.localPosition = new Vector3(0f, -230f, 0f);
                }
            }
            else if (i == 1 && cards[1] != null)
            {
                if (NameList[i] != null)
                {
                    NameList[i].transform.localPosition = new Vector3(-185f, -190f, 0f);
                }
            }
            else if (i == 2 || cards[1] == null)
            {
                if (NameList[i] != null)
                {
                    NameList[i].transform.localPosition = new Vector3(185f, -190f, 0f);
                }
            }
            if (NameList[i] != null)
            {
                // Same tap area as the group labels; clicks go to the model at the same list index
                // and swipes turn it.
                bcollider = NameList[i].AddComponent<BoxCollider>();
                bcollider.center = new Vector3(0, 190, 0);
                bcollider.size = new Vector3(130, 305, 0);
                MainUIGeneral.AddUIButtonMessage(NameList[i], modelList[i], "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                NameList[i].AddComponent<SpinWithSwipe>().target = modelList[i].transform;
            }
        }
    }
    /// <summary>
    /// 跟隨陣形數值切換人物等級跟名稱
    /// </summary>
    /// <param name="change">true:LV/false:名字</param>
    private void ChangeLVandName(bool change)
    {
        // Only the label text changes; colours stay as set by LoadNames. The level branch uses the
        // same index-to-card mapping as LoadNames but, unlike the name branch, does not skip null
        // labels.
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
                    int number = 2;
                    if (i == 1)
                    {
                        number = i + 1;
                    }
                    else
                    {
                        number = i;
                    }
                    NameList[i].GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000214) + cards[number].Level;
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
                        int number = 2;
                        if (i == 1)
                        {
                            number = i + 1;
                        }
                        else
                        {
                            number = i;
                        }
                        NameList[i].GetComponentInChildren<UILabel>().text = cards[number].Info.Name;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 作戰隊戰力按按鈕後切換等級跟名稱
    /// </summary>
    /// <param name="src"></param>
    private void OnBtnClicked(GameObject src)
    {
        // Only clicks on the Combat label toggle changeLv_Name and relabel every name label
        // accordingly.
        if (src == Combat)
        {
            if (changeLv_Name)
            {
                changeLv_Name = false;
                ChangeLVandName(false);
            }
            else if (changeLv_Name == false)
            {
                changeLv_Name = true;
                ChangeLVandName(true);
            }
        }
    }

    /// <summary>
    /// Falls back to one second when the curve has no keys. Each frame, factor = curve(timer /
    /// duration) turns AllModel from 180 degrees toward targetAngle and fades materials from alpha
    /// 0.2 to 1. Once timer passes 0.6 seconds, whatever the duration, each material is set to
    /// alpha 1 and gets its recorded shader back.
    /// </summary>
    private IEnumerator FadeIn()
    {
        var duration = curve.length > 0 ? curve.keys[curve.length - 1].time : 1;
        var orgAngles = new Vector3(0.0f, 180f, 0.0f);

        float timer = 0;
        while (timer <= duration)
        {
            var factor = curve.Evaluate(timer / duration);
            AllModel.transform.localEulerAngles = Vector3.Lerp(orgAngles, new Vector3(0f, targetAngle, 0.0f), factor);

            for (int i = 0; i < ModelRenderer.Count; i++)
            {
                for (int j = 0; j < ModelRenderer[i].materials.Length; j++)
                {
                    if (timer > 0.6f)
                    {
                        ModelRenderer[i].materials[j].SetFloat("_Alpha", 1f);
                        // Uses the shader recorded at the same material index, so the material
                        // count must not change between the swap and this restore.
                        ModelRenderer[i].materials[j].shader = RenderShaders[ModelRenderer[i]][j];
                    }
                    else
                    {
                        ModelRenderer[i].materials[j].SetFloat("_Alpha", Mathf.Lerp(0.2f, 1f, factor));
                    }
                }
            }

            yield return null;
            timer += Time.deltaTime;
        }
        // AllModel ends at zero rotation, whatever targetAngle was.
        AllModel.transform.localEulerAngles = Vector3.zero;
    }

    public void Bounce(float angle)
    {
        StartCoroutine(_Bounce(angle));
    }

    /// <summary>
    /// Swings AllModel to angle and back within half the curve's length: with angle 20 and duration
    /// 0.5, PingPong(2t/0.5, 1) gives 10 degrees at t = 0.125, 20 at 0.25 and 10 again at 0.375.
    /// The loop stops early if AllModel is destroyed.
    /// </summary>
    private IEnumerator _Bounce(float angle)
    {
        var duration = curve.length > 0 ? curve.keys[curve.length - 1].time / 2 : 0.5f;

        float timer = 0;
        while (AllModel && timer <= duration)
        {
            var factor = Mathf.PingPong(2 * timer / duration, 1);
            AllModel.transform.localEulerAngles = new Vector3(0f, factor * angle, 0.0f);
            yield return null;
            timer += Time.deltaTime;
        }

        if (AllModel) AllModel.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// number is a slot index into CardsData, which must already exist (GroupCards creates it).
    /// </summary>
    private void ShowCardInfoPage(int number)
    {
        if (OnContingentInfo != null)
        {
            OnContingentInfo(CardsData[number]);
        }
    }

    /// <summary>
    /// Destroys the scene-root AllModel and the base, then clears and nulls the lists; labels, bars
    /// and the Combat label go with the panel because they are its children.
    /// </summary>
    private void OnDestroy()
    {
        if (AllModel != null)
            Destroy(AllModel);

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
    /// Stops the named FadeIn, destroys every model and the panel (with its labels, bars and Combat
    /// label) and resets the spin values. AllModel itself is kept, and setting panel to null makes
    /// the next loader create a new one.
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

    /// <summary>
    /// Signature of OnContingentChangeCombat, raised by DeleteCards.
    /// </summary>
    public delegate void ContingentChangeCombat();

    /// <summary>
    /// Signature of OnContingentFetter.
    /// </summary>
    public delegate void ContingentFetters();

    /// <summary>
    /// Signature of OnContingentInfo, which receives the card of the clicked slot.
    /// </summary>
    public delegate void ContingentInfoPage(Card card);
}
