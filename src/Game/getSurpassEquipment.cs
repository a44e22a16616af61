/*
 * Sends contact/getsurpassequipment with a target ID and a surpass ID, then reads the equipment
 * object. Each entry becomes a Card stored in friendEquipmentMap under that entry's key.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public class getSurpassEquipment : WebMsg
    {
        #region input
        public long _targetid;
        public String _surpassid = string.Empty;
        #endregion

        #region output
        public JSONObject _equipment;
        public bool _result = false;

        public Dictionary<string, Game.Card> friendEquipmentMap = new Dictionary<string,Game.Card>();
        #endregion

        public getSurpassEquipment() : base("contact/getsurpassequipment") { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("targetid", ref _targetid);
                serializer.Serialize("surpassid", ref _surpassid);
            }
            else
            {
                serializer.Serialize("equipment", ref _equipment);
                serializer.Serialize("result", ref _result);

                GLib.GUtJsSerializeRead js = new GLib.GUtJsSerializeRead();

                // index walks keys in step with list, so each card is paired with its own key. It
                // advances even when a card is skipped, which keeps the later pairs aligned.
                int index = 0;
                // A null equipment field adds nothing to the map.
                if (null != _equipment)
                foreach (JSONObject equipment in _equipment.list)
                {
                    js.JsonData = equipment;
                    Game.Card card = Game.MsgHelper.SerializeCard(js);
                    if (null != card)
                    {
                        // The map is not cleared between reads, and Dictionary.Add throws if a key
                        // is already present.
                        friendEquipmentMap.Add(_equipment.keys[index].ToString(), card);
                    }

                    index++;
                }
            }


            return true;
        }
    }
}
