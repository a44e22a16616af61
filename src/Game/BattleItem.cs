/*
 * Loads battle item rows and groups them by the integer in each row's first column.
 * BattleItemTable's ParseRow, set as OnEntryUpdate, turns each row into a BattleItem through
 * Serialize and appends it to the list for that key, so Data maps a group number to its items in
 * file order.
 */
using System.Collections.Generic;

namespace Game
{
    public sealed class BattleItem : GUtEntry
    {
        //entry
        public int m_iGroupID;
        public int m_iItem_ID;
        public int m_iProbability;
        public int m_iEffect;
        public float m_fNumber;
        public string m_sModelName;
        public string m_sSFXName;

        public BattleItem()
        {

        }

        public override void Serialize(string[] row)
        {
            // col starts at -1 so the first ++col yields column 0, and columns 0 to 6 are read in
            // fixed order; columns 5 and 6 are indexed directly, so a row with fewer than seven
            // columns throws.
            int col = -1;
            m_iGroupID = _ToInt32(row, ++col, 1);
            m_iItem_ID = _ToInt32(row, ++col, 1);
            m_iProbability = _ToInt32(row, ++col, 1);
            m_iEffect = _ToInt32(row, ++col, 1);
            m_fNumber = _ToFloat(row, ++col, 0.0f);
            m_sModelName = row[++col];
            m_sSFXName = row[++col];
        }
    }

    public class BattleItemTable : GUtTable
    {
        //data

        Dictionary<int, List<BattleItem>> m_Data = new Dictionary<int, List<BattleItem>>();

        public BattleItemTable(string fn) : base(fn)
        {
            OnEntryUpdate = ParseRow;
        }

        bool ParseRow(string[] row)
        {
            // This is the same column 0 that Serialize stores as m_iGroupID; for example, rows
            // starting 5, 5, 7 give Data[5] two items and Data[7] one.
            int id = ReadInt32(row[0], 0);
            if (!m_Data.ContainsKey(id))
            {
                List<BattleItem> entry = new List<BattleItem>();
                BattleItem battleitem = new BattleItem();
                battleitem.Serialize(row);
                entry.Add(battleitem);

                m_Data.Add(id, entry);
            }
            else
            {
                BattleItem battleitem = new BattleItem();
                battleitem.Serialize(row);
                m_Data[id].Add(battleitem);
            }
            return true;
        }


        public Dictionary<int, List<BattleItem>> Data
        {
            get { return this.m_Data; }
        }


    }
}
