/*
 * Hosts the damage ranking pop-up as a page. Show builds a panel under the calling page, loads the
 * ranking prefab into it and scales it in, and switches off the top frame's cameras. Hide turns
 * those cameras back on and destroys the panel. The back button advances the course step, scales
 * the contents out and pops the page once the tween has finished. SetUp passes a level group ID to
 * the loaded ranking panel, so it only works after Show has run.
 */
using UnityEngine;
using GLib;

public class DamageChartPage : UIPageManager.UIPage
{
	public GameObject panel;
	private GameObject fix;
	private GameObject contents;

	private UIPageManager manager;

	private TopFrame topframe;
	private WidgetsCollector widgetCollector;

	public AnimationClip[] contentsAni;
	public override string Name
	{
		get {return "DamageChartPage"; }
	}
	public override UIPanel PagePanel
	{
		get {return panel.GetComponent<UIPanel>(); }
	}
	
	/// <summary>Event /// </summary>
	public override void Show(UIPageManager.UIPage topPage)
	{
		//↓↓↓↓↓↓↓↓讓戰鬥情報的Squeeze框框出來在近景渲染時會疊在背景上方↓↓↓
		if( !BattleRoundPage.ShowUI )
		{
			// A slot's card view can hide the battle round content and clear ShowUI. Showing this
			// page again then brings that content and this panel back, and sets the flag so this
			// runs only once.
			GameObject battleRoundPageObj = GameObject.Find("BattleRoundPage(Clone)");
			if( battleRoundPageObj != null )
			{
				if( battleRoundPageObj.GetComponent<BattleRoundPage>().RoundPageContent != null )
				{
					Main.Instance.topFrame.PushTopObj();			
					battleRoundPageObj.GetComponent<BattleRoundPage>().RoundPageContent.SetActive( true );
					panel.SetActive( true );
					BattleRoundPage.ShowUI = true;
				}
			}
		}
		//↑↑↑↑↑↑↑↑讓戰鬥情報的Squeeze框框出來在近景渲染時會疊在背景上方↑↑↑

		//隱藏Object特效攝影機
		Main.Instance.topFrame.namecamera.enabled = false;	
		
		if( !panel )
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.transform.localPosition = new Vector3(0f, 0f, -100f);
			panel.name = "DamageChartPanel";
			panel.AddComponent<UIPanel>();
		}

		// fix survives between shows until Hide or LeavePage clears it. A reshow therefore only
		// reactivates it and replays the scale-in instead of loading the prefab again.
		if(fix)
		{
			fix.SetActive(true);
			TweenScale.Begin(contents, 0.3f, Vector3.one);
		}
		else
		{
			//關閉TopFrame攝影機
			topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
			topframe.modelCamera.enabled = false;
			topframe.namecamera.gameObject.GetComponent<UICamera>().enabled = false;

			//加上修正框
			fix = NGUITools.AddChild(panel);
			GameObject sceneContents = Resources.Load("UILocal/Prefabs/DamageChartPanel") as GameObject;
			widgetCollector = NGUITools.AddChild(fix, sceneContents).GetComponent<WidgetsCollector>();
			widgetCollector.gameObject.transform.localPosition = new Vector3(0f, 40f, 0f);
			contents = widgetCollector.gameObject;

			contents.transform.localPosition = new Vector3(0f, 15f, -50f);
			// Starting at zero scale lets the 0.3 second tween grow the contents to full size.
			contents.transform.localScale = Vector3.zero;
			TweenScale.Begin(contents, 0.3f, Vector3.one);

			SetupBtn(BackBtn, "DamageChartBack");
		}
	}
	
	GameObject BackBtn
	{
		// The back button is the first widget the prefab collects; this is null until the prefab
		// has been loaded.
		get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; }
	}
	
	/// <summary>Method /// </summary>
	void SetupBtn(GameObject button, string courseNumber)
	{
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddCourseButton(button, "DamageChartPage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	/// <summary>
	/// Nulling fix and contents makes the next Show rebuild everything from the prefab.
	/// </summary>
	public override void Hide()
	{
		//開啟Model特效攝影機
		topframe.modelCamera.enabled = true;
		topframe.namecamera.gameObject.GetComponent<UICamera>().enabled = true;
		
		Destroy(panel);
		Main.Instance.topFrame.namecamera.enabled = true;
		panel = null;
		fix = null;
		contents = null;
	}
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	/// <summary>Callback /// </summary>
	void OnBtnClicked(GameObject src)
	{
		CourseManager.Instance.NextStep( src.GetComponent<CourseButton>() );
		TweenScale.Begin(contents, 0.3f, Vector3.zero);
		
		// 0.35 seconds is just past the 0.3 second shrink, so the page is popped after the
		// contents have vanished.
		Invoke("LeavePage", 0.35f);
	}
	
	void LeavePage()
	{
		Destroy(fix);
		manager.PopPage();
	}
	
	/// <summary>
	/// Needs widgetCollector from an earlier Show; the panel then requests its data from the
	/// server.
	/// </summary>
	public void SetUp( int levelGroupID )
	{
		DamageChartPanel MyDamageChart = widgetCollector.gameObject.GetComponent<DamageChartPanel>();
		MyDamageChart.SetUp( levelGroupID );
	}
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
