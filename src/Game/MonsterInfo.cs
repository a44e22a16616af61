/*
 * Loads monster stats keyed by integer ID in one of two modes, chosen once in the constructor from
 * GameSettings.FastLoadTable. Normally _MakeEntry creates a MonsterInfo for each unseen key, and
 * Serialize fills it from 25 columns. In fast mode _MakeEntry only records the key's current line
 * position in the TableContainer and returns null, and the container is given _makeEntryOne, which
 * builds a MonsterInfo from a key and recorded line numbers.
 */
namespace Game
{
    public sealed class MonsterInfo : GUtEntry
    {
		public int						m_ID;
		public string					m_ModelName = string.Empty;
		public string					m_PicName = string.Empty;
		public int						m_PoseID;
		public int						m_Clamp;
		public int						m_WeaponType;
		public int						m_Health;
		public int						m_Attack;
		public int						m_Int;
		public int						m_Defance;
		public int						m_DefHitBack;
		public int						m_DefAir;
		public int						m_DefEarthshock;
		public int 						m_DefNoise;
		public int 						m_DefFire;
		public int 						m_DefSleep;
		public float					m_AttackSpeed = 1.0f;
		public float					m_MoveSpeed = 1.0f;
		public float 					m_BodySize = 1.0f;
		public int 						m_SkillId;
		public int 						m_SkillLv;
		public int 						m_BattleItem;
		public int 						m_SkillId1;
		public int 						m_SkillLv1;
        public int                      m_DefShield;

        public MonsterInfo()
        {
        }

        public override void Serialize(string[] row)
        {
            // Columns run from 0 through 24 in field declaration order. Columns 1 and 2 are
            // indexed directly, so a row shorter than three columns throws.
            int col = -1;

			m_ID = _ToInt32(row, ++col, 0);                
            m_ModelName = row[++col];
            m_PicName = row[++col];
			m_PoseID = _ToInt32(row, ++col, 0);
			// m_Clamp is the only integer column given 3 instead of 0.
			m_Clamp = _ToInt32(row, ++col, 3);
			m_WeaponType = _ToInt32(row, ++col, 0);
			m_Health = _ToInt32(row, ++col, 0);
			m_Attack = _ToInt32(row, ++col, 0);
			m_Int = _ToInt32(row, ++col, 0);
			m_Defance = _ToInt32(row, ++col, 0);
			m_DefHitBack = _ToInt32(row, ++col, 0);
			m_DefAir = _ToInt32(row, ++col, 0);
			m_DefEarthshock = _ToInt32(row, ++col, 0);
			m_DefNoise = _ToInt32(row,++col,0);
			m_DefFire = _ToInt32(row,++col,0);
			m_DefSleep = _ToInt32(row,++col,0);
			m_AttackSpeed = _ToFloat(row, ++col, 1.0f);
			m_MoveSpeed = _ToFloat(row, ++col, 1.0f);
			m_BodySize = _ToFloat(row,++col,1.0f);
			m_SkillId = _ToInt32(row,++col,0);
			m_SkillLv = _ToInt32(row,++col,0);
			m_BattleItem = _ToInt32(row,++col,0);
			m_SkillId1 = _ToInt32(row,++col,0);
			m_SkillLv1 = _ToInt32(row,++col,0);
            m_DefShield = _ToInt32(row, ++col, 0);
        }
    }

    public class MonsterInfoTable : GUtTable
    {
        public TableContainer<int,MonsterInfo> m_MonsterInfos = new TableContainer<int, MonsterInfo>();


        public MonsterInfoTable(string fileName) : base(fileName)
        {
            if(GameSettings.FastLoadTable)
            {
                // _fastLoad has to be set here, before any row is handled, because _MakeEntry
                // reads it on every row to pick its path.
                _fastLoad = true;
                m_MonsterInfos.MakeEntryFun = _makeEntryOne;
            }
        }

        private MonsterInfo _makeEntryOne(int key,int[] lineno)
        {
            return makeEntryOne<MonsterInfo>(key,lineno);
        }

        protected override GUtEntry _MakeEntry(int iKey)
        {
            if (_fastLoad)
            {
                // The fast path does no duplicate check here and never returns an entry.
                m_MonsterInfos.RegLine(iKey,_iCurrentLine,_iCurrentLineStart,_iCurrentLineEnd);
                return null;
            }

            // On the normal path, a repeated ID returns null and keeps the first MonsterInfo.
            if (m_MonsterInfos.ContainsKey(iKey))
                return null;

            MonsterInfo entry = new MonsterInfo();
            m_MonsterInfos.Add(iKey, entry);
            return entry;
        }

        public TableContainer<int,MonsterInfo> Data
        {
            get { return this.m_MonsterInfos; }
        }
    }
}
