/*
 * Asks guild/getapplicationgiftinfo about one gift, sending _giftid as "giftid". The response's
 * "error" code, the raw "applicationgiftinfo" JSON object and the boolean "result" are copied into
 * fields unparsed. Callers read _applicationgiftinfo themselves after checking _result and _error.
 */
using UnityEngine;
using GLib;

namespace Game
{
    public class GetApplicationGiftInfo : WebMsg
    {
        public int _giftid;
        public int _error;
        public JSONObject _applicationgiftinfo;
        public bool _result = false;
        public GetApplicationGiftInfo()
            : base("guild/getapplicationgiftinfo", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("giftid", ref _giftid);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("applicationgiftinfo", ref _applicationgiftinfo);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }
}
