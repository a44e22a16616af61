/*
 * Uses the same pvp/get_nowlevel route as GetPvpExpeditionNowLevel but reads more fields. It
 * pushes three of them into shared state: SelfData.ExpeditionLevel, SelfData.ContinueRealTimePvp
 * and Pvp.HasSeason.
 */
namespace Game
{
    public class GetPvpNowState : WebMsg
    {
        public int _expedition_clearlevel;
        public int _realtime_onchallenge;
        public int _realtime_onseason;
        public JSONObject _escortEndTimeTime;
        public bool _result;
        public GetPvpNowState() : base("pvp/get_nowlevel") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("expedition_clearlevel", ref _expedition_clearlevel);
                serializer.Serialize("realtime_onchallenge", ref _realtime_onchallenge);
                serializer.Serialize("realtime_onseason", ref _realtime_onseason);
                serializer.Serialize("escort_endtime", ref _escortEndTimeTime);
                GameApp.Instance.SelfData.ExpeditionLevel = _expedition_clearlevel;
                // Counts become flags, and any positive value sets true, so 0 gives false and 3
                // gives true. escort_endtime stays a raw JSONObject.
                GameApp.Instance.SelfData.ContinueRealTimePvp = _realtime_onchallenge > 0;
                Pvp.HasSeason = _realtime_onseason > 0;
            }
            return true;
        }
    }
}
