/*
 * Shows where a card or fragment can be obtained, and how many fragments the player holds against
 * how many are needed. SetupUIWidgets builds an NGUI panel under the top frame and a contents
 * node. SetupMain loads the DropGuideContent prefab, whose WidgetsCollector supplies every widget
 * by fixed index. The LoadCard coroutine then fills in the counter, up to three drop-level
 * buttons, and either a hint text or a rank-up source card. Clicks go through OnBtnClicked, which
 * leaves, opens the rank-up page, rebuilds the view for another card, or enters a level. The
 * cardShowInfo setter and Hide use liCards as a history stack, and the chosen level group and
 * level are written into Main.Instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A page driven by UIPageManager. Show and BackShow build the view, Hide tears it down, and
/// FakeHiding removes only the contents while keeping the panel.
/// </summary>
public class DropGuidePage : UIPageManager.UIPage
{
    #region fields
    /// <summary>
    /// 目前主畫面所顯示的卡片是哪張
    /// </summary>
    private Game.Card _CardShowInfo;

    /// <summary>
    /// Card whose fragment counts and soul-change window are shown. It is read separately from
    /// cardShowInfo, so the two can differ: choosing an unowned rank-up source replaces
    /// cardShowInfo but leaves NowCard unchanged.
    /// </summary>
    public Game.Card NowCard;

    /// <summary>
    /// 主畫面所顯示的卡片是哪張 
    /// </summary>
    public Game.Card cardShowInfo
    {
        get { return _CardShowInfo; }
        // Every assignment appends to liCards, even if the same card is assigned again. Hide
        // removes one entry per call, and BackShow restores the top entry.
        set { liCards.Add(value); _CardShowInfo = value; }
    }

    public List<Game.Card> CardList
    {
        // Built anew by MainUIGeneral on each access, not cached here.
        get { return MainUIGeneral.GetCardAlbumList(); }
    }

    /// <summary>
    /// 主畫面顯示過的卡片
    /// </summary>
    public List<Game.Card> liCards = new List<Game.Card>();

    /// <summary>
    /// 卡片的prefab
    /// </summary>
    public GameObject cardPref;

	/// <summary>
    /// 要打開的PopPage的父物件
    /// </summary>
	public GameObject PopPagePrefabs;

    /// <summary>
    /// Object destroyed when a level page is entered. OnCloseSoulChangeWindow replaces it with the
    /// surpass page's contents.
    /// </summary>
    public GameObject CardInfoObj;

    /// <summary>
    /// Hidden three frames after SetupMain runs, then shown again and released in Hide.
    /// </summary>
    public GameObject contingenObj;

	/// <summary>
    /// UIPage名稱 
	/// 請盡量不要只取類別名稱, 否則其他Project若是有引用此UIPage 
	/// 就很難再取名該Project某UIPage類別的類別名稱
	/// </summary>
    public override string Name { get { return "DropGuidePage"; } }
    #endregion fields

    #region Levels
    /// <summary>
    /// Reads and writes the shared current level group on Main.Instance, so other pages see what is
    /// chosen here. The local of the same name in LoadCard shadows it.
    /// </summary>
    Game.LevelGroup levelGroup
    {
        get { return Main.Instance.CurrentLevelGroup; }
        set { Main.Instance.CurrentLevelGroup = value; }
    }
    /// <summary>
    /// Shared current level on Main.Instance. OnBtnClicked sets it before entering a level and sets
    /// it to null when entry is refused.
    /// </summary>
    Game.Level level
    {
        get { return Main.Instance.CurrentLevel; }
        set { Main.Instance.CurrentLevel = value; }
    }
    #endregion Levels

    #region Pages
    /// <summary>
    /// Keeps the page passed in so OnCloseSoulChangeWindow can call BackShow with it later.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        _uiCardInfoPage = p;
        topframe = Main.Instance.topFrame;
        SetupUIWidgets(p.PagePanel.gameObject);
    }
    /// <summary>
    /// Restores the most recently shown card from liCards, or keeps the current one if the list is
    /// empty. The view is rebuilt only if contents was cleared by FakeHiding or Hide.
    /// </summary>
    public override void BackShow(UIPageManager.UIPage p)
    {
        if (liCards.Count > 0)
        {
            _CardShowInfo = liCards[liCards.Count - 1];
        }
        topframe = Main.Instance.topFrame;
        SetupUIWidgets(p.PagePanel.gameObject);
        topframe.PushTopObj();
    }
    /// <summary>
    /// Order matters: the contingent object is restored before its reference is cleared, and the
    /// panel is destroyed before CleanUp drops the references to it. The history pop at the end
    /// undoes one cardShowInfo assignment.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.topFrame.namecamera.enabled = true;
        if (contingenObj != null)
        {
            contingenObj.SetActive(true);
            contingenObj = null;
        }
        // Destroying the panel also removes contents, which is its child. CleanUp then sets panel
        // to null so the next SetupUIWidgets creates a new one.
        Destroy(panel);
        CleanUp();
        if (liCards.Count > 0)
        {
            liCards.RemoveAt(liCards.Count - 1);
        }
    }
    #endregion Pages

    #region UIPage
    /// <summary>
    /// Created lazily in SetupUIWidgets under the top frame's panel. FakeHiding keeps it, and Hide
    /// destroys it.
    /// </summary>
    private GameObject panel;
    /// <summary>
    /// panel節點下所有顯示訊息的節點；
    /// Hide()時 刪除
    /// </summary>
    private GameObject contents;
    /// <summary>
    /// 得到此UIPage所建立的panel
    /// </summary>
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    /// <summary>
    /// 於SetupPagePrefab()最後會執行，
    /// 可以於此進行一些提供 UIPageManager.Show()呼叫使用的初始化動作
    /// </summary>
    /// <param name="manager">管理此UIPage物件的UIPageManager實例</param>
    public override void Initialize(UIPageManager manager)
    {
        // Stored for navigation: PushPage, PopPage, PopPagesTo and GetPrePage are all called on
        // it.
        this.manager = manager;
    }
    #endregion UIPage

    #region widgetCollector


    /// <summary>
    /// Indices 0 to 18 must match the order of the prefab's WidgetsCollector.collects. Accessors
    /// typed as GameObject return null when widgetCollector is gone. Those that fetch a component
    /// dereference it directly and throw in that case.
    /// </summary>
    UILabel CardName
    {
        get { return (widgetCollector.collects[0] as GameObject).GetComponent<UILabel>(); }

    }


    /// <summary>
    /// 卡片名字字尾敘述
    /// </summary>
    UILabel InfoLabel
    {
        get { return (widgetCollector.collects[1] as GameObject).GetComponent<UILabel>(); }
    }

    /// <summary>
    /// 卡片的位置
    /// </summary>
    GameObject CardPos
    {
        get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; }
    }

    /// <summary>
    /// 碎片取得地方1
    /// </summary>
    GameObject LevelBtn1
    {
        get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; }
    }

    /// <summary>
    /// 碎片取得地方2
    /// </summary>
    GameObject LevelBtn2
    {
        get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null; }
    }

    /// <summary>
    /// 碎片取得地方3
    /// </summary>
    GameObject LevelBtn3
    {
        get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null; }
    }

    /// <summary>
    /// Root that is scaled in and out with tweens. The card buttons are created as its children.
    /// </summary>
    GameObject DropGuideObj
    {
        get { return widgetCollector ? widgetCollector.collects[6] as GameObject : null; }
    }

    /// <summary>
    /// 離開按鈕
    /// </summary>
    GameObject LeaveBtn
    {
        get { return widgetCollector ? widgetCollector.collects[7] as GameObject : null; }
    }
    /// <summary>
    /// 無消息Label
    /// </summary>
    UILabel NoDrop
    {
        get { return (widgetCollector.collects[8] as GameObject).GetComponent<UILabel>(); }
    }
    /// <summary>
    /// 碎片數／張數
    /// </summary>
    UILabel EXPStatus
    {
        get { return (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>(); }
    }

    /// <summary>
    /// Sprite底圖 
    /// </summary>
    UISprite EXPSprite
    {
        get { return (widgetCollector.collects[10] as GameObject).GetComponent<UISprite>(); }
    }

    /// <summary>
    /// 要升階的卡片位置
    /// </summary>
    GameObject RankUpCardPos
    {
        get { return widgetCollector ? widgetCollector.collects[11] as GameObject : null; }
    }
    /// <summary>
    /// 升階訊息
    /// </summary>
    UILabel RankUpInfo
    {
        get { return (widgetCollector.collects[12] as GameObject).GetComponent<UILabel>(); }
    }

    /// <summary>
    /// 升階按鈕
    /// </summary>
    GameObject RankUpBtn
    {
        get { return widgetCollector ? widgetCollector.collects[13] as GameObject : null; }
    }

    /// <summary>
    /// 靈魂交換按鈕
    /// </summary>
    UIButton SoulChangeBtn
    {
        get { return (widgetCollector.collects[14] as GameObject).GetComponent<UIButton>(); }
    }

    /// <summary>
    /// 關閉按鈕 Store[15]
    /// </summary>
    GameObject CloseBtn
    {
        get { return widgetCollector ? widgetCollector.collects[15] as GameObject : null; }
    }
    /// <summary>
    /// 無消息2 Label
    /// </summary>
    UILabel NoDrop2
    {
        get { return (widgetCollector.collects[16] as GameObject).GetComponent<UILabel>(); }
    }
    /// <summary>
    /// 無消息3 Label
    /// </summary>
    UILabel NoDrop3
    {
        get { return (widgetCollector.collects[17] as GameObject).GetComponent<UILabel>(); }
    }
    /// <summary>
    /// 無消息4 Label
    /// </summary>
    UILabel NoDrop4
    {
        get { return (widgetCollector.collects[18] as GameObject).GetComponent<UILabel>(); }
    }
    #endregion widgets

    #region reference to other components

    private UIPageManager manager;
    /// <summary>
    /// Set by SetupMain and ResetSetupMain and cleared by CleanPart. LoadCard checks it after its
    /// first yield to detect a teardown.
    /// </summary>
    private WidgetsCollector widgetCollector;
    public TopFrame topframe;

    #endregion references

    #region internal
    /// <summary>
    /// 設置 UI節點上每個按鈕及其事件
    /// </summary>
    public void SetupUIWidgets(GameObject parent)
    {

        // A non-null contents is the only signal that the view is already built. FakeHiding and
        // CleanUp clear it so the next Show or BackShow builds again.
        if (contents != null)//代表之前已設置好。
        {
            return;
        }

        // The panel survives FakeHiding, so a re-show reuses it and only the contents are rebuilt.
        if (panel == null)
        {
            panel = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject);
            panel.name = "DropGuidePagePanel";
            panel.AddComponent<UIPanel>();
            panel.layer = LayerMask.NameToLayer("Default");
        }

        // 檢查背包空位，Normal卡不算
        List<Game.Card> normalList = new List<Game.Card>();
        // General cards are counted so they can be excluded from the capacity check.
        foreach (Game.Card card in Game.GameApp.Instance.SelfData.CardAlbum.Values)
        {
			if (card.Info.Type == Game.CardType.General)
			{
				normalList.Add(card);
			}
        }
		
		// Example: 55 album cards, 10 of them General, capacity 45 gives 45 >= 45, so the page
		// refuses to build. FakeHiding leaves the panel in place, so PagePanel can still host the
		// message box. Its OK action is GotoMainPage.
		if (Game.GameApp.Instance.SelfData.CardAlbum.Count - normalList.Count >= Game.GameApp.Instance.SelfData.CardCapacity)
		{
			this.FakeHiding();
			UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5000032);
            info.okString = CommonData.Instance.TranslatedString(5000014);
			Action[] call = {GotoMainPage};
			UIMessageBox.Show(info, this.PagePanel, call);
			return;
		}

        // -1 means no top-frame button is selected. Otherwise that button's normal sprite name is
        // copied into its hover, pressed and disabled states and into its child sprite, so it
        // looks the same in every state.
        if (Main.Instance.ChangeTopSpriteID != -1)
        {
            string temp = topframe.underlineButtons[Main.Instance.ChangeTopSpriteID].gameObject.GetComponent<UIImageButton>().normalSprite;
            topframe.underlineButtons[Main.Instance.ChangeTopSpriteID].gameObject.GetComponent<UIImageButton>().normalSprite = topframe.underlineButtons[Main.Instance.ChangeTopSpriteID].gameObject.GetComponent<UIImageButton>().hoverSprite = temp;
            topframe.underlineButtons[Main.Instance.ChangeTopSpriteID].gameObject.GetComponent<UIImageButton>().pressedSprite = topframe.underlineButtons[Main.Instance.ChangeTopSpriteID].gameObject.GetComponent<UIImageButton>().disabledSprite = temp;
            topframe.underlineButtons[Main.Instance.ChangeTopSpriteID].gameObject.transform.GetComponentInChildren<UISprite>().spriteName = temp;
        }

        // Fresh container at the panel origin. Everything SetupMain creates goes under it, so
        // destroying it clears the whole view.
        contents = NGUITools.AddChild(panel);
        contents.name = "DropGuideContents";
        contents.transform.localPosition = Vector3.zero;
        SetupMain();
    }

    private void GotoMainPage()
    {        
        // Clears the stack down to index 0 before pushing MainPage, so this page does not stay
        // underneath.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }
    #endregion internal

    #region SetupUI
    private void SetupMain()
    {
        // The prefab is loaded from Resources and instantiated again on every build. It is placed
        // at (0, -60, -30), and its DropGuideObj grows from 0.01 to 0.9 scale over 0.2 s.
        GameObject main = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/DropGuideContent") as GameObject);
        widgetCollector = main.GetComponent<WidgetsCollector>();
        widgetCollector.gameObject.transform.localPosition = new Vector3(0, -60, -30);
        DropGuideObj.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(DropGuideObj, 0.2f, new Vector3(0.9f, 0.9f, 0.9f));
        // Started by name because ResetSetupMain stops it with StopCoroutine("LoadCard"), which in
        // Unity only stops coroutines that were started by name.
        StartCoroutine("LoadCard");
        // Waits three frames before hiding the contingent object. A null check is needed because
        // Hide may already have cleared it.
        CDaemon.CallAfterFrames(3, () =>
        {
            if (contingenObj != null)
            {
                contingenObj.SetActive(false);
            }
        });
		
		// Escape triggers CloseBtn. Only SetupMain adds this component; ResetSetupMain builds its
		// prefab instance without it.
		KeyBindButton escKeyBindButton = CloseBtn.AddComponent<KeyBindButton>();
		escKeyBindButton.Initialize(this.gameObject, KeyCode.Escape);
    }
    /// <summary>
    /// Called through Invoke 0.3 s after a rank-up source is chosen, once the shrink tween has
    /// finished. It stops a LoadCard still waiting for its frame, drops the old prefab instance,
    /// and builds a new one for the new cardShowInfo.
    /// </summary>
    private void ResetSetupMain()
    {
        StopCoroutine("LoadCard");
        // DropGuideObj is null when widgetCollector is already gone, which guards the Destroy.
        if (DropGuideObj != null)
        {
            GameObject.Destroy(widgetCollector.gameObject);
            widgetCollector = null;
        }

        GameObject main = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/DropGuideContent") as GameObject);
        widgetCollector = main.GetComponent<WidgetsCollector>();
        widgetCollector.gameObject.transform.localPosition = new Vector3(0, -60, -30);
        DropGuideObj.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(DropGuideObj, 0.2f, new Vector3(0.9f, 0.9f, 0.9f));
        StartCoroutine("LoadCard");
    }

    /// <summary>
    /// Requires NowCard to be set. The button is shown only when the album holds a card whose
    /// InfoID equals NowCard's Info.ID. The click handler is added to a button in the prefab
    /// instance that was just created.
    /// </summary>
    private void SetSoulChangeBtn()
    {
        if (Game.GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == NowCard.Info.ID) != null)
        {
            SoulChangeBtn.gameObject.SetActive(true);
            SoulChangeBtn.onClick.Add(new EventDelegate(this, "OnsoulChangeBtnClicked"));
        }
        else
        {
            SoulChangeBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The first yield waits one frame after the prefab is instantiated. The view can be torn down
    /// during that frame, so the check after it is needed.
    /// </summary>
    IEnumerator LoadCard()
    {
        yield return null;

        // Unity's overloaded == makes this true once the component has been destroyed, so a page
        // closed during the wait stops here.
        if (this == null || gameObject == null || widgetCollector == null)
        {
            yield break;
        }

        SetSoulChangeBtn();
        listData = new List<Game.LevelInfo>();
        DropList = new List<Game.LevelInfo>();
        InfoLabel.text = CommonData.Instance.TranslatedString(5020101);

        
        //Info
        if (NowCard != null)
        {
            // Sets nowSoul and needSoul for the counter text, for example "(12/30)". For a card,
            // nowSoul is looked up through the card's fragment ID; for a fragment, through its own
            // ID.
            if (NowCard.Info.Type != Game.CardType.Fragment)
            {
                //非碎片
                if (NowCard.ID != "-1")
                {
                    // An ID other than "-1" is a real held card. The amount needed depends on
                    // which star range it is in.
                    nowSoul = Game.GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(NowCard.Info.ID).FragmentID];
                    //當卡牌是普通卡
                    if (NowCard.Star < CommonData.Instance.GameSettings.StarLimit)
                    {
                        // Below StarLimit, the cost is the surpass cost for the next star.
                        needSoul = CommonData.Instance.GameSettings.SurpassFragment(NowCard.Star + 1);
                        EXPStatus.text = "(" + nowSoul + "/" + needSoul + ")";
                    }
                    //當卡牌已經是覺醒卡
                    else if (Game.GameApp.Instance.SelfData.WakeupStarLimit > CommonData.Instance.GameSettings.StarLimit && NowCard.Star < Game.GameApp.Instance.SelfData.WakeupStarLimit)
                    {
                        // Wakeup data is keyed by the InfoID with its last two digits replaced by
                        // the wakeup level. Example: InfoID 12345 with Wakeup 2 gives 12345 / 100
                        // * 100 + 2 = 12302.
                        Game.WakeupData CardWakeUPData = CommonData.Instance.WakeupDataTable.GetWakeupData(NowCard.InfoID / 100 * 100 + NowCard.Wakeup);
                        needSoul = CardWakeUPData.Amount[0];
                        EXPStatus.text = "(" + nowSoul + "/" + needSoul + ")";
                    }
                    else
                    {
                        EXPStatus.text = "(" + nowSoul + "/" + "MAX)";
                    }

                }
                else//那張卡牌在背包中不存在過
                {
                    // For a card that was never held, the cost is the summon cost at its base
                    // star.
                    needSoul = CommonData.Instance.GameSettings.SummonFragment(NowCard.Star);
                    nowSoul = Game.GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(NowCard.Info.ID).FragmentID];
                    EXPStatus.text = "(" + nowSoul + "/" + needSoul + ")";
                }
            }
            else
            {
                //碎片
                needSoul = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(NowCard.Info.ID), false).Star);
                // A fragment's cost is the summon cost of the default card it maps to, and the
                // count held is indexed by the fragment's own ID.
                nowSoul = Game.GameApp.Instance.SelfData.fragment[NowCard.Info.ID];
                EXPStatus.text = "(" + nowSoul + "/" + needSoul + ")";
            }
        }



        // The counter and its background stay visible only for fragments, even though the text was
        // filled above. cardShowInfo must be non-null.
        if (cardShowInfo.Info.Type != Game.CardType.Fragment)
        {
            EXPStatus.enabled = false;
            EXPSprite.enabled = false;
        }

        GameObject[] LevelButton = { LevelBtn1, LevelBtn2, LevelBtn3 };

        // With drop levels listed for this card, the buttons are filled. Otherwise the else branch
        // shows an obtain hint or the rank-up source card.
        if (CommonData.Instance.LevelTable.DropLevel.ContainsKey(cardShowInfo.Info.ID))
        {
            listData = CommonData.Instance.LevelTable.DropLevel[cardShowInfo.Info.ID];
            //當存在Version6時
            bool HaveType6 = false;
            // Filters listData into DropList in order. Only the first group that is both Type 6
            // and Version 6 is kept, and Type 2 or negative-Version groups are dropped. Example:
            // [A(T6 V6), B(T0 V1), C(T6 V6), D(T2)] gives [A, B].
            foreach (var check in listData)
            {
                if (CommonData.Instance.LevelGroupTable.Data[check.LevelGroupID].Type == 6 && CommonData.Instance.LevelGroupTable.Data[check.LevelGroupID].Version == 6)
                {
                    if (!HaveType6)
                    {
                        DropList.Add(check);
                        HaveType6 = true;
                    }
                }
                else if (CommonData.Instance.LevelGroupTable.Data[check.LevelGroupID].Type != 2 && CommonData.Instance.LevelGroupTable.Data[check.LevelGroupID].Version >= 0)
                {
                    DropList.Add(check);
                }
            }

            // The shown card is drawn on the left at CardPos, with no lock or in-use marks.
            CardBtn = NGUITools.AddChild(DropGuideObj, cardPref);
            CardButton button = CardBtn.transform.GetComponent<CardButton>();
            if (button != null)
            {
                CardButton.Property prop = new CardButton.Property();
                prop.card = cardShowInfo;
                prop.enableState = CardEnable.Normal;
                prop.isUsing = false;
                prop.sortType = SortType.Rank;
                prop.isLockShow = false;
                button.ShowCardButton(prop, false);
            }
            CardBtn.transform.localPosition = CardPos.transform.localPosition;

            CardName.text = cardShowInfo.Info.Name;
            Color[] nameColors = new Color[] { Color.white, new Color(0f, 0.9019608f, 0f), new Color(0f, 0.5882353f, 1f), new Color(1f, 0.4313726f, 1f), new Color(0.9803922f, 1f, 0f), new Color(1f, 0.7058824f, 0f) };
            // Quality indexes six colours, so a Quality outside 0 to 5 throws here.
            CardName.color = nameColors[cardShowInfo.Info.Quality];

            //離開
            SetupBtn(LeaveBtn, "back");

            
            //關閉所有按鈕
            LevelButton[0].SetActive(false);
            LevelButton[1].SetActive(false);
            LevelButton[2].SetActive(false);
            // i is the next free button slot, at most 3. Type 6 and 4 groups are skipped unless
            // timed groups are open; a skip does not advance i, so the next entry takes that slot.
            int i = 0;
            foreach (var LevelInfo in DropList)
            {
                if (i >= 3)
                {
                    break;
                }

                Game.LevelGroup levelGroup = new Game.LevelGroup() { Info = CommonData.Instance.LevelGroupTable.GetInfo(LevelInfo.LevelGroupID), Status = Game.LevelStatus.Enabled };
                if (levelGroup.Info.Type != 6 && levelGroup.Info.Type != 4)
                {
                    LevelButton[i].SetActive(true);
                }
                else
                {
                    if (MainPage.OpenTimeLevelGroupList != null && MainPage.OpenTimeLevelGroupList.Count > 0)
                    {
                        LevelButton[i].SetActive(true);
                    }
                    else
                    {
                        continue;
                    }
                }


                // Example: DropList [T4 group, B] with no open timed groups skips T4, so slot 0
                // shows B and dropIndexOfButton[0] = 1. OnBtnClicked reads this map to find the
                // entry.
                dropIndexOfButton[i] = DropList.IndexOf(LevelInfo);

                Game.EnterLevelResult ResultGroup;
                // Both checks are computed here. The level result only affects groups that are not
                // Type 6.
                Game.PlayerData.Instance.EnterLevelGroupCheck(levelGroup.Info, out ResultGroup);
                Game.EnterLevelResult Result;
                Game.PlayerData.Instance.EnterLevelCheck(LevelInfo, out Result);

                string LevelName = string.Empty;

                if (levelGroup.Info.Type != 6)
                {
                    LevelName = LevelInfo.Name;
                }
                else
                {

                    // Timed-level names are cut at the first "-", for example "Boss-3" gives
                    // "Boss". The name must contain "-", because Remove(-1) throws.
                    LevelName = LevelInfo.Name.Remove(LevelInfo.Name.IndexOf("-"));
                }

                // A button is unlocked when the group check passes, the opening group is cleared,
                // and the player level meets the group's requirement. Type 6 also needs its group
                // to be open now, and other types need the level check to pass. The SetupBtn calls
                // differ only in isOk.
                if (ResultGroup == Game.EnterLevelResult.OK &&
                Game.GameApp.Instance.SelfData.IsLevelGroupClear(levelGroup.Info.m_GroupOpenTypeID) &&
                levelGroup.Info.m_GroupOpenLevel <= Game.GameApp.Instance.SelfData.Level)
                {
                    if (levelGroup.Info.Type == 6)
                    {
                        if (MainPage.OpenTimeLevelGroupList.Contains(levelGroup.Info.m_ID))
                        {
                            SetupBtn(LevelButton[i], LevelInfo.m_ID, CommonData.Instance.LevelGroupTable.Data[LevelInfo.LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[LevelInfo.LevelGroupID].Name, LevelName, "Btn" + (i + 1).ToString(), true);
                        }
                        else
                        {
                            SetupBtn(LevelButton[i], LevelInfo.m_ID, CommonData.Instance.LevelGroupTable.Data[LevelInfo.LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[LevelInfo.LevelGroupID].Name, LevelName, "Btn" + (i + 1).ToString(), false);
                        }
                    }
                    else if (Result == Game.EnterLevelResult.OK)
                    {
                        SetupBtn(LevelButton[i], LevelInfo.m_ID, CommonData.Instance.LevelGroupTable.Data[LevelInfo.LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[LevelInfo.LevelGroupID].Name, LevelName, "Btn" + (i + 1).ToString(), true);
                    }
                    else
                    {
                        SetupBtn(LevelButton[i], LevelInfo.m_ID, CommonData.Instance.LevelGroupTable.Data[LevelInfo.LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[LevelInfo.LevelGroupID].Name, LevelName, "Btn" + (i + 1).ToString(), false);
                    }
                }
                else
                {
                    SetupBtn(LevelButton[i], LevelInfo.m_ID, CommonData.Instance.LevelGroupTable.Data[LevelInfo.LevelGroupID].Type, CommonData.Instance.LevelGroupTable.Data[LevelInfo.LevelGroupID].Name, LevelName, "Btn" + (i + 1).ToString(), false);
                }
                i++;
            }

            // The hint label is chosen by DropList.Count, which counts every filtered entry and
            // not only the buttons shown. With 0 entries a fixed text is shown. With 1, 2, or 3 or
            // more, the label is NoDrop2, NoDrop3 or NoDrop4 respectively.
            if (DropList.Count == 0)
            {
                NoDrop.enabled = true;
                NoDrop.text = CommonData.Instance.TranslatedString(5000006);
            }
            else if (DropList.Count == 1)
            {
                // A hint is shown only when m_ItemSource is non-zero and does not resolve to a
                // card. -1 means the text ID comes from ItemSourceTable by InfoID; any other value
                // is itself the text ID.
                if (MainUIGeneral.GenerateDefaultCard(cardShowInfo.Info.m_ItemSource, false) == null && cardShowInfo.Info.m_ItemSource != 0)
                {
                    NoDrop2.enabled = true;
                    if (cardShowInfo.Info.m_ItemSource == -1)
                    {
                        NoDrop2.text = CommonData.Instance.TranslatedString(CommonData.Instance.ItemSourceTable.Data[cardShowInfo.InfoID].UIContentID);
                    }
                    else
                    {
                        NoDrop2.text = CommonData.Instance.TranslatedString(cardShowInfo.Info.m_ItemSource);
                    }
                }
            }
            else if (DropList.Count == 2)
            {
                if (MainUIGeneral.GenerateDefaultCard(cardShowInfo.Info.m_ItemSource, false) == null && cardShowInfo.Info.m_ItemSource != 0)
                {
                    NoDrop3.enabled = true;
                    if (cardShowInfo.Info.m_ItemSource == -1)
                    {
                        NoDrop3.text = CommonData.Instance.TranslatedString(CommonData.Instance.ItemSourceTable.Data[cardShowInfo.InfoID].UIContentID);
                    }
                    else
                    {
                        NoDrop3.text = CommonData.Instance.TranslatedString(cardShowInfo.Info.m_ItemSource);
                    }
                }
            }
            else if (DropList.Count >= 3)
            {
                if (MainUIGeneral.GenerateDefaultCard(cardShowInfo.Info.m_ItemSource, false) == null && cardShowInfo.Info.m_ItemSource != 0)
                {
                    NoDrop4.enabled = true;
                    if (cardShowInfo.Info.m_ItemSource == -1)
                    {
                        NoDrop4.text = CommonData.Instance.TranslatedString(CommonData.Instance.ItemSourceTable.Data[cardShowInfo.InfoID].UIContentID);
                    }
                    else
                    {
                        NoDrop4.text = CommonData.Instance.TranslatedString(cardShowInfo.Info.m_ItemSource);
                    }
                }
            }
        }
        else
        {
            // Without drop levels, the card is shown and all level buttons stay hidden. Below
            // that, either the obtain hint or the card it ranks up from is shown.
            isHave = false;//設定是否以持有搜尋卡，預設為false
            CardBtn = NGUITools.AddChild(DropGuideObj, cardPref);
            CardButton button = CardBtn.transform.GetComponent<CardButton>();
            if (button != null)
            {
                CardButton.Property prop = new CardButton.Property();
                prop.card = cardShowInfo;
                prop.enableState = CardEnable.Normal;
                prop.isUsing = false;
                prop.sortType = SortType.Rank;
                prop.isLockShow = false;
                button.ShowCardButton(prop, false);
            }
            CardBtn.transform.localPosition = CardPos.transform.localPosition;

            CardName.text = cardShowInfo.Info.Name;
            Color[] nameColors = new Color[] { Color.white, new Color(0f, 0.9019608f, 0f), new Color(0f, 0.5882353f, 1f), new Color(1f, 0.4313726f, 1f), new Color(0.9803922f, 1f, 0f), new Color(1f, 0.7058824f, 0f) };
            CardName.color = nameColors[cardShowInfo.Info.Quality];

            //離開
            SetupBtn(LeaveBtn, "back");
            //關閉所有按鈕
            LevelButton[0].SetActive(false);
            LevelButton[1].SetActive(false);
            LevelButton[2].SetActive(false);

            //沒有進化來源卡片時，顯示取得說明
            if (MainUIGeneral.GenerateDefaultCard(cardShowInfo.Info.m_ItemSource, false) == null && cardShowInfo.Info.m_ItemSource != 0)
            {
                NoDrop.enabled = true;
                if (cardShowInfo.Info.m_ItemSource == -1)
                {
                    NoDrop.text = CommonData.Instance.TranslatedString(CommonData.Instance.ItemSourceTable.Data[cardShowInfo.InfoID].UIContentID);
                }
                else
                {
                    NoDrop.text = CommonData.Instance.TranslatedString(cardShowInfo.Info.m_ItemSource);
                }
            }
            else
            {
                // m_ItemSource resolves to a card here. The first album card with a matching ID is
                // shown as owned and sets isHave. Otherwise the default card is shown disabled.
                // The rank-up button gets a different label in each case.
                RankUpCard = NGUITools.AddChild(DropGuideObj, cardPref);
                CardButton rankbutton = RankUpCard.transform.GetComponent<CardButton>();
                if (button != null)
                {
                    CardButton.Property prop = new CardButton.Property();
                    foreach (Game.Card card in CardList)
                    {
                        //比對卡片編號，有找到持有
                        if (MainUIGeneral.GenerateDefaultCard(cardShowInfo.Info.m_ItemSource, false).Info.ID == card.Info.ID)
                        {
                            prop.card = card;
                            prop.enableState = CardEnable.Normal;
                            RankUpBtn.SetActive(true);
                            SetupBtn(RankUpBtn, "rankUpBtn", 5020123);
                            isHave = true;
                            rankUpCard = card;
                            break;
                        }

                    }
                    if (isHave == false)//找不到持有
                    {
                        prop.card = MainUIGeneral.GenerateDefaultCard(cardShowInfo.Info.m_ItemSource, false);
                        prop.enableState = CardEnable.Disable;
                        RankUpBtn.SetActive(true);
                        SetupBtn(RankUpBtn, "rankUpBtn", 5020122);

                        //將可持有但沒有持有的卡片顯示出來
                        rankUpCard = MainUIGeneral.GenerateDefaultCard(cardShowInfo.Info.m_ItemSource, false);
                    }
                    prop.isUsing = false;
                    prop.sortType = SortType.Rank;
                    prop.isLockShow = false;
                    rankbutton.ShowCardButton(prop, false);
                }

                RankUpCard.transform.localPosition = RankUpCardPos.transform.localPosition;
                RankUpInfo.enabled = true;
                // The source card's name is formatted into the rank-up message template.
                RankUpInfo.text = string.Format(MainUIGeneral.FormatString(5020121), rankUpCard.Info.Name);
            }
            yield break;
        }

    }


    void Start()
    {
    }

    /// <summary>
    /// Every overload adds a course entry under this page's Name, sends clicks to OnBtnClicked with
    /// the button as the source, and adds a double-click preventer. This overload plays the cancel
    /// sound.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundCancel);
        MainUIGeneral.AddCourseButton(button, Name, courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Also translates ID into the child "Label" when the prefab has one.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber, int ID)
    {
        if (button.transform.FindChild("Label") != null)
        {
            button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(ID);
        }
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundCancel);
        MainUIGeneral.AddCourseButton(button, Name, courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// LeftTimes is today's remaining count: a max of 5 with 2 used shows "3/5", and a max of 0
    /// leaves Times blank. A locked button shows the locked text in red. Only types 0, 3, 2 and 6
    /// change TopLabel. dailyLevelPassCount must have an entry for ID.
    /// </summary>
    void SetupBtn(GameObject button, int ID, int LevelType, string LevelGroup, string Level, string courseNumber, bool isOk)
    {
        int LeftTimes = Game.PlayerData.Instance.GetLevelMaxPassCount(ID) - Game.PlayerData.Instance.dailyLevelPassCount[ID];
        if (button.transform.FindChild("TopLabel") != null)
        {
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
            //限時特殊
            else if (LevelType == 6)
            {
                button.transform.FindChild("TopLabel").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5120521);
            }
        }
        if (button.transform.FindChild("DownLabel") != null)
        {
            button.transform.FindChild("DownLabel").GetComponent<UILabel>().text = LevelGroup + " " + Level;
        }
        if (button.transform.FindChild("Times") != null)
        {
            if (isOk)
            {
                if (Game.PlayerData.Instance.GetLevelMaxPassCount(ID) != 0)
                {
                    button.transform.FindChild("Times").GetComponent<UILabel>().text = LeftTimes + "/" + Game.PlayerData.Instance.GetLevelMaxPassCount(ID);
                }
                else
                {
                    button.transform.FindChild("Times").GetComponent<UILabel>().text = string.Empty;
                }
            }
            else
            {
                button.transform.FindChild("Times").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000607);//未解鎖
                button.transform.FindChild("Times").GetComponent<UILabel>().color = new Color(1f, 0f, 0f);
            }
        }
        MainUIGeneral.AddCourseButton(button, Name, courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// This page's contents are removed before RaidsPage is pushed. The card info object is
    /// destroyed, and the pop-page parent is deactivated.
    /// </summary>
    void AddRaidsPage()
    {
        FakeHiding();
        RaidsPage page = manager.PushPage("RaidsPage").GetComponent<RaidsPage>();
        if (CardInfoObj != null)
        {
            Destroy(CardInfoObj);
        }

        if (PopPagePrefabs != null)
        {
            PopPagePrefabs.SetActive(false);
        }
    }

    #endregion SetupUI

    #region BigPic ANO CSV
    /// <summary>
    /// Rebuilt on each LoadCard run. listData is the raw table list for the card, and DropList is
    /// its filtered form, which button slots index into.
    /// </summary>
    List<Game.LevelInfo> listData;
    List<Game.LevelInfo> DropList;
    /// <summary>
    /// 每個關卡按鈕對應到DropList中的索引
    /// </summary>
    int[] dropIndexOfButton = new int[3];
    /// <summary>
    /// Set by LoadCard when the rank-up source card is owned. It decides which branch OnBtnClicked
    /// takes for RankUpBtn.
    /// </summary>
    bool isHave;

    GameObject CardBtn;
    GameObject RankUpCard;
    /// <summary>
    /// The rank-up source card: the owned copy when isHave is true, otherwise a default card.
    /// </summary>
    Game.Card rankUpCard;

	/// <summary>
    /// PlayerPrefs鍵值的帳號前綴
    /// </summary>
	private string prefix { get { return string.Format("{0}_", Game.PlayerData.Instance.AccountID); } }
    /// <summary>
    /// The page given to Show. It is passed back to BackShow when the soul-change window closes.
    /// </summary>
    UIPageManager.UIPage _uiCardInfoPage;

    /// <summary>
    /// Fragments held and fragments needed, as shown in EXPStatus.
    /// </summary>
    int nowSoul;
    int needSoul;

    private static Dictionary<string, int> bvp;
    #endregion

    #region Page
    /// <summary>
    /// Requires a previous page. A surpass page underneath is also cleared, so neither view stays
    /// visible. The window goes under PopPagePrefabs when set, otherwise under the panel's
    /// grandparent. Its close delegate rebuilds through OnCloseSoulChangeWindow.
    /// </summary>
    void OnsoulChangeBtnClicked()
    {
        if (manager.GetPrePage().Name == "UISurpassCardPage")
        {
            UISurpassCardPage prepage = manager.GetPrePage() as UISurpassCardPage;
            prepage.FakeHiding();
        }
        GameObject soulChange = null;
        if (PopPagePrefabs != null)
        {
            soulChange = NGUITools.AddChild(PopPagePrefabs, Resources.Load("UILocal/Prefabs/SoulChangePage") as GameObject);
            if (PopPagePrefabs.GetComponent<CardInfoPage>() != null)
            {
                PopPagePrefabs.GetComponent<CardInfoPage>().OnOpenSoulChangeWindow();
            }
        }
        else
        {
            soulChange = NGUITools.AddChild(panel.transform.parent.parent.gameObject, Resources.Load("UILocal/Prefabs/SoulChangePage") as GameObject);
        }
        soulChange.GetComponent<UISoulChangePage>().ShowLevelUpPage(NowCard);
        soulChange.GetComponent<UISoulChangePage>().SetCloseDelegate(() =>
        {
            OnCloseSoulChangeWindow();
        });
        FakeHiding();
    }

    /// <summary>
    /// Rebuilds in order: the surpass page first, whose new contents become CardInfoObj, then this
    /// page. Because FakeHiding cleared contents, BackShow builds the view again.
    /// </summary>
    void OnCloseSoulChangeWindow()
    {
        if (manager.GetPrePage().Name == "UISurpassCardPage")
        {
            UISurpassCardPage Prepage = manager.GetPrePage() as UISurpassCardPage;
            Prepage.BackShow(this._uiCardInfoPage);
            CardInfoObj = Prepage.contents;
            this.BackShow(Prepage);
        }
        else
        {
            this.BackShow(this._uiCardInfoPage);
        }
    }

    /// <summary>
    /// Leave shrinks the view over 0.2 s, and OnLeave runs at 0.3 s so the tween has finished
    /// first.
    /// </summary>
    void OnBtnClicked(GameObject src)
    {
        if (src == LeaveBtn)
        {
            TweenScale.Begin(DropGuideObj, 0.2f, Vector3.zero);
            Invoke("OnLeave", 0.3f);
        }

        // An owned source card is handed over through Main.Instance.CardForJump to the rank-up
        // page. An unowned one becomes cardShowInfo, which adds it to the history, and the view is
        // rebuilt after the shrink.
        if (src == RankUpBtn)
        {
            if (isHave)//持有卡片進化主頁面
            {
                FakeHiding();
                Main.Instance.CardForJump = rankUpCard;
                manager.PushPage("UICardRankUp");
            }
            else
            {
                cardShowInfo = rankUpCard; //進化沒有持有的卡片
                TweenScale.Begin(DropGuideObj, 0.2f, Vector3.one * 0.01f);
                Invoke("ResetSetupMain", 0.3f);
            }
        }
        else if (src == LevelBtn1 || src == LevelBtn2 || src == LevelBtn3)
        {
            int i = 0;
            // The index comes from the GameObject's name, so the prefab's button names must be
            // "LevelBtn1" to "LevelBtn3". It is mapped to the DropList entry that the layout
            // placed on that button.
            switch (src.name)
            {
                case "LevelBtn1":
                    i = 0;
                    break;
                case "LevelBtn2":
                    i = 1;
                    break;
                case "LevelBtn3":
                    i = 2;
                    break;
            }
            // Example: a click on LevelBtn1 with dropIndexOfButton[0] = 1 uses DropList[1].
            i = dropIndexOfButton[i];
            levelGroup = new Game.LevelGroup() { Info = CommonData.Instance.LevelGroupTable.GetInfo(DropList[i].LevelGroupID), Status = Game.LevelStatus.Enabled };
            // Camp 0 is stored and read straight back for the provider query. A matching provider
            // group replaces the new one, and its zero-based position becomes BattleLevelID. With
            // no match, levelGroup stays new and BattleLevelID is unchanged.
            if (levelGroup.Info.Type == 0)
            {
                int LevelIDCount = 0;
                PlayerPrefs.SetInt(prefix + "BattlePage_Camp", 0);
                object[] go = GetComponent<UIDataProvider>().getData(new object[] { 0, PlayerPrefs.GetInt(prefix + "BattlePage_Camp", 0), false });
                foreach (var ss in go)
                {
                    if ((ss as Game.LevelGroup).Info.m_ID == levelGroup.Info.m_ID)
                    {
                        levelGroup = ss as Game.LevelGroup;
                        BattleRoundPage.BattleLevelID = LevelIDCount;
                    }
                    LevelIDCount++;
                }
            }
            else if (levelGroup.Info.Type == 3)
            {
                // Same as Type 0, but camp 1 is stored, the query uses 3 and 0, and the position
                // goes to EliteLevelID.
                int LevelIDCount = 0;
                PlayerPrefs.SetInt(prefix + "BattlePage_Camp", 1);
                object[] go = GetComponent<UIDataProvider>().getData(new object[] { 3, 0, false });
                foreach (var ss in go)
                {
                    if ((ss as Game.LevelGroup).Info.m_ID == levelGroup.Info.m_ID)
                    {
                        levelGroup = ss as Game.LevelGroup;
                        BattleRoundPage.EliteLevelID = LevelIDCount;
                    }
                    LevelIDCount++;
                }

            }
            else if (levelGroup.Info.Type == 6)
            {
                //限定時間關卡
                if (MainPage.OpenTimeLevelGroupList.Contains(levelGroup.Info.m_ID))
                {
                    // Open timed groups go to the boss choice page, with the same cleanup as
                    // AddRaidsPage.
                    FakeHiding();
                    UIPageManager.UIPage page = manager.PushPage("SpecialTimeBossChoicePage");
                    if (CardInfoObj != null)
                    {
                        Destroy(CardInfoObj);
                    }

                    if (PopPagePrefabs != null)
                    {
                        PopPagePrefabs.SetActive(false);
                    }
                }
                else
                {
                    UIMessageBoxInfo info = new UIMessageBoxInfo();
                    info.title = CommonData.Instance.TranslatedString(5000031);
                    info.infomation = CommonData.Instance.TranslatedString(5020102);
                    info.okString = CommonData.Instance.TranslatedString(5000014);
                    Action[] call = { null };
                    UIMessageBox.Show(info, this.panel.GetComponent<UIPanel>(), call);
                    // Closed timed groups clear the shared level state, and the method returns
                    // before level is set.
                    levelGroup = null;
                    level = null;
                    return;
                }
            }

            // level is set for every type that reaches this point, including Type 6 after its page
            // has been pushed.
            level = new Game.Level() { Info = CommonData.Instance.LevelTable.FindLevelInfo(DropList[i].m_ID), Status = Game.LevelStatus.Enabled };

            Game.EnterLevelResult ResultGroup;
            Game.PlayerData.Instance.EnterLevelGroupCheck(levelGroup.Info, out ResultGroup);
            Game.EnterLevelResult Result;
            Game.PlayerData.Instance.EnterLevelCheck(DropList[i], out Result);

            if (levelGroup.Info.Type != 6)
            {
                // The same unlock rule as in LoadCard is checked again. Only when every check
                // passes does the raids page open; otherwise a message box is shown and the shared
                // state is cleared.
                if (Result == Game.EnterLevelResult.OK && ResultGroup == Game.EnterLevelResult.OK &&
                Game.GameApp.Instance.SelfData.IsLevelGroupClear(levelGroup.Info.m_GroupOpenTypeID) &&
                levelGroup.Info.m_GroupOpenLevel <= Game.GameApp.Instance.SelfData.Level)
                {
                    AddRaidsPage();
                }
                else
                {
                    UIMessageBoxInfo info = new UIMessageBoxInfo();
                    info.title = CommonData.Instance.TranslatedString(5000031);
                    info.infomation = CommonData.Instance.TranslatedString(5020102);
                    info.okString = CommonData.Instance.TranslatedString(5000014);
                    Action[] call = { null };
                    UIMessageBox.Show(info, this.panel.GetComponent<UIPanel>(), call);
                    levelGroup = null;
                    level = null;
                }
            }
        }
    }

    void OnLeave()
    {
        // The contents are removed before the page is popped.
        FakeHiding();
        manager.PopPage();
    }

    #endregion

    void Update()
    {

    }

    #region internal
    /// <summary>
    /// 將contents節點下所有 GameObject 銷毀
    /// </summary>
    private void FakeHiding()
    {
        // Only contents is destroyed; panel and liCards remain. Clearing the references makes the
        // next Show or BackShow rebuild the view.
        GameObject.Destroy(contents);
        CleanPart();
    }

    /// <summary>
    /// 將contents設為null
    /// </summary>
    private void CleanPart()
    {
        contents = null;
        widgetCollector = null;
    }

    /// <summary>
    /// Hide()後執行, 將panel設為空；destroy前執行
    /// </summary>
    private void CleanUp()
    {
        // Like CleanPart, but panel is also dropped, so the next build creates a new one.
        CleanPart();
        panel = null;
    }

    void OnDestroy()
    {
        // References are cleared before the object is released.
        CleanUp();
        MRelease.ClearAllObjectPoint(this);
    }
    #endregion
}
