/*
 * Sends _groupid as "groupid" to guild/startlevelgroup and reads a boolean "result" and an integer
 * "error". It has the same shape as ResetLevelGroup with a different path and changes no player
 * data itself.
 */
using UnityEngine;
using GLib;

namespace Game
{
    public class StartLevelGroup : WebMsg
    {
        public int _groupid;
        public bool _result = false;
        public int _error;
        public StartLevelGroup()
            : base("guild/startlevelgroup", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("groupid", ref _groupid);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("error", ref _error);
            }
            
            return true;
        }
    }

}
