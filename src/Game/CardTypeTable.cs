/*
 * Loads card type rows into a dictionary keyed by item usage and answers lookups from usage to
 * group type.
 */
using System.Collections.Generic;

namespace Game
{
    public class CardTypeTable : GUtTable
    {
        private Dictionary<int, CardTypeData> m_Data = new Dictionary<int, CardTypeData>();

        public CardTypeTable(string fileName) : base(fileName)
        {
            // Registers _ParseData as the per-row callback of the base table.
            OnEntryUpdate = new FnUpdateEntry(_ParseData);
        }

        private bool _ParseData(string[] row)
        {
            try
            {
                CardTypeData data = new CardTypeData();
                data.Serialize(row);
                // A later row with the same ItemUsage replaces the earlier one.
                m_Data[data.ItemUsage] = data;
            }
            catch
            {
                // A row that throws is logged and left out of the table; true is returned in both
                // cases.
                UnityEngine.Debug.LogError("CardTypeTable Error " + string.Join(",", row));
            }
            return true;
        }

        public Dictionary<int, CardTypeData> Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }
        
        public int ItemUsageToGroupType(int itemType)
        {
            CardTypeData item = null;
            if(m_Data.TryGetValue(itemType, out item))
            {
                return item.GroupType;
            }

            // A usage with no row maps to group 0.
            return 0;
        }
    }
}
