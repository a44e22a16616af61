/*
 * Sends player/validateName with the name and reads result, error1 and error2 from the reply.
 * Serialize's read branch is empty, and the reply fields are read in Read.
 */
namespace Game
{
    public class ValidateNameMsg : WebMsg
    {
        #region 输入
        public string m_Username = string.Empty;
        #endregion
        #region 输出
        public bool m_Result;
        public string m_Error1 = string.Empty;
        public string m_Error2 = string.Empty;
        #endregion

        public ValidateNameMsg() : base("player/validateName") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("name", ref m_Username);
            }
            else
            {
                
            }

            return true;
        }

        public override bool UseJsonValue
        {
            get
            {
                return true;
            }
        }

        public override bool Read(CJsonValue value)
        {
            // The defaults given here are false for result and empty strings for both error
            // fields.
            m_Result = value.Get<bool>("result", false);
            m_Error1 = value.Get<string>("error1",string.Empty);
            m_Error2 = value.Get<string>("error2",string.Empty);
            return true;
        }
    }
}
