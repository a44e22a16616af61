/*
 * Main is the lobby-scene MonoBehaviour that everything else reaches through the static Instance.
 * Awake loads the day or night scene model. Start builds the page manager, the badge manager and
 * the top frame, then fades in and calls Init, which wires the network dialogs, starts the
 * countdown coroutines and lets PushFirstPage choose the first page. EnterBattle stores a
 * BattleInputData in CrossSceneDataModel and asks the server to enter a level; _OnEnterLevel then
 * loads the fighting scene. On return, PushFirstPage reads the result keys that scene left,
 * LeaveBattle reports them, and the leave callbacks route to a page through LeaveFighting before
 * BattleEnd removes the keys. Quest completions arrive in QuestCheck, are queued in per-account
 * PlayerPrefs and are shown one at a time by Update, CheckQuestID and BeginFinish.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;
using Game.FightingRecord;
using Algorithms;
using LitJson;
using MiniJSON;

/// <summary>
/// Most members read or write shared singletons such as GameApp, PlayerData, CommonData,
/// CourseManager and CrossSceneDataModel rather than state of their own, so the order in which
/// scenes and callbacks run matters more than the fields below.
/// </summary>
public class Main : MonoBehaviour
{
    /// <summary>
    /// Root NGUI panel passed to UIPageManager.Initialize in Start; the background property also
    /// looks under it for a child named Background.
    /// </summary>
    public UIPanel rootPanel;

    /// <summary>
    /// 訓練手動開關
    /// </summary>
    public bool DebugTraining = false;

    public AnimationCurve modelRotaion;

    /// <summary>
    /// Guard for RankUpCardChange: while true, further card add or remove events return at once, so
    /// the rank-up badges are recounted at most once per five-second wait.
    /// </summary>
    bool isRankUp = false;

    public List<Font> TTF_Font;
    public List<UIFont> uIFont;
    /// <summary>
    /// Created in Start and exposed read-only through PageManager; it is null until Start has run.
    /// </summary>
    private UIPageManager upm;

    /// <summary>
    /// Set in Start to the first page pushed on upm. Most UI helpers below forward to it, so they
    /// can only be used after Start.
    /// </summary>
    public TopFrame topFrame;
    /// <summary>
    /// 決定首頁的場景
    /// </summary>
    public MainPage mainPage;
    /// <summary>
    /// 決定出擊場景
    /// </summary>   
    public bool wipeout = true;
    /// <summary>
    /// WipeOut sets this to the repeat count of the last successful sweep, together with wipeout =
    /// false.
    /// </summary>
    public int RaidsTimes = 1;
    /// <summary>
    /// 0~250:General 251~500:Equipment 501~1000:Partner  1000~:others
    /// </summary>    
    public int ChangeTopSpriteID = -1;
	public int ResultCardList = 10;

    private static Main instance;

    public Card RankUpToFeedCard;

    public bool isLongPress;

    public bool isAVGBattleChangePage;
    public int GroupTab = 0;

    /// <summary>
    /// Quest IDs of gift events still waiting to be shown. SetEventGiftList rebuilds it and
    /// CheckPage removes the front entry on each visit.
    /// </summary>
    public List<int> ShowGiftEventList = new List<int>();
    /// <summary>
    /// Holds the same IDs as ShowGiftEventList when built, but CheckPage never shrinks it, so its
    /// indexes stay aligned with the characters of EventGiftListPage.DailyShowEventGift.
    /// </summary>
    public List<int> CheckGiftEventList = new List<int>();
    public int GeneralPages = 8;
    public int CardBag_EquipmentPages = 10;
    public int CardBag_OtherPages = 12;

    #region ---Scene Material 2014/4/28
    /// <summary>
    /// Awake sets this from the first entry of GetMainPageMap, and NightScene is the same name with
    /// _n appended.
    /// </summary>
    public string DayScene;
    public string NightScene;
    /// <summary>
    /// Instantiated in Awake only when still null, so a scene model already assigned is kept.
    /// </summary>
    GameObject MainScene;
    public string MainLightmapping;
    public string GachaLightmapping;
    #endregion
    /// <summary>
    /// CardIDList and CardValueList are parallel: the lock state at index i belongs to the card ID
    /// at index i, and CardFavourites sends and clears both together.
    /// </summary>
    public List<string> CardIDList = new List<string>();
    public List<bool> CardValueList = new List<bool>();

    /// <summary>
    /// 加入收藏或取消收藏時所選的卡片
    /// </summary>
    public string SelectEditCardID = string.Empty;
    #region PublicData
    /// <summary>
    /// 記錄出擊 ID
    /// </summary>
    int LeveLID = 0;

    /// <summary>
    /// 記錄任務 ID
    /// </summary>
    int QusetValue = 0;

    /// <summary>
    /// 當前關卡群組
    /// </summary>
    public LevelGroup CurrentLevelGroup = null;

    /// <summary>
    /// 當前關卡
    /// </summary>
    public Level CurrentLevel = null;

    /// <summary>
    /// 上次出擊的關卡群組編號
    /// </summary>
    public int CurrentGroupID = 0;

    /// <summary>
    /// 上次出擊的編隊資訊
    /// </summary>
    public List<Card> CurrentGroup = null;

    /// <summary>
    /// 選擇當前關卡的好友
    /// </summary>
    public ContactInfo HelperInfo = null;

    /// <summary>
    /// The three gacha cooldown fields hold seconds left; their coroutines re-read them each second
    /// and decrement them in the loop condition.
    /// </summary>
    public int equipmentGachaCoolTime;
    public int silverGachaCoolTime;
    public int friendGachaCoolTime;
    /// <summary>
    /// OnMsgGetLevelGroupData clears this when the chosen guild level already has StartCount 1, and
    /// only closing the resulting message box sets it back to true. While it is false, EnterBattle
    /// sends no GetLevelGroupData for guild battles.
    /// </summary>
    bool CanEnterGuildBattle = true;
    /// <summary>
    /// Snapshot taken in LeaveBattle of whether the level group was already cleared before the
    /// result is reported. The leave callbacks compare it with the state after the reply to decide
    /// BattleGroupNewClear.
    /// </summary>
    bool bfLevelGroupClear = false;
    /// <summary>
    /// BattleRoundPage pushed by LeaveFighting for levels in the first event range; its init-end
    /// callbacks read it to open the level info and raids panels.
    /// </summary>
    BattleRoundPage m_LastActivityPage = null;
    SpecialTimeBossMainPage specialTimeBossMainPage = null;
    /// <summary>
    /// 最近一次「讀取收件匣」的郵件
    /// </summary>
    public Mail CurrentMail = null;

    /// <summary>
    /// Quest IDs parsed from QuestChangeID by CheckQuestID. Being a set, repeated IDs collapse into
    /// one banner, and BeginFinish removes one ID per call.
    /// </summary>
    HashSet<int> QuestID = new HashSet<int>();
    #endregion
    #region PublictTempData
    /// <summary>
    /// 一般召喚剩餘時間
    /// </summary>
    public string generalTime = string.Empty;

    /// <summary>
    /// 裝備召喚剩餘時間
    /// </summary>
    public string equipmentTime = string.Empty;

    /// <summary>
    /// 白銀召喚剩餘時間
    /// </summary>
    public string silverTime = string.Empty;

    /// <summary>
    /// 友情召喚剩餘時間
    /// </summary>
    public string friendTime = string.Empty;

    /// <summary>
    /// 刷新道具商剩餘時間
    /// </summary>
    public string freeShop = string.Empty;

    /// <summary>
    /// 刷新討伐商剩餘時間
    /// </summary>
    public string vipShop = string.Empty;

    /// <summary>
    /// 特賣商結束時間
    /// </summary>
    public string timeShopTime_Open = string.Empty;

    /// <summary>
    /// 特賣商開始時間
    /// </summary>
    public string timeShopTime_Close = string.Empty;
    /// <summary>
    /// 排名戰時間
    /// </summary>
    public string RankBattleTime = string.Empty;
    /// <summary>
    /// 排名戰時間()
    /// </summary>
    public bool RankBattle = true;
    #endregion
    #region --- Function 2014/5/22
    /// <summary>
    /// Rebuilt from the donatelist field of each successful guild donate list reply and then copied
    /// entry by entry into the pending BattleInputData.
    /// </summary>
    private Dictionary<int, int> donateExpDic = new Dictionary<int, int>();
    #endregion
    #region --- PromoCode
    public int BindStartGroupID = 1003; // 綁定開啟的關卡ID    
    #endregion

    public int FacebookPageGroupID = 1001; // Facebook按讚粉絲頁開啟的關卡ID （01x2 pool）
    public int FBMaxAskTime = 3; // 向使用者提示登入FN的次數
    public int StoreMaxAskTime = 3; // 徵求導向商城按讚店面次數
    public int StoreAskDay = 7; // 對於上面的限制經過多少天後，可再重新顯示

    public Card CardForJump;
    /// <summary>
    /// Filled by CheckRankUpCard with the InfoIDs of owned cards, split into the same three pools
    /// that ShowPoint uses for required materials: plain, giftable extra and dismantle extra.
    /// </summary>
    private List<int> leastRankUpCard;
    private List<int> leastRankUpTearCard;
    private List<int> leastDismantleCard;
    /// <summary>
    /// Rebuilt on each ShowPoint call from the first rank-up entry's materials: NeedCardList holds
    /// plain material IDs, NeedCardTearList and NeedDismantleList the expanded card lists of extra
    /// materials.
    /// </summary>
    private List<int> NeedCardList;
    private List<int> NeedDismantleList;
    private List<int> NeedCardTearList;
    public bool isOpen_rareShop;
    /// <summary>
    /// Starts true. TimeShopTimeCoolDown clears it when a countdown starts above zero, and sends
    /// its refresh request at the end of a countdown only while it is false; the reply sets it back
    /// to true only when the time-shop page is present.
    /// </summary>
    private bool alreadySend_timeShop = true;

    /// <summary>
    /// Unity creates MonoBehaviours itself, so all setup lives in Awake and Start rather than here.
    /// </summary>
    public Main()
    {
    }

    /// <summary>
    /// Looks the child up on every access; rootPanel must have a child named Background.
    /// </summary>
    GameObject background
    {
        get { return rootPanel.transform.FindChild("Background").gameObject; }
    }

    public UIPageManager PageManager { get { return upm; } }

    /// <summary>
    /// Null until Start assigns it, and set back to null when that same object is destroyed.
    /// </summary>
    public static Main Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Sends every batched lock change in one LockCard call and then empties both lists. Nothing is
    /// sent while either list is empty. Being static, it goes through Instance, so Start must have
    /// run.
    /// </summary>
    public static void CardFavourites()
    {
        if (Instance.CardIDList.Count > 0 && Instance.CardValueList.Count > 0)
        {
            GameApp.Instance.MsgHandler.LockCard(Instance.CardIDList, Instance.CardValueList);
            Instance.CardIDList.Clear();
            Instance.CardValueList.Clear();
        }
    }
    /// <summary>
    /// Per-account flag stored under the account ID plus _isQuestChange, 0 when absent. Update
    /// polls it every frame and starts the quest banner sequence when it reads 1.
    /// </summary>
    public static int isQuestChange
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("{0}_isQuestChange", GameApp.Instance.SelfData.AccountID), 0);
        }
        set
        {
            // Writes are dropped while LoginPage.portalAccountId is 0, so the flag and the queue
            // below cannot change before a portal login; reads still go through.
            if (LoginPage.portalAccountId != 0)
                PlayerPrefs.SetInt(string.Format("{0}_isQuestChange", GameApp.Instance.SelfData.AccountID), value);
        }
    }
    /// <summary>
    /// Comma-joined quest IDs waiting for a banner, stored per account. QuestCheck appends a comma
    /// and then the ID, so the text begins with a comma, e.g. ",101,205", and CheckQuestID skips
    /// the empty first piece.
    /// </summary>
    public static string QuestChangeID
    {
        get
        {
            return PlayerPrefs.GetString(string.Format("{0}_QuestChangeID", GameApp.Instance.SelfData.AccountID), string.Empty);
        }
        set
        {
            if (LoginPage.portalAccountId != 0)
                PlayerPrefs.SetString(string.Format("{0}_QuestChangeID", GameApp.Instance.SelfData.AccountID), value);
        }
    }

    /// <summary>
    /// Converts the screen size into the virtual units of the NGUI root named UI Root (2D): scale
    /// is activeHeight divided by the pixel height, and both sides are rounded up. Example:
    /// activeHeight 640 on a 1920x1280 screen gives scale 0.5 and (960, 640).
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float scale = (float)root.activeHeight / Screen.height;
        Vector2 sizeDelta;
        sizeDelta.x = Mathf.Ceil(Screen.width * scale);
        sizeDelta.y = Mathf.Ceil(Screen.height * scale);
        return sizeDelta;
    }

    /// <summary>
    /// Loads Resources/Scene/&lt;sceneName&gt;/LightmapFar-0 and installs it as the only lightmap;
    /// when that texture is not found the current lightmaps stay as they are.
    /// </summary>
    public static void SetLightmapping(string sceneName)
    {
        LightmapData[] lightapData = new LightmapData[1];
        lightapData[0] = new LightmapData();
        lightapData[0].lightmapFar = Resources.Load("Scene/" + sceneName + "/LightmapFar-0") as Texture2D;
        if (lightapData[0].lightmapFar != null) LightmapSettings.lightmaps = lightapData;
    }

    /// <summary>
    /// Picks the lobby scene from the server clock. Low memory mode uses the 512 menu scene of the
    /// matching time of day and skips the lightmap entirely; otherwise MainLightmapping follows the
    /// chosen day or night scene.
    /// </summary>
    void Awake()
    {
        DayScene = CommonData.Instance.GameSettings.GetMainPageMap()[0];
        NightScene = DayScene + "_n";
        MainLightmapping = DayScene;

        // Hours 6 to 17 count as day; 18:00 through 5:59 use the night scene. Example: 5:59 gives
        // night and 6:00 gives day.
        bool isDay = ServerTime.Now.Hour > 5 && ServerTime.Now.Hour < 18;
        string sceneName = "Scene/" + (isDay ? DayScene : NightScene);
        if (GameSettings.LowMemoryMode)
        {
            sceneName = "Scene/" + (isDay ? "scene_menu" : "scene_menu_n") + "_512";
        }
        if (MainScene == null)
        {
            MainScene = Instantiate(Resources.Load(sceneName)) as GameObject;
        }
        if (GameSettings.LowMemoryMode == false)
        {
            MainLightmapping = isDay ? DayScene : NightScene;
            SetLightmapping(MainLightmapping);
        }
        GameApp.combineMesh = false;
        // OnDestroy removes this handler again, so the two must stay paired.
        CommandLine.commandHandler += CommandHandler;
    }

    /// <summary>
    /// Handles a console command by its lowercased first word and returns true when the word is
    /// known, false otherwise; the array needs at least one element. ? prints help, pvp and pvpi
    /// join real-time PvP (pvpi with both flags true), sfx toggles ShowSFX, model changes the
    /// cameras.
    /// </summary>
    bool CommandHandler(string[] command)
    {
        string commandHead = command[0].ToLower();

        if (commandHead == "?") // help
        {
            // main commands
            CommandLine.Help("pvp", "Join a real time PvP game.");
            CommandLine.Help("pvpi", "Join a real time PvP game via Internet.");
        }
        else if (commandHead == "pvp")
        {
            CDaemon<RealTimePvp>.Instance.JoinGame();
        }
        else if (commandHead == "pvpi")
        {
            CDaemon<RealTimePvp>.Instance.JoinGame(true, true);
        }
        else if (commandHead == "sfx")
        {
            GameSettings.ShowSFX = !GameSettings.ShowSFX;
        }
        else if (commandHead == "model")
        {
            // Every camera not named InfoModelCamera is disabled, and that one is switched to a
            // solid-colour clear.
            Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
            for (int i = 0; i < cameras.Length; i++)
            {
                if (cameras[i].name != "InfoModelCamera")
                {
                    cameras[i].enabled = false;
                }
                else
                {
                    cameras[i].clearFlags = CameraClearFlags.SolidColor;
                }
            }

        }
        else
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Order matters here: instance, upm and StaterManager must exist before TopFrame is pushed,
    /// and Init only runs once the camera fade-in finishes, with a main/loading box shown in
    /// between and removed at the end of Init.
    /// </summary>
    void Start()
    {
        // Saved anti-aliasing (default 0) is applied on every platform except Android.
        if (Application.platform != RuntimePlatform.Android)
        {
            QualitySettings.antiAliasing = PlayerData.Instance.DBGameSettings.Get<int>("antiAliasing", 0);
        }

        // Writing CardSortStatic stores Rank under the CardSort PlayerPrefs key, so each lobby
        // start resets the saved sort to Rank.
        CardSortStatic = SortType.Rank;

        // Adding and removing cards both feed CardRankUpPoint; OnDestroy unsubscribes both.
        PlayerData.Instance.OnCardAdded += CardRankUpPoint;
        PlayerData.Instance.OnCardRemoved += CardRankUpPoint;

        //點擊後點擊鈕解鎖
        GameApp.Instance.SelfData.IsClickBtn = false;
        GameApp.Instance.SelfData.IsLongClickBtn = false;
        GameApp.Instance.SelfData.IsDragging = false;

        // Multi-touch is turned off on each camera that carries an NGUI UICamera.
        for (int cam = 0; cam < Camera.allCameras.Length; cam++)
        {
            if (Camera.allCameras[cam].gameObject.transform.GetComponent<UICamera>() != null)
            {
                Camera.allCameras[cam].gameObject.transform.GetComponent<UICamera>().allowMultiTouch = false;
            }
        }

        instance = this;

        // The page manager lives on a new GameObject of its own, rooted at rootPanel.
        upm = new GameObject("UIPageManager").AddComponent<UIPageManager>();
        upm.Initialize(null, rootPanel);

        StaterManager.Instance = new GameObject("StaterManager").AddComponent<StaterManager>();
        StaterManager.Instance.initialize();

        PlayerData.Instance.OnPlayerAttrChanged += QuestCheck;

        topFrame = upm.PushPage("TopFrame") as TopFrame;

        ShowUILoadingBox("main/loading");
        CharacterMaker.combineMesh = false;
        // Init waits for the fade-in callback, so anything that needs the MsgHandler dialog hooks
        // or the timer coroutines must wait for it too.
        CameraFadeInOut.Instance.FadeIn(() =>
        {
            Init();
        });
        UIButtonRecordTable.Instance.initial();
    }

    /// <summary>
    /// Points the connecting and error dialogs of MsgHandler at this object, plays the lobby music
    /// and copies the mute flags before choosing the first page. Coroutines are started by name so
    /// that the Refresh methods further down can stop and restart them with the same strings.
    /// </summary>
    void Init()
    {
        GameApp.Instance.MsgHandler.ShowConnectingDialog = topFrame.ShowUILoadingBox;
        GameApp.Instance.MsgHandler.HideConnectingDialog = topFrame.RemoveUILoadingBox;
        GameApp.Instance.MsgHandler.ShowErrorDialog = ShowNetworkErrorDialog;
        LocalNotificationManager.CancelCurrentNotificationList();

        GameAudioManager.PlayMusic("Sound/bgm/KF_main");
        GameSoundManager.Instance._bSoundMuted = GameAudioManager.SoundMuted;
        GameSoundManager.Instance._bMusicMuted = GameAudioManager.MusicMuted;

        PushFirstPage();

        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Friend);
        StartCoroutine("FriendTimeCoolDown");
        StartCoroutine("EquipmentTimeCoolDown");
        StartCoroutine("SilverTimeCoolDown");
        // The server clock on the main page is not started when the account carries the
        // MainPageServerTimeOff flag.
        if (!GameApp.Instance.SelfData.Flags.Contains("MainPageServerTimeOff"))
        {
            StartCoroutine("ShowServerTimeOnMainPage");
        }
        StartCoroutine("FreeShopTimeCoolDown");
        // Each shop timer only starts from Init once the VIP level reaches that shop's threshold
        // in GameSettings; the free shop timer has no threshold here.
        if (GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.VipShop)
        {
            StartCoroutine("VipShopTimeCoolDown");
        }
        if (GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.TimeShop)
        {
            StartCoroutine("TimeShopTimeCoolDown");
        }
        if (GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.RareShop)
        {
            StartCoroutine("RareShopTimeCoolDown");
        }
        StartCoroutine("RankBattleTimeCoolDown");
        StartCoroutine("GetGleg");

        #region 召喚
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.GeneralGacha);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.EquipmentGacha);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.FriendGacha);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.SilverGacha);
        #endregion

        CharacterMaker.CleanEventCache();

        if (!GameAudioManager.Listener) foreach (Mail m in PlayerData.Instance.Inbox.Values) m.UpdateText(); // note: bypass this while the screen is black

        StartCoroutine(CommonData.Instance.LessonTable.Check());

        RemoveUILoadingBox("main/loading");

        // Invite code checks run only while the server switch is on; IntroPage makes the same
        // check.
        if (GameApp.Instance.InviteCodeSwitch == true)
            CheckInviteCodeLevel();

        CheckLoginEventGift();
    }

    /// <summary>
    /// Listener for player attribute changes. A value of 1 on a quest row means completion: ten
    /// frames later the main page and quest badges are recounted, and quests shown in the normal
    /// lists are queued for a banner. Gift package rows get the same badge refresh and are recorded
    /// in the account's gift event list instead.
    /// </summary>
    public void QuestCheck(PlayerData.PlayerAttr attr)
    {
        // Both tables are indexed by attr.type and a null row means no match, so one attribute can
        // pass both outer checks.
        if (CommonData.Instance.QuestTable[attr.type] != null)
        {
            if (attr.kind == PlayerData.PlayerAttr.Kind.achievement && attr.value == 1)
            {
                if (Application.isEditor)
                {
                    LocalNotificationController.Send(attr.type, string.Format("{0} is complete", CommonData.Instance.QuestTable[attr.type].name), 1);
                }
                CDaemon.CallAfterFrames(10, () =>
                {
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Quest);
                });
                // Hidden achievements and VIP presents finish without a banner. For the rest,
                // setting isQuestChange to 1 makes Update start the banner sequence on its next
                // frame.
                if (CommonData.Instance.QuestTable[attr.type].uiPage != Quest.UIPage.HiddenAchievement && CommonData.Instance.QuestTable[attr.type].uiPage != Quest.UIPage.VIPPresent)
                {
                    isQuestChange = 1;
                    QuestChangeID = QuestChangeID + "," + attr.type.ToString();
                }
            }
            // Daily quests take the same steps but refresh the DailyQuest badge instead of Quest.
            if (attr.kind == PlayerData.PlayerAttr.Kind.dailyQuest && attr.value == 1)
            {
                if (Application.isEditor)
                {
                    LocalNotificationController.Send(attr.type, string.Format("{0} is complete", CommonData.Instance.QuestTable[attr.type].name), 1);
                }
                CDaemon.CallAfterFrames(10, () =>
                {
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.DailyQuest);
                });
                if (CommonData.Instance.QuestTable[attr.type].uiPage != Quest.UIPage.HiddenAchievement && CommonData.Instance.QuestTable[attr.type].uiPage != Quest.UIPage.VIPPresent)
                {
                    isQuestChange = 1;
                    QuestChangeID = QuestChangeID + "," + attr.type.ToString();
                }
            }
        }

        // Every gift kind refreshes the DailyQuest badge and, while DayPassPage.DayPast is false,
        // adds its ID to the account's _GiftPackageEvent list rather than to the banner queue.
        if (CommonData.Instance.GiftPackageEvent[attr.type] != null)
        {
            if (attr.kind == PlayerData.PlayerAttr.Kind.GiftAchievement && attr.value == 1)
            {
                if (Application.isEditor)
                {
                    LocalNotificationController.Send(attr.type, string.Format("{0} is complete", CommonData.Instance.GiftPackageEvent[attr.type].PackageID), 1);
                }
                CDaemon.CallAfterFrames(10, () =>
                {
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.DailyQuest);
                });
                if (!DayPassPage.DayPast)
                {
                    SetNewEventGiftQuestIDPlayerPrefs(attr.type);
                }
            }
            if (attr.kind == PlayerData.PlayerAttr.Kind.GiftDailyQuest && attr.value == 1)
            {
                if (Application.isEditor)
                {
                    LocalNotificationController.Send(attr.type, string.Format("{0} is complete", CommonData.Instance.GiftPackageEvent[attr.type].PackageID), 1);
                }
                CDaemon.CallAfterFrames(10, () =>
                {
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.DailyQuest);
                });
                if (!DayPassPage.DayPast)
                {
                    SetNewEventGiftQuestIDPlayerPrefs(attr.type);
                }
            }
            if (attr.kind == PlayerData.PlayerAttr.Kind.GiftRangeQuest && attr.value == 1)
            {
                if (Application.isEditor)
                {
                    LocalNotificationController.Send(attr.type, string.Format("{0} is complete", CommonData.Instance.GiftPackageEvent[attr.type].PackageID), 1);
                }
                CDaemon.CallAfterFrames(10, () =>
                {
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
                    StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.DailyQuest);
                });
                if (!DayPassPage.DayPast)
                {
                    SetNewEventGiftQuestIDPlayerPrefs(attr.type);
                }
            }
        }
    }

    /// <summary>
    /// Which card changed is ignored; every add or remove simply asks for a delayed badge recount.
    /// </summary>
    private void CardRankUpPoint(Card card)
    {
        StartCoroutine(RankUpCardChange());
    }

    /// <summary>
    /// Debounces card changes: the first call waits five seconds and then recounts the Surpass and
    /// RankUp badges, and calls that arrive during the wait leave at once. Example: adding ten
    /// cards in one frame leads to one recount five seconds later.
    /// </summary>
    IEnumerator RankUpCardChange()
    {
        if (isRankUp == true)
            yield break;

        isRankUp = true;
        yield return new WaitForSeconds(5f);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.RankUp);
        isRankUp = false;
    }

    /// <summary>
    /// Chooses what the lobby shows after loading, mostly from keys the previous scene left in
    /// CrossSceneDataModel. Checked in this order: a BackToRealTimePage marker, an active PvP
    /// session, a finished PvE battle (LevelInstance plus BattleLeavelResult), an unfinished
    /// tutorial, unread bulletins, a finished friend battle, an available recommend activity, and
    /// last LeaveFighting.
    /// </summary>
    void PushFirstPage()
    {
        topFrame.ChangeSprite();
        // The marker is removed once used, so a later lobby load does not return to the real-time
        // page again.
        if (CrossSceneDataModel.Instance.intTable.ContainsKey("BackToRealTimePage"))
        {
            upm.PopPagesTo(0);
            upm.PushPage("RealTimePage");
            CrossSceneDataModel.Instance.intTable.Remove("BackToRealTimePage");
            Pvp.type = Pvp.PvpType.None;
            Pvp.active = false;
            return;
        }
        int state;
        if (Pvp.active)
        {
            if (Pvp.IsRealTime)
            {
                // A stored BattleLeavelResult of 0 or less forces LeaveType 1, which
                // OnRealTimeResult maps to RealTimePage.
                if (CrossSceneDataModel.Instance.intTable.TryGetValue("BattleLeavelResult", out state) && state <= 0)
                {
                    Pvp.LeaveType = 1;
                }
                OnRealTimeResult();
            }

            if (Pvp.IsEscort)
            {
                // Escort clears the PvP state first; LeaveType 0 returns to MainPage and 1 to
                // EscortPage, and any other value pushes nothing here.
                Pvp.type = Pvp.PvpType.None;
                Pvp.active = false;
                if (Pvp.LeaveType == 0)
                {
                    upm.PushPage("MainPage");
                }
                else if (Pvp.LeaveType == 1)
                {
                    upm.PushPage("EscortPage");
                }
            }
            else if (Pvp.type == Pvp.PvpType.Expedition)
            {
                // Expedition leaves Pvp.active set. LeaveType 0 goes to MainPage; 1 and 2 open the
                // expedition tab at top-frame index 2, and 2 also steps back to role selection.
                if (Pvp.LeaveType == 0)
                {
                    CardButton.ShowBlood = false;
                    upm.PushPage("MainPage");
                }
                else if (Pvp.LeaveType == 1)
                {
                    // A nonzero ExpeditionResult removes BattleLeavelResult.
                    if (CrossSceneDataModel.Instance.intTable.ContainsKey("ExpeditionResult") && CrossSceneDataModel.Instance.intTable["ExpeditionResult"] != 0)
                    {
                        CrossSceneDataModel.Instance.intTable.Remove("BattleLeavelResult");
                    }
                    CardButton.ShowBlood = false;
                    topFrame.bDestoryMainPageModel = true;
                    topFrame.GotoPage(2, "ExpeditionPage");
                }
                else if (Pvp.LeaveType == 2)
                {
                    CardButton.ShowBlood = false;
                    topFrame.bDestoryMainPageModel = true;
                    topFrame.GotoPage(2, "ExpeditionPage");
                    upm.GetTopPage().GetComponent<ExpeditionPage>().BackToSelectRolePage();
                }
            }
            else if (Pvp.IsCrossPvp)
            {
                // Cross-server PvP clears its state; the whole CrossSceneDataModel is wiped for
                // LeaveType 0 and 1 but kept for 2.
                Pvp.type = Pvp.PvpType.None;
                Pvp.type = Pvp.PvpType.None;
                Pvp.active = false;
                Pvp.IsUsingWifi = false;
                if (Pvp.LeaveType == 0)
                {
                    upm.PushPage("MainPage");
                    CrossSceneDataModel.Instance.Clear();
                }
                else if (Pvp.LeaveType == 1)
                {
                    upm.PushPage("CrossPvpPage");
                    CrossSceneDataModel.Instance.Clear();
                }
                else if (Pvp.LeaveType == 2)
                {
                    upm.PushPage("CrossPvpPage");
                }
            }
            else
            {
                // Notice: 因為各模式結算畫面還沒有完全分開，暫時用返回類型做區別
                Pvp.EndRound(CrossSceneDataModel.Instance.intTable.TryGetValue("BattleLeavelResult", out state) ? state > 0 : false, (bool ok, string msg) =>
                {
                    #region Arena
                    // EndRound above receives true only when BattleLeavelResult exists and is
                    // positive, so a missing key counts as a loss. For Arena, success shows
                    // PvpResultPage and failure MainPage, and the result key is removed either
                    // way.
                    if (Pvp.type == Pvp.PvpType.Arena)
                    {
                        CrossSceneDataModel.Instance.intTable.Remove("BattleLeavelResult");
                        if (ok)
                        {
                            topFrame.bDestoryMainPageModel = true;
                            upm.PushPage("PvpResultPage");
                        }
                        else
                        {
                            upm.PushPage("MainPage");
                        }
                    }
                    #endregion
                    #region RankBattle / OneByOne
                    else if (Pvp.type == Pvp.PvpType.RankBattle || Pvp.type == Pvp.PvpType.OneByOne || Pvp.type == Pvp.PvpType.MoneyMoney)
                    {
                        CrossSceneDataModel.Instance.intTable.Remove("BattleLeavelResult");
                        // A pending bounty challenge takes priority over LeaveType and is reset
                        // once used.
                        if (BountyChallengePage.PvpUseBountyChallenge == 1)
                        {
                            BountyChallengePage.PvpUseBountyChallenge = 0;
                            topFrame.bDestoryMainPageModel = true;
                            upm.PushPage("BountyChallengePage");
                        }
                        else
                        {
                            if (Pvp.LeaveType == 0)
                            {
                                upm.PushPage("MainPage");
                            }
                            else if (Pvp.LeaveType == 1)
                            {
                                topFrame.bDestoryMainPageModel = true;
                                upm.PushPage("PvpRankBattlePage");
                            }
                        }
                        // RankBattle, OneByOne and MoneyMoney reset the type and LeaveType here;
                        // Arena and the other types leave them as they are.
                        Pvp.type = Pvp.PvpType.None;
                        Pvp.LeaveType = 0;
                    }
                    #endregion
                    #region Other
                    else
                    {
                        // Other PvP types report the battle through LeaveBattle only when EndRound
                        // succeeded and a level instance exists.
                        if (ok && GameApp.Instance.SelfData.LevelInstance != null)
                        {
                            CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;
                            LeaveBattle();
                        }
                    }
                    #endregion
                });
            }

            // Dirty solution to leave record and play mode
            if (FightingRecordController.isRecordMode || FightingRecordController.isPlayMode)
            {
                FightingRecordController.Instance.ResetModeState();
            }
        }
        else if (GameApp.Instance.SelfData.LevelInstance != null && CrossSceneDataModel.Instance.intTable.TryGetValue("BattleLeavelResult", out state))
        {
            // A finished PvE battle: the instance is stored under BattleInstance for LeaveBattle
            // and the leave callbacks, and a tutorial in progress continues without restarting.
            CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;
            if (CourseManager.Instance != null && !string.IsNullOrEmpty(CourseManager.Instance.StepRecord))
            {
                if (CourseManager.Instance.StepRecord == "Step0_1")
                    CourseManager.Instance.StepRecord = "Step0_1";
                CourseManager.Instance.ContinuPlayerTraining(false);
            }

            LeaveBattle();
        }
        else if (!string.IsNullOrEmpty(CourseManager.Instance.StepRecord))
        {
            // Continue Course
            string pageName = "MainPage";
            // When the tutorial stepped back to its start, training restarts with the first
            // configured training friend card as helper and goes straight to BattlePage; otherwise
            // training continues and MainPage is shown.
            if (CourseManager.BackStep == CourseManager.StartStep) // go back to start
            {
                CourseManager.Instance.StartPlayerTraining();
                int helperID = CommonData.Instance.GameSettings.GetTrainingFriendCardData(GameApp.Instance.PlayerTrainingDataKey)[0];

                HelperInfo = new ContactInfo(MainUIGeneral.GenerateDefaultCard(helperID, false));
                topFrame.bDestoryMainPageModel = true;
                pageName = "BattlePage";
            }
            else
            {
                CourseManager.Instance.ContinuPlayerTraining(true);
            }
            UIKeyBindManager.Instance.UpdateState();
            upm.PushPage(pageName);
        }
        else if (GameApp.Instance.ActivityData.BulletinsDirty)
        {
            // IntroPage(); may push AVGPage (story)
            // AnnouncementPage may push RewardComplexPage (daily login reward or other actions)
            PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipGTip");
            PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipETip");
            PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipITapjoyAD");
            PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipADColonyMediator");
            // PushAnnouncementPage clears BulletinsDirty, so this branch runs once per new batch
            // of bulletins; just before it the account's Skip keys are deleted, resetting those
            // choices.
            IntroPage();
            FacebookLoginPermission();
        }
        else if (Pvp.IsFriendConnectBattle && FightingFinish.LeaveBattleStageID != 9) // 好友連線結束
        {
            // Stage 9 is excluded here because LeaveFighting handles it, showing the same page
            // plus a message box.
            Pvp.IsFriendConnectBattle = false;
            Pvp.IsAskFriendBattle = false;
            Pvp.IsGetFriendBattle = false;
            CrossSceneDataModel.Instance.intTable["FriendPageTopIdx"] = 1; // FriendPage pop state 2(FriendWaitingConnectPage) and push state 1(FriendBattleInfoPage)
            upm.PushPage("FriendsPage");
        }
        else if (ServerEnterPage.RecommendModel == 0)
        {
            // Only the first available Recommend activity is shown, as an overlay on the top frame
            // carrying its parameter list, and the method returns at once. RecommendModel is then
            // 1, so later calls take the final LeaveFighting branch instead.
            bool hasActivity = false;
            foreach (KeyValuePair<int, Activity> activity in GameApp.Instance.ActivityData.Activities)
            {
                if (activity.Value.Type == ActivityType.Recommend)
                {
                    if (activity.Value.IsAvailable)
                    {
                        hasActivity = true;
                        ServerEnterPage.RecommendModel = 1;
                        GameObject panel = NGUITools.AddChild(Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/Recommend") as GameObject);
                        panel.GetComponent<Recommend>().cardsID = activity.Value.Info.m_Parameters;
                        return;
                    }
                }
            }
            if (!hasActivity)
            {
                LeaveFighting();
            }
        }
        else
        {
            LeaveFighting();
        }

        // Dirty solution to leave record and play mode
        if (FightingRecordController.isRecordMode || FightingRecordController.isPlayMode)
        {
            FightingRecordController.Instance.ResetModeState();
        }
    }

    /// <summary>
    /// Clears the PvP session and maps LeaveType 0 to MainPage and 1 to RealTimePage, then resets
    /// LeaveType to 0 for the next battle.
    /// </summary>
    void OnRealTimeResult()
    {
        Pvp.type = Pvp.PvpType.None;
        Pvp.active = false;
        Pvp.IsUsingWifi = false;

        if (Pvp.LeaveType == 0)
        {
            upm.PushPage("MainPage");
        }
        else if (Pvp.LeaveType == 1)
        {
            upm.PushPage("RealTimePage");
        }
        Pvp.LeaveType = 0;
    }

    /// <summary>
    /// Uses the gotoPage field of the first invite table entry as a level threshold; at or above it
    /// the top frame marks the invite input level as complete. The table must hold an entry whose
    /// gotoPage parses as an int. Then the top frame fetches the invite code with RunSendMail as
    /// its callback.
    /// </summary>
    public void CheckInviteCodeLevel()
    {
        IDictionary<int, Invite.InviteEntry> inviteLevel = CommonData.Instance.InviteTable.dict;
        string levelNumber = string.Empty;

        foreach (KeyValuePair<int, Invite.InviteEntry> invite in inviteLevel)
        {
            levelNumber = invite.Value.gotoPage;
            break;
        }
        if (GameApp.Instance.SelfData.Level >= int.Parse(levelNumber))
        {
            Instance.topFrame.UpdateInviteCodeInputLevelComplete();
        }
        Instance.topFrame.GetInviteCode(RunSendMail);
    }

    public void RunSendMail()
    {
        Instance.topFrame.SendInviteMail();
    }

    public void IntroPage()
    {
        if (GameApp.Instance.InviteCodeSwitch == true)
            CheckInviteCodeLevel();
        PushAnnouncementPage();
    }
    /// <summary>
    /// Replaces the top page with RewardComplexPage and logs the visit to the button record table.
    /// </summary>
    public void DailyRewardPage()
    {
        upm.PopPage();
        RewardComplexPage rp = upm.PushPage("RewardComplexPage") as RewardComplexPage;
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.DailyRewardPage, UIButtonRecordTable.buttonName.enterDailyRewardPage, false);
    }
    /// <summary>
    /// BulletinsDirty is cleared before the push, which keeps PushFirstPage from showing the
    /// bulletins again.
    /// </summary>
    public void PushAnnouncementPage()
    {
        GameApp.Instance.ActivityData.BulletinsDirty = false;
        OnlineAnnouncement onlineAnnoun = upm.PushPage("OnlineAnnouncement") as OnlineAnnouncement;
    }
    /// <summary>
    /// Splits QuestChangeID on commas and adds every piece after the first to QuestID; the first
    /// piece is the empty text before the leading comma, and a piece that fails to parse adds 0.
    /// Example: ",101,205" yields {101, 205}.
    /// </summary>
    void CheckQuestID()
    {
        char[] delimiterChars = { ',' };
        Console.WriteLine("Original text: '{0}'", QuestChangeID);
        string[] words = QuestChangeID.Split(delimiterChars);
        for (int i = 1; i < words.Length; i++)
        {
            int questId = 0;
            int.TryParse(words[i], out  questId);
            QuestID.Add(questId);
        }
    }

    /// <summary>
    /// On seeing the stored flag at 1 it resets it and schedules parsing at 0.1 s and the first
    /// banner at 0.2 s, so QuestID is filled before BeginFinish reads it.
    /// </summary>
    void Update()
    {
		if (DebugTraining) 
		{
			DebugTraining = false;
			CourseManager.Instance.StartTestPlayerTraining();
		}

        if (isQuestChange == 1)
        {
            isQuestChange = 0;
            Invoke("CheckQuestID", 0.1f);
            Invoke("BeginFinish", 0.2f);
        }
    }
    /// <summary>
    /// Shows one quest-complete banner per call. It takes any ID from the set, chooses the daily
    /// mission or deeds effect with a _cn or _en suffix (other languages use none), plays the clear
    /// sound and writes the quest name one frame later. While IDs remain it calls itself again
    /// after 2 seconds; once empty it clears the stored queue and flag.
    /// </summary>
    void BeginFinish()
    {
        if (QuestID.Count <= 0) return;
        QusetValue = QuestID.FirstOrDefault();
        QuestID.Remove(QusetValue);
        string FinishSFX;
        if (CommonData.Instance.QuestTable[QusetValue].type == Quest.Type.DailyQuest)
        {
            FinishSFX = "ui_sfx_mission";
        }
        else
        {
            FinishSFX = "ui_sfx_deeds";
        }
        if (CommonData.lang == CommonData.Lang.CN)
        {
            FinishSFX = FinishSFX + "_cn";
        }
        else if (CommonData.lang == CommonData.Lang.EN)
        {
            FinishSFX = FinishSFX + "_en";
        }

        GameObject QuestChange = NGUITools.AddChild(topFrame.contents, Resources.Load("UILocal/SFX/" + FinishSFX) as GameObject);
        // The effect and all its children, inactive ones included, are put on the Default layer.
        QuestChange.layer = LayerMask.NameToLayer("Default");
        foreach (Transform child in QuestChange.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = QuestChange.layer;
        }
        GameAudioManager.PlaySound("Sound/UI/UI_questclear");
        QuestChange.transform.localPosition = new Vector3(0, 0, -750);
        QuestChange.transform.localScale = Vector3.one * 1.2f;
        // The label stays disabled for one frame and gets the quest name when it is enabled again.
        QuestChange.transform.GetComponentInChildren<UILabel>().enabled = false;
        CDaemon.CallAfterOneFrame(() =>
        {
            QuestChange.transform.GetComponentInChildren<UILabel>().enabled = true;
            QuestChange.transform.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.QuestTable[QusetValue].name;
            if (QuestID.Count == 0)
            {
                isQuestChange = 0;
                QuestChangeID = string.Empty;
                QuestID.Clear();
            }
            else
            {
                Invoke("BeginFinish", 2.0f);
            }
        });
    }

    /// <summary>
    /// Writes PlayerPrefs to disk so the per-account keys set by this class survive quitting.
    /// </summary>
    void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sends leave or resume game logs only when SendLeaveResumeMsg is set: pausing sends leave,
    /// resuming sends resume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (GameApp.Instance.SendLeaveResumeMsg == true)
        {
            if (pauseStatus == true)
            {
                GameApp.Instance.MsgHandler.LeaveGameLog();
            }
            else
            {
                GameApp.Instance.MsgHandler.ResumeGameLog();
            }
        }
    }

    /// <summary>
    /// Undoes every subscription made in Awake and Start. Only the object that still owns the
    /// singleton clears the dialog hooks and instance, so destroying another Main leaves the active
    /// one wired.
    /// </summary>
    void OnDestroy()
    {
        CommandLine.commandHandler -= CommandHandler;
        PlayerData.Instance.OnPlayerAttrChanged -= QuestCheck;
        PlayerData.Instance.OnCardAdded -= CardRankUpPoint;
        PlayerData.Instance.OnCardRemoved -= CardRankUpPoint;

        if (instance == this)
        {
            GameApp.Instance.MsgHandler.ShowConnectingDialog = null;
            GameApp.Instance.MsgHandler.HideConnectingDialog = null;
            GameApp.Instance.MsgHandler.ShowErrorDialog = null;
            instance = null;
        }
    }

    /// <summary>
    /// Falls back to "0" when no helper is chosen; EnterBattle passes this string to EnterLevel.
    /// </summary>
    public string HelperID
    {
        get { return HelperInfo != null ? HelperInfo.ID : "0"; }
    }
    public string HelperName
    {
        get { return HelperInfo != null ? HelperInfo.Name : string.Empty; }
    }
    public Card HelperCard
    {
        get { return HelperInfo != null ? HelperInfo.CardInfo : null; }
    }

    public void RefreshUserInfo()
    {
        topFrame.Refresh();
    }

    /// <summary>
    /// Builds BattleInputData from CurrentGroup, stores it under BattleData in CrossSceneDataModel,
    /// saves the group, level and helper in PlayerPrefs for LeaveFighting, then asks the server to
    /// enter. Guild members fetch the donate list first; guild battles then check through
    /// GetLevelGroupData whether the level was already started. Replies land in _OnEnterLevel.
    /// CurrentGroup and CurrentLevelGroup must be set, and CurrentLevel too when level is 0.
    /// </summary>
    public void EnterBattle(int level = 0, Pvp.PvpType pvpType = Pvp.PvpType.None)
    {
        LeveLID = 0;
        List<int> cardIDList = CommonData.Instance.GameSettings.GetTrainingFightCardData(GameApp.Instance.PlayerTrainingDataKey);
        List<Card> ListCard = new List<Card>();
        // ListCard copies CurrentGroup: slots 0 to 2 are characters and 3 to 6 equipment, so
        // CurrentGroup needs at least seven entries.
        for (int i = 0; i < CurrentGroup.Count; i++)
        {
            ListCard.Add(CurrentGroup[i]);
        }
        // During a training battle step, slots 1 to 6 take default cards from the training list,
        // named trainingCard1 to trainingCard6, or null when the list is shorter. Example: three
        // training IDs fill slots 1 to 3 and leave 4 to 6 null; slot 0 keeps the team leader.
        if (CourseManager.Instance != null && CourseManager.Instance.TrainingEnable &&
            CourseManager.Instance.CheckTrainingBattleIndex(CourseManager.TrainingBattleIndex) &&
            CommonData.Instance.GameSettings.GetTrainingLevelSteps().Contains(CourseManager.Instance.StepRecord))
        {
            ListCard.Add(GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID][0]);
            for (int i = 1; i < 7; i++)
            {
                if (i - 1 < cardIDList.Count)
                {
                    Card tempCard = MainUIGeneral.GenerateDefaultCard(cardIDList[i - 1], false);
                    tempCard.ID = "trainingCard" + i.ToString();
                    ListCard[i] = tempCard;
                }
                else
                {
                    ListCard[i] = null;
                }
            }
        }

        Card helpCard = HelperCard;
        // Normal PvE outside King groups always has a helper: the chosen one, or a default card
        // built from the first training friend ID.
        if (pvpType == Pvp.PvpType.None && CurrentLevelGroup.Info.Type != LevelGroupType.King)
        {
            int helpCardInfoID = CommonData.Instance.GameSettings.GetTrainingFriendCardData(GameApp.Instance.PlayerTrainingDataKey)[0];
            helpCard = HelperCard == null ? MainUIGeneral.GenerateDefaultCard(helpCardInfoID, false) : HelperCard;
        }

        BattleInputData battleData = new BattleInputData();
        GameApp.Instance.SelfData.LevelGroupID = CurrentLevelGroup.Info.m_ID;
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID.ToString() + "EnterBattleLGID", CurrentLevelGroup.Info.m_ID);
        // A nonzero level argument overrides CurrentLevel's ID; the chosen ID is also saved as
        // EnterBattleLevelID.
        battleData.LevelID = level != 0 ? level : CurrentLevel.Info.m_ID;
        PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID.ToString() + "EnterBattleLevelID", battleData.LevelID);
        // Four character slots, the three team members and then the helper; equipment is slots 3
        // to 6 of ListCard.
        battleData.Characters = new Card[4];
        for (int i = 0; i < 3; i++)
            battleData.Characters[i] = ListCard[i];
        battleData.Characters[3] = helpCard;
        battleData.Equipments = ListCard.GetRange(3, 4).ToArray();
        battleData.helperInfo = HelperInfo;

        CrossSceneDataModel.Instance.objectTable["BattleData"] = battleData;

        // The helper is saved as JSON under the account's BattleHelper key.
        if (HelperInfo != null)
        {
            JSONObject _jHelperInfo = new JSONObject();
            HelperInfo.SerializeToJSON(ref _jHelperInfo);
            PlayerPrefs.SetString(GameApp.Instance.SelfData.AccountID.ToString() + "BattleHelper", _jHelperInfo.ToString());
        }

        if (GameApp.Instance.SelfData.GuildData != null)
        {
            // This replaces any earlier OnGetGuildDonateList listener. The level request is sent
            // from inside it after the reply arrives, whether or not the donate list call
            // succeeded.
            GameApp.Instance.MsgHandler.Listener.OnGetGuildDonateList = (WebMsg msg) =>
            {
                GetGuildDonateList respond = msg as GetGuildDonateList;
                if (respond._result)
                {
                    JSONObject jBack = new JSONObject(respond.resultJson, true);
                    JSONObject jdonatelist = jBack.GetField("donatelist");
                    donateExpDic.Clear();

                    foreach (KeyValuePair<string, string> item in jdonatelist.ToDictionary())
                    {
                        // Keys and values are parsed as ints; Dictionary.Add throws if a key
                        // repeats.
                        donateExpDic.Add(int.Parse(item.Key), int.Parse(item.Value));
                    }
                    List<int> nowtype = donateExpDic.Keys.ToList();
                    for (int i = 0; i < nowtype.Count; i++)
                    {
                        battleData.donateExpDic.Add(nowtype[i], donateExpDic[nowtype[i]]);
                    }
                }
                // Guild battles remember the level ID and check the level group data first; while
                // CanEnterGuildBattle is false nothing is sent.
                if (GameApp.Instance.SelfData.IsGuildBattle)
                {
                    LeveLID = battleData.LevelID;
                    GameApp.Instance.MsgHandler.Listener.OnGetLevelGroupData = OnMsgGetLevelGroupData;
                    GameApp.Instance.MsgHandler.Listener.OnEnterGuildLevel = _OnEnterLevel;
                    if (CanEnterGuildBattle == true)
                    {
						GameApp.Instance.MsgHandler.GetLevelGroupData();
                    }
                }
                else
                {
					GameApp.Instance.MsgHandler.Listener.OnEnterLevel = _OnEnterLevel;
					GameApp.Instance.MsgHandler.EnterLevel(battleData.LevelID , CurrentGroupID, HelperID, pvpType);
				}
            };
            GameApp.Instance.MsgHandler.GetGuildDonateList();
        }
        else
        {
            GameApp.Instance.MsgHandler.Listener.OnEnterLevel = _OnEnterLevel;
            GameApp.Instance.MsgHandler.EnterLevel(battleData.LevelID , CurrentGroupID, HelperID, pvpType);
        }
    }
    /// <summary>
    /// Requests the guild donate list when an IsHaveGuild reply reports success.
    /// </summary>
    void GuildDonate(WebMsg msg)
    {
        IsHaveGuild havedt = msg as IsHaveGuild;
        if (havedt._result)
        {
            GameApp.Instance.MsgHandler.GetGuildDonateList();
        }
    }
    /// <summary>
    /// Closing the box pops the top page and allows another guild battle attempt.
    /// </summary>
    void showAlreadyFinishLevelMsgBox()
    {
        UIMessageBox.Show(Instance.PageManager.GetTopPage().PagePanel,
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5061131)),
            MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)),
           () =>
           {
               Instance.PageManager.PopPage();
               CanEnterGuildBattle = true;
           });
    }
    /// <summary>
    /// Finds the level's group by LeveLID / 100 (level 70012 is in group 700), which must already
    /// be in levelDataDic, and blocks entry if that level's StartCount is 1. Otherwise it sends
    /// EnterGuildLevel with an empty helper ID.
    /// </summary>
    void OnMsgGetLevelGroupData(WebMsg msg)
    {
        List<LevelData> datalist = GameApp.Instance.MsgHandler.levelDataDic[LeveLID / 100];
        for (int i = 0; i < datalist.Count; i++)
        {
            if (datalist[i].LevelID == LeveLID && datalist[i].StartCount == 1)
            {
                CanEnterGuildBattle = false;
                break;
            }
        }
        if (CanEnterGuildBattle == true)
        {
            GameApp.Instance.MsgHandler.EnterGuildLevel(LeveLID, CurrentGroupID, string.Empty,Pvp.PvpType.GuildBattle);
        }
        else
        {
            RemoveUILoadingBox("enterBattle");
            showAlreadyFinishLevelMsgBox();
        }
    }

    /// <summary>
    /// Appends the language suffix: _cn for CN, _en for EN, and _tw for TW and every other
    /// language. Example: "win" in EN gives "win_en".
    /// </summary>
    public string SFXLanguage(string sfxName)
    {
        string sfx = sfxName;
        if (CommonData.lang == CommonData.Lang.TW)
        {
            sfx = sfxName + "_tw";
        }
        else if (CommonData.lang == CommonData.Lang.CN)
        {
            sfx = sfxName + "_cn";
        }
        else if (CommonData.lang == CommonData.Lang.EN)
        {
            sfx = sfxName + "_en";
        }
        else
        {
            sfx = sfxName + "_tw";
        }
        return sfx;
    }

    /// <summary>
    /// Shared reply handler for EnterLevel and EnterGuildLevel. Any error code removes the
    /// enterBattle loading box and stops. On success it records boss HP for guild battles, advances
    /// the tutorial, frees audio and card assets, marks the helper as friend or stranger, stores
    /// the instance and loads FightingPage after the loading texture and fade-out.
    /// </summary>
    void _OnEnterLevel(WebMsg msg)
    {
        if (msg.ErrorCode == 0)
        {
            if (GameApp.Instance.SelfData.IsGuildBattle)
            {
                EnterGuildLevelMsg em = (EnterGuildLevelMsg)msg;
                // A guild reply with _result false shows a message box and stops before anything
                // else changes.
                if (!em._result)
                {
                    RemoveUILoadingBox("enterBattle");
                    UIMessageBox.Show(Instance.PageManager.GetTopPage().PagePanel,
                       MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
                       MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5061115)),
                       MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)),
                       null);
                    return;
                }
                // Boss HP is read per round: round i takes the first m_MissionParams[2] values of
                // list i in jBossHp. Example: two rounds with counts 1 and 3 give [[hp], [hp, hp,
                // hp]].
                List<List<float>> RoundBossHp = new List<List<float>>();
                JSONObject jBasicsHp = em.jBossHp;
                for (int i = 0; i < CommonData.Instance.LevelTable.Data[GameApp.Instance.SelfData.LevelInstance.m_InfoID].m_Rounds.Count; i++)
                {
                    List<float> hpList = new List<float>();
                    int bossNumtemp = CommonData.Instance.LevelTable.Data[GameApp.Instance.SelfData.LevelInstance.m_InfoID].m_Rounds[i].m_MissionParams[2];

                    JSONObject BossNum = jBasicsHp.list[i];
                    for (int j = 0; j < bossNumtemp; j++)
                    {
                        JSONObject jBossHp = BossNum.list[j];
                        hpList.Add(jBossHp.l);
                    }
                    RoundBossHp.Add(hpList);
                }
                // Stored under RoundBossHpObj for the fight scene; LeaveBattle sends it back for
                // guild battles and BattleEnd removes it.
                CrossSceneDataModel.Instance.ListListTable["RoundBossHpObj"] = RoundBossHp;
            }
            CourseManager.Instance.NextStepForSendMessage();
        }
        if (msg.ErrorCode != 0)
        {
            RemoveUILoadingBox("enterBattle");
            return;
        }
        // The following steps run only when ErrorCode is 0.
        if (CourseManager.Instance != null && CourseManager.Instance.TrainingEnable)
        {

            // TrainingBattleIndex is the 1-based position of this level's group in the training
            // group list; a group not in the list gives IndexOf -1, so 0.
            List<int> levelGroupDicIDList = CommonData.Instance.GameSettings.GetTrainingLevelGroupID(GameApp.Instance.PlayerTrainingDataKey);
            int levelGroupID = CommonData.Instance.LevelTable.Data[GameApp.Instance.SelfData.LevelInstance.m_InfoID].LevelGroupID;
            int battleIndex = levelGroupDicIDList.IndexOf(levelGroupID);
            CourseManager.TrainingBattleIndex = battleIndex + 1;
        }
        // Saved state is cleared and asset loads cancelled before the scene switch; audio and card
        // assets are unloaded and a garbage collection forced before the battle scene loads.
        TELRIRELMainController.ClearSave();
        ABAssetModel.CancelAll();
        // Unity 的 Bug，載入無版權音樂會造成記憶體位址上限
        GameAudioManager.StopMusic();
        GameAudioManager.UnloadSoundAssets();
        GameAudioManager.UnloadMusicAssets();
        CardButton.AssetModel.UnloadAllAsset(true);
        System.GC.Collect();
        // Stored helpers are cleared, and the chosen helper's type is recomputed from whether the
        // friend list contains its ID.
        GameApp.Instance.SelfData.Helpers.Clear();
        if (GameApp.Instance.SelfData.LevelInstance.m_Helper != null)
        {
            string id = GameApp.Instance.SelfData.LevelInstance.m_Helper.ID;
            GameApp.Instance.SelfData.LevelInstance.m_Helper.Type = (GameApp.Instance.SelfData.Friends.Find(id) == null ? ContactType.Stranger : ContactType.Friend);
        }
        CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;
        // BattleState starts at 0 for the fight scene.
        CrossSceneDataModel.Instance.intTable["BattleState"] = 0;
        // The second argument tells SetLoadingTexture whether this level is a training level.
        CommonData.SetLoadingTexture(() =>
        {
            CameraFadeInOut.Instance.FadeOut(() =>
            {
                Application.LoadLevel("FightingPage");
            });
        }, CommonData.Instance.GameSettings.IsTrainingLevelID(GameApp.Instance.SelfData.LevelInstance.m_InfoID));
    }


    /// <summary>
    /// Sweeps a level times over through MessageHandler. Before the call it snapshots level and exp
    /// and zeroes BattleDropMoney. In the reply, callBack always runs first, 70 frames late when
    /// isDisposable. A failure then shows a message box and stops; success fills or pushes
    /// WipeOutPage with the rewards and stores the instance and all dropped cards in
    /// CrossSceneDataModel.
    /// </summary>
    public void WipeOut(int levelId, int times, int type, int Level, GameObject parent, Card dropCard, int dropneedamount, System.Action callBack, bool spendMoney = false, bool isDisposable = false)
    {
        var crossSceneData = CrossSceneDataModel.Instance;
        crossSceneData.intTable["bfLeaveBattleLV"] = PlayerData.Instance.Level;
        crossSceneData.intTable["bfLeaveBattleExp"] = PlayerData.Instance.Exp;
        crossSceneData.intTable["BattleDropMoney"] = 0;
        MessageHandler.Instance.WipeOut(levelId, times, spendMoney, (result, msg, instance, rewards) =>
        {
            if (isDisposable)
            {
                CDaemon.CallAfterFrames(70, () =>
                {
                    callBack();
                });
            }
            else
            {
                callBack();
            }
            if (result)
            {
                var handler = GameApp.Instance.MsgHandler;
                handler.sendResponse(true);
            }
            else
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5000081);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PageManager.GetTopPage().PagePanel, (System.Action)null);
                return;
            }

            wipeout = false;
            RaidsTimes = times;
            // Reuses WipeOutPage when it is the last entry of spritePage, matched by its ToString
            // text; otherwise a new one is pushed.
            if (PageManager.spritePage[PageManager.spritePage.Count - 1].ToString() == "WipeOutPage(Clone) (WipeOutPage)")
            {
                var wipeoutPage = GameObject.Find("WipeOutPage(Clone)").gameObject.GetComponent<WipeOutPage>();
                wipeoutPage.GetComponent<WipeOutPage>().MakeWipeOutItem(instance, rewards, Level, levelId, type, dropCard, dropneedamount, isDisposable);
            }
            else
            {
                UIPageManager.UIPage page = PageManager.PushPage("WipeOutPage");
                page.GetComponent<WipeOutPage>().MakeWipeOutItem(instance, rewards, Level, levelId, type, dropCard, dropneedamount, isDisposable);
            }

            RefreshUserInfo();

            List<Card> cards = new List<Card>();
            // Each reward entry is one run's card list; they are flattened into a single list.
            rewards.ForEach(reward => cards.AddRange(reward));

            crossSceneData.objectTable["BattleInstance"] = instance;
            crossSceneData.objectTable["BattleDropCards"] = cards;
        });
    }

    #region -- LeaveBattle ------------------------------------------
    /// <summary>
    /// Reports the result the fight scene left in CrossSceneDataModel. BattleLeavelResult must
    /// exist and is a win only when it equals 1; BattleDrop, ChestDrop and RandomMobDrop must exist
    /// too, while the counters default to 0 when missing. Guild battles call LeaveGuildLevel with
    /// the level ID, boss HP and give-up flag; others call LeaveLevel.
    /// </summary>
    void LeaveBattle()
    {
		// The guild key string is reset on every leave.
		Influence.GuildKeysValue = string.Empty;

        bool LeaveBattleResult = CrossSceneDataModel.Instance.intTable["BattleLeavelResult"] == 1;
        List<int> dropEquipmentList = (List<int>)CrossSceneDataModel.Instance.objectTable["BattleDrop"];
        List<int> dropChestList = (List<int>)CrossSceneDataModel.Instance.objectTable["ChestDrop"];
        List<int> dropMobList = (List<int>)CrossSceneDataModel.Instance.objectTable["RandomMobDrop"];
        int dropMoney = CrossSceneDataModel.Instance.intTable.ContainsKey("DropMoney") ? CrossSceneDataModel.Instance.intTable["DropMoney"] : 0;
        int reviveCount = CrossSceneDataModel.Instance.intTable.ContainsKey("ReviveCount") ? CrossSceneDataModel.Instance.intTable["ReviveCount"] : 0;
        int killCount = CrossSceneDataModel.Instance.intTable.ContainsKey("KillCount") ? CrossSceneDataModel.Instance.intTable["KillCount"] : 0;
        int comboCount = CrossSceneDataModel.Instance.intTable.ContainsKey("MaxCombo") ? CrossSceneDataModel.Instance.intTable["MaxCombo"] : 0;
        int levelLeftHP = CrossSceneDataModel.Instance.intTable.ContainsKey("BattleStar") ? CrossSceneDataModel.Instance.intTable["BattleStar"] : 0;
        int totalHarm = CrossSceneDataModel.Instance.intTable.ContainsKey("TotalDamage") ? CrossSceneDataModel.Instance.intTable["TotalDamage"] : 0;
        int levelId = CrossSceneDataModel.Instance.intTable.ContainsKey("LevelID") ? CrossSceneDataModel.Instance.intTable["LevelID"] : 0;

        // Group-cleared state is captured before reporting; when the level is not in the table,
        // bfLevelGroupClear keeps whatever it held before.
        LevelInfo info = CommonData.Instance.LevelTable.Data.ContainsKey(GameApp.Instance.SelfData.LevelInstance.m_InfoID) ? CommonData.Instance.LevelTable.Data[GameApp.Instance.SelfData.LevelInstance.m_InfoID] : null;
        if (info != null)
        {
            bfLevelGroupClear = GameApp.Instance.SelfData.IsLevelGroupClear(info.LevelGroupID);
        }

        if (GameApp.Instance.SelfData.LevelInstance.m_Helper != null)
        {
            string id = GameApp.Instance.SelfData.LevelInstance.m_Helper.ID;
            GameApp.Instance.SelfData.LevelInstance.m_Helper.Type = (GameApp.Instance.SelfData.Friends.Find(id) == null ? ContactType.Stranger : ContactType.Friend);
        }
        CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;
        // Level and exp are recorded before the server reply updates them.
        CrossSceneDataModel.Instance.intTable["bfLeaveBattleLV"] = GameApp.Instance.SelfData.Level;
        CrossSceneDataModel.Instance.intTable["bfLeaveBattleExp"] = GameApp.Instance.SelfData.Exp;

        if (GameApp.Instance.SelfData.IsGuildBattle)
        {
            GameApp.Instance.MsgHandler.Listener.OnLeaveGuildLevel = _OnLeaveGuildBattle;
            // Use list reference to save memory in order to decrease garbage in the server.
            List<List<int>> drop = ExtendList.Combine(dropEquipmentList, dropChestList, dropMobList);
			// Give-up is signalled only by the presence of the isGuildGiveUp key, which is then
			// removed so it is not sent again.
			int isGuildGiveUp = CrossSceneDataModel.Instance.intTable.ContainsKey("isGuildGiveUp") ? 1 : 0;
			CrossSceneDataModel.Instance.intTable.Remove("isGuildGiveUp");
            
			GameApp.Instance.MsgHandler.LeaveGuildLevel(LeaveBattleResult, drop,
                                                  levelId, dropMoney, reviveCount,
                                                  killCount, comboCount, levelLeftHP,
                                                  totalHarm, CrossSceneDataModel.Instance.ListListTable["RoundBossHpObj"], isGuildGiveUp);
        }
        else
        {
            GameApp.Instance.MsgHandler.Listener.OnLeaveLevel = _OnLeaveBattle;
            // Use list reference to save memory in order to decrease garbage in the server.
            List<List<int>> drop = ExtendList.Combine(dropEquipmentList, dropChestList, dropMobList);
            GameApp.Instance.MsgHandler.LeaveLevel(LeaveBattleResult, drop,
                                                   dropMoney, reviveCount,
                                                   killCount, comboCount, levelLeftHP,
                                                   totalHarm);
        }
    }

    /// <summary>
    /// Refreshes badges and user info, stores the dropped cards and money from the reply and works
    /// out whether this battle newly cleared the level group. Completed and uncompleted replies
    /// both route through LeaveFighting and then BattleEnd; uncompleted ones also reset the Skip
    /// keys when new bulletins wait outside training.
    /// </summary>
    void _OnLeaveBattle(WebMsg msg)
    {
        TELRIRELMainController.ClearSave();
        RefreshUserInfo();
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Battle);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Elite);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.ActBattle);
        CrossSceneDataModel.Instance.intTable.Remove("BattleLeavelResult");

        LeaveLevelMsg m = (LeaveLevelMsg)msg;
        CrossSceneDataModel.Instance.objectTable["BattleDropCards"] = m.m_CardList;
        CrossSceneDataModel.Instance.intTable["BattleDropMoney"] = m.m_DropMoney;

        // BattleGroupNewClear is written only when the group was not cleared before, as 1 when it
        // is cleared now; the reply's level must be in LevelTable.
        if (!bfLevelGroupClear)
        {
            LevelInfo info = CommonData.Instance.LevelTable.Data.ContainsKey(m.m_LevelID) ? CommonData.Instance.LevelTable.Data[m.m_LevelID] : null;
            CrossSceneDataModel.Instance.intTable["BattleGroupNewClear"] = GameApp.Instance.SelfData.IsLevelGroupClear(info.LevelGroupID) ? 1 : 0;
        }

        if (m.m_Completed)
        {
            LeaveFighting();
            BattleEnd();
        }
        else
        {
            if (GameApp.Instance.ActivityData.BulletinsDirty == true && !(CourseManager.Instance != null && CourseManager.Instance.TrainingEnable))
            {
                PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipGTip");
                PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipETip");
                PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipITapjoyAD");
                PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipADColonyMediator");
            }
            LeaveFighting();
            BattleEnd();
        }
    }
    /// <summary>
    /// Guild version of _OnLeaveBattle: it also resets LevelCamp to 0 but stores no dropped cards
    /// or money.
    /// </summary>
    void _OnLeaveGuildBattle(WebMsg msg)
    {
        GameApp.Instance.SelfData.LevelCamp = 0;
        TELRIRELMainController.ClearSave();
        RefreshUserInfo();
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Battle);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Elite);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.ActBattle);
        CrossSceneDataModel.Instance.intTable.Remove("BattleLeavelResult");

        LeaveGuildLevelMsg m = (LeaveGuildLevelMsg)msg;
        if (!bfLevelGroupClear)
        {
            LevelInfo info = CommonData.Instance.LevelTable.Data.ContainsKey(m.m_LevelID) ? CommonData.Instance.LevelTable.Data[m.m_LevelID] : null;
            CrossSceneDataModel.Instance.intTable["BattleGroupNewClear"] = GameApp.Instance.SelfData.IsLevelGroupClear(info.LevelGroupID) ? 1 : 0;
        }

        if (m.m_Completed)
        {
            LeaveFighting();
            BattleEnd();
        }
        else
        {
            if (GameApp.Instance.ActivityData.BulletinsDirty == true && !(CourseManager.Instance != null && CourseManager.Instance.TrainingEnable))
            {
                PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipGTip");
                PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipETip");
                PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipITapjoyAD");
                PlayerPrefs.DeleteKey(PlayerData.Instance.AccountID + "_SkipADColonyMediator");
            }
            LeaveFighting();
            BattleEnd();
        }
    }

    /// <summary>
    /// Removes the per-battle keys once routing is done; LeaveFighting must run first because it
    /// reads BattleInstance.
    /// </summary>
    void BattleEnd()
    {
        CrossSceneDataModel.Instance.objectTable.Remove("BattleInstance");
        CrossSceneDataModel.Instance.objectTable.Remove("BattleDropCards");
        CrossSceneDataModel.Instance.objectTable.Remove("BattleDrop");
        CrossSceneDataModel.Instance.intTable.Remove("DropMoney");
        CrossSceneDataModel.Instance.ListListTable.Remove("RoundBossHpObj");
        CrossSceneDataModel.Instance.stringTable.Remove("GuildBackType");
    }

    /// <summary>
    /// Account ID plus an underscore, the prefix of the BattleRoundPage keys read and written here.
    /// </summary>
    string prefix
    {
        get { return string.Format("{0}_", GameApp.Instance.SelfData.AccountID); }
    }

    /// <summary>
    /// Init-end callback of the event-range BattleRoundPage: opens level info for group m_ID / 100,
    /// so level 600123 gives 6001.
    /// </summary>
    void OnOpenActivityPageEndForLevel()
    {
        m_LastActivityPage.ShowLevelInfoPage(Instance.CurrentLevel.Info.m_ID / 100, Instance.CurrentLevel.Info.LevelGroupID);
    }
    /// <summary>
    /// Retry version: also opens raids while daily plays remain, using the last digit minus one as
    /// index, so level 600123 opens index 2. Plays left are maxActivityRound of the VIP level minus
    /// this group's daily pass count.
    /// </summary>
    void OnOpenActivityPageEndForRetry()
    {
        m_LastActivityPage.ShowLevelInfoPage(Instance.CurrentLevel.Info.m_ID / 100, Instance.CurrentLevel.Info.LevelGroupID);

        int canPlayCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxActivityRound;
        int restTimes = canPlayCount - GameApp.Instance.SelfData.dailyActivityPassCount[Instance.CurrentLevel.Info.LevelGroupID];
        if (restTimes > 0)
        {
            m_LastActivityPage.ShowRaidsPageForActivity(Instance.CurrentLevel.Info.m_ID % 10 - 1);
        }
    }

    /// <summary>
    /// Routes back into the lobby after a battle. It refreshes mail, rebuilds CurrentLevelGroup
    /// from the saved group ID and, when BattleInstance exists, switches on
    /// FightingFinish.LeaveBattleStageID: 0 main page, 1 level list, 2 retry, 3 next level, 4 to 6
    /// fixed tabs. Without an instance it handles stages 8 and 9, the skill demo returns, or gift
    /// events through CheckPage. The stage is reset to 0 at the end.
    /// </summary>
    void LeaveFighting()
    {
        GameApp.Instance.MsgHandler.GetPersonalInbox((WebMsg result) =>
        {
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
        });

        Instance.CurrentLevelGroup = new LevelGroup
        {
            Info = CommonData.Instance.LevelGroupTable.GetInfo(GameApp.Instance.SelfData.LevelGroupID),
            Status = LevelStatus.Enabled
        };
        // CurrentLevel is rebuilt from the level info of the battle instance.
        if (CrossSceneDataModel.Instance.objectTable.ContainsKey("BattleInstance"))
        {
            Game.Instance instance = (Game.Instance)CrossSceneDataModel.Instance.objectTable["BattleInstance"];
            Instance.CurrentLevel = new Level
            {
                Info = CommonData.Instance.LevelTable.FindLevelInfo(instance.m_InfoID),
                Status = LevelStatus.Enabled
            };
            LevelGroup battleLevelGroup = new LevelGroup()
            {
                Info = CommonData.Instance.LevelGroupTable.GetInfo(Instance.CurrentLevel.LevelGroupInfo.m_ID),
                Status = LevelStatus.Enabled
            };
            int type = battleLevelGroup.Info.Type;
            // Level ID ranges pick the page family: [600000, 700000) first event range, [700000,
            // 800000) second, [800000, 900000) third, [300000, 400000) normal. Example: 712345 is
            // in the second event range.
            bool isEventPage = Instance.CurrentLevel.Info.m_ID >= 600000 && Instance.CurrentLevel.Info.m_ID < 700000;
            bool isEventPage2 = Instance.CurrentLevel.Info.m_ID >= 700000 && Instance.CurrentLevel.Info.m_ID < 800000;
            bool isEventPage3 = Instance.CurrentLevel.Info.m_ID >= 800000 && Instance.CurrentLevel.Info.m_ID < 900000;
            bool isNormalPage = Instance.CurrentLevel.Info.m_ID >= 300000 && Instance.CurrentLevel.Info.m_ID < 400000;

            topFrame.bDestoryMainPageModel = true;

            switch (FightingFinish.LeaveBattleStageID)
            {
                case 0:
                    {
                        // Stage 0 also ends legend PvE mode.
                        if (LegendPVEManager.Instance.isLegendPVE)
                        {
                            LegendPVEManager.Instance.isLegendPVE = false;
                        }
                        upm.PushPage("MainPage");
                    }
                    break;
                case 1:
                    {
                        Instance.CurrentLevelGroup = new LevelGroup
                        {
                            Info = CommonData.Instance.LevelGroupTable.GetInfo(GameApp.Instance.SelfData.LevelGroupID),
                            Status = LevelStatus.Enabled
                        };
                        if (isEventPage)
                        {
                            m_LastActivityPage = upm.PushPage("BattleRoundPage") as BattleRoundPage;
                            m_LastActivityPage.IsPopPage = false;
                            m_LastActivityPage.m_EventUIInitEnd = OnOpenActivityPageEndForLevel;
                        }
                        else if (isEventPage2)
                        {
                            // The second event range waits for level group data;
                            // OnMsgGetLevelGroupDataForLevel then chooses the page.
                            GameApp.Instance.MsgHandler.Listener.OnGetLevelGroupData = OnMsgGetLevelGroupDataForLevel;
                            GameApp.Instance.MsgHandler.GetLevelGroupData();
                        }
                        else if (isEventPage3)
                        {
                            SpecialTimeBossChoicePage.IsShowLevelInfo = false;
                            specialTimeBossMainPage = (SpecialTimeBossMainPage)Instance.PageManager.PushPage("SpecialTimeBossMainPage");
                        }
                        else if (isNormalPage)
                        {
                            BattleRoundPage page = Instance.PageManager.PushPage("BattleRoundPage") as BattleRoundPage;
                            page.IsPopPage = false;
                        }
                        else
                        {
                            BattleRoundPage page = upm.PushPage("BattleRoundPage") as BattleRoundPage;
                            page.IsPopPage = false;
                        }
                    }
                    break;
                case 2:
                    {
                        if (isEventPage)
                        {
                            m_LastActivityPage = upm.PushPage("BattleRoundPage") as BattleRoundPage;
                            m_LastActivityPage.IsPopPage = false;
                            m_LastActivityPage.m_EventUIInitEnd = OnOpenActivityPageEndForRetry;
                        }
                        else if (isEventPage2)
                        {
                            GameApp.Instance.MsgHandler.Listener.OnGetLevelGroupData = OnMsgGetLevelGroupDataForRetry;
                            GameApp.Instance.MsgHandler.GetLevelGroupData();
                        }
                        else if (isEventPage3)
                        {
                            SpecialTimeBossChoicePage.IsShowLevelInfo = false;
                            specialTimeBossMainPage = (SpecialTimeBossMainPage)Instance.PageManager.PushPage("SpecialTimeBossMainPage");
                        }
                        else
                        {
                            // Retry for non-event levels restores the current group by the
                            // EnterBattleLGID saved in EnterBattle, according to group type: 0
                            // camp list (camp from BattleRoundPage_Camp), 2 activity groups, 3
                            // single groups, 7 legend groups. Other types push no page.
                            switch (type)
                            {
                                case 0:
                                    object[] levelGroupData = GetComponent<UIDataProvider>().getData(new object[] {
                                     0, PlayerPrefs.GetInt (this.prefix + "BattleRoundPage_Camp", 0), false
                                 });
                                    foreach (object levelGroup2 in levelGroupData)
                                    {
                                        if ((levelGroup2 as LevelGroup).Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLGID"))
                                        {
                                            Instance.CurrentLevelGroup = levelGroup2 as LevelGroup;
                                        }
                                    }
                                    RaidsPage gpage = upm.PushPage("RaidsPage") as RaidsPage;
                                    gpage.IsPopPage = false;
                                    break;
                                case 2:
                                    bool ispageExsit = false;
                                    object[] canRaids = GetComponent<UIDataProvider>().getData(new object[] {
                                     2, 0, false
                                 });

                                    // Type 2 only returns to RaidsPage when the group is still the
                                    // first parameter of a LevelGroup activity; otherwise it goes
                                    // to MainPage.
                                    foreach (object levelGroup in canRaids)
                                    {
                                        if ((levelGroup as LevelGroup).Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLGID"))
                                        {
                                            foreach (Activity activity in GameApp.Instance.ActivityData.GetTypeOfActivities(ActivityType.LevelGroup))
                                            {
                                                if (activity.Info.m_Parameters[0] == (levelGroup as LevelGroup).Info.m_ID)
                                                {
                                                    Instance.CurrentLevelGroup = levelGroup as LevelGroup;
                                                    ispageExsit = true;
                                                }
                                            }
                                        }
                                    }
                                    if (ispageExsit)
                                    {
                                        RaidsPage gpage2 = upm.PushPage("RaidsPage") as RaidsPage;
                                        gpage2.IsPopPage = false;
                                    }
                                    else
                                    {
                                        upm.PushPage("MainPage");
                                    }
                                    break;
                                case 3:
                                    object[] singleData = GetComponent<UIDataProvider>().getData(new object[] {
                                     3, 0, false
                                 });
                                    foreach (object levelGroup3 in singleData)
                                    {
                                        if ((levelGroup3 as LevelGroup).Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLGID"))
                                        {
                                            Instance.CurrentLevelGroup = levelGroup3 as LevelGroup;
                                        }
                                    }
                                    RaidsPage gpage3 = upm.PushPage("RaidsPage") as RaidsPage;
                                    gpage3.IsPopPage = false;

                                    break;
                                case 7:
                                    object[] LegendData = GetComponent<LegendPageDataProvider>().getData(new object[] { });
                                    foreach (object legendGroup in LegendData)
                                    {
                                        if ((legendGroup as LevelGroup).Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLGID"))
                                        {
                                            Instance.CurrentLevelGroup = legendGroup as LevelGroup;
                                        }
                                    }
                                    RaidsPage gpage4 = upm.PushPage("RaidsPage") as RaidsPage;
                                    gpage4.IsPopPage = false;

                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    break;
                case 3:
                    {
                        if (isEventPage)
                        {
                            ActivityPage page = upm.PushPage("ActivityPage") as ActivityPage;
                            page.ShowLevelInfoPage(Instance.CurrentLevel.Info.m_ID / 100, Instance.CurrentLevel.Info.LevelGroupID);
                            int canPlayCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxActivityRound;
                            int restTimes = canPlayCount - GameApp.Instance.SelfData.dailyActivityPassCount[Instance.CurrentLevel.Info.LevelGroupID];
                            if (restTimes > 0)
                            {
                                // Raid index in the first event range: the last digit as is below
                                // 6, the last digit minus one from 6 up. Example: 600124 opens
                                // index 4 and 600127 opens index 6.
                                if (Instance.CurrentLevel.Info.m_ID % 10 < 6)
                                {
                                    page.ShowRaidsPageForActivity(Instance.CurrentLevel.Info.m_ID % 10);
                                }
                                else
                                {
                                    page.ShowRaidsPageForActivity(Instance.CurrentLevel.Info.m_ID % 10 - 1);
                                }
                            }
                        }
                        else if (isEventPage2)
                        {
                            // Next level in the second event range moves to m_ID + 1 when that
                            // level exists, then waits for level group data.
                            if (CommonData.Instance.LevelTable.Data.ContainsKey(Instance.CurrentLevel.Info.m_ID + 1))
                            {
                                int levelID = Instance.CurrentLevel.Info.m_ID + 1;
                                Instance.CurrentLevel = new Level
                                {
                                    Info = CommonData.Instance.LevelTable.FindLevelInfo(levelID),
                                    Status = LevelStatus.Enabled
                                };
                            }
                            GameApp.Instance.MsgHandler.Listener.OnGetLevelGroupData = OnMsgGetLevelGroupDataForNext;
                            GameApp.Instance.MsgHandler.GetLevelGroupData();
                        }
                        else
                        {
                            switch (type)
                            {
                                case 0:
                                    object[] levelGroupData = GetComponent<UIDataProvider>().getData(new object[] {
                                         0, PlayerPrefs.GetInt (this.prefix + "BattleRoundPage_Camp", 0), false
                                     });
                                    foreach (object levelGroup2 in levelGroupData)
                                    {
                                        if ((levelGroup2 as LevelGroup).Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLGID"))
                                        {
                                            Instance.CurrentLevelGroup = levelGroup2 as LevelGroup;
                                        }
                                    }
                                    // Finds the saved EnterBattleLevelID in the group's list and
                                    // moves CurrentLevel to the entry after it; the last entry, or
                                    // an ID not in the list, leaves CurrentLevel as the battle's
                                    // level. Example: list [101, 102, 103] with 102 saved gives
                                    // 103.
                                    int arrayNumber = 0;
                                    foreach (Level Instancelevel in Instance.CurrentLevelGroup.LevelList)
                                    {
                                        if (Instancelevel.Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLevelID") && arrayNumber < Instance.CurrentLevelGroup.LevelList.Count - 1)
                                        {
                                            Instance.CurrentLevel = Instance.CurrentLevelGroup.LevelList[arrayNumber + 1];
                                        }
                                        arrayNumber++;
                                    }
                                    RaidsPage gpage = upm.PushPage("RaidsPage") as RaidsPage;
                                    gpage.IsPopPage = false;
                                    break;
                                case 2:
                                    bool isPageExist = false;
                                    object[] canRaids = GetComponent<UIDataProvider>().getData(new object[] {
                                         2, 0, false
                                     });

                                    foreach (object levelGroup in canRaids)
                                    {
                                        if ((levelGroup as LevelGroup).Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLGID"))
                                        {
                                            foreach (Activity activity in GameApp.Instance.ActivityData.GetTypeOfActivities(ActivityType.LevelGroup))
                                            {
                                                if (activity.Info.m_Parameters[0] == (levelGroup as LevelGroup).Info.m_ID)
                                                {
                                                    Instance.CurrentLevelGroup = levelGroup as LevelGroup;
                                                    isPageExist = true;
                                                }
                                            }
                                        }
                                    }
                                    if (isPageExist)
                                    {
                                        int arrayNumber2 = 0;
                                        foreach (Level Instancelevel in Instance.CurrentLevelGroup.LevelList)
                                        {
                                            if (Instancelevel.Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLevelID") && arrayNumber2 < Instance.CurrentLevelGroup.LevelList.Count - 1)
                                            {
                                                Instance.CurrentLevel = Instance.CurrentLevelGroup.LevelList[arrayNumber2 + 1];
                                            }
                                            arrayNumber2++;
                                        }
                                        RaidsPage gpage2 = upm.PushPage("RaidsPage") as RaidsPage;
                                        gpage2.IsPopPage = false;
                                    }
                                    else
                                    {
                                        upm.PushPage("MainPage");
                                    }
                                    break;
                                case 3:
                                    object[] singleData = GetComponent<UIDataProvider>().getData(new object[] {
                                         3, 0, false
                                     });
                                    foreach (object levelGroup3 in singleData)
                                    {
                                        if ((levelGroup3 as LevelGroup).Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLGID"))
                                        {
                                            Instance.CurrentLevelGroup = levelGroup3 as LevelGroup;
                                        }
                                    }
                                    int arrayNumber3 = 0;
                                    foreach (Level Instancelevel in Instance.CurrentLevelGroup.LevelList)
                                    {
                                        if (Instancelevel.Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLevelID") && arrayNumber3 < Instance.CurrentLevelGroup.LevelList.Count - 1)
                                        {
                                            Instance.CurrentLevel = Instance.CurrentLevelGroup.LevelList[arrayNumber3 + 1];
                                        }
                                        arrayNumber3++;
                                    }
                                    RaidsPage gpage3 = upm.PushPage("RaidsPage") as RaidsPage;
                                    gpage3.IsPopPage = false;

                                    break;
                                case 7:
                                    int arrayNumber4 = 0;
                                    object[] LegendData = GetComponent<LegendPageDataProvider>().getData(new object[] { });
                                    foreach (object legendGroup in LegendData)
                                    {
                                        if ((legendGroup as LevelGroup).Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLGID"))
                                        {
                                            Instance.CurrentLevelGroup = legendGroup as LevelGroup;
                                        }
                                    }
                                    foreach (Level Instancelevel in Instance.CurrentLevelGroup.LevelList)
                                    {
                                        if (Instancelevel.Info.m_ID == PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "EnterBattleLevelID") && arrayNumber4 < Instance.CurrentLevelGroup.LevelList.Count - 1)
                                        {
                                            Instance.CurrentLevel = Instance.CurrentLevelGroup.LevelList[arrayNumber4 + 1];
                                        }
                                        arrayNumber4++;
                                    }
                                    RaidsPage gpage4 = upm.PushPage("RaidsPage") as RaidsPage;
                                    gpage4.IsPopPage = false;

                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    break;
                case 4:
                    {
                        // Stages 4 to 6 open fixed top-frame tabs by name, and stage 7 does
                        // nothing.
                        CheckGoToPage("ContingentPage");
                    }
                    break;
                case 5:
                    {
                        CheckGoToPage("GachaPage");
                    }
                    break;
                case 6:
                    {
                        CheckGoToPage("PeddlerPage");
                    }
                    break;
                case 7:
                    break;
                default:
                    break;
            }
        }
        else if (FightingFinish.LeaveBattleStageID == 8)
        {
            // Stage 8 returns to the real-time PvP page.
            RealTimePage page = upm.PushPage("RealTimePage") as RealTimePage;
        }
        else if (FightingFinish.LeaveBattleStageID == 9) // 好友連線結束
        {
            // Stage 9 ends a friend battle: its flags are cleared, FriendsPage opens on its battle
            // info state, and a message box is shown.
            Pvp.IsFriendConnectBattle = false;
            Pvp.IsAskFriendBattle = false;
            Pvp.IsGetFriendBattle = false;
            upm.PushPage("FriendsPage");
            CrossSceneDataModel.Instance.intTable["FriendPageTopIdx"] = 1; // FriendPage pop state 2(FriendWaitingConnectPage) and push state 1(FriendBattleInfoPage)
            UIMessageBox.Show(this.PageManager.GetTopPage().PagePanel, CommonData.Instance.TranslatedString(5000031),
                CommonData.Instance.TranslatedString(5120365),
                CommonData.Instance.TranslatedString(5120363),
                () => { });
        }
        else if (CharacterSkillDemo.instance.LeaveDemoStage == CharacterSkillDemo.LeaveStageType.Atlas)
        {
            // Return from a skill demo started in the atlas: the Contingent tab opens, and one
            // frame later, if a demo card ID is set, that page is hidden and AtlasPage2 opens and
            // shows the card one frame after that. ResetValue runs at the end of the first delayed
            // step either way.
            CheckGoToPage("ContingentPage");
            ContingentPage cp = PageManager.GetPage("ContingentPage") as ContingentPage;
            CDaemon.CallAfterFrames(1, () =>
            {
                if (CharacterSkillDemo.instance.defaultCardID != string.Empty)
                {
                    topFrame.bDestoryMainPageModel = true;
                    topFrame.modelCamera.enabled = false;
                    cp.FakeHiding();
                    AtlasPage2 ap = PageManager.PushPage("AtlasPage2") as AtlasPage2;
                    CDaemon.CallAfterFrames(1, () =>
                    {
                        if (CharacterSkillDemo.instance.defaultCard != null)
                        {
                            ap.showCardClick(CharacterSkillDemo.instance.defaultCard);
                        }
                    });
                }
                CharacterSkillDemo.instance.ResetValue();
            });
        }
        else if (CharacterSkillDemo.instance.LeaveDemoStage == CharacterSkillDemo.LeaveStageType.SkillUp)
        {
            // Return from a skill-up demo: same tab, then the card info page for the demo card,
            // using the Contingent general list for paging.
            CheckGoToPage("ContingentPage");
            ContingentPage cp = PageManager.GetPage("ContingentPage") as ContingentPage;
            CDaemon.CallAfterFrames(1, () =>
            {
                if (CharacterSkillDemo.instance.defaultCardID != string.Empty)
                {
                    topFrame.bDestoryMainPageModel = true;
                    topFrame.modelCamera.enabled = false;
                    topFrame.infomodelcamera.enabled = true;
                    cp.FakeHiding();
                    UICardInfoPage ip = PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
                    ip.SetCardList(cp.GetGeneralList());
                    ip.DisplayCardInfo(PlayerData.Instance.CardAlbum[CharacterSkillDemo.instance.defaultCardID], true, true);
                }
                CharacterSkillDemo.instance.ResetValue();
            });
        }
        else
        {
            // Default path: rebuild the gift event lists and let CheckPage show one or fall back
            // to MainPage.
            SetEventGiftList();
            //只嵌入只有登入跳蒐集的 點擊立刻跳蒐集
            CheckPage(null);
        }

        // Reset so the next return starts from stage 0.
        FightingFinish.LeaveBattleStageID = 0;
    }

    /// <summary>
    /// Finds checkPage in the top frame's underlinePageNames and goes to that index; an unknown
    /// name does nothing.
    /// </summary>
    private void CheckGoToPage(string checkPage)
    {
        int Index = -1;
        string pagename = string.Empty;
        for (int i = 0; i < instance.topFrame.underlinePageNames.Length; i++)
        {
            pagename = instance.topFrame.underlinePageNames[i];
            if (pagename == checkPage)
            {
                Index = i;
                break;
            }
        }
        if (Index != -1)
        {
            instance.topFrame.GotoPage(Index);
        }
    }

    /// <summary>
    /// GuildBackType BackToMainPage sends the player to MainPage. Otherwise it counts leading
    /// levelDataDic entries whose key equals the level's group (m_ID / 100) and stops at the first
    /// other key; since keys are unique the count is 1 when the first entry is this group and 0
    /// otherwise. That count and camp 4 are saved for BattleRoundPage.
    /// </summary>
    void OnMsgGetLevelGroupDataForLevel(WebMsg msg)
    {
        if (CrossSceneDataModel.Instance.stringTable.ContainsKey("GuildBackType") && CrossSceneDataModel.Instance.stringTable["GuildBackType"] == "BackToMainPage")
        {
            upm.PushPage("MainPage");
        }
        else
        {
            int LGID = Instance.CurrentLevel.Info.m_ID / 100;
            int tempid = 0;
            foreach (KeyValuePair<int, List<LevelData>> ld in GameApp.Instance.MsgHandler.levelDataDic)
            {
                if (LGID == ld.Key)
                {
                    tempid++;
                }
                else
                {
                    break;
                }
            }
            PlayerPrefs.SetInt(this.prefix + "BattleRoundPage_GuildLevel", tempid);
            PlayerPrefs.SetInt(this.prefix + "BattleRoundPage_Camp", 4);

            BattleRoundPage page = upm.PushPage("BattleRoundPage") as BattleRoundPage;
            page.IsPopPage = false;
        }
    }
    /// <summary>
    /// Retry and next-level replies both just reopen RaidsPage with IsPopPage off.
    /// </summary>
    void OnMsgGetLevelGroupDataForRetry(WebMsg msg)
    {

        RaidsPage gpage = upm.PushPage("RaidsPage") as RaidsPage;
        gpage.IsPopPage = false;
    }
    void OnMsgGetLevelGroupDataForNext(WebMsg msg)
    {

        RaidsPage gpage = upm.PushPage("RaidsPage") as RaidsPage;
        gpage.IsPopPage = false;
    }
    #endregion
    public void HideBottomButtons(bool hide)
    {

    }

    public void DisabelBottomButton(bool disable)
    {
        topFrame.DisabelPageButton(disable);
    }
    public void DisabelBuyButtons(bool disable)
    {
        topFrame.DisableBuyButtons(disable);
    }
    public void HideBackground(bool hide)
    {
    }

    public Vector3 GetBottomPanelPostion()
    {
        return topFrame.GetBottonPageButtonPostion();
    }

    /// <summary>
    /// The loading box wrappers forward to topFrame; the identify string pairs each Show with its
    /// Remove, as with enterBattle and main/loading.
    /// </summary>
    public void ShowUILoadingBox(string identify)
    {
        topFrame.ShowUILoadingBox(identify);
    }

    public void ShowUILoadingBox(string identify, float delay)
    {
        topFrame.ShowUILoadingBox(identify, delay, false);
    }

    public void ShowUILoadingBox(string identify, float delay, bool backgroundState)
    {
        topFrame.ShowUILoadingBox(identify, delay, backgroundState);
    }

    public void RemoveUILoadingBox(string identify)
    {
        topFrame.RemoveUILoadingBox(identify);
    }

    public void RemoveUILoadingBox(string identify, UIPageEventHandler onFinish)
    {
        topFrame.RemoveUILoadingBox(identify, onFinish);
    }

    /// <summary>
    /// Installed as MsgHandler.ShowErrorDialog in Init: it removes the enterBattle loading box
    /// before showing the error on the page at the top of the stack.
    /// </summary>
    UIMessageBox ShowNetworkErrorDialog(UIMessageBoxInfo info, params Action[] callbacks)
    {
        UIPageManager.UIPage page = PageManager.Peek();
        RemoveUILoadingBox("enterBattle");
        return UIMessageBox.Show(info, page.PagePanel, callbacks);
    }

    public bool EnableMailWrite
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Stored under the shared CardSort key and HP when absent; CardSortStatic reads and writes the
    /// same key, so both always agree.
    /// </summary>
    public SortType CardSort
    {
        get
        {
            if (PlayerPrefs.HasKey("CardSort"))
            {
                return (SortType)PlayerPrefs.GetInt("CardSort");
            }
            else
            {
                return SortType.HP;
            }
        }
        set
        {
            PlayerPrefs.SetInt("CardSort", (int)value);
        }
    }

    // cache for the next page valid
    public static SortType CardSortStatic
    {
        get
        {
            if (PlayerPrefs.HasKey("CardSort"))
            {
                return (SortType)PlayerPrefs.GetInt("CardSort");
            }
            else
            {
                return SortType.HP;
            }
        }
        set
        {
            PlayerPrefs.SetInt("CardSort", (int)value);
        }
    }

    List<int> groupChangeIDs;
    /// <summary>
    /// Created on first read; assigning null makes the next read create a new empty list.
    /// </summary>
    public List<int> GroupChangeIDs
    {
        get
        {
            if (groupChangeIDs == null)
                groupChangeIDs = new List<int>();
            return groupChangeIDs;
        }
        set
        {
            groupChangeIDs = value;
        }
    }

    //	執行帳號綁定提示視窗
    public UIMessageBox ShowBindAccountDialog()
    {

        // Confirm pops back to the root page, opens SystemPage and enables the bottom buttons
        // again; cancel only enables them. The box is then moved to z -55.
        UIMessageBox msgBox = UIMessageBox.Show(PageManager.GetTopPage().PagePanel, MainUIGeneral.FormatString(5001088), //帳號綁定建議
			MainUIGeneral.FormatString(5001089),
			MainUIGeneral.FormatString(5001090), () =>
            {
                PageManager.PopPagesTo(0);
                PageManager.PushPage("SystemPage");
                DisabelBottomButton(false);
            },
			MainUIGeneral.FormatString(5000023),
			() =>
            {
                DisabelBottomButton(false);
            }
        );
        msgBox.SetContentPivot(UIWidget.Pivot.TopLeft);
        Vector3 vec = msgBox.transform.localPosition;
        vec.z = -55f;
        msgBox.transform.localPosition = vec;
        return msgBox;
    }

    // 執行Logout離開遊戲
    public void ShowLogoutGameDialog()
    {
        _ShowLogoutGameDialog();
    }

    //	執行Logout並離開遊戲
    void _ShowLogoutGameDialog()
    {
        // Confirm logs out when the app is initialized and then quits; the box is moved to z -300.
        UIMessageBox msgBox = UIMessageBox.Show(PageManager.GetTopPage().PagePanel,
			MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
			MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(31)),
			MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(204)),
             () =>
             {
                 if (GameApp.Instance.Initialized == true)
                 {
                     GameApp.Instance.MsgHandler.Logout();
                 }
                 Application.Quit();
             }, MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(9)),
             null, true);
        Vector3 vec = msgBox.transform.localPosition;
        vec.z = -300f;
        msgBox.transform.localPosition = vec;
    }
    // 載入本地訊息推播的訊息
    public void SendLocalPushNotification()
    {
        LocalNotificationManager.SetCurrentNotificationList();
    }

    //	執行Facebook粉絲頁提示視窗
    public UIMessageBox ShowFacebookPageDialog()
    {

        // Same layout and button flow as the account bind dialog, with the page prompt texts.
        UIMessageBox msgBox = UIMessageBox.Show(PageManager.GetTopPage().PagePanel, MainUIGeneral.FormatString(5001208), //Facebook徵求導向
			MainUIGeneral.FormatString(5008001),
			MainUIGeneral.FormatString(5008002), () =>
			{
			                    PageManager.PopPagesTo(0);
			                    PageManager.PushPage("SystemPage");
			                    DisabelBottomButton(false);
			                    }, 
			MainUIGeneral.FormatString(5000023),
			() =>
			{
			                    DisabelBottomButton(false);
			                    }
        );
        msgBox.SetContentPivot(UIWidget.Pivot.TopLeft);
        Vector3 vec = msgBox.transform.localPosition;
        vec.z = -55f;
        msgBox.transform.localPosition = vec;
        return msgBox;
    }

    public bool IsActiveFacebookFN
    {
        get
        {
            // True once the level group FacebookPageGroupID is cleared.
            return GameApp.Instance.SelfData.IsLevelGroupClear(FacebookPageGroupID);
        }
    }

    public int FBLoginAskTimes
    {
        get
        {
            return PlayerPrefs.HasKey("FBLoginAskTimes") ? PlayerPrefs.GetInt("FBLoginAskTimes") : 0;
        }
        set
        {
            PlayerPrefs.SetInt("FBLoginAskTimes", value);
        }
    }

    public bool IsAcceptFBLogin
    {
        get
        {
            return PlayerPrefs.HasKey("AcceptFBLogin") ? PlayerPrefs.GetInt("AcceptFBLogin") == 1 : false;
        }
        set
        {
            PlayerPrefs.SetInt("AcceptFBLogin", value ? 1 : 0);
        }
    }

    public bool FBLoginState
    {
        get
        {
            // Asking continues while the player has accepted or has been asked fewer than
            // FBMaxAskTime times. Example: three asks with a maximum of 3 and no acceptance gives
            // false.
            return IsAcceptFBLogin || FBLoginAskTimes < FBMaxAskTime;
        }
    }

    private void FacebookLoginPermission()
    {

    }

    public static DateTime FBFeedTime
    {
        get
        {
            // A missing or unparsable stored time gives DateTime.MinValue.
            DateTime lastTime = new DateTime();
            if (!PlayerPrefs.HasKey("FBFeedTime")) return lastTime;
            string timeStr = PlayerPrefs.GetString("FBFeedTime");

            DateTime.TryParse(timeStr, out lastTime);
            return lastTime;
        }
        set
        {
            // Stored with the current culture's ToString format and read back with TryParse.
            PlayerPrefs.SetString("FBFeedTime", value.ToString());
        }
    }

    private void FacebookFeed()
    {
    }

    public int StoreAskAccountBind
    {
        get
        {
            return PlayerPrefs.HasKey("AskAccountBindTimes") ? PlayerPrefs.GetInt("AskAccountBindTimes") : 0;
        }
        set
        {
            // Each write also stamps AccountBindShowTime with the local time, restarting the
            // StoreAskDay wait.
            PlayerPrefs.SetInt("AskAccountBindTimes", value);
            AccountBindShowTime = DateTime.Now;
        }
    }

    private DateTime AccountBindShowTime
    {
        get
        {
            // A missing key gives DateTime.MinValue, so asking is enabled at once.
            return PlayerPrefs.HasKey("AccountBindShowTime") ? DateTime.Parse(PlayerPrefs.GetString("AccountBindShowTime")) : new DateTime();
        }
        set
        {
            PlayerPrefs.SetString("AccountBindShowTime", value.ToString());
        }
    }

    public bool IsEnabelAccountBindAsk
    {
        get
        {
            // True once the local time passes the last show time plus StoreAskDay days; with the
            // default of 7, a box shown on day 0 can show again seven full days later.
            return DateTime.Now > AccountBindShowTime.AddDays(StoreAskDay);
        }
    }

    public bool HasAppraiseURL
    {
        get
        {
            return !string.IsNullOrEmpty(GameApp.Instance.AppraiseURL);
        }
    }

    public int AppraiseScoreLevel
    {
        get
        {
            return 10011;
        }
    }

    public UIMessageBox ShowAppraiseScoreBox(System.Action callBack)
    {
        // The promo reward listener is installed before the box appears; its reply shows a success
        // or an already-claimed message. Bottom buttons stay disabled until either button runs,
        // and confirm also opens the app page and requests the appraiseScore reward.
        GameApp.Instance.MsgHandler.Listener.OnGetPromoReward = (WebMsg webMsg) =>
        {
            GetPromoReward respond = webMsg as GetPromoReward;
            if (respond.eResult == GetPromoReward.eActivityReward.Succeed)
            {
                GameApp.Instance.SelfData.ResetMailGotTime();
                UIMessageBox.Show(PageManager.GetTopPage().PagePanel, 5000031, 5001209, 5000014, null);
            }
            else if (respond.eResult == GetPromoReward.eActivityReward.Already)
            {
                UIMessageBox.Show(PageManager.GetTopPage().PagePanel, 5000031, 5001210, 5000014, null);
            }
        };

        DisabelBottomButton(true);
        UIMessageBox msgBox = UIMessageBox.Show(PageManager.GetTopPage().PagePanel, string.Empty,
             MainUIGeneral.FormatString(5011001),
            MainUIGeneral.FormatString(5011003),
            () =>
            {
                GameApp.Instance.ShowAppPage();
                GameApp.Instance.MsgHandler.GetPromoReward("appraiseScore");
                if (callBack != null)
                    callBack();
                DisabelBottomButton(false);
            },
            MainUIGeneral.FormatString(5011002),
            () =>
            {
                if (callBack != null)
                    callBack();
                DisabelBottomButton(false);
            }
        );
        msgBox.SetContentPivot(UIWidget.Pivot.TopLeft);
        Vector3 vec = msgBox.transform.localPosition;
        vec.z = -55f;
        msgBox.transform.localPosition = vec;
        return msgBox;
    }

    /// <summary>
    /// Starts the three gacha countdown coroutines and recounts every gacha badge including
    /// AllGacha.
    /// </summary>
    public void RefreshGachaTime()
    {
        StartCoroutine("EquipmentTimeCoolDown");
        StartCoroutine("SilverTimeCoolDown");
        StartCoroutine("FriendTimeCoolDown");

        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.GeneralGacha);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.EquipmentGacha);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.FriendGacha);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.SilverGacha);
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.AllGacha);
    }

    /// <summary>
    /// Stop and start by the same name restart the countdown with fresh deadlines; StopCoroutine
    /// with a string only stops coroutines that were started with that string, which is why Init
    /// starts them by name.
    /// </summary>
    public void RefreshFreeShopTime()
    {
        StopCoroutine("FreeShopTimeCoolDown");
        StartCoroutine("FreeShopTimeCoolDown");
    }
    public void RefreshVipShopTime()
    {
        StopCoroutine("VipShopTimeCoolDown");
        StartCoroutine("VipShopTimeCoolDown");
    }

    public void RefreshTimeShopTime()
    {
        StopCoroutine("TimeShopTimeCoolDown");
        StartCoroutine("TimeShopTimeCoolDown");
    }

    public void RefreshRareShopTime()
    {
        StopCoroutine("RareShopTimeCoolDown");
        StartCoroutine("RareShopTimeCoolDown");
    }

    /// <summary>
    /// Releases IsClickBtn ten frames later in normal play, or at once while a tutorial step is
    /// recorded.
    /// </summary>
    public void BtnCardClickCD()
    {
        if (CourseManager.Instance.StepRecord == string.Empty)
        {
            CDaemon.CallAfterFrames(10, () =>
            {
                GameApp.Instance.SelfData.IsClickBtn = false;
            });
        }
        else
        {
            GameApp.Instance.SelfData.IsClickBtn = false;
        }
    }

    /// <summary>
    /// Same timing as BtnCardClickCD, for the VIP rank-up click flag.
    /// </summary>
    public void BtnVipRankUpClickCD()
    {
        if (CourseManager.Instance.StepRecord == string.Empty)
        {
            CDaemon.CallAfterFrames(10, () =>
            {
                GameApp.Instance.SelfData.IsVipRankUpClickBtn = false;
            });
        }
        else
        {
            GameApp.Instance.SelfData.IsVipRankUpClickBtn = false;
        }
    }

    /// <summary>
    /// Fixed 20-frame release whatever the tutorial state.
    /// </summary>
    public void BtnClickCD()
    {
        CDaemon.CallAfterFrames(20, () =>
        {
            GameApp.Instance.SelfData.IsClickBtn = false;
        });
    }

    public void BtnTopFrameClickCD()
    {
        CDaemon.CallAfterFrames(20, () =>
        {
            GameApp.Instance.SelfData.IsClickBtn = false;
        });
    }

    /// <summary>
    /// Time-based release after 0.6 seconds instead of frames.
    /// </summary>
    public void BtnClickCDBySec()
    {
        CDaemon.DelayCall(0.6f, () =>
        {
            GameApp.Instance.SelfData.IsClickBtn = false;
        });
    }

    public void BtnClickCDByChangeLevel()
    {
        CDaemon.DelayCall(1.0f, () =>
        {
            GameApp.Instance.SelfData.IsClickBtn = false;
        });
    }

    /// <summary>
    /// Releases the system page click flag 15 frames later outside the tutorial, at once inside it.
    /// </summary>
    public void SystemPageBtnClickCD()
    {
        if (CourseManager.Instance.StepRecord == string.Empty)
        {
            CDaemon.CallAfterFrames(15, () =>
            {
                GameApp.Instance.SelfData.IsSystemPageClickBtn = false;
            });
        }
        else
        {
            GameApp.Instance.SelfData.IsSystemPageClickBtn = false;
        }
    }

    public void BtnLongClickCD()
    {
        if (CourseManager.Instance.StepRecord == string.Empty)
        {
            CDaemon.CallAfterFrames(15, () =>
            {
                GameApp.Instance.SelfData.IsLongClickBtn = false;
            });
        }
        else
        {
            GameApp.Instance.SelfData.IsLongClickBtn = false;
        }
    }
    #region 聯盟功能2014/10/20
    /// <summary>
    /// Tells whether the card can rank up from owned cards; only a card at max level with a first
    /// rank-up entry is checked. Materials split three ways: dismantle extras (m_Dismantle 0) and
    /// giftable extras expand their m_NeedCardList pairs, other IDs are needed directly. Needs are
    /// matched against the owned pools in the order plain, giftable, dismantle.
    /// </summary>
    public bool ShowPoint(Card card)
    {
        CheckRankUpCard(card);

        NeedCardList = new List<int>();
        NeedCardTearList = new List<int>();
        NeedDismantleList = new List<int>();

        bool IsHaveAllCard = false;
        RankupData temp = CommonData.Instance.RankupDataTable.GetFirstRankupData(card.InfoID);

        if (temp != null && card.Level >= card.Info.MaxLevel)
        {
            for (int i = 0; i < temp.m_Materials.Count; i++)
            {
                if (temp.m_Materials[i] != 0)
                {
                    if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(temp.m_Materials[i]) && CommonData.Instance.ExtraMaterialTable.Data[temp.m_Materials[i]].m_Dismantle == 0)//分解用
                    {
                        List<int> tempIDInExtra = CommonData.Instance.ExtraMaterialTable.Data[temp.m_Materials[i]].m_NeedCardList;
                        // m_NeedCardList holds (cardID, count) pairs and a pair with ID 0 is
                        // skipped. Example: [501, 2, 0, 0, 502, 1] needs 501, 501 and 502.
                        for (int j = 0; j < tempIDInExtra.Count / 2; j++)
                        {
                            if (tempIDInExtra[j * 2] != 0)
                            {
                                for (int h = 0; h < tempIDInExtra[j * 2 + 1]; h++)
                                {
                                    NeedDismantleList.Add(tempIDInExtra[j * 2]);
                                }
                            }
                        }
                    }
                    else if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(temp.m_Materials[i])) //可贈與
                    {
                        List<int> tempIDInExtra = CommonData.Instance.ExtraMaterialTable.Data[temp.m_Materials[i]].m_NeedCardList;
                        for (int j = 0; j < tempIDInExtra.Count / 2; j++)
                        {
                            if (tempIDInExtra[j * 2] != 0)
                            {
                                for (int h = 0; h < tempIDInExtra[j * 2 + 1]; h++)
                                {
                                    NeedCardTearList.Add(tempIDInExtra[j * 2]);
                                }
                            }
                        }
                    }
                    else
                    {
                        NeedCardList.Add(temp.m_Materials[i]);
                    }
                }
            }

            List<int> serchRankUpCard = new List<int>();
            List<int> serchRankUpTearCard = new List<int>();
            List<int> serchRankUpDismantleCard = new List<int>();

            serchRankUpCard.AddRange(leastRankUpCard);
            serchRankUpTearCard.AddRange(leastRankUpTearCard);
            serchRankUpDismantleCard.AddRange(leastDismantleCard);

            bool haveCard = true;
            bool haveTearCard = true;

            // Each need consumes one matching owned ID, so two needs for the same ID require two
            // owned copies.
            for (int i = 0; i < NeedCardList.Count; i++)
            {
                IsHaveAllCard = false;
                foreach (int ii in serchRankUpCard)
                {
                    if (ii == NeedCardList[i])
                    {
                        serchRankUpCard.Remove(ii);
                        IsHaveAllCard = true;
                        break;
                    }
                    else
                    {
                        IsHaveAllCard = false;
                    }
                }
                if (!IsHaveAllCard)
                {
                    haveCard = false;
                    break;
                }
            }
            if (haveCard)
            {
                // Plain cards left after the plain needs also count toward giftable needs, and
                // leftovers of both toward dismantle needs.
                serchRankUpTearCard.AddRange(serchRankUpCard);
                for (int i = 0; i < NeedCardTearList.Count; i++)
                {
                    IsHaveAllCard = false;
                    foreach (int ii in serchRankUpTearCard)
                    {
                        if (ii == NeedCardTearList[i])
                        {
                            serchRankUpTearCard.Remove(ii);
                            IsHaveAllCard = true;
                            break;
                        }
                        else
                        {
                            IsHaveAllCard = false;
                        }
                    }
                    if (!IsHaveAllCard)
                    {
                        haveTearCard = false;
                        break;
                    }
                }
                if (haveTearCard)
                {
                    serchRankUpDismantleCard.AddRange(serchRankUpTearCard);
                    for (int i = 0; i < NeedDismantleList.Count; i++)
                    {
                        IsHaveAllCard = false;
                        foreach (int ii in serchRankUpDismantleCard)
                        {
                            if (ii == NeedDismantleList[i])
                            {
                                serchRankUpDismantleCard.Remove(ii);
                                IsHaveAllCard = true;
                                break;
                            }
                            else
                            {
                                IsHaveAllCard = false;
                            }
                        }
                        if (!IsHaveAllCard)
                        {
                            break;
                        }
                    }
                }
            }
        }
        // IsHaveAllCard holds the result of the last match tried: a stage with no needs keeps the
        // previous stage's value, and when no stage has needs it stays false.
        if (IsHaveAllCard == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 判斷進化需要素材
    /// </summary>
    /// <param name="InfoCard">Info card.</param>
    public void CheckRankUpCard(Card InfoCard)
    {
        // General cards rank up with Materials usage and others with BookForRank; RankUpCost items
        // count for both. Each owned item goes into the same pool ShowPoint checks: dismantle
        // extras and giftable extras expanded by their pairs, otherwise its own InfoID.
        int rankUpUsage = 0;
        if (InfoCard.Info.Type == CardType.General)
            rankUpUsage = UsageType.Materials;
        else
            rankUpUsage = UsageType.BookForRank;

        leastRankUpCard = new List<int>();
        leastRankUpTearCard = new List<int>();
        leastDismantleCard = new List<int>();

        foreach (Card sc in MainUIGeneral.GetCardAlbumList())
        {
            if (sc.Info.Usage == rankUpUsage || sc.Info.Usage == UsageType.RankUpCost)//900007可強化可進化用
            {
                if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(sc.InfoID) && CommonData.Instance.ExtraMaterialTable.Data[sc.InfoID].m_Dismantle == 0)
                {
                    List<int> tempIDInExtra = CommonData.Instance.ExtraMaterialTable.Data[sc.InfoID].m_NeedCardList;
                    for (int j = 0; j < tempIDInExtra.Count / 2; j++)
                    {
                        if (tempIDInExtra[j * 2] != 0)
                        {
                            for (int h = 0; h < tempIDInExtra[j * 2 + 1]; h++)
                            {
                                leastDismantleCard.Add(tempIDInExtra[j * 2]);
                            }
                        }
                    }

                }
                else if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(sc.InfoID))
                {
                    List<int> tempIDInExtra = CommonData.Instance.ExtraMaterialTable.Data[sc.InfoID].m_NeedCardList;
                    for (int j = 0; j < tempIDInExtra.Count / 2; j++)
                    {
                        if (tempIDInExtra[j * 2] != 0)
                        {
                            for (int h = 0; h < tempIDInExtra[j * 2 + 1]; h++)
                            {
                                leastRankUpTearCard.Add(tempIDInExtra[j * 2]);
                            }
                        }
                    }
                }
                else
                {
                    leastRankUpCard.Add(sc.InfoID);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Each second re-reads the equipment gacha cooldown from PlayerData and writes it as hh:mm:ss
    /// into equipmentTime through translated string 5000732. Example: 3725 seconds shows 01:02:05.
    /// The loop ends once the cooldown is 0 or less, and then, if NewbieGachaRecord is set, the
    /// gacha badges are recounted. A formatting exception ends the coroutine.
    /// </summary>
    IEnumerator EquipmentTimeCoolDown()
    {
        int EquipmentGachaCoolTime = (int)(PlayerData.Instance.gachaCooldown[GachaType.Equipment].TotalSeconds);
        equipmentGachaCoolTime = EquipmentGachaCoolTime;
        do
        {
            if (equipmentGachaCoolTime > 0)
            {
                int timeLeft = equipmentGachaCoolTime;

                int seconds = timeLeft % 60;
                int minutes = timeLeft / 60 % 60;
                int hour = timeLeft / 60 / 60;

                try
                {
                    equipmentTime = string.Format(MainUIGeneral.FormatString(5000732), string.Format("{0:00}:{1:00}:{2:00}", hour, minutes, seconds));
                }
                catch
                {
                    yield break;
                }

                yield return new WaitForSeconds(1.0f);
                equipmentGachaCoolTime = (int)(PlayerData.Instance.gachaCooldown[GachaType.Equipment].TotalSeconds);
            }
        } while (equipmentGachaCoolTime-- > 0);
        if (!GameApp.Instance.SelfData.NewbieGachaRecord) { }
        else
        {
            if (equipmentGachaCoolTime <= 0)
            {
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.EquipmentGacha);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.AllGacha);
            }
        }
    }

    /// <summary>
    /// Same countdown as the equipment one, for the silver coin gacha and silverTime.
    /// </summary>
    IEnumerator SilverTimeCoolDown()
    {
        int SilverGachaCoolTime = (int)(PlayerData.Instance.gachaCooldown[GachaType.SilverCoin].TotalSeconds);
        silverGachaCoolTime = SilverGachaCoolTime;
        do
        {
            if (silverGachaCoolTime > 0)
            {
                int timeLeft = silverGachaCoolTime;

                int seconds = timeLeft % 60;
                int minutes = timeLeft / 60 % 60;
                int hour = timeLeft / 60 / 60;

                try
                {
                    silverTime = string.Format(MainUIGeneral.FormatString(5000732), string.Format("{0:00}:{1:00}:{2:00}", hour, minutes, seconds));
                }
                catch
                {
                    yield break;
                }

                yield return new WaitForSeconds(1.0f);
                silverGachaCoolTime = (int)(PlayerData.Instance.gachaCooldown[GachaType.SilverCoin].TotalSeconds);
            }
        } while (silverGachaCoolTime-- > 0);
        if (!GameApp.Instance.SelfData.NewbieGachaRecord) { }
        else
        {
            if (silverGachaCoolTime <= 0)
            {
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.SilverGacha);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.AllGacha);
            }
        }
    }

    /// <summary>
    /// Same countdown again, for the friendship gacha and friendTime.
    /// </summary>
    IEnumerator FriendTimeCoolDown()
    {
        int FriendGachaCoolTime = (int)(PlayerData.Instance.gachaCooldown[GachaType.Friendship].TotalSeconds);
        friendGachaCoolTime = FriendGachaCoolTime;
        do
        {
            if (friendGachaCoolTime > 0)
            {
                int timeLeft = friendGachaCoolTime;

                int seconds = timeLeft % 60;
                int minutes = timeLeft / 60 % 60;
                int hour = timeLeft / 60 / 60;

                try
                {
                    friendTime = string.Format(MainUIGeneral.FormatString(5000732), string.Format("{0:00}:{1:00}:{2:00}", hour, minutes, seconds));
                }
                catch
                {
                    yield break;
                }

                yield return new WaitForSeconds(1.0f);
                friendGachaCoolTime = (int)(PlayerData.Instance.gachaCooldown[GachaType.Friendship].TotalSeconds);
            }
        } while (friendGachaCoolTime-- > 0);
        if (!GameApp.Instance.SelfData.NewbieGachaRecord) { }
        else
        {
            if (friendGachaCoolTime <= 0)
            {
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.FriendGacha);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.AllGacha);
            }
        }
    }

    // 更新主頁伺服器時間
    IEnumerator ShowServerTimeOnMainPage()
    {
        int year = ServerTime.Now.Year;
        int month = ServerTime.Now.Month;
        int day = ServerTime.Now.Day;

        int hour = ServerTime.Now.Hour;
        int minute = ServerTime.Now.Minute;
        int second = ServerTime.Now.Second;

        string AMorPM = CommonData.Instance.TranslatedString(5130201);

        if (hour >= 12)
        {
            AMorPM = CommonData.Instance.TranslatedString(5130202);

            if (hour > 12)
            {
                hour -= 12;
            }
        }

        string time = string.Format("{0}/{1}/{2}\n{3:00}:{4:00}:{5:00} {6}", year, month, day, hour, minute, second, AMorPM);

        if (mainPage && mainPage.showServerTimeLabel)
        {
            mainPage.showServerTimeLabel.text = string.Format(MainUIGeneral.FormatString(5120200), time);
        }

        yield return new WaitForSeconds(0.5f);

        StopCoroutine("ShowServerTimeOnMainPage");
        StartCoroutine("ShowServerTimeOnMainPage");
    }

    /// <summary>
    /// Each second shows the free shop deadline as hh:mm and re-reads the countdown. When it runs
    /// out a ResetShop purchase is sent; a successful reply resets an open PeddlerPage, plays the
    /// cash sound and restarts this coroutine.
    /// </summary>
    IEnumerator FreeShopTimeCoolDown()
    {
        TimeSpan countDown = PlayerData.Instance.freedomShop.Countdown(PlayerData.FreedomShopType.FreedomShop);
        int FreeShopCoolTime = (int)countDown.TotalSeconds;
        do
        {
            if (GameApp.Instance.SelfData.vipLevel >= 0)
            {

                int timeLeft = FreeShopCoolTime;
                int hour = PlayerData.Instance.freedomShop.GetDeadline(PlayerData.FreedomShopType.FreedomShop).Hour;
                int minutes = PlayerData.Instance.freedomShop.GetDeadline(PlayerData.FreedomShopType.FreedomShop).Minute;

                try
                {
                    freeShop = string.Format("{0:00}:{1:00}", hour, minutes);
                }
                catch
                {
                    yield break;
                }

                yield return new WaitForSeconds(1.0f);
                countDown = PlayerData.Instance.freedomShop.Countdown(PlayerData.FreedomShopType.FreedomShop);
                FreeShopCoolTime = (int)countDown.TotalSeconds;
            }
        } while (FreeShopCoolTime-- > 0);

        // This replaces any earlier OnPurchaseProduct listener.
        if (FreeShopCoolTime <= 0)
        {
            var handler = GameApp.Instance.MsgHandler;
            handler.Listener.OnPurchaseProduct = (WebMsg webMsg) =>
            {
                PurchaseProductMsg _msg = (PurchaseProductMsg)webMsg;
                if (_msg.ErrorCode == 0)
                {
                    if (_msg.m_Result == PurchaseProductResult.OK)
                    {
                        handler.sendResponse(true);
                        // 表示刷新成功
                        FreeShopCoolTime = (int)PlayerData.Instance.freedomShop.Countdown(PlayerData.FreedomShopType.FreedomShop).TotalSeconds;
                        GameObject peddlerObject = GameObject.Find("PeddlerPage(Clone)");
                        if (peddlerObject != null && peddlerObject.GetComponent<PeddlerPage>().peddlerPanel != null)
                        {
                            peddlerObject.GetComponent<PeddlerPage>().FreeShopAutoReset();
                            GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash");
                        }
                        StopCoroutine("FreeShopTimeCoolDown");
                        StartCoroutine("FreeShopTimeCoolDown");
                    }
                }
                else
                {
                    Debug.Log("Errors");
                    handler.HandleErrors(_msg);
                }
            };
            handler.PurchaseProduct(ProductType.ResetShop);
        }
    }
    /// <summary>
    /// VIP shop version: the VipShop level is checked in every iteration, and it uses its own
    /// listener, VIPShopPage and ResetShop_Vip.
    /// </summary>
    IEnumerator VipShopTimeCoolDown()
    {
        TimeSpan countDown = PlayerData.Instance.freedomShop.Countdown(PlayerData.FreedomShopType.VipShop);
        int VipShopCoolTime = (int)countDown.TotalSeconds;
        do
        {
            if (GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.VipShop)
            {

                int timeLeft = VipShopCoolTime;
                int hour = PlayerData.Instance.freedomShop.GetDeadline(PlayerData.FreedomShopType.VipShop).Hour;
                int minutes = PlayerData.Instance.freedomShop.GetDeadline(PlayerData.FreedomShopType.VipShop).Minute;

                try
                {
                    vipShop = string.Format("{0:00}:{1:00}", hour, minutes);
                }
                catch
                {
                    yield break;
                }

                yield return new WaitForSeconds(1.0f);
                countDown = PlayerData.Instance.freedomShop.Countdown(PlayerData.FreedomShopType.VipShop);
                VipShopCoolTime = (int)countDown.TotalSeconds;
            }
        } while (VipShopCoolTime-- > 0);
        if (VipShopCoolTime <= 0)
        {
            var handler = GameApp.Instance.MsgHandler;
            handler.Listener.OnPurchaseProduct_vipShop = (WebMsg webMsg) =>
            {
                PurchaseProductMsg _msg = (PurchaseProductMsg)webMsg;
                if (_msg.ErrorCode == 0)
                {
                    if (_msg.m_Result == PurchaseProductResult.OK)
                    {
                        handler.sendResponse(true);
                        // 表示刷新成功
                        VipShopCoolTime = (int)PlayerData.Instance.freedomShop.Countdown(PlayerData.FreedomShopType.VipShop).TotalSeconds;
                        GameObject peddlerObject = GameObject.Find("VIPShopPage(Clone)");
                        if (peddlerObject != null && peddlerObject.GetComponent<VIPShopPage>().vipShopPanel != null)
                        {
                            peddlerObject.GetComponent<VIPShopPage>().VipShopAutoReset();
                            GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash");
                        }
                        StopCoroutine("VipShopTimeCoolDown");
                        StartCoroutine("VipShopTimeCoolDown");
                    }
                }
                else
                {
                    Debug.Log("Errors");
                    handler.HandleErrors(_msg);
                }
            };
            handler.PurchaseProduct(ProductType.ResetShop_Vip);
        }
    }

    /// <summary>
    /// Counts down to the time shop's next open or close switch, since Countdown takes isOpen, and
    /// shows both deadlines as hh:mm. At the end it requests time shop products once, toggles the
    /// lobby's time-shop button, moves the rare shop button to match, adds a marquee when the shop
    /// opens, resets an open TimeShopPage and restarts itself.
    /// </summary>
    IEnumerator TimeShopTimeCoolDown()
    {
        TimeSpan countDown = PlayerData.Instance.timeShop.Countdown(PlayerData.Instance.timeShop.isOpen);
        int TimeShopCoolTime = (int)countDown.TotalSeconds;
        if (TimeShopCoolTime > 0)
        {
            alreadySend_timeShop = false;
        }
        do
        {
            if (GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.TimeShop)
            {
                int timeLeft = TimeShopCoolTime;
                int hour_open = PlayerData.Instance.timeShop.GetOpenDeadline.Hour;
                int minutes_open = PlayerData.Instance.timeShop.GetOpenDeadline.Minute;
                int hour_close = PlayerData.Instance.timeShop.GetCloseDeadline.Hour;
                int minutes_close = PlayerData.Instance.timeShop.GetCloseDeadline.Minute;

                try
                {
                    timeShopTime_Open = string.Format("{0:00}:{1:00}", hour_open, minutes_open);
                    timeShopTime_Close = string.Format("{0:00}:{1:00}", hour_close, minutes_close);
                }
                catch
                {
                    yield break;
                }

                yield return new WaitForSeconds(1.0f);
                countDown = PlayerData.Instance.timeShop.Countdown(PlayerData.Instance.timeShop.isOpen);
                TimeShopCoolTime = (int)countDown.TotalSeconds;
            }
        } while (TimeShopCoolTime-- > 0);
        if (TimeShopCoolTime <= 0 && !alreadySend_timeShop)
        {
            List<TimeShop> tmpList = new List<TimeShop>();
            var handler = GameApp.Instance.MsgHandler;
            handler.GetProduct_TimeShop(true, false, tmpList, (int result) =>
            {
                GameObject timeshoppageObject = GameObject.Find("TimeShopPage(Clone)");
                GameObject timeshoppageOBJ = GameObject.Find("TimeShop_new(Clone)");
                if (timeshoppageOBJ != null)
                {
                    GameObject rareShopOBJ = GameObject.Find("RareShop_new(Clone)");
                    if (!PlayerData.Instance.timeShop.isOpen)
                    {
                        timeshoppageOBJ.SetActive(false);
                        // 暫時用  不然一旦轉換特賣商結束則舊的依然會浮在換面上
                        if (rareShopOBJ != null)
                        {
                            // Positions are measured from the top-left of the NGUI screen size:
                            // 123 units in, and 240 down when the time shop is hidden or 315 when
                            // shown.
                            rareShopOBJ.transform.parent.localPosition = new Vector3(-(GetGameeScreenSize().x / 2f) + 123f, GetGameeScreenSize().y / 2f - 240f, -680f);
                        }
                    }
                    else
                    {
                        timeshoppageOBJ.SetActive(true);
                        if (rareShopOBJ != null)
                        {
                            rareShopOBJ.transform.parent.localPosition = new Vector3(-(GetGameeScreenSize().x / 2f) + 123f, GetGameeScreenSize().y / 2f - 315f, -680f);
                        }
                        PlayerData.Instance.MarqueeBox.Add(new Marquee(CommonData.Instance.TranslatedString(5121015)));
                        topFrame.marquee.m_doAddMessage = true;
                    }
                }

                if (timeshoppageObject != null && timeshoppageObject.GetComponent<TimeShopPage>().timeShopPanel != null)
                {
                    if (PlayerData.Instance.timeShop.isOpen)
                    {
                        timeshoppageObject.GetComponent<TimeShopPage>().TimeShopAutoReset_close();
                        alreadySend_timeShop = true;
                    }
                    else
                    {
                        timeshoppageObject.GetComponent<TimeShopPage>().TimeShopAutoReset_open();
                        timeshoppageObject.GetComponent<TimeShopPage>().GetProduct(true, false);
                        alreadySend_timeShop = true;
                    }
                    GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash");
                }
                StopCoroutine("TimeShopTimeCoolDown");
                StartCoroutine("TimeShopTimeCoolDown");

            });
        }
    }

    /// <summary>
    /// Returns true once per change of the server hour and records the new hour; the first call
    /// compares with the hour captured when this object was created.
    /// </summary>
    public bool checkRareShop()
    {
        if (nowHour != ServerTime.Now_noTimepass.Hour)
        {
            nowHour = ServerTime.Now_noTimepass.Hour;
            return true;
        }
        else
            return false;
    }

    private int nowHour = ServerTime.Now.Hour;
    /// <summary>
    /// Counts down to the start of the next server hour, e.g. at 14:45:30 it waits 870 seconds for
    /// 15:00:00; during hour 23 the target is midnight of the next day. It then asks the main page
    /// to check the rare shop and restarts.
    /// </summary>
    IEnumerator RareShopTimeCoolDown()
    {
        var time = ServerTime.Now_noTimepass;
        DateTimeOffset nextHour = (time.Date + new TimeSpan(time.Hour + 1, 0, 0));
        TimeSpan countDown = nextHour - ServerTime.Now_noTimepass;
        int RareShopCoolTime = (int)countDown.TotalSeconds;
        do
        {
            if (GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.RareShop)
            {
                int timeLeft = RareShopCoolTime;
                yield return new WaitForSeconds(1.0f);
                countDown = nextHour - ServerTime.Now_noTimepass;
                RareShopCoolTime = (int)countDown.TotalSeconds;
            }
        } while (RareShopCoolTime-- > 0);

        if (RareShopCoolTime <= 0)
        {
            if (mainPage.BtnBackGround_Left != null)
                mainPage.sendMsg_CheckRareShop(mainPage.BtnBackGround_Left);
            StopCoroutine("RareShopTimeCoolDown");
            StartCoroutine("RareShopTimeCoolDown");
        }
    }

    /// <summary>
    /// While the rank battle cooldown lasts, RankBattle is false and RankBattleTime shows mm:ss
    /// with hours dropped, so 3725 seconds shows 02:05; when it ends RankBattle becomes true.
    /// Unlike the shop timers it does not restart itself.
    /// </summary>
    IEnumerator RankBattleTimeCoolDown()
    {
        TimeSpan countDown = PlayerData.Instance.pvpCooldown[Pvp.PvpType.RankBattle];
        int RankBattleCoolTime = (int)countDown.TotalSeconds;
        do
        {
            if (RankBattleCoolTime > 0)
            {
                RankBattle = false;
                int timeLeft = RankBattleCoolTime;
                int seconds = timeLeft % 60;
                int minutes = timeLeft / 60 % 60;
                try
                {
                    RankBattleTime = string.Format("{0:00}:{1:00}", minutes, seconds);
                }
                catch
                {
                    yield break;
                }

                yield return new WaitForSeconds(1.0f);
                countDown = PlayerData.Instance.pvpCooldown[Pvp.PvpType.RankBattle];
                RankBattleCoolTime = (int)countDown.TotalSeconds;
            }
        } while (RankBattleCoolTime-- > 0);
        if (RankBattleCoolTime <= 0)
        {
            RankBattle = true;
        }
    }

    /// <summary>
    /// Every 5 seconds maps the current gleg entry to 1, 2 or 3 by matching the first three table
    /// entries, or 0 for any other, and refreshes its badge. With no current entry GlegID keeps its
    /// value. Reaching the third comparison needs at least three table entries.
    /// </summary>
    IEnumerator GetGleg()
    {
        CommonData.Instance.GlegTable.GetCurrentGleg();


        if (CommonData.Instance.GlegTable.GetCurrentGleg() != null)
        {
            if (CommonData.Instance.GlegTable.GetCurrentGleg().id == CommonData.Instance.GlegTable.list[0].id)
            {
                GameApp.Instance.SelfData.GlegID = 1;
            }
            else if (CommonData.Instance.GlegTable.GetCurrentGleg().id == CommonData.Instance.GlegTable.list[1].id)
            {
                GameApp.Instance.SelfData.GlegID = 2;
            }
            else if (CommonData.Instance.GlegTable.GetCurrentGleg().id == CommonData.Instance.GlegTable.list[2].id)
            {
                GameApp.Instance.SelfData.GlegID = 3;
            }
            else
            {
                GameApp.Instance.SelfData.GlegID = 0;
            }
        }
        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Gleg);

        yield return new WaitForSeconds(5f);
        StartCoroutine("GetGleg");

    }

    /// <summary>
    /// For each owned gift package (count above 0) it finds event entries of that package with
    /// Target_Type 29. Quest_Type 3 entries are recorded once per server day of year per quest; the
    /// others once only, tracked in the account's _LoginGiftPackageIDList JSON list. Recording goes
    /// through SetNewEventGiftQuestIDPlayerPrefs.
    /// </summary>
    public void CheckLoginEventGift()
    {
        if (CommonData.Instance.GiftPackageEvent.dict.Count != 0)
        {
            foreach (KeyValuePair<int, int> value in PlayerData.Instance.giftPackage.GetEnumerator())
            {
                if (value.Value > 0)
                {
                    foreach (GiftPackageEvent.GiftPackageEntry entry in CommonData.Instance.GiftPackageEvent.dict.Values)
                    {
                        if (entry.PackageID == value.Key && entry.Target_Type == 29)
                        {
                            if (entry.Quest_Type == 3)
                            {
                                if (PlayerPrefs.GetInt(string.Format("{0}_DailyGiftPackageEventID_{1}", GameApp.Instance.SelfData.AccountID, entry.Quest_ID), 0) != ServerTime.Now.DayOfYear)
                                {
                                    SetNewEventGiftQuestIDPlayerPrefs(entry.Quest_ID);
                                    PlayerPrefs.SetInt(string.Format("{0}_DailyGiftPackageEventID_{1}", GameApp.Instance.SelfData.AccountID, entry.Quest_ID), ServerTime.Now.DayOfYear);
                                }
                            }
                            else
                            {
                                List<int> GiftPackageList = new List<int>();
                                // Numbers come back from MiniJSON as boxed numerics, so they are
                                // converted to int before the Contains check.
                                List<object> packageList = (List<object>)MiniJSON.Json.Deserialize(PlayerPrefs.GetString(string.Format("{0}_LoginGiftPackageIDList", GameApp.Instance.SelfData.AccountID)));
                                if (packageList != null)
                                {
                                    foreach (object packageID in packageList)
                                    {
                                        GiftPackageList.Add(Convert.ToInt32(packageID));
                                    }
                                    if (!GiftPackageList.Contains(entry.Quest_ID))
                                    {
                                        packageList.Add(entry.Quest_ID);
                                        SetNewEventGiftQuestIDPlayerPrefs(entry.Quest_ID);
                                    }
                                }
                                else
                                {
                                    packageList = new List<object>();
                                    packageList.Add(entry.Quest_ID);
                                    SetNewEventGiftQuestIDPlayerPrefs(entry.Quest_ID);
                                }
                                PlayerPrefs.SetString(string.Format("{0}_LoginGiftPackageIDList", GameApp.Instance.SelfData.AccountID), MiniJSON.Json.Serialize(packageList));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds questID to the account's _GiftPackageEvent JSON list unless it is already there,
    /// starting a new list when none is read back, and writes the list back.
    /// </summary>
    private void SetNewEventGiftQuestIDPlayerPrefs(int questID)
    {
        List<object> packageList = (List<object>)MiniJSON.Json.Deserialize(PlayerPrefs.GetString(string.Format("{0}_GiftPackageEvent", GameApp.Instance.SelfData.AccountID)));
        if (packageList != null)
        {
            List<int> GiftPackageList = new List<int>();
            foreach (object package in packageList)
            {
                GiftPackageList.Add(Convert.ToInt32(package));
            }
            if (!GiftPackageList.Contains(questID))
            {
                packageList.Add(questID);
            }
        }
        else
        {
            packageList = new List<object>();
            packageList.Add(questID);
        }
        PlayerPrefs.SetString(string.Format("{0}_GiftPackageEvent", GameApp.Instance.SelfData.AccountID), MiniJSON.Json.Serialize(packageList));
    }

    /// <summary>
    /// Rebuilds both gift lists from owned packages whose event entry has OpenType 1 and whose
    /// gift-package deadline is still ahead of server time; each qualifying Quest_ID goes into both
    /// lists in the same order.
    /// </summary>
    public void SetEventGiftList()
    {
        ShowGiftEventList = new List<int>();
        CheckGiftEventList = new List<int>();
        foreach (KeyValuePair<int, int> value in PlayerData.Instance.giftPackage.GetEnumerator())
        {
            if (value.Value > 0)
            {
                foreach (GiftPackageEvent.GiftPackageEntry entry in CommonData.Instance.GiftPackageEvent.dict.Values)
                {
                    if (entry.PackageID == value.Key)
                    {
                        TimeSpan countDown = PlayerData.Instance.GetAttrDeadline(PlayerData.PlayerAttr.Kind.GiftPackage, entry.PackageID) - ServerTime.Now;
                        if (countDown.TotalSeconds > 0 && entry.OpenType == 1)
                        {
                            ShowGiftEventList.Add(entry.Quest_ID);
                            CheckGiftEventList.Add(entry.Quest_ID);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows at most one gift event page per call. For the front ID it finds its index in
    /// CheckGiftEventList; a '1' at that index of DailyShowEventGift means already shown, so the ID
    /// is dropped and the next tried by recursion. Otherwise EventGiftListPage opens for it. With
    /// no events left, or the DailyShowEventGiftOff flag set, it shows the first-purchase overlay
    /// or returns to MainPage. obj is destroyed on every path that finishes.
    /// </summary>
    public void CheckPage(GameObject obj = null)
    {
        int EventGiftIndex = 0;
        if (ShowGiftEventList.Count > 0 && !GameApp.Instance.SelfData.Flags.Contains("DailyShowEventGiftOff"))
        {
            EventGiftListPage.IsShowBtn = true;
            for (int j = 0; j < Instance.CheckGiftEventList.Count; j++)
            {
                // DailyShowEventGift is padded with '0' so it has a character for every index.
                // Example: three events and "1" becomes "100", and the first event is then
                // skipped.
                if (EventGiftListPage.DailyShowEventGift.ToCharArray().Length <= j)
                {
                    EventGiftListPage.DailyShowEventGift = EventGiftListPage.DailyShowEventGift + "0";
                }
                // If the front ID appears more than once the last index wins; if it is not found,
                // index 0 is used.
                if (ShowGiftEventList[0] == Instance.CheckGiftEventList[j])
                {
                    EventGiftIndex = j;
                }
            }

            if (EventGiftListPage.DailyShowEventGift.ToCharArray()[EventGiftIndex].ToString() == "1")
            {
                ShowGiftEventList.Remove(ShowGiftEventList[0]);
                CheckPage(obj);
                return;
            }
            EventGiftListPage EventGifPage = Instance.PageManager.PushPage("EventGiftListPage") as EventGiftListPage;
            EventGifPage.IsFirstShow = true;
            EventGifPage.SetEventGift(Convert.ToInt32(ShowGiftEventList[0]), EventGiftIndex);
            ShowGiftEventList.Remove(ShowGiftEventList[0]);
        }
        else
        {
            // The first-purchase overlay appears when neither off flag is set and accumulated gold
            // is below FirstBuyGoldCount (default 0); this path returns without popping pages.
            if (!GameApp.Instance.SelfData.Flags.Contains("DailyShowFirstBuyGoldOff") && !GameApp.Instance.SelfData.Flags.Contains("FirstBuyGoldOff") && GameApp.Instance.SelfData.accumulatedGold < GameApp.Instance.SelfData.DBGameSettings.Get<int>("FirstBuyGoldCount", 0) && !GameApp.Instance.SelfData.Flags.Contains("FirstBuyGoldOff"))
            {
                GameObject FirstBuyGoldObject = NGUITools.AddChild(Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/FirstBuyGold") as GameObject);
                FirstBuyGoldObject.transform.localPosition = new Vector3(0.0f, 0.0f, -500.0f);
                FirstBuyGoldObject.GetComponent<FirstBuyGold>().IsShowBtn = true;
                if (obj != null) UnityEngine.Object.Destroy(obj);
                return;
            }
            // The stack is cleared down to the root page before MainPage is pushed.
            Instance.PageManager.PopPagesTo(0);
            Instance.PageManager.PushPage("MainPage");
        }
        if (obj != null) UnityEngine.Object.Destroy(obj);
    }
}
