/*
 * Handles the in-battle pause button. A click, or the Pause input while this object has focus,
 * opens the option dialog. This happens only when the main controller reports active play and no
 * option or quit-confirm dialog exists yet. Start hides the object in some PVP modes, looks up the
 * main controller by tag and applies the HUD scale. It also fills or hides its own kill and
 * mission labels, which are assigned in the inspector.
 */
using UnityEngine;


public class HUDLevelOption : MonoBehaviour {
	
	public UILabel 			pLabKill;
	public UILabel 			pLabMission;
	public UISprite 		pSprBg;
	
	private TELRIRELMainController	_pMainController;				// btl_main_controller
	/*--------------------------------------------------------------------------------------------------------------------*/
	// Use this for initialization
	void Start () {
	
		// In these PVP modes the object is deactivated, so its Update no longer reads the Pause
		// input.
		if( (Pvp.IsOneByOne) || (Pvp.IsMoneyMoney) || (Pvp.IsRealTime) || (Pvp.IsCrossPvp) )
        {		   
			this.gameObject.SetActive(false);
        }
		
		GameObject	pMainController = GameObject.FindGameObjectWithTag("main_control");
		// Without a tagged main controller, _pMainController stays null and OnButtonClick never
		// opens the dialog.
		if( pMainController)
			_pMainController = pMainController.GetComponent<TELRIRELMainController>();
		
		transform.localScale *= UIAutoResize.hudScale;
	}
	
	void Update()
	{
		if(GameController.GetFocus(gameObject) && 
			GameController.GetButtonDown("Pause", JoyNum.All)){
			OnButtonClick();
		}
	}
	
	public void OnButtonClick()
	{				
		// The name lookups keep a second dialog from opening while one is up. This relies on the
		// rename below, since Instantiate gives the copy a "(Clone)" suffix.
		if (GameObject.Find("HUD_OptionDialog") == null && 
			GameObject.Find("HUD_RecheckQuitGame") == null && 
			_pMainController != null && 
			_pMainController.GameState == (int)TELRIRELMainController.eGameState.eGameState_Playing && 
			!_pMainController.BossCamMove &&
		    _pMainController.IsMainPCAlive && 
			!_pMainController.IsShowingControllerMenu && 
			TELRIRELFightingState.Instance.flow <= TELRIRELFightingState.Flow.Playing) 
		{
			// 確認是否有必要機強關卡
			string tutorialString = string.Empty ;
			if(_pMainController.IsTutorialMode){
				// Tutorial mode loads a separate prefab, with this suffix on the resource path.
				tutorialString = "_Tutorial";
			}

			GameObject obj = Instantiate(Resources.Load("UILocal/HUD/HUD_OptionDialog" + tutorialString)) as GameObject;
			obj.name = "HUD_OptionDialog";
			
			// Integer division drops the lowest five digits: LevelID 812345 gives 8123, then 8,
			// which takes the status branch.
			int iType = _pMainController.BattleData.LevelID / 100 / 1000;			
			
			if(iType == 8)
			{
				// Boss
				obj.GetComponent<HUDOptionDialog>().SetStatusContent(_pMainController.BattleData.LevelID);
				obj.GetComponent<HUDOptionDialog>().StatusPos.SetActive(true);
			}
			else
				obj.GetComponent<HUDOptionDialog>().StatusPos.SetActive(false);
			
			// The blur mask is applied only if a BlurManager instance exists.
			if(BlurManager.Instance)
				BlurManager.Instance._bUIMask.OnBlurEventMask ("blurplane");
		}
	}
	
	void OnDestroy()
	{
		pLabKill = null;
		pLabMission = null;
		pSprBg = null;	
	}
	
	public void HidePic()
	{
		if( pLabKill)
			pLabKill.gameObject.SetActive(false);
		if( pLabMission)
			pLabMission.gameObject.SetActive(false);
		if( pSprBg)
			pSprBg.gameObject.SetActive(false);
	}
	
	public void Mission(int iNow, int iTotal, string sformat = "{0}/{1}")
	{
		string sMission = CommonData.Instance.TranslatedString(5002001);
		pLabMission.text = sMission + string.Format(sformat, iNow, iTotal);
	}
	
	public void Kill(int iNum)
	{
		string sKill = CommonData.Instance.TranslatedString(5002003);
		pLabKill.text =  sKill + iNum.ToString();
	}
	
}
