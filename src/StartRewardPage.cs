/*
 * Builds a start-reward list page inside the panel of the page passed to Show. It creates a panel
 * and loads a contents prefab, then fills a ScrollPanel with one RewardItemSimple row per entry in
 * CommonData.Instance.QuestTable.availableStartRewards. The first four rows start 500 units low
 * and slide up a few frames later, and RePostion then hands every row back to the scroll panel and
 * turns scrolling on. When a row calls Refrash, all rows are destroyed and the list is rebuilt one
 * frame later. LeavePage returns to "MainPage", while Hide restores the top-frame cameras and
 * destroys the panel after a short delay.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StartRewardPage : UIPageManager.UIPage
{
	public AnimationClip[] contentsAni;
	public int QuestType = 0;
	private GameObject panel;
	private GameObject contents;
	private UIPageManager manager;
	private TopFrame topframe;
	private WidgetsCollector widgetCollector;
	public string pageName;
	private GameObject parentobj;
	private List<GameObject> RewardBox;
	private UIMessageBox _msgBox;
	private GameObject aniTop;
	private Game.Card tmpCard=null;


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
		// The panel is created only when none exists, but contents is added again on every Show,
		// so the panel field survives until HidePage clears it.
		if(!panel)
		{
			panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
			panel.transform.localPosition = new Vector3(0.0f,0.0f,-100.0f);
			panel.name = pageName + "Panel";
			panel.AddComponent<UIPanel>();
		}
		// Show needs a live object named "TopFrame(Clone)"; if none exists, the GetComponent call
		// on the null result throws. HidePage swaps these two cameras back.
		topframe =  GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		topframe.infomodelcamera.enabled = true;
		topframe.modelCamera.enabled=false;

		GameObject PageObj = GameObject.Find ("RewardComplexPage(Clone)");
		// The RewardComplexPage is optional; without it aniTop stays null and nothing is
		// activated.
		RewardComplexPage page = null != PageObj ? PageObj.GetComponentInParent<RewardComplexPage>() : null;
		aniTop = null != page ? page.aniTop:null ;
		if(null != aniTop)
		{
			aniTop.SetActive(true);
		}
		contents = NGUITools.AddChild(panel,Resources.Load("UILocal/Prefabs/StartRewardPageContents") as GameObject);//搜索路径为Resources下路径名
		contents.transform.localScale = Vector3.one;
		widgetCollector = contents.GetComponent<WidgetsCollector>();
		// widgetCollector must be set on the line above first, because BackSprite reads it. The
		// height is screen height minus 160, so a 1136-high screen gives 976.
		BackSprite.GetComponent<UISprite>().height = (int)Main.Instance.GetGameeScreenSize().y-160;
		AddRewardList();
	}
	
	/// <summary>
	/// DragPanel, Guid and BackSprite are slots 0, 1 and 2 of the prefab's collects array, and they
	/// return null when no collector exists yet.
	/// </summary>
	GameObject DragPanel
	{
		get 
		{
			return widgetCollector?widgetCollector.collects[0] as GameObject:null;
		}
	}
	GameObject Guid
	{
		get 
		{
			return widgetCollector?widgetCollector.collects[1] as GameObject:null;
		}
	}
	GameObject BackSprite
	{
		get 
		{
			return widgetCollector?widgetCollector.collects[2] as GameObject:null;
		}
	}

	/// <summary>
	/// Gives a button a cancel sound, registers it as a course button for this page under the given
	/// number, routes clicks to OnBtnClicked and blocks double clicks.
	/// </summary>
	void SetupBtn(GameObject button, string courseNumber)
	{
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundCancel);
		MainUIGeneral.AddCourseButton(button, "StartRewardPage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

	void AddRewardList()
	{
		ScrollPanel scrollPanel=DragPanel.GetComponent<ScrollPanel>();
		// The clip region is centred at y -50 and sized to the screen minus 170 in height; for
		// 640x1136 it is 640 wide and 966 high.
		scrollPanel.Panel.baseClipRegion = new  Vector4(0.0f,-50.0f,Main.Instance.GetGameeScreenSize().x,Main.Instance.GetGameeScreenSize().y-170.0f);
		List<Quest.QuestEntry> RewardList = CommonData.Instance.QuestTable.availableStartRewards;//获取奖励列表
		RewardBox = new List<GameObject>();
		UnityEngine.Object load = Resources.Load("UILocal/Prefabs/RewardItemSimple");
		// init makes one item per reward entry, replacing the empty list built just above.
		RewardBox = DragPanel.GetComponent<ScrollPanel>().init(RewardList.Count,load as GameObject,UIScrollView.Movement.Vertical);
		// Scrolling stays off until RePostion turns it on after the entry animation.
		DragPanel.GetComponent<ScrollPanel>().ScrollView.enabled=false;
		// Rows sit under this temporary parent while they animate, and RePostion moves them back
		// and destroys it.
		parentobj=new GameObject();
		parentobj.layer=LayerMask.NameToLayer("GUI");
		parentobj.transform.parent=DragPanel.GetComponent<ScrollPanel>().ObjParent.transform;
		parentobj.transform.localScale=Vector3.one;
		parentobj.transform.localPosition=Vector3.zero;
		for(int i=0;i<RewardList.Count;i++)
		{
			// Rows can drag the list only when no course step is active.
			if(CourseManager.Step==string.Empty)
			{
				RewardBox[i].AddComponent<UIDragScrollView>();
			}
			RewardBox[i].transform.localScale = Vector3.one;
			RewardBox[i].GetComponent<RewardItemSimple>().BackPage = gameObject;
			RewardBox[i].GetComponent<RewardItemSimple>().BackPanel = panel;
			RewardBox[i].GetComponent<RewardItemSimple>().ShowItem(RewardList[i].id,false);//显示
			// Each row calls Refrash through this delegate, and that rebuilds the whole list.
			RewardBox[i].GetComponent<RewardItemSimple>().OnRefrash=new RewardItemSimple.QuestPushToBuy(Refrash);//点击按钮后的回调
			RewardBox[i].transform.parent=parentobj.transform;
			// For example, a row at y 0 is moved to -500, and the tween below brings it back to 0.
			if(i<4)
			{
				Vector3 temp=RewardBox[i].transform.localPosition;
				RewardBox[i].transform.localPosition=new Vector3(temp.x,temp.y-500.0f,temp.z);
			}
		}
		// After three frames the four rows tween up over 0.2 s, and RePostion is invoked at 0.22
		// s, just after the tweens end.
		CDaemon.CallAfterFrames(3,()=>{
			for(int i=0;i<RewardList.Count;i++)
			{
				if(i<4)
				{
					TweenPosition.Begin(RewardBox[i],0.2f,new Vector3(RewardBox[i].transform.localPosition.x,
					                                                  RewardBox[i].transform.localPosition.y+500.0f,
					                                                  RewardBox[i].transform.localPosition.z));
				}
			}
			Invoke("RePostion",0.22f);
		});
	}

	private void RePostion()
	{
	// RePostion needs RewardBox to be non-null, so it must not run after Refrash or LeavePage has
	// nulled the list.
	for(int i=0;i<RewardBox.Count;i++)
		{
		RewardBox[i].transform.parent=DragPanel.GetComponent<ScrollPanel>().ObjParent.transform;
		}
		DragPanel.GetComponent<ScrollPanel>().ScrollView.enabled=true;
		DragPanel.GetComponent<ScrollPanel>().ScrollView.ResetPosition();
		GameObject.Destroy(parentobj);
	}
	/// <summary>
	/// 从获取的礼包里移除改天的礼包
	/// </summary>
	void CheckReward(List<Quest.QuestEntry> questList)
	{
		// Only the first entry matching NextDayGift is removed. The break ends the foreach right
		// after Remove, before the changed list can be enumerated again, which would throw.
		foreach (Quest.QuestEntry each in questList)
		{
			if (each.id == CommonData.Instance.GameSettings.NextDayGift)
			{
				questList.Remove(each);
				break;
			}
		}
	}

	void PushFunction(string page)
	{
		// The contents shrink over 0.3 s, and LeavePush is invoked at 0.35 s, once the shrink has
		// finished.
		TweenScale.Begin(contents,0.3f,Vector3.zero);
		Invoke("LeavePush",0.35f);
	}

	public void GetReward(bool isGet)//领取了则关闭
	{
		// True shrinks the contents to nothing and false scales them back to full size, both over
		// 0.3 s.
		if(isGet)
		{
			TweenScale.Begin(contents, 0.3f, Vector3.zero);
		}else{
			TweenScale.Begin(contents, 0.3f, Vector3.one);
		}
	}
	public void Refrash()//刷新界面
	{
		// Rows are destroyed now, but Unity only removes them at the end of the frame, so the
		// rebuild and the state refreshes wait one frame.
		Main.Instance.topFrame.Refresh();
		for(int i=0;i<RewardBox.Count;i++)
		{
			Destroy(RewardBox[i]);
		}
		RewardBox.Clear();
		RewardBox = null;
		CDaemon.CallAfterFrames(1,
          ()=> {
			AddRewardList();
			StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.StartReward });
			StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Mail_Friend });
			StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.MainPage });
			StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Mail });
		});
	}

	void OnBtnClicked(GameObject src)
	{
		// The clicked button must carry a CourseButton, which is passed to NextStep. Leaving waits
		// 0.35 s so that the 0.3 s shrink can finish.
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		TweenScale.Begin(contents, 0.3f, Vector3.zero);
		Invoke("LeavePage",0.35f);
	}

	void LeavePage()
	{
		// manager comes from Initialize, so Initialize must have run. The stack is popped to its
		// root before MainPage is pushed.
		GameObject.DestroyImmediate(panel);
		RewardBox.Clear();
		RewardBox=null;
		manager.PopPagesTo(0);
		//回到MainPage
		manager.PushPage("MainPage");
	}
	
	void GoToStoreCoinPage()
	{
		TweenScale.Begin(contents, 0.3f, Vector3.zero);
		Invoke("StoreCoinPage",0.35f);
	}
	//打开详细卡牌情报
	void pushUICardInfoPage()
	{
		// Only Fragment, Item and Equipment cards open a detail box, and the contents stay hidden
		// until the box's second action calls backToGiftPage. Every other type shows the contents
		// again at once, and tmpCard is cleared on all paths.
		if (tmpCard == null)
		{
			return;
		}
		contents.SetActive(false);
		if (tmpCard.Info.Type == Game.CardType.None){
			contents.SetActive(true);
		}else if (tmpCard.Info.Type == Game.CardType.Fragment || 
				  tmpCard.Info.Type == Game.CardType.Item || 
				  tmpCard.Info.Type == Game.CardType.Equipment)
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5110022);
			info.infomation =tmpCard.Info.Name;
			string showTxt = null;
			
			
			// The introduction text is looked up by the card's InfoID in CardAppearanceTable and
			// then translated.
			showTxt = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);
			UIMessageBox.ShowCardDetail(info,PagePanel,showTxt,tmpCard.InfoID, new Action[]{
				()=>
				{
				},
				()=>
				{
					backToGiftPage();
				}
			});
		}
		else
		{
			contents.SetActive(true);
		}
		tmpCard = null;
	}
	void backToGiftPage()
	{
		contents.SetActive(true);
	}
	/// <summary>
	/// The card is opened only when the long-pressed button holds one.
	/// </summary>
	void OnCardButtonLongPress(GameObject go)
	{
		CardButton cardButton= go.GetComponent<CardButton>();
		if(cardButton.ButtonCard!=null)
		{
			tmpCard = cardButton.ButtonCard;
			pushUICardInfoPage();
		}
	}

		// Update is called once per frame
	void Update () 
	{
	}

	public override void Hide()
	{
		// The actual teardown happens in HidePage 0.15 s later.
		Invoke("HidePage", 0.15f);
	}
	
	void HidePage()
	{
		// Clearing panel and contents makes the next Show build a new panel.
		StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.StartReward });
		topframe.infomodelcamera.enabled = false;
		topframe.modelCamera.enabled=true;
		GameObject.DestroyImmediate(panel);
		panel = null;
		contents = null;
	}

	void LeaveThisPage()
	{
		if(contents != null)
		{
			// Slides the contents 1024 units to the left over 0.1 s, and does nothing when they
			// are already gone.
			TweenPosition.Begin(contents, 0.1f, new Vector3(-1024f, -15f, 0f));
		}
	}
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	void Reposition()
	{
		// Asks the grid to lay out again and springs the drag panel to y 120.
		Guid.GetComponent<UIGrid>().repositionNow = true;
		DragPanel.GetComponent<SpringPanel>().target = new Vector3(0f,120f,0f);
		DragPanel.GetComponent<SpringPanel>().enabled = true;
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
