/*
 * Loads quest definitions from a table into entries keyed by quest id, and works out each quest's
 * progress, validity and status from the player's data on every read. Quest's constructor hooks
 * row and completion callbacks: each row becomes a QuestEntry, and on completion front-quest links
 * are checked for existence and for cycles. QuestTip tables hold per-language names and
 * descriptions in a static list shared with QuestEntry. The Quest constructor clears that list, so
 * the quest table must be built before the tip tables, which also assert each of their ids against
 * the loaded quest table. The query methods filter and sort snapshots of the entries for UI pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using MiniJSON;
using Game;

public class Quest : GUtTable {
    /// <summary>
    /// Numeric values start at 1 and step by one; they are cast from the target column and
    /// multiplied into TargetId, so inserting or reordering members changes which progress counter
    /// a quest reads.
    /// </summary>
    public enum Target {
        CompleteLevel = 1,
        VipLevel,
        PlayerLevel,
        MasterFeedCount,
        MasterRankupCount,
        MasterSurpassCount,
        EquipmentFeedCount,
        EquipmentRankupCount,
        EquipmentSurpassCount,
        MasterCount,
        EquipmentCount,
        MasterWithQualityCount,
        MasterWithStarsCount,
        EquipmentWithQualityCount,
        EquipmentWithStarsCount,
        PvpCount,
        WipeoutCount,
        FreedomShopPurchaseCount,
        CompleteLevelTypeCount,
        FriendshipGachaCount,
        GoldGachaCount,
        EliteGachaCount,
        SpendGold,
        Silver,
        Power,
        Combo,
        Kill,
        SilverPurchaseCount,
        LoginDays,
        SkillUpCount,
        OnlineTimes,
        LevelGroupStar,
        LevelStart,
        RealtimeBattlePoint,
        StaminaBuyCount,
        BuyGolds,
        SpendSilvers,
        ResetLevelCount,
        OwnGolds,
        UseStaminas,
        PvpLevel,
        PvpRank,
        BuyGoldsCount,
        GroupIDCount,
        BuyGoldsFulfil,
        SendGiftCount,
        BuyIAP,
        EquipmentEnchantCount,
        SilverCoinGachaCount,
        SharePIC,
        TotemEnhanceCount,
        GuildDonateCount,
        KingBefallStartCount,
        LuckyRouletteCount,
        EscortCount,
        EscortChallengeCount,
        CallFBFriend
    }

    /// <summary>
    /// Cast from each of the three reward-type columns; 0 means that reward slot is empty.
    /// </summary>
    public enum Reward {
        None = 0,
        Silver = 1,
        Gold,
        Exp,
        Ticket,
        Card,
        Pvp,
        Guild,
        Escort,
        VipExp
    }

    /// <summary>
    /// Cast from column 1; progress and the share check in status select player counters by these
    /// members.
    /// </summary>
    public enum Type {
        DailyQuest = 1,
        Achievement,
        ActivityDailyQuest,
        ActivityAchievement,
        GrowthFund,
        IAPGiftBag,
        SpecialTimeBoss,
        RangeQuest       
    }

    /// <summary>
    /// Order matters: queries filter with status &gt; excludeStatus and sort descending on the raw
    /// value, so NeedShare (4) sorts ahead of Complete (3), Progress (2) and Rewarded (1).
    /// </summary>
    public enum Status {
        None,
        Rewarded,
        Progress,
        Complete,
        NeedShare
    }

    /// <summary>
    /// Zero-based values cast from the uiPage column and matched by the page-based queries.
    /// </summary>
    public enum UIPage {
        Activity,
        DailyQuest,
        Achievement,
        LevelReward,
        StartReward,
        OnlineReward,
        HiddenAchievement,
        VIPPresent,
        NewServerGift,
        GrowthFund,
        IAPGiftBag,
        SpecialTimeBoss,
        ShareToFBReward
    }

    /// <summary>
    /// One instance per language table; its OnComplete appends it to the shared static tips list,
    /// so a language's index in tips is the order in which its table finished loading.
    /// </summary>
    public class QuestTip : GUtTable {
        public class Tip {
            public string name { get; private set; }
            public string description { get; private set; }
            public Tip(string name, string description) {
                this.name = name;
                this.description = description;
            }
        }

        private Dictionary<int, Tip> dict = new Dictionary<int, Tip>();
        public QuestTip(string fileName):base(fileName) {
            OnEntryUpdate = delegate(string[] row) {
                // Column 0 is the quest id, 1 the name and 2 the description; int.Parse throws on
                // a non-numeric id, and a repeated id overwrites the earlier tip.
                int id = int.Parse(row[0]);
                Assert.Test(CommonData.Instance.QuestTable[id] != null, string.Format("Missing questId {0}", id));
                dict[int.Parse(row[0])] = new Tip(row[1], row[2]);
                return true;
            };
            OnComplete = delegate(bool ok) {
                tips.Add(this);
            };
        }

        /// <summary>
        /// A missing id does not fail: it yields a Tip whose name and description are both the id
        /// as text, e.g. id 501 shows "501".
        /// </summary>
        public Tip this[int id] { get { return dict.ContainsKey(id) ? dict[id] : new Tip(id.ToString(), id.ToString()); } }

        /// <summary>
        /// Merges entries: existing ids are replaced, new ones added, and ids absent from inDict
        /// are kept.
        /// </summary>
        public void UpdateQuestTip(Dictionary<int, Tip> inDict) {
            foreach (var kv in inDict) {
                if (dict.ContainsKey(kv.Key)) {
                    dict.Remove(kv.Key);
                }
                dict.Add(kv.Key, kv.Value);
            }
        }
    }

    /// <summary>
    /// One quest row; fixed fields come from SerializeFromServer, while progress, valid and status
    /// are computed on each read from PlayerData and activity data, so two reads can differ.
    /// </summary>
    public class QuestEntry {
        private Quest table = null;
        public QuestEntry(Quest table, string[] val) {
            Assert.Test(val.Length >= 22, "Quest table error");
            this.table = table;
            SerializeFromServer(val);
        }

        /// <summary>
        /// Skips the row-length assert, so a short row fails only when SerializeFromServer runs
        /// past its end.
        /// </summary>
        public QuestEntry(string[] val) {
            SerializeFromServer(val);
        }

        public int id { get; private set; }
        public Type type { get; private set; }
        public string icon { get; private set; }
        public string gotoPage { get; private set; }
        public Reward rewardType1 { get; private set; }
        public int rewardCardId1 { get; private set; }
        public int rewardAmount1 { get; private set; }
        public Reward rewardType2 { get; private set; }
        public int rewardCardId2 { get; private set; }
        public int rewardAmount2 { get; private set; }
        public Reward rewardType3 { get; private set; }
        public int rewardCardId3 { get; private set; }
        public int rewardAmount3 { get; private set; }
        public bool autoTaking { get; private set; }
        public int frontQuestId { get; private set; }
        public int levelId { get; private set; }
        public int vipLevel { get; private set; }
        public int maxLevel { get; private set; }
        public int minLevel { get; private set; }

        public Target targetType { get; private set; }
        public int targetParam1 { get; private set; }
        public int targetParam2 { get; private set; }
        public UIPage uiPage { get; private set; }

        public string pic { get; private set; }
        public int questGroupId { get; private set; }
        
        public bool needShare { get; private set; }

        /// <summary>
        /// Looks up the tip table by the current language's numeric value; in debug mode the id is
        /// prefixed, e.g. id 12 named "Win" becomes "(12)Win".
        /// </summary>
        public string name { get { return string.Format(Game.GameApp.debugInfo ? "({0}){1}" : "{1}", id, tips[(int)CommonData.lang][id].name); } }
        public string description { get { return tips[(int)CommonData.lang][id].description; } }

        /// <summary>
        /// True once the quest is valid and its counter has reached targetParam2; e.g. with
        /// targetParam2 5, progress 5 is complete and progress 4 is not.
        /// </summary>
        public bool complete { get { return valid && progress >= targetParam2; } }
        /// <summary>
        /// Key into the player's counter maps, built by Quest.TargetId from the target type and
        /// first parameter.
        /// </summary>
        private int targetId { get { return Quest.TargetId(targetType, targetParam1); } }
        /// <summary>
        /// Picks the counter map by quest type: GrowthFund and IAPGiftBag share activityQuestTarget
        /// with ActivityAchievement, and any other type, such as SpecialTimeBoss or RangeQuest,
        /// reports 0.
        /// </summary>
        public int progress {
            get {
                switch (type) {
                    case Type.DailyQuest:
                        return player.dailyQuestTarget[targetId];
                    case Type.Achievement:
                        return player.questTarget[targetId];
                    case Type.ActivityDailyQuest:
                        return player.activityDailyQuestTarget[targetId];
                    case Type.ActivityAchievement:
                        return player.activityQuestTarget[targetId];
                    case Type.GrowthFund:
                        return player.activityQuestTarget[targetId];
					case Type.IAPGiftBag:
						return player.activityQuestTarget[targetId];
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Every gate must pass: front quest rewarded, level cleared, VIP level reached, player
        /// level at most maxLevel (0 meaning no cap) and at least minLevel, and, for quests mapped
        /// to activities, no mapped activity present but unavailable.
        /// </summary>
        public bool valid {
            get {
                if (frontQuestId != 0 && !player.IsQuestRewarded(frontQuestId)) {
                    return false;
                }
                if (levelId != 0 && !player.IsLevelClear(levelId)) {
                    return false;
                }
                if (player.vipLevel < vipLevel) {
                    return false;
                }
                if (maxLevel != 0 && player.Level > maxLevel) {
                    return false;
                }

                bool checkActivity = true;
                if (inActivity) {
                    // A quest may belong to several activities; ids not found in Activities are
                    // skipped, and the first present one that is not available makes the quest
                    // invalid.
                    HashSet<int> theActivityIDList = GameApp.Instance.ActivityData.QuestIDToActivityID[id];
                    foreach (int actID in theActivityIDList) {
                        if(GameApp.Instance.ActivityData.Activities.ContainsKey(actID))
                        {
                        
                            var activity = GameApp.Instance.ActivityData.Activities[actID];

                            if (!activity.IsAvailable)
                            {
                                checkActivity = false;
                                break;
                            }
                        }
    
                    }
                }
                if (!checkActivity)
                {
                    return false;
                }

                // Checked last; a minLevel of 0 passes any non-negative player level.
                return player.Level >= minLevel;
            }
        }

        public bool inActivity { get { return GameApp.Instance.ActivityData.QuestIDToActivityID.ContainsKey(id); } }

        /// <summary>
        /// Precedence: Rewarded first, then completion with the share step, then Progress for
        /// auto-taken valid quests, else None.
        /// </summary>
        public Status status {
            get {
                if (player.IsQuestRewarded(id)) {
                    return Status.Rewarded;
                }
                if (complete) {
                    // Share state is read per type from a player attribute where 1 means shared;
                    // types outside the four listed leave shared at 0 and so stay at NeedShare.
                    if (needShare) {
                        int shared = 0;
                        if (type == Type.DailyQuest)
                        {
                            shared = PlayerData.Instance.GetAttrValue(PlayerData.PlayerAttr.Kind.dailyQuest, id);
                        }
                        else if (type == Type.Achievement)
                        {
                            shared = PlayerData.Instance.GetAttrValue(PlayerData.PlayerAttr.Kind.achievement, id);
                        }
                        else if (type == Type.ActivityDailyQuest)
                        {
                            shared = PlayerData.Instance.GetAttrValue(PlayerData.PlayerAttr.Kind.activityDailyQuest, id);
                        }
                        else if (type == Type.ActivityAchievement)
                        {
                            shared = PlayerData.Instance.GetAttrValue(PlayerData.PlayerAttr.Kind.activityAchievement, id);
                        }
                        if (shared == 1)
                        {
                            return Status.Complete;
                        }
                        else
                        {
                            return Status.NeedShare;
                        }
                    }
                    return Status.Complete;
                }
                if (autoTaking && valid) {
                    return Status.Progress;
                }
                return Status.None;
            }
        }

        /// <summary>
        /// Ranks for display sorting, putting Complete (4) above NeedShare (3), unlike the raw enum
        /// order where NeedShare is larger.
        /// </summary>
        public int showStatus {
            get  {
				Status s = status;
				if (s == Status.Complete) return 4;
				if (s == Status.NeedShare) return 3;
				if (s == Status.Progress) return 2;
				if (s == Status.Rewarded) return 1;
                return 0;
            }
        }

		/// <summary>
		/// Same precedence as status minus the share step, but it never returns None: quests that
		/// are incomplete and not both auto-taken and valid still count as Progress, and completed
		/// quests awaiting a share show as Complete.
		/// </summary>
		public Status statusNoNone {
			get  {
				if (player.IsQuestRewarded(id)) {
					return Quest.Status.Rewarded;
				}
				if (complete) {
					return Quest.Status.Complete;
				}
				if (autoTaking && valid) {
					return Quest.Status.Progress;
				}
				return Quest.Status.Progress;
			}
		}

        /// <summary>
        /// Reads 26 cells in fixed order from index 0; int.Parse throws on a non-numeric cell and a
        /// shorter row throws on the first missing index.
        /// </summary>
        public void SerializeFromServer(string[] val) {
            int i = -1;

            id = int.Parse(val[++i]);
            type = (Type)int.Parse(val[++i]);
            icon = val[++i];
            // Column 3 is an index into pageNames; 0 gives the empty name and an index past the
            // last entry throws.
            gotoPage = pageNames[int.Parse(val[++i])];
            rewardType1 = (Quest.Reward)int.Parse(val[++i]);
            rewardCardId1 = int.Parse(val[++i]);
            rewardAmount1 = int.Parse(val[++i]);
            rewardType2 = (Quest.Reward)int.Parse(val[++i]);
            rewardCardId2 = int.Parse(val[++i]);
            rewardAmount2 = int.Parse(val[++i]);
            rewardType3 = (Quest.Reward)int.Parse(val[++i]);
            rewardCardId3 = int.Parse(val[++i]);
            rewardAmount3 = int.Parse(val[++i]);
            // Inverted flag: a 0 in this column makes the quest auto-taken, any other value does
            // not.
            autoTaking = int.Parse(val[++i]) == 0;
            frontQuestId = int.Parse(val[++i]);
            levelId = int.Parse(val[++i]);
            vipLevel = int.Parse(val[++i]);
            maxLevel = int.Parse(val[++i]);
            minLevel = int.Parse(val[++i]);
            targetType = (Target)int.Parse(val[++i]);
            targetParam1 = int.Parse(val[++i]);
            targetParam2 = int.Parse(val[++i]);
            uiPage = (UIPage)int.Parse(val[++i]);
            pic = val[++i];
            questGroupId = int.Parse(val[++i]);
            // Any non-zero value requires the share step before status reports Complete.
            needShare = (0 != int.Parse(val[++i]));
        }

        /// <summary>
        /// Includes computed name, description, status and progress, so it reads live player and
        /// tip data and needs them loaded; progress renders as "current/target", e.g. "3/10".
        /// </summary>
        public override string ToString() {
            return Json.Serialize(
            new Dictionary<string, object>() {
                {"id", id},
                {"type", type},
                {"icon", icon},
                {"gotoPage", gotoPage},
                {"rewardType1", rewardType1},
                {"rewardCardId1", rewardCardId1},
                {"rewardAmount1", rewardAmount1},
                {"rewardType2", rewardType2},
                {"rewardCardId2", rewardCardId2},
                {"rewardAmount2", rewardAmount2},
                {"rewardType3", rewardType3},
                {"rewardCardId3", rewardCardId3},
                {"rewardAmount3", rewardAmount3},
                {"autoTaking", autoTaking},
                {"frontQuestId", frontQuestId},
                {"levelId", levelId},
                {"vipLevel", vipLevel},
                {"maxLevel", maxLevel},
                {"minLevel", minLevel},
                {"targetType", targetType},
                {"targetParam1", targetParam1},
                {"targetParam2", targetParam2},
                {"uiPage", uiPage},
                {"pic", pic},
                {"name", name},
                {"description", description},
                {"status", status},
                {"progress", string.Format("{0}/{1}", progress, targetParam2)},
                {"needShare", needShare}
            }
            );
        }
    }

    /// <summary>
    /// Clears the shared tips list, so tip tables must load after this; duplicate ids in the file
    /// overwrite earlier rows in dict.
    /// </summary>
    public Quest(string fileName) : base(fileName) {
        tips.Clear();

        OnEntryUpdate = delegate(string[] values) {
            QuestEntry entry = new QuestEntry(this, values);
            dict[entry.id] = entry;
            return true;
        };

        OnComplete = delegate(bool ok) {
            // First pass asserts every non-zero front quest id exists, so the chain walk below can
            // look each link up.
            foreach (QuestEntry e in list) {
                Assert.Test(e.frontQuestId == 0 || this[e.frontQuestId] != null, string.Format("Missing frontQuestId {0}", e.frontQuestId));
            }

            // 依赖关系不可循环
            foreach (QuestEntry e in list) {
                // Walks each entry's chain of front quests and asserts no link leads back to the
                // starting quest, e.g. starting at 3 with 3→2→3 fails.
                for (QuestEntry p = e; p.frontQuestId != 0; p = this[p.frontQuestId]) {
                    Assert.Test(p.frontQuestId != e.id, string.Format("Quest {0} has an invalid front quest {1}", p.id, e.id));
                }
            }
        };
    }

    /// <summary>
    /// Type set used by the activity-quest and new-server-gift queries.
    /// </summary>
    private Type[] AllActivityQuest = new Type[] { Type.ActivityAchievement, Type.ActivityDailyQuest } ;

    /// <summary>
    /// Read from the singleton on each access.
    /// </summary>
    private static Game.PlayerData player { get { return Game.PlayerData.Instance; } }

    /// <summary>
    /// excludeRewarded true keeps Progress, Complete and NeedShare (status above Rewarded); false
    /// also keeps Rewarded and drops only None. Results sort by raw status, NeedShare first.
    /// </summary>
    public List<QuestEntry> GetAvaliableQeusts(Type type, bool excludeRewarded = true) {
        Status excludeStatus = excludeRewarded ? Status.Rewarded : Status.None;
        return list.Where(x => x.type == type && x.status > excludeStatus).OrderByDescending(x=>x.status).ToList();
    }


    public List<QuestEntry> GetAvaliableQeusts(Type[] type, UIPage page, bool excludeRewarded = true)
    {
        Status excludeStatus = excludeRewarded ? Status.Rewarded : Status.None;

        // Returns every quest of the given types on the page, rewarded ones included. LINQ sorting
        // is stable, so sorting by id and then by statusNoNone descending leaves quests with equal
        // status in ascending id order.
        return list.Where(x => compareInType(x.type, type) && x.uiPage == page).OrderBy(x=>x.id).OrderByDescending(x => x.statusNoNone).ToList();
    }

    public List<QuestEntry> GetAvaliableQeusts(Type[] type, bool excludeRewarded = true)
    {
        Status excludeStatus = excludeRewarded ? Status.Rewarded : Status.None;

        // Same stable two-step ordering as the page overload, over all pages.
        return list.Where(x => compareInType(x.type, type)).OrderBy(x => x.id).OrderByDescending(x => x.statusNoNone).ToList();
    }


    /// <summary>
    /// Linear membership test; an empty checkList matches nothing.
    /// </summary>
    static bool compareInType(Type T, Type[] checkList)
    {
        bool Result = false;
        foreach (Type tp in checkList)
        {
            if (tp == T)
            {
                Result = true;
                break;
            }
        }
        return Result;
    }

    /// <summary>
    /// Filters like the type-based overload but sorts by showStatus, so Complete quests come before
    /// NeedShare ones.
    /// </summary>
    public List<QuestEntry> GetAvaliableQeusts(UIPage uiPage, bool excludeRewarded = true) {
        Status excludeStatus = excludeRewarded ? Status.Rewarded : Status.None;
        return list.Where(x => x.uiPage == uiPage && x.status > excludeStatus).OrderByDescending(x => x.showStatus).ToList();
    }

    /// <summary>
    /// No status filter: every quest on the page, ordered by raw status descending.
    /// </summary>
    public List<QuestEntry> GetAllQeusts(UIPage uiPage) {
        return list.Where(x => x.uiPage == uiPage).OrderByDescending(x => x.status).ToList();
    }

    /// <summary>
    /// Unrewarded quests first, then rewarded ones, each group kept in list order; status is
    /// computed twice per entry.
    /// </summary>
    public List<QuestEntry> GetQeusts(UIPage uiPage) {

		List<QuestEntry> XX=list.Where (x => x.uiPage == uiPage && x.status != Status.Rewarded).ToList ();
		XX.AddRange (list.Where (x => x.uiPage == uiPage&&x.status == Status.Rewarded).ToList());
		return XX;
    }

    public override string ToString() {
        return CJsonHelper.FormatJson(CommandLine.Flatten(dict), "    ");
    }

    /// <summary>
    /// Replaces or adds by id and keeps quests absent from inDict; added entries skip the
    /// front-quest checks done at load.
    /// </summary>
    public void UpdateQuest(Dictionary<int, QuestEntry> inDict) {
        foreach (var kv in inDict) {
            if (dict.ContainsKey(kv.Key)) {
                dict.Remove(kv.Key);
            }
            dict.Add(kv.Key, kv.Value);
        }
    }

    /// <summary>
    /// When lang's numeric value is 3 or less, every loaded tip table gets the same entries;
    /// otherwise only the table at that index, which must exist in tips.
    /// </summary>
    public void UpdateQuestTip(Dictionary<int, QuestTip.Tip> inDict, CommonData.Lang lang = CommonData.Lang.Count) {
        if ((int)lang <= 3) {
            foreach (QuestTip tip in tips) {
                tip.UpdateQuestTip(inDict);
            }
        } else {
            tips[(int)lang].UpdateQuestTip(inDict);
        }
    }

    private Dictionary<int, QuestEntry> dict = new Dictionary<int, QuestEntry>();
    /// <summary>
    /// Copies the values into a fresh list on every access, in the dictionary's enumeration order,
    /// so callers get a snapshot rather than a live view.
    /// </summary>
    public ReadOnlyCollection<QuestEntry> list { get { return dict.Values.ToList().AsReadOnly(); } }
    /// <summary>
    /// Each of these getters reruns a query and recomputes statuses on every read.
    /// </summary>
    public List<QuestEntry> availableQuests { get { return GetAvaliableQeusts(UIPage.DailyQuest, false); } }
    public List<QuestEntry> availableAchievements { get { return GetAvaliableQeusts(UIPage.Achievement, true); } }
    public List<QuestEntry> availableLevelRewards { get { return GetAvaliableQeusts(UIPage.LevelReward, false); } }
    public List<QuestEntry> availableStartRewards { get { return GetAvaliableQeusts(UIPage.StartReward, false); } }
    public List<QuestEntry> availableShareToFBRewards { get { return GetAvaliableQeusts(UIPage.ShareToFBReward, false); } }
    public List<QuestEntry> availableActivityQuest { get { return GetAvaliableQeusts(AllActivityQuest, false); } }
    public List<QuestEntry> VIPPresent { get { return GetAllQeusts(UIPage.VIPPresent); } }
    public List<QuestEntry> allOnlineRewards { get { return GetQeusts(UIPage.OnlineReward); } }
    public List<QuestEntry> allNewServerGiftQuest { get { return GetAvaliableQeusts(AllActivityQuest,UIPage.NewServerGift, false); } }
    public List<QuestEntry> allGrowthFundQuest { get { return GetAllQeusts(UIPage.GrowthFund); } }
  
	public List<QuestEntry> allIAPGiftBagQuest { get { return GetAllQeusts(UIPage.IAPGiftBag); } }
		
    /// <summary>
    /// Returns null rather than throwing for an unknown id.
    /// </summary>
    public QuestEntry this[int id] { get { return dict.ContainsKey(id) ? dict[id] : null; } }

    /// <summary>
    /// Packs type and parameter into one key, e.g. PlayerLevel (3) with parameter 0 gives 3000000
    /// and CompleteLevel (1) with 1001 gives 1001001; a parameter of 1000000 or more would land in
    /// the next type's range.
    /// </summary>
    public static int TargetId(Target targetType, int targetParam1 = 0) { return (int)targetType * 1000000 + targetParam1; }
	/// <summary>
	/// Indexed by the gotoPage column; index 0 is empty and several indices can map to the same
	/// page name.
	/// </summary>
	public static readonly ReadOnlyCollection<string> pageNames = Array.AsReadOnly(new string[] {
		"",
		"BattleRoundPage",
		"BattleRoundPage",
		"ActivityPage",
		"PvpRankBattlePage",
		"ContingentPage",
		"WeaponBackpackPage",
		"PeddlerPage",
		"GachaPage",
		"BountyChallengePage",
		"ExpeditionPage",
		"RealTimePage",
		"GuildPage",
		"FriendsPage",
		"NewGemPage",
		"EscortPage",
		"MasteriesPage",
		"ShieldPage"
	});

    /// <summary>
    /// Static, so shared by every Quest and QuestEntry; indexed by the numeric value of
    /// CommonData.lang.
    /// </summary>
    private static List<QuestTip> tips = new List<QuestTip>();

}
