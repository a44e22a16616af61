/*
 * Loads drop rows, keeping one DropData per drop group ID together with an ordered list of every
 * group ID that was read.
 */
using System.Collections.Generic;

namespace Game
{
    public class DropDataTable : GUtTable
    {
        /// <summary>
        ///  Key：掉落ID
        /// </summary>
        private Dictionary<int, DropData> m_Data = new Dictionary<int, DropData>();

        /// <summary>
        /// 掉落ID list
        /// </summary>
        private List<int> dropGeneralIDList = new List<int>();

        public DropDataTable(string fileName) : base(fileName)
        {
            OnEntryUpdate = new FnUpdateEntry(_ParseData);
        }

        private bool _ParseData(string[] row)
        {
            try
            {
                DropData data = new DropData();
                data.Serialize(row);
                // A later row with the same group ID replaces the earlier entry.
                m_Data[data.DropGeneralID] = data;
                // The list gets one entry per parsed row, in file order. A group with three rows
                // therefore appears three times in the list, while the dictionary holds only its
                // last row.
                dropGeneralIDList.Add(data.DropGeneralID);
            }
            catch
            {
                // When a row throws, neither the dictionary nor the list is updated.
                UnityEngine.Debug.LogError("DropDataTable Error " + string.Join(",", row));
            }
            return true;
        }

        public Dictionary<int, DropData> Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        /// <summary>
        /// 掉落ID list
        /// </summary>
        public List<int> DropGeneralIDList
        {
            get {
                // The live list is returned, so a caller that changes it changes the table's list.
                return dropGeneralIDList; 
            }
        }
    }
}
