/*
 * Builds the card/getGacha request from a pool type, a count and a free flag. On the reply it
 * fills the charge, the drawn card list, the equipment card list, the pack numbers and a cooldown
 * time. Both card arrays become Card objects one entry at a time through
 * Game.MsgHelper.SerializeCard, using a reader that is re-pointed at each entry. After reading, it
 * also lowers the free ticket counts held in GameApp.Instance.SelfData, so reading the reply
 * changes shared player state as well as this message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class BuyGachaMsg : WebMsg
    {
        

        #region 输入
        public int m_Num;
        public int m_GachaType; // 购买的卡池类型
        public bool free;  //免费抽卡
        #endregion
        #region 输出
        public int m_Charge;
        public List<Card> m_CardList; // 卡牌返回结果集
        public List<Card> m_EquipCardList; //装备返回结果集
        public List<int> packs;
        public DateTimeOffset cooldown;
        #endregion

        public BuyGachaMsg() : base("card/getGacha") 
        {
            m_Num = 0;
            m_GachaType = 0;
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("gachatype", ref m_GachaType);
                serializer.Serialize("num", ref m_Num);
                serializer.Serialize("free", ref free);
            }
            else
            {
                m_Charge = 0;
                serializer.Serialize("charge", ref m_Charge);

                // The array is created empty before the read so that jsList.list can be counted.
                // Entries that SerializeCard returns as null are dropped, so m_CardList can be
                // shorter than the array.
                JSONObject jsList = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("cardlist", ref jsList);
                m_CardList = new List<Card>(jsList.list.Count);
                GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead();
                foreach (JSONObject js in jsList.list)
                {
                    reader.JsonData = js;
                    Card card = Game.MsgHelper.SerializeCard(reader);
                    if (null != card)
                    {
                        m_CardList.Add(card);
                    }
                }

                JSONObject jsPacks = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("packs", ref jsPacks);
                // Each pack entry's numeric value is cast to int, and an empty array gives an
                // empty list.
                this.packs = jsPacks.list.ToArray().Select(i => (int)i.n).ToList();

                string cooldown = string.Empty;
                serializer.Serialize("cooldown", ref cooldown);
                // If the text is empty or does not parse, TryParse leaves cooldown at
                // DateTimeOffset.MinValue.
                DateTimeOffset.TryParse(cooldown, out this.cooldown);

                JSONObject jsEquipList = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("equipCards", ref jsEquipList);
                m_EquipCardList = new List<Card>(jsEquipList.list.Count);           
                GLib.GUtJsSerializeRead equipReader = new GLib.GUtJsSerializeRead();
                foreach (JSONObject js in jsEquipList.list)
                {
                    equipReader.JsonData = js;
                    Card card = Game.MsgHelper.SerializeCard(equipReader);
                    if (null != card)
                    {
                        m_EquipCardList.Add(card);
                    }
                }

                // Only non-free draws change tickets, and only while the count is above zero. Pool
                // type 2 subtracts m_Num, so 12 tickets with m_Num 10 leaves 2. Pool type 1 below
                // subtracts 1 whatever m_Num is.
                if(!free && m_GachaType == 2 && GameApp.Instance.SelfData.FreeEquipmentTicket > 0)
                {
                    GameApp.Instance.SelfData.FreeEquipmentTicket -= m_Num;
                }
                if(!free && m_GachaType == 1 && GameApp.Instance.SelfData.FreeGeneralTicket > 0)
                {
                    GameApp.Instance.SelfData.FreeGeneralTicket -= 1;
                }
            }
            return true;
        }
    }
}
