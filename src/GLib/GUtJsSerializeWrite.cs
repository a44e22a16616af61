/*
 * Builds a JSON object one field at a time: each typed Serialize override wraps its value in a
 * JSONObject and hands it to _Write, which adds it to JsonData under the given name. The
 * constructor starts JsonData as an empty object. WriteMode is true, and the ref arguments are
 * only read here, never assigned.
 */
using System;

namespace GLib
{
    /// <summary>
    /// JSON 写入: every Serialize adds the value to JsonData (a JSON object) under the name; a
    /// null string or object is written as null.
    /// </summary>
    public class GUtJsSerializeWrite : GUtJsSerializer
    {
        public GUtJsSerializeWrite()
            : base(new JSONObject(JSONObject.Type.OBJECT))
        {
        }

        public override bool WriteMode
        {
            get { return true; }
        }

        public override bool Serialize(string sName, ref int iValue)
        {
            return _Write(sName, new JSONObject(iValue));
        }

        public override bool Serialize(string sName, ref long lValue)
        {
            return _Write(sName, new JSONObject(lValue));
        }

        public override bool Serialize(string sName, ref float fValue)
        {
            return _Write(sName, new JSONObject(fValue));
        }

        public override bool Serialize(string sName, ref bool bValue)
        {
            return _Write(sName, new JSONObject(bValue));
        }

        public override bool Serialize(string sName, ref string sValue)
        {
            return _Write(sName, (sValue == null) ? JSONObject.nullJO : new JSONObject(sValue, "string"));
        }

        public override bool Serialize(string sName, ref JSONObject jsValue)
        {
            return _Write(sName, jsValue ?? JSONObject.nullJO);
        }

        private bool _Write(string sName, JSONObject value)
        {
            // JsonData can be set to null after construction, so it is made again as an empty
            // object before the first field is added.
            if (JsonData == null)
            {
                JsonData = new JSONObject(JSONObject.Type.OBJECT);
            }

            JsonData.AddField(sName, value);
            // Always true; no write in this class reports failure.
            return true;
        }
    }
}
