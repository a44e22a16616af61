/*
 * Web message for the "pvpInvite/ask_invitation" endpoint. It writes no fields of its own. When
 * read, it fills the result flag, the inviting player's ID, and the message and exception text.
 */
using GLib;

namespace Game
{
	public class AskPvpBattleInvitationMsg : WebMsg
	{
		public bool m_result = false;
		public string m_invitorId = string.Empty;

		public string m_msg = string.Empty;
		public string m_exception = string.Empty;

		public AskPvpBattleInvitationMsg() : base("pvpInvite/ask_invitation", null)
		{
		}

		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
			}
			else
			{
				serializer.Serialize ("result", ref m_result);
				serializer.Serialize ("invitorId", ref m_invitorId);
				serializer.Serialize ("msg", ref m_msg);
				serializer.Serialize ("exception", ref m_exception);
			}
			return true;
		}
	}
}
