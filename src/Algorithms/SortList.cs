using System;
using System.Collections.Generic;

namespace Algorithms
{
	/// <summary>
	/// Sorting helpers.
	/// </summary>
	public static class SortList
	{
		/// <summary>
		/// Sorts the list in place by the key, smallest first. The sort is stable: items with equal
		/// keys keep their order.
		/// </summary>
		public static void Sort<T, TKey>(List<T> list, Func<T, TKey> key) where TKey : IComparable<TKey>
		{
			if (list == null || list.Count < 2)
				return;
			var keyed = new List<KeyValuePair<TKey, T>>(list.Count);
			foreach (T item in list)
				keyed.Add(new KeyValuePair<TKey, T>(key(item), item));
			// Insertion sort keeps equal keys in order.
			for (int i = 1; i < keyed.Count; ++i)
			{
				var cur = keyed[i];
				int j = i - 1;
				while (j >= 0 && keyed[j].Key.CompareTo(cur.Key) > 0)
				{
					keyed[j + 1] = keyed[j];
					--j;
				}
				keyed[j + 1] = cur;
			}
			for (int i = 0; i < keyed.Count; ++i)
				list[i] = keyed[i].Value;
		}
	}
}
