/*
 * Loads area rows into a two-level map keyed first by the version column and then by the server
 * column. _ParseData is registered as OnEntryUpdate and parses each row with AreaEntry.Serialize.
 * Lookups take a version/operator pair, build the key version_operator (getGroup("1.2", "abc")
 * reads the "1.2_abc" group), and fall back to the group whose version column is "default". A
 * result is null only when the default group is missing and the requested group gives no match.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game
{
	public class AreaEntry : GUtEntry
	{
		public string version = string.Empty;
		public string server = string.Empty;
		public string name = string.Empty;
		public string url = string.Empty;
		public List<string> areaList = null;

		private char[] separator = new char[] { ',' };

		public AreaEntry()
		{
		}

		/// <summary>
		/// Reads five columns in fixed order: version, server, name, url and a comma-separated area
		/// list, where "a, b" becomes "a" and "b" after trimming. An empty area cell leaves
		/// areaList null, and a row with fewer than five cells throws.
		/// </summary>
		public override void Serialize(string[] row)
		{
			int icol = -1;
			version = row[++icol];
			server = row[++icol];
			name = row[++icol];
			url = row[++icol];

			string areaStr = row[++icol];
			if (!string.IsNullOrEmpty(areaStr))
			{
				areaList = areaStr.Split(separator).Select(p => p.Trim()).ToList();
			}
		}
	};

	public class AreaTable : GUtTable
	{
		private Dictionary<string,Dictionary<string, AreaEntry>> m_Data;
		public AreaTable (string fn) : base(fn)
		{
            m_Data = new Dictionary<string,Dictionary<string, AreaEntry>>();

			OnEntryUpdate = new GUtTable.FnUpdateEntry(_ParseData);
		}

		/// <summary>
		/// An exception from a bad row is logged and the row is dropped; true is returned either
		/// way. A later row with the same version and server replaces the earlier one.
		/// </summary>
		private bool _ParseData(string[] row)
		{
			try 
			{
				AreaEntry entry = new AreaEntry();
				entry.Serialize(row);

				if(!m_Data.ContainsKey(entry.version)) {
					m_Data[entry.version] = new Dictionary<string, AreaEntry>();
				}

				m_Data[entry.version][entry.server] = entry;

			} 
			catch 
			{
				UnityEngine.Debug.LogError("AreaTable Error " + string.Join(",", row));
			}

			return true;
		}

		public Dictionary<string,Dictionary<string, AreaEntry>> Data
		{
			get{ return m_Data;}
		}

		public Dictionary<string, AreaEntry> getDefault()
		{
			return m_Data.ContainsKey ("default") ? m_Data ["default"] : null; 
		}

		public Dictionary<string, AreaEntry> getGroup(string sVersion, string sOperator)
		{
			string sKey = string.Format ("{0}_{1}", sVersion, sOperator);
			return m_Data.ContainsKey (sKey) ? m_Data [sKey] : null;
		}

		/// <summary>
		/// Tries laseSelect as a server key in the requested group, then in the default group, and
		/// finally takes the default group's first key in dictionary enumeration order.
		/// </summary>
		public AreaEntry getAreaInfo(string sVersion, string sOperator, string laseSelect)
		{
			AreaEntry info = null;
			Dictionary<string, AreaEntry> areaList = getGroup (sVersion, sOperator);
			if (areaList != null) 
			{
				info = areaList.ContainsKey (laseSelect) ? areaList [laseSelect] : null;
			}

			if (info == null) 
			{
				areaList = getDefault ();
				if (areaList != null) {
					info = areaList.ContainsKey (laseSelect) ? areaList [laseSelect] : areaList [areaList.Keys.ToList ().First ()];
				}
			}

			return info;
		}

		/// <summary>
		/// Unlike the three-argument form, the requested group is searched by entry name, while the
		/// default fallback still matches laseSelect against server keys.
		/// </summary>
		public AreaEntry getAreaInfo(string sVersion, string sOperator, string laseSelect, string checkArea)
		{
			AreaEntry info = null;
			Dictionary<string, AreaEntry> areaList = getGroup (sVersion, sOperator);
			if (areaList != null) 
            {
				foreach( var item in areaList )
				{
					if(checkArea == item.Value.name)
					{
						info = item.Value;
						break;
					}
				}
			}

			if (info == null) 
			{
				areaList = getDefault ();
				if (areaList != null) {
					info = areaList.ContainsKey (laseSelect) ? areaList [laseSelect] : areaList [areaList.Keys.ToList ().First ()];
				}
			}

			return info;
		}

		/// <summary>
		/// A group exists only once an entry is stored in it, so First never meets an empty key
		/// list here.
		/// </summary>
		public AreaEntry getFirstAreaInfo(string sVersion, string sOperator)
		{
			AreaEntry info = null;
			Dictionary<string, AreaEntry> areaList = getGroup (sVersion, sOperator);
			if (areaList != null) 
            {
				info = areaList [areaList.Keys.ToList ().First ()];
			}

			if (info == null) 
			{
				areaList = getDefault ();
				if (areaList != null) 
				{
					info = areaList [areaList.Keys.ToList ().First ()];
				}
			}

			return info;
		}

		/// <summary>
		/// In the default fallback, checkArea is compared with server keys rather than entry names,
		/// and the first key is used when none match.
		/// </summary>
		public AreaEntry getFirstAreaInfo(string sVersion, string sOperator, string checkArea)
		{
			UnityEngine.Debug.Log ("getFirstAreaInfo Version:" + sVersion + ", Operator:" + sOperator + ", checkArea:" + checkArea);
			AreaEntry info = null;
			Dictionary<string, AreaEntry> areaList = getGroup (sVersion, sOperator);
			if (areaList != null) 
            {
				foreach( var item in areaList )
				{
					if(checkArea == item.Value.name)
					{
						info = item.Value;
						break;
					}
				}
			}

			if (info == null) 
			{
				areaList = getDefault ();
				if (areaList != null) 
				{
					List<string> keyList = areaList.Keys.ToList ();
					info = areaList [keyList.First ()];
					for(int i=0;i< keyList.Count;i++)
					{
						if(checkArea == keyList[i])
						{
							info = areaList [keyList [i]];;
							break;
						}
					}
				}
			}

			return info;
		}
	};
}
