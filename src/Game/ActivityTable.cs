using System.Collections.Generic;

namespace Game
{
	/// <summary>
	/// Activities by ID. Table/Activity gives the ones shipped with the client; "activity/get"
	/// replaces the whole content with the server's list (MessageHandler.GetAvaliableActivities).
	/// </summary>
	public class ActivityTable : GUtTable
	{
		public ActivityTable(string fn) : base(fn)
		{
		}

		protected override GUtEntry _MakeEntry(int iKey)
		{
			// The first row of an ID wins; later duplicates are not stored.
			if (m_Data.ContainsKey(iKey))
				return null;

			ActivityInfo v = new ActivityInfo();
			m_Data.Add(iKey, v);
			return v;
		}

		public Dictionary<int, ActivityInfo> Data { get { return m_Data; } }

		public ActivityInfo GetInfo(int id)
		{
			ActivityInfo info = null;
			m_Data.TryGetValue(id, out info);
			return info;
		}

		private Dictionary<int, ActivityInfo> m_Data = new Dictionary<int, ActivityInfo>();
	}
}
