/*
 * Raises a shield card's star tier by using up one other card. On a true "result", the used card
 * leaves CardAlbum, the shield's level resets to 1, its SurpassTimes goes up by one, and the
 * silver balance is set from the response.
 */
using System.Collections.Generic;
using GLib;
namespace Game
{
    public class UpStarShield : WebMsg
    {
        public bool _result = false;
        public string _generalid = string.Empty;
        public string _shieldid = string.Empty;
        public int _shieldidx;

        public string _selectID = string.Empty;
        public UpStarShield()
            : base("card/upStarShield", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("generalid", ref _generalid);
                serializer.Serialize("shieldid", ref _shieldid);
                serializer.Serialize("shieldidx", ref _shieldidx);
                serializer.Serialize("selectid", ref _selectID);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                if (_result)
                {
                    int silver = 0;

                    GameApp.Instance.SelfData.CardAlbum.Remove(_selectID);

                    // Level and SurpassTimes are updated locally rather than read from the
                    // response: a shield at SurpassTimes 2 and level 30 becomes SurpassTimes 3 and
                    // level 1. _selectID must differ from _shieldid, because the shield is looked
                    // up after the removal.
                    GameApp.Instance.SelfData.CardAlbum[_shieldid].Level = 1;
                    GameApp.Instance.SelfData.CardAlbum[_shieldid].SurpassTimes++;

                    serializer.Serialize("silver", ref silver);
                    GameApp.Instance.SelfData.SilverCoin = silver;
                }
            }
            return true;
        }
    }
}
