/*
 * Sends the pvp/use_Buff request with a buff ID and a target card ID. It then reads the usetimes
 * count and the use flag from the reply into m_Usetimes and m_Use.
 */
namespace Game
{
    public class ExpeditionUseBuff : WebMsg
    {
        #region 输入
        public int m_buff_id;
        public string m_TargetCardID = string.Empty;//使用物的对象卡牌ID
        #endregion

        /// <summary>
        /// These output fields are filled only by the read branch of Serialize.
        /// </summary>
        public int m_Usetimes;
        public bool m_Use;
        
        public ExpeditionUseBuff() : base("pvp/use_Buff") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("buff_id", ref m_buff_id);
                serializer.Serialize("target_id", ref m_TargetCardID);
            }
            else
            {
                serializer.Serialize("usetimes", ref m_Usetimes);
                serializer.Serialize("use", ref m_Use);
            }
            return true;
        }
    }
}
