/*
 * Loads online gift treasure rows into a map from ID to OnlineGiftTreasure. The table's
 * _ParseData, set as OnEntryUpdate, builds a fresh object per row, lets its Serialize read eleven
 * integer columns, and then stores it under its ID. Lookups go through GetOnlineGiftTreasureData
 * or the Data map. Each treasure holds three rewards as type, ID and amount triples plus a day
 * number, all exposed through plain get/set properties.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Game
{
    public sealed class OnlineGiftTreasure : GUtEntry
    {
        public enum Status
        {
            Progress,
            Rewarded,
        }

        public int m_ID;

        /// <summary>
        /// Rewards are three parallel triples: m_RewardType_n, m_RewardID_n and m_RewardAmount_n
        /// together describe reward n, with n from 1 to 3.
        /// </summary>
        public int m_RewardType_1;

        public int m_RewardID_1;

        public int m_RewardAmount_1;

        public int m_RewardType_2;

        public int m_RewardID_2;

        public int m_RewardAmount_2;

        public int m_RewardType_3;

        public int m_RewardID_3;

        public int m_RewardAmount_3;
        
        public int m_Day;

        private static PlayerData player
        {
            get { return PlayerData.Instance; }
        }

        public OnlineGiftTreasure()
        {
            // All eleven fields start at 0, the same value Serialize passes to _ToInt32 for every
            // column.
            this.m_ID = 0;
            this.m_RewardType_1 = 0;
            this.m_RewardID_1 = 0;
            this.m_RewardAmount_1 = 0;
            this.m_RewardType_2 = 0;
            this.m_RewardID_2 = 0;
            this.m_RewardAmount_2 = 0;
            this.m_RewardType_3 = 0;
            this.m_RewardID_3 = 0;
            this.m_RewardAmount_3 = 0;
            this.m_Day = 0;
        }

        public int ID
        {
            get
            {
                return m_ID;
            }

            set
            {
                m_ID = value;
            }
        }

        public int RewardType_1
        {
            get
            {
                return m_RewardType_1;
            }

            set
            {
                m_RewardType_1 = value;
            }
        }

        public int RewardID_1
        {
            get
            {
                return m_RewardID_1;
            }

            set
            {
                m_RewardID_1 = value;
            }
        }

        public int RewardAmount_1
        {
            get
            {
                return m_RewardAmount_1;
            }

            set
            {
                m_RewardAmount_1 = value;
            }
        }

        public int RewardType_2
        {
            get
            {
                return m_RewardType_2;
            }

            set
            {
                m_RewardType_2 = value;
            }
        }

        public int RewardID_2
        {
            get
            {
                return m_RewardID_2;
            }

            set
            {
                m_RewardID_2 = value;
            }
        }

        public int RewardAmount_2
        {
            get
            {
                return m_RewardAmount_2;
            }

            set
            {
                m_RewardAmount_2 = value;
            }
        }

        public int RewardType_3
        {
            get
            {
                return m_RewardType_3;
            }

            set
            {
                m_RewardType_3 = value;
            }
        }

        public int RewardID_3
        {
            get
            {
                return m_RewardID_3;
            }

            set
            {
                m_RewardID_3 = value;
            }
        }

        public int RewardAmount_3
        {
            get
            {
                return m_RewardAmount_3;
            }

            set
            {
                m_RewardAmount_3 = value;
            }
        }

        public int Day
        {
            get
            {
                return m_Day;
            }

            set
            {
                m_Day = value;
            }
        }

        public override void Serialize(string[] row)
        {
            // Column map: 0 is the ID, 1 to 3 are reward 1, 4 to 6 are reward 2, 7 to 9 are reward
            // 3, and 10 is the day. For example, the row 4,1,200,5,0,0,0,0,0,0,2 gives ID 4 with
            // reward 1 of type 1, id 200 and amount 5, with the other two triples zero and day 2.
            int _column = -1;
            this.m_ID = _ToInt32(row, ++_column, 0);
            this.m_RewardType_1 = _ToInt32(row, ++_column, 0);
            this.m_RewardID_1 = _ToInt32(row, ++_column, 0);
            this.m_RewardAmount_1 = _ToInt32(row, ++_column, 0);
            this.m_RewardType_2 = _ToInt32(row, ++_column, 0);
            this.m_RewardID_2 = _ToInt32(row, ++_column, 0);
            this.m_RewardAmount_2 = _ToInt32(row, ++_column, 0);
            this.m_RewardType_3 = _ToInt32(row, ++_column, 0);
            this.m_RewardID_3 = _ToInt32(row, ++_column, 0);
            this.m_RewardAmount_3 = _ToInt32(row, ++_column, 0);
            this.m_Day = _ToInt32(row, ++_column, 0);
        }

        private int ReadInt32(string text, int defVal)
        {
            int ret;
            if (int.TryParse(text, out ret))
            {
                return ret;
            }
            else
            {
                return defVal;
            }
        }
    }

    public class OnlineGiftTreasureTable : GUtTable
    {
        private Dictionary<int, OnlineGiftTreasure> m_Data = new Dictionary<int, OnlineGiftTreasure>();
        
        private List<int> GetData = new List<int>();


        public OnlineGiftTreasureTable(string fileName)
            : base(fileName)
        {
            OnEntryUpdate = _ParseData;
        }

        private bool _ParseData(string[] row)
        {
            try
            {
                // A new object is built per row, and the map assignment comes after Serialize, so
                // a row that fails part-way is never stored.
                OnlineGiftTreasure data = new OnlineGiftTreasure();

                data.Serialize(row);

                // Indexer assignment is used instead of Add, so a later row with the same ID
                // replaces the earlier one instead of throwing.
                this.m_Data[data.ID] = data;
            }
            catch
            {
                // A failure logs the row joined by commas, skips that row, and loading carries on.
                Debug.LogError("OnlineGiftTreasureTable Error " + String.Join("," , row));
            }
           
            // Returns true every time, including after a caught failure.
            return true;
        }

        public OnlineGiftTreasure GetOnlineGiftTreasureData(int infoID)
        {
            // Returns null for an unknown ID, so callers have to check the result before use.
            return this.m_Data.ContainsKey(infoID) ? this.m_Data[infoID] : null;
        }

        public Dictionary<int, OnlineGiftTreasure> Data
        {
            get { return this.m_Data; }
            // The setter swaps in a whole new map, replacing everything loaded from the file.
            set { this.m_Data = value; }
        }
    }
}
