/*
 * Request and response for the level/buylevelchallengecount path: the request carries only GroupID
 * as "groupid", and the response's boolean "result" is read straight into _result.
 */
using GLib;

namespace Game
{
    public class GetActPlaymoreMsg : WebMsg
    {
        public int GroupID;
        public bool _result = false;
        public GetActPlaymoreMsg()
            : base("level/buylevelchallengecount", null) {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode) {
                serializer.Serialize("groupid", ref GroupID);
               
            }else
            {
                serializer.Serialize("result", ref _result);
            }
            return true;
        }

   
    }
}
