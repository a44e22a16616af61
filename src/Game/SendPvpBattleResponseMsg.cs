/*
 * Web message for "pvpInvite/invited_response". It writes the inviter's ID and the backResponse
 * flag. It then reads a SendResponseResult, with Error as both the starting value and the ReadEnum
 * default, plus message and exception text.
 */
using GLib;

namespace Game
{
	public class SendPvpBattleResponseMsg : WebMsg
	{
		public bool m_backResponse = false;
		public string m_invitorId = string.Empty;

		public SendResponseResult m_result = SendResponseResult.Error;
		public string m_msg = string.Empty;
		public string m_exception = string.Empty;

		public SendPvpBattleResponseMsg() : base("pvpInvite/invited_response", null)
		{
		}

		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
				serializer.Serialize("invitorId", ref m_invitorId);
				serializer.Serialize("backResponse", ref m_backResponse);
			}
			else
			{
				m_result = MsgHelper.ReadEnum<SendResponseResult> (serializer, "result", SendResponseResult.Error);
				serializer.Serialize ("msg", ref m_msg);
				serializer.Serialize ("exception", ref m_exception);
			}
			return true;
		}
	}
}
