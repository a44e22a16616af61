/*
 * Draws the parts of one HUDHPBar: health and shield fills, their backgrounds, a camp sprite, and
 * optional mark and name objects that follow the bar. There are two placement paths. SetPosition
 * converts a screen point through the UI camera and places the bar at once, while UpdatePosition
 * centres scaled coordinates and averages them with recent positions. SetCamp switches between the
 * plain layout for camp -1 and the camp layout, and the fBossOffset it sets also exempts the bar
 * from HUDHPBar's timed hide.
 */
using UnityEngine;

public class HUDHPBarSprite : MonoBehaviour {

    public UIFilledSprite _HPBar;
    public UIFilledSprite _DSBar;
    public GameObject BarBackground;
    public GameObject DSBackground;

    public UISprite _CampSprite;
	public UISprite _HPBarBack;
    private static string[] _sCamp = new string[]
    {
        string.Empty,
        "k02_p19_1",
        "k02_p20_1",
        "k02_p21_1",
        "k02_p18_1",
    };
	
	//for picture instead of name
	public GameObject m_pMark;
	public GameObject m_pName;

	/// <summary>
	/// Mark height above the bar when a name is also present; without a name the mark uses 50
	/// instead.
	/// </summary>
	public float pMarkOffset = 70;
	public float pNameOffset = 20;

    public GameObject owner = null;
    private Camera uiCamera;
    void Awake()
    {
        // Found once by tag; SetPosition depends on it, so an object tagged UICamera must exist
        // when this wakes.
        uiCamera = GameObject.FindGameObjectWithTag("UICamera").camera;
    }

    void OnDestroy()
    {
        _HPBar = null;
        _DSBar = null;

        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Mark and name follow b only when bSetArrowMark is true, so a timed hide leaves them as they
    /// were.
    /// </summary>
    public void ShowSprite(bool b, Color color , bool bSetArrowMark)
    {
        gameObject.SetActive(b);
		SwitchColor(color);
        if (m_pMark != null && bSetArrowMark)
            m_pMark.SetActive(b);

        if (m_pName != null && bSetArrowMark)
            m_pName.SetActive(b);
    }

    /// <summary>
    /// Deactivates each part but leaves this object active, so a later ShowSprite(true) does not
    /// bring these parts back.
    /// </summary>
    public void HideHpBar()
    {
        BarBackground.SetActive(false);
        DSBackground.SetActive(false);
        _HPBar.gameObject.SetActive(false);
		_HPBarBack.gameObject.SetActive(false);
        _DSBar.gameObject.SetActive(false);
        _CampSprite.gameObject.SetActive(false);
    }

    public void HideDSBar()
    {
        DSBackground.SetActive(false);
    }

    private Vector3 _lastPosition = new Vector3();
	private int _countUpdate = 0;

    public void SwitchColor(Color color)
    {
        _HPBar.color = color;
    }

    public void SetBarDepth(int depth)
    {
        _HPBar.depth = depth;
        _DSBar.depth = depth;
        // Backgrounds sit one depth below the fills so they draw behind them.
        BarBackground.GetComponent<UISlicedSprite>().depth = depth - 1;
        DSBackground.GetComponent<UISlicedSprite>().depth = depth - 1;
    }

    public float fBossOffset = 0.0f;
    public void SetCamp(int camp)
    {
        // Camp -1 gives thinner fills (y scale 25/30, about 0.83), hides the camp sprite and back,
        // and sets a zero offset so timed hiding applies.
        if (camp == -1)
        {
            fBossOffset = 0f;
            if (_HPBar)
                _HPBar.transform.localScale = new Vector3(37, 25f / 30f, 1);
            if (_DSBar)
                _DSBar.transform.localScale = new Vector3(37, 25f / 30f, 1);
            if (_CampSprite)
                _CampSprite.gameObject.SetActive(false);
            if (_HPBarBack)
                _HPBarBack.gameObject.SetActive(false);
            return;
        }

        // Any other camp uses a nonzero offset, which keeps the bar from timed hiding. camp must
        // index 0..4, and _CampSprite must exist for the last line.
        fBossOffset = 0.01f;
        if (_HPBar)
            _HPBar.transform.localScale = new Vector3(37, 1, 1);
        if (_DSBar)
            _DSBar.transform.localScale = new Vector3(37, 1, 1);
        if (_CampSprite)
            _CampSprite.gameObject.SetActive(true);
        if (_HPBarBack)
            _HPBarBack.gameObject.SetActive(true);

        _CampSprite.spriteName = _sCamp[camp];
    }

    public void UpdatePosition(Vector2 pos)
    {
        // Scaling then subtracting the screen centre turns the point into coordinates relative to
        // the centre of the UI.
        pos = pos * UIAutoResize.UIScale;
        pos.x -= UIAutoResize.ScreenCenter.x;
        pos.y -= UIAutoResize.ScreenCenter.y;

		// The counter caps at 3, making a moving average: the first call takes p as is, the second
		// averages two points, and later calls weight the old value 2 to 1. Old x 0 and new x 30
		// give 10.
		_countUpdate++;
		
		if(_countUpdate > 3)
		{
			_countUpdate = 3;
		}
		
		Vector3 p = new Vector3(pos.x, pos.y + fBossOffset, 0.0f);
		
		_lastPosition = (_lastPosition * (_countUpdate - 1) + p) / _countUpdate;
		
		
        gameObject.transform.localPosition = _lastPosition;

		if(m_pMark != null)
		{
			m_pMark.transform.localPosition = new Vector3(transform.localPosition.x, 
				                                          transform.localPosition.y + (m_pName != null ? pMarkOffset : 50), 
		                                            	  transform.localPosition.z);
		}
		
		if(m_pName != null)
		{
			m_pName.transform.localPosition = new Vector3(transform.localPosition.x, 
				                                          transform.localPosition.y + pNameOffset, 
				                                          transform.localPosition.z);
		}
    }
	
	public void SetPosition (Vector2 screenPoint)
	{
        // Keeps the current z so only x and y follow the screen point.
        Vector3 d = uiCamera.ScreenToWorldPoint(screenPoint);
        d.z = gameObject.transform.position.z;
        gameObject.transform.position = d;

		if(m_pMark != null)
		{
			m_pMark.transform.localPosition = new Vector3(transform.localPosition.x, 
				                                          transform.localPosition.y + (m_pName != null ? pMarkOffset : 50),
			                                              transform.localPosition.z);
		}

		if(m_pName != null)
		{
			m_pName.transform.localPosition = new Vector3(transform.localPosition.x, 
				                                          transform.localPosition.y + pNameOffset, 
				                                          transform.localPosition.z);
		}
	}

    public void UpdateValue(int iValue, int iMax)
    {
        // Fill is the plain ratio: 250 of 1000 gives 0.25.
        _HPBar.fillAmount = iValue / (float)iMax;
    }

    public void UpdateDSValue(int iValue, int iMax)
    {
        // A zero shield max hides the shield once and switches the back sprite. The name check
        // keeps this from repeating, and later calls with max 0 keep the shield fill at zero.
        if (iMax == 0 && _HPBarBack.spriteName != "boss_blood_n")
        {
            _DSBar.fillAmount = 0.0f;

            if (DSBackground.activeSelf)
            {
                DSBackground.SetActive(false);
            }
            _HPBarBack.spriteName = "boss_blood_n";
            //One time
            return;
        }

        // 30 of 120 gives 0.25, and a max of 0 after the switch leaves the fill at zero.
        _DSBar.fillAmount = iMax == 0 ? 0.0f : iValue / (float)iMax;
    }
}
