/*
 * Requests the damage list for one guild level, sending _levelid as "levelid". The response's
 * "error" code, the raw "damagelist" and "member" JSON and the boolean "result" are stored
 * unparsed. Callers check _result and _error before reading the JSON fields.
 */
using UnityEngine;
using GLib;

namespace Game
{
    public class getGuildLevelDamageList : WebMsg
    {
        public int _levelid;
        public int _error;
        public JSONObject _damagelist;
        public JSONObject _member;
        public bool _result = false;

        public getGuildLevelDamageList()
            : base("guild/getguildleveldamagelist", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("levelid", ref _levelid);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("damagelist", ref _damagelist);
                serializer.Serialize("member", ref _member);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }
}
