/*
 * Loads item-source rows from a data table, where the first column is an integer key and the
 * second is a semicolon-separated list of integers. ItemSourceTable hooks its parser into the base
 * table's entry callback. That parser builds one ItemSource per row and stores it by key, so a
 * later row with the same key replaces the earlier one. UIContentID picks from the parsed list by
 * the current pvpShop open version.
 */
using UnityEngine;

public sealed class ItemSource : GUtEntry
{
	#region Data
	int cardinfoID ;
	System.Collections.Generic.List<int> uiContentID_version;  
	#endregion

	#region Property
	public ItemSource() 
	{ 
		cardinfoID = 0 ;
		
		uiContentID_version = new System.Collections.Generic.List<int>();
	}

	/// <summary>
	/// Splits on ';' and converts each piece with Convert.ToInt32, so "3;5;8" gives [3,5,8]; an
	/// empty or non-numeric piece throws, which _ParseData catches.
	/// </summary>
	public System.Collections.Generic.List<int> GetVersion(string s)
	{
		System.Collections.Generic.List<string> str = new System.Collections.Generic.List<string>();
		
		System.Collections.Generic.List<int> versions = new System.Collections.Generic.List<int>();
		
		str = new System.Collections.Generic.List<string>( s.Split(';') ) ;
		
		for(int i = 0;i < str.Count;i++){
			versions.Add ( System.Convert.ToInt32(str[i]) );
		}
		return versions;
	}

	public int CardinfoID
	{
		get { return cardinfoID ; }
		set { cardinfoID = value ; }
	}
    //PVP
	public int UIContentID
	{
        get {
            // A version at or past the list length falls back to the last entry: with [3,5,8],
            // version 4 gives 8 and version 1 gives 5.
            if (Game.OpenVersionManager.Instance.version_pvpShop >= uiContentID_version.Count)
            {
                return uiContentID_version[uiContentID_version.Count - 1];
            }
            else
            {
                return uiContentID_version[Game.OpenVersionManager.Instance.version_pvpShop];
            }
        }
	}

	#endregion

	#region Value Parsing
	public override void Serialize (string[] row)
	{
		// Starting at -1 lets each ++col yield the next column: 0 for the key, 1 for the version
		// list.
		int col = -1 ;
		cardinfoID = _ToInt32(row , ++col , 0);
		uiContentID_version = GetVersion( row[++col]);
	}
	#endregion
}

public class ItemSourceTable : GUtTable {
	
	System.Collections.Generic.Dictionary<int, ItemSource> m_Data = new System.Collections.Generic.Dictionary<int, ItemSource>() ;
	public ItemSourceTable(string fileName) : base(fileName)
	{
		OnEntryUpdate = _ParseData ;
	}

	bool _ParseData(string[] row)
	{
		try
		{
			ItemSource _data = new ItemSource();
			_data.Serialize(row);
			// The indexer overwrites an existing key instead of throwing on duplicates.
			m_Data[_data.CardinfoID] = _data;
		}
		catch
		{
			// The whole row is logged comma-joined, and the method returns true whether or not the
			// row parsed.
			Debug.LogError ("ItemSourceTable Error " + string.Join(",", row));
		}
		return true ;
	}

	/// <summary>
	/// The variable contained all the data in the table
	/// </summary>
	/// <value>The data.</value>
	public System.Collections.Generic.Dictionary<int, ItemSource> Data
	{
		get { return m_Data ; }
		set { m_Data = value ; }
	}
}
