/*
 * A settings dialog with music and sound on/off buttons, plus OK and back. Show and ShowV2 load
 * one of two prefabs under the parent, place it at z -25 and store the callback for closing. Start
 * moves the parent off-screen to x 1024, then Initialize slides it back to the origin in 0.2 s.
 * Initialize also labels and wires the buttons, and adds a title bar when the prefab has no Title
 * label. Each toggle writes GameAudioManager state, copies it into GameSoundManager and refreshes
 * the buttons. Any other click slides the dialog out, then after 0.25 s destroys it and calls
 * OnBack.
 */
using UnityEngine;
using System.Collections;

public class ConfigurationDialog : MonoBehaviour {
	public AnimationClip[] contentsAni;
	
	private Color btnLabelColor;
	public GameObject OkBtn, BackBtn, MusicOnBtn, MusicOffBtn, SoundOnBtn, SoundOffBtn;
	public GameObject LabelBtnUp,LabelBtnDown;
	public UILabel Title;
	public UILabel Music;
	public UILabel Sound;

	private Callback OnBack;

	private UIGeneralTopTitle topTitle;
	
	public delegate void Callback();
	
	public static ConfigurationDialog Show(GameObject parent, Callback onBack) {
		ConfigurationDialog settingsDialog = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/ConfigurationDialog") as GameObject).GetComponent<ConfigurationDialog>();
		settingsDialog.transform.localPosition = new Vector3(0, 0, -25);
		settingsDialog.OnBack = onBack;
		return settingsDialog;
	}
	
	public static ConfigurationDialog ShowV2(GameObject parent, Callback onBack) {
		ConfigurationDialog settingsDialog = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/ConfigurationDialogV2") as GameObject).GetComponent<ConfigurationDialog>();
		settingsDialog.transform.localPosition = new Vector3(0, 0, -25);
		settingsDialog.OnBack = onBack;
		return settingsDialog;
	}
	
	private void Start() {
		// The dialog assumes it has a parent; the parent, not the dialog itself, is what slides in
		// and out.
		this.transform.parent.gameObject.transform.localPosition = new Vector3(1024,0,0);
		Initialize();
	}
	
	private void Initialize() {
		SetupBtn(OkBtn, CommonData.Instance.TranslatedString(5000014), "ok");
		SetupBtn(MusicOnBtn, CommonData.Instance.TranslatedString(5001213), "musicon");
		SetupBtn(MusicOffBtn, CommonData.Instance.TranslatedString(5001214), "musicoff");
		SetupBtn(SoundOnBtn, CommonData.Instance.TranslatedString(5001213), "soundon");
		SetupBtn(SoundOffBtn, CommonData.Instance.TranslatedString(5001214), "soundoff");
		TweenPosition.Begin(this.transform.parent.gameObject, 0.2f, new Vector3(0,0,0));
		MainUIGeneral.AddDoubleClickPreventer(OkBtn);
		SetupBtnLabelColor(MusicOnBtn);
		
		// Prefabs that have a Title label get an in-dialog back button. Prefabs without one get a
		// top title bar placed on the grandparent, whose back button reaches OnBackClicked.
		if(Title!=null){
			Title.text = CommonData.Instance.TranslatedString(5001205);
			SetupBtn(BackBtn, CommonData.Instance.TranslatedString(5000011), "back");
		}else{
			SetupAniTop();
		}
		Music.text = CommonData.Instance.TranslatedString(5001211);	//Check "Music" string
		Sound.text = CommonData.Instance.TranslatedString(5001212);	//Check "Sound" string
		RefreshBtnState();

		StartCoroutine( DelayTweenPos() );

		PlayAnimation("enter", null);
	}

	IEnumerator DelayTweenPos(){
		yield return new WaitForSeconds(0.06f);
	}
	
	/// <summary>
	/// The child named "Label" gets the text, the button is tagged with "systempage" and the course
	/// number, and clicks are sent to OnBtnClicked.
	/// </summary>
	private void SetupBtn(GameObject button, string text, string courseNumber) {
		button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
		MainUIGeneral.AddCourseButton(button, "systempage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	
	private void SetupBtn(GameObject button, int textID, string courseNumber) {
		SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}
	
	/// <summary>
	/// Records MusicOnBtn's label color. TakeColor later applies this one color to all four toggle
	/// labels.
	/// </summary>
	private void SetupBtnLabelColor(GameObject button) {
		if( button.GetComponentInChildren<UILabel>() != null )
		{
			btnLabelColor = button.GetComponentInChildren<UILabel>().color;
		}
	}

	private void SetupAniTop() {
		topTitle = UIGeneralTopTitle.ShowTopTitle( this.transform.parent.transform.parent.gameObject, CommonData.Instance.TranslatedString(5001201),null,null,CommonData.Instance.TranslatedString(5000011), OnBackClicked,"kf_title_p49",true);
		topTitle.name = "Ani_Top";
	}
	
	private void SetupAnimations() {
		// Adds the "enter" and "leave" clips from contentsAni, which therefore must hold at least
		// two clips.
		if(gameObject.animation == null) {
			gameObject.AddComponent<Animation>();
			gameObject.animation.AddClip(contentsAni[0], "enter"); 
			gameObject.animation.AddClip(contentsAni[1], "leave"); 
		}
	}
	
	/// <summary>
	/// Schedules the method named by callback 0.25 s later; a null callback schedules nothing.
	/// </summary>
	private void PlayAnimation(string clipName, string callback) {
		if(callback != null) {
			Invoke(callback, 0.25f);
		}
	}
	
	/// <summary>
	/// Passing null skips all four toggle branches, so the title bar's back button closes the
	/// dialog the same way OK does.
	/// </summary>
	private void OnBackClicked(bool left) {
		GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
		OnBtnClicked(null);
	}
	
	private void OnBtnClicked(GameObject src) {
		if(src == MusicOnBtn)
		{
			GameAudioManager.MusicMuted = false;
            GameSoundManager.Instance._bMusicMuted = GameAudioManager.MusicMuted;
			RefreshBtnState();
		}
		else if(src == MusicOffBtn)
		{
			GameAudioManager.MusicMuted = true;
            GameSoundManager.Instance._bMusicMuted = GameAudioManager.MusicMuted;
            RefreshBtnState();
		}
		else if(src == SoundOnBtn)
		{
			GameAudioManager.UnMuteSound();
            GameSoundManager.Instance._bSoundMuted = GameAudioManager.SoundMuted;
            RefreshBtnState();
		}
		else if(src == SoundOffBtn)
		{
			GameAudioManager.MuteSound();
            GameSoundManager.Instance._bSoundMuted = GameAudioManager.SoundMuted;
			RefreshBtnState();
		}
		else
		{
			if(topTitle != null)
				TweenPosition.Begin(topTitle.gameObject, 0.2f, new Vector3(topTitle.gameObject.transform.localPosition.x,topTitle.gameObject.transform.localPosition.y+80,topTitle.gameObject.transform.localPosition.z));
			TweenPosition.Begin(this.transform.parent.gameObject, 0.2f,new Vector3(1024,0,0));
			PlayAnimation("leave", "LeaveComplete");
		}
	}
	
	private void LeaveComplete(){
		// Destroying the parent also removes this dialog. Unity defers the destruction to the end
		// of the frame, so OnBack still runs afterward.
		Destroy(this.transform.parent.gameObject);
		if(topTitle != null)
			Destroy(topTitle.gameObject);
		if(OnBack != null){
			OnBack();
		}
	}
	
	/// <summary>
	/// Only the button that would change the current state is enabled. For example, with music
	/// unmuted MusicOnBtn is disabled and MusicOffBtn is enabled.
	/// </summary>
	private void RefreshBtnState() 
	{
		MusicOnBtn.GetComponent<UIImageButton>().isEnabled = GameAudioManager.MusicMuted;
		MusicOffBtn.GetComponent<UIImageButton>().isEnabled = !GameAudioManager.MusicMuted;
		
		// Sound counts as muted when its volume is zero or below; the SoundMuted flag is not
		// consulted here.
		bool isSoundMuted = GameAudioManager.SoundVolume <= 0;
		
		SoundOnBtn.GetComponent<UIImageButton>().isEnabled = isSoundMuted;
		SoundOffBtn.GetComponent<UIImageButton>().isEnabled = !isSoundMuted;

		ResizeSprite(MusicOnBtn);
		ResizeSprite(MusicOffBtn);
		ResizeSprite(SoundOnBtn);
		ResizeSprite(SoundOffBtn);

		TakeColor(MusicOnBtn);
		TakeColor(MusicOffBtn);
		TakeColor(SoundOnBtn);
		TakeColor(SoundOffBtn);
	}
	
	/// <summary>
	/// In either branch the "Background" child ends at scale (1,1,0) and the local origin.
	/// </summary>
	private void ResizeSprite(GameObject button){
		Vector3 vector3OnScale = new Vector3(1,1);
		Vector3 vector3OnPos = new Vector3(0,0,0);
		
		Vector3 vector3OffScale = new Vector3(1,1,0);
		Vector3 vector3OffPos = new Vector3(0,0,0);
		
		if(button.GetComponent<UIImageButton>().isEnabled){
			button.transform.FindChild("Background").localScale = vector3OffScale;
			button.transform.FindChild("Background").localPosition = vector3OffPos;
		}else{
			button.transform.FindChild("Background").localScale = vector3OnScale;
			button.transform.FindChild("Background").localPosition = vector3OnPos;
		}
	}

	private void TakeColor(GameObject button){
		Color color=btnLabelColor;
		if(button.GetComponent<UIImageButton>().isEnabled){
			UILabel LabelDown = button.GetComponentInChildren<UILabel>();
			if(LabelDown!=null){
				LabelDown.color = color;
			}
		}else{
			UILabel LabelUp = button.GetComponentInChildren<UILabel>();
			if(LabelUp!=null){
				LabelUp.color = color;
			}
		}
	}
	
	/// <summary>
	/// Clears the inspector and callback references so that nothing is held after the dialog is
	/// destroyed.
	/// </summary>
	private void OnDestroy() {
		OkBtn = null;
		BackBtn = null;
		MusicOnBtn = null;
		MusicOffBtn = null;
		SoundOnBtn = null;
		SoundOffBtn = null;
		Title = null;
		Music = null;
		Sound = null;
		OnBack = null;
	}
}
