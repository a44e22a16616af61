/*
 * Opens the PvP pause option dialog when the Pause button is pressed, and removes itself outside
 * PvP or in escort mode. Start caches the main controller found by tag. OnButtonClick hands off to
 * record playback if that is running. Otherwise it spawns the dialog only while the match is
 * playing, the main player is alive and no option or quit dialog already exists.
 */
using UnityEngine;
using Game.FightingRecord;

public class HUDPvpOption : MonoBehaviour
{
	
	private TELRIRELMainController _pMainController;
	
	// Use this for initialization
	void Start ()
	{	
		if (Pvp.active == false || Pvp.IsEscort == true)
		{
			Destroy (gameObject);
			return;
		}
		
		GameObject main_control = GameObject.FindGameObjectWithTag ("main_control");

		if (main_control)
		{
			_pMainController = main_control.GetComponent<TELRIRELMainController> ();
		}
		
		transform.localScale *= UIAutoResize.hudScale;
	}
	
	void Update()
	{
		if (GameController.GetButtonDown ("Pause", JoyNum.All))
		{
			OnButtonClick();
		}
	}

	public void OnButtonClick()
	{
		if (Pvp.active == false)
		{
			return;
		}
		if (FightingRecordController.isPlayMode) {
			FightingRecordController.Instance.OnHUDPauseBtnClick ();
			return;
		}
		// This lookup by name works only because the spawned dialog is renamed below; without that
		// rename, repeated presses would stack dialogs.
		if (GameObject.Find("HUD_OptionDialog") == null && GameObject.Find ("HUD_RecheckQuitGame") == null)
		{
			if (_pMainController != null)
			{
				if (_pMainController.GameState == (int)GameState.Playing
					&& _pMainController.IsMainPCAlive
					&& _pMainController.IsShowingControllerMenu == false
					&& TELRIRELFightingState.Instance.flow <= TELRIRELFightingState.Flow.Playing)
				{
					// Tutorial mode loads the prefab whose path carries the "_Tutorial" suffix.
					string isTutorial = _pMainController.IsTutorialMode ? "_Tutorial" : string.Empty;
					GameObject uiObj = Instantiate(Resources.Load ("UILocal/HUD/HUD_OptionDialog" + isTutorial)) as GameObject;

					uiObj.name = "HUD_OptionDialog";
						
					if (BlurManager.Instance)
					{
						BlurManager.Instance._bUIMask.OnBlurEventMask ("blurplane");
					}
				}
			}
		}
	}
}
