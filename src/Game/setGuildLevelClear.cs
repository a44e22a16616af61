/*
 * Sends _levelid as "levelid" to the guild/setguildlevelclear path, then reads an integer "error"
 * and a boolean "result". No player data is changed by this message.
 */
using UnityEngine;
using GLib;

namespace Game
{
    public class setGuildLevelClear : WebMsg
    {
        public int _levelid;
        public int _error;
        public bool _result = false;
        public setGuildLevelClear()
            : base("guild/setguildlevelclear", null)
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
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }

}
