/*
 * Holds one SkillSPInfo per skill ID. _MakeEntry creates one for each key not yet present; a
 * repeated key gets null and the first entry stays. Serialize reads the ID from column 0 and a
 * float value from column 1.
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
	public class SkillSPInfo : GUtEntry
	{
		public int m_iSkillID;
		public float m_fSkillSP;

		public SkillSPInfo()
		{
		}

		public override void Serialize( string[] sRow )
		{
			int i = -1;
			m_iSkillID = _ToInt32( sRow, ++i );
			m_fSkillSP = _ToFloat( sRow, ++i, 1 );
		}
	}

	public class SkillSPTable : GUtTable
	{
		private Dictionary<int, SkillSPInfo> m_Data;
		public Dictionary<int, SkillSPInfo> Data { get { return m_Data; } }

		public SkillSPTable( string fn ) : base( fn )
		{
			m_Data = new Dictionary<int, SkillSPInfo>();
		}

		protected override GUtEntry _MakeEntry( int iKey )
		{
			if ( m_Data.ContainsKey( iKey ) ) return null ;
			SkillSPInfo pEntry = new SkillSPInfo();
			m_Data.Add( iKey, pEntry );
			return pEntry;
		}
	}
}
