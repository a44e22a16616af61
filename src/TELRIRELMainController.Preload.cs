/*
 * Builds the list of asset paths a battle must load ahead of time, and creates enemy objects in
 * advance and keeps them in pools. PreloadEnemy gathers enemies from the level's common list, the
 * current round's enemy group and the level's actor group, and hands each to _PreloadOneEnemy.
 * _PreloadOneEnemy adds the model, icon, animation, skill, summon and item paths for one monster,
 * and recurses into summoned monsters. GenerateEnemiesInfoMap fills _allEnemiesInfo and
 * _allZakoInfo with how many copies of each enemy to build. PreCreateEnemiesCount and the
 * PreCreateEnemies coroutine then read those maps, so they should run after it.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;


public partial class TELRIRELMainController : MonoBehaviour {

	/// <summary>
	/// Appends to the caller's list and does not remove duplicates. A monster that is both a common
	/// enemy and in a round group has its paths added twice.
	/// </summary>
	public void PreloadEnemy(List<string> preload_list) {
		for (int i = 0; i != CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_CommonEnemyList.Length; ++i) {
			int zako_id = CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_CommonEnemyList[i].m_ID;
			int ai_id = CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_CommonEnemyList[i].m_AI;
			_PreloadOneEnemy(preload_list, zako_id, ai_id, 0);

			// Gives every common enemy ID an empty pool list now, so later lookups in _pEnemyPools
			// by that ID find a key even if PreCreateZakoEnemy never ran for it.
			if (!_pEnemyPools.ContainsKey(zako_id))
				_pEnemyPools.Add(zako_id, new List<GameObject>());
		}

		// Only the current round (_iRound) is scanned here, while GenerateEnemiesInfoMap looks at
		// up to ten rounds.
		int round_id = CommonData.Instance.RoundTable.Data[_iRound].m_EnemyGroupID;
		if (CommonData.Instance.EnemyTable.Data.ContainsKey(round_id)) {
			// The entries are copied into a new list so that removals made by the escort filter
			// below leave the table's own list as it was.
			List<EnemyInfo> _enemyInfo = new List<EnemyInfo>();
			_enemyInfo.AddRange(CommonData.Instance.EnemyTable.Data[round_id]);
			if (Pvp.IsEscort) {
				// The j-th comma-separated entry of "EscortNum" pairs with the j-th key in the
				// BodyGuardTable key enumeration. The string therefore needs at least as many
				// entries as the table has keys, and each entry must be an integer for int.Parse.
				string[] escortArray = CrossSceneDataModel.Instance.stringTable["EscortNum"].Split(',');
				List<int> escortIndex = new List<int>(CommonData.Instance.BodyGuardTable.Data.Keys);
				// Walks backwards so that RemoveAt(i) does not shift the entries that have not
				// been visited yet.
				for (int i = _enemyInfo.Count - 1; i >= 0; i--) {
					if (_enemyInfo[i].m_MonsterID == 9040100) // 车辆始终出现
						continue;
					bool isInBodyGuardTable = false;
					for (int j = 0; j < escortIndex.Count; j++) {
						if (_enemyInfo[i].m_MonsterID == CommonData.Instance.BodyGuardTable.Data[escortIndex[j]].m_MonsterID) {
							isInBodyGuardTable = true;
							// A count above zero replaces m_Num, and zero or less drops the enemy.
							// For example, "3,0" sets the first bodyguard's count to 3 and removes
							// the second.
							if (int.Parse(escortArray[j]) > 0)
								_enemyInfo[i].m_Num = int.Parse(escortArray[j]);
							else
								_enemyInfo.RemoveAt(i);
							// If the enemy was just removed, isInBodyGuardTable is true, so the
							// check below short-circuits before it reads _enemyInfo[i] again.
							break;
						}
					}
					if (!isInBodyGuardTable && _enemyInfo[i].m_SceneObjType == 0) // 默认不出现普通怪物
						_enemyInfo.RemoveAt(i);
				}
			}
			// Bosses add the hand marker effect and scene objects (type above zero) add the
			// destroy effect. Neither is checked for duplicates.
			foreach (EnemyInfo enemy in _enemyInfo) {
				_PreloadOneEnemy(preload_list, enemy.m_MonsterID, enemy.m_AI, enemy.m_SceneObjType);
				if (enemy.m_Boss > 0)
					preload_list.Add("SFX/mark_hand");
				if (enemy.m_SceneObjType > 0)
					preload_list.Add("SFX/ui_object_destroy");
			}
		}
		//Actor!!
		int actor_group = CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_ActorGroupID;
		// The actor group is preloaded the same way as round enemies, but the escort filter is not
		// applied to it.
		if (CommonData.Instance.EnemyTable.Data.ContainsKey(actor_group)) {
			List<EnemyInfo> enemy_list = CommonData.Instance.EnemyTable.Data[actor_group];
			foreach (EnemyInfo enemy in enemy_list) {
				_PreloadOneEnemy(preload_list, enemy.m_MonsterID, enemy.m_AI, enemy.m_SceneObjType);
				if (enemy.m_Boss > 0)
					preload_list.Add("SFX/mark_hand");
				if (enemy.m_SceneObjType > 0)
					preload_list.Add("SFX/ui_object_destroy");
			}
		}

		// The round's background music is skipped in low-memory mode.
		if (!GameSettings.LowMemoryMode)
			preload_list.Add(ABAssetModel.MergePath("Sound/bgm/", CommonData.Instance.RoundTable.Data[_iRound].m_BGM));
	}

	/// <summary>
	/// type picks the model source. 0 loads the model from "Model/" plus its icon texture if there
	/// is an art entry, 1 and 3 load from "ScenePageData/", and any other value loads no model,
	/// though poses, AI, skills and items are still gathered.
	/// </summary>
	public void _PreloadOneEnemy(List<string> preload_list, int mon_id, int ai_id = 0, int type = 0) {
		if (!CommonData.Instance.MonsterTable.Data.ContainsKey(mon_id))
			return;
		MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[mon_id];
		if (type == 0) {
			preload_list.Add(ABAssetModel.MergePath("Model/", mon_info.m_ModelName));
			if (CommonData.Instance.MonsterArtTable.Data.ContainsKey(mon_info.m_ModelName)) {
				MonsterArt mon_art = CommonData.Instance.MonsterArtTable.Data[mon_info.m_ModelName];
				preload_list.Add(ABAssetModel.MergePath("Texture/Icon/", mon_art.m_TextureName));
			}
		} else if (type == 1 || type == 3) {
			preload_list.Add(ABAssetModel.MergePath("ScenePageData/", mon_info.m_ModelName));
		}

		// A PoseID of zero or less means the monster has no pose list to preload.
		if (mon_info.m_PoseID > 0) {
			List<string> pose_list = CommonData.Instance.PoseTable.GetPoseList(mon_info.m_PoseID);
			PreloadAnimation(preload_list, pose_list);
		}

		// Each AI state can add the buff effect, and summon states name an enemy group whose
		// members are preloaded by calling this method again.
		if (CommonData.Instance.AITable.Data.ContainsKey(ai_id)) {
			AIEntry cur_ai = CommonData.Instance.AITable.Data[ai_id];
			foreach (int state_id in cur_ai.m_vAIStateID) {
				if (!CommonData.Instance.AIStateTable.Data.ContainsKey(state_id))
					continue;
				if (CommonData.Instance.AIStateTable.Data[state_id].m_bEffect)
					preload_list.Add("SFX/buff03");
				// States that are not summons stop here, after their effect check.
				if (!CommonData.Instance.AIStateTable.Data[state_id].IsSummon())
					continue;
				// For summon states m_iParam is the enemy group ID looked up in EnemyTable.
				int summon_group = CommonData.Instance.AIStateTable.Data[state_id].m_iParam;
				if (!CommonData.Instance.EnemyTable.Data.ContainsKey(summon_group))
					continue;
				List<EnemyInfo> enemy_list = CommonData.Instance.EnemyTable.Data[summon_group];
				foreach (EnemyInfo enemy in enemy_list)
					_PreloadOneEnemy(preload_list, enemy.m_MonsterID, enemy.m_AI, enemy.m_SceneObjType);
			}
		}
		// Scene objects with a special entry also preload their destroy sound. The path is joined
		// with "+" rather than MergePath.
		if (CommonData.Instance.SceneSpecialTable.Data.ContainsKey(mon_info.m_ModelName))
		{
			SceneSpecial cur_ss = CommonData.Instance.SceneSpecialTable.Data[mon_info.m_ModelName];
			preload_list.Add("Sound/SE/" + cur_ss.m_sDestroySound);
		}
		// The first of two skill slots. Buff, debuff, DOT and summon functions each load their
		// effect from sParameter.
		SkillLvInfo skill = CommonData.Instance.SkillLvTable.GetLvInfo(mon_info.m_SkillId, mon_info.m_SkillLv);
		if (skill != null) {
			for (int i = 0; i < skill.m_Function.Length; i++) {
				if (skill.m_Function[i].IsBuffSkill() || skill.m_Function[i].IsDeBuffSkill() || skill.m_Function[i].IsDOTSkill() || skill.m_Function[i].IsSummonSkill()) {
					preload_list.Add(ABAssetModel.MergePath("SFX/", skill.m_Function[i].sParameter));
				}
				// For summon functions parameter[1] is taken as the summoned monster ID. It is
				// preloaded with AI 0 and type 0, so only its "Model/" path is added.
				if (skill.m_Function[i].IsSummonSkill())
					_PreloadOneEnemy(preload_list, skill.m_Function[i].parameter[1], 0, 0);
			}
		}

		// The second skill slot is handled the same way as the first.
		skill = CommonData.Instance.SkillLvTable.GetLvInfo(mon_info.m_SkillId1, mon_info.m_SkillLv1);
		if (skill != null) {
			for (int i = 0; i < skill.m_Function.Length; i++) {
				if (skill.m_Function[i].IsBuffSkill() || skill.m_Function[i].IsDeBuffSkill() || skill.m_Function[i].IsDOTSkill() || skill.m_Function[i].IsSummonSkill()) {
					preload_list.Add(ABAssetModel.MergePath("SFX/", skill.m_Function[i].sParameter));
				}
				if (skill.m_Function[i].IsSummonSkill())
					_PreloadOneEnemy(preload_list, skill.m_Function[i].parameter[1], 0, 0);
			}
		}
		// Each battle item adds both its effect and its treasure model.
		if (CommonData.Instance.BattleItemTable.Data.ContainsKey(mon_info.m_BattleItem)) {
			List<BattleItem> items = CommonData.Instance.BattleItemTable.Data[mon_info.m_BattleItem];
			for (int i = 0; i < items.Count; i++) {
				preload_list.Add(ABAssetModel.MergePath("SFX/", items[i].m_sSFXName));
				preload_list.Add(ABAssetModel.MergePath("Treasure/", items[i].m_sModelName));
			}
		}
	}

	/// <summary>
	/// Empty: there is nothing to preload for a loaded game.
	/// </summary>
	public void PreloadOnLoadGame(List<string> preload_list) {

	}

	/// <summary>
	/// Without a battle instance there are no drop lists, so nothing is added.
	/// </summary>
	public void PreloadDropBox(List<string> preload_list) {
		if (_pBattleInstance == null)
			return;

		// The five quality levels 0 to 4 each map to one box effect, added once thanks to the
		// Contains check. Any other quality adds no effect.
		foreach (Game.Instance.DropInfo info in _pBattleInstance.ChestDropList) {
			if (info != null && CommonData.Instance.CardInfoTable.Data.ContainsKey(info.m_CardID)) {
				CardInfo card = CommonData.Instance.CardInfoTable.Data[info.m_CardID];
				// Monster entry 2 gives the card model for every chest drop, whatever the card is.
				int monster_id = 2; //默认是Neko
				switch (card.Quality) {
				case 0:
					if (!preload_list.Contains("SFX/box_card_white"))
						preload_list.Add("SFX/box_card_white");
					break;
				case 1:
					if (!preload_list.Contains("SFX/box_card_green"))
						preload_list.Add("SFX/box_card_green");
					break;
				case 2:
					if (!preload_list.Contains("SFX/box_card_blue"))
						preload_list.Add("SFX/box_card_blue");
					break;
				case 3:
					if (!preload_list.Contains("SFX/box_card_purple"))
						preload_list.Add("SFX/box_card_purple");
					break;
				case 4:
					if (!preload_list.Contains("SFX/box_card_gold"))
						preload_list.Add("SFX/box_card_gold");
					break;
				}
				// These paths are added once per chest drop with no duplicate check. Five chest
				// drops add the model and the render effect five times.
				if (CommonData.Instance.MonsterTable.Data.ContainsKey(monster_id)) //card model always monster_id Neko
				{
					MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[monster_id];
					preload_list.Add(ABAssetModel.MergePath("ScenePageData/", mon_info.m_ModelName));
					preload_list.Add(ABAssetModel.MergePath("SFX/", "box_card_rander"));

					// GetPoseList is called even when m_PoseID is zero, unlike the PoseID > 0
					// check in _PreloadOneEnemy.
					List<string> pose_list = CommonData.Instance.PoseTable.GetPoseList(mon_info.m_PoseID);
					PreloadAnimation(preload_list, pose_list);
				}
			}
		}
		// Mob drops and random mob drops add only the quality effect and no card model.
		foreach (Game.Instance.DropInfo info in _pBattleInstance.MobDropList) {
			if (info != null && CommonData.Instance.CardInfoTable.Data.ContainsKey(info.m_CardID)) {
				CardInfo card = CommonData.Instance.CardInfoTable.Data[info.m_CardID];
				switch (card.Quality) {
				case 0:
					if (!preload_list.Contains("SFX/box_card_white"))
						preload_list.Add("SFX/box_card_white");
					break;
				case 1:
					if (!preload_list.Contains("SFX/box_card_green"))
						preload_list.Add("SFX/box_card_green");
					break;
				case 2:
					if (!preload_list.Contains("SFX/box_card_blue"))
						preload_list.Add("SFX/box_card_blue");
					break;
				case 3:
					if (!preload_list.Contains("SFX/box_card_purple"))
						preload_list.Add("SFX/box_card_purple");
					break;
				case 4:
					if (!preload_list.Contains("SFX/box_card_gold"))
						preload_list.Add("SFX/box_card_gold");
					break;
				}
			}
		}
		foreach (Game.Instance.DropInfo info in _pBattleInstance.RandomMobDropList) {
			if (info != null && CommonData.Instance.CardInfoTable.Data.ContainsKey(info.m_CardID)) {
				CardInfo card = CommonData.Instance.CardInfoTable.Data[info.m_CardID];
				switch (card.Quality) {
				case 0:
					if (!preload_list.Contains("SFX/box_card_white"))
						preload_list.Add("SFX/box_card_white");
					break;
				case 1:
					if (!preload_list.Contains("SFX/box_card_green"))
						preload_list.Add("SFX/box_card_green");
					break;
				case 2:
					if (!preload_list.Contains("SFX/box_card_blue"))
						preload_list.Add("SFX/box_card_blue");
					break;
				case 3:
					if (!preload_list.Contains("SFX/box_card_purple"))
						preload_list.Add("SFX/box_card_purple");
					break;
				case 4:
					if (!preload_list.Contains("SFX/box_card_gold"))
						preload_list.Add("SFX/box_card_gold");
					break;
				}
			}
		}
		//随机机械小怪如果大于1只的话 播放爆金币特效
		if (_pBattleInstance.RandomMobDropList.Count > 1) {
			// Added only when more than one random mob drop exists. With exactly one, this effect
			// comes only from a chest drop, if there is one.
			preload_list.Add(ABAssetModel.MergePath("SFX/", "box_card_rander"));
		}
	}

	public void PreloadAnimation(List<string> preload_list, List<string> pose_list) {
		GetAnimationAssetList(preload_list, pose_list);
	}


	/// <summary>
	/// For each pose name it reads the frames of each BSC data block and adds paths by block type.
	/// Take gives animations, Hit gives effects and sounds, SFX gives up to three effects, Sound
	/// gives voices plus one sound effect, and Cure and FlyItem give an effect and a sound. Other
	/// types add nothing.
	/// </summary>
	public static void GetAnimationAssetList(List<string> preload_list, List<string> pose_list) {
		foreach (string name in pose_list) {
			// Unknown names are skipped. Only non-empty ones are logged, so blank pose slots stay
			// silent.
			if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(name)) {
				if (!string.IsNullOrEmpty(name))
					Logger.Log("CharacterMaker BSC Not Found: " + name);
				continue;
			}

			BscFullData item = CommonData.Instance.BscData.mFullDataList[name];
			foreach (BscData bsc_item in item.mDataList) {
				if (bsc_item.mDataType == BscDataType.Take) {
					foreach (BscFrameData frame in bsc_item.mFrameDataList) {
						if (!string.IsNullOrEmpty(frame.SP1))
							preload_list.Add(ABAssetModel.MergePath("animation/", frame.SP1));
					}
				} else if (bsc_item.mDataType == BscDataType.Hit) {
					foreach (BscFrameData frame in bsc_item.mFrameDataList) {
						if (!string.IsNullOrEmpty(frame.SP1))
							preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP1));
						if (!string.IsNullOrEmpty(frame.SP3))
							preload_list.Add(ABAssetModel.MergePath("Sound/SE/", frame.SP3));
						// Frames that freeze the target (ICE) also need the freeze effect and its break
						// effect.
						if (frame.IP2 == (int) CHurtInfo.HurtState.ICE) {
							preload_list.Add("SFX/debuff_blockskill_freeze");
							preload_list.Add("SFX/debuff_blockskill_freeze_break");
						}
					}
				} else if (bsc_item.mDataType == BscDataType.SFX) {
					foreach (BscFrameData frame in bsc_item.mFrameDataList) {
						if (!string.IsNullOrEmpty(frame.SP1))
							preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP1));
						if (!string.IsNullOrEmpty(frame.SP2))
							preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP2));
						if (!string.IsNullOrEmpty(frame.SP3))
							preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP3));
					}
				} else if (bsc_item.mDataType == BscDataType.Sound) {
					foreach (BscFrameData frame in bsc_item.mFrameDataList) {
						if (!string.IsNullOrEmpty(frame.SP1))
							preload_list.Add(ABAssetModel.MergePath("Sound/voice/", frame.SP1));
						if (!string.IsNullOrEmpty(frame.SP2))
							preload_list.Add(ABAssetModel.MergePath("Sound/voice/", frame.SP2));
						if (!string.IsNullOrEmpty(frame.SP3))
							preload_list.Add(ABAssetModel.MergePath("Sound/voice/", frame.SP3));
						if (!string.IsNullOrEmpty(frame.SP4))
							preload_list.Add(ABAssetModel.MergePath("Sound/SE/", frame.SP4));
					}
				} else if (bsc_item.mDataType == BscDataType.Cure) {
					foreach (BscFrameData frame in bsc_item.mFrameDataList) {
						if (!string.IsNullOrEmpty(frame.SP1))
							preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP1));
						if (!string.IsNullOrEmpty(frame.SP3))
							preload_list.Add(ABAssetModel.MergePath("Sound/SE/", frame.SP3));
					}
				} else if (bsc_item.mDataType == BscDataType.FlyItem) {
					foreach (BscFrameData frame in bsc_item.mFrameDataList) {
						if (!string.IsNullOrEmpty(frame.SP1))
							preload_list.Add(ABAssetModel.MergePath("SFX/", frame.SP1));
						if (!string.IsNullOrEmpty(frame.SP3))
							preload_list.Add(ABAssetModel.MergePath("Sound/SE/", frame.SP3));
					}
				}
			}
		}
		// The filter runs over the whole list, so in low-memory mode it also removes "SFX/" and
		// "Sound/" paths that were added before this call, such as the enemy effects from
		// PreloadEnemy.
		if (GameSettings.LowMemoryMode) {
			//过滤到SFX和sound资源引用
			for (int i = 0; i < preload_list.Count; i++) {
				if (preload_list[i].Contains("SFX/") || preload_list[i].Contains("Sound/")) {
					preload_list.RemoveAt(i);
					// Steps back after a removal so the entry that moved into slot i is checked.
					// For ["Model/a","SFX/b","SFX/c"], i=1 removes "SFX/b", i goes back to 0 and
					// then to 1, "SFX/c" is removed, and ["Model/a"] is left.
					i--;
				}
			}
		}
	}

	/// <summary>
	/// Returns the total number of objects PreCreateEnemies will build. -1 means not yet computed.
	/// Once set, the value is cached, so changes made to the maps later are not reflected.
	/// </summary>
	public int PreCreateEnemiesCount() {
		if (_iAllTypeEnemiesCount == -1) {
			_iAllTypeEnemiesCount = 0;
			if (_allEnemiesInfo != null) {
				foreach (EnemyInfo i in _allEnemiesInfo.Keys) {
					_iAllTypeEnemiesCount += _allEnemiesInfo[i];
				}
			}
			if (_allZakoInfo != null) {
				foreach (LevelInfo.CommonEnemy i in _allZakoInfo.Keys) {
					_iAllTypeEnemiesCount += _allZakoInfo[i];
				}
			}
		}
		return _iAllTypeEnemiesCount;
	}

	/// <summary>
	/// Fills _allEnemiesInfo with up to ten consecutive rounds starting at the current one. It
	/// stops at the first round number missing from RoundTable, so with rounds 5 to 7 present and
	/// curround 5, three rounds are read.
	/// </summary>
	public void GenerateEnemiesInfoMap() {
		int curround = _iRound;
		// When loading a saved game for a real account, the round stored in PlayerPrefs replaces
		// _iRound. The stored value is used only if it exists.
		if (GameApp.Instance.SelfData.AccountID != "0" && IsLoadGame) {
			curround = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Mission_Round", curround);
		}

		for (int i = 0; i < 10; i++) {
			if (!CommonData.Instance.RoundTable.Data.ContainsKey(curround + i))
				break;
			int round_id = CommonData.Instance.RoundTable.Data[curround + i].m_EnemyGroupID;
			if (CommonData.Instance.EnemyTable.Data.ContainsKey(round_id)) {
				List<EnemyInfo> enemies = new List<EnemyInfo>();
				enemies.AddRange(CommonData.Instance.EnemyTable.Data[round_id]);
				if (Pvp.IsEscort) {
					string[] escortArray = CrossSceneDataModel.Instance.stringTable["EscortNum"].Split(',');
					List<int> escortIndex = new List<int>(CommonData.Instance.BodyGuardTable.Data.Keys);
					for (int j = enemies.Count - 1; j >= 0; j--) {
						if (enemies[j].m_MonsterID == 9040100) // 车辆始终出现
							continue;
						bool isInBodyGuardTable = false;
						for (int k = 0; k < escortIndex.Count; k++) {
							if (enemies[j].m_MonsterID == CommonData.Instance.BodyGuardTable.Data[escortIndex[k]].m_MonsterID) {
								isInBodyGuardTable = true;
								if (int.Parse(escortArray[k]) > 0)
									enemies[j].m_Num = int.Parse(escortArray[k]);
								else
									enemies.RemoveAt(j);
								break;
							}
						}
						if (!isInBodyGuardTable && enemies[j].m_SceneObjType == 0) // 默认不出现普通怪物
							enemies.RemoveAt(j);
					}
				}
				foreach (EnemyInfo enemy in enemies) {
					if (enemy.m_SceneObjType != 0)
						continue;
					// Copies per enemy are capped by the level's m_BornCondition. With m_Num 8 and
					// m_BornCondition 5, five are built.
					int instanceCount = Mathf.Min(enemy.m_Num, CommonData.Instance.LevelTable.FindLevelInfo(BattleData.LevelID).m_BornCondition);
					// Keys are EnemyInfo objects, so the same entry found again in a later round
					// keeps its first count.
					if (!_allEnemiesInfo.ContainsKey(enemy))
						_allEnemiesInfo.Add(enemy, instanceCount);
				}
			}
		}
		// Each common enemy gets a fixed six pooled copies.
		for (int i = 0; i != CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_CommonEnemyList.Length; ++i) {
			if (!_allZakoInfo.ContainsKey(CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_CommonEnemyList[i]))
				_allZakoInfo.Add(CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_CommonEnemyList[i], 6);
		}
	}
	/// <summary>
	/// Spreads creation over frames by yielding once per enemy type. progress gets that type's copy
	/// count, so the reported values add up to PreCreateEnemiesCount.
	/// </summary>
	public IEnumerator PreCreateEnemies(System.Action<int> progress, System.Action complete) {
		// In PvP nothing is built in advance, but complete is still called so the caller can
		// continue.
		if (pvp) {
			complete();
			yield break; // 不预先创建敌人
		}

		foreach (EnemyInfo enemy in _allEnemiesInfo.Keys) {
			for (int i = 0; i < _allEnemiesInfo[enemy]; i++) {
				PreCreateOneEnemy(enemy);
			}
			if (progress != null)
				progress(_allEnemiesInfo[enemy]);
			yield return null;
		}
		foreach (LevelInfo.CommonEnemy enemy in _allZakoInfo.Keys) {
			for (int i = 0; i < _allZakoInfo[enemy]; i++) {
				PreCreateZakoEnemy(enemy);
			}
			if (progress != null)
				progress(_allZakoInfo[enemy]);
			yield return null;
		}
		// complete is required: unlike progress, it has no null check.
		complete();
	}
	/// <summary>
	/// Builds everything in one frame from the tables directly. It skips the maps and does not
	/// apply the escort filter that GenerateEnemiesInfoMap uses.
	/// </summary>
	public void PreCreateEnemies() {
		int curround = _iRound;
		if (GameApp.Instance.SelfData.AccountID != "0" && IsLoadGame) {
			curround = PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "FG_Mission_Round", curround);
		}
		for (int i = 0; i < 10; i++) {
			if (!CommonData.Instance.RoundTable.Data.ContainsKey(curround + i))
				break;
			int round_id = CommonData.Instance.RoundTable.Data[curround + i].m_EnemyGroupID;
			if (CommonData.Instance.EnemyTable.Data.ContainsKey(round_id)) {
				List<EnemyInfo> _enemyInfo = new List<EnemyInfo>();
				_enemyInfo.AddRange(CommonData.Instance.EnemyTable.Data[round_id]);
				foreach (EnemyInfo enemy in _enemyInfo) {
					if (enemy.m_SceneObjType != 0)
						continue;
					int instanceCount = Mathf.Min(enemy.m_Num, CommonData.Instance.LevelTable.FindLevelInfo(BattleData.LevelID).m_BornCondition);
					for (int j = 0; j < instanceCount; j++)
						PreCreateOneEnemy(enemy);
				}
			}
		}

		for (int i = 0; i != CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_CommonEnemyList.Length; ++i) {
			for (int j = 0; j < 6; j++)
				PreCreateZakoEnemy(CommonData.Instance.LevelTable.Data[_pBattleData.LevelID].m_CommonEnemyList[i]);
		}
	}

	/// <summary>
	/// Instantiates one round enemy, sets up its CharacterMaker and files it in _pRoundEnemyPool
	/// under its monster ID.
	/// </summary>
	public void PreCreateOneEnemy(EnemyInfo enemy) {
		if (!CommonData.Instance.MonsterTable.Data.ContainsKey(enemy.m_MonsterID))
			return;
		MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[enemy.m_MonsterID];
		Object modelObj = AssetModelObj.GetAsset(mon_info.m_ModelName);
		// A missing model falls back to the model under "Model/n_001_1g" loaded from Resources.
		if (modelObj == null) {
			Debug.Log(string.Format("ModelName \"{0}\" not found. (CardInfoID: {1}), use ghost.", mon_info.m_ModelName, enemy.m_MonsterID));
			modelObj = Resources.Load("Model/n_001_1g");
		}
		GameObject npc = Object.Instantiate(modelObj) as GameObject;
		if (npc != null) {
			npc.SetActive(true);
			// CharacterMaker is added while the object is active. The object is hidden only one
			// frame later, so Unity runs Start and the first update on it before it sits in the
			// pool.
			CharacterMaker cm = npc.AddComponent<CharacterMaker>();
			cm.InitMonster(mon_info.m_ID, enemy.m_AI, enemy.m_Boss, false, PathFinder, 1.0f, enemy.m_Name_UIContentID, true, enemy.m_HpBar_Level);
		}
		CDaemon.CallAfterOneFrame(
			() => {
				//护送车辆需要替换对应的模型贴图
				if (Pvp.IsEscort && enemy.m_MonsterID == 9040100) {
					// The escort car texture name comes from the "EscortCarType" entry, and the
					// texture is the first item of that prefab's WidgetsCollector.
					string escortCarTexture = "car_tex" + CrossSceneDataModel.Instance.intTable["EscortCarType"];
					npc.GetComponent<RenderController>().SwitchMainTexture((Resources.Load("Model/" + escortCarTexture) as GameObject).GetComponent<WidgetsCollector>().collects[0] as Texture);
				}
				npc.SetActive(false);
			}
			);
		// Each monster ID gets one list, and every copy is appended to it.
		if (!_pRoundEnemyPool.ContainsKey(enemy.m_MonsterID)) {
			_pRoundEnemyPool.Add(enemy.m_MonsterID, new List<GameObject>());
		}
		_pRoundEnemyPool[enemy.m_MonsterID].Add(npc);
	}

	/// <summary>
	/// Builds one pooled common enemy. Monsters without an art entry are skipped, because the pool
	/// timer comes from that entry's m_DeadTime.
	/// </summary>
	public void PreCreateZakoEnemy(LevelInfo.CommonEnemy zako_info, float attr_rate = 1) {
		if (!CommonData.Instance.MonsterTable.Data.ContainsKey(zako_info.m_ID))
			return;
		MonsterInfo mon_info = CommonData.Instance.MonsterTable.Data[zako_info.m_ID];
		if (!CommonData.Instance.MonsterArtTable.Data.ContainsKey(mon_info.m_ModelName))
			return;
		MonsterArt cur_art = CommonData.Instance.MonsterArtTable.Data[mon_info.m_ModelName];
		GameObject npc = null;
		npc = _CreatePoolEnemy(mon_info.m_ModelName, mon_info.m_ID, zako_info.m_AI, 0, false, attr_rate, 0);
		PoolUnit pooler = npc.AddComponent<PoolUnit>();
		pooler._Time = cur_art.m_DeadTime;
		// The PoolUnit timer starts disabled, so the pooled copy is not counted down while it
		// waits in the pool.
		pooler.enabled = false;
		// As with round enemies, the copy stays active for one frame before it is hidden.
		CDaemon.CallAfterOneFrame(
			() => {
				npc.SetActive(false);
			}
			);
		if (!_pEnemyPools.ContainsKey(zako_info.m_ID)) {
			_pEnemyPools.Add(zako_info.m_ID, new List<GameObject>());
		}
		_pEnemyPools[zako_info.m_ID].Add(npc);
	}
}
