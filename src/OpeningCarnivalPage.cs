/*
 * Shows the new-server gift activities in a two-pane popup: the left scroll list holds every
 * activity of type NewServerGift, and the right one holds the quests of the selected activity,
 * with a countdown to that activity's end. Show builds the panel once from a prefab and binds its
 * widgets by index. It then calls SetActivityView, which fills activityList, and
 * SetContentView(chooseActivityOrder), which reads from it, so the activity list must be built
 * first. Clicking an activity, or a content item calling back into Refrash, rebuilds the views
 * from the shared activityList, questID and questList. Update drives the countdown by restarting a
 * one-second coroutine while a flag stays set, and Hide destroys the panel so the next Show
 * rebuilds it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Quest;
using Game;

public class OpeningCarnivalPage : UIPageManager.UIPage
{
    UIPageManager manager;
    WidgetsCollector widgetCollector;

    GameObject panel;
    GameObject content;
    GameObject aniTop;
    TopFrame topframe;

    GameObject ActivityScrollPanel;
    GameObject ContentScrollPanel;
    UILabel BigTitle;
    UILabel Title;
    UILabel Countdown;
    UILabel Info;
    UIButton CancelBtn;

    List<Activity> activityList = new List<Activity>();
    /// <summary>
    /// Index into activityList of the selected activity. It starts at 0 and CleanUp does not reset
    /// it, so a later Show reopens the same position; SetContentView skips the detail fill if the
    /// list has since become shorter than this index.
    /// </summary>
    int chooseActivityOrder;
    /// <summary>
    /// Quest IDs of the selected activity; questList holds the matching quest table entries, and
    /// questList[i] feeds the i-th content item.
    /// </summary>
    List<int> questID = new List<int>();
    List<QuestEntry> questList = new List<QuestEntry>();
    int ActivityCount;
    int ContentCount;
    //===========Reciprocal====
    public delegate void QuestPushToBuy();
    public QuestPushToBuy OnPushBuyMoney;
    public QuestPushToBuy OnRefrash;
    public QuestPushToBuy OnReciprocalDone;
    bool m_typeReciprocal = false;
    /// <summary>
    /// Set when a countdown tick is due. Update sees it, starts DoReciprocal and clears it, and the
    /// coroutine sets it again while time remains.
    /// </summary>
    bool m_reciprocal = false;
    /// <summary>
    /// Seconds left in the countdown; it goes negative once the countdown ends.
    /// </summary>
    long m_second = 0;

    Game.Card tmpCard;
    static System.Action crk;
    public override string Name
    {
        get { return "OpeningCarnivalPage"; }
    }

    public override void Hide()
    {
        Main.Instance.isLongPress = false;

        // Reverses the camera swap made in Show.
        topframe.infomodelcamera.enabled = false;
        topframe.modelCamera.enabled = true;
        // Destroying the panel and nulling the field makes the next Show take the build branch and
        // recreate the widgets, lists and handlers.
        DestroyImmediate(panel);
        panel = null;
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public override void Show(UIPageManager.UIPage p)
    {
        topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
        topframe.PushTopObj();
        // Slides the shared top bar into place. x is half the screen width minus 905, so a
        // 1136-wide screen gives 568 - 888 - 17 = -337, and y is half the height plus 115.
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2.0f - 888.0f) - 17.0f, Main.Instance.GetGameeScreenSize().y / 2f + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));

        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2f + 120, 0));

        topframe.infomodelcamera.enabled = true;
        topframe.modelCamera.enabled = false;

        // A panel left over from an earlier Show is only re-activated, without reloading activity
        // or quest data.
        if (panel != null)
        {
            panel.SetActive(true);
        }
        else
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "OpeningCarnivalPanel";
            panel.AddComponent<UIPanel>();
            PagePanel.depth = 6;
            // The content prefab starts at 1% scale and grows to full size over 0.2 s as the
            // opening animation.
            content = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ComplexActivityContent") as GameObject);
            content.transform.localScale = Vector3.one * 0.01f;
            TweenScale.Begin(content, 0.2f, Vector3.one);

            NGUITools.AddChild(content).AddComponent<BlurObj>();

            // The content panel shares the page's depth of 6 so that it renders in the same layer.
            content.GetComponent<UIPanel>().depth = PagePanel.depth;
            widgetCollector = content.GetComponent<WidgetsCollector>();
            // Must run before the next lines, which use BigTitle, CancelBtn and the scroll panels
            // that it assigns.
            MergewidgetCollector();

            BigTitle.text = CommonData.Instance.TranslatedString(5063143);
            SetCancelBtn();
            SetActivityView();
            SetContentView(chooseActivityOrder);
        }

        if (content)
        {
            content.SetActive(true);
        }
    }

    void FakeHiding()
    {
        content.SetActive(false);
    }

    void UnFakeHiding()
    {
        content.SetActive(true);
    }

    void CleanUp()
    {
        activityList.Clear();
        questID.Clear();
        questList.Clear();
    }

    void MergewidgetCollector()
    {
        // Binds widgets by their slot in the prefab's collector: 0 and 1 are the two scroll
        // panels, 2 to 4 are the title, countdown and info labels, 5 is the cancel button and 6 is
        // the big title. With no collector, every field becomes null.
        ActivityScrollPanel = widgetCollector ? widgetCollector.collects[0] as GameObject : null;
        ContentScrollPanel = widgetCollector ? widgetCollector.collects[1] as GameObject : null;
        Title = widgetCollector ? (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>() : null;
        Countdown = widgetCollector ? (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>() : null;
        Info = widgetCollector ? (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>() : null;
        BigTitle = widgetCollector ? (widgetCollector.collects[6] as GameObject).GetComponent<UILabel>() : null;
        CancelBtn = widgetCollector ? (widgetCollector.collects[5] as GameObject).GetComponent<UIButton>() : null;
    }

    void SetaniTop()
    {
        UIGeneralTopTitle top = null;
        string[] bt_title = new string[0];
        string[] bt_y = new string[0];
        List<EventDelegate.Callback> callback_list = new List<EventDelegate.Callback>();
        // Builds the general top title with BackBtnClick on back and GotoMainPage on main; the
        // stored aniTop is what GotoMainPage later tweens.
        top = UIGeneralTopTitle.ShowTop(content, CommonData.Instance.TranslatedString(5063141), BackBtnClick, GotoMainPage);
        top.gameObject.name = "Ani_Top";
        aniTop = top.gameObject;
    }

    void SetCancelBtn()
    {
        // Clearing first keeps a single BackBtnClick handler on the button if this runs more than
        // once.
        CancelBtn.onClick.Clear();
        EventDelegate.Add(CancelBtn.onClick, BackBtnClick);
    }

    #region Activity
    void SetActivityView()
    {
        // Old item objects are destroyed immediately and the child list is cleared before init
        // creates new ones, so indices in ScrollObjChild line up with activityList.
        if (ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count > 0)
        {
            for (int i = 0; i < ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; i++)
            {
                if (ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i] != null)
                {
                    DestroyImmediate(ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i]);
                }
            }
            ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Clear();
        }

        if (activityList.Count > 0)
        {
            activityList.Clear();
        }

        // Only activities of type NewServerGift are kept, in the dictionary's enumeration order,
        // which is also the order of the items on screen.
        foreach (KeyValuePair<int, Activity> pair in GameApp.Instance.ActivityData.Activities)
        {
            if (pair.Value.Type == ActivityType.NewServerGift)
            {
                activityList.Add(pair.Value);
            }
        }

        ActivityCount = activityList.Count;
        ActivityScrollPanel.GetComponent<ScrollPanel>().init(ActivityCount, Resources.Load("UILocal/Prefabs/ComplexActivityItem") as GameObject, UIScrollView.Movement.Vertical, true, false);
        List<QuestEntry> questlist = CommonData.Instance.QuestTable.allNewServerGiftQuest;

        // Items are filled, and given a click handler, only when their activity has accessory
        // info; other items keep the prefab defaults and cannot be selected by clicking.
        for (int i = 0; i < ActivityCount; i++)
        {
            if (activityList[i].Info.m_AccessoryInfo != null)
            {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().icon.mainTexture = Resources.Load("Texture/Icon/" + activityList[i].Info.m_AccessoryInfo.icon) as Texture;
                ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().itemName.text = activityList[i].Info.m_AccessoryInfo.title;
                // The special badge and its label show only when taget is non-empty.
                if (activityList[i].Info.m_AccessoryInfo.taget == string.Empty)
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().iconSpecial.SetActive(false);
                }
                else
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().iconSpecial.SetActive(true);
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().itemAdLabel.text = activityList[i].Info.m_AccessoryInfo.taget;
                }

                // Unavailable activities get the not-open cover; ActivityBtnClick also refuses to
                // select them.
                if (!activityList[i].IsAvailable)
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().notOpenBoard.SetActive(true);
                }
                else
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().notOpenBoard.SetActive(false);
                }
                // getAll becomes true as soon as any one of this activity's quest IDs has a
                // Complete entry in the quest table, which turns on the stater marker. For
                // example, parameters {101, 102} with only 101 complete still enable it.
                bool getAll = false;
                List<int> activityQuest = new List<int>();
                List<QuestEntry> everyActivityQuest = new List<QuestEntry>();
                foreach (int id in activityList[i].Info.m_Parameters)
                {
                    activityQuest.Add(id);
                }
                foreach (QuestEntry entry in questlist)
                {
                    for (int j = 0; j < activityQuest.Count; j++)
                    {
                        if (entry.id == activityQuest[j] && entry.status == Quest.Status.Complete)
                        {
                            getAll=true;
                        }
                    }
                        
                }

                if (getAll)
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().stater.enabled = true;
                }
                else
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().stater.enabled = false;
                }
                
                EventDelegate.Add(ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<UIButton>().onClick, ActivityBtnClick);
            }
        }

    }
    #endregion

    #region Content
    /// <summary>
    /// Rebuilds the right-hand list for activityList[activityOrder] and highlights that activity on
    /// the left. Show, Refrash and ActivityBtnClick call it, each time after SetActivityView has
    /// filled activityList and its items.
    /// </summary>
    void SetContentView(int activityOrder)
    {
        // questID and questList are cleared only inside this branch, that is, when old content
        // items exist.
        if (ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count > 0)
        {
            for (int i = 0; i < ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; i++)
            {
                if (ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i] != null)
                {
                    DestroyImmediate(ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i]);
                }
            }
            ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Clear();
            questID.Clear();
            questList.Clear();
        }

        // The selected item gets its collider turned off, so it can't be clicked again, and its
        // sfx highlight turned on. Every other item is re-enabled and unhighlighted.
        for (int i = 0; i < activityList.Count; i++)
        {
            if (i == activityOrder)
            {
                ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<UIButton>().collider.enabled = false;
                ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().sfx.enabled = true;
            }
            else
            {
                ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<UIButton>().collider.enabled = true;
                ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().sfx.enabled = false;
            }
        }
        // With no such activity, or no accessory info, the labels and countdown keep their
        // previous values and no quest items are built.
        if (activityOrder >= activityList.Count || activityList[activityOrder].Info.m_AccessoryInfo == null)
        {
            return;
        }
        Title.text = activityList[activityOrder].Info.m_AccessoryInfo.title;
        Info.text = activityList[activityOrder].Info.m_AccessoryInfo.text;
        // Dated activities count down to m_EndTime. Whole-day ones count to m_EndHour on today's
        // clock: an end of 22:00:00 at 21:30:15 gives 1785 seconds.
        if (!activityList[activityOrder].Info.IsWholeDay)
        {
            TimeSpan span = activityList[activityOrder].Info.m_EndTime - ServerTime.Now;
            setUpReciprocal((long)span.TotalSeconds);
        }
        else
        {
            TimeSpan span = activityList[activityOrder].Info.m_EndHour - new TimeSpan(ServerTime.Now.Hour, ServerTime.Now.Minute, ServerTime.Now.Second);
            setUpReciprocal((long)span.TotalSeconds);
        }
        
        foreach(int id in activityList[activityOrder].Info.m_Parameters)
        {
            questID.Add(id);
        }

        // The outer loop runs over the table, so quests appear in table order rather than
        // parameter order, and an ID listed twice in the parameters adds its entry twice.
        List<QuestEntry> alllist = CommonData.Instance.QuestTable.allNewServerGiftQuest;
        foreach (QuestEntry entry in alllist)
        {
            for (int i = 0; i < questID.Count; i++)
            {
                if (entry.id.Equals(questID[i]))
                {
                    questList.Add(entry);
                }
            }
        }

        ContentCount = questList.Count;
        ContentScrollPanel.GetComponent<ScrollPanel>().init(ContentCount, Resources.Load("UILocal/Prefabs/ComplexActivityContentItem") as GameObject, UIScrollView.Movement.Vertical, true, false);
        // Each item gets this page and panel as its return target and Refrash as its callback, so
        // acting on a quest can rebuild both lists. Quests whose target is OwnGolds get a
        // different button label.
        for (int i = 0; i < ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; i++)
        {
            ComplexActivityContentItem script = ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityContentItem>();
            if (null != script)
            {
                script.BackPage = this.gameObject;
                script.BackPanel = panel;
                script.OnRefrash = Refrash;
                script.ShowItem(questList[i].id);
                if (CommonData.Instance.QuestTable[questList[i].id].targetType == Target.OwnGolds)
                {
                    script.BtnLabel.text = CommonData.Instance.TranslatedString(5040288);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds both lists from fresh data while keeping the current selection.
    /// </summary>
    public void Refrash()
    {
        SetActivityView();
        SetContentView(chooseActivityOrder);
    }
    #endregion

    #region BtnClick
    /// <summary>
    /// Finds the clicked item by matching UIButton.current against the item objects. An unavailable
    /// activity shows a tip with its days text, or with its 1-based position when that text is
    /// empty (the third item gives "3"), and the selection stays as it was.
    /// </summary>
    void ActivityBtnClick()
    {
        for (int i = 0; i < ActivityCount; i++)
        {
            if (ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i] == UIButton.current.gameObject)
            {
                if (!activityList[i].IsAvailable)
                {
                    AllTip tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                    string str = string.Empty;
                    if(activityList[i].Info.m_AccessoryInfo.days!=string.Empty)
                    {
                        str = string.Format(MainUIGeneral.FormatString(5063142), activityList[i].Info.m_AccessoryInfo.days);
                    }
                    else
                    {
                        str = string.Format(MainUIGeneral.FormatString(5063142), (i + 1).ToString());
                    }
                    tip.ShowTip(str);
                    break;
                }
                chooseActivityOrder = i;
                SetContentView(chooseActivityOrder);
            }
        }
    }
    /// <summary>
    /// General cards open the card info page and hide the content. Fragments, items and equipment
    /// open a detail message box whose second action shows the content again. Other types get no
    /// view. tmpCard is cleared in every case after the early return.
    /// </summary>
    void pushUICardInfoPage()
    {
        if (tmpCard == null)
            return;
        if (tmpCard.Info.Type == Game.CardType.General)
        {
            UICardInfoPage uiCard = manager.PushPage("UICardInfoPage") as UICardInfoPage;
            uiCard.AtlasCardInfo(tmpCard, false, false);
            content.SetActive(false);
        }
        else if (tmpCard.Info.Type == Game.CardType.Fragment || tmpCard.Info.Type == Game.CardType.Item || tmpCard.Info.Type == Game.CardType.Equipment)
        {
            UIMessageBoxInfo myuimb = new UIMessageBoxInfo();
            myuimb.title = CommonData.Instance.TranslatedString(5110022);
            myuimb.infomation = tmpCard.Info.Name;
            string cardMsg = null;
            cardMsg = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);
            UIMessageBox.ShowCardDetail(myuimb, PagePanel, cardMsg, tmpCard.InfoID, new Action[]{ ()=>{},()=>{backToGiftPage();}});
            
        }
        tmpCard = null;
    }
    void backToGiftPage()
    {
        content.SetActive(true);
    }
    /// <summary>
    /// A long press on a card button shows details for that button's card; buttons without a card
    /// are ignored.
    /// </summary>
    void OnCardButtonLongPress(GameObject go)
    {
        CardButton cardBtn = go.GetComponent<CardButton>();
        if (cardBtn.ButtonCard != null)
        {
            tmpCard = cardBtn.ButtonCard;
            pushUICardInfoPage();
        }
    }

    /// <summary>
    /// Clears the lists, advances CourseManager's step, slides the top title buttons off-screen and
    /// moves the top bar back.
    /// </summary>
    void GotoMainPage()
    {
        CleanUp();
        CourseManager.Instance.NextStepForSendMessage();
        {           
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 120, -5f));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120, -5f));

            TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2.0f - 888.0f) - 17.0f, Main.Instance.GetGameeScreenSize().y / 2f + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
            TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2f + 120, 0));
        }
        // Leaves after 0.22 s so the 0.2 s tweens above finish first.
        Invoke("LeaveToMainPage", 0.22f);
    }
    void LeaveToMainPage()
    {
        // Pops pages down to 0 and then pushes MainPage.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }
    /// <summary>
    /// IsClickBtn acts as a shared debounce: a press is ignored while it is set. The content
    /// shrinks to zero over 0.2 s, and OnLeave runs at 0.3 s, after the shrink ends.
    /// </summary>
    void BackBtnClick()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStepForSendMessage();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            TweenScale.Begin(content, 0.2f, Vector3.zero);
            Invoke("OnLeave", 0.3f);
        }
    }

    void OnLeave()
    {
        CleanUp();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Uses the same debounce as BackBtnClick; the spawned help panel is placed at z = -600 in the
    /// content's local space.
    /// </summary>
    void OnQAInfoBtn()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject QAInfo = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            QAInfo.GetComponent<PageQAInfo>().ShowInfo(507003,false);
            QAInfo.transform.localPosition = Vector3.back * 600;
        }
    }
    #endregion

    void Start()
    {

    }

    /// <summary>
    /// Starting the coroutine only when the flag is set keeps a single tick running; the coroutine
    /// re-arms the flag, so Update restarts it on the frame after each tick.
    /// </summary>
    void Update()
    {
        if (m_reciprocal)
        {
            StartCoroutine("DoReciprocal");
            m_reciprocal = false;
        }
    }
    /// <summary>
    /// Shows the starting value at once and arms the flag. Stopping the running coroutine means
    /// switching activities leaves only the new countdown, which Update starts on its next frame.
    /// </summary>
    void setUpReciprocal(long totalSec)
    {
        m_second = totalSec;
        setReciprocal = m_second;
        m_reciprocal = true;
        StopCoroutine("DoReciprocal");
    }
    /// <summary>
    /// The label gets m_second before the decrement, so a start of 3 reads 3, then 3, 2, 1, 0 at
    /// one-second steps. The tick that shows 0 drops m_second to -1 and ends the loop. Unless the
    /// SyncOnlineTimes daemon is destroyed, it then syncs times and, in the reply, calls
    /// ReciprocalDone.
    /// </summary>
    IEnumerator DoReciprocal()
    {
        yield return new WaitForSeconds(1);
        setReciprocal = m_second--;
        m_reciprocal = (m_second >= 0) ? true : false;
        if (m_reciprocal == false && !CDaemon<SyncOnlineTimes>.destroyed)
        {
            CDaemon<SyncOnlineTimes>.Instance.doSyncTimes((WebMsg msg) =>
            {
                ReciprocalDone();
            }
            );
        }
    }
    void ReciprocalDone()
    {
        if (OnReciprocalDone != null)
        {
            OnReciprocalDone();
        }
    }
    /// <summary>
    /// Write-only: assigning puts a translated prefix followed by the formatted seconds into the
    /// countdown label, and does nothing before Countdown is bound.
    /// </summary>
    private long setReciprocal
    {
        set
        {
            if (null != Countdown)
            {
                Countdown.text = CommonData.Instance.TranslatedString(5070055) + CommonData.Instance.TimeFormat(value);
                
            }
        }
    }
}
