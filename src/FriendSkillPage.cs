/*
 * Shows a list of friend-skill combinations on top of another page and lets the player load one
 * into a card group. Show builds the panel and grows it in with a scale tween, then one of the
 * SetUp overloads fills the FriendSkillViewerPanel and hooks its click events back into this page.
 * A slot click writes the combination's cards into the selected group of SelfData and pops the
 * page. On the non-friend path it also destroys and regroups the models of the stored loaders. A
 * card click opens a card info page over this one. Hide destroys the whole panel so that the next
 * Show rebuilds it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendSkillPage : UIPageManager.UIPage
{
	/// <summary>
	/// Raised by both slot-click handlers after the card group has been rewritten, so a caller can
	/// react to the new group.
	/// </summary>
	public delegate void EventPanelSlotGroupButtonClick(FriendSkillViewerSlot slot);
	public EventPanelSlotGroupButtonClick m_EventPanelSlotGroupButtonClick = null;
	
	public AnimationClip[] contentsAni;
	
	private GameObject panel;
	private GameObject fix;
	private GameObject contents;
	
	private UIPageManager manager;
	private TopFrame topframe;
	private WidgetsCollector widgetCollector;
	
	/// <summary>
	/// Index into SelfData.CardGroupList and CardGroupDataList that slot clicks overwrite; SetUp
	/// sets it, using Pvp.cardGroupId instead of the argument in PVP mode.
	/// </summary>
	private int m_CurGroupIndex = 0;
	/// <summary>
	/// Model loaders handed in by the SetUp overloads; after a group change the handler destroys
	/// and regroups the models of the ModelLoad, expedition and BC loaders that are set.
	/// </summary>
	private ModelLoad m_ModelLoad = null;
	private ExpeditionModelLoad m_ExpeditionModelLoad = null;
	private BCModelLoad m_BCModelLoad = null;
	private STBModelLoad m_STBModelLoad = null;
	
	private bool m_IsPVPMode = false;
	
	public override string Name{
		get{
			return "FriendSkillPage";
		}
	}
	
	public override UIPanel PagePanel{
		get{
			return panel.GetComponent<UIPanel>();
		}
	}
	
	/// <summary>
	/// On the first call this creates a child panel of the top page at z -100. While fix still
	/// exists, a call only reactivates it and replays the grow tween, skipping the rebuild and the
	/// camera changes.
	/// </summary>
	public override void Show( UIPageManager.UIPage topPage )
	{
		Main.Instance.topFrame.namecamera.enabled=false;


		if( panel == null ){
			panel = NGUITools.AddChild( topPage.PagePanel.gameObject );
			panel.transform.localPosition = new Vector3( 0, 0, -100f );
			panel.name = "FriendSkillViewerPanel" ;
			panel.AddComponent<UIPanel>();
		}
		
		if( fix != null ){
			fix.SetActive( true );
			TweenScale.Begin( contents, 0.3f, Vector3.one );
			return;
		}
		
		// Disables the top frame's model camera and the name camera's UICamera input while the
		// page is open; Hide turns that UICamera input back on.
		topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		topframe.modelCamera.enabled = false;
		topframe.namecamera.gameObject.GetComponent<UICamera>().enabled = false;
		
		fix = NGUITools.AddChild( panel ) ;
		widgetCollector = NGUITools.AddChild( fix, Resources.Load("UILocal/Prefabs/FriendSkillViewerPanel") as GameObject ).GetComponent<WidgetsCollector>();
		widgetCollector.gameObject.transform.localPosition = new Vector3 (0.0f, 40.0f,0.0f);
		
		// contents is the instantiated prefab itself: its position is overwritten and its scale
		// starts at zero, so the 0.3 s tween grows it to full size.
		contents = widgetCollector.gameObject ;
		contents.transform.localPosition = new Vector3( 0, 15f, -50f );
		contents.transform.localScale = Vector3.zero;
		TweenScale.Begin( contents, 0.3f, Vector3.one );
		
		// The back button comes from widgetCollector, so it can only be wired after the prefab is
		// instantiated.
		SetupBtn ( BackBtn, "FriendSkillBack" ) ;
	}
	
	/// <summary>
	/// First widget gathered by the prefab's collector, or null before Show has built it.
	/// </summary>
	private GameObject BackBtn { get{ return widgetCollector ? widgetCollector.collects[ 0 ] as GameObject : null ; } }
	/// <summary>
	/// Gives one button a click sound, course-step tracking under this page's name, an OnBtnClicked
	/// message to this page's object and double-click prevention.
	/// </summary>
	private void SetupBtn( GameObject button, string courseNumber ){
		MainUIGeneral.AddUIButtonSoundPlayer( button, MainUIGeneral.SoundAgree );
		MainUIGeneral.AddCourseButton( button, "FriendSkillPage", courseNumber );
		MainUIGeneral.AddUIButtonMessage( button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick );
		MainUIGeneral.AddDoubleClickPreventer( button );
	}
	
	/// <summary>
	/// Destroying panel also removes fix and contents beneath it; clearing the references makes the
	/// next Show rebuild everything instead of taking the reactivate path.
	/// </summary>
	public override void Hide()
	{
		topframe.infomodelcamera.enabled = false;
		topframe.namecamera.gameObject.GetComponent<UICamera>().enabled = true;
		Object.Destroy( panel );
		Main.Instance.topFrame.namecamera.enabled=true;
		panel = null ;
		fix = null ;
		contents = null;
	}
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	

	/// <summary>
	/// Every SetUp overload needs Show to have run first, because widgetCollector is only assigned
	/// there.
	/// </summary>
	public void SetUp( int groupIndex, int friendCardID, bool isPVPMode )
	{
		m_IsPVPMode = isPVPMode;
		if( m_IsPVPMode ){
			m_CurGroupIndex = Pvp.cardGroupId;
		}
		else{
			m_CurGroupIndex = groupIndex;
		}
		
		m_ModelLoad = null;
		m_ExpeditionModelLoad = null;
		m_BCModelLoad = null;
		m_STBModelLoad = null;
		// Unlike the other SetUp variants, the raw groupIndex is passed to the panel here, not
		// m_CurGroupIndex, with the friend's card, and the click handler is the friend variant that
		// rebuilds without a model reload.
		FriendSkillViewerPanel friendSkillPanel = widgetCollector.gameObject.GetComponent<FriendSkillViewerPanel>();
		friendSkillPanel.SetUp( groupIndex, friendCardID, isPVPMode );
		friendSkillPanel.m_EventSlotGroupButtonClick = OnPanelSlotGroupButtonClickForFriend;
		friendSkillPanel.m_EventCardViewerClicked = OnPanelCardViewerClicked;
	}
	
	/// <summary>
	/// In PVP mode the groupIndex argument is ignored and Pvp.cardGroupId goes both into
	/// m_CurGroupIndex and to the panel's setup.
	/// </summary>
	public void SetUp( int groupIndex, ModelLoad modelLoad, bool isPVPMode )
	{
		m_IsPVPMode = isPVPMode;
		if( m_IsPVPMode ){
			m_CurGroupIndex = Pvp.cardGroupId;
		}
		else{
			m_CurGroupIndex = groupIndex;
		}
		
		m_ModelLoad = modelLoad;
		m_ExpeditionModelLoad = null;
		m_BCModelLoad = null;
		FriendSkillViewerPanel friendSkillPanel = widgetCollector.gameObject.GetComponent<FriendSkillViewerPanel>();
		friendSkillPanel.SetUp( m_CurGroupIndex, isPVPMode );
		friendSkillPanel.m_EventSlotGroupButtonClick = OnPanelSlotGroupButtonClick;
		friendSkillPanel.m_EventCardViewerClicked = OnPanelCardViewerClicked;
	}
	
	/// <summary>
	/// Same flow as the ModelLoad overload, but the loader is kept in its own field so the click
	/// handler can call its GroupCards(false).
	/// </summary>
	public void SetUpByExpeditionModelLoad( int groupIndex, ExpeditionModelLoad modelLoad, bool isPVPMode )
	{
		m_IsPVPMode = isPVPMode;
		if( m_IsPVPMode ){
			m_CurGroupIndex = Pvp.cardGroupId;
		}
		else{
			m_CurGroupIndex = groupIndex;
		}
		
		m_ModelLoad = null;
		m_ExpeditionModelLoad = modelLoad;
		m_BCModelLoad = null;
		FriendSkillViewerPanel friendSkillPanel = widgetCollector.gameObject.GetComponent<FriendSkillViewerPanel>();
		friendSkillPanel.SetUp( m_CurGroupIndex, isPVPMode );
		friendSkillPanel.m_EventSlotGroupButtonClick = OnPanelSlotGroupButtonClick;
		friendSkillPanel.m_EventCardViewerClicked = OnPanelCardViewerClicked;
	}
	
	public void SetUpByModelLoad( int groupIndex, BCModelLoad modelLoad, bool isPVPMode )
	{
		m_IsPVPMode = isPVPMode;
		if( m_IsPVPMode ){
			m_CurGroupIndex = Pvp.cardGroupId;
		}
		else{
			m_CurGroupIndex = groupIndex;
		}
		
		m_ModelLoad = null;
		m_ExpeditionModelLoad = null;
		m_BCModelLoad = modelLoad;
		FriendSkillViewerPanel friendSkillPanel = widgetCollector.gameObject.GetComponent<FriendSkillViewerPanel>();
		friendSkillPanel.SetUp( m_CurGroupIndex, isPVPMode );
		friendSkillPanel.m_EventSlotGroupButtonClick = OnPanelSlotGroupButtonClick;
		friendSkillPanel.m_EventCardViewerClicked = OnPanelCardViewerClicked;
	}
	
	public void SetUpByModelLoad( int groupIndex, STBModelLoad modelLoad, bool isPVPMode )
	{
		m_IsPVPMode = isPVPMode;
		if( m_IsPVPMode ){
			m_CurGroupIndex = Pvp.cardGroupId;
		}
		else{
			m_CurGroupIndex = groupIndex;
		}
		
		m_ModelLoad = null;
		m_ExpeditionModelLoad = null;
		m_BCModelLoad = null;
		m_STBModelLoad = modelLoad;
		FriendSkillViewerPanel friendSkillPanel = widgetCollector.gameObject.GetComponent<FriendSkillViewerPanel>();
		friendSkillPanel.SetUp( m_CurGroupIndex, isPVPMode );
		friendSkillPanel.m_EventSlotGroupButtonClick = OnPanelSlotGroupButtonClick;
		friendSkillPanel.m_EventCardViewerClicked = OnPanelCardViewerClicked;
	}
	
	public void ChangeToLevelInfoPageMode()
	{
		FriendSkillViewerPanel friendSkillPanel = widgetCollector.gameObject.GetComponent<FriendSkillViewerPanel>();
		friendSkillPanel.ChangeToLevelInfoPageMode();
	}

	/// <summary>
	/// Shrinks contents over 0.3 s and leaves after 0.35 s, so the tween has finished before fix is
	/// destroyed and the page popped.
	/// </summary>
	private void OnBtnClicked(GameObject src) {
		CourseManager.Instance.NextStep( src.GetComponent<CourseButton>() );
		TweenScale tween = TweenScale.Begin( contents, 0.3f, Vector3.zero );
		Invoke ("LeavePage", 0.35f);
	}
	
	private void LeavePage(){
		Object.Destroy( fix );
		manager.PopPage();
	}
	
	/// <summary>
	/// Returns the first album card whose InfoID divided by 100 equals id divided by 100. For
	/// example, 123456 and 123401 both give 1234 and match. If several cards match, the album's
	/// enumeration order decides which one is returned; null if none.
	/// </summary>
	private Game.Card _FindCardByInfoID( int id )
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
	
	/// <summary>
	/// Copies the clicked combination into slots 0 to 2 of the current group. A zero ID empties its
	/// slot, while a non-zero ID with no owned card leaves that slot as it was.
	/// </summary>
	private void OnPanelSlotGroupButtonClick( FriendSkillViewerSlot slot )
	{
		// The top frame's main-page model is destroyed first, with bDestoryMainPageModel set
		// before the call.
		Main.Instance.topFrame.bDestoryMainPageModel = true;
		Main.Instance.topFrame.contents.GetComponent<ModelLoad>().DestoryModel();
		
		Game.Card card = null;
		// The same owned-card lookup runs for the main card and the two friend cards, each tied to
		// a fixed slot index 0, 1 and 2.
		if( slot.Entry.m_MainCardID != 0 ){
			card = _FindCardByInfoID( slot.Entry.m_MainCardID );
			if( card != null ){
				Game.GameApp.Instance.SelfData.CardGroupList[ m_CurGroupIndex ][ 0 ] = card.ID;
				Game.GameApp.Instance.SelfData.CardGroupDataList[ m_CurGroupIndex ][ 0 ] = card;
			}
		}
		else{
			Game.GameApp.Instance.SelfData.CardGroupList[ m_CurGroupIndex ][ 0 ] = string.Empty;
			Game.GameApp.Instance.SelfData.CardGroupDataList[ m_CurGroupIndex ][ 0 ] = null;
		}
		
		if( slot.Entry.m_FriendCardID0 != 0 ){
			card = _FindCardByInfoID( slot.Entry.m_FriendCardID0 );
			if( card != null ){
				Game.GameApp.Instance.SelfData.CardGroupList[ m_CurGroupIndex ][ 1 ] = card.ID;
				Game.GameApp.Instance.SelfData.CardGroupDataList[ m_CurGroupIndex ][ 1 ] = card;
			}
		}
		else{
			Game.GameApp.Instance.SelfData.CardGroupList[ m_CurGroupIndex ][ 1 ] = string.Empty;
			Game.GameApp.Instance.SelfData.CardGroupDataList[ m_CurGroupIndex ][ 1 ] = null;
		}
		
		if( slot.Entry.m_FriendCardID1 != 0 ){
			card = _FindCardByInfoID( slot.Entry.m_FriendCardID1 );
			if( card != null ){
				Game.GameApp.Instance.SelfData.CardGroupList[ m_CurGroupIndex ][ 2 ] = card.ID;
				Game.GameApp.Instance.SelfData.CardGroupDataList[ m_CurGroupIndex ][ 2 ] = card;
			}
		}
		else{
			Game.GameApp.Instance.SelfData.CardGroupList[ m_CurGroupIndex ][ 2 ] = string.Empty;
			Game.GameApp.Instance.SelfData.CardGroupDataList[ m_CurGroupIndex ][ 2 ] = null;
		}
		
		// The loaders destroy and regroup their models only after all three slots of the group
		// have been rewritten.
		manager.PopPage();
		if( m_ModelLoad != null ){
			m_ModelLoad.DestoryModel();
			m_ModelLoad.GroupCards();
		}
		if( m_ExpeditionModelLoad != null ){
			m_ExpeditionModelLoad.DestoryModel();
			m_ExpeditionModelLoad.GroupCards(false);
		}
		if( m_BCModelLoad != null ){
			m_BCModelLoad.DestoryModel();
			m_BCModelLoad.GroupCards(false);
		}
		if( m_EventPanelSlotGroupButtonClick != null ){
			m_EventPanelSlotGroupButtonClick( slot );
		}
		
		UIButtonRecordTable.Instance.sendRecord(
			UIButtonRecordTable.pageName.FriendSkillPage,
			UIButtonRecordTable.buttonName.friendSkillChengeTeam,
			false);
	}

	/// <summary>
	/// The friend variant leaves out any card of the friend card's family. It packs the player's
	/// matching cards from slot 0 and empties the remaining slots, without reloading any model. For
	/// example, with main 100100, friend0 200200, friend1 0 and friend card 200205: 200200 is
	/// skipped because 2002 equals 2002, the owned 1001 card goes to slot 0, and slots 1 and 2 are
	/// cleared.
	/// </summary>
	private void OnPanelSlotGroupButtonClickForFriend( FriendSkillViewerSlot slot )
	{
		Game.Card card = null;
		List<Game.Card> cardlst = new List<Game.Card>();
		if( slot.Entry.m_MainCardID != 0 && slot.Entry.m_MainCardID / 100 != slot.FriendCardID / 100 ){
			card = _FindCardByInfoID( slot.Entry.m_MainCardID );
			if( card != null ){
				cardlst.Add ( card );
			}
		}
		
		if( slot.Entry.m_FriendCardID0 != 0 && slot.Entry.m_FriendCardID0 / 100 != slot.FriendCardID / 100 ){
			card = _FindCardByInfoID( slot.Entry.m_FriendCardID0 );
			if( card != null ){
				cardlst.Add(card);
			}
		}
		
		if( slot.Entry.m_FriendCardID1 != 0 && slot.Entry.m_FriendCardID1 / 100 != slot.FriendCardID / 100 ){
			card = _FindCardByInfoID( slot.Entry.m_FriendCardID1 );
			if( card != null ){
				cardlst.Add(card);
			}
		}
		
		for(int index = 0; index < 3; index++){
			if(index < cardlst.Count){
				Game.GameApp.Instance.SelfData.CardGroupList[ m_CurGroupIndex ][ index ] = cardlst[index].ID;
				Game.GameApp.Instance.SelfData.CardGroupDataList[ m_CurGroupIndex ][ index ] = cardlst[index];
			}
			else{
				Game.GameApp.Instance.SelfData.CardGroupList[ m_CurGroupIndex ][ index ] = string.Empty;
				Game.GameApp.Instance.SelfData.CardGroupDataList[ m_CurGroupIndex ][ index ] = null;
			}
		}
		
		if( m_EventPanelSlotGroupButtonClick != null ){
			m_EventPanelSlotGroupButtonClick( slot );
		}

		manager.PopPage();
		
		if( m_EventPanelSlotGroupButtonClick != null ){
			m_EventPanelSlotGroupButtonClick( slot );
		}
	}
	
	/// <summary>
	/// Opens the card info page for the highest version of the clicked card's family, shown at
	/// level 99 with surpass times set ten above the player's wake-up star limit.
	/// </summary>
	private void OnPanelCardViewerClicked( CardViewer cardViewer )
	{
		// CardID / 100 * 100 rounds down to the family base, e.g. 123456 becomes 123400.
		Game.Card cInfo = MainUIGeneral.GenerateDefaultCard( GetMaxQualityCardInfoID (cardViewer.CardID / 100 * 100) , false);
		FriendSkillViewerPanel friendSkillPanel = widgetCollector.gameObject.GetComponent<FriendSkillViewerPanel>();
		UICardInfoPage cardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
		cardInfoPage.OnCardInfoPageLeave = OnCardInfoPageLeave;
		GameObject panel = cardInfoPage.panel;
		// The info page's panel is moved three levels up from the viewer panel. The viewer's
		// grandparent object is hidden until OnCardInfoPageLeave shows it again.
		panel.transform.parent = friendSkillPanel.transform.parent.parent.parent;
		cInfo.SurpassTimes = Game.GameApp.Instance.SelfData.WakeupStarLimit + 10;
		cInfo.Level = 99;
		cardInfoPage.AtlasCardInfo( cInfo , false, false);
		cardInfoPage.SetUpPanelDepth(35);
		friendSkillPanel.transform.parent.parent.gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Scans CardIDList in order for the first ID whose base equals CardID. It returns that ID if
	/// its Version_series is above zero, otherwise CardID, and also CardID when no ID matches. For
	/// example, for 123400, if 123403 comes first with Version_series 1, 123403 is returned.
	/// </summary>
	private int GetMaxQualityCardInfoID( int CardID )
	{
		List<int> cards = CommonData.Instance.CollectionDataTable.CardIDList;;
		foreach(int card in cards)
		{
			if( CardID == card / 100 * 100){
				if(CommonData.Instance.CollectionDataTable.Data[card].Version_series > 0){
					return card;
				}
				return CardID;
			}
		}
		return CardID;
	}
	
	/// <summary>
	/// Undoes the hiding done when the card info page was opened.
	/// </summary>
	private void OnCardInfoPageLeave()
	{
		FriendSkillViewerPanel friendSkillPanel = widgetCollector.gameObject.GetComponent<FriendSkillViewerPanel>();
		friendSkillPanel.transform.parent.parent.gameObject.SetActive( true );
	}
	
	private void Start()
	{
	}
	
	private void Update()
	{
	}
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
