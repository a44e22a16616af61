/*
 * Asks the server for the king-be-fall activity. The request carries no fields, and the reply's
 * result flag and kingbefall_event object are stored as-is in public fields.
 */
using GLib;

// ============================================//
//                  魔王讨伐                 //
// ==========================================//
namespace Game
{
    // 活动获取信息
    public class GetKingBeFallDataMsg : WebMsg
    {
        public GetKingBeFallDataMsg() : base("activity/get_kingbefall_data"){ } // 传输至服务器匹配value参数，此处指明服务器action

        public bool result;
        public JSONObject kingBeFallEvent;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            // Write mode sends nothing, because the action alone identifies the query.
            if (serializer.WriteMode)
            {

            }
            else
            {
                serializer.Serialize("result", ref result);
                serializer.Serialize("kingbefall_event", ref kingBeFallEvent);
            }
            return true;
        }
    }
}
