/*
 * Loads per-level player stats from a table file. PlayerLevelDataTable appends one PlayerLevelData
 * per row in row order, and each entry's Serialize reads its integer columns by position. The list
 * index serves as the level, so GetMaxLevel is the row count minus one.
 */
using System.Collections.Generic;

namespace Game {
    public sealed class PlayerLevelData : GUtEntry {

        public int m_RequiredExp;
        public int m_MaxStamina;
        public int m_StaminaRecovery;
        public float m_StaminaRecoveryTime;
        public int m_MaxLeadingCapacity;
        public int m_FriendNum;
        public int m_CardCapacity;
        public int lvUpStaminaRecovery;
        public int m_EquipUpMoney;

        public override void Serialize(string[] row) {
            // Columns are read strictly in this order from index 0, so the file's column order
            // must match these assignments.
            int inx = -1;
            m_RequiredExp = _ToInt32(row, ++inx);
            m_MaxStamina = _ToInt32(row, ++inx);
            m_StaminaRecovery = _ToInt32(row, ++inx);
            m_StaminaRecoveryTime = _ToInt32(row, ++inx);
            m_MaxLeadingCapacity = _ToInt32(row, ++inx);
            m_FriendNum = _ToInt32(row, ++inx);
            m_CardCapacity = _ToInt32(row, ++inx);
            lvUpStaminaRecovery = _ToInt32(row, ++inx);
            m_EquipUpMoney = _ToInt32(row, ++inx);
        }

        public void TestErrorFormat(){
            string[] row = { "1", "Bala", "10234", "10234", "10234", "10234" };

            Serialize(row);
        }
    }

    public class PlayerLevelDataTable : GUtTable {

        public PlayerLevelDataTable(string fn) : base(fn) { }

        public List<PlayerLevelData> m_PlayerLevelData = new List<PlayerLevelData>();

        protected override GUtEntry _MakeEntry(int iKey) {
            PlayerLevelData entry = new PlayerLevelData();
            // iKey is ignored and entries are appended, so a row is identified only by its
            // position.
            m_PlayerLevelData.Add(entry);
            return entry;
        }

        public PlayerLevelData Get(int i) {
            // An index past the end gives null; a negative index reaches the list indexer, which
            // throws ArgumentOutOfRangeException.
            return i < m_PlayerLevelData.Count ? m_PlayerLevelData[i] : null;
        }

        public int GetMaxLevel() {
            return m_PlayerLevelData.Count - 1;
        }
    }

}//End of namespace Game
