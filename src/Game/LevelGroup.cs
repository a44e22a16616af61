/*
 * Holds one level group's table info, its levels, its status and an activity ID, and looks up
 * related activities in GameApp.Instance.ActivityData. Nothing is cached: BonusActivity and
 * OpenActivity search the activity collection each time they are read, so their results follow the
 * current activity data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    /// <summary>
    /// 关卡组：剧情章节、活动、秘境
    /// </summary>
    public class LevelGroup
    {
        private LevelGroupInfo m_Info;
        /// <summary>
        /// 活动副本Id
        /// </summary>
        private int m_OpenActivityID;
        private List<Level> m_LevelList;
        private LevelStatus m_Status;

        public LevelGroup()
        {
            m_Info = null;
            m_LevelList = new List<Level>();
            // A new group starts as LevelStatus.Disabled with no info and an empty level list.
            // Info must be assigned before BonusActivity is read, because that getter dereferences
            // it.
            m_Status = LevelStatus.Disabled;
        }

        public int OpenActivityID
        {
            get { return m_OpenActivityID; }
            set { m_OpenActivityID = value; }
        }

        public LevelGroupInfo Info
        {
            get { return m_Info; }
            set { m_Info = value; }
        }

        public List<Level> LevelList
        {
            get { return m_LevelList; }
            set { m_LevelList = value; }
        }

        public LevelStatus Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }

        public Activity BonusActivity
        {
            get
            {
                // The search runs in two stages. It first looks for any activity that boosts this
                // group's type. Only when none matches does it look for one that names this
                // group's ID: Activity-type groups accept such an activity whatever its
                // IsAvailable, while other types also require IsAvailable.
                Activity aActivity = GameApp.Instance.ActivityData.Activities.Values.FirstOrDefault(x => x.IsBonusLevelType(Info.Type));
                if(aActivity == null)
                {
                    if(Info.Type == LevelGroupType.Activity)
                    {
                        return GameApp.Instance.ActivityData.Activities.Values.FirstOrDefault(x => x.IsBonusLevelGroup(m_Info.m_ID));
                    }
                    else
                    {
                        return GameApp.Instance.ActivityData.Activities.Values.FirstOrDefault(x => x.IsBonusLevelGroup(m_Info.m_ID) && x.IsAvailable);
                    }
                }
                return aActivity;
            }
        }

        public Activity OpenActivity
        {
            get
            {
                Activity aActivity = null;
                // TryGetValue leaves aActivity null when the ID is absent, so this returns null,
                // for example while OpenActivityID still holds its default 0 and no activity has
                // that key.
                GameApp.Instance.ActivityData.Activities.TryGetValue(m_OpenActivityID, out aActivity);
                return aActivity;
            }
        }
    } // class LevelGroup
} // namespace Game
