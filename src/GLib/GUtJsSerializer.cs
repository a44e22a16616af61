using System;

namespace GLib
{
    /// <summary>
    /// JSON 字段序列化器
    /// 
    /// One Serialize(name, ref value) per field serves both ways: a message writes its request
    /// fields through a GUtJsSerializeWrite (WriteMode true; the value is put into JsonData) and
    /// reads its reply through a GUtJsSerializeRead (WriteMode false; the value is taken from
    /// JsonData). Serialize returns true when the field was written, or found and read.
    /// </summary>
    public abstract class GUtJsSerializer
    {
        private JSONObject m_JsonData;

        protected GUtJsSerializer(JSONObject jsonData)
        {
            m_JsonData = jsonData;
        }

        public abstract bool WriteMode
        {
            get;
        }

        // 当前读写的JSON对象
        public JSONObject JsonData
        {
            get { return m_JsonData; }
            set { m_JsonData = value; }
        }

        public abstract bool Serialize(string sName, ref int iValue);

        public abstract bool Serialize(string sName, ref long lValue);

        public abstract bool Serialize(string sName, ref float fValue);

        public abstract bool Serialize(string sName, ref bool bValue);

        public abstract bool Serialize(string sName, ref string sValue);

        public abstract bool Serialize(string sName, ref JSONObject jsValue);
    }
}
