/*
 * Holds activity state that callers fill through the setters: activities keyed by ID, two bulletin
 * lists, store and prepaid events, online gifts and a daily expiry stamp. The bonus properties
 * turn the first available activity of a type into a multiplier. The store and prepaid lookups
 * return the first event whose time window contains ServerTime.Now. The constructor creates the
 * activity map and the bulletin, store event and online gift lists, so queries on those work
 * before any data arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public sealed class ActivityData
    {
        List<OnlineGift> m_OnlineGifts;
        string m_OnlieGiftPeriod = string.Empty;
        public List<OnlineGift> OnlineGifts
        {
            get { return m_OnlineGifts; }
            set { m_OnlineGifts = value; }
        }
        public string OnlieGiftPeriod
        {
            get { return m_OnlieGiftPeriod; }
            set 
            {
                // A value without '~' is stored as it is and leaves OnlieGiftStart and
                // OnlieGiftEnd unchanged.
                List<string> dateList = value.Split('~').ToList();
                m_OnlieGiftPeriod = value;
                // The first two parts must match yyyy-MM-dd exactly, so spaces around '~' make
                // ParseExact throw, leaving the raw text already stored. On success the text
                // becomes month/day pairs with no year or leading zeros; months 3 and 4 with days
                // 1 and 7 give "3/1 ~ 4/7".
                if (dateList.Count > 1)
                {
                    string formatString = "yyyy-MM-dd";
                    OnlieGiftStart = DateTime.ParseExact(dateList[0], formatString, null);
                    OnlieGiftEnd = DateTime.ParseExact(dateList[1], formatString, null);
                    m_OnlieGiftPeriod = string.Format("{0}/{1} ~ {2}/{3}", OnlieGiftStart.Month, OnlieGiftStart.Day, OnlieGiftEnd.Month, OnlieGiftEnd.Day);
                }
            }
        }
        public DateTime OnlieGiftStart { get; set; }
        public DateTime OnlieGiftEnd { get; set; }
        public int OnlineGiftMaxDays { get; set; }

        List<StoreEvent> m_StoreEvents;
        public List<StoreEvent> StoreEvents
        {
            get { return m_StoreEvents; }
            set { m_StoreEvents = value; }
        }

        /// <summary>
        /// Starts true, so a new instance reports its bulletins as dirty until a caller clears the
        /// flag.
        /// </summary>
        bool m_BulletinsDirty = true;
        public bool BulletinsDirty
        {
            get { return m_BulletinsDirty; }
            set { m_BulletinsDirty = value; }
        }
        List<Bulletin> m_Bulletins;
        public List<Bulletin> Bulletins
        {
            get { return m_Bulletins; }
            set { m_Bulletins = value; }
        }

        public List<Bulletin> GetKindOfBulletins(Bulletin.Kind kind, bool avaliable = true)
        {
            // With avaliable true, only bulletins whose IsAvaliable is true are kept. Either way
            // the result is a new list sorted by ascending m_id, empty when nothing matches.
            if (avaliable)
                return m_Bulletins.Where(x => x.m_Kind == kind && x.IsAvaliable).OrderBy(x => x.m_id).ToList();
            else
                return m_Bulletins.Where(x => x.m_Kind == kind).OrderBy(x => x.m_id).ToList();
        }

        List<Bulletin> m_GameBulletins = new List<Bulletin>();
        /// <summary>
        /// Same default as BulletinsDirty, for the separate game bulletin list, which is created
        /// empty at its declaration.
        /// </summary>
        bool m_m_GameBulletinsDirty = true;
        public bool m_GameBulletinsDirty
        {
            get { return m_m_GameBulletinsDirty; }
            set { m_m_GameBulletinsDirty = value; }
        }
        public List<Bulletin> GameBulletins
        {
            get { return m_GameBulletins; }
            set { m_GameBulletins = value; }
        }

        public List<Bulletin> GetKindOfGameBulletins(Bulletin.Kind kind, bool avaliable = true)
        {
            // Same filtering and m_id ordering as GetKindOfBulletins, applied to the game bulletin
            // list.
            if (avaliable)
                return m_GameBulletins.Where(x => x.m_Kind == kind && x.IsAvaliable).OrderBy(x => x.m_id).ToList();
            else
                return m_GameBulletins.Where(x => x.m_Kind == kind).OrderBy(x => x.m_id).ToList();
        }

        int m_WaitServerId;
        public int WaitServerId
        {
            get { return m_WaitServerId; }
            set { m_WaitServerId = value; }
        }

        List<PrepaidEvent> m_PrepaidEvents;
        public List<PrepaidEvent> PrepaidEvents
        {
            get { return m_PrepaidEvents; }
            set { m_PrepaidEvents = value; }
        }

        DateTimeOffset m_ExpiredTime;
        public ActivityData()
        {
            // MinValue makes Expired true until UpdateExpiredTime is first called.
            m_ExpiredTime = DateTimeOffset.MinValue;
            m_Activities = new Dictionary<int, Activity>();
            QuestIDToActivityID = new Dictionary<int, HashSet<int>>();
            // The lists start empty so queries can run before data arrives. m_PrepaidEvents is not
            // created here, so PrepaidEvents must be assigned before GetAvailablePrepaidEvent
            // runs.
            m_Bulletins = new List<Bulletin>(0);
            m_StoreEvents = new List<StoreEvent>(0);
            m_OnlineGifts = new List<OnlineGift>(0);
        }
        private Dictionary<int, Activity> m_Activities;
        public Dictionary<int, Activity> Activities
        {
            get { return m_Activities; }
            set { m_Activities = value; }
        }
        public Dictionary<int, HashSet<int>> m_QuestIDToActivityID;
        public Dictionary<int, HashSet<int>> QuestIDToActivityID
        {
            get { return m_QuestIDToActivityID; }
            set { m_QuestIDToActivityID = value; }
        }

        public List<Activity> GetTypeOfActivities(ActivityType type)
        {
            // Does not filter on IsAvailable, so activities whose IsAvailable is false are
            // returned too.
            return Activities.Values.Where(x => x.Type == type).ToList();
        }

        private string m_FBFeedContent = string.Empty;
        public string FBFeedContent
        {
            get { return m_FBFeedContent; }
            set { m_FBFeedContent = value; }
        }
        public float CardPriceBonus
        {
            get
            {
                // BonusFactor is read as a percentage and divided as a float: 150 gives 1.5 and 80
                // gives 0.8. With no available activity of the type the result is 1.0.
                Activity activity = Activities.Values.FirstOrDefault(x => x.Type == ActivityType.CardSalePrice && x.IsAvailable);
                return activity != null ? (float)activity.Info.BonusFactor / 100 : 1.0f;
            }
        }
        public float FeedFeeBonus
        {
            get
            {
                Activity activity = GetFirstTypeOfActivity(ActivityType.CardFeedFee);
                return activity != null ? (float)activity.Info.BonusFactor / 100 : 1.0f;
            }
        }
        public float RankupFeeBonus
        {
            get
            {
                Activity activity = GetFirstTypeOfActivity(ActivityType.CardRankupFee);
                return activity != null ? (float)activity.Info.BonusFactor / 100 : 1.0f;
            }
        }
        public float CardExpBonus
        {
            get
            {
                Activity activity = GetFirstTypeOfActivity(ActivityType.CardExp);
                return activity != null ? (float)activity.Info.BonusFactor / 100 : 1.0f;
            }
        }

        //卡片升级技能的加成
        public float SkillupBonus
        {
            get
            {
                Activity activity = GetFirstTypeOfActivity(ActivityType.CardSkill);
                return activity != null ? (float)activity.Info.BonusFactor / 100 : 1.0f;
            }
        }

        public Activity GetFirstTypeOfActivity(ActivityType type)
        {
            // Returns the first match in dictionary enumeration order, which is not ordered by
            // key. When several available activities share a type, which one is chosen is not
            // specified.
            return Activities.Values.FirstOrDefault(x => x.Type == type && x.IsAvailable);
        }
        public Activity GetFirstTypeOfActivity(List<ActivityType> types)
        {
            // Works like the single-type overload but accepts any type in the list; an empty list
            // yields null.
            return Activities.Values.FirstOrDefault(x => types.Contains(x.Type) && x.IsAvailable);
        }

		public List<LevelGroup> GetAvaliableLevelGroups()
		{
			List<LevelGroup> groups = new List<LevelGroup> ();
			List<Activity> acts = this.GetTypeOfActivities (ActivityType.LevelGroup);
			if (acts != null) {
				foreach (Activity act in acts) {
					// The first activity parameter is used as the level group ID, so m_Parameters
					// needs at least one element; IDs with no table entry are skipped.
					int levelID = act.Info.m_Parameters [0];
					LevelGroupInfo info = CommonData.Instance.LevelGroupTable.GetInfo (levelID);
					if (info != null) {
						LevelGroup group = new LevelGroup ();
						group.Info = info;
						// Unavailable activities still produce a group, marked Disabled, and each
						// child level copies the group's status.
						group.Status = act.IsAvailable ? LevelStatus.Enabled : LevelStatus.Disabled;
						foreach (LevelInfo child in info.m_Levels) {
							Level level = new Level ();
							level.Info = child;
							level.Status = group.Status;
							group.LevelList.Add (level);
						}
						groups.Add (group);
					}
				}
			}
			return groups;
		}
		        
        public bool Expired
        {
            // True once server time reaches the stored stamp, and true before the first
            // UpdateExpiredTime.
            get { return m_ExpiredTime <= ServerTime.Now; }
        }
        public void UpdateExpiredTime()
        {
            // Sets the expiry to the start of the day after the current server date, so the time
            // of day of the call does not matter.
            m_ExpiredTime = ServerTime.Now.Date + TimeSpan.FromDays(1);
        }

        public StoreEvent GetAvailableStoreEvent()
        {
            DateTimeOffset now = ServerTime.Now;
            StoreEvent item = null;
            foreach (StoreEvent se in m_StoreEvents)
            {
                // The window is half-open, from startTime inclusive to endTime exclusive. The
                // first live event in list order wins, and null is returned if none is live.
                if (now >= se.startTime && now < se.endTime)
                {
                    item = se;
                    break;
                }
            }
            return item;
        }

        public StoreEvent GetAvailableStoreEvent_singleProduct(String productID)
        {
            DateTimeOffset now = ServerTime.Now;
            StoreEvent item = null;
            foreach (StoreEvent se in m_StoreEvents)
            {
                // One-time gold coin bonus events that the player already has a record for are
                // skipped, so a later live event in the list can be returned instead.
                if (se.kind == StoreEvent.Kind.OnceGoldCoinBonus)
                {
                    if (PlayerData.Instance.HasStoreEventRecord(se.id))
                        continue;
                    if (se.kind == StoreEvent.Kind.OnceGoldCoinBonusPerProduct)
                    {
                        if (PlayerData.Instance.HasStoreEventRecord(se.id, productID))
                            continue;
                    }
                }
                if (now >= se.startTime && now < se.endTime)
                {
                    item = se;
                    break;
                }
            }
            return item;
        }

        public PrepaidEvent GetAvailablePrepaidEvent()
        {
            DateTimeOffset now = ServerTime.Now;
            PrepaidEvent item = null;
            // Same half-open window and first-match rule as the store events.
            foreach (PrepaidEvent pe in m_PrepaidEvents)
            {
                if (now >= pe.startTime && now < pe.endTime)
                {
                    item = pe;
                    break;
                }
            }
            return item;
        }
    }
}
