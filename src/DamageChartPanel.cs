/*
 * Shows a guild level's damage ranking. SetUp registers a response handler and asks the server for
 * the damage list of a level group. The handler turns the reply into one entry per player, fills
 * in name, level and leader card from the member data, sorts the entries by damage and assigns
 * ranks. The caller's own rank drives the header badge, and RefreashList then replaces every row
 * with a fresh slot. m_CurInfoList and m_SlotList hold the latest reply and the rows built from
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Game;

public class DamageChartPanel : MonoBehaviour 
{
	/// <summary>
	/// One ranked row: the damage total comes from the damage list, the rest from the member data
	/// keyed by the same player ID.
	/// </summary>
	public class DamageChartInfo
	{
		public string m_PlayerName = string.Empty;
		public int m_PlayerID = 0;
		public long m_TotalDamageValue = 0;
		public int m_LeaderCardID = 0;
		public int m_PlayerLV = 0;
		public int m_Rank = 0;
		public Card m_leaderCard;
	}
	public GameObject m_Rank1;
	public UILabel m_Rank1Label;
	public UILabel m_Rank1Shadow;
	
	public GameObject m_Rank2;
	public UILabel m_Rank2Label;
	public UILabel m_Rank2Shadow;
	
	public GameObject m_Rank3;
	public UILabel m_Rank3Label;
	public UILabel m_Rank3Shadow;
	
	public GameObject m_RankNormal;
	public UILabel m_RankNormalLabel;
	public UILabel m_RankNormalShadowLabel;
	
	public GameObject m_SlotPrefab;
	
	public GameObject m_SlotBasePos;
	
	public UILabel m_TitleLabel;
	public UILabel m_TitleBarMyRankLabel;
	public UILabel m_TitleBarTipLabel;
	
	List< DamageChartSlot > m_SlotList = new List<DamageChartSlot>();
	List<DamageChartInfo> m_CurInfoList = new List<DamageChartInfo>();
	/// <summary>
	/// Kept from SetUp so the reply handler can pass the group to each slot for its reward lookup.
	/// </summary>
	int m_LastLevelGroupID = 0;
	/// <summary>
	/// Ranks 1 to 3 show their own badge, and any higher rank shows the generic badge with the
	/// number written in; rank 7 shows "7". Zero or negative, as when the own account is absent
	/// from the list, leaves the badges as they were.
	/// </summary>
	void _SetUpRank( int rank )
	{
		if( rank <= 0 )
			return;
		switch( rank )
		{
		case 1:
			m_Rank1.SetActive(true);
			m_Rank2.SetActive(false);
			m_Rank3.SetActive(false);
			m_RankNormal.SetActive(false);
			break;
			
		case 2:
			m_Rank1.SetActive(false);
			m_Rank2.SetActive(true);
			m_Rank3.SetActive(false);
			m_RankNormal.SetActive(false);
			break;
			
		case 3:
			m_Rank1.SetActive(false);
			m_Rank2.SetActive(false);
			m_Rank3.SetActive(true);
			m_RankNormal.SetActive(false);
			break;
			
		default :
			m_Rank1.SetActive(false);
			m_Rank2.SetActive(false);
			m_Rank3.SetActive(false);
			m_RankNormal.SetActive(true);
			m_RankNormalLabel.text = rank.ToString();
			m_RankNormalShadowLabel.text = m_RankNormalLabel.text;
			break;
			
		}
	}
	
	public void AddSlot( DamageChartInfo info , int levelGroupID )
	{
		GameObject NewSlotObj = UnityEngine.Object.Instantiate (m_SlotPrefab) as GameObject;
		if( NewSlotObj == null )
			return;
		NewSlotObj.transform.parent = m_SlotBasePos.transform;
		// Rows stack downward 120 units apart, so the third slot (count 2) sits at y = -240.
		NewSlotObj.transform.localPosition = new Vector3( 0f , ( -120 ) * m_SlotList.Count , 0f );
		NewSlotObj.transform.localRotation = new Quaternion( 0f , 0f , 0f , 1f );
		NewSlotObj.transform.localScale = new Vector3( 1f , 1f , 1f );
		NewSlotObj.name = "Slot" + m_SlotList.Count;
		DamageChartSlot NewSlot = NewSlotObj.GetComponent<DamageChartSlot>();
		NewSlot.AccountID = info.m_PlayerID.ToString();
		NewSlot.SetUp( info , levelGroupID );
		if( NewSlot != null )
			m_SlotList.Add( NewSlot );
	}

	/// <summary>
	/// Old rows are destroyed before rebuilding so a new reply leaves no stale rows behind. Row
	/// order follows m_CurInfoList, which is already sorted.
	/// </summary>
	void RefreashList( int levelGroupID )
	{
		foreach( DamageChartSlot slot in m_SlotList )
		{
			if( slot != null )
				Destroy( slot.gameObject );
		}
		m_SlotList.Clear();
		for( int i = 0 ; i < m_CurInfoList.Count ; i++ )
		{
			AddSlot( m_CurInfoList[ i ] , levelGroupID );
		}
	}
	
	public void SetUp( int levelGroupID )
	{		
		// The handler is assigned before the request is sent so the reply is routed here.
		Game.GameApp.Instance.MsgHandler.Listener.OngetGuildLevelDamageList = new MsgListener.Callback(OnMsgGetGuildLevelDamageList);
		m_LastLevelGroupID = levelGroupID;
		Game.GameApp.Instance.MsgHandler.getGuildLevelDamageList( m_LastLevelGroupID );
	}
	
	/// <summary>
	/// Builds a Card from a member's leader card JSON, and a null or empty object yields a default
	/// Card. Required fields are read directly, while equipment and enchant entries are set only
	/// when present.
	/// </summary>
	public Card JsObjToCard( JSONObject jsObj )
	{
		if( jsObj != null &&  jsObj.list.Count > 0 )
		{
			Card card = new Card();
			card.ID = jsObj.GetField("id").str;
			
			card.Info = CommonData.Instance.CardInfoTable.Data[ (int)jsObj.GetField("infoID").l ];
			
			card.Level                = (int) jsObj.GetField("level").l;
			card.Exp                  = (int) jsObj.GetField("experience").l;
			card.SkillLevelList[0]    = (int) jsObj.GetField("skillLevel1").l;
			card.SkillLevelList[1]    = (int) jsObj.GetField("skillLevel2").l;
			card.Valuable             =         jsObj.GetField("valuable").b;
			card.NewGot               =         jsObj.GetField("newGot").b;
			card.SkillExpList[0]      = (int) jsObj.GetField("skillExp1").l;
			card.SkillExpList[1]      = (int) jsObj.GetField("skillExp2").l;
			
			if ( jsObj.HasField("EquipmentList0"))
				card.EquipmentList[0] = jsObj.GetField("EquipmentList0").str;
			if ( jsObj.HasField("EquipmentList1"))
				card.EquipmentList[1] = jsObj.GetField("EquipmentList1").str;
			if ( jsObj.HasField("EquipmentList2"))
				card.EquipmentList[2] = jsObj.GetField("EquipmentList2").str;
			if ( jsObj.HasField("EquipEnchantValue0"))
				card.EquipEnchantValue[0] = (int) jsObj.GetField("EquipEnchantValue0").l;
			if ( jsObj.HasField("EquipEnchantValue1"))
				card.EquipEnchantValue[1] = (int) jsObj.GetField("EquipEnchantValue1").l;
			if ( jsObj.HasField("EquipEnchantValue2"))
				card.EquipEnchantValue[2] = (int) jsObj.GetField("EquipEnchantValue2").l;
			if ( jsObj.HasField("EquipEnchantValue3"))
				card.EquipEnchantValue[3] = (int) jsObj.GetField("EquipEnchantValue3").l;
			
			return card;
		}
		
		return new Card();
	}
		
	void OnMsgGetGuildLevelDamageList( WebMsg msg )
	{
		getGuildLevelDamageList msg_receive = (getGuildLevelDamageList)msg;
		
		if( msg_receive._result )
		{
			m_CurInfoList.Clear();
			JSONObject jso = msg_receive._damagelist;
			
			
			// Each key of the damage list is a player ID and its value is that player's total
			// damage; both arrive as strings and are parsed here.
			foreach( KeyValuePair<string, string> pair in jso.ToDictionary() )
			{
				DamageChartInfo newInfo = new DamageChartInfo();
				newInfo.m_PlayerID = int.Parse( pair.Key );
				newInfo.m_TotalDamageValue = long.Parse( pair.Value );
				m_CurInfoList.Add( newInfo );
			}
			
			for( int i = 0 ; i < m_CurInfoList.Count ; i++ )
			{
				// Member details are looked up with the same ID, so every player in the damage
				// list needs an entry in _member.
				JSONObject PlayerInfo = msg_receive._member.GetField( m_CurInfoList[ i ].m_PlayerID.ToString() );
				
				m_CurInfoList[ i ].m_PlayerLV = int.Parse( PlayerInfo.GetField("level").ToString() );
            	
				GLib.GUtJsSerializeRead JSO = new GLib.GUtJsSerializeRead(PlayerInfo);
            	string PlayerName = string.Empty;
            	PlayerName = JSO.ReadString("playername", string.Empty);
            	// The name arrives as hex-encoded UTF-8 and is decoded for display.
            	m_CurInfoList[ i ].m_PlayerName = GLib.GUtJsSerializeRead.HexUTF8Decode(PlayerName);
				
				m_CurInfoList[ i ].m_LeaderCardID = int.Parse( PlayerInfo.GetField("cardleader").GetField("infoID").ToString() );
            	m_CurInfoList[ i ].m_leaderCard = JsObjToCard(PlayerInfo.GetField("cardleader"));
				
			}
			
			
			
			///排名
			
			///由大到小
			m_CurInfoList.Sort(
					(DamageChartInfo a, DamageChartInfo b)=> 
					{
						// Negating the comparison sorts by damage from highest to lowest.
						return a.m_TotalDamageValue.CompareTo(b.m_TotalDamageValue) * -1;
					} 
					); 
			
			// Stays 0 if the own account is not in the list, and _SetUpRank ignores 0.
			int CurRank = 0;
			///設定排名
			for( int i = 0; i < m_CurInfoList.Count; i++ )
			{
				if( i == 0 )
				{
					m_CurInfoList[ i ].m_Rank = 1;
				}
				else
				{
					// Equal damage shares the previous rank, and the next different value takes
					// its position plus one. Damages 500, 300, 300, 100 give ranks 1, 2, 2, 4.
					if( m_CurInfoList[i].m_TotalDamageValue == m_CurInfoList[i-1].m_TotalDamageValue ) ///相等
					{
						m_CurInfoList[i].m_Rank = m_CurInfoList[i-1].m_Rank;
					}
					else ///不同
					{
						m_CurInfoList[i].m_Rank = (i+1);
					}
				}
				if( m_CurInfoList[i].m_PlayerID == GameApp.Instance.SelfData.Account )
					CurRank = m_CurInfoList[i].m_Rank;
			}
			
			_SetUpRank( CurRank );
			RefreashList( m_LastLevelGroupID );
		}
		else
		{
			Debug.Log("ERROE!!!");
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// Fills the fixed titles and the top three badge labels from the translation tables,
		// inserting the rank digit into each badge's format.
		m_TitleLabel.text = CommonData.Instance.TranslatedString( 5061141 );
		m_TitleBarMyRankLabel.text = CommonData.Instance.TranslatedString( 5061142 );
		m_TitleBarTipLabel.text = CommonData.Instance.TranslatedString( 5061145 );
		m_Rank1Label.text = string.Format( MainUIGeneral.FormatString( 5066076 ), "1");
		m_Rank1Shadow.text = string.Format( MainUIGeneral.FormatString( 5066076 ), "1");
			
		m_Rank2Label.text = string.Format( MainUIGeneral.FormatString( 5066077 ), "2");
		m_Rank2Shadow.text = string.Format( MainUIGeneral.FormatString( 5066077 ), "2");
			
		m_Rank3Label.text = string.Format( MainUIGeneral.FormatString( 5066078 ), "3");
		m_Rank3Shadow.text = string.Format( MainUIGeneral.FormatString( 5066078 ), "3");
	}	
		
	// Update is called once per frame
	void Update () 
	{
	}	
}
