/*
 * Scales the joystick panel and, when ChangeBtn is assigned, caches the change button and its
 * cooldown display. It hides the joystick by panel alpha.
 */
using UnityEngine;

public class HUDJoystickSizeCtrl : MonoBehaviour {
	public GameObject ChangeBtn;

	UIImageButton _pChnageBtn = null;
	HUDPadRapidFire _pRapidFire = null;
	GameObject m_pJoyStick;

	
	void OnDestroy ()
	{
		_pChnageBtn = null;
		_pRapidFire = null;
		ChangeBtn 	= null;

		MRelease.ClearAllObjectPoint (this);
	}
	
	void Start () 
	{
		transform.localScale *= UIAutoResize.hudScale;

		if(ChangeBtn)
		{
			// Each lookup takes the first matching child component. Without ChangeBtn both stay
			// null and the change methods do nothing.
			_pChnageBtn = transform.GetComponentInChildren<UIImageButton>();
			_pRapidFire = GetComponentInChildren<HUDPadRapidFire>();
		}

		Transform mJoystick = transform.FindChild("JoystickNGUI");
		m_pJoyStick = mJoystick.gameObject;
	}

	public void EnableChangeBtn(bool enable)
	{
		if(_pChnageBtn != null)
		{
			_pChnageBtn.isEnabled = enable;
		}
	}
    public void StartChangePlayerCDTimer(float fCDTime)
    {
        if (_pRapidFire != null)
        {
            _pRapidFire.StartCDtimer(fCDTime);
        }
    }

	public void ShowJoyStick(bool bShow)
	{
		if (m_pJoyStick != null)
		{
			if(m_pJoyStick.GetComponent<UIPanel>())
			{
				// Alpha 0 hides the joystick without deactivating its object.
				m_pJoyStick.GetComponent<UIPanel>().alpha = bShow ? 1.0f : 0.0f;
			}
		}
	}
}
