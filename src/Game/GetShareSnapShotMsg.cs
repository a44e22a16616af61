/*
 * Reports a share to player/sharePIC. The request sends no fields, and the response's boolean
 * "result" is copied into _result.
 */
using GLib;

namespace Game
{
    public class GetShareSnapShotMsg : WebMsg
    {
        public bool _result = false;
        public GetShareSnapShotMsg()
            : base("player/sharePIC", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }
}
