/*
 * Fetches marquee entries using a known id. The request sends m_iD as the string "id" plus a fixed
 * "id2". UseJsonValue routes the response to Read, which accepts it only when "msg" is empty. It
 * then updates m_iD and appends each "list" element as a Marquee.
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
    public class GetMarqueeMsg:WebMsg
    {
        public List<Marquee> m_AllMarquee;
        public long m_iD = 0;
        public string m_state = "Error";
        public GetMarqueeMsg()
            : base("marquee/getMarquee", null) {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode) {
                string strID = m_iD.ToString();
                serializer.Serialize("id", ref strID);
                strID = "3";
                serializer.Serialize("id2", ref strID);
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
            // The list is created once and never cleared here, so reading a second response into
            // the same instance appends to the earlier entries.
            if (null == m_AllMarquee) {
                m_AllMarquee = new List<Marquee>();
            }
            if (string.Empty == m_state) {
                m_iD = long.Parse(value.Get<string>("id", string.Empty));
                List<object> tempObjects = value.Get<List<object>>("list");
                
                foreach (object one in tempObjects)
                {
                    // Each list element must be a Dictionary<string, object>, or the cast throws
                    // InvalidCastException.
                    Marquee temp = new Marquee((Dictionary<string, object>)one);
                    m_AllMarquee.Add(temp);
                }
            }
            return true;
        }
    }
}
