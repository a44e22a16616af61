/*
 * Loads per-level skill rows and groups them by skill ID. Rows are parsed eagerly, or, when
 * GameSettings.FastLoadTable is on, each row's line position is registered so a factory can build
 * the lists later. GameSettings.NewSkillTable chooses the container, either m_Data of SkillLvInfo
 * lists or m_NewData of NewSkillLvInfo lists. Each lookup branches on the same flag, so it must
 * stay fixed after loading. In the old layout a list position stands for a level; in the new
 * layout lookups go to the first entry stored for the skill.
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
	public sealed class SkillLvInfo : GUtEntry
	{
		// Skill LV Info
		public enum CoditionType
		{
            AllPass = 0,
            HP25PCBelow = 10,
            HP100PCOver = 20,
            HP80PCOver = 21,
            HP60PCOver = 22,
            Combo50 = 30,
            Combo = 31,
            AtkDamage = 40,
			AtkEnemy = 41,
			ChangePC = 50,
			Guts = 60,
			SceneDayTime = 70,			// 使用场景的昼/夜，13/14，白夜模式
			SceneCondition = 71,		// 使用场景的天气，15/16/17，晴天、雨天、雪天
            SceneLocation = 72,			// 使用场景，18/19/20，街道、室外、宇宙
			HPBelow = 80				// 目標HP低於
		}
		/// <summary>
		/// One effect slot of a level row: an effect id, three integer parameters and a text
		/// parameter; the methods below classify it by id alone.
		/// </summary>
		public class Function
		{
			public int id;
			public int[] parameter;
            public string sParameter = "buff01";

			// 移除玩家异常的卡片响应技
			public bool IsCureSkill()
			{
				return id == 102;
			}

			// 玩家使用的BUFF
			public bool IsBuffSkill()
			{
				// Both bounds are inclusive, covering 22 ids; the debuff range below sits exactly
				// 100 higher.
				return (id >= 201 && id <= 222);
			}

			// 敌人使用的DEBUFF
			public bool IsDeBuffSkill()
			{
				return (id >= 301 && id <= 322);
			}

			// 玩家使用的DOT技能，/104/105/106/107/108/109/110/111/112
			public bool IsDOTSkill()
			{
				return (id >= 104 && id <= 112);
			}

			// 召唤技能，/401
			public bool IsSummonSkill()
			{
				return (id == 401);
			}
		}

        public int m_ID;
        public int m_Level;
		public int m_EnergyCost;
		public int m_CooldownTime;
		public int m_Type;
		public Function[] m_Function;
		public int m_Target;
		public int m_Cover;
		public int[] m_Codition;
		public int m_NameID;
		public int m_TipID1;
		public int m_TipID2;
        public string m_PoseName = string.Empty;
        public int m_LvUpExp;
        public int m_FeedExp;
        public int m_Mat1ID;
        public int m_Mat1Amount;
        public int m_Mat2ID;
        public int m_Mat2Amount;

		/// <summary>
		/// True only when the target column holds -1; 0 or any other value counts as a non-self
		/// target.
		/// </summary>
		public bool IsSelfSkill
		{
			get
			{
				return m_Target == -1;
			}
		}

		/// <summary>
		/// Reads 34 columns in a fixed order: ID, level, energy cost, cooldown and type in columns
		/// 0–4, then three effect blocks of five columns each (id, three parameters, text) in 5–19.
		/// Next come target 20, cover 21, two conditions 22–23, name and two tip IDs 24–26, and
		/// pose name 27 as raw text. Experience and the two material ID/amount pairs fill 28–33.
		/// Inserting a column shifts every later field.
		/// </summary>
		public override void Serialize(string[] row)
		{
			int i = -1;

            m_ID = _ToInt32(row, ++i);
            m_Level = _ToInt32(row, ++i);
			m_EnergyCost = _ToInt32(row, ++i);
			m_CooldownTime = _ToInt32(row, ++i);
			m_Type = _ToInt32(row, ++i);

			m_Function = new Function[3];
			for(int k=0; k<m_Function.Length; ++k)
			{
				m_Function[k] = new Function();

				m_Function[k].id = _ToInt32(row, ++i);
				m_Function[k].parameter = new int[3];
				for(int j=0; j<m_Function[k].parameter.Length; ++j)
				{
					m_Function[k].parameter[j] = _ToInt32(row, ++i);
				}
                m_Function[k].sParameter = row[++i];
			}

			m_Target = _ToInt32(row, ++i);
			m_Cover = _ToInt32(row, ++i);

			m_Codition = new int[2];
			for(int j=0; j != m_Codition.Length; ++j)
			{
				m_Codition[j] = _ToInt32(row, ++i);
			}

			m_NameID = _ToInt32(row, ++i);
			m_TipID1 = _ToInt32(row, ++i);
			m_TipID2 = _ToInt32(row, ++i);
            m_PoseName = row[++i];
            m_LvUpExp = _ToInt32(row, ++i);
            m_FeedExp = _ToInt32(row, ++i);
            m_Mat1ID = _ToInt32(row, ++i);
            m_Mat1Amount = _ToInt32(row, ++i);
            m_Mat2ID = _ToInt32(row, ++i);
            m_Mat2Amount = _ToInt32(row, ++i);
		}
	}


	public class SkillLvTable : GUtTable
	{
        private TableContainer<int, List<SkillLvInfo>> m_Data;
        private TableContainer<int, List<NewSkillLvInfo>> m_NewData;
		/// <summary>
		/// Passed together with whichever container is active to both fast-load helpers, so the old
		/// and new layouts share it.
		/// </summary>
		private Dictionary<int, int[]> m_DataEnd;
        /// <summary>
        /// Shared empty list returned for unknown skills so callers can iterate without a null
        /// check; adding to it would affect every later caller.
        /// </summary>
        private static List<SkillLvInfo> DUMMY_LIST = new List<SkillLvInfo>();

		public SkillLvTable(string fn) : base(fn)
		{
            m_Data = new TableContainer<int, List<SkillLvInfo>>();
            m_NewData = new TableContainer<int, List<NewSkillLvInfo>>();
            m_DataEnd = new Dictionary<int, int[]>();

            // Fast load defers parsing: rows only have their positions registered, and the factory
            // assigned here turns a key and its line numbers into the entry list.
            if (GameSettings.FastLoadTable)
            {
                if (!GameSettings.NewSkillTable)
                {
                    m_Data.MakeEntryFun = this._qentry;
                }
                else
                {
                    m_NewData.MakeEntryFun = this._qentryNew;
                }
				_fastLoad = true;
				OnEntryUpdate = _SplitRow;
			}
			else
			{
				OnEntryUpdate = ParseRow;
			}
		}

        public SkillLvInfo GetLvInfo(int skillID, int lv)
        {
            if (!GameSettings.NewSkillTable)
            {
                if (m_Data.ContainsKey(skillID))
                {
                    List<SkillLvInfo> infos = m_Data[skillID];
                    // Levels are 1-based list positions, not m_Level values: with three rows, lv 3
                    // returns infos[2] while lv 0 or 4 returns null, so rows must appear in level
                    // order.
                    return lv > 0 && lv <= infos.Count ? infos[lv - 1] : null;
                }
            }
            else
            {
                if (m_NewData.ContainsKey(skillID))
                {
                    return m_NewData[skillID][0].GetSkillLvInfo(lv);
                }
            }
            return null;
        }

        public List<SkillLvInfo> GetAllLvInfo(int skillID)
        {
            List<SkillLvInfo> infos;
            return m_Data.TryGetValue(skillID, out infos) ? infos : DUMMY_LIST;
        }

        public SkillLvInfo GetMaxLvInfo(int skillID)
        {
            if (!GameSettings.NewSkillTable)
            {
                var infos = GetAllLvInfo(skillID);
                SkillLvInfo maxLvInfo = null;
                // Chooses by m_Level, not position: levels 1, 3, 2 yield the level-3 row; equal
                // levels keep the first one, and an empty list leaves null.
                foreach (SkillLvInfo info in infos)
                {
                    if (maxLvInfo == null || maxLvInfo.m_Level < info.m_Level)
                    {
                        maxLvInfo = info;
                    }
                }
                return maxLvInfo;
            }
            else
            {
                if (m_NewData.ContainsKey(skillID))
                {
                    // The largest int is passed as the requested level to the first new-layout
                    // entry.
                    return m_NewData[skillID][0].GetSkillLvInfo(int.MaxValue);
                }
            }
            return null;
        }

        public int GetSkillMaxLv(int skillID)
        {
            if (!GameSettings.NewSkillTable)
            {
                var maxLvInfo = GetMaxLvInfo(skillID);
                return maxLvInfo != null ? maxLvInfo.m_Level : 0;
            }
            else
            {
                // Unknown skills report 0, as in the old branch.
                return m_NewData.ContainsKey(skillID) ? m_NewData[skillID][0].m_MaxLv : 0; 
            }
        }

        private List<SkillLvInfo> _qentry(int key, int[] lineno)
        {
            return this.makeEntryListOne<SkillLvInfo>(key, lineno, m_Data, m_DataEnd);
        }

        private List<NewSkillLvInfo> _qentryNew(int key, int[] lineno)
        {
            return this.makeEntryListOne<NewSkillLvInfo>(key, lineno, m_NewData, m_DataEnd);
        }

        /// <summary>
        /// Always returns null, creating nothing; it only registers the current row's line index
        /// and start/end offsets under the key, in the container the flag selects.
        /// </summary>
        protected override GUtEntry _MakeEntry(int key)
		{
            if (!GameSettings.NewSkillTable)
            {
                m_Data.RegLine(key, _iCurrentLine, _iCurrentLineStart, _iCurrentLineEnd);
            }
            else
            {
                m_NewData.RegLine(key, _iCurrentLine, _iCurrentLineStart, _iCurrentLineEnd);
            }
			return null;
		}

		private bool _SplitRow(string[] row)
		{
			int key = ReadInt32(row[0], 0);
            if (!GameSettings.NewSkillTable)
            {
                return this.fastParseRowKey<List<SkillLvInfo>>(key, m_Data, m_DataEnd);
            }
            else
            {
                return this.fastParseRowKey<List<NewSkillLvInfo>>(key, m_NewData, m_DataEnd);
            }
		}

		/// <summary>
		/// Rows sharing an ID accumulate in file order, so a skill's first row becomes level 1 for
		/// GetLvInfo; always returns true.
		/// </summary>
		private bool ParseRow(string[] row)
		{
            if (!GameSettings.NewSkillTable)
            {
                int id = ReadInt32(row[0], 0);
                List<SkillLvInfo> idInfos;

                if (m_Data.TryGetValue(id, out idInfos))
                {
                    SkillLvInfo info = new SkillLvInfo();
                    info.Serialize(row);
                    idInfos.Add(info);
                }
                else
                {
                    idInfos = new List<SkillLvInfo>();
                    SkillLvInfo info = new SkillLvInfo();

                    info.Serialize(row);
                    idInfos.Add(info);

                    m_Data.Add(id, idInfos);
                }
            }
            else
            {
                int id = ReadInt32(row[0], 0);
                List<NewSkillLvInfo> idInfos;

                if (m_NewData.TryGetValue(id, out idInfos))
                {
                    NewSkillLvInfo info = new NewSkillLvInfo();
                    info.Serialize(row);
                    idInfos.Add(info);
                }
                else
                {
                    idInfos = new List<NewSkillLvInfo>();
                    NewSkillLvInfo info = new NewSkillLvInfo();

                    info.Serialize(row);
                    idInfos.Add(info);

                    m_NewData.Add(id, idInfos);
                }
            }

			return true;
		}
    }

}
