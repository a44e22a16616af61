/*
 * Defines row types and loaders for guild configuration tables built on the GUtTable and GUtEntry
 * base classes. Each row type fills its fields from a string array in fixed column order through
 * Serialize. Two loaders register an OnEntryUpdate callback that builds each row, stores it by its
 * first column and drops rows that throw. The other two let the base create entries through
 * _MakeEntry under a key it supplies, then build a second index keyed by a row field once
 * OnComplete fires. Their FindLevelID therefore returns entries only after loading completes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace GuildTable
{
    public sealed class GuildDonateData : GUtEntry
    {
        #region Variable
        private int id;                                 //進入硬幣祭壇
        private int type;                               // 1 = 銀幣, 2 = 金幣
        private int maxlv;                              //參加劇率上限
        private int effect;                             //投入後倍率%
        private int totalexp;                           //投入29次累積獲得上限
        private int money;                              //硬幣數量
        private int times;                              //可參與進行劇率次數
        private int exp;                                //初投入/次獲得活動積分
        private int openlevel;                          //祭壇開放等級
        private int name;                               //祭壇名稱
        #endregion

        #region Constructor
        public GuildDonateData()
        {
            this.id = 0;
            this.type = 0;
            this.maxlv = 0;
            this.effect = 0;
            this.totalexp = 0;
            this.money = 0;
            this.times = 0;
            this.exp = 0;
            this.openlevel = 0;
            this.name = 0;
        }
        #endregion

        #region Property

        public int ID
        {
            set { this.id = value; }
            get { return this.id; }
        }
        public int Type
        {
            set { this.type = value; }
            get { return this.type; }
        }
        public int MaxLV
        {
            set { this.maxlv = value; }
            get { return this.maxlv; }
        }
        public int Effect
        {
            set { this.effect = value; }
            get { return this.effect; }
        }

        public int TotalExp
        {
            set { this.totalexp = value; }
            get { return this.totalexp; }
        }

        public int Money
        {
            set { this.money = value; }
            get { return this.money; }
        }

        public int Times
        {
            set { this.times = value; }
            get { return this.times; }
        }

        public int Exp
        {
            set { this.exp = value; }
            get { return this.exp; }
        }

        public int OpenLevel
        {
            set { this.openlevel = value; }
            get { return this.openlevel; }
        }
        public int Name
        {
            set { this.name = value; }
            get { return this.name; }
        }

        #endregion

        #region Function
        /// <summary>
        /// Reads ten columns in declared order. index starts at -1 and is pre-incremented, so id
        /// comes from column 0 and name from column 9, each with 0 passed as the fallback to
        /// _ToInt32.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int index = -1;
            this.id = _ToInt32(row, ++index, 0);
            this.type = _ToInt32(row, ++index, 0);
            this.maxlv = _ToInt32(row, ++index, 0);
            this.effect = _ToInt32(row, ++index, 0);
            this.totalexp = _ToInt32(row, ++index, 0);
            this.money = _ToInt32(row, ++index, 0);
            this.times = _ToInt32(row, ++index, 0);
            this.exp = _ToInt32(row, ++index, 0);
            this.openlevel = _ToInt32(row, ++index, 0);
            this.name = _ToInt32(row, ++index, 0);
        }
        #endregion
    }


    public class GuildDonateDataTable : GUtTable
    {
        #region Variables
        /// <summary>
        /// Keyed by ID, so a later row with the same ID replaces the earlier one here. donateIDList
        /// keeps both, so the list can hold duplicates and be longer than the map.
        /// </summary>
        private Dictionary<int, GuildDonateData> m_Data = new Dictionary<int, GuildDonateData>();
        private List<int> donateIDList = new List<int>(); 
        #endregion

        #region Constructor
        public GuildDonateDataTable(string fileName)
            : base(fileName)
        {
            OnEntryUpdate = new FnUpdateEntry(_ParseData);
        } 
        #endregion

        #region 解析檔案中的列
        /// <summary>
        /// Builds one entry per row. If Serialize throws, the catch drops the row before it reaches
        /// m_Data or donateIDList. True is returned in every case.
        /// </summary>
        private bool _ParseData(string[] row)
        {
            try
            {
                GuildDonateData data = new GuildDonateData();
                data.Serialize(row);

                m_Data[data.ID] = data;
                donateIDList.Add(data.ID);
            }
            catch
            {
            }

            return true;
        }
        #endregion

        #region Property
        public Dictionary<int, GuildDonateData> Data
        {
            // Replacing the map does not touch donateIDList, so after a set the list may name IDs
            // the new map lacks.
            set { this.m_Data = value; }
            get { return this.m_Data; }
        }

        public List<int> DonateIDList
        {
            get { return donateIDList; }
        } 
        #endregion
    } 

    public class GuildDamageRankTableData : GUtEntry
    {
        #region 欄位
        // 公會關卡組ID
        public int m_ID;	
        // 公會關卡ID	
        public int m_GulildInstance;
        // 最低名次
        public int m_MinRank;
        // 最高名次
        public int m_MaxRank;
        // 金幣數量	
        public int m_Reward;      
        #endregion

        #region ProtoType

        public GuildDamageRankTableData()
        {

        }

        /// <summary>
        /// Reads columns 0 to 4 in field order with pre-incremented indexes, each with 0 passed as
        /// the fallback to _ToInt32.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int id = -1;
            m_ID = _ToInt32(row, ++id, 0);
            m_GulildInstance = _ToInt32(row, ++id, 0);
            m_MinRank = _ToInt32(row, ++id, 0);
            m_MaxRank = _ToInt32(row, ++id, 0);
            m_Reward = _ToInt32(row, ++id, 0);
        }
        #endregion
        int ReadInt32(string text, int defVal)
        {
            int result;
            return int.TryParse(text, out result) ? result : defVal;
        }
    }

    public class GuildDamageRankTable : GUtTable
    {
        #region Variables
        /// <summary>
        /// Keyed by the key the base passes to _MakeEntry, which need not equal the row's m_ID.
        /// </summary>
        private Dictionary<int, GuildDamageRankTableData> m_GuildMap
            = new Dictionary<int, GuildDamageRankTableData>();

        /// <summary>
        /// Re-keyed by m_ID. It stays empty until _OnTableLoadFinished runs.
        /// </summary>
        private Dictionary<int, GuildDamageRankTableData> m_GuildMapByID
            = new Dictionary<int, GuildDamageRankTableData>();
        #endregion

        #region ProtoType

        public GuildDamageRankTable(string fileName)
            : base(fileName)
        {
            // OnComplete triggers the m_ID index build after the rows are loaded. The handler
            // builds it whatever value isOK has.
            OnComplete += _OnTableLoadFinished;
        }

        /// <summary>
        /// 傳回新建立的資料項目
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected override GUtEntry _MakeEntry(int key)
        {
            GuildDamageRankTableData data = new GuildDamageRankTableData();

            // Dictionary.Add throws if the base requests the same key twice.
            m_GuildMap.Add(key, data);

            return data;
        }
        #endregion

        #region attribute
        /// <summary>
        /// 傳回資料
        /// </summary>
        public Dictionary<int, GuildDamageRankTableData> Data
        {
            get { return this.m_GuildMap; }
        }

        public GuildDamageRankTableData FindLevelID(int levelGroupID)
        {
            // Returns null for an unknown group ID, and also for every ID before
            // _OnTableLoadFinished has filled the index.
            if (!m_GuildMapByID.ContainsKey(levelGroupID))
                return null;

            return m_GuildMapByID[levelGroupID];
        }
        #endregion

        #region CallBack Function
        /// <summary>
        /// 當表格讀取完成時 callback
        /// </summary>
        /// <param name="isOK">是否成功讀取檔案</param>

        private void _OnTableLoadFinished(bool isOK)
        {
            // Copies every loaded row into the index by m_ID. Two rows sharing an m_ID make Add
            // throw, leaving only the rows before it indexed.
            foreach (KeyValuePair<int, GuildDamageRankTableData> item in m_GuildMap)
            {
                m_GuildMapByID.Add(item.Value.m_ID, item.Value);
            }
        }

        #endregion

    }
    
    public sealed class GuildInstanceRewardData : GUtEntry
    {
        #region Variable
        private int levleId;                                                          //公會關卡ID
        private int finishReward;                                                     //關卡獎勵
        private int moneyReward;                                                      //金錢獎勵
        private int itemIdReward;                                                     //物品ID獎勵
        private int itemRewardValues;                                                 //物品獎勵數量

        #endregion

        #region Constructor
        public GuildInstanceRewardData()
        {
            this.levleId = 0;
            this.finishReward = 0;
            this.moneyReward = 0;
            this.itemIdReward = 0;
            this.itemRewardValues = 0;
        }
        #endregion

        #region Property

        public int LevelID
        {
            set { this.levleId = value; }
            get { return this.levleId; }
        }
        public int FinishReward
        {
            set { this.finishReward = value; }
            get { return this.finishReward; }
        }
        public int MoneyReward
        {
            set { this.moneyReward = value; }
            get { return this.moneyReward; }
        }
        public int ItemIDReward
        {
            set { this.itemIdReward = value; }
            get { return this.itemIdReward; }
        }
        public int ItemRewardValues
        {
            set { this.itemRewardValues = value; }
            get { return this.itemRewardValues; }
        }
        #endregion

        #region Function
        public override void Serialize(string[] row)
        {
            int index = -1;
            // levleId from column 0 is the key GuildInstanceRewardDataTable stores the row under.
            this.levleId = _ToInt32(row, ++index, 0);
            this.finishReward = _ToInt32(row, ++index, 0);
            this.moneyReward = _ToInt32(row, ++index, 0);
            this.itemIdReward = _ToInt32(row, ++index, 0);
            this.itemRewardValues = _ToInt32(row, ++index, 0);
        }
        #endregion
    }


    public class GuildInstanceRewardDataTable : GUtTable
    {
        #region Variables
        /// <summary>
        /// A later row with the same level ID replaces the earlier one here, while idList keeps
        /// both IDs.
        /// </summary>
        private Dictionary<int, GuildInstanceRewardData> m_Data = new Dictionary<int, GuildInstanceRewardData>();
        private List<int> idList = new List<int>(); 
        #endregion

        #region Constructor
        public GuildInstanceRewardDataTable(string fileName)
            : base(fileName)
        {
            OnEntryUpdate = new FnUpdateEntry(_ParseData);
        }
        #endregion

        #region 解析檔案中的列
        /// <summary>
        /// A row whose Serialize throws is dropped before either collection is updated, and true is
        /// returned in every case.
        /// </summary>
        private bool _ParseData(string[] row)
        {
            try
            {
                GuildInstanceRewardData data = new GuildInstanceRewardData();
                data.Serialize(row);

                m_Data[data.LevelID] = data;
                idList.Add(data.LevelID);
            }
            catch
            {
            }

            return true;
        }
        #endregion

        #region Property
        public Dictionary<int, GuildInstanceRewardData> Data
        {
            // Replacing the map leaves idList as it was, so the two can disagree afterwards.
            set { this.m_Data = value; }
            get { return this.m_Data; }
        }

        public List<int> IDList
        {
            get { return idList; }
        } 
        #endregion
    } 

    public class GuildInstanceLimitRewardTableData : GUtEntry
    {
        #region 欄位
        // 公會關卡ID                
        public int m_LevelGroupID;            
        //關卡限時時間
        public int m_LimitTime;
        //過關獎勵
        public int m_FinishReward;
        //解鎖所需點數
        public int m_UnlockPoint;
        //刷新所需點數
        public int m_ResetPoint;    
        #endregion

        #region ProtoType

        public GuildInstanceLimitRewardTableData()
        {

        }

        public override void Serialize(string[] row)
        {
            int id = -1;
            // Column 0 becomes m_LevelGroupID, the key FindLevelID searches by after loading. The
            // other four columns follow in field order.
            m_LevelGroupID = _ToInt32(row, ++id, 0);
            m_LimitTime = _ToInt32(row, ++id, 0);
            m_FinishReward = _ToInt32(row, ++id, 0);
            m_UnlockPoint = _ToInt32(row, ++id, 0);
            m_ResetPoint = _ToInt32(row, ++id, 0);
        }
        #endregion
        int ReadInt32(string text, int defVal)
        {
            int result;
            return int.TryParse(text, out result) ? result : defVal;
        }
    }

    public class GuildInstanceLimitRewardTable : GUtTable
    {
        #region Variables
        /// <summary>
        /// Keyed by the key the base passes to _MakeEntry. _OnTableLoadFinished copies its rows
        /// into the second index by m_LevelGroupID.
        /// </summary>
        private Dictionary<int, GuildInstanceLimitRewardTableData> m_GuilddMap
            = new Dictionary<int, GuildInstanceLimitRewardTableData>();

        private Dictionary<int, GuildInstanceLimitRewardTableData> m_GuildMapByID
            = new Dictionary<int, GuildInstanceLimitRewardTableData>();
        #endregion

        #region ProtoType

        public GuildInstanceLimitRewardTable(string fileName)
            : base(fileName)
        {
            // The m_LevelGroupID index is built only when OnComplete fires, whatever value isOK
            // has.
            OnComplete += _OnTableLoadFinished;
        }

        /// <summary>
        /// 傳回新建立的資料項目
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected override GUtEntry _MakeEntry(int key)
        {
            GuildInstanceLimitRewardTableData data = new GuildInstanceLimitRewardTableData();

            // Dictionary.Add throws if the base requests the same key twice.
            m_GuilddMap.Add(key, data);

            return data;
        }
        #endregion

        #region attribute
        /// <summary>
        /// 傳回資料
        /// </summary>
        public Dictionary<int, GuildInstanceLimitRewardTableData> Data
        {
            get { return this.m_GuilddMap; }
        }

        public GuildInstanceLimitRewardTableData FindLevelID(int levelGroupID)
        {
            // Returns null for an unknown group ID, and for every ID before _OnTableLoadFinished
            // has run.
            if (!m_GuildMapByID.ContainsKey(levelGroupID))
                return null;

            return m_GuildMapByID[levelGroupID];
        }
        #endregion

        #region CallBack Function
        /// <summary>
        /// 當表格讀取完成時 callback
        /// </summary>
        /// <param name="isOK">是否成功讀取檔案</param>
           
        private void _OnTableLoadFinished(bool isOK)
        {
            foreach (KeyValuePair<int, GuildInstanceLimitRewardTableData> item in m_GuilddMap)
            {
                // Two rows with the same m_LevelGroupID make Add throw, leaving only the rows
                // before it indexed.
                m_GuildMapByID.Add(item.Value.m_LevelGroupID, item.Value);
            }
        }

        #endregion

    }   


 
}
