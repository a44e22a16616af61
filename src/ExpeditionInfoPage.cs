/*
 * Shows a three-tab information page (guide, FAQ, about) through UIPageManager. Show takes the
 * title, text and pivot from the calling page if it implements Caller. It then builds a panel, a
 * contents child, the top title and a prefab whose WidgetsCollector supplies the buttons, scroll
 * bar and text label by index. Each tab button reloads its text from OptionInfoTable, resets the
 * scroll bar and lays out the label again. Back slides the title away and pops the page after 0.25
 * s. Hide destroys the panel at once and clears the cached references, so the next Show rebuilds
 * everything.
 */
using UnityEngine;
public class ExpeditionInfoPage : UIPageManager.UIPage
{
	public AnimationClip[] contentsAni;
    /// <summary>
    /// The opening page implements this to supply the first title, text and label pivot.
    /// </summary>
    public interface Caller
    {
        string Title { get; }
        string Contents { get; }
        UIWidget.Pivot Pivot { get; }
    }
    public override string Name
    {
        get { return "ExpeditionInfoPage"; }
    }
	
	UIWidget.Pivot pivot;
	
	GameObject panel;
	GameObject contents;
	WidgetsCollector widgetCollector;
	UIGeneralTopTitle topTitle;
    UIPageManager manager;


    string title = string.Empty;
    string announcement = string.Empty;

    public override void Show(UIPageManager.UIPage p)
    {
		// A caller that does not implement Caller leaves the earlier strings in place, which start
		// out empty.
		if (p is ExpeditionInfoPage.Caller) 
		{
			title = (p as ExpeditionInfoPage.Caller).Title;
			announcement = (p as ExpeditionInfoPage.Caller).Contents;
			pivot = (p as ExpeditionInfoPage.Caller).Pivot;
		}
		
		SetupUIWidgets(p.PagePanel.gameObject);
    }
	
    public override void Hide()
    {
		// DestroyImmediate removes the panel at once, and CleanUp nulls panel, contents and the
		// collector so the next Show builds fresh.
		UnityEngine.Object.DestroyImmediate(panel);
        CleanUp();
    }
	
	public override UIPanel PagePanel 
	{
		// Only valid after SetupUIWidgets has created panel.
		get {return panel.GetComponent<UIPanel>();}
	}

    /// <summary>
    /// 設定PageManager
    /// </summary>
    /// <param name="manager"></param>
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }
	

    /// <summary>
    /// 按鈕事件處理
    /// </summary>
    /// <param name="src"></param>
    void OnBtnClicked(GameObject src)
    {
        #region Synopsis Menber

        if (src.name == "Btn_01")
        {
		
			ScrollBar.scrollValue = 0;	
		
            Btn1.GetComponent<UIImageButton>().isEnabled = false;
            Btn2.GetComponent<UIImageButton>().isEnabled = true;
            Btn3.GetComponent<UIImageButton>().isEnabled = true;
            CommonData.Instance.OptionInfoTable.Data.TryGetValue("GuideBook", out announcement);
			// The guide and FAQ texts mark line breaks as "<br>", which become newlines for the
			// label.
			announcement = announcement.Replace("<br>", "\n");
			
			// Text tabs align to the top left; the about tab uses Top.
			pivot = UIWidget.Pivot.TopLeft;

			SetupAnnouncements();

        }

        #endregion

        #region Synopsis Lieutenant

        if (src.name == "Btn_02")
        {
		
			ScrollBar.scrollValue = 0;
			
            Btn1.GetComponent<UIImageButton>().isEnabled = true;
            Btn2.GetComponent<UIImageButton>().isEnabled = false;
            Btn3.GetComponent<UIImageButton>().isEnabled = true;
            CommonData.Instance.OptionInfoTable.Data.TryGetValue("FAQ", out announcement);
			announcement = announcement.Replace("<br>", "\n");
			
			pivot = UIWidget.Pivot.TopLeft;

			SetupAnnouncements();
        }

        #endregion

        #region Synopsis War

        if (src.name == "Btn_03")
        {
			
			ScrollBar.scrollValue = 0;
		
            Btn1.GetComponent<UIImageButton>().isEnabled = true;
            Btn2.GetComponent<UIImageButton>().isEnabled = true;
            Btn3.GetComponent<UIImageButton>().isEnabled = false;
            CommonData.Instance.OptionInfoTable.Data.TryGetValue("About", out announcement);
			// The about text is a format string: {0} receives the version and build and {1} the
			// language, and missing or empty text first becomes the empty string.
			announcement = string.IsNullOrEmpty(announcement) ? string.Empty : MainUIGeneral.FormatString(announcement);
			announcement = string.Format(announcement, "Ver. " + ServerInterface.Version() + " Build " + ServerInterface.Build(), ServerInterface.GetLanguage());
            
			pivot = UIWidget.Pivot.Top;

			SetupAnnouncements();
        }
        #endregion
    }
	
	public void OnBackClicked(bool left)
	{
		GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
		// Slides the title up by 80 units over 0.2 s while the leave timer runs.
		TweenPosition.Begin(topTitle.gameObject, 0.2f, 
     		new Vector3(topTitle.gameObject.transform.localPosition.x, topTitle.gameObject.transform.localPosition.y + 80,topTitle.gameObject.transform.localPosition.z));	
		// PlayAnimation plays no clip; it only calls OnLeaveCompleted after 0.25 s.
		PlayAnimation("leave", "OnLeaveCompleted");
	}	
	
	public void OnLeaveCompleted()
	{
        manager.PopPage();
	}

    #region Widgets Accessors
	
	/// <summary>
	/// Collector order in the prefab: 0 and 1 are the first two buttons, 2 the text label, 3 the
	/// scroll bar and 4 the third button.
	/// </summary>
	GameObject Btn1
	{
		get{return widgetCollector.collects[0] as GameObject;}
	}

	GameObject Btn2
	{
		get{return widgetCollector.collects[1] as GameObject;}
	}
	
	GameObject Btn3
	{
		get{return widgetCollector.collects[4] as GameObject;}
	}
	
	UIScrollBar ScrollBar
	{
		get{return (widgetCollector.collects[3] as GameObject).GetComponent<UIScrollBar>();}
	}
	
    UILabel Announcements 
	{
		get{return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>();}
	}
	
    #endregion
	
    #region Setup UI Widgets

    void SetupUIWidgets(GameObject parent)
    {
        // Returns early while contents exists, so repeated calls do not duplicate widgets.
        if (contents != null) return;
        #region Panel
        if (panel == null)
        {
            // The panel is reused after FakeHiding, which clears only contents and the collector.
            panel = NGUITools.AddChild(parent);
            panel.name = "ExpeditionInfoPagePanel";
            panel.AddComponent<UIPanel>();
        }
        #endregion

        #region Activities Contents
        contents = NGUITools.AddChild(panel);
        contents.name = "ExpeditionInfoPageContents";
        contents.transform.localPosition = Vector3.zero;
        #endregion
		// Order matters: the collector must exist before SetupAnnouncements reads the label
		// through it.
		SetupAniTop();
        SetupMain();
		SetupAnnouncements();
		PlayAnimation("enter", null);
    }
	
	void PlayAnimation (string clipName, string callback)
	{
		// clipName is ignored; only the callback is scheduled, through MonoBehaviour.Invoke.
		if (callback != null) Invoke(callback, 0.25f);
	}
	
	void SetupAniTop()
	{
		topTitle = UIGeneralTopTitle.ShowTopTitle(contents, title, null, null,
			CommonData.Instance.TranslatedString(5000011), OnBackClicked, title, true);
		topTitle.name = "Ani_Top";
	}
	
	void SetupMain()
	{
		widgetCollector = NGUITools.AddChild(contents, 
			(Resources.Load("UILocal/Prefabs/ExpeditionInfoPageContentsV2") as GameObject)).GetComponent<WidgetsCollector>();
		
		SetupBtn(Btn1, 5001203, "Btn1");
		SetupBtn(Btn2, 5001207, "Btn2");
		SetupBtn(Btn3, 5006120, "Btn3");	
		
		// The first tab starts selected, but its text comes from the caller, not the table.
		Btn1.GetComponent<UIImageButton>().isEnabled = false;
	}
	
	void SetupAnnouncements()
	{
		Announcements.pivot = pivot;
		Announcements.text = announcement;
		// The label's BoxCollider takes the text bounds for height and vertical centre, while its
		// width stays at 27 and its x centre at 13.
		Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);
		BoxCollider boxC = Announcements.collider as BoxCollider;
		Vector2 s = bound.size;
		s.x = 27;
		Vector2 c = bound.center;
		c.x = 13;
		boxC.size = s;
		boxC.center = c;
	}
	
	void SetupBtn(GameObject button,string text, string courseNumber)
	{
		((button.transform.FindChild("Label")).GetComponent<UILabel>()).text = text;
		
		// Each button gets a course hook, a click message to this page's OnBtnClicked and the
		// agree sound.
		MainUIGeneral.AddCourseButton(button, "systempage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	
	void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}
	
	void SetupAnimations()
	{
		// The Animation is added only once, with contentsAni[0] as "enter" and contentsAni[1] as
		// "leave".
		if (contents.animation == null)
		{
			contents.AddComponent<Animation>();
			contents.animation.AddClip(contentsAni[0], "enter");
			contents.animation.AddClip(contentsAni[1], "leave");
		}
	}
	
    #endregion

    #region Release Resources

    void FakeHiding()
    {
        // Destroy takes effect at frame end while the references are cleared at once; the panel is
        // kept.
        UnityEngine.Object.Destroy(contents);
        CleanPart();
    }
	
	void CleanPart()
	{
		contents = null;
        widgetCollector = null;
	}

    void CleanUp()
    {
		CleanPart();
        panel = null;
    }
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
    #endregion
}
