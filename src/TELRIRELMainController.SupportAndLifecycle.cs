/*
 * Drives battle-side support and lifecycle work for the main battle controller: random support
 * summons of benched teammates or the friend, skill and fever-skill cooldowns, a kill-all command,
 * PvP result handling, add-friend prompts after a realtime loss, per-frame timers, and Unity
 * focus, pause, quit and destroy handling. SupportMode rolls chances through
 * GetSupportProbability, then starts SetSupportCD coroutines that share the IsNSupportCD,
 * IsDSupportCD, IsSSupportCD and IsHSupportCD flags, the SupportChar dictionary and
 * supportFuncName with later calls. Update counts up the skill, fever, swap and friend-fight
 * timers that OnSkill, OnFeverSkill and the Reset methods read or reset. CheckPvpResult picks win
 * or loss from _PvpScore, and the realtime-loss path chains through OnSednRealtimeLose, the
 * add-friend page and message-box callbacks, ending in PvpLoseLeave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;

public partial class TELRIRELMainController : MonoBehaviour
{
	/// <summary>
	/// Attack by player automatically.
	/// </summary>
	/// <param name="type">
	/// Boss appear:0,
	/// Player get downed:1,
	/// Perfect Skill:2.
	/// </param>
	public void SupportMode(int type)
	{
		// Support is skipped in no-support mode, when support is switched off, in any PvP match,
		// and once the fight has finished.
		if (IsNoSupportMode)
			return;
		if (!bCanSupport || Pvp.active || bFightingFinish)
			return;
		
		GameObject havePlayer;
		List<GameObject> players = new List<GameObject>();
		// The main card ID is used as is, while the other slots are rounded down to a multiple of
		// 100 (for example 12345 becomes 12300), and an empty slot contributes 0.
		List<int> tempCardID = new List<int>
		{ 
			MainPCCard.InfoID,
			SndPCCard == null? 0 : SndPCCard.InfoID/100*100,
			TrdPCCard == null? 0 : TrdPCCard.InfoID/100*100,
			FriendCard == null? 0 : FriendCard.InfoID/100*100
		};
		List<FriendSkillTableEntry> entry = CommonData.Instance.FriendSkillTable.FindGroupIDAndActived(tempCardID);
		// haveFSkill[j] ends true when any returned friend-skill entry names slot j's rounded card
		// ID as its main card or as either friend card; slots are second PC, third PC, friend.
		bool[] haveFSkill= new bool[3];
		int[] tempCardID2 = {SndPCCard == null? 0 : SndPCCard.InfoID/100*100,
						TrdPCCard == null? 0 : TrdPCCard.InfoID/100*100,
						FriendCard == null? 0 : FriendCard.InfoID/100*100};
		for(int i = 0; i < entry.Count; i++)
		{
			for(int j = 0; j < 3; j++)
				haveFSkill[j] = (haveFSkill[j] || entry[i].m_MainCardID == tempCardID2[j] || entry[i].m_FriendCardID0 == tempCardID2[j] || entry[i].m_FriendCardID1 == tempCardID2[j]);

		}
		bool[] finalProbability = new bool[3];
		// initCD is the per-character cooldown, while initTypeCD is indexed by the support type 0
		// to 5, with the three HP-based types sharing HelpCDtime(3).
		int initCD = CommonData.Instance.GameSettings.HelpCDtime(4);
		int[] initTypeCD = {CommonData.Instance.GameSettings.HelpCDtime(0),
							CommonData.Instance.GameSettings.HelpCDtime(1),
							CommonData.Instance.GameSettings.HelpCDtime(2),
							CommonData.Instance.GameSettings.HelpCDtime(3),
							CommonData.Instance.GameSettings.HelpCDtime(3),
							CommonData.Instance.GameSettings.HelpCDtime(3)};
		// The summoned character acts after supportTime seconds and leaves 0.1 seconds later.
		float supportTime = 3f;

		// A type above 2 is replaced by an HP band of the main character: for MaxHP 1000 the
		// bounds are 800 and 500, so HP 900 gives 3, HP 700 gives 4 and HP 400 gives 5.
		if(type > 2 && MainPCAttr.HP > (MainPCAttr.MaxHP/5*4))
			type = 3;
		else if(type > 2 && MainPCAttr.HP > (MainPCAttr.MaxHP/2) && MainPCAttr.HP <= (MainPCAttr.MaxHP/5*4))
			type = 4;
		else if(type > 2 && MainPCAttr.HP < (MainPCAttr.MaxHP/2))
			type = 5;

		// A candidate is rolled only if it exists, is alive and is currently inactive, meaning
		// benched; teammates use help column 0 and the friend column 1, while any candidate with a
		// friend skill uses column 2.
		if(SndPC != null && SndPCAttr.HP > 0 && !SndPC.activeSelf)
			finalProbability[0] = GetSupportProbability(type, haveFSkill[0]? 2: 0);
		if(TrdPC != null && TrdPCAttr.HP > 0 && !TrdPC.activeSelf)
			finalProbability[1] = GetSupportProbability(type, haveFSkill[1]? 2: 0);
		if(FriendPC != null && FriendPC.GetComponent<CharacterAttribute>().HP > 0 && !FriendPC.activeSelf)
			finalProbability[2] = GetSupportProbability(type, haveFSkill[2]? 2: 1);
		if(!finalProbability[0] && !finalProbability[1] && !finalProbability[2])
			return;
		// The chances are rolled before this check, so a type still in cooldown returns after the
		// rolls have used random numbers.
		if( (type == 0 && IsNSupportCD) 
		   	|| (type == 1 && IsDSupportCD) 
		   	|| (type == 2 && IsSSupportCD)
		   	|| (type > 2 && type < 6 && IsHSupportCD) )
			return;

		// A SupportChar key means that candidate's own per-character cooldown is still running;
		// the friend is tracked under the fixed key "FriendSupport" rather than its object name.
		if(finalProbability[0] && !SupportChar.ContainsKey(SndPC.name))
			players.Add(SndPC);
		if(finalProbability[1] && !SupportChar.ContainsKey(TrdPC.name))
			players.Add(TrdPC);
		if(finalProbability[2] && !SupportChar.ContainsKey("FriendSupport"))
			players.Add(FriendPC);
		
		if(players.Count > 0)
			havePlayer = players[NGUITools.RandomRange(0, players.Count-1)];
		else
			return;

		// StartCoroutine runs SetSupportCD up to its first yield at once, so the type cooldown
		// flag and supportFuncName are already set when this method reads supportFuncName further
		// down.
		StartCoroutine(SetSupportCD(initTypeCD[type], type, null));

		// The spawn point starts 0.3 units in front of the main character's APControl and steps
		// back 0.01 at a time while blocked, stopping near 0.15; if still blocked it tries 0.2
		// units behind, and finally the pivot itself.
		Vector3 pivot = MainPC.GetComponent<CharAnimation>().APControl.position;
		float dis = 0.3f;
		Vector3 targetPos = pivot + MainPC.transform.forward * dis;
		while(dis > 0.15f && PathFinder.CheckObstacle(targetPos))
		{
			dis -= 0.01f;
			targetPos = pivot + MainPC.transform.forward * dis;
		}
		if(PathFinder.CheckObstacle(targetPos))
			targetPos = pivot - MainPC.transform.forward * 0.2f;
		if(PathFinder.CheckObstacle(targetPos))
			targetPos = pivot;

		// Without a CharacterAttribute the method returns here, though the type cooldown started
		// above keeps running.
		if(havePlayer.GetComponent<CharacterAttribute>())
		{
			havePlayer.GetComponent<CharacterAttribute>()._bSupport = true;
			if(havePlayer.GetComponent<CharacterAttribute>().RadarList != null)
			{
				for(int i=0; i<havePlayer.GetComponent<CharacterAttribute>().RadarList.Count; i++)
					havePlayer.GetComponent<CharacterAttribute>().RadarList[i].SetActive(false);
			}
		}
		else
			return;

		// The per-character cooldown key matches the ContainsKey checks above, so the same
		// character or the friend cannot be picked again until initCD seconds pass.
		if(havePlayer.GetComponent<CharacterAttribute>().IsFriend)
			StartCoroutine(SetSupportCD(initCD, -1, "FriendSupport"));
		else
			StartCoroutine(SetSupportCD(initCD, -1, havePlayer.name));

		// The helper is placed at the chosen point with its AP collider and any
		// CharacterController disabled, facing the same way as the main character, before it is
		// activated.
		havePlayer.GetComponent<CharAnimation>().InitPos(targetPos);
		havePlayer.GetComponent<CharAnimation>().EnableAPCollider(false);
		if(havePlayer.GetComponent<CharacterController>())
			havePlayer.GetComponent<CharacterController>().enabled = false;
		havePlayer.transform.rotation = MainPC.transform.rotation;
		havePlayer.SetActive(true);
		havePlayer.SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver);
		// DoOutStage is scheduled 0.1 seconds after the support action, so the action runs before
		// the helper leaves.
		havePlayer.GetComponent<CharAnimation>().Invoke("DoOutStage", supportTime+0.1f);
		// supportFuncName keeps its previous value when HelpWay for this type is not 1, 2 or 3.
		if(supportFuncName != string.Empty)
			havePlayer.GetComponent<NPCController>().Invoke(supportFuncName, supportTime);
		havePlayer.GetComponent<NPCController>().SetMoveDirection(havePlayer.transform.forward);
	}

	/// <summary>
	/// Picks the settings probability accessor for the type into GetHelpProbability, reads its
	/// three thresholds and succeeds when the threshold at helpType is greater than a random roll;
	/// a threshold of 30 succeeds on a roll of 25 but not on 30. A type outside 0 to 5 reuses
	/// whichever accessor was stored last.
	/// </summary>
	private bool GetSupportProbability(int type, int helpType)
	{
		bool tempProbability = false;
		int[] tempResult = new int[3];
		int gachaResult = NGUITools.RandomRange(1,99);

		if(type == 0)
			GetHelpProbability = CommonData.Instance.GameSettings.NormalProbability;
		else if(type == 1)
			GetHelpProbability = CommonData.Instance.GameSettings.DownProbability;
		else if(type == 2)
			GetHelpProbability = CommonData.Instance.GameSettings.SkillProbability;
		else if(type == 3)
			GetHelpProbability = CommonData.Instance.GameSettings.HPProbability_1;
		else if(type == 4)
			GetHelpProbability = CommonData.Instance.GameSettings.HPProbability_2;
		else if(type == 5)
			GetHelpProbability = CommonData.Instance.GameSettings.HPProbability_3;

        tempResult[0] = GetHelpProbability(0);
        tempResult[1] = GetHelpProbability(1);
        tempResult[2] = GetHelpProbability(2);

		tempProbability = (tempResult[helpType]>gachaResult)? true: false;

		return tempProbability;
	}

	/// <summary>
	/// A non-negative supportIdx marks a type cooldown and also chooses the support action from
	/// HelpWay; a non-null s marks a per-character cooldown. SupportMode calls it with both forms.
	/// After CDTime seconds the same flag or key is cleared.
	/// </summary>
	IEnumerator SetSupportCD(int CDTime, int supportIdx, string s) 
	{
		if(supportIdx >= 0)
		{
			if(supportIdx >= 0 && supportIdx < 6)
				SetCDEnable(supportIdx , true);
			if(CommonData.Instance.GameSettings.HelpWay(supportIdx)==1)
				supportFuncName = "DoAttack";
			else if(CommonData.Instance.GameSettings.HelpWay(supportIdx)==2)
				supportFuncName = "DoSkill";
			else if(CommonData.Instance.GameSettings.HelpWay(supportIdx)==3)
				supportFuncName = "DoFeverSkill";
		}
        if(s != null)
			SupportChar.Add(s,true);
        yield return new WaitForSeconds(CDTime);
		if(supportIdx >= 0 && supportIdx < 6)
			SetCDEnable(supportIdx, false);
        if(s != null)
            SupportChar.Remove(s);
	}
	
	/// <summary>
	/// Types 0, 1 and 2 each have their own flag, while 3 to 5 share IsHSupportCD, so any HP-based
	/// support blocks all three HP bands.
	/// </summary>
	void SetCDEnable(int idx, bool b)
	{
		if(idx==0)
			IsNSupportCD = b;
		else if(idx==1)
			IsDSupportCD = b;
		else if(idx==2)
			IsSSupportCD = b;
		else if(idx>2 && idx<6)
			IsHSupportCD = b;
	}

	//主角放大絕
	public void OnSkill()
	{
		// The skill needs its timer to reach the current character's maximum, CanUseSkill to pass
		// and DoSkill to succeed; the name is shown even in an infinite SP round, where the
		// cooldown is not restarted.
		if(_fSkillTimes[_iPlayerIndex] < _fSkillCDMaxTimes[_iPlayerIndex])
			return;
		
		if(!CanUseSkill())
			return;

		CharController cc = MainPC.GetComponent<CharController>();
		if (cc.DoSkill() == false) {
			return;
		}

		ShowSkillName();
		
		if(IsInfiniteSpRound)
			return;

		GamePadButton.EnableSkillBtn(false);
		GamePadButton.StartSkillCDTimer(_fSkillCDMaxTimes[_iPlayerIndex]);
		// Resetting to 0 lets Update count the timer back up to the maximum.
		_fSkillTimes[_iPlayerIndex] = 0;
	}

	//主角放FEVER SKILL
	public void OnFeverSkill()
	{
		// Only fever cards can use a fever skill; the card quality is passed to DoFeverSkill.
		if(!MainPCCard.Info.IsFeverCard)
			return;

		if(_fFeverSkillTimes[_iPlayerIndex] < _fFeverSkillCDMaxTimes[_iPlayerIndex])
			return;
		
		if(!CanUseFeverSkill())
			return;

		CharController cc = MainPC.GetComponent<CharController>();

		if (!cc.DoFeverSkill(MainPCCard.Info.Quality)) {
			return;
		}

		if(IsInfiniteSpRound)
			return;

		GamePadButton.EnableFeverSkillBtn(false);
		GamePadButton.StartFeverSkillCDTimer(_fFeverSkillCDMaxTimes[_iPlayerIndex]);
		_fFeverSkillTimes[_iPlayerIndex] = 0;
	}

	public void OnCureTeam(System.Func<GameObject, AnimationEvent, BscFrameData, bool> cureFun, AnimationEvent animEvent, BscFrameData bscData)
	{
		// Benched members are switched on only while cureFun runs on them and then switched off
		// again, and the cure's return value is not used; in PvP this happens only for expedition
		// or cross PvP.
		for(int i=0; i<3; i++)
		{
			if(_Players[i] != null && !_Players[i].activeSelf)
			{
				if(!Pvp.active || Pvp.IsExpedition || Pvp.IsCrossPvp)
				{
					_Players[i].SetActive(true);
					cureFun(_Players[i], animEvent, bscData);
					_Players[i].SetActive(false);
				}
			}
		}
	}

	public void ResetFriendFight()
	{
		// The friend-fight count comes from the VIP table row for the player's VIP level; setting
		// the timer to its maximum lets the next Update push it just past the maximum and refresh
		// the buttons once.
		_iFriendFight = CommonData.Instance.VipTable[PlayerData.Instance.vipLevel].friendFight;
		_fFriendFightCDTimer = _fFriendFightCDMaxTime;
		_pHUDGamePad.SetFriendFight(_iFriendFight);
        _pHUDGamePad.EnableMusoBtn(true);
	}

	public void ResetSkill()
	{
		// Filling every timer to its maximum makes all skills ready; the next Update adds one
		// frame and flags a button refresh.
		for(int i=0; i<_fSkillTimes.Length; ++i)
			_fSkillTimes[i] = _fSkillCDMaxTimes[i];

		_pHUDGamePad.EnableSkillBtn(CanUseSkill());
		GamePadButton.StartSkillCDTimer(0);
	}

	public void ResetFeverSkill()
	{
		for(int i=0; i<_fFeverSkillTimes.Length; ++i)
			_fFeverSkillTimes[i] = _fFeverSkillCDMaxTimes[i];

		_pHUDGamePad.EnableFeverSkillBtn(CanUseFeverSkill());
		GamePadButton.StartFeverSkillCDTimer(0);
	}

	/// <summary>
	/// Disabled during the tutorial unless force is set. Every living enemy or scene object not in
	/// an in/out stage animation is sent a hit of int.MaxValue - 100 credited to the main
	/// character.
	/// </summary>
	void KillAll(bool log = true, bool force = false)
	{
		if(!force && _pTutorialState.enabled)
		{
			Debug.Log(string.Format("{0} was disabled in tutorial mode", "KillAll"));
			return;
		}

		int count = 0;
		CDamageInfo damageInfo = new CDamageInfo();
		damageInfo.killer = MainPC;
		damageInfo.m_iValue = int.MaxValue - 100;

		// Objects without a HealthController are skipped, and those without a CharAnimation are
		// not checked for a stage animation.
		GameObject[] enemyObjs = GameObject.FindGameObjectsWithTag("enemy").Concat(GameObject.FindGameObjectsWithTag("sobj")).ToArray();

		foreach(GameObject eObj in enemyObjs)
		{
			HealthController health = eObj.GetComponent<HealthController>();
			CharAnimation charAnim = eObj.GetComponent<CharAnimation>();
			if(health && !health.isDead)
			{
				if(!charAnim || !charAnim.IsInOutStage())
				{
					if(++count > 0)
						eObj.SendMessage("OnApplyDamage", damageInfo, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		if(log)
			Debug.Log(string.Format("You killed {0} {1}.", count, count > 1? "enemies" : "enemy"));
	}

	/// <summary>
	/// Creation completes in a callback; a new robot is set up as an enemy or a friend, and joins
	/// any running slow motion at 0.3 so it matches the rest of the scene.
	/// </summary>
	private void CreateRobotPC(int cardInfoId, bool enemy)
	{
		CharacterMaker.Create(cardInfoId, AssetModelObj, delegate(CharacterMaker characterMaker) {
			if (characterMaker)
			{
				characterMaker.InitRobotPC(cardInfoId, enemy, enemy? "Enemy" : "Friend");
				if (PauseController.Instance.IsSlowAnimation)
					PauseController.Instance.SlowAnimation(true, 0.3f, characterMaker.gameObject);
			}
        });
	}
	
	/// <summary>
	/// FriendCount builds a new list on every read.
	/// </summary>
	private int FriendCount{ get { return GameApp.Instance.SelfData.Friends.ToList().Count; } }
	private int MaxFriendNum { get { return GameApp.Instance.SelfData.MaxFriendNum; } }
	
	/// <summary>
	/// Only one helper page is shown at a time; after Destroy, Unity's overloaded equality makes
	/// _battleHelperPage compare equal to null, so the page can be shown again.
	/// </summary>
	private void ShowAddFriendMsgBox()
	{
        if (_battleHelperPage == null)
        {
			GameObject attachPageObj = NGUITools.AddChild(GameObject.Find("HUD_Msg"), (Resources.Load("UILocal/Prefabs/BattleHelperPage") as GameObject));
			
			BattleHelperPage attachPage = attachPageObj.GetComponent<BattleHelperPage>();
            attachPage.ShowAddFriendPage(BattleData.helperInfo, OnConfirmToAddHelper, OnCancelAddFriend);
			
			_battleHelperPage = attachPageObj;
        }
	}
	
	private void OnCancelAddFriend(BattleHelperPage page)
	{
		if (page != null) { Destroy(page.gameObject);}
		
		if (Pvp.IsRealTime)
			PvpLoseLeave();
	}
	
	/// <summary>
	/// With a full friend list the page is closed and a full-list box is shown; otherwise the page
	/// is kept in _battleHelper, its buttons are disabled and an invite is sent. In realtime PvP
	/// either branch leaves the battle after one second.
	/// </summary>
	private void OnConfirmToAddHelper(BattleHelperPage page)
	{
		if (FriendCount >= MaxFriendNum)
		{
			if (page != null)
			{
				Destroy(page.gameObject);
				
				ShowPlayerFriendFullBox (null);
			}
			else
				ShowPlayerFriendFullBox(null);
		}
		else
		{
            _battleHelper = page;
			if (page != null) { page.EnableAllButton(false); }
			GameApp.Instance.MsgHandler.InviteFriend(BattleData.helperInfo.ID);
		}
		
		if (Pvp.IsRealTime)
		{
			CDaemon.DelayCall(1f, () =>
			{
				PvpLoseLeave();				
			});
		}
	}
	
	/// <summary>
	/// Shows at most one full-friend-list box, kept in _uiMsgBox until OnMessageBoxOK destroys it.
	/// </summary>
	private void ShowPlayerFriendFullBox(UIPageAnimation uiPageAnimation)
	{
		if (_uiMsgBox == null)
		{
			UIMessageBoxInfo tempInfo = new UIMessageBoxInfo();
			tempInfo.title = CommonData.Instance.TranslatedString (5000924);
			tempInfo.infomation = CommonData.Instance.TranslatedString (5000929);
			tempInfo.okString = CommonData.Instance.TranslatedString (5000014);
			
			GameObject msgBoxObj = NGUITools.AddChild(GameObject.Find("HUD_Msg"), (Resources.Load("UILocal/Prefabs/UIMessageBox") as GameObject));
			msgBoxObj.transform.localPosition = new Vector3(0,0,-0.2f);
			UIMessageBox msgBox = msgBoxObj.GetComponent<UIMessageBox>();
			msgBox.ShowSingleBtnMesageBox(tempInfo, OnMessageBoxOK);
			
			_uiMsgBox = msgBoxObj;
		}
	}
	
	private void OnMessageBoxOK()
	{
		if (_uiMsgBox != null)
		{
			Destroy(_uiMsgBox);
		}
		
		if (Pvp.IsRealTime)
			PvpLoseLeave();
	}

	/// <summary>
	/// pvp勝敗處理
	/// </summary>
	public void CheckPvpResult()
	{
        // Recording mode only flags the battle as finished here; the result logic below still
        // runs.
        if (Game.FightingRecord.FightingRecordController.isRecordMode)
        {
            Game.FightingRecord.FightingRecordController.isBattleFinish = true;
        }

        // In replay the outcome depends on the score comparison and on whether the viewed side is
        // the challenger: a lower first score clears for the challenger and fails otherwise, and
        // the reverse holds for a higher or equal first score. Only one-by-one matches schedule
        // the exit.
        if (Game.FightingRecord.FightingRecordController.isPlayMode)
        {
            if (_PvpScore[0] < _PvpScore[1])
            {
                if (Game.FightingRecord.FightingRecordController.isPlayModeChallenger)
                {
                    if (Pvp.IsOneByOne)
                    {
                        MissionClear = true;
                        CDaemon.DelayCall(0.5f, () =>
                        {
                            _pFightingState.ReadyQuitFighting();
                        });
                    }
                }
                else
                {
                    MissionFailed = true;
                    if (Pvp.IsOneByOne)
                    {
                        // A loss shows the lose screen after 3 seconds, starts the lose music at
                        // once and quits after 5.5 seconds.
                        CDaemon.DelayCall(3.0f, () =>
                        {
                            ShowYouLose();
                        });
                        GameSoundManager.Instance.PlayBGM("bgm_lose", false);
                        CDaemon.DelayCall(5.5f, () =>
                        {
                            _pFightingState.ReadyQuitFighting();
                        });
                    }
                }
            }
            else
            {
                if (Game.FightingRecord.FightingRecordController.isPlayModeChallenger)
                {
                    MissionFailed = true;
                    if (Pvp.IsOneByOne)
                    {
                        CDaemon.DelayCall(3.0f, () =>
                        {
                            ShowYouLose();
                        });
                        GameSoundManager.Instance.PlayBGM("bgm_lose", false);
                        CDaemon.DelayCall(5.5f, () =>
                        {
                            _pFightingState.ReadyQuitFighting();
                        });
                    }
                }
                else
                {
                    if (Pvp.IsOneByOne)
                    {
                        MissionClear = true;
                        CDaemon.DelayCall(0.5f, () =>
                        {
                            _pFightingState.ReadyQuitFighting();
                        });
                    }
                }
            }
        }
        else
        {
            // Escort matches quit after 0.5 seconds without setting MissionClear or MissionFailed.
            if (Pvp.IsEscort)
            {
                CDaemon.DelayCall(0.5f, () =>
                {
                    _pFightingState.ReadyQuitFighting();
                });
            }
            else
            {
                // In a live match a lower first score counts as a clear.
                if (_PvpScore[0] < _PvpScore[1])
                {
                    MissionClear = true;
                    CDaemon.DelayCall(0.5f, () =>
                    {
                        _pFightingState.ReadyQuitFighting();
                    });
                }
                else
                {
                    MissionFailed = true;
                    if (Pvp.IsRealTime)
                    {
                        // Inside this realtime branch the condition reduces to not using Wi-Fi, so
                        // only then is the opponent AI paused.
                        if (Pvp.IsUsingWifi == false || (Pvp.IsUsingWifi == true && Pvp.IsRealTime == false))
                        {
                            MainPVPOpponent.GetComponent<NPCAI>().SetPause(true);
                        }
                        _pFightingState.LockRoundTimer(true);
                        CDaemon.DelayCall(3.0f, () =>
                        {
                            ShowYouLose();
                        });
                        CDaemon.DelayCall(3.0f, () =>
                        {
                            MainPVPOpponent.SetActive(false);
                        });
                        GameSoundManager.Instance.PlayBGM("bgm_lose", false);
                        // This branch schedules no quit itself; the exit follows from
                        // OnSednRealtimeLose once the loss report answers.
                        GameApp.Instance.MsgHandler.Listener.Onrank_battle_result_realtime = OnSednRealtimeLose;
                        GameApp.Instance.MsgHandler.rank_battle_result_realtime(0);
                    }
                    else if (Pvp.IsOneByOne)
                    {
                        CDaemon.DelayCall(3.0f, () =>
                        {
                            ShowYouLose();
                        });
                        GameSoundManager.Instance.PlayBGM("bgm_lose", false);
                        CDaemon.DelayCall(5.5f, () =>
                        {
                            _pFightingState.ReadyQuitFighting();
                        });
                    }
                    else
                    {
                        CDaemon.DelayCall(0.5f, () =>
                        {
                            _pFightingState.ReadyQuitFighting();
                        });
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// At time-up each side scores the sum of HP / MaxHP over its six fighters; player ratios 1,
	/// 0.5 and four zeros give 1.5, which beats 1.4, while a tie counts as a loss. The losing
	/// side's remaining living members are sent OnDead, though the main character is sent it
	/// unconditionally.
	/// </summary>
	public void CheckCrossPvpTimeUpResult()
	{
		List<CharacterAttribute> OpponentAttrs = new List<CharacterAttribute>();
		List<CharacterAttribute> PlayerAttrs = new List<CharacterAttribute>();

		OpponentAttrs.Add(pvpOpponents[0].GetComponent<CharacterAttribute>());
		OpponentAttrs.Add(pvpOpponents[1].GetComponent<CharacterAttribute>());
		OpponentAttrs.Add(pvpOpponents[2].GetComponent<CharacterAttribute>());
		OpponentAttrs.Add(pvpAlterOpponents[0].GetComponent<CharacterAttribute>());
		OpponentAttrs.Add(pvpAlterOpponents[1].GetComponent<CharacterAttribute>());
		OpponentAttrs.Add(pvpAlterOpponents[2].GetComponent<CharacterAttribute>());
		
		PlayerAttrs.Add(MainPCAttr);
		PlayerAttrs.Add(SndPCAttr);
		PlayerAttrs.Add(TrdPCAttr);
		PlayerAttrs.Add( GetAlterPlayerAttr(0) );
		PlayerAttrs.Add(GetAlterPlayerAttr(1));
		PlayerAttrs.Add(GetAlterPlayerAttr(2) );
		
		float playerPoint = 0;
		float opponentPoint = 0;
		
		for (int i = 0; i < 6; i ++)
		{
			opponentPoint += OpponentAttrs[i].HP / (float)OpponentAttrs[i].MaxHP;
			playerPoint += PlayerAttrs[i].HP / (float)PlayerAttrs[i].MaxHP;
		}
		
		if (playerPoint > opponentPoint)
		{
			if (MainPVPOpponent.GetComponent<CharacterAttribute>().HP > 0)
				MainPVPOpponent.SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
			if (SndPVPOpponent.GetComponent<CharacterAttribute>().HP > 0)
				SndPVPOpponent.SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
			if (TrdPVPOpponent.GetComponent<CharacterAttribute>().HP > 0)
				TrdPVPOpponent.SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
			_pFightingState.CrossPvpMissionCompleted();
		}
		else
		{
			MainPC.SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
			if (SndPCAttr.HP > 0)
				SndPC.SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
			if (TrdPCAttr.HP > 0)
				TrdPC.SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
			_pFightingState.CrossPvpMissionFailed();
		}
		
	}
	
	/// <summary>
	/// Sets the leave type, then offers to add a helper whose ID is neither empty nor "0" after 5.5
	/// seconds, or else leaves after 5 seconds.
	/// </summary>
	void OnSednRealtimeLose(WebMsg msg)
	{
		Pvp.LeaveType = 1;
		if (BattleData.helperInfo.ID != string.Empty && BattleData.helperInfo.ID != "0")
		{
			CDaemon.DelayCall(5.5f, () =>
			{
				ShowAddFriendMsgBox();
			});
		}
		else
		{
			CDaemon.DelayCall(5.0f, () =>
			{
				PvpLoseLeave();
			});
		}
	}
	
	/// <summary>
	/// Every realtime-loss path ends here, quitting the fight with false.
	/// </summary>
	private void PvpLoseLeave()
	{
		QuitFighting(false);
	}

	/// <summary>
	/// Shields of benched teammates update outside money, one-by-one and realtime modes, and the
	/// player shield updates only while playing.
	/// </summary>
	void Update(){

		if(!Pvp.IsMoneyMoney && !Pvp.IsOneByOne && !Pvp.IsRealTime)
		{
			if(SndPC != null && !SndPC.activeSelf)
				SndPCAttr.UpdateShield();
			if(TrdPC != null && !TrdPC.activeSelf)
				TrdPCAttr.UpdateShield();
		}

		if(_iState == (int)eGameState.eGameState_Playing)
			UpdatePlayerShield();
		
		bool skillBtnStateChanged= false;

        // Each timer counts up only while at or below its maximum, so crossing it, say from 9.99
        // to 10.01 with a maximum of 10, flags one refresh and then stops; the skill timers for
        // every character follow the same counting below.
        if (_fChangePlayerCDTimer <= _fChangePlayerCDMaxTime)
        {
            _fChangePlayerCDTimer += Time.deltaTime;

            if (_fChangePlayerCDTimer > _fChangePlayerCDMaxTime)
                skillBtnStateChanged = true;
        }

        if (_fFriendFightCDTimer <= _fFriendFightCDMaxTime)
        {
            _fFriendFightCDTimer += Time.deltaTime;

            if (_fFriendFightCDTimer > _fFriendFightCDMaxTime)
                skillBtnStateChanged = true;
        }
	
		//CountDown
		for(int i=0; i < _fSkillTimes.Length; ++i )
			if(_fSkillTimes[i] <= _fSkillCDMaxTimes[i])
				_fSkillTimes[i] += Time.deltaTime;
		
		//當前角色
		if(_fSkillTimes[_iPlayerIndex] > _fSkillCDMaxTimes[_iPlayerIndex])
			skillBtnStateChanged = true;
		
		for(int i=0; i < _fFeverSkillTimes.Length; ++i )
			if(_fFeverSkillTimes[i] <= _fFeverSkillCDMaxTimes[i])
				_fFeverSkillTimes[i] += Time.deltaTime;
		
		// Unlike the swap and friend-fight timers, the current character's skill and fever checks
		// flag a refresh on every frame while the skill is ready, not only at the crossing.
		if(_fFeverSkillTimes[_iPlayerIndex] > _fFeverSkillCDMaxTimes[_iPlayerIndex])
			skillBtnStateChanged = true;
		
		if(skillBtnStateChanged)
			UpdateGameButtonState();		
		
		//檢查己方血量
		bool bShowDieMask = (_pHUDPlayerState.MainPlayerHPRatio < 0.3f) && !bFightingFinish;
		// SetActive is called only when the wanted state differs, for both masks.
		if(_pHUDDieMask.activeSelf != bShowDieMask)
			_pHUDDieMask.SetActive(bShowDieMask);		

		//檢查暗色Mask
		bool bShowDarkMask = (MainPCAttr != null && MainPCAttr._fHitRate < 1.0f && MainPCAttr.HP > 0 && !bFightingFinish);
		if(_pHUDDarkMask.activeSelf != bShowDarkMask)
			_pHUDDarkMask.SetActive(bShowDarkMask);
		
		// In realtime or cross PvP the server is checked every 30 seconds and device reachability
		// every 3 seconds, until the network-fail message flag is set.
		if (Pvp.IsRealTime || Pvp.IsCrossPvp)
		{
			if (IsShowCheckPvpRealTimeNetWorkFailMsg == false)
			{
				if (CheckPvpRealTimeNetWorkTime < 30f)
				{
					CheckPvpRealTimeNetWorkTime += Time.deltaTime;
				}
				else
				{
					GameApp.Instance.MsgHandler.Listener.OnchecknetworkFail = ShowCheckPvpRealTimeNetWorkFail;
					GameApp.Instance.MsgHandler.checknetwork();
					CheckPvpRealTimeNetWorkTime = 0f;
				}
				
				if (CheckNetWorkEnableTime < 3f)
				{
					CheckNetWorkEnableTime += Time.deltaTime;
				}
				else
				{
					if (Application.internetReachability == NetworkReachability.NotReachable)
					{
						ShowNotOpenNetWork();
					}
					CheckNetWorkEnableTime = 0f;
				}
			}
		}
	}
	
	#region unity message
	/// <summary>
	/// The sync-object loop iterates a copy of the list, so it is not affected if that list changes
	/// while objects are destroyed.
	/// </summary>
	void OnDestroy()
	{
		multiplayer = pvp = false;
		CommandLine.commandHandler -= CommandHandler;
		_pEnemyPools.Clear();
		_pRoundEnemyPool.Clear();
		_liLoadedBoss.Clear();
		_liLoadedSobj.Clear();
		// The fighters' network sync objects outlive scene loads (a client gets them before its battle scene
		// loads); they end with the battle at once, each with its fighter, so none runs in the next scene.
		foreach (GameObject syncObject in PvpNetworkView.pvpNetworkViewList.ToArray())
			DestroyImmediate(syncObject);

		MRelease.ClearAllObjectPoint(this);
		
		Instance = null;
	}

	/// <summary>
	/// Losing focus saves the game except while a recorded battle is replayed.
	/// </summary>
	void OnApplicationFocus (bool focus)
	{
		if(!focus && !Game.FightingRecord.FightingRecordController.isPlayMode)
		{
            SaveGame();
		}
	}

	/// <summary>
	/// Quitting leaves ranked PvP, saves outside replay, logs out only if the app was initialized
	/// and exits the mediator only if it exists.
	/// </summary>
	void OnApplicationQuit()
	{
		QuitPvpRankBattle();
        if (!Game.FightingRecord.FightingRecordController.isPlayMode)
        {
            SaveGame();
        }

        if (GameApp.Instance.Initialized)
        {
            GameApp.Instance.MsgHandler.Logout();
        }
        if (CDaemon<UCMediator>.hasInstance == true)
        {
            CDaemon<UCMediator>.Instance.Exit();
        }
	}
	
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{			
			if(Game.FightingRecord.FightingRecordController.isPlayMode)
			{
				Game.FightingRecord.FightingRecordController.Instance.OnHUDPauseBtnClick();
			}
			else
			{
				SaveGame();

				// Pausing during a loaded, unresolved PvP battle forfeits it once:
				// IsRealTimePvpFail blocks repeats, the loss or give-up is sent with empty
				// callbacks, play is frozen and a box leads to the main page. Demo mode returns
				// before anything is flagged.
				if (Pvp.IsRealTime || Pvp.IsCrossPvp || Pvp.IsOneByOne || Pvp.IsMoneyMoney)
				{
					if (_bLoadGameCompleted 
					    && _pFightingState.flow != TELRIRELFightingState.Flow.Win 
					    && _pFightingState.flow != TELRIRELFightingState.Flow.Lose
					    && IsRealTimePvpFail == false)
					{
						if (GameSettings.IsDemoMode)
						{
							return;
						}
						
						IsRealTimePvpFail = true;
						
						if (Pvp.IsRealTime)
						{
							GameApp.Instance.MsgHandler.Listener.Onrank_battle_result_realtime = delegate(WebMsg msg)
							{
	
							};
							GameApp.Instance.MsgHandler.rank_battle_result_realtime(0);
						}
						
						if (Pvp.IsCrossPvp)
						{
							GameApp.Instance.MsgHandler.Listener.OnCrossPvpGiveUp = delegate(WebMsg msg)
							{
	
							};
							GameApp.Instance.MsgHandler.cross_pvp_give_up();
						}
						
						OnRealTimePvpPause();
						UIMessageBox.Show(GameObject.Find("HUD_Msg").GetComponent<UIPanel>(),
						                  MainUIGeneral.FormatString(5002111), 
						                  MainUIGeneral.FormatString(5120109), 
						                  MainUIGeneral.FormatString(5000014), 
						                  GotoMainPage);
					}
				}
			}
		}
	}

	/// <summary>
	/// By operator precedence the condition reads as no Wi-Fi, or Wi-Fi outside realtime, or cross
	/// PvP; with Wi-Fi on in realtime and not cross PvP, the opponent AI keeps running. The round
	/// timer and joystick are locked and auto fighting is turned off either way.
	/// </summary>
	public void OnRealTimePvpPause()
	{
		if (Pvp.IsUsingWifi == false || (Pvp.IsUsingWifi == true && Pvp.IsRealTime == false || Pvp.IsCrossPvp == true))
		{
			MainPVPOpponent.GetComponent<NPCAI>().SetPause(true);
		}
		_pFightingState.LockRoundTimer(true);
		GameObject joystickObj = GameObject.FindGameObjectWithTag("joystick");
		if (joystickObj)
		{
			joystickObj.GetComponent<JoystickUI>().mLocked = true;
		}
		AutoFighting(false);
	}
	#endregion

	#region Pulibc member functions
	/// <summary>
	/// The level boundary comes from four wall cubes under Scene_Default/Collider, taking the
	/// smaller coordinate as origin in either order; top z 10 and bottom z -5 give y -5 and height
	/// 15, with the Rect's y and height holding world z.
	/// </summary>
	public void InitScene(GameObject scene)
	{
		_pScene = scene;
		
		//取關卡範圍
		Transform wall = _pScene.transform.FindChild("Scene_Default").FindChild("Collider");
		
		Transform eTop = wall.FindChild("Cube Top");
		Transform eBottom = wall.FindChild("Cube Bottom");
		Transform eLeft = wall.FindChild("Cube Left");
		Transform eRight = wall.FindChild("Cube Right");
		
		if(eTop.position.z > eBottom.position.z)
		{
			_rBoundary.y = eBottom.position.z;
			_rBoundary.height = eTop.position.z - eBottom.position.z;
		}
		else
		{
			_rBoundary.y = eTop.position.z;
			_rBoundary.height = eBottom.position.z - eTop.position.z;
		}
		
		if(eLeft.position.x > eRight.position.x)
		{
			_rBoundary.x = eRight.position.x;
			_rBoundary.width = eLeft.position.x - eRight.position.x;
		}
		else
		{
			_rBoundary.x = eLeft.position.x;
			_rBoundary.width = eRight.position.x - eLeft.position.x;
		}
		
		_pScene.SetActive(true);
	}
	#endregion
}
