using System.Collections.Generic;

namespace Algorithms
{
	/// <summary>
	/// List helpers.
	/// </summary>
	public static class ExtendList
	{
		/// <summary>
		/// One list holding the given lists themselves (not copies), in order.
		/// </summary>
		public static List<List<T>> Combine<T>(params List<T>[] lists)
		{
			return new List<List<T>>(lists);
		}
	}
}
