/*
 * A single shared CommonData instance owns the game's data tables read from text assets. It keeps
 * one copy per language of the localized tables and hands them out through properties that pick
 * the copy for the language stored in PlayerPrefs. Startup runs LoadDataFromResource to parse the
 * local UI, tip and loading-tip text at once, then LoadDataFromCache, which rebuilds fresh table
 * objects, queues them in m_LoadingTask and calls _StartLoadTable. Loaded text flows through
 * _OnLoadTableCompletely into the ParseTables coroutine, which parses the queue one table at a
 * time, links cards, levels, rounds and surpass materials in _MakeAssociation, then sets
 * CachedDataLoaded and raises OnLoadTableFinish. A separate coroutine parses the BSC JSON
 * container into BscData without holding up that flag, and the class also offers translation
 * helpers, GameSettings lookups, loading-screen texture picking and reward icons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System;

using Pair = System.Collections.Generic.KeyValuePair<int, int>;

using Game;

/**
 * @class Data
 * @brief 開始編寫Data基礎層，目的:標準化結構
 */
public class CommonData
{
	#region Static Variables

	/// <summary>
	/// Created eagerly when the class is first touched; with the constructor private, Instance is
	/// the only way other code reaches the tables.
	/// </summary>
	static private readonly CommonData _instance = new CommonData();
	static public CommonData Instance { get { return _instance; } }
	/// <summary>
	/// Reads the language from PlayerPrefs and falls back to TW when the key is absent. The getter
	/// does no clamping, so only values written through the setter are known to lie between 0 and
	/// Count-1.
	/// </summary>
	static public CommonData.Lang lang { get {return (CommonData.Lang)PlayerPrefs.GetInt("Language", (int)Lang.TW);}
																																			// The old language is captured before writing so the
																																			// setter can tell whether anything changed; setting
																																			// the current language again does nothing beyond
																																			// re-saving it.
																																			set {var oriLang = lang;
																																				// Out-of-range values are clamped before saving: for
																																				// example (Lang)5 is stored as 2, which is EN, and
																																				// -1 is stored as 0, which is TW.
																																				PlayerPrefs.SetInt("Language", Mathf.Clamp((int)value, 0, (int)Lang.Count-1)); PlayerPrefs.Save();
																																				// A real change only triggers reloading once
																																				// First_Time is non-zero; before that the new value
																																				// is just stored and picked up by the next load.
																																				if (lang != oriLang && PlayerPrefs.GetInt("First_Time", 0) != 0)
																																				{
																																					// The UI string table for the new language is only
																																					// queued by LoadDataFromCache for the language
																																					// active at that time, so it may still be unparsed
																																					// here.
																																					if (!Instance._stringTable[(int)lang].isDone)
																																					{
																																						// The queue is emptied so the next _StartLoadTable
																																						// parses only these three tables instead of
																																						// re-running the whole startup list. This relies on
																																						// m_LoadingTask having been created by an earlier
																																						// _AddTableLoadingTask call.
																																						Instance.m_LoadingTask.Clear();

																																						Instance._AddTableLoadingTask(Instance._stringTable[(int)lang]);
																																						Instance._AddTableLoadingTask(Instance._talkShowTable[(int)lang]);
																																						Instance._AddTableLoadingTask(Instance._playerTrainingDataTable[(int)lang]);

																																						// Replaces whatever handler was set before, so after
																																						// a language switch the finish callback reloads the
																																						// current scene rather than running the startup
																																						// continuation.
																																						Instance.OnLoadTableFinish = delegate {
																																							Application.LoadLevel(Application.loadedLevel);
																																						};
																																						Instance._StartLoadTable();
																																					}else{
																																						Application.LoadLevel(Application.loadedLevel);
																																					}

																																					// Both requests run after either branch with empty
																																					// callbacks, so their results are not handled here.
																																					Game.GameApp.Instance.MsgHandler.GetBulletins(delegate(WebMsg msg) {});
																																					Game.GameApp.Instance.MsgHandler.GetAvaliableActivities(delegate (WebMsg msg) {});
																																				}
																																			}}
	/// <summary>
	/// IDs of the loading textures shown last from the Resources list and the asset-bundle list;
	/// SetLoadingTexture removes them from the next draw so the same picture is not chosen twice in
	/// a row.
	/// </summary>
	static public int IgnoreLT = 0, IgnoreLT_AB = 0;
	/// <summary>
	/// Filled asynchronously by SetLoadingTexture and cleared by ReleaseLoadingTexture. Readers
	/// must wait for the action callback before using it.
	/// </summary>
	static public UnityEngine.Texture LoadingTexture = null;
	static public UnityEngine.Texture LoadingTexturePVP = null;
	/// <summary>
	/// Builds a full project path from the language folder, the path and the extension. For example
	/// path "UI/Logo" with lang CN gives "Assets/Resources_CN/UI/Logo.png". Lang.Count has no case,
	/// so an out-of-range stored value leaves the folder prefix off.
	/// </summary>
	static public Texture ResLanLoadTexture(string path, string fileAttr = "png"){
		StringBuilder b = new StringBuilder ();
		string findPath = string.Empty;

		switch (lang) {
		case Lang.TW:
			b.Append("Assets/Resources/");
			break;
		case Lang.CN:
			b.Append("Assets/Resources_CN/");
			break;
		case Lang.EN:
			b.Append("Assets/Resources_EN/");
			break;
		}

		b.Append (path).Append (".").Append (fileAttr);
		return (Texture)Resources.LoadAssetAtPath<UnityEngine.Object>(b.ToString ());
	}
	/// <summary>
	/// A bool flag stored in PlayerPrefs as 1 or 0. Only a stored 1 reads as true.
	/// </summary>
	static public bool RepeatAVG
	{
		get 
		{ 
			// The first read writes the default 0 into PlayerPrefs without calling Save, so the
			// key exists for the rest of the session.
			if (!PlayerPrefs.HasKey("RepeatAVG"))
			{
				PlayerPrefs.SetInt("RepeatAVG", 0);
			}
			
			return PlayerPrefs.GetInt("RepeatAVG", 0) == 1;
		}
		set { int intValue = (value == true) ? 1 : 0; PlayerPrefs.SetInt("RepeatAVG", intValue); }
	}

	#endregion

	#region Enums and Delegates

	/// <summary>
	/// Values double as indexes into the per-language table arrays, and Count sizes those arrays.
	/// Enum names are also used as file suffixes, so Tip_{0} becomes Tip_TW, Tip_CN or Tip_EN.
	/// </summary>
	public enum Lang
	{
		TW = 0,
		CN = 1,
		EN = 2,
		Count = 3,
	}

	/// <summary>
	/// Signature of the finish and error callbacks raised when a batch of queued tables has loaded.
	/// </summary>
	public delegate void LoadTableCallBack();

	#endregion

	#region Private Variables

	/// <summary>
	/// Private so the static _instance remains the only CommonData.
	/// </summary>
	CommonData()
	{
	}

	// var declared by normal
	bool _cachedDataLoaded = false;

	/// <summary>
	/// Ordered queue of tables to load and parse. It grows with every _AddTableLoadingTask call,
	/// and only the language setter clears it, so tables queued by LoadDataFromResource are parsed
	/// again in the next ParseTables pass.
	/// </summary>
	List<GUtTable> m_LoadingTask;
	/// <summary>
	/// Raised by ParseTables after associations are built and CachedDataLoaded is true. The
	/// language setter overwrites it to reload the scene.
	/// </summary>
	public LoadTableCallBack OnLoadTableFinish;
	/// <summary>
	/// Raised when the asset-bundle loader reports an error. ParseTables is not started in that
	/// case, so CachedDataLoaded stays false.
	/// </summary>
	public LoadTableCallBack OnLoadTableError;
	/// <summary>
	/// Created fresh by _StartLoadTable and dropped by ParseTables once every queued table has been
	/// read from it.
	/// </summary>
	ABAssetModel assetModelTabel;

	/// <summary>
	/// Filename mapping used by GetLocalizedFile. It is parsed at once in LoadDataFromResource
	/// rather than through the queue.
	/// </summary>
	LocalizationTable _tableLocalization = new LocalizationTable("Table/TableLocalization");

	/// <summary>
	/// Most of these field initialisers are replaced by new instances in ResetCacheTables before
	/// anything is loaded. _cardTable and _cardGroupTypeTable are not recreated there, so the same
	/// instances are queued again on each LoadDataFromCache.
	/// </summary>
	CPoseTable					_poseTable = new CPoseTable("Table/pose");
	CPoseTable					_sobjPosTable = new CPoseTable("Table/pose_obj");
	CShieldTable				_shieldTable = new CShieldTable("Table/ShieldDamage");

	CardTable						_cardTable = new CardTable("Table/CardData");
	CardTypeTable				_cardGroupTypeTable = new CardTypeTable("Table/CardType");
	CardAppearanceTable	_cardAppearanceTable = new CardAppearanceTable("Table/CardDetail");

	CardLevelDataTable	_cardLevelTable = new CardLevelDataTable("Table/CardLevelData");

	// var declared by language
	StringTable[]				_stringTable = new StringTable[(int)Lang.Count];
	/// <summary>
	/// Per-language arrays start with null slots. ResetCacheTables fills them, so the matching
	/// properties return null until it has run.
	/// </summary>
	OptionInfoTable[]		_optionInfoTable = new OptionInfoTable[(int)Lang.Count];
	StringTable[]				_tipTable = new StringTable[(int)Lang.Count];
	/// <summary>
	/// Not localized. GetRandomLeaveBattleTex reads it for the current language and every other
	/// one.
	/// </summary>
	StringTable					_leaveBattleTexTable = new StringTable("Table/LeaveBattleTex", false);
	StringTable[]				_localStringTable = new StringTable[(int)Lang.Count];
	StringTable[]				_loadingTipTable = new StringTable[(int)Lang.Count];

	PlayerLevelDataTable	_playerLevelDataTable = new PlayerLevelDataTable("Table/PlayerLevelData");

	// stage

	LevelGroupTable				_levelGroupTable = new LevelGroupTable("Table/LevelGroup");
	SoulOpenTable					_SoulOpenTable = new SoulOpenTable("Table/Soulopen");
	LevelTable						_levelTable = new LevelTable("Table/Level");
	ItemSellTable					_itemSellTable = new ItemSellTable("Table/ItemSell");
	MasteriesTable				_masteriesTable = new MasteriesTable("Table/Masteries");
	ItemSynthesisTable		_itemSynthesisTable = new ItemSynthesisTable("Table/ItemSynthesis");
	MaterialSyntheticTable _materialSyntheticTable = new MaterialSyntheticTable("Table/MaterialSynthetic");
	GemTable							_gemTable = new GemTable("Table/Gem");

	RoundTable						_roundTable = new RoundTable("Table/Round");
	DropDataTable					_dropDataTable = new DropDataTable("Table/Drop");
	StageShowTable				_stageshowTable = new StageShowTable("Table/StageShow");

	// avg
	AVGAngleTable					_avgAngleTable = new AVGAngleTable("Table/Angle");
	/// <summary>
	/// One AVG text table per language. All three are queued for parsing, and AVGTextTable returns
	/// the one for the current language.
	/// </summary>
	StringTable[]					_avgTextTable = new StringTable[(int)Lang.Count];

	// battle
	TrapTable							_trapTable = new TrapTable("Table/Trap");
	EnemyTable						_enemyTable = new EnemyTable("Table/Enemy");
	MonsterInfoTable			_monsterTable = new MonsterInfoTable("Table/MonsterTable");
	MonsterArtTable				_monsterArtTable = new MonsterArtTable("Table/MonsterArt");
	BattleItemTable				_battleItemTable = new BattleItemTable("Table/BattleItem");
	SceneSpecialTable			_sceneSpecialTable = new SceneSpecialTable("Table/SceneSpecial");

	// skill
	SkillLvTable					_skillLvTable = new SkillLvTable("Table/Skill");
	SkillIconTable				_skillIconTable = new SkillIconTable("Table/SkillIcon");
	SkillSPTable					_skillSPTable = new SkillSPTable("Table/SPAddPercent");

	CharacterSetTable			_characterSetTable = new CharacterSetTable("Table/CharacterSet");
	LevelSetTable					_levelSetTable = new LevelSetTable("Table/LevelSet");

	SkillPowerIndexTable	_skillPowerIndexTable = new SkillPowerIndexTable("Table/NEWSkillpower");
	SkillPowerTable				_skillPowerTable = new SkillPowerTable("Table/NewPowerID");

	// Activity
	ActivityTable					_activityTable = new ActivityTable("Table/Activity");

	AnnouncementTable			_announcementTable = new AnnouncementTable("Table/Announcement");

	//shop
	RankupDataTable					_rankupDataTable = new RankupDataTable("Table/Composite");
	WakeupDataTable					_wakeupDataTable = new WakeupDataTable("Table/WakeBase");
	EquipSurpassTable				_equipSurpassTable = new EquipSurpassTable("Table/EquipSurpass");
	ESurpassMaterialTable		_eSurpassMaterialTable = new ESurpassMaterialTable("Table/ESurpassMaterial");
	EquipSkillTable					_equipSkillTable = new EquipSkillTable("Table/EquipSkill");
	OnlineGiftTable					_onlineGiftTable = new OnlineGiftTable("Table/OnlineGift");
	OnlineGiftTreasureTable			_onlineGiftTreasureTable = new OnlineGiftTreasureTable("Table/OnlineGift_BOX");

	//	var declared by pvp
	GameSettings					_gameSettings = new GameSettings("Table/GameSetting");
	AITable							_aiTable = new AITable("Table/ai");
	NameFilterTable					_nameFilterTable = new NameFilterTable("Table/NameFilter");
	BigPvpRewardTable				_bigPvpRewardTable = new BigPvpRewardTable("Table/BigPVP_Reward");
	RouletteRankTable				_rouletteRankTable = new RouletteRankTable("Table/RouletteRank");

	// var declared by Battle_HeroUpSet
	HeroBasicTable					_heroBasicTable = new HeroBasicTable("Table/HeroBasicTable");
	SystemUnlockTable				_systemUnlockTable = new SystemUnlockTable("Table/SystemUnlock");
	BGBasicTable					_BGBasicTable = new BGBasicTable("Table/BGBasicTable");
	BGSkillTable					_BGSkillTable = new BGSkillTable("Table/BGSkill");
	BodyGuardTable					_bodyGuardTable = new BodyGuardTable("Table/BodyGuard");
	/// <summary>
	/// Filled per language in ResetCacheTables. The HeroTipTable property indexes it with the
	/// current language.
	/// </summary>
	HeroTipInfoTable[]				_heroTipTable = new HeroTipInfoTable[(int)Lang.Count];

	// var declared by talkshow
	TalkShow[]						_talkShowTable = new TalkShow[(int)Lang.Count];
	PlayerTrainingDataTable[]		_playerTrainingDataTable = new PlayerTrainingDataTable[(int)Lang.Count];
	TutorialTable[]					_tutorialTable = new TutorialTable[(int)Lang.Count];

	// var declared by shop
	ShopTalkTable					_shopTalkTable = new ShopTalkTable("Table/ShopTalk");
	ShopTalkTipInfoTable[]			_shopTalkTipTable = new ShopTalkTipInfoTable[(int)Lang.Count];
	ItemSourceTable					_itemSourceTable = new ItemSourceTable("Table/ItemSource");

	// Mlitary Sait Table
	MilitarySaintTable				_militarySaintTable = new MilitarySaintTable("Table/MilitarySaintLevel");

	// var declared by Battle_OpenLevel
	OpenlevelTable					_OpenLevel = new OpenlevelTable("Table/openLevel");

	// var declared by AI
	AIBehaviorTable					_aiBehaviorTable = new AIBehaviorTable("Table/ai_behavior");
	AIStateTable					_aiStateTable = new AIStateTable("Table/ai_state_change");

	// var declared by inbox
	SystemMailInfoTable[]			_systemMailTable = new SystemMailInfoTable[(int)Lang.Count];

	// var declared by scene
	SceneRenderTable				_sceneRenderTable = new SceneRenderTable("Table/Scene");

	// var declared for revolve card
	CardGoldPriceTable				_cardGoldPriceTable = new CardGoldPriceTable("Table/CardGoldPrice");

	// var declared for surpass card
	SurpassDataTable			_surpassDataTable = new SurpassDataTable("Table/CardSurpass");
	CollectionTIPDataTable[]		_collectionTipDataTable = new CollectionTIPDataTable[(int)Lang.Count];
	CollectionDataTable		_collectionDataTable = new CollectionDataTable("Table/Collection");
	KingTable.KingSettingTIPDataTable[]	_kingSettingTipDataTable = new KingTable.KingSettingTIPDataTable[(int)Lang.Count];
	KingTable.KingSettingDataTable _kingSettingDataTable = new KingTable.KingSettingDataTable("Table/KingSetting");
	
	// var declared for triple_satge
	BountyRuleDataTable				_bountyRuleTable = new BountyRuleDataTable("Table/BountyRule");
	CardGroupDataTable				_cardGroupDataTable = new CardGroupDataTable("Table/Cardgroup");
	NormalShopTable					_normalShopTable = new NormalShopTable("Table/NormalShop");
	
	// var declared for EQUIP_ENHANCE
	EquipEnhanceTable				_equipEnhanceTable = new EquipEnhanceTable("Table/EquipEnhance");
	StarsRewardTable				_starsRewardTable = new StarsRewardTable("Table/Starsreward");
	ExtraMaterialTable				_extraMaterialTable = new ExtraMaterialTable("Table/Extra_Material");
	ItemShopTable					_itemShopTable = new ItemShopTable("Table/Item");
	MoreNumTable					_moreNumTable = new MoreNumTable("Table/MoreNum");
	
	// var declared for free
	FreeShopTable					_freeShopTable = new FreeShopTable("Table/FreeShop");
	
	//for map
	MapInfoTable					_mapInfoTable = new MapInfoTable("Table/Map");
	MapBoxInfoTable					_mapBoxInfoTable = new MapBoxInfoTable("Table/Map_Box");
	
	//for OP Sound
	OpSoundTable					_opSoundTable = new OpSoundTable("Table/OP_sound");
	RankBattleShopTable				_rankBattleShopTable = new RankBattleShopTable("Table/PVPShop");

	//for Surpass Group
	SurpassGroupTable				_surpassGroupTable = new SurpassGroupTable("Table/SurpassGroup");
	//for Gift Pack Event
	Game.GiftPack.GiftPackTable _giftPackTable = null;
	/// <summary>
	/// Both gift-pack tables stay null until ResetCacheTables creates them, and only GiftPackTable
	/// is exposed.
	/// </summary>
	Game.GiftPack.GiftPackTable.GiftPackItemTable _giftPackItemTable = null;
	//for Vip Table
	public Vip VipTable { get; private set;}
	//for PVP Reward Table
	public PvpReward  PvpRewardTable { get; private set;}
	//for new user master quest
	Quest.QuestTip[]  questTip = new Quest.QuestTip[(int)Lang.Count];
	//for death battle buy
	DeathPvpBuyTable _deathPvpBuyTable = new DeathPvpBuyTable("Table/DeathPvpBuy");
	//for Star Skill Table
	StarSkillTable _starSkillTable = new StarSkillTable("Table/StarSkill");
	//for Legend Card Drop Table
	LegendDropTable _legendDropTable = new LegendDropTable("Table/LegendDrop");
	
	//for Gleg
	public Gleg  GlegTable { get; private set;}
	//for Quest
	public Quest  QuestTable { get; private set;}
	//for giftbag
	public GiftPackageEvent  GiftPackageEvent { get; private set;}
	//for Invite
	public Invite InviteTable{get; private set;}
	/// <summary>
	/// Localized tip tables for the invite table, filled in ResetCacheTables with a fallback to the
	/// unsuffixed file.
	/// </summary>
	Invite.InviteTip[] inviteTip = new Invite.InviteTip[(int)Lang.Count];

	//for FriendSkill
	FriendSkillTable _friendSkillTable = new FriendSkillTable("Table/FriendSkill");
	FriendSkillTipTable[]			_friendSkillTipTable = new FriendSkillTipTable[(int)Lang.Count];
	//for Guid用Data Model
	private BscDataParser _bscData = new BscDataParser();
	//for  guild
	GuildTable.GuildDonateDataTable _guildDonateDataTable = new GuildTable.GuildDonateDataTable("Table/Guild_donate");
	GuildBannerTable _guildBannerTable = new GuildBannerTable("Table/GuildBanner");
	GuildTable.GuildDamageRankTable _guildDamageRankTable = new GuildTable.GuildDamageRankTable("Table/Guild_Dmg_Rank");
	GuildTable.GuildInstanceRewardDataTable _guildInstanceRewardDataTable = new GuildTable.GuildInstanceRewardDataTable("Table/Guild_Instance_Reward");
	GuildTable.GuildInstanceLimitRewardTable _guildInstanceLimitRewardTable = new GuildTable.GuildInstanceLimitRewardTable("Table/Guild_Instance_Limite_Reward");
	//shop led
	WorshipPointTable _worshipPointTable = new WorshipPointTable("Table/WorshipPoint");
	PresentTable _presentTable = new PresentTable("Table/Present");
	RewardTable _rewardTable = new RewardTable("Table/Reward");
	//for FriendsInvite
	FriendInviteTable _friendInviteTable = new FriendInviteTable("Table/FriendInvite");
	#endregion

	#region Properties
	//	var declared by normal
	public CPoseTable						PoseTable/*									*/{get{return _poseTable;}}
	public CPoseTable						SObjPosTable/*							*/{get{return _sobjPosTable;}}
	public CShieldTable					ShieldTable/*							*/{get{return _shieldTable;}}

	public CardTable						CardInfoTable/*						*/{get{return _cardTable;}}
	public CardTypeTable				CardGroupTypeTable/*				*/{get{return _cardGroupTypeTable;}}
	public CardAppearanceTable	CardAppearanceTable/*				*/{get{return _cardAppearanceTable;}}

	public CardLevelDataTable		CardLevelTable/*					*/{get{return _cardLevelTable;}}

	//var declared by language
	public OptionInfoTable			OptionInfoTable/*						*/{get{return _optionInfoTable[(int)lang];}}

	public PlayerLevelDataTable	PlayerLevelDataTable/*			*/{get{return _playerLevelDataTable;}}

	public LevelGroupTable			LevelGroupTable/*						*/{get{return _levelGroupTable;}}
	public SoulOpenTable			SoulOpenTable/*							*/{get{return _SoulOpenTable;}}
	public LevelTable						LevelTable/*								*/{get{return _levelTable;}}
	public ItemSellTable				ItemSellTable/*							*/{get{return _itemSellTable;}}
	public MasteriesTable				MasteriesTable/*						*/{get{return _masteriesTable;}}
	public ItemSynthesisTable		ItemSynthesisTable/*				*/{get{return _itemSynthesisTable;}}
	public MaterialSyntheticTable MaterialSyntheticTable/*		*/{get{return _materialSyntheticTable;}}
	public GemTable							GemTable/*									*/{get{return _gemTable;}}

	public RoundTable						RoundTable/*								*/{get{return _roundTable;}}
	public DropDataTable				DropDataTable/*							*/{get{return _dropDataTable;}}
	public StageShowTable				StageShowTable/*						*/{get{return _stageshowTable;}}

	public AVGAngleTable				AVGAngleTable/*							*/{get{return _avgAngleTable;}}
	/// <summary>
	/// Like the other per-language accessors, this reads the language from PlayerPrefs on each
	/// call, so the result follows a language switch without rebuilding anything.
	/// </summary>
	public StringTable					AVGTextTable/*							*/{get{return _avgTextTable[(int)lang];}}

	public TrapTable						TrapTable/*									*/{get{return _trapTable;}}
	public EnemyTable						EnemyTable/*								*/{get{return _enemyTable;}}
	public MonsterInfoTable			MonsterTable/*							*/{get{return _monsterTable;}}
	public MonsterArtTable			MonsterArtTable/*						*/{get{return _monsterArtTable;}}
	public BattleItemTable			BattleItemTable/*						*/{get{return _battleItemTable;}}
	public SceneSpecialTable		SceneSpecialTable/*					*/{get{return _sceneSpecialTable;}}

	public SkillLvTable					SkillLvTable/*							*/{get{return _skillLvTable;}}
	public SkillIconTable				SkillIconTable/*						*/{get{return _skillIconTable;}}
	public SkillSPTable					SkillSPTable/*							*/{get{return _skillSPTable;}}
	public CharacterSetTable		CharacterSetTable/*					*/{get{return _characterSetTable;}}
	public LevelSetTable				LevelSetTable/*							*/{get{return _levelSetTable;}}
	public SkillPowerIndexTable SkillPowerIndexTable/*	*/{get{return _skillPowerIndexTable;}}
	public SkillPowerTable			SkillPowerTable/*						*/{get{return _skillPowerTable;}}

	public ActivityTable				ActivityTable/*							*/{get{return _activityTable;}}

	public AnnouncementTable		AnnouncementTable/*					*/{get{return _announcementTable;}}
	public RankupDataTable			RankupDataTable/*						*/{get{return _rankupDataTable;}}
	public WakeupDataTable			WakeupDataTable/*						*/{get{return _wakeupDataTable;}}
	public EquipSurpassTable		EquipSurpassTable/*					*/{get{return _equipSurpassTable;}}
	public ESurpassMaterialTable ESurpassMaterialTable/*		*/{get{return _eSurpassMaterialTable;}}
	public EquipSkillTable			EquipSkillTable/*						*/{get{return _equipSkillTable;}}
	public OnlineGiftTable OnlineGiftTable/*							*/{get{return _onlineGiftTable;}}
	public OnlineGiftTreasureTable OnlineGiftTreasure/*					*/{get{return _onlineGiftTreasureTable;}}

	//	var declared by pvp
	public GameSettings					GameSettings/*							*/{get{return _gameSettings;}}
	public AITable							AITable/*										*/{get{return _aiTable;}}
	public NameFilterTable			NameFilterTable/*						*/{get{return _nameFilterTable;}}
	public BigPvpRewardTable		BigPvpRewardTable/*					*/{get{return _bigPvpRewardTable;}}
	public RouletteRankTable		RouletteRankTable/*					*/{get{return _rouletteRankTable;}}
	
	// var declared by Battle_HeroUpSet
	public HeroBasicTable				HeroBasicTable/*						*/{get{return _heroBasicTable;}}
	public SystemUnlockTable		SystemUnlockTable/*					*/{get{return _systemUnlockTable;}}
	public BGBasicTable					BGBasicTable/*							*/{get{return _BGBasicTable;}}
	public BGSkillTable					BGSkillTable/*							*/{get{return _BGSkillTable;}}
	public BodyGuardTable				BodyGuardTable/*						*/{get{return _bodyGuardTable;}}
	/// <summary>
	/// Returns null until ResetCacheTables has filled the array.
	/// </summary>
	public HeroTipInfoTable			HeroTipTable/*							*/{get{return _heroTipTable[(int)lang];}}
	
	// var declared by talkshow
	public TalkShow						TalkShowTable/*							*/{get{return _talkShowTable[(int)lang];}}
	public PlayerTrainingDataTable	PlayertrainingDataTable/*				*/{get{return _playerTrainingDataTable[(int)lang];}}
	public TutorialTable				TutorialTable/*							*/{get{return _tutorialTable[(int)lang];}}

	// var declared by shop
	public ShopTalkTable				ShopTalkTable/*							*/{get{return _shopTalkTable;}}
	public ItemSourceTable				ItemSourceTable/*						*/{get{return _itemSourceTable;}}
  

	public ShopTalkTipInfoTable		ShopTalkTipTable/*						*/{get{return _shopTalkTipTable[(int)lang];}}
	
	// var declared by Battle_OpenLevel
	public OpenlevelTable				OpenlevelTable/*						*/{get{return _OpenLevel;}}
	
	// var declared by AI
	public AIBehaviorTable			AIBehaviorTable/*						*/{get{return _aiBehaviorTable;}}
	public AIStateTable					AIStateTable/*							*/{get{return _aiStateTable;}}
	
	// var declared by inbox
	public SystemMailInfoTable		SystemMailTable/*						*/{get{return _systemMailTable[(int) lang];}}
	
	// var declared by scene
	public SceneRenderTable			ScenerenderTable/*						*/{get{return _sceneRenderTable;}}

	// var declared for revolve card
	public CardGoldPriceTable		CardGoldPriceTable/*					*/{get{return _cardGoldPriceTable;}}

	// var declared for surpass card
	public SurpassDataTable			SurpassDataTable/*						*/{get{return _surpassDataTable;}}
	public CollectionTIPDataTable	CollectionTIPDataTable/*				*/{get{return _collectionTipDataTable[(int)lang];}}
	public CollectionDataTable		CollectionDataTable/*					*/{get{return _collectionDataTable;}}
	public KingTable.KingSettingTIPDataTable KingSettingTIPDataTable/*			*/{get{return _kingSettingTipDataTable[(int)lang];}}
	public KingTable.KingSettingDataTable KingSettingDataTable/*				*/{get{return _kingSettingDataTable;}}
	
	// var declared for triple_stage
	public BountyRuleDataTable		BountyRuleDataTable/*					*/{get{return _bountyRuleTable;}}
	public CardGroupDataTable		CardGroupDataTable/*					*/{get{return _cardGroupDataTable;}}
	public NormalShopTable			NormalShopTable/*						*/{get{return _normalShopTable;}}
	
	// var declared for EQUIP_ENHANCE
	public EquipEnhanceTable		EquipEnhanceTable/*						*/{get{return _equipEnhanceTable;}}
	public StarsRewardTable			StarsRewadrTable/*						*/{get{return _starsRewardTable;}}
	public ExtraMaterialTable		ExtraMaterialTable/*					*/{get{return _extraMaterialTable;}}
	public ItemShopTable			ItemShopTable/*							*/{get{return _itemShopTable;}}
	public MoreNumTable				MoreNumTable/*							*/{get{return _moreNumTable;}}
	
	// var declared for free item
	public FreeShopTable			FreeShopTable/*							*/{get{return _freeShopTable;}}
	
	//for map
	public MapInfoTable				MapInfoTable/*							*/{get{return _mapInfoTable;}}
	public MapBoxInfoTable			MapBoxInfoTable/*							*/{get{return _mapBoxInfoTable;}}
	
	//for OP Sound
	public OpSoundTable				OpSoundTable/*							*/{get{return _opSoundTable;}}
	public RankBattleShopTable		RankBattleShopTable/*					*/{get{return _rankBattleShopTable;}}

	//for Surpass Group
	public SurpassGroupTable		SurpassGroupTable/*						*/{get{return _surpassGroupTable;}}
	//for Gift Pack Event
	public Game.GiftPack.GiftPackTable			GiftPackTable/*							*/{get{return _giftPackTable;}}
	//Military Saint Table
	public MilitarySaintTable		MilitarySaintTable/*					*/{get{return _militarySaintTable;}}
	//for Lesson
	Lesson.LessonTable _lessonTable = null;
	/// <summary>
	/// Created in ResetCacheTables and queued for parsing, though only LessonTable has a public
	/// accessor.
	/// </summary>
	Lesson.LessonTable.LessonRequirementsTable _lessonRequirementsTable = null;
	public Lesson.LessonTable		LessonTable/*							*/{get{return _lessonTable;}}
	//for Death vpp buy
	public DeathPvpBuyTable			DeathPvpBuyTable/*						*/{get{return _deathPvpBuyTable;}}
	//for Star Skill Table
	public StarSkillTable			StarSkillTable/*						*/{get{return _starSkillTable;}}
	//for Legend Card Drop Table
	public LegendDropTable			LegendDropTable/*						*/{get{return _legendDropTable;}}

	///for FriendSkill
	public FriendSkillTable			FriendSkillTable/*						*/{get{return _friendSkillTable;}}
	public FriendSkillTipTable 		FriendSkillTipTable/*					*/{get{return _friendSkillTipTable[(int)lang];}}
	///for Guid Data
	public BscDataParser 	BscData/*						*/{get{return _bscData;}}
	//for guild
	public GuildTable.GuildDonateDataTable  GuildDonateDataTable/*			*/ {get{ return _guildDonateDataTable;}}
	public GuildBannerTable GuildBannerTable/*								*/ {get{ return _guildBannerTable;}}
	public GuildTable.GuildDamageRankTable GuildDamageRankTable/*					*/{get{ return _guildDamageRankTable;}}
	public GuildTable.GuildInstanceRewardDataTable  GuildInstanceRewardDataTable/*	*/{get{ return _guildInstanceRewardDataTable;}}
	public GuildTable.GuildInstanceLimitRewardTable GuildInstanceLimitRewardTable/*	*/{get{ return _guildInstanceLimitRewardTable;}}
	//for worshipPoint
	public WorshipPointTable WorshipPointTable/*							*/{get{ return _worshipPointTable;}}
	//for Present
	public PresentTable PresentTable/*					  */{get{ return _presentTable;}}
	//for Reward
	public RewardTable RewardTable/*					  */{get{ return _rewardTable;}}
	//for InviteFriend
	public FriendInviteTable FriendInviteTable/*		  */{get{ return _friendInviteTable;}}

	/// <summary>
	/// False from the start of _StartLoadTable until ParseTables has parsed the queue and built the
	/// associations.
	/// </summary>
	public bool							CachedDataLoaded/*						*/{get{return _cachedDataLoaded;}}
	/// <summary>
	/// Set by LoadDataFromResource when it finishes, even if some table files were missing.
	/// </summary>
	public bool					ResourceDataLoaded{get; private set;}
	#endregion

	#region Public Functions
	// Load data from resource
	public void LoadDataFromResource()
  {
    // Synchronous first pass over the local text that the loading screen needs, done before the
    // queued load.
    Debug.Log("ABCommonData::LoadDataFromResource");
		TextAsset asset;

		// The localization table is parsed immediately so GetLocalizedFile can map names right
		// away. A missing file is only logged.
		asset = Resources.Load(_tableLocalization.FileName) as TextAsset;
		if (asset != null) {
			_tableLocalization.ParseText(asset.text);
		} else {
			Debug.Log("Failed to load table " + _tableLocalization.FileName);
		}
		
		// For each language, tries a language-suffixed file such as Table/Tip_EN. If
		// Resources.Load cannot find it, the unsuffixed Table/Tip is used instead. The load here
		// only tests that the file exists.
		for (int i = 0; i < (int)Lang.Count; ++i)
		{
			_localStringTable[i] = new StringTable(string.Format("Table/UIContentLocal_{0}", (Lang)i), true);
			if (Resources.Load(_localStringTable[i].FileName) == null)
			{
				_localStringTable[i] = new StringTable("Table/UIContentLocal", true);
			}
			
			_tipTable[i] = new StringTable(string.Format("Table/Tip_{0}", (Lang)i), true);
			if (Resources.Load(_tipTable[i].FileName) == null)
			{
				_tipTable[i] = new StringTable("Table/Tip", true);
			}
			
			_loadingTipTable[i] = new StringTable(string.Format("Table/LoadingTip_{0}",(Lang)i), true);
			if(Resources.Load(_loadingTipTable[i].FileName)==null){
				_loadingTipTable[i] = new StringTable("Table/LoadingTip", true);
			}
		}
		
		// Assigns the dynamic font on the shared NormalFont prefab: EN gets one font and TW and CN
		// get the other. This relies on that prefab and its UIFont being present.
		if (lang == Lang.EN) 
		{
			GameObject ob =  Resources.Load("Font/NormalFont") as GameObject;
			ob.GetComponent<UIFont>().dynamicFont = Resources.Load("Font/calibrib") as Font;
			
		} 
		else 
		{
			GameObject ob = Resources.Load("Font/NormalFont") as GameObject;
			ob.GetComponent<UIFont>().dynamicFont =  Resources.Load("Font/MSJHBD") as Font;
			
		}
		
		// All languages' copies are queued for the later asynchronous pass, so switching language
		// later finds them parsed.
		foreach (StringTable stringTable in _localStringTable)_AddTableLoadingTask(stringTable);
		foreach (StringTable tipTable in _tipTable)_AddTableLoadingTask(tipTable);
		foreach (StringTable LoadingTipTable in _loadingTipTable)_AddTableLoadingTask(LoadingTipTable);
		
		// The current language's three tables are also parsed at once, so tips and local strings
		// are available before the queued load runs.
		List<GUtTable> tables = new List<GUtTable>();
		tables.Add(_localStringTable[(int)lang]);
		tables.Add(_tipTable[(int)lang]);
		tables.Add(_loadingTipTable[(int)lang]);
		
		foreach (GUtTable table in tables)
		{
			asset = Resources.Load(table.FileName) as TextAsset;
			if (asset != null) {
				table.ParseText(asset.text);
				// The TextAsset is released right after parsing because the table keeps its own
				// parsed data.
				Resources.UnloadAsset(asset);
			} else {
				Debug.Log("Failed to load table " + table.FileName);
			}			
		}
		
		ResourceDataLoaded = true;
	}

	/// <summary>
	/// Replaces the table objects with new, unparsed instances so a following LoadDataFromCache
	/// parses into clean tables. It must run before the per-language properties are used, because
	/// it is what fills their arrays.
	/// </summary>
	public void ResetCacheTables()
	{
		string suffix = string.Empty;
		
		for (int i = 0; i < (int)Lang.Count; ++i)
		{
			// Same pattern for each localized table: the language-suffixed name if it exists in
			// Resources, otherwise the shared unsuffixed file.
			_stringTable[i] = new StringTable(string.Format("Table/UIContent_{0}", (Lang)i) + suffix, false);
			if (Resources.Load(_stringTable[i].FileName) == null)
			{
				_stringTable[i] = new StringTable("Table/UIContent" + suffix, false);
			}
			
			_optionInfoTable[i] = new OptionInfoTable(string.Format("Table/OptionInfo_{0}", (Lang)i));
			if (Resources.Load(_optionInfoTable[i].FileName) == null)
			{
				_optionInfoTable[i] = new OptionInfoTable("Table/OptionInfo");
			}
			
			_tipTable[i] = new StringTable(string.Format("Table/Tip_{0}", (Lang)i), false);
			if (Resources.Load(_tipTable[i].FileName) == null)
			{
				_tipTable[i] = new StringTable("Table/Tip", false);
			}
			
			_talkShowTable[i] = new TalkShow(string.Format("Table/Talkshow_{0}", (Lang)i));
			if (Resources.Load(_talkShowTable[i].FileName) == null)
			{
				_talkShowTable[i] = new TalkShow("Table/Talkshow");
			}
			
			_playerTrainingDataTable[i] = new PlayerTrainingDataTable(string.Format("Table/PlayerTraining_{0}", (Lang)i));
			if (Resources.Load(_playerTrainingDataTable[i].FileName) == null)
			{
				_playerTrainingDataTable[i] = new PlayerTrainingDataTable("Table/PlayerTraining");
			}
			
			_tutorialTable[i] = new TutorialTable(string.Format("Table/Tutorial_{0}", (Lang)i));
			if (Resources.Load(_tutorialTable[i].FileName) == null)
			{
				_tutorialTable[i] = new TutorialTable("Table/Tutorial");
			}
			
			_avgTextTable[i] = new StringTable(string.Format("Table/AVGText_{0}", (Lang)i), false);
			if (Resources.Load(_avgTextTable[i].FileName) == null)
			{
				_avgTextTable[i] = new StringTable("Table/AVGText", false);
			}
			
			_systemMailTable[i] = new SystemMailInfoTable(string.Format("Table/SystemMail_{0}", (Lang)i));
			if (Resources.Load(_systemMailTable[i].FileName) == null)
			{
				_systemMailTable[i] = new SystemMailInfoTable("Table/SystemMail");
			}
			
			questTip[i] = new Quest.QuestTip(string.Format("Table/QuestTip_{0}", (Lang)i));
			if (Resources.Load(questTip[i].FileName) == null)
			{
				questTip[i] = new Quest.QuestTip("Table/QuestTip");
			}

			inviteTip[i] = new Invite.InviteTip(string.Format("Table/InviteCodeTip_{0}", (Lang)i));
			if (Resources.Load(inviteTip[i].FileName) == null)
			{
				inviteTip[i] = new Invite.InviteTip("Table/InviteCodeTip");
			}

			_friendSkillTipTable[i] = new FriendSkillTipTable(string.Format("Table/FriendSkillTip_{0}", (Lang)i));
			if (Resources.Load(_friendSkillTipTable[i].FileName) == null)
			{
				_friendSkillTipTable[i] = new FriendSkillTipTable("Table/FriendSkillTip");
			}

			_heroTipTable[i] = new HeroTipInfoTable(string.Format("Table/HeroTip_{0}", (Lang)i));
			if (Resources.Load(_heroTipTable[i].FileName) == null)
			{
				_heroTipTable[i] = new HeroTipInfoTable("Table/HeroTip");
			}
			
			_shopTalkTipTable[i] = new ShopTalkTipInfoTable(string.Format("Table/ShopTalkTip_{0}", (Lang)i));
			if (Resources.Load(_shopTalkTipTable[i].FileName) == null)
			{
				_shopTalkTipTable[i] = new ShopTalkTipInfoTable("Table/ShopTalkTip");
			}
			
			_collectionTipDataTable[i] = new CollectionTIPDataTable(string.Format("Table/CollectionTIP_{0}", (Lang)i));
			if (Resources.Load(_collectionTipDataTable[i].FileName) == null)
			{
				_collectionTipDataTable[i] = new CollectionTIPDataTable("Table/CollectionTIP");
			}
			
			_kingSettingTipDataTable[i] = new KingTable.KingSettingTIPDataTable(string.Format("Table/KingSettingTIP_{0}", (Lang)i));
			if (Resources.Load(_kingSettingTipDataTable[i].FileName) == null)
			{
				_kingSettingTipDataTable[i] = new KingTable.KingSettingTIPDataTable("Table/KingSettingTIP");
			}
		}

		_OpenLevel = new OpenlevelTable("Table/openLevel");
		_poseTable = new CPoseTable("Table/pose");
		_sobjPosTable = new CPoseTable("Table/pose_obj");
		_shieldTable = new CShieldTable("Table/ShieldDamage");

		_cardLevelTable = new CardLevelDataTable("Table/CardLevelData");
		_gameSettings = new GameSettings("Table/GameSetting");

		_playerLevelDataTable = new PlayerLevelDataTable("Table/PlayerLevelData");
		
		// for card detail
		_cardAppearanceTable = new CardAppearanceTable("Table/CardDetail");
		
		// The skill data file is chosen by the GameSettings.NewSkillTable flag when the table is
		// rebuilt.
		_skillLvTable = new SkillLvTable((GameSettings.NewSkillTable) ? "Table/Skill_512" : "Table/Skill");
		_skillIconTable = new SkillIconTable("Table/SkillIcon");
		_skillSPTable = new SkillSPTable("Table/SPAddPercent");
		_characterSetTable = new CharacterSetTable("Table/CharacterSet");
		_levelSetTable = new LevelSetTable("Table/LevelSet");
		_levelGroupTable = new LevelGroupTable("Table/LevelGroup");
		_skillPowerIndexTable = new SkillPowerIndexTable("Table/NEWSkillpower");
		_skillPowerTable = new SkillPowerTable("Table/NewPowerID");
		_SoulOpenTable = new SoulOpenTable("Table/Soulopen");
		_levelTable = new LevelTable("Table/Level");
		_itemSellTable = new ItemSellTable("Table/ItemSell");
		_masteriesTable = new MasteriesTable("Table/Masteries");
		_itemSynthesisTable = new ItemSynthesisTable("Table/ItemSynthesis");
		_materialSyntheticTable = new MaterialSyntheticTable("Table/MaterialSynthetic");
		_gemTable = new GemTable("Table/Gem");
		_roundTable = new RoundTable("Table/Round");
		_dropDataTable = new DropDataTable("Table/Drop");
		_stageshowTable = new StageShowTable("Table/StageShow");
		_avgAngleTable = new AVGAngleTable("Table/Angle");
		_enemyTable = new EnemyTable("Table/Enemy");
		_monsterTable = new MonsterInfoTable("Table/MonsterTable");
		_monsterArtTable = new MonsterArtTable("Table/MonsterArt");
		_battleItemTable = new BattleItemTable("Table/BattleItem");
		_sceneSpecialTable = new SceneSpecialTable("Table/SceneSpecial");
		_aiTable = new AITable("Table/ai");
		_nameFilterTable = new NameFilterTable("Table/NameFilter");
		_bigPvpRewardTable = new BigPvpRewardTable("Table/BigPVP_Reward");
		_rouletteRankTable = new RouletteRankTable("Table/RouletteRank");
		_heroBasicTable = new HeroBasicTable("Table/HeroBasicTable");
		_systemUnlockTable = new SystemUnlockTable("Table/SystemUnlock");
		_BGBasicTable = new BGBasicTable("Table/BGBasicTable");
		_BGSkillTable = new BGSkillTable("Table/BGSkill");
		_bodyGuardTable = new BodyGuardTable("Table/BodyGuard");
		_shopTalkTable = new ShopTalkTable("Table/ShopTalk");
		_itemSourceTable = new ItemSourceTable("Table/ItemSource");

		_militarySaintTable = new MilitarySaintTable("Table/MilitarySaintLevel");
		_aiBehaviorTable = new AIBehaviorTable("Table/ai_behavior");
		_aiStateTable = new AIStateTable("Table/ai_state_change");

		_sceneRenderTable = new SceneRenderTable("Table/Scene");
		_trapTable = new TrapTable("Table/Trap");
		
		//shop
		_rankupDataTable = new RankupDataTable("Table/Composite");
		_wakeupDataTable = new WakeupDataTable("Table/WakeBase");
		_equipSurpassTable = new EquipSurpassTable("Table/EquipSurpass");
		_equipSkillTable = new EquipSkillTable("Table/EquipSkill");
		_eSurpassMaterialTable = new ESurpassMaterialTable("Table/ESurpassMaterial");
		
		_leaveBattleTexTable = new StringTable("Table/LeaveBattleTex", false);
		
		_cardGoldPriceTable = new CardGoldPriceTable("Table/CardGoldPrice");
		
		// for card surpass
		_surpassDataTable = new SurpassDataTable("Table/CardSurpass");
		_collectionDataTable = new CollectionDataTable("Table/Collection");
		_kingSettingDataTable = new KingTable.KingSettingDataTable("Table/KingSetting");
		
		// for triple_stage
		_bountyRuleTable = new BountyRuleDataTable("Table/BountyRule");
		_cardGroupDataTable = new CardGroupDataTable("Table/Cardgroup");
		_normalShopTable = new NormalShopTable("Table/NormalShop");
		
		// for EQUIP_ENHANCE
		_equipEnhanceTable = new EquipEnhanceTable("Table/EquipEnhance");
		_starsRewardTable = new StarsRewardTable("Table/Starsreward");
		_onlineGiftTreasureTable = new OnlineGiftTreasureTable("Table/OnlineGift_BOX");
		_extraMaterialTable = new ExtraMaterialTable("Table/Extra_Material");
		_itemShopTable = new ItemShopTable("Table/Item");
		_moreNumTable = new MoreNumTable("Table/MoreNum");
		
		// for FreeShop
		_freeShopTable = new FreeShopTable("Table/FreeShop");
		
		//for map
		_mapInfoTable = new MapInfoTable("Table/Map");
		_mapBoxInfoTable = new MapBoxInfoTable("Table/Map_Box");
		
		//for OP Sound
		_opSoundTable = new OpSoundTable("Table/OP_sound");
		_rankBattleShopTable = new RankBattleShopTable("Table/PVPShop");
		
		//for Surpass Group
		_surpassGroupTable = new SurpassGroupTable("Table/SurpassGroup");
		//for Gift Pack Event
		_giftPackTable = new Game.GiftPack.GiftPackTable("Table/GiftPack");
		// Created without a matching public property, but queued for parsing in LoadDataFromCache.
		_giftPackItemTable = new Game.GiftPack.GiftPackTable.GiftPackItemTable("Table/GiftPackItem");
		//for Lesson
		_lessonTable = new Lesson.LessonTable("Table/Lesson");
		_lessonRequirementsTable = new Lesson.LessonTable.LessonRequirementsTable("Table/LessonRequirements");
		// for Vip
		VipTable = new Vip("Table/VIP");
		// for PVP Reward
		PvpRewardTable = new PvpReward("Table/PVP_Reward");
		// for Gleg
		GlegTable = new Gleg("Table/Gleg");
		// for Quest
		QuestTable = new Quest("Table/Quest");
		// for Gift Bag
		GiftPackageEvent = new GiftPackageEvent();
		//for Death vpp buy
		_deathPvpBuyTable = new DeathPvpBuyTable("Table/DeathPvpBuy");
		//for Star Skill Table
		_starSkillTable = new StarSkillTable("Table/StarSkill");
		//for Legend Card Drop Table
		_legendDropTable = new LegendDropTable("Table/LegendDrop");
		
		//for Invite
		InviteTable = new Invite("Table/InviteCode");
		
		//for FriendSkill
		_friendSkillTable = new FriendSkillTable("Table/FriendSkill");
		//for guild
		_guildDonateDataTable = new GuildTable.GuildDonateDataTable("Table/Guild_donate");
		_guildBannerTable = new GuildBannerTable("Table/GuildBanner");
		_guildDamageRankTable = new GuildTable.GuildDamageRankTable("Table/Guild_Dmg_Rank");
		_guildInstanceRewardDataTable = new GuildTable.GuildInstanceRewardDataTable("Table/Guild_Instance_Reward");
		_guildInstanceLimitRewardTable = new GuildTable.GuildInstanceLimitRewardTable("Table/Guild_Instance_Limite_Reward");
		//for worshipPoint table
		_worshipPointTable = new WorshipPointTable("Table/WorshipPoint");
		//for Present
		_presentTable = new PresentTable("Table/Present");
		//for Reward
		_rewardTable = new RewardTable("Table/Reward");
		//for FriendInvite
		_friendInviteTable = new FriendInviteTable("Table/FriendInvite");
	}

	// Load data from cache
  public void LoadDataFromCache()
	{
		// Rebuilds the tables first, so the per-language arrays are populated before being queued
		// and stale parsed data is discarded.
		ResetCacheTables();
		
    Debug.Log("ABCommonData::LoadDataFromCache");

		// var declared by language
		_AddTableLoadingTask(_stringTable[(int)lang]);
		// The rest of the localized tables are queued for every language. Queue order is parse
		// order, since ParseTables handles one table at a time.
		foreach (OptionInfoTable optionTable in _optionInfoTable) _AddTableLoadingTask(optionTable);
		foreach (StringTable avgTextTable in _avgTextTable) _AddTableLoadingTask(avgTextTable);
		foreach (StringTable tipTable in _tipTable) _AddTableLoadingTask(tipTable);


		// var declared by normal
		_AddTableLoadingTask(_poseTable);
		_AddTableLoadingTask(_sobjPosTable);
		_AddTableLoadingTask(_shieldTable);

		_AddTableLoadingTask(_cardGroupTypeTable);
		_AddTableLoadingTask(_cardTable);

		_AddTableLoadingTask(_cardLevelTable);
		_AddTableLoadingTask(_gameSettings);

		_AddTableLoadingTask(_playerLevelDataTable);

		// for card detail
		_AddTableLoadingTask(_cardAppearanceTable);

		_AddTableLoadingTask(_skillLvTable);
		_AddTableLoadingTask(_skillIconTable);
		_AddTableLoadingTask(_skillSPTable);
		_AddTableLoadingTask(_characterSetTable);
		_AddTableLoadingTask(_levelSetTable);
		
		_AddTableLoadingTask(_skillPowerIndexTable);
		_AddTableLoadingTask(_skillPowerTable);
	
		_AddTableLoadingTask(_levelGroupTable);
		_AddTableLoadingTask(_SoulOpenTable);
		_AddTableLoadingTask(_levelTable);
		_AddTableLoadingTask(_itemSellTable);
		_AddTableLoadingTask(_masteriesTable);
		_AddTableLoadingTask(_itemSynthesisTable);
		_AddTableLoadingTask(_materialSyntheticTable);
		_AddTableLoadingTask(_gemTable);
		_AddTableLoadingTask(_roundTable);
		_AddTableLoadingTask(_dropDataTable);
		_AddTableLoadingTask(_stageshowTable);

		_AddTableLoadingTask(_avgAngleTable);

		_AddTableLoadingTask(_enemyTable);
		_AddTableLoadingTask(_monsterTable);
		_AddTableLoadingTask(_monsterArtTable);
		_AddTableLoadingTask(_battleItemTable);
		_AddTableLoadingTask(_sceneSpecialTable);
		_AddTableLoadingTask(_aiTable);
		_AddTableLoadingTask(_aiBehaviorTable);
		_AddTableLoadingTask(_aiStateTable);
		_AddTableLoadingTask(_nameFilterTable);
		_AddTableLoadingTask(_bigPvpRewardTable);
		_AddTableLoadingTask(_rouletteRankTable);
		_AddTableLoadingTask(_systemUnlockTable);
		_AddTableLoadingTask(_BGSkillTable);
		_AddTableLoadingTask(_BGBasicTable);
		_AddTableLoadingTask(_bodyGuardTable);
		_AddTableLoadingTask(_heroBasicTable);

		// var declared by language
		foreach (HeroTipInfoTable heroTip in _heroTipTable) _AddTableLoadingTask(heroTip);

		_AddTableLoadingTask(_shopTalkTable);
		_AddTableLoadingTask(_itemSourceTable);
		_AddTableLoadingTask(_militarySaintTable);
		foreach (ShopTalkTipInfoTable shopTalk in _shopTalkTipTable) _AddTableLoadingTask(shopTalk);
		
		_AddTableLoadingTask(_OpenLevel);

		// var declared by language
		foreach (SystemMailInfoTable mailTable in _systemMailTable) _AddTableLoadingTask(mailTable);

		_AddTableLoadingTask(_sceneRenderTable);
		_AddTableLoadingTask(_trapTable);
		_AddTableLoadingTask(_onlineGiftTreasureTable);

		//shop
		_AddTableLoadingTask(_rankupDataTable);
		_AddTableLoadingTask(_wakeupDataTable);
		_AddTableLoadingTask(_equipSurpassTable);
		_AddTableLoadingTask(_eSurpassMaterialTable);
		_AddTableLoadingTask(_equipSkillTable);

		_AddTableLoadingTask(_leaveBattleTexTable);

		_AddTableLoadingTask(_cardGoldPriceTable);

		_AddTableLoadingTask(_surpassDataTable);

		// var declared by language
		foreach (CollectionTIPDataTable collection in _collectionTipDataTable) _AddTableLoadingTask(collection);

		_AddTableLoadingTask(_collectionDataTable);

		// var declared by language
		foreach (KingTable.KingSettingTIPDataTable kingTip in _kingSettingTipDataTable) _AddTableLoadingTask(kingTip);

		// var declared by language
		foreach (TalkShow talkshowTable in _talkShowTable) _AddTableLoadingTask(talkshowTable);
		foreach (PlayerTrainingDataTable playTable in _playerTrainingDataTable) _AddTableLoadingTask(playTable);
		foreach (TutorialTable tutorialTable in _tutorialTable) _AddTableLoadingTask(tutorialTable);
		_AddTableLoadingTask(_kingSettingDataTable);
		
		_AddTableLoadingTask(_bountyRuleTable);
		_AddTableLoadingTask(_cardGroupDataTable);
		
		_AddTableLoadingTask(_normalShopTable);
		_AddTableLoadingTask(_starsRewardTable);
		_AddTableLoadingTask(_extraMaterialTable);
		
		_AddTableLoadingTask(_itemShopTable);
		_AddTableLoadingTask(_moreNumTable);
		_AddTableLoadingTask(_freeShopTable);
		
		_AddTableLoadingTask(_mapInfoTable);
		_AddTableLoadingTask(_mapBoxInfoTable);
		_AddTableLoadingTask(_opSoundTable);
		_AddTableLoadingTask(_rankBattleShopTable);
		
		_AddTableLoadingTask(_equipEnhanceTable);
		_AddTableLoadingTask(_surpassGroupTable);
		_AddTableLoadingTask(_giftPackTable);
		_AddTableLoadingTask(_giftPackItemTable);
		_AddTableLoadingTask(_lessonTable);
		_AddTableLoadingTask(_lessonRequirementsTable);
		_AddTableLoadingTask(VipTable);
		_AddTableLoadingTask(PvpRewardTable);
		
		_AddTableLoadingTask(GlegTable);
		_AddTableLoadingTask(QuestTable);
		_AddTableLoadingTask(_deathPvpBuyTable);
		_AddTableLoadingTask(_starSkillTable);
		_AddTableLoadingTask(_legendDropTable);
		_AddTableLoadingTask(_guildDonateDataTable);
		_AddTableLoadingTask(_guildBannerTable);
		_AddTableLoadingTask(_guildDamageRankTable);
		_AddTableLoadingTask(_guildInstanceRewardDataTable);
		_AddTableLoadingTask(_guildInstanceLimitRewardTable);
		_AddTableLoadingTask(_worshipPointTable);
		_AddTableLoadingTask(_presentTable);
		_AddTableLoadingTask(_rewardTable);
		_AddTableLoadingTask(_friendInviteTable);
		foreach (Quest.QuestTip quest in questTip) _AddTableLoadingTask(quest);

		_AddTableLoadingTask(InviteTable);
		// var declared by language
		foreach (Invite.InviteTip invite in inviteTip) _AddTableLoadingTask(invite);
		
		_AddTableLoadingTask(_friendSkillTable);
		// var declared by language
		foreach (FriendSkillTipTable friendSkillTip in _friendSkillTipTable) _AddTableLoadingTask(friendSkillTip);

		// The BSC JSON parse starts right after the table load and runs as its own coroutine, so
		// CachedDataLoaded can become true before BscData is filled. GameSettings.SkipParseBsc
		// turns it off.
		_StartLoadTable();
		if (!GameSettings.SkipParseBsc) _LoadBscJson();
	}
	#endregion

	#region Override Functions
	#endregion

	#region Protected Functions
	#endregion

	#region Private Functions
	
	/**
	 * 藉由I10N_Table轉換並取回轉換後檔名
	 * @param path 傳入要轉換為語言檔的檔名(含路徑)
	 * @return path 轉換後的語言檔檔名
	 */
	public string GetLocalizedFile(string path)
	{
		// Only the file-name part is looked up in the localization table. For example, if Mapping
		// turned "Level" into "Level_EN", then "Table/Level" becomes "Table/Level_EN".
		string fileName = System.IO.Path.GetFileName(path);
		string langauge = Game.GameApp.Instance.Language;
		string localizedFileName = _tableLocalization.Mapping(langauge,fileName);
		if(fileName!=localizedFileName){
			// string.Replace swaps every occurrence, so a folder with the same name as the file is
			// renamed too.
			path=path.Replace(fileName,localizedFileName);
		}
		return path;
	}

	/// <summary>
	/// Logs every system time zone. Only out-of-memory and security exceptions are caught; any
	/// other exception reaches the caller.
	/// </summary>
	void DisplayTimeZone()
	{
		try
		{
			Debug.Log("Display the infomation of all time zone.");
			System.Collections.ObjectModel.ReadOnlyCollection<TimeZoneInfo> tzCollection = TimeZoneInfo.GetSystemTimeZones();
			foreach (TimeZoneInfo tz in tzCollection)
			{
				Debug.Log(tz.ToString());
			}
		}
		catch (OutOfMemoryException)
		{
			Debug.Log("Failed to display the infomation of all time zone.");
		}
		catch (System.Security.SecurityException)
		{
			Debug.Log("Failed to display the infomation of all time zone.");
		}
	}
	/// <summary>
	/// Raw text of each table read by ParseTables while GameSettings.FastLoadTable is set, keyed by
	/// table file name.
	/// </summary>
	Dictionary<string, string> _tableAssets = new Dictionary<string, string>();
	/// <summary>
	/// TryGetValue sets the out value to null on a miss, so an unknown name gives null rather than
	/// an empty string.
	/// </summary>
	public string tabelAsset(string name)
	{
		string assetTxt = string.Empty;
		_tableAssets.TryGetValue(name, out assetTxt);
		return assetTxt;
	}

	/// <summary>
	/// Starts loading the queued tables. With asset bundles, it requests every queued file name and
	/// waits for the completion callback. Otherwise it goes straight to parsing.
	/// </summary>
	void _StartLoadTable()
	{
		// Cleared before loading so callers polling CachedDataLoaded wait for this batch as well.
		_cachedDataLoaded = false;

		assetModelTabel = new ABAssetModel();

		if (GameApp.Instance.IsAssetBundleEnabled)
		{
			ABAssetModel.Listener listener = new ABAssetModel.Listener();
			// The completion index is ignored. One completion for the whole name list starts
			// parsing.
			listener.onLoadComplete = (index) => {
				_OnLoadTableCompletely();
			};
			
			// On failure parsing never starts, so OnLoadTableFinish is not raised and
			// CachedDataLoaded stays false.
			listener.onLoadError = (index, error) => {
				if (OnLoadTableError != null)	OnLoadTableError();
			};
			
			// Names go in queue order, and a table queued twice contributes its name twice.
			List<string> assetNames = new List<string>();
			foreach (GUtTable table in m_LoadingTask)
			{
				assetNames.Add(table.FileName);
			}
			
			assetModelTabel.InceptTask(assetNames, listener, false);
		} else {
			_OnLoadTableCompletely();

		}
	}

	void _OnLoadTableCompletely()
	{
		// In low-memory mode, garbage is collected and unused assets are unloaded before parsing
		// begins.
		if (GameSettings.LowMemoryMode) {
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
		}

		Debug.Log("ABCommonData::_OnLoadTableCompletely");
		// Parsing is run as a coroutine on the CDaemon object, because CommonData is a plain class
		// and cannot start one itself.
		CDaemon<CDaemon>.Instance.StartCoroutine(ParseTables());
	}

	/// <summary>
	/// Parses the queue one table at a time, waiting across frames for each asynchronous parse. It
	/// then logs per-table load and parse times and publishes the result.
	/// </summary>
	IEnumerator ParseTables()
	{
		Dictionary<string, double> loadTime = new Dictionary<string, double>();
		Dictionary<string, double> parseTime = new Dictionary<string, double>();

		int count = 0;

		foreach (GUtTable table in m_LoadingTask)
		{
			float loader=Time.realtimeSinceStartup;
			// Reads the text from the asset model created by _StartLoadTable. A missing asset is
			// logged and skipped: that table is never parsed and not counted toward the low-memory
			// interval.
			var asset = assetModelTabel.GetAsset(table.FileName) as TextAsset;
			
			if (asset == null) {
				Debug.Log("Failed to load table " + table.FileName);
				continue;
			}
			string textAssert = asset.text;
			// With FastLoadTable set, the raw text is kept for tabelAsset; a file seen again
			// replaces the earlier text.
			if (GameSettings.FastLoadTable) {
				string sexist = string.Empty;
				if(_tableAssets.TryGetValue(table.FileName, out sexist) ){
					_tableAssets[table.FileName] = textAssert;
				}else{
					_tableAssets.Add( table.FileName, textAssert );
				}
			}
			// Times are keyed by file name, so a table queued twice keeps only its last timing.
			loadTime[table.FileName] = Time.realtimeSinceStartup - loader;

			float parser=Time.realtimeSinceStartup;
			// The parse runs asynchronously, and the loop below yields one frame at a time until
			// the table reports isDone. Tables are therefore never parsed in parallel.
			table.ParseTextAsync(textAssert);
			
			while (!table.isDone) { yield return null; }
			parseTime[table.FileName] = Time.realtimeSinceStartup - parser;

			++count;
			// In low-memory mode, memory is collected after every tenth parsed table, for example
			// after the 10th, 20th and 30th.
			if (GameSettings.LowMemoryMode && count % 10 == 0) {
				System.GC.Collect();
				Resources.UnloadUnusedAssets();
			}
			
			// The extra yield gives every table at least one frame of its own, even when its parse
			// finished at once.
			yield return null;
		}

		StringBuilder sb = new StringBuilder();
		List<string> keys = loadTime.Keys.ToList();
		// Sorts file names by total load plus parse time, slowest first.
		keys.Sort((x, y) => (loadTime[y] + parseTime[y]).CompareTo(loadTime[x] + parseTime[x]));
		foreach (string k in keys) sb.AppendFormat("\u2003{0}\t{1:f16} + {2:f16} = {3:f16}\n", k.PadRight(30), loadTime[k], parseTime[k], loadTime[k] + parseTime[k]);

		Debug.Log(string.Format("\nLoading and parsing tables time: {0} seconds\n{1}", 
		                       loadTime.Sum(x => x.Value) + parseTime.Sum(x => x.Value), sb));

		// Drops the asset model so the loaded TextAssets can be released.
		assetModelTabel = null;

		// Associations are built before the flag is set and the callback runs, so
		// OnLoadTableFinish sees cards, levels and rounds already linked.
		_MakeAssociation();
		_cachedDataLoaded = true;

		if (OnLoadTableFinish != null) OnLoadTableFinish();

		if (GameSettings.LowMemoryMode)
		{
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// Links parsed tables to each other. Each card gets its appearance record, then level groups,
	/// levels and surpass data get their child lists.
	/// </summary>
	void _MakeAssociation()
	{
		var cardInfos = CardInfoTable.Data.Values;
		
		// for data missing warning
		List<string> unableIDs = new List<string>();
		
		// One shared placeholder with m_iColumn empty strings stands in for every card whose
		// appearance row is missing, so changing it would affect all of those cards.
		CardAppearance blankApp = new CardAppearance();
		blankApp.Data.AddRange(Enumerable.Repeat<string>(string.Empty, CardAppearanceTable.m_iColumn));
		
		// Every card ends up with a non-null Appearance, and the missing IDs are gathered into one
		// error log instead of one per card.
		foreach (CardInfo info in cardInfos)
		{
			CardAppearance appearance;
			if(_cardAppearanceTable.Data.TryGetValue(info.ID,out appearance)){
				info.Appearance = appearance;
			}else{
				unableIDs.Add(info.ID.ToString());
				info.Appearance = blankApp;
			}
		}
		
		if (unableIDs.Count > 0)
		{
			Debug.LogError(string.Format("{0} CardAppearance(s) not found. CaridID(s):\n{1}", unableIDs.Count, string.Join("\n", unableIDs.ToArray())));
		}
		
		// Level groups are set up before rounds, and both are built from the LevelTable data that
		// the cards step leaves untouched.
		_SetupLevelGroupInfo();
		_SetupRoundGroupInfo();
		_SetupSurpassData();
	}

	/// <summary>
	/// Orders key/value pairs by key alone; used to sort the level and round lists by ID.
	/// </summary>
	int CompareKeyValuePair<A, B>(KeyValuePair<A, B> a, KeyValuePair<A, B> b) where A:IComparable
	{
		return a.Key.CompareTo(b.Key);
	}

	/// <summary>
	/// A half-open ID range [min, max) owned by one parent ID, together with the list that collects
	/// the children whose IDs fall inside it.
	/// </summary>
	class _LevelRangeData:IComparable
	{
		public int id;
		public int min;
		public int max;
		public List<LevelInfo> levels;
		public List<RoundInfo> rounds;
		
		public _LevelRangeData()
		{
			
		}
		
		/// <summary>
		/// Orders ranges by parent ID, using the difference of the two IDs as the result.
		/// </summary>
		public int CompareTo(object d)
		{
			return id - ((_LevelRangeData)d).id;
		}
	}

	/// <summary>
	/// Gives each level group a list of its levels by placing the level IDs inside the group's
	/// [MakeID(group, 0), MakeID(group, MAX_ID)) range.
	/// </summary>
	void _SetupLevelGroupInfo()
	{
		List<_LevelRangeData> ranges = new List<_LevelRangeData>();
			foreach (KeyValuePair<int, LevelGroupInfo> pair in LevelGroupTable.Data)
		{
			_LevelRangeData tmpRange = new _LevelRangeData();
			tmpRange.id = pair.Key;
			tmpRange.min = LevelInfo.MakeID(pair.Key, 0);
			tmpRange.max = LevelInfo.MakeID(pair.Key, LevelInfo.MAX_ID);
			tmpRange.levels = new List<LevelInfo>();
			
			// The group keeps a reference to the same list that is filled below, so filling the
			// range fills the group's m_Levels.
			pair.Value.m_Levels = tmpRange.levels;
			
			ranges.Add(tmpRange);	
		}
		
		// sort ranges
		ranges.Sort();
		
		// sort levels
		List<KeyValuePair<int, LevelInfo>> lList = LevelTable.Data.ToList();
		// Levels are sorted by ID so one forward walk over the sorted ranges can place all of
		// them.
		lList.Sort(CompareKeyValuePair<int, LevelInfo>);
		
		// With ranges [100,200) and [300,400): level 150 goes to the first; 250 moves the index to
		// the second but is below 300, so no group gets it; 320 goes to the second. The walk needs
		// each level ID to stay below the last range's max, or the index runs past the end of the
		// list.
		int tmpIndex = 0;
		foreach (KeyValuePair<int, LevelInfo> pair in lList)
		{
			while (pair.Key >= ranges[tmpIndex].max)
			{
				++tmpIndex;	
			}
			
			if (pair.Key >= ranges[tmpIndex].min)
			{
				ranges[tmpIndex].levels.Add(pair.Value);
			}
		}
	}
	
	/// <summary>
	/// Same sorted-range walk as _SetupLevelGroupInfo, one level down: each level's m_Rounds gets
	/// the round IDs in [RoundInfo.MakeID(level, 0), RoundInfo.MakeID(level, MAX_ID)).
	/// </summary>
	void _SetupRoundGroupInfo()
	{
		List<_LevelRangeData> ranges = new List<_LevelRangeData>();
		
		foreach (KeyValuePair<int, LevelInfo> pair in LevelTable.Data)
		{
			_LevelRangeData tmpRange = new _LevelRangeData();
			tmpRange.id = pair.Key;
			tmpRange.min = RoundInfo.MakeID(pair.Key, 0);
			tmpRange.max = RoundInfo.MakeID(pair.Key, RoundInfo.MAX_ID);
			tmpRange.rounds = new List<RoundInfo>();
			// Like m_Levels above, m_Rounds shares the list the walk fills.
			pair.Value.m_Rounds = tmpRange.rounds;
			ranges.Add(tmpRange);	
		}
		
		// sort ranges
		ranges.Sort();
		
		// sort levels
		List<KeyValuePair<int, RoundInfo>> lList = RoundTable.Data.ToList();
		lList.Sort(CompareKeyValuePair<int, RoundInfo>);

		int tmpIndex = 0;
		foreach (KeyValuePair<int, RoundInfo> pair in lList)
		{
			while (pair.Key >= ranges[tmpIndex].max)
			{
				++tmpIndex;	
			}
			
			if (pair.Key >= ranges[tmpIndex].min)
			{
				ranges[tmpIndex].rounds.Add(pair.Value);
			}
		}
	}
	
	/// <summary>
	/// Expands each surpass entry's group IDs into a flat material ID list. For example, groups [3,
	/// 7] with group 3 = [11, 12] and 7 = [12] give [11, 12, 12]: order is kept, duplicates stay,
	/// and unknown groups add nothing.
	/// </summary>
	void _SetupSurpassData()
	{
		foreach(SurpassData sData in SurpassDataTable.Data.Values)
		{
			List<int> matIds = new List<int>();
			foreach(int gId in sData.GroupIDs)
			{
				if(SurpassGroupTable.Data.ContainsKey(gId))
					matIds.AddRange(SurpassGroupTable.Data[gId]);
			}
			sData.MaterialIDs = matIds;
		}
	}

	/// <summary>
	/// Creates the queue on first use. The same table can be queued more than once, since nothing
	/// checks for duplicates.
	/// </summary>
	void _AddTableLoadingTask(GUtTable table)
	{
		if (m_LoadingTask == null)
		{
			m_LoadingTask = new List<GUtTable>();
		}

		m_LoadingTask.Add(table);
	}

	/// <summary>
	/// Requests the BSC JSON container asynchronously and parses it in a coroutine once it arrives,
	/// so the parse is spread over frames.
	/// </summary>
	void _LoadBscJson()
	{
		ABAssetModel asetModel = new ABAssetModel();

		System.Action<UnityEngine.Object> complete = delegate(UnityEngine.Object asset)
		{
			CDaemon<CDaemon>.Instance.StartCoroutine(ParseBscJson(asset));
		};

		asetModel.GetAsset("Table/BscJsonContainer", complete);
	}

	IEnumerator ParseBscJson(object asset)
	{
		// Expects the loaded object to be a GameObject holding a TextAssetCollector. Without the
		// collector only an error is logged and BscData is left unchanged.
		TextAssetCollector collection = (asset as GameObject).GetComponent<TextAssetCollector>();
		if (collection)
		{
			// Previous BSC data is cleared first so a reload replaces it instead of adding to it.
			_bscData.mFullDataList.Clear();

			Dictionary<string, double> parseTime = new Dictionary<string, double>();
			TextAsset text = null;
			foreach (TextAsset textAsset in collection.textCollects)
			{
				text = textAsset;
				var start = Time.realtimeSinceStartup;
				_bscData.ParseJson(text.text, text.name);
				parseTime[text.name] = Time.realtimeSinceStartup - start;
				// Yields after each file so a large container is parsed one text asset per frame.
				yield return null;
			}

			StringBuilder sb = new StringBuilder();
			List<string> keys = parseTime.Keys.ToList();
			// File names are logged by parse time, slowest first.
			keys.Sort((x, y) => parseTime[y].CompareTo(parseTime[x]));
			foreach (string key in keys)
			{
				sb.AppendFormat("\u2003{0}\t{1:f16}\n", key.PadRight(30), parseTime[key]);
			}
			Debug.Log(string.Format("\nParsing BSC time: {0} seconds\n{1}", parseTime.Sum(x => x.Value), sb));
		}
		else
		{
			Debug.LogError("Failed to load BSC JSON!");
		}
	}

	/// <summary>
	/// Loads the other BSC container and parses every text asset in a single callback, with no
	/// frame spreading and no timing log.
	/// </summary>
	void _LoadBSC()
	{
		ABAssetModel asetModel = new ABAssetModel();

		System.Action<UnityEngine.Object> complete = delegate(UnityEngine.Object asset)
		{
			TextAssetCollector collection = ((GameObject)asset).GetComponent<TextAssetCollector>();
			if (collection != null)
			{
				_bscData.mFullDataList.Clear();
				
				foreach (TextAsset textAsset in collection.textCollects)
				{
					_bscData.Parse(textAsset.text);
				}
			}
			else
			{
				Debug.LogWarning("Failed to load bsc!!!!");
			}
			
			// Clears the closure's reference to the asset model once parsing is done.
			asetModel = null;
		};

		asetModel.GetAsset("Table/BscContainer", complete);
	}

	#endregion

	#region Public Functions
	
	/// <summary>
	/// Static shortcut for Instance.TranslatedString with the current language.
	/// </summary>
	static public string Text(int uiContentId)
	{
		return Instance.TranslatedString(uiContentId);
	}

	// FUNCTION can only by used for heling view regular tip, or an error detecter
	static public bool ContainsText(int uiContentId)
	{
		// Returns false instead of throwing when the current language's table has not been created
		// yet.
		if (Instance._stringTable[(int)lang] == null)
			return	false;

		return	Instance._stringTable[(int)lang].Data.ContainsKey(uiContentId);
	}

	/// <summary>
	/// Before ResetCacheTables has filled the table, returns the key in asterisks, e.g. 42 gives
	/// "*42*", so untranslated text is visible on screen.
	/// </summary>
	public string TranslatedString(int key)
	{
		if (_stringTable[(int)lang] == null)
			return	string.Format("*{0}*", key);

		return _stringTable[(int)lang].GetString(key);
	}
	
	public string TranslatedLocalString(int key)
	{
		
		// No null guard here: this relies on LoadDataFromResource having built _localStringTable.
		return _localStringTable[(int)lang].GetString(key);
	}
	
	/// <summary>
	/// Fills &lt;$tN&gt; placeholders in a skill tip with values from the skill's function
	/// parameters. The tip text carries a &lt;set&gt; section with triples of index, offset and
	/// rate.
	/// </summary>
	public string TranslatedSkillTip(SkillLvInfo lvInfo)
	{
		if (lvInfo == null)
			return	string.Empty;
		
		// For example "Deal <$t0> damage<set><11><5><1.5>" splits into the display text and
		// "<11><5><1.5>". A tip without exactly one <set> comes back with <set> replaced by "|".
		string transStr = TranslatedString(lvInfo.m_TipID1).Replace("<set>", "|");
		string[] filestr = transStr.Split('|');
		
		if (filestr.Length != 2)
			return	transStr;
		
		// "<11><5><1.5>" becomes "<11;5;1.5>" and then "11;5;1.5", so Split yields one value per
		// bracket.
		filestr[1] = filestr[1].Replace("><", ";");
		filestr[1] = filestr[1].Replace("<", string.Empty);
		filestr[1] = filestr[1].Replace(">", string.Empty);
		
		
		string[] numbers = filestr[1].Split(';');
		
		// The values must come in whole triples; otherwise the text is returned unchanged.
		if (numbers.Length % 3 != 0)
			return	transStr;
		
		for (int i = 0; i < numbers.Length; i = i + 3)
		{
			int DesIndex = int.Parse(numbers[i]);
			int increase = int.Parse(numbers[i + 1]);
			float incrRate = float.Parse(numbers[i + 2]);
			// The tens digit of the index picks the function and the units digit picks the
			// parameter, both counting from 1. Index 11 reads m_Function[0].parameter[0]. If that
			// is 20, then |20 + 5| * 1.5 = 37.5, rounded to 2 decimals.
			float FunCount = Mathf.Abs(lvInfo.m_Function[(int)(DesIndex / 10f) - 1].parameter[(DesIndex) % 10 - 1] + increase);
			FunCount = FunCount * incrRate;
			FunCount = (float)System.Math.Round(FunCount, 2);
			// i / 3f turns triple positions 0, 3, 6 into 0, 1, 2, so the triples fill <$t0>,
			// <$t1>, <$t2> in order.
			filestr[0] = filestr[0].Replace("<$t" + ((i) / 3f) + ">", FunCount.ToString());
		}
		
		
		
		return	filestr[0];
	}

	/// <summary>
	/// Appends the language suffix, upper case or lower case: "UILocal/AtlasObject/Main" with CN
	/// gives "..._CN", or "..._cn" when capital is false. Any other language value falls back to
	/// the TW suffix.
	/// </summary>
	static public string TranslatedLocalizedPath(string path, bool capital = true)
	{
		if (capital)
		{
			if (lang == Lang.TW)
			{
				path += "_TW";
			}
			else if (lang == Lang.CN)
			{
				path += "_CN";
			}
			else if (lang == Lang.EN)
			{
				path += "_EN";
			}
			else
			{
				path += "_TW";
			}
		}
		else
		{
			if (lang == Lang.TW)
			{
				path += "_tw";
			}
			else if (lang == Lang.CN)
			{
				path += "_cn";
			}
			else if (lang == Lang.EN)
			{
				path += "_en";
			}
			else
			{
				path += "_tw";
			}
		}

		return	path;
	}
	
	/**
	 * 語言變更時所使用的圖集讀取函式
	 * @param atlasName 圖集對象名稱，實際路徑：Resources/UILocal/AtlasObject/
	 * @return UIAtlas
	 */
	public UIAtlas AtlasLanguage(string atlasName)
	{
		// Resources.Load returns null when no atlas exists for the current language's suffix.
		UIAtlas atlas	=	Resources.Load(TranslatedLocalizedPath("UILocal/AtlasObject/" + atlasName,true) , typeof(UIAtlas)) as UIAtlas;
		return atlas ;
	}

	/// <summary>
	/// Only for CN, shrinks every UILabel under the object, including inactive ones, by 2 points.
	/// Calling it twice on the same labels shrinks them by 4.
	/// </summary>
	public void LanguageChangeLabelSize(GameObject labelParant)
	{
		if (lang == Lang.CN)
		{
			foreach (Transform t in labelParant.GetComponentsInChildren<Transform>(true))
			{
				if (t.GetComponent<UILabel> () != null) {
					t.GetComponent<UILabel> ().fontSize -= 2;
				}
			}
		}
	}

	// Using this function in a defensive way. Waiting for another better way to manage all these instances instead.
	public CardInfo FindCardInfo(int id)
	{
		// Returns null for an unknown ID instead of throwing.
		return _cardTable.Data.ContainsKey(id) ? _cardTable.Data[id] : null;
	}

	// FUNCTION for ability calculation
	public int GetSkillPower(int skillId, int skillLv, Card cardSrc)
	{
		// Two lookups: the skill ID maps to a power index, and that index plus level and card give
		// the power.
		return _skillPowerTable.GetSkillPower(_skillPowerIndexTable.GetSkillPowerIndex(skillId), skillLv, cardSrc);
	}

	/// <summary>
	/// Skills without an SP row give a rate of 0.
	/// </summary>
	public float GetSkillSPRate(int skillId)
	{
		return	_skillSPTable.Data.ContainsKey(skillId) ? _skillSPTable.Data[skillId].m_fSkillSP : 0;
	}

	/// <summary>
	/// Both outputs are reset to 0 first, so a missing or malformed AssistReward setting yields 0
	/// and 0.
	/// </summary>
	public void GetAssitReward(ref int friendValue, ref int strangerValue)
	{
		friendValue = strangerValue = 0;
		JSONObject reward = GameSettings.Get("AssistReward");
		if (reward != null && reward.IsObject())
		{
			JSONObject fVal = reward.GetField("friend");
			// Convert.ToInt32 rounds to the nearest whole number with ties to even, so a setting
			// of 2.5 gives 2 and 3.5 gives 4.
			friendValue = fVal != null && fVal.IsNumber() ? Convert.ToInt32(fVal.n) : 0;
			
			JSONObject sVal = reward.GetField("stranger");
			strangerValue = sVal != null && sVal.IsNumber() ? Convert.ToInt32(sVal.n) : 0;
		}
	}

	/// <summary>
	/// Reads the card capacity from the VIP row for the player's current VIP level.
	/// </summary>
	public int GetCardCapacityMax()
	{
		return VipTable[PlayerData.Instance.vipLevel].cardCapacity;
	}

	/// <summary>
	/// These GameSettings readers assume the key exists; nothing guards against a null result
	/// before .n is read.
	/// </summary>
	public int ExtendingCardCapacityPrice()
	{
		JSONObject capacity = GameSettings.Get("CardCapacityPrice");
		return Convert.ToInt32(capacity.n);
	}
	
	public int GetCardExtendingCapacity()
	{
		JSONObject capacity = GameSettings.Get("CardCapacityExtension");
		return Convert.ToInt32(capacity.n);
	}

	public int GetFriendNumMax()
	{
		JSONObject capacity = GameSettings.Get("MaxFriendCapacity");
		return Convert.ToInt32(capacity.n);
	}

	public int GetExtendingFriendNumPrice()
	{
		JSONObject capacity = GameSettings.Get("FriendCapacityPrice");
		return Convert.ToInt32(capacity.n);
	}
	
	public int GetFriendExtendingNum()
	{
		JSONObject capacity = GameSettings.Get("FriendCapacityExtension");
		return Convert.ToInt32(capacity.n);
	}

	/// <summary>
	/// Returns the first GachaSetting entry whose Type string matches the requested enum name, or
	/// null if none does.
	/// </summary>
	public GachaItemData GetGachaData(GachaType type)
	{
		JSONObject gachaSetting = GameSettings.Get("GachaSetting");
		
		// Enum.GetNames and Enum.GetValues list members in the same order, so one index links a
		// name to its value.
		string[] gachaTypeName = Enum.GetNames(typeof(GachaType));
		GachaType[] gachaTypes = (GachaType[])Enum.GetValues(typeof(GachaType));
		
		
		GachaItemData data = null;
		
		foreach(JSONObject setting in gachaSetting.list)
		{
			string name = setting.GetField("Type").str;
			
			int idx = -1;
			for (int i = 0; i < gachaTypeName.Length; ++i)
			{
				if (gachaTypeName[i] == name)
				{
					idx = i;
					break;
				}
			}
			
			// The name match is exact and case-sensitive; entries naming an unknown or different
			// type are skipped.
			if (idx == -1 || gachaTypes[idx] != type)
				continue;
			
			data = new GachaItemData();
			
			data.type = gachaTypes[idx];
			
			data.gachaID = (int)setting.GetField("GachaID").n;
			
			JSONObject fees = setting.GetField("Fees");
			// Each Fees key is parsed as an integer and paired with its numeric value, so a
			// non-numeric key throws.
			foreach(string key in fees.keys)
			{
				int gachaType = int.Parse(key);
				int feeValue = (int)fees.GetField(key).n;
				GachaItemData.FeeData d = new GachaItemData.FeeData(gachaType, feeValue);
				
				data.fees.Add(d);
				
			}
			// Stops at the first match, so later entries for the same type are ignored.
			break;
		}
		
		return	data;
	}

	public int GetRecoveringStaminaPrice()
	{
		JSONObject capacity = GameSettings.Get("StaminaRecoveryPrice");
		return Convert.ToInt32(capacity.n);
	}

	public int GetFriendshipValueMax()
	{
		JSONObject fValueMax = GameSettings.Get("MaxFriendshipValue");
		return Convert.ToInt32(fValueMax.n);
	}

	public int GetRevivePrice()
	{
		JSONObject capacity = GameSettings.Get("ReviveFee");
		return Convert.ToInt32(capacity.n);
	}

	/// <summary>
	/// Picks a random tip from the current language's tip table, or returns an empty string when it
	/// has no entries.
	/// </summary>
	public string GetRandomTip()
	{
		List<int> tmpkeys = _tipTable[(int)lang].Data.Keys;
		if (tmpkeys.Count > 0)
		{
			// Random.Next's upper bound is exclusive, so every key index from 0 to Count-1 can be
			// chosen. A new time-seeded Random per call can repeat a pick when called in quick
			// succession.
			System.Random tmpRandom = new System.Random();
			int randomValue = tmpkeys.ToArray()[tmpRandom.Next(0, tmpkeys.Count)];
			return _tipTable[(int)lang].Data[randomValue];
		}
		return string.Empty;
	}

	/// <summary>
	/// Same random pick as GetRandomTip, from the table that has no per-language copies.
	/// </summary>
	public string GetRandomLeaveBattleTex()
	{
		List<int> tmpkeys = _leaveBattleTexTable.Data.Keys;
		if (tmpkeys.Count > 0)
		{
			System.Random tmpRandom = new System.Random();
			int randomValue = tmpkeys.ToArray()[tmpRandom.Next(0, tmpkeys.Count)];
			return _leaveBattleTexTable.Data[randomValue];
		}
		return string.Empty;
	}
	/**
	 * 讀取表單，取回隨機Tip
	 * @return string Tip內容
	 */

	public string GetRandomLoadingTip()
	{
		// Relies on LoadDataFromResource having created the loading tip tables.
		List<int> tmpkeys = _loadingTipTable[(int)lang].Data.Keys;
		if (tmpkeys.Count > 0)
		{
			System.Random tmpRandom = new System.Random();
			int randomValue = tmpkeys.ToArray()[tmpRandom.Next(0, tmpkeys.Count)];
			return _loadingTipTable[(int)lang].Data[randomValue];
		}
		return string.Empty;
	}
	/// <summary>
	/// Returns the current language's loading tips in ascending key order, e.g. keys 3, 1, 2 give
	/// tips 1, 2, 3.
	/// </summary>
	public List<string> GetSortedLoadingTip()
	{
		List<string> tips = new List<string>();
		TableContainer<int, string> tmpkeys = _loadingTipTable[(int)lang].Data;
		if (tmpkeys.Count > 0)
		{
			List<int> keys = new List<int>(tmpkeys.Keys);
			keys.Sort();
			for(int i = 0; i < keys.Count; ++i)
			{
				tips.Add(tmpkeys[keys[i]]);
			}
		}
		return tips;
	}

	/// <summary>
	/// Translates each payment kind in list order.
	/// </summary>
	public List<string> PaymentToString(List<PaymentKind> _lisPayment)
	{
		List<string> lisResult = new List<string>();
		foreach (PaymentKind pKind in _lisPayment)
		{
			lisResult.Add(PaymentToString(pKind));
		}
		return lisResult;
	}

	public string PaymentToString(PaymentKind _ePayment)
	{
		// The starting string ID doubles as the default, so kinds without a case get the same text
		// as AppStore.
		int tagID = 5000671;
		switch (_ePayment)
		{
		case PaymentKind.AppStore:
			tagID = 5000671;
			break;
		case PaymentKind.Google:
			tagID = 5000672;
			break;
		case PaymentKind.Hami:
			tagID = 5000673;
			break;
		case PaymentKind.TWM:
			tagID = 5000674;
			break;
		case PaymentKind.Gateway:
			tagID = 5000675;
			break;
		}
		return TranslatedString(tagID);
	}

	/// <summary>
	/// Picks and loads the loading-screen texture, then calls action once the texture is ready. On
	/// the path where nothing is loaded, action runs at once with LoadingTexture left null.
	/// </summary>
	static public void SetLoadingTexture(System.Action action, bool isTutorial = false)
	{
		// Earlier references are cleared first, so callers cannot see the previous screen's
		// texture while the new one loads.
		ReleaseLoadingTexture();

		ABAssetModel assetModel = new ABAssetModel();

		// Without server settings, PVP modes and tutorials get their fixed textures and other
		// scenes get none.
		if (PlayerData.Instance.DBGameSettings == null)
		{
			// In these PVP modes the second texture comes synchronously from Resources, while the
			// main one loads asynchronously.
			if( Pvp.IsRankBattle1 || Pvp.IsOneByOne || Pvp.IsMoneyMoney ||Pvp.IsExpedition ||Pvp.IsRealTime  
			   || TELRIRELMainController.pvp || Pvp.IsCrossPvp) {
				LoadingTexturePVP = Resources.Load("Texture/LoadingTexture/lightning012") as Texture;
				
				assetModel.GetAsset(string.Format("Texture/LoadingTexture/k02_p58"), delegate(UnityEngine.Object obj) {
					LoadingTexture = (Texture) obj;
					
					action();
				});
			}else if (isTutorial)
			{
				assetModel.GetAsset(string.Format("Texture/LoadingTexture/k02_p58"), delegate(UnityEngine.Object obj) {
					LoadingTexture = (Texture) obj;
					
					action();
				});
			}
			else
			{
				action();
			}
			
			return;
		}

		// Two candidate ID lists from the server settings: one for textures loaded from the
		// Texture folder and one from the asset-bundle folder.
		List<object> GameSettingsLoadingTextureID = PlayerData.Instance.DBGameSettings.Get<List<object>>("LoadingTexture");

		List<object> GameSettingsLoadingTextureID_AB = PlayerData.Instance.DBGameSettings.Get<List<object>>( "LoadingTexture_AB" );
		
		List<int> FinalListID = new List<int>();
		List<int> FinalListID_AB = new List<int> ();
		
		// Server IDs are parsed through ToString, so numbers and numeric strings both work.
		// Without a server list, the local GameSettings lists are used, with tutorial lists for
		// tutorials.
		if (GameSettingsLoadingTextureID != null)
		{
			for (int i = 0; i < GameSettingsLoadingTextureID.Count; ++i)
			{
				FinalListID.Add(int.Parse(GameSettingsLoadingTextureID[i].ToString()));
			}
		}
		else
		{
			if (isTutorial)
			{
				if (GameSettings.Instance.RandTutorialTexture() != null)
					FinalListID.AddRange(GameSettings.Instance.RandTutorialTexture());
			}
			else if (GameSettings.Instance.RandLoadingTexture() != null)
				FinalListID.AddRange(GameSettings.Instance.RandLoadingTexture());
		}

		if (GameSettingsLoadingTextureID_AB != null)
		{
			for (int i = 0; i < GameSettingsLoadingTextureID_AB.Count; ++i)
			{
				FinalListID_AB.Add(int.Parse(GameSettingsLoadingTextureID_AB[i].ToString()));
			}
		}
		else
		{
			if (isTutorial)
			{
				if (GameSettings.Instance.RandTutorialTextureAB() != null)
					FinalListID_AB.AddRange(GameSettings.Instance.RandTutorialTextureAB());
			}
			else if (GameSettings.Instance.RandLoadingTextureAB() != null)
				FinalListID_AB.AddRange(GameSettings.Instance.RandLoadingTextureAB());
		}

		if (FinalListID != null)
		{
			// The ID shown last time and any 0 IDs are removed from the candidates.
			FinalListID.RemoveAll(item => item == IgnoreLT);
			FinalListID.RemoveAll(item => item == 0);
			
			// Both ignore markers are cleared here and only the list that is drawn from sets its
			// marker again.
			IgnoreLT = 0;
		}
		if (FinalListID_AB != null) {
			FinalListID_AB.RemoveAll(item => item == IgnoreLT_AB);
			FinalListID_AB.RemoveAll(item => item == 0);
			
			IgnoreLT_AB = 0;
		}

		int Selected = 0;
		// Unity's integer Random.Range excludes the upper bound, so rand indexes the two lists as
		// one. For example, 3 + 2 IDs with rand 4 picks FinalListID_AB[1]. With both lists empty
		// the range gives 0 and Selected stays 0.
		int rand = UnityEngine.Random.Range (0, (FinalListID == null ? 0 : FinalListID.Count) + (FinalListID_AB == null ? 0 : FinalListID_AB.Count));
		bool flag_FinalListID = true;
		if (FinalListID != null && FinalListID.Count > rand) {
			Selected = FinalListID [rand];
			IgnoreLT = Selected;
		} else if (FinalListID != null){
			rand -= FinalListID.Count;

			if (FinalListID_AB != null && FinalListID_AB.Count > rand) {
				Selected = FinalListID_AB [rand];
				IgnoreLT_AB = Selected;
				flag_FinalListID = false;
			}
		}

		// The ID is padded to two digits and followed by the language name, so ID 7 with CN gives
		// "Texture/LoadingTexture/LoadingTex07_CN". Asset-bundle IDs use the same name without the
		// "Texture/" prefix.
		string loadingTextureStr = (!flag_FinalListID) ? "LoadingTexture/LoadingTex" + Selected.ToString ("00") + "_" + lang.ToString () : "Texture/LoadingTexture/LoadingTex" + Selected.ToString ("00") + "_" + lang.ToString ();

		Debug.Log ((flag_FinalListID ? "Resource:" : "Assetbundles:") + loadingTextureStr);
		{

			// PVP modes and tutorials override the random choice with their fixed texture, after
			// the ignore markers were already updated.
			if(Pvp.IsRankBattle1 || Pvp.IsOneByOne || Pvp.IsMoneyMoney ||Pvp.IsExpedition ||Pvp.IsRealTime || TELRIRELMainController.pvp || Pvp.IsCrossPvp) {
				loadingTextureStr = "Texture/LoadingTexture/k02_p58";
				LoadingTexturePVP = Resources.Load("Texture/LoadingTexture/lightning012") as Texture;
			}

			if(isTutorial)
				loadingTextureStr = "Texture/LoadingTexture/k02_p58";
		}

		// The action runs inside the load callback, so it fires only when the asset model delivers
		// the texture.
		assetModel.GetAsset(loadingTextureStr, delegate(UnityEngine.Object obj) {
			LoadingTexture = (Texture) obj;
			
			action();
		});
	}

	/// <summary>
	/// Only drops the static references; the textures themselves are not unloaded here.
	/// </summary>
	static public void ReleaseLoadingTexture()
	{
		if (LoadingTexture != null)
		{
			LoadingTexture = null;
		}

		if (LoadingTexturePVP != null)
		{
			LoadingTexturePVP = null;
		}
	}
	#endregion

	#region MonoBehaviour

	/// <summary>
	/// Formats a duration. A day or more uses translated day and hour strings, and shorter spans
	/// use TimeSpan's hh:mm:ss form, e.g. 3661 gives "01:01:01".
	/// </summary>
	public string TimeFormat( float seconds )
	{
		string szResult = string.Format( "{0} S", seconds );
		if ( seconds >= ( 3600 * 24 ) ) //超過一天 
		{
			// Hours left over after whole days: 90000 seconds is 1 day (86400) plus 3600, so
			// ihours is 1 and the text shows 1 day then 1 hour.
			int ihours = (int) System.Math.Floor( (double) ( ( seconds % ( 3600 * 24 ) ) / 3600 ) );  
			szResult = string.Format( TranslatedString( 5062023 ).Replace( "<$t>" , System.Math.Floor( (double) ( seconds / ( 3600 * 24 ) ) ).ToString() ) );
			// Zero leftover hours are left out, so exactly 86400 seconds shows only the day part.
			if ( ihours !=0  )
			{
				szResult += string.Format( TranslatedString( 5062024 ).Replace( "<$t>" , ihours.ToString() ) );
			}			
		}
		else
		{
			System.TimeSpan m_times = System.TimeSpan.FromSeconds( (double)seconds );
			szResult = m_times.ToString();
		}
		return szResult;
	}

	/// <summary>
	/// Starts at 1, so the values run from Silver = 1 to Escort = 8.
	/// </summary>
	public enum RewardType
	{
		Silver = 1,
		Gold,
		Exp,
		Ticket,
		Card,
		PvpCoin,
		GuildCoin,
		Escort,
	}
	/// <summary>
	/// Compared with RewardToTexture's ID argument when the reward is PvpCoin.
	/// </summary>
	public enum RewardPvpType
	{
		OneByOne = 1,
		Expedition,
		MoneyMoney,
		RealTime,
	}
	public enum RewardEscortType
	{
		SilverToken = 1,
		GoldToken,
	}
	/// <summary>
	/// Adds a reward icon under Parent. Cards get a full, non-clickable card button; other types
	/// get a UITexture loaded from Texture/Icon by type and ID.
	/// </summary>
	public void RewardToTexture( GameObject Parent , RewardType t , int ID = 0)
	{
		string TexturePath = "Texture/Icon/";
		string IconName = string.Empty;
		if ( t == RewardType.Card )
		{
			// The card is generated from ID, and the button's own event hookup is turned off and
			// its click handlers cleared, so the icon only displays.
			CardButton tmpCardButton = NGUITools.AddChild( Parent,Resources.Load( "UILocal/Prefabs/CardButton" ) as GameObject ).GetComponent<CardButton>();
			if ( tmpCardButton != null )
			{
				CardButton.Property tcard = new CardButton.Property();
				tcard.card = MainUIGeneral.GenerateDefaultCard( ID , false);
				tcard.enableState = CardEnable.Normal;
				tcard.isUsing = false;
				tcard.sortType = SortType.Rank;
				tcard.isLockShow = false;
				tmpCardButton.ShowCardButton( tcard , false );
				tmpCardButton.EnableSurpassPoint( false );
				tmpCardButton.dontAddCardButtonEvent = true;
				UIButton tBtn = tmpCardButton.GetComponent<UIButton>();
				tBtn.onClick.Clear();
			}
		}
		else
		{
			// NGUITools.AddChild clones this template under the parent; the UITexture goes on the
			// clone, and the template is destroyed below.
			GameObject emptyObj = new GameObject("Icon");
			GameObject tmpObj = NGUITools.AddChild(Parent, emptyObj);
			UITexture tmpTexture = tmpObj.AddComponent<UITexture>();

			if (t == RewardType.Silver)
			{
				IconName = "Quest14";
			}    
			else if (t == RewardType.Gold)
			{
				IconName = "Quest13";
			}
			else if (t == RewardType.Exp) 
			{
				IconName = "Quest18";
			}
			else if (t == RewardType.Ticket)
			{
				IconName = "ticket";
			}
			else if (t == RewardType.PvpCoin)
			{
				// For PvpCoin and Escort, an ID matching none of the listed values leaves IconName
				// empty, so the load is made with the folder path alone.
				if(ID == (int)RewardPvpType.OneByOne)
				{
					IconName = "kf_n1_p037_2_icon";
				}
				else if(ID == (int)RewardPvpType.Expedition)
				{
					IconName = "kf_n1_p037_icon";
				}
				else if(ID == (int)RewardPvpType.MoneyMoney)
				{
					IconName = "kf_n1_p057_icon";
				}
				else if(ID == (int)RewardPvpType.RealTime)
				{
					IconName = "kf_n1_p095_icon";
				}
			}
			else if (t == RewardType.GuildCoin)
			{
				IconName = "kf_n1_p038_icon";
			}
			else if (t == RewardType.Escort)
			{
				if(ID == (int)RewardEscortType.SilverToken)
				{
					IconName = "kf_n1_p097_icon";
				}
				else if(ID == (int)RewardEscortType.GoldToken)
				{
					IconName = "kf_n1_p096_icon";
				}
			}
			
			UnityEngine.Object.Destroy(emptyObj);
			
			// Resources.Load gives null for a missing icon, which leaves the UITexture without a
			// texture.
			tmpTexture.mainTexture = Resources.Load(TexturePath +IconName) as Texture;
		}
	}
	#endregion
}
