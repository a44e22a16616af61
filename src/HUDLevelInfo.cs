/*
 * Drives the battle HUD's kill, mission and timer readouts. Awake finds the labels and sprites by
 * the child names in the public string fields. Later calls to SetTime, Kill, Mission and HidePic
 * fill or hide them. The remaining seconds are held only in encrypted form through the _iSeconds
 * property. Update counts them down one whole elapsed second at a time, while TimeCountDown has
 * enabled it and LockTimer is clear. In the PVP modes checked here the time shows as plain seconds
 * on a separate label, otherwise as minutes and seconds.
 */
using UnityEngine;

public class HUDLevelInfo : MonoBehaviour {
	public enum Kind{
		BattleTime,
		Max,
	}
	
	/// <summary>
	/// Remaining battle seconds; reads and writes pass through the encrypted slot in specialValues,
	/// so the plain value is not kept in a field.
	/// </summary>
	int 		_iSeconds{
		get{
			return GetAntiCheatValue(Kind.BattleTime);
		}
		set{
			SetAntiCheatValue(Kind.BattleTime, value);
		}
	}
	/// <summary>
	/// One slot per Kind before Max; indexing with Max or beyond would go out of range.
	/// </summary>
	int[]		specialValues = new int[1];
	void SetAntiCheatValue(Kind k, int val)
	{
		specialValues[(int)k] = SimpleCrypt.Crypt(val);
	}
	
	int GetAntiCheatValue(Kind k)
	{
		// A stored 0 is returned as it is, without decrypting, so the slot reads as 0 before any
		// value has been set.
		if(specialValues[(int)k] == 0) return specialValues[(int)k];
		
		return SimpleCrypt.Decrypt(specialValues[(int)k]);
	}
	
	public string			_LabelKill = "Label_Kill";				// 擊破數
	public string			_LabelTime = "Label_Time";				// 時間
	public string			_LabelTimeValue = "Label_Time_Value";	// 時間數值
	public string			_LabelMission = "Label_Mission";		// 任務訊息
	public string			_LabelPvpTime = "Time_back";			// pvp時間圖片
	public string			_LabelPvpTimeValue = "Time_PVP";		// pvp時間數字
	public string			_LabelInfoBg = "Sprite (HUD_p09)";		// 資訊背景
	
	public string			_LabelTimeBg = "HUD_PVP";				// 時間背景	
	
	UILabel			_labKill;
	UILabel			_labTime;
	UILabel			_labTimeValue;
	UILabel			_labMission;
	
	UILabel 		_labPvpTimeValue;
	
	UISprite 		_sprPvpTime;
	UISprite 		_sprPvpBg;
	
	bool			_bCountDown;		// 計時器數計
	int				_iTotalSeconds;
	float			_fTimeCount;
	
	public bool LockTimer;

    /// <summary>
    /// 判定application是否要在後台持續倒數
    /// </summary>
    public bool keepTimeGoing;
    private float devicePauseTime;
    private float devicePauseDeltaTime;

    /// <summary>
    /// Runs only when keepTimeGoing is set. On pause it records the real time; on resume it stores
    /// the elapsed real time. For example, paused at 100.0 and resumed at 130.0 gives 30, which the
    /// next Update adds to the countdown.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
		if(keepTimeGoing == false) return;
		
		if(pauseStatus == true)
		{
			devicePauseTime = Time.realtimeSinceStartup;
		}
		else
		{
			devicePauseDeltaTime = Time.realtimeSinceStartup - devicePauseTime;

            devicePauseTime = 0;
		}
		
    }
	
	void Awake () {
		findObjects();
	}
	
	void OnDestroy()
	{
		_labKill = null;
		_labTime = null;
		_labTimeValue = null;
		_labMission = null;
		
		MRelease.ClearAllObjectPoint(this);
	}
	
	// Use this for initialization
	void Start () {
     
	}
	
	// 取得總共過的秒數
	public int Second
	{
		get{ return _iSeconds;; }
	}

	/// <summary>
	/// Every widget is found under this transform by its configured child name; later methods use
	/// them without null checks, so each name must match a child.
	/// </summary>
	void findObjects()
	{
		bool bDebugOut = true;
		
		CGameObjectUtil.FindComponentWithName<System.Type, UILabel>(transform, _LabelKill, typeof(UILabel), ref _labKill, bDebugOut);
		CGameObjectUtil.FindComponentWithName<System.Type, UILabel>(transform, _LabelTime, typeof(UILabel), ref _labTime, bDebugOut);
		CGameObjectUtil.FindComponentWithName<System.Type, UILabel>(transform, _LabelTimeValue, typeof(UILabel), ref _labTimeValue, bDebugOut);
		CGameObjectUtil.FindComponentWithName<System.Type, UILabel>(transform, _LabelMission, typeof(UILabel), ref _labMission, bDebugOut);
		CGameObjectUtil.FindComponentWithName<System.Type, UILabel>(transform, _LabelPvpTimeValue, typeof(UILabel), ref _labPvpTimeValue, bDebugOut);
		CGameObjectUtil.FindComponentWithName<System.Type, UISprite>(transform, _LabelPvpTime, typeof(UISprite), ref _sprPvpTime, bDebugOut);
		CGameObjectUtil.FindComponentWithName<System.Type, UISprite>(transform, _LabelInfoBg, typeof(UISprite), ref _sprPvpBg, bDebugOut);
	}

    void Update()
    {
        // _iTotalSeconds is -1 after SetTime with a negative total, which keeps an unlimited timer
        // from counting; a zero timeScale or LockTimer also stops it.
        if (_bCountDown && _iTotalSeconds >= 0 && Time.timeScale != 0 && LockTimer == false)    // 倒數
        {
           
            // Builds up frame time, plus any background time from OnApplicationPause, until more
            // than one whole second has gathered.
            _fTimeCount += (Time.deltaTime + devicePauseDeltaTime);
            if (_fTimeCount > 1)
            {
                // Whole seconds are taken off and the fraction kept: 0.6 + 0.6 = 1.2 removes 1
                // second and leaves 0.2. A 30 second background gap removes 30 at once, clamped so
                // the count stops at 0.
                int iDelta = Mathf.FloorToInt(_fTimeCount);
                _fTimeCount -= iDelta;
                _iSeconds = Mathf.Clamp(_iSeconds - iDelta, 0, int.MaxValue);

                if (Pvp.IsOneByOne)
                {
                    _labPvpTimeValue.text = _iSeconds.ToString();
                }
                else if (Pvp.IsMoneyMoney)
                {
                    _labPvpTimeValue.text = _iSeconds.ToString();
                }
                else if (Pvp.IsExpedition)
                {
                    _labPvpTimeValue.text = _iSeconds.ToString();
                }
                else if (Pvp.IsRealTime)
                {
                    _labPvpTimeValue.text = _iSeconds.ToString();
                }
                else if (Pvp.IsCrossPvp)
                {
                    _labPvpTimeValue.text = _iSeconds.ToString();
                }
                else if (TELRIRELMainController.pvp)
                {
                    _labPvpTimeValue.text = _iSeconds.ToString();
                }
                else
                {
                    // Zero-padded minutes and seconds, e.g. 125 seconds gives "02:05".
                    _labTimeValue.text = string.Format("{0,2:d2}:{1,2:d2}", _iSeconds / 60, _iSeconds % 60);
                }
            }

            // Under 10 seconds the normal time label turns red; SetTime sets it back to white.
            if (_iSeconds < 10)
                _labTimeValue.color = Color.red;
        }

        // Cleared every frame, so background time is applied at most once and is dropped if the
        // countdown isn't running.
        devicePauseDeltaTime = 0;
    }

	public void HidePic()
	{
		_labKill.gameObject.SetActive(false);
		_labMission.gameObject.SetActive(false);
		_sprPvpBg.gameObject.SetActive (false);
 	}
	
	public void Mission(int iNow, int iTotal, string sformat = "{0}/{1}")
	{
		string sMission = CommonData.Instance.TranslatedString(5002001);
		_labMission.text = sMission + string.Format(sformat, iNow, iTotal);
	}
	
	public void Kill(int iNum)
	{
		string sKill = CommonData.Instance.TranslatedString(5002003);
		_labKill.text =  sKill + iNum.ToString();
	}
	
	// 設定目標時間
	public void SetTime(int iTotalSeconds)
	{
		// Resets the colour, then shows the total and makes it the starting value for the
		// countdown.
		_labTime.text = CommonData.Instance.TranslatedString(5002002);
		_labTimeValue.color = Color.white;
		// A negative total marks an unlimited timer: every timer widget is hidden and -1 is stored
		// so Update does no counting.
		if (iTotalSeconds < 0)
		{
			_labTimeValue.text = "∞";
			_iTotalSeconds = -1;
			_iSeconds = -1;

			_labTime.enabled = false;
			_labTimeValue.enabled = false;

			_labPvpTimeValue.enabled = false;
			_sprPvpTime.enabled = false;

		}
		else
		{	
			_labTime.enabled = true;
			_labTimeValue.enabled = true;

			_labPvpTimeValue.enabled = false;
			_sprPvpTime.enabled = false;

			string sTimeText = string.Format("{0,2:d2}:{1,2:d2}", iTotalSeconds / 60, iTotalSeconds % 60);

			// Same PVP mode checks as in Update; both places must agree on which label carries the
			// time.
			if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsExpedition || Pvp.IsRealTime || Pvp.IsCrossPvp || TELRIRELMainController.pvp)
			{
				_labTimeValue.enabled = false;
				_labTime.enabled = false;
				_labPvpTimeValue.enabled = true;
				_sprPvpTime.enabled = true;
				_labPvpTimeValue.text = iTotalSeconds.ToString();
			}
			else
			{
				_labTimeValue.text = sTimeText;
			}
			_iTotalSeconds = iTotalSeconds;
			_iSeconds = iTotalSeconds;
		}
	}

	public void HideTimer(bool hide)
	{
        // The normal time labels come back only if a positive total was set and the PVP label
        // isn't in use; LockTimer keeps Update from counting while hidden.
        _labTime.enabled = !hide && _iTotalSeconds > 0 && !_labPvpTimeValue.enabled;

        _labTimeValue.enabled = !hide && _iTotalSeconds > 0 && !_labPvpTimeValue.enabled;

		LockTimer = hide;
    }

	public void SetTimerScale(int fontSize)
	{
		_labPvpTimeValue.fontSize = fontSize;
	}

    public void TimeCountDown(bool b)
    {
        _bCountDown = b;
    }

    /// <summary>
    /// Sets the same flag as TimeCountDown; true resumes from the stored seconds, keeping any
    /// partial second already gathered.
    /// </summary>
    public void TimeCountDownPause(bool b)
    {
        _bCountDown = b;
    }
	
	public int GetCurrentTime()
	{
		return _iSeconds;
	}
}
