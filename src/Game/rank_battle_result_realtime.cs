/*
 * Sends the _win value as win to pvp/rank_battle_result_realtime and reads back a result flag into
 * _result.
 */
using System;

namespace Game
{
    public class rank_battle_result_realtime: WebMsg
    {
        #region data
        #endregion

        #region input
        public Int32 _win = 0;
        #endregion

        #region output
        public bool _result = false;
        #endregion

        public rank_battle_result_realtime() : base("pvp/rank_battle_result_realtime") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("win", ref _win);
            }
            else
            {
                serializer.Serialize("result", ref _result);
            }

            return true;
        }
    }
}
