/*
 * A modal page that lists the rewards taken from mails. Show builds a panel in front of the top
 * page, instantiates the MailGotItemViewerPanel prefab and scales it up from zero. The page relays
 * the panel's check-button and icon-click events to its own public callbacks. SetUp and EnableMask
 * forward to that panel, so they work only after Show has built it. A second Show while the
 * widgets still exist just reactivates them and scales them back in. The back button shrinks the
 * content and pops the page. Hide tears down the panel and turns the name camera back on.
 */
using System;
using UnityEngine;using System.Collections.Generic;
using Game;

[AddComponentMenu("UIPageManager/UIPage/MailGotItemViewerPage")]
[Serializable]
public class MailGotItemViewerPage : UIPageManager.UIPage
{
    public delegate void EventCheckButtonClick(List<Mail> mailList);
    public AnimationClip[] contentsAni;
    private GameObject panel;
    private GameObject fix; 
    private GameObject contents;

    WidgetsCollector widgetCollector = null;

    private UIPageManager manager;
    private TopFrame topframe;

    public EventCheckButtonClick m_EventCheckButtonClick = null;
    public delegate void EventIconClick(int cardID, int itemAmount);
    public EventIconClick m_EventIconClick = null;

	#region Override Implementations
	public override string Name
	{
		get
		{
			return "MailGotItemViewerPage" ;
		}
	}
	public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }
	public override void Show(UIPageManager.UIPage topPage)
    {			
         Main.Instance.topFrame.namecamera.enabled = false;

		if (!panel)
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.transform.localPosition = new Vector3(0, 0, -100);
			panel.name = "MailGotItemViewerPanel"; 
			panel.AddComponent<UIPanel>();
		}

        // fix lives until LeavePage or Hide. While it exists, a repeated Show only re-shows it,
        // rescales contents to full size and enables the mask collider.
        if( fix ){
            fix.SetActive(true);
            TweenScale.Begin(this.contents, 0.3f, Vector3.one);
            EnableMask(true);
            return;
        }
		this.topframe=GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
        this.topframe.modelCamera.enabled = false;

		fix = NGUITools.AddChild(panel);
        widgetCollector = NGUITools.AddChild(fix, Resources.Load("UILocal/Prefabs/MailGotItemViewerPanel") as GameObject).GetComponent<WidgetsCollector>();
        widgetCollector.gameObject.transform.localPosition = new Vector3(0, 40, 0);
        this.contents = widgetCollector.gameObject;
        contents.transform.localPosition = new Vector3(0, 15, -50);
        // Starts at zero scale so that the 0.3 s tween below grows it to full size.
        contents.transform.localScale = Vector3.zero;
        //设置slot属性
        MailGotItemViewerPanel panelObj = widgetCollector.gameObject.GetComponent<MailGotItemViewerPanel>();
        panelObj.m_EventCheckButtonClick = OnCheckButtonClick;
        panelObj.m_EventIconClick = OnIconClick;

        TweenScale.Begin(this.contents, 0.3f, Vector3.one);

        SetupBtn(BackBtn, "MailViewerBack");
        GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
    }
    #endregion
    GameObject BackBtn
    {
        // Element 0 of the prefab's WidgetsCollector must be the back button. Returns null before
        // Show has run.
        get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; }
    }

    /// <summary>
    /// Gives the button the agree sound, a CourseButton for step courseNumber of "MailViewerPage",
    /// a click message to OnBtnClicked on this object, and double-click prevention.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(button, "MailViewerPage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    public override void Hide()
    {
        // topframe is set only by the full build in Show, so Hide relies on that build having
        // happened.
        this.topframe.infomodelcamera.enabled = false;
        Destroy(this.panel);
        Main.Instance.topFrame.namecamera.enabled = true;
		panel = null;
        fix = null;
        contents= null;
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public void SetUp(Mail mail)
    {
        // widgetCollector is set only by Show, so calling SetUp before it throws a
        // NullReferenceException.
        MailGotItemViewerPanel panelObj = widgetCollector.gameObject.GetComponent<MailGotItemViewerPanel>();
        panelObj.SetUp(mail);
    }

    public void SetUp(List<Mail> mailList)
    {
        MailGotItemViewerPanel panelObj = widgetCollector.gameObject.GetComponent<MailGotItemViewerPanel>();
            panelObj.SetUp(mailList);
    }

    public void EnableMask(bool enable)
    {
        MailGotItemViewerPanel panelObj = widgetCollector.gameObject.GetComponent<MailGotItemViewerPanel>();
        panelObj.EnableMask(enable);
    }

    private void OnCheckButtonClick(List<Mail> mailList)
    {
        if(m_EventCheckButtonClick != null)
        {
            m_EventCheckButtonClick(mailList);
        }
    }

    void OnBtnClicked(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        // Shrinks contents over 0.3 s. LeavePage is invoked at 0.35 s, after the tween ends.
        TweenScale.Begin( this.contents, 0.3f, Vector3.zero);
        Invoke("LeavePage", 0.35f);
    }

    private void OnIconClick(int cardID, int itemAmount)
    {
        if(m_EventIconClick != null)
        {
            m_EventIconClick(cardID, itemAmount);
        }
    }
    
    private void LeavePage()
    {
        // Destroys only fix here; the panel and its references are cleared in Hide.
        Destroy( this.fix );
        this.manager.PopPage();
    }

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
