/*
 * Sends player/rename with the requested name and reads two error strings and the resulting name.
 * The gold and times values are read only when a name came back.
 */
using GLib;

namespace Game
{
    public class PlayerRenameMsg : WebMsg
    {
        #region 输入
        public string m_inName = string.Empty;
        #endregion
        #region 输出
        public string m_Error1 = string.Empty;
        public string m_Error2 = string.Empty;
        public string m_outName = string.Empty;
        public int m_GoldCoin = -1;
        public int m_Times = -1;
        #endregion

        public PlayerRenameMsg() : base("player/rename") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("name", ref m_inName);
            }
            else
            {
                serializer.Serialize("error1", ref m_Error1);
                serializer.Serialize("error2", ref m_Error2);
                serializer.Serialize("newname", ref m_outName);
                // An empty newname leaves m_GoldCoin and m_Times at their starting -1. Otherwise
                // the name is passed through HexUTF8Decode and both values are read.
                if (string.Empty != m_outName)
                {
					m_outName = GUtJsSerializeRead.HexUTF8Decode(m_outName);
                    serializer.Serialize("goldCoin", ref m_GoldCoin);
                    serializer.Serialize("times", ref m_Times);
                }
            }

            return true;
        }
    }
}
