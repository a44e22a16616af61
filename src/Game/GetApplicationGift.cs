/*
 * Fetches the application gift list from guild/getapplicationgift. The request has no fields. The
 * response's "error" code, the raw "applicationgiftlist" JSON and the boolean "result" are stored
 * as read, and the list is not parsed here.
 */
using UnityEngine;
using GLib;
namespace Game
{
    public class GetApplicationGift : WebMsg
    {
        public JSONObject _giftlist = null;
        public bool _result = false;
        public int _error;

        public GetApplicationGift()
            : base("guild/getapplicationgift", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("applicationgiftlist", ref _giftlist);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }
}
