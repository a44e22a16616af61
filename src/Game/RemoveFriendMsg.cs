/*
 * Web message for "contact/remove". FriendID is written as "contactid", and the reply's
 * "contactid" and "success" are read back. After a read, FriendID therefore holds the value from
 * the reply instead of the one sent.
 */
using GLib;

namespace Game
{
	/// <summary>
	/// 친구를 삭제하기 위한 메시지
	/// </summary>
	public class RemoveFriendMsg : WebMsg
	{
		private string m_FriendID = string.Empty;	// 삭제하고자 하는 친구 ID
		private bool m_Success = false;			// 친구 삭제 작업 성공여부
		
		public RemoveFriendMsg() : base("contact/remove", null)
		{
		}

		public string FriendID
		{
			get { return m_FriendID; }
			set { m_FriendID = value; }
		}

		public bool Success
		{
			get { return m_Success; }
		}
		
		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
				serializer.Serialize("contactid", ref m_FriendID);
			}
			else
			{
				// Both fields are reset before reading.
				m_FriendID = string.Empty;
				serializer.Serialize("contactid", ref m_FriendID);
				
				m_Success = false;
				serializer.Serialize("success", ref m_Success);
			}
			return true;
		}
	}
}
