/*
 * Drives a material-guide popup that shows one card in one of two ways: as a synthesis tree of the
 * fragment cards it is built from, or, when it has no synthesis recipe, as up to three buttons for
 * the levels where it drops. Clicking a tree slot or a breadcrumb icon moves along a breadcrumb of
 * up to six cards (LineMatCard with the LineMat1–LineMat6 icons), and LineMatIndex marks the
 * current step. SetCardData and SetDropSource both write the drawn card into that step. Combining
 * sends a server request, then mirrors the spend in the local card album and redraws. Choosing an
 * unlocked drop level writes the current level group and level into Main.Instance, pushes a
 * RaidsPage through the page manager set by SetPageManager, and destroys this popup.
 */
using UnityEngine;
using Game;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// MonoBehaviour on the popup root, so the Destroy(this.gameObject) calls in its handlers close the
/// whole popup, and OnDestroy runs on each of those paths.
/// </summary>
public class MaterialGuide : MonoBehaviour
{
    /// <summary>
    /// Static, so every MaterialGuide shares it: the latest SetDelegate call wins and OnDestroy
    /// clears both. It is invoked after a successful combine so the opener can redraw.
    /// </summary>
    private static System.Action Refresh;
    /// <summary>
    /// Invoked from OnCloseClick just before the popup is destroyed. It may be null, which
    /// SetDelegate allows by default.
    /// </summary>
    private static System.Action RefreshButton;
    /// <summary>
    /// Needed by AddRaidsPage to push the raids page, so SetPageManager must be called before any
    /// drop button is clicked.
    /// </summary>
    private UIPageManager manager;

    /// <summary>
    /// One loader shared by every instance for icon textures; each request carries its own
    /// listener.
    /// </summary>
    private static ABAssetModel assetModel = new ABAssetModel();
    /// <summary>
    /// Reads and writes Main.Instance.CurrentLevelGroup, so a value set in OnBtnClicked outlives
    /// this popup and is visible to any code reading that global.
    /// </summary>
    private LevelGroup levelGroup
    {
        get
        {
            return Main.Instance.CurrentLevelGroup;
        }
        set
        {
            Main.Instance.CurrentLevelGroup = value;
        }
    }

    /// <summary>
    /// Reads and writes Main.Instance.CurrentLevel; OnBtnClicked sets it together with levelGroup
    /// and nulls both when entry is refused.
    /// </summary>
    private Level level
    {
        get
        {
            return Main.Instance.CurrentLevel;
        }
        set
        {
            Main.Instance.CurrentLevel = value;
        }
    }

    /// <summary>
    /// Large icon of the drawn card on the left panel; TreeMainMat is the same card at the root of
    /// the synthesis tree.
    /// </summary>
    public GameObject MainMat;
    /// <summary>
    /// Breadcrumb icons aligned with LineMatCard[0..5]. OnFragmentClick shows LineMat2–LineMat6 one
    /// per step, and OnLineMatClick hides them again when an earlier step is clicked.
    /// </summary>
    public GameObject LineMat1;
    public GameObject LineMat2;
    public GameObject LineMat3;
    public GameObject LineMat4;
    public GameObject LineMat5;
    public GameObject LineMat6;

    public GameObject TreeMainMat;
    /// <summary>
    /// Fragment slots of the four tree layouts: Tree1 holds two fragments under MatTree1, Tree2
    /// three under MatTree2, Tree3 four under MatTree3, and Tree4Mat1 one under MatTree4.
    /// SetCardData renames each used slot to its fragment's InfoID.
    /// </summary>
    public GameObject Tree1Mat1;
    public GameObject Tree1Mat2;
    public GameObject Tree2Mat1;
    public GameObject Tree2Mat2;
    public GameObject Tree2Mat3;
    public GameObject Tree3Mat1;
    public GameObject Tree3Mat2;
    public GameObject Tree3Mat3;
    public GameObject Tree3Mat4;
    public GameObject Tree4Mat1;

    /// <summary>
    /// Header labels: card name tinted by quality, the owned-count caption set in Start, the name
    /// repeated on the right, the owned count and the translated introduction text.
    /// </summary>
    public UILabel LeftMatName;
    public UILabel LeftMatHave;
    public UILabel RightMatName;
    public UILabel MatNumber;
    public UILabel MatTip;

    /// <summary>
    /// Need labels matching the slots above, filled by SetMatAmount in the form (have/need).
    /// </summary>
    public UILabel Tree1Mat1Need;
    public UILabel Tree1Mat2Need;
    public UILabel Tree2Mat1Need;
    public UILabel Tree2Mat2Need;
    public UILabel Tree2Mat3Need;
    public UILabel Tree3Mat1Need;
    public UILabel Tree3Mat2Need;
    public UILabel Tree3Mat3Need;
    public UILabel Tree3Mat4Need;
    public UILabel Tree4Mat1Need;

    /// <summary>
    /// Silver cost of the current recipe. SetCardData turns it red when PlayerData's SilverCoin is
    /// below the cost.
    /// </summary>
    public UILabel CombineCost;

    /// <summary>
    /// Tree layouts; SetCardData activates exactly one of the four per call.
    /// </summary>
    public GameObject MatTree1;
    public GameObject MatTree2;
    public GameObject MatTree3;
    public GameObject MatTree4;

    /// <summary>
    /// Toast that ShowTip keeps active for two seconds. While it is active, OnCombineClick returns
    /// early.
    /// </summary>
    public GameObject Tip;

    /// <summary>
    /// Inspector-set need amount. It is passed to RaidsPage only when DropIDs is empty, which means
    /// SetCardData has not run since the popup opened.
    /// </summary>
    public int DropAmount;

    /// <summary>
    /// MaterialTree and SourceButtons are toggled as a pair. SetCardData shows the tree;
    /// SetDropSource shows the level buttons or the NoDrop label.
    /// </summary>
    public GameObject MaterialTree;
    public GameObject SourceButtons;
    public GameObject LevelBtn1;
    public GameObject LevelBtn2;
    public GameObject LevelBtn3;
    public GameObject NoDrop;

    /// <summary>
    /// Optional objects destroyed along with this popup when a raids page is opened.
    /// </summary>
    public GameObject PopPagePrefabs;
    public GameObject DestoryPrefabs;
    /// <summary>
    /// Effect object that PlayCombineSFX restarts.
    /// </summary>
    public GameObject CombineSFX;

    /// <summary>
    /// Frame sprite per card quality, indexed by card.Info.Quality in SetCardTexture, so quality
    /// must lie in 0..4 there.
    /// </summary>
    private string[] FrameSpriteName = { "k02_p7", "k02_p8", "k02_p9", "k02_p10", "k02_p11" };
    /// <summary>
    /// Name color per card quality, indexed by card.Info.Quality. It has six entries, so names
    /// accept quality 0..5.
    /// </summary>
    private Color[] nameColors = { new Color(255f / 255f, 255f / 255f, 255f / 255f), new Color(0f / 255f, 230f / 255f, 0f / 255f), new Color(0f / 255f, 150f / 255f, 255f / 255f), new Color(255f / 255f, 110f / 255f, 255f / 255f), new Color(250f / 255f, 255f / 255f, 0f / 255f), new Color(255f / 255f, 180f / 255f, 0f / 255f) };
    /// <summary>
    /// Fragment InfoIDs of the recipe last drawn by SetCardData, in slot order. AddRaidsPage maps
    /// position i here to FragmentAmount(i+1). Example: recipe fragments A, B, C with breadcrumb
    /// card B give i = 1 and FragmentAmount2.
    /// </summary>
    private List<int> DropIDs = new List<int>();

    /// <summary>
    /// Number of fragment slots in the recipe last drawn, from 1 to 4.
    /// </summary>
    private int Total;

    /// <summary>
    /// Card for each breadcrumb step. SetCardData and SetDropSource overwrite entry LineMatIndex;
    /// OnLineMatClick and AddRaidsPage read it back.
    /// </summary>
    private Card[] LineMatCard = new Card[6];
    /// <summary>
    /// Target texture of the icon load being started. The load callbacks restore it before applying
    /// the result.
    /// </summary>
    private UITexture cardIcon;
    /// <summary>
    /// Fragment cards of the current recipe. Each SetCardData call resets them to null and rebuilds
    /// them, and slots the recipe does not use stay null.
    /// </summary>
    private Card Fragment1;
    private Card Fragment2;
    private Card Fragment3;
    private Card Fragment4;
    /// <summary>
    /// Card whose recipe is drawn. Only SetCardData sets it, so after SetDropSource it still names
    /// the last recipe, which OnCombineClick and AddRaidsPage use.
    /// </summary>
    private Card materialCard;
    /// <summary>
    /// Current breadcrumb step, 0..5. OnFragmentClick advances it by one up to 5, and
    /// OnLineMatClick moves it back.
    /// </summary>
    private int LineMatIndex = 0;
    /// <summary>
    /// Every level that drops the drawn card; DropList is the subset kept by the group filter in
    /// SetDropSource. DropList[0..2] back LevelBtn1..3 in OnBtnClicked.
    /// </summary>
    private List<LevelInfo> listData;
    private List<LevelInfo> DropList;
    /// <summary>
    /// Asset path of the icon being loaded: Texture/Icon/ plus the icon name. The retry in
    /// _LoadIconTextureComplete strips that prefix again.
    /// </summary>
    private string nameTemp;
    /// <summary>
    /// Set by a load error and consumed by the next completion, which then retries instead of
    /// applying.
    /// </summary>
    private bool _getError;
    /// <summary>
    /// Retry budget for the whole lifetime of this component, shared by every icon; each retry uses
    /// one.
    /// </summary>
    private int _timeRetry = 3;

    // Use this for initialization
    void Start()
    {
        // The owned-count caption is a translated string plus a colon; the number itself goes into
        // MatNumber.
        LeftMatHave.text = CommonData.Instance.TranslatedString(5030007) + ":";
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Lets the opener update its buttons, then destroys the popup. OnDestroy then clears both
    /// static delegates.
    /// </summary>
    public void OnCloseClick()
    {
        if (RefreshButton != null)
        {
            RefreshButton.Invoke();
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Combine flow: block repeat taps, stop while the toast shows, check silver, check every
    /// fragment count, then ask the server. The local album changes only in the success callback.
    /// materialCard must have a recipe, which holds after any SetCardData call.
    /// </summary>
    public void OnCombineClick()
    {
       // IsClickBtn is raised here and handed to Main.Instance.BtnClickCD. While it stays true,
       // further taps fall through with no effect.
       if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
       {
           Game.GameApp.Instance.SelfData.IsClickBtn = true;
           Main.Instance.BtnClickCD();
           // ShowTip keeps Tip active for two seconds after a combine or a fragment shortage. A
           // tap in that window is dropped after the click guard has been raised.
           if (Tip.activeSelf)
           {
               return;
           }

           // Silver is checked before fragments, so when both are short only the silver message
           // box appears.
           if (PlayerData.Instance.SilverCoin < CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].Cost)
           {
               UIMessageBoxInfo info = new UIMessageBoxInfo();
               info.title = CommonData.Instance.TranslatedString(5000031);
               info.infomation = CommonData.Instance.TranslatedString(5000179);
               info.okString = CommonData.Instance.TranslatedString(5000014);
               UIMessageBox.Show(info, this.gameObject, new System.Action[] { null });
               
               return;
           }

           // Each recipe slot with a non-null fragment must be owned in at least its amount, and
           // one short slot fails the whole combine. Example: needs of 5 and 3 against holdings of
           // 5 and 2 give false.
           bool canSyntheticMaterial = true;

           if (Fragment1 != null)
           {
               if (GetMaterialCount(Fragment1) < CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount1)
               {
                   canSyntheticMaterial = false;
               }
           }
           if (Fragment2 != null)
           {
               if (GetMaterialCount(Fragment2) < CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount2)
               {
                   canSyntheticMaterial = false;
               }
           }
           if (Fragment3 != null)
           {
               if (GetMaterialCount(Fragment3) < CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount3)
               {
                   canSyntheticMaterial = false;
               }
           }
           if (Fragment4 != null)
           {
               if (GetMaterialCount(Fragment4) < CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount4)
               {
                   canSyntheticMaterial = false;
               }
           }

           if (canSyntheticMaterial)
           {
               var handler = GameApp.Instance.MsgHandler;
               // The recipe card's InfoID goes to the server as a string. The callback runs later,
               // so it reads materialCard and the fragment fields as they are at that time, not at
               // the tap.
               handler.SynthesizeCard(materialCard.InfoID.ToString(), (ok, msg) =>
               {
                   if (ok)
                   {
                       PlayCombineSFX();

                       GameAudioManager.PlaySound("Sound/SE/battle_cry");

                       // The server has already spent the fragments; these calls mirror the spend
                       // in the local album so counts redraw without a reload. SetCardData fills
                       // Fragment1 in every branch, so only slots 2 to 4 are tested.
                       MinusMaterialCount(Fragment1, CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount1);
                       if (Fragment2 != null)
                       {
                           MinusMaterialCount(Fragment2, CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount2);
                       }
                       if (Fragment3 != null)
                       {
                           MinusMaterialCount(Fragment3, CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount3);
                       }
                       if (Fragment4 != null)
                       {
                           MinusMaterialCount(Fragment4, CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount4);
                       }

                       // Redraws the same recipe so the tree, counts and cost color reflect the
                       // new album. LineMatIndex is unchanged, so the same breadcrumb step is
                       // rewritten.
                       SetCardData(materialCard);

                       ShowTip(5063107);

                       // The top frame and then the opener's Refresh callback run only after the
                       // local album has been updated.
                       Main.Instance.topFrame.Refresh();

                       if (Refresh != null)
                       {
                           Refresh.Invoke();
                       }
                   }
                   else
                   {
                       // The server refused, so only a message box appears and nothing local
                       // changes.
                       UIMessageBoxInfo info = new UIMessageBoxInfo();
                       info.title = CommonData.Instance.TranslatedString(5000031);
                       info.infomation = CommonData.Instance.TranslatedString(5000081);
                       info.okString = CommonData.Instance.TranslatedString(5000014);
                       UIMessageBox.Show(info, this.gameObject, new System.Action[] { null });
                   }
               });
           }
           else
           {
               // A shortage in any slot shows a tip instead of calling the server.
               ShowTip(5063003);
           }
       }
    }

    /// <summary>
    /// Shows the ExclamationMark child on a fragment slot only when that fragment has its own
    /// recipe and every fragment of that recipe is owned in the needed amount. This marks the
    /// sub-materials that can be combined right away.
    /// </summary>
    void CheckMaterialCanCombine(GameObject goMat, Card MaterialCard)
    {
        // Without a recipe, the mark is hidden and nothing else is checked.
        if (!CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(MaterialCard.InfoID))
        {
            goMat.transform.FindChild("ExclamationMark").gameObject.SetActive(false);
            return;
        }
        bool canSyntheticMaterial = true;
        Card fragment1;
        Card fragment2;
        Card fragment3;
        Card fragment4;

        {
            // Same test as in OnCombineClick, but for the fragment's own recipe and with freshly
            // generated cards. A null card skips its slot.
            fragment1 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment1,false);
            fragment2 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment2,false);
            fragment3 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment3, false);
            fragment4 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment4, false);

            if (fragment1 != null)
            {
                if (GetMaterialCount(fragment1) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount1)
                {
                    canSyntheticMaterial = false;
                }
            }
            if (fragment2 != null)
            {
                if (GetMaterialCount(fragment2) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount2)
                {
                    canSyntheticMaterial = false;
                }
            }
            if (fragment3 != null)
            {
                if (GetMaterialCount(fragment3) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount3)
                {
                    canSyntheticMaterial = false;
                }
            }
            if (fragment4 != null)
            {
                if (GetMaterialCount(fragment4) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount4)
                {
                    canSyntheticMaterial = false;
                }
            }
        }

        if (canSyntheticMaterial)
        {
            goMat.transform.FindChild("ExclamationMark").gameObject.SetActive(true);
        }
        else
        {
            goMat.transform.FindChild("ExclamationMark").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turning the effect off and on restarts it even while it is still playing from an earlier
    /// combine. CDaemon then hides it after the delay of 2.
    /// </summary>
    void PlayCombineSFX()
    {
        CombineSFX.SetActive(false);
        CombineSFX.SetActive(true);

        CDaemon.DelayCall(2, () =>
        {
            CombineSFX.SetActive(false);
        });
    }

    /// <summary>
    /// Handler for a tree slot. SetCardData named the slot GameObject after the fragment InfoID, so
    /// Convert.ToInt32 turns the name back into the id. The handler reveals the next breadcrumb
    /// icon, advances LineMatIndex, and draws the fragment as a recipe or as a drop source.
    /// </summary>
    public void OnFragmentClick()
    {
        UIButton btn = UIButton.current;
        int infoID = System.Convert.ToInt32(btn.gameObject.name);
        Card card = MainUIGeneral.GenerateDefaultCard(infoID, false);
        // Example: at step 0, LineMat2 is shown and LineMatIndex becomes 1, so the draw call
        // stores the card in LineMatCard[1] and paints LineMat2. At step 5 nothing is revealed and
        // the index stays 5, so the sixth slot is overwritten.
        if (LineMatIndex == 0)
        {
            LineMat2.SetActive(true);
        }
        else if (LineMatIndex == 1)
        {
            LineMat3.SetActive(true);
        }
        else if (LineMatIndex == 2)
        {
            LineMat4.SetActive(true);
        }
        else if (LineMatIndex == 3)
        {
            LineMat5.SetActive(true);
        }
        else if (LineMatIndex == 4)
        {
            LineMat6.SetActive(true);
        }
        if (LineMatIndex < 5)
        {
            LineMatIndex++;
        }
        // A card with a recipe opens its own tree; any other card lists the levels where it drops.
        if (CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(infoID))
        {
            SetCardData(card);
        }
        else
        {
            SetDropSource(card);
        }

    }

    /// <summary>
    /// Jumps back to a breadcrumb step. The clicked icon's name picks the step, later icons are
    /// hidden, and the stored card is redrawn by the same recipe test OnFragmentClick uses.
    /// Example: clicking Icon2 sets LineMatIndex to 1 and hides LineMat3–LineMat6, so the next
    /// fragment click reveals LineMat3 again.
    /// </summary>
    public void OnLineMatClick()
    {
        UIButton btn = UIButton.current;
        if (btn.gameObject.name == "Icon1")
        {
            LineMatIndex = 0;
            LineMat2.SetActive(false);
            LineMat3.SetActive(false);
            LineMat4.SetActive(false);
            LineMat5.SetActive(false);
            LineMat6.SetActive(false);
            // LineMatCard at the chosen step must already hold a card, which the earlier
            // SetCardData or SetDropSource call for that step put there.
            if (CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(LineMatCard[LineMatIndex].InfoID))
            {
                SetCardData(LineMatCard[LineMatIndex]);
            }
            else
            {
                SetDropSource(LineMatCard[LineMatIndex]);
            }
        }
        else if (btn.gameObject.name == "Icon2")
        {
            LineMatIndex = 1;
            LineMat3.SetActive(false);
            LineMat4.SetActive(false);
            LineMat5.SetActive(false);
            LineMat6.SetActive(false);
            if (CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(LineMatCard[LineMatIndex].InfoID))
            {
                SetCardData(LineMatCard[LineMatIndex]);
            }
            else
            {
                SetDropSource(LineMatCard[LineMatIndex]);
            }
        }
        else if (btn.gameObject.name == "Icon3")
        {
            LineMatIndex = 2;
            LineMat4.SetActive(false);
            LineMat5.SetActive(false);
            LineMat6.SetActive(false);
            if (CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(LineMatCard[LineMatIndex].InfoID))
            {
                SetCardData(LineMatCard[LineMatIndex]);
            }
            else
            {
                SetDropSource(LineMatCard[LineMatIndex]);
            }
        }
        else if (btn.gameObject.name == "Icon4")
        {
            LineMatIndex = 3;
            LineMat5.SetActive(false);
            LineMat6.SetActive(false);
            if (CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(LineMatCard[LineMatIndex].InfoID))
            {
                SetCardData(LineMatCard[LineMatIndex]);
            }
            else
            {
                SetDropSource(LineMatCard[LineMatIndex]);
            }
        }
        else if (btn.gameObject.name == "Icon5")
        {
            LineMatIndex = 4;
            LineMat6.SetActive(false);
            if (CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(LineMatCard[LineMatIndex].InfoID))
            {
                SetCardData(LineMatCard[LineMatIndex]);
            }
            else
            {
                SetDropSource(LineMatCard[LineMatIndex]);
            }
        }
        else if (btn.gameObject.name == "Icon6")
        {
        }
    }

    /// <summary>
    /// Writes a translated message into the Text child and shows the toast. MonoBehaviour.Invoke
    /// calls DisableTip by name after 2 seconds, so renaming DisableTip stops the toast from
    /// hiding.
    /// </summary>
    void ShowTip(int uid)
    {
        Tip.transform.FindChild("Text").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(uid);
        Tip.SetActive(true);
        Invoke("DisableTip", 2);
    }

    void DisableTip()
    {
        Tip.SetActive(false);
    }

    /// <summary>
    /// Stores the opener's callbacks in the static fields. If a second popup calls this, the first
    /// popup's callbacks are replaced.
    /// </summary>
    public void SetDelegate(System.Action refreshDelegate, System.Action refreshButtonDelegate = null)
    {
        Refresh = refreshDelegate;
        RefreshButton = refreshButtonDelegate;
    }

    /// <summary>
    /// The manager is used only by AddRaidsPage, to push the raids page.
    /// </summary>
    public void SetPageManager(UIPageManager pageManager)
    {
        this.manager = pageManager;
    }

    /// <summary>
    /// Draws a card that has a recipe: header, breadcrumb icon, owned count, introduction, cost,
    /// and the tree layout picked by the recipe's highest non-zero fragment slot. The card's InfoID
    /// must be a key of MaterialSyntheticTable.Data and CardAppearanceTable.Data; callers in this
    /// class check the first with ContainsKey.
    /// </summary>
    public void SetCardData(Card card)
    {
        MaterialTree.SetActive(true);
        SourceButtons.SetActive(false);
        materialCard = card;
        // Writes into the current breadcrumb step, replacing whatever card was there.
        LineMatCard[LineMatIndex] = card;
        LeftMatName.text = card.Info.Name;
        LeftMatName.color = nameColors[card.Info.Quality];
        RightMatName.text = card.Info.Name;
        SetCardTexture(MainMat, card);
        SetCardTexture(TreeMainMat, card);
        // Only the icon for the current step is redrawn; earlier steps keep their images.
        if (LineMatIndex == 0)
        {
            SetCardTexture(LineMat1, card);
        }
        else if (LineMatIndex == 1)
        {
            SetCardTexture(LineMat2, card);
        }
        else if (LineMatIndex == 2)
        {
            SetCardTexture(LineMat3, card);
        }
        else if (LineMatIndex == 3)
        {
            SetCardTexture(LineMat4, card);
        }
        else if (LineMatIndex == 4)
        {
            SetCardTexture(LineMat5, card);
        }
        else if (LineMatIndex == 5)
        {
            SetCardTexture(LineMat6, card);
        }
        // The owned count is taken from the first album entry with this InfoID, or 0 when there is
        // none.
        MatNumber.text = GetMaterialCount(card).ToString();
        MatTip.text = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card.InfoID].Introduction);
        // materialCard is the card just assigned, so the cost and the combine target always match
        // the drawn tree.
        CombineCost.text = CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].Cost.ToString();
        if (PlayerData.Instance.SilverCoin < CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].Cost)
        {
            CombineCost.color = Color.red;
        }
        else
        {
            CombineCost.color = Color.white;
        }
        // Cleared first so a recipe with fewer slots than the previous one leaves no stale
        // fragments for OnCombineClick to check.
        Fragment1 = null;
        Fragment2 = null;
        Fragment3 = null;
        Fragment4 = null;
        // The layout follows the highest non-zero fragment id: Fragment4 set means four slots in
        // MatTree3, else Fragment3 means three in MatTree2, else Fragment2 means two in MatTree1,
        // else one in MatTree4. Lower slots are read without a zero test, so a recipe with slot 3
        // set is taken to have slots 1 and 2 too.
        if (CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment4 != 0)
        {
            DropIDs.Clear();
            Total = 4;
            Fragment1 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment1, false);
            DropIDs.Add(Fragment1.InfoID);
            Fragment2 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment2, false);
            DropIDs.Add(Fragment2.InfoID);
            Fragment3 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment3, false);
            DropIDs.Add(Fragment3.InfoID);
            Fragment4 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment4, false);
            DropIDs.Add(Fragment4.InfoID);

            // Naming each slot after its fragment id lets OnFragmentClick recover the id from the
            // clicked button.
            Tree3Mat1.name = Fragment1.InfoID.ToString();
            Tree3Mat2.name = Fragment2.InfoID.ToString();
            Tree3Mat3.name = Fragment3.InfoID.ToString();
            Tree3Mat4.name = Fragment4.InfoID.ToString();
            SetCardTexture(Tree3Mat1, Fragment1);
            SetCardTexture(Tree3Mat2, Fragment2);
            SetCardTexture(Tree3Mat3, Fragment3);
            SetCardTexture(Tree3Mat4, Fragment4);
            // Each need label shows the owned count against the amount the recipe needs for that
            // slot.
            SetMatAmount(Tree3Mat1Need, CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].FragmentAmount1, GetMaterialCount(Fragment1));
            SetMatAmount(Tree3Mat2Need, CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].FragmentAmount2, GetMaterialCount(Fragment2));
            SetMatAmount(Tree3Mat3Need, CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].FragmentAmount3, GetMaterialCount(Fragment3));
            SetMatAmount(Tree3Mat4Need, CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].FragmentAmount4, GetMaterialCount(Fragment4));
            // Marks the slots whose fragment can itself be combined now.
            CheckMaterialCanCombine(Tree3Mat1, Fragment1);
            CheckMaterialCanCombine(Tree3Mat2, Fragment2);
            CheckMaterialCanCombine(Tree3Mat3, Fragment3);
            CheckMaterialCanCombine(Tree3Mat4, Fragment4);
            MatTree1.SetActive(false);
            MatTree2.SetActive(false);
            MatTree3.SetActive(true);
            MatTree4.SetActive(false);
        }
        else if (CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment3 != 0)
        {
            DropIDs.Clear();
            Total = 3;

            Fragment1 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment1, false);
            DropIDs.Add(Fragment1.InfoID);
            Fragment2 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment2, false);
            DropIDs.Add(Fragment2.InfoID);
            Fragment3 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment3, false);
            DropIDs.Add(Fragment3.InfoID);

            Tree2Mat1.name = Fragment1.InfoID.ToString();
            Tree2Mat2.name = Fragment2.InfoID.ToString();
            Tree2Mat3.name = Fragment3.InfoID.ToString();
            SetCardTexture(Tree2Mat1, Fragment1);
            SetCardTexture(Tree2Mat2, Fragment2);
            SetCardTexture(Tree2Mat3, Fragment3);
            SetMatAmount(Tree2Mat1Need, CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].FragmentAmount1, GetMaterialCount(Fragment1));
            SetMatAmount(Tree2Mat2Need, CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].FragmentAmount2, GetMaterialCount(Fragment2));
            SetMatAmount(Tree2Mat3Need, CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].FragmentAmount3, GetMaterialCount(Fragment3));
            CheckMaterialCanCombine(Tree2Mat1, Fragment1);
            CheckMaterialCanCombine(Tree2Mat2, Fragment2);
            CheckMaterialCanCombine(Tree2Mat3, Fragment3);
            MatTree1.SetActive(false);
            MatTree2.SetActive(true);
            MatTree3.SetActive(false);
            MatTree4.SetActive(false);
        }
        else if (CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment2 != 0)
        {
            DropIDs.Clear();
            Total = 2;
            Fragment1 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment1, false);
            DropIDs.Add(Fragment1.InfoID);
            Fragment2 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment2, false);
            DropIDs.Add(Fragment2.InfoID);
            Tree1Mat1.name = Fragment1.InfoID.ToString();
            Tree1Mat2.name = Fragment2.InfoID.ToString();
            SetCardTexture(Tree1Mat1, Fragment1);
            SetCardTexture(Tree1Mat2, Fragment2);
            SetMatAmount(Tree1Mat1Need, CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].FragmentAmount1, GetMaterialCount(Fragment1));
            SetMatAmount(Tree1Mat2Need, CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].FragmentAmount2, GetMaterialCount(Fragment2));
            CheckMaterialCanCombine(Tree1Mat1, Fragment1);
            CheckMaterialCanCombine(Tree1Mat2, Fragment2);
            MatTree1.SetActive(true);
            MatTree2.SetActive(false);
            MatTree3.SetActive(false);
            MatTree4.SetActive(false);
        }
        else
        {
            // Single-fragment recipe: one slot in MatTree4, with no ExclamationMark check.
            DropIDs.Clear();
            Total = 1;
            Fragment1 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].Fragment1, false);
            DropIDs.Add(Fragment1.InfoID);
            Tree4Mat1.name = Fragment1.InfoID.ToString();
            SetCardTexture(Tree4Mat1, Fragment1);
            SetMatAmount(Tree4Mat1Need, CommonData.Instance.MaterialSyntheticTable.Data[card.InfoID].FragmentAmount1, GetMaterialCount(Fragment1));
            MatTree1.SetActive(false);
            MatTree2.SetActive(false);
            MatTree3.SetActive(false);
            MatTree4.SetActive(true);
        }
    }

    /// <summary>
    /// Draws a card that has no recipe: the same header and breadcrumb handling as SetCardData,
    /// then the levels where the card drops. It leaves materialCard and DropIDs alone, so the
    /// recipe that led here still decides the amount AddRaidsPage passes on.
    /// </summary>
    public void SetDropSource(Card card)
    {
        MaterialTree.SetActive(false);
        SourceButtons.SetActive(true);
        LineMatCard[LineMatIndex] = card;
        LeftMatName.text = card.Info.Name;
        LeftMatName.color = nameColors[card.Info.Quality];
        RightMatName.text = card.Info.Name;
        SetCardTexture(MainMat, card);
        SetCardTexture(TreeMainMat, card);
        if (LineMatIndex == 0)
        {
            SetCardTexture(LineMat1, card);
        }
        else if (LineMatIndex == 1)
        {
            SetCardTexture(LineMat2, card);
        }
        else if (LineMatIndex == 2)
        {
            SetCardTexture(LineMat3, card);
        }
        else if (LineMatIndex == 3)
        {
            SetCardTexture(LineMat4, card);
        }
        else if (LineMatIndex == 4)
        {
            SetCardTexture(LineMat5, card);
        }
        else if (LineMatIndex == 5)
        {
            SetCardTexture(LineMat6, card);
        }
        MatNumber.text = GetMaterialCount(card).ToString();
        MatTip.text = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card.InfoID].Introduction);

        // Both lists are rebuilt on every call. DropList keeps the table's order, which decides
        // which level gets which button.
        listData = new List<LevelInfo>();
        DropList = new List<LevelInfo>();

        if (CommonData.Instance.LevelTable.DropLevel.ContainsKey(card.Info.ID))
        {
            listData = CommonData.Instance.LevelTable.DropLevel[card.Info.ID];

            foreach (LevelInfo levelinfo in listData)
            {
                // Levels whose group has Type 2 or a negative Version get no button.
                if(CommonData.Instance.LevelGroupTable.Data[levelinfo.LevelGroupID].Type != 2
                    && CommonData.Instance.LevelGroupTable.Data[levelinfo.LevelGroupID].Version>=0)
                {
                    DropList.Add(levelinfo);
                }
            }

            // Only the first three kept levels get buttons. The branches below differ only in how
            // many of LevelBtn1..3 they fill and show.
            if (DropList.Count == 0)
            {
                LevelBtn1.SetActive(false);
                LevelBtn2.SetActive(false);
                LevelBtn3.SetActive(false);
                NoDrop.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(card.Info.m_ItemSource);
                NoDrop.SetActive(true);
            }
            else if (DropList.Count < 2)
            {
                // A button is enterable only when four things hold: the group check passes, the
                // group's opening group is cleared, the player's level reaches the group's open
                // level, and the level check passes. Otherwise the button is still shown, but set
                // up with isOk false. OnBtnClicked repeats these checks before entering.
                var temp1 = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(DropList[0].LevelGroupID), Status = LevelStatus.Enabled };
                EnterLevelResult result1;
                PlayerData.Instance.EnterLevelGroupCheck(temp1.Info, out result1);
                EnterLevelResult result2;
                PlayerData.Instance.EnterLevelCheck(DropList[0], out result2);

                if (result1 == EnterLevelResult.OK && GameApp.Instance.SelfData.IsLevelGroupClear(temp1.Info.m_GroupOpenTypeID) && temp1.Info.m_GroupOpenLevel <= GameApp.Instance.SelfData.Level)
                {
                    if (result2 == EnterLevelResult.OK)
                    {
                        SetupBtn(LevelBtn1, DropList[0].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Name, DropList[0].Name, "Btn1", true);
                    }
                    else
                    {
                        SetupBtn(LevelBtn1, DropList[0].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Name, DropList[0].Name, "Btn1", false);
                    }
                }
                else
                {
                    SetupBtn(LevelBtn1, DropList[0].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Name, DropList[0].Name, "Btn1", false);
                }

                LevelBtn1.SetActive(true);
                LevelBtn2.SetActive(false);
                LevelBtn3.SetActive(false);
                NoDrop.SetActive(false);
            }
            else if (DropList.Count < 3)
            {
                // Same unlock rule as the single-level case, applied to DropList[0] for LevelBtn1
                // and then DropList[1] for LevelBtn2.
                var temp1 = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(DropList[0].LevelGroupID), Status = LevelStatus.Enabled };
                EnterLevelResult result1;
                PlayerData.Instance.EnterLevelGroupCheck(temp1.Info, out result1);
                EnterLevelResult result2;
                PlayerData.Instance.EnterLevelCheck(DropList[0], out result2);

                if (result1 == EnterLevelResult.OK && GameApp.Instance.SelfData.IsLevelGroupClear(temp1.Info.m_GroupOpenTypeID) && temp1.Info.m_GroupOpenLevel <= GameApp.Instance.SelfData.Level)
                {
                    if (result2 == EnterLevelResult.OK)
                    {
                        SetupBtn(LevelBtn1, DropList[0].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Name, DropList[0].Name, "Btn1", true);

                    }
                    else
                    {
                        SetupBtn(LevelBtn1, DropList[0].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Name, DropList[0].Name, "Btn1", false);
                    }
                }
                else
                {
                    SetupBtn(LevelBtn1, DropList[0].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Name, DropList[0].Name, "Btn1", false);

                }

                var temp2 = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(DropList[1].LevelGroupID), Status = LevelStatus.Enabled };
                EnterLevelResult result3;
                PlayerData.Instance.EnterLevelGroupCheck(temp2.Info, out result3);
                EnterLevelResult result4;
                PlayerData.Instance.EnterLevelCheck(DropList[1], out result4);

                if (result3 == EnterLevelResult.OK && GameApp.Instance.SelfData.IsLevelGroupClear(temp2.Info.m_GroupOpenTypeID) && temp2.Info.m_GroupOpenLevel <= GameApp.Instance.SelfData.Level)
                {
                    if (result4 == EnterLevelResult.OK)
                    {
                        SetupBtn(LevelBtn2, DropList[1].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Name, DropList[1].Name, "Btn2", true);
                    }
                    else
                    {
                        SetupBtn(LevelBtn2, DropList[1].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Name, DropList[1].Name, "Btn2", false);
                    }
                }
                else
                {
                    SetupBtn(LevelBtn2, DropList[1].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Name, DropList[1].Name, "Btn2", false);
                }

                LevelBtn1.SetActive(true);
                LevelBtn2.SetActive(true);
                LevelBtn3.SetActive(false);
                NoDrop.SetActive(false);
            }
            else if (DropList.Count > 2)
            {
                // Same rule for the first three entries; entries past index 2 get no button.
                var temp1 = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(DropList[0].LevelGroupID), Status = LevelStatus.Enabled };
                EnterLevelResult result1;
                PlayerData.Instance.EnterLevelGroupCheck(temp1.Info, out result1);
                EnterLevelResult result2;
                PlayerData.Instance.EnterLevelCheck(DropList[0], out result2);

                if (result1 == EnterLevelResult.OK && GameApp.Instance.SelfData.IsLevelGroupClear(temp1.Info.m_GroupOpenTypeID) && temp1.Info.m_GroupOpenLevel <= GameApp.Instance.SelfData.Level)
                {
                    if (result2 == EnterLevelResult.OK)
                    {
                        SetupBtn(LevelBtn1, DropList[0].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Name, DropList[0].Name, "Btn1", true);
                    }
                    else
                    {
                        SetupBtn(LevelBtn1, DropList[0].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Name, DropList[0].Name, "Btn1", false);
                    }
                }
                else
                {
                    SetupBtn(LevelBtn1, DropList[0].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[0].LevelGroupID].Name, DropList[0].Name, "Btn1", false);
                }

                var temp2 = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(DropList[1].LevelGroupID), Status = LevelStatus.Enabled };
                EnterLevelResult result3;
                PlayerData.Instance.EnterLevelGroupCheck(temp2.Info, out result3);
                EnterLevelResult result4;
                PlayerData.Instance.EnterLevelCheck(DropList[1], out result4);

                if (result3 == EnterLevelResult.OK && GameApp.Instance.SelfData.IsLevelGroupClear(temp2.Info.m_GroupOpenTypeID) && temp2.Info.m_GroupOpenLevel <= GameApp.Instance.SelfData.Level)
                {
                    if (result4 == EnterLevelResult.OK)
                    {
                        SetupBtn(LevelBtn2, DropList[1].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Name, DropList[1].Name, "Btn2", true);

                    }
                    else
                    {
                        SetupBtn(LevelBtn2, DropList[1].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Name, DropList[1].Name, "Btn2", false);
                    }
                }
                else
                {
                    SetupBtn(LevelBtn2, DropList[1].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[1].LevelGroupID].Name, DropList[1].Name, "Btn2", false);
                }

                var temp3 = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(DropList[2].LevelGroupID), Status = LevelStatus.Enabled };
                EnterLevelResult result5;
                PlayerData.Instance.EnterLevelGroupCheck(temp3.Info, out result5);
                EnterLevelResult result6;
                PlayerData.Instance.EnterLevelCheck(DropList[2], out result6);

                if (result5 == EnterLevelResult.OK && GameApp.Instance.SelfData.IsLevelGroupClear(temp3.Info.m_GroupOpenTypeID) && temp3.Info.m_GroupOpenLevel <= GameApp.Instance.SelfData.Level)
                {
                    if (result6 == EnterLevelResult.OK)
                    {
                        SetupBtn(LevelBtn3, DropList[2].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[2].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[2].LevelGroupID].Name, DropList[2].Name, "Btn3", true);
                    }
                    else
                    {
                        SetupBtn(LevelBtn3, DropList[2].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[2].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[2].LevelGroupID].Name, DropList[2].Name, "Btn3", false);
                    }
                }
                else
                {
                    SetupBtn(LevelBtn3, DropList[2].m_ID, CommonData.Instance.LevelGroupTable.Data[DropList[2].LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[DropList[2].LevelGroupID].Name, DropList[2].Name, "Btn3", false);
                }

                LevelBtn1.SetActive(true);
                LevelBtn2.SetActive(true);
                LevelBtn3.SetActive(true);
                NoDrop.SetActive(false);
            }

        }
        else
        {
            // The card has no DropLevel entry, so no buttons appear and NoDrop shows the
            // translated item-source text from the card info.
            LevelBtn1.SetActive(false);
            LevelBtn2.SetActive(false);
            LevelBtn3.SetActive(false);
            NoDrop.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(card.Info.m_ItemSource);
            NoDrop.SetActive(true);
        }
    }

    /// <summary>
    /// Fills a level button's labels and routes its click to OnBtnClicked. times is the level's max
    /// pass count minus today's passes, so a max of 5 with 2 passes shows 3/5. A max of 0 shows no
    /// count, and a locked level shows a translated text in red instead. Each child label is
    /// optional and is skipped when the button lacks it.
    /// </summary>
    void SetupBtn(GameObject button, int ID, int LevelType, string LevelGroup, string Level, string courseNumber, bool isOk)
    {
        var times = PlayerData.Instance.GetLevelMaxPassCount(ID) - PlayerData.Instance.dailyLevelPassCount[ID];
        if (button.transform.FindChild("TopLabel") != null)
        {
            // LevelType 0, 3 and 2 each get their own translated top caption; any other type keeps
            // the label's existing text.
            if (LevelType == 0)
            {
                button.transform.FindChild("TopLabel").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000326);
            }
            else if (LevelType == 3)
            {
                button.transform.FindChild("TopLabel").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000328);
            }
            else if (LevelType == 2)
            {
                button.transform.FindChild("TopLabel").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000329);
            }
        }
        if (button.transform.FindChild("DownLabel") != null)
        {
            // The group name and level name are joined by one space.
            button.transform.FindChild("DownLabel").GetComponent<UILabel>().text = LevelGroup + " " + Level;
        }
        if (button.transform.FindChild("Times") != null)
        {
            if (isOk)
            {
                if (PlayerData.Instance.GetLevelMaxPassCount(ID) != 0)
                {
                    button.transform.FindChild("Times").GetComponent<UILabel>().text = times + "/" + PlayerData.Instance.GetLevelMaxPassCount(ID);
                }
                else
                {
                    button.transform.FindChild("Times").GetComponent<UILabel>().text = string.Empty;
                }
            }
            else
            {
                button.transform.FindChild("Times").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000607);
                button.transform.FindChild("Times").GetComponent<UILabel>().color = Color.red;
            }
        }
        MainUIGeneral.AddCourseButton(button, "MaterialGuide", courseNumber);
        // UIButtonMessage sends OnBtnClicked to this popup with the clicked button as its
        // argument, which is how OnBtnClicked tells the three buttons apart.
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Per-account key prefix for PlayerPrefs: account 42 gives 42_, so the camp key becomes
    /// 42_BattlePage_Camp.
    /// </summary>
    string prefix
    {
        get
        {
            return string.Format("{0}_", PlayerData.Instance.AccountID);
        }
    }

    /// <summary>
    /// Opens the level behind the clicked drop button. It writes a group into the global current
    /// level group, swaps in the matching group from the UIDataProvider list when one exists, and
    /// writes the global current level. It then repeats the unlock checks and either opens the
    /// raids page or shows a message box and clears both globals. The three branches differ only in
    /// DropList index 0, 1 or 2.
    /// </summary>
    void OnBtnClicked(GameObject src)
    {
        if (src == LevelBtn1)
        {
            // A bare group built from table info. Main and Spirit groups are replaced below by the
            // provider's entry with the same m_ID; other types keep this one.
            levelGroup = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(DropList[0].LevelGroupID), Status = LevelStatus.Enabled };
            if (levelGroup.Info.Type == LevelGroupType.Main)
            {
                // The camp is stored before getData, and for Main the stored value is read
                // straight back as the second argument, so it is 0 here.
                PlayerPrefs.SetInt(prefix + "BattlePage_Camp", 0);
                object[] args =
                    GetComponent<UIDataProvider>().getData(new object[]{EnumLevelType.Normal,
					                PlayerPrefs.GetInt(prefix + "BattlePage_Camp", 0), false});

                // The foreach casts each element of args to LevelGroup; if ids repeat, the last
                // match wins.
                foreach (LevelGroup groupData in args)
                {
                    if (groupData.Info.m_ID == levelGroup.Info.m_ID)
                    {
                        levelGroup = groupData;
                    }
                }
            }
            else if (levelGroup.Info.Type == LevelGroupType.Spirit)
            {
                // Spirit groups store camp 1 and query CoppermineOre levels with a fixed 0
                // argument.
                PlayerPrefs.SetInt(prefix + "BattlePage_Camp", 1);
                object[] args =
                    GetComponent<UIDataProvider>().getData(new object[]{EnumLevelType.CoppermineOre,
					                0, false});

                foreach (LevelGroup groupData in args)
                {
                    if (groupData.Info.m_ID == levelGroup.Info.m_ID)
                    {
                        levelGroup = groupData;
                    }
                }
            }

            // The global current level is set before the checks and is reset to null together with
            // the group if entry is refused.
            level = new Level { Info = CommonData.Instance.LevelTable.FindLevelInfo(DropList[0].m_ID), Status = LevelStatus.Enabled };
            EnterLevelResult difficultyLock;
            PlayerData.Instance.EnterLevelGroupCheck(levelGroup.Info, out difficultyLock);
            EnterLevelResult result;
            PlayerData.Instance.EnterLevelCheck(DropList[0], out result);
            // The same four conditions SetDropSource used to choose isOk, checked again against
            // the group that may have just been replaced.
            if (result == EnterLevelResult.OK && difficultyLock == EnterLevelResult.OK &&
                GameApp.Instance.SelfData.IsLevelGroupClear(levelGroup.Info.m_GroupOpenTypeID) && levelGroup.Info.m_GroupOpenLevel <= GameApp.Instance.SelfData.Level)
            {

                AddRaidsPage();
            }
            else
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5020102);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, this.gameObject, new System.Action[] { null });
                // A refused entry leaves neither a level group nor a level selected in
                // Main.Instance.
                levelGroup = null;
                level = null;
            }
        }
        else if (src == LevelBtn2)
        {
            // Same flow as the first button, using DropList[1].
            levelGroup = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(DropList[1].LevelGroupID), Status = LevelStatus.Enabled };
            if (levelGroup.Info.Type == LevelGroupType.Main)
            {
                PlayerPrefs.SetInt(prefix + "BattlePage_Camp", 0);
                object[] args =
                    GetComponent<UIDataProvider>().getData(new object[]{EnumLevelType.Normal,
					                PlayerPrefs.GetInt(prefix + "BattlePage_Camp", 0), false});

                foreach (LevelGroup groupData in args)
                {
                    if (groupData.Info.m_ID == levelGroup.Info.m_ID)
                    {
                        levelGroup = groupData;
                    }
                }
            }
            else if (levelGroup.Info.Type == LevelGroupType.Spirit)
            {
                PlayerPrefs.SetInt(prefix + "BattlePage_Camp", 1);
                object[] args =
                    GetComponent<UIDataProvider>().getData(new object[]{EnumLevelType.CoppermineOre,
					                0, false});

                foreach (LevelGroup groupData in args)
                {
                    if (groupData.Info.m_ID == levelGroup.Info.m_ID)
                    {
                        levelGroup = groupData;
                    }
                }
            }

            level = new Level { Info = CommonData.Instance.LevelTable.FindLevelInfo(DropList[1].m_ID), Status = LevelStatus.Enabled };
            EnterLevelResult difficultyLock;
            PlayerData.Instance.EnterLevelGroupCheck(levelGroup.Info, out difficultyLock);
            EnterLevelResult result;
            PlayerData.Instance.EnterLevelCheck(DropList[1], out result);


            if (result == EnterLevelResult.OK && difficultyLock == EnterLevelResult.OK &&
                GameApp.Instance.SelfData.IsLevelGroupClear(levelGroup.Info.m_GroupOpenTypeID) && levelGroup.Info.m_GroupOpenLevel <= GameApp.Instance.SelfData.Level)
            {

                AddRaidsPage();
            }
            else
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5020102);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, this.gameObject, new System.Action[] { null });
                levelGroup = null;
                level = null;
            }
        }
        else if (src == LevelBtn3)
        {
            // Same flow as the first button, using DropList[2].
            levelGroup = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(DropList[2].LevelGroupID), Status = LevelStatus.Enabled };
            if (levelGroup.Info.Type == LevelGroupType.Main)
            {
                PlayerPrefs.SetInt(prefix + "BattlePage_Camp", 0);
                object[] args =
                    GetComponent<UIDataProvider>().getData(new object[]{EnumLevelType.Normal,
					                PlayerPrefs.GetInt(prefix + "BattlePage_Camp", 0), false});

                foreach (LevelGroup groupData in args)
                {
                    if (groupData.Info.m_ID == levelGroup.Info.m_ID)
                    {
                        levelGroup = groupData;
                    }
                }
            }
            else if (levelGroup.Info.Type == LevelGroupType.Spirit)
            {
                PlayerPrefs.SetInt(prefix + "BattlePage_Camp", 1);
                object[] args =
                    GetComponent<UIDataProvider>().getData(new object[]{EnumLevelType.CoppermineOre,
					                0, false});

                foreach (LevelGroup groupData in args)
                {
                    if (groupData.Info.m_ID == levelGroup.Info.m_ID)
                    {
                        levelGroup = groupData;
                    }
                }
            }

            level = new Level { Info = CommonData.Instance.LevelTable.FindLevelInfo(DropList[2].m_ID), Status = LevelStatus.Enabled };
            EnterLevelResult difficultyLock;
            PlayerData.Instance.EnterLevelGroupCheck(levelGroup.Info, out difficultyLock);
            EnterLevelResult result;
            PlayerData.Instance.EnterLevelCheck(DropList[2], out result);

            if (result == EnterLevelResult.OK && difficultyLock == EnterLevelResult.OK &&
                GameApp.Instance.SelfData.IsLevelGroupClear(levelGroup.Info.m_GroupOpenTypeID) && levelGroup.Info.m_GroupOpenLevel <= GameApp.Instance.SelfData.Level)
            {

                AddRaidsPage();
            }
            else
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5020102);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, this.gameObject, new System.Action[] { null });
                levelGroup = null;
                level = null;
            }
        }
    }

    /// <summary>
    /// Pushes RaidsPage through the page manager and hands it the breadcrumb card and how many of
    /// it are wanted, then destroys the extra prefabs and this popup. The wanted amount comes from
    /// the recipe in materialCard when the card is one of that recipe's fragments.
    /// </summary>
    void AddRaidsPage()
    {
        var power = manager.PushPage("RaidsPage").GetComponent<RaidsPage>();
        // This is the card of the current breadcrumb step, which SetDropSource drew when the drop
        // button was shown.
        power.DropCardData = LineMatCard[LineMatIndex];
        // DropIDs is empty only before the first SetCardData call, and then the inspector
        // DropAmount is used. When DropIDs is filled but does not contain the card, no amount is
        // assigned here.
        if (DropIDs.Count > 0)
        {
            for (int i = 0; i < DropIDs.Count; i++)
            {
                // Position i in DropIDs is the recipe slot, so i selects FragmentAmount1..4. With
                // a four-slot recipe and the card in the fourth slot, i = 3 gives FragmentAmount4.
                if (LineMatCard[LineMatIndex].InfoID == DropIDs[i])
                {
                    if (i == 0)
                    {
                        power.DropNeedAmount = CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount1;
                    }
                    if (i == 1)
                    {
                        power.DropNeedAmount = CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount2;
                    }
                    if (i == 2)
                    {
                        power.DropNeedAmount = CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount3;
                    }
                    if (i == 3)
                    {
                        power.DropNeedAmount = CommonData.Instance.MaterialSyntheticTable.Data[materialCard.InfoID].FragmentAmount4;
                    }
                }
            }
        }
        else
        {
            power.DropNeedAmount = DropAmount;
        }

        if (DestoryPrefabs != null)
        {
            Destroy(DestoryPrefabs);
        }

        if (PopPagePrefabs != null)
        {
            Destroy(PopPagePrefabs);
        }

        power._IsFromematerialGuide = true;

        // The popup closes itself; OnDestroy then clears the static delegates without calling
        // RefreshButton.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Draws a card into a slot: frame by quality, background by card type, an optional Frgament
    /// marker, and an icon that loads asynchronously. The slot must have Frame, Bg and Texture
    /// children; Frgament is optional.
    /// </summary>
    void SetCardTexture(GameObject goCard, Card card)
    {
        goCard.transform.FindChild("Frame").GetComponent<UISprite>().spriteName = FrameSpriteName[card.Info.Quality];
        goCard.transform.FindChild("Bg").GetComponent<UISprite>().spriteName = RankBgSprieNameGenerater(card);

        // The target is held in a field, and each icon load puts back its own target and name
        // before it is applied.
        cardIcon = goCard.transform.FindChild("Texture").GetComponent<UITexture>();
        _GetCardIconAsset(card.Info.Appearance.HeadIcon);

        // The marker is shown only for cards whose Usage is 900007 or 900009; any other usage
        // hides it.
        if (goCard.transform.FindChild("Frgament") != null)
        {
            if (card.Info.Usage == 900007 || card.Info.Usage == 900009)
            {
                goCard.transform.FindChild("Frgament").gameObject.SetActive(true);
            }
            else
            {
                goCard.transform.FindChild("Frgament").gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Equipment cards get a background from their QualityValue; every other card type gets an
    /// empty sprite name.
    /// </summary>
    private string RankBgSprieNameGenerater(Card card)
    {
        string bgName = string.Empty;
        if (card.Info.Type == CardType.Equipment)
        {
            //装备背景
            return GameSettings.Instance.QualityBackground(card.Info.QualityValue);
        }
        else
        {
            return bgName;
        }
    }

    /// <summary>
    /// Looks up the album by InfoID rather than by card ID, so a card built by GenerateDefaultCard
    /// still finds the owned stack. Only the first matching entry is counted.
    /// </summary>
    int GetMaterialCount(Card card)
    {
        int amount = 0;
        Card haveCard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == card.InfoID);
        if (haveCard != null)
        {
            amount = haveCard.Amount;
        }
        return amount;
    }

    /// <summary>
    /// Local mirror of a server-side spend. It subtracts from the first album entry with this
    /// InfoID and removes that entry by its ID once the amount reaches 0 or below. A card not in
    /// the album is ignored.
    /// </summary>
    void MinusMaterialCount(Card card, int number)
    {
        Card haveCard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == card.InfoID);
        if (haveCard != null)
        {
            haveCard.Amount -= number;
            if (haveCard.Amount <= 0)
            {
                GameApp.Instance.SelfData.RemoveCard(haveCard.ID);
            }
        }
    }

    /// <summary>
    /// Formats (have/need) and wraps the owned count in an NGUI color tag when it is short. Have 3
    /// and need 5 give ([ff3333]3[-]/5); have 5 and need 5 give (5/5).
    /// </summary>
    void SetMatAmount(UILabel label, int matNeed, int matHave)
    {
        string have;
        if (matHave < matNeed)
        {
            have = "[ff3333]" + matHave.ToString() + "[-]";
        }
        else
        {
            have = matHave.ToString();
        }
        label.text = "(" + have + "/" + matNeed.ToString() + ")";
    }

    /// <summary>
    /// Starts loading one icon: it hides the target, puts a local placeholder texture on it, then
    /// queues Texture/Icon/ plus the name on the shared loader. The texture stays disabled until a
    /// completion applies the asset, or until an error arrives with no retries left.
    /// </summary>
    void _GetCardIconAsset(string iconName)
    {
        if (cardIcon != null)
        {
            cardIcon.enabled = false;
        }
        cardIcon.GetComponent<UITexture>().mainTexture = Resources.Load("UILocal/Texture/k02_p33") as Texture;

        string appearance = "Texture/Icon/";

        nameTemp = appearance + iconName;
        var listener = new ABAssetModel.Listener();
        UITexture iconTarget = cardIcon;
        string iconPath = nameTemp;
        listener.onLoadComplete = (i) => { cardIcon = iconTarget; nameTemp = iconPath; _LoadIconTextureComplete(i); };
        listener.onLoadError = (i, e) => { cardIcon = iconTarget; nameTemp = iconPath; _LoadIconTextureError(i, e); };

        List<string> namelst = new List<string>();
        namelst.Add(nameTemp);
        assetModel.InceptTask(namelst, listener, false);
    }

    /// <summary>
    /// After an error, the next completion starts another load of the same name until _timeRetry
    /// reaches 0. After that, the asset is applied whatever its state.
    /// </summary>
    void _LoadIconTextureComplete(int index)
    {
        // The retry rebuilds the icon name by stripping Texture/Icon/ from nameTemp, which the
        // callback has just restored for this target.
        if (_getError && _timeRetry > 0)
        {
            _timeRetry--;
            _getError = false;
            _GetCardIconAsset(nameTemp.Substring("Texture/Icon/".Length));
            return;
        }
        // Applies whatever the loader returns for the path; a non-Texture asset becomes null
        // through the as cast.
        _OnCardIconGet(assetModel.GetAsset(nameTemp));
    }

    void _OnCardIconGet(object asset)
    {
        if (cardIcon != null)
        {
            cardIcon.mainTexture = asset as Texture;
            cardIcon.enabled = true;
        }
    }

    /// <summary>
    /// Records the error for the next completion and logs it. Once the budget is spent, the target
    /// is re-enabled so the placeholder set earlier shows.
    /// </summary>
    void _LoadIconTextureError(int index, string error)
    {
        _getError = true;
        Debug.LogWarning(nameTemp + "is Load error :" + error);
        if (_timeRetry <= 0)
        {
            if (cardIcon != null)
            {
                cardIcon.enabled = true;
            }
        }
    }

    /// <summary>
    /// Clears the static delegates so the opener's callbacks are not left reachable after this
    /// popup closes.
    /// </summary>
    void OnDestroy()
    {
        Refresh = null;
        RefreshButton = null;
        MRelease.ClearAllObjectPoint(this);
    }
}
