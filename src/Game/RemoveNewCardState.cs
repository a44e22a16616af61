/*
 * Sends card/updateNewCard with the card IDs in m_CardIDs as one array and reads nothing from the
 * reply.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public class RemoveNewCardState : WebMsg
    {
        #region 数据
        public List<string> m_CardIDs;
        #endregion
        public RemoveNewCardState() : base("card/updateNewCard") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                // With a null m_CardIDs the request still goes out, carrying an empty cardids
                // array.
                if(null != m_CardIDs)
                {
                    m_CardIDs.ForEach(x => jsIDList.AddField(x));
                }
                serializer.Serialize("cardids", ref jsIDList);
            }
            else
            {

            }
            return true;
        }
    }
}
