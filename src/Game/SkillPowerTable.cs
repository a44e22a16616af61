/*
 * Two tables used for skill value calculations. SkillPowerIndexTable maps a skill ID to a power
 * index, and SkillPowerTable groups power rows by power ID into lists indexed by level.
 * GetSkillPower combines a card's four stats with the first four weights of a level row.
 * SkillPowerTable parses rows eagerly or, with GameSettings.FastLoadTable, registers line
 * positions for a factory to build the lists later.
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
	// 这个只是用来计算技能数值的
	/// <summary>
	/// 技能价值表
	/// Power id
	/// Power LV
	/// HP1
	///	HP2
	///	HP3
	///	HP4
	///	Attack1
	///	Attack2
	///	Attack3
	///	Attack4
	///	Int1
	///	Int2
	///	Int3
	///	Int4
	///	SKillPoint1
	///	SKillPoint2
	///	SKillPoint3
	///	SKillPoint4
	/// </summary>
	public class SkillPowerIndex : GUtEntry
	{
		public int m_iSkillID;
		public int m_iPowerIndex;

		public SkillPowerIndex()
		{
		}

		public override void Serialize( string[] sRow )
		{
			int i = -1;
			m_iSkillID = _ToInt32( sRow, ++i );
			m_iPowerIndex = _ToInt32( sRow, ++i );
		}
	}

	public class SkillPowerIndexTable : GUtTable
	{
		private Dictionary<int, SkillPowerIndex> m_Data;
		public Dictionary<int, SkillPowerIndex> Data { get { return m_Data; } }

		public SkillPowerIndexTable( string fn ) : base( fn )
		{
			m_Data = new Dictionary<int, SkillPowerIndex>();
		}

		protected override GUtEntry _MakeEntry( int iKey )
		{
			// A repeated skill ID gets null and the first entry is kept.
			if ( m_Data.ContainsKey( iKey ) ) return null ;
			SkillPowerIndex pEntry = new SkillPowerIndex();
			m_Data.Add( iKey, pEntry );
			return pEntry;
		}

        /// <summary>
        /// Unknown skills report 0.
        /// </summary>
        public int GetSkillPowerIndex(int skillID)
        {
            if (m_Data.ContainsKey(skillID))
            {
                return m_Data[skillID].m_iPowerIndex;
            }
            else
            {
                return 0;
            }
        }
	}


	public class SkillPower : GUtEntry
	{
		public int m_iLV;
		public int m_iPowerID;
		public List<int> m_iPower = new List<int>();

		public SkillPower()
		{
		}

		/// <summary>
		/// Column 0 is the power ID and column 1 the level; every remaining column is appended to
		/// m_iPower, so a six-column row yields four weights.
		/// </summary>
		public override void Serialize( string[] sRow )
		{
			int i = -1;
			m_iPowerID = _ToInt32( sRow, ++i );
			m_iLV = _ToInt32( sRow, ++i );
			for ( ++i ; i < sRow.Length ; ++i )
				m_iPower.Add( _ToInt32( sRow, i ) );
		}
	}

	public class SkillPowerTable : GUtTable
	{
        private TableContainer<int, List<SkillPower>> m_Data;
        private Dictionary<int, int[]> m_DataEnd;
        private static List<SkillPower> DUMMY_LIST = new List<SkillPower>();

		public SkillPowerTable( string fn ) : base( fn )
		{
            this.m_Data = new TableContainer<int, List<SkillPower>>();
			this.m_DataEnd = new Dictionary<int, int[]>();

			if ( GameSettings.FastLoadTable )
			{
				m_Data.MakeEntryFun = _qentry;
				_fastLoad = true;
				OnEntryUpdate = _SplitRow;
			}
			else
			{
				OnEntryUpdate = ParseRow;
			}
		}

		/// <summary>
		/// lv is a 1-based list position, and the row must hold at least four weights. Each stat is
		/// multiplied by its weight, and the sum is divided by 10000 and truncated: HP 2000×30 plus
		/// attack 500×40 gives 80000, so the result is 8. A null card or an unknown power ID gives
		/// 0.
		/// </summary>
		public int GetSkillPower( int powerID, int lv, Card cardSrc )
		{
			int iValue = 0;
			if ( cardSrc != null && m_Data.ContainsKey( powerID ) )
			{
				List<SkillPower> list = m_Data[powerID];
				iValue += cardSrc.HealthPoint * list[lv - 1].m_iPower[0];
				iValue += cardSrc.AttackValue * list[lv - 1].m_iPower[1];
				iValue += cardSrc.IntPoint * list[lv - 1].m_iPower[2];
				iValue += cardSrc.SKillPoint * list[lv - 1].m_iPower[3];
			}
			return ( int )( iValue / 10000.0f );
		}

        private List<SkillPower> _qentry(int key, int[] lineno)
		{
			return this.makeEntryListOne<SkillPower>( key, lineno, this.m_Data, this.m_DataEnd );
		}

		/// <summary>
		/// Registers the row's line index and offsets under its key and creates nothing, returning
		/// null.
		/// </summary>
		protected override GUtEntry _MakeEntry( int key )
		{
			m_Data.RegLine( key, _iCurrentLine, _iCurrentLineStart, _iCurrentLineEnd );
			return null;
		}

		private bool _SplitRow( string[] row )
		{
			int key = ReadInt32( row[0], 0 );
			return this.fastParseRowKey<List<SkillPower>>( key, this.m_Data, this.m_DataEnd );
		}

		/// <summary>
		/// Appends each parsed row to its power ID's list in file order, creating the list the
		/// first time an ID appears; always returns true.
		/// </summary>
		private bool ParseRow( string[] row )
		{
			int id = ReadInt32( row[0], 0 );
			List<SkillPower> idInfos = null;

			if ( m_Data.TryGetValue( id, out idInfos ) )
			{
				SkillPower info = new SkillPower();
				info.Serialize( row );
				idInfos.Add( info );
			}
			else
			{
				idInfos = new List<SkillPower>();
				SkillPower info = new SkillPower();

				info.Serialize( row );
				idInfos.Add( info );

				m_Data.Add( id, idInfos );
			}

			return true;
		}
	}

}
