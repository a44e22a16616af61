/*
 * Loads equipment skill rows into lists keyed by id, since several rows can share a key, and
 * answers lookups on them. With GameSettings.FastLoadTable on, _MakeEntry only passes the key to
 * fastParseRowKey and the container builds a key's list through _makeEntryOne and makeEntryListOne
 * using m_DataEnd; otherwise each row becomes a new EquipSkill appended to its key's list in row
 * order. The lookups return the first entry for an id, the entry whose skill ids match a given
 * list, or one skill id from the first entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class EquipSkillTable : GUtTable
    {
        private Dictionary<int, int[]> m_DataEnd = new Dictionary<int, int[]>();
        public TableContainer<int, List<EquipSkill>> m_EquipSkillListMap = new TableContainer<int, List<EquipSkill>>();

        public EquipSkillTable(string fn)
            : base(fn)
        {
            if (GameSettings.FastLoadTable)
            {
                this._fastLoad = true;
                this.m_EquipSkillListMap.MakeEntryFun = _makeEntryOne;
            }
        }

        List<EquipSkill> _makeEntryOne(int key, int[] lineno)
        {
            return this.makeEntryListOne(key, lineno, this.m_EquipSkillListMap, this.m_DataEnd);
        }

        protected override GUtEntry _MakeEntry(int iKey)
        {
            if (this._fastLoad)
            {
                this.fastParseRowKey(iKey, this.m_EquipSkillListMap, this.m_DataEnd);
                return null;
            }
            else
            {
                EquipSkill entry = new EquipSkill();

                if (m_EquipSkillListMap.ContainsKey(iKey))
                {
                    this.m_EquipSkillListMap[iKey].Add(entry);
                }
                else
                {
                    List<EquipSkill> lData = new List<EquipSkill>();
                    lData.Add(entry);
                    m_EquipSkillListMap.Add(iKey, lData);
                }
                return entry;
            }
        }

        public EquipSkill GetFirstEquipSkill(int id)
        {
            EquipSkill skill = null;
            if (m_EquipSkillListMap.ContainsKey(id))
            {
                skill = m_EquipSkillListMap.Count > 0 ? m_EquipSkillListMap[id].First() : null;
            }
            return skill;
        }

        public EquipSkill FindEquipSkill(int id, List<int> materials)
        {
            EquipSkill skill = null;
            if (m_EquipSkillListMap.ContainsKey(id))
            {
                // Matches the first entry whose SkillsID equals materials element by element in
                // the same order; a null materials list matches nothing.
                skill = m_EquipSkillListMap[id].Find(x => materials != null && x.SkillsID.SequenceEqual(materials));
            }
            return skill;
        }

        public int GetSkillID(int baseID, int n)
        {
            EquipSkill skill = GetFirstEquipSkill(baseID);
            // Returns the n-th skill id of the first entry, or 0: for skill ids [101, 205], n = 1
            // gives 205 and n = 2 gives 0.
            return skill != null && skill.SkillsID.Count > n ? skill.m_SkillsID[n] : 0;
        }
    }
}
