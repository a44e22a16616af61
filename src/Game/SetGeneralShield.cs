/*
 * Puts a shield card on a general card. The request sends both card ids and the slot index. On a
 * true "result", the same fields are used to update SelfData.CardAlbum locally.
 */
using GLib;
namespace Game
{
    public class SetGeneralShield : WebMsg
    {
        public bool _result = false;
        public string _generalid = string.Empty;
        public string _shieldid = string.Empty;
        public int _shieldidx;

        public SetGeneralShield()
            : base("card/setGeneralShield", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("generalid", ref _generalid);
                serializer.Serialize("shieldid", ref _shieldid);
                serializer.Serialize("shieldidx", ref _shieldidx);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                if (_result)
                {
                    // Both sides of the link are written: the general's ShieldList slot gets the
                    // shield id, and the shield's OwnerID gets the general id. _shieldidx must be
                    // a valid index into ShieldList.
                    GameApp.Instance.SelfData.CardAlbum[_generalid].ShieldList[_shieldidx] = _shieldid;
                    GameApp.Instance.SelfData.CardAlbum[_shieldid].OwnerID = _generalid;

                }
            }
            return true;
        }
    }
}
