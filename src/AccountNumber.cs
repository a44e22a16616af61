/*
 * Shows an account panel with a bind button and a logout button. Show spawns it from a prefab and
 * stores the callback to run on exit. Start labels the buttons, adds a top title with a back
 * button and slides the Account child in from the right. Clicks, including back, reach
 * OnBtnClicked, which either binds at once, shows a notice for an already bound account, or opens
 * one two-button confirm box at a time. The confirm box's OK handler picks a Weibo or pelvoNo path
 * from GameSettings.WeiboLogin. Logouts clear stored login data and return to login; back slides
 * the panel out, then LeaveComplete destroys it and calls OnBack.
 */
using UnityEngine;
using System;
using Game;

public class AccountNumber : MonoBehaviour {

	public delegate void Callback();
	public AnimationClip[] contentsAni;

	public GameObject BindUserBtn;
	public GameObject pelvoNoLogoutBtn;
	public GameObject LabelBtn;

	public UILabel title;

	public GameObject uiMsgBoxPref;
	/// <summary>
	/// The message box opened by ShowHRWarningMsgBox; while it is still alive no second box opens,
	/// and OnUIMsgBoxCancel closes it through its UIMessageBox component.
	/// </summary>
	GameObject _currentUIMsgBox;
	/// <summary>
	/// Supplied by Show and run by LeaveComplete after the panel has been scheduled for
	/// destruction; OnDestroy clears it.
	/// </summary>
	Callback OnBack;

	UIGeneralTopTitle topTitle;

	public static AccountNumber Show(GameObject parent, Callback onBack)
	{
		// The prefab is loaded from Resources and attached under parent. Initialize does not run
		// here but later, when Unity calls Start, so the returned component exists before its
		// buttons and title are set up.
		GameObject accountObj = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AccountNumber") as GameObject);
		var comp = accountObj.GetComponent<AccountNumber>();
		comp.transform.localPosition = new Vector3(0, 0, -25);
		comp.OnBack = onBack;
		
		return comp;
	}

	void Start () {
		Initialize();
	}

	void Initialize()
	{
		// Both buttons route clicks to OnBtnClicked; the third argument is handed to
		// MainUIGeneral.AddCourseButton as the button's course id.
		SetupBtn(BindUserBtn, 5001503, "traditional");
		SetupBtn(pelvoNoLogoutBtn, 5001508, "english");

		SetupAniTop();

		// The Account child starts at x 1024 and tweens to x 155 in 0.2 seconds; the leave branch
		// of OnBtnClicked tweens it back to 1024.
		this.gameObject.transform.FindChild("Account").gameObject.transform.localPosition = new Vector3(1024f, 43, -4f);
		TweenPosition.Begin(this.gameObject.transform.FindChild("Account").gameObject, 0.2f, new Vector3(155f, 43f, -4f));
		title.text = CommonData.Instance.TranslatedString(5001502) ;
		PlayAnimation("enter", null);
	}

	void Accountbound(){
		UIMessageBoxInfo InfoD = new UIMessageBoxInfo();
		InfoD.title =CommonData.Instance.TranslatedString(5000031);
		InfoD.infomation = CommonData.Instance.TranslatedString(5001504);
		InfoD.okString = CommonData.Instance.TranslatedString(5000014);
		GameObject parentobj = this.gameObject;
		// Only okString is set and a single action is passed, so the box's confirm button runs
		// PlayAndLeave.
		UIMessageBox.Show(InfoD, parentobj , new System.Action[]{
			() => {
		PlayAndLeave();
			},
		});
	}

	void PlayAndLeave()
	{
		PlayAnimation("leave", null);
	}

	void ShowHRWarningMsgBox(GameObject BtnName)
	{
		// Unity's == treats a destroyed GameObject as null, so a new box can open once the
		// previous one is gone; while it lives, further clicks open nothing.
		if(_currentUIMsgBox == null)
		{
			UIMessageBoxInfo box = new UIMessageBoxInfo();
			if (BtnName == BindUserBtn) {
				box.title = CommonData.Instance.TranslatedString(5000031);
				string bindMessage =  CommonData.Instance.TranslatedString(5001505);
				box.infomation = bindMessage;
				box.chechInfo = string.Empty;
				box.warningInfo = string.Empty;
				box.okString = CommonData.Instance.TranslatedString(5001506);
				box.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
			} else if (BtnName == pelvoNoLogoutBtn && !GameSettings.WeiboLogin) {
				if (BtnName == pelvoNoLogoutBtn && pelvoNo.BindType == pelvoNo.BindState.Binded) {
					box.title = CommonData.Instance.TranslatedString(5001509);
						string bindMessage = CommonData.Instance.TranslatedString(5001510);
						box.infomation = bindMessage;
						box.chechInfo = string.Empty;
						box.warningInfo = string.Empty;
						box.okString = CommonData.Instance.TranslatedString(5001512);
						box.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
				} else if (BtnName == pelvoNoLogoutBtn && pelvoNo.BindType != pelvoNo.BindState.Binded) {
						box.title = CommonData.Instance.TranslatedString(5001509);
						string bindMessage = CommonData.Instance.TranslatedString(5001511);
						box.infomation = bindMessage;
						box.chechInfo = string.Empty;
						box.warningInfo = string.Empty;
						box.okString = CommonData.Instance.TranslatedString(5001512);
						box.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
				}
			}
			GameObject tmp =  NGUITools.AddChild(gameObject, uiMsgBoxPref);
			tmp.transform.localPosition = new Vector3(0, -22, -45);
			
			UIMessageBox independentBoxScript = tmp.GetComponent<UIMessageBox>();
			// Cancel is always OnUIMsgBoxCancel; OK goes to the bind or logout handler matching
			// the button that opened the box.
			if (BtnName == BindUserBtn)
				independentBoxScript.ShowDoubleBtnMesageBox(box, OnUIMsgBoxOKBindUser, OnUIMsgBoxCancel, null);
			else if (BtnName == pelvoNoLogoutBtn)
				independentBoxScript.ShowDoubleBtnMesageBox(box, OnUIMsgBoxOKLogout, OnUIMsgBoxCancel, null);
			_currentUIMsgBox = tmp;
		}
	}

	void OnUIMsgBoxCancel()
	{
		if(_currentUIMsgBox != null && _currentUIMsgBox.GetComponent<UIMessageBox>() != null)
		{
			_currentUIMsgBox.GetComponent<UIMessageBox>().LeaveFunction();
		}
	}

	/// <summary>
	/// Both OK handlers branch on GameSettings.WeiboLogin, so the same box leads to the Weibo or
	/// the pelvoNo path depending on how the player logged in.
	/// </summary>
	void OnUIMsgBoxOKBindUser(){
		if (GameSettings.WeiboLogin) {
			BindWeibo();
		} else {
			BindUser ();
		}
	
	}
	void OnUIMsgBoxOKLogout(){
		if (GameSettings.WeiboLogin) {
			WeiboLogout();
		} else {
			pelvoNoLogout();
		}
	}
	/// <summary>
	/// The text goes to the child named "Label". Clicks reach OnBtnClicked as a UIButtonMessage
	/// sent to this object with the button itself as argument, which is how OnBtnClicked tells the
	/// buttons apart.
	/// </summary>
	void SetupBtn(GameObject button, string text, string courseNumber)
	{
		(button.transform.FindChild("Label")).GetComponent<UILabel>().text = text;
		MainUIGeneral.AddCourseButton(button, "NotifyConfig", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	void SetupBtn(GameObject button,int textID,string courseNumber)
	{
		SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}
	void SetupAniTop()
	{
		topTitle = UIGeneralTopTitle.ShowTopTitle(gameObject, CommonData.Instance.TranslatedString(5001501), null, null, CommonData.Instance.TranslatedString(5000011), new UIGeneralTopTitle.BtnCallBack(OnBackClicked),null);
		topTitle.gameObject.name = "Ani_Top";
	}

	/// <summary>
	/// When the PelvoNoSDKLogin flag is set, binding only logs a message and returns.
	/// </summary>
	void BindUser()
	{
		if (Game.GameApp.Instance.CheckFlag("PelvoNoSDKLogin"))
		{
			Debug.Log("PelvoNoSDK should be called from iOS/Android device!");
			return;
		}
		// Server type picks the bind path: IsQualeZa uses the pelvoNo bind screen, otherwise the
		// Facebook path.
		if (Game.GameApp.Instance.IsQualeZa)
		{
			BindiSGameUser();
		}
		else
		{
			BindFbUser();
		}
	}
	
	void BindWeibo(){

	}
	void BindiSGameUser()
	{
		// The screen is a component added to this object and destroyed in its completion callback,
		// so it lives for one bind attempt and a later attempt adds a fresh one.
		BindPelvoNoScreen screen = this.gameObject.AddComponent<BindPelvoNoScreen>();
		screen.Bind(
			()=>{
				GameObject.Destroy(screen);
			}
		);
	}
	
	void BindFbUser()
	{
	}
	void _BindFbUser(string userId, string access_token)
	{
	}
	void pelvoNoLogout()
	{
		// Saved pelvoNo data is deleted before returning to login, so the next start cannot reuse
		// the old login.
		pelvoNo.DeleteAll();
		Game.GameApp.Instance.BackToLogin();
	}

	void WeiboLogout()
	{

		// The guest credentials, the Weibo id and token and the login kind are removed, and
		// PlayerPrefs.Save writes the deletions to disk before BackToLogin leaves this screen.
		if (PlayerPrefs.HasKey("Username_Guest") == true)
		{
			PlayerPrefs.DeleteKey("Username_Guest");
		}

		if (PlayerPrefs.HasKey("Password_Guest") == true)
		{
			PlayerPrefs.DeleteKey("Password_Guest");
		}
		if (PlayerPrefs.HasKey("Weibo_UID") == true)
		{
			PlayerPrefs.DeleteKey("Weibo_UID");
		}
		if (PlayerPrefs.HasKey("Weibo_Token") == true)
		{
			PlayerPrefs.DeleteKey("Weibo_Token");
		}

		if (PlayerPrefs.HasKey("OnNetLoginKind") == true)
		{
			PlayerPrefs.DeleteKey("OnNetLoginKind");
		}
		PlayerPrefs.Save();
		Game.GameApp.Instance.BackToLogin();
	}
	/// <summary>
	/// When callback names a method of this component, Invoke runs it 0.25 seconds later; a null
	/// callback schedules nothing.
	/// </summary>
	void PlayAnimation(string clipName,string callback)
	{
		if (callback != null)
			Invoke(callback, .25f);
	}
	void OnBackClicked(bool left)
	{
		// Passing null makes OnBtnClicked take its final branch, since null matches neither button
		// field while both are assigned.
		OnBtnClicked(null);
	}
	void OnBtnClicked(GameObject src)
	{
		// For the bind button under PelvoNoSDKLogin, BindUser runs at once without a prompt. An
		// already bound account only gets a notice, and otherwise a confirm box is shown.
		if (src == BindUserBtn) {
			if (GameSettings.WeiboLogin) {
			} else if (Game.GameApp.Instance.CheckFlag("PelvoNoSDKLogin")) {
					BindUser ();
			} else if(pelvoNo.BindType ==  pelvoNo.BindState.Binded ){
					Debug.Log("Yes");
					Accountbound ();
			} else {
				ShowHRWarningMsgBox(BindUserBtn);
				Debug.Log("BindUserBtn");
			}
		} else if (src == pelvoNoLogoutBtn) {
			// Both bind states open the same logout box; ShowHRWarningMsgBox itself picks the text
			// by bind state.
			if(pelvoNo.BindType ==  pelvoNo.BindState.Binded ){
				ShowHRWarningMsgBox(pelvoNoLogoutBtn);
				Debug.Log("GG");
			}else {
				ShowHRWarningMsgBox(pelvoNoLogoutBtn);
				Debug.Log("pelvoNoLogoutBtn");
				}
		} else {
			GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
			// The title moves up 80 units and the Account child back to x 1024, both in 0.2
			// seconds, so they finish before LeaveComplete runs 0.25 seconds later.
			TweenPosition.Begin(topTitle.gameObject, 0.2f,new Vector3(topTitle.gameObject.transform.localPosition.x, topTitle.gameObject.transform.localPosition.y + 80, topTitle.gameObject.transform.localPosition.z));
			TweenPosition.Begin(this.gameObject.transform.FindChild("Account").gameObject, 0.2f, new Vector3(1024f, 43f, -4f));
			PlayAnimation("leave", "LeaveComplete");
		}
	}
	void LeaveComplete()
	{
		// Destroy is deferred to the end of the frame, so OnBack is still read and called here
		// before OnDestroy clears it.
		Destroy(gameObject);
		if(OnBack!= null)
			OnBack();
	}
	void OnDestroy()
	{
		BindUserBtn = null;
		pelvoNoLogoutBtn = null;
		title = null;
		OnBack = null;
	}
}
