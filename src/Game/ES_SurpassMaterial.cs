/*
 * Loads two kinds of table rows: surpass material requirements and per-equipment skill sets.
 * Several material rows can share one key, so they are kept as a list per key. Each entry's
 * Serialize reads its columns left to right from a string row. ESurpassMaterialTable builds the
 * lists in one of two ways. Usually _MakeEntry builds them directly. When
 * GameSettings.FastLoadTable is on, the base class's fast-parse helpers build them, with
 * _makeEntryOne as the build callback. Lookups return either the first row for a key or the row
 * whose material list matches exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GLib;

namespace Game
{
	// 초월석 재료
	public sealed class ESurpassMaterial : GUtEntry
	{
		public int m_ID;
		public int m_Price;
		public List<int> m_Materials;
		public List<int> m_Amount;
		
		public ESurpassMaterial()
		{
			m_ID = m_Price = 0;
			m_Materials = Enumerable.Repeat<int>(0, 4).ToList();
			m_Amount = Enumerable.Repeat<int>(0, 4).ToList();
		}
		
		public int ID
		{
			get { return m_ID; }
			set { m_ID = value; }
		}

		public int Price
		{
			get { return m_Price; }
			set { m_Price = value; }
		}

		public List<int> Materials
		{
			get { return m_Materials; }
			set { m_Materials = value; }
		}

		public List<int> Amount
		{
			get { return m_Amount; }
			set { m_Amount = value; }
		}

		
		/// <summary>
		/// Column layout: 0 is ID, 1 is Price, 2-5 are the four material IDs and 6-9 are the four
		/// amounts. The list sizes of 4 set by the constructor decide how many columns are read.
		/// </summary>
		public override void Serialize(string[] row)
		{
			int i = -1;
			m_ID = _ToInt32(row,++i,0);
			m_Price = _ToInt32(row,++i,0);
			for(int j = 0; j <  m_Materials.Count; j ++)
				m_Materials[j] = _ToInt32(row,++i,0);

			for(int j = 0; j <  m_Amount.Count; j ++)
				m_Amount[j] = _ToInt32(row,++i,0);
		}
	}
	
	public class ESurpassMaterialTable : GUtTable
	{	
		// 자동완료 극대화등을 위해 Entry를 리스트로 관리한다.
		public TableContainer<int, List<ESurpassMaterial>> m_ESurpassMaterialListMap = new TableContainer<int, List<ESurpassMaterial>>();
		
		Dictionary<int, int []> m_DataEnd = new Dictionary<int, int[]>();
		
		public ESurpassMaterialTable(string fn) : base(fn)
		{
			if (GameSettings.FastLoadTable) {
				_fastLoad = true;
				m_ESurpassMaterialListMap.MakeEntryFun = _makeEntryOne;
			}	
		}
		
		List<ESurpassMaterial> _makeEntryOne(int key, int[] lineno) {
			return makeEntryListOne<ESurpassMaterial>(key, lineno, m_ESurpassMaterialListMap, m_DataEnd);
		}
		
		/// <summary>
		/// In fast-load mode the key goes to fastParseRowKey and no entry is returned. Otherwise a
		/// new entry is appended to the key's list, and the list is created on first use.
		/// </summary>
		protected override GUtEntry _MakeEntry(int iKey) {
			if (_fastLoad) {
				fastParseRowKey(iKey, m_ESurpassMaterialListMap, m_DataEnd);
				return null;
			}
			
			ESurpassMaterial entry = new ESurpassMaterial();

			if (m_ESurpassMaterialListMap.ContainsKey(iKey))
				m_ESurpassMaterialListMap[iKey].Add( entry );
			else
			{
				var list = new List<ESurpassMaterial>();
				list.Add( entry );
				m_ESurpassMaterialListMap.Add( iKey, list );
			}
			
			return entry;
		}
		
		// 최초 재료데이터
		public ESurpassMaterial GetFirstESurpassMaterial(int id)
		{
			ESurpassMaterial esm = null;
			if (m_ESurpassMaterialListMap.ContainsKey(id))
			{
				// Returns the earliest row added for id, or null when id is absent.
				esm = (m_ESurpassMaterialListMap.Count > 0)? m_ESurpassMaterialListMap[id].First<ESurpassMaterial>() : null;
			}
			
			return esm;
		}
		
		// 재료들과 일치하는 데이터
		public ESurpassMaterial FindESurpassMaterial(int id, List<int> materials)
		{
			ESurpassMaterial esm = null;
			if (m_ESurpassMaterialListMap.ContainsKey(id))
			{
				// SequenceEqual needs the same IDs in the same order and count. Materials
				// [3,5,0,0] therefore do not match a row holding [5,3,0,0].
				esm = m_ESurpassMaterialListMap[id].Find(x=>x.Materials.SequenceEqual(materials));

			}
			
			return esm;
		}
	}
	
	// 장비별 스킬셋
	public sealed class EquipSkill : GUtEntry
	{
		public int m_ID;
		public List<int> m_SkillsID;
		
		public EquipSkill()
		{
			m_ID = 0;
			m_SkillsID = Enumerable.Repeat<int>(0,8).ToList();
		}
		
		public int ID
		{
			get { return m_ID; }
			set { m_ID = value; }
		}

		public List<int> SkillsID
		{
			get { return m_SkillsID; }
			set { m_SkillsID = value; }
		}

		/// <summary>
		/// Column 0 is ID and columns 1-8 are the eight skill IDs.
		/// </summary>
		public override void Serialize(string[] row)
		{
			int i = -1;
			m_ID = _ToInt32(row,++i,0);
			for(int j = 0; j < 8; j++)
				m_SkillsID[j] = _ToInt32(row,++i,0);
		}
	}
}
