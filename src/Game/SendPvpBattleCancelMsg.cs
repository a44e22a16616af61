/*
 * Web message for "pvpInvite/send_cancel". It writes the friend's ID and reads back a success flag
 * plus message and exception text.
 */
using GLib;

namespace Game
{
	public class SendPvpBattleCancelMsg : WebMsg
	{
		public bool m_result = false;
		public string m_friendId = string.Empty;

		public string m_msg = string.Empty;
		public string m_exception = string.Empty;

		public SendPvpBattleCancelMsg() : base("pvpInvite/send_cancel", null)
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
				serializer.Serialize ("result", ref m_result);
				serializer.Serialize ("msg", ref m_msg);
				serializer.Serialize ("exception", ref m_exception);
			}
			return true;
		}
	}
}
