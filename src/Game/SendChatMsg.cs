/*
 * Sends a chat line to chat/addDialog with the serial ID, a type and the content. It then reads
 * the result flag, the msg text and the returned chat entries, grouped by typeToIndex. Serialize
 * only writes the request, and the reply fields are read from a CJsonValue in Read.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public class SendChatMsg : WebMsg
    {
        #region msg input
        public long m_serialID;
        public int m_type;
        public string m_content = string.Empty;
        #endregion
        #region msg back
        public bool m_result = false;
        public string m_state = "Error";
        public Dictionary<int, List<ChatInfo>> m_AllChatInfo = null;
        #endregion
        public SendChatMsg() : base("chat/addDialog") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                // The serial ID goes out as its decimal text, not as a number.
                String sid = m_serialID.ToString();
                serializer.Serialize("sid", ref sid);
                serializer.Serialize("type", ref m_type);
                serializer.Serialize("content", ref m_content);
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
            m_result = value.Get<bool>("result", false);
            m_state = value.Get<string>("msg", string.Empty);
            // The dictionary is made on the first Read and reused, so chats from a later Read are
            // appended to the same per-type lists.
            if (null == m_AllChatInfo)
                m_AllChatInfo = new Dictionary<int, List<ChatInfo>>();
            // Entries are read only when msg is empty, but m_result is set from result either way.
            if (string.Empty == m_state)
            {
                var info = value.Get<List<object>>("list");
                foreach (var value1 in info)
                {
                    var chat = new ChatInfo((Dictionary<String, object>)value1);
                    if (!m_AllChatInfo.ContainsKey(chat.typeToIndex))
                        m_AllChatInfo.Add(chat.typeToIndex, new List<ChatInfo>());
                    m_AllChatInfo[chat.typeToIndex].Add(chat);
                }
            }
            return true;
        }

    }
}
