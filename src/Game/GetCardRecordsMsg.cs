/*
 * Asks card/getRecords with no parameters and turns the reply's idlist array into a dictionary
 * keyed by ID.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public class GetCardRecordsMsg : WebMsg
    {
        #region 输出
        public Dictionary<int, int> m_Records;
        #endregion

        public GetCardRecordsMsg() : base("card/getRecords") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                
            }
            else 
            {
                JSONObject jsRes = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("idlist", ref jsRes);

                // Each ID maps to 1, so the dictionary works as a set. Dictionary.Add throws if
                // the same ID appears twice in idlist.
                m_Records = new Dictionary<int, int>(jsRes.list.Count);
                foreach (JSONObject record in jsRes.list)
                {
                    m_Records.Add((int)record.n, 1);
                }
            }
            return true;
        }
    }
}
