/*
 * Web message for "pvpInvite/end_invite_battle". It writes nothing and, when read, fills a result
 * flag plus message and exception text.
 */
using GLib;

namespace Game
{
	public class EndPvpBattleInvitationMsg : WebMsg
	{
		public bool m_result = false;

		public string m_msg = string.Empty;
		public string m_exception = string.Empty;

		public EndPvpBattleInvitationMsg() : base("pvpInvite/end_invite_battle", null)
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
				serializer.Serialize ("msg", ref m_msg);
				serializer.Serialize ("exception", ref m_exception);
			}
			return true;
		}
	}
}
