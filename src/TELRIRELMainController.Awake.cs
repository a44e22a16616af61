/*
 * Prepares a battle scene when its main controller object wakes, before the loading state is
 * allowed to run. It takes the battle input placed in the cross-scene table, or builds one, then
 * reworks its team for the active mode: replay, the PvP variants, skill demo, the separate pvp
 * flag, legend PVE and the editor test setup. Each later step runs on the result of the ones
 * before, so their order matters. From the final team it derives the per-slot cooldowns, energy
 * flags, skill names and icons, moves a lone third member into the empty second slot, and ends by
 * setting frame rate, fade-in and debug hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;
using Game.FightingRecord;

public partial class TELRIRELMainController : MonoBehaviour
{
	// Use this for initialization
	private void Awake()
	{
		// When a one-by-one fight is being recorded or replayed, the finish flag is reset for the
		// new fight, and the controller is switched to record mode unless it is already playing
		// back.
		if(FightingRecordController.isActive && Pvp.IsOneByOne)
		{
			FightingRecordController.isBattleFinish = false;
			if(!FightingRecordController.isPlayMode)
				FightingRecordController.Instance.SetMode(Game.FightingRecord.RecordPlayMode.Record);
		}

		// The static instance is set before any later step, so code reached from this method or
		// its callbacks already sees this controller.
		Instance = this;
		
		TELRIRELFightingState.IsPeaceMode = false;
		// The new one-by-one rule applies when the player's flag set holds that name, and always
		// in demo mode.
		TELRIRELFightingState.IsNewOneByOneRule = Game.PlayerData.Instance.Flags.Contains("NewOneByOneRule") || GameSettings.IsDemoMode;
		autoFighting = false;
		Game.GameApp.combineMesh = true;
		
		SimpleCrypt.RefreshKey();
		// All 18 attribute cheat toggles start off for every new battle.
		for (int i = 0; i < 18; ++i)
			AttrCheats[i] = false;
		// Each per-skill array is recreated with one entry per front slot (0 to 2), so empty slots
		// later keep 0, false or null.
		_fSkillTimes = new float[3];
		_fSkillCDMaxTimes = new float[3];
		_fSkillSP = new bool[3];
		_fFeverSkillTimes = new float[3];
		_fFeverSkillCDMaxTimes = new float[3];
		_fFeverSkillSP = new bool[3];
		_sSkillName = new string[3];
		_sAlterSkillName = new string[3];
		_pLoadingState = GetComponent<TELRIRELLoadingState>();
		_pFightingState = GetComponent<TELRIRELFightingState>();
		_pTutorialState = GetComponent<TELRIRELTutorialState>();
		_pHUDController = GetComponent<ABFHUDController>();
		_pTestMode = GetComponent<TELRIRELTestMode>();
		// The HUD objects are found by name or tag, so the scene must contain each of them; a
		// missing one returns null and the chained access then throws.
		_pMainCamera = GameObject.FindGameObjectWithTag("MainCamera").camera;
		_pUIHUDCamera = GameObject.Find("HUDCamera").camera;
		_pHUDScreen = GameObject.Find("HUD_Screen");
		_pHUDBottom = GameObject.Find("HUD_Bottom");
		_pHUDLevelInfo = GameObject.Find("HUD_LevelInfo");
		_pHUDLevelOption = GameObject.Find("HUD_LevelOption");
		
		_pHUDPlayerState = GameObject.Find("HUD_PlayerStats").GetComponent<HUDPlayerState>();
		
		_pHUDAlterPlayerState = GameObject.Find("HUD_AlterPlayerStates").GetComponent<HUDAlterPlayerStates>();
		// the reserves' portraits, which cross PvP's loading finds by name and fills
		_pHUDAlterPlayerState.gameObject.SetActive(Pvp.IsCrossPvp);
		
		_pHUDGamePad = GameObject.Find("HUD_GamePadButton").GetComponent<HUDGamepadButton>();
		_pHUDJoysticCtrl = GameObject.Find("HUD_Joystick").GetComponent<HUDJoystickSizeCtrl>();
		_pHUDCombo = GameObject.Find("HUD_ComboTip").GetComponent<HUDCombo>();
		_pHUDPlayerRewards = GameObject.Find("HUD_Rewards").GetComponent<HUDPlayerRewards>();
		_pHUDBossState = GameObject.Find("HUD_BossState").GetComponent<HUDBossState>();
		
		autoFightingButton = GameObject.Find("autofight");
		autoFightingLock = GameObject.Find("autofightLock");
		// The auto-fight lock's label gets its text from the translated string table.
		autoFightingLock.transform.FindChild("Label").GetComponent<UILabel>().text =
			CommonData.Instance.TranslatedString(5002005);		
		timeScaleLabel = GameObject.Find("TimeScaleBtn").GetComponentInChildren<UILabel>();
		autoLabel = GameObject.Find("autoLabel").GetComponentInChildren<UILabel>();
		
		autoFightingLable = GameObject.Find("Label_AutoFighting");
		autoFightingLable.SetActive(false);
		
		_pHUDDieMask = GameObject.Find("HUD_DieMask");
		_pHUDDieMask.SetActive(false);
		_pHUDDarkMask = GameObject.Find("HUD_DarkMask");
		_pHUDDarkMask.SetActive(false);
		
		InitSkillText();
		
		if(_pHUDPlayerRewards != null)
		{
			_pHUDPlayerRewards.m_pMainController = this;
		}
		
		if(_pHUDBossState != null)
		{
			_pHUDBossState.HideBossState(false);
		}
		
		_pHUDReplay = GameObject.Find("HUD_Replay");
		_pHUDReplay.SetActive(false);
		_pHUDSkillDemo = GameObject.Find("HUD_SkillDemo");
		// the skill preview's bar is shown only in a skill demo (its buttons are the demo's way out)
		_pHUDSkillDemo.SetActive(CharacterSkillDemo.instance.isActive);
		_pHUDNetworkPing = GameObject.Find("HUD_NetworkPing");
		_pHUDNetworkPing.SetActive(false);
		
		// A leftover audio manager object hands its mute settings to the game sound manager and is
		// then destroyed.
		GameObject goAudioManager = GameObject.Find("_CGameAudioManager");
		if(goAudioManager) 
		{
		    GameSoundManager.Instance._bMusicMuted = GameAudioManager.MusicMuted;
			GameSoundManager.Instance._bSoundMuted = GameAudioManager.SoundMuted;
		    GameObject.Destroy(goAudioManager);
		}
		
		// Without a stored "BattleData" entry the whole block is skipped, and a blank input is
		// created further down.
		if(CrossSceneDataModel.Instance.objectTable.ContainsKey("BattleData"))
		{
			_pBattleData = (BattleInputData) CrossSceneDataModel.Instance.objectTable["BattleData"];
			
			if(!GameSettings.IsDemoMode && FightingRecordController.isPlayMode)
			{
				if(Pvp.IsOneByOne)
				{
					// A one-by-one replay starts from this fixed round value.
					_iRound = 999910;
				}
				
				// The replay team is looked up by the hash of its key; the challenger flag is true
				// only when the saved player name matches this battle's player.
				var teamKey = FightingRecordController.Instance.replayTeamKey.GetHashCode();
				if(FightingRecordController.Instance.LoadTeams(teamKey) != null)
				{
					_pBattleData.MilitarySaintLevel = FightingRecordController.Instance.LoadTeams(teamKey).playerSaintLevel;
					FightingRecordController.isPlayModeChallenger = 
						(FightingRecordController.Instance.LoadTeams(teamKey).playerName == _pBattleData.playerName)
						? true : false;
				}
			}
			else
			{
				// A skill demo always uses saint level 1; otherwise the player's own level
				// applies.
				if(CharacterSkillDemo.instance.isActive)
					_pBattleData.MilitarySaintLevel = 1;
				else
					_pBattleData.MilitarySaintLevel = Game.GameApp.Instance.SelfData.MilitarySaintLevel;
			}
			
			if(Pvp.active)
			{
				if(!GameSettings.IsDemoMode)
				{
					if(FightingRecordController.isPlayMode)
					{
						if(Pvp.IsOneByOne)
						{
							// A one-by-one replay rebuilds only the three fighters from the saved
							// team; equipment is left as it was stored.
							var cards = new List<Card>();
							var teamKey = FightingRecordController.Instance.replayTeamKey.GetHashCode();

							if(FightingRecordController.Instance.LoadTeams(teamKey) != null)
							{
								cards.Add(FightingRecordController.Instance.LoadTeams(teamKey).playerMembers[0]);
								cards.Add(FightingRecordController.Instance.LoadTeams(teamKey).playerMembers[1]);
								cards.Add(FightingRecordController.Instance.LoadTeams(teamKey).playerMembers[2]);
								
								// Taking three cards and adding one null slot gives a four-entry
								// character array.
								_pBattleData.Characters = cards.GetRange(0, 3).Concat(new Card[1]).ToArray();
								FightingFormula.CalculateCard = cards;
							}
						}
					}
					else
					{
						// The card list uses the layout that the slicing below expects: fighters
						// first (3, or 6 in cross PvP), then four equipment slots from index 3.
						// The current group is the default; some modes replace it.
						var cards = Game.GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId];
						
						if(Pvp.IsExpedition)
						{
							cards = Game.GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID];
						} 
						else if(Pvp.IsMoneyMoney)
						{
							cards = Game.GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId];
						}
						
						else if(Pvp.IsRealTime)
						{
							// Real-time PvP takes its three fighters from the card table and pads
							// four nulls, giving 7 entries: Characters becomes [c0,c1,c2,null] and
							// Equipments four nulls.
							cards = new List<Card>();
							
							cards.Add(CrossSceneDataModel.Instance.cardTable["playerMainCard"]);
							cards.Add(CrossSceneDataModel.Instance.cardTable["playerSndCard"]);
							cards.Add(CrossSceneDataModel.Instance.cardTable["playerTrdCard"]);
							
							cards.Add(null);
							cards.Add(null);
							cards.Add(null);
							cards.Add(null);
						} 
						else if(Pvp.IsCrossPvp)
						{
							// Cross PvP adds three reserve fighters after the front three, then
							// one null, for 7 entries in all.
							cards = new List<Card>();
							
							cards.Add(CrossSceneDataModel.Instance.cardTable["playerMainCard"]);
							cards.Add(CrossSceneDataModel.Instance.cardTable["playerSndCard"]);
							cards.Add(CrossSceneDataModel.Instance.cardTable["playerTrdCard"]);
							
							cards.Add(CrossSceneDataModel.Instance.cardTable["playerfourthCard"]);
							cards.Add(CrossSceneDataModel.Instance.cardTable["playerfifthCard"]);
							cards.Add(CrossSceneDataModel.Instance.cardTable["playersixthCard"]);
							
							cards.Add(null);
						} else if(Pvp.IsEscort)
						{
							// Escort uses the first three contingent card IDs; an ID missing from
							// the album leaves that slot null, and four nulls follow.
							cards = new List<Card>();
							if (Game.GameApp.Instance.SelfData.CardAlbum.ContainsKey(Game.GameApp.Instance.SelfData.ContingentCardIDList[0]))
							{
								cards.Add(Game.GameApp.Instance.SelfData.CardAlbum[Game.GameApp.Instance.SelfData.ContingentCardIDList[0]]);
							}
							else
							{
								cards.Add(null);
							}
							if (Game.GameApp.Instance.SelfData.CardAlbum.ContainsKey(Game.GameApp.Instance.SelfData.ContingentCardIDList[1]))
							{
								cards.Add(Game.GameApp.Instance.SelfData.CardAlbum[Game.GameApp.Instance.SelfData.ContingentCardIDList[1]]);
							}
							else
							{
								cards.Add(null);
							}
							if (Game.GameApp.Instance.SelfData.CardAlbum.ContainsKey(Game.GameApp.Instance.SelfData.ContingentCardIDList[2]))
							{
								cards.Add(Game.GameApp.Instance.SelfData.CardAlbum[Game.GameApp.Instance.SelfData.ContingentCardIDList[2]]);
							}
							else
							{
								cards.Add(null);
							}
							cards.Add(null);
							cards.Add(null);
							cards.Add(null);
							cards.Add(null);
						} 
						
						// Example with 7 cards in cross PvP: Characters gets indices 0 to 5 plus a
						// null slot (7 entries), while Equipments always takes indices 3 to 6.
						_pBattleData.Characters = cards.GetRange(0, Pvp.IsCrossPvp ? 6 : 3).Concat(new Card[1]).ToArray();
						_pBattleData.Equipments = cards.GetRange(3, 4).ToArray();
						
						FightingFormula.CalculateCard = cards;
					}
				}
				
				if(Pvp.opponent != null)
				{
					// The opponent's card list must hold at least 7 entries, or the equipment
					// range throws; their team is sliced the same way as the player's.
					var cards = Pvp.opponent.cards.ToList();
					
					pvpBattleData = new BattleInputData();
					pvpBattleData.Characters = cards.GetRange(0, Pvp.IsCrossPvp ? 6 : 3).Concat(new Card[1]).ToArray();
					pvpBattleData.Equipments = cards.GetRange(3, 4).ToArray();
					pvpBattleData.MilitarySaintLevel = Pvp.opponent.militarySaintLevel;
				}
			}else if(CharacterSkillDemo.instance.isActive)
			{
				// A skill demo fights with the demo card alone; the two nulls pad the three front
				// slots.
				List<Card> cards = new List<Card>();
				cards.Clear();
				cards.Add(CharacterSkillDemo.instance.defaultCard);
				cards.Add(null);
				cards.Add(null);
				_pBattleData.Characters = cards.GetRange(0, 3).Concat(new Card[1]).ToArray();
				FightingFormula.CalculateCard = cards;
			}
		}
		// The fallback input has four empty character and equipment slots, so the index loops
		// below stay in range.
		if(_pBattleData == null)
		{
			_pBattleData = new BattleInputData();
			_pBattleData.Characters = new Card[4];
			_pBattleData.Equipments = new Card[4];
		}
		if(_pBattleData.helperInfo == null)
		{
			_pBattleData.helperInfo = new ContactInfo();
		}
		// If PvP found no opponent, the opponent data points at the same object as the player's
		// own data.
		if(Pvp.active && pvpBattleData == null)
		{
			Debug.Log("pvp self");
			pvpBattleData = _pBattleData;
		}
		
		// With the static pvp flag set, outside real-time and cross PvP, a fresh input is built:
		// the level comes from RealTimePvp, the only fighter is the first card of the current
		// group, and opponent data is cleared.
		if(TELRIRELMainController.pvp && !Pvp.IsRealTime && !Pvp.IsCrossPvp)
		{
			_pBattleData = new BattleInputData();
			_pBattleData.LevelID = RealTimePvp.levelId;
			_pBattleData.playerName = PlayerData.Instance.Name;
			_pBattleData.Characters = new Card[]{PlayerData.Instance.CardGroupDataList[PlayerData.Instance.CurrentGroupID][0], null, null, null};
			_pBattleData.Equipments = new Card[4];
			_pBattleData.helperInfo = new ContactInfo();
			
			pvpBattleData = null;
		}
		
		// Legend PVE always fights with the first three cards of the legend group, whatever team
		// was built above, and clears opponent data.
		if(LegendPVEManager.Instance.isLegendPVE)
		{
			if(_pBattleData.Characters == null)
			{
				_pBattleData.Characters = new Card[]{
					PlayerData.Instance.CardGroupDataList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][0], 
					PlayerData.Instance.CardGroupDataList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][1],
					PlayerData.Instance.CardGroupDataList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][2], 
					null};
			}
			else
			{
				_pBattleData.Characters[0] = PlayerData.Instance.CardGroupDataList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][0];
				_pBattleData.Characters[1] = PlayerData.Instance.CardGroupDataList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][1];
				_pBattleData.Characters[2] = PlayerData.Instance.CardGroupDataList[LegendPVEManager.Instance.LEGEND_GROUP_INDEX][2];
			}
			
			pvpBattleData = null;
		}
		
		// The editor setup applies when asked for or when no level was set; an assigned level ID
		// wins over the editor's level.
		if(_pTestMode.UseEditorSetting || _pBattleData.LevelID == 0)
		{
			_pBattleData.LevelID = (assignedLevelID != 0) ? assignedLevelID : _pTestMode.edLevelID;
			for (int i = 0; i != 4; ++i)
			{
				// Only positive editor IDs replace a slot, with a new card; IDs of zero keep what
				// is already there.
				if(_pTestMode.edCharacterCard[i] > 0)
				{
					this._pBattleData.Characters[i] = new Card();
					this._pBattleData.Characters[i].Info = new CardInfo();
					this._pBattleData.Characters[i].Level = _pTestMode.edPCLv;
					this._pBattleData.Characters[i].Info.ID = _pTestMode.edCharacterCard[i];
				}
				if(_pTestMode.edEquipCard[i] > 0)
				{
					this._pBattleData.Equipments[i] = new Card();
					this._pBattleData.Equipments[i].Info = new CardInfo();
					this._pBattleData.Equipments[i].Info.ID = _pTestMode.edEquipCard[i];
				}
			}
			// The round packs the level and the last two digits of the editor round: level 12 with
			// round 305 gives 1200 + 5 = 1205.
			_iRound = _pTestMode.edLevelID * 100 + _pTestMode.edRound % 100;
			_pTestMode.TestMode = true;
		}
		else
		{
			if(assignedLevelID != 0)
			{
				_pBattleData.LevelID = assignedLevelID;
			}
			_pTestMode.TestMode = false;
		}
		
		// Monster scaling applies only to normal PVE levels present in the level table: not
		// tutorial, guild battle or PvP.
		if (!IsTutorialMode 
			&& !Game.GameApp.Instance.SelfData.IsGuildBattle && !Pvp.active
					 && CommonData.Instance.LevelTable.Data.ContainsKey( _pBattleData.LevelID ))
		{
			_fMonAttrRate = 1.0f;
			float K1 = GameSettings.Instance.PVEPowerBonus(0);
			float K2 = GameSettings.Instance.PVEPowerBonus(1);
			float K3 = GameSettings.Instance.PVEPowerBonus(2);
			int dest = CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_Difficulty;
			for (int i = 0; i < 3; ++i)
			{
				// An empty front slot sets the rate straight to the bonus limit and ends the loop.
				if (_pBattleData.Characters[i] == null) {
					_fMonAttrRate = GameSettings.Instance.PVEPowerBonusLimit;
					break;
				}
				int power = FightingFormula.GetCardPower(_pBattleData.Characters[i], _pBattleData.Characters.ToList(), _pBattleData.MilitarySaintLevel, true).TotalPower;
				// A fighter whose power reaches the level's difficulty leaves the rate as it is.
				if (dest <= power)
					continue;
				// Example: difficulty 1200 and power 1000 give rate 0.2, so the factor is K1*0.04
				// + K2*0.2 + K3; the factors of all three fighters multiply together.
				float rate = ((float)dest - power) / power;
				_fMonAttrRate *= K1 * rate * rate + K2 * rate + K3;
			}
			// However large the product grows, the final rate is capped at the bonus limit.
			_fMonAttrRate = Mathf.Min(_fMonAttrRate, GameSettings.Instance.PVEPowerBonusLimit);
		}
		
		
		// Switching fighters uses the PvP cooldown in PvP and the normal one otherwise; the friend
		// timings come from their own settings.
		_fChangePlayerCDMaxTime = Pvp.active ? GameSettings.Instance.CDTime("change_pvp") : GameSettings.Instance.CDTime("change");
		_fFriendFightCDMaxTime = GameSettings.Instance.CDTime("friend_in");
		_fFriendFightOutTime = GameSettings.Instance.CDTime("friend_out");
		
		// Skill level 0 supplies the normal skill's cooldown; in a skill demo every cooldown is
		// zero, so skills can be tried again at once.
		for(int i = 0, count = _fSkillCDMaxTimes.Length; i < count; ++ i)
		{
			if(_pBattleData.Characters[i] != null && _pBattleData.Characters[i].GetSkillLevelInfo(0) != null)
			{
				if(!CharacterSkillDemo.instance.isActive)
					_fSkillCDMaxTimes[i] = _pBattleData.Characters[i].GetSkillLevelInfo(0).m_CooldownTime;
				else
					_fSkillCDMaxTimes[i] = 0;
			}
		}
		
		for(int i = 0, count = _fSkillSP.Length; i < count; ++ i)
		{
			if(_pBattleData.Characters[i] != null && _pBattleData.Characters[i].GetSkillLevelInfo(0) != null)
			{
				// A slot counts as energy-using when its skill's energy cost is nonzero.
				_fSkillSP[i] = _pBattleData.Characters[i].GetSkillLevelInfo(0).m_EnergyCost != 0;
			}
		}
		
		// Skill level 2 is the fever skill; its cooldown and energy flag follow the same rules as
		// the normal skill.
		for(int i = 0, count = _fFeverSkillCDMaxTimes.Length; i < count; ++ i)
		{
			if(_pBattleData.Characters[i] != null && _pBattleData.Characters[i].GetSkillLevelInfo(2) != null)
			{
				if(!CharacterSkillDemo.instance.isActive)
					_fFeverSkillCDMaxTimes[i] = _pBattleData.Characters[i].GetSkillLevelInfo(2).m_CooldownTime;
				else
					_fFeverSkillCDMaxTimes[i] = 0;
			}
		}
		
		for(int i = 0, count = _fFeverSkillSP.Length; i < count; ++ i)
		{
			if(_pBattleData.Characters[i] != null && _pBattleData.Characters[i].GetSkillLevelInfo(2) != null)
			{
				_fFeverSkillSP[i] = _pBattleData.Characters[i].GetSkillLevelInfo(2).m_EnergyCost != 0;
			}
		}
		
		for(int i = 0, count = _sSkillName.Length; i < count; ++ i)
		{
			if(_pBattleData.Characters[i] != null && _pBattleData.Characters[i].GetSkillLevelInfo(0) != null)
			{
				_sSkillName[i] = CommonData.Instance.TranslatedString(_pBattleData.Characters[i].GetSkillLevelInfo(0).m_NameID);
			}
		}
		
		// Only cross PvP has reserves; their skill names come from character slots 3 to 5.
		if(Pvp.IsCrossPvp)
		{
			for(int i = 0, count = _sAlterSkillName.Length; i < count; ++i)
			{
				if(_pBattleData.Characters[i + 3] != null && _pBattleData.Characters[i + 3].GetSkillLevelInfo(0) != null)
				{
					_sAlterSkillName[i] = CommonData.Instance.TranslatedString(_pBattleData.Characters[i + 3].GetSkillLevelInfo(0).m_NameID);
				}
			}
		}
		
		for(int i = 0;i < 3;++i)
		{
			if(_pBattleData.Characters[i] != null && CommonData.Instance.SkillIconTable.Data.ContainsKey(_pBattleData.Characters[i].Info.m_SkillIDs[0]))
			{
				// Each icon is loaded from the icon folder and made round; index 1 keeps a gray
				// copy of the round icon.
				string texname = "Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[_pBattleData.Characters[i].Info.m_SkillIDs[0]].m_sSkillIcon;
				_pSkill1Icons[i,0] = Resources.Load(texname) as Texture2D;
				_pSkill1Icons[i,0] = UITextureEffect.GenerateCircleTexture(_pSkill1Icons[i,0]);
				_pSkill1Icons[i,1] = UITextureEffect.GenerateGrayTexture(_pSkill1Icons[i,0]);
			}
			
			// Any exception while loading the fever icon is caught and discarded, so that slot's
			// fever icon pair keeps its previous value.
			try
			{
				if(_pBattleData.Characters[i] != null && CommonData.Instance.SkillIconTable.Data.ContainsKey(_pBattleData.Characters[i].Info.m_SkillIDs[2]))
				{
					string texname = "Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[_pBattleData.Characters[i].Info.m_SkillIDs[2]].m_sSkillIcon;
					_pSkill2Icons[i,0] = Resources.Load(texname) as Texture2D;
					_pSkill2Icons[i,0] = UITextureEffect.GenerateCircleTexture(_pSkill2Icons[i,0]);
					_pSkill2Icons[i,1] = UITextureEffect.GenerateGrayTexture(_pSkill2Icons[i,0]);
				}
			}
			catch
			{
			}
		}
		
		if(Pvp.IsCrossPvp)
		{
			// Reserve icons for slots 3 to 5 are stored at indices 0 to 2 of the reserve icon
			// arrays.
			for(int i = 3;i < 6;++i)
			{
				if(_pBattleData.Characters[i] != null && CommonData.Instance.SkillIconTable.Data.ContainsKey(_pBattleData.Characters[i].Info.m_SkillIDs[0]))
				{
					string texname = "Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[_pBattleData.Characters[i].Info.m_SkillIDs[0]].m_sSkillIcon;
					_pAlterSkill1Icons[i - 3, 0] = Resources.Load(texname) as Texture2D;
					_pAlterSkill1Icons[i - 3, 0] = UITextureEffect.GenerateCircleTexture(_pAlterSkill1Icons[i - 3, 0]);
					_pAlterSkill1Icons[i - 3, 1] = UITextureEffect.GenerateGrayTexture(_pAlterSkill1Icons[i - 3, 0]);
				}
				
				try
				{
					if(_pBattleData.Characters[i] != null && CommonData.Instance.SkillIconTable.Data.ContainsKey(_pBattleData.Characters[i].Info.m_SkillIDs[2]))
					{
						string texname = "Texture/Icon/" + CommonData.Instance.SkillIconTable.Data[_pBattleData.Characters[i].Info.m_SkillIDs[2]].m_sSkillIcon;
						_pAlterSkill2Icons[i - 3, 0] = Resources.Load(texname) as Texture2D;
						_pAlterSkill2Icons[i - 3, 0] = UITextureEffect.GenerateCircleTexture(_pAlterSkill2Icons[i - 3, 0]);
						_pAlterSkill2Icons[i - 3, 1] = UITextureEffect.GenerateGrayTexture(_pAlterSkill2Icons[i - 3, 0]);
					}
				}
				catch
				{
				}
			}
		}
		
		// When slot 1 is empty but slot 2 holds a card, the card is moved down with CopyTo and
		// slot 2 is cleared, so the fighters stay contiguous; its timings, flags, name and icons
		// move with it.
		if(_pBattleData != null && _pBattleData.Characters[1] == null && _pBattleData.Characters[2] != null)
		{
			_pBattleData.Characters[2].CopyTo(ref _pBattleData.Characters[1]);
			_pBattleData.Characters[2] = null;
			_fSkillCDMaxTimes[1] = _fSkillCDMaxTimes[2];
			_fSkillSP[1] = _fSkillSP[2];
			_fFeverSkillCDMaxTimes[1] = _fFeverSkillCDMaxTimes[2];
			_fFeverSkillSP[1] = _fFeverSkillSP[2];
			_sSkillName[1] = _sSkillName[2];
			_pSkill1Icons[1,0] = _pSkill1Icons[2,0];
			_pSkill1Icons[1,1] = _pSkill1Icons[2,1];
			_pSkill2Icons[1,0] = _pSkill2Icons[2,0];
			_pSkill2Icons[1,1] = _pSkill2Icons[2,1];
		}
		
		// The opponent team gets the same move of slot 2 into slot 1, but there is no per-slot
		// data to carry over.
		if(pvpBattleData != null && pvpBattleData.Characters[1] == null && pvpBattleData.Characters[2] != null)
		{
			pvpBattleData.Characters[2].CopyTo(ref pvpBattleData.Characters[1]);
			pvpBattleData.Characters[2] = null;
		}
		
		GameSettings.SkipFightingLoadingBtn = true;
		
		GameSettings.AsyncLoadCount = 0;
		// The async load count is set only in plain PVE; tutorials and both PvP flags keep it at
		// zero.
		if(!IsTutorialMode && !Pvp.active && !pvp)
			GameSettings.AsyncLoadCount = GameSettings.AsyncLoadNum;
		
		if(!GameController.IsConnected)
			Game.GameApp.IsControllerMenuShowed = false;
		
		if(autoFightingLock)
		{
			string error = string.Empty;
			// The lock icon is hidden when auto-fighting is allowed; the error text is not used
			// here.
			if(CanAutoFighting(1, ref error))
			{
				autoFightingLock.transform.FindChild("Lock").gameObject.SetActive(false);
			}
			else
			{
				autoFightingLock.transform.FindChild("Lock").gameObject.SetActive(true);
			}
		}
		
		
		// Low-end mode 2 caps the frame rate at 40 and mode 3 at 20; any other value leaves it
		// unchanged.
		if(Game.GameApp.lowEndMode == 2)
			Application.targetFrameRate = 40;
		else if(Game.GameApp.lowEndMode == 3)
			Application.targetFrameRate = 20;
		
		if(IsLowEndLevel)
			Game.GameApp.lowEnd = true;
		else
			Game.GameApp.lowEnd = false;
		
		// The loading state is enabled from the fade-in's callback rather than here.
		CameraFadeInOut.Instance.FadeIn(() => _pLoadingState.enabled = true);
		
		IsNSupportCD = false;
		IsDSupportCD = false;
		IsSSupportCD = false;
		// Clear empties the old dictionary object itself, so other holders of it see it empty too,
		// before the field gets a new one.
		SupportChar.Clear();
		SupportChar = new Dictionary<string, bool>();
		
		// The static assigned level ID, already read above, is cleared two frames later so that a
		// later battle does not pick it up.
		CDaemon.CallAfterFrames(2, () => {TELRIRELMainController.assignedLevelID = 0;});
		CommandLine.commandHandler += CommandHandler;
		if (Debug.isDebugBuild)
		{
			// In debug builds, holding K kills all while this controller exists; holding Ctrl as
			// well changes the second argument.
			CDaemon.WhileCall(() => this != null, () => {
				if (Input.GetKey(KeyCode.K)) {
					KillAll(false, Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl));
				}
			});
		}
		
		// Outside PvP the time-scale button shows no text.
		if(!Pvp.active)
			timeScaleLabel.text = string.Empty;
		
		UIButtonRecordTable.Instance.initial();
	}
}
