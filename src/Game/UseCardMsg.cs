/*
 * Applies a card to a target card through card/useCard, using one of two request shapes picked by
 * m_ApiVersion. Version 0 sends a single used card ID and an amount, and any other version sends
 * an array of used amounts. The reply is parsed according to the same m_ApiVersion, so it must be
 * left unchanged between writing the request and reading the answer. Versions other than 0 and 1
 * read only the result flag.
 */
using System;

namespace Game
{
    public class UseCardMsg : WebMsg
    {

        #region 数据
        public string m_TargetCardID = string.Empty; // 被使用牌的ID
        public string m_UsedCardID = string.Empty; // 使用的牌的ID
        public int m_ApiVersion; // 强化接口版本
        #endregion

        #region 输入
        public int m_Amount; // 使用消耗品的数量
        public int[] m_UsedAmountList; // 消耗品的数量数组
        public CardType m_CardType = CardType.Item; // 被使用牌的类型
        #endregion

        #region 输出
        public Card m_TargetCard; // 被使用牌的更新信息
        public bool m_Result; // 是否成功
        public string m_Type = "SilverCoin"; // 是消耗的硬币类型，"GoldCoin"表示金币，"SilverCoin"表示银币
        public float m_ExpRatio = 1f;
        #endregion

        public UseCardMsg() : base("card/useCard") { }
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

                serializer.Serialize("api_version", ref m_ApiVersion);
                // use_type is the CardType enum value as an int, which is Item unless m_CardType
                // is changed.
                if (m_ApiVersion == 0)
                {
                    serializer.Serialize("card_id", ref m_TargetCardID);
                    serializer.Serialize("use_card_id", ref m_UsedCardID);
                    serializer.Serialize("amount", ref m_Amount);
                    int useType = (int)m_CardType;
                    serializer.Serialize("use_type", ref useType);
                }
                else
                {
                    serializer.Serialize("card_id", ref m_TargetCardID);
                    JSONObject usedAmountList = new JSONObject(JSONObject.Type.ARRAY);
                    // m_UsedAmountList must be set before writing in this shape, because foreach
                    // over a null array throws NullReferenceException.
                    foreach (var value in this.m_UsedAmountList)
                    {
                        usedAmountList.AddField(value);
                    }
                    serializer.Serialize("used_amount_list", ref usedAmountList);

                    int useType = (int)m_CardType;
                    serializer.Serialize("use_type", ref useType);
                }

            }
            else
            {
                serializer.Serialize("result", ref m_Result);
                if (m_ApiVersion == 0)
                {
                    // m_ExpRatio is set to 1 before expRatio is read. targetCard comes as a JSON
                    // object, and m_TargetCard stays null unless that read returns true.
                    m_ExpRatio = 1f;
                    serializer.Serialize("expRatio", ref m_ExpRatio);
                    JSONObject jsTargetCard = new JSONObject(JSONObject.Type.OBJECT);
                    m_TargetCard = null;
                    if (serializer.Serialize("targetCard", ref jsTargetCard))
                    {
                        GLib.GUtJsSerializeRead js = new GLib.GUtJsSerializeRead(jsTargetCard);
                        m_TargetCard = Game.MsgHelper.SerializeCard(js);
                    }
                }
                else if (m_ApiVersion == 1)
                {
                    // Version 1 receives targetCard as a string of JSON text, which is parsed into
                    // a JSONObject before it becomes a Card.
                    string jsTargetCard = string.Empty;
                    m_TargetCard = null;
                    if (serializer.Serialize("targetCard", ref jsTargetCard))
                    {
                        JSONObject jsonObj = new JSONObject(jsTargetCard,true);
                        GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead();
                        reader.JsonData = jsonObj;
                        m_TargetCard = Game.MsgHelper.SerializeCard(reader);
                    }
                    JSONObject jsUsedAmountList = new JSONObject(JSONObject.Type.ARRAY);
                    if (serializer.Serialize("used_amount_list", ref jsUsedAmountList))
                    {
                        // The array that was sent is replaced by one sized to the reply, so a
                        // reply of [2, 0, 5] gives a three-element array holding 2, 0 and 5.
                        m_UsedAmountList = new int[jsUsedAmountList.list.Count];
                        for (int i = 0; i < m_UsedAmountList.Length; ++i)
                        {
                            m_UsedAmountList[i] = (int)jsUsedAmountList[i].n;
                        }
                    }
                }
                
            }
            return true;
        }
    }
}
