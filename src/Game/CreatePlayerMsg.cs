/*
 * Sends the player/createPlayer request with a name, a type and an init type, and reads two error
 * strings from the reply into m_Error1 and m_Error2.
 */
namespace Game
{
    public class CreatePlayerMsg : WebMsg
    {
        #region 输入
        public string m_Username = string.Empty;
        public int m_Type;
        public string m_InitType;
        #endregion
        #region 输出
        public string m_Error1 = string.Empty;
        public string m_Error2 = string.Empty;
        #endregion

        public CreatePlayerMsg() : base("player/createPlayer") 
        {
            // Every new message asks for the PlayerInitialData init type unless the caller changes
            // m_InitType before it is sent.
            m_InitType = "PlayerInitialData";
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("name", ref m_Username);
                serializer.Serialize("type", ref m_Type);
                serializer.Serialize("initType", ref m_InitType);
            }
            else
            {
                serializer.Serialize("error1", ref m_Error1);
                serializer.Serialize("error2", ref m_Error2);
            }

            return true;
        }
    }
}
