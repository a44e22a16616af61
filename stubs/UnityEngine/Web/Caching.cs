// Stands in for the engine's Caching: remembers which url and version LoadFromCacheOrDownload fetched.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Caching
	{
		static readonly HashSet<string> cached = new HashSet<string>();

		public static bool ready { get { return true; } }

		public static bool IsVersionCached(string url, int version)
		{
			lock (cached)
			{
				return cached.Contains(url + "@" + version);
			}
		}

		internal static void Remember(string url, int version)
		{
			lock (cached)
			{
				cached.Add(url + "@" + version);
			}
		}
	}
}
