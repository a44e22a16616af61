/*
 * Runs one page in the stack driven by UIPageManager and shows the VIP privilege prefab. Show
 * finds the top frame and the VIP page by their clone names, then builds panel, contents and
 * prefab once. Widgets are read by position from the collector's collects list. The prefab's panel
 * component calls back here for buy, full-bag and leave actions. Each of these tears down the
 * contents (FakeHiding) before pushing or popping pages, so a later Show rebuilds them inside the
 * surviving panel, while Hide destroys the whole panel.
 */
using UnityEngine;
using Game;

public class VIPAreaPage : UIPageManager.UIPage
{
    GameObject panel;
    GameObject contents;
    UIPageManager manager;
    WidgetsCollector widgetCollector;
    TopFrame topframe;
    VIPPage vippage;
    /// <summary>
    /// Each widget getter reads a fixed slot, 0 to 10, of collects, so the slot order must match
    /// the prefab. They return null once the collector reference has been cleared.
    /// </summary>
    GameObject pointObj
    {
        get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; }
    }

    UILabel vipNextLabel
    {
        get { return widgetCollector ? (widgetCollector.collects[1] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel vipNextValue
    {
        get { return widgetCollector ? (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>() : null; }
    }

    UILabel vipValue_Bar
    {
        get { return widgetCollector ? (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>() : null; }
    }

    UISprite coinSprite
    {
        get { return widgetCollector ? (widgetCollector.collects[4] as GameObject).GetComponent<UISprite>() : null; }
    }

    UISlider scrapEXP
    {
        get { return widgetCollector ? (widgetCollector.collects[5] as GameObject).GetComponent<UISlider>() : null; }
    }

    UISprite vipTitle
    {
        get { return widgetCollector ? (widgetCollector.collects[6] as GameObject).GetComponent<UISprite>() : null; }
    }

    UISprite vipLv_1
    {
        get { return widgetCollector ? (widgetCollector.collects[7] as GameObject).GetComponent<UISprite>() : null; }
    }

    UISprite vipLv_10
    {
        get { return widgetCollector ? (widgetCollector.collects[8] as GameObject).GetComponent<UISprite>() : null; }
    }

    GameObject Right_Btn
    {
        get { return widgetCollector ? widgetCollector.collects[9] as GameObject : null; }
    }

    GameObject Left_Btn
    {
        get { return widgetCollector ? widgetCollector.collects[10] as GameObject : null; }
    }

    /// <summary>
    /// Set in the inspector. The slide-out tweens move it together with the prefab.
    /// </summary>
    [SerializeField]
    GameObject vipLevelBar;

    /// <summary>
    /// Filled only by SetupAniTop, and read by the slide-out tweens.
    /// </summary>
    GameObject aniTop;

    public override string Name
    {
        get { return "VIPAreaPage"; }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // When no object with that name exists, the earlier reference is kept. The same holds for
        // the VIP page lookup below.
        if (GameObject.Find("TopFrame(Clone)") != null)
        {
            topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
        }

        if (GameObject.Find("VIPPage(Clone)") != null)
        {
            vippage = GameObject.Find("VIPPage(Clone)").GetComponent<VIPPage>();
        }

        SetupUIWidgets(p.PagePanel.gameObject);
    }

    /// <summary>
    /// Destroying the panel also removes contents, which is its child. Both references are then
    /// cleared so a later Show starts from scratch.
    /// </summary>
    public override void Hide()
    {
        DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        // Reads panel directly, so it is valid only between SetupUIWidgets and Hide.
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    void SetupUIWidgets(GameObject parent)
    {
        // Repeated Show calls do nothing while contents exist. After FakeHiding, only contents are
        // rebuilt and the existing panel is reused.
        if (contents != null)
        {
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "VIPAreaPagePanel";
            panel.AddComponent<UIPanel>();
        }

        contents = NGUITools.AddChild(panel);
        contents.name = "VIPAreaPagePanelContents";
        contents.AddComponent<UIPanel>();

        contents.transform.localPosition = new Vector3(0, 0, 0);

        // 设置背景
        SetupMain();

        // 设置等级
        SetupVIPLevelBar();
    }

    void SetupMain()
    {
        // The prefab is loaded from Resources under contents. It starts at 1% scale and grows to
        // full size over 0.2 seconds.
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/VIPPrivilege") as GameObject).GetComponent<WidgetsCollector>();
        widgetCollector.gameObject.transform.localPosition = new Vector3(0, 40, -650);

        widgetCollector.gameObject.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(widgetCollector.gameObject, 0.2f, Vector3.one);

        // Routes the prefab's buy, full-bag and leave actions into this page's handlers.
        widgetCollector.GetComponent<VIPPagePanel>().CheckBuy = BuyCoin;
        widgetCollector.GetComponent<VIPPagePanel>().CheckFullBag = FullBag;
        widgetCollector.GetComponent<VIPPagePanel>().LeavePage = Leave;
    }

    /// <summary>
    /// Adds the top title with a back handler, OnBtnBackPage. Its object is kept for the slide-out
    /// animations.
    /// </summary>
    void SetupAniTop()
    {
        var topTitle = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000685),
                                               null, null, CommonData.Instance.TranslatedString(5000011), OnBtnBackPage, "kf_title_p15");

        topTitle.name = "Ani_Top";
        aniTop = topTitle.gameObject;
    }

    void SetupVIPLevelBar()
    {
    }


    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Contents are destroyed before the store page is pushed, so returning here rebuilds them.
    /// </summary>
    void BuyCoin()
    {
        FakeHiding();
        manager.PushPage("StoreCoinSelectPage");
    }

    void Leave()
    {
        // Shrinks over 0.2 seconds. Then LeavePage runs after 0.25 seconds through Invoke by
        // method name, so the tween finishes first, and renaming that method breaks the call
        // without a compile error.
        TweenScale.Begin(widgetCollector.gameObject, 0.2f, Vector3.zero);
        Invoke("LeavePage", 0.25f);
    }

    void LeavePage()
    {
        FakeHiding();
        manager.PopPage();
    }

    void FullBag()
    {
        // Only contents go away, so PagePanel stays valid as the parent of the message box.
        FakeHiding();

        UIMessageBoxInfo mBInfo = new UIMessageBoxInfo();
        mBInfo.title = CommonData.Instance.TranslatedString(5000031);
        mBInfo.infomation = MainUIGeneral.FormatString(5000032);
        mBInfo.okString = CommonData.Instance.TranslatedString(5000014);
        UIMessageBox.Show(mBInfo, PagePanel, new System.Action[] { GotoMainPage });
    }

    void GotoMainPage()
    {
        // Pops back to the bottom of the stack before pushing the main page.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    //画面上方btn响应
    private void OnBtnBackPage(bool isRight)
    {
        // Only the right-side button acts. The title slides up 80 units while the prefab and level
        // bar slide off to x = -1024 over 0.2 seconds, and OnLeave runs after 0.4 seconds.
        if (isRight)
        {
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 80f,
                                                             aniTop.transform.localPosition.z));
            TweenPosition.Begin(widgetCollector.gameObject, 0.2f, new Vector3(-1024f, 0f, -50f));
            TweenPosition.Begin(vipLevelBar, 0.2f, new Vector3(-1024f, 97f, -50f));
            Invoke("OnLeave", 0.4f);
        }
    }

    void OnBtnToBuyCoin(bool isLeft)
    {
        // This mirrors the back animation for the non-left button and ends in ToBuy.
        if (!isLeft)
        {
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 80f,
                                                             aniTop.transform.localPosition.z));
            TweenPosition.Begin(widgetCollector.gameObject, 0.2f, new Vector3(-1024f, 0f, -50f));
            TweenPosition.Begin(vipLevelBar, 0.2f, new Vector3(-1024f, 97f, -50f));
            Invoke("ToBuy", 0.4f);
        }
    }

    /// <summary>
    /// Pops this page and also tears down the VIP page found in Show, if any, before pushing the
    /// store.
    /// </summary>
    void ToBuy()
    {
        FakeHiding();
        manager.PopPage();

        if (vippage != null)
            vippage.FakeHiding();

        manager.PushPage("StoreCoinSelectPage");
    }

    void OnLeave()
    {
        // 将mask屏蔽消息恢复
        topframe.VIPCheck = false;
        // Requires the topframe found in Show. The flag is restored before the page is popped.
        manager.PopPage();
    }

    /// <summary>
    /// Destroys only contents and keeps panel, so the page stays usable in the manager and Show can
    /// rebuild it.
    /// </summary>
    private void FakeHiding()
    {
        DestroyImmediate(contents);
        CleanPart();
    }

    private void CleanPart()
    {
        contents = null;
        widgetCollector = null;
    }

    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    void OnDestroy()
    {
        CleanUp();
        MRelease.ClearAllObjectPoint(this);
    }
}
