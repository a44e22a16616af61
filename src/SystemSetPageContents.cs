/*
 * Drives the settings tab: music and sound volume and mute, push and night-time notification
 * switches, a skip-AVG toggle and three graphics quality choices. Start fills labels with
 * translated text, wires each control to a handler and loads the current values. Each handler
 * writes its change to a shared store (GameAudioManager, LocalNotificationManager, CommonData or
 * Game.GameApp), and most then call RefreshBtnState, which reads those stores back into every
 * control. The stores, not the widgets, decide what is shown, so a widget change a handler does
 * not persist is overwritten on the next refresh.
 */
using UnityEngine;

public class SystemSetPageContents : MonoBehaviour {

	// music
	public GameObject musicLouderBtn;
	public GameObject musicLowerBtn;
	public GameObject music;
	public UIToggle musicOnOff;
	public UISlider musicValue;
	public UILabel musicLabel;
	public UILabel musicMuted;
	
	private float music_TempValue = 0;
	
	
	// sound
	public GameObject soundLouderBtn;
	public GameObject soundLowerBtn;
	public GameObject sound;
	public UIToggle soundOnOff;
	public UISlider soundValue;
	public UILabel soundLabel;
	public UILabel soundMuted;
	
	private float sound_TempValue = 0;


	public GameObject notify;
	public GameObject notifyAtNight;
	/// <summary>
	/// A slider used as an on/off switch; the handlers set it only to 0 or 1.
	/// </summary>
	public UISlider notifyOnOff;
	public UIToggle notifyAtNightOnOff;
	public UILabel notifyLabel;
	public UILabel notifyOnLabel;
	public UILabel notifyOffLabel;
	public UILabel notifyAtNightLabel;

	public GameObject SkipAVG_Btn;
	public UIToggle SkipAVG_OnOff;
	public UILabel SkipAVG_titleLabel;
	public UILabel SkipAVG_Label;
	//画質
	public UILabel Quality_titleLabel;
	public GameObject Low_Btn;
	public UIToggle Low_OnOff;
	public UILabel Low_Label;
	public GameObject Medium_Btn;
	public UIToggle Medium_OnOff;
	public UILabel Medium_Label;
	public GameObject High_Btn;
	public UIToggle High_OnOff;
	public UILabel High_Label;
	
	
	void Start () {
		musicLabel.text = CommonData.Instance.TranslatedString (5001211);
		musicMuted.text = CommonData.Instance.TranslatedString (5001217);
		soundLabel.text = CommonData.Instance.TranslatedString (5001212);
		soundMuted.text = CommonData.Instance.TranslatedString (5001217);
		notifyLabel.text = CommonData.Instance.TranslatedString (5001243);
		notifyOnLabel.text = CommonData.Instance.TranslatedString (5001213);
		notifyOffLabel.text = CommonData.Instance.TranslatedString (5001214);
		// The night hours get :00 appended, so a start of 22 and an end of 7 fill the translated
		// template with 22:00 and 7:00.
		notifyAtNightLabel.text = string.Format(MainUIGeneral.FormatString (5001265), Game.GameApp.Instance.SelfData.NightNotificationStartTime + ":00", Game.GameApp.Instance.SelfData.NightNotificationEndTime + ":00");
		SkipAVG_titleLabel.text = CommonData.Instance.TranslatedString (5001219);
		SkipAVG_Label.text = CommonData.Instance.TranslatedString (5001220);
		//画質
		Quality_titleLabel.text = CommonData.Instance.TranslatedString (5001513);
		Low_Label.text = CommonData.Instance.TranslatedString (5001514);
		Medium_Label.text = CommonData.Instance.TranslatedString (5001515);
		High_Label.text = CommonData.Instance.TranslatedString (5001516);

		musicValue.onDragFinished += onDragFinishmusic;
		soundValue.onDragFinished += onDragFinishsound;
		// One delegate serves all four volume buttons; OnBtnClicked tells them apart through
		// UIButton.current.
		EventDelegate nMusicPlus = new EventDelegate (this, "OnBtnClicked");
		musicLouderBtn.GetComponent<UIButton>().onClick.Add (nMusicPlus);
		musicLowerBtn.GetComponent<UIButton>().onClick.Add (nMusicPlus);
		soundLouderBtn.GetComponent<UIButton>().onClick.Add (nMusicPlus);
		soundLowerBtn.GetComponent<UIButton>().onClick.Add (nMusicPlus);
		UIButton mute_music = musicOnOff.GetComponent<UIButton>();
		// Clearing each onClick list first drops any handler set in the prefab, so only the
		// handler added here runs.
		mute_music.onClick.Clear();
		EventDelegate.Add(mute_music.onClick, musicValueChange);
		UIButton mute_sound = soundOnOff.GetComponent<UIButton>();
		mute_sound.onClick.Clear();
		EventDelegate.Add(mute_sound.onClick, soundValueChange);
		UIButton mute_notify = notifyOnOff.GetComponent<UIButton>();
		mute_notify.onClick.Clear();
		EventDelegate.Add(mute_notify.onClick, onBtnClickedNotify);
		UIButton mute_atnight = notifyAtNightOnOff.GetComponent<UIButton>();
		mute_atnight.onClick.Clear();
		EventDelegate.Add(mute_atnight.onClick, notiAtNightValueChange);
		UIButton skipAVG = SkipAVG_Btn.GetComponent<UIButton>();
		skipAVG.onClick.Clear();
		EventDelegate.Add(skipAVG.onClick, skipAVGonBtnClicked);
		//画質
		UIButton qlow = Low_Btn.GetComponent<UIButton>();
		qlow.onClick.Clear();
		EventDelegate.Add(qlow.onClick, Quality_Low);
		UIButton qmedium = Medium_Btn.GetComponent<UIButton>();
		qmedium.onClick.Clear();
		EventDelegate.Add(qmedium.onClick, Quality_Medium);
		UIButton qhigh = High_Btn.GetComponent<UIButton>();
		qhigh.onClick.Clear();
		EventDelegate.Add(qhigh.onClick, Quality_High);

		musicValue.value = GameAudioManager.MusicVolume;
		soundValue.value = GameAudioManager.SoundVolume;
		SkipAVG_OnOff.value = CommonData.RepeatAVG;
		//画質
		switch (Game.GameApp.lowEndMode){
		case 1:
		{
			Low_OnOff.value = false;
			Medium_OnOff.value = false;
			High_OnOff.value = true;
			break;
		}
		case 2:
		{
			Low_OnOff.value = false;
			Medium_OnOff.value = true;
			High_OnOff.value = false;
			break;
		}
		case 3:
		{
			Low_OnOff.value = true;
			Medium_OnOff.value = false;
			High_OnOff.value = false;
			break;
		}
		}

		RefreshBtnState ();

	}
	
	void onDragFinishmusic () {
		// The volume is stored only when a drag ends, not while the slider moves.
		GameAudioManager.MusicVolume = musicValue.value;
		RefreshBtnState ();
	}
	
	void onDragFinishsound () {
		GameAudioManager.SoundVolume = soundValue.value;
		RefreshBtnState ();
	}
	
	void Update () {
		
	}

	public void OnBtnClicked () {
		GameAudioManager.PlaySound (MainUIGeneral.SoundGear);
		// Captured now because UIButton.current names the clicked button only during the click
		// event, not five frames later when the callback runs.
		var src = UIButton.current.gameObject;

		CDaemon.CallAfterFrames (5, () => {
			if (src == musicLouderBtn) {
				// Each press steps the volume by 0.1, so 0.5 becomes 0.6, and the slider is then
				// set from the stored value.
				GameAudioManager.MusicVolume += 0.1f;
				musicValue.value = GameAudioManager.MusicVolume;			
			} else if (src == musicLowerBtn) {
				GameAudioManager.MusicVolume -= 0.1f;
				musicValue.value = GameAudioManager.MusicVolume;
			} else if (src == soundLouderBtn) {
				GameAudioManager.SoundVolume += 0.1f;
				soundValue.value = GameAudioManager.SoundVolume;
			} else if (src == soundLowerBtn) {
				GameAudioManager.SoundVolume -= 0.1f;
				soundValue.value = GameAudioManager.SoundVolume;
			}
			RefreshBtnState ();
		});
	}
	
	public void musicValueChange () {
		// A checked toggle means muted; the flag is copied into GameSoundManager so both managers
		// agree.
		if ( musicOnOff.value == true ) {
			GameAudioManager.MusicMuted = true;
			GameSoundManager.Instance._bMusicMuted =  GameAudioManager.MusicMuted;
		}
		else if ( musicOnOff.value == false ) {
			GameAudioManager.MusicMuted = false;
			GameSoundManager.Instance._bMusicMuted =  GameAudioManager.MusicMuted;
			
		}
		RefreshBtnState ();
	}
	
	public void soundValueChange () {
		if ( soundOnOff.value == true ) {
			// Sound muting goes through MuteSound and UnMuteSound rather than a property, and
			// SoundMuted is then copied across.
			GameAudioManager.MuteSound();
			GameSoundManager.Instance._bSoundMuted =  GameAudioManager.SoundMuted;
		}
		else if ( soundOnOff.value == false ) {
			GameAudioManager.UnMuteSound();
			GameSoundManager.Instance._bSoundMuted =  GameAudioManager.SoundMuted;
		}
		RefreshBtnState ();
	}
	
	public void onBtnClickedNotify () {
		GameAudioManager.PlaySound (MainUIGeneral.SoundGear);
		// Flips push state according to the stored flag, not the slider. Turning push off also
		// clears and locks the night-time option, and both branches call Register.
		if (!LocalNotificationManager.IsPushNotifyEnable)
		{
			notifyOnOff.value = 1f;
			LocalNotificationManager.IsPushNotifyEnable = true;
			notifyAtNightOnOff.collider.enabled = true;
			CDaemon<RemoteNotification>.Instance.Register();
		}
		else if (LocalNotificationManager.IsPushNotifyEnable)
		{
			notifyOnOff.value = 0f;
			LocalNotificationManager.IsPushNotifyEnable = false;
			LocalNotificationManager.isSpcTimeNotifyEnable = false;
			notifyAtNightOnOff.collider.enabled = false;
			notifyAtNightOnOff.value = false;
			CDaemon<RemoteNotification>.Instance.Register();
		}
		RefreshBtnState ();
	}
	
	public void onDragFinishnotify () {
		// Snaps the slider at the 0.5 midpoint: 0.6 becomes 1 and enables push, while 0.4 becomes
		// 0 and disables both push and night-time notifications.
		if(notifyOnOff.value >= 0.5f)
		{
			notifyOnOff.value = 1f;
			LocalNotificationManager.IsPushNotifyEnable = true;
			CDaemon<RemoteNotification>.Instance.Register();
		}
		else if(notifyOnOff.value < 0.5f)
		{
			notifyOnOff.value = 0f;
			LocalNotificationManager.IsPushNotifyEnable = false;
			LocalNotificationManager.isSpcTimeNotifyEnable = false;
			CDaemon<RemoteNotification>.Instance.Register();
		}
		RefreshBtnState ();
	}
	
	public void notiAtNightValueChange() {
		// Both branches call Register; only the stored night flag differs.
		if(notifyAtNightOnOff.value == true)
		{
			LocalNotificationManager.isSpcTimeNotifyEnable = true;
			CDaemon<RemoteNotification>.Instance.Register();
		}
		else if( notifyAtNightOnOff.value == false)
		{
			LocalNotificationManager.isSpcTimeNotifyEnable = false;
			CDaemon<RemoteNotification>.Instance.Register();
		}
		RefreshBtnState ();
	}
	
	public void skipAVGonBtnClicked(){
		// The toggle value is copied straight into CommonData.RepeatAVG.
		if(SkipAVG_OnOff.value == false){
			CommonData.RepeatAVG = false;
		}else if(SkipAVG_OnOff.value == true){
			CommonData.RepeatAVG = true;
		}
		Debug.Log("effect= "+CommonData.RepeatAVG);
		RefreshBtnState ();
	}
	//画質
	private void Quality_Low(){
		// The quality handlers keep exactly one toggle on themselves and skip RefreshBtnState,
		// which does not touch these toggles.
		Game.GameApp.lowEndMode = 3;
		Low_OnOff.value = true;
		Medium_OnOff.value = false;
		High_OnOff.value = false;
	}
	
	private void Quality_Medium(){
		Game.GameApp.lowEndMode = 2;
		Low_OnOff.value = false;
		Medium_OnOff.value = true;
		High_OnOff.value = false;
	}
	
	private void Quality_High(){
		Game.GameApp.lowEndMode = 1;
		Low_OnOff.value = false;
		Medium_OnOff.value = false;
		High_OnOff.value = true;
	}
	
	
	
	void RefreshBtnState () {
		// Reads every stored setting back into the widgets, so calling this after any change keeps
		// the screen in line with the stores.
		musicOnOff.value = GameAudioManager.MusicMuted;
		soundOnOff.value = GameAudioManager.SoundMuted;
		
		musicValue.value = GameAudioManager.MusicVolume;
		soundValue.value = GameAudioManager.SoundVolume;
		
		SkipAVG_OnOff.value = CommonData.RepeatAVG;

		GameSoundManager.Instance._bMusicMuted = GameAudioManager.MusicMuted;
		GameSoundManager.Instance._bSoundMuted = GameAudioManager.SoundMuted;

		if (LocalNotificationManager.IsPushNotifyEnable)
		{
			notifyOnOff.value = 1f;
			notifyAtNightOnOff.collider.enabled = true;
		}
		else if (!LocalNotificationManager.IsPushNotifyEnable)
		{
			// With push off, every refresh forces the night option off, locks its toggle and calls
			// Register, including refreshes caused by volume changes.
			notifyOnOff.value = 0f;
			LocalNotificationManager.isSpcTimeNotifyEnable = false;
			notifyAtNightOnOff.collider.enabled = false;
			notifyAtNightOnOff.value = false;
			CDaemon<RemoteNotification>.Instance.Register();
		}
		// Runs after both branches, so the night toggle always ends equal to the stored flag.
		notifyAtNightOnOff.value = LocalNotificationManager.isSpcTimeNotifyEnable;
	}

    void OnDestroy()
    {
        // Unsubscribes the slider callbacks so a slider that outlives this component does not call
        // into it.
        musicValue.onDragFinished -= onDragFinishmusic;
        soundValue.onDragFinished -= onDragFinishsound;
    }
}
