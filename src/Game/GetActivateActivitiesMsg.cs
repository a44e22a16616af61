/*
 * Parses the reply to the activity/get request. The "data" rows become ActivityInfo objects
 * through SerializeFromServer, "times" and "ids" become number lists, and the optional "quests"
 * rows become quest entries plus tips keyed by quest id. Each Read call replaces all five
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
	public class GetActivateActivitiesMsg : WebMsg{
		public List<int> m_ActivityIDs;
		public List<long> m_Times;
		public List<ActivityInfo> m_ActivityInfoList;
		public Dictionary<int,Quest.QuestEntry> m_Quest;
		public Dictionary<int,Quest.QuestTip.Tip> m_QTip;

		public GetActivateActivitiesMsg():base("activity/get", null ){}

		public override bool Read(CJsonValue value)
		{
			var infoList = value.Get<List<object>>("data");
			m_ActivityInfoList = new List<ActivityInfo>(infoList.Count);
			// A cell that is not a string becomes null through the as-cast.
			foreach( List<object> row in infoList){
				string[] sMsgs = new string[row.Count];
				for (int j=0 ; j<row.Count ; ++j){
					sMsgs[j] = row[j] as string;
				}
				var info = new ActivityInfo();
				info.SerializeFromServer(sMsgs);
				m_ActivityInfoList.Add(info);
			}

			var times = value.Get<List<object>>("times");
			m_Times = new List<long>(times.Count);
			// Each element is unboxed as long, so the JSON parser must deliver these numbers as
			// long values.
			foreach (long t in times){
				m_Times.Add(t);
			}

			var ids = value.Get<List<object>>("ids");
			m_ActivityIDs = new List<int>(ids.Count);
			foreach (long id in ids){
				m_ActivityIDs.Add((int)id);
			}

			var quests = value.Get<List<object>>("quests");
			m_Quest = new Dictionary<int,Quest.QuestEntry>();
			m_QTip = new Dictionary<int,Quest.QuestTip.Tip>();
			// When "quests" is absent, both quest maps stay empty.
			if (null != quests){
				foreach (List<object> quest in quests){
					string[] sMsgs = new string[quest.Count];
					for (int j = 0; j < quest.Count; ++j) {
						sMsgs[j] = quest[j] as string;
					}
					var questEntry = new Quest.QuestEntry(sMsgs);
					// Dictionary.Add throws on a repeated quest id, so ids must be unique within
					// one reply.
					m_Quest.Add(questEntry.id,questEntry);
					// The third-to-last column holds a JSON object with name and desc; a tip is
					// stored when either text is non-empty.
					var jsonValue = CJsonValue.Parse(sMsgs[sMsgs.Count() - 3]);
					var tipName = jsonValue.Get<string>("name");
					var tipDesc = jsonValue.Get<string>("desc");
					if (string.Empty != tipName || string.Empty != tipDesc){
						var tip = new Quest.QuestTip.Tip(tipName, tipDesc);
						m_QTip.Add(questEntry.id,tip);
					}
				}
			}

			return true;
		}

		public override bool UseJsonValue{
			get { return true; }
		}
	}
}
