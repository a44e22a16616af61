/*
 * Sends card/lockCard with two arrays, one of card IDs and one of lock values. The arrays are
 * written in list order, so the value at each index belongs to the ID at the same index. Nothing
 * is read from the reply.
 */
using System;
using System.Collections.Generic;
namespace Game
{
    public class LockCardMsg:WebMsg
    {
        #region 输入
        public List<string> m_CardIDList;//卡牌ID
        public List<bool> m_CardValueList;//锁定状态
        #endregion
        public LockCardMsg() : base("card/lockCard") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                JSONObject jsIDList = new JSONObject(JSONObject.Type.ARRAY);
                // A null list is sent as an empty array rather than being left out.
                if (null != m_CardIDList)
                {
                    m_CardIDList.ForEach(x => jsIDList.AddField(x));
                }
                serializer.Serialize("cardids", ref jsIDList);

                JSONObject jsValueList = new JSONObject(JSONObject.Type.ARRAY);
                if (null != m_CardValueList)
                {
                    m_CardValueList.ForEach(x => jsValueList.AddField(x));
                }
                serializer.Serialize("values", ref jsValueList);
            }
            return true;
        }
    }
}
