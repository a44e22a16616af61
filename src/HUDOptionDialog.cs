/*
 * Runs the in-battle pause dialog: on creation it attaches itself to the HUD camera, fills its
 * labels with translated text, and pauses the game unless a ranked PvP or guild battle is running.
 * Give Up either runs the OnGiveUp callback or opens a quit confirmation, then destroys the
 * dialog. Continue, the Pause button or a ranked fight moving past Playing unpauses, clears the
 * blur mask and destroys it. SetStatusContent refills the scrollable status text for a level.
 */
using UnityEngine;

public class HUDOptionDialog : MonoBehaviour {
	public GameObject GiveUpText;
	public GameObject ContinueText;

	UILabel _pGiveUpTxt;
	UILabel _pContinueText;
	public UILabel attributeLabel;
	GameObject _blurObj;
	GameObject ui_camera;
	
	public string GiveUpHintLabel =string.Empty;
	float delayTime = 0.25f;
	
	void Awake()
	{	
		_pGiveUpTxt = GiveUpText.GetComponent<UILabel>();
		_pContinueText = ContinueText.GetComponent<UILabel>();
		
		ui_camera = GameObject.Find("HUDCamera");
		if(ui_camera){
			// The dialog is re-parented under the HUD camera with unit scale and a fixed depth so
			// the anchor lays it out in that camera's space; without a camera of that name it
			// keeps its spawn transform.
			GetComponent<UIAnchor>().uiCamera = ui_camera.camera;
			transform.parent = ui_camera.transform;
			transform.localScale = Vector3.one;
			transform.localPosition = new Vector3(0,0,-370);
		}		
		
	}
	
	void OnDestroy()
	{
		GiveUpText 		= null;
		ContinueText 		= null ;
		_pGiveUpTxt 		= null;
		_pContinueText 	= null;
		MRelease.ClearAllObjectPoint( this );
	}
	
	// Use this for initialization
	void Start () {
        attributeLabel.text = MainUIGeneral.FormatString(5040145);
		_pGiveUpTxt.text = CommonData.Instance.TranslatedString( 5002101 );
		_pContinueText.text = CommonData.Instance.TranslatedString( 5002102 );
		// Pauses in ordinary play, and also in demo-mode Pvp; ranked PvP and guild battles keep
		// running behind the dialog.
		if( (PvpRankBattle.active == false && (Game.GameApp.Instance.SelfData.IsGuildBattle) == false) ||
		    (Pvp.active == true && GameSettings.IsDemoMode == true) )
		{
			PauseController.Instance.PauseGame(true);
		}
	}
	
	public void SetStatusContent(int levelID)
	{
        Debug.Log("levelID:" + levelID);
		// The label is hidden while its text changes and shown again two frames later, when the
		// scroll view is pinned to the top and reset against the new content.
		statusContent.gameObject.SetActive(false);
        statusContent.text = (King.GetStatusContent(levelID));
		
		CDaemon.CallAfterFrames( 2,
								delegate()
								{
									statusContent.gameObject.SetActive(true);
									statusScrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
									statusScrollView.GetComponent<UIScrollView>().ResetPosition();
									statusScrollBar.GetComponent<UIScrollBar>().value = 0.01f;
								}
								);
	}
	
	string GetStrSkillInfo(int levelID, int getSkill, float getDouble)
	{
		string strInfo = string.Empty;
		
		if(getSkill != 0)
		{
			strInfo = string.Format( MainUIGeneral.FormatString( CommonData.Instance.KingSettingTIPDataTable.Data[getSkill].HeroTip ) , getDouble );
			return strInfo;
		}

		return strInfo;
	}
	
	
	public UILabel statusContent;
	
    public callback OnGiveUp;
	
	void OnGiveUpClick()
	{
		#region Click Sound
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree"  , Vector3.zero);
		#endregion
		
        // A caller-supplied OnGiveUp replaces the default confirmation dialog entirely.
        if (OnGiveUp != null)
        {
            OnGiveUp();
        }
        else
        {
			GameObject playSureObj = Instantiate(Resources.Load("UILocal/HUD/HUD_RecheckQuitGame")) as GameObject;
			playSureObj.name = "HUD_RecheckQuitGame";
			HUDRecheckQuitGame playSure = playSureObj.GetComponent<HUDRecheckQuitGame>();
			
			// An empty GiveUpHintLabel falls back to a translated default hint.
			playSure.SetData( GiveUpHintLabel != string.Empty ? GiveUpHintLabel : CommonData.Instance.TranslatedString( 5002112 ) );
			
			playSure.OnOK = null;
			playSure.OnCancel = null;
        }
		
		
		Destroy(this.gameObject);
	}
	
	public GameObject statusScrollView;
	
	public GameObject statusScrollBar;
	
	public delegate void callback();
	
	void Update()
	{
		// Either trigger closes the dialog through the same path as the Continue button.
		if( GameController.GetButtonDown( "Pause" , JoyNum.All ) || 
		(PvpRankBattle.active == true && TELRIRELFightingState.Instance.flow > TELRIRELFightingState.Flow.Playing) )
		{
			OnContinueClick();
		}
	}
	
	public GameObject StatusPos;
	void OnContinueClick()
	{
		#region Click Sound
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree"  , Vector3.zero);
		#endregion
		
		// The game is unpaused before the dialog is destroyed, so closing it never leaves play
		// frozen.
		PauseController.Instance.PauseGame( false );

		if(BlurManager.Instance)
		{
			BlurManager.Instance._bUIMask.OnBlurEventMask(string.Empty);
		}
		Destroy(this.gameObject);
		if(_blurObj)
		{
			Destroy(_blurObj);
		}
	}
	
}
