/*
 * Runs the HUD of a character skill-demo scene, with buttons to go back, toggle enemy AI, pause
 * and change the demo character. The change-character button builds a card picker at runtime.
 * SetupCardSelector gathers collection and surpass cards, ProcessCardData groups them by
 * HeroSeries into DicAll, and SetupTypePanelItem lays out one scrollable section per group. A card
 * click stores selectID, and OK hands that ID to CharacterSkillDemo and the main controller. Every
 * dialog it opens locks the joystick, and each way of closing one unlocks it again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Game;

public class HUDSkillDemo : MonoBehaviour {
	public UIButton ChangeCharacterButton;
	public UIImageButton ChangeCameraButton;
	public UIButton AIButton;
	public UIButton BackButton;

	public UILabel BackBtnLabel;
	public UILabel AIBtnLabel;
	public UILabel ChangeCharactertnLabel;

    public GameObject AIOpenGameObject;

	/// <summary>
	/// Found by tag in Start. It may stay null if no "main_control" object exists, so callers check
	/// it.
	/// </summary>
	private TELRIRELMainController _pMainController;
	private Camera _pMainCamera;
	private UIMessageBox MsgBox;
	/// <summary>
	/// Stays at its initial 0 in this class, so UpdateCameraDistance takes its refocus branch.
	/// </summary>
	private float _pCameraDistance = 0;

	private GameObject panel;
	private GameObject basicUI;
	private WidgetsCollector widgets;
	private GameObject scrollViewPanel;
	private GameObject scrollBar;
	private GameObject okBtn;
	private GameObject cancelBtn;
	private UILabel showNumber;

	/// <summary>
	/// Scroll position restored after the picker is rebuilt. OnChangeCharacterBtnClick sets it to
	/// 0.002, and LastCardClicked re-applies it.
	/// </summary>
	public float scrollBarValue;
	/// <summary>
	/// InfoID of the card last clicked in the picker. A value of 0 means nothing is selected, and
	/// OnChangeOK then does nothing.
	/// </summary>
	public int selectID = 0;
	public CardButton selectCard;

	private GameObject typeScrollViewPanel;
	private float itemMove;
	private int findCount = 0;
	private int DicSum = 0;
	/// <summary>
	/// Cards from the surpass selector list whose section counts as found. The picker shows them
	/// without the need bar.
	/// </summary>
	private List<Card> cardInUse = new List<Card>();
	private List<Card> getCollCard = new List<Card>();
	/// <summary>
	/// Maps an ID rounded down to a multiple of 100 to the first CardIDList entry with that
	/// rounding and a positive Version_series.
	/// </summary>
	private Dictionary<int, int> DicQuality = new Dictionary<int, int>();

	private List<Card> AllList = new List<Card>();
	/// <summary>
	/// Picker sections keyed by HeroSeries. Each value holds the rounded-ID default cards of that
	/// series in list order.
	/// </summary>
	private Dictionary<int, List<Card>> DicAll = new Dictionary<int, List<Card>>();

	private List<GameObject> typeItemList = new List<GameObject>();

	private float center = 92;
	private List<float> moveList = new List<float>();

    /// <summary>
    /// Starts true, so enemies run their AI and the indicator is shown until the AI button is
    /// pressed.
    /// </summary>
    private bool AIOpen = true;
	public bool AI{
		get{
			return AIOpen;
		}
	}

	/// <summary>
	/// Orders cards by ascending InfoID, returning 0 for equal IDs.
	/// </summary>
	private class Card_SortByInfoID:IComparer<Card>
	{
		public int Compare (Card x, Card y)
		{
			if(x.InfoID>y.InfoID)
			{
				return 1;
			}
			else if(x.InfoID<y.InfoID)
			{
				return -1;
			}
			return 0;
		}
	}
	
	/// <summary>
	/// Reads the main camera's camera component, so a camera tagged "MainCamera" must exist.
	/// </summary>
	void Start () {
		_pMainCamera = GameObject.FindGameObjectWithTag("MainCamera").camera;
		GameObject mainControlObj = GameObject.FindGameObjectWithTag ("main_control");
		if (mainControlObj) {
			_pMainController = mainControlObj.GetComponent<TELRIRELMainController> ();
		}
		// Scales the whole HUD by the shared resize factor. Calling Start twice would compound the
		// scale.
		transform.localScale *= UIAutoResize.hudScale;
		
		if (BackBtnLabel != null) {
			BackBtnLabel.text = CommonData.Instance.TranslatedString (5066442);
		}
		if (AIBtnLabel != null) {
			AIBtnLabel.text = CommonData.Instance.TranslatedString (5066443);
		}
		if (ChangeCharactertnLabel != null) {
			ChangeCharactertnLabel.text = CommonData.Instance.TranslatedString (5066441);
		}

        // Shows the AI indicator to match AIOpen's initial true value.
        if (AIOpenGameObject != null)
        {
            AIOpenGameObject.SetActive(true);
        }

	}
		
	/// <summary>
	/// Refocuses the SmoothFollow camera on the main character's APControl and enables it, but only
	/// while _pCameraDistance is 0. It needs _pMainController and its MainPC to be set, or the call
	/// fails.
	/// </summary>
	public void UpdateCameraDistance () {

		if (_pMainCamera.GetComponent<SmoothFollow> () != null) {
			if (_pCameraDistance > 0) {
			} else if (_pCameraDistance == 0) {
				_pMainCamera.GetComponent<SmoothFollow>().FocusOn (_pMainController.MainPC.GetComponent<CharAnimation> ().APControl, false);
				_pMainCamera.GetComponent<SmoothFollow> ().enabled = true;
			}
		}
	}

	/// <summary>
	/// Opens a quit-confirmation dialog named "HUD_RecheckQuitGame", which OnPauseBtnClick looks
	/// for by name.
	/// </summary>
	public void OnBackBtnClick () {
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);
		GameObject recheck_quit_game = Instantiate(Resources.Load ("UILocal/HUD/HUD_RecheckQuitGame")) as GameObject;
		recheck_quit_game.name = "HUD_RecheckQuitGame";
		HUDRecheckQuitGame recheck_Quit_Game = recheck_quit_game.GetComponent<HUDRecheckQuitGame> ();

		recheck_Quit_Game.Title.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString (5002111);
		recheck_Quit_Game.Text.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString (5066444);

		// OK leaves the demo through CharacterSkillDemo only outside demo mode, then through the
		// main controller if one was found.
		recheck_Quit_Game.OnOK = delegate() {
			if(!GameSettings.IsDemoMode)
				CharacterSkillDemo.instance.LeaveSkillDemo();
			if(_pMainController)
				_pMainController.LeaveSkillDemo();
			SetJoystickLock(false);
		};
		recheck_Quit_Game.OnCancel = delegate() {
			SetJoystickLock(false);
			Destroy(recheck_quit_game);
		};
		// Locks the joystick while the dialog is up. Both dialog callbacks unlock it.
		SetJoystickLock(true);
	}

	/// <summary>
	/// Flips AIOpen, then pauses every enemy found by tag when AI is off, or resumes them when it
	/// is on.
	/// </summary>
	public void OnAIBtnClick () {
        if (AIOpen == true)
        {
            AIOpen = false;
        }
        else
        {
            AIOpen = true;
        }
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("enemy"))
        {
            if (enemy.activeSelf)
            {
                // Each tagged enemy must carry an NPCAI component, or this line throws.
                enemy.GetComponent<NPCAI>().SetPause(!AIOpen);
            }
        }
        if (AIOpenGameObject != null)
        {
            AIOpenGameObject.SetActive(AIOpen);
        }
	}
	
	/// <summary>
	/// Opens the option dialog only if neither it nor the quit dialog is already open. The game
	/// must also be in play, with no boss camera move, the main character alive and no controller
	/// menu showing.
	/// </summary>
	public void OnPauseBtnClick () {
        if (GameObject.Find("HUD_OptionDialog") == null&&GameObject.Find("HUD_RecheckQuitGame") == null)
		{
			if (_pMainController != null && _pMainController.GameState == (int)GameState.Playing && !_pMainController.BossCamMove && 
				_pMainController.IsMainPCAlive && !_pMainController.IsShowingControllerMenu) 
			{
				if ((int)TELRIRELFightingState.Instance.flow <= (int)TELRIRELFightingState.Flow.Playing) {
					// Tutorial mode loads the "_Tutorial" variant of the dialog prefab; otherwise
					// the plain prefab path is used.
					string hud_prefix = _pMainController.IsTutorialMode ? "_Tutorial" : string.Empty;
					GameObject optionDialog = Instantiate(Resources.Load("UILocal/HUD/HUD_OptionDialog" + hud_prefix)) as GameObject;
					optionDialog.name = "HUD_OptionDialog";
					if (BlurManager.Instance) {
						BlurManager.Instance._bUIMask.OnBlurEventMask ("blurplane");
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds the picker only when basicUI is null. Because Destroy(panel) also destroys basicUI,
	/// Unity's null comparison lets a later click rebuild it from scratch.
	/// </summary>
	public void OnChangeCharacterBtnClick()
	{
		if(basicUI==null)
		{
			SetupCardSelector();
			SetupBasicUI(transform.parent.gameObject);
			SetupBasicWidget();
			scrollBarValue = 0.002f;
			// The order matters: SetupCardSelector must fill DicAll and DicQuality, and
			// SetupBasicWidget must resolve scrollBar, before SetupTypePanelItem uses them.
			scrollBar.GetComponent<UIScrollBar>().value = 0.002f;
			SetupTypePanelItem(DicAll);
		}
		SetJoystickLock(true);
	}
	
	/// <summary>
	/// Does nothing until a card is picked. Picking the current default card only closes the panel;
	/// any other card replaces the default card and rebuilds the demo model.
	/// </summary>
	private void OnChangeOK()
	{
		if(selectID!=0)
		{
			if (selectID == CharacterSkillDemo.instance.defaultCard.InfoID) {
				selectID = 0;
				if(selectCard!=null)
					selectCard = null;
				Destroy (panel);
			} else {
				CharacterSkillDemo.instance.SetDefaultCard(MainUIGeneral.GenerateDefaultCard(selectID, true));
				// Sets SurpassTimes to the wake-up star limit plus 10. With a limit of 5, for
				// example, it becomes 15.
				CharacterSkillDemo.instance.defaultCard.SurpassTimes = GameApp.Instance.SelfData.WakeupStarLimit + 10;
				selectID = 0;
				if(selectCard!=null)
					selectCard = null;
				Destroy (panel);
				_pMainController.ChangeSkillDemoModle(CharacterSkillDemo.instance.defaultCard);
			}
			SetJoystickLock(false);
		}
	}
	
	/// <summary>
	/// For each summon ID in the surpass table, takes the first album card whose InfoID rounds down
	/// to it. For example, 12345 becomes 12345/100*100 = 12300. With no match, it falls back to a
	/// default card built from that entry's FragmentID, and null results are skipped.
	/// </summary>
	private List<Card> GetSurpassSelectorList()
	{
		List<Card> SurpassSelectorList = new List<Card>();
		List<Card> temp = new List<Card>();
		temp.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
		var SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
		for (int i = 0; i < SurpassCardList.Count; i++) {
			Card cardAlbumCard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item=>(SurpassCardList[i]==item.InfoID/100*100));
			cardAlbumCard = cardAlbumCard ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID, false);
			if (cardAlbumCard != null)
			{
				SurpassSelectorList.Add(cardAlbumCard);
			}
		}
		
		return SurpassSelectorList;
	}
	
	/// <summary>
	/// Rebuilds getCollCard from every CardIDList entry with Version_series above 0, and records
	/// the first ID per rounded code in DicQuality. It then fills cardInUse, and ProcessCardData
	/// regroups the cards into DicAll.
	/// </summary>
	private void SetupCardSelector()
	{
		cardInUse.Clear();
		List<Card> SurpassSelectorList = GetSurpassSelectorList();
		
		List<int> CardIDList = CommonData.Instance.CollectionDataTable.CardIDList;
		getCollCard.Clear();
		DicQuality.Clear();
		foreach (int card_id in CardIDList) {
			int nColCode = card_id / 100 * 100;
			if(CommonData.Instance.CollectionDataTable.Data[card_id].Version_series > 0)
			{
				if(!DicQuality.ContainsKey(nColCode))
				{
					DicQuality.Add(nColCode, card_id);
				}
				
				Card c = MainUIGeneral.GenerateDefaultCard(card_id, false);
				Card fc = MainUIGeneral.GenerateDefaultCard(nColCode, false);

				if (c != null)
				{
					getCollCard.Add(c);
				}
			}
			
		}
		
		// A surpass card counts as in use only if its rounded code is in DicQuality and its
		// Info.Type is 0. It is skipped when a listed card already has the same Info.Name as the
		// rounded default card.
		foreach (Card cardAlbumCard in SurpassSelectorList) {
			int colCode = cardAlbumCard.InfoID / 100 * 100;
			if(DicQuality.ContainsKey(colCode))
			{
				Card c = MainUIGeneral.GenerateDefaultCard(colCode, false);
				if(cardAlbumCard.Info.Type == 0)
				{
					if(cardInUse!=null && cardInUse.Count>0){
						bool bExit = false;
						foreach(Card hasCard in cardInUse)
						{
							if(c.Info.Name == hasCard.Info.Name)
							{
								bExit = true;
								break;
							}
						}
						if(!bExit)
						{
							cardInUse.Add (cardAlbumCard);
						}
					}
					else
					{
						cardInUse.Add (cardAlbumCard);
					}
					
				}
			}
		}
		ProcessCardData();
	}
	
	/// <summary>
	/// Creates the holding panel once, at depth 50 and covering a 1200 by 1200 collider area. Each
	/// call adds a fresh AtlasPanelContents prefab under it, and that prefab's WidgetsCollector
	/// becomes widgets.
	/// </summary>
	private void SetupBasicUI(GameObject parent)
	{
		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "AtlasPanel";
			panel.AddComponent<UIPanel>();
			panel.GetComponent<UIPanel>().depth = 50;
			panel.transform.localPosition = new Vector3(0f, 62f, -100);
			BoxCollider panelCollider = panel.AddComponent<BoxCollider>();
			panelCollider.size = new Vector3(1200f, 1200f, 1f);
		}
		GameObject newBasicUI = NGUITools.AddChild(panel, (Resources.Load("UILocal/Prefabs/AtlasPanelContents") as GameObject));
		newBasicUI.name = "AtlasPanelContents";	
		widgets = newBasicUI.GetComponent<WidgetsCollector>();		
		basicUI = newBasicUI;
	}
	
	/// <summary>
	/// Reads the picker's parts from fixed indices of widgets.collects: 0 is the scroll view, 1 the
	/// scroll bar, 2 the count label, 14 OK and 15 cancel. These indices must match the prefab's
	/// list.
	/// </summary>
	private void SetupBasicWidget()
	{
		scrollViewPanel = widgets.collects[0] as GameObject;
		scrollBar = widgets.collects[1] as GameObject;
		showNumber = (widgets.collects[2] as GameObject).GetComponent<UILabel>();
		okBtn = widgets.collects[14] as GameObject;
		cancelBtn = widgets.collects[15] as GameObject;

		// Depth 55 places the scroll view and bar above the holding panel's depth of 50.
		scrollViewPanel.GetComponent<UIPanel>().depth = 55;
		scrollBar.GetComponent<UIPanel>().depth = 55;
        scrollViewPanel.transform.parent.parent.GetComponent<UIPanel>().depth = 55;
        scrollViewPanel.transform.parent.parent.parent.GetComponent<UIAnchor>().enabled = false;
		
		if (okBtn != null && cancelBtn != null) {		
			okBtn.SetActive (true);
			okBtn.GetComponentInChildren<UILabel> ().text = MainUIGeneral.FormatString(5066446);				
			// OK stays disabled until OnCardBtnClick enables it, so OnChangeOK normally runs with
			// a selection.
			okBtn.GetComponent<UIButton>().isEnabled = false;
            ResetOKSpriteSize();
			
			cancelBtn.SetActive (true);		
			cancelBtn.GetComponentInChildren<UILabel> ().text = MainUIGeneral.FormatString (5066447);				
			
			
			EventDelegate.Add(okBtn.GetComponent<UIButton>().onClick, OnChangeOK);
			
			// Cancel clears the selection, destroys the whole panel with the picker and unlocks
			// the joystick.
			EventDelegate.Add(cancelBtn.GetComponent<UIButton>().onClick, 
			delegate(){
				selectID=0;	
				if(selectCard!=null)
						selectCard = null;
				Destroy (panel);
				SetJoystickLock(false);
			});								
		}

	}
	
	/// <summary>
	/// Replaces each collection card with a fresh default card at level 99 and SurpassTimes set to
	/// the star limit plus 10. It then rebuilds DicAll from that list.
	/// </summary>
	private void ProcessCardData()
	{
		AllList.Clear();
		foreach (Card card in getCollCard) {
			int colCode = card.InfoID / 100 * 100;
			Card fc = MainUIGeneral.GenerateDefaultCard(colCode, false);
			Card c = MainUIGeneral.GenerateDefaultCard(card.InfoID, false);
			c.SurpassTimes = GameApp.Instance.SelfData.WakeupStarLimit + 10;
			c.Level = 99;
			AllList.Add(c);
		}
		DicAll.Clear();
		getDicData(AllList, DicAll);
	}
	
	/// <summary>
	/// Walks the list in order and flushes each run of equal HeroSeries into setDic, storing the
	/// rounded-ID default card rather than the card itself. For example, series 1,1,2,1 gives runs
	/// [a,b], [c] and [d], which merge to 1:[a,b,d] and 2:[c]. If the first card's series is not 1,
	/// key 1 gets an empty list.
	/// </summary>
	private void getDicData(List<Card> getList, Dictionary<int, List<Card>> setDic)
	{
		int tempGroup = 1;
		List<Card> tempProcessList = new List<Card>();
		List<Card> eventList = new List<Card>();
		for (int i=0; i<getList.Count; i++) {
			Card card = getList[i];
			int colCode = card.InfoID / 100 * 100;
			Card fc = MainUIGeneral.GenerateDefaultCard(colCode, false);
			
			if(tempGroup!=CommonData.Instance.CollectionDataTable.Data[card.InfoID].HeroSeries)
			{
				CheckAddDicData(setDic, tempGroup, tempProcessList);
				
				tempGroup = CommonData.Instance.CollectionDataTable.Data[card.InfoID].HeroSeries;
				tempProcessList.Add (fc);
			}
			else
			{
				tempProcessList.Add (fc);
			}
			
		}
		CheckAddDicData(setDic, tempGroup, tempProcessList);
	}
	
	/// <summary>
	/// Copies the run before storing it, because the caller's list is cleared at the end and
	/// reused. An existing key gets a new list with the old cards first and then the new ones.
	/// </summary>
	private void CheckAddDicData(Dictionary<int, List<Card>> setDic, int cardGroup, List<Card> tempList )
	{
		List<Card> tempNew = new List<Card>();
		foreach(Card card in tempList)
		{
			tempNew.Add(card);
		}
		if(!setDic.ContainsKey(cardGroup))
		{
			setDic.Add (cardGroup, tempNew);
		}
		else
		{
			List<Card> setCardList = new List<Card>();
			if(setDic.TryGetValue(cardGroup, out setCardList))
			{
				List<Card> beginList = new List<Card>();
				foreach(Card beginCard in setCardList)
				{
					beginList.Add(beginCard);
				}
				
				foreach(Card endCard in tempNew)
				{
					beginList.Add(endCard);
				}
				setDic.Remove(cardGroup);
				setDic.Add(cardGroup, beginList);
			}
		}
		tempList.Clear();
	}
	
	/// <summary>
	/// Adds one atlastypeitem section per DicAll entry and one AtlasItem with a CardButton per
	/// non-null card. Sections are stacked downward by their computed height plus a 30-unit gap.
	/// </summary>
	private void SetupTypePanelItem(Dictionary<int, List<Card>> getDic)
	{
		int borderDown = 25;
		int temp_group = 1;
		
		typeItemList.Clear();
		itemMove = 0;
		findCount = 0;
		DicSum = 0;
		foreach(KeyValuePair<int, List<Card>> getCard in getDic)
		{
			scrollViewPanel.GetComponent<UIScrollView>().showScrollBars = UIScrollView.ShowCondition.OnlyIfNeeded;
			GameObject temp_cardItem = NGUITools.AddChild(scrollViewPanel,(Resources.Load("UILocal/Prefabs/atlastypeitem") as GameObject));
			typeScrollViewPanel = temp_cardItem.GetComponent<WidgetsCollector>().collects[0] as GameObject;
			UILabel TypeTitle = (temp_cardItem.GetComponent<WidgetsCollector>().collects[1] as GameObject).GetComponent<UILabel>();
			
			foreach(Card c in getCard.Value)
			{
				if(c!=null)
				{
					GameObject go = NGUITools.AddChild(typeScrollViewPanel,(Resources.Load("UILocal/Prefabs/AtlasItem") as GameObject));
					GameObject btn = NGUITools.AddChild(go,(Resources.Load("UILocal/Prefabs/CardButton") as GameObject));
					// Turns off the card button's own collider. Clicks reach the AtlasItem
					// container instead, through the UIButtonMessage added in CheckCardInUse.
					btn.GetComponent<BoxCollider>().enabled = false;
					go.GetComponent<AtlasItem>().CardBtn = btn;
					
					CheckCardInUse(c, btn, go);
					
					
					go.AddComponent<UIDragScrollView>();
					
					DicSum++;
				}
			}
			int temp = 0;
			// Rows are the card count divided by 6, rounded up. For example, 8 cards gives 2 rows.
			if(getCard.Value.Count%6==0)
			{
				temp = getCard.Value.Count/6;
			}
			else
			{
				temp = getCard.Value.Count/6 + 1;
			}
			
			float boxSize = 0;
			float boxCenter = 0;
			// With temp_group at 1, each section takes this titled branch. For 2 rows, boxSize =
			// 46 + 278 + 30 = 354 and boxCenter = -55.
			if(temp_group == 1)
			{
				// Uses the key as an index into the tip table when it is in range; otherwise it
				// shows the key number itself.
				if (getCard.Key<CommonData.Instance.CollectionTIPDataTable.Data.Count)
				{
					TypeTitle.text = CommonData.Instance.CollectionTIPDataTable.Data[getCard.Key].HeroTip;
				}
				else
				{
					TypeTitle.text = getCard.Key.ToString();
				}
				TypeTitle.gameObject.SetActive(true);
				boxSize = 46 + 139*temp + 15*temp;
				boxCenter = 0 + (-55 * (temp-1));
			}
			else
			{
				TypeTitle.gameObject.SetActive(false);
				boxSize = 139*temp + 15*(temp-1);
				boxCenter = 0 + (-55 * (temp-1));
			}
			
			typeScrollViewPanel.transform.localPosition = new Vector3(0, -25, 0);
			temp_cardItem.GetComponent<BoxCollider>().size = new Vector3(745f, boxSize+borderDown, 1f);
			temp_cardItem.GetComponent<BoxCollider>().center = new Vector3(0f, boxCenter-10, 1f);
			temp_cardItem.AddComponent<UIDragScrollView>();
			typeItemList.Add(temp_cardItem);
			moveList.Add(itemMove);
			temp_cardItem.transform.localPosition = new Vector3(0, itemMove, 0);
			// The next section starts below this one. For a 354 box, the offset drops by 384.
			itemMove = itemMove - boxSize - 30;
		}
		StartCoroutine(RunSetScrollBar(0.25f));
		// The count label shows the tip text of entry 10003, then cards in use over total cards.
		showNumber.text = CommonData.Instance.CollectionTIPDataTable.Data[10003].HeroTip +": "+findCount+"/"+DicSum;
	}
	
	/// <summary>
	/// Waits the given seconds and snaps the bar to 0. One frame later it restores scrollBarValue.
	/// </summary>
	private IEnumerator RunSetScrollBar(float wt)
	{
		yield return new WaitForSeconds(wt);
		scrollBar.GetComponent<UIScrollBar>().value = 0;
		
		CDaemon.CallAfterFrames(1,delegate() 
		                        {
			LastCardClicked();
		});
	}
	
	private void LastCardClicked()
	{
		scrollBar.GetComponent<UIScrollBar>().value = scrollBarValue;
	}
		
	/// <summary>
	/// Puts all cards into a single untitled section instead of one section per group. For 13
	/// cards, rows = 3 and boxSize = 417 + 30 = 447.
	/// </summary>
	private void SetupTypePanelItemUseGrid(Dictionary<int, List<Card>> getDic)
	{
		int temp_group = 1;
		
		typeItemList.Clear();
		findCount = 0;
		DicSum = 0;
		GameObject temp_cardItem = NGUITools.AddChild(scrollViewPanel,(Resources.Load("UILocal/Prefabs/atlastypeitem") as GameObject));
		typeScrollViewPanel = temp_cardItem.GetComponent<WidgetsCollector>().collects[0] as GameObject;
		UILabel TypeTitle = (temp_cardItem.GetComponent<WidgetsCollector>().collects[1] as GameObject).GetComponent<UILabel>();
		GameObject myArrow = (temp_cardItem.GetComponent<WidgetsCollector>().collects[2] as GameObject);
		
		foreach(KeyValuePair<int, List<Card>> getCard in getDic)
		{
			foreach(Card c in getCard.Value)
			{
				if(c!=null)
				{
					GameObject go = NGUITools.AddChild(typeScrollViewPanel,(Resources.Load("UILocal/Prefabs/AtlasItem") as GameObject));
					GameObject btn = NGUITools.AddChild(go,(Resources.Load("UILocal/Prefabs/CardButton") as GameObject));
					btn.GetComponent<BoxCollider>().enabled = false;
					go.GetComponent<AtlasItem>().CardBtn = btn;
					
					CheckCardInUse(c, btn, go);
					
					
					go.AddComponent<UIDragScrollView>();
					scrollBar.GetComponent<UIScrollBar>().value = 0.01f;
					
					DicSum++;
				}
			}
		}
		
		int temp = 0;
		if(DicSum%6==0)
		{
			temp = DicSum/6;
		}
		else
		{
			temp = DicSum/6 + 1;
		}
		
		float boxSize = 0;
		if(temp_group == 0)
		{
			TypeTitle.text = string.Empty;
			TypeTitle.gameObject.SetActive(true);
			boxSize = 46 + 139*temp + 15*temp;
		}
		else
		{
			TypeTitle.gameObject.SetActive(false);
			boxSize = 139*temp + 15*(temp-1);
		}
		float fCenter = center+boxSize/2;
		float fBoxCenter = 0;
		if(temp_group == 0)
		{
			fBoxCenter = fCenter - boxSize - 20;
		}
		else
		{
			fBoxCenter = fCenter - boxSize - 20 - 35;
		}
		
		
		temp_cardItem.GetComponent<BoxCollider>().size = new Vector3(Screen.width, boxSize, 1f);
		// The collider is as wide as the screen and its center moves down 45 units per row.
		temp_cardItem.GetComponent<BoxCollider>().center = new Vector3(0f, -45*temp, 1f);
		
		temp_cardItem.AddComponent<UIDragScrollView>();
		typeItemList.Add(temp_cardItem);
		temp_cardItem.transform.localPosition = new Vector3(0, 0, 0);
		showNumber.text =  CommonData.Instance.CollectionTIPDataTable.Data[10003].HeroTip +": "+findCount+"/"+DicSum;
		
		typeScrollViewPanel.transform.localPosition = new Vector3(0f, 0f, 0);
		
		scrollBar.GetComponent<UIScrollBar>().value = 0.01f;
		
		// Restores the saved scroll position 0.25 seconds later, after the 0.01 set above.
		StartCoroutine(RunSetScrollBarValue(0.25f, scrollBarValue));
		myArrow.GetComponent<UISprite>().spriteName = string.Empty;
	}
	
	/// <summary>
	/// The second argument receives the CardButton object and the third the AtlasItem container. A
	/// card counts as found when its rounded ID matches the rounded ID of any card in cardInUse.
	/// </summary>
	private void CheckCardInUse(Card itemCard, GameObject cardObj, GameObject btn)
	{
		bool hasBeen = false;
		int tempQuality = 0;
		foreach(Card inCard in cardInUse)
		{
			tempQuality = inCard.InfoID/100*100;
			Card c = MainUIGeneral.GenerateDefaultCard (tempQuality, false);
			int temp = itemCard.InfoID/100*100;
			Card t = MainUIGeneral.GenerateDefaultCard (temp, false);
			
			if(c.InfoID == t.InfoID)
			{
				hasBeen = true;
				break;
			}
		}
		if(hasBeen)
		{
			findCount++;
			Card trueCard = null;
			// When the ID is in DicQuality, displays the first-listed variant at that table row's
			// LV, with SurpassTimes set to the star limit plus 10; otherwise it displays the card
			// as given.
			if(DicQuality.ContainsKey(itemCard.InfoID))
			{
				tempQuality = 0;
				if(DicQuality.TryGetValue(itemCard.InfoID, out tempQuality))
				{
					trueCard = MainUIGeneral.GenerateDefaultCard (tempQuality, false);
					int trueStar = CommonData.Instance.CollectionDataTable.Data[tempQuality].STAR;
					int trueLv = CommonData.Instance.CollectionDataTable.Data[tempQuality].LV;
					trueCard.SurpassTimes = GameApp.Instance.SelfData.WakeupStarLimit + 10;
					trueCard.Level = trueLv;
				}
			}
			else
			{
				trueCard = itemCard;
			}
			cardObj.GetComponent<CardButton>().ShowAtlasCardButton(trueCard, true, false);
			// Clicks on the container call OnCardBtnClick on this HUD object.
			btn.AddComponent<UIButtonMessage>();
			btn.GetComponent<UIButtonMessage>().target = gameObject;
			btn.GetComponent<UIButtonMessage>().functionName = "OnCardBtnClick";
			
			btn.GetComponent<AtlasItem>().HideNeedBar();
		}
		else
		{
			Card trueCard = null;
			if(DicQuality.ContainsKey(itemCard.InfoID))
			{
				tempQuality = 0;
				if(DicQuality.TryGetValue(itemCard.InfoID, out tempQuality))
				{
					trueCard = MainUIGeneral.GenerateDefaultCard (tempQuality, false);
					int trueStar = CommonData.Instance.CollectionDataTable.Data[tempQuality].STAR;
					int trueLv = CommonData.Instance.CollectionDataTable.Data[tempQuality].LV;
					trueCard.SurpassTimes = GameApp.Instance.SelfData.WakeupStarLimit + 10;
					trueCard.Level = trueLv;
				}
			}
			else
			{
				trueCard = itemCard;
			}
			cardObj.GetComponent<CardButton>().QualityBtnCard = trueCard;
			cardObj.GetComponent<CardButton>().ShowAtlasCardButton(trueCard, false, false);
			btn.AddComponent<UIButtonMessage>();
			btn.GetComponent<UIButtonMessage>().target = gameObject;
			btn.GetComponent<UIButtonMessage>().functionName = "OnCardBtnClick";
			
			// Cards not in use get a need bar built from the card for their surpass entry's
			// FragmentID.
			Card surpassCard = MainUIGeneral.GenerateDefaultCard (CommonData.Instance.SurpassDataTable.GetSurpassData(itemCard.InfoID).FragmentID, false);
			btn.GetComponent<AtlasItem>().ShowNeedBar(surpassCard);
		}
	}
	
	private IEnumerator RunSetScrollBarValue(float wt, float value)
	{
		yield return new WaitForSeconds(wt);
		scrollBar.GetComponent<UIScrollBar>().value = value;
	}
	
	/// <summary>
	/// Hides the marker of the previous selection and shows it on the clicked card. It then stores
	/// that card's InfoID in selectID and enables OK.
	/// </summary>
	private void OnCardBtnClick(GameObject src)
	{
		GameObject btnCard = src.GetComponent<AtlasItem>().CardBtn;
		if(selectCard != null)
		{
			selectCard.stater.SetActive(false);	
		}
		
		selectCard = btnCard.GetComponent<CardButton>();
		
		selectCard.stater.SetActive(true);
		selectID = selectCard.ButtonCard.InfoID;
		okBtn.GetComponent<UIButton>().isEnabled = true;
		ResetOKSpriteSize();
	}
	
	/// <summary>
	/// Disables the JoystickUI while locked and enables it when unlocked. It does nothing when no
	/// object is tagged "joystick".
	/// </summary>
	private void SetJoystickLock(bool lock_button)
	{
		GameObject objJoystick = GameObject.FindGameObjectWithTag("joystick");
		if(objJoystick)
		{
			objJoystick.GetComponent<JoystickUI>().enabled = !lock_button;
		}
	}

    /// <summary>
    /// Sets the OK button's first child sprite to 175 by 75, both when OK is first shown and after
    /// each selection enables it.
    /// </summary>
    private void ResetOKSpriteSize()
    {
        if (okBtn)
        {
            UISprite sprite = okBtn.GetComponentInChildren<UISprite>();
            sprite.width = 175;
            sprite.height = 75;
        }
    }
}
