/*
 * Growth-fund page showing a list of growth-fund activities and, for the chosen one, either its
 * quests or a growth-fund info panel. Show builds the panel once from a prefab and takes widgets
 * by index from its WidgetsCollector. It then runs SetActivityView before SetContentView, because
 * SetActivityView fills activityList and sets showgfContent, which SetContentView reads. Clicking
 * an activity sets chooseActivityOrder and rebuilds the quest list, and quest items call Refrash
 * to redo both views. Hide and OnLeave clear the shared lists, and Hide also destroys the panel so
 * the next Show builds it again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;
using static Quest;

public class GrowthFundPage : UIPageManager.UIPage
{
    /// <summary>
    /// Holds growth-fund activities in the order the activity dictionary enumerates them. Position
    /// i matches item i in the activity scroll panel.
    /// </summary>
    List<Activity> activityList = new List<Activity>();
    /// <summary>
    /// questID, questList and questFinishList are rebuilt by every SetContentView call for the
    /// selected activity only.
    /// </summary>
    List<int> questID = new List<int>();
    List<QuestEntry> questList = new List<QuestEntry>();
    List<QuestEntry> questFinishList = new List<QuestEntry>();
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
    /// Index into activityList. CleanUp does not reset it, so the selection survives Hide, and
    /// SetContentView clamps it if the list has shrunk.
    /// </summary>
    int chooseActivityOrder;
    int ActivityCount;
    int ContentCount;
    public delegate void QuestPushToBuy();
    public QuestPushToBuy OnPushBuyMoney;
    public QuestPushToBuy OnRefrash;
    public QuestPushToBuy OnReciprocalDone;

    bool m_typeReciprocal = false;
    bool m_reciprocal = false;
    long m_second = 0;

    public override string Name
    {
        get { return "GrowthFundPage"; }
    }

    /// <summary>
    /// Destroying the panel and nulling the field makes the next Show rebuild everything from the
    /// prefab.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.isLongPress = false;
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.modelCamera.enabled = true;
        UnityEngine.Object.DestroyImmediate(panel);
        panel = null;
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        // Throws if called before Show or after Hide, while panel is null.
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.HideAllIconAndModel();
        
        // A panel that already exists is only reactivated. Its views are not rebuilt here.
        if (panel != null)
        {
            panel.SetActive(true);
        }
        else
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = this.Name + "Panel";
            panel.AddComponent<UIPanel>();
            PagePanel.depth = 6;

            content = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ComplexActivityContent") as GameObject);
            // The content starts at 0.01 scale and tweens to full size over 0.2 seconds.
            content.transform.localScale = Vector3.one * 0.01f;
            TweenScale.Begin(content, 0.2f, Vector3.one);
            NGUITools.AddChild(content).AddComponent<BlurObj>();
            // Keeps the prefab's panel at the same depth as the page panel, which was set to 6
            // above.
            content.GetComponent<UIPanel>().depth = this.PagePanel.depth;

            widgetCollector = content.GetComponent<WidgetsCollector>();
            // Must come before anything below, because BigTitle, CancelBtn and the scroll panels
            // are all null until it runs.
            MergewidgetCollector();
            BigTitle.text = CommonData.Instance.TranslatedString(5120608);
            SetCancelBtn();
            SetActivityView();
            SetContentView(chooseActivityOrder);
        }
        // pushUICardInfoPage may have deactivated content, so every Show turns it back on.
        if (content)
        {
            content.SetActive(true);
        }
    }

    void CleanUp()
    {
        activityList.Clear();
        questID.Clear();
        questFinishList.Clear();
        questList.Clear();             
    }

    /// <summary>
    /// Fixed slot order in collects: 0 activity scroll, 1 content scroll, 2 title, 3 countdown, 4
    /// info, 5 cancel button, 6 big title, 7 parent for the info panel. Without a collector every
    /// field is null and later calls throw.
    /// </summary>
    void MergewidgetCollector()
    {
        ActivityScrollPanel = (widgetCollector ? widgetCollector.collects[0] as GameObject : null);
        ContentScrollPanel = (widgetCollector ? widgetCollector.collects[1] as GameObject : null);
        Title = (widgetCollector ? (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>() : null);
        Countdown = (widgetCollector ? (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>() : null);
        Info = (widgetCollector ? (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>() : null);
        BigTitle = (widgetCollector ? (widgetCollector.collects[6] as GameObject).GetComponent<UILabel>() : null);
        CancelBtn = (widgetCollector ? (widgetCollector.collects[5] as GameObject).GetComponent<UIButton>() : null);
        gfContentParent = (widgetCollector ? (widgetCollector.collects[7] as GameObject) : null);
    }

    void SetCancelBtn()
    {
        // Clearing first means a second setup cannot register BackBtnClick twice.
        CancelBtn.onClick.Clear();
        EventDelegate.Add(CancelBtn.onClick, BackBtnClick);
    }
    /// <summary>
    /// Set to true by SetActivityView when any quest of any growth-fund activity has frontQuestId 0
    /// and is not complete. While true, SetContentView shows the info panel instead of the quest
    /// list, whichever activity is chosen.
    /// </summary>
    bool showgfContent = false;
    void SetgfContent()
    {
        // The info panel is created once and reused. Nothing here removes it when showgfContent
        // later turns false.
        if (gfContent == null)
        {
            gfContent = NGUITools.AddChild(gfContentParent, Resources.Load("UILocal/Prefabs/GrowthFundContent") as GameObject);
        }
    }
    void SetActivityView()
    {
        showgfContent = false;
        // Items from an earlier build are destroyed before init makes new ones, so a Refrash does
        // not duplicate the list.
        if(ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count > 0)
        {
            for(int i = 0; i < ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; i++)
            {
                if(ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i] != null)
                {
                    UnityEngine.Object.DestroyImmediate(ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i]);
                }
            }
            ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Clear();
        }

        if(activityList.Count > 0)
        {
            activityList.Clear();
        }
        foreach (KeyValuePair<int,Activity> activity in GameApp.Instance.ActivityData.Activities)
        {
            if (activity.Value.Type == ActivityType.GrowthFund)
            {
                activityList.Add(activity.Value);
            }            
        }
        ActivityCount = activityList.Count;

        // init makes ActivityCount items, and the loop below expects ScrollObjChild[i] to belong
        // to activityList[i].
        ActivityScrollPanel.GetComponent<ScrollPanel>().init(ActivityCount, Resources.Load("UILocal/Prefabs/ComplexActivityItem") as GameObject, UIScrollView.Movement.Vertical, true, false);

        List<QuestEntry> questTable = CommonData.Instance.QuestTable.allGrowthFundQuest;

        for (int i = 0; i < activityList.Count; i++)
        {
            // Activities without accessory info keep the prefab's defaults and get no click
            // handler, so they cannot be selected.
            if (activityList[i].Info.m_AccessoryInfo != null)
            {
                ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().icon.mainTexture = Resources.Load("Texture/Icon/" + activityList[i].Info.m_AccessoryInfo.icon) as Texture;

                ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().itemName.text = activityList[i].Info.m_AccessoryInfo.title;

                // An empty target string hides the special badge. Otherwise the badge shows that
                // text.
                if (activityList[i].Info.m_AccessoryInfo.taget == string.Empty)
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().iconSpecial.SetActive(false);
                }
                else
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().iconSpecial.SetActive(true);

                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().itemAdLabel.text = activityList[i].Info.m_AccessoryInfo.taget;
                }


                // Unavailable activities show the not-open cover. They can still be clicked, which
                // brings up the tip in ActivityBtnClick.
                if (!activityList[i].IsAvailable)
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().notOpenBoard.SetActive(true);
                }
                else
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().notOpenBoard.SetActive(false);
                }

                bool isAnyFinished = false;
                List<int> questIDList = new List<int>();
                List<QuestEntry> finishQuestlist = new List<QuestEntry>();
                foreach (int ID in activityList[i].Info.m_Parameters)
                {
                    questIDList.Add(ID);
                }
                // Matches every table quest against this activity's parameter IDs. A Complete
                // status, as opposed to Rewarded, lights the item's stater so an unclaimed reward
                // is flagged.
                foreach (QuestEntry quest in questTable)
                {
                    for (int j = 0; j < questIDList.Count; j++)
                    {
                        if (quest.id == questIDList[j])
                        {
                            if (quest.frontQuestId == 0 && !quest.complete)
                            {
                                showgfContent = true;
                            }
                            if (quest.status == Quest.Status.Complete)
                            {
                                isAnyFinished = true;
                            }
                        }
                    }
                }
                if (isAnyFinished)
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().stater.enabled = true;
                }
                else
                {
                    ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityItem>().stater.enabled = false;
                }
                // The items are new after each rebuild, so adding the handler here does not stack
                // handlers on old objects.
                EventDelegate.Add(ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<UIButton>().onClick, ActivityBtnClick);
            }
        }
    }

    void SetContentView(int activityOrder)
    {
        // Clamps a stale selection. For example, 3 activities and an order of 5 gives 2. With no
        // activities it gives -1, which the check below guards.
        if (activityOrder >= activityList.Count)
        {
            activityOrder = activityList.Count - 1;
        }
        if (ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count > 0)
        {
            for(int i = 0; i < ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; i++)
            {
                if (ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i] != null)
                {
                    UnityEngine.Object.DestroyImmediate(ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i]);
                }
            }
            ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Clear();
        }
        questID.Clear();
        questList.Clear();
        questFinishList.Clear();

        for (int i = 0; i < activityList.Count; i++)
        {
            // The selected item's collider is turned off so it cannot be clicked again, and its
            // effect is turned on as the highlight. Every other item is re-enabled.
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
        Title.text = CommonData.Instance.TranslatedString(5012020);
        Info.text = string.Empty;
        Countdown.text = CommonData.Instance.TranslatedString(5012021).Replace("<$t>", CommonData.Instance.GameSettings.GrowthFund4.ToString());

        // With no growth-fund activities there are no quests to list.
        if (activityOrder >= 0)
        {
            foreach (int ID in activityList[activityOrder].Info.m_Parameters)
            {
                questID.Add(ID);
            }
        }
        List<QuestEntry> questTable = CommonData.Instance.QuestTable.allGrowthFundQuest;
        // Sorting puts quests in ascending ID order before they are split into the two lists.
        questID.Sort();
        for (int i = 0; i < questID.Count; i++)
        {
            for (int j = 0; j < questTable.Count; j++)
            {
                if (questID[i] == questTable[j].id)
                {
                    // Rewarded quests go into a separate list that is appended after the rest. For
                    // example, IDs 3, 1 and 2 with 2 rewarded give the order 1, 3, 2.
                    if (questTable[j].status == Quest.Status.Rewarded)
                    {
                        questFinishList.Add(questTable[j]);
                    }
                    else
                    {
                        questList.Add(questTable[j]);
                    }
                }
            }
        }
        questList.AddRange(questFinishList);

        // When the info panel is shown, the quest scroll keeps no items, because the old ones were
        // destroyed above.
        if (showgfContent)
        {
            SetgfContent();
        }
        else
        {
            ContentCount = questList.Count;

            ContentScrollPanel.GetComponent<ScrollPanel>().init(ContentCount, Resources.Load("UILocal/Prefabs/ComplexActivityContentItem") as GameObject, UIScrollView.Movement.Vertical, true, false);
            // Item i shows questList[i], so init must make exactly ContentCount items.
            for (int i = 0; i < ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild.Count; i++)
            {
                ComplexActivityContentItem item = ContentScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i].GetComponent<ComplexActivityContentItem>();
                if (null != item)
                {
                    item.BackPage = this.gameObject;
                    item.BackPanel = panel;
                    // Items get this page and its panel to return to, plus Refrash, so claiming a
                    // quest redraws both views.
                    item.OnRefrash = Refrash;
                    item.ShowItem(questList[i].id, false);
                    // Quests whose target is owning gold get a different button label.
                    if (CommonData.Instance.QuestTable[questList[i].id].targetType == Target.OwnGolds)
                    {
                        item.BtnLabel.text = CommonData.Instance.TranslatedString(5040288);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds both views but keeps chooseActivityOrder, so the same activity stays selected.
    /// </summary>
    public void Refrash()
    {
        SetActivityView();
        SetContentView(chooseActivityOrder);
    }

    void ActivityBtnClick()
    {
        for (int i = 0; i < ActivityCount; i++)
        {
            // Finds the clicked item by comparing against UIButton.current, so this only works
            // inside an NGUI click callback.
            if (ActivityScrollPanel.GetComponent<ScrollPanel>().ScrollObjChild[i] == UIButton.current.gameObject)
            {
                if (!activityList[i].IsAvailable)
                {
                    AllTip tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                    // The tip text has i + 1 inserted, so the first item shows 1. The break leaves
                    // the current selection unchanged.
                    string notAvailableDay = string.Format(MainUIGeneral.FormatString(5063142), i + 1);
                    tip.ShowTip(notAvailableDay);
                    break;
                }
                chooseActivityOrder = i;
                SetContentView(chooseActivityOrder);
            }
        }
    }
    Card tmpCard = null;

    /// <summary>
    /// Reads the card set by OnCardButtonLongPress and always clears it at the end. Card types
    /// other than the four handled here do nothing.
    /// </summary>
    void pushUICardInfoPage()
    {
        if (tmpCard == null)
            return;

        if (tmpCard.Info.Type == Game.CardType.General) 
        {
            UICardInfoPage cardInfoPage = manager.PushPage("UICardInfoPage") as UICardInfoPage;

            cardInfoPage.AtlasCardInfo(tmpCard, false, false);
            // Content stays hidden while the card page is on top. Show or backToGiftPage turns it
            // back on.
            content.SetActive(false);
        }
        else if (tmpCard.Info.Type == Game.CardType.Fragment || tmpCard.Info.Type == Game.CardType.Item || tmpCard.Info.Type == Game.CardType.Equipment)
        {
            UIMessageBoxInfo box = new UIMessageBoxInfo();
            box.title = CommonData.Instance.TranslatedString(5110022);
            box.infomation = tmpCard.Info.Name;
            string info = null;
            info = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);
            UIMessageBox.ShowCardDetail(box, PagePanel, info, tmpCard.InfoID, new System.Action[]{
                () => { 
                },
                () => {

                    // Only the second action of the detail box restores the content. The first
                    // does nothing.
                    backToGiftPage();
                }
            });
        }
        tmpCard = null;
    }

    void backToGiftPage()
    {
        content.SetActive(true);
    }

    void OnCardButtonLongPress(GameObject go)
    {
        CardButton cardButton = go.GetComponent<CardButton>();

        if (cardButton.ButtonCard != null)
        {
            tmpCard = cardButton.ButtonCard;
            pushUICardInfoPage();
        }
    }

    void BackBtnClick()
    {
        // Uses the shared click gate and cooldown, advances the course, plays the sound and
        // shrinks the content over 0.2 seconds. The page is left 0.3 seconds later, after the
        // tween has ended.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStepForSendMessage();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            TweenScale.Begin(content, 0.2f, Vector3.zero);
            Invoke("OnLeave", 0.3f);
        }
    }

    /// <summary>
    /// Clears the shared lists, pops every page down to index 0 and pushes the main page.
    /// </summary>
    void OnLeave()
    {
        CleanUp();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }
   
}
