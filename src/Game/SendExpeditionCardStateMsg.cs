/*
 * Reports an expedition battle to pvp/set_expedition_battle_state. It sends card IDs, card info
 * IDs, current and maximum states, opponent IDs and HP, the level, the kill count and the max
 * combo. Each list goes out as its own JSON array in list order, so matching entries share an
 * index across arrays. The reply rewrites m_Level and fills the silver and expedition point
 * outputs.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public class SendExpeditionCardStateMsg : WebMsg
    {
        #region data
        public List<string> m_CardID = new List<string>();//我方敌方的CardID用比较容纳
        public List<int> m_CardInfoID = new List<int>();
        public List<int> m_State = new List<int>();
        public List<int> m_MaxState = new List<int>();
        public List<string> m_OpponentsID = new List<string>();
        public List<int> m_OpponentsHp = new List<int>();
        public List<int> m_OpponentsMaxHp = new List<int>();
        #endregion

        #region input
        /// <summary>
        /// Sent as level; the reply's level field then overwrites it.
        /// </summary>
        public int m_Level = 1;
        public int m_killCount;          //击杀数
        public int m_maxCombo;           //最大连击数
        #endregion

        #region output
        public int m_silver;             //返回的银币
        public int m_expeditionpoint;    //返回远征点数
        #endregion
        public SendExpeditionCardStateMsg() : base("pvp/set_expedition_battle_state") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                JSONObject JCardID = new JSONObject(JSONObject.Type.ARRAY);
                JSONObject JCardInfoID = new JSONObject(JSONObject.Type.ARRAY);
                JSONObject JState = new JSONObject(JSONObject.Type.ARRAY);
                JSONObject JMaxState = new JSONObject(JSONObject.Type.ARRAY);
                JSONObject JOpponentsID = new JSONObject(JSONObject.Type.ARRAY);
                JSONObject JOpponentsHp = new JSONObject(JSONObject.Type.ARRAY);

                // The lists start empty rather than null, so an instance with nothing added sends
                // six empty arrays.
                m_CardID.ForEach(x => JCardID.AddField(x));
                m_CardInfoID.ForEach(x => JCardInfoID.AddField(x));
                m_State.ForEach(x => JState.AddField(x));
                m_MaxState.ForEach(x => JMaxState.AddField(x));
                m_OpponentsID.ForEach(x => JOpponentsID.AddField(x));
                m_OpponentsHp.ForEach(x => JOpponentsHp.AddField(x));

                serializer.Serialize("cardID", ref JCardID);
                serializer.Serialize("cardInfoID", ref JCardInfoID);
                serializer.Serialize("state", ref JState);
                serializer.Serialize("maxState", ref JMaxState);
                serializer.Serialize("opponentsID", ref JOpponentsID);
                serializer.Serialize("opponentsHp", ref JOpponentsHp);
                serializer.Serialize("level", ref m_Level);

                serializer.Serialize("killCount", ref m_killCount);
                serializer.Serialize("maxCombo", ref m_maxCombo);
            }
            else
            {
                // The reply reads level back into the field the request used. silver and
                // expeditionpoint fill m_silver and m_expeditionpoint.
                serializer.Serialize("level", ref m_Level);
                serializer.Serialize("silver", ref m_silver);
                serializer.Serialize("expeditionpoint", ref m_expeditionpoint);
            }


            return true;
        }
    }
}
