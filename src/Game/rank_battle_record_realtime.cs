/*
 * Asks pvp/rank_battle_record_realtime with no parameters and splits each record entry into three
 * index-matched lists. These hold the Account name, the Target name and the Win value.
 */
using System;
using System.Collections.Generic;
using GLib;

namespace Game
{
    public class rank_battle_record_realtime: WebMsg
    {
        #region output
        public JSONObject _record;
        public List<String> _playerA = null;
        public List<String> _playerB = null;
        public List<Int32> _Win = null;
        public bool _result = false;
        #endregion

        public rank_battle_record_realtime() : base("pvp/rank_battle_record_realtime") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                
            }
            else
            {
                serializer.Serialize("record", ref _record);
                // The lists are rebuilt on each read, so results from an earlier read are dropped.
                _playerA = new List<string>();
                _playerB = new List<string>();
                _Win = new List<Int32>();
                for (int i = 0; i < _record.list.Count; ++i )
                {
                    JSONObject item = _record.list[i];
                    // Both names pass through HexUTF8Decode, and Win is read as a long and
                    // narrowed to int.
                    _playerA.Add(GUtJsSerializeRead.HexUTF8Decode(item.GetField("Account").str));
                    _playerB.Add(GUtJsSerializeRead.HexUTF8Decode(item.GetField("Target").str));
                    _Win.Add((int)item.GetField("Win").l);
                }

                serializer.Serialize("result", ref _result);
            }


            return true;
        }
    }
}
