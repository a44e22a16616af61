/*
 * Computes combat results and card power ratings for a card battle game, reading most of its
 * factors from GameSettings and the CommonData tables. In battle, ComputerDamage and
 * ComputerDamageFromNPC first roll evade and hit, then multiply random critical and camp
 * corrections into an attack stat, subtract defence, and scale the result by the target's damage
 * modifiers. CampInteraction and KingDamageUp supply extra multipliers to them. Other helpers turn
 * frame data, skill parameters and resistances into hurt states, shield damage, healing and SP
 * gain. For ratings, GetCardPower adds Power parts from the card, its equipment, totems, friend
 * skills, influence, shields and a saint level row, and the CardGroupPower overloads add that up
 * over a team. The static CalculateCard and SanitLevel are read on the rank-battle real-time and
 * cross-PVP paths, so they must be filled before those calls.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
public class FightingFormula
{
	/// <summary>
	/// Team read in place of the player's stored card group when Pvp.type is RankBattle and the
	/// rule is RealTime or CrossPvp. It starts as null. CardGroupPower(int) returns 0 for a null or
	/// empty list, while CardGroupPower(int, bool) loops over it directly, so it must be set before
	/// that overload runs on those paths.
	/// </summary>
	public static List<Card> CalculateCard = null;   //用于计算战力时的队伍列表
    /// <summary>
    /// Passed as the saint level to GetCardPower on the same rank-battle real-time and cross-PVP
    /// paths. It ends up as a key into MilitarySaintTable.Data, so any value stored here must exist
    /// in that table.
    /// </summary>
    public static int SanitLevel = 1; //战力计算没有传入圣域等级时使用的默认等级
    /////////--------------------------战斗公式--------------------------------/////////

    public static bool CampOvercoming(CharacterAttribute.CampType sourceCamp, CharacterAttribute.CampType targetCamp)//阵营克制
    {
        // Water beats Fire, Fire beats Thunder and Thunder beats Water, forming a cycle. Any other
        // pair of ordinary camps falls through to false, including a camp against itself.
        if (sourceCamp == CharacterAttribute.CampType.Water && targetCamp == CharacterAttribute.CampType.Fire)
        {
            return true;
        }
        if (sourceCamp == CharacterAttribute.CampType.Fire && targetCamp == CharacterAttribute.CampType.Thunder)
        {
            return true;
        }
        if (sourceCamp == CharacterAttribute.CampType.Thunder && targetCamp == CharacterAttribute.CampType.Water)
        {
            return true;
        }
        // A Special source beats every target, even another Special, because the target is not
        // checked. A Special target is never beaten by the other camps, since only the source is
        // tested here.
        if (sourceCamp == CharacterAttribute.CampType.Special)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns index 0 of the rate table when the source beats the target, index 1 when the target
    /// beats the source, and 1 otherwise. The source direction is tested first, so Special against
    /// Special takes index 0. Example: source Water, target Special: CampOvercoming(Water, Special)
    /// is false and CampOvercoming(Special, Water) is true, so index 1 is returned.
    /// </summary>
    public static float CampInteraction(CharacterAttribute.CampType sourceCamp, CharacterAttribute.CampType targetCamp)//属性引发的克制系数
    {
        // One-on-one PVP reads its own pvpOvercomingRate table and returns before the normal table
        // is consulted. Both tables need at least two entries.
        if (Pvp.IsOneByOne)
        {
            if (CampOvercoming(sourceCamp, targetCamp) == true)
            {
                return GameSettings.Instance.pvpOvercomingRate[0];
            }
            else if (CampOvercoming(targetCamp, sourceCamp) == true)
            {
                return GameSettings.Instance.pvpOvercomingRate[1];
            }
            else
            {
                return 1;
            }

        }

        // Outside one-on-one PVP the same order of checks reads overcomingRate. Example: source
        // Fire, target Water: Fire does not beat Water but Water beats Fire, so overcomingRate[1]
        // applies.
        if (CampOvercoming(sourceCamp, targetCamp) == true)
        {
            return GameSettings.Instance.overcomingRate[0];
        }
        else if (CampOvercoming(targetCamp, sourceCamp) == true)
        {
            return GameSettings.Instance.overcomingRate[1];
        }
        else
        {
            return 1;
        }
    }
    /// <summary>
    /// 盾伤害的属性克制系数
    /// </summary>
    /// <param name="sourceCamp"></param>
    /// <param name="targetCamp"></param>
    /// <returns></returns>
    public static float ShieldCampInteraction(CharacterAttribute.CampType sourceCamp, CharacterAttribute.CampType targetCamp)
    {
        // Same decision order as CampInteraction, but it reads the shield tables. Its only caller
        // here is ComputerShieldDamage, so the normal damage rates and the shield rates can be
        // tuned separately.
        if (Pvp.IsOneByOne)
        {
            if (CampOvercoming(sourceCamp, targetCamp) == true)
            {
                return GameSettings.Instance.pvpShieldovercomingRate[0];
            }
            else if (CampOvercoming(targetCamp, sourceCamp) == true)
            {
                return GameSettings.Instance.pvpShieldovercomingRate[1];
            }
            else
            {
                return 1;
            }
        }
        if (CampOvercoming(sourceCamp, targetCamp) == true)
        {
            return GameSettings.Instance.shieldovercomingRate[0];
        }
        else if (CampOvercoming(targetCamp, sourceCamp) == true)
        {
            return GameSettings.Instance.shieldovercomingRate[1];
        }
        else
        {
            return 1;
        }
    }
    /// <summary>
    /// 連擊增加傷害計算
    /// </summary>
    /// <returns></returns>
    public static float DamageUp_Combo()
    {
        // Bonus added to the king COMBO factor. It counts how many full steps of KfkingCombo02
        // hits the current combo sits above KfkingCombo01, then multiplies that count by
        // KfkingCombo03.
        float f_Result = 0;
        // Hits past the threshold. Below the threshold this is negative, which is why KingDamageUp
        // checks the combo against KfkingCombo01 before calling.
        int i_Combo = (TELRIRELMainController.Instance._pHUDCombo.GetComboValue() - CommonData.Instance.GameSettings.KfkingCombo01);
        // Integer division truncates toward zero, so partial steps give nothing. KfkingCombo02
        // must be nonzero. Example: combo 25, threshold 10, step 5 gives (25 - 10) / 5 = 3.
        int i_Count = i_Combo / CommonData.Instance.GameSettings.KfkingCombo02;
        // Continuing the example with KfkingCombo03 = 0.1: 3 * 0.1 = 0.3, which is added to the
        // slot's multiplier.
        f_Result = (i_Count * CommonData.Instance.GameSettings.KfkingCombo03);
        return f_Result;
    }
    /// <summary>
    /// 王傷害計算
    /// </summary>
    /// <param name="source_attr"></param>
    /// <param name="target_attr"></param>
    /// <param name="is_skill"></param>
    /// <returns></returns>
    public static float KingDamageUp(CharacterAttribute source_attr, CharacterAttribute target_attr, bool is_skill)
    {
        // Starts at 1 and multiplies in the level's DoubleList[i] for each king skill slot whose
        // condition holds. Slots whose condition fails, or whose id matches no case, leave the
        // product unchanged. Example: slots WING_FIRE (1.2) and SP_ATTACK (1.5), with a fire-camp
        // source using a skill, give 1.2 * 1.5 = 1.8.
        float f_Result = 1.0f;
        // Exactly two slots are read. Both SkillList and DoubleList for the current LevelID must
        // hold at least two entries.
        for (int i = 0; i < 2; ++i)
        {
            // The king settings row is chosen by the battle's full LevelID, and the switch
            // compares integer skill ids against the ENUM_KING_SKILL values.
            switch (CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].SkillList[i])
            {
                // These cases look up the source's character set row at _infoID / 100, for example
                // 10203 gives row 102, and test its second CharacterType entry. The two cases
                // share one body and both require ST_FIGHT.
                case (int)ENUM_KING_SKILL.SORDER_STRIKER: //剑
                case (int)ENUM_KING_SKILL.SORDER_ATTACKER:
                    {
                        if (CommonData.Instance.CharacterSetTable.Data[(source_attr._infoID / 100)].CharacterType[1] == (int)ENUM_SORT_TYPE.ST_FIGHT)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.HORN_WITCHER: // 角
                    {
                        if (CommonData.Instance.CharacterSetTable.Data[(source_attr._infoID / 100)].CharacterType[1] == (int)ENUM_SORT_TYPE.ST_ATTACK)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.WING_FIRE: //火
                    {
                        // The camp cases compare the source's integer _iCamp with one
                        // ENUM_CHARCTER_SORT_CAMP value each. The pairing is fixed by this code:
                        // TAIL_WIND tests CAMP_WATER, BODY_EARTH tests CAMP_THUNDER and
                        // FACE_THUNDER tests CAMP_EARTH.
                        if (source_attr._iCamp == (int)ENUM_CHARCTER_SORT_CAMP.CAMP_FIRE)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.TAIL_WIND: // 风
                    {
                        if (source_attr._iCamp == (int)ENUM_CHARCTER_SORT_CAMP.CAMP_WATER)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.BODY_EARTH: // 土
                    {
                        if (source_attr._iCamp == (int)ENUM_CHARCTER_SORT_CAMP.CAMP_THUNDER)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.FACE_THUNDER: // 雷
                    {
                        if (source_attr._iCamp == (int)ENUM_CHARCTER_SORT_CAMP.CAMP_EARTH)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.SP_ATTACK: // 技能攻擊
                    {
                        if (is_skill == true)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.KING_SKILL: // 王技能攻擊
                    {
                        // Applies only when the source object has a BuffController whose
                        // isBuff_King is set. A source without that component gets no factor from
                        // this slot.
                        if (source_attr.gameObject.GetComponent<BuffController>() != null && source_attr.gameObject.GetComponent<BuffController>().isBuff_King == true)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.COMBO: // 連擊攻擊
                    {
                        // Applies once the combo reaches KfkingCombo01, and adds the step bonus to
                        // the slot value instead of multiplying it in. Example: DoubleList 1.1
                        // plus a bonus of 0.3 multiplies the result by 1.4.
                        if (TELRIRELMainController.Instance._pHUDCombo.GetComboValue() >= CommonData.Instance.GameSettings.KfkingCombo01)
                        {
                            f_Result *= (CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i] + DamageUp_Combo());
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.SORDER_ATTACKERED:
                    {
                        if (CommonData.Instance.CharacterSetTable.Data[(source_attr._infoID / 100)].CharacterType[1] == (int)ENUM_SORT_TYPE.ST_ATTACK)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.HORN_WITCHER_ED:
                    {
                        if (CommonData.Instance.CharacterSetTable.Data[(source_attr._infoID / 100)].CharacterType[1] == (int)ENUM_SORT_TYPE.ST_FIGHT)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                // The _ED camp cases reverse the test: they apply when the source is not the
                // listed camp, so one slot value covers every other camp.
                case (int)ENUM_KING_SKILL.WING_FIRE_ED: //被火攻擊
                    {
                        if (source_attr._iCamp != (int)ENUM_CHARCTER_SORT_CAMP.CAMP_FIRE)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.TAIL_WIND_ED: // 被風攻擊
                    {
                        if (source_attr._iCamp != (int)ENUM_CHARCTER_SORT_CAMP.CAMP_WATER)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.BODY_EARTH_ED: // 被土攻擊
                    {
                        if (source_attr._iCamp != (int)ENUM_CHARCTER_SORT_CAMP.CAMP_THUNDER)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.FACE_THUNDER_ED: // 被雷攻擊
                    {
                        if (source_attr._iCamp != (int)ENUM_CHARCTER_SORT_CAMP.CAMP_EARTH)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.DEMON_CLEAVE_ED: // 非技能攻擊
                    {
                        if (is_skill == false)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.KING_SKILL_ED: // 非王技能攻擊
                    {
                        // Complement of KING_SKILL: it applies when the source has no
                        // BuffController, or has one with isBuff_King false.
                        if (source_attr.gameObject.GetComponent<BuffController>() == null)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                        else if (source_attr.gameObject.GetComponent<BuffController>() != null && source_attr.gameObject.GetComponent<BuffController>().isBuff_King == false)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.COMBO_ED: // 目標已破盾
                    {
                        // COMBO_ED reads the target's broken-shield flag and applies only once the
                        // shield is broken. DAMAGE_BREAK_RATE_I below applies only while it is not
                        // broken.
                        if (target_attr._bIsBreakDS == true)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                case (int)ENUM_KING_SKILL.DAMAGE_BREAK_RATE_I: // 目標未破盾
                    {
                        if (target_attr._bIsBreakDS == false)
                        {
                            f_Result *= CommonData.Instance.KingSettingDataTable.Data[TELRIRELMainController.Instance.BattleData.LevelID].DoubleList[i];
                        }
                    }
                    break;
                // Unknown skill ids leave the product as it is.
                default:
                    break;
            }
        }
        return f_Result;
    }

    /// <summary>
    /// Damage from a character hit. m_iValue is -1 only when the hit misses; otherwise it is the
    /// computed damage, with anything below 1 clamped to 0. Skill hits can switch the base stat
    /// through a REDIRECTDAMAGE2P skill in the chosen skill list. King level groups also multiply
    /// in KingDamageUp.
    /// </summary>
    public static CDamageInfo ComputerDamage(CharacterAttribute source_attr, CharacterAttribute target_attr, float pose_rate, bool is_skill, SkillType skillType)
    {
        CDamageInfo info = new CDamageInfo();
        // A null source returns a fresh CDamageInfo with no killer or value set, before any
        // influence hooks or random rolls run.
        if (source_attr == null)
		{
			return info;
		}
        info.killer = source_attr.gameObject;
		// Influence hooks run before the evade roll, using the target's remaining HP fraction, for
		// example 300 / 1200 = 0.25. ResetInfluence is called on both the miss path and the hit
		// path, so every Apply call here is paired with a reset before returning.
		Influence influence = source_attr.GetComponent<Influence>();
		if(influence)
		{
			influence.ApplyHitEnemyInfluence((target_attr.HP/(float)target_attr.MaxHP));		//命中扣血
            if(is_skill)
                influence.ApplySkillInfluence(skillType);		//命中技能扣血
        }

        // Two independent rolls. The hit is evaded when _fEvade beats the first roll and missed
        // when _fHitRate falls below the second. With evade 0.1 and hit rate 0.95, about 0.9 *
        // 0.95 = 0.855 of hits land. A miss reports NORMAL level and a value of -1.
        if (target_attr._fEvade > Random.Range(0f, 1f) || source_attr._fHitRate < Random.Range(0f, 1f))
        {
            info.m_DamageLevel = CDamageInfo.DamageLevel.NORMAL;
            info.m_iValue = -1;
            if (influence)
			{
				influence.ResetInfluence();
			}
            return info;
        }
		/*武器补正*/

		float fElementCorrection = 1;

		// The crit-chance and crit-rate dictionaries are paired by position in their key lists, so
		// both must enumerate matching keys in the same order. Each positive chance rolls on its
		// own and multiplies in its rate. Example: chances 0.2 and 0.5 with rates 1.5 and 2.0 give
		// 3.0 when both succeed, and 1 when neither does.
		List<int> critical = new List<int>(source_attr._fCritical.Keys);
		List<int> attackRand = new List<int>(source_attr._fAtkRandRate.Keys);
		for(int i=0;i<source_attr._fCritical.Count;i++)
		{
			if(source_attr._fCritical[critical[i]]>0)
				fElementCorrection *= Random.Range(0f, 1f) < source_attr._fCritical[critical[i]] ? source_attr._fAtkRandRate[attackRand[i]] : 1f;
		}
		
		/*阵营差异补正①*/
		float campDifferentCorrection = 1;
		// These lists start empty, so the camp crit loop below does nothing unless the source
		// holds camp crit data for the target's camp.
		List<int> CriticalCampRate = new List<int>();
		List<int> AttackRandCampRate = new List<int>();


		// The short-circuit keeps the target-camp index from being read when the outer table is
		// empty. Once it is non-empty, target_attr.Camp must be a key in both _fCriticalCampRate
		// and _fAtkRandCampRate.
		if (source_attr._fCriticalCampRate.Count > 0 && source_attr._fCriticalCampRate[target_attr.Camp].Count > 0)
		{
			CriticalCampRate = new List<int>(source_attr._fCriticalCampRate[target_attr.Camp].Keys);
			AttackRandCampRate = new List<int>(source_attr._fAtkRandCampRate[target_attr.Camp].Keys);
		}
		for (int i = 0; i < CriticalCampRate.Count; i++)
		{
			if (source_attr._fCriticalCampRate[target_attr.Camp][CriticalCampRate[i]] > 0)
				campDifferentCorrection *= Random.Range(0f, 1f) < source_attr._fCriticalCampRate[target_attr.Camp][CriticalCampRate[i]] ? source_attr._fAtkRandCampRate[target_attr.Camp][AttackRandCampRate[i]] : 1f;
		}
		// The flat per-camp attack rate always applies, whether or not any camp crit rolled, so
		// _fAtkCampRate needs an entry for every target camp.
		campDifferentCorrection *= source_attr._fAtkCampRate[target_attr.Camp];

		// An NPC target's defence is scaled by its controller's DefBuff. Other targets use their
		// raw Defence value.
		NPCController controller = target_attr.GetComponent<NPCController>();
		float fDef = target_attr.Defence;
		if (controller != null)
			fDef *= controller.DefBuff;

		int value = 0;

		float fCampRate = CampInteraction((CharacterAttribute.CampType)source_attr.Camp, (CharacterAttribute.CampType)target_attr.Camp);
		// The level is cast from integers: a rate of exactly 1 gives 2, a rate above 1 gives 4 and
		// a rate below 1 gives 3. Example: an advantage rate of 1.5 gives level 4.
		info.m_DamageLevel = (CDamageInfo.DamageLevel)( fCampRate == 1 ? 2 : fCampRate > 1 ? 4 : 3); //损伤等级：小 中 大（克制，反向克制）
		// rawDamageLevel keeps the camp-based level before the player-character override below
		// changes m_DamageLevel.
		info.rawDamageLevel = info.m_DamageLevel;
        // RealTimeDamageLevel is written only in real-time PVP over WiFi, and holds the camp-based
        // level.
        if (Pvp.IsRealTime && Pvp.IsUsingWifi)
        {
            info.RealTimeDamageLevel = info.m_DamageLevel;
        }

		// The target counts as locally owned when the game is not multiplayer, when its root has
		// no networkView, or when that view is ours.
		bool isMine = !TELRIRELMainController.multiplayer || !target_attr.transform.root.networkView || target_attr.transform.root.networkView.isMine;

		// A locally owned player-character target has its level forced to 1 in place of the
		// camp-based level.
		info.m_DamageLevel = (CDamageInfo.DamageLevel)( target_attr.IsPC && isMine ? 1 : (int)info.m_DamageLevel);
		
		SkillLvInfo.Function skill = null;
		// Skill0 reads _pSkills, Skill1 reads _pSkills1, and any other type reads no list, so no
		// redirect skill is found.
		List<SkillLvInfo.Function> _skillList = skillType == SkillType.Skill0 ? source_attr._pSkills : skillType == SkillType.Skill1 ? source_attr._pSkills1 : null;
		if (_skillList != null)
		{
			for (int i = 0; i < _skillList.Count; i++)
			{
				// There is no break, so when a list holds several REDIRECTDAMAGE2P entries, the
				// last one is used.
				if (_skillList[i].id == (int)SpSkillKind.REDIRECTDAMAGE2P)
				{
					skill = _skillList[i];
				}
			}
		}
		
		if (is_skill && skill!=null)
		{
			// parameter[1] is a per-mille rate, so 1500 gives 1.5. parameter[0] picks the base
			// stat: 1 is Int, 2 is TotalSP, 3 is MaxHP, and any other value is Atk. This mapping
			// differs from ComputeAdditionDamage's.
			float fRate = (float)(skill.parameter[1] / 1000f);
			float fAtkBuff = source_attr._fAtkBuff;
            	
			if (skill.parameter[0] == 1)
			{
				// Defence is subtracted once, after all multipliers, and the cast truncates.
				// Example: Int 1000, corrections 1, pose 1.2, fRate 1.5, camp rate 1.5 and buff 1
				// give 2700; minus defence 500 leaves 2200.
				value = (int)(source_attr.Int * campDifferentCorrection * fElementCorrection * source_attr._fAtkRate * pose_rate * fRate * fCampRate * fAtkBuff - fDef);

			}
            else if (skill.parameter[0] == 2)
            {
				value = (int)(source_attr.TotalSP * campDifferentCorrection * fElementCorrection * source_attr._fAtkRate * pose_rate * fRate * fCampRate * fAtkBuff - fDef);
            }
            else if (skill.parameter[0] == 3)
            {
				value = (int)(source_attr.MaxHP * campDifferentCorrection * fElementCorrection * source_attr._fAtkRate * pose_rate * fRate * fCampRate * fAtkBuff - fDef);
            }
            else
            {
				value = (int)(source_attr.Atk * campDifferentCorrection * fElementCorrection * source_attr._fAtkRate * pose_rate * fRate * fCampRate * fAtkBuff - fDef);
            }

        }
        else
		{
            float fAtkBuff = source_attr._fAtkBuff;

			// A normal hit, or a skill hit without a redirect skill, uses Atk and no skill rate.
			// Example: Atk 800, pose 1, camp rate 1 and defence 300 give 500.
			value = (int)(source_attr.Atk * campDifferentCorrection * fElementCorrection * source_attr._fAtkRate * pose_rate  * fCampRate * fAtkBuff - fDef);
        }

        // The level group row is looked up at LevelID / 100, for example 30512 gives 305. Only the
        // King group type adds the king multiplier.
        var levelGroup = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(TELRIRELMainController.Instance.BattleData.LevelID / 100), Status = LevelStatus.Enabled };
        if (levelGroup.Info.Type == LevelGroupType.King)
        {
            // Target-side modifiers scale the value after defence is subtracted: damage buff,
            // damage rate, the per-source-camp rate and the AI rate. _fCampRate must hold the
            // source's camp. Example: 2200 * 0.8 * 1 * 1.25 * 1 * 1.8 = 3960.
            value = (int)(value * target_attr._fDamageBuff * target_attr._fDamageRate * target_attr._fCampRate[source_attr.Camp] * target_attr._fDamageRateAI * KingDamageUp(source_attr, target_attr, is_skill));
        }
        else
        {
            value = (int)(value * target_attr._fDamageBuff * target_attr._fDamageRate * target_attr._fCampRate[source_attr.Camp] * target_attr._fDamageRateAI);
        }

		// Negative results, which happen when defence exceeds the scaled attack, also end here. So
		// a landed hit never reports a value below 0, and -1 stays reserved for a miss.
		if (value < 1)
        {
            value = 0;
        }

		info.m_iValue = value;
		if (influence)
		{
			influence.ResetInfluence();
		}
		return info;
    }

    /// <summary>
    /// Extra skill damage with no hit rolls, no critical or camp corrections, no attack buffs and
    /// no target damage modifiers. Only defence, with an NPC's DefBuff, is subtracted. A null
    /// source returns 1.
    /// </summary>
    public static int ComputeAdditionDamage(CharacterAttribute source_attr, CharacterAttribute target_attr, SkillLvInfo.Function skill)
    {
        if (source_attr == null)
        {
            return 1;
        }

        // The same NPC DefBuff scaling as in the main damage path, applied to the target's
        // defence.
        NPCController controller = target_attr.GetComponent<NPCController>();
        float fDef = target_attr.Defence;
        if (controller != null)
            fDef *= controller.DefBuff;

        int value = 0;

        // parameter[1] is per-mille. Example: 2000 gives 2.0, so Atk 800 with rate 1 and defence
        // 300 yields 1600 - 300 = 1300.
        float fRate = (float)(skill.parameter[1] / 1000f);

        // parameter[0] maps 0 to MaxHP, 1 to Atk, 2 to Int and 3 to TotalSP. Any other value
        // matches no case and leaves 0.
        switch (skill.parameter[0])
        {
            case 0: value = (int)(source_attr.MaxHP * source_attr._fAtkRate * fRate - fDef); break;
            case 1: value = (int)(source_attr.Atk * source_attr._fAtkRate * fRate - fDef); break;
            case 2: value = (int)(source_attr.Int * source_attr._fAtkRate * fRate - fDef); break;
            case 3: value = (int)(source_attr.TotalSP * source_attr._fAtkRate * fRate - fDef); break;
        }

        // Results below 1, including a defence larger than the attack, become 0.
        if (value < 1)
        {
            value = 0;
        }

        return value;
    }

	/// <summary>
	/// NPC version of ComputerDamage. Skill hits use Int and normal hits use Atk, with no
	/// redirect-skill lookup and no king multiplier. The skill influence is always applied as
	/// Skill0. The miss value of -1 and the 0 clamp are the same as in the player path.
	/// </summary>
	public static CDamageInfo ComputerDamageFromNPC(CharacterAttribute source_attr, CharacterAttribute target_attr, float pose_rate, bool isSkill)
	{
        CDamageInfo info = new CDamageInfo();
        // A null source returns an empty CDamageInfo before any rolls.
        if (source_attr == null)
		{
			return info;
		}
        info.killer = source_attr.gameObject;
		Influence influence = source_attr.GetComponent<Influence>();
		if(influence)
		{
			influence.ApplyHitEnemyInfluence((target_attr.HP/(float)target_attr.MaxHP));		//命中扣血
            if(isSkill)
                influence.ApplySkillInfluence(SkillType.Skill0);		//命中技能扣血
        }

        // Same two independent evade and hit-rate rolls as in the player path. A miss returns -1
        // after resetting influence.
        if (target_attr._fEvade > Random.Range(0f, 1f) || source_attr._fHitRate < Random.Range(0f, 1f))
        {
            info.m_DamageLevel = CDamageInfo.DamageLevel.NORMAL;
            info.m_iValue = -1;
            if (influence)
			{
				influence.ResetInfluence();
			}
            return info;
        }
		/*武器补正*/
		
		float fElementCorrection = 1;
		
		// Critical chance and rate dictionaries are again paired by the position of their keys.
		List<int> critical = new List<int>(source_attr._fCritical.Keys);
		List<int> attackRand = new List<int>(source_attr._fAtkRandRate.Keys);
		for(int i=0;i<source_attr._fCritical.Count;i++)
		{
			if(source_attr._fCritical[critical[i]]>0)
				fElementCorrection *= Random.Range(0f, 1f) < source_attr._fCritical[critical[i]] ? source_attr._fAtkRandRate[attackRand[i]] : 1f;
		}
		
		/*阵营差异补正①*/
		float campDifferentCorrection = 1;
		List<int> CriticalCampRate = new List<int>();
		List<int> AttackRandCampRate = new List<int>();
		
		
		// Camp crit tables are read only when the source has an entry for the target's camp.
		if (source_attr._fCriticalCampRate.Count > 0 && source_attr._fCriticalCampRate[target_attr.Camp].Count > 0)
		{
			CriticalCampRate = new List<int>(source_attr._fCriticalCampRate[target_attr.Camp].Keys);
			AttackRandCampRate = new List<int>(source_attr._fAtkRandCampRate[target_attr.Camp].Keys);
		}
		for (int i = 0; i < CriticalCampRate.Count; i++)
		{
			if (source_attr._fCriticalCampRate[target_attr.Camp][CriticalCampRate[i]] > 0)
				campDifferentCorrection *= Random.Range(0f, 1f) < source_attr._fCriticalCampRate[target_attr.Camp][CriticalCampRate[i]] ? source_attr._fAtkRandCampRate[target_attr.Camp][AttackRandCampRate[i]] : 1f;
		}
		// The flat per-camp attack rate applies whether or not any camp crit rolled.
		campDifferentCorrection *= source_attr._fAtkCampRate[target_attr.Camp];

		// An NPC target's defence is scaled by its controller's DefBuff, as in ComputerDamage.
		NPCController controller = target_attr.GetComponent<NPCController>();
		float fDef = target_attr.Defence;
		if (controller != null)
			fDef *= controller.DefBuff;
		
		float fAtkBuff = source_attr._fAtkBuff;
		
		// Maps the camp rate to levels 2, 3 or 4 in the same way as ComputerDamage.
		float fCampRate = CampInteraction((CharacterAttribute.CampType)source_attr.Camp, (CharacterAttribute.CampType)target_attr.Camp);
		info.m_DamageLevel = (CDamageInfo.DamageLevel)( fCampRate == 1 ? 2 : fCampRate > 1 ? 4 : 3); //损伤等级：小 中 大（克制，反向克制）
		info.rawDamageLevel = info.m_DamageLevel;
		// Unlike the player path, every player-character target gets level 1, with no network
		// ownership check. RealTimeDamageLevel is not written.
		info.m_DamageLevel = (CDamageInfo.DamageLevel)( target_attr.IsPC ? 1 : (int)info.m_DamageLevel);
		
		// Example: Atk 700, corrections 1, pose 1.2, camp rate 0.8, buff 1 and defence 200 give
		// 672 - 200 = 472.
		int value = (int)((isSkill ? source_attr.Int : source_attr.Atk) * campDifferentCorrection * fElementCorrection * source_attr._fAtkRate * pose_rate * fCampRate * fAtkBuff - fDef);
		// Target-side modifiers scale the value after defence, as in the player path, without the
		// king factor.
		value = (int)(value * target_attr._fDamageBuff * target_attr._fDamageRate * target_attr._fCampRate[source_attr.Camp] * target_attr._fDamageRateAI);
		
		// Anything below 1 becomes 0, so only a miss reports -1.
		if (value < 1)
		{
			value = 0;
		}
		
		info.m_iValue = value;
		if (influence)
		{
			influence.ResetInfluence();
		}
		return info;
	}

    //盾伤害公式
    public static int ComputerShieldDamage(CharAnimation atker_anim, CharacterAttribute atker_attr, CharacterAttribute defer_attr, int rate)
    {

        // Uses the shield camp tables, so camp advantage can differ from the one used for HP
        // damage.
        float fCampRate = ShieldCampInteraction((CharacterAttribute.CampType)atker_attr.Camp, (CharacterAttribute.CampType)defer_attr.Camp);

        // The base value comes from ShieldTable for the attacker's current animation number and
        // MotionID. rate is a percent, and both sides' shield buffs and rates multiply in.
        // Example: base 200, rate 150, camp 1.2 and all buffs 1 give 360. There is no defence, no
        // roll and no floor.
        int value = (int)(CommonData.Instance.ShieldTable.GetShiedlDamage(atker_anim.GetCurAnimNum(), atker_anim.MotionID) * rate * fCampRate / 100f * atker_attr._fAtkShieldBuff * defer_attr._fDefShieldBuff * atker_attr._fShieldAtkRate * defer_attr._fShieldDamageRate);

        return value;
    }

    //和角色互动获得受击处理
    public static CHurtInfo ComputerHurtPose(CharacterAttribute atker_attr, CharacterAttribute defer_attr, BscFrameData frame_data)
    {
        // Turns the frame's IP2 into a hurt state. For the resistible states, IP3 must be strictly
        // greater than the summed resistance. When a check fails the state is left unset, and the
        // distance and combo below are not filled.
        CHurtInfo info = new CHurtInfo();

        switch (frame_data.IP2)
        {
            case (int)CHurtInfo.HurtState.HITBACK: //击退
                // Example: IP3 50 against HitBackResistace 30, buff 10 and shield 5, a sum of 45,
                // applies the knockback. IP3 45 would not. Air combo and hit fly use
                // HitUpResistace, with shield resistance added.
                if (frame_data.IP3 > (defer_attr.HitBackResistace + defer_attr._iResistBuff[0] + defer_attr._iShieldResistance))
                {
                    info.m_HurtState = CHurtInfo.HurtState.HITBACK;
                }
                break;
            case (int)CHurtInfo.HurtState.AIRCOMBO: //浮空 空连		
                if (frame_data.IP3 > (defer_attr.HitUpResistace + defer_attr._iResistBuff[0] + defer_attr._iShieldResistance))
                {
                    info.m_HurtState = CHurtInfo.HurtState.AIRCOMBO;
                }
                break;
            case (int)CHurtInfo.HurtState.HITFLY: //击飞
                if (frame_data.IP3 > (defer_attr.HitUpResistace + defer_attr._iResistBuff[0] + defer_attr._iShieldResistance))
                {
                    info.m_HurtState = CHurtInfo.HurtState.HITFLY;
                }
                break;
            case (int)CHurtInfo.HurtState.EARTHSHOCK: //释地
                // Earth shock, noise, fire and sleep add only _iResistBuff[0] to their base
                // resistance, with no shield resistance.
                if (frame_data.IP3 > (defer_attr.EarthShockResistace + defer_attr._iResistBuff[0]))
                {
                    info.m_HurtState = CHurtInfo.HurtState.EARTHSHOCK;
                }
                break;
            case (int)CHurtInfo.HurtState.NOIZE:   //石器
                if (frame_data.IP3 > (defer_attr.EarthShockResistace + defer_attr._iResistBuff[0]))
                {
                    info.m_HurtState = CHurtInfo.HurtState.NOIZE;
                }
                break;
            case (int)CHurtInfo.HurtState.FIRE:   //火
                if (frame_data.IP3 > (defer_attr.FireResistace + defer_attr._iResistBuff[0]))
                {
                    info.m_HurtState = CHurtInfo.HurtState.FIRE;
                }
                break;
            case (int)CHurtInfo.HurtState.SLEEP:   //睡眠
                if (frame_data.IP3 > (defer_attr.SleepResistace + defer_attr._iResistBuff[0]))
                {
                    info.m_HurtState = CHurtInfo.HurtState.SLEEP;
                }
                break;
            case (int)CHurtInfo.HurtState.DAZE:   //气绝
                {
                    // Daze is a chance roll instead of a threshold. It lands when the two
                    // daze-defence rates sum below the roll: a sum of 0.3 lands about 70% of the
                    // time. When resisted, defenceState records DefDaze so the caller can tell a
                    // resist from no effect.
                    if (defer_attr._fDefDazeRate + defer_attr._fDefDazeRateI < Random.Range(0f, 1f))
                    {
                        info.m_HurtState = CHurtInfo.HurtState.DAZE;
                    }
                    else
                    {
                        info.defenceState = CHurtInfo.DefenceState.DefDaze;
                    }
                }
                break;
            case (int)CHurtInfo.HurtState.ICE:  //冻结
                {
                    // Freezing is blocked outright while _iResistBuff[1] is positive. Otherwise
                    // the integer Random.Range(0, 1000) yields 0 to 999, and the freeze lands when
                    // _iResistanceI[0] is at most the roll: 250 lands 750 times in 1000, 0 always
                    // lands and 1000 never does.
                    if ((defer_attr._iResistBuff[1] <= 0) && (defer_attr._iResistanceI[0] <= UnityEngine.Random.Range(0, 1000)))
                    {
                        info.m_HurtState = CHurtInfo.HurtState.ICE;
                    }
                    else
                    {
                        info.defenceState = CHurtInfo.DefenceState.DefIce;
                    }
                }
                break;
            // The caught states ignore resistance and always apply. The frame's Frame value
            // becomes the caught time, at animation speed 1.
            case (int)CHurtInfo.HurtState.CAUGHT_SPEAR_SKILL04:  //技能4记活
                info.m_HurtState = CHurtInfo.HurtState.CAUGHT_SPEAR_SKILL04;
                info.m_fCaugthTime = frame_data.Frame;
                info.m_fAnimeSpeed = 1;
                break;
            case (int)CHurtInfo.HurtState.CAUGHT_PUNCH_ATTACK05:  //重击记活
                info.m_HurtState = CHurtInfo.HurtState.CAUGHT_PUNCH_ATTACK05;
                info.m_fCaugthTime = frame_data.Frame;
                info.m_fAnimeSpeed = 1;
                break;
            case (int)CHurtInfo.HurtState.CAUGHT_PUNCH_SKILL03:  //重击技能03记活
                info.m_HurtState = CHurtInfo.HurtState.CAUGHT_PUNCH_SKILL03;
                info.m_fCaugthTime = frame_data.Frame;
                info.m_fAnimeSpeed = 1;
                break;
            case (int)CHurtInfo.HurtState.CAUGHT_PUNCH_SKILL04:  //重击技能04记活
                info.m_HurtState = CHurtInfo.HurtState.CAUGHT_PUNCH_SKILL04;
                info.m_fCaugthTime = frame_data.Frame;
                info.m_fAnimeSpeed = 1;
                break;
            case (int)CHurtInfo.HurtState.CAUGHT_HEAVY_ATTACK05:  //重击双持记活
                info.m_HurtState = CHurtInfo.HurtState.CAUGHT_HEAVY_ATTACK05;
                info.m_fCaugthTime = frame_data.Frame;
                // The dual-wield caught state plays at the attacker's attack speed instead of 1.
                info.m_fAnimeSpeed = atker_attr._fAtkSpeed ;
                break;
            default:
                break;
        }

        // Distance and combo are filled only when some state was set, so resisted hits carry
        // neither.
        if (info.m_HurtState != CHurtInfo.HurtState.NONE)
        {
            // IP4 is stored in hundredths, so 250 gives a distance of 2.5.
            info.m_fDistance = frame_data.IP4 * 0.01f;
            // The combo count from IP6 is floored at 1.
            info.m_iCombo = frame_data.IP6;
            if (info.m_iCombo < 1)
            {
                info.m_iCombo = 1;
            }
        }


        return info;
    }

    /// <summary>
    /// Heal amount. It is based on Int, or on the first CURE skill's stat and per-mille rate for
    /// skill heals, then scaled by cure_rate percent and the target's heal buff, then multiplied by
    /// HeroHpUp. A null source returns 1, which is not multiplied.
    /// </summary>
    public static int ComputerCurePoint(CharacterAttribute source_attr, CharacterAttribute target_attr, bool is_skill, int cure_rate, SkillType skillType)
    {
        if (source_attr == null)
        {
            return 1;
        }

        // Stays 1 unless the source has an NPCController.
        float fAtkBuff = 1;

		SkillLvInfo.Function skill = null;
		// Picks the list for Skill0 or Skill1. Other types find no CURE skill.
		List<SkillLvInfo.Function> _skillList = skillType == SkillType.Skill0 ? source_attr._pSkills : skillType == SkillType.Skill1 ? source_attr._pSkills1 : null;
		if (_skillList != null)
		{
			for (int i = 0; i < _skillList.Count; i++)
			{
				// Breaks on the first match, so the first CURE entry wins. The damage redirect
				// lookup keeps the last match instead.
				if (_skillList[i].id == (int)SpSkillKind.CURE)
				{
					skill = _skillList[i];
					break;
				}
			}
		}
        
        NPCController controller = source_attr.GetComponent<NPCController>();
        if (controller != null)
        {
            // For NPC sources, AtkBuff is used only when a CURE skill has parameter[0] 0. Every
            // other case, including no skill, uses IntBuff.
            if (skill!=null && skill.parameter[0] == 0)
                fAtkBuff *= controller.AtkBuff;
            else
                fAtkBuff *= controller.IntBuff;
        }

        int value = 0;

        if (is_skill && skill != null)
        {
            if (skill.parameter[0] == 0)
            {
                // parameter[0] 0 heals from Atk and any other value heals from Int. Example: Int
                // 600, rate 1500 and buff 1 give 900.
                value = (int)(source_attr.Atk * (float)skill.parameter[1] * 0.001f * fAtkBuff);
            }
            else
            {
                value = (int)(source_attr.Int * (float)skill.parameter[1] * 0.001f * fAtkBuff);
            }
        }
        else
        {
            // Heals without a CURE skill use plain Int, with no rate.
            value = (int)(source_attr.Int * fAtkBuff);
        }

        // Negative or zero heals become 0.
        if (value < 1)
        {
            value = 0;
        }

        
        // A cure_rate of 0 or below skips this scaling entirely, leaving the unscaled value.
        // Example: 900 at rate 50 with heal buff 1.25 gives 562.
        if (cure_rate > 0)
        {
            value = (int)(value * (float)(cure_rate)*0.01f*target_attr._fCureHpBuff);
        }
        // The final multiply applies after the clamp and scaling. With HeroHpUp 2, 562 becomes
        // 1124.
        return value * GameSettings.Instance.HeroHpUp;
    }

    /// <summary>
    /// SP gain. It is based on Int, or on the first ADDSP skill's chosen stat and per-mille rate,
    /// or a flat amount, then scaled by cure_rate percent. There is no target buff and no HeroHpUp.
    /// A null source returns 1.
    /// </summary>
    public static int ComputerAddSPPoint(CharacterAttribute source_attr, CharacterAttribute target_attr, bool is_skill, int cure_rate, SkillType skillType)
    {
        if (source_attr == null)
        {
            return 1;
        }

        float fAtkBuff = 1;

		SkillLvInfo.Function skill = null;
		// Picks the list for Skill0 or Skill1 and keeps the first ADDSP entry found.
		List<SkillLvInfo.Function> _skillList = skillType == SkillType.Skill0 ? source_attr._pSkills : skillType == SkillType.Skill1 ? source_attr._pSkills1 : null;
		if (_skillList != null)
		{
			for (int i = 0; i < _skillList.Count; i++)
			{
				if (_skillList[i].id == (int)SpSkillKind.ADDSP)
				{
					skill = _skillList[i];
					break;
				}
			}
		}
        
        // NPC buffs apply only for a skill with parameter[0] 0 (AtkBuff) or 1 (IntBuff). Other
        // parameters, and the case with no skill, stay at 1.
        NPCController controller = source_attr.GetComponent<NPCController>();
        if (controller != null)
        {
			if (skill != null && skill.parameter[0] == 0)
			{
				fAtkBuff *= controller.AtkBuff;
			}
			else if (skill != null && skill.parameter[0] == 1)
			{
				fAtkBuff *= controller.IntBuff;
			}
		}

        int value = 0;

        if (is_skill && skill!=null)
        {
			// fx starts at 1, so a parameter[0] outside 0 to 4 yields 1 times the buff.
			float fx = 1;
			float fy = 0;
			if (skill.parameter[0] == 0)
			{
				fx = source_attr.Atk * skill.parameter[1] * 0.001f;
			}
			else if (skill.parameter[0] == 1)
			{
				fx = source_attr.Int * skill.parameter[1] * 0.001f;
			}
			else if (skill.parameter[0] == 2)
			{
				fx = source_attr.TotalSP * skill.parameter[1] * 0.001f;
			}
			else if (skill.parameter[0] == 3)
			{
				fx = source_attr.MaxHP * skill.parameter[1] * 0.001f;
			}
			else if (skill.parameter[0] == 4)
			{
				// Type 4 is a flat gain taken straight from parameter[1], added after the buff
				// multiply so the buff does not scale it. Example: 300 gives 300.
				fx = 0;
				fy = skill.parameter[1];
			}
			// Example: TotalSP 2000 at 150 per mille with buff 1 gives 300.
			value = (int)(fx * fAtkBuff + fy);
        }
        else 
        {
            // Without an ADDSP skill, the gain is Int times the buff, which is 1 unless an NPC
            // skill path set it.
            value = (int)(source_attr.Int * fAtkBuff);
        }

        if (value < 1)
        {
            value = 0;
        }


        // A cure_rate of 0 or below leaves the value unscaled.
        if (cure_rate > 0)
        {
            // The integer product is divided as a float and then truncated. Example: 300 at 70
            // gives 210.
            value = (int)(value * cure_rate / 100f);
        }
        return value;
    }

    public static int ComputeMaxSP(int totalSP)//计算最大爆点数
    {
        // The level starts at 1 and rises by one for each BreakMP threshold strictly below
        // totalSP, stopping at the first that is not. The list is therefore expected in ascending
        // order.
        int MaxSPLevel = 1;
        for (int i = 0; i < GameSettings.Instance.BreakMP().Count; i++)
        {
            // Example: thresholds 100, 300, 600 and totalSP 350 give 1 + 2 = 3. A totalSP equal to
            // a threshold does not count it.
            if (GameSettings.Instance.BreakMP()[i] < totalSP)
            {
                MaxSPLevel += 1;
            }
            else
                break;
        }
        // The level is capped at 6, so the result ranges from 1000 to 6000. In the example above
        // it is 3000.
        MaxSPLevel = MaxSPLevel > 6 ? 6 : MaxSPLevel;
        return MaxSPLevel * 1000;
    }

    /// <summary>
    /// 计算队伍中所有卡的战力之和
    /// </summary>
    /// <param name="cardList"></param>
    /// <returns></returns>
    public static int CardGroupPower(List<Card> cardList)
    {
        // Adds the TotalPower of each non-null card, passing the whole list as team context for
        // equipment and influence. The saint level defaults to 1. An empty list gives 0.
        List<Card> tempCardList = cardList;
        int tempPower = 0;

        foreach (var it in tempCardList)
        {
            Power power = new Power();
            // Null slots are skipped, so teams with empty positions still add up.
            if (it == null)
			{
			}
			else
			{
	            power = FightingFormula.GetCardPower(it, tempCardList);
	            tempPower += power.TotalPower;
			}
        }
        return tempPower;

    }

    /// <summary>
    /// Same as the overload above, but every card is computed at the given saint level.
    /// </summary>
    public static int CardGroupPower(List<Card> cardList, int sanitLevel)
    {
        List<Card> tempCardList = cardList;
        int tempPower = 0;

        foreach (var it in tempCardList)
        {
            Power power = new Power();
            if (it == null)
            {
            }
            else
            {
				power = FightingFormula.GetCardPower(it, tempCardList,sanitLevel);
                tempPower += power.TotalPower;
            }
        }
        return tempPower;

    }

    public static int CardGroupPower(int cardGroupIndex, bool UseSanitLevel)
    {
        // PVP in demo mode returns a fixed figure before any team is read.
        if (Pvp.active && GameSettings.IsDemoMode)
        {
            return 2066;
        }

        // An index outside the stored card groups gives 0.
        if (cardGroupIndex < 0 || cardGroupIndex >= GameApp.Instance.SelfData.CardGroupDataList.Count)
            return 0;

        List<Card> tempCardList = GameApp.Instance.SelfData.CardGroupDataList[cardGroupIndex];

        // In replay, the recorded combat value is returned when a team is stored under the hash of
        // replayTeamKey. Otherwise the live calculation continues.
        if (Game.FightingRecord.FightingRecordController.isPlayMode)
        {
            int teamKey = Game.FightingRecord.FightingRecordController.Instance.replayTeamKey.GetHashCode();
            if (Game.FightingRecord.FightingRecordController.Instance.LoadTeams(teamKey) != null)
            {
                return Game.FightingRecord.FightingRecordController.Instance.LoadTeams(teamKey).playerCombat;
            }
        }

        // Rank battles under the real-time or cross-PVP rule rate CalculateCard instead of the
        // stored group.
        if (Pvp.type == Pvp.PvpType.RankBattle)
        {
            if (Pvp.rule == Pvp.PvpRule.RealTime || Pvp.rule == Pvp.PvpRule.CrossPvp) //defenceList
            {
                tempCardList = FightingFormula.CalculateCard; // defence
            }
        }

        // This overload loops without a null check on the list, unlike the int-only overload.
        int tempPower = 0;
        foreach (var it in tempCardList)
        {
            Power power = new Power();
            if (it == null)
            {
            }
            else
            {
                // With UseSanitLevel set, rank battle real-time or cross PVP uses the static
                // SanitLevel, and every other case uses the player's MilitarySaintLevel. Without
                // it, GetCardPowerCheckSaint adds no saint row at all, not even level 1.
                if (Pvp.type == Pvp.PvpType.RankBattle)
                {
                    if (Pvp.rule == Pvp.PvpRule.RealTime || Pvp.rule == Pvp.PvpRule.CrossPvp)
                    {
                        if (UseSanitLevel)
                        {
                            power = FightingFormula.GetCardPower(it, tempCardList, SanitLevel);
                        }
                        else
                        {
                            power = FightingFormula.GetCardPowerCheckSaint(it, tempCardList, false);
                        }
                        
                    }
                    else
                    {
                        if (UseSanitLevel)
                        {
                            power = FightingFormula.GetCardPower(it, tempCardList, GameApp.Instance.SelfData.MilitarySaintLevel);
                        }
                        else
                        {
                            power = FightingFormula.GetCardPowerCheckSaint(it, tempCardList, false);
                        }          
                    } // calc
                }
                else
                {
                    if (UseSanitLevel)
                    {
                        power = FightingFormula.GetCardPower(it, tempCardList, GameApp.Instance.SelfData.MilitarySaintLevel);
                    }
                    else
                    {
                        power = FightingFormula.GetCardPowerCheckSaint(it, tempCardList,false);
                    }                  
                }
                tempPower += power.TotalPower;
            }
        }

        return tempPower;
    }

    /// <summary>
    /// 计算指定队伍的战力
    /// </summary>
    /// <param name="cardGroupIndex"></param>
    /// <returns></returns>
    public static int CardGroupPower(int cardGroupIndex)
    {
        if (Pvp.active && GameSettings.IsDemoMode)
        {
            return 2066;
        }

        if (cardGroupIndex < 0 || cardGroupIndex >= GameApp.Instance.SelfData.CardGroupDataList.Count)
            return 0;

        List<Card> tempCardList = GameApp.Instance.SelfData.CardGroupDataList[cardGroupIndex];

        if (Game.FightingRecord.FightingRecordController.isPlayMode)
        {
            int teamKey = Game.FightingRecord.FightingRecordController.Instance.replayTeamKey.GetHashCode();
            if (Game.FightingRecord.FightingRecordController.Instance.LoadTeams(teamKey) != null)
            {
                return Game.FightingRecord.FightingRecordController.Instance.LoadTeams(teamKey).playerCombat;
            }
        }
        
        if(Pvp.type==Pvp.PvpType.RankBattle)
        {
            if (Pvp.rule == Pvp.PvpRule.RealTime || Pvp.rule == Pvp.PvpRule.CrossPvp) //defenceList
            {
                tempCardList = FightingFormula.CalculateCard; // defence
            }
        }

        int tempPower = 0;
        // A null or empty list gives 0. Every card here always gets a saint level row.
        if (tempCardList != null && tempCardList.Count != 0)
        {
            foreach (var it in tempCardList)
            {
                Power power = new Power();
                if (it == null)
                {
                }
                else
                {
                    if (Pvp.type == Pvp.PvpType.RankBattle)
                    {
                        if (Pvp.rule == Pvp.PvpRule.RealTime || Pvp.rule == Pvp.PvpRule.CrossPvp)
                        {
                            // Real-time and cross PVP use the shared SanitLevel. Any other mode
                            // uses the player's own MilitarySaintLevel.
                            power = FightingFormula.GetCardPower(it, tempCardList, FightingFormula.SanitLevel);
                        }
                        else
                        {
                            power = FightingFormula.GetCardPower(it, tempCardList, GameApp.Instance.SelfData.MilitarySaintLevel);
                        } // calc
                    }
                    else
                    {
                        power = FightingFormula.GetCardPower(it, tempCardList, GameApp.Instance.SelfData.MilitarySaintLevel);
                    }
                    tempPower += power.TotalPower;
                }
            }
        }

        return tempPower;
    }

    /// <summary>
    /// 计算指定卡的战力
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public static int CardPower(Card card, int level = 1)
    {
        // A null card gives 0.
        if(card == null)
        {
            return 0;
        }
        // A null team list makes GetCardPower treat the card as a team of one.
        return GetCardPower(card, null, level).TotalPower;
    }

    /// <summary>
    /// 计算指定卡军神奖励战力
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public static int CardMilitarySaintPower(Card card)
    {
        if (card == null)
        {
            return 0;
        }
        // GetMilitarySaintCardPower subtracts the level 1 saint row from the card's level 1 power.
        return GetMilitarySaintCardPower(card, null).TotalPower;
    }

    /// <summary>
    /// 根据卡ID查图鉴里的卡
    /// </summary>
    /// <param name="CardID"></param>
    /// <returns></returns>
    public static Card GetCardInAlbumByID(string CardID)
    {
        // Returns null when the id is found in no album.
        Card tempCard = null;

        // Replay mode looks only in the recorded albums, and only for one-on-one PVP. Any other
        // replay returns null.
        if (Game.FightingRecord.FightingRecordController.isPlayMode)
        {
            if (Pvp.IsOneByOne && Pvp.FightingRecordCardAlbums.ContainsKey(CardID))
                tempCard = Pvp.FightingRecordCardAlbums[CardID];

        }
        else
        {
            // Outside replay, the albums are searched in order: own cards, friends, rank battle
            // opponent, opponent, money challenge. The first album holding the id wins.
            if (GameApp.Instance.SelfData.CardAlbum.ContainsKey(CardID))
            {
                tempCard = GameApp.Instance.SelfData.CardAlbum[CardID];
            }

            else if (GameApp.Instance.SelfData.FriendsAlbum.ContainsKey(CardID))
            {
                tempCard = GameApp.Instance.SelfData.FriendsAlbum[CardID];
            }
            else if (Pvp.RackBattleOpponentCardAlbums.ContainsKey(CardID))
            {
                tempCard = Pvp.RackBattleOpponentCardAlbums[CardID];
            }
            else if (Pvp.OpponentCardAlbums.ContainsKey(CardID))
            {
                tempCard = Pvp.OpponentCardAlbums[CardID];
            }
            else if (Pvp.MoneyChallengeCardAlbums.ContainsKey(CardID))
            {
                tempCard = Pvp.MoneyChallengeCardAlbums[CardID];
            }
        }
        return tempCard;
    }

    /// <summary>
    /// 强化和等级
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
	public static Power GetCharPower(Card card)
    {
        // Copies the card's own stats and skill power. A null card yields an empty Power.
        Power power = new Power();

        if (card!=null)
        {
			power.Hp = card.HealthPoint;
			power.Pow = card.SKillPoint;
			power.Str = card.AttackValue;
			power.Int = card.IntPoint;
            power.DsPoint = card.DSPoint;

            power.skillPower = card.GetSkillPower(card);
        }
        return power;
    }

    /// <summary>
    /// 经验加成
    /// </summary>
    /// <param name="Level"></param>
    /// <returns></returns>
    public static Power GetMilitraySaintLevel(int Level)
    {
        // Reads the MilitarySaintTable row keyed by Level, which must exist. Only HP, skill point,
        // attack and Int are set.
        Power power = new Power()
        {
            Hp = CommonData.Instance.MilitarySaintTable.Data[Level].Hp,
            Pow = CommonData.Instance.MilitarySaintTable.Data[Level].Sp,
            Str = CommonData.Instance.MilitarySaintTable.Data[Level].Str,
            Int = CommonData.Instance.MilitarySaintTable.Data[Level].Int
        };

        return power;
    }
    /// <summary>
    /// 影响力加成
    /// </summary>
    /// <param name="card"></param>
    /// <param name="teamList"></param>
    /// <returns></returns>
    public static Power GetInfluencePower(Card card, List<Card> teamList)
    {
        // Collects the equipped cards that can be found, then adds the HP, skill point, attack and
        // Int bonuses that CaculateGroupCardUpgrade_1 computes for the card, its equipment and the
        // team. No DS point is added.
        Power power = new Power();
        if (card!=null)
        {
             // Empty slots, slots holding "0" and ids missing from every album are all left out of
             // this list.
             List<Card> equipCardList= new List<Card>();
             for (int i = 0; i < card.EquipmentList.Length; ++i)
             {
                 if (card.EquipmentList[i] != string.Empty && card.EquipmentList[i] != "0")
                 {
                     Card temp = FightingFormula.GetCardInAlbumByID(card.EquipmentList[i]);
                     if (temp != null)
                         equipCardList.Add(temp);
                 }
             }
             var data = new CardDataUpgrade();
             // The upgrade result is gathered through a fresh CardDataUpgrade, and only its four
             // stat fields are read.
             data.Add(MainUIGeneral.CaculateGroupCardUpgrade_1(card, equipCardList, teamList));
             power.Hp += data.m_HealthPoint;
             power.Pow += data.m_SkillPoint;
             power.Str += data.m_AttackValue;
             power.Int += data.m_IntValue;
        }
         return power;
    }
    /// <summary>
    /// 装备格加成
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
	public static Power GetEquitmentPower(Card card, List<Card> teamList = null)
    {
		// Adds each found equipped card's stats plus its enchant bonuses, its DS point and its
		// equipment skill power. A null card yields an empty Power.
		Power power = new Power();
		if (card!=null)
		{
			List<Card> equipCardList= new List<Card>();
			for (int i = 0; i < card.EquipmentList.Length; ++i)
			{
				// Empty slots and "0" mark an unused equipment slot.
				if (card.EquipmentList[i] != string.Empty && card.EquipmentList[i] != "0")
				{
					Card temp = FightingFormula.GetCardInAlbumByID(card.EquipmentList[i]);
					if (temp != null)
                    {
                        equipCardList.Add(temp);

                        // EquipEnchantValue holds four entries in this order: HP, skill point,
                        // attack, Int.
                        power.Hp += temp.HealthPoint+temp.EquipEnchantValue[0];
                        power.Pow += temp.SKillPoint+temp.EquipEnchantValue[1];
                        power.Str += temp.AttackValue+temp.EquipEnchantValue[2];
                        power.Int += temp.IntPoint + temp.EquipEnchantValue[3];
                        power.DsPoint += temp.DSPoint;
                        // The slot index is passed with the owning card, so the same equipment can
                        // give different skill power in different slots.
                        power.skillPower += temp.GetEquipSkillPower(card, i);
                    }
				}
			}
        }
        return power;
    }

    /// <summary>
    /// 宝具格加成
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public static Power GetTotemPower(Card card)
    {
        // Adds the stats of each opened totem slot and the card's totem skill power. It returns
        // empty for a null card or when the NewGemOff flag is set.
        Power power = new Power();
        if (card != null)
        {
            if (GameApp.Instance.SelfData.Flags.Contains("NewGemOff"))
                return power;
            // Totem slots fill whatever remains of nine after the equipment slots. With four
            // equipment slots, j runs from 4 to 8, giving totem indices 0 to 4, so TotemList must
            // hold at least 9 minus EquipmentList.Length entries.
            for (int j = card.EquipmentList.Length; j < 9; ++j)
            {
                int i = j - card.EquipmentList.Length;
                // Each slot counts only when the card's quality reaches GemOpenLevel for that slot
                // and the slot holds an id other than empty or "0".
                if (card.Info.QualityValue >= CommonData.Instance.GameSettings.GemOpenLevel(i) && card.TotemList[i] != string.Empty && card.TotemList[i] != "0")
                {
                    Card temp = FightingFormula.GetCardInAlbumByID(card.TotemList[i]);
                    if (temp != null)
                    {
                        power.Hp += temp.HealthPoint;
                        power.Pow += temp.SKillPoint;
                        power.Str += temp.AttackValue;
                        power.Int += temp.IntPoint;
                        power.DsPoint += temp.DSPoint;
                    }
                }
            }
            
            // Totem skill power is added even when no totem slot is filled.
            power.skillPower += CommonData.Instance.GetSkillPower(card.TotemSkillID, card.TotemSkillLv,card);
        }
        return power;
    }

    /// <summary>
    /// SHIELD加成
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public static Power GetShieldPower(Card card)
    {
        // The ShieldOff flag or a null card gives an empty Power.
        Power power = new Power();
        if (card != null)
        {
            if (GameApp.Instance.SelfData.Flags.Contains("ShieldOff"))
                return power;
            for (int i = 0; i <card.ShieldList.Length; ++i)
            {
                // Empty slots and "0" mark an unused shield slot.
                if (card.ShieldList[i] != string.Empty && card.ShieldList[i] != "0")
                {
                    Card temp = FightingFormula.GetCardInAlbumByID(card.ShieldList[i]);
                    if (temp == null)
                        continue;
                    // A shield card missing from every album is skipped. The first BGBasicTable
                    // row for its star that matches its level adds percent stat bonuses. Example:
                    // 2000 HP at m_HP 30 gives 600. If no row matches, nothing is added.
                    for (int j = 0; j < CommonData.Instance.BGBasicTable.Data[temp.Star].Count; ++j)
                    {
                        if (CommonData.Instance.BGBasicTable.Data[temp.Star][j].m_Lv == temp.Level)
                        {
                            power.Hp += (int)(temp.HealthPoint / 100f * CommonData.Instance.BGBasicTable.Data[temp.Star][j].m_HP);
                            power.Pow += (int)(temp.SKillPoint / 100f * CommonData.Instance.BGBasicTable.Data[temp.Star][j].m_Skill);
                            power.Str += (int)(temp.AttackValue / 100f * CommonData.Instance.BGBasicTable.Data[temp.Star][j].m_ATK);
                            power.Int += (int)(temp.IntPoint / 100f * CommonData.Instance.BGBasicTable.Data[temp.Star][j].m_MP);
                            // The DS point is added whole, not scaled by the table row. The four
                            // percent stats are truncated one by one.
                            power.DsPoint += temp.DSPoint;
                            break;
                        }
                    }
                }
            }
        }

        return power;
    }

    /// <summary>
    /// 友情技能加成
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public static Power GetFriendSkillPower(Card card)
    {
        // Each friend skill found in the table has two gain slots, and each slot raises one stat
        // by a percent of the card's base value: 1 is HP, 2 is attack, 3 is Int, 4 is skill point.
        // Other types add nothing, and a null FriendSkill list gives an empty Power.
        Power power = new Power();
        if (card!=null)
        {
            List<FriendSkillTableEntry> friendSkillList = new List<FriendSkillTableEntry>();
            // Skill ids missing from FriendSkillTable are skipped. A duplicated id is added twice.
            if (card.FriendSkill == null)
            {
                return power;
            }
            for (int i = 0; i < card.FriendSkill.Count; i++)
            {
                if (CommonData.Instance.FriendSkillTable.Data.ContainsKey(card.FriendSkill[i]))
                {
                    friendSkillList.Add(CommonData.Instance.FriendSkillTable.Data[card.FriendSkill[i]]);
                }
            }


            for (int i = 0; i < friendSkillList.Count; i++)
            {
                if (card != null)
                {
                    // Example: HP 1200 with gain type 1 and value 15 adds 1200 * 15 / 100 = 180.
                    switch (friendSkillList[i].m_GainType0)
                    {
                        case 1:
                            power.Hp += card.HealthPoint * friendSkillList[i].m_GainValue0 / 100;
                            break;
                        case 2:
                            power.Str += card.AttackValue * friendSkillList[i].m_GainValue0 / 100;
                            break;
                        case 3:
                            power.Int += card.IntPoint * friendSkillList[i].m_GainValue0 / 100;
                            break;
                        case 4:
                            power.Pow += card.SKillPoint * friendSkillList[i].m_GainValue0 / 100;
                            break;
                    }

                    // The second slot is applied separately, so one skill can raise two stats, or
                    // the same stat twice.
                    switch (friendSkillList[i].m_GainType1)
                    {
                        case 1:
                            power.Hp += card.HealthPoint * friendSkillList[i].m_GainValue1 / 100;
                            break;
                        case 2:
                            power.Str += card.AttackValue * friendSkillList[i].m_GainValue1 / 100;
                            break;
                        case 3:
                            power.Int += card.IntPoint * friendSkillList[i].m_GainValue1 / 100;
                            break;
                        case 4:
                            power.Pow += card.SKillPoint * friendSkillList[i].m_GainValue1 / 100;
                            break;
                    }
                }
            }
        }
        return power;
    }

    /// <summary>
    /// 卡片战力
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public static Power GetCardPowerCheckSaint(Card card, List<Card> cardsList = null, bool UseSaintLevel = true, int SaintLevel = 1, bool bInf = true)
    {
        // Without a team list, the card forms a team of one for the equipment and influence
        // context.
        if(cardsList == null && card != null)
        {
            cardsList = new List<Card>();
            cardsList.Add(card);
        }
        Power power0 = GetCharPower(card);//强化等级

        Power power1 = GetEquitmentPower(card, cardsList);//装备格

        Power power2 = GetTotemPower(card);//宝具加成

        Power power3 = GetFriendSkillPower(card);//友情技能加成

        // bInf false skips the influence bonus, which is the only part that looks at the rest of
        // the team.
        Power power4 = bInf ? GetInfluencePower(card, cardsList) : new Power();//影响力加成

        Power power5 = GetShieldPower(card);//盾加成

        Power power6 = null;
        Power powerSum = null;

        // UseSaintLevel false leaves the saint row out entirely. That is the variant
        // CardGroupPower uses when asked not to apply a saint level.
        if (UseSaintLevel)
        {
            power6 = GetMilitraySaintLevel(SaintLevel);//经验加成

            powerSum = power0 + power1 + power2 + power3 + power6 + power4 + power5;

        }
        else
        {

            powerSum = power0 + power1 + power2 + power3 + power4 + power5;
        }

        return powerSum;
    }

    public static Power GetCardPower(Card card, List<Card> cardsList = null, int SaintLevel = 1, bool bInf = true)
    {
        // Without a team list, the card forms a team of one.
        if (cardsList == null && card != null)
        {
            cardsList = new List<Card>();
            cardsList.Add(card);
        }
        Power power0 = GetCharPower(card);//强化等级

        Power power1 = GetEquitmentPower(card,cardsList);//装备格

        Power power2 = GetTotemPower(card);//宝具加成

        Power power3 = GetFriendSkillPower(card);//友情技能加成

        Power power4 = bInf ? GetInfluencePower(card, cardsList) : new Power();//影响力加成

        Power power5 = GetShieldPower(card);//盾加成

        // Unlike GetCardPowerCheckSaint, the saint row is always added. The default level is 1.
        Power power6 = GetMilitraySaintLevel(SaintLevel);//经验加成

        Power powerSum = power0 + power1 + power2 + power3 + power6 + power4 + power5;
        return powerSum;
    }

    public static Power GetMilitarySaintCardPower(Card card, List<Card> cardsList = null)
    {
        // Computed at the default saint level 1, so subtracting that row below leaves the card's
        // power without it.
        Power power = GetCardPower(card, cardsList);
        Power power1 = GetMilitraySaintLevel(1);
        return power - power1;
    }

    /// <summary>
    /// 角色防御属性
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public static Resistace GetCharRes(Card card)
    {
        // Reads the seven resist values from the card's Info.
        Resistace res = new Resistace
        {
            DefHitBack = card.Info.m_DefHitBack,
            DefAir = card.Info.m_DefAir,
            DefFly = card.Info.m_DefFly,
            DefEarthshock = card.Info.m_DefEarthshock,
            DefNoise = card.Info.m_DefNoise,
            DefFire = card.Info.m_DefFire,
            DefSleep = card.Info.m_DefSleep
        };
        return res;
    }
    /// <summary>
    /// 装备格防御属性
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public static Resistace GetEquitmentRes(Card card)
    {
        // Starts empty, and each equipment card found in the albums writes its seven resist fields
        // into res. Empty slots, "0" and ids missing from the albums are skipped.
        Resistace res = new Resistace();
        for (int i = 0; i < card.EquipmentList.Length; ++i)
        {
            if (card.EquipmentList[i] != string.Empty && card.EquipmentList[i] != "0")
            {
                Card temp = GetCardInAlbumByID(card.EquipmentList[i]);
                if (temp != null)
                {
                    res.DefHitBack = temp.Info.m_DefHitBack;
                    res.DefAir = temp.Info.m_DefAir;
                    res.DefFly = temp.Info.m_DefFly;
                    res.DefEarthshock = temp.Info.m_DefEarthshock;
                    res.DefNoise = temp.Info.m_DefNoise;
                    res.DefFire = temp.Info.m_DefFire;
                    res.DefSleep = temp.Info.m_DefSleep;
                }
            }
        }
        return res;
    }
    /// <summary>
    /// 宝具格防御属性
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public static Resistace GetTotemRes(Card card)
    {
        // Uses the same totem slot indexing and quality gate as GetTotemPower.
        Resistace res = new Resistace();
        for (int j = card.EquipmentList.Length; j < 9; ++j)
        {
            int i = j - card.EquipmentList.Length;
            if (card.Info.QualityValue >= CommonData.Instance.GameSettings.GemOpenLevel(i) && card.TotemList[i] != string.Empty && card.TotemList[i] != "0")
            {
                Card temp = GetCardInAlbumByID(card.TotemList[i]);
                if (temp != null)
                {
                    res.DefHitBack = temp.Info.m_DefHitBack;
                    res.DefAir = temp.Info.m_DefAir;
                    res.DefFly = temp.Info.m_DefFly;
                    res.DefEarthshock = temp.Info.m_DefEarthshock;
                    res.DefNoise = temp.Info.m_DefNoise;
                    res.DefFire = temp.Info.m_DefFire;
                    res.DefSleep = temp.Info.m_DefSleep;
                }
            }
        }

        return res;
    }
    /// <summary>
    /// 卡片防御属性
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public static Resistace GetCardRes(Card card)
    {
        // Combines the card's own resist values with those from its equipment and totem slots.
        Resistace res0 = GetCharRes(card);//防御力等级

        Resistace res1 = GetEquitmentRes(card);//装备格

        Resistace res2 = GetTotemRes(card);//宝具加成

        Resistace res_sum = res0 + res1 + res2;
        return res_sum;
    }
    /// <summary>
    /// PVP Power Compensation
    /// </summary>
    /// <param name="selfCardsList"></param>
    /// <param name="opponentCardsList"></param>
    /// <param name="selfLevel"></param>
    /// <param name="opponentLevel"></param>
    /// <returns></returns>
    public static float PowerCompensation(List<Card> selfCardsList = null, List<Card> opponentCardsList = null, int selfLevel = 1, int opponentLevel = 1)
    {
        // A factor of at least 1 for PVP. It rises above 1 only when both lists are given and the
        // self team's summed power beats the opponent's, each side rated at its own saint level.
        if(selfCardsList != null && opponentCardsList != null)
        {
            int totalPowerSelf = 0;
            int totalPowerOpponent = 0;
            for (int i = 0; i < selfCardsList.Count; i++)
            {
                if (selfCardsList[i]!=null)
                {
                    totalPowerSelf += GetCardPower(selfCardsList[i], selfCardsList, selfLevel).TotalPower;
                }
            }

            for(int i = 0; i < opponentCardsList.Count; i++)
            {
                if (opponentCardsList[i] != null)
                {
                    totalPowerOpponent += GetCardPower(opponentCardsList[i], opponentCardsList, opponentLevel).TotalPower;
                }
            }

            // Equal or lower self power returns exactly 1.
            if (totalPowerSelf > totalPowerOpponent)
            {
                Debug.LogError("selfPower:" + totalPowerSelf + "  oPower: " + totalPowerOpponent);
                // The cast keeps the ratio from being integer-divided. Example: self 50000,
                // opponent 40000, PVPPowerCompensateNum 0.5: 0.5 * 0.2 * (1 + 1) gives 1 + 0.2 =
                // 1.2.
                return 1 + CommonData.Instance.GameSettings.PVPPowerCompensateNum * ((totalPowerSelf - totalPowerOpponent) / (float)totalPowerSelf) * (1 + (totalPowerSelf - totalPowerOpponent) / 10000f);
            }
            else
                return 1;
      
        }
        else return 1;
    }
}
