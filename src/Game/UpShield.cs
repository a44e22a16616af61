/*
 * Levels up a shield card by using up other cards. The request sends the general, shield and slot,
 * plus the material ids as a JSON array. On success, the materials are removed from CardAlbum. The
 * shield's level, its experience and the silver balance are then replaced with the response
 * values.
 */
using System.Collections.Generic;
using GLib;
namespace Game
{
    public class UpShield : WebMsg
    {
        public bool _result = false;
        public string _generalid = string.Empty;
        public string _shieldid = string.Empty;
        public int _shieldidx;
        public List<string> _selectidlist = new List<string>();

        public UpShield()
            : base("card/upShield", null)
        {
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("generalid", ref _generalid);
                serializer.Serialize("shieldid", ref _shieldid);
                serializer.Serialize("shieldidx", ref _shieldidx);

                JSONObject selectIDList = new JSONObject(JSONObject.Type.ARRAY);

                _selectidlist.ForEach((x) =>
                {
                    selectIDList.AddField(x);
                });

                // This key is sent exactly as "_selectidlist", underscore included, unlike the
                // other keys.
                serializer.Serialize("_selectidlist", ref selectIDList);
            }
            else
            {
                serializer.Serialize("result", ref _result);
                if (_result)
                {
                    // _shieldid must not appear in _selectidlist, because the shield is looked up
                    // in CardAlbum after the materials are removed.
                    for (int i = 0; i < _selectidlist.Count; i++)
                    {
                        GameApp.Instance.SelfData.CardAlbum.Remove(_selectidlist[i]);
                    }

                    int lv = 0;
                    int exp = 0;
                    int silver = 0;
                    serializer.Serialize("lv", ref lv);
                    serializer.Serialize("exp", ref exp);
                    serializer.Serialize("silver", ref silver);

                    GameApp.Instance.SelfData.CardAlbum[_shieldid].Level = lv;
                    GameApp.Instance.SelfData.CardAlbum[_shieldid].Exp = exp;
                    // silver is the new balance, not a cost to subtract.
                    GameApp.Instance.SelfData.SilverCoin = silver;
                }
            }
            return true;
        }
    }
}
