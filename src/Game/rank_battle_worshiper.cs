/*
 * Sends pvp/rank_battle_worshiper with a target ID and a north value, both starting at 0, and
 * reads back a result flag into _result.
 */
using GLib;

namespace Game
{
    public class rank_battle_worshiper : WebMsg
    {
        #region input
        public long _targetid = 0;
        public int _north = 0;
        #endregion

        #region output
        public bool _result = false;
        #endregion

        public rank_battle_worshiper() : base("pvp/rank_battle_worshiper") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("targetid", ref _targetid);
                serializer.Serialize("north", ref _north);
            }
            else
            {
                serializer.Serialize("result", ref _result);
            }


            return true;
        }
    }
}
