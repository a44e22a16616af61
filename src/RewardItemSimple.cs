/*
 * Shows one quest as a row in a reward list and handles its single action button. ShowItem is the
 * entry point. It reads the quest from CommonData.Instance.QuestTable, fills the labels, spawns up
 * to three reward icons and then restyles the button for the quest's type and status. A click is
 * routed by status: navigate or buy, share to Facebook, or claim the reward from the server. When
 * built in countdown mode, Update, a coroutine and the m_reciprocal flag tick a timer once per
 * second and redraw the row when it runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Game;

public class RewardItemSimple : MonoBehaviour
{
	/// <summary>
	/// Invoked with the quest's gotoPage value when the player presses the button on an unfinished
	/// quest.
	/// </summary>
	public delegate void QuestPushCallBack(string page);
	public delegate void QuestPushToBuy();
	public GameObject CardButton;
	public GameObject RewardSprite;
	public UISprite TopBackGround;
	public UISprite BackGround;
	public UITexture TitleTexture;
	public UILabel TitleLabel;
	public UILabel InfoLabel;
	public UILabel ProgressLabel;
	/// <summary>
	/// Anchor positions for reward slots 0 to 2; SetUpItem indexes up to 2, so this list and
	/// IconAmounts need at least three entries.
	/// </summary>
	public List<GameObject> IconPostions;
	public List<UILabel> IconAmounts;
	public GameObject CheckBtn;
	public GameObject newPoint;
	/// <summary>
	/// Parent-supplied callbacks; each call site checks for null before invoking, so any of them
	/// may be left unset.
	/// </summary>
	public QuestPushCallBack OnPushFunction;
	public QuestPushToBuy OnPushBuyMoney;
	public QuestPushToBuy OnRefrash;
	public QuestPushToBuy OnReciprocalDone;
	public UILabel BtnLabel;
	public UISprite BtnSprite;

	public UISprite ProgressSprite;
	public UISprite clearSprite;
	public UISprite clearbackground;
	public UISprite cleartitle;

	/// <summary>
	/// Set from code: BackPage receives the card long-press message, and BackPanel must hold a
	/// UIPanel before a reward claim or its failure box is shown.
	/// </summary>
	[HideInInspector] public GameObject BackPage;
	[HideInInspector] public GameObject BackPanel;
	
	/// <summary>
	/// Sprite names picked by ShowRewordSprite, indexed by reward type.
	/// </summary>
	private string[] RewordIcon = new string[]{
		"kf_button_p031_normal", //Gold
		"kf_n1_p005",
		"kf_k01_p10",
		"kf_n1_p019",
		"kf_k01_p10" 
	};
	private string LoadTexture = "Texture/Icon/";
	private int questID;
	/// <summary>
	/// True when the row shows a countdown instead of a "progress/target" count.
	/// </summary>
	private bool m_typeReciprocal = false;
	/// <summary>
	/// Request flag read by Update; each time it is true, one more one-second tick coroutine is
	/// started.
	/// </summary>
	private bool m_reciprocal = false;
	private float m_second;
	
	/// <summary>
	/// Must be called before any click or countdown, since every other method reads questID from
	/// here. The order matters: SpriteChange runs last so it can override visibility and the label
	/// text set above.
	/// </summary>
	public void ShowItem(int ID, bool reciprocal = false)
	{
		m_typeReciprocal = reciprocal;
		questID = ID;
		TitleLabel.text = CommonData.Instance.QuestTable[ID].name;
		InfoLabel.text = CommonData.Instance.QuestTable[ID].description;
		// In count mode a quest with progress 3 and targetParam2 10 shows "3/10"; in countdown
		// mode the label stays empty until the timer writes it.
		ProgressLabel.text = m_typeReciprocal? string.Empty : CommonData.Instance.QuestTable[ID].progress + "/" +
			CommonData.Instance.QuestTable[ID].targetParam2;
		
		// The button is reset to the default label here; SpriteChange may then replace that text
		// for the current status.
		SetupBtn(CheckBtn, 5000031, "CheckBtn");
		SetUpItem();
		SpriteChange(reciprocal);
	}
	
	/// <summary>
	/// Picks button sprites, label text, colours and clear or progress overlays from the quest's
	/// type and status. Daily quests and all other quests are styled by two separate branches.
	/// </summary>
	private void SpriteChange(bool reciprocal = false)
	{
		UIButton BtnChange = CheckBtn.GetComponent<UIButton>();
		Quest.Type type = CommonData.Instance.QuestTable[questID].type; 
		Quest.Status status = CommonData.Instance.QuestTable[questID].status;
		// Daily branch: Complete, Progress and NeedShare keep the button with different sprites.
		// Any other status hides it and shows the three clear overlays instead.
		if(type == Quest.Type.DailyQuest)
		{
			if(status == Quest.Status.Complete)
			{
				BtnChange.normalSprite = BtnChange.hoverSprite = BtnChange.disabledSprite = "kf_n1_p013";
				TopBackGround.color = new Color(0, 1, 0, 0.5f);
				BtnChange.pressedSprite = BtnSprite.spriteName ="kf_n1_p013";
				BtnLabel.text = CommonData.Instance.TranslatedString(5040121);
				BtnLabel.effectColor = new Color(0.0f,101.0f/255.0f,34.0f/255.0f,1.0f);
			}
			else if (status == Quest.Status.Progress) {
				BtnChange.normalSprite = BtnChange.hoverSprite = BtnChange.disabledSprite = "kf_n1_p014";
				BtnChange.pressedSprite = BtnSprite.spriteName = "kf_n1_p014";
				BtnLabel.text = CommonData.Instance.TranslatedString(5040122);
				BtnLabel.effectColor = new Color(0.8f,114.0f/255.0f,0.0f,1.0f);
			}else if (status == Quest.Status.NeedShare) {
				BtnChange.normalSprite = BtnChange.hoverSprite = BtnChange.disabledSprite = "kf_n1_p014";
				BtnChange.pressedSprite = BtnSprite.spriteName = "kf_n1_p014";
				if (CDaemon<FacebookMediator>.Instance.IsFBLogin && (GameApp.Instance.SelfData.FBId != string.Empty || GameApp.Instance.SelfData.FBId != string.Empty)) {
					BtnLabel.text =CommonData.Instance.TranslatedString(5066420);
				}else{
					BtnLabel.text =CommonData.Instance.TranslatedString(5069501);
				}
				BtnLabel.effectColor = new Color(0.0f,101.0f/255.0f,34.0f/255.0f,1.0f);

			}else{
				CheckBtn.SetActive(false);
				ProgressLabel.enabled = false;
				clearbackground.enabled = true;
				cleartitle.enabled = true;
				clearSprite.enabled = true;

			}
		} else
		{
			// Non-daily branch: only Complete and NeedShare leave the button as it was; Rewarded,
			// Progress and None hide it.
			if(status == Quest.Status.Complete)
			{
				TopBackGround.color = new Color(0, 0, 0, 0.5f);
				BtnLabel.text = CommonData.Instance.TranslatedString(5040121);
				CheckBtn.SetActive(true);
				ProgressSprite.enabled = false;
				clearSprite.enabled = false;
			}
			else if (status == Quest.Status.Rewarded){

				CheckBtn.SetActive(false);
				ProgressSprite.enabled = false;
				clearSprite.enabled = true;

			}
			else if (status == Quest.Status.Progress){
				if(m_typeReciprocal){
					// Remaining seconds equal the target minus the player's cumulative time. For
					// example, a target of 3600 with 3000 accumulated starts the countdown at 600.
					float reciprocalSec = CommonData.Instance.QuestTable[questID].targetParam2 - Game.PlayerData.Instance.CumulativeTimes;
					setUpReciprocal(reciprocalSec);
				}

				CheckBtn.SetActive(false);
				ProgressSprite.enabled = true;
				clearSprite.enabled = false;
			}else if (status == Quest.Status.NeedShare) {

				BtnChange.normalSprite = BtnChange.hoverSprite = BtnChange.disabledSprite = "kf_n1_p014";
				BtnChange.pressedSprite = BtnSprite.spriteName = "kf_n1_p014";
				if (CDaemon<FacebookMediator>.Instance.IsFBLogin && (GameApp.Instance.SelfData.FBId != string.Empty || GameApp.Instance.SelfData.FBId != string.Empty)) {
					BtnLabel.text =CommonData.Instance.TranslatedString(5066420);
				}else{
					BtnLabel.text =CommonData.Instance.TranslatedString(5069501);
				}
				BtnLabel.effectColor = new Color(0.0f,101.0f/255.0f,34.0f/255.0f,1.0f);
				
			}
			else if (status == Quest.Status.None){
				CheckBtn.SetActive(false);
				ProgressSprite.enabled = true;
				clearSprite.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Loads the title texture and fills reward slots 1 to 3. A card reward spawns a card button;
	/// any other reward type spawns a sprite. A slot whose type is None only gets an empty amount
	/// label. Icons are added as new children each time this runs.
	/// </summary>
	private void SetUpItem()
	{
		TitleTexture.mainTexture = Resources.Load(LoadTexture + CommonData.Instance.QuestTable[questID].icon) as Texture;
		if(CommonData.Instance.QuestTable[questID].rewardType1 != Quest.Reward.None)
		{
			if(CommonData.Instance.QuestTable[questID].rewardType1 == Quest.Reward.Card)
			{
				ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId1, 0);
				
			}else
			{
				ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType1, 0);
			}
			IconAmounts[0].text = CommonData.Instance.QuestTable[questID].rewardAmount1.ToString();
		}else{
			IconAmounts[0].text=string.Empty;
		}
		
		if(CommonData.Instance.QuestTable[questID].rewardType2 != Quest.Reward.None)
		{
			if(CommonData.Instance.QuestTable[questID].rewardType2 == Quest.Reward.Card)
			{
				ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId2, 1);
			}else
			{
				ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType2, 1);
			}
			IconAmounts[1].text = CommonData.Instance.QuestTable[questID].rewardAmount2.ToString();
		}else{
			IconAmounts[1].text=string.Empty;
		}
		if(CommonData.Instance.QuestTable[questID].rewardType3 != Quest.Reward.None)
		{
			if(CommonData.Instance.QuestTable[questID].rewardType3 == Quest.Reward.Card)
			{
				ShowRewordCard(CommonData.Instance.QuestTable[questID].rewardCardId3, 2);
			}else
			{
				ShowRewordSprite(CommonData.Instance.QuestTable[questID].rewardType3, 2);
			}
			IconAmounts[2].text = CommonData.Instance.QuestTable[questID].rewardAmount3.ToString();
		}else{
			IconAmounts[2].text=string.Empty;
		}
		
		// The progress and clear badges take their sprites from a language-specific atlas, so both
		// are reassigned together.
		UIAtlas theAtlas = CommonData.Instance.AtlasLanguage("Name");
		ProgressSprite.atlas = theAtlas;
		ProgressSprite.spriteName = "kf_title_p19";
		
		clearSprite.atlas = theAtlas;
		clearSprite.spriteName = "kf_title_p20";
	}
	
	/// <summary>
	/// Does nothing if no CardButton prefab is assigned, which leaves that slot with only its
	/// amount text.
	/// </summary>
	private void ShowRewordCard(int cardID, int order)
	{
		if(null != CardButton)
		{
			GameObject tmpCard = NGUITools.AddChild(this.gameObject, this.CardButton);
			UIButtonMessageEx tmpUIButtonMsg = tmpCard.AddComponent<UIButtonMessageEx>();
			
			MainUIGeneral.AddDoubleClickPreventer(tmpCard);
			// A release held for 0.3 seconds, without dragging, sends OnCardButtonLongPress to
			// BackPage instead of the usual card button handling.
			tmpUIButtonMsg.trigger = UIButtonMessageEx.Trigger.OnRelease;
			tmpUIButtonMsg.cancelPressWhenDragging = true;
			tmpUIButtonMsg.target = BackPage;
			tmpUIButtonMsg.longPressDuration = 0.3f;
			tmpUIButtonMsg.functionName = "OnCardButtonLongPress";
			
			CardButton tmpCardButton = tmpCard.GetComponent<CardButton>();
			CardButton.Property cbp = new CardButton.Property();
			cbp.card = MainUIGeneral.GenerateDefaultCard(cardID, false);
			cbp.enableState = CardEnable.Normal;
			cbp.isUsing = false;
			cbp.sortType = SortType.Rank;
			cbp.isLockShow = false;
			
			tmpCardButton.ShowCardButton(cbp, false);
			tmpCardButton.dontAddCardButtonEvent = true;
			
			tmpCardButton.cardLV.enabled = false;
			tmpCardButton.cardLVBackGround.enabled = false;

			// Cards are shrunk to half size to fit a reward slot, then moved onto the slot's
			// anchor.
			tmpCard.transform.localScale = Vector3.one*0.5f;
			tmpCard.transform.localPosition =IconPostions[order].transform.localPosition;
			
		}
	}
	
	/// <summary>
	/// Spawns a reward sprite, sets its sprite and native size, then moves it onto the slot's
	/// anchor. Gold, Silver and Ticket are further scaled to 0.7. A type with no case keeps the
	/// prefab's sprite at its default position.
	/// </summary>
	private void ShowRewordSprite(Quest.Reward type, int order)
	{
		GameObject tmpSprite = NGUITools.AddChild(this.gameObject, this.RewardSprite);
		UISprite tmpUISprite = tmpSprite.GetComponent<UISprite>();
		
		switch(type)
		{
		case Quest.Reward.Gold:
			tmpUISprite.spriteName = RewordIcon[0];
			tmpUISprite.MakePixelPerfect();
			tmpUISprite.gameObject.transform.localScale *= 0.7f;
			
			tmpUISprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
			break;
		case Quest.Reward.Silver:
			tmpUISprite.spriteName = RewordIcon[1];
			tmpUISprite.MakePixelPerfect();
			tmpUISprite.gameObject.transform.localScale *= 0.7f;
			
			tmpUISprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
			break;
		case Quest.Reward.Exp:
			tmpUISprite.spriteName = RewordIcon[2];
			// Exp keeps its pixel-perfect size with no extra scaling.
			tmpUISprite.MakePixelPerfect();
			
			tmpUISprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
			break;
		case Quest.Reward.Ticket:
			tmpUISprite.spriteName = RewordIcon[3];
			tmpUISprite.MakePixelPerfect();
			tmpUISprite.gameObject.transform.localScale *= 0.7f;
			
			tmpUISprite.gameObject.transform.localPosition = IconPostions[order].transform.localPosition;
			break;
		}
	}
	
	/// <summary>
	/// Sets the button's child "Label" text from a translation ID, then adds sound, a course hook
	/// under "mainpage", a click message to OnBtnClicked and a double-click guard.
	/// </summary>
	private void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);	
		MainUIGeneral.AddCourseButton(button, "mainpage", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	/// <summary>
	/// Places ProgressLabel 30 units right of InfoLabel's rendered width, on the parent's y = 0
	/// line.
	/// </summary>
	private void LabelPos()
	{
		Vector3 tPos = InfoLabel.transform.localPosition;
		
		tPos.x += NGUIMath.CalculateRelativeWidgetBounds(InfoLabel.transform.parent, InfoLabel.transform).size.x + 30;
		tPos.y = 0;
		ProgressLabel.transform.localPosition = tPos;
	}
	
	/// <summary>
	/// Per-account key prefix, so account 42 stores "42_BattlePage_Camp".
	/// </summary>
	private string prefix
	{
		get
		{
			return string.Format("{0}_", PlayerData.Instance.AccountID);
		}
	}
	
	/// <summary>
	/// Dispatches only clicks from CheckBtn, by the quest's status at click time. Progress opens
	/// the buy flow for silver-purchase quests and otherwise navigates. NeedShare starts a Facebook
	/// share, and Complete claims the reward.
	/// </summary>
	private void OnBtnClicked(GameObject src)
	{
		
		// Level and VIP level are read at click time, before the asynchronous reward request
		// returns, and are then passed to the result box.
		int Level = GameApp.Instance.SelfData.Level;
		int VipLevel = GameApp.Instance.SelfData.vipLevel;

		if(src == CheckBtn)
		{

			if(CommonData.Instance.QuestTable[questID].status == Quest.Status.Progress)
			{

				if(CommonData.Instance.QuestTable[questID].targetType == Quest.Target.SilverPurchaseCount)
				{
					if(null != OnPushBuyMoney)
					{
						OnPushBuyMoney();
					}

				}else{

				if(null != OnPushFunction)
				{
					// Quest IDs 10001, 10002 and 10003 store camp index 0, 1 or 2 for the battle
					// page before navigating. Other IDs leave the stored value unchanged.
					if(questID == 10001)
					{
						PlayerPrefs.SetInt(prefix+"BattlePage_Camp", 0);
					}
					else if(questID == 10002)
					{
						PlayerPrefs.SetInt(prefix+"BattlePage_Camp", 1);
					}
					else if(questID == 10003)
					{
						PlayerPrefs.SetInt(prefix+"BattlePage_Camp", 2);
					}
					OnPushFunction.Invoke(CommonData.Instance.QuestTable[questID].gotoPage);
				}
			}

			}else if(CommonData.Instance.QuestTable[questID].status == Quest.Status.NeedShare) {
				// The finish callback is registered before sharing starts, so both the direct path
				// and the login path report back to OnFacebookSharePicFinish.
				CDaemon<FacebookMediator>.Instance.OnSharePicCallBack = OnFacebookSharePicFinish;
				if(CDaemon<FacebookMediator>.Instance.IsFBLogin && (GameApp.Instance.SelfData.FBId != string.Empty || GameApp.Instance.SelfData.FBId != string.Empty)){
					string fileName = "Texture/LoadingTexture/LoadingTex";
					
					Texture2D tex = Resources.Load(fileName) as Texture2D;
					string msg = string.Empty;
					CDaemon<FacebookMediator>.Instance.SharePic(tex, msg);			     
					Main.Instance.ShowUILoadingBox("SharePic");
				}else{
				
					// Not logged in: the share is deferred to FaceBookSharePic, which runs after
					// the login attempt.
					CDaemon<FacebookMediator>.Instance.OnLoginCallBack = FaceBookSharePic;
					CDaemon<FacebookMediator>.Instance.CallFBLogin(true);
					
				}
				
			}else if(CommonData.Instance.QuestTable[questID].status == Quest.Status.Complete)
			{

				// The server grants the reward. On success the tutorial course advances, the
				// result box and sound play, and OnRefrash lets the parent redraw the list.
				MessageHandler.GetQuestReward(questID,
					delegate(bool ok, string msg){
						if(ok){
							CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
							QuestMessageBox.ShowQuestMessage(this.BackPanel.GetComponent<UIPanel>(),questID, BackPage,Level,VipLevel);
							GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
							if(null != OnRefrash)
							{
								OnRefrash();
							}
						}else{
						UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();
						boxInfo.title =  CommonData.Instance.TranslatedString(5000031);
						boxInfo.infomation = CommonData.Instance.TranslatedString(5040126);
						boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
						// The single null action gives the OK button no handler beyond closing the
						// box.
						UIMessageBox.Show(boxInfo, this.BackPanel.GetComponent<UIPanel>(), new System.Action[] { null });
						}
				});
			}
		}
	}
	
	/// <summary>
	/// Shares only when the login succeeded; other login states show nothing and start no loading
	/// box.
	/// </summary>
	private void FaceBookSharePic(FacebookMediator.LoginState state, string msg)
	{
		if(state == FacebookMediator.LoginState.success)
		{
			
			string fileName = "Texture/LoadingTexture/LoadingTex";
			
			Texture2D tex = Resources.Load(fileName) as Texture2D;
			string str = string.Empty;
			CDaemon<FacebookMediator>.Instance.SharePic(tex, str);			     
			Main.Instance.ShowUILoadingBox("SharePic");
		}
	}

	/// <summary>
	/// Reports the share to the server even when the share returned an error, then clears the
	/// "SharePic" loading box. A non-empty errorMsg or a server result of "Fail" shows the failure
	/// box.
	/// </summary>
	private void OnFacebookSharePicFinish(string errorMsg)
	{
		GameApp.Instance.MsgHandler.ShareToFB(questID, delegate (WebMsg msg)
		{
			Main.Instance.RemoveUILoadingBox("SharePic");
			ShareToFBMsg fbMsg = msg as ShareToFBMsg;
			// On success the button label switches to the same text a Complete quest shows.
			// OnRefrash runs in both cases.
			if(errorMsg != string.Empty || fbMsg.result == "Fail")
			{
				UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();
				boxInfo.title =  CommonData.Instance.TranslatedString(5000031);
				boxInfo.infomation = MainUIGeneral.FormatString(5066419);
				boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(boxInfo, Main.Instance.topFrame.PagePanel, new System.Action[] { null });
			}else
			{
				UIMessageBoxInfo boxInfo = new UIMessageBoxInfo();
				boxInfo.title =  CommonData.Instance.TranslatedString(5000031);
				boxInfo.infomation = MainUIGeneral.FormatString(5066425);
				boxInfo.okString = CommonData.Instance.TranslatedString(5000014);
				UIMessageBox.Show(boxInfo, Main.Instance.topFrame.PagePanel, new System.Action[] { null });
				BtnLabel.text = CommonData.Instance.TranslatedString(5040121);
			}
			if(OnRefrash!=null)
			{
				OnRefrash();
			}
		}
		);
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{	

		// Clearing the flag right after starting the coroutine makes each request start exactly
		// one tick.
		if (m_reciprocal) {
			StartCoroutine (DoReciprocal ());
			m_reciprocal = false;
		}


	}
	
	
	/// <summary>
	/// Shows the starting time at once and arms the first tick.
	/// </summary>
	void setUpReciprocal(float totalSec){
		m_second = totalSec;
		setReciprocal = m_second;
		m_reciprocal = true;
	}
	
	/// <summary>
	/// One tick: waits one second, shows the current value and then decrements it. Starting from 2,
	/// the label reads 2, 2, 1, 0; the fourth tick takes m_second to -1 and stops re-arming.
	/// </summary>
	IEnumerator DoReciprocal(){
		yield return new WaitForSeconds (1f);

		// Post-decrement: the label shows the value before subtracting one.
		setReciprocal = m_second--;
		m_reciprocal = m_second >= 0;
		// Once the timer runs out, online time is synced with the server first, so the redraw in
		// ReciprocalDone reads updated cumulative times; no sync is attempted if that daemon has
		// been destroyed.
		if (!m_reciprocal && !CDaemon<SyncOnlineTimes>.destroyed) {
			CDaemon<SyncOnlineTimes>.Instance.doSyncTimes (delegate(WebMsg msg) {
				ReciprocalDone();
			});
		}
	}

	/// <summary>
	/// Rebuilds the row in the same mode from the refreshed quest data, then notifies the parent.
	/// </summary>
	void ReciprocalDone(){
		ShowItem (questID,m_typeReciprocal);
		if(OnReciprocalDone!=null)
		{
			OnReciprocalDone();
		}
	}

	/// <summary>
	/// Write-only: formats a second count with CommonData.TimeFormat into ProgressLabel, and is
	/// skipped when no label is assigned.
	/// </summary>
	float setReciprocal{
		set{
			if(null != ProgressLabel){
				ProgressLabel.text = CommonData.Instance.TimeFormat(value);
			}
		}
	}
}
