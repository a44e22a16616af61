/*
 * Drives a language selection page with Traditional, Simplified and English buttons. Start gives
 * each button translated text, course and sound helpers, and the single click handler; the English
 * button is set up only when IsQualeZaUN is true. A click writes 0, 1 or 2 into CommonData.lang
 * and points both UI fonts at TTF_Font[0] for the Chinese choices or TTF_Font[1] for English.
 * RefreshBtnState then disables the chosen button and resets the sprite and label colour of all
 * three.
 */
using System;

using UnityEngine;


public class LanguagePageContents : MonoBehaviour
{
	#region Constant
	#endregion
	
	#region Variables
	public AnimationClip[] contentsAni;
	private Color btnLabelColor;
	private bool enopen;
	
	public GameObject TraditionalBtn;
	public GameObject SimplifiedBtn;
	public GameObject EnglishBtn;
	#endregion
	
	#region Delegate
	public delegate void Callback();
	#endregion
	
	#region Item Reference
	int m_Language=0;//原始語言狀態
	/// <summary>
	/// Values 0, 1 and 2 are cast straight to CommonData.Lang, so they take that enum's numeric
	/// meaning.
	/// </summary>
	int changelanguage=0;//改變語言狀態
	int my_language=0;//目前語言狀態
	#endregion

	#region Property
	public int Language{get{return m_Language;}set{m_Language=value;}}
	#endregion

	LanguagePageContents.Callback OnBack =null;

	private UIGeneralTopTitle topTitle = null;
	
	#region Function
	// Use this for initialization
	void Start () {
		Initialize();
	}

	void Initialize()
	{
		SetupBtn(TraditionalBtn, 5000338, "traditional");
		SetupBtn(SimplifiedBtn, 5000339, "simplified");
        if (Game.GameApp.Instance.IsQualeZaUN)
        {
            SetupBtn(EnglishBtn, 5000340, "english");
        }
		
		// Caches the Traditional button's label colour, which TakeColor later applies to every
		// button label.
		SetupBtnLabelColor(TraditionalBtn) ;
		
		// Seeding from the global setting makes the page open with the current language's button
		// disabled.
		my_language = (int)CommonData.lang;
		this.changelanguage = my_language;
		RefreshBtnState();
	}
	
	/// <summary>
	/// This overload does the wiring; the int overload activates the button and translates the ID
	/// first. Clearing onClick before adding leaves exactly one handler even if setup runs again.
	/// </summary>
	private void SetupBtn(GameObject button, string text, string courseNumber)
	{
		button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
		MainUIGeneral.AddCourseButton(button,"NotifyConfig",courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button,MainUIGeneral.SoundAgree);
		
		UIButton btn = button.GetComponent<UIButton>();
		btn.onClick.Clear();
		EventDelegate.Add(btn.onClick, OnBtnClicked);
	}

	private void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		button.gameObject.SetActive(true);
		SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}
	
	private void SetupBtnLabelColor(GameObject button)
	{
		if(button.GetComponentInChildren<UILabel>() != null)
			btnLabelColor = button.GetComponentInChildren<UILabel>().color;
	}

	public void OnBtnClicked()
	{
		// UIButton.current identifies the sender; a button matching none of the three changes
		// nothing.
		GameObject button = UIButton.current.gameObject;

		#region 繁
		if(button == TraditionalBtn)
		{
			changelanguage = 0;//設定改變語言為繁體
			RefreshBtnState();
			Debug.Log("TraditionalBtn");
			CommonData.lang = (CommonData.Lang)changelanguage;
			// Both font slots get the same TTF: index 0 for the Chinese choices, index 1 for
			// English.
			Main.Instance.uIFont[0].dynamicFont = Main.Instance.TTF_Font[0];
			Main.Instance.uIFont[1].dynamicFont = Main.Instance.TTF_Font[0];
        }
		#endregion
		
		#region 簡
		else if(button == SimplifiedBtn)
		{
			changelanguage =1;//設定改變語言為簡體
			RefreshBtnState();
			Debug.Log("SimplifiedBtn");
			CommonData.lang = (CommonData.Lang)changelanguage;
			Main.Instance.uIFont[0].dynamicFont = Main.Instance.TTF_Font[0];
			Main.Instance.uIFont[1].dynamicFont = Main.Instance.TTF_Font[0];
        }
		#endregion
		
		#region 英
		else if(button == EnglishBtn)
		{
			changelanguage =2 ; //設定改變語言為英文
			RefreshBtnState();
			Debug.Log("EnglishBtn");
			CommonData.lang = (CommonData.Lang)changelanguage;
			Main.Instance.uIFont[0].dynamicFont = Main.Instance.TTF_Font[1];
			Main.Instance.uIFont[1].dynamicFont = Main.Instance.TTF_Font[1];
        }
        #endregion
    }

    private void RefreshBtnState()
    {
        
		// Values 0 to 2 disable exactly one button; any other value leaves enable states as they
		// were but still resizes and recolours.
		if(changelanguage ==0)
		{
			TraditionalBtn.GetComponent<UIButton>().isEnabled = false;
			SimplifiedBtn.GetComponent<UIButton>().isEnabled = true;
			EnglishBtn.GetComponent<UIButton>().isEnabled = true;
		}
		if(changelanguage ==1)
		{
			TraditionalBtn.GetComponent<UIButton>().isEnabled = true;
			SimplifiedBtn.GetComponent<UIButton>().isEnabled = false;
			EnglishBtn.GetComponent<UIButton>().isEnabled = true;			
		}
		if(changelanguage ==2)
		{
			TraditionalBtn.GetComponent<UIButton>().isEnabled = true;
			SimplifiedBtn.GetComponent<UIButton>().isEnabled = true;
			EnglishBtn.GetComponent<UIButton>().isEnabled = false;			
		}
		ResizeSprite(TraditionalBtn);
		ResizeSprite(SimplifiedBtn);
		ResizeSprite(EnglishBtn);
		
		TakeColor(TraditionalBtn);
		TakeColor(SimplifiedBtn);
		TakeColor(EnglishBtn);
	}
	
	/// <summary>
	/// Both branches set the Background child to scale (1,1,0), because the two-argument Vector3
	/// constructor leaves z at 0, and to position zero, reading enabled state from UIImageButton.
	/// </summary>
	private void ResizeSprite(GameObject button)
	{
		Vector3 defaultScale  = new Vector3 (1, 1);
		Vector3 defaultPosition  = new Vector3 (0, 0, 0);
		
		Vector3 scale  = new Vector3 (1, 1,0);
		Vector3 position  = new Vector3 (0, 0, 0);
		
		
		if(button.GetComponent<UIImageButton>().isEnabled == true)
		{
			button.transform.FindChild("Background").transform.localScale = scale;
			button.transform.FindChild("Background").transform.localPosition= position;
		}
		else
		{
			button.transform.FindChild("Background").transform.localScale = defaultScale;
			button.transform.FindChild("Background").transform.localPosition= defaultPosition;
		}
	}
	
	/// <summary>
	/// Enabled or not, the label receives the colour cached by SetupBtnLabelColor.
	/// </summary>
	private void TakeColor(GameObject button)
	{
		Color selectedColor = btnLabelColor;

		if(button.GetComponent<UIImageButton>().isEnabled == true)
		{
			UILabel l = button.GetComponentInChildren<UILabel>();
			if(l!=null)
				l.color = selectedColor;
		}
		else
		{
			UILabel l = button.GetComponentInChildren<UILabel>();
			if(l!=null)
				l.color = selectedColor;
		}
	}

	/// <summary>
	/// Drops the button references when the page is destroyed.
	/// </summary>
	void OnDestroy()
	{

        TraditionalBtn = null;
		SimplifiedBtn = null;
		EnglishBtn = null;
	}
	#endregion
}
