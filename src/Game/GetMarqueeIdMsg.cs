/*
 * Fetches the current marquee id. Serialize writes no request fields. Because UseJsonValue returns
 * true, the response goes to Read, which treats an empty "msg" as success.
 */
using GLib;

namespace Game
{
    public class GetMarqueeIdMsg : WebMsg
    {
        public long m_iD = 0;
        public string m_state = string.Empty;

        public GetMarqueeIdMsg()
            : base("marquee/getMarqueeId", null) {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode) {
            }
            return true;
        }

        public override bool UseJsonValue
        {
            get { return true; }
        }

        public override bool Read(CJsonValue value)
        {
            m_state = value.Get<string>("msg", string.Empty);
            if (string.Empty == m_state)
            {
                // long.Parse throws if "id" is missing (it then falls back to an empty string) or
                // is not numeric. When "msg" is non-empty, m_iD keeps its previous value.
                m_iD = long.Parse(value.Get<string>("id", string.Empty));
            }
           
            return true;
        }
    }
}
