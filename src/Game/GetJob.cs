/*
 * Reads the player's guild job from guild/getjob. The request has no fields. The response's
 * integer "job" is cast to GuildJob, and an integer with no named GuildJob member is still stored
 * unchanged.
 */
using GLib;

namespace Game
{
    public class GetJob : WebMsg
    {
        public bool _result = false;
        public GuildJob _job;
        public GetJob():base("guild/getjob",null)
        {
            
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                int gj = 0;
                serializer.Serialize("job", ref gj);
                _job = (GuildJob)gj;
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }
}
