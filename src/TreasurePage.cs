/*
 * Implements a page with two tabs, gem upgrade and rank-up, under a shared top title bar. Show
 * creates a depth-15 panel only once and a fresh contents object on each call, then builds the
 * title bar, an info button and the upgrade view. Hide destroys only contents and the title bar,
 * so the panel survives and the next Show rebuilds inside it. Switching tabs destroys the current
 * BuildObj and spawns the other prefab. The rank-up view reports a new card ID back into
 * selectCardID.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class TreasurePage : UIPageManager.UIPage
{
	public GameObject panel;
	private GameObject contents;
	
	GameObject anitop;
	UIPageManager manager;
	WidgetsCollector widgetCollector;
	GameObject BuildObj;
	GameObject InfoBtn;
	
	public string selectCardID = string.Empty;
	
	public override string Name { get { return "TreasurePage"; } }
	
	public override void Show(UIPageManager.UIPage p)
	{
		// Destroyed Unity objects compare equal to null, so once Hide's destroy completes this
		// guard lets the page be shown again.
		if (contents != null)
			return;
		
		if(panel == null)
		{
			panel = NGUITools.AddChild (p.PagePanel.gameObject);
			panel.name = Name + "Panel";
			UIPanel tmp = panel.AddComponent<UIPanel>();
			tmp.depth = 15;
		}
		contents = NGUITools.AddChild(panel);
		contents.name = Name + "Contents";
		contents.transform.localPosition = new Vector3(0f, 0f);
		SetContents();
	}
	
	public override void Hide()
	{
		FakeHiding ();
	}
	
	public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	private void SetupAniTop()
	{
		if(anitop != null)
			Object.DestroyImmediate(anitop);
		
		// Titles, sprite names and callbacks are parallel arrays: entry 0 is the upgrade tab and
		// entry 1 the rank-up tab.
		string[] btnTitle = new string[2];
		btnTitle [0] = CommonData.Instance.TranslatedString(5040241);//分配宝珠
		btnTitle [1] = CommonData.Instance.TranslatedString(5063541);//宝珠进阶
		
		string[] btnSpriteName = new string[2];
		btnSpriteName [0] = "Upgrade";
		btnSpriteName [1] = "RiseInRank";
		
		List<EventDelegate.Callback> callBacks = new List<EventDelegate.Callback>(){
			new EventDelegate.Callback(ShowUpgrade),
			new EventDelegate.Callback(ShowRiseInRank)
		};
		
		UIGeneralTopTitle tobTitle = UIGeneralTopTitle.ShowTop(panel,
		                                                       CommonData.Instance.TranslatedString(5063502),
		                                                       OnBackClicked,
		                                                       GotoMainPage,
		                                                       btnTitle,
		                                                       btnSpriteName,
		                                                       callBacks,
		                                                       2,
		                                                       0,
		                                                       false);
		anitop = tobTitle.gameObject;
		// Marks the first tab active to match the upgrade view that SetContents opens.
		anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
		InfoBtn = NGUITools.AddChild(contents,
		                             Resources.Load("UILocal/Prefabs/InfoBtn") as GameObject);
		// Anchors the info button near the top-right corner; e.g. a 1280 by 720 size puts it at
		// (600, 270).
		InfoBtn.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x/2 - 40, 
		                                              Main.Instance.GetGameeScreenSize().y/2 - 90, 0);
		SetupBtn(InfoBtn, "InfoBtn");
	}
	
	private void SetupBtn( GameObject button, string courseNumber)
	{
		UIButton btn = button.GetComponent<UIButton>();
		btn.onClick.Clear();
		EventDelegate.Add(btn.onClick, OnBtnNotOpen);
		MainUIGeneral.AddCourseButton(button, "BattleRoundPage", courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button , MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	private void OnBtnNotOpen()
	{
		OnQAInfoBtn();
	}
	
	void GotoMainPage()
	{
		
		CourseManager.Instance.NextStepForSendMessage();
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}
	
	private void OnQAInfoBtn()
	{
		GameObject qaInfoPanel = NGUITools.AddChild(contents,
		                                            Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
		PageQAInfo qaInfoPage = qaInfoPanel.GetComponent<PageQAInfo>();
		qaInfoPage.GetComponent<PageQAInfo>().ShowInfo(507020, false);
		qaInfoPage.transform.localPosition = Vector3.back * 600f;
	}
	
	void SetContents()
	{
		SetupAniTop();
		ShowUpgrade();
	}
	
	public void FakeHiding()
	{
		Object.Destroy(contents);
		Object.Destroy(anitop);
	}
	
	private void OnBackClicked()
	{
		Object.DestroyImmediate(anitop);
		manager.PopPage();
	}
	
	void ShowUpgrade()
	{
		//等待UI更新
		CDaemon.CallAfterFrames(11, () => {
			anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
			
			Object.DestroyImmediate(BuildObj);
			
			BuildObj = NGUITools.AddChild(contents,
			                                        Resources.Load("UILocal/Prefabs/GemUpgrade") as GameObject);
		});
	}
	
	void ShowRiseInRank()
	{
		anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
		// DestroyImmediate removes the current view at once, so the new prefab never coexists with
		// it under contents.
		Object.DestroyImmediate(BuildObj);
		
		BuildObj = NGUITools.AddChild(contents,
		                                               Resources.Load("UILocal/Prefabs/TreasureRiseInRank") as GameObject);
		BuildObj.GetComponent<TreasureRiseInRank>().Init(selectCardID,PagePanel);
		// A successful rank-up calls this with the new card ID, so reopening this tab starts from
		// the upgraded card.
		BuildObj.GetComponent<TreasureRiseInRank>().OnResetSelectCardID = new TreasureRiseInRank.ResetSelectCardID(ResetSelectCardID);
	}
	
	void ResetSelectCardID (string s)
	{
		selectCardID = s;
	}
}
