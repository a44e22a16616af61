/*
 * Holds skill icon names keyed by skill ID: _MakeEntry creates and stores one SkillIconInfo per
 * new key, and its Serialize takes column 0 as the ID and column 1 verbatim as the icon text.
 */
using System;
using System.Collections.Generic;
using GLib;

namespace Game
{
	public class SkillIconInfo : GUtEntry
	{
		public int m_iSkillID;
		public String m_sSkillIcon;

		public SkillIconInfo()
		{
		}

		public override void Serialize(string[] sRow)
		{
			int i = -1;
			m_iSkillID = _ToInt32(sRow, ++i);
			m_sSkillIcon = sRow[++i];
		}
	}

	public class SkillIconTable : GUtTable
	{
		private Dictionary<int, SkillIconInfo> m_Data;
		public Dictionary<int, SkillIconInfo> Data { get { return m_Data; } }

		public SkillIconTable( string fn ) : base( fn )
		{
			m_Data = new Dictionary<int, SkillIconInfo>();
		}

		protected override GUtEntry _MakeEntry( int iKey )
		{
			// A repeated key gets null, so the entry stored first stays in Data.
			if ( m_Data.ContainsKey( iKey ) ) return null ;
			SkillIconInfo pEntry = new SkillIconInfo();
			m_Data.Add( iKey, pEntry );
			return pEntry;
		}
	}
}
