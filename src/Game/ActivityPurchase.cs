/*
 * Records a purchase of an activity item, with timestamps converted through ServerTime. For cyclic
 * activities, GetCount falls back to zero once the purchase date is before today's server date, so
 * counts apply per day.
 */
using System;
using GLib;

namespace Game
{
	public class ActivityPurchase 
	{
		public int m_ActivityID;
		public long m_PurchaseTime;
		public long m_EndTime;
		public int m_Count;

		public ActivityPurchase(){
			m_ActivityID = 0;
			m_PurchaseTime = 0;
			m_EndTime = 0;
			m_Count = 0;
		}

		public ActivityPurchase(int activityID, long purchaseTime, long endTime, int count){
			m_ActivityID = activityID;
			m_PurchaseTime = purchaseTime;
			m_EndTime = endTime;
			m_Count = count;
		}

		public DateTimeOffset PurchaseTime {
			get { 
				return ServerTime.ConvertUnixTime(m_PurchaseTime); 
			}
		}

		public DateTimeOffset EndTime {
			get { 
				return ServerTime.ConvertUnixTime(m_EndTime); 
			}
		}

		public bool IsOpen {
			get {
				return ServerTime.Now < EndTime;
			}
		}

		/// <summary>
		/// For example, a purchase made yesterday with count 3 gives 0 when isCycle is true and 3
		/// otherwise.
		/// </summary>
		public int GetCount(bool isCycle)
		{
			return isCycle ? (DateTimeOffset.Compare(PurchaseTime.Date, ServerTime.Now.Date) < 0 ? 0 : m_Count) : m_Count ;
		}
	}
}
