/*
 * Builds the vertical list of friend-skill slots from the friend-skill table and relays slot
 * events to its owner. SetUp sorts every table entry by whether the player's album, plus an
 * optional friend card, covers all its required cards. It then instantiates one slot per entry,
 * activatable entries first. Slot group-button and card-viewer clicks pass through the two public
 * delegates, which FriendSkillPage assigns after calling SetUp.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendSkillViewerPanel : MonoBehaviour
{
	public delegate void EventSlotGroupButtonClick( FriendSkillViewerSlot slot );
	public delegate void EventCardViewerClicked( CardViewer cardViewer );
	
	public Object m_SlotPrefab;
	public GameObject m_SlotBasePos;
	public UILabel m_TitleLabel;
	
	private bool m_IsPVPMode = false;
	public EventSlotGroupButtonClick m_EventSlotGroupButtonClick = null;
	public EventCardViewerClicked m_EventCardViewerClicked = null;
	
	private int m_CurrentGroupIndex;
	private List<FriendSkillViewerSlot> m_SlotList = new List<FriendSkillViewerSlot>();
	
	private void Start()
	{
	
		m_TitleLabel.text = CommonData.Instance.TranslatedString(5120032);
	}
	
	private void Update()
	{
	}
	
	/// <summary>
	/// Overload without a friend card; with friendCardID 0, any unowned required card makes an
	/// entry dark.
	/// </summary>
	public void SetUp( int groupIndex, bool isPVPMode )
	{
		SetUp( groupIndex, 0, isPVPMode );
	}
	
	/// <summary>
	/// Entries are added activatable first, then dark, each group in the table's enumeration order,
	/// which fixes their vertical order on screen.
	/// </summary>
	public void SetUp( int groupIndex, int friendCardID, bool isPVPMode )
	{
		m_IsPVPMode = isPVPMode;
		m_CurrentGroupIndex = groupIndex;
		
		List<FriendSkillTableEntry> listPreActived = new List<FriendSkillTableEntry>();
		List<FriendSkillTableEntry> listCanActived = new List<FriendSkillTableEntry>();
		List<FriendSkillTableEntry> listDark = new List<FriendSkillTableEntry>();
		
		foreach( KeyValuePair<int, FriendSkillTableEntry> pair in CommonData.Instance.FriendSkillTable.Data )
		{
			if( _IsCanActived( pair.Value, friendCardID  ) )
			{
				listCanActived.Add( pair.Value );
			}
			else
			{
				listDark.Add( pair.Value );
			}
		}
		
		for( int i = 0; i < listPreActived.Count; i++ ){
			AddSlot( listPreActived[ i ], friendCardID );
		}
		
		for( int i = 0; i < listCanActived.Count; i++ )
		{
			AddSlot( listCanActived[ i ], friendCardID );
		}
		
		for( int i = 0; i < listDark.Count; i++ )
		{
			AddSlot( listDark[ i ], friendCardID );
		}
	}
	
	private void SetUpUseAllCanActived()
	{
		List<int> ids = new List<int>();
		
		for( int i = 0;i< Game.GameApp.Instance.SelfData.CardGroupDataList.Count;i++)
		{
			for( int j = 0;j< Game.GameApp.Instance.SelfData.CardGroupDataList[i].Count;j++ )
			{
				Game.Card card = Game.GameApp.Instance.SelfData.CardGroupDataList[i][j];
				
				if( card == null ){
					continue;
				}
				
				ids.Add(card.InfoID / 100 * 100);
			}
		}
		List<FriendSkillTableEntry> entrys = CommonData.Instance.FriendSkillTable.FindGroupID( ids );
		
		for( int i = 0; i < entrys.Count; i++ )
		{
			AddSlot( entrys[ i ], 0 );
		}
	}
	
	/// <summary>
	/// Forwards the mode change to every slot created so far.
	/// </summary>
	public void ChangeToLevelInfoPageMode()
	{
		for ( int i =0; i < m_SlotList.Count; ++i)
		{
			m_SlotList[i].ChangeToLevelInfoPageMode();
		}
	}
	
	/// <summary>
	/// Slots stack downward 140 units apart by their index in m_SlotList; for example, the third
	/// slot sits at y -280 and is named Slot2.
	/// </summary>
	public void AddSlot( FriendSkillTableEntry entry, int friendCardID )
	{
		GameObject obj = Instantiate( m_SlotPrefab ) as GameObject;
		
		if( obj == null ){
			return;
		}
		
		obj.transform.parent = m_SlotBasePos.transform;
		obj.transform.localPosition = new Vector3( 0, -140 * m_SlotList.Count, 0 );
		obj.transform.localRotation = new Quaternion( 0, 0, 0, 1 );
		obj.transform.localScale = new Vector3( 1, 1, 1 );
		obj.name = "Slot" + m_SlotList.Count;
		
		FriendSkillViewerSlot comp = obj.GetComponent<FriendSkillViewerSlot>();
		if(  comp != null )
		{
			m_SlotList.Add( comp );
			comp.SetUp( entry, m_CurrentGroupIndex, friendCardID, m_IsPVPMode );
		}
		
		// Slot events route through this panel's handlers to the delegates FriendSkillPage sets.
		comp.m_EventGroupButtonClick = OnSlotGroupButtonClick;
		comp.m_EventCardViewerClicked = OnCardViewerClicked;
	}
	
	/// <summary>
	/// Does nothing when no handler is assigned.
	/// </summary>
	private void OnSlotGroupButtonClick( FriendSkillViewerSlot slot )
	{
		if( m_EventSlotGroupButtonClick != null ){
			m_EventSlotGroupButtonClick( slot );
		}
	}
	
	private void OnCardViewerClicked( CardViewer cardViewer )
	{
		if( m_EventCardViewerClicked != null ){
			m_EventCardViewerClicked( cardViewer );
		}
	}
	
	private Game.Card _FindCardInCurrentCardGroup( int id )
	{
		Game.Card card = null;
		
		int cardGroupIndex = 0;
		if( m_IsPVPMode ){
			cardGroupIndex = Pvp.cardGroupId;
		}
		else{
			cardGroupIndex = m_CurrentGroupIndex;
		}
		
		for( int i = 0; i < Game.GameApp.Instance.SelfData.CardGroupDataList[cardGroupIndex].Count; i ++ )
		{
			if(Game.GameApp.Instance.SelfData.CardGroupDataList[cardGroupIndex][i] == null){
				continue;
			}
			
			if(Game.GameApp.Instance.SelfData.CardGroupDataList[cardGroupIndex][i].InfoID / 100 == id / 100)
			{
				card = Game.GameApp.Instance.SelfData.CardGroupDataList[cardGroupIndex][i];
				break;
			}
		}
		return card;
	}
	
	/// <summary>
	/// First album card in the same family (InfoID / 100) as id, or null; _IsCanActived uses it for
	/// each required card.
	/// </summary>
	private Game.Card _FindCard( int id)
	{
		Game.Card card = null;
		foreach( KeyValuePair<string, Game.Card> pair in Game.GameApp.Instance.SelfData.CardAlbum )
		{
			if(pair.Value.InfoID / 100 == id / 100)
			{
				card = pair.Value;
				break;
			}
		}
		return card;
	}
	
	private bool _IsActivedInInCurrentCardGroup( FriendSkillTableEntry entry, int friendCardID )
	{
		int friendCardBaseID = friendCardID / 100 * 100;
		
		if( entry.m_MainCardID != 0 && _FindCardInCurrentCardGroup( entry.m_MainCardID ) == null )
		{
			if(  friendCardBaseID == 0 ){
				return false;
			}
			else if(  friendCardBaseID != entry.m_MainCardID ){
				return false;
			}
		}
		
		if( entry.m_FriendCardID0 != 0 && _FindCardInCurrentCardGroup( entry.m_FriendCardID0 ) == null )
		{
			if(  friendCardBaseID == 0 ){
				return false;
			}
			else if(  friendCardBaseID != entry.m_FriendCardID0 ){
				return false;
			}
		}
		
		if( entry.m_FriendCardID1 != 0 && _FindCardInCurrentCardGroup( entry.m_FriendCardID1 ) == null )
		{
			if(  friendCardBaseID == 0 ){
				return false;
			}
			else if(  friendCardBaseID != entry.m_FriendCardID1 ){
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// An entry can be activated when each non-zero required card is either in the album or equals
	/// the friend card's base ID. For example, friendCardID 300305 gives base 300300: an entry
	/// whose only unowned card is 300300 passes, one missing 400400 fails, and with friendCardID 0
	/// any unowned card fails.
	/// </summary>
	private bool _IsCanActived( FriendSkillTableEntry entry, int friendCardID )
	{
		int friendCardBaseID = friendCardID / 100 * 100;
		
		if( entry.m_MainCardID != 0 && _FindCard( entry.m_MainCardID ) == null )
		{
			if(  friendCardBaseID == 0 ){
				return false;
			}
			else if(  friendCardBaseID != entry.m_MainCardID ){
				return false;
			}
		}
		
		if( entry.m_FriendCardID0 != 0 && _FindCard( entry.m_FriendCardID0 ) == null )
		{
			if(  friendCardBaseID == 0 ){
				return false;
			}
			else if(  friendCardBaseID != entry.m_FriendCardID0 ){
				return false;
			}
		}
		
		if( entry.m_FriendCardID1 != 0 && _FindCard( entry.m_FriendCardID1 ) == null )
		{
			if(  friendCardBaseID == 0 ){
				return false;
			}
			else if(  friendCardBaseID != entry.m_FriendCardID1 ){
				return false;
			}
		}
		
		return true;
	}
}
