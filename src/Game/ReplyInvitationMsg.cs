/*
 * Web message for "contact/reply". It sends whether an invitation is accepted and whose invitation
 * it was, then reads back the result, the inviter and the accept flag. Result starts as Failed,
 * which is also the ReadEnum default.
 */
using GLib;

namespace Game
{
	// 친구 초대 수락/ 거절을 알려주는 메시지
	public class ReplyInvitationMsg : WebMsg
	{
		bool m_Accept = false;							// 수락/ 거절 여부
		string m_InviterID = string.Empty;	// 초대장을 보낸 유저의 ID
		ReplyResult m_Result = ReplyResult.Failed;	// 수락/ 거절 처리 결과
		
		public ReplyInvitationMsg() : base("contact/reply", null)
		{
		}

		public string InviterID
		{
			get
			{
				return m_InviterID;
			}
			set
			{
				m_InviterID = value;
			}
		}

		public ReplyResult Result
		{
			get
			{
				return m_Result;
			}
		}

		public bool Accept
		{
			get
			{
				return m_Accept;
			}
		
			set
			{
				m_Accept = value;
			}
		}
		
		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
				serializer.Serialize("accept", ref m_Accept);
				serializer.Serialize("inviter", ref m_InviterID);
			}
			else
			{
				m_Result = MsgHelper.ReadEnum<ReplyResult> (serializer, "result", ReplyResult.Failed);
				int inviterID = 0;
				// The reply's inviter is read as an integer and turned into the string form used
				// in requests. For example, 12345 becomes "12345", and an unread value gives "0".
				serializer.Serialize("inviter", ref inviterID);
				m_InviterID = inviterID.ToString();
				m_Accept = false;
				serializer.Serialize("accept", ref m_Accept);
			}
			return true;
		}
	}
}
