/*
 * Loads level-related game tables from rows of strings and holds them for lookup, along with two
 * runtime objects: one for an entered level's drops and helper, one for a level and its status.
 * Each table class keeps a dictionary keyed by an integer ID and fills it either by overriding
 * _MakeEntry or by setting an OnEntryUpdate callback that parses each row itself. Every entry's
 * Serialize walks its row with a running column index, so each class depends on a fixed column
 * order. IDs nest by decimal packing: level ID = group ID * 100 + sequence number, and round ID =
 * level ID * 100 + round number. Once its rows are loaded, LevelTable builds a reverse drop index
 * that reads LevelGroupTable, so the group table must be filled first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
	/// <summary>
	/// Table of level groups keyed by group ID; rows are materialised through _MakeEntry, not
	/// through an OnEntryUpdate callback.
	/// </summary>
	public class LevelGroupTable: GUtTable
	{
		public LevelGroupTable(string fn): base(fn)
		{
		}

		/// <summary>
		/// Returns null when the key is already present, so the first LevelGroupInfo for a key
		/// stays in m_Data and is never replaced by a later row with that key.
		/// </summary>
		protected override GUtEntry _MakeEntry(int iKey)
		{
			if (m_Data.ContainsKey(iKey)) 
				return null;
			
			LevelGroupInfo v = new LevelGroupInfo();
			m_Data.Add(iKey, v);
			return v;
		}

		public Dictionary<int, LevelGroupInfo> Data { get { return m_Data; } }
		/// <summary>
		/// Returns null for an unknown ID; the Level.LevelGroupInfo property instead uses the
		/// dictionary indexer, which throws KeyNotFoundException.
		/// </summary>
		public LevelGroupInfo GetInfo(int id)
		{
			LevelGroupInfo groupInfo = null;
            m_Data.TryGetValue(id, out groupInfo);
			return groupInfo;
		}

		private Dictionary<int, LevelGroupInfo> m_Data = new Dictionary<int, LevelGroupInfo>();
	}

	public sealed class LevelGroupInfo : GUtEntry, System.IComparable<LevelGroupInfo>
	{
        public static int MAX_LEVEL_NUM = 20;

        public int m_ID;

        private int m_NameStringID;
        private string m_Name;

        public string m_ModelTexture = string.Empty;
        public string m_NameTexture = string.Empty;

        public int m_TitleStringID;
        private string m_Title;

        private int m_Type;
        public int Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public RewardKind m_RewardKind;
        public uint m_RewardAmount;

        public LevelGroupLimit m_LimitType;
        public int m_ConditionValue;

        public int m_Camp;
        public int m_ResetType;

        public int m_BackGroundType;
        public string m_BackGround = string.Empty;
        public int m_RewardTabelID;
        public int m_GroupOpenID;
        public string m_MapName = string.Empty;
        public int m_IsDrag;
        public int m_Mark;
        public int m_Line;
        public int m_DescriptionID;

        public List<LevelInfo> m_Levels;

        private int m_GuildIcon;

        public List<int> m_Version;
        /// <summary>
        /// Indexed directly by Type in TypeName; its length sets the upper bound on which types get
        /// a name.
        /// </summary>
        private static int[] typeNameIds = new int[] {5000326,0,5000329,5000328};
        public string TypeName{
            get{
                // Negative types, the tutorial type and types at or past the array length all give
                // an empty name instead of an out-of-range index.
                if(Type<0 || Type== LevelType.Tutorial || Type>=typeNameIds.Length)
                    return string.Empty;
                return  CommonData.Text(typeNameIds[Type]);
            }
        }
        public int m_OpenTimeID;
        public int m_GroupOpenLevel;
        public int m_GroupOpenType;
        public int m_GroupOpenTypeID;

        #region Constructors

        public LevelGroupInfo()
        {
            m_Levels = new List<LevelInfo>();
            m_Version = new List<int>();
        }

        #endregion

        #region ReadFile
        /// <summary>
        /// Splits on ';' and converts each piece, so "1;2;3" gives [1, 2, 3]; a piece that is not
        /// an integer, such as one left by a trailing ';', makes Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        public List<int> GetVersion(string s){
            List<string> tempString = new List<string>();
            List<int> tempNumber = new List<int>();
            tempString = s.Split(';').ToList();
            for(int i=0;i<tempString.Count;i++){
                tempNumber.Add(Convert.ToInt32(tempString[i]));
            }
            return tempNumber;
        }
        /// <summary>
        /// Picks the value for the current version_LevelGroup, clamped to the last element: with
        /// m_Version [3, 5] and an index of 4 it returns 5. m_Version must hold at least one value
        /// or the clamped index is -1.
        /// </summary>
        public int Version{
            get{
                if(OpenVersionManager.Instance.version_LevelGroup>=m_Version.Count){
                    return m_Version[m_Version.Count-1];
                }
                return m_Version[OpenVersionManager.Instance.version_LevelGroup];
            }
        }
        #endregion
        public int GuildIcon
        {
            get { return m_GuildIcon; }
        }

        #region GUtEntry
        /// <summary>
        /// Reads 27 columns in fixed order, pre-incrementing i from -1 so the first read is column
        /// 0. Column 1 is the title string ID and column 2 the name string ID. The four texture and
        /// map columns are read raw with row[++i], so a row shorter than the layout throws there.
        /// The version list is the last column (26).
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;
            m_ID = _ToInt32(row, ++i, 0);
            m_TitleStringID = _ToInt32(row, ++i, 0);
            m_NameStringID = _ToInt32(row, ++i, 0);
            m_Type = _ToInt32(row, ++i, 0);
            m_RewardKind = (RewardKind)_ToInt32(row, ++i, 0);
            m_RewardAmount = _ToUInt32(row, ++i, 0);
            m_LimitType = (LevelGroupLimit)_ToInt32(row, ++i, 0);
            m_ConditionValue = _ToInt32(row, ++i, 0);

            m_Camp = _ToInt32(row, ++i, 0);
            m_ResetType = _ToInt32(row, ++i, 0);

            m_BackGroundType = _ToInt32(row, ++i, 0);
            m_ModelTexture = row[++i];
            m_NameTexture = row[++i];
            m_BackGround = row[++i];
            m_RewardTabelID = _ToInt32(row, ++i, 0);
            m_GroupOpenID = _ToInt32(row, ++i, 0);
            m_MapName = row[++i]; 
            m_IsDrag = _ToInt32(row, ++i, 0);
            m_Mark = _ToInt32(row, ++i, 0);
            m_Line = _ToInt32(row, ++i, 0);
            m_DescriptionID = _ToInt32(row, ++i, 0);
            m_GuildIcon = _ToInt32(row, ++i, 0);
            m_OpenTimeID = _ToInt32(row, ++i, 0);
            m_GroupOpenLevel = _ToInt32(row, ++i, 0);
            m_GroupOpenType = _ToInt32(row, ++i, 0);
            m_GroupOpenTypeID = _ToInt32(row, ++i, 0);
            // Replaces the empty list made by the constructor, so the Version property sees only
            // the parsed values.
            m_Version = GetVersion(row[++i]);
        }
		
		/// <summary>
		/// Compares to.
		/// </summary>
		/// <param name="other">Other.</param>
		/// <returns>
		/// ==0, groups are the same.
		/// <0, this group is less than the [other], should appear before the other one to be sorted.
		/// >0, this group is bigger than the [other], should appear after the other one to be sorted.
		/// </returns>
		public int CompareTo(LevelGroupInfo other){
			// Ordering is by ID alone: IDs 3 and 7 give -4, so group 3 sorts first.
			return (this.m_ID - other.m_ID);
		}
        #endregion

        #region Properties

        public string Name
        {
            get
            {
                // Re-translates on every get and caches the result in m_Name; the debug form
                // prefixes the ID, so ID 12 named "Forest" shows "(12)Forest".
                m_Name = CommonData.Instance.TranslatedString(m_NameStringID);

                if (GameApp.debugInfo) { return string.Format("({0}){1}", m_ID, m_Name); }
                else { return m_Name; }
            }
        }

        public string Title
        {
            get
            {
                m_Title = CommonData.Instance.TranslatedString(m_TitleStringID);
                return m_Title;
            }
        }

        #endregion
    }

    /// <summary>
    /// Rows are parsed by the _ParseData callback rather than by _MakeEntry, with one MapInfo per
    /// row keyed by its own parsed ID.
    /// </summary>
    public class MapInfoTable : GUtTable
    {
        public MapInfoTable(string fileName)
            : base(fileName)
        {
            this.OnEntryUpdate = new FnUpdateEntry(_ParseData);
        }

        /// <summary>
        /// Uses the indexer, not Add, so a later row with the same ID overwrites the earlier one. A
        /// row whose Serialize throws is dropped, and true is returned on both paths so loading
        /// continues with the next row.
        /// </summary>
        private bool _ParseData(string[] row)
        {
            try
            {
                MapInfo data = new MapInfo();
                data.Serialize(row);
                this.m_Data[data.ID] = data;
            }
            catch
            {
                return true;
            }
            return true;
        }

        /// <summary>
        /// Returns null for an unknown ID instead of throwing.
        /// </summary>
        public MapInfo GetMapInfoData(int infoID)
        {
            return this.m_Data.ContainsKey(infoID) ? this.m_Data[infoID] : null;
        }

        /// <summary>
        /// The setter swaps the whole dictionary; entries added by _ParseData after that go into
        /// the new one.
        /// </summary>
        public Dictionary<int, MapInfo> Data { get { return this.m_Data; } set { this.m_Data = value; } }

        private Dictionary<int, MapInfo> m_Data = new Dictionary<int, MapInfo>();
    }

    public sealed class MapInfo : GUtEntry
    {
        public int m_ID;
        public int m_AxisX;
        public int m_AxisY;
        public string m_IconName;
        public int m_Name;

        public MapInfo()
        {
            m_ID = m_AxisX = m_AxisY = m_Name = 0;
            m_IconName = string.Empty;
        }

        public int ID { get { return m_ID; } set { m_ID = value; } }
        public int AxisX { get { return m_AxisX; } set { m_AxisX = value; } }
        public int AxisY { get { return m_AxisY; } set { m_AxisY = value; } }
        public string IconName { get { return m_IconName; } set { m_IconName = value; } }
        public int Name { get { return m_Name; } set { m_Name = value; } }

        /// <summary>
        /// Five columns: ID, X, Y, raw icon name, then the name as an integer ID.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;
            m_ID = _ToInt32(row, ++i, 0);
            m_AxisX = _ToInt32(row, ++i, 0);
            m_AxisY = _ToInt32(row, ++i, 0);
            m_IconName = row[++i];
            m_Name = _ToInt32(row, ++i, 0);
        }

        private int ReadInt32(string text, int defVal)
        {
            int value;
            if (!int.TryParse(text, out value))
                return defVal;
            return value;
        }
    }

    /// <summary>
    /// Same load pattern as MapInfoTable, applied to MapBoxInfo rows: parse per row, key by parsed
    /// ID, last duplicate wins, failing rows dropped.
    /// </summary>
    public class MapBoxInfoTable : GUtTable
    {
        public MapBoxInfoTable(string fileName)
            : base(fileName)
        {
            this.OnEntryUpdate = new FnUpdateEntry(_ParseData);
        }

        /// <summary>
        /// Any exception from Serialize is swallowed, and true is returned either way so one bad
        /// row does not end the load.
        /// </summary>
        private bool _ParseData(string[] row)
        {
            try
            {
                MapBoxInfo data = new MapBoxInfo();
                data.Serialize(row);
                this.m_Data[data.ID] = data;
            }
            catch
            {
                return true;
            }
            return true;
        }

        public MapBoxInfo GetMapInfoData(int infoID)
        {
            return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
        }

        public Dictionary<int, MapBoxInfo> Data { get { return m_Data; } set { m_Data = value; } }

        private Dictionary<int, MapBoxInfo> m_Data = new Dictionary<int, MapBoxInfo>();
    }

    public sealed class MapBoxInfo : GUtEntry
    {
        public int m_ID;
        public int m_AxisX;
        public int m_AxisY;
        public string m_IconName;
        public int m_Name;

        public MapBoxInfo()
        {
            m_ID = m_AxisX = m_AxisY = m_Name = 0;
            m_IconName = string.Empty;
        }

        public int ID { get { return m_ID; } set { m_ID = value; } }
        public int AxisX { get { return m_AxisX; } set { m_AxisX = value; } }
        public int AxisY { get { return m_AxisY; } set { m_AxisY = value; } }
        public string IconName { get { return m_IconName; } set { m_IconName = value; } }
        public int Name { get { return m_Name; } set { m_Name = value; } }

        /// <summary>
        /// Same five-column layout as MapInfo: ID, X, Y, raw icon name, name ID.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;
            m_ID = _ToInt32(row, ++i, 0);
            m_AxisX = _ToInt32(row, ++i, 0);
            m_AxisY = _ToInt32(row, ++i, 0);
            m_IconName = row[++i];
            m_Name = _ToInt32(row, ++i, 0);
        }

        private int ReadInt32(string text, int defVal)
        {
            int value;
            if (!int.TryParse(text, out value))
                return defVal;
            return value;
        }
    }

    public sealed class SoulOpen : GUtEntry
    {
        public int m_ID;
        public int m_ClearStage_1;
        public int m_ClearStage_2;

        public SoulOpen()
        {
            m_ID = m_ClearStage_1 = m_ClearStage_2 = 0;
        }

        public int ID { get { return m_ID; } set { m_ID = value; } }
        public int ClearStage_1 { get { return m_ClearStage_1; } set { m_ClearStage_1 = value; } }
        public int ClearStage_2 { get { return m_ClearStage_2; } set { m_ClearStage_2 = value; } }

        /// <summary>
        /// Three integer columns: ID and the two stage values.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;
            m_ID = _ToInt32(row, ++i, 0);
            m_ClearStage_1 = _ToInt32(row, ++i, 0);
            m_ClearStage_2 = _ToInt32(row, ++i, 0);
        }
    }
    public class SoulOpenTable : GUtTable
    {
        public SoulOpenTable(string fn)
            : base(fn) { }

        /// <summary>
        /// Duplicate keys return null and leave the first SoulOpen in place, the same rule as
        /// LevelGroupTable.
        /// </summary>
        protected override GUtEntry _MakeEntry(int iKey)
        {
            if (m_Data.ContainsKey(iKey))
                return null;

            SoulOpen v = new SoulOpen();
            m_Data.Add(iKey, v);
            return v;
        }


        public Dictionary<int, SoulOpen> Data { get { return m_Data; } }

        private Dictionary<int, SoulOpen> m_Data = new Dictionary<int, SoulOpen>();
    }

	public class LevelTable : GUtTable
	{
		/// <summary>
		/// The completion handler runs after all rows are in and ignores its ok flag. For each
		/// level it finds the group (level ID / 100), skips tutorial groups, and records the level
		/// under every non-zero drop group ID in DropLevel. A level whose group is missing from
		/// LevelGroupTable makes the indexer throw KeyNotFoundException, so the group table must
		/// already be loaded.
		/// </summary>
		public LevelTable(string fn) : base(fn) {
			this.OnComplete = (ok) => {
				foreach (LevelInfo info in Data.Values) {
					LevelGroupInfo groupInfo = CommonData.Instance.LevelGroupTable.Data[LevelInfo.ToLevelGroupID(info.m_ID)];
					if (groupInfo.Type != LevelType.Tutorial) {
						foreach (int cardDropGroupId in info.DropInformation) {
							if (cardDropGroupId == 0)
								continue;
							if (!DropLevel.ContainsKey (cardDropGroupId)) {
								DropLevel[cardDropGroupId] = new List<LevelInfo>();
							}
							// A level that lists the same drop group twice is added to that
							// group's list twice.
							DropLevel [cardDropGroupId].Add(info);
						}
					}
				}
			};
		}

		protected override GUtEntry _MakeEntry(int iKey)
		{
			if (m_Data.ContainsKey(iKey)) 
				return null;
			
			LevelInfo levelInfo = new LevelInfo();
			m_Data.Add(iKey, levelInfo);
			return levelInfo;
		}

		public Dictionary<int, LevelInfo> Data { get { return m_Data; } }
		/// <summary>
		/// Reverse index from drop group ID to the levels that can drop from it; filled only by the
		/// OnComplete handler above.
		/// </summary>
		public Dictionary<int, List<LevelInfo>> DropLevel = new Dictionary<int, List<LevelInfo>>();

		public LevelInfo FindLevelInfo(int infoID)
		{
			return Data.ContainsKey(infoID) ? Data[infoID] : null;
		}
		
		private Dictionary<int, LevelInfo> m_Data = new Dictionary<int, LevelInfo>();

		public override string ToString ()
		{
			return string.Format ("[LevelTable: Data={0}]", CommandLine.Flatten (Data, false));
		}
	}

	/// <summary>
	/// One level row. m_ID packs group and sequence as group * MAX_ID + sequence, and the static
	/// helpers below split it apart and rebuild it.
	/// </summary>
	public sealed class LevelInfo : GUtEntry
	{
		/// <summary>
		/// Also used by RoundInfo.LevelGroupID, so changing it changes the ID decoding for levels
		/// and rounds alike.
		/// </summary>
		public static int MAX_ID = 100;

		public int LevelGroupID
		{
			get { return ToLevelGroupID(m_ID); }
		}

		/// <summary>
		/// Integer division drops the sequence: 1203 / 100 = 12.
		/// </summary>
		public static int ToLevelGroupID(int levelID)
		{
			return levelID / MAX_ID;
		}

		/// <summary>
		/// 1203 % 100 = 3; sequence numbers are expected to run from 1 to 99.
		/// </summary>
		public static int ToSquenceNO(int levelID)
		{
			return levelID % MAX_ID;
		}

		/// <summary>
		/// Turns the 1-based sequence into a 0-based index: 1203 gives 2, and a sequence of 0 gives
		/// -1.
		/// </summary>
		public static int ToIndex(int levelID)
		{
			return ToSquenceNO(levelID) - 1;
		}

		/// <summary>
		/// Inverse of the split: MakeID(12, 3) = 1203. An n of MAX_ID or more spills into the group
		/// part.
		/// </summary>
		public static int MakeID(int levelGroupID, int n)
		{
			return levelGroupID * MAX_ID + n;
		}
		
		public int m_ID;
		
		private string m_Name;
		private int m_NameStringID;
		
		public int m_StaminaCost;
		public OpenType m_OpenType;
		
		public int m_MinPassLevel;
		public int m_LastLevel;
		public int m_NextState;
		public int m_NextStateID;

		public int m_HeroExp;
		public int m_Exp;
		public int m_Money;
		public int m_DropMoneyMin;
		public int m_DropMoneyMax;
		public int m_TotalDropMoneyMax;

		public int m_ChestDropMode;
		public int m_ChestDropParam;

		public float m_Strength;
		
		public CommonEnemy[] m_CommonEnemyList;
		
		public List<RoundInfo> m_Rounds;
		
		public int m_BornCondition;
		public string m_SceneFile = string.Empty;
		public int m_PCStartPos;
		public string m_BGM = string.Empty;
		public int m_DescriptionID;
		public int m_HintID;

		public int m_RandomMobChance;
		public int m_RandomMobID;

        public int m_RandomMobDropID;
        public int m_Difficulty;
        
        public int m_ActorGroupID;
        public int m_ActorInRound;
        public int m_ActorOutRound;
        public int m_ActorLostNum;
        public int m_Fire;
        public int m_Water;
        public int m_Wind;
        public int m_Lighting;

        public List<int> m_DropInformation = new List<int>();

		public List<int> DropInformation
		{
			get { return m_DropInformation; }
			set { m_DropInformation = value; }
		}

		public string Name
		{
			get 
			{
				m_Name = CommonData.Instance.TranslatedString(m_NameStringID);
				if (GameApp.debugInfo){	return string.Format("({0}){1}", m_ID, m_Name); }
				else {	return m_Name; }
			}
		}

		public LevelInfo()
		{
			m_Rounds = new List<RoundInfo>();
			// Fixed at two slots; Serialize fills every slot, taking three columns for each.
			m_CommonEnemyList = new CommonEnemy[MAX_COMMON_ENEMY_NUM];
		}

		private const int MAX_COMMON_ENEMY_NUM = 2;
		public class CommonEnemy
		{
			public int m_ID;
			public float m_Chance;
			public int m_AI;
		}
		
		/// <summary>
		/// Returns the first round with that ID, or null when none matches.
		/// </summary>
		public RoundInfo FindRoundInfo(int infoID)
		{
			return m_Rounds.Find(i => (i.m_ID == infoID));
		}

		/// <summary>
		/// Columns 0 to 16 are scalars, 17 to 22 the two enemies (ID, chance, AI each), and 23 to
		/// 40 the scene, mob, actor and element values. Every column after that is a drop group ID.
		/// Scene file and BGM are read raw, so a row shorter than 41 columns throws.
		/// </summary>
		public override void Serialize(string[] row)
		{
			int i = -1;
			m_ID = _ToInt32(row, ++i, 0);
			m_NameStringID = _ToInt32(row, ++i, 0);
			m_StaminaCost = _ToInt32(row, ++i, 0);
			m_OpenType = (OpenType)_ToInt32(row, ++i, 0);
			m_MinPassLevel = _ToInt32(row, ++i, 0);
			m_LastLevel = _ToInt32(row, ++i, 0);
			m_NextState = _ToInt32(row, ++i, 0);
			m_NextStateID = _ToInt32(row, ++i, 0);
			
			m_HeroExp = _ToInt32(row, ++i, 0);
			m_Exp = _ToInt32 (row, ++i, 0);
			m_Money = _ToInt32(row, ++i, 0);
			m_DropMoneyMin = _ToInt32(row, ++i, 0);
			m_DropMoneyMax = _ToInt32(row, ++i, 0);
			m_TotalDropMoneyMax = _ToInt32(row, ++i, 0);
			
			m_ChestDropMode = _ToInt32(row, ++i, 0);
			m_ChestDropParam = _ToInt32(row, ++i, 0);
			
			m_Strength = _ToFloat(row, ++i, 0);
			
			for (int j = 0; j < m_CommonEnemyList.Length; ++j)
			{
				CommonEnemy item = new CommonEnemy();
				item.m_ID = _ToInt32(row, ++i, 0);
				item.m_Chance = _ToFloat(row, ++i, 0);
				item.m_AI = _ToInt32(row, ++i, 0);
				m_CommonEnemyList[j] = item;
			}
			m_BornCondition = _ToInt32(row, ++i, 0);
			m_SceneFile = row[++i];
			// Defaults to 999 rather than 0 when the column cannot be read as an integer.
			m_PCStartPos = _ToInt32(row, ++i, 999);
			m_BGM = row[++i];
			m_DescriptionID = _ToInt32(row, ++i, 0);
			m_HintID = _ToInt32(row, ++i, 0);
            m_RandomMobChance = _ToInt32(row, ++i, 0);
            m_RandomMobID = _ToInt32(row, ++i, 0);
			m_RandomMobDropID = _ToInt32(row, ++i, 0);
            m_Difficulty = _ToInt32(row, ++i, 0);

            // Actor Level
            m_ActorGroupID = _ToInt32(row, ++i, 0);
            m_ActorInRound = _ToInt32(row, ++i, 0);
            m_ActorOutRound = _ToInt32(row, ++i, 0);
            m_ActorLostNum = _ToInt32(row, ++i, 0);

            m_Fire = _ToInt32(row, ++i, 0);
            m_Water = _ToInt32(row, ++i, 0);
            m_Wind = _ToInt32(row, ++i, 0);
            m_Lighting = _ToInt32(row, ++i, 0);

            // The loop first steps past the last fixed column, then appends every remaining
            // column. Zero IDs are kept here and skipped later by LevelTable, and the list is
            // appended to rather than cleared.
            for (++i; i < row.Length; ++i )
                m_DropInformation.Add(_ToInt32(row, i, 0));

		}
		
        public override string ToString ()
		{
			// Reads Name, so it calls CommonData.Instance for the translation.
			return string.Format ("[LevelInfo: LevelGroupID={0}, Name={1}, DropInformation={2}]", LevelGroupID, Name, CommandLine.Flatten (DropInformation, false));
		}
    }
	
	public class RoundTable : GUtTable
	{
		public RoundTable(string fn) : base(fn) {}
		
		/// <summary>
		/// Duplicate round keys return null and keep the first RoundInfo.
		/// </summary>
		protected override GUtEntry _MakeEntry(int iKey)
		{
			if (m_Data.ContainsKey(iKey)) 
				return null;
			
			RoundInfo roundInfo = new RoundInfo();
			m_Data.Add(iKey, roundInfo);
			return roundInfo;
		}

		public Dictionary<int, RoundInfo> Data { get { return m_Data; } }
		
		private Dictionary<int, RoundInfo> m_Data = new Dictionary<int, RoundInfo>();
	}

	/// <summary>
	/// One round row; m_ID packs level and round as levelID * MAX_ID + round number.
	/// </summary>
	public sealed class RoundInfo : GUtEntry
	{
        public static int MAX_ID = 100;
        
        public int LevelID
		{
			// Round 120305 gives level 1203.
			get { return m_ID / MAX_ID; }
		}
		
		public int LevelGroupID
		{
			// Divides by both multipliers: 120305 / 100 / 100 = 12.
			get { return m_ID / MAX_ID / LevelInfo.MAX_ID; }
		}

        public static int MakeID(int levelID, int roundN)
        {
            return levelID * MAX_ID + roundN;
        }
        
        public int m_ID;
        public int m_AVG;
		public int m_EnemyGroupID;
		
		/// <summary>
		/// Allocated empty by the constructor and not filled by Serialize.
		/// </summary>
		public List<EnemyInfo> m_EnemyGroup;
		
		public int m_ChestDropID;
		public int m_ChestDropNum;

		public int m_DropID;
		public int m_DropNum;

		public const int MAX_MISSION_PARAMETER_NUM = 3;
		public int[] m_MissionParams;

		public int m_LimitedTime;
		
		public const int MAX_DESCRIPTION_NUM = 3;
		public int[] m_DescriptionIDs;

		public string m_BGM = string.Empty;

		public int m_TrapID;
		public int m_AVG1;
		public int m_AVG2;

		public RoundInfo()
		{
			m_EnemyGroup = new List<EnemyInfo>();
			m_MissionParams = new int[MAX_MISSION_PARAMETER_NUM];
			m_DescriptionIDs = new int[MAX_DESCRIPTION_NUM];
		}
		
        /// <summary>
        /// Columns 0 to 6 are scalars, 7 to 9 the mission parameters, 10 the time limit, 11 to 13
        /// the description IDs, 14 the raw BGM, then 15 to 17 trap, AVG1 and AVG2.
        /// </summary>
        public override void Serialize(string[] row)
		{
			int i = -1;
			m_ID = _ToInt32(row, ++i, 0);
			m_AVG = _ToInt32(row, ++i, 0);
			m_EnemyGroupID = _ToInt32(row, ++i, 0);
			m_ChestDropID = _ToInt32(row, ++i, 0);
			m_ChestDropNum = _ToInt32(row, ++i, 0);
			m_DropID = _ToInt32(row, ++i, 0);
			m_DropNum = _ToInt32(row, ++i, 0);
			
			for (int j = 0; j < m_MissionParams.Length; ++j)
			{
				m_MissionParams[j] = _ToInt32(row, ++i, 0);
			}
			
			m_LimitedTime = _ToInt32(row, ++i, 0);

			for (int j = 0; j < m_DescriptionIDs.Length; ++j)
			{
				m_DescriptionIDs[j] =  _ToInt32(row, ++i, 0);
			}
			
			m_BGM = row[++i];
            

            // 将行走事件ID，放在请后一列了
            ++i;
            // An empty cell is mapped to 0 explicitly before _ToInt32 is tried.
            m_TrapID = row[i] == string.Empty ? 0 : _ToInt32(row, i, 0);;
            m_AVG1   = _ToInt32(row, ++i, 0);
            m_AVG2   = _ToInt32(row, ++i, 0);

		}
	}
	
	/// <summary>
	/// Rows are grouped by column 0, so one key maps to a list of EnemyInfo.
	/// GameSettings.FastLoadTable picks between two paths at construction: the fast path records
	/// keys with their line positions in m_DataEnd and builds lists through MakeEntryFun, while the
	/// other path parses every row at once.
	/// </summary>
	public class EnemyTable : GUtTable
	{
		public EnemyTable(string fn) : base(fn) 
        {
            if(GameSettings.FastLoadTable)
            {
                _fastLoad = true;
                OnEntryUpdate = new FnUpdateEntry(_parseRowOne);
                m_Data.MakeEntryFun = _makeEntryOne;
            }
            else
            {
                OnEntryUpdate = new FnUpdateEntry(ParseRow);
            }
        }

        /// <summary>
        /// Reads only the key from column 0 and passes it to fastParseRowKey together with m_Data
        /// and m_DataEnd; the full row is not serialised here.
        /// </summary>
        bool _parseRowOne(string[] row)
        {
            int key = ReadInt32(row[0], 0);
            return fastParseRowKey(key, m_Data, m_DataEnd);
        }

        /// <summary>
        /// Installed as m_Data.MakeEntryFun. It receives a key and an array of line numbers and
        /// builds the EnemyInfo list with makeEntryListOne from the same two containers.
        /// </summary>
        List<EnemyInfo> _makeEntryOne(int key, int[] lineno)
        {
            return this.makeEntryListOne<EnemyInfo>(key, lineno, m_Data, m_DataEnd);
        }
		
		/// <summary>
		/// Appends to the list for the column-0 key, or starts a new list, so rows keep their file
		/// order within each group. Column 0 is also what EnemyInfo.Serialize stores as m_GroupID.
		/// </summary>
		private bool ParseRow(string[] row)
		{
			int key = ReadInt32(row[0], 0);
			
			if(m_Data.ContainsKey(key))
			{
				EnemyInfo enemyInfo = new EnemyInfo();
				enemyInfo.Serialize(row);
				m_Data[key].Add(enemyInfo);
			}
			else
			{
				List<EnemyInfo> e = new List<EnemyInfo>();
				EnemyInfo enemyInfo = new EnemyInfo();
				enemyInfo.Serialize(row);
				e.Add(enemyInfo);
				m_Data.Add(key, e);
			}

			return true;
		}
		
		public TableContainer<int, List<EnemyInfo>> Data { get { return m_Data; } }
		
        private TableContainer<int, List<EnemyInfo>> m_Data = new TableContainer<int, List<EnemyInfo>>();
        /// <summary>
        /// Holds an int[] per key for the fast path; the eager ParseRow path does not touch it.
        /// </summary>
        private Dictionary<int, int[]> m_DataEnd = new Dictionary<int, int[]>();
	}

	public sealed class EnemyInfo : GUtEntry
	{
		public const int MAX_FORM_PARAM_NUM = 2;

		public int m_GroupID;

		public int m_MonsterID;
		
		public int m_Num;
		public int m_AI;
		public int m_PlaceID;
		public float m_Face;
		public int m_FormType;
		public float[] m_FormParameters;

		public int m_ForceAppearing;

		public int m_SceneObjType;
		
		public int m_Boss;
		public int m_Name_UIContentID;
		public int m_HpBar_Level;

		public MonsterInfo m_MonsterInfo;

		public EnemyInfo()
		{
			m_FormParameters = new float[MAX_FORM_PARAM_NUM];
		}

		/// <summary>
		/// Fourteen columns: group, monster, count, AI, place, facing, form type, two form
		/// parameters, then force-appearing, scene object type, boss, name UI ID and HP bar level.
		/// m_MonsterInfo is not set here.
		/// </summary>
		public override void Serialize(string[] row)
		{
			int i = -1;
			m_GroupID = _ToInt32(row, ++i, 0);
			m_MonsterID = _ToInt32(row, ++i, 0);
			
			m_Num = _ToInt32(row, ++i, 0);
			m_AI = _ToInt32(row, ++i, 0);
			m_PlaceID = _ToInt32(row, ++i, 0);
			m_Face = _ToFloat(row, ++i, 0);
			m_FormType = _ToInt32(row, ++i, 0);
			
			for (int j = 0; j < m_FormParameters.Length; ++j)
			{
				m_FormParameters[j] = _ToFloat(row, ++i, 0);
			}

			m_ForceAppearing = _ToInt32(row, ++i, 0);
			
			m_SceneObjType = _ToInt32(row, ++i, 0);
			m_Boss = _ToInt32(row, ++i, 0);
			m_Name_UIContentID = _ToInt32(row, ++i, 0);
			m_HpBar_Level = _ToInt32(row, ++i, 0);
		}
	}

    public sealed class CardDropTable : GUtTable
    {
        public CardDropTable(string fn) : base(fn) 
        {
            OnEntryUpdate = new FnUpdateEntry(ParseRow);
        }

        /// <summary>
        /// Groups rows by the column-0 key into lists in file order, using the same
        /// append-or-create rule as EnemyTable.ParseRow.
        /// </summary>
        private bool ParseRow(string[] row)
        {
            int key = ReadInt32(row[0], 0);
            
            if (m_Data.ContainsKey(key))
            {
                CardDropInfo cardDropInfo = new CardDropInfo();
                cardDropInfo.Serialize(row);
                m_Data[key].Add(cardDropInfo);
            }
            else
            {
                List<CardDropInfo> e = new List<CardDropInfo>();
                CardDropInfo itemDropInfo = new CardDropInfo();
                itemDropInfo.Serialize(row);
                e.Add(itemDropInfo);
                m_Data.Add(key, e);
            }

            return true;
        }

        public Dictionary<int, List<CardDropInfo>> Data { get { return m_Data; } }

        private Dictionary<int, List<CardDropInfo>> m_Data = new Dictionary<int, List<CardDropInfo>>();

    }
    public sealed class CardDropInfo : GUtEntry
    {
        public static int TOTAL_CHANCE = 1000;

        public int m_GroupID;
        public int m_DropChance;
        public int m_CardInfoID;
        public int m_Level;

        /// <summary>
        /// The column order is group, card ID, level, chance, which differs from the order the
        /// fields are declared in.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;
            m_GroupID = _ToInt32(row, ++i, 0);
            m_CardInfoID = _ToInt32(row, ++i, 0);
            m_Level = _ToInt32(row, ++i, 0);
            m_DropChance = _ToInt32(row, ++i, 0);
        }
    }
    /// <summary>
    /// Runtime data for one entered level: its drops per round type, whole-level drops, helper and
    /// reward ratios.
    /// </summary>
    public sealed class Instance
    {
        public int m_InfoID;
        public List<List<DropInfo>> m_DropList;
        public List<LevelDropInfo> m_LevelDropList;

        public string m_HelperID;
        public ContactInfo m_Helper;
        public Card m_HelpCard;

        public float m_expRatio;
        public float m_coinRatio;
        public int m_randomMobID;
        public Pvp.PvpType pvpType;

        #region Definitions for Card Drop Info
        public sealed class DropInfo
        {
            public int m_RoundID;
            public int m_CardID;
            public int m_CardLv;

            /// <summary>
            /// Prints the card ID and level before the round ID, which is not the field order.
            /// </summary>
            public override string ToString()
            {
                return string.Format("[{0}, {1}, {2}]", m_CardID, m_CardLv, m_RoundID);
            }
        }
        public sealed class LevelDropInfo
        {
            public int m_CardID;
            public int m_CardLv;
            public int m_CardNum;

            public override string ToString()
            {
                return string.Format("[{0}, {1}, {2}]", m_CardID, m_CardLv, m_CardNum);
            }
        }
        #endregion

        #region Properties
		
		/// <summary>
		/// These indexers rely on the constructor having added one list for each DropRoundType
		/// value below COUNT.
		/// </summary>
		public List<DropInfo> ChestDropList { get { return m_DropList[(int)DropRoundType.CHEST]; } }
		public List<DropInfo> MobDropList { get { return m_DropList[(int)DropRoundType.MOB]; } }
		public List<DropInfo> RandomMobDropList { get { return m_DropList[(int)DropRoundType.RANDOM_MOB]; } }
		
		#endregion
        
        public bool InitializeStaticData()
        {
            return true;
        }

        public Instance()
        {
            m_InfoID = 0;
            // The capacity is only a hint; the loop below is what adds the COUNT empty lists the
            // drop properties index into.
            m_DropList = new List<List<DropInfo>>((int)DropRoundType.COUNT);
            for (int i = 0; i < (int)DropRoundType.COUNT; ++i )
                m_DropList.Add(new List<DropInfo>());

			m_HelperID = string.Empty;
			m_HelpCard = null;

            m_expRatio = m_coinRatio = 0;
            m_randomMobID = 0;
            m_Helper = null;

            m_LevelDropList = new List<LevelDropInfo>();
            pvpType = Pvp.PvpType.None;
        }

		public override string ToString ()
		{
			return string.Format("levelID: {0}, expRatio: {1}, coinRatio: {2}, helperID: {3}, helperCard: {4}, randomMobID: {5}, dropList: {6}, pvpType: {7}", m_InfoID, m_expRatio, m_coinRatio, m_HelperID, m_HelpCard, m_randomMobID, CommandLine.Flatten (m_DropList, false), pvpType);
		}
    }

	/// <summary>
	/// Pairs a level's static LevelInfo with its LevelStatus. A new Level has no Info and is
	/// Disabled, so Info must be assigned before StaminaCost or LevelGroupInfo is read.
	/// </summary>
	public class Level
	{
		#region Fields Member

		private LevelInfo m_Info;
		private LevelStatus m_Status;

        #endregion
        #region Properties
		public LevelInfo Info { get { return m_Info; } set { m_Info = value; } }
		public LevelStatus Status { get { return m_Status; } set { m_Status = value; } }

        /// <summary>
        /// Applies only the first available LevelStaminaCost activity that covers this level's
        /// group, treating BonusFactor as a percentage and rounding half away from zero: a cost of
        /// 15 with factor 50 gives 7.5, returned as 8. With no matching activity the base cost is
        /// returned.
        /// </summary>
        public int StaminaCost
		{
			get { 
                var bonusActivities = GameApp.Instance.ActivityData.GetTypeOfActivities(ActivityType.LevelStaminaCost);
                foreach (var activity in bonusActivities){
					if (activity.IsBonusLevelGroup (m_Info.LevelGroupID) && activity.IsAvailable) {
						return (int)Math.Round((m_Info.m_StaminaCost * (float)activity.BonusFactor / 100.0f), MidpointRounding.AwayFromZero);
					}
				}
				return m_Info.m_StaminaCost; 
			}
		}
        #endregion
		#region Constructor

        public Level()
        {
            m_Info = null;
            m_Status = LevelStatus.Disabled;
        }
		#endregion
		#region Methods
		/// <summary>
		/// Looked up with the dictionary indexer, so a group ID missing from the table throws
		/// KeyNotFoundException rather than returning null.
		/// </summary>
		public LevelGroupInfo LevelGroupInfo
		{
			get { return CommonData.Instance.LevelGroupTable.Data[Info.LevelGroupID]; }
        }
		#endregion

	}
}
