/*
 * Loads star reward rows into a dictionary keyed by reward ID. Each StarsReward reads eleven
 * integer columns and reports whether it has been claimed by asking the player data. The table
 * parses every row eagerly through _ParseData and does not override _MakeEntry, so a later row
 * with the same ID replaces an earlier one. GetStarsRewardData and Data give read access, and the
 * Data setter can swap in a whole dictionary.
 */
using System;
using System.Collections.Generic;
using GLib;

namespace Game
{
    public sealed class StarsReward : GUtEntry
    {
        public enum Status
        {
            Progress = 0,
            Rewarded = 1
        }

        public int m_ID;
        public int m_GroupID;
        public int m_TextureName;
        public int m_StarNumber;
        public int m_GiftNumber_1;
        public int m_GiftValue_1;
        public int m_GiftNumber_2;
        public int m_GiftValue_2;
        public int m_GiftNumber_3;
        public int m_GiftValue_3;
        public int m_Tip;

        public StarsReward()
        {
            m_ID = m_GroupID = m_TextureName = m_StarNumber
            = m_GiftNumber_1 = m_GiftValue_1 = m_GiftNumber_2 = m_GiftValue_2 = m_GiftNumber_3 = m_GiftValue_3 = m_Tip = 0;
        }

        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        public int GroupID
        {
            get { return m_GroupID; }
            set { m_GroupID = value; }
        }
        public int TextureName
        {
            get { return m_TextureName; }
            set { m_TextureName = value; }
        }
        public int StarNumber
        {
            get { return m_StarNumber; }
            set { m_StarNumber = value; }
        }
        public int GiftNumber_1
        {
            get { return m_GiftNumber_1; }
            set { m_GiftNumber_1 = value; }
        }
        public int GiftValue_1
        {
            get { return m_GiftValue_1; }
            set { m_GiftValue_1 = value; }
        }
        public int GiftNumber_2
        {
            get { return m_GiftNumber_2; }
            set { m_GiftNumber_2 = value; }
        }
        public int GiftValue_2
        {
            get { return m_GiftValue_2; }
            set { m_GiftValue_2 = value; }
        }
        public int GiftNumber_3
        {
            get { return m_GiftNumber_3; }
            set { m_GiftNumber_3 = value; }
        }
        public int GiftValue_3
        {
            get { return m_GiftValue_3; }
            set { m_GiftValue_3 = value; }
        }
        public int Tip
        {
            get { return m_Tip; }
            set { m_Tip = value; }
        }

        private static PlayerData player { get { return PlayerData.Instance; } }
        /// <summary>
        /// Computed on every read from the player's record for this ID, so it follows the player
        /// data immediately and is never stored in the table.
        /// </summary>
        public Status status
        {
            get
            {
                return player.IsStarRewarded(ID) ? Status.Rewarded : Status.Progress;
            }
        }
        /// <summary>
        /// Columns 0–10 map in order to ID, group, texture, star count, three gift number/value
        /// pairs and tip; all are read as integers, including the texture name.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;

            m_ID = _ToInt32(row, ++i);
            m_GroupID = _ToInt32(row, ++i);
            m_TextureName = _ToInt32(row, ++i);
            m_StarNumber = _ToInt32(row, ++i);
            m_GiftNumber_1 = _ToInt32(row, ++i);
            m_GiftValue_1 = _ToInt32(row, ++i);
            m_GiftNumber_2 = _ToInt32(row, ++i);
            m_GiftValue_2 = _ToInt32(row, ++i);
            m_GiftNumber_3 = _ToInt32(row, ++i);
            m_GiftValue_3 = _ToInt32(row, ++i);
            m_Tip = _ToInt32(row, ++i);
        }

        private int ReadInt32(string text, int defVal)
        {
            int r;
            return int.TryParse(text, out r) ? r : defVal;
        }
    }

    public class StarsRewardTable : GUtTable
    {
        private Dictionary<int, StarsReward> m_Data = new Dictionary<int, StarsReward>();
        private List<int> GetData = new List<int>();
        public StarsRewardTable(string fileName) : base(fileName)
        {
            OnEntryUpdate = _ParseData;
        }

        /// <summary>
        /// Any exception while building the entry is caught and logged with the row joined by
        /// commas. That row is then skipped, true is still returned, and loading continues.
        /// Assigning by index lets a repeated ID overwrite the earlier entry.
        /// </summary>
        private bool _ParseData(string[] row)
        {
            try
            {
                StarsReward entry = new StarsReward();
                entry.Serialize(row);
                m_Data[entry.ID] = entry;
            } catch
            {
                UnityEngine.Debug.LogError("StarsRewardTable Error " + string.Join(",", row));
            }
            return true;
        }

        public StarsReward GetStarsRewardData(int infoID)
        {
            // Unknown IDs return null.
            return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
        }

        public Dictionary<int, StarsReward> Data
        {
            get { return m_Data; }
            // Replaces the whole dictionary; later lookups read the new one.
            set { m_Data = value; }
        }
    }
}
