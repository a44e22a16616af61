/*
 * Loads invite rows into a dictionary keyed by id, parsing each row of at least 22 columns into an
 * InviteEntry. When loading completes, it asserts that every prerequisite id exists and that no
 * prerequisite chain leads back to its start. Names and descriptions come from InviteTip tables,
 * which append themselves to a static list on completion; InviteEntry reads that list at index
 * CommonData.lang. The Invite constructor clears the list, and each tip row asserts that its id is
 * in the invite table. The invite table must therefore be built first, and the tip tables must
 * complete in language-index order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MiniJSON;
using Game;

public class Invite : GUtTable
{
	/// <summary>
	/// Keyed by InviteEntry.id; a repeated id overwrites the earlier row.
	/// </summary>
	public Dictionary<int, InviteEntry> dict = new Dictionary<int, InviteEntry>();

	public enum Type
	{
		DailyInvite = 1,
		Achievement,
	}

	/// <summary>
	/// Static and shared by every Invite. A table's position here is the language index that name
	/// and description use with CommonData.lang.
	/// </summary>
	private static List<InviteTip> tips = new List<InviteTip>();

	public class InviteTip : GUtTable
	{
		private Dictionary<int, Tip> dict = new Dictionary<int, Tip>();

		public InviteTip(string fileName) : base(fileName)
		{
			OnEntryUpdate = delegate(string[] row)
			{
				// Column 0 is the invite id, 1 the name and 2 the description. The id must already
				// be in CommonData.Instance.InviteTable, so the invite table loads first.
				int id = int.Parse(row[0]);
				Assert.Test(CommonData.Instance.InviteTable [id] != null, string.Format("Missing questId {0}", id));
				dict [id] = new Tip(row [1], row [2]);
				return true;
			};

			OnComplete = delegate(bool ok)
			{
				// Appends whether or not ok is true, so list positions follow completion order.
				tips.Add(this);
			};
		}

		public Tip this[int id]
		{
			get
			{
				// An unknown id gives a Tip whose name and description are both the id as text;
				// for example, 42 gives "42".
				return dict.ContainsKey(id) ? dict[id] : new Tip(id.ToString(), id.ToString());
			}
		}

		public class Tip
		{
			public Tip(string name, string description)
			{
				this.name = name;
				this.description = description;
			}

			public string name
			{
				get;
				private set;
			}

			public string description
			{
				get;
				private set;
			}
		}
	}

	public class InviteEntry
	{
		private Invite table;

		public InviteEntry(Invite table, string[] val)
		{
			// Columns are read in declaration order starting at index 0, and int.Parse throws
			// FormatException on a non-numeric cell.
			Assert.Test(val.Length >= 22, "Invite table error");
			this.table = table;
			int i = -1;
			this.id = int.Parse(val[++i]);
			this.type = (Type)int.Parse(val[++i]);
			this.icon = val[++i];
			this.gotoPage = val[++i];
			this.rewardType1 = (Reward)int.Parse(val[++i]);
			this.rewardCardId1 = int.Parse(val[++i]);
			this.rewardAmount1 = int.Parse(val[++i]);
			this.rewardType2 = (Reward)int.Parse(val[++i]);
			this.rewardCardId2 = int.Parse(val[++i]);
			this.rewardAmount2 = int.Parse(val[++i]);
			this.rewardType3 = (Reward)int.Parse(val[++i]);
			this.rewardCardId3 = int.Parse(val[++i]);
			this.rewardAmount3 = int.Parse(val[++i]);
			// A stored 0 makes autoTaking true; any other number makes it false.
			this.autoTaking = int.Parse(val[++i]) == 0;
			this.frontInviteId = int.Parse(val[++i]);
			this.levelId = int.Parse(val[++i]);
			this.vipLevel = int.Parse(val[++i]);
			this.maxLevel = int.Parse(val[++i]);
			this.minLevel = int.Parse(val[++i]);
			this.targetType = (Target)int.Parse(val[++i]);
			this.targetParam1 = int.Parse(val[++i]);
			this.targetParam2 = int.Parse(val[++i]);
		}

		public int id
		{
			get;
			private set;
		}

		public Type type
		{
			get;
			private set;
		}

		public string icon
		{
			get;
			private set;
		}

		public string gotoPage
		{
			get;
			private set;
		}

		public Reward rewardType1
		{
			get;
			private set;
		}

		public int rewardCardId1
		{
			get;
			private set;
		}

		public int rewardAmount1
		{
			get;
			private set;
		}

		public Reward rewardType2
		{
			get;
			private set;
		}

		public int rewardCardId2
		{
			get;
			private set;
		}

		public int rewardAmount2
		{
			get;
			private set;
		}

		public Reward rewardType3
		{
			get;
			private set;
		}

		public int rewardCardId3
		{
			get;
			private set;
		}

		public int rewardAmount3
		{
			get;
			private set;
		}

		public bool autoTaking
		{
			get;
			private set;
		}

		public int frontInviteId
		{
			get;
			private set;
		}

		public int levelId
		{
			get;
			private set;
		}

		public int vipLevel
		{
			get;
			private set;
		}

		public int maxLevel
		{
			get;
			private set;
		}
		public int minLevel
		{
			get;
			private set;
		}

		public Target targetType
		{
			get;
			private set;
		}

		public int targetParam1
		{
			get;
			private set;
		}

		public int targetParam2
		{
			get;
			private set;
		}

		public string name
		{
			get
			{
				// With GameApp.debugInfo set, the id is prefixed, so id 7 named X reads "(7)X";
				// otherwise only the name is shown.
				return string.Format(GameApp.debugInfo ? "({0}){1}" : "{1}", id, tips[(int)CommonData.lang][id].name);
			}
		}

		public string description
		{
			get
			{
				return tips[(int)CommonData.lang][id].description;
			}
		}

		private int targetId
		{
			get
			{
				return TargetId(targetType, targetParam1);
			}
		}

		public override string ToString()
		{
			return Json.Serialize(new Dictionary<string, object>()
			{
				{ "id", id },
				{ "type", type },
				{ "icon", icon },
				{ "gotoPage", gotoPage },
				{ "rewardType1", rewardType1 },
				{ "rewardCardId1", rewardCardId1 },
				{ "rewardAmount1", rewardAmount1 },
				{ "rewardType2", rewardType2 },
				{ "rewardCardId2", rewardCardId2 },
				{ "rewardAmount2", rewardAmount2 },
				{ "rewardType3", rewardType3 },
				{ "rewardCardId3", rewardCardId3 },
				{ "rewardAmount3", rewardAmount3 },
				{ "autoTaking", autoTaking },
				{ "frontInviteId", frontInviteId },
				{ "levelId", levelId },
				{ "vipLevel", vipLevel },
				{ "maxLevel", maxLevel },
				{ "minLevel", minLevel },
				{ "targetType", targetType },
				{ "targetParam1", targetParam1 },
				{ "targetParam2", targetParam2 }
			});
		}
	}

	public Invite(string fileName) : base(fileName)
	{
		// Clears tips left from any earlier Invite; tip tables created after this refill it.
		tips.Clear();
		OnEntryUpdate = delegate(string[] values)
		{
			InviteEntry invite = new InviteEntry(this, values);
			dict [invite.id] = invite;
			return true;
		};
		OnComplete = delegate(bool ok)
		{
			// Every nonzero frontInviteId must name a loaded invite.
			foreach (InviteEntry i in list)
			{
				Assert.Test(i.frontInviteId == 0 || this [i.frontInviteId] != null, string.Format("Missing frontInviteId {0}", i.frontInviteId));
			}
			foreach (InviteEntry i in list)
			{
				// Follows the prerequisite chain from each entry until frontInviteId is 0, and
				// meeting the start id again marks a loop. For example, 1→2→1 fails when starting
				// from 1, while 3→2→1→0 passes.
				for (InviteEntry j = i; j.frontInviteId != 0; j = this[j.frontInviteId])
				{
					Assert.Test(j.frontInviteId != i.id, string.Format("Invite {0} has an invalid front quest {1}", j.id, i.id));
				}
			}
		};
	}

	public ReadOnlyCollection<InviteEntry> list
	{
		get
		{
			// Builds a fresh read-only copy of the values on every access.
			return dict.Values.ToList().AsReadOnly();
		}
	}

	public InviteEntry this [int id]
	{
		get
		{
			// Unknown ids give null rather than throwing.
			return dict.ContainsKey(id) ? dict [id] : null;
		}
	}

	public enum Reward
	{
		None = 0,
		Silver = 1,
		Gold,
		Exp,
		Ticket,
		Card
	}

	public enum Status
	{
		None = 0,
		Progress,
		Complete,
		Rewarded,
	}

	public static readonly ReadOnlyCollection<string> pageNames =
		Array.AsReadOnly(new string[] {
		string.Empty,
		"BattlePage",
		"ElitePage",
		"ActivityPage",
		"PvpRankBattlePage",
		"SurpassPage",
		"UICardBag",
		"PeddlerPage",
		"GachaPage",
	});

	public enum Target
	{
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
	}

	public static int TargetId(Target targetType, int targetParam1 = 0)
	{
		// Packs the type into the millions and the parameter below it. For example, PlayerLevel
		// (3) with 25 gives 3000025. A parameter of 1000000 or more runs into the next type's
		// range.
		return (int)targetType * 1000000 + targetParam1;
	}

	private static PlayerData player
	{
		get
		{
			return PlayerData.Instance;
		}
	}

	public override string ToString()
	{
		return CJsonHelper.FormatJson(CommandLine.Flatten(dict));
	}
}
