/*
 * Parses rows of the AI table into entries holding a list of behavior IDs, five AI state IDs, a
 * purpose, two dodge rates and two cooldown times. AITable keeps the entries by key and returns
 * null instead of a second entry for a key it already holds.
 */
using UnityEngine;
using System.Collections.Generic;
using GLib;


public class AIEntry : GUtEntry
{
    public int m_iAIID;                                          //AI ID
    public int m_iPurpose;                                       //0 attack,1 protect,2 fight
    public int m_iOnHitDodgeRate;                                //attacked will dodge AI
    public int m_iOnFailDodgeRate;                               //attack fail will dodge AI
    public int[] m_vAIStateID = new int[5];                      //what condition will perform AI
    public List<int> m_vBehavior= new List<int>();               //list of behavior
    public float m_fSkillCDTime;                                 //skill cd time
    public float m_fFeverSkillCDTime;                            //fever skill cd time

    /// <summary>
    /// Column 0 is the AI ID, columns 1 to 9 are behavior IDs with zeros skipped, and columns 10 to
    /// 14 are the five state IDs. Columns 15 to 19 hold the purpose, hit dodge rate, fail dodge
    /// rate, skill cooldown and fever skill cooldown.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int index = -1;
        m_iAIID = _ToInt32(sRow, ++index, 0);

        ++index;
        // The loop ends with index at 10, which is why the first state ID reads index without a
        // pre-increment.
        for (; index != 10; ++index)
        {
            int id = _ToInt32(sRow, index, 0);
            if (id != 0)
            {
                m_vBehavior.Add(id);
            }
        }

        m_vAIStateID[0] = _ToInt32(sRow, index, 0);
        m_vAIStateID[1] = _ToInt32(sRow, ++index, 0);
        m_vAIStateID[2] = _ToInt32(sRow, ++index, 0);
        m_vAIStateID[3] = _ToInt32(sRow, ++index, 0);
        m_vAIStateID[4] = _ToInt32(sRow, ++index, 0);

        m_iPurpose = _ToInt32(sRow, ++index, 0);
        m_iOnHitDodgeRate = _ToInt32(sRow, ++index, 0);
        m_iOnFailDodgeRate = _ToInt32(sRow, ++index, 0);
        m_fSkillCDTime = _ToFloat(sRow, ++index, 0.0f);
        m_fFeverSkillCDTime = _ToFloat(sRow, ++index, 0.0f);

    }
}

public class AITable : GUtTable
{
    public Dictionary<int, AIEntry> Data { get { return m_mapEntry; } }

    public Dictionary<int, AIEntry> m_mapEntry = new Dictionary<int, AIEntry>();

    public AITable(string fn)
        : base(fn)
    {

    }

    protected override GUtEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return null;
        }
        AIEntry all = new AIEntry();
        m_mapEntry.Add(iKey, all);
        return all;
    }
}
