using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

/// <summary>
/// The fighting part of a battle, on the MainController object beside TELRIRELMainController.
/// It takes the HUD pad while enabled, spawns each round's enemies, counts kills and mission
/// progress, runs the round clock and decides win and loss. Character deaths arrive as messages
/// from HealthController (EnemyDead, SObjDead, MissionSObjDead, PlayerDead, ActorDead, DropCard),
/// MissionPoint sends _MissionCompleted and the continue dialog sends RunRevive.
///
/// Round missions (RoundInfo.m_MissionParams): [0] kind, 0 defeat every enemy, 1 reach the
/// mission point, 2 defeat [2] of monster [1] (-1: any mission target), 3 destroy [2] scene
/// objects [1]; a count of 0 means all targets spawned. A cleared round moves the main
/// controller to the next round ID; when there is none, ChangeState ends the level. PvP rounds
/// are scored in the main controller's _PvpScore: [0] fighters the player lost, [1] fighters the
/// opponent lost.
/// </summary>
public class TELRIRELFightingState : MonoBehaviour, IHUDControllerActor
{
	public enum Flow
	{
		Ready,		// 回合准备
		Playing,	// 战斗中
		Win,		// 胜利
		Lose,		// 失败
	}

	public static TELRIRELFightingState Instance { get; private set; }

	/// <summary>
	/// Nobody attacks while set (round intros and banners).
	/// </summary>
	public static bool IsPeaceMode = false;

	/// <summary>
	/// One-by-one PvP under the new rule set.
	/// </summary>
	public static bool IsNewOneByOneRule = false;

	/// <summary>
	/// Runs instead of the built-in time-up handling when set.
	/// </summary>
	public Action onTimeUp;

	/// <summary>
	/// Runs instead of the built-in PvP player-death handling when set.
	/// </summary>
	public Func<bool> onPlayerDead;

	public HUDLevelInfo m_pHUDLevelInfo;

	public List<GameObject> Enemies = new List<GameObject>();
	public List<GameObject> TargetEnemyList = new List<GameObject>();

	public bool bLockButtons = false;
	public bool bToAVG = false;
	public bool bToAVG1 = false;
	public bool _bCheckPvpTimer = false;
	public bool _bLoadGame = false;
	public bool IsFirstLoadGuildData = true;
	public bool PelvoNoButtonPressed = false;

	/// <summary>
	/// Enemies defeated in this battle.
	/// </summary>
	public int KillCount = 0;

	/// <summary>
	/// Mission targets defeated in this round.
	/// </summary>
	public int KillTarget = 0;

	private TELRIRELMainController m_pMainController;
	private Flow _flow = Flow.Ready;
	private int _iStartedRound = -1;
	private int _iRoundEnemyCount = 0;
	private int _iTimeLimit = -1;
	private bool _bTimerLocked = false;
	private bool _bTimeUp = false;
	private bool _bQuitting = false;
	private bool _bCanQuit = false;
	private bool _bAVG1Shown = false;
	private bool _bAVG2Shown = false;
	private int _iLostActors = 0;

	public Flow flow
	{
		get { return _flow; }
	}

	/// <summary>
	/// Seconds left on the round clock.
	/// </summary>
	public int Timer
	{
		get { return m_pHUDLevelInfo != null ? m_pHUDLevelInfo.GetCurrentTime() : 0; }
		set
		{
			_iTimeLimit = value;
			_bTimeUp = false;
			if (m_pHUDLevelInfo != null)
			{
				m_pHUDLevelInfo.SetTime(value);
			}
		}
	}

	public int GetCurrentTime
	{
		get { return Timer; }
	}

	public int MissionTargetID
	{
		get
		{
			RoundInfo info = _RoundInfo();
			if (info == null)
				return 0;
			return (_MissionKind(info) == 2 || _MissionKind(info) == 3) ? info.m_MissionParams[1] : 0;
		}
	}

	#region HUDController Action
	void IHUDControllerActor.OnHCButton1()
	{
		if (!_CanAct())
			return;
		PelvoNoButtonPressed = true;
		m_pMainController.MainPC.GetComponent<CharController>().DoAttack();
	}
	void IHUDControllerActor.OnHCButton2()
	{
		if (!_CanAct())
			return;
		PelvoNoButtonPressed = true;
		m_pMainController.MainPC.GetComponent<CharController>().DoDodge();
	}
	void IHUDControllerActor.OnHCButton3()
	{
		if (!_CanAct())
			return;
		PelvoNoButtonPressed = true;
		m_pMainController.OnSkill();
	}
	void IHUDControllerActor.OnHCButton4()
	{
		if (!_CanAct())
			return;
		m_pMainController.OnCallFriend();
	}
	void IHUDControllerActor.OnHCButton5()
	{
		_ChangePlayer(1);
	}
	void IHUDControllerActor.OnHCButton6()
	{
		_ChangePlayer(2);
	}
	void IHUDControllerActor.OnHCButton7()
	{
		if (!_CanAct())
			return;
		PelvoNoButtonPressed = true;
		m_pMainController.OnFeverSkill();
	}

	bool _CanAct()
	{
		return !bLockButtons && _flow == Flow.Playing && m_pMainController.IsMainPCAlive;
	}

	void _ChangePlayer(int steps)
	{
		if (!_CanAct() || !m_pMainController.CanChangePlayer())
			return;

		CharController pc = m_pMainController.MainPC.GetComponent<CharController>();
		if (pc.DoOutStage())
		{
			m_pMainController.ChangePlayer(false, steps);
		}
	}
	#endregion

	void Awake()
	{
		Instance = this;
		m_pMainController = GetComponent<TELRIRELMainController>();

		GameObject hudLevelInfo = GameObject.Find("HUD_LevelInfo");
		if (hudLevelInfo)
		{
			m_pHUDLevelInfo = hudLevelInfo.GetComponent<HUDLevelInfo>();
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		onTimeUp = null;
		onPlayerDead = null;
	}

	void OnEnable()
	{
		// Only the main controller's fighting state (2) hands over to this one.
		if (m_pMainController.GameState != (int)TELRIRELMainController.eGameState.eGameState_Playing)
		{
			enabled = false;
			return;
		}

		SetHUDControllerActorToThis();

		if (_iStartedRound != m_pMainController.Round || _flow == Flow.Ready)
		{
			Restart();
		}
		else if (_flow == Flow.Playing)
		{
			LockRoundTimer(false);
		}
	}

	void OnDisable()
	{
		if (m_pHUDLevelInfo != null)
		{
			m_pHUDLevelInfo.TimeCountDown(false);
		}
	}

	public void SetHUDControllerActorToThis()
	{
		if (m_pMainController.GamePadButton != null)
		{
			m_pMainController.GamePadButton._HUDControllerActor = this;
		}
	}

	/// <summary>
	/// Starts the main controller's current round: spawns its enemies (PvE), sets the mission and
	/// the clock and begins play. A loaded game keeps the saved progress and time once.
	/// </summary>
	public void Restart()
	{
		_iStartedRound = m_pMainController.Round;
		_bTimeUp = false;
		_bQuitting = false;
		_bCanQuit = false;
		_bAVG1Shown = false;
		_bAVG2Shown = false;
		m_pMainController.MissionFailed = false;

		Enemies.RemoveAll(x => x == null || _IsDead(x));
		TargetEnemyList.RemoveAll(x => x == null || _IsDead(x));

		RoundInfo info = _RoundInfo();
		int limit = info != null && info.m_LimitedTime > 0 ? info.m_LimitedTime : -1;

		if (_bLoadGame)
		{
			_bLoadGame = false;
			KillTarget = m_pMainController._iLoadedTarget > 0 ? m_pMainController._iLoadedTarget : KillTarget;
			if (m_pMainController._iLoadedLimitTime >= 0 && limit >= 0)
			{
				limit = m_pMainController._iLoadedLimitTime;
			}
		}
		else
		{
			KillTarget = 0;
		}

		if (Pvp.active || TELRIRELMainController.pvp)
		{
			Enemies.Clear();
			foreach (GameObject opponent in m_pMainController.pvpOpponents)
			{
				if (opponent != null)
					Enemies.Add(opponent);
			}
		}
		else if (info != null)
		{
			_SpawnRound(info);
		}

		Timer = limit;
		_UpdateMissionHUD();
		if (m_pHUDLevelInfo != null)
		{
			m_pHUDLevelInfo.Kill(KillCount);
		}

		_flow = Flow.Playing;
		if (!Pvp.active)
		{
			LockRoundTimer(false);
		}
		_CheckRoundMission();
	}

	void _SpawnRound(RoundInfo info)
	{
		if (!CommonData.Instance.EnemyTable.Data.ContainsKey(info.m_EnemyGroupID))
		{
			_iRoundEnemyCount = 0;
			return;
		}

		// Enemies already on the field (the tutorial spawns its forced ones) are kept and counted.
		HashSet<int> alive = new HashSet<int>();
		foreach (string tag in new string[] { "enemy", "sobj" })
		{
			foreach (GameObject obj in GameObject.FindGameObjectsWithTag(tag))
			{
				CharacterAttribute attr = obj.GetComponent<CharacterAttribute>();
				if (attr == null || !obj.activeSelf || _IsDead(obj))
					continue;
				alive.Add(attr._iMonserID);
				if (!Enemies.Contains(obj))
					Enemies.Add(obj);
			}
		}

		Queue<int> drops = m_pMainController.dropQueue;
		int kind = _MissionKind(info);
		int targetID = info.m_MissionParams[1];
		foreach (EnemyInfo enemy in CommonData.Instance.EnemyTable.Data[info.m_EnemyGroupID])
		{
			if (enemy.m_ForceAppearing == 2 && alive.Contains(enemy.m_MonsterID))
				continue;

			bool mainTarget = (kind == 2 || kind == 3) && (enemy.m_MonsterID == targetID || (targetID == -1 && enemy.m_SceneObjType == 0));
			m_pMainController.CreateEnemy(enemy, mainTarget, m_pMainController._fMonAttrRate, enemy.m_Num,
				drops.Count > 0 ? drops.Dequeue() : -1, null, Enemies);
		}
		_iRoundEnemyCount = Enemies.Count;
	}

	void LateUpdate()
	{
		PelvoNoButtonPressed = false;
	}

	void Update()
	{
		if (_flow != Flow.Playing || IsPeaceMode || _bTimerLocked)
			return;

		if (_iTimeLimit >= 0 && !_bTimeUp && Timer <= 0)
		{
			_bTimeUp = true;
			_OnTimeUp();
		}
	}

	void _OnTimeUp()
	{
		if (onTimeUp != null)
		{
			onTimeUp();
			return;
		}

		LockRoundTimer(true);
		if (!Pvp.active)
		{
			m_pMainController.MissionFailed = true;
			ReadyQuitFighting();
			return;
		}

		m_pMainController.ShowTimesUp();
		if (Pvp.IsCrossPvp)
		{
			m_pMainController.CheckCrossPvpTimeUpResult();
			return;
		}

		if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime)
		{
			// The fighter with the smaller share of HP left loses the round; a tie goes to the
			// opponent.
			GameObject pc = m_pMainController.MainPC;
			GameObject op = m_pMainController.MainPVPOpponent;
			float pcRate = _HPRate(pc);
			float opRate = _HPRate(op);
			if (pcRate > opRate && op != null)
				op.SendMessage("OnKillOneself", SendMessageOptions.DontRequireReceiver);
			else if (pc != null)
				pc.SendMessage("OnKillOneself", SendMessageOptions.DontRequireReceiver);
			return;
		}

		// Team modes: the side with more fighters standing wins.
		m_pMainController._PvpScore[0] = 3 - _AliveCount(_Players());
		m_pMainController._PvpScore[1] = 3 - _AliveCount(m_pMainController.pvpOpponents);
		m_pMainController.CheckPvpResult();
	}

	/// <summary>
	/// Stops (true) or resumes (false) the round clock.
	/// </summary>
	public void LockRoundTimer(bool bLock)
	{
		_bTimerLocked = bLock;
		if (m_pHUDLevelInfo != null)
		{
			m_pHUDLevelInfo.TimeCountDown(!bLock && _iTimeLimit >= 0);
		}
	}

	public void HideTimer(bool hide)
	{
		if (m_pHUDLevelInfo != null)
		{
			m_pHUDLevelInfo.HideTimer(hide);
		}
	}

	/// <summary>
	/// Sets the clock back to the round's limit for the next PvP round; it starts when the round
	/// does (LockRoundTimer(false)).
	/// </summary>
	public void ResetPvpTime()
	{
		LockRoundTimer(true);
		RoundInfo info = _RoundInfo();
		Timer = info != null && info.m_LimitedTime > 0 ? info.m_LimitedTime : -1;
		_bCheckPvpTimer = true;
		_flow = Flow.Playing;
	}

	/// <summary>
	/// Brings the main character back for a new PvP round.
	/// </summary>
	public void Revive(bool isDead)
	{
		GameObject pc = m_pMainController.MainPC;
		if (isDead && pc != null)
		{
			pc.SetActive(true);
			pc.GetComponent<CharController>().DoRevive();
		}
		_flow = Flow.Playing;
	}

	#region Messages from the characters
	public void EnemyDead(int monsterID)
	{
		if (_flow != Flow.Playing)
			return;

		++KillCount;
		if (m_pHUDLevelInfo != null)
		{
			m_pHUDLevelInfo.Kill(KillCount);
		}

		if (Pvp.active || TELRIRELMainController.pvp)
		{
			_OnPvpOpponentDead();
			return;
		}

		RoundInfo info = _RoundInfo();
		if (info != null && _MissionKind(info) == 2 && (info.m_MissionParams[1] == monsterID || info.m_MissionParams[1] == -1))
		{
			++KillTarget;
		}
		_CheckRoundMission();
	}

	void SObjDead(GameObject sobj)
	{
		Enemies.Remove(sobj);
		_CheckRoundMission();
	}

	void MissionSObjDead(int monsterID)
	{
		RoundInfo info = _RoundInfo();
		if (_flow == Flow.Playing && info != null && _MissionKind(info) == 3)
		{
			++KillTarget;
			_CheckRoundMission();
		}
	}

	void PlayerDead()
	{
		if (_flow != Flow.Playing)
			return;

		if (Pvp.active || TELRIRELMainController.pvp)
		{
			if (onPlayerDead != null && onPlayerDead())
				return;
			_OnPvpPlayerDead();
			return;
		}

		// Another hero takes over while one is standing; otherwise the continue dialog opens.
		if (_AliveCount(_Players()) > 0)
		{
			CDaemon.DelayCall(1.0f, () =>
			{
				if (this && _flow == Flow.Playing && !m_pMainController.IsMainPCAlive)
					m_pMainController.ChangePlayer(false, 1);
			});
			return;
		}

		_flow = Flow.Lose;
		m_pMainController.MissionFailed = true;
		LockRoundTimer(true);
		CDaemon.DelayCall(2.0f, _ShowContinue);
	}

	void ActorDead(GameObject actor)
	{
		if (_flow != Flow.Playing || m_pMainController.ActorTargets == null || !m_pMainController.ActorTargets.Contains(actor))
			return;

		// A level that may lose only so many escorted actors fails past that number.
		++_iLostActors;
		if (m_pMainController._iActorsLostNum > 0 && _iLostActors >= m_pMainController._iActorsLostNum)
		{
			m_pMainController.MissionFailed = true;
			ReadyQuitFighting();
		}
	}

	void DropCard(GameObject enemy)
	{
		CharacterAttribute attr = enemy.GetComponent<CharacterAttribute>();
		if (attr == null)
			return;

		if (attr._DropCardIndex > -1)
		{
			m_pMainController.AddDropIndex(attr._DropCardIndex);
		}
		foreach (int index in attr._liRandomDropIndex)
		{
			m_pMainController.AddRandomDropIndex(index);
		}
	}

	void _MissionCompleted()
	{
		if (_flow == Flow.Playing)
		{
			_RoundCleared();
		}
	}

	/// <summary>
	/// Sent by the continue dialog once a revive is granted.
	/// </summary>
	void RunRevive()
	{
		m_pMainController.reviveCount++;
		m_pMainController.MissionFailed = false;
		foreach (GameObject pc in _Players())
		{
			if (pc != null && _IsDead(pc))
			{
				pc.SetActive(true);
				pc.GetComponent<CharController>().DoRevive();
			}
		}

		FightingContinue dialog = FindObjectOfType<FightingContinue>();
		if (dialog != null)
		{
			dialog.OnRevie();
		}

		_flow = Flow.Playing;
		LockRoundTimer(false);
	}
	#endregion

	void _ShowContinue()
	{
		if (!this || _flow != Flow.Lose || m_pMainController.BattleInstance == null)
		{
			ReadyQuitFighting();
			return;
		}

		GameObject obj = Instantiate(Resources.Load("UILocal/Prefabs/FightingContinue")) as GameObject;
		if (obj == null)
		{
			ReadyQuitFighting();
			return;
		}
		FightingContinue dialog = obj.GetComponent<FightingContinue>();
		dialog.fightState = this;
		dialog.controller = m_pMainController;
		dialog.CardsData = new List<Card>() { null, null, null };
	}

	void _OnPvpOpponentDead()
	{
		if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime)
		{
			m_pMainController._PvpScore[1]++;
			_EndPvpRound(m_pMainController.CanChangePVPOpponent());
			return;
		}

		if (_AliveCount(m_pMainController.pvpOpponents) > 0)
			return;

		if (Pvp.IsCrossPvp)
		{
			CrossPvpMissionCompleted();
			return;
		}
		m_pMainController._PvpScore[1] = 3;
		m_pMainController._PvpScore[0] = 3 - _AliveCount(_Players());
		_EndPvp();
	}

	void _OnPvpPlayerDead()
	{
		if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime)
		{
			m_pMainController._PvpScore[0]++;
			_EndPvpRound(m_pMainController.CanChangeRankBattlePlayer(true));
			return;
		}

		// The expedition's lead passes to the next hero standing (no one takes damage while the lead is dead).
		if (_AliveCount(_Players()) > 0)
		{
			if (Pvp.IsExpedition)
				m_pMainController.ChangeRankBattlePlayer(false);
			return;
		}

		if (Pvp.IsCrossPvp)
		{
			CrossPvpMissionFailed();
			return;
		}
		m_pMainController._PvpScore[0] = 3;
		m_pMainController._PvpScore[1] = 3 - _AliveCount(m_pMainController.pvpOpponents);
		_EndPvp();
	}

	/// <summary>
	/// KO of one fighter in a round-based match: the next round follows while the fallen side has a
	/// fighter after the fallen one, otherwise the match is decided.
	/// </summary>
	void _EndPvpRound(bool bNextRound)
	{
		LockRoundTimer(true);
		bLockButtons = true;
		m_pMainController.ShowKOAni();
		if (bNextRound)
		{
			CDaemon.DelayCall(2.0f, () =>
			{
				if (this)
					m_pMainController.PVPNextRound();
			});
		}
		else
		{
			_EndPvp();
		}
	}

	void _EndPvp()
	{
		LockRoundTimer(true);
		m_pMainController.CheckPvpResult();
	}

	public void CrossPvpMissionCompleted()
	{
		if (_bQuitting)
			return;
		m_pMainController.MissionClear = true;
		_flow = Flow.Win;
		LockRoundTimer(true);
		m_pMainController.ShowYouWin();
		CDaemon.DelayCall(3.0f, ReadyQuitFighting);
	}

	public void CrossPvpMissionFailed()
	{
		if (_bQuitting)
			return;
		m_pMainController.MissionFailed = true;
		_flow = Flow.Lose;
		LockRoundTimer(true);
		m_pMainController.ShowYouLose();
		CDaemon.DelayCall(3.0f, ReadyQuitFighting);
	}

	/// <summary>
	/// The match result is known (MissionClear / MissionFailed): shows it and leaves.
	/// </summary>
	public void PlayGameOver()
	{
		if (m_pMainController.MissionClear)
		{
			_flow = Flow.Win;
			m_pMainController.ShowYouWin();
		}
		else
		{
			_flow = Flow.Lose;
			m_pMainController.ShowYouLose();
		}
		LockRoundTimer(true);
		CDaemon.DelayCall(3.0f, ReadyQuitFighting);
	}

	/// <summary>
	/// Winds the battle down. A won battle (or any PvP one) goes back to the main controller's
	/// ChangeState, which leaves through QuitFighting once CanQuitGame; a lost PvE battle quits
	/// at once.
	/// </summary>
	public void ReadyQuitFighting()
	{
		if (!this || _bQuitting)
			return;
		_bQuitting = true;

		LockRoundTimer(true);
		bLockButtons = true;
		_flow = (m_pMainController.MissionFailed || (!m_pMainController.MissionClear && _flow != Flow.Win)) ? Flow.Lose : Flow.Win;

		if (_flow == Flow.Win && !Pvp.active)
		{
			PauseController.Instance.MissionClearStart(_QuitReady);
		}
		else
		{
			CDaemon.DelayCall(1.0f, _QuitReady);
		}
	}

	void _QuitReady()
	{
		if (!this)
			return;
		_bCanQuit = true;
		if (_flow == Flow.Lose && !Pvp.active)
		{
			m_pMainController.QuitFighting(false);
		}
		else
		{
			m_pMainController.ChangeState();
		}
	}

	public bool CanQuitGame()
	{
		return _bCanQuit;
	}

	void _CheckRoundMission()
	{
		if (_flow != Flow.Playing || Pvp.active || TELRIRELMainController.pvp)
			return;

		Enemies.RemoveAll(x => x == null || _IsDead(x));
		TargetEnemyList.RemoveAll(x => x == null || _IsDead(x));
		_UpdateMissionHUD();

		RoundInfo info = _RoundInfo();
		if (info == null)
			return;

		// Mid-round story scenes: the first when half the round's enemies are down, the second
		// when one is left.
		if (!_bAVG1Shown && _iRoundEnemyCount > 1 && Enemies.Count * 2 <= _iRoundEnemyCount)
		{
			_bAVG1Shown = true;
			bToAVG = true;
			if (m_pMainController.ChangeToTutorialState(1))
				return;
		}
		if (!_bAVG2Shown && _iRoundEnemyCount > 1 && Enemies.Count == 1)
		{
			_bAVG2Shown = true;
			bToAVG1 = true;
			if (m_pMainController.ChangeToTutorialState(2))
				return;
		}

		bool cleared = false;
		switch (_MissionKind(info))
		{
		case 0:
			cleared = Enemies.Count == 0;
			break;
		case 2:
		case 3:
			cleared = KillTarget >= _MissionTotal(info);
			break;
		}

		if (cleared)
		{
			_RoundCleared();
		}
	}

	/// <summary>
	/// Moves on to the next round ID; when the level has no more rounds this is the win.
	/// </summary>
	void _RoundCleared()
	{
		LockRoundTimer(true);
		int next = RoundInfo.MakeID(m_pMainController.BattleData.LevelID, m_pMainController.Round % RoundInfo.MAX_ID + 1);
		bool last = !CommonData.Instance.RoundTable.Data.ContainsKey(next);
		if (last)
		{
			m_pMainController.MissionClear = true;
			_flow = Flow.Win;
		}
		else
		{
			_flow = Flow.Ready;
		}

		m_pMainController.Round = next;
		CDaemon.DelayCall(1.0f, () =>
		{
			if (this)
				m_pMainController.ChangeState();
		});
	}

	void _UpdateMissionHUD()
	{
		RoundInfo info = _RoundInfo();
		if (m_pHUDLevelInfo == null || info == null)
			return;

		int kind = _MissionKind(info);
		if (kind == 2 || kind == 3)
			m_pHUDLevelInfo.Mission(Mathf.Min(KillTarget, _MissionTotal(info)), _MissionTotal(info));
		else if (kind == 0)
			m_pHUDLevelInfo.Mission(Mathf.Max(0, _iRoundEnemyCount - Enemies.Count), _iRoundEnemyCount);
		else
			m_pHUDLevelInfo.Mission(0, 1);
	}

	int _MissionTotal(RoundInfo info)
	{
		if (info.m_MissionParams[2] > 0)
			return info.m_MissionParams[2];
		return Mathf.Max(1, KillTarget + TargetEnemyList.Count);
	}

	static int _MissionKind(RoundInfo info)
	{
		int kind = info.m_MissionParams[0];
		return (kind >= 0 && kind <= 3) ? kind : 0;
	}

	RoundInfo _RoundInfo()
	{
		RoundInfo info = null;
		if (m_pMainController != null)
			CommonData.Instance.RoundTable.Data.TryGetValue(m_pMainController.Round, out info);
		return info;
	}

	GameObject[] _Players()
	{
		return new GameObject[] { m_pMainController.MainPC, m_pMainController.SndPC, m_pMainController.TrdPC };
	}

	static int _AliveCount(GameObject[] objs)
	{
		int count = 0;
		foreach (GameObject obj in objs)
		{
			if (obj != null && !_IsDead(obj))
				++count;
		}
		return count;
	}

	static bool _IsDead(GameObject obj)
	{
		HealthController health = obj.GetComponent<HealthController>();
		if (health != null)
			return health.isDead;
		CharacterAttribute attr = obj.GetComponent<CharacterAttribute>();
		return attr != null && attr.HP <= 0;
	}

	static float _HPRate(GameObject obj)
	{
		if (obj == null)
			return 0f;
		CharacterAttribute attr = obj.GetComponent<CharacterAttribute>();
		return (attr == null || attr.MaxHP <= 0) ? 0f : (float)attr.HP / attr.MaxHP;
	}
}
