/*
 * Builds and shows a level-selection overlay on top of the current page, using the LevelInfoPanel
 * prefab as its content. The first Show creates a child panel under the top page and instantiates
 * the prefab. It wires the back button and forwards the panel's level clicks through
 * m_EventPanelLevelButtonClick. Later calls, while the content still exists, only reactivate and
 * rescale it and clear the panel's click lock. The back button shrinks the content, destroys it
 * after a delay and pops the page. Hide destroys everything, so the next Show rebuilds it.
 */
using UnityEngine;
using Game;

public class LevelInfoPage : UIPageManager.UIPage {
	public AnimationClip[] contentsAni;
	private GameObject panel;
	private GameObject fix;
	private GameObject contents;
	private UIPageManager manager;
	private TopFrame topframe;
	private WidgetsCollector widgetCollector;
	public static bool useTween = true;
	public override string Name{
		get{ return "LevelInfoPage";}
	}
	public override UIPanel PagePanel {
		get{ return panel.GetComponent<UIPanel>();}
	}
	
	public override void Show(UIPageManager.UIPage topPage){
		

		// Unity treats a destroyed object as false, so after Hide the panel is created again.
		if(!panel)
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.transform.localPosition= new Vector3(0,0,-100);
			
			panel.name = "LevelInfoPanel";
		
			panel.AddComponent<UIPanel>();
		}
		
		// A live fix means the content was already built. After LeavePage destroys it, this test
		// fails and the content is rebuilt below.
		if(fix)
		{
			LevelInfoPanel levelinfo=null;
			
			fix.SetActive(true);
			if(useTween)
				TweenScale.Begin(contents,0.3f,Vector3.one);
			levelinfo = widgetCollector.gameObject.GetComponent<LevelInfoPanel>();
			
			levelinfo.gameObject.SetActive(true);
			levelinfo.ResetButtonLock();
				
			return ;
		}
		
		// The top frame is cached here because Hide uses it. Hide therefore needs a full Show to
		// have run first.
		topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		topframe.modelCamera.enabled = false;
		
		fix  = NGUITools.AddChild(panel);
		// contents briefly holds the prefab asset. It is then reassigned to the spawned instance,
		// which is the object the tweens animate.
		contents = Resources.Load("UILocal/Prefabs/LevelInfoPanel") as GameObject;
		widgetCollector = NGUITools.AddChild(fix,contents).GetComponent<WidgetsCollector>();
		widgetCollector.gameObject.transform.localPosition = new Vector3(0f,40f,0f);
		contents = widgetCollector.gameObject;
		contents.transform.localPosition = new Vector3(0,15,0);

		if(useTween)
		{
			// Starting from zero scale lets the tween grow the content to full size over 0.3 s.
			contents.transform.localScale = Vector3.zero;
			TweenScale.Begin(contents,0.3f,Vector3.one);
		}
		SetupBtn(BackBtn, "LevelInfoBack");

		LevelInfoPanel levelinfoPanel=null;
		levelinfoPanel = widgetCollector.gameObject.GetComponent<LevelInfoPanel>();
		levelinfoPanel.m_EventLevelButtonClick = OnPanelLevelButtonClick;
	
	}

	private GameObject 	BackBtn
	{get { return widgetCollector != null?widgetCollector.collects[0] as GameObject:null; }}
	private void SetupBtn(GameObject button, string courseNumber){			
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		// 引导系统增加记录
		MainUIGeneral.AddCourseButton(button, "LevelInfoPage",courseNumber);
		
		// Clicks are routed by message to OnBtnClicked on this page's object.
		MainUIGeneral.AddUIButtonMessage(button,gameObject,"OnBtnClicked",UIButtonMessage.Trigger.OnClick);
		// 按钮防止重复点击
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	public override void Hide(){
		GameObject.Destroy(panel);
		topframe.infomodelcamera.enabled = false;
		topframe.namecamera.GetComponent<UICamera>().enabled = true;
		Main.Instance.topFrame.namecamera.enabled=true;
		panel = null;
		fix = null;
		contents =null;
		// useTween is static, so it is shared by every page and reset to true here.
		useTween = true;
	}
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	void OnBtnClicked(GameObject src){
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		if(useTween)
			TweenScale.Begin(contents,0.3f,Vector3.zero);
		
		// The 0.35 s delay outlasts the 0.3 s shrink, so the content disappears before it is
		// destroyed.
		Invoke("LeavePage",0.35f);
	}

	void LeavePage()
	{
		GameObject.Destroy(fix);

		manager.PopPage();

	}
	void OnPanelLevelButtonClick(int level)
	{
		// With no subscriber, a level click is dropped.
		if (m_EventPanelLevelButtonClick != null) {
			m_EventPanelLevelButtonClick (level);
		}
	}
	public void SetUp(int activityID,int levelGroupID)
	{
		// widgetCollector is set by the first full Show, so SetUp must come after it.
		LevelInfoPanel levelinfo = widgetCollector.gameObject.GetComponent<LevelInfoPanel>();
		levelinfo.SetUp(activityID, levelGroupID);
	}

	public void SetUpForSTB(int levelGroupID)
	{
		LevelInfoPanel levelinfo = widgetCollector.gameObject.GetComponent<LevelInfoPanel>();
		levelinfo.SetUpForSTB(levelGroupID);	
	}

	public void DisablePanel()
	{
		// This hides the content without destroying it. The next Show's reuse branch reactivates
		// it.
		widgetCollector.gameObject.SetActive(false);
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}


	public delegate void EventPanelLevelButtonClick(int level);
	public EventPanelLevelButtonClick m_EventPanelLevelButtonClick;
}
