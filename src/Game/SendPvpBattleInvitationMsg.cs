/*
 * Web message for "pvpInvite/send_invitation". It writes the friend's ID and reads a
 * SendInvitationResult, with Error as both the starting value and the ReadEnum default. It also
 * reads message and exception text.
 */
using GLib;

namespace Game
{
	public class SendPvpBattleInvitationMsg : WebMsg
	{
		public string m_friendId = string.Empty;
		public SendInvitationResult m_result = SendInvitationResult.Error;
		public string m_msg = string.Empty;
		public string m_exception = string.Empty;

		public SendPvpBattleInvitationMsg() : base("pvpInvite/send_invitation", null)
		{
		}

		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
				serializer.Serialize("friendId", ref m_friendId);
			}
			else
			{
				m_result = MsgHelper.ReadEnum<SendInvitationResult> (serializer, "result", SendInvitationResult.Error);
				serializer.Serialize ("msg", ref m_msg);
				serializer.Serialize ("exception", ref m_exception);
			}
			return true;
		}
	}
}
