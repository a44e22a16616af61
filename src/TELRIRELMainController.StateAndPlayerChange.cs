/*
 * Runs the battle's state machine and the switching of the controlled character. ChangeState is
 * the entry point for each phase change: its first call resumes or initialises friend-fight, skill
 * and fever-skill cooldowns, then it moves between loading, tutorial/AVG, playing and quit. It
 * hands off to ChangeToTutorialState, ChangeToSpecificAvgStage or ChangeToNextLevel. The Can…
 * methods check a switch and also start the switch cooldown and reset its timer. The matching
 * Change… methods then advance _iPlayerIndex or _PvpOpponentIdx over the three slots of _Players
 * or pvpOpponents, move control, buffs and DOTs, and refresh the game pad and HUD.
 */
using System;
using UnityEngine;

/// <summary>
/// 管理戰鬥流程
/// </summary>
public partial class TELRIRELMainController : MonoBehaviour
{
	/// <summary>
	/// Only acts when resuming a saved game. It rebuilds _liLoadedSobj from PlayerPrefs and
	/// destroys every "sobj"-tagged object standing on a saved X/Z spot. Every other "sobj" object
	/// gets a PhysicObject component if it lacks one.
	/// </summary>
	public void RemoveDeadSObj()
	{
		if (!IsLoadGame)
			return;
		
		// load deleted sobj & cal position
		if (PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID+"FG_SObj_Count", 0) > 0)
		{
			// Keys are prefixed with the account ID, so each account's saved objects stay
			// separate. A count of 3 reads indices 0, 1 and 2. The outer check keeps the loop from
			// starting when the count is 0.
			for (int i = PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID+"FG_SObj_Count"), indexS = 0; indexS != i; indexS++)
			{
				// float.MaxValue is the default for a missing key, so a pair is only added when
				// both its X and Z were stored.
				float fTmpx = PlayerPrefs.GetFloat(Game.GameApp.Instance.SelfData.AccountID+"FG_SObj_" + indexS + "_X", float.MaxValue);
				float fTmpz = PlayerPrefs.GetFloat(Game.GameApp.Instance.SelfData.AccountID+"FG_SObj_" + indexS + "_Z", float.MaxValue);
				if (fTmpx != float.MaxValue && fTmpz != float.MaxValue)
					_liLoadedSobj.Add(new Vector2(fTmpx, fTmpz));
			}
		}
		
		GameObject[] objSObjs = GameObject.FindGameObjectsWithTag("sobj");

		for(int i = 0; i < objSObjs.Length; i++)
		{
			bool bIsLoadedSObj = false;
			
			if (objSObjs[i] == null)
				continue;
			
			// _liLoadedSobj is appended to and never cleared here, so it holds every pair read so
			// far. The match uses only X and Z, because height is ignored.
			foreach (Vector2 itm in _liLoadedSobj)
			{
				if (Vector2.Distance(new Vector2(objSObjs[i].transform.position.x, objSObjs[i].transform.position.z), itm) < 0.01f)
				{
					// The object is taken out of path-finding obstacles before DestroyImmediate
					// removes it.
					if (PathFinder)
						PathFinder.RemoveObstacle(objSObjs[i]);
					
					// add removed SObj
					if (!_liRemovedSObj.Contains(objSObjs[i].name))
						_liRemovedSObj.Add(objSObjs[i].name);
					
					// DestroyImmediate removes the object within this frame, not at its end. The
					// break then stops the search for this object, and the flag skips adding a
					// PhysicObject to it.
					DestroyImmediate(objSObjs[i]);
					bIsLoadedSObj = true;
					break;
				}
			}
			
			if (bIsLoadedSObj)
				continue;
			
			PhysicObject tmpPhObject = objSObjs[i].GetComponent<PhysicObject>();
			
			if (!tmpPhObject)
			{
				objSObjs[i].AddComponent<PhysicObject>();
			}
		}
	}
	
	/// <summary>
	/// Reads the three actor counts from the level table row for the current LevelID.
	/// </summary>
	public void InitActors()
	{
		_iActorsInRound = CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_ActorInRound;
		_iActorsOutRound = CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_ActorOutRound;
		_iActorsLostNum = CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_ActorLostNum;
	}
	
	public void InitFriendFight()
	{
		// In PVP the friend-fight button is switched off and no friend-fight counters are set up.
		if (Pvp.active || pvp)
		{
			_pHUDGamePad.ActiveFriendFight(false);
			
			return;
		}
		
		// -1 marks "nothing loaded": the uses count then comes from the VIP table, and the
		// cooldown timer starts full. A resumed game instead restores its saved values.
		_iFriendFight = (_liLoadedFriendFight == -1) ? CommonData.Instance.VipTable[Game.PlayerData.Instance.vipLevel].friendFight : _liLoadedFriendFight;
		_fFriendFightCDTimer = (_liLoadedFriendCDTime == -1.0f) ? _fFriendFightCDMaxTime : _liLoadedFriendCDTime;
		_pHUDGamePad.EnableMusoBtn(false);
		_pHUDGamePad.SetFriendFight(_iFriendFight);
		
		if (_iFriendFight > 0) {
			// The argument is the remaining cooldown. With a max of 30 and a loaded timer of 10,
			// the HUD counts down 20. With no loaded timer it counts down 0.
			_pHUDGamePad.StartFriendCDTimer(_fFriendFightCDMaxTime - _fFriendFightCDTimer);
		}
	}
	
	public void InitSkill()
	{
		// Every slot's skill timer is set to its maximum, so the cooldown passed to the HUD for
		// the current slot is always 0 here.
		for (int i = 0; i < _fSkillTimes.Length; i++)
		{
			_fSkillTimes[i] = _fSkillCDMaxTimes[i];
		}

		_pHUDGamePad.EnableSkillBtn(false);
		_pHUDGamePad.StartSkillCDTimer(_fSkillTimes[_iPlayerIndex] - _fSkillCDMaxTimes[_iPlayerIndex]);
	}
	
	public void InitFeverSkill()
	{
		for (int i = 0; i < _fFeverSkillTimes.Length; i++){
			_fFeverSkillTimes[i] = _fFeverSkillCDMaxTimes[i];
		}
		
		// The fever button is shown only when the current slot's card is a fever card. It then
		// starts disabled with zero cooldown left.
		_pHUDGamePad.ActiveFeverSkillBtn(_pBattleData.Characters[_iPlayerIndex].Info.IsFeverCard);
		_pHUDGamePad.EnableFeverSkillBtn(false);
		_pHUDGamePad.StartFeverSkillCDTimer(_fFeverSkillTimes[_iPlayerIndex] - _fFeverSkillCDMaxTimes[_iPlayerIndex]);
	}	
	
	/// <summary>
	/// The steps above the switch run on every call. Loading a save and the friend-fight, skill and
	/// fever setup run only until _bLoadGameCompleted is set, so they happen once per battle.
	/// </summary>
	public void ChangeState()
	{
		_dropQueue = null;
		// Editor art-test mode overrides the state before the switch, so only the loading panel is
		// turned off.
		if (_pTestMode.UseEditorSetting && _pTestMode.edArtTest)
		{
			_iState = (int)eGameState.eGameState_ArtTest;	
		}
		
		// for resume game
		if (IsLoadGame && !_bLoadGameCompleted)
		{
			// A resumed game restores its save except in PVP, guild battle or movie mode. In those
			// modes _pFightingState is still told it is resuming.
			if (!Pvp.active &&
			    !Game.GameApp.Instance.SelfData.IsGuildBattle &&
			    !IsMovieMode){
				LoadGame();
			}
			
			_pFightingState._bLoadGame = true;
		}
		// A guild battle loads its save even when IsLoadGame is false.
		if (Game.GameApp.Instance.SelfData.IsGuildBattle && !_bLoadGameCompleted)
		{
			LoadGame();
			
			_pFightingState._bLoadGame = true;
		}
		if (!_bLoadGameCompleted){
			InitFriendFight();
			InitSkill();
			InitFeverSkill();
		}
		
		_bLoadGameCompleted = true;

		Game.RoundInfo pRoundInfo = null;
		// Each call asks for the round's BGM again. Low-memory mode falls back to a fixed track.
		// PVP plays no round BGM.
		if (CommonData.Instance.RoundTable.Data.ContainsKey(_iRound))
		{
			pRoundInfo = CommonData.Instance.RoundTable.Data[_iRound];

			if (!Pvp.active){
				if (!GameSettings.LowMemoryMode) {
					GameSoundManager.Instance.PlayBGM(pRoundInfo.m_BGM, true);
				} else {
					GameSoundManager.Instance.PlayBGM("KF_bgm_01", true);
				}
			}
		}

		switch (_iState)
		{
		case (int)eGameState.eGameState_Loading: // 載入
			// A round whose AVG key is in the tutorial table opens the tutorial first, except in
			// multiplayer. Otherwise play begins at once.
			if (pRoundInfo != null && CommonData.Instance.TutorialTable.Data.ContainsKey(pRoundInfo.m_AVG) && !multiplayer)
			{
				_iState = (int)eGameState.eGameState_Tutorial;	// 教學
				
				if (IsMovieMode){
					// In movie mode the tutorial starts after a 2-second delay, and iTrigger is
					// left as it is.
					CDaemon.DelayCall(2.0f, delegate {
						_pLoadingState.enabled = false;
						_pTutorialState.enabled = true;
						_pTutorialState.NextStep();
					});
				}
				else {
					_pLoadingState.enabled = false;
					_pTutorialState.iTrigger = 0;
					_pTutorialState.enabled = true;
					_pTutorialState.NextStep();
				}
			}
			else
			{
				_iState = (int)eGameState.eGameState_Playing;
				
				_pLoadingState.enabled = false;
				_pFightingState.enabled = true;
			}
			
			// Runs for both branches: camera limits, HUD, removal of the loading page and the
			// start of per-frame updates through bUpdate.
			_pMainCamera.GetComponent<SmoothFollow>().SetUpLimitPos();
			if (_pHUDPlayerState)
			{
				if (IsMovieMode)
					_pHUDPlayerState.gameObject.SetActive(false);
				else
					UpdateHUDPlayerState(true);
			}

			Destroy(GameObject.Find("LoadingPage"));

			// start update
			bUpdate = true;
			
			UpdateGameButtonState();
			LoadAutoFighting();
			StartCoroutine(CheckForControllers());
			
			break;

		case (int)eGameState.eGameState_Game: // 遊戲
			// A return from a paused or game phase only turns fighting back on and re-attaches the
			// HUD controller.
			_iState = (int)eGameState.eGameState_Playing;
			_pFightingState.enabled = true;
			_pFightingState.SetHUDControllerActorToThis();
			
			break;

		case (int)eGameState.eGameState_Playing: // AVG or 遊戲結束
			// After a round ends: if the round exists and this is not PVP, its AVG either opens a
			// tutorial or the fight restarts for the round.
			if (pRoundInfo != null && !Pvp.active)   
			{
				if (CommonData.Instance.TutorialTable.Data.ContainsKey(pRoundInfo.m_AVG)) 
				{
					_iState = (int)eGameState.eGameState_Tutorial;	// 教學
					_pFightingState.enabled = false;
					_pTutorialState.iTrigger = 0;
					_pTutorialState.enabled = true;
				}
				else 
				{
					_pFightingState.Restart();
				}
			}
			else if(!_bEndAVG)
			{
				// The end-of-level step runs once. The level's m_NextState picks the follow-up: 4
				// goes to a given AVG stage, 7 goes to the level in m_NextStateID, and any other
				// value calls ChangeState again.
				_bEndAVG = true;
				
				int _iEndAvgState = CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_NextState;
				int _iEndAvgStateID = CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_NextStateID;
				
				if (_iEndAvgState == 4)
					ChangeToSpecificAvgStage(_iEndAvgStateID);
				else if (_iEndAvgState == 7)
					ChangeToNextLevel(_iEndAvgStateID);
				else 
				{
					// On that second call _bEndAVG is already true, so the switch takes the quit
					// branches below and the recursion stops after one level.
					ChangeState();
				}
			}
			else if (!_pFightingState.CanQuitGame())
			{
				// While fighting still blocks quitting, it is asked to get ready. A later
				// ChangeState call with quitting allowed moves to eGameState_Quit.
				_pFightingState.ReadyQuitFighting();
			}
			else
			{
				_iState = (int)eGameState.eGameState_Quit;
				QuitFighting(true);
			}


			break;

		case (int)eGameState.eGameState_Tutorial: // AVG 
			// Ends an AVG: the tutorial takes one more step, then control goes back to fighting.
			_pTutorialState.NextStep();
			_iState = (int)eGameState.eGameState_Playing;
			_pTutorialState.enabled = false;
			_pFightingState.enabled = true;
			_pFightingState.SetHUDControllerActorToThis();
			
			// 如果在小劇場模式中，需要將所有人都加入戰鬥
			if (IsMovieMode){
				// Movie-mode NPCs are paused during talk scenes. Each one's AI is re-enabled and
				// unpaused here so both teams fight.
				for (int i = 0; i < movieTeam1.Count; i++)
				{
					movieTeam1[i].GetComponent<NPCAI>().enabled = true;
					movieTeam1[i].GetComponent<NPCAI>().SetPause(false);
				}
				for (int i = 0; i < movieTeam2.Count; i++)
				{
					movieTeam2[i].GetComponent<NPCAI>().enabled = true;
					movieTeam2[i].GetComponent<NPCAI>().SetPause(false);
				}
			}
			
			break;

		case (int)eGameState.eGameState_ArtTest: // 動畫
			_pLoadingState.enabled = false;
			
			break;
		}
	}

	/// <summary>
	/// trigger 1 needs _pFightingState.bToAVG and trigger 2 needs bToAVG1. Each flag is cleared
	/// once used, even when the round has no matching tutorial, so an AVG fires at most once per
	/// raise. Other trigger values skip these checks and enter the tutorial whenever the round
	/// exists.
	/// </summary>
	public bool ChangeToTutorialState(int trigger)
	{
		if (!_pFightingState.bToAVG && trigger == 1)
		{
			return false;
		}
		if (!_pFightingState.bToAVG1 && trigger == 2)
		{
			return false;
		}
		
		Game.RoundInfo pRoundInfo = null;
		
		if (CommonData.Instance.RoundTable.Data.ContainsKey(_iRound))
		{
			pRoundInfo = CommonData.Instance.RoundTable.Data[_iRound];
		}
		
		// A missing round clears both flags so neither keeps asking.
		if (pRoundInfo == null)
		{
			_pFightingState.bToAVG = false;
			_pFightingState.bToAVG1 = false;
			
			return false;
		}
		
		if (trigger == 1)
		{
			_pFightingState.bToAVG = false; 
			if (!CommonData.Instance.TutorialTable.Data.ContainsKey(pRoundInfo.m_AVG1))
			{
				return false;
			}
		}
		
		if (trigger == 2)
		{
			_pFightingState.bToAVG1 = false;
			if (!CommonData.Instance.TutorialTable.Data.ContainsKey(pRoundInfo.m_AVG2))
			{
				return false;
			}
			
			// Only the second mid-battle AVG sets CharAnimation.pauseHitAirDownWait.
			CharAnimation.pauseHitAirDownWait = true;
		}
		
		_iState = (int)eGameState.eGameState_Tutorial;
		_pTutorialState.iTrigger = trigger;
		_pTutorialState.enabled = true;
		
		return true;
	}

	/// <summary>
	/// Always switches to the tutorial state in stage-show mode for the given AVG ID, turns
	/// fighting off and returns true.
	/// </summary>
	public bool ChangeToSpecificAvgStage(int avgID)
	{
		_iState = (int)eGameState.eGameState_Tutorial;
		_pTutorialState.iAvgID = avgID;
		_pTutorialState.bIsStageShow = true;
		_pTutorialState.enabled = true;
		_pFightingState.enabled = false;
		
		return true;
	}
	
	public bool ChangeToNextLevel(int levelID)
	{
		// An unknown level ID goes to the main page and returns false, and nothing is written for
		// the next scene.
		if (!CommonData.Instance.LevelTable.Data.ContainsKey(levelID))
		{
			GotoMainPage();
			return false;
		}

		// The next scene's BattleData holds a fixed four-slot party whose third slot is null.
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData(){LevelID = levelID, Characters = new Game.Card[]{MainUIGeneral.GenerateDefaultCard(117300, false), MainUIGeneral.GenerateDefaultCard(117600, false), null, MainUIGeneral.GenerateDefaultCard(118100, false)}};

		bool isTutorial = CommonData.Instance.GameSettings.IsTrainingLevelID(levelID);
		
		// The tutorial panel is closed if the level change came from inside an AVG.
		if (_iState == (int)eGameState.eGameState_Tutorial)
		{
			_pTutorialState.enabled = false;
		}

		if (IsMovieMode){
			_pHUDScreen = GameObject.Find("HUD_Screen");
			GameObject go = null;
			// Level 100003 gets the first little-theater prefab. Any other level gets the second.
			if (levelID == 100003)
				go = NGUITools.AddChild(_pHUDScreen, Resources.Load("UILocal/Prefabs/LittleTheater 1") as GameObject);
			else 
				go = NGUITools.AddChild(_pHUDScreen, Resources.Load("UILocal/Prefabs/LittleTheater 2") as GameObject);
			
			if (!GameSettings.LowMemoryMode) {
				GameSoundManager.Instance.PlayBGM("op_swirl", true);
			}
			
			// Null entries are skipped, and every remaining NPC AI is paused while the
			// little-theater screen shows.
			for (int i = 0; i < movieTeam1.Count; i++)
			{
				if (movieTeam1[i] == null)
					continue;
				movieTeam1[i].GetComponent<NPCAI>().SetPause(true);
			}
			for (int i = 0; i < movieTeam2.Count; i++)
			{
				if (movieTeam2[i] == null)
					continue;
				movieTeam2[i].GetComponent<NPCAI>().SetPause(true);
			}

			if (go != null) {
				// The loading texture and the move to the fighting page wait 5 seconds on the
				// prefab's DelayAction. If the prefab could not be created, no move is scheduled.
				go.GetComponent<DelayAction>().AddAction(5.0f, delegate {
					CommonData.SetLoadingTexture(delegate {
						CameraFadeInOut.Instance.ToFightingPage();
					}, isTutorial);
				});
			}

			go = null;
			// Open talk-show dialogs are destroyed and unused assets are unloaded before the scene
			// change.
			TalkShowDialog[] td = (TalkShowDialog[])GameObject.FindObjectsOfType(typeof(TalkShowDialog));
			for (int i = 0; i < td.Length; i++) {
				GameObject.Destroy(td[i].gameObject);
			}

			Resources.UnloadUnusedAssets();
		}
		else 
		{
			CommonData.SetLoadingTexture(delegate {
				CameraFadeInOut.Instance.ToFightingPage();
			}, isTutorial);
		}
		
		return true;
	}

	/// <summary>
	/// Besides checking, a true result starts the switch cooldown on the game pad and resets
	/// _fChangePlayerCDTimer to 0, so it should be called once for each switch made.
	/// </summary>
	public bool CanChangePlayer()
	{
		if (!IsMainPCAlive ||
		    MissionFailed){
			return false;	
		}
		
		if (MainPC.GetComponent<CharAnimation>().IsLockMotion)
		{
			return false;
		}

		// Counts active, non-support PCs with HP above 0. The switch is refused when two or more
		// are alive, during cooldown, or while the main PC is caught.
		int iAlivePC = 0;
		
		foreach (GameObject go in _Players)
		{
			if (go != null && go.activeSelf)
			{
				CharacterAttribute tmpAttr = go.GetComponent<CharacterAttribute>();
				
				if (tmpAttr != null && tmpAttr.IsPC && !tmpAttr._bSupport && tmpAttr.HP > 0)
					iAlivePC++;
			}
		}

		CharController tmpActCont = MainPC.GetComponent<CharController>();
		if (iAlivePC >= 2 ||
		    _fChangePlayerCDTimer < _fChangePlayerCDMaxTime ||
		    (tmpActCont != null && tmpActCont._bIsCaught) )
		{
			return false;
		}

		// Steps forward from the current slot with wrap-around to the next non-null slot. If only
		// the current slot is filled, the search returns to it and the method gives false.
		int i = _iPlayerIndex;
		
		while (true)
		{
			if (++i >= 3)
				i = 0;
			
			if (_Players[i] != null)
				break;
		}
		
		if (i == _iPlayerIndex)
			return false;
		
		GamePadButton.StartSwitchCDTimer(_fChangePlayerCDMaxTime);
		UpdateGameButtonState();
		_fChangePlayerCDTimer = 0.0f;
		
		return true;
	}
	
	/// <summary>
	/// Moves the slot forward by steps, wrapping over 3; e.g. index 2 with steps 2 goes to 1.
	/// </summary>
	public bool ChangePlayer(bool muso, int steps = 1)
	{
		// Refused when both the second and third characters are missing or have no HP left.
		if ((SndPC == null || SndPCAttr.HP <= 0) && 
		    (TrdPC == null || TrdPCAttr.HP <= 0)){return false;}
		
		if ((Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsExpedition || Pvp.IsRealTime || Pvp.IsCrossPvp || Pvp.IsEscort) && 
		    (MissionFailed || !IsMainPCAlive)){return false;}

		// Position, angles, facing and dodge timer are captured from MainPC before _iPlayerIndex
		// moves. They are written to MainPC once it has moved, and the outgoing character is then
		// reached through tmpIndex.
		Vector3 tmpAPControlPos = MainPC.GetComponent<CharController>().transformAP.position;
		Vector3 tmpAngle = MainPC.transform.eulerAngles;
		Vector3 tmpDirection = MainPC.transform.forward;
		
		int tmpIndex = _iPlayerIndex;
		float tmpDT = MainPC.GetComponent<CharController>()._fDodgeTimer;
		
		// cal next index
		while (true)
		{
			// A single subtraction of 3 wraps the index, and null slots are skipped.
			if ((_iPlayerIndex += steps) >= 3)
				_iPlayerIndex -= 3;
			
			if (_Players[_iPlayerIndex] != null)
				break;
		}
		
		if (tmpIndex == _iPlayerIndex)
			return false;
		
		CharacterAttribute tmpAttr = _Players[tmpIndex].GetComponent<CharacterAttribute>();
		_Players[tmpIndex].GetComponent<CharAnimation>().EnableAPCollider(false);
		
		// change sp
		if (!muso && !IsTutorialMode)
			_pHUDPlayerState.CharSP(tmpAttr.SP, tmpAttr.MaxSP, 0, true);
		
		// change main pc
		MainPC.transform.position = tmpAPControlPos;
		MainPC.transform.eulerAngles = tmpAngle;
		MainPC.GetComponent<CharAnimation>()._LastPositionAP = tmpAPControlPos;

		if (BeCoverManager.Instance)
			BeCoverManager.Instance.register(MainPC.GetComponent<BeCoverDisplay>());

		MainPC.SetActive(true);
		_pMainCamera.GetComponent<SmoothFollow>().FocusOn(MainPC.GetComponent<CharAnimation>().APControl, false, null, 0.5f, 1.5f);
		CharController tmpController = MainPC.GetComponent<CharController>();
		tmpController.SetMoveDirection(tmpDirection);
		tmpController.DoInStage();
		tmpController._fDodgeTimer = tmpDT;
		MainPC.GetComponent<CharAnimation>().CancelInvoke("DoOutStage");
		MainPC.GetComponent<CharAnimation>().EnableAPCollider(true);

		MainPC.GetComponent<CharacterController>().enabled = true;
		MainPCAttr._bSupport = false;
		if (MainPCAttr.RadarList != null)
		{
			for(int i=0; i<MainPCAttr.RadarList.Count; i++)
				MainPCAttr.RadarList[i].SetActive(true);
		}
		
		// buff effect copy
		BuffController outgoingBuffController = _Players[tmpIndex].GetComponent<BuffController>();
		BuffController incomingBuffController = MainPC.GetComponent<BuffController>();
		// Active skill buffs move over: the incoming character gets a BuffController if it has
		// none, copies the outgoing one's buff, and then the outgoing buff is removed.
		if (outgoingBuffController != null && outgoingBuffController.IsOnBuff)
		{
			incomingBuffController = (incomingBuffController == null)? MainPC.AddComponent<BuffController>() : incomingBuffController;
			incomingBuffController.OnSkillBuff(outgoingBuffController);
			outgoingBuffController.RemoveSkillBuff(false);
		}
		// 換人的時候要把SkillController中的DOT複製到新的player身上
		DOTController outgoingDOTController = _Players[tmpIndex].GetComponent<DOTController>();
		DOTController incomingDOTController = MainPC.GetComponent<DOTController>();
		// DOTs are copied whenever the outgoing character has a DOTController, active or not, and
		// then stopped on it.
		if (outgoingDOTController != null) {
			incomingDOTController = (incomingDOTController == null) ? MainPC.AddComponent<DOTController>() : incomingDOTController;
			incomingDOTController.CopyDOT(outgoingDOTController, this);
			outgoingDOTController.StopDOT();
		}
		
		// change influence
		if (!muso) {
			Influence tarInfluence = MainPC.GetComponent<Influence>();
			if (tarInfluence){
				tarInfluence.OnChangePC();
			}
		}
		
		// skill start cd
		GamePadButton.EnableSkillBtn(CanUseSkill() && _fSkillTimes[_iPlayerIndex] >= _fSkillCDMaxTimes[_iPlayerIndex]);
		GamePadButton.StartSkillCDTimer(_fSkillCDMaxTimes[_iPlayerIndex] - _fSkillTimes[_iPlayerIndex]);
		
		// fever skill start cd
		GamePadButton.ActiveFeverSkillBtn(_pBattleData.Characters[_iPlayerIndex].Info.IsFeverCard);
		GamePadButton.EnableFeverSkillBtn(CanUseFeverSkill() && _fFeverSkillTimes[_iPlayerIndex] >= _fFeverSkillCDMaxTimes[_iPlayerIndex]);
		GamePadButton.StartFeverSkillCDTimer(_fFeverSkillCDMaxTimes[_iPlayerIndex] - _fFeverSkillTimes[_iPlayerIndex]);
		
		// change players head
		if (_pHUDPlayerState)
		{
			_pHUDPlayerState.ChangePlayer(true, steps, true);
		}
		
		// Play Talk Show
		if (!Pvp.IsOneByOne && !Pvp.IsMoneyMoney && !Pvp.IsRealTime && !Pvp.IsCrossPvp || (Game.FightingRecord.FightingRecordController.isPlayMode && Game.FightingRecord.FightingRecordController.isPlayModeChallenger))
		{
			Transform apControl = (MainPC.GetComponent<CharAnimation>() == null)? null : MainPC.GetComponent<CharAnimation>().APControl;
			TalkShowSystem.Instance.PlayTalkShow(MainPCCard.InfoID, TalkShow.Type.ChangePlayer, true, false, apControl);
		}

		_pHUDGamePad.SetDodgeSFXTarget(MainPC.GetComponent<CharAnimation>());
		
		// update skill btn bg
		UpdateGameButtonState();
		UpdateHUDPlayerState(true);
		
		return true;
	}

	/// <summary>
	/// Returns false on mission failure, or during the switch cooldown unless ignoreCD is true.
	/// </summary>
	public bool CanChangeRankBattlePlayer(bool ignoreCD = false, int steps = 1)
	{
		// ignoreCD skips the cooldown test and the game-pad timer, but a true result still resets
		// _fChangePlayerCDTimer to 0.
		if (MissionFailed || (!ignoreCD && _fChangePlayerCDTimer < _fChangePlayerCDMaxTime))
			return false;

		int iTmpPlayerIndex = _iPlayerIndex;

		// Multi-step jumps: OneByOne and MoneyMoney do not wrap and refuse a target past slot 2.
		// Expedition and CrossPvp wrap once. The target must exist with HP above 0. Other modes
		// leave the index unchanged, so the method returns false.
		if (steps != 1) {
			if (Pvp.IsOneByOne || Pvp.IsMoneyMoney) {
				if ((iTmpPlayerIndex += steps) >= 3) {
					iTmpPlayerIndex = _iPlayerIndex;
					return false;
				}
				
				if (_Players[iTmpPlayerIndex] == null ||
				    _Players[iTmpPlayerIndex].GetComponent<CharacterAttribute>().HP <= 0)
					return false;
			}
			else if (Pvp.IsExpedition || Pvp.IsCrossPvp) {
				if ((iTmpPlayerIndex += steps) >= 3) {
					iTmpPlayerIndex = iTmpPlayerIndex - 3;
				}
				if (_Players[iTmpPlayerIndex] == null ||
				    _Players[iTmpPlayerIndex].GetComponent<CharacterAttribute>().HP <= 0)
					return false;
			}
		}
		
		// Single steps search forward. The OneByOne, MoneyMoney and RealTime modes stop with false
		// past slot 2, while Expedition and CrossPvp wrap. From slot 0 with slot 1 dead and slot 2
		// alive, the result is 2. In any other mode the index does not move, so the loop exits at
		// once and the method returns false.
		while (steps == 1)
		{

			if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime)
			{
				if (++iTmpPlayerIndex >= 3){
					iTmpPlayerIndex = _iPlayerIndex;
					return false;
				}
			}
			else if (Pvp.IsExpedition || Pvp.IsCrossPvp)
			{
				if (++iTmpPlayerIndex >= 3)
					iTmpPlayerIndex = 0;
			}
			if (_Players[iTmpPlayerIndex] != null &&
			    _Players[iTmpPlayerIndex].GetComponent<CharacterAttribute>().HP > 0)
				break;
			if (iTmpPlayerIndex == _iPlayerIndex)
				break;
		}
		
		if (iTmpPlayerIndex == _iPlayerIndex)
			return false;
		
		if (!ignoreCD)
			GamePadButton.StartSwitchCDTimer(_fChangePlayerCDMaxTime);
		
		UpdateGameButtonState();
		_fChangePlayerCDTimer = 0.0f;
		
		return true;
	}

	/// <summary>
	/// Checks no cooldown itself; CanChangeRankBattlePlayer does that and resets the timer. Slots
	/// count as usable when they are non-null and their HealthController is not dead.
	/// </summary>
	public bool ChangeRankBattlePlayer(bool muso, int steps = 1)
	{
		if (MissionFailed)
		{
			return false;
		}
		
		int i = _iPlayerIndex;

		float tmpDT = MainPC.GetComponent<CharController>()._fDodgeTimer;
		
		// These three modes never wrap. Passing slot 2 restores _iPlayerIndex to its starting
		// value and returns false. The other modes wrap once by subtracting 3.
		if (Pvp.IsMoneyMoney || Pvp.IsOneByOne || Pvp.IsRealTime)
		{
			// cal next index
			while (true)
			{
				if ((_iPlayerIndex += steps) >= 3){
					_iPlayerIndex = i;
					return false;
				}
				
				if (_Players[_iPlayerIndex] != null &&
				    !_Players[_iPlayerIndex].GetComponent<HealthController>().isDead)
					break;
				
				if (_iPlayerIndex == i)
					return false;
			}
		}
		else
		{
			// cal next index
			while (true)
			{
				if ((_iPlayerIndex += steps) >= 3)
					_iPlayerIndex -= 3;
				
				if (_Players[_iPlayerIndex] != null &&
				    !_Players[_iPlayerIndex].GetComponent<HealthController>().isDead)
					break;
				
				if (_iPlayerIndex == i)
					return false;
			}
		}
		
		
		if (i == _iPlayerIndex)
			return false;

		CharacterAttribute tmpAttr = _Players[i].GetComponent<CharacterAttribute>();

		_pMainCamera.GetComponent<SmoothFollow>().FocusOn(MainPC.GetComponent<CharAnimation>().APControl, false, null, 0.5f, 1.5f);

		// change main pc
		MainPC.GetComponent<CharController>().enabled = true;
		MainPC.GetComponent<CharController>().SetMoveSpeed(0.0f);
		MainPC.GetComponent<NPCController>().SetMoveSpeed(0.0f);

		MainPC.GetComponent<NPCAI>().enabled = MainPC.GetComponent<NPCController>().enabled = autoFighting;

		MainPC.GetComponent<CharacterAttribute>().charType = CharacterAttribute.CharType.PC;
		MainPC.GetComponent<CharacterController>().enabled = true;

		if (MainPC.GetComponentInChildren<HUDHPBar>() != null && MainPC.GetComponentInChildren<HUDHPBar>().m_pMark != null){
			MainPC.GetComponentInChildren<HUDHPBar>().m_pMark.transform.GetChild(0).gameObject.SetActive(true);
		}
		if (MainPC.GetComponent<CharAnimation>().MarkEarth)
			MainPC.GetComponent<CharAnimation>().MarkEarth.SetActive(true);
		// The AI is reinitialised with the fixed ID 90103 and the card's fever flag.
		MainPC.GetComponent<NPCAI>().Init(90103, MainPCCard.Info.IsFeverCard);
		
		// change partner
		_Players[i].GetComponent<CharController>().enabled = false;
		_Players[i].GetComponent<CharController>().SetMoveSpeed(0.0f);
		_Players[i].GetComponent<NPCController>().SetMoveSpeed(0.0f);
		_Players[i].GetComponent<NPCAI>().enabled = _Players[i].GetComponent<NPCController>().enabled = true;
		_Players[i].GetComponent<CharacterAttribute>().charType = CharacterAttribute.CharType.Friend;
		_Players[i].GetComponent<CharacterController>().enabled = false;
		
		if (_Players[i].GetComponentInChildren<HUDHPBar>() != null && _Players[i].GetComponentInChildren<HUDHPBar>().m_pMark != null){
			_Players[i].GetComponentInChildren<HUDHPBar>().m_pMark.transform.GetChild(0).gameObject.SetActive(false);
		}

		if (_Players[i].GetComponent<CharAnimation>().MarkEarth)
			_Players[i].GetComponent<CharAnimation>().MarkEarth.SetActive(false);

		// skill start cd
		GamePadButton.EnableSkillBtn(CanUseSkill() && _fSkillTimes[_iPlayerIndex] >= _fSkillCDMaxTimes[_iPlayerIndex]);
		GamePadButton.StartSkillCDTimer(_fSkillCDMaxTimes[_iPlayerIndex] - _fSkillTimes[_iPlayerIndex]);
		
		// fever skill start cd
		GamePadButton.ActiveFeverSkillBtn(_pBattleData.Characters[_iPlayerIndex].Info.IsFeverCard);
		GamePadButton.EnableFeverSkillBtn(CanUseFeverSkill() && _fFeverSkillTimes[_iPlayerIndex] >= _fFeverSkillCDMaxTimes[_iPlayerIndex]);
		GamePadButton.StartFeverSkillCDTimer(_fFeverSkillCDMaxTimes[_iPlayerIndex] - _fFeverSkillTimes[_iPlayerIndex]);
		
		// change influence
		if (!muso) {
			Influence tarInfluence = MainPC.GetComponent<Influence>();
			if (tarInfluence){
				tarInfluence.OnChangePC();
			}
		}

		// change players head
		if (_pHUDPlayerState)
		{ 
			// The HUD update depends on the mode: the three non-wrapping modes redraw the team
			// HUD. Escort passes the new slot index rather than the step count.
			if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime) {
				ChangePvpTeamHUD();
			}
			else if (Pvp.IsEscort) {
				_pHUDPlayerState.ChangePlayer(true, _iPlayerIndex, true);
			}
			else {
				_pHUDPlayerState.ChangePlayer(true, steps, true);
			}
		}
		
		// Play Talk Show
		if (!Pvp.IsOneByOne && !Pvp.IsMoneyMoney && !Pvp.IsRealTime && !Pvp.IsCrossPvp || (Game.FightingRecord.FightingRecordController.isPlayMode && Game.FightingRecord.FightingRecordController.isPlayModeChallenger))
		{
			Transform apControl = (MainPC.GetComponent<CharAnimation>() == null)? null : MainPC.GetComponent<CharAnimation>().APControl;
			TalkShowSystem.Instance.PlayTalkShow(MainPCCard.InfoID, TalkShow.Type.ChangePlayer, true, false, apControl);
		}

		_pHUDGamePad.SetDodgeSFXTarget(MainPC.GetComponent<CharAnimation>());
		
		// update skill btn bg
		UpdateGameButtonState();
		UpdateHUDPlayerState(true);
		
		return true;
	}
	
	/// <summary>
	/// Read-only check of whether a later living opponent exists. The scan only moves in OneByOne,
	/// MoneyMoney and RealTime, and never wraps, so it returns false once slot 2 has been passed.
	/// </summary>
	public bool CanChangePVPOpponent()
	{
		int idx = _PvpOpponentIdx;

		while (true) {
			if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime)
			{
				if (++idx >= 3)
					return false;
				
				if (pvpOpponents[idx] != null &&
				    !pvpOpponents[idx].GetComponent<HealthController>().isDead)
					break;
				if (idx == _PvpOpponentIdx)
					break;
			}
		}
		
		if (idx == _PvpOpponentIdx)
			return false;

		return true;
	}

	/// <summary>
	/// Uses the same scan as CanChangePVPOpponent, then stores the new index and refreshes the
	/// opponent HUD and the player-state HUD.
	/// </summary>
	public bool ChangePVPOpponent()
	{
		int idx = _PvpOpponentIdx;

		while (true) {
			if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime)
			{
				if (++idx >= 3)
					return false;
				
				if (pvpOpponents[idx] != null &&
				    !pvpOpponents[idx].GetComponent<HealthController>().isDead)
					break;
				if (idx == _PvpOpponentIdx)
					break;
			}
		}
		
		if (idx == _PvpOpponentIdx)
			return false;

		
		_PvpOpponentIdx = idx;
		ChangePvpOpponentHUD();

		UpdateHUDPlayerState(true);
		
		return true;
	}

	/// <summary>
	/// crosspvp敵隊伍換人
	/// </summary>
	/// <param name="indexDead">Index dead.</param>
	/// <param name="indexNew">Index new.</param>
	public void ChangeCrossPVPOpponent(int indexDead, int indexNew)
	{
		// The head HUD is swapped before the opponents are exchanged, and the HUD state is
		// refreshed last.
		ChangeCrossPvpOpponentHead(indexDead, indexNew);
		ExchangeCrossPvpOpponent(indexDead, indexNew);

		UpdateHUDPlayerState(true);
	}
	
	/// <summary>
	/// crosspvp己方隊伍換人
	/// </summary>
	/// <param name="indexNew">Index new.</param>
	public void ChangeCrossPvpPlayer(int indexNew)
	{
		// Passes 0 as the second head argument. ChangeCrossPvpActor passes the dead number in its
		// place.
		ChangeCrossPvpPlayerHead(indexNew, 0);
		ExchangeCrossPvpPlayer(indexNew);
		_pHUDGamePad.SetDodgeSFXTarget(MainPC.GetComponent<CharAnimation>());
		UpdateGameButtonState();
		UpdateHUDPlayerState(true);
	}

	/// <summary>
	/// crosspvp夥伴死亡切換己方夥伴
	/// </summary>
	/// <param name="numberDead">Number dead.</param>
	/// <param name="indexNew">Index new.</param>
	public void ChangeCrossPvpActor(int numberDead, int indexNew)
	{
		ChangeCrossPvpPlayerHead(indexNew, numberDead);
		ExchangeCrossPvpActor(numberDead, indexNew);
		UpdateHUDPlayerState(true);
	}

	public void ChangeSkillDemoModle(Game.Card card)
	{
		// The string form of StartCoroutine looks up the coroutine by name on this MonoBehaviour.
		// It only starts when the card names a model.
		if (!string.IsNullOrEmpty(card.Info.Appearance.ModelName))
			StartCoroutine("LoadSkillDemoModel");	
	}
}
