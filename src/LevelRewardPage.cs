/*
 * Shows the available level rewards as a scrollable list of reward items under the top page's
 * panel. Show builds the panel and contents, and AddRewardList fills the scroll panel. The first
 * four items slide up into place, after which RePostion returns them to the scroll list and turns
 * scrolling back on. Items call Refrash to rebuild the list, and leaving shrinks the contents
 * before the panel is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

public class LevelRewardPage : UIPageManager.UIPage {
	public AnimationClip[] contentsAni;

	// The panel and its contents.
	private GameObject panel;
	private GameObject contents;
	private UIPageManager manager;
	private TopFrame topframe;
	private WidgetsCollector widgetCollector;
	public string pageName;
	private GameObject parentobj;
	
	private List<GameObject> RewardBox;
	UIMessageBox _msgBox;
	private GameObject aniTop;

	public override string Name {
		get { return pageName; }
	}
	
	public override UIPanel PagePanel {
		get { return panel.GetComponent<UIPanel>(); }
	}

	public override void Show (UIPageManager.UIPage topPage)
	{
		// The panel is created once and reused across Show calls until it is destroyed.
		if (!panel) {
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.transform.localPosition = new Vector3(0, 0, -100);
			panel.name = pageName + "Panel";
			panel.AddComponent<UIPanel>();
		}

		// Swaps the top frame's cameras while this page is visible; HidePage swaps them back.
		this.topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		topframe.infomodelcamera.enabled = true;
		this.topframe.modelCamera.enabled = false;

		GameObject tmpRewObj;
		tmpRewObj = GameObject.Find("RewardComplexPage(Clone)");
		// aniTop is taken from a RewardComplexPage if one exists, so it can be hidden while a card
		// info page is pushed.
		RewardComplexPage reward = null != tmpRewObj ? tmpRewObj.GetComponentInParent<RewardComplexPage>() : null;
		this.aniTop = null != reward ? reward.aniTop : null;
		if( null != aniTop ) { aniTop.SetActive( true ); }
		
		contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/LevelRewardPageContents") as GameObject);
		contents.transform.localScale = Vector3.one;
		
		widgetCollector = contents.GetComponent<WidgetsCollector>();
		
		// Background height is the screen height minus 160, e.g. 800 on a 960-high screen.
		BackSprite.GetComponent<UISprite>().height = (int)Main.Instance.GetGameeScreenSize().y - 160;
		
		AddRewardList();
	}

	/// <summary>
	/// The contents prefab's WidgetsCollector must hold the drag panel, grid and background at
	/// indices 0, 1 and 2.
	/// </summary>
	private GameObject DragPanel
	{
		get { return widgetCollector? widgetCollector.collects[0] as GameObject : null; }
	}

	private GameObject Guid
	{
		get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; }
	}

	private GameObject BackSprite
	{
		get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; }
	}
	
	private void SetupBtn(GameObject button, string courseNumber) 
	{
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundCancel);
		MainUIGeneral.AddCourseButton(button, "LevelRewardPage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	private void AddRewardList() 
	{
		ScrollPanel scrollPanel = DragPanel.GetComponent<ScrollPanel>();
		// The clip region spans the full screen width and the screen height minus 170, centred 50
		// units down.
		scrollPanel.Panel.baseClipRegion = new Vector4(0, -50, Main.Instance.GetGameeScreenSize().x, Main.Instance.GetGameeScreenSize().y - 170);;

		RewardBox = new List<GameObject>();
		List<Quest.QuestEntry> RewardList = CommonData.Instance.QuestTable.availableLevelRewards;
		UnityEngine.Object prefItem = Resources.Load("UILocal/Prefabs/RewardItemSimple");
		// init creates one item per reward entry, and its returned list replaces the one created
		// just above. Scrolling stays off until RePostion runs.
		RewardBox = DragPanel.GetComponent<ScrollPanel>().init(RewardList.Count, prefItem as GameObject, UIScrollView.Movement.Vertical, true, false);
		DragPanel.GetComponent<ScrollPanel>().ScrollView.enabled = false;

		// Temporary parent for the slide-in. Items are moved back out of it in RePostion, which
		// then destroys it.
		parentobj = new GameObject();
		parentobj.layer = LayerMask.NameToLayer("GUI");
		parentobj.transform.parent = DragPanel.GetComponent<ScrollPanel>().ObjParent.transform;
		parentobj.transform.localScale = Vector3.one;
		parentobj.transform.localPosition = Vector3.zero;

		Vector3 berg = new Vector3(0, 0, -1);
		for (int i = 0; i < RewardList.Count; ++i)
		{
			// Items are draggable only while CourseManager.Step is empty.
			if (CourseManager.Step == string.Empty)
			{
				RewardBox[i].AddComponent<UIDragScrollView>();
			}
			
			RewardBox[i].transform.localScale = Vector3.one;
			RewardBox[i].GetComponent<RewardItemSimple>().BackPage = gameObject;
			RewardBox[i].GetComponent<RewardItemSimple>().BackPanel = this.panel;
			RewardBox[i].GetComponent<RewardItemSimple>().ShowItem(RewardList[i].id, false);
			RewardBox[i].GetComponent<RewardItemSimple>().OnRefrash = Refrash;
			RewardBox[i].transform.parent = parentobj.transform;

			// Only the first four items slide in. Here they are shifted 500 down, and three frames
			// later they are tweened 500 back up over 0.2 s, e.g. y 0 becomes -500 and then
			// returns to 0.
			if (i < 4)
			{
				Vector3 tmpPos = RewardBox[i].transform.localPosition;
				RewardBox[i].transform.localPosition = new Vector3(tmpPos.x, tmpPos.y - 500f, tmpPos.z);
			}
		}
		
		CDaemon.CallAfterFrames(3, delegate() {
			for (int i = 0; i < RewardList.Count; ++i)
			{
				if (i < 4)
				{
					TweenPosition.Begin(RewardBox[i], 0.2f, new Vector3(RewardBox[i].transform.localPosition.x, RewardBox[i].transform.localPosition.y + 500f, RewardBox[i].transform.localPosition.z));
				}
			}
			// A delay of 0.22 s lets the 0.2 s tweens finish before the items are reparented and
			// scrolling resumes.
			Invoke("RePostion", 0.22f);
		});
	}

	private void RePostion()
	{
		for (int i = 0; i < RewardBox.Count; ++i)
		{
			RewardBox[i].transform.parent = DragPanel.GetComponent<ScrollPanel>().ObjParent.transform;
		}
		DragPanel.GetComponent<ScrollPanel>().ScrollView.enabled = true;
		DragPanel.GetComponent<ScrollPanel>().ScrollView.ResetPosition();
		GameObject.Destroy(parentobj);
	}

	/// <summary>
	/// Removes only the first entry whose id matches the next-day gift; returning right after
	/// Remove keeps the foreach from continuing over the changed list.
	/// </summary>
	private void CheckReward(List<Quest.QuestEntry> questList)
	{
		foreach(Quest.QuestEntry entry in questList)
		{
			if(entry.id == CommonData.Instance.GameSettings.NextDayGift)
			{
				questList.Remove(entry);
				return;
			}
		}
	}

	private void PushFunction(string page)
	{
		TweenScale.Begin(contents, 0.3f, Vector3.zero);
		Invoke("LeavePush", 0.35f);
	}

	/// <summary>
	/// True shrinks the contents to zero scale and false restores full scale, both over 0.3 s.
	/// </summary>
	public void GetReward(bool isGet)
	{
		if(isGet)
		{
			TweenScale.Begin(contents, 0.3f, Vector3.zero);
		}
		else
		{
			TweenScale.Begin(contents, 0.3f, Vector3.one);
		}
	}

	/// <summary>
	/// Destroys every item now, then waits one frame so the destroyed objects are gone before the
	/// list is rebuilt and the stater values are updated.
	/// </summary>
	public void Refrash()
	{
		Main.Instance.topFrame.Refresh();

		for (int i = 0; i < RewardBox.Count; ++i)
		{
			Destroy(RewardBox[i]);
		}
		RewardBox.Clear();
		RewardBox = null;

		CDaemon.CallAfterFrames(1, delegate() 
		{
			AddRewardList();

			// Update stater
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.LevelReward);
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail_Friend);
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
			StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
		});
	}

	/// <summary>
	/// Advances the course step, then leaves 0.35 s later, once the 0.3 s shrink tween has
	/// finished.
	/// </summary>
	private void OnBtnClicked( GameObject src )
	{
		CourseManager.Instance.NextStep( src.GetComponent<CourseButton>() );
		TweenScale.Begin(contents, 0.3f, Vector3.zero);
		Invoke("LeavePage", 0.35f);
	}

	private void LeavePage()
	{
		DestroyImmediate(panel);
		RewardBox.Clear();
		RewardBox = null;

		// Directly back to main
		manager.PopPagesTo(0);
		manager.PushPage("MainPage");
	}

	private void GoToStoreCoinPage()
	{
		TweenScale.Begin(contents, 0.3f, Vector3.zero);
		Invoke("StoreCoinPage", 0.35f);
	}

	private Card tmpCard;
	/// <summary>
	/// Uses tmpCard, set by OnCardButtonLongPress. General cards push the card info page with
	/// aniTop hidden; fragment, item and equipment cards open a detail box whose close action shows
	/// the contents again. tmpCard is cleared afterwards.
	/// </summary>
	private void pushUICardInfoPage()
	{
		if( null == tmpCard ) return;
		
		contents.SetActive( false );
		if( CardType.General == this.tmpCard.Info.Type ) {
			if( null != this.aniTop ) { aniTop.SetActive( false ); }
			UICardInfoPage	uiCardInfoPage = this.manager.PushPage("UICardInfoPage") as UICardInfoPage;
			uiCardInfoPage.AtlasCardInfo( this.tmpCard, false, false );
		} else if( CardType.Fragment == this.tmpCard.Info.Type
			|| this.tmpCard.Info.Type == CardType.Item
			|| this.tmpCard.Info.Type == CardType.Equipment )
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5110022);
			info.infomation = this.tmpCard.Info.Name;
			string expl = null;
			// Introduction is a string ID in the card appearance table, looked up by the card's
			// InfoID.
			expl = CommonData.Instance.TranslatedString (CommonData.Instance.CardAppearanceTable.Data[this.tmpCard.InfoID].Introduction);
			UIMessageBox.ShowCardDetail(info, this.PagePanel, expl, this.tmpCard.InfoID, () => {}, () => { this.backToGiftPage(); } );
		}
		this.tmpCard = null;
	}

	private void backToGiftPage()
	{
		contents.SetActive( true );
	}

	// Callback from container
	private void OnCardButtonLongPress(GameObject go)
	{
		CardButton pressedObj = go.GetComponent<CardButton>();
		if (pressedObj.ButtonCard != null)
		{
			tmpCard = pressedObj.ButtonCard;
			pushUICardInfoPage();
		}
	}
	
	private void Update()
	{
	}

	public override void Hide ()
	{
		Invoke("HidePage", 0.15f);
	}

	/// <summary>
	/// Restores the cameras swapped in Show and clears panel and contents, so the next Show
	/// rebuilds them.
	/// </summary>
	private void HidePage()
	{
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.StartReward);
		topframe.infomodelcamera.enabled = false;
		this.topframe.modelCamera.enabled = true;
		DestroyImmediate(panel);
		panel = null;
		contents = null;
	}

	private void LeaveThisPage()
	{
		if( contents != null )
		TweenPosition.Begin(contents, 0.1f, new Vector3(-1024, -15, 0));
	}

	public override void Initialize (UIPageManager manager)
	{
		this.manager = manager;
	}

	private void Reposition()
	{
		Guid.GetComponent<UIGrid>().repositionNow = true;
		DragPanel.GetComponent<SpringPanel>().target = new Vector3(0, 120, 0);
		DragPanel.GetComponent<SpringPanel>().enabled = true;
	}

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
} // end LevelRewardPage
