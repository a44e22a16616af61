/*
 * Web message for "contact/invite". It writes the invitee ID and reads the result as an
 * InviteResult through MsgHelper.ReadEnum, with Failed passed as the default.
 */
using GLib;

namespace Game
{
	// 친구 초대하는 메시지
	public class InviteFriendMsg : WebMsg
	{
		private string m_InviteeID = string.Empty;
		public InviteResult m_Result = InviteResult.Failed;
		
		public InviteFriendMsg() : base("contact/invite", null)
		{
		}

		public string InviteeID
		{
			set { m_InviteeID = value; }
		}
		
		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
				serializer.Serialize ("invitee", ref m_InviteeID);
			}
			else
			{
				m_Result = MsgHelper.ReadEnum<InviteResult> (serializer, "result", InviteResult.Failed);
			}
			return true;
		}
	}
}
