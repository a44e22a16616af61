/*
 * Two web messages, for "contact/helperList" and "contact/suggestHelperList", that follow the same
 * pattern. Neither writes anything. Reading replaces ContactInfoListPack with a new
 * ContactCollectionPack parsed from the whole reply JSON, and before any read the pack is null.
 */
using GLib;

namespace Game
{
	// 추가 동료 친구 목록을 받아오는 메시지
	public class GetHelperListMsg : WebMsg
	{
		private ContactCollectionPack m_Pack;
		
		public GetHelperListMsg() : base("contact/helperList", null)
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
	
	// 도움을 줄 수 있는 친구 목록을 받아오는 메시지
	public class GetSuggestHelperListMsg : WebMsg
	{
		private ContactCollectionPack m_Pack;
		
		public GetSuggestHelperListMsg() : base("contact/suggestHelperList", null)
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
