/*
 * Sends _groupid as "groupid" to guild/resetlevelgroup and reads back a boolean "result" and an
 * integer "error". The message itself changes no player data.
 */
using UnityEngine;
using GLib;

namespace Game
{
    public class ResetLevelGroup : WebMsg
    {
        public int _groupid;
        public bool _result = false;
        public int _error;
        public ResetLevelGroup()
            : base("guild/resetlevelgroup", null)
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
