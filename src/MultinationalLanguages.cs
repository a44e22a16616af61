/*
 * Shows a language-picker panel under a given parent and applies the chosen language at once. Show
 * loads the prefab, places it and stores a back callback. Start reads the OpenEnglish setting,
 * which decides whether the English button is laid out or hidden. Initialize then wires every
 * button to OnBtnClicked, builds the top title bar and slides the Languages child in. Picking a
 * language writes it to CommonData.lang and disables that button to mark it as selected. Back
 * slides everything out and, 0.25 s later, destroys the panel and runs the callback.
 */
using UnityEngine;
using Game;


public class MultinationalLanguages : MonoBehaviour
{
	public delegate void Callback();

	public AnimationClip[] contentsAni;
	/// <summary>
	/// Sampled once from the Traditional button's label in Initialize, then written to every button
	/// label by TakeColor.
	/// </summary>
	private Color btnLabelColor;
	/// <summary>
	/// True when OpenEnglish is nonzero; it chooses the three-button or the two-button layout.
	/// </summary>
	bool enopen;
	public GameObject TraditionalBtn;
	public GameObject SimplifiedBtn;
	public GameObject EnglishBtn;
	public GameObject LabelBtn;
	public UILabel title;
	private int m_Language;
	/// <summary>
	/// The selected language as an int cast of CommonData.Lang; RefreshBtnState reads only this
	/// value.
	/// </summary>
	private int changelanguage;
	private int my_language;
	public int Language
	{
		get
		{
			return m_Language;
		}
		
		set
		{
			m_Language = value;
		}
	}
	
	private Callback OnBack;
	private UIGeneralTopTitle topTitle;
	
	/// <summary>
	/// AddChild parents the loaded prefab under parent, and the callback is stored for
	/// LeaveComplete.
	/// </summary>
	public static MultinationalLanguages Show(GameObject parent,Callback onBack)
	{
		MultinationalLanguages languages = NGUITools.AddChild(parent,Resources.Load("UILocal/Prefabs/MultinationalLanguages") as GameObject).GetComponent<MultinationalLanguages>();
		languages.transform.localPosition = new Vector3(0f,0f,-25f);
		languages.OnBack = onBack;
		return languages;
	}
	
	// Use this for initialization
	void Start ()
	{
		if(CommonData.Instance.GameSettings.OpenEnglish==0)
		{
			enopen=false;
		}else
		{
			enopen=true;
		}
		
		
		Initialize();
	}
	
	private void Initialize()
	{
		SetupBtn(TraditionalBtn,5000338,"traditional");
		SetupBtn(SimplifiedBtn,5000339,"simplified");
		SetupBtn(EnglishBtn,5000340,"english");
		// With English, the buttons sit 100 units apart at y 60, -40 and -140. Without it, two
		// buttons sit at 30 and -100 and English is deactivated.
		if(enopen)
		{	
			TraditionalBtn.transform.localPosition=new Vector3(0,60,0);
			SimplifiedBtn.transform.localPosition=new Vector3(0,-40,0);
			EnglishBtn.transform.localPosition=new Vector3(0,-140,0);
		}else
		{
			
			TraditionalBtn.transform.localPosition=new Vector3(0,30,0);
			SimplifiedBtn.transform.localPosition=new Vector3(0,-100,0);
			EnglishBtn.SetActive(false);
		}
		
		SetupBtnLabelColor(TraditionalBtn);
		
		
		SetupAniTop();
		my_language=(int)CommonData.lang;
		// Starting equal to the current language makes RefreshBtnState disable the button of the
		// language already in use.
		changelanguage=my_language;
		
		title.text=CommonData.Instance.TranslatedString(5001205);
		RefreshBtnState();
		// With a null callback PlayAnimation schedules nothing.
		PlayAnimation("enter",null);
	}
	
	/// <summary>
	/// Each button needs a direct child named Label; clicks are routed to OnBtnClicked on this
	/// object.
	/// </summary>
	private void SetupBtn(GameObject button,string text,string courseNumber)
	{
		button.transform.FindChild("Label").GetComponent<UILabel>().text=text;
		MainUIGeneral.AddCourseButton(button,"NotifyConfig",courseNumber);
		MainUIGeneral.AddUIButtonMessage(button,gameObject,"OnBtnClicked",UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button,MainUIGeneral.SoundAgree);
	}
	
	/// <summary>
	/// Resolves the text id through TranslatedString, then defers to the string overload.
	/// </summary>
	private void SetupBtn(GameObject button,int textID,string courseNumber)
	{
		SetupBtn(button,CommonData.Instance.TranslatedString(textID),courseNumber);
	}
	
	private void SetupBtnLabelColor(GameObject button)
	{
		if(button.GetComponentInChildren<UILabel>()!=null)
			btnLabelColor = button.GetComponentInChildren<UILabel>().color;
	}
	
	//顶部
	private void SetupAniTop()
	{
		topTitle=UIGeneralTopTitle.ShowTopTitle(gameObject,CommonData.Instance.TranslatedString(5001205),null,null,CommonData.Instance.TranslatedString(5000011),OnBackClicked,"kf_title_p54", true);
		topTitle.gameObject.name = "Ani_Top";
		// The panel starts at x 1024 and tweens to 0 over 0.2 s, so it slides in from the right
		// while y and z stay at -40 and -4.
		gameObject.transform.FindChild("Languages").gameObject.transform.localPosition=new  Vector3(1024f,-40f,-4f);
		TweenPosition.Begin(gameObject.transform.FindChild("Languages").gameObject,0.2f, new Vector3(0f,-40f,-4f));
	}
	
	
	/// <summary>
	/// clipName is not read; a non-null callback is called by name through Invoke after 0.25 s,
	/// just after the 0.2 s tweens end.
	/// </summary>
	private void PlayAnimation(string clipName,string callback)
	{	
		
		if(callback!=null)
		{
			Invoke(callback,0.25f);
		}
	}
	//返回按钮
	private void OnBackClicked(bool left)
	{
		
		// The shared IsClickBtn flag makes this ignore clicks while it is set.
		if (GameApp.Instance.SelfData.IsClickBtn==false)
		{
			GameApp.Instance.SelfData.IsClickBtn=true;
			Main.Instance.BtnClickCD();
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			// The title rises 80 units and the panel slides to x -1024, the reverse of the entry.
			TweenPosition.Begin(topTitle.gameObject,0.2f, new Vector3(topTitle.gameObject.transform.localPosition.x,topTitle.gameObject.transform.localPosition.y+80f,topTitle.gameObject.transform.localPosition.z));
			TweenPosition.Begin(gameObject.transform.FindChild("Languages").gameObject,0.2f, new Vector3(-1024f,-40f,-4f));
			// Passing null reaches the final else branch of OnBtnClicked, which schedules
			// LeaveComplete.
			OnBtnClicked(null);
		}
	}
	
	/// <summary>
	/// A language button takes effect on click, with no confirm step; any other source, null
	/// included, starts the leave.
	/// </summary>
	private void OnBtnClicked(GameObject src)
	{	
		
		if (src == TraditionalBtn)
		{
			changelanguage=(int)global::CommonData.Lang.TW;
			RefreshBtnState();
			Debug.Log("TraditionalBtn");
			CommonData.lang=(global::CommonData.Lang)changelanguage;
		}
		
		else if (src == SimplifiedBtn)
		{
			changelanguage=(int)global::CommonData.Lang.CN;
			RefreshBtnState();
			
			Debug.Log("SimplifiedBtn");
			CommonData.lang=(global::CommonData.Lang)changelanguage;
		}
		
		else if (src == EnglishBtn)
		{
			changelanguage=(int)global::CommonData.Lang.EN;
			RefreshBtnState();
			Debug.Log("EnglishBtn");
			CommonData.lang=(global::CommonData.Lang)changelanguage;
		}
		
		else
		{	//返回按钮
			PlayAnimation("leave", "LeaveComplete");
		}


	}
	
	private void LeaveComplete()
	{
		// Unity defers destruction to the end of the frame, so OnBack still runs here before
		// OnDestroy clears it.
		DestroyObject(gameObject);
		if (OnBack != null)
			OnBack();
	}
	
	/// <summary>
	/// A value matching none of the three languages leaves enabled states unchanged. For example,
	/// CN enables Traditional and English and disables Simplified.
	/// </summary>
	private void RefreshBtnState()
	{
		if(changelanguage==(int)global::CommonData.Lang.TW)
		{
			TraditionalBtn.GetComponent<UIImageButton>().isEnabled=false;
			SimplifiedBtn.GetComponent<UIImageButton>().isEnabled=true;
			EnglishBtn.GetComponent<UIImageButton>().isEnabled=true;
		}

		if(changelanguage==(int)global::CommonData.Lang.CN)
		{
			TraditionalBtn.GetComponent<UIImageButton>().isEnabled=true;
			SimplifiedBtn.GetComponent<UIImageButton>().isEnabled=false;
			EnglishBtn.GetComponent<UIImageButton>().isEnabled=true;
		}

		if(changelanguage==(int)global::CommonData.Lang.EN)
		{
			TraditionalBtn.GetComponent<UIImageButton>().isEnabled=true;
			SimplifiedBtn.GetComponent<UIImageButton>().isEnabled=true;
			EnglishBtn.GetComponent<UIImageButton>().isEnabled=false;
		}
		ResizeSprite(TraditionalBtn);
		ResizeSprite(SimplifiedBtn);
		ResizeSprite(EnglishBtn);
		TakeColor(TraditionalBtn);
		TakeColor(SimplifiedBtn);
		TakeColor(EnglishBtn);
	}
	
	/// <summary>
	/// Requires a direct child named Background, whose scale and position are set by the enabled
	/// state.
	/// </summary>
	private void ResizeSprite(GameObject button)
	{
		Vector3 originScale=new Vector3(1,1);
		Vector3 originPosition=new Vector3(0,0,0);
		Vector3 clipScale=new Vector3(1,1,0);
		Vector3 clipPosition=new Vector3(0,0,0);
		if(button.GetComponent<UIImageButton>().isEnabled)
		{
			button.transform.FindChild("Background").localScale=clipScale;
			button.transform.FindChild("Background").localPosition=clipPosition;
		}else
		{
			button.transform.FindChild("Background").localScale=originScale;
			button.transform.FindChild("Background").localPosition=originPosition;
		}
		
		
	}
	
	/// <summary>
	/// Writes the sampled colour to the first UILabel found in the button's children and skips
	/// buttons that have none.
	/// </summary>
	private void TakeColor(GameObject button)
	{
		Color btnLabelColor;
		btnLabelColor=this.btnLabelColor;
		
		if(button.GetComponent<UIImageButton>().isEnabled)
		{
			var label = button.GetComponentInChildren<UILabel>();
			if (label != null)
				label.color = btnLabelColor;
		}else
		{
			var label = button.GetComponentInChildren<UILabel>();
			if (label != null)
				label.color = btnLabelColor;
		}
	}
	
	private void OnDestroy()
	{
		
		TraditionalBtn = null;
		SimplifiedBtn = null;
		EnglishBtn = null;
		title=null;
		OnBack = null;
	}
	
}
