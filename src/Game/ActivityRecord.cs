/*
 * Data holder pairing an activity ID with a dictionary of integer records.
 */
using System.Collections.Generic;

namespace Game
{
    public class ActivityRecord
    {
        public int activityID;
        public Dictionary<int, int> m_RecordList;
    }
}
