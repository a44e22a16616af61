/*
 * Web message for "pvpInvite/wait_response". It writes the friend's ID and reads a
 * WaitInvitationResult, with Error as the ReadEnum default. It also reads the back_friendId sent
 * in the reply, plus message and exception text.
 */
using GLib;

namespace Game
{
	public class WaitPvpBattleResponseMsg : WebMsg
	{
		public string m_friendId = string.Empty;
		public string back_friendId = string.Empty;
		public WaitInvitationResult m_result = WaitInvitationResult.Error;
		public string m_msg = string.Empty;
		public string m_exception = string.Empty;

		public WaitPvpBattleResponseMsg() : base("pvpInvite/wait_response", null)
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
				m_result = MsgHelper.ReadEnum<WaitInvitationResult> (serializer, "result", WaitInvitationResult.Error);
				serializer.Serialize ("back_friendId", ref back_friendId);
				serializer.Serialize ("msg", ref m_msg);
				serializer.Serialize ("exception", ref m_exception);
			}
			return true;
		}
	}
}
