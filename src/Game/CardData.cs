/*
 * Defines card-related game tables that turn text rows, given as string arrays, into typed entries
 * and look them up afterwards. Entry classes derived from GUtEntry read columns in a fixed order
 * in Serialize, pre-incrementing a column index that starts at -1. The rank-up and wake-up tables
 * override _MakeEntry, keep a list of entries per key, and can switch to a fast-load path. Most
 * other tables register a row callback through OnEntryUpdate that parses a row and stores it by
 * key. Most of those callbacks also catch exceptions, log the row and skip it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
	/// <summary>
	/// Create card information using when receiving cards from client. 
	/// </summary>
	public sealed class CreateCardInfo
	{
		public string CardID;    // 流水號	
		public int InfoID;		 // 原始卡片編號
		public int Level;

		public CreateCardInfo()
		{
			this.CardID = string.Empty;
			this.InfoID = 0;
			this.Level = 0;
		}

		public CreateCardInfo(string cardID, int infoID, int level)
		{
			this.CardID = cardID;
			this.InfoID = infoID;
			this.Level = level;
		}

		/// <summary>
		/// Formats the three fields with Chinese labels, e.g. ("A1", 1001, 5) gives 卡片流水號:A1,
		/// 卡片編號:1001, 等級:5.
		/// </summary>
		public override string ToString()
		{
			return string.Format("卡片流水號:{0}, 卡片編號:{1}, 等級:{2}", this.CardID, this.InfoID, this.Level);
		}
	}

    /// <summary>
    /// One rank-up recipe row: the card info ID before and after, a charge, a display picture and
    /// six material/amount slots. Several rows may share a key in RankupDataTable, and
    /// FindRankupData chooses among them by comparing Materials.
    /// </summary>
    public sealed class RankupData : GUtEntry
    {
        public int CurrentRankInfoID
        {
            set { m_CurrentRankInfoID = value; }
            get { return m_CurrentRankInfoID; }
        }

        public int NextRankInfoID
        {
            set { m_NextRankInfoID = value; }
            get { return m_NextRankInfoID; }
        }

        public int Charge
        {
            set { m_Charge = value; }
            get { return m_Charge; }
        }

        public string DisplayPic
        {
            set { m_DisplayPic = value; }
            get { return m_DisplayPic; }
        }

        public List<int> Materials
        {
            set { m_Materials = value; }
            get { return m_Materials; }
        }

        /// <summary>
        /// Sorts the given list in place into descending order because the comparer returns y - x.
        /// For example, [0, 105, 0, 230, 0, 0] becomes [230, 105, 0, 0, 0, 0]. The caller's own
        /// list is reordered.
        /// </summary>
        public static void SortMaterials(List<int> materials)
        {
            materials.Sort((int x, int y) => { return y - x; });
        }

        public List<int> LevelRequiredData
        {
            set { m_LevelRequiredData = value; }
            get { return m_LevelRequiredData; }
        }

        public List<int> Amount
        {
            set { m_Amount = value; }
            get { return m_Amount; }
        }

        /// <summary>
        /// Each list is pre-sized to six zeros because Serialize loops over the current Count. The
        /// list lengths, not the row length, decide how many material and amount columns are read.
        /// </summary>
        public RankupData()
        {
            m_CurrentRankInfoID = m_NextRankInfoID = m_Charge = 0;
            m_DisplayPic = string.Empty;
            m_Materials = Enumerable.Repeat(0, 6).ToList();
            m_LevelRequiredData = Enumerable.Repeat(0, 6).ToList();
            m_Amount = Enumerable.Repeat(0, 6).ToList();
        }

        public int m_CurrentRankInfoID;
        public int m_NextRankInfoID;
        public int m_Charge; // 花费
        private string m_DisplayPic; // 显示图片
        public List<int> m_Materials; // 素材 max = 6
        private List<int> m_LevelRequiredData; // 進化等級需求 max = 6
        public List<int> m_Amount; // 数量 max = 6

        /// <summary>
        /// Pre-incrementing i from -1 makes the first read column 0. With six-slot lists the layout
        /// is: 0 current rank ID, 1 next rank ID, 2 charge, 3 display picture, 4–9 materials and
        /// 10–15 amounts, which is 16 columns in all.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;

            m_CurrentRankInfoID = _ToInt32(row, ++i, 0);
            m_NextRankInfoID = _ToInt32(row, ++i, 0);
            m_Charge = _ToInt32(row, ++i, 0);
            // This is direct indexing, so a row with fewer than four columns throws
            // IndexOutOfRangeException here.
            m_DisplayPic = row[++i];

            for (int j = 0; j < m_Materials.Count; ++j)
            {
                m_Materials[j] = _ToInt32(row, ++i, 0);
            }

            // Continues from the index the material loop left, so amounts start right after the
            // last material column. Replacing Materials with a list of another length shifts every
            // amount column.
            for (int l = 0; l < m_Amount.Count; ++l)
            {
                m_Amount[l] = _ToInt32(row, ++i, 0);
            }
        }
    }

    /// <summary>
    /// Keeps a list of RankupData per integer key, so one key can own several recipes.
    /// </summary>
    public class RankupDataTable : GUtTable
    {
        /// <summary>
        /// Maps each key to every recipe row read for it, in the order _MakeEntry appended them.
        /// </summary>
        public TableContainer<int, List<RankupData>> m_RankupDataListMap = new TableContainer<int, List<RankupData>>();

        /// <summary>
        /// Handed to the fast-load helpers together with the map; no other code in this class reads
        /// or writes it.
        /// </summary>
        private Dictionary<int, int[]> m_DataEnd = new Dictionary<int, int[]>();

        /// <summary>
        /// GameSettings.FastLoadTable is read only here, at construction. When it is set, the table
        /// turns on _fastLoad and gives _makeEntryOne to the container as its entry builder.
        /// Changing the setting later does not affect this instance.
        /// </summary>
        public RankupDataTable(string fn)
            : base(fn)
        {
            // commen 是否強制 fast load 啟動!?
            if (GameSettings.FastLoadTable)
            {
                _fastLoad = true;
                m_RankupDataListMap.MakeEntryFun = _makeEntryOne;
            }
        }

        /// <summary>
        /// In fast-load mode the container calls this builder with a key and line numbers. It
        /// forwards them, with both maps, to the generic makeEntryListOne for RankupData.
        /// </summary>
        List<RankupData> _makeEntryOne(int key, int[] lineno)
        {
            return this.makeEntryListOne<RankupData>(key, lineno, m_RankupDataListMap, m_DataEnd);
        }

        /// <summary>
        /// In fast-load mode this only records the key through fastParseRowKey and returns null, so
        /// no RankupData is made here for the row. Otherwise a new empty entry is appended to the
        /// list for iKey, and the list is created the first time the key is seen.
        /// </summary>
        protected override GUtEntry _MakeEntry(int iKey)
        {
            if (_fastLoad)
            {
                this.fastParseRowKey<List<RankupData>>(iKey, m_RankupDataListMap, m_DataEnd);
                return null;
            }

            RankupData rankupData = new RankupData();

            // Dictionary m_RankupDataListMap 第i筆   List<RankupData>
            if (m_RankupDataListMap.ContainsKey(iKey))
            {
                m_RankupDataListMap[iKey].Add(rankupData);
            }
            else
            {
                List<RankupData> rankupDataList = new List<RankupData>();
                rankupDataList.Add(rankupData);
                m_RankupDataListMap.Add(iKey, rankupDataList);
            }

            // The returned instance is the same object now held in the list, so whatever fills it
            // also fills the stored entry.
            return rankupData;
        }

        /// <summary>
        /// Returns the first recipe stored for id, or null when id is not a key.
        /// </summary>
        public RankupData GetFirstRankupData(int id)
        {
            RankupData retVal = null;

            if (m_RankupDataListMap.ContainsKey(id))
            {
                retVal = m_RankupDataListMap.Count > 0 ? m_RankupDataListMap[id].First<RankupData>() : null;
            }
            return retVal;
        }

        /// <summary>
        /// Sorts the caller's materials in place in descending order, then returns the first recipe
        /// for id whose Materials equal it element by element, or null. SequenceEqual checks both
        /// order and length. A row therefore matches only if its own six material columns are
        /// already in descending order and the argument has six entries, e.g. [230, 105, 0, 0, 0,
        /// 0].
        /// </summary>
        public RankupData FindRankupData(int id, List<int> materials)
        {
            RankupData retVal = null;

            if (m_RankupDataListMap.ContainsKey(id))
            {
                // This step runs only for a known id; a null materials list throws at this call.
                RankupData.SortMaterials(materials);
                retVal = m_RankupDataListMap[id].Find(x => x.Materials.SequenceEqual(materials));
            }

            return retVal;
        }
    }

    /// <summary>
    /// One wake-up recipe row: the target card, a status type, the amount added, a silver cost, and
    /// six material/amount slots.
    /// </summary>
    public sealed class WakeupData : GUtEntry
    {
        public int CardInfoID
        {
            set { m_CardInfoID = value; }
            get { return m_CardInfoID; }
        }

        public int StatusType
        {
            set { m_StatusType = value; }
            get { return m_StatusType; }
        }

        public int StatusAdd
        {
            set { m_StatusAdd = value; }
            get { return m_StatusAdd; }
        }

        public int SilverCost
        {
            set { m_SilverCost = value; }
            get { return m_SilverCost; }
        }

        public List<int> Materials
        {
            set { m_Materials = value; }
            get { return m_Materials; }
        }

        public List<int> Amount
        {
            set { m_Amount = value; }
            get { return m_Amount; }
        }

        public static void SortMaterials(List<int> materials)
        {
            materials.Sort((int x, int y) => { return y - x; });
        }

        /// <summary>
        /// m_SilverCost keeps its field default of 0. Both lists are pre-sized to six slots, which
        /// fixes how many columns Serialize reads.
        /// </summary>
        public WakeupData()
        {
            m_CardInfoID = m_StatusType = m_StatusAdd = 0;
            m_Materials = Enumerable.Repeat(0, 6).ToList();
            m_Amount = Enumerable.Repeat(0, 6).ToList();
        }

        public int m_CardInfoID;
        public int m_StatusType;
        public int m_StatusAdd;
        public int m_SilverCost; // 铜板花费
        public List<int> m_Materials; // 素材 max = 6
        public List<int> m_Amount; // 数量 max = 6

        /// <summary>
        /// With six-slot lists the layout is: 0 card info ID, 1 status type, 2 status add, 3 silver
        /// cost, 4–9 materials and 10–15 amounts.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;

            m_CardInfoID = _ToInt32(row, ++i, 0);
            m_StatusType = _ToInt32(row, ++i, 0);
            m_StatusAdd = _ToInt32(row, ++i, 0);
            m_SilverCost = _ToInt32(row, ++i, 0);

            for (int j = 0; j < m_Materials.Count; ++j)
            {
                m_Materials[j] = _ToInt32(row, ++i, 0);
            }

            for (int k = 0; k < m_Amount.Count; ++k)
            {
                m_Amount[k] = _ToInt32(row, ++i, 0);
            }
        }
    }

    /// <summary>
    /// Uses the same per-key list layout and fast-load switch as RankupDataTable, applied to
    /// WakeupData rows.
    /// </summary>
    public class WakeupDataTable : GUtTable
    {
        public TableContainer<int, List<WakeupData>> m_WakeupDataListMap = new TableContainer<int, List<WakeupData>>();

        private Dictionary<int, int[]> m_DataEnd = new Dictionary<int, int[]>();


        public WakeupDataTable(string fn)
            : base(fn)
        {
            // commen 是否強制 fast load 啟動!?
            if (GameSettings.FastLoadTable)
            {
                _fastLoad = true;
                m_WakeupDataListMap.MakeEntryFun = _makeEntryOne;
            }
        }

        List<WakeupData> _makeEntryOne(int key, int[] lineno)
        {
            return this.makeEntryListOne<WakeupData>(key, lineno, m_WakeupDataListMap, m_DataEnd);
        }

        /// <summary>
        /// In fast-load mode this records the key and returns null. Otherwise it appends a fresh
        /// entry to the key's list and returns that same instance.
        /// </summary>
        protected override GUtEntry _MakeEntry(int iKey)
        {
            if (_fastLoad)
            {
                this.fastParseRowKey<List<WakeupData>>(iKey, m_WakeupDataListMap, m_DataEnd);
                return null;
            }

            WakeupData wakeupData = new WakeupData();

            if (m_WakeupDataListMap.ContainsKey(iKey))
            {
                m_WakeupDataListMap[iKey].Add(wakeupData);
            }
            else
            {
                List<WakeupData> dataList = new List<WakeupData>();
                dataList.Add(wakeupData);
                m_WakeupDataListMap.Add(iKey, dataList);
            }

            return wakeupData;
        }

        /// <summary>
        /// Returns the first wake-up row stored for id, or null for an unknown id.
        /// </summary>
        public WakeupData GetWakeupData(int id)
        {
            WakeupData retVal = null;

            if (m_WakeupDataListMap.ContainsKey(id))
            {
                retVal = m_WakeupDataListMap.Count > 0 ? m_WakeupDataListMap[id].First<WakeupData>() : null;
            }

            return retVal;
        }

        /// <summary>
        /// Works like FindRankupData: the caller's list is sorted in place in descending order,
        /// then the first row whose Materials match it element by element is returned, or null.
        /// </summary>
        public WakeupData FindWakeupData(int id, List<int> materials)
        {
            WakeupData retVal = null;

            if (m_WakeupDataListMap.ContainsKey(id))
            {
                WakeupData.SortMaterials(materials);

                retVal = m_WakeupDataListMap[id].Find(x => x.Materials.SequenceEqual(materials));
            }

            return retVal;
        }
    }

	/// <summary>
	/// Stores each row as a list of integers in arrival order, so a row's position among the parsed
	/// rows becomes its level index.
	/// </summary>
	public class CardLevelDataTable : GUtTable
	{
        private List<List<int>> m_Data = new List<List<int>>();

		public CardLevelDataTable(string fileName) : base(fileName)
		{
			OnEntryUpdate = _ParseCardLevelData;
		}
		

		/// <summary>
		/// Converts every column through ReadInt32 and appends the result. No key is used, so a
		/// repeated row adds another level instead of replacing one.
		/// </summary>
		bool _ParseCardLevelData(string[] row)
		{
			List<int> data = new List<int>();
			foreach(string s in row) {
				data.Add(ReadInt32(s));
				
			}
            m_Data.Add(data);
			return true;
		}
        // 傳回還沒升級到下一等級所需要的總exp
		public int RequiredExp(int lv, int type)
		{
			return m_Data[lv][type];
		}
	}

	public class CardGoldPriceTable : GUtTable
	{
		private Dictionary<int, int> m_Data = new Dictionary<int, int>();
		
		public CardGoldPriceTable(string fileName) : base(fileName)
		{
			OnEntryUpdate = _ParseData;
		}
		
		/// <summary>
		/// Column 0 is the ID and column 1 the price, with -1 passed to ReadInt32 as the price
		/// fallback. A repeated ID overwrites the earlier price.
		/// </summary>
		bool _ParseData(string[] row)
		{
			int i = -1;
			int id = ReadInt32(row[++i]);
			int price = ReadInt32(row[++i], -1);
			
			m_Data[id] = price;
			
			return true;
		}

		/// <summary>
		/// Uses the indexer, so an ID that was never parsed throws KeyNotFoundException.
		/// </summary>
		public int FindGoldPrice(int id)
		{
			return m_Data[id];
		}

        /// <summary>
        /// Replacing the dictionary through the setter changes what FindGoldPrice reads and where
        /// later rows are written.
        /// </summary>
        public Dictionary<int, int> Data
        {
             set { m_Data = value; }
             get { return m_Data; }
        }
	}

    /// <summary>
    /// One equipment enhancement row: an ID, four stat caps, eight range values kept as raw
    /// strings, and a trailing integer.
    /// </summary>
    public sealed class EquipEnhance : GUtEntry
    {
        public int ID
        {
            set { m_ID = value; }
            get { return m_ID; }
        }

        public int HpMax
        {
            set { m_HpMax = value; }
            get { return m_HpMax; }
        }

        public int SpMax
        {
            set { m_SpMax = value; }
            get { return m_SpMax; }
        }

        public int StrMax
        {
            set { m_StrMax = value; }
            get { return m_StrMax; }
        }

        public int IntMax
        {
            set { m_IntMax = value; }
            get { return m_IntMax; }
        }

        public string HP_PlusRange
        {
            set { m_HP_PlusRange = value; }
            get { return m_HP_PlusRange; }
        }

        public string ATK_PlusRange
        {
            set { m_ATK_PlusRange = value; }
            get { return m_ATK_PlusRange; }
        }

        public string INT_PlusRange
        {
            set { m_INT_PlusRange = value; }
            get { return m_INT_PlusRange; }
        }

        public string SkillE_PlusRange
        {
            set { m_SkillE_PlusRange = value; }
            get { return m_SkillE_PlusRange; }
        }

        public string HP_MinusRange
        {
            set { m_HP_MinusRange = value; }
            get { return m_HP_MinusRange; }
        }

        public string ATK_MinusRange
        {
            set { m_ATK_MinusRange = value; }
            get { return m_ATK_MinusRange; }
        }

        public string INT_MinusRange
        {
            set { m_INT_MinusRange = value; }
            get { return m_INT_MinusRange; }
        }

        public string SkillE_MinusRange
        {
            set { m_SkillE_MinusRange = value; }
            get { return m_SkillE_MinusRange; }
        }

        public int Dvalue
        {
            set { m_Dvalue = value; }
            get { return m_Dvalue; }
        }

        /// <summary>
        /// Only the integer fields are zeroed here. The range strings and m_Dvalue keep their
        /// defaults until Serialize.
        /// </summary>
        public EquipEnhance()
        {
            m_ID = m_HpMax = m_SpMax = m_StrMax = m_IntMax =  0;
        }

        public int m_ID;
        public int m_HpMax;
        public int m_StrMax;
        public int m_IntMax;
        public int m_SpMax;
        public string m_HP_PlusRange;
        public string m_ATK_PlusRange;
        public string m_INT_PlusRange;
        public string m_SkillE_PlusRange;
        public string m_HP_MinusRange;
        public string m_ATK_MinusRange;
        public string m_INT_MinusRange;
        public string m_SkillE_MinusRange;
        public int m_Dvalue;

        /// <summary>
        /// The column order differs from the property order: 0 ID, 1 HP max, 2 STR max, 3 INT max,
        /// 4 SP max, 5–8 plus ranges, 9–12 minus ranges, 13 Dvalue. The range strings are stored
        /// exactly as read.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;
            m_ID = _ToInt32(row, ++i, 0);
            m_HpMax = _ToInt32(row, ++i, 0);
            m_StrMax = _ToInt32(row, ++i, 0);
            m_IntMax = _ToInt32(row, ++i, 0);
            m_SpMax = _ToInt32(row, ++i, 0);
            m_HP_PlusRange = row[++i];
            m_ATK_PlusRange = row[++i];
            m_INT_PlusRange = row[++i];
            m_SkillE_PlusRange = row[++i];
            m_HP_MinusRange = row[++i];
            m_ATK_MinusRange = row[++i];
            m_INT_MinusRange = row[++i];
            m_SkillE_MinusRange = row[++i];
            m_Dvalue = _ToInt32(row, ++i, 0);
        }

        /// <summary>
        /// Returns defVal whenever int.TryParse fails, so text such as "" or "abc" yields defVal
        /// instead of throwing.
        /// </summary>
        private int ReadInt32(string text, int defVal)
        {
            int cardId;
            return int.TryParse(text, out cardId) ? cardId : defVal;
        }
    }

    public class EquipEnhanceTable : GUtTable
    {
        private Dictionary<int, EquipEnhance> m_Data = new Dictionary<int, EquipEnhance>();

        public EquipEnhanceTable(string fileName) : base(fileName)
        {
            OnEntryUpdate = _ParseData;
        }

        /// <summary>
        /// Any exception from building or serializing the entry is caught. The whole row is logged
        /// as comma-joined text and true is still returned, so nothing is stored for that row. A
        /// repeated ID replaces the earlier entry.
        /// </summary>
        bool _ParseData(string[] row)
        {
            try
            {
                EquipEnhance ee = new EquipEnhance();
                ee.Serialize(row);
                m_Data[ee.m_ID] = ee;
            }
            catch 
            {
                Debug.LogError("EquipEnhanceTable Error " + string.Join(",", row));
                return true;
            }

            return true;
        }

        /// <summary>
        /// Returns null for an infoID that was never parsed.
        /// </summary>
        public EquipEnhance GetExtraMaterialData(int infoID)
        {
            return m_Data.ContainsKey(infoID)? m_Data[infoID] : null;
        }

        public Dictionary<int, EquipEnhance> Data
        {
             set { m_Data = value; }
             get { return m_Data; }
        }
    }

    /// <summary>
    /// A row with an ID, a dismantle value, and a variable-length list of needed card numbers.
    /// </summary>
    public sealed class ExtraMaterial : GUtEntry
    {
        public int m_ID;
        public int m_Dismantle;
        public List<int> m_NeedCardList;

        public ExtraMaterial()
        {
            m_ID = 0;
            m_Dismantle = 0;
            m_NeedCardList = new List<int>();
        }

        public int ID
        {
            set { m_ID = value; }
            get { return m_ID; }
        }

        public int Dismantle
        {
            set { m_Dismantle = value; }
            get { return m_Dismantle; }
        }

        public List<int> NeedCardList
        {
            set { m_NeedCardList = value; }
            get { return m_NeedCardList; }
        }

        /// <summary>
        /// Columns 0 and 1 are ID and Dismantle. The loop reuses i and runs from column 2 to the
        /// end, so each remaining column becomes one list entry. For example, ["12", "1", "300",
        /// "", "401"] gives [300, 0, 401]. Serializing the same object twice appends to the same
        /// list.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;
            m_ID = _ToInt32(row, ++i, 0);
            m_Dismantle = _ToInt32(row, ++i, 0);
            for (i = i + 1; i < row.Length; ++i)
            {
                m_NeedCardList.Add(ReadInt32(row[i], 0));
            }
        }

        /// <summary>
        /// int.TryParse fails on blank or non-numeric text, and that maps to defVal.
        /// </summary>
        private int ReadInt32(string text, int defVal)
        {
            int cardId;
            return int.TryParse(text, out cardId) ? cardId : defVal;
        }
    }

    public class ExtraMaterialTable : GUtTable
    {
        private Dictionary<int, ExtraMaterial> m_Data = new Dictionary<int, ExtraMaterial>();

        public ExtraMaterialTable(string fileName) : base(fileName)
        {
            OnEntryUpdate = _ParseData;
        }

        /// <summary>
        /// Stores the entry by ID, and a later row with the same ID wins. A row that throws is
        /// logged and skipped, and true is still returned.
        /// </summary>
        bool _ParseData(string[] row)
        {
            try
            {
                ExtraMaterial exm = new ExtraMaterial();
                exm.Serialize(row);
                m_Data[exm.m_ID] = exm;
            }
            catch
            {
                Debug.LogError("ExtraMaterialTable Error " + string.Join(",", row));
                return true;
            }

            return true;
        }

        /// <summary>
        /// Returns null when infoID is absent.
        /// </summary>
        public ExtraMaterial GetExtraMaterialData(int infoID)
        {
            return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
        }

    	public Dictionary<int, ExtraMaterial> Data
        {
            set { m_Data = value; }
            get { return m_Data; }
        }
    }

    /// <summary>
    /// An eight-column row: an ID, a unified ID, head, body and model strings, a motion number,
    /// info text, and hero series text.
    /// </summary>
    public sealed class CardGroupData : GUtEntry
    {
        public CardGroupData()
        {
            id = 0;
            id_Unify = 0;
            head = string.Empty;
            body = string.Empty;
            model = string.Empty;
            motion = 0;
            info = String.Empty;
            hero_series = String.Empty;
        }

        public int Id
        {
            set { id = value; }
            get { return id; }
        }

        public int IdUnify
        {
            set { id_Unify = value; }
            get { return id_Unify; }
        }

        public string Head
        {
            set { head = value; }
            get { return head; }
        }

        public string Body
        {
            set { body = value; }
            get { return body; }
        }

        public string Model
        {
            set { model = value; }
            get { return model; }
        }

        public int Motion
        {
            set { motion = value; }
            get { return motion; }
        }

	    public string Info
        {
            set { info = value; }
            get { return info; }
        }

        public string HeroSeries
        {
            set { hero_series = value; }
            get { return hero_series; }
        }

     


        public int id;
        public int id_Unify;
        public string head;
        public string body;
        public string model;
        public int motion;
        public string info;
        public string hero_series;

        /// <summary>
        /// Reads columns 0–7 in the order of the assignments. String columns are stored as read. A
        /// row with fewer than eight columns throws IndexOutOfRangeException at the first missing
        /// string.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;
            id = _ToInt32(row, ++i, 0);
            id_Unify = _ToInt32(row, ++i, 0);
            head = row[++i];
            body = row[++i];
            model = row[++i];
            motion = _ToInt32(row, ++i, 0);
            info = row[++i];
            hero_series = row[++i];
        }
    }

    public class CardGroupDataTable : GUtTable
    {
        private Dictionary<int, CardGroupData> m_Data = new Dictionary<int, CardGroupData>();
        public List<int> IdList = new List<int>();

        public CardGroupDataTable(string fileName) : base(fileName)
        {
            OnEntryUpdate = _ParseData;
        }

        /// <summary>
        /// The dictionary keeps the last row for a repeated Id, while IdList gets that Id appended
        /// again. IdList can therefore hold duplicates and be longer than Data. A row that throws
        /// is logged and added to neither.
        /// </summary>
        bool _ParseData(string[] row)
        {
            try
            {
                CardGroupData d = new CardGroupData();
                d.Serialize(row);
                m_Data[d.Id] = d;
                IdList.Add(d.Id);
            }
            catch
            {
                Debug.LogError("CardGroupData Error " + string.Join(",", row));
                return true;
            }

            return true;
        }

        public Dictionary<int, CardGroupData> Data
        {
            set { m_Data = value; }
            get { return m_Data; }
        }
    }

    /// <summary>
    /// One collection row. Its last two columns are semicolon-separated lists indexed by the
    /// current collection version.
    /// </summary>
    public sealed class CollectionData : GUtEntry
    {
        public CollectionData()
        {
            index = 0;
            qualityID = 0;
            Hero_series = 0;
            head_img = string.Empty;
            open = 0;
            star = 0;
            lv = 0;
            isNewCard = 0;
            version_series = new List<int>();
            version_new = new List<int>();
        }

        /// <summary>
        /// Splits on ';' and converts each piece with Convert.ToInt32, e.g. "1;1;2" gives [1, 1,
        /// 2]. A blank piece, from an empty column or a trailing ';', throws FormatException. The
        /// table's catch then logs the row and skips it.
        /// </summary>
        public List<int> getVersion(string s) {
            List<string> strList = new List<string>();
            List<int> intList = new List<int>();
            strList = s.Split(';').ToList();
            for (int i = 0; i < strList.Count; i++) {
                intList.Add(System.Convert.ToInt32(strList[i]));
            }
            return intList;
        }

        public int Index
        {
            set { index = value; }
            get { return index; }
        }

        public int QualityID
        {
            set { qualityID = value; }
            get { return qualityID; }
        }

        public int HeroSeries
        {
            set { Hero_series = value; }
            get { return Hero_series; }
        }

        public string Head
        {
            set { head_img = value; }
            get { return head_img; }
        }

        public int Open
        {
            set { open = value; }
            get { return open; }
        }

        public int STAR
        {
            set { star = value; }
            get { return star; }
        }

        public int LV
        {
            set { lv = value; }
            get { return lv; }
        }

        public int IsNewCard
        {
            set { isNewCard = value; }
            get { return isNewCard; }
        }

        /// <summary>
        /// Reads OpenVersionManager.Instance.version_Collect on every access and uses it as the
        /// index. Values at or past the end fall back to the last entry. For example, with [3, 5],
        /// index 0 gives 3 and index 1 or 7 gives 5.
        /// </summary>
        public int Version_series
        {
            get
            {
				if(OpenVersionManager.Instance.version_Collect >= version_series.Count)
                    return version_series[version_series.Count - 1];
				return version_series[OpenVersionManager.Instance.version_Collect];
            }
        }

        /// <summary>
        /// Applies the same clamping rule to version_new.
        /// </summary>
        public int Version_new
        {
            get {
				if(OpenVersionManager.Instance.version_Collect >= version_new.Count)
					return version_new[version_new.Count - 1];
                return version_new[OpenVersionManager.Instance.version_Collect];
            }
        }


        public int index;			// 圖鑑編號
        public int Hero_series;						// 英雄編號
        public string head_img;   // 英雄頭像
        public int open;                                                        // 是否公開
        public int qualityID;	// 品質編號
        public int star;  //星數
        public int lv; //等級
        public int isNewCard; //是否是新卡
        public List<int> version_series;
        public List<int> version_new; //新卡顯示版本號

        /// <summary>
        /// Ten columns: 0 index, 1 quality ID, 2 hero series, 3 head image, 4 open, 5 star, 6
        /// level, 7 new-card flag, and 8 and 9 the semicolon lists for version_series and
        /// version_new.
        /// </summary>
        public override void Serialize(string[] row) {
            int i = -1;
            index = _ToInt32(row, ++i, 0);
            qualityID = _ToInt32(row, ++i, 0);
            Hero_series = _ToInt32(row, ++i, 0);
            head_img = row[++i];
            open = _ToInt32(row, ++i, 0);
            star = _ToInt32(row, ++i, 0);
            lv = _ToInt32(row, ++i, 0);
            isNewCard = _ToInt32(row, ++i, 0);
            version_series = getVersion(row[++i]);
            version_new = getVersion(row[++i]);
        }
    }

    public class CollectionDataTable : GUtTable
    {
        private Dictionary<int, CollectionData> m_Data = new Dictionary<int, CollectionData>();

        private List<int> cardIDList = new List<int>();

        public CollectionDataTable(string fileName) : base(fileName)
        {
            OnEntryUpdate = _ParseData;
        }

        /// <summary>
        /// Stores rows by qualityID rather than by index. A repeated quality ID overwrites the
        /// dictionary entry but is appended to cardIDList again. A throwing row is logged and added
        /// to neither.
        /// </summary>
        bool _ParseData(string[] row)
        {
            try
            {
                CollectionData d = new CollectionData();

                d.Serialize(row);

                m_Data[d.qualityID] = d;
                cardIDList.Add(d.qualityID);

            }
            catch
            {
                Debug.LogError("CollectionDataTable Error " + string.Join(",", row));
                return true;
            }

            return true;
        }

        public Dictionary<int, CollectionData> Data
        {
             set { m_Data = value; }
             get { return m_Data; }
        }

        public List<int> CardIDList
        {
            get { return cardIDList ; }
        }
    }

    /// <summary>
    /// Ten integer columns read in declared field order: stage level, bet, then eight rank values
    /// from RankSub2 through RankAdd5.
    /// </summary>
    public sealed class BountyRuleData : GUtEntry
    {
        public BountyRuleData()
        {
            StageLevel = 0;
            BountyBet = 0;
            RankSub2 = 0;
            RankSub1 = 0;
            Rank0 = 0;
            RankAdd1 = 0;
            RankAdd2 = 0;
            RankAdd3 = 0;
            RankAdd4 = 0;
            RankAdd5 = 0;
        }

        public int StageLevel;
        public int BountyBet;
        public int RankSub2;
        public int RankSub1;
        public int Rank0;
        public int RankAdd1;
        public int RankAdd2;
        public int RankAdd3;
        public int RankAdd4;
        public int RankAdd5;

        public override void Serialize(string[] row)
        {
            int i = -1;
            StageLevel = _ToInt32(row, ++i, 0);
            BountyBet = _ToInt32(row, ++i, 0);
            RankSub2 = _ToInt32(row, ++i, 0);
            RankSub1 = _ToInt32(row, ++i, 0);
            Rank0 = _ToInt32(row, ++i, 0);
            RankAdd1 = _ToInt32(row, ++i, 0);
            RankAdd2 = _ToInt32(row, ++i, 0);
            RankAdd3 = _ToInt32(row, ++i, 0);
            RankAdd4 = _ToInt32(row, ++i, 0);
            RankAdd5 = _ToInt32(row, ++i, 0);

        }
    }

    public class BountyRuleDataTable : GUtTable
    {
        private Dictionary<int, BountyRuleData> m_Data = new Dictionary<int, BountyRuleData>();
        private List<int> stageLevelList = new List<int>();

        public BountyRuleDataTable(string fileName) : base(fileName)
        {
            OnEntryUpdate = _ParseData;
        }

        /// <summary>
        /// Stores rows by StageLevel. stageLevelList records every parsed level in file order,
        /// repeats included, while the dictionary keeps only the last row per level.
        /// </summary>
        bool _ParseData(string[] row)
        {
            try
            {
                BountyRuleData d = new BountyRuleData();

                d.Serialize(row);

                m_Data[d.StageLevel] = d;
                stageLevelList.Add(d.StageLevel);

            }
            catch
            {
                Debug.LogError("BountyRuleDataTable Error " + string.Join(",", row));
                return true;
            }

            return true;
        }

        public Dictionary<int, BountyRuleData> Data
        {
            set { m_Data = value; }
            get { return m_Data; }
        }

        public List<int> StageLevelList
        {
            get { return stageLevelList; }
        }
    }

    /// <summary>
    /// Two columns: the hero series number and the tip text, stored as read.
    /// </summary>
    public sealed class CollectionTIPData : GUtEntry
    {
        public CollectionTIPData()
        {
            Hero_series = 0;
            Hero_tip = string.Empty;
        }

        public int HeroSeries
        {
            set { Hero_series = value; }
            get { return Hero_series; }
        }

        public string HeroTip
        {
            set { Hero_tip = value; }
            get { return Hero_tip; }
        }


        public int Hero_series;						// 英雄編號
        public string Hero_tip;   // 英雄TIP

        public override void Serialize(string[] row)
        {
            int i = -1;
            Hero_series = _ToInt32(row, ++i, 0);
            Hero_tip = row[++i];
        }
    }

    public class CollectionTIPDataTable : GUtTable
    {
        private Dictionary<int, CollectionTIPData> m_Data = new Dictionary<int, CollectionTIPData>();

        public CollectionTIPDataTable(string fileName)
            : base(fileName)
        {
            OnEntryUpdate = _ParseData;
        }

        /// <summary>
        /// Stores rows by hero series, and the last row for a series wins. A failing row is logged
        /// and skipped.
        /// </summary>
        bool _ParseData(string[] row)
        {
            try
            {
                CollectionTIPData d = new CollectionTIPData();

                d.Serialize(row);

                m_Data[d.Hero_series] = d;

            }
            catch
            {
                Debug.LogError("CollectionTIPDataTable Error " + string.Join(",", row));
                return true;
            }

            return true;
        }

        public Dictionary<int, CollectionTIPData> Data
        {
            set { m_Data = value; }
            get { return m_Data; }
        }
    }

    /// <summary>
    /// Card可突破資料
    /// </summary>
    public sealed class SurpassData : GUtEntry
    {
        /// <summary>
        /// The setter is private, so only Serialize assigns this value; on a new object it stays 0.
        /// </summary>
        public int FragmentID
        {
            get;
            private set;
        }

        public int CardID
        {
            set { m_CardID = value; }
            get { return m_CardID; }
        }

        public int MaxTimes
        {
            set { m_MaxTimes = value; }
            get { return m_MaxTimes; }
        }

        public int Cost
        {
            set { m_Cost = value; }
            get { return m_Cost; }
        }

        public List<int> MaterialIDs
        {
            set { m_MaterialIDs = value; }
            get { return m_MaterialIDs; }
        }

        public List<int> GroupIDs
        {
            set { m_GroupIDs= value; }
            get { return m_GroupIDs; }
        }

        public SurpassData()
        {
            m_CardID = m_MaxTimes = m_Cost = 0;
            m_MaterialIDs = new List<int>();
            m_GroupIDs = new List<int>();
        }

        public int m_CardID;
        public int m_MaxTimes;
        public int m_Cost; // 花费

        private List<int> m_MaterialIDs;
        private List<int> m_GroupIDs; // 素材卡片流水號

        /// <summary>
        /// Columns are: 0 card ID, 1 fragment ID, 2 max times, 3 cost. Every column from 4 onward
        /// is appended to GroupIDs, with non-numeric text stored as 0. For example, ["5001", "7",
        /// "3", "200", "11", "x"] gives GroupIDs [11, 0].
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;

            m_CardID = _ToInt32(row, ++i, 0);
            FragmentID = _ToInt32(row, ++i, 0);
            m_MaxTimes = _ToInt32(row, ++i, 0);
            m_Cost = _ToInt32(row, ++i, 0);

            for (i = i + 1; i < row.Length; ++i)
            {
                m_GroupIDs.Add(ReadInt32(row[i], 0));
            }
        }

        /// <summary>
        /// Uses the same TryParse fallback as ExtraMaterial: unparsable text gives defVal.
        /// </summary>
        private int ReadInt32(string text, int defVal)
        {
            int number;
            return int.TryParse(text, out number) ? number : defVal;
        }
    }
}
