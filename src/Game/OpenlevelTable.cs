/*
 * Loads open-level rows by handling each parsed row in _ParseData, set as OnEntryUpdate, rather
 * than through _MakeEntry. Each Openlevel is stored in a dictionary keyed by ID and also in a list
 * of IDs in file order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public  class OpenlevelTable : GUtTable
    {
        private Dictionary<int, Openlevel> m_Data = new Dictionary<int, Openlevel>();
        private List<int> GetData = new List<int>();
        public OpenlevelTable(string fileName)
            : base(fileName)
        {
            OnEntryUpdate = _ParseData;
        }
        bool _ParseData(string[] row)
        {
            try
            {
                Openlevel temp = new Openlevel();
                temp.Serialize(row);
                // A repeated ID replaces the earlier dictionary entry but is appended to the ID
                // list again. A row that throws while parsing is logged with its cells joined by
                // commas, and true is returned in both cases.
                m_Data[temp.ID] = temp;
                GetData.Add(temp.ID);
            }
            catch (Exception ex)
            {
                Debug.LogError(" OpenlevelTable Error "+string.Join(",",row));
            }
            return true;
        }
        public Openlevel GetOpenleveData(int infoID)
        {
            // Returns null for an unknown ID instead of throwing.
            return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
        }

        public Dictionary<int, Openlevel> Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        public List<int> OpenData
        {
            get { return GetData; }
            set { GetData = value; }
        }
    }
}
