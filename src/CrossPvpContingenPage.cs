/*
 * A UI page for arranging the forward and rearguard card teams of a CrossPvpPage, which sends the
 * arrangement to the server when the player leaves. Show builds the panel, the contents holder and
 * the top title bar. Half a second later it loads the content prefab and wires that prefab's
 * buttons to the sort and auto handlers. Those handlers and SetNewTeam set isChanged. Back and
 * home record backLevel and call OnLeave. OnLeave either sends a save request, whose reply reaches
 * OnSaveGroup, or goes straight to LeaveContingentPage. LeaveContingentPage then pops this page or
 * returns to MainPage. Hide destroys everything, while PushPageHide keeps the panel for reuse.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class CrossPvpContingenPage : UIPageManager.UIPage
{
    private GameObject panel;  
    private GameObject contents;
    private GameObject anitop;
    private UIPageManager manager;
    public CrossPvpPage crossPvpPage;
    private CrossPvpContingenPageContent contentScript;
    /// <summary>
    /// Ordering kinds passed to the content script; None is only the field's initial value, because
    /// InitializeData sets Level on every Show.
    /// </summary>
    public enum SortKind
    { 
        None,
        Level,  //等级
        Star,   //星级
        Class,  //职业
        Force,  //队伍
        Type,   //属性
    }
    /// <summary>
    /// True while the sort menu table sits at y 0 and false while it is parked at y -300; OnSort
    /// toggles it and SortByKind closes the menu.
    /// </summary>
    private bool isExpandingSortContent = false;
    private SortKind sortKind = SortKind.None;
    public Card dragCard;
    /// <summary>
    /// Set to 0 by the back button and 1 by the home button before OnLeave; at the initial -1,
    /// LeaveContingentPage does nothing.
    /// </summary>
    private int backLevel = -1;
    /// <summary>
    /// Set by sorting, auto grouping and SetNewTeam, and cleared when the content is built; when
    /// true, leaving sends a save request before navigating.
    /// </summary>
    public bool isChanged = false;
    public override string Name
    {
        get
        {
            return "CrossPvpContingenPage";
        }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        if (crossPvpPage == null)
        {
            crossPvpPage = GameObject.FindObjectOfType<CrossPvpPage>();
        }
        GameApp.Instance.SelfData.IsClickBtn = false;
        // Contents exists only while the page is shown, so a second Show without a hide in between
        // returns here without rebuilding.
        if (contents != null)
        {
            return;
        }
        // PushPageHide keeps the panel, so it is reused here; Hide destroys it, and Unity's
        // overloaded null check then treats the destroyed object as null, so it is rebuilt.
        if (panel == null)
        {
            this.panel = NGUITools.AddChild(p.PagePanel.gameObject);
            this.panel.name = this.Name + "Panel";
            this.panel.AddComponent<UIPanel>().depth = 0;
        }
        if (contents == null)
        {
            this.contents = NGUITools.AddChild(this.panel);
            this.contents.name = this.Name + "Contents";
            this.contents.transform.localPosition = Vector3.zero;
        }
        SetupAniTop();
        InitializeData();
        // The content prefab loads half a second later, so contentScript and the button handlers
        // are not set until SetContents runs.
        Invoke("SetContents",0.5f);
    }

    public override void Hide()
    {
        FakeHiding();
    }

    public override UIPanel PagePanel
    {
        get
        {
            return this.panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public override void PushPageHide()
    {
        FadeOutTween();
        PushPageFakeHiding();
    }
    
    private void SetTopFrameIcon(bool IsEnter)
    { 
        // The countdown is shown only outside this page. Entering hides the buy button and shows
        // pvpPoint[5] on the goods bar; leaving restores the buy button and the sprite.
        Main.Instance.topFrame.SetGoodsTimeCountDown(!IsEnter);
        if (IsEnter)//投入
        {
            Main.Instance.topFrame.goodsBuy.SetActive(false);
            Main.Instance.topFrame.goodsBar.GetComponent<TopFrameItem>().Icon.spriteName = "kf_n1_p095";
            Main.Instance.topFrame.goodsBar.GetComponent<TopFrameItem>().Value.text = GameApp.Instance.SelfData.pvpPoint[5].ToString();
        }
        else              //退出
        {
            Main.Instance.topFrame.goodsBuy.SetActive(true);
            Main.Instance.topFrame.goodsBar.GetComponent<TopFrameItem>().Icon.spriteName = "kf_n1_p004";
        }
    }
    private void SetupAniTop()
    {
        Main.Instance.topFrame.PushTopObj();
        SetTopFrameIcon(true);
        if (anitop != null)
        {
            // DestroyImmediate removes the earlier title bar at once, so anitop holds only the bar
            // created next.
            GameObject.DestroyImmediate(anitop);
        }
        UIGeneralTopTitle st = UIGeneralTopTitle.ShowTop(this.panel, CommonData.Instance.TranslatedString(5000141),
                                                          OnBackClicked, OnHomeClick, null, null, null,
                                                         0, 0, true);
        anitop = st.gameObject;
    }

    private void OnBackClicked()
    {
        backLevel = 0;
        OnLeave();
    }

    private void OnHomeClick()
    {
        backLevel = 1;
        OnLeave();
    }
    //点击返回,保存数据
    private void OnLeave()
    {
        // Each null slot is sent as an empty string, so the server receives one entry per slot and
        // slot positions are kept for both teams.
        if (isChanged)
        {
            List<string> names = new List<string>();
            List<string> nameTwos = new List<string>();
            List<Card> forwardTeam = crossPvpPage.GetForwardTeam();
            List<Card> rearguardTeam = crossPvpPage.GetRearguardTeam();
            for (int i = 0; i < forwardTeam.Count; i++)
            {
                names.Add(forwardTeam[i] != null ? forwardTeam[i].ID : string.Empty);
            }

            for (int i = 0; i < rearguardTeam.Count; i++)
            {
                nameTwos.Add(rearguardTeam[i] != null ? rearguardTeam[i].ID : string.Empty);
            }
            // The listener is assigned before the request goes out so the reply is routed to
            // OnSaveGroup, which continues the navigation.
            GameApp.Instance.MsgHandler.Listener.OnCrossPvpSaveGroup = OnSaveGroup;
            GameApp.Instance.MsgHandler.cross_pvp_save_group(names, nameTwos, contentScript.groupPower);
        }
        else
        {
            LeaveContingentPage();
        }
    }

    void PlayFadeOut()
    {
        FadeOutTween();
        // The 0.3 second delay outlasts the 0.2 second tweens, so the bars finish sliding before
        // the title is destroyed and the page stack is reset.
        Invoke("PlayFadeOutTweenFinish", 0.3f);
    }
    void FadeOutTween()
    {
        // Buttons slide to the screen edges and the top frame slides above the top edge; with a
        // screen width of 1136 the left button ends at x -568 and the right at x 568, and topObj
        // rises to half the height plus 115.
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2 - 888 + 0 - 17f,
                                                                              Main.Instance.GetGameeScreenSize().y / 2 + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2 + 120f, 0));

        contentScript.PlayFadeOut();
    }
    
    void PlayFadeOutTweenFinish()
    {
        GameObject.DestroyImmediate(anitop);
        // Pops every page down to index 0 and then pushes MainPage, so the home path lands on the
        // main page whatever was stacked below.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    void SetContents()
    {
        // Resetting here means that only edits made after the content exists count as changes.
        isChanged = false;
        GameObject content = NGUITools.AddChild(this.contents, Resources.Load("UILocal/Prefabs/CrossPvpContingenPageContent") as GameObject);
        contentScript = content.GetComponent<CrossPvpContingenPageContent>();
        contentScript.Initialize(this);
        SetOnClickButton();
    }

    void SetOnClickButton()
    {
        if (contentScript == null)
        {
            return;
        }
        UIButton[] btns = contentScript.GetUIButtons();
        // Handlers are cleared first so repeated wiring does not stack callbacks. The indexes
        // expect, in order, the sort toggle, five sort buttons and the auto button.
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].onClick.Clear();
        }
        EventDelegate.Add(btns[0].onClick, OnSort);
        EventDelegate.Add(btns[1].onClick, OnLevelSort);
        EventDelegate.Add(btns[2].onClick, OnStarSort);
        EventDelegate.Add(btns[3].onClick, OnClassSort);
        EventDelegate.Add(btns[4].onClick, OnForceSort);
        EventDelegate.Add(btns[5].onClick, OnTypeSort);
        EventDelegate.Add(btns[6].onClick, OnAuto);
    }

    void OnSort()
    { 
        // Element 0 of the content's objects is the sort menu table; only its y is tweened, with x
        // and z kept.
        GameObject table = contentScript.GetGameObjects()[0];
        if (isExpandingSortContent == false)//如果没弹出
        {
            isExpandingSortContent = true;
            TweenPosition.Begin(table , 0.2f, new Vector3(table.transform.localPosition.x, 0f, table.transform.localPosition.z));
        }
        else
        { 
            isExpandingSortContent = false;
            TweenPosition.Begin(table, 0.2f, new Vector3(table.transform.localPosition.x, -300f, table.transform.localPosition.z));
        }
    }

    void OnAuto()
    {
        isChanged = true;
        // Auto grouping passes Force as the ordering, whatever kind the sort buttons last chose.
        contentScript.AutoGrouping(this, SortKind.Force);
        
    }

    void SortByKind(SortKind kind)
    {
        isChanged = true;
        GameObject table = contentScript.GetGameObjects()[0];
        sortKind = kind;

        // Choosing a sort option also collapses an open menu before the content is sorted again.
        if (isExpandingSortContent)//如果弹出
        {
            isExpandingSortContent = false;
            TweenPosition.Begin(table, 0.2f, new Vector3(table.transform.localPosition.x, -300f, table.transform.localPosition.z));
        }
        contentScript.SortMatrialByKind(sortKind);
    }

    void OnLevelSort()
    {
        SortByKind(SortKind.Level);
    }

    void OnStarSort()
    {
        SortByKind(SortKind.Star);
    }

    void OnClassSort()
    {
        SortByKind(SortKind.Class);
    }

    void OnForceSort()
    {
        SortByKind(SortKind.Force);
    }

    void OnTypeSort()
    {
        SortByKind(SortKind.Type);
    }

    //**********配置后的协议
    private void OnSaveGroup(WebMsg msg)
    {
        cross_pvp_save_group p = msg as cross_pvp_save_group;
        // On failure the message box calls PlayFadeOut, so after a failed save the page returns to
        // MainPage whichever button was pressed.
        if (p._result)
        {
            LeaveContingentPage();
        }
        else
        {
            UIMessageBox.Show( PagePanel, MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5120115), MainUIGeneral.FormatString(5000014), PlayFadeOut);
            return;
        }
    }

    void LeaveContingentPage()
    {
        // Back waits 0.2 seconds, the tween length, and then pops only this page; home runs the
        // full fade and resets the stack to MainPage.
        if (backLevel == 0)
        {
            FadeOutTween();
            Invoke("PopPageWait", 0.2f);
        }
        else if (backLevel == 1)
        {
            PlayFadeOut();
        }
    }

    void InitializeData()
    {
        // Every Show resets the ordering to Level.
        sortKind = SortKind.Level;
    }

    //用来显示保存后的卡片站位
    public void SetNewTeam(List<Card> forwardTeam, List<Card> rearguardTeam)
    {
        // Applying a new formation marks the page changed, so it is saved on leave, and refreshes
        // the team power label.
        isChanged = true;
        contentScript.SetNewTeam(forwardTeam, rearguardTeam);
        contentScript.SetPowerLabel(forwardTeam, rearguardTeam);
    }

    void PopPageWait()
    {
        manager.PopPage();
    }

    void FakeHiding()
    {
        // Full hide: restores the top frame, stops coroutines and destroys the panel as well;
        // Unity defers Destroy to the end of the frame.
        SetTopFrameIcon(false);
        StopAllCoroutines();
        Destroy(contents);
        Destroy(anitop);
        Destroy(panel);
        CleanPart();
    }

    void PushPageFakeHiding()
    {
        // Used when another page is pushed on top; the panel survives, so the next Show rebuilds
        // only the contents and the title bar.
        SetTopFrameIcon(false);
        StopAllCoroutines();
        Destroy(anitop);
        Destroy(contents);
        CleanPart();
    }

    void CleanPart()
    { 
        // Clearing contents lets the next Show get past its early-return check.
        this.contents = null;
    }

    public SortKind GetSortKind()
    {
        return sortKind;
    }
}
