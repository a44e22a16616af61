/*
 * Takes a shield card off a general card. The request sends both ids and the slot index. On
 * success, the CardAlbum link is cleared on both cards and one unshield ticket is spent.
 */
using GLib;
namespace Game
{
    public class UnloadGeneralShield : WebMsg
    {
        public bool _result = false;
        public string _generalid = string.Empty;
        public string _shieldid = string.Empty;
        public int _shieldidx;

        public UnloadGeneralShield()
            : base("card/unloadGeneralShield", null)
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
                    // The slot becomes an empty string rather than being removed, so ShieldList
                    // keeps its length and the other slots keep their indices.
                    GameApp.Instance.SelfData.CardAlbum[_generalid].ShieldList[_shieldidx] = string.Empty;
                    GameApp.Instance.SelfData.CardAlbum[_shieldid].OwnerID = string.Empty;


                    // The ticket count never goes below zero: at 0 nothing is subtracted.
                    if (GameApp.Instance.SelfData.UnShieldTicket > 0)
                    {
                        GameApp.Instance.SelfData.UnShieldTicket--;
                    }

                }
            }
            return true;
        }
    }
}
