/*
 * Sends a gift id and a target id to guild/passguildgift and reads back an integer "error" and a
 * boolean "result". No player data is changed by this message.
 */
using UnityEngine;
using GLib;
namespace Game
{
    public class PassGuildGift : WebMsg
    {
        public long _targetid;
        public int _giftid;
        public int _error;
        public bool _result = false;
        public PassGuildGift()
            : base("guild/passguildgift", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("giftid", ref _giftid);
                serializer.Serialize("targetid", ref _targetid);
            }
            else
            {
                serializer.Serialize("error", ref _error);
                serializer.Serialize("result", ref _result);
            }
            return true;
        }
    }
}
