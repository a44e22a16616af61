/*
 * Web message for "contact/contactList". It sends no fields and, on read, builds a new
 * ContactCollectionPack from the whole reply JSON. ContactInfoListPack is null until then.
 */
using GLib;

namespace Game
{
	// 친구 목록을 받아오는 메시지
	public class GetContactListMsg : WebMsg
	{
		private ContactCollectionPack m_Pack;
		
		public GetContactListMsg() : base("contact/contactList", null)
		{
		}

		public ContactCollectionPack ContactInfoListPack
		{
			get
			{
				return m_Pack;
			}
		}

		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
			}
			else
			{
				m_Pack = new ContactCollectionPack();
				m_Pack.SerializeFromJSON(serializer.JsonData);
			}
			return true;
		}
	}
}
