/*
 * Sends pvp/rank_battle_giveup_realtime with no parameters and reads only the result flag from the
 * reply into _result.
 */
namespace Game
{
    public class rank_battle_giveup_realtime : WebMsg
    {
        #region output
        public bool _result = false;
        #endregion

        public rank_battle_giveup_realtime() : base("pvp/rank_battle_giveup_realtime") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
                serializer.Serialize("result", ref _result);
            }

            return true;
        }
    }
}
