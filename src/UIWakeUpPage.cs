/*
 * Drives a card wake-up screen for the card in Main.Instance.CardForJump: it lists the materials,
 * fragments and silver the next wake-up step needs and sends the wake-up request. Setting
 * CardWakeUpData rebuilds MaterialInBag, SetMaterialInfo turns it into MaterialList, and the
 * display, check and send methods read MaterialList[i] against the row's Amount[i].
 * OnCardWakeupReceive reloads the card, recomputes the row, refreshes the view and plays an
 * animation. A skill window collects pending upgrades from SkillItems rows and posts them on
 * close, with totalPower as the baseline for a power gain tip.
 */
using UnityEngine;
using System.Linq;
using Game;
using System.Collections.Generic;

/// <summary>
/// Lives as a page under UIPageManager: Initialize supplies the manager, Show builds or reuses the
/// panel, and Hide or FakeHiding tear the contents down so that the next Show builds them again.
/// </summary>
public class UIWakeUpPage : UIPageManager.UIPage
{
    public override string Name { get { return "UIWakeUpPage"; } }

    /// <summary>
    /// Shared top frame taken from Main in Show; Hide and FakeHiding clear its OnRefresh hook, and
    /// CheckBuy uses it for navigation and refreshes.
    /// </summary>
    TopFrame topframe;
    /// <summary>
    /// panel is created in Show as a child of the given page's panel and holds everything else;
    /// contents is the child built by SetupMainContents, and CleanPart sets it to null, so null
    /// means it still has to be built.
    /// </summary>
    GameObject panel; public GameObject contents;
    UIGeneralTopTitle topTitle;
    public UIPageManager manager;

    /// <summary>
    /// Material cards for the current wake-up step, rebuilt by SetMaterialInfo; entry i is read
    /// together with CardWakeUpData.Amount[i], and entry 0 is counted from fragments rather than
    /// from the album.
    /// </summary>
    List<Card> MaterialList = new List<Card>();
    /// <summary>
    /// Skill rows created by SetUpSkill in slot order; MessageSkillUp and SkillCallBack walk the
    /// same order to map each row back to its skill slot.
    /// </summary>
    List<GameObject> SkillItemList = new List<GameObject>();

    /// <summary>
    /// Course-button names for the material buttons, indexed like materialCardBtns; AddCardButtons
    /// always creates six buttons, matching the six names.
    /// </summary>
    string[] matrialBtnName = new string[] { "Matr_01", "Matr_02", "Matr_03", "Matr_04", "Matr_05", "Matr_06" };
    /// <summary>
    /// Card info IDs of the five skill-upgrade materials; SetUpSkill shows their album counts in
    /// SkillMatAmount by the same index, and RefreshMatsAmount subtracts from those labels.
    /// </summary>
    private int[] SkillMatInfoID = new int[]{820001, 820002, 820003,
                                            820004,820005};
    public Card WakeUpCard;
    /// <summary>
    /// Card info page found in Start; used to return to it, to hide and re-show it around the
    /// animation, and as the parent reference handed to guides and skill rows.
    /// </summary>
    UICardInfoPage CUICardInfoPage;

    WakeUpContent _wakeUpContent;
    /// <summary>
    /// Most recent tip label spawned by OnWakeClick when materials are short.
    /// </summary>
    GameObject Tip;
    /// <summary>
    /// Card of the material button last clicked; it is passed on to EnterDropGuidePage.
    /// </summary>
    Card CardOnShowInfo;
    /// <summary>
    /// Set just before DropGuidePage is pushed, so that PushPageHide leaves contents visible for
    /// that one push.
    /// </summary>
    bool isPushDropGuidePage;
    /// <summary>
    /// Album cards per material info ID, built by the CardWakeUpData setter; the keys are the
    /// recipe's material IDs, and each list holds the matching cards other than WakeUpCard, in
    /// reversed CardSorting level order.
    /// </summary>
    Dictionary<int, List<Card>> MaterialInBag;

    WakeupData _cardWakeUpData;
    /// <summary>
    /// Power baseline taken in SkillClose and after each CheckTotalPower; it stays zero until the
    /// first snapshot, which suppresses the gain tip.
    /// </summary>
    int totalPower;
    /// <summary>
    /// Runs each time the page is shown. The panel survives until Hide destroys it, so it is only
    /// created when missing, and nothing is built when CardForJump is null. The wake-up row key is
    /// the card's info ID rounded down to a multiple of 100 plus its wake-up count, e.g. info ID
    /// 123456 with Wakeup 2 gives 123400 + 2 = 123402. WakeUpCard is assigned first because the
    /// CardWakeUpData setter reads it.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        topframe = Main.Instance.topFrame;
        topframe.modelCamera.enabled = false;
        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "CardWakeUpPanel";
            panel.AddComponent<UIPanel>();
        }

        WakeUpCard = Main.Instance.CardForJump;
        if (WakeUpCard != null)
        {
            CardWakeUpData = CommonData.Instance.WakeupDataTable.GetWakeupData(WakeUpCard.InfoID / 100 * 100 + WakeUpCard.Wakeup);
            SetupMainContents();
        }

        // Assigning rather than adding makes this page the only OnCardWakeup listener; the reply
        // arrives after OnWakeClick sends CardWakeup.
        GameApp.Instance.MsgHandler.Listener.OnCardWakeup = OnCardWakeupReceive;
    }

    /// <summary>
    /// Returning to this page pops it again right away and lets the card info page refresh its view
    /// of WakeUpCard.
    /// </summary>
    public override void BackShow(UIPageManager.UIPage topPage)
    {
        manager.PopPage();
        CUICardInfoPage.OnWakeUpCardActive(WakeUpCard);
    }
    /// <summary>
    /// Destroys the whole panel and drops the panel and contents references, so the next Show
    /// creates everything from scratch.
    /// </summary>
    public override void Hide()
    {
        topframe.OnRefresh = null;
        Object.Destroy(panel);
        CleanUp();
    }

    /// <summary>
    /// 将自身设为不活动状态，若不是跳出此界面的状态，则隐藏身上的物体，
    /// </summary>
    public override void PushPageHide()
    {
        if (contents!=null && !isPushDropGuidePage)
            contents.SetActive(false);
        // Reset here so the flag spares contents only for the single push it was set for.
        isPushDropGuidePage = false;
    }

    public override UIPanel PagePanel
    {
        // Reads the UIPanel added in Show, so this is only valid while panel exists, between Show
        // and Hide.
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Looks the card info page up through manager, so Initialize must have set manager before
    /// Unity calls Start.
    /// </summary>
    void Start()
    {
        CUICardInfoPage = manager.GetPage("UICardInfoPage") as UICardInfoPage;
    }

    /// <summary>
    /// Builds contents only once: repeated Show calls while contents exists return early and keep
    /// the current view. Contents sits at the panel origin, and SetupCoreContents fills it.
    /// </summary>
    void SetupMainContents()
    {
        if (contents != null)
            return;

        if (contents == null)
        {
            contents = NGUITools.AddChild(panel);
            contents.name = "WakeUpPageContents";
            contents.transform.localPosition = new Vector3();
        }

        SetupCoreContents();
    }

    void CleanUp()
    {
        panel = null;
        CleanPart();
    }

    void CleanPart()
    {
        contents = null;
    }

    /// <summary>
    /// Destroys only contents, keeps panel and detaches the top frame refresh hook. CheckBuy runs
    /// it before leaving for the store or VIP pages, so that a later Show rebuilds contents inside
    /// the existing panel.
    /// </summary>
    public void FakeHiding()
    {
        topframe.OnRefresh = null;
        if (contents != null)
            Destroy(contents);
        CleanPart();
    }

    #region kenel

    /// <summary>
    /// Setting this also rebuilds MaterialInBag from the new row. A material ID that appears more
    /// than once in the recipe is added once. Assigning null leaves MaterialInBag as it was.
    /// </summary>
    WakeupData CardWakeUpData
    {
        get { return _cardWakeUpData; }
        set
        {
            _cardWakeUpData = value;
            if (_cardWakeUpData != null)
            {
                MaterialInBag = new Dictionary<int, List<Card>>();
                // Each list is sorted by level with CardSorting and then reversed before it is
                // stored under its material ID.
                for (int i = 0; i < _cardWakeUpData.Materials.Count; i++)
                {
                    if (!MaterialInBag.ContainsKey(_cardWakeUpData.Materials[i]))
                    {
                        List<Card> list = GetMatrialListInBag(_cardWakeUpData.Materials[i]);
                        CardSorting.SortCards(list, SortType.LV);
                        list.Reverse();
                        MaterialInBag.Add(_cardWakeUpData.Materials[i], list);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获得背包內所有ID=id的卡片列表
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    List<Card> GetMatrialListInBag(int id)
    {
        // Filters the album list from MainUIGeneral down to cards whose InfoID equals id.
        // WakeUpCard is removed from that list first, so the card being woken is not offered as
        // its own material. The result is empty when nothing matches.
        List<Card> list = new List<Card>();

        list = MainUIGeneral.GetCardAlbumList();
        list.Remove(WakeUpCard);

        List<Card> _list = new List<Card>();

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].InfoID == id)
            {
                _list.Add(list[i]);
            }
        }
        return _list;
    }
    /// <summary>
    /// Instantiates the WakeUpContent prefab under contents and wires the close, wake and
    /// skill-window-close buttons. The material buttons and counts are built only when the card
    /// passes three gates: Star below WakeupStarLimit, quality value at least WakeupQualityRequire,
    /// and Level at least WakeupLvRequire. Otherwise the amount grid and wake button are hidden and
    /// TipLabel explains why. Star points, skills, cost and name are set up in both cases.
    /// </summary>
    void SetupCoreContents()
    {
        _wakeUpContent = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/WakeUpContent") as GameObject).GetComponent<WakeUpContent>();
        EventDelegate.Add(_wakeUpContent.CloseButton.onClick, OnCloseClick);
        EventDelegate.Add(_wakeUpContent.WakeButton.onClick, OnWakeClick);
        EventDelegate.Add(_wakeUpContent.SkillWindowCloseButton.onClick, OnCloseSkillwindow);
        _wakeUpContent.WakeupCardButton.ShowNonLabelButton(WakeUpCard, string.Empty, false, 0);
        if (WakeUpCard.Star < GameApp.Instance.SelfData.WakeupStarLimit && WakeUpCard.Info.QualityValue >= GameApp.Instance.SelfData.WakeupQualityRequire && WakeUpCard.Level >= GameApp.Instance.SelfData.WakeupLvRequire)
        {

            AddCardButtons();
            AddCardButtonMsgSender();
            SetMaterialInfo();
        }
        else
        {
            string Tip = string.Empty;
            // The star limit is checked first, so a card at the limit gets this message even if it
            // also misses the level or quality requirement.
            if (WakeUpCard.Star >= GameApp.Instance.SelfData.WakeupStarLimit)       //判断是否已达极限
            {
                Tip = MainUIGeneral.FormatString(5020061);
            }
            else
            {
                // Otherwise the message is filled with the required level and with the string at
                // 5020300 plus the required quality.
                Tip = string.Format(MainUIGeneral.FormatString(5020060), GameApp.Instance.SelfData.WakeupLvRequire.ToString(), MainUIGeneral.FormatString(5020300 + GameApp.Instance.SelfData.WakeupQualityRequire));
            }

            _wakeUpContent.materialAmountGrid.SetActive(false);
            _wakeUpContent.WakeButton.gameObject.SetActive(false);
            _wakeUpContent.TipLabel.text = Tip;
            _wakeUpContent.TipLabel.gameObject.SetActive(true);
        }
        SetWakeupPoints();
        SetWakeSkills();
        // Styles every material count label with the valuable colour and an outline, whether or
        // not the label is shown later.
        for (int i = 0; i < _wakeUpContent.materialLabels.Count; i++)
        {
            if (_wakeUpContent.materialLabels[i] != null && _wakeUpContent.materialLabels[i].GetComponent<UILabel>() != null)
            {
                _wakeUpContent.materialLabels[i].GetComponent<UILabel>().color = MainUIGeneral.ValueableColor;
                MainUIGeneral.AddCardBtnContentOutline(_wakeUpContent.materialLabels[i]);
            }
        }
        // The silver cost is left blank when no wake-up row exists for the card's current step.
        if (CardWakeUpData != null)
        {
            _wakeUpContent.SilverCost.text = CardWakeUpData.SilverCost.ToString();
        }
        else
        {
            _wakeUpContent.SilverCost.text = string.Empty;
        }
        _wakeUpContent.Name.text = WakeUpCard.Info.Name;
        // Six colours indexed by Info.Quality, so Quality has to lie within 0 to 5.
        Color[] QualityColor = new Color[] { new Color(255f / 255f, 255f / 255f, 255f / 255f), new Color(0 / 255f, 230f / 255f, 0f / 255f), new Color(0f / 255f, 150f / 255f, 255f / 255f), new Color(255f / 255f, 110f / 255f, 255f / 255f), new Color(250f / 255f, 255f / 255f, 0f / 255f), new Color(255f / 255f, 180f / 255f, 0f / 255f) };
        _wakeUpContent.Name.color = QualityColor[WakeUpCard.Info.Quality];
        _wakeUpContent.Name.effectColor = Color.black;
    }

    /// <summary>
    /// 设置觉醒界面下星点的状态
    /// </summary>
    void SetWakeupPoints()
    {
        // Walks the first Wakeup steps. A non-null WakeupPoint entry is a star point: its Point
        // child is lit and the matching plus-status mask is hidden. A null entry lights a skill
        // icon instead, taking icons from SkillIconList in order through SkillIndex; a step beyond
        // the end of WakeupPoint lights the icon at the current SkillIndex. Destroyed Unity
        // objects compare equal to null, so points removed by the limit loop below count as skill
        // slots on later calls.
        int SkillIndex = 0;
        if (WakeUpCard.Wakeup > 0)
        {
            for (int i = 0; i < WakeUpCard.Wakeup; i++)
            {
                if (i < _wakeUpContent.WakeupPoint.Count)
                {
                    if (_wakeUpContent.WakeupPoint[i] != null)
                    {
                        _wakeUpContent.WakeupPoint[i].transform.FindChild("Point").gameObject.SetActive(true);
                        _wakeUpContent.PlusStatusMasks[i].SetActive(false);
                    }
                    else
                    {
                        _wakeUpContent.SkillIconList[SkillIndex].Mask.SetActive(false);
                        _wakeUpContent.SkillIconList[SkillIndex].Light.SetActive(true);
                        SkillIndex++;
                    }
                }
                else
                {
                    _wakeUpContent.SkillIconList[SkillIndex].Mask.SetActive(false);
                    _wakeUpContent.SkillIconList[SkillIndex].Light.SetActive(true);
                }
            }
        }

        // Fills each plus-status label from the wake-up row at base ID + i, where base is InfoID
        // rounded down to a multiple of 100. StatusType 1 to 4 picks the prefix string, and any
        // other type leaves the label text unchanged.
        for (int i = 0; i < _wakeUpContent.PlusStatusLabels.Length; i++)
        {
            if (_wakeUpContent.PlusStatusLabels[i] != null)
            {
                int StatusType = 0;     //决定为什么属性加
                StatusType = CommonData.Instance.WakeupDataTable.GetWakeupData(WakeUpCard.InfoID / 100 * 100 + i).StatusType;
                switch (StatusType)
                {
                    case 1:
                        _wakeUpContent.PlusStatusLabels[i].text = MainUIGeneral.FormatString(5000374) + CommonData.Instance.WakeupDataTable.GetWakeupData(WakeUpCard.InfoID / 100 * 100 + i).StatusAdd.ToString();
                        break;

                    case 2:
                        _wakeUpContent.PlusStatusLabels[i].text = MainUIGeneral.FormatString(5000373) + CommonData.Instance.WakeupDataTable.GetWakeupData(WakeUpCard.InfoID / 100 * 100 + i).StatusAdd.ToString();
                        break;

                    case 3:
                        _wakeUpContent.PlusStatusLabels[i].text = MainUIGeneral.FormatString(5000371) + CommonData.Instance.WakeupDataTable.GetWakeupData(WakeUpCard.InfoID / 100 * 100 + i).StatusAdd.ToString();
                        break;

                    case 4:
                        _wakeUpContent.PlusStatusLabels[i].text = MainUIGeneral.FormatString(5000372) + CommonData.Instance.WakeupDataTable.GetWakeupData(WakeUpCard.InfoID / 100 * 100 + i).StatusAdd.ToString();
                        break;
                }
            }
        }
        //将limit基础以上的星点目标删除
        for (int i = (GameApp.Instance.SelfData.WakeupStarLimit - 5) * 6; i < _wakeUpContent.WakeupPoint.Count; i++)
        {
            UnityEngine.Object.DestroyImmediate(_wakeUpContent.WakeupPoint[i]);
        }
        //将limit基础以上的技能目标删除
        for (int i = GameApp.Instance.SelfData.WakeupStarLimit - 5; i < _wakeUpContent.SkillIconList.Count; i++)
        {
            if (_wakeUpContent.SkillIconList[i] != null)
            {
                DestroyImmediate(_wakeUpContent.SkillIconList[i].gameObject);
                _wakeUpContent.SkillIconList[i] = null;
            }
        }
        // Example: Wakeup 3 and Star 6 show 3 + 5 - 6 = 2, and the next label shows Star - 5, here
        // 1.
        _wakeUpContent.WakeupCountLabel.text = MainUIGeneral.FormatString(5020062) + (WakeUpCard.Wakeup + 5 - WakeUpCard.Star).ToString();
        _wakeUpContent.NewStarupCountLabel.text = MainUIGeneral.FormatString(5020063) + (WakeUpCard.Star - 5).ToString();
    }

    /// <summary>
    /// 设置觉醒牌的技能
    /// </summary>
    void SetWakeSkills()
    {
        // For each star level from 5 up to WakeupStarLimit - 1, reads the star skill of the card's
        // base ID (InfoID rounded down to a multiple of 100) at level 1 and fills the next icon.
        // iconIndex only moves when both the skill row and the icon exist, so filled icons stay
        // packed from the start. The icon's GameObject is renamed to the skill ID because
        // OnSkillButtonClick parses that name.
        ABAssetModel assetModel = new ABAssetModel();
        int iconIndex = 0;
        for (int i = 5; i < GameApp.Instance.SelfData.WakeupStarLimit; i++)
        {
            SkillLvInfo skillLv = CommonData.Instance.SkillLvTable.GetLvInfo(CommonData.Instance.StarSkillTable.Data[WakeUpCard.InfoID / 100 * 100].GetStarSkill[i], 1);
            if (skillLv != null && _wakeUpContent.SkillIconList[iconIndex] != null)
            {
                _wakeUpContent.SkillIconList[iconIndex].gameObject.name = skillLv.m_ID.ToString();
                _wakeUpContent.SkillIconList[iconIndex].IconTexture.mainTexture = assetModel.GetAsset("Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[skillLv.m_ID].m_sSkillIcon) as Texture;
                _wakeUpContent.SkillIconList[iconIndex].IconQuality.spriteName = "k02_p12";
                EventDelegate.Add(_wakeUpContent.SkillIconList[iconIndex].SkillButton.onClick, OnSkillButtonClick);
                _wakeUpContent.SkillIconList[iconIndex].SkillType.text = skillLv.m_Type == 1 ? CommonData.Instance.TranslatedString(5130012) : CommonData.Instance.TranslatedString(5130011);
                iconIndex++;
            }
        }
    }

    /// <summary>
    /// 觉醒牌技能的点击事件处理函数
    /// </summary>
    void OnSkillButtonClick()
    {
        // While IsClickBtn is set, this handler ignores clicks, and BtnClickCD starts its
        // cooldown. The clicked icon's name carries the skill ID set in SetWakeSkills. The window
        // pops in from 1% scale to full size over 0.2 seconds.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            int skillID = System.Convert.ToInt32(UIButton.current.gameObject.name);
            SetUpSkill(WakeUpCard, skillID);
            _wakeUpContent.SkillWindow.SetActive(true);
            _wakeUpContent.SkillWindow.transform.localScale = Vector3.one * 0.01f;
            TweenScale.Begin(_wakeUpContent.SkillWindow, 0.2f, Vector3.one);
        }
    }

    /// <summary>
    /// 关闭界面的事件处理函数
    /// </summary>
    void OnCloseClick()
    {
        // Destroys contents before popping, so that nothing from this page stays behind, and shows
        // the info window of the card info page again.
        if (contents != null)
            DestroyImmediate(contents);
        CUICardInfoPage.cardInfoPage.GetComponent<CardInfoPage>().ShowInfoWindow(true);
        manager.PopPage();
    }

    /// <summary>
    /// 将6个材料添加到显示列表中
    /// </summary>
    void AddCardButtons()
    {
        // Creates exactly six CardButton instances named Material0 to Material5 with their centre
        // and bottom info hidden; DisplayMaterialInfo later hides the ones beyond the material
        // count.
        _wakeUpContent.materialCardBtns = new List<GameObject>();
        for (int j = 0; j < 6; j++)
        {
            _wakeUpContent.materialCardBtns.Add(NGUITools.AddChild(_wakeUpContent.materialCardGrid, Resources.Load("UILocal/Prefabs/CardButton") as GameObject));
            _wakeUpContent.materialCardBtns[j].name = "Material" + j.ToString();
            _wakeUpContent.materialCardBtns[j].GetComponent<CardButton>().centerInfo.SetActive(false);
            _wakeUpContent.materialCardBtns[j].GetComponent<CardButton>().bottomInfo.SetActive(false);
        }

        //初始化Grid排序位置
        if (_wakeUpContent.materialCardGrid != null && _wakeUpContent.materialCardGrid.GetComponent<UIGridEx>() != null)
        {
            // Flags the grid to lay the new buttons out on its next update.
            _wakeUpContent.materialCardGrid.GetComponent<UIGridEx>().repositionNow = true;
        }
    }

    /// <summary>
    /// 为材料添加方法
    /// </summary>
    void AddCardButtonMsgSender()
    {
        // Each button sends OnMaterialClick(GameObject) to this page's GameObject, is registered
        // as a course button under CardWakeUp with the name at the same index in matrialBtnName,
        // and gets a double-click preventer.
        for (int i = 0; i < _wakeUpContent.materialCardBtns.Count; i++)
        {
            if (_wakeUpContent.materialCardBtns[i] != null)
            {
                MainUIGeneral.AddUIButtonMessage(_wakeUpContent.materialCardBtns[i], this.gameObject, "OnMaterialClick", UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddCourseButton(_wakeUpContent.materialCardBtns[i], "CardWakeUp", matrialBtnName[i]);
                MainUIGeneral.AddDoubleClickPreventer(_wakeUpContent.materialCardBtns[i]);
            }
        }
    }

    /// <summary>
    /// 觉醒材力点击事件处理函数
    /// </summary>
    /// <param name="go"></param>
    void OnMaterialClick(GameObject go)
    {
        // amountInBag becomes the required amount for the clicked material: the Amount entry at
        // the index where MaterialList has the same InfoID. The last match wins, and it stays 0
        // when nothing matches. Course progress advances before the guide opens.
        int amountInBag = 0;
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
            CardOnShowInfo = go.GetComponent<CardButton>().ButtonCard;
            for (int i = 0; i < MaterialList.Count; i++)
            {
                if (CardOnShowInfo.InfoID == MaterialList[i].InfoID)
                    amountInBag = CardWakeUpData.Amount[i];
            }
            EnterDropGuidePage(CardOnShowInfo,amountInBag);
        }
    }

    /// <summary>
    /// 进入掉落指南界面
    /// </summary>
    /// <param name="card"></param>
    /// <param name="amount"></param>
    public void EnterDropGuidePage(Card card, int amount)
    {
        // Fragments push DropGuidePage and hand it the clicked card, the card being woken and the
        // objects to return to; isPushDropGuidePage keeps contents visible while that page is on
        // top. A card with a synthesis recipe opens MaterialGuide in recipe mode. Any other card
        // opens it as a drop source with the required amount. Both guide variants call
        // SetMaterialInfo back so the counts refresh afterwards.
        if (card.Info.Type == CardType.Fragment)
        {
            isPushDropGuidePage = true;
            UIPageManager.UIPage targetPage = manager.PushPage("DropGuidePage");
            targetPage.GetComponent<DropGuidePage>().cardShowInfo = card;
            targetPage.GetComponent<DropGuidePage>().NowCard = WakeUpCard;
            targetPage.GetComponent<DropGuidePage>().PopPagePrefabs = CUICardInfoPage.cardInfoPage;
            targetPage.GetComponent<DropGuidePage>().CardInfoObj = _wakeUpContent.gameObject;
        }
        else if (CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(card.InfoID))
        {
            //打开材料界面
            GameObject messageBox = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/MaterialGuide") as GameObject);
            // Guides are created as children of panel, not contents, and placed at z -520.
            messageBox.transform.localPosition = new Vector3(0, 0, -520);
            messageBox.GetComponent<MaterialGuide>().SetCardData(card);
            messageBox.GetComponent<MaterialGuide>().SetPageManager(manager);
            messageBox.GetComponent<MaterialGuide>().SetDelegate(() =>{ SetMaterialInfo(); }, null);
            messageBox.GetComponent<MaterialGuide>().PopPagePrefabs = CUICardInfoPage.cardInfoPage;
        }
        else
        {
            //打开物品界面
            GameObject messageBox = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/MaterialGuide") as GameObject);
            messageBox.transform.localPosition = new Vector3(0, 0, -520);
            messageBox.GetComponent<MaterialGuide>().DropAmount = amount;
            messageBox.GetComponent<MaterialGuide>().SetDropSource(card);
            messageBox.GetComponent<MaterialGuide>().SetPageManager(manager);
            messageBox.GetComponent<MaterialGuide>().SetDelegate(() => { SetMaterialInfo(); }, null);
            messageBox.GetComponent<MaterialGuide>().PopPagePrefabs = CUICardInfoPage.cardInfoPage;
        }
    }

    /// <summary>
    /// 生成初始牌
    /// </summary>
    /// <param name="cardID"></param>
    /// <returns></returns>
    Card GenerateDefaultCard(int cardID)
    {
        // Builds a placeholder for a card the player may not own: level 1, every skill level 1,
        // and ID "-1", which OnWakeClick uses to leave it out of the request.
        Card card = new Card();
        card.Info = CommonData.Instance.FindCardInfo(cardID);
        card.Level = 1;
        for (int i = 0; i < card.SkillLevelList.Length; i++)
        {
            card.SkillLevelList[i] = 1;
        }
        card.ID = "-1";
        return card;
    }

    /// <summary>
    /// 生成材料列表
    /// </summary>
    /// <param name="wakeupData"></param>
    /// <param name="materialInBag"></param>
    /// <returns></returns>
    List<Card> GenerateMaterialList(WakeupData wakeupData, Dictionary<int, List<Card>> materialInBag)
    {
        // Produces one card per non-zero material ID in recipe order; zero IDs add nothing. A
        // placeholder is used unless the album holds a card with that info ID, in which case the
        // first such album card is shown instead. The copied dictionary is only checked for key
        // presence, and materialInBag itself is not changed.
        List<Card> materialList = new List<Card>();

        Dictionary<int, List<Card>> MissingTempMatrialInBag = new Dictionary<int, List<Card>>();

        foreach (var item in materialInBag.Keys)
        {
            List<Card> list = new List<Card>();
            list.AddRange(materialInBag[item]);
            MissingTempMatrialInBag.Add(item, list);
        }

        for (int i = 0; i < wakeupData.Materials.Count; i++)                //生成配方上的卡片
        {
            if (wakeupData.Materials[i] != 0)
            {
                Card card = GenerateDefaultCard(wakeupData.Materials[i]);
                
                // 如果背包里还有，则默认显示背包里的卡
                if (MissingTempMatrialInBag.ContainsKey(wakeupData.Materials[i]))
                {
                    Card cardInBag = Game.GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(q => q.InfoID == wakeupData.Materials[i]);
                    if (cardInBag != null)
                    {
                        card = cardInBag;
                    }
                }

                materialList.Add(card);
            }
        }

        return materialList;
    }

    /// <summary>
    /// Sets the wake button to one of three states, checked in order: materials short, silver short
    /// (SelfData.SilverCoin against SilverCost), or ready. Both short states share one sprite and a
    /// red label outline. The ready state uses another sprite, a green outline and the reward
    /// colour on the cost, and its label depends on whether the current wake-up row has StatusType
    /// 0.
    /// </summary>
    void DisplayCostInfo(List<Card> materials, WakeupData wakeupData)
    {
        if (_wakeUpContent.SilverCost != null && _wakeUpContent.SilverCost.GetComponent<UILabel>() != null)
            _wakeUpContent.SilverCost.GetComponent<UILabel>().text = wakeupData.SilverCost.ToString();
        //显示材料是否足够
        if (CheckMaterialEnough() == false)
        {
            _wakeUpContent.WakeButton.normalSprite = "kf_n1_p015";
            _wakeUpContent.WakeButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "kf_n1_p015";
            _wakeUpContent.WakeButton.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5063003);
            _wakeUpContent.WakeButton.GetComponentInChildren<UILabel>().effectColor = Color.red;
        }
        else
        {
            if ((int)GameApp.Instance.SelfData.SilverCoin < wakeupData.SilverCost)
            {
                _wakeUpContent.WakeButton.normalSprite = "kf_n1_p015";
                _wakeUpContent.WakeButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "kf_n1_p015";
                _wakeUpContent.WakeButton.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5000179);
                _wakeUpContent.WakeButton.GetComponentInChildren<UILabel>().effectColor = Color.red;
            }
            else
            {
                if (_wakeUpContent.SilverCost != null && _wakeUpContent.SilverCost.GetComponent<UILabel>() != null)
                {
                    _wakeUpContent.SilverCost.GetComponent<UILabel>().color = MainUIGeneral.RewardInfoColor;
                }
                _wakeUpContent.WakeButton.normalSprite = "kf_n1_p013";
                _wakeUpContent.WakeButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "kf_n1_p013";
                _wakeUpContent.WakeButton.GetComponentInChildren<UILabel>().effectColor = new Color(0f, 0.396f, 0.133f);
                if (CommonData.Instance.WakeupDataTable.GetWakeupData(WakeUpCard.InfoID / 100 * 100 + WakeUpCard.Wakeup).StatusType == 0)       //判断能否增加属性进行觉醒
                    _wakeUpContent.WakeButton.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5020051);
                else
                    _wakeUpContent.WakeButton.GetComponentInChildren<UILabel>().text = MainUIGeneral.FormatString(5020052);
            }
        }
    }

    /// <summary>
    /// Shows one button per material and hides the rest. The rank-up icon marks materials whose
    /// synthesis fragments are all on hand, as MaterialCanCombine decides.
    /// </summary>
    void DisplayMaterialInfo(List<Card> materials, WakeupData wakeupData)
    {
        for (int i = 0; i < _wakeUpContent.materialCardBtns.Count; i++)
        {
            if (_wakeUpContent.materialCardBtns[i] != null)
            {
                if (i < materials.Count)
                {
                    NGUITools.SetActive(_wakeUpContent.materialCardBtns[i], true);
                    CardButton btn = _wakeUpContent.materialCardBtns[i].GetComponent<CardButton>();
                    if (btn != null)
                    {
                        btn.ShowNonLabelButton(materials[i], string.Empty, false, 0);
                        btn.DisableStarIcon();
                    }
                    if (_wakeUpContent.materialCardBtns[i].activeSelf)
                    {
                        if (MaterialCanCombine(btn.ButtonCard))
                        {
                            btn.rankUpIcon.enabled = true;
                        }
                        else
                        {
                            btn.rankUpIcon.enabled = false;
                        }
                    }
                }
                else
                {
                    NGUITools.SetActive(_wakeUpContent.materialCardBtns[i], false);
                }
            }
        }

        // Count labels are paired with buttons by index: label i uses the CardButton of
        // materialCardBtns[i], which it greys out when the count is short.
        for (int i = 0; i < _wakeUpContent.materialLabels.Count; i++)
        {
            if (_wakeUpContent.materialLabels[i] != null)
            {
                Vector3 pos = _wakeUpContent.materialLabels[i].transform.localPosition;
                pos.y = -15;
                pos.z = -15;
                _wakeUpContent.materialLabels[i].transform.localPosition = pos;
                CardButton btn = _wakeUpContent.materialCardBtns[i].GetComponent<CardButton>();
                if (i < materials.Count)
                {
                    NGUITools.SetActive(_wakeUpContent.materialLabels[i], true);
                    int cardNum = 0;
                    // Slot 0 counts fragments of the woken card's own surpass fragment ID; the
                    // other slots use the Amount of the first album card with the same info ID, or
                    // 0 if there is none.
                    if (i != 0)
                    {
                        Card card = Game.GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(q => q.InfoID == materials[i].InfoID);
                        cardNum = card!=null? card.Amount : 0;
                    }
                    else
                    {
                        cardNum = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(WakeUpCard.InfoID).FragmentID];
                    }
                    if (_wakeUpContent.materialLabels[i].GetComponent<UILabel>() != null)
                    {
                        // Example: 3 owned and 5 required gives "[EE0000]3[EEEEEE]/5", whose NGUI
                        // colour tags turn the owned count red, and the button is shown disabled;
                        // 5 owned and 5 required shows a plain "5/5".
                        if (cardNum >= CardWakeUpData.Amount[i])
                        {
                            _wakeUpContent.materialLabels[i].GetComponent<UILabel>().text = cardNum.ToString() + "/" + CardWakeUpData.Amount[i].ToString();
                        }
                        else
                        {
                            _wakeUpContent.materialLabels[i].GetComponent<UILabel>().text = "[EE0000]" + cardNum.ToString() + "[EEEEEE]/" + CardWakeUpData.Amount[i].ToString();
                            btn.ShowEnableCardState(CardEnable.Disable);
                        }
                    }
                }
                else
                {
                    NGUITools.SetActive(_wakeUpContent.materialLabels[i], false);
                }
            }

        }

        // Both grids are repositioned right away so that hidden buttons and labels leave no gaps.
        _wakeUpContent.materialCardGrid.GetComponent<UIGridEx>().Reposition();
        _wakeUpContent.materialAmountGrid.GetComponent<UIGridEx>().Reposition();
    }

    /// <summary>
    /// 根据碎片判断材料是否能合成
    /// </summary>
    /// <param name="MaterialCard"></param>
    /// <returns></returns>
    bool MaterialCanCombine(Card MaterialCard)
    {
        // Only materials with a synthesis recipe can combine. Each of the four fragment slots is
        // checked when its generated card is not null, comparing the album count with that slot's
        // required amount; any shortfall gives false.
        if (!CommonData.Instance.MaterialSyntheticTable.Data.ContainsKey(MaterialCard.InfoID))
            return false;

        bool enough = true;
        //判断碎片是否足够
        Card table = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment1, false);
        Card table2 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment2, false);
        Card table3 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment3, false);
        Card table4 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].Fragment4, false);


        if (table != null && GetMaterialCount(table) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount1)
            enough = false;
        if (table2 != null && GetMaterialCount(table2) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount2)
            enough = false;
        if (table3 != null && GetMaterialCount(table3) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount3)
            enough = false;
        if (table4 != null && GetMaterialCount(table4) < CommonData.Instance.MaterialSyntheticTable.Data[MaterialCard.InfoID].FragmentAmount4)
            enough = false;
        
        return enough;
    }

    /// <summary>
    /// Returns the Amount of the first album card that shares the card's info ID, or 0 when the
    /// album has none.
    /// </summary>
    int GetMaterialCount(Card card)
    {
        int amount = 0;
        Card temp= Game.GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(q => q.InfoID == card.InfoID);
        if (temp != null)
            amount = temp.Amount;
        return amount;
    }
    /// <summary>
    /// 设置显示界面中的材料信息
    /// </summary>
    void SetMaterialInfo()
    {
        // Uses the same three gates as SetupCoreContents. When they pass, it rebuilds MaterialList
        // from CardWakeUpData and MaterialInBag and then refreshes the counts and the wake button;
        // this runs at setup, after a MaterialGuide closes and after a successful wake-up. When
        // they fail, it also hides the material card grid, which the setup path leaves visible.
        if (WakeUpCard.Star < GameApp.Instance.SelfData.WakeupStarLimit && WakeUpCard.Info.QualityValue >= GameApp.Instance.SelfData.WakeupQualityRequire && WakeUpCard.Level >= GameApp.Instance.SelfData.WakeupLvRequire)
        {
            MaterialList = GenerateMaterialList(CardWakeUpData, MaterialInBag);
            DisplayMaterialInfo(MaterialList, CardWakeUpData);
            DisplayCostInfo(MaterialList, CardWakeUpData);
        }
        else
        {
            string Tip = string.Empty;
            if (WakeUpCard.Star >= GameApp.Instance.SelfData.WakeupStarLimit)       //判断是否已达极限
            {
                Tip = MainUIGeneral.FormatString(5020061);
            }
            else
            {
                Tip = string.Format(MainUIGeneral.FormatString(5020060), GameApp.Instance.SelfData.WakeupLvRequire.ToString(), MainUIGeneral.FormatString(5020300 + GameApp.Instance.SelfData.WakeupQualityRequire));
            }

            _wakeUpContent.materialCardGrid.SetActive(false);
            _wakeUpContent.materialAmountGrid.SetActive(false);
            _wakeUpContent.WakeButton.gameObject.SetActive(false);
            _wakeUpContent.TipLabel.text = Tip;
            _wakeUpContent.TipLabel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 跳入商店钻石购买界面
    /// </summary>
    public void EnterStoreBuyMoneyPage()
    {
        // The price comes from the MoreNum row at the next purchase count: with 2 purchases today
        // it is entry 3 (currTimes + 1), and a missing row leaves it at 0. The dialog shows the
        // price, the reward and "2/cap" with the VIP cap; confirming runs CheckBuy with the shop
        // item ID, and cancelling does nothing.
        NormalShop normalShopData = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
        int currTimes = PlayerData.Instance.dailyPurchaseCount[normalShopData.ID];
        int vipLimit = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;
        int rewardAmount = normalShopData.Amount;
        int priceAmount = 0;
        if (CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)!=null)
            priceAmount = CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)[currTimes + 1];
        UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(8000028), priceAmount, rewardAmount, currTimes + "/" + vipLimit), CommonData.Instance.TranslatedString(5000660), () =>
        {
            CheckBuy(normalShopData.ID);
        }, CommonData.Instance.TranslatedString(5000661), () =>
        {
        });
    }

    /// <summary>
    /// 检查能否购买的函数
    /// </summary>
    /// <param name="id"></param>
    void CheckBuy(int id)
    {
        // Checks in order. Gold below the next price offers the coin store. A reached VIP daily
        // cap offers the VIP page if a next VIP level exists, or a plain notice otherwise. Only
        // then is the purchase sent, and its reply goes to the overload below. FakeHiding runs
        // before leaving, so contents are rebuilt on return.
        NormalShop curGoodsToBuy = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
        int currTimes = PlayerData.Instance.dailyPurchaseCount[curGoodsToBuy.ID];
        if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(curGoodsToBuy.Price)[currTimes + 1])
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), () =>
            {
                FakeHiding();
                manager.PushPage("StoreCoinSelectPage");
            }, CommonData.Instance.TranslatedString(5000661), () =>
            {
            });
            return;
        }
        else if (currTimes >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            // A null row for the next VIP level is taken to mean no higher level exists.
            VipEntry nextlvData = CommonData.Instance.VipTable[(GameApp.Instance.SelfData.vipLevel) + 1];
            if (nextlvData != null)
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(8000029), CommonData.Instance.TranslatedString(8000023), () =>
                {
                    FakeHiding();
                    topframe.GotoPage(10);
                }, CommonData.Instance.TranslatedString(5000661), () =>
                {
                });
            }
            else if (nextlvData == null)
            {
                UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();

                boxInfo.title = CommonData.Instance.TranslatedString(5000031);
                boxInfo.infomation = CommonData.Instance.TranslatedString(5000686);
                boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
               
                UIMessageBox.Show(boxInfo, PagePanel, (System.Action)null);
            }
            return;
        }
        else
        {
            MessageHandler msgHandler = GameApp.Instance.MsgHandler;
            msgHandler.Purchase(Game.Shop.Normal, curGoodsToBuy.ID, CheckBuy);
        }
    }

    /// <summary>
    /// 检查是否购买成功的回调函数
    /// </summary>
    /// <param name="ok"></param>
    /// <param name="json"></param>
    /// <param name="cards"></param>
    void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
    {
        // Refreshes the top frame whatever the result. On success the cost display is recomputed,
        // because the new balance may now cover SilverCost.
        topframe.Refresh();
        if (ok)
        {
            UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();

            boxInfo.title = CommonData.Instance.TranslatedString(5000031);
            boxInfo.infomation = MainUIGeneral.FormatString(5001120);
            boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
           
            UIMessageBox.Show(boxInfo, PagePanel, (System.Action)null);
            DisplayCostInfo(MaterialList, CardWakeUpData);
        }
        else if (!ok)
        {
            UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();

            boxInfo.title = CommonData.Instance.TranslatedString(5000031);
            boxInfo.infomation = MainUIGeneral.FormatString(5001121);
            boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
           
            UIMessageBox.Show(boxInfo, PagePanel, (System.Action)null);
        }
    }

    /// <summary>
    /// 觉醒事件处理函数
    /// </summary>
    void OnWakeClick()
    {
        // Sends the wake-up request only when both materials and silver suffice. Missing materials
        // spawn a tip under TipPos whose text depends on whether the current row has StatusType 0.
        // Missing silver, checked against PlayerData.SilverCoin, asks the player to buy more;
        // confirming waits 0.3 seconds before opening the top frame's buy dialog, and BuyMoneyDone
        // refreshes the button afterwards.
        if (CheckMaterialEnough()==false)
        {
            Tip = NGUITools.AddChild(_wakeUpContent.TipPos, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
            if (CommonData.Instance.WakeupDataTable.GetWakeupData(WakeUpCard.InfoID / 100 * 100 + WakeUpCard.Wakeup).StatusType == 0)
            {
                Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5020059));
            }
            else
            {
                Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5020058));
            }
            return;
        }

        if (PlayerData.Instance.SilverCoin < CardWakeUpData.SilverCost)
        {
            int infoIndex = 0;
            if (CommonData.Instance.WakeupDataTable.GetWakeupData(WakeUpCard.InfoID / 100 * 100 + WakeUpCard.Wakeup).StatusType == 0)
                infoIndex = 5020069;
            else
                infoIndex = 5020068;
            UIMessageBox.Show(PagePanel, 5020008, infoIndex, 5000608, () =>
            {
                CDaemon.DelayCall(0.3f, () =>
                {
                    Main.Instance.topFrame.BuyMoneyMessage(BuyMoneyDone);
                }
                );
            }, 5000661, null);
            return;
        }

        // Placeholder cards are skipped, so only owned material cards are sent; the server reply
        // arrives at OnCardWakeupReceive.
        List<string> MaterialCardIDs = new List<string>();
        for (int i = 0; i < MaterialList.Count; i++)
        {
            if (MaterialList[i].ID != "-1")                         //用默认牌觉醒时其ID为-1
                MaterialCardIDs.Add(MaterialList[i].ID);
            
        }
        GameApp.Instance.MsgHandler.CardWakeup(WakeUpCard.ID, MaterialCardIDs);
    }

    /// <summary>
    /// 跳入商店的钻石购买界面关闭时的回调函数
    /// </summary>
    void BuyMoneyDone()
    {
        // Recomputes the wake button state after a coin purchase.
        DisplayCostInfo(MaterialList, CardWakeUpData);
    }

    /// <summary>
    /// 觉醒回包处理函数
    /// </summary>
    /// <param name="msg"></param>
    void OnCardWakeupReceive(WebMsg msg)
    {
        // Course progress advances only on success. The card is read again from the album by ID to
        // pick up the server's new state, and it must be assigned before CardWakeUpData because
        // the setter reads WakeUpCard; e.g. Wakeup going from 2 to 3 moves the row from base + 2
        // to base + 3. The card info page and contents are hidden while the animation plays, and
        // m_hadSurpass chooses the wake or the break animation.
        if (msg.ErrorCode == ErrorCode.None)
            CourseManager.Instance.NextStepForSendMessage();

        CardWakeupMsg wakeUpMsg = (CardWakeupMsg)msg;
        if (wakeUpMsg.ErrorCode == ErrorCode.None)
        {
            WakeUpCard = GameApp.Instance.SelfData.CardAlbum[WakeUpCard.ID];
            CardWakeUpData = CommonData.Instance.WakeupDataTable.GetWakeupData(WakeUpCard.InfoID / 100 * 100 + WakeUpCard.Wakeup);
            SetMaterialInfo();
            SetWakeupPoints();
            Main.Instance.RefreshUserInfo();

            CUICardInfoPage.HidePage();
            _wakeUpContent.Contents.SetActive(false);
            SetupAnimation(WakeUpCard, MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(WakeUpCard.Info.ID).FragmentID, false), wakeUpMsg.m_hadSurpass);
        }
    }
    /// <summary>
    /// 觉醒界面的显示特效
    /// </summary>
    /// <param name="wCard"></param>
    /// <param name="material"></param>
    /// <param name="isWake"></param>
    void SetupAnimation(Card wCard, Card material, bool isWake)
    {

        // Shows a CardTextureDisplay under contents with the woken card and its surpass fragment
        // card. The wake variant also decrements the card's SurpassTimes before display. Each
        // variant restores the page from its click-to-close callback.
        CardTextureDisplay.Properties properties = new CardTextureDisplay.Properties();
        properties.card = new Card[2] { wCard, material };
        if (isWake)
        {
            properties.OnScreenClick = this.OnWakeAnimationFinish;
            properties.type = CardTextureDisplay.DisplayType.Wake;
            wCard.SurpassTimes--;
        }
        else
        {
            properties.OnScreenClick = this.OnBreakAnimationFinish;
            properties.type = CardTextureDisplay.DisplayType.Break;
        }

        CardTextureDisplay.Show(contents, new Vector3(0, 0, -49), properties);

    }

    /// <summary>
    /// 觉醒后动画完成时的事件处理函数
    /// </summary>
    /// <param name="page"></param>
    void OnWakeAnimationFinish(UIPageAnimation page)
    {
        // If the star just reached unlocks a star skill, that slot's level is set to 1 and the
        // info page's skills are refreshed; e.g. Star 7 checks and sets index 6. Then the card
        // button is redrawn and the power gain is checked.
        CUICardInfoPage.ShowPage();
        _wakeUpContent.Contents.SetActive(true);
        if (CommonData.Instance.StarSkillTable.Data[WakeUpCard.InfoID / 100 * 100].GetStarSkill[WakeUpCard.Star - 1] != 0)
        {
            WakeUpCard.SkillLevelList[WakeUpCard.Star - 1] = 1;
            CUICardInfoPage.cardInfoPage.GetComponent<CardInfoPage>().SetUpSkill(WakeUpCard);
        }
        CUICardInfoPage.cardInfoPage.GetComponent<CardInfoPage>().EnableIdolInfoCamera(false);
        _wakeUpContent.WakeupCardButton.ShowNonLabelButton(WakeUpCard, string.Empty, false, 0);

        CheckTotalPower();
    }

    /// <summary>
    /// 突破后动画完成时的事件处理函数
    /// </summary>
    /// <param name="page"></param>
    void OnBreakAnimationFinish(UIPageAnimation page)
    {
        // Does the same restore as after a wake-up, without the star-skill unlock.
        CUICardInfoPage.ShowPage();
        _wakeUpContent.Contents.SetActive(true);
        CUICardInfoPage.cardInfoPage.GetComponent<CardInfoPage>().EnableIdolInfoCamera(false);
        _wakeUpContent.WakeupCardButton.ShowNonLabelButton(WakeUpCard, string.Empty, false, 0);

        CheckTotalPower();

    }
    /// <summary>
    /// 检查材料是否足够
    /// </summary>
    /// <returns></returns>
    bool CheckMaterialEnough()
    {
        // Uses the same counting rule as DisplayMaterialInfo: slot 0 is compared with the fragment
        // count, the other slots with the first matching album card, and a missing card counts as
        // not enough. It returns true for an empty MaterialList.
        for (int i = 0; i < MaterialList.Count; i++)
        {
            if (i == 0)
            {
                if (GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(WakeUpCard.InfoID).FragmentID] < CardWakeUpData.Amount[i])
                {
                    return false;
                }
            }
            else
            {
                Card temp1 = Game.GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(q => q.InfoID == MaterialList[i].InfoID);
                if (temp1==null || temp1.Amount < CardWakeUpData.Amount[i])
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// 设置技能升级窗口的显示
    /// </summary>
    /// <param name="card"></param>
    /// <param name="firstSkillID"></param>
    void SetUpSkill(Card card,int firstSkillID)
    {
        // Fills the top row with the album count of each of the five SkillMatInfoID materials, or
        // "0" when a material is not owned. The previous skill rows are destroyed first, so
        // reopening the window does not stack them.
        List<Card> list = Game.GameApp.Instance.SelfData.CardAlbum.Values.ToList();     //列出卡组信息
        for (int f = 0; f < 5; f++)
        {
            bool IsHasCard = false;
            int cardAmount = 0;
            for (int i = 0; i < list.Count; ++i)
            {
                Card materialCard = list[i];
                if (materialCard.InfoID == SkillMatInfoID[f])
                {
                    IsHasCard = true;
                    cardAmount = materialCard.Amount;
                    break;
                }
            }
            if (IsHasCard)
            {
                _wakeUpContent.SkillMatAmount[f].text = cardAmount.ToString();
            }
            else
            {
                _wakeUpContent.SkillMatAmount[f].text = "0";
            }
        }
        for (int i = 0; i < SkillItemList.Count; i++)
        {
            DestroyImmediate(SkillItemList[i]);
        }
        SkillItemList.Clear();
        // Quality frame sprites: one for each base skill slot 0 to 4, and the sixth is shared by
        // every star skill.
        string[] btnClip = new string[6] { "k02_p7", "k02_p8", "k02_p9", "k02_p10", "k02_p11", "k02_p12" };
        UIGrid skillFatherGrid = _wakeUpContent.SkillWindow.transform.FindChild("Content").FindChild("Grid").GetComponent<UIGrid>();
        GameObject skillItem;
        // k holds the index of the star slot being built, and star rows read SkillLevelList[k].
        int k = 5;
        // Ten slots. Slots 0 to 4 are base skills and get a row when m_SkillIDs is non-zero. Slots
        // 5 up to WakeupStarLimit - 1 are star skills and get a row when the star skill table
        // entry is non-zero. Empty slots create no row, so rows are added in the same slot order
        // that MessageSkillUp walks.
        for (int i = 0; i < 10; i++)
        {
            if (i < 5)
            {
                if (0 == card.Info.m_SkillIDs[i])
                {
                    continue;
                }
                else
                {
                    skillItem = NGUITools.AddChild(skillFatherGrid.gameObject, Resources.Load("UILocal/Prefabs/SkillItems") as GameObject);
                    skillItem.GetComponent<SkillItems>().SetCardInfoReference(CUICardInfoPage.cardInfoPage.GetComponent<CardInfoPage>(), this.gameObject.GetComponent<UIWakeUpPage>());
                    SkillItemList.Add(skillItem);
                }
            }
            else if (i < GameApp.Instance.SelfData.WakeupStarLimit)         //判断能否觉醒后超越极限
            {
                if (CommonData.Instance.StarSkillTable.Data[card.InfoID / 100 * 100].GetStarSkill[i] != 0)
                {
                    k = i;
                    skillItem = NGUITools.AddChild(skillFatherGrid.gameObject, Resources.Load("UILocal/Prefabs/SkillItems") as GameObject);
                    skillItem.GetComponent<SkillItems>().SetCardInfoReference(CUICardInfoPage.cardInfoPage.GetComponent<CardInfoPage>(), this.gameObject.GetComponent<UIWakeUpPage>());
                    SkillItemList.Add(skillItem);
                }
                else
                {
                    continue;
                }
            }
            else
            {
                continue;
            }
            // The level used for the table lookup is at least 1, so an unlearned skill still shows
            // its level-1 data; star slots beyond the end of SkillLevelList use 1.
            int skill_level = 1;
            if (i < 5)
            {
                if (card.SkillLevelList[i] <= 0)
                {
                    skill_level = 1;
                }
                else
                {
                    skill_level = card.SkillLevelList[i];
                }
            }
            else
            {
                if (card.SkillLevelList.Length > k)
                {
                    if (card.SkillLevelList[k] <= 0)
                    {
                        skill_level = 1;
                    }
                    else
                    {
                        skill_level = card.SkillLevelList[k];
                    }
                }
                else
                {
                    skill_level = 1;
                }               
            }
            SkillItems skillItems = skillItem.GetComponent<SkillItems>();
            SkillLvInfo skillLv;

            if (i < 5)
            {
                skillLv = CommonData.Instance.SkillLvTable.GetLvInfo(card.Info.m_SkillIDs[i], skill_level);
            }
            else
            {
                skillLv = CommonData.Instance.SkillLvTable.GetLvInfo(CommonData.Instance.StarSkillTable.Data[card.InfoID / 100 * 100].GetStarSkill[i], skill_level);
            }
            skillItems.skillName.text = CommonData.Instance.TranslatedString(skillLv.m_NameID);
            // The level shown on the label is read again without that floor, so an unlearned base
            // skill shows 0.
            if (i < 5)
                skill_level = card.SkillLevelList[i];
            else
            {
                if (card.SkillLevelList.Length > k)
                {                   
                    skill_level = card.SkillLevelList[k];
                }
                else
                {
                    skill_level = 1;
                }
                   
            }
            
            skillItems.skillOrder = i;
            skillItems.PagePanel = _wakeUpContent.GetComponent<UIPanel>();
            skillItems.skillcard = card;
            skillItems.UIcardInfo = CUICardInfoPage;
            skillItems.cardInfo = CUICardInfoPage.cardInfoPage.GetComponent<CardInfoPage>();
            if (i < 5)
                skillItems.skillUp = card.SkillLevelList[i];
            else
            {
                if (card.SkillLevelList.Length > k)
                {
                    skillItems.skillUp = card.SkillLevelList[k];
                }
                else
                {
                    skillItems.skillUp = 1;
                }

            }
            if (i < 5)
            {
                // Maximum level: base skills use m_SkillLvs from the card info, and star skills
                // use the game settings' limit for the card's current star, indexed from 0 for
                // slot 5.
                skillItems.skillLevel.text = CommonData.Instance.TranslatedString(5000322) + " " + skill_level.ToString() + " / " + card.Info.m_SkillLvs[i].ToString();
            }
            else
            {
                skillItems.skillLevel.text = CommonData.Instance.TranslatedString(5000322) + " " + skill_level.ToString() + " / " + CommonData.Instance.GameSettings.StarSkillLvLimit(card.Star)[i-5].ToString();
            }

            skillItems.skillInfo.text = CommonData.Instance.TranslatedSkillTip(skillLv);
            skillItems.price.text = skillLv.m_LvUpExp.ToString();
            if (i < 5)
                skillItems.Quality.spriteName = btnClip[i];
            else
                skillItems.Quality.spriteName = btnClip[5];
            skillItems.SkillType.text = skillLv.m_Type == 1 ? CommonData.Instance.TranslatedString(5130012) : CommonData.Instance.TranslatedString(5130011);

            ABAssetModel mAssetModel = new ABAssetModel();
            // Each of the two upgrade materials is shown only when its amount is non-zero. The
            // texture's parent is renamed to the material ID, and OnSkillMatBtnClicked reads the
            // ID back from the clicked button's name.
            if (skillLv.m_Mat1Amount != 0)
            {
                skillItems.Mat1Amount.text = skillLv.m_Mat1Amount.ToString();
                skillItems.MatTexture[0].mainTexture = mAssetModel.GetAsset("Texture/Icon/" + CommonData.Instance.CardAppearanceTable.Data[skillLv.m_Mat1ID].HeadIcon) as Texture;
                skillItems.MatTexture[0].transform.parent.name = skillLv.m_Mat1ID.ToString();
                EventDelegate.Add(skillItems.SkillMatBtn[0].onClick, OnSkillMatBtnClicked);
                skillItems.SkillMatBtn[0].gameObject.SetActive(true);
            }
            else
                skillItems.SkillMatBtn[0].gameObject.SetActive(false);

            if (skillLv.m_Mat2Amount != 0)
            {
                skillItems.Mat2Amount.text = skillLv.m_Mat2Amount.ToString();
                skillItems.MatTexture[1].mainTexture = mAssetModel.GetAsset("Texture/Icon/" + CommonData.Instance.CardAppearanceTable.Data[skillLv.m_Mat2ID].HeadIcon) as Texture;
                skillItems.MatTexture[1].transform.parent.name = skillLv.m_Mat2ID.ToString();
                EventDelegate.Add(skillItems.SkillMatBtn[1].onClick, OnSkillMatBtnClicked);
                skillItems.SkillMatBtn[1].gameObject.SetActive(true);
            }
            else
                skillItems.SkillMatBtn[1].gameObject.SetActive(false);

            // The price turns red when the upgrade cost exceeds the silver in PlayerData.
            if (skillLv.m_LvUpExp > PlayerData.Instance.SilverCoin)
            {
                skillItems.price.color = Color.red;
            }
            else
            {
                skillItems.price.color = Color.white;
            }
            if (i < 5)
                skillItems.SkillIcon.mainTexture = mAssetModel.GetAsset("Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[skillLv.m_ID].m_sSkillIcon) as Texture;
            else
                skillItems.SkillIcon.mainTexture = mAssetModel.GetAsset("Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[skillLv.m_ID].m_sSkillIcon) as Texture;
        }

        skillFatherGrid.Reposition();
        // Resets the scroll bar to its start after a short delay, once the grid has applied the
        // new layout.
        CDaemon.DelayCall(0.05f, () =>
        {
            _wakeUpContent.SkillWindowScrollBar.value = 0;
        });
    }

    /// <summary>
    /// 技能材料点击事件处理函数
    /// </summary>
    void OnSkillMatBtnClicked()
    {
        // Opens MaterialGuide as a drop source for a placeholder of the clicked material, under
        // _wakeUpContent.Contents and with the page manager from Main.
        int skillMatID = System.Convert.ToInt32(UIButton.current.gameObject.name);
        Debug.Log(skillMatID.ToString());
        Card skillCard = MainUIGeneral.GenerateDefaultCard(skillMatID, false);
        GameObject messageBox = NGUITools.AddChild(_wakeUpContent.Contents, Resources.Load("UILocal/Prefabs/MaterialGuide") as GameObject);
        messageBox.transform.localPosition = new Vector3(0, 0, -520);
        messageBox.GetComponent<MaterialGuide>().SetDropSource(skillCard);
        messageBox.GetComponent<MaterialGuide>().SetPageManager(Main.Instance.PageManager);
        messageBox.GetComponent<MaterialGuide>().PopPagePrefabs = CUICardInfoPage.cardInfoPage;
    }

    /// <summary>
    /// 关闭技能查看卡的事件处理函数
    /// </summary>
    void OnCloseSkillwindow()
    {
        // Shrinks the window over 0.2 seconds and invokes SkillClose after 0.22 seconds, so
        // deactivation and the upgrade request come after the tween has ended.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            CourseManager.Instance.NextStepForSendMessage();
            TweenScale.Begin(_wakeUpContent.SkillWindow, 0.2f, new Vector3(0.01f, 0.01f, 0.01f));
            Invoke("SkillClose", 0.22f);
            _wakeUpContent.SkillWindowCloseButton.gameObject.AddComponent<UIButtonKeyBinding>().enabled = false;
            CheckKeyBinding();
        }
    }
    void SkillClose()
    {
        // Power is recorded before the request, so that CheckTotalPower in SkillCallBack can
        // report the gain from the upgrades.
        _wakeUpContent.SkillWindow.SetActive(false);
        totalPower = FightingFormula.CardPower(WakeUpCard, GameApp.Instance.SelfData.MilitarySaintLevel);
        MessageSkillUp();
    }
    /// <summary>
    /// 升级消息通讯
    /// </summary>
    void MessageSkillUp()
    {
        // Posts only when some row has a non-zero pending MessageSkill. Rows are mapped back to
        // slots by replaying SetUpSkill's order: base slots with a skill ID first, then star slots
        // with a star skill, and counter c picks the next row. Example: base IDs [a, b, 0, c, 0]
        // and a star skill at slot 6 map rows 0, 1, 2, 3 to slots 0, 1, 3, 6. The c < Count check
        // stops the mapping once the rows run out.
        if (SkillItemList != null)
        {
            bool IsPost = false;
            foreach (GameObject o in SkillItemList)
            {
                if (o.GetComponent<SkillItems>().MessageSkill != 0)
                {
                    IsPost = true;
                    break;
                }
            }
            if (IsPost)
            {
                // The array index is the skill slot and the value its pending level increase;
                // slots without a row stay 0.
                int[] skillNum = new int[10];
                int c = 0;
                for (int i = 0; i < 5; i++)
                {
                    if (WakeUpCard.Info.m_SkillIDs[i] != 0 && c < SkillItemList.Count)
                    {
                        skillNum[i] = SkillItemList[c].GetComponent<SkillItems>().MessageSkill;
                        c++;
                    }
                }
                for (int i = 5; i < 10; i++)
                {
                    if (CommonData.Instance.StarSkillTable.Data[WakeUpCard.InfoID / 100 * 100].GetStarSkill[i] != 0 && c < SkillItemList.Count)
                    {
                        skillNum[i] = SkillItemList[c].GetComponent<SkillItems>().MessageSkill;
                        c++;
                    }
                }

                // The server reply goes to SkillCallBack.
                MessageHandler.UpgradeSkill(WakeUpCard.ID, skillNum, SkillCallBack);
            }
        }
    }
    /// <summary>
    /// 技能消息返回
    /// </summary>
    /// <param name="ok"></param>
    /// <param name="msg"></param>
    public void SkillCallBack(bool ok, string msg)
    {
        // On success, each row's pending increase is added to the matching SkillLevelList slot
        // with the same mapping as MessageSkillUp and then reset to 0, and the power gain is
        // measured against the baseline from SkillClose. On failure an error box appears and the
        // pending values are kept.
        if (ok)
        {
            Main.Instance.topFrame.Refresh();
            int c = 0;
            for (int i = 0; i < 5; i++)
            {
                if (WakeUpCard.Info.m_SkillIDs[i] != 0 && c < SkillItemList.Count)
                {
                    WakeUpCard.SkillLevelList[i] += SkillItemList[c].GetComponent<SkillItems>().MessageSkill;
                    SkillItemList[c].GetComponent<SkillItems>().MessageSkill = 0;
                    c++;
                }
            }
            for (int i = 5; i < 10; i++)
            {
                if (CommonData.Instance.StarSkillTable.Data[WakeUpCard.InfoID / 100 * 100].GetStarSkill[i] != 0 && c < SkillItemList.Count)
                {
                    WakeUpCard.SkillLevelList[i] += SkillItemList[c].GetComponent<SkillItems>().MessageSkill;
                    SkillItemList[c].GetComponent<SkillItems>().MessageSkill = 0;
                    c++;
                }
            }
            CheckTotalPower();
        }
        else
        {
            UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();

            boxInfo.title = CommonData.Instance.TranslatedString(5000031);
            boxInfo.infomation = CommonData.Instance.TranslatedString(5040132);
            boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
           
            UIMessageBox.Show(boxInfo, _wakeUpContent.GetComponent<UIPanel>(), (System.Action)null);
        }
    }

    void CheckTotalPower()
    {
        // Example: a baseline of 1000 and a new power of 1120 show a +120 tip. A power that is
        // lower or equal, or a zero baseline, shows nothing. The baseline is then set to the
        // current power.
        if (totalPower != 0 && FightingFormula.CardPower(WakeUpCard, GameApp.Instance.SelfData.MilitarySaintLevel) > totalPower)
        {
            AddPowerTip.Show(_wakeUpContent.Contents, WakeUpCard.Info.ShortName, FightingFormula.CardPower(WakeUpCard, GameApp.Instance.SelfData.MilitarySaintLevel)-totalPower, totalPower);
        }
        totalPower = FightingFormula.CardPower(WakeUpCard, GameApp.Instance.SelfData.MilitarySaintLevel);
    }

    void CheckKeyBinding()
    {
    }

    /// <summary>
    /// 刷新材料的数量
    /// </summary>
    /// <param name="Mat1ID"></param>
    /// <param name="Mat1Amount"></param>
    /// <param name="Mat2ID"></param>
    /// <param name="Mat2Amount"></param>
    public void RefreshMatsAmount(int Mat1ID, int Mat1Amount, int Mat2ID = 0, int Mat2Amount = 0)
    {
        // Subtracts consumed amounts from the counts shown in SkillMatAmount by parsing the label
        // text; e.g. "12" with Mat1Amount 3 becomes "9". Mat2 is applied only when Mat2ID is
        // non-zero, and IDs not listed in SkillMatInfoID change nothing.
        for (int i = 0; i < 5; i++)
        {
            if (Mat1ID == SkillMatInfoID[i])
            {
                int Amount = System.Convert.ToInt32(_wakeUpContent.SkillMatAmount[i].text);
                int temp = Amount - Mat1Amount;
                _wakeUpContent.SkillMatAmount[i].text = temp.ToString();
            }
            if (Mat2ID != 0 && Mat2ID == SkillMatInfoID[i])
            {
                int Amount = System.Convert.ToInt32(_wakeUpContent.SkillMatAmount[i].text);
                int temp = Amount - Mat2Amount;
                _wakeUpContent.SkillMatAmount[i].text = temp.ToString();
            }
        }
    }

    #endregion
}
