using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TELRIRELMainController : MonoBehaviour 
{
	// Actually scene controller
	
	//For PVP
	/*[V1.1 Add] For MP Charge 20140410*/
	public static bool pvp = false;
	public static bool multiplayer = false;
	public static bool charge = false;

	public static TELRIRELMainController Instance
	{
		get;
		private set;
	}

	public static int assignedLevelID;

	private int _iState;
	private TELRIRELLoadingState _pLoadingState;
	private TELRIRELFightingState _pFightingState;
	private TELRIRELTutorialState _pTutorialState;
	private ABFHUDController _pHUDController;
	private TELRIRELTestMode _pTestMode;
	private Game.Instance _pBattleInstance;
	private GameObject _pScene;
	private PathFinder _pPathFinder;
	private Camera _pMainCamera;
	private Camera _pUIHUDCamera;
	private bool _bJoystickConnected;
	private bool _bMissionClear;
	private bool _bMissionFailed;
	private bool _IsGiveUpGame;
	private bool _bBossCamMove;
	public int reviveCount;
	public int _iActorsInRound;
	public int _iActorsOutRound;
	public int _iActorsLostNum;
	private bool _bLoadGameCompleted;
	public bool _bRandomMobPoped;
	public int _iLoadedTarget;

	public HUDPlayerState _pHUDPlayerState;
	public HUDAlterPlayerStates _pHUDAlterPlayerState;
	public HUDGamepadButton _pHUDGamePad;
	public HUDJoystickSizeCtrl _pHUDJoysticCtrl;
	public HUDCombo _pHUDCombo;
	public HUDPlayerRewards _pHUDPlayerRewards;
	public HUDBossState _pHUDBossState;
	public GameObject _pHUDScreen;
	public GameObject _pHUDBottom;
	public GameObject _pHUDLevelInfo;
	public GameObject _pHUDLevelOption;
	public GameObject _pHUDSkillText;
	public GameObject _pHUDReplay;
	public GameObject _pHUDSkillDemo;
	public GameObject _pHUDNetworkPing;
	private GameObject autoFightingLable;
	private GameObject autoFightingButton;
	private GameObject autoFightingLock;
	private UILabel timeScaleLabel;
	private UILabel autoLabel;
	private GameObject _pHUDDieMask;
	private GameObject _pHUDDarkMask;
	private ABAssetModel _AssetModel;
	private bool bUpdate;
	private bool IsNSupportCD;
	private bool IsDSupportCD;
	private bool IsSSupportCD;
	private bool IsHSupportCD;
	public bool bFightingFinish;
	private bool m_IsAttackMissionTargets;
	private int m_iDropMoney;
	private float _fChangePlayerCDTimer;
	private float _fFriendFightCDTimer;
	private float _fFriendFightOutTime;
	private float[] _fSkillCDMaxTimes;
	private float[] _fSkillTimes;
	private bool[] _fSkillSP;
	private float[] _fFeverSkillCDMaxTimes;
	private float[] _fFeverSkillTimes;
	private bool[] _fFeverSkillSP;
	private string[] _sSkillName;
	private string[] _sAlterSkillName;
	private Coroutine fightingResultUntilCall;
	private int invType;
	private int TimeScaleIdx;
	private pFunc GetHelpProbability;
	private GameObject _battleHelperPage;
	private BattleHelperPage _battleHelper;
	private GameObject _uiMsgBox;
	private bool IsRealTimePvpFail;
	private GameObject SkipClick;
	private bool showResult;
	private int EscortCarDamageValue;
	private List<Game.Card> EscortBuffCardList;
	private GameObject FightingFinish_SFX;
	private List<string> controlerList;

	/**
	 *	The range of the whole scene, managed by TELRIRELMainController. NOTICE that
	 *	parameters refer to (upper-left x, upper-left y, width, height).
	 */
	private Rect	_rBoundary = new Rect(-4,-4,8,8);
	/// <summary>
	/// This starting value is a round-table key, not a counter from 1; Round and dropQueue look it
	/// up in CommonData's RoundTable.
	/// </summary>
	private int		_iRound = 1001101;
	private int		_iPVPRound = 1;
	// Escort Car Support Begin
	private int[] 	specialValues = new int[1];
	// Escort Car Support End
	public float	_fEnemyAILockMainPCRate		= 0.8f;
	public float	_fEnemyAILockActorRate		= 10.0f;
	public float	_fMonAttrRate				= 1.0f;

	/**
	 *	Opponents in random battle.
	 */
	public GameObject[]	pvpOpponents	= new GameObject[3];

	/**
	 *	Opponents in random battle.
	 */
	public GameObject[]	pvpAlterOpponents	= new GameObject[3];
	public List<GameObject> movieTeam1 = new List<GameObject>();
	public List<GameObject> movieTeam2 = new List<GameObject>();	

	/**
	 *	The enemy pool for each round. Actually, it stores the references to
	 *	enemy objects (each has NPCAI attached).
	 */
	private Dictionary<int, List<GameObject>>	_pEnemyPools = new Dictionary<int, List<GameObject>>();
	/**
	 *	A pool to store temporary reference of an enemy pool for a round.
	 */
	private Dictionary<int, List<GameObject>>	_pRoundEnemyPool = new Dictionary<int, List<GameObject>>();

	/**
	 * Supporter Skill Icons
	 */
	/**
	 *	List of available UI icons of skill1 in pvp.
	 */
	private Texture2D[,] _pSkill1Icons = new Texture2D[3,2];
	
	/**
	 *	List of available UI icons of skill2 in pvp.
	 */
	private Texture2D[,] _pSkill2Icons = new Texture2D[3,2];
	
	/**
	 *	List of available UI icons of skill1 in pvp.
	 */
	private Texture2D[,] _pAlterSkill1Icons = new Texture2D[3,2];
	
	/**
	 *	List of available UI icons of skill2 in pvp.
	 */
	private Texture2D[,] _pAlterSkill2Icons = new Texture2D[3,2];


	//For PVP
	/**
	 *	The 3 player characters.
	 */
	private GameObject[]	_Players = new GameObject[4];
	/// <summary>
	/// Four slots: three playable characters in 0 to 2 plus the friend helper in slot 3, matching
	/// _Players and BattleData.Characters[3].
	/// </summary>
	private CharacterAttribute[] _PlayerAttrs = new CharacterAttribute[4];

	/**
	 *	The 3 alternative player characters at same time in random battle.
	 */
	private GameObject[]	_AlterPlayers = new GameObject[3];
	/// <summary>
	/// Three slots, matching _AlterPlayers; indices above 2 would throw.
	/// </summary>
	private CharacterAttribute[] _AlterPlayerAttrs = new CharacterAttribute[3];

	/**
	 *	The index of player character who is recently selected.
	 */
	private int _iPlayerIndex = 0;
	private int _PvpOpponentIdx = 0;

	/**
	 *	PlayerData containing player's characters and data of battle.
	 */
	private BattleInputData _pBattleData = null;

	/**
	 *	Player's score in pvp.
	 */
	public int[] _PvpScore = new int[2];

	/**
	 *	The left time to save battle.
	 */
	public int _iLoadedLimitTime = -1;
	private string supportFuncName = string.Empty;
	private bool bCanSupport = true;
	Dictionary<string, bool> SupportChar = new Dictionary<string, bool>();

	/**
	 *	GM Command對應的屬性法寶
	 */
	public bool[] AttrCheats = new bool[18];

	/**
	 PVP
	 */
	public BattleInputData pvpBattleData { get; set; }

	//whether end avg
	public bool _bEndAVG = false;
	//avg try to stop
	public bool _bSkippedAVG = false;
	
	/**
	 *	List of loaded assets at start of a round.
	 */
	private List<string> _liLoadedAssets = new List<string>();
	
	/**
	 *	List of Model which having any attach point(hitwood and eff_hit etc).
	 */
	private List<string> _liHitWoodAssets = new List<string>();
	
	/**
	 *	List of removed scene objects (through-out game).
	 */
	private List<string> _liRemovedSObj = new List<string>();
	
	private Queue<int>           _dropQueue;

	/**
	 *	List of index of available drops in a round.
	 */
	private List<int> _liDropIndex = new List<int>();
	
	/**
	 *	List of index of available random drop in a round.
	 */
	private List<int> _liRandomDrop = new List<int>();
	
	/**
	 *	List of index of chest that are dropped.
	 */
	private List<int> _liChestDrop = new List<int>();
	
	/**
	 *	Info of boss to be created in next round.
	 */
	private List<LoadBossInfo> _liLoadedBoss = new List<LoadBossInfo>();
	
	/**
	 *	Position of sobj to be created in next round.
	 */
	private List<Vector2> _liLoadedSobj = new List<Vector2>();
	
	/**
	 *	To record which FriendFight Card will be load.
	 */
	public int _liLoadedFriendFight = -1;
	public float _liLoadedFriendCDTime = -1.0f;

	/**
	 *	Fight count for friend fight.
	 */
	private int _iFriendFight = -1;
	public int TotalHitValue = 0;

	private List<GameObject> m_pMissionTargets = new List<GameObject>();
	private List<GameObject> m_pActorTargets = new List<GameObject>();
	/// <summary>
	/// Defaults to the last opponent slot out of three (index 2).
	/// </summary>
	public int remoteOpponetIdx = 2;
	/// <summary>
	/// Cooldown limits in seconds: 4 between character switches and 20 between friend-helper calls.
	/// </summary>
	private float _fChangePlayerCDMaxTime = 4.0f;
	private float _fFriendFightCDMaxTime = 20.0f;
	private Dictionary<Game.EnemyInfo, int> _allEnemiesInfo = new Dictionary<Game.EnemyInfo, int>();
	private Dictionary<Game.LevelInfo.CommonEnemy, int> _allZakoInfo = new Dictionary<Game.LevelInfo.CommonEnemy, int>();
	/// <summary>
	/// -1 means the count has not been computed yet.
	/// </summary>
	private int _iAllTypeEnemiesCount = -1;
	private float _VisibleRadius = 0.5f;
	private int BattleStars = 3;
	
	/// <summary>
	/// The combo count is kept through the anti-cheat store rather than a plain field, so every
	/// read and write must go through this property.
	/// </summary>
	private int maxCombo
	{
		get
		{
			return GetAntiCheatValue(TELRIRELMainController.Kind.FightingComboCount);
		}
		set
		{
			SetAntiCheatValue(TELRIRELMainController.Kind.FightingComboCount, value);
		}
	}

	/**
	 *	iterate all playable pc in both shell and gun mode.
	 */
	public void ProcessPlayer(System.Action<GameObject> process)
	{
		for (int i = 0; i < 3; ++i)
		{
			if (_Players[i] == null)
				continue;
			process(_Players[i]);
		}
	}
	//CheckNetWork
	//注意CheckPvpRealTimeNetWorkTime的初值
	private float CheckNetWorkEnableTime = 0.0f;
	private float CheckPvpRealTimeNetWorkTime = 0.0f;
	private bool IsShowCheckPvpRealTimeNetWorkFailMsg = false;
	/// <summary>
	/// Any real-time PvP failure message is ignored here; every failure path leads to the same
	/// pause-and-offer-to-leave dialog.
	/// </summary>
	private void ShowCheckPvpRealTimeNetWorkFail(WebMsg msg)
	{
			ShowNotOpenNetWork();
	}
	/// <summary>
	/// Freezes the fight while the leave dialog is up: the opponent AI is paused, the round timer
	/// is locked, the joystick is locked and auto fighting is switched off, so nothing moves or
	/// times out behind the message box.
	/// </summary>
	private void ShowNotOpenNetWork()
	{
		MainPVPOpponent.GetComponent<NPCAI>().SetPause(true);
		IsShowCheckPvpRealTimeNetWorkFailMsg = true;
		// The message box stays until the player confirms, and the only action it offers is
		// leaving the game.
		UIMessageBox.Show(GameObject.Find("HUD_Msg").GetComponent<UIPanel>(), MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5120109), MainUIGeneral.FormatString(5000014),
		delegate(){
			PvpRealTimeLeaveGame();
		});
		// The opponent was already paused above, so this condition only repeats that pause for the
		// listed connection modes.
		if (!Pvp.IsUsingWifi || (Pvp.IsUsingWifi && !Pvp.IsRealTime || Pvp.IsCrossPvp))
		{
			MainPVPOpponent.GetComponent<NPCAI>().SetPause(true);
		}
		_pFightingState.LockRoundTimer(true);
		GameObject jk = GameObject.FindGameObjectWithTag("joystick");
		if(jk)
		{
			jk.GetComponent<JoystickUI>().mLocked = true;
		}
		SetAutoFighting(0);
	}
	/// <summary>
	/// The game is unpaused before quitting, and the give-up flag is set first so the quit is
	/// handled as a give-up rather than a normal result.
	/// </summary>
	private void PvpRealTimeLeaveGame()
	{
		PauseController.Instance.PauseGame(false);
		_IsGiveUpGame = true;
		QuitFighting(false);
	}
	public void SetGiveUpState(bool b)
	{
		_IsGiveUpGame = b;
	}
	/// <summary>
	/// The attribute cache is refreshed together with the object; player must not be null, because
	/// the GetComponent call on it would throw.
	/// </summary>
	public void SetPlayer(int index, GameObject player)
	{
		_Players[index] = player;
		SetPlayerAttr(index, player);
	}
	public void SetPlayerAttr(int index, GameObject player)
	{
		_PlayerAttrs[index] = player.GetComponent<CharacterAttribute>();
	}
	/// <summary>
	/// Keeps _AlterPlayers and _AlterPlayerAttrs in step, the same way SetPlayer does.
	/// </summary>
	public void SetAlterPlayer(int index, GameObject player)
	{
		_AlterPlayers[index] = player;
		SetAlterPlayerAttr(index, player);
	}
	public void SetAlterPlayerAttr(int index, GameObject player)
	{
		_AlterPlayerAttrs[index] = player.GetComponent<CharacterAttribute>();
	}

	public GameObject GetAlterPlayer(int index)
	{
		return _AlterPlayers[index];
	}
	public CharacterAttribute GetAlterPlayerAttr(int index)
	{
		return _AlterPlayerAttrs[index];
	}
	/**
	 *	The queue contains the index into _pBattleData.MobDrapList for available
	 *	drops. It will be refilled every round.
	 */
	public Queue<int> dropQueue {
		get {
			// The queue is built lazily on first access and then kept; it only refreshes once
			// _dropQueue is set back to null.
			if (_dropQueue == null)
			{
				Game.RoundInfo round_info = null;
				// If the current round has no entry in the round table, or there is no battle
				// instance, a new empty queue is returned and nothing is cached, so the next
				// access tries again.
				if (!CommonData.Instance.RoundTable.Data.TryGetValue(Round, out round_info) || BattleInstance == null)
					return new Queue<int>();
				
				_dropQueue = new Queue<int>();
				for (int i = 0; i < BattleInstance.MobDropList.Count; i++)
				{
					// Each entry is an index into BattleInstance.MobDropList, not a drop ID; only
					// drops tagged with the current round are queued, in list order.
					if(BattleInstance.MobDropList[i].m_RoundID == Round)
					{
						_dropQueue.Enqueue(i);
					}
				}
			}
			
			return _dropQueue;
		}
	}

	public	int PlayerIndex {
		get {
			return _iPlayerIndex;
		}
	}

	public	int PvpOpponentIndex {
		get {
			return _PvpOpponentIdx;
		}
	}

	public GameObject MainPC
	{
		get
		{
			return _Players[ _iPlayerIndex ];
		}
	}

	public bool IsMainPCAlive
	{
        get
        {
		CharacterAttribute attr = MainPCAttr;
			// A missing attribute component counts as dead rather than throwing.
			return attr ? (attr.HP > 0) : false;
        }
	}

	/// <summary>
	/// Slots 0 to 2 are used as a ring: the next character after the selected one, wrapping so that
	/// index 2 leads to 0. Slot 3 holds the friend and is never reached here.
	/// </summary>
	public GameObject SndPC
	{
		get
		{
			if(_iPlayerIndex+1 == 3)
				return _Players[0];
			return _Players[_iPlayerIndex+1];
		}
	}

	/// <summary>
	/// The previous character in the ring, wrapping so that index 0 leads to 2. Together with SndPC
	/// this covers the two characters that are not selected.
	/// </summary>
	public GameObject TrdPC
	{
		get
		{
			if(_iPlayerIndex-1 == -1)
				return _Players[2];
			return _Players[_iPlayerIndex-1];
		}
	}

	public CharacterAttribute MainPCAttr
	{
		get
		{
			return _PlayerAttrs[ _iPlayerIndex ];
		}
	}
	
	public CharacterAttribute SndPCAttr
	{
		get
		{
			if(_iPlayerIndex+1 == 3)
				return _PlayerAttrs[0];
			return _PlayerAttrs[_iPlayerIndex+1];
		}
	}
	
	public CharacterAttribute TrdPCAttr
	{
		get
		{
			if(_iPlayerIndex-1 == -1)
				return _PlayerAttrs[2];
			return _PlayerAttrs[_iPlayerIndex-1];
		}
	}

	public GameObject MainPVPOpponent
	{
		get
		{
			return pvpOpponents [_PvpOpponentIdx];
		}
	}
	
	public GameObject SndPVPOpponent
	{
		get
		{
			if (_PvpOpponentIdx + 1 == 3)
				return pvpOpponents [0];
			return pvpOpponents [_PvpOpponentIdx + 1];
		}
	}

	public GameObject TrdPVPOpponent
	{
		get
		{
			if (_PvpOpponentIdx - 1 == -1)
				return pvpOpponents [2];
			return pvpOpponents [_PvpOpponentIdx - 1];
		}
	}

	public HUDGamepadButton GamePadButton
	{
		get
		{
			return _pHUDGamePad;
		}
	}

	public	Game.Card	MainPCCard
	{
		get
		{
			// The card array follows the same ring as _Players, so these card properties and the
			// GameObject properties refer to the same character.
			return _pBattleData.Characters[ _iPlayerIndex ];
		}
	}

	public	Game.Card	SndPCCard
	{
		get
		{
			if(_iPlayerIndex+1 == 3)
				return _pBattleData.Characters[0];
			return _pBattleData.Characters[_iPlayerIndex+1];
		}
	}

	public	Game.Card	TrdPCCard
	{
		get
		{
			if(_iPlayerIndex-1 == -1)
				return _pBattleData.Characters[2];
			return _pBattleData.Characters[_iPlayerIndex-1];
		}
	}

	public Game.Card	FriendCard
	{
		get
		{
			return _pBattleData.Characters[3];
		}
	}

	public Game.Card MainPVPOpponentCard
	{
		get
		{
			// Relies on pvpBattleData having been set; outside PvP it may be null and this would
			// throw.
			return pvpBattleData.Characters[_PvpOpponentIdx];
		}
	}

	public Game.Card SndPVPOpponentCard
	{
		get
		{
			if(_PvpOpponentIdx + 1 == 3)
				return pvpBattleData.Characters[0];
			return pvpBattleData.Characters[_PvpOpponentIdx + 1];
		}
	}

	public Game.Card TrdPVPOpponentCard
	{
		get
		{
			if(_PvpOpponentIdx - 1 == -1)
				return pvpBattleData.Characters[2];
			return pvpBattleData.Characters[_PvpOpponentIdx - 1];
		}
	}
	
	public GameObject FriendPC
	{
		get
		{
			return _Players[3];
		}
	}
	
	/**
	 *	The object drawing player rewards on game over page. SHOULD BE INVOKED AFTER STARTING DRAWING.
	 */
	public HUDPlayerRewards HUDPlayerReward
	{
		get
		{
			return _pHUDPlayerRewards;
		}
	}
	
	/**
	 *	Check if controller menu is showing.
	 */
	public bool IsShowingControllerMenu
	{
		get;
		private set;
	}

	/**
	 *	The path finder controller.
	 */
	public PathFinder PathFinder
	{
		get
		{
			return _pPathFinder;
		}
		set
		{
			_pPathFinder = value;
		}
	}
	
	/**
	 *	Scene root object reference.
	 */
	public GameObject Scene
	{
		get
		{
			return _pScene;
		}
		set
		{
			_pScene = value;
		}
	}
	
	public	Rect	Boundary
	{
		get
		{
		return _rBoundary;
		}
	}
	
	public	BattleInputData	BattleData
	{
		get
		{
			return _pBattleData;
		}
	}
	
	public void SetLevelID(int level_id)
	{
		_pBattleData.LevelID = level_id;
	}

	public	Game.Instance	BattleInstance
	{
		get
		{
			return	_pBattleInstance;
		}
	}

	public	int	PVPRound
	{
		get
		{
			return	_iPVPRound;
		}
		set
		{
			_iPVPRound = value;
		}
	}

	public	int	Round
	{
		get
		{
			return	_iRound;
		}
		set
		{
			_iRound = value;
		}
	}

	/**
	 *	Check if player completed mission of current round.
	 */
	public bool MissionClear
	{
	
		get
		{
			return _bMissionClear;
		}
		set
		{
			_bMissionClear = value;
		}
	}

	public bool MissionFailed
	{
	
		get
		{
			return _bMissionFailed;
		}
		set
		{
			_bMissionFailed = value;
		}
	}

	public bool BossCamMove
	{
		get
		{
			return _bBossCamMove;
		}
		set
		{
			_bBossCamMove = value;
		}
	}

	public	int	SceneDayTime{
		get;
		set;
	}
	public int SceneCondition{
		get;
		set;
	}
	public int SceneLocation{
		get;
		set;
	}	
	
	/**
	 *	To record which model will have any attach point.(hitwood or eff_hit etc.)
	 */
	public	void RecordLoadHitWoodAsset(List<string> load_list)
	{
		_liHitWoodAssets = load_list;
	}
	
	/**
	 *	To record which assets are loaded.
	 */
	public	void	RecordLoadedAsset(string asset_name)
	{
		_liLoadedAssets.Add(asset_name);
	}

	public	void	RecordLoadedAsset(List<string> assets_list)
	{
		_liLoadedAssets.AddRange(assets_list);
	}
	
	/**
	 *	Check if current level is tutorial one.
	 */
	public bool IsTutorialMode
	{
	
		get
		{
			return CommonData.Instance.GameSettings.IsTrainingLevelID(_pBattleData.LevelID);
		}
		
	}
	
	/**
	 *	Check if current mode is Movie one.
	 */
	public bool IsMovieMode
	{
		get
		{
			// These checks compare hard-coded level IDs, so a level that should count as movie,
			// no-support or low-end must be added to the list.
			return _pBattleData.LevelID == 100001 || _pBattleData.LevelID == 100003;
		}
	}

	private bool IsNoSupportMode
	{
		get
		{
			return _pBattleData.LevelID == 100001 
				|| _pBattleData.LevelID == 100002;
		}
	}

	public bool IsLowEndLevel
	{
		get
		{
			return _pBattleData.LevelID == 100002 || _pBattleData.LevelID == 100101;
		}
	}

	public bool IsInfiniteSpRound
	{
		get
		{
			// The round must be present and non-null in the round table before its m_ID is looked
			// up; if it is missing the answer is false.
			if(CommonData.Instance.RoundTable.Data.ContainsKey(_iRound)
				&& CommonData.Instance.RoundTable.Data[_iRound] != null)
				return CommonData.Instance.GameSettings.GetInfiniteSPRound.Contains(CommonData.Instance.RoundTable.Data[_iRound].m_ID);
			return false;
		}
	}
	
	/**
	 *	Check if current round is one of rounds need saving.
	 */
	public bool IsLoadGame{
		get{
			// A saved fight is never resumed in multiplayer or PvP. A BattleState of 1 resumes on
			// its own; otherwise a per-account save key must exist and its stored level ID must
			// match the current level.
			if(CrossSceneDataModel.Instance.intTable.ContainsKey("BattleState") && !multiplayer && !Pvp.active)
			{
				if(CrossSceneDataModel.Instance.intTable["BattleState"] == 1)
				{
					return true;
				}
				else if(PlayerPrefs.HasKey(Game.GameApp.Instance.SelfData.AccountID + "FG_SaveGame") && PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID + "FG_LevelID", 0) == _pBattleData.LevelID)
				{
					return true;
				}
			}
			
			return false;
		}
	}

	public bool IsLoadGameCompleted
	{
		get
		{
			return _bLoadGameCompleted;
		}
	}

	public int GameState
	{
		get
		{
			return _iState;
		}
	}

	public Camera MainCamera
	{
		get
		{
			return _pMainCamera;
		}
	}
	
	public Camera UIHUDCamera
	{
		get
		{
			return _pUIHUDCamera;
		}
	}

	public ABAssetModel AssetModelObj
	{
		get
		{
			return _AssetModel;
		}
	}
	public int MissionTargetID
	{
		get
		{
			// Returns 0 when no fighting state exists yet, so 0 also means "no target".
			return _pFightingState != null ? _pFightingState.MissionTargetID : 0;
		}
	}
	public List<GameObject> MissionTargets
	{
		get
		{
			return m_pMissionTargets;
		}
	}
	public List<GameObject> ActorTargets
	{
		get
		{
			return m_pActorTargets;
		}
	}
	public bool IsAttackMissionTargets
	{
		get
		{
			return m_IsAttackMissionTargets;
		}
	}
	public int CurrentAVG
	{
		get
		{
			// The value is read from PlayerPrefs under a key prefixed with the account ID, so each
			// account on the device keeps its own value; it is 0 when nothing is stored.
			return PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID + "FG_AVG", 0);
		}
		set
		{
			// Only increases are stored, never in tutorial levels and never for account "0", so
			// the saved value can only move forward.
			if(CurrentAVG < value && !IsTutorialMode && Game.GameApp.Instance.SelfData.AccountID != "0")
				PlayerPrefs.SetInt(Game.GameApp.Instance.SelfData.AccountID + "FG_AVG", value);
		}
	}
	public bool edFullSP
	{
		get
		{
			return _pTestMode.edFullSP;
		}
	}

	public bool edWin
	{
		get
		{
			return _pTestMode.edWin;
		}
	}
	
}
