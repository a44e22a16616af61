/*
 * Runs the continue-or-leave screen shown during a battle. Start pauses animation and enemy AI,
 * fills the text and the three shortcut items, and reveals the leave buttons a few frames later. A
 * leave choice goes through GoToFun, which stores it in actionType, asks for confirmation and, on
 * OK, dispatches through OnRecheckQuitOk. That step writes FightingFinish.LeaveBattleStageID and
 * calls BattleResultEnd to quit the fight. The revive button opens a separate continue dialog
 * instead, and OnDestroy undoes the pause that Start applied.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;

public class FightingContinue : MonoBehaviour{
    /// <summary>
    /// Static flag set to true when the revive button is clicked and reset to false in OnDestroy,
    /// so it stays true for as long as this screen lives after a revive click.
    /// </summary>
    public static bool DOREVIE = false;
    public UILabel title;
    public UILabel showInfo;
    public GameObject itemPref;
    public GameObject itemScrollView;
    public GameObject itemScrollBar;
    public GameObject itemPanel;
    public GameObject leaveBtns;
    public GameObject back_Home;
    public GameObject back_Map;
    public GameObject back_Again;
    public GameObject back_Reive;

    public ContactInfo helperInfo;

    public TELRIRELFightingState fightState;
    public TELRIRELMainController controller;

    /// <summary>
    /// Set by GoToFun and read only later by OnRecheckQuitOk, so the confirmation dialog always
    /// acts on the last choice made.
    /// </summary>
    private ContinueFunType actionType;
    /// <summary>
    /// The order matters: SetupItem picks the text, texture and lock state by index (0, 1, 2), and
    /// getFunType maps each string to its ContinueFunType.
    /// </summary>
    private string[] itemArray = new string[]{
			"Team",
			"Box",
			"Store"		
	};

    private List<GameObject> itemList = new List<GameObject>();

    public List<Card> CardsData;

    public GameObject Panel;

    private BattleHelperPage _battleHelper = null;
    private GameObject _battleHelperPage = null;
    private GameObject _uiMsgBox = null;

    public GameObject uiMsgBoxPref;
    public GameObject BattleHelperPref;
    
	void Start () {
        // Resets the destination so a value left from an earlier battle does not carry over. The
        // GoTo* methods overwrite it before quitting.
        FightingFinish.LeaveBattleStageID = 0;
        // Integer division by 100000 in total. For example, LevelID 812345 gives 8123 and then 8,
        // which hides the Again button below.
        int temp = controller.BattleData.LevelID/100/1000;

        // Replaces any earlier handler, so invite replies sent by OnConfirmToAddHelper arrive at
        // this screen.
        Game.GameApp.Instance.MsgHandler.Listener.OnInviteFriend = OnHelperInviteMsgRecive;
        SetupInfo();
        SetupItem();

        if (LegendPVEManager.Instance.isLegendPVE)
        {
            // Unity destroys the object at the end of the frame. By the time the delayed callback
            // runs, back_Again compares equal to null, so it is skipped there.
            GameObject.Destroy(back_Again);
            leaveBtns.GetComponent<UIGrid>().repositionNow = true;
        }
        else if (temp == 8)
        {
            GameObject.Destroy(back_Again);
            leaveBtns.GetComponent<UIGrid>().repositionNow = true;
        }

       
        // Labels, handlers and the slide-in tween are applied five frames later, after the grid
        // has been repositioned without the removed button.
        CDaemon.CallAfterFrames(5, () =>
        {
            leaveBtns.SetActive(true);
            SetupBtn(back_Home,"bacg_home",5030002);
            SetupBtn(back_Map,"back_map",5000301);
            if (back_Again != null)
            {
                SetupBtn(back_Again, "back_again",5003014);
            }
            SetupBtn(back_Reive, "back_reive",5065002);

            TweenPosition.Begin(leaveBtns, 0.2f, new Vector3(0, 80, 0));
        });

        // Only enemies that are active at this moment get their NPCAI disabled. OnDestroy
        // re-enables NPCAI on whatever enemies are active when it runs.
        if (PauseController.Instance != null)
        {
            PauseController.Instance.PauseAnimation(true);
            GameObject[] enemys = GameObject.FindGameObjectsWithTag("enemy");
            foreach (GameObject en in enemys)
            {
                if (en.activeSelf)
                {
                    en.GetComponent<NPCAI>().enabled = false;
                }
            }
        }
	}

    void CheckBtnStatus()
    {
        Debug.Log("level id:" + controller.BattleData.LevelID);
        // Uses the same bracket test as Start: LevelID divided by 100000 equals 8.
        int temp = controller.BattleData.LevelID/100/1000;
        if (temp == 8)
        {
            back_Again.SetActive(false);
            back_Home.transform.localPosition = new Vector3(-140, 111, 0);
            back_Map.transform.localPosition = new Vector3(0, 111, 0);
            back_Reive.transform.localPosition = new Vector3(160, 111, 0);
        }
    }

    void SetupInfo()
    {
        title.text = CommonData.Instance.TranslatedString(5065000);
        showInfo.text = CommonData.Instance.TranslatedString(5065001);
    }

    /// <summary>
    /// Adds OnBtnClick to the button's onClick after clearing it, so calling this again does not
    /// stack duplicate handlers. OnBtnClick then tells the buttons apart by object identity.
    /// </summary>
    void SetupBtn(GameObject btn,string courseName,int LabelID)
    {
        btn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(LabelID);
        UIButton ubtn = btn.GetComponent<UIButton>();
        ubtn.onClick.Clear();
        EventDelegate.Add(ubtn.onClick, OnBtnClick);
        MainUIGeneral.AddCourseButton(btn, "FightintFinishBtn", courseName);
        MainUIGeneral.AddUIButtonSoundPlayer(btn, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(btn);
    }

    private void OnBtnClick()
    {
        // UIButton.current is the button whose click is being handled, so this comparison only
        // works inside an NGUI click callback.
        GameObject btn = UIButton.current.gameObject;
        if (btn == back_Home)
        {
            Debug.Log("Go_Home");
            GoToFun(ContinueFunType.Home);
        }
        else if (btn == back_Map)
        {
            Debug.Log("Go_Map");
            GoToFun(ContinueFunType.Map);
        }
        else if (btn == back_Again)
        {
            Debug.Log("Go_Again");
            GoToFun(ContinueFunType.Again);
        }
        else if (btn == back_Reive)
        {
            Debug.Log("Go_Next");
            // Raised before the continue dialog opens. It is cleared only when this screen is
            // destroyed, for example through OnRevie.
            DOREVIE = true;
            GameObject obj = Instantiate(Resources.Load("UILocal/HUD/HUD_ContinueGame")) as GameObject;
            obj.name = "HUD_ContinueGame";
            
            HUDContinueGame c = obj.GetComponent<HUDContinueGame>();
            c.QuitText.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000023);
            // The continue dialog calls back into this screen: OnRevie restores the battle HUD,
            // and OnQuit does nothing.
            c.onRevie = OnRevie;
            c.onQuit = OnQuit;
        }
    }

    public void PushStore()
    {
        UIMain.Instance.PageManager.PushPage("StoreCoinSelectPage");
    }
    
    /// <summary>
    /// Reactivates each battle HUD piece on the controller and then destroys this screen. That
    /// destruction runs OnDestroy, which clears DOREVIE and resumes enemies and animation.
    /// </summary>
    public void OnRevie()
    {
        controller._pHUDScreen.SetActive(true);
		controller._pHUDBottom.SetActive(true);
		controller._pHUDLevelInfo.SetActive(true);
		controller._pHUDLevelOption.SetActive(true);
		controller._pHUDBossState.gameObject.SetActive(true);
		controller._pHUDCombo.gameObject.SetActive(true);
		controller._pHUDGamePad.gameObject.SetActive(true);
		controller._pHUDJoysticCtrl.gameObject.SetActive(true);
		controller._pHUDPlayerRewards.gameObject.SetActive(true);
		controller._pHUDPlayerState.gameObject.SetActive(true);
		UnityEngine.Object.Destroy(gameObject);
    }
    public void OnDestroy() {
		DOREVIE = false;
        if (PauseController.Instance != null)
        {
            PauseController.Instance.PauseAnimation(false);
            GameObject[] enemys = GameObject.FindGameObjectsWithTag("enemy");
            foreach (GameObject en in enemys)
            {
                if (en.activeSelf)
                {
                    en.GetComponent<NPCAI>().enabled = true;
                }
            }
        }
    }
	public void OnQuit()
	{
	   
	}
	
	/// <summary>
	/// Every choice except Store goes straight to the confirmation dialog. Store is checked against
	/// the player level first, and a player below ShopOpenLevel gets a message box with the
	/// required level instead.
	/// </summary>
	public void GoToFun(ContinueFunType type)
	{ 
		actionType = type;

        // The click sound plays even when the Store choice is refused.
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);

        bool unLock = true;
        if (type == ContinueFunType.Store)
        {
            if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ShopOpenLevel)
            {
                unLock = false;
            }
        }

        if (unLock)
        {
            GameObject obj = Instantiate(Resources.Load("UILocal/HUD/HUD_RecheckQuitGame")) as GameObject;
            obj.name = "HUD_RecheckQuitGame";
            HUDRecheckQuitGame c = obj.GetComponent<HUDRecheckQuitGame>();
            
            c.SetData(CommonData.Instance.TranslatedString(5065004));
            c.OnOK = OnRecheckQuitOk;
            c.OnCancel = OnRecheckQuitCancel;
        }
        else
        {
            UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
            messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
            messageBoxInfo.infomation = string.Format(MainUIGeneral.FormatString(5002303), CommonData.Instance.GameSettings.ShopOpenLevel);
            messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(messageBoxInfo, Panel.GetComponent<UIPanel>(), new Action[] { null });
        }
	}
	
	
	/// <summary>
	/// Each case writes a distinct LeaveBattleStageID (Home 0, Map 1, Again 2, Team 4, Box 5, Store
	/// 6, GuildStore 7) before quitting. Any other value, such as None, is treated like Home.
	/// </summary>
	public void OnRecheckQuitOk()
	{
		switch(actionType)
		{
		case ContinueFunType.Team:
			GoToTeam();
			break;
		case ContinueFunType.Box:
			GoToBox();
			break;
		case ContinueFunType.Store:
			GoToStore();
			break;
		case ContinueFunType.GuildStore:
			GoToGuildStore();
			break;
		case ContinueFunType.Home:
			GoToMain();
			break;
		case ContinueFunType.Map:
			GoToMap();
			break;
		case ContinueFunType.Again:
			GoToAgain();
			break;
		default:
			GoToMain();
			 break;
		}		
	}
	
	public void OnRecheckQuitCancel()
	{
        Debug.Log("OnRecheckQuitCancel");
	}
	

	
	public void GoToMain()
	{
		FightingFinish.LeaveBattleStageID = 0;
        BattleResultPageEnd();

        Debug.Log("GoToMain");
	}
	
	public void GoToMap()
	{
		FightingFinish.LeaveBattleStageID = 1;
		BattleResultPageEnd();

        Debug.Log("GoToMap");
	}
	
	public void GoToAgain()
	{
		FightingFinish.LeaveBattleStageID = 2;
		BattleResultPageEnd();

        Debug.Log("GoToAgain");
	}
	
	public void GoToTeam()
	{
		FightingFinish.LeaveBattleStageID = 4;
		BattleResultPageEnd();

        Debug.Log("GoToTeam");
	}
	
	public void GoToBox()
	{
		FightingFinish.LeaveBattleStageID = 5;
		BattleResultPageEnd();

        Debug.Log("GoToBox");
	}
	
	public void GoToStore()
	{
		FightingFinish.LeaveBattleStageID = 6;
		BattleResultPageEnd();

        Debug.Log("GoToStore");
	}
	
	public void GoToGuildStore()
	{
		FightingFinish.LeaveBattleStageID = 7;
		BattleResultPageEnd();

        Debug.Log("GoToGuildStore");
	}
	
	/// <summary>
	/// Assumes CardsData has at least three entries, because indexes 0 to 2 are read directly. Only
	/// the non-null entries are added to the player's cards.
	/// </summary>
	private void BattleResultEnd()
	{
        for (int i = 0; i < 3; i++)
        {
		    if (CardsData[i] != null)
		    {
			    GameApp.Instance.SelfData.AddCard(CardsData[i]);
		    }			
        }
		
		// The fight ends only after the fade-out finishes. If no object tagged main_control exists
		// at that point, nothing quits.
		CameraFadeInOut.Instance.FadeOut( () => {
			GameObject temp0 = GameObject.FindGameObjectWithTag("main_control");
			if(temp0){
				TELRIRELMainController _go2TELRIRELMainController = temp0.GetComponent<TELRIRELMainController>();
				_go2TELRIRELMainController.QuitFighting(false);
			}
		});
		
		// Resets the revive counter that HUDContinueGame uses. This runs right away, without
		// waiting for the fade.
		HUDContinueGame.ReviveCount = 1;
	}
	

	
	private int FriendCount
	{
		// Copies the friends sequence to a list just to count it, so each read enumerates every
		// friend.
		get{ return GameApp.Instance.SelfData.Friends.ToList().Count; }
	}
	
	private int MaxFriendNum
	{
		get {return GameApp.Instance.SelfData.MaxFriendNum; }
	}
	
	/// <summary>
	/// Both branches end the battle. The message box object is destroyed first when one was created
	/// by ShowPlayerFriendFullBox.
	/// </summary>
	private void OnMessageBoxOK()
	{
		if(_uiMsgBox != null)
		{
			Destroy(_uiMsgBox);
			BattleResultEnd();
		}
		else
		{
			BattleResultEnd();
		}
	}
	
	/// <summary>
	/// Creates at most one box: while _uiMsgBox is set, later calls do nothing. Its OK button leads
	/// to OnMessageBoxOK and so ends the battle.
	/// </summary>
	private void ShowPlayerFriendFullBox(UIPageAnimation uiPageAnimation)
	{
		if(_uiMsgBox == null)
		{
			UIMessageBoxInfo info = new UIMessageBoxInfo();
			info.title = CommonData.Instance.TranslatedString(5000924);
			info.infomation = CommonData.Instance.TranslatedString(5000929);
			info.okString = CommonData.Instance.TranslatedString(5000014);
			
			GameObject obj = NGUITools.AddChild(Panel, uiMsgBoxPref);
			obj.transform.localPosition = new Vector3(0, 0, -0.2f);
			UIMessageBox uiMsgBox = obj.GetComponent<UIMessageBox>();
			uiMsgBox.ShowSingleBtnMesageBox(info, OnMessageBoxOK);
				
			_uiMsgBox = obj;
		}
	}
	
	/// <summary>
	/// Handles the server reply to the invite sent in OnConfirmToAddHelper. Each result shows its
	/// own message, and every box's OK ends the battle through OnMessageBoxOK.
	/// </summary>
	private void OnHelperInviteMsgRecive(WebMsg msg)
	{
		InviteFriendMsg rs = (InviteFriendMsg)msg;
		if (_battleHelper != null)
			Destroy(_battleHelper);
		
		UIPanel panel = Panel.GetComponent<UIPanel>();
		// If Panel has no UIPanel, no box is shown and the battle is not ended from here.
		if(panel != null)
		{
			switch(rs.m_Result)
			{
			case InviteResult.Success:
				UIMessageBox.Show(panel, 5000924, 5000927, 5000014 ,OnMessageBoxOK);
				break;
			case InviteResult.InviterTooManyFriend :
				UIMessageBox.Show(panel, 5000924, 5000929, 5000014, OnMessageBoxOK);
				break;
			case InviteResult.InviteeTooManyFriend:
				UIMessageBox.Show(panel, 5000924, 5000928, 5000014, OnMessageBoxOK);
				break;
			case InviteResult.InviterTooManyInvitation :
				UIMessageBox.Show(panel, 5000924, 5000941, 5000014, OnMessageBoxOK);
				break;
			case InviteResult.InviteeTooManyInvitation:
				UIMessageBox.Show(panel, 5000924, 5000942, 5000014, OnMessageBoxOK);
				break;
			case InviteResult.IsFriend:
				UIMessageBox.Show(panel, 5000924, 5000930, 5000014, OnMessageBoxOK);
				break;
			default:
				UIMessageBox.Show(panel, 5000924, 5000943, 5000014, OnMessageBoxOK);
				break;
			}
		}
	}
	
	private void OnConfirmToAddHelper(BattleHelperPage page)
	{
		// When the friend list is already at the limit, no invite is sent and the full-list box is
		// shown. Otherwise the page's buttons are disabled while the invite is pending, and the
		// reply comes back through OnHelperInviteMsgRecive.
		if(FriendCount >= MaxFriendNum)
		{
			if(page != null)
			{
				Destroy(page.gameObject);
				ShowPlayerFriendFullBox(null);
			}
			else
			{
				ShowPlayerFriendFullBox(null);
			}
		}
		else
		{
			_battleHelper = page;
			if(page != null)
			{
				page.EnableAllButton(false);
			}
			GameApp.Instance.MsgHandler.InviteFriend(helperInfo.ID);
		}
	}

    private void OnAddHelperCancel(BattleHelperPage page)
    {
		if(page != null)
		{
			Destroy(page.gameObject);
			BattleResultEnd();
		}
		else
		{
			BattleResultEnd();
		}
    }

    /// <summary>
    /// _battleHelperPage guards against a second helper page. It is never reset here, so only one
    /// page is ever created per screen.
    /// </summary>
    private void ShowAddBattleFriend(ContactInfo helperInfo)
    {
        if (_battleHelperPage == null)
        {
            GameObject obj = NGUITools.AddChild(gameObject, BattleHelperPref);
            BattleHelperPage page = obj.GetComponent<BattleHelperPage>();
            page.ShowAddFriendPage(helperInfo, OnConfirmToAddHelper, OnAddHelperCancel);
            _battleHelperPage = obj;
        }
    }
	

    /// <summary>
    /// Closing the point result page, with or without a page object, ends the battle.
    /// </summary>
    private void OnHelperResult(BattleHelperPage page)
    {
		if(page != null)
		{
			Destroy(page.gameObject);
			BattleResultEnd();
		}
		else
		{
			BattleResultEnd();
		}
    }

    private void ShowFriendValueResult(ContactInfo helperInfo)
    {
        if (_battleHelperPage == null)
        {
            GameObject obj = NGUITools.AddChild(gameObject, BattleHelperPref);
            BattleHelperPage page = obj.GetComponent<BattleHelperPage>();
            page.ShowPointResultPage(helperInfo, OnHelperResult);
            _battleHelperPage = obj;
        }
    }
	
	private void BattleResultPageEnd()
	{
		if(CourseManager.Instance != null && CourseManager.Instance.TrainingEnable == true)
		{
			BattleResultEnd();
		}
		else
		{
			BattleResultEnd();
		}
    }
	
	/// <summary>
	/// Unknown strings map to None, which OnRecheckQuitOk handles like Home.
	/// </summary>
	private ContinueFunType getFunType(string check)
	{
		ContinueFunType type = ContinueFunType.None;
		switch(check)
		{
		case "Team":
			type = ContinueFunType.Team;
			break;
		case "Box":
			type = ContinueFunType.Box;
			break;
		case "Store":
			type = ContinueFunType.Store;
			break;
		case "GuildStore":
			type = ContinueFunType.GuildStore;
			break;
		default:
			type = ContinueFunType.None;
			break;
			
		}
		return type;	
	}
	
	/// <summary>
	/// Creates one item per itemArray entry. The Store item (index 2) is shown locked below
	/// ShopOpenLevel, matching the level check in GoToFun.
	/// </summary>
	private void SetupItem()
	{		
		itemList.Clear();
		int len = itemArray.Length;
		for(int i = 0; i < len; i++)
		{
			GameObject obj = NGUITools.AddChild(itemScrollView,itemPref);
			ContinueFunItem item = obj.GetComponent<ContinueFunItem>();
			item.parent = gameObject;	
			if(i == 0)
			{
				item.info.text = CommonData.Instance.TranslatedString(5065005) ;
				item.BG.mainTexture = Resources.Load("Texture/UI/lose_tip2") as Texture;
				item.SetLock(false);
					
			}
			else if(i == 1)
			{
				item.info.text = CommonData.Instance.TranslatedString(5065006) ;
				item.BG.mainTexture = Resources.Load("Texture/UI/lose_tip1") as Texture;
				item.SetLock(false);
			}
			else if(i == 2)
			{
				item.info.text = CommonData.Instance.TranslatedString(5065007) ;
				item.BG.mainTexture = Resources.Load("Texture/UI/lose_tip3") as Texture;
				if(GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ShopOpenLevel)
				{
					item.SetLock(true);
				}
				else
				{
					item.SetLock(false);
				}
			}
			else
			{
				// Applies only if itemArray grows past three entries. The index is appended to
				// whatever text the prefab carries.
				item.info.text += " " + i;
			}
			item.funType = getFunType(itemArray[i]);
			itemList.Add(item.gameObject);
		}
		
		StartCoroutine(RunSetScrollBarValue(0.25f,itemScrollView,itemScrollBar,itemPanel));		
	}
	
	/// <summary>
	/// Repositions the grid and sets the scroll bar value, then sets it again after wt seconds. The
	/// target panel becomes active only after that wait, at 0.25 seconds as called from SetupItem.
	/// </summary>
	IEnumerator RunSetScrollBarValue(float wt,GameObject scrillView,GameObject scrollBar,GameObject targetUI)
	{
		scrillView.GetComponent<UIGrid>().repositionNow = true;
		scrollBar.GetComponent<UIScrollBar>().value = 0.002f;
		yield return new WaitForSeconds(wt);
		scrollBar.GetComponent<UIScrollBar>().value = 0.001f;
		targetUI.SetActive(true);
	}
	void Update(){
	
	}
}
