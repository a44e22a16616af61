/*
 * Shows a popup page that lists the in-app gift bag activities and the quests of the selected
 * activity, with a countdown to that activity's end. Show builds the panel once and maps the
 * prefab's widgets through MergewidgetCollector. SetActivityView then fills activityList, which
 * SetContentView reads by index, so the activity view must be built first; Refrash repeats that
 * pair, while activity clicks rebuild only the content side. The countdown runs on a flag:
 * setUpReciprocal sets m_reciprocal, Update starts the DoReciprocal coroutine, and each tick sets
 * the flag again until the seconds run out, then a time sync runs and OnReciprocalDone fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;
using static Quest;

public class IAPGiftBagPage : UIPageManager.UIPage
{
    /// <summary>
    /// Parameterless callback type shared by the three hooks below; of them, only OnReciprocalDone
    /// is invoked here, after the countdown's time sync returns.
    /// </summary>
    public delegate void QuestPushToBuy();
    public QuestPushToBuy OnPushBuyMoney;
    public QuestPushToBuy OnRefrash;
    public QuestPushToBuy OnReciprocalDone;
 
    /// <summary>
    /// Quest ids of the selected activity, sorted ascending in SetContentView.
    /// </summary>
    List<int> questID = new List<int>();
    /// <summary>
    /// Final display order of the content list: quests not yet rewarded come first, then the
    /// rewarded ones from questFinishList.
    /// </summary>
    List<Quest.QuestEntry> questList = new List<Quest.QuestEntry>();
    List<Quest.QuestEntry> questFinishList = new List<Quest.QuestEntry>();
    /// <summary>
    /// Activities of type IAPGiftBag, in the order the activity dictionary enumerates them; an
    /// index here matches the index of the activity scroll item built from it.
    /// </summary>
    List<Game.Activity> activityList = new List<Game.Activity>();

    UIPageManager manager;
    WidgetsCollector widgetCollector;

    GameObject panel;
    GameObject content;


    GameObject ActivityScrollPanel;
    GameObject ContentScrollPanel;

    UILabel BigTitle;
    UILabel Title;
    UILabel Countdown;
    UILabel Info;
    UIButton CancelBtn;

    GameObject gfContentParent;
    GameObject gfContent;

    /// <summary>
    /// Index of the selected activity; CleanUp does not reset it, so it carries over a Hide and
    /// Show, and SetContentView sets it back to 0 when it falls out of range.
    /// </summary>
    int chooseActivityOrder = 0;
    int ActivityCount = 0;
    int ContentCount = 0;

    /// <summary>
    /// m_reciprocal asks Update to start the next countdown tick; m_second holds the seconds still
    /// left.
    /// </summary>
    bool m_typeReciprocal = false;
    bool m_reciprocal = false;
    long m_second = 0;

    /// <summary>
    /// Set by SetActivityView when any listed activity has a quest with no front quest that is not
    /// complete; SetContentView then shows the single gift bag prefab instead of the quest list.
    /// </summary>
    bool showgfContent = false;
    

    public override string Name
    {
        get
        {
            return "IAPGiftBagPage";
        }
    }

    /// <summary>
    /// Restores the camera state that Show changed, then destroys the whole panel, so the next Show
    /// builds everything again from the prefabs.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.isLongPress = false;
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.modelCamera.enabled = true;
        DestroyImmediate(panel);
        panel = null;
        CleanUp();
    }

    /// <summary>
    /// Valid only while the panel exists; after Hide sets panel to null, reading this throws a
    /// NullReferenceException.
    /// </summary>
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
        Main.Instance.topFrame.HideAllIconAndModel();
        // A panel that still exists is only reactivated; its views are not rebuilt here, so fresh
        // data needs Refrash.
        if (panel != null)
        {
            panel.SetActive(true);
        }
        else
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = Name + "Panel";
            panel.AddComponent<UIPanel>();
            PagePanel.depth = 6;

            // The content starts at 1% scale and TweenScale grows it to full size over 0.2 s as an
            // opening animation.
            content = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ComplexActivityContent") as GameObject);
            content.transform.localScale = Vector3.one * 0.01f;
            TweenScale.Begin(content, 0.2f, Vector3.one);
            NGUITools.AddChild(content).AddComponent<BlurObj>();
            // Same depth as the page panel (6) so the content draws at the page's level.
            content.GetComponent<UIPanel>().depth = PagePanel.depth;
            widgetCollector = content.GetComponent<WidgetsCollector>();
            // Must run before any widget field is used; the two view builders below and
            // SetCancelBtn all read the fields it sets.
            MergewidgetCollector();
            BigTitle.text = CommonData.Instance.TranslatedString(5012040);
            SetCancelBtn();

            SetActivityView();
            // Needs activityList from SetActivityView, which is why the activity view is built
            // first.
            SetContentView(chooseActivityOrder);
        }
        if (content)
        {
            content.SetActive(true);
        }
    }

    private void CleanUp()
    {
        activityList.Clear();
        questID.Clear();
        questFinishList.Clear();
        questList.Clear();

    }
    #region page ui函数 合并widgetCollector中的组件用于编辑
    /// <summary>
    /// The collects indices are fixed by the prefab: 0 and 1 are the scroll panels, 2 to 4 the
    /// labels, 5 the cancel button, 6 the big title and 7 the gift bag parent. With no
    /// WidgetsCollector every field becomes null.
    /// </summary>
    private void MergewidgetCollector()
    {
        ActivityScrollPanel = widgetCollector ? widgetCollector.collects[0] as GameObject : null;
        ContentScrollPanel = widgetCollector ? widgetCollector.collects[1] as GameObject : null;
        Title = widgetCollector ? (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>() : null;
        Countdown = widgetCollector ? (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>() : null;
        Info = widgetCollector ? (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>() : null;
        BigTitle = widgetCollector ? (widgetCollector.collects[6] as GameObject).GetComponent<UILabel>() : null;
        CancelBtn = widgetCollector ? (widgetCollector.collects[5] as GameObject).GetComponent<UIButton>() : null;
        gfContentParent = widgetCollector ? widgetCollector.collects[7] as GameObject : null;
    }
    #endregion

    #region 按钮事件
    private void SetCancelBtn()
    {
        // Clears earlier handlers so repeated calls leave a single BackBtnClick subscription.
        CancelBtn.onClick.Clear();
        EventDelegate.Add(CancelBtn.onClick, BackBtnClick);
    }

    /// <summary>
    /// Creates the gift bag prefab under its parent only once; later calls keep the existing
    /// instance.
    /// </summary>
    private void SetgfContent()
    {
        if (gfContent == null)
        {
            gfContent = NGUITools.AddChild(gfContentParent, Resources.Load("UILocal/Prefabs/IAPGiftBagContent") as GameObject);   
        }
    }
    #endregion

    private void SetActivityView()
    {
        // Reset before the scan below, which can only turn it back on.
        showgfContent = false;
        //ActivityPanel/Content初始化，存储
        if (ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count > 0)
        {
            for (int dd = 0; dd < ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; dd++)
            {
                if (ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[dd] != null)
                {
                    DestroyImmediate(ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[dd]);
                }
            }

            ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Clear();
        }

        if (activityList.Count > 0)
        {
            activityList.Clear();
        }
        foreach (var ac in GameApp.Instance.ActivityData.Activities)
        {
            if (ac.Value.Type == ActivityType.IAPGiftBag)
            {
                activityList.Add(ac.Value);
            }
        }
        ActivityCount = activityList.Count;
        // init creates one ComplexActivityItem per activity, so ScrollObjChild[i] lines up with
        // activityList[i] in the loop below.
        ActivityScrollPanel.GetComponent<ScrollPanel>().init(ActivityCount, Resources.Load("UILocal/Prefabs/ComplexActivityItem") as GameObject, UIScrollView.Movement.Vertical);
        List<QuestEntry> giftbagQuestList = CommonData.Instance.QuestTable.allIAPGiftBagQuest;

        for (int i = 0; i < activityList.Count; i++)
        {
            // Items whose activity has no accessory info keep the prefab defaults and get no click
            // handler.
            if (activityList[i].Info.m_AccessoryInfo != null)
            {
                ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().icon.mainTexture = Resources.Load("Texture/Icon/" + activityList[i].Info.m_AccessoryInfo.icon) as Texture;
                ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().itemName.text = activityList[i].Info.m_AccessoryInfo.title;
                // An empty tag hides the special badge; any other text is shown on it.
                if (activityList[i].Info.m_AccessoryInfo.taget == string.Empty)
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().iconSpecial.SetActive(false);
                }
                else
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().iconSpecial.SetActive(true);
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().itemAdLabel.text = activityList[i].Info.m_AccessoryInfo.taget;
                }


                if (!activityList[i].IsAvailable)
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().notOpenBoard.SetActive(true);
                }
                else
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().notOpenBoard.SetActive(false);
                }


                // An activity's quest ids come from its parameters; the scan marks the item's
                // state icon when any of those quests has status Complete.
                bool containCompete = false;
                List<int> questIds = new List<int>();
                List<Quest.QuestEntry> conList = new List<QuestEntry>();
                foreach (int quest in activityList[i].Info.m_Parameters)
                {
                    questIds.Add(quest);
                }
                foreach (Quest.QuestEntry giftbag in giftbagQuestList)
                {
                    for (int j = 0; j < questIds.Count; j++)
                    {
                        if (giftbag.id == questIds[j])
                        {
                            // This flag is shared across all activities, so one matching quest in
                            // any activity switches the content side to the gift bag prefab.
                            if (giftbag.frontQuestId == 0 && !giftbag.complete)
                            {
                                showgfContent = true;
                            }
                            if (giftbag.status == Status.Complete)
                            {
                                containCompete = true;
                            }
                        }
                    }
                }
                if (containCompete)
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().stater.enabled = true;
                }
                else
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().stater.enabled = false;
                }


                // All items share ActivityBtnClick, which finds the clicked item by comparing it
                // with UIButton.current.
                EventDelegate.Add(ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<UIButton>().onClick, ActivityBtnClick);
            }
        }
    }
    private void SetContentView(int activityOrder)
    {
        //ContentPanel/Content初始化，存储
        if (ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count > 0)
        {

            for (int dd = 0; dd < ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; dd++)
            {
                if (ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[dd] != null)
                {
                    DestroyImmediate(ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[dd]);
                }
            }
            ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Clear();
        }
        // Quest lists are cleared even when the method returns early, so no stale entries remain.
        questID.Clear();
        questList.Clear();
        questFinishList.Clear();
        if (activityList.Count == 0)
        {
            return;
        }
        // Guards against a stored index that is too large after the activity list shrinks, for
        // example index 3 with only 2 activities falls back to 0.
        if (activityOrder >= activityList.Count)
        {
            activityOrder = 0;
            chooseActivityOrder = 0;
        }
        for (int i = 0; i < activityList.Count; i++)
        {
            // The selected item gets its collider turned off so it cannot be clicked again, and
            // its highlight effect turned on; every other item gets the reverse.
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
        Title.text = CommonData.Instance.TranslatedString(5012041);
        Info.text = CommonData.Instance.TranslatedString(5012042);
        // activityList[activityOrder] exists here, because the count and index are checked above.
        if (!activityList[activityOrder].Info.IsWholeDay)
        {
            // Timed activities count down to their end date; a negative span passes a negative
            // number of seconds, which ends the countdown after the first tick.
            TimeSpan ts = activityList[activityOrder].Info.m_EndTime - ServerTime.Now;
            setUpReciprocal((long)ts.TotalSeconds);
        }
        else
        {
            // Whole-day activities count down to an hour of the current day, for example end hour
            // 22:00 at 21:30:00 gives 1800 seconds.
            TimeSpan ts = activityList[activityOrder].Info.m_EndHour - new TimeSpan(ServerTime.Now.Hour, ServerTime.Now.Minute, ServerTime.Now.Second);
            setUpReciprocal((long)ts.TotalSeconds);  
        }

        foreach (int id in activityList[activityOrder].Info.m_Parameters)
        {
            questID.Add(id);
        }
        List<Quest.QuestEntry> giftbagQuestList = CommonData.Instance.QuestTable.allIAPGiftBagQuest;
        // With ids 12, 10, 11 and quest 11 rewarded, sorting gives 10, 11, 12 and the split below
        // yields questList 10, 12, 11.
        questID.Sort();
        for (int j = 0; j < questID.Count; j++)
        {
            // Each id is matched against the whole gift bag quest table; ids with no entry in that
            // table are left out.
            for (int k = 0; k < giftbagQuestList.Count; k++)
            {
                if (questID[j] == giftbagQuestList[k].id)
                {
                    if (giftbagQuestList[k].status == Status.Rewarded)
                    {
                        questFinishList.Add(giftbagQuestList[k]);
                    }
                    else
                    {
                        questList.Add(giftbagQuestList[k]);
                    }
                }
            }
        }
        questList.AddRange(questFinishList);
        if (showgfContent)
        {
            SetgfContent();
        }
        else
        {
            // One content item per quest, so ScrollObjChild[i] pairs with questList[i] below.
            ContentCount = questList.Count;
            ContentScrollPanel.GetComponent<ScrollPanel>().init(ContentCount, Resources.Load("UILocal/Prefabs/ComplexActivityContentItem") as GameObject, UIScrollView.Movement.Vertical);
            for (int i = 0; i < ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; i++)
            {
                ComplexActivityContentItem go = ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityContentItem>();
                if (null != go)
                {
                    go.BackPage = gameObject;
                    go.BackPanel = panel;
                    // Items call Refrash back, which rebuilds both views from the current quest
                    // data.
                    go.OnRefrash = Refrash;
                    go.ShowItem(questList[i].id, false);
                    // Quests whose target is owning gold get a different button caption.
                    if (CommonData.Instance.QuestTable[questList[i].id].targetType == Quest.Target.OwnGolds)
                    {
                        go.BtnLabel.text = CommonData.Instance.TranslatedString(5040288);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds both views in the required order, keeping the current selection when it is still in
    /// range.
    /// </summary>
    public void Refrash()
    {
        SetActivityView();
        SetContentView(chooseActivityOrder);
    }

    #region 按钮事件
    private void ActivityBtnClick()
    {
        // Only the matching item acts; an activity that is not available shows a tip and stops the
        // scan.
        for (int i = 0; i < ActivityCount; i++)
        {
            if (ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i] == UIButton.current.gameObject)
            {
                if (!activityList[i].IsAvailable)
                {
                    AllTip tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                    // The tip text takes the item's 1-based position, so the third item shows 3.
                    string s = string.Format(MainUIGeneral.FormatString(5063142), i + 1);
                    tip.ShowTip(s);
                    
                    break;
                }
                else
                {
                    chooseActivityOrder = i;
                    SetContentView(chooseActivityOrder);
                }
            }
        }
    }

    Game.Card tmpCard = null;
    /// <summary>
    /// Opens details for the card saved in tmpCard and clears it afterwards: general cards push the
    /// card info page and hide the content, while fragments, items and equipment show a message box
    /// whose second action shows the content again.
    /// </summary>
    private void pushUICardInfoPage()
    {
        if (tmpCard == null)
        {
            return;
        }
        if (tmpCard.Info.Type == CardType.General)
        {
            UICardInfoPage page = manager.PushPage("UICardInfoPage") as UICardInfoPage;
            page.AtlasCardInfo(tmpCard,false, false);
            // Hidden so the pushed page is not drawn over this one; backToGiftPage shows it again.
            content.SetActive(false);
        }
        else if (tmpCard.Info.Type == CardType.Fragment || tmpCard.Info.Type == CardType.Item || tmpCard.Info.Type == CardType.Equipment)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5110022);
            info.infomation = tmpCard.Info.Name;

            string strIntroduction = null;
            strIntroduction = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);

            UIMessageBox.ShowCardDetail(info,
                PagePanel,
                strIntroduction,
                tmpCard.InfoID,
                new System.Action[] {
                    new System.Action(()=>{}), 
                    new System.Action(()=>{ backToGiftPage();}),
                }
            );
        }
        // Cleared on every path, so a later call without a new long press does nothing.
        tmpCard = null;
    }

    void backToGiftPage()
    {
        content.SetActive(true);
    }

    /// <summary>
    /// Saves the card of the pressed button and opens its details; a button without a card is
    /// ignored.
    /// </summary>
    private void OnCardButtonLongPress(GameObject go)
    {
        CardButton btn = go.GetComponent<CardButton>();
        if (btn.ButtonCard != null)
        {
            tmpCard = btn.ButtonCard;
            pushUICardInfoPage();
        }
    }


    private void BackBtnClick()
    {
        // The shared IsClickBtn flag blocks repeated presses; BtnClickCD is then called after it
        // is set.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStepForSendMessage();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            TweenScale.Begin(content, 0.2f, Vector3.zero);
            // The 0.3 s delay lets the 0.2 s shrink tween finish before OnLeave pops the pages.
            Invoke("OnLeave", 0.3f);
        }
    }
    #endregion

    /// <summary>
    /// Drops every pushed page, then opens the main page in place of this one.
    /// </summary>
    private void OnLeave()
    {
        CleanUp();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    #region Unity MonoBehaviour
    void Start()
    {
    }
    /// <summary>
    /// Starts at most one tick per flag set and clears the flag at once, so the coroutine is not
    /// started again on the next frame.
    /// </summary>
    private void Update()
    {
        if (m_reciprocal)
        {
            StartCoroutine("DoReciprocal");
            m_reciprocal = false;
        }
    }
    #endregion


    #region 倒计时
    /// <summary>
    /// Shows the starting value right away and stops any pending tick, so a new selection restarts
    /// the count instead of running two countdowns.
    /// </summary>
    void setUpReciprocal(long totalSec)
    {
        m_second = totalSec;
        setReciprocal = m_second;

        m_reciprocal = true;
        StopCoroutine("DoReciprocal");
    }

    /// <summary>
    /// Runs a single one-second tick; the flag it sets lets Update start the next one.
    /// </summary>
    IEnumerator DoReciprocal()
    {
        yield return new WaitForSeconds(1f);
        // The label shows the value before the decrement: from 1 second, ticks show 1 then 0, and
        // m_second reaches -1 on the second tick.
        setReciprocal = m_second--;
        m_reciprocal = m_second >= 0L;

        // The sync runs only once the count goes below zero and while the SyncOnlineTimes daemon
        // still exists; ReciprocalDone runs in its callback.
        if (!m_reciprocal && !CDaemon<SyncOnlineTimes>.destroyed)
        {
            CDaemon<SyncOnlineTimes>.Instance.doSyncTimes((WebMsg msg) =>
            {
                ReciprocalDone();
            });
        }
    }

    void ReciprocalDone()
    {
        if (OnReciprocalDone != null)
            OnReciprocalDone();
    }

    /// <summary>
    /// Write-only helper: assigning a second count writes the translated prefix plus the formatted
    /// time into the countdown label, or does nothing when that label is missing.
    /// </summary>
    long setReciprocal
    {
        set
        {
            if (null != Countdown)
            {
                Countdown.text = CommonData.Instance.TranslatedString(5070055) + CommonData.Instance.TimeFormat(value);
            }
        }
    }
    #endregion

}
