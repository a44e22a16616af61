/*
 * Runs a scripted tutorial inside a battle. OnEnable picks a tutorial entry from the round table,
 * or from the iAvgID override, and finishes at once if that entry was already seen. Otherwise it
 * preloads speaker icons, spawns the enemies the round forces to appear, pauses all AIs and shows
 * the first script line. Each line sets dialogue, an arrow mark, camera work and HUD state, and
 * _bScreenEvent decides whether the line advances by a screen tap or by pressing the HUD control
 * it points at. Button handlers, Update input and joystick movement all lead into NextScript, and
 * _AVGCompleted restores play after the last line and hands control back to the main controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Must share a GameObject with TELRIRELMainController, which Awake fetches with GetComponent. As
/// the IHUDControllerActor it receives the HUD gamepad button callbacks while the tutorial runs.
/// </summary>
public class TELRIRELTutorialState : MonoBehaviour, IHUDControllerActor
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it points at the most recently awakened instance.
    /// </summary>
    public static TELRIRELTutorialState Instance { get; private set; }
    /// <summary>
    /// When true, OnEnable skips asset preloading and calls _onPreloadComplete directly, which then
    /// uses enemy group key 0 instead of the round's group.
    /// </summary>
    public bool bIsStageShow = false;                       // true 스테이지 초기 화면 튜토리얼
    /// <summary>
    /// A non-zero value overrides the round table's AVG id in OnEnable. _AVGCompleted resets it to
    /// 0, so an override applies to one run only.
    /// </summary>
    public int iAvgID = 0;

    /// <summary>
    /// The HUD fields below are addressed by number from the tutorial data through _HUD (1–20) and
    /// _getArrowTarget (1–15).
    /// </summary>
    public GameObject _HUD_HP;
    public GameObject _HUD_SP;
    public GameObject _HUD_PCHead;
    public GameObject _HUD_MemberHead1;
    public GameObject _HUD_MemberHead2;
    public GameObject _Btn_Joystick;
    public GameObject _Btn_Switch;
    public GameObject _Btn_NormalAttack;
    public GameObject _Btn_Dodge;
    public GameObject _Btn_MainSkill;
    public GameObject _Btn_GroupSkill;
    public GameObject _Btn_LevelOption;
    public GameObject _HUD_Mission;
    public GameObject _HUD_Time;
    public GameObject _HUD_Kill;
    public GameObject _HUD_AutoFight;
    public GameObject _Btn_Fever;
    public GameObject _HUD_Camp;
    public GameObject _Btn_AutoFight;
    /// <summary>
    /// Holds the tip prefab instance for the current line. _ShowScript destroys it before it loads
    /// the next one.
    /// </summary>
    public GameObject _TipTexture;
    public GameObject _Mission_Background;
    public GameObject _HUD_Drop;
    /// <summary>
    /// Used only when iAvgID is 0. A value of 0 selects the round's m_AVG, 1 selects m_AVG1, and
    /// any other value selects m_AVG2.
    /// </summary>
    public int iTrigger = 0;

    /// <summary>
    /// Maps a line's m_iArrowTargetID to a HUD object so _IsTargetBtn can tell whether a pressed
    /// control is the one the line asks for. It covers 1–20, while _getArrowTarget stops at 15, so
    /// ids 16–20 can be matched as targets but never get an arrow mark.
    /// </summary>
    GameObject _HUD(int index)
    {
        switch (index)
        {
            case 1: return _HUD_HP;
            case 2: return _HUD_SP;
            case 3: return _HUD_PCHead;
            case 4: return _HUD_MemberHead1;
            case 5: return _HUD_MemberHead2;
            case 6: return _Btn_Joystick;
            case 7: return _Btn_Switch;
            case 8: return _Btn_NormalAttack;
            case 9: return _Btn_Dodge;
            case 10: return _Btn_MainSkill;
            case 11: return _Btn_LevelOption;
            case 12: return _HUD_Mission;
            case 13: return _HUD_Time;
            case 14: return _HUD_Kill;
            case 15: return _Btn_GroupSkill;
            case 16: return _Btn_Fever;
            case 17: return _HUD_Camp;
            case 18: return _Btn_AutoFight;
            case 19: return _Mission_Background;
            case 20: return _HUD_Drop;
        }
        // Unknown ids give null, which matches no assigned button.
        return null;
    }

    private TELRIRELMainController m_pMainController;

    private SmoothFollow m_pCameraController;

    private TutorialEntry m_pTutorialInfo;
    /// <summary>
    /// Only NextStep changes this value.
    /// </summary>
    private int _iStep = -1;
	// Targets
	Dictionary<int, List<GameObject>> _vTargets = new Dictionary<int, List<GameObject>>();

    private HUDAVG _pHUDAVG;
    private HUDGamepadButton _pHudGamePad;
    private JoystickUI _pJoystickUI;
    /// <summary>
    /// Index of the current line in m_liTutorialInfos. A value equal to Count means the script is
    /// finished.
    /// </summary>
    int _iScript = 0;
    /// <summary>
    /// Stays false until the preload completes, so Update ignores buttons and the joystick while
    /// enemies are not yet spawned.
    /// </summary>
    bool _bStarted = false;
    GameObject _pGamePad;
    GameObject _pOption;
    GameObject _pAVGHero;
    GameObject _pPlayerStats;
    GameObject _pLevelInfo;
    TrainingMarkManager _markManager;

    #region Preload Header

    /// <summary>
    /// 预加载的列表
    /// </summary>
    private List<string> _liPreload = new List<string>();

    /// <summary>
    /// 资源加载监听器
    /// </summary>
    private ABAssetModel.Listener _pLoadingListener = new ABAssetModel.Listener();

    #endregion

    // 스크린 이벤트 컨트롤
    GameObject _pScreenEvent;
    /// <summary>
    /// When true, the button handlers ignore input and a tap on the screen event object advances
    /// the line. When false, the player must press the HUD control the line points at. NextScript
    /// proceeds only while it is true.
    /// </summary>
    bool _bScreenEvent = true;  // AVG 대사중에
    /// <summary>
    /// The x value becomes the screen event object's local z when the screen event is on, and the y
    /// value when it is off.
    /// </summary>
    Vector2 _v2ScreenEventPos = new Vector2(-150, 1);

    /// <summary>
    /// Cleared in Awake when the main controller has no second card (member 1) or no third card
    /// (member 2).
    /// </summary>
    bool _bHasMember1 = true;
    bool _bHasMember2 = true;

    #region HUDController Action
    /// <summary>
    /// Each handler follows the same pattern. It ignores input during tap-screen lines, and it
    /// performs the action whenever the main controller reports the button active. It advances only
    /// if the current line targets this button. The handler sets _bScreenEvent to true before
    /// NextScript because NextScript returns early while that flag is false.
    /// </summary>
    void IHUDControllerActor.OnHCButton1()
    {
        // AVG 대화중에는 입력을 무시
        if (true == _bScreenEvent)
        {
            return;
        }

        // The index passed to IsButtonActive is the _HUD number of the same control, here 8 for
        // _Btn_NormalAttack.
        if(m_pMainController.IsButtonActive(8)==true)
        {
            CharController pc = m_pMainController.MainPC.GetComponent<CharController>();
            pc.DoAttack();

            if (false == _IsTargetBtn(_Btn_NormalAttack))
            {
                return;
            }

            _setScreegEvent(true);
            NextScript();
        }
    }
    void IHUDControllerActor.OnHCButton2()
    {
        // AVG 대화중에는 입력을 무시
        if (true == _bScreenEvent)
        {
            return;
        }

        // Index 9 is _Btn_Dodge in _HUD.
        if (m_pMainController.IsButtonActive(9) == true)
        {
            CharController pc = m_pMainController.MainPC.GetComponent<CharController>();
            pc.DoDodge();

            if (false == _IsTargetBtn(_Btn_Dodge))
            {
                return;
            }

            _setScreegEvent(true);
            NextScript();
        }
    }
    void IHUDControllerActor.OnHCButton3()
    {
        // AVG 대화중에는 입력을 무시
        if (true == _bScreenEvent)
        {
            return;
        }

        // Index 10 is _Btn_MainSkill in _HUD.
        if (m_pMainController.IsButtonActive(10) == true)
        {
            CharController pc = m_pMainController.MainPC.GetComponent<CharController>();
            pc.DoSkill();

            if (false == _IsTargetBtn(_Btn_MainSkill))
            {
                return;
            }

            _setScreegEvent(true);
            NextScript();
        }
    }
    void IHUDControllerActor.OnHCButton4()
    {
        // AVG 대화중에는 입력을 무시
        if (true == _bScreenEvent)
        {
            return;
        }

        // Index 15 is _Btn_GroupSkill in _HUD. The action here is the main controller's friend
        // call, not a CharController call.
        if (m_pMainController.IsButtonActive(15) == true)
        {
            m_pMainController.OnCallFriend();

            if (false == _IsTargetBtn(_Btn_GroupSkill))
            {
                return;
            }

            _setScreegEvent(true);
            NextScript();
        }
    }
    /// <summary>
    /// Switches to party member 1. The swap happens only when the main controller allows it and the
    /// current character's DoOutStage returns true.
    /// </summary>
    void IHUDControllerActor.OnHCButton5()
    {
        if (true == _bScreenEvent)
        {
            return;
        }

        if (m_pMainController.IsButtonActive(4) == true)
        {
            if (m_pMainController.CanChangePlayer())
            {
                CharController pc = m_pMainController.MainPC.GetComponent<CharController>();
                if (pc.DoOutStage() == true)
                {
                    m_pMainController.ChangePlayer(false, 1);
                }
            }

            // Either the switch button or the first member head counts as the target, so a line
            // pointing at id 4 or id 7 both advance here.
            if (false == _IsTargetBtn(_Btn_Switch) && false == _IsTargetBtn(_HUD_MemberHead1))
            {
                return;
            }

            _setScreegEvent(true);
            NextScript();
        }
    }
    void IHUDControllerActor.OnHCButton6()
    {
        if (true == _bScreenEvent)
        {
            return;
        }

        // Index 5 is _HUD_MemberHead2. The swap uses slot 2, and only the member 2 head counts as
        // the target.
        if (m_pMainController.IsButtonActive(5) == true)
        {
            if (m_pMainController.CanChangePlayer())
            {
                CharController pc = m_pMainController.MainPC.GetComponent<CharController>();
                if (pc.DoOutStage() == true)
                {
                    m_pMainController.ChangePlayer(false, 2);
                }
            }

            if (false == _IsTargetBtn(_HUD_MemberHead2))
            {
                return;
            }

            _setScreegEvent(true);
            NextScript();
        }
    }
    /// <summary>
    /// Does nothing, so this button neither acts nor advances the script.
    /// </summary>
    void IHUDControllerActor.OnHCButton7()
    {
    }
    #endregion

    /// <summary>
    /// Caches scene objects by name. _ShowScript later uses _pHUDAVG and _markManager without null
    /// checks, so the scene needs an object named HUD_AVG. _Btn_Joystick must also be assigned
    /// because FindChild is called on it.
    /// </summary>
    void Awake()
    {
        Instance = this;
        m_pMainController = GetComponent<TELRIRELMainController>();

        GameObject mainCamera=GameObject.FindGameObjectWithTag("MainCamera");
        if (mainCamera)
        {
            m_pCameraController = mainCamera.GetComponent<SmoothFollow>();
        }

        GameObject hudAVGObj = GameObject.Find("HUD_AVG");
        if (hudAVGObj)
        {
			_pHUDAVG = hudAVGObj.GetComponent<HUDAVG>();

			// Creates the mark manager from a Resources prefab and attaches it to the AVG HUD.
			// Arrow marks are drawn with the TrainingMarkV2 prefab.
			_markManager = (Object.Instantiate(Resources.Load("UILocal/Prefabs/TrainingMarkManager")) as GameObject).GetComponent<TrainingMarkManager>();
			_markManager.Initialize(hudAVGObj, true);
			_markManager.DefaultMarkPrefab = "UILocal/Prefabs/TrainingMarkV2";
			_markManager.DelayTime = 0f;
        }

        // CheckJoyStickTouch calls GetMove on this component every started frame without a null
        // check, so the child named hud_joystick_button needs a JoystickUI.
        Transform pJoystickUITransform=_Btn_Joystick.transform.FindChild("hud_joystick_button");
        if(pJoystickUITransform)
        {
            _pJoystickUI = pJoystickUITransform.GetComponent<JoystickUI>();
        }

        _pGamePad = GameObject.Find("HUD_GamePadButton");
        _pOption = GameObject.Find("HUD_LevelOption");
        _pPlayerStats = GameObject.Find("HUD_PlayerStats");
        _pLevelInfo = GameObject.Find("HUD_LevelInfo");

        #region Loading Binding

        // Unity runs Awake before OnEnable, so these handlers are bound before OnEnable starts the
        // preload task that reports to them.
        _pLoadingListener.onLoadError = new ABAssetModel.Listener.FnErrorHandler(_onPreloadError);
        _pLoadingListener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(_onPreloadComplete);

        #endregion 

        // This object is the tap target that _setScreegEvent moves and whose collider it toggles.
        _pScreenEvent = GameObject.Find("AVG_Button");

        // 현재 AVG가 없는 튜토리얼에 대한 대응이다.
        if (null == m_pMainController.SndPCCard)
        {
            _bHasMember1 = false;
        }

        if (null == m_pMainController.TrdPCCard)
        {
            _bHasMember2 = false;
        }
    }

    /// <summary>
    /// CancelInvoke drops any NextScript calls that SkipScript queued and that have not run yet.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        CancelInvoke();
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// The index is a position in _liPreload, and it names the path that failed.
    /// </summary>
    private void _onPreloadError(int index, string error)
    {
        Debug.LogError((string.Format("Loading State Preload Error: {0}, {1}", _liPreload[index], error)));
    }

    private void _onPreloadComplete(int index)
    {
        // Captured here so camera work with look target 0 can focus the main character.
        _pAVGHero = m_pMainController.MainPC;
        Queue<int> qDropRate = m_pMainController.dropQueue;

        int iKeyID = bIsStageShow ? 0 : CommonData.Instance.RoundTable.Data[m_pMainController.Round].m_EnemyGroupID;
        if (CommonData.Instance.EnemyTable.Data.ContainsKey(iKeyID) == true)
        {
            List<Game.EnemyInfo> liEnemy = CommonData.Instance.EnemyTable.Data[iKeyID];
            float fMonAttrRate = m_pMainController._fMonAttrRate;
            // An enemy entry earns the reward when its monster ID equals the round's mission
            // parameter. For example, with a target of 5 and entries 5 and 7, only entry 5 is
            // rewarded. A target of -1 rewards every entry whose m_SceneObjType is 0.
            int targetMonsterID = CommonData.Instance.RoundTable.Data[m_pMainController.Round].m_MissionParams[1];
            foreach (Game.EnemyInfo enemyInfo in liEnemy)
            {
                if (enemyInfo.m_ForceAppearing != 2)
                {
                    continue;
                }

                var vObjects = new List<GameObject>();
                bool bReward = (targetMonsterID == enemyInfo.m_MonsterID);
                if ((targetMonsterID == -1) && (enemyInfo.m_SceneObjType == 0))
                {
                    bReward = true;
                }
                // Each spawned entry takes one value from the drop queue in order, and gets -1
                // once the queue is empty.
                m_pMainController.CreateEnemy(enemyInfo, bReward, fMonAttrRate, enemyInfo.m_Num, qDropRate.Count > 0 ? qDropRate.Dequeue() : -1, null, vObjects);

                // Entries that share a monster ID add their objects to one list, so index 0 is
                // always the first object spawned for that ID.
                if (_vTargets.ContainsKey(enemyInfo.m_MonsterID) == true)
                {
                    _vTargets[enemyInfo.m_MonsterID].AddRange(vObjects);
                }
                else
                {
                    _vTargets.Add(enemyInfo.m_MonsterID, vObjects);
                }
            }
        }

        _SetPauseGame(true);
        _bStarted = true;
        _ShowScript();
    }

    void OnEnable()
    {
        // Forces normal speed while the tutorial runs. Update enforces this every frame, and
        // _AVGCompleted restores the pause controller's value.
        PauseController.timeScale = 1.0f;

        m_pMainController.HideTimer(true);

        int iAvgID = this.iAvgID != 0 ? this.iAvgID : iTrigger == 0 ? CommonData.Instance.RoundTable.Data[m_pMainController.Round].m_AVG : iTrigger == 1 ? CommonData.Instance.RoundTable.Data[m_pMainController.Round].m_AVG1 : CommonData.Instance.RoundTable.Data[m_pMainController.Round].m_AVG2;
        m_pTutorialInfo = CommonData.Instance.TutorialTable.Data[iAvgID];
        _iScript = 0;
        _bStarted = false;

        // Handles an entry that was already seen. If the recorded CurrentAVG has reached this id
        // and repeats are off, the whole script is skipped. The completion is flagged as skipped
        // and runs on the next frame instead of inside OnEnable.
        if (m_pMainController.CurrentAVG >= iAvgID && false == CommonData.RepeatAVG)
        {
            CDaemon.CallAfterOneFrame(() =>
            {
                m_pMainController._bSkippedAVG = true;

                _AVGCompleted();
            });

            return;
        }

        // The HUD actor is reassigned on every enable so gamepad buttons reach this instance's
        // OnHCButton handlers.
        if (null == _pHudGamePad)
        {
            GameObject rpHud = GameObject.Find("HUD_GamePadButton");

            if (rpHud)
            {
                _pHudGamePad = rpHud.GetComponent<HUDGamepadButton>();
                _pHudGamePad._HUDControllerActor = this;
            }
        }
        else
        {
            _pHudGamePad._HUDControllerActor = this;
        }

        _vTargets.Clear();

        _liPreload.Clear();

        #region Pre Load

        // Only lines with a negative speaker need an icon preloaded, and the card id is the
        // absolute value, so speaker -1203 loads card 1203's head icon. Zero and positive speakers
        // use icons that are resolved without this preload.
        foreach (TutorialEntry.TutorialInfo pInfo in m_pTutorialInfo.m_liTutorialInfos)
        {
            if(0 <= pInfo.m_iTalkCharacter)
            {
                continue;
            }

            Game.CardInfo pCardInfo = CommonData.Instance.CardInfoTable.Data[Mathf.Abs(pInfo.m_iTalkCharacter)];

            if (null == pCardInfo || null == pCardInfo.Appearance)
            {
                continue;
            }

            _liPreload.Add(ABAssetModel.MergePath("Texture/Icon/", pCardInfo.Appearance.HeadIcon));
        }

        #endregion

        // The stage-show tutorial loads no icons and goes straight to spawning and the first line.
        if (bIsStageShow == true)
        {
            _onPreloadComplete(0);
        }
        else
        {
            // 화면에 띄울 미리 로딩 데이터를 갱신한다.
            m_pMainController.AssetModelObj.InceptTask(_liPreload, _pLoadingListener, false);
        }
    }

    // 스크립트의 넘어갈 단계 플래그
    public void NextStep()
    {
        // Only advances _iStep; the script position is not affected.
        _iStep++;
    }

    /// <summary>
    /// Shows the line at _iScript, or completes the tutorial when the index has passed the last
    /// line. The speaker is chosen by m_iTalkCharacter. A value of 0 means no icon, 1 means the
    /// player's starting card picked by BornType, and a key in _vTargets means the first spawned
    /// object's icon. A negative value means card |id|, and any other positive value falls back to
    /// the player's card.
    /// </summary>
    void _ShowScript()
    {
        _markManager.ClearOldMark();

        // NextScript and SkipScript both reach this check after the last line, and this is where
        // the tutorial completes.
        if (_iScript >= m_pTutorialInfo.m_liTutorialInfos.Count)
        {
            _AVGCompleted();
            return;
        }

        _HUD_AutoFight.SetActive(false);
        TutorialEntry.TutorialInfo pInfo = m_pTutorialInfo.m_liTutorialInfos[_iScript];
        int iSpeakerID = pInfo.m_iTalkCharacter;
        // The speaker cases differ only in the icon path and in whether the player's name replaces
        // <$pc>. That replacement happens for speaker 0, speaker 1 and the fallback, but not for
        // spawned monster or negative card speakers.
        if (iSpeakerID == 0)
        {
            string avg_msg = CommonData.Instance.AVGTextTable.GetString(pInfo.m_iAVGMsgID);
            avg_msg = avg_msg.Replace("<$pc>", Game.GameApp.Instance.SelfData.Name);
            _pHUDAVG.BoardSide = (HUDAVG.Side)pInfo.m_iBoardSide;
			_pHUDAVG.ShowAVG("", avg_msg);
			_pHUDAVG.ShowAVGModel(pInfo);
			var target1 = _getArrowTarget(pInfo.m_iArrowTargetID);
			_markManager.ClearOldMark();
			// A mark is drawn only when the arrow id maps to a HUD object in _getArrowTarget
			// (1–15) and no mark is showing after the clear.
			if (null != target1 && _markManager.IsEmptyMark)
			{
				_markManager.DisplayTrainingMark(
					(TrainingMarkManager.MarkTpye)pInfo.m_iArrowSide,
					target1,
					pInfo.m_vMarkShift,
					pInfo.m_MarkLabel);
			}
            // Lines that point at a pressable control turn tap mode off, so only that control
            // advances them. For example, arrow id 8 waits for the attack button, while arrow id 1
            // (HP) or 0 advances on a screen tap.
            _setScreegEvent((false == _isTouchTarget(pInfo.m_iArrowTargetID)) ? true : false);
        }
        else if (iSpeakerID == 1)
        {
            List<List<int>> pData = CommonData.Instance.GameSettings.GetCreatPlayerCards();
            
            int iCardID = pData[Game.GameApp.Instance.SelfData.BornType][0];
            string Icon = CommonData.Instance.CardInfoTable.Data[iCardID].Appearance.HeadIcon;
            string avg_msg = CommonData.Instance.AVGTextTable.GetString(pInfo.m_iAVGMsgID);
            avg_msg = avg_msg.Replace("<$pc>", Game.GameApp.Instance.SelfData.Name);
            _pHUDAVG.BoardSide = (HUDAVG.Side)pInfo.m_iBoardSide;
			_pHUDAVG.ShowAVG(ABAssetModel.MergePath("Texture/Icon/", Icon), avg_msg);
			_pHUDAVG.ShowAVGModel(pInfo);
			var target2 = _getArrowTarget(pInfo.m_iArrowTargetID);
			_markManager.ClearOldMark();
			if (null != target2 && _markManager.IsEmptyMark)
			{
				_markManager.DisplayTrainingMark(
					(TrainingMarkManager.MarkTpye)pInfo.m_iArrowSide,
					target2,
					pInfo.m_vMarkShift,
					pInfo.m_MarkLabel);
			}
            _setScreegEvent((false == _isTouchTarget(pInfo.m_iArrowTargetID)) ? true : false);
        }
        else if (_vTargets.ContainsKey(iSpeakerID) == true)
        {
            string Icon = _vTargets[iSpeakerID][0].GetComponent<CharacterAttribute>()._sIcon;
            string avg_msg = CommonData.Instance.AVGTextTable.GetString(pInfo.m_iAVGMsgID);
            _pHUDAVG.BoardSide = (HUDAVG.Side)pInfo.m_iBoardSide;
			_pHUDAVG.ShowAVG(ABAssetModel.MergePath("Texture/Icon/", Icon), avg_msg);
			_pHUDAVG.ShowAVGModel(pInfo);
			var target3 = _getArrowTarget(pInfo.m_iArrowTargetID);
			_markManager.ClearOldMark();
			if (null != target3 && _markManager.IsEmptyMark)
			{
				_markManager.DisplayTrainingMark(
					(TrainingMarkManager.MarkTpye)pInfo.m_iArrowSide,
					target3,
					pInfo.m_vMarkShift,
					pInfo.m_MarkLabel);
			}
            _setScreegEvent((false == _isTouchTarget(pInfo.m_iArrowTargetID)) ? true : false);
        }
        else if (iSpeakerID < 0)
        {
            string Icon = CommonData.Instance.CardInfoTable.Data[Mathf.Abs(iSpeakerID)].Appearance.HeadIcon;
            string avg_msg = CommonData.Instance.AVGTextTable.GetString(pInfo.m_iAVGMsgID);
            _pHUDAVG.BoardSide = (HUDAVG.Side)pInfo.m_iBoardSide;
			_pHUDAVG.ShowAVG(ABAssetModel.MergePath("Texture/Icon/", Icon), avg_msg);
			_pHUDAVG.ShowAVGModel(pInfo);
			var target4 = _getArrowTarget(pInfo.m_iArrowTargetID);
			_markManager.ClearOldMark();
			if (null != target4 && _markManager.IsEmptyMark)
			{
				_markManager.DisplayTrainingMark(
					(TrainingMarkManager.MarkTpye)pInfo.m_iArrowSide,
					target4,
					pInfo.m_vMarkShift,
					pInfo.m_MarkLabel);
			}
            _setScreegEvent((false == _isTouchTarget(pInfo.m_iArrowTargetID)) ? true : false);
        }
        else
        {
            List<List<int>> pData = CommonData.Instance.GameSettings.GetCreatPlayerCards();
            
            int iCardID = pData[Game.GameApp.Instance.SelfData.BornType][0];
            string Icon = CommonData.Instance.CardInfoTable.Data[iCardID].Appearance.HeadIcon;
            string avg_msg = CommonData.Instance.AVGTextTable.GetString(pInfo.m_iAVGMsgID);
            avg_msg = avg_msg.Replace("<$pc>", Game.GameApp.Instance.SelfData.Name);
            _pHUDAVG.BoardSide = (HUDAVG.Side)pInfo.m_iBoardSide;
			_pHUDAVG.ShowAVG(ABAssetModel.MergePath("Texture/Icon/", Icon), avg_msg);
			_pHUDAVG.ShowAVGModel(pInfo);
			var target5 = _getArrowTarget(pInfo.m_iArrowTargetID);
			_markManager.ClearOldMark();
			if (null != target5 && _markManager.IsEmptyMark)
			{
				_markManager.DisplayTrainingMark(
					(TrainingMarkManager.MarkTpye)pInfo.m_iArrowSide,
					target5,
					pInfo.m_vMarkShift,
					pInfo.m_MarkLabel);
			}
            _setScreegEvent((false == _isTouchTarget(pInfo.m_iArrowTargetID)) ? true : false);
        }

        // Camera work 1 and 3 call FocusOn with the flag true or false, and camera work 2 snaps
        // with DirectFocusOn. Look target 0 is the hero, 1–3 is the first destroy box, and any
        // other value is the first object spawned for that monster ID. Unknown ids leave the
        // camera unchanged.
        if (pInfo.m_iCameraWork == 1)
        {
            int iLookTarget = m_pTutorialInfo.m_liTutorialInfos[_iScript].m_iLookTarget;
            if (iLookTarget == 0)
            {
                m_pCameraController.FocusOn(_pAVGHero.transform, true, null, 0.5f, 1.5f);
            }
            else if (iLookTarget > 0 && iLookTarget < 4)
            {
                _CameraFindTreasureBox(pInfo.m_iCameraWork);
            }
            else if (_vTargets.ContainsKey(iLookTarget) == true)
            {
                m_pCameraController.FocusOn(_vTargets[iLookTarget][0].transform, true, null, 0.5f, 1.5f);
            }
        }
        else if (pInfo.m_iCameraWork == 2)
        {
            int iLookTarget = m_pTutorialInfo.m_liTutorialInfos[_iScript].m_iLookTarget;
            if (iLookTarget == 0)
            {
                m_pCameraController.DirectFocusOn(_pAVGHero.transform);
            }
            else if (iLookTarget > 0 && iLookTarget < 4)
            {
                _CameraFindTreasureBox(pInfo.m_iCameraWork);
            }
            else if (_vTargets.ContainsKey(iLookTarget) == true)
            {
                m_pCameraController.DirectFocusOn(_vTargets[iLookTarget][0].transform);
            }
        }
        else if (pInfo.m_iCameraWork == 3)
        {
            int iLookTarget = m_pTutorialInfo.m_liTutorialInfos[_iScript].m_iLookTarget;
            if (iLookTarget == 0)
            {
                m_pCameraController.FocusOn(_pAVGHero.transform, false, null, 0.5f, 1.5f);
            }
            else if (iLookTarget > 0 && iLookTarget < 4)
            {
                _CameraFindTreasureBox(pInfo.m_iCameraWork);
            }
            else if (_vTargets.ContainsKey(iLookTarget) == true)
            {
                m_pCameraController.FocusOn(_vTargets[iLookTarget][0].transform, false, null, 0.5f, 1.5f);
            }
        }

        // The HUD layout is applied on every line, so each line fully decides which HUD parts are
        // visible.
        m_pMainController.HUDDisplay(m_pTutorialInfo.m_liTutorialInfos[_iScript].m_iHUDState);

        if (_TipTexture != null)
        {
            Object.Destroy(_TipTexture);
            _TipTexture = null;
        }

        // The tip is a prefab under UILocal/Prefabs added as a child of the AVG HUD. A missing
        // prefab silently shows nothing.
        if (!string.IsNullOrEmpty(m_pTutorialInfo.m_liTutorialInfos[_iScript].m_sTexture))
        {
            GameObject pResObj = (Resources.Load("UILocal/Prefabs/" + m_pTutorialInfo.m_liTutorialInfos[_iScript].m_sTexture)) as GameObject;
            if (pResObj != null)
            {
                _TipTexture = NGUITools.AddChild(_pHUDAVG.gameObject, pResObj);
                _TipTexture.transform.localPosition = Vector3.zero;
            }
        }

        // Sends one record for specific pairs of tutorial id and line index. The checks form an
        // else-if chain, so at most one record goes out per line.
        if (pInfo.m_iTutorialID == 10000101 && _iScript == 0)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_07, true);
        }
        else if (pInfo.m_iTutorialID == 10000200 && _iScript == 0)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_08, true);
        }
        else if (pInfo.m_iTutorialID == 10000201 && _iScript == 3)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_09, true);
        }
        else if (pInfo.m_iTutorialID == 10000201 && _iScript == 4)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_10, true);
        }
        else if (pInfo.m_iTutorialID == 10000202 && _iScript == 3)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_11, true);
        }
        else if (pInfo.m_iTutorialID == 10000207 && _iScript == 1)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_12, true);
        }
        else if (pInfo.m_iTutorialID == 10000204 && _iScript == 2)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_13, true);
        }
    }

    /// <summary>
    /// Advances only while enabled and in tap mode, which is why the control handlers set
    /// _bScreenEvent before calling here. Before moving on, it applies the current line's delete
    /// rule. A value of 1 destroys all spawned targets, a value above 1 destroys that monster ID's
    /// objects, and 0 or below keeps them.
    /// </summary>
    void NextScript()
    {
        if (false == enabled)
        {
            return;
        }

        if (false == _bScreenEvent)
        {
            return;
        }

        TutorialEntry.TutorialInfo pInfo = m_pTutorialInfo.m_liTutorialInfos[_iScript];
        if (pInfo.m_iDelTarget == 1)
        {
            // The objects are destroyed while the keys are enumerated, and the map is emptied only
            // after the loop, because removing keys during the foreach would break the
            // enumeration.
            foreach (int iKeyID in _vTargets.Keys)
            {
                _DeleteAVGCharacter(iKeyID);
            }
            _vTargets.Clear();
        }
        else if (pInfo.m_iDelTarget > 1)
        {
            if (_DeleteAVGCharacter(pInfo.m_iDelTarget) == true)
            {
                _vTargets.Remove(pInfo.m_iDelTarget);
            }
        }

        // The index advances before _ShowScript, so reaching Count triggers completion there.
        _iScript++;
        _ShowScript();
    }

    void Update()
    {
        // The Attack, Skill, Fever and Dodge buttons on any joystick advance tap-mode lines. They
        // do nothing while the controller menu is open. NextScript still rejects them on lines
        // that wait for a specific control.
        if (_bStarted && (GameController.GetButtonDown("Attack", JoyNum.All) || GameController.GetButtonDown("Skill", JoyNum.All) || GameController.GetButtonDown("Fever", JoyNum.All) || GameController.GetButtonDown("Dodge", JoyNum.All)))
        {
            if (false == m_pMainController.IsShowingControllerMenu)
            {
                NextScript();
            }
        }

        if (_bStarted)
        {
            CheckJoyStickTouch();
        }

        // Keeps the game at normal speed for as long as this component is enabled.
        if (PauseController.timeScale != 1.0f)
        {
            PauseController.timeScale = 1.0f;
        }
    }

    /// <summary>
    /// Queues one NextScript per remaining line, 0.2 s apart. For example, with _iScript 2 and
    /// Count 5, calls fire at 0, 0.2 and 0.4 s. Each call rechecks tap mode, so the fast-forward
    /// stops at the first line that waits for a control. Invoke finds NextScript by its name
    /// string.
    /// </summary>
    void SkipScript()
    {       
        if (false == enabled)
        {
            return;
        }

        if (false == _bScreenEvent)
        {
            return;
        }

        for (int i = _iScript; i != m_pTutorialInfo.m_liTutorialInfos.Count; ++i)
        {
            Invoke("NextScript", (i - _iScript) * 0.2f);
        }
    }

    /// <summary>
    /// Lets outside code end the tutorial without reaching the last line.
    /// </summary>
    public void AVGComplete()
    {
        _AVGCompleted();
    }

    /// <summary>
    /// Ends the tutorial and returns control to the battle. The last line's tutorial id becomes
    /// CurrentAVG, and OnEnable compares against it to skip replays. The last line's next-state
    /// fields choose what follows. A value of -1 creates the result and goes to the main page, 0
    /// calls ChangeState, and 7 moves to level iNextStateID.
    /// </summary>
    void _AVGCompleted()
    {
        if (_markManager != null)
        {
            _markManager.ClearOldMark();
        }

        _pAVGHero = null;

        // Assumes the entry has at least one line, since the last element is read here and below.
        m_pMainController.CurrentAVG = m_pTutorialInfo.m_liTutorialInfos[m_pTutorialInfo.m_liTutorialInfos.Count - 1].m_iTutorialID;
        CharAnimation.pauseHitAirDownWait = false;
        iAvgID = 0;
        _iScript = 0;
        _vTargets.Clear();
        _SetPauseGame(false);
        _pHUDAVG.BoardSide = HUDAVG.Side.Bottom;
        _pHUDAVG.HideAVG();
        PauseController.timeScale = PauseController.Instance.TimeScaleValue;
        m_pMainController.HideTimer(false);
        if (m_pMainController.MainPC != null)
        {
            m_pMainController.MainPC.SetActive(true);
            // A character left waiting in the air-down hit state is sent the next event so it does
            // not stay stuck once the pause ends.
            if (m_pMainController.MainPC.GetComponent<CharAnimation>().GetHitAnimeState() == CharAnimation.HitAnimeState.HIT_AIR_DOWN_WAIT)
            {
                m_pMainController.MainPC.SendMessage("OnEventHitAirNext");
            }
            m_pCameraController.Target = m_pMainController.MainPC.transform;
            m_pCameraController.DirectFocusOn(m_pMainController.MainPC.GetComponent<CharAnimation>().APControl);
        }
        if (m_pMainController.IsMovieMode)
        {
            m_pCameraController.enabled = true;
        }
        int iNextState = m_pTutorialInfo.m_liTutorialInfos[m_pTutorialInfo.m_liTutorialInfos.Count - 1].m_iNextState;
        int iNextStateID = m_pTutorialInfo.m_liTutorialInfos[m_pTutorialInfo.m_liTutorialInfos.Count - 1].m_iNextStateID;
        if (iNextState == -1)
        {
            m_pMainController.CreateBattleLeavelResult(true);
            m_pMainController.SendMessage("GotoMainPage");
        } if (iNextState == 0)
        {
            m_pMainController.ChangeState();
        }
        else if (iNextState == 7)
        {
            m_pMainController.ChangeToNextLevel(iNextStateID);
        }
        m_pMainController.HUDDisplay(m_pTutorialInfo.m_liTutorialInfos[m_pTutorialInfo.m_liTutorialInfos.Count - 1].m_iNextHUDState);

        if (GameSettings.LowMemoryMode)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Toggles the pause on every AI. Each object tagged enemy must carry NPCAI, because a missing
    /// one throws. Player-tagged objects without NPCAI are skipped.
    /// </summary>
    void _SetPauseGame(bool pause)
    {
        GameObject[] enemyList;
        enemyList = GameObject.FindGameObjectsWithTag("enemy");
        foreach (var enemy in enemyList)
        {
            enemy.GetComponent<NPCAI>().SetPause(pause);
        }

        GameObject[] playerList;
        playerList = GameObject.FindGameObjectsWithTag("player");

        foreach (var player in playerList)
        {
            NPCAI ai = player.GetComponent<NPCAI>();
            if (ai == null)
                continue;
            ai.SetPause(pause);
        }
    }

    /// <summary>
    /// Destroys every object spawned for the monster ID but leaves its key in _vTargets. Callers
    /// remove or clear the key themselves. Returns whether the ID was present.
    /// </summary>
    bool _DeleteAVGCharacter(int monster_id)
    {
        if (_vTargets.ContainsKey(monster_id) == true)
        {
            List<GameObject> pObjects = _vTargets[monster_id];
            for (int i = 0; i != pObjects.Count; ++i)
            {
                Object.Destroy(pObjects[i]);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Finds the first sobj-tagged object whose name contains SIT_destroy_box. If none exists, the
    /// camera is not moved. camera_work has the same three meanings as in _ShowScript.
    /// </summary>
    void _CameraFindTreasureBox(int camera_work)
    {
        GameObject[] sObjList = GameObject.FindGameObjectsWithTag("sobj");
        GameObject pBoxObj = null;
        foreach (GameObject sObj in sObjList)
        {
            if (sObj.name.IndexOf("SIT_destroy_box") != -1)
            {
                pBoxObj = sObj;
                break;
            }
        }
        if (pBoxObj)
        {
            if (camera_work == 1)
            {
                m_pCameraController.FocusOn(pBoxObj.transform, true, null, 0.5f, 1.5f);
            }
            else if (camera_work == 2)
            {
                m_pCameraController.DirectFocusOn(pBoxObj.transform);
            }
            else if (camera_work == 3)
            {
                m_pCameraController.FocusOn(pBoxObj.transform, false, null, 0.5f, 1.5f);
            }
        }
    }

	/// <summary>
	/// Runs every frame once started. It ignores input when the on-screen stick reports no move and
	/// both controller axes stay under 0.1 in magnitude. For example, horizontal 0.05 and vertical
	/// -0.08 count as no input. Movement advances the script only on lines that point at the
	/// joystick, id 6.
	/// </summary>
	private void CheckJoyStickTouch()
	{
		if (_pJoystickUI.GetMove() == Vector2.zero &&
			Mathf.Abs(GameController.GetAxis("Horizontal", JoyNum.All)) < 0.1f &&
			Mathf.Abs(GameController.GetAxis("Vertical", JoyNum.All)) < 0.1f)
		{
			return;
		}

		if (false == _IsTargetBtn(_Btn_Joystick))
		{
			return;
		}

		_setScreegEvent(true);
		NextScript();
	}

	/// <summary>
	/// Gives the object an arrow mark is drawn on. Ids outside 1–15 return null, so those lines
	/// show no mark.
	/// </summary>
	private GameObject _getArrowTarget(int _iIndex)
	{
		switch (_iIndex)
		{
			case 1:     return _HUD_HP;
			case 2:     return _HUD_SP;
			case 3:     return _HUD_PCHead;
			case 4:     return _HUD_MemberHead1;
			case 5:     return _HUD_MemberHead2;
			case 6:     return _Btn_Joystick;
			case 7:     return _Btn_Switch;
			case 8:     return _Btn_NormalAttack;
			case 9:     return _Btn_Dodge;
			case 10:    return _Btn_MainSkill;
			case 11:    return _Btn_LevelOption;
            case 12:    return _HUD_Mission;
            case 13:    return _HUD_Time;
            case 14:    return _HUD_Kill;
            case 15:    return _Btn_GroupSkill;
        }

        return null;
    }

    /// <summary>
    /// Ids 4–11 and 15 are controls the player must press, so lines pointing at them wait for that
    /// press. Every other id, including the display-only HUD parts 1–3 and 12–14, leaves the line
    /// in tap mode.
    /// </summary>
    private bool _isTouchTarget(int _iIndex)
    {
        switch (_iIndex)
        {
            case 4: return true;
            case 5: return true;
            case 6: return true;
            case 7: return true;
            case 8: return true;
            case 9: return true;
            case 10: return true;
            case 11: return true;
            case 15: return true;
        }

        return false;
    }

    #region Public Function

    /// <summary>
    /// Switches between tap mode and control mode. The screen event object's local z becomes -150
    /// in tap mode and 1 otherwise. Its collider, if present, is enabled only in tap mode.
    /// </summary>
    private void _setScreegEvent( bool _bEnable )
    {
        _bScreenEvent = _bEnable;

        Vector3 pAVGEvent = _pScreenEvent.transform.localPosition;

        pAVGEvent.z = (_bScreenEvent ? _v2ScreenEventPos.x : _v2ScreenEventPos.y);

        _pScreenEvent.transform.localPosition = pAVGEvent;

        if (_pScreenEvent.collider)
        {
            _pScreenEvent.collider.enabled = _bEnable;
        }
    }

    /// <summary>
    /// Past the last line, every control counts as the target. Otherwise the control must be the
    /// one _HUD returns for the current line's arrow id.
    /// </summary>
    private bool _IsTargetBtn( GameObject btn )
    {
        if(m_pTutorialInfo.m_liTutorialInfos.Count <= _iScript)
        {
            return true;
        }

        if (_HUD(m_pTutorialInfo.m_liTutorialInfos[_iScript].m_iArrowTargetID)==btn)
        {
            return true;
        }

        return false;
    }
    #endregion
}
