/*
 * Web message for "contact/getInfo". The caller sets Type and Parameter, which are written as
 * "type" and "param". Reading sets IsFound and, when a "contactinfo" object can be read, a new
 * ContactInfo.
 */
using System;

using GLib;

namespace Game
{
	/// <summary>
	/// 친구의 세부정보를 받아오는 메시지
	/// </summary>
	public class GetContactInfoMsg : WebMsg
	{
		private int m_Type = -1;						// 정보 얻어오는 방식
		private string m_Parameter = string.Empty;		// 검색할 키 값

		private bool m_Found = false;							// 해당 유저를 찾았는지 여부
		private ContactInfo m_ContactInfo = null;				// 얻은 세부정보
		

		public GetContactInfoMsg() : base("contact/getInfo", null)
		{	
		}

		public int Type
		{
			set { m_Type = value; }
		}

		public string Parameter
		{
			set { m_Parameter = value; }
		}

		public bool IsFound
		{
			get
			{
				return m_Found;
			}
		}

		public ContactInfo ContactInfo
		{
			get
			{
				return m_ContactInfo;
			}
		}

		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if (serializer.WriteMode)
			{
                serializer.Serialize("type", ref m_Type);
                serializer.Serialize("param", ref m_Parameter);
			}
			else
			{
				// Reset before reading so an earlier value is not kept over.
				m_Found = false;
				serializer.Serialize("found", ref m_Found);
				
				var json = new JSONObject(JSONObject.Type.OBJECT);
				// ContactInfo is replaced only when reading contactinfo reports success. Otherwise
				// the earlier value stays, which is null on a new message.
				if (serializer.Serialize("contactinfo", ref json))
				{
					m_ContactInfo = new ContactInfo();
					m_ContactInfo.SerializeFromJSON(json);
				}
			}
			return true;
		}
	}
}
