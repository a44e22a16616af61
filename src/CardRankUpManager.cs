/*
 * Drives a card rank-up flow. A card selector lists album cards, and picking one opens a sample
 * info page. Confirming opens the rank-up page, built from the card's first rank-up data and from
 * the album cards that match each required material. Starting the rank-up gathers the cards in the
 * material slots and sends a rank-up message; on a successful reply the card is cleared from
 * invalid group slots, an animation plays and the card info page is refreshed. CardOnRankUp,
 * CardRankUpData and MaterialInBag are shared state, and SetPageManager must run before Start,
 * which reads the info page from the manager.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class CardRankUpManager : MonoBehaviour {
	public delegate void CallBackDelegate();
	public delegate void RankUpDelegate( CardRankUpManager cardRankUpManager );
	public delegate void RankUpMaterial( CardRankUpManager cardRankUpManager, Card card, int amount );
	public delegate void RankUpToFeedCard( CardRankUpManager cardRankUpManager, Card card );

	/// <summary>
	/// Title for the selector page, looked up once when the component is created.
	/// </summary>
	private string ssCardPageTitle = CommonData.Instance.TranslatedString( 5000143 );

	/// <summary>
	/// Set true when a rank-up reply carries no error code and read in OnAnimationFinish; nothing
	/// shown here sets it back to false.
	/// </summary>
	public bool isRankUp = false;

	private Card _cardOnRankUp = null;
	public Card CardOnRankUp{ get{return _cardOnRankUp;} set{_cardOnRankUp = value;} }

	private RankupData _cardRankUpData = null;
	/// <summary>
	/// The setter rebuilds MaterialInBag, so CardOnRankUp must be assigned first: the material
	/// lists are filtered from the album with that card removed. Setting null leaves the previous
	/// MaterialInBag in place.
	/// </summary>
	private RankupData CardRankUpData{ 
		get{ return _cardRankUpData; } 
		set{ 
			_cardRankUpData = value;
			if( null != _cardRankUpData ) {
				MaterialInBag = new Dictionary<int, List<Card>>();
				for( int i = 0; i < _cardRankUpData.Materials.Count; ++i ) {
					// Duplicate material IDs share one list, e.g. Materials [7, 7, 9] gives two
					// keys, 7 and 9.
					if( !MaterialInBag.ContainsKey( _cardRankUpData.Materials[i] ) ) {
						List<Card> tCardList = GetMatrialListInBag( _cardRankUpData.Materials[i] );
						CardSorting.SortCards( tCardList, SortType.LV );
						// The stored list is the level sort in reverse order.
						tCardList.Reverse();
						MaterialInBag.Add( _cardRankUpData.Materials[i], tCardList );
					}
				}
			}
		} 
	}

	private Dictionary<int, List<Card>> _materialInBag = null;
	private Dictionary<int, List<Card>> MaterialInBag{ get{return _materialInBag;} set{_materialInBag = value;} }

	/// <summary>
	/// Cards in the rank-up page's material slots; filled by OnStartRankUp and
	/// RefreshMaterialAmount, read by SendRankUpMsg.
	/// </summary>
	private List<Card> materialList = null;
	private List<Card> MaterialList{ get{return materialList;} set{materialList = value;} }

	public List<Card> CardList{
		get{
			return MainUIGeneral.GetCardAlbumList();
		}
	}

	public List<List<string>> CardGroupList{
		get{
			return GameApp.Instance.SelfData.CardGroupList;
		}
	}

	public List<List<Card>> CardGroup{
		get{
			return MainUIGeneral.GetGroupCardList();
		}
	}

	public CallBackDelegate OnShowInfoPage;
	public CallBackDelegate OnHideInfoPage;
	public CallBackDelegate OnCheckTotalPower;

	private UIPageManager manager;

	public UICardInfoPage CUICardInfoPage;

	public GameObject CardinfoManagerObj;

    private GameObject _currentRankUpPage = null;
	private GameObject _currentCardSampleInfo = null;
	private GameObject _currentRankUpAnimation = null;
	private CardSelector _cardSelector = null;

	public GameObject cardRankUpPagePref;
	public GameObject cardSampleInfoPref;
	public GameObject rankUpAnimationPref;

	public RankUpDelegate OnCardRankUpLeave;
	public RankUpDelegate OnEnterStoreFn;
	public RankUpDelegate OnEnterGoldStoreFn;
	public RankUpToFeedCard OnEnterFeedCard;
	public RankUpMaterial OnEnterDropGuide;

	private CardRankUpPage cardRankUpPage = null;

	/// <summary>
	/// The reply handler is registered before any page opens. With no chosen card and no card
	/// returning from the feed flow, the selector opens; otherwise confirmation runs at once, which
	/// needs one of those two sources to supply CardOnRankUp.
	/// </summary>
	private void Start() {
		GameApp.Instance.MsgHandler.Listener.OnCardRankup = OnRankUpMsgRecive;

		if( null == CardOnRankUp && null == Main.Instance.RankUpToFeedCard ) {
			ShowCurrentSSCardPage( null );
		}
		else {
			OnCardConfirm( null );
		}

        // Used later by FinishRankUp and OnAnimationFinish to drive the card info display.
        CUICardInfoPage = manager.GetPage("UICardInfoPage") as UICardInfoPage;
	}

	public void SetPageManager( UIPageManager pageManager ) {
		manager = pageManager;
	}

	/// <summary>
	/// Guarded on _currentCardSampleInfo, so only one sample page exists; its OK leads to
	/// OnCardConfirm, its cancel clears the selection.
	/// </summary>
	private void ShowCardSampleInfoPage( Card card ) {
		if( null == _currentCardSampleInfo ) {
			GameObject tCardSampleInfoPage = NGUITools.AddChild( gameObject, cardSampleInfoPref );

			tCardSampleInfoPage.transform.localPosition = new Vector3( 0, 0, -3 );

			CardSampleInfoPage tCardSampleInfoPageScript = tCardSampleInfoPage.GetComponent<CardSampleInfoPage>();
			tCardSampleInfoPageScript.OnOKFunction = OnCardConfirm;
			tCardSampleInfoPageScript.OnCancelFunction = OnCardSelectCancel;
			tCardSampleInfoPageScript.ShowCardSamplePage( card, string.Empty );

			_currentCardSampleInfo = tCardSampleInfoPage;
		}
	}

	/// <summary>
	/// Indices of every card group, e.g. three groups give [0, 1, 2].
	/// </summary>
	private List<int> GroupInsert{
		get{
			List<int> tList = new List<int>();
			
			for( int i = 0; i < CardGroupList.Count; ++i ) {
				tList.Add( i );
			}
			return tList;
		}
	}

	/// <summary>
	/// Cards placed in the given groups, with null slots skipped, are passed to the selector as
	/// cards in use. The selector is created only when none exists.
	/// </summary>
	private void ShowSSCardPage( bool hasRemoveBtn, List<int> insertGroup ) {
		if( null == _cardSelector ) {
			List<Card> tMenuItemsIDInUsing = new List<Card>();
			foreach( int groupIndex in insertGroup ) {
				for( int i = 0; i < CardGroup[ groupIndex ].Count; ++i ) {
					if( null != CardGroup[ groupIndex ][ i ] ) {
						tMenuItemsIDInUsing.Add( CardGroup[ groupIndex ][ i ] );
					}
				}
			}

			CardSelector.SingleProperties tProperties = new CardSelector.SingleProperties();
			tProperties.titleStr = ssCardPageTitle;
			tProperties.cardsInUsing = tMenuItemsIDInUsing;
			tProperties.OnBackFN = LeaveSSCardPage;
			tProperties.hasRemove = false;
			tProperties.OnCardSelect = OnCardSelect;
			tProperties.GetEnableListFN = GetCardEnableList;

			// Kept so confirmation or SurpassToRankUp can close it with a transition before
			// opening the rank-up page.
			_cardSelector = CardSelector.Show( gameObject, Vector3.zero, tProperties, false, false );
		}
	}

    /// <summary>
    /// Callbacks are wired before ShowCardRankUpPage so the page can raise them from its first
    /// display.
    /// </summary>
    private void ShowCardRankUpPage( Card rankUpCard, RankupData rankUpData, Dictionary<int, List<Card>> materialInBag ) {
        if( null == _currentRankUpPage ) {
            GameObject tCardRankUpPage = NGUITools.AddChild( gameObject, cardRankUpPagePref );

            cardRankUpPage = tCardRankUpPage.GetComponent<CardRankUpPage>();
            cardRankUpPage.OnBackFN = RankUpPageBackToSurpass;
            cardRankUpPage.OnStartRankUpFN = OnStartRankUp;
			cardRankUpPage.OnEnterStoreFN = EnterStoreBuyMoney;
			cardRankUpPage.OnEnterGoldStoreFN = EnterStoreBuyGold;
			cardRankUpPage.OnRankUpDropGuide = EnterDropGuide;
			cardRankUpPage.OnPageToFeedCard = PageToFeedCard;
            cardRankUpPage.ShowCardRankUpPage( rankUpCard, rankUpData, materialInBag );
            _currentRankUpPage = tCardRankUpPage;
        }
    }

	/// <summary>
	/// Returns the existing animation object if one was already created.
	/// </summary>
	private GameObject ShowRankUpAnimation() {
		if( null == _currentRankUpAnimation ) {
			GameObject tRankUpAnimationPage = NGUITools.AddChild( gameObject, rankUpAnimationPref );

			_currentRankUpAnimation = tRankUpAnimationPage;
		}
		return _currentRankUpAnimation;
	}

	/// <summary>
	/// Material entries whose ID is "-1" are left out, e.g. slots [a, "-1", b] send [a, b]. The
	/// target rank comes from the current CardRankUpData.
	/// </summary>
	private void SendRankUpMsg( bool isGoldRankup ) {
		List<string> tCardInHold = new List<string>();
		for( int i = 0; i < MaterialList.Count; ++i ) {
			if( MaterialList[i].ID != "-1" ) {
				tCardInHold.Add( MaterialList[i].ID );
			}
		}
		
		GameApp.Instance.MsgHandler.CardRankup( CardOnRankUp.ID, tCardInHold, CardRankUpData.NextRankInfoID, isGoldRankup );
	}

	/// <summary>
	/// Closes the rank-up page and plays the animation on CardOnRankUp; OnAnimationFinish continues
	/// the flow once it ends.
	/// </summary>
	private void FinishRankUp() {
		if( null != _currentRankUpPage && null != _currentRankUpPage.GetComponent<CardRankUpPage>() ) {
			_currentRankUpPage.GetComponent<CardRankUpPage>().LeaveFunction( null );
		}
		
		_currentRankUpPage = null;

		GameObject tRankUpAnimation = ShowRankUpAnimation();
		CUICardInfoPage.GetCardInfoPage.EnableIdolInfoCamera( true );

		tRankUpAnimation.GetComponent<CardPageAnimation>().ExcuteAnimation( OnAnimationFinish, CardOnRankUp );

		if( null != OnHideInfoPage ) {
			OnHideInfoPage();
		}
	}

	/// <summary>
	/// Cancels any open selector and hands control back to the owner through OnCardRankUpLeave.
	/// </summary>
	private void LeaveCardRankUpPage( UIPageAnimation uiPageAnimation ) {
		if( null != _cardSelector ) {
			_cardSelector.CancelDestroy();
		}

		if( null != OnCardRankUpLeave ) {
			OnCardRankUpLeave( this );
		}
    }

	private void ShowCurrentCardRankUpPage( UIPageAnimation uiPageAnim ) {
		ShowCardRankUpPage( CardOnRankUp, CardRankUpData, MaterialInBag );
	}

	private void ShowCurrentSSCardPage( UIPageAnimation uiPageAnim ) {
		ShowSSCardPage( false, GroupInsert );
	}

	/// <summary>
	/// Collects album cards whose InfoID equals the material ID, after removing the card being
	/// ranked up from the album list.
	/// </summary>
	private List<Card> GetMatrialListInBag( int id ) {
		List<Card> tCardList = new List<Card>();
		tCardList = CardList;
		tCardList.Remove( CardOnRankUp );

		List<Card> tResultList = new List<Card>();

		for( int i = 0; i < tCardList.Count; ++i ) {
			if( tCardList[i].InfoID == id ) {
				tResultList.Add( tCardList[i] );
			}
		}

		return tResultList;
	}

	/// <summary>
	/// Both parameters are ignored; each album card with no first rank-up data is marked Disable,
	/// and other cards get no entry.
	/// </summary>
	private Dictionary<string, CardEnable> GetCardEnableList( List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList ) {
		Dictionary<string, CardEnable> tDictEnableCards = new Dictionary<string, CardEnable>();
		List<Card> tForbidRankupCard = CardList.FindAll( delegate( Card card ) {
			RankupData tNextRankUpInfo = CommonData.Instance.RankupDataTable.GetFirstRankupData( card.InfoID );
			return ( null == tNextRankUpInfo );
		} );

		foreach( Card card in tForbidRankupCard ) {
			tDictEnableCards[ card.ID ] = CardEnable.Disable;
		}

		return tDictEnableCards;
	}

	/// Delete card data in card group list, according to the given card (to be evolution)
	/// Also change the card group data in client and server.
	private void ModifyRankupCardStateInGroup( Card card ) {
		// A card is cleared only when it sits in the wrong kind of slot: Equipment in indices 0–2
		// or General in index 3 and up. E.g. a General card at index 3 in ["a","b","c","d"]
		// becomes an empty string there. Only its first position in each group is checked.
		Dictionary<int, List<string>> tGroupsModified = new Dictionary<int, List<string>>();

		for( int i = 0; i < GameApp.Instance.SelfData.CardGroupList.Count; ++i ) {
			List<string> tGroup = GameApp.Instance.SelfData.CardGroupList[i];
			if( tGroup.Contains( card.ID ) ) {
				int tCardIndex = tGroup.IndexOf( card.ID );
				if( ( tCardIndex < 3 && card.Info.Type == CardType.Equipment )
				   || ( tCardIndex >= 3 && card.Info.Type == CardType.General ) ) {
					// Remove card data from corresponding group.
					tGroup[tCardIndex] = string.Empty;
					GameApp.Instance.SelfData.CardGroupList[i] = tGroup;
					// Each group index is added at most once because i is unique per loop pass.
					tGroupsModified.Add( i, tGroup );
				}
			}
		}
		// The server is told only when some group changed, sending the current group ID with the
		// changed groups.
		if( tGroupsModified.Count != 0 ) {
			GameApp.Instance.MsgHandler.FormCardGroup( GameApp.Instance.SelfData.CurrentGroupID, tGroupsModified );
		}
	}

	/// <summary>
	/// External entry point; the card is set before the data because the data setter reads it.
	/// </summary>
	public void SurpassToRankUp( Card card ) {
		CardOnRankUp = card;
		CardRankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData( card.InfoID );

		if( null!= _cardSelector ) {
			_cardSelector.LeaveFunction( ShowCurrentCardRankUpPage );
		}
		else {
			ShowCurrentCardRankUpPage( null );
		}
	}

	/// <summary>
	/// When returning from the feed flow, the album entry with the same ID replaces CardOnRankUp.
	/// Clearing RankUpToFeedCard stops a later Start from taking this path again.
	/// </summary>
	private void OnCardConfirm( UIPageAnimation uiPageAnim ) {
		if( null != Main.Instance.RankUpToFeedCard ) {
			foreach( Card card in GameApp.Instance.SelfData.CardAlbum.Values ) {
				if( card.ID == Main.Instance.RankUpToFeedCard.ID ) {
					CardOnRankUp = card;
				}
			}

			Main.Instance.RankUpToFeedCard = null;
		}

		CardRankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData( CardOnRankUp.InfoID );

		if( null != _cardSelector ) {
			_cardSelector.LeaveFunction( ShowCurrentCardRankUpPage );
		}
		else {
			ShowCurrentCardRankUpPage( null );
		}
	}

	/// <summary>
	/// Caches the page component on first use, then reloads MaterialList from its slots.
	/// </summary>
	public void RefreshMaterialAmount() {
		if( null != cardRankUpPage ) {
			cardRankUpPage.RefreshMaterialInfo();
		}
		else if( null != _currentRankUpPage ) {
			cardRankUpPage = _currentRankUpPage.GetComponent<CardRankUpPage>();

			if( null != cardRankUpPage ) {
				cardRankUpPage.RefreshMaterialInfo();
			}
		}

		MaterialList = cardRankUpPage.CardInMaterialPN;
	}

	/// <summary>
	/// Same lookup as RefreshMaterialAmount, but updates the charge display only.
	/// </summary>
	public void RefreshButton() {
		if( null != cardRankUpPage ) {
			cardRankUpPage.UpdateDisplayChargeInfo();
		}
		else if( null != _currentRankUpPage ) {
			cardRankUpPage = _currentRankUpPage.GetComponent<CardRankUpPage>();
			
			if( null != cardRankUpPage ) {
				cardRankUpPage.UpdateDisplayChargeInfo();
			}
		}
	}

	/// <summary>
	/// Dropping the sample page clears the selection, so a new tap starts fresh.
	/// </summary>
	private void OnCardSelectCancel( UIPageAnimation uiPageAnim ) {
		CardOnRankUp = null;
		CardRankUpData = null;
	}

	private void LeaveSSCardPage( CardSelector selector ) {
		if( null != selector ) {
			selector.LeaveFunction( LeaveCardRankUpPage );
		}
		else {
			LeaveCardRankUpPage( null );
		}
	}

	/// <summary>
	/// The tapped card becomes CardOnRankUp, which OnCardConfirm then uses.
	/// </summary>
	private void OnCardSelect( Card card, UILabel bottomLeft, UILabel bottomRight ) {
		if( null != card ) {
			ShowCardSampleInfoPage( card );
			CardOnRankUp = card;
		}
	}

	private void OnCardInfoPageBack( UIPageAnimation uiPageAnim ){
	}

	private void OncardRankUpPageBack( CardRankUpPage rankUpPage ) {
		if( null != rankUpPage ) {
			rankUpPage.LeaveFunction( ShowCurrentSSCardPage );
		}
		else {
			ShowCurrentSSCardPage( null );
		}
	}

	/// <summary>
	/// Back from the rank-up page leaves the whole flow rather than returning to the selector.
	/// </summary>
	private void RankUpPageBackToSurpass( CardRankUpPage rankUpPage ) {
		if( null != rankUpPage ) {
			rankUpPage.LeaveFunction( LeaveCardRankUpPage );
		}
		else {
			LeaveCardRankUpPage( null );
		}
	}

	private void PageToFeedCard( CardRankUpPage rankUpPage, Card card ) {
		if( null != OnEnterFeedCard ) {
			OnEnterFeedCard( this, card );
		}
	}

	/// <summary>
	/// Buttons stay disabled until the reply arrives; OnRankUpMsgRecive re-enables them only on
	/// failure.
	/// </summary>
	private void OnStartRankUp( CardRankUpPage rankUpPage ) {
		MaterialList = rankUpPage.CardInMaterialPN;
        rankUpPage.EnableAllButton(false);

		SendRankUpMsg( rankUpPage.IsGoldRankup );
	}

    private void OnAnimationFinish(CardPageAnimation animation)
    {
        // For a General card after a successful rank-up, the refreshed card's quality picks the
        // message text at index quality−1, e.g. quality 2 uses the second entry; quality 0 shows
        // nothing.
        if (CardOnRankUp.Info.Type == CardType.General && isRankUp)
        {
            Card mBackCard = GameApp.Instance.SelfData.FindCard(_cardOnRankUp.ID);
            int[] mQualityAlumniStrs = new int[] {5000281,5000282,5000283,5000284};
            if (mBackCard.Info.Quality > 0)
            {
                UIMessageBox.Show(gameObject.GetComponent<UIPanel>(),
                                  MainUIGeneral.FormatString(5000031),
                                  MainUIGeneral.FormatString(mQualityAlumniStrs[mBackCard.Info.Quality-1]),
                                  MainUIGeneral.FormatString(5000014));
            }

        }

		// After the page pops, the info page is shown again and refreshed from the album entry,
		// then total power is rechecked.
		Main.Instance.PageManager.PopPage();

		if( null != OnShowInfoPage ) {
			OnShowInfoPage();
		}

        CUICardInfoPage.RenewCardInfo(GameApp.Instance.SelfData.CardAlbum[_cardOnRankUp.ID], true);

        if( null != OnCheckTotalPower ) {
            OnCheckTotalPower();
        }
	}


	private void InfoPageBack() {
		Main.Instance.HideBottomButtons( false );

		// ReleaseAsset is run by name 0.3 seconds later.
		Invoke( "ReleaseAsset", 0.3f );

		if( null != OnCardRankUpLeave ) {
			OnCardRankUpLeave( this );
		}
	}

	private void ReleaseAsset() {
	}

	private void OnRankUpMsgRecive( WebMsg msg ) {
		// A reply with no error code advances the tutorial step; m_Result separately decides
		// between finishing and re-enabling the page.
		if(msg.ErrorCode == (int)ErrorCode.None ){
			CourseManager.Instance.NextStepForSendMessage();
		}
		CardRankupMsg tMsg = msg as CardRankupMsg;

		if(tMsg.ErrorCode == (int)ErrorCode.None ){
			isRankUp = true;
		}
		if( tMsg.m_Result ) {
			MessageHandler handler = GameApp.Instance.MsgHandler;
			handler.sendResponse( true );

			// Uses the album entry for the card's ID so the slot check reads the card's current
			// Info.Type.
			ModifyRankupCardStateInGroup( GameApp.Instance.SelfData.CardAlbum[_cardOnRankUp.ID] );
			Main.Instance.RefreshUserInfo();
			FinishRankUp();
		}
		else if( null != cardRankUpPage ) {
			cardRankUpPage.EnableAllButton( true );
		}
	}

	private void OnDestroy() {
		// Clears this component's object references when it is destroyed.
		MRelease.ClearAllObjectPoint( this );
	}

	private void EnterStoreBuyMoney( CardRankUpPage rankUpPage ) {
		if( null != OnEnterStoreFn ) {
			OnEnterStoreFn( this );
		}
	}

	private void EnterStoreBuyGold( CardRankUpPage rankUpPage ) {
		if( null != OnEnterGoldStoreFn ) {
			OnEnterGoldStoreFn( this );
		}
	}

	private void EnterDropGuide( CardRankUpPage rankUpPage, Card card, int amount ) {
		if( null != OnEnterDropGuide ) {
			// CardinfoManagerObj is set only when a drop-guide handler is attached.
			CardinfoManagerObj = gameObject;
			OnEnterDropGuide( this, card, amount );
		}
	}

}
