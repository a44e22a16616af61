/*
 * Sends player/syncOnlineTimes with a start value as text, and reads back start and total through
 * Read.
 */
using System;

namespace Game
{
    public class SyncOnlineTimesMsg : WebMsg
    {
        public long m_start;             //请求起始地址
        public int m_total;              //返回数据长度

        public SyncOnlineTimesMsg() : base("player/syncOnlineTimes") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                String start = m_start.ToString();
                serializer.Serialize("start", ref start);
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
            // Both fields are replaced by the reply with 0 as each default, so m_start ends up as
            // the reply's start rather than the one sent.
            m_start = value.Get<long>("start", 0);
            m_total = value.Get<int>("total", 0);
            return true;
        }

    }
}
