/*
 * Exposes integer codes for level group kinds as read-only properties over private static fields,
 * and checks whether a given code lies within the accepted range.
 */
using UnityEngine;

namespace Game
{
	public static class LevelGroupType
	{
		private static int _Main = 0,
						   _Teach = 1,
						   _Activity = 2,
						   _Spirit = 3,
						   _Guild = 4,
						   _MaxNum = 7,
						   _King = 6;

		public static int Main { get { return _Main; } }
		public static int Teach { get { return _Teach; } }
		public static int Activity { get { return _Activity; } }
		public static int Spirit { get { return _Spirit; } }
		public static int Guild { get { return _Guild; } }
		public static int MaxNum { get { return _MaxNum; } }
		public static int King { get { return _King; } }
		
		/// <summary>
		/// Accepts 0 through 6: King (6) passes, while MaxNum (7) and any negative code fail.
		/// </summary>
		public static bool IsAvailable (int typeNum)
		{
			return typeNum >= Main && typeNum < MaxNum;
		}
	}
}
