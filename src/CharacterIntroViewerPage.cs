/*
 * Shows a character introduction overlay on top of another page. Show builds a panel under the
 * caller's panel, loads the intro prefab and scales it in, and SetUp or SetUpForFriendSkill must
 * then fill it for one card id. While the overlay is open it hides the card info page's view and
 * the top frame's model camera. The back button advances the course step, scales the contents out,
 * and only then destroys them and pops the page. Hide later destroys the panel and restores the
 * card view.
 */
using UnityEngine;





public class CharacterIntroViewerPage : UIPageManager.UIPage
{
	public AnimationClip[] contentsAni;
	
	public UICardInfoPage uicardinfopage;
	
	
	/// <summary>
	/// The root panel is created once by Show and destroyed by Hide. fix is its child that holds
	/// the prefab, and whether fix exists is how Show tells a first build from a reopen.
	/// </summary>
	GameObject panel;
	GameObject fix;
	GameObject contents;
	UIPageManager manager;
	private TopFrame topframe;
	
	private WidgetsCollector widgetCollector;
	private CardInfoPage cardInfoPage;
	
	int cardID = -1;
	
	
	
	
	void Start ()
	{

	}
	
	void Update ()
	{
	
	}

	public override string Name {
		get {
			return "CharacterIntroViewerPage";
		}
	}
		
	public override UIPanel PagePanel {
		get {
			return panel.GetComponent<UIPanel>();
		}
	}
	
	public override void Show(UIPageManager.UIPage topPage)
	{
		if(cardInfoPage != null)
		{
			cardInfoPage.viewPos.SetActive(false);
		}
		if (! panel) {
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.transform.localPosition = new Vector3(0f, 0f, -100f);
			panel.name = "CharacterIntroViewerPanel";
			panel.AddComponent<UIPanel>();
		}
		
		// A Unity object destroyed by LeavePage compares false here, so a reopen after the back
		// button rebuilds the prefab instead of reusing it.
		if (fix) {
			fix.SetActive(true);
			TweenScale.Begin(contents, 0.3f, Vector3.one);
			return;
		}
		
		// topframe is assigned only on this build path, and Hide relies on it being set.
		topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		topframe.modelCamera.enabled = false;
		fix = NGUITools.AddChild(panel);
		widgetCollector = NGUITools.AddChild(fix, Resources.Load("UILocal/Prefabs/CharacterIntroViewerPanel") as GameObject).GetComponent<WidgetsCollector>();

		widgetCollector.gameObject.transform.localPosition = new Vector3(0f, 40f, 0f);
		
		contents = widgetCollector.gameObject;

		contents.transform.localPosition = new Vector3(0f, 0f, -50f);
		// The contents start at scale zero and grow to full size over 0.3 seconds.
		contents.transform.localScale = Vector3.zero;
		TweenScale.Begin(contents, 0.3f, Vector3.one);
		
		
		
		SetupBtn(BackBtn, "CharacterIntroBack");

	}
	
	
	

	GameObject BackBtn
	{
		get
		{
			// This relies on the prefab listing the back button first in collects.
			return widgetCollector? widgetCollector.collects[0] as GameObject : null;
		}
	}
	
	
	
	

	void SetupBtn(GameObject button, string courseNumber)
	{
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		
		MainUIGeneral.AddCourseButton(button, "CharacterIntroViewerPage", courseNumber);
		
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", global::UIButtonMessage.Trigger.OnClick);
		
		MainUIGeneral.AddDoubleClickPreventer(button);
		
	}
	
	public override void Hide()
	{	
		topframe.infomodelcamera.enabled = false;
		if(cardInfoPage != null)
		{
			cardInfoPage.viewPos.SetActive(true);
		}
		Destroy(panel);
		// Clearing panel, fix and contents together makes the next Show build everything again.
		panel = null;
		fix = null;
		contents = null;
	}
	
	public override void Initialize (UIPageManager manager)
	{
		this.manager = manager;
	}
	
	public void SetUp(int id, CardInfoPage page)
	{
		this.cardID = id;
		this.cardInfoPage = page;
		
		// widgetCollector exists only after Show has built the prefab, so Show must run before
		// either setup method.
		var characterIntroViewer = widgetCollector.GetComponent<CharacterIntroViewer>();
		
		characterIntroViewer.SetInfo(cardID);
		
		for(int i = 0; i < characterIntroViewer.SlotList.Count ; i++)
		{
			characterIntroViewer.SlotList[i].m_EventSlotClick = OnSlotClick;
		}
		
		if(cardInfoPage != null)
		{
			cardInfoPage.viewPos.SetActive(false);
		}
		
	}
	
	public void SetUpForFriendSkill(int id, CardInfoPage page)
	{
		this.cardID = id;
		this.cardInfoPage = page;
		
		var characterIntroViewer = widgetCollector.GetComponent<CharacterIntroViewer>();
		
		characterIntroViewer.SetInfoForFriendSkill(cardID);
		
		for(int i = 0; i < characterIntroViewer.SlotList.Count ; i++)
		{
			characterIntroViewer.SlotList[i].m_EventSlotClick = OnSlotClick;
		}
		
		if(cardInfoPage != null)
		{
			cardInfoPage.viewPos.SetActive(false);
		}
		
	}
	
	void OnBtnClicked(GameObject src)
	{
		
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		
		// Leaving waits for the 0.3-second shrink to finish; LeavePage then destroys fix and pops
		// this page from the manager.
		TweenScale.Begin(contents, 0.3f, Vector3.zero).onFinished.Add(new EventDelegate(LeavePage));
		
	
	}
	
	
	void OnSlotClick(CharacterIntroSlot slot)
	{
	}
	
	void LeavePage()
	{
		Destroy(fix);
		manager.PopPage();
	}
	
	
	
	void OnDestroy ()
	{
		//Clean Reference
		MRelease.ClearAllObjectPoint(this);
		//Clean Reference
	}
	
	
		
}
