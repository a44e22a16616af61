/*
 * Loads the VIP level table through GUtTable's row callbacks and answers lookups by level and by
 * accumulated gold. The constructor installs OnEntryUpdate, which turns each row of strings into
 * ints and appends a VipEntry. It also installs OnComplete, which sorts the collected entries by
 * level once loading ends. Both lookups depend on that sort: the indexer picks by list position,
 * and GetLevel scans for the last gold threshold reached. VipEntry maps a row of ints onto named
 * read-only properties in a fixed column order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class Vip : GUtTable
    {
        // for debug {
        public override string ToString()
        {
            return CJsonHelper.FormatJson(CommandLine.Flatten(list, false), "    ", int.MaxValue);
        }
        // } end

        private List<VipEntry> list = new List<VipEntry>();

        public Vip(string fileName)
            : base(fileName)
        {
            OnEntryUpdate = (strValue) =>
            {
                // Every cell of the row must be an integer; int.Parse throws on an empty or
                // non-numeric cell.
                VipEntry e = new VipEntry(strValue.Select(s => int.Parse(s)).ToArray());
                list.Add(e);
                return true;
            };
            OnComplete = (ok) =>
            {
                // OrderBy is stable, so rows with an equal level keep their file order.
                list = list.OrderBy(entry => entry.level).ToList();
            };
        }

        public VipEntry this[int level]
        {
            get
            {
                // Looks up by position, not by the level field. Index 3 returns the fourth entry
                // after sorting, which is level 3 only when levels run 0, 1, 2 … without gaps.
                // Out-of-range indexes, including negative ones, return null instead of throwing.
                return (level >= 0 && level < list.Count) ? list[level] : null;
            }
        }

        public IList data
        {
            get
            {
                // A read-only wrapper over the current list: callers can't add or remove entries.
                // A wrapper taken before OnComplete still points at the unsorted list that
                // OnComplete replaces.
                return list.AsReadOnly();
            }
        }

        #region ------------ helpers -------------
        public int GetLevel(int accumulatedGold)
        {
            // Takes the last entry whose threshold the gold reaches, which is the highest
            // qualifying level as long as thresholds rise with level. With thresholds 0, 100 and
            // 500, 250 gold matches levels 0 and 1, so 1 is returned. Gold below every threshold
            // returns 0.
            VipEntry entry = list.LastOrDefault(e => accumulatedGold >= e.accumulatedGold);
            return entry != null ? entry.level : 0;
        }
        #endregion
    }

    public class VipEntry
    {
        /// <summary>
        /// Reads the row left to right through a pre-incremented index, so the table's column order
        /// must match the order of these assignments exactly.
        /// </summary>
        public VipEntry(int[] val)
        {
            Assert.Test(val.Length >= 25, "VIP table error");
            var id = -1;
            this.level = val[++id];
            this.accumulatedGold = val[++id];
            this.nameId = val[++id];
            this.titleId = val[++id];
            this.contentId = val[++id];
            this.maxStaminaPurchase = val[++id];
            this.maxCoinPurchase = val[++id];
            this.pvpCooldown = val[++id];
            this.maxPvpRound = val[++id];
            this.maxLevelRound = val[++id];
            this.maxLevelReset = val[++id];
            this.maxActivityReset = val[++id];
            this.giftPack = val[++id];
            this.giftPackPrice = val[++id];
            this.ticket = val[++id];
            // Any positive value counts as true; 0 and negatives are false.
            this.wipeout = val[++id] > 0;
            // These properties start at zero, so += stores the column value unchanged.
            this.extraPvpRound += val[++id];
            this.cardCapacity += val[++id];
            this.goodExpChance += val[++id];
            this.excellentExpChance += val[++id];
            this.sillUpRatio += val[++id];
            this.maxActivityRound += val[++id];
            this.maxHardLevelReset += val[++id];
            this.maxHardLevelRound += val[++id];

            // Columns continue in the same sequence, so inserting a column in the table shifts
            // every property after it.
            this.friendFight += val[++id];
            this.SolongPVP += val[++id];
            this.maxBountyCoinPurchase += val[++id];
            this.maxBountyResetCount += val[++id];
            this.FriendGift += val[++id];
            this.EquipCritical += val[++id];
            this.dailyRewardSupplementCount += val[++id];
            this.GuildTimes += val[++id];
            this.BPVPTicket += val[++id];
            this.BPVPTicketBuy += val[++id];
            this.DPVPRecord += val[++id];
            this.Coin2 += val[++id];
            this.Coin3 += val[++id];
            this.Coin5 += val[++id];
            this.Coin10 += val[++id];
            this.ActPlaymore += val[++id];
            this.KingPlay += val[++id];
            this.KingPlaymore += val[++id];
            this.CarGod += val[++id];
            this.LegendPVEPlay += val[++id];

        }

        /// <summary>
        /// Used as the sort key, and it must match list position for the indexer to return the
        /// right entry.
        /// </summary>
        public int level
        {
            get;
            private set;
        }

        /// <summary>
        /// The gold threshold compared in GetLevel; gold at or above it qualifies for this level.
        /// </summary>
        public int accumulatedGold
        {
            get;
            private set;
        }

        public int nameId
        {
            get;
            private set;
        }

        public int titleId
        {
            get;
            private set;
        }

        public int contentId
        {
            get;
            private set;
        }

        public int maxStaminaPurchase
        {
            get;
            private set;
        }

        public int maxCoinPurchase
        {
            get;
            private set;
        }
        public int pvpCooldown
        {
            get;
            private set;
        }

        public int maxPvpRound
        {
            get;
            private set;
        }
        public int maxLevelRound
        {
            get;
            private set;
        }

        public int maxLevelReset
        {
            get;
            private set;
        }
        public int maxActivityReset
        {
            get;
            private set;
        }
        public int giftPack
        {
            get;
            private set;
        }

        public int giftPackPrice
        {
            get;
            private set;
        }
        public int ticket
        {
            get;
            private set;
        }

        public bool wipeout
        {
            get;
            private set;
        }

        public int extraPvpRound
        {
            get;
            private set;
        }

        public int cardCapacity
        {
            get;
            private set;
        }

        public int goodExpChance
        {
            get;
            private set;
        }

        public int excellentExpChance
        {
            get;
            private set;
        }

        public int sillUpRatio
        {
            get;
            private set;
        }

        public int maxActivityRound
        {
            get;
            private set;
        }
        public int maxHardLevelReset
        {
            get;
            private set;
        }
        public int maxHardLevelRound
        {
            get;
            private set;
        }
        public int friendFight
        {
            get;
            private set;
        }
        public int SolongPVP
        {
            get;
            private set;
        }
        public int maxBountyCoinPurchase
        {
            get;
            private set;
        }
        public int maxBountyResetCount
        {
            get;
            private set;
        }
        public int FriendGift
        {
            get;
            private set;
        }
        public int EquipCritical
        {
            get;
            private set;
        }
        public int dailyRewardSupplementCount
        {
            get;
            private set;
        }
        public int GuildTimes
        {
            get;
            private set;
        }
        public int BPVPTicket
        {
            get;
            private set;
        }
        public int BPVPTicketBuy
        {
            get;
            private set;
        }
        public int DPVPRecord
        {
            get;
            private set;
        }
        public int Coin2
        {
            get;
            private set;
        }
        public int Coin3
        {
            get;
            private set;
        }
        public int Coin5
        {
            get;
            private set;
        }
        public int Coin10
        {
            get;
            private set;
        }
        public int ActPlaymore
        {
            get;
            private set;
        }
        public int KingPlay
        {
            get;
            private set;
        }
        public int KingPlaymore
        {
            get;
            private set;
        }
        public int CarGod
        {
            get;
            private set;
        }
        public int LegendPVEPlay
        {
            get;
            private set;
        }

        #region ------------ for debug -------------
        /// <summary>
        /// Debug dump of every property as one JSON object, in constructor order.
        /// </summary>
        override public string ToString()
        {
            return MiniJSON.Json.Serialize(new Dictionary<string, object>()
            {
                {"level", level},
                {"accumulatedGold", accumulatedGold},
                {"nameId", nameId},
                {"titleId", titleId},
                {"contentId", contentId},
                {"maxStaminaPurchase", maxStaminaPurchase},
                {"maxCoinPurchase", maxCoinPurchase},
                {"pvpCooldown", pvpCooldown},
                {"maxPvpRound", maxPvpRound},
                {"maxLevelRound", maxLevelRound},
                {"maxLevelReset", maxLevelReset},
                {"maxActivityReset", maxActivityReset},
                {"giftPack", giftPack},
                {"giftPackPrice", giftPackPrice},
                {"ticket", ticket},
                {"wipeout", wipeout},
                {"extraPvpRound", extraPvpRound},
                {"cardCapacity", cardCapacity},
                {"goodExpChance", goodExpChance},
                {"excellentExpChance", excellentExpChance},
                {"sillUpRatio", sillUpRatio},
                {"maxActivityRound", maxActivityRound},
                {"maxHardLevelReset", maxHardLevelReset},
                {"maxHardLevelRound", maxHardLevelRound},
                {"friendFight",friendFight},
                {"SolongPVP",SolongPVP},
                {"maxBountyCoinPurchase",maxBountyCoinPurchase},
                {"maxBountyResetCount",maxBountyResetCount},
                {"FriendGift",FriendGift},
                {"EquipCritical",EquipCritical},
                {"dailyRewardSupplementCount",dailyRewardSupplementCount},
                {"GuildTimes",GuildTimes},
                {"BPVPTicket",BPVPTicket},
                {"BPVPTicketBuy",BPVPTicketBuy},
                {"DPVPRecord",DPVPRecord},
                {"Coin2",Coin2},
                {"Coin3",Coin3},
                {"Coin5",Coin5},
                {"Coin10",Coin10},
                {"ActPlaymore",ActPlaymore},
                {"KingPlay",KingPlay},
                {"KingPlaymore",KingPlaymore},
                {"CarGod",CarGod},
                {"LegendPVEPlay",LegendPVEPlay},
            });
        }
        #endregion
    }
}
