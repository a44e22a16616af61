/*
 * Reports a watched ad to activity/showUnityAdsResult, sending _enterPageIdx as "enterPageIdx". On
 * a true "result" it reads the new gold and watch counts, optionally a reward card, and then
 * overwrites SelfData's GoldCoin and WatchUnityAdsTimes.
 */
using UnityEngine;
using GLib;

namespace Game
{
    public class ShowUnityAdsResult : WebMsg
    {
        public int _enterPageIdx = 0;
        public bool _result = false;
        public Card _rewardCard;

        public ShowUnityAdsResult() : base("activity/showUnityAdsResult", null) { }

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("enterPageIdx", ref _enterPageIdx);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                if (_result)
                {
                    int goldCoin = 0;
                    int watchAdsTime = 0;

                    // Both values are absolute: they replace SelfData's values rather than add to
                    // them.
                    serializer.Serialize("goldCoin", ref goldCoin);
                    serializer.Serialize("watchAdsTime", ref watchAdsTime);

                    // A card is read only when the first free gift setting is 2 (a card); otherwise
                    // _rewardCard stays null.
                    if (GameSettings.Instance.FreeGiftSet(0) == 2)
                    {
                        JSONObject j = new JSONObject();
                        serializer.Serialize("rewardCard", ref j);
                        // A separate reader wraps the "rewardCard" object so SerializeCard can
                        // parse it like any other card.
                        GUtJsSerializer reader = new GUtJsSerializeRead(j);
                        _rewardCard = MsgHelper.SerializeCard(reader);
                    }

                    // These are set only after the card step, so an exception while reading the
                    // card leaves the old values in place.
                    GameApp.Instance.SelfData.GoldCoin = goldCoin;
                    GameApp.Instance.SelfData.WatchUnityAdsTimes = watchAdsTime;
                }
            }
            return true;
        }
    }
}
