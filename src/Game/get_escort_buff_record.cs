/*
 * Reads the escort buff record response, which holds a result flag and two lists, player name
 * cards and per-player buff use counts, each wrapped in a JsonTable. The request sends no fields.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;
using GLib;
namespace Game
{
    public class get_escort_buff_record : WebMsg
    {
        public bool _result;
        public JsonTable _playerNameCardTable;
        public JsonTable _recordJTable;

        public get_escort_buff_record()
            : base("pvp/get_escort_buff_record", null)
        {
        }

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("result", ref _result);
                // The serializer's JSON is parsed again as text into a CJsonValue to reach the raw
                // lists; a key that is missing or not a list passes null to JsonTable.
                CJsonValue json = new CJsonValue(serializer.JsonData.ToString());
                List<object> nameCardList = json["playernamecard"] as List<object>;
                _playerNameCardTable = new JsonTable(nameCardList);
                List<object> r = json["playerusebuffcount"] as List<object>;
                _recordJTable = new JsonTable(r);
            }
            return true;
        }
    }
}
