/*
 * Runs a tabbed reward screen. Its tabs cover level, login streak and online time, plus share and
 * invite when enabled, and each tab opens its own sub-page pushed onto the UIPageManager stack.
 * Show builds a panel and a content prefab, SetupAniTop builds the tab bar, and one frame later
 * the caller's PageID picks a tab handler. Each handler is guarded by the shared
 * SelfData.IsClickBtn flag and schedules, by name, a method that hides the current sub-page, pops
 * back to this page and pushes the new one, tracking it in focusPage and m_iCamp. Leaving tweens
 * the bars away, pops to the root and pushes MainPage, and the page and tab indexes are written to
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using UnityEngine;
using Game;

/// <summary>
/// A page whose GameObject panel is parented under the caller's panel. contents holds the part that
/// is rebuilt, so a non-null contents means the screen is already built and Show only refreshes the
/// tab bar.
/// </summary>
public class RewardComplexPage : UIPageManager.UIPage
{
    public AnimationClip[] rewardComplexPageContentsAni;

    public int titleStringID;
    public string nextPage;
    public string pageName;
    /// <summary>
    /// Selects the tab opened one frame after contents is built: 0 level, 1 start, 2 online, 3
    /// share, 4 invite, in NowPage order. Hide resets it to 0, and a value outside 0-4 opens no
    /// tab.
    /// </summary>
    public int PageID;

    private WidgetsCollector widgetCollector;
    private TopFrame topframe;
    
    [SerializeField] private Type pageType;

    /// <summary>
    /// Index of the highlighted tab: 0 level, 1 login streak, 2 online time, 3 share, 4 invite (3 when share is off). It
    /// is saved and loaded with the page index under per-account keys.
    /// </summary>
    private int m_iCamp = 0;
    private UnityEngine.GameObject[] Btn;
    private GameObject panel;
    private GameObject contents;
    private UIPageManager manager;
    private UIPageManager.UIPage tmp;
    private GameObject leftArrow;
    private GameObject rightArrow;
    private TouchScrollPanel rewardComplexItemPanel;
    private Vector2 itemUnit = new Vector2(210f, 105f);
    private float itemYShift = -15f;
    /// <summary>
    /// Holds Time.time of the last helper list reply and stays at -1800 until one arrives.
    /// </summary>
    private float helperGotTime = -1800f;

    private List<ContactInfo> contactInfoList;
    private int friendCount;
    
    public GameObject aniTop;
    
    /// <summary>
    /// The sub-page currently pushed above this one, or null when there is none. The tab methods
    /// compare its Name to decide whether to push a new page or keep this one.
    /// </summary>
    private UIPageManager.UIPage focusPage;
    
    /// <summary>
    /// Scroll page of the item panel. OnPageChanged keeps it in step, and it is persisted together
    /// with m_iCamp.
    /// </summary>
    private int page;

    public override string Name
    {
        get
        {
            return pageName;
        }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        topframe = Main.Instance.topFrame;
        topframe.PushTopObj();

        // contents is still set when the screen was built earlier and FakeHiding has not torn it
        // down. In that case only the tab selection is reset and a missing tab bar is rebuilt.
        if (null != contents)
        {
            m_iCamp = 0;

            if (null == aniTop)
            {
                SetupAniTop();
            }

            return;
        }

        // First show: the panel sits at z -0.1 under the caller's panel with depth 5. LoadPrefs
        // restores page and m_iCamp, but m_iCamp is set back to 0 on the next line, so only page
        // keeps its stored value.
        if (null == panel)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "RewardComplexPagePanel";
            panel.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            panel.AddComponent<UIPanel>();
            panel.GetComponent<UIPanel>().depth = 5;
            LoadPrefs();
            m_iCamp = 0;
            // Switches rendering from modelCamera to infomodelcamera while this screen is built.
            topframe.infomodelcamera.enabled = true;
            topframe.modelCamera.enabled = false;
        }
		
		// A sub-page left over from an earlier visit is hidden and dropped so the dispatch in
		// SetupUIWidgets pushes a fresh one.
		if (null != focusPage)
        {
            focusPage.Hide();
            focusPage = null;
        }

        SetupUIWidgets(p.PagePanel.gameObject);

    }

    /// <summary>
    /// Full teardown: destroying panel destroys contents with it, and CleanUp saves prefs and nulls
    /// every reference so the next Show rebuilds the panel too. PageID returns to 0, so a later
    /// Show opens the level tab unless the caller sets it again.
    /// </summary>
    public override void Hide()
    {
        PageID = 0;
        GameObject.DestroyImmediate(panel);
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    private PlayerData playerData
    {
        get
        {
            return GameApp.Instance.SelfData;
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Drops contents but keeps panel, then pushes nextPage. A later Show rebuilds contents because
    /// it is null again.
    /// </summary>
    public void OnLeaveCompleted()
    {
        FakeHiding();
        manager.PushPage(nextPage);
    }

    private void SetupUIWidgets(GameObject parent)
    {
        if (null != contents)
        {
            return;
        }
		// Show normally creates the panel before calling here. This branch creates one at depth 2
		// when no panel exists yet.
		if (null == panel)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "RewardComplexPagePanel";
            panel.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            panel.AddComponent<UIPanel>();
            panel.GetComponent<UIPanel>().depth = 2;
            LoadPrefs();
        }
        // Loads the content prefab from Resources and parents it under panel. Its WidgetsCollector
        // is kept in widgetCollector.
        contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/RewardComplexPageContent") as GameObject);
        contents.transform.localPosition = Vector3.zero;

        widgetCollector = contents.GetComponent<WidgetsCollector>();

        SetupAniTop();

        // Maps the tab index to pageType. An m_iCamp outside 0-4 leaves pageType unchanged.
        if (m_iCamp == 0)
        {
            pageType = Type.LevelRewardPage;
        }
        else if (m_iCamp == 1)
        {
            pageType = Type.StartRewardPage;
        }
        else if (m_iCamp == 2)
        {
            pageType = Type.OnlineTimesRewardPage;
        }
        else if (m_iCamp == 3)
        {
            pageType = Type.ShareToFBRewardPage;
        }
        else if (m_iCamp == 4)
        {
            pageType = Type.FBInvitePage;
        }

        // Deferred one frame so the tab bar built above exists before a handler runs. IsClickBtn
        // is cleared first because every OnBtn handler returns without acting while it is true.
        CDaemon.CallAfterOneFrame(delegate
        {
            GameApp.Instance.SelfData.IsClickBtn = false;
            if (PageID == 0)
            {
                OnBtnLevelReward();
            }
            else if (PageID == 1)
            {
                OnBtnStartReward();
            }
            else if (PageID == 2)
            {
                OnBtnOnlineTimesReward();
            }
            else if (PageID == 3)
            {
                OnBtnShareToFBReward();
            }
            else if (PageID == 4)
            {
                OnBtnFBInvite();
            }
        }
        ); 

    }

    /// <summary>
    /// Copies SelfData.Helpers into a new list, so later changes to that collection do not alter
    /// contactInfoList. friendCount is the count at the time of this reply.
    /// </summary>
    private void OnGetHelperList(WebMsg msg)
    {
        contactInfoList = new List<ContactInfo>(GameApp.Instance.SelfData.Helpers);
        friendCount = contactInfoList.Count;
        for (int i = 0; i < contactInfoList.Count; i++)
        {
            Debug.Log("HelpersName : " + contactInfoList[i].Name);
        }
        helperGotTime = Time.time;
    }

    /// <summary>
    /// Converts the screen size into UIRoot virtual units by scaling both sides by activeHeight /
    /// Screen.height and rounding up. With activeHeight 640 on a 1920 x 1280 screen, the factor is
    /// 0.5 and the result is 960 x 640. It needs a GameObject named "UI Root (2D)", and the exit
    /// tweens in this class call Main.Instance.GetGameeScreenSize instead.
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot rootbottom = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();  
        float scaling = (float)rootbottom.activeHeight / Screen.height;
        Vector2 resolution;
        resolution.x = Mathf.Ceil(Screen.width * scaling);
        resolution.y = Mathf.Ceil(Screen.height * scaling);
        return resolution;
    }

    private void PlayAnimation(string clipName)
    {
        rewardComplexItemPanel.ExtractItems();
    }

    /// <summary>
    /// Builds the tab bar. The three base tabs always come first. Share and invite are appended
    /// unless SelfData.Flags holds FBShareOff or FBInviteOff, so labels, page names and callbacks
    /// stay aligned by index.
    /// </summary>
    private void SetupAniTop()
    {
        UIGeneralTopTitle ssp = null;
		List<string> name = new List<string>()
            {
                CommonData.Instance.TranslatedString(5062002),
                CommonData.Instance.TranslatedString(5062003),
                CommonData.Instance.TranslatedString(5062004)
            };
        List<string> pageArray = new List<string>()
            {
                "levelrewardpage",
                "startrewardpage",
                "onlinetimesrewardpage"
            };

       List<EventDelegate.Callback> CallBackArray = new List<EventDelegate.Callback>()
            {
                new EventDelegate.Callback (OnBtnLevelReward),
                new EventDelegate.Callback (OnBtnStartReward),
                new EventDelegate.Callback (OnBtnOnlineTimesReward)
            };

        if (!GameApp.Instance.SelfData.Flags.Contains("FBShareOff"))
        {
            name.Add(CommonData.Instance.TranslatedString(5066420));
            pageArray.Add("shareToFBRewardPage");
            CallBackArray.Add(new EventDelegate.Callback(OnBtnShareToFBReward));
        }
        if (!GameApp.Instance.SelfData.Flags.Contains("FBInviteOff"))
        {
            name.Add(CommonData.Instance.TranslatedString(5069000));
            pageArray.Add("FBInvitePage");
            CallBackArray.Add(new EventDelegate.Callback(OnBtnFBInvite));
        }

        // Shows the bar inside contents, wiring OnBackPage to the back button and GotoMainPage to
        // the other, with m_iCamp as the selected tab. With neither flag set, the count is 5. With
        // only FBShareOff set, it is 4 and the invite tab takes index 3.
        ssp = UIGeneralTopTitle.ShowTop(contents,
                                               CommonData.Instance.TranslatedString(5062000),
                                               new UIGeneralTopTitle.btnCallBack(OnBackPage),
                                               new UIGeneralTopTitle.btnCallBack(GotoMainPage),
                                               name.ToArray(),
                                               pageArray.ToArray(),
                                               CallBackArray,
                                               CallBackArray.Count,
                                               m_iCamp,
                                               false);
        ssp.gameObject.name = "Ani_Top";
        aniTop = ssp.gameObject;

        {
            // Badges are attached to tab buttons by index. Index 3 assumes the share button sits
            // there; the invite badge goes on the last button.
            UIBottomStater.Show(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[0], new Vector3(60f, 10f, 0f), StaterManager.Type.LevelReward);
            UIBottomStater.Show(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[1], new Vector3(60f, 10f, 0f), StaterManager.Type.StartReward);
            UIBottomStater.Show(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[2], new Vector3(60f, 10f, 0f), StaterManager.Type.OnlineTimesReward);
            if (!GameApp.Instance.SelfData.Flags.Contains("FBShareOff"))
            {
                UIBottomStater.Show(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[3], new Vector3(60f, 10f, 0f), StaterManager.Type.ShareToFBReward);
            }
            if (!GameApp.Instance.SelfData.Flags.Contains("FBInviteOff"))
            {
                UIBottomStater.Show(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[CallBackArray.Count - 1], new Vector3(60f, 10f, 0f), StaterManager.Type.FBInvite);
            }
        }
    }
    /// <summary>
    /// Slides the tab row 1024 to the left, moves the side buttons to the screen edges at y 120 and
    /// moves the top frame up. It leaves after 0.3 s so the 0.2 s tweens finish. Unlike OnBackPage,
    /// it has no IsClickBtn guard or sound, and LeaveThisPage does not call FakeHiding.
    /// </summary>
    private void GotoMainPage()
    {
        CourseManager.Instance.NextStepForSendMessage();
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024f, 0, 0));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
        // Target x is half the screen width minus 905, and y is half the height plus 115, keeping
        // the current z. For an 1136 x 640 virtual screen, that gives (-337, 435).
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + Main.Instance.GetGameeScreenSize().x / 2 - 888 - 17, Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));
        focusPage.Hide();
        Invoke("LeaveThisPage", 0.3f);
    }
    /// <summary>
    /// Pops the whole stack down to index 0 and pushes MainPage. focusPage is cleared because its
    /// page is popped as well.
    /// </summary>
    private void LeaveThisPage()
    {
        focusPage = null;
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// A right-hand press plays the agree sound and slides the tab row 1024 to the right. It moves
    /// Btn[0..2] to x -1310, -1100 and -890 at y -165, then calls OnLeave after 0.5 s. A left press
    /// still sets IsClickBtn and starts BtnClickCD but does nothing else.
    /// </summary>
    private void OnBtnBackPage(bool isRight)
    {
        if (false == GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (isRight)
            {
                GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
                for (int i = 0; i < 3; ++i)
                {
                    TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(1024f, 0, 0));
                    TweenPosition.Begin(Btn[i], 0.15f, new Vector3(-1310 + i * 210, -165, 0));
                }
                Invoke("OnLeave", 0.5f);
            }
        }
    }
    /// <summary>
    /// Back button of the tab bar: the same exit tweens as GotoMainPage, but guarded by IsClickBtn,
    /// with the agree sound, and ending in OnLeave, which also drops contents and saves prefs.
    /// </summary>
    private void OnBackPage()
    {
        if (false == GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024f, 0, 0));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
            TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + Main.Instance.GetGameeScreenSize().x / 2 - 888 - 17, Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
            TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));
            focusPage.Hide();
            Invoke("OnLeave", 0.3f);
        }
    }

    /// <summary>
    /// Instantiates the PageQAInfo prefab under contents, passes 507016 to its ShowInfo and places
    /// it at z -600 relative to contents.
    /// </summary>
    private void OnQAInfoBtn()
    {
        if (false == GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

            GameObject tempPageQAInfo = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            tempPageQAInfo.GetComponent<PageQAInfo>().ShowInfo(507016, false);
            tempPageQAInfo.transform.localPosition = Vector3.back * 600f;

        }
    }

    /// <summary>
    /// Not wired to any tab built by SetupAniTop. It opens DailyRewardPage through the same pattern
    /// as the tab handlers.
    /// </summary>
    private void OnBtnDailyReward()
    {
        if (false == GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            
            this.Invoke("dailyRewardPage", 0.3f);

            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.DailyRewardPage,
													UIButtonRecordTable.buttonName.enterDailyRewardPage);

        }
    }

    /// <summary>
    /// Every tab handler follows one pattern. It returns while IsClickBtn is set; otherwise it sets
    /// the flag, starts Main.BtnClickCD, schedules the matching page method by string name after
    /// 0.3 s and sends a button record. Renaming a scheduled method breaks the Invoke without any
    /// compile error.
    /// </summary>
    private void OnBtnLevelReward()
    {
        if (false == GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            
            this.Invoke("levelRewardPage", 0.3f);

            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.LevelRewardPage,
													UIButtonRecordTable.buttonName.enterLevelRewardPage);
        }
    }
    
    private void OnBtnStartReward()
    {
        if (false == GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            
            this.Invoke("startRewardPage", 0.3f);

            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.StartRewardPage,
													UIButtonRecordTable.buttonName.enterStartRewardPage);
        }
    }

    private void OnBtnOnlineTimesReward()
    {
        if (false == GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            
            this.Invoke("onlineTimesRewardPage", 0.3f);

            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.OnlineTimesRewardPage,
													UIButtonRecordTable.buttonName.enterOnlineTimesRewardPage);
        }
    }

    private void OnBtnShareToFBReward()
    {
        if (false == GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            this.Invoke("shareToFBRewardPage", 0.3f);

            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ShareToFBRewardPage,
													UIButtonRecordTable.buttonName.entershareToFBRewardPage);
        }
    }

    private void OnBtnFBInvite()
    {
        if (false == GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            this.Invoke("FBInvitePage", 0.3f);

            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.FBInvitePage,
                                                    UIButtonRecordTable.buttonName.enterFBInvitePage);
        }
    }

    /// <summary>
    /// Same two-step switch as levelRewardPage, but for DailyRewardPage.
    /// </summary>
    private void dailyRewardPage()
    {
        if (null != focusPage)
        {
            focusPage.Hide();
        }

        CDaemon.CallAfterOneFrame(delegate
        {
            bool needsPush = true;

            if (null != focusPage)
            {
                if (focusPage.Name != "DailyRewardPage")
                {
                    focusPage = null;
                    manager.PopPagesTo("RewardComplexPage");
                }
                else
                {
                    needsPush = false;
                }
            }
            focusPage = needsPush ? manager.PushPage("DailyRewardPage") : focusPage;

            // Highlights tab index 3, which is the share tab, or the invite tab when sharing is
            // off.
            m_iCamp = 3;

            aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(m_iCamp);

            pageType = Type.DailyRewardPage;
        }
        );



    }

    /// <summary>
    /// Switches tabs in two steps. The current sub-page is hidden now. One frame later the stack is
    /// popped back to RewardComplexPage and LevelRewardPage is pushed, unless focusPage already is
    /// LevelRewardPage, in which case that page is kept. m_iCamp and the tab highlight are then set
    /// to 0.
    /// </summary>
    private void levelRewardPage()
    {
        if (null != focusPage)
        {
            focusPage.Hide();
        }

        CDaemon.CallAfterOneFrame(delegate
        {
            bool needsPush = true;

            // Picking the tab that is already shown hides it above, then keeps it here without a
            // new push.
            if (null != focusPage)
            {
                if (focusPage.Name != "LevelRewardPage")
                {
                    focusPage = null;
                    manager.PopPagesTo("RewardComplexPage");
                }
                else
                {
                    needsPush = false;
                }
            }
            focusPage = needsPush ? manager.PushPage("LevelRewardPage") : focusPage;
            m_iCamp = 0;

            
            aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(m_iCamp);

            pageType = Type.LevelRewardPage;
        }
        );

        

    }

    /// <summary>
    /// Same switch for the login-streak tab, ending with m_iCamp and the highlight at index 1.
    /// </summary>
    private void startRewardPage()
    {
        if (null != focusPage)
        {
            focusPage.Hide();
        }

        CDaemon.CallAfterOneFrame(delegate
        {
            bool needsPush = true;

            if (null != focusPage)
            {
                if (focusPage.Name != "StartRewardPage")
                {
                    focusPage = null;
                    manager.PopPagesTo("RewardComplexPage");
                }
                else
                {
                    needsPush = false;
                }
            }
            focusPage = needsPush ? manager.PushPage("StartRewardPage") : focusPage;

            m_iCamp = 1;

            aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(m_iCamp);

            pageType = Type.StartRewardPage;
        }
        );



    }

    /// <summary>
    /// Same switch for the online-time tab, ending with index 2.
    /// </summary>
    private void onlineTimesRewardPage()
    {
        if (null != focusPage)
        {
            focusPage.Hide();
        }

        CDaemon.CallAfterOneFrame(delegate
        {
            bool needsPush = true;

            if (null != focusPage)
            {
                if (focusPage.Name != "OnlineTimesRewardPage")
                {
                    focusPage = null;
                    manager.PopPagesTo("RewardComplexPage");
                }
                else
                {
                    needsPush = false;
                }
            }
            focusPage = needsPush ? manager.PushPage("OnlineTimesRewardPage") : focusPage;

            m_iCamp = 2;
			
			aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(m_iCamp);

            pageType = Type.OnlineTimesRewardPage;
        }
        );
    }

    /// <summary>
    /// Same switch for the share tab, ending with index 3.
    /// </summary>
    private void shareToFBRewardPage()
    {
        if (null != focusPage)
        {
            focusPage.Hide();
        }

        CDaemon.CallAfterOneFrame(delegate
        {
            bool needsPush = true;

            if (null != focusPage)
            {
                if (focusPage.Name != "ShareToFBRewardPage")
                {
                    focusPage = null;
                    manager.PopPagesTo("RewardComplexPage");
                }
                else
                {
                    needsPush = false;
                }
            }
            focusPage = needsPush ? manager.PushPage("ShareToFBRewardPage") : focusPage;

            m_iCamp = 3;

            aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(m_iCamp);

            pageType = Type.ShareToFBRewardPage;
        }
        );
    }

    private void FBInvitePage()
    {
        if (null != focusPage)
        {
            focusPage.Hide();
        }

        CDaemon.CallAfterOneFrame(delegate
        {
            bool needsPush = true;

            if (null != focusPage)
            {
                if (focusPage.Name != "FBInvitePage")
                {
                    focusPage = null;
                    manager.PopPagesTo("RewardComplexPage");
                }
                else
                {
                    needsPush = false;
                }
            }
            focusPage = needsPush ? manager.PushPage("FBInvitePage") : focusPage;

            // With FBShareOff set, SetupAniTop put the invite tab at index 3, so the highlight
            // index follows it.
            m_iCamp = GameApp.Instance.SelfData.Flags.Contains("FBShareOff") ? 3 : 4;

            aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(m_iCamp);

            pageType = Type.FBInvitePage;
        }
        );
    }

    /// <summary>
    /// Shared exit for OnBackPage and OnBtnBackPage. It advances CourseManager, drops focusPage,
    /// destroys contents and saves prefs via FakeHiding, then pops to the root and pushes MainPage.
    /// panel itself stays alive.
    /// </summary>
    private void OnLeave()
    {
        CourseManager.Instance.NextStepForSendMessage();
        focusPage = null;

        FakeHiding();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");

    }

    /// <summary>
    /// Adds the legacy Animation component once, registering element 0 as "enter" and element 1 as
    /// "leave". rewardComplexPageContentsAni needs at least two clips.
    /// </summary>
    private void SetupAnimations()
    {
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(rewardComplexPageContentsAni[0], "enter");
            contents.animation.AddClip(rewardComplexPageContentsAni[1], "leave");
        }
    }

    public void EnterPreviousPage()
    {
        rewardComplexItemPanel.PrevPage();
    }

    public void EnterNextPage()
    {
        rewardComplexItemPanel.NextPage();
    }

    /// <summary>
    /// Moves page to the target only when page is behind the panel's current Page; the panel is
    /// always set to to. With page 1, panel on 2 and to 3, page becomes 3. With page 2 and panel on
    /// 2, page stays 2.
    /// </summary>
    private void EnterPage(int to)
    {
        if (page < rewardComplexItemPanel.Page)
        {
            page = to;
        }
        rewardComplexItemPanel.Page = to;
    }

    /// <summary>
    /// Keeps page equal to the panel's page after a swipe, so SavePrefs stores the visible page.
    /// </summary>
    private void OnPageChanged(TouchScrollPanel src)
    {
        page = rewardComplexItemPanel.Page;
    }

    private void UpdateArrows()
    {
    }

    /// <summary>
    /// Partial teardown: destroys contents immediately but keeps panel, so a later Show rebuilds
    /// only contents.
    /// </summary>
    private void FakeHiding()
    {
        GameObject.DestroyImmediate(contents);
        CleanPart();
        SavePrefs();
    }

    private void CleanPart()
    {
        contents = null;
        leftArrow = null;
        rightArrow = null;
        rewardComplexItemPanel = null;
    }

    /// <summary>
    /// Full reset used by Hide and OnDestroy. SavePrefs runs before references are cleared, and
    /// nulling panel makes the next Show create a new one.
    /// </summary>
    private void CleanUp()
    {
        SavePrefs();
        CleanPart();
        panel = null;
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        CleanUp();
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Per-account key prefix. With AccountID 42 and pageName RewardComplexPage, the keys become
    /// 42_RewardComplexPage_page and 42_RewardComplexPage_Camp. It reads PlayerData.Instance, not
    /// the GameApp.Instance.SelfData used elsewhere.
    /// </summary>
    private string prefix
    {
        get { return string.Format("{0}_", PlayerData.Instance.AccountID); }
    }

    private void SavePrefs()
    {
        PlayerPrefs.SetInt(prefix + Name + "_page", page);
        PlayerPrefs.SetInt(prefix + Name + "_Camp", m_iCamp);
    }
    /// <summary>
    /// Missing keys default to 0, which is the level tab and the first page.
    /// </summary>
    private void LoadPrefs()
    {
        page = PlayerPrefs.GetInt(prefix + Name + "_page", 0);
        m_iCamp = PlayerPrefs.GetInt(prefix + Name + "_Camp", 0);
    }
    /// <summary>
    /// Does nothing on the level tab. Otherwise it moves Btn[0..3] to x -1310, -1100, -890 and -680
    /// at y -165, then calls NormalData by name after 0.6 s.
    /// </summary>
    private void OnNormal(bool left)
    {
        if (m_iCamp == 0)
        {
            return;
        }

        for (int i = 0; i < 4; ++i)
        {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-1310 + i * 210, -165, 0));
        }
        Invoke("NormalData", 0.6f);
    }

    /// <summary>
    /// DailyRewardPage comes first, so these ordinals are one higher than the matching m_iCamp
    /// values and cannot be cast between them.
    /// </summary>
    /// <summary>
    /// PageID values, in tab order; DailyReward is the start-reward (daily login) tab.
    /// </summary>
    public enum NowPage
    {
        /// <summary>
        /// LevelReward is 0, matching PageID 0 in the dispatch in SetupUIWidgets.
        /// </summary>
        LevelReward,
        DailyReward,
        Online,
        ShareToFBReward,
        FBInvite,
    }

    private enum Type
    {
        /// <summary>
        /// Assigned only by dailyRewardPage, which no tab callback built in SetupAniTop reaches.
        /// </summary>
        DailyRewardPage,
        LevelRewardPage,
        StartRewardPage,
        OnlineTimesRewardPage,
        ShareToFBRewardPage,
        FBInvitePage,
    }
}
