/*
 * Collects card IDs and their Valuable flags through AddCard and sends them to
 * card/updateValuableCard as two arrays matched by index. The read branch appends the reply's
 * cardids and values to the same two lists.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public class UpdateValuableCardsMsg : WebMsg
    {
        #region 数据
        public List<string> m_CardIDs; // 批量处理的卡牌的ID数组
        public List<bool> m_Values; //批量处理的卡牌的锁定状态
        #endregion

        public UpdateValuableCardsMsg() : base("card/updateValuableCard") 
        {
            m_CardIDs = new List<string>();
            m_Values = new List<bool>();
        }

        /// <summary>
        /// Adds the card's ID and Valuable flag together so the two lists stay the same length.
        /// Once 25 IDs are held, it adds nothing and returns false.
        /// </summary>
        public bool AddCard(Card card)
        {
            if (m_CardIDs.Count < 25)
            {
                m_CardIDs.Add(card.ID);
                m_Values.Add(card.Valuable);
                return true;
            }
            return false;
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                JSONObject jsCardID = new JSONObject();
                m_CardIDs.ForEach(i => { jsCardID.AddField(i); });
                serializer.Serialize("cardids", ref jsCardID);

                JSONObject jsValuse = new JSONObject();
                m_Values.ForEach(i => { jsValuse.AddField(i); });
                serializer.Serialize("values", ref jsValuse);
            }
            else
            {
                // The lists are not cleared first. After adding 3 cards and reading a reply of 3,
                // each list holds 6 entries, with the sent ones first.
                JSONObject jsCardID = new JSONObject();
                serializer.Serialize("cardids", ref jsCardID);
                foreach(var jsCard in jsCardID.list)
                {
                    m_CardIDs.Add(jsCard.str);
                }

                JSONObject jsValues = new JSONObject();
                serializer.Serialize("values", ref jsValues);
                foreach (var jsValue in jsValues.list)
                {
                    m_Values.Add(jsValue.b);
                }
            }
            return true;
        }

    }
}
