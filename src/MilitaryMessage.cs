/*
 * Confirmation popup for a saint level-up that shows the current level beside a target level and
 * reports the player's choice through two callbacks. Show fills the labels and rewires the three
 * buttons. The one and max buttons call OneMessage with false or MaxMessage with true and then
 * destroy the popup, while back shrinks it and destroys it when the tween ends.
 */
using UnityEngine;

public class MilitaryMessage : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel infoLabel_1;
	public UILabel infoLabel_2;
	public UILabel afLevel;
	public UILabel beLevel;
	public GameObject backBtn;
	public GameObject oneBtn;
	public GameObject maxBtn;

	public delegate void MsgCallBack(bool ismax);

	
	public MsgCallBack OneMessage;
	public MsgCallBack MaxMessage;
	
	/// <summary>
	/// The level argument goes to beLevel, while afLevel shows the player's current
	/// MilitarySaintLevel. Each onClick list is cleared before its handler is added, so calling
	/// Show again does not attach a second handler.
	/// </summary>
	public void Show(int level)
	{
		afLevel.text = CommonData.Instance.TranslatedString(5000214)+Game.GameApp.Instance.SelfData.MilitarySaintLevel.ToString();
		beLevel.text =  CommonData.Instance.TranslatedString(5000214)+level.ToString();
		titleLabel.text = CommonData.Instance.TranslatedString(5011996);
		infoLabel_1.text =CommonData.Instance.TranslatedString(5011997);
		infoLabel_2.text =  CommonData.Instance.TranslatedString(5011998) ;
		
		UIButton onebtn = oneBtn.GetComponent<UIButton>();
		onebtn.onClick.Clear();
		EventDelegate.Add(onebtn.onClick,OnOne);
		
		MainUIGeneral.AddUIButtonSoundPlayer(oneBtn,MainUIGeneral.SoundAgree);
		
		oneBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5011999);
		
		UIButton maxbtn = maxBtn.GetComponent<UIButton>();
		maxbtn.onClick.Clear();
		EventDelegate.Add(maxbtn.onClick,OnMax);
		
		MainUIGeneral.AddUIButtonSoundPlayer(maxBtn,MainUIGeneral.SoundAgree);
		
		maxBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5012000);
		
		UIButton backbtn = backBtn.GetComponent<UIButton>();
		backbtn.onClick.Clear();
		EventDelegate.Add(backbtn.onClick,OnBack);
		
		MainUIGeneral.AddUIButtonSoundPlayer(backBtn,MainUIGeneral.SoundCancel);

	}
	
	void Start ()
	{
		
	}
	
	void OnOne()
	{
		// With no callback set the click does nothing and the popup stays open.
		if(OneMessage != null)
		{
			OneMessage(false);
			Destroy(gameObject);
		}
	}
	
	void OnMax()
	{
		if(MaxMessage != null)
		{
			MaxMessage(true);
			Destroy(gameObject);
		}
	}
	
	void OnBack()
	{
		// Scales to zero over 0.2 seconds; the finish list is cleared so only OnFinish runs when
		// the tween ends.
		TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
		TweenScale ts =   GetComponent<TweenScale>();
		ts.onFinished.Clear();
		EventDelegate.Add(ts.onFinished,OnFinish);
	}
	
	void OnFinish()
	{
		Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
