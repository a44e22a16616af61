/*
 * Builds and runs the gacha selection screen. Show either blocks entry with a message box when
 * non-general cards fill the card capacity, or builds the panel, the top title and the gacha
 * buttons, whose layout depends on showCount from CheckShowGacha. A click on a gacha button stores
 * a matching GachaProcessPage engine in engine and then pushes GachaProcessPage 0.25 s later.
 * Update rewrites the equipment and friend price and timer labels every frame while the widgets
 * exist. FakeHiding, CleanPart and CleanUp release contents, widgetCollector and panel in widening
 * scope, and Hide tears down the item list and the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Page of gacha status
/// </summary>
public class GachaPage : UIPageManager.UIPage, GachaProcessPage.GachaCaller
{
    /// <summary>
    /// Kinds of gacha that a GachaItem can show. OnBtnClicked maps each value to an engine class,
    /// and SetItemUseType maps each value to its texts, icons and effects.
    /// </summary>
    public enum ItemType
    {
        friend,
        equipment,
        general,
        silver
    }

    /// <summary>
    /// Cached from Main.Instance.topFrame in Show before SetupUIWidgets runs, because SetupMain
    /// reads its screen size.
    /// </summary>
    TopFrame topframe;

    #region Public Properties
    /// <summary>
    /// SetupAnimations adds clip 0 as "enter" and clip 1 as "leave", so the array needs at least
    /// two entries.
    /// </summary>
    public AnimationClip[] contentsAni;
    /// <summary>
    /// Instantiated four times under each general item to show the soul-box cards.
    /// </summary>
    public GameObject CardPrefabs;
    /// <summary>
    /// Cloned once per scroll-list entry. It must carry a GachaItem component, because every clone
    /// is read through GetComponent&lt;GachaItem&gt;.
    /// </summary>
    public GameObject ItemPrefab;

    readonly string backBtnStr = CommonData.Instance.TranslatedString(5000011);

    /// <summary>
    /// Overwritten on each pass of the soul-box loop, so it ends up holding the last card created.
    /// </summary>
    private CardButton headIcon;
    /// <summary>
    /// Card IDs copied from Gacha.soulBox. The loop reads indices 0 to 3, so the array needs at
    /// least four entries.
    /// </summary>
    private int[] soulBox;
    /// <summary>
    /// Set by OnBtnClicked. An engine that already has the wanted type is kept rather than
    /// replaced.
    /// </summary>
    private GachaProcessPage.GachaEngine engine;
    /// <summary>
    /// Gets the engine.
    /// </summary>
    /// <value>
    /// The engine.
    /// </value>
    public GachaProcessPage.GachaEngine Engine
    {
        // Returns null until the first gacha click, and keeps the last chosen engine after that.
        get { return engine; }
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public override string Name
    {
        get { return "GachaPage"; }
    }

    /// <summary>
    /// Shows the specified p.
    /// </summary>
    /// <param name='p'>
    /// P.
    /// </param>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.isLongPress = false;
        Main.Instance.topFrame.PushTopObj();

        // Gathers the general-type cards so they can be subtracted next, which means only
        // non-general cards count against capacity.
        List<Game.Card> myCardList = new List<Game.Card>();
        foreach (var item in Game.GameApp.Instance.SelfData.CardAlbum.Values)
        {
            if (item.Info.Type == Game.CardType.General)
                myCardList.Add(item);
        }
        topframe = Main.Instance.topFrame;

        // The capacity check runs only when no tutorial step is active. During a step the page is
        // always built.
        if (CourseManager.Step == null || CourseManager.Step == string.Empty)
        {
            // Example: 105 album cards, 10 of them general, and capacity 95 give 95 >= 95, so
            // entry is blocked.
            if (Game.GameApp.Instance.SelfData.CardAlbum.Count - myCardList.Count >= Game.GameApp.Instance.SelfData.CardCapacity)
            {
                // Drops any earlier contents, then makes sure panel exists, because PagePanel
                // reads its UIPanel and the message box is attached to it.
                FakeHiding();

                if (panel == null)
                {
                    panel = NGUITools.AddChild(p.PagePanel.gameObject);
                    panel.name = "GachaPagePanel";
                    panel.AddComponent<UIPanel>();

                }

                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = MainUIGeneral.FormatString(5000032);
                info.okString = CommonData.Instance.TranslatedString(5000014);

                // The OK button runs LeaveThisPage, which returns to MainPage. The return skips
                // cameras, effects and the quality map.
                UIMessageBox.Show(info, PagePanel, new System.Action[] { LeaveThisPage });
                return;
            }
            else
            {
                SetupUIWidgets(p.PagePanel.gameObject);
            }
        }
        else
        {
            SetupUIWidgets(p.PagePanel.gameObject);
        }

        topframe.infomodelcamera.enabled = true;
        topframe.modelCamera.enabled = false;
        // Runs after the widgets are built, because it touches either the item list or GoldSFX.
        ChangeSFXStatus(true);

        List<int> CardNo = CommonData.Instance.CollectionDataTable.CardIDList;
        // Cleared on every Show, so repeated visits rebuild the map instead of keeping stale keys.
        DicQuality.Clear();
        foreach (int item in CardNo)
        {
            // Integer division rounds the ID down to its hundred. Example: 1234 / 100 * 100 =
            // 1200.
            int nNewNo = item / 100 * 100;

            // Only the first ID in each hundred with Version_series > 0 is kept, in CardIDList
            // order. Example: 1203 (series 0), 1205 (series 2) and 1207 (series 1) give 1200 ->
            // 1205.
            if (CommonData.Instance.CollectionDataTable.Data[item].Version_series > 0 && !DicQuality.ContainsKey(nNewNo))
            {
                DicQuality.Add(nNewNo, item);
            }

        }
        // The record is sent whenever Step differs from the empty string.
        if (CourseManager.Step != string.Empty)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_20, true);
        }
    }

    /// <summary>
    /// Hides this instance.
    /// </summary>
    public override void Hide()
    {
        // The null check skips items that are already destroyed. itemList itself is not emptied
        // here.
        foreach (var item in itemList)
        {
            if (item != null)
            {
                GameObject.Destroy(item);
            }
        }

        // The panel is destroyed immediately, before CleanUp clears the references, so a following
        // Show creates a fresh panel.
        UnityEngine.Object.DestroyImmediate(panel);
        CleanUp();
    }

    /// <summary>
    /// Pages the panel.
    /// </summary>
    /// <value>
    /// The page panel.
    /// </value>
    public override UIPanel PagePanel
    {
        // Throws when panel is null. Show therefore creates panel before handing PagePanel to the
        // message box.
        get { return panel.GetComponent<UIPanel>(); }
    }

    /// <summary>
    /// Initialize the specified manager.
    /// </summary>
    /// <param name='manager'>
    /// Manager.
    /// </param>
    public override void Initialize(UIPageManager manager)
    {
        // Must run before any method that pushes or pops pages through manager.
        this.manager = manager;
    }

    /// <param name='src'>
    ///    src 点击按钮
    /// </param>
    public void OnBtnClicked(GameObject src)
    {
        // IsClickBtn is a shared guard. Any click that arrives while it is true is ignored, and it
        // is set here before Main.Instance.BtnClickCD is called.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            // Advances the tutorial with the CourseButton that SetupBtn attached to the clicked
            // button.
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

            // In the scroll-list layout, the item whose Btn equals the clicked object decides
            // which engine type is used.
            if (itemList != null && itemList.Count > 0)
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    GachaItem gi = itemList[i].GetComponent<GachaItem>();

                    if (src == gi.Btn)
                    {
                        switch (gi.ShowType)
                        {
                            case ItemType.friend:
                                // An existing FriendEngine is reused. Any other engine type, or
                                // null, is replaced with a new one.
                                if (engine == null || !(engine is GachaProcessPage.FriendEngine))
                                {
                                    engine = new GachaProcessPage.FriendEngine();
                                }
                                break;
                            case ItemType.equipment:

                                // The tutorial record is sent only for the equipment gacha, before
                                // the engine is chosen.
                                if (CourseManager.Step != string.Empty)
                                {
                                    UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_21, true);//gachapage的测试统计
                                }
                                if (engine == null || !(engine is GachaProcessPage.EquipmentEngine))
                                {
                                    engine = new GachaProcessPage.EquipmentEngine();
                                }
                                break;
                            case ItemType.general:

                                if (engine == null || !(engine is GachaProcessPage.GeneralEngine))
                                {
                                    engine = new GachaProcessPage.GeneralEngine();
                                }
                                break;
                            case ItemType.silver:
                                if (engine == null || !(engine is GachaProcessPage.SilverEngine))
                                {
                                    engine = new GachaProcessPage.SilverEngine();
                                }
                                break;
                        }
                    }
                }
            }
            else
            {
                // Fixed-button layout: the friend button maps to FriendEngine, the general button
                // to GeneralEngine, and any other source falls through to EquipmentEngine.
                if (src == FriendGachaBtn)
                {
                    if (engine == null || !(engine is GachaProcessPage.FriendEngine))
                    {
                        engine = new GachaProcessPage.FriendEngine();
                    }
                }
                else if (src == GeneralGachaBtn)
                {
                    if (engine == null || !(engine is GachaProcessPage.GeneralEngine))
                    {
                        engine = new GachaProcessPage.GeneralEngine();
                    }
                }
                else
                {
                    if (CourseManager.Step != string.Empty)
                    {
                        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_21, true);//gachapage的测试统计
                    }
                    if (engine == null || !(engine is GachaProcessPage.EquipmentEngine))
                    {
                        engine = new GachaProcessPage.EquipmentEngine();
                    }
                }
            }
            // PlayAnimation invokes OnLeaveCompleted 0.25 s later, which turns effects off and
            // pushes GachaProcessPage with the chosen engine.
            PlayAnimation("leave", "OnLeaveCompleted");
        }

    }

    /// <summary>
    /// Slides the page widgets off screen over 0.2 s. Callers run LeaveThisPage 0.5 s later so the
    /// tweens can finish first.
    /// </summary>
    private void LeavePage()
    {
        if (CourseManager.Step != string.Empty)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_24, true);//gachapage的测试统计
        }
        // The title buttons go to the screen edges. Example: a 1920-wide screen puts the left
        // button at x = -960 and the right button at x = 960, both at y = 120.
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
        // The scroll panel is moved only when it is active, which is the three-or-more layout.
        if (itemScrollPanel.activeSelf)
        {
            TweenPosition.Begin(itemScrollPanel, 0.2f, new Vector3(-1200f, 0, -9));
        }

        // Example: a 1920x1080 screen gives x = 960 - 888 - 17 = 55 and y = 540 + 115 = 655,
        // keeping the z the object already had.
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x/2 - 888) - 17, Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));//新手任务不挡金币
		TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));
		TweenPosition.Begin(FriendBtn , 0.2f, new Vector3(-740f, -231, 0));
		TweenPosition.Begin(EquipmentBtn , 0.2f, new Vector3(-1140f, -231, 0));
	}

    /// <summary>
    /// With items, the effect is toggled on equipment, general and silver items, while friend items
    /// keep theirs off. Without items, GoldSFX is toggled instead, which needs widgetCollector to
    /// be set.
    /// </summary>
    public void ChangeSFXStatus(bool value)
    {
        if (itemList != null && itemList.Count > 0)
        {
            foreach (var item in itemList)
            {
                GachaItem gi = item.GetComponent<GachaItem>();
                switch (gi.ShowType)
                {
                    case ItemType.equipment:
                    case ItemType.general:
                    case ItemType.silver:
                        gi.StoreSFX.SetActive(value);
                        break;
                }
            }
        }
        else
        {
            GoldSFX.SetActive(value);
        }
    }
    /// <summary>
    /// Raises the leave completed event.
    /// </summary>
    public void OnLeaveCompleted()
    {
        // Effects are turned off before GachaProcessPage is pushed, so they do not show over it.
        ChangeSFXStatus(false);
        manager.PushPage("GachaProcessPage");
    }
    public void OnLeaveCompleted2()
    {
        // Contents are released before the friend search page is pushed, while panel is kept.
        FakeHiding();
        manager.PushPage("FriendSearchPage");
    }
    /// <summary>
    /// 卡牌点击事件
    /// </summary>
    public void OnCardBtnClick(GameObject src)
    {
        Debug.Log("OnCardBtnClick");
        Debug.Log("src name:" + src.name);
        // The top title and the widgets are hidden here. SetupUIWidgets recreates the title and
        // re-enables the widgets when the page is shown again.
        Destroy(aniTop);
        widgetCollector.gameObject.SetActive(false);
        UICardInfoPage uicp = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;

        Game.Card card;
        CardButton tempIcon = src.GetComponent<CardButton>();
        // The clicked card's ID is rounded down to its hundred to look up DicQuality. Example:
        // 1203 -> 1200 -> 1205, following the map built in Show.
        int temp = tempIcon.ButtonCard.InfoID / 100 * 100;

        // With no entry for the key, the info page is pushed but receives no card.
        if (DicQuality.ContainsKey(temp))
        {
			int cardID=0;
			if (DicQuality.TryGetValue(temp, out cardID)) {

				// The mapped card is shown with rank forced to 10 and level taken from its
				// CollectionDataTable row.
				card = MainUIGeneral.GenerateDefaultCard(cardID, false);
				int nStar = CommonData.Instance.CollectionDataTable.Data [cardID].STAR;
				int nLv = CommonData.Instance.CollectionDataTable.Data [cardID].LV;
				card.Info.Rank = 10;
				card.Level = nLv;
				uicp.AtlasCardInfo (card, false);
        
			}
        }

    }

    #endregion

    #region UI Info
    /// <summary>
    /// Each getter reads a fixed slot in widgetCollector.collects, so the slot numbers must match
    /// the GachaPanelContents prefab. The getters return null once widgetCollector is cleared or
    /// destroyed.
    /// </summary>
    GameObject GeneralGachaBtn
    {
        get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; }
    }

    GameObject EquipmentGachaBtn
    {
        get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; }
    }

    GameObject FriendGachaBtn
    {
        get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; }
    }

    /// <summary>
    /// Label getters cast the slot to GameObject and call GetComponent on it, so a slot holding
    /// anything else throws rather than returning null.
    /// </summary>
    UILabel GeneralTitle
    {
        get { return widgetCollector ? (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel EquipmentTitle
    {
        get { return widgetCollector ? (widgetCollector.collects[8] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel EquipmentInfo
    {
        get { return widgetCollector ? (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel EquipmentTime
    {
        get { return widgetCollector ? (widgetCollector.collects[10] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel EquipmentPrice
    {
        get { return widgetCollector ? (widgetCollector.collects[11] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel EquipmentLable
    {
        get { return widgetCollector ? (widgetCollector.collects[12] as GameObject).GetComponent<UILabel>() : null; }
    }


    UILabel FriendTitle
    {
        get { return widgetCollector ? (widgetCollector.collects[13] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel FriendInfo
    {
        get { return widgetCollector ? (widgetCollector.collects[14] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel FriendTime
    {
        get { return widgetCollector ? (widgetCollector.collects[15] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel FriendPrice
    {
        get { return widgetCollector ? (widgetCollector.collects[16] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel FriendLable
    {
        get { return widgetCollector ? (widgetCollector.collects[17] as GameObject).GetComponent<UILabel>() : null; }
    }

    GameObject EquipmentBtn
    {
        get { return widgetCollector ? widgetCollector.collects[19] as GameObject : null; }
    }

    GameObject FriendBtn
    {
        get { return widgetCollector ? widgetCollector.collects[20] as GameObject : null; }
    }



    /// <summary>
    /// Glow effect used by ChangeSFXStatus when no scroll items exist.
    /// </summary>
    public GameObject GoldSFX
    {
        get { return widgetCollector ? widgetCollector.collects[21] as GameObject : null; }
    }

    /// <summary>
    /// Parent that the scroll items are added under. itemScrollPanel is the object that is shown,
    /// hidden and slid.
    /// </summary>
    GameObject itemScrollView
    {
        get { return widgetCollector ? widgetCollector.collects[23] as GameObject : null; }
    }

    GameObject itemScrollPanel
    {
        get { return widgetCollector ? widgetCollector.collects[24] as GameObject : null; }
    }

    UILabel FriendTopInfo
    {
        get { return widgetCollector ? (widgetCollector.collects[25] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel EquipmentTopInfo
    {
        get { return widgetCollector ? (widgetCollector.collects[26] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel GeneralTopInfo
    {
        get { return widgetCollector ? (widgetCollector.collects[27] as GameObject).GetComponent<UILabel>() : null; }
    }
	
	GameObject FriendTopBG
	{
		get { return widgetCollector ? widgetCollector.collects[28] as GameObject : null; }
	}

	GameObject EquipmentTopBG
	{
		get { return widgetCollector ? widgetCollector.collects[29] as GameObject : null; }
	}

	GameObject GeneralTopBG
	{
		get { return widgetCollector ? widgetCollector.collects[30] as GameObject : null; }
	}
    GameObject EquipmentCoinIcon
    {
        get { return widgetCollector ? widgetCollector.collects[31] as GameObject : null; }
    }
    #endregion

    #region Component

    /// <summary>
    /// 把ui的各种界面元素加载到这个窗口的panel上面
    /// </summary>
    /// <param name="parent">
    /// 父级节点，以此节点为父，添加UI各种组件
    /// </param>
    void SetupUIWidgets(GameObject parent)
    {
        // Existing contents mean the page was built earlier and not released. In that case only
        // the top title is rebuilt if OnCardBtnClick destroyed it, and the widgets are re-enabled.
        if (contents != null)
        {
            if (aniTop == null)
            {
                SetupAniTop();
            }

            widgetCollector.gameObject.SetActive(true);
            return;
        }
        else
        {
            // The panel is created only once and survives FakeHiding. Only Hide destroys it.
            if (panel == null)
            {
                panel = NGUITools.AddChild(parent);
                panel.name = "GachaPagePanel";
                panel.AddComponent<UIPanel>();
            }
            // The day-pass page is pushed on top when a day has passed, except during training.
            if (DayPassPage.DayPast && !CourseManager.IsTraining)
            {
                manager.PushPage("DayPassPage");
            }
        }

        // Fresh contents are created under the panel, then the title and the main widgets are
        // added to them.
        contents = NGUITools.AddChild(panel);
        contents.name = "GachaPageContents";
        contents.transform.localPosition = new Vector3();

        SetupAniTop();
        SetupMain();
        // A null callback means PlayAnimation does nothing here.
        PlayAnimation("enter", null);//动画在此放入
    }

    /// <summary>
    /// Invokes the named method on this component after 0.25 s. A null callback schedules nothing.
    /// </summary>
    void PlayAnimation(string clipName, string callback)
    {
        if (callback != null)
        {
            Invoke(callback, 0.25f);
        }
    }

    void SetupAniTop()
    {
        UIGeneralTopTitle sp = null;

        // The left button calls OnBackPage and the right button calls GotoMainPage.
        sp = UIGeneralTopTitle.ShowTop(contents,
                      CommonData.Instance.TranslatedString(5000708),
                      OnBackPage,
                      GotoMainPage,
                      null, null,
                      null,
                      0, m_iCamp, true);

        sp.gameObject.name = "Ani_Top";
        // Stored so FakeHiding and OnCardBtnClick can destroy the title, and so SetupUIWidgets can
        // tell when it needs rebuilding.
        aniTop = sp.gameObject;
    }

    private void GotoMainPage()
    {
        // Advances the tutorial, slides the widgets out, and leaves for MainPage 0.5 s later.
        CourseManager.Instance.NextStepForSendMessage();
        LeavePage();
        Invoke("LeaveThisPage", 0.5f);

    }

    /// <summary>
    /// 点击左侧按钮
    /// </summary>
    private void OnBackPage()
    {
        OnBtnBackPage(true);
    }

    /// <summary>
    /// 点击了信息按钮
    /// </summary>
    private void OnQAInfoBtn()
    {
        // Uses the same IsClickBtn guard as the gacha buttons. It adds a PageQAInfo prefab under
        // contents, shows entry 507006, and places it at z = -600.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject o = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            o.GetComponent<PageQAInfo>().ShowInfo(507006);
            o.transform.localPosition = Vector3.back * 600;
        }
    }

    /// <summary>
    /// Only isLeft = true does anything beyond setting the click guard. It follows the same leave
    /// sequence as GotoMainPage.
    /// </summary>
    private void OnBtnBackPage(bool isLeft)
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (isLeft)
            {
                LeavePage();
                Invoke("LeaveThisPage", 0.5f);

            }

        }

    }
    private void LeaveThisPage()
    {
        // Releases contents, advances the tutorial, pops every page down to index 0, and then
        // pushes MainPage.
        FakeHiding();
        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    void SetupMain()
    {
        // widgetCollector must be assigned before any UI getter below is used, because they all
        // read it.
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GachaPanelContents") as GameObject).GetComponent<WidgetsCollector>();
        float posX = topframe.GetGameeScreenSize().x/2- 160;

        // Must run first, because showCount and the show flags decide the layout chosen below.
        CheckShowGacha();
        // The general button in the fixed layout is always wired, whatever the count.
        SetupBtn(GeneralGachaBtn, 5000742, "general");
        // One gacha: the scroll list is hidden and the single visible button is placed at x = 0.
        if (showCount == 1)
        {
            itemScrollPanel.SetActive(false);

            EquipmentBtn.SetActive(false);
            FriendBtn.SetActive(false);

            if (showEquipmentGacha)
            {
                EquipmentBtn.SetActive(true);
                SetupEquipmentGachaBack(0);
            }
            if (showFriendGacha)
            {
                FriendBtn.SetActive(true);
                SetupFriendGachaBack(0);
            }
        }
        else if (showCount == 2)
        {
            // Two gachas: friend goes to x = -200, then each shown button moves 400 further right.
            // Example: friend and equipment together end up at -200 and 200.
            float PosX = -200;
            itemScrollPanel.SetActive(false);

            EquipmentBtn.SetActive(false);
            FriendBtn.SetActive(false);

            if (showFriendGacha)
            {
                FriendBtn.SetActive(true);
                SetupFriendGachaBack(PosX);
                PosX += 400;
            }

            if (showEquipmentGacha)
            {
                EquipmentBtn.SetActive(true);
                SetupEquipmentGachaBack(PosX);
                PosX += 400;
            }
        }
        else if (showCount == 3)
        {
            // Three gachas: exactly three items are created, and the types list must hold at least
            // three entries or types[i] throws.
            itemScrollPanel.SetActive(true);

            EquipmentBtn.SetActive(false);
            FriendBtn.SetActive(false);

            // The order is friend, silver, equipment, general, so the scroll list always follows
            // this order.
            List<ItemType> types = new List<ItemType>();

            if (showFriendGacha)
            {
                types.Add(ItemType.friend);
            }
            if (showSilverGacha)
            {
                types.Add(ItemType.silver);
            }
            if (showEquipmentGacha)
            {
                types.Add(ItemType.equipment);
            }
            if (showGeneralGacha)
            {
                types.Add(ItemType.general);
            }

            // Clears references left from an earlier build before adding the three new items.
            itemList.Clear();
            for (int i = 0; i < 3; i++)
            {
                GameObject itemChild = NGUITools.AddChild(itemScrollView, ItemPrefab);
                GachaItem gi = itemChild.GetComponent<GachaItem>();
                gi.Parent = gameObject;
                gi.ShowType = types[i];
                itemList.Add(itemChild);
            }

            SetChildItem(types);
        }
        else
        {
            // Four or more gachas: the panel starts at x = 1200 and slides to 0 over 0.2 s, with
            // one item per type.
            itemScrollPanel.transform.localPosition = new Vector3(1200f, 0, -9);
            itemScrollPanel.SetActive(true);
            EquipmentBtn.SetActive(false);
            FriendBtn.SetActive(false);

            List<ItemType> types = new List<ItemType>();

            if (showFriendGacha)
            {
                types.Add(ItemType.friend);
            }
            if (showSilverGacha)
            {
                types.Add(ItemType.silver);
            }
            if (showEquipmentGacha)
            {
                types.Add(ItemType.equipment);
            }
            if (showGeneralGacha)
            {
                types.Add(ItemType.general);
            }

            for (int i = 0; i < types.Count; i++)
            {
                GameObject itemChild = NGUITools.AddChild(itemScrollView, ItemPrefab);
                GachaItem gi = itemChild.GetComponent<GachaItem>();
                gi.Parent = gameObject;
                gi.ShowType = types[i];
                itemList.Add(itemChild);
            }
            // Texts and icons are filled in only after every item is created, because SetChildItem
            // pairs them by index.
            SetChildItem(types);

            TweenPosition.Begin(itemScrollPanel, 0.2f, new Vector3(0, 0, -9));
        }
    }

    /// <summary>
    /// Fills the fixed friend button: label, tutorial hook, status badge, info text and the first
    /// fee's price.
    /// </summary>
    private void SetupFriendGachaBack(float posX)
    {
        SetupBtn(FriendGachaBtn, 5000740, "friend");

        UIBottomStater.Show(FriendGachaBtn, new Vector3(85, 30, 0), new StaterManager.Type[] { StaterManager.Type.FriendGacha });

        FriendInfo.text = CommonData.Instance.TranslatedString(5000731);
        FriendPrice.text = CommonData.Instance.GetGachaData(Game.GachaType.Friendship).fees[0].price.ToString();
        FriendBtn.transform.FindChild("Title").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000702);

        // Without the CN config, plain titles are used and the top info and background are hidden.
        // With it, the title is formatted with GachaBonusItem[0] when the list is non-empty.
        if (!useCNConfig)
        {
            FriendTitle.text = CommonData.Instance.TranslatedString(5000702);
            FriendTopInfo.enabled = false;
            FriendTopBG.SetActive(false);
        }
        else
        {
            if (CommonData.Instance.GameSettings.GachaBonusItem != null && CommonData.Instance.GameSettings.GachaBonusItem.Count != 0)
                FriendTitle.text = string.Format(MainUIGeneral.FormatString(5000767), CommonData.Instance.TranslatedString(CommonData.Instance.GameSettings.GachaBonusItem[0]));
            else
                FriendTitle.text = CommonData.Instance.TranslatedString (5000702);
            FriendTitle.applyGradient = false;
            FriendTitle.fontSize = 26;
            FriendTopInfo.enabled = true;
            FriendTopInfo.text = CommonData.Instance.TranslatedString(5000771);
            FriendTopBG.SetActive(true);
        }

        if (FriendBtn != null)
        {
            // Slides to (posX, -231). The curve reaches 1 at 0.9 of the duration and ends at 0.99.
            TweenPosition.Begin(FriendBtn, 0.2f, new Vector3(posX, -231f, 0));
            TweenPosition fTTP = FriendBtn.GetComponent<TweenPosition>();
            fTTP.animationCurve = new AnimationCurve(new Keyframe[] {
			new Keyframe (0f, 0f, -1f, 1f),
			new Keyframe (0.9f, 1f),	
			new Keyframe (1f, 0.99f, -1f, 1f)
		});
        }
    }

    /// <summary>
    /// Equipment counterpart of the friend setup. It uses GachaBonusItem[2] for the CN title.
    /// </summary>
    private void SetupEquipmentGachaBack(float posX)
    {
        SetupBtn(EquipmentGachaBtn, 5000741, "equipment");

        UIBottomStater.Show(EquipmentGachaBtn, new Vector3(85, 30, 0), new StaterManager.Type[] { StaterManager.Type.EquipmentGacha });


        EquipmentInfo.text = CommonData.Instance.TranslatedString(5000730);
        EquipmentPrice.text = CommonData.Instance.GetGachaData(Game.GachaType.Equipment).fees[0].price.ToString();
        EquipmentBtn.transform.FindChild("Title").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000705);

        if (!useCNConfig)
        {
            EquipmentTitle.text = CommonData.Instance.TranslatedString(5000705);
            EquipmentTopInfo.enabled = false;
			EquipmentTopBG.SetActive(false);
		}
        else
        {
            if (CommonData.Instance.GameSettings.GachaBonusItem != null && CommonData.Instance.GameSettings.GachaBonusItem.Count != 0)
                EquipmentTitle.text = string.Format(MainUIGeneral.FormatString(5000769), CommonData.Instance.TranslatedString(CommonData.Instance.GameSettings.GachaBonusItem[2]));
            else
                EquipmentTitle.text = CommonData.Instance.TranslatedString (5000702);
            EquipmentTitle.applyGradient = false;
            EquipmentTitle.fontSize = 26;
            EquipmentTopInfo.enabled = true;
            EquipmentTopInfo.text = CommonData.Instance.TranslatedString(5000772);
            EquipmentTopBG.SetActive(true);
        }
        if (EquipmentBtn != null)
        {
            TweenPosition.Begin(EquipmentBtn, 0.2f, new Vector3(posX, -231f, 0));
            TweenPosition eETP = EquipmentBtn.GetComponent<TweenPosition>();
            // The 0.15 s delay makes this button start moving after the friend button.
            eETP.delay = .15f;
            eETP.animationCurve = new AnimationCurve(new Keyframe[] {
			new Keyframe (0f, 0f, -1f, 1f),
			new Keyframe (0.9f, 1f),	
			new Keyframe (1f, 0.99f, -1f, 1f)
		});
        }

        // Holding free tickets swaps the coin icon for the ticket sprite at 64x70.
        if (Game.GameApp.Instance.SelfData.FreeEquipmentTicket > 0)
        {
            EquipmentCoinIcon.GetComponent<UISprite>().spriteName = "ticket00";
            EquipmentCoinIcon.GetComponent<UISprite>().width = 64;
            EquipmentCoinIcon.GetComponent<UISprite>().height = 70;
        }
    }

    /// <summary>
    /// 检查哪些扭蛋可以显示
    /// </summary>
    void CheckShowGacha()
    {
        // Only sets useCNConfig to true. It is never reset here, so once set it stays true for the
        // rest of this component's life.
        if (CommonData.Instance.GameSettings.GachaBonusSet == 1)
        {
            useCNConfig = true;
        }
        if (useCNConfig)
        {
            showFriendGacha = true;
            showEquipmentGacha = true;

            showSilverGacha = true;
        }
        else
        {
            showFriendGacha = true;
            showEquipmentGacha = true;

        }
        // Silver is finally decided by SilverGachaSwitch alone, which overrides the earlier CN
        // assignment.
        if (CommonData.Instance.GameSettings.SilverGachaSwitch == 0)
        {
            showSilverGacha = false;
        }
        else
        {
            showSilverGacha = true;
        }
        Debug.Log("(Game.PlayerData.Instance.vipLevel:" + Game.PlayerData.Instance.vipLevel);
        Debug.Log("CommonData.Instance.GameSettings.SpecialGachaLook:" + CommonData.Instance.GameSettings.SpecialGachaLook);

        // Counts the shown flags. Example: with the switch at 0 and general off, friend and
        // equipment give 2.
        showCount = 0;

        if (showFriendGacha)
        {
            showCount++;
        }

        if (showEquipmentGacha)
        {
            showCount++;
        }

        if (showSilverGacha)
        {
            showCount++;
        }
        if (showGeneralGacha)
        {
            showCount++;
        }

        Debug.Log("showFriendGacha:" + showFriendGacha);
        Debug.Log("showEquipmentGacha:" + showEquipmentGacha);
        Debug.Log("showSilverGacha:" + showSilverGacha);
        Debug.Log("showGeneralGacha:" + showGeneralGacha);
        Debug.Log("showCount:" + showCount);
    }
    /// <summary>
    /// Read by SetupMain to choose the layout.
    /// </summary>
    public int showCount;


    /// <summary>
    /// Pairs itemList[i] with typeList[i], so typeList must be at least as long as itemList.
    /// </summary>
    void SetChildItem(List<ItemType> typeList)
    {
        if (itemList != null && itemList.Count > 0)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                SetItemUseType(itemList[i], typeList[i]);
            }
        }
    }

    /// <summary>
    /// Per-type CN titles read GachaBonusItem at index 0 for friend, 1 for silver, 2 for equipment
    /// and 3 for general, so a non-empty list needs four entries.
    /// </summary>
    void SetItemUseType(GameObject child, ItemType type)
    {
        GachaItem gi = child.GetComponent<GachaItem>();

        switch (type)
        {
            case ItemType.friend:
                SetupBtn(gi.Btn, 5000740, "friend");
                UIBottomStater.Show(gi.Btn, new Vector3(85, 30, 0), new StaterManager.Type[] { StaterManager.Type.FriendGacha });
                gi.Info.text = CommonData.Instance.TranslatedString(5000731);
                gi.Price.text = CommonData.Instance.GetGachaData(Game.GachaType.Friendship).fees[0].price.ToString();

                if (!useCNConfig)
                {
                    gi.Title.text = CommonData.Instance.TranslatedString(5000702);
                    gi.Topinfo.enabled = false;
                    gi.TopBG.enabled = false;
                }
                else
                {
                    if (CommonData.Instance.GameSettings.GachaBonusItem != null && CommonData.Instance.GameSettings.GachaBonusItem.Count != 0)
                        gi.Title.text = string.Format(MainUIGeneral.FormatString(5000767), CommonData.Instance.TranslatedString(CommonData.Instance.GameSettings.GachaBonusItem[0]));
                    else
                        gi.Title.text = CommonData.Instance.TranslatedString (5000702);

                    gi.Title.applyGradient = true;
                    gi.Title.fontSize = 26;
                    gi.Topinfo.enabled = true;
                    gi.TopBG.enabled = true;
                    gi.Topinfo.text = CommonData.Instance.TranslatedString(5000771);
                }

			gi.DragonIcon.mainTexture = Resources.Load("Texture/UI/kf_k08_p06_1") as Texture;
                // Friend items get no light and no store effects, and show the price with a 44x39
                // icon.
                gi.light.SetActive(false);
                gi.PriceIcon.spriteName = "kf_n1_p020";
                gi.PriceIcon.width = 44;
                gi.PriceIcon.height = 39;
                gi.PriceIcon.transform.localScale = Vector3.one;
                gi.ShowPrice();
                gi.StoreSFX.SetActive(false);
                gi.GoldStoreSFX.SetActive(false);

                break;
            case ItemType.equipment:
                SetupBtn(gi.Btn, 5000741, "equipment");
                UIBottomStater.Show(gi.Btn, new Vector3(85, 30, 0), new StaterManager.Type[] { StaterManager.Type.EquipmentGacha });
                gi.Info.text = CommonData.Instance.TranslatedString(5000730);
                gi.Price.text = CommonData.Instance.GetGachaData(Game.GachaType.Equipment).fees[0].price.ToString();

                if (!useCNConfig)
                {
                    gi.Title.text = CommonData.Instance.TranslatedString(5000705);
                    gi.Topinfo.enabled = false;
                    gi.TopBG.enabled = false;
                }
                else
                {
                    if (CommonData.Instance.GameSettings.GachaBonusItem != null && CommonData.Instance.GameSettings.GachaBonusItem.Count != 0)
                        gi.Title.text = string.Format(MainUIGeneral.FormatString(5000769), CommonData.Instance.TranslatedString(CommonData.Instance.GameSettings.GachaBonusItem[2]));
                    else
                        gi.Title.text = CommonData.Instance.TranslatedString (5000702);

                    gi.Title.applyGradient = true;
                    gi.Title.fontSize = 26;
                    gi.Topinfo.enabled = true;
                    gi.TopBG.enabled = true;
                    gi.Topinfo.text = CommonData.Instance.TranslatedString(5000773);
                }

			gi.DragonIcon.mainTexture = Resources.Load("Texture/UI/kf_k08_p07_1") as Texture;
                // Equipment items show the light and both store effects, with a 72x52 icon scaled
                // to 0.7.
                gi.light.SetActive(true);
                gi.PriceIcon.spriteName = "kf_n1_p006";
                gi.PriceIcon.width = 72;
                gi.PriceIcon.height = 52;
                gi.PriceIcon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                gi.ShowPrice();
                gi.StoreSFX.SetActive(true);
                gi.GoldStoreSFX.SetActive(true);
                break;
            case ItemType.general:
                SetupBtn(gi.Btn, 5000742, "general");
			gi.Info.text = CommonData.Instance.TranslatedString (5000729);
			// General items take their price from fees[1], not fees[0].
			gi.Price.text = CommonData.Instance.GetGachaData (Game.GachaType.General).fees [1].price.ToString ();
                if (!useCNConfig)
                {
                    gi.Title.text = CommonData.Instance.TranslatedString(5000703);
                    gi.Topinfo.enabled = false;
                    gi.TopBG.enabled = false;
                }
                else
                {
                    if (CommonData.Instance.GameSettings.GachaBonusItem != null && CommonData.Instance.GameSettings.GachaBonusItem.Count != 0)
                        gi.Title.text = string.Format(MainUIGeneral.FormatString(5000770), CommonData.Instance.TranslatedString(CommonData.Instance.GameSettings.GachaBonusItem[3]));
                    else
                        gi.Title.text = CommonData.Instance.TranslatedString (5000703);

                    gi.Title.applyGradient = true;
                    gi.Title.fontSize = 26;
                    gi.Topinfo.enabled = true;
                    gi.TopBG.enabled = true;
                    gi.Topinfo.text = CommonData.Instance.TranslatedString(5000774);
                }
			gi.DragonIcon.mainTexture = Resources.Load("Texture/UI/kf_k08_p07_1") as Texture;

                gi.light.SetActive(true);
                // General items show cards instead of a price, filled in when the soul box
                // arrives.
                gi.ShowCard();

                // The callback runs once GetSoulBox finishes and does nothing when ok is false.
                Gacha.GetSoulBox(delegate (bool ok)
                {
                    if (ok)
                    {
                        soulBox = Gacha.soulBox;



                        // Builds four card heads from soulBox[0..3] under the item. Example x
                        // positions: 93, then 83 - 60 * i, giving 23, -37 and -97.
                        for (int i = 0; i < 4; i++)
                        {
                            headIcon = NGUITools.AddChild(gi.gameObject, CardPrefabs).GetComponent<CardButton>();
                            headIcon.parent = widgetCollector.gameObject;
                            if (i == 0)
                            {
                                headIcon.transform.localPosition = new Vector3(93f, -102f, 0f);
                                headCardBtn = headIcon;
                                // Only the first card gets its click redirected, 0.5 s later, to
                                // OnCardBtnClick.
                                StartCoroutine(RunChangeClickEvent(0.5f));
                            }
                            else
                            {
                                headIcon.transform.localPosition = new Vector3(83f + (-60f) * i, -102f, 0f);
                            }
                            headIcon.transform.localScale = new Vector3(0.55f, 0.55f, 0.55f);

                            SortType sortType = SortType.Rank;    //暂定为等级
                            CardButton.Property property = new CardButton.Property();
                            property.card = MainUIGeneral.GenerateDefaultCard(soulBox[i], false);
                            property.enableState = CardEnable.Normal;
                            property.isUsing = false;
                            property.sortType = sortType;
                            property.isLockShow = false;

                            headIcon.ShowCardButton(property);
                        }
                    }
                }
                );

                break;
            case ItemType.silver:
                SetupBtn(gi.Btn, 5000741, "silver");
                UIBottomStater.Show(gi.Btn, new Vector3(85, 30, 0), new StaterManager.Type[] { StaterManager.Type.SilverGacha });
                gi.Info.text = CommonData.Instance.TranslatedString(5000759);

                // A missing silver coin gacha entry leaves the price blank rather than reading
                // fees.
                if (CommonData.Instance.GetGachaData(Game.GachaType.SilverCoin) != null)
                {
                    gi.Price.text = CommonData.Instance.GetGachaData(Game.GachaType.SilverCoin).fees[0].price.ToString();
                }
                else
                {
                    gi.Price.text = string.Empty;
                }

                if (!useCNConfig)
                {
                    gi.Title.text = CommonData.Instance.TranslatedString(5000756);
                    gi.Topinfo.enabled = false;
                    gi.TopBG.enabled = false;
                }
                else
                {
                    if (CommonData.Instance.GameSettings.GachaBonusItem != null && CommonData.Instance.GameSettings.GachaBonusItem.Count != 0)
                        gi.Title.text = string.Format(MainUIGeneral.FormatString(5000768), CommonData.Instance.TranslatedString(CommonData.Instance.GameSettings.GachaBonusItem[1]));
                    else
                        gi.Title.text = CommonData.Instance.TranslatedString(5000756);

                    gi.Title.applyGradient = true;
                    gi.Title.fontSize = 26;
                    gi.Topinfo.enabled = true;
                    gi.TopBG.enabled = true;
                    gi.Topinfo.text = CommonData.Instance.TranslatedString(5000772);
                }
                // The white-to-gray gradient is set after either title branch, so silver always
                // uses it.
                gi.Title.gradientTop = Color.white;
                gi.Title.gradientBottom = Color.gray;

			gi.DragonIcon.mainTexture = Resources.Load("Texture/UI/kf_k08_p05_1") as Texture;
                gi.light.SetActive(true);

                gi.PriceIcon.spriteName = "kf_n1_p005";
                gi.PriceIcon.width = 62;
                gi.PriceIcon.height = 66;
                gi.PriceIcon.transform.localScale = new Vector3(0.7f, 0.7f, 1);
                gi.ShowPrice();
                gi.StoreSFX.SetActive(true);
                // Silver items show the store effect but not the gold store effect.
                gi.GoldStoreSFX.SetActive(false);

                break;
        }
    }
    IEnumerator RunChangeClickEvent(float wt)
    {
        yield return new WaitForSeconds(wt);
        // Acts on whichever head card headCardBtn refers to when the wait ends.
        headCardBtn. ChangeCardButtonMessage (gameObject, "OnCardBtnClick");

    }
    private void Update()
    {


        if (Game.PlayerData.Instance.vipLevel >= CommonData.Instance.GameSettings.SpecialGachaOpen)
        {
        }

        // After CleanPart, the getters return null, so both blocks stop running until the page is
        // rebuilt.
        if (EquipmentPrice != null && EquipmentTime != null)
        {
            StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.EquipmentGacha });
            // The cast drops fractions, so 0.7 s left counts as 0. With time left, the ticket
            // count or the price is shown with Main's timer text.
            if ((int)Game.PlayerData.Instance.gachaCooldown[Game.GachaType.Equipment].TotalSeconds > 0)
            {
                EquipmentPrice.text = (Game.GameApp.Instance.SelfData.FreeEquipmentTicket> 0) ? Game.GameApp.Instance.SelfData.FreeEquipmentTicket.ToString() : CommonData.Instance.GetGachaData(Game.GachaType.Equipment).fees[0].price.ToString();
                EquipmentTime.text = Main.Instance.equipmentTime;
            }
            else if(!Game.GameApp.Instance.SelfData.NewbieGachaRecord)
            {
                EquipmentPrice.text = CommonData.Instance.GetGachaData(Game.GachaType.Equipment).fees[0].price.ToString();
                EquipmentTime.text = CommonData.Instance.TranslatedString(5000754);
            }
            else if (Main.Instance.equipmentGachaCoolTime <= 0)
            {
                EquipmentPrice.text = CommonData.Instance.TranslatedString(5000733);
                EquipmentTime.text = string.Empty;
            }
            // Runs every frame, so the ticket icon shows only while tickets exist and the cooldown
            // is running. Otherwise the 54x39 coin sprite replaces it.
            if(Game.GameApp.Instance.SelfData.FreeEquipmentTicket > 0 && Main.Instance.equipmentGachaCoolTime>0)
            {
                EquipmentCoinIcon.GetComponent<UISprite>().spriteName = "ticket00";
                EquipmentCoinIcon.GetComponent<UISprite>().width = 64;
                EquipmentCoinIcon.GetComponent<UISprite>().height = 70;
            }
            else
            {
                EquipmentCoinIcon.GetComponent<UISprite>().spriteName = "kf_n1_p006";
                EquipmentCoinIcon.GetComponent<UISprite>().width = 54;
                EquipmentCoinIcon.GetComponent<UISprite>().height = 39;
            }
        }

        // Friend counterpart of the equipment block, without ticket handling.
        if (FriendPrice != null && FriendTime != null)
        {
            StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.FriendGacha });
            if ((int)Game.PlayerData.Instance.gachaCooldown[Game.GachaType.Friendship].TotalSeconds > 0)
            {
                FriendPrice.text = CommonData.Instance.GetGachaData(Game.GachaType.Friendship).fees[0].price.ToString();
                FriendTime.text = Main.Instance.friendTime;
            }
            else if (!Game.GameApp.Instance.SelfData.NewbieGachaRecord)
            {
                FriendPrice.text = CommonData.Instance.GetGachaData(Game.GachaType.Friendship).fees[0].price.ToString();
                FriendTime.text = string.Empty;
            }
            else if (Main.Instance.friendGachaCoolTime <= 0)
            {
                FriendPrice.text = CommonData.Instance.TranslatedString(5000733);
                FriendTime.text = string.Empty;
            }
        }
    }

    void GachaBtnPos()
    {
        if (Game.PlayerData.Instance.vipLevel >= CommonData.Instance.GameSettings.SpecialGachaLook)
        {
            if (FriendBtn != null)
            {
                TweenPosition.Begin(FriendBtn, 0.2f, new Vector3(-310f, -231f, 0));
                TweenPosition fTTP = FriendBtn.GetComponent<TweenPosition>();
                fTTP.animationCurve = new AnimationCurve(new Keyframe[] {
				new Keyframe (0f, 0f, -1f, 1f),
				new Keyframe (0.9f, 1f),	
				new Keyframe (1f, 0.99f, -1f, 1f)
			});
            }

            if (EquipmentBtn != null)
            {
                TweenPosition.Begin(EquipmentBtn, 0.2f, new Vector3(-10F, -231f, 0));
                TweenPosition eETP = EquipmentBtn.GetComponent<TweenPosition>();
                eETP.delay = .15f;
                eETP.animationCurve = new AnimationCurve(new Keyframe[] {
				new Keyframe (0f, 0f, -1f, 1f),
				new Keyframe (0.9f, 1f),	
				new Keyframe (1f, 0.99f, -1f, 1f)
			});
            }
        }
        else
        {
            if (FriendBtn != null)
            {
                TweenPosition.Begin(FriendBtn, 0.2f, new Vector3(-190f, -231f, 0));
                TweenPosition fTTP = FriendBtn.GetComponent<TweenPosition>();
                fTTP.animationCurve = new AnimationCurve(new Keyframe[] {
				new Keyframe (0f, 0f, -1f, 1f),
				new Keyframe (0.9f, 1f),	
				new Keyframe (1f, 0.99f, -1f, 1f)
			});
            }

            if (EquipmentBtn != null)
            {
                TweenPosition.Begin(EquipmentBtn, 0.2f, new Vector3(176F, -231f, 0));
                TweenPosition eETP = EquipmentBtn.GetComponent<TweenPosition>();
                eETP.delay = .15f;
                eETP.animationCurve = new AnimationCurve(new Keyframe[] {
				new Keyframe (0f, 0f, -1f, 1f),
				new Keyframe (0.9f, 1f),	
				new Keyframe (1f, 0.99f, -1f, 1f)
			});
            }
        }
    }

    /// <param name='button'>
    /// Button.
    /// </param>
    /// <param name='textID'>
    /// Text I.
    /// </param>
    /// <param name='courseNumber'>
    /// Course number.
    /// </param>
    void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        // The button needs a child named "ButtonLabel". The click is routed to OnBtnClicked on
        // this object, and the tutorial key is the "gachapage" page plus courseNumber.
        button.transform.FindChild("ButtonLabel").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(button, "gachapage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    void SetupPrepaidGiftButton(GameObject parent)
    {
        PrepaidGiftButton prepaidGiftBtn = PrepaidGiftButton.Show(parent, new Vector3(-431.0f, 155.0f, 0.0f), string.Empty);
        MainUIGeneral.AddUIButtonSoundPlayer(prepaidGiftBtn.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(prepaidGiftBtn.gameObject, gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(prepaidGiftBtn.gameObject, "gachaPage", "prePaidGiftBtn");
        MainUIGeneral.AddDoubleClickPreventer(prepaidGiftBtn.gameObject);
    }

    private void OnPrepaidGiftClick(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
    }

    public void OnLeaveCompleted_PrepaidGift()
    {
        FakeHiding();
        manager.PushPage("StoreGiftPage");
    }

    /// <summary>
    /// 设置动画
    /// </summary>
    void SetupAnimations()
    {
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(contentsAni[0], "enter");
            contents.animation.AddClip(contentsAni[1], "leave");
        }
    }


    /// <summary>
    /// 隐藏页面/切换页面前释放
    /// </summary>
    void FakeHiding()
    {
        // Destroy takes effect at the end of the frame, while CleanPart clears the references
        // right away.
        if (aniTop != null)
            Destroy(aniTop);
        if (contents != null)
            Destroy(contents);
        CleanPart();
    }

    /// <summary>
    /// 清除代码
    /// </summary>
    void CleanPart()
    {
        // A null contents makes the next SetupUIWidgets rebuild everything. A null widgetCollector
        // makes every UI getter return null.
        contents = null;
        widgetCollector = null;
    }

    /// <summary>
    /// Cleans up.
    /// </summary>
    void CleanUp()
    {
        CleanPart();
        // Also drops panel, so the next Show creates a new one.
        panel = null;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    /// 
    void Start()
    {

    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);//清除所有对本脚本的引用
    }

    /// <summary>
    /// Holds the UIPanel that PagePanel returns. It survives FakeHiding and is removed by Hide.
    /// </summary>
    private GameObject panel;
    /// <summary>
    /// Root of the page widgets. Null means the page is not built.
    /// </summary>
    private GameObject contents;
    WidgetsCollector widgetCollector;
    #region sys op

    UIPageManager manager;

    #endregion
    #endregion
    /// <summary>
    /// Maps a hundred-rounded card ID to the first ID in that hundred with Version_series &gt; 0.
    /// Built in Show and read in OnCardBtnClick.
    /// </summary>
    Dictionary<int, int> DicQuality = new Dictionary<int, int>();

    int m_iCamp;
    GameObject aniTop;
    /// <summary>
    /// Scroll-list items. When it is empty, the fixed-button paths in OnBtnClicked and
    /// ChangeSFXStatus are used.
    /// </summary>
    private List<GameObject> itemList = new List<GameObject>();
    bool useCNConfig;
    /// <summary>
    /// First soul-box card of a general item. Its click is redirected after a short delay.
    /// </summary>
    CardButton headCardBtn;
    /// <summary>
    /// Set by CheckShowGacha and read by SetupMain to decide which gachas appear.
    /// </summary>
    bool showFriendGacha;
    bool showEquipmentGacha;
    bool showGeneralGacha;
    bool showSilverGacha;

}
