/*
 * Sends guild/leaveguild with no fields and reads the player's guild member data from
 * "selfmember", along with "error" and "result".
 */
using UnityEngine;
using GLib;
namespace Game
{
    public class LeaveGuild : WebMsg
    {
        public int _error;
        public bool _result = false;
        public JSONObject _selfmember;
        public LeaveGuild():base("guild/leaveguild", null)
        {            
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
               
            }
            else
            {
                serializer.Serialize("selfmember", ref _selfmember);
                // The member data is applied to SelfData before "error" and "result" are read, so
                // it is applied whatever the result says.
                GameApp.Instance.SelfData.DeserializeGuildMemberFromJson(_selfmember);
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }
}
