/*
 * Turns presses on a HUD pad button into actions, either once per click or repeatedly while held
 * when rapidFire is on. Each action is a ParamPapidFire carrying this component, delivered to a
 * HUDGamepadButton handler picked by buttonName or by SendMessage to functionName on the target.
 * Update also counts down a cooldown started by StartCDtimer, driving a seconds label and a fill
 * sprite, and swaps icon and effect to match whether the button is enabled. Pause input blocks
 * presses and clicks while the fighting state is enabled.
 */
using UnityEngine;
using System;

public class HUDPadRapidFire : MonoBehaviour
{
	public GameObject target;
	public string functionName = string.Empty;
	bool longPressTrigger;
	float longPressTime;
	/// <summary>
	/// Seconds between repeated sends while the button is held.
	/// </summary>
	public float rapidFireGap = 0.1f;
	
	public bool rapidFire=false;
	HUDGamepadButton hudGamepadButton;
	public PadButtons buttonName;
	
	Action<ParamPapidFire> fnButtonClick;
	
	public Texture2D normalImage;
	public Texture2D grayScaleImage;
	public UITexture targetTexture;
	
	UIButton pParentImgButton;
	UILabel pCDLabel;
	UISprite pCDSprite;
	Transform pSkillSFX;
	
	float CDTime;
	float CDMaxTime;
	
	public bool IsButtonEnable
	{
		get
		{
			// False when Start found no UIButton on this object.
			return pParentImgButton != null && pParentImgButton.isEnabled == true;
		}
	}

	void Start()
	{
		Transform pLabelTransform = this.transform.FindChild("CDLabel");
		if( pLabelTransform != null )
		{
			pCDLabel = pLabelTransform.GetComponent<UILabel>();
			pCDLabel.transform.localScale = Vector3.one;
			if( pLabelTransform.FindChild("Sprite") != null )
			{
				pCDSprite = pLabelTransform.FindChild("Sprite").GetComponent<UISprite>();
			}
		}
		
		pSkillSFX = this.transform.FindChild("Btn3_MainSkill_sfx");
		
		pParentImgButton = GetComponent<UIButton>();
	}
	
	void OnDestroy()
	{
		target 				= null;
		fnButtonClick 		= null;
		hudGamepadButton 	= null;
		pCDLabel 			= null;
		pCDSprite 			= null;
		
		MRelease.ClearAllObjectPoint( this );
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( PauseController.Instance.IsPauseInput )
		{
			longPressTrigger = false;
		}
		
		// longPressTime is the next due send; moving it rapidFireGap ahead spaces repeats, e.g.
		// 0.1 gives about ten sends a second.
		if(rapidFire && longPressTrigger && longPressTime <= Time.time)
		{
			longPressTime = Time.time + rapidFireGap;
			
			Send();
		}
		    
		if( pCDLabel != null )
		{
			if( CDTime > 0.0f )
			{
				CDTime -= Time.deltaTime;
				if( CDTime <= 0.0f )
				{
					pCDLabel.enabled = false;
				}
				// Shows whole seconds rounded up: 2.3 left displays 3, 0.4 displays 1.
				pCDLabel.text = (int)(CDTime+1.0f) + "";
			}
			else
			{
				pCDLabel.enabled = false;
			}
		}
		
		if( pCDSprite != null )
		{
			if( CDMaxTime > 0.0f && CDTime > 0.0f )
			{
				// Fill is the remaining share of the cooldown, e.g. 1.5 of 3 seconds gives 0.5.
				pCDSprite.fillAmount = CDTime / CDMaxTime;
			}
			else
			{
				pCDSprite.enabled = false;
			}
		}
		
		if( pSkillSFX != null && pParentImgButton != null && pSkillSFX.gameObject.activeSelf != pParentImgButton.isEnabled )
		{
			pSkillSFX.gameObject.SetActive(pParentImgButton.isEnabled);
		}
		
		if( normalImage != null && grayScaleImage != null && pParentImgButton != null && targetTexture != null )
		{
			targetTexture.mainTexture = pParentImgButton.isEnabled ? normalImage : grayScaleImage;
		}
	}
	
	void OnPress(bool isPressed)
	{
		// Input is ignored only when pause input is active and the fighting state is enabled.
		if( PauseController.Instance.IsPauseInput && TELRIRELFightingState.Instance.enabled == true )
		{
			return;
		}
		
		if( enabled == true )
		{
			if(rapidFire && isPressed)
			{
				// Setting the due time to now makes the next Update send at once, then repeats
				// follow.
				longPressTime = Time.time;
				longPressTrigger = true;
			}
			else
			{
				longPressTrigger = false;
			}
		}
	}
	
	void OnClick()
	{
		if( PauseController.Instance.IsPauseInput && TELRIRELFightingState.Instance.enabled == true )
		{
			return;
		}
		
		if( enabled == true )
		{
			Send();
		}
	}
	
	/// <summary>
	/// Resolves and caches the handler on the target matching buttonName; a value outside the seven
	/// listed leaves fnButtonClick null, so Send does nothing.
	/// </summary>
	void _GetHUDGamePad()
	{
		this.hudGamepadButton = this.target.GetComponent<HUDGamepadButton>();
		
		switch( buttonName )
		{
		case PadButtons.PAD_BUTTON_1:	fnButtonClick = hudGamepadButton.OnButton1Click;	break;
		case PadButtons.PAD_BUTTON_2:	fnButtonClick = hudGamepadButton.OnButton2Click;	break;
		case PadButtons.PAD_BUTTON_3:	fnButtonClick = hudGamepadButton.OnButton3Click;	break;
		case PadButtons.PAD_BUTTON_4:	fnButtonClick = hudGamepadButton.OnButton4Click;	break;
		case PadButtons.PAD_BUTTON_5:	fnButtonClick = hudGamepadButton.OnButton5Click;	break;
		case PadButtons.PAD_BUTTON_6:	fnButtonClick = hudGamepadButton.OnButton6Click;	break;
		case PadButtons.PAD_BUTTON_7:	fnButtonClick = hudGamepadButton.OnButton7Click;	break;
		}
	}
	
	void Send()
	{
		// With no target set, both dispatch paths use this button's own GameObject.
		if(this.target == null)
		{
			this.target = this.gameObject;
		}
		
		// An empty functionName selects the gamepad-handler path; otherwise the named method is
		// messaged and a missing receiver is not an error.
		if(string.IsNullOrEmpty(functionName))
		{
			if( hudGamepadButton == null )
			{
				_GetHUDGamePad();
			}
			
			if( fnButtonClick != null )
			{
				ParamPapidFire 			param = new ParamPapidFire( this );
				
				fnButtonClick( param );
			}
		}
		else
		{
			ParamPapidFire param = new ParamPapidFire( this );
			this.target.SendMessage( functionName, param, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// A zero or negative time hides the sprite straight away, and Update then hides the label too.
	/// </summary>
	public void StartCDtimer( float fCDTime )
	{
		CDTime = fCDTime;
		CDMaxTime = CDTime;
		
		if( pCDLabel != null )
		{
			pCDLabel.enabled = true;
		}
		if( pCDSprite != null )
		{
			pCDSprite.enabled = true;
			if( CDMaxTime > 0.0f )
			{
				pCDSprite.fillAmount = fCDTime / CDMaxTime;
			}
			else
			{
				pCDSprite.enabled = false;
			}
		}
	}
	
	public void SetIcons( Texture2D normal, Texture2D grayScale )
	{
		// Null arguments keep the current icon.
		if( normal != null ) normalImage = normal;
		if( grayScale != null ) grayScaleImage = grayScale;
	}
	
	void OnEnable()
	{
		// A hold in progress when the button was disabled does not resume repeating on re-enable.
		longPressTrigger = false;
	}
}
