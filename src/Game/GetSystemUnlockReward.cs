/*
 * Two messages for system unlock rewards. On success each one records the claim in the player's
 * systemUnlock attributes and reads the granted cards. Both reuse the request's _id (and _idx)
 * when reading the response, so the same instance must be used for writing and reading. Cards are
 * built with MsgHelper.SerializeCard, and null results are skipped.
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
    public class GetSystemUnlockReward : WebMsg
    {
        public int _id;
        public bool _result = false;
        public List<Card> cards;

        public GetSystemUnlockReward()
            : base("activity/get_systemunlock_reward", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("id", ref _id);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                if (_result)
                {
                    // The attribute key packs the unlock id with a slot number: _id 7 gives key
                    // 701.
                    GameApp.Instance.SelfData.SetAttrValue(PlayerData.PlayerAttr.Kind.systemUnlock, _id * 100 + 1, 1);
                    JSONObject cardsJson = new JSONObject(JSONObject.Type.ARRAY);
                    serializer.Serialize("cards", ref cardsJson);

                    // cards stays null when _result is false.
                    cards = new List<Card>(cardsJson.list.Count);
                    GUtJsSerializeRead reader = new GUtJsSerializeRead();
                    foreach (JSONObject one in cardsJson.list)
                    {
                        reader.JsonData = one;
                        Card card = MsgHelper.SerializeCard(reader);
                        if (card != null)
                        {
                            cards.Add(card);
                        }
                    }
                }
            }
            return true;
        }
    }

    public class BuySystemUnlockItem : WebMsg
    {
        public int _id;
        public int _idx;
        public bool _result = false;
        public List<Card> cards;

        public BuySystemUnlockItem()
            : base("activity/buy_systemunlock_item", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("id", ref _id);
                serializer.Serialize("idx", ref _idx);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                if (_result)
                {
                    // Keys here start at _id * 100 + 2. With _id 7, _idx 0 gives 702 and _idx 1
                    // gives 703, next to the 701 written by GetSystemUnlockReward. An _idx up to
                    // 97 stays below the next id's 801.
                    GameApp.Instance.SelfData.SetAttrValue(PlayerData.PlayerAttr.Kind.systemUnlock, _id * 100 + 2 + _idx, 1);
                    JSONObject cardsJson = new JSONObject(JSONObject.Type.ARRAY);
                    serializer.Serialize("cards", ref cardsJson);

                    cards = new List<Card>(cardsJson.list.Count);
                    GUtJsSerializeRead reader = new GUtJsSerializeRead();
                    foreach (JSONObject one in cardsJson.list)
                    {
                        reader.JsonData = one;
                        Card card = MsgHelper.SerializeCard(reader);
                        if (card != null)
                        {
                            cards.Add(card);
                        }
                    }
                }
            }
            return true;
        }
    }
}
