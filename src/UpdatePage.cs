/*
 * Drives the login scene: on first start it sets up the game app, language and low-memory
 * settings, then builds a page stack (loading page, top frame, start page) whose top-frame
 * contents host every dialog and loading box this class shows. It plugs its connect, hide and
 * error dialogs into the message handler, so network code reports through this page. Entering play
 * goes through EnterMainScene, which either starts the scripted tutorial battle (a server request
 * whose reply, _OnEnterLevel, calls EnterMainScene again), prepares battle input and loads the
 * fighting scene, or fades to the main scene. Battle setup reaches the next scene through
 * CrossSceneDataModel tables.
 */
using UnityEngine;
using Game;
using System;
using System.Collections.Generic;

public class UpdatePage : MonoBehaviour
{
    #region Define

    /// <summary>
    /// Row IDs of the local string table (TranslatedLocalString) used by the login screens.
    /// Title, NeedUpdateVersion and GoUpdateVersion are the rows of the version dialog.
    /// </summary>
    public enum StringKind
    {
        Reconnecting = 12,
        UserFreezed = 13,
        Title = 14,
        NeedUpdateVersion = 15,
        GoUpdateVersion = 16,
    }

    /// <summary>
    /// Stack index of each page pushed in Start, for PageManager.PopPagesTo(int).
    /// </summary>
    public enum UIPageOrder
    {
        UpdateLoadingPage,
        UpdatePageTopFrame,
        StartPage,
    }

    private WidgetsCollector widgetsCollector;

    public AnimationCurve modelRotaion;
    public string loginPageMusic = "KF_bgm_02";
    /// <summary>
    /// Lets the tutorial battle start from EnterMainScene only once; it is cleared before the
    /// request so the reply's second call to EnterMainScene takes another branch.
    /// </summary>
    bool isMV = true;

    private LoginKind specificLoginKind = LoginKind.Undefined;

    int trainingLevelID = 0;

    public GameObject adAnchor;

    public UIPanel rootPanel;
    private GameObject topFrameContents;
    private UIPageManager upm;

    /// <summary>
    /// Set in Start and cleared in OnDestroy only by the same object.
    /// </summary>
    private static UpdatePage instance;

    bool isEnterTraining;

    public string PlayerName = string.Empty;
    #endregion	// Define

    public UIPageManager PageManager
    {
        get { return upm; }
    }

    public LoginKind SpecificLogin
    {
        set { specificLoginKind = value; }
        get { return specificLoginKind; }
    }

    public static UpdatePage Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        GameApp.Instance.ResetData();
        InitLanguage();
    }

    private void InitLanguage()
    {
        // Runs only on the first launch; later launches keep whatever CommonData.lang already
        // holds.
        if (PlayerPrefs.GetInt("First_Time", 0) == 0)
        {
            // In the editor no device language is read, but the first-launch flag is still set
            // below.
            if (!Application.isEditor)
            {
                string lang = ServerInterface.GetLanguage();
                if (lang == "CHT")
                {
                    CommonData.lang = CommonData.Lang.TW;
                }
                else if (lang == "CHS")
                {
                    CommonData.lang = CommonData.Lang.CN;
                }
                else
                {
                    // Any code other than CHT or CHS falls back to English.
                    CommonData.lang = CommonData.Lang.EN;
                }
            }
            
            PlayerPrefs.SetInt("First_Time", 1);
        }
    }

    private void OnApplicationQuit()
    {
        // Logout is skipped when the app never finished Initialize, since there is no session to
        // end.
        if (GameApp.Instance.Initialized)
        {
            GameApp.Instance.MsgHandler.Logout();
        }
        // Saving here makes the First_Time flag and other prefs persist across runs.
        PlayerPrefs.Save();
    }

    private void CallFacebookInit()
    {
    }

    private void CallFacebookPublish()
    {
    }

    void Start()
    {
        // The guard keeps this one-time setup from repeating when the scene is loaded again while
        // GameApp is still initialized.
        if (!GameApp.Instance.Initialized)
        {
            GameApp.Instance.Initialize();
            CDaemon<CommandLineUI>.Create();
            Application.targetFrameRate = 60;

            // systemMemorySize is in megabytes, so devices under 500 MB switch to the low-memory
            // settings.
            if (SystemInfo.systemMemorySize < 500)
            {
                GameSettings.LowMemoryMode = true;
                GameSettings.NewSkillTable = true;
                GameSettings.PreCreate = false;
            }

            CallFacebookInit();

            LogAntiCheat();

            LocalNotificationController.Dump(); // 是否有局部通知訊息
        }

        if (GameApp.Instance.IsUnityGame)
        {
            CDaemon<UCMediator>.Instance.Initialize();
        }

        if (!CommonData.Instance.ResourceDataLoaded)
        {
            CommonData.Instance.LoadDataFromResource();
        }

        instance = this;

        // Push order must match UIPageOrder: loading page at 0, top frame at 1, start page at 2.
        upm = new GameObject("UIPageManager").AddComponent<UIPageManager>();
        upm.Initialize(null, rootPanel);
        upm.PushPage("UpdateLoadingPage");

        // The top frame's panel gets its contents as child 0 when it is shown; that object becomes
        // the parent of every dialog and loading box created below.
        this.topFrameContents = upm.PushPage("UpdatePageTopFrame").PagePanel.transform.GetChild(0).gameObject;

        // From here on, the message handler's connect, hide and error dialogs appear on this
        // page's top frame.
        GameApp.Instance.MsgHandler.ShowConnectingDialog = ShowLoadingBox;
        GameApp.Instance.MsgHandler.HideConnectingDialog = RemoveLoadingBox;
        GameApp.Instance.MsgHandler.ShowErrorDialog = ShowNetworkErrorDialog;

        CDaemon<GoogleAnalyticsMediator>.Instance.Initialize();

        ShowFirstPage();
    }

    void ShowFirstPage()
    {
        // Either platform gets the same StartPage.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            upm.PushPage("StartPage");
        }
        else
        {
            upm.PushPage("StartPage");
        }
    }

    private UILabel MVLabel
    {
        // The widget collector's slots are read by index: 0 caption label, 1 skip button, 2 to 4
        // the three audio sources.
        get { return (widgetsCollector.collects[0] as GameObject).GetComponent<UILabel>(); }
    }

    private GameObject SkipBtn
    {
        get { return widgetsCollector.collects[1] as GameObject; }
    }


    private GameObject AudioSound_1
    {
        get { return widgetsCollector.collects[2] as GameObject; }
    }

    private GameObject AudioSound_2
    {
        get { return widgetsCollector.collects[3] as GameObject; }
    }

    private GameObject AudioSound_3
    {
        get { return widgetsCollector.collects[4] as GameObject; }
    }

    private void SetupButton(GameObject button)
    {
        // Clicks call OnBtnClicked on this object by name, so that method's name must stay in step
        // with this string.
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked"
                                    , UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    public void OnBtnClicked(GameObject src)
    {
        _EnterTutorialBattle();
    }

    private void PlayerOpSound()
    {
        AudioSource audioSound_1 = AudioSound_1.GetComponent<AudioSource>();
        AudioSource audioSound_2 = AudioSound_2.GetComponent<AudioSource>();
        AudioSource audioSound_3 = AudioSound_3.GetComponent<AudioSource>();

        // Reads the OpSoundTable row at Sound_ID; a content ID of 0 means the row has no caption,
        // so the label is emptied.
        if (CommonData.Instance.OpSoundTable.Data[Sound_ID].m_UIcontent != 0)
            MVLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.OpSoundTable.Data[Sound_ID].m_UIcontent);
        else MVLabel.text = string.Empty;

        // Each non-empty track name loads a clip from Resources under Sound/SE/ and plays it on
        // its own source, so up to three sounds play together.
        if (CommonData.Instance.OpSoundTable.Data[Sound_ID].m_Sounddtrack1 != string.Empty)
        {
            audioSound_1.clip = Resources.Load("Sound/SE/" + CommonData.Instance.OpSoundTable.Data[Sound_ID].m_Sounddtrack1) as AudioClip;
            audioSound_1.Play();
        }
        if (CommonData.Instance.OpSoundTable.Data[Sound_ID].m_Sounddtrack2 != string.Empty)
        {
            audioSound_2.clip = Resources.Load("Sound/SE/" + CommonData.Instance.OpSoundTable.Data[Sound_ID].m_Sounddtrack2) as AudioClip;
            audioSound_2.Play();
        }
        if (CommonData.Instance.OpSoundTable.Data[Sound_ID].m_Sounddtrack3 != string.Empty)
        {
            audioSound_3.clip = Resources.Load("Sound/SE/" + CommonData.Instance.OpSoundTable.Data[Sound_ID].m_Sounddtrack3) as AudioClip;
            audioSound_3.Play();
        }
        // Advances to the next row, so the first call plays row 100001, the next row 100002, and
        // so on.
        Sound_ID++;
    }

    int Sound_ID = 100001;

    void _OnEnterLevel(WebMsg msg)
    {
        // The reply to the tutorial EnterLevel request; on success it resets the tutorial step,
        // stores the level instance for the battle scene and re-enters EnterMainScene.
        if (msg.ErrorCode == ErrorCode.None)
        {
            CourseManager.Step = CourseManager.StartStep;

            CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;

            GameAudioManager.StopMusic();

            EnterMainScene();
        }
        else
        {
            // On failure the BattleData placed by _EnterTutorialBattle is dropped, so the next
            // scene cannot pick it up.
            CrossSceneDataModel.Instance.objectTable.Remove("BattleData");
        }
    }

    public void EnterMainScene()
    {
        trainingLevelID = CommonData.Instance.GameSettings.GetTrainingLevelID(GameApp.Instance.PlayerTrainingDataKey);

        // Sounds, music, pending asset-bundle loads and unused resources are released, followed by
        // a garbage collection, before the scene change.
        GameAudioManager.UnloadSoundAssets();
        GameAudioManager.UnloadMusicAssets();
        ABAssetModel.CancelAll();
        Resources.UnloadUnusedAssets();
        GC.Collect();

        Instance entrance = PlayerData.Instance.LevelInstance;

        // Players above level 2 have their tutorial step cleared, so they never take the tutorial
        // branch below.
        if (PlayerData.Instance.Level > 2)
            CourseManager.Step = string.Empty;

        // First branch: a tutorial battle step on the first pass sends the EnterLevel request
        // instead of loading a scene here.
        if (CourseManager.IsBattleStep && isMV)
        {
            isMV = false;
            _EnterTutorialBattle();
        }
        else if (entrance != null && entrance.pvpType == Pvp.PvpType.None 
                && !LegendPVEManager.Instance.isLegendLevel(entrance.m_InfoID))
        {
            // Second branch: a PvE level that is not a legend level. Training levels get fixed
            // training input; other levels take the player's card group.
            isEnterTraining = CommonData.Instance.GameSettings.IsTrainingLevelID(GameApp.Instance.SelfData.LevelInstance.m_InfoID);
            if (!isEnterTraining)
            {
                SaveEnterBattleData();
            }
            else
            {
                SaveTrainingEnterBattleData();
            }
            // Moves the tutorial from its enter-battle step to the first texture display step.
            if (CourseManager.Step == "StepEnterBattle")
            {
                CourseManager.Step = "Step0_TextureDisplay1";
            }

            if (GameApp.Instance.SelfData.LevelInstance.m_Helper != null)
            {
                var helperID = GameApp.Instance.SelfData.LevelInstance.m_Helper.ID;
                // The helper is marked Friend when the ID is in the friend list and System
                // otherwise.
                GameApp.Instance.SelfData.LevelInstance.m_Helper.Type = GameApp.Instance.SelfData.Friends.Find(helperID) != null ? ContactType.Friend : ContactType.System;
            }

            CrossSceneDataModel.Instance.objectTable["BattleInstance"] = GameApp.Instance.SelfData.LevelInstance;

            if (!isEnterTraining)
            {
                // BattleState is set to 1 only for non-training battles.
                CrossSceneDataModel.Instance.intTable["BattleState"] = 1;
            }

            GameAudioManager.StopMusic();

            // The loading texture is set first (the flag marks a training level); once it is ready
            // the camera fades out and FightingPage loads.
            CommonData.SetLoadingTexture(() =>
            {
                CameraFadeInOut.Instance.FadeOut(() => { Application.LoadLevel("FightingPage"); });
            }
            , CommonData.Instance.GameSettings.IsTrainingLevelID(GameApp.Instance.SelfData.LevelInstance.m_InfoID));//是否为训练关卡
        }
        else
        {
            // Third branch (no level instance, a PvP level or a legend level): the tutorial step
            // is reset and the main scene loads asynchronously after the fade.
            if (CourseManager.Step == "StepEnterBattle")
            {
                CourseManager.Step = CourseManager.StartStep;
            }

            CameraFadeInOut.Instance.FadeOut(() => { Application.LoadLevelAsync("MainPage"); });
        }
    }

    void _EnterTutorialBattle()
    {
        Time.timeScale = 1f;

        // The level ID is the part of the tutorial step after its first seven characters; a step
        // with 1001 after them gives level 1001. Anything that is not an integer there makes
        // int.Parse throw.
        int levelInfoID = int.Parse(CourseManager.Step.Remove(0, 7));
        string helperID;

        // The helper is the first ID in the training friend data, sent to the server as a string.
        int helper = GameSettings.Instance.GetTrainingFriendCardData(GameApp.Instance.PlayerTrainingDataKey)[0];
        helperID = helper.ToString();

        // The listener is set before the request so that the reply reaches _OnEnterLevel.
        GameApp.Instance.MsgHandler.Listener.OnEnterLevel = _OnEnterLevel;
        GameApp.Instance.MsgHandler.EnterLevel(levelInfoID, 0, helperID, Pvp.PvpType.None);
        // Clearing the table drops data left by earlier battles before the fixed tutorial line-up
        // is stored: three default cards with the third slot empty.
        CrossSceneDataModel.Instance.objectTable.Clear();
        CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
        {
            LevelID = levelInfoID,
            Characters = new Card[]{
                MainUIGeneral.GenerateDefaultCard(117300, false),
                MainUIGeneral.GenerateDefaultCard(117600, false),
                null,
                MainUIGeneral.GenerateDefaultCard(118100, false)
            }
        };

        // Asks the fighting scene to skip its loading button.
        GameSettings.SkipFightingLoadingBtn = true;
    }

    void SaveEnterBattleData()
    {
        // Two integer divisions take the level ID down by 100000, so 801234 gives map index 8,
        // which uses the money group instead of the current card group.
        int saveMapIndex = GameApp.Instance.SelfData.LevelInstance.m_InfoID / 100 / 1000;
        // 設定上threeCards的顺序是 二号位 三号位 四号位   但是顯示給玩家看都是陣型卡  
        // 所以threeCards[0]是二号位 threeCards[1]是三号位 threeCards[2]是四号位  
        List<Card> threeCards = new List<Card>();
        // The chosen group list must hold at least seven entries: 0 to 2 fill battle slots and 3
        // to 6 are read as equipment.
        if (saveMapIndex == 8)
        {
            threeCards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId];
        }
        else
        {
            threeCards = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID];
        }

        Card friendCard = GameApp.Instance.SelfData.LevelInstance.m_HelpCard;
        ContactInfo helperInfo = GameApp.Instance.SelfData.LevelInstance.m_Helper;

        BattleInputData savedInput = new BattleInputData();
        savedInput.LevelID = GameApp.Instance.SelfData.LevelInstance.m_InfoID;
        savedInput.Characters = new Card[4];

        // 二号位 三号位 四号位 
        for (int i = 0; i < 3; i++)
        {
            // Group entries 0 to 2 fill character slots 0 to 2, the helper's card fills slot 3,
            // and GetRange(3, 4) copies entries 3 to 6 into Equipments.
            savedInput.Characters[i] = threeCards[i];
        }

        // 五号位 
        savedInput.Characters[3] = friendCard;

        // 设定武器
        savedInput.Equipments = threeCards.GetRange(3, 4).ToArray();

        // 助陣者的資料
        savedInput.helperInfo = helperInfo;

        CrossSceneDataModel.Instance.objectTable["BattleData"] = savedInput;
    }

    void SaveTrainingEnterBattleData()
    {
        Time.timeScale = 1f;

        // Builds a seven-card list: the current group's first card, then up to six default cards
        // from the training fight data, each with ID trainingCard1 to trainingCard6, padded with
        // null when there are fewer IDs.
        List<int> trainingCardIds = CommonData.Instance.GameSettings.GetTrainingFightCardData(GameApp.Instance.PlayerTrainingDataKey);
        List<Card> cards = new List<Card>();
        //第一张卡是主角
        cards.Add(GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID][0]);

        for (int i = 1; i < 7; i++)
        {
            if (i - 1 < trainingCardIds.Count)
            {
                Card card = MainUIGeneral.GenerateDefaultCard(trainingCardIds[i - 1], false);
                card.ID = "trainingCard" + i;
                cards.Add(card);
            }
            else
            {
                cards.Add(null);
            }
        }

        Card friendCard = GameApp.Instance.SelfData.LevelInstance.m_HelpCard;
        int helper = CommonData.Instance.GameSettings.GetTrainingFriendCardData(GameApp.Instance.PlayerTrainingDataKey)[0];
        // Without a helper card on the level, a default card from the first training friend ID
        // takes its place.
        friendCard = friendCard == null ? MainUIGeneral.GenerateDefaultCard(helper, false) : friendCard; 
        ContactInfo helperInfo = null;

        // The stored input uses the same fixed default line-up as the tutorial battle, third slot
        // empty.
        BattleInputData savedInput = new BattleInputData
        {
            LevelID = GameApp.Instance.SelfData.LevelInstance.m_InfoID,
            Characters = new Card[] { MainUIGeneral.GenerateDefaultCard(117300, false), MainUIGeneral.GenerateDefaultCard(117600, false), null,
                MainUIGeneral.GenerateDefaultCard(118100, false) }
        };
        CrossSceneDataModel.Instance.objectTable["BattleData"] = savedInput;
    }

    void OnDestroy()
    {
        // Only the current instance clears the shared pointers and the static reference, so a
        // newer UpdatePage is left intact.
        if (instance == this)
        {
            MRelease.ClearAllObjectPoint(this);
            instance = null;
        }
    }

    UILoadingBox uiLoadingBox = null;

    public int   Character;

    /// <summary>
    /// Holds one entry per open loading request, keyed by the caller's name; duplicates are kept.
    /// </summary>
    List<string> scriptCallStake = null;

    public void ShowLoadingBox(string scriptCalled)
    {
        if (scriptCallStake == null)
        {
            scriptCallStake = new List<string>();
        }

        if (uiLoadingBox == null)
        {
            // The box is created once and reused by later callers while it exists.
            uiLoadingBox = UILoadingBox.Show(topFrameContents, new Vector3(0, 0, -1), 0.5f);
        }

        scriptCallStake.Add(scriptCalled);
    }

    public void RemoveLoadingBox(string scriptCalled)
    {
        if (scriptCallStake != null)
        {
            // Removes a single matching entry; the box is hidden only when no entries remain.
            // After Show("A") and Show("B"), Remove("A") keeps the box and Remove("B") closes it.
            scriptCallStake.Remove(scriptCalled);
        }

        if (scriptCallStake == null || scriptCallStake.Count == 0)
        {
            if (uiLoadingBox != null)
            {
                uiLoadingBox.LeaveFunction(null);
            }
        }
    }

    public void ShowLoginFailMsgBox(Action loginFN, Action loginResetFN)
    {
        UIMessageBox.Show(new UIMessageBoxInfo()
        {
            title = CommonData.Instance.TranslatedLocalString(6),
            infomation = MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(7)),
            chechInfo = string.Empty,     
            warningInfo = string.Empty,   
            okString = CommonData.Instance.TranslatedLocalString(8), 
            cancelBtnstring = CommonData.Instance.TranslatedLocalString(9) 
        }, topFrameContents, loginFN, loginResetFN);
    }

    public void ShowMsgBox(string titleStr, string infoStr, Action btn1FN, Action btn2FN, int btn1StrID, int btn2StrID)
    {
        UIMessageBoxInfo uimb = new UIMessageBoxInfo();

        uimb.title = titleStr;
        uimb.infomation = infoStr;
        uimb.chechInfo = string.Empty;  
        uimb.warningInfo = string.Empty;
        uimb.okString = CommonData.Instance.TranslatedLocalString(btn1StrID);
        // The second button and its text are added only when btn2FN is given; otherwise btn2StrID
        // is ignored.
        if (btn2FN != null)
        {
            uimb.cancelBtnstring = CommonData.Instance.TranslatedLocalString(btn2StrID);
        }

        if (btn2FN != null)
        {
            UIMessageBox.Show(uimb, topFrameContents, btn1FN, btn2FN);
        }
        else
        {
            UIMessageBox.Show(uimb, topFrameContents, btn1FN);
        }
    }

    public UIMessageBox ShowDialog(object title, object msg, object label, Action cb)
    {
        UIMessageBoxInfo msgBox = new UIMessageBoxInfo();

        // A string title is used as given; anything else must be a boxed int, read as a
        // local-string row ID, or the cast throws. The same rule holds for msg and label.
        msgBox.title        = title is string ? title as string : CommonData.Instance.TranslatedLocalString((int)title);
        msgBox.infomation   = msg   is string ? msg   as string : CommonData.Instance.TranslatedLocalString((int)msg);
        msgBox.okString     = label is string ? label as string : CommonData.Instance.TranslatedLocalString((int)label);

        msgBox.infoPivot    = UIWidget.Pivot.TopLeft;
        return UIMessageBox.Show(msgBox, topFrameContents, cb);
	}

    /// <summary>
    /// Two-button form of ShowDialog, with the same string-or-row-ID rule for each text and a
    /// choice of pivot for the message body.
    /// </summary>
    public UIMessageBox ShowDialog(object title, object msg, object label1, Action cb1, object label2, Action cb2, UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft)
    {
        return UIMessageBox.Show(new UIMessageBoxInfo
        {
            title          = title  is string ? title  as string : CommonData.Instance.TranslatedLocalString((int)title),
            infomation     = msg    is string ? msg    as string : CommonData.Instance.TranslatedLocalString((int)msg),
            okString       = label1 is string ? label1 as string : CommonData.Instance.TranslatedLocalString((int)label1),
            cancelBtnstring= label2 is string ? label2 as string : CommonData.Instance.TranslatedLocalString((int)label2),
            infoPivot      = pivot
        }, topFrameContents, cb1, cb2);
    }

    public void ShowTipInfo(bool show)
    {
        // Finds the loading page pushed in Start by its clone name; if that page is gone, Find
        // returns null and the next call throws.
        GameObject updateLoadingPage = GameObject.Find("UpdateLoadingPage(Clone)");
        
        updateLoadingPage.GetComponent<UpdateLoadingPage>().EnableTip(show);
    }

    /// <summary>
    /// Assigned to the message handler's ShowErrorDialog in Start; it shows the caller's info on
    /// the top frame with any number of button callbacks.
    /// </summary>
    public UIMessageBox ShowNetworkErrorDialog(UIMessageBoxInfo info, params Action[] callbacks)
    {
        return UIMessageBox.Show(info, topFrameContents, callbacks);
    }

    public void ShowQuitGameDialog()
    {
        _ShowQuitGameDialog();
    }

    private void _ShowQuitGameDialog()
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = string.Empty;
        info.infomation = MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(203));
        info.okString = MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(204));
        info.cancelBtnstring = MainUIGeneral.FormatString(CommonData.Instance.TranslatedLocalString(9));

        UIMessageBox dialog = UIMessageBox.Show(info
            , topFrameContents
            , delegate()
            {
                // The confirm button quits the application; the cancel delegate is empty, so it
                // only closes the dialog.
                Application.Quit();
            }
            , delegate() { }
            );
    }

    /// <summary>
    /// The Conditional attribute removes every call to this method unless the ANTI_CHEAT symbol is
    /// defined.
    /// </summary>
    [System.Diagnostics.Conditional("ANTI_CHEAT")]
    void LogAntiCheat()
    {
        Debug.Log("Anti-Cheat On!!!!");
    }
}
