/*
 * Builds and runs a friend search screen as a UIPageManager page. Show creates a panel holding a
 * title bar and a search prefab, and the prefab's WidgetsCollector supplies the OK button, the ID
 * input and the labels. Pressing OK answers some cases locally: an ID that is already a friend, an
 * empty ID, or the player's own ID. Otherwise it registers CheckSearchResult on the message
 * handler and sends a search. A found contact opens FriendAddDialog, whose callback SendRequest
 * sends an invite whose reply goes to InviteFriendResult. Back tweens the widgets out and pops the
 * page after a delay, and Hide destroys the panel and clears the cached references so late server
 * replies are dropped.
 */
using System;
using UnityEngine;


public class FriendSearchPage : UIPageManager.UIPage
{
    /// <summary>
    /// Clips for the contents: index 0 is added as "enter" and index 1 as "leave" when animations
    /// are set up, so the array needs at least two entries.
    /// </summary>
    public AnimationClip[]       friendPageContentsAni;
    
    /// <summary>
    ///     画面全体の枠
    /// </summary>
    private GameObject             panel;
    
    /// <summary>
    /// 画面下の背景
    /// </summary>
    private GameObject contents;

    /// <summary>
    /// The instantiated search prefab, slid in from x 950 on show and out to x -950 on back.
    /// </summary>
    private GameObject contentWindow;

    private UIGeneralTopTitle topTitle;
    
    /// <summary>
    /// Backing field; assign through widgetCollector instead so the OKButton and InputText caches
    /// are refreshed.
    /// </summary>
    private WidgetsCollector _widgetCollector;
    
    private UIInput InputText;
    
    private UIImageButton OKButton;

    private UIPageManager manager;

    public override string Name
    {
        get { return "FriendSearchPage"; }
    }
    
    /// <summary>
    /// Builds the widgets under the panel of the page passed in; calls after the first are ignored
    /// while contents exists.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        SetupUIWidgets(p.PagePanel.gameObject);
    }

    /// <summary>
    /// Destroying panel also removes contents and the prefab beneath it; CleanUp then nulls the
    /// references so a later Show rebuilds everything and pending replies see contents as null.
    /// </summary>
    public override void Hide()
    {
        DestroyImmediate(panel);

        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get
        {
            // Needs panel to exist, that is after Show and before Hide; every message box on this
            // page is parented to this panel.
            return panel.GetComponent<UIPanel>();
        }
    }
    
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public void OnBtnClicked(GameObject src)
    {
        // The press is reported to CourseManager first, so the course step advances whichever
        // branch follows.
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

        // An ID already in the local friend list as a friend is rejected without contacting the
        // server; the callback passed to the box clears the input.
        var contact = Game.GameApp.Instance.SelfData.Friends.Find(InputText.text);

        if (null != contact && contact.IsFriend)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000924);
            info.infomation = CommonData.Instance.TranslatedString(5000930);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            
            UIMessageBox.Show(info, PagePanel,
                              new Action(() => { InputText.text = string.Empty; })
                             );
            
            return;
        }
        // An empty ID skips the server: a newly created, unsent message goes straight to
        // CheckSearchResult, taking the same path as a reply.
        if (string.IsNullOrEmpty(InputText.text))
        {
            Game.GetContactInfoMsg msg = new Game.GetContactInfoMsg();
            CheckSearchResult(msg);
        }
        //自分自身は検索不可能
        else if (Game.GameApp.Instance.SelfData.AccountID == InputText.text)
        {
            UIMessageBox.Show(PagePanel, 5000924, 5000939, 5000014, new Action(() => { InputText.text = string.Empty; }));
        }
        else
        {
            // The listener slot must be set before sending so the reply reaches CheckSearchResult;
            // assigning replaces whatever handler was stored there.
            Game.GameApp.Instance.MsgHandler.Listener.OnSearchContactInfo = CheckSearchResult;

            Game.GameApp.Instance.MsgHandler.SearchContactInfo(InputText.text);
        }
    }

    public void OnBackClicked(bool left)
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);

        // Both tweens take 0.2 s; the content slides to x -950 and the title moves up 80 units
        // from its current position.
        TweenPosition.Begin (contentWindow, 0.2f, new Vector3(-950f, -60f, 0));
        TweenPosition.Begin (topTitle.gameObject, 0.2f, new Vector3(topTitle.gameObject.transform.localPosition.x, topTitle.gameObject.transform.localPosition.y + 80, topTitle.gameObject.transform.localPosition.z));

        // OnLeaveCompleted2 is invoked 0.25 s later, after the 0.2 s tweens, and pops this page.
        PlayAnimation("leave", "OnLeaveCompleted2");
    }

    public void OnLeaveCompleted2()
    {
        manager.PopPage();
    }

    private WidgetsCollector widgetCollector
    {
        get { return _widgetCollector; }
        // Caching happens only for a non-null collector, so setting null leaves OKButton and
        // InputText untouched, which is why CleanPart resets them separately. Index 0 must hold
        // the OK button and index 1 the input.
        set
        {
            _widgetCollector = value;
            if (_widgetCollector != null)
            {
                OKButton = (_widgetCollector.collects[0] as GameObject).GetComponent<UIImageButton>();
                InputText = (_widgetCollector.collects[1] as GameObject).GetComponent<UIInput>();
            }
        }
    }
    //テキスト入力フィールド
    GameObject InputWidget { get { return widgetCollector.collects[1] as GameObject; } }

    /// <summary>
    /// Collector indices 2 to 4 are read fresh on each access; SetupMain writes translated text to
    /// 2 and 4 and the player's AccountID to 3.
    /// </summary>
    UILabel YourID
    {
        get { return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>(); }
    }

    UILabel ID
    {
        get { return (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>(); }
    }

    UILabel PleaseInputID
    {
        get { return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>(); }
    }

    private void SetupUIWidgets(GameObject parent)
    {
        // Existing contents means the page is already built, so a repeated Show adds no second
        // copy.
        if (null != contents) return;

        // The panel outlives a rebuild unless Hide destroyed it, so it is created only when
        // missing.
        if (null == panel)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "FriendSearchPagePanel";

            panel.AddComponent<UIPanel>();
        }

        // BG
        this.contents = NGUITools.AddChild(panel);
        this.contents.name = "FriendSearchPageContents";
        this.contents.transform.localPosition = new Vector3(0, 0, 0);

        // Both setups parent their widgets to contents, so contents must be created before them.
        SetupAniTop();
        SetupMain();

        PlayAnimation ("enter", null);
    }

    /// <summary>
    /// Schedules the callback method by name with Invoke after 0.25 s; a null callback schedules
    /// nothing.
    /// </summary>
    private void PlayAnimation(string clipName, string callback)
    {
        if (null != callback)
        {
            Invoke(callback, .25f);
        }
    }

    private void SetupAniTop()
    {
        topTitle = UIGeneralTopTitle.ShowTopTitle(this.contents, CommonData.Instance.TranslatedString(5000903),
                                                 null, null,
                                                 CommonData.Instance.TranslatedString(5000011),
                                                 OnBackClicked,
                                                 "kf_title_p44");

        topTitle.gameObject.name = "Ani_Top";
    }

    /// <summary>
    /// Instantiates the search prefab from Resources and assigns its WidgetsCollector through the
    /// property, which fills OKButton and InputText; the button setup below depends on that
    /// assignment.
    /// </summary>
    private void SetupMain()
    {
        // 検索画面 背景
        widgetCollector = NGUITools.AddChild(this.contents, Resources.Load("UILocal/Prefabs/FriendSearchPageContents") as GameObject).GetComponent<WidgetsCollector>();

        //ボタン類
        SetupBtn(OKButton.gameObject, 5000923, "ok");

        // ヘルプ説明メッセージ
        YourID.text = CommonData.Instance.TranslatedString(5000921);
        ID.text = Game.GameApp.Instance.SelfData.AccountID;
        PleaseInputID.text = CommonData.Instance.TranslatedString(5000922);

        // ページのアニメーション
        contentWindow = this.contents.transform.FindChild("FriendSearchPageContents(Clone)").gameObject;
        // NGUITools.AddChild instantiates the prefab, so Unity gives the copy a "(Clone)" suffix,
        // which the lookup above relies on. The window starts 950 units right and tweens to x 0
        // over 0.2 s.
        contentWindow.transform.localPosition = new Vector3(950, -75, 0);
        TweenPosition.Begin (contentWindow, .2f, new Vector3(0, -75, 0));

        // TweenPosition.Begin left a TweenPosition on the window; its curve is replaced so
        // progress reaches 1.0 at 90% of the duration and ends at 0.99.
        var comAni = contentWindow.GetComponent<TweenPosition>();
        var animationCurve = new AnimationCurve();
        animationCurve.AddKey(new Keyframe(0.0f, 0.0f, -1.0f, 1.0f));
        animationCurve.AddKey(new Keyframe(0.9f, 1.0f));
        animationCurve.AddKey(new Keyframe(1.0f, 0.99f, -1.0f, 1.0f));
        comAni.animationCurve = animationCurve;

    }

    /// <summary>
    /// Sets the caption from textID, registers the course button, and routes clicks to OnBtnClicked
    /// on this object with the agree sound and a double-click preventer.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        
        MainUIGeneral.AddCourseButton(button, "friendsearchpage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void SetupAnimations()
    {
        if (null == this.contents.animation)
        {
            this.contents.AddComponent<Animation>();
            this.contents.animation.AddClip(friendPageContentsAni[0],
                                                   "enter");
            this.contents.animation.AddClip(friendPageContentsAni[1],
                                                   "leave");
        }
    }
    private void CheckSearchResult(WebMsg msg)
    {
        // Replies can arrive after Hide; with contents cleared the reply is dropped instead of
        // touching destroyed widgets.
        if (null == contents) return;

        Game.GetContactInfoMsg contactMsg = msg as Game.GetContactInfoMsg;

        if (!contactMsg.IsFound)
        {
            UIMessageBox.Show(PagePanel, 5000924, 5000925, 5000014);
        }
        else
        {
            // The dialog passes itself to SendRequest, and its Info carries the ID to invite.
            FriendAddDialog.Show(contents, contactMsg.ContactInfo, SendRequest);
        }
    }

    private void SendRequest(FriendAddDialog src)
    {
        // When the friend list holds exactly MaxFriendNum entries, the invite is refused locally
        // with no server call.
        if (Game.GameApp.Instance.SelfData.MaxFriendNum == Game.GameApp.Instance.SelfData.Friends.ToList().Count)
        {
            UIMessageBox.Show(PagePanel, 5000924, 5000929, 5000014);
            return;
        }

        // Same single-slot listener pattern as the search: set before sending.
        Game.GameApp.Instance.MsgHandler.Listener.OnInviteFriend = InviteFriendResult;

        Game.GameApp.Instance.MsgHandler.InviteFriend(src.Info.ID);
    }

    private void InviteFriendResult(WebMsg msg)
    {
        if (null == contents) return;

        Game.InviteFriendMsg invite = msg as Game.InviteFriendMsg;
        // Each result maps to its own message text; any result not listed falls to the default
        // message.
        switch (invite.m_Result)
        {
            case Game.InviteResult.Success:
                UIMessageBox.Show(PagePanel, 5000924, 5000927, 5000014);
                break;
            // Shows the same text as the local full-list check in SendRequest.
            case Game.InviteResult.InviterTooManyFriend:
                UIMessageBox.Show(PagePanel, 5000924, 5000929, 5000014);
                break;
            case Game.InviteResult.InviteeTooManyFriend:
                UIMessageBox.Show(PagePanel, 5000924, 5000928, 5000014);
                break;
            case Game.InviteResult.InviterTooManyInvitation:
                UIMessageBox.Show(PagePanel, 5000924, 5000941, 5000014);
                break;
            case Game.InviteResult.InviteeTooManyInvitation:
                UIMessageBox.Show(PagePanel, 5000924, 5000942, 5000014);
                break;
            // Shows the same text as the local already-a-friend check in OnBtnClicked.
            case Game.InviteResult.IsFriend:
                UIMessageBox.Show(PagePanel, 5000924, 5000930, 5000014);
                break;
            default:
                UIMessageBox.Show(PagePanel, 5000924, 5000943, 5000014);
                break;
        }
    }

    private void FakeHiding()
    {
        Destroy(contents);

        CleanPart();
    }

    /// <summary>
    /// Clears the contents-level references but keeps panel, so a rebuild can reuse it.
    /// </summary>
    private void CleanPart()
    {
        contents  = null;
        
        widgetCollector = null;
        InputText = null;
        OKButton = null;
    }

    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    /// <summary>
    /// Drops every held reference, including the manager, when Unity destroys the component.
    /// </summary>
    void OnDestroy()
    {
        friendPageContentsAni = null;

        panel = null;
        contents = null;
        
        _widgetCollector = null;
        
        InputText = null;
        OKButton = null;

        manager = null;
    }
}
