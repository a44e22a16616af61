/*
 * Fetches guild level group data from guild/getlevelgroupdata with an empty request. The
 * response's boolean "result", integer "error" and raw "leveldata" JSON are stored unparsed, so
 * the caller interprets _levleData.
 */
using UnityEngine;
using GLib;
namespace Game
{
    public class GetLevelGroupData : WebMsg
    {
        public bool _result = false;
        public int _error;
        public JSONObject _levleData;
        public GetLevelGroupData() : base("guild/getlevelgroupdata", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("error", ref _error);
                serializer.Serialize("leveldata", ref _levleData);
                
            }
            return true;
        }
    }
}
