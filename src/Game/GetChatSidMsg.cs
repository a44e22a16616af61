/*
 * Asks chat/getSid with no parameters. When the reply's msg is empty, it stores the returned sid
 * as a 64-bit serial ID.
 */
using System;

namespace Game
{
    public class GetChatSidMsg : WebMsg
    {
        #region msg
        public string m_state = string.Empty;
        #endregion

        #region serial id
        public long m_serialID;
        #endregion

        public GetChatSidMsg() : base("chat/getSid") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            return true;
        }

        public override bool UseJsonValue
        {
            get
            {
                return true;
            }
        }

        public override bool Read(CJsonValue value)
        {
            m_state = value.Get<string>("msg", string.Empty);
            if (string.Empty == m_state)
            {
                // The sid arrives as text, and Int64.Parse throws if it is empty or is not a whole
                // number within the long range.
                m_serialID = Int64.Parse(value.Get<string>("sid", string.Empty));
            }
            return true;
        }

    }
}
