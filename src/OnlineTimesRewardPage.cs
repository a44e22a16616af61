/*
 * Builds and tears down a page that lists online-time rewards in a scrolling panel. Show creates
 * the page panel once, switches the top frame's cameras and loads a contents prefab. That prefab's
 * WidgetsCollector supplies the drag panel, grid and background, and AddRewardList fills the drag
 * panel with one RewardItemSimple row per quest in allOnlineRewards. Rows call back into Refrash,
 * which destroys them all and rebuilds them a frame later. Leaving shrinks the contents before the
 * panel is destroyed, and Hide restores the cameras after a short delay.
 */
using System.Collections.Generic;
using UnityEngine;
using static Quest;
using Game;

public class OnlineTimesRewardPage : UIPageManager.UIPage
{
	//Animation usage
	public AnimationClip[]	contentsAni;
	public int QuestType = 0;
	GameObject panel;
    GameObject contents;
    UIPageManager manager;
    TopFrame topframe;
    #region WidgetsCollector
    /// <summary>
    /// Assigned in Show from the contents prefab; the three properties below return null until then
    /// and depend on the prefab's collect order: index 0 is the drag panel, 1 the grid, 2 the
    /// background.
    /// </summary>
    WidgetsCollector widgetCollector = null;
    //Collect
    GameObject DragPanel
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[0] as GameObject : null;
        }
    }


    GameObject Guid
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[1] as GameObject : null;
        }
    }

    GameObject BackSprite
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[2] as GameObject : null;
        }
    }
    #endregion
    /// <summary>
    /// Returned as Name and used by Show to name the created panel, e.g. "Reward" gives
    /// "RewardPanel".
    /// </summary>
    public string pageName;
    GameObject parentobj;
    UIMessageBox _msgBox;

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
            // Reads the UIPanel that Show adds, so it relies on Show having run since the last
            // HidePage.
            return panel.GetComponent<UIPanel>();
        }
    }
    /*開啟動作*/
    public override void Show(UIPageManager.UIPage topPage)
    {
        // The panel is created only when missing, so a repeated Show reuses it; HidePage nulls it
        // so the next Show builds a new one.
        if (!panel)
        {
            panel = NGUITools.AddChild(topPage.PagePanel.gameObject);
            panel.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
            panel.name = pageName + "Panel";
            panel.AddComponent<UIPanel>();
        }
        // Shows the info model camera and turns off the model camera while this page is open;
        // HidePage reverses both.
        topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
        topframe.infomodelcamera.enabled = true;
        topframe.modelCamera.enabled = false;

        GameObject RewardComplexPageObj = GameObject.Find("RewardComplexPage(Clone)");
        RewardComplexPage rewardComplexPage = (null != RewardComplexPageObj) ? RewardComplexPageObj.GetComponentInParent<RewardComplexPage>() : null;
        // aniTop is borrowed from a RewardComplexPage found in the scene; when there is none it
        // stays null and every later use is skipped.
        aniTop = (null != rewardComplexPage) ? rewardComplexPage.aniTop : null;
        if (null != aniTop)
        {
            aniTop.SetActive(true);
        }

        // The contents prefab is instantiated on every Show, under the reused panel.
        contents = NGUITools.AddChild(panel,Resources.Load("UILocal/Prefabs/OnlineTimesRewardPageContents") as GameObject);
        contents.transform.localScale = Vector3.one;
        widgetCollector = contents.GetComponent<WidgetsCollector>();
		//Set the background sprite height
		BackSprite.GetComponent<UISprite>().height =	(int)Main.Instance.GetGameeScreenSize().y - 160;

        AddRewardList();
    }
    public List<GameObject> RewardBox;
    GameObject aniTop;
    void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundCancel);
        MainUIGeneral.AddCourseButton(button, "OnlineTimesRewardPage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
    void AddRewardList()
    {
		// The clip region is centred 50 below the origin, as wide as the screen and 170 shorter,
		// e.g. 640x960 gives 640x790.
		DragPanel.GetComponent<ScrollPanel>().Panel.baseClipRegion =	new Vector4(0,-50,Main.Instance.GetGameeScreenSize().x, Main.Instance.GetGameeScreenSize().y - 170);
        RewardBox = new List<GameObject>();
        List<Quest.QuestEntry> RewardList = (CommonData.Instance).QuestTable.allOnlineRewards;

		Object Reward_Page_obj = Resources.Load("UILocal/Prefabs/RewardItemSimple");

        // init returns one row per quest, so RewardBox[i] matches RewardList[i].
        RewardBox = DragPanel.GetComponent<ScrollPanel>().init(RewardList.Count, Reward_Page_obj as GameObject,UIScrollView.Movement.Vertical, true, false);
        // Scrolling stays off during the entry animation and is turned back on in RePostion.
        DragPanel.GetComponent<ScrollPanel>().ScrollView.enabled = false;

        // The rows are held under this temporary GUI-layer parent during the animation; RePostion
        // moves them back to ObjParent and destroys it.
        parentobj = new GameObject();
        parentobj.layer = LayerMask.NameToLayer("GUI");
        parentobj.transform.parent = DragPanel.GetComponent<ScrollPanel>().ObjParent.transform;

        parentobj.transform.localScale = Vector3.one;
        parentobj.transform.localPosition = Vector3.zero;

        Vector3 zOffset = new Vector3(0, 0, -1);
		for (int i = 0; i < RewardList.Count; i++)
        {
            //If not in course add scroll to itemobject
            if (CourseManager.Step == string.Empty)
            {
                RewardBox[i].AddComponent<UIDragScrollView>();
            }
            RewardBox[i].transform.localScale = Vector3.one;
            RewardBox[i].GetComponent<RewardItemSimple>().BackPage = gameObject;
            RewardBox[i].GetComponent<RewardItemSimple>().BackPanel = panel;
            RewardBox[i].GetComponent<RewardItemSimple>().ShowItem(RewardList[i].id, true);
            // Both callbacks are raised by the row: Refrash rebuilds the whole list and
            // OnReciprocalDone only refreshes the indicator states.
            RewardBox[i].GetComponent<RewardItemSimple>().OnRefrash = Refrash;
            RewardBox[i].GetComponent<RewardItemSimple>().OnReciprocalDone = OnReciprocalDone;
            RewardBox[i].transform.parent = parentobj.transform;
            // The first four rows start 500 lower, e.g. y 0 becomes -500, and the delayed tween
            // below lifts them back to 0.
            if (i < 4)
            {
                Vector3 oldPos = RewardBox[i].transform.localPosition;
                RewardBox[i].transform.localPosition = new Vector3(oldPos.x, oldPos.y - 500, oldPos.z);
            }

		}

        // After three frames the offset rows tween up over 0.2s, and RePostion runs at 0.22s, just
        // after the tween ends.
        CDaemon.CallAfterFrames(3, () =>
        {
			for (int i = 0; i < RewardList.Count; i++)
			{
                if (i < 4)
                {
                    TweenPosition.Begin(RewardBox[i], 0.2f, new Vector3(RewardBox[i].transform.localPosition.x,RewardBox[i].transform.localPosition.y + 500, RewardBox[i].transform.localPosition.z));
                }
			}
			Invoke("RePostion", 0.22f);
		});
	}
	void RePostion()
	{
		for(int i = 0 ; i < RewardBox.Count ; i++)
		{
			RewardBox[i].transform.parent = DragPanel.GetComponent<ScrollPanel>().ObjParent.transform;
        }
        DragPanel.GetComponent<ScrollPanel>().ScrollView.enabled = true;
        DragPanel.GetComponent<ScrollPanel>().ScrollView.ResetPosition();
        Destroy(parentobj);
    }

    /// <summary>
    /// Drops the first quest whose id equals NextDayGift; it returns right after Remove so the
    /// foreach doesn't go on over the changed list.
    /// </summary>
    void CheckReward(List<QuestEntry> questList)
    {
        foreach (QuestEntry quest in questList)
        {
            if (quest.id == CommonData.Instance.GameSettings.NextDayGift)
            {
                questList.Remove(quest);
                return;
            }
        }
    }
    /// <summary>
    /// Shrinks the contents over 0.3s and calls LeavePush by name at 0.35s, after the tween.
    /// </summary>
    void PushFunction(string page)
    {
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        Invoke("LeavePush", 0.35f);
    }
    /// <summary>
    /// True shrinks the contents to nothing; false brings them back to full scale.
    /// </summary>
    public void GetReward(bool isGet)
    {
        if (isGet)
        {
            TweenScale.Begin(contents, 0.3f, Vector3.zero);
        }
        else
        {
            TweenScale.Begin(contents, 0.3f, Vector3.one);
        }
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so the list is rebuilt one frame later, once
    /// the old rows are gone.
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
        CDaemon.CallAfterFrames(1, () =>
        {
            AddRewardList();
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.OnlineTimesReward);
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail_Friend);
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
        });
    }
    /// <summary>
    /// Refreshes the online-reward, mail-friend, main-page and mail indicators, the same four that
    /// Refrash refreshes.
    /// </summary>
    public void OnReciprocalDone()
    {
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.OnlineTimesReward);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail_Friend);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
    }
    /// <summary>
    /// The course advances with the clicked button's CourseButton before the page shrinks and
    /// leaves.
    /// </summary>
    void OnBtnClicked(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        Invoke("LeavePage", 0.35f);
    }

    /// <summary>
    /// Runs after the 0.35s shrink: destroys the panel, pops back to the root page and pushes
    /// MainPage.
    /// </summary>
    void LeavePage()
    {
        DestroyImmediate(panel);
        RewardBox.Clear();
        RewardBox = null;
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    void GoToStoreCoinPage()
    {
        TweenScale.Begin(contents, 0.3f, Vector3.zero);
        Invoke("StoreCoinPage", 0.35f);
    }
    /// <summary>
    /// Set by a long press and cleared by pushUICardInfoPage once it has been shown.
    /// </summary>
    Card tmpCard = null;
    static System.Action crg;
    void pushUICardInfoPage()
    {
        if (null == tmpCard)
        {
            return;
        }

        // The list is hidden while card details are up; backToGiftPage shows it again when the
        // message box path is closed with its second action.
        contents.SetActive(false);
        // General cards open UICardInfoPage and hide aniTop; fragments, items and equipment get a
        // message box with the card's translated introduction.
        if (tmpCard.Info.Type == CardType.General)
        {
            if (null != aniTop)
            {
                aniTop.SetActive(false);
            }
            UICardInfoPage page = manager.PushPage("UICardInfoPage") as UICardInfoPage;
            page.AtlasCardInfo(tmpCard, false, false);
        }
        else if (tmpCard.Info.Type == CardType.Fragment
            || tmpCard.Info.Type == CardType.Item
            || tmpCard.Info.Type == CardType.Equipment)
        {
            UIMessageBoxInfo msgInfo = new UIMessageBoxInfo();
            msgInfo.title = CommonData.Instance.TranslatedString(5110022);//物品資訊
            msgInfo.infomation = tmpCard.Info.Name;
            string desc = null;
            desc = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);
            UIMessageBox.ShowCardDetail(msgInfo, PagePanel, desc, tmpCard.InfoID, new System.Action[]
                                        {
                                            delegate
                                            {
                                            },
                                            delegate
                                            {
                backToGiftPage();
                                            },
                                        });
        }
        tmpCard = null;
    }

    void backToGiftPage()
    {
        contents.SetActive(true);
    }
    void OnCardButtonLongPress(GameObject go)
    {
        CardButton cb = go.GetComponent<CardButton>();
        if (cb.ButtonCard != null)
        {
            tmpCard = cb.ButtonCard;
            pushUICardInfoPage();
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// HidePage runs 0.15s later.
    /// </summary>
    public override void Hide()
    {
        Invoke("HidePage", 0.15f);
    }

    void HidePage()
    {
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.OnlineTimesReward);
        // disable topframe.infomodelcamera
        topframe.infomodelcamera.enabled = false;
        topframe.modelCamera.enabled = true;

        if (panel != null)
        {
            DestroyImmediate(panel);
        }
        panel = null;
        contents = null;
    }
    /// <summary>
    /// Slides the contents to x -1024 over 0.1s.
    /// </summary>
    void LeaveThisPage()
    {
        if (contents != null)
        {
            TweenPosition.Begin(contents, 0.1f, new Vector3(-1024, -15, 0));
        }
    }
    //初始化 Manager
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }
	/// <summary>
	/// Forces the grid to lay out again and springs the drag panel to y 120.
	/// </summary>
	void Reposition()
	{
        Guid.GetComponent<UIGrid>().repositionNow = true;
        DragPanel.GetComponent<SpringPanel>().target = new Vector3(0, 120, 0);
        DragPanel.GetComponent<SpringPanel>().enabled = true;
    }
	
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
