/*
 * Defines two gift-event web messages. get_giftevent_data reads a result flag and the raw
 * "giftevent" list from a CJsonValue. buy_gifteventIAP sends a quest id and reads back an order
 * index, a token and a list of IAP strings, and it also stores the order index on the shared
 * player data while parsing.
 */
using System;
using System.Collections.Generic;
using GLib;
using MiniJSON;
namespace Game
{
	public class get_giftevent_data : WebMsg
	{
		public bool _result;
		public List<object> _serverdata;
		public get_giftevent_data()
			: base("activity/get_giftevent_data", null) { }

		public override bool Read(CJsonValue value)
		{
			_result = value.Get<bool>("result");
			_serverdata = value.Get<List<object>>("giftevent");

			return true;
		}

		public override bool UseJsonValue { get { return true; } }
	}
	
	public class buy_gifteventIAP : WebMsg
	{
		public int _questid;
		public int _orderindex;
		public string _token = string.Empty;
		public List<string> _IAP;
		public bool _result;
		public buy_gifteventIAP()
			: base("activity/buy_giftevent_iap", null) { }

		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
				serializer.Serialize("questid", ref _questid);
			}
			else
			{
				JSONObject k = new JSONObject(JSONObject.Type.ARRAY);
				
				serializer.Serialize("orderindex", ref _orderindex);
				// The selected package index is written to global player state as soon as it is
				// parsed, before the remaining fields are read.
				GameApp.Instance.SelfData.CurrectSelectGiftEventPackage = _orderindex;
				serializer.Serialize("token", ref _token);
				serializer.Serialize("IAP", ref k);
				serializer.Serialize("result", ref _result);

				_IAP = new List<string>();
				for (int i = 0; i < k.list.Count; ++i)
				{
					// Each IAP entry is taken through its str value.
					_IAP.Add(k.list[i].str);
				}
			}
			return true;
		}
	}

}
