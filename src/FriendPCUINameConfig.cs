/*
 * Runs a settings panel that turns the name display of friend players and of NPCs on or off,
 * storing each choice as 1 or 0 in PlayerPrefs. Start builds the panel: it labels and wires the
 * buttons, captures a label colour, syncs the button states from the stored values, shows a top
 * title and plays the enter step. Every button click goes to OnBtnClicked. The toggle buttons
 * write a key and refresh the buttons. Any other source tweens the panel away and, 0.25 s later,
 * LeaveComplete destroys it and raises OnBack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;

public class FriendPCUINameConfig : MonoBehaviour
{
	
	#region Private Members

	/// <summary>
	/// Key for the friend-player choice; RefreshBtnState treats a missing key as "on".
	/// </summary>
	private string PlayerPrefsKey = "FriendPCNameConfig";		// setting key
	private string NPCPrefsKey = "NPCNameConfig";		// setting key

	/// <summary>
	/// Index 0 is registered as the "enter" clip and index 1 as "leave" by SetupAnimations, so the
	/// array needs at least two entries.
	/// </summary>
	public AnimationClip[] contentsAni;
	/// <summary>
	/// Captured once in Initialize from the label of FriendPCUINameOnBtn; TakeColor later applies
	/// it to every toggle label.
	/// </summary>
	private Color btnLabelColor;
	
    public GameObject OkBtn;

	public GameObject FriendPCUINameOnBtn;
	public GameObject FriendPCUINameOffBtn;

	public GameObject NPCUINameOnBtn;
	public GameObject NPCUINameOffBtn;

	public GameObject LabelButtonUp;
	public GameObject LabelButtonDown;

	public UILabel FriendPCUINameLabel;
	public UILabel NPCUINameLabel;

	public System.Action OnBack;

	private UIGeneralTopTitle topTitle;
	#endregion
	
	#region Unity Methods
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	/// <summary>
	/// On enter this.
	/// </summary>
	void Start()
	{
		Initialize();
	}
	#endregion

	#region UI Utilities
	/// <summary>
	/// Init this.
	/// </summary>
	void Initialize()
	{
		// The int overload translates the text id and delegates to the string overload; the course
		// number names the button within the "FriendPCUINameConfig" course group.
		SetupBtn(OkBtn, 5000014, "ok");
		SetupBtn(FriendPCUINameOnBtn, 5001213, "FriendPCUINameOn");
		SetupBtn(FriendPCUINameOffBtn, 5001214, "FriendPCUINameOff");
		SetupBtn(NPCUINameOnBtn, 5001213, "NPCUINameOn");
		SetupBtn(NPCUINameOffBtn, 5001214, "NPCUINameOff");

		MainUIGeneral.AddDoubleClickPreventer(OkBtn);

		// Must run before RefreshBtnState, because TakeColor reads btnLabelColor, which is still
		// the default Color until this call sets it.
		SetupBtnLabelColor(FriendPCUINameOnBtn);

		FriendPCUINameLabel.text = CommonData.Instance.TranslatedString(5001245);
		NPCUINameLabel.text = CommonData.Instance.TranslatedString(5001246);

		RefreshBtnState();

		SetupAniTop();

		// DelayTweenPos only waits 0.06 s; with a null callback, PlayAnimation schedules nothing.
		StartCoroutine(DelayTweenPos());
		PlayAnimation("enter", null);
	}

	IEnumerator DelayTweenPos()
	{
		yield return new WaitForSeconds(0.06f);
	}

	/// <summary>
	/// Expects a child named "Label" holding a UILabel; without one, the text assignment throws.
	/// </summary>
	void SetupBtn(GameObject button, string text, string courseNumber)
	{
		button.transform.FindChild("Label").GetComponent<UILabel>().text = text;

		MainUIGeneral.AddCourseButton(button, "FriendPCUINameConfig", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
    void SetupBtn(GameObject button, int textID, string courseNumber)
    {
		SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}
	
	void SetupBtnLabelColor(GameObject button)
	{
		if(button.GetComponentInChildren<UILabel>() != null)
		{
			this.btnLabelColor = button.GetComponentInChildren<UILabel>().color;
		}
    }
    /// <summary>
    /// Adds an Animation component only when none exists, then registers contentsAni[0] and [1]
    /// under the clip names used by PlayAnimation.
    /// </summary>
    void SetupAnimations()
	{
		if(gameObject.animation == null)
		{
			gameObject.AddComponent<Animation>();
			gameObject.animation.AddClip(contentsAni[0], "enter");
			gameObject.animation.AddClip(contentsAni[1], "leave");
		}
	}

	void SetupAniTop()
	{
		// The back-button text comes from id 5000011, and its callback is OnBackClicked, which
		// starts the same leave path as the OK button.
		topTitle =  UIGeneralTopTitle.ShowTopTitle(gameObject,
		                                  CommonData.Instance.TranslatedString(5001244),
		                                  null,
		                                  null,
		                                  CommonData.Instance.TranslatedString(5000011),
		                                  new UIGeneralTopTitle.BtnCallBack(OnBackClicked),
		                                  "kf_title_p50",
		                                  true);
		topTitle.gameObject.name = "Ani_Top";
    }
	
	/// <summary>
	/// Runs the method named by callback on this component 0.25 s later; the clip name is not read
	/// here.
	/// </summary>
	void PlayAnimation(string clipName, string callback)
    {
		if(callback != null)
		{
			Invoke(callback, 0.25f);
		}
    }
	#endregion

	#region Event Handlers

    /// <summary>
    /// The left/right flag is not read: it plays the sound, tweens the title and panel out, then
    /// passes null to OnBtnClicked, which takes the leave branch.
    /// </summary>
    void OnBackClicked(bool left)
    {
		GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
		
		TweenPosition.Begin(topTitle.gameObject,                                     
            0.2f,
            new Vector3(topTitle.gameObject.transform.localPosition.x, 
                        topTitle.gameObject.transform.localPosition.y + 80,
            			topTitle.gameObject.transform.localPosition.z));
		TweenPosition.Begin(gameObject.transform.FindChild("UINameConfig").gameObject, 0.2f, new Vector3(1024f, -43.0f, 0.0f));

		OnBtnClicked(null);
    }
	/// <summary>
	/// Each toggle writes its key and refreshes both button pairs; OkBtn and a null source fall
	/// through to the final branch.
	/// </summary>
	void OnBtnClicked(GameObject src)
	{
		if (src == FriendPCUINameOnBtn)
		{
			PlayerPrefs.SetInt(PlayerPrefsKey, 1);
			RefreshBtnState();
		}
		else if (src == FriendPCUINameOffBtn)
		{
			PlayerPrefs.SetInt(PlayerPrefsKey, 0);
			RefreshBtnState();
		}
		else if (src == NPCUINameOnBtn)
		{
			PlayerPrefs.SetInt(NPCPrefsKey, 1);
			RefreshBtnState();
		}
		else if (src == NPCUINameOffBtn)
		{
			PlayerPrefs.SetInt(NPCPrefsKey, 0);
			RefreshBtnState();
		}
		else
		{
			// The title rises 80 units from its current spot, while the "UINameConfig" child
			// slides right to x 1024.
			TweenPosition.Begin(topTitle.gameObject,                                     
		        0.2f,
		        new Vector3(topTitle.gameObject.transform.localPosition.x, 
		                    topTitle.gameObject.transform.localPosition.y + 80, 
		                    topTitle.gameObject.transform.localPosition.z));
			TweenPosition.Begin(gameObject.transform.FindChild("UINameConfig").gameObject, 0.2f, new Vector3(1024f, -43.0f, 0.0f));
		
			PlayAnimation("leave", "LeaveComplete");
		}
	}

	/// <summary>
	/// Object.Destroy is deferred to the end of the frame, so OnBack still runs after the call;
	/// OnBack may be left null.
	/// </summary>
	void LeaveComplete()
	{
		Object.Destroy(gameObject);
		if (OnBack != null)
		{
			OnBack();
		}
	}

	void RefreshBtnState()
	{
		// Key absent gives friend = true, so the On button is disabled and Off is enabled; a
		// stored 0 reverses this, so only the opposite choice stays clickable.
		bool friend = PlayerPrefs.HasKey(PlayerPrefsKey) ? PlayerPrefs.GetInt(PlayerPrefsKey) == 1 : true;
		FriendPCUINameOnBtn.GetComponent<UIImageButton>().isEnabled = !friend;	
		FriendPCUINameOffBtn.GetComponent<UIImageButton>().isEnabled = friend;

		bool NPC = PlayerPrefs.HasKey(NPCPrefsKey) ? PlayerPrefs.GetInt(NPCPrefsKey) == 1 : true;
		NPCUINameOnBtn.GetComponent<UIImageButton>().isEnabled = !NPC;	
		NPCUINameOffBtn.GetComponent<UIImageButton>().isEnabled = NPC;

		ResizeSprite(FriendPCUINameOnBtn);           
		ResizeSprite(FriendPCUINameOffBtn);

		ResizeSprite(NPCUINameOnBtn);           
		ResizeSprite(NPCUINameOffBtn);

		TakeColor(FriendPCUINameOnBtn);
		TakeColor(FriendPCUINameOffBtn);

		TakeColor(NPCUINameOnBtn);
		TakeColor(NPCUINameOffBtn);
	}
	
	/// <summary>
	/// Both branches currently set the "Background" child to 106×47 at the origin, so the state
	/// only selects between identical values.
	/// </summary>
	void ResizeSprite(GameObject button)
	{
		Vector3 initScale = new Vector3(106.0f, 47.0f);
		Vector3 initPos = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 actionScale = new Vector3(106.0f, 47.0f, 0.0f);
		Vector3 actionPos = new Vector3(0.0f, 0.0f, 0.0f);
		
		if(button.GetComponent<UIImageButton>().isEnabled == true)
		{
			button.transform.FindChild("Background").localScale = actionScale; 
			button.transform.FindChild("Background").localPosition = actionPos; 
		}
		else
		{
			button.transform.FindChild("Background").localScale = initScale; 
			button.transform.FindChild("Background").localPosition = initPos; 
		}
	}

	/// <summary>
	/// The captured colour is applied to the label whether the button is enabled or not; buttons
	/// without a UILabel child are skipped.
	/// </summary>
	void TakeColor(GameObject button)
	{
		Color activeColor = this.btnLabelColor;

		if (button.GetComponent<UIImageButton>().isEnabled)
		{
			UILabel label = button.GetComponentInChildren<UILabel>();
			if (label != null)
			{
				label.color = activeColor;
			}
		}
		else
		{
			UILabel label = button.GetComponentInChildren<UILabel>();
			if (label != null)
			{
				label.color = activeColor;
			}
		}
	}
		
	#endregion
}
