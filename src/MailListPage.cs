/*
 * Runs the paged mail list screen inside the UI page manager. Show creates a panel once and a
 * contents child each time, then either fetches the inbox from the server (when it is missing or
 * was last fetched over 30 s ago) or builds the widgets at once. SetupUIWidgets creates the title
 * bar, a TouchScrollPanel showing eight mails per page sorted newest first, the page arrows and
 * the enter/leave clips. Clicking a mail claims its attachment if still unclaimed, then slides the
 * items out and pushes nextPage; the back button slides out and returns to MainPage. Delayed steps
 * run through Invoke by method name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MailListPage : UIPageManager.UIPage
{
    public AnimationClip[] PageContentsAni;
    public int titleStringID;
    public string itemPrefab;
    public string nextPage;
    public string pageName;

    private UIPageManager manager;
    private GameObject panel;
    private GameObject contents;
    private bool enableClick = true;
    private TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();
    private int page;

    /// <summary>
    /// Page passed to Show, kept so OnGetMailInbox can build the widgets after the server reply.
    /// </summary>
    private UIPageManager.UIPage tmp;

    /// <summary>
    /// Item objects of the first scroll page, captured in LayoutItems; PlayLeave and OnBtnBackPage
    /// tween indexes 0 to 7, so at least eight are needed.
    /// </summary>
    private GameObject[] Btn;
    private GameObject leftArrow;
    private GameObject rightArrow;
    private TouchScrollPanel mailItemPanel;
    private GameObject aniTop;

    /// <summary>
    /// x is the column offset for items placed directly on later pages (mirrored for the right
    /// column); y is the top row, and itemYShift steps between rows, giving rows at 70, -30, -130
    /// and -230.
    /// </summary>
    private Vector2 itemUnit = new Vector2(-214.9475f, 70f);
    private float itemYShift = -100f;

    private string backBtnStr = CommonData.Instance.TranslatedString(5000011);
    private string noMailTitle = string.Empty;
    private string noMailInfo = CommonData.Instance.TranslatedString(5000815);
    private string okBtnStr = CommonData.Instance.TranslatedString(5000014);

    public override string Name
    {
        get { return pageName; }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // fake showed
        if (contents != null)
        {
            // Reached while contents still exists, so the page is already built; FakeHiding and
            // Hide null contents so that the next Show rebuilds it.
            return;
        }

        // create panel
        if (panel == null)
        {
            // The panel survives FakeHiding and is created again only after Hide has destroyed it.
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "MailListPanel";
            panel.AddComponent<UIPanel>();
        }

        // Pushes DayPassPage over this page when DayPassPage.DayPast is set and no training course
        // runs; building continues underneath.
        if (DayPassPage.DayPast && !CourseManager.IsTraining)
            manager.PushPage("DayPassPage");

        contents = NGUITools.AddChild(panel);
        contents.name = "MailListPanelContents";
        contents.transform.localPosition = new Vector3();

        // Refetches when the inbox is missing or the last fetch is more than 30 s old; e.g. a
        // fetch at time 100 is reused until time 130. The reply lands in OnGetMailInbox, which
        // builds the widgets from tmp.
        if ((playerData.Inbox == null) || (Time.time - Game.GameApp.Instance.SelfData.MailLastGotTime > 30f))
        {
            tmp = p;
            Game.GameApp.Instance.MsgHandler.GetPersonalInbox(OnGetMailInbox);
        }
        else
        {
            SetupUIWidgets(p.PagePanel.gameObject);
        }
    }

    public override void Hide()
    {
        // Destroys the whole panel at once, unlike FakeHiding, which keeps the panel and drops
        // only contents.
        DestroyImmediate(panel);
        panel = null;
        contents = null;
        leftArrow = null;
        rightArrow = null;
        mailItemPanel = null;
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public void OnBtnClicked(GameObject src)
    {
        if (!enableClick)
        {
            return;
        }

        // Blocks further clicks for 0.3 s; DelayForEnable is called by name and resets the flag.
        enableClick = false;
        Invoke("DelayForEnable", 0.3f);

        //拿道具
        MailPageItem mailItem = src.transform.parent.GetComponentInChildren<MailPageItem>();
        // The clicked object may be the take button or the item itself, so the item is searched
        // among the parent's children; its mail becomes Main.Instance.CurrentMail.
        CurrentMail = mailItem.MailItem;

        if (CurrentMail.AttachmentGot)
        {
            PlayLeave();
        }

        else
        {
            // Each click replaces the attachment listener; ReadMail is sent before GetAttachment,
            // and the page leaves only once the attachment reply arrives.
            Game.GameApp.Instance.MsgHandler.Listener.OnGetAttachment = MessageBackDelegate;
            Game.GameApp.Instance.MsgHandler.ReadMail(CurrentMail.m_MailID);
            Game.GameApp.Instance.MsgHandler.GetAttachment(CurrentMail.m_MailID);
        }
    }

    /// <summary>
    /// Attachment reply: updates the mail state counter, refreshes user info, then slides the items
    /// out.
    /// </summary>
    private void MessageBackDelegate(WebMsg msg)
    {
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
        Main.Instance.RefreshUserInfo();
        PlayLeave();
    }

    private void PlayLeave()
    {
        // Slides all eight first-page items off screen, the left column to x -720 and the right
        // column to x 720; after 0.35 s OnLeaveCompleted pushes nextPage.
        for (int i = 0; i < 8; i++)
        {
            StartCoroutine(DelayTweenPos(i));
        }

        Invoke("OnLeaveCompleted", 0.35f);
    }

    private IEnumerator DelayTweenPos(int i)
    {
        // i / 4 picks the column, 0 to 3 left and 4 to 7 right; e.g. i = 5 moves to (720, -30).
        // The tween starts as soon as the coroutine does; the wait afterwards only ends it.
        if ((i / 4) == 0)
        {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-720f, 70f + (itemYShift * i), 0f));
        }
        else
        {
            TweenPosition.Begin(Btn[i], 0.2f, new Vector3(720f, 70f + (itemYShift * (i % 4)), 0f));
        }

        yield return new WaitForSeconds(0.1f);
    }

    public void OnLeaveCompleted()
    {
        // Destroys contents but keeps the panel, so this page can be shown again through Show.
        FakeHiding();
        manager.PushPage(nextPage);
    }

    public void OnLeaveCompleted2()
    {
        FakeHiding();
        // Drops every page above the root before pushing MainPage.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    private void PlayAnimation(string clipName)
    {
        // Expects SetupAnimations to have added the named clip to contents.
        mailItemPanel.ExtractItems();
        contents.animation.Play(clipName);
    }

    private void LeaveAnimation(string clipName, string callback)
    {
        // Only schedules the callback by name after 0.25 s; a null callback does nothing.
        if (callback != null)
        {
            Invoke(callback, 0.25f);
        }
    }

    private void DelayForEnable()
    {
        enableClick = true;
    }

    private Game.PlayerData playerData
    {
        get { return Game.GameApp.Instance.SelfData; }
    }

    private bool EnableMailWrite
    {
        get { return Main.Instance.EnableMailWrite; }
    }

    /// <summary>
    /// Kept on Main.Instance rather than on this page, so the value survives FakeHiding and Hide.
    /// </summary>
    public Game.Mail CurrentMail
    {
        get { return Main.Instance.CurrentMail; }
        set { Main.Instance.CurrentMail = value; }
    }

    private void SetupUIWidgets(GameObject parent)
    {
        // SetupItems must run before EnterPage, which sets the page on mailItemPanel, and aniTop
        // must exist before NoMailList can tween it.
        SetupAniTop();
        SetupItems();
        SetupArrow();
        SetupAnimations();
        EnterPage(page);

        // An empty inbox shows a message box whose OK button returns to MainPage.
        if (playerData.Inbox.Count <= 0)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = noMailTitle;
            info.infomation = noMailInfo;
            info.okString = okBtnStr;
            System.Action[] callback = null;
            if (EnableMailWrite)
            {
                callback = new System.Action[] { LeaveMailListPage };
            }

            NoMailList(5000815);
        }
    }

    private void NoMailList(int infoID)
    {
        // On OK, the title bar slides 80 units up and PopMailListPage runs by name after 0.25 s.
        UIMessageBox.Show(this.PagePanel, 5000031, infoID, 5000014, delegate()
        {
            TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x,
                                                          aniTop.transform.localPosition.y + 80f,
                                                          aniTop.transform.localPosition.z));
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            Invoke("PopMailListPage", 0.25f);
        });
    }

    private void SetupAniTop()
    {
        // This local shadows the aniTop field; only its GameObject is stored, for the slide-up
        // tweens when leaving.
        UIGeneralTopTitle aniTop = null;

        if (EnableMailWrite)
        {
            aniTop = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(titleStringID),
                                                     null, null,
                                                     backBtnStr,
                                                     delegate(bool left) { OnBtnBackPage(left); }, "kf_title_p41", true);
        }
        else
        {
            aniTop = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(titleStringID),
                                                    null, null,
                                                    backBtnStr,
                                                    delegate(bool left) { OnBtnBackPage(left); }, "kf_title_p41", true);
        }
        aniTop.gameObject.name = "Ani_Top";
        this.aniTop = aniTop.gameObject;
    }

    private void SetupItems()
    {
        List<Game.Mail> mailsList = new List<Game.Mail>();
        mailsList.AddRange(playerData.Inbox.Values);

        // Newest SendTime first; null entries are ordered before all others.
        mailsList.Sort((Game.Mail maila, Game.Mail mailb) =>
        {
            if (maila == null) return -1;
            if (mailb == null) return 1;
            if (maila.SendTime > mailb.SendTime) return -1;
            if (maila.SendTime < mailb.SendTime) return 1;
            return 0;
        });

        prop.itemPrefab = Resources.Load(itemPrefab) as GameObject;
        prop.pageDistance = 1024f;
        prop.Data = mailsList.ToArray();
        prop.layoutCallback = LayoutItems;
        prop.makeItemCallback = MakeItem;
        // Eight items per page matches LayoutItems and the exit tweens, which both handle indexes
        // 0 to 7.
        prop.itemsPerPage = 8;
        prop.btnClickedCallback = OnBtnClicked;
        prop.scrollPageChanged = OnPageChanged;

        mailItemPanel = TouchScrollPanel.CreatePanel(contents,
            Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, prop);
    }

    private void SetupArrow()
    {
        GameObject arrows = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        arrows.name = "Ani_Arrow";
        leftArrow = arrows.transform.FindChild("LButton").gameObject;
        MainUIGeneral.AddCourseButton(leftArrow, "battlepageswitch", "prev");
        // The arrows call EnterPreviousPage and EnterNextPage on this object by name.
        MainUIGeneral.AddUIButtonMessage(leftArrow, gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        rightArrow = arrows.transform.FindChild("RButton").gameObject;
        MainUIGeneral.AddCourseButton(rightArrow, "battlepageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow, gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        arrows.transform.localPosition = new Vector3(0f, -50f, -1f);
    }

    private void SetupPrepaidGiftButton(GameObject parent)
    {
        // A click sends OnPrepaidGiftClick to this object by name.
        PrepaidGiftButton prepaidGift = PrepaidGiftButton.Show(parent, new Vector3(-431f, 155f, 0f), string.Empty);
        MainUIGeneral.AddUIButtonMessage(prepaidGift.gameObject, gameObject, "OnPrepaidGiftClick",
                                         UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(prepaidGift.gameObject, "mailList", "prePaidGiftBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(prepaidGift.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(prepaidGift.gameObject);
    }

    private void OnPrepaidGiftClick(GameObject src)
    {
        // Advances the course step tied to the button, plays the leave clip and pushes
        // StoreGiftPage after 0.25 s.
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        PlayAnimation("leave");
        Invoke("OnLeaveCompleted_PrepaidGift", 0.25f);
    }

    public void OnLeaveCompleted_PrepaidGift()
    {
        FakeHiding();
        manager.PushPage("StoreGiftPage");
    }

    private void SetupAnimations()
    {
        // Adds the Animation and its clips only once; PageContentsAni needs at least two clips,
        // index 0 for enter and 1 for leave.
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(PageContentsAni[0], "enter");
            contents.animation.AddClip(PageContentsAni[1], "leave");
        }
    }

    private void OnBackBtn(bool left)
    {
        LeaveMailListPage();
    }

    private void OnBtnBackPage(bool isLeft)
    {
        // Guarded by the shared SelfData.IsClickBtn flag, which is set here before
        // Main.Instance.BtnClickCD runs.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            // Only the left button leaves: the title moves up 80 units, the items slide off
            // screen, and OnLeaveCompleted2 returns to MainPage after 0.35 s.
            if (isLeft)
            {
                TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x,
                                                              aniTop.transform.localPosition.y + 80f,
                                                              aniTop.transform.localPosition.z));
                for (int i = 0; i < 8; i++)
                {
                    StartCoroutine(DelayTweenPos(i));
                }

                Invoke("OnLeaveCompleted2", 0.35f);
            }
        }
    }

    /// <summary>
    /// Nulls the references to objects under contents; panel is kept.
    /// </summary>
    private void CleanPart()
    {
        contents = null;
        leftArrow = null;
        rightArrow = null;
        mailItemPanel = null;
    }

    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    private void FakeHiding()
    {
        Destroy(contents);
        CleanPart();
    }

    private void LayoutItems(GameObject[] aniItems)
    {
        // Reads aniItems[0] to [7]; items under the FirstPage parent start off screen at x ±720
        // and slide in, while those under NextPage are placed directly at x ±214.9475.
        for (int i = 0; i < 8; i++)
        {
            Vector3 pos = new Vector3();

            if (aniItems[i].transform.parent.name == "FirstPage")
            {
                if ((i / 4) == 0)
                {
                    pos.x = -720f;
                }
                else
                {
                    pos.x = 720f;
                }
            }
            else if (aniItems[i].transform.parent.name == "NextPage")
            {
                if ((i / 4) == 0)
                {
                    pos.x = itemUnit.x;
                }
                else
                {
                    pos.x = -itemUnit.x;
                }
            }

            // The row comes from i % 4; e.g. i = 6 gives y = 70 - 200 = -130.
            pos.y = (itemUnit.y + (itemYShift * (i % 4)));
            aniItems[i].transform.localPosition = pos;

            //Tween
            if (aniItems[i].transform.parent.name == "FirstPage")
            {
                TweenPosition tweenPos = aniItems[i].AddComponent<TweenPosition>();

                // Left-column items start 0.1 s apart; right-column items use i % 4, so rows 0 to
                // 3 of both columns share delays of 0 to 0.3 s. Example: i = 6 waits 0.2 s and
                // moves from (720, -130) to (210.25, -130).
                if ((i / 4) == 0)
                {
                    tweenPos.duration = 0.2f;
                    tweenPos.delay = (0.1f * i);
                    tweenPos.animationCurve =
                        new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.9f, 1f),
                                           new Keyframe(1f, 0.99f, -1f, 1f));
                    tweenPos.from = new Vector3(-720f, 70f + (itemYShift * i), 0f);
                    tweenPos.to = new Vector3(-210.25f, 70f + (itemYShift * i), 0f);
                }
                else
                {
                    tweenPos.duration = 0.2f;
                    tweenPos.delay = (0.1f * (i % 4));//0f -- 0.3f
                    tweenPos.animationCurve =
                        new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.9f, 1f),
                                           new Keyframe(1f, 0.99f, -1f, 1f));
                    tweenPos.from = new Vector3(720f, 70f + (itemYShift * (i % 4)), 0f);
                    tweenPos.to = new Vector3(210.25f, 70f + (itemYShift * (i % 4)), 0f);
                }

                // Stores the first-page items so the exit tweens can move them back out.
                Btn = aniItems;
            }
        }
    }

    private void EnterPage(int to)
    {
        page = to;
        // Keeps page and the scroll panel in step; OnPageChanged copies the other way after a
        // swipe.
        mailItemPanel.Page = to;
    }

    private void OnPageChanged(TouchScrollPanel src)
    {
        page = mailItemPanel.Page;
        UpdateArrows();
    }

    private void MakeItem(GameObject aniItem, System.Object data, string callbackAdapter)
    {
        MailPageItem mailItem = aniItem.GetComponent<MailPageItem>();
        mailItem.MailItem = (Game.Mail)data;

        // Handlers are added only the first time an item object is filled, judged by the take
        // button lacking a UIButtonMessage, so reused items do not get duplicate messages. Both
        // the button and the whole item send callbackAdapter to the scroll panel.
        if ((mailItem.takeBtn != null) &&
            (mailItem.takeBtn.GetComponent<UIButtonMessage>() == null))
        {
            MainUIGeneral.AddUIButtonMessage(mailItem.takeBtn.gameObject, mailItemPanel.gameObject, callbackAdapter,
                                             UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(mailItem.takeBtn.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(mailItem.takeBtn.gameObject);

            MainUIGeneral.AddUIButtonMessage(mailItem.gameObject, mailItemPanel.gameObject, callbackAdapter,
                                             UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(mailItem.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(mailItem.gameObject);

            UIButtonMessage tmpMessage = mailItem.gameObject.GetComponent<UIButtonMessage>();
            tmpMessage.includeChildren = true;
        }
    }

    private void UpdateArrows()
    {
        List<Game.Mail> mailsList = new List<Game.Mail>(playerData.Inbox.Values);
        // Last page index from the inbox count: 16 mails give 2 - 1 = 1, 9 mails give 1 + 0 = 1,
        // and an empty inbox gives -1, which hides the right arrow.
        int maxPage = mailsList.Count / 8 + (mailsList.Count % 8 == 0 ? -1 : 0);

        if (page == 0)
        {
            leftArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
        }

        if (page >= maxPage)
        {
            rightArrow.SetActive(false);
        }
        else
        {
            rightArrow.SetActive(true);
        }
    }

    private void LeaveMailListPage()
    {
        // Slides the title bar up 80 units, then PopMailListPage runs by name after 0.25 s.
        TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x,
                                                      aniTop.transform.localPosition.y + 80f,
                                                      aniTop.transform.localPosition.z));
        Invoke("PopMailListPage", 0.25f);
    }

    private void PopMailListPage()
    {
        FakeHiding();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Inbox reply: builds the widgets from the page saved in Show and starts on page 0.
    /// </summary>
    private void OnGetMailInbox(WebMsg msg)
    {
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
        SetupUIWidgets(tmp.PagePanel.gameObject);
        EnterPage(0);
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public void EnterPreviousPage()
    {
        // Arrow handlers, called by name; the arrows are refreshed right after the panel changes
        // page.
        mailItemPanel.PrevPage();
        UpdateArrows();
    }

    public void EnterNextPage()
    {
        mailItemPanel.NextPage();
        UpdateArrows();
    }
}
