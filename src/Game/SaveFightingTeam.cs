/*
 * Sends a PvP round record to record/SaveFightingTeam: round id, rule, player id and opponent id,
 * with the two ids as longs. The response gives a boolean "result" and two strings, "gameExc" and
 * "exception", which are stored as text for the caller.
 */
using GLib;
namespace Game
{
    public class SaveFightingTeam:WebMsg
    {
        public int m_roundID = 0;
        public int m_rule = 0;
        public long m_playerID = 0;
        public long m_opponentID = 0;
        public bool m_Result = false;
        public string m_gameExc = string.Empty;
        public string m_exception = string.Empty;
        public SaveFightingTeam()
        : base("record/SaveFightingTeam", null) {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode) {
                serializer.Serialize("roundId",ref m_roundID);
                serializer.Serialize("pvpRule",ref m_rule);
                serializer.Serialize("playerID",ref m_playerID);
                serializer.Serialize("opponentID",ref m_opponentID);
            }
            else
            {
                serializer.Serialize("result", ref m_Result);
                serializer.Serialize("gameExc", ref m_gameExc);
                serializer.Serialize("exception", ref m_exception);
            }
            return true;
        }
    }
}
