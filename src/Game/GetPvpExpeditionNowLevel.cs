/*
 * Asks pvp/get_nowlevel with no parameters and copies the reply's clearlevel into the shared
 * player data.
 */
namespace Game
{
    public class GetPvpExpeditionNowLevel : WebMsg
    {
        public int _clearlevel;
        public bool _result;
        public GetPvpExpeditionNowLevel() : base("pvp/get_nowlevel") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("clearlevel", ref _clearlevel);
                // The level is stored in SelfData even when result is false.
                GameApp.Instance.SelfData.ExpeditionLevel = _clearlevel;
            }
            return true;
        }
    }
}
