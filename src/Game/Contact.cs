/*
 * Holds friend and helper contact records and converts them to and from JSON. ContactInfo stores
 * one contact's ID, name, levels, type, gift state, timestamps, a card and equipment cards.
 * ContactCollection maps contact ID strings to ContactInfo objects, and ContactCollectionPack maps
 * integer contact types to collections. Reading runs top-down: the pack reads each {TypeID, List}
 * pair, the collection reads each list element, and ContactInfo reads the single fields. The pack
 * then stamps its TypeID onto every contact in that collection. Writing follows the same nesting,
 * but ContactInfo writes fewer keys than it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GLib;

namespace Game
{
	/// <summary>
	/// SerializeFromJSON adds to m_EquipCardAlbum without clearing it first. The callers shown
	/// create a new ContactInfo before each read.
	/// </summary>
	public class ContactInfo
	{
		string 				m_ID = string.Empty;				// 친구 ID
        string 				m_Name = string.Empty;				// 친구 이름
        int 				m_Level = 0;						// 친구 레벨
        int 				m_SaintLevel = 1;					// 친구 신앙레벨
        ContactType 		m_Type = ContactType.undefined;		// 친구 타입(정식 친구, 서포터)
		Card				m_Card;								// 친구 소개 카드
		bool				m_New;								// 신규

		long				m_LastHireTime;						// 마지막 고용시각
        long 				m_LastAliveTime = 0;		        // 친구 소개 시간
		long				m_LastValueGotTime;					// 마지막 친구 포인트 획득시각
		ContactGiftState 	m_GiftState = ContactGiftState.None; // 친구 선물 설정 상태

        List<Card> 			m_EquipCardAlbum = new List<Card>();// 동료 모두가 가지고 있는 장비카드
		
		// 생성자
		public ContactInfo()
		{
		}
		
		/// <summary>
		/// Only the name and card are taken, and the ID stays empty. Inserting this into a
		/// ContactCollection therefore keys it under the empty string.
		/// </summary>
		public ContactInfo(Card card)
		{
			m_Name = card.Info.Name;
			m_Card = card;
		}

		public ContactType Type 
		{
			get
			{
				return m_Type;
			}
			set
			{
				m_Type = value;
			}
		}

		public ContactGiftState GiftState
		{
			get
			{
				return m_GiftState;
			}
			set
			{
				m_GiftState = value;
			}
		}

		public bool IsFriend
		{
			get
			{
				return (m_Type == ContactType.Friend);
			}
		}
		
		// 내부 상태를 JSON으로 변화시키는 함수
		public bool SerializeToJSON(ref JSONObject jsObj)
		{
			// Writes the ID, levels, hex-encoded name, new flag, card and type. It writes none of
			// the timestamps, gift state or equipment cards that SerializeFromJSON reads, so a
			// round trip through these two methods loses those fields.
			if (jsObj == null)
			{
				return false;
			}
			
			// 친구로 설정된 유저 ID, DB유저ID와 WebContact의 AccountID, PlayerTable의 PlayerID 3개는 서로 같은 값이어야 함
			long liAccountID = 0;
			// A non-numeric ID leaves TryParse's result at 0, so ID "abc" is written as ContactID
			// 0. SerializeFromJSON turns that back into the string "0".
			long.TryParse(m_ID, out liAccountID);
			jsObj.AddField("ContactID", liAccountID);
			
			// 친구 레벨
			jsObj.AddField("ContactLevel", m_Level);
			
			// 친구 신앙 레벨
			jsObj.AddField("ContactSaintLevel", m_SaintLevel);
			
			// 친구 이름
			string strContactName = GUtJsSerializeRead.UTF8HexEncode(m_Name);
			// The name travels hex-encoded, and SerializeFromJSON reverses this with
			// HexUTF8Decode.
			jsObj.AddField("ContactName", strContactName);

			// 신규 친구
			jsObj.AddField("IsNew", m_New);

			// 친구 소개 카드
			jsObj.AddField("CardInfo", m_Card.ToJSONObject());

			// 친구 방식 (정식 친구, 서포터)
			jsObj.AddField("ContactType", (int)m_Type);
			
			return true;
		}
		
		// JSON으로 표현된 데이터로 내부 상태를 설정하는 함수
		public bool SerializeFromJSON(JSONObject _data)
		{
			if (_data == null)
			{
				return false;
			}
			
			GUtJsSerializeRead serializer = new GUtJsSerializeRead(_data);
			
			// 친구로 설정된 유저 ID
			long liData = 0;
			// ContactID arrives as a number and is kept as its decimal string, which is the key
			// ContactCollection uses.
			serializer.Serialize("ContactID", ref liData);
			m_ID = liData.ToString();
			
			// 친구 레벨
			serializer.Serialize("ContactLevel", ref m_Level);
			
			// 친구 신앙 레벨
			serializer.Serialize("ContactSaintLevel", ref m_SaintLevel);
			
			// 친구 이름
			string strTemp = string.Empty;
			serializer.Serialize("ContactName", ref strTemp);
			m_Name = GUtJsSerializeRead.HexUTF8Decode(strTemp);

			// 신규 친구
			serializer.Serialize("IsNew", ref m_New);

			// 소재 갱신한 시각
			serializer.Serialize("AliveTime", ref m_LastAliveTime);

			// 친구 고용한 시각
			serializer.Serialize("LastHireTime", ref m_LastHireTime);

			// 친구 포인트 획득한 시각
			serializer.Serialize("LastValueGotTime", ref m_LastValueGotTime);

			// -1 is the value cast to ContactType unless the reader overwrites it from the
			// ContactType key.
			int contactType = -1;
			serializer.Serialize("ContactType", ref contactType);
			m_Type = (ContactType)contactType;

			// 친구 선물 설정 상태
			int giftState = 0;
			serializer.Serialize("ContactGiftState", ref giftState);
			m_GiftState = (ContactGiftState)giftState;
			
			// 친구 소개 카드
			JSONObject cardJsonObj = new JSONObject();
			// The card sits in a nested object, so it gets its own reader and is built by
			// MsgHelper.SerializeCard.
			serializer.Serialize("CardInfo", ref cardJsonObj);
			GUtJsSerializeRead cardDeserializer = new GUtJsSerializeRead(cardJsonObj);
			m_Card = MsgHelper.SerializeCard(cardDeserializer);

			// 친구가 가지고 있는 장착 카드들
			string strEquipCards = string.Empty;
			// EquipCards is a JSON array carried inside a string, so it is parsed a second time.
			// An empty string skips this and leaves the album as it was.
			serializer.Serialize("EquipCards", ref strEquipCards);
			if (strEquipCards != string.Empty) {
				JSONObject EquipCardsJsonObj = new JSONObject(strEquipCards, true);
				foreach (JSONObject eachCardJsonObj in EquipCardsJsonObj.list){
					cardDeserializer = new GUtJsSerializeRead(eachCardJsonObj);
					m_EquipCardAlbum.Add(MsgHelper.SerializeCard(cardDeserializer));
				}
			}

			return true;
		}
		
		public string ID
		{
			get
			{
				return m_ID;
			}
			
			set
			{
				m_ID = value;
			}
		}
		
		public string Name
		{
			get
			{
				return m_Name;
			}
			
			set
			{
				m_Name = value;
			}
		}
		
		public int Level
		{
			get
			{
				return m_Level;
			}
			
			set
			{
				m_Level = value;
			}
		}
		
		public int SaintLevel
		{
			get
			{
				return m_SaintLevel;
			}
			
			set
			{
				m_SaintLevel = value;
			}
		}

		public long LastAliveTime
		{
			get
			{
				return m_LastAliveTime;
			}
			
			set
			{
				m_LastAliveTime = value;
			}
		}

		public Card CardInfo
		{
			get
			{
				return m_Card;
			}
			
			set
			{
				m_Card = value;
			}
		}

		public bool IsNew
		{
			get
			{
				return m_New;
			}
			
			set
			{
				m_New = value;
			}
		}

		public long LastHireTime
		{
			get
			{
				return m_LastHireTime;
			}
			
			set
			{
				m_LastHireTime = value;
			}
		}

		public bool IsAlived
		{
			get
			{
				return (AliveTimeLeft > 0);
			}
		}

		public long AliveTimeLeft
		{
			get
			{
				// The setting is multiplied by 60 before the comparison. For example, a setting of
				// 30 gives 1800; with m_LastAliveTime 1000 and now 2500, the result is
				// 1000+1800-2500 = 300. Results at or below zero become 0, which makes IsAlived
				// false.
				long liValidTime = (long)CommonData.Instance.GameSettings.Get("ValidAliveTime").n * 60;
				long liLeftTime = m_LastAliveTime + liValidTime - ServerTime.TimeStamp;
				return (liLeftTime > 0) ? liLeftTime : 0;
			}
		}

		public long ValueGotTime
		{
			get
			{
				return m_LastValueGotTime;
			}
			
			set
			{
				m_LastValueGotTime = value;
			}
		}

		public bool IsValueGotToday
		{
			get
			{
				DateTimeOffset curTime = ServerTime.Now;
				DateTimeOffset pastTime = ServerTime.ConvertUnixTime(m_LastValueGotTime);

				// Compares only the date parts of the two offsets. So 23:59 and 00:01 of the next
				// day count as different days, while any two times on the same date match.
				return (curTime.Date == pastTime.Date);
			}
		}

        public List<Card> EquipCardAlbum
		{
            get { return m_EquipCardAlbum; }
            set {m_EquipCardAlbum = value;}
		}
	}
	
	
	/// <summary>
	/// Contacts keyed by ContactInfo.ID. The copy constructor and Assign copy references, so both
	/// collections share the same ContactInfo objects, and a change through one (for example
	/// SetType) shows in the other.
	/// </summary>
	public class ContactCollection
	{
		// 친구 목록 전체.
		private Dictionary<string, ContactInfo> m_Contacts;
		
		public ContactCollection()
		{
			m_Contacts = new Dictionary<string, ContactInfo>();
		}
		
		
		public ContactCollection(ContactCollection rhs)
		{
			m_Contacts = new Dictionary<string, ContactInfo>();
			
			foreach (KeyValuePair<string, ContactInfo> item in rhs.m_Contacts)
				m_Contacts.Add(item.Key, item.Value);
		}
		
		
		public void Assign(ContactCollection rhs)
		{
			if (rhs == null)
				return;
			
			m_Contacts.Clear();
			foreach (KeyValuePair<string, ContactInfo> item in rhs.m_Contacts)
				m_Contacts.Add(item.Key, item.Value);
		}
		
		
		public void Clear()
		{
			m_Contacts.Clear();
		}
		
		
		public void Insert(ContactInfo info)
		{
			if (info == null)
				return;
			
			// An existing ID is replaced, so inserting twice with the same ID keeps the later
			// object.
			if (m_Contacts.ContainsKey (info.ID))
				m_Contacts[info.ID] = info;
			else
				m_Contacts.Add(info.ID, info);
		}
		
		
		public void Remove(string id)
		{
			m_Contacts.Remove(id);
		}
		
		
		public ContactInfo Find(string id)
		{
			ContactInfo info = null;
			// Missing IDs give null.
			return m_Contacts.TryGetValue(id, out info) ? info : null;
		}
		
		
		public List<ContactInfo> ToList()
		{
			return m_Contacts.Values.ToList<ContactInfo>();
		}
		
		// 내부 상태를 JSON으로 변화시키는 함수
		public bool SerializeToJSON(ref JSONObject jsObj)
		{
			if (jsObj == null)
				return false;
			
			// Forces the target into an array. An entry whose own serialization fails is skipped
			// instead of stopping the loop.
			jsObj.type = JSONObject.Type.ARRAY;
			foreach (KeyValuePair<string, ContactInfo> kv in m_Contacts) {
				JSONObject eachInfoJsonObj = new JSONObject();
				if (!kv.Value.SerializeToJSON(ref eachInfoJsonObj))
					continue;
				jsObj.Add(eachInfoJsonObj);
			}
			
			return true;
		}
		
		// JSON으로 표현된 데이터로 내부 상태를 설정하는 함수
		public bool SerializeFromJSON(JSONObject jsObj)
		{
			if (jsObj == null)
				return false;
			
			// Clearing first means the result reflects only this array.
			m_Contacts.Clear();

			foreach (JSONObject eachInfoJsonObj in jsObj.list) {
				ContactInfo info = new ContactInfo();
				if (!info.SerializeFromJSON(eachInfoJsonObj))
					continue;
				
				// NOTE: 친구가 직접정한 닉네임은 더이상 보여주지 않아서, 친구가 세팅에서 바꾼 이름을 여기서는 바꿀 수 없다.
				// 따라서 이미 갖고있는 정보는 업데이트하지 않는 것으로 한다.
				if (!m_Contacts.ContainsKey (info.ID))
					m_Contacts [info.ID] = info;
			}
			return true;
		}
		
		
		public bool IsEmpty
		{
			get
			{
				return m_Contacts.Count == 0;
			}
		}

		/// <summary>
		/// Overwrites every contact's Type. ContactCollectionPack uses it to stamp a collection's
		/// TypeID onto the contacts read into it.
		/// </summary>
		public void SetType(ContactType type)
		{
			foreach (ContactInfo info in m_Contacts.Values)
			{
				info.Type = type;
			}
		}
	}

	
	public class ContactCollectionPack
	{
		/// <summary>
		/// Keyed by the integer value of ContactType.
		/// </summary>
		private Dictionary<int, ContactCollection> m_Collections;		
		
		public ContactCollectionPack()
		{
			m_Collections = new Dictionary<int, ContactCollection>();
		}

		public void Clear()
		{
			m_Collections.Clear();
		}

		public ContactCollection FindCollection(ContactType eType)
		{
			ContactCollection collect = null;
			// Null means no collection was read for that type.
			return m_Collections.TryGetValue((int)eType, out collect) ? collect : null;
		}
		
		// 내부 상태를 JSON으로 변화시키는 함수
		public bool SerializeToJSON(ref JSONObject jsObj)
		{
			if (jsObj == null)
				return false;
			
			// Output shape is { PackData: [ { TypeID, List: [contact...] } ... ], TypeCount },
			// where TypeCount is the number of collections.
			JSONObject packListJsonObj = new JSONObject(JSONObject.Type.ARRAY);
			foreach (KeyValuePair<int, ContactCollection> kv in m_Collections) {
				JSONObject packJsonObj = new JSONObject(JSONObject.Type.OBJECT);
				
				ContactCollection collect = kv.Value;
				
				packJsonObj.AddField("TypeID", kv.Key);
				
				JSONObject collectJsonObj = new JSONObject(JSONObject.Type.ARRAY);
				collect.SerializeToJSON(ref collectJsonObj);
				packJsonObj.AddField("List", collectJsonObj);
				
				packListJsonObj.Add (packJsonObj);
			}
			
			jsObj.AddField ("PackData", packListJsonObj);
			jsObj.AddField("TypeCount", m_Collections.Count);

			return true;
		}
		
		// JSON으로 표현된 데이터로 내부 상태를 설정하는 함수
		public bool SerializeFromJSON(JSONObject jsObj)
		{
			if (jsObj == null)
				return false;

			Clear();

			GUtJsSerializeRead serializer = new GUtJsSerializeRead(jsObj);

			int typeCount = 0;
			serializer.Serialize("TypeCount", ref typeCount);

			JSONObject packListJsonObj = new JSONObject();
			serializer.Serialize("PackData", ref packListJsonObj);

			foreach (JSONObject packJsonObj in packListJsonObj.list) {
				GUtJsSerializeRead packSerializer = new GUtJsSerializeRead(packJsonObj);
				int eachType = 0;
				packSerializer.Serialize("TypeID", ref eachType);

				JSONObject collectJsonObj = new JSONObject();
				packSerializer.Serialize("List", ref collectJsonObj);

				ContactCollection eachCollect = new ContactCollection();
				// A collection that fails to read is skipped, so its type gets no entry.
				if (!eachCollect.SerializeFromJSON(collectJsonObj))
					continue;

				// The pack's TypeID overrides whatever ContactType each contact carried in its own
				// JSON.
				eachCollect.SetType((ContactType)eachType);

				// A repeated TypeID replaces the earlier collection, so the last one in PackData
				// wins.
				if (m_Collections.ContainsKey(eachType))
				{
					m_Collections[eachType] = eachCollect;
				}
				else
				{
					m_Collections.Add(eachType, eachCollect);
				}
			}
			return true;
		}
		
		public bool IsEmpty
		{
			get
			{
				return m_Collections.Count == 0;
			}
		}
	}
}
