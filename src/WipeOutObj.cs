/*
 * Shows the results of a repeated quick-clear of one level as a scrolling list, one entry per
 * reward set, then runs the level-up and feature-unlock popups before re-enabling the page
 * buttons. MakeWipeOutItem resets the state and shows the first entry. Each entry's scale tween
 * then calls Tween, which scrolls down and calls OnFinish to add the next entry through showItem,
 * until the last entry's tween calls FinishTween. A level gain starts a chain of timed and clicked
 * steps: effect, level-up message box, then one unlock box per click. When that chain ends,
 * DestoryPush runs. In disposable mode, the last step is handed to a CardRankUpPage passed in
 * through DisposableLVUp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game;

public class WipeOutObj : MonoBehaviour
{
	public GameObject wipeOutitem;
	public GameObject backBtn;
	public GameObject againBtn;
	public GameObject DropCardObj;
    public UILabel DropCardName;
	public UILabel StaminaLabel;
    public UISprite SpriteObj;
	private List<GameObject> WipeTimesObj;
	/// <summary>
	/// Player level when the results opened. Every level-up check and the unlock thresholds compare
	/// the current level against it.
	/// </summary>
	private int LastLevel;
	private int staminaValue;
	private UIMessageBox _msgBox;
	/// <summary>
	/// Index 1 to 3 are the capacity, stamina and friend-count lines that GenerateLVUpString fills
	/// by replacing "&lt;$t&gt;". These are field initializers, so they are translated when the
	/// component is created.
	/// </summary>
	private string[] lvUpInfoStr = { CommonData.Instance.TranslatedString(5040128), CommonData.Instance.TranslatedString(5000055), 
        CommonData.Instance.TranslatedString(5000054), CommonData.Instance.TranslatedString(5000056) };
	/// <summary>
	/// Format string that receives the summed stamina recovery as its only argument.
	/// </summary>
	private string staminaRecoverStr = MainUIGeneral.FormatString(5000057);
	//遊戲中的LVup文字動畫等待輸入時間
	private string lvUpBtnName { get { return "LVUp"; } }
	private string lvUpMsgBoxName { get { return "LVUpMsg"; } }
	/// <summary>
	/// Delay before the click handler is attached to an unlock message box in SomethingOpen.
	/// </summary>
	private float lvUpEnableClickTime = 1f;
	private float lvUpSoundDelay = 0.2f;
	private float lvUpLabelSoundDelay = 0f;
	/// <summary>
	/// Seconds the level-up effect stays before OnLvUpSFXFinish removes it and opens the message
	/// box.
	/// </summary>
	private float lvUpStayTime = 2.1f;
	private float lvUpStartTime;
	/// <summary>
	/// Level-up effect instance. It is set to null once destroyed, so a second finish call does not
	/// destroy it again.
	/// </summary>
	private GameObject _lvUpSFX;
	//遊戲中LVup效果及聲音
	private string lvUpSFX { get { return "UILocal/SFX/rank_up_in"; } }
	private string lvUpSound { get { return MainUIGeneral.SoundQuest; } }
	private string lvUpLabelSound { get { return "Sound/UI/UI_lv_up"; } }
	//花費銅板
	public UILabel ticketValue;
	/// <summary>
	/// Cached guide finger that Update hides while a course step is active and OnLeave shows again.
	/// </summary>
	private Transform avgStep;
	private string catagory = "BattleResult";
	public CallBackDelegate OnPageBack;
	public CallBackDelegate OnAgain;
	public GameObject PushBtn;
	/// <summary>
	/// Count of entries already requested through showItem. It is the index of the next reward set
	/// to show.
	/// </summary>
	private int Number;
	private GameObject WipeObj;
	private int WipeTimes;
	private Game.Instance wipe_instance;
	private List<List<Game.Card>> wipe_rewards;
	private TweenScale ScaleObj;
	public BoxCollider backBtnCollider, againBtnCollider;
	private BoxCollider pushBtnCollider;
	/// <summary>
	/// Set once the last entry has been created. After that OnFinish stops adding entries, and
	/// AgainWipe is allowed to fire OnAgain.
	/// </summary>
	private bool IsPushWipeOut = false;
	/// <summary>
	/// Every entry and spacer created for the current results, so the next MakeWipeOutItem call can
	/// destroy them.
	/// </summary>
	private List<GameObject> wipeList;
	int LevelID;
	Game.Card DropCardDate;
	/// <summary>
	/// In disposable mode the back and again buttons are not re-enabled; finishing is reported to
	/// targetObj's CardRankUpPage instead.
	/// </summary>
	bool Disposable = false;
	GameObject DropCards;
	/// <summary>
	/// Page passed to DisposableLVUp. It must be set before DestoryPush runs in disposable mode.
	/// </summary>
	GameObject targetObj;

	/// <summary>
	/// Wires the skip, back and again buttons once. The colliders are cached here so later steps
	/// can toggle them.
	/// </summary>
	void Start()
	{
		UIButton PushBtnButton = PushBtn.GetComponent<UIButton>();
		PushBtnButton.onClick.Clear();
		EventDelegate.Add(PushBtnButton.onClick, PushClick);
		SetupBtn();
		SetupAgain();
		backBtnCollider = backBtn.GetComponent<BoxCollider>();
		againBtnCollider = againBtn.GetComponent<BoxCollider>();
		pushBtnCollider = PushBtn.GetComponent<BoxCollider>();
	}
	/// <summary>
	/// Each frame while a course step is active, looks up the guide finger by its clone name and
	/// hides it. The last one found is kept in avgStep.
	/// </summary>
	void Update()
	{
		if (CourseManager.Step != string.Empty)
		{
			GameObject avgStepObj = GameObject.Find("sfx_guide_finger_l(Clone)");
			if (avgStepObj != null)
			{
				avgStep = avgStepObj.transform;

			}
			if (avgStep != null)
			{
				avgStep.gameObject.SetActive(false);
			}

		}
	}
	/// <summary>
	/// Entry point for a new set of results. rewards holds one card list per entry, and Level is
	/// the player level before the clear. The back and again buttons stay disabled until the
	/// display chain finishes.
	/// </summary>
	public void MakeWipeOutItem(Game.Instance instance, int levelID, List<List<Game.Card>> rewards, int Level, int type, Game.Card dropcard, int dropneedamount, bool isDisposable = false)
	{
		LevelID = levelID;
		Disposable = isDisposable;
		DropCardDate = null;

		// Entries from an earlier call are destroyed first, so reopening the page never stacks
		// lists.
		if (wipeList != null)
		{
			for (int i = 0; i < wipeList.Count; i++)
			{
				Destroy(wipeList[i]);
			}
			wipeList.Clear();
			wipeList = null;
		}

		if (dropcard != null)
		{
			DropCardDate = dropcard;
			if (DropCards != null)
				Destroy(DropCards);
			// The drop card is rebuilt from the CardButton prefab and scaled to 0.35 inside
			// DropCardObj.
			DropCards = NGUITools.AddChild(DropCardObj, Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
			CardButton cardButton = DropCards.GetComponent<CardButton>();
			cardButton.gameObject.transform.localPosition = Vector3.zero;
			cardButton.gameObject.transform.localScale = Vector3.one * 0.35f;
			CardButton.Property prop = new CardButton.Property();
			prop.card = dropcard;
			prop.enableState = CardEnable.Normal;
			prop.isUsing = false;
			prop.sortType = SortType.Rank;
			prop.isLockShow = false;
			cardButton.ShowCardButton(prop, false);
			cardButton.EnableSurpassPoint(false);
			// Shows owned count against needed count; owning 3 of a card that needs 10 reads "name
			// : 3/10".
			DropCardName.text = dropcard.Info.Name + " : " + GetMaterialCount(dropcard) + "/" + dropneedamount;
		}

		wipeList = new List<GameObject>();
		WipeTimes = rewards.Count;
		wipe_instance = instance;
		wipe_rewards = rewards;
		// The sound is played one frame later through CDaemon rather than immediately.
		CDaemon.CallAfterOneFrame(() =>
		{
			GameAudioManager.PlaySound("Sound/UI/UI_raid");
		});
        SpriteObj.atlas = CommonData.Instance.AtlasLanguage("Name");
        SpriteObj.spriteName = "crackdown";
		LastLevel = Level;
		StartCoroutine(ChangeBlur());
		if (PushBtn != null)
		{
			PushBtn.SetActive(true);
		}
		// Both colliders are only cached in Start. If this runs before Start, these checks skip
		// the disable.
		if (againBtnCollider != null)
		{
			againBtnCollider.enabled = false;
		}
		if (backBtnCollider != null)
		{
			backBtnCollider.enabled = false;
		}
		// Resets the entry counter and the last-entry flag so the tween chain starts again from
		// reward set 0.
		Number = 0;
		IsPushWipeOut = false;
		UIScrollBar ScrollBar = this.gameObject.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>();
		ScrollBar.scrollValue = 0;
		showItem(instance, levelID, rewards, isDisposable);
		Game.PlayerData selfData = Game.PlayerData.Instance;
		// When stamina is above its maximum, the current value is wrapped in an NGUI colour tag.
		StaminaLabel.text = string.Format(selfData.Stamina > selfData.MaxStamina ? "[00EFFF]{0}[-]/{1}" : "{0}/{1}", selfData.Stamina, selfData.MaxStamina);
		
	}
	private IEnumerator ChangeBlur()
	{
		yield return new WaitForSeconds(0.5f);
		BlurObj blurobj = GetComponentInChildren<BlurObj>();

	}
	/// <summary>
	/// Adds the entry for reward set Number and advances Number. Calls past the last set do
	/// nothing. Entries are stacked 176 units apart, and the final set uses a different branch that
	/// ends the chain.
	/// </summary>
	void showItem(Game.Instance instance, int levelID, List<List<Game.Card>> rewards, bool isDisposable = false)
	{
		int obNumber = Number;
		Number = Number + 1;
		if (obNumber < rewards.Count)
		{
			if (obNumber < rewards.Count - 1)
			{
				// Non-final entry: placed at y = -index * 176, so index 2 sits at -352.
				WipeObj = NGUITools.AddChild(this.gameObject.GetComponent<ScrollPanel>().ObjParent, wipeOutitem);
				WipeObj.transform.localPosition = new Vector3(0, -(obNumber) * 176, 0);
				wipeList.Add(WipeObj);
				// From the second entry on, a spacer is placed one row further down, at -(index +
				// 1) * 176.
				if (obNumber >= 1)
				{
					GameObject spacingObj = NGUITools.AddChild(this.gameObject.GetComponent<ScrollPanel>().ObjParent, Resources.Load("UILocal/Prefabs/ObjSpacing") as GameObject);
					spacingObj.transform.localPosition = new Vector3(0, -(Number) * 176, 0);
					wipeList.Add(spacingObj);
				}
				// The entry receives its 1-based number, so reward set 0 is shown as 1.
				WipeObj.GetComponent<WipeOutScrollPanel>().ShowWipeOut(instance, levelID, DropCardDate, rewards[obNumber], obNumber + 1, false, isDisposable);
				WipeObj.GetComponent<WipeOutScrollPanel>().panel = this.gameObject;
				// The entry and every child, inactive ones included, are moved to the Default
				// layer.
				WipeObj.layer = LayerMask.NameToLayer("Default");
				Transform[] trs = WipeObj.GetComponentsInChildren<Transform>(true);
				foreach (var trans in trs)
					trans.gameObject.layer = WipeObj.layer;

				// One-second grow tween. Its completion drives the next step through Tween, unless
				// the last entry has already been created.
				TweenScale.Begin(WipeObj, 1, Vector3.one);
				ScaleObj = WipeObj.GetComponent<TweenScale>();
				ScaleObj.onFinished.Clear();
				if (!IsPushWipeOut)
				{
					EventDelegate.Add(ScaleObj.onFinished, Tween);
				}
			}
			else {

				// Last reward set: placed at the next row and shown with number 1 and the final
				// flag.
				WipeObj = NGUITools.AddChild(this.gameObject.GetComponent<ScrollPanel>().ObjParent, wipeOutitem);
				WipeObj.transform.localPosition = new Vector3(0, -(obNumber) * 176, 0);
				wipeList.Add(WipeObj);
				WipeObj.GetComponent<WipeOutScrollPanel>().ShowWipeOut(instance, levelID, DropCardDate, rewards[rewards.Count - 1], 1, true, isDisposable);
				WipeObj.GetComponent<WipeOutScrollPanel>().panel = this.gameObject;
				WipeObj.layer = LayerMask.NameToLayer("Default");
				Transform[] trs = WipeObj.GetComponentsInChildren<Transform>(true);
				foreach (var trans in trs)
					trans.gameObject.layer = WipeObj.layer;
				// The final entry grows in 0.1 seconds.
				TweenScale.Begin(WipeObj, 0.1f, Vector3.one);
				ScaleObj = WipeObj.GetComponent<TweenScale>();
				ScaleObj.onFinished.Clear();
				// The flag is set here, so FinishTween is attached only once, and later entry
				// tweens and OnFinish stop adding entries.
				if (!IsPushWipeOut)
				{
					IsPushWipeOut = true;
					EventDelegate.Add(ScaleObj.onFinished, FinishTween);
				}
			}

		}
	}
	/// <summary>
	/// Called after the list has scrolled. It shows the next entry only while the last one has not
	/// been created.
	/// </summary>
	void OnFinish()
	{
		if (!IsPushWipeOut)
		{
			showItem(wipe_instance, LevelID, wipe_rewards);
		}
	}
	/// <summary>
	/// Skip button: calls showItem once for every remaining reward set, so all remaining entries
	/// appear at once, and the last one sets IsPushWipeOut.
	/// </summary>
	void PushClick()
	{
		for (int i = Number; i < wipe_rewards.Count; i++)
		{
			showItem(wipe_instance, LevelID, wipe_rewards);
		}
		if (PushBtn != null)
		{
			PushBtn.SetActive(false);
		}
	}
	/// <summary>
	/// Eases the scroll bar toward the bottom each frame, then snaps it to 1 and continues the
	/// chain through OnFinish.
	/// </summary>
	IEnumerator PushScrollValue()
	{
		UIScrollBar scrollbar = this.gameObject.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>();
		float Value = scrollbar.scrollValue;
		do
		{
			// Each frame covers 16 * deltaTime of the remaining gap; at 60 fps, from 0 it moves
			// about 0.27 in the first frame.
			Value += Time.deltaTime * (1.0f - Value) * 16;
			scrollbar.scrollValue = Value;
			yield return null;
		}
		while (scrollbar.scrollValue < 0.98f);
		if (scrollbar.scrollValue >= 0.98f)
		{
			scrollbar.scrollValue = 1;
			OnFinish();
		}
	}
	/// <summary>
	/// Ends the results sequence by hiding the skip button, then either re-enabling the back and
	/// again buttons or reporting to the card rank-up page.
	/// </summary>
	void DestoryPush()
	{
		if (PushBtn != null)
		{
			PushBtn.SetActive(false);
		}

		if (!Disposable)
		{
			backBtnCollider.enabled = true;
			againBtnCollider.enabled = true;
		}
		else
		{
			targetObj.GetComponent<CardRankUpPage>().AllWipeOutFinish();
		}
	}
	/// <summary>
	/// Disposable-mode finish, called from outside with the page to notify. It either runs the
	/// level-up chain or reports completion at once.
	/// </summary>
	public void DisposableLVUp(GameObject target)
	{
		targetObj = target;
		if (Game.GameApp.Instance.SelfData.Level > LastLevel)
		{
			DisplayLVUpSFX();
		}
		else
		{
			targetObj.GetComponent<CardRankUpPage>().AllWipeOutFinish();
		}
	}
	/// <summary>
	/// Runs when the final entry's tween ends. Outside disposable mode, a level gain starts the
	/// level-up chain; otherwise the buttons come back one second later.
	/// </summary>
	void FinishTween()
	{
		if (!Disposable)
		{
			if (Game.GameApp.Instance.SelfData.Level > LastLevel)
			{
				if (!Disposable)
				{
					DisplayLVUpSFX();
				}
			}
			else
			{
				Invoke("DestoryPush", 1);
			}

		}
	}
	/// <summary>
	/// Called when a non-final entry finishes growing.
	/// </summary>
	void Tween()
	{
		if (pushBtnCollider != null)
		{
			pushBtnCollider.enabled = true;
		}
		// After the first entry (Number is 1), the next one is shown without scrolling. From the
		// second on, the list scrolls first.
		if (Number > 1)
		{
			StartCoroutine(PushScrollValue());
		}
		else
		{
			OnFinish();
		}
	}
	void SetupBtn()
	{
		MainUIGeneral.AddUIButtonSoundPlayer(backBtn, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(backBtn);
		if (backBtn.transform.FindChild("Label") != null)
		{
			backBtn.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001312);
		}

		UIButton button = backBtn.GetComponent<UIButton>();
		button.onClick.Clear();
		EventDelegate.Add(button.onClick, OnBtnClick);

	}
	/// <summary>
	/// The again label is chosen from Disposable as it stands when this runs.
	/// </summary>
	void SetupAgain()
	{
		MainUIGeneral.AddUIButtonSoundPlayer(againBtn, MainUIGeneral.SoundAgree);
		if (againBtn.transform.FindChild("Label") != null)
		{
			if (!Disposable)
			{
				againBtn.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000363);
			}
			else
			{
				againBtn.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5110106);
			}
		}

		UIButton button = againBtn.GetComponent<UIButton>();
		button.onClick.Clear();
		EventDelegate.Add(button.onClick, AgainWipe);
	}

	/// <summary>
	/// Guarded by the shared IsClickBtn flag together with Main's click cooldown.
	/// </summary>
	void AgainWipe()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCDBySec();
			// OnAgain fires only after the last entry has been created.
			if (IsPushWipeOut)
			{
				if (OnAgain != null)
				{
					OnAgain();
				}
			}
		}

	}
	/// <summary>
	/// Same IsClickBtn guard. Leaves through OnLeave and also hooks OnLeave to a shrink tween on
	/// this object.
	/// </summary>
	void OnBtnClick()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			this.OnLeave();
			TweenScale.Begin(this.gameObject, 0.2f, Vector3.zero);
			TweenScale ts = this.gameObject.GetComponent<TweenScale>();
			ts.onFinished.Clear();
			EventDelegate.Add(ts.onFinished, OnLeave);
		}

	}

	/// <summary>
	/// Restores the guide finger during a course step, notifies the caller through OnPageBack and
	/// destroys the page.
	/// </summary>
	void OnLeave()
	{
		if (CourseManager.Step != string.Empty && avgStep != null)
		{
			avgStep.gameObject.SetActive(true);
		}
		if (OnPageBack != null)
		{
			OnPageBack();
		}
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Amount of the first album card with the same InfoID, or 0 when the player has none.
	/// </summary>
	private int GetMaterialCount(Game.Card card)
	{
		int amount = 0;
		var scard = Game.GameApp.Instance.SelfData.CardAlbum.Values
		   .FirstOrDefault(X => X.InfoID == card.InfoID);
		if (scard != null)
			amount = scard.Amount;

		return amount;
	}

	//--------遊戲中LVUP  快速點擊移除文字可進行下一個動畫--------
	private void OnLvUpSFXFinish()
	{
		//目前sfx沒有結束時間, 所以先用此方法隱藏
		if (_lvUpSFX != null)
		{
			Destroy(_lvUpSFX);
			_lvUpSFX = null;
		}
		// Effect gone: the level summary box is next in the chain.
		ShowLVUpInfoMessageBox();
	}

	//--------UP效果---------
	public void DisplayLVUpSFX()
	{
		// The effect path is resolved per language before loading. All three follow-up steps are
		// scheduled with Invoke from this call.
		string filePath = Main.Instance.SFXLanguage(lvUpSFX);
		GameObject prefab = Resources.Load(filePath) as GameObject;
		GameObject inst = NGUITools.AddChild(this.gameObject, prefab);
		inst.transform.position = Main.Instance.GetBottomPanelPostion();
		Vector3 pos = Vector3.zero;
		pos.y += 0;
		pos.z += 20;
		inst.transform.localPosition = pos;
		_lvUpSFX = inst;
		Invoke("PlayLVUpSound", lvUpSoundDelay);
		Invoke("PlayLVUpLabelSound", lvUpLabelSoundDelay);
		Invoke("OnLvUpSFXFinish", lvUpStayTime);
	}
	/// <summary>
	/// Makes the effect clickable so it can be skipped through OnLVUpSFXClick.
	/// </summary>
	private void AddLVUpUIButtonMessage()
	{
		if (_lvUpSFX != null)
		{
			MainUIGeneral.AddUIButtonMessage(_lvUpSFX, this.gameObject, "OnLVUpSFXClick", UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddDoubleClickPreventer(_lvUpSFX);
		}
	}
	private void PlayLVUpSound()
	{
		GameAudioManager.PlaySound(lvUpSound);
	}
	private void PlayLVUpLabelSound()
	{
		GameAudioManager.PlayMultiSound(lvUpLabelSound);
	}
	/// <summary>
	/// Skipping the effect: the button message is removed so it cannot fire twice.
	/// </summary>
	private void OnLVUpSFXClick(GameObject go)
	{
		UIButtonMessage ubm = go.GetComponent<UIButtonMessage>();
		if (ubm != null)
		{
			Destroy(ubm);
		}
		// Cancels every pending Invoke on this component, including the timed OnLvUpSFXFinish, so
		// the box is not opened a second time.
		CancelInvoke();

		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		OnLvUpSFXFinish();
	}

	///----LVUPMSGBOX
	//-----CallBack-----
	private void ShowLVUpInfoMessageBox()
	{
		// Summary box built from GenerateLVUpString. It is placed at z 0 inside this page's
		// UIPanel.
		UIMessageBoxInfo info = new UIMessageBoxInfo();
		info.title = CommonData.Instance.TranslatedString(5000031);
		info.infomation = GenerateLVUpString();
		info.infoPivot = UIWidget.Pivot.Center;
		_msgBox = UIMessageBox.Show(info, this.gameObject.GetComponent<UIPanel>());
		_msgBox.transform.localPosition = new Vector3(_msgBox.transform.localPosition.x, _msgBox.transform.localPosition.y, 0f);
		Debug.Log("TransformParent : " + _msgBox.transform.parent.gameObject.name);
		Debug.Log("Z : " + _msgBox.transform.localPosition.z);
		// The click handler is attached only after one second, so the box cannot be closed the
		// moment it opens.
		Invoke("AddLvUpMsgBoxBtnMsg", 1f);
	}
	private void ShowBackBtn()
	{
		backBtnCollider.enabled = true;
		againBtnCollider.enabled = false;
		if (PushBtn != null)
		{
			PushBtn.SetActive(false);
		}
	}
	//--------按下按鍵設定-----------
	//-----CallBack-----
	private void AddLvUpMsgBoxBtnMsg()
	{
		// Turns the box's collider off and on again before the click message is added.
		if (_msgBox.tweenObject.GetComponent<BoxCollider>() != null)
		{
			_msgBox.tweenObject.GetComponent<BoxCollider>().enabled = false;
			_msgBox.tweenObject.GetComponent<BoxCollider>().enabled = true;
		}
		// A click on the box goes to OnLvUpMsgClick, which shows the next unlock message.
		MainUIGeneral.AddUIButtonMessage(_msgBox.tweenObject, this.gameObject, "OnLvUpMsgClick", UIButtonMessage.Trigger.OnClick);
	}
	//-------------顯示解鎖訊息---------
	private void ShowOpenMesage()
	{
		//裝備功能開啟
		if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipOpenLevel && LastLevel < CommonData.Instance.GameSettings.EquipOpenLevel
			&& FightingFinish.EquipSysOpenStageID == 0)
		{
			// The branches are tried in order and at most one runs per call. A feature matches
			// when the level crossed its threshold and its FightingFinish flag is 0. Setting the
			// flag to 1 means the next click skips it and checks the later features.
			FightingFinish.EquipSysOpenStageID = 1;
			SomethingOpen(5063125);
		}
		//裝備升級開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipUpLevel && LastLevel < CommonData.Instance.GameSettings.EquipUpLevel
			&& FightingFinish.EquipLvUpOpenStageID == 0)
		{
			FightingFinish.EquipLvUpOpenStageID = 1;
			SomethingOpen(5063126);
		}
		//每日任務開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.DailyMissionLevel && LastLevel < CommonData.Instance.GameSettings.DailyMissionLevel
			&& FightingFinish.QuestOpenStageID == 0)
		{
			FightingFinish.QuestOpenStageID = 1;
			SomethingOpen(5000452);
		}
		//商店開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.ShopOpenLevel && LastLevel < CommonData.Instance.GameSettings.ShopOpenLevel
			&& FightingFinish.ShopOpenStageID == 0)
		{
			FightingFinish.ShopOpenStageID = 1;
			SomethingOpen(5000388);
		}
		//領主技開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.SkillOpenLevel && LastLevel < CommonData.Instance.GameSettings.SkillOpenLevel
			&& FightingFinish.SkillOpenStageID == 0)
		{
			FightingFinish.SkillOpenStageID = 1;
			SomethingOpen(5000395);
		}
		//活動開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.ActivityOpenLevel && LastLevel < CommonData.Instance.GameSettings.ActivityOpenLevel
			&& FightingFinish.ActivityOpenStageID == 0)
		{
			FightingFinish.ActivityOpenStageID = 1;
			SomethingOpen(5000385);
		}
		//PVP開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.PVPOpenLevel && LastLevel < CommonData.Instance.GameSettings.PVPOpenLevel
			&& FightingFinish.LastPvpOpenPageID == 0)
		{
			FightingFinish.LastPvpOpenPageID = 1;
			SomethingOpen(5000280);
		}
		//靈魂大陸開啟
		else if (Game.GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[CommonData.Instance.GameSettings.LegendOpenStage].m_ClearStage_1) && Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.LegendOpenLevel
			&& FightingFinish.LegendOpenStageID == 0)
		{
			// Unlike the others, this branch does not look at LastLevel. It needs a given stage to
			// be cleared and a minimum level.
			FightingFinish.LegendOpenStageID = 1;
			SomethingOpen(5000384);
		}
		//超級PVP開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.SuperPVPOpenLevel && LastLevel < CommonData.Instance.GameSettings.SuperPVPOpenLevel
			&& FightingFinish.SuperPVPStageID == 0)
		{
			FightingFinish.SuperPVPStageID = 1;
			SomethingOpen(5120302);
		}
		//挑戰開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.TowerOpenLevel && LastLevel < CommonData.Instance.GameSettings.TowerOpenLevel
			&& FightingFinish.LastTowerOpenPageID == 0)
		{
			FightingFinish.LastTowerOpenPageID = 1;
			SomethingOpen(5000290);
		}
		//省錢開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.MoneymoneyOpenLevel && LastLevel < CommonData.Instance.GameSettings.MoneymoneyOpenLevel
			&& FightingFinish.MoneymoneyOpenPageID == 0)
		{
			FightingFinish.MoneymoneyOpenPageID = 1;
			SomethingOpen(5000394);
		}
		//裝備強化開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipEnhanceLV && LastLevel < CommonData.Instance.GameSettings.EquipEnhanceLV
			&& FightingFinish.EquipEnhanceOpenPageID == 0)
		{
			FightingFinish.EquipEnhanceOpenPageID = 1;
			SomethingOpen(5063119);
		}
		//裝備進化開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipSurpassRankLimit && LastLevel < CommonData.Instance.GameSettings.EquipSurpassRankLimit
			&& Game.GameApp.Instance.SelfData.Flags.Contains("EquipSurpassOff"))
		{
			// With the "EquipSurpassOff" flag present, crossing this threshold ends the chain at
			// once, so no later feature is checked.
			OnLVUpInfoFinish();
		}
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.EquipSurpassRankLimit && LastLevel < CommonData.Instance.GameSettings.EquipSurpassRankLimit
			&& FightingFinish.EquipSurpassStageID == 0)
		{
			FightingFinish.EquipSurpassStageID = 1;
			SomethingOpen(5063118);
		}
		//五神兵開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.AllHeroOpenLevel && LastLevel < CommonData.Instance.GameSettings.AllHeroOpenLevel
			&& Game.GameApp.Instance.SelfData.Flags.Contains("MilitarySaintOff"))
		{
			// Same with "MilitarySaintOff": the chain ends here.
			OnLVUpInfoFinish();
		}
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.AllHeroOpenLevel && LastLevel < CommonData.Instance.GameSettings.AllHeroOpenLevel
			&& FightingFinish.SaintLevelStageID == 0)
		{
			FightingFinish.SaintLevelStageID = 1;
			SomethingOpen(5012018);
		}
		//公會開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.CompanyOpenLevel && LastLevel < CommonData.Instance.GameSettings.CompanyOpenLevel
			&& FightingFinish.GuildOpenStageID == 0)
		{
			FightingFinish.GuildOpenStageID = 1;
			SomethingOpen(5000294);
		}
		//寶石開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.GemOpen && LastLevel < CommonData.Instance.GameSettings.GemOpen
			&& FightingFinish.GemOpenStageID == 0)
		{
			FightingFinish.GemOpenStageID = 1;
			SomethingOpen(5000292);
		}
		//聯誼PVp開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.LinkPVPLv && LastLevel < CommonData.Instance.GameSettings.LinkPVPLv
			&& FightingFinish.FriendsPVPStageID == 0)
		{
			FightingFinish.FriendsPVPStageID = 1;
			SomethingOpen(5120367);
		}
		//快跑開啟
		else if (Game.GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.CarOpenLevel && LastLevel < CommonData.Instance.GameSettings.CarOpenLevel
			&& !Game.GameApp.Instance.SelfData.Flags.Contains("pvpEscortOff") && FightingFinish.EscortStageID == 0)
		{
			// Shown only when the "pvpEscortOff" flag is absent.
			FightingFinish.EscortStageID = 1;
			SomethingOpen(5067203);
		}
		else
		{
			// No more unlocks to show: the box is closed and the results sequence ends.
			OnLVUpInfoFinish();
		}
	}
	/// <summary>
	/// Click on the level-up or unlock box. It removes the click message, cancels pending Invokes,
	/// advances the course step, and then shows the next unlock or finishes.
	/// </summary>
	void OnLvUpMsgClick(GameObject go)
	{
		UIButtonMessage ubm = go.GetComponent<UIButtonMessage>();
		if (ubm != null)
		{
			Destroy(ubm);
		}
		CancelInvoke();
		if (go.GetComponent<UIButtonMessage>() != null)
		{
			Destroy(go.GetComponent<UIButtonMessage>());
		}

		CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
		ShowOpenMesage();
	}

	/// <summary>
	/// Closes any open box, disabling its collider first, then ends the sequence through
	/// DestoryPush.
	/// </summary>
	private void OnLVUpInfoFinish()
	{
		if (_msgBox != null)
		{
			if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
			{
				_msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
			_msgBox.LeaveFunction(null);
			_msgBox = null;
		}
	
		DestoryPush();
	}
	/// <summary>
	/// Replaces the current box with one that names a newly unlocked feature. The click handler is
	/// attached again after lvUpEnableClickTime, so each click moves to the next feature.
	/// </summary>
	private void SomethingOpen(int infomation)
	{
		if (_msgBox != null)
		{
			if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
			{
				_msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
			_msgBox.LeaveFunction(null);
			_msgBox = null;
		}

		UIMessageBoxInfo info = new UIMessageBoxInfo();
		info.title = CommonData.Instance.TranslatedString(5000031);
		info.infomation = MainUIGeneral.FormatString(infomation);
		info.infoPivot = UIWidget.Pivot.Center;
		_msgBox = UIMessageBox.Show(info, this.gameObject.GetComponent<UIPanel>());
		_msgBox.transform.localPosition = new Vector3(_msgBox.transform.localPosition.x, _msgBox.transform.localPosition.y, 0f);
		Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
	}
	//-------------LvUp訊息--------
	private string GenerateLVUpString()
	{
		// Builds the summary: a header from LastLevel to the current level, one line for each
		// table value that grew, then the total stamina recovered.
		int lv = Game.GameApp.Instance.SelfData.Level;
		int lastLv = LastLevel;
		StringBuilder builder = new StringBuilder();
		Game.PlayerLevelData data = CommonData.Instance.PlayerLevelDataTable.Get(lv);
		Game.PlayerLevelData lastData = CommonData.Instance.PlayerLevelDataTable.Get(lastLv);

		builder.Append(string.Format(MainUIGeneral.FormatString(5040128), lastLv, lv));
		builder.Append("\n");
		if (data != null && lastData != null)
		{
			// Each line shows the new value only when it is larger than the old level's value.
			if (data.m_MaxLeadingCapacity > lastData.m_MaxLeadingCapacity)
			{
				string info = lvUpInfoStr[1];
				info = info.Replace("<$t>", data.m_MaxLeadingCapacity.ToString());
				builder.Append(info);
				builder.Append("\n");
			}
			if (data.m_MaxStamina > lastData.m_MaxStamina)
			{
				string info = lvUpInfoStr[2];
				info = info.Replace("<$t>", data.m_MaxStamina.ToString());
				builder.Append(info);
				builder.Append("\n");
			}
			if (data.m_FriendNum > lastData.m_FriendNum)
			{
				string info = lvUpInfoStr[3];
				info = info.Replace("<$t>", data.m_FriendNum.ToString());
				builder.Append(info);
				builder.Append("\n");
			}
		}
		// Sums the recovery of every level gained; going from 10 to 12 adds levels 11 and 12, and
		// lastLv itself is excluded.
		staminaValue = 0;
		for (int i = lastLv + 1; i <= lv; i++)
		{
			staminaValue += CommonData.Instance.PlayerLevelDataTable.Get(i).lvUpStaminaRecovery;
		}
		builder.Append(string.Format(staminaRecoverStr, staminaValue));
		return builder.ToString();
	}

	/// <summary>
	/// Signature of the OnPageBack and OnAgain callbacks.
	/// </summary>
	public delegate void CallBackDelegate();

}
