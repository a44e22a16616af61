/*
 * Asks guild/ishaveguild whether the player has a guild, reading "ishaveguild", "result" and
 * "locktime" from an empty request.
 */
using UnityEngine;
using GLib;
namespace Game
{
    public class IsHaveGuild : WebMsg
    {
        public bool _result = false;
        public bool _ishaveguild;
        public long _lockTime = 0;

        public IsHaveGuild():base("guild/ishaveguild", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                serializer.Serialize("ishaveguild", ref _ishaveguild);
                serializer.Serialize("result", ref _result);
                serializer.Serialize("locktime", ref _lockTime);

                if (_lockTime > 0)
                {
                    // "locktime" is in Unix seconds. ToLocalTime treats the Unspecified epoch as
                    // UTC, so 3600 becomes one hour after the epoch, shown in local time. A zero
                    // or negative value leaves the stored time unchanged.
                    GameApp.Instance.SelfData.SelfGuildMember.LockerGuildActivityTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(_lockTime).ToLocalTime();
                }
            }
            return true;
        }
    }
}
