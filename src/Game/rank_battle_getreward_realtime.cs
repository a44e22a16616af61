/*
 * Asks pvp/rank_battle_getreward_realtime with no parameters and unpacks the reply's reward object
 * into coin and point counts plus a list of reward cards. The rewardid, selfclass and result
 * fields are read alongside it.
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
    public class rank_battle_getreward_realtime : WebMsg
    {
        #region output
        public bool _result = false;
        public JSONObject _reward;
        public int _selfclass = 0;
        public int _rewardid = 0;
        public int _goldcoin = 0;
        public int _silvercoin = 0;
        public int _PVPPoint = 0;
        public int _ExperditionPoint = 0;
        public int _MoneyPoint = 0;
        public int _RealtimeCoin = 0;
        public int _Realtimepoint = 0;

        public List<Card> _rewardlist = new List<Card>();
        #endregion

        public rank_battle_getreward_realtime() : base("pvp/rank_battle_getreward_realtime") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                
            }
            else
            {
                serializer.Serialize("reward", ref _reward);
                serializer.Serialize("rewardid", ref _rewardid);
                serializer.Serialize("selfclass", ref _selfclass);
                
                // Each count is read as the field's long value and narrowed to int.
                _goldcoin = (int)_reward.GetField("rewardgold").l;
                _silvercoin = (int)_reward.GetField("rewardcoin").l;
                _PVPPoint = (int)_reward.GetField("pvppoint").l;
                _ExperditionPoint = (int)_reward.GetField("experditionpoint").l;
                _MoneyPoint = (int)_reward.GetField("money").l;
                _RealtimeCoin = (int)_reward.GetField("realtimecoin").l;
                _Realtimepoint = (int)_reward.GetField("realtimepoint").l;

                // rewarditem is walked as a list and null cards are skipped. _rewardlist is
                // appended to rather than rebuilt, so reading a second reply adds to the earlier
                // cards.
                JSONObject equipment = _reward.GetField("rewarditem");
                GUtJsSerializeRead js = new GUtJsSerializeRead();
                for (int i = 0; i < equipment.list.Count; i++)
                {
                    js.JsonData = equipment.list[i];
                    Game.Card card = Game.MsgHelper.SerializeCard(js);
                    if (null != card)
                    {
                        _rewardlist.Add(card);
                    }
                }

                // result is read only after the reward has been unpacked.
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }
}
