/*
 * Defines three request messages, for the lucky roulette data, the roulette reward and an activity
 * leaderboard, each pairing a server action with Serialize. Write mode sends the request fields,
 * and read mode copies the reply's result flag plus raw JSONObject payloads into public fields.
 * None of these payloads are interpreted here.
 */
using GLib;

// ============================================//
//                  每日转轮                 //
// ==========================================//
namespace Game
{
    // 活动获取信息
    public class GetLuckyRouletteDataMsg : WebMsg
    {
        public GetLuckyRouletteDataMsg() : base("activity/get_luckyroulette_data"){ } // 传输至服务器匹配value参数，此处指明服务器action

        public bool _result;
        public JSONObject _luckyroulette_event;
        public int _roulette_coin;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            // There are no request fields; the action alone selects the data.
            if (serializer.WriteMode)
            {

            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("luckyroulette_event", ref _luckyroulette_event);
                serializer.Serialize("roulette_coin", ref _roulette_coin);
            }
            return true;
        }
    }

    // 活动转盘
    public class GetLuckyRouletteRewardMsg : WebMsg
    {
        public GetLuckyRouletteRewardMsg() : base("activity/get_luckyroulette_reward"){ } // 传输至服务器匹配value参数，此处指明服务器action

        /// <summary>
        /// _activityid and _randomcount are sent to the server; the remaining fields are filled
        /// only from the reply.
        /// </summary>
        public int _activityid;
        public int _randomcount;
        
        public bool _result;
        public JSONObject _reward;
        public bool _winner;
        public int _bonuspool;
        public JSONObject _reward_card_equip;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("activityid", ref _activityid);
                serializer.Serialize("randomcount", ref _randomcount);
            }
            else
            {
                // Reads five reply keys into the fields above, leaving the two JSONObject results
                // unparsed for the caller.
                serializer.Serialize("result", ref _result);
                serializer.Serialize("reward", ref _reward);
                serializer.Serialize("reward_card_equip", ref _reward_card_equip);
                serializer.Serialize("winner", ref _winner);
                serializer.Serialize("bonuspool", ref _bonuspool);
            }
            return true;
        }
    }

    // 活动排行榜数据
    public class GetActivityLeaderboardData : WebMsg
    {
        public GetActivityLeaderboardData() : base("pvp/get_activity_leaderboard_data"){ } // 传输至服务器匹配value参数，此处指明服务器action

        /// <summary>
        /// This is the only request field for the leaderboard; _playerleader and _leaderboarddata
        /// come back as raw JSONObject values.
        /// </summary>
        public int _activity_type;
        public bool _result;
        public JSONObject _playerleader;
        public JSONObject _leaderboarddata;

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("activity_type", ref _activity_type);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                serializer.Serialize("playerleader", ref _playerleader);
                serializer.Serialize("leaderboarddata", ref _leaderboarddata);
            }
            // Each of the three Serialize methods returns true regardless of mode or reply
            // content.
            return true;
        }
    }

}
