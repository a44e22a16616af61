/*
 * Loads system unlock rows keyed by ID. Each entry holds an open level, title and info IDs, an
 * icon name, two reward type/ID/count triples and two store item offers, all read from fixed
 * column positions.
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
    /// <summary>
    /// Plain holder for one store offer; SystemUnlockEntry.Serialize fills it, and it is not itself
    /// a table entry.
    /// </summary>
    public class StoreItemInfo
    {
        public int m_ItemID;
        public int m_ItemNameID;
        public int m_ItemCount;
        public int m_ItemMoneyType;
        public int m_ItemPrice;
        public int m_ItemDisCount;
    }

    public sealed class SystemUnlockEntry : GUtEntry
	{
        public int m_ID;
        public int m_OpenLevel;
        public int m_TitleUIC;
        public string m_IconName;
        public int m_InfoUIC;
        public int m_Reward1Type;
        public int m_Reward1ID;
        public int m_Reward1Count;
        public int m_Reward2Type;
        public int m_Reward2ID;
        public int m_Reward2Count;

        /// <summary>
        /// Both slots stay null until Serialize runs.
        /// </summary>
        public StoreItemInfo[] itemInfo = new StoreItemInfo[2];
        
		/// <summary>
		/// Columns 0–10 fill the scalar fields, with column 3 taken verbatim as the icon name. Two
		/// six-column store blocks follow in columns 11–16 and 17–22, so a row needs 23 columns.
		/// </summary>
		public override void Serialize(string[] row)
		{
			int i = -1;

            m_ID = _ToInt32(row, ++i);
            m_OpenLevel = _ToInt32(row, ++i);
            m_TitleUIC = _ToInt32(row, ++i);
            m_IconName = (row[++i]);
            m_InfoUIC = _ToInt32(row, ++i);
            m_Reward1Type = _ToInt32(row, ++i);
            m_Reward1ID = _ToInt32(row, ++i);
            m_Reward1Count = _ToInt32(row, ++i);
            m_Reward2Type = _ToInt32(row, ++i);
            m_Reward2ID = _ToInt32(row, ++i);
            m_Reward2Count = _ToInt32(row, ++i);
            
            for (int idx = 0; idx < 2; idx++ )
            {
                itemInfo[idx] = new StoreItemInfo();
                itemInfo[idx].m_ItemID = _ToInt32(row, ++i);
                itemInfo[idx].m_ItemNameID = _ToInt32(row, ++i);
                itemInfo[idx].m_ItemCount = _ToInt32(row, ++i);
                itemInfo[idx].m_ItemMoneyType = _ToInt32(row, ++i);
                itemInfo[idx].m_ItemPrice = _ToInt32(row, ++i);
                itemInfo[idx].m_ItemDisCount = _ToInt32(row, ++i);
            }
		}
	}

    public class SystemUnlockTable : GUtTable
    {
        public Dictionary<int, SystemUnlockEntry> m_mapEntry = new Dictionary<int, SystemUnlockEntry>();
		public SystemUnlockTable( string fn ) : base( fn )
		{
		}

		protected override GUtEntry _MakeEntry( int iKey )
		{
			// A repeated ID gets null and the first entry stays.
			if ( m_mapEntry.ContainsKey( iKey ) ) return null ;
            SystemUnlockEntry pEntry = new SystemUnlockEntry();
			m_mapEntry.Add( iKey, pEntry );
			return pEntry;
		}

		public Dictionary<int, SystemUnlockEntry> Data {get {return this.m_mapEntry;}}
    }
}
