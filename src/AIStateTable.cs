/*
 * Parses rows of an AI state table into entries that pair one optional AICondition with an
 * attribute change and its parameter. Each entry evaluates that condition either against the
 * caller's own HP or against a specific monster. Serialize builds the condition through
 * _AddCondition and maps the attribute name through _SetAttrState. The target-aware CheckCondition
 * looks for the monster among live GameObjects first, then among dead IDs, and feeds the condition
 * either an HP percent or -1. AIStateTable stores entries by key and returns null for a repeated
 * key.
 */
using System;
using System.Collections.Generic;
using GLib;
using UnityEngine;

public class AIState
{
    public AIStateEntry m_pAIStateEntry = null;
    public bool m_bDoing = false;
}

public class AIStateEntry : GUtEntry
{
    public int m_iStateID;                                     //AI state ID
    public int m_iTargetMonsterID;                             //if = 0,self,if !=0 other monster
	public AICondition m_pCodition = null;                     // 类型和触发数值
    public int m_iAttr;
    public int m_iParam;
    public bool m_bEffect;
    public int m_iUIContentID;
    public int m_iDialogContentID;

    /// <summary>
    /// Values of m_iAttr, in the order _SetAttrState assigns them (ATKSPEED = 0 ... DAMAGE = 8).
    /// </summary>
    public enum eAttrType
    {
        eAttrType_Atk,
        eAttrType_Mov,
        eAttrType_Power,
        eAttrType_Int,
        eAttrType_ChangeAI,
        eAttrType_SpawnEnemy,
        eAttrType_Def,
        eAttrType_Invincible,
        eAttrType_DamageRate,
    }

    /// <summary>
    /// Columns are fixed: state ID, target monster ID, condition name and value, attribute name and
    /// value, effect flag, UI content ID and dialog content ID. Every number goes through
    /// int.Parse, which throws on an empty or non-numeric cell, so all numeric columns must be
    /// filled.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        m_iStateID = int.Parse(sRow[0]);
        m_iTargetMonsterID = int.Parse(sRow[1]);
        _AddCondition(sRow[2], int.Parse(sRow[3]));
        _SetAttrState(sRow[4], int.Parse(sRow[5]));
		// Any positive value turns the effect on; 0 and negative values leave it off.
		if(int.Parse(sRow[6]) > 0){
			m_bEffect = true;
		}else{
			m_bEffect = false;
		}
        m_iUIContentID = int.Parse(sRow[7]);
        m_iDialogContentID = int.Parse(sRow[8]);
    }

    /// <summary>
    /// A state with no condition always passes.
    /// </summary>
    public bool CheckCondition(int hp, float distance, bool first,float time)
    {
        if (m_pCodition != null)
        {
            return m_pCodition.CheckCondition(hp, distance, first, time);
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// For a nonzero target ID, the first live target whose CharacterAttribute carries that monster
    /// ID decides the result, but only when a condition exists. With no condition the scan moves on
    /// and can end at the dead list or at false.
    /// </summary>
    public bool CheckCondition(int hp, bool first, float time,ref List<GameObject> pliTargets,ref List<int> pliDeadTargets)
    {
        if (m_iTargetMonsterID != 0)
        {
            foreach (GameObject go in pliTargets)
            {
                if (go != null)
                {
                    CharacterAttribute attr = go.GetComponent<CharacterAttribute>();
                    if(attr != null)
                    {
                        if( m_iTargetMonsterID == attr._iMonserID)
                        {
                            if( m_pCodition != null)
                            {
                                // HP is passed as a truncated percent: 350 of 1000 gives 35, so an
                                // HP condition with value 40 passes.
                                return m_pCodition.CheckCondition( (int)( (attr.HP / (float)attr.MaxHP) * 100), first, time);
                            }
                        }
                    }
                }
            }

            // Passing -1 as HP makes an HP condition with any value of -1 or more hold for a dead
            // target.
            for (int i = 0; i < pliDeadTargets.Count; i++)
            {
                if (m_iTargetMonsterID == pliDeadTargets[i])
                {
                    // With no condition set, a dead target counts as satisfied.
                    return m_pCodition == null || m_pCodition.CheckCondition(-1, first, time);
                }
            }
            // No live target matched with a condition set, and the ID is not in the dead list.
            return false;
        }
        else
        {
            if (m_pCodition != null)
            {
                return m_pCodition.CheckCondition(hp, first, time);
            }
            else
            {
                return true;
            }
        }
    }

    void _AddCondition( string cmd, int param)
    {
        // An empty or "0" cell keeps m_pCodition null, which the check methods treat as always
        // met.
        if (cmd == "0" || cmd.Length == 0) return;

		m_pCodition = new AICondition();
		m_pCodition.SetCondition(cmd,param);
    }

    /// <summary>
    /// Param is stored even when the name is unknown. An unknown name leaves m_iAttr unchanged,
    /// which on a fresh entry is 0, the same value as eAttrType_Atk.
    /// </summary>
    void _SetAttrState( string cmd, int param)
    {
            cmd = cmd.ToUpper();
            m_iParam = param;
            if (cmd == "ATKSPEED")
            {
                m_iAttr = (int)eAttrType.eAttrType_Atk;
                return;
            }
            if (cmd == "MOVESPEED")
            {
                m_iAttr = (int)eAttrType.eAttrType_Mov;
                return;
            }
            if (cmd == "ATK")
            {
                m_iAttr = (int)eAttrType.eAttrType_Power;
                return;
            }
            if (cmd == "INT")
            {
                m_iAttr = (int)eAttrType.eAttrType_Int;
                return;
            }
            if (cmd == "AI")
            {
                m_iAttr = (int)eAttrType.eAttrType_ChangeAI;
                return;
            }
            if (cmd == "SUMMON")
            {
                m_iAttr = (int)eAttrType.eAttrType_SpawnEnemy;
                return;
            }
            if (cmd == "DEF")
            {
                m_iAttr = (int)eAttrType.eAttrType_Def;
                return;
            }
            if (cmd == "INVI")
            {
                m_iAttr = (int)eAttrType.eAttrType_Invincible;
                return;
            }
            if (cmd == "DAMAGE")
            {
                m_iAttr = (int)eAttrType.eAttrType_DamageRate;
                return;
            }
            return;
    }
    public bool IsSummon()
    {
        return m_iAttr == (int)eAttrType.eAttrType_SpawnEnemy;
    }
}

public class AIStateTable : GUtTable
{
    public Dictionary<int, AIStateEntry> Data { get { return m_mapEntry; } }
    public Dictionary<int, AIStateEntry> m_mapEntry = new Dictionary<int, AIStateEntry>();
    public AIStateTable(string fn)
        : base(fn)
    {

    }
    /// <summary>
    /// A repeated key gets null and the first entry is kept.
    /// </summary>
    protected override GUtEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        AIStateEntry all = new AIStateEntry();
        m_mapEntry.Add(iKey, all);
        return all;
    }
}
