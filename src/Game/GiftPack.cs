/*
 * Holds gift packs loaded from two tables and the items inside each. GiftPackTable turns each row
 * into a GiftPack keyed by id in a static dictionary, which it empties when constructed.
 * GiftPackItemTable then appends an Item to the pack named in the first column of each of its
 * rows, so a pack must already be loaded before its items. The indexer returns null for unknown
 * ids.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
	public class GiftPack
	{
		public enum ItemType
		{
			None,
			Gold,
			Silver,
			Friendship
		}

		private List<Item> _items = new List<Item>();

		public GiftPack(int id, int nameId, string icon)
		{
			this.id = id;
			this.nameId = nameId;
			this.icon = icon;
		}

		public int id { get; private set; }
		public int nameId { get; private set; }
		public string icon { get; private set; }
		/// <summary>
		/// True when the chances of all items add up to more than zero; e.g. chances 0 and 0 give
		/// false, 0 and 5 give true, and a pack with no items gives false.
		/// </summary>
		public bool isLuckyBag
		{
			get { return _items.Sum(i => i.chance) > 0; }
		}

		/// <summary>
		/// A read-only wrapper over the live list, so items appended later by GiftPackItemTable
		/// show up through it.
		/// </summary>
		public ReadOnlyCollection<Item> items { get { return _items.AsReadOnly(); } }

		public override string ToString()
		{
			return string.Format("{{\"id\":{0}, \"nameId\":{1}, \"icon\":{2}, \"items\":{3}}}",
					id, nameId, icon, CommandLine.Flatten(_items, false));
		}

		// static table
		public class GiftPackTable : GUtTable
		{
			static Dictionary<int, GiftPack> packs = new Dictionary<int, GiftPack>();

			public GiftPackTable(string fileName) : base(fileName)
			{
				packs.Clear();

				OnEntryUpdate = (row) => {
					var newPack = new GiftPack(int.Parse(row[0]), int.Parse(row[1]), row[2]);
					packs[newPack.id] = newPack;
					return true;
				};
			}

			public GiftPack this[int id]
			{
				get { return packs.ContainsKey(id) ? packs[id] : null; }
			}

			public override string ToString()
			{
				return CJsonHelper.FormatJson(CommandLine.Flatten(packs, false));
			}

			public class GiftPackItemTable : GUtTable
			{
				public GiftPackItemTable(string fileName) : base(fileName)
				{
					OnEntryUpdate = (row) =>	{
						int giftPackId = int.Parse(row[0]);
						// The pack row must have been loaded first, since the next line indexes
						// packs by this id.
						Assert.Test(packs.ContainsKey(giftPackId), string.Format("Missing GiftPackId {0}", giftPackId));
						packs[giftPackId]._items.Add(new Item(int.Parse(row[1]), int.Parse(row[2]), int.Parse(row[3])));
						return true;
					};
				}
			}
		}

		public class Item
		{
			public Item(int type, int amount, int chance)
			{
				this.type = type;
				this.amount = amount;
				this.chance = chance;
			}

			public int type { get; private set; }
			public int amount { get; private set; }
			public int chance { get; private set; }
			/// <summary>
			/// Casts the raw number as-is, so values outside 0 to 3 come through as unnamed
			/// ItemType values.
			/// </summary>
			public ItemType itemType { get { return (ItemType)type; } }

			public override string ToString()
			{
				return string.Format("{{\"type\":{0}, \"amount\":{1}, \"chance\":{2}}}",
						type, amount, chance);
			}
		}
	}
}
