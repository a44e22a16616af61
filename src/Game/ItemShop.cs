/*
 * Holds one row of an item shop table with an ID, an icon name and an item value, filled by
 * Serialize; ItemShopTable stores these by ID.
 */
using UnityEngine;

namespace Game
{
	public sealed class ItemShop : GUtEntry
	{
        #region Members

	    public int m_ID;
	    public int m_ItemName;
		public string m_IconName = string.Empty;
		#endregion

		public ItemShop()
		{
		    m_ID = m_ItemName = 0;
		}

		#region Property
		/// <summary>ID</summary>
		public int ID
		{
			get { return m_ID; }
			set { m_ID = value; }
		}

		public string Icon {get { return m_IconName; } set { m_IconName = value; }}

		public int Item { get { return m_ItemName; } set { m_ItemName = value; }}

		#endregion

		#region Methods (public)


		public override void Serialize(string[] row)
		{
			int index = -1;

			// Columns are ID, the icon name taken as the raw string, then item; a row with fewer
			// than two columns throws at the icon read.
			m_ID = _ToInt32(row, ++index, 0);
			m_IconName = row[++index];
			m_ItemName = _ToInt32(row, ++index, 0);
		}


		public override string ToString()
		{
			return string.Format("[ItemShop : ID = {0}, Icon = {1}, Item = {2}]", ID, Icon, Item);
		}

		#endregion
	}
}
