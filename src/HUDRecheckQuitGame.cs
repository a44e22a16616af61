/*
 * Confirmation dialog for leaving a fight. Awake caches the labels, binds Escape to the cancel
 * button and parents the dialog under the HUD camera. Start fills the translated title and button
 * texts, and SetData sets the body text. OK runs OnOK, or if none is set, gives up and quits the
 * fight, then clears the blur. Cancel runs OnCancel, or if none is set, reopens the option dialog.
 */
using UnityEngine;

public class HUDRecheckQuitGame : MonoBehaviour
{
	public delegate void callback();

	public callback OnOK;
	public callback OnCancel;

	//UI tags
	public GameObject Title;
	public GameObject Text;
	public GameObject OKBtnText;
	public GameObject CancelBtnText;
	
	#region UI itmes
	private UILabel _pTitleLabel;
	private UILabel _pTextLabel;
	private UILabel _pOKBtnLabel;
	private UILabel _pCancelBtnLabel;
	#endregion


	private GameObject ui_camera;

	void Awake ()
	{
		_pTitleLabel = Title.GetComponent<UILabel> ();
		_pTextLabel = Text.GetComponent<UILabel> ();
		_pOKBtnLabel = OKBtnText.GetComponent<UILabel> ();
		_pCancelBtnLabel = CancelBtnText.GetComponent<UILabel> ();
		
		KeyBindButton key_button = CancelBtnText.transform.parent.gameObject.AddComponent<KeyBindButton> ();
		key_button.Initialize (CancelBtnText, KeyCode.Escape);

		ui_camera = GameObject.Find ("HUDCamera");
		// If no object named HUDCamera exists, the dialog keeps its own parent, scale and
		// position.
		if (ui_camera) {
			gameObject.GetComponent<UIAnchor> ().uiCamera = ui_camera.camera;
			gameObject.transform.parent = ui_camera.transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = new Vector3 (0,0,-100);
		}
	}

	void OnDestroy ()
	{
		_pTitleLabel = null;
		_pTextLabel = null;
		_pOKBtnLabel = null;
		_pCancelBtnLabel = null;

		MRelease.ClearAllObjectPoint (this);
	}
	
	// Use this for initialization
	void Start()
	{
		_pTitleLabel.text 		= CommonData.Instance.TranslatedString (5002111);
		_pOKBtnLabel.text 		= CommonData.Instance.TranslatedString (5002113);
		_pCancelBtnLabel.text 	= CommonData.Instance.TranslatedString (5002114);
	}
	
	public void SetData(string info)
	{
		Debug.Log ("info:" + info);
		_pTextLabel.text = info;
	}
	
	void Update()
	{
		if (PvpRankBattle.active)
		{
			// In a ranked PvP battle, once the fight flow moves past Playing, the dialog cancels
			// itself. With no OnCancel set, that reopens the option dialog.
			if (TELRIRELFightingState.Instance.flow > TELRIRELFightingState.Flow.Playing)
			{
				OnCancelClick ();
			}
		}
	}
	
	void OnOKClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);
		if (null != OnOK)
		{
			OnOK();
			// Only this branch destroys the dialog here.
			Destroy (gameObject);
		}
		else
		{
			GameObject main_control = GameObject.FindGameObjectWithTag ("main_control");

			if (main_control)
			{
				bool isPausePanelRet = false;
				TELRIRELMainController mainControl = main_control.GetComponent<TELRIRELMainController> ();
				// The give-up flag is set first, then QuitFighting is called.
				mainControl.SetGiveUpState (true);
				mainControl.QuitFighting (isPausePanelRet);
			}
		}
		
		if (BlurManager.Instance)
        {
			BlurManager.Instance._bUIMask.OnBlurEventMask(string.Empty);
        }
	}
	
	void OnCancelClick()
	{
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_cancel", Vector3.zero);
		if (null != OnCancel)
		{
			OnCancel();
		}
		else
		{
			// Without a callback, the standard, non-tutorial option dialog is rebuilt. It gets the
			// same name so HUDPvpOption's lookup finds it.
			GameObject uiObj = Instantiate(Resources.Load ("UILocal/HUD/HUD_OptionDialog")) as GameObject;
			uiObj.name = "HUD_OptionDialog";
			
			Debug.Log("LevelID:" + TELRIRELMainController.Instance.BattleData.LevelID);
			Debug.Log("levelGroup id:" + (TELRIRELMainController.Instance.BattleData.LevelID / 100));
			// Integer division: LevelID 812345 gives 8123, then 8. So IDs from 800000 to 899999
			// show the status block, and all others hide it.
			var layer = TELRIRELMainController.Instance.BattleData.LevelID / 100 / 1000;
			Debug.Log("check:" + layer);
			if((layer) == 8)
	        {
				uiObj.GetComponent<HUDOptionDialog>().SetStatusContent(TELRIRELMainController.Instance.BattleData.LevelID);
				uiObj.GetComponent<HUDOptionDialog>().StatusPos.SetActive(true);
			}
			else
	        {
				uiObj.GetComponent<HUDOptionDialog>().StatusPos.SetActive(false);
			}
		}
		
		// The dialog is destroyed on every cancel, after either the callback or the replacement
		// dialog.
		Destroy (gameObject);
	}
}
