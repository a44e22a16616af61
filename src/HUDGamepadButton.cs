/*
 * Connects a gamepad-style HUD panel to game logic. Start scales the panel, finds the main
 * controller by tag, looks up named child buttons and caches their HUDPadRapidFire, HUDBtnSFX and
 * sprite components. The OnButtonNClick handlers pass each press on to the assigned
 * _HUDControllerActor. The public Start*CDTimer, Enable*, Active*, Set* and Show* methods let
 * other code drive cooldowns, enabled states and icons through the fields that Start fills in.
 * Before Start has run those fields are null, so most of these methods do nothing. Camp values
 * pick sprite names from three parallel five-entry tables.
 */
using UnityEngine;

public class HUDGamepadButton : MonoBehaviour {

    /// <summary>
    /// Receives every button press; while it is null, the click handlers drop presses silently.
    /// </summary>
    public IHUDControllerActor _HUDControllerActor;

    /// <summary>
    /// Found through the "main_control" tag in Start. Its tutorial and movie flags shape the
    /// layout, and its AssetModelObj supplies friend head textures.
    /// </summary>
    private TELRIRELMainController _pMainController;
	private UIButton _pAttactBtn;
    private UIButton _pDodgeBtn;
    private UIButton _pSkillBtn;
    private UIButton _pMusoBtn;
    private UIButton _pSwitchBtn;
    private UIButton _pFeverSkillBtn;
    private UILabel _pFriendLabel;
    private UITexture _pFriendIcon;
    private UISprite _pFriendQuality;
    private UISprite _pFriendCamp;
    /// <summary>
    /// Lock overlay under Btn5_Fever. ActiveFeverSkillBtn shows it whenever the fever button is
    /// inactive, and Start sets its label text.
    /// </summary>
    private GameObject _pFeverLock;
    private UISprite _pAttackSprite;
    private UISprite _pDodgeSprite;

    /// <summary>
    /// Indexed directly by the camp argument in ShowFriendIcon. Entry 0 is empty, and an index
    /// outside 0..4 throws IndexOutOfRangeException.
    /// </summary>
    private static string[] _sCamp = new string[]
    {
        string.Empty,
        "k02_p19_1",
        "k02_p20_1",
        "k02_p21_1",
        "k02_p18_1",
    };

    /// <summary>
    /// Per-instance table read by SetAttackIcon, with the same 0..4 index range as _sCamp; index 2
    /// gives "KF_HUD_p9n".
    /// </summary>
    private string[] sAttackCamp = new string[]
    {
        string.Empty,
        "KF_HUD_p9n_3",
        "KF_HUD_p9n",
        "KF_HUD_p9n_2",
        "KF_HUD_p9n_4",
    };

    /// <summary>
    /// Dodge counterpart of sAttackCamp, read by SetDodgeIcon with the same index range.
    /// </summary>
    private string[] sDodgeCamp = new string[]
    {
        string.Empty,
        "KF_HUD_p8n_3",
        "KF_HUD_p8n",
        "KF_HUD_p8n_2",
        "KF_HUD_p8n_4",
    };

	/// <summary>
	/// Drops the cached references before MRelease.ClearAllObjectPoint releases the rest of this
	/// component's object fields.
	/// </summary>
	void OnDestroy ()
	{
		_pDodgeBtn		= null;
        _pSkillBtn      = null;
        _pMusoBtn       = null;
        _pSwitchBtn     = null;
        _pFriendLabel   = null;
        _pAttackSprite  = null;
        _pDodgeSprite   = null;

		MRelease.ClearAllObjectPoint (this);
	}
	
	// Use this for initialization
	void Start ()
    {
        // Multiplies rather than assigns, so the prefab's own scale is kept and hudScale applies
        // on top of it once per Start.
        transform.localScale *= UIAutoResize.hudScale;

        // If no object carries this tag, _pMainController stays null, and the mode checks further
        // down need it, so the scene must provide one.
        GameObject mainControllerObj = GameObject.FindGameObjectWithTag("main_control");
        if (mainControllerObj)
        {
            _pMainController = mainControllerObj.GetComponent<TELRIRELMainController>();
        }

		// Each lookup searches by child name under this transform, except the fever button, which
		// is searched only under Btn5_Fever.
		CGameObjectUtil.FindComponentWithName<System.Type, UIButton>(transform, "Btn1_NormalAttack",	typeof(UIButton), ref _pAttactBtn,		false);
        CGameObjectUtil.FindComponentWithName<System.Type, UIButton>(transform, "Btn2_Dodge",			typeof(UIButton), ref _pDodgeBtn,		false);
        CGameObjectUtil.FindComponentWithName<System.Type, UIButton>(transform, "Btn3_MainSkill",		typeof(UIButton), ref _pSkillBtn,		false);
        CGameObjectUtil.FindComponentWithName<System.Type, UIButton>(transform, "Btn4_GroupSkill",		typeof(UIButton), ref _pMusoBtn,		false);
        CGameObjectUtil.FindComponentWithName<System.Type, UIButton>(transform, "Switch Button",		typeof(UIButton), ref _pSwitchBtn,		false);
        CGameObjectUtil.FindComponentWithName<System.Type, UIButton>(transform.FindChild("Btn5_Fever"), "Fever",	typeof(UIButton), ref _pFeverSkillBtn,	false);
        CGameObjectUtil.FindComponentWithName<System.Type, UILabel>	(transform, "FriendFight",			typeof(UILabel),  ref _pFriendLabel,	false);
        // The main skill button starts disabled and stays so until EnableSkillBtn(true) is called.
        _pSkillBtn.isEnabled = false;
        // The two member panels are siblings of this HUD under HUD_PlayerStats; StartSwitchCDTimer
        // drives their HUDPadRapidFire components.
        GameObject member1Obj = transform.parent.FindChild("HUD_PlayerStats").FindChild("HUD_Member1").gameObject;
        switchRapidFire1 = member1Obj ? member1Obj.GetComponent<HUDPadRapidFire>() : null;
        GameObject member2Obj = transform.parent.FindChild("HUD_PlayerStats").FindChild("HUD_Member2").gameObject;
        switchRapidFire2 = member2Obj ? member2Obj.GetComponent<HUDPadRapidFire>() : null;

        if (_pDodgeBtn != null)
        {
            _pDodgeRapidFire = _pDodgeBtn.GetComponent<HUDPadRapidFire>();
        }

        switchRapidFire = (bool)_pSwitchBtn ? _pSwitchBtn.GetComponent<HUDPadRapidFire>() : null;
        _pFriendRapidFire = (bool)_pMusoBtn ? _pMusoBtn.GetComponent<HUDPadRapidFire>() : null;
        _pSkillFire = (bool)_pSkillBtn ? _pSkillBtn.GetComponent<HUDPadRapidFire>() : null;
        _pFeverSkillFire = (bool)_pFeverSkillBtn ? _pFeverSkillBtn.GetComponent<HUDPadRapidFire>() : null;
        // The lock is null when Btn5_Fever has no Fever_Lock child, but the next line writes its
        // label, so the prefab must contain it.
        _pFeverLock = transform.FindChild("Btn5_Fever").FindChild("Fever_Lock") == null ? null : transform.FindChild("Btn5_Fever").FindChild("Fever_Lock").gameObject;
        _pFeverLock.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5002004);
        _pAttackSprite = _pAttactBtn.transform.FindChild("Background").GetComponent<UISprite>();
        _pDodgeSprite = _pDodgeBtn.transform.FindChild("Background").GetComponent<UISprite>();

        // In tutorial mode the whole fever container, the button's parent, is hidden, not just the
        // button.
        if (_pMainController.IsTutorialMode && _pFeverSkillBtn)
        {
            _pFeverSkillBtn.transform.parent.gameObject.SetActive(false);
        }

        if (_pMainController.IsMovieMode)
        {
            // DontRequireReceiver keeps SendMessage from logging an error when no component on the
            // controller handles HUDDisplay.
            mainControllerObj.SendMessage("HUDDisplay", string.Empty, SendMessageOptions.DontRequireReceiver);
        }

        // Each friend decoration is optional and stays null when its child is absent.
        // ShowFriendIcon checks only the head texture before using all three.
        if (_pMusoBtn != null && _pMusoBtn.transform.FindChild("HUD_Friend_Head") != null)
        {
            _pFriendIcon = _pMusoBtn.transform.FindChild("HUD_Friend_Head").GetComponent<UITexture>();
        }

        if (_pMusoBtn != null && _pMusoBtn.transform.FindChild("HUD_Friend_front") != null)
        {
            _pFriendQuality = _pMusoBtn.transform.FindChild("HUD_Friend_front").GetComponent<UISprite>();
        }

        if (_pMusoBtn != null && _pMusoBtn.transform.FindChild("HUD_Friend_camp") != null)
        {
            _pFriendCamp = _pMusoBtn.transform.FindChild("HUD_Friend_camp").GetComponent<UISprite>();
        }

        if (_pDodgeBtn != null)
        {
            // Kept for SetDodgeSFXTarget; null when the dodge button has no HUDBtnSFX.
            _pDodgeBtnSFX = _pDodgeBtn.GetComponent<HUDBtnSFX>();
        }
	}


	/// <summary>
	/// Buttons 1 to 7 map one-to-one onto OnHCButton1..7 of the actor. The rapid-fire parameter is
	/// not read, so every press is forwarded the same way.
	/// </summary>
	internal void OnButton1Click(ParamPapidFire param)
	{
		if(_HUDControllerActor != null)
		{
			_HUDControllerActor.OnHCButton1();
		}
	}

	internal void OnButton2Click(ParamPapidFire param)
	{
		if(_HUDControllerActor != null)
		{
			_HUDControllerActor.OnHCButton2();
		}
    }

    internal void OnButton3Click(ParamPapidFire param)
    {
        if (_HUDControllerActor != null)
        {
            _HUDControllerActor.OnHCButton3();
        }
    }

    internal void OnButton4Click(ParamPapidFire param)
    {
        if (_HUDControllerActor != null)
        {
            _HUDControllerActor.OnHCButton4();
        }
    }

    internal void OnButton5Click(ParamPapidFire param)
    {
        if (_HUDControllerActor != null)
        {
            _HUDControllerActor.OnHCButton5();
        }
    }

    internal void OnButton6Click(ParamPapidFire param)
    {
        if (_HUDControllerActor != null)
        {
            _HUDControllerActor.OnHCButton6();
        }
    }

    internal void OnButton7Click(ParamPapidFire param)
    {
        if (_HUDControllerActor != null)
        {
            _HUDControllerActor.OnHCButton7();
        }
    }

    /// <summary>
    /// Starts the main skill button's cooldown display for fTime; ignored when that button has no
    /// HUDPadRapidFire.
    /// </summary>
    public void StartSkillCDTimer(float fTime)
    {
        if (_pSkillFire != null)
        {
            _pSkillFire.StartCDtimer(fTime);
        }
    }

    /**
    *记录Dodge技能Button
    */
    public void StartDodgeCDTimer(float fTime)
    {
        if (_pDodgeRapidFire != null)
        {
            _pDodgeRapidFire.StartCDtimer(fTime);
        }
    }

    /// <summary>
    /// The switch cooldown runs on both member panels at once; either panel missing its component
    /// is skipped.
    /// </summary>
    public void StartSwitchCDTimer(float fTime)
    {
        if (switchRapidFire1 != null)
        {
            switchRapidFire1.StartCDtimer(fTime);
        }

        if (switchRapidFire2 != null)
        {
            switchRapidFire2.StartCDtimer(fTime);
        }
    }

    public void StartFriendCDTimer(float fTime)
    {
        if (_pFriendRapidFire != null)
        {
            _pFriendRapidFire.StartCDtimer(fTime);
        }
    }

    public void StartFeverSkillCDTimer(float fTime)
    {
        if (_pFeverSkillFire != null)
        {
            _pFeverSkillFire.StartCDtimer(fTime);
        }
    }

	public void EnableDodgeBtn(bool enable)
	{
		if(_pDodgeBtn != null)
		{
			_pDodgeBtn.isEnabled = enable;
		}
	}

    public void EnableSkillBtn(bool enable)
    {
        if (_pSkillBtn != null)
        {
            _pSkillBtn.isEnabled = enable;
        }
    }

    /// <summary>
    /// Besides the button state, tints the friend head: white when enabled, a dark grey of about
    /// 0.39 per channel when disabled, so the portrait matches the button.
    /// </summary>
    public void EnableMusoBtn(bool enable)
    {
        if (_pMusoBtn != null)
        {
            _pMusoBtn.isEnabled = enable;
        }

        if (_pFriendIcon != null)
        {
            _pFriendIcon.color = enable ? Color.white : new Color(0.39f, 0.39f, 0.39f, 1.0f);
        }
    }
    private bool _bChangeEnabled = false;
    public void EnableChange(bool enable)
    {
        _bChangeEnabled = enable;
    }

    public void SetFriendFight(int count)
    {
        if (_pFriendLabel != null)
        {
            _pFriendLabel.text = count.ToString();
        }
    }

    /// <summary>
    /// Shows or hides the friend button and its count label together, so the count never appears
    /// without the button.
    /// </summary>
    public void ActiveFriendFight(bool active)
    {
        if (_pMusoBtn != null)
        {
            _pMusoBtn.gameObject.SetActive(active);
        }

        if (_pFriendLabel != null)
        {
            _pFriendLabel.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Changes only the enabled state; the lock overlay is left as it is, unlike
    /// ActiveFeverSkillBtn.
    /// </summary>
    public void EnableFeverSkillBtn(bool enable)
    {
        if (_pFeverSkillBtn != null)
        {
            _pFeverSkillBtn.isEnabled = enable;
        }
    }

    /// <summary>
    /// Keeps the button and lock opposite: active enables the button and hides the lock, inactive
    /// disables it and shows the lock.
    /// </summary>
    public void ActiveFeverSkillBtn(bool active)
    {
        if (_pFeverSkillBtn != null)
        {
            _pFeverSkillBtn.isEnabled = active;
        }

        if (_pFeverLock != null)
        {
            _pFeverLock.SetActive(!active);
        }
    }

    /// <summary>
    /// Plays the lock's animation only when the lock exists, has an Animation component and that
    /// component holds the named clip; otherwise nothing happens.
    /// </summary>
    public void ShowFeverLockLabel()
	{
		if(_pFeverLock != null)
		{
			if(_pFeverLock.animation != null)
			{
				if(_pFeverLock.animation.GetClip("fever_lock_label") != null)
				{
					_pFeverLock.animation.Play("fever_lock_label");
				}
			}
		}
	}

    /// <summary>
    /// Returns early only when the head texture is missing, yet it also writes the quality and camp
    /// sprites, so those must exist whenever the head does. camp must be 0..4 for _sCamp.
    /// </summary>
    public void ShowFriendIcon(string head_name, int qualityValue, int camp)
    {
        if (_pFriendIcon == null)
        {
            return;
        }
        // Loads the portrait by asset name through the main controller's asset model; a result
        // that is not a Texture becomes null and clears the head.
        Texture head_tx = _pMainController.AssetModelObj.GetAsset(head_name) as Texture;
        _pFriendIcon.mainTexture = head_tx;
        _pFriendQuality.spriteName = GameSettings.Instance.QualityFrameIcon(qualityValue);
        _pFriendCamp.spriteName = _sCamp[camp];
    }

    public void SetSkill1Icons(Texture2D normal, Texture2D grayScale)
    {
        if (_pSkillFire != null)
        {
            _pSkillFire.SetIcons(normal, grayScale);
        }
    }

    public void SetSkill2Icons(Texture2D normal, Texture2D grayScale)
    {
        if(_pFeverSkillFire != null)
        {
            _pFeverSkillFire.SetIcons(normal, grayScale);
        }
    }

    /// <summary>
    /// The table is read before the sprite null check, so iCamp must be within 0..4 even when no
    /// attack sprite was found.
    /// </summary>
    public void SetAttackIcon(	int iCamp)
    {
        string		sCamp = this.sAttackCamp[iCamp];
        if (_pAttackSprite != null)
        {
            _pAttackSprite.spriteName = sCamp;
        }
    }

    /// <summary>
    /// Same rule as SetAttackIcon: with iCamp 1 the dodge background becomes "KF_HUD_p8n_3", and
    /// the index is checked before the sprite is.
    /// </summary>
    public void SetDodgeIcon(	int iCamp)
    {
        string		sCamp = this.sDodgeCamp[iCamp];
        if (_pDodgeSprite != null)
        {
            _pDodgeSprite.spriteName = sCamp;
        }
    }

    /// <summary>
    /// Set in Start from the dodge button; stays null when that button or its HUDBtnSFX is missing.
    /// </summary>
    HUDBtnSFX _pDodgeBtnSFX = null;
    public void SetDodgeSFXTarget(CharAnimation target)
    {
        if (_pDodgeBtnSFX != null)
        {
            _pDodgeBtnSFX.SetTarget(target);
        }
    }

    /// <summary>
    /// Cooldown displays filled in Start, each left null when its button or component is absent,
    /// which the Start*CDTimer methods check.
    /// </summary>
    HUDPadRapidFire _pDodgeRapidFire = null;
    HUDPadRapidFire switchRapidFire = null;
    HUDPadRapidFire switchRapidFire1 = null;
    HUDPadRapidFire switchRapidFire2 = null;
    HUDPadRapidFire _pFriendRapidFire = null;
    HUDPadRapidFire _pSkillFire = null;
    HUDPadRapidFire _pFeverSkillFire = null;
}
