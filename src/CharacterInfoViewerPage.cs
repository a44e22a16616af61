/*
 * A UIPageManager page that shows a CharacterInfoViewerPanel prefab growing from zero scale inside
 * its own panel while the TopFrame model camera is off. Show builds the panel and contents the
 * first time and afterwards only reactivates and rescales them. The back button shrinks the
 * contents, then destroys them and pops the page. Hide restores the cameras and destroys the panel
 * so that the next Show rebuilds it, and SetUp needs the prefab that Show built.
 */
using UnityEngine;

public class CharacterInfoViewerPage : UIPageManager.UIPage
{
    public AnimationClip[] contentsAni;

    private GameObject panel;
    private GameObject fix;
    private GameObject contents;
    private UIPageManager manager;
    private TopFrame topframe;
    private WidgetsCollector widgetCollector;

    /// <summary>
    /// 界面名称
    /// </summary>
    public override string Name
    {
        get { return "CharacterInfoViewerPage"; }
    }

    /// <summary>
    /// 界面panel
    /// </summary>
    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    /// <summary>
    /// 显示界面
    /// </summary>
    /// <param name="topPage"></param>
    public override void Show(UIPageManager.UIPage topPage)
    {
        if (!panel)
        {
            // Created once as a child of the page below, at z -100 so it sits in front of that
            // page.
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.transform.localPosition = new Vector3(0, 0, -100);
            panel.name = "CharacterInfoViewerPanel";
            panel.AddComponent<UIPanel>();
        }

        // If fix still exists, the contents were built earlier and only need showing again with
        // the scale tween.
        if (fix)
        {
            fix.SetActive(true);
            
            TweenScale.Begin(contents,0.3f,Vector3.one);
        }
        else
        {
            // 關閉相機
            topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
            // Requires a "TopFrame(Clone)" object in the scene; its model camera stays off until
            // Hide turns it back on.
            topframe.modelCamera.enabled = false;

            fix = NGUITools.AddChild(panel);

            widgetCollector = NGUITools.AddChild(fix, Resources.Load("UILocal/Prefabs/CharacterInfoViewerPanel") as GameObject).GetComponent<WidgetsCollector>();
            widgetCollector.gameObject.transform.localPosition = new Vector3(0f,40f,0f);

            contents = widgetCollector.gameObject;
            contents.transform.localPosition = new Vector3(0f, 0f, -50f);
            // Starts at zero scale and grows to full size over 0.3 seconds.
            contents.transform.localScale = Vector3.zero;

            TweenScale.Begin(contents, 0.3f, Vector3.one);

            SetupBtn(BackBtn, "CharacterInfoBack");
        }
    }

    /// <summary>
    /// The first collected widget of the prefab; null until the prefab has been built.
    /// </summary>
    private GameObject BackBtn { get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; } }

    private void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(button, "CharacterInfoViewerPage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// 隐藏界面
    /// </summary>
    public override void Hide()
    {
        // Uses topframe, which is assigned only when Show builds the contents.
        topframe.infomodelcamera.enabled = false;
        topframe.modelCamera.enabled = true;
        
        Destroy(panel);

        // Cleared so that the next Show rebuilds the panel and contents.
        panel = null;
        fix = null;
        contents = null;
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public void SetUp(int id)
    {
        CharacterInfoViewerPanel InfoPanel = widgetCollector.gameObject.GetComponent<CharacterInfoViewerPanel>();
        InfoPanel.SetUp(id);
    }

    private void OnBtnClicked(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        // The 0.35 second delay outlasts the 0.3 second shrink, so the contents finish shrinking
        // before LeavePage destroys them.
        Invoke("LeavePage", 0.35f);
    }

    private void LeavePage()
    {
        Destroy(fix);
        manager.PopPage();
    }

    // Use this for initialization
    void Start() 
    {
	}
	
	// Update is called once per frame
	void Update() 
    {
	}

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
