/*
 * Loads surpass rows keyed by card ID and maps each fragment ID to a card ID. The mapped card IDs
 * are exposed as a cached, read-only list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Game{
	public class SurpassDataTable : GUtTable {
		
		/// <summary>
		/// Key: card id, value: surpass data.
		/// </summary>
		private Dictionary<int, SurpassData> m_Data = new Dictionary<int, SurpassData>();
		
		public SurpassDataTable(string fileName) 
			: base(fileName) 
		{
			OnEntryUpdate = new FnUpdateEntry(_ParseData);
		}

		private ReadOnlyCollection<int> _summonCardInfoIds = null;
		/// <summary>
		/// Each fragment ID keeps the first card ID seen for it; later rows with the same fragment
		/// are ignored here.
		/// </summary>
		private Dictionary<int, int> fragmentToCard = new Dictionary<int, int>();
		public ReadOnlyCollection<int> summonCardInfoIds
		{
			get {
				// The snapshot is taken on first read, so rows parsed after that do not appear in
				// it.
				if(_summonCardInfoIds == null)
				{
					_summonCardInfoIds = fragmentToCard.Values.ToList().AsReadOnly();
				}
				return _summonCardInfoIds;
			}
		}
		
		private bool _ParseData(string[] row) 
		{
			try
			{
				var data = new SurpassData();
				data.Serialize(row);
				m_Data[data.CardID] = data;
				if(!fragmentToCard.ContainsKey(data.FragmentID))
				{
					fragmentToCard[data.FragmentID] = data.CardID;
				}
			}
			catch
			{
				UnityEngine.Debug.LogError("SurpassDataTable Error " + string.Join(",", row));
			}
			
			return true;
		}
		
		public SurpassData GetSurpassData(int infoID)
		{
			// Returns null when the card ID has no row.
			return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
		}
		
		public Dictionary<int, SurpassData> Data {
			get { return m_Data; }
			set { m_Data = value; }
		}
	
		public int FragmentToCard(int fragmentId)
		{
			// Returns 0 when the fragment is unknown.
			return fragmentToCard.ContainsKey(fragmentId) ? fragmentToCard[fragmentId] : 0;
		}
	}
}
