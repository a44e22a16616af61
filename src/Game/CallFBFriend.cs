/*
 * Sends a list of id strings to the player/callFBFriend path and turns the server's reply into a
 * flag. In write mode Serialize packs _id into a JSON array under "idlist". In read mode it keeps
 * the raw "result" string and sets _result only when that string is exactly "OK".
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
    public class CallFBFriend : WebMsg
    {
        public bool _result = false;
        public List<string> _id = new List<string>();
        public string _serverResult = string.Empty;
        public CallFBFriend()
            : base("player/callFBFriend", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                JSONObject IDList = new JSONObject(JSONObject.Type.ARRAY);
                // An empty _id list still sends "idlist", as an empty array.
                _id.ForEach((x) =>
                    {
                        IDList.AddField(x);
                    }
                );
                serializer.Serialize("idlist", ref IDList);
            }
            else
            {
                serializer.Serialize("result", ref _serverResult);
                if (_serverResult == "OK")
                {
                    _result = true;
                }
            }
            return true;
        }
    }
}
