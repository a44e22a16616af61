/*
 * Requests player/getPlayer with a detail level, an IP and an mid string, and reads back whether
 * the player exists. For an existing player, the param, guild and member objects are kept as raw
 * JSONObjects. Otherwise param is read as an integer into m_ID.
 */
using System;
using GLib;


namespace Game
{
    public class GetPlayerMsg : WebMsg
    {
        #region 数据
        #endregion
        #region 输入
        public string ip = string.Empty;
        public string mid = string.Empty;
		public int detail;
        #endregion
        #region 输出
        public JSONObject m_Data;
        public JSONObject m_Guild;
        public JSONObject m_Member;
        public bool m_Exists;
        public int m_ID;
        #endregion

        public GetPlayerMsg() : base("player/getPlayer") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("detail", ref detail);
                serializer.Serialize("ip", ref ip);
                serializer.Serialize("mid", ref mid);
            }
            else
            {
                m_Exists = false;
                // m_Exists is reset to false first. The param, guild and member fields are read
                // only when the exists read returns true.
                if (serializer.Serialize("exists", ref m_Exists))
                {
                    if (m_Exists)
                    {
                        // m_Data gets a fresh object before its read, while m_Guild and m_Member
                        // are passed as they stand.
                        m_Data = new JSONObject(JSONObject.Type.OBJECT);
                        serializer.Serialize("param", ref m_Data);
                        serializer.Serialize("guild", ref m_Guild);
                        serializer.Serialize("member", ref m_Member);
                    }
                    else
                    {
                        m_ID = 0;
                        serializer.Serialize("param", ref m_ID);
                    }
                }
            }

            return true;
        }
    }
}
