/*
 * Sends a Facebook id string to player/registerFBid. The response's "result" string sets _result
 * only when it is exactly "OK", and "mid" is read into _msgID whatever the result.
 */
using GLib;

namespace Game
{
    public class RegisterFBID : WebMsg
    {
        public bool _result = false;
        public string _id = string.Empty;
        public string _serverResult = string.Empty;
        public int _msgID;
        public RegisterFBID()
            :base("player/registerFBid",null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("fbid", ref _id);
            }else
            {
                serializer.Serialize("result", ref _serverResult);
                serializer.Serialize("mid", ref _msgID);
                if (_serverResult == "OK")
                {
                    _result = true;
                }
            }
            return true;
        }

    }
}
