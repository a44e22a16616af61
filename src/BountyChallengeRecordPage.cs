/*
 * Shows a page of bounty challenge records inside UIPageManager. Show builds the panel, a scroll
 * prefab and a top title, then asks PvpRankBattle for record data. On success it copies the
 * records into all_data and creates one BountyChallengeRecordItems row for each record. Tapping a
 * row's card opens card details through OnCardBtnClick and sets useCardInfo, so the next Show only
 * restores the list and does not refetch. Back goes through OnBtnBackPage and, after a delay,
 * LeavePage, which pops the page. A second group of members configures a paged TouchScrollPanel
 * with arrow buttons, an item layout and item binding.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;


using Game;
 
public class BountyChallengeRecordPage : UIPageManager.UIPage
{

    /// <summary>
    /// AllData is the array snapshot handed to itemPanel by EnterPage. all_data is the list rebuilt
    /// from PvpRankBattle on each successful fetch.
    /// </summary>
    private PvpRankBattle.BountyChallengeRecord[] AllData = new PvpRankBattle.BountyChallengeRecord[0];
    /// <summary>
    /// Holds the rows created by SetGridItem so the next fill can destroy them first.
    /// </summary>
    private List<GameObject> targetList = new List<GameObject>();

    public AnimationClip[] contentsAni;

    private List<PvpRankBattle.Record> opponents;
    private List<GameObject> opponentItems;

    private int page;

    private GameObject leftArrow, rightArrow;

    private GameObject[] Btn;

    private GameObject panel;
    private GameObject contents;

    private TouchScrollPanel itemPanel;

    private WidgetsCollector widgets;

    private UIPageManager manager;

    private CardSelector cardselector;
    private CardSampleInfoPage cardSampleInfoPage;

    private List<PvpRankBattle.BountyChallengeRecord> all_data = null;

    public GameObject itemPref = null;

    private WidgetsCollector widgetCollector = null;
    private GameObject scrollPanel = null;

    private GameObject ScrollView = null;
    private GameObject ScrollBar = null;
    private GameObject ScrollViewBG = null;

    private GameObject ScrollObj;
    private GameObject ScrollPanel;

    private int m_iCamp = 0;

    private GameObject aniTop;

    /// <summary>
    /// itemUnit holds the spacing used by LayoutItems: x is the column offset and y is the first
    /// row's height. itemYShift is the step between rows.
    /// </summary>
    private Vector2 itemUnit = new Vector2(214.2f, 70);
    private float itemYShift = -100.0f;

    /// <summary>
    /// True while a card detail opened from a row is on screen. Show then skips the refetch. Back,
    /// the main page button and the end of a list refresh clear it.
    /// </summary>
    private bool useCardInfo = false;

    public override string Name
    {
        get
        {
            return "BountyChallengeRecordPage";
        }
    }

    /// <summary>
    /// Assigning copies the current all_data list into AllData, so all_data must be non-null at
    /// that moment.
    /// </summary>
    public PvpRankBattle.BountyChallengeRecord[] ALLData
    {
        get { return AllData; }
        set { AllData = all_data.ToArray(); }
    }

    /// <summary>
    /// Clears the long-press flag and builds or restores the widgets. Unless the page is returning
    /// from card info, it requests the records.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.isLongPress = false;
        SetupUIWidgets(p.PagePanel.gameObject);

        if (!useCardInfo) {
            // The callback arrives asynchronously. A false result leaves the existing rows as they
            // are.
            PvpRankBattle.GetBountyChallengeRecordData((result, msg) => {
                Debug.Log("GetBountyChallengeRecordData result:" + result);
                if (result)
                {
                    UpdateRecordInfo();
                    SetGridItem();
                }
            });
        }
    }

    /// <summary>
    /// Needs both ScrollView and all_data. An empty list leaves the existing rows in place, because
    /// old rows are destroyed only when there are new ones to add.
    /// </summary>
    private void SetGridItem()
    {

        if (ScrollView && all_data != null) {
            if (all_data.Count > 0) {
                foreach (var o in targetList) {
                    Destroy(o);
                }

                targetList.Clear();

                for (int i=0; i < all_data.Count; i++) {
                    GameObject tempItem = NGUITools.AddChild(ScrollView, itemPref);
                    BountyChallengeRecordItems meg = tempItem.GetComponent<BountyChallengeRecordItems>();
                    // parent is set before Record so the row's delayed click rewiring targets this
                    // page's OnCardBtnClick.
                    meg.parent = gameObject;
                    meg.Record = all_data[i];
                    targetList.Add(tempItem);
                }

                // Unity's Destroy takes effect at the end of the frame. Waiting one frame lets the
                // grid reposition after the old rows are gone.
                CDaemon.CallAfterFrames (1, ()=> {
                    var grid = ScrollView.GetComponent<UIGrid>();
                    grid.repositionNow = true;
                });

                // After ten frames the list is shifted to x = -30, the scrollbar is set near the
                // top (0.02) and the hidden ScrollView is shown. useCardInfo is then cleared.
                CDaemon.CallAfterFrames (10, ()=> {
                    ScrollView.transform.localPosition = new Vector3(-30f, ScrollView.transform.localPosition.y, -5);
                    ScrollBar.GetComponent<UIScrollBar>().value = 0.02f;
                    ScrollView.SetActive(true);
                    useCardInfo = false;
                });

            }

        }
    }

    /// <summary>
    /// Destroys the panel at once and nulls panel and contents, so the next Show takes the full
    /// build path.
    /// </summary>
    public override void Hide()
    {
        DestroyImmediate(panel);
        CleanUp ();
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }


    /// <summary>
    /// Replaces all_data with a list copy of PvpRankBattle.BountyChallengeRecords. Cast throws
    /// InvalidCastException if an element is not a BountyChallengeRecord.
    /// </summary>
    private void UpdateRecordInfo()
    {
        all_data = new List<PvpRankBattle.BountyChallengeRecord>();

            all_data = PvpRankBattle.BountyChallengeRecords.Cast<PvpRankBattle.BountyChallengeRecord>().ToList();
    }

    /// <summary>
    /// Takes three paths. If contents still exists, it only re-adds the top title and shows the
    /// scroll panel. If cardselector is set, it does nothing. Otherwise it builds the panel when
    /// needed, then the title, widget lookups, a hidden ScrollView and fixed positions.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
    {
        if (contents != null) {
            SetupAniTop();

            scrollPanel.SetActive(true);
            return;

        }
        if (cardselector != null) {
                return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "RecordPagePanel";
            panel.AddComponent<UIPanel>();
   
            contents = NGUITools.AddChild(panel);
            contents.name = "RecordPageContents";

            contents.transform.localPosition = new Vector3(0, 0, 0);

            scrollPanel = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GuildScrollPanel") as GameObject);
            Debug.Log("scrollPanel:" + scrollPanel.transform.localPosition);
            widgetCollector = scrollPanel.GetComponent<WidgetsCollector>();
        }


        SetupAniTop();
  
        SetupBasicWidget();
        // The ScrollView stays hidden until SetGridItem's ten-frame callback shows it with the new
        // rows.
        ScrollView.SetActive(false);

        SetupInitPos();

    }

    private void SetupInitPos()
    {
        ScrollPanel.transform.localPosition = new Vector3(0f, 0f, 0f);
        ScrollBar.transform.localPosition = new Vector3(395f, 30f, 0f);
        ScrollView.GetComponent<UIGrid>().cellHeight = 100.0f;
        ScrollObj.transform.localPosition = new Vector3(0f, -100f, 0f);
        ScrollViewBG.transform.localPosition = new Vector3(0f, -60f, 0f);
    }

    /// <summary>
    /// Relies on the prefab's collects order: 0 view, 1 bar, 2 background, 3 scroll object, 4
    /// panel. With a different order, the "as" casts yield null or wrong objects.
    /// </summary>
    private void SetupBasicWidget()
    {
        ScrollView = widgetCollector.collects[0] as GameObject;
        ScrollBar = widgetCollector.collects[1] as GameObject;
        ScrollViewBG = widgetCollector.collects[2] as GameObject;
        ScrollObj = widgetCollector.collects[3] as GameObject;
        ScrollPanel = widgetCollector.collects[4] as GameObject;
    }


    /// <summary>
    /// The title's back button goes to OnBackPage and its home button to GotoMainPage. The object
    /// is kept so OnCardBtnClick can destroy it, and it is recreated on the next Show.
    /// </summary>
    private void SetupAniTop()
    {
        var ui = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString (5000245),
                                           OnBackPage, GotoMainPage, null, null, null, 0, m_iCamp, true);
        aniTop = ui.gameObject;
        ui.gameObject.name = "Ani_Top";
    }

    /// <summary>
    /// Advances the course step, pops back to the root page and pushes MainPage.
    /// </summary>
    void GotoMainPage()
    {
        CourseManager.Instance.NextStepForSendMessage();
        useCardInfo = false;
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    private void OnBackPage()
    {
        OnBtnBackPage(true);
        useCardInfo = false;
    }

    private void OnBtnClicked(GameObject src)
    {

    }



    /// <summary>
    /// The left and right buttons send EnterPreviousPage and EnterNextPage to this object. Each
    /// gets a course tag, a sound and a double-click guard.
    /// </summary>
    private void SetupArrow()
    {
        var arrows = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        arrows.name = "Ani_Arrow";

        leftArrow = arrows.transform.FindChild("LButton").gameObject;
        MainUIGeneral.AddCourseButton(leftArrow, "storepageswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(leftArrow, gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(leftArrow);

        rightArrow = arrows.transform.FindChild("RButton").gameObject;
        MainUIGeneral.AddCourseButton(rightArrow, "storepageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow, gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(rightArrow);

        arrows.transform.localPosition = new Vector3(0f, -50f, -1f);
    }

    /// <summary>
    /// UpdateArrows reads the page field, which OnPageChanged keeps in step with itemPanel.Page.
    /// </summary>
    private void EnterPreviousPage(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        itemPanel.PrevPage();
        UpdateArrows();
    }

    private void EnterNextPage(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        itemPanel.NextPage();
        UpdateArrows();
    }

    /// <summary>
    /// Builds the paged panel with 8 items per page (2 columns of 4), a 1024 page distance and
    /// empty data. Setting parent on the loaded prefab's RecordItem means items made from it start
    /// with this page as parent.
    /// </summary>
    private void SetupItems()
    {
        TouchScrollPanel.Properties p = new TouchScrollPanel.Properties();
        p.itemPrefab = Resources.Load("UILocal/Prefabs/RecordItems") as GameObject;

        var opponent = p.itemPrefab.GetComponent<RecordItem>();
        opponent.parent = gameObject;

        p.pageDistance = 1024;

        p.Data = new object[0];

        p.layoutCallback = LayoutItems;
        p.makeItemCallback = MakeItem;
        p.itemsPerPage = 2 * 4;
        p.btnClickedCallback = OnBtnClicked;
        p.scrollPageChanged = OnPageChanged;

        p.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
        p.pageIdxPosition = new Vector3(0f, -300f, -1f);

        itemPanel = TouchScrollPanel.CreatePanel(contents, (GameObject)Resources.Load("UILocal/Prefabs/SimpleScrollPanel"), p);
    }

    /// <summary>
    /// Row card buttons reach this method by message. It removes the title, marks useCardInfo so
    /// the following Show keeps the list, and forwards a long-press message to the tapped button to
    /// open its detail. The scroll panel is hidden five frames later.
    /// </summary>
    public void OnCardBtnClick(GameObject src) 
    {
        Debug.Log("OnCardBtnClick");
        Debug.Log("src name:" + src.name);
        Destroy (aniTop);
        useCardInfo = true;
        src.SendMessage("OnCardButtonLongPress", src, SendMessageOptions.DontRequireReceiver);
        CDaemon.CallAfterFrames (5, () => {
            scrollPanel.SetActive(false);
        });

    }



    /// <summary>
    /// Hands itemPanel an array snapshot, then empties AllData and all_data. itemPanel keeps its
    /// own copy, but SetGridItem would find no records until the next fetch.
    /// </summary>
    private void EnterPage(int to)
    {
        page = to;

        ALLData = all_data.ToArray();

        itemPanel.Data = ALLData;
        itemPanel.Page = to;

        AllData = null;
        all_data.Clear();
    }

    /// <summary>
    /// Expects exactly 8 items. Index i maps to column i / 4 (0 left, 1 right) and row i % 4. Items
    /// under "FirstPage" start off-screen at x ±720 and tween in to ±158, staggered 0.1 s per row.
    /// Items under "NextPage" sit at ±itemUnit.x.
    /// </summary>
    private void LayoutItems(GameObject[] aniItems)
    {
        for (int i = 0; i < 8; i++) {
            Vector3 p; p = new Vector3();
            if (aniItems[i].transform.parent.name == @"FirstPage") {
                if (i / 4 == 0)
                    p.x = -720;
                else
                    p.x = 720;
            } else if (aniItems[i].transform.parent.name == @"NextPage") {
                if (i / 4 == 0)
                    p.x = -itemUnit.x;
                else
                    p.x = itemUnit.x;
            }
            if (i % 4 == 0)
                p.y = itemUnit.y;
            else if (i % 4 == 2)
                p.y = -itemUnit.y;
            else if (i % 4 == 3)
                p.y = -2 * itemUnit.y;

            // Final row height: for example, i = 6 is row 2, giving 70 + (-100 × 2) = -130.
            p.y = itemUnit.y + itemYShift * (i % 4);

            aniItems[i].transform.localPosition = p;
            if (aniItems[i].transform.parent.name == @"FirstPage") {
                var tween = aniItems[i].AddComponent<TweenPosition>();
                if (i / 4 == 0) {
                    tween.duration = 0.2f;
                    tween.delay = 0.1f * i;
                    tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0.9f, -1f, 1f));
                    tween.from = new Vector3(-720f, 70f + -100f * (i), 0f);
                    tween.to = new Vector3(-158f, 70f + -100f * (i), 0f);
                } else {
                    tween.duration = 0.2f;
                    tween.delay = 0.1f * (i % 4);
                    tween.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0.9f, -1f, 1f));
                    tween.from = new Vector3(720f, 70f + -100f * (i % 4), 0f);
                    tween.to = new Vector3(158f, 70f + -100f * (i % 4), 0f);
                }
                // Btn keeps the laid-out items so DelayTweenPos can move them back out.
                Btn = aniItems;
            }

        }
    }

    /// <summary>
    /// Binds the data as a PvpRankBattle.Record, which is null for any other type. Click, sound and
    /// double-click handlers are added only when the button has no UIButtonMessage yet, so reused
    /// items are not wired twice.
    /// </summary>
    private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        var opponent = aniItem.GetComponent<RecordItem>();
        opponent.Record = data as PvpRankBattle.Record;

        if (opponent.Button.GetComponent<UIButtonMessage>() == null) {
            MainUIGeneral.AddUIButtonMessage(opponent.Button.gameObject, gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(opponent.Button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(opponent.Button.gameObject);
        }

    }

    /// <summary>
    /// last_page is zero-based. With 17 items it is 17 / 8 + 0 = 2; with 16 it is 2 - 1 = 1; with
    /// no data it is -1, which hides the right arrow.
    /// </summary>
    private void UpdateArrows()
    {
        int last_page = itemPanel.Data.Length / itemPanel.ItemsPerPage + (itemPanel.Data.Length % itemPanel.ItemsPerPage == 0 ? -1 : 0);

        if (page == 0)
            leftArrow.SetActive(false);
        else
            leftArrow.SetActive(true);

        if (page >= last_page)
            rightArrow.SetActive(false);
        else
            rightArrow.SetActive(true);
    }

    private void OnPageChanged(TouchScrollPanel src)
    {
        page = itemPanel.Page;
        UpdateArrows();
    }


    /// <summary>
    /// The shared IsClickBtn flag ignores repeated presses once set. LeavePage runs 0.6 s later.
    /// </summary>
    private void OnBtnBackPage(bool isLeft)
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn) {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD ();
            Invoke("LeavePage", 0.6f);
        }
    }

    /// <summary>
    /// Tweens Btn[i] back off-screen to x ±720 on its own row height. The wait comes after the
    /// tween starts, so it does not delay the tween.
    /// </summary>
    IEnumerator DelayTweenPos(int i)
    {
        if (i / 4 == 0) {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-720f, 70f + -100f * (i), 0f));
        } else {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(720f, 70f + -100f * (i % 4), 0f));
        }
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Destroys contents but keeps panel, then pops the page. If the topmost sprite page's ToString
    /// matches the top frame clone, MainPage is pushed.
    /// </summary>
    private void LeavePage()
    {
        FakeHiding();
        manager.PopPage();
        if (manager.spritePage[manager.spritePage.Count - 1].ToString() == @"TopFrame(Clone) (TopFrame)")
            manager.PushPage("MainPage");
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void Awake()
    {
    }


    /// <summary>
    /// Nulling contents makes the next SetupUIWidgets take the build path instead of the restore
    /// path.
    /// </summary>
    private void CleanPart()
    {
        contents = null;

    }


    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    /// <summary>
    /// Unlike Hide, FakeHiding keeps panel, so a later Show reuses it and builds only new contents.
    /// </summary>
    void FakeHiding()
    {
        Destroy(contents);
        CleanPart();
    }

}
