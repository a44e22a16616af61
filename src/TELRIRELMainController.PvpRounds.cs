/*
 * Runs the intro and hand-off of each PvP round and of expedition fights. PVPNextRound swaps in
 * the next fighter or opponent, hides and freezes everyone, fades the camera and sets up the fight
 * recorder. It then schedules StartPVPRound one second later, which places the fighters at tagged
 * spawn points and plays the talk show. StartPVPRound in turn schedules ShowRoundAni,
 * ShowRoundFightAni and ShowRoundFinish. StartExpedition follows the same pattern for all three
 * players and ends in ShowExpeditionFinish. These steps are scheduled with Invoke by method name,
 * so renaming them breaks the chain silently; IsPeaceMode and bLockButtons stay set from the intro
 * until the matching finish step clears them.
 */
using UnityEngine;
using System;
using Game;
using Game.FightingRecord;

/// <summary>
/// TELRIREL main controller.
/// </summary>
public partial class TELRIRELMainController : MonoBehaviour
{
	/// <summary>
	/// Max follows the last real entry, so its integer value equals the number of entries before it
	/// (here 1).
	/// </summary>
	public enum Kind
	{
		FightingComboCount, // 戰鬥中 連擊數

		Max,	
	} 
	/// <summary>
	/// Values of GameState (_iState), as ChangeState moves between them.
	/// </summary>
	public enum eGameState
	{
		eGameState_Loading,
		eGameState_Game,
		eGameState_Playing,	// fighting, or its end
		eGameState_Quit,
		eGameState_Tutorial,	// tutorial or AVG scene
		eGameState_ArtTest,
	}
	#region 外部資料

	/// <summary>
	/// Pairs a card with an index; the index defaults to -1 when the constructor is bypassed.
	/// </summary>
	public class DropBoxInfo
	{
		public CardInfo _pCardInfo = null;
		public int _iIndex = -1;

		public DropBoxInfo( CardInfo card_info, int index )
		{
			_pCardInfo = card_info;
			_iIndex = index;
		}

		~DropBoxInfo()
		{
			_pCardInfo = null;
		}
	};

	/// <summary>
	/// Bundles a boss ID with its HP and AI time value as given to the constructor, with no checks
	/// on the values.
	/// </summary>
	public class LoadBossInfo
	{
		public int _iID = -1;
		public int _iHP = 0;
		public int _iAITime = 0;

		public LoadBossInfo( int id, int hp, int ai_time )
		{
			_iID = id;
			_iHP = hp;
			_iAITime = ai_time;
		}
	}
	
	#endregion
	
	#region C# Function Pointer

	delegate int pFunc( int idx );
	
	#endregion
	
	/// <summary>
	/// Swaps the active character in slot _iPlayerIndex with reserve slot indexNew, along with both
	/// skill icons and the skill name. The incoming character is then made the controllable PC and
	/// the outgoing one an AI-driven Friend.
	/// </summary>
	private void ExchangeCrossPvpPlayer(int indexNew)
	{
		//交換技能資料
		Texture2D temp1, temp2;
		temp1 = _pSkill1Icons[_iPlayerIndex, 0];
		temp2 = _pSkill1Icons[_iPlayerIndex, 1];
		_pSkill1Icons[_iPlayerIndex, 0] = _pAlterSkill1Icons[indexNew, 0];
		_pSkill1Icons[_iPlayerIndex, 1] = _pAlterSkill1Icons[indexNew, 1];
		_pAlterSkill1Icons[indexNew, 0] = temp1;
		_pAlterSkill1Icons[indexNew, 1] = temp2;
		
		temp1 = _pSkill2Icons[_iPlayerIndex, 0];
		temp2 = _pSkill2Icons[_iPlayerIndex, 1];
		_pSkill2Icons[_iPlayerIndex, 0] = _pAlterSkill2Icons[indexNew, 0];
		_pSkill2Icons[_iPlayerIndex, 1] = _pAlterSkill2Icons[indexNew, 1];
		_pAlterSkill2Icons[indexNew, 0] = temp1;
		_pAlterSkill2Icons[indexNew, 1] = temp2;
		
		string strTemp = _sSkillName[_iPlayerIndex];
		_sSkillName[_iPlayerIndex] = _sAlterSkillName[indexNew];
		_sAlterSkillName[indexNew] = strTemp;
		
		//交換角色資料
		GameObject Temp;
		// Keeps the outgoing MainPC before SetPlayer replaces it, so it can be stored in the
		// reserve slot afterwards.
		Temp = MainPC;
		SetPlayer(_iPlayerIndex, _AlterPlayers[indexNew]);
		SetAlterPlayer(indexNew, Temp);
		
		var charAttr = _Players[_iPlayerIndex].GetComponent<CharacterAttribute>();
		
		//重新服定鏡頭
		_pMainCamera.GetComponent<SmoothFollow>().FocusOn(MainPC.GetComponent<CharAnimation>().APControl);
		
		// The new PC always gets its CharController and move speed reset. Its NPC AI and
		// NPCController run only when autoFighting is on.
		var comp = MainPC.GetComponent<CharController>();
		comp.enabled = true;
		comp.SetMoveSpeed(0f);
		var npcComp = MainPC.GetComponent<NPCController>();
		npcComp.SetMoveSpeed(0f);
		var npcAi = MainPC.GetComponent<NPCAI>();
		var isAutoFight = autoFighting;
		npcAi.enabled = isAutoFight;
		npcComp.enabled = isAutoFight;
		MainPC.GetComponent<CharacterAttribute>().charType = CharacterAttribute.CharType.PC;
		MainPC.GetComponent<CharacterController> ().enabled = true;
		if( MainPC.GetComponentInChildren<HUDHPBar>() != null && MainPC.GetComponentInChildren<HUDHPBar>().m_pMark != null)
			MainPC.GetComponentInChildren<HUDHPBar>().m_pMark.transform.GetChild(0).gameObject.SetActive(true);
		if(MainPC.GetComponent<CharAnimation>().MarkEarth)
			MainPC.GetComponent<CharAnimation>().MarkEarth.SetActive(true);
		
		// Re-initialises the AI with the new card's fever flag so auto-fight behaves for the
		// incoming character.
		MainPC.GetComponent<NPCAI>().Init(90103, MainPCCard.Info.IsFeverCard);
		//等同於start
		MainPCAttr.SP = Mathf.Min(_AlterPlayers[indexNew].GetComponent<CharacterAttribute>().SP, MainPCAttr.MaxSP);

		// The outgoing character is left AI-driven as a Friend, with its CharacterController and
		// its HP-bar and ground markers switched off.
		_AlterPlayers[indexNew].GetComponent<CharController>().enabled = false;
		_AlterPlayers[indexNew].GetComponent<CharController>().SetMoveSpeed(0f);
		_AlterPlayers[indexNew].GetComponent<NPCController>().SetMoveSpeed(0f);
		
		NPCController npcController = _AlterPlayers[indexNew].GetComponent<NPCController>();
		npcController.enabled = true;
		_AlterPlayers[indexNew].GetComponent<NPCAI>().enabled = true;
		_AlterPlayers[indexNew].GetComponent<CharacterAttribute>().charType = CharacterAttribute.CharType.Friend;
		_AlterPlayers[indexNew].GetComponent<CharacterController> ().enabled = false;
		if( _AlterPlayers[indexNew].GetComponentInChildren<HUDHPBar>() != null && _AlterPlayers[indexNew].GetComponentInChildren<HUDHPBar>().m_pMark != null)
			_AlterPlayers[indexNew].GetComponentInChildren<HUDHPBar>().m_pMark.transform.GetChild(0).gameObject.SetActive(false);
		if(_AlterPlayers[indexNew].GetComponent<CharAnimation>().MarkEarth)
			_AlterPlayers[indexNew].GetComponent<CharAnimation>().MarkEarth.SetActive(false);
		
		//更新技能狀態
		GamePadButton.EnableSkillBtn(CanUseSkill() && _fSkillTimes[_iPlayerIndex] >= _fSkillCDMaxTimes[_iPlayerIndex]);
		GamePadButton.StartSkillCDTimer(_fSkillCDMaxTimes[_iPlayerIndex] - _fSkillTimes[_iPlayerIndex]);
		
		// Fever availability comes from _pBattleData.Characters at the player index, which this
		// swap does not change.
		GamePadButton.ActiveFeverSkillBtn(_pBattleData.Characters[_iPlayerIndex].Info.IsFeverCard);
		
		GamePadButton.EnableFeverSkillBtn(CanUseFeverSkill() && _fFeverSkillTimes[_iPlayerIndex] >= _fFeverSkillCDMaxTimes[_iPlayerIndex]);
		GamePadButton.StartFeverSkillCDTimer(_fFeverSkillCDMaxTimes[_iPlayerIndex] - _fFeverSkillTimes[_iPlayerIndex]);

		var influence = MainPC.GetComponent<Influence>();
		// Lets an Influence component on the new PC react to the change, if one is attached.
		if (influence)
			influence.OnChangePC();
	}

	/// <summary>
	/// Replaces a dead teammate with reserve slot indexNew. An indexDead of 1 means SndPC and any
	/// other value means TrdPC; the replacement inherits the dead character's SP, capped at its own
	/// MaxSP.
	/// </summary>
	private void ExchangeCrossPvpActor(int indexDead, int indexNew)
	{
		//交換角色資料
		GameObject deadPC = indexDead == 1 ? SndPC : TrdPC;
		int deadSP = indexDead == 1 ? SndPCAttr.SP : TrdPCAttr.SP;
		
		_AlterPlayers[indexNew].GetComponent<CharacterAttribute>().SP = Mathf.Min(deadSP, _AlterPlayers[indexNew].GetComponent<CharacterAttribute>().MaxSP);
		
		// The slot is counted from _iPlayerIndex with wrap-around: forward for indexDead 1,
		// backward otherwise. For example, player index 2 with indexDead 1 gives slot 0, and
		// player index 0 with indexDead 2 gives slot 2.
		if (indexDead == 1)
		{
			if (_iPlayerIndex + 1 == 3)
				SetPlayer(0, _AlterPlayers[indexNew]);
			else 
				SetPlayer(_iPlayerIndex + 1, _AlterPlayers[indexNew]);
		}
		else
		{
			if (_iPlayerIndex - 1 == -1)
				SetPlayer(2, _AlterPlayers[indexNew]);
			else 
				SetPlayer(_iPlayerIndex - 1, _AlterPlayers[indexNew]);
		}
		
		// The dead character is parked in the reserve slot the replacement came from.
		SetAlterPlayer(indexNew, deadPC);
	}

	public void PVPNextRound()
	{
		// In one-by-one play a missing or dead MainPC is replaced, otherwise the opponent
		// advances. Money and real-time modes always do both; any other mode changes neither.
		if (Pvp.IsOneByOne)
		{
			if (MainPC == null || MainPC.GetComponent<HealthController>().isDead)
			{
				ChangeRankBattlePlayer(false);
			}
			else
			{
				ChangePVPOpponent();
			}
		}
		else if (Pvp.IsMoneyMoney || Pvp.IsRealTime)
		{
			ChangeRankBattlePlayer(false);
			ChangePVPOpponent();
		}
		UpdateHUDPlayerState(true);

		// 先把死掉的隱藏起來
		if (SndPC != null)
			SndPC.SetActive(false);
		if (TrdPC != null)
			TrdPC.SetActive(false);

		_pFightingState.ResetPvpTime();
        // Fades out quickly and fades in over one second. The callback restores both durations to
        // 0.5 so later fades are not slowed.
        CameraFadeInOut.fadeOutDuration = 0.5f;
        CameraFadeInOut.fadeInDuration = 1f;
		CameraFadeInOut.Instance.FadeOut(null);
        CameraFadeInOut.Instance.FadeIn(delegate() {
            CameraFadeInOut.fadeInDuration = 0.5f;
            CameraFadeInOut.fadeOutDuration = 0.5f;
        } );

		// Ends any attack in progress and fully freezes the PC before hiding it; StartPVPRound
		// reactivates it.
		MainPC.SendMessage("OnEventAttackEnd", SendMessageOptions.DontRequireReceiver);
		MainPC.GetComponent<CharController>().SetMoveSpeed(0f);
		MainPC.GetComponent<NPCController>().SetMoveSpeed(0f);
		MainPC.SetActive(false);
		MainPC.GetComponent<NPCAI>().enabled = false;
		MainPC.GetComponent<NPCController>().enabled = false;
		MainPC.GetComponent<NPCAI>().SetPause(true);

		for (int i = 0; i < pvpOpponents.Length; ++i)
        {
            if (pvpOpponents[i] == null)
                continue;
			
			// In real-time Wi-Fi play opponents are only hidden. In every other case their attack,
			// movement and AI are stopped as well.
			if (!Pvp.IsUsingWifi || (Pvp.IsUsingWifi && !Pvp.IsRealTime))
			{
				pvpOpponents[i].SendMessage("OnEventAttackEnd", SendMessageOptions.DontRequireReceiver);
				pvpOpponents[i].GetComponent<NPCController>().SetMoveSpeed(0f);
				pvpOpponents[i].GetComponent<NPCAI>().enabled = false;
				pvpOpponents[i].GetComponent<NPCController>().enabled = false;
			}
			pvpOpponents[i].SetActive(false);
        }

		ClearSummons();

		if(FightingRecordController.isActive)
		{
			if(Pvp.IsMoneyMoney || Pvp.IsOneByOne)
			{	
				if(FightingRecordController.isRecordMode)
				{
					// The record key combines level, rule, round and both account IDs. When
					// Pvp.opponent is null, record mode falls back to the stored team key's
					// opponent ID, while play mode reads Pvp.opponent directly.
					FightingRecordController.Instance.SetCurrentRecordKey(_pBattleData.LevelID,(int)Pvp.rule,_iPVPRound,PlayerData.Instance.Account,Pvp.opponent != null ? Pvp.opponent.accountId : FightingRecordController.Instance.recordTeamKey.opponentID,FightingRecordController.Instance.recordTeamKey.lockTime);
					FightingRecordController.Instance.SetRecordState(RecordState.RecordReady);
				}
				else if(FightingRecordController.isPlayMode)
				{
					FightingRecordController.Instance.SetCurrentPlayKey(_pBattleData.LevelID,(int)Pvp.rule,_iPVPRound,PlayerData.Instance.Account,Pvp.opponent.accountId,FightingRecordController.Instance.replayTeamKey.lockTime);
					FightingRecordController.Instance.SetPlayState(PlayState.PlayReady);
				}
			}
		}

		// The one second delay lines up with the fade before the fighters are placed.
		Invoke("StartPVPRound",1f);
	}

	public void StartPVPRound()
	{
		// Any exception during camera setup, such as a missing main camera or SmoothFollow, is
		// swallowed so the round still starts. One-by-one uses a farther z offset (1.85) than the
		// other modes (1.4).
		try
		{
			if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime)
			{
				var cameraOffsetPos = Pvp.IsOneByOne ? new Vector3(0f, 0.5f, 1.85f) : new Vector3(0f, 0.5f, 1.4f);
				Camera.main.GetComponent<SmoothFollow>().enabled = false;	// 關閉看不清楚
				Camera.main.GetComponent<SmoothFollow>().StopAllCoroutines();
				Camera.main.gameObject.transform.localPosition = cameraOffsetPos;
				Camera.main.gameObject.transform.eulerAngles = new Vector3(3f, 180f, 0f);
			}
		}
		catch {}

		// Buttons stay locked until ShowRoundFinish decides whether to unlock them.
		_pFightingState.bLockButtons = true;

		string tag = "501";
		// A real-time Wi-Fi client takes the "504" spawn point that locally placed opponents use;
		// everyone else uses "501".
		if(Pvp.IsUsingWifi && Pvp.IsRealTime && Network.isClient)
			tag = "504";
		MainPC.SetActive(true);
		MainPC.GetComponent<CharAnimation>().InitPos(ComputerSetPosition(tag));
		MainPC.GetComponent<CharController>().CharLookTo(ComputerSetRotation(tag));
		MainPC.GetComponent<NPCController>().CharLookTo(ComputerSetRotation(tag));
		MainPC.GetComponent<NPCController>().enabled = false;
		MainPC.GetComponent<NPCAI>().enabled = false;
		MainPC.GetComponent<NPCAI>().SetPause(true);
		MainPC.SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver);
		
		//開啟pvp角色			
		pvpOpponents[_PvpOpponentIdx].SetActive(true);
		// A real-time Wi-Fi opponent is only activated; every other opponent is placed at "504",
		// turned and frozen.
		if(!Pvp.IsUsingWifi || (Pvp.IsUsingWifi && !Pvp.IsRealTime))
		{
			pvpOpponents[_PvpOpponentIdx].GetComponent<CharAnimation>().InitPos(ComputerSetPosition("504"));
			pvpOpponents[_PvpOpponentIdx].GetComponent<NPCController>().CharLookTo(ComputerSetRotation("504"));
			pvpOpponents[_PvpOpponentIdx].GetComponent<NPCController>().enabled = false;
			pvpOpponents[_PvpOpponentIdx].GetComponent<NPCAI>().enabled = false;
			pvpOpponents[_PvpOpponentIdx].GetComponent<NPCAI>().SetPause(true);
			pvpOpponents[_PvpOpponentIdx].SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver);
		}
        GameObject psAnimationGO = GameObject.FindGameObjectWithTag("joystick");
        if (psAnimationGO != null)
        {
            psAnimationGO.GetComponent<JoystickUI>().mLocked = true;
        }

		// Outside replay, and in challenger replay, the talk show is for the player's card. Other
		// replays show it for the opponent's card.
		if(!FightingRecordController.isPlayMode)
			TalkShowSystem.Instance.PlayTalkShow(MainPCCard.InfoID,TalkShow.Type.ChangePlayer,true,false,MainPC.GetComponent<CharAnimation>()==null?null:MainPC.GetComponent<CharAnimation>().APControl);
		else if(FightingRecordController.isPlayMode)
		{
			if(FightingRecordController.isPlayModeChallenger)
				TalkShowSystem.Instance.PlayTalkShow(MainPCCard.InfoID,TalkShow.Type.ChangePlayer,true,false,MainPC.GetComponent<CharAnimation>()==null?null:MainPC.GetComponent<CharAnimation>().APControl);
			else
				TalkShowSystem.Instance.PlayTalkShow(MainPVPOpponentCard.InfoID,TalkShow.Type.ChangePlayer,true,false,MainPVPOpponent.GetComponent<CharAnimation>()==null?null:MainPVPOpponent.GetComponent<CharAnimation>().APControl);
		}

		TELRIRELFightingState.IsPeaceMode = true;

		// Offsets are from now: round banner at 0.5s, FIGHT at 2.5s, and control is released at
		// 4.5s.
		Invoke("ShowRoundAni", 0.5f);	
		Invoke("ShowRoundFightAni", 2.5f);
		Invoke("ShowRoundFinish", 4.5f);
	}
	
	public void StartExpedition()
	{
		_pFightingState.bLockButtons = true;
		// Each present player i is placed at spawn tag 501+i, so slots 0 to 2 use "501" to "503",
		// and stays frozen until ShowExpeditionFinish.
		for(int i=0;i<3;++i)
		{
			if(_Players[i]==null)
				continue;
			_Players[i].SetActive(true);	
			_Players[i].GetComponent<CharAnimation>().InitPos(ComputerSetPosition((501+i).ToString()));
			_Players[i].GetComponent<CharController>().CharLookTo(ComputerSetRotation((501+i).ToString()));
			_Players[i].GetComponent<NPCController>().CharLookTo(ComputerSetRotation((501+i).ToString()));
			_Players[i].GetComponent<NPCController>().enabled = false;
			_Players[i].GetComponent<NPCAI>().enabled = false;
			_Players[i].GetComponent<NPCAI>().SetPause(true);
			_Players[i].SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver);
		}
		for(int i=0;i<3;++i)
		{
			// Only opponents with HP above zero are shown. They keep their current positions.
			if(pvpOpponents[i] != null && pvpOpponents[i].GetComponent<NPCController>().charAttr.HP > 0)
			{
				pvpOpponents[i].SetActive(true);
				pvpOpponents[i].GetComponent<NPCController>().enabled = false;
				pvpOpponents[i].GetComponent<NPCAI>().enabled = false;
				pvpOpponents[i].GetComponent<NPCAI>().SetPause(true);
				pvpOpponents[i].SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver);
			}
		}
		
		// Expedition skips the round-number banner and releases control at 5 seconds.
		Invoke("ShowRoundFightAni",3.0f);
		Invoke("ShowExpeditionFinish",5.0f);

		// The joystick lock is applied one frame later through CDaemon rather than immediately.
		CDaemon.CallAfterOneFrame(delegate() {
			GameObject psAnimationGO = GameObject.FindGameObjectWithTag("joystick");
			if (psAnimationGO != null)
			{
				psAnimationGO.GetComponent<JoystickUI>().mLocked = true;
			}
		});
		TELRIRELFightingState.IsPeaceMode = true;
	}
			
	public void ShowRoundFightAni()
	{
		// The FIGHT graphic stays on screen for 3 seconds. Chinese-language builds get no voice
		// line here or in the other banners, except ShowTimesUp.
		string resPath = "UILocal/SFX/fight_start";
		resPath = CommonData.TranslatedLocalizedPath(resPath);
		_pHUDController.ShowScreenObj( resPath, 3.0f );
		if(CommonData.lang != CommonData.Lang.CN)
			GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_FIGHT", Vector3.zero);
	}
	
	void ShowRoundAni()
	{
		// Shows the round number before ShowRoundFinish increments it. For example, round 2 in
		// Chinese loads "UILocal/SFX/fight_round_2_cn"; other languages play UI_round, then
		// UI_round2 half a second later.
		String resPath = "UILocal/SFX/fight_round_" + _iPVPRound + ((CommonData.lang == CommonData.Lang.CN) ? "_cn" : String.Empty);
		_pHUDController.ShowScreenObj(resPath, 0.0f);

		if(CommonData.lang != CommonData.Lang.CN)
		{
			GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_round", Vector3.zero);
			CDaemon.DelayCall(0.5f,delegate(){
				GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_round"+_iPVPRound, Vector3.zero);
			});
		}
	}

	public void ShowKOAni()
	{
		String resPath = CommonData.TranslatedLocalizedPath("UILocal/SFX/fight_ko");
		_pHUDController.ShowScreenObj(resPath, 0.0f);
		if(CommonData.lang != CommonData.Lang.CN)
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_KO", Vector3.zero);
		
	}

	public void ShowTimesUp()
	{
		// Unlike the other banners, this path is not localised and the sound plays in every
		// language.
		String resPath = "UILocal/SFX/fight_time_out";
		_pHUDController.ShowScreenObj(resPath, 0.0f);
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_time's up", Vector3.zero);
		
	}
	
	public void ShowYouWin()
	{
		String resPath = CommonData.TranslatedLocalizedPath("UILocal/SFX/fight_win");
		_pHUDController.ShowScreenObj(resPath, 0.0f);
		if(CommonData.lang != CommonData.Lang.CN)
			GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_UWIN", Vector3.zero);
	}

	public void ShowYouLose()
	{
		String resPath = CommonData.TranslatedLocalizedPath("UILocal/SFX/fight_lose");
		_pHUDController.ShowScreenObj(resPath, 0.0f);
		if(CommonData.lang != CommonData.Lang.CN)
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_ULOSE", Vector3.zero);
	}
			
	void ShowRoundFinish()
	{
		// A failed real-time match returns here, leaving fighters frozen, buttons locked and the
		// round counter unchanged.
		if (Pvp.IsRealTime && IsRealTimePvpFail)
			return;
		//開啟玩家
		MainPC.GetComponent<CharController>().enabled = true;
		MainPC.GetComponent<CharController>().UnFreezMove();
		MainPC.GetComponent<CharController>().SetMoveSpeed(0f);
		// The PC's AI runs only under autoFighting; the CharController is re-enabled and unfrozen
		// either way.
		MainPC.GetComponent<NPCController>().enabled = autoFighting;
		MainPC.GetComponent<NPCController>().SetMoveSpeed(0f);
		MainPC.GetComponent<NPCAI>().enabled = autoFighting;
		MainPC.GetComponent<NPCAI>().SetPause(false);
		MainPC.SendMessage("LockTarget",  SendMessageOptions.DontRequireReceiver);

		//開啟pvp角色AI		
		if(!Pvp.IsUsingWifi || (Pvp.IsUsingWifi && !Pvp.IsRealTime))
		{
			pvpOpponents[_PvpOpponentIdx].GetComponent<NPCController>().enabled = true;
			pvpOpponents[_PvpOpponentIdx].GetComponent<NPCAI>().enabled = true;
			pvpOpponents[_PvpOpponentIdx].GetComponent<NPCAI>().SetPause(false);
			pvpOpponents[_PvpOpponentIdx].SendMessage("LockTarget",  SendMessageOptions.DontRequireReceiver);
		}
		{
			// Buttons stay locked when the current mode's auto setting equals 3; otherwise they
			// unlock.
			if((Pvp.IsOneByOne && CommonData.Instance.GameSettings.PVPAuto == 3) || (Pvp.IsExpedition && CommonData.Instance.GameSettings.TowerAuto == 3) || (Pvp.IsMoneyMoney && CommonData.Instance.GameSettings.MoneymoneyAuto == 3) || (Pvp.IsRealTime && CommonData.Instance.GameSettings.BIGPVPAuto == 3))
			{
				_pFightingState.bLockButtons = true;
			}else{
				_pFightingState.bLockButtons = false;
			}
		}

		_pFightingState.LockRoundTimer(false);
		GameObject psAnimationGO = GameObject.FindGameObjectWithTag("joystick");
		if (psAnimationGO != null)
		{
			psAnimationGO.GetComponent<JoystickUI>().mLocked = false;
		}
		
		Camera.main.GetComponent<SmoothFollow>().enabled = true;	// 開啟看的清楚
		Camera.main.GetComponent<SmoothFollow>().FocusOn(MainPC.GetComponent<CharAnimation>().APControl);

		TELRIRELFightingState.IsPeaceMode = false;

		if(FightingRecordController.isActive)
		{
			if(Pvp.IsMoneyMoney || Pvp.IsOneByOne)
			{	
				if(FightingRecordController.isRecordMode)
					FightingRecordController.Instance.StartRecord();
				else if(FightingRecordController.isPlayMode)
				{
					FightingRecordController.Instance.ResetOpponentControl();
					FightingRecordController.Instance.ResetPlayerControl();
					// In replay, both sides' controls are reset before playback starts. If
					// StartReplay fails, an error panel offers a return to the main page.
					bool replayOk = FightingRecordController.Instance.StartReplay();
					if(!replayOk)
					{
						FightingRecordController.Instance.ErrorMessage
							(GameObject.Find("HUD_Msg").GetComponent<UIPanel>(),
							 MainUIGeneral.FormatString(5002111),
							 MainUIGeneral.FormatString(5120109),
							 MainUIGeneral.FormatString(5000014),
							 FightingRecordController.Instance.GotoMainPage);
					}
				}
			}
		}
		
		// Advances the round even after a failed replay start, so the next ShowRoundAni shows the
		// following number.
		_iPVPRound++;
	}
		
	/// <summary>
	/// Releases control after the expedition intro. Only the player at PlayerIndex gets a
	/// CharacterController and follows autoFighting; the other players are always AI-driven.
	/// </summary>
	void ShowExpeditionFinish()
	{
		for(int i=0;i<3;++i)
		{
			if(_Players[i]!=null)
			{
				bool isAi = autoFighting;
				if(PlayerIndex == i)
				{
					_Players[i].GetComponent<CharacterController> ().enabled = true;
					isAi = autoFighting;
				}
				else 
				{
					_Players[i].GetComponent<CharacterController> ().enabled = false;
					isAi = true;
				}

				_Players[i].GetComponent<NPCController>().enabled = isAi;
				_Players[i].GetComponent<NPCAI>().enabled = isAi;
				_Players[i].GetComponent<NPCAI>().SetPause(false);
			}
			
		}
		//開啟遠征的AI
		for(int i=0;i<3;++i)
		{
			// Every opponent present gets its AI woken, including any not shown by
			// StartExpedition.
			if(pvpOpponents[i] != null)
			{
				pvpOpponents[i].GetComponent<NPCController>().enabled = true;
				pvpOpponents[i].GetComponent<NPCAI>().enabled = true;
				pvpOpponents[i].GetComponent<NPCAI>().SetPause(false);
			}
		}
		
		// Unlike ShowRoundFinish, buttons unlock here regardless of the auto setting.
		_pFightingState.bLockButtons = false;

		_pFightingState.LockRoundTimer(false);
		GameObject psAnimationGO = GameObject.FindGameObjectWithTag("joystick");
		if (psAnimationGO != null)
		{
			psAnimationGO.GetComponent<JoystickUI>().mLocked = false;
		}
		
		// Follow is re-enabled without a FocusOn call, so the camera keeps whatever target
		// SmoothFollow already had.
		Camera.main.GetComponent<SmoothFollow>().enabled = true;	// 開啟看的清楚
		
		TELRIRELFightingState.IsPeaceMode = false;
	}
}
