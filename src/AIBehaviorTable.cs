/*
 * Parses rows of an AI behavior table into entries that each hold up to two conditions plus skill,
 * cooldown and go-back numbers, then evaluates those conditions for a caller.
 * AIBehaviorEntry.Serialize reads the row and passes each command name and parameter to
 * _AddCondition. That method builds an AICondition, and SetCondition maps the name to a numeric
 * code. At run time the entry's CheckCondition overloads require every condition to pass, while
 * CheckEveryTimeCondition drives the accumulating codes 8 to 11 and resets the caller's damage or
 * time counter when one fires. AIBehaviorTable stores entries by key and returns null instead of a
 * second entry for a key it already holds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GLib;


public class AICondition
{
    /// <summary>
    /// Numeric code set by SetCondition: codes 1 to 7 are checked by CheckCondition and codes 8 to
    /// 11 by CheckEveryTimeCondition, while 0 means no name matched.
    /// </summary>
    public int m_iCMD;
    /// <summary>
    /// Threshold whose meaning depends on the code: a percent for RANDOM and the EVERYHP codes, an
    /// hp ceiling for HP, thousandths for the distance codes and a time value for the time codes.
    /// </summary>
    public int m_iParams;

    public AICondition()
    {

    }
    /// <summary>
    /// Matching ignores case because the name is upper-cased first. An unknown name still stores
    /// param but leaves m_iCMD as it was, so a fresh condition keeps 0 and then passes every
    /// CheckCondition call.
    /// </summary>
    public void SetCondition( string cmd, int param)
    {
        m_iParams = param;
		cmd = cmd.ToUpper();
        if (cmd == "RANDOM")
        {
            m_iCMD = 1;
            return;
        }
        if (cmd == "HP")
        {
            m_iCMD = 2;
            return;
        }
        if (cmd == "FIRST")
        {
            m_iCMD = 3;
            return;
        }
        if (cmd == "DISTANCE")
        {
            m_iCMD = 4;
            return;
        }
        if (cmd == "WDISTANCE")
        {
            m_iCMD = 5;
            return;
        }
        if (cmd == "TIMEBEFORE")
        {
            m_iCMD = 6;
            return;
        }
        if (cmd == "TIMEAFFTER")
        {
            m_iCMD = 7;
            return;
        }
        if (cmd == "EVERYHP")
        {
            m_iCMD = 8;
            return;
        }
        if (cmd == "EVERYTIME")
        {
            m_iCMD = 9;
            return;
        }
        if (cmd == "EVERYHPFOLLOW")
        {
            m_iCMD = 10;
            return ;
        }
        if (cmd == "EVERYTIMEFOLLOW")
        {
            m_iCMD = 11;
            return;
        }
    }

    /// <summary>
    /// Codes above 7 return false here, so an entry holding an every-time condition never passes
    /// this check; code 0 falls to the default and returns true.
    /// </summary>
    public bool CheckCondition(int hp, float distance, bool first,float time)
    {
        switch (m_iCMD)
        {
            case 1:
                {
                    return _Random();
                }
            case 2:
                {
                    return _HP(hp);
                }
            case 3:
                {
                    return _First(first);
                }
            case 4:
                {
                    return _Distance(distance);
                }
            case 5:
                {
                    // WDISTANCE is the inverse of DISTANCE: with param 2500 it holds only while
                    // distance is below 2.5.
                    return !_Distance(distance);
                }
            case 6:
                {
                    // TIMEBEFORE holds while time is still under param, and TIMEAFFTER holds from
                    // param onward.
                    return !_Time(time);
                }
            case 7:
                {
                    return _Time(time);
                }
            default:
                {
                    if (m_iCMD > 7)
                    {
                        return false;
                    }
                    return true;
                }

        }
    }
    /// <summary>
    /// Serves callers with no distance value: both distance codes fail outright here rather than
    /// being treated as met.
    /// </summary>
    public bool CheckCondition(int hp, bool first,float time)
    {
        switch (m_iCMD)
        {
            case 1:
                {
                    return _Random();
                }
            case 2:
                {
                    return _HP(hp);
                }
            case 3:
                {
                    return _First(first);
                }
            case 4:
                {
                    return false;
                }
            case 5:
                {
                    return false;
                }
            case 6:
                {
                    return !_Time(time);
                }
            case 7:
                {
                    return _Time(time);
                }
            default:
                {
                    if (m_iCMD > 7)
                    {
                        return false;
                    }
                    return true;
                }

        }
    }
    /// <summary>
    /// Only codes 8 to 11 can return true, and any other code returns false. Codes 10 and 11 share
    /// the logic of 8 and 9 but never set bImmeAction.
    /// </summary>
    public bool CheckEveryTimeCondition(ref int iAdditiveDamage, int iMaxHP, ref float fTimePass,ref bool bImmeAction)
    {
        switch (m_iCMD)
        {
            case 8:
                {
                    return _EveryHP(ref iAdditiveDamage, iMaxHP,ref bImmeAction);
                }
            case 9:
                {
                    return _EveryTime(ref fTimePass,ref bImmeAction);
                }
            case 10:
                {
                    return _EveryHP(ref iAdditiveDamage, iMaxHP, ref bImmeAction);
                }
            case 11:
                {
                    return _EveryTime(ref fTimePass, ref bImmeAction);
                }
        }
        return false;
    }

    bool _Random()
    {
        // UnityEngine.Random.value lies in [0, 1], so rand spans 0 to 100. A param of 30 passes
        // about 30 percent of calls, a param of 100 or more always passes and a negative param
        // never does.
        float rand = UnityEngine.Random.value * 100;
        if ( rand <= m_iParams)
        {
            return true;
        }
        return false;
    }

    bool _HP(int hp)
    {
        if ( hp <= m_iParams)
        {
            return true;
        }
        return false;
    }

    bool _First(bool first)
    {
        return first;

    }
    bool _Distance(float distance)
    {
        // Param is read in thousandths, so param 2500 passes from distance 2.5 upward.
        if (distance >= m_iParams * 0.001f)
        {
            return true;
        }
        return false;
    }

    bool _Time(float time)
    {
        if (time >= m_iParams)
        {
            return true;
        }
        return false;
    }

    bool _EveryHP(ref int iAdditiveDamage, int iMaxHP,ref bool bImmeAction)
    {
        // Converts accumulated damage to a truncated percent of max HP. For example, 450 of 2000
        // gives 22.5 and then 22, which fires for param 20 but not for 25.
        int damage = (int)(iAdditiveDamage / (float)iMaxHP * 100);
        // The damage > 0 test keeps a param of 0 or less from firing before any damage has been
        // taken.
        if (damage > 0 && damage >= m_iParams)
        {
            if (m_iCMD == 8)
            {
                bImmeAction = true;
            }
            // Clearing the caller's counter means the next trigger needs a fresh param percent of
            // damage. bImmeAction is only ever set true here, so the caller must clear it.
            iAdditiveDamage = 0;
            return true;
        }
        return false;
       
    }
    bool _EveryTime(ref float fTimePass, ref bool bImmeAction)
    {
        // The cast truncates, so with param 5 a value of 4.9 waits and 5.3 fires; the reset to 0
        // then drops the 0.3 overshoot.
        if ((int)fTimePass >= m_iParams)
        {
            fTimePass = 0;
            if (m_iCMD == 9)
            {
                bImmeAction = true;
            }
            return true;
        }
        return false;
    }
}

public class AIBehaviorEntry : GUtEntry
{
    /// <summary>
    /// Values of m_iSkillID; 2 and 3 are the ones CheckCondition gates by useSkill and useFever.
    /// </summary>
    public enum eSkillType
    {
        eSkillType_Emo,
        eSkillType_Attack,
        eSkillType_Skill,
        eSkillType_FSkill,
    }

    /// <summary>
    /// True when any condition uses one of the accumulating codes 8 to 11.
    /// </summary>
    public bool IsEveryTime
    {
        get
        {
            foreach (AICondition c in m_vCondition)
            {
                if (c.m_iCMD > 7 && c.m_iCMD < 12)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public int m_iBehaviorID;

    public float m_fAttackRangeParam = 1.0f;

    /// <summary>
    /// Holds zero, one or two conditions; with none, every check method on this entry returns true.
    /// </summary>
    public List<AICondition> m_vCondition = new List<AICondition>();      

    public int m_iSkillID;

    public float m_fCDTime;

    public float m_fGoBack;

    public int m_iGoBackRate;

    public int m_iUIContentID;

    /// <summary>
    /// Reads eleven columns in fixed order: ID, first command and parameter, second command and
    /// parameter, attack range, skill ID, cooldown, go-back value, go-back rate and UI content ID.
    /// Command cells are indexed directly, so a row too short to reach them throws
    /// IndexOutOfRangeException.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int iIndex = -1;

        m_iBehaviorID = _ToInt32(sRow, ++iIndex, 0);
        string cmd1 = sRow[++iIndex];
        int param1  = _ToInt32(sRow, ++iIndex, 0);
        _AddCondition(cmd1, param1);
        string cmd2 = sRow[++iIndex];
        int param2 = _ToInt32(sRow, ++iIndex, 0);
        _AddCondition(cmd2, param2);
        m_fAttackRangeParam = _ToFloat(sRow,++iIndex, 1.0f);
        m_iSkillID = _ToInt32(sRow, ++iIndex, 0);
        m_fCDTime = _ToFloat(sRow, ++iIndex, 1.0f);
        m_fGoBack = _ToFloat(sRow, ++iIndex, 1.0f);
        m_iGoBackRate = _ToInt32(sRow, ++iIndex, 0);
        m_iUIContentID = _ToInt32(sRow, ++iIndex, 0);
    }

    /// <summary>
    /// All conditions must pass, and the loop stops at the first failure, so a later RANDOM
    /// condition draws no number when an earlier one fails.
    /// </summary>
    public bool CheckCondition(int hp, float distance, bool first,float time)
    {
        foreach (AICondition cond in m_vCondition)
        {
            if (cond.CheckCondition(hp, distance, first, time) == false)
            {
                return false;
            }
        }
        return true;
    }

    public bool CheckCondition(int hp, bool first,float time, ref List<GameObject> pliTargets,bool useSkill,bool useFever)
    {
        // The skill gate runs before the conditions, so a blocked behavior draws no random number.
        if (m_iSkillID == 2 && !useSkill)
        {
            return false;
        }
        if (m_iSkillID == 3 && !useFever)
        {
            return false;
        }
        foreach (AICondition cond in m_vCondition)
        {
            if (cond.CheckCondition(hp, first, time) == false)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Conditions run in order and stop at the first false one. If the first fires and the second
    /// does not, the first has already reset its counter and may have set bImmeAction, even though
    /// the call returns false.
    /// </summary>
    public bool CheckEveryTimeCondition(ref int iAdditiveDamage, int iMaxHP, ref float fTimePass, ref bool bImmeAction)
    {
        foreach (AICondition cond in m_vCondition)
        {
            if (cond.CheckEveryTimeCondition(ref iAdditiveDamage, iMaxHP, ref fTimePass,ref bImmeAction) == false)
            {
                return false;
            }
        }
        return true;
    }
   
    void _AddCondition(string cmd, int param)
    {
        // An empty cell or a "0" cell leaves that condition slot out.
        if (cmd == "0" || cmd.Length == 0)
        {
            return;
        }
        AICondition cond = new AICondition();
        cond.SetCondition(cmd, param);
        m_vCondition.Add(cond);
    }
}

public class AIBehaviorTable : GUtTable
{
    public Dictionary<int, AIBehaviorEntry> Data 
    { 
        get 
        { 
            return m_mapEntry; 
        } 
    }

    public Dictionary<int, AIBehaviorEntry> m_mapEntry = new Dictionary<int, AIBehaviorEntry>();

    /// <summary>
    /// A spare entry created with the table; this class does not place it in m_mapEntry.
    /// </summary>
    public AIBehaviorEntry m_pNullAI = new AIBehaviorEntry();

    public AIBehaviorTable(string fn)
        : base(fn)
    {

    }

    /// <summary>
    /// A key already in m_mapEntry gets null and keeps its first entry; otherwise a fresh entry is
    /// stored and returned.
    /// </summary>
    protected override GUtEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        AIBehaviorEntry all = new AIBehaviorEntry();
        m_mapEntry.Add(iKey, all);
        return all;
    }
}
