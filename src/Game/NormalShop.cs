/*
 * Holds one row of a shop table as ten integer fields with matching properties, filled in column
 * order by Serialize, plus a separate integer list exposed through Dadas.
 */
using System;
using System.Collections.Generic;

namespace Game {
    public sealed class NormalShop : GUtEntry {
        public int m_ID;
        public int m_Type;
        public int m_probability;
        public int m_Work;
        public int m_ItemID;
        public int m_ItemName;
        public int m_amount;
        public int m_money;
        public int m_price;
        public int m_count;
        /// <summary>
        /// Starts empty in the constructor; Serialize does not fill it, so its contents come only
        /// from callers through Dadas.
        /// </summary>
        List<int> m_datas;

        public NormalShop()
            : base() {
            m_ID = m_Type = m_probability = m_Work = m_ItemID = m_ItemName = m_amount = m_money = m_price = m_count = 0;
            m_datas = new List<int>();
        }

        public int ID {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public int Type {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public int Probability {
            get { return m_probability; }
            set { m_probability = value; }
        }

        public int Work {
            get { return m_Work; }
            set { m_Work = value; }
        }

        public int ItemID {
            get { return m_ItemID; }
            set { m_ItemID = value; }
        }

        public int ItemName {
            get { return m_ItemName; }
            set { m_ItemName = value; }
        }

        public int Amount {
            get { return m_amount; }
            set { m_amount = value; }
        }

        public int Money {
            get { return m_money; }
            set { m_money = value; }
        }

        public int Price {
            get { return m_price; }
            set { m_price = value; }
        }

        public int Count {
            get { return m_count; }
            set { m_count = value; }
        }

        /// <summary>
        /// Returns the list itself, so every caller shares and can change the same instance; the
        /// setter swaps in another list.
        /// </summary>
        public List<int> Dadas {
            get { return m_datas; }
            set { m_datas = value; }
        }

        /// <summary>
        /// Reads cells 0 through 9 in field order, each with 0 as the fallback argument; the
        /// pre-increment from -1 makes the first read use index 0.
        /// </summary>
        public override void Serialize(string[] row) {
            int COLUMN = -1;

            m_ID = _ToInt32(row, ++COLUMN, 0);
            m_Type = _ToInt32(row, ++COLUMN, 0);
            m_probability = _ToInt32(row, ++COLUMN, 0);
            m_Work = _ToInt32(row, ++COLUMN, 0);
            m_ItemID = _ToInt32(row, ++COLUMN, 0);
            m_ItemName = _ToInt32(row, ++COLUMN, 0);
            m_amount = _ToInt32(row, ++COLUMN, 0);
            m_money = _ToInt32(row, ++COLUMN, 0);
            m_price = _ToInt32(row, ++COLUMN, 0);
            m_count = _ToInt32(row, ++COLUMN, 0);
        }

        /// <summary>
        /// Returns the parsed value, or defVal when the text is not a valid Int32, e.g. "12a" gives
        /// defVal.
        /// </summary>
        int ReadInt32(string text, int defVal) {
            int i32;

            if (Int32.TryParse(text, out i32))
                return i32;
            else
                return defVal;
        }

        /// <summary>
        /// Lists the ten scalar properties only; the Dadas list is not included.
        /// </summary>
        public override string ToString() {
            return
                string.Format("[NormalShop: ID={0}, Type={1}, Probability={2}, Work={3}, ItemID{4}, ItemName={5}, Amount={6}, Money={7}, Price={8}, Count={9}]",
                              ID, Type, Probability, Work, ItemID, ItemName, Amount, Money, Price, Count);

        }
    }
}
