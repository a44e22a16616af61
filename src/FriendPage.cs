/*
 * Runs the friend menu page inside a UIPageManager. Show builds a panel and a content child, loads
 * a prefab whose WidgetsCollector supplies the buttons by index, and slides them in. Clicks on the
 * menu buttons are ignored while the shared IsClickBtn flag is set. The list, search and request
 * buttons slide out, and 0.25 s later a callback destroys the contents (FakeHiding) and pushes the
 * next page. For the list and request buttons, pageToShow is set first and read back through the
 * FriendSelectPageCaller property. Hide destroys the whole panel and clears every reference.
 */
using Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FriendPage : UIPageManager.UIPage, FriendSelectPage.FriendSelectPageCaller
{
    TopFrame topframe;
	#region Private Members
	[SerializeField]
	private AnimationClip[] friendPageContentsAni;

	private FriendSelectPage.Type pageToShow;

	private GameObject panel;
	private GameObject contents;
	private WidgetsCollector widgetCollector;

	private UIPageManager manager;

	private UIGeneralTopTitle topTitle;
	private GameObject aniTop;
	#endregion

	#region BasePage Overrides
	public override string Name
	{
		get
		{
			return "FriendPage";
		}
	}

	public override void Show(UIPageManager.UIPage p)
	{
        // Finds the top frame by its clone name; if no such object exists, GetComponent throws.
        // Afterwards the info model camera is enabled and the plain model camera is disabled.
        topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		SetupUIWidgets(p.PagePanel.gameObject);
        topframe.infomodelcamera.enabled = true;
        topframe.modelCamera.enabled = false;
	}

	public override void Hide()
	{
		// DestroyImmediate also removes contents, since it is a child of panel; CleanUp then nulls
		// the stale references.
		Object.DestroyImmediate(panel);

		CleanUp();
	}

	public override UIPanel PagePanel
	{
		get
		{
			// Valid only between Show and Hide; once Hide nulls panel, this getter throws.
			return panel.GetComponent<UIPanel>();
		}
	}

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	#endregion

	#region FriendSelectPageCaller Interface Implementation
	public FriendSelectPage.Type PageToShow
	{
		get
		{
			return pageToShow;
		}
	}
	#endregion

	#region Event Handlers
	/// <summary>
	/// 友人系界面的按钮响应
	/// </summary>
	public void OnBtnClicked(GameObject src) 
	{
		// The shared flag blocks repeated clicks; this handler sets it and calls
		// Main.Instance.BtnClickCD.
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();

			// Only the three navigation buttons slide out; the invite branch stays on the page and
			// opens a browser.
			if (src == SearchButton || src == ListButton || src == RequestButton)
			{
				StartCoroutine(LeaveBtn());
			}
			// Search goes to FriendSearchPage, so pageToShow is left unchanged for it.
			if (src == SearchButton)
			{
				PlayAnimation("leave", "OnLeaveCompleted2");
			}	
			else if (src == ListButton) 
			{
				pageToShow = FriendSelectPage.Type.FriendSelect;
				PlayAnimation("leave", "OnLeaveCompleted");
			}
			else if(src == RequestButton) 
			{
				pageToShow = FriendSelectPage.Type.FriendRequest;
				PlayAnimation("leave", "OnLeaveCompleted");
			}
			else //Invite Friend
			{

				// Any other source, including InviteButton, builds the invite address: the
				// translated base string 5000906, a "?", then a query carrying "uid" set to the
				// player's account.
				Dictionary<string, object> queryDict = new Dictionary<string,object>();
				
				queryDict.Add("uid", GameApp.Instance.SelfData.Account);
				
                 
				string url = CommonData.Instance.TranslatedString(5000906) + "?" + CWebCommon.BuildQueryString(queryDict);
				
				
				Application.OpenURL(url);
			}
		}
	}
	
	public void OnLeaveCompleted()
	{
		FakeHiding();
		manager.PushPage("FriendSelectPage");
	}

	public void OnLeaveCompleted2()
	{
		FakeHiding();
		manager.PushPage("FriendSearchPage");
	}
	
	public void OnLeaveCompleted3()
	{
		FakeHiding();
		manager.PushPage("MailListPage");
	}
	
	IEnumerator LeaveBtn()
	{
		// The title rises 80 units, and the buttons move to x ±780, off the page's visible area.
		TweenPosition.Begin(topTitle.gameObject,                                     
			0.2f,
			new Vector3(topTitle.gameObject.transform.localPosition.x, 
			            topTitle.gameObject.transform.localPosition.y + 80,            			
			            topTitle.gameObject.transform.localPosition.z));
		TweenPosition.Begin(ListButton, 0.2f, new Vector3(-780.0f, 50f, 0f));
		TweenPosition.Begin(SearchButton, 0.2f, new Vector3(780f, 50f, 0f));		
		TweenPosition.Begin(RequestButton, 0.2f, new Vector3(-780.0f, -70.0f, 0f));	
		
		yield return new WaitForSeconds(0.6f);
	}

	/// <summary>
	/// The collector's slots are read by position: 0 search, 1 request, 2 list, and 4 invite. The
	/// Unity bool test makes these getters return null once widgetCollector is cleared or
	/// destroyed.
	/// </summary>
	private GameObject ListButton
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[2] as GameObject : null;
		}
	}
	private GameObject SearchButton
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[0] as GameObject : null;
		}
	}
	private GameObject RequestButton
	{
		get
		{
			return widgetCollector ? widgetCollector.collects[1] as GameObject : null;
		}
	}
	private GameObject RequestNewLabel
	{
		get
		{
			// The "ClearNew" child of the request button marks pending friend requests.
			return widgetCollector ? RequestButton.transform.FindChild("ClearNew").gameObject : null;
		}
	}
	private GameObject InviteButton
	{
		get
		{
			// The invite slot is optional: prefabs with four or fewer entries yield null, and
			// SetupMain then skips it.
			return widgetCollector ? (widgetCollector.collects.Length > 4) ? widgetCollector.collects[4] as GameObject : null : null;
		}
    }
	#endregion

	#region private Methods
	private void SetupUIWidgets(GameObject parent)
	{
		// A second Show while contents exists does nothing. After FakeHiding, the existing panel
		// is reused and only contents is rebuilt.
		if(contents != null) 
		{
			return;
		}
		if(panel == null) 
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "FriendPagePanel";
			panel.AddComponent<UIPanel>();
		}

        // When a day has passed outside training, DayPassPage is pushed before this page builds
        // its contents.
        if (DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
        }

		contents = NGUITools.AddChild(panel);
		contents.name = "FriendPageContents";
		contents.transform.localPosition =  Vector3.zero;

		SetupAniTop();
		SetupMain();
	}

    /// <summary>
    /// Runs the named callback 0.25 s later; every leave path uses this delay before destroying
    /// contents.
    /// </summary>
    private void PlayAnimation(string clipName, string callback)
    {
		if(callback != null)
		{
			Invoke(callback, 0.25f);
		}
    }
	
	private void SetupAniTop()
	{
        topTitle = UIGeneralTopTitle.ShowTopTitle(contents,
		                                  CommonData.Instance.TranslatedString(5000008),
		                                  null,
		                                  null,
		                                  CommonData.Instance.TranslatedString(5000011),
		                                  new UIGeneralTopTitle.BtnCallBack(OnBntBackPage),
		                                  "kf_title_p40",
		                                  true);
        topTitle.gameObject.name = "Ani_Top";
		aniTop = topTitle.gameObject;
    }

    void OnBntBackPage(bool isLeft)
    {
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();

			// Only the left title button acts; the title rises 70 units, the buttons slide out,
			// and LeavePage runs 0.4 s later.
			if (isLeft)
			{
				TweenPosition.Begin(aniTop,                                     
		            0.2f,
		            new Vector3(aniTop.transform.localPosition.x, 
		                        aniTop.transform.localPosition.y + 70,
		            			aniTop.transform.localPosition.z));
				StartCoroutine("LeaveTweenPos");
				Invoke("LeavePage", 0.4f);
			}
		}
    }

	/// <summary>
	/// List leaves first; 0.1 s later search and request follow, each to x ±1136 with y and z kept.
	/// </summary>
	IEnumerator LeaveTweenPos()
	{
		TweenPosition.Begin(ListButton, 0.2f,new Vector3(-1136.0f, ListButton.transform.localPosition.y, ListButton.transform.localPosition.z));
		yield return new WaitForSeconds(0.1f);
		TweenPosition.Begin(SearchButton, 0.2f,new Vector3(1136.0f, SearchButton.transform.localPosition.y, SearchButton.transform.localPosition.z));
		TweenPosition.Begin(RequestButton, 0.2f,new Vector3(-1136.0f, RequestButton.transform.localPosition.y, RequestButton.transform.localPosition.z));
	}

	/// <summary>
	/// Destroys the contents, pops this page, then pushes MainPage.
	/// </summary>
	void LeavePage()
	{
		FakeHiding();
		manager.PopPage();
        manager.PushPage("MainPage");
    }

	void SetupMain()
	{
		// The online build uses the "_KR" prefab; SetupAnimations applies the same switch to pick
		// clips 2/3 instead of 0/1.
		string prefabPath = Game.GameApp.Instance.IsOnNet ?
			"UILocal/Prefabs/FriendPagePanelContents_KR" : "UILocal/Prefabs/FriendPagePanelContents";

		GameObject prefab = Resources.Load(prefabPath) as GameObject;
		
		// Instantiate
		widgetCollector = NGUITools.AddChild(contents, prefab).GetComponent<WidgetsCollector>();

		SetupBtn(ListButton, 5000902, "list");
		SetupBtn(SearchButton, 5000903, "search");
		SetupBtn(RequestButton, 5000904, "request");
		
		if (InviteButton != null)
		{
			SetupBtn(InviteButton, 5000905, "invite");
		}
		
		// The New marker shows only when at least one inviter is listed.
		bool hasNew = GameApp.Instance.SelfData.Inviters.ToList().Count > 0;
		RequestNewLabel.GetComponent<UISprite>().enabled = hasNew;
		
		StartCoroutine(BtnTweenPos());
		
		// Any earlier TweenAlpha is removed so repeated setups don't stack fades. With pending
		// requests, a fresh ping-pong fade to alpha 0 makes the marker blink.
		var tween = RequestNewLabel.GetComponent<TweenAlpha>();
		if (tween != null)
		{
			Destroy(tween);
		}
		
		if (hasNew)
		{
			tween = RequestNewLabel.AddComponent<TweenAlpha>();
			tween.to = 0f;
			tween.style = UITweener.Style.PingPong;
		}
    }

	IEnumerator BtnTweenPos()
	{
		TweenPosition.Begin(ListButton, 0.2f, new Vector3(-190f, 50f, 0f));
		TweenPosition Pos_List = ListButton.GetComponent<TweenPosition>();
		// Over the 0.2 s tween, the curve reaches 1 at 0.8 and ends at 0.99, so each button
		// slightly passes its target and settles back. Targets are (-190,50) for list, (190,50)
		// for search and (-190,-70) for request.
		Pos_List.animationCurve = new AnimationCurve (new Keyframe(0, 0, -1, 1), new Keyframe(0.800f, 1), new Keyframe(1, 0.990f,-1,1));
		yield return new WaitForSeconds(0.1f);
		TweenPosition.Begin(SearchButton, 0.2f, new Vector3(190f, 50f, 0f));
		TweenPosition Pos_Search = SearchButton.GetComponent<TweenPosition>();
		Pos_Search.animationCurve = new AnimationCurve (new Keyframe(0, 0, -1, 1), new Keyframe(0.800f, 1), new Keyframe(1, 0.990f,-1,1));
		TweenPosition.Begin(RequestButton, 0.2f, new Vector3(-190.0f, -70.0f, 0f));
		TweenPosition Pos_Request = RequestButton.GetComponent<TweenPosition>();
		Pos_Request.animationCurve = new AnimationCurve (new Keyframe(0, 0, -1, 1), new Keyframe(0.800f, 1), new Keyframe(1, 0.990f,-1,1));
		
	}

	/// <summary>
	/// Labels the button from a translated id and routes its clicks to OnBtnClicked on this page,
	/// with a sound and a double-click preventer.
	/// </summary>
	void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
		
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddCourseButton(button, "friendpage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked",  UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	private void SetupPrepaidGiftButton(GameObject parent)
	{
		// Places the gift button at (-431,155,0); its click advances the course step, then after
		// 0.25 s pushes StoreGiftPage.
		PrepaidGiftButton prepaidGiftBtn = PrepaidGiftButton.Show(parent, new Vector3(-431, 155, 0), string.Empty);
		MainUIGeneral.AddUIButtonSoundPlayer(prepaidGiftBtn.gameObject, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddUIButtonMessage(prepaidGiftBtn.gameObject, gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(prepaidGiftBtn.gameObject, "frientPage", "prePaidGiftBtn");
		MainUIGeneral.AddDoubleClickPreventer(prepaidGiftBtn.gameObject);
	}
	
	private void OnPrepaidGiftClick(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
	}
	
	public void OnLeaveCompleted_PrepaidGift()
	{
		FakeHiding();
		manager.PushPage("StoreGiftPage");
	}

	private void SetupAnimations()
	{
		// Registers clips only when contents has no Animation yet, so repeated calls keep the
		// first clips.
		if(contents.animation == null)
		{
			contents.AddComponent<Animation>();
			if (GameApp.Instance.IsOnNet)
			{
				contents.animation.AddClip(friendPageContentsAni[2], "enter");
				contents.animation.AddClip(friendPageContentsAni[3], "leave");
			}
			else
			{
				contents.animation.AddClip(friendPageContentsAni[0], "enter");
				contents.animation.AddClip(friendPageContentsAni[1], "leave");
			}
		}
	}
	#endregion

	#region Cleanup
	/// <summary>
	/// Removes only contents and keeps panel, so that SetupUIWidgets can rebuild the page in the
	/// same panel.
	/// </summary>
	public void FakeHiding()
	{
		Object.DestroyImmediate(contents);

		CleanPart();
	}

	private void CleanPart()
	{
		contents = null;
		widgetCollector = null;
	}

	private void CleanUp()
	{
		CleanPart();

		panel = null;
	}
	#endregion

	#region MonoBehaviour
	void Start( )
	{

	}

	void OnDestroy() 
	{
		CleanUp();

		MRelease.ClearAllObjectPoint(this);
	}

	#endregion
}
