/*
 * Shows a page listing the Facebook-share rewards inside the UIPageManager stack. Show builds the
 * panel once and switches the top frame's cameras. It then loads the contents prefab and calls
 * AddRewardList, which fills a scroll panel and animates the first four items in. A reward item's
 * OnRefrash triggers Refrash, which rebuilds the list a frame later and updates the badge states.
 * Hide and LeavePage tear the panel down, and HidePage restores the camera state changed in Show.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using System;
public class ShareToFBRewardPage : UIPageManager.UIPage {

	/// <summary>
	/// Holds the reward item objects built by the scroll panel; Refrash and LeavePage clear it and
	/// set it to null.
	/// </summary>
	public AnimationClip[] contentsAni;  
	private GameObject panel,contents;
	private UIPageManager manager;
	private TopFrame topframe;
	private WidgetsCollector widgetCollector;
	public string pageName;
	private GameObject parentobj;
	private List<GameObject> RewardBox;
	private UIMessageBox _msgBox;
	private GameObject aniTop;
	private Card tmpCard;


	public override string Name
	{
		get
		{
			return pageName;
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
		// The panel is created only when absent, 100 units toward the camera, and is reused on
		// later shows until HidePage destroys it.
		if(!panel)
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.transform.localPosition=new Vector3(0,0,-100);
			panel.name = pageName + "Panel";
			panel.AddComponent<UIPanel>();
		}
		
		topframe= GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		topframe.infomodelcamera.enabled=true;
		topframe.modelCamera.enabled=false;

		// aniTop is taken from a RewardComplexPage if one exists; otherwise it stays null and
		// every use is skipped.
		var rcp = GameObject.Find ("RewardComplexPage(Clone)");
		var rewardComplexPage = (null != rcp) ? rcp.GetComponentInParent<RewardComplexPage>() : null;
		aniTop = (null != rewardComplexPage) ? rewardComplexPage.aniTop : null;
		if (null != aniTop) {
			aniTop.SetActive (true);
		}
		
		contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ShareToFBRewardPageContents") as GameObject);
		contents.transform.localScale=Vector3.one;
		
		widgetCollector = contents.GetComponent<WidgetsCollector>();

		// The background is 160 units shorter than the game screen; for a height of 1136 it
		// becomes 976.
		BackSprite.GetComponent<UISprite> ().height = (int)Main.Instance.GetGameeScreenSize ().y-160;
		
		AddRewardList ();
	}

	GameObject DragPanel
	{
		get
		{
			// The three accessors read fixed slots 0, 1 and 2 of the prefab's WidgetsCollector,
			// and return null before Show has loaded the contents.
			return widgetCollector? widgetCollector.collects[0] as GameObject : null;
		}
	}

	GameObject Guid
	{
		get
		{
			return widgetCollector? widgetCollector.collects[1] as GameObject : null;
		}
	}

	GameObject BackSprite
	{
		get
		{
			return widgetCollector? widgetCollector.collects[2] as GameObject : null;
		}
	}

	void SetupBtn(GameObject button, string courseNumber)
	{
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundCancel);
		MainUIGeneral.AddCourseButton(button, "ShareToFBRewardPage", courseNumber);
		// Clicks are delivered by message to OnBtnClicked on this object.
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	void AddRewardList()
	{
	
		// The clip region is centred 50 units down and is 170 units shorter than the screen; for
		// 640×1136 the size is 640×966.
		DragPanel.GetComponent<ScrollPanel>().Panel.baseClipRegion = new Vector4(0f, -50f, Main.Instance.GetGameeScreenSize().x,Main.Instance.GetGameeScreenSize().y-170f);
		
		RewardBox = new List<GameObject>();
		
		var RewardList = CommonData.Instance.QuestTable.availableShareToFBRewards;

		UnityEngine.Object obj = Resources.Load("UILocal/Prefabs/RewardItemSimple");
		
		// Replaces the empty list built just above with the items the scroll panel creates, one
		// per available reward.
		RewardBox = DragPanel.GetComponent<ScrollPanel>().init (RewardList.Count, obj as GameObject, UIScrollView.Movement.Vertical, true, false); 
		
		// Scrolling stays off while the items are moved; RePostion turns it back on.
		DragPanel.GetComponent<ScrollPanel>().ScrollView.enabled=false;
		
		// A temporary parent gathers all items so their entry animation runs apart from the scroll
		// panel's layout; RePostion moves them back and destroys it.
		parentobj=new GameObject();
		parentobj.layer=LayerMask.NameToLayer("GUI");
		parentobj.transform.parent=DragPanel.GetComponent<ScrollPanel>().ObjParent.transform;
		parentobj.transform.localScale=Vector3.one;
		parentobj.transform.localPosition=Vector3.zero;
		
		Vector3 offset=new Vector3(0f,0f,-1f);
		for (int i = 0; i < RewardList.Count; ++i) {
			// Items get drag-to-scroll only when CourseManager.Step is empty.
			if(CourseManager.Step == string.Empty)
			{
				RewardBox[i].AddComponent<UIDragScrollView>(); 
			}

			RewardBox[i].transform.localScale=Vector3.one;
			RewardBox[i].GetComponent<RewardItemSimple>().BackPage=gameObject;
			RewardBox[i].GetComponent<RewardItemSimple>().BackPanel=panel;
			RewardBox[i].GetComponent<RewardItemSimple>().ShowItem(RewardList[i].id,false);

			RewardBox[i].GetComponent<RewardItemSimple>().OnRefrash = Refrash;
			RewardBox[i].transform.parent=parentobj.transform;
			// The first four items start 500 units lower; after three frames they tween back up
			// over 0.2 s.
			if(i<4)
			{
				Vector3 pos=RewardBox[i].transform.localPosition;
				RewardBox[i].transform.localPosition=new Vector3(pos.x,pos.y-500,pos.z);
			}
		}

		CDaemon.CallAfterFrames (3, () => 
		{			
			for (int i = 0; i < RewardList.Count; ++i) {
				if(i<4)
				{	
					TweenPosition.Begin(RewardBox[i],0.2f,new Vector3(RewardBox[i].transform.localPosition.x,RewardBox[i].transform.localPosition.y+500,RewardBox[i].transform.localPosition.z));
				}
			}
			// Runs at 0.22 s, just after the 0.2 s tweens finish, so the items are in place before
			// being reparented.
			Invoke("RePostion",0.22f);
			
		});
		
	}
	void RePostion()
	{
		for (int i = 0; i < RewardBox.Count; ++i) {
			RewardBox[i].transform.parent=DragPanel.GetComponent<ScrollPanel>().ObjParent.transform;
		}
		
		DragPanel.GetComponent<ScrollPanel>().ScrollView.enabled=true;
		DragPanel.GetComponent<ScrollPanel>().ScrollView.ResetPosition();
		Destroy(parentobj);
	}
	void CheckReward(List<Quest.QuestEntry> questList)
	{
		// Removes only the first entry whose id matches NextDayGift. The break is needed because
		// changing a List while iterating it with foreach makes the next step throw.
		foreach (Quest.QuestEntry reward in questList) {
			if(reward.id==CommonData.Instance.GameSettings.NextDayGift)
			{
				questList.Remove(reward);
				break;
			}
		}
	}
	void PushFunction(string page)
	{
		TweenScale.Begin(contents,0.3f,Vector3.zero);
		Invoke("LeavePush", 0.35f);	
	}

	public void GetReward(bool isGet)
	{
		if (isGet) {
			TweenScale.Begin (contents, 0.3f, Vector3.zero);
		} else 
		{
			TweenScale.Begin(contents,0.3f,Vector3.one);
		}
	}

	public void Refrash(){
		Main.Instance.topFrame.Refresh ();
		for (int i = 0; i < RewardBox.Count; ++i) {
			Destroy(RewardBox[i]);
		}
		RewardBox.Clear();
		RewardBox = null;

		// Rebuilding waits one frame so the items passed to Destroy are gone before AddRewardList
		// creates new ones.
		CDaemon.CallAfterFrames (1, () => 
		{
			AddRewardList();
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.ShareToFBReward);
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail_Friend);
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);

		});
	}

	void OnBtnClicked(GameObject src)
	{
		// The course step advances first, then the contents shrink for 0.3 s, and LeavePage runs
		// at 0.35 s.
		CourseManager.Instance.NextStep (src.GetComponent<CourseButton>());
		TweenScale.Begin(contents,0.3f,Vector3.zero);

		Invoke("LeavePage", 0.35f);
	}	

	void LeavePage() {
		DestroyImmediate(panel);
		RewardBox.Clear ();
		RewardBox = null;
		// Returns the stack to its first page and opens MainPage on top of it.
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}
	
	void GoToStoreCoinPage() {
		TweenScale.Begin(contents,0.3f,Vector3.zero);
		Invoke("StoreCoinPage", 0.35f);
	}

	void pushUICardInfoPage()
	{
		if (tmpCard == null)
			return;
		// The contents are hidden while details show. For a message box, its second action,
		// backToGiftPage, shows them again.
		contents.SetActive(false);
		if (tmpCard.Info.Type == CardType.General) {
			if (null != aniTop) {
				aniTop.SetActive (false);
			}
			UICardInfoPage uICardInfoPage = manager.PushPage("UICardInfoPage") as UICardInfoPage;
			uICardInfoPage.AtlasCardInfo (tmpCard,false,false);
		} else if (tmpCard.Info.Type == CardType.Fragment
		           || tmpCard.Info.Type == CardType.Item
		           || tmpCard.Info.Type == CardType.Equipment) {
			var uimsgbox_info= new UIMessageBoxInfo();
			
			uimsgbox_info.title = CommonData.Instance.TranslatedString(5110022);
			uimsgbox_info.infomation = tmpCard.Info.Name;
			
			string str = null;
			str = CommonData.Instance.TranslatedString (CommonData.Instance.CardAppearanceTable.Data [tmpCard.InfoID].Introduction);
			
			UIMessageBox.ShowCardDetail(uimsgbox_info,this.PagePanel, str, tmpCard.InfoID,
			                            new Action[2] {
				() => {
					return;
				},
				() => {
					backToGiftPage();
				}
			});
		}
		
		// tmpCard is cleared so each long press must supply a new card.
		tmpCard = null;
	}

	void backToGiftPage()
	{
		contents.SetActive (true);
	}
	
	void OnCardButtonLongPress(GameObject go)
	{
		CardButton tmp = go.GetComponent<CardButton>();
		if (tmp.ButtonCard != null) {
			tmpCard = tmp.ButtonCard;
			pushUICardInfoPage();
		}
	}

	void Update(){


	}
	public override void Hide()
	{
		// The 0.15 s delay lets a closing animation play before HidePage destroys the panel.
		Invoke("HidePage", 0.15f);
	}

	void HidePage()
	{
		
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.ShareToFBReward);
		
		// Reverses the camera switch made in Show.
		topframe.infomodelcamera.enabled=false;
		topframe.modelCamera.enabled=true;
		DestroyImmediate(panel);
		panel=null;
		contents=null;
	}
	
	void LeaveThisPage()
	{		
		if (contents != null) {
			// Slides the contents 1024 units left over 0.1 s.
			TweenPosition.Begin(contents, 0.1f, new Vector3(-1024.0f,-15,0.0f));
		}
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	void Reposition(){
		Guid.GetComponent<UIGrid> ().repositionNow = true;
		// Springs the drag panel to y = 120 using its SpringPanel.
		DragPanel.GetComponent<SpringPanel> ().target = new Vector3 (0, 120, 0);
		DragPanel.GetComponent<SpringPanel> ().enabled = true;
	}
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this); 
	}
}
