/*
 * Builds and runs the game's main hub screen as an NGUI page under UIPageManager. Show builds the
 * button rows, the team models (through ModelLoad), chat, gift and timed-event buttons, and Hide
 * tears them down. Each button is wired through UIButtonMessage to a method on this component
 * whose name matches the button's enum member or string. Most handlers advance the tutorial, wait
 * about 0.25 s, destroy the contents, pop this page and push the target page. Two objects are
 * shared across calls: panel lives until Hide, and contents is destroyed earlier by FakeHiding, so
 * leaving by a button and coming back rebuilds contents inside the kept panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MiniJSON;
using Game;

/// <summary>
/// Lives on the page object that UIPageManager shows. Show must run after Initialize so that
/// manager is set. Most fields are created lazily by the setup methods and cleared in CleanUp.
/// </summary>
public class MainPage : UIPageManager.UIPage
{
    /// <summary>
    /// Three-digit top-grid button names and top-grid click handlers come from these members.
    /// SetupMainPageTopBtn names each button by its value, for example GrowthFund is 2 and gives
    /// "002", and sends clicks to the method with the member's name. TimeStartRewards,
    /// DailyStartRewards and SpecialTimeBoss build their buttons elsewhere but reuse 5, 6 and 9 by
    /// hand. Renumbering a member changes the button's name, and renaming one needs the matching
    /// handler renamed too.
    /// </summary>
    private enum SetBtnType
    {
        ComplexActivity = 1,
        GrowthFund,
        StoredValue,
        OpeningCarnival,
        TimeStartRewards,
        DailyStartRewards,
        GeneralGacha,
        RedEnvelopes,
        SpecialTimeBoss,
        Roulette,
        EventGiftList,
        CrossPvp,
        UnityAds,
        Max
    }

    /// <summary>
    /// The member names become GameObject names and UIButtonMessage targets, so each name must
    /// match a handler method below. Max is the count used as a loop bound.
    /// </summary>
    private enum TopRightBtnType
    {
        OnSystemPageNew = 0,
        OnNoticeBtn,
        Max
    }

    private enum RightBtnType
    {
        OnDailyRewardPage = 0,
        OnRewardComplexPage,
        OnMailViewerPage,
        Max
    }

    private enum LeftBtnType
    {
        OnPeddlerPage = 0,
        Max
    }

    /// <summary>
    /// SetMainPageBtn_Down builds one button for each member below Max, in this order, and uses the
    /// member name both as the object name and as the click method name. OnStrengthen must stay
    /// first, because its button creates the ShrinkBtn container that later members are moved into.
    /// </summary>
    private enum DownBtnType
    {
        OnStrengthen = 0,//強化
        OnGuildPage,//商会
        OnRankingBoardHomePage,//榜
        OnShieldPage,//八卦
        OnMasteriesPage,//武道大會
        OnGachaPage,//招募
        OnFriendsPage,//好友
        OnItemBackpackPage,//道具
        OnNewGemPage,//卡牌
        OnContingentPage,//陣容
        Max
    }

    private enum BattleBtnType
    { 
        OnBattleRoundPage = 0,
        OnFightingPage,
        Max
    }

    /// <summary>
    /// This is the page's own bubble, created in SetMainBattleBtn only while the player's level is
    /// below FightTipLevel. Show hides or destroys topframe.dialogBox, not this field.
    /// </summary>
    public UIDialogBox dialogBox = null;
    public GameObject TopDialogSfx = null;
    /// <summary>
    /// GlegChange and OnPrepaidGlegClick pick from this array. Index 0 marks a claimable state and
    /// index 1 every other state, so it needs at least two textures.
    /// </summary>
    public Texture[] GlegIcon;
    [SerializeField]
    private AnimationClip[] MainPageContentsAni;
    public List<Card> cards = new List<Card>();
    /// <summary>
    /// Map fills this with free-shop ID to probability pairs. Dictionary.Add throws on a repeated
    /// key, so Map can fill it only once per instance.
    /// </summary>
    Dictionary<int, int> openWith = new Dictionary<int, int>();
    private int m_Language;
    public int Language
    {
        get{
            return m_Language;
        }
        set{
            m_Language = value;
        }
    }
    /// <summary>
    /// Stores nothing locally; it reads and writes the current group ID on the shared player data,
    /// so every page sees the same value.
    /// </summary>
    public int CurrentGroup
    {
        get{
            return GameApp.Instance.SelfData.CurrentGroupID;
        }
        set{
            GameApp.Instance.SelfData.CurrentGroupID = value;
        }
    }
    /// <summary>
    /// CheckEventGiftBySecond and the delayed gift popup compare the top page's Name to this string
    /// to decide whether the hub is still showing.
    /// </summary>
    public override string Name
    {
        get{ return "MainPage"; }
    }
    public CardGroupPage cardGroupPage;

    /// <summary>
    /// 显示普通按钮预设，带下滑线的功能按钮
    /// </summary>
    public GameObject underlineButtonPrefab;
    private GameObject TopUiLabel;
    /// <summary>
    /// This is the root object under the page panel. It is created once in SetupUIWidgets and
    /// destroyed only in Hide, while contents under it can be destroyed and rebuilt many times.
    /// </summary>
    private GameObject panel = null;
    /// <summary>
    /// Counts how many times Show has created a ModelLoad. From the second creation on,
    /// ModelLoad.IsGoToMain is set.
    /// </summary>
    private int GroupNumber = 0;

    private UITexture GlegBtn;
    private Material NextBtn;
    private UILabel GlegLabel;
    private GameObject GlegObj;
    private GameObject TopBtnGridObj;
    private GameObject ShrinkBtn;
    /// <summary>
    /// DailyStartRewards sets this to the quest ID when the reward has a card model.
    /// OnDailyRewardClick_model passes it to EveryDayReward.
    /// </summary>
    private int everydayId;
    /// <summary>
    /// This keeps the account-bind check in Show to once per MainPage instance.
    /// </summary>
    private bool haveShowAccountBindTip;
    private STBItem stbItem;
    private GameObject GridObj;
    private string Lg;
    private int QusetValue;
    /// <summary>
    /// This starts true and is cleared only after the Facebook inviter box has actually been shown.
    /// Until then each Show may fetch inviter data again.
    /// </summary>
    private bool IsFirstShowFBInviterBox = true;
    /// <summary>
    /// CheckQuestID fills this from Main.QuestChangeID each time SetupMain runs. A HashSet, so
    /// repeated IDs are kept once.
    /// </summary>
    private HashSet<int> QuestID = new HashSet<int>();
    public static bool pvp = false;

    /// <summary>
    /// Entered each time the page becomes visible. The steps run in this order: reset mode flags,
    /// refresh badge counters, build or refresh the widgets, then prepare the models, the chat and
    /// the optional popups. Widgets must exist before the model and chat steps, because those steps
    /// read panel and lbChatShow.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        // Registers this component as the hub, so other code reaching Main.Instance.mainPage gets
        // the live page.
        Main.Instance.mainPage = this.GetComponent<MainPage>();
        Pvp.active = false;
        LegendPVEManager.Instance.isLegendPVE = false;
        GameApp.Instance.SelfData.LevelType = 0;
        
        // Both unloads are driven by settings flags. Resources.UnloadUnusedAssets is asynchronous
        // in Unity and only frees assets no longer referenced.
        if (GameSettings.LowMemoryMode) UICharacter.UnloadAllAsset();
        if (GameSettings.UnLoad) Resources.UnloadUnusedAssets();
        topframe = Main.Instance.topFrame;
        // Parks the top bar above the screen; topframe.GoToMainPage later moves it in. With a 1280
        // x 640 virtual screen, topObj goes to x = -640 and y = 320 + 115 = 435.
        topframe.topObj.transform.localPosition = new Vector3(-(GetGameeScreenSize().x / 2), (GetGameeScreenSize().y / 2) + 115, topframe.topObj.transform.localPosition.z);
        topframe.topBack.transform.localPosition = new Vector3(0, (Main.Instance.GetGameeScreenSize().y / 2) + 120, 0);

        // Recomputes the badge counts that the buttons built below display. This runs before
        // SetupUIWidgets, so the new badges show current values.
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Friend);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.AllGacha);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.EquipmentGacha);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.FriendGacha);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.SystemUnlockReward);

        // SetupUIWidgets builds the whole layout only when contents is null, which is on first
        // entry or after FakeHiding or Hide. Otherwise it only re-places the top bar.
        SetupUIWidgets(p.PagePanel.gameObject);

        // The day-rollover page is pushed on top of this one, but not during the tutorial.
        if (DayPassPage.DayPast && !CourseManager.IsTraining) manager.PushPage("DayPassPage");

        // Models are handled only when panel exists. SetupUIWidgets creates panel whenever it has
        // to build contents, so this holds after the call above.
        if (panel != null)
        {
            // When the top frame asks for a fresh model, the old ModelLoad and its models are
            // removed immediately, so the lookup below does not find the destroyed component
            // again.
            if (topframe.bDestoryMainPageModel)
            {
                if (modelload != null)
                {
                    //把原本的刪掉
                    modelload.DestoryModel();
                    DestroyImmediate(modelload);
                }
                modelload = null;
            }
            
            // Reuses a ModelLoad already on the top frame's panel if there is one, and otherwise
            // adds one. Cards() loads the models for cardGroupPage.
            if (modelload == null)
            {
                modelload = topframe.PagePanel.gameObject.GetComponent<ModelLoad>();
                if (modelload == null) modelload = topframe.PagePanel.gameObject.AddComponent<ModelLoad>();
                modelload.cardGroupPage = cardGroupPage;
                modelload.Cards();
                // From the second creation on, IsGoToMain tells ModelLoad it is returning to the
                // hub. bDestoryMainPageModel is cleared, so the next Show reuses these models.
                if (GroupNumber > 0) modelload.IsGoToMain = true;
                GroupNumber++;
                topframe.bDestoryMainPageModel = false;
            }
            //回來的時候重設model位置
            else
            {
                // Reused models are re-enabled by ShowModel after 0.1 s. The loop below sets their
                // layout now, in the same frame.
                StartCoroutine(ShowModel());
                // The layout puts slot 0 at the centre and slightly forward (z = -0.3), slot 1 on
                // the left at x = -0.35 when the second card exists, and slot 2 on the right at x
                // = 0.35.
                for (int i = 0; i < modelload.modelList.Count; i++)
                {
                    // When cards[1] is null, slot 1 fails the second test and matches the third,
                    // so it goes to the right (+0.35) instead of the left.
                    if (i == 0) modelload.modelList[i].transform.localPosition = new Vector3(0f, 0f, -0.3f);
                    else if (i == 1 && modelload.cards[1] != null) { if (modelload.modelList[i] != null) modelload.modelList[i].transform.localPosition = new Vector3(-0.35f, 0f, 0f); }
                    else if (i == 2 || modelload.cards[1] == null) { if (modelload.modelList[i] != null) modelload.modelList[i].transform.localPosition = new Vector3(0.35f, 0f, 0f); }
                }
            }
        }

        // The hub renders through modelCamera. ShowBattlePage and OnCrossPvpPage switch back to
        // infomodelcamera when leaving.
        topframe.infomodelcamera.enabled = false;
        topframe.modelCamera.enabled = true;
        topframe.topBack_Main.SetActive(true);
        
        // At or above FightTipLevel, the top frame's tutorial bubble and its spark effect are
        // destroyed for good. Below that level the bubble is shown again on each entry.
        if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.FightTipLevel && topframe.dialogBox != null)
        {
            topframe.dialogBox.gameObject.SetActive(false);
            Destroy(topframe.dialogBox.gameObject);
            if (topframe.TopDialogSfx.gameObject != null)
            {
                Destroy(topframe.TopDialogSfx.gameObject);
            }
        }
        else if (topframe.dialogBox != null)
        {
            topframe.dialogBox.gameObject.SetActive(true);
        }
        
        ///新手教學
        CommonData.Instance.LessonTable.StartLesson();

        // The handler is replaced on every Show. When a chat poll succeeds with at least one
        // message, the label shows PlayerData.TopChatString again.
        GameApp.Instance.MsgHandler.Listener.OnGetChat = delegate (WebMsg msg)
        {
            GetChatMsg chatMsg = msg as GetChatMsg;
            if (ErrorCode.None == chatMsg.ErrorCode)
            {
                if (0 < chatMsg.m_AllChatInfo.Count)
                {
                    showTopChat(PlayerData.Instance.TopChatString);
                }
            }
        };
        
        // This assignment also writes the flag into TELRIRELFightingState.IsNewOneByOneRule, so that
        // static is overwritten each time the page shows.
        bool bShowTopChatOff = TELRIRELFightingState.IsNewOneByOneRule = 
	        PlayerData.Instance.Flags.Contains("ShowTopChatOff");

        ///チャット情報反映_Start
        if (null == PlayerData.Instance.ChatBox)
        {
            // With no chat box yet, the chat ID is fetched first and the chat info is requested
            // inside its callback. Chat syncing is turned on only after that, so syncing never
            // starts without an ID.
            GameApp.Instance.MsgHandler.GetChatID(delegate (WebMsg msg) {
                GameApp.Instance.MsgHandler.GetChatInfo();
                setSyncChat(!bShowTopChatOff);
            });
        }
        else
        {
            // Chat syncing stays off when the ShowTopChatOff flag is set; otherwise it runs at the
            // default slow rate.
            setSyncChat(!bShowTopChatOff);
        }
        
        // The Facebook inviter prompt is tried only outside the tutorial, below level 10, and
        // until it has been shown once.
        if (CourseManager.Step == string.Empty && IsFirstShowFBInviterBox && GameApp.Instance.SelfData.Level < 10)
        {
            if (GameApp.Instance.SelfData.InviteFBId == string.Empty || GameApp.Instance.SelfData.InviteFBId == string.Empty)
            {
                if (GameApp.Instance.SelfData.FBId != string.Empty || GameApp.Instance.SelfData.FBId != string.Empty)
                {
                    // The friend lookup runs only when the Facebook session belongs to the same
                    // Facebook ID as this account. Otherwise a login is started, and nothing is
                    // shown on this pass.
                    if (CDaemon<FacebookMediator>.Instance.IsFBLogin && GameApp.Instance.SelfData.FBId == CDaemon<FacebookMediator>.Instance.userID)
                    {
                        // The chain runs in this order: GetFriendInfo, then OnLoadingFriendInfo,
                        // then the GetFBInviter request, then this handler. The box appears only
                        // for a successful result with at least one inviter, and the first-show
                        // flag is cleared only then.
                        GameApp.Instance.MsgHandler.Listener.OnGetFBInviter = delegate(WebMsg msg)
                        {
                            GetFBInviter fbInviterMsg = msg as GetFBInviter;
                            if (fbInviterMsg._result && fbInviterMsg._inviterList.Count>0)
                            {
                                FBInviterBox box = FBInviterBox.Show(Main.Instance.topFrame.PagePanel.gameObject, panel.gameObject, 
                                    fbInviterMsg, null);
                                IsFirstShowFBInviterBox = false;
                            }
                        };
                        // The handlers are assigned before GetFriendInfo is called, so a callback
                        // that fires right away still finds them.
                        CDaemon<FacebookMediator>.Instance.OnLoadingFriendInfo = delegate ()
                        {
                            GameApp.Instance.MsgHandler.GetFBInviter();
                        };
                        CDaemon<FacebookMediator>.Instance.GetFriendInfo();
                    }
                    else
                    {
                        CDaemon<FacebookMediator>.Instance.CallFBLogin();
                    }
                }
            }
        }
        // Fills the chat label at once with the last known line, before any poll reply arrives.
        showTopChat(PlayerData.Instance.TopChatString);
        ///チャット情報反映_End

        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.DailyReward);
        // The reward and quest badges are recounted after the chat and login steps. These types
        // are the ones the right-hand and left-hand buttons display.
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.StartReward);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.LevelReward);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.OnlineTimesReward);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Quest);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.DailyQuest);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.ShareToFBReward);

        // The account-bind check runs for every language other than EN, once per instance.
        if (CommonData.lang != CommonData.Lang.EN && !haveShowAccountBindTip)
        {
            CheckAccountBind();
            haveShowAccountBindTip = true;
        }
    }

    GameObject BindingTipBox = null;
    private void BindingTipBoxDestroy()
    {
        if (BindingTipBox != null)
        {
            Destroy(BindingTipBox);
        }
    }

    void CheckAccountBind()
    {
    }

    //帳號綁定紀錄部份
    private void AccountBindCheckBox(bool Checked)
    {
        if (Checked)
        {
            // Saves the day of opting out as year * 1000 + day-of-year, so day-of-year 45 gives a
            // number ending in 045. Unchecking stores 0 under the same per-account key.
            PlayerPrefs.SetInt(string.Format("{0}_NotShowAccountBindTip", GameApp.Instance.SelfData.AccountID), DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear);
        }
        else
        {
            PlayerPrefs.SetInt(string.Format("{0}_NotShowAccountBindTip", GameApp.Instance.SelfData.AccountID), 0);
        }
    }

    /// <summary>
    /// This loops every second for as long as the coroutine lives. Nothing in this class stops it;
    /// it ends when the component is destroyed or disabled.
    /// </summary>
    IEnumerator CheckEventGiftBySecond()
    {
        while (true)
        {
            // Gift notices are only considered while the hub is the top page and no silver
            // purchase window is open.
            if (manager.GetTopPage().Name == "MainPage" && topframe.purchaseSilver == null)
            {
                CheckEventGift();
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// 有全服禮包推播要處理
    /// </summary>
    private void CheckEventGift()
    {
        // 避免還在教學期間跳出全服禮包訊息
        if (CourseManager.Step != string.Empty)
            return;

        // The queue is a JSON array of event IDs stored in PlayerPrefs per account. Each check
        // handles at most its first live entry and writes the shortened array back.
        List<object> jsonCarry = (List<object>)Json.Deserialize(PlayerPrefs.GetString(string.Format("{0}_GiftPackageEvent", Game.GameApp.Instance.SelfData.AccountID)));
        if (jsonCarry != null)
        {
            if (jsonCarry.Count != 0)
            {
                // Removes leading IDs that have no GiftPackageEvent row, stopping at the first
                // known one. For example [7, 12] with only 12 in the table becomes [12].
                while (jsonCarry.Count != 0)
                {
                    if (CommonData.Instance.GiftPackageEvent[Convert.ToInt32(jsonCarry[0])] == null)
                    {
                        jsonCarry.Remove(jsonCarry[0]);
                    }
                    else
                    {
                        break;
                    }
                }

                // When every queued ID was unknown, the emptied queue is saved so the next check
                // does not parse the same entries again.
                if (jsonCarry.Count == 0)
                {
                    PlayerPrefs.SetString(string.Format("{0}_GiftPackageEvent", Game.GameApp.Instance.SelfData.AccountID), Json.Serialize(jsonCarry));
                    return;
                }

                // Next, leading events whose gift package count is 0 are removed. The package ID
                // is looked up again for each new head, and the loop stops when the head has stock
                // or the list is empty.
                int gacha_id = CommonData.Instance.GiftPackageEvent[Convert.ToInt32(jsonCarry[0])].PackageID;
                while (PlayerData.Instance.giftPackage[gacha_id] == 0 && jsonCarry.Count != 0)
                {
                    jsonCarry.Remove(jsonCarry[0]);
                    if (jsonCarry.Count != 0)
                    {
                        gacha_id = CommonData.Instance.GiftPackageEvent[Convert.ToInt32(jsonCarry[0])].PackageID;
                    }
                }

                // Reaching here with entries left means the head is known and has stock.
                if (jsonCarry.Count != 0)
                {
                    int openType = CommonData.Instance.GiftPackageEvent[Convert.ToInt32(jsonCarry[0])].OpenType;
                    // An OpenType of 1 means the entry is dropped and saved without opening any
                    // page.
                    if (openType == 1)
                    {
                        jsonCarry.Remove(jsonCarry[0]);
                        PlayerPrefs.SetString(string.Format("{0}_GiftPackageEvent", Game.GameApp.Instance.SelfData.AccountID), Json.Serialize(jsonCarry));
                        return;
                    }
                    else
                    {
                        // The popup waits one second and then checks again that the hub is still
                        // on top. The head entry is removed and saved only inside this delayed
                        // call, so if another page took over meanwhile the entry stays queued for
                        // a later check.
                        CDaemon.DelayCall(1f, delegate {
                            if (manager.GetTopPage().Name == "MainPage")
                            {
                                FakeHiding();
                                HideNameLv();
                                manager.PopPage();
                                topframe.PushTopObj();
                                TweenPosition.Begin(topframe.topObj, 0.2f, new Vector3(0, 0, topframe.topObj.transform.localPosition.z) + new Vector3((Main.Instance.GetGameeScreenSize().x / 2) - 888.0f - 17.0f, (Main.Instance.GetGameeScreenSize().y / 2) + 115, 0));
                                TweenPosition.Begin(topframe.topBack, 0.2f, new Vector3(0, (Main.Instance.GetGameeScreenSize().y / 2) + 120, 0));
                                EventGiftListPage page = manager.PushPage("EventGiftListPage").GetComponent<EventGiftListPage>();
                                // Opens the list on this event ID before it is dequeued; jsonCarry
                                // is the list captured by this check.
                                page.SetEventGift(Convert.ToInt32(jsonCarry[0]));
                                jsonCarry.Remove(jsonCarry[0]);
                                PlayerPrefs.SetString(string.Format("{0}_GiftPackageEvent", Game.GameApp.Instance.SelfData.AccountID), Json.Serialize(jsonCarry));
                            }
                        });
                    }
                }
                else
                {
                    PlayerPrefs.SetString(string.Format("{0}_GiftPackageEvent", Game.GameApp.Instance.SelfData.AccountID), Json.Serialize(jsonCarry));
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Creates the special-boss button in the top grid once; later calls do nothing while stbItem
    /// exists. The parent argument is not used for placement.
    /// </summary>
    public void SpecialTimeBoss(GameObject parent)
    {
        if (stbItem == null)
        {
            GameObject obj = NGUITools.AddChild(TopBtnGridObj, Resources.Load("UILocal/Prefabs/STBItem") as GameObject);
            GridObj.GetComponent<ScrollPanel>().ScrollObjChild.Add(obj);
            // "009" matches the three-digit naming of the other top-grid buttons, where
            // SetBtnType.SpecialTimeBoss is 9.
            obj.name = 9.ToString("000");
            obj.transform.localPosition = Vector3.zero;
            stbItem = obj.GetComponent<STBItem>();
            stbItem.SetOnFire(true);
            stbItem.icon.mainTexture = Resources.Load("Texture/UI/activity_6") as Texture2D;
            stbItem.name.text = CommonData.Instance.TranslatedString(5120500);
            stbItem.gameObject.transform.localScale = Vector3.one * 0.8f;
            MainUIGeneral.AddUIButtonSoundPlayer(stbItem.gameObject, MainUIGeneral.SoundAgree);
            // Clicks are routed by method name to OnSpecialTimeBossClick on this page.
            MainUIGeneral.AddUIButtonMessage(stbItem.gameObject, gameObject, "OnSpecialTimeBossClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(stbItem.gameObject, "mainpage", "SpecialTimeBoss");
            MainUIGeneral.AddDoubleClickPreventer(stbItem.gameObject);
            // A child UIPanel at depth 20 draws the button and its badge above the grid's own
            // panel, the same as the other top-grid buttons.
            UIPanel panel = stbItem.gameObject.AddComponent<UIPanel>();
            panel.depth = 20;
            UIBottomStater.Show(stbItem.gameObject, new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.SpecialTimeBoss });
            // Enabling the UIGrid makes it lay out its children again, including the newly added
            // button.
            TopBtnGridObj.GetComponent<UIGrid>().enabled = true;
        }
    }

    void OnSpecialTimeBossClick(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterSpecialTimeBossPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        // The 0.25 s Invoke delay is shared by most navigation handlers here. It runs
        // OnLeaveSpecialTimeBoss, which destroys contents and swaps pages.
        Invoke("OnLeaveSpecialTimeBoss", 0.25f);
    }
    /// <summary>
    /// FakeHiding destroys contents before PopPage, so the later Hide finds contents already gone
    /// and only destroys panel.
    /// </summary>
    public void OnLeaveSpecialTimeBoss()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("SpecialTimeBossChoicePage");
    }

    /// <summary>
    /// Waits wt seconds, then points the shared listener slot at OnGetKingBeFallData before sending
    /// the request, so the reply reaches this page.
    /// </summary>
    IEnumerator GetKingBeFallData(float wt)
    {
        yield return new WaitForSeconds(wt);
        GameApp.Instance.MsgHandler.Listener.OnGetKingBeFallData = OnGetKingBeFallData;
        GameApp.Instance.MsgHandler.GetKingBeFallData();
        yield break;
    }

    public List<KingData> kingList = new List<KingData>();
    /// <summary>
    /// Rebuilds kingList from a successful reply and caches the raw JSON in King.KingDataList, so
    /// GetKingDataList can rebuild the same list without a request. A failed result leaves
    /// everything unchanged.
    /// </summary>
    void OnGetKingBeFallData(WebMsg msg)
    {
        GetKingBeFallDataMsg KingBeFallData = msg as GetKingBeFallDataMsg;
        if (KingBeFallData.result)
        {
            kingList.Clear();
            foreach (JSONObject obj in KingBeFallData.kingBeFallEvent.list)
            {
                KingData data = new KingData(obj);
                data.StopAction = null;
                kingList.Add(data);
            }

            // The same JSON text is parsed again by GetKingDataList when the hub is rebuilt.
            King.KingDataList = KingBeFallData.kingBeFallEvent.ToString();
            GetOpenTimeDicUseMsgData();

            // The button and its portrait appear only when at least one level group is open now.
            if (OpenTimeLevelGroupList != null && OpenTimeLevelGroupList.Count > 0)
            {
                SpecialTimeBoss(contents);
                ShowModelIconForSTBItem();
            }
            // Records when the data was last processed, as server time.
            King.KingTime = ServerTime.Now.DateTime.ToString();
        }
    }

    /// <summary>
    /// Rebuilds the special-boss state from the cached JSON instead of the server. An empty cache
    /// does nothing, so no button appears until OnGetKingBeFallData has filled it.
    /// </summary>
    void GetKingDataList()
    {
        if (King.KingDataList != string.Empty)
        {
            JSONObject js = new JSONObject(King.KingDataList);
            kingList.Clear();
            foreach (JSONObject obj in js.list)
            {
                KingData data = new KingData(obj);
                data.StopAction = null;
                kingList.Add(data);
            }
            GetOpenTimeDicUseMsgData();

            if (OpenTimeLevelGroupList != null && OpenTimeLevelGroupList.Count > 0)
            {
                SpecialTimeBoss(contents);
                ShowModelIconForSTBItem();
            }

            King.KingTime = ServerTime.Now.DateTime.ToString();
        }
    }

    /// <summary>
    /// Swaps the button icon for the portrait of the first open level group.
    /// </summary>
    void ShowModelIconForSTBItem()
    {
        if (OpenTimeLevelGroupList != null && OpenTimeLevelGroupList.Count > 0)
        {
            int CharaGroupID = OpenTimeLevelGroupList[0];
            // Setting rows are keyed by group * 100 + 1, so group 7 reads row 701.
            int charaIndex = CharaGroupID * 100 + 1;
            if (stbItem != null && stbItem.icon != null)
            {
                string icon = CommonData.Instance.KingSettingDataTable.Data[charaIndex].head;
                // A head value of "0" keeps the default activity icon set in SpecialTimeBoss.
                if (icon != "0")
                {
                    stbItem.icon.mainTexture = Resources.Load("Texture/Icon/" + icon) as Texture2D;
                }
            }
        }
    }

    /// <summary>
    /// These two are static, so the open-group list and its king data are shared by every MainPage
    /// instance and survive rebuilds. They are refilled in place through the ref arguments.
    /// </summary>
    public static List<int> OpenTimeLevelGroupList = new List<int>();
    public static Dictionary<int, KingData> OpenTimeDic = new Dictionary<int, KingData>();
    /// <summary>
    /// FindShowLevelGroupData runs before the open-time check, which fills the two static
    /// collections from kingList.
    /// </summary>
    void GetOpenTimeDicUseMsgData()
    {
        King.FindShowLevelGroupData();
        King.CheckCanOpenTimeUseMsgData(kingList, ref OpenTimeLevelGroupList, ref OpenTimeDic);
    }

    public void BackShowModel()
    {
        StartCoroutine(ShowModel());
    }
    /// <summary>
    /// The 0.1 s wait lets the current frame's page changes finish before the models are shown
    /// again.
    /// </summary>
    public IEnumerator ShowModel()
    {
        yield return new WaitForSeconds(0.1f);

        SetModelEnable(true);

        // Old name labels are destroyed and the list is cleared before LoadNames, so labels are
        // not stacked on every return.
        if (modelload.NameList != null)
        {
            for (int i = 0; i < modelload.NameList.Count; i++)
            {
                if (modelload.NameList[i] != null)
                {
                    Destroy(modelload.NameList[i]);
                }
            }
            modelload.NameList.Clear();
        }
        // Reloads the cards of the current group, so a group change made on another page is
        // reflected here.
        modelload.cards = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID];
        modelload.LoadNames(true, true);
        // The rank bars are redrawn for slots 0 to 2 with each card's Star value and 10 as the
        // second argument. When the list is not empty the loop expects at least three entries.
        if (modelload.RankList != null)
        {
            if (modelload.RankList.Count != 0)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (modelload.cards != null)
                    {
                        if (modelload.RankList[j] != null)
                        {
                            modelload.RankList[j].GetComponent<RankBar>().DestoryRank();
                            modelload.RankList[j].GetComponent<RankBar>().ShowRankBar(modelload.cards[j].Star, 10);
                        }
                    }
                }
            }
        }
        // Only the first three models are touched; with two models objCount is 2.
        int objCount = modelload.modelList.Count < 3 ? modelload.modelList.Count : 3;
        for (int i = 0; i < objCount; i++)
        {
            if (modelload.modelList[i] != null)
            {
                // A ModelUse is added once per model and bound to the card in the same slot. A
                // GroupModelUse left from the group screen is removed.
                if(modelload.modelList[i].GetComponent<ModelUse>() == null)
                {
                    ModelUse modelUse = modelload.modelList[i].AddComponent<ModelUse>();
                    modelUse.card = modelload.cards[i];
                }
                if (modelload.modelList[i].GetComponent<GroupModelUse>() != null)
                {
                    Destroy(modelload.modelList[i].GetComponent<GroupModelUse>());
                }
            }
        }
    }

    /// <summary>
    /// Shows queued messages one at a time: each box's close callback calls this method again. When
    /// the queue is empty, the once-a-second gift check starts.
    /// </summary>
    private void PopupNextMessage()
    {
        if (PlayerData.Instance.MessageQueue.Count > 0)
        {
            UIMessageBox.Show(PlayerData.Instance.MessageQueue.Dequeue(), contents.GetComponent<UIPanel>(), PopupNextMessage);
        }
        else
        {
            //用來顯示全服禮包
            StartCoroutine(CheckEventGiftBySecond());
        }
    }

    /// <summary>
    /// The order matters: chat syncing stops and the name bar is hidden before panel is destroyed.
    /// CleanUp then nulls contents and panel, so the next Show rebuilds everything.
    /// </summary>
    public override void Hide()
    {
        if (Main.Instance.topFrame.dialogBox != null)
        {
            Main.Instance.topFrame.dialogBox.gameObject.SetActive(false);
        }
        setSyncChat(false);
        // Moves the switch button below the bottom edge. On a 640-high virtual screen, y = -320 -
        // 150 = -470.
        topframe.switchBtn.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2 - 50, -(Main.Instance.GetGameeScreenSize().y / 2) - 150, 0);
        HideNameLv();
        Destroy(panel);
        CleanUp();
    }

    

    /// <summary>
    /// Starts the player bar 500 units left of the screen edge, sets the VIP digits, and then
    /// slides it to the edge in 0.1 s.
    /// </summary>
    private void ShowNameLv()
    {
        topframe.player.transform.localPosition = new Vector3(-Main.Instance.GetGameeScreenSize().x / 2 - 500, (Main.Instance.GetGameeScreenSize().y / 2), 6);
        if (topframe.player != null)
        {
            VIPLevel();
            TweenPosition.Begin(topframe.player.gameObject, 0.1f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, (Main.Instance.GetGameeScreenSize().y / 2), 6));
        }
    }

    /// <summary>
    /// Puts the player bar back at its off-screen start, the same spot ShowNameLv begins from.
    /// </summary>
    private void HideNameLv()
    {
        if (topframe.player != null)
        {
            topframe.player.transform.localPosition = new Vector3(-Main.Instance.GetGameeScreenSize().x / 2 - 500, (Main.Instance.GetGameeScreenSize().y / 2), 6);
        }
    }

    /// <summary>
    /// Index d holds the sprite for digit d, 0 to 9.
    /// </summary>
    private string[] NumberID = { "kf_n1_t020_0", "kf_n1_t020_1", "kf_n1_t020_2", "kf_n1_t020_3", "kf_n1_t020_4", "kf_n1_t020_5", "kf_n1_t020_6", "kf_n1_t020_7", "kf_n1_t020_8", "kf_n1_t020_9" };
    /// <summary>
    /// Splits the VIP level into two digit sprites. For level 13, ten = 1 and single = 3. For level
    /// 7, ten = 0, so the tens sprite is disabled. NumberID has ten entries, so this expects levels
    /// 0 to 99.
    /// </summary>
    private void VIPLevel()
    {
        int viplevel = GameApp.Instance.SelfData.vipLevel;
        int single = viplevel % 10;
        int ten = viplevel / 10;
        if (ten > 0)
        {
            topframe.vipValue_10.enabled = true;
            topframe.vipValue_10.spriteName = NumberID[ten];
        }
        else
        {
            topframe.vipValue_10.enabled = false;
        }
        topframe.vipValue_1.spriteName = NumberID[single];

    }
    /// <summary>
    /// UIPageManager hands itself to the page through Initialize, and every navigation call here
    /// goes through this reference.
    /// </summary>
    private UIPageManager manager = null;
    private ModelLoad modelload = null;
    /// <summary>
    /// Reads panel on each access, so it is only valid while panel exists, between SetupUIWidgets
    /// and Hide.
    /// </summary>
    public override UIPanel PagePanel { get{ return panel.GetComponent<UIPanel>(); } }
    public override void Initialize(UIPageManager manager) { this.manager = manager; }

    /// <summary>
    /// Holds every rebuilt widget of the hub. FakeHiding destroys it, and a null value tells
    /// SetupUIWidgets to rebuild.
    /// </summary>
    private GameObject contents = null;
    private BattleGroupSelector battleGroupSelector;
    private TopFrame topframe;

    ///Vector3 位置
    private Vector3 NamePos;

    /// <summary>
    /// Returns the screen size in NGUI virtual units by scaling pixels with UIRoot.activeHeight /
    /// Screen.height and rounding up. A 2560 x 1280 screen with activeHeight 640 gives a ratio of
    /// 0.5 and a result of 1280 x 640.
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float rootHeight = (float)root.activeHeight / Screen.height;
        Vector2 screentemp;
        screentemp.x = Mathf.Ceil(Screen.width * rootHeight);
        screentemp.y = Mathf.Ceil(Screen.height * rootHeight);
        return screentemp;
    }

    //显示战斗页面
    public void ShowBattlePage()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("BattleRoundPage");
        // The battle page renders with infomodelcamera, so the cameras are switched back from the
        // hub setup in Show.
        topframe.infomodelcamera.enabled = true;
        topframe.modelCamera.enabled = false;
    }

    /// <summary>
    /// 回到主畫面
    /// </summary>
    public void GotoMainPage()
    {
        // Pops every page above the root and then pushes a new hub, which runs Show again.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Same page swap as ShowBattlePage, but it keeps the name bar and the cameras as they are.
    /// </summary>
    public void OnLeaveCompleted()
    {
        FakeHiding();
        manager.PopPage();
        manager.PushPage("BattleRoundPage");
    }

    private float glegTime = 0; 
    /// <summary>
    /// Adds frame time until five seconds have passed, then calls GlegChange and starts counting
    /// again. The first refresh comes about five seconds after the page is enabled; LoadGLeg also
    /// refreshes once at setup.
    /// </summary>
    void Update()
    {
        if(glegTime >= 5f)
        {
            GlegChange();
            glegTime = 0;
        }
        else
        {
            glegTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Updates the Gleg button's label and icon. The first block picks text from how far the
    /// server's time of day is past the end times of table entries 0, 1 and 2, checked from the
    /// latest to the earliest. The second block, which runs after it, overrides that from GlegID
    /// and today's claim count. It needs at least three table entries.
    /// </summary>
    private void GlegChange()
    {
        if(CommonData.Instance.GlegTable.GetCurrentGleg() != null)
        {
            if(GlegObj != null)
            {
                // The checks run from the latest end time to the earliest, so the first match is
                // the latest window that has already ended.
                if (ServerTime.Now.TimeOfDay > CommonData.Instance.GlegTable[CommonData.Instance.GlegTable.list[2].id].endTime)
                {
                    if(GlegLabel != null)
                    {
                        GlegLabel.text = CommonData.Instance.TranslatedString(5040011);
                    }
                    if(GlegBtn != null)
                    {
                        GlegBtn.mainTexture = GlegIcon[1];
                    }
                }
                else if (ServerTime.Now.TimeOfDay > CommonData.Instance.GlegTable[CommonData.Instance.GlegTable.list[1].id].endTime)
                {
                    if(GlegLabel != null)
                    {
                        GlegLabel.text = CommonData.Instance.TranslatedString(5040013);
                    }
                    if(GlegBtn != null)
                    {
                        GlegBtn.mainTexture = GlegIcon[1];
                    }
                }
                else if (ServerTime.Now.TimeOfDay > CommonData.Instance.GlegTable[CommonData.Instance.GlegTable.list[0].id].endTime)
                {
                    if(GlegLabel != null)
                    {
                        GlegLabel.text = CommonData.Instance.TranslatedString(5040012);
                    }
                    if(GlegBtn != null)
                    {
                        GlegBtn.mainTexture = GlegIcon[1];
                    }
                }
                else
                {
                    if(GlegLabel != null)
                    {
                        GlegLabel.text = CommonData.Instance.TranslatedString(5040011);
                    }
                    if(GlegBtn != null)
                    {
                        GlegBtn.mainTexture = GlegIcon[1];
                    }
                }
            }
        }
        else
        {
            if(GlegObj != null)
            {
                if(GlegBtn != null)
                {
                    GlegBtn.mainTexture = GlegIcon[1];
                }
            }
        }

        // This block runs after the time-based one and wins when GlegID is 1, 2 or 3. A claim
        // count of 0 for that slot shows icon 0; otherwise icon 1 is shown with the next slot's
        // text.
        if(GlegObj != null)
        {
            if(GameApp.Instance.SelfData.GlegID == 1)
            {
                if (PlayerData.Instance.dailyGlegCount[CommonData.Instance.GlegTable.list[0].id] == 0)
                {
                    if(GlegLabel != null)
                    {
                        GlegLabel.text = CommonData.Instance.TranslatedString(5040011);
                    }
                    if(GlegBtn != null)
                    {
                        GlegBtn.mainTexture = GlegIcon[0];
                    }
                }
                else
                {
                    if(GlegLabel != null)
                    {
                        GlegLabel.text = CommonData.Instance.TranslatedString(5040012);
                    }
                    if(GlegBtn != null)
                    {
                        GlegBtn.mainTexture = GlegIcon[1];
                    }
                }
            }
            else if(GameApp.Instance.SelfData.GlegID == 2)
            {
                if (PlayerData.Instance.dailyGlegCount[CommonData.Instance.GlegTable.list[1].id] == 0)
                {
                    if(GlegLabel != null)
                    {
                        GlegLabel.text = CommonData.Instance.TranslatedString(5040012);
                    }
                    if(GlegBtn != null)
                    {
                        GlegBtn.mainTexture = GlegIcon[0];
                    }
                }
                else
                {
                    if(GlegLabel != null)
                    {
                        GlegLabel.text = CommonData.Instance.TranslatedString(5040013);
                    }
                    if(GlegBtn != null)
                    {
                        GlegBtn.mainTexture = GlegIcon[1];
                    }
                }
            }
            else if(GameApp.Instance.SelfData.GlegID == 3)
            {
                if (PlayerData.Instance.dailyGlegCount[CommonData.Instance.GlegTable.list[2].id] == 0)
                {
                    if(GlegLabel != null)
                    {
                        GlegLabel.text = CommonData.Instance.TranslatedString(5040013);
                    }
                    if(GlegBtn != null)
                    {
                        GlegBtn.mainTexture = GlegIcon[0];
                    }
                }
                else
                {
                    if(GlegLabel != null)
                    {
                        GlegLabel.text = CommonData.Instance.TranslatedString(5040011);
                    }
                    if(GlegBtn != null)
                    {
                        GlegBtn.mainTexture = GlegIcon[1];
                    }
                }
            }
        }
    }

    //UI 
    void SetupUIWidgets(GameObject parent)
    {
        // A null contents means the page has to be built, either the first time or after a leave.
        // When contents still exists, only the top bar is moved.
        if (contents == null)
        {
            // panel survives FakeHiding, so contents is rebuilt inside the existing panel instead
            // of creating a second root.
            if (panel == null)
            {
                panel = NGUITools.AddChild(parent);
                panel.name = "MainPagePanel";
                panel.AddComponent<UIPanel>();
                panel.GetComponent<UIPanel>().depth = 2;
            }

            // contents gets its own UIPanel, so all hub widgets can be destroyed together by
            // FakeHiding without touching panel.
            contents = NGUITools.AddChild(panel);
            contents.name = "MainPagePanelContents";
            contents.transform.localPosition = new Vector3();
            contents.AddComponent<UIPanel>();

            // The top button grid is a prefab with a ScrollPanel. Buttons are parented to its
            // inner panel (TopBtnGridObj), and the outer object is the one that slides.
            GridObj = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/TopBtnGrid") as GameObject);
            TopBtnGridObj = GridObj.GetComponent<ScrollPanel>().Panel.gameObject;
            // Starts off the right edge: x = 640 + 200 = 840 on a 1280-wide virtual screen.
            // GridTopObj later slides it to the left side.
            GridObj.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 200, Main.Instance.GetGameeScreenSize().y / 2 - 90, -680);
            
            // SetupMain only schedules BeginFinish and ButtonTween for 0.2 s later. The builders
            // below create the containers that ButtonTween moves, so they exist by the time it
            // runs.
            SetupMain();
            SetupAnimations();
            SetMainPageBtn_Down();
            SetMainBattleBtn();
            SetMainBtn_TopRight();
            SetMainBtn_Left();
            SetMainBtn_Right();
        }
        else
        {
            // Moves the top bar to 5 units below the top edge.
            topframe.topObj.transform.localPosition = new Vector3(-(GetGameeScreenSize().x / 2), (GetGameeScreenSize().y / 2) - 5, topframe.topObj.transform.localPosition.z);
        }
    }

    /// <summary>
    /// 主功能按鈕
    /// </summary>
    GameObject BtnBackGround_Down;
    /// <summary>
    /// Builds the bottom row from DownBtnType. Feature flags can switch buttons off, and level
    /// gates grey them and add a lock. Three buttons are moved into the fold-out container created
    /// by OnStrengthen.
    /// </summary>
    void SetMainPageBtn_Down()
    {
        BtnBackGround_Down = NGUITools.AddChild(contents);
        // Starts 55 units below the bottom edge; ButtonTween lifts it to 45 units above the edge
        // (from y = -375 to y = -275 on a 640-high screen).
        BtnBackGround_Down.transform.localPosition = new Vector3(-(GetGameeScreenSize().x / 2) + 50, -(GetGameeScreenSize().y / 2) - 55, -680);
        BtnBackGround_Down.name = "MainPageBtn_Down";
        UIGrid grid1 = BtnBackGround_Down.AddComponent<UIGrid>();
        grid1.pivot = UIWidget.Pivot.TopRight;
        // A negative cellWidth steps each next cell 75 units toward negative x.
        grid1.cellWidth = -75;
        grid1.cellHeight = 0;
        // With hideInactive set, buttons switched off by a flag take no cell, so the remaining
        // buttons close up.
        grid1.hideInactive = true;

        GameObject cardgroupBtn;
        for (int i = 0; i < (int)DownBtnType.Max; i++)
        {
            //生產底部按鈕
            cardgroupBtn = NGUITools.AddChild(BtnBackGround_Down, underlineButtonPrefab);
            // The enum member name is also the click method name used further down.
            cardgroupBtn.name = Enum.GetNames(typeof(DownBtnType))[i];

            BoxCollider cardgroupBtnCollider = cardgroupBtn.GetComponent<BoxCollider>();
            cardgroupBtnCollider.center = new Vector3(0,0,-20);

            UILabel cardgroupBtnLabel = cardgroupBtn.GetComponentInChildren<UILabel>();
            UISprite cardgroupBtnSprite = cardgroupBtn.GetComponentInChildren<UISprite>();

            // The Guild button is hidden entirely by the "GuildOff" flag. Below CompanyOpenLevel
            // it is greyed to RGB 100/255 and covered by a lock, but it still gets its click
            // handler, which then shows the level message.
            if ((DownBtnType)i == DownBtnType.OnGuildPage)
            {
                if (!GameApp.Instance.SelfData.Flags.Contains("GuildOff"))
                {
                    cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5060001);//"商会";
                    cardgroupBtnSprite.spriteName = "kf_n1_p070";
                    //商会
                    if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.CompanyOpenLevel)
                    {
                        cardgroupBtnSprite.color = new Color(100f / 255, 100f / 255, 100f / 255);
                        GameObject Lock_MainPage = NGUITools.AddChild(cardgroupBtn, Resources.Load("UILocal/Prefabs/Lock_MainPage") as GameObject);
                        Lock_MainPage.transform.localPosition = Vector3.zero;
                    }
                }
                else
                {
                    cardgroupBtn.SetActive(false);
                }
            }
            else if ((DownBtnType)i == DownBtnType.OnStrengthen)
            {
                if (!GameApp.Instance.SelfData.Flags.Contains("OnStrengthenOff"))
                {
                    cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5040241);//"提升";
                    cardgroupBtnSprite.spriteName = "kf_k08_p47";
                    // Creates the fold-out container that later buttons are moved into. It sits 85
                    // units above the button.
                    ShrinkBtn = NGUITools.AddChild(cardgroupBtn, Resources.Load("UILocal/Prefabs/HousingObj") as GameObject);
                    ShrinkBtn.transform.localPosition = Vector3.up * 85;

                    //Info
                    GameObject info = NGUITools.AddChild(cardgroupBtn, Resources.Load("UILocal/Prefabs/Index") as GameObject);
                }
                else
                {
                    cardgroupBtn.SetActive(false);
                }
            }
            else if ((DownBtnType)i == DownBtnType.OnNewGemPage)
            {
                if (!GameApp.Instance.SelfData.Flags.Contains("NewGemOff"))
                {
                    // Moves this button into the fold-out's content only when the container
                    // exists, so it leaves the bottom grid.
                    if (ShrinkBtn != null) cardgroupBtn.transform.parent = ShrinkBtn.GetComponent<HousingObj>().content.transform;
                    cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5040214);//"升阶";
                    cardgroupBtnSprite.spriteName = "kf_n1_p107";
                    //升阶等級不足
                    if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpen)
                    {
                        cardgroupBtnSprite.color = new Color(100f / 255, 100f / 255, 100f / 255);
                        GameObject Lock_MainPage = NGUITools.AddChild(cardgroupBtn, Resources.Load("UILocal/Prefabs/Lock_MainPage") as GameObject);
                        Lock_MainPage.transform.localPosition = Vector3.zero;
                    }
                }
                else
                {
                    cardgroupBtn.SetActive(false);
                }
            }
            else if ((DownBtnType)i == DownBtnType.OnMasteriesPage)
            {
                if (!GameApp.Instance.SelfData.Flags.Contains("OnMasteriesPageOff"))
                {
                    if (ShrinkBtn != null) cardgroupBtn.transform.parent = ShrinkBtn.GetComponent<HousingObj>().content.transform;
                    cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5066600);//"武道大会";
                    cardgroupBtnSprite.spriteName = "kf_n1_p118";
                    if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.MasteriesLevel)
                    {
                        cardgroupBtnSprite.color = new Color(100f / 255, 100f / 255, 100f / 255);
                        GameObject OnMasteriesPage = NGUITools.AddChild(cardgroupBtn, Resources.Load("UILocal/Prefabs/Lock_MainPage") as GameObject);
                        OnMasteriesPage.transform.localPosition = Vector3.zero;
                    }
                }
                else
                {
                    cardgroupBtn.SetActive(false);
                }
            }
            else if ((DownBtnType)i == DownBtnType.OnShieldPage)
            {
                if (!GameApp.Instance.SelfData.Flags.Contains("ShieldOff"))
                {
                    if (ShrinkBtn != null) cardgroupBtn.transform.parent = ShrinkBtn.GetComponent<HousingObj>().content.transform;
                    cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5063601);//"八卦";
                    cardgroupBtnSprite.spriteName = "bagua_icon";
                }
                else
                {
                    cardgroupBtn.SetActive(false);
                }
            }
            else if((DownBtnType)i == DownBtnType.OnRankingBoardHomePage)
            {
                cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5000244);
                cardgroupBtnSprite.spriteName = "kf_n1_p086";
            }
            else if((DownBtnType)i == DownBtnType.OnGachaPage)
            {
                cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5000751);
                cardgroupBtnSprite.spriteName = "cacha";
                UIBottomStater.Show(cardgroupBtn, new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.AllGacha });
            }
            else if((DownBtnType)i == DownBtnType.OnFriendsPage)
            {
                cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5000901);
                cardgroupBtnSprite.spriteName = "kf_k08_p35";
                UIBottomStater.Show(cardgroupBtn, new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.Friend });
            }
            else if((DownBtnType)i == DownBtnType.OnItemBackpackPage)
            {
                cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5040202);
                cardgroupBtnSprite.spriteName = "kf_k08_p29";
            }
            else if ((DownBtnType)i == DownBtnType.OnContingentPage)
            {
                cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5000161);
                cardgroupBtnSprite.spriteName = "kf_k08_p31_2";
                UIBottomStater.Show(cardgroupBtn, new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.Surpass });
            }

            cardgroupBtnSprite.MakePixelPerfect();
            // Wires the click, the tutorial hook and the sound. The tutorial hook is registered
            // under the "main" group with the same name.
            MainUIGeneral.AddUIButtonMessage(cardgroupBtn, gameObject, Enum.GetNames(typeof(DownBtnType))[i], UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(cardgroupBtn, "main", Enum.GetNames(typeof(DownBtnType))[i]);
            MainUIGeneral.AddUIButtonSoundPlayer(cardgroupBtn, MainUIGeneral.SoundAgree);
        }
        // The fold-out's background is sized once, after all of its children have been moved in,
        // and it starts hidden. OnStrengthen toggles it.
        if(ShrinkBtn != null)
        {
            ShrinkBtn.GetComponent<HousingObj>().UpdateBackGroud();
            ShrinkBtn.SetActive(false);
        }
        // repositionNow makes the grid lay out its children on its next update, after every child
        // exists.
        grid1.repositionNow = true;//手動物件重排
    }

    GameObject BtnBackGround_Battle;
    /// <summary>
    /// Builds the two large battle buttons at the bottom right. They step 140 units toward negative
    /// x and slide up 110 units in ButtonTween.
    /// </summary>
    void SetMainBattleBtn()
    {
        BtnBackGround_Battle = NGUITools.AddChild(contents);
        BtnBackGround_Battle.transform.localPosition = new Vector3(GetGameeScreenSize().x / 2 - 70, -(GetGameeScreenSize().y / 2) - 55, -680);
        BtnBackGround_Battle.name = "MainBattleBtn";
        UIGrid grid2 = BtnBackGround_Battle.AddComponent<UIGrid>();
        grid2.pivot = UIWidget.Pivot.TopLeft;
        grid2.cellWidth = -140;
        grid2.cellHeight = 0;
        grid2.hideInactive = true;

        GameObject cardgroupBtn;
        for (int i = 0; i < (int)BattleBtnType.Max; i++)
        {
            cardgroupBtn = NGUITools.AddChild(BtnBackGround_Battle, Resources.Load("UILocal/Prefabs/mainbattlebutton") as GameObject);
            cardgroupBtn.name = Enum.GetNames(typeof(BattleBtnType))[i];

            BoxCollider cardgroupBtnCollider = cardgroupBtn.GetComponent<BoxCollider>();
            cardgroupBtnCollider.center = new Vector3(0, 0, -20);

            UILabel cardgroupBtnLabel = cardgroupBtn.GetComponentInChildren<UILabel>();
            UISprite cardgroupBtnSprite = cardgroupBtn.GetComponentInChildren<UISprite>();
            cardgroupBtnSprite.height = 102;
            cardgroupBtnSprite.width = 145;

            //對應節點
            if ((BattleBtnType)i == BattleBtnType.OnBattleRoundPage)
            {
                cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5030001);//"战斗";
                cardgroupBtnSprite.spriteName = "kf_n1_p042";
                // A tip label is added when any activity boosts Main or Spirit levels.
                Game.Activity activity = GameApp.Instance.ActivityData.Activities.Values.FirstOrDefault(x => x.IsBonusLevelType(Game.LevelGroupType.Main) || x.IsBonusLevelType(Game.LevelGroupType.Spirit));
                if (activity != null)
                {
                    AddButtonTip(cardgroupBtn, 5066050);
                }
                // Below FightTipLevel, and only when no bubble exists yet, the battle button gets
                // a pulsing highlight and a hidden bubble is created.
                if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.FightTipLevel && dialogBox == null)
                {
                    //火花---------------
                    TopDialogSfx = NGUITools.AddChild(cardgroupBtn);
                    TopDialogSfx.transform.localPosition = new Vector3(-1, -4, 0);
                    UISprite TopDialogSfx_sp = TopDialogSfx.AddComponent<UISprite>();

                    TopDialogSfx_sp.atlas = Resources.Load("UILocal/AtlasObject/n1_Common", typeof(UIAtlas)) as UIAtlas;
                    TopDialogSfx_sp.spriteName = "kf_n1_p024";
                    TopDialogSfx_sp.color = Color.yellow;
                    TopDialogSfx_sp.depth = 14;
                    TopDialogSfx_sp.type = UIBasicSprite.Type.Sliced;
                    TopDialogSfx_sp.width = 145;
                    TopDialogSfx_sp.height = 102;

                    // The highlight pulses its alpha from 1 to 0.5 and back, each half lasting 0.5
                    // s.
                    TweenAlpha TweenAlpha_ta = TopDialogSfx.AddComponent<TweenAlpha>();

                    TweenAlpha_ta.style = UITweener.Style.PingPong;
                    TweenAlpha_ta.from = 1;
                    TweenAlpha_ta.to = 0.5f;
                    TweenAlpha_ta.duration = 0.5f;
                    //------------------------
                    //泡泡框------------------
                    dialogBox = NGUITools.AddChild(PagePanel.gameObject, Resources.Load("UILocal/Prefabs/UIDialogBox") as GameObject).GetComponent<UIDialogBox>();

                    dialogBox.gameObject.transform.localPosition = Vector3.zero;
                    dialogBox.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                    dialogBox.Info.text = CommonData.Instance.TranslatedString(5066100);
                    dialogBox.gameObject.SetActive(false);
                    //------------------------
                    //UILabel 非Sfx物件--------
                    TopUiLabel = NGUITools.AddChild(cardgroupBtn);
                    //-------------------------
                }
            }
            else if ((BattleBtnType)i == BattleBtnType.OnFightingPage)
            {
                cardgroupBtnLabel.text = CommonData.Instance.TranslatedString(5030000);//"竞技场";
                cardgroupBtnSprite.spriteName = "kf_n1_p041";
                //等級不足
                if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.PVPOpenLevel)
                {
                    // Below PVPOpenLevel the arena button is greyed and locked, with the lock 16
                    // units lower. The click still reaches OnFightingPage, which shows the level
                    // message.
                    cardgroupBtnSprite.color = new Color(100f / 255, 100f / 255, 100f / 255);
                    GameObject Lock_MainPage = NGUITools.AddChild(cardgroupBtn, Resources.Load("UILocal/Prefabs/Lock_MainPage") as GameObject);
                    Lock_MainPage.transform.localPosition = new Vector3(0, -16, 0);
                }
            }

            MainUIGeneral.AddUIButtonMessage(cardgroupBtn, gameObject, Enum.GetNames(typeof(BattleBtnType))[i], UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(cardgroupBtn, "main", Enum.GetNames(typeof(BattleBtnType))[i]);
            MainUIGeneral.AddUIButtonSoundPlayer(cardgroupBtn, MainUIGeneral.SoundAgree);
        }
        grid2.repositionNow = true;//手動物件重排
    }

    GameObject BtnBackGround_TopRight;
    /// <summary>
    /// Holds the system button and the notice button. They are placed from the right at 50-unit
    /// steps and slide down 80 units in ButtonTween.
    /// </summary>
    void SetMainBtn_TopRight()
    {
        BtnBackGround_TopRight = NGUITools.AddChild(contents);
        BtnBackGround_TopRight.transform.localPosition = new Vector3(GetGameeScreenSize().x / 2 - 47, (GetGameeScreenSize().y / 2) + 40, -680);
        BtnBackGround_TopRight.name = "MainPageBtn_TopRight";
        UIGrid grid = BtnBackGround_TopRight.AddComponent<UIGrid>();
        grid.pivot = UIWidget.Pivot.TopLeft;
        grid.cellWidth = -50;
        grid.cellHeight = 0;
        grid.hideInactive = true;

        // The name passed here is both the object name and the click method, so OnSystemPageNew
        // handles it.
        SetMainBtn_TopLeft(BtnBackGround_TopRight, TopRightBtnType.OnSystemPageNew.ToString(), "kf_button_p029_normal");
        SetupPublicNotice(BtnBackGround_TopRight);
        grid.repositionNow = true;//手動物件重排
    }

    public GameObject BtnBackGround_Left;
    /// <summary>
    /// Builds the left column as a vertical grid, three cells per line and 75 units apart. It
    /// starts 130 units past the left edge and slides to 50 units inside it.
    /// </summary>
    void SetMainBtn_Left()
    {
        BtnBackGround_Left = NGUITools.AddChild(contents);
        BtnBackGround_Left.transform.localPosition = new Vector3(-(GetGameeScreenSize().x / 2) - 130, GetGameeScreenSize().y / 2 - 165, -680);
        BtnBackGround_Left.name = "MainPageBtn_Left";
        UIGrid grid = BtnBackGround_Left.AddComponent<UIGrid>();
        // Order matters: the shop, quest, daily quest, VIP shop, time shop and rare shop buttons
        // are added in that sequence and take grid cells in that order.
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.pivot = UIWidget.Pivot.TopLeft;
        grid.maxPerLine = 3;
        grid.cellWidth = 75;
        grid.cellHeight = 75;
        grid.hideInactive = true;

        GameObject button;
        for (int i = 0; i < (int)LeftBtnType.Max; i++)
        {
            button = NGUITools.AddChild(BtnBackGround_Left, underlineButtonPrefab);
            button.name = Enum.GetNames(typeof(LeftBtnType))[i];

            BoxCollider buttonCollider = button.GetComponent<BoxCollider>();
            buttonCollider.center = new Vector3(0, 0, -20);

            UILabel buttonLabel = button.GetComponentInChildren<UILabel>();
            UISprite buttonSprite = button.GetComponentInChildren<UISprite>();

            if ((LeftBtnType)i == LeftBtnType.OnPeddlerPage)
            {
                buttonLabel.text = CommonData.Instance.TranslatedString(5000601);//"商店";
                buttonSprite.spriteName = "kf_k08_p42";
                //小販開啟等級
                if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ShopOpenLevel)
                {
                    buttonSprite.color = new Color(100f / 255, 100f / 255, 100f / 255);
                    GameObject Lock_MainPage = NGUITools.AddChild(button, Resources.Load("UILocal/Prefabs/Lock_MainPage") as GameObject);
                    Lock_MainPage.transform.localPosition = Vector3.zero;
                }
            }

            buttonSprite.MakePixelPerfect();
            MainUIGeneral.AddUIButtonMessage(button, gameObject, Enum.GetNames(typeof(LeftBtnType))[i], UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(button, "main", Enum.GetNames(typeof(LeftBtnType))[i]);
            MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        }

        // The quest buttons are added directly to the container, so the grid lays them out with
        // the enum-built buttons.
        SetupQusetButton(BtnBackGround_Left);
        SetupDailyQusetButton(BtnBackGround_Left);

        //VIP商店
        if (!GameApp.Instance.SelfData.Flags.Contains("SetupVIPShopOff")  && GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.VipShop)
        {
           SetupVIPShop(BtnBackGround_Left);
        }

        ///限時商店
        if (GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.TimeShop && !GameApp.Instance.SelfData.Flags.Contains("MainPageTimeShopOff"))
        {
            SetupTimeShop(BtnBackGround_Left);
        }

        //稀有商店
        if (GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.RareShop && !GameApp.Instance.SelfData.Flags.Contains("MainPageRareShopOff"))
        {
            // The rare-shop button can arrive later, in CheckRareShop_callback, which runs its own
            // grid layout.
            sendMsg_CheckRareShop(BtnBackGround_Left);
        }
        grid.repositionNow = true;//手動物件重排
    }

    GameObject BtnBackGround_Right;
    /// <summary>
    /// Builds the right column of reward and mail buttons, stacked 75 units apart and anchored top
    /// right. It starts 60 units past the right edge and slides 50 units inside it.
    /// </summary>
    void SetMainBtn_Right()
    {
        BtnBackGround_Right = NGUITools.AddChild(contents);
        BtnBackGround_Right.transform.localPosition = new Vector3(GetGameeScreenSize().x / 2 + 60, GetGameeScreenSize().y / 2 - 165, -680);
        BtnBackGround_Right.name = "MainPageBtn_Right";
        UIGrid grid = BtnBackGround_Right.AddComponent<UIGrid>();
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.pivot = UIWidget.Pivot.TopRight;
        grid.cellWidth = 0;
        grid.cellHeight = 75;
        grid.hideInactive = true;
        GameObject button;
        for (int i = 0; i < (int)RightBtnType.Max; i++)
        {
            button = NGUITools.AddChild(BtnBackGround_Right, underlineButtonPrefab);
            button.name = Enum.GetNames(typeof(RightBtnType))[i];

            BoxCollider buttonCollider = button.GetComponent<BoxCollider>();
            buttonCollider.center = new Vector3(0, 0, -20);

            UILabel buttonLabel = button.GetComponentInChildren<UILabel>();
            UISprite buttonSprite = button.GetComponentInChildren<UISprite>();

            if ((RightBtnType)i == RightBtnType.OnDailyRewardPage)
            {
                buttonLabel.text = CommonData.Instance.TranslatedString(5062026);//"每日奖励";
                buttonSprite.spriteName = "kf_n1_p116";
                UIBottomStater.Show(button, new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.DailyReward });
            }
            else if ((RightBtnType)i == RightBtnType.OnRewardComplexPage)
            {
                buttonLabel.text = CommonData.Instance.TranslatedString(5062000);//"在线奖励";
                buttonSprite.spriteName = "kf_k08_p28";
                // One badge counts four reward types together, so it shows when any of them is
                // pending.
                UIBottomStater.Show(button, new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.StartReward, StaterManager.Type.LevelReward, StaterManager.Type.OnlineTimesReward ,StaterManager.Type.ShareToFBReward});
            }
            else if ((RightBtnType)i == RightBtnType.OnMailViewerPage)
            {
                buttonLabel.text = CommonData.Instance.TranslatedString(5000007);//"邮箱";
                buttonSprite.spriteName = "kf_k08_p36";
                UIBottomStater.Show(button, new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.Mail });
            }

            buttonSprite.MakePixelPerfect();
            MainUIGeneral.AddUIButtonMessage(button, gameObject, Enum.GetNames(typeof(RightBtnType))[i], UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(button, "main", Enum.GetNames(typeof(RightBtnType))[i]);
            MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        }
        //每日紅包
        if (CommonData.Instance.GameSettings.NewMilkType == 1)
        {
            // With NewMilkType equal to 1, the daily slot is the milk button; any other value
            // builds the Gleg button.
            GetMilk(BtnBackGround_Right);
        }
        else
        {
            SetupPrepaidGLegButton(BtnBackGround_Right);
        }
        grid.repositionNow = true;//手動物件重排
    }

    /// <summary>
    /// Each hub click handler checks and then sets SelfData.IsClickBtn first, so a second tap is
    /// ignored until other code clears the flag; nothing in this file clears it.
    /// Main.Instance.BtnTopFrameClickCD is called right after.
    /// </summary>
    void OnGuildPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterGuildPage);
            if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.CompanyOpenLevel)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = string.Format(MainUIGeneral.FormatString(5060024), CommonData.Instance.GameSettings.CompanyOpenLevel);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, null);
            }
            else
            {
                // Leaving a guild can lock the feature until LockerGuildActivityTime. While it is
                // locked, a box shows the remaining time and refreshes it every second.
                if (ServerTime.Now.DateTime < GameApp.Instance.SelfData.SelfGuildMember.LockerGuildActivityTime)
                {
                    UIMessageBox warningBox = UIMessageBox.Show(
                        PagePanel,
                        MainUIGeneral.FormatString(5002111),
                        CommonData.Instance.TranslatedString(5090016).Replace("<$t>", CalculateGuildPunishTime()),
                        MainUIGeneral.FormatString(5000014),
                        OnGuildPunishTimeMsgBtnClick);
                    // The coroutine handle is kept so the box's OK button can stop the countdown.
                    GuildPunishCor = StartCoroutine(GuildPunishTimeCountDown(warningBox));
                }
                else
                {
                    // CheckOnBtnClick runs before the page change, so the paging fields are reset
                    // and the tutorial moves on.
                    CheckOnBtnClick();
                    manager.PopPagesTo(0);
                    UIPageManager.UIPage page = manager.PushPage("GuildPage");
                }
            }
        }
    }

    void OnStrengthen()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            CourseManager.Instance.NextStepForSendMessage();
            // Toggles the fold-out holding the NewGem, Masteries and Shield buttons; it does not
            // open a page.
            if (!ShrinkBtn.activeSelf)
            {
                ShrinkBtn.SetActive(true);
            }
            else
            {
                ShrinkBtn.SetActive(false);
            }
        }
    }

    void OnRankingBoardHomePage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterRankingBoardHomePage);
            RankingBoardHomePage.PageType = RankingBoardHomePage.FromType.Home;
            CheckOnBtnClick();
            manager.PopPagesTo(0);
            UIPageManager.UIPage page = manager.PushPage("RankingBoardHomePage");
        }
    }

    void OnShieldPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            CheckOnBtnClick();
            manager.PopPagesTo(0);
            UIPageManager.UIPage page = manager.PushPage("ShieldPage");
        }
    }

    /// <summary>
    /// Below MasteriesLevel this shows a message with the required level and does not navigate.
    /// </summary>
    void OnMasteriesPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.MasteriesLevel)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = string.Format(MainUIGeneral.FormatString(5066645), CommonData.Instance.GameSettings.MasteriesLevel);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, null);
            }
            else
            {
                CheckOnBtnClick();
                manager.PopPagesTo(0);
                UIPageManager.UIPage page = manager.PushPage("MasteriesPage");
            }             
        }
    }

    void OnGachaPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterGachaPage);
            CheckOnBtnClick();
            manager.PopPagesTo(0);
            UIPageManager.UIPage page = manager.PushPage("GachaPage");
        }
    }

    void OnFriendsPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterFriendsPage);
            CheckOnBtnClick();
            manager.PopPagesTo(0);
            UIPageManager.UIPage page = manager.PushPage("FriendsPage");
        }
    }

    void OnItemBackpackPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterItemPage);
            CheckOnBtnClick();
            manager.PopPagesTo(0);
            UIPageManager.UIPage page = manager.PushPage("ItemBackpackPage");
        }
    }

    void OnNewGemPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpen)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = string.Format(MainUIGeneral.FormatString(5000291), CommonData.Instance.GameSettings.GemOpen);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, null);
            }
            else{
                CheckOnBtnClick();
                manager.PopPagesTo(0);
                UIPageManager.UIPage page = manager.PushPage("NewGemPage");
            }                
        }
    }

    void OnContingentPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterContingentPage);
            // The current level is cleared before opening the team page.
            Main.Instance.CurrentLevel = null;
            CheckOnBtnClick();
            manager.PopPagesTo(0);
            UIPageManager.UIPage page = manager.PushPage("ContingentPage");
        }
    }

    /// <summary>
    /// Chooses which level group BattleRoundPage opens on. Outside the tutorial this depends on
    /// whether the last group is open at the player's level.
    /// </summary>
    void OnBattleRoundPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterBattleRoundPage);
            CheckOnBtnClick();
            if (string.Empty == CourseManager.Step)
            {
                string preFix = string.Format("{0}_", PlayerData.Instance.AccountID);
                manager.PopPagesTo(0);

                object[] obj = null;
                // getData(0, 0, false) returns the level groups. The last element is read as a
                // Game.LevelGroup.
                obj = Main.Instance.gameObject.GetComponent<BattlePageDataProvider>().getData(0, 0, false);
                // If the last group is open at the player's level, the page starts on that index
                // and the saved page, mode and camp are reset to 0. For five groups that gives
                // index 4.
                if ((obj[obj.Length - 1] as Game.LevelGroup).Info.m_GroupOpenLevel <= GameApp.Instance.SelfData.Level)
                {
                    BattleRoundPage.BattleLevelID = obj.Length - 1;
                    PlayerPrefs.SetInt(preFix + "BattleRoundPage_page", 0);
                    PlayerPrefs.SetInt(preFix + "BattleRoundPage_modeIndex", 0);
                    PlayerPrefs.SetInt(preFix + "BattleRoundPage_Camp", 0);
                    BattleRoundPage roundpage = manager.PushPage("BattleRoundPage").GetComponent<BattleRoundPage>();
                }
                else
                {
                    // Otherwise the page opens on the second-to-last index, for example 3 of 5,
                    // and the saved settings are kept. This path needs at least two groups.
                    BattleRoundPage.BattleLevelID = obj.Length - 2;
                    UIPageManager.UIPage page = manager.PushPage("BattleRoundPage");
                }
            }
            else
            {
                // During the tutorial the page opens with whatever BattleLevelID already holds.
                manager.PopPagesTo(0);
                UIPageManager.UIPage page = manager.PushPage("BattleRoundPage");
            }
        }
    }

    /// <summary>
    /// Below PVPOpenLevel a message shows the level and no page is pushed; otherwise the arena page
    /// is opened.
    /// </summary>
    void OnFightingPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterFightingPage);
            //等級不足
            if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.PVPOpenLevel)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = string.Format(MainUIGeneral.FormatString(5000277), CommonData.Instance.GameSettings.PVPOpenLevel);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, null);
            }
            else
            {
                CheckOnBtnClick();
                manager.PopPagesTo(0);
                UIPageManager.UIPage page = manager.PushPage("FightingPage");
            }
        }
    }

    void OnSystemPageNew()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterSystemPage);
            CheckOnBtnClick();
            manager.PopPagesTo(0);
            UIPageManager.UIPage page = manager.PushPage("SystemPageNew");
        }
    }

    /// <summary>
    /// Below ShopOpenLevel the shop shows the level message instead of opening.
    /// </summary>
    void OnPeddlerPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterPeddlerPage);
            //小販未開放訊息
            if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ShopOpenLevel)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = string.Format(MainUIGeneral.FormatString(5002303), CommonData.Instance.GameSettings.ShopOpenLevel);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, null);
            }
            else
            {
                CheckOnBtnClick();
                manager.PopPagesTo(0);
                UIPageManager.UIPage page = manager.PushPage("PeddlerPage");
            }
        }
    }

    void OnDailyRewardPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterDailyRewardPage);
            CheckOnBtnClick();
            manager.PopPagesTo(0);
            UIPageManager.UIPage page = manager.PushPage("DailyRewardPage");
        }
    }

    void OnRewardComplexPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterLevelRewardPage);
            CheckOnBtnClick();
            manager.PopPagesTo(0);
            UIPageManager.UIPage page = manager.PushPage("RewardComplexPage");
        }
    }

    void OnMailViewerPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnTopFrameClickCD();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterMailLetterContent);
            CheckOnBtnClick();
            manager.PopPagesTo(0);
            UIPageManager.UIPage page = manager.PushPage("MailViewerPage");
        }
    }

    #region 加滑鼠經過的提示

    /// <summary>
    /// Adds a yellow outlined label tilted 30 degrees at (-20, 20) on the button. ResizeFreely lets
    /// the label fit any string length. A null button does nothing.
    /// </summary>
    public void AddButtonTip(GameObject btn, int stringId)
    {
        if (null != btn)
        {
            GameObject tmp = NGUITools.AddChild(btn);
            UILabel lable = tmp.AddComponent<UILabel>();
            lable.fontSize = 25;
            lable.transform.localPosition = new Vector3(-20, 20, 0);
            lable.transform.localRotation = Quaternion.Euler(0, 0, 30);
            lable.depth = 17;
            lable.font = Resources.Load("Font/NormalFont", typeof(UIFont)) as UIFont;
            lable.color = Color.yellow;
            lable.effectStyle = UILabel.Effect.Outline8;
            lable.effectColor = new Color(32f / 255, 33f / 255, 26f / 255, 1);
            lable.effectDistance = new Vector2(2, 2);
            lable.overflowMethod = UILabel.Overflow.ResizeFreely;

            lable.text = CommonData.Instance.TranslatedString(stringId);
        }
    }

    #endregion

    /// <summary>
    /// Resets Main's paging fields so pages opened from the hub start at their first page, then
    /// advances the tutorial through NextStepForSendMessage.
    /// </summary>
    void CheckOnBtnClick()
    {
        Main.Instance.GeneralPages = 0;
        Main.Instance.CardBag_EquipmentPages = 0;
        Main.Instance.CardBag_OtherPages = 0;
        Main.Instance.RankUpToFeedCard = null;

        CourseManager.Instance.NextStepForSendMessage();
    }

    #region 花公會宣告懲罰
    /// <summary>
    /// Formats the remaining lock time as HH:MM:SS with zero padding. 1 h 5 m 30 s left gives
    /// "01:05:30". Any time already passed gives "00:00:00".
    /// </summary>
    string CalculateGuildPunishTime()
    {
        TimeSpan sp = GameApp.Instance.SelfData.SelfGuildMember.LockerGuildActivityTime - ServerTime.Now.DateTime;
        string timeString = string.Empty;

        if (sp.Hours > 0)
        {
            timeString += sp.Hours > 9 ? sp.Hours.ToString() + ":" : "0" + sp.Hours.ToString() + ":";
        }
        else
        {
            timeString += "00:";
        }
        if (sp.Minutes > 0)
        {
            timeString += sp.Minutes > 9 ? sp.Minutes.ToString() + ":" : "0" + sp.Minutes.ToString() + ":";
        }
        else
        {
            timeString += "00:";
        }
        if (sp.Seconds > 0)
        {
            timeString += sp.Seconds > 9 ? sp.Seconds.ToString() : "0" + sp.Seconds.ToString();
        }
        else
        {
            timeString += "00";
        }

        // The overrides above only pad values above zero, so a negative span is replaced here by
        // all zeros.
        if (sp.TotalSeconds <= 0)
        {
            timeString = "00:00:00";
        }

        return timeString;
    }
    Coroutine GuildPunishCor = null;
    /// <summary>
    /// The text is rebuilt every second from the same translation by replacing the &lt;$t&gt;
    /// marker. This runs until OnGuildPunishTimeMsgBtnClick stops it.
    /// </summary>
    IEnumerator GuildPunishTimeCountDown(UIMessageBox msgBox)
    {
        while (true)
        {
            msgBox.infomationLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5090016).Replace("<$t>", CalculateGuildPunishTime());
            yield return new WaitForSeconds(1f);
        }
    }
    /// <summary>
    /// Stops the countdown stored by OnGuildPage when the box's button is pressed.
    /// </summary>
    void OnGuildPunishTimeMsgBtnClick()
    {
        StopCoroutine(GuildPunishCor);
    }
    #endregion

    #region 按鈕程序部分
    /// <summary>
    /// Builds a general top title over contents, named "Ani_Top".
    /// </summary>
    private void SetupAniTop()
    {
        UIGeneralTopTitle top = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000431), null, null, null, null, null, true);
        top.gameObject.name = "Ani_Top";
    }

    #region SetupMain
    /// <summary>
    /// Both invokes fire 0.2 s later: BeginFinish slides in the name bar, and ButtonTween moves the
    /// containers and builds the top-grid buttons.
    /// </summary>
    private void SetupMain()
    {
        CheckQuestID();
        Invoke("BeginFinish", 0.2f);
        Invoke("ButtonTween", 0.2f); // 每個主介面按鈕移動
    }

    /// <summary>
    /// Splits Main.QuestChangeID on commas and adds every token after the first to QuestID.
    /// "x,101,102" adds 101 and 102. A token that does not parse adds 0, because TryParse sets its
    /// out value to 0 on failure.
    /// </summary>
    private void CheckQuestID()
    {
        char[] delimiterChars = { ',' };
        string text = Main.QuestChangeID;

        System.Console.WriteLine("Original text: '{0}'", text);

        string[] words = text.Split(delimiterChars);

        for (int i = 1; i < words.Length; i++)
        {
            int questId = 0;
            Int32.TryParse(words[i], out questId);
            QuestID.Add(questId);
        }
    }

    /// <summary>
    /// Runs 0.2 s after SetupMain, so the name bar slides in with the buttons.
    /// </summary>
    private void BeginFinish()
    {
        ShowNameLv();
    }

    /// <summary>
    /// The clips are added only when contents has no Animation yet. A rebuilt contents is a new
    /// object, so it gets them again.
    /// </summary>
    private void SetupAnimations()
    {
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(MainPageContentsAni[0], "enter");
            contents.animation.AddClip(MainPageContentsAni[1], "leave");
        }
    }

    /// <summary>
    /// Plays a clip and, if a callback name is given, invokes that method 0.25 s later, the same
    /// delay the click handlers use.
    /// </summary>
    private void PlayAnimation(string clipName, string callback)
    {
        contents.animation.Play(clipName);

        if (callback != null)
            Invoke(callback, 0.25f);
    }
    #endregion

    #region SetupMainPageTopLeftButton
    /// <summary>
    /// Despite the name, this builds a top-right item. It sits at scale 0.8 with its own depth-20
    /// panel, and name is both the object name and the click method name.
    /// </summary>
    void SetMainBtn_TopLeft(GameObject parent, string name, string spritename)
    {
        MainPageItem obj = MainPageItem.Show(parent, name, Vector3.zero, spritename, 0);

        // Registering with the ScrollPanel lets the scroll grid treat this item as one of its
        // children.
        GridObj.GetComponent<ScrollPanel>().ScrollObjChild.Add(obj.gameObject);

        obj.gameObject.transform.localScale = Vector3.one * 0.8f;
        MainUIGeneral.AddUIButtonSoundPlayer(obj.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(obj.gameObject, gameObject, name, UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(obj.gameObject, "mainpage", name);
        UIPanel panel = obj.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;
    }

    /// <summary>
    /// Creates one top-grid button named by the enum value in three digits, for example "004" for
    /// OpeningCarnival. Clicks go to the method named after the member. The GameObject is returned
    /// so callers can attach badges or effects.
    /// </summary>
    GameObject SetupMainPageTopBtn(SetBtnType btntype, string spritename, int lableid, string coursename)
    {
        MainPageItem obj = MainPageItem.Show(TopBtnGridObj,
            ((int)btntype).ToString("000"), new Vector3(0, 0, 0), spritename, lableid);

        GridObj.GetComponent<ScrollPanel>().ScrollObjChild.Add(obj.gameObject);

        obj.gameObject.transform.localScale = Vector3.one * 0.8f;
        MainUIGeneral.AddUIButtonSoundPlayer(obj.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(obj.gameObject, gameObject, btntype.ToString(), UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(obj.gameObject, "mainpage", coursename);
        UIPanel panel = obj.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;
        // Callers such as ButtonTween pass this straight into UIBottomStater.Show or
        // NGUITools.AddChild.
        return obj.gameObject;
    }

    //豪華瓶禮活動館
    void ComplexActivity(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterComplexActivityPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        // Same pattern as the other top buttons: record, advance the tutorial, and leave after
        // 0.25 s.
        Invoke("OnLeaveComplexActivity", 0.25f);
    }
    /// <summary>
    /// Destroys contents, hides the name bar, and replaces the hub with ComplexActivityPage.
    /// </summary>
    private void OnLeaveComplexActivity()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("ComplexActivityPage");
    }

    void GrowthFund(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterGrowthFundPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnLeaveGrowthFund", 0.25f);
    }
    private void OnLeaveGrowthFund()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("GrowthFundPage");
    }

    /// <summary>
    /// Opens the first-purchase overlay: models off, top bar pushed, the hub popped, and the prefab
    /// added under the top frame's panel at z = -500 so it draws in front.
    /// </summary>
    void StoredValue()
    {
        SetModelEnable(false);
        Main.Instance.topFrame.PushTopObj();
        // Slides the top bar to x = w/2 - 905 and y = h/2 + 115. On a 1280 x 640 screen that is
        // (-265, 435). Several overlays below use the same target.
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0, 0, Main.Instance.topFrame.topObj.transform.localPosition.z) + new Vector3((Main.Instance.GetGameeScreenSize().x / 2) - 888.0f - 17.0f, (Main.Instance.GetGameeScreenSize().y / 2) + 115, 0));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, (Main.Instance.GetGameeScreenSize().y / 2) + 120, 0));
        manager.PopPage();
        // The overlay is parented to the top frame rather than to this page, so it stays after the
        // hub is popped.
        GameObject FirstBuyGold = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/FirstBuyGold") as GameObject);
        FirstBuyGold.transform.localPosition = new Vector3(0, 0, -500);
    }

    void OpeningCarnival(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterOpeningCarnivalPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnLeaveOpeningCarnival", 0.25f);
    }
    private void OnLeaveOpeningCarnival()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("OpeningCarnivalPage");
    }

    void GeneralGacha(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnGeneralGachaFund", 0.25f);
    }
    /// <summary>
    /// The gacha engine is set on the top frame before the page is pushed, so GachaProcessPage
    /// finds it when it starts.
    /// </summary>
    private void OnGeneralGachaFund()
    {
        FakeHiding();
        HideNameLv();
        Main.Instance.topFrame.PushTopObj();
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0, 0, Main.Instance.topFrame.topObj.transform.localPosition.z) + new Vector3((Main.Instance.GetGameeScreenSize().x / 2) - 888.0f - 17.0f, (Main.Instance.GetGameeScreenSize().y / 2) + 115, 0));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, (Main.Instance.GetGameeScreenSize().y / 2) + 120, 0));
        manager.PopPage();
        Main.Instance.topFrame.Engine = new GachaProcessPage.GeneralEngine();
        manager.PushPage("GachaProcessPage");
    }

    /// <summary>
    /// Guarded by IsClickBtn like the hub buttons, but it uses Main.Instance.BtnClickCDBySec for
    /// the cooldown.
    /// </summary>
    void RedEnvelopes(GameObject src)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnClickCDBySec();
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
            Invoke("OnRedEnvelopesFund", 0.25f);
        }
    }
    /// <summary>
    /// The hub is popped first, then the red envelope prefab grows from scale 0.01 to 1 over 0.2 s
    /// under the top frame.
    /// </summary>
    void OnRedEnvelopesFund()
    {
        manager.PopPage();
        Main.Instance.topFrame.PushTopObj();
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0, 0, Main.Instance.topFrame.topObj.transform.localPosition.z) + new Vector3((Main.Instance.GetGameeScreenSize().x / 2) - 888.0f - 17.0f, (Main.Instance.GetGameeScreenSize().y / 2) + 115, 0));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, (Main.Instance.GetGameeScreenSize().y / 2) + 120, 0));
        GameObject RedEnvelopes = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/DailyRedEnvelopes") as GameObject);
        RedEnvelopes.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(RedEnvelopes, 0.2f, Vector3.one);
    }

    void EventGiftList(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnEventGiftListFund", 0.25f);
    }
    /// <summary>
    /// Opens the full event gift list. CheckEventGift instead opens the page on a single event
    /// through SetEventGift.
    /// </summary>
    void OnEventGiftListFund()
    {
        manager.PopPage();
        Main.Instance.topFrame.PushTopObj();
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0, 0, Main.Instance.topFrame.topObj.transform.localPosition.z) +
            new Vector3((Main.Instance.GetGameeScreenSize().x / 2) - 888.0f - 17.0f, (Main.Instance.GetGameeScreenSize().y / 2) + 115, 0));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, (Main.Instance.GetGameeScreenSize().y / 2) + 120, 0));
        EventGiftListPage page = manager.PushPage("EventGiftListPage").GetComponent<EventGiftListPage>();
        page.SetEventList();
    }

    //unity廣告
    void UnityAds()
    {
        // Shows Unity Ads placement 1 directly, without leaving the hub.
        UnityAdsManager.Show(1);
    }
    #endregion

    #region DailyPower
    /// <summary>
    /// 顯示在線獎勵文字按鈕
    /// </summary>
    /// <param name="parent"></param>
    void TimeStartRewards(GameObject parent)
    {
        // Picks the online reward to show. The last reward in Progress is chosen first, and the
        // last Complete one overrides it. With states [Complete, Progress, Locked] the first is
        // shown. With no match the ID stays 0 and no button is made.
        int timeRewardId = 0;

        List<Quest.QuestEntry> allOnlineRewards = CommonData.Instance.QuestTable.allOnlineRewards;
        for (int i = 0; i < allOnlineRewards.Count; i++)
        {
            if (CommonData.Instance.QuestTable[allOnlineRewards[i].id].status == Quest.Status.Progress)
            {
                timeRewardId = allOnlineRewards[i].id;
            }
        }

        for (int i = 0; i < allOnlineRewards.Count; i++)
        {
            if (CommonData.Instance.QuestTable[allOnlineRewards[i].id].status == Quest.Status.Complete)
            {
                timeRewardId = allOnlineRewards[i].id;
            }
        }

        if (timeRewardId == 0)
        {
            return;
        }

        // "005" matches SetBtnType.TimeStartRewards. The button goes into the top grid whatever
        // parent is passed in.
        TimeStartReward obj = TimeStartReward.Show(TopBtnGridObj,
            Vector3.zero, 5.ToString("000"));

        GridObj.GetComponent<ScrollPanel>().ScrollObjChild.Add(obj.gameObject);

        // The registration line above already used obj.gameObject, so this check only guards the
        // styling.
        if (obj.gameObject != null)
        {
            obj.gameObject.transform.localScale = Vector3.one * 0.8f;
            MainUIGeneral.AddUIButtonSoundPlayer(obj.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddUIButtonMessage(obj.gameObject, gameObject, "OnTimeRewardClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddCourseButton(obj.gameObject, "mainpage", "TimeRewardButton");
            MainUIGeneral.AddDoubleClickPreventer(obj.gameObject);
            UIPanel panel = obj.gameObject.AddComponent<UIPanel>();
            panel.depth = 20;
        }
    }
    void OnTimeRewardClick(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterQuestPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("RewardComplexPage", 0.25f);
    }
    /// <summary>
    /// Opens RewardComplexPage on the Online tab. The global:: prefix reaches the page type,
    /// because this method has the same name.
    /// </summary>
    public void RewardComplexPage()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        RewardComplexPage rcp = manager.PushPage("RewardComplexPage").GetComponent<RewardComplexPage>();
        rcp.PageID = (int)global::RewardComplexPage.NowPage.Online;
    }
    /// <summary>
    /// Chooses today's start reward. The first one in Progress is taken, then the last Complete one
    /// overrides it. No match means no button.
    /// </summary>
    void DailyStartRewards(GameObject parent)
    {
        int startRewardId = 0;

        //找今日獎勵ID
        List<Quest.QuestEntry> availableStartRewards = CommonData.Instance.QuestTable.availableStartRewards;
        // The break keeps the earliest Progress entry; the online version keeps the latest.
        for (int i = 0; i < availableStartRewards.Count; i++)
        {
            if (CommonData.Instance.QuestTable[availableStartRewards[i].id].status == Quest.Status.Progress)
            {
                startRewardId = availableStartRewards[i].id;
                break;
            }
        }

        for (int i = 0; i < availableStartRewards.Count; i++)
        {
            if (CommonData.Instance.QuestTable[availableStartRewards[i].id].status == Quest.Status.Complete)
            {
                startRewardId = availableStartRewards[i].id;
            }
        }

        if (startRewardId == 0)
        {
            return;
        }

        DailyRewardTime obj = DailyRewardTime.Show(TopBtnGridObj,
            Vector3.zero, 6.ToString("000"));

        GridObj.GetComponent<ScrollPanel>().ScrollObjChild.Add(obj.gameObject);

        if (obj.gameObject != null)
        {
            obj.gameObject.transform.localScale = Vector3.one * 0.8f;
            MainUIGeneral.AddUIButtonSoundPlayer(obj.gameObject, MainUIGeneral.SoundAgree);
            // Rewards without a card open the daily list. Rewards with a card store their ID in
            // everydayId and open the EveryDayReward overlay first.
            if (CommonData.Instance.QuestTable[startRewardId].rewardCardId1 == 0)
            {
                MainUIGeneral.AddUIButtonMessage(obj.gameObject, gameObject, "OnDailyRewardClick", UIButtonMessage.Trigger.OnClick);
            }
            else
            {
                everydayId = startRewardId;
                MainUIGeneral.AddUIButtonMessage(obj.gameObject, gameObject, "OnDailyRewardClick_model", UIButtonMessage.Trigger.OnClick);
            }
            MainUIGeneral.AddCourseButton(obj.gameObject, "mainpage", "DailyRewardButton");
            MainUIGeneral.AddDoubleClickPreventer(obj.gameObject);
            UIPanel panel = obj.gameObject.AddComponent<UIPanel>();
            panel.depth = 20;
        }
    }
    void OnDailyRewardClick(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterDailyRewardPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        // The hub is popped at once, and the daily list is pushed 0.25 s later by
        // RewardDailyxPage.
        manager.PopPage();
        Invoke("RewardDailyxPage", 0.25f);
    }
    void OnDailyRewardClick_model(GameObject src)
    {
        Main.Instance.topFrame.PushTopObj();
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0, 0, Main.Instance.topFrame.topObj.transform.localPosition.z) + new Vector3((Main.Instance.GetGameeScreenSize().x / 2) - 888.0f - 17.0f, (Main.Instance.GetGameeScreenSize().y / 2) + 115, 0));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, (Main.Instance.GetGameeScreenSize().y / 2) + 120, 0));
        manager.PopPage();
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        GameObject obj = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/EveryDayReward") as GameObject);
        // When the overlay closes it calls RewardDailyxPage, so the daily list follows the card
        // preview.
        obj.GetComponent<EveryDayReward>().OnPageLeave = RewardDailyxPage;
        obj.GetComponent<EveryDayReward>().Show(everydayId);
        obj.transform.localPosition = new Vector3(0, 0, -500);
    }

    //每日獎勵列表
    public void RewardDailyxPage()
    {
        // Pushes RewardComplexPage on the DailyReward tab. It does not pop the hub, so callers pop
        // it first.
        RewardComplexPage rcp = manager.PushPage("RewardComplexPage").GetComponent<RewardComplexPage>();
        rcp.PageID = (int)global::RewardComplexPage.NowPage.DailyReward;
    }
    #endregion

    #region //大富翁
    //大富翁開啟點開鈕
    void Roulette(GameObject src)
    {
        // Advances the tutorial; OnRouletteFund runs 0.25 s later.
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnRouletteFund", 0.25f);
    }
    /// <summary>
    /// The hub is popped, the top bar is slid to the shared overlay position, and RoulettePage is
    /// pushed.
    /// </summary>
    void OnRouletteFund()
    {
        manager.PopPage();
        Main.Instance.topFrame.PushTopObj();
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0, 0, Main.Instance.topFrame.topObj.transform.localPosition.z) + new Vector3((Main.Instance.GetGameeScreenSize().x / 2) - 888.0f - 17.0f, (Main.Instance.GetGameeScreenSize().y / 2) + 115, 0));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, (Main.Instance.GetGameeScreenSize().y / 2) + 120, 0));
        UIPageManager.UIPage page = manager.PushPage("RoulettePage");
    }
    #endregion

    #region //跨服排位
    /// <summary>
    /// Uses CDaemon.DelayCall instead of Invoke for the 0.25 s delay, after the same IsClickBtn and
    /// per-second cooldown gate as RedEnvelopes.
    /// </summary>
    void CrossPvp(GameObject src)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnClickCDBySec();
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
            CDaemon.DelayCall(0.25f, delegate
            {
                OnCrossPvpPage();
                }
            );
        }
    }
    void OnCrossPvpPage()
    {
        FakeHiding();
        manager.PopPage();
        manager.PushPage("CrossPvpPage");
        // Cross-server PvP renders with infomodelcamera, so the cameras switch as they do for the
        // battle page.
        topframe.infomodelcamera.enabled = true;
        topframe.modelCamera.enabled = false;
    }
    #endregion

    /// <summary>
    /// Builds the prepaid gift button in the top grid; the parent argument is not used for
    /// placement.
    /// </summary>
    void SetupPrepaidGiftButton(GameObject parent)
    {
        PrepaidGiftButton button = PrepaidGiftButton.Show(TopBtnGridObj,
            Vector3.zero, "");

        GridObj.GetComponent<ScrollPanel>().ScrollObjChild.Add(button.gameObject);

        button.gameObject.transform.localScale = Vector3.one * 0.8f;
        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(button.gameObject, "mainpage", "PrepaidGiftButton");
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
        UIPanel panel = button.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;
    }

    /// <summary>
    /// Builds the friends icon near the right edge. Its scale is left at zero, so it stays
    /// invisible until something scales it up.
    /// </summary>
    void SetupFriendsButton(GameObject parent)
    {
        GameObject button = NGUITools.AddChild(parent, Resources.Load("UILocal/SFX/FriendsIcon") as GameObject);
        button.transform.localPosition = new Vector3(GetGameeScreenSize().x / 2 - 56, (GetGameeScreenSize().y / 2) - 305, -680);

        if (button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000901);//"亲友";
        }
        
        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "OnFriendsIconClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(button.gameObject, "mainpage", "FriendsIcon");
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
        UIPanel panel = button.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;
        button.gameObject.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Replaces any previous server-time label. The new one sits 163 units (75 + 85 + 3) above the
    /// chat button, so btnChat must exist first.
    /// </summary>
    void setServerTimeLabel( GameObject parent )
    {
        if( null != showServerTime )
        {
            Destroy(showServerTime);
            showServerTime = null;
        }

        showServerTime = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/ServerTime_mainpage") as GameObject);
        showServerTime.transform.localPosition = new Vector3(btnChat.gameObject.transform.localPosition.x,
            btnChat.gameObject.transform.localPosition.y + 75 + 85 + 3, -680);
        showServerTime.name = "ServerTime";
        showServerTimeLabel = showServerTime.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
    }
    public GameObject btnChat;
    public UILabel lbChatShow;
    public UISprite spChatBack;
    public GameObject showServerTime;
    public UILabel showServerTimeLabel;

    /// <summary>
    /// Changes the chat sync only while the SyncOnlineTimes daemon has not been destroyed, so calls
    /// during shutdown do nothing. The rate defaults to slow.
    /// </summary>
    private void setSyncChat(bool sync , SyncOnlineTimes.SyncRate rate = SyncOnlineTimes.SyncRate.slow)
    {
        if (false == CDaemon<SyncOnlineTimes>.destroyed)
        {
            CDaemon<SyncOnlineTimes>.Instance.SyncChatRate = rate;
            CDaemon<SyncOnlineTimes>.Instance.syncChat = sync;
        }
    }

    /// <summary>
    /// Rebuilds the chat button near the bottom-left corner, removing any earlier one first.
    /// </summary>
    void SetupChatButton(GameObject parent)
    {

        if (null != btnChat)
        {
            Destroy(btnChat);
            btnChat = null;
        }

        btnChat = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/Chat_window_small") as GameObject);
        btnChat.transform.localPosition = new Vector3( -(GetGameeScreenSize().x / 2) + 40 
            , -(GetGameeScreenSize().y / 2) + 50, -680);
        btnChat.name = "ChatButton";

        /// 若設置關閉開關
        bool bShowTopChatOff = TELRIRELFightingState.IsNewOneByOneRule = 
            PlayerData.Instance.Flags.Contains("ShowTopChatOff");

        /// 關閉聊天說明文字
        Transform chatLabel = btnChat.transform.FindChild("Label");
        // With the ShowTopChatOff flag, the chat text and its background are hidden, leaving only
        // the button. lbChatShow is still set, so showTopChat keeps writing to it.
        if (null != chatLabel)
        {
            lbChatShow = chatLabel.gameObject.GetComponent<UILabel>();
            chatLabel.gameObject.SetActive(!bShowTopChatOff);
        }

        /// 關閉聊天說明文字背景
        Transform background = btnChat.transform.FindChild("back");
        if (null != background)
        {
            spChatBack = background.gameObject.GetComponent<UISprite>();
            background.gameObject.SetActive(!bShowTopChatOff);
        }

        MainUIGeneral.AddUIButtonSoundPlayer(btnChat.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(btnChat.gameObject, gameObject, "OnChatClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(btnChat.gameObject, "mainpage", "ChatButton");
        MainUIGeneral.AddDoubleClickPreventer(btnChat.gameObject);
        // Reuses a UIPanel already in the prefab before adding one, so there is only one panel at
        // depth 20.
        UIPanel panel = btnChat.gameObject.GetComponent<UIPanel>();
        if (null == panel)
        {
            panel = btnChat.gameObject.AddComponent<UIPanel>();
        }
        panel.depth = 20;

        // Pops the button in from scale 0 to 1 over 0.2 s.
        btnChat.gameObject.transform.localScale = Vector3.zero;
        TweenScale.Begin(btnChat.gameObject, 0.2f,Vector3.one*1f);

        showTopChat(PlayerData.Instance.TopChatString);
        //伺服器時間顯示
        if( !GameApp.Instance.SelfData.Flags.Contains("MainPageServerTimeOff")) setServerTimeLabel(parent);
    }
    /// <summary>
    /// Pushes ChatPage on top without popping the hub, then records the visit.
    /// </summary>
    void OnChatClick(GameObject src)
    {
        manager.PushPage("ChatPage");
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ChatPage, UIButtonRecordTable.buttonName.enterChatPage);
    }

    /// <summary>
    /// Does nothing until SetupChatButton has found the label.
    /// </summary>
    private void showTopChat(string sChat)
    {
        if (null != lbChatShow)
        {
            lbChatShow.text = sChat;
        }
    }

    /// <summary>
    /// Builds the Gleg button in the right column with a Gleg badge. It looks up its texture and
    /// child object a few frames later.
    /// </summary>
    void SetupPrepaidGLegButton(GameObject parent)
    {
        PrepaidGLegButton button = PrepaidGLegButton.Show(parent,
            Vector3.zero, "");

        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "OnPrepaidGlegClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(button.gameObject, "mainpage", "PrepaidGLegButton");
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
        UIPanel panel = button.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;

        UIBottomStater.Show(button.gameObject, new Vector3(25, 25, -5), new StaterManager.Type[] { StaterManager.Type.Gleg });

        // The texture is looked up one frame later, after _giftSFX is in place.
        CDaemon.CallAfterOneFrame(delegate
        {
            GlegBtn = button._giftSFX.GetComponentInChildren<UITexture>();
        });
        // LoadGLeg waits 5 frames for the "GLeg(Clone)" child. Until then GlegObj is null, so
        // GlegChange and the claim path in OnPrepaidGlegClick skip their GlegObj blocks.
        CDaemon.CallAfterFrames(5, delegate
        {
            LoadGLeg(button.gameObject);
        });
    }

    void OnPrepaidGiftClick(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnLeaveCompleted_PrepaidGift", 0.25f);
    }

    void OnFriendsIconClick(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnLeaveCompleted_Friends", 0.25f);
    }

    /// <summary>
    /// The prepaid gift button leads to StoreGiftPage through the usual destroy, pop and push
    /// steps.
    /// </summary>
    public void OnLeaveCompleted_PrepaidGift()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("StoreGiftPage");
    }

    public void OnLeaveCompleted_Friends()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("FriendsPage");
    }

    #region IAP商品銷售
    //活动部分(點活動Btn)
    public void SetupIAPGiftBag(GameObject parent)
    {
        // The object is named "IAPGiftBagBtn" rather than a three-digit number, and its clicks go
        // to OnIAPGiftBagClick.
        MainPageItem obj = MainPageItem.Show(TopBtnGridObj,
            "IAPGiftBagBtn", Vector3.zero, "kf_k08_p49_y", 5012041);

        GridObj.GetComponent<ScrollPanel>().ScrollObjChild.Add(obj.gameObject);

        obj.gameObject.transform.localScale = Vector3.one * 0.8f;
        MainUIGeneral.AddUIButtonSoundPlayer(obj.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(obj.gameObject, gameObject, "OnIAPGiftBagClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(obj.gameObject, "mainpage", "IAPGiftBag");
        MainUIGeneral.AddDoubleClickPreventer(obj.gameObject);
        UIPanel panel = obj.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;

        UIBottomStater.Show(obj.gameObject, new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.IAPGiftBag });
    }
    /// <summary>
    /// Records the visit, advances the tutorial, and opens IAPGiftBagPage after 0.25 s.
    /// </summary>
    void OnIAPGiftBagClick(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterIAPGiftBag);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnLeaveIAPGiftBag", 0.25f);
    }
    //活動部分(新跳出視窗)
    public void OnLeaveIAPGiftBag()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("IAPGiftBagPage");
    }
    #endregion

    //每日紅包大亨瓶
    public void GetMilk(GameObject parent)
    {
        // The milk item sits at its container's origin and is laid out by the right column's grid.
        MilkItem obj = MilkItem.Show(parent,
            "MilkItem", Vector3.zero, "kf_n1_p004", 5040001, false);
        obj.gameObject.transform.localPosition = Vector3.zero;

        MainUIGeneral.AddUIButtonSoundPlayer(obj.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(obj.gameObject, gameObject, "OnGetMilk", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(obj.gameObject, "mainpage", "Milk");
        MainUIGeneral.AddDoubleClickPreventer(obj.gameObject);
        UIPanel panel = obj.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;
    }

    /// <summary>
    /// Guarded by IsClickBtn with the per-second cooldown. The popup follows 0.25 s later.
    /// </summary>
    void OnGetMilk(GameObject src)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            ///CD測試
            Main.Instance.BtnClickCDBySec();
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
            Invoke("OnGetMilkFund", 0.25f);
        }
    }

    /// <summary>
    /// Grows the milk prefab from scale 0.01 to 1 under the top frame, without leaving the hub.
    /// </summary>
    public void OnGetMilkFund()
    {
        GameObject Glegbanner = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/MilkObj") as GameObject);
        Glegbanner.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(Glegbanner, 0.2f, Vector3.one);
    }

    /// <summary>
    /// Lights the unlock button's effect when any system unlocked at the player's level has not
    /// been claimed, and returns at the first one. Each unlocked and claimed entry met before that
    /// sets it off. If nothing is unlocked, the effect is left as it was.
    /// </summary>
    public void refreshLevelOpenBtn_sfx()
    {
        List<int> temp_allKey = new List<int>(CommonData.Instance.SystemUnlockTable.Data.Keys);
        for (int i = 0; i < temp_allKey.Count; i++)
        {
            if(CommonData.Instance.SystemUnlockTable.Data[temp_allKey[i]].m_OpenLevel <= GameApp.Instance.SelfData.Level)
            {
                // Claims are stored as attributes keyed by ID * 100 + 1, so system 12 reads 1201.
                // A value of 0 means it has not been claimed.
                int attrIndex = CommonData.Instance.SystemUnlockTable.Data[temp_allKey[i]].m_ID*100+1;
                if(GameApp.Instance.SelfData.GetAttrValue(PlayerData.PlayerAttr.Kind.systemUnlock,attrIndex) == 0)
                {
                    levelBtn.GetComponent<OpenLevelBtn>().sfx.SetActive(true);
                    return;
                }
                else
                {
                    levelBtn.GetComponent<OpenLevelBtn>().sfx.SetActive(false);
                }
            }
        }
    }

    int LevelOpenId = 0;
    GameObject levelBtn = null;
    /// <summary>
    /// Shows the next system unlock: the first OpenData entry above the player's level. With levels
    /// [10, 20, 30] and player level 15, entry 1 is shown with isGetData false. At level 35 nothing
    /// is above, so entry 0 is shown with isGetData true.
    /// </summary>
    public void OnLevelOpenBtn(GameObject parent)
    {
        int obj_key = 0;
        bool isGetData = true;
        for (int i = 0; i < CommonData.Instance.OpenlevelTable.OpenData.Count; i++)
        {
            if (GameApp.Instance.SelfData.Level < CommonData.Instance.OpenlevelTable.Data[CommonData.Instance.OpenlevelTable.OpenData[i]].Level)
            {
                obj_key = i;
                isGetData = false;
                break;
            }
        }
       
        // When no entry is above the player's level, obj_key stays 0.
        LevelOpenId = CommonData.Instance.OpenlevelTable.OpenData[obj_key];
        levelBtn = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/OpenLevelBtn") as GameObject);
        levelBtn.transform.localPosition = new Vector3(GetGameeScreenSize().x / 2 + 80, -(GetGameeScreenSize().y / 2) + 140, -680);
        levelBtn.GetComponent<OpenLevelBtn>().Show(LevelOpenId, isGetData);
        MainUIGeneral.AddUIButtonSoundPlayer(levelBtn, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(levelBtn, "mainpage", "OnLevelOpenBtn");
        // The prefab's own click handlers are cleared, so OnLevelOpen is the only one.
        UIButton _btn = levelBtn.GetComponent<UIButton>();
        _btn.onClick.Clear();
        EventDelegate.Add(_btn.onClick, OnLevelOpen);

        UIBottomStater.Show(levelBtn, new Vector3(75, 25, -5), new StaterManager.Type[] { StaterManager.Type.SystemUnlockReward });
        refreshLevelOpenBtn_sfx();
    }
    /// <summary>
    /// Opens a draggable box with one SystemUnlockItem for each unlock table key, in key order, and
    /// then enables the grid so it lays them out.
    /// </summary>
    private void OnLevelOpen()
    {
        UIDragMsgBox page = UIDragMsgBox.Show(contents, CommonData.Instance.TranslatedString(5066250));
        MainUIGeneral.AddUIButtonSoundPlayer(page.CloseBtn.gameObject, MainUIGeneral.SoundCancel);
        List<int> temp_allKey = new List<int>(CommonData.Instance.SystemUnlockTable.Data.Keys);
        for (int i = 0; i < temp_allKey.Count; i++)
        {
            GameObject itemPage = NGUITools.AddChild(page.uiGrid.gameObject, Resources.Load("UILocal/Prefabs/SystemUnlockItem") as GameObject);
            SystemUnlockItem item = itemPage.GetComponent<SystemUnlockItem>();
            item.Init(page, temp_allKey[i]);
        }
        
        page.uiGrid.enabled = true;

        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterSystemUnlockBox);
    }


    /// <summary>
    /// Mode 0 of PrepaidQuestButton is the main quest entry. The daily one uses mode 1.
    /// </summary>
    void SetupQusetButton(GameObject parent)
    {
        PrepaidQuestButton button = PrepaidQuestButton.Show(parent,
            Vector3.zero, 0, "");

        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "OnQusetClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(button.gameObject, "mainpage", "PrepaidQusetButton");
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
        UIBottomStater.Show(button.gameObject, new Vector3(25, 25, -5), new StaterManager.Type[] { StaterManager.Type.Quest });
        UIPanel panel = button.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;
    }
    void OnQusetClick(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterQuestPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnLeaveCompleted_Quest", 0.25f);
    }

    /// <summary>
    /// Replaces the hub with QuestPage after destroying contents.
    /// </summary>
    public void OnLeaveCompleted_Quest()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("QuestPage");
    }

    void SetupDailyQusetButton(GameObject parent)
    {
        // The daily quest button is always built. Below DailyMissionLevel it is locked and its
        // click shows the level message instead of opening the page.
        PrepaidQuestButton button = PrepaidQuestButton.Show(parent,Vector3.zero, 1, "");

        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        //每日任務等級開放
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.DailyMissionLevel)
        {
            lockobj_DailyQuset = NGUITools.AddChild(button.gameObject, Resources.Load("UILocal/Prefabs/Lock_MainPage") as GameObject);
            lockobj_DailyQuset.transform.localPosition = Vector3.zero;
            MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "ShowDailyQusetLockMsg", UIButtonMessage.Trigger.OnClick);
        }
        else
        {
            MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "OnDailyQusetClick", UIButtonMessage.Trigger.OnClick);
        }
        MainUIGeneral.AddCourseButton(button.gameObject, "mainpage", "PrepaidDailyQusetButton");
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);

        UIBottomStater.Show(button.gameObject, new Vector3(25, 25, -5), new StaterManager.Type[] { StaterManager.Type.DailyQuest });
        UIPanel panel = button.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;

        // When DailyMissionTip is 1 and any of today's quests is not Complete, a tip bubble is
        // attached. The loop stops at the first unfinished quest.
        if (GameSettings.Instance.DailyMissionTip == 1)
        {
            List<Quest.QuestEntry> TodayQuest = CommonData.Instance.QuestTable.availableQuests;
            bool IncompleteMission = false;
            foreach (Quest.QuestEntry item in TodayQuest)
            {
                if (CommonData.Instance.QuestTable[item.id].status != Quest.Status.Complete)
                {
                    IncompleteMission = true;
                    break;
                }
            }

            if (IncompleteMission)
            {
                mainTip = NGUITools.AddChild(button.gameObject, Resources.Load("UILocal/Prefabs/MainTip") as GameObject);
                mainTip.transform.localPosition = new Vector3(30, -67, 0);
                // The bubble is flipped 180 degrees around y and z, and its label is flipped the
                // same way, so the text is drawn the right way round.
                mainTip.transform.localRotation = Quaternion.Euler(0, -180, -180);
                mainTip.transform.localScale = new Vector3(0.5f,0.5f, 1);
                mainTip.GetComponent<UISprite>().height = 152;
                WidgetsCollector widgetsCollector = mainTip.GetComponent<WidgetsCollector>();

                UILabel widget = (widgetsCollector.collects[0] as GameObject).GetComponent<UILabel>();
                widget.text = CommonData.Instance.TranslatedString(5130101);
                widget.gameObject.transform.localRotation = Quaternion.Euler(0, -180, -180);
                // Five frames later the tip is moved to the "PCName" layer, the same layer the top
                // grid uses.
                CDaemon.CallAfterFrames(5, delegate
                {
                    mainTip.layer = LayerMask.NameToLayer("PCName");
                });
            }
        }
    }
    /// <summary>
    /// Shows the level required for daily quests on the top frame's panel.
    /// </summary>
    void ShowDailyQusetLockMsg()
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = CommonData.Instance.TranslatedString(5000031);
        info.infomation = string.Format(MainUIGeneral.FormatString(5040129), CommonData.Instance.GameSettings.DailyMissionLevel);
        info.okString = CommonData.Instance.TranslatedString(5000014);
        UIMessageBox.Show(info, topframe.PagePanel, null);
    }

    /// <summary>
    /// Reuses PrepaidQuestButton mode 0 for a ranking-board entry with a RankBoard badge.
    /// </summary>
    void SetupRankingBoardButton(GameObject parent)
    {
        PrepaidQuestButton button = PrepaidQuestButton.Show(parent, Vector3.zero, 0, "");

        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "OnRankingBoardClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(button.gameObject, "mainpage", "PrepaidRankingBoardButton");
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
        UIBottomStater.Show(button.gameObject, new Vector3(25, 25, -5), new StaterManager.Type[] { StaterManager.Type.RankBoard });
        UIPanel panel = button.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;
    }
    void OnRankingBoardClick(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnGoToRankingBoard", 0.25f);
    }

    /// <summary>
    /// Sets the ranking page's source to Home before pushing it. This path does not hide the name
    /// bar.
    /// </summary>
    public void OnGoToRankingBoard()
    {
        FakeHiding();
        manager.PopPage();
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterRankingBoardHomePage);
        RankingBoardHomePage.PageType = RankingBoardHomePage.FromType.Home;
        manager.PushPage("RankingBoardHomePage");
    }

    /// <summary>
    /// Records the visit and opens DailyQuestPage after 0.25 s.
    /// </summary>
    void OnDailyQusetClick(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterQuestDailyPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnLeaveDaily_Quest", 0.25f);
    }

    public void OnLeaveDaily_Quest()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("DailyQuestPage");
    }

    /// <summary>
    /// The notice button sits in the top-right row next to the system button.
    /// </summary>
    private void SetupPublicNotice(GameObject parent)
    {
        PrepaidNoticeButton button = PrepaidNoticeButton.Show(parent, Vector3.zero, 0, "");

        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "OnPublicNotice", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(button.gameObject, "mainpage", "PublicNoticeButton");
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
        UIPanel panel = button.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;
    }
    void OnPublicNotice(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterChatPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnLeavePublicNotice", 0.25f);
    }

    /// <summary>
    /// Sets ServerEnterPage.RecommendModel to 1 before the announcement page is pushed.
    /// </summary>
    public void OnLeavePublicNotice()
    {
        ServerEnterPage.RecommendModel = 1;
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("OnlineAnnouncement");
    }

    /// <summary>
    /// VIP shop entry; it has no tutorial hook, unlike most buttons.
    /// </summary>
    void SetupVIPShop(GameObject parent)
    {
        PrepaidVIPShopButton button = PrepaidVIPShopButton.Show(parent, Vector3.zero, 0, "");

        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "OnVIPShop", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
        UIPanel panel = button.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;
    }
    void OnVIPShop(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterVIPShopPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnLeaveVIPShop", 0.25f);
    }

    public void OnLeaveVIPShop()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("VIPShopPage");
    }

    /// <summary>
    /// Called from the rare-shop paths once the shop is known to be open.
    /// </summary>
    void SetupRareShop(GameObject parent)
    {
        PrepaidRareShopButton button = PrepaidRareShopButton.Show(parent, Vector3.zero, 0, "");

        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "OnRareShop", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
        UIPanel panel = button.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;
    }
    void OnRareShop(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterRareShopPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnLeaveRareShop", 0.25f);
    }

    public void OnLeaveRareShop()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("RareShopPage");
    }

    /// <summary>
    /// When the time shop is closed the button is built inactive, so the grid's hideInactive gives
    /// it no cell.
    /// </summary>
    void SetupTimeShop(GameObject parent)
    {
        PrepaidTimeShopButton button = PrepaidTimeShopButton.Show(parent, Vector3.zero, 0, "");

        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonMessage(button.gameObject, gameObject, "OnTimeShop", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
        UIPanel panel = button.gameObject.AddComponent<UIPanel>();
        panel.depth = 20;

        if (!PlayerData.Instance.timeShop.isOpen)
        {
            button.gameObject.SetActive(false);
        }
    }
    void OnTimeShop(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterTimeShopPage);
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        Invoke("OnLeaveTimeShop", 0.25f);
    }

    public void OnLeaveTimeShop()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("TimeShopPage");
    }

    GameObject lockobj_DailyQuset;
    GameObject mainTip;
    /// <summary>
    /// With no current Gleg window, the message depends on the server time of day compared with the
    /// end times of entries 2, 1 and 0, checked from the latest. With a window open and the button
    /// loaded, the slot for GlegID 1, 2 or 3 is claimed when its count is 0.
    /// </summary>
    void OnPrepaidGlegClick(GameObject src)
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterGLeg);
        if (CommonData.Instance.GlegTable.GetCurrentGleg() == null)
        {
            if (ServerTime.Now.TimeOfDay > CommonData.Instance.GlegTable[CommonData.Instance.GlegTable.list[2].id].endTime)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5040017);
                info.infomation = MainUIGeneral.FormatString(5040019);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, contents.GetComponent<UIPanel>(), null);
            }
            else if (ServerTime.Now.TimeOfDay > CommonData.Instance.GlegTable[CommonData.Instance.GlegTable.list[1].id].endTime)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5040017);
                info.infomation = MainUIGeneral.FormatString(5040021);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, contents.GetComponent<UIPanel>(), null);
            }
            else if (ServerTime.Now.TimeOfDay > CommonData.Instance.GlegTable[CommonData.Instance.GlegTable.list[0].id].endTime)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5040017);
                info.infomation = MainUIGeneral.FormatString(5040020);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, contents.GetComponent<UIPanel>(), null);
            }
            else
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5040017);
                info.infomation = MainUIGeneral.FormatString(5040019);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, contents.GetComponent<UIPanel>(), null);
            }
        }
        else if(GlegObj != null)
        {
            // GlegID picks table entry GlegID - 1, both for the count check and for the amount
            // shown.
            if(GameApp.Instance.SelfData.GlegID == 1)
            {
                if (PlayerData.Instance.dailyGlegCount[CommonData.Instance.GlegTable.list[0].id] == 0)
                {
                    // The request sends the current window's ID. On success the amount from the
                    // entry is shown, the top frame refreshes, and a sound plays; on failure an
                    // error box is shown.
                    MessageHandler.GetGleg(CommonData.Instance.GlegTable.GetCurrentGleg().id, (ok, msg) =>
                    {
                        if (ok)
                        {
                            UIMessageBoxInfo Catinfo = new UIMessageBoxInfo();
                            Catinfo.title = CommonData.Instance.TranslatedString(5040014);
                            Catinfo.infomation = MainUIGeneral.FormatString(5040020);
                            Catinfo.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.ShowGLeg(Catinfo, CommonData.Instance.GlegTable.list[0].amount, panel.gameObject.GetComponent<UIPanel>(), (System.Action)null);
                            topframe.Refresh();
                            GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
                        }
                        else
                        {
                            UIMessageBoxInfo info = new UIMessageBoxInfo();
                            info.title = CommonData.Instance.TranslatedString(5000031);
                            info.infomation = CommonData.Instance.TranslatedString(5040010);
                            info.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.Show(info, panel.gameObject.GetComponent<UIPanel>(), null);
                        }
                    });
                }
                else
                {
                    UIMessageBoxInfo info = new UIMessageBoxInfo();
                    info.title = CommonData.Instance.TranslatedString(5040017);
                    info.infomation = MainUIGeneral.FormatString(5040020);
                    info.okString = CommonData.Instance.TranslatedString(5000014);
                    UIMessageBox.Show(info, panel.gameObject.GetComponent<UIPanel>(), null);
                }
            }
            else if(GameApp.Instance.SelfData.GlegID == 2)
            {
                if (PlayerData.Instance.dailyGlegCount[CommonData.Instance.GlegTable.list[1].id] == 0)
                {
                    MessageHandler.GetGleg(CommonData.Instance.GlegTable.GetCurrentGleg().id, (ok, msg) =>
                    {
                        if (ok)
                        {
                            UIMessageBoxInfo Ratinfo = new UIMessageBoxInfo();
                            Ratinfo.title = CommonData.Instance.TranslatedString(5040015);
                            Ratinfo.infomation = MainUIGeneral.FormatString(5040021);
                            Ratinfo.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.ShowGLeg(Ratinfo, CommonData.Instance.GlegTable.list[1].amount, panel.gameObject.GetComponent<UIPanel>(), (System.Action)null);
                            topframe.Refresh();
                            GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
                        }
                        else
                        {
                            UIMessageBoxInfo info = new UIMessageBoxInfo();
                            info.title = CommonData.Instance.TranslatedString(5000031);
                            info.infomation = CommonData.Instance.TranslatedString(5040010);
                            info.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.Show(info, panel.gameObject.GetComponent<UIPanel>(), null);
                        }
                    });
                }
                else
                {
                    UIMessageBoxInfo info = new UIMessageBoxInfo();
                    info.title = CommonData.Instance.TranslatedString(5040017);
                    info.infomation = MainUIGeneral.FormatString(5040021);
                    info.okString = CommonData.Instance.TranslatedString(5000014);
                    UIMessageBox.Show(info, panel.gameObject.GetComponent<UIPanel>(), null);
                }
            }
            else if(GameApp.Instance.SelfData.GlegID == 3)
            {
                if (PlayerData.Instance.dailyGlegCount[CommonData.Instance.GlegTable.list[2].id] == 0)
                {
                    MessageHandler.GetGleg(CommonData.Instance.GlegTable.GetCurrentGleg().id, (ok, msg) =>
                    {
                        if (ok)
                        {
                            UIMessageBoxInfo Atinfo = new UIMessageBoxInfo();
                            Atinfo.title = CommonData.Instance.TranslatedString(5040016);
                            Atinfo.infomation = MainUIGeneral.FormatString(5040019);
                            Atinfo.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.ShowGLeg(Atinfo, CommonData.Instance.GlegTable.list[2].amount, panel.gameObject.GetComponent<UIPanel>(), (System.Action)null);
                            topframe.Refresh();
                            GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
                        }
                        else
                        {
                            UIMessageBoxInfo info = new UIMessageBoxInfo();
                            info.title = CommonData.Instance.TranslatedString(5000031);
                            info.infomation = CommonData.Instance.TranslatedString(5040010);
                            info.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.Show(info, panel.gameObject.GetComponent<UIPanel>(), null);
                        }
                    });
                }
                else
                {
                    UIMessageBoxInfo info = new UIMessageBoxInfo();
                    info.title = CommonData.Instance.TranslatedString(5040017);
                    info.infomation = MainUIGeneral.FormatString(5040019);
                    info.okString = CommonData.Instance.TranslatedString(5000014);
                    UIMessageBox.Show(info, panel.gameObject.GetComponent<UIPanel>(), null);
                }
            }
        }
    }

    /// <summary>
    /// Opens GlegPage after destroying contents and popping the hub.
    /// </summary>
    public void OnLeaveCompleted_PrepaidGleg()
    {
        FakeHiding();
        HideNameLv();
        manager.PopPage();
        manager.PushPage("GlegPage");
    }

    /// <summary>
    /// Shows or hides the hub models. Disabling first tells up to three models to end their attack
    /// animation. Enabling fades them in and resets PauseController.timeScale to 1.
    /// </summary>
    public void SetModelEnable(bool b)
    {
        // SendMessage with DontRequireReceiver does not raise an error when no script on the
        // animation handles OnEventAttackEnd.
        if (!b && modelload != null && modelload.modelList.Count > 0)
        {
            for (int i = 0; i < ((3 < modelload.modelList.Count) ? 3 : modelload.modelList.Count); i++)
            {
                if ((modelload.modelList[i] != null) && (modelload.modelList[i].GetComponentInChildren<CharAnimation>() != null))
                {
                    modelload.modelList[i].GetComponentInChildren<CharAnimation>().SendMessage("OnEventAttackEnd", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        // Unity's bool conversion is false for a null or destroyed ModelLoad, so nothing below
        // runs without one.
        if (!modelload)
            return;
        if (modelload.AllModel)
            modelload.AllModel.SetActive(b);

        if (modelload.Combat != null) modelload.Combat.SetActive(b);

        if (modelload.panel != null) modelload.panel.SetActive(b);

        if (b)
        {
            modelload.ModelFadeIn();
            PauseController.timeScale = 1f;
        }
    }

    /// <summary>
    /// Destroys only contents; panel and the top frame stay. SetupUIWidgets sees contents as null
    /// on the next Show and rebuilds it.
    /// </summary>
    void FakeHiding()
    {
        Destroy(contents);
    }

    /// <summary>
    /// Stops chat syncing, hides the models, and drops the contents reference. It does not destroy
    /// contents.
    /// </summary>
    void CleanPart()
    {
        setSyncChat(false);
        SetModelEnable(false);
        contents = null;
    }

    /// <summary>
    /// Clears panel as well, so the next Show creates a new root panel.
    /// </summary>
    void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    void Awake()
    {
    }

    /// <summary>
    /// Fills openWith from the free-shop table, mapping each row's ID to its Probabilit value.
    /// </summary>
    void Map()
    {
        List<int> temp_lt_freeShop = CommonData.Instance.FreeShopTable.FreeShopData;
        for (int i = 0; i < temp_lt_freeShop.Count; i++)
        {
            openWith.Add(CommonData.Instance.FreeShopTable.GetFreeShopData(temp_lt_freeShop[i]).ID, CommonData.Instance.FreeShopTable.GetFreeShopData(temp_lt_freeShop[i]).Probabilit);
        }
    }

    /// <summary>
    /// Lays out the top grid again and slides its outer object to x = -w/2 + 235, which is -405 on
    /// a 1280-wide screen.
    /// </summary>
    void GridTopObj()
    {
        if (TopBtnGridObj != null)
        {
            TopBtnGridObj.GetComponent<UIGrid>().repositionNow = true;//手動物件重排
        }
        TweenPosition.Begin(GridObj, 0.2f, new Vector3(-(Main.Instance.GetGameeScreenSize().x / 2) + 235, Main.Instance.GetGameeScreenSize().y / 2 - 90, -680));
    }

    /// <summary>
    /// Runs 0.2 s after SetupMain. It slides every button container onto the screen, adds the
    /// conditional top-grid buttons and the chat button, and one frame later shows any queued
    /// popups.
    /// </summary>
    void ButtonTween()
    {
        // Each container moves in 0.3 s from its off-screen start. The bottom row rises from 55
        // units below the edge to 45 units above it.
        TweenPosition.Begin(BtnBackGround_Down, 0.3f, new Vector3(-(GetGameeScreenSize().x / 2) + 50,-(GetGameeScreenSize().y / 2) + 45, -680));
        TweenPosition.Begin(BtnBackGround_Battle, 0.3f, new Vector3(GetGameeScreenSize().x / 2 - 70, -(GetGameeScreenSize().y / 2) + 55, -680));
        TweenPosition.Begin(BtnBackGround_TopRight, 0.3f, new Vector3(GetGameeScreenSize().x / 2 - 50, (GetGameeScreenSize().y / 2) - 40, -680));
        TweenPosition.Begin(BtnBackGround_Left, 0.3f, new Vector3(-(GetGameeScreenSize().x / 2) + 50, GetGameeScreenSize().y / 2 - 165, -680));
        TweenPosition.Begin(BtnBackGround_Right, 0.3f, new Vector3(GetGameeScreenSize().x / 2 - 50, GetGameeScreenSize().y / 2 - 165, -680));

        // The prepaid gift button exists only while a prepaid event is available.
        if (GameApp.Instance.ActivityData.GetAvailablePrepaidEvent() != null)
        {
            SetupPrepaidGiftButton(contents);
        }

        //活動Btn
        if (!GameApp.Instance.SelfData.Flags.Contains("MainPageActivityOff"))
        {
            // checkActivityCount counts the available activities of a type. The button appears
            // when at least one is available.
            int activityCount = 0;
            activityCount = checkActivityCount(activityCount, ActivityType.ActivityQuest);
            if (activityCount > 0)
            {
                UIBottomStater.Show(SetupMainPageTopBtn(SetBtnType.ComplexActivity, "kf_k08_p43", 5070050, "Null"),
                new Vector3(20, 25, 0), new StaterManager.Type[] { StaterManager.Type.ComplexActivity });
            }
        }
        //滿月節Btn
        if (!GameApp.Instance.SelfData.Flags.Contains("MainPageOpeningOff"))
        {
            int openingCarnivalCount = 0;
            openingCarnivalCount = checkActivityCount(openingCarnivalCount, ActivityType.NewServerGift);
            if (openingCarnivalCount > 0)
            {
                UIBottomStater.Show(SetupMainPageTopBtn(SetBtnType.OpeningCarnival, "kf_k08_p49_g", 5063141, "OnOpeningCarnival")
                    , new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.OpeningCarnival });
            }
        }

        //GL 有在線禮物
        if (!GameApp.Instance.SelfData.Flags.Contains("TimeStartRewardOff"))
        {
            // TimeStartRewards and DailyStartRewards may add nothing when no reward qualifies.
            TimeStartRewards(contents);
        }

        //GL 有每日禮物
        if (!GameApp.Instance.SelfData.Flags.Contains("DailyStartRewardOff"))
        {
            DailyStartRewards(contents);
        }

        //GL 滿抽成長活動開啟點開鈕
        if (!GameApp.Instance.SelfData.Flags.Contains("GrowthFundOff") )
        {
            int GrowthFundCount = 0;
            GrowthFundCount = checkActivityCount(GrowthFundCount, ActivityType.GrowthFund);
            if (GrowthFundCount > 0)
            {
                UIBottomStater.Show(SetupMainPageTopBtn(SetBtnType.GrowthFund, "kf_n1_p103", 5012020, "GrowthFund"),
                new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.GrowthFund });
            }
        }

        //IAP商品銷售
        if (!GameApp.Instance.SelfData.Flags.Contains("IAPGiftBagOff") )
        {
            int IAPGiftBagCount = 0;
            IAPGiftBagCount = checkActivityCount(IAPGiftBagCount, ActivityType.IAPGiftBag);
            if (IAPGiftBagCount > 0)
            {
                SetupIAPGiftBag(contents);
            }
        }

        // Adds the next-unlock button unless the "OnLevelOpenBtnOff" flag is set. It slides in at
        // the end of this method.
        if (!GameApp.Instance.SelfData.Flags.Contains("OnLevelOpenBtnOff"))
        {
            OnLevelOpenBtn(contents);
        }

        //金幣儲值Btn
        if (!GameApp.Instance.SelfData.Flags.Contains("FirstBuyGoldOff") &&
            GameApp.Instance.SelfData.accumulatedGold < GameApp.Instance.SelfData.DBGameSettings.Get<int>("FirstBuyGoldCount", 0) &&
            !GameApp.Instance.SelfData.Flags.Contains("FirstBuyGoldOff"))
        {
            // The first-purchase button appears only while accumulatedGold is below
            // FirstBuyGoldCount. With that setting's default of 0, no non-negative total passes. A
            // star particle is attached as a child.
            GameObject STAR = NGUITools.AddChild(SetupMainPageTopBtn(SetBtnType.StoredValue, "kf_k08_p28", 5066213, "TimeRewardButton"),
    Resources.Load("SFX/ParticleSystem_STAR01") as GameObject);
        }

        //紅包開啟Btn
        if (CommonData.Instance.GameSettings.RedBoxOpen == 1)
        {
            //紅包初始化
            if (GameApp.Instance.SelfData.setRedPackets.GetTypeCount() < CommonData.Instance.GameSettings.RedBox01)
            {
                // The red envelope button shows while fewer than RedBox01 packets have been set,
                // or when the deadline stored under RedBox01 * 10 is DateTimeOffset.MaxValue. With
                // RedBox01 = 3 that is key 30.
                UIBottomStater.Show(SetupMainPageTopBtn(SetBtnType.RedEnvelopes, "kf_n1_p111", 5120600, "RedEnvelopes")
                    , new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.RedPacket });
            }
            //紅包過期
            else if (GameApp.Instance.SelfData.setRedPackets.GetDeadline(CommonData.Instance.GameSettings.RedBox01 * 10) == DateTimeOffset.MaxValue)
            {
                UIBottomStater.Show(SetupMainPageTopBtn(SetBtnType.RedEnvelopes, "kf_n1_p111", 5120600, "RedEnvelopes")
                    , new Vector3(25, 25, 0), new StaterManager.Type[] { StaterManager.Type.RedPacket });
            }
        }

        ///每周特殊首领Icon(常開)
        if (GameSettings.Instance.SpecialTimeBossSwitch == 1)
        {
            // Builds the special-boss button from cached data; it appears only if a group is open.
            GetKingDataList();
        }
        ///大富翁Icon(需開放時間內常開)
        if (ServerTime.Now >= GameApp.Instance.SelfData.RouletteStartTime && ServerTime.Now <= GameApp.Instance.SelfData.RouletteEndTime)
        {
            // The roulette button appears only between its start and end times, both inclusive.
            SetupMainPageTopBtn(SetBtnType.Roulette, "kf_n1_p114", 5002624, "Roulette");
        }

        //促銷組活動Btn
        foreach (KeyValuePair<int, int> value in PlayerData.Instance.giftPackage.GetEnumerator())
        {
            // A single gift-list button is added for the first package with stock and time left,
            // then the loop stops.
            if (value.Value > 0)
            {
                TimeSpan time = PlayerData.Instance.GetAttrDeadline(PlayerData.PlayerAttr.Kind.GiftPackage, value.Key) - ServerTime.Now;
                if (time.TotalSeconds > 0)
                {
                    //紀錄促銷活動(全服禮包)
                    SetupMainPageTopBtn(SetBtnType.EventGiftList, "kf_k08_p49_y", 5013009, "EventGiftList");
                    break;
                }
            }
        }
        //一般轉蛋轉
        foreach (KeyValuePair<int, Activity> data in GameApp.Instance.ActivityData.Activities)
        {
            // One GeneralGacha button is added for each available general gacha activity, when VIP
            // level reaches SpecialGachaLook and the "GeneralGachaOff" flag is absent.
            if (data.Value.Type == ActivityType.Gacha && data.Value.GachaType == GachaType.General && data.Value.IsAvailable)
            {
                //達到開放等級
                if (GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.SpecialGachaLook && !GameApp.Instance.SelfData.Flags.Contains("GeneralGachaOff"))
                {
                    SetupMainPageTopBtn(SetBtnType.GeneralGacha, "cacha", 5000708, "GeneralGacha");
                }
            }
        }

        //聊天btn
        SetupChatButton(contents);

        //跨服排位Btn
        if (PlayerData.Instance.DBGameSettings.Get<bool>("CrossServerPvp", false) && GameApp.Instance.SelfData.Level > 40)
        {
            // Cross-server PvP needs the server setting and a level strictly above 40.
            SetupMainPageTopBtn(SetBtnType.CrossPvp, "kf_k08_p31_3", 5070054, "CrossPvp");
        }
        // The ads button shows while the player has watched fewer ads than FreeGiftSet(2) allows.
        if (!GameApp.Instance.SelfData.Flags.Contains("UnityAdsOff") && GameApp.Instance.SelfData.WatchUnityAdsTimes < GameSettings.Instance.FreeGiftSet(2))
        {
            SetupMainPageTopBtn(SetBtnType.UnityAds, "video", 5131101, "UnityAdsBtn");
        }

        // The top bar's move takes 0.3 s, the same as the container tweens.
        topframe.GoToMainPage(0.3f);

        // The top grid is laid out and slid in after the 0.3 s tweens, once all top buttons exist.
        Invoke("GridTopObj", 0.3f);

        // The unlock button slides from 80 units past the right edge to 105 units inside it.
        if (levelBtn != null)
        {
            TweenPosition.Begin(levelBtn, 0.2f, new Vector3(GetGameeScreenSize().x / 2 - 105, -(GetGameeScreenSize().y / 2) + 140, -680));
        }

        // Waits one frame so all new buttons exist before the grid is laid out, layers are set and
        // popups are shown.
        CDaemon.CallAfterOneFrame(() =>
        {
            // Every descendant, including inactive ones, is moved to the "PCName" layer, matching
            // the daily-quest tip.
            if (TopBtnGridObj != null)
            {
                TopBtnGridObj.GetComponent<UIGrid>().hideInactive = true;
                TopBtnGridObj.GetComponent<UIGrid>().repositionNow = true;//手動物件重排
                TopBtnGridObj.layer = LayerMask.NameToLayer("PCName");
                foreach (Transform t in TopBtnGridObj.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.layer = TopBtnGridObj.layer;
                }
            }
            GridObj.GetComponent<ScrollViewControl>().init(true);
            //有彈出式訊息 延遲後才彈出
            if (CourseManager.Step == string.Empty)
            {
                // Queued popup lines are merged into one box as bullet lines. Its close callback
                // calls PopupNextMessage, which then shows MessageQueue items and starts the gift
                // check.
                StringBuilder sb = new StringBuilder();
                while (PlayerData.Instance.PopupQueue.Count > 0)
                {
                    sb.AppendLine("\n• " + PlayerData.Instance.PopupQueue.Dequeue());
                }
                if (sb.Length > 0)
                {
                    UIMessageBoxInfo Catinfo = new UIMessageBoxInfo
                    {
                        title = CommonData.Instance.TranslatedString(5000031),
                        infomation = sb.ToString().Trim(),
                        okString = CommonData.Instance.TranslatedString(5000014),
                    };
                    UIMessageBox.Show(Catinfo, contents.GetComponent<UIPanel>(), PopupNextMessage);
                }
                else
                {
                    // With no popup lines, the message chain and the gift check start at once.
                    PopupNextMessage();
                }
                // The top frame refresh runs only outside the tutorial, after the popups are
                // queued.
                topframe.Refresh();
            }
        });
    }
    #endregion

    #region 稀有商店
    /// <summary>
    /// When Main says a fresh check is due, the rare-shop products are requested and the callback
    /// decides. Otherwise the cached isOpen_rareShop decides directly.
    /// </summary>
    public void sendMsg_CheckRareShop(GameObject parent)
    {
        if (Main.Instance.checkRareShop())
        {
            MessageHandler __msgHandler = GameApp.Instance.MsgHandler;
            __msgHandler.GetProduct_Rare(rareShop_data, CheckRareShop_callback);
        }
        else
        {
            if (Main.Instance.isOpen_rareShop)
            {
                // contents is null once the hub has been left, so no button is built on a
                // destroyed layout.
                if (contents == null)
                {
                    return;
                }

                SetupRareShop(parent);
            }
        }
    }

    /// <summary>
    /// A result of 0 or 5 with at least one product marks the shop open and adds its button. Any
    /// other result, or an empty list, marks it closed.
    /// </summary>
    public void CheckRareShop_callback(int result)
    {

        if (rareShop_data.Count > 0)
        {
            if (result == 0 || result == 5)
            {
                Main.Instance.isOpen_rareShop = true;
                // The reply can arrive after the player has left the hub. The open flag is saved
                // first, so the next visit uses it even when no button is built now.
                if (contents == null)
                {
                    return;
                }

                SetupRareShop(BtnBackGround_Left);

                // The button arrives after the left column was laid out, so the grid is asked to
                // lay it out again.
                UIGrid grid = BtnBackGround_Left.GetComponent<UIGrid>();
                grid.repositionNow = true;//手動物件重排
            }
            else
            {
                Main.Instance.isOpen_rareShop = false;
            }
        }
        else
        {
            Main.Instance.isOpen_rareShop = false;
        }
    }
    #endregion

    /// <summary>
    /// The product request fills this list in place; the callback reads its Count.
    /// </summary>
    private List<RareShop> rareShop_data = new List<RareShop>();

    /// <summary>
    /// Start stores the player bar's position and clears m_firstAddCard on the player data.
    /// </summary>
    void Start()
    {
        NamePos = topframe.player.gameObject.transform.localPosition;

        GameApp.Instance.SelfData.m_firstAddCard = false;
    }

    /// <summary>
    /// Returns how many activities of a type are available. The value passed in is overwritten.
    /// Three activities of the type with one unavailable give 2.
    /// </summary>
    int checkActivityCount(int activityCount, ActivityType type)
    {
        List<Activity> typeActivities = new List<Activity>();
        foreach (KeyValuePair<int, Activity> data in GameApp.Instance.ActivityData.Activities)
        {
            if (data.Value.Type == type)
            {
                typeActivities.Add(data.Value);
            }
        }
        activityCount = typeActivities.Count;
        for (int i = 0; i < typeActivities.Count; i++)
        {
            if (!typeActivities[i].IsAvailable)
            {
                activityCount--;
            }
        }

        return activityCount;
    }

    /// <summary>
    /// Finds the "GLeg(Clone)" child and its label, then updates them at once instead of waiting
    /// for the next five-second Update tick.
    /// </summary>
    void LoadGLeg(GameObject obj)
    {
        GlegObj = obj.transform.FindChild("GLeg(Clone)").gameObject;
        GlegLabel = GlegObj.GetComponentInChildren<UILabel>();
        GlegChange();
    }

    /// <summary>
    /// Hands this instance to MRelease.ClearAllObjectPoint when Unity destroys the component.
    /// </summary>
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

}
