/*
 * Sends card/surpassCard with a target card ID and a material card ID. It then reads the silver
 * fee, the material ID and the target card's updated data from the reply.
 */
using System;

namespace Game
{
    public class SurpassCardMsg : WebMsg
    {
        #region 数据
        public string m_TargetCardID = string.Empty;//突破目标卡牌ID
        public string m_MaterialID = string.Empty;//所需突破卡牌ID
        #endregion
        
        #region 输出
        public Card m_TargetCard; // 目标卡牌的更新数据
        public int m_SilverFee; // 本次操作消耗的银币
        #endregion
        #region 输入
        #endregion

        public SurpassCardMsg() : base("card/surpassCard") { }
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("cardID", ref m_TargetCardID);
                serializer.Serialize("matID", ref m_MaterialID);

            }
            else
            {
                m_SilverFee = 0;
                serializer.Serialize("silverFee", ref m_SilverFee);

                // The material ID that was sent is cleared and then read again from materialID, so
                // after the reply the field carries the reply's value.
                m_MaterialID = string.Empty;
                serializer.Serialize("materialID", ref m_MaterialID);

                JSONObject jsTargetCard = new JSONObject(JSONObject.Type.OBJECT);
                // m_TargetCard stays null unless the targetCard read returns true. When it does,
                // the object is turned into a Card through MsgHelper.SerializeCard.
                m_TargetCard = null;
                if (serializer.Serialize("targetCard", ref jsTargetCard))
                {
                    GLib.GUtJsSerializeRead js = new GLib.GUtJsSerializeRead(jsTargetCard);
                    m_TargetCard = Game.MsgHelper.SerializeCard(js);
                }
            }

            return true;
        }
    }
}
