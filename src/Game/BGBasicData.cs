/*
 * Two table loaders that group rows by key into lists: BGBasicTable holds per-level stat rows, and
 * BGSkillTable holds combo-to-skill rows. Each table caches a derived maximum on first access.
 * MaxLv and MaxCombo sort only the first key's list in place and take its last element, so they
 * reflect that group alone, while MaxStar scans every key.
 */
using System;
using System.Collections.Generic;
using GLib;

namespace Game
{
    #region 官方正确等级设定
    public sealed class BGBasicEntry : GUtEntry
    {
        public int m_ID = 0;
        public int m_Lv = 0;
        public int m_HP = 0;
        public int m_ATK = 0;
        public int m_Skill = 0;
        public int m_MP = 0;
        public int m_NeedExp = 0;
        public int m_ProvideExp = 0;

        public BGBasicEntry()
        {
        }

        /// <summary>
        /// Columns are read in order: ID, level, HP, ATK, skill, MP, needed experience and provided
        /// experience, each with 0 passed as the default.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;
            m_ID = _ToInt32(row, ++i, 0);
            m_Lv = _ToInt32(row, ++i, 0);
            m_HP = _ToInt32(row, ++i, 0);
            m_ATK = _ToInt32(row, ++i, 0);
            m_Skill = _ToInt32(row, ++i, 0);
            m_MP = _ToInt32(row, ++i, 0);
            m_NeedExp = _ToInt32(row, ++i, 0);
            m_ProvideExp = _ToInt32(row, ++i, 0);
        }
    }

    public class BGBasicTable : GUtTable
    {
        /// <summary>
        /// -1 means not yet computed. On an empty table the getters return -1 and try again on the
        /// next call.
        /// </summary>
        private int _MaxLv = -1;
        private int _MaxStar = -1;
        public Dictionary<int, List<BGBasicEntry>> m_mapEntry = new Dictionary<int, List<BGBasicEntry>>();

        public BGBasicTable(string fn) : base(fn) { }

        /// <summary>
        /// Rows sharing a key are appended to the same list in load order, so duplicate keys are
        /// kept rather than dropped.
        /// </summary>
        protected override GUtEntry _MakeEntry(int iKey)
        {
            if (!m_mapEntry.ContainsKey(iKey))
            {
                m_mapEntry.Add(iKey, new List<BGBasicEntry>());
            }
            BGBasicEntry ch = new BGBasicEntry();
            m_mapEntry[iKey].Add(ch);
            return ch;
        }

        public Dictionary<int, List<BGBasicEntry>> Data
        {
            get
            {
                return m_mapEntry;
            }
        }

        public int MaxLv
        {
            get
            {
                // The first key is whichever the dictionary enumerates first. If its levels run
                // from 1 to 60, the result is 60.
                if (_MaxLv < 0)
                {
                    List<int> keys = new List<int>(Data.Keys);
                    if (keys.Count > 0)
                    {
                        // Sorting in place reorders the stored list, so later readers of Data see
                        // that group ordered by level.
                        Data[keys[0]].Sort((x, y) => x.m_Lv.CompareTo(y.m_Lv));
                        _MaxLv = Data[keys[0]][Data[keys[0]].Count - 1].m_Lv;
                    }
                }
                return _MaxLv;
            }
        }

        public int MaxStar
        {
            get
            {
                // Starting from -1 and comparing with >=, the scan takes the largest key; for
                // example, keys 3, 5 and 1 give 5.
                if (_MaxStar < 0)
                {
                    List<int> keys = new List<int>(Data.Keys);
                    for (int i = 0; i < keys.Count; i++)
                    {
                        if (keys[i] >= _MaxStar)
                        {
                            _MaxStar = keys[i];
                        }
                    }
                }
                return _MaxStar;
            }
        }
    }
    #endregion

    #region 连击规则
    public sealed class BGSkillEntry : GUtEntry
    {
        public int m_ID = 0;
        public int m_Combo = 0;
        public int m_SkillID = 0;

        public BGSkillEntry()
        {
        }

        /// <summary>
        /// Columns are read in order: ID, combo count and skill ID.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;
            m_ID = _ToInt32(row, ++i, 0);
            m_Combo = _ToInt32(row, ++i, 0);
            m_SkillID = _ToInt32(row, ++i, 0);
        }
    }

    public class BGSkillTable : GUtTable
    {
        private int _MaxCombo = -1;
        public Dictionary<int, List<BGSkillEntry>> m_mapEntry = new Dictionary<int, List<BGSkillEntry>>();

        public BGSkillTable(string fn) : base(fn) { }

        protected override GUtEntry _MakeEntry(int iKey)
        {
            if (!m_mapEntry.ContainsKey(iKey))
            {
                m_mapEntry.Add(iKey, new List<BGSkillEntry>());
            }
            BGSkillEntry ch = new BGSkillEntry();
            m_mapEntry[iKey].Add(ch);
            return ch;
        }

        public Dictionary<int, List<BGSkillEntry>> Data
        {
            get
            {
                return m_mapEntry;
            }
        }

        public int MaxCombo
        {
            get
            {
                if (_MaxCombo < 0)
                {
                    List<int> keys = new List<int>(Data.Keys);
                    if (keys.Count > 0)
                    {
                        // This follows the same pattern as MaxLv: the first group is sorted by
                        // combo and its last value is cached.
                        Data[keys[0]].Sort((x, y) => x.m_Combo.CompareTo(y.m_Combo));
                        _MaxCombo = Data[keys[0]][Data[keys[0]].Count - 1].m_Combo;
                    }
                }
                return _MaxCombo;
            }
        }
    }
    #endregion
}
