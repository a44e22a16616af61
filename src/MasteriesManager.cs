/*
 * A singleton that sums the bonuses of the player's mastery skills for four groups, suffixed spd,
 * str, def and wpn. parseAllBasicPower resets every total and rebuilds them from the four
 * masteriesSkill lists in PlayerData.Instance, so the fields are current only after it has run on
 * the latest skill data. couldReset checks PlayerData.Instance.masteries for any positive entry
 * whose key falls in a given camp.
 */
using System.Collections.Generic;
using GLib;
using Game;

public class MasteriesManager
{
    private MasteriesManager() { }
    /// <summary>
    /// The instance is created eagerly with the static field and is reachable only through
    /// Instance, because the constructor is private.
    /// </summary>
    private static readonly MasteriesManager _instance = new MasteriesManager();
    public static MasteriesManager Instance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// Each group has three int totals that add up flat values, and a string that gathers one
    /// translated line for every function that is not one of those three types.
    /// </summary>
    public int totalHp_spd = 0;//固定牌总加成
    public int totalAtk_spd = 0;
    public int totalInt_spd = 0;
    public string totalInfluence_spd = string.Empty;
    public int totalHp_str = 0;//固定牌总加成
    public int totalAtk_str = 0;
    public int totalInt_str = 0;
    public string totalInfluence_str = string.Empty;
    public int totalHp_def = 0;//固定牌总加成
    public int totalAtk_def = 0;
    public int totalInt_def = 0;
    public string totalInfluence_def = string.Empty;
    public int totalHp_wpn = 0;//固定牌总加成
    public int totalAtk_wpn = 0;
    public int totalInt_wpn = 0;
    public string totalInfluence_wpn = string.Empty;
    public void parseAllBasicPower()
    {
        // Every total is zeroed first, so repeated calls rebuild the totals rather than adding on
        // top of earlier results.
        totalHp_spd = 0;
        totalAtk_spd = 0;
        totalInt_spd = 0;
        totalInfluence_spd = string.Empty;
        totalHp_str = 0;
        totalAtk_str = 0;
        totalInt_str = 0;
        totalInfluence_str = string.Empty;
        totalHp_def = 0;
        totalAtk_def = 0;
        totalInt_def = 0;
        totalInfluence_def = string.Empty;
        totalHp_wpn = 0;
        totalAtk_wpn = 0;
        totalInt_wpn = 0;
        totalInfluence_wpn = string.Empty;
        foreach (SkillLvInfo info in PlayerData.Instance.masteriesSkill_spd)
        {
            // Each function with an id of 1 or more is classed by parameter[0]: 0 adds
            // parameter[2] to totalHp, 1 adds it to totalAtk, 2 adds it to totalInt, and any other
            // value appends the skill's m_TipID1 translation plus a newline. Example: functions
            // {id 5, [1, _, 30]} and {id 6, [0, _, 200]} add 30 to totalAtk_spd and 200 to
            // totalHp_spd. A skill with two functions of other types appends its tip twice.
            for (int i = 0; i < info.m_Function.Length; i++)
            {
                if (info.m_Function[i].id < 1)
                    continue;
                if (info.m_Function[i].parameter[0] == 0)
                {
                    totalHp_spd += info.m_Function[i].parameter[2];
                }
                else if (info.m_Function[i].parameter[0] == 1)
                {
                    totalAtk_spd += info.m_Function[i].parameter[2];
                }
                else if (info.m_Function[i].parameter[0] == 2)
                {
                    totalInt_spd += info.m_Function[i].parameter[2];
                }
                else
                {
                    totalInfluence_spd = totalInfluence_spd + CommonData.Instance.TranslatedString(info.m_TipID1) + "\n";
                }
            }
        }
        // The str, def and wpn loops repeat the same rules, each on its own list and into its own
        // totals.
        foreach (SkillLvInfo info in PlayerData.Instance.masteriesSkill_str)
        {
            for (int i = 0; i < info.m_Function.Length; i++)
            {               
                if (info.m_Function[i].id < 1)
                    continue;
                if (info.m_Function[i].parameter[0] == 0)
                {
                    totalHp_str += info.m_Function[i].parameter[2];
                }
                else if (info.m_Function[i].parameter[0] == 1)
                {
                    totalAtk_str += info.m_Function[i].parameter[2];
                }
                else if (info.m_Function[i].parameter[0] == 2)
                {
                    totalInt_str += info.m_Function[i].parameter[2];
                }
                else
                {
                    totalInfluence_str = totalInfluence_str + CommonData.Instance.TranslatedString(info.m_TipID1) + "\n";
                }
            }
        }
        foreach (SkillLvInfo info in PlayerData.Instance.masteriesSkill_def)
        {
            for (int i = 0; i < info.m_Function.Length; i++)
            {               
                if (info.m_Function[i].id < 1)
                    continue;
                if (info.m_Function[i].parameter[0] == 0)
                {
                    totalHp_def += info.m_Function[i].parameter[2];
                }
                else if (info.m_Function[i].parameter[0] == 1)
                {
                    totalAtk_def += info.m_Function[i].parameter[2];
                }
                else if (info.m_Function[i].parameter[0] == 2)
                {
                    totalInt_def += info.m_Function[i].parameter[2];
                }
                else
                {
                    totalInfluence_def = totalInfluence_def + CommonData.Instance.TranslatedString(info.m_TipID1) + "\n";
                }
            }
        }
        foreach (SkillLvInfo info in PlayerData.Instance.masteriesSkill_wpn)
        {
            for (int i = 0; i < info.m_Function.Length; i++)
            {
                if (info.m_Function[i].id < 1)
                    continue;
                if (info.m_Function[i].parameter[0] == 0)
                {
                    totalHp_wpn += info.m_Function[i].parameter[2];
                }
                else if (info.m_Function[i].parameter[0] == 1)
                {
                    totalAtk_wpn += info.m_Function[i].parameter[2];
                }
                else if (info.m_Function[i].parameter[0] == 2)
                {
                    totalInt_wpn += info.m_Function[i].parameter[2];
                }
                else
                {
                    totalInfluence_wpn = totalInfluence_wpn + CommonData.Instance.TranslatedString(info.m_TipID1) + "\n";
                }
            }
        }        
    }
    /// <summary>
    /// Returns true as soon as any mastery entry in the camp has a positive value. The camp is the
    /// key's integer quotient by 10000000: key 20000105 gives 2, so couldReset(2) is true when that
    /// entry's value is above 0. With no such entry, or an empty collection, it returns false.
    /// </summary>
    public bool couldReset(int camp)
    {
        foreach(KeyValuePair<int,int> kvp in PlayerData.Instance.masteries.GetEnumerator())
        {
            if (kvp.Key / 10000000 == camp && kvp.Value > 0)
                return true;
        }
        return false;
    }
}
