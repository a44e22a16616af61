/*
 * Requests chat/getDialog for the serial ID in m_serialID and groups the returned chat entries by
 * their typeToIndex. Serialize sends the ID as text, while the reply fields are read from a
 * CJsonValue in Read.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public class GetChatMsg : WebMsg
    {
        #region msg
        public string m_state = "Error";
        #endregion
        #region AllChatInfo
        public Dictionary<int, List<ChatInfo>> m_AllChatInfo = null;
        #endregion
        #region serial id
        public long m_serialID;
        #endregion

        public GetChatMsg() : base("chat/getDialog") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                String sid = m_serialID.ToString();
                serializer.Serialize("sid", ref sid);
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
            // The dictionary is created once and kept, so a second Read on the same instance adds
            // its chats to the lists already there.
            if (null == m_AllChatInfo)
                m_AllChatInfo = new Dictionary<int, List<ChatInfo>>();
            // Chats are read only when the msg field is empty. Any other msg leaves the dictionary
            // as it was and keeps that text in m_state.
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
