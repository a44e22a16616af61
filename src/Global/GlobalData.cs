/*
 * Holds two area strings in static fields shared across the process; instances carry no state.
 */
namespace Global
{
	public class GlobalData
	{
		private static string bigArea;
		private static string smallArea;
		public GlobalData ()
		{
		}
		public static string BigArea
		{
			get{ return bigArea; }
			set{ bigArea = value; }
		}
		
		public static string SmallArea{
			get{ return smallArea; }
			set{ smallArea = value; }
		}
	}
}
