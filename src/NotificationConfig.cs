/*
 * A settings panel that lets the player switch push notifications, and a separate night-time
 * notification option, on and off. Show adds the prefab under a parent and stores the back
 * callback; Start then calls Initialize, which labels and wires the buttons, builds the top title
 * and sets the button states. Every button click arrives at OnBtnClicked, which writes a flag on
 * LocalNotificationManager and calls RefreshBtnState. Any other click source, including the null
 * passed by the back button, slides the panel out and schedules LeaveComplete, which destroys the
 * panel and calls the back callback.
 */
using UnityEngine;
using System.Collections;
using Game;

public class NotificationConfig : MonoBehaviour
{
	/////////////////////////////////////////////////////////////////////////
	// 以下部分由类自己维护
	public delegate void Callback();

	/// <summary>
	/// Read only by SetupAnimations, which needs at least two clips: index 0 becomes "enter" and
	/// index 1 becomes "leave".
	/// </summary>
	public AnimationClip[] contentsAni;
	
	/////////////////////////////////////////////////////////////////////////
	// 以下部分需要初始化
	// From MainUI
	public GameObject OkBtn;
	public GameObject NotifyOnBtn;
	public GameObject NotifyOffBtn;
	public GameObject LabelBtnUp;
	public GameObject LabelBtnDown;
	
	// Text
	public UILabel NotifyLabel;

//  新加的晚间推送提示开关
	public GameObject spcTimeNotifyOnBtn;
	public GameObject spcTimeNotifyOffBtn;
	public UILabel spcTimeNotifyLabel;
	public UILabel spcTimeNotifyInfo;
	/// <summary>
	/// Set to false when either night-time bound is negative. RefreshBtnState then leaves both
	/// night-time buttons enabled, whatever the stored flag is.
	/// </summary>
	bool spcTimeNotify = true;
	
	// Callback that will notice the listener to refresh the UI
	private Callback OnBack;
	private UIGeneralTopTitle topTitle;
	
	/// <summary>
	/// Captured from NotifyOnBtn's label during Initialize, and applied by TakeColor to every
	/// toggle button.
	/// </summary>
	private Color btnLabelColor;
	
	// Use this for initialization
	void Start () {
		Initialize();
	}
	
	// Generate the UI
	public static NotificationConfig Show(GameObject parent,Callback onBack)
	{
		GameObject obj = NGUITools.AddChild(parent,Resources.Load("UILocal/Prefabs/NotificationConfig") as GameObject);
		NotificationConfig comp = obj.GetComponent<NotificationConfig>();
		comp.transform.localPosition = new Vector3(0,0,-25);
		// Show sets the callback right after the panel is created; Start and Initialize run
		// afterwards.
		comp.OnBack = onBack;
		return comp;
	}
	
	// NGUI form initialization
	void Initialize()
	{
		SetupBtn(OkBtn,5000014,"ok");
		SetupBtn(NotifyOnBtn,5001213,"notifyOn");
		SetupBtn(NotifyOffBtn, 5001214,"notifyOff");	
		SetupBtn(spcTimeNotifyOnBtn,5001213,"spcTimeNotifyOnBtn");
		SetupBtn(spcTimeNotifyOffBtn,5001214,"spcTimeNotifyOffBtn");	
		NotifyLabel.text =CommonData.Instance.TranslatedString(5001243);

		spcTimeNotifyLabel.text = CommonData.Instance.TranslatedString(5001264);
		// Each bound gets ":00" appended, so a start of 22 and an end of 7 give "22:00" and "7:00"
		// in the formatted text.
		spcTimeNotifyInfo.text = string.Format(MainUIGeneral.FormatString(5001265),Game.GameApp.Instance.SelfData.NightNotificationStartTime+":00" , Game.GameApp.Instance.SelfData.NightNotificationEndTime+":00");

		if(Game.GameApp.Instance.SelfData.NightNotificationStartTime < 0 ||
		   Game.GameApp.Instance.SelfData.NightNotificationEndTime < 0) {
			spcTimeNotifyInfo.enabled = false;
			spcTimeNotify = false;
		}

		MainUIGeneral.AddDoubleClickPreventer(OkBtn);
		// Must run before RefreshBtnState, because TakeColor copies btnLabelColor. Without it, the
		// labels would get the default all-zero colour.
		SetupBtnLabelColor (NotifyOnBtn);
		SetupAniTop();
		StartCoroutine(DelayTweenPos());

		
		RefreshBtnState();
		PlayAnimation("enter",null);
	}
	
	IEnumerator DelayTweenPos(){
		yield return new WaitForSeconds(0.06f);
	}
	
	// Setup button
	void SetupBtn(GameObject button,string text,string courseNumber)
	{
		// The button needs a child named "Label", or this line throws.
		button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
		MainUIGeneral.AddCourseButton(button,"NotifyConfig",courseNumber);
		// Clicks reach OnBtnClicked on this object, with the clicked button as the source.
		MainUIGeneral.AddUIButtonMessage(button,gameObject,"OnBtnClicked",UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button,MainUIGeneral.SoundAgree);
	}
	
	// Setup button
	void SetupBtn(GameObject button,int textID,string courseNumber)
	{
		SetupBtn(button,CommonData.Instance.TranslatedString(textID),courseNumber);
	}
	
	void SetupBtnLabelColor(GameObject button)
	{
		if(button.GetComponentInChildren<UILabel>() != null)
		{
			// If the button has no label, btnLabelColor keeps its previous value.
			btnLabelColor = button.GetComponentInChildren<UILabel>().color;
		}	
	}
	
	// Setup all the animations
	void SetupAnimations()
	{
		if(gameObject.animation == null)
		{
			gameObject.AddComponent<Animation>();
			gameObject.animation.AddClip(contentsAni[0],"enter");
			gameObject.animation.AddClip(contentsAni[1],"leave");
		}
	}
	
	// Setup animation title
	void SetupAniTop()
	{
		topTitle = UIGeneralTopTitle.ShowTopTitle(gameObject
			,CommonData.Instance.TranslatedString(5001242),null,null
			,CommonData.Instance.TranslatedString(5000011)
			,new UIGeneralTopTitle.BtnCallBack(OnBackClicked),"kf_title_p50",true);
		topTitle.gameObject.name = "Ani_Top";
	}
	
	// All the animation callbacks
	/////////////////////////////////////////////////////
	void PlayAnimation(string clipName,string callback)
	{
		// clipName is not used here. The method only calls the named method on this object after
		// 0.25 seconds.
		if(callback != null)
		{
			Invoke(callback,0.25f);
		}
	}
	
	/// <summary>
	/// The title and content tweens are started here and again in the else branch of OnBtnClicked,
	/// because passing null sends control into that branch.
	/// </summary>
	void OnBackClicked(bool left)
	{
		GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
		TweenPosition.Begin(topTitle.gameObject,0.2f,new Vector3(topTitle.gameObject.transform.localPosition.x
				,topTitle.gameObject.transform.localPosition.y+80
				,topTitle.gameObject.transform.localPosition.z));
		TweenPosition.Begin(gameObject.transform.FindChild("Notification").gameObject,0.2f,new Vector3(1024,-25,0));
		OnBtnClicked(null);
	}
	
	// Button callback
	void OnBtnClicked(GameObject src)
	{
		if(src == NotifyOnBtn)
		{
			LocalNotificationManager.IsPushNotifyEnable = true;
			// 切换消息推送
			CDaemon<RemoteNotification>.Instance.Register();
			RefreshBtnState();
		}
		else if(src == NotifyOffBtn)
		{
			LocalNotificationManager.IsPushNotifyEnable = false;
			// 切换消息推送
			CDaemon<RemoteNotification>.Instance.Register();
			RefreshBtnState();
		}
		else if(src == spcTimeNotifyOnBtn)
		{
			LocalNotificationManager.isSpcTimeNotifyEnable = true;
			RefreshBtnState();
		}
		else if(src == spcTimeNotifyOffBtn)
		{
			LocalNotificationManager.isSpcTimeNotifyEnable = false;
			RefreshBtnState();
		}
		else
		{
			// Reached for OkBtn, for null from OnBackClicked, and for any other source. The title
			// moves up 80 units and the "Notification" child slides to x 1024 before LeaveComplete
			// runs.
			TweenPosition.Begin(topTitle.gameObject,0.2f,new Vector3(topTitle.gameObject.transform.localPosition.x
				,topTitle.gameObject.transform.localPosition.y+80
				,topTitle.gameObject.transform.localPosition.z));
			TweenPosition.Begin(gameObject.transform.FindChild("Notification").gameObject,0.2f,new Vector3(1024,-25,0));
			PlayAnimation("leave","LeaveComplete");
		}
	}
	
	// When leave animation play completed
	void LeaveComplete()
	{
		// Destroy takes effect at the end of the frame, so OnBack still runs after it.
		Destroy (this.gameObject);		
		if(OnBack != null){
			OnBack();
		}
	}
	
	void RefreshBtnState(){
		bool isNotifyOn = LocalNotificationManager.IsPushNotifyEnable;
		// Only the button that would change the current setting is clickable. When push is on,
		// only Off is enabled; when push is off, only On is enabled.
		NotifyOnBtn.GetComponent<UIImageButton>().isEnabled = !isNotifyOn;
		NotifyOffBtn.GetComponent<UIImageButton>().isEnabled = isNotifyOn;
		ResizeSprite(NotifyOnBtn);
		ResizeSprite(NotifyOffBtn);
		TakeColor(NotifyOnBtn);
		TakeColor(NotifyOffBtn);

		// The night-time buttons follow their flag only when push is on and the night window is
		// valid.
		if(isNotifyOn && spcTimeNotify){
			bool spcTimeNotifyOn = LocalNotificationManager.isSpcTimeNotifyEnable;
			spcTimeNotifyOnBtn.GetComponent<UIImageButton>().isEnabled = !spcTimeNotifyOn;
			spcTimeNotifyOffBtn.GetComponent<UIImageButton>().isEnabled = spcTimeNotifyOn;		
		}else{
			spcTimeNotifyOnBtn.GetComponent<UIImageButton>().isEnabled = true;
			spcTimeNotifyOffBtn.GetComponent<UIImageButton>().isEnabled = true;		
		}
		ResizeSprite(spcTimeNotifyOnBtn);
		ResizeSprite(spcTimeNotifyOffBtn);
		TakeColor(spcTimeNotifyOnBtn);
		TakeColor(spcTimeNotifyOffBtn);
	}
	
	void ResizeSprite(GameObject button){
		Vector3 cloudButtonNormalScale = new Vector3(1f, 1f);
		Vector3 cloudButtonNormalPos = new Vector3(0f, 0f, 0f);
		
		Vector3 cloudSelectedButtonNormalScale = new Vector3(1f, 1f, 0f);
		Vector3 cloudSelectedButtonScalePos = new Vector3(0f, 0f, 0f);
		
		// Both branches give Background a scale of (1,1,0) and a zero position, so the result is
		// the same whether or not the button is enabled.
		if(button.GetComponent<UIImageButton>().isEnabled == true)
		{
			button.transform.FindChild("Background").localScale = cloudSelectedButtonNormalScale;
			button.transform.FindChild("Background").localPosition = cloudSelectedButtonScalePos;
		}
		else
		{
			button.transform.FindChild("Background").localScale = cloudButtonNormalScale;
			button.transform.FindChild("Background").localPosition = cloudButtonNormalPos;
		}
	}
	
	// 选中的背景的字体是没变色的
	void TakeColor(GameObject button){

		Color buttonColor = btnLabelColor;

		// Both branches apply btnLabelColor, so enabled and disabled labels get the same colour.
		if(button.GetComponent<UIImageButton>().isEnabled == true)
		{
			UILabel label = button.GetComponentInChildren<UILabel>();
			if(label != null){
				label.color = buttonColor;
			}
		}
		else
		{
			UILabel label = button.GetComponentInChildren<UILabel>();
			if(label != null){
				label.color = buttonColor;
			}
		}
	}
}
